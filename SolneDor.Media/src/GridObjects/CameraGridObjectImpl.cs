using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Media.Imaging;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.Base.Helpers;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.Camera;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.BusinessLogic.JwtToken;
using SolneDor.BusinessLogic.PTZ;
using SolneDor.DataAccess.Cameras;
using SolneDor.Media.DirectShowRenderer;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Lanratra.Media.Contract.Interfaces;

namespace SolneDor.Media.GridObjects
{
    /// <summary>
    /// Represents a video source in the client
    /// </summary>
    public partial class CameraGridObjectImpl : GridObjectImpl, ICameraGridObject, IAudioOnlyGridObject, IAudioGridObject, IGridObject, IDisposable, IMetadataSwitch
    {
        /// <summary>
        /// Starts at -1 and is replaced by the transaction ID returned from each stream command, so
        /// IsTransactionIDNotMatching can drop frames that belong to an earlier command. While it
        /// is still negative, dropped-frame messages are logged at debug level instead of info.
        /// </summary>
        public int CurrentTransactionID { get; private set; } = -1;

        /// <summary>
        /// Audio defaults (full volume, muted); Init overwrites all three through
        /// SetLocalAudioSettings with the render facade's stored settings.
        /// </summary>
        private int _volumeProperty = 100;
        private bool _muteProperty = true;

        /// <summary>
        /// Serialises DewarpingPositionChanged so two PTZ state updates never drive the render
        /// facade's relative movement at the same time.
        /// </summary>
        private readonly object _dewarpingLock = new object();
        /// <summary>
        /// Held by Play(long) so the ContinueFrame reset, the offset time, the buffered start and
        /// the transaction ID are updated as one step when several callers start archive playback
        /// together.
        /// </summary>
        private readonly object _playLock = new object();
        private readonly ImageRotationHelper _imageRotationHelper = new ImageRotationHelper();
        private readonly ErrorToImageOverlay _errorToImageOverlay = new ErrorToImageOverlay();
        /// <summary>
        /// Created in the constructor and fed back into OnNewMediaFrameFromCamera; while it runs,
        /// Play returns early and Goto only stores the target timestamp for it.
        /// </summary>
        private readonly PrivacyWarmupHandler _privacyWarmupHandler;

        /// <summary>
        /// Frequency in [ms] while streaming with live video to the client
        /// </summary>
        public const int NM_STREAMING_FREQUENCY = 100;

        /// <summary>
        /// Null before Init and after DisposeMediaAgent; it is replaced only under
        /// _mediaAgentCreateLock, which is why nearly every member checks it for null before use.
        /// </summary>
        protected IMediaAgent MediaAgentProperty; 
        private bool _suppressPrivacyMaskProperty;
        private bool _trackingDataReceivedProperty;
        private bool _hardSynchronizationProperty;
        private bool _isAudioOnlyProperty;
        private StreamMode _cameraStreamTypeProperty;
        private readonly IInstallationRepository _installationRepository;
        private DeviceDefinition _deviceDefinition;
        /// <summary>
        /// MinValue makes the first archive frame eligible for logging; with the two-second
        /// deadtime below, ShouldLogArchiveOperation allows at most one archive operation event per
        /// two seconds.
        /// </summary>
        private DateTime _lastArchiveOperationLogged = DateTime.MinValue;
        private readonly TimeSpan _archiveOperationLoggingDeadtime = TimeSpan.FromSeconds(2);
        /// <summary>
        /// Set by RegisterForFrames; while it is non-null, NeedsToBeDecoded may hand frames to it
        /// without rendering them.
        /// </summary>
        private Action<MediaFrame> _newUndecodedFramesCallback;
        /// <summary>
        /// Set by RequestArchiveFrame for original-format requests; it is called with the first
        /// frame that matches CurrentTransactionID and then cleared, so it fires at most once per
        /// request.
        /// </summary>
        private Action<MediaFrame> _newUndecodedOnetimeFrameCallback;
        private RenderWindowViewModel _renderWindowViewModel;
        private readonly object _mediaAgentCreateLock = new object();
        /// <summary>
        /// Start tick of the current FPS window; paired with _fpsCalcFrameCount, which
        /// OnNewMediaFrameFromCamera increments for each good video frame and OnFPSCalcTimerElapsed
        /// consumes.
        /// </summary>
        private int _fpsCalcStartTime;
        protected CameraUserState CameraUserStateProperty;
        private int _fpsCalcFrameCount;
        /// <summary>
        /// Created stopped in the constructor; Play(long) and PlayAlarmLoop start it so
        /// OnNmStreamingTimerTick can copy the agent's running time into VirtualStreamingTime.
        /// </summary>
        private System.Timers.Timer _nmStreamingTimer;
        private System.Timers.Timer _fpsCalculationTimer;
        /// <summary>
        /// Only created by Init(long, DetailedAlarmviewType) for the retry mode, so it is null for
        /// every other camera object.
        /// </summary>
        private System.Timers.Timer _retryTimer;
        /// <summary>
        /// False means the next video frame is marked as the start of a new sequence (Continue =
        /// false); OnNewMediaFrameFromCamera then sets it back to true. Goto, Play(long), the alarm
        /// loop and the archive requests reset it when the position jumps.
        /// </summary>
        protected bool ContinueFrame;
        private bool _audioPermanentOnProperty;
        private readonly PrivacyMaskCheck _privacyMaskCheck;
        /// <summary>
        /// Holds the time including Offset; StreamTime removes the offset again for callers.
        /// </summary>
        private long _virtualStreamingTime;
        /// <summary>
        /// Guards TrackingDataReceivedTheFirstTime so it is raised once per camera object, not once
        /// per tracking frame.
        /// </summary>
        private bool _trackingDataReceivedTheFirstTimeAlreadyFired;
        private ImageRotation _manualRotateImage;
        private DispatcherTimer _debugGenerateLastFrameTimestampLog;
        private readonly WindowDimensions _windowDimensions;
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(CameraGridObjectImpl));

        public override bool IsAudioOnly
        {
            // True when the device definition places the source in the AudioOnly group, or when
            // the flag was set manually; the group wins, so the setter below ignores writes for
            // such devices.
            get { return DeviceDefinition != null && DeviceDefinition.IsMemberOfDeviceGroup(DeviceGroups.AudioOnly) || _isAudioOnlyProperty; }
            set
            {
                // this value must not be changed if AudioOnly Grid Objects are connected.
                if (DeviceDefinition == null || !DeviceDefinition.IsMemberOfDeviceGroup(DeviceGroups.AudioOnly))
                {
                    this._isAudioOnlyProperty = value;
                }
            }
        }

        /// <summary>
        /// The value is cached in the field as well, because CreateMediaAgent copies it into each
        /// newly created agent; when no agent exists the getter answers from the cache.
        /// </summary>
        public bool HardSynchronization
        {
            get
            {
                if (MediaAgentProperty == null)
                {
                    Log.Info("HardSynchronization", "CamAgent == null");
                    return _hardSynchronizationProperty;
                }
                return MediaAgentProperty.HardSynchronization;
            }
            set
            {
                this._hardSynchronizationProperty = value;
                if (MediaAgentProperty == null)
                {
                    Log.Info("HardSynchronization", "CamAgent == null");
                    return;
                }
                MediaAgentProperty.HardSynchronization = value;
            }
        }

        /// <summary>
        /// Null-safe: a missing video source entity counts as not offline.
        /// </summary>
        public bool IsOfflineViewerObject => VideoSourceEntity?.IsOfflineCamera == true;

        public virtual bool IsHidden { get; set; }

        public VideoSourceEntity VideoSourceEntity => this.EntityProperty as VideoSourceEntity;

        public Action<bool> IsAudioPlaying { get; set; }

        public event EventHandler<RecordingState> RecordingStateChanged;

        public RecordingState CurrentRecordingState { get; private set; }

        public event EventHandler<bool> DeviceDisabledChanged;

        public float RenderFPS { get; private set; }

        public long InitializationTimeStamp { get; set; }

        public Action ShowVideoWindow { get; set; }

        public TransCodingGatewayChannelSolneDorEntity TranscodingChannel => this.TranscodingStream?.TransCodingGatewayChannelData;

        public TranscodingStream TranscodingStream { get; set; }

        public bool WithAudio { get; private set; }

        public IRenderFacade RenderFacade { get; protected set; }

        public Action<ImageOverlay, Uri, Error> ShowOverlay { get; set; }
        public event Action<long> TargetTimeChanged;
        public event Action<long> FrameTimeChanged;

        public Action<StreamMode> StreamModeChanged { get; set; }

        public Action<MediaFrame> PreSetInfo { get; set; }
        public event Action<MediaFrame> AbsolutePtzReceived;

        public Action<MediaFrame> StatisticInfo { get; set; }

        public Action<StatusControlLock> StatusControlLock { get; set; }

        public Action<StatusControlPriority> StatusControlPriority { get; set; }

        public Action<StatusControlPtzUser> StatusControlPtzUser { get; set; }

        public bool IsConfigMode { get; set; }

        public IUserInformationProvider UserInformationProvider { get; }

        /// <summary>
        /// Clearing FrameTime and asking the agent to wait for a full frame makes the next shown
        /// image a complete one rather than a delta on top of a stale picture.
        /// </summary>
        public void ResetCurrentFrame()
        {
            FrameTime = 0;
            if (MediaAgent != null)
            {
                MediaAgent.WaitForNextFullFrame = true;
            }
        }

        public bool PrivacyWarmupRunning => _privacyWarmupHandler.IsCurrentlyRunning;

        public Action Initialized { get; set; }
        public Action InitializeFinished { get; set; }

        public string Codec { get; private set; }

        public string AudioCodec { get; private set; }
        public int ImageWidth { get; protected set; }
        public int ImageHeight { get; protected set; }
        /// <summary>
        /// If true, the displayed time will only be updated for the selected CameraGridObject.
        /// The "time slider" of non-selected CameraGridObjects will track the selected one without being selected by the user individually.
        /// Usually this has no impact to the displayed time (due to CameraGridObject.IsSelected), but is useful for PresenterView.
        /// </summary>
        public bool UpdateRangesTimerOnSelectedOnly { get; set; }

        /// <summary>
        /// Every assignment reinitialises the whole object through Init, even when the value is
        /// unchanged; LiveStreaming also starts playback. StreamModeChanged is raised after Init
        /// whatever error Init returned.
        /// </summary>
        public StreamMode StreamMode
        {
            get => _cameraStreamTypeProperty;
            set
            {
                this._cameraStreamTypeProperty = value;

                Init();

                if (value == StreamMode.LiveStreaming)
                {
                    Play();
                }

                this.StreamModeChanged?.Invoke(value);
            }
        }

        /// <summary>
        /// Guid.Empty when no media agent exists yet.
        /// </summary>
        public Guid InstallationID => this.MediaAgentProperty?.Ent.InstallationID ?? Guid.Empty;

        /// <summary>
        /// The base value is set first so the PTZ logic below already reads the new selection. In
        /// live or archive mode a missing agent returns at once, which also skips the PTZ
        /// registration and the render facade update. PTZ rules: deselecting deregisters; selecting
        /// in archive registers only dewarping sources (the virtual PTZ) and deregisters the rest;
        /// selecting otherwise registers. All of this is skipped with IgnoreUserRights or in config
        /// mode, and exceptions are logged, not thrown.
        /// </summary>
        public override bool IsSelected
        {
            get { return base.IsSelected; }
            set
            {
                try
                {
                    bool wasSelected = this.IsSelected;

                    base.IsSelected = value;

                    if (this.StreamMode == StreamMode.LiveStreaming || this.StreamMode == StreamMode.Archive)
                    {
                        if (this.MediaAgentProperty == null) return;
                        this.MediaAgentProperty.SetSelectedMode(value);
                    }

                    if (!this.IgnoreUserRights && !this.IsConfigMode)
                    {
                        if (wasSelected && !value)
                        {
                            PTZManagerFactory.GetInstance().DeregisterActiveCamera();
                        }
                        else if (value && this.StreamMode == StreamMode.Archive)
                        {
                            if (this.VideoSourceEntity.Dewarping.Enabled)
                            {
                                PTZManagerFactory.GetInstance().RegisterActiveCamera(this.MediaAgentProperty);
                            }
                            else
                            {
                                PTZManagerFactory.GetInstance().DeregisterActiveCamera();
                            }
                        }
                        else if (!wasSelected & value)
                        {
                            PTZManagerFactory.GetInstance().RegisterActiveCamera(this.MediaAgentProperty);
                        }
                    }

                    if (this.RenderFacade != null)
                    {
                        this.RenderFacade.Selected = value;
                    }
                }
                catch (Exception ex)
                {
                    Log.Info("IsSelected", "Exception: " + ex);
                }

            }
        }

        /// <summary>
        /// The value is stored even without a render facade; Init later copies the facade's stored
        /// settings back through SetLocalAudioSettings.
        /// </summary>
        public bool Mute
        {
            get { return _muteProperty; }
            set
            {
                _muteProperty = value;
                IRenderFacade renderFacade = this.RenderFacade;
                if (renderFacade?.MyAudioSettings != null)
                {
                    renderFacade.MyAudioSettings.Mute = value;
                }
            }
        }

        /// <summary>
        /// After updating the facade's settings, the volume is recalculated from the current
        /// selection state through the RenderFacadeImpl type.
        /// </summary>
        public bool AudioPermanentOn
        {
            get { return _audioPermanentOnProperty; }
            set
            {
                _audioPermanentOnProperty = value;
                if (this.RenderFacade != null)
                {
                    if (this.RenderFacade.MyAudioSettings != null)
                    {
                        this.RenderFacade.MyAudioSettings.PermanentOn = value;
                    }
                    ((RenderFacadeImpl)RenderFacade).CalculateAndSetVolume(this.RenderFacade.Selected);
                }
                else
                {
                    Log.Info("AudioPermanentOn", "The instance of this.RenderFacade is NULL");
                }
            }
        }

