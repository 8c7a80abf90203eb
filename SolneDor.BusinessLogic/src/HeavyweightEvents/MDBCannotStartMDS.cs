/*
 * Event of type MDBCannotStartMDS. Both constructors fix the type and pass the IDs and time to
 * HeavyweightEvent unchanged.
 */
using SolneDor.Base;


namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    public sealed class MDBCannotStartMDS : HeavyweightEvent
    {
        #region Constructors

        public MDBCannotStartMDS()
            : base(EventType.MDBCannotStartMDS)
        {
        }

        public MDBCannotStartMDS(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.MDBCannotStartMDS, sourceID, causeID, time)
        {
        }
        #endregion
    }
}
