/*
 * Compares a camera's stored reference image with its live or archived picture and exposes the
 * result for WPF binding. Starting a camera opens two streams on it: a BGR stream for display and
 * a Y (grey) stream for analysis. Both deliver frames to SingleFrameCallback, which routes each
 * frame by its type. Y frames are scaled to 320×240, widened to three channels and passed to
 * ReferenceImageComparison, whose difference value colours the progress bar and a difference-only
 * overlay. BGR frames become LiveImage and track the archive position; the first one stops the
 * 3000 ms init timer and raises CameraInitialized. Changing IsLiveMode rebuilds the streams and
 * changing DesiredArchiveDateTime repositions them, while derived classes decide frame gating, the
 * size warning and what happens when a new reference is created.
 */
namespace SolneDor.Controls.ViewModels
{
    #region

    using System;
    using System.Reflection;
    using System.Timers;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;

    using Archive;


    using ArchiveMode;
    using Controls.ArchiveMode;

    using BusinessLogic;
    using BusinessLogic.Camera;
    using BusinessLogic.HeavyweightEntities;
    using ImageResources;
    using Media;
    using Media.GridObjects;
    using Media.ServerBasedMotionDetection;
    using TextResources;
    using Base;
    using Base.Configuration;
    using OemResources = SolneDor.ImageResources.OemResources;

    using Tuple = System.Tuple;
    using System.Drawing.Imaging;
    using Lanratra.Media.Contract.Interfaces;
    using Controls.Archive;
    using Int32 = System.Int32;
    using SolneDor.Base;

    #endregion

    /// <summary>
    ///     ViewModel for the ReferenceImageComparison
    /// </summary>
    public abstract class ReferenceImageComparisonViewModel : BaseViewModel, IDisposable
    {
        /// <summary>
        /// Target frame size for analysis. Y frames whose pixel count differs from 320 × 240 =
        /// 76800 are resized to it, and CreateDiffOnlyImage treats the difference mask as having
        /// these dimensions when scaling it to the live size.
        /// </summary>
        private const int DEST_WIDTH = 320;

        private const int DEST_HEIGHT = 240;

        #region Fields

        /// <summary>
        /// Installation the camera belongs to, used to look up the lightweight entity, the
        /// installation facade and the stored blob references.
        /// </summary>
        private readonly Guid _installationID;
        #region Fields

        /// <summary>
        /// BGR stream object. It is the display source and the source given to
        /// ReferenceImageCreator, and it is replaced whenever the stream is re-initialized.
        /// </summary>
        protected ICameraGridObject CameraGridObjectInstance;
        /// <summary>
        /// Second stream on the same camera delivering Y-plane frames for the comparison. In
        /// archive mode it is not played; JumpToDesiredArchiveDateTime requests single frames from
        /// it instead.
        /// </summary>
        protected ICameraGridObject CameraGridObjectYPlane;
        /// <summary>
        /// Counts analysed Y frames and is reset to zero by InitializeCamera.
        /// </summary>
        private long FrameCounter { get; set; }
        private LightweightEntity _cameraLightweightEntity;
        private HeavyweightEntity _cameraHeavyweightEntity;

        /// <summary>
        /// Latest BGR frame. It is null until the first frame arrives and is cleared by
        /// ShowOverlay, which disables reference image creation.
        /// </summary>
        public FilterImage LiveImage;

        /// <summary>
        /// Reference image as 3-channel data. When it is null, comparison and deletion are
        /// disabled.
        /// </summary>
        public FilterImage ReferenceImage;

        /// <summary>
        /// Coloured difference mask scaled to the live image size, shown instead of LiveImage while
        /// ShowDifferencesOnly is set.
        /// </summary>
        public FilterImage DifferenceOnlyImage;
        /// <summary>
        /// Set while a Y frame is processed and cleared in SingleFrameCallback's finally block, so
        /// it is reset even when processing throws; it is protected so derived classes can read it.
        /// </summary>
        protected bool CallbackBusy;

        private bool _isDisposed;

        /// <summary>
        /// True until the first BGR frame of the current stream is handled; that frame stops the
        /// init timer and raises CameraInitialized. InitializeCamera and InitializeStream reset it.
        /// </summary>
        private bool _isFirstFrame = true;

        /// <summary>
        /// System.Timers.Timer whose Elapsed runs on a thread-pool thread. InitializeStream arms it
        /// for 3000 ms; the first BGR frame, the timeout itself or Dispose stops it.
        /// </summary>
        private Timer _cameraInitTimer;

        /// <summary>
        /// Archive navigation wrapper around the BGR archive stream; it stays null until GetArchive
        /// creates it.
        /// </summary>
        private ArchiveCameraGridObject _archiveGridObject;

        #endregion

        #region Event Aggregation

        #endregion

        #region Properties

        /// <summary>
        /// Timestamp of the latest BGR frame while in archive mode; frames are not copied into it
        /// in live mode.
        /// </summary>
        private DateTime _actualArchiveDateTimeProperty;

        /// <summary>
        /// Archive position as a long in TimeConversion's format. 0 means not set: GetArchive then
        /// uses five seconds ago and DoJumpToDateTime starts the picker at now.
        /// </summary>
        private long _desiredArchiveDateTimeProperty;

        private int _diffCountMilliPercentProperty;

