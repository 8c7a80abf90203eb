using System;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// ActionEntity implementation for Event Interface plug-in actions.
    /// </summary>
    [Serializable]
    public class EventInterfaceAction : ActionEntity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EventInterfaceAction" /> class with default values.
        /// </summary>
        public EventInterfaceAction()
        {
            // The parameterless constructor sets only the media ID, 10015; the other constructor
            // takes every value from its caller.
            MediaID = 10015;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EventInterfaceAction"/> class.
        /// </summary>
        /// <param name="id">The unique ID.</param>
        /// <param name="name">The user defined name.</param>
        /// <param name="type">The user defined type.</param>
        /// <param name="mediaID">The path to an image resource.</param>
        public EventInterfaceAction(long id, string name, EntityType type, long mediaID)
            : base(id, name, type, mediaID)
        {
        }

        /// <summary>
        /// Gets or sets the action unique identifier.
        /// </summary>
        /// <value>
        /// The action unique identifier.
        /// </value>
        public int ActionId { get; set; }
    }

}
