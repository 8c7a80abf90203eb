/*
 * Supplies one built-in item type, the OnGuard system sensor with four connection states, and
 * answers the other configuration queries with an empty list or null. The sensor's type id, name
 * and states are rebuilt from private fields on each call, so GetItemTypeInfos, GetActiveItemTypes
 * and GetStateTypeInfos agree with each other. GetItemTypeId and GetItemTypeThirdPartyId match
 * only the sensor and throw ArgumentException otherwise, which PluginConfigurationManager reads as
 * a miss. GetOnGuardSystemSeiItem builds the matching system item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.EventInterface;
using SolneDor.SEIFramework.Configuration;
using SolneDor.SEIPluginConfiguration;

namespace SolneDor.LenelOnGuard.SEIPlugin
{
    public class PredefinedItemsConfigurationManager : IConfigurationManager
    {
        public List<SeiActionType> GetActionsForItemType(int itemTypeId)
        {
            return new List<SeiActionType>();
        }

        // States available on the parent device, the OnGuard System Device
        public List<SeiTypeInfo> GetStateTypeInfos()
        {
            return GetOnGuardSystemSupportedStates();
        }

        public int GetItemTypeId(string lnlItemType)
        {
            // Only the exact, case-sensitive name matches: OnGuard_System gives 2001, while
            // onguard_system throws.
            if (lnlItemType.Equals(_onGuardItemTypeName))
                return _onGuardSystemSensorTypeId;

            throw new ArgumentException($"Cannot find predefined item type '{lnlItemType}'", nameof(lnlItemType));
        }

        public string GetItemTypeThirdPartyId(int cayugaId)
        {
            // Only the sensor type id 2001 maps back; the system item's own id 3001 is not an item
            // type id here and throws.
            if (cayugaId == _onGuardSystemSensorTypeId)
                return _onGuardSystemSensorThirdPartyId;

            throw new ArgumentException($"Cannot find item type with Cayuga ID '{cayugaId}'", nameof(cayugaId));
        }

        // This is adding to the drop down in the Client
        public IEnumerable<SeiItemType> GetActiveItemTypes()
        {
            var itemTypes = new List<SeiItemType>();
            var onGuardSensor = GetOnGuardSystemSensor();
            var states = GetOnGuardSystemSupportedStates();

            // The item type gets an empty third party id while each of its state types gets the
            // sensor's third party id; ids are the numbers as strings, so the type is 2001 and its
            // states 1001 to 1004.
            var systemSensor = new SeiItemType
            {
                Id = onGuardSensor.Id.ToString(),
                Name = onGuardSensor.Name,
                Active = true,
                ThirdPartyId = string.Empty,
                ActionTypes = new List<SeiActionType>(),
                SubItems = new List<SeiItemType>(),
                AssignedEventTypes = new List<SeiEventType>(),
                StateTypes = states.Select(a =>
                {
                    var stateType = new SeiStateType
                    {
                        Id = a.Id.ToString(),
                        Name = a.Name,
                        Active = true,
                        ThirdPartyId = _onGuardSystemSensorThirdPartyId
                    };
                    return stateType;
                }).ToList()
            };

            itemTypes.Add(systemSensor);

            return itemTypes;
        }

        public List<SeiTypeInfo> GetEventTypeInfos()
        {
            return new List<SeiTypeInfo>();
        }

        public List<SeiTypeInfo> GetEventTypeInfos(IList<SeiEventType> eventTypeList, bool considerChildren)
        {
            return new List<SeiTypeInfo>();
        }

        public List<SeiItemTypeInfo> GetItemTypeInfos()
        {
            return new List<SeiItemTypeInfo>
            {
                GetOnGuardSystemSensor()
            };
        }

        public List<SeiTypeInfo> GetActionTypeInfos()
        {
            return new List<SeiTypeInfo>();
        }

        public SeiActionType FindActionById(int itemTypeID, int actionTypeId)
        {
            return null;
        }

        public SeiActionType FindActionByTid(int itemTypeID, string actionTid)
        {
            return null;
        }

        public SeiEventType FindEventTypeByTID(string tid)
        {
            return null;
        }

        private SeiItemTypeInfo GetOnGuardSystemSensor()
        {
            // The sensor's states are the ids 1001 to 1004 taken from the supported-state list,
            // followed by two empty lists.
            return new SeiItemTypeInfo(_onGuardSystemSensorTypeId, _onGuardItemTypeName, GetOnGuardSystemSupportedStates().Select(a => a.Id),
                new List<int>(), new List<int>());
        }

        private List<SeiTypeInfo> GetOnGuardSystemSupportedStates()
        {
            // These state ids are listed in a different order from the ConnectionState members 0
            // to 3, so a ConnectionState value cannot be turned into a state id by adding 1001 to
            // it.
            return new List<SeiTypeInfo>
            {
                new SeiTypeInfo(1001, "Connected"),
                new SeiTypeInfo(1002, "Disconnected"),
                new SeiTypeInfo(1003, "Unauthorized"),
                new SeiTypeInfo(1004, "Unsubscribed"),
            };
        }

        /// <summary>
        /// Type id 2001 is shared by both id lookups, the item type info and the system item, while
        /// 3001 is used only as the system item's own id.
        /// </summary>
        private readonly int _onGuardSystemSensorTypeId = 2001;
        private readonly int _onGuardSystemCayugaId = 3001;
        private readonly string _onGuardItemTypeName = "OnGuard_System";
        private readonly string _onGuardSystemSensorThirdPartyId = "ONGUARD_SYSTEM";

        public OnGuardSystemSeiDevice GetOnGuardSystemSeiItem()
        {
            // Each call returns a new item whose connection state starts at Connected, the enum
            // member whose value is zero.
            return new OnGuardSystemSeiDevice(_onGuardSystemCayugaId, @"OnGuard System", _onGuardSystemSensorTypeId);
        }
    }
}
