/*
 * Tracks invalid packets per host in HostSessions objects, which also keep per-session tallies.
 * When a host's total reaches the threshold, it logs that host's full summary and resets it. The
 * threshold is 10 with debug logging, 50 with info, otherwise 250.
 */
using System.Collections.Generic;
using System.Reflection;

using SolneDor.Base;

namespace SolneDor.MediaStream
{
	public class VerboseInvalidSessionManager : InvalidSessionManager
	{
		private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private SortedList<string, HostSessions> _invalidSessions;

		private int _threshold;

		public VerboseInvalidSessionManager()
		{
			this._invalidSessions = new SortedList<string, HostSessions>();
			if (Log.IsDebugEnabled())
			{
				this._threshold = 10;
			}
			else if (Log.IsInfoEnabled())
			{
				this._threshold = 50;
			}
			else
			{
				this._threshold = 250;
			}
		}

		public void AddInvalidSession(string host, ulong sessionID)
		{
			if (_invalidSessions.ContainsKey(host))
			{
				_invalidSessions[host].AddSessionID(sessionID);
			}
			else
			{
				// A host's first packet creates its HostSessions with a count of 1 already, so the
				// threshold check still applies to it.
				_invalidSessions[host] = new HostSessions(host, sessionID);
			}

			if (_invalidSessions[host].Count >= _threshold)
			{
				Log.Warn("AddInvalidSession", "[InvalidSessionManager(UdpDemox)] " + _invalidSessions[host]);
				_invalidSessions[host].Reset();
			}
		}
	}
}
