using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// TriggerEntity implementation for Event Interface plug-in states.
    /// </summary>
    [System.Serializable]
    public class EventInterfaceStateTrigger : TriggerEntity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EventInterfaceStateTrigger" /> class with default values.
        /// </summary>
        public EventInterfaceStateTrigger()
        {
            // Unlike the event trigger, this state trigger uses media ID 149, the same as
            // EventInterfaceItem.
            MediaID = 149;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EventInterfaceStateTrigger" /> class.
        /// </summary>
        /// <param name="id">The unique ID.</param>
        /// <param name="name">The user defined name.</param>
        /// <param name="type">The user defined type.</param>
        /// <param name="mediaID">The path to an image resource.</param>
        public EventInterfaceStateTrigger(long id, string name, EntityType type, long mediaID) :
            base(id, name, type, mediaID)
        { }

        /// <summary>
        /// Gets or sets the state unique identifier.
        /// </summary>
        /// <value>
        /// The State unique identifier.
        /// </value>
        public int StateId { get; set; }
    }

}
