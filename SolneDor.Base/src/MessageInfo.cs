using System;

namespace SolneDor.Base
{
    /// <summary>
    /// How often a message was seen by the MessageCumulator: since the last tick and in total.
    /// </summary>
    internal class MessageInfo
    {
        public int Count { get; set; }
        public int TotalCount { get; set; }
        public DateTime FirstOccurrence { get; set; }
        public DateTime LastOccurrence { get; set; }
    }
}
