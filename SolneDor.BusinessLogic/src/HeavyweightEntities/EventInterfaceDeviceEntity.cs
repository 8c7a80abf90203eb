using System;
using System.Xml.Serialization;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{

    /// <summary>
    /// Describes what an event interface plug-in offers. The Supported lists are get-only, so they
    /// are filled in place and never replaced; the XmlArrayItem names set each element tag in the
    /// XML. RequiredParameters, OptionalParameters and UnavailableItems have setters and use
    /// default element names. All lists start empty, never null, unless a setter assigns null.
    /// </summary>
    [Serializable]
    public class EventInterfaceDeviceEntity : DeviceEntity
    {
        /// <summary>
        /// Initialize with default values.
        /// </summary>
        public EventInterfaceDeviceEntity()
            : base(-1, "Event Interface", EntityType.EventInterface, 101)
        {
        }

        /// <summary>
        /// Gets the supported state types.
        /// </summary>
        /// <value>
        /// The supported state types.
        /// </value>
        [XmlArrayItem("StateType")]
        public System.Collections.Generic.List<EventInterfaceType> SupportedStateTypes { get; } = new System.Collections.Generic.List<EventInterfaceType>();

        /// <summary>
        /// Gets a list of all supported state groups.
        /// </summary>
        [XmlArrayItem("StateGroup")]
        public System.Collections.Generic.List<EventInterfaceStateGroup> SupportedStateGroups { get; } = new System.Collections.Generic.List<EventInterfaceStateGroup>();

        /// <summary>
        /// Gets the supported action types.
        /// </summary>
        /// <value>
        /// The supported action types.
        /// </value>
        [XmlArrayItem("ActionType")]
        public System.Collections.Generic.List<EventInterfaceType> SupportedActionTypes { get; } = new System.Collections.Generic.List<EventInterfaceType>();

        /// <summary>
        /// Gets the supported event types.
        /// </summary>
        /// <value>
        /// The supported event types.
        /// </value>
        [XmlArrayItem("EventType")]
        public System.Collections.Generic.List<EventInterfaceType> SupportedEventTypes { get; } = new System.Collections.Generic.List<EventInterfaceType>();

        /// <summary>
        /// Gets the supported item types.
        /// </summary>
        /// <value>
        /// The supported item types.
        /// </value>
        [XmlArrayItem("ItemType")]
        public System.Collections.Generic.List<EventInterfaceItemType> SupportedItemTypes { get; } = new System.Collections.Generic.List<EventInterfaceItemType>();

        /// <summary>
        /// Gets or sets the required parameters.
        /// </summary>
        /// <value>
        /// The required parameters.
        /// </value>
        public System.Collections.Generic.List<EventInterfaceParameter> RequiredParameters { get; set; } = new System.Collections.Generic.List<EventInterfaceParameter>();

        /// <summary>
        /// Gets or sets the optional parameters.
        /// </summary>
        /// <value>
        /// The optional parameters.
        /// </value>
        public System.Collections.Generic.List<EventInterfaceParameter> OptionalParameters { get; set; } = new System.Collections.Generic.List<EventInterfaceParameter>();

        /// <summary>
        /// Gets or sets a list of all entities, that cannot be viewed by this device entity.
        /// </summary>
        public System.Collections.Generic.List<EventInterfaceUnavailableItem> UnavailableItems { get; set; } = new System.Collections.Generic.List<EventInterfaceUnavailableItem>();
    }
}
