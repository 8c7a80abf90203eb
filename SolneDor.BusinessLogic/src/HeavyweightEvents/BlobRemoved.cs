/*
 * Represents a removed blob. Both constructors fix the type to BlobRemoved and pass the other
 * values to HeavyweightEvent.
 */
using SolneDor.Base;


namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    public sealed class BlobRemoved : HeavyweightEvent
    {
        #region Constructors

        public BlobRemoved()
            : base(EventType.BlobRemoved)
        {
        }

        public BlobRemoved(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.BlobRemoved, sourceID, causeID, time)
        {
        }
        #endregion

    }
}
