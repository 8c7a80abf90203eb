/*
 * Hands the SearchIn base a group's time ID and tags the hits with the Group result type.
 */
using System.Collections.Generic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic
{
    internal sealed class SearchInGroup : SearchIn<Group>
    {
        public SearchInGroup() : base(EntityReferenceSearchResultType.Group)
        {
        }

        protected override List<long> GetIdsToSearch(Group group)
        {
            var list = new List<long>();
            // A TimeID of 0 or below yields an empty list.
            if (group.TimeID > 0)
            {
                list.Add(group.TimeID);
            }

            return list;
        }
    }
}
