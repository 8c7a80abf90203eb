using System;
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.BusinessLogic.MediaStream
{
    /// <summary>
    /// stores the invalid sessions for one host with time and number of invalid packages
    /// </summary>
    internal class HostSessions
    {
        /// <summary>
        /// Host IP Address
        /// </summary>
        internal readonly string Host;

        /// <summary>
        /// Invalid sessions since, the time will be updated after one hour
        /// </summary>
        private DateTime _lastReset;

        /// <summary>
        /// Number of invalid packages. Can be higher than the number of session, because one can have multiple packages 
        /// </summary>
        private int _countProperty;

        /// <summary>
        /// Total of invalid packets since the last reset, across all sessions.
        /// </summary>
        internal int Count
        {
            get
            {
                return _countProperty;
            }
        }

        /// <summary>
        /// save of number and session id of all IP adresses that send invalid packages
        /// </summary>
        private readonly SortedList<ulong, int> _sessions;

        /// <summary>
        /// for initialize, empty
        /// </summary>
        /// <param name="host">the IP</param>
        internal HostSessions(string host)
        {
            Host = host;
            _countProperty = 0;
            _lastReset = DateTime.Now;
            _sessions = new SortedList<ulong, int>();
        }

        /// <summary>
        /// Instance with first invalid package information
        /// </summary>
        /// <param name="host">the IP</param>
        /// <param name="sessionID">the first seeded session</param>
        internal HostSessions(string host, ulong sessionID)
            : this(host)
        {
            _sessions.Add(sessionID, 1);
            _countProperty = 1;
        }

        /// <summary>
        /// reading function to the SortedList "_sessions" with the session number.
        /// </summary>
        /// <param name="sessionID">the number</param>
        internal void AddSessionID(ulong sessionID)
        {
            var value = 1;
            int oldValue;
            if (_sessions.TryGetValue(sessionID, out oldValue))
            {
                value = oldValue + 1;
            }

            // Adds a new session with count 1 or increments an existing one; the indexer
            // assignment covers both cases.
            _sessions[sessionID] = value;
            _countProperty++;
        }

        internal void Reset()
        {
            _sessions.Clear();
            _countProperty = 0;
            _lastReset = DateTime.Now;
        }

        /// <summary>
        /// returns a message with routing information for all invalid sessions packages
        /// </summary>
        /// <returns>routing messages</returns>
        public override string ToString()
        {
            // SortedList keys come out in ascending session-ID order, so the listed IDs are
            // sorted.
            var idArray = new string[_sessions.Count];
            for (var i = 0; i < idArray.Length; i++)
            {
                var key = _sessions.Keys[i];
                idArray[i] = key + "( " + _sessions[key] + "x )";
            }
            return string.Format("Host [{0}]: {1} invalid packets since {2}, sessionIDs {3}",
                                 Host,
                                 _countProperty,
                                 _lastReset.ToShortTimeString(),
                                 string.Join(", ", idArray));
        }
    }
}
