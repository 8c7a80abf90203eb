/*
 * Represents a stopped recording. Both constructors fix the type to RecordingStopped and pass the
 * IDs and time through.
 */
using SolneDor.Base;


namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    public sealed class RecordingStopped : HeavyweightEvent
    {
        #region Constructors

        public RecordingStopped()
            : base(EventType.RecordingStopped)
        {
        }

        public RecordingStopped(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.RecordingStopped, sourceID, causeID, time)
        {
        }
        #endregion
    }
}
