/*
 * Runs the generic DVR module. Start first merges the DVR plugins found on disk into the module's
 * stored entity and picks the selected plugin. It then starts two timers. One polls every second
 * and copies the local device manager ID from a config file into the entity. The other, every five
 * minutes, recounts the enabled video servers assigned to this runtime and corrects the selected
 * plugin's used-device count. Each connection-info request creates a GenericDVRActivePlugin on a
 * free TCP port from 61000 upward and tracks it under _infoRequestLock until it closes; changing
 * the selected plugin tears every tracked plugin down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;

using SolneDor.Base;
using SolneDor.VcaApi;
using SolneDor.DataAccess;
using System.IO.Abstractions;
using System.Timers;
using SolneDor.BusinessLogic;
using SolneDor.DVRPluginBase;
using SolneDor.DVRPluginAPI;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using SolneDor.BusinessLogic.HeavyweightEntities;
using System.Xml.Serialization;

namespace SolneDor.VersatileApplicationBase.GenericDVR
{
    /// <summary>
    /// Handles only GenericDVRConnectionInfoReq requests, and keeps _selectedPlugin and
    /// _activePlugins as state shared between the request path, the timers and entity-change
    /// notifications.
    /// </summary>
    public class GenericDVRRuntime : Runtime
	{
		private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Entity type this runtime reports to its base class.
		/// </summary>
		protected override EntityType ReType { get { return EntityType.VersatileRuntimeEntity_GenericDVR; } }
        /// <summary>
        /// Scans the DVRPlugins folder in LoadPlugins; its results are copied into the entity
        /// rather than kept here.
        /// </summary>
        private DVRPluginLoader _pluginLoader = new DVRPluginLoader();
        /// <summary>
        /// UUID given to each new active plugin. It stays Guid.Empty until LoadPlugins saves a
        /// selection, and EntityChanged replaces it when the user picks another plugin.
        /// </summary>
        private Guid _selectedPlugin = Guid.Empty;
        /// <summary>
        /// Generated per instance, so the mutex in FindNextAvailablePort is named after this
        /// runtime object.
        /// </summary>
        private Guid _portReleaseGuid = Guid.NewGuid();
        /// <summary>
        /// One entry per connection-info request whose plugin initialised. It is added to in
        /// HandleRequest and removed from in OnPluginCloseConnection and EntityChanged, always
        /// under _infoRequestLock.
        /// </summary>
        private List<GenericDVRActivePlugin> _activePlugins = new List<GenericDVRActivePlugin>();
        private System.Timers.Timer _timerCheckLocalDM = new System.Timers.Timer();
        private System.Timers.Timer _timerConsistency = new System.Timers.Timer();
        /// <summary>
        /// Last device manager ID written successfully; -1 means none yet, which matches the
        /// failure value of GetLocalDMID.
        /// </summary>
        private long _lastDeviceManagerID = -1;
        /// <summary>
        /// Guards _activePlugins and also makes HandleRequest run one request at a time.
        /// </summary>
        private object _infoRequestLock = new Object();

		#region Con-, Destructors

		public GenericDVRRuntime(int configID, IConfigFactory configFactory, IInstallationRepository installationRepository)
			: base(configID, configFactory, installationRepository)
		{
		}

		/// <summary>
		/// Supplies the heavyweight entity type the base class works with.
		/// </summary>
		protected override HeavyweightEntity CreateEntity()
		{
			return new SolneDor.BusinessLogic.HeavyweightEntities.RuntimeGenericDVR();
		}

		#endregion Con-, Destructors

        /// <summary>
        /// Plugins are merged before the timers start, so the first consistency check can already
        /// find the selected plugin in the saved entity.
        /// </summary>
        public override void Start()
        {
            base.Start();
            LoadPlugins();
            StartCheckLocalDM();
            StartDeviceConsistencyCheck();
        }


        private void StartDeviceConsistencyCheck()
        {
            //first run -> timer works not from beginning at the hour
            UsedDeviceConsistencyCheck(null, null);

            // 5 * 60 * 1000 = 300000 ms, i.e. five minutes between checks.
            _timerConsistency.Interval = 5 * 60 * 1000;
            _timerConsistency.Elapsed += UsedDeviceConsistencyCheck;
            _timerConsistency.Start();
        }

        /// <summary>
        /// Counts the video servers that are VideoServerEntity instances, enabled, and have
        /// AdditionalREID equal to this runtime's ID, then stores that count on the selected plugin
        /// if it differs. Example: four video servers, three of them this runtime's, one of those
        /// disabled, and NumUsedDevices of 3 give assignedDevices 2, which is saved.
        /// </summary>
        private void UsedDeviceConsistencyCheck(object sender, ElapsedEventArgs e)
        {
            Log.Info("UsedDeviceConsistencyCheck", "Check");

            try
            {
                // Stopped while the check runs so a slow check is not re-entered by the next
                // Elapsed event; every exit path below restarts it.
                _timerConsistency.Stop();

                // Loads every entity of type VideoServer in the installation, not only those of
                // this runtime; the filtering happens in the loop.
                MethodResult<List<HeavyweightEntity>> allVideoServers = InstallationManager.GetInstance().GetInstallation(InstallationId).EntityAgent.GetHeavyweightEntitiesByType<SolneDor.BusinessLogic.HeavyweightEntity>(EntityType.VideoServer);

                if (allVideoServers.Result.Code != ErrorCode.OK)
                {
                    Log.Info("UsedDeviceConsistencyCheck", "Failed to HeavyweightsbyID: Errorcode: " + allVideoServers.Result);
                    _timerConsistency.Start();
                    return;
                }

                if (allVideoServers.ReturnValue == null)
                {
                    Log.Info("UsedDeviceConsistencyCheck", "Failed to HeavyweightsbyID. Return value null");
                    _timerConsistency.Start();
                    return;
                }

                List<HeavyweightEntity> heavyweightServers = allVideoServers.ReturnValue;
                if (heavyweightServers == null)
                {
                    Log.Info("UsedDeviceConsistencyCheck", "Failed to cast Heavyweights.");
                    _timerConsistency.Start();
                    return;
                }

                int assignedDevices = 0;

                // The module config is looked up by VaConfig.ServiceID.
                MethodResult<RuntimeGenericDVR> method = InstallationManager.GetInstance().GetInstallation(InstallationId).EntityAgent.GetHeavyweightEntityByID<RuntimeGenericDVR>(VaConfig.ServiceID);

                if (method.Result != Error.OK)
                {
                    Log.Info("CheckDmIdPeriodically", "Failed to get the Module Config. Error: " + method.Result.Code);
                    _timerConsistency.Start();
                    return;
                }

                RuntimeGenericDVR Entity = method.ReturnValue;
                if (Entity == null)
                {
                    Log.Info("CheckDmIdPeriodically", "Failed to cast Module Config");
                    _timerConsistency.Start();
                    return;
                }

                // Entities that are not VideoServerEntity are logged and skipped, so they never
                // raise the count.
                foreach (HeavyweightEntity heavyWeightVideoserver in heavyweightServers)
                {
                    VideoServerEntity gdvrVideoServer = (heavyWeightVideoserver as VideoServerEntity);
                    if (gdvrVideoServer == null)
                    {
                        Log.Info("UsedDeviceConsistencyCheck", "Cast failed to VideoServer Entity");
                        continue;
                    }

                    if (gdvrVideoServer.Enabled == false)
                    {
                        continue;
                    }

                    // Only servers pointing at this runtime's ID count as used devices of its
                    // plugin.
                    if (gdvrVideoServer.AdditionalREID != ID)
                    {
                        continue;
                    }

                    assignedDevices++;
                }

                // Without a selected plugin there is nothing to correct, so the count just
                // computed is dropped.
                GenericDVRPluginInfo pluginInfo = Entity.GetSelectedPlugin();
                if (pluginInfo == null)
                {
                    Log.Info("CheckDmIdPeriodically", "No valid plugin selected");
                    _timerConsistency.Start();
                    return;
                }

                // Saving only on a difference avoids writing the entity on each five-minute tick.
                if (pluginInfo.NumUsedDevices != assignedDevices)
                {
                    Log.Info("CheckDmIdPeriodically", "Save new correct wrong number of used devices. Device number now: " + assignedDevices);
                    pluginInfo.NumUsedDevices = assignedDevices;
                    // Writes back the whole module entity, including the changed plugin entry.
                    Error setResult = InstallationManager.GetInstance().GetInstallation(InstallationId).EntityAgent.SetEntity(Entity);
                    if(setResult != Error.OK)
                    {
                        Log.Info("CheckDmIdPeriodically", "Set Entity failed");
                     }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; control falls through to the restart below, so the
                // periodic check keeps running.
                Log.Info("UsedDeviceConsistencyCheck", "Exception: " + ex);
            }

            _timerConsistency.Start();
        }
        
        private void StartCheckLocalDM()
        {
            // Polls every 1000 ms until a device manager ID can be read and written.
            _timerCheckLocalDM.Interval = 1000;
            _timerCheckLocalDM.Elapsed += CheckDmIdPeriodically;
            _timerCheckLocalDM.Start();
        }

        /// <summary>
        /// Skips work when the file gives no ID (-1) or the ID equals the last one written.
        /// Otherwise it loads the module entity, stores the new ID and saves it.
        /// _lastDeviceManagerID is updated only after a successful save, so a failed save is
        /// retried on the next tick.
        /// </summary>
        private void CheckDmIdPeriodically(object sender, ElapsedEventArgs e)
        {
            long deviceManagerId = GetLocalDMID();

            if (deviceManagerId == -1)
            {
                return;
            }

            if (_lastDeviceManagerID == deviceManagerId)
            {
                return;
            }

            MethodResult<RuntimeGenericDVR> method = InstallationManager.GetInstance().GetInstallation(InstallationId).EntityAgent.GetHeavyweightEntityByID<RuntimeGenericDVR>(VaConfig.ServiceID);

            if (method.Result != Error.OK)
            {
                Log.Info("CheckDmIdPeriodically", "Failed to get the Module Config. Error: " + method.Result.Code);
                return;
            }

            RuntimeGenericDVR Entity = method.ReturnValue;
            if (Entity == null)
            {
                Log.Info("CheckDmIdPeriodically", "Failed to cast Module Config");
                return;
            }

            // Returning here leaves _lastDeviceManagerID unchanged, so later ticks repeat the file
            // read and entity lookup.
            if (Entity.LocalDeviceManagerID == deviceManagerId)
            {
                return;
            }

            Entity.LocalDeviceManagerID = deviceManagerId;

            Error result = InstallationManager.GetInstance().GetInstallation(InstallationId).EntityAgent.SetEntity(Entity);
            if (result != Error.OK)
            {
                Log.Info("CheckDmIdPeriodically", "Error set Entity: " + result.Code);
                return;
            }

            Log.Info("CheckDmIdPeriodically", "Wrote new DM ID into module config: Device Manager ID is: " + Entity.LocalDeviceManagerID);
            _lastDeviceManagerID = Entity.LocalDeviceManagerID;
        }

        /// <summary>
        /// Reads dm.conf.xml from the configuration directory as a DMConfig and returns its
        /// EntityID. It returns -1 when the file is missing, deserialises to null, holds -1, or
        /// throws, and the caller treats -1 as "try again next tick".
        /// </summary>
        private long GetLocalDMID()
        {
            string fullPath = Path.Combine(EnvironmentUtils.GetConfigurationDirectory(), "dm.conf.xml");
            if (!File.Exists(fullPath))
            {
                Log.Info("GetLocalDMID", "File: " + fullPath + " does not exist. Can't read DM ID");
                return -1;
            }

            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(DMConfig));
                DMConfig configuration;
                // FileMode.Open requires the existing file.
                FileStream fs = new FileStream(fullPath, FileMode.Open);

                configuration = (DMConfig)serializer.Deserialize(fs);
                fs.Close();

                if (configuration == null)
                {
                    Log.Info("GetLocalDMID", "Can't deserialize " + fullPath);
                    return -1;
                }

                // An EntityID of -1 is passed on as the same "not available yet" signal as a read
                // failure.
                if (configuration.EntityID == -1)
                {
                    Log.Info("GetLocalDMID", "DM ID is -1. Read again later.");
                    return -1;
                }
                return configuration.EntityID;
            }
            catch (Exception ex)
            {
                Log.Info("GetLocalDMID","Exception: " + ex);
                return -1;
            }
        }

        /// <summary>
        /// Loads plugins from a DVRPlugins folder next to the entry assembly and merges them into
        /// entity.AvailablePlugins, matched by plugin UUID. Entries whose plugin is no longer on
        /// disk are kept, and nothing is saved if loading or lookup fails. It then makes sure
        /// SelectedPlugin names a listed plugin and copies it into _selectedPlugin.
        /// </summary>
        private void LoadPlugins()
        {
            try
            {
                string folder = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                folder = Path.Combine(folder, "DVRPlugins");
                List<DVRPluginInfo> plugins = _pluginLoader.LoadPlugins(folder);

                // With no plugins found the entity is left untouched and _selectedPlugin keeps its
                // old value.
                if (plugins.Count == 0)
                {
                    Log.Info("LoadPlugins", "Can't find a plugin. Please check you plugin folder and install at least one plugin");
                    return;
                }
                if (plugins.Count > 0) 
                {
                    MethodResult<RuntimeGenericDVR> method = InstallationManager.GetInstance().GetInstallation(InstallationId).EntityAgent.GetHeavyweightEntityByID<RuntimeGenericDVR>(VaConfig.ServiceID);
                    if (method.Result != Error.OK || method.ReturnValue == null)
                    {
                        Log.Info("LoadPlugins", "GetHeavyweight failed.");
                        return;
                    }

                    RuntimeGenericDVR entity = method.ReturnValue;
                    foreach (DVRPluginInfo plugin in plugins)
                    {
                        // Guid.Parse throws FormatException for a malformed UUID string; the outer
                        // catch then ends the merge and nothing is saved.
                        GenericDVRPluginInfo entityPlugin = entity.AvailablePlugins.Find(e => e.PluginUUID == Guid.Parse(plugin.DVRPlugin.PluginUUID));
                        if (entityPlugin == null)
                        {
                            //add the complete plugin including all supported models
                            entityPlugin = new GenericDVRPluginInfo();
                            entityPlugin.PluginManufacture = plugin.DVRPlugin.PluginManufacture;
                            entityPlugin.PluginName = plugin.DVRPlugin.PluginName;
                            entityPlugin.PluginUUID = Guid.Parse(plugin.DVRPlugin.PluginUUID);
                            entityPlugin.PluginVersion = plugin.DVRPlugin.PluginVersion;
                            entityPlugin.PluginPath = plugin.PluginPath;
                            entityPlugin.NumMaximumDevices = plugin.DVRPlugin.ConnectionsAllowedPerProcess;
                            // A new entry starts at zero used devices; UsedDeviceConsistencyCheck
                            // sets the real count later.
                            entityPlugin.NumUsedDevices = 0;

                            foreach (DVRModel model in plugin.DVRPlugin.SupportedModels)
                            {
                                GenericDVRModel entityModels = new GenericDVRModel();
                                entityModels.DefaultIP = model.DefaultIP;
                                entityModels.DefaultPassword = model.DefaultPassword;
                                entityModels.DefaultPort = model.DefaultPort;
                                entityModels.DefaultUsername = model.DefaultUsername;
                                entityModels.ModelName = model.ModelName;
                                entityModels.ModelID = model.ModelID;
                                entityPlugin.SupportedDVRModels.Add(entityModels);
                            }

                            // Appended at the end, after the plugins already stored.
                            entity.AvailablePlugins.Add(entityPlugin);
                        }
                        else
                        {
                            //update only the important fields
                            entityPlugin.PluginManufacture = plugin.DVRPlugin.PluginManufacture;
                            // The UUID and NumUsedDevices of an existing entry are kept, so the
                            // used-device count survives a plugin update.
                            entityPlugin.PluginName = plugin.DVRPlugin.PluginName;
                            entityPlugin.PluginVersion = plugin.DVRPlugin.PluginVersion;
                            entityPlugin.PluginPath = plugin.PluginPath;
                            entityPlugin.NumMaximumDevices = plugin.DVRPlugin.ConnectionsAllowedPerProcess;

                            //clear the list of supported models and reload them
                            entityPlugin.SupportedDVRModels.Clear();
                            foreach (DVRModel model in plugin.DVRPlugin.SupportedModels)
                            {
                                // Rebuilt from the plugin's current model list, so models the
                                // plugin no longer supports disappear from the entity.
                                GenericDVRModel entityModels = new GenericDVRModel();
                                entityModels.DefaultIP = model.DefaultIP;
                                entityModels.DefaultPassword = model.DefaultPassword;
                                entityModels.DefaultPort = model.DefaultPort;
                                entityModels.DefaultUsername = model.DefaultUsername;
                                entityModels.ModelName = model.ModelName;
                                entityModels.ModelID = model.ModelID;
                                entityPlugin.SupportedDVRModels.Add(entityModels);
                            }
                        }
                    }

                    //sanity check 
                    GenericDVRPluginInfo selectedPlugin = entity.AvailablePlugins.Find(p => p.PluginUUID == entity.SelectedPlugin);
                    // No match means the stored selection, e.g. Guid.Empty, names none of the
                    // listed plugins.
                    if (selectedPlugin == null)
                    {
                        if (entity.AvailablePlugins.Count == 0)
                        {
                            Log.Info("LoadPlugins", "No plugin selected an no installed plugins. Set Selected Plugin to null");
                            entity.SelectedPlugin = Guid.Empty;
                        }
                        else
                        {
                            //no plugin selected - > select the first

                            Log.Info("LoadPlugins", "No plugin selected. Set selected to the first loaded plugin.");
                            // Index 0 is the first stored entry, so previously known plugins win
                            // over ones appended in this run.
                            entity.SelectedPlugin = entity.AvailablePlugins[0].PluginUUID;
                        }
                        // _selectedPlugin mirrors the entity value that is about to be saved.
                        _selectedPlugin = entity.SelectedPlugin;
                    }
                    else
                    {
                        _selectedPlugin = entity.SelectedPlugin;
                    }

                    // Saved even when nothing changed, so the merged plugin list and selection are
                    // persisted on each start.
                    Error result = InstallationManager.GetInstance().GetInstallation(InstallationId).EntityAgent.SetEntity(entity);
                    if (result != Error.OK)
                    {
                        Log.Info("LoadPlugins", "Set Entity failed");
                    }
                }
            }
            catch(Exception ex)
            {
                Log.Info("LoadPlugins", "Exception: " + ex);
            }
        }

        /// <summary>
        /// Reads the active TCP listeners once, then walks upward from startPort to the first port
        /// not among them. Example: with listeners on 61000 and 61001 and startPort 61000, the
        /// first pass marks 61000 taken, the next tries 61001, the third returns 61002. If the walk
        /// reaches 65535 and that port is also taken, -1 is returned.
        /// </summary>
        private int FindNextAvailablePort(int startPort)
        {
            int port = startPort;
            bool valid = true;

            // A named mutex keyed by _portReleaseGuid wraps the scan; WaitOne blocks until it is
            // free.
            using (Mutex mutex = new Mutex(false, @"Global/" + _portReleaseGuid))
            {
                mutex.WaitOne();
                try
                {
                    IPEndPoint[] connections = IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners();
                    do
                    {
                        // valid false means the previous port matched a listener, so the next
                        // candidate is tried.
                        if (!valid) //something was wrong
                        {
                            port++;
                            valid = true; //reset it for next run
                        }
                        foreach (IPEndPoint element in connections)
                        {
                            if (element.Port != port)
                            {
                                continue;
                            }
                            valid = false;
                            break;
                        }
                    }
                    while ((valid == false) && (port < 65535));

                    // Leaving the loop with valid false only happens at 65535, meaning no free
                    // port was found.
                    if (valid != true)
                    {
                        port = -1;
                    }
                }
                catch { }
                finally
                {
                    // Released in finally so the mutex is freed even after an exception.
                    mutex.ReleaseMutex();
                }
            }
            return port;
        }

        /// <summary>
        /// Called through OnConnectionClosed. It removes the plugin under the lock and
        /// unsubscribes, so this runtime no longer holds a reference to it.
        /// </summary>
        private void OnPluginCloseConnection(GenericDVRActivePlugin plugin)
        {
            try
            {
                if (_activePlugins != null)
                {
                    lock (_infoRequestLock)
                    {
                        _activePlugins.Remove(plugin);
                        plugin.OnConnectionClosed -= OnPluginCloseConnection;
                        Log.Info("SRPCCallBack", "Plugin removed. Running plugins: " + _activePlugins.Count);
                    }
                    return;
                }
            }
            catch(Exception ex)
            {
                Log.Info("OnPluginCloseConnection", "Exception: " + ex);
            }
        }

        /// <summary>
        /// Only GenericDVRConnectionInfoReq is accepted; HandleRequest throws for anything else.
        /// </summary>
        protected override bool CanHandleRequest(SrpcRequestObject req)
        {
            GenericDVRConnectionInfoReq cmd = req as GenericDVRConnectionInfoReq;
            return cmd != null;
        }

        /// <summary>
        /// Creates an active plugin for the requested video server on a free port and answers with
        /// the module IP and that port. The whole body runs under _infoRequestLock, so port
        /// selection and list updates happen one request at a time.
        /// </summary>
        protected override MethodResult<GObject> HandleRequest(SrpcRequestObject req)
        {
            GenericDVRConnectionInfoReq cmd = req as GenericDVRConnectionInfoReq;
            if (cmd != null)
            {
                lock (_infoRequestLock)
                {
                    try
                    {
                        long videoServerEntityId = cmd.VideoServerEntityID;

                        // 61000 is the lowest port handed out; the range check below relies on it.
                        int port = FindNextAvailablePort(61000);
                        GenericDVRActivePlugin newPlugin = new GenericDVRActivePlugin();
                        newPlugin.SelectedPlugin = this._selectedPlugin;
                        newPlugin.VideoServerEntityID = videoServerEntityId;
                        newPlugin.Port = port;
                        newPlugin.InstallationID = this.InstallationId;

                        // On a failed Init the plugin is not tracked and the reply carries port
                        // -1.
                        Error initResult = newPlugin.Init();
                        if (initResult == Error.OK)
                        {
                            //if something was wrong, there could be a running plugin for this VideoServerEntity
                            GenericDVRActivePlugin oldPlugin = _activePlugins.Find(x => x.VideoServerEntityID == newPlugin.VideoServerEntityID);
                            if (oldPlugin != null)
                            {
                                // The old plugin is only logged, not removed, so both stay in
                                // _activePlugins until each closes.
                                Log.Info("HandleRequest", "GenericInfo Request. There is a running Plugin with an open connection for this VideoServerEntity. Please disconnect the old one first before ask for a new.");
                            }

                            //just make sure the transformation is synchron
                            newPlugin.Srpcd.ReceiveTransformation = InstallationManager.GetInstance().GetInstallation(InstallationId).ReceiveTransformation;
                            newPlugin.Srpcd.SendTransformation = InstallationManager.GetInstance().GetInstallation(InstallationId).SendTransformation;

                            // Subscribing before adding lets a later close remove exactly this
                            // entry.
                            newPlugin.OnConnectionClosed += OnPluginCloseConnection;
                            _activePlugins.Add(newPlugin);
                            Log.Info("HandleRequest", "New Plugin created. Running plugins: " + _activePlugins.Count);
                        }
                        else
                        {
                            port = -1;
                            Log.Info("HandleRequest", "Failed to initialize GenericDVRActivePlugin");
                        }

                        Log.Info("HandleRequest", "ConnectionInfo: " + VaConfig.ModulIP + " Port: " + port);
                        // The response is built even on failure, so the caller always gets an IP
                        // and port, possibly -1.
                        SrpcResult result = new SrpcResult((new GenericDVRConnectionInfoRsp(VaConfig.ModulIP, port)).ToGObject());

                        MethodResult<GObject> res = new MethodResult<GObject>(result.Err, result.GObj);
                        // A port outside 61000–65535 means Init failed or no port was free (both
                        // give -1); the result is then marked Error.Unknown while still carrying
                        // the response.
                        if (port < 61000 || port > 65535)
                        {
                            res.Result = Error.Unknown;
                        }

                        return res;
                    }
                    catch(Exception ex)
                    {
                        Log.Error("HandleRequest", "", ex.ToString());
                        // Any exception returns Error.Unknown with no payload instead of a port.
                        return new MethodResult<GObject>(Error.Unknown, null);
                    }

                } //lock
            } //if(GenericDeviceInfoReq)

            // Reached only for request types other than GenericDVRConnectionInfoReq.
            throw new NotSupportedException("Cannot handle " + req.Name);
        }
        /// <summary>
        /// Reloads this runtime's entity by ID after a change. If its selected plugin differs from
        /// _selectedPlugin, every active plugin is shut down and the new selection is used for
        /// later requests. A null result, a failed lookup or a null entity leaves everything as it
        /// was.
        /// </summary>
        protected override void EntityChanged()
        {
            base.EntityChanged();

            Log.Info("EntityChanged", "DVR RE Entity changed.");
            //Entity changed!! New options selected
            MethodResult<RuntimeGenericDVR> method = InstallationManager.GetInstance().GetInstallation(InstallationId).EntityAgent.GetHeavyweightEntityByID<RuntimeGenericDVR>(ID);
            if (method == null)
            {
                Log.Info("EntityChanged", "GetHeavyweightEntityByID returned null");
                return;
            }

            if (method.Result != Error.OK)
            {
                Log.Info("EntityChanged", "GetHeavyweightEntityByID failed: " + method.Result);
                return;
            }

            if (method.ReturnValue == null)
            {
                Log.Info("EntityChanged", "GetHeavyweightEntityByID failed. ReturnValue is null ");
                return;
            }

            if (_selectedPlugin != method.ReturnValue.SelectedPlugin)
            {
                //plugin has changed by user.
                lock (_infoRequestLock)
                {
                    // ToList() iterates over a copy, so the list can be cleared after the loop
                    // without breaking the enumeration.
                    foreach (GenericDVRActivePlugin plugin in _activePlugins.ToList())
                    {
                        // Unsubscribing first keeps OnPluginCloseConnection from removing entries
                        // while this loop owns the list.
                        plugin.OnConnectionClosed -= OnPluginCloseConnection;
                        plugin.DeletePlugin();
                        // Each plugin receives a RuntimeNotAvailable error before it is disposed.
                        plugin.SendError(new Error(ErrorCode.RuntimeNotAvailable));
                        plugin.Dispose();
                    }
                    _activePlugins.Clear();
                    // Updated inside the lock, so the next HandleRequest already creates plugins
                    // of the new selection.
                    _selectedPlugin = method.ReturnValue.SelectedPlugin;
                }
            }
        }
	}
}
