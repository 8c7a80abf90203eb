using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.DigitalZoom;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.PTZ;
using SolneDor.Controls.ViewModels.Click2Track;
using SolneDor.Controls.ViewModels.GridObject;
using SolneDor.DataAccess.Cameras;
using SolneDor.Media;
using SolneDor.Media.DirectShowRenderer;
using SolneDor.Media.GridObjects;
using SolneDor.TextResources;
using ZoomInfo = SolneDor.BusinessLogic.DigitalZoom.ZoomInfo;

namespace SolneDor.Controls
{
    /// <summary>
    /// How the PTZ lock of a camera tile stands for this client.
    /// </summary>
    public enum PTZLockStatus
    {
        NotLocked,
        LockedByThisClient,
        /// <summary>Locked by this client through this tile (the tile's own continuous PTZ).</summary>
        LockedByThisClientViewModel,
        LockedByOtherClient
    }

    /// <summary>
    /// View model of a camera tile: the camera's picture with its render window, digital zoom and
    /// presets, continuous PTZ with the mouse, manual alarm recording and tracking data.
    /// </summary>
    public class CameraGridObjectViewModel : GridObjectViewModel, IDigitalZoomCamera, IClick2TrackControl
    {
        private const long PtzLockTimeout = 60000;

        private readonly IDispatcherWrapper _dispatcherWrapper;
        private bool _isOpticalZoomEnabled;
        private bool _ptzMoving;
        private bool _trackingDataShow;
        private bool _trackingDataShowCounts;
        private bool _isIsearchAllowed = true;
        private string _preSetLabelText;
        private double _videoImageWidth;
        private double _videoImageHeight;
        private PTZLockStatus _ptzLockStatus = PTZLockStatus.NotLocked;
        private AlarmRecordingEventInfo _alarmRecording;
        private readonly DigitalZoomCalculator _digitalZoomCalculator;

        public CameraGridObjectViewModel(ICameraGridObject camGridObject, IDispatcherWrapper dispatcherWrapper)
            : base(camGridObject)
        {
            _dispatcherWrapper = dispatcherWrapper ?? new DefaultDispatcherWrapper();
            camGridObject.StatusControlLock = OnStatusControlLock;
            RenderWindowViewModel = new RenderWindowViewModel();
            RenderWindowViewModel.VideoImageSizeChanged = OnVideoImageSizeChanged;
            // Made before the render view, whose click-to-track overlay binds it.
            Click2TrackViewModel = new Click2TrackViewModel(this);
            RenderView = new RenderView { DataContext = this };
            RenderWindowViewModel.Init(RenderView.ClippableWindowsFormsHost);
            camGridObject.SetRenderWindowViewModel(RenderWindowViewModel);
            // The camera calls this once its renderer shows a picture, which may be after the tile was shown.
            camGridObject.ShowVideoWindow = RenderWindowViewModel.Show;
            _digitalZoomCalculator = new DigitalZoomCalculator(_dispatcherWrapper, new DigitalZoomControlAdapter(this));
            // The zoom menu switches between digital zoom and PTZ, each press to the other.
            DigitalZoomModeCommand = new RelayCommand(param => SetDigitalZoomMode(!IsDigitalZoomEnabled));
            ZoomToDigitalPresetCommand = new RelayCommand(param => ZoomToDigitalPreset((DigitalPresetPositionEntity)param));
            ISearch = new ISearchViewModel();
            ISearch.Results.Entity = camGridObject.LightEntity;
            ISearch.Results.JumpToTimeInArchive = time => CameraGridObject.Goto(GotoMode.Exactly, time);
            DisableISearchCommand = new RelayCommand(param => SetISearchActivationState(false));
        }

        #region Camera

        public long CameraID => CameraGridObject.EntityID;

        /// <summary>The time of the frame shown.</summary>
        public long Time => CameraGridObject.FrameTime;

        public int VideoWidth => CameraGridObject.ImageWidth;

        public int VideoHeight => CameraGridObject.ImageHeight;

        /// <summary>The size of the picture inside the tile, as the renderer reports it.</summary>
        public double VideoImageWidth
        {
            get { return _videoImageWidth; }
            private set { Set(ref _videoImageWidth, value); }
        }

        public double VideoImageHeight
        {
            get { return _videoImageHeight; }
            private set { Set(ref _videoImageHeight, value); }
        }

        public RenderWindowViewModel RenderWindowViewModel { get; private set; }

