/*
 * Drives a WPF configuration page for server-side motion detection on a camera: the user draws
 * polygon regions, or falls back to one whole-frame region, tunes sensitivity, threshold and dead
 * time, and watches a live preview on the decoded video. Region data exists in three forms: stored
 * regions of the first server-based motion detection channel, RegionViewModel objects shown in the
 * UI, and regions fed into a local MotionDetection instance, with the Transfrom* methods
 * converting between them. IgnoreModified is raised around programmatic updates so slider and
 * selection callbacks do not write back or flag changes during loads. DecodedFramesCallback builds
 * the detector on the first frame and paints motion into later frames. On save, removed region
 * triggers are deleted and the remaining ones are renamed, enabled or created on background tasks.
 */
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.Archive;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.ConfigurationUI.ViewModels.Analytics;
using SolneDor.Base;
using SolneDor.Media;
using SolneDor.Media.ServerBasedMotionDetection;
using SolneDor.TextResources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Timers;
using SolneDor.BusinessLogic.Camera;
using Color = System.Drawing.Color;
using Point = System.Windows.Point;
using MotionDetectionResult = SolneDor.Media.ServerBasedMotionDetection.MotionDetectionResult;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Represents the view model for MotionDetectionConfigPage
    /// </summary>
    public class VcaServerBasedMotionDetectionConfigPageViewModel : VSConfigPageViewModel
    {
        #region properties

        #region dependency properties


        /// <summary>
        /// Holds the camera grid object whose video is shown and whose decoded frames feed the
        /// preview; PageShow creates it lazily and reuses it on later shows.
        /// </summary>
        private static readonly DependencyProperty GridObjectVMProperty =
            DependencyProperty.Register("GridObjectVM", typeof(CameraGridObjectViewModel), typeof(VcaServerBasedMotionDetectionConfigPageViewModel));

        public static readonly DependencyProperty ShapeDrawingOverlayControlProperty =
            DependencyProperty.Register("ShapeDrawingOverlayControl", typeof(ShapeDrawingOverlay), typeof(VcaServerBasedMotionDetectionConfigPageViewModel));

        public static readonly DependencyProperty EnableMotionDetectionProperty =
            DependencyProperty.Register("EnableMotionDetection", typeof(MultiConfigViewModel<bool>), typeof(VcaServerBasedMotionDetectionConfigPageViewModel));

        public static readonly DependencyProperty MotionDetectionModeProperty =
            DependencyProperty.Register("MotionDetectionMode", typeof(MultiConfigViewModel<MotionDetectionMode>), typeof(VcaServerBasedMotionDetectionConfigPageViewModel));

        /// <summary>
        /// Sensitivity is held on the UI scale, where 90 corresponds to a stored model sensitivity
        /// of 0.1 (see the conversions in the Transfrom* methods); OnSensitivityChanged pushes each
        /// change to the active region and the live detector.
        /// </summary>
        public static readonly DependencyProperty SensitivityProperty =
            DependencyProperty.Register("Sensitivity", typeof(double), typeof(VcaServerBasedMotionDetectionConfigPageViewModel),
                                        new UIPropertyMetadata(90.0, OnSensitivityChanged));

        /// <summary>
        /// Copied to and from DeadTimeSeconds of the model region; a change runs UpdateDeadime
        /// before the page-level change notification. The default of 15 matches the dead time given
        /// to new regions.
        /// </summary>
        public static readonly DependencyProperty DeadTimeProperty =
            DependencyProperty.Register("DeadTime", typeof(long), typeof(VcaServerBasedMotionDetectionConfigPageViewModel),
                new UIPropertyMetadata(15L, OnRegionSpecificPropertyChanged));

        public static readonly DependencyProperty IsSingleConfigProperty =
            DependencyProperty.Register("IsSingleConfig", typeof(bool), typeof(VcaServerBasedMotionDetectionConfigPageViewModel),
                new UIPropertyMetadata(true));

        /// <summary>
        /// Changing the selection, or clearing it, runs OnSelectedRegionChanged, which loads that
        /// region's values into the sliders and its shape into the drawing overlay.
        /// </summary>
        public static readonly DependencyProperty SelectedRegionProperty =
            DependencyProperty.Register("SelectedRegion", typeof(RegionViewModel), typeof(VcaServerBasedMotionDetectionConfigPageViewModel),
                new UIPropertyMetadata(OnSelectedRegionChanged));

        public static readonly DependencyProperty CanDeleteRegionProperty =
            DependencyProperty.Register("CanDeleteRegion", typeof(bool), typeof(VcaServerBasedMotionDetectionConfigPageViewModel),
                new UIPropertyMetadata(false));

        public static readonly DependencyProperty EventOccuredProperty =
            DependencyProperty.Register("EventOccured", typeof(bool), typeof(VcaServerBasedMotionDetectionConfigPageViewModel),
            new UIPropertyMetadata(false));

        public static readonly DependencyProperty IsUserInterfaceEnabledProperty =
            DependencyProperty.Register("IsUserInterfaceEnabled", typeof(bool), typeof(VcaServerBasedMotionDetectionConfigPageViewModel),
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty EnablePageProperty =
            DependencyProperty.Register("EnablePage", typeof(bool), typeof(VcaServerBasedMotionDetectionConfigPageViewModel),
            new UIPropertyMetadata(false));

        /// <summary>
        /// Starts with the whole-frame caption, the text LastRegionRemovedHandling sets again when
        /// the page falls back to full-frame mode.
        /// </summary>
        public static readonly DependencyProperty SelectedRegionNameProperty =
            DependencyProperty.Register("SelectedRegionName", typeof(string), typeof(VcaServerBasedMotionDetectionConfigPageViewModel),
                new UIPropertyMetadata(Resource1.Vca_Config_AoiViewType_WholeFrame));

        public static readonly DependencyProperty ModeVisibleProperty =
            DependencyProperty.Register("ModeVisible", typeof(bool), typeof(VcaServerBasedMotionDetectionConfigPageViewModel),
            new UIPropertyMetadata(false));

        public static readonly DependencyProperty ActivateGaussFilterProperty =
           DependencyProperty.Register("ActivateGaussFilter", typeof(MultiConfigViewModel<bool>), typeof(VcaServerBasedMotionDetectionConfigPageViewModel));

        private static ILogger logger = LoggerFactory.GetLogger(typeof(VcaServerBasedMotionDetectionConfigPageViewModel));

        /// <summary>
        /// Mirrors the FastMode flag of the current mode configuration; DecodedFramesCallback
        /// refreshes it per frame and UpdateEntity compares against it to notice a mode switch.
        /// </summary>
        public bool IsFastMode;

        /// <summary>
        /// True while the single whole-frame region in FullFrameVM is the active detection area; in
        /// that state ViewModelRegions is not fed to the detector and is not written back.
        /// </summary>
        public bool IsFullFrame;

        private bool _debugMode;

        /// <summary>
        /// Trigger ID of the region whose results are shown; debug-mode tracking results from T
        /// frames are filtered by it.
        /// </summary>
        private long _selectedRegionTriggerId;

        /// <summary>
        /// Preview detector; null until the first decoded frame arrives, so the code touching it
        /// checks for null or runs only after that check has passed in its caller.
        /// </summary>
        private MotionDetection _motionDetection;

        /// <summary>
        /// Copy of the Gauss filter switch read by the frame callback on its own thread; the
        /// ActivateGaussFilter dependency property itself can only be read on the dispatcher
        /// thread.
        /// </summary>
        private bool _gaussEnabledLocal;

        /// <summary>
        /// Set when the Gauss filter is switched on; DataReasonable reports a warning once and
        /// clears it.
        /// </summary>
        private bool _informUserGaussFilterIsOn;

        /// <summary>
        /// One-shot timer started by BeforeSave; its Elapsed handler runs on a thread-pool thread
        /// rather than on the dispatcher.
        /// </summary>
        private readonly Timer _deleteBackgroundTimer = new Timer();

        /// <summary>
        /// Set from each decoded frame; when true, region points are mirrored through RotateShape
        /// in both conversion directions and the motion mask is read in reverse order when
        /// painting.
        /// </summary>
        internal bool DrawRotated180Degree;

        /// <summary>
        /// Gets or sets the video source
        /// </summary>
        public IMultiVideoSourceConfiguration MultipleVideoSources;

        /// <summary>
        /// Used by UpdateViewModel to create missing channels and triggers before the stored
        /// regions are read.
        /// </summary>
        public VcaServerSideOperationsConfigPageViewModel ServerSideOperationsConfigPageViewModel;

        private VideoAnalysisMotionDetectionRegion FullFrame
        {
            get
            {
                // Proxies the FullFrame region of the first channel; the getter yields null and
                // the setter does nothing when there are no sources, no channels, or the first
                // channel entry is null.
                if (MultipleVideoSources != null && MultipleVideoSources.ServerBasedMotionDetectionChannels.Count > 0 )
                {
                    var result = MultipleVideoSources.ServerBasedMotionDetectionChannels[0];
                    if (result != null) return result.FullFrame;
                }
                return null;

            }
            set
            {
                if (MultipleVideoSources != null && MultipleVideoSources.ServerBasedMotionDetectionChannels.Count > 0){
               
                    var result = MultipleVideoSources.ServerBasedMotionDetectionChannels[0];
                    if (result != null) result.FullFrame = value;
                
                }
            }
        }

        public VideoAnalysisMotionDetectionChannel FirstVideoAMDChannel
        {
            get
            {

                // Returns null without sources or channels; PageShow, PageHide and
                // SelectedRegionChanged use that null to skip their work.
                if (MultipleVideoSources?.ServerBasedMotionDetectionChannels != null &&  MultipleVideoSources.ServerBasedMotionDetectionChannels.Count > 0  )
                {
                    return MultipleVideoSources.ServerBasedMotionDetectionChannels[0]; 
                }
                return null;
            }
        }
        /// <summary>
        /// When true, the next non-T frame rebuilds the detector from scratch with that frame as
        /// background; UpdateEntity raises it again on a fast-mode switch because the detector
        /// input changes between Y plane and RGB data.
        /// </summary>
        private bool _firstFrame = true;

        public RegionViewModel FullFrameVM
        {
            get
            {
                // Reads and writes are marshalled onto the dispatcher thread with a blocking
                // Invoke when called from another thread.
                if (!CheckAccess())
                    return Dispatcher.Invoke(() => FullFrameVM);
                return _fullFrameVM;
            }
            set
            {
                if (!CheckAccess())
                    Dispatcher.Invoke(() => { FullFrameVM = value; });
                else _fullFrameVM = value;
            }
        }

        private RegionViewModel _fullFrameVM;

        /// <summary>
        /// Trigger IDs of regions the user deleted; they are removed from the entity store only in
        /// BeforeSave through DeleteTriggersAsync, so a page that is not saved keeps those
        /// triggers.
        /// </summary>
        private List<long> _triggersToBeDeleted = new List<long>();

        /// <summary>
        /// Gets or sets all view model regions wich should be shown
        /// </summary>
        public ObservableCollection<RegionViewModel> ViewModelRegions { get; protected set; }

        /// <summary>
        /// Gets or sets the view model for the shape drawing control
        /// </summary>
        public ShapeDrawingControlViewModel ShapeDrawingVM { get; protected set; }

        /// <summary>
        /// Gets or sets the view model for the motion detection result display
        /// </summary>
        public MotionDetectionControlViewModel TestResultVM { get; protected set; }

        /// <summary>
        /// Gets or sets the grid object to display the video
        /// </summary>
        public CameraGridObjectViewModel GridObjectVM
        {
            get { return (CameraGridObjectViewModel)GetValue(GridObjectVMProperty); }
            set { SetValue(GridObjectVMProperty, value); }
        }

        /// <summary>
        /// Gets the user control overlay to display the controls.
        /// </summary>
        public ShapeDrawingOverlay ShapeDrawingOverlayControl
        {
            get { return (ShapeDrawingOverlay)GetValue(ShapeDrawingOverlayControlProperty); }
            set { SetValue(ShapeDrawingOverlayControlProperty, value); }
        }


        /// <summary>
        /// Gets or sets whether this function is enabled or not.
        /// </summary>
        public MultiConfigViewModel<bool> EnableMotionDetection
        {
            get
            {
                // Runs the license check on every read. When licensed it enables the page and
                // returns the stored value; otherwise it disables the page and returns a fresh
                // view model holding false, so bindings and UpdateEntity see detection as off
                // while the stored value is left alone.
                var licChecker = new SolneDor.BusinessLogic.LicenseCheck().IsLicensed(ApplicationViewModel.ViewModel.ConfigModeInstallationID, l => l.EnableMotionDetection);
                if (licChecker)
                {
                    EnablePage = true;
                    return (MultiConfigViewModel<bool>)GetValue(EnableMotionDetectionProperty);
                }
                else
                {

                    var cfg = new MultiConfigEx<bool>(false, false, false);
                    EnablePage = false;
                    return new MultiConfigViewModel<bool>(cfg);

                }
            }
            set
            {
                // The setter applies the same license check before storing.
                var licChecker = new SolneDor.BusinessLogic.LicenseCheck().IsLicensed(ApplicationViewModel.ViewModel.ConfigModeInstallationID, l => l.EnableMotionDetection);
                if (licChecker)
                {
                    SetValue(EnableMotionDetectionProperty, value);
                }
                else
                {
                    SetValue(EnableMotionDetectionProperty, false);
                }
            }

        }


        /// <summary>
        /// Gets or sets the motion detection mode.
        /// </summary>
        public MultiConfigViewModel<MotionDetectionMode> MotionDetectionMode
        {
            get { return (MultiConfigViewModel<MotionDetectionMode>)GetValue(MotionDetectionModeProperty); }
            set { SetValue(MotionDetectionModeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the sensitivity
        /// </summary>
        public double Sensitivity
        {
            get { return (double)GetValue(SensitivityProperty); }
            set { SetValue(SensitivityProperty, value); }
        }


        /// <summary>
        /// Gets or sets time a motion detection region wont trigger an alert again, after a motion detection occured in this region.
        /// </summary>
        public long DeadTime
        {
            get { return (long)GetValue(DeadTimeProperty); }
            set { SetValue(DeadTimeProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the current view model represents a single or a multi configuration.
        /// </summary>
        public bool IsSingleConfig
        {
            get { return (bool)GetValue(IsSingleConfigProperty); }
            set { SetValue(IsSingleConfigProperty, value); }
        }

        /// <summary>
        /// Gets or sets the current view model region
        /// </summary>
        public RegionViewModel SelectedRegion
        {
            get { return (RegionViewModel)GetValue(SelectedRegionProperty); }
            set { SetValue(SelectedRegionProperty, value); }
        }


        /// <summary>
        /// Gets or sets whether removing the current VM region should be enabled or not
        /// </summary>
        public bool CanDeleteRegion
        {
            get { return (bool)GetValue(CanDeleteRegionProperty); }
            set { SetValue(CanDeleteRegionProperty, value); }
        }


        /// <summary>
        /// Gets or sets the eventOccured UI indicator
        /// </summary>
        public bool EventOccured
        {
            get { return (bool)GetValue(EventOccuredProperty); }
            set { SetValue(EventOccuredProperty, value); }
        }


        /// <summary>
        /// Gets or sets whether the user interface is enabled or disabled
        /// </summary>
        public bool IsUserInterfaceEnabled
        {
            get { return (bool)GetValue(IsUserInterfaceEnabledProperty); }
            set { SetValue(IsUserInterfaceEnabledProperty, value); }
        }


        /// <summary>
        /// Gets or sets whether the page is enabled
        /// </summary>
        public bool EnablePage
        {
            get { return (bool)GetValue(EnablePageProperty); }
            set { SetValue(EnablePageProperty, value); }
        }


        /// <summary>
        /// Gets or sets the SelectedRegionName
        /// </summary>
        public string SelectedRegionName
        {
            get { return (string)GetValue(SelectedRegionNameProperty); }
            set { SetValue(SelectedRegionNameProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether modeSelection should be visible or not 
        /// </summary>
        public bool ModeVisible
        {
            get { return (bool)GetValue(ModeVisibleProperty); }
            set { SetValue(ModeVisibleProperty, value); }
        }


        /// <summary>
        /// Gets or sets whether this function is enabled or not of all selected videosources
        /// </summary>
        public MultiConfigViewModel<bool> ActivateGaussFilter
        {
            get { return (MultiConfigViewModel<bool>)GetValue(ActivateGaussFilterProperty); }
            set { SetValue(ActivateGaussFilterProperty, value); }
        }




        #endregion

        private static void OnRegionSpecificPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            // DeadTime changes go through UpdateDeadime first so the active region takes the
            // value, then the base handler marks the page as changed.
            var viewModel = source as VcaServerBasedMotionDetectionConfigPageViewModel;
            if (viewModel != null)
            {
                viewModel.UpdateDeadime();
            }
            ConfigPageViewModel.OnPagePropertyChanged(source, args);
        }

        private static void OnSensitivityChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            // Sensitivity changes update the active region and the live detector before the base
            // handler marks the page as changed.
            var viewModel = source as VcaServerBasedMotionDetectionConfigPageViewModel;
            if (viewModel != null)
            {
                viewModel.UpdateCurrentSensitivity();
            }
            ConfigPageViewModel.OnPagePropertyChanged(source, args);
        }

        private static void OnSelectedRegionChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            var viewModel = source as VcaServerBasedMotionDetectionConfigPageViewModel;
            if (viewModel != null)
            {
                // A null selection disables deleting and passes -1, which in SelectedRegionChanged
                // only clears the drawn shapes. SelectedRegionChanged assigns the same region to
                // SelectedRegion again, and WPF does not rerun this callback for an unchanged
                // value, so no loop occurs.
                if (args.NewValue == null)
                {
                    viewModel.CanDeleteRegion = false;
                    viewModel.SelectedRegionChanged(-1);
                    return;
                }
                viewModel.CanDeleteRegion = true;
                viewModel.SelectedRegionChanged(((RegionViewModel)args.NewValue).TriggerId);
            }
        }

        #region commands

        private void InitCommands()
        {
            // Delete and polygon commands share a predicate that needs a selected region;
            // SelectedRegionChanged calls FireCanExecuteChanged on both so their buttons follow
            // the selection.
            Predicate<object> polygonCanExecute = (e) => (SelectedRegion != null);
            DeleteRegionCommand = new RelayCommand((param) => DeleteRegionCommandHandler(), polygonCanExecute);
            AddRegionCommand = new RelayCommand((param) => AddRegionCommandHandler());
            RectangleCommand = new RelayCommand((param) => DrawingModeCommandHandler(ShapeType.Rectangle));
            EllipseCommand = new RelayCommand((param) => DrawingModeCommandHandler(ShapeType.Ellipse));
            PolygonCommand = new RelayCommand((param) => DrawingModeCommandHandler(ShapeType.Polygon),polygonCanExecute);
            PointerCommand = new RelayCommand((param) => DrawingModeCommandHandler(ShapeType.None));
            
        }

        /// <summary>
        /// Gets the command for removing the current view model region
        /// </summary>
        public RelayCommand DeleteRegionCommand { get; protected set; }

        /// <summary>
        /// Gets the command for setting the draw mode for rectangle regions
        /// </summary>
        public RelayCommand RectangleCommand { get; protected set; }

        /// <summary>
        /// Gets the command for setting the draw mode for ellipse regions
        /// </summary>
        public RelayCommand EllipseCommand { get; protected set; }

        /// <summary>
        /// Gets the command for setting the draw mode for polygon regions
        /// </summary>
        public RelayCommand PolygonCommand { get; protected set; }

        /// <summary>
        /// Gets the command for setting the draw mode for shape selection
        /// </summary>
        public RelayCommand PointerCommand { get; protected set; }

        /// <summary>
        /// Gets the command for adding a new region
        /// </summary>
        public RelayCommand AddRegionCommand { get; protected set; }

        private void DeleteRegionCommandHandler()
        {
            // IgnoreModified is held while the region is removed and the full frame possibly
            // restored, so slider writes along the way do not reach UpdateCurrentRegion. The
            // trigger ID is only queued here; deletion happens at save time.
            IgnoreModified = true;
            if (SelectedRegion != null && VmsDialogs.ShowQuestion(Resource1.Vca_Config_ServerBasedMotionDetection_DeletRegionMsg, "", false) == VmsDialogResult.Yes)
            {
                _triggersToBeDeleted.Add(SelectedRegion.TriggerId);

                ViewModelRegions.Remove(SelectedRegion);
            }
            // An empty list switches the page back to full-frame mode; the steps after this run
            // even when the user answered no to the question.
            if (ViewModelRegions.Count == 0 ) LastRegionRemovedHandling();
            IgnoreModified = false;


            // In region mode at least one region remains here, since an emptied list was switched
            // to full-frame mode above, so index 0 is valid.
            if ( !IsFullFrame ) SelectedRegion = ViewModelRegions[0];  

            UpdateCurrentRegion();
            AddRegionsToMotionDetection();
            Modified(this, new EventArgs());
        }

        private void AddRegionCommandHandler()
        {
            // Caps additions at ten regions; with ten or more already present an info message is
            // shown instead of adding.
            var maxRegionsReached = ViewModelRegions.Count >= 10;

            if (maxRegionsReached ) VmsDialogs.ShowInfo(Resource1.Vca_Config_ServerBasedMotionDetection_MaxNumberOfRegionsReachedMsg, "");
            else                    AddNewRegion();
        }

        private void AddNewRegion()
        {
            // Nothing is added before the detector exists, that is before the first decoded frame
            // has been processed.
            if (_motionDetection == null)
            {
                return;
            }
            IgnoreModified = true;
            // Leaving full-frame mode clears the detector's regions so the whole-frame region
            // stops being evaluated.
            if (IsFullFrame)
            {
                // remove full frame
                RemoveFullFrame();
                IsFullFrame = false;
            } 
            var unnamedRegionNamePart = Resource1.Vca_Config_ServerBasedMotionDetection_UnnamedRegion;

            var maxIndex = -1; 
            // vergiebt Namen. falls man eine Region irgendwo in der Mitte löscht
            // dh. danach keine unnamed Region3 existiert, dann wird das nächste neu hinerufügte Region
            // den Namen Region3 haben, falls es Region1 und Region2 gibt
            foreach (var reg in ViewModelRegions)
            {
                var j = reg.Name;
                // Contains is a substring test, so any region whose name includes the unnamed text
                // takes part; only the text after its last space is parsed as a number.
                if (j.Contains(unnamedRegionNamePart))
                {
                    string value;
                    int index;
                    // Takes the last space-separated word as the number, so names built from the
                    // pattern "<unnamed text> N" continue from the highest N. For example, with
                    // "... 1" and "... 2" present, the next one gets 3. If no number parses, the
                    // count plus one is used.
                    value = j.Substring(j.LastIndexOf(' ') + 1);
                    if (int.TryParse(value, out index))
                    {
                        if (index > maxIndex)
                        {
                            maxIndex = index;
                        }
                    }
                }
            }

            int newIndex;
            if (maxIndex == -1)
            {
                newIndex = ViewModelRegions.Count + 1;
            }
            else
            {
                newIndex = maxIndex = maxIndex +1 ;
            }

            // The new name follows the same "<unnamed text> N" pattern the loop above parses,
            // keeping later numbering consistent.
            string name = string.Format("{0} {1}", Resource1.Vca_Config_ServerBasedMotionDetection_UnnamedRegion, newIndex);
            var shapeType = ShapeType.Polygon;
            var dead = EntityAgent.NextId;
            // New regions start with absolute threshold 0.025 and dead time 15; since the absolute
            // value is set, the -1 slider position is ignored and the slider position becomes
            // LogarithmicFunction(0.025) times 100.
            double absoluteThreshold = 0.025;
            long deadTime = 15;
            double deg90 = 90;

            double threshold = CalculateTreshholdSliderPosition(-1, absoluteThreshold);

            // RegionChanged is wired so renaming this region raises Modified, and the initializer
            // gives the region a fresh trigger ID from EntityAgent.NextId.
            var rvm = new RegionViewModel(name, shapeType, dead, threshold, absoluteThreshold, deadTime, deg90)
            {
                IsReadOnly = false,
                RegionChanged = OnRegionChanged,
                TriggerId = EntityAgent.NextId
            };

            ViewModelRegions.Add(rvm);

            // The detector is rebuilt before the selection moves so the preview includes the new
            // region. IgnoreModified is released before selecting so the following
            // UpdateCurrentRegion is not skipped by its guard.
            AddRegionsToMotionDetection();
            IgnoreModified = false;
            SelectedRegion = ViewModelRegions[ViewModelRegions.Count - 1];
            UpdateCurrentRegion();
            Modified(this, new EventArgs());
        }

        private void DrawingModeCommandHandler(ShapeType mode)
        {
            // Choosing the already active mode turns drawing off. Choosing a shape mode clears
            // existing shapes first, because UpdateCurrentRegion accepts exactly one drawn shape
            // per region; the pointer mode keeps them.
            if (ShapeDrawingVM.CurrentDrawingMode == mode)
            {
                ShapeDrawingVM.SetCurrentDrawingMode(ShapeType.None);
                return;
            }
            if (mode != ShapeType.None)
            {
                ShapeDrawingVM.ClearElements();
            }
            ShapeDrawingVM.SetCurrentDrawingMode(mode);
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of MotionDetectionConfigPageViewModel.
        /// </summary>
        public VcaServerBasedMotionDetectionConfigPageViewModel()
        {
            // IgnoreModified covers construction so default dependency property values do not mark
            // the page as changed.
            IgnoreModified = true;

            ViewModelRegions = new ObservableCollection<RegionViewModel>();
            ShapeDrawingVM = new ShapeDrawingControlViewModel();
            ShapeDrawingVM.SetSupportedDrawingModes(ShapeType.Rectangle | ShapeType.Ellipse | ShapeType.Polygon | ShapeType.None);

            ShapeDrawingVM.OnElementAdded += ShapeDrawingVM_OnElementAdded;
            ShapeDrawingVM.OnSizeChangedEvent += ShapeDrawingVideoImageSizeChangedEvent;



            TestResultVM = new MotionDetectionControlViewModel();
            TestResultVM.OnModified = TestResultModifiedHandler;

            PageCaption = Resource1.Configuration_MotionDetection;
            try
            {
                // A failure creating the overlay is logged instead of aborting construction; the
                // overlay binds to this view model as its DataContext.
                ShapeDrawingOverlayControl = new ShapeDrawingOverlay { DataContext = this };
            }
            catch (Exception exc)
            {
                logger.Error("VcaServerBasedMotionDetectionConfigPageViewModel", "Error Initializing ShapeDrawingOverlayControl: " + exc.Message);
            }
            // The timer fires once, 5000 ms after each start, because AutoReset is off.
            _deleteBackgroundTimer.Interval = 5000;
            _deleteBackgroundTimer.AutoReset = false;
            _deleteBackgroundTimer.Elapsed += DeleteBackgroundTimer_Elapsed;

            // Mode selection is hidden when OemResources.IsZaldaLiaVersion is set and shown
            // otherwise.
            if (OemResources.IsZaldaLiaVersion)
            {
                ModeVisible = false;
            }
            else
            {
                ModeVisible = true;
            }
            IgnoreModified = false;
        }


        public override Task Init(IEntityAgent entityAgent, out Base.Error error)
        {
            IgnoreModified = true;
            // Commands and the Closed subscription are set up only after the base initialization
            // succeeds; on error the base task is returned as is.
            var task = base.Init(entityAgent, out error);

            if (error != Base.Error.OK)
            {
                return task;
            }
            InitCommands();   
            // Closing the configuration layer disposes the grid object through
            // ConfigLayerViewModel_Closed.
            ConfigLayerViewModel.Closed += ConfigLayerViewModel_Closed;
            
            IgnoreModified = false;

            return task;
        }

        /// <summary>
        /// Method to update the threshold
        /// </summary>
        private void UpdateThreshold()
        {
            // Copies both the slider position and the absolute threshold from the test result view
            // model into whichever region is active, then lets UpdateCurrentRegion write
            // everything back to the model.
            if (IsFullFrame)
            {
                if (FullFrameVM != null)
                {
                    FullFrameVM.AbsoluteThreshold = TestResultVM.AbsoluteThreshold;
                    FullFrameVM.Threshold = TestResultVM.Threshold;
                }
            }
            else
            {
                if (SelectedRegion != null)
                {
                    SelectedRegion.AbsoluteThreshold = TestResultVM.AbsoluteThreshold;
                    SelectedRegion.Threshold = TestResultVM.Threshold;
                }
            }
            UpdateCurrentRegion();
        }

        /// <summary>
        /// Method to update the dead time
        /// </summary>
        private void UpdateDeadime()
        {
            // Called when DeadTime changes. UpdateCurrentRegion then copies DeadTime into the
            // active region as well, unless IgnoreModified is set.
            if (IsFullFrame)
            {
                if (FullFrameVM != null)
                {
                    FullFrameVM.DeadTime = DeadTime;
                }

            }
            else
            {
                if (SelectedRegion != null)
                {
                    if (FullFrameVM != null)
                    {
                        FullFrameVM.DeadTime = DeadTime;
                    }
                }
            }
            UpdateCurrentRegion();
        }

        /// <summary>
        /// Method to update the sensitivity
        /// </summary>
        private void UpdateCurrentSensitivity()
        {
            // Besides storing the value on the active region, pushes it to the live detector by
            // region name so the preview reacts without rebuilding the detector's regions.
            if (IsFullFrame)
            {
                if (FullFrameVM != null)
                {
                    FullFrameVM.Sensitivity = Sensitivity;
                    if (_motionDetection != null)
                    {
                        _motionDetection.UpdateSensitivityForRegion(FullFrameVM.Name, FullFrameVM.Sensitivity);
                    }
                }
            }
            else
            {
                if (SelectedRegion != null)
                {
                    SelectedRegion.Sensitivity = Sensitivity;
                    if (_motionDetection != null)
                    {
                        _motionDetection.UpdateSensitivityForRegion(SelectedRegion.Name, SelectedRegion.Sensitivity);
                    }
                }
            }
            UpdateCurrentRegion();
        }

        /// <summary>
        /// synchronizes the GUI (Sliders) to current selected region points and properties
        /// </summary>
        private void UpdateCurrentRegion()
        {

            // IgnoreModified doubles as a re-entrancy guard: the method does nothing during loads
            // or programmatic changes, and raising the flag keeps the property writes below from
            // calling back in. FullFrameVM must be set in full-frame mode and SelectedRegion in
            // region mode, as neither is checked.
            if (IgnoreModified) return;
            IgnoreModified = true;

            if (IsFullFrame)
            {
                FullFrameVM.DeadTime = DeadTime;
                FullFrameVM.Sensitivity = Sensitivity;
                FullFrameVM.Threshold = TestResultVM.Threshold;
                FullFrameVM.AbsoluteThreshold = TestResultVM.AbsoluteThreshold;
            }
            else
            {
                SelectedRegion.DeadTime = DeadTime;
                SelectedRegion.Sensitivity = Sensitivity;
                SelectedRegion.Threshold = TestResultVM.Threshold;
                SelectedRegion.AbsoluteThreshold = TestResultVM.AbsoluteThreshold;
                // Shapes come back in relative coordinates and are stored as a polygon whichever
                // tool drew them; with zero or several shapes the region keeps its previous points
                // and only a warning is logged.
                var shapes = ShapeDrawingVM.GetRelativeShapes();
                if (shapes.Count == 0)
                {
                    logger.Warn("UpdateCurrentRegion", "No region has been drawn.");
                }
                else if (shapes.Count > 1)
                {
                    logger.Warn("UpdateCurrentRegion", "Too many regions drawn.");
                }
                else
                {
                    var newRegion = shapes[0];

                    SelectedRegion.ShapeType = ShapeType.Polygon;
                    SelectedRegion.Points.Clear();
                    SelectedRegion.Points.AddRange(newRegion.Points);
                }
                SelectedRegion.IsModified = true;
                // RegionChanged is rebound so later edits of this region raise Modified.
                SelectedRegion.RegionChanged = viewModel => OnRegionChanged(SelectedRegion); ;
            }
            IgnoreModified = false;
            // Writes the page straight into the data model, so a later save sees the new region
            // data.
            UpdateEntity(null);
        }

        /// <summary>
        /// writes viewmodel back to datamodel
        /// </summary>
        /// <param name="entityAgent"></param>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            // Pushes the multi-config switches into the sources. A fast-mode switch raises
            // _firstFrame so the next frame rebuilds the detector with the other input and
            // scaling.
            base.UpdateEntity(entityAgent);


            if (MultipleVideoSources != null)
            {
                MultipleVideoSources.EnablePerformServerBasedMotionDetection = EnableMotionDetection.GetMultiConfig();
                MultipleVideoSources.MotionDetectionMode = MotionDetectionMode.GetMultiConfig();

                MultipleVideoSources.ActivateGaussFilter = ActivateGaussFilter.GetMultiConfig();

                if (IsFastMode != MultipleVideoSources.MotionDetectionMode.Value.FastMode)
                {
                    _firstFrame = true;
                    IsFastMode = MultipleVideoSources.MotionDetectionMode.Value.FastMode;
                }
             
                // Regions are written last, after the mode flags, and only when sources exist.
                WriteBackRegions();
            }
            else
            {
                logger.Warn("VSServerSideOperationsConfigPageViewModel",
                    "ServerSideOperationsVideModel and/or ServerSideOperationsVideModel.VideoSource is null");
            }
        }

        /// <summary>
        /// writes data model to view model
        /// </summary>
        /// <param name="entityAgent"></param>
        /// <param name="ignoreModified"></param>

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            // IgnoreModified is raised so that setting Sensitivity, DeadTime, thresholds and
            // SelectedRegion below does not write back through UpdateCurrentRegion or flag the
            // page as changed.
            IgnoreModified = true;
            base.UpdateViewModel(entityAgent, ignoreModified);
            if (MultipleVideoSources == null)
            {
                logger.Warn("UpdateViewModel", "VideoSource is null");
                return;
            }
            // Missing channels and triggers are created before the reads below that index channel
            // 0.
            ServerSideOperationsConfigPageViewModel.GenerateMissingServerBasedMotionDetectionChannelsAndTriggers();

            #region UpdateMDConfig
            // The multi-config view models are created once and refreshed from the model on each
            // load; their ValueChanged handlers are reassigned each time.
            if (EnableMotionDetection == null)
            {
                EnableMotionDetection = new MultiConfigViewModel<bool>(MultipleVideoSources.EnablePerformServerBasedMotionDetection);
            }
            EnableMotionDetection.UpdateViewModel(MultipleVideoSources.EnablePerformServerBasedMotionDetection);
            EnableMotionDetection.ValueChanged = OnMultiConfigValueChanged;

            if (MotionDetectionMode == null)
            {
                MotionDetectionMode = new MultiConfigViewModel<MotionDetectionMode>(MultipleVideoSources.MotionDetectionMode);
            }
            MotionDetectionMode.UpdateViewModel(MultipleVideoSources.MotionDetectionMode);
            MotionDetectionMode.ValueChanged = OnMultiConfigValueChanged;

            if (ActivateGaussFilter == null)
            {
                ActivateGaussFilter = new MultiConfigViewModel<bool>(MultipleVideoSources.ActivateGaussFilter);
            }
            // The local Gauss flag is read before the view model is refreshed from the model;
            // OnActivateGausChanged keeps it current afterwards.
            _gaussEnabledLocal = ActivateGaussFilter.Value;
            ActivateGaussFilter.UpdateViewModel(MultipleVideoSources.ActivateGaussFilter);
            ActivateGaussFilter.ValueChanged = OnActivateGausChanged;

            #endregion

            #region UpdateMDMultiConfigGui
           
            // With several video sources the page edits only the shared switches: regions are
            // cleared, deleting is disabled and the sliders get fixed values.
            if (MultipleVideoSources.VideoSources.Count > 1)
            {
                IsSingleConfig = false;
                CanDeleteRegion = false;//disable the delete region button
                Sensitivity = 0.9;
                DeadTime = 15;
                ViewModelRegions.Clear();
            }
            else
            {

                if (MultipleVideoSources == null)
                {
                    logger.Warn("UpdateViewModel", "VideoSource is null");
                    return;
                }
                if (MultipleVideoSources.ServerBasedMotionDetectionChannels.Count<1)
                {
                    IgnoreModified = false;
                    return; // darf passieren, falls in der DB ein VideoSource fehlt,
                            // zb falls der VideoSource oder der zugehörige Trigger gelöscht wird und war vergessen wird, 
                            //DB anzuweisen, die zugehörige MotionDetection zu löschen.
                    
                }

                IsSingleConfig = true;
                ViewModelRegions.Clear();

                // A channel without stored regions runs in full-frame mode.
                if (MultipleVideoSources.ServerBasedMotionDetectionChannels[0].Regions.Count == 0)
                {

                    AddFullFrame();
                }
                else
                {
                    // Ordinary regions are converted, bound so renames reach this model region,
                    // and appended. The sliders are reloaded from ViewModelRegions[0] on each
                    // pass, so afterwards they show the first region. A stored full-frame region
                    // at index 0 switches the page to full-frame mode using a deep copy; one found
                    // later is appended like the others.
                    for (var i = 0; i < MultipleVideoSources.ServerBasedMotionDetectionChannels[0].Regions.Count; i++)
                    {
                        var region = MultipleVideoSources.ServerBasedMotionDetectionChannels[0].Regions[i];
                        if (region.IsFullFrame)
                        {
                            if (i == 0)
                            {
                                logger.Warn("UpdateViewModel()", " A fullframe region was found in regions, but full frame region should never be saved in regions  ");
                                IsFullFrame = true;
                                FullFrameVM = TransfromMDRegion2VMRegion(region.DeepCopy());
                                TestResultVM.Threshold = CalculateTreshholdSliderPosition(FullFrameVM.Threshold, FullFrameVM.AbsoluteThreshold);
                                DeadTime = FullFrameVM.DeadTime;
                                Sensitivity = FullFrameVM.Sensitivity;

                            }
                            else
                            {
                                logger.Warn("UpdateViewModel()", " A fullframe region was found, but it was not the only existing region. Thatfor, the fullframe region was removed ");
                                this.IsFullFrame = false;
                                var viewModelRegion = TransfromMDRegion2VMRegion(region);
                                viewModelRegion.RegionChanged = viewModel => OnRegionChanged(viewModel, region);
                                ViewModelRegions.Add(viewModelRegion);
                                TestResultVM.Threshold = CalculateTreshholdSliderPosition(ViewModelRegions[0].Threshold, ViewModelRegions[0].AbsoluteThreshold);
                                DeadTime = ViewModelRegions[0].DeadTime;
                                Sensitivity = ViewModelRegions[0].Sensitivity;

                            }
                        }
                        else
                        {
                            var viewModelRegion = TransfromMDRegion2VMRegion(region);
                            viewModelRegion.RegionChanged = viewModel => OnRegionChanged(viewModel, region);
                            ViewModelRegions.Add(viewModelRegion);
                            TestResultVM.Threshold = CalculateTreshholdSliderPosition(ViewModelRegions[0].Threshold, ViewModelRegions[0].AbsoluteThreshold);
                            DeadTime = ViewModelRegions[0].DeadTime;
                            Sensitivity = ViewModelRegions[0].Sensitivity;
                        }
                    }
                }

                // In region mode the first region becomes selected, which loads its shape into the
                // drawing overlay; this relies on the list holding at least one region.
                if (!IsFullFrame)
                {
                    SelectedRegion = ViewModelRegions[0];
                }

                #endregion

            }
            IgnoreModified = false;

            // Rebuilds the detector's regions from the freshly loaded view models; this does
            // nothing until the first frame has created the detector.
            AddRegionsToMotionDetection();
         }

        private void OnRegionChanged(RegionViewModel viewModel, VideoAnalysisMotionDetectionRegion model)
        {
            // Copies the edited name into the bound model region so a rename reaches the stored
            // channel without a full write-back, then raises Modified.
            model.Name = viewModel.Name;
            OnRegionChanged(viewModel );
        }

        /// <summary>
        /// Raises the modified event
        /// </summary>
        private void OnRegionChanged(RegionViewModel viewModel)
        {
            Modified(this, new EventArgs());
        }

        /// <summary>
        /// Handler for event TestResultVM.OnModified
        /// </summary>
        private void TestResultModifiedHandler()
        {
            // The test result view model reports slider moves here; outside loads the change is
            // flagged and the threshold copied into the active region.
            if (IgnoreModified == false)
            {
                Modified(this, new EventArgs());
                UpdateThreshold();
            }
        }

        private MediaFrame DecodedFramesCallback(MediaFrame mediaFrame, MediaFrame yPlaneMediaFrame, bool drawRotated180)
        {
            // Runs off the UI thread, so UI work below goes through Dispatcher.Invoke. The same
            // frame object is returned, with motion pixels painted into its data array when
            // detection ran.
            DrawRotated180Degree = drawRotated180;

            // T frames carry tracking data instead of an image; they are parsed only in debug
            // mode, to show the server's own results for the selected region.
            if (mediaFrame.FrameType == FrameType.T)
            {
                if (_debugMode)
                {
                    TrackingDataContainer results = TrackingData.CreateContainerFromTFrame(mediaFrame.FrameData as byte[]);
                    if (results.MotionDetection != null && results.MotionDetection.Count > 0)
                    {
                        foreach (var motionDetectionResult in results.MotionDetection)
                        {
                            if (motionDetectionResult.RegionID == _selectedRegionTriggerId)
                            {
                                // Results are fetched from cui from t frame . in which the tracked algorithm with the cui 
                                // values is drawn. 
                                MotionDetectionResult result;
                                // A region counts as triggered when its ratio exceeds its
                                // threshold; for example threshold 0.025 with ratio 0.04 gives
                                // true, while equal values give false.
                                if (motionDetectionResult.Threshold < motionDetectionResult.Ratio)
                                {
                                    result = new MotionDetectionResult(true, (float)(motionDetectionResult.Ratio));
                                }
                                else
                                {
                                    result = new MotionDetectionResult(false, (float)(motionDetectionResult.Ratio));
                                }
                                result.Threshold = motionDetectionResult.Threshold;
                                result.RegionID = motionDetectionResult.RegionID;
                                result.NameOfRegion = motionDetectionResult.RegionName;
                                TestResultVM.AddNewResult(result, true, _gaussEnabledLocal);
                            }
                        }
                    }
                }
            }
            else
            {
                int height;
                int width;
                // Dimensions come from the Y plane when it has them, otherwise from the full
                // frame; a frame with neither is returned untouched.
                if (yPlaneMediaFrame.Width != 0 && yPlaneMediaFrame.Height != 0)
                {
                    height = yPlaneMediaFrame.Height;
                    width = yPlaneMediaFrame.Width;
                }
                else if (mediaFrame.Height != 0 && mediaFrame.Width != 0)
                {
                    height = mediaFrame.Height;
                    width = mediaFrame.Width;
                }
                else
                {
                    logger.Error("DecodedFramesCallback", "Height and/or Width of image is 0");
                    return mediaFrame;
                }
                // The mode is read from the data model for every frame. Fast mode analyses the Y
                // plane with averaging factors: for a 1920x1080 frame width is larger, so yAverage
                // = floor(1920 / 320) = 6 and xAverage = floor(1080 / 240) = 4, while frames of
                // 320x240 or smaller keep both at 1.
                IsFastMode = MultipleVideoSources.MotionDetectionMode.Value.FastMode;
                int rgbToYMultiplikator = 1;
                int xAverage = 1;
                int yAverage = 1;
                byte[] dataArray;

                if (IsFastMode)
                {
                    dataArray = yPlaneMediaFrame.DataArray;
                    if (height > width)
                    {
                        if (width > 240)
                        {
                            yAverage = (int)System.Math.Floor((double)width / 240);
                        }
                        if (height > 320)
                        {
                            xAverage = (int)System.Math.Floor((double)height / 320);
                        }
                    }
                    else
                    {
                        if (width > 320)
                        {
                            yAverage = (int)System.Math.Floor((double)width / 320);
                        }
                        if (height > 240)
                        {
                            xAverage = (int)System.Math.Floor((double)height / 240);
                        }
                    }
                }
                else
                {
                    dataArray = mediaFrame.DataArray;
                    rgbToYMultiplikator = 3; //for YPixelCalc, RGB pixel has 3 entries in dataArray, Y Plane only 1
                }

                // The first frame, and the first after a mode switch, becomes the background image
                // of a new detector and gets no motion computed. Regions are added on the UI
                // thread because they come from view models there; with a rotated image the page
                // is reloaded so stored points are mirrored through RotateShape.
                if (_firstFrame )
                {
                    _motionDetection = new MotionDetection(width, height, IsFastMode, yAverage, xAverage, yPlaneMediaFrame.TimeStamp);
                    FilterImage background = new FilterImage(dataArray, width, height, rgbToYMultiplikator);
                    _motionDetection.Init(background, _gaussEnabledLocal);
                    Dispatcher.Invoke(new Action(() =>
                    {
                        AddRegionsToMotionDetection();
                        if (DrawRotated180Degree) UpdateViewModel(this.EntityAgent, false); // Turn around the selected region point.
                    }));
                    _firstFrame = false;
                }
                else
                {
                    var image = new FilterImage(dataArray, width, height, rgbToYMultiplikator);
                 
                    // Apply returns one entry per detector region: Item1 is the result with its
                    // over-threshold flag and region name, Item2 a per-pixel mask in which 255
                    // marks motion.
                    var motionResult = _motionDetection.Apply(image, yPlaneMediaFrame.TimeStamp, _gaussEnabledLocal);

                    #region draw Motion
                    for (int i = 0; i < motionResult.Length; i++)
                    {
                        if (motionResult[i] != null && motionResult[i].Item2 != null)
                        {
                            Color motionColor;
                            // Red marks motion in regions over their threshold, blue marks motion
                            // in regions below it.
                            if (motionResult[i].Item1.OverThreshold)
                            {
                                
                                motionColor = Color.Red;
                            }
                            else
                            {
                                motionColor = Color.Blue;
                            }
                            // With rotation, mask entry maxIndex - j is painted at pixel j; for
                            // example with 100 entries, pixel 0 takes entry 99.
                            int maxIndex = motionResult[i].Item2.Length - 1;
                            for (int j = 0; j < motionResult[i].Item2.Length; j++)
                            {
                                int index = j;
                                if (drawRotated180)
                                {
                                    // Draw on the 180 degree rotated image. this is for example needed 
                                    // to click the right region points on the graphic to select them as region 
                                    // boundaries of the detection regions
                                    index = maxIndex - j;
                                }

                                // resolves zwei bugs: 1) Zeichnung von Rot und Blau, selbst wenn motiondetection disabled
                                //                     2) Zeichnen in Rot auch ohne Bewegung
                                if ((motionResult[i].Item2[index] == 255))
                                {
                                  
                                    // Each motion pixel is widened to a block of 2*xAverage-1
                                    // columns by 2*yAverage-1 rows around pixel j; for example
                                    // xAverage 4 spans column offsets -3 to 3. Offsets whose byte
                                    // index falls outside the data array are skipped, and pixels
                                    // are written as B, G, R at three bytes each.
                                    for (int l = -xAverage + 1; l < xAverage; l++)
                                    {
                                        for (int k = -yAverage + 1; k < yAverage; k++)
                                        {
                                            if ((j + l + k * mediaFrame.Width) * 3 >= 0 && (j + l + k * mediaFrame.Width) * 3 <= mediaFrame.DataArray.Length - 1)
                                            {
                                                mediaFrame.DataArray[(j + l + k * mediaFrame.Width) * 3] = motionColor.B;
                                                mediaFrame.DataArray[(j + l + k * mediaFrame.Width) * 3 + 1] = motionColor.G;
                                                mediaFrame.DataArray[(j + l + k * mediaFrame.Width) * 3 + 2] = motionColor.R;
                                            }
                                        }
                                    }
                                    mediaFrame.DataArray[j * 3] = motionColor.B;
                                    mediaFrame.DataArray[j * 3 + 1] = motionColor.G;
                                    mediaFrame.DataArray[j * 3 + 2] = motionColor.R;
                                }    
                                       

                                    
                            }
                        }
                    }

                    #endregion

                        // Results go to the UI on a separate task, one blocking Dispatcher.Invoke
                        // per region, so the decode thread does not wait on UI work. In full-frame
                        // mode only the first result is shown; otherwise only the result whose
                        // region name equals the selected region's.
                        var task = new System.Threading.Tasks.Task(() =>
                        {
                            for (int i = 0; i < motionResult.Length; i++)
                            {
                                this.Dispatcher.Invoke(
                                    new Action(
                                      () =>
                                      {
                                          if (IsFullFrame && motionResult[0] != null)
                                          {
                                              TestResultVM.AddNewResult(motionResult[0].Item1, false, _gaussEnabledLocal);
                                              return;
                                          }

                                          if (motionResult[i] != null && SelectedRegion != null)
                                          {
                                              if (motionResult[i].Item1.NameOfRegion.Equals(SelectedRegion.Name))
                                                  TestResultVM.AddNewResult(motionResult[i].Item1, false, _gaussEnabledLocal);
                                          }
                                          else
                                          {
                                              logger.Error("DecodeFramesCallback() ", "the motion detection result was null or there was no region selected");
                                          }

                                      }
                                          )
                                    );
                            }
                        });

                        task.Start();
                    
                }
            }
            return mediaFrame;
        }

        /// <summary>
        /// calculates exponantial sensitivity value from logarithmic treshhold value 
        /// </summary>
        /// <param name="positionThresholdSlider"></param>
        /// <returns></returns>

        private double CalclulateAbsolutTreshhold(double positionThresholdSlider, double absoluteThreshold)
        {
            double absoluteValue;
            // An absolute threshold of -1 means only a slider position is stored; with
            // IsZaldaLiaVersion the position goes through TestResultVM's exponential function,
            // otherwise it is used unchanged. Any other absolute value is returned as is, so (-1,
            // 0.025) gives 0.025.
            if (absoluteThreshold == -1)
            {
                if (OemResources.IsZaldaLiaVersion)
                {
                    absoluteValue = TestResultVM.ExponantialFunctionForZaldaliaBackwardCompatibility(positionThresholdSlider);
                }
                else 
                {
                    absoluteValue = positionThresholdSlider;
                }
            }
            else
            {
                absoluteValue = absoluteThreshold;
            }
            return absoluteValue;
        }

        /// <summary>
        /// calculates logarithmic slider threshhold position from logarithmic threshold value
        /// </summary>
        /// <param name="absoluteThreshold"></param>
        /// <returns></returns>
        private double CalculateTreshholdSliderPosition(double positionThresholdSlider, double absoluteThreshold)
        {
            // for backward compatability with cams who were saved with the old sensivity formula:

            // falls der AbsoluteThreshold =-1 ist muss er vorher aus dem Threshold berechnet werden und über-
            // schrieben werden. AbsoluteThreshold =-1 ist der initiale Wert im Konstruktor und es wird daran erkannt,
            // dass es sich um eine früher konfigurierte/gespeicherte Kamera handelt.
            if (absoluteThreshold == -1)
            {
                // For example, a stored region with slider value 42 and absolute -1 outside the
                // IsZaldaLiaVersion build is treated as absolute 42 before the logarithm.
                absoluteThreshold = CalclulateAbsolutTreshhold(positionThresholdSlider, absoluteThreshold);

            }

            // The slider position is LogarithmicFunction's result scaled by 100.
            var logarithmicValue = TestResultVM.LogarithmicFunction(absoluteThreshold);
            return logarithmicValue * 100;
        }

        private void LastRegionRemovedHandling()
        {
            // Falls back to full-frame mode after the last region is deleted: the drawing is
            // cleared, the whole-frame region is loaded into the sliders and caption, and results
            // are reset under IgnoreModified.
            ShapeDrawingVM.ClearElements(); 

            IgnoreModified = true;
            AddFullFrame();
            TestResultVM.Threshold = CalculateTreshholdSliderPosition(FullFrameVM.Threshold, FullFrameVM.AbsoluteThreshold);
            DeadTime = FullFrameVM.DeadTime;
            Sensitivity = FullFrameVM.Sensitivity;
            SelectedRegionName = Resource1.Vca_Config_AoiViewType_WholeFrame;
            _selectedRegionTriggerId = FullFrame.TriggerId;
           
            TestResultVM.Clear();
            IgnoreModified = false;


            // Clearing the selection last runs OnSelectedRegionChanged with null, which disables
            // deleting and clears drawn shapes.
            SelectedRegion = null;
        }

        /// <summary>
        /// Adds a full frame to the motion detection.
        /// Two parameters: a viewmodel full frame, and the actual jsondata
        /// full frame
        /// </summary>
        public void AddFullFrame()
        {
            // A whole-frame region is created only when the channel has none, with model
            // sensitivity 0.1 (90 on the UI scale) and absolute threshold 0.025; its slider value
            // derives from that absolute value, so the Threshold passed in is not used. An
            // existing stored full frame is reused with its settings.
            if (FullFrame == null)
            {
                FullFrame = new VideoAnalysisMotionDetectionRegion();
                FullFrame.IsFullFrame = true;
                FullFrame.Sensitivity = 0.1;
                FullFrame.AbsoluteThreshold = 0.025;
                FullFrame.Name = "FullFrame";

                FullFrame.Threshold = CalculateTreshholdSliderPosition(FullFrame.Threshold, FullFrame.AbsoluteThreshold);
            }

            FullFrameVM = TransfromMDRegion2VMRegion(FullFrame);

            TestResultVM.Threshold = CalculateTreshholdSliderPosition(FullFrameVM.Threshold, FullFrameVM.AbsoluteThreshold);
            DeadTime = FullFrameVM.DeadTime;
            Sensitivity = FullFrameVM.Sensitivity;

           
            // Switches to full-frame mode and points result filtering at the whole-frame trigger.
            IsFullFrame = true;
            _selectedRegionTriggerId = FullFrame.TriggerId;
        }

        /// <summary>
        /// Removes the full frame from the motion detection.
        /// </summary>
        public void RemoveFullFrame()
        {

            // Only the detector's region list is cleared; the stored whole-frame region stays on
            // the channel. The detector must already exist.
            _motionDetection.ClearRegions();
        }

        #region GridObject Management
        /// <summary>
        /// Dispose the last GridObject
        /// </summary>
        public override void Dispose()
        {
            // Disposes the grid object before the base clean-up.
            GridObjectVM?.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Initializes and shows the GridObject
        /// </summary>
        public override void PageShow()
        {
            base.PageShow();
            // Subscribes to heavyweight events of the installation owning the first channel, which
            // PageHide undoes, then shows the camera video with the overlay on top.
            if (FirstVideoAMDChannel != null)
            {
                var installation = InstallationManager.GetInstance().GetInstallation(FirstVideoAMDChannel.InstallationID);
                installation.EventAgent.HeavyweightEventReceived += EventAgent_HeavyweightEventReceived;

                var mode = StreamingMode.All;
                // Streams only I-frames when the channel is set to UseIFramesOnly.
                if (FirstVideoAMDChannel.UseIFramesOnly)
                {
                    mode = StreamingMode.IFramesOnly;
                }

                // The grid object is created once and reused on later shows; the reuse path clears
                // the OSD controls first so the overlay is not added twice.
                if (GridObjectVM == null)
                {
                    var FirstCamera = EntityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(FirstVideoAMDChannel.CameraID, null);
                    if (FirstCamera.Result == Base.Error.OK)
                    {
                        GridObjectVM = GridObjectViewModel.GetInstance(FirstCamera.ReturnValue, null, true) as CameraGridObjectViewModel;
                        if (GridObjectVM == null)
                        {
                            logger.Info("PageShow", "GetInstance failed");
                            return;
                        }

                        int automaticVpVideoClassification = FirstVideoAMDChannel.VideoClassification;
                        GridObjectVM.CameraGridObject.SetAlternativeVideoClassification(automaticVpVideoClassification);

                        var framerate = FirstVideoAMDChannel.CameraFPS;
                        // The channel's camera frame rate, cast to int, fills all three
                        // CamSettings slots, with the same streaming mode in each.
                        GridObjectVM.CameraGridObject.SetFramerate(new CamSettings<int>((int)framerate, (int)framerate, (int)framerate), new CamSettings<StreamingMode>(mode, mode, mode));
                        GridObjectVM.OnGridObjectShow();

                        GridObjectVM.AddControlToOSD(ShapeDrawingOverlayControl);
                    }
                }
                else
                {
                    int automaticVpVideoClassification = FirstVideoAMDChannel.VideoClassification;
                    GridObjectVM.CameraGridObject.SetAlternativeVideoClassification(automaticVpVideoClassification);

                    var framerate = FirstVideoAMDChannel.CameraFPS;
                    GridObjectVM.CameraGridObject.SetFramerate(new CamSettings<int>((int) framerate, (int) framerate, (int) framerate), new CamSettings<StreamingMode>(mode, mode, mode));
                    GridObjectVM.OnGridObjectShow();

                    GridObjectVM.ClearOSDControls();
                    GridObjectVM.AddControlToOSD(ShapeDrawingOverlayControl);
                }

                // Decoded frames from now on pass through DecodedFramesCallback, and old preview
                // results are cleared.
                GridObjectVM?.CameraGridObject.RegisterForChangeDecodedImageCallback(DecodedFramesCallback);

                TestResultVM.Clear();
          
            }
        }

        /// <summary>
        /// Just hides the GridObject, but does not dispose it, because of performance issues.
        /// </summary>
        public override void PageHide()
        {
            base.PageHide();
            // Hides the grid object without disposing it and drops the event subscription made in
            // PageShow.
            GridObjectVM?.OnGridObjectHide();
            if (FirstVideoAMDChannel != null)
            {
                var installation = InstallationManager.GetInstance().GetInstallation(FirstVideoAMDChannel.InstallationID);
                installation.EventAgent.HeavyweightEventReceived -= EventAgent_HeavyweightEventReceived;
            }
        }

        #endregion

        /// <summary>
        /// Handling the selection of a different (or no) RegionView.
        /// </summary>
        /// <param name="regionID"></param>
        public void SelectedRegionChanged(long regionID)
        {
            // Loads a region into the editing controls: sliders get its sensitivity, threshold
            // position and dead time, the overlay gets its points as one relative polygon, and the
            // result view is cleared. IgnoreModified keeps these slider writes from flowing back
            // through UpdateCurrentRegion. The drawing is cleared on each call, so -1 leaves the
            // overlay empty.
            IgnoreModified = true;
            PolygonCommand?.FireCanExecuteChanged();
            DeleteRegionCommand?.FireCanExecuteChanged();

            ShapeDrawingVM.ClearElements();
            if (regionID > -1)
            {
                if (FirstVideoAMDChannel != null)
                {
                    var region = ViewModelRegions.Find(r => r.TriggerId == regionID);
                    if (region != null)
                    {
                        Sensitivity = region.Sensitivity;
                        TestResultVM.Threshold = CalculateTreshholdSliderPosition(region.Threshold, region.AbsoluteThreshold);
                        DeadTime = region.DeadTime;
                        SelectedRegion = region;
                        SelectedRegionName = region.Name; 

                        _selectedRegionTriggerId = regionID;
                        // Points are relative, so the overlay can redraw them at any video size;
                        // ShapeDrawingVideoImageSizeChangedEvent relies on this.
                        var regionShape = new UniversalShape(ShapeType.Polygon, region.Points.ToArray());

                        ShapeDrawingVM.AddRelativeShapeToBeDrawn(regionShape);
                        ShapeDrawingVM.DisableShapeSelection();
                        TestResultVM.Clear();
                    }
                }
                IgnoreModified = false;
            }
        }

        private Point[] RotateShape(Point[] shapePoints)
        {
            // Mirrors relative points through the image centre, a 180-degree rotation in 0..1
            // coordinates; for example (0.2, 0.3) becomes (0.8, 0.7). Applying it twice returns
            // the original points.
            var rotatedRegion = new Point[shapePoints.Length];
            for (int i = 0; i < shapePoints.Length; i++)
            {
                var rotatedPoint = new Point(1 - shapePoints[i].X, 1 - shapePoints[i].Y);
                rotatedRegion[i] = rotatedPoint;
            }
            return rotatedRegion;
        }

        private void AddRegionsToMotionDetection()
        { 

            // Rebuilds the detector's region list from scratch, clearing it first so entries do
            // not pile up. Full-frame mode feeds only FullFrameVM, creating it when missing;
            // region mode feeds every region view model converted to model form.
            if (_motionDetection != null)
            {
                _motionDetection.ClearRegions();
                if (IsFullFrame)
                {
                    if (FullFrameVM == null)
                    {
                        AddFullFrame();
                    }
                    _motionDetection.AddRegion(TransfromVMRegion2MDRegion(FullFrameVM));
                }
                else
                {
                    foreach (var regionViewModel in ViewModelRegions)
                    {
                        
                        _motionDetection.AddRegion( TransfromVMRegion2MDRegion( regionViewModel ) );

                    }
                }
            }

        }

        /// <summary>
        ///      writes viewmodel back to model ( automatically  called after region changed or deleted )
        /// </summary>
        public void WriteBackRegions()
        {
            // Only runs for single-source pages. The channel's region list is rebuilt from the
            // view models on each call; in full-frame mode the whole-frame region goes into the
            // channel's FullFrame slot and the list stays empty, which UpdateViewModel reads as
            // full-frame mode on the next load.
            if (IsSingleConfig)
            {
            
                if (MultipleVideoSources == null)
                {
                    logger.Warn("VSServerSideOperationsConfigPageViewModel", "ServerSideOperationsVideModel and/or ServerSideOperationsVideModel.VideoSource is null");
                    return;
                }
            
                MultipleVideoSources.ServerBasedMotionDetectionChannels[0].Regions.Clear();
                if (IsFullFrame)
                {
                    FullFrame = TransfromVMRegion2MDRegion(FullFrameVM);
                    return;
                }
                else
                {
                    foreach (var regionViewModel in ViewModelRegions)
                    {
                        // Regions without a trigger get a new ID so UpdateTriggerForRegion can
                        // later find or create a matching trigger.
                        if (regionViewModel.TriggerId == -1)
                        {
                            regionViewModel.TriggerId = EntityAgent.NextId;
                        }
                        var motionRegion = TransfromVMRegion2MDRegion(regionViewModel);

                        MultipleVideoSources.ServerBasedMotionDetectionChannels[0].Regions.Add(motionRegion);
                        // RegionChanged is rebound to the newly built model region, since the list
                        // now holds these new objects.
                        regionViewModel.RegionChanged = viewModel => OnRegionChanged(viewModel, motionRegion);
                    }
                }
                // In region mode the channel's whole-frame entry is flagged as not full frame.
                MultipleVideoSources.ServerBasedMotionDetectionChannels[0].FullFrame.IsFullFrame = false;
            }
         
        }


        /// <summary>
        /// Makes a VMRegion change out of the MD region 
        /// </summary>
        /// <param name="motionRegion"></param>
        /// <returns></returns>
        public RegionViewModel TransfromMDRegion2VMRegion(VideoAnalysisMotionDetectionRegion motionRegion)
        {
            // Sensitivity is flipped to the UI scale as 100 - 100 * model, so 0.1 becomes 90 and
            // 0.25 becomes 75. Entries with absolute threshold -1 get it derived from the slider
            // value, and the slider position is recomputed from the absolute value.
            if (motionRegion == null)
            {
                logger.Error("TransfromMDRegion2VMRegion", " motionRegion was null");
                return null;
            }

            var vmRegion = new RegionViewModel();
            vmRegion.Name = motionRegion.Name;
            vmRegion.IsFullFrame = motionRegion.IsFullFrame;
            vmRegion.Sensitivity = ( -1 * (motionRegion.Sensitivity * 100)  + 100 );
            vmRegion.AbsoluteThreshold = CalclulateAbsolutTreshhold(motionRegion.Threshold, motionRegion.AbsoluteThreshold);
            vmRegion.Threshold = CalculateTreshholdSliderPosition(motionRegion.Threshold, motionRegion.AbsoluteThreshold);
            vmRegion.TriggerId = motionRegion.TriggerId;
            vmRegion.ShapeType = ShapeType.Polygon;
            vmRegion.DeadTime = motionRegion.DeadTimeSeconds;

            // With rotation the mirrored points are added to the view model's own collection;
            // otherwise the model's point collection is assigned directly.
            if (DrawRotated180Degree)
            {
                vmRegion.Points.ClearAndAddRange(RotateShape(motionRegion.points.ToArray()));
            }
            else
            {
                vmRegion.Points = motionRegion.points;
            }
            return vmRegion;
        }


        /// <summary>
        /// Makes a MD region out of a VMRegion
        /// </summary>
        /// <param name="moduleRegion"></param>
        /// <returns></returns>
        public VideoAnalysisMotionDetectionRegion TransfromVMRegion2MDRegion(RegionViewModel moduleRegion)
        {
            // Inverse of TransfromMDRegion2VMRegion: model sensitivity is (100 - UI value) / 100,
            // so 90 becomes 0.1. Rotating again here undoes the rotation applied on load, because
            // RotateShape is its own inverse.
            if (moduleRegion == null)
            {
                logger.Error("TransfromVMRegion2MDRegion", "vMRegion was null");
                return null;
            }

            var datamodelRegion = new VideoAnalysisMotionDetectionRegion();
            datamodelRegion.Name = moduleRegion.Name;
            datamodelRegion.IsFullFrame = moduleRegion.IsFullFrame;
            datamodelRegion.Sensitivity = (100- moduleRegion.Sensitivity)/100; 
            datamodelRegion.AbsoluteThreshold = CalclulateAbsolutTreshhold(moduleRegion.Threshold, moduleRegion.AbsoluteThreshold);
            datamodelRegion.Threshold = CalculateTreshholdSliderPosition(moduleRegion.Threshold, moduleRegion.AbsoluteThreshold);
            datamodelRegion.TriggerId = moduleRegion.TriggerId;
        
            datamodelRegion.DeadTimeSeconds = moduleRegion.DeadTime;

            if (DrawRotated180Degree)
            {
                datamodelRegion.points.ClearAndAddRange(RotateShape(moduleRegion.Points.ToArray()));
            }
            else
            {
                datamodelRegion.points = moduleRegion.Points;
            }

            return datamodelRegion;
        }

        /// <summary>
        /// Before saving the tracking data container, we need to delete the removed triggers (done async for performance purposes) 
        /// and to update the triggers of the regions.
        /// </summary>
        public override void BeforeSave()
        {
            // Trigger work applies only to single-source pages. An exception while starting it is
            // logged rather than passed on; failures inside the background tasks are logged there.
            base.BeforeSave();
            try
            {
                if (IsSingleConfig)
                {
                    DeleteTriggersAsync();
                    UpdateTriggersForRegionsAsync();
                    DeleteBackgroundImage();
                }
            }
            catch (Exception e)
            {
                logger.Error("BeforeSave", "Exception: " + e);
            }
        }

        /// <summary>
        /// Since the server caches the background image, it would not take the changes in motion detection between server restarts into account. Therefore, we have to delete the background image. 
        /// The server may use the background image until two seconds after saving
        /// </summary>
        private void DeleteBackgroundImage()
        {
            // The reset of the detector's background is delayed by the timer's 5000 ms interval.
            _deleteBackgroundTimer.Start();
        }

        private void DeleteBackgroundTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Runs on a thread-pool thread; nothing happens when no detector was built because no
            // frame arrived.
            if (_motionDetection != null)
            {
                _motionDetection.SetNewBackgroundImage();
            }
        }

        /// <summary>
        /// Deletes the triggers of the removed regions.
        /// </summary>
        private void DeleteTriggersAsync()
        {
            // Runs on a background task; -1 entries and IDs no longer found in the entity store
            // are skipped, and failed deletions are logged per trigger.
            var task = new System.Threading.Tasks.Task(() =>
            {
                foreach (var triggerId in _triggersToBeDeleted)
                {
                    if (triggerId != -1)
                    {
                        var trigger =
                            EntityAgent.GetLightweightEntity(triggerId);
                        if (trigger != null)
                        {
                            if (EntityAgent.DeleteEntity(triggerId) != Base.Error.OK)
                            {
                                logger.Warn("DeleteEntitiesAsync",
                                    $"Failed to delete entit with name {trigger.Name} and ID {trigger.ID}!");
                            }
                        }
                    }

                }
            });
            task.Start();
        }

        /// <summary>
        /// Before updating the triggers, the name and enabled state have to be checked and changed if necessary. 
        /// Otherwise, new triggers could have to be created.
        /// </summary>
        private void UpdateTriggersForRegionsAsync()
        {
            // The (trigger ID, name, enabled) tuples are built on the calling thread before the
            // task starts, so the task does not touch ViewModelRegions or EnableMotionDetection.
            // With regions present the whole-frame trigger is written as disabled and each region
            // with points follows EnableMotionDetection; without regions only the whole-frame
            // trigger is written, following EnableMotionDetection.
            var regionTuples = new List<Tuple<long, string, bool>>();
            if (ViewModelRegions.Count > 0)
            {
                {
                    var regionTuple = new Tuple<long, string, bool>(FullFrame.TriggerId, FullFrame.Name, false);
                    regionTuples.Add(regionTuple);
                }
                foreach (var region in ViewModelRegions)
                {
                    if (region.Points.Count == 0) continue;

                    var regionTuple = new Tuple<long, string, bool>(region.TriggerId, region.Name, EnableMotionDetection.Value);
                    regionTuples.Add(regionTuple);
                }
            }
            else
            {
                var regionTuple = new Tuple<long, string, bool>(FullFrame.TriggerId, FullFrame.Name, EnableMotionDetection.Value);
                regionTuples.Add(regionTuple);
            }

            var task = new System.Threading.Tasks.Task(() =>
            {
                foreach (var regionTuple in regionTuples)
                {
                    UpdateTriggerForRegion(regionTuple.Item1, regionTuple.Item2, regionTuple.Item3);

                }
            });
            task.Start();
        }

        /// <summary>
        /// Updates the corresponding trigger if it exists. Otherwise, a new trigger is created for this region.
        /// </summary>
        /// <param name="triggerID"></param>
        /// <param name="nameOfRegion"></param>
        /// <param name="isEnabled"></param>
        private void UpdateTriggerForRegion(long triggerID, string nameOfRegion, bool isEnabled)
        {
            // An empty region name falls back to the localized full-frame text before being put
            // into the trigger-name format. A missing trigger is created, taking a new ID when
            // given -1, with the first channel's camera ID passed in two of the AddEntity
            // arguments; existing triggers are renamed or re-enabled only when they differ.
            var trigger = EntityAgent.GetLightweightEntity(triggerID);
            if (String.IsNullOrEmpty(nameOfRegion)) nameOfRegion = Resource1.MotionDetection_fullFrame;
            var triggerName = String.Format(Resource1.MotionDetectionTriggerName, nameOfRegion);
            if (trigger == null)
            {
                long triggerId = triggerID;
                if (triggerID == -1) triggerId = EntityAgent.NextId;
                var triggerEntity = new TriggerEntity(triggerId, triggerName, EntityType.MotionDetectionRegion, (long)TextResourceID.DeviceTypes + (long)ScheduleCameraDiscrete.MotionDetection);
                triggerEntity.Enabled = isEnabled;
                if (EntityAgent.AddEntity(triggerEntity, this.FirstVideoAMDChannel.CameraID, -1, this.FirstVideoAMDChannel.CameraID, -1) != Error.OK)
                {
                    logger.Warn("UpdateTriggerForRegion", "Failed to add trigger for region with name: " + nameOfRegion);
                }
            }
            else
            {
                if (!trigger.Name.Equals(triggerName))
                {
                    if (EntityAgent.SetName(trigger.ID, triggerName) != Error.OK)
                    {
                        logger.Warn("UpdateTriggerForRegion", "Failed to set name for region with name: " + nameOfRegion);
                    }
                }
                if (trigger.Enabled != isEnabled)
                {
                   if (EntityAgent.SetEnabled(trigger.ID, isEnabled) != Error.OK)
                    {
                        logger.Warn("UpdateTriggerForRegion", "Failed to set enabled status for region with name: " + nameOfRegion);
                    }
                }
            }
        }

        private void EventAgent_HeavyweightEventReceived(HeavyweightEvent evt)
        {
            // Only image events are considered; the handler re-enters itself on the dispatcher
            // thread when raised elsewhere, since it reads ViewModelRegions and sets a dependency
            // property.
            if (evt.Type == EventType.Image)
            {
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(new Action<HeavyweightEvent>(EventAgent_HeavyweightEventReceived), evt);
                    return;
                }

                // check for notificationsignal by videosource and trigger
                // update for regions
                if (ViewModelRegions.Find(i => i.TriggerId == evt.SourceID) != null ||
                    (FullFrame != null && FullFrame.TriggerId == evt.SourceID))
                {
                    EventOccured = true;
                }
                EventOccured = false;
            }
        }

        private void ConfigLayerViewModel_Closed(IConfigLayerViewModel obj)
        {
            // Disposes the grid object when the configuration layer closes.
            GridObjectVM?.Dispose();

        }

        private void ShapeDrawingVideoImageSizeChangedEvent()
        {
            // Reloading the selected region redraws its relative points at the new video size;
            // IgnoreModified keeps the reload from writing back.
            IgnoreModified = true;
            if (SelectedRegion != null)
            {
                SelectedRegionChanged(SelectedRegion.TriggerId);
            }
            IgnoreModified = false;

        }

        private void ShapeDrawingVM_OnElementAdded(object sender)
        {
            // A completed drawn shape is copied into the selected region, the detector regions are
            // rebuilt so the preview uses the new outline, and the page is flagged as changed.
            UpdateCurrentRegion();
            AddRegionsToMotionDetection();

            Modified(this, new EventArgs());
        }

        /// <summary>
        /// Determines whether the entered data is valid or not and returns the appropriate message.
        /// </summary>
        /// <returns></returns>
        public override DataValidResult DataValid()
        {
            // Channel-level motion detection validation blocks only when the video server is
            // enabled; after that, each region with a point list must have at least one point,
            // reported by name, before the base checks run.
            var vsEnabled = this.VideoConfigLayerViewModel.VideoServerConfiguration.Enabled.Value;
            var mdRegionDataValidityResult = MultipleVideoSources.MotionDetectionDataValid();
            if (!mdRegionDataValidityResult.IsValid && vsEnabled == true)
            {
                return mdRegionDataValidityResult;
            }

            foreach (RegionViewModel region in this.ViewModelRegions) 
            {
                if (region.Points != null && region.Points.Count < 1)
                {
                    string msg = string.Format(Resource1.Vca_Config_ServerBasedMotionDetection_TooLessPointsInRegionMsg,
                        region.Name);
                    return new DataValidResult(false, msg);
                }
            }

            return base.DataValid();
        }

        public override List<DataValidResult> DataReasonable()
        {
            var reasonableResults = base.DataReasonable();
            // The Gauss filter warning is reported once per switch-on, as the flag is cleared
            // after adding it.
            if (_informUserGaussFilterIsOn)
            {
                reasonableResults.Add(new DataValidResult(false, Resource1.MotionDetection_ActivateFilterWarning));
                _informUserGaussFilterIsOn = false;

            }
            return reasonableResults;
        }

        private void OnActivateGausChanged()
        {
            // Keeps the frame callback's copy current; switching the filter off leaves a pending
            // warning in place.
            _gaussEnabledLocal = ActivateGaussFilter.Value;
            OnMultiConfigValueChanged();
            if (_gaussEnabledLocal)
            {
                _informUserGaussFilterIsOn = true;
            }
        }

        #region debug dround

        internal void ToogleDebugMode()
        {
            // Toggles parsing of server tracking results from T frames; tracking display on the
            // grid object is switched on in both directions, so GridObjectVM must exist.
            _debugMode = !_debugMode;
            GridObjectVM.TrackingDataShow = true;
            GridObjectVM.TrackingDataShowCounts = true;
        }

        #endregion
    }
    #endregion
}
