/*
 * Represents a failed cyclic database backup. Both constructors fix the type to
 * DbCyclicBackupFailed and pass the other values to HeavyweightEvent unchanged.
 */
using SolneDor.Base;


namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    public sealed class DbCyclicBackupFailed : HeavyweightEvent
    {
        #region Constructors

        public DbCyclicBackupFailed()
            : base(EventType.DbCyclicBackupFailed)
        {
        }

        public DbCyclicBackupFailed(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.DbCyclicBackupFailed, sourceID, causeID, time)
        {
        }
        #endregion
    }
}
