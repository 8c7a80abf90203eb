/*
 * Event of type MDBCannotMountZone. Both constructors fix the type and pass the IDs and time to
 * HeavyweightEvent unchanged.
 */
using SolneDor.Base;


namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    public sealed class MDBCannotMountZone : HeavyweightEvent
    {
        #region Constructors

        public MDBCannotMountZone()
            : base(EventType.MDBCannotMountZone)
        {
        }

        public MDBCannotMountZone(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.MDBCannotMountZone, sourceID, causeID, time)
        {
        }
        #endregion
    }
}
