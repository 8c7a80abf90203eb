using System;

namespace SolneDor.DataAccess.Srpc
{
	/// <summary>
	/// Protocol versions written into the transmission header. Version 2 names requests by an MD5
	/// identifier; version 3 by a SHA-512 identifier and carries a token.
	/// </summary>
	public static class SrpcVersion
	{
		public static readonly Version Version2 = new Version(2, 0, 0);
		public static readonly Version Version3 = new Version(3, 0, 0);

		/// <summary>
		/// The version new connections start with; a peer's answer in another version switches
		/// the connection to it.
		/// </summary>
		public static readonly Version Current = Version3;
	}
}
