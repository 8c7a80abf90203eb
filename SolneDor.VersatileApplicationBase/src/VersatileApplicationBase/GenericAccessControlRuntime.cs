/*
 * Runs an access-control service module that loads plugins from a folder beside the entry
 * assembly, opens one channel per configured device through the selected plugin, and answers SRPC
 * requests for those devices. LoadPlugins merges the plugins found on disk into the module's
 * stored entity and settles which plugin is selected, caching its GUID in the SelectedPlugin
 * field. AddDevice later picks the plugin by that cached GUID, so LoadPlugins or EntityChanged
 * must have set it before any device can start. Starting a device, whether from an SRPC start
 * request or from a plugin switch in EntityChanged, goes through AddSpecificDevice and AddDevice.
 * They initialise the plugin, mirror its doors, areas and zones into child entities with
 * UpdateConfiguration, and keep the channel in ActiveChannels, the list that stop and trigger
 * requests also work on. A timer recounts the enabled devices every five minutes and corrects the
 * selected plugin's used-device count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using SolneDor.ACSPluginAPI;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.DataAccess;
using Timer = System.Timers.Timer;

namespace SolneDor.VersatileApplicationBase
{
    /// <summary>
    /// Builds on the module base class and reads and writes its ConfigID, ReType, DeviceType,
    /// MyState, StartingIDs, HandlingTrigger, IsShuttingDown, VaConfig and ID members; the
    /// installation is always looked up by MyInstallationGuid.
    /// </summary>
    public class GenericAccessControlRuntime : SolneDor.VersatileApplicationBase.VersatileApplicationBaseClass
    {

        /// <summary>
        /// One logger for the whole class, named after the declaring type.
        /// </summary>
        private static readonly Logger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Channels of the devices this module has started. AddDevice replaces an older channel
        /// with the same entity ID, and start and stop requests dispose and remove matching
        /// entries. Index loops over the list step back with i-- after RemoveAt, so the element
        /// that shifts into the freed slot is still checked.
        /// </summary>
        internal readonly List<GenericAccessControlChannel> ActiveChannels = new List<GenericAccessControlChannel>();

        /// <summary>
        /// Drives UsedDeviceConsistencyCheck once StartDeviceConsistencyCheck has set its interval
        /// and subscribed the handler.
        /// </summary>
        private readonly Timer TimerConsistency = new Timer();

        /// <summary>
        /// GUID of the plugin in use, copied from the stored module entity by LoadPlugins and
        /// EntityChanged; it is Guid.Empty until one of them sets it. AddDevice starts a device
        /// only if a loaded plugin's UUID equals this value.
        /// </summary>
        private Guid SelectedPlugin = Guid.Empty;
        /// <summary>
        /// The loader scans a folder and creates plugin instances; the converter turns a created
        /// instance into the object assigned to channel.Plugin.
        /// </summary>
        private readonly IACSPluginLoader PluginLoader;
        private readonly IACSPluginConverter PluginConverter;

        /// <summary>
        /// Sets the entity types this module works with; DeviceType is the type passed to
        /// RegisterService when a device starts.
        /// </summary>
        public GenericAccessControlRuntime(int configID, IConfigFactory configFactory, IACSPluginLoader pluginLoader, IACSPluginConverter pluginConverter) : base(configID, configFactory)
        {
            ConfigID = configID;
            ReType = EntityType.ACCESS_CONTROL_DEVICE;
            DeviceType = EntityType.GENERIC_ACCESS_CONTROL;
            PluginLoader = pluginLoader;
            PluginConverter = pluginConverter;
        }

        /// <summary>
        /// Runs one check straight away on the caller's thread, then repeats it on the timer.
        /// </summary>
        public void StartDeviceConsistencyCheck()
        {
            UsedDeviceConsistencyCheck(null, null);
            // 300000 ms is five minutes between checks.
            TimerConsistency.Interval = 300000;
            TimerConsistency.Elapsed += UsedDeviceConsistencyCheck;
            TimerConsistency.Start();
        }

        /// <summary>
        /// Counts the enabled device entities that belong to this module and writes that number
        /// into the selected plugin's NumUsedDevices when the stored value differs. Each failed
        /// lookup logs, restarts the timer and returns without changing anything.
        /// </summary>
        public void UsedDeviceConsistencyCheck(object sender, System.Timers.ElapsedEventArgs e)
        {
            Log.Info("UsedDeviceConsistencyCheck", "Check");
            try
            {
                // The timer is stopped while the check runs so a slow check cannot overlap the
                // next tick; every exit path below starts it again.
                TimerConsistency.Stop();

                // Returns the generic access-control devices of the whole installation; the loop
                // further down keeps only those whose REID is this module's ID.
                var resultHeavyweight =
                    InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent.GetHeavyweightEntitiesByType<HeavyweightEntity>(EntityType.GENERIC_ACCESS_CONTROL);
                if (resultHeavyweight.Result.Code != ErrorCode.OK)
                {
                    Log.Info("UsedDeviceConsistencyCheck", $"Failed to HeavyweightsbyID: Errorcode: {resultHeavyweight.Result}");
                    TimerConsistency.Start();
                    return;
                }
                if (resultHeavyweight.ReturnValue == null)
                {
                    Log.Info("UsedDeviceConsistencyCheck", $"Failed to HeavyweightsbyID. Return value null");
                    TimerConsistency.Start();
                    return;
                }
                var heavyweights = resultHeavyweight.ReturnValue;
                if (heavyweights == null)
                {
                    Log.Info("UsedDeviceConsistencyCheck", "Failed to cast Heavyweights.");
                    TimerConsistency.Start();
                    return;
                }

                int NumberOfActiveDMIDChannels = 0;

                // Get this modul entity
                var resultConfig =
                    InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent.GetHeavyweightEntityByID<RuntimeGenericAccessControl>(VaConfig.ServiceID);
                // The module's own entity is read by VaConfig.ServiceID, because the selected
                // plugin and its stored count live on it.
                if (resultConfig.Result != Error.OK)
                {
                    Log.Info("CheckDMIDPeriodically", $"Failed to get the Module Config. Error: {resultConfig.Result.Code}");
                    TimerConsistency.Start();
                    return;
                }

                var config = resultConfig.ReturnValue;
                if (config == null)
                {
                    Log.Info("CheckDMIDPeriodically", $"Failed to cast Module Config");
                    TimerConsistency.Start();
                    return;
                }

                // A device counts only if it is a GenericAccessControl, is enabled and its REID
                // equals ID. For example, three such devices of this module, one of them disabled,
                // give a count of 2.
                foreach (var heavyweight in heavyweights)
                {
                    if (heavyweight is GenericAccessControl device && heavyweight.Enabled && device.REID == ID)
                    {
                        NumberOfActiveDMIDChannels++;
                    }
                }

                // Returns the plugin entry that matches the module's selection; null ends the
                // check without saving.
                var usedPlugin = config.GetSelectedPlugin();
                if (usedPlugin == null)
                {
                    Log.Info("CheckDMIDPeriodically", $"No valid plugin selected");
                    TimerConsistency.Start();
                    return;
                }

                // If the stored count is 3 and 2 devices were counted, NumUsedDevices becomes 2
                // and the module entity is saved; equal values cause no write.
                if (usedPlugin.NumUsedDevices != NumberOfActiveDMIDChannels)
                {
                    Log.Info("CheckDMIDPeriodically", $"Save new correct wrong number of used devices. Device number now: {NumberOfActiveDMIDChannels}");
                    usedPlugin.NumUsedDevices = NumberOfActiveDMIDChannels;

                    // A failed save is only logged; the next tick finds the same mismatch and
                    // tries again.
                    if (InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent.SetEntity(config) != Error.OK)
                        Log.Info("CheckDMIDPeriodically", $"Set Entity failed");
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed so the timer below still restarts.
                Log.Info("UsedDeviceConsistencyCheck", $"Exception: {ex}");
            }
            TimerConsistency.Start();
        }

        /// <summary>
        /// Merges the plugins found in the plugin folder into the module entity's AvailablePlugins
        /// and makes sure the stored selection names one of them, then saves the entity. Returns
        /// false when no plugin is found, the module entity cannot be read or an exception occurs;
        /// a failed save still returns true.
        /// </summary>
        public bool LoadPlugins()
        {
            try
            {
                // The plugin folder sits beside the entry assembly; AddDevice builds the same
                // path.
                string PATH = Path.Combine(
                Path.GetDirectoryName(
                    Assembly.GetEntryAssembly().Location),
                "AccessControlPlugins");

                // Creating the folder on first run gives the loader an existing directory to scan.
                if (!Directory.Exists(PATH))
                {
                    Directory.CreateDirectory(PATH);
                }

                List<ACSPluginInfo> listPluginInfo = PluginLoader.LoadPlugins(PATH);

                // With no plugins the stored module entity is left untouched.
                if (listPluginInfo.Count == 0)
                {
                    Log.Info("LoadPlugins", "Can't find a plugin. Please check you plugin folder and install at least one plugin");
                    return false;
                }

                if (listPluginInfo.Count > 0)
                {
                    // The module entity is read by VaConfig.ServiceID, the same ID the consistency
                    // check uses.
                    var result = InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent.GetHeavyweightEntityByID<RuntimeGenericAccessControl>(VaConfig.ServiceID);
                    if (result.Result != Error.OK || result.ReturnValue == null)
                    {
                        Log.Info("LoadPlugins", "GetHeavyweight failed.");
                        return false;
                    }

                    RuntimeGenericAccessControl entity = result.ReturnValue;

                    // Entries are matched by parsed UUID. Guid.Parse throws on a malformed UUID,
                    // which the catch below turns into false without saving. Entries whose plugin
                    // is no longer in the folder are never removed from AvailablePlugins.
                    foreach (ACSPluginInfo item in listPluginInfo)
                    {
                        GenericAccessControlPluginInfo pluginInfo =
                            entity.AvailablePlugins.Find(e => e.PluginUUID == Guid.Parse(item.Plugin.PluginUUID));

                        // A plugin seen for the first time starts with NumUsedDevices at 0; the
                        // consistency check corrects that count later.
                        if (pluginInfo == null)
                        {
                            pluginInfo = new GenericAccessControlPluginInfo
                            {
                                PluginManufacture = item.Plugin.PluginManufacturer,
                                PluginName = item.Plugin.PluginName,
                                PluginUUID = Guid.Parse(item.Plugin.PluginUUID),
                                PluginVersion = item.Plugin.PluginVersion,
                                PluginPath = item.PluginPath,
                                NumUsedDevices = 0,
                                CanAuthenticate = item.Plugin.CanAuthenticate,
                                CanSetHostOrIP = item.Plugin.CanSetHostOrIP,
                                CanSetPort = item.Plugin.CanSetPort,
                                DefaultPassword = item.Plugin.DefaultPassword,
                                DefaultUser = item.Plugin.DefaultUsername,
                                DefaultPort = item.Plugin.DefaultPort
                            };
                            entity.AvailablePlugins.Add(pluginInfo);
                        }
                        else
                        {
                            // An existing entry keeps its UUID and NumUsedDevices; only the
                            // plugin's descriptive data, path and defaults are refreshed.
                            pluginInfo.PluginManufacture = item.Plugin.PluginManufacturer;
                            pluginInfo.PluginName = item.Plugin.PluginName;
                            pluginInfo.PluginVersion = item.Plugin.PluginVersion;
                            pluginInfo.PluginPath = item.PluginPath;
                            pluginInfo.CanAuthenticate = item.Plugin.CanAuthenticate;
                            pluginInfo.CanSetHostOrIP = item.Plugin.CanSetHostOrIP;
                            pluginInfo.CanSetPort = item.Plugin.CanSetPort;
                            pluginInfo.DefaultPassword = item.Plugin.DefaultPassword;
                            pluginInfo.DefaultUser = item.Plugin.DefaultUsername;
                            pluginInfo.DefaultPort = item.Plugin.DefaultPort;
                            // The supported model list is emptied here and this method never
                            // refills it.
                            pluginInfo.SupportedAccessControlModels.Clear();
                        }
                    }

                    // check if selected plugin matches a plugin in the list
                    if (entity.AvailablePlugins.Find(p => p.PluginUUID == entity.SelectedPlugin) == null)
                    {
                        // In this branch only the stored selection is reset; the cached
                        // SelectedPlugin field is left as it was.
                        if (entity.AvailablePlugins.Count == 0)
                        {
                            Log.Info("LoadPlugins", "No plugin selected an no installed plugins. Set Selected Plugin to null");
                            entity.SelectedPlugin = Guid.Empty;
                        }
                        else
                        {
                            Log.Info("LoadPlugins", "No plugin selected. Set selected to the first loaded plugin.");

                            // For example, a stored selection that matches no entry, with
                            // AvailablePlugins [A, B], makes A the selection both in the entity
                            // and in the cached field.
                            entity.SelectedPlugin = entity.AvailablePlugins[0].PluginUUID;
                            SelectedPlugin = entity.SelectedPlugin;
                        }
                    }
                    else
                    {
                        // A valid stored selection is only copied into the cached field.
                        SelectedPlugin = entity.SelectedPlugin;
                    }

                    // The entity is saved even when nothing changed; a failure is only logged.
                    if (InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent.SetEntity(entity) != Error.OK)
                        Log.Info("LoadPlugins", $"Set Entity failed");
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a bad plugin UUID, makes the load count as failed.
                Log.Info("LoadPlugins", $"Exception: {ex}");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Dispatches an incoming SRPC request by its concrete type. Ping, status and stop requests
        /// get a response object; start and trigger requests return null, as do start, stop and
        /// trigger requests while the module is shutting down.
        /// </summary>
        public override MethodResult<GObject> SrpcCallBack(GObject go, long sid)
        {
            // The request is rebuilt from the generic object; its concrete type selects the branch
            // below.
            SrpcRequestObject req = SrpcRequestObject.CreateFromGObject(go);
            SrpcResponseObject customResp = null;
            SrpcResult result;

            if (req is PingReq)
            {
                customResp = new PingRsp
                {
                    ID = VaConfig.ServiceID,
                    EntityType = EntityType.RUNTIME_GENERIC_ACCESS_CONTROL,
                    ServiceName = VaConfig.Name
                };
            }
            else if (req is GetStatusReq)
            {
                // The status is sent as the integer value of ReStatus.
                customResp = new GetStatusRsp { Status = (int)ReStatus };
            }
            else if (req is StartDeviceReq)
            {
                if (IsShuttingDown)
                {
                    return null;
                }

                // The entity ID is read from the request by the base class's GetEntityId.
                long entityID = GetEntityId(req);
                Log.Info("SrpcCallBack", "StartDeviceReq, starting " + entityID.FormatAsIDWithOriginalValue());
                // STARTING is set here, and AddSpecificDevice clears it only when the device was
                // added.
                MyState = MyState | ServerExtensionState.STARTING;
                bool alreadyRunning = false;

                // A start for an ID already listed in StartingIDs is ignored, so two overlapping
                // starts of one device do not build two channels.
                for (int i = 0; i < StartingIDs.Count; i++)
                    if (StartingIDs[i] == entityID)
                        alreadyRunning = true;

                if (!alreadyRunning)
                {
                    try
                    {
                        // The ID stays in StartingIDs until the channel is built; both the normal
                        // path and the catch remove it again.
                        StartingIDs.Add(entityID);

                        // looking for old channels and removing them
                        for (int i = 0; i < ActiveChannels.Count; i++)
                        {
                            // Any old channel for the same entity is disposed and removed first.
                            // If Dispose throws, the entry stays in the list and the loop goes on.
                            if (ActiveChannels[i].EntityID == entityID)
                            {
                                try
                                {
                                    ActiveChannels[i].Dispose();
                                    ActiveChannels.RemoveAt(i);
                                    i--;
                                }
                                catch (Exception e)
                                {
                                    Log.Error("SRPCCallback", "Error starting Channel:" + e.Message);
                                }
                            }
                        }

                        // AddSpecificDevice builds the new channel and registers the device.
                        AddSpecificDevice(req);

                        // Every occurrence of the ID is removed, so a later start request for it
                        // is accepted again.
                        for (int i = 0; i < StartingIDs.Count; i++)
                        {
                            if (StartingIDs[i] == entityID)
                            {
                                StartingIDs.RemoveAt(i);
                                i--;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // On failure the ID is still removed from StartingIDs, so the device can
                        // be started by a later request.
                        Log.Error("SRPCCallback", "Error starting Channel:" + e.Message);
                        for (int i = 0; i < StartingIDs.Count; i++)
                        {
                            if (StartingIDs[i] == entityID)
                            {
                                StartingIDs.RemoveAt(i);
                                i--;
                            }
                        }
                    }
                }

                // A start request gets no response object.
                return null;
            }

            //stop device
            else if (req is StopDeviceReq)
            {
                if (IsShuttingDown)
                {
                    return null;
                }

                // All channels with the requested entity ID are disposed and dropped; an unknown
                // ID matches nothing.
                for (int i = 0; i < ActiveChannels.Count; i++)
                {
                    if (((StopDeviceReq)req).EntityID == ActiveChannels[i].EntityID)
                    {
                        ActiveChannels[i].Dispose();
                        ActiveChannels.RemoveAt(i);
                        i--;
                    }
                }
                // The stop response carries this fixed code whether or not any channel matched.
                customResp = new StopDeviceRsp { ErrorCode = -20205 };
            }

            else if (req is TriggerActionReq)
            {
                if (IsShuttingDown)
                {
                    return null;
                }

                var trigger = req as TriggerActionReq;
                if (trigger.ServiceID <= 0)
                {
                    // A trigger without a service ID gets the calling service's sid.
                    trigger.ServiceID = sid;
                }

                // A trigger that arrives while another is being dispatched is dropped, not queued.
                // The flag is reset after every pass, also when a channel throws.
                if (!HandlingTrigger)
                {
                    HandlingTrigger = true;
                    try
                    {
                        // Each channel first goes through the module hook, called with its list
                        // index, and then gets the action ID through HandleTrigger.
                        for (int i = 0; i < ActiveChannels.Count; i++)
                        {
                            HandleDeviceSpecificTriggerInModule(i);
                            ActiveChannels[i].HandleTrigger(trigger.ActionID);
                        }
                    }
                    finally
                    {
                        HandlingTrigger = false;
                    }
                }
                return null;
            }

            // Only ping, status and stop requests reach here with a response; any other request
            // type leaves customResp null and is answered with CANT_CALL_FUNCTION.
            if (customResp == null)
            {
                result = new SrpcResult(ErrorCode.CANT_CALL_FUNCTION);
            }
            else
            {
                result = new SrpcResult(customResp.ToGObject());
            }

            // The SRPC result is repacked as the error and object of the method result.
            return new MethodResult<GObject>(result.Err, result.GObj);
        }

        /// <summary>
        /// Reacts to a change of the module entity. When its selected plugin differs from the
        /// cached one, every running device is torn down and started again with the new plugin.
        /// </summary>
        protected override void EntityChanged()
        {
            // The base class handles the change first; the plugin check follows.
            base.EntityChanged();
            Log.Info("EntityChanged", "Access Control RE Entity changed.");

            // Here the module entity is read by ID; a null result, an error or a null value each
            // end the method without touching the channels.
            var result = InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent.GetHeavyweightEntityByID<RuntimeGenericAccessControl>(ID);
            if (result == null)
            {
                Log.Info("EntityChanged", $"GetHeavyweightEntityByID returned null");
                return;
            }

            if (result.Result != Error.OK)
            {
                Log.Info("EntityChanged", $"GetHeavyweightEntityByID failed: {result.Result}");
                return;
            }

            if (result.ReturnValue == null)
            {
                Log.Info("EntityChanged", $"GetHeavyweightEntityByID failed. ReturnValue is null ");
                return;
            }
            // if the plugin changed we destroy all devices and reload everything
            if (SelectedPlugin != result.ReturnValue.SelectedPlugin)
            {
                // The IDs are collected before the channels are disposed, because the list is
                // cleared afterwards.
                var restartIDs = new List<long>();
                foreach (GenericAccessControlChannel channel in ActiveChannels)
                {
                    restartIDs.Add(channel.EntityID);
                    // Each channel gets an OPERATION_INTERRUPTED error before it is disposed.
                    channel.SendError(new Error(ErrorCode.OPERATION_INTERRUPTED));
                    channel.Dispose();
                }
                ActiveChannels.Clear();

                // The cached GUID must change before the restart loop, because AddDevice picks the
                // plugin by this field and would otherwise look up the old plugin again.
                SelectedPlugin = result.ReturnValue.SelectedPlugin;
                // This restarts the devices whose channels were just removed.
                foreach (long restartID in restartIDs)
                    AddSpecificDevice(restartID);
            }
        }

        /// <summary>
        /// Builds and stores the channel for one device entity. It rescans the plugin folder, finds
        /// the selected plugin, creates and configures a plugin instance, initialises it, mirrors
        /// its objects into entities and saves the device. Returns false when the entity, the
        /// plugin or the initialisation is missing or fails.
        /// </summary>
        internal bool AddDevice(long entityID)
        {
            // Same folder as LoadPlugins, but it is not created here; the folder is scanned again
            // on every call.
            string PATH = Path.Combine(
                Path.GetDirectoryName(
                    Assembly.GetEntryAssembly().Location),
                "AccessControlPlugins");
            List<ACSPluginInfo> listPluginInfo = PluginLoader.LoadPlugins(PATH);

            var installation = InstallationManager.GetInstance().GetInstallation(MyInstallationGuid);

            var entityAgent = installation.EntityAgent;
            var eventAgent = installation.EventAgent;
            // The device is read as a tree, so UpdateConfiguration can search the existing
            // children by external ID.
            var result = entityAgent.GetHeavyweightEntitiesAsTree(entityID);
            if (result.Result == Error.OK && result.ReturnValue != null)
            {
                // The channel is built before the plugin is checked; each return false below
                // leaves it unused.
                GenericAccessControlChannel channel = new GenericAccessControlChannel(entityAgent, eventAgent);
                // The plugin is chosen by comparing each parsed UUID with the cached
                // SelectedPlugin.
                ACSPluginInfo pluginInfo = listPluginInfo.Find(p => Guid.Parse(p.Plugin.PluginUUID) == SelectedPlugin);

                if (pluginInfo != null)
                {
                    if (!(result.ReturnValue is GenericAccessControl device))
                    {
                        return false;
                    }
                    // Each device gets its own plugin instance, converted into the object the
                    // channel works with.
                    var acsPlugin = PluginLoader.CreateNewInstance(pluginInfo);
                    var plugin = PluginConverter.Convert(acsPlugin);

                    // A newly created device has no stored credentials yet, so the plugin's
                    // default user, password and port are used together with the device's IP;
                    // otherwise the stored values are used.
                    if (device.NewlyCreated)
                    {
                        plugin.SetCredentials(plugin.DefaultUsername, plugin.DefaultPassword);
                        plugin.SetExternalServiceParameters(device.IP, plugin.DefaultPort);
                    }
                    else
                    {
                        plugin.SetCredentials(device.User, device.Password);
                        plugin.SetExternalServiceParameters(device.IP, device.Port);
                    }

                    // The plugin is attached and the channel subscribes to its events before Init
                    // is called.
                    channel.Plugin = plugin;
                    channel.RegisterEvents();

                    // Init so we can get the needed informations about the device
                    if (channel.Plugin.Init() == ACSError.Ok)
                    {
                        // On a successful Init, UpdateConfiguration creates or updates the child
                        // entities and returns the external-ID mapping the channel needs.
                        UpdateConfiguration(entityAgent, result.ReturnValue, channel.Plugin, out IAccessControlObjectsToEntityMapping mapping);

                        // Wait for all relevant services to be watched in the remote cache
                        ThreadUtils.SleepAfterCreateNewEntity();

                        // The device is read again after the update and the wait, and the channel
                        // keeps this copy rather than the tree read above.
                        var resultDevice = entityAgent.GetHeavyweightEntityByID<GenericAccessControl>(entityID);
                        if (resultDevice.Result == Error.OK && resultDevice.ReturnValue != null)
                        {
                            channel.GenericAccessControlEntity = resultDevice.ReturnValue;
                            channel.SetAccessControlObjectsToEntityMapping(mapping);
                            // The capability flags are copied from the plugin on every start.
                            channel.GenericAccessControlEntity.CanAuthenticate = channel.Plugin.CanAuthenticate;
                            channel.GenericAccessControlEntity.CanSetHostOrIP = channel.Plugin.CanSetHostOrIP;
                            channel.GenericAccessControlEntity.CanSetPort = channel.Plugin.CanSetPort;

                            // On the first start NewlyCreated is cleared and the plugin defaults
                            // are stored, so later starts take the stored-credentials branch.
                            if (channel.GenericAccessControlEntity.NewlyCreated)
                            {
                                channel.GenericAccessControlEntity.NewlyCreated = false;
                                channel.GenericAccessControlEntity.User = channel.Plugin.DefaultUsername;
                                channel.GenericAccessControlEntity.Password = channel.Plugin.DefaultPassword;
                                channel.GenericAccessControlEntity.Port = channel.Plugin.DefaultPort;
                            }

                            // A failed save is logged but the device is still started.
                            var error = entityAgent.SetEntity(channel.GenericAccessControlEntity);
                            if (error != Error.OK)
                            {
                                Log.Error("AddDevice", "Couldn't save the the entity: " + error);
                            }
                        }
                    }
                    else
                    {
                        // Even when Init fails, a new device gets the plugin defaults saved and
                        // NewlyCreated cleared, so the next attempt uses stored values.
                        if (device.NewlyCreated)
                        {
                            device.NewlyCreated = false;
                            device.User = plugin.DefaultUsername;
                            device.Password = plugin.DefaultPassword;
                            device.Port = plugin.DefaultPort;

                            var error = entityAgent.SetEntity(device);
                            if (error != Error.OK)
                            {
                                Log.Error("AddDevice", "Couldn't save the the entity: " + error);
                            }
                        }

                        // The channel drops its plugin events and is not stored.
                        channel.DeRegisterEvents();
                        Log.Error("AddDevice", "Couldn't initialized plugin to check configuration, device won't be started.");
                        return false;
                    }

                    // Installation and entity IDs are set only after a successful Init, before the
                    // door, area and zone events are registered.
                    channel.InstallationID = MyInstallationGuid;
                    channel.EntityID = entityID;

                    channel.RegisterDoorEvents();
                    channel.RegisterAreaEvents();
                    channel.RegisterZoneEvents();
                }
                else
                {
                    Log.Error("AddSpecificDevice", "Didn't find selected plugin in plugin folder. Don't start the device.");

                    return false;
                }

                // The device's own ID is routed to SrpcCallBack; UpdateConfiguration does the same
                // for the access points, areas and zones.
                Srpcd.RegisterServiceID(entityID, SrpcCallBack);

                // An older channel for the same entity has its plugin shut down and is removed, so
                // the list keeps only the new channel.
                GenericAccessControlChannel duplicate = ActiveChannels.Find(p => p.EntityID == channel.EntityID);
                if (duplicate != null)
                {
                    duplicate.Plugin.Shutdown();
                    ActiveChannels.Remove(duplicate);
                }

                ActiveChannels.Add(channel);
            }
            else
            {
                // A failed tree lookup means no channel is built.
                Log.Error("AddSpecificDevice", "Can't find the device entity of " + entityID);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Starts the device named by a request: it adds the channel, registers the device service
        /// at the module's IP and port and marks the module as running.
        /// </summary>
        protected override void AddSpecificDevice(SrpcRequestObject req)
        {
            if (Log.IsDebugEnabled())
            {
                if (req is StartDeviceReq ex)
                {
                    Log.Debug("AddSpecificDevice", "Start Service: " + ex.EntityID);
                }
            }

            // An ID of -1 is treated as no ID, and nothing is started.
            long entityID = GetEntityId(req);

            if (entityID != -1 && AddDevice(entityID))
            {
                // The service is registered under this module's DeviceType and VaConfig address.
                Error error = InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent.RegisterService(entityID, DeviceType, VaConfig.ModulIP, VaConfig.ModulPort);

                if (error != Error.OK)
                {
                    Log.Error("AddSpecificDevice", "Start Device: " + error);
                }
                else
                {
                    // The status is set to OK only after a successful registration.
                    InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent.SetStatus(entityID, (int)ERE_STATUS.OK);
                }

                // Whenever AddDevice succeeded, RUNNING is set and STARTING cleared, even if
                // registration failed; when AddDevice fails both flags stay as they were.
                MyState |= ServerExtensionState.RUNNING;
                MyState &= ~ServerExtensionState.STARTING;
            }
        }

        /// <summary>
        /// Same start sequence for a bare entity ID, used by EntityChanged to restart devices;
        /// there is no -1 check here.
        /// </summary>
        internal void AddSpecificDevice(long entityID)
        {
            if (Log.IsDebugEnabled())
            {
                Log.Debug("AddSpecificDevice", "Start Service: " + entityID);
            }

            if (AddDevice(entityID))
            {
                Error error = InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent.RegisterService(entityID, DeviceType, VaConfig.ModulIP, VaConfig.ModulPort);

                if (error != Error.OK)
                {
                    Log.Error("AddSpecificDevice", "Start Device: " + error);
                }
                else
                {
                    InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent.SetStatus(entityID, (int)ERE_STATUS.OK);
                }

                MyState |= ServerExtensionState.RUNNING;
                MyState &= ~ServerExtensionState.STARTING;
            }
        }

        /// <summary>
        /// Mirrors the plugin's doors, areas and zones into child entities of the device, creating
        /// missing ones and renaming and enabling existing ones found by external ID. It registers
        /// each as an SRPC service and fills the mapping from external IDs to entities.
        /// </summary>
        internal void UpdateConfiguration(IEntityAgent entityAgent, HeavyweightEntity genericAccessControlDevice, ACSPluginVersion02 plugin, out IAccessControlObjectsToEntityMapping mapping)
        {
            // The mapping is always a new cache; when the entity is not a GenericAccessControl it
            // comes back empty.
            mapping = new AccessControlObjectsToEntityMappingCache();

            if (!(genericAccessControlDevice is GenericAccessControl device))
            {
                return;
            }

            // Create or update AccessPoints
            foreach (var accessPoint in plugin.Doors)
            {
                // An access point matches a child of the device tree with the same ExternalID.
                var accessPointEntity = device.Children.Find(child => (child is GenericAccessPoint d && d.ExternalID == accessPoint.Value.ID));

                // An existing access point only gets its current name and is enabled again.
                if (accessPointEntity is GenericAccessPoint accessPointHeavyWeightEntity)
                {
                    accessPointHeavyWeightEntity.Name = accessPoint.Value.Name;
                    accessPointHeavyWeightEntity.Enabled = true;
                }
                else
                {
                    // A missing access point gets the next free ID from the entity agent.
                    accessPointHeavyWeightEntity = new GenericAccessPoint
                    {
                        ID = entityAgent.NextId,
                        InstallationID = MyInstallationGuid,
                        ExternalID = accessPoint.Value.ID,
                        Name = accessPoint.Value.Name,
                        Enabled = true,
                        MediaID = 10057
                    };

                    // The new access point is added under the device ID, with the device's own
                    // logical parent passed as the last argument.
                    entityAgent.AddEntity(accessPointHeavyWeightEntity, device.ID, -1, entityAgent.GetLightweightEntity(device.ID).LogicalParentID);
                }

                // Every access point is registered with SrpcCallBack and as a service with status
                // OK on each pass, then added to the mapping by external ID.
                Srpcd.RegisterServiceID(accessPointHeavyWeightEntity.ID, SrpcCallBack);
                entityAgent.RegisterService(accessPointHeavyWeightEntity.ID, accessPointHeavyWeightEntity.Type, VaConfig.ModulIP, VaConfig.ModulPort);
                entityAgent.SetStatus(accessPointHeavyWeightEntity.ID, (int)ERE_STATUS.OK);
                ((AccessControlObjectsToEntityMappingCache)mapping).AddAccessPoint(accessPointHeavyWeightEntity.ExternalID, entityAgent.GetLightweightEntity(accessPointHeavyWeightEntity.ID));

                foreach (var control in accessPoint.Value.DoorControls)
                {
                    // A fresh action entity is built for each control but saved only if the access
                    // point has no child of the same type yet.
                    var accessPointHeavyweightEntity = new ActionEntity { InstallationID = MyInstallationGuid };

                    switch (control)
                    {
                        case ACSDoorControl.Access:
                            accessPointHeavyweightEntity.Type = EntityType.CONTROL_ACCESS_POINT;
                            accessPointHeavyweightEntity.Name = "Access Access Point";
                            break;
                        case ACSDoorControl.Lock:
                            accessPointHeavyweightEntity.Type = EntityType.CONTROL_LOCK_ACCESS_POINT;
                            accessPointHeavyweightEntity.Name = "Lock Access Point";
                            break;
                        case ACSDoorControl.Unlock:
                            accessPointHeavyweightEntity.Type = EntityType.CONTROL_UNLOCK_ACCESS_POINT;
                            accessPointHeavyweightEntity.Name = "Unlock Access Point";
                            break;
                        case ACSDoorControl.Block:
                            accessPointHeavyweightEntity.Type = EntityType.CONTROL_BLOCK_ACCESS_POINT;
                            accessPointHeavyweightEntity.Name = "Block Access Point";
                            break;
                        case ACSDoorControl.LockDown:
                            accessPointHeavyweightEntity.Type = EntityType.CONTROL_LOCK_DOWN_ACCESS_POINT;
                            accessPointHeavyweightEntity.Name = "Lock Down Access Point";
                            break;
                        case ACSDoorControl.LockDownRelease:
                            accessPointHeavyweightEntity.Type = EntityType.CONTROL_LOCK_DOWN_RELEASE_ACCESS_POINT;
                            accessPointHeavyweightEntity.Name = "Lock Down Release Access Point";
                            break;
                        case ACSDoorControl.LockOpen:
                            accessPointHeavyweightEntity.Type = EntityType.CONTROL_LOCK_OPEN_ACCESS_POINT;
                            accessPointHeavyweightEntity.Name = "Lock Open Access Point";
                            break;
                        case ACSDoorControl.LockOpenRelease:
                            accessPointHeavyweightEntity.Type = EntityType.CONTROL_LOCK_OPEN_RELEASE_ACCESS_POINT;
                            accessPointHeavyweightEntity.Name = "Lock Open Release Access Point";
                            break;
                        case ACSDoorControl.Release:
                            accessPointHeavyweightEntity.Type = EntityType.CONTROL_RELEASE_ACCESS_POINT;
                            accessPointHeavyweightEntity.Name = "Release Access Point";
                            break;
                    }

                    // For example, controls Access and Lock on a door that already has a
                    // CONTROL_ACCESS_POINT child create only the lock action.
                    bool found = false;
                    foreach (var child in accessPointHeavyWeightEntity.Children)
                    {
                        if (child.Type == accessPointHeavyweightEntity.Type)
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        // The new child is added to the in-memory children list as well, so a
                        // second control of the same type on this door is not added twice.
                        accessPointHeavyweightEntity.ID = entityAgent.NextId;
                        accessPointHeavyWeightEntity.Children.Add(accessPointHeavyweightEntity);
                        entityAgent.AddEntity(accessPointHeavyweightEntity, accessPointHeavyWeightEntity.ID, -1, accessPointHeavyWeightEntity.ID);
                    }
                }

                // Door events follow the same pattern as the controls: one trigger entity per
                // event type that is still missing.
                foreach (var accessPointEvent in accessPoint.Value.DoorEvents)
                {
                    var accessPointEventHeavyweightEntity = new TriggerEntity { InstallationID = MyInstallationGuid };

                    switch (accessPointEvent)
                    {
                        case ACSDoorEvent.Sabotaged:
                            accessPointEventHeavyweightEntity.Type = EntityType.EVENT_ACCESS_POINT_SABOTAGED;
                            accessPointEventHeavyweightEntity.Name = "Access Point Sabotaged";
                            break;
                        case ACSDoorEvent.StateChanged:
                            accessPointEventHeavyweightEntity.Type = EntityType.EVENT_ACCESS_POINT_STATE_CHANGED;
                            accessPointEventHeavyweightEntity.Name = "Access Point State Changed";
                            break;
                        case ACSDoorEvent.AccessGranted:
                            accessPointEventHeavyweightEntity.Type = EntityType.EVENT_ACCESS_POINT_ACCESS_GRANTED;
                            accessPointEventHeavyweightEntity.Name = "Access Point Access Granted";
                            break;
                        case ACSDoorEvent.AccessTaken:
                            accessPointEventHeavyweightEntity.Type = EntityType.EVENT_ACCESS_POINT_ACCESS_TAKEN;
                            accessPointEventHeavyweightEntity.Name = "Access Point Access Taken";
                            break;
                        case ACSDoorEvent.AccessNotTaken:
                            accessPointEventHeavyweightEntity.Type = EntityType.EVENT_ACCESS_POINT_ACCESS_NOT_TAKEN;
                            accessPointEventHeavyweightEntity.Name = "Access Point Access Not Taken";
                            break;
                        case ACSDoorEvent.AccessDenied:
                            accessPointEventHeavyweightEntity.Type = EntityType.EVENT_ACCESS_POINT_ACCESS_DENIED;
                            accessPointEventHeavyweightEntity.Name = "Access Point Access Denied";
                            break;
                    }

                    bool found = false;
                    foreach (var child in accessPointHeavyWeightEntity.Children)
                    {
                        if (child.Type == accessPointEventHeavyweightEntity.Type)
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        accessPointEventHeavyweightEntity.ID = entityAgent.NextId;
                        accessPointHeavyWeightEntity.Children.Add(accessPointEventHeavyweightEntity);
                        entityAgent.AddEntity(accessPointEventHeavyweightEntity, accessPointHeavyWeightEntity.ID, -1, accessPointHeavyWeightEntity.ID);
                    }
                }
            }

            // Collects the areas handled in this pass, so each zone can find its parent area by
            // external ID.
            List<GenericAccessControlArea> areaEntities = new List<GenericAccessControlArea>();

            // Create or update Areas
            if (plugin.Areas != null)
            {
                foreach (var area in plugin.Areas)
                {
                    GenericAccessControlArea areaEntity = null;
                    bool found = false;
                    // Area entities are looked up by ExternalID among the device's existing
                    // children.
                    foreach (var child in genericAccessControlDevice.Children)
                    {
                        areaEntity = child as GenericAccessControlArea;
                        if (areaEntity != null && areaEntity.ExternalID == area.Value.ID)
                        {
                            areaEntity.Name = area.Value.Name;
                            areaEntity.Enabled = true;
                            found = true;
                            break;
                        }
                    }

                    // A missing area is created with the next free ID and added under the device.
                    if (!found)
                    {
                        areaEntity = new GenericAccessControlArea
                        {
                            ID = entityAgent.NextId,
                            InstallationID = MyInstallationGuid,
                            ExternalID = area.Value.ID,
                            Name = area.Value.Name,
                            Enabled = true,
                            MediaID = 10064
                        };

                        entityAgent.AddEntity(areaEntity, device.ID, -1, entityAgent.GetLightweightEntity(device.ID).LogicalParentID);
                    }

                    // Areas are registered as services with status OK but are not put into the
                    // mapping.
                    areaEntities.Add(areaEntity);
                    Srpcd.RegisterServiceID(areaEntity.ID, SrpcCallBack);
                    entityAgent.RegisterService(areaEntity.ID, areaEntity.Type, VaConfig.ModulIP, VaConfig.ModulPort);
                    entityAgent.SetStatus(areaEntity.ID, (int)ERE_STATUS.OK);
                }
            }

            // Create or update Zones
            if (plugin.Zones != null)
            {
                foreach (var zone in plugin.Zones)
                {
                    // A zone whose AreaID matches no area from this pass is skipped completely: it
                    // is neither created nor registered.
                    var areaEntity = areaEntities.Find(e => e.ExternalID == zone.Value.AreaID);
                    if (areaEntity != null)
                    {
                        GenericAccessControlZone zoneEntity = null;
                        bool found = false;
                        // Existing zones are looked up among the children of their parent area.
                        foreach (var child in areaEntity.Children)
                        {
                            zoneEntity = child as GenericAccessControlZone;
                            if (zoneEntity != null && zoneEntity.ExternalID == zone.Value.ID)
                            {
                                zoneEntity.Name = zone.Value.Name;
                                zoneEntity.Enabled = true;
                                found = true;
                                break;
                            }
                        }

                        if (!found)
                        {
                            zoneEntity = new GenericAccessControlZone
                            {
                                ID = entityAgent.NextId,
                                InstallationID = MyInstallationGuid,
                                ExternalID = zone.Value.ID,
                                Name = zone.Value.Name,
                                Enabled = true,
                                MediaID = 10065
                            };

                            // New zones are added under their area, with the area ID also passed
                            // as the last argument.
                            entityAgent.AddEntity(zoneEntity, areaEntity.ID, -1, areaEntity.ID);
                        }

                        // Each zone state the plugin reports gets one trigger child unless
                        // ShouldCreateZoneTrigger rejects it.
                        foreach (var zoneState in zone.Value.ZoneStates)
                        {
                            var triggerType = EntityTypeHelper.GetTriggerTypeForZoneState(zoneState);
                            if (ShouldCreateZoneTrigger(zoneEntity, triggerType))
                            {
                                var zoneTrigger = new TriggerEntity
                                {
                                    InstallationID = MyInstallationGuid,
                                    ID = entityAgent.NextId,
                                    Type = triggerType,
                                    Name = zoneState.ToString()
                                };

                                zoneEntity.Children.Add(zoneTrigger);
                                entityAgent.AddEntity(zoneTrigger, zoneEntity.ID, -1, zoneEntity.ID);
                            }
                        }

                        // The zone is routed to SrpcCallBack and registered as a service on each
                        // pass.
                        Srpcd.RegisterServiceID(zoneEntity.ID, SrpcCallBack);
                        entityAgent.RegisterService(zoneEntity.ID, zoneEntity.Type, VaConfig.ModulIP, VaConfig.ModulPort);

                        // If the plugin cannot report the zone state, the zone is given the Open
                        // state.
                        if (plugin.GetZoneState(zone.Value.ID, out ACSZoneState status) != ACSError.Ok)
                        {
                            status = ACSZoneState.Open;
                        }

                        // Zones store the integer value of their plugin zone state as status,
                        // unlike access points and areas, which get ERE_STATUS.OK.
                        entityAgent.SetStatus(zoneEntity.ID, (int)status);
                        ((AccessControlObjectsToEntityMappingCache)mapping).AddZone(zoneEntity.ExternalID, entityAgent.GetLightweightEntity(zoneEntity.ID));
                    }
                }
            }
        }

        /// <summary>
        /// True only for a known trigger type that the zone has no child of yet. For example, a
        /// zone with an existing trigger of type T returns false for T, and UNKNOWN is always
        /// rejected.
        /// </summary>
        private bool ShouldCreateZoneTrigger(HeavyweightEntity zoneEntity, EntityType triggerType)
        {
            return triggerType != EntityType.UNKNOWN
                     && !zoneEntity.Children.Exists(child => child.Type == triggerType);
        }
    }
}
