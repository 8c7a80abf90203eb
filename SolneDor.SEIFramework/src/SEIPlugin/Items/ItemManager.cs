/*
 * Keeps items in two maps, item ID to item and third-party ID to item ID, so third-party lookups
 * resolve through both. Subclasses implement RefreshItemStates, which InitItemStates runs once and
 * a one-shot timer reruns after each pass. GetHighestPriorityStateId turns state or entry-event
 * names into the ID of the matching state type with the lowest priority number. Dispose releases
 * the refresh timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using SolneDor.EventInterface;
using SolneDor.SEIFramework.Configuration;
using SolneDor.SEIFramework.Logging;
using System.Diagnostics;

namespace SolneDor.SEIFramework.SEIPlugin.Items
{
    /// <summary>
    /// Manages the lookup between states, itemCayugaId and 3rdparty IDs
    /// </summary>
    public abstract class ItemManager<T> where T : BaseSeiItem
    {
        public IEnumerable<T> SeiItems => _itemDictionary.Values;
        protected Action<StateChangedEventArgs> _stateChangedCallback { get; set; }

        protected IConfigurationManager _configManager;
        protected Dictionary<int, T> _itemDictionary = new Dictionary<int, T>();
        /// <summary>
        /// AddItem fills this in step with _itemDictionary, which is what lets FindByThirdPartyId
        /// resolve an item.
        /// </summary>
        protected Dictionary<string, int> _thirdPartyIdDictionary = new Dictionary<string, int>();
        protected Timer _stateRefreshTimer;

        protected ItemManager(IConfigurationManager configManager, Action<StateChangedEventArgs> stateChangedCallback)
        {
            _configManager = configManager;
            _stateChangedCallback = stateChangedCallback;
        }

        public void AddItem(T item)
        {
            // Dictionary.Add throws on a duplicate key, and that exception is logged and
            // swallowed. If the ID is new but the third-party ID is already present, the item
            // remains in _itemDictionary with no third-party entry.
            try
            {
                _itemDictionary.Add(item.Id, item);
                _thirdPartyIdDictionary.Add(item.ThirdPartyId, item.Id);
            }
            catch (Exception)
            {
                Logger.Error($"Item could not be added to ItemDictionary {item}");
            }
        }

        /// <summary>
        /// Find an item in Cayugas item dictionary by the aproppriate 3rd party ID of the device
        /// Use this to be able to handle item exceprions properly and help in debugging.
        /// </summary>
        /// <param name="thirdPartyId">The ID of the device in the API (input) system</param>
        /// <returns>An item or NULL</returns>
        public T FindByThirdPartyId(string thirdPartyId)
        {
            // Any exception, for example a null thirdPartyId reaching ContainsKey, is rethrown as
            // an ArgumentException; an unknown ID is not an error and returns null.
            try
            {
                Logger.Trace("Looking up item third party ID: " + thirdPartyId);
                if (!_thirdPartyIdDictionary.ContainsKey(thirdPartyId))
                {
                    Logger.Debug("Unknown (inactive) third party item id: " + thirdPartyId + ".");
                    return null;
                }

                var itemId = _thirdPartyIdDictionary[thirdPartyId];
                return FindByCayugaId(itemId);
            }
            catch
            {
                throw new ArgumentException("Invalid third party ID for Item: " + thirdPartyId);
            }
        }

        /// <summary>
        /// Find an item in Cayugas item dictionary by the aproppriate ID of the device
        /// </summary>
        /// <param name="id">The Cayuga ID of the item</param>
        /// <returns>An item or NULL</returns>
        public T FindByCayugaId(int id)
        {
            // A missing ID yields null instead of throwing, so callers must check the result.
            if (!_itemDictionary.ContainsKey(id))
            {
                Logger.Debug($"Unknown (inactive) item id: {id}.");
                return null;
            }

            var item = _itemDictionary[id];
            Logger.Trace("Found item: " + item.Name);
            
            return item;
        }

        /// <summary>
        /// Gets the highest priority state ID from the SeiStates list
        /// </summary>
        /// <param name="stateTIDList"></param>
        /// <param name="itemTypeTID"></param>
        /// <returns></returns>
        public int GetHighestPriorityStateId(List<string> stateTIDList, string itemTypeTID)
        {
            // Only active item types are searched; an unknown or inactive type returns
            // int.MaxValue.
            var item = _configManager.GetActiveItemTypes().FirstOrDefault(x => x.ThirdPartyId.Equals(itemTypeTID));
            if (item == null)
            {
                Logger.Warn("Item type inactive: " + itemTypeTID);
                return int.MaxValue;
            }

            // This sentinel keeps the list non-empty so First() below always finds an element, and
            // it is returned only if no matched state has a smaller priority.
            var unknowState = new SolneDor.SEIPluginConfiguration.SeiStateType { };
            unknowState.Active = true;
            unknowState.Id = $"{int.MaxValue}";
            unknowState.Name = "Unknown";
            unknowState.Priority = int.MaxValue;
            unknowState.ThirdPartyId = "UNKNOWN";

            List<SolneDor.SEIPluginConfiguration.SeiStateType> stateList = new List<SolneDor.SEIPluginConfiguration.SeiStateType>() { unknowState };
            foreach (var stateId in stateTIDList)
            {
                // The first pass compares names with each state type's third-party ID, ignoring
                // case.
                var stype = item.StateTypes.FirstOrDefault(s => s.ThirdPartyId.ToUpper().Equals(stateId.ToUpper()));
                if (stype != null)
                {
                    Logger.Trace($"Found State Type for State ID '{stateId}': ({stype.Id}, {stype.ThirdPartyId}) {stype.Name} - Priority {stype.Priority}");
                    stateList.Add(stype);
                }
            }
            foreach (var stateId in stateTIDList)
            {
                // The second pass compares the same names with entry events, so a state type can
                // be added twice without changing the result.
                var stype = item.StateTypes.FirstOrDefault(s => s.EntryEvent.ToUpper().Equals(stateId.ToUpper()));
                if (stype != null)
                {
                    Logger.Trace($"Found State Type for Entry Event ID '{stateId}': ({stype.Id}, {stype.ThirdPartyId}) {stype.Name} - Priority {stype.Priority}");
                    stateList.Add(stype);
                }
            }
            // A lower Priority number wins: matches with priorities 3 and 1 sort as 1, 3,
            // int.MaxValue, so the priority-1 state's ID is returned. OrderBy is stable, so tied
            // states keep their insertion order.
            stateList = stateList.OrderBy(x => x.Priority).ToList();

            // State type IDs are strings, so a non-numeric ID on the winning state raises
            // SeiException.
            if (Int32.TryParse(stateList.First().Id, out int highestPriorityId))
            {
                Logger.Trace($"Highest priority ID: {highestPriorityId}");
                return highestPriorityId;
            }
            else
            {
                throw new SeiException("Cannot parse ID '" + stateList.First().Id + "' of state type to integer.");
            }
        }

        public void StartPeriodicStateRefresh(int refreshIntervallMs)
        {
            // With AutoReset false the timer fires once, and the handler restarts it after each
            // refresh. Refreshes therefore never overlap, and each interval is counted from the
            // end of the previous refresh.
            _stateRefreshTimer = new Timer(refreshIntervallMs);

            _stateRefreshTimer.Elapsed += StatesRefreshElapsed;
            _stateRefreshTimer.AutoReset = false;
            _stateRefreshTimer.Start();
        }

        private void StatesRefreshElapsed(object source, ElapsedEventArgs e)
        {
            _stateRefreshTimer.Stop();
            try
            {
                Stopwatch watch = new Stopwatch();
                watch.Start();
                // An exception thrown here is logged, and the timer is still restarted.
                RefreshItemStates(true);
                watch.Stop();
                Logger.Debug($"Item states refreshed, took {watch.ElapsedMilliseconds} ms.");
            }
            catch (Exception ex)
            {
                Logger.Error($"Item states refresh failed: {ex}");
            }
            finally
            {
                _stateRefreshTimer.Start();
            }
        }

        public void InitItemStates()
        {
            Logger.Trace("Initializing item states...");
            RefreshItemStates(false);
        }

        /// <summary>
        /// raiseEvent is false when called from InitItemStates and true when called from the
        /// refresh timer.
        /// </summary>
        protected abstract void RefreshItemStates(bool raiseEvent);

        public void Dispose()
        {
            // Does nothing when periodic refresh was never started, because the timer is then
            // null.
            if (_stateRefreshTimer != null)
            {
                _stateRefreshTimer.Elapsed -= StatesRefreshElapsed;
                _stateRefreshTimer.Stop();
                _stateRefreshTimer.Dispose();
            }
        }
    }
}
