/*
 * Runtime for the analytics pipeline. It supplies the entity type and media id that the base
 * Runtime overrides ask for, and factories that create a RuntimeVcaPipeline entity and, for each
 * device id, an ExtensionDeviceAnalyticsPipeline.
 */
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;

namespace SolneDor.VersatileApplicationBase.AnalyticsPipeline
{
    public class AnalyticsPipelineRuntime : Runtime
    {
        protected override EntityType ReType => EntityType.RuntimeVcaPipeline;

        protected override long MediaID => 10016;

        public AnalyticsPipelineRuntime(int configID, IConfigFactory configFactory, IInstallationRepository installationRepository)
            : base(configID, configFactory, installationRepository)
        {
        }

        protected override HeavyweightEntity CreateEntity()
        {
            return new RuntimeVcaPipeline();
        }

        protected override Device CreateDevice(long id)
        {
            // The device is built with the entity agent of this runtime's installation, and
            // initializeCam is set to true.
            return new ExtensionDeviceAnalyticsPipeline(this.InstallationRepository.GetInstallationFacade(this.InstallationId).EntityAgent, id, true);
        }
    }
}
