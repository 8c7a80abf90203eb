/*
 * Creates map objects for an entity and map element pair by passing them, together with the
 * installation repository given at construction, to MapObject.GetInstance.
 */
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.Media.GridObjects
{
    public class MapObjectFactory : IMapObjectFactory
    {
        private readonly IInstallationRepository _installationRepository;

        public MapObjectFactory(IInstallationRepository installationRepository)
        {
            _installationRepository = installationRepository;
        }

        public IMapObject GetInstance(HeavyweightEntity ent, MapElement mapElement)
        {
            return MapObject.GetInstance(ent, mapElement, _installationRepository);
        }
    }
}
