/*
 * Runs a server-extension module: it connects to a core server as a service, keeps its own runtime
 * entity there up to date, hosts a list of devices, and answers the SRPC requests that the core
 * sends to it. StartVideoAnalysisModul runs Init and then loops over ConnectAsService, first with
 * the preferred server and then with the master server, until one accepts. Each successful connect
 * goes through login, listening, config write-back, entity creation, device cleanup and
 * registration. Later calls come in through SrpcCallBack,
 * InstallationManagerConnectionStateChanged and OnEntityChanged, and they share the Devices list,
 * StartingIDs, the MyState flags, MyInstallationGuid and IsShuttingDown. Subclasses add
 * type-specific behaviour by overriding the empty virtual template methods, and
 * StopVideoAnalysisModul undoes the setup in reverse order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.DataAccess;
using SolneDor.Media;
using SolneDor.Media.Editbox;
using SolneDor.Media.Streaming;
using SolneDor.ACSPluginAPI;
using SolneDor.VcaApi;
using SolneDor.DVRPluginAPI;
using SolneDor.GatewayService;

namespace SolneDor.VersatileApplicationBase
{
    /// <summary>
    /// Versatile Application Base Class
    /// </summary>
    public class VersatileApplicationBaseClass
    {
        #region Static members

        /// <summary>
        /// Name of resource file
        /// </summary>
        public static string Resname = $"{typeof(VersatileApplicationBaseClass).Namespace}.VAResources";

        /// <summary>
        /// Resource manager
        /// </summary>
        public static ResourceManager Resources = new ResourceManager(Resname, typeof(VersatileApplicationBaseClass).Assembly);

        /// <summary>
        /// Logger
        /// </summary>
        private static readonly Logger Log = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        #region Instance members

        /// <summary>
        /// Configuration ID
        /// </summary>
        protected long ConfigID = -1;

        /// <summary>
        /// Entity ID of this module
        /// </summary>
        protected long ID = -1;

        /// <summary>
        /// Server RE Type
        /// </summary>
        public EntityType ReType;
        /// <summary>
        /// Device Type
        /// </summary>
        public EntityType DeviceType;

        /// <summary>
        /// Versatile Application Configuration
        /// </summary>
        public VersatileApplicationConfig VaConfig;

        /// <summary>
        /// Object for connection with _Skylines core
        /// </summary>
        public SrpcDispatcher Srpcd = new SrpcDispatcher();
        /// <summary>
        /// MediaAgent id for ReMediaObjects, /SMedia -> 108
        /// </summary>
        public long MediaID = 108;

        /// <summary>
        /// List of all devices running with this module.
        /// </summary>
        public List<ExtensionDevice> Devices = new List<ExtensionDevice>();

        /// <summary>
        /// List all devices start event received and not finished yet.
        /// </summary>
        public List<long> StartingIDs = new List<long>();

        /// <summary>
        /// The state of the RE
        /// </summary>
        public ServerExtensionState MyState;

        /// <summary>
        /// Flag for stopping all threads
        /// </summary>
        public bool StopAllThreads;

        /// <summary>
        /// Path of key file of VA ModuleName
        /// </summary>
        public string KeyFilePath = "";

        /// <summary>
        /// Result of Config which reads from CoreServer
        /// </summary>
        protected IList<HeavyweightEntity> ResultConfig;

        /// <summary>
        /// Reason for Status
        /// </summary>
        public ErrorCode ReStatus;
        /// <summary>
        /// Shuting down this extension
        /// </summary>
        protected bool IsShuttingDown;

        /// <summary>
        /// Image version (Host version) of module
        /// </summary>
        protected string ImageVersion = "";
        /// <summary>
        /// Flag, if event trigger
        /// </summary>
        protected bool HandlingTrigger;
        /// <summary>
        /// Indexes of devices whose restart is still running. The list is locked on itself, so a
        /// second RestartDevice call for the same index returns at once instead of disposing that
        /// device twice at the same time.
        /// </summary>
        private List<int> RestartList = new List<int>();

        /// <summary>
        /// Fires every second and sweeps Devices, removing entries whose Done flag is set.
        /// StartVideoAnalysisModul starts it and attaches its handler.
        /// </summary>
        private System.Timers.Timer TimerCheckDevicesDone = new System.Timers.Timer(1000);

        /// <summary>
        /// Lets only one entity-changed or entity-deleted event at a time walk and modify Devices
        /// in OnEntityChanged.
        /// </summary>
        private object LockObject = new object();

        /// <summary>
        /// Installation ID which is valid for all used methods;
        /// </summary>
        public Guid MyInstallationGuid = Guid.Empty;

        /// <summary>
        /// Timer to check regularly (in minutes) if the module is registered on the server
        /// </summary>
        private System.Timers.Timer ReregisterTimer = new System.Timers.Timer(1000 * 20);

        /// <summary>
        /// Last registration time stamp for resgister timer
        /// </summary>
        private DateTime LastGetStatusFromCore;

        /// <summary>
        /// Lets only one TriggerActionReq at a time run the device trigger handlers in
        /// SrpcCallBack.
        /// </summary>
        private object TriggerLock = new object();

        /// <summary>
        /// Constructor set varibale config
        /// </summary>
        /// <param name="configID">If a template configuration should be load it could need a Id to load (default = -1)</param>
        public VersatileApplicationBaseClass(int configID, IConfigFactory configFactory)
        {
            // Every connection setting used later comes from this object: server and master
            // address, module IP and ports, and service ID. WriteConfigIfNecessary and
            // EntityChanged can overwrite some of these values and persist them.
            this.VaConfig = configFactory.Create(configID);
        }

        /// <summary>
        /// Template method to get image version property
        /// </summary>
        public virtual void GetImageVersion()
        {
            //no Implementation.
        }

        /// <summary>
        /// Start RE with declared container and devices.
        /// </summary>
        public virtual void StartVideoAnalysisModul()
        {
            // An exception from Init or from the connect loop is logged and rethrown, so
            // StartWithoutBeingStartedByServer runs only after a successful connection.
            try
            {
                // Init sets up the dispatcher thread, the task pool and status logging before any
                // connection attempt, so that callbacks from the first connection already find
                // them in place.
                Init();

                // From here on, devices whose Done flag is set are dropped from Devices about once
                // per second, for the whole life of the module.
                this.TimerCheckDevicesDone.Enabled = true;
                this.TimerCheckDevicesDone.Start();
                this.TimerCheckDevicesDone.Elapsed += TimerCheckDevicesDone_Elapsed;

                // The loop has no attempt limit. It ends only when a connection succeeds or an
                // exception leaves the method, and each failed round waits 5 seconds before trying
                // both servers again.
                bool fail = true;
                while (fail)
                {
                    // The preferred server is tried first. ConnectAsService returns false at once
                    // for a blank host, so an empty ServerIP goes straight to the master server.
                    if (ConnectAsService(this.VaConfig.ServerIP, this.VaConfig.ServerPort))
                    {
                        fail = false;
                        this.MyState |= ServerExtensionState.CONNECTED;

                        // The event handlers are attached only after a successful connect, so
                        // connection-state changes and heavyweight events reach this instance only
                        // from then on.
                        InstallationManager.GetInstance().ConnectionStateChanged += InstallationManagerConnectionStateChanged;
                        InstallationManager.GetInstance().HeavyweightEventReceived += VersatileApplicationBaseClass_HeavyweightEventReceived;

                        // Subclass hook, called once the connection exists so that an override can
                        // query the server.
                        GetImageVersion();

                        // Every 20 seconds ReconnectTimer_Elapsed checks how long ago the core
                        // last asked for the status, and registers again if the core has been
                        // silent too long.
                        ReregisterTimer.Elapsed += ReconnectTimer_Elapsed;
                        ReregisterTimer.Enabled = true;
                        ReregisterTimer.Start();
                    }
                    else
                    {
                        // Fallback path: the master server is tried in the same round, right after
                        // the preferred server has failed.
                        if (ConnectAsService(this.VaConfig.MasterServerIP, this.VaConfig.MasterServerPort))
                        {
                            fail = false;
                            this.MyState |= ServerExtensionState.CONNECTED;

                            InstallationManager.GetInstance().ConnectionStateChanged += InstallationManagerConnectionStateChanged;
                            InstallationManager.GetInstance().HeavyweightEventReceived += VersatileApplicationBaseClass_HeavyweightEventReceived;

                            GetImageVersion();
                        }
                        // Both servers refused in this round. The error is logged and the loop
                        // goes on after the pause below.
                        if (fail) Log.Error("StartVideoAnalysisModul", "Can not connect as service, check Core-Services and your network!");
                        else
                        {
                            // The re-register timer is also started here, when the first attempt
                            // failed and the master server then accepted.
                            ReregisterTimer.Enabled = true;
                            ReregisterTimer.Start();
                            ReregisterTimer.Elapsed += ReconnectTimer_Elapsed;
                        }
                    }

                    // The pause happens only after both servers failed, so that retries do not
                    // hammer an unreachable core.
                    if (fail)
                    {
                        Thread.Sleep(5000);
                    }
                }
            }
            catch (Exception e)
            {
                // The exception goes back to the caller, and the module stays unconnected.
                Log.Info("StartVideoAnalysisModul", "Exception: " + e);
                throw;
            }

            // Subclass hook that runs once the module is connected and registered.
            StartWithoutBeingStartedByServer();

        }

        private void ReconnectTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The core normally sends GetStatusReq on a regular basis, and SrpcCallBack records
            // the time of each one. For example, if the last request came 130 s ago, 130 s is at
            // least 2 minutes and the module registers again. LastGetStatusFromCore starts at its
            // default value, so every tick re-registers until the first GetStatusReq arrives.
            if (DateTime.Now.Subtract(this.LastGetStatusFromCore) >= TimeSpan.FromMinutes(2))
            {
                // The returned error is not checked here. A failed attempt is simply tried again
                // on a later tick while the core stays silent.
                RegisterAtCoreServer();
            } 
        }

        /// <summary>
        /// Use for special version.
        /// </summary>
        protected virtual void StartWithoutBeingStartedByServer()
        {
        }

        /// <summary>
        /// Stop RE.
        /// </summary>
        public void StopVideoAnalysisModul()
        {
            // This is set first so that SrpcCallBack, EntityChanged and OnEntityChanged ignore
            // start, stop, trigger and entity events while the module is being torn down.
            IsShuttingDown = true;

            Log.Info("StopVideoAnalysisModul", "Trying to shut down module...");

            // This is a shared flag only. Nothing in this class waits for threads to react to it.
            StopAllThreads = true;

            // The timer is stopped before deregistering, so that a tick cannot register the module
            // again while it disconnects.
            ReregisterTimer.Stop();
            // The devices are disposed, but their entries stay in Devices. DisconnectAsService
            // then walks the same list to deregister each device ID.
            StoppDevices();

            // Disconnect the connection to the CoreServer.
            DisconnectAsService();

            // Clears every state flag at once.
            this.MyState = 0;

            // The dispatcher is disposed last, because DisconnectAsService still uses it to
            // deregister the service IDs.
            Srpcd.Dispose();

            Log.Info("StopVideoAnalysisModul", "VA Service has been normally stopped by user or VA service.");
            Log.Info("StopVideoAnalysisModul", "Good Bye.");
        }

        /// <summary>
        /// Stops the versatile application.
        /// </summary>
        public virtual void StoppDevices()
        {
            // Each device has its own try block, so one device whose Dispose throws does not keep
            // the others from being disposed. The outer catch only covers errors while walking the
            // list itself.
            try
            {
                // Setting this also covers subclasses that call StoppDevices on their own, outside
                // of StopVideoAnalysisModul.
                IsShuttingDown = true;
                foreach (var oDevice in Devices)
                {
                    try
                    {
                        oDevice.Dispose();
                    }
                    catch (Exception e)
                    {
                        Log.Error("StoppDevices", "Error stopping Devices:" + e);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Info("StoppDevices", "Exception while stopping devices. Exception: " + e);
            }
        }

        #region private methods

        private void Init()
        {
            // Must run before the first connection, because callbacks from InstallationManager may
            // rely on the dispatcher thread set here.
            DelegateUtils.SetDispatcherThread();
            // Enable processing of 120 tasks parallel to avoid deadlocks in some extension
            BoostTaskPool.IncreaseWorkerTasksCount();

            // Log some module specific information when logging system status
            SystemStatusLogging.RegisterLogInformation(LogModuleInformation);
        }

        private IEnumerable<string> LogModuleInformation()
        {
            // An iterator: the lines are built only when the status logger enumerates the result,
            // so they show the live device count. For example, two devices yield three lines: this
            // summary and two indented device lines.
            var lines = $"Module config id: {this.ConfigID}, type {this.ReType}, {this.Devices.Count} devices, last getStatus: {this.LastGetStatusFromCore}";

            yield return lines;

            foreach (var device in Devices)
            {
                yield return "  " + device.GetDeviceInformation();
            }
        }

        /// <summary>
        /// Checks if this RE is registered in the _Skylines Core
        /// </summary>
        private bool CheckReg()
        {
            // Asks the core to locate this module's own service ID. A failure is only logged, and
            // RegisterAtCoreServer ignores the result.
            MethodResult<LocateServiceResult> apool = InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent.LocateService(this.VaConfig.ServiceID);
            if (apool.Result != Error.OK)
            {
                Log.Error("CheckReg", apool.Result.ToString());
                return false;
            }

            return true;
        }

        private string ResolveFirst(string dnsName)
        {
            // Resolves a host name to its first DNS address. If the name yields no addresses or
            // the lookup throws, the name comes back unchanged, and the caller then uses it as
            // given.
            try
            {
                string[] ips = Resolver(dnsName);
                if (ips.Length > 0)
                {
                    return ips[0];
                }
                return dnsName;
            }
            catch
            {
                return dnsName;
            }
        }

        private string[] Resolver(string dnsName)
        {
            // All address families that DNS returns are kept in their order, so the first entry
            // can be IPv4 or IPv6.
            IPHostEntry ipHost = Dns.GetHostEntry(dnsName);
            string[] ipArr = new string[ipHost.AddressList.Length];

            for (var i = 0; i < ipHost.AddressList.Length; i++)
            {
                ipArr[i] = ipHost.AddressList[i].ToString();
            }

            return ipArr;
        }

        void TimerCheckDevicesDone_Elapsed(object sender, EventArgs args)
        {
            // Runs on the timer thread and reads each device's Done flag.
            for (int i = 0; i < Devices.Count; i++)
            {
                if (Devices[i].Done)
                {
                    Devices.RemoveAt(i);
                }
            }
        }


        /// <summary>
        /// Restart device with index
        /// </summary>
        public void RestartDevice(int number)
        {
            // Checking and adding happen under one lock, so two callers cannot both pass the check
            // for the same index.
            lock (RestartList)
            {
                if (RestartList.Contains(number))
                {
                    Log.Info("RestartDevice", "Restart in process...");
                    return;
                }
                RestartList.Add(number);
            }

            try
            {
                // number is a position in Devices, not an entity ID. An index that is out of range
                // throws and is caught below.
                Log.Info("RestartDevice", string.Format("Channel {0} restarting.", Devices[number].DeviceConfig.Name));

                // The device is only disposed here. OnEntityChanged removes the entry from Devices
                // itself, right after calling this method.
                Devices[number].Dispose();
            }

            catch (Exception e)
            {
                Log.Error("RestartDevice", "Error stopping Devices: " + e);
            }
            finally
            {
                // Runs even when Dispose throws. Without it, the index would stay marked, and
                // every later restart of that index would return early.
                lock (RestartList)
                {
                    RestartList.Remove(number);
                }
            }
        }

        /// <summary>
        /// Should be overridden to get list of event types on which entity can raise events.
        /// </summary>
        /// <param name="subscribedTypes">The types this server extension receives events for.</param>
        protected virtual void ChangeSubscribedEventTypes(List<long> subscribedTypes)
        {
        }

        private bool ConnectAsService(string host, int port)
        {
            // A blank host lets StartVideoAnalysisModul fall back to the master server without
            // logging an exception.
            if (string.IsNullOrWhiteSpace(host))
            {
                return false;
            }

            string psHost = host;
            int psPort = port;
            // These are the module's own listening address and port, which it passes to the core
            // so the core can reach it. Port is the local streaming port, set again further down.
            int sPort = this.VaConfig.ModulPort;
            int listenStreamPort = this.VaConfig.Port;
            string sIP = this.VaConfig.ModulIP;

            // A value that is not an IP literal is treated as a DNS name and replaced by its first
            // resolved address. The same is done for the module's own IP next.
            try { IPAddress.Parse(psHost); }
            catch { psHost = ResolveFirst(psHost); }

            try { IPAddress.Parse(sIP); }
            catch { sIP = ResolveFirst(sIP); }

            Error result;
            var installationManager = InstallationManager.GetInstance();

            InstallationFacade installation = null;
            IEntityAgent entityAgent = null;

            try
            {
                Log.Info("ConnectAsService", "Trying to contact SolneDor CoreServer at " + psHost);

                // Each attempt builds a new dispatcher, so the one from a failed earlier attempt
                // is disposed first to free its resources.
                if (this.Srpcd != null)
                {
                    this.Srpcd.Dispose();
                }

                SrpcRequestObject.RegisterHashedRequestNames();
                this.Srpcd = new SrpcDispatcher();

                // Passed by ref, because InitService can change it. Its ServiceID is logged
                // afterwards and copied into the config by WriteConfigIfNecessary.
                var login = new ServiceLoginInfo
                {
                    Name = this.VaConfig.Name,
                    SolneDorHost = psHost,
                    SolneDorPort = psPort,
                    ServiceHost = sIP,
                    ServicePort = sPort,
                    ServiceID = this.VaConfig.ServiceID,
                };

                // On success, ReturnValue is the installation GUID. Every later core call looks up
                // the installation through that GUID.
                var oRes = installationManager.InitService(ref login, this.Srpcd, this.ChangeSubscribedEventTypes);
                if (oRes.Result != Error.OK)
                {
                    this.Srpcd.Dispose();
                    Log.Error("ConnectAsService", oRes.Result.ToString());
                    return false;
                }

                Log.Info("ConnectAsService", $"Successfully connected to SolneDor CoreServer at {psHost}, ServiceID {login.ServiceID.FormatAsIDWithOriginalValue()}");

                try
                {
                    MyInstallationGuid = oRes.ReturnValue;
                    // The dispatcher must listen on the module's IP and port before the core can
                    // send requests to it. If the port cannot be bound, this attempt ends and the
                    // retry loop takes over.
                    if (this.Srpcd.StartListen(IPAddress.Parse(sIP), sPort) != Error.OK)
                    {
                        this.Srpcd.Dispose();
                        this.Srpcd = null;
                        Log.Error("ConnectAsService", " Waiting for 30 seconds, because port for this connection is blocked or another network error appeared.");
                        return false;
                    }

                    // The installation and its entity agent are kept in locals for the rest of
                    // this attempt, including the announce task started later.
                    installation = installationManager.GetInstallation(MyInstallationGuid);
                    entityAgent = installation.EntityAgent;

                    // The server addresses and service ID reported by the core are saved to the
                    // local config, so later starts use them.
                    WriteConfigIfNecessary(installation, login);
                }
                catch (Exception ex)
                {
                    // A failed attempt tears down the half-made installation, so the next attempt
                    // starts from nothing.
                    DisconnectInstallation();
                    Log.Error("ConnectAsService", $"{ex.GetType().Name} in srpcd init or write config: {ex}");
                    return false;
                }

                // OnEntityChanged compares event source IDs with this value to tell changes of the
                // module's own entity from device changes.
                this.ID = VaConfig.ServiceID;

                var resultCheck = entityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(this.VaConfig.ServiceID);
                result = resultCheck.Result;
                HeavyweightEntity entity = resultCheck.ReturnValue;
                // The entity is treated as missing when the lookup fails or returns nothing. In
                // that case a new runtime entity of the matching type is built and added.
                if (result != Error.OK || entity == null)
                {
                    entity = this.GetEntityFromReType(entity);
                    entity.ID = this.VaConfig.ServiceID;

                    string entityName = this.VaConfig.Name;
                    // The machine name is appended only if it is not already part of the name. For
                    // example, a module named "LPR" on machine "HOSTA" becomes "LPR HOSTA", and
                    // "LPR HOSTA" stays as it is.
                    if (!(this.VaConfig.Name.Contains(Environment.MachineName)))
                    {
                        // append machine name to the module name, to be able to identify multiple of the same ex: LPR_bak
                        entityName = $"{this.VaConfig.Name} {Environment.MachineName}";
                    }

                    entity.Name = entityName;
                    entity.Type = this.ReType;
                    entity.MediaID = this.MediaID;
                    entity.InstallationID = this.MyInstallationGuid;

                    // An error from adding the entity is only logged, and the connect attempt
                    // continues.
                    result = entityAgent.AddEntityWithoutPhysicalParent(entity, 108, -1);
                    if (result != Error.OK)
                    {
                        Log.Error("ConnectAsService 2", result.ToString());

                    }
                    //AV specific part
                    if (this.ReType == EntityType.runtimevcaapi)
                    {
                        // The server creates part of this runtime entity after it has been added.
                        // This call polls until the entity can be read and then stores the plugin
                        // details on it.
                        GetValueForVcaApi(ref entity);
                    }

                }
                else if (this.ReType == EntityType.runtimevcaapi)
                {
                    // For an entity that already exists, the plugin details are written only when
                    // GetVcaApiSpecificChanges reports a changed plugin path.
                    if (GetVcaApiSpecificChanges(ref entity))
                    {
                        result = entityAgent.SetEntity(entity);

                        if (result != Error.OK)
                        {
                            Log.Error("ConnectAsService", result.ToString());
                        }
                    }
                }

                // need to set TCP streaming port for live video to our value again after test connection
                ConfigurationManager.Conf.StreamingPort = listenStreamPort;

                // we first need to deregister all of our devices because possibly we have been a device before and are reregistering now.
                DeregisterDevices();

                // From here on, requests for the module's service ID are routed to SrpcCallBack.
                RegisterAtSrpcDispatcher();

                try
                {
                    // RegisterAtCoreServer runs only when the subclass setup succeeded. The result
                    // decides whether this connect attempt counts as successful.
                    result = SubclassInit();

                    if (result == Error.OK) result = RegisterAtCoreServer();
                }
                catch (Exception ex)
                {
                    DisconnectInstallation();
                    Log.Error("ConnectAsService", $"{ex.GetType().Name} in SubclassInit: {ex}");
                    return false;
                }

            }
            catch (Exception ex)
            {
                // Any other exception also tears the installation down, so the retry loop in
                // StartVideoAnalysisModul starts from a clean state.
                DisconnectInstallation();
                Log.Error("ConnectAsService", $"{ex.GetType().Name}: {ex}");
                return false;
            }

            if (result == Error.OK)
            {
                // Announces the module's startup to the core, with this module's ID as the event
                // source.
                var ev = new HeavyweightEvent(InstallationManager.GetNextId(MyInstallationGuid), EventType.extensionstartup, this.ID, -1, DateTime.Now);
                // start doing this in the background because we don't care if the CoreServer is up to date before we can initialize our devices
                Task.Factory.StartNew(() => installation.Announce(ev));
                // Subclass hook, called only after a successful registration.
                this.InitProxies();

                ////AV specific
                if (this.ReType == EntityType.aVExportService)
                {
                    // The cast yields null for any class that is not an AvExportWorker, and then
                    // nothing is done.
                    var avExportWorker = this as AvExportWorker;

                    if (null != avExportWorker)
                    {
                        avExportWorker.SetInstallationID(MyInstallationGuid);
                    }
                }

                // check if RE is an entity with gateway settings
                if (this.VaConfig.ServiceID > -1)
                {
                    switch (this.ReType)
                    {
                        case EntityType.runtimevideoanalysis:
                        case EntityType.runtimevcapipeline:
                        case EntityType.lpr:
                        case EntityType.alarmmanager:
                        case EntityType.runtimevcaapi:
                        case EntityType.analyticsServer:
                        case EntityType.genericaccesscontrol:
                            // These runtime types keep the last used IP and config ID on their
                            // server entity. The entity is written only when a value differs, for
                            // example when ModulIP has changed since the last start. A read that
                            // fails is skipped quietly.
                            var resultEntity = entityAgent.GetHeavyweightEntityByID<RuntimeVersatileApplication>(this.VaConfig.ServiceID);

                            if (resultEntity.Result == Error.OK
                                && ((!resultEntity.ReturnValue.LastIP.Equals(VaConfig.ModulIP))
                                    || resultEntity.ReturnValue.LastConfigID != VaConfig.ConfigID))
                            {
                                resultEntity.ReturnValue.LastConfigID = VaConfig.ConfigID;
                                resultEntity.ReturnValue.LastIP = VaConfig.ModulIP;
                                entityAgent.SetEntity(resultEntity.ReturnValue);
                            }
                            break;
                        case EntityType.gatewayService:
                            // For the gateway type, the Enabled flag stored on the server entity
                            // is copied to the Starter instance.
                            var resGateway = entityAgent.GetHeavyweightEntityByID<RuntimeGatewayService>(this.VaConfig.ServiceID);

                            if (resGateway.Result == Error.OK)
                            {
                                var gateway = this as Starter;
                                if (gateway != null)
                                {
                                    gateway.Enabled = resGateway.ReturnValue.Enabled;
                                }
                            }
                            break;
                    }
                }
            }
            else
            {
                // disconnect in case of firewall does not allow us to make a differentiation between connection problem to the server and proper shut down
                DisconnectInstallation();
            }

            return result == Error.OK;
        }

        private void WriteConfigIfNecessary(InstallationFacade installation, ServiceLoginInfo login)
        {
            // The master and preferred locations are checked only when the core reported them. The
            // config file is written at most once, and only if any value changed.
            bool configChanged = false;
            if (installation.CoreServiceMasterLocation != null)
            {
                if (UpdateValueIfDifferent(ref this.VaConfig.MasterServerIP, installation.CoreServiceMasterLocation.ServiceHost))
                {
                    configChanged = true;
                }

                if (UpdateValueIfDifferent(ref this.VaConfig.MasterServerPort, installation.CoreServiceMasterLocation.ServicePort))
                {
                    configChanged = true;
                }
            }

            if (installation.PreferredCoreServiceLocation != null)
            {
                if (UpdateValueIfDifferent(ref this.VaConfig.ServerIP, installation.PreferredCoreServiceLocation.ServiceHost))
                {
                    configChanged = true;
                }

                if (UpdateValueIfDifferent(ref this.VaConfig.ServerPort, installation.PreferredCoreServiceLocation.ServicePort))
                {
                    configChanged = true;
                }
            }

            if (UpdateValueIfDifferent(ref this.VaConfig.ServiceID, login.ServiceID))
            {
                configChanged = true;
            }

            if (configChanged)
            {
                this.VaConfig.Write();
            }
        }

        private bool UpdateValueIfDifferent(ref string storedString, string newString)
        {
            // The stored string must not be null, because Equals is called on it. A null new value
            // counts as a change.
            if (!storedString.Equals(newString))
            {
                storedString = newString;
                return true;
            }
            return false;
        }

        private bool UpdateValueIfDifferent(ref int storedValue, int newValue)
        {
            // Returns whether the stored value was replaced, so the caller can collect changes
            // before writing the config once.
            if (storedValue != newValue)
            {
                storedValue = newValue;
                return true;
            }
            return false;
        }

        private bool UpdateValueIfDifferent(ref long storedValue, long newValue)
        {
            if (storedValue != newValue)
            {
                storedValue = newValue;
                return true;
            }
            return false;
        }

        private void DisconnectInstallation()
        {
            // If no installation exists for the current GUID, this does nothing.
            InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(MyInstallationGuid);
            if (installation != null)
            {
                installation.Disconnect();
                installation.Dispose();
            }
        }

        /// <summary>
        /// Sub constructor
        /// </summary>
        protected virtual Error SubclassInit()
        {
            // The base version always succeeds, so registration goes ahead.
            return Error.OK;
        }

        /// <summary>
        /// check entity and get Vca Api specific infos
        /// since this runtime gets created in the module we need to wait a little bit for the server to create it
        /// </summary>
        /// <param name="myEntity"></param>
        private void GetValueForVcaApi(ref HeavyweightEntity myEntity)
        {
            Error resultCheck = Error.Unknown;
            // Polls up to 9 times, for i from 0 to 8, sleeping before each read. The loop stops at
            // the first successful read.
            for (int i = 0; i <= 8; i++)
            {
                ThreadUtils.SleepAfterCreateNewEntity();

                var installation = InstallationManager.GetInstance().GetInstallation(this.MyInstallationGuid);
                resultCheck = installation.EntityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(myEntity.ID).Result;

                if (resultCheck == Error.OK)
                {
                    break;
                }
            }

            if (resultCheck != Error.OK)
            {
                // Once all tries fail, the plugin details are not written.
                Log.Error("ConnectAsService", "Failed to retrieve newlay added API runtime entity from server");
            }
            else
            {
                // Only a VideoAnalyticsGeneric subclass has a plugin to describe. For other
                // classes nothing more happens.
                var vca = this as VideoAnalyticsGeneric;

                //VAGeneric
                if (null != vca)
                {
                    // If the plugin fails to load, the method returns without writing the entity.
                    if (vca.LoadPlugin() != Error.OK)
                    {
                        return;
                    }

                    ApiDevice vcaApiDev = vca.GetPlugin;

                    if (null != vcaApiDev)
                    {
                        try
                        {
                            // If the entity is not a RuntimeVcaApi, the cast yields null and
                            // SetEntity still writes it unchanged.
                            var hwVcaApi = myEntity as RuntimeVcaApi;

                            if (null != hwVcaApi)
                            {
                                hwVcaApi.PluginManufacturer = vcaApiDev.PluginManufacture;
                                hwVcaApi.PluginType = vcaApiDev.PluginName;
                                hwVcaApi.PluginVersion = vcaApiDev.PluginVersion;
                            }

                            if (InstallationManager.GetInstance().GetInstallation(this.MyInstallationGuid).EntityAgent.SetEntity(myEntity) != Error.OK)
                            {
                                Log.Error("ConnectAsService", "Call to SetEntity failed.");

                            }
                        }
                        catch (Exception e)
                        {
                            Log.Error("ConnectAsService", "Can not store plugin information to entity. Exception: " + e);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// gets Vca Api specific changes
        /// </summary>
        /// <param name="myEntity"></param>
        /// <returns></returns>
        private bool GetVcaApiSpecificChanges(ref HeavyweightEntity myEntity)
        {
            // Returns true only when the plugin path differs from the stored one, a plugin object
            // exists, and its details were copied. The caller writes the entity only in that case.
            var hwVcaApi = myEntity as RuntimeVcaApi;
            var vca = this as VideoAnalyticsGeneric;

            //VAGeneric
            if (null != vca && null != hwVcaApi && !hwVcaApi.PluginPath.Equals(vca.PluginPath))
            {
                // The path is updated in memory even when no plugin object exists. The method then
                // returns false, so nothing is written.
                hwVcaApi.PluginPath = vca.PluginPath;
                ApiDevice vcaApiDev = vca.GetPlugin;

                if (null != vcaApiDev)
                {
                    try
                    {
                        hwVcaApi.PluginManufacturer = vcaApiDev.PluginManufacture;
                        hwVcaApi.PluginType = vcaApiDev.PluginName;
                        hwVcaApi.PluginVersion = vcaApiDev.PluginVersion;

                        return true;
                    }
                    catch (Exception e)
                    {
                        Log.Error("Connect As Service", "Cann not store plugin information to entity. Exception: " + e);
                    }
                }
                else
                {
                    Log.Warn("Connect As Service", "No plugin loaded");
                }
            }

            return false;
        }


        /// <summary>
        /// ReType holds one value, so at most one branch replaces the entity. For a type with no
        /// branch, the passed-in entity comes back unchanged.
        /// </summary>
        private HeavyweightEntity GetEntityFromReType(HeavyweightEntity myEntity)
        {
            // SS-221289, no idea why a sendEvent case creates a new TranscondingGateway,
            // also the deeper reason here does not seem to be sendEvent but instead the invocation with absolut path with no leading '/'
            // which causes the loss of the plain operation value "transcondinggateway"
            if (this.ReType == EntityType.transcondinggateway)
            {
                myEntity = new RuntimeTranscondingGateway();
            }

            if (this.ReType == EntityType.lpr)
            {
                myEntity = new RuntimeLPR();
            }

            if (this.ReType == EntityType.runtimevideoanalysis)
            {
                myEntity = new RuntimeVideoAnalysis();
            }

            if (this.ReType == EntityType.gatewayService)
            {
                myEntity = new RuntimeGatewayService();
                // The gateway ports and SOAP address come from the config only when it is a
                // VaConfigGatewayService. In that case the new entity is also marked as enabled.
                var settings = this.VaConfig as VaConfigGatewayService;
                if (settings != null)
                {
                    ((RuntimeGatewayService)myEntity).SoapIP = settings.SoapIP;
                    ((RuntimeGatewayService)myEntity).RtspPort = settings.RtspPort;
                    ((RuntimeGatewayService)myEntity).SoapPort = settings.SoapPort;
                    ((HeavyweightEntity)(RuntimeGatewayService)myEntity).Enabled = true;
                }
            }

            //AV specific
            if (this.ReType == EntityType.aVExportService)
            {
                myEntity = new AVExportService();
            }

            if (this.ReType == EntityType.runtimevcaapi)
            {
                myEntity = new RuntimeVcaApi();

                // Stores the plugin path of the running VideoAnalyticsGeneric, so
                // GetVcaApiSpecificChanges can later detect a changed path.
                var vca = this as VideoAnalyticsGeneric;

                if (null != vca)
                {
                    ((RuntimeVcaApi)myEntity).PluginPath = vca.PluginPath;
                }
            }

            if (this.ReType == EntityType.runtimevcapipeline)
            {
                myEntity = new RuntimeVcaPipeline();
            }

            if (this.ReType == EntityType.runtimegenericdvr)
            {
                myEntity = new RuntimeGenericDVR();
            }

            if (this.ReType == EntityType.alarmmanager)
            {
                myEntity = new RuntimeAlarmManagerExtension();
            }

            if (this.ReType == EntityType.genericaccesscontrol)
            {
                myEntity = new RuntimeGenericAccessControl();
            }

            if (this.ReType == EntityType.analyticsServer)
            {
                myEntity = new RuntimeAnalyticsServer();
            }

            return myEntity;
        }

        private void RegisterAtSrpcDispatcher()
        {
            // Requests for the module's own service ID are now passed to SrpcCallBack.
            this.Srpcd.RegisterServiceID(this.VaConfig.ServiceID, this.SrpcCallBack);
        }

        private Error RegisterAtCoreServer()
        {
            // register service at _Skylines Core
            var watch = new Stopwatch();
            // The registration call is timed so that a slow answer from the core is visible in the
            // log.
            watch.Restart();

            var registerServiceError = InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent.RegisterService(this.VaConfig.ServiceID, this.ReType, this.VaConfig.ModulIP, this.VaConfig.ModulPort);
            watch.Stop();

            // Any registration that takes longer than 20 ms is logged as a warning. It still
            // counts as a success.
            if (watch.ElapsedMilliseconds > 20)
            {
                // write into trace file to investigate problems while registering into core
                Log.Warn("Register", $"{watch.ElapsedMilliseconds}ms for register");
            }

            if (registerServiceError == Error.OK)
            {
                Log.Info("RegisterAtCoreServer", "Successfully registered at CoreServer");
            }
            else
            {
                Log.Error("RegisterAtCoreServer", "RegisterService: " + registerServiceError);
                // The failed registration's error number is stored as the module's status in the
                // core, and the remaining steps are skipped.
                InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent.SetStatus(this.VaConfig.ServiceID, registerServiceError.Number);
                return registerServiceError;
            }

            // Subscribing to events can fail without stopping registration. The error is logged,
            // and the status is still set to 0 below.
            registerServiceError = InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EventAgent.SetService(this.Srpcd, this.VaConfig.ServiceID, this.ChangeSubscribedEventTypes);
            if (registerServiceError == Error.OK)
            {
                Log.Info("RegisterAtCoreServer", "Successfully subscribed at CoreServer");
            }
            else
            {
                Log.Error("RegisterAtCoreServer", "SetService: " + registerServiceError);
            }

            // The result is not used, but CheckReg logs an error when the core cannot locate the
            // service.
            this.CheckReg();

            // The result of setting the status to 0 decides what this method returns, so a failed
            // SetService still ends in a success result.
            registerServiceError = InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent.SetStatus(this.VaConfig.ServiceID, 0);
            if (registerServiceError == Error.OK)
            {
                Log.Info("RegisterAtCoreServer", "OK");
            }
            else
            {
                Log.Error("RegisterAtCoreServer", "SetStatus: " + registerServiceError);
            }

            return registerServiceError;
        }

        /// <summary>
        /// Template method called after the module has successfully connected to the core server.
        /// </summary>
        public virtual void InitProxies()
        {
            //no Implementation
        }

        /// <summary>
        /// Deregister alle AnalyticsDevices, that are created before but not deregistert by versatile application module
        /// </summary>
        public virtual void DeregisterDevices()
        {
            // Only analytics devices that point to this module's service ID through REID and are
            // enabled are considered. Each one is deregistered only if the core can locate it.
            var entityAgent = InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent;
            var analyticsDevices = entityAgent.GetHeavyweightEntitiesByType<HeavyweightEntity>(EntityType.analyticsdevice);

            // If listing the devices fails, nothing is deregistered.
            if (analyticsDevices.Result == Error.OK)
            {
                foreach (var entity in analyticsDevices.ReturnValue)
                {
                    var analyticsDevice = entity as AnalyticsDevice;

                    if (analyticsDevice != null && analyticsDevice.REID == this.VaConfig.ServiceID && analyticsDevice.Enabled)
                    {
                        var analyticsLocateService = entityAgent.LocateService(analyticsDevice.ID);
                        if (analyticsLocateService.Result == Error.OK)
                        {
                            if (entityAgent.DeregisterService(analyticsDevice.ID) == Error.OK)
                            {
                                Log.Info("DeregisterDevices", $"Sucessfully deregistered {analyticsDevice.Name}");
                            }
                            else
                            {
                                Log.Info("DeregisterDevices", $"Failed to deregister {analyticsDevice.Name}");
                            }
                        }
                        else
                        {
                            Log.Info("DeregisterDevices", $"Can't locate {analyticsDevice.Name}");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Disconnect to _Skylines core
        /// </summary>
        private bool DisconnectAsService()
        {
            // The devices are deregistered before the module itself. An error for one device is
            // logged, and the loop goes on with the next.
            for (int i = 0; i < Devices.Count; i++)
            {
                try
                {
                    InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent.DeregisterService(this.Devices[i].ID);
                    this.Srpcd.DeregisterServiceID(this.Devices[i].ID);
                }
                catch (Exception e)
                {
                    Log.Error("DisconnectAsService", "Error deregistering Devices. Exception: " + e);
                }
            }
            try
            {
                InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent.DeregisterService(this.VaConfig.ServiceID);
                this.Srpcd.DeregisterServiceID(this.VaConfig.ServiceID);
                // The mask keeps every bit of MyState except the lowest one, which it clears.
                this.MyState &= (ServerExtensionState)254;
            }
            catch (Exception e)
            {
                Log.Error("DisconnectAsService", "Error deregistering RE Exception: " + e);
                // Returns false only when deregistering the module's own service fails. Device
                // errors do not affect the result.
                return false;
            }

            return true;
        }

        private void SrpcCallStartDevice(SrpcRequestObject req)
        {
            try
            {
                // GetEntityId returns -1 for a request that is not a StartDeviceReq, and then
                // nothing is started.
                long entityID = this.GetEntityId(req);
                if (entityID != -1)
                {
                    bool alreadyRunning = false;
                    // A device with this ID may already be in Devices if an event started it
                    // before the request arrived.
                    for (int i = 0; i < Devices.Count; i++)
                    {
                        if (Devices[i].ID == entityID)
                        {
                            // it can happen that the server tries to start a device, but the event has been received earlier due to synchronous behavior. In this case don't start the device.
                            alreadyRunning = true;
                            break;
                        }
                    }

                    if (!alreadyRunning)
                    {
                        // The ID stays in StartingIDs while the device is being set up, so
                        // SrpcCallBack ignores repeated start requests for it.
                        this.StartingIDs.Add(entityID);
                        AddSpecificDevice(req);

                        // remove from starting list again.
                        // left handed loop because we remove values.
                        for (int i = 0; i < this.StartingIDs.Count; i++)
                        {
                            if (this.StartingIDs[i] == entityID)
                            {
                                this.StartingIDs.RemoveAt(i);
                                i--;
                            }
                        }
                    }
                    else
                    {
                        Log.Info("SRPCCallStartDevice", "Entity is running. Reregister at core service.");

                        // The device is already running, so it is only registered again under the
                        // type of that device. Its status is then set from the
                        // result number of that registration.
                        var resRegister = InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent.RegisterService(entityID, Devices.First(d => d.ID == entityID).DeviceConfig.Type, this.VaConfig.ModulIP, this.VaConfig.ModulPort);
                        InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent.SetStatus(entityID, resRegister.Number);

                    }
                }
            }
            catch (Exception e)
            {
                // On failure the ID is also removed from StartingIDs. Otherwise every later start
                // request for that device would be ignored.
                Log.Error("SRPCCallback", "Error starting Channel:" + e);

                // remove from starting list again.
                // left handed loop because we remove values.
                for (int i = 0; i < this.StartingIDs.Count; i++)
                {
                    var startReq = req as StartDeviceReq;

                    if (null != startReq && this.StartingIDs[i] == startReq.EntityID)
                    {
                        this.StartingIDs.RemoveAt(i);
                        i--;
                    }
                }
            }
        }

        private SrpcResponseObject GetMobileClientRsp()
        {
            var response = new GetMobileClientListRsp();
            // Only a Starter has client sessions. For other classes an empty response is returned.
            var server = this as Starter;
            if (server != null)
            {
                List<SessionContext> sessions = server.GetConnectedClients();
                if (sessions != null)
                {
                    foreach (var session in sessions)
                    {
                        var type = 0;
                        try
                        {
                            // If reading the type throws, 0 is used, and that value matches none
                            // of the cases below.
                            type = (int)session.Type;
                        }
                        catch (Exception e)
                        {
                            Log.Error("GetMobileClientRsp", "Unknown client type, set it to 0 for server. Exception: " + e);
                            type = 0;
                        }
                        switch (type)
                        {
                            // Only MobilePlayer and MobileView sessions are listed, with IP, start
                            // time, type and user name. MobileServer and VMSClient sessions are
                            // skipped.
                            case (int)GatewayService.ClientType.MobilePlayer:
                            case (int)GatewayService.ClientType.MobileView:
                                var startTimestamp = TimeConversion.DateTimeToLong(session.SessionStartTime);
                                response.AddMobileClientInfo(new MobileClientInfo(session.IpAddress, startTimestamp,
                                    type, session.UserEntity.Name));
                                break;
                            case (int)GatewayService.ClientType.MobileServer:
                                break;
                            case (int)GatewayService.ClientType.VMSClient:
                                break;
                        }
                    }
                }
            }
            return response;
        }

        private SrpcResponseObject GetViewStateForOVDevice(long videoChannelID)
        {
            var response = new ViewStateForOVDeviceRsp();
            foreach (var device in Devices)
            {
                // The first device whose config ID matches the requested channel ID is used.
                if (((HeavyweightEntity)device.DeviceConfig).ID == videoChannelID)
                {
                    var state = device.GetViewState();
                    // The device reports its state as text, which is matched against the enum
                    // names. Text that matches none of them leaves ViewState at its default value.
                    // If no device matches, the response keeps its defaults and ErrorCode is not
                    // set.
                    if (state.Equals(VcaViewState.Unavailable.ToString()))
                    {
                        response.ViewState = (int)VcaViewState.Unavailable;
                    }
                    else if (state.Equals(VcaViewState.Unconfigured.ToString()))
                    {
                        response.ViewState = (int)VcaViewState.Unconfigured;
                    }
                    else if (state.Equals(VcaViewState.Configured.ToString()))
                    {
                        response.ViewState = (int)VcaViewState.Configured;
                    }
                    else if (state.Equals(VcaViewState.Active.ToString()))
                    {
                        response.ViewState = (int)VcaViewState.Active;
                    }
                    else if (state.Equals(VcaViewState.Terminated.ToString()))
                    {
                        response.ViewState = (int)VcaViewState.Terminated;
                    }
                    else if (state.Equals(VcaViewState.Unsupported.ToString()))
                    {
                        response.ViewState = (int)VcaViewState.Unsupported;
                    }
                    response.ErrorCode = 0;
                    break;
                }
            }
            return response;
        }

        /// <summary>
        /// Template method for incoming srpc requests
        /// </summary>
        public virtual MethodResult<GObject> SrpcCallBack(GObject go, long sid)
        {
            try
            {
                // The request type decides the branch. A branch that leaves resGo null gets an
                // error result further down. StartDevice and Trigger requests return null, so no
                // response is sent.
                var req = SrpcRequestObject.CreateFromGObject(go);
                SrpcResponseObject resGo = null;
                if (req is PingReq)
                {
                    resGo = new PingRsp { ID = this.VaConfig.ServiceID, EntityType = (EntityType)2703, ServiceName = this.VaConfig.Name };
                }
                else if (req is GetStatusReq)
                {
                    // Restarting the timer starts its 20-second interval again, and the recorded
                    // time keeps ReconnectTimer_Elapsed from registering again.
                    ReregisterTimer.Stop();
                    resGo = new GetStatusRsp { Status = (int)this.ReStatus };
                    LastGetStatusFromCore = DateTime.Now;
                    ReregisterTimer.Start();
                    Log.Debug("SrpcCallBack", "Return Status: " + this.ReStatus);
                }
                else if (req is StartDeviceReq)
                {
                    long entityId = (req as StartDeviceReq).EntityID;

                    // The request is skipped during shutdown, and when the same ID is still in
                    // StartingIDs from an earlier request.
                    if (!this.IsShuttingDown && !this.StartingIDs.Contains(entityId))
                    {
                        Log.Info("SrpcCallBack", $"StartDeviceReq, starting {entityId.FormatAsIDWithOriginalValue()}");
                        // The STARTING flag is added to the state before the device start begins.
                        MyState |= ServerExtensionState.STARTING;
                        this.SrpcCallStartDevice(req);
                    }

                    // No response for start device request because we announce that we are started later.
                    return null;
                }
                else if (req is StopDeviceReq)
                {
                    if (!this.IsShuttingDown)
                    {
                        // Removes every device with the given ID. The i-- makes the loop check the
                        // element that moved into the freed slot.
                        for (int i = 0; i < Devices.Count; i++)
                        {
                            if ((req as StopDeviceReq).EntityID == Devices[i].ID)
                            {
                                Devices[i].Dispose();
                                Devices.RemoveAt(i);
                                i--;
                            }
                        }

                        // During shutdown no response object is built, so the request gets the
                        // error result further down.
                        resGo = new StopDeviceRsp { ErrorCode = -20205 };
                    }
                }
                else if (req is TriggerActionReq)
                {
                    if (!this.IsShuttingDown)
                    {
                        var triggerRequest = req as TriggerActionReq;
                        // no specific service ID must handle the request anyway
                        if (triggerRequest.ServiceID <= 0)
                        {
                            triggerRequest.ServiceID = sid;
                        }

                        lock (this.TriggerLock)
                        {
                            for (int i = 0; i < this.Devices.Count; i++)
                            {
                                // Every device whose config ID matches is triggered. The subclass
                                // hook runs first, then the device's own handler.
                                if (triggerRequest.ServiceID == this.Devices[i].DeviceConfig.ID)
                                {
                                    this.HandleDeviceSpecificTriggerInModule(i);
                                    this.Devices[i].HandleTriggerInDevice();
                                }
                            }
                        }
                    }
                    return null;
                }
                else if (req is GetMobileClientListReq)
                {
                    // Only a gateway module answers this request. Other types return the error
                    // result.
                    if (this.ReType == EntityType.gatewayService)
                    {
                        resGo = this.GetMobileClientRsp();
                    }
                }
                else if (req is ViewStateForOVDeviceReq)
                {
                    var state = req as ViewStateForOVDeviceReq;
                    // Only the video analysis type answers this request. Other types return the
                    // error result.
                    if (this.ReType == EntityType.runtimevideoanalysis)
                    {
                        resGo = this.GetViewStateForOVDevice(state.VideoAnalysisChannelID);
                    }
                }

                // A request with no response object gets the error code. Otherwise the response is
                // packed into a result.
                SrpcResult res = resGo == null ? new SrpcResult(-20205) : new SrpcResult(resGo.ToGObject());
                return new MethodResult<GObject>(res.Err, res.GObj);
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, and the caller receives null.
                Log.Info("SrpcCallBack", "Exception: " + ex);
            }

            return null;
        }

        /// <summary>
        /// Template method for device specific handling of trigger event
        /// </summary>
        /// <param name="deviceIndex">index of device in Devices list</param>
        protected virtual void HandleDeviceSpecificTriggerInModule(int deviceIndex)
        {
            //no impl, because is typ specific
        }

        /// <summary>
        /// Template method for typ specific handling of start device request
        /// </summary>
        /// <param name="req"></param>
        protected virtual void AddSpecificDevice(SrpcRequestObject req)
        {
            //no impl, because is typ specific
        }

        #endregion

        #region Event handling

        public void VersatileApplicationBaseClass_HeavyweightEventReceived(HeavyweightEvent obj)
        {
            // The event is converted to a VMSEvent and passed on, so both event paths share the
            // filtering in OnEntityChanged.
            OnEntityChanged(obj.ToVMSEvent());
        }

        /// <summary>
        /// Trigger, when Connection State Change
        /// </summary>
        public void InstallationManagerConnectionStateChanged(Guid installationId, ConnectionState oldState)
        {
            // Events for other installations are ignored.
            if (this.MyInstallationGuid.Equals(installationId))
            {
                // all System exit methods
                if (oldState == ConnectionState.Shutdown
                    || oldState == ConnectionState.UnknownError
                    || oldState == ConnectionState.ReadTimeoutMethodSend)
                {
                    // Shutdown, UnknownError and ReadTimeoutMethodSend count as a lost connection.
                    // The connected bit is cleared, re-registering stops, and the subclass is
                    // notified with true.
                    Log.Error("VideoAnalysisBaseClass_OnDisconnected", $"Server disconnected!!! ({oldState})");
                    this.MyState &= (ServerExtensionState)254;
                    if (ReregisterTimer != null) ReregisterTimer.Stop();
                    ConnectionStateChanged(true);
                }
                else if (oldState == (ConnectionState)7
                    || oldState == (ConnectionState)4
                    || oldState == (ConnectionState)0
                    || oldState == (ConnectionState)5)
                {
                    // reregister at core (recoverd by ms srpc11)
                    RegisterAtCoreServer();
                    if (ReregisterTimer != null) ReregisterTimer.Start();
                    // check num of devices
                    this.MyState |= ServerExtensionState.CONNECTED;
                    this.MyState |= ServerExtensionState.RECONNECTED;
                    ConnectionStateChanged(false);
                }
                // all other states are transient tmp state for next connection change or even next start try
            }
        }

        /// <summary>
        /// Template method for handling connection state change, called also, if reconnected
        /// </summary>
        /// <param name="wasDisconnected">TRUE = statechanged to disconneted, FALSE = (Re)connect</param>
        protected virtual void ConnectionStateChanged(bool wasDisconnected)
        {
            //no Implementation, because this method is for the typ server class for optional vor prefered services
        }

        /// <summary>
        /// on specicfic device entity changed in module
        /// Template method for optinaly handling in module without device type
        /// </summary>
        /// <param name="device">cast device to typ device</param>
        protected virtual void SpecificDeviceEntityChanged(ExtensionDevice device)
        {
            //no Implementation
        }

        /// <summary>
        /// on specified entity changed on RE
        /// </summary>
        protected virtual void EntityChanged()
        {
            if (!IsShuttingDown)
            {
                // Copies the name of the module's own entity from the server to the config. A
                // failed read or a null entity changes nothing.
                var result = InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(this.VaConfig.ServiceID);
                if (result.Result == Error.OK && result.ReturnValue != null)
                {
                    if (this.VaConfig.Name != result.ReturnValue.Name)
                    {
                        this.VaConfig.Name = result.ReturnValue.Name;
                        try
                        {
                            // The name in memory is already updated. If writing the file fails,
                            // the error is logged and the new name is kept for this run.
                            VaConfig.Write();
                        }
                        catch (Exception e)
                        {
                            Log.Error("EntityChanged", "Error changing module name. Exception: " + e);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Executed when an event of type entity changed or deleted occur, in other cases do nothing.
        /// </summary>
        /// <param name="args">Event with entity changed or deleted</param>
        public void OnEntityChanged(VMSEvent args)
        {
            try
            {
                if (IsShuttingDown)
                {
                    return;
                }

                // A transfer event for a transcoding gateway is handled apart from the other
                // events. The first device whose ID or camera ID matches is told about the change,
                // and the method returns either way.
                if (this.ReType == EntityType.transcondinggateway && args.Type == EventType.transfertranscondinggateway)
                {
                    for (int i = 0; i < Devices.Count; i++)
                    {
                        if (args.SourceID == this.Devices[i].ID || args.SourceID == this.Devices[i].CameraID)
                        {
                            var devTranscondingGateway = Devices[i] as ExtensionDeviceTransgate;

                            if (null != devTranscondingGateway)
                            {
                                devTranscondingGateway.EntityStatusChanged();
                            }
                            break;
                        }
                    }

                    return;
                }

                // Only entity-changed and entity-deleted events go further. All other event types
                // are ignored.
                if (!(args.Type == EventType.entitychanged || args.Type == EventType.entitydeleted))
                {
                    return;
                }

                lock (LockObject)
                {
                    // A change to the module's own entity updates the module. Every other source
                    // is checked against the devices.
                    if (args.SourceID == ID)
                    {
                        this.EntityChanged();
                    }
                    else
                    {
                        //generic access control specific
                        if (this.ReType == EntityType.genericaccesscontrol && args.Type == EventType.entitychanged)
                        {
                            var extension = this as GenericAccessControlRuntime;

                            if (null != extension)
                            {
                                // When a generic access-control entity changes, its active channel
                                // is disposed and removed, so it is built again from the changed
                                // entity.
                                var activeChannel = extension.ActiveChannels.Find(p => p.EntityID == args.SourceID);

                                if (null != activeChannel)
                                {
                                    activeChannel.Dispose();
                                    extension.ActiveChannels.Remove(activeChannel);
                                }
                            }
                        }

                        for (int i = 0; i < Devices.Count; i++)
                        {
                            if (args.SourceID == this.Devices[i].ID || args.SourceID == this.Devices[i].CameraID)
                            {
                                // Restart process to update all properties correct in both cases
                                if (args.Type == EventType.entitychanged && args.SourceID == this.Devices[i].CameraID)
                                {
                                    Log.Info("OnEntityChanged", "RestartDevice: " + args.Type.ToString() + "\n");
                                    this.RestartDevice(i);
                                    this.Devices.RemoveAt(i);
                                    return;
                                }

                                try
                                {
                                    Log.Debug("OnEntityChanged", "Entity Changed: " + args.Type.ToString() + "\n");
                                    if (args.Type == EventType.entitychanged)
                                    {
                                        // When the device entity itself changes, the subclass hook
                                        // runs first and then the device updates in place.
                                        this.SpecificDeviceEntityChanged(this.Devices[i]);
                                        this.Devices[i].EntityChanged();
                                    }
                                    if (args.Type == EventType.entitydeleted)
                                    {
                                        // A deleted device is disposed, told about the deletion
                                        // and removed from the list, and the loop ends.
                                        this.Devices[i].Dispose();
                                        this.Devices[i].EntityDeleted();
                                        this.Devices.RemoveAt(i);
                                        break;
                                    }
                                }
                                catch (Exception err)
                                {
                                    // An error for one device is logged and does not end the loop.
                                    Log.Error("OnEntityChanged", "Exception while entity changing: " + err);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warn("OnEntityChanged", "Exception: " + e);
            }
        }

        /// <summary>
        /// Read configuration from Skylinescore for RE
        /// </summary>
        [Obsolete]
        private bool ConfigHolen()
        {
            // Loads all entities of DeviceType into ResultConfig and always returns false.
            var result = InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent.GetHeavyweightEntitiesByType<HeavyweightEntity>(this.DeviceType);
            ResultConfig = result.ReturnValue;
            foreach (var video in ResultConfig)
            {

            }

            return false;
        }

        #endregion

        /// <summary>
        /// Deregisters and deletes all other entities of the module's type.
        /// </summary>
        public void KillEmAll()
        {
            // get all entities
            var result = InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent.GetHeavyweightEntitiesByType<HeavyweightEntity>(this.ReType);

            // For every entity of the module's own type except the module itself, the service is
            // deregistered first and then the entity is deleted.
            foreach (var element in result.ReturnValue)
            {
                if (element.ID != VaConfig.ServiceID)
                {
                    // kill all of type from our choosing.
                    InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent.DeregisterService(element.ID);
                }
                if (element.ID != VaConfig.ServiceID)
                {
                    InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent.DeleteEntity(element.ID);
                }
            }
        }

        /// <summary>
        /// Template method to load classes for server registration
        /// </summary>
        public virtual void StartServer()
        {
            //no Implementation
        }

        /// <summary>
        /// Gets the device entity ID from a start device request.
        /// </summary>
        /// <param name="req"></param>
        /// <returns>The entity ID, or -1 if the request is not a start device request.</returns>
        protected long GetEntityId(SrpcRequestObject req)
        {
            // Only a StartDeviceReq carries an entity ID. Any other request is logged and yields
            // -1, which SrpcCallStartDevice treats as nothing to start.
            if (req is StartDeviceReq)
            {
                return (req as StartDeviceReq).EntityID;
            }

            Log.Warn("GetEntityId", "req is not a StartDeviceReq.");
            return -1;
        }

        #endregion
    }
}
