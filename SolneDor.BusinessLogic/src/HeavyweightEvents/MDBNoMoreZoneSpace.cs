/*
 * Event of type MDBNoMoreZoneSpace. Both constructors fix the type and pass the IDs and time to
 * HeavyweightEvent unchanged.
 */
using SolneDor.Base;


namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    public sealed class MDBNoMoreZoneSpace : HeavyweightEvent
    {
        #region Constructors

        public MDBNoMoreZoneSpace()
            : base(EventType.MDBNoMoreZoneSpace)
        {
        }

        public MDBNoMoreZoneSpace(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.MDBNoMoreZoneSpace, sourceID, causeID, time)
        {
        }
        #endregion
    }
}
