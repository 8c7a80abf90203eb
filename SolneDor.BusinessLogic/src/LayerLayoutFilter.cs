/*
 * Decides whether a grid layer's layout may change: only to one with at least as many grid
 * elements, so 4 to 9 or 4 to 4 passes and 9 to 4 does not.
 */
namespace SolneDor.BusinessLogic
{
    using HeavyweightEntities;

    public static class LayerLayoutFilter
    {
        public static bool IsChangingLayoutPossible(GridLayerEntity oldGridLayerEntity, GridLayerEntity currentGridLayerEntity)
        {
            return IsChangingLayoutPossible(oldGridLayerEntity.MultiMediaGridElements.Count, currentGridLayerEntity.MultiMediaGridElements.Count);
        }

        public static bool IsChangingLayoutPossible(int oldGridElementsCount, int newGridElementsCount)
        {
            return newGridElementsCount >= oldGridElementsCount;
        }
    }
}
