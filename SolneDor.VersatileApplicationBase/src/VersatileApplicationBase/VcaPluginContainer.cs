/*
 * Holds an ApiDevice plugin together with its signed flag and an expiry time taken from the local
 * clock at construction; both are exposed only through getters.
 */
using SolneDor.VcaApi;
using System;

namespace SolneDor.VersatileApplicationBase
{
	public class VcaPluginContainer
	{
		public ApiDevice Plugin;

		private DateTime expiredAt;
		public DateTime ExpiredAt { get { return expiredAt; } }

		private bool isSigned;
		public bool IsSigned { get { return isSigned; } }

		public VcaPluginContainer( ApiDevice plugin, bool signed )
		{
			expiredAt = DateTime.Now + new TimeSpan ( 12, 0, 0 ); // Plugin expired in 12h
			Plugin = plugin;
			isSigned = signed;
		}
	}
}
