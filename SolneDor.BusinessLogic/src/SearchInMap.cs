/*
 * Hands the SearchIn base the ID of each layout element of a map and tags the hits with the Map
 * result type.
 */
using System.Collections.Generic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic
{
    internal sealed class SearchInMap : SearchIn<MapEntity>
    {
        public SearchInMap() : base(EntityReferenceSearchResultType.Map)
        {
        }

        protected override List<long> GetIdsToSearch(MapEntity mapEntity)
        {
            var list = new List<long>();
            // There is no filter here. Each element's ID is added as it is, in element order,
            // including 0 or repeated IDs.
            foreach (MapElement layoutElement in mapEntity.LayoutElements)
            {
                list.Add(layoutElement.ID);
            }

            return list;
        }
    }
}
