/*
 * Joins two configuration managers behind one interface: the OnGuard one, which is required, and a
 * predefined one, which may be null. Single lookups ask the OnGuard manager first and fall back to
 * the predefined one when it throws ArgumentException or returns null, while list queries
 * concatenate the results of both. The two TryGet helpers turn the ArgumentException contract of
 * the inner managers into a boolean, so a miss in the first manager does not stop the search in
 * the second.
 */
using SolneDor.EventInterface;
using System;
using System.Collections.Generic;
using SolneDor.SEIFramework.Configuration;
using SolneDor.SEIPluginConfiguration;

namespace SolneDor.LenelOnGuard.SEIPlugin
{
    // OnGuard specific + predefined == OnGuard specific first, followed by predefined
    // Predefined + OnGuard specific == Predefined first, followed by OnGuard specific
    public class PluginConfigurationManager : IConfigurationManager
    {
        private readonly IConfigurationManager _onGuardConfigurationManager;
        private readonly IConfigurationManager _predefinedConfigurationManager;

        public PluginConfigurationManager(IConfigurationManager onGuardConfigurationManager,
                                                 IConfigurationManager predefinedConfigurationManager)
        {
            // Only the OnGuard manager is checked because most methods call it directly with no
            // null test, while every use of the predefined one allows null.
            if (onGuardConfigurationManager == null)
                throw new ArgumentException(@"OnGuard configuration manager cannot be null", nameof(onGuardConfigurationManager));

            _onGuardConfigurationManager = onGuardConfigurationManager;
            _predefinedConfigurationManager = predefinedConfigurationManager;
        }

        public int GetItemTypeId(string lnlItemType)
        {
            int ongGuardItemTypeId;
            if (TryGetItemTypeId(_onGuardConfigurationManager, lnlItemType, out ongGuardItemTypeId))
                return ongGuardItemTypeId;

            int predefinedItemTypeId;
            if (TryGetItemTypeId(_predefinedConfigurationManager, lnlItemType, out predefinedItemTypeId))
                return predefinedItemTypeId;

            // Reached only when neither manager knows the type, which includes the case where the
            // predefined manager is null.
            throw new ArgumentException(@"Cannot find item by ID");
        }

        private bool TryGetItemTypeId(IConfigurationManager manager, string type, out int id)
        {
            // An out parameter has to be assigned before any return; callers read id only when
            // true comes back.
            id = 0;
            if (manager == null)
                return false;

            try
            {
                id = manager.GetItemTypeId(type);
                return true;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// With a PredefinedItemsConfigurationManager as fallback, cayugaId 2001 throws
        /// ArgumentException in the OnGuard manager if unknown there, and then yields
        /// ONGUARD_SYSTEM from the predefined one.
        /// </summary>
        public string GetItemTypeThirdPartyId(int cayugaId)
        {
            string onGuardItemType;
            if (TryGetItemTypeThirdPartyId(_onGuardConfigurationManager, cayugaId, out onGuardItemType))
                return onGuardItemType;

            string predefinedItemType;
            if (TryGetItemTypeThirdPartyId(_predefinedConfigurationManager, cayugaId, out predefinedItemType))
                return predefinedItemType;

            throw new ArgumentException($"Cannot find item type with Cayuga ID '{cayugaId}'");
        }

        private bool TryGetItemTypeThirdPartyId(IConfigurationManager manager, int cayugaId, out string itemType)
        {
            itemType = null;
            if (manager == null)
                return false;

            try
            {
                itemType = manager.GetItemTypeThirdPartyId(cayugaId);
                return true;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        public List<SeiActionType> GetActionsForItemType(int itemTypeId)
        {
            // The two action lists are never merged: the predefined list is used only when the
            // OnGuard list has no entries.
            var result = _onGuardConfigurationManager.GetActionsForItemType(itemTypeId);
            // An empty OnGuard list falls through to the predefined list.
            if (_predefinedConfigurationManager != null && result.Count == 0)
                result = _predefinedConfigurationManager.GetActionsForItemType(itemTypeId);

            return result;
        }

        public List<SeiTypeInfo> GetStateTypeInfos() => GetAll(manager => manager.GetStateTypeInfos());

        public IEnumerable<SeiItemType> GetActiveItemTypes() => GetAll(manager => manager.GetActiveItemTypes());

        public List<SeiTypeInfo> GetEventTypeInfos() => GetAll(manager => manager.GetEventTypeInfos());

        public List<SeiItemTypeInfo> GetItemTypeInfos() => GetAll(manager => manager.GetItemTypeInfos());

        public List<SeiTypeInfo> GetActionTypeInfos() => GetAll(manager => manager.GetActionTypeInfos());

        public List<SeiTypeInfo> GetEventTypeInfos(IList<SeiEventType> eventTypeList, bool considerChildren) => GetAll(manager => manager.GetEventTypeInfos(eventTypeList, considerChildren));

        /// <summary>
        /// The OnGuard results are copied into a new list and the predefined results appended after
        /// them; two OnGuard state infos plus the four predefined ones give six entries, OnGuard
        /// first.
        /// </summary>
        private List<T> GetAll<T>(Func<IConfigurationManager, IEnumerable<T>> selector)
        {
            var onGuardInfos = new List<T>(selector(_onGuardConfigurationManager));
            if (_predefinedConfigurationManager != null)
                onGuardInfos.AddRange(selector(_predefinedConfigurationManager));

            return onGuardInfos;
        }

        public SeiActionType FindActionById(int itemTypeID, int actionTypeId)
        {
            // ?? takes the predefined result only when OnGuard returns null, and ?. yields null
            // when there is no predefined manager, so a miss returns null rather than throwing.
            return _onGuardConfigurationManager.FindActionById(itemTypeID, actionTypeId) ??
                   _predefinedConfigurationManager?.FindActionById(itemTypeID, actionTypeId);
        }

        public SeiActionType FindActionByTid(int itemTypeID, string actionTid) 
        {
            return _onGuardConfigurationManager.FindActionByTid(itemTypeID, actionTid) ??
                   _predefinedConfigurationManager?.FindActionByTid(itemTypeID, actionTid);
        }

        public SeiEventType FindEventTypeByTID(string tid)
        {
            return _onGuardConfigurationManager.FindEventTypeByTID(tid) ??
                   _predefinedConfigurationManager?.FindEventTypeByTID(tid);
        }
    }
}
