/*
 * Builds a map object from a heavyweight entity and its map element.
 */
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.Media.GridObjects
{
    public interface IMapObjectFactory
    {
        IMapObject GetInstance(HeavyweightEntity ent, MapElement mapElement);
    }
}
