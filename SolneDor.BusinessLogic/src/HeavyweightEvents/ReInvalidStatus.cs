/*
 * Event of type ReInvalidStatus. Both constructors fix the type and pass the other values to
 * HeavyweightEvent.
 */
using SolneDor.Base;


namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    public sealed class ReInvalidStatus : HeavyweightEvent
    {
        #region Constructors

        public ReInvalidStatus()
            : base(EventType.ReInvalidStatus)
        {
        }

        public ReInvalidStatus(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.ReInvalidStatus, sourceID, causeID, time)
        {
        }

        #endregion
    }
}
