using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.DataAccess;
using SolneDor.DataAccess.Srpc.Requests;
using SolneDor.DataAccess.Srpc.Responses;

namespace SolneDor.VersatileApplicationBase
{
    /// <summary>
    /// A server module (started by BrateRio as one process per configuration): it logs in to the core server as the
    /// service of its configuration, keeps its runtime entity, registers its devices as services when the core starts
    /// them and answers the core's requests (ping, status, start and stop of a device, trigger actions) and the
    /// requests a module handles itself.
    /// </summary>
    public abstract class Runtime : IDisposable
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(Runtime));

        private readonly List<long> _startingIds = new List<long>();

        protected Runtime(int configID, IConfigFactory configFactory, IInstallationRepository installationRepository)
        {
            VaConfig = configFactory.Create(configID);
            InstallationRepository = installationRepository;
        }

        /// <summary>The entity and service type of this module.</summary>
        protected abstract EntityType ReType { get; }

        /// <summary>The media ID of the module's entity.</summary>
        protected virtual long MediaID => 108;

        /// <summary>The runtime entity created for the module when the core has none.</summary>
        protected abstract HeavyweightEntity CreateEntity();

        public VersatileApplicationConfig VaConfig { get; }

        protected IInstallationRepository InstallationRepository { get; }

        public Guid InstallationId { get; private set; } = Guid.Empty;

        /// <summary>The module's service (entity) ID.</summary>
        public long ID => VaConfig.ServiceID;

        public List<Device> Devices { get; } = new List<Device>();

        public object DevicesLock { get; } = new object();

        protected bool IsShuttingDown { get; set; }

        /// <summary>Receives the core's requests to the module and its devices.</summary>
        protected SrpcDispatcher SrpcDispatcher { get; private set; } = new SrpcDispatcher();

        protected IEntityAgent EntAgent => InstallationRepository.GetInstallationFacade(InstallationId)?.EntityAgent;

        /// <summary>
        /// Connects to the core server (the configured one, else the master server), retrying every five seconds until
        /// one accepts.
        /// </summary>
        public virtual void Start()
        {
            DelegateUtils.SetDispatcherThread();
            SystemStatusLogging.RegisterLogInformation(LogModuleInformation);

            while (!IsShuttingDown && !ConnectAsService(VaConfig.ServerIP, VaConfig.ServerPort) && !ConnectAsService(VaConfig.MasterServerIP, VaConfig.MasterServerPort))
            {
                Log.Error(nameof(Start), "Can not connect as service, check Core-Services and your network!");
                Thread.Sleep(5000);
            }
        }

        /// <summary>Stops the devices and leaves the core server.</summary>
        public virtual void Dispose()
        {
            IsShuttingDown = true;
            Log.Info(nameof(Dispose), "Trying to shut down module...");
            lock (DevicesLock)
            {
                foreach (var device in Devices)
                {
                    try
                    {
                        device.Dispose();
                    }
                    catch (Exception e)
                    {
                        Log.Error(nameof(Dispose), "Error stopping Devices: " + e);
                    }
                }
            }

            var installation = InstallationRepository.GetInstallationFacade(InstallationId);
            if (installation != null)
            {
                installation.EntityAgent.DeregisterService(VaConfig.ServiceID, VmsTimeout.Default);
                SrpcDispatcher.DeregisterServiceID(VaConfig.ServiceID);
                InstallationRepository.Disconnect(InstallationId);
            }
            SrpcDispatcher.Dispose();
            Log.Info(nameof(Dispose), "Good Bye.");
        }

        private IEnumerable<string> LogModuleInformation()
        {
            yield return $"Module config id: {VaConfig.ConfigID}, type {ReType}, {Devices.Count} devices";
            foreach (var device in Devices.ToArray())
            {
                yield return "  " + device.GetDeviceInformation();
            }
        }

        private bool ConnectAsService(string host, int port)
        {
            if (string.IsNullOrWhiteSpace(host))
            {
                return false;
            }

            try
            {
                Log.Info(nameof(ConnectAsService), "Trying to contact SolneDor CoreServer at " + host);
                SrpcDispatcher.Dispose();
                SrpcRequestObject.RegisterHashedRequestNames();
                SrpcDispatcher = new SrpcDispatcher();

                var login = new ServiceLoginInfo
                {
                    Name = VaConfig.Name,
                    SolneDorHost = host,
                    SolneDorPort = port,
                    ServiceHost = VaConfig.ModulIP,
                    ServicePort = VaConfig.ModulPort,
                    ServiceID = VaConfig.ServiceID,
                    ReType = ReType
                };
                var result = InstallationRepository.InitService(login, SrpcDispatcher, ChangeSubscribedEventTypes);
                if (result.Result != Error.OK)
                {
                    Log.Error(nameof(ConnectAsService), result.Result.ToString());
                    return false;
                }

                InstallationId = result.ReturnValue;
                if (SrpcDispatcher.StartListen(IPAddress.Parse(VaConfig.ModulIP), VaConfig.ModulPort) != Error.OK)
                {
                    Log.Error(nameof(ConnectAsService), "The port for this module is blocked or another network error appeared.");
                    InstallationRepository.Disconnect(InstallationId);
                    return false;
                }

                if (login.ServiceID != VaConfig.ServiceID)
                {
                    VaConfig.ServiceID = login.ServiceID;
                    VaConfig.Write();
                }
                OnInstallationIdChanged();

                var installation = InstallationRepository.GetInstallationFacade(InstallationId);
                var error = LoadOrCreateEntity(installation.EntityAgent);
                SrpcDispatcher.RegisterServiceID(VaConfig.ServiceID, SrpcCallBack);
                if (error == Error.OK)
                {
                    error = RegisterAtCoreServer(installation);
                }
                if (error != Error.OK)
                {
                    InstallationRepository.Disconnect(InstallationId);
                    return false;
                }

                InstallationRepository.HeavyweightEventReceived += OnHeavyweightEventReceived;
                InstallationRepository.ConnectionStateChanged += OnConnectionStateChanged;
                var startup = new HeavyweightEvent(InstallationManager.GetNextId(InstallationId), EventType.extensionstartup, VaConfig.ServiceID, -1, DateTime.Now);
                Task.Run(() => installation.Announce(startup));
                GetImageVersion();
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(nameof(ConnectAsService), $"{ex.GetType().Name}: {ex}");
                return false;
            }
        }

        /// <summary>
        /// Reads the module's entity, or adds one of the module's type (named with the machine) when the core has
        /// none, and writes back what the module keeps in it.
        /// </summary>
        private Error LoadOrCreateEntity(IEntityAgent entityAgent)
        {
            var result = entityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(VaConfig.ServiceID);
            var entity = result.ReturnValue;
            bool changed;
            if (result.Result != Error.OK || entity == null)
            {
                entity = CreateEntity();
                entity.ID = VaConfig.ServiceID;
                entity.Name = VaConfig.Name.Contains(Environment.MachineName) ? VaConfig.Name : $"{VaConfig.Name} {Environment.MachineName}";
                entity.Type = ReType;
                entity.MediaID = MediaID;
                entity.InstallationID = InstallationId;
                var error = entityAgent.AddEntity(entity, -1, -1, -1, -1, VmsTimeout.Default);
                if (error != Error.OK)
                {
                    Log.Error(nameof(LoadOrCreateEntity), error.ToString());
                }
                UpdateRuntimeEntity(ref entity);
                changed = true;
            }
            else
            {
                changed = UpdateRuntimeEntity(ref entity);
            }

            if (entity is RuntimeVersatileApplication application)
            {
                if (application.LastIP != VaConfig.ModulIP || application.LastConfigID != VaConfig.ConfigID)
                {
                    application.LastIP = VaConfig.ModulIP;
                    application.LastConfigID = VaConfig.ConfigID;
                    changed = true;
                }
                OnConnectAsServiceSucceeded(entityAgent, application);
            }

            return changed ? entityAgent.SetEntity(entity, VmsTimeout.Default) : Error.OK;
        }

        /// <summary>Registers the module as service at the core, subscribes its events and sets its status.</summary>
        private Error RegisterAtCoreServer(IInstallationFacade installation)
        {
            var error = installation.EntityAgent.RegisterService(VaConfig.ServiceID, ReType, VaConfig.ModulIP, VaConfig.ModulPort, VmsTimeout.Default);
            if (error != Error.OK)
            {
                Log.Error(nameof(RegisterAtCoreServer), "RegisterService: " + error);
                installation.EntityAgent.SetStatus(VaConfig.ServiceID, error.Number, VmsTimeout.Default);
                return error;
            }

            var subscribed = installation.EventAgent.SetService(SrpcDispatcher, VaConfig.ServiceID, ChangeSubscribedEventTypes);
            if (subscribed != Error.OK)
            {
                Log.Error(nameof(RegisterAtCoreServer), "SetService: " + subscribed);
            }

            Log.Info(nameof(RegisterAtCoreServer), "Successfully registered at CoreServer");
            return installation.EntityAgent.SetStatus(VaConfig.ServiceID, 0, VmsTimeout.Default);
        }

        private void OnConnectionStateChanged(Guid installationId, ConnectionState state)
        {
            if (installationId != InstallationId || IsShuttingDown)
            {
                return;
            }

            if (state == ConnectionState.INSTALLATION_DISCONNECTED)
            {
                Log.Error(nameof(OnConnectionStateChanged), $"Server disconnected ({state})");
                ConnectionStateChanged(true);
            }
            else if (state == ConnectionState.INSTALLATION_RECONNECTED)
            {
                RegisterAtCoreServer(InstallationRepository.GetInstallationFacade(InstallationId));
                ConnectionStateChanged(false);
            }
        }

        /// <summary>The core's requests to the module and its devices.</summary>
        public MethodResult<GObject> SrpcCallBack(GObject go, long sid)
        {
            try
            {
                var req = SrpcObjectFactory.CreateRequestFromGObject(go);
                SrpcResponseObject rsp = null;
                switch (req)
                {
                    case PingReq _:
                        rsp = new PingRsp { ID = VaConfig.ServiceID, EntityType = ReType, ServiceName = VaConfig.Name };
                        break;
                    case GetStatusReq _:
                        rsp = new GetStatusRsp { Status = 0 };
                        break;
                    case StartDeviceReq startDeviceReq:
                        StartDevice(startDeviceReq);
                        // The core learns of the start from the device's registration.
                        return null;
                    case StopDeviceReq stopDeviceReq:
                        if (!IsShuttingDown)
                        {
                            RemoveAndDisposeDevices(stopDeviceReq.EntityID);
                            rsp = new StopDeviceRsp { ErrorCode = -20205 };
                        }
                        break;
                    case TriggerActionReq triggerActionReq:
                        OnTriggerActionRequest(sid, triggerActionReq);
                        return null;
                    default:
                        if (req != null && CanHandleRequest(req))
                        {
                            return HandleRequest(req);
                        }
                        break;
                }

                var result = rsp == null ? new SrpcResult(-20205) : new SrpcResult(rsp.ToGObject());
                return new MethodResult<GObject>(result.Err, result.GObj);
            }
            catch (Exception ex)
            {
                Log.Info(nameof(SrpcCallBack), "Exception: " + ex);
                return null;
            }
        }

        private void StartDevice(StartDeviceReq req)
        {
            lock (_startingIds)
            {
                if (IsShuttingDown || _startingIds.Contains(req.EntityID))
                {
                    return;
                }
                _startingIds.Add(req.EntityID);
            }

            try
            {
                Device running;
                lock (DevicesLock)
                {
                    running = Devices.Find(d => d.Id == req.EntityID);
                }

                if (running == null)
                {
                    Log.Info(nameof(StartDevice), $"StartDeviceReq, starting {req.EntityID.FormatAsIDWithOriginalValue()}");
                    AddSpecificDevice(req);
                }
                else
                {
                    // The start event can come before the request: the running device is only registered again.
                    var entityAgent = InstallationRepository.GetInstallationFacade(InstallationId).EntityAgent;
                    var error = entityAgent.RegisterService(req.EntityID, running.Entity.Type, VaConfig.ModulIP, VaConfig.ModulPort, VmsTimeout.Default);
                    entityAgent.SetStatus(req.EntityID, error.Number, VmsTimeout.Default);
                }
            }
            catch (Exception e)
            {
                Log.Error(nameof(StartDevice), "Error starting Channel: " + e);
            }
            finally
            {
                lock (_startingIds)
                {
                    _startingIds.Remove(req.EntityID);
                }
            }
        }

        /// <summary>Disposes and removes the devices of an entity (its own ID or its camera's).</summary>
        protected void RemoveAndDisposeDevices(long entityId)
        {
            lock (DevicesLock)
            {
                foreach (var device in Devices.FindAll(d => d.Id == entityId))
                {
                    device.Dispose();
                    Devices.Remove(device);
                }
            }
        }

        /// <summary>
        /// Starts a device the core asks for: created by the module, initialised, kept and registered as service.
        /// </summary>
        protected virtual void AddSpecificDevice(StartDeviceReq startDeviceReq)
        {
            var device = CreateDevice(startDeviceReq.EntityID);
            if (device == null)
            {
                return;
            }

            SrpcDispatcher.RegisterServiceID(startDeviceReq.EntityID, SrpcCallBack);
            device.Init();
            lock (DevicesLock)
            {
                Devices.Add(device);
            }

            var entityAgent = InstallationRepository.GetInstallationFacade(InstallationId).EntityAgent;
            var error = entityAgent.RegisterService(startDeviceReq.EntityID, device.Entity?.Type ?? ReType, VaConfig.ModulIP, VaConfig.ModulPort, VmsTimeout.Default);
            if (error != Error.OK)
            {
                Log.Error(nameof(AddSpecificDevice), $"Start Device: {error}");
            }
            else
            {
                entityAgent.SetStatus(startDeviceReq.EntityID, 0, VmsTimeout.Default);
            }
        }

        /// <summary>The device of a started entity; a module that starts its devices itself creates none here.</summary>
        protected virtual Device CreateDevice(long id) => null;

        /// <summary>Whether the module answers a request the core or a client sends it beside the common ones.</summary>
        protected virtual bool CanHandleRequest(SrpcRequestObject req) => false;

        protected virtual MethodResult<GObject> HandleRequest(SrpcRequestObject req) =>
            throw new NotSupportedException($"Cannot handle {req.Name}");

        /// <summary>A trigger action for the module or one of its devices (the sender's ID when it names none).</summary>
        protected virtual void OnTriggerActionRequest(long sid, TriggerActionReq triggerActionReq)
        {
            if (IsShuttingDown)
            {
                return;
            }

            if (triggerActionReq.ServiceID <= 0)
            {
                triggerActionReq.ServiceID = sid;
            }

            lock (DevicesLock)
            {
                for (var i = 0; i < Devices.Count; i++)
                {
                    if (Devices[i].Id == triggerActionReq.ServiceID)
                    {
                        HandleDeviceSpecificTriggerInModule(i);
                        Devices[i].HandleTriggerInDevice();
                    }
                }
            }
        }

        /// <summary>What the module does for a trigger of one of its devices, before the device itself.</summary>
        protected virtual void HandleDeviceSpecificTriggerInModule(int deviceIndex)
        {
        }

        /// <summary>
        /// Changes and deletions of the module's entity and of its devices' entities (or their cameras').
        /// </summary>
        protected virtual void OnHeavyweightEventReceived(HeavyweightEvent args)
        {
            if (IsShuttingDown || (args.Type != EventType.entitychanged && args.Type != EventType.entitydeleted))
            {
                return;
            }

            try
            {
                if (args.SourceID == ID)
                {
                    EntityChanged();
                    return;
                }

                lock (DevicesLock)
                {
                    foreach (var device in Devices.FindAll(d => d.Id == args.SourceID || d.CameraID == args.SourceID))
                    {
                        if (args.Type == EventType.entitydeleted)
                        {
                            device.Dispose();
                            device.EntityDeleted();
                            Devices.Remove(device);
                        }
                        else
                        {
                            device.EntityChanged();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warn(nameof(OnHeavyweightEventReceived), "Exception: " + e);
            }
        }

        /// <summary>The module's entity changed: a new name is kept in the configuration.</summary>
        protected virtual void EntityChanged()
        {
            if (IsShuttingDown)
            {
                return;
            }

            var result = InstallationRepository.GetInstallationFacade(InstallationId).EntityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(VaConfig.ServiceID);
            if (result.Result == Error.OK && result.ReturnValue != null && VaConfig.Name != result.ReturnValue.Name)
            {
                VaConfig.Name = result.ReturnValue.Name;
                try
                {
                    VaConfig.Write();
                }
                catch (Exception e)
                {
                    Log.Error(nameof(EntityChanged), "Error changing module name. Exception: " + e);
                }
            }
        }

        /// <summary>The event types the module receives events for.</summary>
        protected virtual void ChangeSubscribedEventTypes(List<long> subscribedTypes)
        {
        }

        /// <summary>Writes what the module keeps in its runtime entity; true when the entity must be stored.</summary>
        protected virtual bool UpdateRuntimeEntity(ref HeavyweightEntity myEntity) => false;

        /// <summary>Called when the module is logged in and its runtime entity is read.</summary>
        protected virtual void OnConnectAsServiceSucceeded(IEntityAgent entityAgent, RuntimeVersatileApplication entity)
        {
        }

        /// <summary>Called when the module is logged in to an installation.</summary>
        protected virtual void OnInstallationIdChanged()
        {
        }

        /// <summary>The core was lost (true) or is back (false).</summary>
        protected virtual void ConnectionStateChanged(bool wasDisconnected)
        {
        }

        /// <summary>Reads the server's image version once the module is logged in.</summary>
        protected virtual void GetImageVersion()
        {
        }
    }
}