        /// <summary>
        /// The value is stored first and then pushed to the facade's audio settings when a facade
        /// exists.
        /// </summary>
        public int Volume
        {
            get { return _volumeProperty; }
            set
            {
                _volumeProperty = value;
                IRenderFacade renderFacade = this.RenderFacade;
                if (renderFacade != null)
                    renderFacade.MyAudioSettings.Volume = value;
            }
        }

        /// <summary>
        /// Maps an overlay kind to a pack URI inside the image resource assembly; any overlay not
        /// listed falls back to Error_Unknown.png. Because the base already ends with a slash,
        /// Path.Combine only appends the file name. OnError turns the result into a Uri.
        /// </summary>
        public static string GetOverlayImageFilename(ImageOverlay myOverlay)
        {
            switch (myOverlay)
            {
                case ImageOverlay.AccessDenied:
                    return Path.Combine("pack://application:,,,/SolneDor.ImageResources;Component/Images/", "Error_Access_Denied.png");
                case ImageOverlay.NoImage:
                    return Path.Combine("pack://application:,,,/SolneDor.ImageResources;Component/Images/", "Error_No_Image.png");
                case ImageOverlay.NoAudio:
                    return Path.Combine("pack://application:,,,/SolneDor.ImageResources;Component/Images/", "Error_Audio.png");
                case ImageOverlay.ClientError:
                    return Path.Combine("pack://application:,,,/SolneDor.ImageResources;Component/Images/", "Error_Client.png");
                case ImageOverlay.ServerError:
                    return Path.Combine("pack://application:,,,/SolneDor.ImageResources;Component/Images/", "Error_Server.png");
                case ImageOverlay.VideoError:
                    return Path.Combine("pack://application:,,,/SolneDor.ImageResources;Component/Images/", "Error_Video.png");
                case ImageOverlay.NetworkError:
                    return Path.Combine("pack://application:,,,/SolneDor.ImageResources;Component/Images/", "Error_Network.png");
                case ImageOverlay.AudioOnly:
                    return Path.Combine("pack://application:,,,/SolneDor.ImageResources;Component/Images/", "Audio_Only.png");
            }
            return Path.Combine("pack://application:,,,/SolneDor.ImageResources;Component/Images/", "Error_Unknown.png");
        }

        /// <summary>
        /// Does nothing until a media agent exists.
        /// </summary>
        public void RecordOnMotion()
        {
            MediaAgentProperty?.TriggerRecordOnMotion();
        }

        public void RecordOnMotionEnd()
        {
            MediaAgentProperty?.TriggerRecordOnMotionEnd();
        }

        /// <summary>
        /// Writes the backing fields directly rather than the setters, so nothing is pushed back to
        /// the render facade; OnAudioSettingsChanged then passes PermanentOn on to the agent. A
        /// null argument leaves the current settings untouched.
        /// </summary>
        public void SetLocalAudioSettings(AudioSettings audioSettings)
        {
            if (audioSettings != null)
            {
                this._audioPermanentOnProperty = audioSettings.PermanentOn;
                this._volumeProperty = audioSettings.Volume;
                this._muteProperty = audioSettings.Mute;

                this.OnAudioSettingsChanged();
            }
        }

        /// <summary>
        /// Null when no render facade has been created yet.
        /// </summary>
        public override BitmapSource GetCurrentImage()
        {
            return this.RenderFacade?.GetCurrentImage();
        }

        /// <summary>
        /// -1 when there is no media agent, as opposed to the entity's own ID.
        /// </summary>
        public long EntityID
        {
            get { return MediaAgentProperty?.Ent.ID ?? -1; }
        }

        public DateTime LastFrameRealtime { get; private set; }

        /// <summary>
        /// Checked in order: no agent gives Off; a virtual video source gives StreamTrigger even
        /// without audio; otherwise WithAudio, decided by GetAudioUsage during Init, picks On or
        /// Off.
        /// </summary>
        public AudioMode AudioMode
        {
            get
            {
                if (MediaAgentProperty == null)
                {
                    return AudioMode.Off;
                }

                if (GetEntityAgent().IsEqualOrSubtypeOf(EntityType.VirtualVideoSource, MediaAgentProperty.Ent.Type))
                {
                    return AudioMode.StreamTrigger;
                }

                if (!WithAudio)
                {
                    return AudioMode.Off;
                }

                return AudioMode.On;
            }
        }

        /// <summary>
        /// Sets the Playback speed for the current camera.
        /// negative value means playback with inverted direction.
        /// Only for Archive Streaming.
        /// </summary>
        public float Speed
        {
            // 0 when no agent exists.
            get
            {
                return MediaAgentProperty?.PlaybackSpeed ?? 0;
            }
            // Only in archive mode, and only for devices in the ReversePlayback group, is the
            // value clamped to [-1, 1]; for example 4 becomes 1 and -8 becomes -1. Audio plays
            // only at exactly speed 1. A failed request returns before the buffers are cleared,
            // and a zero transaction ID in the result leaves CurrentTransactionID unchanged. Pause
            // sets Speed to 0 through this setter.
            set
            {
                if (this.StreamMode == StreamMode.Archive && _deviceDefinition != null)
                {
                    if (_deviceDefinition.IsMemberOfDeviceGroup(DeviceGroups.ReversePlayback))
                    {
                        if (value > 1) { value = 1; }
                        if (value < -1) { value = -1; }
                    }
                }

                this.RenderFacade?.ToggleAudio(value == 1);

                if (MediaAgentProperty == null)
                {
                    Log.Warn("Speed", "CamAgent is NULL");
                }
                else
                {
                    MediaRequestResult result = MediaAgentProperty.SetPlaybackSpeed(value);
                    if (result.Error != Error.OK)
                    {
                        Log.Warn("Speed", "SetPlaybackSpeed failed: " + result.Error);
                        return;
                    }

                    if (result.TransactionID != 0)
                        CurrentTransactionID = result.TransactionID;
                }

                if (this.RenderFacade != null)
                {
                    RenderFacade.ClearBuffers();
                }
            }

        }

        /// <summary>
        /// Suppress privacy mask of the esisting camgridobject.
        /// Changing privacy mask parameters needs restart of Mediafacades.
        /// </summary>
        public bool SuppressPrivacyMask
        {
            get
            {
                return this._suppressPrivacyMaskProperty;
            }
            // True swaps in an empty VsPrivacyMask, false restores the newest mask from the
            // entity. A paused archive image (speed 0, FrameTime above 1) is requested again so
            // the change shows without the user pressing play.
            set
            {
                if (this.RenderFacade != null)
                {
                    // mask_suppress
                    this.RenderFacade.PrivacyMask = value ? new VsPrivacyMask() : VideoSourceEntity.GetNewestPrivacyMask();
                }
                if (value != this._suppressPrivacyMaskProperty)
                {
                    this._suppressPrivacyMaskProperty = value;
                    if (this.StreamMode == StreamMode.Archive && this.FrameTime > 1 && this.Speed == 0)
                    {
                        this.Goto(GotoMode.Exactly, FrameTime + 1); // executes a playback command (forward or backward) and activates new privacy mask settings
                    }
                }
                return;
            }
        }

        /// <summary>
        /// Goto and Play(long) pass their time through here; with Offset 500, a request for 1000 is
        /// sent as 1500.
        /// </summary>
        public virtual long AddOffsetToTime(long time)
        {
            return time + Offset;
        }

        /// <summary>
        /// Reverses AddOffsetToTime: a stream time of 1500 with Offset 500 is reported as 1000.
        /// </summary>
        public virtual long RemoveOffsetFromTime(long time)
        {
            return time - Offset;
        }

        public long Offset { get; set; }

        /// <summary>
        /// Each assignment raises TargetTimeChanged, even when the value is unchanged, so listeners
        /// follow every seek and timer tick.
        /// </summary>
        private long VirtualStreamingTime
        {
            get
            {
                return _virtualStreamingTime;
            }
            set
            {
                _virtualStreamingTime = value;
                TargetTimeChanged?.Invoke(value);
            }
        }

        /// <summary>
        /// Zero stays zero so an unset position is not reported as a negative time; with Offset
        /// 500, a virtual time of 0 gives 0 rather than -500.
        /// </summary>
        public virtual long StreamTime
        {
            get
            {
                return VirtualStreamingTime == 0 ? 0 : RemoveOffsetFromTime(VirtualStreamingTime);
            }
        }

        /// <summary>
        /// Updated by the render facade through OnFrameTimeChanged and reset to 0 by Init,
        /// ResetCurrentFrame and Goto with GotoMode.Current.
        /// </summary>
        public long FrameTime { get; private set; }

        public bool HasPrivacyRight { get; set; }

        /// <summary>Set for service and export uses that run without the current user's rights checks.</summary>
        public bool IgnoreUserRights { get; set; }

        /// <summary>
        /// These four overlay switches are only forwarded to the render facade and read false
        /// without one; ShowAnyTrackingData combines them, and any true value forces frames to be
        /// decoded.
        /// </summary>
        public bool ShowTrackingData
        {
            get
            {
                return RenderFacade != null && RenderFacade.ShowTrackingData;
            }
            set
            {
                if (RenderFacade != null)
                {
                    RenderFacade.ShowTrackingData = value;
                }
            }
        }

        public bool ShowRules
        {
            get
            {
                return RenderFacade != null && RenderFacade.ShowRules;
            }
            set
            {
                if (RenderFacade != null)
                {
                    RenderFacade.ShowRules = value;
                }
            }
        }

        public bool ShowClassification
        {
            get
            {
                return RenderFacade != null && RenderFacade.ShowClassification;
            }
            set
            {
                if (RenderFacade != null)
                {
                    RenderFacade.ShowClassification = value;
                }
            }
        }

        public bool ShowPath
        {
            get
            {
                return RenderFacade != null && RenderFacade.ShowPath;
            }
            set
            {
                if (RenderFacade != null)
                {
                    RenderFacade.ShowPath = value;
                }
            }
        }

        /// <summary>
        /// False when the entity is not a video source.
        /// </summary>
        public bool PTZEnabled
        {
            get { return VideoSourceEntity != null && VideoSourceEntity.PTZControlAvailable; }
        }

        /// <summary>
        /// Dewarping stands in for PTZ here; IsSelected and the auth and entity handlers register
        /// such sources with the PTZ manager in archive as well.
        /// </summary>
        public bool VirtualPTZ
        {
            get
            {
                return VideoSourceEntity != null && VideoSourceEntity.Dewarping.Enabled;
            }
        }

        /// <summary>
        /// A change stops the render facade and, in archive mode with a known position, seeks to
        /// the same time so the next frame is drawn with the new rotation. SetImageRotation maps
        /// only ROTATE0 and ROTATE180 onto ManualRotate180.
        /// </summary>
        public ImageRotation RotateImage
        {
            get { return _manualRotateImage; }
            set
            {
                if (value != _manualRotateImage)
                {
                    _manualRotateImage = value;
                    RenderFacade.Stop();
                    if (IsArchiveMode && StreamTime > 0)
                    {
                        Goto(GotoMode.Exactly, StreamTime);
                    }
                }
            }
        }
        public Action EntityChanged { get; set; }

        /// <summary>
        /// The three CamSettings values are passed to the agent unchanged; nothing happens without
        /// an agent.
        /// </summary>
        public void SetFramerate(CamSettings<int> alternativeJpegfps, CamSettings<StreamingMode> alternativeStreamingMode)
        {
            MediaAgentProperty?.SetCamFpsforService(alternativeJpegfps, alternativeStreamingMode);
        }

        /// <summary>
        /// -1 when no agent exists.
        /// </summary>
        public int GetFramerate()
        {
            return MediaAgentProperty?.GetCamFpsforService() ?? -1;
        }

        public IMediaAgent MediaAgent
        {
            get { return MediaAgentProperty; }
        }

        /// <summary>
        /// The sequence is materialised once because it is read twice, by the base class and by
        /// Any. Only a match on both the installation and this entity's ID switches the agent into
        /// alarm mode; exceptions are logged and swallowed.
        /// </summary>
        public override void SetAlarm(Guid installationID, IEnumerable<long> alarmCameraIDs)
        {
            try
            {
                var camsInAlarm = alarmCameraIDs.ToList();
                base.SetAlarm(installationID, camsInAlarm);
                if (this.EntityProperty.InstallationID.Equals(installationID)
                    && camsInAlarm.Any(id => id == this.EntityProperty.ID))
                {
                    MediaAgent?.SetAlarmMode(true);
                }
            }
            catch (Exception ex)
            {
                Log.Info("SetAlarm", "Exception: " + ex);
            }
        }


        #region AlarmRecording

        /// <summary>
        /// Leaves alarm mode on the agent after the base class has ended the alarm.
        /// </summary>
        public override void EndAlarm()
        {
            base.EndAlarm();
            MediaAgent?.SetAlarmMode(false);
        }

        /// <summary>
        /// The comment event is sent only when the recording event succeeded; a failed trigger
        /// yields null info and SetAlarmRecordingComment then does nothing.
        /// </summary>
        public void StartAlarmRecording(string commentName, string commentText)
        {
            AlarmRecordingEventInfo info = this.StartAlarmRecording();
            this.SetAlarmRecordingComment(ref info, commentName, commentText);
        }

        public void StopAlarmRecording(string commentName, string commentText)
        {
            AlarmRecordingEventInfo info = this.StopAlarmRecording();
            this.SetAlarmRecordingComment(ref info, commentName, commentText);
        }

        /// <summary>
        /// Returns null when the action could not be found or triggered.
        /// </summary>
        public AlarmRecordingEventInfo StartAlarmRecording()
        {
            return this.ManageAlarmRecording(EntityType.ActionStartManualAlarmRecording);
        }

        public AlarmRecordingEventInfo StopAlarmRecording()
        {
            return this.ManageAlarmRecording(EntityType.ActionStopManualAlarmRecording);
        }

