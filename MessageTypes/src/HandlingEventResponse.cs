/*
 * Serializable message pairing an event id and a user with one Responses value: Allowed or one of
 * three Denied_ cases.
 */
using System;

namespace MessageTypes
{
    [Serializable]
    public class HandlingEventResponse
    {
        public enum Responses
        {
            Allowed,
            Denied_AlreadyHandling,
            Denied_AlreadyClosed,
            Denied_EventIdNotFound
        };

        public Responses Response { get; set; }
        public Event.User User { get; set; }
        public int EventId { get; set; }
    }
}