        /// <summary>The control the camera's picture is rendered into; the tile's view shows it.</summary>
        public RenderView RenderView { get; private set; }

        /// <summary>Told the render size and the picture size whenever the picture size changes.</summary>
        public Action<Size, int, int> RenderVideoSizeChangedAction { get; set; }

        public bool IsDisposing { get; private set; }

        public override bool KeepAspectRatio
        {
            get { return base.KeepAspectRatio; }
            set
            {
                base.KeepAspectRatio = value;
                RenderWindowViewModel.KeepAspectRatio = value;
            }
        }

        public void Play()
        {
            CameraGridObject.Play();
        }

        /// <summary>Streaming tiles show their camera's live or archive stream as the tile was built for.</summary>
        public void CheckStreamingMode()
        {
            CameraGridObject.CheckEntityStatus();
        }

        public override void OnGridObjectShow()
        {
            base.OnGridObjectShow();
            RenderWindowViewModel.Show();
            GridObjectManager?.Register(CameraGridObject);
        }

        public override void OnGridObjectHide()
        {
            base.OnGridObjectHide();
            RenderWindowViewModel.Hide();
            GridObjectManager?.Deregister(CameraGridObject);
        }

        private void OnVideoImageSizeChanged(int width, int height)
        {
            VideoImageWidth = width;
            VideoImageHeight = height;
            // The camera's click-to-track regions lie over the picture, in its size; they are laid
            // out from their relative points once a size is known.
            Click2TrackViewModel.Width = width;
            Click2TrackViewModel.Height = height;
            Click2TrackViewModel.UpdateClick2TrackRegions(CameraGridObject.VideoSourceEntity?.Click2TrackRegions ?? new List<Click2TrackRegion>());
            RenderVideoSizeChangedAction?.Invoke(new Size(width, height), VideoWidth, VideoHeight);
        }

        #endregion

        #region Alarm recording and tracking data

        public bool IsAlarmRecording => _alarmRecording != null;

        /// <summary>Starts a manual alarm recording on the camera, or stops the one running.</summary>
        public void ToggleAlarmRecording()
        {
            if (_alarmRecording == null)
            {
                _alarmRecording = CameraGridObject.StartAlarmRecording();
            }
            else
            {
                CameraGridObject.StopAlarmRecording();
                _alarmRecording = null;
            }
            RaisePropertyChanged(nameof(IsAlarmRecording));
        }

        internal override List<string> GetCloseMessages()
        {
            var messages = base.GetCloseMessages();
            if (IsAlarmRecording)
            {
                messages.Add(Resource1.Common_AlarmRecording + ": " + DisplayName);
            }
            return messages;
        }

        public bool TrackingDataShow
        {
            get { return _trackingDataShow; }
            set
            {
                if (Set(ref _trackingDataShow, value))
                {
                    CameraGridObject.ShowTrackingData = value;
                }
            }
        }

        /// <summary>Shows the counting results beside the tracking data.</summary>
        public bool TrackingDataShowCounts
        {
            get { return _trackingDataShowCounts; }
            set
            {
                if (Set(ref _trackingDataShowCounts, value))
                {
                    CameraGridObject.ShowClassification = value;
                }
            }
        }

        /// <summary>The menu reads the tracking switches again from the camera.</summary>
        public void UpdateTrackingDataBindings()
        {
            _trackingDataShow = CameraGridObject.ShowTrackingData;
            _trackingDataShowCounts = CameraGridObject.ShowClassification;
            RaisePropertyChanged(nameof(TrackingDataShow));
            RaisePropertyChanged(nameof(TrackingDataShowCounts));
        }

        public void UpdateMenuItemsDataBindings()
        {
            RaisePropertyChanged(nameof(IsAlarmRecording));
            RaisePropertyChanged(nameof(IsPTZCamera));
            RaisePropertyChanged(nameof(IsOpticalZoomEnabled));
            RaisePropertyChanged(nameof(IsDigitalZoomEnabled));
            RaisePropertyChanged(nameof(PTZLockStatus));
            RaisePropertyChanged(nameof(DigitalPresets));
        }

        public bool IsIsearchAllowed
        {
            get { return _isIsearchAllowed; }
            set { Set(ref _isIsearchAllowed, value); }
        }

        /// <summary>The image search over this camera's archive and its results.</summary>
        public ISearchViewModel ISearch { get; private set; }

