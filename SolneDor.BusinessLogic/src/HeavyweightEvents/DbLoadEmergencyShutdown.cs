/*
 * Represents an emergency shutdown caused by database load. Both constructors fix the type to
 * DbLoadEmergencyShutdown and pass the other values to HeavyweightEvent unchanged.
 */
using SolneDor.Base;


namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    public sealed class DbLoadEmergencyShutdown : HeavyweightEvent
    {
        #region Constructors

        public DbLoadEmergencyShutdown()
            : base(EventType.DbLoadEmergencyShutdown)
        {
        }

        public DbLoadEmergencyShutdown(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.DbLoadEmergencyShutdown, sourceID, causeID, time)
        {
        }
        #endregion
    }
}
