/*
 * Backs the configuration page for server-side tampering detection on video sources. It exposes
 * the enable flag and the threshold as multi-source config view models, and it shows a live image,
 * a reference image and a difference image. UpdateViewModel loads both settings from
 * MultipleVideoSources and caches the threshold, and UpdateEntity writes them back. PageShow
 * passes the cached threshold to a TamperingDetectionEx instance and loads a stored reference
 * image; for a single source it also subscribes SingleFrameCallback to decoded frames. Each frame
 * then runs through the detector, and its results land in dependency properties that the view
 * binds to.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.Archive;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.ImageResources;
using SolneDor.Media;
using SolneDor.Media.ServerBasedMotionDetection;
using SolneDor.TextResources;
using SolneDor.Media.GridObjects;
using OemResources = SolneDor.ImageResources.OemResources;

namespace SolneDor.ConfigurationUI
{
    public class VcaServerBasedTamperingConfigPageViewModel : VSConfigPageViewModel
    {
        /// <summary>
        /// Logger for this class, taken from the declaring type of the running method.
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Created once in PageShow for the single selected source, hidden in PageHide and disposed
        /// in Dispose.
        /// </summary>
        private GridObjectViewModel _gridObjectVM;

        /// <summary>
        /// Set from outside before use; UpdateViewModel dereferences it without a null check, while
        /// UpdateEntity and FirstVideoChannel check it for null.
        /// </summary>
        public IMultiVideoSourceConfiguration MultipleVideoSources;
        /// <summary>
        /// Must be assigned before UpdateViewModel, which calls it first to create any missing
        /// server-based motion detection channels and triggers.
        /// </summary>
        public VcaServerSideOperationsConfigPageViewModel ServerSideOperationsConfigPageViewModel;
        private Guid _installationID;
        /// <summary>
        /// Threshold cached by UpdateViewModel and reapplied to the detector in PageShow, which may
        /// create the detector anew.
        /// </summary>
        private int _tempThresholdValue;

        #region Image Show

        /// <summary>
        /// Reads made off the UI thread block on Dispatcher.Invoke. Writes made off it are queued
        /// with BeginInvoke and return at once, so the new value is visible only after the
        /// dispatcher runs. The image and threshold properties below follow the same pattern.
        /// </summary>
        public bool ShowEdgeWarning
        {
            get
            {
                if (!CheckAccess())
                    return (bool)Dispatcher.Invoke(new Func<bool>(() => ShowEdgeWarning));
                return (bool)GetValue(ShowEdgeWarningProperty);
            }
            set
            {
                if (!CheckAccess())
                {
                    Dispatcher.BeginInvoke(new Action(() => ShowEdgeWarning = value));
                    return;
                }
                SetValue(ShowEdgeWarningProperty, value);
            }
        }

        public static readonly DependencyProperty ShowEdgeWarningProperty = DependencyProperty.Register("ShowEdgeWarning", typeof(bool), typeof(VcaServerBasedTamperingConfigPageViewModel), new UIPropertyMetadata(false));

        public bool ShowLiveImage
        {
            get
            {
                if (!CheckAccess())
                    return (bool)Dispatcher.Invoke(new Func<bool>(() => ShowLiveImage));
                return (bool)GetValue(ShowLiveImageProperty);
            }
            set
            {
                if (!CheckAccess())
                {
                    Dispatcher.BeginInvoke(new Action(() => ShowLiveImage = value));
                    return;
                }
                SetValue(ShowLiveImageProperty, value);
            }
        }

        public static readonly DependencyProperty ShowLiveImageProperty = DependencyProperty.Register("ShowLiveImage", typeof(bool), typeof(VcaServerBasedTamperingConfigPageViewModel), new UIPropertyMetadata(false, OnShowLiveImageChange));
        /// <summary>
        /// Static change callback that forwards to the instance hook below.
        /// </summary>
        private static void OnShowLiveImageChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ((VcaServerBasedTamperingConfigPageViewModel)source).OnShowLiveImageChange();
        }
        /// <summary>
        /// Empty hook; a derived class can override it to react when ShowLiveImage changes.
        /// </summary>
        protected virtual void OnShowLiveImageChange()
        {
        }

        /// <summary>
        /// Tampering value as a whole-number percentage, set by SingleFrameCallback; it is 0 when
        /// edge comparison is used.
        /// </summary>
        public int CountPixelDiff
        {
            get
            {
                if (!CheckAccess())
                    return (int)Dispatcher.Invoke(new Func<int>(() => CountPixelDiff));
                return (int)GetValue(ContPixelDiffProperty);
            }
            set
            {
                if (!CheckAccess())
                {
                    Dispatcher.BeginInvoke(new Action(() => CountPixelDiff = value));
                    return;
                }
                SetValue(ContPixelDiffProperty, value);
            }
        }

        public static readonly DependencyProperty ContPixelDiffProperty =
            DependencyProperty.Register("CountPixelDiff", typeof(int), typeof(VcaServerBasedTamperingConfigPageViewModel), new UIPropertyMetadata(0));

        public BitmapSource LiveImage
        {
            get
            {
                if (!CheckAccess())
                    return (BitmapSource)Dispatcher.Invoke(new Func<BitmapSource>(() => LiveImage));
                return (BitmapSource)GetValue(LiveImageProperty);
            }
            set
            {
                if (!CheckAccess())
                {
                    Dispatcher.BeginInvoke(new Action(() => LiveImage = value));
                    return;
                }
                SetValue(LiveImageProperty, value);
            }
        }


        public static readonly DependencyProperty LiveImageProperty =
            DependencyProperty.Register("LiveImage", typeof(BitmapSource), typeof(VcaServerBasedTamperingConfigPageViewModel));

        public BitmapSource DiffImage
        {
            get
            {
                if (!CheckAccess())
                    return (BitmapSource)Dispatcher.Invoke(new Func<BitmapSource>(() => DiffImage));
                return (BitmapSource)GetValue(DiffImageProperty);
            }
            set
            {
                if (!CheckAccess())
                {
                    Dispatcher.BeginInvoke(new Action(() => DiffImage = value));
                    return;
                }
                SetValue(DiffImageProperty, value);
            }
        }


        public static readonly DependencyProperty DiffImageProperty =
            DependencyProperty.Register("DiffImage", typeof(BitmapSource), typeof(VcaServerBasedTamperingConfigPageViewModel));

        public BitmapSource ReferenceImage
        {
            get
            {
                if (!CheckAccess())
                    return (BitmapSource)Dispatcher.Invoke(new Func<BitmapSource>(() => ReferenceImage));
                return (BitmapSource)GetValue(ReferenceImageProperty);
            }
            set
            {
                if (!CheckAccess())
                {
                    Dispatcher.BeginInvoke(new Action(() => ReferenceImage = value));
                    return;
                }
                SetValue(ReferenceImageProperty, value);
            }
        }

        public static readonly DependencyProperty ReferenceImageProperty =
            DependencyProperty.Register("ReferenceImage", typeof(BitmapSource), typeof(VcaServerBasedTamperingConfigPageViewModel));
        #endregion

        public bool EnablePage
        {
            get { return (bool)GetValue(EnablePageProperty); }
            set { SetValue(EnablePageProperty, value); }
        }

        public static readonly DependencyProperty EnablePageProperty =
            DependencyProperty.Register("EnablePage", typeof(bool), typeof(VcaServerBasedTamperingConfigPageViewModel), new UIPropertyMetadata(false));

        /// <summary>
        /// Returns null when no configuration is attached or when more than one source is selected.
        /// Otherwise it returns the element at index 0, so per-channel features such as the frame
        /// preview work only for a single source.
        /// </summary>
        public VideoSourceEntity FirstVideoChannel
        {
            get
            {
                if (MultipleVideoSources == null)
                    return null;
                if (MultipleVideoSources.VideoSources.Count > 1)
                    return null;
                return MultipleVideoSources.VideoSources[0];
            }
        }

        public MultiConfigViewModel<int> ThresholdMulti
        {
            get
            {
                if (!CheckAccess())
                {
                    return (MultiConfigViewModel<int>)Dispatcher.Invoke(
                        new Func<MultiConfigViewModel<int>>(() => ThresholdMulti));
                }

                return ((MultiConfigViewModel<int>)GetValue(ThresholdMultiProperty));
            }
            set
            {
                if (!CheckAccess())
                {
                    Dispatcher.BeginInvoke(new Action(() => ThresholdMulti = value));
                    return;
                }

                SetValue(ThresholdMultiProperty, value);
            }
        }

        public static readonly DependencyProperty ThresholdMultiProperty = DependencyProperty.Register("ThresholdMulti", typeof(MultiConfigViewModel<int>), typeof(VcaServerBasedTamperingConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// The license is checked on every get and set. If it is licensed, the getter returns the
        /// stored value and enables the page. If not, the getter disables the page through
        /// EnablePage and returns a new all-false config that is not stored. Reading this property
        /// therefore also updates EnablePage.
        /// </summary>
        public MultiConfigViewModel<bool> EnableTampering
        {
            get
            {
                if (new LicenseCheck().IsLicensed(ApplicationViewModel.ViewModel.ConfigModeInstallationID, l => l.EnableTamperingAndReferences))
                {
                    EnablePage = true;
                    return (MultiConfigViewModel<bool>)GetValue(EnableTamperingProperty);
                }
                MultiConfigViewModel<bool> multiConfig = new MultiConfigViewModel<bool>(new MultiConfigEx<bool>(false, false, false));
                EnablePage = false;
                return multiConfig;
            }
            set
            {
                if (new LicenseCheck().IsLicensed(ApplicationViewModel.ViewModel.ConfigModeInstallationID, l => l.EnableTamperingAndReferences))
                {
                    SetValue(EnableTamperingProperty, value);
                    return;
                }

                SetValue(EnableTamperingProperty, false);
            }
        }

        /// <summary>
        /// Private registration, so the value is reached only through the license-checking
        /// accessors above.
        /// </summary>
        private static readonly DependencyProperty EnableTamperingProperty = DependencyProperty.Register("EnableTampering", typeof(MultiConfigViewModel<bool>), typeof(VcaServerBasedTamperingConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Both pairs of sizes start at 1. PageShow records the reference image size, while the
        /// frame callback overwrites the video size with each frame's size, after resizing.
        /// </summary>
        private int _refImageWidth = 1;
        private int _refImageHeight = 1;

        private int _videoWidth = 1;
        private int _videoHeight = 1;
        /// <summary>
        /// Holds the current frame's BGR bytes. PageShow fills it from the stored reference image
        /// and each frame callback replaces it.
        /// </summary>
        private byte[] _liveImageAsByte;
        private byte[] _referenceImageAsByte;

        private TamperingDetectionEx _tampering;

        public ICommand ResetReferenceImage { get; private set; }

        /// <summary>
        /// Working buffer for the frame callback. It is reallocated only when the frame byte length
        /// changes, but is then replaced by the normalized edge image the detector returns.
        /// </summary>
        private byte[] _processImage;

        public VcaServerBasedTamperingConfigPageViewModel(Guid installationID)
        {
            // IgnoreModified is raised around these initial assignments and lowered afterwards;
            // UpdateViewModel and PageShow use the same bracket.
            IgnoreModified = true;
            _installationID = installationID;
            ResetReferenceImage = new RelayCommand(DoResetReferenceImage);
            ReferenceImage = (BitmapSource)OemResources.BackgroundImageWaiting;
            DiffImage = (BitmapSource)OemResources.BackgroundImageWaiting;
            LiveImage = (BitmapSource)OemResources.BackgroundImageWaiting;
            PageCaption = Resource1.Configuration_VideoSource_Manipulation;
            IgnoreModified = false;
        }

        /// <summary>
        /// Resets the detector's state; this does nothing before PageShow or UpdateViewModel has
        /// created the detector.
        /// </summary>
        public void DoResetReferenceImage(object param)
        {
            if(_tampering != null)
                _tampering.Reset();
        }

        /// <summary>
        /// The order matters: base update, then creation of missing channels, then the per-setting
        /// view models. Each view model is created only if absent and is then refreshed from
        /// MultipleVideoSources. ValueChanged is assigned rather than added, so repeated updates do
        /// not stack handlers.
        /// </summary>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            IgnoreModified = true;

            base.UpdateViewModel(entityAgent, ignoreModified);

            ServerSideOperationsConfigPageViewModel.GenerateMissingServerBasedMotionDetectionChannelsAndTriggers();

            if (EnableTampering == null)
                EnableTampering = new MultiConfigViewModel<bool>(MultipleVideoSources.EnablePerformServerSideTampering);
            EnableTampering.UpdateViewModel(MultipleVideoSources.EnablePerformServerSideTampering);
            EnableTampering.ValueChanged = OnMultiConfigValueChanged;

            if (ThresholdMulti == null)
                ThresholdMulti = new MultiConfigViewModel<int>(MultipleVideoSources.ThresholdServerBasedTampering);
            ThresholdMulti.UpdateViewModel(MultipleVideoSources.ThresholdServerBasedTampering);
            ThresholdMulti.ValueChanged = OnMultiConfigValueChanged;
            // The threshold is taken after the refresh, so the detector gets the loaded value.
            _tempThresholdValue = ThresholdMulti.Value;

            if (_tampering == null)
                _tampering = new TamperingDetectionEx();
            _tampering.Threshold = _tempThresholdValue;
            IgnoreModified = false;
        }

        /// <summary>
        /// The settings are written back only when a configuration is attached; the base entity
        /// update runs in either case.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            base.UpdateEntity(entityAgent);

            if (MultipleVideoSources != null)
            {
                MultipleVideoSources.EnablePerformServerSideTampering = EnableTampering.GetMultiConfig();
                MultipleVideoSources.ThresholdServerBasedTampering = ThresholdMulti.GetMultiConfig();
            }
        }

        /// <summary>
        /// The tampering enable setting is validated first, and its own message is returned before
        /// the base checks run.
        /// </summary>
        public override DataValidResult DataValid()
        {
            if (!EnableTampering.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.Configuration_Tampering_Message));
            }

            return base.DataValid();
        }

        /// <summary>
        /// Creates the detector if needed and applies the cached threshold. It then builds the grid
        /// object view model once, fetches the source's stored tampering reference image and shows
        /// it in LiveImage. Finally it subscribes to decoded frames. All of this needs exactly one
        /// selected source.
        /// </summary>
        public override void PageShow()
        {
            IgnoreModified = true;
            base.PageShow();

            if (_tampering == null)
                _tampering = new TamperingDetectionEx();
            _tampering.Threshold = _tempThresholdValue;

            if (FirstVideoChannel != null)
            {
                if (MultipleVideoSources.VideoSources.Count == 1)
                {
                    if (_gridObjectVM == null)
                    {
                        _gridObjectVM = GridObjectViewModel.GetInstance(FirstVideoChannel, null, true);
                        _gridObjectVM.OnGridObjectShow();
                    }

                    // Asks the blob relation manager for the first TamperingReferenceImage blob of
                    // this channel; any result other than Error.OK is only logged and the page
                    // continues.
                    MethodResult<Tuple<Image, long>> mr = new BlobEntityRelationManager(InstallationManager.GetInstance()).GetFirstImage(_installationID, FirstVideoChannel.ID, BlobEntityRelationType.TamperingReferenceImage);
                    if(mr.Result != Error.OK)
                        Log.Info("ICPAViewModel", "Cannot get reference image: " + mr.Result);
                    else
                    {
                        Image refImage = mr.ReturnValue.Item1;
                        if (refImage != null)
                        {
                            // The bitmap is converted twice: once to BGR bytes for processing and
                            // once to a BitmapSource for display.
                            _liveImageAsByte = ImageProcessing.ConvertBitmapToBgrByteArray((Bitmap)refImage);
                            LiveImage = ImageProcessing.ConvertBitmapToBitmapSource((Bitmap)refImage);
                            _refImageWidth = refImage.Width;
                            _refImageHeight = refImage.Height;
                        }
                    }
                }

                if (_gridObjectVM != null)
                {
                    CameraGridObjectViewModel cameraGridObjectVM = _gridObjectVM as CameraGridObjectViewModel;
                    if (cameraGridObjectVM != null)
                    {
                        CameraGridObjectImpl gridObject = cameraGridObjectVM.GridObject as CameraGridObjectImpl;
                        if (gridObject != null)
                        {
                            // Frames are requested as byte arrays, the format SingleFrameCallback
                            // reads from DataArray; the subscription is made on every PageShow.
                            gridObject.RegisterForDecodedFrames(SingleFrameCallback, MediaFrameTargetFormat.ByteArrayTargetFormat);
                        }
                    }
                }
            }
            IgnoreModified = false;
        }

        /// <summary>
        /// Hides the grid object, if one exists, after the base hide; it is not disposed here.
        /// </summary>
        public override void PageHide()
        {
            base.PageHide();
            _gridObjectVM?.OnGridObjectHide();
        }

        /// <summary>
        /// Hides the page before disposing the grid object view model, then lets the base class
        /// clean up.
        /// </summary>
        public override void Dispose()
        {
            PageHide();
            _gridObjectVM?.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// If base initialization reports an error, the failure is logged and the base task is
        /// returned at once.
        /// </summary>
        public override Task Init(IEntityAgent entityAgent, out Error error)
        {
            IgnoreModified = true;
            Task task = base.Init(entityAgent, out error);
            if (error != Error.OK)
            {
                Log.Warn("VcaServerBasedTampering.Init()", "unsable to init the base class");
                return task;
            }

            IgnoreModified = false;
            return task;            
        }

        /// <summary>
        /// Handles one decoded frame. The frame is downscaled if needed, and the detector builds
        /// its background image; frames it consumes for that stop here. The edge image is then
        /// compared with the reference, and the images and result are published. Every exception is
        /// logged with its message and swallowed, so a bad frame never reaches the decoder's
        /// caller.
        /// </summary>
        private void SingleFrameCallback(MediaFrame mediaFrame)
        {
            try
            {
                if (mediaFrame.FrameData == null)
                    return;

                _videoWidth = mediaFrame.Width;
                _videoHeight = mediaFrame.Height;
                _liveImageAsByte = mediaFrame.DataArray;

                if (_liveImageAsByte == null)
                    return;

                // Frames over 76,800 pixels are resized to exactly 320x240 at 3 bytes per pixel,
                // without keeping the aspect ratio. Example: 1920x1080 (2,073,600 pixels) becomes
                // 320x240, while 320x240 itself passes through unchanged.
                if (_videoWidth * _videoHeight > 320 * 240)
                {
                    _liveImageAsByte = ImageProcessing.ResizeByteArray(_liveImageAsByte, _videoWidth, _videoHeight, 320, 240, 3);
                    _videoWidth = 320;
                    _videoHeight = 240;
                }

                // A true result stops here, before any image or value is updated for this frame.
                if (_tampering.CreateTamperingBgImage(_liveImageAsByte, _videoWidth, _videoHeight, false))
                    return;

                if (_processImage == null || _processImage.Length != _liveImageAsByte.Length)
                    _processImage = new Byte[_liveImageAsByte.Length];

                _liveImageAsByte.CopyTo(_processImage, 0);

                // Both branches show the raw frame in LiveImage and leave the normalized edge
                // image in _processImage; they differ only in which buffer LiveImage is built
                // from.
                if (ShowLiveImage)
                {
                    LiveImage = ImageProcessing.ConvertByteArrayToBitmapSource(_processImage, false, _videoWidth, _videoHeight);
                    _processImage = _tampering.GetEdgeImageNormalized(_liveImageAsByte, _videoWidth, _videoHeight, false);
                }
                else
                {
                    _processImage = _tampering.GetEdgeImageNormalized(_liveImageAsByte, _videoWidth, _videoHeight, false);
                    LiveImage = ImageProcessing.ConvertByteArrayToBitmapSource(_liveImageAsByte, false, _videoWidth, _videoHeight);
                }

                _referenceImageAsByte = _tampering.ReferenceImage;

                // Nothing after this point runs until the detector has a non-empty reference
                // image; the diff image and tampering value keep their last values.
                if (_referenceImageAsByte != null && _referenceImageAsByte.Length > 0)
                {
                    ReferenceImage = ImageProcessing.ConvertByteArrayToBitmapSource(_referenceImageAsByte, false, _videoWidth, _videoHeight);

                    int countWhitePixel = 0;
                    countWhitePixel = ImageProcessing.CountWhitePixel(_referenceImageAsByte);

                    TamperingUsedAlgo usedAlgo = TamperingUsedAlgo.None;
                    int countPixelDiff = 0;
                    // When the analysis returns true, the edge image is recoloured in place before
                    // it is shown as DiffImage.
                    if (_tampering.AnalyzeImages(_processImage, _referenceImageAsByte, out countPixelDiff, _videoWidth, _videoHeight, out usedAlgo))
                        ImageProcessing.ChangePixelColor(_processImage);

                    DiffImage = ImageProcessing.ConvertByteArrayToBitmapSource(_processImage, false, _videoWidth, _videoHeight);

                    if (usedAlgo == TamperingUsedAlgo.CompareImageValues)
                    {
                        // The percentage of differing pixels relative to the white pixels in the
                        // reference, truncated to an int. Example: 1,200 differing and 4,800 white
                        // pixels give 25.0, so CountPixelDiff is 25.
                        double tamperingValue = ((double)countPixelDiff / (double)countWhitePixel) * 100.0;
                        CountPixelDiff = (int)tamperingValue;
                        ShowEdgeWarning = false;
                    }
                    else if (usedAlgo == TamperingUsedAlgo.CompareImageEdges)
                    {
                        // The edge comparison gives no percentage, so the value is cleared and the
                        // edge warning is shown instead; for any other algorithm value, neither
                        // property changes.
                        CountPixelDiff = 0;
                        ShowEdgeWarning = true;
                    } 
                }
            }
            catch (Exception e)
            {
                Log.Warn("SingleFrameCallback", e.Message);
            }
        }

        /// <summary>
        /// The first server-based motion detection channel of the configuration, or null when there
        /// is no configuration, no channel list or an empty list.
        /// </summary>
        public VideoAnalysisMotionDetectionChannel FirstVideoAMDChannel
        {
            get
            {
                if (MultipleVideoSources != null && MultipleVideoSources.ServerBasedMotionDetectionChannels != null && MultipleVideoSources.ServerBasedMotionDetectionChannels.Count > 0)
                    return MultipleVideoSources.ServerBasedMotionDetectionChannels[0];

                return null;
            }
        }
    }
}
