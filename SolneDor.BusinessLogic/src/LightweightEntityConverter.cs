/*
 * Turns any ILightweightEntity into the concrete LightweightEntity: null stays null, instances
 * already of that type are returned as is, and others are reloaded by ID through their
 * installation's entity agent.
 */
namespace SolneDor.BusinessLogic
{
    public class LightweightEntityConverter
    {
        private readonly IInstallationRepository _installationRepository;

        public LightweightEntityConverter(IInstallationRepository installationRepository)
        {
            _installationRepository = installationRepository;
        }

        public LightweightEntity Convert(ILightweightEntity entity)
        {
            if (entity == null)
                return null;
            if (entity is LightweightEntity lightweightEntity)
                return lightweightEntity;
            return _installationRepository.GetInstallation(entity.InstallationID).EntityAgent.GetLightweightEntity(entity.ID);
        }
    }
}
