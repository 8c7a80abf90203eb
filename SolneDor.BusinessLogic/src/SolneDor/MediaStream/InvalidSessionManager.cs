/*
 * Provides event args that carry a message for a broken connection, and HostSessions, which
 * tallies invalid packets from one host by session ID. Count holds the total since the last Reset
 * and grows on every AddSessionID, even for a repeated ID. The per-ID map records how often each
 * ID occurred.
 */
using System;
using System.Collections.Generic;

using SolneDor.Base;

namespace SolneDor.MediaStream
{
	public class ConnectionBrokenEventArgs : EventArgs
	{
		public String SolneDorMessage = "";

		public ConnectionBrokenEventArgs()
		{ }

		public ConnectionBrokenEventArgs(String message)
		{
			this.SolneDorMessage = message;
		}
	}

	class HostSessions
	{
		internal readonly String Host;
		private DateTime _lastReset;
		private int _countProperty;
		private SortedList<UInt64, int> _sessions;

		internal int Count
		{
			get { return _countProperty; }
		}

		internal HostSessions(String host)
		{
			this.Host = host;
			this._countProperty = 0;
			this._lastReset = DateTime.Now;
			this._sessions = new SortedList<UInt64, int>();
		}

		internal HostSessions(String host, UInt64 sessionID) : this(host)
		{
			this._sessions.Add(sessionID, 1);
			this._countProperty = 1;
		}

		internal void AddSessionID(UInt64 sessionID)
		{
			var count = 1;
			if (_sessions.ContainsKey(sessionID))
			{
				count = _sessions[sessionID] + 1;
			}
			this._sessions[sessionID] = count;
			
			_countProperty++;
		}

		internal void Reset()
		{
			this._sessions.Clear();
			this._countProperty = 0;
			this._lastReset = DateTime.Now;
		}

		/// <summary>
		/// Session IDs come out in ascending order because SortedList keeps its keys sorted; e.g.
		/// IDs 7, 5, 5 give "5( 2x ), 7( 1x )" with a count of 3.
		/// </summary>
		public override string ToString()
		{
			var sessions = new String[_sessions.Count];
			for (int i = 0; i < sessions.Length; i++)
			{
				var sessionID = _sessions.Keys[i];
				sessions[i] = sessionID + "( " + _sessions[sessionID] + "x )";
			}
			return String.Format("Host [{0}]: {1} invalid packets since {2}, sessionIDs {3}", Host, _countProperty, _lastReset.ToShortTimeString(), String.Join(", ", sessions));
		}
	}
}
