using System;

namespace MessageTypes
{
    /// <summary>
    /// One event as the event server sends it to its subscribers.
    /// </summary>
    [Serializable]
    public class Event
    {
        // EventState::Open (the only meaningful value), ::Closed, ::Indeterminate (see IEventMessage.GetState)
        public enum EventState
        {
            Open,
            Closed,
            Indeterminate
        }

        public int? Id { get; set; }
        public string Description { get; set; }
        public EventState HandledState { get; set; }
        public DateTime Occurred { get; set; }

        /// <summary>
        /// The rule that produced this event (SubscriptionDetails.EventRule).
        /// </summary>
        public Rule MatchedRule { get; set; }

        /// <summary>
        /// The sensor of the source that raised this event (SubscriptionDetails.EventSensor).
        /// </summary>
        public Sensor FromSensor { get; set; }

        [Serializable]
        public class Rule
        {
            public string Name { get; set; }
            public string GuidText { get; set; }
        }

        [Serializable]
        public class Sensor
        {
            public string Name { get; set; }
        }

        /// <summary>
        /// The user handling an event (HandlingEventResponse).
        /// </summary>
        [Serializable]
        public class User
        {
            public int Id { get; set; }
            public string Name { get; set; }
        }
    }
}
