/*
 * Serializable message carrying a user id, password, event id and a response queue path.
 */
using System;

namespace MessageTypes
{
    [Serializable]
    public class HandlingEventRequest
    {
        public int UserId { get; set; }
        public string Password { get; set; }

        public int EventId { get; set; }

        public string ResponseQueuePath { get; set; }
    }
}
