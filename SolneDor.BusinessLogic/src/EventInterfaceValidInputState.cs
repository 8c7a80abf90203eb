/*
 * Chooses the valid input state for an event interface entity: 2 when it is a state trigger whose
 * state type belongs to a default state group of its owning device, otherwise 1. The owning device
 * is found by walking logical parents through the entity agent, and its heavyweight record then
 * supplies the state groups.
 */
using System;
using System.Linq;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
    public class EventInterfaceValidInputState : IEventInterfaceValidInputState
    {
        private readonly IEntityAgent _entityAgent;
        private const int GROUP_DEFAULT_STATE = 1;
        private const int MULTI_STATE_DEFAULT_GROUP_STATE = 2;

        public EventInterfaceValidInputState(IEntityAgent entityAgent)
        {
            this._entityAgent = entityAgent;
        }

        public int GetValidStateForEventInterfaceGroup(ILightweightEntity entity)
        {
            if (!IsEventInterfaceDefaultGroup(entity))
            {
                return GROUP_DEFAULT_STATE;
            }
            else
            {
                return MULTI_STATE_DEFAULT_GROUP_STATE;
            }
        }

        /// <summary>
        /// Returns false, which yields state 1, when the parent walk fails, when the device has no
        /// default groups, or when the entity does not load as a state trigger.
        /// </summary>
        private bool IsEventInterfaceDefaultGroup(ILightweightEntity entity)
        {
            long eventInterfaceDeviceEntityId;
            try
            {
                // Any exception from the parent walk, including the ErrorException raised on
                // reaching a null entity, is treated as not being a default group.
                eventInterfaceDeviceEntityId = this.GetEventInterfaceDeviceEntityId(entity);
            }
            catch (Exception)
            {
                return false;
            }
            
            var eventInterfaceDeviceEntity = _entityAgent.GetHeavyweightEntityByID<EventInterfaceDeviceEntity>(eventInterfaceDeviceEntityId).ReturnValue;
            var supportedDefaultGroups = eventInterfaceDeviceEntity.SupportedStateGroups
                .Where(eventInterfaceStateGroup => eventInterfaceStateGroup.IsDefaultGroup).ToList();
            if (supportedDefaultGroups.IsEmpty())
            {
                return false;
            }

            var (error, eventInterFaceStateTrigger) = this._entityAgent.GetHeavyweightEntityByID<EventInterfaceStateTrigger>(entity.ID);
            if (error == Error.OK)
            {
                // Example: a trigger with StateId 5 and one default group with StateTypeIds {3, 5}
                // gives true, so the caller returns 2; with {3, 4} it gives false and the caller
                // returns 1.
                return supportedDefaultGroups.Select(
                        supportedStateGroup => supportedStateGroup.StateTypeIds)
                    .Select(stateTypeIds => stateTypeIds.Contains(eventInterFaceStateTrigger.StateId))
                    .Any(isDefaultGroup => isDefaultGroup);
            }
            return false;
        }

        /// <summary>
        /// Recurses upward through LogicalParentID until an entity of device type is reached and
        /// returns its ID; a device passed in returns its own ID.
        /// </summary>
        private long GetEventInterfaceDeviceEntityId(ILightweightEntity lightweightEntity)
        {
            if (lightweightEntity == null)
            {
                throw new ErrorException(new Error(ErrorCode.EventInterfaceInvalidTrigger));
            }

            if ((int)lightweightEntity.Type == (int)EntityType.EventInterfaceDevice)
            {
                return lightweightEntity.ID;
            }

            var parentEntity = this._entityAgent.GetLightweightEntity(lightweightEntity.LogicalParentID);
            return this.GetEventInterfaceDeviceEntityId(parentEntity);
        }
    }
}
