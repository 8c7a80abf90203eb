/*
 * Represents a confirmed alarm as a UserAlarmBaseEvent. Both constructors hand the base class the
 * fixed type AlarmConfirmed, so a caller can never create this class with another type.
 */
using System;
using SolneDor.Base;


namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    /// <summary>
    /// An alarm is confirmed (i.e. the UI button).
    /// </summary>
    public sealed class AlarmConfirmed : UserAlarmBaseEvent
    {
        #region Constructors

        public AlarmConfirmed()
            : base(EventType.AlarmConfirmed)
        {

        }

        /// <summary>
        /// Passes the event, source and cause IDs and the time to the base class unchanged.
        /// </summary>
        public AlarmConfirmed(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.AlarmConfirmed, sourceID, causeID, time)
        {
        }

        #endregion
    }
}