        /// <summary>
        /// Any type other than the start action is treated as stop. The camera tree is fetched one
        /// level deep, filtered to the action type, and its first matching child is triggered with
        /// the user's token. On success the event info is built and the recording event announced;
        /// every failure is logged and returns null.
        /// </summary>
        private AlarmRecordingEventInfo ManageAlarmRecording(EntityType recordingType)
        {
            EntityType actionType = recordingType == EntityType.ActionStartManualAlarmRecording
                ? EntityType.ActionStartManualAlarmRecording
                : EntityType.ActionStopManualAlarmRecording;
            (Error error, HeavyweightEntity camEnt) = GetEntityAgent().GetHeavyweightEntitiesAsTree(
                Entity.ID, new List<int>() { (int)actionType }, 1);
            if (error != Error.OK)
            {
                Log.Warn("ManageAlarmRecording", LogIdentifier, $@"Unable to get the Entity of the type {recordingType}");
                return null;
            }

            HeavyweightEntity actionChildEnt = camEnt.Children.FirstOrDefault(child => child.Type == actionType);
            if (actionChildEnt == null)
            {
                Log.Warn("ManageAlarmRecording", LogIdentifier, $@"Camera has no child with type {recordingType}.");
                return null;
            }

            error = GetEntityAgent().TriggerAction(actionChildEnt.ID, UserInformationProvider.Token);
            if (error == Error.OK)
            {
                AlarmRecordingEventInfo info = this.CreateNewAlarmRecordingEventInfoForAction(actionChildEnt);
                this.RaiseAlarmRecordingEvent(ref info);
                return info;
            }

            Log.Warn("ManageAlarmRecording", LogIdentifier, $@"Trigger Action {recordingType} failed. {error}");
            return null;
        }

        /// <summary>
        /// Fills in the comment only when an info object exists, then hands it to the public
        /// overload.
        /// </summary>
        private void SetAlarmRecordingComment(ref AlarmRecordingEventInfo info, string commentName, string commentText)
        {
            if (info != null)
            {
                info.CommentName = commentName;
                info.CommentText = commentText;
                this.SetAlarmRecordingComment(ref info);
            }
        }

        /// <summary>
        /// Callers may pass an info from StartAlarmRecording or StopAlarmRecording after setting
        /// CommentName themselves; the flags inside the info keep the comment from being announced
        /// twice.
        /// </summary>
        public void SetAlarmRecordingComment(ref AlarmRecordingEventInfo info)
        {
            this.RaiseAlarmRecordingCommentEvent(ref info);
        }

        /// <summary>
        /// The event ID is taken from the installation's entity agent NextId, the cause is the
        /// current user, the time is local now, and the start flag comes from the action type.
        /// </summary>
        private AlarmRecordingEventInfo CreateNewAlarmRecordingEventInfoForAction(HeavyweightEntity action)
        {
            UserInformation userInfo = this.UserInformationProvider.GetUserInformation();

            Guid instID = action.InstallationID;
            long nextEventID = this._installationRepository.GetInstallation(instID).EntityAgent.NextId;
            long sourceID = action.ID;
            long userID = userInfo.UserId;
            string userName = userInfo.ActiveDirectoryUsername;
            DateTime time = DateTime.Now;
            bool startEvent = action.Type == EntityType.ActionStartManualAlarmRecording;

            AlarmRecordingEventInfo result = new AlarmRecordingEventInfo(instID, nextEventID, sourceID, userID, userName,
                time, startEvent);
            return result;
        }

        /// <summary>
        /// The flag in the info makes a second call with the same info a no-op. The event is
        /// attributed to the LogicalParentID of the action entity, not to the action itself.
        /// </summary>
        private void RaiseAlarmRecordingEvent(ref AlarmRecordingEventInfo info)
        {
            if (info != null && !info.AlarmRecordingEventRaised)
            {
                InstallationFacade entAgent = _installationRepository.GetInstallation(info.InstallationID);
                long physicalParentID = entAgent.EntityAgent.GetLightweightEntity(info.SourceID).LogicalParentID;

                ClientAlarmRecording ev = new ClientAlarmRecording(info.EventID, physicalParentID, info.CauseID, info.DateTime);
                ev.ActiveDirectoryUser = info.CauseName;
                ev.InstallationID = info.InstallationID;
                ev.StartedRecording = info.IsStartEvent;
                entAgent.EventAgent.Announce(ev);
                info.AlarmRecordingEventRaised = true;
            }
        }

        /// <summary>
        /// Announced only after the recording event, only once, and only when a comment name is
        /// set; an empty name sends nothing.
        /// </summary>
        private void RaiseAlarmRecordingCommentEvent(ref AlarmRecordingEventInfo info)
        {
            if (info != null && info.AlarmRecordingEventRaised && !info.AlarmRecordingCommentEventRaised
                && !string.IsNullOrEmpty(info.CommentName))
            {
                InstallationFacade entAgent = _installationRepository.GetInstallation(info.InstallationID);
                long physicalParentID = entAgent.EntityAgent.GetLightweightEntity(info.SourceID).LogicalParentID;

                UserComment ev = new UserComment(info.EventID, physicalParentID, info.CauseID, info.DateTime);
                ev.ActiveDirectoryUser = info.CauseName;
                ev.InstallationID = info.InstallationID;
                ev.ActionType = info.IsStartEvent ? UserComment.ActionTypeEnum.AlarmRecordingStarted
                    : UserComment.ActionTypeEnum.AlarmRecordingStopped;
                ev.Name = info.CommentName;
                ev.Comment = info.CommentText;
                entAgent.EventAgent.Announce(ev);
                info.AlarmRecordingCommentEventRaised = true;
            }
        }

        #endregion


        /// <summary>
        /// Any existing agent is disposed first, so at most one agent belongs to this object. The
        /// DecodedCacheController is bound to the current RenderFacade, so the facade has to exist
        /// before this runs. If Dispose ran while the agent was being built, the new agent is
        /// disposed again under the same lock.
        /// </summary>
        protected virtual void CreateMediaAgent()
        {
            if (IsDisposed)
                return;

            lock (_mediaAgentCreateLock)
            {
                if (this.MediaAgentProperty != null)
                {
                    this.DisposeMediaAgent();
                }

                this.MediaAgentProperty = MediaAgentFactory.CreateMediaAgentInstance(this.EntityProperty, UserInformationProvider);
                this.MediaAgentProperty.HardSynchronization = this._hardSynchronizationProperty;

                this.MediaAgentProperty.DecodedCacheController = new DecodedCacheController(this.RenderFacade);
            }

            if (IsDisposed)
            {
                Log.Info("CreateMediaAgent", "Disposed, disposing created instance");
                lock (_mediaAgentCreateLock)
                {
                    DisposeMediaAgent();
                }
            }
        }

        /// <summary>A live stream of the camera.</summary>
        public CameraGridObjectImpl(HeavyweightEntity entity) : this(entity, StreamMode.Live)
        {
        }

        /// <summary>
        /// The streaming timer is created stopped and only runs during archive playback; the FPS
        /// timer starts at once. A missing installation facade yields a dummy user provider with
        /// user ID -1. The privacy warmup handler receives ResetContinueFrame so it can force the
        /// next frame to start a new sequence.
        /// </summary>
        public CameraGridObjectImpl(HeavyweightEntity entity, StreamMode streamType, PrivacyWarmup privacyWarmup = null, IInstallationRepository installationRepository = null) : base(entity)
        {
            this._cameraStreamTypeProperty = streamType;
            this._installationRepository = installationRepository ?? InstallationManager.GetInstance();

            this._nmStreamingTimer = new System.Timers.Timer
            {
                Interval = NM_STREAMING_FREQUENCY
            };
            this._nmStreamingTimer.Stop();
            this._nmStreamingTimer.Elapsed += OnNmStreamingTimerTick;

            this._fpsCalcStartTime = Environment.TickCount;
            this._fpsCalculationTimer = new System.Timers.Timer
            {
                Interval = 2000
            };
            this._fpsCalculationTimer.Start();
            this._fpsCalculationTimer.Elapsed += OnFPSCalcTimerElapsed;

            this.CameraUserStateProperty = CameraUserState.Paused;

            var installationFacade = this._installationRepository.GetInstallationFacade(entity?.InstallationID ?? Guid.Empty);
            this.UserInformationProvider = GetUserInformationProvider(installationFacade);
            this.UserInformationProvider.Token = installationFacade?.TokenAgent?.Token;
            UserInformationProvider.EntityRestrictingChanged += OnUserInformationProviderEntityRestrictingChanged;

            this._privacyMaskCheck = new PrivacyMaskCheck(this);
            this._privacyWarmupHandler = new PrivacyWarmupHandler(this, _privacyMaskCheck, ResetContinueFrame, privacyWarmup);
            this._privacyWarmupHandler.NewMediaFrameEvent += OnNewMediaFrameFromCamera;

            _windowDimensions = new WindowDimensions();
        }

        /// <summary>
        /// Without an installation facade a DummyUserInformationProvider stands in, so later calls
        /// on UserInformationProvider do not meet null.
        /// </summary>
        private static IUserInformationProvider GetUserInformationProvider(IInstallationFacade installationFacade)
        {
            if (installationFacade == null)
            {
                return new DummyUserInformationProvider(-1, string.Empty);
            }

            return new UserInformationProvider(
                installationFacade.AuthAgent,
                installationFacade.EntityAgent,
                installationFacade.EventAgent,
                installationFacade.TokenAgent);
        }

        /// <summary>
        /// A change in the user's entity restrictions makes the agent re-check authorization for
        /// this camera.
        /// </summary>
        private void OnUserInformationProviderEntityRestrictingChanged()
        {
            MediaAgent?.UpdateCamAuthorization();
        }

        /// <summary>
        /// Forces the given classification for this object; CheckAlternativeVideoClassification
        /// applies it to the agent during Init.
        /// </summary>
        public CameraGridObjectImpl(HeavyweightEntity entity, StreamMode streamType, int videoClassification)
            : this(entity, streamType)
        {
            this.UserInformationProvider.VideoClassification = videoClassification;
            this.UserInformationProvider.UseAlternateVideoClassification = true;
        }

        /// <summary>
        /// The token replaces the one copied from the installation facade by the main constructor.
        /// </summary>
        public CameraGridObjectImpl(HeavyweightEntity entity, StreamMode streamType, IToken token)
            : this(entity, streamType)
        {
            this.UserInformationProvider.Token = token;
        }

