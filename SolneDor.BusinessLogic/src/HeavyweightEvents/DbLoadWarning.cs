/*
 * Represents a database load warning. Both constructors fix the type to DbLoadWarning and pass the
 * other values to HeavyweightEvent unchanged.
 */
using SolneDor.Base;


namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    public sealed class DbLoadWarning : HeavyweightEvent
    {
        #region Constructors

        public DbLoadWarning()
            : base(EventType.DbLoadWarning)
        {
        }

        public DbLoadWarning(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.DbLoadWarning, sourceID, causeID, time)
        {
        }
        #endregion
    }
}