        private BitmapSource _displayLiveImageProperty;

        private BitmapSource _displayReferenceImageProperty;

        private bool _isArchiveEnabledProperty;

        private bool _isComparisonEnabledProperty;

        private bool _isLiveEnabledProperty;

        private bool _isLiveModeProperty;

        private DateTime _mediaDateTimeProperty;

        private Brush _progressBarColorProperty;

        private ReferenceImageComparison _referenceImageComparisonProperty;

        private ReferenceImageCreator _referenceImageCreatorProperty;

        private bool _showDifferencesOnlyProperty;
        /// <summary>
        /// Raised on a stream's first BGR frame, on the 3000 ms init timeout, or at once when live
        /// mode is toggled for a camera with no entity or a negative status. Handlers may therefore
        /// run on a timer or frame thread.
        /// </summary>
        public event Action<ReferenceImageComparisonViewModel> CameraInitialized;

        public ReferenceImageCreator ReferenceImageCreator
        {
            get
            {
                return _referenceImageCreatorProperty;
            }

            set
            {
                 SetProperty(ref _referenceImageCreatorProperty, value);
            }
        }

        public ReferenceImageComparison ReferenceImageComparison
        {
            get
            {
                return _referenceImageComparisonProperty;
            }

            set
            {
               SetProperty(ref _referenceImageComparisonProperty, value);
            }
        }

        /// <summary>
        ///     The displayed reference image.
        /// </summary>
        public BitmapSource DisplayReferenceImage
        {
            get
            {
                return _displayReferenceImageProperty;
            }

            set
            {
                 SetProperty(ref _displayReferenceImageProperty, value);
            }
        }

        /// <summary>
        ///     The displayed live/archive image.
        /// </summary>
        public BitmapSource DisplayLiveImage
        {
            get
            {
                return _displayLiveImageProperty;
            }

            set { SetProperty(ref _displayLiveImageProperty, value); }
        }