        /// <summary>The image search menu's entry that turns the search of this tile off.</summary>
        public ICommand DisableISearchCommand { get; private set; }

        public void ToggleISearchCommandHandler()
        {
            SetISearchActivationState(IsIsearchAllowed && !ISearch.IsISearchEnabled);
        }

        /// <summary>
        /// Turns the image search of this tile on or off; while it is on, the main window's search
        /// panel works on this camera.
        /// </summary>
        public void SetISearchActivationState(bool active)
        {
            ISearch.IsISearchEnabled = active;
            IsIsearch = active;
            if (active)
            {
                ApplicationViewModel.ViewModel.MainWindow.SwitchISearch(ISearch);
            }
        }

        #endregion

        #region Click2Track

        public Click2TrackViewModel Click2TrackViewModel { get; private set; }

        public string Name => DisplayName;

        public float Speed => CameraGridObject.Speed;

        public StreamMode StreamMode => CameraGridObject.StreamMode;

        public void ToggleClick2Track()
        {
            Click2TrackViewModel.SetClick2TrackEnabled(!Click2TrackViewModel.IsClick2TrackEnabled,
                new PlaybackSetting(GridObject.Entity, StreamMode, Speed, Time));
        }

        /// <summary>A region of the picture was clicked: its camera takes this tile's place.</summary>
        public PlaybackSetting ReplaceClick2TrackGridObject(long cameraID)
        {
            return SurroundingGridLayer?.ReplaceClick2TrackGridObject(cameraID, this);
        }

        /// <summary>The history went back or forth: that entry's camera takes this tile's place.</summary>
        public void ReplaceClick2TrackGridObject(PlaybackSetting playbackSetting, HistoryMode historyMode)
        {
            SurroundingGridLayer?.ReplaceClick2TrackGridObject(playbackSetting.CameraID, this, playbackSetting, historyMode);
        }

        public NavigableExtendedStack<PlaybackSetting> GetClick2TrackHistory()
        {
            return Click2TrackViewModel.Click2TrackHistory;
        }

        /// <summary>
        /// This tile replaced a Click2Track tile: it takes over the history and plays from where
        /// the old camera was (or from the history entry's start).
        /// </summary>
        public void HandleClick2TrackReplacement(PlaybackSetting playbackSetting, NavigableExtendedStack<PlaybackSetting> click2TrackHistory, HistoryMode historyMode)
        {
            if (click2TrackHistory != null)
            {
                Click2TrackViewModel.Click2TrackHistory = click2TrackHistory;
            }
            Click2TrackViewModel.SetClick2TrackEnabled(true, playbackSetting);
            if (playbackSetting == null || playbackSetting.StartTimestamp <= 0 || StreamMode == StreamMode.Live)
            {
                return;
            }
            CameraGridObject.Speed = playbackSetting.Speed;
            if (playbackSetting.Speed != 0)
            {
                CameraGridObject.Play(playbackSetting.StartTimestamp);
            }
            else
            {
                CameraGridObject.Goto(GotoMode.Exactly, playbackSetting.StartTimestamp);
            }
        }

        #endregion

        #region PTZ

        public bool IsPTZCamera => CameraGridObject.PTZEnabled;

        public bool IsOpticalZoomEnabled
        {
            get { return _isOpticalZoomEnabled; }
            private set { Set(ref _isOpticalZoomEnabled, value); }
        }

        /// <summary>Optical zoom with the mouse wheel is offered for PTZ cameras.</summary>
        public void CheckOpticalZoom()
        {
            IsOpticalZoomEnabled = IsPTZCamera;
        }

        /// <summary>
        /// A selected PTZ camera follows the mouse (pan and tilt towards the pointer) unless digital
        /// zoom has the mouse or another client holds the camera.
        /// </summary>
        public bool IsPTZContinousModeActivated => IsPTZCamera && IsSelected && !IsDigitalZoomEnabled && PTZLockStatus != PTZLockStatus.LockedByOtherClient;

        public bool PTZContinuousModeCrosshairVisibility => IsPTZContinousModeActivated;

        public PTZLockStatus PTZLockStatus
        {
            get { return _ptzLockStatus; }
            private set { Set(ref _ptzLockStatus, value); }
        }

