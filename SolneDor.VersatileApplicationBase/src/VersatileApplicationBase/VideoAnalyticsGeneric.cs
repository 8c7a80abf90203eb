/*
 * Hosts a video analytics plugin inside a server extension and mirrors the plugin's channels into
 * the entity store. StartVideoAnalysisModul calls LoadPlugin, which reads the signing description
 * at PluginPath, picks the first included file the selector accepts and hands its container to
 * LoadSinglePlugin. That method applies the runtime settings, runs Init, builds the video server
 * cache, copies internal IDs onto plugin channels, subscribes to plugin and server events, imports
 * unknown plugin channels and finally sets PluginLoaded. AddSpecificDevice waits on that flag
 * before it binds a channel entity to a plugin channel and starts it. Runtime, PluginContainer and
 * VideoServerCache are shared state filled in that order, and an hourly timer disables the devices
 * once an unsigned plugin has expired.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.Definitions;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.DataAccess;
using SolneDor.Media;
using SolneDor.VcaApi;
using System.Timers;
using System.Linq;

namespace SolneDor.VersatileApplicationBase
{
    /// <summary>
    /// Server extension of type EXTENSION_DEVICE_VCAGENERIC. Its started devices are
    /// ChannelGenericActive or ChannelGenericPassive wrappers around plugin channels, kept in the
    /// inherited Devices list.
    /// </summary>
    public class VideoAnalyticsGeneric : VersatileApplicationBaseClass
    {
        /// <summary>
        /// Logging OBJECT
        /// </summary>
        private static readonly Logger Log = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Created in LoadSinglePlugin after the plugin has initialised and kept current by
        /// OnHeavyweightEventReceived. CheckForNewChannels matches camera endpoint addresses
        /// against the HardwareHost values it holds.
        /// </summary>
        private EntityCacheForType<VideoServerEntity> VideoServerCache;

        /// <summary>
        /// Created only for an unsigned plugin and reused across reloads, so a second load does not
        /// attach a second handler.
        /// </summary>
        private Timer TrialTimer;
        /// <summary>
        /// Set at the end of a successful LoadSinglePlugin and not reset in this class;
        /// AddSpecificDevice blocks until it is true.
        /// </summary>
        private bool PluginLoaded;
        /// <summary>
        /// Runtime entity of this module, read in UpdatePluginWithRuntimeSettings. Its ID selects
        /// which channel entities belong to this module, and its credentials serve channels that
        /// take them from the module. It stays null until that read succeeds.
        /// </summary>
        private RuntimeVcaApi Runtime;
        /// <summary>
        /// Null until a plugin has been selected; after that it is kept, and later calls to
        /// LoadPlugin reuse it.
        /// </summary>
        protected VcaPluginContainer PluginContainer;

        /// <summary>
        /// Resolved on each access through the installation of this module instead of being stored
        /// in a field.
        /// </summary>
        private IEntityAgent EntAgent => InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent;
        /// <summary>
        /// Gets the path of the installed plugin
        /// </summary>
        public string PluginPath { get; private set; }

        /// <summary>
        /// Gets the initialized plugin
        /// </summary>
        public ApiDevice GetPlugin
        {
            get
            {
                // Stays null while no container exists, so callers get no plugin before LoadPlugin
                // has found one.
                ApiDevice plugin = null;

                if (PluginContainer != null)
                {
                    plugin = PluginContainer.Plugin;
                }

                return plugin;
            }
        }

        public VideoAnalyticsGeneric(int configID, IConfigFactory configFactory) : base(configID, configFactory)
        {

            // ConfigID is assigned again here after the base constructor has already received it.
            ConfigID = configID;
            
            // Fixes the entity type of the extension, the type of its devices and its media ID.
            ReType = EntityType.EXTENSION_DEVICE_VCAGENERIC;
            DeviceType = EntityType.VCAAPICHANNEL;
            MediaID = 10016;
        }

        /// <summary>
        /// Returns Error.OK only when LoadSinglePlugin succeeds. A failed signing read, no accepted
        /// included file, or any exception ends in Error.Unknown. PluginPath changes only when
        /// VaConfig is a VaConfigVcaGeneric; otherwise the previous path is used.
        /// </summary>
        public Error LoadPlugin()
        {
            try
            {
                var vcaGeneric = VaConfig as VaConfigVcaGeneric;

                if (vcaGeneric != null)
                {
                    PluginPath = vcaGeneric.PluginPath;
                }

                // A container that already exists is initialised again. A second call, for example
                // from the restart in Plugin_ErrorOccurred, therefore re-initialises the plugin; the
                // container, and with it the expiry of an unsigned plugin, is kept.
                if (PluginContainer != null)
                {
                    return LoadSinglePlugin(PluginContainer);
                }

                if (PluginContainer == null)
                {
                    var vcaSigning = new VcaApiSigning();

                    // ReadXml must succeed before VerifyHash and IncludedFiles are used, and the
                    // selector receives the result of the hash verification.
                    if (vcaSigning.ReadXml(PluginPath))
                    {
                        var pluginSelector = new VcaPluginSelector(vcaSigning.VerifyHash());

                        // Files are tried in the order IncludedFiles returns them. The first file
                        // for which LoadAndTest returns a non-blank string wins, and the remaining
                        // files are not tested.
                        foreach (var includedFile in vcaSigning.IncludedFiles())
                        {
                            if (!string.IsNullOrWhiteSpace(pluginSelector.LoadAndTest(includedFile.FullName)))
                            {
                                return LoadSinglePlugin(pluginSelector.PluginContainer);
                            }
                        }
                    }
                    else
                    {
                        if (PluginContainer != null)
                        {
                            Log.Error("LoadPlugin", string.Format("Error loading plugin {0}", PluginContainer.Plugin.PluginName));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions from reading, verifying or testing are logged here and lead to the
                // Error.Unknown below.
                Log.Error("LoadPlugin", "Error with plugin path: " + e.Message);
            }

            return Error.Unknown;
        }

        /// <summary>
        /// Stores the container first, so a failing initialisation still leaves it in
        /// PluginContainer for later reloads. The order matters: UpdatePluginWithRuntimeSettings
        /// fills Runtime before UpdateExternalIDs and CheckForNewChannels read Runtime.ID, and the
        /// cache must exist before CheckForNewChannels looks up video servers.
        /// </summary>
        private Error LoadSinglePlugin(VcaPluginContainer pluginContainer)
        {
            PluginContainer = pluginContainer;

            if (PluginContainer == null)
            {
                return Error.Unknown;
            }

            Log.Info("LoadPlugin", "Plugin loaded: " + PluginContainer.Plugin.PluginName);

            try
            {
                // Started before initialisation, so an unsigned plugin keeps its hourly check even
                // when the later steps fail.
                InitTrialTimer();

                // Both steps always run, even when the first one fails, and only then are their
                // results combined. A failure in either one returns before PluginLoaded is set.
                var runtimeUpdateError = UpdatePluginWithRuntimeSettings();
                var pluginInitError = HandlePluginInitError();

                if (runtimeUpdateError != Error.OK || pluginInitError != Error.OK)
                {
                    return Error.Unknown;
                }

                // A new cache is built on each successful load, replacing any previous one.
                VideoServerCache = new EntityCacheForType<VideoServerEntity>(EntAgent);
                VideoServerCache.SetEntityType(EntityType.VIDEO_SERVER);

                UpdateExternalIDs();

                // Removing the handlers before adding them keeps a single subscription per handler
                // when the same plugin is loaded again, for example after a restart.
                PluginContainer.Plugin.DeviceChanged -= Plugin_DeviceChanged;
                PluginContainer.Plugin.ErrorOccurred -= Plugin_ErrorOccurred;
                PluginContainer.Plugin.DeviceChanged += Plugin_DeviceChanged;
                PluginContainer.Plugin.ErrorOccurred += Plugin_ErrorOccurred;

                // Imports plugin channels whose third-party ID no channel entity of this runtime
                // carries.
                CheckForNewChannels();

                Log.Info("LoadPlugin", "Plugin initialized: " + PluginContainer.Plugin.PluginName);
                // Set only after every previous step has passed, which releases any
                // AddSpecificDevice call waiting in its loop.
                PluginLoaded = true;

                // The same remove-then-add pattern keeps one server event subscription across
                // repeated loads.
                InstallationManager.GetInstance().HeavyweightEventReceived -= OnHeavyweightEventReceived;
                InstallationManager.GetInstance().HeavyweightEventReceived += OnHeavyweightEventReceived;

                return Error.OK;
            }
            catch (Exception e)
            {
                if (PluginContainer != null)
                {
                    Log.Error("LoadPlugin", string.Format("Error loading plugin {0}: {1}", PluginContainer.Plugin.PluginName, e.Message));
                }

                return Error.Unknown;
            }
        }

        /// <summary>
        /// Maps the integer result of Plugin.Init to an Error. Any negative value, and the value 2,
        /// give Error.Unknown; every other value gives Error.OK. For example, 0 or 1 yields OK and
        /// -3 yields Unknown.
        /// </summary>
        private Error HandlePluginInitError()
        {
            var initValue = PluginContainer.Plugin.Init();

            if (initValue == -1 && PluginContainer.Plugin.PluginName.Contains("Bosch IVA"))
            {
                // Bosch IVA Plugin returns -1 even if the error is a wrong configuration
                // So if -1 is returned and the plugin name contains 'Bosch IVA', redirect the return value to '2'
                initValue = 2;
            }

            // Traced: a -1 from a plugin whose name matches has already become 2, so it skips this
            // branch and fails below with the XML message instead.
            if (initValue < 0)
            {
                Log.Info("LoadPlugin", "Plugin initialization returned an error: " + PluginContainer.Plugin.PluginName);

                return Error.Unknown;
            }

            if (initValue == 2)
            {
                // See remark in previous if-statement for the Bosch IVA plugin
                Log.Info("LoadPlugin", "Plugin initialization returned an error: Xml Error while finding IVA devices.");

                return Error.Unknown;
            }

            return Error.OK;
        }

        /// <summary>
        /// Does nothing for a signed plugin. For an unsigned one, the 3600000 ms interval makes the
        /// check run once an hour.
        /// </summary>
        private void InitTrialTimer()
        {
            if (!PluginContainer.IsSigned)
            {
                if (TrialTimer == null)
                {
                    TrialTimer = new Timer(3600000);
                    // The handler is attached only when the timer is created, because later loads
                    // reuse the same timer.
                    TrialTimer.Elapsed -= TrialTimerElapsed;
                    TrialTimer.Elapsed += TrialTimerElapsed;
                }

                TrialTimer.Start();
            }
        }

        /// <summary>
        /// Runs once an hour on a timer thread. While ExpiredAt lies in the future it only logs the
        /// remaining minutes; for example, an expiry 90 minutes ahead logs 90 and the timer keeps
        /// running. Once the difference is zero or negative, the devices are disabled, the timer
        /// stops and the module is stopped.
        /// </summary>
        private void TrialTimerElapsed(object sender, ElapsedEventArgs e)
        {
            if (PluginContainer != null)
            {
                if (!PluginContainer.IsSigned)
                {
                    var diffTimeSpan = PluginContainer.ExpiredAt - DateTime.Now;
                    if (diffTimeSpan > TimeSpan.Zero)
                    {
                        Log.Warn("TrialTimerElapsed", "Plugin is not certified. Module will terminate in " + diffTimeSpan.TotalMinutes.ToString() + " minutes.");
                        return;
                    }
                    else
                    {
                        try
                        {
                            if (EntAgent != null)
                            {
                                for (var n = 0; n < Devices.Count; n++)
                                {
                                    // Each device config is switched off and written back through
                                    // SetEntity, so the disabled state is stored. An exception
                                    // ends the loop, but the stop steps below still run.
                                    Devices[n].DeviceConfig.Enabled = false;
                                    EntAgent.SetEntity(Devices[n].DeviceConfig as VcaApiChannelEntity);
                                    Log.Warn("TrialTimerElapsed", "Channel" + Devices[n].DeviceConfig.Name + "deactivated. Use client software to activate channels");
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Error("TrialTimer", ex.Message);
                        }

                        TrialTimer.Stop();
                        StopVideoAnalysisModul();
                        return;
                    }
                }

                // A signed container needs no expiry check, so the timer is stopped.
                TrialTimer.Stop();
            }
        }

        /// <summary>
        /// The restart runs the base start logic as well as LoadPlugin, and errors from it are only
        /// logged.
        /// </summary>
        private void Plugin_ErrorOccurred(object sender, EventArgs e)
        {
            Log.Error("Plugin_ErrorOccurred", "A critical error occurred within the plugin. Plugin will be restarted now.");
            StartVideoAnalysisModul();
        }

        /// <summary>
        /// Every heavyweight event of the installation passes through here. The video server cache
        /// sees each one, but only a configuration change whose source is this module triggers
        /// ReInitPlugin.
        /// </summary>
        private void OnHeavyweightEventReceived(HeavyweightEvent obj)
        {
            if (VideoServerCache != null)
            {
                VideoServerCache.OnHeavyweightEvent(obj);
            }

            if (obj.SourceID == ID && obj.Type == EventType.CONFIGURATION_CHANGED)
            {
                ReInitPlugin();
            }
        }

        /// <summary>
        /// Reapplies the runtime settings and calls Init again on the existing plugin. Unlike
        /// LoadSinglePlugin, both results are ignored, and channels, cache and subscriptions are
        /// left as they are.
        /// </summary>
        private void ReInitPlugin()
        {
            if (PluginContainer != null)
            {
                Log.Info("ReInitPlugin", "Initializing of plugin started.");

                UpdatePluginWithRuntimeSettings();
                PluginContainer.Plugin.Init();
            }
        }

        /// <summary>
        /// The base start runs first. A load failure is only logged, so the module keeps running
        /// without a plugin and PluginLoaded stays false.
        /// </summary>
        public override void StartVideoAnalysisModul()
        {
            base.StartVideoAnalysisModul();

            if (LoadPlugin() != Error.OK)
            {
                Log.Error("StartVideoAnalysisModul", "Unable to load plugin.");
            }
        }

        /// <summary>
        /// Wraps a plugin channel in a device and registers it as a service at the module address.
        /// A channel whose ID is already in Devices is skipped, and a negative ID is replaced by
        /// the next free entity ID before the device is created.
        /// </summary>
        private void StartApiChannel(ApiChannel channel, SolneDor.VcaApi.DeviceType type)
        {
            if (Devices.Find(item => item.ID == channel.ID) != null)
            {
                Log.Info("StartApiChannel", string.Format("Device with ID {0} has already been started!", channel.ID));
                return;
            }

            if (channel.ID < 0)
            {
                channel.ID = InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent.NextId;
            }

            // The plugin type decides whether the device is an active or a passive wrapper.
            switch (type)
            {
                case SolneDor.VcaApi.DeviceType.ACTIVE:
                    Devices.Add(new ChannelGenericActive(channel.ID, channel));
                    break;
                case SolneDor.VcaApi.DeviceType.PASSIVE:
                    Devices.Add(new ChannelGenericPassive(channel.ID, channel));
                    break;
            }

            // Registers the channel ID with the type of the last device in Devices, reachable at
            // the module IP and port from VaConfig. The status is set only when registration
            // succeeded.
            var result = InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent.RegisterService(channel.ID, Devices[Devices.Count - 1].DeviceConfig.Type, VaConfig.ModulIP, VaConfig.ModulPort);
            
            if (result != Error.OK)
            {
                Log.Error("StartApiChannel", "Start Device: " + result); 
            }
            else
            {
                InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent.SetStatus(channel.ID, 0);
            }

            // The extension is marked running and not invalid whether or not the registration
            // succeeded.
            MyState |= ServerExtensionState.RUNNING;
            MyState &= ~ServerExtensionState.INVALID;            
        }

        /// <summary>
        /// Handles a start request for one channel entity. It checks the license, waits for the
        /// plugin, finds or creates the matching plugin channel, applies credentials and external
        /// service and generic parameters, and then starts the channel. The channel is started only
        /// when none of those parameter steps threw.
        /// </summary>
        protected override void AddSpecificDevice(SrpcRequestObject req)
        {
            var fName = "AddSpecificDevice";

            if (!LicenseCheck.IsLicensed(MyInstallationGuid, l => l.EnableVcaChannels))
            {
                Log.Error(fName, "VCA API not licensed.");
                return;
            }

            // Polls once a second with no timeout; if the plugin never loads, the calling thread
            // stays in this loop.
            while (!PluginLoaded)
            {
                System.Threading.Thread.Sleep(1000);
            }

            var startReq = req as StartDeviceReq;

            // The service ID is registered only for a StartDeviceReq; other request types continue
            // without it.
            if (startReq != null)
            {
                Srpcd.RegisterServiceID(startReq.EntityID, SrpcCallBack);
                Log.Debug(fName, "Start Service: " + startReq.EntityID);
            }

            if (EntAgent != null)
            {
                var entId = GetEntityId(req);

                var apiChannelEntRes = EntAgent.GetHeavyweightEntityByID<VcaApiChannelEntity>(entId);

                if (apiChannelEntRes.Result == Error.OK)
                {
                    var newCreatedChannel = false;
                    var apiChannelEntity = apiChannelEntRes.ReturnValue;
                    ApiChannel channel;

                    // With no third-party ID there is nothing to look up in the plugin, so a new
                    // plugin channel is created. When UseExternalService is set it gets the
                    // external host and port; otherwise the host is empty and the port is 0.
                    if (apiChannelEntity.ThirdPartyID.Equals(string.Empty) || apiChannelEntity.ThirdPartyID.Equals(""))
                    {
                        try
                        {
                            var extServiceHost = "";
                            var extServicePort = 0;
                            if (apiChannelEntity.UseExternalService)
                            {
                                extServiceHost = apiChannelEntity.ExternalServiceHostnameOrIP;
                                extServicePort = apiChannelEntity.ExternalServicePort;
                            }

                            channel = PluginContainer.Plugin.CreateNewChannel(apiChannelEntity.Name, apiChannelEntity.ID, extServiceHost, extServicePort);
                            newCreatedChannel = true;
                        }
                        catch (Exception e)
                        {
                            Log.Error(fName, string.Format("Failed to run create new channel method for plugin with name {0}: {1}", PluginContainer.Plugin.PluginName, e.Message));
                            return;
                        }

                        if (channel != null)
                        {
                            Log.Info(fName, string.Format("A new channel with internal ID {0} has been created.", apiChannelEntity.ID));
                        }
                        else
                        {
                            Log.Error(fName, "Newly created API channel is null.");
                            return;
                        }
                    }
                    else
                    {
                        // A known third-party ID is matched against the plugin's current channels.
                        // On a match, the plugin channel takes the internal ID; otherwise a new
                        // channel is created as above and marked as new.
                        channel = PluginContainer.Plugin.Channels.Find(item => item.ThirdpartyID == apiChannelEntity.ThirdPartyID);

                        if (channel != null)
                        {
                            channel.ID = apiChannelEntity.ID;
                        }
                        else
                        {
                            try
                            {
                                var extServiceHost = "";
                                var extServicePort = 0;
                                if (apiChannelEntity.UseExternalService)
                                {
                                    extServiceHost = apiChannelEntity.ExternalServiceHostnameOrIP;
                                    extServicePort = apiChannelEntity.ExternalServicePort;
                                }

                                channel = PluginContainer.Plugin.CreateNewChannel(apiChannelEntity.Name, apiChannelEntity.ID, extServiceHost, extServicePort);
                                newCreatedChannel = true;
                            }
                            catch (Exception e)
                            {
                                Log.Error(fName, string.Format("Failed to run create new channel method for plugin with name {0}: {1}", PluginContainer.Plugin.PluginName, e.Message));
                                return;
                            }
                        }
                    }

                    if (channel != null)
                    {
                        var authenthicationError = false;

                        channel.Enabled = apiChannelEntity.Enabled;

                        // Module credentials come from Runtime, which was set while loading.
                        // Otherwise the entity's own credentials are used, or empty strings clear
                        // them when UseAuthentication is off.
                        if (apiChannelEntity.UseAuthenticationParametersFromModule)
                        {
                            try
                            {
                                channel.SetCredentials(Runtime.Username, Runtime.Password);
                                Log.Info(fName, string.Format("Credentials used from module for channel with name {0} and ID {1} have been set successfully.", apiChannelEntity.Name, apiChannelEntity.ID));
                            }
                            catch (Exception e)
                            {
                                authenthicationError = true;
                                Log.Error(fName, string.Format("Failed to set credentials for channel with name {0} and ID {1} with error: {2}.", apiChannelEntity.Name, apiChannelEntity.ID, e.Message));
                            }
                        }
                        else
                        {
                            try
                            {
                                if (apiChannelEntity.UseAuthentication)
                                {
                                    channel.SetCredentials(apiChannelEntity.Username, apiChannelEntity.Password);
                                    Log.Info(fName, string.Format("Credentials used from channel with name {0} and ID {1} have been set successfully.", apiChannelEntity.Name, apiChannelEntity.ID));
                                }
                                else
                                {
                                    channel.SetCredentials(string.Empty, string.Empty);
                                    Log.Info(fName, string.Format("Credentials used from channel with name {0} and ID {1} have been reset successfully.", apiChannelEntity.Name, apiChannelEntity.ID));
                                }
                            }
                            catch (Exception e)
                            {
                                authenthicationError = true;
                                Log.Error(fName, string.Format("Failed to set credentials for channel with name {0} and ID {1} with error: {2}.", apiChannelEntity.Name, apiChannelEntity.ID, e.Message));
                            }
                        }

                        try
                        {
                            // Without an external service the parameters are reset to an empty
                            // host and port -1.
                            if (apiChannelEntity.UseExternalService)
                            {
                                channel.SetExternalServiceParameters(apiChannelEntity.ExternalServiceHostnameOrIP, apiChannelEntity.ExternalServicePort);
                                Log.Info(fName, string.Format("External service parameters from channel with name {0} and ID {1} have been set successfully.", apiChannelEntity.Name, apiChannelEntity.ID));
                            }
                            else
                            {
                                channel.SetExternalServiceParameters(string.Empty, -1);
                                Log.Info(fName, string.Format("External service parameters from channel with name {0} and ID {1} have been reset successfully.", apiChannelEntity.Name, apiChannelEntity.ID));
                            }
                        }
                        catch (Exception e)
                        {
                            // A failure here also sets authenthicationError, so the channel is not
                            // started.
                            authenthicationError = true;
                            Log.Error(fName, string.Format("Failed to set external service parameters for channel with name {0} and ID {1} with error: {2}.", apiChannelEntity.Name, apiChannelEntity.ID, e.Message));
                        }

                        try
                        {
                            // The list is created when missing and cleared before copying, so it
                            // ends up holding the entity's generic parameters in their order, each
                            // as a new Tuple.
                            if (channel.GenericParameters == null)
                            {
                                channel.GenericParameters = new List<Tuple<string, string>>();
                            }

                            channel.GenericParameters.Clear();

                            foreach (var configParam in apiChannelEntity.GenericParameters)
                            {
                                var genericConfigTuple = new Tuple<string, string>(configParam.Item1, configParam.Item2);
                                channel.GenericParameters.Add(genericConfigTuple);
                            }
                        }
                        catch (Exception e)
                        {
                            authenthicationError = true;
                            Log.Error(fName, string.Format("Failed to set generic parameters parameters for channel with name {0} and ID {1} with error: {2}.", apiChannelEntity.Name, apiChannelEntity.ID, e.Message));
                        }

                        if (!authenthicationError)
                        {
                            // Only a newly created channel writes its third-party ID back to the
                            // entity, so the next start finds the channel by that ID instead of
                            // creating another one.
                            if (newCreatedChannel)
                            {
                                apiChannelEntity.ThirdPartyID = channel.ThirdpartyID;
                                EntAgent.SetEntity(apiChannelEntity);
                            }

                            // Copies the internal channel and rule IDs onto the plugin channel
                            // before the device is started.
                            UpdateExternalChannelIDs(apiChannelEntity, channel);

                            StartApiChannel(channel, PluginContainer.Plugin.PluginType);
                        }
                        else
                        {
                            Log.Error(fName, string.Format("Channel with name {0} and ID {1} hasn't been started because of an error.", apiChannelEntity.Name, apiChannelEntity.ID));
                        }
                    }
                }
                else
                {
                    Log.Error(fName, "Failed to get API channel with ID: " + entId);
                    return;
                }

                // Also reached when the channel was not started, as long as the entity could be
                // read.
                MyState |= ServerExtensionState.RUNNING;
                MyState &= ~ServerExtensionState.INVALID;
            }
        }

        /// <summary>
        /// Reads the runtime entity under VaConfig.ServiceID, stores it in Runtime and pushes its
        /// external service and credential settings to the plugin. It returns OK only when the
        /// entity was read and is non-null; failures while setting parameters are logged but still
        /// give OK. Without a container it returns Error.Unknown and reads nothing.
        /// </summary>
        private Error UpdatePluginWithRuntimeSettings()
        {
            var error = Error.Unknown;

            try
            {
                if (PluginContainer != null)
                {
                    var runtimeEntityRes = EntAgent.GetHeavyweightEntityByID<RuntimeVcaApi>(VaConfig.ServiceID);

                    if (runtimeEntityRes.Result != Error.OK)
                    {
                        // The read's own error is passed through to the caller.
                        error = runtimeEntityRes.Result;
                        Log.Error("UpdatePluginWithRuntimeSettings", string.Format("Failed to get runtime entity with ID {0} from server.", VaConfig.ServiceID));
                    }
                    else if (runtimeEntityRes.ReturnValue != null)
                    {
                        var runtimeEntity = runtimeEntityRes.ReturnValue;
                        Runtime = runtimeEntity;

                        if (runtimeEntity.UseExternalService)
                        {
                            try
                            {
                                PluginContainer.Plugin.SetExternalServiceParameters(runtimeEntity.ExternalServiceHostnameOrIP, runtimeEntity.ExternalServicePort);
                                Log.Info("UpdatePluginWithRuntimeSettings", "Plugin updated with external service parameters: " + PluginContainer.Plugin.PluginName);
                            }
                            catch (Exception e)
                            {
                                Log.Error("UpdatePluginWithRuntimeSettings", string.Format("Failed to set external service parameters for plugin {0} with error: {1}.", PluginContainer.Plugin.PluginName, e.Message));
                            }
                        }

                        if (runtimeEntity.UseAuthentication)
                        {
                            try
                            {
                                PluginContainer.Plugin.SetCredentials(runtimeEntity.Username, runtimeEntity.Password);
                                Log.Info("UpdatePluginWithRuntimeSettings", "Plugin updated with credentials: " + PluginContainer.Plugin.PluginName);
                            }
                            catch (Exception e)
                            {
                                Log.Error("UpdatePluginWithRuntimeSettings", string.Format("Failed to set credentials for plugin {0} with error: {1}.", PluginContainer.Plugin.PluginName, e.Message));
                            }
                        }

                        error = Error.OK;
                    }
                    else
                    {
                        Log.Error("UpdatePluginWithRuntimeSettings", string.Format("Runtime entity with ID {0} from server is NULL.", VaConfig.ServiceID));
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error("UpdatePluginWithRuntimeSettings", e.Message);
                error = Error.Unknown;
            }

            return error;
        }

        /// <summary>
        /// A change in the plugin's devices reruns the import of unknown channels.
        /// </summary>
        private void Plugin_DeviceChanged(object sender, EventArgs e)
        {
            CheckForNewChannels();
        }

        /// <summary>
        /// Collects this runtime's channel entities and keeps plugin channels with a non-blank
        /// third-party ID that no such entity carries and whose trimmed name is unique. For each
        /// one it then creates an entity with a camera link, rules and triggers. Any exception ends
        /// the rest of the import, and channels added so far stay in place.
        /// </summary>
        private void CheckForNewChannels()
        {
            var fName = "CheckForNewChannels";

            try
            {
                var apiChannelEntRes = EntAgent.GetHeavyweightEntitiesByType<VcaApiChannelEntity>(EntityType.VCAAPICHANNEL);

                var newChannelsToBeAdded = new List<ApiChannel>();
                var apiChannelEntities = new List<VcaApiChannelEntity>();

                if (apiChannelEntRes.Result == Error.OK)
                {
                    foreach (var item in apiChannelEntRes.ReturnValue)
                    {
                        // Only entities whose REID equals Runtime.ID count, so an entity of
                        // another module with the same third-party ID does not prevent an import.
                        if (item.REID == Runtime.ID)
                        {
                            apiChannelEntities.Add(item);
                        }
                    }
                }
                else
                {
                    Log.Error("CheckForNewChannels", "Failed to retrieve api channels from server with error: " + apiChannelEntRes.Result);
                    return;
                }

                foreach (var extChannel in PluginContainer.Plugin.Channels)
                {
                    if (apiChannelEntities.Find(item => item.ThirdPartyID.Equals(extChannel.ThirdpartyID)) == null)
                    {
                        if (!string.IsNullOrWhiteSpace(extChannel.ThirdpartyID))
                        {
                            // A name that is not unique is logged, and that plugin channel is
                            // skipped.
                            var nameOk = this.EntAgent.CheckNameIsUniqueForEntityType(extChannel.Name.Trim(), EntityType.VCAAPICHANNEL, -1);
                            if (nameOk == true)
                            {
                                newChannelsToBeAdded.Add(extChannel);
                            }
                            else
                            {
                                Log.Error("CheckForNewChannels", "VCA Api Channel with Name " + extChannel.Name + " already exists in this Installation. Please choose another name");
                            }
                            
                        }
                    }
                }

                foreach (var channel in newChannelsToBeAdded)
                {
                    var channelEntity = new VcaApiChannelEntity();
                    // Each new entity takes the next free ID, and the plugin channel receives the
                    // same ID further down.
                    channelEntity.ID = EntAgent.NextId;
                    channelEntity.Name = channel.Name;
                    channelEntity.ThirdPartyID = channel.ThirdpartyID;
                    channelEntity.REID = Runtime.ID;
                    channelEntity.Enabled = channel.Enabled;

                    var deviceDef = Definitions.GetDeviceDefinition(EntityType.VCAAPICHANNEL);
                    channelEntity.MediaID = deviceDef.DefaultMediaID;

                    VideoServerEntity videoServer = null;

                    // The camera link is found by comparing the endpoint address string with each
                    // video server's HardwareHost; the first exact match wins. Without an endpoint
                    // the channel gets no camera.
                    if (channel.CameraEndpoint != null)
                    {
                        foreach (var videoServItem in VideoServerCache)
                        {
                            var hostIP = channel.CameraEndpoint.Address.ToString();

                            if (videoServItem.HardwareHost.Equals(hostIP))
                            {
                                videoServer = videoServItem;
                                break;
                            }
                        }
                    }
                    else
                    {
                        Log.Info("CheckForNewChannels", string.Format("There is no camera endpoint set in the third party channel with name {0} and external ID {1}.", channel.Name, channel.ThirdpartyID));
                    }

                    if (videoServer != null)
                    {
                        var logicalChildrenRes = EntAgent.GetHeavyweightEntitiesAsTree(videoServer.ID);

                        if (logicalChildrenRes.Result == Error.OK)
                        {
                            // Within the server's tree, the first child of camera type or a camera
                            // subtype becomes the channel's camera; without one the channel stays
                            // unlinked.
                            var camEntity = logicalChildrenRes.ReturnValue.Children.Find(item => EntAgent.IsEqualOrSubtypeOf(EntityType.CAMERA, item.Type));

                            if (camEntity != null)
                            {
                                channelEntity.CameraID = camEntity.ID;
                                channelEntity.CameraName = camEntity.Name;
                            }
                        }
                        else
                        {
                            Log.Error(fName, string.Format("Failed to get video server entity with ID {0} from server.", videoServer.ID));
                        }
                    }
                    else
                    {
                        Log.Warn("CheckOnNewChannels", string.Format("No video server found for external channel with name {0} and external ID {1}.", channel.Name, channel.ThirdpartyID));
                    }

                    // Each plugin rule becomes a generic rule with two fresh IDs, one for the rule
                    // and one for its trigger. Field rules map to area rules, line rules to line
                    // rules, and other types keep the default base type. Each primitive adds one
                    // polyline, and the plugin rule takes the new unique ID.
                    foreach (var rule in channel.Rules)
                    {
                        var newRule = new VideoAnalysisRuleGeneric();
                        newRule.UniqueID = EntAgent.NextId;
                        newRule.RuleName = rule.Name;
                        newRule.ThirdPartyID = rule.ThirdPartyID;
                        newRule.TriggerID = EntAgent.NextId;

                        var base1 = new VcaRuleBase();
                        if (rule.Type == RuleType.FIELD)
                        {
                            base1.RuleBaseType = VcaRuleBaseType.VCA_RULE_TYPE_AREA;
                        }
                        else if (rule.Type == RuleType.LINE)
                        {
                            base1.RuleBaseType = VcaRuleBaseType.VCA_RULE_TYPE_LINE;
                        }

                        foreach (var primitive in rule.Primitives)
                        {
                            base1.PolyLines.Add(primitive.PolyPoints);
                        }

                        newRule.RuleDescription = base1;

                        channelEntity.Rules.Add(newRule);

                        rule.ID = newRule.UniqueID;
                    }

                    channel.ID = channelEntity.ID;

                    // The new entity is placed under the POD_ROOT child of the runtime's branch.
                    // Single throws when there is no such child or more than one, and the outer
                    // catch then logs it and ends the import.
                    var parentID = EntAgent.GetLightweightEntity(channelEntity.REID).GetBranchID();
                    var approvalProcess = EntAgent.GetLightweightEntity(parentID).GetLogicalChildren().Single(child => (int)child.Type == (int)EntityType.POD_ROOT);

                    if (EntAgent.AddEntityWithoutPhysicalParent(channelEntity, approvalProcess.ID, -1) != Error.OK)
                    {
                        Log.Error("CheckOnNewChannels", string.Format("Failed to add new channel for external channel with name {0}.", channel.Name));
                    }
                    else
                    {
                        Log.Info("CheckOnNewChannels", string.Format("Successfully added new channel for external channel with name {0}.", channel.Name));

                        // Triggers are added only after the channel entity exists, each under the
                        // channel's ID with the rule's TriggerID. A failed trigger is logged and
                        // the rest continue.
                        foreach (var rule in channelEntity.Rules)
                        {
                            var ruleTrigger = new TriggerEntity(rule.TriggerID, rule.RuleName, EntityType.VIDEO_ANALYTICS_TRIGGER, (long)AlarmType.VideoAnalytics);
                            var error = EntAgent.AddEntityWithoutPhysicalParent(ruleTrigger, channelEntity.ID, -1);
                            if (error != Error.OK)
                            {
                                Log.Error("CheckOnNewChannels", string.Format("Failed to add trigger for rule with name {0} with error: {1}.", ruleTrigger.Name, error));
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error("CheckForNewChannels", e.Message);
            }
        }

        /// <summary>
        /// For each channel entity of this runtime whose third-party ID a plugin channel also has,
        /// copies the internal IDs onto that plugin channel; entities without a match are left out.
        /// </summary>
        private void UpdateExternalIDs()
        {
            try
            {
                var apiChannelEntRes = EntAgent.GetHeavyweightEntitiesByType<VcaApiChannelEntity>(EntityType.VCAAPICHANNEL);

                if (apiChannelEntRes.Result == Error.OK)
                {
                    foreach (var channel in apiChannelEntRes.ReturnValue)
                    {
                        if (channel.REID == Runtime.ID)
                        {
                            var match = PluginContainer.Plugin.Channels.Find(item => item.ThirdpartyID == channel.ThirdPartyID);
                            if (match != null)
                            {
                                UpdateExternalChannelIDs(channel, match);
                            }
                        }
                    }
                }
                else
                {
                    Log.Error("UpdateExternalIDs", "Failed to api channels from server.");
                    return;
                }
            }
            catch (Exception e)
            {
                Log.Error("UpdateExternalIDs", e.Message);
            }
        }

        /// <summary>
        /// Gives the plugin channel the internal channel ID. Each plugin rule whose third-party ID
        /// matches an internal rule gets that rule's UniqueID, and plugin rules without a match
        /// keep their ID.
        /// </summary>
        private void UpdateExternalChannelIDs(VcaApiChannelEntity internalChannel, ApiChannel externalChannel)
        {
            externalChannel.ID = internalChannel.ID;

            Log.Info("UpdateExternalChannelIDs", string.Format("Updated external channel with name {0} with the ID of the internal channel with name {1}.", externalChannel.Name, internalChannel.Name));

            foreach (var rule in internalChannel.Rules)
            {
                var match = externalChannel.Rules.Find(item => item.ThirdPartyID == rule.ThirdPartyID);
                if (match != null)
                {
                    match.ID = rule.UniqueID;
                }
            }
        }
    }

}
