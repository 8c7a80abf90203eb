/*
 * Represents a client log-off as a ClientEvent that carries the inherited ActiveDirectoryUser.
 * Both constructors fix the type to ClientLoggedOff.
 */
using SolneDor.Base;


namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    public sealed class ClientLoggedOff : ClientEvent
    {
        #region Constructors

        public ClientLoggedOff()
            : base(EventType.ClientLoggedOff)
        {
        }

        public ClientLoggedOff(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.ClientLoggedOff, sourceID, causeID, time)
        {
        }
        #endregion
    }
}
