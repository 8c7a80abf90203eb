/*
 * Represents a failed registration. Both constructors fix the type to RegistrationFailed and pass
 * the IDs and time to HeavyweightEvent.
 */
using SolneDor.Base;


namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    public sealed class RegistrationFailed : HeavyweightEvent
    {
        #region Constructors

        public RegistrationFailed()
            : base(EventType.RegistrationFailed)
        {
        }

        public RegistrationFailed(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.RegistrationFailed, sourceID, causeID, time)
        {
        }
        #endregion
    }
}
