using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// TriggerEntity implementation for Event Interface plug-in events.
    /// </summary>
    [System.Serializable]
    public class EventInterfaceEventTrigger : TriggerEntity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EventInterfaceEventTrigger" /> class with default values.
        /// </summary>
        public EventInterfaceEventTrigger()
        {
            // The parameterless constructor sets only the media ID, 10015, the same as
            // EventInterfaceAction; the other constructor takes every value from its caller.
            MediaID = 10015;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EventInterfaceEventTrigger" /> class.
        /// </summary>
        /// <param name="id">The unique ID.</param>
        /// <param name="name">The user defined name.</param>
        /// <param name="type">The user defined type.</param>
        /// <param name="mediaID">The path to an image resource.</param>
        public EventInterfaceEventTrigger(long id, string name, EntityType type, long mediaID) :
            base(id, name, type, mediaID)
        { }

        /// <summary>
        /// Gets or sets the event unique identifier.
        /// </summary>
        /// <value>
        /// The event unique identifier.
        /// </value>
        public int EventId { get; set; }
    }

}
