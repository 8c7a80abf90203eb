/*
 * Represents a pressed client button as a ClientEvent, so it inherits the ActiveDirectoryUser
 * element. Both constructors fix the type to ClientButtonPressed.
 */
using SolneDor.Base;


namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    public sealed class ClientButtonPressed : ClientEvent
    {
        #region Constructors

        public ClientButtonPressed()
            : base(EventType.ClientButtonPressed)
        {
        }

        public ClientButtonPressed(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.ClientButtonPressed, sourceID, causeID, time)
        {
        }
        #endregion

    }
}
