/*
 * Represents a locally rejected alarm. Both constructors fix the type to AlarmRejectedLocally and
 * pass the IDs and time through unchanged.
 */
using SolneDor.Base;


namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    public sealed class AlarmRejectedLocally : HeavyweightEvent
    {
        #region Constructors

        public AlarmRejectedLocally()
            : base(EventType.AlarmRejectedLocally)
        {
        }

        public AlarmRejectedLocally(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.AlarmRejectedLocally, sourceID, causeID, time)
        {
        }
        #endregion
    }
}
