using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.Media.GridObjects
{
    public interface IMapElementVisibilityCheck
    {
        /// <summary>
        /// Checks if the map element is currently visible 
        /// </summary>
        /// <param name="mapElement"></param>
        /// <returns>true if visible, false otherwise</returns>
        bool IsVisible(MapElement mapElement);
    }
}
