/*
 * Event of type MDBStorageOverflow. Both constructors fix the type and pass the IDs and time to
 * HeavyweightEvent unchanged.
 */
using SolneDor.Base;


namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    public sealed class MDBStorageOverflow : HeavyweightEvent
    {
        #region Constructors

        public MDBStorageOverflow()
            : base(EventType.MDBStorageOverflow)
        {
        }

        public MDBStorageOverflow(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.MDBStorageOverflow, sourceID, causeID, time)
        {
        }
        #endregion
    }
}
