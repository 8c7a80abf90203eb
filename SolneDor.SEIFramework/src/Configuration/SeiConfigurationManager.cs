/*
 * Answers configuration queries by walking the item, state, action and event type definitions of
 * the SEIPluginConfig passed to the constructor, and turns their string IDs into int-keyed
 * type-info records. Nothing is cached, so every call reads the config again. Each method handles
 * misses and unparseable IDs in its own way: some log and skip, some return an empty list or null,
 * and others throw ArgumentException or SeiException. State lists built here end with the
 * UNKNOWN_STATE_TYPE_ID entry. Item type infos combine the state, assigned event and action IDs of
 * each active item type.
 */
using log4net;
using SolneDor.EventInterface;
using SolneDor.SEIFramework.Logging;
using SolneDor.SEIFramework.SeiPlugin;
using SolneDor.SEIPluginConfiguration;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.SEIFramework.Configuration
{
    public abstract class SeiConfigurationManager : IConfigurationManager
    {
        /// <summary>
        /// Sentinel ID int.MaxValue, appended to the state lists built here so each list carries an
        /// Unknown state entry.
        /// </summary>
        public const int UNKNOWN_STATE_TYPE_ID = int.MaxValue;
        public const string UNKNOWN_STATE_TYPE_NAME = "Unknown";

        /// <summary>
        /// Held for the manager's lifetime; every query walks it afresh.
        /// </summary>
        private readonly SEIPluginConfig _config;
        private List<SeiActionDefinition> _actionTypes = new List<SeiActionDefinition>();

        protected SeiConfigurationManager(SEIPluginConfig config)
        {
            _config = config;
        }

        /// <summary>
        /// Gets the action types of a specific item type.
        /// </summary>
        /// <param name="itemTypeId">ID of the item type</param>
        /// <returns>List of action types, empty if the item type is not found</returns>
        public List<SeiActionType> GetActionsForItemType(int itemTypeId)
        {
            // Item type IDs are strings, so the int is formatted in decimal and compared exactly:
            // 5 matches "5" but not "05". The Active flag is not checked here.
            var itemType = _config.ItemTypes.FirstOrDefault(it => it.Id.Equals($"{itemTypeId}"));
            if (itemType == null)
            {
                Logger.Warn($"Item type not active: {itemTypeId}");
                return new List<SeiActionType>();
            }

            // ToList gives the caller its own list, so adding or removing entries does not change
            // the configured action types.
            return itemType.ActionTypes.ToList();
        }

        public List<SeiTypeInfo> GetStateTypeInfos() => GetStateTypeInfos(_config.ItemTypes);

        private List<SeiTypeInfo> GetStateTypeInfos(IList<SeiItemType> itemTypeList)
        {
            var stateTypeList = new List<SeiTypeInfo>();
            foreach (var itemType in itemTypeList)
            {
                foreach (var stateType in itemType.StateTypes)
                {
                    if (int.TryParse(stateType.Id, out var stateTypeId))
                    {
                        var typeInfo = new SeiTypeInfo(stateTypeId, stateType.Name);
                        stateTypeList.Add(typeInfo);
                    }
                    else
                    {
                        Logger.Warn("Unable to parse ID '" + stateType.Id + "' of state type '" + stateType.Name + "' to int. State Type skipped.");
                    }
                }
                
                // Sub items are walked recursively, so their state types follow the parent's own
                // state types in the result.
                stateTypeList.AddRange(GetStateTypeInfos(itemType.SubItems));
            }

            stateTypeList.Add(new SeiTypeInfo(UNKNOWN_STATE_TYPE_ID, UNKNOWN_STATE_TYPE_NAME));


            return stateTypeList;
        }

        public int GetItemTypeId(string lnlItemType)
        {
            // This is the reverse of GetItemTypeThirdPartyId. It takes the first item type whose
            // ThirdPartyId equals the argument, whether active or not.
            var itemType = _config.ItemTypes.FirstOrDefault(it => it.ThirdPartyId.Equals(lnlItemType));
            if (null == itemType)
            {
                throw new ArgumentException("Cannot find item type with third party ID '" + lnlItemType + "'");
            }

            var idString = itemType.Id;
            // An ID of "12" returns 12, while "x12" throws, so callers get either a parsed int or
            // an exception, never a default value.
            if (int.TryParse(idString, out var idValue))
            {
                return idValue;
            }
            
            throw new ArgumentException("Cannot parse ID '" + idString + "' of item type '" + lnlItemType + "' to integer value.");
        }

        public string GetItemTypeThirdPartyId(int cayugaId)
        {
            var itemType = _config.ItemTypes.FirstOrDefault(it => it.Id.Equals($"{cayugaId}"));
            if (itemType == null)
            {
                throw new ArgumentException($"Cannot find item type with Cayuga ID '{cayugaId}'");
            }

            return itemType.ThirdPartyId;
        }

        public IEnumerable<SeiItemType> GetActiveItemTypes()
        {
            return _config.ItemTypes.Where(it => it.Active);
        }

        public List<SeiTypeInfo> GetEventTypeInfos()
        {
            var eventTypeInfos = new List<SeiTypeInfo>();

            // Native event types are flattened together with their children, but custom ones are
            // taken only at top level. Native entries come first in the combined list.
            var nativeEvents = GetEventTypeInfos(_config.NativeEventTypes, true);
            var customEvents = GetEventTypeInfos(_config.CustomEventTypes, false);
            
            eventTypeInfos.AddRange(nativeEvents);
            eventTypeInfos.AddRange(customEvents);

            return eventTypeInfos;
        }

        public List<SeiTypeInfo> GetEventTypeInfos(IList<SeiEventType> eventTypeList, bool considerChildren)
        {
            var eventTypes = new List<SeiTypeInfo>();
            foreach (var eventType in eventTypeList)
            {
                if (int.TryParse(eventType.Id, out var idValue))
                {
                    var typeInfo = new SeiTypeInfo(idValue, eventType.Name);
                    eventTypes.Add(typeInfo);
                    if (considerChildren)
                    {
                        // Children are added right after their parent, depth first. A parent whose
                        // ID fails to parse is skipped together with all of its children.
                        eventTypes.AddRange(GetEventTypeInfos(eventType.Children, considerChildren));
                    }
                }
                else
                {
                    Logger.Error("Unable to parse ID '" + eventType.Id + "' of event type '" + eventType.Name + "' to int. Event Type skipped.");
                }
            }

            return eventTypes;
        }

        public List<SeiItemTypeInfo> GetItemTypeInfos()
        {
            Logger.Debug("Creating ItemTypeInfos...");
            var itemTypeInfos = new List<SeiItemTypeInfo>();

            foreach (var itemType in _config.ItemTypes)
            {
                // Inactive item types are left out entirely. An unparseable ID is logged and
                // skipped rather than thrown.
                if (itemType.Active)
                {
                    if (int.TryParse(itemType.Id, out var idValue))
                    {
                        var stateIds = GetStateTypeIds(itemType);
                        var eventIds = GetEventTypeIds(itemType);
                        var actionIds = GetActionTypeIds(itemType.ThirdPartyId);
                        var itemTypeInfo = new SeiItemTypeInfo(idValue, itemType.Name, stateIds, eventIds, actionIds);

                        // The state count subtracts one for the Unknown sentinel that
                        // GetStateTypeIds appends. For example, 3 state types with 2 of them
                        // active give stateIds a count of 3, which logs as 2/3.
                        Logger.Debug(string.Format("Active Item Type: [{0}] {1} ({2}/{3} states active, {4} events assigned, {5} actions)",
                                            idValue,itemType.Name,stateIds.Count-1 , itemType.StateTypes.Count, eventIds.Count, actionIds.Count));

                        itemTypeInfos.Add(itemTypeInfo);
                    }
                    else
                    {
                        Logger.Error("Unable to parse ID '" + itemType.Id + "' of item type '" + itemType.Name + "' to int. Item Type skipped.");
                    }
                }
            }

            return itemTypeInfos;
        }

        private List<int> GetActionTypeIds(string itemTypeTID)
        {
            var actions = new List<int>();
            // The item type is looked up again by ThirdPartyId across all configured item types.
            // When none matches, an empty list is returned.
            var itemType = _config.ItemTypes.FirstOrDefault(i => i.ThirdPartyId.Equals(itemTypeTID));
            if (itemType != null)
            {
                foreach (var action in itemType.ActionTypes)
                {
                    if (int.TryParse(action.Id, out int actionId))
                    {
                        Logger.Debug(itemType.Name + " Action Type active: " + action.Name);
                        actions.Add(actionId);
                        continue;
                    }
                    // Unlike states and events, an unparseable action ID aborts the whole build
                    // with SeiException.
                    throw new SeiException("Cannot parse ID of Action '" +
                        action.ThirdPartyId + "' to int: " + action.Id);
                }
            }
            else
            {
                Logger.Debug("Item type " + itemTypeTID + " not active, no actions reported.");
            }
            return actions;
        }

        public List<SeiTypeInfo> GetActionTypeInfos()
        {
            var actionTypeInfos = new List<SeiTypeInfo>();
            // Only active item types contribute. An action ID that appears under two item types
            // yields two entries.
            foreach (var itemType in GetActiveItemTypes())
            {
                foreach (var action in itemType.ActionTypes)
                {
                    if (int.TryParse(action.Id, out var actionId))
                    {
                        var actionTypeInfo = new SeiTypeInfo(actionId, action.Name);
                        actionTypeInfos.Add(actionTypeInfo);
                    }
                    else
                    {
                        throw new SeiException("Cannot parse ID of Action " + action.Name + " to integer: " + action.Id);
                    }
                }
            }

            return actionTypeInfos;
        }

        private List<int> GetEventTypeIds(SeiItemType itemType)
        {
            var events = new List<int>();
            foreach (var evt in itemType.AssignedEventTypes)
            {
                if (int.TryParse(evt.Id, out int evtId))
                {
                    events.Add(evtId);
                    continue;
                }
                Logger.Error("Unable to parse ID '" + evt.Id + "' of event type '" +
                    evt.Name + "' to int. Event Type skipped.");
            }
            return events;
        }

        private List<int> GetStateTypeIds(SeiItemType itemType)
        {
            var states = new List<int>();
            foreach (var stateType in itemType.StateTypes)
            {
                // Inactive state types are dropped before parsing, so their IDs are never checked.
                if (!stateType.Active)
                {
                    Logger.Trace(itemType.Name + " State Type inactive: " + stateType.Name);
                    continue;
                }
                if (int.TryParse(stateType.Id, out int stateId))
                {
                    Logger.Trace(itemType.Name + " State Type active: " + stateType.Name);
                    states.Add(stateId);
                    continue;
                }
                Logger.Warn($"[{itemType}] Unable to parse ID '{stateType.Id}' of state type '" +
                            $"{stateType.Name}' to int. State Type skipped.");
            }
            // The sentinel is appended after the loop, so it is the last entry even when no state
            // type survives.
            states.Add(UNKNOWN_STATE_TYPE_ID);
            
            return states;
        }
        
        public SeiActionType FindActionById(int itemTypeID, int actionTypeId)
        {
            try
            {
                // An unknown item type yields an empty list, so First throws and the method
                // returns null in that case too.
                return GetActionsForItemType(itemTypeID).First(action =>
                    action.Id.Equals($"{actionTypeId}"));
            }
            catch (InvalidOperationException)
            {
                Logger.Error($"Action for ID {actionTypeId} not found or ambiguous.");
                return null;
            }
        }
        public SeiActionType FindActionByTid(int itemTypeID, string actionTid)
        {
            try
            {
                return GetActionsForItemType(itemTypeID).First(action =>
                    action.ThirdPartyId.Equals(actionTid ?? ""));
            }
            catch (InvalidOperationException)
            {
                Logger.Error("Action for ID " + actionTid + " not found or ambiguous.");
                return null;
            }
        }

        public SeiEventType FindEventTypeByTID(string tid)
        {
            try
            {
                // Single searches only the top-level native event types. Zero matches and several
                // matches both throw, and either way the method returns null.
                return _config.NativeEventTypes.Single(action => action.ThirdPartyId == tid);
            }
            catch (InvalidOperationException)
            {
                Logger.Error("Event Type for ID " + tid + " not found or ambiguous.");
                return null;
            }
        }
    }
}
