/*
 * Represents a deferred alarm as a UserAlarmBaseEvent. Both constructors fix the type to
 * AlarmDeferred and add no fields.
 */
using System;
using SolneDor.Base;


namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    public sealed class AlarmDeferred : UserAlarmBaseEvent
    {
        #region Constructors

        public AlarmDeferred()
            : base(EventType.AlarmDeferred)
        {

        }

        public AlarmDeferred(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.AlarmDeferred, sourceID, causeID, time)
        {
        }


        #endregion
    }
}
