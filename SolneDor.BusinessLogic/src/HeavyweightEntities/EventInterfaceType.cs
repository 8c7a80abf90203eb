using System;
using System.Collections.Generic;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// A state, event or action type that an event interface device supports, by its ID within the device.
    /// </summary>
    [Serializable]
    public class EventInterfaceType
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// State types of a device of which an item is in exactly one at a time; the default group holds the normal states.
    /// </summary>
    [Serializable]
    public class EventInterfaceStateGroup
    {
        public List<int> StateTypeIds { get; set; } = new List<int>();

        public bool IsDefaultGroup { get; set; }
    }

    /// <summary>
    /// A kind of item of an event interface device, with the state, event and action types that its items support.
    /// </summary>
    [Serializable]
    public class EventInterfaceItemType
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public List<int> SupportedStateTypeIds { get; set; } = new List<int>();

        public List<int> SupportedEventTypeIds { get; set; } = new List<int>();

        public List<int> SupportedActionTypeIds { get; set; } = new List<int>();
    }

    /// <summary>
    /// An item entity that the device can no longer see, and since when (ms since 1970).
    /// </summary>
    [Serializable]
    public class EventInterfaceUnavailableItem
    {
        public long EntityId { get; set; }

        public long UnavaibleSinceTimeStamp { get; set; }
    }
}
