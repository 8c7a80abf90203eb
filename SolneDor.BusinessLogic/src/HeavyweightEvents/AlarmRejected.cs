/*
 * Represents a rejected alarm as a UserAlarmBaseEvent. Both constructors fix the type to
 * AlarmRejected, and the class adds no fields.
 */
using System;
using SolneDor.Base;


namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    public sealed class AlarmRejected : UserAlarmBaseEvent
    {
        #region Constructors

        public AlarmRejected()
            : base(EventType.AlarmRejected)
        {

        }

        public AlarmRejected(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.AlarmRejected, sourceID, causeID, time)
        {
        }
        #endregion
    }
}
