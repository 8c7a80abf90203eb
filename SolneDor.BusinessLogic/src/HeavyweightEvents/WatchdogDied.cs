using SolneDor.Base;
using System;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    /// <inheritdoc />
    public sealed class WatchdogDied : HeavyweightEvent
    {
        /// <inheritdoc />
        public WatchdogDied()
            : base(EventType.WatchdogDied)
        {
        }

        /// <inheritdoc />
        public WatchdogDied(long eventID, long sourceID, long causeID, DateTime time)
            : base(eventID, EventType.WatchdogDied, sourceID, causeID, time)
        {
        }
    }
}
