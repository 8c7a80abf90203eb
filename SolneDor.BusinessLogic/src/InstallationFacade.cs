using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Net;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.JwtToken;
using SolneDor.DataAccess;
using SolneDor.DataAccess.OfflineMode;
using SolneDor.DataAccess.Srpc;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// One logged-in installation: the SRPC connection to its core service, the login (salt, encryption key and token
    /// from the crypto service), the agents built on the core service proxy, and the events of the installation handed on
    /// to the agents and managers that follow them.
    /// </summary>
    public class InstallationFacade : IInstallationFacade
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(InstallationFacade));

        /// <summary>
        /// The file of entities that the offline client works on, in the configuration directory.
        /// </summary>
        private const string OfflineEntityFile = "OfflineEntities.csv";

        private readonly IFileSystem _fileSystem;
        private readonly AgentInformer _agentInformer = new AgentInformer();
        private ICoreServiceProxy _proxy;
        private CryptoAgent _cryptoAgent;
        private CryptoTransformationProvider _transformation;
        private RegisteredServiceHandler _registeredServiceHandler;

        public InstallationFacade(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
            ReconnectHandler = new ReconnectHandler(this);
        }

        #region Events

        public event Action<Guid, ConnectionState> ConnectionStateChanged;

        public event Action<HeavyweightEvent> HeavyweightEventReceived;

        public event Action<Profile, Profile> ProfileChanged;

        public event Action<Guid> AuthorizationChanged;

        public event Action<Guid, EventType> LicenseChanged;

        #endregion

        #region Properties

        public Guid InstallationID { get; set; }

        public bool IsOfflineMode { get; private set; }

        /// <summary>The root of the installation's entity tree.</summary>
        public LightweightEntity GetUserTree() => EntityAgent?.GetRootEntity();

        /// <summary>Encrypts what a connection of this installation sends (null while the traffic is plain).</summary>
        public Func<byte[], byte[]> SendTransformation => _transformation == null ? null : (Func<byte[], byte[]>)_transformation.Encrypt;

        /// <summary>Decrypts what a connection of this installation receives (null while the traffic is plain).</summary>
        public Func<byte[], byte[]> ReceiveTransformation => _transformation == null ? null : (Func<byte[], byte[]>)_transformation.Decrypt;

        public ClientLoginInfo LoginInfo { get; set; }

        public ReconnectHandler ReconnectHandler { get; }

        public ServiceLoginInfo LoginInfoService { get; private set; }

        public string Salt { get; set; }

        public long ClientId { get; private set; } = -1;

        public IEntityAgent EntityAgent { get; private set; }

        public IEntityCameraAccessAgent<SharingEntity> EntitySharingAgent { get; private set; }

        public IEntityCameraAccessAgent<RestrictedEntity> EntityRestrictingAgent { get; private set; }

        public IPersonalLayersAgent PersonalLayerAgent { get; private set; }

        public IExportPreparationAgent ExportPreparationAgent { get; private set; }

        public IEventAgent EventAgent { get; private set; }

        public IAlarmRepository AlarmRepository => AlarmAgent;

        public AlarmAgent AlarmAgent { get; private set; }

        public ILicenseAgent LicenseAgent { get; private set; }

        public IRecognitionAgent RecognitionAgent { get; private set; }

        public IAuthorizationAgent AuthAgent { get; private set; }

        public ICustomMediaManager CustomMediaManager { get; private set; }

        public ITokenAgent TokenAgent { get; private set; }

        public ITokenAgent TokenProvider => TokenAgent;

        public ICommunicationProtocolFactory CommunicationProtocolFactory { get; private set; }

        public ISrpcRequestNameRepository SrpcRequestNameRepository { get; } = new SrpcRequestNameRepository(new SrpcVersion3RequestNameIdentifierProvider());

        public LocateServiceResult MainCoreServiceLocation { get; private set; }

        public LocateServiceResult PreferredCoreServiceLocation => null;

        /// <summary>The core the installation is connected to (the main core's location where it is known), or null before
        /// the login.</summary>
        public LocateServiceResult CoreServiceMasterLocation => MainCoreServiceLocation ??
            (EntityAgent?.CoreServiceAddress is ServerAddress core ? new LocateServiceResult(-1, core.Host, core.Port) : null);

        public bool IsMainCoreServiceAvailable => EntityAgent?.IsMainCoreServiceAvailable ?? false;

        /// <summary>Set by the client's login, which compares the core's version with its own.</summary>
        public bool InstallationIsOlderThanClient { get; set; }

        public bool InstallationIsNewerThanClient { get; set; }

        /// <summary>
        /// In failover while the installation can't reach its main core service.
        /// </summary>
        public bool IsFailoverStateActive => !IsOfflineMode && !IsMainCoreServiceAvailable;

        public Profile CurrentUserProfile => EventAgent?.GetCurrentUserProfile();

        #endregion

        #region Login

        /// <summary>
        /// Connects to the installation's core service and logs in. Offline, the entities come from the local entity file
        /// and no one logs in.
        /// </summary>
        public Error Init(ClientLoginInfo loginInfo, bool isOffline)
        {
            LoginInfo = loginInfo;
            IsOfflineMode = isOffline;
            if (isOffline)
            {
                var entityFile = _fileSystem.Path.Combine(EnvironmentUtils.GetConfigurationDirectory(), OfflineEntityFile);
                return CreateAgents(new OfflineCoreServiceProxy(_fileSystem, entityFile), new ClientAgentFactory(), null);
            }

            CommunicationProtocolFactory = new ClientCommunicationProtocolFactory(this);
            var protocol = CommunicationProtocolFactory.CreateClientCommunicationProtocol(loginInfo.Host, loginInfo.Port, 0);
            if (protocol.Result != Error.OK)
            {
                return protocol.Result;
            }

            var login = Login(protocol.ReturnValue, new LoginProviderBuilder(_cryptoAgent = new CryptoAgent()).Build(loginInfo));
            if (login.Result != Error.OK)
            {
                protocol.ReturnValue.Dispose();
                return login.Result;
            }

            var error = CreateAgents(new CoreServiceProxyImpl(protocol.ReturnValue, SrpcRequestNameRepository), new ClientAgentFactory(), login.ReturnValue.Item3);
            if (error != Error.OK)
            {
                return error;
            }
            loginInfo.InstallationID = InstallationID;
            return SetCurrentUser(loginInfo);
        }

        /// <summary>
        /// Logs a service in: its connection is encrypted with the network password and events reach it through its own
        /// dispatcher.
        /// </summary>
        public Error InitService(ServiceLoginInfo loginInfo, ISrpcDispatcher dispatcher, Action<List<long>> changeSubscribedEventTypes)
        {
            LoginInfoService = loginInfo;
            CommunicationProtocolFactory = new ClientCommunicationProtocolFactory(this);
            var protocol = CommunicationProtocolFactory.CreateClientCommunicationProtocol(loginInfo.SolneDorHost, loginInfo.SolneDorPort, loginInfo.ServiceID);
            if (protocol.Result != Error.OK)
            {
                return protocol.Result;
            }
            var error = CreateAgents(new CoreServiceProxyImpl(protocol.ReturnValue, SrpcRequestNameRepository), new ServiceAgentFactory(), null);
            if (error != Error.OK)
            {
                return error;
            }
            ClientId = loginInfo.ServiceID;
            // A service that logs its own clients on (the gateway) hashes their passwords with the core's salt.
            _cryptoAgent = new CryptoAgent();
            Salt = _cryptoAgent.Init(new CryptoProxyImpl(protocol.ReturnValue)) == Error.OK ? _cryptoAgent.Salt : null;
            error = EventAgent.SetService(dispatcher, loginInfo.ServiceID, changeSubscribedEventTypes);
            if (error == Error.OK)
            {
                // The service registers its address with the core, so that clients can locate it, and renews it.
                _registeredServiceHandler = new RegisteredServiceHandler(new DefaultServiceRegistry(EntityAgent.RegisterService, EntityAgent.DeregisterService),
                                                                         new ThreadingTimerAdapter(), TimeSpan.FromMinutes(1), TimeSpan.FromSeconds(10));
                error = _registeredServiceHandler.Add(loginInfo.ServiceID, loginInfo.ReType, loginInfo.ServiceHost, loginInfo.ServicePort, VmsTimeout.Default);
            }
            return error;
        }

        /// <summary>
        /// The crypto service gives the salt the passwords are hashed with, then checks the user and answers with the
        /// encryption of all further traffic and the user's token.
        /// </summary>
        private MethodResult<Tuple<string, byte[], byte[]>> Login(ICommunicationProtocol protocol, ILoginProvider loginProvider)
        {
            var error = _cryptoAgent.Init(new CryptoProxyImpl(protocol));
            if (error != Error.OK)
            {
                return new MethodResult<Tuple<string, byte[], byte[]>>(error);
            }
            Salt = _cryptoAgent.Salt;

            var login = loginProvider.Login();
            if (login.Result != Error.OK)
            {
                Log.Info("Login", "Login of " + LoginInfo?.User + " refused: " + login.Result);
                return login;
            }
            _transformation = CryptoTransformationProviderFactory.Create(login.ReturnValue.Item1, login.ReturnValue.Item2);
            if (_transformation != null)
            {
                protocol.SendTransformation = _transformation.Encrypt;
                protocol.ReceiveTransformation = _transformation.Decrypt;
                ((SrpcCommunicationProtocol)protocol).EncryptTraffic = true;
            }
            return login;
        }

        /// <summary>
        /// Logs in again with the login info on a new connection to the core service and moves the agents to it. With UseNat
        /// the core's NAT list first maps the internal addresses of the installation's services to their translated ones, so
        /// that every connection opened from then on goes to the address seen from outside.
        /// </summary>
        internal Error Reconnect()
        {
            if (LoginInfo.UseNat)
            {
                var natList = EntityAgent.GetHeavyweightEntityByID<NatList>(new NatList().ID);
                if (natList.Result != Error.OK)
                {
                    return natList.Result;
                }
                foreach (var entry in natList.ReturnValue.Entries)
                {
                    NatMapping.Set(InstallationID, entry.OriginalAddress.Host, entry.OriginalAddress.Port, entry.TranslatedAddress);
                }
            }

            var protocol = CommunicationProtocolFactory.CreateClientCommunicationProtocol(LoginInfo.Host, LoginInfo.Port, 0);
            if (protocol.Result != Error.OK)
            {
                return protocol.Result;
            }
            var oldCryptoAgent = _cryptoAgent;
            var login = Login(protocol.ReturnValue, new LoginProviderBuilder(_cryptoAgent = new CryptoAgent()).Build(LoginInfo));
            oldCryptoAgent?.Dispose();
            if (login.Result != Error.OK)
            {
                protocol.ReturnValue.Dispose();
                return login.Result;
            }

            var proxy = new CoreServiceProxyImpl(protocol.ReturnValue, SrpcRequestNameRepository);
            var error = new CoreSwitcher().SwitchAgentsToNewCore(proxy,
                Tuple.Create<IServiceAgent, string>(TokenAgent, "TokenAgent"),
                Tuple.Create<IServiceAgent, string>(EntityAgent, "EntityAgent"),
                Tuple.Create<IServiceAgent, string>(EventAgent, "EventAgent"),
                Tuple.Create<IServiceAgent, string>(AuthAgent, "AuthorizationAgent"),
                Tuple.Create<IServiceAgent, string>(LicenseAgent, "LicenseAgent"),
                Tuple.Create<IServiceAgent, string>(AlarmAgent, "AlarmAgent"),
                Tuple.Create<IServiceAgent, string>(PersonalLayerAgent, "PersonalLayerAgent"),
                Tuple.Create<IServiceAgent, string>(ExportPreparationAgent, "ExportPreparationAgent"),
                Tuple.Create<IServiceAgent, string>(EntitySharingAgent, "EntitySharingAgent"),
                Tuple.Create<IServiceAgent, string>(EntityRestrictingAgent, "EntityRestrictingAgent"),
                Tuple.Create<IServiceAgent, string>(RecognitionAgent, "RecognitionAgent"));
            if (error != Error.OK)
            {
                return error;
            }

            DisconnectExistingProxy();
            _proxy = proxy;
            _proxy.ConnectionStateChanged += OnConnectionStateChanged;
            var tokenAgent = (TokenAgent)TokenAgent;
            tokenAgent.DeregisterForTokenRefresh(tokenAgent.Token, tokenAgent);
            tokenAgent.Init(login.ReturnValue.Item3);
            // The installation is connected again, on the new connection.
            OnConnectionStateChanged(ConnectionState.CONNECTED);
            return Error.OK;
        }

        /// <summary>
        /// The same check the login makes, for the logged-in installation: it asks the crypto service again.
        /// </summary>
        public MethodResult<Tuple<string, byte[], byte[]>> IsAuthorized(ClientLoginInfo loginInfo)
        {
            if (_cryptoAgent == null)
            {
                return new MethodResult<Tuple<string, byte[], byte[]>>(new Error(ErrorCode.InstallationNotInitialized));
            }
            return new LoginProviderBuilder(_cryptoAgent).Build(loginInfo).Login();
        }

        private Error CreateAgents(ICoreServiceProxy proxy, IAgentFactory factory, byte[] token)
        {
            _proxy = proxy;
            _proxy.ConnectionStateChanged += OnConnectionStateChanged;

            TokenAgent = new TokenAgent(new JwtTokenHandler(), OnInvalidToken, new DefaultTimeService(),
                                        new DefaultTimerService(TimeSpan.FromSeconds(30), TimeSpan.FromSeconds(30), false), new DefaultTaskService());
            TokenAgent.SwitchToNewProxy(proxy);
            if (token != null)
            {
                ((TokenAgent)TokenAgent).Init(token);
            }

            var agents = factory.Create(proxy, TokenAgent, PreregisterInstallation);
            if (agents.Result != Error.OK)
            {
                Log.Info("CreateAgents", "Cannot create the agents: " + agents.Result);
                return agents.Result;
            }

            var collection = agents.ReturnValue;
            EntityAgent = collection.EntityAgent;
            EntitySharingAgent = collection.EntitySharingAgent;
            EntityRestrictingAgent = collection.EntityRestrictingAgent;
            PersonalLayerAgent = collection.PersonalLayerAgent;
            ExportPreparationAgent = collection.ExportPreparationAgent;
            EventAgent = collection.EventAgent;
            AuthAgent = collection.AuthorizationAgent;
            AlarmAgent = collection.AlarmAgent;
            LicenseAgent = collection.LicenseAgent;
            RecognitionAgent = collection.RecognitionAgent;
            InstallationID = EntityAgent.InstallationID;
            CustomMediaManager = new CustomMediaManager { EntityAgent = EntityAgent };
            // The core the client logged in at, which the main window's header and the login's warnings name.
            if (LoginInfo != null)
            {
                EntityAgent.CoreServiceAddress = new ServerAddress(LoginInfo.Host, LoginInfo.Port);
            }

            EventAgent.HeavyweightEventReceived += OnHeavyweightEventReceived;
            EventAgent.ProfileChanged += OnProfileChanged;
            AuthAgent.AuthorizationChanged += OnAuthorizationChanged;
            LicenseAgent.LicenseChanged += OnLicenseChanged;
            return Error.OK;
        }

        private void PreregisterInstallation(IEntityAgent entityAgent)
        {
            InstallationID = entityAgent.InstallationID;
            InstallationManager.GetInstance().PreregisterInstallation(InstallationID, this);
        }

        /// <summary>
        /// The user of the token, else the user of the login name, becomes the current user, with the profile it works in
        /// (the user's own, else one of its groups'); with several to choose from, the login asks which one.
        /// </summary>
        private Error SetCurrentUser(ClientLoginInfo loginInfo)
        {
            long userID = TokenAgent.Token?.Payload?.UserId ?? 0;
            if (userID <= 0)
            {
                var user = AuthAgent.GetAllUsers().FirstOrDefault(candidate => string.Equals(candidate.Name, loginInfo.User, StringComparison.OrdinalIgnoreCase));
                if (user == null)
                {
                    return new Error(ErrorCode.CoreCallingUserUnknown);
                }
                userID = user.ID;
            }

            var error = AuthAgent.SetCurrentUser(userID);
            if (error != Error.OK)
            {
                return error;
            }
            ClientId = userID;
            return SetCurrentProfile(userID, loginInfo.GetProfile, false);
        }

        /// <summary>
        /// The change-profile menu command: the current user's profile chosen again as at the login; a choice that is
        /// cancelled changes nothing.
        /// </summary>
        public Error ChangeProfile(Func<List<Profile>, Profile> getProfile)
        {
            return SetCurrentProfile(AuthAgent.CurrentUserID, getProfile, true);
        }

        private Error SetCurrentProfile(long userID, Func<List<Profile>, Profile> getProfile, bool cancelable)
        {
            var profile = new ProfileProvider(this).GetUserProfile(userID, TokenAgent.Token);
            if (profile.Result != Error.OK)
            {
                return profile.Result;
            }
            var chosen = getProfile != null ? getProfile(new List<Profile> { profile.ReturnValue }) : profile.ReturnValue;
            if (chosen == null && cancelable)
            {
                return new Error(ErrorCode.UserCancel);
            }
            var details = new UserLoginDetails
            {
                UserID = userID,
                IpAddress = EnvironmentUtils.GetIPAddress(),
                WindowsUserName = Environment.UserName,
            };
            return EventAgent.SetCurrentProfile(chosen ?? profile.ReturnValue, details);
        }

        private void OnInvalidToken()
        {
            Log.Info("OnInvalidToken", "The token of installation " + InstallationID + " is no longer valid.");
            OnConnectionStateChanged(ConnectionState.DISCONNECTED);
        }

        #endregion

        #region Events of the installation

        private void OnConnectionStateChanged(ConnectionState state)
        {
            ConnectionStateChanged?.Invoke(InstallationID, state);
        }

        /// <summary>
        /// Every event goes first to the agents and managers that follow the installation's state, then to the
        /// subscribers of the installation.
        /// </summary>
        private void OnHeavyweightEventReceived(HeavyweightEvent evt)
        {
            _agentInformer.InformEntityAgent(EntityAgent, evt);
            _agentInformer.InformAuthorizationAgent(InstallationID, evt, null);
            _agentInformer.InformLicenseAgent(InstallationID, evt);
            _agentInformer.InformAlarmAgent(InstallationID, evt);
            _agentInformer.InformPersonalLayerAgent(evt);
            _agentInformer.InformAlarmManager(evt);
            _agentInformer.InformPatrolManager(evt);
            HeavyweightEventReceived?.Invoke(evt);
        }

        private void OnProfileChanged(Profile newProfile, Profile oldProfile)
        {
            ProfileChanged?.Invoke(newProfile, oldProfile);
        }

        private void OnAuthorizationChanged(Guid installationID)
        {
            AuthorizationChanged?.Invoke(InstallationID);
        }

        private void OnLicenseChanged(Guid installationID, EventType type)
        {
            LicenseChanged?.Invoke(installationID, type);
        }

        public void Announce(HeavyweightEvent evt)
        {
            EventAgent?.Announce(evt);
        }

        #endregion

        public bool IsEqualOrSubtypeOf(EntityType superType, EntityType typeToCheck)
        {
            return EntityAgent != null ? EntityAgent.IsEqualOrSubtypeOf(superType, typeToCheck) : superType == typeToCheck;
        }

        /// <summary>
        /// Ends the connection to the core service; the agents stay until the facade is disposed.
        /// </summary>
        public void DisconnectExistingProxy()
        {
            if (_proxy != null)
            {
                _proxy.ConnectionStateChanged -= OnConnectionStateChanged;
                _proxy.Dispose();
                _proxy = null;
            }
        }

        public void Dispose()
        {
            DisconnectExistingProxy();
            _registeredServiceHandler?.Dispose();
            if (EventAgent != null)
            {
                EventAgent.HeavyweightEventReceived -= OnHeavyweightEventReceived;
                EventAgent.ProfileChanged -= OnProfileChanged;
            }
            RecognitionAgent?.Dispose();
            AlarmAgent?.Dispose();
            AuthAgent?.Dispose();
            EventAgent?.Dispose();
            PersonalLayerAgent?.Dispose();
            EntityAgent?.Dispose();
            TokenAgent?.Dispose();
            _cryptoAgent?.Dispose();
        }

        /// <summary>
        /// Opens SRPC connections for this installation: to the core service and to any service it locates, encrypted as
        /// the login agreed, and through the NAT mapping where the client is behind one.
        /// </summary>
        private sealed class ClientCommunicationProtocolFactory : ICommunicationProtocolFactory
        {
            private readonly InstallationFacade _installation;

            public ClientCommunicationProtocolFactory(InstallationFacade installation)
            {
                _installation = installation;
            }

            public MethodResult<ICommunicationProtocol> CreateClientCommunicationProtocol(string host, int port, long serviceID)
            {
                var result = CreateNotRunningClientCommunicationProtocol(host, port, serviceID);
                if (result.Result != Error.OK)
                {
                    return result;
                }
                var error = ((SrpcCommunicationProtocol)result.ReturnValue).Init();
                if (error != Error.OK)
                {
                    result.ReturnValue.Dispose();
                    return new MethodResult<ICommunicationProtocol>(error);
                }
                return result;
            }

            public MethodResult<ICommunicationProtocol> CreateNotRunningClientCommunicationProtocol(string host, int port, long serviceID)
            {
                var address = NatMapping.Map(_installation.InstallationID, host, port) ?? new ServerAddress(host, port);
                var protocol = new SrpcCommunicationProtocol
                {
                    RemoteHost = address.Host,
                    RemotePort = address.Port,
                    ServiceID = serviceID,
                };
                var transformation = _installation._transformation;
                if (transformation != null)
                {
                    protocol.SendTransformation = transformation.Encrypt;
                    protocol.ReceiveTransformation = transformation.Decrypt;
                }
                return new MethodResult<ICommunicationProtocol>(protocol);
            }
        }
    }
}
