/*
 * Loads a video-analytics plugin into the runtime and keeps the plugin's channels in step with the
 * channel entities stored through the entity agent. UpdateRuntimeEntity calls LoadPlugin, which
 * reads the signed file list and hands the first file the selector accepts to LoadSinglePlugin.
 * LoadSinglePlugin starts the trial timer, pushes the runtime settings, calls Init, maps IDs,
 * subscribes to plugin events and imports channels that exist only in the plugin.
 * AddSpecificDevice waits on _pluginLoaded, then turns a stored channel entity into a plugin
 * channel and starts a device for it. Config updates re-push settings and re-init the plugin,
 * plugin errors call Start, and an unsigned plugin is shut down once its expiry time has passed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Timers;
using Lanratra.Analytics.Contract.DataClasses;
using Lanratra.Analytics.Contract.Enums;
using Lanratra.Analytics.Contract.Interfaces;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.License;
using SolneDor.DataAccess.Srpc.Requests;
using SolneDor.Base;
using SolneDor.VersatileApplicationBase.VaCommon;


namespace SolneDor.VersatileApplicationBase.GenericAnalytics
{
    public class GenericAnalyticsRuntime : Runtime
    {
        #region Members
        #region Private

        /// <summary>
        /// Built in LoadSinglePlugin only after Init succeeds, so it is null before that;
        /// OnHeavyweightEventReceived checks for null before forwarding events to it.
        /// GetCorrespondingVideoServer searches it for a server whose HardwareHost matches a
        /// passive channel's camera endpoint.
        /// </summary>
        private SolneDor.BusinessLogic.EntityCacheForType<SolneDor.BusinessLogic.HeavyweightEntities.VideoServerEntity> _videoServerCache;
        /// <summary>
        /// Created only for unsigned plugins, on first need, and reused if LoadSinglePlugin runs
        /// again; each tick checks the plugin's expiry time.
        /// </summary>
        private System.Timers.Timer _trialTimer;

        /// <summary>
        /// Set to true only as the last step of a successful LoadSinglePlugin. AddSpecificDevice
        /// polls it once per second and blocks until it is set.
        /// </summary>
        private bool _pluginLoaded;
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(GenericAnalyticsRuntime));

        /// <summary>
        /// The installation lookup runs again on every access, so no agent reference is kept
        /// between calls.
        /// </summary>
        private IEntityAgent EntAgent
        {
            get { return InstallationManager.GetInstance().GetInstallation(InstallationId).EntityAgent; }
        }

        /// <summary>
        /// Runtime entity last pushed to the plugin by UpdatePluginWithRuntimeSettings; null until
        /// that runs with a loaded container. The export properties fall back when it is null, but
        /// CheckForNewChannels, GetExstingApiChannels and UpdateExternalIDs read _runtime.ID
        /// directly. LoadSinglePlugin calls them only after the settings push has set this field.
        /// </summary>
        private RuntimeVcaApi _runtime;

        #endregion

        #region Public

        /// <summary>
        /// Container of the loaded analytics plugin.
        /// </summary>
        protected PluginContainer<Lanratra.Analytics.Contract.Interfaces.Device> PluginContainer;

        /// <summary>
        /// Full path to the specific file of the VcaApiPlugin
        /// </summary>
        public string PluginPath { get; private set; }

        /// <summary>
        /// Path for the xmlExportInterface db file
        /// </summary>
        public string XmlExportPath { get { return _runtime?.XmlExportPath; } }

        /// <summary>
        /// Should the image files be exported along with the xml data.
        /// </summary>
        public bool XmlExportWithImages { get { return _runtime?.XmlExportWithImages ?? false; } }

        /// <summary>
        /// Returns null when VaConfig is any other config type, because it uses an as-cast.
        /// </summary>
        protected VaConfigVcaGeneric VaConfigVcaGeneric
        {
            get { return VaConfig as VaConfigVcaGeneric; }
        }

        protected override EntityType ReType
        {
            get { return EntityType.RETYPE_VCA_GENERIC; }
        }

        protected override long MediaID
        {
            get { return 10016; }
        }

        #endregion Public
        #endregion Members

        #region Construction
        /// <summary>
        /// Only forwards the arguments; the plugin is loaded later, from UpdateRuntimeEntity.
        /// </summary>
        public GenericAnalyticsRuntime(int configID, IConfigFactory configFactory, IInstallationRepository installationRepository)
            :
                base(configID, configFactory, installationRepository)
        {
        }

        #endregion


        #region Overrides
        protected override HeavyweightEntity CreateEntity()
        {
            // Copies whatever LoadPlugin last stored in PluginPath, which is null if LoadPlugin
            // has not run yet.
            return new RuntimeVcaApi {PluginPath = PluginPath};
        }

        /// <summary>
        /// This function loads the plugin from the configured plugin path
        /// and initializes it, if possible.
        /// </summary>
        /// <returns></returns>
        private Error LoadPlugin(RuntimeVcaApi runtimeVcaApi)
        {
            // Any exception thrown while reading or selecting files is logged with its message
            // only and ends in Error.Unknown at the bottom.
            try
            {
                VaConfigVcaGeneric vaConfigVcaGeneric = VaConfig as VaConfigVcaGeneric;
                // PluginPath changes only when the config is the generic type; with any other
                // config the previous value is kept.
                if (vaConfigVcaGeneric != null)
                {
                    PluginPath = vaConfigVcaGeneric.PluginPath;
                }

                // Once a container is set, every later call returns Error.Unknown without
                // reloading, and UpdateRuntimeEntity then returns false. LoadSinglePlugin stores
                // the container before it initializes the plugin, so a failed init also leaves the
                // container set.
                if (PluginContainer != null) return Error.Unknown; // already loaded
                var pluginVerifier = new VcaApiSigning();
                // ReadXml parses the signing description at PluginPath; a false result stops the
                // load before any file is tried.
                if (!pluginVerifier.ReadXml(PluginPath))
                {
                    if (PluginContainer != null)
                    {
                        Log.Error("LoadPlugin", "Error loading plugin " + PluginContainer.Plugin.PluginName);
                    }
                    return Error.Unknown;
                }

                // The hash check runs once and its result goes into the selector before any file
                // is tested.
                var pluginSelector = new VcaPluginSelector(pluginVerifier.VerifyHash());
                // Files are tried in the order IncludedFiles yields them, and the assembly named
                // SolneDor.VcaApi.dll is skipped. The first file whose LoadAndTest result is a
                // non-blank name decides the outcome, success or failure, and no later file is
                // tried. For example, with [SolneDor.VcaApi.dll, a.dll giving "", b.dll giving
                // "X"] only b.dll is loaded. If no file qualifies, the loop ends and Error.Unknown
                // is returned.
                foreach (var file in pluginVerifier.IncludedFiles())
                {
                    if (file.Name.Equals("SolneDor.VcaApi.dll", StringComparison.OrdinalIgnoreCase)) continue;
                    var pluginName = pluginSelector.LoadAndTest(file.FullName);
                    if (string.IsNullOrWhiteSpace(pluginName)) continue;

                    var loadResult = LoadSinglePlugin(pluginSelector, runtimeVcaApi);
                    if (loadResult == Error.OK)
                    {
                        Log.Info("LoadPlugin", "Plugin " + PluginContainer.Plugin.PluginName + " successfully loaded from " + PluginPath);
                    }

                    return loadResult;
                }
            }
            catch (Exception ex)
            {
                Log.Error("LoadPlugin", "Error with plugin path: " + ex.Message);
            }
            return Error.Unknown;
        }

        private Lanratra.Analytics.Contract.Interfaces.Device GetPlugin()
        {
            Lanratra.Analytics.Contract.Interfaces.Device plg = null;
            // Returns null when no plugin has been loaded; UpdateRuntimeEntity checks for that.
            if (PluginContainer != null)
            {
                plg = PluginContainer.Plugin;
            }
            return plg;
        }

        private Error LoadSinglePlugin(VcaPluginSelector pluginSelector, RuntimeVcaApi runtimeVcaApi)
        {
            // The container is taken from the selector after its last LoadAndTest. It is stored in
            // the field before any check, so it stays set even when the steps below fail.
            PluginContainer = pluginSelector.PluginContainer;
            if (PluginContainer == null) return Error.Unknown;
            Log.Info("LoadSinglePlugin", "Plugin loaded: " + PluginContainer.Plugin.PluginName);
            try
            {
                // The timer starts before settings and Init are checked, so for an unsigned plugin
                // it keeps running even when those steps fail.
                InitTrialTimer();

                // Both calls run before either result is checked, so Init is called even when the
                // settings push failed.
                var updatePluginResult = UpdatePluginWithRuntimeSettings(runtimeVcaApi);
                var initPluginResult = HandlePluginInit();
                if (updatePluginResult != Error.OK || initPluginResult != Error.OK)
                {
                    return Error.Unknown;
                }

                // The cache is created only after the settings push and Init both succeeded.
                _videoServerCache = new EntityCacheForType<VideoServerEntity>(EntAgent);
                _videoServerCache.SetEntityType(EntityType.RETYPE_VIDEOSERVER);

                // Needs _runtime, which the settings push above has just set, to select this
                // runtime's channel entities.
                UpdateExternalIDs();

                // Removing the handlers before adding them keeps exactly one subscription when
                // this method runs again on the same plugin instance.
                PluginContainer.Plugin.DeviceChanged -= Plugin_DeviceChanged;
                PluginContainer.Plugin.ErrorOccurred -= Plugin_ErrorOccurred;
                PluginContainer.Plugin.DeviceChanged += Plugin_DeviceChanged;
                PluginContainer.Plugin.ErrorOccurred += Plugin_ErrorOccurred;

                // Imports channels that exist only in the plugin at load time;
                // Plugin_DeviceChanged repeats the import whenever the plugin reports a change.
                CheckForNewChannels();

                Log.Info("LoadSinglePlugin", "Plugin initialized: " + PluginContainer.Plugin.PluginName);
                // Releases any AddSpecificDevice calls that are waiting in their polling loop.
                _pluginLoaded = true;
                return Error.OK;
            }
            catch (Exception e)
            {
                // A failure here is only logged; _pluginLoaded stays false and Error.Unknown is
                // returned.
                if(PluginContainer != null)
                {
                    Log.Error("LoadSinglePlugin", "Error loading plugin " + PluginContainer.Plugin.PluginName + ": " + e.Message);
                }             
            }
            return Error.Unknown;
        }

        private Error HandlePluginInit()
        {
            // The integer result of Init is classified by the checks below: negative means
            // failure, a value equal to PluginInitError means failure, and anything else means
            // success.
            int init = PluginContainer.Plugin.Init();

            // Workaround for Bosch because plugin returns -1 on every second startup attempt.
            if (init == -1 && PluginContainer.Plugin.PluginName.Contains("Bosch IVA"))
            {
                // Both checks below return Error.Unknown, so this remap changes only which message
                // is logged.
                init = (int)EventLogType.PluginInitError;
            }

            // Every negative return value counts as a failed init.
            if (init < 0)
            {
                Log.Error("HandlePluginInit", "Plugin initialization returned an error: " + PluginContainer.Plugin.PluginName);
                return Error.Unknown;
            }

            // A result equal to the numeric value of PluginInitError is also a failure, with a
            // message about device discovery.
            if (init == (int)EventLogType.PluginInitError)
            {
                Log.Error("HandlePluginInit", "Plugin initialization returned an error: Xml Error while finding IVA devices.");
                return Error.Unknown;
            }

            Log.Info("HandlePluginInit", "Init ApiDevice done");
            return Error.OK;
        }

        private void InitTrialTimer()
        {
            // Signed plugins never get a trial timer.
            if (!PluginContainer.IsSigned)
            {
                if (_trialTimer == null)
                {
                    // System.Timers.Timer takes milliseconds, so 3600000 gives one tick per hour.
                    _trialTimer = new System.Timers.Timer(3600000);
                    // Removing the handler before adding it keeps a single handler on the timer.
                    _trialTimer.Elapsed -= TrialTimerElapsed;
                    _trialTimer.Elapsed += TrialTimerElapsed;
                }
                _trialTimer.Start();
            }
        }

        /// <summary>The trial of an uncertified plug-in has run out: the plug-in and the devices stop and the module leaves the core.</summary>
        private void StopVideoAnalysisModule()
        {
            Log.Warn(nameof(StopVideoAnalysisModule), "The trial time of the uncertified plugin is over. The module stops.");
            // This class's Dispose override does not call base.Dispose, so the base teardown is
            // called here as a separate step.
            Dispose();
            base.Dispose();
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so this handler runs apart
        /// from the plugin's own calls. While ExpiredAt is still ahead, each tick only logs the
        /// minutes left: with 90 minutes left, one tick logs about 90 and a tick an hour later
        /// about 30. The first tick after expiry disables the channels and shuts the module down.
        /// </summary>
        private void TrialTimerElapsed(object sender, ElapsedEventArgs e)
        {
            if (PluginContainer != null)
            {
                if (!PluginContainer.IsSigned)
                {
                    // Compares against local time through DateTime.Now; any positive remaining
                    // span keeps the module running.
                    TimeSpan remainingTime = PluginContainer.ExpiredAt - DateTime.Now;
                    if (remainingTime > TimeSpan.Zero)
                    {
                        Log.Warn("TrialTimerElapsed", "Plugin is not certified. Module will terminate in "
                            + remainingTime.TotalMinutes.ToString() + " minutes.");
                        return;
                    }

                    try
                    {

                        // Every started device's entity is marked disabled and written back
                        // through the agent before the module stops. An exception stops this loop
                        // but not the shutdown below.
                        if (EntAgent != null)
                        {
                            foreach (Device ch in Devices)
                            {
                                ((HeavyweightEntity)ch.Entity).Enabled = false;
                                ((IEntityRepository)EntAgent).SetEntity((HeavyweightEntity)(ch.Entity as VcaApiChannelEntity));
                                Log.Warn("TrialTimerElapsed", "Channel" + ((HeavyweightEntity)ch.Entity).Name + "deactivated. Use client software to activate channels");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error("TrialTimerElapsed", ex.Message);
                    }
                    // The timer is stopped first so that later ticks do not repeat the shutdown.
                    _trialTimer.Stop();
                    StopVideoAnalysisModule();
                    return;
                }
                // When the container is signed, the timer stops and nothing else happens.
                _trialTimer.Stop();
            }
        }

        private void Plugin_ErrorOccurred(object sender, int error)
        {
            try
            {
                // The error code is turned into text by the plugin that raised it. If that call
                // throws, the critical message and the exception type are logged instead.
                string errorMessage = ((Lanratra.Analytics.Contract.Interfaces.Device)sender).GetErrorDescription(error);
                Log.Error("Plugin_ErrorOccurred", errorMessage);
            }
            catch (Exception exception)
            {
                Log.Error("Plugin_ErrorOccurred", "A critical error occurred within the plugin. Plugin will be restarted now.");
                LogException(exception);
            }

            // Start is called after every reported error, whether or not the description could be
            // read.
            Start();
        }

        /// <summary>
        /// CallerMemberName supplies the calling method's name as the log source when no name is
        /// passed.
        /// </summary>
        private void LogException(Exception ex, [CallerMemberName] string memberName = "")
        {
            Log.Error(memberName, ex.GetType().Name + ": " + ex.Message);
        }

        /// <summary>
        /// This function is called if a heavyweight event of the core server is received.
        /// It is overwritten to re-initialize the plugin when the configuration
        /// of this runtime has been updated.
        /// </summary>
        /// <param name="args">Details of the received event.</param>
        protected override void OnHeavyweightEventReceived(HeavyweightEvent args)
        {
            // The base handling runs first, then the video server cache is updated, then this
            // runtime's own config check is made.
            base.OnHeavyweightEventReceived(args);
            if (_videoServerCache != null)
                _videoServerCache.OnHeavyweightEvent(args);

            // Only config updates whose source is this runtime's own ID trigger a re-init; all
            // other events are ignored here.
            if (args.SourceID == ID && args.Type == EventType.ENTITYEVENT_UPDATE_CONFIG)
            {
                ReInitPlugin();
            }
        }

        private void ReInitPlugin()
        {
            // Does nothing when no plugin is loaded. Otherwise it re-reads the runtime entity by
            // VaConfig.ServiceID, pushes the settings again and calls Init again; neither result
            // is checked.
            if (PluginContainer != null)
            {
                Log.Info("ReInitPlugin", "Initializing of plugin started.");
                MethodResult<RuntimeVcaApi> configResult = EntAgent.GetHeavyweightEntityByID<RuntimeVcaApi>(VaConfig.ServiceID);
                if (configResult.Result == Error.OK)
                {
                    UpdatePluginWithRuntimeSettings(configResult.ReturnValue);
                    HandlePluginInit();
                }
                else
                {
                    Log.Error("ReInitPlugin",
                        $"Failed to load Config from Core Server, exiting process. ErrorCode: {configResult.Result}");
                    // Environment.Exit ends the whole process, using the error's number as the
                    // exit code.
                    Environment.Exit(configResult.Result.Number);
                }
            }
        }

        private void StartChannel(Lanratra.Analytics.Contract.Interfaces.Channel channel)
        {
            // A channel whose ID is already used by a started device is ignored, so starting the
            // same channel twice has no effect.
            if (Devices.Find(item => item.Id == channel.Id) != null)
            {
                Log.Info("StartChannel", $"Device with ID {channel.Id} has already been started!");
                return;
            }

            if (channel.Id < 0)
            {
                // A negative ID is replaced with the next free ID from the entity agent before the
                // device is built.
                channel.Id =
                    InstallationManager.GetInstance()
                        .GetInstallation(InstallationId)
                        .EntityAgent.NextId;
            }

            // The device is built, initialized and added to Devices before the service is
            // registered, so a failed registration is logged but the device stays in the list.
            ExtensionDeviceGeneric plgExDev = new ExtensionDeviceGeneric(EntAgent, channel.Id, channel, this)
            {
                EmailHandler = new GenericEmailHandler(InstallationManager.GetInstance().GetInstallationFacade(InstallationId),
                    channel.Id)
            };
            plgExDev.Init();
            Devices.Add(plgExDev);

            Error err =
                InstallationManager.GetInstance()
                    .GetInstallation(InstallationId)
                    .EntityAgent.RegisterService(channel.Id, ((HeavyweightEntity)plgExDev.Entity).Type, this.VaConfig.ModulIP, this.VaConfig.ModulPort);
            if (err != Error.OK)
            {
                Log.Error("StartChannel", "Start Device: " + err);
            }
            else
            {
                // The status is set to 0 only after the service registration succeeds.
                InstallationManager.GetInstance().GetInstallation(InstallationId).EntityAgent.SetStatus(channel.Id, 0);
            }
        }

        private Lanratra.Analytics.Contract.Interfaces.Channel CreateChannel(VcaApiChannelEntity apiChannelEntity)
        {
            // The plugin receives an empty hostname and port 0 unless the entity asks for an
            // external service.
            string hostname = string.Empty;
            int port = 0;

            if(apiChannelEntity.UseExternalService)
            {
                hostname = apiChannelEntity.ExternalServiceHostnameOrIP;
                port = apiChannelEntity.ExternalServicePort;
            }

            Lanratra.Analytics.Contract.Interfaces.Channel newChannel = PluginContainer.Plugin.CreateNewChannel(apiChannelEntity.Name, apiChannelEntity.ID,
                hostname, port);

            if(newChannel != null)
            {
                Log.Info("CreateChannel", $"A new channel with internal ID {apiChannelEntity.ID} has been created.");
            }

            // For LPR channels, each child lane gets a plugin lane, and its ThirdPartyID is set to
            // the new lane's Id. If the channel or the lane comes back null, ThirdPartyID becomes
            // null. Every lane is saved either way.
            if(apiChannelEntity.Type == EntityType.RETYPE_VCALPR_VCACHANNEL)
            {
                foreach (LprVcaLane lane in apiChannelEntity.Children.FindAll(a => a.Type == EntityType.RETYPE_VCALPR_VCALANE))
                {
                    var newLane = newChannel?.CreateLprLane(lane.ThirdPartyID, lane.Name, lane.Area, lane.Enabled);
                    lane.ThirdPartyID = newLane?.Id;
                    EntAgent.SetEntity(lane);
                }
            }

            return newChannel;
        }

        protected override void AddSpecificDevice(StartDeviceReq startDeviceReq)
        {
            // The license check runs before the wait for the plugin, so an unlicensed installation
            // returns at once.
            if (!new LicenseCheck()
                .IsLicensed(InstallationId, x => x.EnableVcaChannels))
            {
                Log.Error("AddSpecificDevice", "VCA API not licensed.");
                return;
            }

            // Blocks this caller until LoadSinglePlugin has finished successfully, checking once
            // per second.
            while (!_pluginLoaded)
            {
                Thread.Sleep(1000);
            }

            // The SRPC callback is registered for the entity ID before the entity is fetched, and
            // it stays registered on every early return below.
            SrpcDispatcher.RegisterServiceID(startDeviceReq.EntityID, SrpcCallBack);
            Log.Debug("AddSpecificDevice", "Start Service: " + startDeviceReq.EntityID);

            if (EntAgent != null)
            {
                long entityId = startDeviceReq.EntityID;

                MethodResult<VcaApiChannelEntity> entityResult = EntAgent.GetHeavyweightEntityByID<VcaApiChannelEntity>(entityId);

                if (entityResult.Result == Error.OK)
                {
                    // dbUpdated is set only when a new plugin channel was created, so only new
                    // channels get their third-party ID written back.
                    bool dbUpdated = false;
                    VcaApiChannelEntity apiChannelEntity = entityResult.ReturnValue;
                    Lanratra.Analytics.Contract.Interfaces.Channel extChannel;

                    // An empty ThirdPartyID means the plugin has no channel for this entity yet,
                    // so one is created. A null result ends the call here with only a log message.
                    if (apiChannelEntity.ThirdPartyID.Equals(string.Empty))
                    {
                        try
                        {
                            extChannel = CreateChannel(apiChannelEntity);
                            dbUpdated = true;

                            if (extChannel == null)
                            {
                                Log.Error("AddSpecificDevice", "Newly created API channel is null.");
                                return;
                            }
                        }
                        catch (Exception ex)
                        {
                            LogException(ex);
                            return;
                        }
                    }
                    else
                    {
                        // A stored ThirdPartyID is matched against the plugin's channels, and the
                        // first match is reused with the entity's ID assigned to it.
                        extChannel = PluginContainer.Plugin.GetChannels().FirstOrDefault(item => item.ThirdPartyId == apiChannelEntity.ThirdPartyID);

                        Log.Info("AddSpecificDevice", "Reading Channel with ThirdPartyID: " + apiChannelEntity.ThirdPartyID + " from plugin");

                        if (extChannel != null)
                        {
                            extChannel.Id = apiChannelEntity.ID;
                        }
                        else
                        {
                            try
                            {
                                //If no device exists with the same ThirdPartyID create a new Channel
                                Log.Info("AddSpecificDevice", "Channel with third party ID  " + apiChannelEntity.ThirdPartyID +
                                                " not found, creating new one ");
                                // When the stored ThirdPartyID is not found, a new channel is
                                // created. A null result reaches the error branch below, which
                                // records a status code on the entity.
                                extChannel = CreateChannel(apiChannelEntity);
                                dbUpdated = true;
                            }
                            catch (Exception ex)
                            {
                                Log.Error("AddSpecificDevice", "Failed to run create new channel method for plugin with name " + PluginContainer.Plugin.PluginName + ": " + ex.Message);
                                return;
                            }
                        }
                    }

                    if (extChannel != null)
                    {
                        // The enabled state always follows the stored entity, whether the channel
                        // was reused or newly created.
                        extChannel.Enabled = apiChannelEntity.Enabled;

                        // The non-short-circuit | makes all three setters run even when an earlier
                        // one reports an error, and any true result counts as an error. For
                        // example, false, true and false give true, so the channel is not started.
                        bool errorOnSettingConfiguration = SetCredentialsOnExternalApiChannel(apiChannelEntity, extChannel) |
                                  SaiHelper.SetExternalApiChannelServiceParameters(apiChannelEntity, extChannel) |
                                  SaiHelper.SetGenericParametersOnExternalApiChannel(extChannel, apiChannelEntity);

                        if (errorOnSettingConfiguration)
                        {
                            Log.Error("AddSpecificDevice", $"Channel with name {apiChannelEntity.Name} and ID {apiChannelEntity.ID} hasn't been started because of an error.");
                            return;
                        }

                        if (dbUpdated)
                        {
                            // Stores the third-party ID chosen by the plugin for a new channel, so
                            // that the next start finds the channel by that ID.
                            apiChannelEntity.ThirdPartyID = extChannel.ThirdPartyId;
                            EntAgent.SetEntity(apiChannelEntity);
                        }

                        // Rule IDs are mapped onto the plugin channel before it is started as a
                        // device.
                        UpdateExternalChannelIDs(apiChannelEntity, extChannel);

                        StartChannel(extChannel);
                    }
                    else
                    {
                        apiChannelEntity.Status = (int)ErrorCode.VCA_API_ERROR_CHANNEL_DOES_NOT_EXIST_IN_PLUGIN;
                        EntAgent.SetEntity(apiChannelEntity);
                        Log.Error("AddSpecificDevice", $"Channel with name {apiChannelEntity.Name} and ID {apiChannelEntity.ID} could not be created in third party system.");
                    }
                }
                else
                {
                    Log.Error("AddSpecificDevice", "Failed to get API channel with ID: " + entityId);
                }
            }
        }

        internal bool SetCredentialsOnExternalApiChannel(VcaApiChannelEntity apiChannelEntity, Lanratra.Analytics.Contract.Interfaces.Channel externalApiChannel)
        {
            // Also passes _runtime, so the helper can use the runtime entity's values.
            // AddSpecificDevice treats a true result as an error.
            return SaiHelper.SetCredentialsOnExternalApiChannel(apiChannelEntity, externalApiChannel, _runtime);
        }

        /// <summary>
        /// Updates the plugin with the values found in runtime.
        /// </summary>
        /// <returns>OK if successful otherwise an error code</returns>
        private Error UpdatePluginWithRuntimeSettings(RuntimeVcaApi runtime)
        {
            // Returns Error.OK whenever a container exists, even when setting the external service
            // parameters or the credentials threw; those failures are only logged. Error.Unknown
            // comes only from a missing container or an exception outside the inner blocks.
            Error result = Error.Unknown;
            try
            {
                if (PluginContainer != null)
                {
                    // _runtime is replaced before the pushes below, so later reads see these
                    // settings even if a push fails.
                    _runtime = runtime;

                    if (runtime.UseExternalService)
                    {
                        try
                        {
                            PluginContainer.Plugin.SetExternalServiceParameters(runtime.ExternalServiceHostnameOrIP, runtime.ExternalServicePort);
                            Log.Info("UpdatePluginWithRuntimeSettings", "Plugin updated with external service parameters: " + PluginContainer.Plugin.PluginName);
                        }
                        catch (Exception ex)
                        {
                            Log.Error("UpdatePluginWithRuntimeSettings", "Failed to set external service parameters for plugin " + PluginContainer.Plugin.PluginName + " with error: " + ex.Message + ".");
                        }
                    }

                    if (runtime.UseAuthentication)
                    {
                        try
                        {
                            PluginContainer.Plugin.SetCredentials(runtime.Username, runtime.Password);
                            Log.Info("UpdatePluginWithRuntimeSettings", "Plugin updated with credentials: " + PluginContainer.Plugin.PluginName);
                        }
                        catch (Exception ex)
                        {
                            Log.Error("UpdatePluginWithRuntimeSettings", "Failed to set credentials for plugin " + PluginContainer.Plugin.PluginName + " with error: " + ex.Message + ".");
                        }
                    }
                    
                    result = Error.OK;
                }
            }
            catch (Exception ex)
            {
                Log.Error("UpdatePluginWithRuntimeSettings", ex.Message);
                result = Error.Unknown;
            }
            return result;
        }



        private void Plugin_DeviceChanged(object sender, EventArgs e)
        {
            // Every device change the plugin reports runs the full import again. Channels already
            // stored for this runtime are skipped by their third-party ID.
            CheckForNewChannels();
        }

        private void CheckForNewChannels()
        {
            try
            {
                // Collects plugin channels that have a non-blank ThirdPartyId, match no stored
                // channel of this runtime, and have a trimmed name not yet used for the channel
                // type. Each one is then created as an entity with its rules, and gets either an
                // LPR start action or one trigger per rule.
                List<Lanratra.Analytics.Contract.Interfaces.Channel> missingChannels = new List<Lanratra.Analytics.Contract.Interfaces.Channel>();
                List<VcaApiChannelEntity> existingChannels = new List<VcaApiChannelEntity>();

                EntityType entityTypeApiChannel;
                // The plugin's LPR support decides both the entity type searched and the entity
                // class created for new channels.
                if(PluginContainer.Plugin.IsLprAvailable)
                {
                    entityTypeApiChannel = EntityType.RETYPE_VCALPR_VCACHANNEL;
                }
                else
                {
                    entityTypeApiChannel = EntityType.RETYPE_VCA_API_CHANNEL;
                }

                // If the stored channels cannot be read, nothing is imported.
                if (!GetExstingApiChannels(existingChannels, entityTypeApiChannel))
                {
                    return;
                }

                //Check if self-created channels (those aren't created by this plugin itself but through other plugins, e.g. create external channel) exist in third party system and not in Cayuga
                Log.Debug("CheckForNewChannels", $" Check for new channels");
                foreach (var extChannel in PluginContainer.Plugin.GetChannels())
                {
                    if (!string.IsNullOrWhiteSpace(extChannel.ThirdPartyId))
                    {
                        var exists = existingChannels.Exists(ch => ch.ThirdPartyID == extChannel.ThirdPartyId);
                        if (!exists)
                        {
                            // The name is trimmed only for this check; the new entity gets the
                            // untrimmed name.
                            if (EntAgent.CheckNameIsUniqueForEntityType(extChannel.Name.Trim(), entityTypeApiChannel, -1))
                            {
                                missingChannels.Add(extChannel);
                            }
                            else
                            {
                                Log.Error("CheckForNewChannels", $"VCA Api Channel with Name {extChannel.Name} already exists in this Installation. Please choose another name");
                            }
                        }
                    }
                }


                foreach (Lanratra.Analytics.Contract.Interfaces.Channel missingChannel in missingChannels)
                {
                    VcaApiChannelEntity newChannel;
                    if (PluginContainer.Plugin.IsLprAvailable)
                    {
                        newChannel = new LprVcaChannel();
                    }
                    else
                    {
                        newChannel = new VcaApiChannelEntity();
                    }

                    // The channel ID, and each rule's UniqueID and TriggerID, all come from
                    // separate NextId calls on the agent.
                    newChannel.ID = EntAgent.NextId;
                    newChannel.Name = missingChannel.Name;
                    newChannel.ThirdPartyID = missingChannel.ThirdPartyId;
                    // REID links the new entity to this runtime, which is how
                    // GetExstingApiChannels and UpdateExternalIDs later find it.
                    newChannel.REID = _runtime.ID;
                    newChannel.Enabled = missingChannel.Enabled;

                    // The media ID comes from the API channel definition for both channel classes.
                    SetMediaId(newChannel);

                    // Only passive channels are linked to a camera; other channels are stored
                    // without a camera.
                    PassiveChannel passiveChannel = missingChannel as PassiveChannel;
                    if(passiveChannel != null)
                    {
                        GetCorrespondingVideoServer(passiveChannel, newChannel);
                    }

                    foreach (Lanratra.Analytics.Contract.DataClasses.Rule rule in missingChannel.GetRules())
                    {                       
                        VideoAnalysisRuleGeneric newRule = new VideoAnalysisRuleGeneric();
                        newRule.UniqueID = EntAgent.NextId;
                        newRule.RuleName = rule.Name;
                        newRule.ThirdPartyID = rule.ThirdPartyId;
                        newRule.TriggerID = EntAgent.NextId;

                        var ruleDescription = new SolneDor.Base.VcaRuleBase();

                        // A rule type other than the three cases leaves RuleBaseType at its
                        // default value.
                        switch (rule.Type)
                        {
                            case RuleType.Line:
                                ruleDescription.RuleBaseType = SolneDor.Base.VcaRuleBaseType.RULE_BASE_TYPE_LINE;
                                break;
                            case RuleType.RegionOfInterest:
                                ruleDescription.RuleBaseType = SolneDor.Base.VcaRuleBaseType.RULE_BASE_TYPE_REGION_OF_INTEREST;
                                break;
                            case RuleType.ProcessingRegion:
                                ruleDescription.RuleBaseType = SolneDor.Base.VcaRuleBaseType.RULE_BASE_TYPE_PROCESSING_REGION;
                                break;
                        }

                        // Each primitive's PolyPoints becomes one polyline of the rule
                        // description.
                        foreach (var primitive in rule.Primitives)
                        {
                            ruleDescription.PolyLines.Add(primitive.PolyPoints);
                        }

                        newRule.RuleDescription = ruleDescription;

                        newChannel.Rules.Add(newRule);
                        // Gives the plugin rule the new UniqueID, so that its events can be linked
                        // to this rule.
                        missingChannel.SetLanratraRuleId(rule.ThirdPartyId, newRule.UniqueID);
                    }

                    // The plugin channel takes the entity ID before the entity is added, and keeps
                    // it even if the add below fails.
                    missingChannel.Id = newChannel.ID;
                    LightweightEntity runtimeEntity = EntAgent.GetLightweightEntity(_runtime.ID);
                    long branchID = runtimeEntity.GetBranchID();

                    // The first camera category in the same branch as the runtime becomes the
                    // parent; with no such category the fixed ID 101 is used.
                    List<LightweightEntity> cameraCategorys = EntAgent.GetLightweightEntitiesByType(EntityType.RETYPE_VIDEODEVICE_CATEGORY)
                        .Where(p => p.GetBranchID() == branchID)
                        .ToList();

                    long parentID = cameraCategorys.Count > 0 ? cameraCategorys.First().ID : 101;

                    Log.Info("CheckForNewChannels", "Creating new channel that exists in ThirdParty System but is missing in Cayuga. Name " + missingChannel.Name + ".");

                    Error err;
                    // LPR channels are added with parentID in both parent positions, and other
                    // channels without a physical parent.
                    if (newChannel is LprVcaChannel)
                    {
                        err = EntAgent.AddEntity(newChannel, parentID, -1, parentID);
                    }
                    else
                    {
                        err = EntAgent.AddEntityWithoutPhysicalParent(newChannel, parentID);
                    }

                    if (err != Error.OK)
                    {
                        Log.Error("CheckForNewChannels", "Failed to add new channel for external channel with name " + missingChannel.Name);
                    }
                    else
                    {
                        Log.Info("CheckForNewChannels", "Successfully added new channel for external channel with name " + missingChannel.Name + ".");

                        if (newChannel is LprVcaChannel newLprChannel)
                        {
                            // The channel is disabled and saved only after its start action has
                            // been created. If creating the action fails,
                            // CreateLprSpecificFeatures deletes the channel.
                            if (CreateLprSpecificFeatures(newLprChannel))
                            {
                                newLprChannel.Enabled = false;//default starts channel before creation. disable channel to avoid service creation foir this channel
                                EntAgent.SetEntity(newChannel);
                            }
                        }
                        else
                        {
                            //Trigger has to be created last because events may be generated while we are still creating entities
                            foreach (VideoAnalysisRuleGeneric rule in newChannel.Rules)
                            {
                                TriggerEntity trigger = new TriggerEntity(
                                    rule.TriggerID,
                                    rule.RuleName,
                                    EntityType.RETYPE_VCA_TRIGGER_GENERIC,
                                    (long)RetypeGroup.VCA);

                                // Each trigger is added under the new channel; a failure is logged
                                // and the loop goes on with the next rule.
                                Error error = EntAgent.AddEntityWithoutPhysicalParent(
                                    trigger, newChannel.ID);

                                if (error != Error.OK)
                                {
                                    Log.Error("CheckForNewChannels", $"Failed to add trigger for rule with name {trigger.Name} with error: {error}.");
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception ends the whole import, but entities added before it stay in place.
                LogException(ex);
            }
        }

        private static void SetMediaId(VcaApiChannelEntity newChannel)
        {
            // The definition is always looked up for RETYPE_VCA_API_CHANNEL, whatever the class of
            // newChannel.
            SolneDor.Base.DeviceDefinition definition = Definitions.GetDeviceDefinition(EntityType.RETYPE_VCA_API_CHANNEL);
            newChannel.MediaID = definition.DefaultMediaID;
        }

        private void GetCorrespondingVideoServer(PassiveChannel missingChannel, VcaApiChannelEntity newChannel)
        {
            // Links a passive channel to a camera. The first cached server whose HardwareHost
            // equals the endpoint address text is found, its tree is loaded, and the first child
            // that is a video device or subtype supplies CameraID and CameraName. Without a match
            // these fields stay unset.
            VideoServerEntity pureVideoEntity = null;

            if (missingChannel.CameraEndpoint != null)
            {
                foreach (VideoServerEntity video in _videoServerCache)
                {
                    string hardwareHost = missingChannel.CameraEndpoint.Address.ToString();
                    // string.Equals is ordinal and case-sensitive, so the host text must match
                    // exactly.
                    if (video.HardwareHost.Equals(hardwareHost))
                    {
                        pureVideoEntity = video;
                        break;
                    }
                }
            }
            else
            {
                Log.Info("CheckForNewChannels", "There is no camera endpoint set in the third party channel with name " + missingChannel.Name + " and external ID " + missingChannel.ThirdPartyId + ".");
            }

            if (pureVideoEntity != null)
            {
                MethodResult<HeavyweightEntity> info =
                    EntAgent.GetHeavyweightEntitiesAsTree(pureVideoEntity.ID);
                if (info.Result == Error.OK)
                {
                    HeavyweightEntity cameraEntity =
                        info.ReturnValue.Children.Find(item => EntAgent.IsEqualOrSubtypeOf(EntityType.RETYPE_VIDEODEVICE, item.Type));
                    if (cameraEntity != null)
                    {
                        //Makes sure that the VCA API channels in Management Client are in the correct category field
                        newChannel.CameraID = cameraEntity.ID;
                        newChannel.CameraName = cameraEntity.Name;
                    }
                }
                else
                {
                    Log.Error("CheckForNewChannels", $"Failed to get video server entity with ID {pureVideoEntity.ID} from server.");
                }
            }
            else
            {
                Log.Warn("CheckForNewChannels", "No video server found for external channel with name " + missingChannel.Name + " and external ID " + missingChannel.ThirdPartyId + ".");
            }
        }

        private bool CreateLprSpecificFeatures(LprVcaChannel newChannel)
        {
            //Action has to be created last because a stop event could be generated while we are still creating entities
            ActionEntity actionEntity = new ActionEntity(
                    EntAgent.NextId,
                    "Start",
                    EntityType.RETYPE_VCA_LPR_ACTION_TYPESTART,
                    (long)RetypeGroup.VCALPR);

            newChannel.AddChildEntity(actionEntity);
            var err = EntAgent.AddEntity(actionEntity, newChannel.ID, -1, newChannel.ID);
            if (err != Error.OK)
            {
                EntAgent.DeleteEntity(newChannel.ID);
                Log.Error("CreateLprSpecificFeatures", "Lane entity insert failed!" + err);
                return false;
            }

            return true;
        }

        private bool GetExstingApiChannels(List<VcaApiChannelEntity> existingChannels, EntityType typeOfChannel)
        {
            // Adds to the caller's list only entities of the given type whose REID is this
            // runtime's ID. It returns false only when the agent call fails; with no matches the
            // list stays empty and every plugin channel counts as missing.
            MethodResult<List<VcaApiChannelEntity>> resultChannelEntities =
                    EntAgent.GetHeavyweightEntitiesByType<VcaApiChannelEntity>(typeOfChannel);

            if (resultChannelEntities.Result == Error.OK)
            {
                foreach (VcaApiChannelEntity ch in resultChannelEntities.ReturnValue)
                {
                    if (ch.REID == _runtime.ID)
                    {
                        existingChannels.Add(ch);
                    }
                }
            }
            else
            {
                Log.Error("GetExstingApiChannels", "Failed to retrieve api channels from server with error: " + resultChannelEntities.Result);
                return false;
            }

            return true;
        }

        private void UpdateExternalIDs()
        {
            try
            {
                // Only RETYPE_VCA_API_CHANNEL entities are queried here. Each entity of this
                // runtime is matched to a plugin channel by ThirdPartyID, GetChannels is called
                // again for every entity, and entities without a match are skipped.
                MethodResult<List<VcaApiChannelEntity>> resultChannelEntities =
                    EntAgent.GetHeavyweightEntitiesByType<VcaApiChannelEntity>(EntityType.RETYPE_VCA_API_CHANNEL);

                if (resultChannelEntities.Result == Error.OK)
                {
                    foreach (VcaApiChannelEntity channel in resultChannelEntities.ReturnValue)
                    {
                        if (channel.REID == _runtime.ID)
                        {
                            Lanratra.Analytics.Contract.Interfaces.Channel externalChannel = PluginContainer.Plugin.GetChannels().FirstOrDefault(item => item.ThirdPartyId == channel.ThirdPartyID);

                            Log.Debug("UpdateExternalIDs", " Update External IDs, reading channel with ThirdPartyId: " + channel.ThirdPartyID);

                            if (externalChannel != null)
                            {
                                Log.Debug("UpdateExternalIDs", " Update External IDs, channel with ThirdPartyId: " + channel.ThirdPartyID + " found");
                                UpdateExternalChannelIDs(channel, externalChannel);
                            }
                        }
                    }
                }
                else
                {
                    Log.Error("UpdateExternalIDs", "Failed to api channels from server.");
                }
            }
            catch (Exception ex)
            {
                Log.Error("UpdateExternalIDs", ex.Message);
            }
        }

        private void UpdateExternalChannelIDs(VcaApiChannelEntity internalChannel, Lanratra.Analytics.Contract.Interfaces.Channel externalChannel)
        {
            // The plugin channel takes the internal entity ID first. Then each internal rule whose
            // ThirdPartyID matches a plugin rule hands over its UniqueID. For example, an internal
            // rule with ThirdPartyID "r1" and UniqueID 500 makes plugin rule "r1" carry 500.
            externalChannel.Id = internalChannel.ID;
            Log.Info("UpdateExternalChannelIDs", "Updated external channel with name " + externalChannel.Name + " with the ID of the internal channel with name " + internalChannel.Name + ".");
            foreach (VideoAnalysisRuleGeneric rule in internalChannel.Rules)
            {
                Lanratra.Analytics.Contract.DataClasses.Rule externalRule = externalChannel.GetRules().FirstOrDefault(item => item.ThirdPartyId == rule.ThirdPartyID);
                if (externalRule != null)
                {
                    externalChannel.SetLanratraRuleId(externalRule.ThirdPartyId, rule.UniqueID);
                }
            }
        }

        protected override bool UpdateRuntimeEntity(ref HeavyweightEntity myEntity)
        {
            // Copies the capability flags, then loads the plugin. It returns true only when the
            // entity's PluginPath differs from the loaded path and the plugin details were copied.
            // With entity path "a" and loaded path "b" the details are copied and true is
            // returned; with equal paths it returns false even after a successful load. The
            // entity's own PluginPath is not changed here.
            if (myEntity is RuntimeVcaApi rEntity)
            {
                rEntity.CanLPR = VaConfigVcaGeneric.CanLpr;
                rEntity.CanObjectTracking = VaConfigVcaGeneric.CanObjectTracking;
                if (LoadPlugin((RuntimeVcaApi)myEntity) != Error.OK)
                {
                    Log.Error("UpdateRuntimeEntity", "Unable to load plugin.");
                    return false;
                }

                if (!string.Equals(rEntity.PluginPath, PluginPath))
                {
                    var plugin = GetPlugin();
                    if (plugin != null)
                    {
                        try
                        {
                            rEntity.PluginManufacturer = plugin.PluginManufacturer;
                            rEntity.PluginType = plugin.PluginName;
                            rEntity.PluginVersion = plugin.PluginVersion;
                            return true;
                        }
                        catch (Exception e)
                        {
                            Log.Error("LoadPlugin", $"Store plugin information to entity: {e}");
                        }
                    }
                    else
                    {
                        Log.Warn("UpdateRuntimeEntity", "No plugin loaded");
                    }
                }
            }
            return false;
        }

        public override void Dispose()
        {
            // Assigning null removes every handler on both plugin members, not only this
            // runtime's. The plugin is then disposed if it implements IDisposable, while
            // PluginContainer itself stays set and base.Dispose is not called here.
            if (PluginContainer?.Plugin != null)
            {
                PluginContainer.Plugin.ErrorOccurred = null;
                PluginContainer.Plugin.DeviceChanged = null;
                (PluginContainer.Plugin as IDisposable)?.Dispose();
            }
        }
        #endregion Overrides
    }
}
