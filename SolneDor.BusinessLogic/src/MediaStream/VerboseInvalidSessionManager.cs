/*
 * Counts invalid-session reports per host address in a SortedList keyed by host. Once a host's
 * HostSessions Count reaches a threshold, it logs a warning with that entry's text and resets the
 * entry.
 */
using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.MediaStream
{
    public class VerboseInvalidSessionManager : IInvalidSessionManager
    {
        #region Defines

        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(VerboseInvalidSessionManager));

        #endregion

        #region Fields

        SortedList<string, HostSessions> _invalidSessions;
        int _threshold;

        #endregion

        #region Constructors

        public VerboseInvalidSessionManager()
        {
            _invalidSessions = new SortedList<string, HostSessions>();
            // The threshold follows the log level: 10 with debug, 50 with info, 250 otherwise.
            if (Log.IsDebugEnabled())
            {
                _threshold = 10;
            }
            else if (Log.IsInfoEnabled())
            {
                _threshold = 50;
            }
            else
            {
                _threshold = 250;
            }
        }

        #endregion Constructors

        #region IInvalidSessionManager Members

        public void AddInvalidSession(string host, ulong sessionID)
        {
            if (_invalidSessions.ContainsKey(host))
            {
                _invalidSessions[host].AddSessionID(sessionID);
            }
            else
            {
                _invalidSessions[host] = new HostSessions(host, sessionID);
            }

            // Example: with info logging, the report that brings Count to 50 warns, and Reset
            // starts the host over. Entries are only reset, never removed.
            if (_invalidSessions[host].Count >= _threshold)
            {
                Log.Warn(nameof(AddInvalidSession), $"[IInvalidSessionManager(UdpDemox)] {_invalidSessions[host]}");
                _invalidSessions[host].Reset();
            }
        }
        #endregion
    }
}
