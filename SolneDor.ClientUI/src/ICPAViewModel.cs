namespace SolneDor.ClientUI
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Timers;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    using SolneDor.Base;
    using SolneDor.BusinessLogic;
    using SolneDor.BusinessLogic.Camera;
    using SolneDor.BusinessLogic.HeavyweightEntities;
    using SolneDor.Controls;
    using SolneDor.ImageResources;
    using SolneDor.Media;
    using SolneDor.Media.GridObjects;
    using CameraGridObject = SolneDor.Media.GridObjects.ICameraGridObject;
    using SolneDor.TextResources;

    using Image = System.Drawing.Image;
    using Resources = SolneDor.TextResources.Resource1;
    using Timer = System.Timers.Timer;

    public class ICPAViewModel : DependencyObject, IDisposable
    {
        #region static fields

        /// <summary>
        /// Logger for this class
        /// </summary>
        private static readonly Logger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The display reference image dependency property.
        /// </summary>
        public static readonly DependencyProperty DisplayReferenceImageProperty = DependencyProperty.Register("DisplayReferenceImage", typeof(BitmapSource), typeof(ICPAViewModel));

        /// <summary>
        /// The display live image dependency property.
        /// </summary>
        public static readonly DependencyProperty DisplayLiveImageProperty = DependencyProperty.Register("DisplayLiveImage", typeof(BitmapSource), typeof(ICPAViewModel));

        /// <summary>
        /// The has right create reference image property
        /// </summary>
        public static readonly DependencyProperty HasRightCreateRefImageProperty = DependencyProperty.Register("HasRightCreateRefImage", typeof(bool), typeof(ICPAViewModel), new UIPropertyMetadata(true));

        /// <summary>
        /// The progress bar createreference image visible property.
        /// </summary>
        public static readonly DependencyProperty ProgressBarCreateRefImageVisibleProperty = DependencyProperty.Register(
            "ProgressBarCreateRefImageVisible", typeof(bool), typeof(ICPAViewModel), new UIPropertyMetadata(false));

        /// <summary>
        /// The progress bar createreference image value property.
        /// </summary>
        public static readonly DependencyProperty ProgressBarCreateRefImageValueProperty = DependencyProperty.Register(
            "ProgressBarCreateRefImageValue", typeof(int), typeof(ICPAViewModel), new UIPropertyMetadata(0));

        /// <summary>
        /// The show differences only property.
        /// </summary>
        public static readonly DependencyProperty ShowDifferencesOnlyProperty = DependencyProperty.Register(
            "ShowDifferencesOnly", typeof(bool), typeof(ICPAViewModel), new UIPropertyMetadata(false, OnShowDiffOnlyPropertyChange));

        /// <summary>
        /// Threshold slider value.
        /// </summary>
        public static readonly DependencyProperty ThresholdSliderValueProperty = DependencyProperty.Register(
            "ThresholdSliderValue", typeof(int), typeof(ICPAViewModel), new UIPropertyMetadata(0, OnThresholdSliderValuePropertyChanged));

        /// <summary>
        /// The progress bar color property.
        /// </summary>
        public static readonly DependencyProperty ProgressBarColorProperty = DependencyProperty.Register(
            "ProgressBarColor", typeof(Brush), typeof(ICPAViewModel), new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(255, 0, 0))));

        /// <summary>
        /// The with window property.
        /// </summary>
        public static readonly DependencyProperty WidthWindowProperty = DependencyProperty.Register("WidthWindow", typeof(double), typeof(ICPAViewModel), new UIPropertyMetadata(800.0));

        /// <summary>
        /// The camera name label property.
        /// </summary>
        public static readonly DependencyProperty CameraNameLabelProperty = DependencyProperty.Register("CameraNameLabel", typeof(string), typeof(ICPAViewModel), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// The with last columm property.
        /// </summary>
        public static readonly DependencyProperty WidthLastCollumnProperty = DependencyProperty.Register("WidthLastCollumn", typeof(double), typeof(ICPAViewModel), new UIPropertyMetadata(0.0));

        /// <summary>
        /// The automatic compare property.
        /// </summary>
        public static readonly DependencyProperty AutoCompareProperty = DependencyProperty.Register("AutoCompare", typeof(bool), typeof(ICPAViewModel), new UIPropertyMetadata(false, OnAutoComparePropertyChange));

        /// <summary>
        /// The stop on difference property.
        /// </summary>
        public static readonly DependencyProperty StopOnDifferenceProperty = DependencyProperty.Register("StopOnDiff", typeof(bool), typeof(ICPAViewModel), new UIPropertyMetadata(false));

        /// <summary>
        /// The selected items in list.
        /// </summary>
        public static readonly DependencyProperty SelectedItemListViewProperty = DependencyProperty.Register("SelectedItemListView", typeof(int), typeof(ICPAViewModel), new UIPropertyMetadata(0, OnSelectedItemListViewChange));

        /// <summary>
        /// The difference value reference and actual image property.
        /// </summary>
        public static readonly DependencyProperty DifferenceValueRefCurrentImageProperty = DependencyProperty.Register("DiffCountPercentForGUI", typeof(int), typeof(ICPAViewModel), new UIPropertyMetadata(0));

        /// <summary>
        /// The process done maximum property.
        /// </summary>
        public static readonly DependencyProperty ProcressDoneMaxProperty = DependencyProperty.Register("ProcressDoneMax", typeof(int), typeof(ICPAViewModel), new UIPropertyMetadata(10));

        /// <summary>
        /// The process done value property.
        /// </summary>
        public static readonly DependencyProperty ProcressDonValueProperty = DependencyProperty.Register("ProcressDoneValue", typeof(int), typeof(ICPAViewModel), new UIPropertyMetadata(0));

        /// <summary>
        /// The process done visible property.
        /// </summary>
        public static readonly DependencyProperty ProcressDoneVisibleProperty = DependencyProperty.Register("ProcressDoneVisible", typeof(bool), typeof(ICPAViewModel), new UIPropertyMetadata(false));

        /// <summary>
        /// The label done process.
        /// </summary>
        public static readonly DependencyProperty LabelDoneProperty = DependencyProperty.Register("LabelDone", typeof(string), typeof(ICPAViewModel), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// The enable all property.
        /// </summary>
        public static readonly DependencyProperty EnableAllProperty = DependencyProperty.Register("EnableAll", typeof(bool), typeof(ICPAViewModel), new UIPropertyMetadata(true));

        /// <summary>
        /// The keep aspect ratio value propertey.
        /// </summary>
        public static readonly DependencyProperty KeepAspectRatioValueProperty = DependencyProperty.Register("KeepAspectRatioValue", typeof(Stretch), typeof(ICPAViewModel), new UIPropertyMetadata(Stretch.Uniform));

        /// <summary>
        /// The keep aspect ratio activated property.
        /// </summary>
        public static readonly DependencyProperty KeepAspectRatioActivatedProperty = DependencyProperty.Register("KeepAspectRatioActivated", typeof(bool), typeof(ICPAViewModel), new UIPropertyMetadata(true, OnKeepAspectRatioChkPropertyChange));

        #endregion

        #region constants

        /// <summary>
        /// Number of images used for calculation
        /// </summary>
        private const int NUMBER_OF_REFERENCE_SAMPLES = 20;

        /// <summary>
        /// Width set for decoding to speed up UI display
        /// </summary>
        private const int DEST_WIDTH = 320;

        private const int PIXEL_THRESHOLD = 60;

        #endregion

        #region fields

        /// <summary>
        /// Current width used.
        /// </summary>
        private int CurrentWidth = DEST_WIDTH;

        /// <summary>
        /// The reference image width.
        /// </summary>
        protected int RefImageWidth = 1;

        /// <summary>
        /// The reference image height.
        /// </summary>
        protected int RefImageHeight = 1;

        /// <summary>
        /// Bool for initial width and height detection
        /// </summary>
        private bool IsInitialFrame = true;

        /// <summary>
        /// Booleans for logic:
        /// backgroundImageCounter = Counter for generating background image.
        /// numberOfImagesForReferenceImageCreation = counting number of images for calculating background image.
        /// imageDiff is for analysing the reference and live picture.
        /// oldDiff is the old image for checking if something move.
        /// procressBar values.
        /// </summary>
        private int BackgroundImageCounter;

        private int NumberOfImagesForReferenceImageCreation;

        // Is the installation ID of the database
        private readonly Guid InstallationID;

        /// <summary>
        /// Bool for semiautomatic.
        /// </summary>
        private bool CallbackBusy;

        /// <summary>
        /// Camera stream object
        /// </summary>
        private CameraGridObject CameraGridObjectInstance;

        // currentHeight is calculated by keeping aspect ratio
        private int CurrentHeight;

        // Images in a Byte[] for better handling
        protected byte[] ReferenceImageAsByte;

        protected byte[] LiveImageAsByte;

        private float[] BackgroundImageTempBuffer;

        // List of  all CameraObjects
        private ObservableCollection<ICPACameraObject> AllCameraObjects;

        private int SelectedCameraIndex;

        // Absolute frame counter for skipping empty live stream frames
        private long FrameCounter;

        // autodone stops automatic mode after finishing job
        private bool AutoDone;

        // CameraChanging checks whether the backgroundthread is not busy.
        private bool CameraChanging;

        // WaitForCameraChange is a bool to stop backgroundthread for changing cameras
        private bool WaitForCameraChange;

        // oldDiff is needed for anti noise filter
        private byte[] OldDiff;

        private byte[] FilteredImage;

        // Differential Image is just for display
        protected byte[] ImageDiff;

        private Timer ConnectionLostTimer;

        // Count of different pixels, calculated as percent
        private long DiffCountPercent;

        // Because wpf sliders aren't thread safe
        private int TempThresholdSliderValue;

        // Because wpf CheckBox aren't thread safe
        private bool TempShowDiffOnly;

        private long TimeoutCounter;

        #endregion

        #region properties

        /// <summary>
        /// Display reference image property
        /// </summary>
        public BitmapSource DisplayReferenceImage
        {
            get
            {
                if (this.CheckAccess() == false)
                {
                    // Reads from other threads block on the dispatcher. Writes from other threads
                    // are queued with BeginInvoke, so a read right after such a write can still
                    // return the old value.
                    return (BitmapSource)this.Dispatcher.Invoke(((Func<BitmapSource>)(() => this.DisplayReferenceImage)));
                }
                return (BitmapSource)GetValue(DisplayReferenceImageProperty);
            }

            set
            {
                if (this.CheckAccess() == false)
                {
                    this.Dispatcher.BeginInvoke(((Action)(() => this.DisplayReferenceImage = value)));
                }
                else
                {
                    this.SetValue(DisplayReferenceImageProperty, value);
                }
            }
        }

        /// <summary>
        /// Display live image property
        /// </summary>
        public BitmapSource DisplayLiveImage
        {
            get
            {
                if (this.CheckAccess() == false)
                {
                    return (BitmapSource)this.Dispatcher.Invoke(((Func<BitmapSource>)(() => this.DisplayLiveImage)));
                }
                return (BitmapSource)GetValue(DisplayLiveImageProperty);
            }

            set
            {
                if (this.CheckAccess() == false)
                {
                    this.Dispatcher.BeginInvoke(((Action)(() => this.DisplayLiveImage = value)));
                }
                else
                {
                    this.SetValue(DisplayLiveImageProperty, value);
                }
            }
        }

        /// <summary>
        /// Has right create reference image property
        /// </summary>
        public bool HasRightCreateRefImage
        {
            get
            {
                return (bool)this.GetValue(HasRightCreateRefImageProperty);
            }

            set
            {
                this.SetValue(HasRightCreateRefImageProperty, value);
            }
        }

        /// <summary>
        /// Progress bar createreference image visible property.
        /// </summary>
        public bool ProgressBarCreateRefImageVisible
        {
            get
            {
                if (this.CheckAccess() == false)
                {
                    return (bool)this.Dispatcher.Invoke(((Func<bool>)(() => this.ProgressBarCreateRefImageVisible)));
                }
                return (bool)this.GetValue(ProgressBarCreateRefImageVisibleProperty);
            }

            set
            {
                if (this.CheckAccess() == false)
                {
                    this.Dispatcher.BeginInvoke(((Action)(() => this.ProgressBarCreateRefImageVisible = value)));
                }
                else
                {
                    this.SetValue(ProgressBarCreateRefImageVisibleProperty, value);
                }
            }
        }

        /// <summary>
        /// Progress bar createreference image value property.
        /// </summary>
        public int ProgressBarCreateRefImageValue
        {
            get
            {
                if (this.CheckAccess() == false)
                {
                    return (int)this.Dispatcher.Invoke(((Func<int>)(() => this.ProgressBarCreateRefImageValue)));
                }
                return (int)this.GetValue(ProgressBarCreateRefImageValueProperty);
            }

            set
            {
                if (this.CheckAccess() == false)
                {
                    this.Dispatcher.BeginInvoke(((Action)(() => this.ProgressBarCreateRefImageValue = value)));
                }
                else
                {
                    this.SetValue(ProgressBarCreateRefImageValueProperty, value);
                }
            }
        }

        /// <summary>
        /// Boolean for checkbox show differences only.
        /// </summary>
        public bool ShowDifferencesOnly
        {
            get
            {
                if (this.CheckAccess() == false)
                {
                    return (bool)this.Dispatcher.Invoke(((Func<bool>)(() => this.ShowDifferencesOnly)));
                }
                return (bool)this.GetValue(ShowDifferencesOnlyProperty);
            }

            set
            {
                if (this.CheckAccess() == false)
                {
                    this.Dispatcher.BeginInvoke(((Action)(() => this.ShowDifferencesOnly = value)));
                }
                else
                {
                    // The plain field mirrors the checkbox so the frame thread can read it without
                    // going through the dispatcher.
                    this.TempShowDiffOnly = value;
                    this.SetValue(ShowDifferencesOnlyProperty, value);
                }
            }
        }

        /// <summary>
        /// Threshold slider value.
        /// </summary>
        public int ThresholdSliderValue
        {
            get
            {
                if (this.CheckAccess() == false)
                {
                    return (int)this.Dispatcher.Invoke(((Func<int>)(() => this.ThresholdSliderValue)));
                }
                return (int)this.GetValue(ThresholdSliderValueProperty);
            }

            set
            {
                if (this.CheckAccess() == false)
                {
                    this.Dispatcher.BeginInvoke(((Action)(() => this.ThresholdSliderValue = value)));
                }
                else
                {
                    // The plain field mirrors the slider for the frame and automatic threads.
                    this.TempThresholdSliderValue = value;
                    this.SetValue(ThresholdSliderValueProperty, value);
                }
            }
        }

        /// <summary>
        /// Create Reference image command
        /// </summary>
        public ICommand CreateReferenceImageCommand { get; private set; }

        /// <summary>
        /// Delete Reference image command
        /// </summary>
        public ICommand DeleteReferenceImageCommand { get; private set; }

        /// <summary>
        /// Open print dialog command
        /// </summary>
        public ICommand OpenPrintDialogCommand { get; private set; }

        /// <summary>
        /// Accept camera command
        /// </summary>
        public ICommand CamAcceptCommand { get; private set; }

        /// <summary>
        /// Reject camera command
        /// </summary>
        public ICommand CamRejectCommand { get; private set; }

        /// <summary>
        /// Previous camera command
        /// </summary>
        public ICommand PreviousCamCommand { get; private set; }

        /// <summary>
        /// Start automatic mode command
        /// </summary>
        public ICommand StartAutoModeCommand { get; private set; }

        /// <summary>
        /// Exit command
        /// </summary>
        public ICommand ExitCommand { get; private set; }

        /// <summary>
        /// Executes the create new reference image command.
        /// </summary>
        /// <param name="param">
        /// The param.
        /// </param>
        private void DoCreateNewrefImage(object param)
        {
            if (this.LiveImageAsByte == null)
            {
                return;
            }

            // A new reference needs a live frame. The user is asked only when an existing
            // reference would be replaced.
            bool create = this.ReferenceImageAsByte == null;

            if (!create)
            {
                VmsDialogResult warning = VmsDialogs.ShowQuestion(Resource1.WarningCreateAutomaticReferenceImage);
                if (warning == VmsDialogResult.Yes)
                {
                    create = true;
                }
            }

            if (create)
            {
                this.LockUi(true);

                // A positive counter switches ProcessFrame into collecting samples from the next
                // frame on.
                this.BackgroundImageCounter = NUMBER_OF_REFERENCE_SAMPLES;
                this.DisplayReferenceImage = OemResources.BackgroundImageWaiting;

                this.ProgressBarCreateRefImageVisible = true;
                this.ProgressBarCreateRefImageValue = 0;
                this.NumberOfImagesForReferenceImageCreation = 0;
                this.BackgroundImageTempBuffer = null;
            }

            this.CheckCreateAndDeleteEnabled();
        }

        /// <summary>
        /// The do deleterefimage.
        /// </summary>
        /// <param name="param">
        /// The param.
        /// </param>
        private void DoDeleterefImage(object param)
        {
            if (this.AllCameraObjects.Count > 0)
            {
                // This removes the stored reference and the reference view of the selected camera.
                BlobEntityRelationManager.ClearReferences(this.InstallationID, this.AllCameraObjects[this.SelectedCameraIndex].CameraPositionReportObject.Cam.ID, BlobEntityRelationType.Image);

                this.DisplayReferenceImage = OemResources.BackgroundImageWaiting;

                if (this.AllCameraObjects[this.SelectedCameraIndex] != null)
                {
                    this.AllCameraObjects[this.SelectedCameraIndex].CameraPositionReportObject.ReferenceView = null;
                    this.AllCameraObjects[this.SelectedCameraIndex].CheckCameraState();
                }
            }

            this.CheckCreateAndDeleteEnabled();
        }

        #endregion

        /// <summary>
        /// Called from camera when collecting reference images
        /// </summary>
        public void SingleFrameCallback(MediaFrame mediaFrame)
        {
            // Frames that arrive while one is still being processed, or while a camera switch is
            // pending, are dropped rather than queued.
            if (this.CallbackBusy == false && this.WaitForCameraChange == false)
            {
                this.CallbackBusy = true;
                this.ProcessFrame(mediaFrame);
                // The short sleep keeps the decoder thread from delivering the next frame straight
                // away.
                Thread.Sleep(5);
                this.CallbackBusy = false;
            }
        }

        /// <summary>
        /// The the whole logic is here
        /// </summary>
        /// <param name="mediaFrame">
        /// The mediaFrame.
        /// </param>
        private void ProcessFrame(MediaFrame mediaFrame)
        {
            if (mediaFrame.FrameData == null)
            {
                this.CallbackBusy = false;
                return;
            }

            if (this.IsInitialFrame)
            {
                this.DetermineCurrentAspectRatio(mediaFrame);
            }

            // Width and height of the frame are replaced by the target size only when the resize
            // produced a buffer of exactly that size.
            this.LiveImageAsByte = this.DownsizeImage(mediaFrame.DataArray, ref mediaFrame.Width, ref mediaFrame.Height);
            this.FrameCounter++;

            // These buffers are reallocated zeroed only when the live size changes. After such a
            // change OldDiff has no history, so the next filtered image is empty.
            this.ReInit(ref this.OldDiff, this.LiveImageAsByte.Length);
            this.ReInit(ref this.FilteredImage, this.LiveImageAsByte.Length);

            // While reference samples are being collected, frames are only averaged: no comparison
            // is made and the live picture is not updated.
            if (this.BackgroundImageCounter > 0)
            {
                this.CreateReferenceImage(mediaFrame.TimeStamp, this.LiveImageAsByte);
            }
            else
            {
                if (this.ReferenceImageAsByte != null && this.ReferenceImageAsByte.Length > 0)
                {
                    // Stage 1: compare images
                    int differenceCount = 0;
                    try
                    {
                        // The same PIXEL_THRESHOLD is passed here and to the black and red
                        // difference image, so the count and the displayed difference agree.
                        differenceCount = ImageProcessing.CompareImages(this.ReferenceImageAsByte, this.LiveImageAsByte, PIXEL_THRESHOLD, false);
                    }
                    catch(ArgumentException)
                    {
                        // On failure the live image is still shown. DiffCountPercent is zeroed,
                        // but DiffCountPercentForGui keeps its previous value.
                        Log.Warn("ICPAViewModel.ProcessFrame", "Could not compare reference image with live image.");
                        this.SetCurrentImage(this.LiveImageAsByte);
                        this.DiffCountPercent = 0;
                        return;
                    }

                    // Stage 2: count different pixels and print/display message
                    // Stage 2a: the previous stage calculates the difference of reference and live image:
                    // each byte of the result contains a 1-bit when a pixel is different
                    // each pixel contains the difference information for every single color separately, so we need to divide the image size by 3
                    this.DiffCountPercent = (differenceCount * 100) / (this.FilteredImage.Length / 3);

                    // differenceCount is counted per colour channel, so one pixel can add up to 3
                    // and the percentage can go past 100. Clamping keeps the GUI value in 0..100.
                    // Example: a 320x180 frame has 172800 bytes, which is 57600 pixels; 5760
                    // differing channels gives 10 percent.
                    this.DiffCountPercentForGui = Math.Min(100, (int)this.DiffCountPercent);

                    // Stage 3a: Check if more then 'TempThresholdSliderValue' percent of pixels are different
                    bool IsTooMuchDifferent = this.DiffCountPercent > this.TempThresholdSliderValue;

                    if (IsTooMuchDifferent)
                    {
                        this.ProgressBarColor = Brushes.Red;
                    }
                    else
                    {
                        this.ProgressBarColor = Brushes.Green;
                    }

                    ImageProcessing.CreateBlackRedDifferenceImage(this.LiveImageAsByte, this.ReferenceImageAsByte, out this.ImageDiff, PIXEL_THRESHOLD, IsTooMuchDifferent);

                    // Stage 4: Iterate over every byte of Image
                    for (int i = 0; i < this.ReferenceImageAsByte.Length; i++)
                    {
                        // Set if byte is bigger than 0 only if old byte is bigger then 0; we only like to show
                        // "pixelsshift" in our live image; nobody wants to see old position
                        this.FilteredImage[i] = (byte)((this.ImageDiff[i] > 0 && this.OldDiff[i] > 0) ? 255 : 0);
                        // A pixel appears in FilteredImage only if it differed in both this frame
                        // and the previous one.
                        this.OldDiff[i] = this.ImageDiff[i];
                    }
                }

                this.SetCurrentImage(this.LiveImageAsByte);
            }

            this.CallbackBusy = false;
        }

        /// <summary>
        /// Downsizes images in width = DEST_WIDTH and height = previously calculated height
        /// </summary>
        private byte[] DownsizeImage(byte[] image, ref int width, ref int height)
        {
            var retImage = ImageProcessing.ResizeByteArray(image, width, height, this.CurrentWidth, this.CurrentHeight, 3);
            if (retImage.Length == this.CurrentHeight * this.CurrentWidth * 3)
            {
                width = this.CurrentWidth;  
                height = this.CurrentHeight;
            }

            return retImage;     
        }

        /// <summary>
        /// Only used for initial frame - calculates image sizes
        /// </summary>
        /// <param name="mediaFrame"></param>
        private void DetermineCurrentAspectRatio(MediaFrame mediaFrame)
        {
            // Determine the currentWidth to use from the frame
            this.CurrentWidth = this.LowestValue(mediaFrame.Width, DEST_WIDTH);
            // A RefImageWidth of 1 means no reference size is known yet. In that case the
            // reference width does not limit the current width.
            if(this.RefImageWidth != 1)
            {
                this.CurrentWidth = this.LowestValue(this.CurrentWidth, this.RefImageWidth);   
            }

            double liveImageRatio = 0.0;
            // Initial frame: we have to determine the sizes out of this first frame
            if (mediaFrame.Width != 0)
            {
                liveImageRatio = (double)mediaFrame.Height / mediaFrame.Width;
                // IsInitialFrame is cleared only when a usable width arrived. On a zero width the
                // sizes are determined again from the next frame.
                this.IsInitialFrame = false;
            }
            else
            {
                Log.Error("ProcessFrame", "Could not process image size successfully, because current live frame width is 0");
            }

            if (IsThereAReferenceImage())
            {
                double refImageRatio = 0;
                if (this.RefImageWidth != 0)
                {
                    refImageRatio = (double)this.RefImageHeight / this.RefImageWidth;
                }

                // The squared ratio difference is compared against 0.001, which allows a ratio gap
                // of about 0.0316. Example: live 1280x720 gives 0.5625 and reference 640x480 gives
                // 0.75. The gap is 0.1875, squared about 0.035, so the ratio mismatch state is
                // shown.
                double ratioDifference = (refImageRatio - liveImageRatio) * (refImageRatio - liveImageRatio);
                this.CheckAndDisplayRatioErrors(ratioDifference);

                // The height follows the live ratio, not the reference ratio. Example: 0.5625 *
                // 320 = 180.
                this.CurrentHeight = (int)(liveImageRatio * this.CurrentWidth);
                

                // The reference is resized to the live-derived size, and RefImageWidth and
                // RefImageHeight are updated to it, so both buffers have the same length for
                // comparing.
                this.ReferenceImageAsByte = this.DownsizeImage(this.ReferenceImageAsByte, ref this.RefImageWidth, ref this.RefImageHeight);
                this.DisplayReferenceImage = ImageProcessing.ConvertByteArrayToBitmapSource(this.ReferenceImageAsByte, false, this.CurrentWidth, this.CurrentHeight);
            }
            else
            {
                //// calculate the current height according to the ratio and the used width
                this.CurrentHeight = (int)(liveImageRatio * this.CurrentWidth);
            }
        }

        /// <summary>
        /// The set current image.
        /// </summary>
        /// <param name="currentImageAsByte">
        /// The current image as byte.
        /// </param>
        private void SetCurrentImage(byte[] currentImageAsByte)
        {
            // This also sets differential image; will be overwritten by actual image in automatic
            if (this.TempShowDiffOnly && this.AllCameraObjects != null && this.AllCameraObjects[this.SelectedCameraIndex].CameraPositionReportObject.ReferenceView != null)
            {
                this.DisplayLiveImage = ImageProcessing.ConvertByteArrayToBitmapSource(this.ImageDiff, false, this.CurrentWidth, this.CurrentHeight);
            }
            else
            {
                this.DisplayLiveImage = ImageProcessing.ConvertByteArrayToBitmapSource(currentImageAsByte, false, this.CurrentWidth, this.CurrentHeight);
            }
        }

        /// <summary>
        /// The create reference image.
        /// </summary>
        /// <param name="timeStamp">
        /// The time stamp.
        /// </param>
        /// <param name="currentImageAsByte">
        /// The current image as byte.
        /// </param>
        private void CreateReferenceImage(long timeStamp, byte[] currentImageAsByte)
        {
            // Create reference image by using background extraction
            if (this.ConnectionLostTimer != null)
            {
                this.ConnectionLostTimer.Dispose();
                this.ConnectionLostTimer = null;
            }

            var bgImage = this.BackgroundExtraction(currentImageAsByte, timeStamp);
            // BackgroundImageCounter counts down from NUMBER_OF_REFERENCE_SAMPLES. The picture is
            // saved on the sample where it is 1, so 20 samples are averaged.
            if (this.BackgroundImageCounter == 1)
            {
                // last reference frame is created
                Image newImg = ImageProcessing.ConvertBgrbyteArrayToImage(bgImage, false, this.CurrentWidth, this.CurrentHeight);
                BitmapSource newBs = ImageProcessing.ConvertByteArrayToBitmapSource(bgImage, false, this.CurrentWidth, this.CurrentHeight);
                this.DisplayReferenceImage = newBs;

                // Save the reference Image etc.
                BlobEntityRelationManager.ClearReferences(this.InstallationID, this.AllCameraObjects[this.SelectedCameraIndex].CameraPositionReportObject.Cam.ID, BlobEntityRelationType.Image);
                BlobEntityRelationManager.AddReference(this.InstallationID, this.AllCameraObjects[this.SelectedCameraIndex].CameraPositionReportObject.Cam.ID, BlobEntityRelationType.Image, newImg);

                this.AllCameraObjects[this.SelectedCameraIndex].CameraRefState = string.Empty;
                this.AllCameraObjects[this.SelectedCameraIndex].CameraHasError = string.Empty;
             
                // The stored bytes and sizes are taken from the saved image, so later comparisons
                // use exactly what was persisted.
                this.ReferenceImageAsByte = ImageProcessing.ConvertImageToBgrByteArray(newImg);
                this.RefImageHeight = Convert.ToInt32(newImg.Height);
                this.RefImageWidth = Convert.ToInt32(newImg.Width);

                this.LockUi(false);

                // Show a visual hint to the user, that reference image was processed successfully
                this.AllCameraObjects[this.SelectedCameraIndex].CameraRefState = string.Empty;
                
                this.ProgressBarCreateRefImageVisible = false;
                // Command availability is refreshed after a 3 second delay on a pool thread.
                // CheckCreateAndDeleteEnabled marshals itself to the UI thread.
                Task.Factory.StartNew(() =>
                {
                    Thread.Sleep(3000);
                    this.CheckCreateAndDeleteEnabled();
                });
            }
            else
            {
                if (this.ConnectionLostTimer == null)
                {
                    // This timer is disposed at the top of every call, so each non-final sample
                    // creates a new 1.5 second one-shot timer. If no further frame arrives within
                    // 1.5 s, creation is aborted and the camera is marked with an error. After the
                    // final sample no timer remains.
                    this.ConnectionLostTimer = new Timer(1500);
                    this.ConnectionLostTimer.AutoReset = false;
                    this.ConnectionLostTimer.Elapsed += this.OnConnectionLostTimerElapsed;
                }

                this.ConnectionLostTimer.Start();
            }

            // The progress runs from 0 to 19 because it is computed before the decrement. Once the
            // decrement reaches 0, ProcessFrame returns to comparing.
            this.ProgressBarCreateRefImageValue = NUMBER_OF_REFERENCE_SAMPLES - this.BackgroundImageCounter;
            this.BackgroundImageCounter--;
        }

        /// <summary>
        /// The background extraction, used for creating a reference image.
        /// </summary>
        /// <param name="data">
        /// The data.
        /// </param>
        /// <param name="time">
        /// The time.
        /// </param>
        /// <returns>
        /// The <see cref="byte[]"/>.
        /// </returns>
        private byte[] BackgroundExtraction(byte[] data, long time)
        {
            // This method returns the background
            try
            {
                if (this.BackgroundImageTempBuffer == null)
                {
                    // The buffer is sized from the first sample after a new creation starts.
                    // DoCreateNewrefImage sets it to null and the count to 0, so each creation
                    // starts a fresh mean.
                    this.BackgroundImageTempBuffer = new float[data.Length];
                }

                for (int i = 0; i < this.BackgroundImageTempBuffer.Length; i++)
                {
                    // use float buffer to avoid overflow of bytes
                    this.BackgroundImageTempBuffer[i] += (float)data[i] / 255;
                    // This is a running mean over all samples so far, written back into data.
                    // Because data is the live buffer, LiveImageAsByte holds the averaged picture
                    // after this call. Example: a channel of 100 and then 200 gives a buffer of
                    // 0.392 + 0.784 = 1.176, and 1.176 / 2 * 255 = 150.
                    data[i] = (byte)Math.Max(0, Math.Min(255, (this.BackgroundImageTempBuffer[i] / (this.NumberOfImagesForReferenceImageCreation + 1f) * 255)));
                }

                this.NumberOfImagesForReferenceImageCreation++;

                return data;
            }
            catch
            {
                // On any exception, data is returned as processed so far and the sample count is
                // not increased.
                return data;
            }
        }
        
        /// <summary>
        /// Inits the camera controller: Name, references and liveStream.
        /// </summary>
        /// <param name="icpaObject">
        ///     Icpa object.
        /// </param>
        private void GetLiveStream(ICPACameraObject icpaObject)
        {
            if (this.CameraGridObjectInstance != null)
            {
                this.CameraGridObjectInstance.Stop();
                this.CameraGridObjectInstance.Dispose();
            }
            
            this.CameraGridObjectInstance = new CameraGridObjectImpl(icpaObject.CameraPositionReportObject.Cam, StreamMode.Main);
            this.CameraGridObjectInstance.IgnoreUserRights = false;
            this.CameraGridObjectInstance.Init();
            this.CameraGridObjectInstance.RegisterForDecodedFrames(this.SingleFrameCallback, MediaFrameTargetFormat.ByteArrayTargetFormat);
            // Frames are requested as decoded byte arrays, which is the format ProcessFrame works
            // on.
            this.CameraGridObjectInstance.ShowTrackingData = false;
            this.CameraGridObjectInstance.SetFramerate(new CamSettings<int>(2000, 2000, 2000), new CamSettings<StreamingMode>(StreamingMode.ALLFRAMES, StreamingMode.ALLFRAMES, StreamingMode.ALLFRAMES));
        }

        /// <summary>
        /// Propertychanged event for Keep aspect ratio toggelbutton in ui.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private static void OnKeepAspectRatioChkPropertyChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ICPAViewModel viewModel = source as ICPAViewModel;

            if (e.NewValue != null && e.NewValue is bool)
            {
                if ((bool)e.NewValue)
                {
                    viewModel.KeepAspectRatioValue = Stretch.Uniform;
                }
                else
                {
                    viewModel.KeepAspectRatioValue = Stretch.Fill;
                }
            }
        }

        /// <summary>
        /// Propertychanged event for autoCompare toggelbutton in ui.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private static void OnAutoComparePropertyChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ICPAViewModel viewModel = source as ICPAViewModel;
            viewModel.OnAutoComparePropertyChange();
        }

        /// <summary>
        /// If autocompare is clicked or unclicked UI is changing.
        /// </summary>
        protected void OnAutoComparePropertyChange()
        {
            if (this.AutoCompare)
            {
                // Automatic mode widens the window so the extra column fits. Turning it off
                // restores the 800 wide layout.
                this.WidthLastCollumn = 200;
                this.WidthWindow = 1000;
            }
            else
            {
                this.WidthLastCollumn = 0;
                this.WidthWindow = 800;
            }
        }

        /// <summary>
        /// Showing only diff pic.
        /// </summary>
        private static void OnShowDiffOnlyPropertyChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ICPAViewModel viewModel = source as ICPAViewModel;
            if (e.NewValue is bool)
            {
                viewModel.ShowDifferencesOnly = (bool)e.NewValue;
            }
        }

        /// <summary>
        /// Event if silder value changes.
        /// </summary>
        private static void OnThresholdSliderValuePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ICPAViewModel viewModel = source as ICPAViewModel;
            if (e.NewValue is int)
            {
                viewModel.ThresholdSliderValue = (int)e.NewValue;
            }
        }
        #region dependency properties

        /// <summary>
        /// Width of the window.
        /// </summary>
        public double WidthWindow
        {
            get
            {
                return (double)this.GetValue(WidthWindowProperty);
            }

            set
            {
                this.SetValue(WidthWindowProperty, value);
            }
        }

        /// <summary>
        /// Stop on Diff dependency property.
        /// </summary>
        public bool StopOnDifferences
        {
            get
            {
                if (this.CheckAccess() == false)
                {
                    return (bool)this.Dispatcher.Invoke(((Func<bool>)(() => this.StopOnDifferences)));
                }
                return (bool)this.GetValue(StopOnDifferenceProperty);
            }

            set
            {
                if (this.CheckAccess() == false)
                {
                    this.Dispatcher.BeginInvoke(((Action)(() => this.StopOnDifferences = value)));
                }
                else
                {
                    this.SetValue(StopOnDifferenceProperty, value);
                }
            }
        }

        /// <summary>
        /// Automatic compare dependency property.
        /// </summary>
        public bool AutoCompare
        {
            get
            {
                if (this.CheckAccess() == false)
                {
                    return (bool)this.Dispatcher.Invoke(((Func<bool>)(() => this.AutoCompare)));
                }
                return (bool)this.GetValue(AutoCompareProperty);
            }

            set
            {
                if (this.CheckAccess() == false)
                {
                    this.Dispatcher.BeginInvoke(((Action)(() => this.AutoCompare = value)));
                }
                else
                {
                    this.SetValue(AutoCompareProperty, value);
                }
            }
        }

        /// <summary>
        /// Current index in Cam List.
        /// </summary>
        public int SelectedItemListView
        {
            get
            {
                if (this.CheckAccess() == false)
                {
                    return (int)this.Dispatcher.Invoke(((Func<int>)(() => this.SelectedItemListView)));
                }
                return (int)this.GetValue(SelectedItemListViewProperty);
            }

            set
            {
                if (this.CheckAccess() == false)
                {
                    this.Dispatcher.BeginInvoke(((Action)(() => this.SelectedItemListView = value)));
                }
                else
                {
                    this.SetValue(SelectedItemListViewProperty, value);
                }
            }
        }

        /// <summary>
        /// Keeo aspect ratio dependency property.
        /// </summary>
        public Stretch KeepAspectRatioValue
        {
            get
            {
                if (this.CheckAccess() == false)
                {
                    return (Stretch)this.Dispatcher.Invoke(((Func<Stretch>)(() => this.KeepAspectRatioValue)));
                }
                return (Stretch)this.GetValue(KeepAspectRatioValueProperty);
            }

            set
            {
                if (this.CheckAccess() == false)
                {
                    this.Dispatcher.BeginInvoke(((Action)(() => this.KeepAspectRatioValue = value)));
                }
                else
                {
                    this.SetValue(KeepAspectRatioValueProperty, value);
                }
            }
        }

        /// <summary>
        /// Width of last column dependency property.
        /// </summary>
        public double WidthLastCollumn
        {
            get
            {
                return (double)this.GetValue(WidthLastCollumnProperty);
            }

            set
            {
                this.SetValue(WidthLastCollumnProperty, value);
            }
        }

        /// <summary>
        /// Label used for camera name.
        /// </summary>
        public string CameraNameLabel
        {
            get
            {
                return (string)this.GetValue(CameraNameLabelProperty);
            }

            set
            {
                this.SetValue(CameraNameLabelProperty, value);
            }
        }

        /// <summary>
        /// Difference value calculated in image processing.
        /// </summary>
        public int DiffCountPercentForGui
        {
            get
            {
                if (this.CheckAccess() == false)
                {
                    return (int)this.Dispatcher.Invoke(((Func<int>)(() => this.DiffCountPercentForGui)));
                }
                return (int)this.GetValue(DifferenceValueRefCurrentImageProperty);
            }

            set
            {
                if (this.CheckAccess() == false)
                {
                    this.Dispatcher.BeginInvoke(((Action)(() => this.DiffCountPercentForGui = value)));
                }
                else
                {
                    this.SetValue(DifferenceValueRefCurrentImageProperty, value);
                }
            }
        }

        /// <summary>
        /// Label showing "Camera x" of "total cameras" when in automatic mode.
        /// </summary>
        public string LabelDone
        {
            get
            {
                if (this.CheckAccess() == false)
                {
                    return (string)this.Dispatcher.Invoke(((Func<string>)(() => this.LabelDone)));
                }
                return (string)this.GetValue(LabelDoneProperty);
            }

            set
            {
                if (this.CheckAccess() == false)
                {
                    this.Dispatcher.BeginInvoke(((Action)(() => this.LabelDone = value)));
                }
                else
                {
                    this.SetValue(LabelDoneProperty, value);
                }
            }
        }

        /// <summary>
        /// ProcressDone Value indicates the camera we are working on when automatic mode is on.
        /// </summary>
        public int ProcressDonValue
        {
            get
            {
                if (this.CheckAccess() == false)
                {
                    return (int)this.Dispatcher.Invoke(((Func<int>)(() => this.ProcressDonValue)));
                }
                return (int)this.GetValue(ProcressDonValueProperty);
            }

            set
            {
                if (this.CheckAccess() == false)
                {
                    this.Dispatcher.BeginInvoke(((Action)(() => this.ProcressDonValue = value)));
                }
                else
                {
                    this.SetValue(ProcressDonValueProperty, value);
                }
            }
        }

        /// <summary>
        /// ProcressDone Maximum is just the count of cameras.
        /// </summary>
        public int ProcressDoneMax
        {
            get
            {
                if (this.CheckAccess() == false)
                {
                    return (int)this.Dispatcher.Invoke(((Func<int>)(() => this.ProcressDoneMax)));
                }
                return (int)this.GetValue(ProcressDoneMaxProperty);
            }

            set
            {
                if (this.CheckAccess() == false)
                {
                    this.Dispatcher.BeginInvoke(((Action)(() => this.ProcressDoneMax = value)));
                }
                else
                {
                    this.SetValue(ProcressDoneMaxProperty, value);
                }
            }
        }

        /// <summary>
        /// Visibility of processdone portbar.
        /// </summary>
        public bool ProcressDoneVisible
        {
            get
            {
                return (bool)this.GetValue(ProcressDoneVisibleProperty);
            }

            set
            {
                this.SetValue(ProcressDoneVisibleProperty, value);
            }
        }

        /// <summary>
        /// Enable all dependency property
        /// </summary>
        public bool EnableAll
        {
            get
            {
                if (this.CheckAccess() == false)
                {
                    return (bool)this.Dispatcher.Invoke(((Func<bool>)(() => this.EnableAll)));
                }
                return (bool)this.GetValue(EnableAllProperty);
            }

            set
            {
                if (this.CheckAccess() == false)
                {
                    this.Dispatcher.BeginInvoke(((Action)(() => this.EnableAll = value)));
                }
                else
                {
                    this.SetValue(EnableAllProperty, value);
                }
            }
        }

        /// <summary>
        /// The progress bar color - RED initial, changing to green when done.
        /// </summary>
        public Brush ProgressBarColor
        {
            get
            {
                if (this.CheckAccess() == false)
                {
                    return (Brush)this.Dispatcher.Invoke(((Func<Brush>)(() => this.ProgressBarColor)));
                }
                return (Brush)this.GetValue(ProgressBarColorProperty);
            }

            set
            {
                if (this.CheckAccess() == false)
                {
                    this.Dispatcher.BeginInvoke(((Action)(() => this.ProgressBarColor = value)));
                }
                else
                {
                    this.SetValue(ProgressBarColorProperty, value);
                }
            }
        }

        private void CheckCreateAndDeleteEnabled()
        {
            if (this.Dispatcher.CheckAccess() == false)
            {
                this.Dispatcher.Invoke(new Action(this.CheckCreateAndDeleteEnabled));
                return;
            }

            this.CheckIsDeleteReferenceImageEnabled();
            this.CheckIsCreateReferenceImageEnabled();
        }

        private void CheckIsCreateReferenceImageEnabled()
        {
            ((RelayCommand)this.CreateReferenceImageCommand).FireCanExecuteChanged();
        }

        private void CheckIsDeleteReferenceImageEnabled()
        {
            ((RelayCommand)this.DeleteReferenceImageCommand).FireCanExecuteChanged();
        }

        private bool IsCreateReferenceImageEnabled(object state)
        {
            long cameraId = -1;
            LightweightEntity userObject = null;

            // With no cameras, no entity is found and the command stays disabled.
            if (this.SelectedCameraIndex >= 0 && this.AllCameraObjects.Count > 0)
            {
                var icpaObject = this.AllCameraObjects[this.SelectedCameraIndex];
                cameraId = icpaObject.CameraPositionReportObject.Cam.ID;
                userObject = InstallationManager.GetLightweightEntity(this.InstallationID, cameraId);
            }

            var cam = InstallationManager.GetLightweightEntity(this.InstallationID, cameraId);
            if (userObject == null)
            {
                return false;
            }

            bool hasRightCreateReferenceImage = true;
    
            hasRightCreateReferenceImage = userObject.CurrentUserHasRight(RightType.VisualCameraCheckCreateRefImage);
     
            return hasRightCreateReferenceImage;

        }

        private bool IsDeleteReferenceImageEnabled(object state)
        {
            long cameraId = -1;
            LightweightEntity userObject = null;

            if (this.SelectedCameraIndex >= 0 && this.AllCameraObjects.Count > 0)
            {
                var icpaObject = this.AllCameraObjects[this.SelectedCameraIndex];
                cameraId = icpaObject.CameraPositionReportObject.Cam.ID;
                userObject = InstallationManager.GetLightweightEntity(this.InstallationID, cameraId);
            }

            var cam = InstallationManager.GetLightweightEntity(this.InstallationID, cameraId);

            if (userObject == null)
            {
                return false;
            }

            if (!userObject.CurrentUserHasRight(RightType.VisualCameraCheckCreateRefImage))
            {
                return false;
            }

            // Deletion is offered only to users with the create right, and only when a stored
            // reference exists.
            bool enabled = BlobEntityRelationManager.HasReference(this.InstallationID, this.AllCameraObjects[this.SelectedCameraIndex].CameraPositionReportObject.Cam.ID, BlobEntityRelationType.Image);

            return enabled;
        }

        #endregion

        #region automatic comparing stuff

        /// <summary>
        /// This property is used for showing errors in WPF UI.
        /// </summary>
        public ObservableCollection<ICPACameraObject> ListOfCameraObjects
        {
            get
            {
                return this.AllCameraObjects;
            }
        }

        /// <summary>
        /// The changed device in list.
        /// </summary>
        /// <param name="icpaObject">
        /// The ICPA object.
        /// </param>
        public void CameraSelectionChanged(ICPACameraObject icpaObject)
        {
            if (icpaObject == null)
            {
                return;
            }

            // Only one camera switch runs at a time. A second caller waits here until the first
            // one finishes.
            while (this.CameraChanging)
            {
                Thread.Sleep(50);
            }

            int retrys = 0;
            while (this.CallbackBusy)
            {
                this.WaitForCameraChange = true;
                Thread.Sleep(50);
                retrys++;
                // After about 5 seconds (100 x 50 ms) the busy flag is forced off so a stuck
                // callback cannot block the switch for ever.
                if (retrys > 100)
                {
                    this.CallbackBusy = false;
                }
            }

            this.CameraChanging = true;
            // The index must be set before ChangeCamera, because InitializeCamera and
            // GetReferenceImage read the camera through SelectedCameraIndex.
            this.SelectedCameraIndex = this.AllCameraObjects.IndexOf(icpaObject);
            this.ChangeCamera(icpaObject);
            this.WaitForCameraChange = false;
            this.CameraChanging = false;
        }

        /// <summary>
        /// The ui is changed via this method - new live picture calls
        /// </summary>
        private void ChangeCamera(ICPACameraObject icpaObject)
        {
            this.DisplayLiveImage = OemResources.BackgroundImageWaiting;
            this.DisplayReferenceImage = OemResources.BackgroundImageWaiting;

            this.InitializeCamera(icpaObject);
            // The stream is created and initialised before Play. The 100 ms pause comes between
            // the two.
            Thread.Sleep(100);

            this.CameraGridObjectInstance.Play();

            this.CheckCreateAndDeleteEnabled();
        }

        #endregion

        #region automatic comparing logic

        /// <summary>
        /// Checks if automatic process is ended.
        /// </summary>
        private void SemiAutomaticEndedCallback(Task task)
        {
            if (this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action<Task>(this.SemiAutomaticEndedCallback), task);
                return;
            }

            this.LockUi(false);
        }

        /// <summary>
        /// The task semiautomatic process, automatic mode - dependent from automatic = true computes the cam - skip is done automatic
        /// </summary>
        private void TaskSemiAutomaticProcess()
        {
            this.AutoDone = false;
            this.TimeoutCounter = 0;
            while (this.SelectedCameraIndex < this.AllCameraObjects.Count && this.AutoDone == false)
            {
                //// If the camera does not have any reference, automatically skip it.
                if (this.AllCameraObjects[this.SelectedCameraIndex].CameraPositionReportObject.ReferenceView == null)
                {
                    // A camera without a reference view is skipped and never compared.
                    this.CamSkip();
                }

                this.TimeoutCounter++;
                // The loop polls every 100 ms, so 50 rounds is about 5 seconds without more than 5
                // frames. The camera is then treated as having no signal: it is rejected with
                // noSignal true, or the run stops when StopOnDifferences is set.
                if (this.TimeoutCounter > 50)
                {
                    // Camera does not begin to work after 5 sec: We say that something is wrong with camera and ignore it
                    if (this.AllCameraObjects[this.SelectedCameraIndex].CameraPositionReportObject.ReferenceView == null)
                    {
                        this.CamSkip();
                    }

                    this.TimeoutCounter = 0;

                    // Check if we have to stop at an camera with difference.
                    if (this.StopOnDifferences)
                    {
                        this.AutoDone = true;
                    }
                    else
                    {
                        this.RejectCam(true);
                    }
                }
                else
                {
                    // FrameCounter is reset to 0 by GoToNextCam, so a verdict needs at least 6
                    // processed frames from the newly selected camera. This keeps the last
                    // difference value of the previous camera from deciding for this one.
                    if (this.FrameCounter > 5)
                    {
                        // If the camera does not have any reference
                        if (this.AllCameraObjects[this.SelectedCameraIndex].CameraPositionReportObject.ReferenceView == null)
                        {
                            this.CamSkip();
                        }

                        this.TimeoutCounter = 0;

                        // Reject or accept cam; and maybe stop at difference
                        if (this.DiffCountPercentForGui > this.TempThresholdSliderValue)
                        {
                            // Check if we have to stop at an camera with difference.
                            if (this.StopOnDifferences)
                            {
                                this.AutoDone = true;
                            }
                            else
                            {
                                //// False because we have a difference
                                this.RejectCam(false);
                            }
                        }
                        else
                        {
                            this.AcceptCam();
                        }
                    }
                    else
                    {
                        Thread.Sleep(100);
                    }
                }
            }
        }

        /// <summary>
        /// The do skip in automatic mode.
        /// </summary>
        private void CamSkip()
        {
            if (this.SelectedCameraIndex >= 0 && this.SelectedCameraIndex < this.AllCameraObjects.Count)
            {
                this.AllCameraObjects[this.SelectedCameraIndex].Skip();
            }

            this.GoToNextCam(1);
        }

        /// <summary>
        /// The cam is accepted while in camera object, only to be used in automatic mode.
        /// </summary>
        private void AcceptCam()
        {
            if (this.AllCameraObjects.Count <= 0)
            {
                return;
            }

            if (this.AllCameraObjects[this.SelectedCameraIndex] != null)
            {
                this.AllCameraObjects[this.SelectedCameraIndex].Accesp();
                // Threshold, difference and the current images are stored on the camera so the
                // printed report shows them.
                this.AllCameraObjects[this.SelectedCameraIndex].CameraPositionReportObject.threshold = this.TempThresholdSliderValue;
                this.AllCameraObjects[this.SelectedCameraIndex].CameraPositionReportObject.difference = this.DiffCountPercentForGui;
                this.AddActualViews(this.AllCameraObjects[this.SelectedCameraIndex]);
            }

            this.GoToNextCam(1);
        }

        /// <summary>
        /// The cam is rejected while in camera object, only to be used in automatic mode.
        /// </summary>
        private void RejectCam(bool noSignal)
        {
            if (this.AllCameraObjects.Count <= 0)
            {
                return;
            }

            if (this.AllCameraObjects[this.SelectedCameraIndex] != null)
            {
                this.AllCameraObjects[this.SelectedCameraIndex].Reject(noSignal);
                this.AllCameraObjects[this.SelectedCameraIndex].CameraPositionReportObject.threshold = this.TempThresholdSliderValue;
                this.AllCameraObjects[this.SelectedCameraIndex].CameraPositionReportObject.difference = this.DiffCountPercentForGui;
                this.AddActualViews(this.AllCameraObjects[this.SelectedCameraIndex]);
            }

            this.GoToNextCam(1);
        }

        /// <summary>
        /// The go to next cam for next camera calculation step, only to be used in automatic mode.
        /// </summary>
        private void GoToNextCam(int step)
        {
            // Reset Framecounter
            this.FrameCounter = 0;

            int current = -1;

            if (this.SelectedItemListView < 0)
            {
                return;
            }

            // The next camera is chosen through SelectedItemListView, the list selection, and not
            // through SelectedCameraIndex.
            current = this.SelectedItemListView;
            int next = current + step;
            if (next < 0)
            {
                next = 0;
            }

            this.DisplayLiveImage = OemResources.BackgroundImageWaiting;
            if (next > this.AllCameraObjects.Count - 1)
            {
              // Bar for automatic process done; all Cams were inited
              try
              {
                // On the last camera the progress is computed both here and again below. Any
                // exception from it is ignored.
                this.CalculateProgressBar(step, current, next);
              }
              catch
              {
              }

              // After the last camera the report opens and the automatic loop ends.
              this.FinishReport();
              this.AutoDone = true;
            }
            else
            {
                this.SelectedItemListView = next;
              }

            try
            {
              this.CalculateProgressBar(step, current, next);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Adds all necessary views to camera.
        /// </summary>
        /// <param name="actualObject">
        /// The actual object.
        /// </param>
        private void AddActualViews(ICPACameraObject actualObject)
        {
            if (actualObject == null)
            {
                return;
            }

            if (this.ImageDiff != null)
            {
                actualObject.CameraPositionReportObject.DifferentialView = ImageProcessing.ConvertBgrbyteArrayToImage(this.ImageDiff, false, this.CurrentWidth, this.CurrentHeight);
            }
            else
            {
                actualObject.CameraPositionReportObject.DifferentialView = ImageCacheManager.GetImage(this.InstallationID, (long)ImageCacheType.PlaceholderNoContent, -1);
            }

            if (this.LiveImageAsByte != null)
            {
                actualObject.CameraPositionReportObject.ActualView = ImageProcessing.ConvertBgrbyteArrayToImage(this.LiveImageAsByte, false, this.CurrentWidth, this.CurrentHeight);
            }
            else
            {
                actualObject.CameraPositionReportObject.ActualView = ImageCacheManager.GetImage(this.InstallationID, (long)ImageCacheType.PlaceholderNoContent, -1);
            }

            if (this.ReferenceImageAsByte != null)
            {
                actualObject.CameraPositionReportObject.ReferenceView = ImageProcessing.ConvertBgrbyteArrayToImage(this.ReferenceImageAsByte, false, this.CurrentWidth, this.CurrentHeight);
            }
            else
            {
                actualObject.CameraPositionReportObject.ReferenceView = ImageCacheManager.GetImage(this.InstallationID, (long)ImageCacheType.PlaceholderNoContent, 200);
            }
        }

        /// <summary>
        /// The finish report.
        /// </summary>
        private void FinishReport()
        {
            if (this.CheckAccess() == false)
            {
                this.Dispatcher.BeginInvoke(((Action)(this.FinishReport)));
            }
            else
            {
                this.ProcressDonValue = 0;

                var printReportView = new ICPAPrintReport();

                var printReportViewModel = new ICPAPrintReportViewModel(this.AllCameraObjects);
                printReportView.DataContext = printReportViewModel;
                printReportView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                VmsDialogs.ShowDialog(printReportView);
            }
        }

        /// <summary>
        /// Calculates done portbar can only be used if automatic mode is in use.
        /// </summary>
        /// <param name="step">
        /// The step.
        /// </param>
        /// <param name="current">
        /// The current camera index.
        /// </param>
        /// <param name="next">
        /// The next index.
        /// </param>
        private void CalculateProgressBar(int step, int current, int next)
        {
            // Math.Max avoids division by zero with an empty list. Example: 4 cameras, current 1,
            // step 1 gives 2 * 100 / 4 = 50 and the label "2 / 4".
            var allCameras = Math.Max(1, this.AllCameraObjects.Count);
            var currentIndex = Math.Min(current + step, allCameras);
            var tmp = (currentIndex * 100) / allCameras;
            tmp = Math.Max(0, tmp);
            tmp = Math.Min(tmp, 100);
            this.ProcressDonValue = tmp;
            this.LabelDone = string.Format("{0} / {1}", next, this.AllCameraObjects.Count);
        }

        #endregion

        #region dispose

        public void Dispose()
        {
            // A second call does nothing.
            if (this.IsDisposed)
            {
                return;
            }

            if (this.CameraGridObjectInstance != null)
            {
                // stop camera playback
                if (this.CameraGridObjectInstance.IsPlaying)
                {
                    this.CameraGridObjectInstance.Stop();
                }

                this.CameraGridObjectInstance.Dispose();
                this.CameraGridObjectInstance = null;
            }

            this.IsDisposed = true;
        }

        private bool IsDisposed;

        #endregion

        /// <summary>
        /// Opening result dialog.
        /// </summary>
        /// <param name="param">
        /// The param.
        /// </param>
        public void OpenPrintDialog(object param)
        {
            this.FinishReport();
        }

        /// <summary>
        /// The do cam accept.
        /// </summary>
        /// <param name="param">
        /// The param.
        /// </param>
        public void DoCamAccept(object param)
        {
            this.AcceptCam();
        }

        /// <summary>
        /// The do cam reject.
        /// </summary>
        /// <param name="param">
        /// The param.
        /// </param>
        public void DoCamReject(object param)
        {
            // Setting AutoDone ends a running automatic loop after this rejection.
            this.AutoDone = true;
            this.RejectCam(false);
        }

        /// <summary>
        /// Selected item list view propertychanged event.
        /// </summary>
        private static void OnSelectedItemListViewChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// The do go previous cam.
        /// </summary>
        /// <param name="o">
        /// The o.
        /// </param>
        private void DoGoPreviousCam(object o)
        {
            if (this.SelectedItemListView > 0)
            {
                this.SelectedItemListView -= 1;
            }
        }
   
        /// <summary>
        /// This Method starts the automatic process
        /// </summary>
        /// <param name="o">
        /// The o.
        /// </param>
        private void SemiAutomaticProcess(object o)
        {
            this.LockUi(true);

            var task = new Task(() => this.TaskSemiAutomaticProcess());

            // The continuation also runs when the task faults, so the UI is unlocked in every
            // case.
            task.ContinueWith(this.SemiAutomaticEndedCallback);
            task.Start();
        }

        /// <summary>
        /// The do exit command.
        /// </summary>
        /// <param name="obj">
        /// The obj.
        /// </param>
        public void DoExitCommand(object obj)
        {
            this.Dispose();
            // The command parameter must be the window to close.
            Window window = (Window)obj;
            window.Close();
        }

        public ICPAViewModel(Guid installationID)
        {
            InstallationID = installationID;

            InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(InstallationID);
            if (installation != null)
            {
                EntityAgent entityAgent = installation.EntityAgent;

                this.OpenPrintDialogCommand = new RelayCommand((object param) => this.OpenPrintDialog(param));
                this.CamAcceptCommand = new RelayCommand(this.DoCamAccept);
                this.CamRejectCommand = new RelayCommand(this.DoCamReject);
                this.PreviousCamCommand = new RelayCommand(this.DoGoPreviousCam);
                this.CreateReferenceImageCommand = new RelayCommand(this.DoCreateNewrefImage, this.IsCreateReferenceImageEnabled);
                this.DeleteReferenceImageCommand = new RelayCommand(this.DoDeleterefImage, this.IsDeleteReferenceImageEnabled);

                this.StartAutoModeCommand = new RelayCommand(this.SemiAutomaticProcess);
                this.ExitCommand = new RelayCommand(this.DoExitCommand);

                // Set Standard reference and live image; so that start screen isn't empty.
                this.DisplayReferenceImage = OemResources.BackgroundImageWaiting;
                this.DisplayLiveImage = OemResources.BackgroundImageWaiting;

                this.AllCameraObjects = new ObservableCollection<ICPACameraObject>();

                // Bool makes visible Count label and Cameraname label
                this.ProcressDoneVisible = true;

                // Reference images for one instance are static; so we only have to call 1 time per camera; some cameras do not have a reference ..
                var camBoolListResult = entityAgent.GetHeavyweightEntitiesByType<VideoSourceEntity>(EntityType.SystemSettingsCameraManagement_OwnDVREntry);
                if (camBoolListResult.Result == Error.OK)
                {
                    int count = 0;
                    foreach (var cam in camBoolListResult.ReturnValue)
                    {
                        if (cam != null)
                        {
                            // Only cameras that are enabled, not archive entries, visible to the
                            // user and enabled through inheritance are listed.
                            if (cam.Enabled && !cam.Archive.IsArchive)
                            {
                                LightweightEntity currUser =
                                    InstallationManager.GetLightweightEntity(InstallationID, cam.ID);

                                if (currUser != null)
                                {
                                    if (currUser.CurrentUserHasRight(RightType.VisualCameraCheckView) && currUser.InheritedEnabled)
                                    {
                                        CameraPositionReportObject camPosRepObj = new CameraPositionReportObject(cam);
                                        MethodResult<System.Drawing.Image> img = BlobEntityRelationManager.GetFirstImage(InstallationID, camPosRepObj.Cam.ID, BlobEntityRelationType.Image);
                                        if (img.Result != Error.OK)
                                        {
                                            Log.Info("ICPAViewModel", "Cannot get reference image: " + img.Result);
                                        }
                                        else
                                        {
                                            Image reference = img.ReturnValue;
                                            if (reference != null)
                                            {
                                                camPosRepObj.ReferenceView = reference;
                                            }
                                        }

                                        ICPACameraObject icpaObject = new ICPACameraObject(camPosRepObj);

                                        // A camera whose entity status is not OK is still listed,
                                        // but it is marked with an error.
                                        if (currUser.Status != LightweightEntity.EntityStatus.OK)
                                        {
                                            icpaObject.CameraHasError = Resource1.Common_Caption_Error;
                                        }
                                        else
                                        {
                                            icpaObject.CameraHasError = string.Empty;
                                        }

                                        this.AllCameraObjects.Add(icpaObject);
                                        count++;
                                    }
                                }
                            }
                        }
                    }
                }
                
                // To guarantee that progressbar visualy shows x/x does not matter what happens
                this.ProcressDoneMax = 100;

                // Check if Create reference image and delete reference image are enabled.
                this.CheckCreateAndDeleteEnabled();
            }
            
            else
            {
                Log.Warn("ICPAViewModel(GUID)", "InstallationFacade is null");
            }
        }

        protected virtual bool IsThereAReferenceImage()
        {
            return this.AllCameraObjects[this.SelectedCameraIndex].CameraPositionReportObject.ReferenceView != null;
        }

        protected virtual void CheckAndDisplayRatioErrors(double ratioDifference)
        {
            if (ratioDifference > 0.001)
            {
                this.AllCameraObjects[this.SelectedCameraIndex].CameraRefState = Resource1.ICPAStateNoRatioMatch;
            }
            else
            {
                this.AllCameraObjects[this.SelectedCameraIndex].CameraRefState = string.Empty;
            }
        }

        /// <summary>
        /// The init camera.
        /// </summary>
        /// <param name="icpaObject">
        /// The ICPA object.
        /// </param>
        private void InitializeCamera(ICPACameraObject icpaObject)
        {
            LightweightEntity currUser = InstallationManager.GetLightweightEntity(this.InstallationID, icpaObject.CameraPositionReportObject.Cam.ID);

            if (currUser.Status != LightweightEntity.EntityStatus.OK)
            {
                icpaObject.CameraHasError = Resource1.Common_Caption_Error;
            }
            else
            {
                icpaObject.CameraHasError = string.Empty;
            }

            // Sizes return to the 320x240 default and the image buffers are cleared, so nothing
            // from the previous camera is compared with the new stream. The real sizes are set
            // again from the first frame.
            this.IsInitialFrame = true;
            this.CurrentWidth = DEST_WIDTH;
            this.CurrentHeight = 240;
            this.HasRightCreateRefImage = currUser.CurrentUserHasRight(RightType.VisualCameraCheckCreateRefImage);
            
            this.CameraNameLabel = icpaObject.CameraName;

            this.LiveImageAsByte = null;
            this.ReferenceImageAsByte = null;
            this.ImageDiff = null;

            this.GetLiveStream(icpaObject);
          
            // RefImageWidth and RefImageHeight are updated only when a stored reference exists.
            // Otherwise they keep their previous values.
            Image refImage = this.GetReferenceImage();

            if (refImage != null)
            {
                this.RefImageWidth = refImage.Width;
                this.RefImageHeight = refImage.Height;
            }
        }

        private void StopCreatingRefImage(bool fail)
        {
            this.ProgressBarCreateRefImageVisible = false;
            this.ProgressBarCreateRefImageValue = 0;
            this.BackgroundImageCounter = 0;
            this.LockUi(false);

            if (fail)
            {
                this.AllCameraObjects[this.SelectedCameraIndex].CameraHasError = Resource1.Common_Caption_Error;
            }
        }

        /// <summary>
        /// The get reference image.
        /// </summary>
        /// <returns>
        /// The Image.
        /// </returns>
        private Image GetReferenceImage()
        {
            if (BlobEntityRelationManager.HasReference(this.InstallationID, this.AllCameraObjects[this.SelectedCameraIndex].CameraPositionReportObject.Cam.ID, BlobEntityRelationType.Image))
            {
                var result = BlobEntityRelationManager.GetFirstImage(this.InstallationID, this.AllCameraObjects[this.SelectedCameraIndex].CameraPositionReportObject.Cam.ID, BlobEntityRelationType.Image);

                if (result.Result != Error.OK)
                {
                    Log.Info("ICPAViewModel", "Cannot get reference image: " + result.Result);
                    this.AllCameraObjects[this.SelectedCameraIndex].CameraPositionReportObject.ReferenceView = null;
                    return null;
                }

                var reference = result.ReturnValue;
                this.AllCameraObjects[this.SelectedCameraIndex].CameraPositionReportObject.ReferenceView = reference;
                // A clone is converted, so ReferenceView keeps the image object that is stored on
                // the camera.
                this.ReferenceImageAsByte = ImageProcessing.ConvertImageToBgrByteArray((Image)reference.Clone());

                return reference;
            }

            this.AllCameraObjects[this.SelectedCameraIndex].CameraPositionReportObject.ReferenceView = null;
            return null;
        }

        /// <summary>
        /// The re init.
        /// </summary>
        /// <param name="img">
        /// The img.
        /// </param>
        /// <param name="length">
        /// The length.
        /// </param>
        private object ReInitLock = new object();

        private void ReInit(ref byte[] img, int length)
        {
            lock (this.ReInitLock)
            {
                // A buffer is reused when its length already matches. Otherwise a new zeroed array
                // replaces it.
                if (img == null || img.Length != length)
                {
                    img = new byte[length];
                    img.Initialize();
                }
            }
        }

        /// <summary>
        /// This method returns the lowest value of the parameters, but returns 0 for empty ones
        /// </summary>
        private int LowestValue(params int[] p)
        {
            // If every value is 0, or none is given, int.MaxValue is returned.
            int min = int.MaxValue;
            for (int i = 0; i < p.Length; i++)
            {
                if (p[i] < min && p[i] != 0)
                {
                    min = p[i];
                }
            }

            return min;
        }

        /// <summary>
        /// Is Invoked from separate process and checks if the camera has lost the signal.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void OnConnectionLostTimerElapsed(object sender, ElapsedEventArgs e)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new ElapsedEventHandler(this.OnConnectionLostTimerElapsed), sender, e);
                return;
            }

            this.StopCreatingRefImage(true);
        }
        #region lockui

        /// <summary>
        /// The lock ui lock.
        /// </summary>
        /// <param name="enabled">
        /// The enabled.
        /// </param>
        private void LockUi(bool enabled)
        {
            if (this.CheckAccess() == false)
            {
                this.Dispatcher.BeginInvoke((Action)(() => this.LockUi(enabled)));
                return;
            }

            // Locking sets EnableAll to false and shows the wait cursor. Calls from other threads
            // are queued to the dispatcher.
            this.EnableAll = !enabled;
            if (enabled)
            {
                DelegateUtils.SetWaitCursor();
            }
            else
            {
                DelegateUtils.ResetWaitCursor();
            }
        }

        #endregion
    }
}