        private void OnStatusControlLock(StatusControlLock statusControlLock)
        {
            var installation = InstallationManager.GetInstance().GetInstallation(InstallationID);
            long myClientID = installation == null ? 0 : installation.ClientId;
            PTZLockStatus newStatus;
            if (statusControlLock == null || statusControlLock.ClientID <= 0)
            {
                newStatus = PTZLockStatus.NotLocked;
            }
            else if (statusControlLock.ClientID != myClientID)
            {
                newStatus = PTZLockStatus.LockedByOtherClient;
            }
            else
            {
                newStatus = _ptzMoving ? PTZLockStatus.LockedByThisClientViewModel : PTZLockStatus.LockedByThisClient;
            }
            _dispatcherWrapper.Invoke(() => PTZLockStatus = newStatus);
        }

        private IPTZManager GetActivePTZManager()
        {
            var ptzManager = PTZManagerFactory.GetInstance();
            if (ptzManager.RegisteredCamera != CameraGridObject.MediaAgent)
            {
                ptzManager.RegisterActiveCamera(CameraGridObject.MediaAgent);
            }
            return ptzManager;
        }

        /// <summary>The pointer went down on the picture: the camera starts moving towards it.</summary>
        public void UserControl_MouseDown(bool leftButton, Point position, double width, double height)
        {
            if (leftButton)
            {
                SetContinuousPTZ(position, width, height);
            }
        }

        public void UserControl_MouseUp()
        {
            StopContinuesPTZ();
        }

        /// <summary>
        /// Pans and tilts with a speed that grows with the pointer's distance from the picture's
        /// centre (-1 .. 1 at the edges).
        /// </summary>
        public void SetContinuousPTZ(Point position, double width, double height)
        {
            if (!IsPTZContinousModeActivated || width <= 0 || height <= 0)
            {
                return;
            }
            float pan = (float)Math.Max(-1, Math.Min(1, (position.X - width / 2) / (width / 2)));
            float tilt = (float)Math.Max(-1, Math.Min(1, (height / 2 - position.Y) / (height / 2)));
            var ptzManager = GetActivePTZManager();
            if (!_ptzMoving)
            {
                ptzManager.PTZLock(PtzLockTimeout);
                _ptzMoving = true;
            }
            ptzManager.PTZCameraProxy?.ContinuousPanTilt(pan, tilt);
        }

        public void StopContinuesPTZ()
        {
            if (!_ptzMoving)
            {
                return;
            }
            _ptzMoving = false;
            GetActivePTZManager().PTZCameraProxy?.ContinuousPanTilt(0, 0);
        }

        /// <summary>One wheel notch (120) zooms the optics a tenth of their range in or out.</summary>
        public void MouseWheel(int delta)
        {
            var proxy = GetActivePTZManager().PTZCameraProxy;
            if (proxy == null)
            {
                return;
            }
            ClearCurrentPreset();
            float zoom = Math.Max(0, Math.Min(1, proxy.CurrentAbsoluteZoomValue + delta / 1200f));
            proxy.AbsoluteZoom(zoom);
        }

        public void ReleasePTZLock()
        {
            StopContinuesPTZ();
            CameraGridObject.ReleasePTZLock();
            PTZLockStatus = PTZLockStatus.NotLocked;
        }

        #endregion

        #region Digital zoom and presets

        /// <summary>The name of the digital preset shown, or null once the view was moved.</summary>
        public string PreSetLabelText
        {
            get { return _preSetLabelText; }
            private set { Set(ref _preSetLabelText, value); }
        }

        /// <summary>The camera's digital presets, as the tile's preset menu lists them.</summary>
        public List<DigitalPresetPositionEntity> DigitalPresets => GetDigitalPresets().ToList();

        /// <summary>Shows the digital preset given as parameter.</summary>
        public ICommand ZoomToDigitalPresetCommand { get; private set; }

        public void ClearCurrentPreset()
        {
            PreSetLabelText = null;
        }

        /// <summary>True when the digital preset with this ID is the one shown.</summary>
        public bool PresetPositionIs(long digitalPresetID)
        {
            var preset = GetDigitalPresetPositionEntity(PreSetLabelText);
            return preset != null && preset.ID == digitalPresetID;
        }

        public DigitalPresetPositionEntity GetDigitalPresetPositionEntity(string presetName)
        {
            if (string.IsNullOrEmpty(presetName))
            {
                return null;
            }
            return GetDigitalPresets().FirstOrDefault(p => p.Name == presetName);
        }

