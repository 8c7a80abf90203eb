/*
 * Plain holder for event query filters: arrays of event IDs, event types, entity IDs and cause
 * IDs, plus a search string and a Start/Stop pair, with no validation or defaults.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess.OfflineMode
{
    /*
     * eventFilter <-> VmsEventQueryCondition
     * - eventIds -> EventIds
     * - eventTypes -> EventTypes
     * - entities ->EntityIds
     * - causeEntities -> CauseIds
     * - searchString -> SearchString
     */
    internal class VmsEventQueryCondition
    {
        internal long[] EventIds { get; set; }

        internal EventType[] EventTypes { get; set; }

        internal long[] EntityIds { get; set; }

        internal long[] CauseIds { get; set; }

        internal string SearchString { get; set; }

        /// <summary>
        /// Start and Stop are not in the mapping above, and no unit is set for them here.
        /// </summary>
        internal long Start { get; set; }
        internal long Stop { get; set; }
    }

}
