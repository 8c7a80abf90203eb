using System;
using System.Reflection;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.DataAccess;

namespace SolneDor.VersatileApplicationBase
{
    /// <summary>
    /// Server extension that starts one analytics-pipeline device per request and registers it with
    /// the entity agent.
    /// </summary>
    public class VersatileApplicationAnalyticsPipeline : VersatileApplicationBaseClass
    {
        private static readonly Logger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Instantiated by the various host classes such as the Virtual BBE and the MDS Watchdog.
        /// Only sets certain member variables. Does nothing else.
        /// </summary>
        /// <param name="configID">The config entity id this VA should react to.</param>
        /// <param name="configFactory">Factory to use for creating up new configurations.</param>
        public VersatileApplicationAnalyticsPipeline(int configID, IConfigFactory configFactory)
            : base(configID, configFactory)
        {
            //static_device_id
            this.ConfigID = configID;

            //static_va_typ
            this.ReType = EntityType.ENT_OVCONFIG_ANALYZING;

            //configured_device
            this.DeviceType = EntityType.ENT_BASE_DEVICE_RULE;

            //static_analyticspipeline
            this.MediaID = 10016;
        }

        protected override void StartWithoutBeingStartedByServer()
        {
            base.StartWithoutBeingStartedByServer();
        }

        #region Base Override

        protected override void AddSpecificDevice(SrpcRequestObject req)
        {
            long disable_pipe = GetEntityId(req);
            
            // The callback is registered before the device is added, so requests can arrive while
            // it is still being set up.
            Srpcd.RegisterServiceID(disable_pipe, SrpcCallBack);
            Log.Info("AddSpecificDevice", $"Start Device: {disable_pipe}");
            Devices.Add(new ExtensionDeviceAnalyticsPipeline(disable_pipe, true));

            Error returnvalue =
                InstallationManager.GetInstance()
                    .GetInstallation(MyInstallationGuid)
                    .EntityAgent.RegisterService(disable_pipe, Devices[Devices.Count - 1].DeviceConfig.Type, VaConfig.ModulIP,
                        VaConfig.ModulPort);

            if (returnvalue != Error.OK)
            {
                Log.Error("AddSpecificDevice", $"Start Device: {returnvalue}");
            }
            else
            {
                InstallationManager.GetInstance()
                    .GetInstallation(MyInstallationGuid)
                    .EntityAgent.SetStatus(disable_pipe, 0);
            }
            // The state becomes RUNNING and loses STOPPED even when registration failed.
            MyState |= ServerExtensionState.RUNNING;
            MyState &= ~ServerExtensionState.STOPPED;
        }

        #endregion
    }
}
