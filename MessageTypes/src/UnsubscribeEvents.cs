using System;

namespace MessageTypes
{
    /// <summary>
    /// Singnals that no events should be sent to the sender of this message.
    /// </summary>
    [Serializable]
    public class UnsubscribeEvents
    {
        public int UserId { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// Stays null unless set; no default queue path is assigned here.
        /// </summary>
        public string QueuePath { get; set; }
    }
}
