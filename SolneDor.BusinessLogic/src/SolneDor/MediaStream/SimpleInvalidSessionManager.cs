/*
 * Counts invalid packets per host and logs a warning whenever a host's count reaches a threshold,
 * then restarts that host's count at zero. The threshold follows the log level at construction
 * time: 50 with debug logging, 250 with info, otherwise 1000.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using SolneDor.Base;

namespace SolneDor.MediaStream
{
	public class SimpleInvalidSessionManager : InvalidSessionManager
	{
		private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private SortedList<String, int> _invalidSessions;
		private DateTime _lastReset;
		private int _threshold;

		public SimpleInvalidSessionManager()
		{
			this._invalidSessions = new SortedList<string, int>();
			this._lastReset = DateTime.Now;
			if (Log.IsDebugEnabled())
			{
				this._threshold = 50;
			}
			else if (Log.IsInfoEnabled())
			{
				this._threshold = 250;
			}
			else
			{
				this._threshold = 1000;
			}
		}

		public void AddInvalidSession(string host, ulong sessionID)
		{
			if (_invalidSessions.ContainsKey(host))
			{
				_invalidSessions[host]++;
			}
			else
			{
				_invalidSessions[host] = 1;
			}

			// E.g. with a threshold of 250, the 250th packet from a host logs and resets, so the
			// next packet from it counts as 1.
			if (_invalidSessions[host] >= _threshold)
			{
				Log.Warn("AddInvalidSession", String.Format("[InvalidSessionManager(UdpDemox)] {0} invalid packets from {1} since {2} ", _invalidSessions[host], host, _lastReset.ToShortTimeString()));
				_invalidSessions[host] = 0;
			}
		}

	}
}
