using System;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Definition of an item that is part of a version specific event interface plug-in.
    /// </summary>
    [Serializable]
    public sealed class EventInterfaceItem : HeavyweightEntity
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="EventInterfaceItem"/> class.
        /// </summary>
        public EventInterfaceItem()
            : base(-1, "Event Interface Item", EntityType.EventInterfaceItem, 149)
        {
        }

        /// <summary>
        /// Gets or sets the item unique identifier.
        /// </summary>
        /// <value>
        /// The item unique identifier.
        /// </value>
        public int ItemId { get; set; }

        /// <summary>
        /// Gets or sets the unique item type identifier.
        /// </summary>
        /// <value>
        /// The item type unique identifier.
        /// </value>
        public int TypeId { get; set; }

        /// <summary>
        /// Writes a string representation of this object.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Example output: "EventInterfaceItem <base text>, TypeId 7, ItemId 3".
            return string.Format("{0} {1}, TypeId {2}, ItemId {3}", GetType().Name, base.ToString(), TypeId, ItemId);
        }
    }
}
