using System.Reflection;

using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.DataAccess.Srpc;

namespace SolneDor.VersatileApplicationBase.ObjectVideo
{
    /// <summary>
    /// Represents the Runtime for OV VideoAnalytics
    /// </summary>
    public class VideoAnalyticsOV : VideoAnalyticsContentAnalysisRuntime
    {
        #region Private members

        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private bool _setImageVersionOnce;
        private readonly object _locker = new object();

        #endregion Private members

        #region Lic info

        /// <summary>
        /// Analytics module license key.
        /// </summary>
        private readonly byte[] _licKey = { /* analytics license key placeholder */ };

        private readonly byte[] _licKey2 = { /* counting license key placeholder */ };

        /// <summary>
        /// Defines the Unlock key for the OV module
        /// </summary>
        private readonly byte[] _unlockKey = { /* unlock key placeholder */ };

        #endregion Lic info

        /// <summary>
        /// Defines the entity type
        /// </summary>
        protected override EntityType ReType => EntityType.RuntimeOVAnalysis;

        /// <summary>
        /// Defines the image version
        /// </summary>
        private string _imageVersion = "";

        /// <summary>
        /// Initializes a new instance of the <see cref="VideoAnalyticsOV"/> class.
        /// </summary>
        /// <param name="configID">The config ID</param>
        /// <param name="configFactory">The config factory</param>
        /// <param name="installationRepository">The installation repository</param>
        public VideoAnalyticsOV(int configID, IConfigFactory configFactory, IInstallationRepository installationRepository)
            :
            base(configID, configFactory, installationRepository)
        {
        }

        /// <summary>
        /// Creates Entity with the given EntityType
        /// </summary>
        /// <returns>The entity</returns>
        protected override HeavyweightEntity CreateEntity()
        {
            return new RuntimeVideoAnalysis();
        }

        /// <summary>
        /// Adds an Srpc Device to the service
        /// </summary>
        /// <param name="entityId">The entity device ID</param>
        protected override void AddSpecificDevice(long entityId)
        {
            // The lock and flag make the three SetImageVersion calls run once per instance, even
            // when devices are added concurrently. The flag is set first, so if a call throws,
            // later devices do not retry.
            lock (_locker)
            {
                if (!_setImageVersionOnce)
                {
                    _setImageVersionOnce = true;
                    // Passes whatever _imageVersion holds at the first add; GetImageVersion is its
                    // only writer here.
                    SetImageVersion(_licKey, _imageVersion);
                    SetImageVersion(_licKey2, _imageVersion);
                    SetImageVersion(_unlockKey, _imageVersion);
                }
            }

            Srpcd.RegisterServiceID(entityId, SrpcCallBack);

            Log.Debug("AddSpecificDevice", $"Start Service: {entityId}");


            ExtensionDeviceOV extDevice = new ExtensionDeviceOV(InstallationId, entityId);
            extDevice.Init();

            // Each device gets its own copies, so writes to a device's key arrays leave the shared
            // fields and other devices untouched.
            extDevice.LicKeyAnalytics = new byte[_licKey.Length];
            extDevice.LicKeyCounting = new byte[_licKey2.Length];
            extDevice.LicKeyUnlock = new byte[_unlockKey.Length];
            _licKey.CopyTo(extDevice.LicKeyAnalytics, 0);
            _licKey2.CopyTo(extDevice.LicKeyCounting, 0);
            _unlockKey.CopyTo(extDevice.LicKeyUnlock, 0);

            Devices.Add(extDevice);

            // Devices[Devices.Count - 1] is taken to be extDevice, so this relies on Devices.Add
            // appending and on no other add in between.
            Error error = InstallationManager.GetInstance().GetInstallation(InstallationId).EntityAgent.RegisterService(entityId, ((HeavyweightEntity)Devices[Devices.Count - 1].Entity).Type, VaConfig.ModulIP, VaConfig.ModulPort);

            // On failure the device stays in Devices and its service ID stays registered; the
            // status is set to 0 only when registration returns OK.
            if (error != Error.OK)
            {
                Log.Error("AddSpecificDevice", $"Start Device: {error}");
            }
            else
            {
                ((IEntityRepository)InstallationManager.GetInstance().GetInstallation(InstallationId).EntityAgent).SetStatus(entityId, 0);
            }
        }

        /// <summary>
        /// Reads the current hw image version
        /// </summary>
        protected override void GetImageVersion()
        {
            MethodResult<string> result = InstallationManager.GetInstance().GetInstallation(InstallationId).EntityAgent.GetImageVersion();
            _imageVersion = result.ReturnValue;
        }

    }
}
