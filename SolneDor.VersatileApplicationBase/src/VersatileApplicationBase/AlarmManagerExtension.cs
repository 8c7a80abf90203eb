/*
 * Server extension that runs one ExtensionDeviceAlarmManagerExtension for each
 * AlarmManagerExtension entity. The constructor sets the config ID and the entity types handled.
 * Devices are added either from a request object or by entity ID. Adding a device registers its ID
 * with Srpcd so calls reach SrpcCallBack, appends the device to Devices, and writes its status
 * through EntityAgent. Every add marks the extension RUNNING and clears WAITING_FOR_CONFIG.
 */
using System.Collections.Generic;
using SolneDor.DataAccess;
using System.Reflection;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEvents;

namespace SolneDor.VersatileApplicationBase
{
    public class AlarmManagerExtension : VersatileApplicationBaseClass

    {
        #region Fields

        /// <summary>
        /// The log instance.
        /// </summary>
        private static readonly Logger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion
        #region Constructors

        /// <summary>
        /// Constructor, set needed entity types.
        /// </summary>
        public AlarmManagerExtension(int configID, IConfigFactory configFactory)
            : base(configID, configFactory)
        {
            // ReType and DeviceType tell the base class which entity types this extension
            // configures and serves.
            this.ConfigID = configID;
            this.ReType = EntityType.AlarmConfiguration;
            this.DeviceType = EntityType.AlarmManagerExtension;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Server initialization without being started by the server.
        /// </summary>
        protected override void StartWithoutBeingStartedByServer()
        {
            // Every entity of type AlarmManagerExtension in this installation is started through
            // the ID overload below.
            MethodResult<List<HeavyweightEntity>> entities = InstallationManager.GetInstance().GetInstallation(this.MyInstallationGuid).EntityAgent.GetHeavyweightEntitiesByType<HeavyweightEntity>(EntityType.AlarmManagerExtension);
            foreach(HeavyweightEntity entity in entities.ReturnValue)
            {
                this.AddSpecificDevice(entity.ID);
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Add a specific device.
        /// </summary>
        /// <param name="req">The request.</param>
        protected override void AddSpecificDevice(SrpcRequestObject req)
        {
            // The entity ID is taken from the request and used as both the Srpcd service ID and
            // the device ID.
            long ioboxId = this.GetEntityId(req);
            Srpcd.RegisterServiceID(ioboxId, new SrpcRequestHandler(new SrpcCallBack(this.SrpcCallBack)));
            Log.Info("AddSpecificDevice", "Start Device: " + ioboxId.ToString());
            this.Devices.Add(new ExtensionDeviceAlarmManagerExtension(ioboxId));

            // Status 0 is written for the device, and a failure is only logged.
            Error result = InstallationManager.GetInstance().GetInstallation(this.MyInstallationGuid).EntityAgent.SetStatus(ioboxId, 0);
            if (result != Error.OK)
            {
                Log.Error("AddSpecificDevice", "Start Device: " + result.ToString());
            }
            else
            {
                InstallationManager.GetInstance().GetInstallation(this.MyInstallationGuid).EntityAgent.SetStatus(ioboxId, 0);
            }
            // The state flags change after the status call whatever its result, so a failed status
            // write still leaves the extension RUNNING.
            this.MyState |= ServerExtensionState.RUNNING;
            this.MyState &= ~ServerExtensionState.WAITING_FOR_CONFIG;
        }

        /// <summary>
        /// Starts one device by entity ID. This is the path used when the extension starts itself.
        /// </summary>
        protected void AddSpecificDevice(long deviceEntityID)
        {

            // Registration with Srpcd comes before the device object exists, so incoming calls for
            // this ID are routed to SrpcCallBack.
            Srpcd.RegisterServiceID(deviceEntityID, new SrpcRequestHandler(new SrpcCallBack(this.SrpcCallBack)));
            Log.Debug("AddSpecificDevice", "Start Device: " + deviceEntityID.ToString());
            this.Devices.Add(new ExtensionDeviceAlarmManagerExtension(deviceEntityID));

            // Devices[Devices.Count - 1] is the device appended on the line above, so the Add must
            // stay directly before this call. The module IP and port come from VaConfig.
            Error result = InstallationManager.GetInstance().GetInstallation(this.MyInstallationGuid).EntityAgent.RegisterService(deviceEntityID, Devices[Devices.Count - 1].DeviceConfig.Type,VaConfig.ModulIP,VaConfig.ModulPort);
            if (result != Error.OK)
            {
                Log.Error("AddSpecificDevice", "Start Device: " + result.ToString());
            }
            else
            {
                // Status 0 is written only after RegisterService returns OK. A failed registration
                // is logged and the status is left untouched.
                InstallationManager.GetInstance().GetInstallation(this.MyInstallationGuid).EntityAgent.SetStatus(deviceEntityID, 0);
            }
            this.MyState |= ServerExtensionState.RUNNING;
            this.MyState &= ~ServerExtensionState.WAITING_FOR_CONFIG;
        }
        #endregion

    }
}
