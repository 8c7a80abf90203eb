/*
 * Represents an added blob. Both constructors fix the type to BlobAdded and pass the other values
 * to HeavyweightEvent.
 */
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    public sealed class BlobAdded : HeavyweightEvent
    {
        #region Constructors

        public BlobAdded()
            : base(EventType.BlobAdded)
        {
        }

        public BlobAdded(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.BlobAdded, sourceID, causeID, time)
        {
        }
        #endregion
    }
}
