/*
 * Drives one camera or audio source entity through its connection lifecycle with a table-driven
 * state machine: locate the entity's service, build an SRPC layer and attach the camera proxy,
 * fetch the parent server, open the media and content streams, set stream parameters, then
 * repeatedly reconcile RequiredState against RequestedState in DoRequests. Most server calls run
 * on worker tasks and report back by setting CamStateMachine.SmEvent, and the table picks the next
 * action from the current state and that event. Failures usually post EV_NetworkError, which leads
 * to SetupWait or SetupRandomWait and a later EV_Reconnect from the one-shot reconnect timer.
 * Incoming frames are routed by transaction ID to the FrameRequester, the GOP cache or
 * OnNewMediaFrameEvent. Swapping the SRPC layer, proxy and media stream shares _disconnectLock
 * with Dispose, while PTZ commands and preset fetches run on their own timers.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.Base.Helpers;
using SolneDor.DataAccess;
using SolneDor.DataAccess.Cameras;
using SolneDor.DataAccess.Srpc;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.MediaStream;

namespace SolneDor.BusinessLogic.Camera
{
    public class CameraEngine : BaseAgent, ITimedPTZHandler
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof (CameraEngine));

        /// <summary>
        /// Held by Dispose, ReplaceOldSrpcLayer and OpenContentStream, so the proxy, the SRPC layer
        /// and the MediaStream are swapped or torn down by one thread at a time and nothing new is
        /// attached once IsDisposed is set.
        /// </summary>
        private readonly object _disconnectLock = new object();
        /// <summary>
        /// Serialises OnNewMediaFrameList, so only one frame list at a time is checked against the
        /// newest transaction and delivered.
        /// </summary>
        private readonly object _debuggingThreadLock = new object();

        /// <summary>
        /// Cached by Init from GetParentEntityType and read only when asked whether the parent is
        /// one of the two special server types; profile and fps changes look the type up again
        /// instead of using this value.
        /// </summary>
        private EntityType _parentEntityType;
        /// <summary>
        /// Set at the start of Dispose, before IsDisposed, so timer callbacks, SetupWait,
        /// SetupRandomWait and entity events that arrive during teardown return early.
        /// </summary>
        private bool _disposing;
        /// <summary>
        /// True only when the device definition can do audio, the base profile or some video
        /// profile has audio enabled, and the user has the audio right or rights are ignored;
        /// CheckSpeed updates SendAudio only while it is true.
        /// </summary>
        private bool _withAudio;
        /// <summary>
        /// Nine classifications, normal, selected and alarm for each of the three tile sizes; each
        /// starts at -1 until a profile or SetClassificationForService fills it, and
        /// SetVideoClassificationFromTileSize picks one of them.
        /// </summary>
        public CamSettingsClassification<int> CamClassifications { get; set; } = new CamSettingsClassification<int>(-1, -1, -1, -1, -1, -1, -1, -1, -1);
        /// <summary>
        /// Created once by the constructor and re-initialised on each new SRPC layer by
        /// ReplaceOldSrpcLayer; Dispose sets it to null, which is why worker tasks copy it or check
        /// it for null before use.
        /// </summary>
        protected ICameraProxy CamProxy;
        /// <summary>
        /// Built with this engine as its ITimedPTZHandler; DoPTZ hands analog PTZ movement to it.
        /// </summary>
        private readonly IPTZEngine _ptzEngine;
        /// <summary>
        /// Once SetClassificationForService sets this, CameraEngine_OnProfileChanged skips all its
        /// work, so later profile changes no longer overwrite classifications, frame rates or
        /// streaming modes.
        /// </summary>
        private bool _useAlternateVideoClassification;
        /// <summary>
        /// Frame rates for normal, selected and alarm; filled by a profile change or
        /// SetCamFpsforService and turned into RequiredState.JpegSpeed by Init and
        /// SetAppropriateSpeed.
        /// </summary>
        private CamSettings<int> _camFps = new CamSettings<int>(25000, 25000, 25000);
        /// <summary>
        /// MPEG streaming modes for normal, selected and alarm; forced to Full for the two special
        /// parent server types, and read by SetAppropriateSpeed.
        /// </summary>
        private CamSettings<StreamingMode> _camMpegStreamingMode = new CamSettings<StreamingMode>(StreamingMode.Full, StreamingMode.Full, StreamingMode.Full);
        /// <summary>
        /// Set by Init. Alarm mode enables the transcoding path and forces multicast off; VCA mode
        /// tells the media stream that picture streaming is controlled from there.
        /// </summary>
        protected StreamMode CamStreamType = StreamMode.VCA;
        /// <summary>
        /// Taken from GetDeviceDefinition in Init and replaced by the parent server's definition in
        /// GotParentCallback; when it is null audio stays off and the audio-only group check in
        /// OpenStream is skipped.
        /// </summary>
        private DeviceDefinition _camDeviceDefinition;
        /// <summary>
        /// Backing field for CamError, which raises an error event only when a different value is
        /// assigned.
        /// </summary>
        private Error _lastCamError = Error.OK;
        /// <summary>
        /// One-shot timer armed by SetupWait or SetupRandomWait; its tick posts EV_Reconnect, and
        /// LocateEntity disarms it once a connect attempt starts.
        /// </summary>
        private System.Threading.Timer _reconnectTimer;
        /// <summary>
        /// One-shot timer that retries the preset fetch after a random delay when the SRPC queue is
        /// backed up or the fetch failed.
        /// </summary>
        private System.Threading.Timer _presetTimer;
        /// <summary>
        /// True while a preset request is in flight, so GetPresetPositions does not start a second
        /// one; GotPresetPositions clears it.
        /// </summary>
        private bool _presetFetchingStarted;
        /// <summary>
        /// Logical children of type PresetPosition or Tour whose PropertyChanged is subscribed;
        /// OnCameraChildrenChanged unsubscribes and rebuilds the list, and Dispose unsubscribes and
        /// clears it.
        /// </summary>
        private List<LightweightEntity> _ptzChildren = new List<LightweightEntity>();
        /// <summary>
        /// Keeps DoTimedPTZ from sending a first command and re-arming the repeating timer while
        /// that timer is already running.
        /// </summary>
        private bool _ptzTimerStarted;
        private System.Threading.Timer _ptzTimer;
        /// <summary>
        /// Supplies a new TCP or UDP media stream for each OpenStream call.
        /// </summary>
        private readonly IMediaStreamFactory _mediaStreamFactory;
        /// <summary>
        /// Set by LocateEntity on every connect cycle and cleared by CheckLogin, so exactly one
        /// login request is sent per cycle.
        /// </summary>
        private bool _sendLogin = true;
        /// <summary>
        /// Six rights, all false until UpdateCamAuthorization asks the user information provider;
        /// live and archive requests are gated on them unless rights are ignored.
        /// </summary>
        protected MediaAgentRights AccessRightsProperty = new MediaAgentRights(false, false, false, false, false, false);
        /// <summary>
        /// The values last sent to the server. A fresh ServiceState(0) replaces it on every new
        /// SRPC layer, so each field that differs from RequiredState is sent again on the new
        /// connection.
        /// </summary>
        protected ServiceState RequestedState = new ServiceState(0);
        /// <summary>
        /// Maps read-frame transaction IDs to the RequestedState instance that issued them, so
        /// arriving frames can be matched to the seek they answer; access is locked on the
        /// dictionary itself.
        /// </summary>
        protected readonly Dictionary<long, ServiceState> TransactionIDToServiceStates = new Dictionary<long, ServiceState>();
        /// <summary>
        /// Carries the SendLock and SendUnlock flags consumed by CheckLocking and the LockTimeout
        /// passed to ReqLock.
        /// </summary>
        protected Lock RequiredLockState = new Lock(60000);
        /// <summary>
        /// Host and port reported by the locate call; reset to an empty string and -1 after a
        /// failed locate, and used both for the communication protocol and for the media stream's
        /// Init.
        /// </summary>
        private string _entHost;
        private int _entPort;
        /// <summary>
        /// The current SRPC layer, owned by this engine; it is replaced under _disconnectLock and
        /// disposed after the lock is released, and its queue count decides whether locating and
        /// preset fetches back off.
        /// </summary>
        private SrpcCommunicationProtocol _srpcLayer;
        /// <summary>
        /// Receives archive packets whose transaction ID matches its own outstanding request; it is
        /// stopped when the bandwidth optimization changes and disposed with the engine.
        /// </summary>
        protected IBufferedFrameRequester FrameRequester;

        /// <summary>
        /// Once set by SetIgnoreUserRightsFlag, the live, archive, image-stepping and audio checks
        /// pass whatever the user's rights are.
        /// </summary>
        private bool _ignoreUserRights;
        /// <summary>
        /// Replaced as a whole by GotPresetPositions on a worker thread; readers get a copy through
        /// PreSetPositions.
        /// </summary>
        private List<PresetPositionEntity> _presetPositionsList = new List<PresetPositionEntity>();
        /// <summary>
        /// Created on the first Init from the action table. Until then CamState reads as
        /// ST_Uninitialized and assignments to CamState are ignored.
        /// </summary>
        protected CameraStateMachine CamStateMachine;
        /// <summary>
        /// Source of the current archive bandwidth optimization and its change event; the handler
        /// is removed again in Dispose.
        /// </summary>
        private readonly IBandwidthOptimizationManager _bandwidthOptimizationManager;
        /// <summary>
        /// Set by SetAlternateUserProfile so CheckUserProfile keeps the supplied profile instead of
        /// reloading the user's own.
        /// </summary>
        private bool _useAlternateUserProfile;
        /// <summary>
        /// Snapshot of RequestedState.WasBackwardPlaying taken at each new read-frame request;
        /// while true, CheckIfPreRollIsRequired asks for a GOP pre-roll.
        /// </summary>
        private bool _wasBackwardPlaying;

        /// <summary>
        /// The camera name, or "[Unknown]" when the entity has no name, followed by the formatted
        /// entity ID, used as a prefix in log lines.
        /// </summary>
        private string LogIdentifier => (CamName ?? "[Unknown]") + ", " + EntityID.FormatAsIDWithOriginalValue();

        /// <summary>
        /// Set to true after the first successful preset fetch; no code here sets it back to false.
        /// </summary>
        public bool PresetsValid { get; private set; }

        /// <summary>
        /// Looked up through the entity agent on every access rather than cached, so it returns
        /// null whenever the installation, the agent or the entity is missing at that moment.
        /// </summary>
        private LightweightEntity LightweightCameraEntity
        {
            get
            {
                IEntityAgent entityAgent = GetEntityAgent();
                return entityAgent?.GetLightweightEntity(Ent.ID);
            }
        }

        protected Guid InstallationID => Ent.InstallationID;

        protected long EntityID => Ent.ID;

        public States State => CamState;

        /// <summary>
        /// True when the lightweight entity is an AudioSource or a subtype of it; audio sources
        /// never use a GOP pre-roll.
        /// </summary>
        private bool IsAudioSource => LightweightCameraEntity.IsEqualOrSubtypeOf(EntityType.AudioSource);

        /// <summary>
        /// Transcoding counts as active only in Alarm mode and only when an optimization is set.
        /// </summary>
        public bool IsTranscodingActive => CamStreamType == StreamMode.Alarm && CurrentVideoClassificationBandwidthOptimization != null;

        /// <summary>
        /// True from opening the stream through Running or Stopped; DoRequests sends image-stepping
        /// requests only while this holds.
        /// </summary>
        public bool Connected => CamState == States.ST_OpenStream || CamState == States.ST_SetStreamParams || CamState == States.ST_Running || CamState == States.ST_Stopped;

        /// <summary>
        /// Returns at once when IsDisposed is already set. Event handlers are removed first, then
        /// streams and timers are torn down under the lock, and the SRPC layer and GOP cache are
        /// disposed last, outside it.
        /// </summary>
        public virtual void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            // The optimization handler is removed before the lock is taken, so a late optimization
            // change can no longer start SetStreamParams on a proxy that is being torn down.
            if (_bandwidthOptimizationManager != null)
            {
                _bandwidthOptimizationManager.CurrentArchiveBandwidthOptimizationChanged -= OnCurrentArchiveBandwidthOptimizationChanged;
            }

            SrpcCommunicationProtocol srpcLayerToDispose;
            // The dispose flag and the teardown share the lock with the stream and layer swaps.
            // The SRPC layer and the GOP cache are disposed outside the lock.
            lock (_disconnectLock)
            {
                _disposing = true;
                Log.Debug("Dispose", "Disposing Camera " + Ent?.Name + "[ID: " + Ent?.ID + "]");
                // Removes the proxy's event handlers and disposes it; the CamProxy reference
                // itself is only set to null further down, together with IsDisposed.
                DisposeCameraProxy();
                try
                {
                    if (MediaStream != null)
                    {
                        // The frame callback and the broken-connection handler are detached before
                        // Dispose, so a stream shutting down can neither deliver frames nor post a
                        // reconnect.
                        MediaStream.OnNewImageStream = null;
                        MediaStream.OnConnectionBroken -= OnMediaStreamConnectionBroken;
                        MediaStream.Dispose();
                        MediaStream = null;
                    }
                    // MediaStream is already null at this point, so this call only stops the
                    // FrameRequester.
                    ClearImageStreamQueue();
                    FrameRequester?.Dispose();
                    FrameRequester = null;
                    var eventAgent = GetEventAgent();
                    if (eventAgent != null)
                        eventAgent.HeavyweightEventReceived -= OnEntityChangedEventInternal;
                    // The entity is looked up again here; if the agent no longer has it, the
                    // unsubscribe steps are skipped.
                    if (LightweightCameraEntity != null)
                    {
                        LightweightCameraEntity.RightChanged -= OnAuthDataChanged;
                        LightweightCameraEntity.LogicalChildrenIDs.CollectionChanged -= OnCameraChildrenChanged;
                    }
                    InstallationManager.GetInstance().ProfileChanged -= CameraEngine_OnProfileChanged;
                    // All three timers are stopped and their fields set to null; their callbacks
                    // also check IsDisposed and _disposing in case a tick is already running.
                    StopTimer(ref _reconnectTimer);
                    StopTimer(ref _presetTimer);
                    StopTimer(ref _ptzTimer);
                    foreach (var entity in _ptzChildren)
                    {
                        entity.PropertyChanged -= OnPTZEntityChanged;
                    }
                    _ptzChildren.Clear();
                }
                catch (Exception e)
                {
                    Log.Error("Dispose", "Error while Disposing Camera " + e);
                }
                // The layer is taken and the field cleared inside the lock, matching
                // ReplaceOldSrpcLayer, so exactly one of the two methods ends up owning and
                // disposing each layer.
                srpcLayerToDispose = _srpcLayer;
                _srpcLayer = null;
                CamProxy = null;
                IsDisposed = true;
            }
            srpcLayerToDispose?.Dispose();
            GOPCache.Dispose();
        }

        /// <summary>
        /// Removes the six handlers that CreateCameraProxy added and disposes the proxy; the
        /// connection-state handler is managed by ReplaceOldSrpcLayer instead.
        /// </summary>
        private void DisposeCameraProxy()
        {
            if (CamProxy != null)
            {
                CamProxy.ContentStreamEvent -= OnContentStreamEvent;
                CamProxy.RecordingEvent -= OnRecordingEvent;
                CamProxy.ServiceEvent -= OnServiceEvent;
                CamProxy.StatusControlLockEvent -= OnStatusControlLockEvent;
                CamProxy.StatusControlPriorityEvent -= OnStatusControlPriorityEvent;
                CamProxy.StatusControlPtzUserEvent -= OnStatusControlPtzUserEvent;

                CamProxy.Dispose();
            }
        }

        /// <summary>
        /// The timer is passed by ref so the field itself is set to null; a null timer is skipped.
        /// </summary>
        private static void StopTimer(ref System.Threading.Timer timer)
        {
            // Timer.Change with -1 for the due time stops any pending callback from being
            // scheduled before the timer is disposed.
            timer?.Change(-1, Timeout.Infinite);
            timer?.Dispose();
            timer = null;
        }

        /// <summary>
        /// Returns null when the installation is unknown; virtual so a derived engine can supply
        /// its own agent.
        /// </summary>
        protected virtual IEventAgent GetEventAgent()
        {
            return InstallationManager.GetInstance().GetInstallation(Ent.InstallationID)?.EventAgent;
        }

        /// <summary>
        /// Any exception from the installation lookup is logged at info level and turned into null,
        /// so callers have to handle a null agent.
        /// </summary>
        protected virtual IEntityAgent GetEntityAgent()
        {
            try
            {
                return InstallationManager.GetInstance().GetInstallation(Ent.InstallationID)?.EntityAgent;
            }
            catch (Exception ex)
            {
                Log.Info("GetEntityAgent", "Exception while get Installation: " + ex);
            }

            return null;
        }

        /// <summary>
        /// Ent is passed as a VideoSourceEntity, which is null when the entity is of another type.
        /// </summary>
        protected virtual DeviceDefinition GetDeviceDefinition()
        {
            return new DeviceDefinitionHelper().GetVideoServerDeviceDefinition(Ent as VideoSourceEntity);
        }

        /// <summary>
        /// Archive video sources report the server type they were recorded from; any other entity
        /// reports its physical parent's type, or Unknown when the agent or parent is missing,
        /// which Init treats as failure.
        /// </summary>
        protected virtual EntityType GetParentEntityType()
        {
            if ((VideoSourceEntity != null) && VideoSourceEntity.Archive.IsArchive)
            {
                return VideoSourceEntity.Archive.OriginalVideoServerType;
            }

            LightweightEntity lw = GetEntityAgent()?.GetLightweightEntity(Ent.ID);
            LightweightEntity parentLw = lw?.GetPhysicalParent();

            return parentLw == null ? EntityType.Unknown : parentLw.Type;
        }

        public VideoSourceEntity VideoSourceEntity => Ent as VideoSourceEntity;

        public MediaAgentRights AccessRights => AccessRightsProperty;

        public HeavyweightEntity Ent { get; private set; }

        public VideoClassificationBandwidthOptimization CurrentVideoClassificationBandwidthOptimization { get; set; }

        public string CamName => Ent?.Name;

        /// <summary>
        /// Returns a copy so callers cannot change the engine's list; because GotPresetPositions
        /// replaces the list on another thread, an exception while copying is caught and an empty
        /// list returned.
        /// </summary>
        public List<PresetPositionEntity> PreSetPositions
        {
            get
            {
                if (_presetPositionsList == null)
                {
                    Log.Warn("PreSetPositions", " presetPositions is null, State is " + State);
                    return new List<PresetPositionEntity>();
                }

                try
                {
                    return new List<PresetPositionEntity>(_presetPositionsList);
                }
                catch (Exception ex)
                {
                    Log.Info("PreSetPositions", "Return empty list. Exception copying PresetPositionsList: " + ex.GetType().Name + ", " + ex.Message);
                    return new List<PresetPositionEntity>();
                }
            }
        }

        /// <summary>
        /// Builds an engine with an unsubscribed proxy, an empty entity and no timers; with
        /// _reconnectTimer null, SetupWait and SetupRandomWait return without arming anything.
        /// </summary>
        protected CameraEngine()
        {
            CamProxy = new CameraProxy();
            Ent = new HeavyweightEntity();

            _ptzEngine = new PTZEngine(this);
        }

        protected CameraEngine(HeavyweightEntity ent, IMediaStreamFactory mediaStreamFactory, IUserInformationProvider userInformationProvider, TileDimensionType type = TileDimensionType.Medium)
        {
            UserInformationProvider = userInformationProvider;
            // When the user's token becomes invalid only the cached rights are re-read; no auth
            // event is raised and no reconnect is posted.
            UserInformationProvider.TokenInvalid = OnTokenInvalid;

            _bandwidthOptimizationManager = BandwidthOptimizationManagerFactory.Manager;
            // The current optimization is read before the change handler is subscribed at the end
            // of the constructor.
            CurrentVideoClassificationBandwidthOptimization = _bandwidthOptimizationManager.GetCurrentArchiveBandwidthOptimization();

            // The decider reads the newest GOP from GOPCache through this lambda each time it
            // decides, not once here.
            PFrameNavigationDecider = new PFrameNavigationDecider(() => GOPCache.ReadNewest());

            _ptzEngine = new PTZEngine(this);

            Ent = ent;
            _mediaStreamFactory = mediaStreamFactory;
            TileDimension = type;

            // The proxy and timers are created before any handler is registered, because the
            // handlers below call the proxy and arm the timers.
            CreateCameraProxy();
            CreateTimers();
            RegisterEntityChangedEvent();
            RegisterProfileChangedEvent();
            RegisterRightAndCollectionChanged();

            // The PTZ children subscriptions and the initial profile settings are applied once
            // here at construction, not only when the events fire.
            OnCameraChildrenChanged(null, null);

            // CamStateMachine is still null during construction, so this call fills
            // classifications, frame rates and modes, while its SetParameter call does nothing
            // until Init creates the machine.
            CameraEngine_OnProfileChanged(UserInformationProvider.GetUserProfile(), null);

            _bandwidthOptimizationManager.CurrentArchiveBandwidthOptimizationChanged += OnCurrentArchiveBandwidthOptimizationChanged;
        }

        /// <summary>
        /// Only re-reads the cached access rights from the user information provider.
        /// </summary>
        private void OnTokenInvalid()
        {
            UpdateCamAuthorization();
        }

        /// <summary>
        /// When the lightweight entity cannot be found, rights and child changes never reach this
        /// engine, so access rights stay as last read and the PTZ children are not rebuilt.
        /// </summary>
        private void RegisterRightAndCollectionChanged()
        {
            LightweightEntity lw = LightweightCameraEntity;
            if (lw != null)
            {
                lw.RightChanged += OnAuthDataChanged;
                lw.LogicalChildrenIDs.CollectionChanged += OnCameraChildrenChanged;
            }
            else
            {
                Log.Warn("RegisterRightAndCollectionChanged", "Can't get the Lightweight entity for the Camera. Auth check and will not work");
            }
        }

        private void RegisterProfileChangedEvent()
        {
            // Removing the handler before adding it keeps a repeated registration from subscribing
            // the same handler twice.
            InstallationManager.GetInstance().ProfileChanged -= CameraEngine_OnProfileChanged;
            InstallationManager.GetInstance().ProfileChanged += CameraEngine_OnProfileChanged;
        }

        /// <summary>
        /// Any exception, including one from a null event agent, is logged and the engine runs on
        /// without entity change events.
        /// </summary>
        private void RegisterEntityChangedEvent()
        {
            try
            {
                GetEventAgent().HeavyweightEventReceived += OnEntityChangedEventInternal;
            }
            catch (Exception ex)
            {
                Log.Info("RegisterEntityChangedEvent", "Exception: " + ex);
            }
        }

        /// <summary>
        /// All three timers start disarmed, with Infinite due time and period, and are armed only
        /// when a wait, retry or PTZ movement is needed.
        /// </summary>
        private void CreateTimers()
        {
            _reconnectTimer = new System.Threading.Timer(InvokeReconnectTimerTick, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
            _presetTimer = new System.Threading.Timer(InvokePresetTimerTick, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
            _ptzTimer = new System.Threading.Timer(InvokePTZTimerTick, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
            _ptzTimerStarted = false;
        }

        /// <summary>
        /// Creates the proxy and subscribes the six proxy events; the SRPC connection-state event
        /// is added later, when a layer is attached.
        /// </summary>
        private void CreateCameraProxy()
        {
            CamProxy = new CameraProxy();
            CamProxy.ContentStreamEvent += OnContentStreamEvent;
            CamProxy.RecordingEvent += OnRecordingEvent;
            CamProxy.ServiceEvent += OnServiceEvent;
            CamProxy.StatusControlLockEvent += OnStatusControlLockEvent;
            CamProxy.StatusControlPriorityEvent += OnStatusControlPriorityEvent;
            CamProxy.StatusControlPtzUserEvent += OnStatusControlPtzUserEvent;
        }

        /// <summary>
        /// The new optimization is always stored, but only in Alarm mode does it stop any archive
        /// playback and resend the stream parameters, which is when
        /// ReqSetTranscodingStreamParameter is used.
        /// </summary>
        protected void OnCurrentArchiveBandwidthOptimizationChanged(VideoClassificationBandwidthOptimization optimization)
        {
            CurrentVideoClassificationBandwidthOptimization = optimization;
            if (!ApplyVideoClassificationBandwidthOptimization())
            {
                return;
            }

            if (FrameRequester != null)
            {
                if (!FrameRequester.CurrentPlaybackSpeed.IsZero())
                {
                    Log.Warn("OnCurrentArchiveBandwidthOptimizationChanged", "Stopping playback for " + CamName);
                }
                FrameRequester.Stop();
            }

            SetStreamParams();
        }

        /// <summary>
        /// True only in Alarm mode; SetStreamParams also needs a non-null optimization before it
        /// takes the transcoding path.
        /// </summary>
        private bool ApplyVideoClassificationBandwidthOptimization()
        {
            return CamStreamType == StreamMode.Alarm;
        }

        /// <summary>
        /// The cast throws if CamProxy is another ICameraProxy implementation, and the result is
        /// null after Dispose.
        /// </summary>
        public CameraProxy GetProxy()
        {
            return (CameraProxy)CamProxy;
        }

        public void SetIgnoreUserRightsFlag()
        {
            _ignoreUserRights = true;
        }

        /// <summary>
        /// Fixes the stream mode, resets the machine to InitDone, reads device and audio settings,
        /// rights, presets and initial speeds, and only then posts EV_StartConnecting.
        /// </summary>
        public virtual Error Init(StreamMode streamType)
        {
            CamStreamType = streamType;
            // The machine is created once; a later Init reuses it and just resets its state and
            // event.
            if (CamStateMachine == null)
            {
                CamStateMachine = CameraStateMachine.GetInstance(CreateCamStateTable());
            }
            CamStateMachine.State = (int) States.ST_InitDone;
            CamStateMachine.SmEvent = (int) Events.EV_Processed;

            if (Ent is VideoSourceEntity)
            {
                _parentEntityType = GetParentEntityType();
                if (_parentEntityType == EntityType.Unknown)
                {
                    // An unknown parent type returns before EV_StartConnecting is posted, so the
                    // machine stays at InitDone and no connect is attempted.
                    return Error.Unknown;
                }
                _camDeviceDefinition = GetDeviceDefinition();
                if (_camDeviceDefinition != null)
                {
                    CheckAudioRights((VideoSourceEntity)Ent);
                }
                else
                {
                    Log.Warn("Init", "Cam Definition not working. Get Device Definition returns null atm.");
                    _withAudio = false;
                }
            }

            UpdateCamAuthorization();
            GetPresetPositions();
            // The first connection starts with the normal frame rate and MPEG mode;
            // SetAppropriateSpeed changes them once the alarm or selected flag changes.
            RequiredState.JpegSpeed = _camFps.Normal;
            RequiredState.MpegSpeed = _camMpegStreamingMode.Normal;
            SetVideoClassificationFromTileSize();
            CamStateMachine.SmEvent = (int) Events.EV_StartConnecting;
            // CamError is read after the connect event is posted, so it can already hold an error
            // set by a callback that ran meanwhile.
            if (CamError != Error.OK)
            {
                Log.Error("Init", string.Format("Camera {0}[ID: {1}] not loaded: {2}", Ent.Name, Ent.ID, CamError));
            }
            return CamError;
        }

        /// <summary>
        /// Alarm wins over Selected, and Selected wins over the normal value. For example, a Medium
        /// tile with Alarm false and Selected true gets SelectedMedium; Small tiles use the plain
        /// Normal, Selected and Alarm values, as does any unknown tile size.
        /// </summary>
        private void SetVideoClassificationFromTileSize()
        {
            switch (TileDimension)
            {
                case TileDimensionType.Full:
                    if (RequiredState.Alarm)
                    {
                        RequiredState.VideoClassification = CamClassifications.AlarmLarge;
                    }
                    else if (RequiredState.Selected)
                    {
                        RequiredState.VideoClassification = CamClassifications.SelectedLarge;
                    }
                    else
                    {
                        RequiredState.VideoClassification = CamClassifications.NormalLarge;
                    }
                    break;
                case TileDimensionType.Medium:
                    if (RequiredState.Alarm)
                    {
                        RequiredState.VideoClassification = CamClassifications.AlarmMedium;
                    }
                    else if (RequiredState.Selected)
                    {
                        RequiredState.VideoClassification = CamClassifications.SelectedMedium;
                    }
                    else
                    {
                        RequiredState.VideoClassification = CamClassifications.NormalMedium;
                    }
                    break;
                case TileDimensionType.Small:
                    if (RequiredState.Alarm)
                    {
                        RequiredState.VideoClassification = CamClassifications.Alarm;
                    }
                    else if (RequiredState.Selected)
                    {
                        RequiredState.VideoClassification = CamClassifications.Selected;
                    }
                    else
                    {
                        RequiredState.VideoClassification = CamClassifications.Normal;
                    }
                    break;
                default:
                    RequiredState.VideoClassification = CamClassifications.Normal;
                    break;
            }
        }

        /// <summary>
        /// The rows are states and the columns are events, so an entry is the action for a given
        /// (state, event) pair. NullFct ignores the event, and InvalidFct only logs it.
        /// </summary>
        protected Action[,] CreateCamStateTable()
        {
            // Eight rows and ten columns. The first and ninth columns start LocateEntity and the
            // last column starts GetEntity in every row; the eighth column waits with
            // SetupRandomWait in the first two rows and SetupWait in the rest. The diagonal steps
            // through GetConnectionInfo, GetParent, OpenStream and DoRequests, and only the last
            // three rows run DoRequests for the fifth to seventh columns.
            return new[,]
            {
                {
                    LocateEntity,
                    InvalidFct,
                    InvalidFct,
                    InvalidFct,
                    InvalidFct,
                    InvalidFct,
                    NullFct,
                    SetupRandomWait,
                    LocateEntity,
                    GetEntity
                },
                {
                    LocateEntity,
                    GetConnectionInfo,
                    InvalidFct,
                    InvalidFct,
                    InvalidFct,
                    InvalidFct,
                    NullFct,
                    SetupRandomWait,
                    LocateEntity,
                    GetEntity
                },
                {
                    LocateEntity,
                    InvalidFct,
                    GetParent,
                    InvalidFct,
                    InvalidFct,
                    InvalidFct,
                    NullFct,
                    SetupWait,
                    LocateEntity,
                    GetEntity
                },
                {
                    LocateEntity,
                    InvalidFct,
                    InvalidFct,
                    OpenStream,
                    InvalidFct,
                    InvalidFct,
                    NullFct,
                    SetupWait,
                    LocateEntity,
                    GetEntity
                },
                {
                    LocateEntity,
                    InvalidFct,
                    InvalidFct,
                    InvalidFct,
                    DoRequests,
                    InvalidFct,
                    NullFct,
                    SetupWait,
                    LocateEntity,
                    GetEntity
                },
                {
                    LocateEntity,
                    InvalidFct,
                    InvalidFct,
                    InvalidFct,
                    DoRequests,
                    DoRequests,
                    DoRequests,
                    SetupWait,
                    LocateEntity,
                    GetEntity
                },
                {
                    LocateEntity,
                    InvalidFct,
                    InvalidFct,
                    InvalidFct,
                    DoRequests,
                    DoRequests,
                    DoRequests,
                    SetupWait,
                    LocateEntity,
                    GetEntity
                },
                {
                    LocateEntity,
                    InvalidFct,
                    InvalidFct,
                    InvalidFct,
                    DoRequests,
                    DoRequests,
                    DoRequests,
                    SetupWait,
                    LocateEntity,
                    GetEntity
                },
            };
        }

        /// <summary>
        /// Starts one connect cycle: it resets per-connection state, checks that the entity exists
        /// and is enabled, and then runs the locate call on a worker task whose callback posts the
        /// next event.
        /// </summary>
        private void LocateEntity()
        {
            if (IsDisposed)
            {
                return;
            }

            // The login is sent again on every new connection.
            _sendLogin = true;
            // Setting JpegSpeed to -1 makes HasSpeedChanged true on the next CheckSpeed, unless
            // the required speed is also -1, so the stream parameters are sent again after
            // reconnecting.
            RequestedState.JpegSpeed = -1;

            // A missing agent, a missing entity or a disabled entity or parent all post
            // EV_NetworkError and so lead to a wait and retry; the disabled case also raises
            // OperationDenied.
            IEntityAgent entityAgent = GetEntityAgent();
            if (entityAgent == null)
            {
                CamStateMachine.SmEvent = (int)Events.EV_NetworkError;
                return;
            }
            if (entityAgent.GetLightweightEntity(Ent.ID) == null)
            {
                CamStateMachine.SmEvent = (int)Events.EV_NetworkError;
                return;
            }
            if (!entityAgent.IsEntityAndAllParentsEnabled(Ent.ID))
            {
                RaiseErrorEvent(ErrorCode.OperationDenied);
                CamStateMachine.SmEvent = (int)Events.EV_NetworkError;
                return;
            }
            // Any pending reconnect is cancelled, because a connect attempt is starting now.
            if (_reconnectTimer != null)
            {
                _reconnectTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
            }
            else
            {
                Log.Warn("LocateEntity", "ReconnectTimer was null");
            }
            if (_ptzTimer != null)
            {
                // Drop old PTZState on locate, so that PTZ is not running upright KATE-3750
                _ptzTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
                _ptzTimerStarted = false;
            }
            RequestedPTZState = new PTZState(Int32.MinValue, Int32.MinValue, Int32.MinValue, Int32.MinValue, Int32.MinValue,
                Int32.MinValue, Int32.MinValue, Int32.MinValue, Int32.MinValue, Int32.MinValue, Int32.MinValue);
            RequiredPTZState = new PTZState(Int32.MinValue, Int32.MinValue, Int32.MinValue, Int32.MinValue, Int32.MinValue,
                Int32.MinValue, Int32.MinValue, Int32.MinValue, Int32.MinValue, Int32.MinValue, Int32.MinValue);
            try
            {
                // When the SRPC layer already has six or more queued requests, a new locate is not
                // started. The connect attempt is reported as failed instead, so the state machine
                // backs off and retries later rather than piling more requests onto a stalled
                // connection.
                if (_srpcLayer != null && _srpcLayer.GetQueueCount() >= 6) // TCP/IP not recoverable after connection break at attempt count 100
                {
                    CamStateMachine.SmEvent = (int)Events.EV_OpenConnectionFailed;
                    CamError = new Error(ErrorCode.RetryConnectionAfterHalfMinute);

                }
                else
                {
                    // The state is set before the task starts, so the callback's check against
                    // ST_Uninitialized sees the locate state.
                    CamState = States.ST_LocateEntity;
                    // If the task throws, GetLocateEntityThread only logs a warning and posts no
                    // event.
                    new Task(GetLocateEntityThread).Start();
                }
            }
            catch (Exception e)
            {
                CamStateMachine.SmEvent = (int)Events.EV_OpenConnectionFailed;
                CamError = new Error(ErrorCode.RetryConnectionAfterHalfMinute);
            }
        }

        /// <summary>
        /// Runs on a worker task; on an error result the callback gets an empty host and port -1
        /// instead of the result's values.
        /// </summary>
        private void GetLocateEntityThread()
        {
            try
            {
                MethodResult<LocateServiceResult> res = GetEntityAgent().LocateService(Ent.ID);

                if (res.Result == Error.OK)
                {
                    GotLocateEntityCallback(res.Result, res.ReturnValue.ServiceHost, res.ReturnValue.ServicePort);
                }
                else
                {
                    GotLocateEntityCallback(res.Result, "", -1);
                }
            }
            catch (Exception ex)
            {
                Log.Warn("GetLocateEntityThread", "Exception in GetLocateEntityThread: " + ex);
            }
        }

        /// <summary>
        /// Results that arrive after Dispose, or when no state machine exists, are dropped.
        /// </summary>
        private void GotLocateEntityCallback(Error error, string host, int port)
        {
            if (IsDisposed || CamState == States.ST_Uninitialized)
            {
                return;
            }

            switch (error.Code)
            {
                // A disabled entity stores the error and posts EV_NetworkError, so the machine
                // waits and locates again later.
                case ErrorCode.EntityIsNotEnabled:
                    _entHost = string.Empty;
                    _entPort = -1;
                    CamStateMachine.SmEvent = (int)Events.EV_NetworkError;
                    CamError = error;
                    return;
                case ErrorCode.OK:
                    // Only VideoSource and AudioSource entities, or their subtypes, are accepted;
                    // any other type ends in ST_Invalid with no event posted, so nothing retries
                    // from here.
                    if (!GetEntityAgent().IsEqualOrSubtypeOf(EntityType.VideoSource, Ent.Type) && !GetEntityAgent().
                        IsEqualOrSubtypeOf(EntityType.AudioSource, Ent.Type))
                    {
                        Log.Error("GotLocateEntityCallback", "Entity " + Ent.Name + "[ID: " + Ent.ID + "] is not a Camera");
                        CamError = new Error(ErrorCode.EntityIsNotInstanceOf);
                        CamState = States.ST_Invalid;
                        return;
                    }
                    _entHost = host;
                    _entPort = port;
                    // Host and port are stored before EV_GotEntity is posted, because
                    // GetConnectionInfo reads them.
                    CamStateMachine.SmEvent = (int)Events.EV_GotEntity;
                    return;
                default:
                    Log.Error("GotLocateEntityCallback", "Entity " + Ent.Name + "[ID: " + Ent.ID + "] returned with error: " + error);
                    _entHost = string.Empty;
                    _entPort = -1;
                    CamError = error;
                    CamStateMachine.SmEvent = (int)Events.EV_NetworkError;
                    return;
            }
        }

        /// <summary>
        /// Sets the state and builds the communication protocol on a worker task.
        /// </summary>
        private void GetConnectionInfo()
        {
            if (IsDisposed)
            {
                return;
            }
            CamState = States.ST_GetConnectionInfo;
            new Task(GotConnectionInfoCallback).Start();
        }

        /// <summary>
        /// Creates a not-yet-running protocol for the located host and port and hands it to
        /// InitNewSrpcLayer; a missing installation or a failed creation posts EV_NetworkError with
        /// a protocol error code.
        /// </summary>
        protected virtual void GotConnectionInfoCallback()
        {
            try
            {
                if (IsDisposed || CamState == States.ST_Uninitialized)
                {
                    return;
                }

                InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(Ent.InstallationID);

                if (installation == null)
                {
                    Log.Error("GotConnectionInfoCallback", "No InstallationFacade for " + Ent.InstallationID);
                    CamStateMachine.SmEvent = (int)Events.EV_NetworkError;
                    CamError = new Error(ErrorCode.InstallationFacadeCantInitPassivVideoServerCommunicationProtocol);

                    return;
                }

                MethodResult<ICommunicationProtocol> communicationProtocol = installation.CommunicationProtocolFactory.CreateNotRunningClientCommunicationProtocol(_entHost, _entPort, Ent.ID);
                if (communicationProtocol.Result != Error.OK || communicationProtocol.ReturnValue == null)
                {
                    Log.Error("GotConnectionInfoCallback", string.Format("CreateCommunicationProtocol for {0}, {1}/{2} returned {3}", _entHost, _entPort, Ent.ID.FormatAsIDWithOriginalValue(), communicationProtocol.Result));
                    CamStateMachine.SmEvent = (int)Events.EV_NetworkError;
                    CamError = new Error(ErrorCode.InstallationFacadeCantInitPassivVideoServerCommunicationProtocol);
                    return;
                }

                InitNewSrpcLayer(communicationProtocol.ReturnValue, installation);
            }
            catch (Exception e)
            {
                Log.Warn("GotConnectionInfoCallback", "Exception in GotConnectionInfoCallback: " + e);
            }
        }

        /// <summary>
        /// A protocol that is not an SrpcCommunicationProtocol is dropped without posting any
        /// event.
        /// </summary>
        private void InitNewSrpcLayer(ICommunicationProtocol communicationProtocol, InstallationFacade installation)
        {
            var srpcLayer = communicationProtocol as SrpcCommunicationProtocol;
            if (srpcLayer == null)
            {
                return;
            }

            // Retries inside the layer are turned off because reconnecting is handled by the state
            // machine and its timers.
            srpcLayer.ReconnectMaxRetries = 0;
            // A failed Init posts EV_NetworkError and leaves the old layer in place; the new layer
            // is not installed.
            Error error = srpcLayer.Init();
            if (error != Error.OK)
            {
                Log.Error("InitNewSrpcLayer", string.Format("CreateCommunicationProtocol for {0}, {1}/{2} returned {3}", _entHost, _entPort, Ent.ID.FormatAsIDWithOriginalValue(), communicationProtocol));
                CamStateMachine.SmEvent = (int)Events.EV_NetworkError;
                CamError = new Error(ErrorCode.InstallationFacadeCantInitPassivVideoServerCommunicationProtocol);
                return;
            }

            ReplaceOldSrpcLayer(installation, srpcLayer);
        }

        /// <summary>
        /// Moves the proxy onto the new layer, resets RequestedState and posts
        /// EV_GotConnectionInfo; the replaced layer, or the new one when the engine was disposed
        /// meanwhile, is disposed after the lock.
        /// </summary>
        private void ReplaceOldSrpcLayer(InstallationFacade installation, SrpcCommunicationProtocol newSrpcLayer)
        {
            SrpcCommunicationProtocol srpcLayerToDispose = null;
            // The swap happens under the same lock as Dispose, so a concurrent dispose cannot
            // leave a newly created layer attached. The layers themselves are disposed after the
            // lock is released.
            lock (_disconnectLock)
            {
                // The connection-state handler is removed before the proxy is disposed, so a
                // disconnect reported by the old layer cannot post a network error for the new
                // connection. The same proxy object is then initialised again on the new layer.
                if (CamProxy != null)
                {
                    CamProxy.ConnectionStateChangedEvent -= OnSrpcConnectionStateChanged;
                    CamProxy.Dispose();
                }

                // If the engine was disposed meanwhile, newSrpcLayer stays non-null and is
                // disposed below instead of being installed.
                if (!IsDisposed)
                {
                    srpcLayerToDispose = _srpcLayer;
                    _srpcLayer = newSrpcLayer;
                    newSrpcLayer = null;

                    if (CamProxy == null)
                    {
                        CamStateMachine.SmEvent = (int)Events.EV_NetworkError;
                    }
                    else
                    {
                        // The proxy is bound to the new layer, the installation's request-name
                        // repository and this entity's ID before its connection-state handler is
                        // added and the next event posted.
                        CamProxy.Init(_srpcLayer, installation.SrpcRequestNameRepository, Ent.ID);
                        CamProxy.ConnectionStateChangedEvent += OnSrpcConnectionStateChanged;

                        CamStateMachine.SmEvent = (int)Events.EV_GotConnectionInfo;
                    }

                    RequestedState = new ServiceState(0);
                    if (srpcLayerToDispose != null)
                    {
                        // The SRPC layer has just been replaced and RequestedState was reset to a
                        // new ServiceState. Copying its archive transaction ID into RequiredState
                        // makes the two match, so CheckArchiveStreaming does not replay the
                        // previous archive request on the new connection.
                        RequiredState.TransactionIDBufferedArchive = RequestedState.TransactionIDBufferedArchive;
                    }
                }
            }

            // Both disposals happen after the lock is released; at most one of the two is the
            // layer that was just created.
            srpcLayerToDispose?.Dispose();
            newSrpcLayer?.Dispose();
        }

        /// <summary>
        /// Virtual so a derived engine can replace the parent fetch; the default fetches it on a
        /// worker task.
        /// </summary>
        protected virtual void GetParent()
        {
            CamState = States.ST_GetParent;
            new Task(GetParentThread).Start();
        }

        /// <summary>
        /// The parent ID comes from the lightweight entity's physical parent and the parent itself
        /// is fetched as a heavyweight entity; any exception is only logged.
        /// </summary>
        private void GetParentThread()
        {
            try
            {
                IEntityAgent entityAgent = GetEntityAgent();
                MethodResult<HeavyweightEntity> res = entityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(entityAgent.GetLightweightEntity(Ent.ID).PhysicalParentID);

                GotParentCallback(res.Result, res.ReturnValue);
            }
            catch (Exception ex)
            {
                Log.Warn("GetParentThread", "Exception in GetParentThread: " + ex);
            }
        }

        /// <summary>
        /// Accepts only a VideoServerEntity as parent, applies its bandwidth limit and device
        /// definition, then posts EV_GotParentEntity; anything else posts EV_NetworkError.
        /// </summary>
        private void GotParentCallback(Error err, HeavyweightEntity parent)
        {
            try
            {
                if (err != Error.OK || parent == null)
                {
                    Log.Error("GotParentCallback", string.Format("returned with error: {0}", err) );
                    CamError = err;
                    CamStateMachine.SmEvent = (int)Events.EV_NetworkError;
                    return;
                }

                if (parent is VideoServerEntity)
                {
                    // The limit is reset to -1 first, so it stays -1 when the configuration has no
                    // entry for this server.
                    RequiredState.BandwidthLimit = -1;
                    SetBandwidthLimits(parent as VideoServerEntity);
                    if (Ent is VideoSourceEntity && (parent as VideoServerEntity).DeviceDefinition != null)
                    {
                        // The parent's definition for this source's server entry replaces the one
                        // Init found, and the audio rights are checked again against it.
                        _camDeviceDefinition = (parent as VideoServerEntity).GetDeviceDefinitionForVideoSource(((VideoSourceEntity)Ent).ServerEntryNr);
                        CheckAudioRights((VideoSourceEntity)Ent);
                    }
                }
                else
                {
                    Log.Error("GotParentCallback", " returned no error, nut parent == null");
                    CamError = err;
                    CamStateMachine.SmEvent = (int)Events.EV_NetworkError;
                    return;
                }
                CamStateMachine.SmEvent = (int)Events.EV_GotParentEntity;
            }
            catch(Exception e)
            {
                Log.Warn("GotParentCallback", "Exception: " + e);
            }
        }

        /// <summary>
        /// Takes the first configured limit whose EntityID equals the server's REID and stops
        /// there. For example, two entries for the same REID with limits 2000 and 4000 give 2000.
        /// </summary>
        private void SetBandwidthLimits(DeviceEntity videoServer)
        {
            foreach (var bandwidthLimit in ConfigurationManager.Conf.REBandwidthLimits.Where(abl => abl.EntityID == videoServer.REID))
            {
                RequiredState.BandwidthLimit = bandwidthLimit.Limit;
                break;
            }
        }

        /// <summary>
        /// Audio needs three things in turn: device support, audio enabled in the base profile or
        /// in at least one video profile, and the user's audio right unless rights are ignored.
        /// With no device support the profiles and rights are not checked.
        /// </summary>
        private void CheckAudioRights(VideoSourceEntity videoSourceEnt)
        {
            _withAudio = _camDeviceDefinition.AudioCapabilities.CanAudio;
            if (!_withAudio)
            {
                return;
            }

            _withAudio = videoSourceEnt.BaseProfileAudioEnabled || videoSourceEnt.VideoProfiles.Any(t => t.AudioEnabled);
            if (!UserInformationProvider.CheckUserRights(EntityID, RightType.Audio)
                && !_ignoreUserRights)
            {
                _withAudio = false;
            }
        }

        /// <summary>
        /// Builds a new media stream for the chosen protocol and multicast settings, initialises it
        /// with the located host and port, and hands it to OpenContentStream; a failed Init posts
        /// EV_NetworkError and the new stream is not installed.
        /// </summary>
        protected virtual void OpenStream()
        {
            if (IsDisposed)
            {
                return;
            }

            // The types are looked up fresh here, and SetVideoSourceEntityParameters may replace
            // them with the original types of an archive.
            EntityType parentEntityType = GetParentEntityType();
            EntityType entityType = Ent.Type;

            VsMulticast multicast = new VsMulticast();
            multicast = SetVideoSourceEntityParameters(multicast, ref parentEntityType, ref entityType);
            string actualStreamingProtocol;
            // Choosing the protocol also draws a new SessionID, which the stream's Init and the
            // content-stream request below both use.
            IMediaStream newMediaStream = ChoseAppropriateStreamingProtocol(multicast, out actualStreamingProtocol);

            if (_camDeviceDefinition != null && _camDeviceDefinition.IsMemberOfDeviceGroup(DeviceGroups.AudioOnly))
            {
                newMediaStream.AudioOnly = true;
            }

            // Only VCA mode passes true here.
            bool vcaControllsPictureStreaming = CamStreamType == StreamMode.VCA;
            bool initSuccess = newMediaStream.Init(parentEntityType, entityType, (ulong)SessionID,
                Ent.InstallationID, Ent.ID, _entHost, _entPort,
                multicast, vcaControllsPictureStreaming);

            if (!initSuccess)
            {
                Log.Error("OpenStream", "ImageStream.Init returned with error");
                CamError = new Error(ErrorCode.IMAGESTREAM_INIT_RETURNED_WITH_ERROR);
                CamStateMachine.SmEvent = (int)Events.EV_NetworkError;
                return;
            }

            // Wait for early events to be passed to all agents TKOP-2779
            if (ProductInfo.CurrentProduct == Product.VmsClient)
            {
                Thread.Sleep(100);
            }

            OpenContentStream(newMediaStream, actualStreamingProtocol);
        }

        /// <summary>
        /// Swaps the media stream under the lock and then asks the server, on a worker task, to
        /// open the content stream for its demux ID.
        /// </summary>
        private void OpenContentStream(IMediaStream newMediaStream, string actualStreamingProtocol)
        {
            lock (_disconnectLock)
            {
                // dispose outdated MediaStream
                if (MediaStream != null)
                {
                    MediaStream.OnConnectionBroken -= OnMediaStreamConnectionBroken;
                    MediaStream.Dispose();
                    MediaStream = null;
                }

                // If Dispose ran first, the new stream is disposed here and never installed.
                if (IsDisposed)
                {
                    newMediaStream.Dispose();
                    return;
                }
                MediaStream = newMediaStream;
                if (MediaStream != null)
                {
                    MediaStream.OnNewImageStream = OnNewImageStream;
                    MediaStream.OnConnectionBroken += OnMediaStreamConnectionBroken;
                }

                // The state is set inside the lock, before the open request is started.
                CamState = States.ST_OpenStream;

                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        if (IsDisposed)
                        {
                            return;
                        }
                        // Stays Unknown when the proxy has already been set to null, which the
                        // callback treats as a network error.
                        Error error = Error.Unknown;

                        ICameraProxy camProxy = CamProxy;
                        if (camProxy != null)
                        {
                            // ReSharper disable once PossibleNullReferenceException
                            long demuxId = MediaStream.DemuxID;
                            Log.Debug("OpenStream", "Entity " + Ent.Name + "[ID: " + Ent.ID + "] do open content stream with DemuxID: " + demuxId + " SessionID: " + SessionID);
                            error = camProxy.ReqOpenContentStream(CamStreamType, ConfigurationManager.Conf.StreamingPort, demuxId, SessionID, actualStreamingProtocol);
                        }

                        GotOpenContentStreamCallback(error);
                    }
                    catch (Exception ex)
                    {
                        Log.Warn("OpenStream", "Exception in OpenStream: " + ex);
                    }
                });
            }
        }

        /// <summary>
        /// TCP is used only when the configuration asks for TCP and multicast is off; otherwise UDP
        /// is used. For example, TCP configured with multicast enabled still yields a UDP stream.
        /// Both paths set SessionID from the installation's ID generator.
        /// </summary>
        private IMediaStream ChoseAppropriateStreamingProtocol(VsMulticast multicast, out string actualStreamingProtocol)
        {
            IMediaStream newMediaStream;

            if (ConfigurationManager.Conf.StreamingProtocol == StreamingProtocolType.TCP && !multicast.Enabled)
            {
                newMediaStream = _mediaStreamFactory.CreateTCP(); //! creates TCPMediaStream
                actualStreamingProtocol = StreamingProtocolType.TCP.ToString();
                // SessionID should be unsigned
                SessionID = InstallationManager.GetNextId(Ent.InstallationID); //! set Session ID
            }
            else
            {   
                newMediaStream = _mediaStreamFactory.CreateUDP();  //! creates UDPMediaStream
                actualStreamingProtocol = StreamingProtocolType.UDP.ToString();
                UDPMediaStream udpStream = (UDPMediaStream)newMediaStream;

                // Session IDs are drawn until one is found that does not clash with the multicast
                // IDs. This loop never ends if every ID clashes.
                do
                {
                    SessionID = InstallationManager.GetNextId(Ent.InstallationID); //! set Session ID
                } while (!udpStream.IsSessionIDValid((ulong)SessionID, multicast)); //! returns false if used ID is same as multicast IDs
            }

            return newMediaStream;
        }

        /// <summary>
        /// Entities that are not video sources keep the default multicast and their own types. The
        /// multicast is copied from the entity or profile, so disabling it below does not touch the
        /// entity's own settings.
        /// </summary>
        private VsMulticast SetVideoSourceEntityParameters(VsMulticast multicast, ref EntityType parentEntityType, ref EntityType entityType)
        {
            if (!(Ent is VideoSourceEntity))
            {
                return multicast;
            }

            var videoSourceEntity = (VideoSourceEntity)Ent;

            multicast = videoSourceEntity.Multicast.CreateCopy();
            // When several profiles contain the required classification, the last matching
            // profile's multicast wins. The entity's own multicast is used only when none match.
            foreach (VideoProfile videoProfile in ((VideoSourceEntity)Ent).VideoProfiles.Where(videoProfile => videoProfile.Classifications.Contains(RequiredState.VideoClassification)))
            {
                multicast = videoProfile.Multicast.CreateCopy();
            }

            // Multicast is forced off when the license does not allow it. Alarm mode, further
            // down, also forces it off.
            if (!InstallationManager.GetInstance().GetInstallation(videoSourceEntity.InstallationID).LicenseAgent.CurrentLicense.EnableMulticast)
            {
                multicast.Enabled = false;
            }

            // Archive sources are opened with the entity and server types they were recorded from.
            if (videoSourceEntity.Archive.IsArchive)
            {
                parentEntityType = videoSourceEntity.Archive.OriginalVideoServerType;
                entityType = videoSourceEntity.Archive.OriginalType;
            }

            if (CamStreamType == StreamMode.Alarm)
            {
                multicast.Enabled = false;
            }

            return multicast;
        }

        /// <summary>
        /// OK moves to the stream-parameter state and posts EV_OpenConnection; any other error
        /// posts EV_NetworkError, except SRPCConnectionClosed in Alarm mode.
        /// </summary>
        private void GotOpenContentStreamCallback(Error error)
        {
            switch (error.Code)
            {
                case ErrorCode.OK:
                    Log.Debug("GotOpenContentStreamCallback", "Entity " + Ent.Name + "[ID: " + Ent.ID + "] content stream opened");
                    CamState = States.ST_SetStreamParams;
                    CamStateMachine.SmEvent = (int)Events.EV_OpenConnection;
                    break;
                case ErrorCode.SRPCConnectionClosed:
                    // called by VCA without streaming
                    if (CamStreamType == StreamMode.Alarm) // no data from VCA
                    {
                        // In this case the state becomes ST_Invalid, CamError is not changed and
                        // no event is posted, so no reconnect follows from here.
                        Log.Error("GotOpenContentStreamCallback", "OpenContentStream returned SRPCConnectionClosed because there is no data");
                        CamState = States.ST_Invalid;
                    }
                    else
                    {
                        Log.Error("GotOpenContentStreamCallback", "OpenContentStream returned with error: " + error);
                        CamError = error;
                        CamStateMachine.SmEvent = (int)Events.EV_NetworkError;
                    }
                    break;
                default:
                    Log.Error("GotOpenContentStreamCallback", "OpenContentStream returned with error: " + error);
                    CamError = error;
                    CamStateMachine.SmEvent = (int)Events.EV_NetworkError;
                    break;
            }
        }

        /// <summary>
        /// Sets the state at once, then sends either the plain or the transcoding stream parameters
        /// on a task whose continuation reports the result; an exception inside the task is logged
        /// and reported as Unknown.
        /// </summary>
        private void SetStreamParams()
        {
            CamState = States.ST_SetStreamParams;

            Task<Error> task = new Task<Error>(
                () =>
                {
                    Error result = default(Error);
                    try
                    {
                        // After Dispose the request is skipped; the callback ignores the result
                        // because it checks IsDisposed as well.
                        if (IsDisposed)
                        {
                            CamState = States.ST_Stopped;
                            result = new Error(ErrorCode.IsDisposed);
                            return result;
                        }

                        // The transcoding request is sent only in Alarm mode and only when an
                        // optimization is set. In every other case the plain stream parameters are
                        // used.
                        if (!ApplyVideoClassificationBandwidthOptimization() || CurrentVideoClassificationBandwidthOptimization == null)
                        {
                            result = CamProxy.ReqSetStreamParameter(RequestedState.JpegSpeed, RequestedState.MpegSpeed.ToString(), RequestedState.SendAudio, RequestedState.VideoClassification);
                            return result;
                        }

                        // The optimization's resolution ID is mapped to a resolution, and only its
                        // height is sent, together with the optimization's frame rate and quality,
                        // the MJPEG codec and the requested bandwidth limit.
                        var resolution = Base.Constants.BandwidthOptimization.ResolutionByID(CurrentVideoClassificationBandwidthOptimization.ResolutionID);
                        result =
                            CamProxy.ReqSetTranscodingStreamParameter(RequestedState.JpegSpeed,
                                RequestedState.MpegSpeed.ToString(), RequestedState.SendAudio,
                                RequestedState.VideoClassification,
                                CurrentVideoClassificationBandwidthOptimization.FrameRate,
                                resolution.Height, CurrentVideoClassificationBandwidthOptimization.Quality,
                                MediaCodec.MJPEG.Value, RequestedState.BandwidthLimit);
                        return result;
                    }
                    catch (Exception e)
                    {
                        Log.Warn("SetStreamParams", "Exception in SetStreamParams: " + e);
                    }
                    return new Error(ErrorCode.Unknown);
                });

            // The continuation is attached before Start, so it runs whether the task finishes
            // quickly or slowly.
            task.ContinueWith(GotSetStreamParameterCallback);
            task.Start();
        }

        /// <summary>
        /// A faulted task is reported as UnknownError; otherwise the task's own Error is passed on.
        /// </summary>
        private void GotSetStreamParameterCallback(Task<Error> task)
        {
            if (task.Exception != null)
            {
                var exception = task.Exception;
                Log.Debug("GotSetStreamParameterCallback", exception.GetType().Name + " in task, message " + exception.Message + ", source " + exception.Source);
                GotSetStreamParameterCallback(new Error(ErrorCode.UnknownError));
            }
            else
            {
                GotSetStreamParameterCallback(task.Result);
            }
        }

        /// <summary>
        /// OK moves to ST_Stopped and posts EV_SendLogin; any other error is stored and posts
        /// EV_NetworkError.
        /// </summary>
        private void GotSetStreamParameterCallback(Error error)
        {
            if (IsDisposed)
            {
                return;
            }

            switch (error.Code)
            {
                case ErrorCode.OK:
                    Log.Debug("GotSetStreamParameterCallback", "Entity " + Ent.Name + "[ID: " + Ent.ID + "] set stream parameter done");
                    CamState = States.ST_Stopped;
                    CamStateMachine.SmEvent = (int)Events.EV_SendLogin;
                    break;
                default:
                    Log.Error("GotSetStreamParameterCallback", "SetStreamParams returned with error: " +error);
                    CamError = error;
                    CamStateMachine.SmEvent = (int)Events.EV_NetworkError;
                    break;
            }
        }

        /// <summary>
        /// Each Check method compares RequiredState with RequestedState and sends only what
        /// differs; the whole pass is skipped while the proxy is missing or reports that it is very
        /// busy.
        /// </summary>
        private void DoRequests()
        {
            if (CamProxy == null || CamProxy.WeAreVeryBusy)
            {
                return;
            }

            CheckLogin();
            CheckLocking();
            CheckSpeed();
            CheckImageStreaming();
            CheckArchiveStreaming();
            // Image stepping is checked only while the engine is Connected, so a seek requested
            // during setup waits until the stream is ready.
            if (Connected)
            {
                CheckImageStepping();
            }
        }

        /// <summary>
        /// Virtual so a derived engine can replace the login; the default sends it once per connect
        /// cycle on a worker task.
        /// </summary>
        protected virtual void CheckLogin()
        {
            if (!_sendLogin)
            {
                return;
            }

            // The flag is cleared before the request is sent, so a failed login is not retried
            // here. LocateEntity sets the flag again on the next connect cycle.
            _sendLogin = false; // no matter what happens, no further CheckLogin requests.

            // Client ID and user information are read on the calling thread and captured by the
            // task.
            long clientID = ConfigurationManager.Conf.GetClientID(Ent.InstallationID);
            UserInformation userInformation = UserInformationProvider.GetUserInformation();

            Task.Factory.StartNew(()=>
                {
                    try
                    {
                        SendLoginRequest(userInformation, clientID);
                    }
                    catch (Exception ex)
                    {
                        Log.Warn("CheckLogin", "Exception in CheckLogin: " + ex);
                    }
                });
        }

        /// <summary>
        /// The Active Directory name, when present, replaces the plain username; the result goes
        /// through GotDoRequestsResult, so a failed login posts EV_NetworkError.
        /// </summary>
        private void SendLoginRequest(UserInformation userInformation, long clientID)
        {
            if (CamProxy != null)
            {
                long userID = userInformation.UserId;
                string username = userInformation.Username;
                if (!string.IsNullOrWhiteSpace(userInformation.ActiveDirectoryUsername))
                {
                    username = userInformation.ActiveDirectoryUsername;
                    // When an Active Directory name is used, user ID 1001 is replaced by 1003
                    // before login. Every other ID is sent as it is.
                    if (userID == 1001L)
                    {
                        userID = 1003L;
                    }
                }

                Error error = CamProxy.ReqLogin(username, clientID, userID);
                GotDoRequestsResult(error);
            }
            else
            {
                Log.Error("SendLoginRequest", "CamProxy  is null");
            }
        }

        /// <summary>
        /// Lock takes priority over unlock: when both flags are set, the unlock waits for a later
        /// pass. Each flag is cleared before its task starts, so one request is sent per time the
        /// flag is set.
        /// </summary>
        private void CheckLocking()
        {
            if (RequiredLockState.SendLock)
            {
                Log.Debug("CheckLocking", "Entity " + Ent.Name + "[ID: " + Ent.ID + "] Lock");
                RequiredLockState.SendLock = false;
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        Error error = CamProxy.ReqLock(RequiredLockState.LockTimeout);
                        LocalLockCallback(error);
                    }
                    catch (Exception ex)
                    {
                        Log.Warn("CheckLocking", "Exception in CheckLocking: " + ex);
                    }
                });
            }
            else if (RequiredLockState.SendUnlock)
            {
                Log.Debug("CheckLocking", "Entity " + Ent.Name + "[ID: " + Ent.ID + "] Unlock");
                RequiredLockState.SendUnlock = false;
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        Error error = CamProxy.ReqUnlock();
                        LocalUnlockCallback(error);
                    }
                    catch (Exception ex)
                    {
                        Log.Warn("CheckLocking", "Exception in CheckLocking: " + ex);
                    }
                });
            }
        }

        /// <summary>
        /// Recomputes audio, speeds and classification, and sends them only when one of the four
        /// compared values changed; when the multicast settings for the new classification need a
        /// restart, it reconnects instead.
        /// </summary>
        private void CheckSpeed()
        {
            // With audio available, audio is sent while the camera is selected or AudioPermanentOn
            // is set.
            if (_withAudio)
            {
                RequiredState.SendAudio = RequiredState.Selected || AudioPermanentOn;
            }

            SetAppropriateSpeed();
            SetVideoClassificationFromTileSize();

            if (!HasSpeedChanged())
            {
                return;
            }

            // The requested values are updated before any request is sent.
            RequestedState.JpegSpeed = RequiredState.JpegSpeed;
            RequestedState.MpegSpeed = RequiredState.MpegSpeed;
            RequestedState.SendAudio = RequiredState.SendAudio;
            RequestedState.VideoClassification = RequiredState.VideoClassification;

            // A TCP stream has no multicast, so the default VsMulticast is used for comparison.
            VsMulticast currentMulticast = new VsMulticast();
            UDPMediaStream udpMediaStream = this.MediaStream as UDPMediaStream;
            if (udpMediaStream != null)
            {
                currentMulticast = udpMediaStream.Multicast.CreateCopy();
            }

            var videoSourceEntity = Ent as VideoSourceEntity;
            // For an entity that is not a video source the new values are recorded as requested
            // and no request is sent.
            if (videoSourceEntity == null)
            {
                return;
            }

            // The multicast is chosen the same way as in SetVideoSourceEntityParameters, so it can
            // be compared with the one the open stream uses.
            var newMulticast = videoSourceEntity.Multicast.CreateCopy();
            foreach (VideoProfile videoProfile in videoSourceEntity.VideoProfiles
                .Where(videoProfile => videoProfile.Classifications.Contains(RequiredState.VideoClassification)))
            {
                newMulticast = videoProfile.Multicast.CreateCopy();
            }

            // A restart is needed only while live streaming; EV_StartConnecting reopens the stream
            // with the new multicast, and otherwise only the parameters are resent.
            if (RequiredState.LiveStreaming && currentMulticast.NeedsRestart(newMulticast))
            {
                CamStateMachine.SmEvent = (int)Events.EV_StartConnecting;
            }
            else
            {
                SetStreamParams();
            }
        }

        /// <summary>
        /// Leaves the speeds alone unless the alarm or selected flag changed since the last
        /// request. For example, with alarm and selected both set, alarm at 12000 and selected at
        /// 25000 give 25000, and modes IFrame and Full give Full.
        /// </summary>
        private void SetAppropriateSpeed()
        {
            // The speeds are recalculated only when the alarm or selected flag changes. A profile
            // change alone does not reach this point until those flags change.
            if (RequiredState.Alarm == RequestedState.Alarm && RequiredState.Selected == RequestedState.Selected)
            {
                return;
            }

            RequestedState.Alarm = RequiredState.Alarm;
            RequestedState.Selected = RequiredState.Selected;

            if (RequiredState.Alarm)
            {
                if (RequiredState.Selected)
                {
                    // When alarm and selected are both set, the higher of the two frame rates is
                    // used, and Full mode is used if either of the two settings is Full.
                    RequiredState.JpegSpeed = Math.Max(_camFps.Alarm, _camFps.Selected);
                    // Any mode other than Full on both settings gives IFrame here, whatever those
                    // modes are.
                    RequiredState.MpegSpeed = IsAnyFullStreamingMode() ? StreamingMode.Full : StreamingMode.IFrame;
                }
                else
                {
                    RequiredState.JpegSpeed = _camFps.Alarm;
                    RequiredState.MpegSpeed = _camMpegStreamingMode.Alarm;
                }
            }
            else
            {
                RequiredState.JpegSpeed = RequiredState.Selected ? _camFps.Selected : _camFps.Normal;
                RequiredState.MpegSpeed = RequiredState.Selected ? _camMpegStreamingMode.Selected : _camMpegStreamingMode.Normal;
            }
        }

        /// <summary>
        /// Bandwidth is not compared here; CheckImageStreaming handles it.
        /// </summary>
        private bool HasSpeedChanged()
        {
            return RequiredState.VideoClassification != RequestedState.VideoClassification ||
                RequiredState.JpegSpeed != RequestedState.JpegSpeed || RequiredState.MpegSpeed != RequestedState.MpegSpeed ||
                    RequiredState.SendAudio != RequestedState.SendAudio;
        }

        private bool IsAnyFullStreamingMode()
        {
            return _camMpegStreamingMode.Alarm == StreamingMode.Full || _camMpegStreamingMode.Selected == StreamingMode.Full;
        }

        /// <summary>
        /// The bandwidth limit is sent whenever it changed, whatever the rights; live streaming is
        /// then started or stopped to match RequiredState when the live right is present or rights
        /// are ignored.
        /// </summary>
        private void CheckImageStreaming()
        {
            if (RequiredState.BandwidthLimit != RequestedState.BandwidthLimit)
            {
                Log.Debug("CheckImageStreaming", "new Bandwidth for '" + Ent.Name + "': " + RequiredState.BandwidthLimit);
                RequestedState.BandwidthLimit = RequiredState.BandwidthLimit;
                SetBandwidthLimit();
            }

            if (AccessRightsProperty.Live || _ignoreUserRights)
            {
                if (RequiredState.LiveStreaming)
                {
                    if (!RequestedState.LiveStreaming)
                    {
                        StartLiveStreaming();
                    }
                }
                else if (RequestedState.LiveStreaming)
                {
                    StopLiveStreaming();
                }
            }
            else
            {
                DenyAccessToLive();
            }
        }

        /// <summary>
        /// Starts only from Stopped or Running; in any other state the request stays pending and a
        /// later DoRequests pass tries again.
        /// </summary>
        private void StartLiveStreaming()
        {
            if (CamState != States.ST_Stopped && CamState != States.ST_Running)
            {
                return;
            }
            RequestedState.LiveStreaming = true;
            // Starting live marks buffered archive streaming as no longer requested.
            RequestedState.BufferedArchiveStreaming = false;
            RequestedState.TransactionIDLive = RequiredState.TransactionIDLive;

            StartStreaming();
        }

        /// <summary>
        /// Raises UserHasNoAccessRight on each pass while live is required, and stops any live
        /// stream that was already requested.
        /// </summary>
        private void DenyAccessToLive()
        {
            if (RequiredState.LiveStreaming)
            {
                RaiseErrorEvent(ErrorCode.UserHasNoAccessRight);
            }

            if (RequestedState.LiveStreaming)
            {
                StopLiveStreaming();
            }
        }

        /// <summary>
        /// Sends RequiredState.BandwidthLimit on a worker task; a failure goes through
        /// GotDoRequestsResult and posts EV_NetworkError.
        /// </summary>
        private void SetBandwidthLimit()
        {
            Task.Factory.StartNew(() =>
            {
                if (IsDisposed)
                {
                    return;
                }

                try
                {
                    Error error = CamProxy.ReqSetBandwidthLimit(RequiredState.BandwidthLimit);
                    GotDoRequestsResult(error);
                }
                catch (Exception ex)
                {
                    Log.Warn("CheckImageStreaming", "Exception in CheckImageStreaming: " + ex);
                }
            });
        }

        /// <summary>
        /// Before the request is sent the stream waits for a full frame, takes the live transaction
        /// ID, truncated to ushort, and drops queued frames, so leftovers from an older transaction
        /// are not shown.
        /// </summary>
        private void StartStreaming()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    if (IsDisposed)
                    {
                        return;
                    }

                    var stream = MediaStream;
                    if (stream != null)
                    {
                        stream.WaitForNextFullFrame = true;
                        stream.TransactionID = (ushort)RequiredState.TransactionIDLive;
                        stream.ClearQueue();
                    }

                    Error error = CamProxy.ReqStartLiveStreaming(RequiredState.TransactionIDLive);
                    GotStartLiveStreamingCallback(error);
                }
                catch (Exception ex)
                {
                    Log.Warn("CheckImageStreaming", "Exception in CheckImageStreaming: " + ex);
                }
            });
        }

        /// <summary>
        /// The requested flag is cleared at once so the next pass does not stop again; talking is
        /// stopped for this SessionID before streaming, and only the stop-streaming result is
        /// reported.
        /// </summary>
        private void StopLiveStreaming()
        {
            RequestedState.LiveStreaming = false;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    if (IsDisposed)
                    {
                        return;
                    }

                    Error error = Error.OK;
                    if (CamProxy != null)
                    {
                        ICameraProxy camProxy = CamProxy;
                        camProxy.ReqStopTalking(SessionID);
                        error = camProxy.ReqStopStreaming();
                    }
                    // With no proxy the error stays OK, so the state still moves to ST_Stopped.
                    GotStopStreamingCallback(error);
                    MediaStream?.ClearQueue();
                }
                catch (Exception ex)
                {
                    Log.Warn("StopLiveStreaming", "Exception in CheckImageStreaming: " + ex);
                }
            });
        }

        /// <summary>
        /// Without the archive right nothing happens and no error is raised. Stopping buffered
        /// streaming is checked first, so a new archive transaction waits for a later pass when
        /// both apply.
        /// </summary>
        private void CheckArchiveStreaming()
        {
            if (!AccessRightsProperty.Archive && !_ignoreUserRights)
            {
                return;
            }

            if (!RequiredState.BufferedArchiveStreaming && RequestedState.BufferedArchiveStreaming)
            {
                RequestedState.BufferedArchiveStreaming = false;
                var stream = MediaStream;
                Task.Factory.StartNew(() =>
                {
                    // The state is set on a worker task while the queue is cleared right away, so
                    // the state change can land after this method returns.
                    CamState = States.ST_Stopped;
                });
                stream?.ClearQueue();
            }
            else if (RequestedState.TransactionIDBufferedArchive != RequiredState.TransactionIDBufferedArchive)
            {
                // A new archive request is sent only once the stream is Stopped or Running. Until
                // then it stays pending and is retried by a later DoRequests.
                if (CamState != States.ST_Stopped && CamState != States.ST_Running)
                {
                    return;
                }

                // Every archive field is copied before the request is sent, so
                // BufferArchiveFramesIfRequested reads a consistent set from RequestedState.
                RequestedState.BufferedArchiveStreaming = RequiredState.BufferedArchiveStreaming;
                RequestedState.TransactionIDBufferedArchive = RequiredState.TransactionIDBufferedArchive;
                RequestedState.BufferedArchiveStreamingTrack = RequiredState.BufferedArchiveStreamingTrack;
                RequestedState.BufferedArchiveStreamingStartPosition = RequiredState.BufferedArchiveStreamingStartPosition;
                RequestedState.BufferedArchiveStreamingStopPosition = RequiredState.BufferedArchiveStreamingStopPosition;
                RequestedState.BufferedArchiveStreamingPacketSize = RequiredState.BufferedArchiveStreamingPacketSize;
                RequestedState.BufferedArchiveStreamingFrameTypes = RequiredState.BufferedArchiveStreamingFrameTypes;
                RequestedState.BufferedArchiveStreamingMilliFPS = RequiredState.BufferedArchiveStreamingMilliFPS;
                RequestedState.BufferedArchiveStreamingReadOcularisGOP = RequiredState.BufferedArchiveStreamingReadOcularisGOP;
                RequestedState.GotoModeProperty = RequiredState.GotoModeProperty;

                BufferArchiveFramesIfRequested();
            }
        }

        /// <summary>
        /// Runs on the DoRequests thread. When buffered streaming is not requested the result is OK
        /// and the state moves to Running; otherwise either a GOP read at the start position or a
        /// FrameRequester range request is sent, depending on the GOP-read flag.
        /// </summary>
        private void BufferArchiveFramesIfRequested()
        {
            try
            {
                if (IsDisposed)
                {
                    return;
                }

                var stream = MediaStream;
                if (stream != null)
                {
                    // The stream's transaction ID is set before the request, so the frames that
                    // answer it carry the expected ID.
                    stream.TransactionID = (ushort)RequiredState.TransactionIDBufferedArchive;
                }

                Error error = RequestedState.BufferedArchiveStreaming
                                  ? (RequestedState.BufferedArchiveStreamingReadOcularisGOP
                                         ? CamProxy.ReqReadGroupOfPictures(RequestedState.BufferedArchiveStreamingStartPosition,
                                             RequestedState.TransactionIDBufferedArchive)
                                         : FrameRequester.RequestFrames(RequestedState.BufferedArchiveStreamingFrameTypes,
                                             RequestedState.BufferedArchiveStreamingTrack,
                                             RequestedState.BufferedArchiveStreamingStartPosition,
                                             RequestedState.BufferedArchiveStreamingStopPosition,
                                             (ushort)RequestedState.TransactionIDBufferedArchive,
                                             RequestedState.BufferedArchiveStreamingMilliFPS))
                                  : Error.OK;

                if (error != Error.OK)
                {
                    CamStateMachine.SmEvent = (int) Events.EV_NetworkError;
                    return;
                }

                CamState = States.ST_Running;
            }
            catch (Exception e)
            {
                Log.Error("BufferArchiveFramesIfRequested", "Exception: " + e);
            }
        }

        /// <summary>
        /// While the read-frame transaction IDs differ and the archive right is missing,
        /// UserHasNoAccessRight is raised on every pass, because RequestedState is not updated in
        /// that branch.
        /// </summary>
        private void CheckImageStepping()
        {
            if (AccessRightsProperty.Archive || _ignoreUserRights)
            {
                if (RequestedState.TransactionIDReadFrame != RequiredState.TransactionIDReadFrame)
                {
                    _wasBackwardPlaying = RequestedState.WasBackwardPlaying;
                    RequestedState.GotoModeProperty = RequiredState.GotoModeProperty;
                    RequestedState.ReadFramePosition = RequiredState.ReadFramePosition;
                    RequestedState.ReadFramePrecision = RequiredState.ReadFramePrecision;
                    RequestedState.TransactionIDReadFrame = RequiredState.TransactionIDReadFrame;
                    // This stores a reference to RequestedState itself, not a copy. An entry with
                    // the same transaction ID is replaced.
                    lock (TransactionIDToServiceStates)
                    {
                        TransactionIDToServiceStates[RequestedState.TransactionIDReadFrame] = RequestedState;
                    }
                    RequestFrame();
                }
            }
            else if (RequestedState.TransactionIDReadFrame != RequiredState.TransactionIDReadFrame)
            {
                RaiseErrorEvent(ErrorCode.UserHasNoAccessRight);
            }
        }

        /// <summary>
        /// Tries three sources in order: the GOP cache, then the FrameRequester's cache, then the
        /// server, using a GOP read when a pre-roll is needed and a single-frame read otherwise.
        /// </summary>
        private void RequestFrame()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    if (IsDisposed)
                    {
                        return;
                    }

                    var goped = GOPCache.Read(RequestedState.GotoModeProperty, RequestedState.ReadFramePosition, (ushort)RequestedState.TransactionIDReadFrame);
                    if (goped != null)
                    {
                        // A cache hit is delivered straight away, and no server request is made.
                        OnNewMediaFrameList(goped);
                    }
                    else if (!ReadFromCache())
                    {
                        Error error = CheckIfPreRollIsRequired()
                                          ? CamProxy.ReqReadGroupOfPictures(RequiredState.ReadFramePosition, RequestedState.TransactionIDReadFrame)
                                          : CamProxy.ReqReadFrame(RequiredState.GotoModeProperty, RequiredState.ReadFramePosition, RequestedState.TransactionIDReadFrame);
                        GotReadFrameCallback(error);
                    }
                }
                catch (Exception ex)
                {
                    Log.Warn("RequestFrame", "Exception: " + ex);
                }
            });
        }

        /// <summary>
        /// Returns true only when the FrameRequester's cache holds a frame for the requested mode
        /// and position, which it then delivers as a one-frame list.
        /// </summary>
        private bool ReadFromCache()
        {
            // Exact seeks and pre-roll seeks always go to the server. Only the other modes can be
            // served from the FrameRequester cache.
            if (RequiredState.GotoModeProperty == GotoMode.Exact || CheckIfPreRollIsRequired())
            {
                return false;
            }

            MediaFrame frame = FrameRequester.ReadFrameFromCache(RequestedState.GotoModeProperty, RequestedState.ReadFramePosition, (ushort)RequestedState.TransactionIDReadFrame);
            if (frame.Result.Code == ErrorCode.FTFrameRequesterFrameNotFound)
            {
                return false;
            }
            OnNewMediaFrameList(new MediaFrameList(new List<MediaFrame>{frame}));
            return true;
        }

        /// <summary>
        /// OK is ignored; any other result is stored in CamError and posts EV_NetworkError.
        /// </summary>
        private void GotDoRequestsResult(Error error)
        {
            switch (error.Code)
            {
                case ErrorCode.OK:
                    break;
                default:
                    Log.Error("GotDoRequestsResult", "doRequests returned with error: " + error);
                    CamError = error;
                    CamStateMachine.SmEvent = (int)Events.EV_NetworkError;
                    break;
            }
        }

        /// <summary>
        /// CamError is set even on success, so after an earlier failure an OK result raises an
        /// error event carrying OK; a failure posts EV_NetworkError.
        /// </summary>
        private void GotStartLiveStreamingCallback(Error error)
        {
            CamError = error;

            switch (error.Code)
            {
                case ErrorCode.OK:
                    CamState = States.ST_Running;
                    break;
                default:
                    CamStateMachine.SmEvent = (int)Events.EV_NetworkError;
                    break;
            }
        }

        /// <summary>
        /// Same pattern as the live start: OK moves to ST_Stopped, anything else posts
        /// EV_NetworkError.
        /// </summary>
        private void GotStopStreamingCallback(Error error)
        {
            CamError = error;

            switch (error.Code)
            {
                case ErrorCode.OK:
                    CamState = States.ST_Stopped;
                    break;
                default:
                    CamStateMachine.SmEvent = (int)Events.EV_NetworkError;
                    break;
            }
        }

        private void GotReadFrameCallback(Error error)
        {
            CamError = error;
            // Errors whose codes fall between -23999 and -23000 are treated as non-network errors
            // and do not force a reconnect. Any other non-OK code raises EV_NetworkError.
            var networkError = !error.IsInRange(-23999, -23000);
            switch (error.Code)
            {
                case ErrorCode.OK:
                    break;
                default:
                    // Ignore some errors which may be overwritten later, such as precision or closest position
                    if (networkError)
                    {
                        CamStateMachine.SmEvent = (int)Events.EV_NetworkError;
                    }
                    break;
            }
        }

        /// <summary>
        /// A failed lock posts EV_NetworkError and so a reconnect; success changes nothing here.
        /// </summary>
        private void LocalLockCallback(Error error)
        {
            switch (error.Code)
            {
                case ErrorCode.OK:
                    break;
                default:
                    Log.Error("LocalLockCallback", "Lock returned with error: " + error);
                    CamStateMachine.SmEvent = (int) Events.EV_NetworkError;
                    break;
            }
        }

        /// <summary>
        /// A failed unlock posts EV_NetworkError in the same way.
        /// </summary>
        private void LocalUnlockCallback(Error error)
        {
            switch (error.Code)
            {
                case ErrorCode.OK:
                    break;
                default:
                    Log.Error("LocalUnlockCallback", "Unlock returned with error: " + error);
                    CamStateMachine.SmEvent = (int) Events.EV_NetworkError;
                    break;
            }
        }

        /// <summary>
        /// Table action for the eighth column from the third row on; it is skipped during or after
        /// Dispose and when no reconnect timer exists.
        /// </summary>
        private void SetupWait()
        {
            if (_disposing || IsDisposed || _reconnectTimer == null)
            {
                return;
            }

            Log.Info("SetupWait", LogIdentifier, "ConnectionIsBroken Timer triggered.");
            // Putting the machine back to InitDone before arming the timer makes the next
            // EV_Reconnect run the full locate, connection-info and proxy path again. Without it
            // the reconnect would reuse a proxy tied to the broken connection.
            CamStateMachine.State = (int)States.ST_InitDone; // changed to new transition in order to recreate the proxy if the error is related to old connection - TKOP-3383
            // The delay is 10000 ms plus half of ReconnectRandom.RangeNumber, so engines that fail
            // together do not all reconnect at the same moment. For example, with RangeNumber 4000
            // the retry fires after 12000 ms. The timer is one-shot.
            _reconnectTimer.Change(10000 + ReconnectRandom.RangeNumber / 2, Timeout.Infinite);
        }

        /// <summary>
        /// Table action for the eighth column in the first two rows, with the same guards as
        /// SetupWait.
        /// </summary>
        private void SetupRandomWait()
        {
            if (_disposing || IsDisposed || _reconnectTimer == null)
            {
                return;
            }

            CamStateMachine.State = (int)States.ST_InitDone; // changed to new transition in order to recreate the proxy if the error is related to old connection - TKOP-3383
            // This is a one-shot delay of the full random range with no fixed base, so it is used
            // for the earlier states where the wait can be shorter.
            _reconnectTimer.Change(ReconnectRandom.RangeNumber, Timeout.Infinite);
        }

        /// <summary>
        /// Table entry for pairs that are ignored on purpose.
        /// </summary>
        private static void NullFct()
        {
        }

        private void InvalidFct()
        {
            Log.Error("InvalidFct", "invalid state machine function: state: " + CamState + " Event: " + CamStateMachine.SmEvent);
        }

        /// <summary>
        /// Table action for the last column: fetches the entity again on a worker task, and
        /// GotEntityCallback takes it from there.
        /// </summary>
        private void GetEntity()
        {
            Task.Factory.StartNew(()=>
                {
                    try
                    {
                        MethodResult<HeavyweightEntity> result = GetEntityAgent().GetHeavyweightEntityByID<HeavyweightEntity>(Ent.ID);

                        GotEntityCallback(result.Result, result.ReturnValue);
                    }
                    catch (Exception ex)
                    {
                        Log.Warn("GetEntity", "Exception in GetEntity: " + ex);
                    }
                });
        }

        /// <summary>
        /// On success the fresh entity replaces Ent, a reconnect starts, and an EntityChanged event
        /// carrying the entity ID and the current time is raised; a null entity with no error posts
        /// nothing.
        /// </summary>
        private void GotEntityCallback(Error err, HeavyweightEntity ent)
        {
            if (err != Error.OK)
            {
                Log.Error("GotEntityCallback", "Entity " + Ent.Name + "[ID: " + Ent.ID + "] returned with error: " + err);
                CamError = err;
                CamStateMachine.SmEvent = (int)Events.EV_NetworkError;
            }
            else
            {
                if (ent != null)
                {
                    Ent = ent;
                    CamStateMachine.SmEvent = (int)Events.EV_StartConnecting;

                    var ivsEvent = new VMSEvent()
                    {
                        EventID = ent.ID,
                        Type = EventType.EntityChanged,
                        SourceID = 0,
                        CauseID = 0,
                        TimeAsLong = TimeConversion.DateTimeToLong(DateTime.Now)
                    };
                    HeavyweightEvent hwEvent = HeavyweightEventFactory.CreateFromVmsEvent(ivsEvent);
                    OnEntityChangedEvent(hwEvent);
                }
            }
        }

        /// <summary>
        /// Copies the profile's nine classifications, three frame rates and three MPEG modes,
        /// forces Full for the two special parent server types, and posts a reconnect. It does
        /// nothing when the profile is null or a service classification was set, and the old
        /// profile is not used.
        /// </summary>
        protected void CameraEngine_OnProfileChanged(Profile prof, Profile oldProf)
        {
            if (!_useAlternateVideoClassification && (prof != null))
            {
                CamClassifications.Normal = prof.VideoClassificationNormal;
                CamClassifications.Selected = prof.VideoClassificationSelected;
                CamClassifications.Alarm = prof.VideoClassificationAlarm;
                CamClassifications.NormalMedium = prof.VideoClassificationNormalMedium;
                CamClassifications.NormalLarge = prof.VideoClassificationNormalLarge;
                CamClassifications.SelectedMedium = prof.VideoClassificationSelectedMedium;
                CamClassifications.SelectedLarge = prof.VideoClassificationSelectedLarge;
                CamClassifications.AlarmMedium = prof.VideoClassificationAlarmMedium;
                CamClassifications.AlarmLarge = prof.VideoClassificationAlarmLarge;
                _camFps.Normal = prof.FpsNormal;
                _camFps.Selected = prof.FpsSelected;
                _camFps.Alarm = prof.FpsAlarm;
                _camMpegStreamingMode.Normal = prof.StreamingModeNormal;
                _camMpegStreamingMode.Selected = prof.StreamingModeSelected;
                _camMpegStreamingMode.Alarm = prof.StreamingModeAlarm;
                EntityType parentEntityType = GetParentEntityType();
                bool isBoschVideoServer = parentEntityType == EntityType.BoschVideoServer;
                bool isIndigoVideoServer = parentEntityType == EntityType.IndigoVideoServer;
                // For these two parent server types the MPEG mode is always Full, regardless of
                // the profile.
                if (isBoschVideoServer || isIndigoVideoServer)
                {
                    _camMpegStreamingMode.Normal = StreamingMode.Full;
                    _camMpegStreamingMode.Selected = StreamingMode.Full;
                    _camMpegStreamingMode.Alarm = StreamingMode.Full;
                }
                SetParameter();
            }
        }

        private void SetParameter()
        {
            if (CamStateMachine != null)
            {
                // EV_OpenConnectionFailed is used here as a general "settings changed" trigger,
                // which sends the state machine into its wait-and-reconnect path.
                CamStateMachine.SmEvent = (int)Events.EV_OpenConnectionFailed;
            }
        }
        
        /// <summary>
        /// Any connection state other than NetworkDisconnected is ignored; a disconnect stores
        /// SRPCConnectionClosed, resets the machine to InitDone and posts EV_NetworkError.
        /// </summary>
        private void OnSrpcConnectionStateChanged(ICommunicationProtocol protocol, ConnectionState state)
        {
            try
            {
                if (state != ConnectionState.NetworkDisconnected)
                {
                    return;
                }
                CamError = new Error(ErrorCode.SRPCConnectionClosed);
                Log.Info("OnSrpcConnectionStateChanged", LogIdentifier, "SRPC NetworkDisconnected");
                CamStateMachine.State = (int) States.ST_InitDone; // TKOP-3383
                CamStateMachine.SmEvent = (int) Events.EV_NetworkError;
            }
            catch (Exception ex)
            {
                Log.Info("OnSrpcConnectionStateChanged", LogIdentifier, "Resets Cam Proxy failed: " + ex.GetType().Name + " " + ex.Message);
            }
        }

        /// <summary>
        /// Timer callback that runs on a thread-pool thread; it is skipped during or after Dispose
        /// and when no state machine exists, and exceptions are logged, not rethrown.
        /// </summary>
        private void InvokeReconnectTimerTick(object state)
        {
            if (IsDisposed || _disposing)
            {
                return;
            }

            if (CamState == States.ST_Uninitialized)
            {
                Log.Info("InvokeReconnectTimerTick", LogIdentifier, "Cam state invalid. Can't reconnect.");
                return;
            }

            try
            {
                ReconnectTimerTick();
            }
            catch (Exception ex)
            {
                Log.Error("InvokeReconnectTimerTick", LogIdentifier, "Invoke ReconnectTimerTick failed with exception: " + ex.GetType().Name + " " + ex.Message);
            }
        }

        private void ReconnectTimerTick()
        {
            if (IsDisposed || _disposing)
            {
                return;
            }

            // The one-shot timer is disarmed again before EV_Reconnect is posted.
            _reconnectTimer?.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
            if (CamStateMachine != null)
            {
                CamStateMachine.SmEvent = (int) Events.EV_Reconnect;
            }
        }

        /// <summary>
        /// Frames that fail the access check are dropped; the rest go to the FrameRequester, to
        /// per-frame delivery for GOP reads, or through the GOP cache to OnNewMediaFrameList.
        /// </summary>
        protected void OnNewImageStream(MediaFrameList newMediaFrames)
        {
            if (newMediaFrames == null)
            {
                return;
            }

            if (Log.IsDebugEnabled())
            {
                Log.Debug("OnNewImageStream", LogIdentifier, "Timestamp: " + newMediaFrames.StartTimestamp);
            }

            if (!CheckAccessRights())
            {
                return;
            }

            // Packets that answer the FrameRequester's own outstanding request go straight to it,
            // unless they are a GOP. GOPs take the service-state path so they can be cached and
            // pre-rolled.
            if (FrameRequester.RequestedPacketTransactionID == newMediaFrames.TransactionID && !newMediaFrames.IsGop)
            {
                FrameRequester.ReceiveFramePacket(newMediaFrames);
                return;
            }

            // The state that issued this transaction is used; when none is stored, the current
            // RequestedState stands in.
            ServiceState serviceState = GetRequestedState(newMediaFrames.TransactionID);

            // With the GOP-read flag set, every frame of the list is delivered one by one, not
            // just the last.
            if (serviceState.BufferedArchiveStreamingReadOcularisGOP)
            {
                DeliverFrames(newMediaFrames);
                return;
            }

            if (serviceState.TransactionIDReadFrame == newMediaFrames.TransactionID && newMediaFrames.IsGop)
            {
                GOPCache.Add(newMediaFrames);
            }

            // Frames from transactions older than the newest request are dropped so that a
            // superseded seek cannot overwrite the current picture. They are still cached in the
            // GOP cache above.
            if (newMediaFrames.TransactionID < RequestedState.NewestTransactionID)
            {
                return;
            }
            OnNewMediaFrameList(newMediaFrames);
        }

        /// <summary>
        /// Shows one frame from the newest transaction: the last frame of the list, or the frame
        /// that GetGopWithPreroll picks for a GOP.
        /// </summary>
        private void OnNewMediaFrameList(MediaFrameList newMediaFrames)
        {
            try
            {
                lock (_debuggingThreadLock)
                {
                    // The lock serialises delivery. Only the newest transaction is shown, and
                    // anything else that arrives while it is being handled is discarded.
                    if (newMediaFrames.TransactionID != RequestedState.NewestTransactionID)
                    {
                        return;
                    }

                    // A list holding a single TrickAndSlowForward frame is dropped without any
                    // event.
                    if (newMediaFrames.MediaFrames.Count == 1)
                    {
                        var first = newMediaFrames.MediaFrames.First();
                        if (first.FrameType == SosDecodeType.TrickAndSlowForward)
                        {
                            return;
                        }
                    }

                    MediaFrame currentMediaFrame = newMediaFrames.MediaFrames.Last();
                    if (newMediaFrames.IsGop)
                    {
                        ServiceState serviceState = GetRequestedState(newMediaFrames.TransactionID);
                        currentMediaFrame = GetGopWithPreroll(newMediaFrames.TransactionID, serviceState, newMediaFrames);
                        // In Next mode the received GOP may end before the frame that follows the
                        // requested position. In that case the GOP starting at StopTimestamp+1 is
                        // requested and nothing is shown yet.
                        if (serviceState.GotoModeProperty == GotoMode.Next &&
                            !newMediaFrames.ContainsNextFrame(serviceState.ReadFramePosition))
                        {
                            Error err = CamProxy.ReqReadGroupOfPictures(newMediaFrames.StopTimestamp + 1, RequestedState.TransactionIDReadFrame);
                            GotReadFrameCallback(err);
                            return;
                        }
                    }
                    OnNewMediaFrameEvent(currentMediaFrame);
                }
            }
            catch (Exception e)
            {
                Log.Warn("OnNewMediaFrameList", LogIdentifier, "Exception: " + e.GetType().Name + " " + e.Message);
                Log.Warn("OnNewMediaFrameList", e.StackTrace);
            }
        }
        
        /// <summary>
        /// Returns the state stored for the transaction, or RequestedState, and prunes older
        /// entries. For example, with keys 5, 7 and 9 and an arriving 7, the state for 7 is
        /// returned, 5 is removed, and 7 and 9 stay.
        /// </summary>
        private ServiceState GetRequestedState(ushort transactionID)
        {
            lock (TransactionIDToServiceStates)
            {
                ServiceState serviceState = RequestedState;
                if (TransactionIDToServiceStates.TryGetValue(transactionID, out var currentState))
                {
                    serviceState = currentState;
                }

                var keys = TransactionIDToServiceStates.Keys.ToList();
                // Entries whose IDs are lower than the arriving transaction are pruned on every
                // lookup, so the map only holds the current transaction and newer ones. IDs are
                // compared as numbers, so the ushort wrap-around is not treated specially.
                keys.Where(key => key < transactionID).ForEach(key => TransactionIDToServiceStates.Remove(key));
                return serviceState;
            }
        }

        /// <summary>
        /// Returns false when live streaming is required without the live right, or buffered
        /// archive streaming is required without the archive right, unless rights are ignored. For
        /// example, live required, live right missing, flag unset gives false.
        /// </summary>
        private bool CheckAccessRights()
        {
            if (RequiredState.LiveStreaming && !AccessRightsProperty.Live && !_ignoreUserRights )
            {
                return false;
            }
            return !RequiredState.BufferedArchiveStreaming || (AccessRightsProperty.Archive || _ignoreUserRights);
        }

        /// <summary>
        /// Passes a single frame straight to OnNewMediaFrameEvent, without the transaction, GOP or
        /// access checks.
        /// </summary>
        protected void OnNewFrame(MediaFrame mediaFrame)
        {
            OnNewMediaFrameEvent(mediaFrame);
        }

        /// <summary>
        /// Stops at the first frame older than the newest transaction, so the frames after it in
        /// the list are not delivered either.
        /// </summary>
        private void DeliverFrames(MediaFrameList mediaFrames)
        {
            foreach (MediaFrame mediaFrame in mediaFrames.MediaFrames)
            {
                if (mediaFrame.TransactionID < RequestedState.NewestTransactionID)
                {
                    return;
                }
                OnNewMediaFrameEvent(mediaFrame);
            }
        }
        
        /// <summary>
        /// Clearing both requested flags lets a later pass request live streaming again once the
        /// reconnected stream reaches Stopped or Running; the immediate CheckImageStreaming call
        /// starts it only if the state already allows it.
        /// </summary>
        private void OnMediaStreamConnectionBroken(ConnectionBrokenEventArgs connectionBrokenEventArgs)
        {
            Log.Info("OnMediaStreamConnectionBroken", LogIdentifier, connectionBrokenEventArgs.SolneDorMessage);
            RequestedState.LiveStreaming = false;
            RequestedState.BufferedArchiveStreaming = false;
            CamStateMachine.SmEvent = (int)Events.EV_StartConnecting;
            CheckImageStreaming();
            RaiseErrorEvent(ErrorCode.ImageStreamWatchdogConnectionBroken);
        }

        /// <summary>
        /// Only changes for this entity's ID count; rights are re-read, an auth event carries them
        /// out, and EV_OpenConnectionFailed starts a reconnect.
        /// </summary>
        private void OnAuthDataChanged(Guid guid, long id)
        {
            if (id != Ent.ID)
            {
                return;
            }

            UpdateCamAuthorization();
            OnAuthChangedEvent(new AuthChanged(AccessRights));
            CamStateMachine.SmEvent = (int) Events.EV_OpenConnectionFailed;
        }

        /// <summary>
        /// Public so it can also be called directly, as the constructor does with null arguments.
        /// It refreshes the presets first, then resubscribes only the PresetPosition and Tour
        /// children, each exactly once.
        /// </summary>
        public void OnCameraChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            GetPresetPositions();

            foreach (LightweightEntity ptzLw in _ptzChildren)
            {
                ptzLw.PropertyChanged -= OnPTZEntityChanged;
            }
            _ptzChildren.Clear();

            LightweightEntity lw = LightweightCameraEntity;
            if (lw == null)
            {
                Log.Warn("OnCameraChildrenChanged", "Can't get the LightweightEntity");
                return;
            }
            List<LightweightEntity> children = new List<LightweightEntity>(lw.GetLogicalChildren());
            _ptzChildren = children.FindAll(s => s.Type == EntityType.PresetPosition || s.Type == EntityType.Tour);
            foreach (LightweightEntity ptzLw in _ptzChildren)
            {
                ptzLw.PropertyChanged += OnPTZEntityChanged;
            }
        }

        private void OnPTZEntityChanged(object sender, PropertyChangedEventArgs e)
        {
            GetPresetPositions();
        }

        /// <summary>
        /// A change to one of this camera's subscribed PTZ children only refreshes the presets;
        /// other events must come from this entity and arrive before Dispose to reach
        /// SetSystemEvent.
        /// </summary>
        private void OnEntityChangedEventInternal(HeavyweightEvent ivsEvent)
        {  
            if (!HasBeenEventTypeUpdated(ivsEvent))
            {
                return;
            }

            var ptzSourceChanged = LightweightCameraEntity.LogicalChildrenIDs.Contains(ivsEvent.SourceID) &&
                                        _ptzChildren.Any(a => a.ID == ivsEvent.SourceID);

            if (ptzSourceChanged)
            {
                OnPTZEntityChanged(null, null);
                return;
            }

            if(ivsEvent.SourceID != Ent.ID || IsDisposed || _disposing)
            {
                return;
            }

            if (CamStateMachine == null)
            {
                return;
            }

            // An entity event on an uninitialised machine moves it to InitDone first, so the
            // following EV_EntityChanged is handled through the normal table.
            if (CamStateMachine.State == (int) States.ST_Uninitialized)
                CamStateMachine.State = (int)States.ST_InitDone;
            SetSystemEvent(ivsEvent);
        }

        private static bool HasBeenEventTypeUpdated(HeavyweightEvent ivsEvent)
        {
            // This condition is always true, because no single type can equal all three event
            // types at once, so no event is ever filtered out here.
            return ivsEvent.Type != EventType.EntityChanged || ivsEvent.Type != EventType.EntityRemoved || ivsEvent.Type != EventType.EntityAdded;
        }

        /// <summary>
        /// Removal marks the camera ST_Invalid before EV_EntityChanged is posted; added and changed
        /// post the event only, and other types are ignored.
        /// </summary>
        private void SetSystemEvent(HeavyweightEvent ivsEvent)
        {
            switch (ivsEvent.Type)
            {
                case EventType.EntityRemoved:
                    CamState = States.ST_Invalid;
                    CamStateMachine.SmEvent = (int) Events.EV_EntityChanged;
                    break;
                case EventType.EntityAdded:
                case EventType.EntityChanged:
                    CamStateMachine.SmEvent = (int) Events.EV_EntityChanged;
                    break;
            }
        }

        /// <summary>
        /// The supplied profile is kept in RequiredPTZState until CheckUserProfile finds it null.
        /// </summary>
        public void SetAlternateUserProfile(Profile userprofile)
        {
            RequiredPTZState.UserProfile = userprofile;
            _useAlternateUserProfile = true;
        }
        
        /// <summary>
        /// Called before each PTZ command: the user's own profile is reloaded unless an alternate
        /// one is set and still present.
        /// </summary>
        protected void CheckUserProfile()
        {
            if (RequiredPTZState.UserProfile == null || !_useAlternateUserProfile)
            {
                RequiredPTZState.UserProfile = UserInformationProvider.GetUserProfile();
            }
        }

        /// <summary>
        /// Sends the motion start on a worker task; errors are only logged and the state machine is
        /// not touched.
        /// </summary>
        protected void MotionDetected()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    if (CamProxy == null)
                    {
                        return;
                    }
                    Error error = CamProxy.ReqMotionDetected();
                    if (error != Error.OK)
                    {
                        Log.Warn("MotionDetected", CamName + " returned [ " + error + " ]");
                    }
                }
                catch (Exception ex)
                {
                    Log.Warn("MotionDetected", "Exception in MotionDetected: " + ex);
                }
            });
        }

        /// <summary>
        /// Sends the motion end on a worker task; errors are only logged, as for MotionDetected.
        /// </summary>
        protected void MotionEnd()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    if (CamProxy == null)
                    {
                        return;
                    }
                    Error error = CamProxy.ReqMotionEnded();
                    if (error != Error.OK)
                    {
                        Log.Warn("MotionEnd", CamName + " returned [ " + error + " ]");
                    }
                }
                catch (Exception ex)
                {
                    Log.Warn("MotionEnd", "Exception in MotionEnd: " + ex);
                }
            });
        }

        /// <summary>
        /// An exception counts as false, which stops the PTZ timer in PTZTimerTick.
        /// </summary>
        private bool TryDoPTZ()
        {
            try
            {
                return DoPTZ();
            }
            catch(Exception e)
            {
                Log.Info("TryDoPTZ", "Exception in DoPTZ: " + e.GetType().Name + ", " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Without PTZ control and with a dewarping handler set, the digital path is used; a busy
        /// video server returns true so the timer keeps running without sending this tick.
        /// </summary>
        private bool DoPTZ()
        {
            if (!VideoSourceEntity.PTZControlAvailable && DewarpingPositionChanged != null)
            {
                // we use the digital ptz to dewarp cameras instead of a ptz command
                // it should be at the moment really simple
                return DoDigitalPTZ();
            }

            CheckUserProfile();
            // wait for next Timerservice when VideoServer is busy!
            if (CamProxy.WeAreVeryBusy)
            {
                return true;
            }

            return _ptzEngine.DoAnalogPTZ();
        }

        /// <summary>
        /// Sends the first command right away and starts the repeating timer only when that command
        /// returns true; while the timer runs, further calls return at once.
        /// </summary>
        protected void DoTimedPTZ()
        {
            if (_ptzTimerStarted)
            {
                return;
            }

            if (!TryDoPTZ())
            {
                return;
            }

            Log.Debug("DoTimedPTZ", "Start PTZ Timer");
            _ptzTimerStarted = true;
            // The timer repeats every 100 ms and keeps sending PTZ commands until DoPTZ returns
            // false.
            _ptzTimer.Change(100, 100);
        }

        private void InvokePTZTimerTick(object state)
        {
            if (IsDisposed || _disposing || CamState == States.ST_Uninitialized)
            {
                return;
            }

            try
            {
                PTZTimerTick();
            }
            catch (Exception ex)
            {
                Log.Error("InvokePTZTimerTick", Ent.Name + ": invoke PTZTimerTick failed with exception: " + ex);
            }
        }

        /// <summary>
        /// Each tick sends the next PTZ command; when it returns false the timer is disarmed and
        /// the flag cleared, so the next DoTimedPTZ starts again.
        /// </summary>
        private void PTZTimerTick()
        {
            Log.Debug("PTZTimerTick", "PTZ Timer invoked");

            if (!TryDoPTZ())
            {
                _ptzTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
                _ptzTimerStarted = false;
                Log.Debug("PTZTimerTick", "Stop PTZ Timer");
            }
        }

        /// <summary>
        /// Entities that are not video sources never fetch presets, and a fetch already in flight
        /// is not duplicated.
        /// </summary>
        private void GetPresetPositions()
        {
            bool isVideoSourceEntity = Ent as VideoSourceEntity != null;
            if (!isVideoSourceEntity)
            {
                return;
            }

            if (_presetFetchingStarted)
            {
                return; // previous request still running
            }

            // If the SRPC queue is backed up, the preset fetch is postponed by a random one-shot
            // delay instead of being queued.
            if (_srpcLayer != null && _srpcLayer.GetQueueCount() >= 6) // TCP/IP not recoverable after connection break at attempt count 100
            {
                _presetTimer.Change(ReconnectRandom.RangeNumber, Timeout.Infinite);
                return;
            }

            _presetFetchingStarted = true;
            RequestPresetPositions();
        }

        /// <summary>
        /// Asks for the heavyweight entities of all PresetPosition and Tour children; a missing
        /// agent or entity returns early without calling GotPresetPositions.
        /// </summary>
        private void RequestPresetPositions()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    IEntityAgent entityAgent = GetEntityAgent();
                    if (entityAgent == null)
                    {
                        Log.Info("GetPresetPositions", "EntityAgent null. Skip fetching PresetPositions");
                        return;
                    }

                    if (LightweightCameraEntity == null)
                    {
                        Log.Info("GetPresetPositions", "LightweightCameraEntity null. Skip fetching PresetPositions");
                        return;
                    }

                    // Subtypes of PresetPosition and Tour are included here, unlike _ptzChildren,
                    // which matches the exact types.
                    List<LightweightEntity> ptzElements = LightweightCameraEntity.GetLogicalChildren().FindAll(e => e.IsEqualOrSubtypeOf(EntityType.PresetPosition) || e.IsEqualOrSubtypeOf(EntityType.Tour));
                    List<long> ids = (ptzElements).ConvertAll(e => e.ID);
                    
                    MethodResult<List<HeavyweightEntity>> result = entityAgent.GetHeavyweightEntitiesByID(ids);
                    GotPresetPositions(result);
                }
                catch (Exception ex)
                {
                    Log.Error("RequestPresetPositions", "Exception: " + ex);
                }
            });
        }

        /// <summary>
        /// Timer callback guarded like the PTZ tick; exceptions are logged, not rethrown.
        /// </summary>
        private void InvokePresetTimerTick(object state)
        {
            if (IsDisposed || _disposing || CamState == States.ST_Uninitialized)
            {
                return;
            }

            try
            {
                PresetTimerTick();
            }
            catch (Exception ex)
            {
                Log.Error("InvokePresetTimerTick", Ent.Name + ": invoke PresetTimerTick failed with exception: " + ex);
            }
        }

        /// <summary>
        /// The one-shot timer is disarmed before the fetch is tried again.
        /// </summary>
        private void PresetTimerTick()
        {
            _presetTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
            GetPresetPositions();
        }

        /// <summary>
        /// A new list is created before the result is checked, so subscribers always get a fresh
        /// list; on an error or a null result it is empty.
        /// </summary>
        private void GotPresetPositions(MethodResult<List<HeavyweightEntity>> result)
        {
            // The flag is cleared before the result is checked, so the retry below is
            // not blocked by it.
            _presetFetchingStarted = false;
            _presetPositionsList = new List<PresetPositionEntity>();

            if (result.Result != Error.OK)
            {
                OnNewPresetPositionsEvent(new PreSetPositions(_presetPositionsList));
                // On an error the fetch is restarted after a random one-shot delay.
                _presetTimer?.Change(ReconnectRandom.RangeNumber, Timeout.Infinite);
                return;
            }
            else if (result.ReturnValue == null)
            {
                // A null result raises ImageStreamParameterMissing and, unlike an error result,
                // does not schedule a retry.
                OnNewPresetPositionsEvent(new PreSetPositions(_presetPositionsList));
                CamError = new Error(ErrorCode.ImageStreamParameterMissing);
                return;
            }

            foreach (var heavyweightEntity in result.ReturnValue)
            {
                // Only PresetPositionEntity instances are kept, so tours fetched with them are
                // left out of the list.
                var preset = heavyweightEntity as PresetPositionEntity;
                if (preset != null)
                {
                    _presetPositionsList.Add(preset);
                }
            }

            PresetsValid = true;
            OnNewPresetPositionsEvent(new PreSetPositions(_presetPositionsList));
        }

        /// <summary>
        /// Virtual so a derived engine can supply its own rights; the default asks the provider for
        /// each of the six rights in turn.
        /// </summary>
        public virtual void UpdateCamAuthorization()
        {
            AccessRightsProperty.Live = UserInformationProvider.CheckUserRights(EntityID, RightType.Live);
            AccessRightsProperty.Archive = UserInformationProvider.CheckUserRights(EntityID, RightType.Archive);
            AccessRightsProperty.PTZ = UserInformationProvider.CheckUserRights(EntityID, RightType.PTZ);
            AccessRightsProperty.Audio = UserInformationProvider.CheckUserRights(EntityID, RightType.Audio);
            AccessRightsProperty.PrivacyZones = UserInformationProvider.CheckUserRights(EntityID, RightType.DisplayPrivacyZones);
            AccessRightsProperty.Preset = UserInformationProvider.CheckUserRights(EntityID, RightType.Presets);
        }

        protected Error CamError
        {
            get
            {
                return _lastCamError;
            }
            set
            {
                // An error is raised only when the value changes, so repeating the same error is
                // silent.
                if(value == _lastCamError)
                {
                    return;
                }
                _lastCamError = value;
                RaiseErrorEvent(_lastCamError.Code);
            }
        }

        /// <summary>
        /// A null machine reads as ST_Uninitialized and ignores assignments; each assignment raises
        /// a state event, even when the state is unchanged.
        /// </summary>
        protected States CamState
        {
            get
            {
                if (CamStateMachine == null)
                {
                    return States.ST_Uninitialized;
                }
                return (States) CamStateMachine.State;
            }
            set
            {
                if (CamStateMachine == null)
                {
                    return;
                }

                CamStateMachine.State = (int) value;
                OnNewStateEvent(new State(value));
            }
        }

        /// <summary>
        /// Replaces all three frame rates, uses the normal rate as the required speed, and posts a
        /// reconnect through SetParameter.
        /// </summary>
        public void SetCamFpsforService(CamSettings<int> newFPS)
        {
            _camFps = newFPS;
            RequiredState.JpegSpeed = _camFps.Normal;
            SetParameter();
        }

        /// <summary>
        /// Also replaces the streaming modes, with the same forced-Full rule as a profile change,
        /// and resets the required speed and mode to the normal values before posting a reconnect.
        /// </summary>
        public void SetCamFpsforService(CamSettings<int> alternativeJpegFps, CamSettings<StreamingMode> alternativeStreamingMode)
        {
            _camFps = alternativeJpegFps;
            _camMpegStreamingMode = alternativeStreamingMode;
            EntityType parentEntityType = GetParentEntityType();
            bool isBoschVideoServer = parentEntityType == EntityType.BoschVideoServer;
            bool isIndigoVideoServer = parentEntityType == EntityType.IndigoVideoServer;
            if (isBoschVideoServer || isIndigoVideoServer)
            {
                _camMpegStreamingMode.Normal = StreamingMode.Full;
                _camMpegStreamingMode.Selected = StreamingMode.Full;
                _camMpegStreamingMode.Alarm = StreamingMode.Full;
            }
            RequiredState.JpegSpeed = _camFps.Normal;
            RequiredState.MpegSpeed = _camMpegStreamingMode.Normal;
            SetParameter();
        }

        /// <summary>
        /// Uses the current user's own profile ID and PTZ priority, not an alternate profile;
        /// errors are only logged.
        /// </summary>
        public void SetZoomArea(int x, int y, int width, int height)
        {
            Task.Factory.StartNew(() =>
                {
                    try
                    {
                        if (CamProxy == null)
                        {
                            return;
                        }
                        Profile userProfile = UserInformationProvider.GetUserProfile();

                        Error error = CamProxy.ReqSetZoomArea(userProfile.ID, userProfile.PTZPriority, userProfile.PTZPriorityTimeout, x, y, width, height);
                        if (error != Error.OK)
                        {
                            Log.Warn("SetZoomArea", string.Format("{0} returned [ {1} ]", CamName, error));
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Warn("SetZoomArea", string.Format("Exception in SetZoomArea: {0}", ex));
                    }
                });
        }

        /// <summary>
        /// Returns -1 when no frame rates are set or reading them throws.
        /// </summary>
        public int GetCamFpsforService()
        {
            int result = -1;
            if (_camFps == null)
            {
                return result;
            }

            try
            {
                result = _camFps.Normal;
            }
            catch (Exception ex)
            {
                Log.Info("GetCamFpsforService", ex.GetType().Name + " occurred: " + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Stores the classification as required and posts a reconnect through SetParameter.
        /// </summary>
        public void SetClassification(int videoClassification)
        {
            RequiredState.VideoClassification = videoClassification;
            SetParameter();
        }

        /// <summary>
        /// An equal size changes nothing; a new one is stored and posts a reconnect.
        /// </summary>
        public void SetRequiredVideoWindowSize(TileDimensionType type)
        {
            if (TileDimension == type)
            {
                return;
            }
            // invalidate only if it's a different value
            TileDimension = type;
            SetParameter();
        }

        private TileDimensionType TileDimension { get; set; }

        /// <summary>
        /// Puts the same classification in all nine slots and sets the flag that stops profile
        /// changes from overwriting them.
        /// </summary>
        public void SetClassificationForService(int videoClassification)
        {
            CamClassifications.Normal = videoClassification;
            CamClassifications.Selected = videoClassification;
            CamClassifications.Alarm = videoClassification;

            CamClassifications.NormalLarge = videoClassification;
            CamClassifications.SelectedLarge = videoClassification;
            CamClassifications.AlarmLarge = videoClassification;

            CamClassifications.NormalMedium = videoClassification;
            CamClassifications.SelectedMedium = videoClassification;
            CamClassifications.AlarmMedium = videoClassification;

            RequiredState.VideoClassification = videoClassification;
            _useAlternateVideoClassification = true;
            SetParameter();
        }

        /// <summary>
        /// Empties the stream's queue and makes it wait for the next full frame, then stops the
        /// FrameRequester.
        /// </summary>
        private void ClearImageStreamQueue()
        {
            if (MediaStream != null)
            {
                MediaStream.ClearQueue();
                MediaStream.WaitForNextFullFrame = true;
            }
            FrameRequester?.Stop();
        }

        /// <summary>
        /// Exceptions from error-event subscribers are logged, so they never reach the calling
        /// state machine action.
        /// </summary>
        protected void RaiseErrorEvent(ErrorCode errorCode)
        {
            try
            {
                OnErrorEvent(new ErrorState(errorCode));
            }
            catch (Exception ex)
            {
                Log.Info("RaiseErrorEvent", ex.GetType().Name + ": " + ex.Message);
            }            
        }

        /// <summary>
        /// Uses the parent type cached by Init, so it is accurate only after Init has run.
        /// </summary>
        public bool IsSpecialBoschCamera()
        {
            return _parentEntityType == EntityType.BoschVideoServer || _parentEntityType == EntityType.IndigoVideoServer;
        }

        /// <summary>
        /// Checked in order: audio sources and active transcoding never pre-roll, a stream waiting
        /// for a full frame or backward playback always does, and otherwise the decider uses the
        /// smallest GOP time, the read precision and the goto mode.
        /// </summary>
        protected override bool CheckIfPreRollIsRequired()
        {
            if (IsAudioSource)
            {
                return false;
            }

            if (IsTranscodingActive)
            {
                return false;
            }

            // A pre-roll is needed while the stream is waiting for a full frame, or after backward
            // playback. Otherwise the decision is left to the P-frame navigation decider.
            if ((MediaStream != null && MediaStream.WaitForNextFullFrame) || _wasBackwardPlaying)
            {
                return true;
            }

            return PFrameNavigationDecider.UsePFrameNavigation(GOPCache.MinGopTime, RequiredState.ReadFramePrecision, RequiredState.GotoModeProperty);
        }

        /// <summary>
        /// The interface members forward to the protected DoTimedPTZ, the current proxy and the
        /// current entity, so the PTZ engine always sees the current proxy and entity.
        /// </summary>
        void ITimedPTZHandler.DoTimedPTZ()
        {
            DoTimedPTZ();
        }

        ICameraProxy ITimedPTZHandler.CamProxy => CamProxy;

        HeavyweightEntity ITimedPTZHandler.Entity => Ent;
    }
}
