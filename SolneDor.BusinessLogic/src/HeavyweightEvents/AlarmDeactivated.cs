/*
 * Represents an alarm deactivation. Both constructors pin the type to AlarmDeactivated, and the
 * other values pass straight to HeavyweightEvent.
 */
using SolneDor.Base;


namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    public sealed class AlarmDeactivated : HeavyweightEvent
    {

        #region Constructors

        public AlarmDeactivated()
            : base(EventType.AlarmDeactivated)
        {
        }

        public AlarmDeactivated(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.AlarmDeactivated, sourceID, causeID, time)
        {
        }
        #endregion
    }
}
