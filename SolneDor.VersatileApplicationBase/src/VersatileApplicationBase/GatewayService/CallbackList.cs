/*
 * Keeps one named, lock-guarded table of callback entries keyed by session ID. AddOrUpdateEntry
 * inserts an entry or refreshes the stored one, GetEntryOrDefault and GetAllEntries read from the
 * table, and DeleteCallback removes one entry. RemoveInvalidCallbacks sweeps out entries whose
 * lease has passed or that are flagged for deletion. Every internal method takes the same lock, so
 * the private helpers run with it already held.
 */
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.GatewayService;

namespace SolneDor.VersatileApplicationBase.GatewayService
{
    public class CallbackList
    {
        private readonly string _name;
        private readonly object _lock;
        private readonly Dictionary<string, CallbackEntry> _callbacks;
        private readonly ITimeService _timeService;
        private readonly ILogger _log = LoggerFactory.GetLogger(typeof(CallbackList));

        internal CallbackList(string name, ITimeService timeService)
        {
            _name = name;
            _timeService = timeService;
            _lock = new object();
            _callbacks = new Dictionary<string, CallbackEntry>();
        }

        internal void RemoveInvalidCallbacks()
        {
            lock (_lock)
            {
                // The keys are first copied into a list, because removing from the dictionary
                // while its Values are being enumerated would throw.
                GetKeysToRemove().ForEach(RemoveItem);
            }
        }

        private void RemoveItem(string key)
        {
            _log.Info("RemoveItem", _name, $"Session {key} will be removed.");
            _callbacks.Remove(key);
        }

        private List<string> GetKeysToRemove()
        {
            var referenceTime = TimeConversion.DateTimeToLong(_timeService.Now);

            return _callbacks.Values.Where(item => ShouldBeRemoved(item, referenceTime)).Select(item => item.UserSessionID).ToList();
        }

        private bool ShouldBeRemoved(CallbackEntry item, long referenceTime)
        {
            // The lease is compared strictly against the current time, so an entry is removed only
            // after its lease is over. For example, lease 100 and now 100 keeps the entry, while
            // now 101 removes it.
            return referenceTime > item.Lease || item.ToDelete;
        }

        internal long AddOrUpdateEntry(SessionContext context, CallbackEntry entry)
        {
            lock (_lock)
            {
                if (_callbacks.ContainsKey(context.SessionID))
                {
                    UpdateEntry(context.SessionID, entry);
                }
                else
                {
                    AddEntry(context.SessionID, entry);
                }

                // The result is the lease of the stored object. After an update, this is the value
                // Refresh set from entry.Lease.
                return _callbacks[context.SessionID].Lease;
            }
        }

        private void AddEntry(string key, CallbackEntry entry)
        {
            _callbacks.Add(key, entry);
        }

        private void UpdateEntry(string key, CallbackEntry entry)
        {
            // The existing object is kept and changed in place. Only the lease, URI, HTTPS flag,
            // host and port come from the new entry.
            _callbacks[key].Refresh(entry.Lease);
            _callbacks[key].Uri = entry.Uri;
            _callbacks[key].Https = entry.Https;
            _callbacks[key].Host = entry.Host;
            _callbacks[key].Port = entry.Port;
        }

        internal void DeleteCallback(string sessionID)
        {
            lock (_lock)
            {
                if (_callbacks.ContainsKey(sessionID))
                {
                    _callbacks.Remove(sessionID);
                }
            }
        }

        internal CallbackEntry GetEntryOrDefault(string sessionID)
        {
            lock (_lock)
            {
                if (_callbacks.TryGetValue(sessionID, out var entry))
                {
                    return entry;
                }
            }

            // A session ID that is not in the table yields null.
            return null;
        }

        internal List<CallbackEntry> GetAllEntries()
        {
            lock (_lock)
            {
                // The list is a snapshot that callers can enumerate without the lock, but the
                // entries in it are the same shared objects as in the table.
                return new List<CallbackEntry>(_callbacks.Values);
            }
        }
    }
}
