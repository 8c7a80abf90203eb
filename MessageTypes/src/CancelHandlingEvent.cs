/*
 * Serializable message carrying a user id, password and event id.
 */
using System;

namespace MessageTypes
{
    [Serializable]
    public class CancelHandlingEvent
    {
        public int UserId { get; set; }
        public string Password { get; set; }

        public int EventId { get; set; }
    }
}
