using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.SafeZone;
using SolneDor.BusinessLogic.SafeZone.MetaData;

namespace SolneDor.VersatileApplicationBase.DigitalBarriers
{
    /// <summary>
    /// The Digital Barriers analytics module: one device a 3D analytics channel, each feeding its camera's frames to
    /// the analytics server on this machine and announcing the alerts of its scenarios.
    /// </summary>
    public class VideoAnalyticsDigitalBarriers : Runtime
    {
        private readonly IConfigurationBackupWorker _backupWorker;

        public VideoAnalyticsDigitalBarriers(int configID, IConfigFactory configFactory, IInstallationRepository installationRepository)
            : base(configID, configFactory, installationRepository)
        {
            _backupWorker = new ConfigurationBackupWorker(this);
        }

        protected override EntityType ReType => EntityType.RuntimeAnalyticsServer;

        protected override HeavyweightEntity CreateEntity()
        {
            return new RuntimeAnalyticsServer();
        }

        protected override Device CreateDevice(long id)
        {
            return new ExtensionDeviceDigitalBarriers(EntAgent, id, VaConfig.ModulIP, OnDeviceStateChanged, _backupWorker,
                new AlarmTriggerStrategyOnlyNew<SingleAlert>(), new AnalyticsServer3DImpl());
        }

        /// <summary>A device's state becomes the status of its entity (0 when it works, else the error's code).</summary>
        private void OnDeviceStateChanged(ExtensionDevice device, Error error)
        {
            EntAgent?.SetStatus(device.Id, error == Error.OK ? 0 : (int)error.Code);
        }
    }
}
