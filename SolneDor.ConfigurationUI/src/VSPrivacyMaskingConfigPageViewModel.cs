namespace SolneDor.ConfigurationUI
{
    using SolneDor.Base;
    using SolneDor.BusinessLogic;
    using SolneDor.Controls;
    using SolneDor.Controls.Archive;
    using SolneDor.Controls.ViewModels.Configuration;
    using SolneDor.Media;
    using SolneDor.ImageResources;
    using SolneDor.TextResources;
    using SolneDor.Media.GridObjects;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Reflection;
    using System.Threading;

    /// <summary>
    /// Description: The data context for the privacy masking configuration config page.
    /// </summary>
    public class VSPrivacyMaskingConfigPageViewModel : VSConfigPageViewModel
    {
        /// <summary>
        /// The configuration of the video sources shown on this page.
        /// </summary>
        public IMultiVideoSourceConfiguration VideoSource;

        /// <summary>
        /// Hidden camera object used to grab the reference image.
        /// </summary>
        private CameraGridObjectImpl _hiddenCameraGridObject;

        /// <summary>
        /// True while a reference frame is requested from the hidden camera object.
        /// </summary>
        private bool _requestReferenceFrame;

        #region Properties

        /// <summary>
        /// This variable is private so that the UI has to use the databindable GridObject properties (dependency properties) to map to the private variable.
        /// </summary>
        private static readonly DependencyProperty GridObjectVMProperty =
            DependencyProperty.Register("GridObjectVM",  typeof(GridObjectViewModel),  typeof(VSPrivacyMaskingConfigPageViewModel));

        /// <summary>
        /// The Camera grid object data.
        /// </summary>
        public GridObjectViewModel GridObjectVM
        {
            get { return (GridObjectViewModel)GetValue(GridObjectVMProperty); }
            set { SetValue(GridObjectVMProperty, value); }
        }

        /// <summary>
        /// This variable is private so that the UI has to use the databindable GridObject properties (dependency properties) to map to the private variable.
        /// </summary>
        private static readonly DependencyProperty ShapeDrawingOverlayControlProperty = DependencyProperty.Register("ShapeDrawingOverlayControl", typeof(UserControl), typeof(VSPrivacyMaskingConfigPageViewModel));

        /// <summary>
        /// Instance of the shape drawing overlay control.
        /// </summary>
        public UserControl ShapeDrawingOverlayControl
        {
            get { return (UserControl)GetValue(ShapeDrawingOverlayControlProperty); }
            set { SetValue(ShapeDrawingOverlayControlProperty, value); }
        }

        /// <summary>
        /// Defines whether privacy masking is enabled.
        /// </summary>
        public static readonly DependencyProperty EnablePrivacyMaskingProperty = DependencyProperty.Register("EnablePrivacyMasking", typeof(MultiConfigViewModel<bool>), typeof(VSPrivacyMaskingConfigPageViewModel));

        /// <summary>
        /// Defines whether privacy masking is enabled.
        /// </summary>
        public MultiConfigViewModel<bool> EnablePrivacyMasking
        {
            get { return (MultiConfigViewModel<bool>)GetValue(EnablePrivacyMaskingProperty); }
            set { SetValue(EnablePrivacyMaskingProperty, value); }
        }

        /// <summary>
        /// Activates the static objects masking mode.
        /// </summary>
        public static readonly DependencyProperty IsStaticObjectsModeActiveProperty = DependencyProperty.Register("IsStaticObjectsModeActive",
                typeof(MultiConfigViewModel<bool>), typeof(VSPrivacyMaskingConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Activates the static objects masking mode.
        /// </summary>
        public MultiConfigViewModel<bool> IsStaticObjectsModeActive
        {
            get { return (MultiConfigViewModel<bool>)GetValue(IsStaticObjectsModeActiveProperty); }
            set { SetValue(IsStaticObjectsModeActiveProperty, value); }
        }

        /// <summary>
        /// Activates the scrambling masking mode.
        /// </summary>
        public static readonly DependencyProperty IsScramblingModeActiveProperty = DependencyProperty.Register("IsScramblingModeActive",
                typeof(MultiConfigViewModel<bool>), typeof(VSPrivacyMaskingConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Activates the scrambling masking mode.
        /// </summary>
        public MultiConfigViewModel<bool> IsScramblingModeActive
        {
            get { return (MultiConfigViewModel<bool>)GetValue(IsScramblingModeActiveProperty); }
            set { SetValue(IsScramblingModeActiveProperty, value); }
        }

        /// <summary>
        /// Project scrambling office mode reference image.
        /// </summary>
        public static readonly DependencyProperty ScramblingOfficeModeReferenceImageProperty =
            DependencyProperty.Register("ScramblingOfficeModeReferenceImage", typeof(MultiConfigViewModel<ImageSource>), typeof(VSPrivacyMaskingConfigPageViewModel),
                new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Project scrambling office mode reference image..
        /// </summary>
        public MultiConfigViewModel<ImageSource> ScramblingOfficeModeReferenceImage
        {
            get { return (MultiConfigViewModel<ImageSource>)GetValue(ScramblingOfficeModeReferenceImageProperty); }
            set { SetValue(ScramblingOfficeModeReferenceImageProperty, value); }
        }


        /// <summary>
        /// Activates the moving objects masking mode.
        /// </summary>
        public static readonly DependencyProperty IsMovingObjectsModeActiveProperty = DependencyProperty.Register("IsMovingObjectsModeActive",
                typeof(MultiConfigViewModel<bool>), typeof(VSPrivacyMaskingConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Activates the moving objects masking mode.
        /// </summary>
        public MultiConfigViewModel<bool> IsMovingObjectsModeActive
        {
            get { return (MultiConfigViewModel<bool>)GetValue(IsMovingObjectsModeActiveProperty); }
            set { SetValue(IsMovingObjectsModeActiveProperty, value); }
        }
        
        /// <summary>
        /// This object is used to configure the whole camera picture to be masked.
        /// </summary>
        public static readonly DependencyProperty EnableFullStaticObjectsModeProperty = DependencyProperty.Register("EnableFullStaticObjectsMode",
                typeof(MultiConfigViewModel<bool>), typeof(VSPrivacyMaskingConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// This object is used to configure the whole camera picture to be masked.
        /// </summary>
        public MultiConfigViewModel<bool> EnableFullStaticObjectsMode
        {
            get { return (MultiConfigViewModel<bool>)GetValue(EnableFullStaticObjectsModeProperty); }
            set { SetValue(EnableFullStaticObjectsModeProperty, value); }
        }

        /// <summary>
        /// Static object masking regions in relative image coordinates collection.
        /// </summary>
        public static readonly DependencyProperty StaticMasksProperty = DependencyProperty.Register("StaticMasks", typeof(MultiConfigViewModel<UniversalShapeCollection>), typeof(VSPrivacyMaskingConfigPageViewModel));

        /// <summary>
        /// Static object masking regions in relative image coordinates collection.
        /// </summary>
        public MultiConfigViewModel<UniversalShapeCollection> StaticMasks
        {
            get { return (MultiConfigViewModel<UniversalShapeCollection>)GetValue(StaticMasksProperty); }
            set { SetValue(StaticMasksProperty, value); }
        }

        /// <summary>
        /// Chosen mask color.
        /// </summary>
        public static readonly DependencyProperty SelectedMaskColorProperty = DependencyProperty.Register("SelectedMaskColor",
                typeof(MultiConfigViewModel<KeyValuePair<string, Color>>), typeof(VSPrivacyMaskingConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Possible mask colors that can be chosen.
        /// </summary>
        public ObservableCollection<KeyValuePair<string, Color>> MyColors { get; private set; }

        /// <summary>
        /// Chosen mask color.
        /// </summary>
        public MultiConfigViewModel<KeyValuePair<string, Color>> SelectedMaskColor
        {
            get { return (MultiConfigViewModel<KeyValuePair<string, Color>>)GetValue(SelectedMaskColorProperty); }
            set { SetValue(SelectedMaskColorProperty, value); }
        }

        /// <summary>
        /// Transparency of the masking regions 0 ... 100.
        /// </summary>
        public static readonly DependencyProperty TransparencyLevelProperty = DependencyProperty.Register("TransparencyLevel", typeof(MultiConfigViewModel<int>),
                typeof(VSPrivacyMaskingConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Transparency of the masking regions 0 ... 100.
        /// </summary>
        public MultiConfigViewModel<int> TransparencyLevel
        {
            get { return (MultiConfigViewModel<int>)GetValue(TransparencyLevelProperty); }
            set { SetValue(TransparencyLevelProperty, value); }
        }

        /// <summary>
        /// Masking duration in seconds.
        /// </summary>
        public static readonly DependencyProperty MaskingDurationProperty = DependencyProperty.Register("MaskingDuration", typeof(MultiConfigViewModel<int>),
                typeof(VSPrivacyMaskingConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Masking duration in seconds.
        /// </summary>
        public MultiConfigViewModel<int> MaskingDuration
        {
            get { return (MultiConfigViewModel<int>)GetValue(MaskingDurationProperty); }
            set { SetValue(MaskingDurationProperty, value); }
        }

        /// <summary>
        /// Granularity of the moving object masking.
        /// 0 = low, 1 = medium, 2 = high
        /// </summary>
        public static readonly DependencyProperty MaskingGranularityProperty = DependencyProperty.Register("MaskingGranularity", typeof(MultiConfigViewModel<int>),
                typeof(VSPrivacyMaskingConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Granularity of the moving object masking.
        /// 0 = low, 1 = medium, 2 = high
        /// </summary>
        public MultiConfigViewModel<int> MaskingGranularity
        {
            get { return (MultiConfigViewModel<int>)GetValue(MaskingGranularityProperty); }
            set { SetValue(MaskingGranularityProperty, value); }
        }

        /// <summary>
        /// Sensitivity of the moving object masking (0 = Low, 100 = High).
        /// </summary>
        public static readonly DependencyProperty MaskingSensitivityProperty = DependencyProperty.Register("MaskingSensitivity", typeof(MultiConfigViewModel<int>),
                typeof(VSPrivacyMaskingConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Sensitivity of the moving object masking (0 = Low, 100 = High).
        /// </summary>
        public MultiConfigViewModel<int> MaskingSensitivity
        {
            get { return (MultiConfigViewModel<int>)GetValue(MaskingSensitivityProperty); }
            set { SetValue(MaskingSensitivityProperty, value); }
        }

        /// <summary>
        /// Enables Black and White alarm frame.
        /// </summary>
        public static readonly DependencyProperty IsBlackAndWhiteActivatedProperty = DependencyProperty.Register("IsBlackAndWhiteActivated",
                typeof(MultiConfigViewModel<bool>), typeof(VSPrivacyMaskingConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Enables Black and White alarm frame.
        /// </summary>
        public MultiConfigViewModel<bool> IsBlackAndWhiteActivated
        {
            get { return (MultiConfigViewModel<bool>)GetValue(IsBlackAndWhiteActivatedProperty); }
            set { SetValue(IsBlackAndWhiteActivatedProperty, value); }
        }

        /// <summary>
        /// Holds all data of the shape drawing.
        /// </summary>
        public static readonly DependencyProperty ShapeDrawingVMProperty = DependencyProperty.Register("ShapeDrawingVM", typeof(ShapeDrawingControlViewModel), typeof(VSPrivacyMaskingConfigPageViewModel));

        /// <summary>
        /// Holds all data of the drawing region control.
        /// </summary>
        public ShapeDrawingControlViewModel ShapeDrawingVM
        {
            get { return (ShapeDrawingControlViewModel)GetValue(ShapeDrawingVMProperty); }
            set { SetValue(ShapeDrawingVMProperty, value); }
        }

        #endregion

        #region Commands

        /// <summary>
        /// This command will show a question dialog. If selected with yes the saved object history will be delete.
        /// </summary>
        public ICommand DeleteHistoryCommand { get; private set; }

        /// <summary>
        /// Load a reference image for the office mode scrambling.
        /// </summary>
        public ICommand LoadReferenceImageCommand { get; private set; }

        /// <summary>
        /// Deletes all shape drawings from the camera picture.
        /// </summary>
        public ICommand DeleteAllShapesCommand { get; protected set; }

        /// <summary>
        /// Deletes the selected shape drawing from the camera picture.
        /// </summary>
        public ICommand DeleteSelectedShapeCommand { get; protected set; }

        /// <summary>
        /// Activates the rectangle drawing.
        /// </summary>
        public ICommand RectangleCommand { get; protected set; }

        /// <summary>
        /// Activates the ellispe drawing.
        /// </summary>
        public ICommand EllipseCommand { get; protected set; }

        /// <summary>
        /// Activates the polygon drawing.
        /// </summary>
        public ICommand PolygonCommand { get; protected set; }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="VSPrivacyMaskingConfigPageViewModel" /> class.
        /// </summary>
        public VSPrivacyMaskingConfigPageViewModel()
        {
            // IgnoreModified stays true while commands, colours and the drawing view model are
            // built, so setup never marks the page as modified; it must be reset to false before
            // any user edit arrives.
            IgnoreModified = true;
            PageCaption = Resource1.ConfigurationMenuSec2Con10;
            MyColors = new ObservableCollection<KeyValuePair<string, Color>>();
            InitCommands();
            InitColors();
            InitShapeDrawingViewModel();
            IgnoreModified = false;

            // The overlay is created after the drawing view model because its DataContext is this
            // page and its bindings read ShapeDrawingVM. A failure here is only logged, so
            // ShapeDrawingOverlayControl can stay null and PageShow then passes null to
            // AddControlToOSD.
            try
            {
                ShapeDrawingOverlayControl = new ShapeDrawingOverlay();
                ShapeDrawingOverlayControl.DataContext = this;
            }
            catch (Exception e)
            {
                Log.Error("VSPrivacyMaskingConfigPageViewModel", "Error Initializing ShapeDrawingOverlayControl: " + e.Message);
            }
        }

        /// <summary>
        /// Initialize all the commands.
        /// </summary>
        private void InitCommands()
        {
            DeleteHistoryCommand = new RelayCommand(param => DeleteHistoryCommandHandler());
            LoadReferenceImageCommand = new RelayCommand(param => LoadReferenceImageCommandHandler());
            DeleteAllShapesCommand = new RelayCommand(param => DeleteAllShapesCommandHandler());
            DeleteSelectedShapeCommand = new RelayCommand(param => DeleteSelectedShapeCommandHandler());
            RectangleCommand = new RelayCommand(param => SetDrawingMode(ShapeType.Rectangle));
            EllipseCommand = new RelayCommand(param => SetDrawingMode(ShapeType.Ellipse));
            PolygonCommand = new RelayCommand(param => SetDrawingMode(ShapeType.Polygon));
        }

        /// <summary>
        /// Initialize all mask color combobox items.
        /// </summary>
        private void InitColors()
        {
            MyColors.Clear();
            // Every public static property of Colors is listed, named after the property, so the
            // combo box offers the full WPF named colour set in reflection order. Duplicate colour
            // values (for example two names for the same ARGB) each get their own entry.
            PropertyInfo[] properties = typeof(Colors).GetProperties(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
            foreach (PropertyInfo prop in properties)
            {
                // Colors properties are static, so the instance argument is null.
                Color col = (Color)prop.GetValue(null, null);
                MyColors.Add(new KeyValuePair<string, Color>(prop.Name, col));
            }
        }

        /// <summary>
        /// Initialize the shape drawing region.
        /// </summary>
        private void InitShapeDrawingViewModel()
        {
            ShapeDrawingVM = new ShapeDrawingControlViewModel();
            // Select is included so existing masks can be picked for deletion or editing alongside
            // the three drawing modes.
            ShapeDrawingVM.SetSupportedDrawingModes(ShapeType.Ellipse | ShapeType.Polygon | ShapeType.Rectangle | ShapeType.Select);
            // Borders are transparent so a mask covers only its fill area, with no outline of a
            // different colour at the edge.
            ShapeDrawingVM.DefaultShapeBorderColor = Colors.Transparent;

            // Register for ElementAdded, ElementDeleted, ElementModified event
            ShapeDrawingVM.OnElementAdded += RegionsChangedEventCallback;
            // All three events share one callback that re-reads the whole shape set, so the order
            // and kind of change do not matter.
            ShapeDrawingVM.OnElementDeleted += RegionsChangedEventCallback;
            ShapeDrawingVM.OnElementModified += RegionsChangedEventCallback;
        }

        /// <summary>
        /// Current logical log context for this view.
        /// </summary>
        private static ILogger Log = LoggerFactory.GetLogger(typeof(VSPrivacyMaskingConfigPageViewModel));

        /// <summary>
        /// Dispose view model
        /// </summary>
        public override void Dispose()
        {
            try
            {
                // The hidden camera object exists only after a reference image was requested,
                // hence the null-conditional call.
                _hiddenCameraGridObject?.Dispose();
                GridObjectVM?.Dispose();
            }
            catch (Exception e)
            {
                // Dispose never throws; a failure in the first call is logged and skips disposing
                // GridObjectVM.
                Log.Info("Dispose", "Exception: " + e);
            }
        }

        /// <summary>
        /// Event handler after deletion of history confirmation has been triggered.
        /// </summary>
        private void DeleteHistoryCommandHandler()
        {
            // 1. Store current configuration, e.g. motions etc.
            UpdateEntity(null);
            // The page values are written to the entity and the masks stored before the question
            // is shown, so the history is deleted against the configuration currently on screen,
            // even if the user answers no.
            VideoSource.StorePrivacyMasks();

            // 2. Show a question to delete the history.
            string question = Resource1.VideoSource_Config_PrivacyMasking_ClearHistoryMsg;
            string msg = Resource1.VideoSource_Config_PrivacyMasking_ClearHistoryDesc;
            // Only an explicit Yes deletes the history; any other result leaves it untouched.
            if (VmsDialogs.ShowQuestion(question, msg, false) == VmsDialogResult.Yes)
            {
                VideoSource.DeletePrivacyMaskingHistory();
                // Deleting the history flags the page as changed so the save logic treats it as an
                // edit.
                Modified(this, new EventArgs());
            }
        }

        #region reference image loading

        /// <summary>
        /// Called when a camera object has decoded a frame (only if registered).
        /// </summary>
        /// <param name="mediaFrame">current frame to show</param>
        private void OnReceivedDecodedFrame(MediaFrame mediaFrame)
        {
            // Frames that arrive after the reference image is taken, or before a request, are
            // dropped here without touching the dispatcher.
            if (!_requestReferenceFrame)
            {
                return;
            }

            // Decoded frames can arrive on a non-UI thread, while
            // ScramblingOfficeModeReferenceImage is a dependency property owned by the UI thread,
            // so the call is marshalled and re-enters this method. Invoke is synchronous, so the
            // decoder thread waits until the frame is handled.
            if (!this.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action<MediaFrame>(OnReceivedDecodedFrame), mediaFrame);
            }
            else
            {
                try
                {
                    var bitmapImage = (BitmapSource)mediaFrame.FrameData;
                    // Empty or zero-size frames are skipped while the request stays open, so the
                    // next frame gets another try.
                    if (bitmapImage == null || bitmapImage.Width <= 0 || bitmapImage.Height <= 0)
                    {
                        Log.Info("OnReceivedDecodedFrame", "Failed to load current image!");
                        return;
                    }

                    // Freezing makes the bitmap read-only and usable across threads, so it can be
                    // kept as the reference image and bound by the UI.
                    bitmapImage.Freeze();

                    ScramblingOfficeModeReferenceImage.Value = bitmapImage;

                    Modified(this, new EventArgs());

                    // The flag is cleared before deregistering, so frames already queued on the
                    // dispatcher return early and only one frame is captured per request.
                    _requestReferenceFrame = false;
                    _hiddenCameraGridObject.DeregisterForDecodedFrames(OnReceivedDecodedFrame);
                    _hiddenCameraGridObject.Stop();
                }
                catch (Exception ex)
                {
                    Log.Info("OnReceivedDecodedFrame", "Exception: " + ex);
                }
            }
        }
        #endregion

        /// <summary>
        /// Loads the current camera frame as reference image for the office mode scrambling.
        /// </summary>
        private void LoadReferenceImageCommandHandler()
        {
            // load current screen grapfik as image
            try
            {
                // The hidden camera object is created once, always for the first video source in
                // high quality stream mode, and reused for every later request.
                if (_hiddenCameraGridObject == null)
                {
                    _hiddenCameraGridObject = new CameraGridObjectImpl(VideoSource.VideoSources[0], StreamMode.HQ, null);
                }
                // Init, the request flag, registration and Play run in this order so the flag is
                // already true when the first frame is decoded after Play.
                _hiddenCameraGridObject.Init();
                _requestReferenceFrame = true;
                _hiddenCameraGridObject.RegisterForDecodedFrames(OnReceivedDecodedFrame, MediaFrameTargetFormat.BitmapImageTargetFormat);
                _hiddenCameraGridObject.Play();
            }
            catch (Exception ex)
            {
                Log.Info("LoadReferenceImageCommandHandler", "Exception: " + ex);
            }
        }

        /// <summary>
        /// Delete all drawn shape drawings.
        /// </summary>
        private void DeleteAllShapesCommandHandler()
        {
            ShapeDrawingVM.DeleteAllShapes();
        }

        /// <summary>
        /// Delete only the selected shape drawing.
        /// </summary>
        private void DeleteSelectedShapeCommandHandler()
        {
            ShapeDrawingVM.DeleteSelectedShape();
        }

        /// <summary>
        /// Activates one drawing mode.
        /// </summary>
        /// <param name="mode">Shape type that will activate the corresponding drawing button.</param>
        private void SetDrawingMode(ShapeType mode)
        {
            ShapeDrawingVM.SetCurrentDrawingMode(mode);
            // The new shape takes the colour currently picked in the combo box; SelectedMaskColor
            // must already be filled by UpdateViewModel or this throws.
            ShapeDrawingVM.CurrentShapeColor = SelectedMaskColor.Value.Value;
        }

        /// <summary>
        /// Refresh the drawn shapes in case of current object saved masking region count differs from previous count.
        /// </summary>
        private void UpdateShapeDrawing()
        {
            var regions = StaticMasks.Value;

            // Shapes are shown only when exactly one video source is configured; with several
            // sources the mask collection is not drawn.
            if (VideoSource.VideoSources.Count == 1)
            {
                // The default colour comes from the entity rather than from SelectedMaskColor, so
                // redrawn shapes show the stored colour.
                ShapeDrawingVM.DefaultShapeColor = VideoSource.StaticObjectsModeMaskColor.Value.Value;
                // Transparency 0..100 maps to opacity 1..0, for example 30 gives 0.7. The selected
                // shape is drawn 1.5 times more opaque: 0.7 gives 1.05, and 0.4 (transparency 60)
                // gives 0.6.
                ShapeDrawingVM.ShapeOpacity = 1 - (TransparencyLevel.Value / 100.0);
                ShapeDrawingVM.SelectedShapeOpacity = ShapeDrawingVM.ShapeOpacity * 1.5;
                // Clearing first stops old shapes from being duplicated when the regions are added
                // again; a null collection leaves the drawing empty.
                ShapeDrawingVM.ClearElements();
                if (regions != null)
                {
                    foreach (UniversalShape shape in regions)
                    {
                        ShapeDrawingVM.AddRelativeShapeToBeDrawn(shape);
                    }
                }
            }
        }

        #region override methods

        /// <summary>
        /// Updates the view model from the VideoSource entity.
        /// </summary>
        /// <param name="entityAgent">The entity agent to setup dirty flags during update</param>
        /// <param name="ignoreModified">ignore the modified flag on the page view model for the update</param>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);
            // IgnoreModified stays true for the whole refresh, so assigning view model values from
            // the entity, and the shape events fired while redrawing, do not mark the page
            // modified.
            IgnoreModified = true;

            // Each MultiConfigViewModel is created once and refreshed on later calls, so bindings
            // keep the same instance. ValueChanged is set again each time, which replaces rather
            // than adds handlers.
            if (EnablePrivacyMasking == null)
            {
                EnablePrivacyMasking = new MultiConfigViewModel<bool>(VideoSource.EnablePrivacyMasking);
            }
            EnablePrivacyMasking.UpdateViewModel(VideoSource.EnablePrivacyMasking);
            EnablePrivacyMasking.ValueChanged = OnMultiConfigValueChanged;

            if (IsStaticObjectsModeActive == null)
            {
                IsStaticObjectsModeActive = new MultiConfigViewModel<bool>(VideoSource.EnableStaticObjectsMode);
            }
            IsStaticObjectsModeActive.UpdateViewModel(VideoSource.EnableStaticObjectsMode);
            IsStaticObjectsModeActive.ValueChanged = OnMultiConfigValueChanged;

            if (EnableFullStaticObjectsMode == null)
            {
                EnableFullStaticObjectsMode = new MultiConfigViewModel<bool>(VideoSource.EnableFullStaticObjectsMode);
            }
            // EnableFullStaticObjectsMode gets no ValueChanged handler, unlike the other settings.
            EnableFullStaticObjectsMode.UpdateViewModel(VideoSource.EnableFullStaticObjectsMode);

            if (StaticMasks == null)
            {
                StaticMasks = new MultiConfigViewModel<UniversalShapeCollection>(VideoSource.StaticObjectsMasks);
            }
            StaticMasks.UpdateViewModel(VideoSource.StaticObjectsMasks);
            StaticMasks.ValueChanged = OnMultiConfigValueChanged;

            if (TransparencyLevel == null)
            {
                TransparencyLevel = new MultiConfigViewModel<int>(VideoSource.StaticObjectsModeTransparencyLevel);
            }
            TransparencyLevel.UpdateViewModel(VideoSource.StaticObjectsModeTransparencyLevel);
            // Transparency has its own handler so the drawn shapes update their opacity as the
            // value changes.
            TransparencyLevel.ValueChanged = OnMaskTransparencyChanged;
            ShapeDrawingVM.ShapeOpacity = 1 - (TransparencyLevel.Value / 100.0);
            ShapeDrawingVM.SelectedShapeOpacity = ShapeDrawingVM.ShapeOpacity * 1.5;

            if (SelectedMaskColor == null)
            {
                SelectedMaskColor = new MultiConfigViewModel<KeyValuePair<string, Color>>(VideoSource.StaticObjectsModeMaskColor);
            }
            SelectedMaskColor.UpdateViewModel(VideoSource.StaticObjectsModeMaskColor);
            // The stored colour is matched by value against MyColors so the combo box selects the
            // list entry. With no match Find gives the default pair (null name and default Color).
            SelectedMaskColor.Value = MyColors.Find(c => c.Value == VideoSource.StaticObjectsModeMaskColor.Value.Value);
            // The handler is attached after the value is set, so this assignment does not run
            // OnMaskColorSelectionChanged.
            SelectedMaskColor.ValueChanged = OnMaskColorSelectionChanged;

            if (IsScramblingModeActive == null)
            {
                IsScramblingModeActive = new MultiConfigViewModel<bool>(VideoSource.EnableScramblingMode);
            }
            IsScramblingModeActive.UpdateViewModel(VideoSource.EnableScramblingMode);
            IsScramblingModeActive.ValueChanged = OnMultiConfigValueChanged;

            if (IsMovingObjectsModeActive == null)
            {
                IsMovingObjectsModeActive = new MultiConfigViewModel<bool>(VideoSource.EnableMovingObjects);
            }
            IsMovingObjectsModeActive.UpdateViewModel(VideoSource.EnableMovingObjects);
            IsMovingObjectsModeActive.ValueChanged = OnMultiConfigValueChanged;

            if (ScramblingOfficeModeReferenceImage == null)
            {
                ScramblingOfficeModeReferenceImage = new MultiConfigViewModel<ImageSource>(VideoSource.PrivacyMaskingOfficeModeReferenceImage);
            }
            ScramblingOfficeModeReferenceImage.UpdateViewModel(VideoSource.PrivacyMaskingOfficeModeReferenceImage);
            ScramblingOfficeModeReferenceImage.ValueChanged = OnMultiConfigValueChanged;

            if (MaskingDuration == null)
            {
                MaskingDuration = new MultiConfigViewModel<int>(VideoSource.MovingObjectsMaskingDuration);
            }
            MaskingDuration.UpdateViewModel(VideoSource.MovingObjectsMaskingDuration);
            MaskingDuration.ValueChanged = OnMultiConfigValueChanged;

            if (MaskingGranularity == null)
            {
                MaskingGranularity = new MultiConfigViewModel<int>(VideoSource.MovingObjectsMaskingGranularity);
            }
            MaskingGranularity.UpdateViewModel(VideoSource.MovingObjectsMaskingGranularity);
            MaskingGranularity.ValueChanged = OnMultiConfigValueChanged;

            if (MaskingSensitivity == null)
            {
                MaskingSensitivity = new MultiConfigViewModel<int>(VideoSource.MovingObjectsMaskingSensitivity);
            }
            MaskingSensitivity.UpdateViewModel(VideoSource.MovingObjectsMaskingSensitivity);
            MaskingSensitivity.ValueChanged = OnMultiConfigValueChanged;

            if (IsBlackAndWhiteActivated == null)
            {
                IsBlackAndWhiteActivated = new MultiConfigViewModel<bool>(VideoSource.MovingObjectsEnableBlackWhite);
            }
            IsBlackAndWhiteActivated.UpdateViewModel(VideoSource.MovingObjectsEnableBlackWhite);
            IsBlackAndWhiteActivated.ValueChanged = OnMultiConfigValueChanged;

            // The shapes are redrawn only when the stored mask count differs from what is drawn; a
            // change that keeps the count the same is not redrawn here.
            if (StaticMasks.IsAvailable && StaticMasks.Value != null && 
                StaticMasks.Value.Count != ShapeDrawingVM.ElementsToBeDrawn.Count)
            {
                UpdateShapeDrawing();
            }

            IgnoreModified = false;
        }

        /// <summary>
        /// Updates the VideoSource entity.
        /// </summary>
        /// <param name="entityAgent">The entity agent to setup dirty flags during update</param>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            base.UpdateEntity(entityAgent);
            // Every setting is copied back as a whole multi-config object, including
            // EnableFullStaticObjectsMode, which is not written back here.
            VideoSource.EnablePrivacyMasking = EnablePrivacyMasking.GetMultiConfig();
            VideoSource.EnableStaticObjectsMode = IsStaticObjectsModeActive.GetMultiConfig();
            VideoSource.StaticObjectsModeMaskColor = SelectedMaskColor.GetMultiConfig();
            VideoSource.StaticObjectsModeTransparencyLevel = TransparencyLevel.GetMultiConfig();
            VideoSource.StaticObjectsMasks = StaticMasks.GetMultiConfig();
            VideoSource.EnableScramblingMode = IsScramblingModeActive.GetMultiConfig();
            VideoSource.PrivacyMaskingOfficeModeReferenceImage = ScramblingOfficeModeReferenceImage.GetMultiConfig();
            VideoSource.EnableMovingObjects = IsMovingObjectsModeActive.GetMultiConfig();
            VideoSource.MovingObjectsMaskingDuration = MaskingDuration.GetMultiConfig();
            VideoSource.MovingObjectsMaskingGranularity = MaskingGranularity.GetMultiConfig();
            VideoSource.MovingObjectsMaskingSensitivity = MaskingSensitivity.GetMultiConfig();
            VideoSource.MovingObjectsEnableBlackWhite = IsBlackAndWhiteActivated.GetMultiConfig();
        }

        /// <summary>
        /// Is the data in page valid for saving.
        /// </summary>
        /// <returns>Returns True if data is ok, False if data is not ok. A error message will added on false.</returns>
        public override DataValidResult DataValid()
        {
            // Checked against the entity, not the page, so UpdateEntity must run first for current
            // edits to count. Enabled static masking with an available but empty region list is
            // rejected, for example turning static mode on without drawing any shape.
            if (VideoSource.EnablePrivacyMasking.Value && VideoSource.EnableStaticObjectsMode.Value &&
                VideoSource.StaticObjectsMasks.IsAvailable && VideoSource.StaticObjectsMasks.Value.Count == 0)
            {
                return new DataValidResult(false, Resource1.VideoSource_Config_PrivacyMasking_RegionsInvalid);
            }

            return new DataValidResult(true);
        }

        /// <summary>
        /// Is called when the page has become visible.
        /// </summary>
        public override void PageShow()
        {
            base.PageShow();

            // The live picture and overlay are set up only for exactly one video source, matching
            // UpdateShapeDrawing.
            if (VideoSource.VideoSources.Count == 1)
            {
                if (GridObjectVM == null)
                {
                    // The grid object is made once and kept across show and hide; only
                    // OnGridObjectShow runs on each later show.
                    GridObjectVM = GridObjectViewModel.GetInstance(VideoSource.VideoSources[0], null, true);
                    GridObjectVM.AddControlToOSD(ShapeDrawingOverlayControl);
                    GridObjectVM.IsSelected = true;
                    long delay = 0;
                    long pollingMS = 2000;
                    // Waits on the calling thread in 300 ms steps until the media agent connects.
                    // The loop breaks once delay passes 2000, that is after 2100 ms (seven
                    // sleeps), so showing the page may block the UI up to about two seconds and
                    // then continue unconnected.
                    while (!(GridObjectVM.GridObject as ICameraGridObject).MediaAgent.Connected)
                    {
                        Thread.Sleep(300);
                        delay += 300;
                        if (delay > pollingMS)
                        {
                            break;
                        }
                    }
                }
                GridObjectVM.OnGridObjectShow();
            }
        }

        /// <summary>
        /// Is called when the page is not visible anymore.
        /// </summary>
        public override void PageHide()
        {
            base.PageHide();
            // Null when the page was shown with more or fewer than one video source, or never
            // shown.
            GridObjectVM?.OnGridObjectHide();
        }
        #endregion

        #region private methods

        /// <summary>
        /// Event for SelectedMaskColor of relevant VideoSource changed.
        /// </summary>
        protected void OnMaskColorSelectionChanged()
        {
            OnMultiConfigValueChanged();
            // The default colour changes after the change notice, so later shapes use the new
            // colour; shapes already drawn keep theirs here.
            ShapeDrawingVM.DefaultShapeColor = SelectedMaskColor.Value.Value;
        }

        /// <summary>
        /// Event for masking Transparency drag and drop of relevant VideoSource changed.
        /// </summary>
        protected void OnMaskTransparencyChanged()
        {
            // Same mapping as elsewhere: transparency 25 gives opacity 0.75 and selected opacity
            // 1.125.
            ShapeDrawingVM.ShapeOpacity = 1 - (TransparencyLevel.Value / 100.0);
            ShapeDrawingVM.SelectedShapeOpacity = ShapeDrawingVM.ShapeOpacity * 1.5;
            OnMultiConfigValueChanged();
        }

        /// <summary>
        /// Event for saved region changed.
        /// </summary>
        /// <param name="source">Source string describing Added, Deleted, Modified region event.</param>
        private void RegionsChangedEventCallback(object source)
        {
            // Shape events raised while IgnoreModified is true, such as during UpdateShapeDrawing,
            // neither mark the page modified nor overwrite StaticMasks.
            if (!IgnoreModified)
            {
                Modified(this, new EventArgs());
                var shapes = ShapeDrawingVM.GetRelativeShapes();
                // The whole collection is replaced with the relative shapes from the drawing, so
                // StaticMasks always matches what is drawn after a user edit.
                StaticMasks.Value = shapes;
            }
        }
        #endregion
    }
}
