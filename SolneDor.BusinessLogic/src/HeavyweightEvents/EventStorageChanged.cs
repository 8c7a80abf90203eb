/*
 * Represents a changed event storage as a ClientEvent, so it carries the inherited
 * ActiveDirectoryUser. Both constructors fix the type to EventStorageChanged.
 */
using SolneDor.Base;


namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    /// <summary>
    /// The EventStorage has changed.
    /// </summary>
    public sealed class EventStorageChanged : ClientEvent
    {

        #region Constructors

        public EventStorageChanged()
            : base(EventType.EventStorageChanged)
        {
        }

        /// <summary>
        /// Passes the given IDs and time to ClientEvent unchanged.
        /// </summary>
        public EventStorageChanged(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.EventStorageChanged, sourceID, causeID, time)
        {
        }
        
        #endregion
    }
}
