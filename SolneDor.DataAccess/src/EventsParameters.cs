/*
 * Groups the filter values of an event query: lists of IDs, types, entities, causes and
 * categories, plus a search string, start and stop values, and a maximum count.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    internal class EventsParameters
    {
        public long[] EventIDs { get; set; }
        public EventType[] EventTypes { get; set; }
        public long[] EntityIDs { get; set; }
        public long[] CauseIDs { get; set; }
        public long[] CategoryIDs { get; set; }
        public string SearchString { get; set; }
        public long Start { get; set; }
        public long Stop { get; set; }
        public int MaxEventCount { get; set; }
    }
}
