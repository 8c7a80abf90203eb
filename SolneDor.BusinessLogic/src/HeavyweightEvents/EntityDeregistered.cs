/*
 * Represents a deregistered entity. Both constructors fix the type to EntityDeregistered and pass
 * the IDs and time to HeavyweightEvent unchanged.
 */
using SolneDor.Base;


namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    public sealed class EntityDeregistered : HeavyweightEvent
    {
        #region Constructors

        public EntityDeregistered()
            : base(EventType.EntityDeregistered)
        {
        }

        public EntityDeregistered(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.EntityDeregistered, sourceID, causeID, time)
        {
        }
        #endregion
    }
}
