/*
 * Sets up an application for a video analytics pipeline that fixes its entity types and media
 * identifier when constructed. When a device is requested, it hooks the device into remote calls,
 * tracks it, registers it as a service with the installation's entity agent and then marks the
 * application as running.
 */
using System.Reflection;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.DataAccess;
using SolneDor.Globalization;
using SolneDor.Media;
using SolneDor.VcaApi;
using SolneDor.VersatileApplicationBase.VaCommon;
using SolneDor.GarneRia;
using System;
using System.Drawing.Imaging;
using SolneDor.VcaApi.DataObjects;

namespace SolneDor.VersatileApplicationBase.AnalyticsPipeline
{
	public class VersatileApplicationAnalyticsPipeline : VersatileApplicationBaseClass
	{
        private static readonly SolneDor.Base.Logger Log = SolneDor.Base.LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		
		public VersatileApplicationAnalyticsPipeline(int configID, IConfigFactory configFactory) : base(configID, configFactory)
		{
			ConfigID = configID;
			ReType = EntityType.ET_VERSATILE_APPLICATION_VIDEO_ANALYTICS_PIPELINE;
		    DeviceType = EntityType.ET_VA_VIDEO_ANALYTICS_PIPELINE;
            MediaID = 10016;
		}

        protected override void AddSpecificDevice(SrpcRequestObject req)
        {
            // The entity ID read from the request is used for every registration that follows.
            var deviceID = GetEntityId(req);
            Srpcd.RegisterServiceID(deviceID, SrpcCallBack);
            Log.Info("AddSpecificDevice", $"Start Device: {deviceID}");
            Devices.Add(new ExtensionDeviceAnalyticsPipeline(deviceID, true));
            // Devices[Devices.Count - 1] is the device added on the line above, so the Add must
            // come before this call.
            Error err = InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent.RegisterService(deviceID, Devices[Devices.Count - 1].DeviceConfig.Type, VaConfig.ModulIP, VaConfig.ModulPort);
            if (err != Error.OK)
            {
                Log.Error("AddSpecificDevice", $"Start Device: {err}");
            }
            else
            {
                // RegisterService does not set the status
                InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent.SetStatus(deviceID, 0);
            }
            // The state flags change whether registration succeeded or failed: running is set and
            // waiting-for-device-creation is cleared.
            MyState |= ServerExtensionState.RUNNING;
            MyState &= (~ServerExtensionState.WAITFOR_DEVICECREATION);
        }
	}
}
