using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.DataAccess;
using SolneDor.ImageResources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Abstractions;
using SolneDor.BusinessLogic.Joystick;
using SolneDor.DataAccess.Srpc;
using InstallationID = System.Guid;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Singleton class to be used to connect to an installation.
    /// </summary>
    public class InstallationManager : IInstallationRepository, IDisposable
    {
        #region PRIVATE MEMBERS

        private static Base.ILogger Log = Base.LoggerFactory.GetLogger(typeof(InstallationManager));
        private readonly object _loggerLock = new object();
        private readonly object _existingInstallationLock = new object();

        /// <summary>
        /// Dictionary containing all connected installations.
        /// </summary>
        private Dictionary<InstallationID, InstallationFacade> _installations = new Dictionary<InstallationID, InstallationFacade>();
        /// <summary>
        /// Dictionary containing all pre-registered installations.
        /// </summary>
        private Dictionary<InstallationID, InstallationFacade> _preregisteredInstallations = new Dictionary<InstallationID, InstallationFacade>();

        #endregion

        #region PROPERTIES

        public IPatrolManager PatrolManager { get; }

        #endregion

        #region PUBLIC MEMBERS

        public AlarmManager AlarmManager;

        /// <summary>
        /// Is set to true if the client could not connect to all installations.
        /// </summary>
        public bool IsFailoverStateActive
        {
            get
            {
                // With no connected installation the client counts as being in failover, so an
                // empty manager never reports a healthy state.
                if (GetInstallationIDs().Count == 0)
                {
                    return true;
                }

                var installations = GetInstallationIDs();
                // GetInstallation also looks in pre-registered installations and those with
                // license problems, but only IDs from the connected set are asked here; one
                // failing installation is enough to report failover.
                return installations.Select(GetInstallation).Any(installation => installation != null && installation.IsFailoverStateActive);
            }
        }

        /// <summary>
        /// The server connection state of an installation has been changed
        /// </summary>
        public event Action<InstallationID, ConnectionState> ConnectionStateChanged;

        /// <summary>
        /// This event is raised when a <see cref="HeavyweightEvent"/> has been received.
        /// </summary>
        public event Action<HeavyweightEvent> HeavyweightEventReceived;

        /// <summary>
        /// Raised when a new profile is selected
        /// </summary>
        public event Action<SolneDor.BusinessLogic.HeavyweightEntities.Profile, SolneDor.BusinessLogic.HeavyweightEntities.Profile> ProfileChanged;

        /// <summary>
        /// Raised when authorization changes
        /// </summary>
        public event Action<InstallationID> AuthorizationChanged;

        /// <summary>
        /// Raised when the license object for an installation changes
        /// </summary>
        public event Action<InstallationID> LicenseChanged;

        public List<Tuple<InstallationFacade, string>> InstallationsWithLicenseProblems;

        #endregion

        #region SINGLETON

        /// <summary>
        /// The singleton instance of <see cref="InstallationManager"/>.
        /// </summary>
        private static InstallationManager Instance = null;
        /// <summary>
        /// Lock for the <see cref="Instance"/>.
        /// </summary>
        private static Object InstanceLock = new Object();

        /// <summary>
        /// Protected constructor to prevent instantiation of this class from outside.
        /// </summary>
        protected InstallationManager()
        {
            InstallationsWithLicenseProblems = new List<Tuple<InstallationFacade, string>>();
            PatrolManager = new PatrolManager();
        }

        /// <summary>
        /// Returns the instance of <see cref="InstallationManager"/>.
        /// </summary>
        /// <returns>The instance of <see cref="InstallationManager"/>.</returns>
        public static InstallationManager GetInstance()
        {
            // Creation and wiring happen under the same lock, so the AlarmManager and the joystick
            // delegate are set exactly once before any caller sees the instance.
            lock (InstanceLock)
            {
                if (Instance == null)
                {
                    Instance = new InstallationManager();
                    Instance.AlarmManager = BusinessLogic.AlarmManager.GetInstance();
                    // The delegate calls GetInstance again; this is safe here because the lock is
                    // reentrant on the same thread and the instance is already assigned.
                    JoystickManagerFactory.IsMultiInstallationLoginDelegate = GetMultiInstallationLogin;
                }
                return Instance;
            }
        }

        /// <summary>
        /// Set a specified instance of <see cref="InstallationManager"/>.
        /// </summary>
        protected static void SetInstance(InstallationManager newInstance)
        {
            lock (InstanceLock)
            {
                // The previous instance is disposed before being replaced, which clears its
                // subscribers and disconnects all of its installations.
                Instance?.Dispose();

                Instance = newInstance;
                Instance.AlarmManager = BusinessLogic.AlarmManager.GetInstance();
                JoystickManagerFactory.IsMultiInstallationLoginDelegate = GetMultiInstallationLogin;
            }
        }

        /// <summary>
        /// True only with two or more connected installations; pre-registered ones are not counted.
        /// </summary>
        private static bool GetMultiInstallationLogin()
        {
            return GetInstance().Count() > 1;
        }
        #endregion


        #region PRIVATE MEMBERS

        private bool _initDone;

        private IFileSystem _fileSystem;

        #endregion

        #region EVENTS

        /// <summary>
        /// Subscribers are dropped first so that disconnecting installations below raises no events
        /// to the outside; LicenseChanged is not cleared here.
        /// </summary>
        public void Dispose()
        {
            AuthorizationChanged = null;
            ConnectionStateChanged = null;
            HeavyweightEventReceived = null;
            ProfileChanged = null;

            _preregisteredInstallations?.Clear();

            if (_installations != null)
            {
                // The values are copied because disposing a facade may raise events that change
                // the dictionary while it is being enumerated.
                var installations = new List<InstallationFacade>(_installations.Values);
                foreach (var installation in installations)
                {
                    installation.DisconnectExistingProxy();
                    installation.Dispose();
                }

                _installations.Clear();
            }
        }

        public int Count()
        {
            return _installations.Count;
        }

        public void InitAlarmManager()
        {
            AlarmManager.InitClient();
        }

        /// <summary>
        /// Pre-registers an installation so that entities can resolve their ancestor entities
        /// during the initialization.
        /// </summary>
        /// <param name="installationID">Id of the installation to be pre-registered</param>
        /// <param name="installation">Installation facade of the installation to be pre-registered</param>
        /// <returns>True if the installation has been pre-registered or false if it has not been registered</returns>
        internal bool PreregisterInstallation(InstallationID installationID, InstallationFacade installation)
        {
            // Duplicates are refused rather than replaced, so the first facade pre-registered for
            // an ID stays until it is removed.
            if (installation == null || installationID.Equals(Guid.Empty) || _preregisteredInstallations.ContainsKey(installationID))
            {
                return false;
            }

            _preregisteredInstallations.Add(installationID, installation);
            return true;
        }

        /// <summary>
        /// Adds an installation to the list of all connected installations.
        /// </summary>
        /// <param name="installationID">Installation ID of the installation to be added.</param>
        /// <param name="installation">Installation facade of the installation to be added.</param>
        /// <returns>Returns indicating if the installation could be added to the <see cref="InstallationManager"/>.</returns>
        protected SolneDor.Base.Error AddInstallation(InstallationID installationID, InstallationFacade installation)
        {
            if ((installation == null) || installationID.Equals(Guid.Empty))
            {
                return new Error(ErrorCode.InternalServerError);
            }

            // A second connection to the same installation ID is rejected; the caller gets an
            // error and keeps ownership of the facade.
            if (_installations.ContainsKey(installationID))
            {
                Log.Info("AddInstallation", "An installation with the same installation id is already connected. Installatio id: " + installationID);
                Log.Info("AddInstallation", "Multiple connections to the same installation are not supported.");
                return new Base.Error(SolneDor.Base.ErrorCode.InternalServerError);
            }

            _installations.Add(installationID, installation);
            // The event is raised only after the facade is in the dictionary, so handlers can
            // already look it up by ID.
            FireOnConnectionStateChanged(installationID, ConnectionState.CONNECTED);

            return SolneDor.Base.Error.OK;
        }

        /// <summary>
        /// Removes an installation from the list of all connected installations.
        /// </summary>
        /// <param name="installationID">Installation ID of the installation to be removed.</param>
        /// <returns>Returns indicating if the installation could be removed from the <see cref="InstallationManager"/>.</returns>
        protected bool RemoveInstallation(InstallationID installationID)
        {
            if (installationID.Equals(Guid.Empty) || !_installations.ContainsKey(installationID))
            {
                return false;
            }

            // A failing handler must not stop the removal, otherwise the installation would stay
            // listed as connected.
            try
            {
                FireOnConnectionStateChanged(installationID, ConnectionState.DISCONNECTED);
            }
            catch (Exception e)
            {
                Log.Info("RemoveInstallation", e.GetType().Name + ": " + e.Message);
            }

            _preregisteredInstallations.Remove(installationID);
            _installations.Remove(installationID);
            // Removal also drops the NAT mapping for this ID, so a later reconnect starts without
            // a stale mapping.
            NatMapping.Remove(installationID);

            return true;
        }

        /// <summary>
        /// Returns a connected <see cref="IInstallationFacade"/> by InstallationID.
        /// </summary>
        /// <param name="installationID">Installation ID of the entity to get the installation for.</param>
        /// <returns>Connected <see cref="IInstallationFacade"/> or null if no installation with the specified ID is connected.</returns>
        public IInstallationFacade GetInstallationFacade(InstallationID installationID)
        {
            if (installationID.Equals(Guid.Empty))
            {
                return null;
            }

            // Connected installations take priority over pre-registered ones with the same ID.
            if (_installations.TryGetValue(installationID, out InstallationFacade installation))
            {
                return installation;
            }

            if (_preregisteredInstallations.TryGetValue(installationID, out installation))
            {
                return installation;
            }

            return null;
        }

        /// <summary>
        /// Returns a connected <see cref="InstallationFacade"/> by InstallationID.
        /// </summary>
        /// <param name="installationID">Installation ID of the installation.</param>
        /// <returns>Connected <see cref="InstallationFacade"/> or null if no installation with the specified ID is connected.</returns>
        public InstallationFacade GetInstallation(InstallationID installationID)
        {
            if (installationID.Equals(Guid.Empty))
            {
                return null;
            }

            if (_installations.TryGetValue(installationID, out InstallationFacade installation))
            {
                return installation;
            }

            if (_preregisteredInstallations.TryGetValue(installationID, out installation))
            {
                return installation;
            }

            // Installations rejected for license reasons can still be resolved by ID, so names and
            // entities stay available for them.
            if (InstallationsWithLicenseProblems.Any(i => i.Item1.InstallationID.Equals(installationID)))
            {
                return InstallationsWithLicenseProblems.First(i => i.Item1.InstallationID.Equals(installationID)).Item1;
            }

            return null;

        }

        /// <summary>
        /// Sets an existing InstallationFacade. Not for clients!
        /// </summary>
        /// <param name="installation">Installation facade to be added.</param>
        protected void SetInstallation(InstallationFacade installation)
        {
            // The facade moves from pre-registered to connected; Add throws if the ID is already
            // connected.
            _preregisteredInstallations.Remove(installation.InstallationID);
            _installations.Add(installation.InstallationID, installation);
        }

        /// <summary>
        /// Starts the system logging for the installation.
        /// </summary>
        public static void StartSystemLogging()
        {
            new SystemLogger(GetInstance()).Start();
        }


        /// <summary>
        /// Method only for testing.
        /// Initializes the <see cref="InstallationManager"/>.
        /// </summary>
        /// <param name="loginInfo">Login information to be used when trying to log into the installation.</param>
        /// <param name="isOffline">Flag indicating if it's an offline installation</param>
        /// <param name="fileSystem">FileSystem</param>
        /// <returns>Installation ID and the <see cref="SolneDor.Base.Error"/> object containing error and exception.</returns>
        public MethodResult<InstallationID> Init(ClientLoginInfo loginInfo, bool isOffline, IFileSystem fileSystem)
        {
            // The file system is kept for every later facade created by this manager, not only for
            // this call.
            _fileSystem = fileSystem;
            return Init(loginInfo, isOffline);
        }

        /// <summary>
        /// Initializes the <see cref="InstallationManager"/>.
        /// </summary>
        /// <param name="loginInfo">Login information to be used when trying to log into the installation.</param>
        /// <param name="isOffline">Flag indicating if it's an offline installation</param>
        /// <returns>Installation ID and the <see cref="SolneDor.Base.Error"/> object containing error and exception.</returns>
        public MethodResult<InstallationID> Init(ClientLoginInfo loginInfo, bool isOffline = false)
        {
            if (loginInfo == null)
            {
                return new MethodResult<InstallationID>(new Base.Error(ErrorCode.InternalServerError));
            }

            // Other products create the media image cache on first use; Axis and Sylara skip it
            // here.
            if ((ProductInfo.CurrentProduct != Product.Axis)
            && (ProductInfo.CurrentProduct != Product.Sylara)
            && !ImageCacheManager.StaticCachesInitialized)
            {
                // cache already static initialized from ServiceMain
                ImageCacheManager.CreateCacheForMediaIDImages();
            }

            if (ProductInfo.CurrentProduct == Product.Axis
             || ProductInfo.CurrentProduct == Product.Sylara)
            {
                // The lock makes sure logging is initialized and system logging started only once,
                // even when several installations log in at the same time.
                lock (_loggerLock)
                {
                    if (!LoggerFactory.AlreadyInitializedFromAppSettings)
                    {
                        LoggerFactory.InitFromAppSettings();
                        StartSystemLogging();
                    }
                }
            }

            // Logging into a host that is already connected first disconnects the old session, so
            // each host has at most one connection.
            lock (_existingInstallationLock)
            {
                var existingInstallationFacades = _installations.Where(facade => facade.Value.LoginInfo.Host.Equals(loginInfo.Host)).ToList();
                if (existingInstallationFacades.Any())
                {
                    var installationIDs = existingInstallationFacades.Select(i => i.Key).ToList();
                    installationIDs.ForEach(key => { Disconnect(key); });
                }
            }

            var installation = CreateNewInstallationFacade();
            // Events are wired before Init so that state changes raised during the login already
            // reach the subscribers.
            RegisterInstallationFacadeEvents(installation);

            Error error = installation.Init(loginInfo, isOffline);
            var result = new MethodResult<InstallationID>(error);
            if (error == Error.OK)
            {
                // A second installation is only accepted if the new installation's license allows
                // multiple logins; this check uses the new license, not the one already connected.
                if (_installations.Count >= 1 && 
                    !installation.LicenseAgent.CurrentLicense.EnableMultiInstallationLogin)
                {
                    if (ProductInfo.CurrentProduct == Product.Axis
                        || ProductInfo.CurrentProduct == Product.Sylara)
                    {
                        // For Axis Geutebrück login multiple installations
                        // If the Axis installation doesn't have a license which allows multiple logins
                        // the first installation should be closed from the main thread
                        // see "BugHandlingNoMultiInstallationClosing"
                        error = AddInstallation(installation.InstallationID, installation);
                    }
                    else
                    {
                        // Other products reject the additional installation with LicensesReduced,
                        // and the already connected installations stay.
                        error = new Base.Error(ErrorCode.LicensesReduced);
                    }
                }
                else
                {
                    error = AddInstallation(installation.InstallationID, installation);
                }
                if (error == Error.OK)
                {
                    LogEventInterfaceInformation(installation);
                    result.ReturnValue = installation.InstallationID;
                }
                else
                {
                    Log.Info("Init", string.Format("Error adding installation {0}: {1}", loginInfo.Host, error));
                    // On rejection the proxy is disconnected, but the facade stays subscribed to
                    // this manager's handlers.
                    installation.DisconnectExistingProxy();
                }

                result.Result = error;

                // Set after any successful facade login, even if adding it failed; Disconnect
                // relies on this flag.
                _initDone = true;
            }
            // Pre-registration only has to last during Init, so it is removed whatever the result.
            _preregisteredInstallations.Remove(installation.InstallationID);
            return result;
        }

        /// <summary>
        /// Logs information about the installation's available servers, event sources and event types
        /// </summary>
        /// <param name="installationFacade">The installation to analyze</param>
        private void LogEventInterfaceInformation(IInstallationFacade installationFacade)
        {
            new EventInterfaceInformationPrinter().Print(str => Log.Info("LogEventInterfaceInformation", str), installationFacade);
        }

        private void RegisterInstallationFacadeEvents(InstallationFacade installationFacade)
        {
            installationFacade.ConnectionStateChanged += new Action<Guid, ConnectionState>(OnInstallationConnectionStateChanged);
            installationFacade.HeavyweightEventReceived += new Action<HeavyweightEvent>(OnHeavyweightEventReceived);
            installationFacade.ProfileChanged += new Action<Profile, Profile>(OnProfileChanged);
            installationFacade.AuthorizationChanged += new Action<InstallationID>(OnAuthorizationChanged);
            installationFacade.LicenseChanged += new Action<Guid, EventType>(OnLicenseChanged);
        }
        
        public MethodResult<InstallationID> InitService(ServiceLoginInfo loginInfo, ISrpcDispatcher dispatcher, Action<System.Collections.Generic.List<long>> changeSubscribedEventTypes)
        {
            if (loginInfo == null)
            {
                return new MethodResult<InstallationID>(new Base.Error(ErrorCode.InternalServerError));
            }

            if ((ProductInfo.CurrentProduct != Product.Axis)
                && (ProductInfo.CurrentProduct != Product.Sylara)
            && !ImageCacheManager.StaticCachesInitialized)
            {
                // cache already static initialized from ServiceMain
                ImageCacheManager.CreateCacheForMediaIDImages();
            }

            // Starts as Unknown, so a successful login whose AddInstallation fails still returns
            // an error with no installation ID.
            var result = new MethodResult<InstallationID>(Error.Unknown);
            var host = loginInfo.SolneDorHost;

            // Remove existing installations first
            var existingInstallationFacades = _installations.Where(facade => facade.Value.LoginInfoService.SolneDorHost.Equals(host)).ToList();
            foreach (var pair in existingInstallationFacades)
            {
                var oldInstallationFacade = pair.Value;
                oldInstallationFacade.DisconnectExistingProxy();
                RemoveInstallation(pair.Key);
                oldInstallationFacade.Dispose();
            }

            var installation = CreateNewInstallationFacade();
            installation.ConnectionStateChanged += new Action<Guid, ConnectionState>(OnInstallationConnectionStateChanged);
            installation.HeavyweightEventReceived += new Action<HeavyweightEvent>(OnHeavyweightEventReceived);
            installation.ProfileChanged += new Action<Profile, Profile>(OnProfileChanged);
            installation.AuthorizationChanged += new Action<InstallationID>(OnAuthorizationChanged);
            installation.LicenseChanged += new Action<Guid, EventType>(OnLicenseChanged);

            Error error = installation.InitService(loginInfo, dispatcher, changeSubscribedEventTypes);
            if (error == Error.OK)
            {
                error = AddInstallation(installation.InstallationID, installation);
                if (error == Error.OK)
                {
                    result = new MethodResult<InstallationID>(installation.InstallationID);
                }

                _initDone = true;
            }
            else
            {
                result = new MethodResult<InstallationID>(error);
                // A facade that failed to log in is unsubscribed and disposed here and is never
                // registered.
                DisposeInstallationFacade(installation);
            }
            return result;
        }

        protected virtual InstallationFacade CreateNewInstallationFacade()
        {
            // Without an injected file system the real one is used.
            return new InstallationFacade(_fileSystem ?? new FileSystem());
        }

        private void OnInstallationConnectionStateChanged(InstallationID installationID, ConnectionState newState)
        {
            FireOnConnectionStateChanged(installationID, newState);
        }

        private void FireOnConnectionStateChanged(Guid installationID, ConnectionState newState)
        {
            ConnectionStateChanged?.Invoke(installationID, newState);
        }

        private void OnHeavyweightEventReceived(HeavyweightEvent evt)
        {
            FireHeavyweightEventReceived(evt);
        }

        private void FireHeavyweightEventReceived(HeavyweightEvent evt)
        {
            // A failing subscriber is logged and swallowed so that event delivery from the
            // installation keeps running.
            if (HeavyweightEventReceived != null)
            {
                try
                {
                    HeavyweightEventReceived(evt);
                }
                catch (Exception e)
                {
                    Log.Error("FireHeavyweightEventReceived", string.Format("Failed to raise events because of the following exception: {0}", e));
                }
            }
        }

        private void OnProfileChanged(Profile newProfile, Profile oldProfile)
        {
            ProfileChanged?.Invoke(newProfile, oldProfile);
        }

        /// <summary>
        /// The event type is dropped; subscribers only learn which installation's license changed.
        /// </summary>
        private void OnLicenseChanged(InstallationID installationID, EventType type)
        {
            LicenseChanged?.Invoke(installationID);
        }

        private void OnAuthorizationChanged(InstallationID installationID)
        {
            AuthorizationChanged?.Invoke(installationID);
        }
        #endregion

        #region PUBLIC MEMBERS

        /// <summary>
        /// Disconnects an installation from the <see cref="InstallationManager"/>.
        /// </summary>
        /// <param name="installationID">Installation ID of the installation to be disconnected.</param>
        /// <returns>Error indicates if the installation could be disconected successfully.</returns>
        public Error Disconnect(InstallationID installationID)
        {
            // Returns Unknown for an empty ID or an installation that cannot be resolved.
            Error error = Error.Unknown;
            if (installationID.Equals(Guid.Empty))
            {
                return error;
            }

            var installation = GetInstallation(installationID);
            if (installation != null)
            {
                // Removing first raises DISCONNECTED while the facade still exists, before its
                // proxy is closed and it is disposed.
                RemoveInstallation(installationID);
                installation.DisconnectExistingProxy();
                if (_initDone && installation.EventAgent != null)
                {
                    installation.EventAgent.HeavyweightEventReceived -= OnHeavyweightEventReceived;
                }
                DisposeInstallationFacade(installation);

                error = Error.OK;
            }

            return error;
        }

        /// <summary>
        /// Returns a list of all installation ids for all connected installations.
        /// </summary>
        /// <returns>List of all connected installations.</returns>
        public List<InstallationID> GetInstallationIDs()
        {
            return _installations.Keys.ToList();
        }
        #endregion

        /// <summary>
        /// Returns a modified installation name containing the inst name if more than 1 installation is connected
        /// </summary>
        public static string FormatNameWithInstallation(InstallationID installationID, string unformattedName)
        {
            // With at most one connected installation names stay unprefixed; with more, "Cam 1"
            // becomes "[Site A] Cam 1".
            if (GetInstance().GetInstallationIDs().Count <= 1)
            {
                return unformattedName;
            }
            return "[" + GetShortInstallationName(installationID) + "] " + unformattedName;
        }

        public static string GetShortInstallationName(InstallationID installationID)
        {
            string installationName;

            var settings = ConfigurationManager.Conf.GetInstallationSettings(installationID);

            var installation = GetInstance().GetInstallation(installationID);
            var agent = installation?.EntityAgent;

            // Name order: the user's name, then the root entity name of the connected
            // installation, then the configured default.
            if (!string.IsNullOrEmpty(settings.UserSpecifiedName))
                installationName = settings.UserSpecifiedName;
            else if (agent != null)
                    installationName = agent.GetRootEntity().Name;
            else
                    installationName = settings.DefaultName;
           
            return installationName;
        }


        public static string GetLongInstallationName(InstallationID installationID)
        {
            string installationName;
            string installationAddress = string.Empty;

            var settings = ConfigurationManager.Conf.GetInstallationSettings(installationID);

            var installation = GetInstance().GetInstallation(installationID);
            var agent = installation?.EntityAgent;

            if (!string.IsNullOrEmpty(settings.UserSpecifiedName))
                installationName = settings.UserSpecifiedName;
            else if (agent != null)
                    installationName = agent.GetRootEntity().Name;
            else
                    installationName = settings.DefaultName;

            var address = agent?.CoreServiceAddress;
            if (address != null)
                installationAddress = address.ToString();

            if (!string.IsNullOrEmpty(installationAddress))
                return installationName + " (" + installationAddress + ")";

            return installationName;
        }

        private void DisposeInstallationFacade(InstallationFacade installationFacade)
        {
            // The handlers must match those added in RegisterInstallationFacadeEvents, so the
            // facade stops calling into this manager after disposal.
            installationFacade.ConnectionStateChanged -= new Action<Guid, ConnectionState>(OnInstallationConnectionStateChanged);
            installationFacade.HeavyweightEventReceived -= new Action<HeavyweightEvent>(OnHeavyweightEventReceived);
            installationFacade.ProfileChanged -= new Action<Profile, Profile>(OnProfileChanged);
            installationFacade.AuthorizationChanged -= new Action<InstallationID>(OnAuthorizationChanged);
            installationFacade.LicenseChanged -= new Action<Guid, EventType>(OnLicenseChanged);
            installationFacade.Dispose();
        }


        public static bool IsEntityAndAllParentsEnabledAndWithoutError(InstallationID installationID, long entityID)
        {
            var facade = GetInstance().GetInstallation(installationID);

            // An installation that cannot be resolved counts as not enabled.
            return facade != null
                   && facade.EntityAgent.IsEntityAndAllParentsEnabledAndWithoutError(entityID);
        }

        public static LightweightEntity GetLightweightEntity(InstallationID installationID, long entityID)
        {
            var facade = GetInstance().GetInstallation(installationID);
            return facade?.EntityAgent.GetLightweightEntity(entityID);
        }


        public static List<LightweightEntity> GetLightweightEntitiesByType(EntityType type)
        {
            var res = new List<LightweightEntity>();

            var installationIDCollection = GetInstance().GetInstallationIDs();
            var facades = installationIDCollection.Select((installation) => GetInstance().GetInstallation(installation))
                                                  .Where(facade => facade != null);
            foreach (var facade in facades)
                res.AddRange(facade.EntityAgent.GetLightweightEntitiesByType(type));
            return res;
        }

        public static MethodResult<List<T>> GetHeavyweightEntitiesByType<T>(EntityType type) where T : HeavyweightEntity
        {
            var res = new List<T>();

            var installationIDCollection = GetInstance().GetInstallationIDs();
            var facades = installationIDCollection.Select((installation) => GetInstance().GetInstallation(installation))
                                                  .Where(facade => facade != null);

            MethodResult<System.Collections.Generic.List<T>> methodResult = new MethodResult<List<T>>(Error.OK);

            foreach (var facade in facades)
            {
                // Only entities from installations that answered OK are collected; the result code
                // returned is that of the last installation, so an earlier failure can be hidden
                // by a later success.
                methodResult = facade.EntityAgent.GetHeavyweightEntitiesByType<T>(type);
                if(methodResult.Result == Error.OK)
                    res.AddRange(methodResult.ReturnValue);
            }

            return new MethodResult<List<T>>(methodResult.Result, res);
        }




        public static EntityType GetEntityTypeOfEventSource(HeavyweightEvent evt)
        {
            // Unknown is returned when the installation or the source entity is unknown.
            var res = EntityType.Unknown;
            var installation = GetInstance().GetInstallation(evt.InstallationID);
            if (installation == null)
                return res;

            // A deleted entity can no longer be looked up, so its type is taken from the deletion
            // event itself.
            if (evt.Type == EventType.ENTITY_DELETED)
            {
                var deletedEvt = evt as EntityDeleted;
                if (deletedEvt != null)
                    res = deletedEvt.EntityType;
            }
            else
            {
                var entity = installation.EntityAgent.GetLightweightEntity(evt.SourceID);
                if (entity != null)
                    res = entity.Type;
            }
            return res;
        }

        public static long GetNextId(InstallationID installationID, bool blocking)
        {
             var facade = GetInstance().GetInstallation(installationID);
             // Returns -1 if the installation cannot be resolved; the blocking flag selects NextId
             // or NextIdNonBlocking.
             return facade != null
                        ? (blocking ? facade.EntityAgent.NextId : facade.EntityAgent.NextIdNonBlocking)
                        : -1;
        }

        public static long GetNextId(InstallationID installationID)
        {
            return GetNextId(installationID, true);
        }
    }
}
