/*
 * Represents a change of server time. Both constructors fix the type to ServerTimeChanged and pass
 * the IDs and time to HeavyweightEvent.
 */
using SolneDor.Base;


namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    public sealed class ServerTimeChanged : HeavyweightEvent
    {
        #region Constructors

        public ServerTimeChanged()
            : base(EventType.ServerTimeChanged)
        {
        }

        public ServerTimeChanged(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.ServerTimeChanged, sourceID, causeID, time)
        {
        }
        #endregion
    }
}
