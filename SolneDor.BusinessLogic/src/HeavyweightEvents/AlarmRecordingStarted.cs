/*
 * Represents the start of an alarm recording. Both constructors fix the type to
 * AlarmRecordingStarted and pass the other values to HeavyweightEvent unchanged.
 */
using SolneDor.Base;


namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    public sealed class AlarmRecordingStarted : HeavyweightEvent
    {
        #region Constructors

        public AlarmRecordingStarted()
            : base(EventType.AlarmRecordingStarted)
        {
        }

        public AlarmRecordingStarted(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.AlarmRecordingStarted, sourceID, causeID, time)
        {
        }
        #endregion


    }
}
