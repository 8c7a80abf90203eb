/*
 * Runs a DVR runtime module that keeps its stored configuration in step with the local machine and
 * hands out plugin connections on request. LoadPlugins merges the plugins found on disk into the
 * stored RuntimeGenericDVR entity and fixes the in-memory SelectedPlugin, which every connection
 * created later uses. Two timers run in the background: one copies the device manager ID from
 * dm.conf.xml into the entity every second, and one recounts the video servers assigned to this
 * module every five minutes. SrpcCallBack answers connection-info requests by finding a free TCP
 * port and starting a GenericDVRActivePlugin there. EntityChanged tears down all running plugins
 * when the selected plugin changes, and InfoRequestLock guards ActivePlugins throughout.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading;
using System.Timers;
using System.Xml.Serialization;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.DataAccess;
using SolneDor.DVRPluginAPI;
using SolneDor.DVRPluginBase;
using Timer = System.Timers.Timer;
using HeavyweightEntities = SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.VersatileApplicationBase
{
    public class GenericDVR : VersatileApplicationBaseClass
    {
        private static readonly Logger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Scans the plugin folder for LoadPlugins.
        /// </summary>
        private DVRPluginLoader PluginLoader = new DVRPluginLoader();
        /// <summary>
        /// In-memory copy of the configured plugin selection; each new GenericDVRActivePlugin is
        /// started with this value, and EntityChanged compares it with the stored value to decide
        /// whether running plugins must be replaced.
        /// </summary>
        private Guid SelectedPlugin = Guid.Empty;
        /// <summary>
        /// Created once per instance and used to name the mutex in FindNextAvailablePort, so port
        /// searches through this object contend on the same mutex.
        /// </summary>
        private Guid PortReleaseGuid = Guid.NewGuid();
        /// <summary>
        /// List of currently running plugins
        /// </summary>

        private List<GenericDVRActivePlugin> ActivePlugins = new List<GenericDVRActivePlugin>();
        /// <summary>
        /// Drives CheckDMIDPeriodically once a second after StartCheckLocalDM.
        /// </summary>
        private Timer TimerCheckLocalDM = new Timer();
        /// <summary>
        /// Drives UsedDeviceConsistencyCheck every five minutes after StartDeviceConsistencyCheck.
        /// </summary>
        private Timer TimerConsistency = new Timer();
        /// <summary>
        /// Last device manager ID written to the entity; -1 until the first successful write.
        /// CheckDMIDPeriodically compares against it so an unchanged ID skips the entity fetch.
        /// </summary>
        private long LastDeviceManagerID = -1;

        /// <summary>
        /// Serializes connection-info requests, plugin removal on close, and the teardown swap in
        /// EntityChanged, which all read or change ActivePlugins.
        /// </summary>
        private object InfoRequestLock = new object();

        public GenericDVR(int configID, IConfigFactory configFactory)
            : base(configID, configFactory)
        {
            // Sets the module's configuration ID and marks its runtime entity type as the
            // GenericDVR kind.
            ConfigID = configID;
            ReType = EntityType.VersatileRuntimeEntity_GenericDVR;
        }

        public void StartDeviceConsistencyCheck()
        {
            // Runs one check immediately on the calling thread before the timer's first interval
            // elapses.
            UsedDeviceConsistencyCheck(null, null);
            TimerConsistency.Interval = 300000; //5min
            // Each call adds the handler again, so the method is meant to be called once.
            TimerConsistency.Elapsed += UsedDeviceConsistencyCheck;
            TimerConsistency.Start();
        }

        /// <summary>
        /// Counts the enabled VideoServerEntity objects whose AdditionalREID equals this module's
        /// ID and writes that count into the selected plugin's NumUsedDevices when the stored
        /// number differs. For example, with three video servers of which two are enabled and point
        /// to this ID, count is 2, and a stored value of 3 is rewritten as 2.
        /// </summary>
        private void UsedDeviceConsistencyCheck(object sender, ElapsedEventArgs e)
        {
            Log.Info("UsedDeviceConsistencyCheck", "Check");
            try
            {
                // The timer is stopped while the check runs and restarted on every exit path, so
                // the next check starts five minutes after this one ends rather than overlapping
                // it.
                TimerConsistency.Stop();

                //get all active VideoServerEntities
                MethodResult<List<HeavyweightEntity>> entities = EntityAgentExtensions.GetHeavyweightEntitiesByType<HeavyweightEntity>(
                    InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent,
                         EntityType.VersatileRuntimeEntity_VideoServers);

                if (entities.Result.Code != ErrorCode.NoError)
                {
                    Log.Info("UsedDeviceConsistencyCheck", "Failed to HeavyweightsbyID: Errorcode: " + entities.Result);
                    TimerConsistency.Start();
                    return;
                }

                if (entities.ReturnValue == null)
                {
                    Log.Info("UsedDeviceConsistencyCheck", "Failed to HeavyweightsbyID. Return value null");
                    TimerConsistency.Start();
                    return;
                }

                List<HeavyweightEntity> videoServerEntities = entities.ReturnValue;
                if (videoServerEntities == null)
                {
                    Log.Info("UsedDeviceConsistencyCheck", "Failed to cast Heavyweights.");
                    TimerConsistency.Start();
                    return;
                }

                int count = 0;
                // The module's own entity is loaded by VaConfig.ServiceID because the device count
                // lives on its selected plugin entry.
                MethodResult<HeavyweightEntities.RuntimeGenericDVR> getResult
                       = EntityAgentExtensions.GetHeavyweightEntityByID<HeavyweightEntities.RuntimeGenericDVR>(
                           InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent,VaConfig.ServiceID);

                if (getResult.Result != Error.OK)
                {
                    Log.Info("CheckDMIDPeriodically", "Failed to get the Module Config. Error: " + getResult.Result.Code.ToString());
                    TimerConsistency.Start();
                    return;
                }
                HeavyweightEntities.RuntimeGenericDVR runtimeModule = getResult.ReturnValue;
                if (runtimeModule == null)
                {
                    Log.Info("CheckDMIDPeriodically", "Failed to cast Module Config");
                    TimerConsistency.Start();
                    return;
                }

                foreach (HeavyweightEntity entity in videoServerEntities)
                {
                    // Entities of the VideoServers type that are not VideoServerEntity instances
                    // are skipped and do not count.
                    VideoServerEntity serverCfgEntity = entity as VideoServerEntity;
                    if (serverCfgEntity == null)
                    {
                        Log.Info("UsedDeviceConsistencyCheck", "Cast failed to VideoServer Entity");
                        continue;
                    }

                    if(serverCfgEntity.Enabled && serverCfgEntity.AdditionalREID == ID)
                         count ++;
                }

                // Without a selected plugin there is no entry to hold the count, so nothing is
                // saved.
                GenericDVRPluginInfo selectedPluginEntry = runtimeModule.GetSelectedPlugin();
                if(selectedPluginEntry == null)
                {
                    Log.Info("CheckDMIDPeriodically", "No valid plugin selected");
                    TimerConsistency.Start();
                    return;
                }

                if(selectedPluginEntry.NumUsedDevices != count)
                {
                    Log.Info("CheckDMIDPeriodically", "Save new correct wrong number of used devices. Device number now: " + count);
                    selectedPluginEntry.NumUsedDevices = count;
                    // The count is written back through the whole runtime module entity; a failed
                    // save is only logged and is retried on the next run because the counts will
                    // still differ.
                    if (InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent.SetEntity(runtimeModule) != Error.OK)
                    {
                        Log.Info("CheckDMIDPeriodically", "Set Entity failed");
                    }
                }
            }
            catch(Exception exc)
            {
                Log.Info("UsedDeviceConsistencyCheck", "Exception: " + exc);
            }
            // Reached after a normal run or a caught exception, so the check keeps running even
            // after a failure.
            TimerConsistency.Start();
        }

        public void StartCheckLocalDM()
        {
            // Polls every 1000 ms.
            TimerCheckLocalDM.Interval = 1000.0;
            // Each call adds the handler again; StopCheckLocalDM removes one subscription.
            TimerCheckLocalDM.Elapsed += CheckDMIDPeriodically;
            TimerCheckLocalDM.Start();
        }

        [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
        [Obsolete()]
        public void StopCheckLocalDM()
        {
            TimerCheckLocalDM.Stop();
            // Removing the handler as well as stopping means a later StartCheckLocalDM does not
            // leave two subscriptions.
            TimerCheckLocalDM.Elapsed -= CheckDMIDPeriodically;
        }

        /// <summary>
        /// Copies the device manager ID from dm.conf.xml into the module's LocalDeviceManagerID. It
        /// returns early when the file yields -1 or the ID equals the last one written, so the
        /// entity is only fetched and saved when the ID is new.
        /// </summary>
        private void CheckDMIDPeriodically(object sender, ElapsedEventArgs e)
        {
            long dmID = GetLocalDMID();
            if (dmID == -1)
            {
                return;
            }

            // Only the value from the last successful write is cached, so a fresh start fetches
            // the entity once even when the stored ID is already correct.
            if (LastDeviceManagerID == dmID)
            {
                return;
            }

            MethodResult<HeavyweightEntities.RuntimeGenericDVR> getResult
                   = EntityAgentExtensions.GetHeavyweightEntityByID<HeavyweightEntities.RuntimeGenericDVR>(
                       InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent, VaConfig.ServiceID);

            if (getResult.Result != Error.OK)
            {
                Log.Info("CheckDMIDPeriodically", "Failed to get the Module Config. Error: " + getResult.Result.Code.ToString());
                return;
            }
            HeavyweightEntities.RuntimeGenericDVR runtimeModule = getResult.ReturnValue;
            if (runtimeModule == null)
            {
                Log.Info("CheckDMIDPeriodically", "Failed to cast Module Config");
                return;
            }

            // The stored ID already matches, so nothing is written. LastDeviceManagerID is not
            // updated here, so while it still differs from dmID, each tick fetches the entity
            // again.
            if (runtimeModule.LocalDeviceManagerID == dmID)
            {
                return;
            }
            else
            {
                runtimeModule.LocalDeviceManagerID = dmID;
                Error err = InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent.SetEntity(runtimeModule);
                if (err != Error.OK)
                {
                    Log.Info("CheckDMIDPeriodically", "Error set Entity: " + err.Code.ToString());
                    return;
                }
               
                Log.Info("CheckDMIDPeriodically", "Wrote new DM ID into module config: Device Manager ID is: " + runtimeModule.LocalDeviceManagerID);
                // Updated only after SetEntity succeeds, so a failed save is retried on the next
                // tick.
                LastDeviceManagerID = runtimeModule.LocalDeviceManagerID;
            }           
        }

        /// <summary>
        /// Reads the EntityID from dm.conf.xml in the configuration directory. It returns -1 when
        /// the file is missing, cannot be deserialized, holds -1, or any exception occurs, so
        /// callers treat -1 as "not yet available".
        /// </summary>
        private long GetLocalDMID()
        {
            string dm = Path.Combine(EnvironmentUtils.GetConfigurationDirectory(), @"dm.conf.xml");
            if (!File.Exists(dm))
            {
                Log.Info("GetLocalDMID", "File: " + dm + " does not exist. Can't read DM ID");
                return -1;
            }

            DMConfig dmconfig = null;
            FileStream fs =null;
            try
            {
                XmlSerializer xmlSerializerdm = new XmlSerializer(typeof(DMConfig));
                fs = new FileStream(dm, FileMode.Open);
                dmconfig = (DMConfig)xmlSerializerdm.Deserialize(fs);
                fs.Close();
                // Setting fs to null after the close stops the finally block from closing it a
                // second time; on an exception fs is still set and the finally block closes it.
                fs = null;

                if (dmconfig == null)
                {
                    Log.Info("GetLocalDMID", "Can't deserialize " + dm);
                    return -1;
                }
            
                if (dmconfig.EntityID == -1)
                {
                    Log.Info("GetLocalDMID", "DM ID is -1. Read again later.");
                    return -1;
                }

                return dmconfig.EntityID;
            }
            catch (Exception e)
            {
                Log.Info("GetLocalDMID", "Exception: " + e);
                return -1;
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                }
            }
        }


        /// <summary>
        /// Merges the plugins found in the DVRPlugins folder next to the entry assembly into the
        /// stored AvailablePlugins list, matched by UUID. It then makes sure SelectedPlugin names
        /// an available plugin and saves the entity. It returns false when no plugin is found, the
        /// entity cannot be loaded, or an exception occurs; a failed save is only logged and still
        /// returns true.
        /// </summary>
        public bool LoadPlugins()
        {
            try
            {
                String PluginPath = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "DVRPlugins");
                List<DVRPluginInfo> loadedPlugins = PluginLoader.LoadPlugins(PluginPath);
                if (loadedPlugins.Count == 0)
                {
                    Log.Info("LoadPlugins", "Can't find a plugin. Please check you plugin folder and install at least one plugin");
                    return false;
                }

                if (loadedPlugins.Count > 0)
                {
                    MethodResult<HeavyweightEntities.RuntimeGenericDVR> getResult
                        = EntityAgentExtensions.GetHeavyweightEntityByID<HeavyweightEntities.RuntimeGenericDVR>(
                           InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent,VaConfig.ServiceID);

                    if (getResult.Result != Error.OK || getResult.ReturnValue == null)
                    {
                        Log.Info("LoadPlugins", "GetHeavyweight failed.");
                        return false;
                    }

                    HeavyweightEntities.RuntimeGenericDVR entity = getResult.ReturnValue;
                    foreach (DVRPluginInfo info in loadedPlugins)
                    {
                        // Guid.Parse throws on a malformed PluginUUID; the exception ends the
                        // whole load through the catch below, and the method returns false.
                        GenericDVRPluginInfo configuredPluginData = entity.AvailablePlugins.Find(e => e.PluginUUID == Guid.Parse(info.DVRPlugin.PluginUUID));
                        if (configuredPluginData == null)
                        {
                            //Plugin is new for the current installation
                            configuredPluginData = new GenericDVRPluginInfo();
                            configuredPluginData.PluginManufacture = info.DVRPlugin.PluginManufacture;
                            configuredPluginData.PluginName = info.DVRPlugin.PluginName;
                            configuredPluginData.PluginUUID = Guid.Parse(info.DVRPlugin.PluginUUID);
                            configuredPluginData.PluginVersion = info.DVRPlugin.PluginVersion;
                            configuredPluginData.PluginPath = info.PluginPath;
                            configuredPluginData.NumMaximumDevices = info.DVRPlugin.ConnectionsAllowedPerProcess;
                            // A new entry starts with no used devices; UsedDeviceConsistencyCheck
                            // later corrects the count.
                            configuredPluginData.NumUsedDevices = 0;

                            foreach (DVRModel item in info.DVRPlugin.SupportedModels)
                            {
                                GenericDVRModel model = new GenericDVRModel();
                                model.DefaultIP = item.DefaultIP;
                                model.DefaultPassword = item.DefaultPassword;
                                model.DefaultPort = item.DefaultPort;
                                model.DefaultUsername = item.DefaultUsername;
                                model.ModelName = item.ModelName;
                                model.ModelID = item.ModelID;

                                configuredPluginData.SupportedDVRModels.Add(model);
                            }

                            // Stored entries whose plugin is no longer on disk are not removed by
                            // this loop, so AvailablePlugins keeps them.
                            entity.AvailablePlugins.Add(configuredPluginData);
                        }
                        else
                        {
                            //Plugin data may has changed -> update data in DB
                            configuredPluginData.PluginManufacture = info.DVRPlugin.PluginManufacture;
                            configuredPluginData.PluginName = info.DVRPlugin.PluginName;
                            configuredPluginData.PluginVersion = info.DVRPlugin.PluginVersion;
                            configuredPluginData.PluginPath = info.PluginPath;
                            configuredPluginData.NumMaximumDevices = info.DVRPlugin.ConnectionsAllowedPerProcess;

                            // The model list is rebuilt from the plugin each time, so models the
                            // plugin dropped disappear from the configuration.
                            configuredPluginData.SupportedDVRModels.Clear();
                            foreach (DVRModel item in info.DVRPlugin.SupportedModels)
                            {
                                GenericDVRModel model = new GenericDVRModel();
                                model.DefaultIP = item.DefaultIP;
                                model.DefaultPassword = item.DefaultPassword;
                                model.DefaultPort = item.DefaultPort;
                                model.DefaultUsername = item.DefaultUsername;
                                model.ModelName = item.ModelName;
                                model.ModelID = item.ModelID;

                                configuredPluginData.SupportedDVRModels.Add(model);
                            }
                        }
                    }

                    //Check lost of selected plugin. If selcted plugin ( = entity.SelectedPlugin) is not found in LoaredPlugin -> ist lost -> try to select the first plugin in list
                    if (entity.AvailablePlugins.Find(p => p.PluginUUID == entity.SelectedPlugin) == null)
                    {
                        if (entity.AvailablePlugins.Count == 0)
                        {
                            Log.Info("LoadPlugins", "No plugin selected an no installed plugins. Set Selected Plugin to null");
                            entity.SelectedPlugin = Guid.Empty;
                        }
                        else
                        {
                            Log.Info("LoadPlugins", "No plugin selected. Set selected to the first loaded plugin.");
                            // Falls back to the first entry in AvailablePlugins, which may be an
                            // older stored entry rather than one just loaded.
                            entity.SelectedPlugin = entity.AvailablePlugins[0].PluginUUID;
                        }
                        SelectedPlugin = entity.SelectedPlugin;
                    }
                    else
                    {
                        // The in-memory selection is taken from the configuration.
                        SelectedPlugin = entity.SelectedPlugin;
                    }

                    // Saved unconditionally because the merge above may have changed plugin data
                    // even when the selection is unchanged.
                    if (InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent.SetEntity(entity) != Error.OK)
                    {
                        Log.Info("LoadPlugins", "Set Entity failed");
                    }

                }

            }
            catch (Exception e)
            {
                Log.Info("LoadPlugins", "Exception: " + e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the first port at or above startPort that has no active TCP listener, or -1 when
        /// none is free up to 65535. For example, with listeners on 61000 and 61001 and startPort
        /// 61000, the first pass marks 61000 taken, then 61001 is taken, and 61002 is returned.
        /// </summary>
        private int FindNextAvailablePort(int startPort)
        {
            int p = startPort;
            bool isAvailable = true;

            Mutex portMutex = new Mutex(false, "Global/" + PortReleaseGuid);

            portMutex.WaitOne();
            try
            {
                // The listener list is read once, so ports opened during the scan are not seen.
                IPEndPoint[] listenPorts = IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners();
                do
                {
                    if (!isAvailable)
                    {
                        p++;
                        isAvailable = true;
                    }
                    foreach (IPEndPoint i in listenPorts)
                    {
                        if (i.Port == p)
                        {
                            isAvailable = false;
                            break;
                        }
                    }
                } while (!isAvailable && p < 65535);

                if (!isAvailable)
                {
                    p = -1;
                }
            }
            catch
            {
            }
            finally
            {
                portMutex.ReleaseMutex();
            }
            return p;
        }

        /// <summary>
        /// Handler for a plugin's OnConnectionClosed event. It removes the plugin under the lock
        /// and unsubscribes, so the list no longer holds the plugin and the plugin no longer
        /// references this handler.
        /// </summary>
        private void OnPluginCloseConnection(GenericDVRActivePlugin plugin)
        {
            try
            {
                if (ActivePlugins != null)
                {
                    lock (InfoRequestLock)
                    {
                        ActivePlugins.Remove(plugin);
                        plugin.OnConnectionClosed -= OnPluginCloseConnection;
                        Log.Info("SRPCCallBack", "Plugin removed. Running plugins: " + ActivePlugins.Count);
                    }
                }
            }
            catch (Exception exc)
            {
                Log.Info("OnPluginCloseConnection", "Exception: " + exc);
            }
        }

        public override MethodResult<GObject> SrpcCallBack(GObject go, long sid)
        {
            SrpcRequestObject req = SrpcRequestObject.CreateFromGObject(go);
            // Only connection-info requests are handled here; every other request goes to the base
            // class.
            if (req is GenericDVRConnectionInfoReq)
            {
                // Holding the lock across the port search, Init and Add keeps one request's work
                // from interleaving with another request, a close or an EntityChanged teardown.
                lock (InfoRequestLock)
                {
                    try
                    {
                        long vsID = (req as GenericDVRConnectionInfoReq).VideoServerEntityID;

                        // Connection ports are searched from 61000 upward.
                        int foundPort = FindNextAvailablePort(61000);

                        var newPlugin = new GenericDVRActivePlugin();
                        newPlugin.SelectedPlugin = SelectedPlugin;
                        newPlugin.VideoServerEntityID = vsID;
                        newPlugin.Port = foundPort;
                        newPlugin.InstallationID = MyInstallationGuid;
                        // A failed Init is reported to the caller as port -1, and the plugin is
                        // not added.
                        if (newPlugin.Init() == Error.OK)
                        {
                            // An existing plugin for the same VideoServerEntityID is only logged;
                            // the new plugin is still added next to it.
                            if (ActivePlugins.Find(x => x.VideoServerEntityID == newPlugin.VideoServerEntityID) != null)
                            {
                                Log.Info("SRPCCallBack", "GenericInfo Request. There is a running Plugin with an open connection for this VideoServerEntity. Please disconnect the old one first before ask for a new.");
                            }

                            //Set transformation
                            newPlugin.Srpcd.ReceiveTransformation = InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).ReceiveTransformation;
                            // The new plugin's Srpcd takes the same send and receive
                            // transformations as the installation.
                            newPlugin.Srpcd.SendTransformation = InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).SendTransformation;

                            newPlugin.OnConnectionClosed += OnPluginCloseConnection;

                            ActivePlugins.Add(newPlugin);
                            Log.Info("SRPCCallBack", "New Plugin created. Running plugins: " + ActivePlugins.Count);
                        }
                        else
                        {
                            foundPort = -1;
                            Log.Info("SRPCCallBack", "Failed to initialize GenericDVRActivePlugin");
                        }

                        Log.Info("SRPCCallBack", "ConnectionInfo: " + VaConfig.ModulIP + " Port: " + foundPort);
                        // A response is always built with the module's IP and the port, even when
                        // the port is -1.
                        SrpcResult res = new SrpcResult(new GenericDVRConnectionInfoRsp(VaConfig.ModulIP, foundPort).ToGObject());
                        MethodResult<GObject> result = new MethodResult<GObject>(res.Err, res.GObj);

                        // A port outside 61000 to 65535, such as -1 from a failed search or Init,
                        // turns the result into Error.Unknown while keeping the response object.
                        if (foundPort < 61000 || foundPort > 65535)
                        {
                            result.Result = Error.Unknown;
                        }
                        return result;
                    }
                    catch (Exception exc)
                    {
                        Log.Info("SRPCCallBack", "Exception: " + exc);
                        return new MethodResult<GObject>(Error.Unknown, null);
                    }
                }
            }
            else
            {
                return base.SrpcCallBack(go, sid);
            }
        }

        /// <summary>
        /// Reloads this module's entity by ID after a change and, if the selected plugin differs
        /// from the in-memory SelectedPlugin, shuts down every running plugin so later connections
        /// use the new selection.
        /// </summary>
        protected override void EntityChanged()
        {
            base.EntityChanged();

            Log.Info("EntityChanged", "DVR RE Entity changed.");

            MethodResult<HeavyweightEntities.RuntimeGenericDVR> getResult
                        = EntityAgentExtensions.GetHeavyweightEntityByID<HeavyweightEntities.RuntimeGenericDVR>(
                           InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent, ID);

            if (getResult == null)
            {
                Log.Info("EntityChanged", "GetHeavyweightEntityByID returned null");
                return;
            }
            if (getResult.Result != Error.OK)
            {
                Log.Info("EntityChanged", "GetHeavyweightEntityByID failed: " + getResult.Result);
                return;
            }
            if (getResult.ReturnValue == null)
            {
                Log.Info("EntityChanged", "GetHeavyweightEntityByID failed. ReturnValue is null ");
                return;
            }

            if (SelectedPlugin != getResult.ReturnValue.SelectedPlugin)
            {
                GenericDVRActivePlugin[] runningPlugins;
                lock (InfoRequestLock)
                {
                    // The list is copied and cleared under the lock so that new requests see an
                    // empty list right away.
                    runningPlugins = ActivePlugins.ToArray();
                    ActivePlugins.Clear();
                }
                // Teardown runs outside the lock; OnPluginCloseConnection takes the same lock and,
                // because the list is already cleared, its Remove finds nothing.
                foreach (GenericDVRActivePlugin plugin in runningPlugins)
                {
                    plugin.DeletePlugin();
                    // Each plugin is deleted, sent an error, then disposed, in that order.
                    plugin.SendError(new Error(Error.Unknown.Code));
                    plugin.Dispose();
                }

                // Updated only after all old plugins are torn down, so a request that arrives
                // later starts with the new plugin.
                SelectedPlugin = getResult.ReturnValue.SelectedPlugin;
            }
        }
    }
}
