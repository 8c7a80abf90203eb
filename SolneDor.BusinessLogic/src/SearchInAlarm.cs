/*
 * Hands the SearchIn base every ID an alarm holds and tags the hits with the AlarmScenario result
 * type.
 */
using System.Collections.Generic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic
{
    internal sealed class SearchInAlarm : SearchIn<Alarm>
    {
        public SearchInAlarm() : base(EntityReferenceSearchResultType.AlarmScenario)
        {
        }

        protected override List<long> GetIdsToSearch(Alarm entity)
        {
            var list = new List<long>();
            // IDs are appended in a fixed order: start triggers, end triggers, start action IDs,
            // end action IDs, profiles, then the time ID. Nothing is filtered or deduplicated, so
            // TimeID is added even when it is 0.
            list.AddRange(entity.StartTriggerIDs);
            list.AddRange(entity.EndTriggerIDs);
            list.AddRange(entity.StartServiceActions.ConvertAll(a=>a.ActionID));
            list.AddRange(entity.EndServiceActions.ConvertAll(a=>a.ActionID));
            list.AddRange(entity.ProfileIDs);
            list.Add(entity.TimeID);
            return list;
        }
    }
}
