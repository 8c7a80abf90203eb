/*
 * Represents the end of an alarm recording. Both constructors fix the type to
 * AlarmRecordingStopped and pass the other values to HeavyweightEvent unchanged.
 */
using SolneDor.Base;


namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    public sealed class AlarmRecordingStopped : HeavyweightEvent
    {
        #region Constructors

        public AlarmRecordingStopped()
            : base(EventType.AlarmRecordingStopped)
        {
        }

        public AlarmRecordingStopped(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.AlarmRecordingStopped, sourceID, causeID, time)
        {
        }
        #endregion
    }
}