        /// <summary>
        /// Handlers are removed and the field cleared first, so no late event reaches this object
        /// and other code sees no agent at once. Stopping and disposing then run on a background
        /// task so the caller is not blocked; PTZ-capable sources also stop all control commands.
        /// Exceptions there are logged only.
        /// </summary>
        public void DisposeMediaAgent()
        {
            if (this.MediaAgentProperty != null)
            {

                this.MediaAgentProperty.EntityChangedEvent -= OnEntityChanged;
                this.MediaAgentProperty.AuthChangedEvent -= OnAuthChanged;
                this.MediaAgentProperty.RecordingEvent -= this.OnRecording;
                this.MediaAgentProperty.StatusControlLockEvent -= this.OnStatusControlLock;
                this.MediaAgentProperty.StatusControlPriorityEvent -= this.OnStatusControlPriority;
                this.MediaAgentProperty.StatusControlPtzUserEvent -= this.OnStatusControlPtzUser;
                this.MediaAgentProperty.ErrorEvent -= this.OnError;
                this.MediaAgentProperty.ServiceEvent -= this.OnService;
                this.MediaAgentProperty.NewMediaFrameEvent -= OnNewMediaFrameFromCamera;

                var oldMediaAgent = this.MediaAgentProperty;
                this.MediaAgentProperty = null;

                var oldMediaAgent2 = oldMediaAgent;
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        oldMediaAgent2.Stop();

                        if (VideoSourceEntity != null && VideoSourceEntity.PTZControlAvailable)
                        {
                            oldMediaAgent2.StopAllControlCommandsBlocking(null);
                        }

                        oldMediaAgent2.Dispose();
                    }

                    // could include disposed Objects 
                    catch (Exception exc)
                    {
                        Log.Info("DisposeMediaAgent", LogIdentifier, "Exception: " + exc);
                    }
                }
                );
            }
        }

        /// <summary>
        /// Returns early when already disposed. The render facade is disposed on a background task,
        /// which also clears RenderFacade afterwards. The timers are stopped and the warmup handler
        /// is unsubscribed before it is disposed, so no frame reaches this object through it
        /// afterwards.
        /// </summary>
        public override void Dispose()
        {
            if (this.IsDisposed)
            {
                return;
            }

            this.IsEnabled = false;

            this.UserInformationProvider.EntityRestrictingChanged -= OnUserInformationProviderEntityRestrictingChanged;
            ((IDisposable)this.UserInformationProvider)?.Dispose();

            lock (this._mediaAgentCreateLock)
            {
                if (this.MediaAgentProperty != null)
                {
                    this.DisposeMediaAgent();
                }
            }

            if (this.RenderFacade != null)
            {
                if (this.RenderFacade.MyAudioSettings != null)
                {
                    this.RenderFacade.MyAudioSettings.AudioChangedEvent -= this.OnAudioSettingsChanged;
                }
                Task.Factory.StartNew(() =>
                {
                    this.RenderFacade.Dispose();
                    this.RenderFacade = null;
                });
            }

            this._nmStreamingTimer?.Stop();
            this._nmStreamingTimer = null;

            this._fpsCalculationTimer?.Stop();
            this._fpsCalculationTimer = null;
            this._retryTimer?.Stop();
            this._retryTimer?.Dispose();

            this._renderWindowViewModel?.Dispose();
            this._privacyWarmupHandler.NewMediaFrameEvent -= OnNewMediaFrameFromCamera;
            this._privacyWarmupHandler.Dispose();

            this._debugGenerateLastFrameTimestampLog?.Stop();
            this._debugGenerateLastFrameTimestampLog = null;

            base.Dispose();
        }

        /// <summary>
        /// Passed to the privacy warmup handler so it can make the next video frame start a new
        /// sequence.
        /// </summary>
        private void ResetContinueFrame()
        {
            this.ContinueFrame = false;
        }

        /// <summary>
        /// In archive mode SelectMask events are ignored entirely. After any other update, a
        /// visible live stream is started again through Play.
        /// </summary>
        public override void UpdateContent(HeavyweightEntity entity, EventType ev)
        {
            if (StreamMode == StreamMode.Archive && ev == EventType.SelectMask)
                return;

            base.UpdateContent(entity, ev);

            if (StreamMode == StreamMode.LiveStreaming && !IsHidden)
            {
                Play();
            }
        }

        /// <summary>
        /// Reinitialises with the current stream mode.
        /// </summary>
        public override Error Init()
        {
            return Init(this.StreamMode);
        }

        /// <summary>
        /// Sets the token before Init so rights checks and the new agent use it.
        /// </summary>
        public Error Init(IToken token)
        {
            UserInformationProvider.Token = token;
            return Init(this.StreamMode);
        }

        /// <summary>
        /// A non-zero speed starts buffered playback from the time; zero only seeks to it. Both
        /// commands are issued whatever Init returned, and the method returns Init's error rather
        /// than the playback result.
        /// </summary>
        public Error Init(long time, float playbackspeed)
        {
            Error error = this.Init(StreamMode.Archive);
            this.InitializationTimeStamp = time;

            if (playbackspeed != 0)
            {
                this.Speed = playbackspeed;

                this.Play(time);
            }
            else
            {
                this.Goto(GotoMode.Exactly, time);
            }

            return error;
        }

        /// <summary>
        /// For PlayAtSourceStartRetryLatest and PlayCamerasWithEventsAndVideoData the position is
        /// sought exactly; other types only initialise. The retry mode also starts a three-second
        /// timer once, which keeps seeking back to InitializationTimeStamp.
        /// </summary>
        public Error Init(long time,
            DetailedAlarmviewType detailedAlarmviewType = DetailedAlarmviewType.PlayCamerasWithEventsAndVideoData)
        {
            Error error = this.Init(StreamMode.Archive);
            this.InitializationTimeStamp = time;

            if (error != Error.OK)
            {
                Log.Error("Init", this.LogIdentifier, "Init failed: " + error);
                return error;
            }
            if (detailedAlarmviewType == DetailedAlarmviewType.PlayAtSourceStartRetryLatest ||
                detailedAlarmviewType == DetailedAlarmviewType.PlayCamerasWithEventsAndVideoData)
            {
                error = this.Goto(GotoMode.Exactly, time);
            }

            if (detailedAlarmviewType == DetailedAlarmviewType.PlayAtSourceStartRetryLatest && _retryTimer == null)
            {
                _retryTimer = new System.Timers.Timer
                {
                    Interval = 3000,
                };
                _retryTimer.Elapsed += OnRetryTimerElapsed;
                _retryTimer.Start();
            }

            return error;
        }

        /// <summary>
        /// Runs on a timer thread every three seconds; a non-positive timestamp skips the seek.
        /// </summary>
        private void OnRetryTimerElapsed(object sender, ElapsedEventArgs e)
        {
            if(this.InitializationTimeStamp > 0)
                this.Goto(GotoMode.Exactly, this.InitializationTimeStamp);
        }

        /// <summary>
        /// Returns OK without doing anything once disposed. The Initialized callback fires before
        /// the base Init, InitializeFinished at the end.
        /// </summary>
        public Error Init(StreamMode streamType)
        {
            if (this.IsDisposed)
            {
                Log.Info("Init", "Return, already disposed");
                return Error.OK;
            }

            this.Initialized?.Invoke();
            Error error = base.Init();
            if (error != Error.OK)
            {
                return error;
            }

            // Cleared before anything else so no frame time from the previous stream survives a
            // mode change.
            FrameTime = 0;
            this._cameraStreamTypeProperty = streamType;
            this._deviceDefinition = this.GetDeviceDefinition();

            // Must run after the device definition is read, because the archive audio check uses
            // it; for LiveStreaming an unresolved video server type fails the whole Init.
            error = GetAudioUsage();
            if (error != Error.OK)
            {
                return error;
            }

            // Check privacy mask and overwrite it for faking purposes - even though the user has got no privacy right
            VsPrivacyMask checkedPrivacyMask = _privacyMaskCheck.CheckPrivacyRight(VideoSourceEntity, UserInformationProvider.CheckUserRights(VideoSourceEntity.ID, RightType.RT_VIDEOSOURCEPRIVACYRIGHT));

            // A stream-only transcoding channel is refused when the checked mask is enabled and
            // the user has no privacy right.
            if (TranscodingChannel != null && TranscodingChannel.StreamingOnlyNoTranscoding && checkedPrivacyMask.Enabled && !HasPrivacyRight)
            {
                return new Error(ErrorCode.FA_TRANSCODING_PRIVACY_RIGHT_FAILED);
            }
            
            // The render facade has to exist before the agent, because CreateMediaAgent binds the
            // agent's decoded cache to it.
            CreateRenderFacade(streamType, checkedPrivacyMask);
            CreateMediaAgent();

            if (MediaAgentProperty == null)
            {
                return Error.Unknown;
            }

            // Copies the current selection so a recreated facade starts in the right state.
            this.RenderFacade.Selected = this.IsSelected;

            if (this.IgnoreUserRights)
            {
                MediaAgentProperty.SetIgnoreUserRightsFlag();
            }

            this.CheckEntityStatus();

            this.RegisterErrorCallbacks();

            this.CheckAlternativeVideoClassification(streamType);

            // The error is kept but the callbacks below are still registered, so the object stays
            // wired to the agent even when the agent's Init fails.
            error = this.InitMediaAgent(streamType);

            this.RegisterEntityCallbacks();

            this.SetLocalAudioSettings(this.RenderFacade.MyAudioSettings);

            this.RegisterAudioSettingsChangedCallback();

            this.InitializeFinished?.Invoke();

            // Dispose may have run while Init was busy; in that case the agent just created is
            // released again.
            if (IsDisposed)
            {
                Log.Info("Init", "Disposed at end of method, calling DisposeMediaAgent");
                DisposeMediaAgent();
            }

            return error;
        }

        /// <summary>
        /// Removing before adding keeps one subscription when Init runs again on the same agent,
        /// for example through the StreamMode setter. Dewarping sources also receive PTZ state
        /// changes through DewarpingPositionChanged.
        /// </summary>
        private Error InitMediaAgent(StreamMode streamType)
        {
            MediaAgentProperty.NewMediaFrameEvent -= OnNewMediaFrameFromCamera;
            MediaAgentProperty.NewMediaFrameEvent += OnNewMediaFrameFromCamera;
            Error error = MediaAgentProperty.Init(streamType);

            if (VideoSourceEntity.Dewarping.Enabled)
            {
                MediaAgentProperty.DewarpingPositionChanged = DewarpingPositionChanged;
            }

            return error;
        }

        /// <summary>
        /// Applies a forced classification to the agent; for live transcoding it also pins the
        /// agent's frame rate to the channel's CameraFPS, cast to int, with the streaming mode left
        /// Unspecified.
        /// </summary>
        private void CheckAlternativeVideoClassification(StreamMode streamType)
        {
            if (this.UserInformationProvider.UseAlternateVideoClassification)
            {
                this.MediaAgentProperty.SetClassificationForService(this.UserInformationProvider.VideoClassification);

                if (TranscodingChannel != null && streamType == StreamMode.LiveStreaming)
                {
                    this.MediaAgentProperty.SetCamFpsforService(
                        new CamSettings<int>(
                            (int)this.TranscodingChannel.CameraFPS,
                            (int)this.TranscodingChannel.CameraFPS,
                            (int)this.TranscodingChannel.CameraFPS),
                        new CamSettings<StreamingMode>(
                            StreamingMode.Unspecified,
                            StreamingMode.Unspecified,
                            StreamingMode.Unspecified));
                }
            }
        }

        /// <summary>
        /// Removing before adding keeps a single subscription across repeated Init calls.
        /// </summary>
        private void RegisterAudioSettingsChangedCallback()
        {
            if (this.RenderFacade?.MyAudioSettings != null)
            {
                this.RenderFacade.MyAudioSettings.AudioChangedEvent -= this.OnAudioSettingsChanged;
                this.RenderFacade.MyAudioSettings.AudioChangedEvent += this.OnAudioSettingsChanged;
            }
        }

        /// <summary>
        /// Same remove-then-add pattern as above, so each handler is subscribed once even when Init
        /// runs several times on one agent.
        /// </summary>
        private void RegisterEntityCallbacks()
        {
            MediaAgentProperty.EntityChangedEvent -= OnEntityChanged;
            MediaAgentProperty.AuthChangedEvent -= OnAuthChanged;
            MediaAgentProperty.RecordingEvent -= this.OnRecording;
            MediaAgentProperty.StatusControlLockEvent -= this.OnStatusControlLock;
            MediaAgentProperty.StatusControlPriorityEvent -= this.OnStatusControlPriority;
            MediaAgentProperty.StatusControlPtzUserEvent -= this.OnStatusControlPtzUser;

            MediaAgentProperty.EntityChangedEvent += OnEntityChanged;
            MediaAgentProperty.AuthChangedEvent += OnAuthChanged;
            MediaAgentProperty.RecordingEvent += this.OnRecording;
            MediaAgentProperty.StatusControlLockEvent += this.OnStatusControlLock;
            MediaAgentProperty.StatusControlPriorityEvent += this.OnStatusControlPriority;
            MediaAgentProperty.StatusControlPtzUserEvent += this.OnStatusControlPtzUser;
        }

        private void RegisterErrorCallbacks()
        {
            MediaAgentProperty.ErrorEvent -= this.OnError;
            MediaAgentProperty.ServiceEvent -= this.OnService;

            MediaAgentProperty.ErrorEvent += this.OnError;
            MediaAgentProperty.ServiceEvent += this.OnService;
        }

        /// <summary>
        /// The facade is created once and reused on later Init calls, while Init on it runs each
        /// time with the current entity, device definition, mode and the stored audio settings for
        /// this entity ID. The renderer proxy may still be null here; SetRenderWindowViewModel sets
        /// it later.
        /// </summary>
        private void CreateRenderFacade(StreamMode streamType, VsPrivacyMask privacyMask)
        {
            if (this.RenderFacade == null)
            {
                this.RenderFacade = new RenderFacadeImpl(privacyMask, this.OnError, this.ShowVideoWindow, new ResourceCheckerFactory().Create());
                this.RenderFacade.FrameTimeChanged = OnFrameTimeChanged;
                this.RenderFacade.AudioVolumeChanged = OnAudioVolumeChanged;
            }

            if (this.TranscodingStream != null && this.RenderFacade != null)
            {
                this.RenderFacade.TranscodingStream = this.TranscodingStream;
            }

            if (TranscodingChannel != null)
            {
                TranscodingChannel.TranscodingStreamSetArchive = OnTranscodingStreamSetArchive;
                TranscodingChannel.TranscodingStreamSetDewarping = OnTranscodingStreamSetDewarping;
            }

            this.RenderFacade.Init(
                EntityProperty,
                _deviceDefinition,
                streamType,
                AudioSettings.GetSettings(Entity.ID));

            this.RenderFacade.SetRendererProxy(_renderWindowViewModel);
        }

        /// <summary>
        /// Any volume above zero counts as audio playing.
        /// </summary>
        private void OnAudioVolumeChanged(long volume)
        {
            IsAudioPlaying?.Invoke(volume > 0);
        }

        /// <summary>
        /// Called for every good video frame. Devices without rotation capabilities are left alone.
        /// ROTATE90 and ROTATE270 leave ManualRotate180 unchanged. The automatic rotation is not
        /// applied while the agent reports active transcoding.
        /// </summary>
        protected void SetImageRotation(MediaCodec codec)
        {
            if (this._deviceDefinition?.ImageRotationCapabilities == null)
            {
                return;
            }

            switch (_manualRotateImage)
            {
                case ImageRotation.ROTATE0:
                    this.RenderFacade.ManualRotate180 = false;
                    break;
                case ImageRotation.ROTATE180:
                    this.RenderFacade.ManualRotate180 = true;
                    break;
            }


            if (this.MediaAgent != null && !this.MediaAgent.IsTranscodingActive)
            {
                this.RenderFacade.ImageRotation = GetImageRotation(codec);
            }
        }

        /// <summary>
        /// Expects _deviceDefinition to be set, which SetImageRotation checks before calling it.
        /// </summary>
        public ImageRotation GetImageRotation(MediaCodec codec)
        {
            return _imageRotationHelper.GetImageRotation(codec, _deviceDefinition.ImageRotationCapabilities, VideoSourceEntity.ImageRotation);
        }

        /// <summary>
        /// Checks which features and rights a camera has. Decides if audio is useful.
        /// </summary>
        /// <returns>error</returns>
        private Error GetAudioUsage()
        {
            bool audioEnabled = false;
            switch (StreamMode)
            {
                case StreamMode.Archive:
                    {
                        audioEnabled = GetArchiveAudioCapabilities();
                        break;
                    }
                case StreamMode.LiveStreaming:
                    {
                        if (!IsVideoServerTypeValid())
                        {
                            return Error.Unknown;
                        }

                        audioEnabled = GetLiveAudioCapabilities();
                        break;
                    }
            }

            WithAudio = audioEnabled && CheckRightsAndStreamingMode();
            return Error.OK;
        }

        /// <summary>
        /// GetVideoServerType returns -1 cast to EntityType when the server type cannot be
        /// resolved.
        /// </summary>
        private bool IsVideoServerTypeValid()
        {
            return GetVideoServerType(VideoSourceEntity) != (EntityType)(-1);
        }

        /// <summary>
        /// Audio is possible live when the base profile or any single video profile has it enabled.
        /// </summary>
        private bool GetLiveAudioCapabilities()
        {
            return VideoSourceEntity.BaseProfileAudioEnabled ||
                   VideoSourceEntity.VideoProfiles.Any(videoProfile => videoProfile.AudioEnabled);
        }

        /// <summary>
        /// Offline viewer objects skip the rights check; otherwise the audio right is required, and
        /// an MJPEG stream disables audio.
        /// </summary>
        private bool CheckRightsAndStreamingMode()
        {
            if (IsOfflineViewerObject)
            {
                return true;
            }

            if (!UserInformationProvider.CheckUserRights(Entity.ID, RightType.RT_VIDEOSOURCEAUDIORIGHT))
            {
                return false;
            }

            return VideoSourceEntity?.StreamingMode != MediaCodec.MJPEG;
        }

        /// <summary>
        /// T2 gateway sources in the matching device group always offer archive audio; other
        /// sources follow the device definition, and a missing definition means no audio.
        /// </summary>
        private bool GetArchiveAudioCapabilities()
        {
            if (VideoSourceEntity.Type == EntityType.T2GatewayVideoSource &&
                _deviceDefinition != null &&
                _deviceDefinition.IsMemberOfDeviceGroup(DeviceGroups.T2Gateway))
            {
                return true;
            }

            return _deviceDefinition?.AudioCapabilities.CanAudio ?? false;
        }

        /// <summary>
        /// Called by the render facade for each shown frame; it moves both FrameTime and the
        /// virtual position, so TargetTimeChanged fires before FrameTimeChanged.
        /// </summary>
        private void OnFrameTimeChanged(long timestamp)
        {
            FrameTime = timestamp;
            VirtualStreamingTime = timestamp;
            FrameTimeChanged?.Invoke(timestamp);
        }

        /// <summary>
        /// A disabled entity takes precedence over a status error; both go through OnError, so the
        /// matching overlay is shown.
        /// </summary>
        public void CheckEntityStatus()
        {
            if (this.LightEntity != null)
            {
                if (!this.LightEntity.InheritedEnabled)
                {
                    Error error = new Error(ErrorCode.FA_ENTITY_DISABLED);
                    this.OnError(new ErrorState(error));
                }
                else if (this.LightEntity.InheritedStatus.IsStatusError())
                {
                    Error error = new Error(this.LightEntity.InheritedStatus);
                    this.OnError(new ErrorState(error));
                }
            }
        }

        protected virtual DeviceDefinition GetDeviceDefinition()
        {
            return new DeviceDefinitionHelper().GetVideoServerDeviceDefinition(VideoSourceEntity);
        }

        /// <summary>
        /// The transcoding client paused (pause) or started playing (play): a stored range plays on from the time it
        /// asked for, the live picture plays on.
        /// </summary>
        private void OnTranscodingStreamSetArchive(bool pause, bool play, long time)
        {
            // Pause wins when both flags are set. In archive, a positive time resumes from that
            // time; a time of 0 falls through to Play without a seek.
            if (pause)
            {
                this.Pause();
            }
            else if (play && this.StreamMode == StreamMode.Archive && time > 0)
            {
                this.Play(time);
            }
            else if (play)
            {
                this.Play();
            }
        }

        /// <summary>
        /// Passes the client's speeds straight to the agent; an agent must exist when the channel
        /// calls this.
        /// </summary>
        private void OnTranscodingStreamSetDewarping(float panspeed, float tiltspeed, float zoomspeed)
        {
            this.MediaAgent.SetContinuousPanTilt(panspeed, tiltspeed);
            this.MediaAgent.SetContinuousZoom(zoomspeed);
        }

        /// <summary>
        /// Keeps the agent's AudioPermanentOn in step with the facade's audio settings.
        /// </summary>
        private void OnAudioSettingsChanged()
        {
            if (this.MediaAgentProperty != null && this.RenderFacade != null)
            {
                this.MediaAgentProperty.AudioPermanentOn = this.RenderFacade.MyAudioSettings.PermanentOn;
            }
        }

        /// <summary>
        /// Errors are logged and not thrown. Dewarping receives the target size in every mode,
        /// while the stream size request is sent only outside archive mode and only with an agent.
        /// </summary>
        public void SetVideoWindowSize(int width, int height)
        {
            try
            {
                if (width == 0 || height == 0)
                {
                    //Mediafacadebug: Windowsize 0x0 results in directshow IVideoWindow::SetWindowPosition failed.
                    return;
                }

                if (this.RenderFacade.Dewarping != null)
                {
                    //Dewarping needs higher dimensions for a nice image quality
                    this.RenderFacade.Dewarping.SetTargetWindowSize(width, height);
                }

                if (this.StreamMode == StreamMode.Archive || this.MediaAgent == null)
                {
                    return;
                }

                // The pixel size is turned into a tile dimension class, and that class is what the
                // agent uses to pick a stream.
                var dimension = _windowDimensions.CalculateDimensions(width, height);
                SetVideoWindowSize(dimension);
            }
            catch (Exception ex)
            {
                Log.Warn("SetVideoWindowSize", "Exception while setting VideoWindowSize: " + ex);
            }
        }

        private void SetVideoWindowSize(TileDimensionType dimension)
        {
            // Don't overwrite the video window size for audio only forwarding,
            // as we need to select the stream with the highest quality.
            if (!this.UserInformationProvider.UseAlternateVideoClassification)
            {
                MediaAgentProperty?.SetRequiredVideoWindowSize(dimension);
            }
        }

        /// <summary>
        /// sets the given videoClassification for the stream.
        /// does not ensure, that the requested videoclassification is granted due to user rights.
        /// </summary>
        /// <param name="videoClassification">only values from the enum VideoClassificationType are valid</param>
        public void SetAlternativeVideoClassification(int videoClassification)
        {
            this.UserInformationProvider.VideoClassification = videoClassification;
            this.UserInformationProvider.UseAlternateVideoClassification = true;
            this.MediaAgentProperty?.SetClassificationForService(this.UserInformationProvider.VideoClassification);
        }

        /// <summary>
        /// True only for started archive playback; a started live stream reads false, so
        /// RequestLiveFrames calls Play again each time.
        /// </summary>
        public bool IsPlaying
        {
            get
            {
                return (this.CameraUserStateProperty == CameraUserState.Started && this.StreamMode == StreamMode.Archive);
            }
        }

        /// <summary>
        /// The model is kept so CreateRenderFacade can reapply it after a later Init.
        /// </summary>
        public void SetRenderWindowViewModel(RenderWindowViewModel renderWindowViewModel)
        {
            this.RenderFacade?.SetRendererProxy(renderWindowViewModel);
            this._renderWindowViewModel = renderWindowViewModel;
        }

        /// <summary>
        /// This and the next two handlers only forward agent status events to their callbacks.
        /// </summary>
        protected virtual void OnStatusControlLock(StatusControlLock statusControlLockEventArgs)
        {
            this.StatusControlLock?.Invoke(statusControlLockEventArgs);
        }

        protected virtual void OnStatusControlPriority(StatusControlPriority statusControlPriorityEventArgs)
        {
            this.StatusControlPriority?.Invoke(statusControlPriorityEventArgs);
        }

        protected virtual void OnStatusControlPtzUser(StatusControlPtzUser statusControlPtzUser)
        {
            this.StatusControlPtzUser?.Invoke(statusControlPtzUser);
        }

        /// <summary>
        /// The state is stored before the event fires so handlers can read CurrentRecordingState.
        /// </summary>
        private void OnRecording(RecordingState recordingState)
        {
            this.CurrentRecordingState = recordingState;
            this.RecordingStateChanged?.Invoke(this, recordingState);
        }

        protected void OnError(Error error)
        {
            this.OnError(new ErrorState(error));
        }

        protected void OnError(ErrorState errorState)
        {
            // An OK result means the device works again: DeviceDisabledChanged(false) fires and no
            // overlay is shown.
            if (errorState.Result == Error.OK)
            {
                this.DeviceDisabledChanged?.Invoke(this, false);
                return;
            }
            else if (errorState.Result.Code == ErrorCode.FA_DEVICE_NOT_RECORDING)
            {
                Log.Debug("OnError", LogIdentifier, "Status received: " + errorState.Result);
            }
            else
            {
                Log.Info("OnError", LogIdentifier, "Status received: " + errorState.Result);
            }

            int nativeErrorCode = (int)errorState.Result.Code;

            // In archive mode, codes for which ErrorCodeRelevantForArchive returns true end here
            // without any overlay.
            if (this.StreamMode == StreamMode.Archive && _errorToImageOverlay.ErrorCodeRelevantForArchive(nativeErrorCode))
            {
                return;
            }

            ImageOverlay imageOverlay = _errorToImageOverlay.GetImageOverlay(nativeErrorCode);

            // A missing frame is shown as the NoImage overlay and passed on with a null error.
            if (nativeErrorCode == (int)ErrorCode.FA_FRAME_NOT_FOUND)
            {
                imageOverlay = ImageOverlay.NoImage;
                errorState = new ErrorState((Error)null);
            }

            this.ShowOverlay?.Invoke(imageOverlay, new Uri(GetOverlayImageFilename(imageOverlay)), errorState.Result);

            // Disabled devices get their overlay first and then DeviceDisabledChanged(true).
            if (nativeErrorCode == (int)ErrorCode.FA_DEVICE_DISABLED)
            {
                this.DeviceDisabledChanged?.Invoke(this, true);
                return;
            }
        }

        /// <summary>
        /// Service states reuse the error path, so they can also produce overlays.
        /// </summary>
        protected virtual void OnService(Service service)
        {
            OnError(new Error(service.State));
        }

        /// <summary>
        /// For a selected camera in live mode, or a dewarping source, the PTZ registration is
        /// renewed; with IgnoreUserRights it is only removed. Running control commands stop when
        /// the PTZ right is gone, and a change in the privacy zone right triggers a fresh privacy
        /// mask.
        /// </summary>
        protected virtual void OnAuthChanged(AuthChanged authChangedEventArgs)
        {
            if (IsSelected)
            {
                //recheck registered camera (and reregister if needed)
                if (this.StreamMode == StreamMode.LiveStreaming || this.VideoSourceEntity.Dewarping.Enabled)
                {
                    PTZManagerFactory.GetInstance().DeregisterActiveCamera();
                    if (!IgnoreUserRights) PTZManagerFactory.GetInstance().RegisterActiveCamera(this.MediaAgentProperty);
                }
            }

            if (this.MediaAgentProperty != null)
            {
                if (!this.MediaAgentProperty.AccessRights.PTZ &&
                    this.IsSelected &&
                    VideoSourceEntity.PTZControlAvailable)
                {
                    this.MediaAgentProperty.StopAllControlCommands(null);
                }

                if (this.MediaAgentProperty.AccessRights.PrivacyZones != this.HasPrivacyRight)
                {
                    this.BeginPrivacyMaskUpdate();
                }
            }
        }

        /// <summary>
        /// Fetches the entity on a background task so the caller's thread is not blocked; on
        /// success the mask is recomputed.
        /// </summary>
        public virtual void BeginPrivacyMaskUpdate()
        {
            Task.Factory.StartNew(() =>
            {
                var entity = GetEntityAgent().GetHeavyweightEntityByID<HeavyweightEntity>(EntityProperty.ID);
                UpdatePrivacyMaskCallback(entity.Result, entity.ReturnValue);
            });
        }

        /// <summary>
        /// Failed fetches are ignored, so the old mask stays in place.
        /// </summary>
        protected virtual void UpdatePrivacyMaskCallback(Error error, HeavyweightEntity entity)
        {
            if (error == Error.OK)
            {
                UpdatePrivacyMaksContent(entity);
            }
        }

        /// <summary>
        /// The new entity replaces EntityProperty before the mask and the log identifier are
        /// rebuilt from it.
        /// </summary>
        protected virtual void UpdatePrivacyMaksContent(HeavyweightEntity entity)
        {
            if (entity == null)
            {
                Log.Error("UpdatePrivacyMaksContent",
                    "new entity on updatePrivacyMaksContent is null, old Entity:" + EntityProperty.Name +
                    " ID:" + EntityProperty.ID +
                    " InstallationID:" + EntityProperty.InstallationID);
            }

            EntityProperty = entity;
            UpdatePrivacyMask();
            UpdateLogIdentifier();
        }

        /// <summary>
        /// The facade's mask is replaced only when it differs from the checked mask.
        /// </summary>
        private void UpdatePrivacyMask()
        {
            // Check privacy mask and overwrite it for faking purposes - even though the user has got no privacy right
            VsPrivacyMask checkedPrivacyMask = _privacyMaskCheck.CheckPrivacyRight(VideoSourceEntity, UserInformationProvider.CheckUserRights(VideoSourceEntity.ID, RightType.RT_VIDEOSOURCEPRIVACYRIGHT));

            if (this.RenderFacade != null && !this.RenderFacade.PrivacyMask.Equals(checkedPrivacyMask))
            {
                this.RenderFacade.PrivacyMask = checkedPrivacyMask;
            }
        }

        /// <summary>
        /// Motion detection, dewarp selection and tracking status events are reported as not
        /// affecting this object, so they do not trigger a content update.
        /// </summary>
        public override bool IsAffected(HeavyweightEvent ev)
        {
            if ((ev.Type == EventType.MotionDetectionMask) ||
                (ev.Type == EventType.MotionDetectionData) ||
                (ev.Type == EventType.MotionDetection) ||
                (ev.Type == EventType.MotionDetectionStatus) ||
                (ev.Type == EventType.SelectDewarpEntry) ||
                (ev.Type == EventType.SelectDewarpRange) ||
                (ev.Type == EventType.MetadataTrackingStatus)
                )
            {
                return false;
            }

            return base.IsAffected(ev);
        }

        /// <summary>
        /// Connection status changes are ignored. For a selected live or dewarping source the PTZ
        /// registration is renewed; the privacy mask is then rebuilt from the current entity and
        /// EntityChanged is raised.
        /// </summary>
        private void OnEntityChanged(HeavyweightEvent ivsEvent)
        {
            if (ivsEvent.Type == EventType.ConnectionStatus)
            {
                return;
            }

            if (IsSelected && MediaAgentProperty != null)
            {
                //recheck registered camera (and reregister if needed)
                if (this.StreamMode == StreamMode.LiveStreaming || this.VideoSourceEntity.Dewarping.Enabled)
                {
                    PTZManagerFactory.GetInstance().DeregisterActiveCamera();
                    PTZManagerFactory.GetInstance().RegisterActiveCamera(MediaAgentProperty);
                }
            }

            if (this.EntityProperty == null)
            {
                Log.Error("OnEntityChanged", "Entity is null after EntityChanged");
            }
            else
            {
                this.UpdatePrivacyMaksContent(this.EntityProperty);
            }

            EntityChanged?.Invoke();
        }

        /// <summary>
        /// Picks a target from the current position: Forward asks for StreamTime + 1, Exactly for
        /// StreamTime - 1, every other mode for StreamTime. With StreamTime 10000, Forward requests
        /// 10001, and the offset is added again in the overload below.
        /// </summary>
        public Error Goto(GotoMode mode)
        {
            switch (mode)
            {
                case GotoMode.Forward:
                    return Goto(mode, StreamTime + 1);
                case GotoMode.Exactly:
                    return Goto(mode, StreamTime - 1);
                default:
                    return Goto(mode, StreamTime);
            }
        }

        /// <summary>
        /// Pauses first, adds the offset and moves the virtual position before validating. Current
        /// mode only clears FrameTime. The negative check applies after the offset: with Offset
        /// 500, -200 becomes 300 and passes. A running privacy warmup keeps the target in
        /// GotoTimestamp instead of reading a frame. Without an agent, or after an exception,
        /// Unknown is returned.
        /// </summary>
        public Error Goto(GotoMode mode, long time, long precision = 1)
        {
            if (IsDisposed)
            {
                return new Error(ErrorCode.API_THIS_CAM_IS_DISPOSED);
            }

            this.Pause();

            time = this.AddOffsetToTime(time);
            this.VirtualStreamingTime = time;

            if (mode == GotoMode.Current)
            {
                this.FrameTime = 0;
                return Error.OK;
            }

            if (Log.IsDebugEnabled())
            {
                Log.Debug("Goto", string.Format("Camera = {0}, Mode = {1}, Time = {2}", this.MediaAgentProperty, mode, time));
            }

            if (time < 0)
            {
                Log.Error("Goto", " invalid 'Time' parameter( < 0)");
                return Error.Unknown;
            }

            _privacyWarmupHandler.WarmupPrivacyMask(_newUndecodedOnetimeFrameCallback, () => { _newUndecodedFramesCallback = null; });

            if (_privacyWarmupHandler.IsCurrentlyRunning)
            {
                _privacyWarmupHandler.GotoTimestamp = time;
                return Error.OK;
            }

            try
            {
                //send a GOTO command to VideoSource
                if (mode != GotoMode.Forward)
                {
                    ContinueFrame = false;
                }

                this.RenderFacade?.SignalSingleStep();

                if (this.MediaAgentProperty != null)
                {
                    MediaRequestResult requestResult = this.MediaAgentProperty.ReadFrame(mode, time, precision);

                    if (requestResult.Error == Error.OK)
                        CurrentTransactionID = requestResult.TransactionID;

                    return requestResult.Error;
                }
            }
            catch (Exception ex)
            {
                Log.Warn("Goto", ex.Message + " @ " + ex.Source);
	        }

            return Error.Unknown;
        }

        //disable audio, stop stream with tail of frames in buffer
        public void Stop()
        {
            // Without an agent there is nothing to stop, not even the render buffers.
            if (this.MediaAgentProperty == null)
            {
                return;
            }

            // A paused stream only has its render output stopped and its buffers cleared; the
            // agent is not stopped again.
            if (CameraUserStateProperty == CameraUserState.Paused)
            {
                this.RenderFacade?.Stop(false);
                this.RenderFacade?.ClearBuffers();
                return;
            }

            Log.Debug("Stop", "ICameraGridObject Stop called.");

            // Pause runs first, so an archive stop event is sent and the speed set to 0 before the
            // agent stops.
            Pause();

            this.MediaAgentProperty?.Stop();
            this.RenderFacade?.Stop(false);
            this.RenderFacade?.ClearBuffers();
        }

        //pause stream without tail of frames in buffer
        public void Pause()
        {
            // Gathers user details only in archive mode without IgnoreUserRights; otherwise an
            // empty name and user ID -1 are passed on.
            if (this.MediaAgentProperty == null)
            {
                return;
            }

            if (CameraUserStateProperty == CameraUserState.Paused)
            {
                return;
            }

            string user = string.Empty;
            long userID = -1L;
            string activeDirectoryUser = string.Empty;
            if (!IgnoreUserRights && StreamMode == StreamMode.Archive)
            {
                UserInformation userInformation = UserInformationProvider.GetUserInformation();
                userID = userInformation.UserId;
                user = userInformation.Username;
                activeDirectoryUser = userInformation.ActiveDirectoryUsername;
            }

            Pause(user, userID, activeDirectoryUser);
        }


        /// <summary>
        /// For user ID 1003 both names are taken from the token payload. The archive stopped event
        /// is announced on a background task. Setting Speed to 0 goes through the Speed setter,
        /// which turns audio off, clears the buffers and may replace the transaction ID that Pause
        /// returned.
        /// </summary>
        public void Pause(string userName, long userID, string activeDirectoryUser)
        {
            if (userID == 1003L)
            {
                userName = UserInformationProvider.Token.Payload.UserName;
                activeDirectoryUser = UserInformationProvider.Token.Payload.UserName;
            }

            if (this.MediaAgentProperty == null)
            {
                return;
            }

            if (CameraUserStateProperty == CameraUserState.Paused)
            {
                return;
            }

            this._nmStreamingTimer.Stop();
            if (!IgnoreUserRights && StreamMode == StreamMode.Archive)
            {
                // then send an event that the archive stream was stopped
                Task.Factory.StartNew(() =>
                    {
                        this.FireArchiveStoppedEvent(userID, userName, activeDirectoryUser);
                    }
                );
            }

            this.CurrentTransactionID = this.MediaAgentProperty.Pause();
            this.Speed = 0;
            CameraUserStateProperty = CameraUserState.Paused;
        }

        /// <summary>
        /// MediaTime is StreamTime, so the offset is removed; the event ID comes from the
        /// installation's ID sequence.
        /// </summary>
        private void FireArchiveStoppedEvent(long userID, string userName, string activeDirectoryUser)
        {
            VideoSourceArchiveStopped evt = new VideoSourceArchiveStopped();
            evt.InstallationID = this.EntityProperty.InstallationID;
            evt.EventID = InstallationManager.GetNextId(this.EntityProperty.InstallationID);
            evt.Time = DateTime.Now;
            evt.CauseID = userID;
            evt.SolneDorUser = userName;
            evt.SourceID = this.EntityProperty.ID;
            evt.VideoSourceName = this.EntityProperty.Name;
            evt.MediaTime = StreamTime;
            evt.ActiveDirectoryUser = activeDirectoryUser;

            this._installationRepository.GetInstallation(this.EntityProperty.InstallationID).Announce(evt);
        }

        //resume stream, restore previous speed and direction
        public void Play()
        {
            // While the warmup runs the call is dropped; hidden tiles never start.
            if (_privacyWarmupHandler.IsCurrentlyRunning)
            {
                //do nothing and wait until warmup is finished
                return;
            }

            if (IsHidden)
            {
                return;
            }

            // The state becomes Started before the agent is checked; a failed Start later sets it
            // to Stopped.
            CameraUserStateProperty = CameraUserState.Started;

            if (this.MediaAgentProperty == null)
            {
                Log.Warn("Play", "CamAgent is NULL");
                return;
            }

            // When the warmup handler starts here, Start is not sent by this call.
            if (_privacyWarmupHandler.WarmupPrivacyMask(_newUndecodedOnetimeFrameCallback, () => { _newUndecodedFramesCallback = null; }))
            {
                return;
            }

            MediaRequestResult result = this.MediaAgentProperty.Start(); //here, video play is called

            if (result.Error != Error.OK)
            {
                CameraUserStateProperty = CameraUserState.Stopped;

                Log.Error("Play", result.Error + "");
                return;
            }

            this.CurrentTransactionID = result.TransactionID;
            Log.Debug("Play", "CurrentTransactionID: " + this.CurrentTransactionID);
        }

        /// <summary>
        /// Sets normal speed and runs the alarm loop on a thread-pool task; the agent must exist
        /// before this is called.
        /// </summary>
        public Task<Error> PlayAlarmLoopAsync(long time, DetailedAlarmviewType detailedAlarmviewType)
        {
            return Task.Factory.StartNew<Error>(
                () =>
                {
                    this.MediaAgentProperty.SetPlaybackSpeed(1.0f);
                    return this.PlayAlarmLoop(time, detailedAlarmviewType);
                }
            );
        }

        /// <summary>
        /// Uses the current user's details for the archive started event.
        /// </summary>
        private Error PlayAlarmLoop(long alarmTime, DetailedAlarmviewType detailedAlarmviewType)
        {
            Log.Debug("PlayAlarmLoop", "ICameraGridObject Play(time,time) called.");

            if (this.MediaAgentProperty == null)
            {
                return Error.Unknown;
            }

            if (IsHidden)
            {
                return Error.OK;
            }

            UserInformation userInformationToken = UserInformationProvider.GetUserInformation();
            return PlayAlarmLoop(alarmTime, userInformationToken.Username, userInformationToken.UserId,
                userInformationToken.ActiveDirectoryUsername, detailedAlarmviewType);
        }

        /// <summary>
        /// alarmTime is used as given, without AddOffsetToTime. The streaming timer starts before
        /// the request and is restarted after it, which resets its interval. Failures in announcing
        /// the event are logged and do not stop playback; a failed buffered start sets the state to
        /// Stopped.
        /// </summary>
        private Error PlayAlarmLoop(long alarmTime, string userName, long userID, string activeDirectoryUser, DetailedAlarmviewType detailedAlarmviewType)
        {
            if (this.MediaAgentProperty == null)
            {
                return Error.Unknown;
            }

            if (IsHidden)
            {
                return Error.OK;
            }

            this.VirtualStreamingTime = alarmTime;
            this._nmStreamingTimer.Start();
            CameraUserStateProperty = CameraUserState.Started;

            try
            {
                VideoSourceArchiveStarted evt = new VideoSourceArchiveStarted();
                evt.InstallationID = this.EntityProperty.InstallationID;
                evt.EventID = InstallationManager.GetNextId(this.EntityProperty.InstallationID);
                evt.Time = DateTime.Now;
                evt.CauseID = userID;
                evt.SolneDorUser = userName;
                evt.SourceID = this.EntityProperty.ID;
                evt.VideoSourceName = this.EntityProperty.Name;
                evt.MediaTime = this.VirtualStreamingTime;
                evt.ActiveDirectoryUser = activeDirectoryUser;

                this._installationRepository.GetInstallation(this.EntityProperty.InstallationID).Announce(evt);
            }
            catch (Exception ex)
            {
                Log.Error("PlayAlarmLoop", "Event logging for Play failed: " + ex);
            }

            MediaRequestResult result = this.MediaAgentProperty.StartBuffered(alarmTime, detailedAlarmviewType);
            Error error = result.Error;
            if (error != Error.OK)
            {
                Log.Error("PlayAlarmLoop", "Event logging for Play failed");
                CameraUserStateProperty = CameraUserState.Stopped;
                return error;
            }
            CurrentTransactionID = result.TransactionID;
            this.ContinueFrame = false;

            this._nmStreamingTimer.Stop();
            this._nmStreamingTimer.Start();

            return error;
        }


        /// <summary>
        /// Without an agent Unknown is returned; hidden tiles return OK without playing. User
        /// details are read before the lock so the background event needs no provider call.
        /// </summary>
        public Error Play(long time)
        {
            Log.Debug("Play", "ICameraGridObject Play called with Timestamp: " + time.LongToDateTime());

            if (this.MediaAgentProperty == null)
            {
                return Error.Unknown;
            }

            if (IsHidden)
            {
                return Error.OK;
            }

            var userInfo = UserInformationProvider.GetUserInformation();

            lock (this._playLock)
            {
                // Compares the time as passed in with VirtualStreamingTime; when not already
                // playing and they differ, the next video frame starts a new sequence.
                if (!IsPlaying && time != VirtualStreamingTime)
                {
                    ContinueFrame = false;
                }

                time = this.AddOffsetToTime(time);
                VirtualStreamingTime = time;

                // then send an event that the archive stream was started
                Task.Factory.StartNew(() =>
                    {
                        this.FireArchiveStartedEvent(userInfo.UserId, userInfo.Username, userInfo.ActiveDirectoryUsername);
                    }
                );

                MediaRequestResult result = this.MediaAgentProperty.StartBuffered(time);
                Error error = result.Error;

                if (error != Error.OK)
                {
                    Log.Error("Play", "Event logging for Play failed");
                    CameraUserStateProperty = CameraUserState.Stopped;
                    return error;
                }

                CameraUserStateProperty = CameraUserState.Started;
                CurrentTransactionID = result.TransactionID;

                // Stop followed by Start restarts the 100 ms interval from the moment playback
                // began.
                this._nmStreamingTimer.Stop();
                this._nmStreamingTimer.Start();

                return error;
            }
        }

        /// <summary>
        /// MediaTime reads VirtualStreamingTime when the task runs, so it includes the offset;
        /// failures are logged only.
        /// </summary>
        private void FireArchiveStartedEvent(long userID, string userName, string activeDirectoryUser)
        {
            try
            {
                VideoSourceArchiveStarted evt = new VideoSourceArchiveStarted();
                evt.InstallationID = this.EntityProperty.InstallationID;
                evt.EventID = InstallationManager.GetNextId(this.EntityProperty.InstallationID);
                evt.Time = DateTime.Now;
                evt.CauseID = userID;
                evt.SolneDorUser = userName;
                evt.SourceID = this.EntityProperty.ID;
                evt.VideoSourceName = this.EntityProperty.Name;
                evt.MediaTime = this.VirtualStreamingTime;
                evt.ActiveDirectoryUser = activeDirectoryUser;

                this._installationRepository.GetInstallation(this.EntityProperty.InstallationID).Announce(evt);
            }
            catch (Exception ex)
            {
                Log.Error("FireArchiveStartedEvent", "Event logging for Play failed: " + ex);
            }
        }

        /// <summary>
        /// Logging needs archive mode, an installation facade, a non-service login and flat-file
        /// logging in the current license, and at least two seconds since the last logged
        /// operation. If the last one was logged at 0.5 s, a frame at 1.9 s is skipped (1.4 s) and
        /// one at 2.6 s is logged (2.1 s).
        /// </summary>
        private bool ShouldLogArchiveOperation()
        {
            if (this.StreamMode != StreamMode.Archive)
            {
                return false;
            }

            InstallationFacade installationFacade = _installationRepository.GetInstallation(this.EntityProperty.InstallationID);
            if (installationFacade == null)
            {
                return false;
            }

            if (installationFacade.AuthAgent.IsService)
            {
                return false;
            }

            if (!installationFacade.LicenseAgent.CurrentLicense.EnableFlatFileLogging)
            {
                return false;
            }

            return (DateTime.Now - this._lastArchiveOperationLogged) >= _archiveOperationLoggingDeadtime;
        }

        /// <summary>
        /// Reads the current user and delegates; exceptions are logged only.
        /// </summary>
        private void RaiseArchiveOperationEvent(long mediaTime)
        {
            try
            {
                UserInformation userInformation= UserInformationProvider.GetUserInformation();
                RaiseArchiveOperationEvent(userInformation.UserId, userInformation.Username, userInformation.ActiveDirectoryUsername, mediaTime);
            }
            catch (Exception ex)
            {
                Log.Error("RaiseArchiveOperationEvent", "Event logging for Play failed: " + ex);
            }
        }

        /// <summary>
        /// The deadtime is checked again here and the timestamp moved after announcing, so
        /// concurrent frames rarely log twice.
        /// </summary>
        private void RaiseArchiveOperationEvent(long userID, string userName, string activeDirectoryUser, long mediaTime)
        {
            try
            {
                if (ShouldLogArchiveOperation())
                {
                    VideoSourceArchiveOperation evt = new VideoSourceArchiveOperation();
                    evt.InstallationID = this.EntityProperty.InstallationID;
                    evt.EventID = InstallationManager.GetNextId(this.EntityProperty.InstallationID);
                    evt.Time = DateTime.Now;
                    evt.CauseID = userID;
                    evt.SolneDorUser = userName;
                    evt.SourceID = this.EntityProperty.ID;
                    evt.VideoSourceName = this.EntityProperty.Name;
                    evt.MediaTime = mediaTime;
                    evt.ActiveDirectoryUser = activeDirectoryUser;

                    this._installationRepository.GetInstallation(this.EntityProperty.InstallationID).Announce(evt);
                    _lastArchiveOperationLogged = DateTime.Now;
                }
            }
            catch (Exception ex)
            {
                Log.Error("RaiseArchiveOperationEvent", "Event logging for Play failed: " + ex);
            }
        }

        /// <summary>
        /// handler for incoming media frames from the video server
        /// </summary>
        /// <param name="newMediaFrame"></param>
        public void OnNewMediaFrameFromCamera(MediaFrame newMediaFrame)
        {
            // IgnoreFrame also parses the frame header, so every check below relies on the parsed
            // fields.
            if (IgnoreFrame(newMediaFrame))
            {
                return;
            }

            // The warmup handler may swap the frame through the ref parameter or absorb it.
            if (_privacyWarmupHandler.IgnorePrivacyWarmupFrame(ref newMediaFrame))
            {
                return;
            }

            // Tracking frames are dropped in archive whenever the speed is not exactly 1, for
            // example while paused or in reverse.
            if ((IsArchiveMode && Speed != 1) && newMediaFrame.FrameType == FrameType.TFramePanoramic)
            {
                return;
            }

            // The one-time callback receives the frame before any decoding decision.
            if (_newUndecodedOnetimeFrameCallback != null && newMediaFrame.TransactionID == CurrentTransactionID)
            {
                _newUndecodedOnetimeFrameCallback(newMediaFrame);
                _newUndecodedOnetimeFrameCallback = null;
            }

            // Frames that need no decoding go only to the undecoded callback and skip statistics,
            // rendering and the frame-type callbacks below.
            if (!NeedsToBeDecoded(newMediaFrame))
            {
                _newUndecodedFramesCallback?.Invoke(newMediaFrame);
                return;
            }

            // Resolution, codec names, the FPS count and the last-frame time are updated only for
            // frames without an error.
            if (newMediaFrame.Result == Error.OK)
            {
                if (newMediaFrame.IsVideoFrame)
                {
                    SetImageRotation(newMediaFrame.MediaCodec);
                    SetCorrectImageResolution(newMediaFrame);

                    this.Codec = newMediaFrame.MediaCodec.ToString();

                    this._fpsCalcFrameCount++;

                    if (ShouldLogArchiveOperation())
                    {
                        RaiseArchiveOperationEvent(newMediaFrame.TimeStamp);
                    }

                    this.LogFrameFromThePast(newMediaFrame);
                }

                if (newMediaFrame.IsAudioFrame)
                {
                    this.AudioCodec = newMediaFrame.MediaCodec.ToString();
                }

                LastFrameRealtime = DateTime.Now;
            }

            switch (newMediaFrame.FrameType)
            {
                case FrameType.PresetInfoForPreview:
                    PreSetInfo?.Invoke(newMediaFrame);
                    break;
                case FrameType.Statistic:
                    StatisticInfo?.Invoke(newMediaFrame);
                    break;
                case FrameType.AbsolutePTZForPreview:
                    AbsolutePtzReceived?.Invoke(newMediaFrame);
                    break;
                default:
                    // Tracking frames are ignored unless the user state is Started.
                    if (newMediaFrame.FrameType == FrameType.TFramePanoramic)
                    {
                        // ignore TDATA frames if we are paused for some reason
                        if (this.CameraUserStateProperty != CameraUserState.Started)
                        {
                            return;
                        }

                        ParseNewTrackingData(newMediaFrame);
                    }

                    // The first video frame after a reset carries Continue = false; later ones
                    // keep their own value.
                    if (!ContinueFrame && newMediaFrame.IsVideoFrame)
                    {
                        newMediaFrame.Continue = ContinueFrame;
                        ContinueFrame = true;
                    }

                    if (this.RenderFacade != null)
                    {
                        // -1 stands for "not rendered", which prevents showing the video window
                        // below.
                        ErrorCode renderResult = (ErrorCode)(-1);
                        try
                        {
                            if (!IsDisposed)
                            {
                                // When the agent asks for it for this frame, the next frame is
                                // read forward from the frame's timestamp and the transaction ID
                                // moves to that request.
                                if (MediaAgent.CheckForSpecialBoschCameraFrameRequests(newMediaFrame))
                                {
                                    var result = MediaAgentProperty.ReadFrame(GotoMode.Forward, newMediaFrame.TimeStamp, 1);
                                    if (result.Error == Error.OK)
                                        CurrentTransactionID = result.TransactionID;
                                }

                                renderResult = this.RenderFacade.OnNewMediaFrame(newMediaFrame);
                            }
                            else
                            {
                                Log.Info("OnNewMediaFrameFromCamera", "Skip Frame. Already disposed");
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Info("OnNewMediaFrameFromCamera", $"Exception: {ex}");
                            renderResult = (ErrorCode)(-1);
                        }

                        // A frame rejected as outdated stops the stream.
                        if (renderResult == ErrorCode.TransactionIdOutdated)
                        {
                            this.Stop();
                        }

                        if (IsDisposed)
                            break;

                        if (IsHidden)
                            break;

                        // The window or audio-only overlay appears only after a successfully
                        // rendered full frame or audio frame.
                        if (ShowVideoWindow != null && renderResult == ErrorCode.OK)
                        {
                            if (newMediaFrame.IsFullFrame || newMediaFrame.IsAudioFrame)
                            {
                                if (IsAudioOnly)
                                {
                                    ShowOverlay(ImageOverlay.AudioOnly, null, null);
                                }
                                else
                                {
                                    ShowVideoWindow();
                                }
                            }
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// The frame data is read as a byte array; the first displayable tracking container raises
        /// TrackingDataReceivedTheFirstTime once and marks tracking data as received.
        /// </summary>
        private void ParseNewTrackingData(MediaFrame newMediaFrame)
        {
            var trackingData = TrackingData.CreateContainerFromTFrame(newMediaFrame.FrameData as byte[]);

            if (trackingData.CanBeDisplayed)
            {
                this._trackingDataReceivedProperty = true;
                if (!this._trackingDataReceivedTheFirstTimeAlreadyFired)
                {
                    _trackingDataReceivedTheFirstTimeAlreadyFired = true;
                    TrackingDataReceivedTheFirstTime?.Invoke();
                }
            }
        }

        /// <summary>
        /// Checks run from cheapest to costliest: disposed, hidden, header parse, audio without
        /// WithAudio, transaction mismatch, archive time restriction.
        /// </summary>
        private bool IgnoreFrame(MediaFrame newMediaFrame)
        {
            if (IsDisposed)
            {
                return true;
            }

            if (IsHidden)
            {
                return true;
            }

            var entityID = Entity != null ? Entity.ToString() : "";
            if (!MediaFrameParser.ParseMediaFrameHeader(ref newMediaFrame, entityID))
            {
                return true;
            }

            if (newMediaFrame.IsAudioFrame && !WithAudio)
            {
                return true;
            }

            if (IsTransactionIDNotMatching(newMediaFrame))
            {
                return true;
            }

            if (IsArchiveRestriction(newMediaFrame))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Without an entity every frame is dropped; outside archive mode no restriction applies.
        /// The user's token is used, or the installation's token when the user has none.
        /// </summary>
        private bool IsArchiveRestriction(MediaFrame newMediaFrame)
        {
            if (Entity == null)
            {
                return true;
            }

            if (StreamMode != StreamMode.Archive)
            {
                return false;
            }

            var installationFacade = _installationRepository.GetInstallationFacade(this.InstallationID);
            var archiveTimeRestrictionCheck = new ArchiveTimeRestrictionCheckFactory(installationFacade.EntityAgent).Create(this.LightEntity);
            var token = UserInformationProvider.Token ?? installationFacade.TokenAgent.Token;

            if (archiveTimeRestrictionCheck.IsAllowed(token, newMediaFrame.TimeStamp))
            {
                return false;
            }

            // A disallowed frame is not rendered, but its timestamp still moves FrameTime and the
            // virtual position, so position listeners keep moving through the restricted range.
            OnFrameTimeChanged(newMediaFrame.TimeStamp);

            return true;
        }

        /// <summary>
        /// Width and height are swapped for quarter turns: a 1920 by 1080 frame rotated 90 degrees
        /// reports ImageWidth 1080 and ImageHeight 1920.
        /// </summary>
        private void SetCorrectImageResolution(MediaFrame newMediaFrame)
        {
            if (this.RenderFacade.ImageRotation == ImageRotation.ROTATE90 ||
   this.RenderFacade.ImageRotation == ImageRotation.ROTATE270)
            {
                this.ImageWidth = newMediaFrame.Height;
                this.ImageHeight = newMediaFrame.Width;
            }
            else
            {
                this.ImageWidth = newMediaFrame.Width;
                this.ImageHeight = newMediaFrame.Height;
            }
        }

        /// <summary>
        /// Decoding is needed when nobody takes undecoded frames. Direct-forwarded frames and the
        /// original target format are never decoded. Otherwise an enabled privacy mask at the
        /// frame's time, overlays or image processing, a codec different from the target, or
        /// dewarping each force decoding.
        /// </summary>
        private bool NeedsToBeDecoded(MediaFrame newMediaFrame)
        {
            if (_newUndecodedFramesCallback == null)
            {
                return true;
            }

            if (newMediaFrame.IsDirectForwarding)
            {
                return false;
            }

            if (object.Equals(this.RenderFacade.TargetFormat, MediaFrameTargetFormat.OriginalFrameTargetFormat))
            {
                return false;
            }

            if (_privacyMaskCheck.GetPrivacyMask(VideoSourceEntity, newMediaFrame.TimeStamp).Enabled)
            {
                return true;
            }

            if (NeedsToChangeDecodedImage)
            {
                return true;
            }

            if (newMediaFrame.IsVideoFrame &&
                this.RenderFacade.TargetFormat.TargetFormatMediaCodec != newMediaFrame.MediaCodec)
            {
                return true;
            }

            if (VideoSourceEntity.Dewarping.Enabled)
            {
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Tracking overlays, a resize in the target format or any image processor change the
        /// decoded picture.
        /// </summary>
        private bool NeedsToChangeDecodedImage
        {
            get
            {
                return (ShowAnyTrackingData ||
                        this.RenderFacade.TargetFormat.Resize ||
                        this.RenderFacade.HasImageProcessors);
            }
        }

        /// <summary>
        /// True when any of the four tracking overlay switches is on.
        /// </summary>
        private bool ShowAnyTrackingData
        {
            get
            {
                return
                    ShowTrackingData ||
                    ShowClassification ||
                    ShowPath ||
                    ShowRules;
            }
        }

        private void LogFrameFromThePast(MediaFrame newMediaFrame)
        {
        }

        /// <summary>
        /// During a warmup either the warmup's transaction ID or the current one is accepted;
        /// otherwise only the current one.
        /// </summary>
        private bool IsTransactionIDNotMatching(MediaFrame newMediaFrame)
        {
            if (_privacyWarmupHandler.IsCurrentlyRunning)
            {
                if (newMediaFrame.TransactionID != _privacyWarmupHandler.TransactionID && newMediaFrame.TransactionID != CurrentTransactionID)
                {
                    string message = $"Frame Dropped, CurrentTransactionID: {CurrentTransactionID} NewMediaFrame.TransactionID: {newMediaFrame.TransactionID}";
                    LogMessageAccordingToCurrentTransactionId(message);
                    return true;
                }
            }
            else if (newMediaFrame.TransactionID != CurrentTransactionID)
            {
                string message = $"Current Instance ID: {GridObjectID} Frame Dropped, CurrentTransactionID: {CurrentTransactionID} NewMediaFrame.TransactionID: {newMediaFrame.TransactionID}";
                LogMessageAccordingToCurrentTransactionId(message);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Drops before the first command (ID -1) are logged at debug level to keep the info log
        /// quiet.
        /// </summary>
        private void LogMessageAccordingToCurrentTransactionId(string message)
        {
            if (CurrentTransactionID >= 0)
            {
                Log.Info("OnNewMediaFrameFromCamera", message);
            }
            else
            {
                Log.Debug("OnNewMediaFrameFromCamera", message);
            }
        }

        public void RegisterForChangeDecodedImageCallback(Func<MediaFrame, MediaFrame, bool, MediaFrame> decodedFramesCallback)
        {
            this.RenderFacade?.RegisterForChangeDecodedImageCallback(decodedFramesCallback);
        }

        /// <summary>
        /// Original-format requests remove the agent's decoded cache, since those frames are not
        /// decoded; the agent must exist at that point.
        /// </summary>
        public void RegisterForFrames(Action<MediaFrame> newFramesCallback, MediaFrameTargetFormat targetFormat)
        {
            this._newUndecodedFramesCallback = newFramesCallback;

            if (targetFormat.Equals(MediaFrameTargetFormat.OriginalFrameTargetFormat))
            {
                MediaAgentProperty.DecodedCacheController = null;
            }

            this.RenderFacade?.RegisterForDecodedFrames(newFramesCallback, targetFormat);
        }

        /// <summary>
        /// Clears the undecoded callback even when a different callback is passed.
        /// </summary>
        public void DeregisterForFrames(Action<MediaFrame> decodedFramesCallback)
        {
            this._newUndecodedFramesCallback = null;

            this.RenderFacade?.DeregisterForDecodedFrames(decodedFramesCallback);
        }

        /// <summary>
        /// Switching to live reinitialises the object, which recreates the agent. Because IsPlaying
        /// is false for live streams, Play runs on every call.
        /// </summary>
        public void RequestLiveFrames(Action<MediaFrame> decodedFramesCallback, MediaFrameTargetFormat targetFormat)
        {
            if (StreamMode != StreamMode.LiveStreaming)
            {
                Init(StreamMode.LiveStreaming);
            }

            RegisterForFrames(decodedFramesCallback, targetFormat);

            if (!IsPlaying)
            {
                Play();
            }
        }

        /// <summary>
        /// Polls every 10 ms for a full frame from the current transaction, comparing the timeout
        /// against the milliseconds slept; with a Duration of 100 the loop gives up after eleven
        /// sleeps (110 ms). The callback stays registered after return, and only a good frame moves
        /// the virtual position.
        /// </summary>
        public MediaFrame RequestLiveFrame(MediaFrameTargetFormat targetFormat, VmsTimeout timeout)
        {
            MediaFrame tempFrame = new MediaFrame();

            RequestLiveFrames(mediaFrame => { tempFrame = mediaFrame.IsFullFrame ? mediaFrame : tempFrame; }, targetFormat);

            int waited = 0;
            while (tempFrame.TransactionID != CurrentTransactionID)
            {
                Thread.Sleep(10);
                waited += 10;
                if (waited > timeout.Duration)
                {
                    tempFrame.Result = new Error(ErrorCode.FA_RESSOURCE_NOT_AVAILABLE);
                    break;
                }
            }

            if(tempFrame.Result == Error.OK)
                VirtualStreamingTime = tempFrame.TimeStamp;

            return tempFrame;
        }

        /// <summary>
        /// A packet size of 0 uses the configured archive maximum. Switching to archive
        /// reinitialises the object; the agent is stopped before the new speed and delivery
        /// settings apply. A frame rate is set only when positive. With neither a callback nor a
        /// transcoding stream nothing is requested and OK is returned.
        /// </summary>
        public Error RequestArchiveFrames(Action<MediaFrame> singleFrameReadyCallback, MediaFrameTargetFormat targetFormat,
            List<FrameType> mediaTypes, int track, long from, long to, float speed, long maxPacketSize = 0)
        {
            if (maxPacketSize == 0)
            {
                maxPacketSize = ConfigurationManager.Conf.MaxNetworkPacketSizeForArchiveInKilobyte;
            }

            if (StreamMode != StreamMode.Archive)
            {
                Init(StreamMode.Archive);
            }

            CameraUserStateProperty = CameraUserState.Started;
            MediaAgent.Stop();
            MediaAgent.SetPlaybackSpeed(speed);

            if (targetFormat.TargetFrameRate > 0)
            {
                MediaAgent.RequiredBufferedStreamingMilliFps = targetFormat.TargetFrameRate;
            }

            MediaAgent.DirectDelivery = true;

            this.RegisterForFrames(singleFrameReadyCallback, targetFormat);

            if (singleFrameReadyCallback == null && this.TranscodingStream == null)
            {
                Log.Warn("RequestArchiveFrames", "FrameCallback not called, do nothing.");
                return Error.OK;
            }

            MediaRequestResult result =
                MediaAgent.StartBuffered(mediaTypes, track, from, to, maxPacketSize);

            if (result.Error != Error.OK)
            {
                Log.Warn("RequestArchiveFrames", "StartBuffered Failed: " + result.Error);
                return result.Error;
            }

            CurrentTransactionID = result.TransactionID;
            ContinueFrame = false;

            return Error.OK;
        }

        /// <summary>
        /// Requests the archive frames of the range as they are stored (no decoding), as fast as they come, for export.
        /// </summary>
        public Error RequestUndecodedCameraArchiveFrames(Action<MediaFrame> singleFrameReadyCallback, List<FrameType> mediaTypes, int track, long from, long to, long maxPacketSize)
        {
            return RequestArchiveFrames(singleFrameReadyCallback, MediaFrameTargetFormat.OriginalFrameTargetFormat, mediaTypes, track, from, to, float.MaxValue, maxPacketSize);
        }

        /// <summary>
        /// Clears any continuous undecoded callback first. Original-format requests use the
        /// one-time callback, other formats register through RegisterForFrames, and Goto then reads
        /// the frame.
        /// </summary>
        public void RequestArchiveFrame(Action<MediaFrame> singleFrameReadyCallback,
            MediaFrameTargetFormat targetFormat,
            GotoMode gotoMode, long timeStamp)
        {
            _newUndecodedFramesCallback = null;

            if (StreamMode != StreamMode.Archive)
            {
                Init(StreamMode.Archive);
            }

            if (targetFormat.Equals(MediaFrameTargetFormat.OriginalFrameTargetFormat))
            {
                _newUndecodedOnetimeFrameCallback = singleFrameReadyCallback;
            }
            else
            {
                this.RegisterForFrames(singleFrameReadyCallback, targetFormat);
            }

            Goto(gotoMode, timeStamp);
        }

        /// <summary>
        /// Waits up to ten seconds by default.
        /// </summary>
        public MediaFrame RequestArchiveFrame(GotoMode gotoMode, long timeStamp, MediaFrameTargetFormat targetFormat)
        {
            return RequestArchiveFrame(gotoMode, timeStamp, targetFormat, VmsTimeout.FromSeconds(10));
        }

        /// <summary>
        /// Polls like RequestLiveFrame but accepts any frame of the current transaction; on timeout
        /// the returned frame carries the requested timestamp and a resource-not-available error.
        /// </summary>
        public MediaFrame RequestArchiveFrame(GotoMode gotoMode, long timeStamp, MediaFrameTargetFormat targetFormat,
            VmsTimeout timeout)
        {
            MediaFrame tempFrame = new MediaFrame();

            RequestArchiveFrame(mediaFrame => { tempFrame = mediaFrame; }, targetFormat, gotoMode, timeStamp);

            int waited = 0;
            while (tempFrame.TransactionID != CurrentTransactionID)
            {
                Thread.Sleep(10);
                waited += 10;
                if (waited > timeout.Duration)
                {
                    tempFrame.TimeStamp = timeStamp;
                    tempFrame.Result = new Error(ErrorCode.FA_RESSOURCE_NOT_AVAILABLE);
                    break;
                }
            }

            if (tempFrame.Result == Error.OK)
                VirtualStreamingTime = tempFrame.TimeStamp;

            return tempFrame;
        }

        /// <summary>
        /// Returns the timestamp of the frame that was reached, or the requested one when the
        /// request timed out.
        /// </summary>
        public long Step(GotoMode gotoMode, long timeStamp, MediaFrameTargetFormat targetFormat)
        {
            return RequestArchiveFrame(gotoMode, timeStamp, targetFormat).TimeStamp;
        }

        private void OnFPSCalcTimerElapsed(object sender, EventArgs e)
        {
            // Subtraction of int tick counts keeps the difference correct when TickCount wraps
            // around.
            int now = Environment.TickCount;
            int deltaTime = now - _fpsCalcStartTime;

            // With no frames, or a window longer than five seconds, the rate is 0 and a new window
            // starts; the frame count is left as it is in that case.
            if (deltaTime > 5000 || _fpsCalcFrameCount == 0)
            {
                //timeout -> no frames, no framerate
                _fpsCalcStartTime = now;
                RenderFPS = 0;
            }
            else
            {
                // For example 50 frames in 2000 ms give 25 frames per second; the count and window
                // then start again.
                RenderFPS = (1000f * _fpsCalcFrameCount) / deltaTime;
                _fpsCalcFrameCount = 0;
                _fpsCalcStartTime = now;

                if (StatisticInfo != null)
                {
                    // A Statistic frame without data tells listeners that RenderFPS has a new
                    // value.
                    MediaFrame fakeFrame = new MediaFrame(null, 0, FrameType.Statistic, Error.OK);
                    StatisticInfo(fakeFrame);
                }
            }
        }

        /// <summary>
        /// Runs every 100 ms on a timer thread while archive playback is running; non-positive
        /// agent times are ignored and only started archive playback moves the virtual position.
        /// </summary>
        private void OnNmStreamingTimerTick(object sender, EventArgs e)
        {
            if (Log.IsDebugEnabled())
            {
                Log.Debug("OnNmStreamingTimerTick", LogIdentifier, $" Camera = {this.MediaAgentProperty}");
            }

            if (this.MediaAgent != null)
            {
                long currentLiveTimestamp = MediaAgent.SynchronizedRunningTime;

                if (currentLiveTimestamp <= 0) return;

                if (this.IsPlaying)
                {
                    VirtualStreamingTime = currentLiveTimestamp;
                }
            }
        }

        /// <summary>
        /// Mouse input is forwarded to the render facade; point coordinates are truncated to whole
        /// pixels.
        /// </summary>
        public void MouseWheel(int delta)
        {
            this.RenderFacade?.MouseWheel(delta);
        }

        public void MouseMove(bool leftbutton, Point pointFromRenderWindow)
        {
            RenderFacade?.MouseMove(leftbutton, (int)pointFromRenderWindow.X, (int)pointFromRenderWindow.Y);
        }

        /// <summary>
        /// Only left-button presses are passed on.
        /// </summary>
        public void MouseDown(bool leftbutton, Point pointFromRenderWindow)
        {
            if (leftbutton)
            {
                this.RenderFacade?.MouseDown((int) pointFromRenderWindow.X, (int) pointFromRenderWindow.Y);
            }
        }

        public void MouseUp(Point pointFromRenderWindow)
        {
            if(this.RenderFacade != null)
                this.RenderFacade.MouseUp((int)pointFromRenderWindow.X, (int)pointFromRenderWindow.Y);
        }

        /// <summary>
        /// This method is for M-JPEG Dewarping and Expanding is off.
        /// With Expanding we want to move the camera smoothly.
        /// </summary>
        /// <param name="newstate"></param>
        public void DewarpingPositionChanged(PTZState newstate)
        {
            // The facade is read into a local once, so the call does not meet a facade that
            // Dispose clears in the meantime.
            lock (_dewarpingLock)
            {
                IRenderFacade renderFacade = this.RenderFacade;
                if (renderFacade == null)
                {
                    return;
                }

                renderFacade.RelativePTZ(newstate.PanSpeed, newstate.TiltSpeed, newstate.ZoomSpeed);
            }
        }

        public bool TrackingDataReceived
        {
            get { return _trackingDataReceivedProperty; }
        }

        /// <summary>
        /// The lock is requested only with the lock right, using the timeout from the user's
        /// profile.
        /// </summary>
        public override void RequestPTZLock()
        {
            if (this.UserInformationProvider.CheckUserRights(Entity.ID, RightType.RT_VIDEOSOURCELOCK))
            {
                Profile userProfile = UserInformationProvider.GetUserProfile();
                MediaAgentProperty.Lock(userProfile.PTZLockTimeout);
            }
        }

        /// <summary>
        /// Without the lock right nothing is released.
        /// </summary>
        public override void ReleasePTZLock()
        {
            if (!this.UserInformationProvider.CheckUserRights(Entity.ID, RightType.RT_VIDEOSOURCELOCK))
            {
                return;
            }

            if (Entity != null)
            {
                MediaAgentProperty.Unlock();
            }
        }

        public DeviceDefinition DeviceDefinition
        {
            get
            {
                return _deviceDefinition;
            }
        }

        public Action TrackingDataReceivedTheFirstTime { get; set; }

        /// <summary>
        /// Resolves the server type from the physical parent; behind a forwarding gateway the
        /// original server type stored in the archive settings is used. -1 cast to EntityType means
        /// unresolved.
        /// </summary>
        protected virtual EntityType GetVideoServerType(VideoSourceEntity videosourceEntity)
        {
            if (videosourceEntity == null)
            {
                return (EntityType)(-1);
            }

            IEntityAgent entityAgent = GetEntityAgent();

            var physicalParentFromEntity = entityAgent.GetLightweightEntity(videosourceEntity.ID).GetPhysicalParent();
            if (physicalParentFromEntity == null)
            {
                return (EntityType)(-1);
            }

            EntityType physicalParentType = physicalParentFromEntity.Type;
            if (entityAgent.IsEqualOrSubtypeOf(EntityType.ForwardingGateway, physicalParentType))
            {
                physicalParentType = videosourceEntity.Archive.OriginalVideoServerType;
            }

            return physicalParentType;
        }

        /// <summary>
        /// Any image processor makes NeedsToChangeDecodedImage true, so frames are then decoded
        /// even for undecoded-frame callers.
        /// </summary>
        public void AddImageProcessor(IImageProcessor imageProcessor)
        {
            this.RenderFacade?.AddImageProcessor(imageProcessor);
        }

        public void RemoveImageProcessor(IImageProcessor imageProcessor)
        {
            this.RenderFacade?.RemoveImageProcessor(imageProcessor);
        }
    }
}