        public bool ShowDifferencesOnly
        {
            get
            {
                return _showDifferencesOnlyProperty;
            }

            set
            {
                // The display is refreshed only when the value actually changes.
                if (SetProperty(ref _showDifferencesOnlyProperty, value))
                {
                    OnShowDiffOnlyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Threshold compared against DifferenceMilliPercent. The constructor sets it to -1, so
        /// until it is set any difference of 0 or more turns the bar red.
        /// </summary>
        public int ThresholdSliderMilliPercent
        {
            get
            {
                return ThresholdSliderMilliPercentProperty;
            }

            set { SetProperty(ref ThresholdSliderMilliPercentProperty, value); }
        }

        public int ThresholdSliderMilliPercentProperty;

        public Brush ProgressBarColor
        {
            get
            {
                return _progressBarColorProperty;
            }

            set { SetProperty(ref _progressBarColorProperty, value); }
        }

        public int DiffCountMilliPercent
        {
            get
            {
                return _diffCountMilliPercentProperty;
            }

            set { SetProperty(ref _diffCountMilliPercentProperty, value); }
        }

        /// <summary>
        ///     Gets and sets checkBrowserLive Checkbox state
        /// </summary>
        public bool IsLiveMode
        {
            get
            {
                return _isLiveModeProperty;
            }

            set
            {
                // A change rebuilds both streams through OnIsLiveModePropertyChanged.
                if (SetProperty(ref _isLiveModeProperty, value))
                {
                    OnIsLiveModePropertyChanged();
                }
            }
        }

        public long DesiredArchiveDateTime
        {
            get
            {
                return _desiredArchiveDateTimeProperty;
            }

            set
            {
                // Each real change repositions the archive streams immediately. Setting the same
                // value again does nothing, so confirming an unchanged time in DoJumpToDateTime
                // requests no new frame.
                if (SetProperty(ref _desiredArchiveDateTimeProperty, value))
                {
                    JumpToDesiredArchiveDateTime();
                }
            }
        }

        /// <summary>
        ///     Contains the actual position in archive.
        /// </summary>
        public DateTime ActualArchiveDateTime
        {
            get
            {
                return _actualArchiveDateTimeProperty;
            }

            set { SetProperty(ref _actualArchiveDateTimeProperty, value); }
        }

        /// <summary>
        ///     Indicates if the comparison between images is possible.
        /// </summary>
        public bool IsComparisonEnabled
        {
            get
            {
                return _isComparisonEnabledProperty;
            }

            set { SetProperty(ref _isComparisonEnabledProperty, value); }
        }

        /// <summary>
        ///     Indicates if archive mode is possible.
        /// </summary>
        public bool IsArchiveEnabled
        {
            get
            {
                return _isArchiveEnabledProperty;
            }

            set { SetProperty(ref _isArchiveEnabledProperty, value); }
        }

        /// <summary>
        ///     Indicates if live mode is possible.
        /// </summary>
        public bool IsLiveEnabled
        {
            get
            {
                return _isLiveEnabledProperty;
            }

            set { SetProperty(ref _isLiveEnabledProperty, value); }
        }

        /// <summary>
        ///     Gets and sets reference image's time.
        /// </summary>
        public DateTime MediaDateTime
        {
            get
            {
                return _mediaDateTimeProperty;
            }

            set { SetProperty(ref _mediaDateTimeProperty, value); }
        }

        /// <summary>
        ///     Create reference image command
        /// </summary>
        public ICommand CreateReferenceImageCommand { get; private set; }

        /// <summary>
        ///     Delete reference image command
        /// </summary>
        public ICommand DeleteReferenceImageCommand { get; private set; }

        /// <summary>
        ///     Jump to a set archive time
        /// </summary>
        public ICommand JumpToDateTimeCommand { get; private set; }

        /// <summary>
        ///     Get the CameraHeavyweightEntity associated with this ViewModel
        /// </summary>
        /// <returns>Associated CameraHeavyweightEntity</returns>
        public HeavyweightEntity GetCameraHeavyweightEntity()
        {
            return _cameraHeavyweightEntity;
        }


        #endregion

        #endregion

        #region .Ctor

        /// <summary>
        /// Starts at MinValue so the first BGR frame always refreshes the button states.
        /// </summary>
        private DateTime _lastCheckForButtonEnabled = DateTime.MinValue;

        protected ReferenceImageComparisonViewModel(Guid installationID)
        {
            _installationID = installationID;

            // Goes through the property so SetProperty raises a change notification for the
            // slider.
            ThresholdSliderMilliPercent = -1;
            // Created once and reused for every stream start; only its Elapsed subscription is
            // added and removed.
            _cameraInitTimer = new Timer();

            // init
            DisplayReferenceImage = (BitmapSource)OemResources.BackgroundImageWaiting;
            DisplayLiveImage = (BitmapSource)OemResources.BackgroundImageWaiting;
            // The CanExecute predicates are re-evaluated only when CheckCreateAndDeleteEnabled
            // raises CanExecuteChanged.
            CreateReferenceImageCommand = new RelayCommand(DoCreateNewReferenceImage, IsCreateReferenceImageEnabled);
            DeleteReferenceImageCommand = new RelayCommand(DoDeleterefImage, IsDeleteReferenceImageEnabled);
            JumpToDateTimeCommand = new RelayCommand(DoJumpToDateTime);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Resets all images and counters, starts the stream for the current mode, then loads the
        /// stored reference. ReferenceImageComparison must exist before ShowReferenceImage calls
        /// LoadReferenceImage and Init on it. CheckIsArchiveEnabled runs last: if the user lacks
        /// the archive right while in archive mode, it sets IsLiveMode to true, which starts the
        /// stream again in live mode.
        /// </summary>
        public virtual void InitializeCamera(HeavyweightEntity cameraEntity, BusinessLogic.HeavyweightEntities.VideoClassification classification = null)
        {
            ReferenceImage = null;
            LiveImage = null;
            DifferenceOnlyImage = null;
            // Makes the first frame of the new stream raise CameraInitialized again.
            _isFirstFrame = true;
            FrameCounter = 0;
            _cameraHeavyweightEntity = cameraEntity;
            // Preset to true here; UpdateIsComparisonEnabled later sets it from whether a
            // reference image is present.
            IsComparisonEnabled = true;
            DisplayLiveImage = (BitmapSource)OemResources.BackgroundImageWaiting;
            DisplayReferenceImage = (BitmapSource)OemResources.BackgroundImageWaiting;
            InitializeStream(classification);
            // Fetched after InitializeStream, so the button checks inside InitializeStream still
            // see the previous entity or null.
            _cameraLightweightEntity = InstallationManager.GetLightweightEntity(_installationID, cameraEntity.ID);
            ReferenceImageComparison = new ReferenceImageComparison(_cameraLightweightEntity);
            ShowReferenceImage();
            CheckCreateAndDeleteEnabled();
            CheckIsArchiveEnabled();
        }

        /// <summary>
        /// Guarded by _isDisposed so repeated calls do nothing. Each grid object is stopped if
        /// playing, detached from SingleFrameCallback and disposed. The init timer is stopped with
        /// its handler removed, which has no effect when done a second time.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            // Disposed before the BGR stream it wraps.
            _archiveGridObject?.Dispose();

            if (CameraGridObjectInstance != null)
            {
                if (CameraGridObjectInstance.IsPlaying)
                {
                    CameraGridObjectInstance.Stop();
                }
                CameraGridObjectInstance.DeregisterForDecodedFrames(SingleFrameCallback);
                CameraGridObjectInstance.Dispose();
                StopTimeoutTimer();
            }

            if (CameraGridObjectYPlane != null)
            {
                if (CameraGridObjectYPlane.IsPlaying)
                {
                    CameraGridObjectYPlane.Stop();
                }
                CameraGridObjectYPlane.DeregisterForDecodedFrames(SingleFrameCallback);
                CameraGridObjectYPlane.Dispose();
                StopTimeoutTimer();
            }
            _isDisposed = true;
        }
        #endregion



        #region Methods

        /// <summary>
        /// Removing the handler keeps a later timeout from firing for a replaced or disposed
        /// stream; removing a handler that is not subscribed has no effect.
        /// </summary>
        private void StopTimeoutTimer()
        {
            _cameraInitTimer.Stop();
            _cameraInitTimer.Elapsed -= OnCameraInitializeTimeOut;
        }

        /// <summary>
        /// Moves both archive streams to DesiredArchiveDateTime. The BGR stream moves through the
        /// archive wrapper, and the Y stream is asked for one frame that is delivered to
        /// SingleFrameCallback. Each call is skipped when its object is null.
        /// </summary>
        public void JumpToDesiredArchiveDateTime()
        {
            if (_archiveGridObject != null)
            {
                _archiveGridObject.Goto(GotoMode.GotoExactArchiveFrame, DesiredArchiveDateTime, 1);
            }

            if (CameraGridObjectYPlane != null)
            {
                CameraGridObjectYPlane.RequestArchiveFrame(SingleFrameCallback, MediaFrameTargetFormat.YPlaneTargetFormat, GotoMode.GotoExactArchiveFrame, DesiredArchiveDateTime);
            }
        }

        /// <summary>
        /// Builds a creator on the current BGR stream and starts it. The finished image comes back
        /// through FinishReferenceImageCreation, which the derived class implements, while the
        /// reference display shows the waiting image.
        /// </summary>
        protected virtual void DoCreateNewReferenceImage(object obj)
        {
            ReferenceImageCreator = new ReferenceImageCreator(CameraGridObjectInstance, _installationID);
            ReferenceImageCreator.StartReferenceImageCreation();
            ReferenceImageCreator.Finished += FinishReferenceImageCreation;
            DisplayReferenceImage = (BitmapSource)OemResources.BackgroundImageWaiting;
        }

        /// <summary>
        /// Returns true only when the user answers Yes; any other answer returns false.
        /// DoDeleterefImage does not call it itself.
        /// </summary>
        protected bool DeleteRefImageConfirmed()
        {
            if (VmsDialogs.ShowQuestion(Resource1.WarningDeleteReferenceImage, "", false) != VmsDialogResult.Yes)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Removes this camera's stored reference relation, then clears the in-memory reference so
        /// comparison and deletion become disabled.
        /// </summary>
        protected virtual void DoDeleterefImage(object param)
        {
            new BlobEntityRelationManager(InstallationManager.GetInstance()).ClearReferences(_installationID, _cameraLightweightEntity.ID, BlobEntityRelationType.ReferenceImage);
            DisplayReferenceImage = (BitmapSource)OemResources.BackgroundImageWaiting;
            ReferenceImage = null;
            MediaDateTime = DateTime.MinValue;
            CheckCreateAndDeleteEnabled();
            UpdateIsComparisonEnabled();
        }

        /// <summary>
        /// Single entry point for decoded frames from both streams. Exceptions are logged with
        /// their message only and not rethrown, so one bad frame does not stop delivery.
        /// </summary>
        protected void SingleFrameCallback(MediaFrame mediaFrame)
        {
            try
            {
                ProcessFrame(mediaFrame);
            }
            catch (Exception ex)
            {
                Log.Warn(nameof(SingleFrameCallback), @"Unable to process frame. Exception: " + ex.Message);
            }
            finally
            {
                CallbackBusy = false;
            }
        }

        /// <summary>
        /// Loads the stored reference and its media time. On any result other than Error.OK only
        /// MediaDateTime is reset; ReferenceImage keeps its current value, which InitializeCamera
        /// has already cleared.
        /// </summary>
        protected void ShowReferenceImage()
        {
            MethodResult<Tuple<System.Drawing.Image, long>> res = ReferenceImageComparison.LoadReferenceImage();

            if (res.Result != Error.OK)
            {
                Log.Info("ShowReferenceImage", "Cannot get reference image: " + res.Result);
                MediaDateTime = DateTime.MinValue;
                return;
            }

            System.Drawing.Image img = res.ReturnValue.Item1;
            long time = res.ReturnValue.Item2;

            // Create 24bit BGR Byte Array from Image
            FilterImage data = new FilterImage(ImageProcessing.ConvertImageToBgrByteArray((System.Drawing.Image)img.Clone()), img.Width, img.Height, 3);
            // Hands over the 3-channel data and the raw media time; SetReferenceImage converts the
            // time and sets the comparison baseline.
            SetReferenceImage(data, time);
        }

        /// <summary>
        /// Comparison is possible exactly when a reference image is held.
        /// </summary>
        protected void UpdateIsComparisonEnabled()
        {
            IsComparisonEnabled = ReferenceImage != null;
        }

        /// <summary>
        /// Installs a reference image by updating the display copy, timestamp, comparison baseline
        /// and command states together. ReferenceImageComparison must already be set.
        /// </summary>
        protected void SetReferenceImage(FilterImage data, long mediaTime)
        {
            ReferenceImage = data;
            DisplayReferenceImage = ImageProcessing.ConvertFilterImageBitmapSource(data);
            MediaDateTime = TimeConversion.LongToDateTime(mediaTime);
            ReferenceImageComparison.Init(data);
            CheckCreateAndDeleteEnabled();
            UpdateIsComparisonEnabled();
        }

        protected virtual void OnDesiredArchiveTimeChanged()
        {
            JumpToDesiredArchiveDateTime();
        }

        /// <summary>
        ///     Change the datasource for the image box, between the special display image and the live best shot.
        /// </summary>
        private void OnShowDiffOnlyPropertyChanged()
        {
            ShowCurrentImage();
        }

        /// <summary>
        ///     when IsLiveModePropertyChanged jump to the desiredArchiveDate and request this image
        /// </summary>
        private void OnIsLiveModePropertyChanged()
        {
            // A camera with no entity or a status below zero gets no stream; CameraInitialized is
            // raised instead so waiting callers can continue.
            if (_cameraLightweightEntity != null && _cameraLightweightEntity.Status >= 0)
            {
                InitializeStream();
            }
            else
            {
                CameraInitialized?.Invoke(this);
            }
        }

        /// <summary>
        /// Analysis path for Y frames. For example, a 640×480 frame has 307200 pixels rather than
        /// 76800, so it is resized to 320×240, and the grey plane is then widened to 320*240*3 =
        /// 230400 bytes. Nothing is analysed while IsComparisonEnabled is false.
        /// </summary>
        private void ProcessFrameYPlane(MediaFrame mediaFrame)
        {
            if (IsComparisonEnabled)
            {
                if (mediaFrame.Width * mediaFrame.Height != DEST_WIDTH * DEST_HEIGHT)
                {
                    ImageProcessing.ResizeMediaFrameWithoutCopy(ref mediaFrame, DEST_WIDTH, DEST_HEIGHT);
                }

                byte[] convertedData = new byte[mediaFrame.Width * mediaFrame.Height * 3];

                // convert to bgr frame always, because analyse method expect bgr
                ImageProcessing.ConvertArrayFromGreySingleToGrey3Channel(mediaFrame.DataArray, convertedData, mediaFrame.Width, mediaFrame.Height);
                mediaFrame.DataArray = convertedData;
                FrameCounter++;
                // A copy is analysed, so the comparison does not share this frame's buffer.
                ReferenceImageComparison.AnalyzeEqual(mediaFrame.GetCopy() );

                DiffCountMilliPercent = ReferenceImageComparison.DifferenceMilliPercent;

                // For example, a difference of 1500 with the slider at 1000 shows red; a
                // difference of exactly 1000 is not greater, so it shows green.
                bool showRed = ReferenceImageComparison.DifferenceMilliPercent > ThresholdSliderMilliPercent;
                ProgressBarColor = showRed ? Brushes.Red : Brushes.Green;

                // The overlay is rebuilt for every analysed frame so it follows the latest
                // comparison. It is only shown here in difference-only mode, because otherwise
                // ProcessFrameBgr shows the live image.
                CreateDiffOnlyImage(showRed);
                if (ShowDifferencesOnly)
                {
                    ShowCurrentImage();
                }
            }

            CallbackBusy = false;
        }

        /// <summary>
        /// Display path for BGR frames. It stores LiveImage, takes the archive position from the
        /// frame timestamp, handles first-frame initialization and refreshes the picture.
        /// </summary>
        private void ProcessFrameBgr(MediaFrame mediaFrame)
        {
            LiveImage = new FilterImage(mediaFrame);
            if (!IsLiveMode)
            {
                DateTime callbackTime = TimeConversion.LongToDateTime(mediaFrame.TimeStamp);
                ActualArchiveDateTime = callbackTime;
            }

            // Limits the command and comparison checks, which query rights and blob references, to
            // at most one run per 2 ms.
            if (DateTime.Now - _lastCheckForButtonEnabled > TimeSpan.FromMilliseconds(2))
            {
                CheckCreateAndDeleteEnabled();
                UpdateIsComparisonEnabled();
                _lastCheckForButtonEnabled = DateTime.Now;
            }

            bool FireInitializedCall = false;

            if (_isFirstFrame)
            {
                FireInitializedCall = true;

                // Raised only on the first frame, when both images exist but comparison is
                // disabled.
                if (!IsComparisonEnabled && ReferenceImage != null && LiveImage != null)
                {
                    SetWarningImagesHaveDifferentSize();
                }

                _isFirstFrame = false;
            }

            // Camera was initialized but no reference image is available
            if (ReferenceImage == null)
            {
                // Without a reference there is nothing to compare, so the live frame is shown
                // directly.
                CallbackBusy = false;                
                DisplayLiveImage = ImageProcessing.ConvertFilterImageBitmapSource(LiveImage);
            }

            if (FireInitializedCall)
            {
                // Stops the timer once a real frame has arrived, so the timeout cannot raise
                // CameraInitialized a second time.
                _cameraInitTimer.Stop();
                _cameraInitTimer.Elapsed -= OnCameraInitializeTimeOut;
                CameraInitialized?.Invoke(this);

            }

            // Gives difference-only mode an image after a stream restart, in the colour the bar
            // last showed.
            if (DifferenceOnlyImage == null)
            {
                CreateDiffOnlyImage(ProgressBarColor == Brushes.Red);
            }

            if (!ShowDifferencesOnly)
            {
                ShowCurrentImage();
            }
        }
        /// <summary>
        /// Called when a ReferenceImageCreator finishes, with the new 3-channel image and its media
        /// time.
        /// </summary>
        protected abstract void FinishReferenceImageCreation(FilterImage data, long mediaTime);

        /// <summary>
        /// Routes frames by type. Y frames go to analysis only when the derived class reports
        /// readiness, so other Y frames are dropped; every other type goes to the display path.
        /// Frames without data are ignored.
        /// </summary>
        private void ProcessFrame(MediaFrame mediaFrame)
        {
            if (mediaFrame.FrameData == null)
            {
                return;
            }

            if (mediaFrame.FrameType == FrameType.Y)
            {
                if (IsReadyForNextFrame())
                {
                    CallbackBusy = true;
                    ProcessFrameYPlane(mediaFrame);
                    CallbackBusy = false;
                }
            }
            else
            {
                ProcessFrameBgr(mediaFrame);
            }
        }

        /// <summary>
        /// Gate for Y-frame analysis, implemented by the derived class.
        /// </summary>
        protected abstract bool IsReadyForNextFrame();
        /// <summary>
        /// Called on the first BGR frame when comparison is disabled even though the live and
        /// reference images both exist.
        /// </summary>
        protected abstract void SetWarningImagesHaveDifferentSize();

        /// <summary>
        /// Colours the comparison mask red or green and scales it from 320×240 to the live size;
        /// for example, a 640×360 live image gives 640*360*3 = 691200 bytes. Nothing changes when
        /// the comparison, its mask or LiveImage is missing.
        /// </summary>
        private void CreateDiffOnlyImage(bool showRedPixel)
        {
            System.Drawing.Color diffColor = showRedPixel ? System.Drawing.Color.Red : System.Drawing.Color.Green;
            if (ReferenceImageComparison != null && ReferenceImageComparison.Mask != null && LiveImage != null)
            {
                byte[] resizedData = ImageProcessing.ResizeByteArray(ImageProcessing.CreateDifferenceImage(ReferenceImageComparison.Mask, diffColor), DEST_WIDTH, DEST_HEIGHT, LiveImage.Width, LiveImage.Height, 3);
                DifferenceOnlyImage = new FilterImage(resizedData, LiveImage.Width, LiveImage.Height, 3);
            }
        }

        /// <summary>
        /// Chooses what DisplayLiveImage shows: the difference image when difference-only mode is
        /// on and a mask exists, otherwise the live frame. If the chosen image is null, the display
        /// is left unchanged.
        /// </summary>
        private void ShowCurrentImage()
        {
            if (ReferenceImageComparison == null)
            {
                return;
            }

            if (ShowDifferencesOnly && ReferenceImageComparison.Mask != null)
            {
                if (DifferenceOnlyImage == null)
                {
                    return;
                }

                DisplayLiveImage = ImageProcessing.ConvertFilterImageBitmapSource(DifferenceOnlyImage);
            }
            else
            {
                if (LiveImage == null)
                {
                    return;
                }

                DisplayLiveImage = ImageProcessing.ConvertFilterImageBitmapSource(LiveImage);
            }
        }

        /// <summary>
        /// Opens a time picker at the current desired time, or at now when none is set. A confirmed
        /// time must not lie in the future or be older than the user's archive restriction. Only
        /// then is DesiredArchiveDateTime set, which moves both streams.
        /// </summary>
        private void DoJumpToDateTime(object obj)
        {
            TimeViewModel timeViewModel = new TimeViewModel();

            if (DesiredArchiveDateTime == 0)
            {
                timeViewModel.Time.Value = DateTime.Now;
            }
            else
            {
                timeViewModel.Time.Value = TimeConversion.LongToDateTime(DesiredArchiveDateTime);
            }

            timeViewModel.Init(ConfigurationManager.Conf.TimeViewBounds);
            TimeView timeView = new TimeView
            {
                DataContext = timeViewModel
            };

            bool? result = VmsDialogs.ShowDialogCenteredOnOwner(VmsDialogs.OwnerWindow, timeView);


            InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(_installationID);
            // A restriction that is a non-negative long is read as milliseconds; anything else,
            // including a missing installation, means no limit. For example, 3600000 gives one
            // hour: a time two hours back is refused with a message showing 60 minutes, while 30
            // minutes back is accepted.
            TimeSpan timeViewLimitAfter = installation?.AuthAgent.GetCurrentUserArchiveRestriction() is long last &&
                    last >= 0L 
                        ? TimeSpan.FromMilliseconds(last) 
                        : TimeSpan.MaxValue;


            if(result.HasValue && result.Value)
            {
                if (DateTime.Compare(timeViewModel.Time.Value, DateTime.Now) <= 0)
                {
                    if (DateTime.Now - timeViewModel.Time.Value > timeViewLimitAfter)
                    {
                        VmsDialogs.ShowInfo(Resource1.ArchiveDirectinput_InvalidTimeInput, string.Format(Resource1.ArchiveDirectinput_RestrictionDescription, (long) timeViewLimitAfter.TotalMinutes));
                    }
                    else
                    {
                        DesiredArchiveDateTime = TimeConversion.DateTimeToLong(timeViewModel.Time.Value);
                    }
                }
                else
                {
                    VmsDialogs.ShowInfo(Resource1.ArchiveDirectinput_InvalidTimeInput, Resource1.ArchiveDirectinput_TimeInFutureDescription);
                }
            }

            ShowCurrentImage();
        }

        /// <summary>
        /// Starts the stream for the current mode, arms the 3000 ms init timeout and refreshes the
        /// command states. Called from InitializeCamera and whenever IsLiveMode changes.
        /// </summary>
        private void InitializeStream(BusinessLogic.HeavyweightEntities.VideoClassification classification = null)
        {
            _isFirstFrame = true;
            if (IsLiveMode)
            {
                GetLiveStream(classification);
            }
            else
            {
                GetArchive(classification);
            }

            // Removed again by the first frame, the timeout or StopTimeoutTimer.
            _cameraInitTimer.Elapsed += OnCameraInitializeTimeOut;
            _cameraInitTimer.Interval = 3000;
            _cameraInitTimer.Start();
            CheckCreateAndDeleteEnabled();
            UpdateIsComparisonEnabled();
        }

        /// <summary>
        /// Runs on a timer thread when no BGR frame arrived within 3000 ms. It logs a warning and
        /// still raises CameraInitialized so waiting callers continue.
        /// </summary>
        private void OnCameraInitializeTimeOut(object sender, ElapsedEventArgs e)
        {
            _cameraInitTimer.Stop();
            _cameraInitTimer.Elapsed -= OnCameraInitializeTimeOut;
            Log.Warn("OnCameraInitializeTimeOut", "Unable to initialize camera, no live images available.");

            CameraInitialized?.Invoke(this);
        }

        /// <summary>
        ///     Initialize the Live stream
        /// </summary>
        private void GetLiveStream(BusinessLogic.HeavyweightEntities.VideoClassification classification = null)
        {
            // Nothing is started before a camera entity has been set.
            if (_cameraHeavyweightEntity == null)
            {
                return;
            }

            // Any existing BGR and Y objects are stopped and disposed. Two new ones are then
            // created, played and registered with SingleFrameCallback, one for BGR and one for Y
            // frames, both at DEST_WIDTH. A given classification is applied to both.
            if (CameraGridObjectInstance != null)
            {
                CameraGridObjectInstance.Stop();
                CameraGridObjectInstance.Dispose();
            }

            // initialize bgr live stream
            CameraGridObjectInstance = new CameraGridObjectImpl(_cameraHeavyweightEntity) { IgnoreUserRights = false };
            CameraGridObjectInstance.Init();
            CameraGridObjectInstance.Play();
            CameraGridObjectInstance.RegisterForDecodedFrames(SingleFrameCallback,
                new MediaFrameTargetFormat(FrameType.BGR24Image, DEST_WIDTH, 75000));

            CameraGridObjectInstance.ShowTrackingData = false;
            CameraGridObjectInstance.SetFramerate(new CamSettings<int>(2000, 2000, 2000), new CamSettings<Base.StreamingMode>(Base.StreamingMode.Disabled, Base.StreamingMode.Disabled, Base.StreamingMode.Disabled));

            if (classification != null)
            {
                CameraGridObjectInstance.SetAlternativeVideoClassification(classification.ID);
            }

            // init Yplane live stream
            if (CameraGridObjectYPlane != null)
            {
                CameraGridObjectYPlane.Stop();
                CameraGridObjectYPlane.Dispose();
            }

            CameraGridObjectYPlane = new CameraGridObjectImpl(_cameraHeavyweightEntity) { IgnoreUserRights = false };
            CameraGridObjectYPlane.Init();
            CameraGridObjectYPlane.Play();
            CameraGridObjectYPlane.RegisterForDecodedFrames(SingleFrameCallback,
                new MediaFrameTargetFormat(FrameType.Y, DEST_WIDTH, 75000));

            CameraGridObjectYPlane.ShowTrackingData = false;
            CameraGridObjectYPlane.SetFramerate(new CamSettings<int>(2000, 2000, 2000), new CamSettings<Base.StreamingMode>(Base.StreamingMode.Disabled, Base.StreamingMode.Disabled, Base.StreamingMode.Disabled));

            if (classification != null)
            {
                CameraGridObjectYPlane.SetAlternativeVideoClassification(classification.ID);
            }
        }

        /// <summary>
        ///     Initialize the archive stream
        /// </summary>
        private void GetArchive(VideoClassification classification = null)
        {
            // Nothing is started before a camera entity has been set.
            if (_cameraHeavyweightEntity == null)
            {
                return;
            }

            if (CameraGridObjectInstance != null)
            {
                CameraGridObjectInstance.ShowOverlay = null;
                CameraGridObjectInstance.Stop();
                CameraGridObjectInstance.Dispose();
            }

            // The BGR archive stream gets ShowOverlay as its overlay callback. The previous
            // archive wrapper is disposed and rebuilt around the new object, together with the
            // camera's archive time restriction.
            CameraGridObjectInstance = new CameraGridObjectImpl(_cameraHeavyweightEntity, StreamMode.Archive) { IgnoreUserRights = false };
            CameraGridObjectInstance.ShowOverlay = ShowOverlay;
            CameraGridObjectInstance.Init();
            _archiveGridObject?.Dispose();
            _archiveGridObject = new ArchiveCameraGridObject(
                CameraGridObjectInstance,
                new MediaSourceAgent(CameraGridObjectInstance.InstallationID, CameraGridObjectInstance.Entity.ID),
                new ArchiveTimeRestrictionCheck(_cameraLightweightEntity));
            //if user left ArchiveMode without closing ReferenceImageViewModel desiredArchiveDate has been changed to entry time
            // so it has to be set to 5 seconds ago to load an archived frame
            if (DesiredArchiveDateTime == 0)
            {
                // Assigning this property already triggers a jump through its setter, against the
                // new archive wrapper.
                DesiredArchiveDateTime = TimeConversion.NowAsLong - 5000;
            }

            // Initialize the Archive
            JumpToDesiredArchiveDateTime();

            // Frames from the BGR archive stream reach the same callback as live frames and update
            // ActualArchiveDateTime.
            CameraGridObjectInstance.RegisterForDecodedFrames(SingleFrameCallback,
                new MediaFrameTargetFormat(FrameType.BGR24Image, DEST_WIDTH, 75000));

            CameraGridObjectInstance.ShowTrackingData = false;

            if (classification != null)
            {
                CameraGridObjectInstance.SetAlternativeVideoClassification(classification.ID);
            }

            if (CameraGridObjectYPlane != null)
            {
                CameraGridObjectYPlane.Stop();
                CameraGridObjectYPlane.Dispose();
            }

            // The archive Y object is initialized but not played; its frames arrive only through
            // RequestArchiveFrame in JumpToDesiredArchiveDateTime.
            CameraGridObjectYPlane = new CameraGridObjectImpl(_cameraHeavyweightEntity, StreamMode.Archive) { IgnoreUserRights = false };
            CameraGridObjectYPlane.Init();
            CameraGridObjectYPlane.RegisterForDecodedFrames(SingleFrameCallback,
                new MediaFrameTargetFormat(FrameType.Y, DEST_WIDTH, 75000));

            CameraGridObjectYPlane.ShowTrackingData = false;

            if (classification != null)
            {
                CameraGridObjectYPlane.SetAlternativeVideoClassification(classification.ID);
            }

            // DesiredArchiveDateTime was set, but initialization may not have finished at this point.. so jump to specified frame again
            JumpToDesiredArchiveDateTime();
        }

        /// <summary>
        ///     Place holder overlay needed to remove overlay from SolneDor.Media
        /// </summary>
        private void ShowOverlay(ImageOverlay overlay, Uri uri, SolneDor.Base.Error error)
        {
            // Change Display image to stream displayed... may change in future
            LiveImage = null;
            ((RelayCommand)CreateReferenceImageCommand).FireCanExecuteChanged();

            // Posts the update to the dispatcher of the calling thread with BeginInvoke and shows
            // the image at the given uri. Clearing LiveImage first makes the create command report
            // disabled.
            Dispatcher.CurrentDispatcher.BeginInvoke(new Func<BitmapSource>(() => DisplayLiveImage = new BitmapImage(uri)));
        }

        /// <summary>
        /// Reads the user's archive and live rights for the camera; without an entity, both are
        /// false.
        /// </summary>
        private void CheckIsArchiveEnabled()
        {
            bool IsArchiveAllowed;
            bool IsLiveAllowed;
            if (_cameraLightweightEntity == null)
            {
                IsArchiveAllowed = false;

                IsLiveAllowed = false;
            }
            else
            {
                IsArchiveAllowed = _cameraLightweightEntity.CurrentUserHasRight(RightType.Archive);

                IsLiveAllowed = _cameraLightweightEntity.CurrentUserHasRight(RightType.Live);
            }

            // Forcing live mode runs the IsLiveMode setter, which restarts the stream.
            if (!IsArchiveAllowed && !IsLiveMode)
            {
                IsLiveMode = true; // Use live mode when no archive right is given
            }

            IsArchiveEnabled = IsArchiveAllowed;

            IsLiveEnabled = IsLiveAllowed;
        }

        /// <summary>
        /// Creation needs a camera entity, a valid live frame and the ModelExecution right.
        /// </summary>
        private bool IsCreateReferenceImageEnabled(object state)
        {
            if (_cameraLightweightEntity == null)
            {
                return false;
            }

            if (LiveImage == null || !LiveImage.IsValid())
            {
                return false; // Cannot create a reference image from nothing
            }

            return _cameraLightweightEntity.CurrentUserHasRight(RightType.ModelExecution);
        }

        /// <summary>
        /// Deletion needs the ModelExecution right, a loaded reference and a stored reference
        /// relation. The relation lookup runs on every evaluation, after the cheaper checks have
        /// passed.
        /// </summary>
        private bool IsDeleteReferenceImageEnabled(object state)
        {
            if (_cameraLightweightEntity == null ||
                !_cameraLightweightEntity.CurrentUserHasRight(RightType.ModelExecution) ||
                ReferenceImage == null)
            {
                return false;
            }

            return new BlobEntityRelationManager(InstallationManager.GetInstance()).HasReference(_installationID, _cameraLightweightEntity.ID, BlobEntityRelationType.ReferenceImage);
        }

        /// <summary>
        /// Raises CanExecuteChanged for both commands so bound buttons re-query their predicates.
        /// </summary>
        private void CheckCreateAndDeleteEnabled()
        {
            CheckIsCreateReferenceImageEnabled();
            CheckIsDeleteReferenceImageEnabled();
        }

        private void CheckIsCreateReferenceImageEnabled()
        {
            // When called from a thread without access, it re-invokes itself through DelegateUtils
            // and returns, because WPF command notifications must be raised on the dispatcher
            // thread.
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(CheckIsCreateReferenceImageEnabled);
                return;
            }

            ((RelayCommand)CreateReferenceImageCommand).FireCanExecuteChanged();
        }

        private void CheckIsDeleteReferenceImageEnabled()
        {
            // Same thread handling as CheckIsCreateReferenceImageEnabled.
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(CheckIsDeleteReferenceImageEnabled);
                return;
            }

            ((RelayCommand)DeleteReferenceImageCommand).FireCanExecuteChanged();
        }

        /// <summary>
        /// Logger named after the declaring type, found by reflection; it is static, so all
        /// instances share it.
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion
    }
}
