/*
 * Event of type Sys. Both constructors fix that type and pass the IDs and time to HeavyweightEvent
 * unchanged.
 */
using SolneDor.Base;


namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    public sealed class Sys : HeavyweightEvent
    {
        #region Constructors

        public Sys()
            : base(EventType.Sys)
        {
        }

        public Sys(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.Sys, sourceID, causeID, time)
        {
        }
        #endregion
    }
}
