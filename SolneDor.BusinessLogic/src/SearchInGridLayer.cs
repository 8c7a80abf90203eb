/*
 * Hands the SearchIn base the IDs of a grid layer's elements and tags the hits with the GridLayer
 * result type.
 */
using System.Collections.Generic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic
{
    internal sealed class SearchInGridLayer : SearchIn<GridLayerEntity>
    {
        public SearchInGridLayer() : base (EntityReferenceSearchResultType.GridLayer)
        {
        }

        protected override List<long> GetIdsToSearch(GridLayerEntity gridLayer)
        {
            var list = gridLayer.GridElements.ConvertAll(g=>g.ID);
            // ConvertAll builds a new list, so removing IDs of 0 or below does not change
            // GridElements. For example, [4, 0, 9] becomes [4, 9].
            list.RemoveAll(id=>id <= 0);
            return list;
        }
    }
}