        internal IEnumerable<DigitalPresetPositionEntity> GetDigitalPresets()
        {
            var installation = InstallationManager.GetInstance().GetInstallation(InstallationID);
            var camera = installation?.EntityAgent.GetLightweightEntity(CameraID);
            if (camera == null)
            {
                return Enumerable.Empty<DigitalPresetPositionEntity>();
            }
            return camera.GetLogicalChildren()
                .Where(child => child != null && child.Type == EntityType.DigitalPreset)
                .Select(child => installation.EntityAgent.GetHeavyweightEntityByID<DigitalPresetPositionEntity>(child.ID))
                .Where(result => result.Result == Error.OK && result.ReturnValue != null)
                .Select(result => result.ReturnValue);
        }

        public void ApplyDigitalCameraPosition(long digitalPresetID)
        {
            ApplyDigitalCameraPosition(digitalPresetID, null);
        }

        /// <summary>
        /// Shows the stored digital preset, else the given position (dewarping or zoom); -1 and
        /// null leave the view as it is.
        /// </summary>
        public void ApplyDigitalCameraPosition(long digitalPresetID, DigitalPresetPosition digitalZoomPosition)
        {
            if (digitalPresetID > -1)
            {
                ZoomToDigitalPreset(digitalPresetID);
            }
            else if (digitalZoomPosition != null)
            {
                ZoomToPosition(digitalZoomPosition);
            }
        }

        public void ZoomToDigitalPreset(long id)
        {
            var preset = GetDigitalPresets().FirstOrDefault(p => p.ID == id);
            if (preset != null)
            {
                ZoomToDigitalPreset(preset);
            }
        }

        public void ZoomToDigitalPreset(DigitalPresetPositionEntity entity)
        {
            if (entity.DigitalPresetPosition != null)
            {
                ZoomToPosition(entity.DigitalPresetPosition);
            }
            PreSetLabelText = entity.Name;
        }

        private void ZoomToPosition(DigitalPresetPosition position)
        {
            if (position.DewarpingPosition != null)
            {
                CameraGridObject.RenderFacade?.SetDewarpingPositionAbsolute(position.DewarpingPosition);
            }
            else if (position.ZoomPosition != null)
            {
                ZoomToMatrix(position.ZoomPosition);
            }
        }

        /// <summary>The dewarping view of a fisheye camera, null for other cameras.</summary>
        public DewarpingPosition GetDewarpingPosition()
        {
            if (!CameraGridObject.VirtualPTZ)
            {
                return null;
            }
            return CameraGridObject.RenderFacade?.GetDewarpingOptions()?.DewarpingPosition;
        }

        public ZoomInfo GetZoomInfo()
        {
            return RenderWindowViewModel.GetAbsoluteZoom();
        }

        public void ZoomToMatrix(ZoomInfo info)
        {
            _digitalZoomCalculator.ZoomToMatrix(info);
        }

        public event Action<bool> DigitalZoomModeSwitchedEvent;

        public override void EnableDigitalZoom()
        {
            SetDigitalZoomMode(true);
        }

        /// <summary>Switches the mouse between digital zoom and PTZ.</summary>
        public void SetDigitalZoomMode(bool enabled)
        {
            if (IsDigitalZoomEnabled == enabled)
            {
                return;
            }
            StopContinuesPTZ();
            DigitalZoomModeSwitchedEvent?.Invoke(enabled);
            IsDigitalZoomEnabled = enabled;
        }

        public void ZoomToPoint(Point center, double factor)
        {
            ClearCurrentPreset();
            _digitalZoomCalculator.ZoomToPoint(center, factor);
        }

        /// <summary>Moves the zoomed picture to where the pointer dragged it.</summary>
        public void PanToPoint(Point point, Rect startRect)
        {
            ClearCurrentPreset();
            _digitalZoomCalculator.PanToPoint(point, startRect);
        }

        #endregion

        public override void Dispose()
        {
            IsDisposing = true;
            StopContinuesPTZ();
            if (IsAlarmRecording)
            {
                ToggleAlarmRecording();
            }
            CameraGridObject.StatusControlLock = null;
            CameraGridObject.ShowVideoWindow = null;
            RenderWindowViewModel.VideoImageSizeChanged = null;
            DigitalZoomModeSwitchedEvent = null;
            RenderVideoSizeChangedAction = null;
            base.Dispose();
            RenderWindowViewModel.Dispose();
            RenderView.Dispose();
        }
    }
}
