/*
 * Counts invalid packets per host and logs a warning each time a host reaches a threshold, then
 * restarts that host's count at zero. The threshold depends on the log level at construction: 50
 * for debug, 250 for info, 1000 otherwise. The time shown in the warning is always the
 * construction time, since _lastReset is set only in the constructor.
 */
using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.MediaStream
{
    public class SimpleInvalidSessionManager :  IInvalidSessionManager
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(SimpleInvalidSessionManager));

        public SimpleInvalidSessionManager()
        {
            _invalidSessions = new SortedList<string, int>();
            _lastReset = System.DateTime.Now;
            // Lower thresholds at more verbose log levels mean warnings come sooner.
            if (Log.IsDebugEnabled())
            {
                _threshold = 50; // Avoid too much logging when debugging.
            } else if (Log.IsInfoEnabled())
            {
                _threshold = 250;
            }
            else
            {
                _threshold = 1000;
            }
        }

        /// <summary>
        /// The session ID is not used; packets are counted by host only.
        /// </summary>
        public void AddInvalidSession(string host, ulong sessionID)
        {
            if (_invalidSessions.ContainsKey(host))
            {
                _invalidSessions[host] = _invalidSessions[host] + 1;
            }
            else
            {
                _invalidSessions[host] = 1;
            }

            // At info level the 250th invalid packet from a host logs a warning and sets the count
            // to 0, so the next warning comes after another 250.
            if (_invalidSessions[host] >= _threshold)
            {
                Log.Warn("AddInvalidSession",
                         string.Format("[IInvalidSessionManager(UdpDemox)] {0} invalid packets from {1} since {2} ",
                                       _invalidSessions[host], host, _lastReset.ToShortTimeString()));

                _invalidSessions[host] = 0;
            }
        }

        /// <summary>
        /// Keyed by host string; entries are never removed, only set back to zero.
        /// </summary>
        private SortedList<string, int> _invalidSessions;
        private System.DateTime _lastReset;
        private int _threshold;
    }
}
