/*
 * Connects a camera channel to an external video-analytics server. Uncompressed frames are written
 * into a shared-memory channel. A REST client registers a video stream and an analytics instance,
 * pushes configuration and parameters, starts the analytics and then reads live metadata on its
 * own thread. The first usable frame creates the channel and starts initialization on a background
 * task. Each metadata message becomes tracking targets, alarm start/end triggers and rule polygons
 * that are sent on, while a timer compares the last accepted frame with the last fresh metadata to
 * raise connection-lost. Scenarios fetched from the server are mirrored on the device entity as
 * paired START-/END- rules with triggers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using SolneDor.Base;
using SolneDor.Base.Helpers;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.SafeZone;
using SolneDor.BusinessLogic.SafeZone.MetaData;
using SolneDor.Media.GridObjects;
using SolneDor.TextResources;

namespace SolneDor.VersatileApplicationBase.DigitalBarriers
{
    /// <summary>
    /// Device whose lifecycle is driven by the base class hooks overridden below (InitCam4Service,
    /// OnRequestedImageSingleFrames, EntityChanged, EntityDisabled, EntityDeleted, Dispose); the
    /// REST client, the metadata thread and the monitor timer are created and torn down from those
    /// hooks.
    /// </summary>
    public class ExtensionDeviceDigitalBarriers : ExtensionDevice
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(ExtensionDeviceDigitalBarriers));
        /// <summary>
        /// Byte budget at 3 bytes per pixel, 1920 * 1080 * 3 = 6,220,800; it is both the
        /// shared-memory size passed to CreateChannel and the drop limit in PutFrame, so a
        /// 2560x1440 frame (11,059,200 bytes) is dropped.
        /// </summary>
        private const int MAX_SIZE_ALLOC = 1920 * 1080 * 3;
        /// <summary>
        /// Milliseconds; the monitor timer first fires 20 s after the first metadata message, then
        /// every 10 s (MONITOR_TIMER_INTERVAL).
        /// </summary>
        private const int MONITOR_TIMER_DUE_TIME = 20 * 1000;
        private const int MONITOR_TIMER_INTERVAL = 10 * 1000;
        /// <summary>
        /// Largest allowed gap, in milliseconds, between the last accepted frame and the last fresh
        /// metadata before MetaDataMonitorTimerCallback raises connection-lost.
        /// </summary>
        private const int METADATA_TIMEOUT = 30 * 1000;

        private readonly string _moduleIP;
        /// <summary>
        /// Working channel reference; Dispose sets it to null and InitCam4Service restores it from
        /// _analysis3DInstance, which keeps the injected instance for that purpose.
        /// </summary>
        private IAnalyticsServerInterface _analysis3D;
        private readonly IAnalyticsServerInterface _analysis3DInstance;
        /// <summary>
        /// Actors carried across metadata messages so trajectories can grow; ExtractTrackingData
        /// adds new ones and drops those a message no longer lists.
        /// </summary>
        private readonly List<Actor> _activeActors = new List<Actor>();
        private readonly IAlarmTriggerStrategy<SingleAlert> _triggerStrategy;
        private readonly object _connectionAnnouncementLock = new object();
        private readonly TrackingDataTargetFactory _trackingDataTargetFactory = new TrackingDataTargetFactory();
        /// <summary>
        /// Replaced as a whole by CheckForScenarioChanges and read by
        /// CheckMessageForUnknownScenarios and UpdateRuleDescriptions.
        /// </summary>
        private List<Scenario> _scenarios = new List<Scenario>();
        private readonly IConfigurationBackupWorker _backupWorker;
        private readonly Action<ExtensionDevice, Error> _stateChangeCallback;

        /// <summary>
        /// Consecutive oversize frames; logging happens when the count is a multiple of 500, and
        /// any frame within the limit resets it.
        /// </summary>
        private int _framesTooBigCounter;
        /// <summary>
        /// Consecutive failed writes into the channel; besides throttling logs, the metadata loop
        /// only calls ReadLiveMetaData while this is 0.
        /// </summary>
        private int _putFrameErrorCounter;
        /// <summary>
        /// The two flags alternate under _connectionAnnouncementLock: a loss sets lost=true and
        /// gain=false, a restore does the reverse, so each transition is announced once.
        /// </summary>
        private bool _connectionLostAnnounced;
        private bool _connectionGainAnnounced = true;
        /// <summary>
        /// Lets an aspect-ratio mismatch be announced once until frames match the configured ratio
        /// again.
        /// </summary>
        private bool _aspectRatioFailAnnounced;
        /// <summary>
        /// Set once by DetermineConfiguredResolution, from the entity or else from the first frame
        /// that passes the size check.
        /// </summary>
        private CameraResolution _configuredResolution;
        private Thread _metaDataReaderThread;
        private Timer _metaDataMonitorTimer;
        /// <summary>
        /// -1 means the server-side analytics id is not yet known; see the AnalyticsID getter.
        /// </summary>
        private int _myAnalyticsId = -1;
        private string _streamID = string.Empty;
        /// <summary>
        /// Both times start at construction, so the monitor sees no gap before real frames and
        /// metadata arrive.
        /// </summary>
        private DateTime _previousMetaDataTime = DateTime.Now;
        private DateTime _previousPutFrameTime = DateTime.Now;
        /// <summary>
        /// Timestamp of the last frame written successfully; ExtractTrackingData stamps each
        /// tracking container with it.
        /// </summary>
        private long _frameTimeStamp;
        private string _logIdentifier = string.Empty;
        /// <summary>
        /// Serializes the first-frame block, so only one frame creates the channel and schedules
        /// InitAnalytics.
        /// </summary>
        private readonly object _singleFrameLock = new object();
        /// <summary>
        /// Set to ask the reader thread to stop (it also interrupts its waits); reset in
        /// StartReadingLiveMetaData only after any previous reader has been joined.
        /// </summary>
        private readonly ManualResetEvent _stopReadingLiveMetaData = new ManualResetEvent(false);
        private DigitalBarriersRestClientLogger _digitalBarriersRestClientLogger;
        private bool _firstMetadataReceived;
        private DigitalBarriersChannelStatus? _lastChannelStatus;

        /// <summary>
        /// Lazy lookup: while the id is negative and a REST client exists, each read asks the
        /// server for the analytics id bound to ThirdPartyID and stores it when the status is OK.
        /// Any failure leaves -1, so callers must handle a negative id.
        /// </summary>
        public int AnalyticsID
        {
            get
            {
                if (_myAnalyticsId < 0 && DigitalBarriersRestClient != null)
                {
                    try
                    {
                        var analyticsIdResult =
                            DigitalBarriersRestClient.GetAnalyticsId(AnalyticsServer3DDevice.ThirdPartyID);
                        if (analyticsIdResult.IsStatusOk())
                        {
                            AnalyticsID = analyticsIdResult.AnalyticsID;
                        }
                    }
                    catch (Exception)
                    {
                        // Wir haben andere Vorgaben: "Rückgabe des Wertes, auch wenn request nicht funktioniert"
                    }
                }

                return _myAnalyticsId;
            }
            protected set => _myAnalyticsId = value;
        }

        public IDigitalBarriersRestClient DigitalBarriersRestClient { get; set; }

        public bool IsRestClientInitialized { get; private set; }

        /// <summary>
        /// Null whenever DeviceConfig is not an AnalyticsServer3DDevice.
        /// </summary>
        public AnalyticsServer3DDevice AnalyticsServer3DDevice => DeviceConfig as AnalyticsServer3DDevice;
        /// <summary>
        /// Re-entry guard for InitAnalytics, which runs on thread-pool tasks started per first
        /// frame.
        /// </summary>
        private bool _restClientInitializing;
        
        public ExtensionDeviceDigitalBarriers(IEntityAgent agent, long id, string moduleIP,
            Action<ExtensionDevice, Error> stateChangeCallback,
            IConfigurationBackupWorker backupWorker, IAlarmTriggerStrategy<SingleAlert> triggerStrategy,
            IAnalyticsServerInterface analytics3D)
            : base(agent, id, false)
        {
            // Goes through the setter, which writes the field directly without any server lookup.
            AnalyticsID = -1;
            _analysis3D = analytics3D; 
            _analysis3DInstance = analytics3D;

            _moduleIP = moduleIP;
            _backupWorker = backupWorker;
            _triggerStrategy = triggerStrategy;
            _stateChangeCallback = stateChangeCallback;
            // Removing before adding keeps exactly one subscription, the same pattern
            // InitCam4Service uses when it is called again.
            _backupWorker.CheckForNewScenarios -= CheckForScenarioChanges;
            _backupWorker.CheckForNewScenarios += CheckForScenarioChanges;
        }

        internal override void EntityChanged()
        {
            // Captured before base.EntityChanged so the old camera properties can be compared with
            // DeviceConfig afterwards.
            var usedConfig = DeviceConfig as AnalyticsServer3DDevice;
            base.EntityChanged();
            _logIdentifier = new LogIdentifier().Get(DeviceConfig, DeviceLog);
            // Only FPS, camera id or video classification changes rebuild the pipeline: an enabled
            // device is reinitialized, a disabled one disposed, and the tracking writer connection
            // is reset in both cases.
            if (HasChannelChangedCameraProperties(usedConfig))
            {
                if (DeviceConfig.Enabled)
                {
                    ReInitCam();
                }
                else
                {
                    Dispose();
                }
                TrackingDataWriter.ResetConnection();
            }
        }

        /// <summary>
        /// Checks FPS, then camera id, then video classification, and returns at the first
        /// difference, so only that one property is logged.
        /// </summary>
        private bool HasChannelChangedCameraProperties(AnalyticsServer3DDevice usedConfig)
        {
            if (usedConfig.CameraFPS != DeviceConfig.CameraFPS)
            {
                Log.Warn(nameof(HasChannelChangedCameraProperties), 
                    _logIdentifier,
                    $"Config has changed property value {nameof(AnalyticsDevice.CameraFPS)}" +
                    $" - old value: {usedConfig.CameraFPS} new value: {DeviceConfig.CameraFPS}");
                return true;
            }

            if (usedConfig.CameraID != DeviceConfig.CameraID)
            {
                Log.Warn(nameof(HasChannelChangedCameraProperties),
                    _logIdentifier,
                    $"Config has changed property value {nameof(AnalyticsDevice.CameraID)}" +
                    $" - old value: {usedConfig.CameraID} new value: {DeviceConfig.CameraID}");
                return true;
            }

            if (usedConfig.VideoClassification != DeviceConfig.VideoClassification)
            {
                Log.Warn(nameof(HasChannelChangedCameraProperties), 
                    _logIdentifier,
                    $"Config has changed property value {nameof(AnalyticsDevice.VideoClassification)}" +
                    $" - old value: {usedConfig.VideoClassification} new value: {DeviceConfig.VideoClassification}");
                return true;
            }

            return false;
        }

        protected override void EntityDisabled()
        {
            // Reads configuration and parameters from the server first, while the stream and
            // analytics still exist, before the reader stops and the stream is removed.
            _backupWorker?.ReadConfigurationAndParameters(DigitalBarriersRestClient, AnalyticsServer3DDevice,
                AnalyticsID);
            StopReadingLiveMetaData();
            base.EntityDisabled();
            // The removal uses the logger created together with the REST client, so it only runs
            // when a client exists.
            if(DigitalBarriersRestClient != null)
            {
                Log.Info(nameof(EntityDisabled),
                    $" Remove videostream from DB.");
                _digitalBarriersRestClientLogger.RemoveVideoStream(AnalyticsServer3DDevice.ThirdPartyID,
                    _logIdentifier, nameof(EntityDisabled));
            }
        }

        public override void EntityDeleted()
        {
            base.EntityDeleted();
            // The null-conditional makes this a no-op when no REST client was ever created.
            _digitalBarriersRestClientLogger?.RemoveVideoStream(AnalyticsServer3DDevice.ThirdPartyID, 
                _logIdentifier, 
                nameof(EntityDeleted));
        }
        
        /// <summary>
        /// Shared failure path for failed initialization, reader errors, the REST client's own loss
        /// callback and the metadata monitor. Setting FirstFrameEver makes the next frame recreate
        /// the channel and schedule InitAnalytics again, because IsRestClientInitialized is
        /// cleared.
        /// </summary>
        private void OnRestConnectionLost()
        {
            // continue with fresh start
            FirstFrameEver = true;
            IsRestClientInitialized = false;

            lock (_connectionAnnouncementLock)
            {
                // Announces only the first loss after a restore; repeated losses stay silent until
                // ProcessMetaDataMessage announces a restore.
                if (!_connectionLostAnnounced)
                {
                    AnnounceRestCommunicationLost();
                    _connectionLostAnnounced = true;
                    _connectionGainAnnounced = false;
                }
            }
        }

        public override void Dispose()
        {
            // WorkingWithImages is cleared on the first call, so a second Dispose returns at once.
            if (!WorkingWithImages)
            {
                return;
            }

            WorkingWithImages = false;
            Log.Info(nameof(Dispose), _logIdentifier, "Disposing device and stopping all analytics channels");

            ((IAudioGridObject) CameraGridObject)?.Stop();
            // The reader is stopped before the channel is destroyed and the stream and analytics
            // are removed, so no metadata read runs against resources being deleted.
            StopReadingLiveMetaData();
            _analysis3D.DestroyChannel();
            _analysis3D = null;
            _backupWorker.CheckForNewScenarios -= CheckForScenarioChanges;

            if (DigitalBarriersRestClient != null)
            {
                if (!string.IsNullOrEmpty(AnalyticsServer3DDevice.ThirdPartyID))
                {
                    try
                    {
                        DigitalBarriersRestClient.RemoveVideoStream(AnalyticsServer3DDevice.ThirdPartyID);
                    }
                    catch (Exception e)
                    {
                        Log.Error(nameof(Dispose), _logIdentifier, "Exception removing stream: " + e);
                    }
                }

                // Reading AnalyticsID here may itself query the server by stream id when the id is
                // still unknown, so an instance registered earlier can still be removed.
                if (AnalyticsID >= 0)
                {
                    try
                    {
                        // Order on the server: stop, remove the two additional files by name,
                        // remove the analytics; an exception skips the rest and leaves AnalyticsID
                        // unchanged.
                        DigitalBarriersRestClient.StopAnalytics(AnalyticsID);
                        DigitalBarriersRestClient.RemoveAnalyticsAdditionalFile(AnalyticsID, "context.knp");
                        DigitalBarriersRestClient.RemoveAnalyticsAdditionalFile(AnalyticsID, "defaultAnalyticsSettings-safezoneedge.ini");
                        DigitalBarriersRestClient.RemoveAnalytics(AnalyticsID);
                        AnalyticsID = -1;
                    }
                    catch (Exception e)
                    {
                        Log.Error(nameof(Dispose), _logIdentifier, "Exception removing analytics: " + e);
                    }
                }
            }

            DisposeDigitalBarriersRestClient();
            base.Dispose();
        }

        private void DisposeDigitalBarriersRestClient()
        {
           DigitalBarriersRestClient?.Dispose();
           DigitalBarriersRestClient = null;
        }

        /// <summary>
        /// Always replaces any existing client. On a constructor failure it reports
        /// ERR_VCA_MESSAGE_PARAM_INVALID through the state callback and returns false, and
        /// InitAnalytics then stops.
        /// </summary>
        private bool CreateDigitalBarriersRestClient()
        {
            DisposeDigitalBarriersRestClient();

            try
            {
                DigitalBarriersRestClient = new DigitalBarriersRestClient(_moduleIP, 5000, _logIdentifier);
                // The logger wraps the new client and is what most InitAnalytics calls go through,
                // so it must be recreated with every client.
                _digitalBarriersRestClientLogger = new DigitalBarriersRestClientLogger(this.DigitalBarriersRestClient, Log);
            }
            catch (Exception e)
            {
                Log.Error(nameof(CreateDigitalBarriersRestClient), _logIdentifier, "Error creating RestClient: " + e);
                
                _stateChangeCallback.Invoke(this, new Error(ErrorCode.ERR_VCA_MESSAGE_PARAM_INVALID));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Prepares a (re)start: refreshes the log identifier, restores the channel interface that
        /// Dispose nulled, and sets FirstFrameEver so the next frame creates the channel and
        /// triggers InitAnalytics.
        /// </summary>
        public override void InitCam4Service(bool originalFormat = false)
        {
            _logIdentifier = new LogIdentifier().Get(DeviceConfig, DeviceLog);

            // force rest client re-init
            FirstFrameEver = true;
            _analysis3D = _analysis3DInstance;
            _backupWorker.CheckForNewScenarios -= CheckForScenarioChanges;
            _backupWorker.CheckForNewScenarios += CheckForScenarioChanges;
            base.InitCam4Service(originalFormat);
        }

        /// <summary>
        /// Only uncompressed images are used. The first frame with data creates the shared-memory
        /// channel, stores an auto-assigned URI on the entity and schedules InitAnalytics; every
        /// frame still reaching the end is passed to the base class and written by PutFrame.
        /// </summary>
        protected override void OnRequestedImageSingleFrames(MediaFrame mediaFrame)
        {
            if (!mediaFrame.IsUncompressedImage)
            {
                return;
            }

            if (!WorkingWithImages)
            {
                Log.Info(nameof(OnRequestedImageSingleFrames), $"Analytics Channel {AnalyticsID} is already disposed, ignoring image");
                return;
            }

            lock (_singleFrameLock)
            {
                if (FirstFrameEver && mediaFrame.DataLength > 0)
                {
                    // An empty SharedMemoryUri is passed through as well, and the channel URI is
                    // then read back below. On failure FirstFrameEver stays true, so the next
                    // frame retries.
                    if (_analysis3D.CreateChannel(AnalyticsServer3DDevice.SharedMemoryUri, MAX_SIZE_ALLOC) == Error.OK)
                    {
                        Log.Info(nameof(OnRequestedImageSingleFrames), _logIdentifier,
                            "Created shared memory stream for video transmission " + AnalyticsServer3DDevice.SharedMemoryUri);
                        FirstFrameEver = false;
                    }

                    // If it is the auto create channel, we have to get the correct channel uri and store it into entity.
                    if (!FirstFrameEver && string.IsNullOrEmpty(AnalyticsServer3DDevice.SharedMemoryUri))
                    {
                        var uri = _analysis3D.GetUri();
                        // Polls every 500 ms until the channel reports a non-empty URI, holding
                        // _singleFrameLock meanwhile.
                        while (String.IsNullOrEmpty(uri))
                        {
                            uri = _analysis3D.GetUri();
                            Thread.Sleep(500);
                        }

                        AnalyticsServer3DDevice.SharedMemoryUri = uri;
                        var installation = InstallationManager.GetInstance().GetInstallation(MyInstallationGuid);

                        // A failed save is only logged; the URI is still kept on the in-memory
                        // entity that InitAnalytics reads.
                        if (installation.EntityAgent.SetEntity(AnalyticsServer3DDevice, VmsTimeout.Default) != Error.OK)
                        {
                            Log.Error(nameof(OnRequestedImageSingleFrames), _logIdentifier, "Can not store Shared Memory Uri.");
                        }
                    }

                    if (!IsRestClientInitialized)
                    {
                        // Runs on the thread pool so the frame thread is not blocked by REST
                        // calls; repeated scheduling is absorbed by the guard at the top of
                        // InitAnalytics.
                        Task.Factory.StartNew(InitAnalytics);
                    }
                }
            }

            base.OnRequestedImageSingleFrames(mediaFrame);
            PutFrame(mediaFrame);
        }

        /// <summary>
        /// Sequence: REST client, stream id, video stream, analytics id, configuration and
        /// parameters, start analytics, report OK, start the reader; IsRestClientInitialized is set
        /// only after all of it. Any exception goes to connection-lost and reports
        /// ERR_VCA_CONFIG_COMPATIBLITY.
        /// </summary>
        private void InitAnalytics()
        {
            if (IsRestClientInitialized || _restClientInitializing)
            {
                return;
            }
            _restClientInitializing = true;
            
            try
            {
                // Without a channel URI the server stream cannot be registered, so it returns with
                // IsRestClientInitialized still false.
                if (AnalyticsServer3DDevice.SharedMemoryUri.Equals(string.Empty))
                {
                    _restClientInitializing = false;
                    Log.Warn(nameof(InitAnalytics), _logIdentifier, "Shared Memory Uri unknown, Init of Rest Client has to be done later.");
                    return;
                }

                if (!CreateDigitalBarriersRestClient())
                {
                    _restClientInitializing = false;
                    return;
                }

                // first, try to get StreamID from Regex on Uri
                if (string.IsNullOrWhiteSpace(_streamID))
                {
                    var streamIdHelper = new StreamIdFromUri(DigitalBarriersRestClient);
                    _streamID = streamIdHelper.Get(AnalyticsServer3DDevice.SharedMemoryUri);
                }
                
                // After AddVideoStream, ThirdPartyID holds the effective stream id, and _streamID
                // follows it for later calls.
                AddVideoStream();
                _streamID = AnalyticsServer3DDevice.ThirdPartyID;
                    
                // A negative id creates a new analytics on the stream. Evaluating this condition
                // already runs the getter's lookup by ThirdPartyID, so an existing instance is
                // found first when the server reports one.
                if (AnalyticsID < 0)
                {
                    var addAnalyticsResult = _digitalBarriersRestClientLogger.AddAnalytics(
                        AnalyticsServer3DDevice.ThirdPartyID, _logIdentifier, nameof(InitAnalytics));
                    AnalyticsID = addAnalyticsResult.AnalyticsID;
                }
                else
                {
                    _digitalBarriersRestClientLogger.GetAnalyticsId(AnalyticsID, 
                        AnalyticsServer3DDevice.ThirdPartyID, 
                        _logIdentifier, 
                        nameof(InitAnalytics));
                }

                Log.Info(nameof(InitAnalytics), _logIdentifier, $"ThirdPartyID: {AnalyticsServer3DDevice.ThirdPartyID}, AnalyticsID: {AnalyticsID}");

                // Configuration is pushed only when present, and parameters only when both are
                // present; otherwise the analytics is started as is further down.
                if (!String.IsNullOrEmpty(AnalyticsServer3DDevice.ServerConfiguration))
                {
                    _digitalBarriersRestClientLogger.SetConfiguration(AnalyticsID, 
                        AnalyticsServer3DDevice.ServerConfiguration, 
                        _logIdentifier, nameof(InitAnalytics));

                    if (!String.IsNullOrEmpty(AnalyticsServer3DDevice.ServerParameters))
                    {
                        // The analytics is started and awaited for up to 30 s before the current
                        // parameters are read back for comparison.
                        _digitalBarriersRestClientLogger.StartAnalyticsAndWaitUntilRunning(AnalyticsID, TimeSpan.FromSeconds(30), 
                            _logIdentifier, nameof(InitAnalytics));

                        // When the server already has equal parameters, the set-and-restart cycle
                        // is skipped.
                        if (!AreParametersSameAsOnServer(AnalyticsID, AnalyticsServer3DDevice.ServerParameters))
                        {
                            Log.Info(nameof(InitAnalytics), _logIdentifier, "Need to set parameters and restart analytics");
                            _digitalBarriersRestClientLogger.SetParameters(AnalyticsID, AnalyticsServer3DDevice.ServerParameters,
                                _logIdentifier, nameof(InitAnalytics));
                            // Polls about once a second for up to 30 s and continues even if the
                            // parameters never match.
                            WaitUntilParametersAreSet(AnalyticsID, AnalyticsServer3DDevice.ServerParameters, 
                                TimeSpan.FromSeconds(30));
                            _digitalBarriersRestClientLogger.RestartAnalytics(AnalyticsID, _logIdentifier, nameof(InitAnalytics));
                        }
                        else
                        {
                            Log.Info(nameof(InitAnalytics), _logIdentifier, "Skip set parameters");
                        }
                    }
                }
                else
                {
                    Log.Warn(nameof(InitAnalytics), _logIdentifier, "No valid Cayuga configuration found.");
                }

                // May throw InvalidOperationException, which ends in the catch below and so in
                // connection-lost.
                StartAnalyticsOnStreamIfNotRunning();
                // The OK state is reported before the reader starts, and the reader then waits on
                // its own for configuration and the running state.
                _stateChangeCallback.Invoke(this, Error.OK);

                StartReadingLiveMetaData();

                IsRestClientInitialized = true;
            }
            catch (Exception e)
            {
                Log.Error(nameof(InitAnalytics), _logIdentifier, e.ToString());
                OnRestConnectionLost();

                _stateChangeCallback.Invoke(this, new Error(ErrorCode.ERR_VCA_CONFIG_COMPATIBLITY));
            }
            // Cleared on both success and caught failure, so a later call can run again.
            _restClientInitializing = false;
        }

        /// <summary>
        /// With no stream id yet, registers a new stream (FPS capped at 8000) and stores a returned
        /// id that differs from ThirdPartyID. With an id from the URI, it only copies that id to
        /// ThirdPartyID when they differ. Example: URI-derived "a" and ThirdPartyID "b" turn
        /// ThirdPartyID into "a" and save the entity.
        /// </summary>
        private void AddVideoStream()
        {
            if (string.IsNullOrWhiteSpace(_streamID)) // probably not from Regex
            {
                var fps = Math.Min(AnalyticsServer3DDevice.CameraFPS, 8000);
                var addStreamResult = _digitalBarriersRestClientLogger.AddVideoStream(
                    fps,
                    AnalyticsServer3DDevice.SharedMemoryUri, _logIdentifier, nameof(AddVideoStream));

                // So we have a new streamID
                if (addStreamResult.StreamID != null &&
                    !addStreamResult.StreamID.Equals(AnalyticsServer3DDevice.ThirdPartyID))
                {
                    AnalyticsServer3DDevice.ThirdPartyID = addStreamResult.StreamID;
                    TryToUpdateEntity();
                }
            }
            // fail over - in case, we get the streamId from Regex, but the StreamID is not on
            // the AnalyticsDeviceion3d.

            else if (!_streamID.Equals(AnalyticsServer3DDevice.ThirdPartyID)) // probably from Regex
            {
                AnalyticsServer3DDevice.ThirdPartyID = _streamID;
                TryToUpdateEntity();
            }
        }

        /// <summary>
        /// Save failures are only warned about; the in-memory entity keeps the new values and
        /// initialization goes on.
        /// </summary>
        private void TryToUpdateEntity()
        {
            var installation = InstallationManager.GetInstance().GetInstallation(MyInstallationGuid);
            var result = installation.EntityAgent.SetEntity(AnalyticsServer3DDevice, VmsTimeout.Default);
            if (result != Error.OK)
            {
                Log.Warn(nameof(TryToUpdateEntity), _logIdentifier, $"Can not update entity, continue with starting channel {AnalyticsServer3DDevice.Name}: {result.Number}.");
            }
        }

        /// <summary>
        /// Stops the timer (or creates one without a schedule), so monitoring is armed only once
        /// metadata flows, in ProcessMetaDataMessage. Any previous reader is stopped and joined
        /// before the event is reset for the new one.
        /// </summary>
        protected void StartReadingLiveMetaData()
        {
            if (_metaDataMonitorTimer != null)
            {
                _metaDataMonitorTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }
            else
            {
                _metaDataMonitorTimer = new Timer(MetaDataMonitorTimerCallback);
            }

            if (_metaDataReaderThread != null)
            {
                _stopReadingLiveMetaData.Set();
                _metaDataReaderThread.Join();
            }

            // Cleared so the next first message re-arms the timer and logs the channel state
            // afresh.
            _lastChannelStatus = null;
            _firstMetadataReceived = false;
            _metaDataReaderThread = new Thread(WaitAndReadMetaData)
            {
                Name = "MetaDataReaderThread " + DeviceLog.DeviceName
            };

            _stopReadingLiveMetaData.Reset();
            _metaDataReaderThread.Start();

            Log.Info(nameof(StartReadingLiveMetaData), _logIdentifier,
                $" Start reading metadata for analytics channel {AnalyticsID}");
        }

        /// <summary>
        /// Joins the reader and disposes the timer; the stop event stays set until the next
        /// StartReadingLiveMetaData resets it.
        /// </summary>
        protected void StopReadingLiveMetaData()
        {
            if (_metaDataReaderThread != null)
            {
                Log.Info(nameof(StopReadingLiveMetaData), _logIdentifier, "Stop reading Metadata for Analytics.");
                _stopReadingLiveMetaData.Set();
                _metaDataReaderThread.Join();
            }

            _metaDataMonitorTimer?.Dispose();
            _metaDataMonitorTimer = null;

            Log.Info(nameof(StopReadingLiveMetaData), _logIdentifier, "Stop reading Metadata for Analytics.");
        }

        /// <summary>
        /// Runs on the reader thread. It polls configuration info every 5 s until OK, waits up to
        /// 120 s for RUNNING and then loops over ReadLiveMetaData; the stop event ends each phase.
        /// Any exception ends in connection-lost.
        /// </summary>
        private void WaitAndReadMetaData()
        {
            try
            {
                Log.Info(nameof(WaitAndReadMetaData), _logIdentifier, $"Waiting for configuration on server, analytics id: {AnalyticsID}");

                DigitalBarriersRestResult configInfoResult;

                // get configuration info till configuration is downloaded (connection lost event maybe triggered)
                do
                {
                    configInfoResult =
                        DigitalBarriersRestClient.GetConfigurationInfo(AnalyticsID, out _, out _);
                    if (configInfoResult.IsStatusNullOrNotOk())
                    {
                        // Returns as soon as the stop event is set during the 5 s wait, without
                        // reading metadata.
                        if (_stopReadingLiveMetaData.WaitOne(TimeSpan.FromSeconds(5)))
                        {
                            return;
                        }
                    }
                } while (configInfoResult.IsStatusNullOrNotOk());
                
                // The result is not checked; reading starts after the wait either way.
                WaitUntilAnalyticsIsRunning(AnalyticsID, TimeSpan.FromSeconds(120));

                Log.Info(nameof(WaitAndReadMetaData), _logIdentifier, $"Got configuration, start reading metadata, analytics id: {AnalyticsID}");

                var stopped = false;
                while (!stopped)
                {
                    // While frame writes fail, no read is started; the loop just waits 2 s and
                    // checks again.
                    if (_putFrameErrorCounter == 0)
                    {
                        // A true result from ReadLiveMetaData ends the loop; otherwise it retries
                        // after 2 s unless the stop event is set.
                        stopped = DigitalBarriersRestClient.ReadLiveMetaData(AnalyticsID, ProcessMetaDataMessage,
                            OnRestConnectionLost, _stopReadingLiveMetaData);
                    }
                    if (_stopReadingLiveMetaData.WaitOne(TimeSpan.FromSeconds(2)))
                        break;
                }

                Log.Info(nameof(WaitAndReadMetaData), _logIdentifier, $"Stopped reading metadata, analytics id: {AnalyticsID}");
            }
            catch (Exception e)
            {
                // Clears the init guard as well, so the InitAnalytics scheduled after
                // connection-lost is not blocked.
                _restClientInitializing = false;
                Log.Error(nameof(WaitAndReadMetaData), _logIdentifier, $"Error reading Metadata: {e.Message}");
                OnRestConnectionLost();
            }
        }

        /// <summary>
        /// Checks, then sleeps 2 s, then tests the timeout. With 120 s that gives about 61 status
        /// checks (t = 0, 2, ..., 120) before false is returned at around 122 s.
        /// </summary>
        private bool WaitUntilAnalyticsIsRunning(int analyticsId, TimeSpan timeout)
        {
            var start = DateTime.Now;
            var sleepTime = TimeSpan.FromSeconds(2);
            while (!IsAnalyticsRunning(analyticsId))
            {
                Thread.Sleep(sleepTime);
                if (DateTime.Now - start > timeout)
                {
                    Log.Info(nameof(WaitUntilAnalyticsIsRunning), _logIdentifier, $"Analytics not running after {DateTime.Now - start}");
                    return false;
                }
            }
            Log.Info(nameof(WaitUntilAnalyticsIsRunning), _logIdentifier, $"Analytics running after {DateTime.Now - start}");
            return true;
        }

        /// <summary>
        /// Sleeps before each check and exits on a match or once the time is over. With 30 s there
        /// are about 30 checks, and the result is not returned to the caller.
        /// </summary>
        private void WaitUntilParametersAreSet(int analyticsId, string parameters, TimeSpan timeout)
        {
            var start = DateTime.Now;
            bool exitLoop;
            do
            {
                Thread.Sleep(TimeSpan.FromSeconds(1));
                var timeoutReached = DateTime.Now - start > timeout;
                exitLoop = AreParametersSameAsOnServer(analyticsId, parameters) || timeoutReached;
                if (timeoutReached)
                {
                    Log.Info(nameof(WaitUntilParametersAreSet), _logIdentifier,
                        "Timeout reached in setting parameters, they are not equals to those which were set by analytics channel.");
                }
            } while (!exitLoop);
        }

        private bool AreParametersSameAsOnServer(int analyticsId, string parameters)
        {
            var result = DigitalBarriersRestClient.GetParameters(analyticsId);
            // A non-OK status counts as different, so InitAnalytics then sets parameters and
            // restarts.
            return result.IsStatusOk() && DigitalBarriersRestClient.AreParametersEqual(result.Parameters, parameters);
        }

        private bool IsAnalyticsRunning(int analyticsId)
        {
            var result = DigitalBarriersRestClient.GetAnalyticsStatus(analyticsId);
            // RUNNING is matched case-insensitively, and a null or non-OK result counts as not
            // running.
            return !result.IsStatusNullOrNotOk() && String.Equals("RUNNING", result.State, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Measures metadata age against the last accepted frame rather than the clock. Example:
        /// frame at t = 40 s and metadata at t = 5 s gives 35 s &gt; 30 s, so connection-lost is
        /// raised. If frames stop as well, the gap does not grow.
        /// </summary>
        private void MetaDataMonitorTimerCallback(object state)
        {
            if (_previousPutFrameTime - _previousMetaDataTime > TimeSpan.FromMilliseconds(METADATA_TIMEOUT))
            {
                Log.Warn(nameof(MetaDataMonitorTimerCallback), _logIdentifier,
                    $"Last metadata too old ({_previousMetaDataTime}), raise ConnectionLost");

                OnRestConnectionLost();
            }
        }

        protected void PutFrame(MediaFrame mediaFrame)
        {
            if (!WorkingWithImages)
            {
                return;
            }

            // Frames over the budget would not fit the shared memory, so they are dropped. A log
            // is written when the counter is 0, 500, 1000, and so on.
            if (mediaFrame.Width * mediaFrame.Height * 3 > MAX_SIZE_ALLOC)
            {
                if (_framesTooBigCounter % 500 == 0)
                {
                    Log.Warn(nameof(PutFrame), _logIdentifier, $"Frame exceeded max size. Dropped {_framesTooBigCounter} frame.");
                }

                ++_framesTooBigCounter;
                return;
            }

            // Any frame within the limit ends a run of oversize frames.
            _framesTooBigCounter = 0;
            CheckAndNotifyAspectRatioChanged(mediaFrame);

            // A failed write keeps _previousPutFrameTime unchanged and pauses metadata reads
            // through _putFrameErrorCounter.
            if (_analysis3D.PutFrame(mediaFrame.DataArray, mediaFrame.Width, mediaFrame.Height) != Error.OK)
            {
                if (_putFrameErrorCounter % 500 == 0)
                {
                    Log.Warn(nameof(PutFrame), _logIdentifier, _analysis3D.GetUri() + ": " + _analysis3D.GetLastErrorMessage());
                }

                ++_putFrameErrorCounter;
                return;
            }

            // Only a successful write resets the error run and updates the frame time used by the
            // monitor and the timestamp used for tracking containers.
            _putFrameErrorCounter = 0;
            _previousPutFrameTime = DateTime.Now;
            _frameTimeStamp = mediaFrame.TimeStamp;
        }

        private void CheckAndNotifyAspectRatioChanged(MediaFrame mediaFrame)
        {
            // Example: configured 1920x1080 gives about 1.7778; frames of 1280x720 match, and
            // 1280x1024 (1.25) is announced once until matching frames reset the flag.
            var actualAspectRatio = (float)mediaFrame.Width / mediaFrame.Height;
            DetermineConfiguredResolution(mediaFrame);
            if (!actualAspectRatio.Equals4DigitPrecision(_configuredResolution.AspectRatioAsFloat))
            {
                if (!_aspectRatioFailAnnounced)
                {
                    Log.Error(nameof(CheckAndNotifyAspectRatioChanged), _logIdentifier,
                        $"{_analysis3D.GetUri()} : Aspect ratio changed. At time of configuration: {_configuredResolution.Width} x {_configuredResolution.Height} ({_configuredResolution.AspectRatioAsFloat}), New frames: {mediaFrame.Width} x {mediaFrame.Height} ({actualAspectRatio})");
                    AnnounceAspectRatioFail(mediaFrame.Width, mediaFrame.Height, actualAspectRatio);
                    _aspectRatioFailAnnounced = true;
                }
            }
            else
            {
                _aspectRatioFailAnnounced = false;
            }
        }

        private void DetermineConfiguredResolution(MediaFrame mediaFrame)
        {
            // Prefers the entity's resolution; otherwise the first frame checked here defines the
            // reference ratio.
            if (_configuredResolution == null)
            {
                var configuredResolutionFromEntity = AnalyticsServer3DDevice.CameraResolution;
                _configuredResolution = configuredResolutionFromEntity ??
                                        new CameraResolution(mediaFrame.Width, mediaFrame.Height);
            }
        }

        /// <summary>
        /// Handles one metadata message. It arms the monitor on the first message, drops
        /// timestamp-0 and old messages, tracks channel status, builds tracking targets, fires
        /// alarm start/end triggers, adds alert targets, syncs scenarios and rule polygons, sends
        /// everything and announces a restore if needed.
        /// </summary>
        private void ProcessMetaDataMessage(DigitalBarriersMetaData message)
        {
            if (!_firstMetadataReceived)
            {
                Log.Info(nameof(ProcessMetaDataMessage), _logIdentifier, "Read first metadata message");
                // The timer runs only after real metadata has arrived, so a reader still waiting
                // at startup is not reported as lost.
                _metaDataMonitorTimer.Change(MONITOR_TIMER_DUE_TIME, MONITOR_TIMER_INTERVAL);
                _firstMetadataReceived = true;
                // to be able to set connection lost
                _connectionGainAnnounced = false;
            }

            // Returns before _previousMetaDataTime is updated, so these messages do not count as
            // fresh for the monitor.
            if (message.Timestamp == 0)
            {
                return; // ist dann eine CHANNELSTATUS Message.
            }

            // Show only meta data that are a maximum of one minute old
            if (TimeConversion.NowAsLong - message.Timestamp > 60 * 1000)
            {
                Log.Info(nameof(ProcessMetaDataMessage), _logIdentifier,
                    "Ignoring message, meta data timestamp too old: " +
                    TimeConversion.LongToDateTime(message.Timestamp));
                return;
            }

            _previousMetaDataTime = DateTime.Now;

            // With no previous status the nullable compares unequal, so the first status is always
            // logged.
            if (!message.Status.Equals(_lastChannelStatus))
            {
                Log.Info(nameof(ProcessMetaDataMessage), _logIdentifier,
                    _lastChannelStatus.HasValue
                        ? $"Channel state changed from {_lastChannelStatus} to {message.Status}"
                        : $"Channel state changed to {message.Status}");
                _lastChannelStatus = message.Status;
            }

            // Runs before the alert loop so _activeActors already holds this message's actors when
            // alert targets are looked up.
            var trackingDataContainer = ExtractTrackingData(message);

            // A new announcer per message, given the current rules and the scenario refresh
            // callback.
            var announcer = new TriggerAnnouncer(InstallationManager.GetInstance().GetInstallation(MyInstallationGuid), CheckForScenarioChanges, AnalyticsServer3DDevice.Rules, _logIdentifier);

            // The strategy receives the current alert list and decides which alarms newly started
            // or ended, so triggers fire on transitions.
            _triggerStrategy.SetCurrentAlarms(message.AlertList);
            _triggerStrategy.GetAlarmsToTrigger().ForEach(announcer.TriggerStartAlert);
            _triggerStrategy.GetEndedAlarmsToTrigger().ForEach(announcer.TriggerEndAlert);

            foreach (var alert in message.AlertList)
            {
                var alertActor = message.ActorList.Find(a => a.Id == alert.ActorId);
                // Alert targets are built from the stored actor, whose trajectory spans earlier
                // messages, and only for non-maintained actors.
                if (alertActor != null && !alertActor.IsMaintained)
                {
                    var storedActor = _activeActors.Find(a => a.Id == alertActor.Id);
                    if (storedActor != null)
                    {
                        var target = _trackingDataTargetFactory.CreateFromActor(storedActor);
                        trackingDataContainer.AlertTargets.Add(target);
                    }
                }

                Log.Debug(nameof(ProcessMetaDataMessage), _logIdentifier, "Alert started: " + alert.ScenarioName + ":" + alert.Id);
            }

            CheckMessageForUnknownScenarios(message);
            UpdateRuleDescriptions(message);
            // Polygons are rebuilt before sending, so this message's rules already carry them.
            SendMetadata(trackingDataContainer);

            lock (_connectionAnnouncementLock)
            {
                if (!_connectionGainAnnounced)
                {
                    AnnounceRestCommunicationRestored();
                    _connectionGainAnnounced = true;
                    _connectionLostAnnounced = false;
                }
            }
        }

        /// <summary>
        /// When a zone belongs to no known scenario, scenarios are refreshed once and the scan
        /// stops; an empty zone list changes nothing.
        /// </summary>
        private void CheckMessageForUnknownScenarios(DigitalBarriersMetaData message)
        {
            foreach (var zone in message.AlertZoneList)
            {
                Scenario scenarioInMessage = null;

                foreach (var scenario in _scenarios)
                {
                    if (scenario.Zones.Find(a => a.Name.Equals(zone.Name)) != null)
                    {
                        scenarioInMessage = scenario;
                        break;
                    }
                }

                if (scenarioInMessage == null)
                {
                    CheckForScenarioChanges();
                    return;
                }
            }
        }

        /// <summary>
        /// Rebuilds the area polygons of each scenario's START- rule from the message zones, with
        /// coordinates normalized by the OSD size. A missing rule or zone triggers a scenario
        /// refresh; a missing zone also stops that scenario's remaining zones, so it keeps only the
        /// polygons built before it.
        /// </summary>
        private void UpdateRuleDescriptions(DigitalBarriersMetaData message)
        {
            foreach (var scenario in _scenarios)
            {
                var rule = AnalyticsServer3DDevice.Rules.Find(z => z.RuleName.Equals("START-" + scenario.Name));
                if (rule == null)
                {
                    Log.Warn(nameof(UpdateRuleDescriptions), _logIdentifier, "No rule  found for scenario definition \"" + scenario.Name + "\", skipping scenario.");
                    CheckForScenarioChanges();
                    continue;
                }

                // Cleared first so polygons are rebuilt fresh from every message instead of piling
                // up.
                rule.RuleDescription.PolyLines.Clear();

                foreach (var zone in scenario.Zones)
                {
                    var def = message.AlertZoneList.Find(z => z.Name.Equals(zone.Name));
                    if (def == null)
                    {
                        Log.Warn(nameof(UpdateRuleDescriptions), _logIdentifier, "No zone definition found for zone \"" + zone.Name + "\", skipping scenario \"" + scenario.Name + "\".");
                        CheckForScenarioChanges();
                        break;
                    }

                    rule.RuleDescription.RuleBaseType = VcaRuleBaseType.RULE_AREA;
                    Log.Debug(nameof(UpdateRuleDescriptions), _logIdentifier, "Creating for rule description for " + def.Name);
                    var points = new List<Point>();
                    foreach (var point in def.Points)
                    {
                        // Example: (960, 540) with an OSD size of 1920x1080 becomes (0.5, 0.5).
                        var normalizedPoint = new Point
                        {
                            X = (double) point.X / message.OsdSizeX,
                            Y = (double) point.Y / message.OsdSizeY
                        };

                        Log.Debug(nameof(UpdateRuleDescriptions), _logIdentifier, string.Format("Point added: ({0},{1})", normalizedPoint.X, normalizedPoint.Y));
                        points.Add(normalizedPoint);
                    }

                    rule.RuleDescription.PolyLines.Add(points);
                    Log.Debug(nameof(UpdateRuleDescriptions), _logIdentifier, $"Created polygon for rule {rule.RuleName} with {points.Count} points.");
                }
            }
        }

        /// <summary>
        /// Builds one target per non-maintained actor, reusing the stored actor so its trajectory
        /// grows across messages. The box is normalized by the OSD size, and stored actors no
        /// longer listed are removed afterwards.
        /// </summary>
        private TrackingDataContainer ExtractTrackingData(DigitalBarriersMetaData message)
        {
            Log.Debug(nameof(ExtractTrackingData), _logIdentifier, "Processing " + message.ActorList.Count + " actors...");

            var trackingDataContainer = new TrackingDataContainer(_frameTimeStamp);

            foreach (var actor in message.ActorList)
            {
                if (actor.IsMaintained)
                {
                    Log.Debug(nameof(ExtractTrackingData), _logIdentifier, "Ignoring actor ID=" + actor.Id + ", it is maintained.");
                    continue;
                }

                // For a known id the stored object is kept and only its trajectory is extended;
                // the new actor object is used just for its box.
                var a = _activeActors.Find(z => z.Id == actor.Id);
                if (a == null)
                {
                    _activeActors.Add(actor);
                    a = actor;
                    Log.Debug(nameof(ExtractTrackingData), _logIdentifier, "New active actor ID" + actor.Id);
                }
                else
                {
                    Log.Debug(nameof(ExtractTrackingData), _logIdentifier, "Found active actor for ID: " + a.Id);
                }

                var countBefore = a.Trajectory.Count;
                var graphicalCountBefore = a.GraphicalTrajectory.Count;

                var actorMin = new Point((double)actor.Bbox.Xmin / message.OsdSizeX, (double)actor.Bbox.Ymin / message.OsdSizeY);
                var actorMax = new Point((double)actor.Bbox.Xmax / message.OsdSizeX, (double)actor.Bbox.Ymax / message.OsdSizeY);

                var rectangle = new Rect(actorMin, actorMax);

                a.AddToTrajectory(rectangle);

                Log.Debug(nameof(ExtractTrackingData), _logIdentifier,
                    $"Adding to trajectory of active actor {a.Id}, count before {countBefore} ({graphicalCountBefore}), after {a.Trajectory.Count} ({a.GraphicalTrajectory.Count}).");

                var target = _trackingDataTargetFactory.CreateFromActor(a);
                trackingDataContainer.Targets.Add(target);
            }

            // ToList takes a snapshot so _activeActors can be changed inside the loop.
            foreach (var actor in _activeActors.Except(message.ActorList).ToList())
            {
                _activeActors.Remove(actor);
                Log.Debug(nameof(ExtractTrackingData), _logIdentifier, $"Actor ID {actor.Id} no longer active.");
            }

            Log.Debug(nameof(ExtractTrackingData), _logIdentifier, $"Tracking {_activeActors.Count} active actors.");

            return trackingDataContainer;
        }

        /// <summary>
        /// Adds every rule description of the device to the container, limits it to 128, and sends
        /// it. A failure in the limiting step is only warned about and the data is still sent; any
        /// other exception is logged and the message is dropped.
        /// </summary>
        private void SendMetadata(TrackingDataContainer trackingDataContainer)
        {
            try
            {
                if (trackingDataContainer == null)
                {
                    return;
                }

                foreach (var triggerEntity in AnalyticsServer3DDevice.Rules)
                {
                    trackingDataContainer.Rules.Add(triggerEntity.RuleDescription);
                }

                try
                {
                    trackingDataContainer.LimitSize(128);
                }
                catch (Exception e)
                {
                    Log.Warn(nameof(SendMetadata), _logIdentifier, "Limit Size Of Tracking Data: " + e.Message);
                }

                SendTrackingData(trackingDataContainer);
            }
            catch (Exception e)
            {
                Log.Error(nameof(SendMetadata), _logIdentifier, $"{e.GetType().Name} occurred while sending meta data: {e.Message}");
            }
        }

        /// <summary>
        /// Fetches the scenarios, builds START-/END- rules from them, adds missing rules with new
        /// triggers and removes rules and triggers whose names are no longer expected. It writes
        /// the entity back only when something changed. Runs from the backup worker event, the
        /// trigger announcer and metadata checks, and logs any exception.
        /// </summary>
        private void CheckForScenarioChanges()
        {
            Log.Info(nameof(CheckForScenarioChanges), _logIdentifier, "Checking for channel changes: STARTED");
            try
            {
                _scenarios = DigitalBarriersRestClient.GetScenarios(AnalyticsID);

                List<VideoAnalysisRule> externalRules = new List<VideoAnalysisRule>();

                foreach (var scenario in _scenarios)
                {
                    // Each scenario yields two rules, so three scenarios expect six rule names.
                    externalRules.Add(SafeZoneScenarioToRule(scenario, "START-"));
                    externalRules.Add(SafeZoneScenarioToRule(scenario, "END-"));
                }

                if (AnalyticsServer3DDevice != null)
                {
                    var requiresUpdate = false;

                    foreach (var externalRule in externalRules)
                    {
                        // Matching is by rule name only; a new rule gets fresh unique and trigger
                        // ids and a trigger entity is saved for it, and a failed save is only
                        // logged.
                        if (AnalyticsServer3DDevice.Rules.Find(item => item.RuleName.Equals(externalRule.RuleName)) == null)
                        {
                            var internalRule = new VideoAnalysisRule
                            {
                                UniqueID = EntityAgent.NextId,
                                RuleName = externalRule.RuleName,
                                TriggerID = EntityAgent.NextId
                            };

                            AnalyticsServer3DDevice.Rules.Add(internalRule);
                            externalRule.UniqueID = internalRule.UniqueID;

                            Log.Info(nameof(CheckForScenarioChanges), _logIdentifier,
                                $"Rule with name {internalRule.RuleName} added to channel with name {AnalyticsServer3DDevice.Name} and ID {AnalyticsServer3DDevice.ID}.");

                            var trigger = new TriggerEntity(internalRule.TriggerID, internalRule.RuleName,
                                EntityType.TriggerVAAlert,
                                3004);

                            Error triggerSaveResult = EntityAgent.AddEntityWithoutPhysicalParent(trigger, AnalyticsServer3DDevice.ID, -1);

                            if (triggerSaveResult != Error.OK)
                            {
                                Log.Error(nameof(CheckForScenarioChanges), _logIdentifier,
                                    $"Failed to add trigger for rule with name {trigger.Name} with error: {triggerSaveResult}.");
                            }

                            requiresUpdate = true;
                        }
                    }

                    // Any rule whose name is not an expected START-/END- name is removed and its
                    // trigger deleted; ToList allows removing while iterating.
                    foreach (var internalRule in AnalyticsServer3DDevice.Rules
                        .Where(internalRule => externalRules.Find(item => item.RuleName.Equals(internalRule.RuleName)) == null)
                        .ToList())
                    {
                        AnalyticsServer3DDevice.Rules.Remove(internalRule);
                        Log.Info(nameof(CheckForScenarioChanges), _logIdentifier, $"Removed rule with name {internalRule.RuleName} from channel with name {AnalyticsServer3DDevice.Name} and ID {AnalyticsServer3DDevice.ID}.");
                        requiresUpdate = true;

                        Error triggerDeleteResult = EntityAgent.DeleteEntity(internalRule.TriggerID);

                        if (triggerDeleteResult != Error.OK)
                        {
                            Log.Error(nameof(CheckForScenarioChanges), _logIdentifier, $"Failed to delete trigger with ID {internalRule.TriggerID}.");
                        }
                    }

                    if (requiresUpdate)
                    {
                        // DeviceConfig is reassigned before the write so this instance keeps the
                        // changed rules even if an entity change was already processed.
                        DeviceConfig = AnalyticsServer3DDevice; // maybe EntityChanged already invoked by database event - so forward the changed device
                        Error writeResult = EntityAgent.SetEntity(AnalyticsServer3DDevice);

                        if (writeResult != Error.OK)
                        {
                            Log.Error(nameof(CheckForScenarioChanges), _logIdentifier, $"Failed to write entity with name {AnalyticsServer3DDevice.Name} and ID {AnalyticsServer3DDevice.ID} back to server. Error: {writeResult}.");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(nameof(CheckForScenarioChanges), _logIdentifier, $"{e.GetType().Name}: {e.Message}");
            }

            Log.Info(nameof(CheckForScenarioChanges), _logIdentifier, "Checking for channel changes: DONE");
        }

        /// <summary>
        /// Builds a rule named prefix + scenario name. Zone-crossing, loitering, intrusion and
        /// conditional scenarios become area rules, tripwire becomes a line rule, and any other
        /// type is undefined.
        /// </summary>
        private VideoAnalysisRule SafeZoneScenarioToRule(Scenario scenario, string prefix)
        {
            var rule = new VideoAnalysisRule
            {
                UniqueID = EntityAgent.NextId,
                RuleName = prefix + scenario.Name,
                TriggerID = EntityAgent.NextId
            };

            switch (scenario.Type)
            {
                case "zone-crossing":
                case "loitering":
                case "intrusion":
                case "conditional":
                    rule.RuleDescription.RuleBaseType = VcaRuleBaseType.RULE_AREA;
                    break;
                case "tripwire":
                    rule.RuleDescription.RuleBaseType = VcaRuleBaseType.RULE_LINE;
                    break;
                default:
                    rule.RuleDescription.RuleBaseType = VcaRuleBaseType.RULE_UNDEF;
                    break;
            }

            return rule;
        }

        /// <summary>
        /// Sends the loss event with the device name in the body; any exception is logged and not
        /// rethrown, so the caller's flag update still happens.
        /// </summary>
        protected virtual void AnnounceRestCommunicationLost()
        {
            try
            {
                ErrorHelper.SendErrorMessage(Id, string.Format("[{0}] {1}", Id,
                    string.Format(Resource1.VcaThirdPartyCommunicationLostMessageBody, DeviceConfig.Name)),
                    Resource1.VcaUnknownViewMessageSubject, EventType.VCA_COMMUNICATION_LOST,
                    ErrorCode.MSG_ACSPLUGIN_EVENT_GENERATED, MyInstallationGuid);
            }
            catch (Exception e)
            {
                Log.Error("AnnounceRestCommunicationLost", _logIdentifier, e.GetType().Name + " occurred: " + e.Message);
            }
        }

        /// <summary>
        /// Counterpart of the loss message; exceptions are logged only.
        /// </summary>
        protected virtual void AnnounceRestCommunicationRestored()
        {
            try
            {
                ErrorHelper.SendErrorMessage(Id, string.Format("[{0}] {1}", Id,
                    string.Format(Resource1.VcaThirdPartyCommunicationRestoredMessageBody, DeviceConfig.Name)),
                    Resource1.VcaViewRestoredMessageSubject, EventType.VCA_COMMUNICATION_RESTORED,
                    ErrorCode.MSG_ACSPLUGIN_EVENT_GENERATED, MyInstallationGuid);
            }
            catch (Exception e)
            {
                Log.Error(nameof(AnnounceRestCommunicationRestored), _logIdentifier, e.GetType().Name + " occurred: " + e.Message);
            }
        }

        /// <summary>
        /// Body carries the configured size and ratio next to the new frame size and ratio;
        /// exceptions are logged only.
        /// </summary>
        protected virtual void AnnounceAspectRatioFail(int width, int height, float currentFrameAspectRatio)
        {
            try
            {
                ErrorHelper.SendErrorMessage(Id,
                    string.Format("[{0}] {1}", Id,
                        string.Format(Resource1.VcaAspectRatioMessageBody, DeviceConfig.Name,
                            _configuredResolution.Width, _configuredResolution.Height,
                            _configuredResolution.AspectRatioAsFloat, width, height, currentFrameAspectRatio)),
                    Resource1.VcaBadSignalMessageSubject, EventType.VCA_COMMUNICATION_LOST,
                    ErrorCode.MSG_ACSPLUGIN_EVENT_GENERATED, MyInstallationGuid);
            }
            catch (Exception e)
            {
                Log.Error(nameof(AnnounceAspectRatioFail), _logIdentifier, e.GetType().Name + " occurred: " + e.Message);
            }
        }

        /// <summary>
        /// Avoids a second start when the analytics is already RUNNING, for example after the
        /// parameter-restart path.
        /// </summary>
        private void StartAnalyticsOnStreamIfNotRunning()
        {
            if (!IsAnalyticsRunning(AnalyticsID))
            {
                StartAnalyticsOnStream();
            }
        }

        /// <summary>
        /// On failure it sets FirstFrameEver and throws, so InitAnalytics ends in connection-lost
        /// and a later frame restarts the sequence.
        /// </summary>
        private void StartAnalyticsOnStream()
        {
            var result = DigitalBarriersRestClient.StartAnalytics(AnalyticsID);
            if (result.IsStatusNullOrNotOk())
            {
                Log.Error(nameof(StartAnalyticsOnStream), _logIdentifier,
                    "Can not start SafeZone on stream " + AnalyticsServer3DDevice.ThirdPartyID + ": " + result.Error);
                FirstFrameEver = true;
                throw new InvalidOperationException("Can not start SafeZone on stream " + AnalyticsServer3DDevice.ThirdPartyID);
            }
        }
        
        internal override string GetDeviceInformation()
        {
            // Reading AnalyticsID here can query the server while the id is still unknown.
            return $"{base.GetDeviceInformation()}, analyticsId={AnalyticsID}";
        }
    }
}
