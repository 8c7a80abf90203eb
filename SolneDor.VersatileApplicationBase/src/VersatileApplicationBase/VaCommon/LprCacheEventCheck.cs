using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.Base;

namespace SolneDor.VersatileApplicationBase.VaCommon
{
    /// <summary>
    /// This class checks if an update of the internal lane cache is needed and implements the process to update the 
    /// cache. The different methods that are needed for the check are grouped in this class.
    /// </summary>
    internal class LprCacheEventCheck
    {
        private readonly IEntityTypeCheck _entityTypeCheck;
        private readonly EntityType _laneType;
    
        /// <summary>
        /// laneType is the entity type whose changes affect the lane cache.
        /// </summary>
        internal LprCacheEventCheck(IEntityTypeCheck entityTypeCheck, EntityType laneType)
        {
            _entityTypeCheck = entityTypeCheck;
            _laneType = laneType;
        }

        /// <summary>
        /// Check if the event signals that the lane has to be updated.
        /// </summary>
        internal bool IsLaneUpdateNeeded(HeavyweightEvent obj)
        {
            // Both the event type code and the runtime class must match. An event whose code says
            // changed but is not an EntityChanged yields false. Station changes do not count here,
            // unlike in IsCacheUpdateNeeded.
            return
                (
                    obj.Type == EventType.EntityChangedEvent &&
                    obj is EntityChanged entityChanged &&
                    _entityTypeCheck.IsEqualOrSubtypeOf(_laneType, entityChanged.EntityType)

                );
        }
        /// <summary>
        /// Checks when a new look up table for lanes has to be filled because a change in lane relevant information has
        /// occurred.
        /// </summary>
        internal bool IsCacheUpdateNeeded(HeavyweightEvent obj)
        {
            // Any other event type leaves the cache as it is. A station reconfiguration always
            // forces a rebuild, whatever entity is involved.
            switch (obj.Type)
            {
                case EventType.EntityChangedEvent:
                {
                    return HandleEntityChanged(obj);
                }
                case EventType.EntityDeletedEvent:
                {
                    return HandleEntityDeleted(obj);
                }
                case EventType.EntitySetEvent:
                {
                    return HandleEntitySet(obj);
                }
                case EventType.StationReconfigurationEvent:
                {
                    return true;
                }

                default: { return false; }
            }
        }

        /// <summary>
        /// Stations and lane types both feed the cache, so a change, deletion or set on either
        /// requires a rebuild.
        /// </summary>
        private bool HandleEntityChanged(HeavyweightEvent obj)
        {
            if (obj is EntityChanged entityChanged &&
                (entityChanged.EntityType == EntityType.Station ||
                _entityTypeCheck.IsEqualOrSubtypeOf(_laneType, entityChanged.EntityType)))
            {
                return true;
            }
            return false;
        }

        private bool HandleEntityDeleted(HeavyweightEvent obj)
        {
            if (obj is EntityDeleted entityDeleted &&
                (entityDeleted.EntityType == EntityType.Station ||
                _entityTypeCheck.IsEqualOrSubtypeOf(_laneType, entityDeleted.EntityType)))
            {
                return true;
            }
            return false;
        }

        private bool HandleEntitySet(HeavyweightEvent obj)
        {
            if (obj is EntitySet entitySet &&
                (entitySet.EntityType == EntityType.Station ||
                _entityTypeCheck.IsEqualOrSubtypeOf(_laneType, entitySet.EntityType)))
            {
                return true;
            }
            return false;
        }
    }
}
