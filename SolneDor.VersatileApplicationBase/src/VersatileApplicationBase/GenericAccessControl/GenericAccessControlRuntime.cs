/*
 * Runs generic access control devices whose hardware is driven by plugins loaded from a folder
 * beside the entry assembly. Start loads the plugins and merges their details into the runtime's
 * main entity, which also holds the selected plugin. It then starts a five-minute check that
 * recounts the enabled devices owned by this runtime and stores that count on the selected plugin.
 * Each device added by entity ID gets a new instance of the selected plugin, and each of its doors
 * is mirrored as an access point entity with control and trigger children. When the stored
 * selection changes, all running devices are torn down and re-added. The _selectedPlugin field
 * links LoadPlugins, EntityChanged and AddDevice.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Timers;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.DataAccess.Srpc.Requests;
using SolneDor.ACSPluginAPI;

namespace SolneDor.VersatileApplicationBase.GenericAccessControl
{
    using GenericAccessControl = SolneDor.BusinessLogic.HeavyweightEntities.GenericAccessControl;

    /// <summary>
    /// Devices, ID, InstallationId, VaConfig, IsShuttingDown, SrpcCallBack and the overridden hooks
    /// are not declared here, so they come from the Runtime base class.
    /// </summary>
    public class GenericAccessControlRuntime : Runtime
    {
        /// <summary>
        /// Injected loader. LoadPlugins and AddDevice use it to scan the plugin folder, and
        /// AddDevice also uses it to create a plugin instance for each device.
        /// </summary>
        private readonly IACSPluginLoader _pluginLoader;

        /// <summary>
        /// Entity type that identifies this runtime to the base class.
        /// </summary>
        protected override EntityType ReType
        {
            get { return EntityType.GenericAccessControlRuntime; }
        }

        /// <summary>
        /// The base class takes the configuration and repositories. The loader is only stored here
        /// and is first used in Start.
        /// </summary>
        public GenericAccessControlRuntime(int configID, IConfigFactory configFactory, IInstallationRepository installationRepository, IACSPluginLoader pluginLoader)
            : base(configID, configFactory, installationRepository)
        {
            _pluginLoader = pluginLoader;
        }

        /// <summary>
        /// Same entity type that the consistency check and LoadPlugins fetch as the main entity
        /// through VaConfig.ServiceID.
        /// </summary>
        protected override HeavyweightEntity CreateEntity()
        {
            return new RuntimeGenericAccessControl();
        }

        /// <summary>
        /// Requests are dropped while shutting down. Otherwise the base class handles the request
        /// first, and then every device gets the action ID.
        /// </summary>
        protected override void OnTriggerActionRequest(long sid, TriggerActionReq triggerActionReq)
        {
            if (!IsShuttingDown)
            {
                base.OnTriggerActionRequest(sid, triggerActionReq);

                // The cast needs every entry in Devices to be a GenericAccessControlDevice; any
                // other entry throws InvalidCastException.
                Devices.ForEach(d => ((GenericAccessControlDevice)d).HandleTrigger(triggerActionReq.ActionID));
            }
        }

        /// <summary>
        /// The consistency timer. The handler stops it on entry and starts it again on every exit
        /// path, so a slow check is not re-entered by the next Elapsed event.
        /// </summary>
        private readonly Timer _timerConsistency = new Timer();
        /// <summary>
        /// Stays at its initial value until LoadPlugins or EntityChanged sets it. AddDevice uses it
        /// to choose which loaded plugin to instantiate, and EntityChanged compares it against the
        /// stored selection.
        /// </summary>
        private Guid _selectedPlugin = Guid.Empty;
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(GenericAccessControlRuntime));

        /// <summary>
        /// Plugins are merged into the main entity before the first consistency check runs, so the
        /// selected plugin the check writes to is already set.
        /// </summary>
        public override void Start()
        {
            base.Start();
            LoadPlugins();
            StartDeviceConsistencyCheck();
        }

        private void StartDeviceConsistencyCheck()
        {
            // The first check runs at once, on the calling thread, with null sender and args; the
            // handler does not read either.
            UsedDeviceConsistencyCheck(null, null);

            // 300000 ms is five minutes. Calling Start after the handler's Stop restarts the full
            // interval, so the gap is measured from the end of the last check.
            _timerConsistency.Interval = 300000;
            // The handler is attached here, and Start is the only caller in this class.
            _timerConsistency.Elapsed += UsedDeviceConsistencyCheck;
            _timerConsistency.Start();
        }

        /// <summary>
        /// Counts the GenericAccessControl entities that are enabled and whose REID equals this
        /// runtime's ID, and writes that count to the selected plugin's NumUsedDevices when it
        /// differs. For example, with three device entities, two enabled and owned by this runtime,
        /// and a stored value of 3, the value becomes 2 and the main entity is saved. Each failed
        /// lookup logs a message, restarts the timer and returns.
        /// </summary>
        private void UsedDeviceConsistencyCheck(object sender, ElapsedEventArgs e)
        {
            Log.Info("UsedDeviceConsistencyCheck", "Check");
            try
            {
                // Stopped first so the timer cannot fire again while entities are fetched and
                // saved.
                _timerConsistency.Stop();
                MethodResult<List<HeavyweightEntity>> heavyweightsResult =
                    InstallationManager.GetInstance().GetInstallation(InstallationId).EntityAgent
                        .GetHeavyweightEntitiesByType<HeavyweightEntity>(EntityType.GenericAccessControlDevice);
                // This result is checked through its Code, while the main-entity result below is
                // compared to Error.OK directly.
                if (heavyweightsResult.Result.Code != ErrorCode.OK)
                {
                    Log.Info("UsedDeviceConsistencyCheck", "Failed to HeavyweightsbyID: Errorcode: " + heavyweightsResult.Result);
                    _timerConsistency.Start();
                    return;
                }

                if (heavyweightsResult.ReturnValue == null)
                {
                    Log.Info("UsedDeviceConsistencyCheck", "Failed to HeavyweightsbyID. Return value null");
                    _timerConsistency.Start();
                    return;
                }
                List<HeavyweightEntity> heavyweightEntities = heavyweightsResult.ReturnValue;
                if (heavyweightEntities == null)
                {
                    Log.Info("UsedDeviceConsistencyCheck", "Failed to cast Heavyweights.");
                    _timerConsistency.Start();
                    return;
                }

                int counter = 0;
                
                // The main entity is looked up by the service ID from configuration, not by this
                // runtime's ID as EntityChanged does.
                var mainEntityResult = InstallationManager.GetInstance().GetInstallation(InstallationId).EntityAgent.GetHeavyweightEntityByID<RuntimeGenericAccessControl>(VaConfig.ServiceID, null);

                if (mainEntityResult.Result != Error.OK)
                {
                    Log.Info("UsedDeviceConsistencyCheck", "Failed to get the Module Config. Error: " + mainEntityResult.Result.Code);
                    _timerConsistency.Start();
                    return;
                }

                RuntimeGenericAccessControl mainEntity = mainEntityResult.ReturnValue;
                
                if (mainEntity == null)
                {
                    Log.Info("UsedDeviceConsistencyCheck", "Failed to cast Module Config");
                    _timerConsistency.Start();
                    return;
                }


                // Every device entity of the installation is visited. The condition below keeps
                // only those belonging to this runtime.
                foreach (var heavyweight in heavyweightEntities)
                {
                    var accessControl = heavyweight as GenericAccessControl;
                    // The 'as' cast skips entities that are not GenericAccessControl. Disabled
                    // devices and devices whose REID points at another runtime are not counted.
                    if (accessControl != null && heavyweight.Enabled && accessControl.REID == ID)
                    {
                        counter++;
                    }
                }
                // A null result means no usable selection exists, as the log message reports.
                // Nothing is counted against the plugins in that case.
                var selectedPlugin = mainEntity.GetSelectedPlugin();
                if (selectedPlugin == null)
                {
                    Log.Info("UsedDeviceConsistencyCheck", "No valid plugin selected");
                    _timerConsistency.Start();
                    return;
                }

                // The entity is saved only on a mismatch, so an unchanged count causes no
                // SetEntity call.
                if (selectedPlugin.NumUsedDevices != counter)
                {
                    Log.Info("UsedDeviceConsistencyCheck", "Save new correct wrong number of used devices. Device number now: " + counter);
                    selectedPlugin.NumUsedDevices = counter;
                    if (InstallationManager.GetInstance().GetInstallation(InstallationId).EntityAgent
                            .SetEntity(mainEntity) != Error.OK)
                    {
                        // A failed save is only logged. The timer still restarts below.
                        Log.Info("UsedDeviceConsistencyCheck", "Set Entity failed");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged at Info level. Control then falls through to restart the
                // timer.
                Log.Info("UsedDeviceConsistencyCheck", "Exception: " + ex);
            }

            // Reached after a completed check or a caught exception, so the periodic check keeps
            // running after errors.
            _timerConsistency.Start();
        }

        /// <summary>
        /// Builds the AccessControlPlugins subfolder of the entry assembly's directory. It returns
        /// an empty string when there is no entry assembly or no directory can be derived, and both
        /// callers treat that as a failure.
        /// </summary>
        private string GetPluginDirectory()
        {
            string path = Path.GetDirectoryName(Assembly.GetEntryAssembly()?.Location);
            if (string.IsNullOrWhiteSpace(path))
            {
                return string.Empty;
            }
            return Path.Combine(path, "AccessControlPlugins");
        }

        /// <summary>
        /// Merges the plugins found on disk into the main entity's AvailablePlugins by UUID. Known
        /// entries get their metadata refreshed but keep their UUID and NumUsedDevices. Unknown
        /// ones are appended with a count of 0. Entries whose plugin is no longer on disk are left
        /// in the list. Afterwards it settles the selection, sets _selectedPlugin and saves the
        /// entity.
        /// </summary>
        private void LoadPlugins()
        {
            try
            {
                // An empty directory result stops loading and logs at Error level. The main entity
                // is not touched.
                string pluginDirectory = GetPluginDirectory();
                if (string.IsNullOrWhiteSpace(pluginDirectory))
                {
                    Log.Error("LoadPlugins", "Can't determine plugin directory.");
                    return;
                }

                // A missing folder is created. The loader then finds nothing in it, and the method
                // returns at the empty-list check.
                if (!Directory.Exists(pluginDirectory))
                {
                    Directory.CreateDirectory(pluginDirectory);
                }

                List<ACSPluginInfo> plugins = _pluginLoader.LoadPlugins(pluginDirectory);
                // With no plugins, the main entity and _selectedPlugin stay unchanged, so
                // AddDevice will find no matching plugin.
                if (plugins.Count == 0)
                {
                    Log.Info("LoadPlugins", "Can't find a plugin. Please check you plugin folder and install at least one plugin");
                    return;
                }

                if (plugins.Count > 0)
                {
                    var mainEntityResult = InstallationManager.GetInstance().GetInstallation(InstallationId).EntityAgent
                        .GetHeavyweightEntityByID<RuntimeGenericAccessControl>(VaConfig.ServiceID, null);
                    if (mainEntityResult.Result != Error.OK || (mainEntityResult.ReturnValue) == null)
                    {
                        Log.Info("LoadPlugins", "GetHeavyweight failed.");
                        return;
                    }

                    var mainEntity = mainEntityResult.ReturnValue;
                    foreach (var plugin in plugins)
                    {
                        // Guid.Parse throws on a malformed UUID string. The outer catch then ends
                        // the whole load before the entity is saved.
                        var foundPlugin = mainEntity.AvailablePlugins.Find(e => e.PluginUUID == Guid.Parse(plugin.Plugin.PluginUUID));
                        if (foundPlugin == null)
                        {
                            // NumUsedDevices starts at 0. The next consistency check replaces it
                            // with the real count if it is the selected plugin.
                            foundPlugin = new GenericAccessControlPluginInfo
                            {
                                PluginManufacture = plugin.Plugin.PluginManufacturer,
                                PluginName = plugin.Plugin.PluginName,
                                PluginUUID = Guid.Parse(plugin.Plugin.PluginUUID),
                                PluginVersion = plugin.Plugin.PluginVersion,
                                PluginPath = plugin.PluginPath,
                                NumUsedDevices = 0,
                                CanAuthenticate = plugin.Plugin.CanAuthenticate,
                                CanSetHostOrIP = plugin.Plugin.CanSetHostOrIP,
                                CanSetPort = plugin.Plugin.CanSetPort,
                                DefaultPassword = plugin.Plugin.DefaultPassword,
                                DefaultUser = plugin.Plugin.DefaultUsername,
                                DefaultPort =  plugin.Plugin.DefaultPort
                            };
                            mainEntity.AvailablePlugins.Add(foundPlugin);
                        }
                        else
                        {
                            // UUID and NumUsedDevices are kept, so an existing selection and count
                            // stay valid across restarts.
                            foundPlugin.PluginManufacture = plugin.Plugin.PluginManufacturer;
                            foundPlugin.PluginName = plugin.Plugin.PluginName;
                            foundPlugin.PluginVersion = plugin.Plugin.PluginVersion;
                            foundPlugin.PluginPath = plugin.PluginPath;
                            foundPlugin.CanAuthenticate = plugin.Plugin.CanAuthenticate;
                            foundPlugin.CanSetHostOrIP = plugin.Plugin.CanSetHostOrIP;
                            foundPlugin.CanSetPort = plugin.Plugin.CanSetPort;
                            foundPlugin.DefaultPassword = plugin.Plugin.DefaultPassword;
                            foundPlugin.DefaultUser = plugin.Plugin.DefaultUsername;
                            foundPlugin.DefaultPort =  plugin.Plugin.DefaultPort;
                            foundPlugin.SupportedAccessControlModels.Clear();
                        }
                    }

                    // If the stored selection is not among the available plugins, the first entry
                    // becomes the selection. _selectedPlugin follows the resulting selection.
                    if (mainEntity.AvailablePlugins.Find(p => p.PluginUUID == mainEntity.SelectedPlugin) == null)
                    {
                        if (mainEntity.AvailablePlugins.Count == 0)
                        {
                            Log.Info("LoadPlugins", "No plugin selected an no installed plugins. Set Selected Plugin to null");
                            mainEntity.SelectedPlugin = Guid.Empty;
                        }
                        else
                        {
                            Log.Info("LoadPlugins", "No plugin selected. Set selected to the first loaded plugin.");
                            // For example, on a first start with no stored selection, where
                            // plugins A and B are loaded in that order, A becomes the selection.
                            // Existing entries come first in the list, followed by new ones in the
                            // loader's order.
                            mainEntity.SelectedPlugin = mainEntity.AvailablePlugins[0].PluginUUID;
                            _selectedPlugin = mainEntity.SelectedPlugin;
                        }
                    }
                    else
                    {
                        // Keeps the in-memory selection in step with the stored one. EntityChanged
                        // uses it to detect a later change.
                        _selectedPlugin = mainEntity.SelectedPlugin;
                    }

                    // The entity is saved even when nothing changed. A failed save is only logged,
                    // while _selectedPlugin has already been updated in memory.
                    if (InstallationManager.GetInstance().GetInstallation(InstallationId).EntityAgent
                            .SetEntity(mainEntity) != Error.OK)
                    {
                        Log.Info("LoadPlugins", "Set Entity failed");
                    }
                }

            }
            catch (Exception e)
            {
                Log.Info("LoadPlugins", "Exception: " + e);
            }
        }

        /// <summary>
        /// Re-reads this runtime's own entity by ID. When its SelectedPlugin differs from
        /// _selectedPlugin, every running device receives OBJECTNOTINSERVICE, is disposed and is
        /// then re-added with the new plugin. Other entity changes restart nothing.
        /// </summary>
        protected override void EntityChanged()
        {
            base.EntityChanged();

            Log.Info("EntityChanged", "Access Control RE Entity changed.");
            MethodResult<RuntimeGenericAccessControl> result = InstallationManager.GetInstance().GetInstallation(InstallationId)
                                                        .EntityAgent.GetHeavyweightEntityByID<RuntimeGenericAccessControl>(ID);
            if (result == null)
            {
                Log.Info("EntityChanged", "GetHeavyweightEntityByID returned null");
                return;
            }


            if (result.Result != Error.OK)
            {
                Log.Info("EntityChanged", "GetHeavyweightEntityByID failed: " + result.Result);
                return;
            }

            if (result.ReturnValue == null)
            {
                Log.Info("EntityChanged", "GetHeavyweightEntityByID failed. ReturnValue is null ");
                return;
            }
            if (_selectedPlugin != result.ReturnValue.SelectedPlugin)
            {
                // IDs are collected before Devices is cleared, because the cleared list can no
                // longer supply them for the re-add.
                List<long> deviceIds = new List<long>();
                // The foreach cast throws InvalidCastException if Devices holds any other device
                // type.
                foreach (GenericAccessControlDevice device in Devices)
                {
                    deviceIds.Add(device.Id);
                    device.SendError(new Error(ErrorCode.OBJECTNOTINSERVICE));
                    device.Dispose();
                }
                Devices.Clear();
                // This must come before the re-add loop, because AddDevice picks the plugin
                // instance through _selectedPlugin.
                _selectedPlugin = result.ReturnValue.SelectedPlugin;
                foreach (long deviceId in deviceIds)
                {
                    // A device that fails with the new plugin is left out of Devices. A successful
                    // one is registered as a service again through AddSpecificDevice.
                    AddSpecificDevice(deviceId);
                }
            }
        }

        /// <summary>
        /// Builds a running device for one entity. It instantiates the selected plugin, gives it
        /// credentials and an address, initialises it, mirrors its doors into entities and adds the
        /// device to Devices. It returns true only when the device reached Devices, and false for a
        /// missing folder, entity, plugin or a failed plugin Init.
        /// </summary>
        private Boolean AddDevice(long entityID)
        {
            string pluginDirectory = GetPluginDirectory();
            if (string.IsNullOrWhiteSpace(pluginDirectory))
            {
                Log.Error("AddDevice", "Can't determine plugin directory.");
                return false;
            }

            // The folder is rescanned for each device. The selected plugin must therefore be on
            // disk when the device is added, not only at Start.
            List<ACSPluginInfo> plugins = _pluginLoader.LoadPlugins(pluginDirectory);

            var installation = InstallationManager.GetInstance().GetInstallation(InstallationId);
            IEntityAgent entityAgent = installation.EntityAgent;
            IEventAgent eventAgent = installation.EventAgent;
            
            // The device entity is read as a tree because UpdateConfiguration walks its Children
            // and their Children to find existing access points, controls and triggers.
            var heavyweight = entityAgent.GetHeavyweightEntitiesAsTree(entityID, null ,2);

            if (heavyweight.Result == Error.OK && heavyweight.ReturnValue != null)
            {
                // The device is created and initialised before the plugin lookup. On any later
                // false return it is dropped without being added to Devices.
                GenericAccessControlDevice device = new GenericAccessControlDevice(entityAgent, eventAgent, entityID);
                device.Init();

                var pluginInfo = plugins.Find(p => Guid.Parse(p.Plugin.PluginUUID) == _selectedPlugin);
                if (pluginInfo != null)
                {
                    var genericAccessControlDevice = heavyweight.ReturnValue as GenericAccessControl;
                    if (genericAccessControlDevice == null)
                    {
                        return false;
                    }

                    ACSPlugin plugin = _pluginLoader.CreateNewInstance(pluginInfo);
                    // A newly created entity has no saved settings yet, so the plugin's default
                    // user, password and port are used with the entity's IP. Otherwise the stored
                    // values are used.
                    if (genericAccessControlDevice.NewlyCreated)
                    {
                        plugin.SetCredentials(plugin.DefaultUsername, plugin.DefaultPassword);
                        plugin.SetExternalServiceParameters(genericAccessControlDevice.IP, plugin.DefaultPort);
                    }
                    else
                    {
                        plugin.SetCredentials(genericAccessControlDevice.User, genericAccessControlDevice.Password);
                        plugin.SetExternalServiceParameters(genericAccessControlDevice.IP, genericAccessControlDevice.Port);
                    }
                    
                    // Events are registered before Init and removed again if Init fails. Door
                    // events are registered only after the whole success path.
                    device.Plugin = new ACSPluginConverter().Convert(plugin);
                    device.RegisterEvents();

                    ACSError returnValue = device.Plugin.Init();

                    Log.Info("AddDevice", string.Format("device.Plugin.Init returned {0}", returnValue));
                    
                    // On success, doors are mirrored into entities, and the device entity is
                    // re-read after UpdateConfiguration has added them. It then receives the door
                    // mapping and is saved if DeviceUpdater reports a change.
                    if (returnValue == ACSError.OK)
                    {
                        IAccessControlObjectsToEntityMapping mapping;
                        UpdateConfiguration(entityAgent, heavyweight.ReturnValue, device.Plugin, out mapping);
                        ThreadUtils.SleepAfterCreateNewEntity();
                        MethodResult<GenericAccessControl> genericAccessControlDeviceResult = entityAgent.GetHeavyweightEntityByID<GenericAccessControl>(entityID);
                        if (genericAccessControlDeviceResult.Result == Error.OK  && genericAccessControlDeviceResult.ReturnValue != null)
                        {
                            device.GenericAccessControlEntity = genericAccessControlDeviceResult.ReturnValue;
                            device.SetAccessControlObjectsToEntityMapping(mapping);
                            DeviceUpdater deviceUpdater = new DeviceUpdater();
                            // The entity is saved only when UpdateDeviceEntity returns true. A
                            // failed save is logged, but the device is still added.
                            if (deviceUpdater.UpdateDeviceEntity(device))
                            {
                                Error error = entityAgent.SetEntity(device.GenericAccessControlEntity);
                                if (error != Error.OK)
                                {
                                    Log.Error("AddDevice", "Couldn't save the the entity: " + error);
                                }
                            }
                        }
                    }
                    else
                    {
                        // A newly created device that fails Init has the plugin defaults written
                        // into its entity and NewlyCreated cleared. The next AddDevice for that ID
                        // then takes the stored-values branch, with the same user, password and
                        // port plus the entity's IP.
                        if (genericAccessControlDevice.NewlyCreated)
                        {
                            genericAccessControlDevice.NewlyCreated = false;
                            genericAccessControlDevice.User = plugin.DefaultUsername;
                            genericAccessControlDevice.Password = plugin.DefaultPassword;
                            genericAccessControlDevice.Port =  plugin.DefaultPort;
                            Error error = entityAgent.SetEntity(genericAccessControlDevice);
                            if (error != Error.OK)
                            {
                                Log.Error("AddDevice", "Couldn't save the the entity: " + error);
                            }
                        }


                        // The device is discarded, so the events registered before Init are
                        // removed.
                        device.DeRegisterEvents();
                        Log.Error("AddDevice", "Couldn't initialized plugin to check configuration, device won't be started.");
                        return false;
                    }

                    device.RegisterDoorEvents();
                }
                else
                {
                    Log.Error("AddDevice", "Didn't find selected plugin in plugin folder. Don't start the device.");
                    return false;
                }

                // The device ID is registered for SRPC before the device enters Devices. This
                // matches how UpdateConfiguration registers access points.
                SrpcDispatcher.RegisterServiceID(entityID, SrpcCallBack);
                // A running device with the same ID is shut down and replaced. Devices therefore
                // keeps one entry per ID for devices added here.
                var d = Devices.Find(p => p.Id == device.Id) as GenericAccessControlDevice;
                if (d != null)
                {
                    d.Plugin.Shutdown();
                    Devices.Remove(d);
                }
                Devices.Add(device);

            }
            else
            {
                Log.Error("AddDevice", "Can't find the device entity of " + entityID);
                return false;
            }


            return true;
        }

        /// <summary>
        /// Entry point for device start requests. The request's entity ID goes to the overload that
        /// EntityChanged also uses.
        /// </summary>
        protected override void AddSpecificDevice(StartDeviceReq startDeviceReq)
        {
            AddSpecificDevice(startDeviceReq.EntityID);
        }

        /// <summary>
        /// The device is registered as a service with the module's IP and port only when AddDevice
        /// succeeded. Its status is set only after that registration succeeds.
        /// </summary>
        private void AddSpecificDevice(long entityID)
        {
            if (Log.IsDebugEnabled())
            {
                Log.Debug("AddSpecificDevice", "Start Service: " + entityID);
            }

            if (AddDevice(entityID))
            {
                Error error = InstallationManager.GetInstance().GetInstallation(InstallationId).EntityAgent
                                .RegisterService(entityID, EntityType.GenericAccessControlDevice, VaConfig.ModulIP,
                                                 VaConfig.ModulPort);

                if (error != Error.OK)
                {
                    Log.Error("AddSpecificDevice", "Start Device: " + error);
                    return;
                }

                InstallationManager.GetInstance().GetInstallation(InstallationId).EntityAgent.SetStatus(entityID, 0);
            }
        }

        /// <summary>
        /// For each door the plugin reports, finds the access point child whose ExternalID equals
        /// the door ID, or creates one. It registers the access point, records it in the mapping,
        /// and adds one control child per door control type and one trigger child per door event
        /// type that is still missing. For example, with two doors where only the first has an
        /// access point, the first is renamed and enabled, the second is created with a new ID, and
        /// both are mapped. Nothing is removed for doors the plugin no longer reports.
        /// </summary>
        internal void UpdateConfiguration(IEntityAgent entityAgent, HeavyweightEntity genericAccessControlDevice, ACSPlugin plugin, out IAccessControlObjectsToEntityMapping mapping)
        {
            // The mapping is created first so the out parameter is set even on the early return.
            // In that case it stays empty.
            mapping = new AccessControlObjectsToEntityMappingCache();

            if (!(genericAccessControlDevice is GenericAccessControl))
            {
                return;
            }

            foreach (KeyValuePair<long, ACSDoor> door in plugin.Doors)
            {
                GenericAccessPoint accessPoint = null;
                bool found = false;
                // The search stops at the first child with a matching ExternalID. A found access
                // point takes the door's current name and is enabled.
                foreach (HeavyweightEntity child in genericAccessControlDevice.Children)
                {
                    GenericAccessPoint temp = child as GenericAccessPoint;
                    if (temp != null && temp.ExternalID == door.Value.ID)
                    {
                        accessPoint = temp;
                        accessPoint.Name = door.Value.Name;
                        accessPoint.Enabled = true;
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    // A new access point takes its ID from the entity agent and belongs to this
                    // runtime's installation.
                    accessPoint = new GenericAccessPoint { ID = entityAgent.NextId, InstallationID = InstallationId };

                    accessPoint.ExternalID = door.Value.ID;
                    accessPoint.Name = door.Value.Name;
                    accessPoint.Enabled = true;
                    accessPoint.MediaID = 10057;
                    // The device is passed as parent, and the device's own logical parent is used
                    // as the new access point's logical parent.
                    entityAgent.AddEntity(accessPoint, genericAccessControlDevice.ID, -1, entityAgent.GetLightweightEntity(genericAccessControlDevice.ID).LogicalParentID, -1);
                }

                // Registration runs for found and new access points alike, so each access point is
                // registered again every time the device is added.
                SrpcDispatcher.RegisterServiceID(accessPoint.ID, SrpcCallBack);
                entityAgent.RegisterService(accessPoint.ID, accessPoint.Type, VaConfig.ModulIP, VaConfig.ModulPort);
                entityAgent.SetStatus(accessPoint.ID, 0);

                ((AccessControlObjectsToEntityMappingCache)mapping).AddAccessPoint(accessPoint.ExternalID, entityAgent.GetLightweightEntity(accessPoint.ID));

                // Existence is checked by Type only. At most one control per control type is
                // added, and an existing control keeps its name.
                foreach (ACSDoorControl doorControl in door.Value.DoorControls)
                {
                    ActionEntity doorControlEntity = new ActionEntity { InstallationID = InstallationId };

                    switch (doorControl)
                    {
                        case ACSDoorControl.ACCESS_DOOR:
                            doorControlEntity.Type = EntityType.GenericAccessControlAccessDoorControl;
                            doorControlEntity.Name = "Access Access Point";
                            break;
                        case ACSDoorControl.LOCK_DOOR:
                            doorControlEntity.Type = EntityType.GenericAccessControlLockDoorControl;
                            doorControlEntity.Name = "Lock Access Point";
                            break;
                        case ACSDoorControl.UNLOCK_DOOR:
                            doorControlEntity.Type = EntityType.GenericAccessControlUnlockDoorControl;
                            doorControlEntity.Name = "Unlock Access Point";
                            break;
                        case ACSDoorControl.BLOCK_DOOR:
                            doorControlEntity.Type = EntityType.GenericAccessControlBlockDoorControl;
                            doorControlEntity.Name = "Block Access Point";
                            break;
                        case ACSDoorControl.LOCK_DOWN_DOOR:
                            doorControlEntity.Type = EntityType.GenericAccessControlLockDownDoorControl;
                            doorControlEntity.Name = "Lock Down Access Point";
                            break;
                        case ACSDoorControl.LOCK_DOWN_RELEASE_DOOR:
                            doorControlEntity.Type = EntityType.GenericAccessControlLockDownReleaseDoorControl;
                            doorControlEntity.Name = "Lock Down Release Access Point";
                            break;
                        case ACSDoorControl.LOCK_OPEN_DOOR:
                            doorControlEntity.Type = EntityType.GenericAccessControlLockOpenDoorControl;
                            doorControlEntity.Name = "Lock Open Access Point";
                            break;
                        case ACSDoorControl.LOCK_OPEN_RELEASE_DOOR:
                            doorControlEntity.Type = EntityType.GenericAccessControlLockOpenReleaseDoorControl;
                            doorControlEntity.Name = "Lock Open Release Access Point";
                            break;
                        case ACSDoorControl.RELEASE_DOOR:
                            doorControlEntity.Type = EntityType.GenericAccessControlReleaseDoorControl;
                            doorControlEntity.Name = "Release Access Point";
                            break;
                    }

                    // The flag from the access point search is reused for each control.
                    found = false;
                    foreach(HeavyweightEntity child in accessPoint.Children)
                    {
                        if (child.Type == doorControlEntity.Type)
                        {
                            found = true;
                            break;
                        }
                    }

                    if(!found)
                    {
                        doorControlEntity.ID = entityAgent.NextId;
                        // The new control is also added to accessPoint.Children. If the same
                        // control appears twice in a door's list, the second one matches here and
                        // is not added again.
                        accessPoint.Children.Add(doorControlEntity);
                        entityAgent.AddEntity(doorControlEntity, accessPoint.ID, -1, accessPoint.ID, -1);
                    }
                }

                // Triggers follow the same pattern as controls, and existence is again checked by
                // Type only.
                foreach (ACSDoorEvent doorEvent in door.Value.DoorEvents)
                {
                    TriggerEntity triggerEntity = new TriggerEntity { InstallationID = InstallationId };

                    switch (doorEvent)
                    {
                        case ACSDoorEvent.DOOR_SABOTAGED:
                            triggerEntity.Type = EntityType.GenericAccessControlSabotagedTrigger;
                            triggerEntity.Name = "Access Point Sabotaged";
                            break;
                        case ACSDoorEvent.DOOR_STATE_CHANGED:
                            triggerEntity.Type = EntityType.GenericAccessControlConfigChangedTrigger;
                            triggerEntity.Name = "Access Point State Changed";
                            break;
                        case ACSDoorEvent.ACCESS_GRANTED:
                            triggerEntity.Type = EntityType.GenericAccessControlAccessGrantedTrigger;
                            triggerEntity.Name = "Access Point Access Granted";
                            break;
                        case ACSDoorEvent.ACCESS_TAKEN:
                            triggerEntity.Type = EntityType.GenericAccessControlAccessTakenTrigger;
                            triggerEntity.Name = "Access Point Access Taken";
                            break;
                        case ACSDoorEvent.ACCESS_NOT_TAKEN:
                            triggerEntity.Type = EntityType.GenericAccessControlAccessNotTakenTrigger;
                            triggerEntity.Name = "Access Point Access Not Taken";
                            break;
                        case ACSDoorEvent.ACCESS_DENIED:
                            triggerEntity.Type = EntityType.GenericAccessControlAccessDeniedTrigger;
                            triggerEntity.Name = "Access Point Access Denied";
                            break;
                    }

                    // The flag is reset for each trigger, so a match on the previous item does not
                    // carry over.
                    found = false;
                    foreach (HeavyweightEntity child in accessPoint.Children)
                    {
                        if (child.Type == triggerEntity.Type)
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        triggerEntity.ID = entityAgent.NextId;
                        // Adding to Children stops a repeated event value in the same door's list
                        // from creating a second trigger of that type.
                        accessPoint.Children.Add(triggerEntity);
                        entityAgent.AddEntity(triggerEntity, accessPoint.ID, -1, accessPoint.ID, -1);
                    }
                }
            }
        }

        /// <summary>
        /// The base class handles the event first. For an OBJECTDELETED event, the deleted entity's
        /// ID is then passed to RemoveAndDisposeDevices.
        /// </summary>
        protected override void OnHeavyweightEventReceived(HeavyweightEvent args)
        {
            base.OnHeavyweightEventReceived(args);
            if (args.Type == EventType.OBJECTDELETED)
            {
                RemoveAndDisposeDevices(args.SourceID);
            }
        }
    }
}
