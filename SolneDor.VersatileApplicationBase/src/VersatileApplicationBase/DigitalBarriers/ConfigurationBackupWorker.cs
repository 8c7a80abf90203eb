using System;
using System.Collections.Generic;
using System.Threading;

using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.VersatileApplicationBase.DigitalBarriers
{
    /// <summary>
    /// The configuration backup worker.
    /// </summary>
    public class ConfigurationBackupWorker : IConfigurationBackupWorker
    {
        private readonly ILogger _log = LoggerFactory.GetLogger(typeof(ConfigurationBackupWorker));

        /// <summary>
        /// First read runs 10 s after construction, then every 60 s; the timer starts inside the
        /// constructor, so a callback can run before the caller has subscribed to
        /// CheckForNewScenarios.
        /// </summary>
        private const int READ_CONFIGURATION_DUE_TIME_IN_MS = 10000;
        private const int READ_CONFIGURATION_INTERVAL_IN_MS = 60000;
        private readonly VideoAnalyticsDigitalBarriers _module;
        private Timer ReadConfigurationTimer { get; set; }

        /// <summary>
        /// The check for new scenarios event.
        /// </summary>
        public event Action CheckForNewScenarios;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationBackupWorker"/> class.
        /// </summary>
        /// <param name="module">
        /// The module.
        /// </param>
        public ConfigurationBackupWorker(VideoAnalyticsDigitalBarriers module)
        {
            this._module = module;
            // The timer has no due time yet here; nothing fires until the Change call below arms
            // it.
            this.ReadConfigurationTimer = new Timer(new TimerCallback(this.ReadConfigurationCallback));
            this.ReadConfigurationTimer.Change(READ_CONFIGURATION_DUE_TIME_IN_MS, READ_CONFIGURATION_INTERVAL_IN_MS);
        }

        /// <summary>
        /// The read configuration callback.
        /// </summary>
        /// <param name="state">
        /// The state.
        /// </param>
        private void ReadConfigurationCallback(object state)
        {
            // Iterates a snapshot so that devices added or removed on the module while a pass runs
            // cannot break the enumeration.
            foreach (Device device in new List<Device>(this._module.Devices))
            {
                // A failure on one device is logged and skipped; the remaining devices are still
                // checked, and the failed one is retried on the next tick.
                if (!this.TryCheckDeviceConfig(device))
                {
                    // could not get config from device try again next time
                    this._log.Info(nameof(this.ReadConfigurationCallback), $@"Could not check config of device: {device}");
                }
            }
        }

        /// <summary>
        /// The try check device config.
        /// </summary>
        /// <param name="device">
        /// The device.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        private bool TryCheckDeviceConfig(Device device)
        {
            // Any exception from the check becomes false, so one faulty device never escapes into
            // the timer thread.
            try
            {
                this.CheckDeviceConfig(device);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The check device config.
        /// </summary>
        /// <param name="device">
        /// The device.
        /// </param>
        private void CheckDeviceConfig(Device device)
        {
            // Only digital barriers extension devices with an initialized REST client are backed
            // up; every other device is skipped without error and counts as checked.
            if (!(device is ExtensionDeviceDigitalBarriers digitalBarriersExtensionDevice) ||
                digitalBarriersExtensionDevice.DigitalBarriersRestClient == null ||
                digitalBarriersExtensionDevice.IsRestClientInitialized == false)
            {
                return;
            }

            IDigitalBarriersRestClient restClient = digitalBarriersExtensionDevice.DigitalBarriersRestClient;
            AnalyticsServer3DDevice analyticsServer3DDevice = digitalBarriersExtensionDevice.AnalyticsServer3DDevice;
            int analyticsId = digitalBarriersExtensionDevice.AnalyticsID;
            this.UpdateDeviceConfig(restClient, analyticsServer3DDevice, analyticsId);
        }

        /// <summary>
        /// The update device config.
        /// </summary>
        /// <param name="restClient">
        /// The rest client.
        /// </param>
        /// <param name="device">
        /// The device.
        /// </param>
        /// <param name="analyticsId">
        /// The analytics id.
        /// </param>
        public void UpdateDeviceConfig(IDigitalBarriersRestClient restClient, AnalyticsServer3DDevice device, int analyticsId)
        {
            // The change timestamp gates the costly configuration read; if it cannot be fetched,
            // neither configuration nor parameters are read this pass.
            var timestampResult = this.GetAnalyticsConfigurationChangeTimestamp(restClient, analyticsId);
            if (timestampResult.Result != Error.OK)
            {
                // can't determine if needs update
                return;
            }

            // Start from the stored values so that a failed read below keeps the last known value
            // instead of a blank.
            string config = device.ServerConfiguration;
            string parameters = device.ServerParameters;

            long configurationTimestamp = timestampResult.ReturnValue;
            // Configuration is only fetched when the server timestamp differs from the stored one,
            // e.g. stored 100 and server 100 skips the read.
            if (device.ServerConfigurationChangeTimestamp != configurationTimestamp)
            {
                // get from server
                var configurationResult = this.ReadConfiguration(restClient, device, analyticsId);
                if (configurationResult.Result == Error.OK)
                {
                    config = configurationResult.ReturnValue;
                }
                else
                {
                    // keep the stored timestamp so the configuration is read again next pass
                    configurationTimestamp = device.ServerConfigurationChangeTimestamp;
                }
            }

            // Parameters carry no change timestamp, so they are read on every pass.
            var parametersResult = this.ReadParameters(restClient, device, analyticsId);
            if (parametersResult.Result == Error.OK)
            {
                parameters = parametersResult.ReturnValue;
            }

            // Storing and signalling happen only on a real change, so listeners are not woken
            // every minute.
            if (this.HasAnalyticsConfigurationOrParametersChanged(device, config, parameters, configurationTimestamp))
            {
                this.StoreAnalyticsConfigurationAndParameters(device, config, parameters, configurationTimestamp);

                // check for new scenarios
                this.CheckForNewScenarios?.Invoke();
            }
        }

        /// <summary>
        /// The has analytics configuration or parameters changed.
        /// </summary>
        /// <param name="device">
        /// The device.
        /// </param>
        /// <param name="configuration">
        /// The configuration.
        /// </param>
        /// <param name="parameters">
        /// The parameters.
        /// </param>
        /// <param name="configurationTimestamp">
        /// The configuration timestamp.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        private bool HasAnalyticsConfigurationOrParametersChanged(AnalyticsServer3DDevice device, string configuration, string parameters, long configurationTimestamp)
        {
            // Blank configuration or parameters never count as a change, so a stored value is
            // never overwritten by an empty one.
            if (string.IsNullOrWhiteSpace(configuration))
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(parameters))
            {
                return false;
            }

            // Comparisons ignore case, so a server reply that differs from the stored text only in
            // letter case is not stored again.
            if (!string.Equals(device.ServerConfiguration, configuration, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            // A new timestamp alone counts as a change, so it is stored even when the text is
            // identical and the configuration is not read again next pass.
            if (device.ServerConfigurationChangeTimestamp != configurationTimestamp)
            {
                return true;
            }

            if (!string.Equals(device.ServerParameters, parameters, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The get analytics configuration change timestamp.
        /// </summary>
        /// <param name="restClient">
        /// The rest client.
        /// </param>
        /// <param name="analyticsId">
        /// The analytics id.
        /// </param>
        /// <returns>
        /// The SolneDor.Base.MethodResult`1[T -&gt; System.Int64].
        /// </returns>
        private MethodResult<long> GetAnalyticsConfigurationChangeTimestamp(IDigitalBarriersRestClient restClient, int analyticsId)
        {
            MethodResult<long> methodResult = new MethodResult<long>(Error.Unknown);

            // Only the change time is used; the first out value is discarded.
            if (restClient.GetConfigurationInfo(analyticsId, out int _, out DateTime changeTime).IsStatusOk())
            {
                // The timestamp is kept as a long so it can be compared with the value stored on
                // the device.
                methodResult = new MethodResult<long>(TimeConversion.DateTimeToLong(changeTime));
            }

            return methodResult;
        }

        /// <summary>
        /// The read configuration and parameters.
        /// </summary>
        /// <param name="restClient">
        /// The rest client.
        /// </param>
        /// <param name="device">
        /// The device.
        /// </param>
        /// <param name="analyticsId">
        /// The analytics id.
        /// </param>
        /// <returns>
        /// The SolneDor.Base.MethodResult`1[System.Tuple`2[System.String -&gt; T,T]].
        /// </returns>
        public MethodResult<Tuple<string, string>> ReadConfigurationAndParameters(IDigitalBarriersRestClient restClient, AnalyticsServer3DDevice device, int analyticsId)
        {
            // Both reads always run; the tuple is returned only when both succeed, otherwise the
            // result stays Unknown.
            MethodResult<Tuple<string, string>> result = new MethodResult<Tuple<string, string>>(Error.Unknown);

            MethodResult<string> configurationResult = this.ReadConfiguration(restClient, device, analyticsId);
            MethodResult<string> parameterResult = this.ReadParameters(restClient, device, analyticsId);
            if (configurationResult.Result == Error.OK && parameterResult.Result == Error.OK)
            {
                result = new MethodResult<Tuple<string, string>>(new Tuple<string, string>(configurationResult.ReturnValue, parameterResult.ReturnValue));
            }

            return result;
        }

        /// <summary>
        /// The read configuration.
        /// </summary>
        /// <param name="restClient">
        /// The rest client.
        /// </param>
        /// <param name="device">
        /// The device.
        /// </param>
        /// <param name="analyticsId">
        /// The analytics id.
        /// </param>
        /// <returns>
        /// The SolneDor.Base.MethodResult`1[System.String].
        /// </returns>
        private MethodResult<string> ReadConfiguration(IDigitalBarriersRestClient restClient, AnalyticsServer3DDevice device, int analyticsId)
        {
            MethodResult<string> methodResult = new MethodResult<string>(Error.Unknown);
            // A negative analytics id is rejected before any REST call.
            if (restClient == null || device == null || analyticsId < 0)
            {
                this._log.Error(nameof(this.ReadConfiguration), "Invalid parameter.");

                return methodResult;
            }

            var result = restClient.GetConfiguration(analyticsId, out string configString);
            if (result.IsStatusNullOrNotOk())
            {
                this._log.Info(nameof(this.ReadConfiguration), device.Name, "Error reading Analytics Server configuration: " + result.Error);

                return methodResult;
            }

            // A blank configuration from the server is treated as a failed read, so callers keep
            // their previous value.
            if (string.IsNullOrWhiteSpace(configString))
            {
                return methodResult;
            }

            return new MethodResult<string>(configString);
        }

        /// <summary>
        /// The read parameters.
        /// </summary>
        /// <param name="restClient">
        /// The rest client.
        /// </param>
        /// <param name="device">
        /// The device.
        /// </param>
        /// <param name="analyticsId">
        /// The analytics id.
        /// </param>
        /// <returns>
        /// The SolneDor.Base.MethodResult`1[System.String].
        /// </returns>
        private MethodResult<string> ReadParameters(IDigitalBarriersRestClient restClient, AnalyticsServer3DDevice device, int analyticsId)
        {
            MethodResult<string> methodResult = new MethodResult<string>(Error.Unknown);
            if (restClient == null || device == null || analyticsId < 0)
            {
                this._log.Error(nameof(this.ReadConfiguration), "Invalid parameter.");

                return methodResult;
            }

            var result = restClient.GetParameters(analyticsId);
            if (result.IsStatusNullOrNotOk())
            {
                this._log.Info(nameof(this.ReadConfigurationAndParameters), device.Name, "Error reading Analytics Server parameters: " + result.Error);

                return methodResult;
            }

            var parameterString = result.Parameters;
            // A blank parameter string is treated as a failed read, like a blank configuration.
            if (string.IsNullOrWhiteSpace(parameterString))
            {
                return methodResult;
            }

            return new MethodResult<string>(parameterString);
        }

        /// <summary>
        /// The store analytics configuration and parameters.
        /// </summary>
        /// <param name="device">
        /// The device.
        /// </param>
        /// <param name="configString">
        /// The config string.
        /// </param>
        /// <param name="parameterString">
        /// The parameter string.
        /// </param>
        /// <param name="timestamp">
        /// The timestamp.
        /// </param>
        private void StoreAnalyticsConfigurationAndParameters(AnalyticsServer3DDevice device, string configString, string parameterString, long timestamp)
        {
            // Checked again here because this method writes to the device record and must never
            // persist blanks, whoever calls it.
            if (string.IsNullOrWhiteSpace(configString))
            {
                // Assume empty configuration is an error
                this._log.Error(nameof(this.StoreAnalyticsConfigurationAndParameters), device.Name, "Empty configuration from analytics server");
                return;
            }

            if (string.IsNullOrWhiteSpace(parameterString))
            {
                // Assume empty parameterString is an error
                this._log.Error(nameof(this.StoreAnalyticsConfigurationAndParameters), device.Name, "Empty parameterString from analytics server");
                return;
            }

            // The device object is changed in memory before it is saved; if SetEntity fails, the
            // in-memory values stay changed and the failure is only logged.
            device.ServerConfiguration = configString;
            device.ServerConfigurationChangeTimestamp = timestamp;
            device.ServerParameters = parameterString;

            // Persists the whole device entity through the installation it belongs to, using the
            // default timeout.
            var error = InstallationManager.GetInstance().GetInstallation(device.InstallationID).EntityAgent.SetEntity(device, VmsTimeout.Default);
            if (error != Error.OK)
            {
                this._log.Error(nameof(this.StoreAnalyticsConfigurationAndParameters), device.Name, $@"Can not update Entity: {error}");
            }
            else
            {
                this._log.Info(nameof(this.StoreAnalyticsConfigurationAndParameters), device.Name, $@"Entity updated.");
            }
        }
    }
}
