/*
 * Represents a started recording. Both constructors fix the type to RecordingStarted and pass the
 * IDs and time through unchanged.
 */
using SolneDor.Base;


namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    public sealed class RecordingStarted : HeavyweightEvent
    {
        #region Constructors

        public RecordingStarted()
            : base(EventType.RecordingStarted)
        {
        }

        public RecordingStarted(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.RecordingStarted, sourceID, causeID, time)
        {
        }
        #endregion

    }
}
