/*
 * Represents a locally confirmed alarm. Both constructors pass the fixed type
 * AlarmConfirmedLocally to HeavyweightEvent, and the class adds no fields of its own.
 */
using SolneDor.Base;


namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    public sealed class AlarmConfirmedLocally : HeavyweightEvent
    {
        #region Constructors

        public AlarmConfirmedLocally()
            : base(EventType.AlarmConfirmedLocally)
        {

        }

        /// <summary>
        /// Passes the given IDs and time to the base class unchanged.
        /// </summary>
        public AlarmConfirmedLocally(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.AlarmConfirmedLocally, sourceID, causeID, time)
        {
        }
        #endregion

    }
}
