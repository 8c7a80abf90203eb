/*
 * Event of type MDBWriteAccessDelayed. Both constructors fix the type and pass the IDs and time to
 * HeavyweightEvent unchanged, with no added fields.
 */
using SolneDor.Base;


namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    public sealed class MDBWriteAccessDelayed : HeavyweightEvent
    {
        #region Constructors

        public MDBWriteAccessDelayed()
            : base(EventType.MDBWriteAccessDelayed)
        {
        }

        public MDBWriteAccessDelayed(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.MDBWriteAccessDelayed, sourceID, causeID, time)
        {
        }
        #endregion
    }
}
