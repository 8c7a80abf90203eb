/*
 * Brings an event interface item's child entities (state triggers, event triggers and actions) in
 * line with the types its item type supports on the device. Each kind is first pruned of children
 * whose type is no longer supported, then missing children are created and existing ones renamed
 * to match. After the state triggers are in place, their statuses are set from the current state
 * ids. Everything goes through the repository, and the first non-OK Error ends the run.
 */
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.VersatileApplicationBase.EventInterface
{
    public class TriggerAndActionEntitiesUpdater
    {
        /// <summary>
        /// Supplies the supported item, state, event and action types and the optional state groups
        /// that every sync and delete pass reads.
        /// </summary>
        private readonly EventInterfaceDeviceEntity _deviceEntity;
        private readonly IEntityRepository _entityRepository;
        /// <summary>
        /// Looks up existing children by item and type, so the create pass can tell whether to
        /// create or rename.
        /// </summary>
        private readonly EntityFinder _finder;

        /// <summary>
        /// Each null argument throws ArgumentException (not ArgumentNullException), naming the
        /// parameter.
        /// </summary>
        public TriggerAndActionEntitiesUpdater(EventInterfaceDeviceEntity deviceEntity, IEntityRepository entityRepository, EntityFinder finder)
        {
            _deviceEntity =
                deviceEntity ?? throw new ArgumentException("Argument must not be null", nameof(deviceEntity));
            _entityRepository =
                entityRepository ?? throw new ArgumentException("Argument must not be null", nameof(entityRepository));
            _finder = finder ?? throw new ArgumentException("Argument must not be null", nameof(finder));
        }

        public Error Update(EventInterfaceItem itemEntity, IEnumerable<int> currentStates)
        {
            // currentStates is enumerated once here into a list, so later passes do not enumerate
            // the caller's sequence again; triggers are synced before actions, and a trigger error
            // skips the action pass.
            Error result = SynchronizeTriggers(itemEntity, currentStates.ToList());

            if (result != Error.OK)
                return result;

            return SynchronizeActions(itemEntity);
        }

        private Error SynchronizeTriggers(EventInterfaceItem itemEntity, List<int> currentStates)
        {
            // Unsupported triggers are deleted before creation, so a type dropped from the item
            // type does not keep its trigger.
            DeleteTriggerEntities(itemEntity);
            return CreateOrUpdateTriggers(itemEntity, currentStates);
        }

        private Error SynchronizeActions(EventInterfaceItem itemEntity)
        {
            DeleteActionEntities(itemEntity);
            return CreateOrUpdateEntities(
                itemEntity,
                itemType => _deviceEntity.SupportedActionTypes.FindAll(t => itemType.SupportedActionTypeIds.Contains(t.Id)),
                _finder.GetAction,
                CreateActionEntity
            );
        }

        /// <summary>
        /// State triggers must exist before their statuses are set, because GetAllStateTriggers is
        /// called only after the create pass and so also returns triggers just created.
        /// </summary>
        private Error CreateOrUpdateTriggers(EventInterfaceItem itemEntity, List<int> currentStateIds)
        {
            Error error = CreateOrUpdateEntities(
                itemEntity,
                itemType => _deviceEntity.SupportedStateTypes.FindAll(t => itemType.SupportedStateTypeIds.Contains(t.Id)),
                _finder.GetStateTrigger,
                CreateStateTriggerEntity
            );

            if (error != Error.OK)
                return error;

            List<EventInterfaceStateTrigger> allStateTriggers = _finder.GetAllStateTriggers(itemEntity).ToList();
            // Without state groups only one current state counts; with groups, each group picks
            // its own current state.
            if (_deviceEntity.SupportedStateGroups == null || _deviceEntity.SupportedStateGroups.Count == 0)
            {
                SetStateWithoutStateGroups(currentStateIds, allStateTriggers);
            }
            else
            {
                SetStateWithStateGroups(currentStateIds, allStateTriggers);
            }

            return CreateOrUpdateEntities(
                itemEntity,
                itemType => _deviceEntity.SupportedEventTypes.FindAll(t => itemType.SupportedEventTypeIds.Contains(t.Id)),
                _finder.GetEventTrigger,
                CreateEventTriggerEntity
            );
        }

        /// <summary>
        /// Groups with no current state are skipped, so their triggers keep their previous
        /// statuses. Example: group {3,4,5}, not default, current states [7,4]: trigger 4 gets 1,
        /// triggers 3 and 5 get 0, and a trigger for state 7 is not touched by this group.
        /// </summary>
        private void SetStateWithStateGroups(List<int> currentStateIds, List<EventInterfaceStateTrigger> allStateTriggers)
        {
            foreach (EventInterfaceStateGroup stateGroup in _deviceEntity.SupportedStateGroups)
            {
                if (currentStateIds.Any(stateId => stateGroup.StateTypeIds.Contains(stateId)))
                {
                    // When several current states fall in one group, the first in the caller's
                    // order wins.
                    int currentStateIdInStateGroup = currentStateIds.First(stateId => stateGroup.StateTypeIds.Contains(stateId));

                    foreach (EventInterfaceStateTrigger trigger in allStateTriggers.Where(trigger => stateGroup.StateTypeIds.Contains(trigger.StateId)))
                    {
                        trigger.Status = GetStateForStateGroupTrigger(trigger, currentStateIdInStateGroup, stateGroup);
                        // The status is saved through the repository after the in-memory trigger
                        // has been updated.
                        _entityRepository.SetStatus(trigger.ID, trigger.Status);
                    }
                }
            }
        }

        /// <summary>
        /// Returns 0 for a trigger that is not the group's current state, otherwise 2 in the
        /// default group and 1 in any other group.
        /// </summary>
        private int GetStateForStateGroupTrigger(EventInterfaceStateTrigger stateTrigger, int currentStateId, EventInterfaceStateGroup stateGroup)
        {
            int stateGroupState = 0;
            if (stateTrigger.StateId == currentStateId)
            {
                stateGroupState = stateGroup.IsDefaultGroup ? 2 : 1;
            }
            return stateGroupState;
        }

        private void SetStateWithoutStateGroups(List<int> currentStateIds, List<EventInterfaceStateTrigger> allStateTriggers)
        {
            // First() throws InvalidOperationException on an empty list, so at least one current
            // state must be passed when the device has no state groups.
            int currentStateId = currentStateIds.First();
            foreach (EventInterfaceStateTrigger trigger in allStateTriggers)
            {
                if (trigger.StateId == currentStateId)
                {
                    trigger.Status = 1;
                }
                else if (trigger.Status > 0)
                {
                    trigger.Status = 0;
                }

                // Every state trigger is saved, including those whose status did not change.
                _entityRepository.SetStatus(trigger.ID, trigger.Status);
            }
        }

        /// <summary>
        /// Generic create-or-rename pass: getTypes picks the device types this item type supports,
        /// get finds an existing child for a type, and create builds one when none exists. If the
        /// item's type id matches no supported item type, nothing is done and OK is returned.
        /// </summary>
        private Error CreateOrUpdateEntities(
            EventInterfaceItem itemEntity,
            Func<EventInterfaceItemType, IEnumerable<EventInterfaceType>> getTypes,
            Func<EventInterfaceItem, EventInterfaceType, HeavyweightEntity> get,
            Func<EventInterfaceItem, EventInterfaceType, Error> create
        )
        {
            Error error = Error.OK;

            EventInterfaceItemType itemType = _deviceEntity.SupportedItemTypes.Find(t => t.Id == itemEntity.TypeId);

            if (itemType != null)
            {
                foreach (EventInterfaceType type in getTypes(itemType))
                {
                    HeavyweightEntity entity = get(itemEntity, type);

                    if (entity == null)
                    {
                        // Creation stops at the first failing type; children created before it
                        // stay in place.
                        error = create(itemEntity, type);
                        if (error != Error.OK)
                        {
                            return error;
                        }
                    }
                    else
                    {
                        // update name if necessary
                        if (!string.Equals(entity.Name, type.Name))
                        {
                            // The rename is only persisted when the name actually differs, using
                            // string.Equals, which is ordinal and case-sensitive.
                            entity.Name = type.Name;
                            error = _entityRepository.SetEntity(entity, VmsTimeout.Default);
                            if (error != Error.OK)
                            {
                                return error;
                            }
                        }
                    }
                }
            }

            return error;
        }

        #region "Delete"

        private void DeleteTriggerEntities(EventInterfaceItem itemEntity)
        {
            DeleteStateTriggerEntities(itemEntity);
            DeleteEventTriggerEntities(itemEntity);
        }

        private void DeleteStateTriggerEntities(EventInterfaceItem itemEntity)
        {
            DeleteEntitiesIfNoLongerSupported(
                itemEntity,
                itemType => _deviceEntity.SupportedStateTypes.FindAll(t => itemType.SupportedStateTypeIds.Contains(t.Id)),
                ShouldBeDeleted
            );

            // Only state triggers are judged here; other children return false, so this pass
            // leaves event triggers and actions alone.
            bool ShouldBeDeleted(HeavyweightEntity entity, IEnumerable<EventInterfaceType> supportedTypes)
            {
                if (entity is EventInterfaceStateTrigger stateTrigger)
                {
                    // Matches by StateId against the ids of the supported state types.
                    return !supportedTypes.Select(t => t.Id).Contains(stateTrigger.StateId);
                }

                return false;
            }
        }

        private void DeleteEventTriggerEntities(EventInterfaceItem itemEntity)
        {
            DeleteEntitiesIfNoLongerSupported(
                itemEntity,
                itemType => _deviceEntity.SupportedEventTypes.FindAll(t => itemType.SupportedEventTypeIds.Contains(t.Id)),
                ShouldBeDeleted
            );

            bool ShouldBeDeleted(HeavyweightEntity entity, IEnumerable<EventInterfaceType> supportedTypes)
            {
                if (entity is EventInterfaceEventTrigger eventTrigger)
                {
                    // Matches by EventId against the ids of the supported event types.
                    return !supportedTypes.Select(t => t.Id).Contains(eventTrigger.EventId);
                }

                return false;
            }
        }

        private void DeleteActionEntities(EventInterfaceItem itemEntity)
        {
            DeleteEntitiesIfNoLongerSupported(
                itemEntity,
                itemType => _deviceEntity.SupportedActionTypes.FindAll(t => itemType.SupportedActionTypeIds.Contains(t.Id)),
                ShouldBeDeleted
            );

            bool ShouldBeDeleted(HeavyweightEntity entity, IEnumerable<EventInterfaceType> supportedTypes)
            {
                if (entity is EventInterfaceAction action)
                {
                    // Matches by ActionId against the ids of the supported action types.
                    return !supportedTypes.Select(t => t.Id).Contains(action.ActionId);
                }

                return false;
            }
        }

        /// <summary>
        /// Walks the item's current children and deletes, through the repository, each one the
        /// predicate marks as no longer supported. An unknown item type deletes nothing.
        /// </summary>
        private void DeleteEntitiesIfNoLongerSupported(
            EventInterfaceItem itemEntity,
            Func<EventInterfaceItemType, IEnumerable<EventInterfaceType>> getTypes,
            Func<HeavyweightEntity, IEnumerable<EventInterfaceType>, bool> shouldBeDeleted
        )
        {
            EventInterfaceItemType itemType = _deviceEntity.SupportedItemTypes.Find(t => t.Id == itemEntity.TypeId);

            if (itemType != null)
            {
                // The supported types are listed once so the predicate can test every child
                // against the same list.
                List<EventInterfaceType> supportedTypes = getTypes(itemType).ToList();

                foreach (HeavyweightEntity child in itemEntity.Children)
                {
                    if (shouldBeDeleted(child, supportedTypes))
                    {
                        _entityRepository.DeleteEntity(child.ID, VmsTimeout.Default);
                    }
                }
            }
        }

        #endregion

        #region "Create"

        private Error CreateStateTriggerEntity(EventInterfaceItem itemEntity, EventInterfaceType stateType)
        {
            // New ids come from the repository's NextId, and the installation comes from the
            // device; the name and state id are copied from the device's state type.
            var newStateTrigger = new EventInterfaceStateTrigger
            {
                InstallationID = _deviceEntity.InstallationID,
                ID = _entityRepository.NextId,
                Name = stateType.Name,
                Type = EntityType.IIO2EventInterfaceStateTrigger,
                StateId = stateType.Id
            };

            return StoreEntity(itemEntity, newStateTrigger);
        }

        private Error CreateEventTriggerEntity(EventInterfaceItem itemEntity, EventInterfaceType eventType)
        {
            // Same pattern as state triggers, with the event type's id stored as EventId.
            var newEventTrigger = new EventInterfaceEventTrigger
            {
                InstallationID = _deviceEntity.InstallationID,
                ID = _entityRepository.NextId,
                Name = eventType.Name,
                Type = EntityType.IIO2EventInterfaceEventTrigger,
                EventId = eventType.Id
            };

            return StoreEntity(itemEntity, newEventTrigger);
        }

        private Error CreateActionEntity(EventInterfaceItem itemEntity, EventInterfaceType type)
        {
            // Same pattern, with the action type's id stored as ActionId.
            var newAction = new EventInterfaceAction
            {
                InstallationID = _deviceEntity.InstallationID,
                ID = _entityRepository.NextId,
                Name = type.Name,
                Type = EntityType.IIO2EventInterfaceAction,
                ActionId = type.Id
            };

            return StoreEntity(itemEntity, newAction);
        }

        private Error StoreEntity(EventInterfaceItem item, HeavyweightEntity entity)
        {
            // The child is added to the in-memory item before it is stored, so later finder
            // lookups on this item can see it.
            item.Children.Add(entity);

            return _entityRepository.AddEntity(entity, item.ID, -1, item.ID, -1);
        }

        #endregion
    }
}
