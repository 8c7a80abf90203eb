/*
 * Edits one video analysis rule on a configuration page: rule fields are copied into dependency
 * properties for data binding, the user draws rule geometry and size-filter rectangles over a live
 * camera view, and the edited values are written back as a freshly built rule description. The
 * constructor stores the rule and creates empty option collections. Init fills those collections,
 * the commands and the capability flags and subscribes to installation events; UpdateViewModel
 * loads the rule and ends in UpdateGUI, and UpdateEntity rebuilds the rule from the properties.
 * _ruleShapesCache holds the accepted rule shapes in relative coordinates and is shared by
 * loading, drawing and saving, while CurrentDrawingMode decides whether a newly finished shape
 * becomes rule geometry or a filter rectangle. Tripwire arrow overlays live in _metaShapes and are
 * rebuilt from scratch whenever shapes, directions or the view size change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Media;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Most rule-specific work is guarded twice: UpdateViewModel and UpdateEntity only call their
    /// OV6 helpers when AnalysisChannel is a VideoAnalysis_OV_Channel, and the helpers themselves
    /// only act when Rule is a VideoAnalysisRuleOV6. For any other combination only the name, the
    /// enabled flag and the live-mode accumulation type travel between rule and page.
    /// </summary>
    public class VcaRuleConfigPageViewModel : ConfigPageViewModel
    {
        #region private members

        /// <summary>
        /// DependencyProperty "GridObjectVM".
        /// </summary>
        private static readonly DependencyProperty GridObjectVMProperty =
            DependencyProperty.Register("GridObjectVM", typeof(GridObjectViewModel), typeof(VcaRuleConfigPageViewModel));

        /// <summary>
        /// Set to false by every size-filter show and edit handler, so DeleteShapeCommand and
        /// DeleteAllShapesCommand are disabled while filter rectangles are on screen.
        /// ShowRuleShapes and PictureBoxShowRuleShapesCommandHandler set it back to true when the
        /// rule shapes are redrawn.
        /// </summary>
        private bool _canDelete = true;

        /// <summary>
        /// Upper limit of tripwire lines for this channel type. It is -1 until
        /// PrepareGuiForTripwireOV6 sets it to 1 for person counter and indoor pedestrian tracker
        /// layers or to 2 for all other layers. The shape added and deleted handlers compare the
        /// drawing view model's ShapeCount against it to switch IsTripwireAddingEnabled.
        /// </summary>
        private int _supportedNumberOfTripwires = -1;

        /// <summary>
        /// Backing field for CurrentDrawingMode; as an enum field it starts at NONE, the first
        /// member of VcaRuleDrawingMode.
        /// </summary>
        VcaRuleDrawingMode _currentDrawingModeProperty;

        /// <summary>
        /// Filled with two colors in the constructor, before Init runs, and then handed by
        /// reference to ShapeDrawingVM.LineColorsList in InitShapeDrawingViewModel.
        /// </summary>
        List<Color> _tripwireLinesColorList;

        /// <summary>
        /// Created in Init with this view model as DataContext; PageShow places it on the camera
        /// grid object's on-screen display whenever it creates a new grid object view model.
        /// </summary>
        System.Windows.Controls.UserControl _shapeDrawingOverlayControl;

        #endregion

        #region Filter Region

        /// <summary>
        /// Both additional-filter settings report edits through OnPagePropertyChanged and are
        /// copied to and from rule.MaxSizeChangeFilter in the OV6 update methods.
        /// </summary>
        public static readonly DependencyProperty AdditionalFilterMaximumSizeChangeIsEnabledProperty =
            DependencyProperty.Register("AdditionalFilterMaximumSizeChangeIsEnabled", typeof(bool), typeof(VcaRuleConfigPageViewModel),
                new UIPropertyMetadata(false, OnPagePropertyChanged));

        /// <summary>
        /// Holds the maximum size change as a whole percentage: UpdateViewModelForOV6 multiplies
        /// MaxSizeRatio by 100 and UpdateEntityForOV6 divides by 100.0f, so a ratio of 0.25 is
        /// shown as 25 and stored back as 0.25f.
        /// </summary>
        public static readonly DependencyProperty AdditionalFilterMaximumSizeChangeProperty =
            DependencyProperty.Register("AdditionalFilterMaximumSizeChange", typeof(int), typeof(VcaRuleConfigPageViewModel),
                new UIPropertyMetadata(0, OnPagePropertyChanged));

        /// <summary>
        /// Besides being saved to rule.MinimumFilter.UseFilter, this flag makes DataValid require
        /// non-empty near and far rectangles for the minimum filter.
        /// </summary>
        public bool FilterForMinimumSizeIsEnabled
        {
            set { SetValue(FilterForMinimumSizeIsEnabledProperty, value); }
            get { return (bool)GetValue(FilterForMinimumSizeIsEnabledProperty); }
        }

        /// <summary>
        /// Background and foreground colors are used for the far and near rectangle of the minimum
        /// filter display, and as the pen color in all four filter edit handlers.
        /// </summary>
        public Color FilterForMinMaxBackgroundColor
        {
            set { SetValue(FilterForMinMaxBackgroundColorProperty, value); }
            get { return (Color)GetValue(FilterForMinMaxBackgroundColorProperty); }
        }

        public Color FilterForMinMaxForegroundColor
        {
            set { SetValue(FilterForMinMaxForegroundColorProperty, value); }
            get { return (Color)GetValue(FilterForMinMaxForegroundColorProperty); }
        }

        public bool FilterForMaximumSizeIsEnabled
        {
            set { SetValue(FilterForMaximumSizeIsEnabledProperty, value); }
            get { return (bool)GetValue(FilterForMaximumSizeIsEnabledProperty); }
        }

        /// <summary>
        /// The CLR name is singular while the static field name is plural; bindings use the
        /// registered name "AdditionalFilterSalienceIsEnabled". The value is saved as
        /// rule.UseShapeDirectionFilter.
        /// </summary>
        public bool AdditionalFilterSalienceIsEnabled
        {
            set { SetValue(AdditionalFiltersSalienceIsEnabledProperty, value); }
            get { return (bool)GetValue(AdditionalFiltersSalienceIsEnabledProperty); }
        }

        /// <summary>
        /// Both size-filter enable flags use OnFilterForMinMaxEnabledChanged rather than the plain
        /// page callback, so toggling either one also redraws the rule shapes.
        /// </summary>
        public static readonly DependencyProperty FilterForMinimumSizeIsEnabledProperty =
            DependencyProperty.Register("FilterForMinimumSizeIsEnabled", typeof(bool), typeof(VcaRuleConfigPageViewModel),
            new UIPropertyMetadata(false, OnFilterForMinMaxEnabledChanged));

        public static readonly DependencyProperty FilterForMinMaxBackgroundColorProperty =
            DependencyProperty.Register("FilterForMinMaxBackgroundColor", typeof(Color), typeof(VcaRuleConfigPageViewModel),
            new UIPropertyMetadata(Color.FromRgb(255, 231, 0)));

        public static readonly DependencyProperty FilterForMinMaxForegroundColorProperty =
            DependencyProperty.Register("FilterForMinMaxForegroundColor", typeof(Color), typeof(VcaRuleConfigPageViewModel),
            new UIPropertyMetadata(Color.FromRgb(125, 31, 105)));

        public static readonly DependencyProperty FilterForMaximumSizeIsEnabledProperty =
            DependencyProperty.Register("FilterForMaximumSizeIsEnabled", typeof(bool), typeof(VcaRuleConfigPageViewModel),
            new UIPropertyMetadata(false, OnFilterForMinMaxEnabledChanged));

        public static readonly DependencyProperty AdditionalFiltersSalienceIsEnabledProperty =
            DependencyProperty.Register("AdditionalFilterSalienceIsEnabled", typeof(bool), typeof(VcaRuleConfigPageViewModel),
            new UIPropertyMetadata(false, OnPagePropertyChanged));

        /// <summary>
        /// Redraws the rule shapes when a size filter is switched on or off.
        /// </summary>
        public static void OnFilterForMinMaxEnabledChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            // Called by the property system for either size-filter flag. ShowRuleShapes does
            // nothing while ShapeDrawingVM is still null or shape editing is off, so before Init
            // only the page-changed notification below has an effect.
            VcaRuleConfigPageViewModel d = source as VcaRuleConfigPageViewModel;

            if (d != null)
                d.ShowRuleShapes();

            // Forwarded so that switching a filter on or off is reported like any other page edit.
            ConfigPageViewModel.OnPagePropertyChanged(source, e);
        }

        #endregion

        #region Counting Parameters

        /// <summary>
        /// Counting defaults: amount 1 and time 10. These three values are only read and written
        /// for the Occupies and Dwells triggers in the OV6 update methods.
        /// </summary>
        public static readonly DependencyProperty CountingOnlyIsEnabledProperty =
            DependencyProperty.Register("CountingOnlyIsEnabled", typeof(bool), typeof(VcaRuleConfigPageViewModel),
                new UIPropertyMetadata(false, OnPagePropertyChanged));

        public static readonly DependencyProperty CountingOnlyAmountProperty =
            DependencyProperty.Register("CountingOnlyAmount", typeof(int), typeof(VcaRuleConfigPageViewModel),
                new UIPropertyMetadata(1, OnPagePropertyChanged));

        public static readonly DependencyProperty CountingOnlyLoiteringTimeProperty =
            DependencyProperty.Register("CountingOnlyLoiteringTime", typeof(int), typeof(VcaRuleConfigPageViewModel),
                new UIPropertyMetadata(10, OnPagePropertyChanged));

        /// <summary>
        /// Registered without a default, so both selections are null until
        /// InitOccupancyModeAndTimeBindings picks the first entry of each list; Item1 is the stored
        /// enum value and Item2 the display text.
        /// </summary>
        public static readonly DependencyProperty SelectedCountingOccupancyModeProperty =
            DependencyProperty.Register("SelectedCountingOccupancyMode", typeof(Tuple<VcaCountingOccupancyType, string>),
                typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        public static readonly DependencyProperty SelectedCountingOccupancyTimeProperty =
            DependencyProperty.Register("SelectedCountingOccupancyTime", typeof(Tuple<VcaCountingOccupancyTime, string>),
                typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Option lists for the two occupancy combo boxes; the constructor creates them empty and
        /// Init fills them.
        /// </summary>
        private ObservableCollection<Tuple<VcaCountingOccupancyType, string>> _countingOccupancyModesBinding;

        private ObservableCollection<Tuple<VcaCountingOccupancyTime, string>> _countingOccupancyTimesBinding;

        public ObservableCollection<Tuple<VcaCountingOccupancyType, string>> CountingOccupancyModesBinding
        {
            get { return _countingOccupancyModesBinding; }
            protected set
            {
                // ObservableCollection does not override Equals, so this is a reference check that
                // avoids raising PropertyChanged when the same collection instance is assigned
                // again; the other collection setters below work the same way.
                if (Equals(_countingOccupancyModesBinding, value))
                    return;
                _countingOccupancyModesBinding = value;
                RaisePropertyChanged("CountingOccupancyModesBinding");
            }
        }

        public ObservableCollection<Tuple<VcaCountingOccupancyTime, string>> CountingOccupancyTimesBinding
        {
            get { return _countingOccupancyTimesBinding; }
            protected set
            {
                if (Equals(_countingOccupancyTimesBinding, value))
                    return;
                _countingOccupancyTimesBinding = value;
                RaisePropertyChanged("CountingOccupancyTimesBinding");
            }
        }

        public int CountingOnlyAmount
        {
            set { SetValue(CountingOnlyAmountProperty, value); }
            get { return (int)GetValue(CountingOnlyAmountProperty); }
        }

        /// <summary>
        /// Serves two rule fields: OccupancyTime for Occupies (saved as 0 and shown as 0 in live
        /// mode) and DwellDuration for Dwells.
        /// </summary>
        public int CountingOnlyLoiteringTime
        {
            set { SetValue(CountingOnlyLoiteringTimeProperty, value); }
            get { return (int)GetValue(CountingOnlyLoiteringTimeProperty); }
        }

        public bool CountingOnlyIsEnabled
        {
            set { SetValue(CountingOnlyIsEnabledProperty, value); }
            get { return (bool)GetValue(CountingOnlyIsEnabledProperty); }
        }

        public Tuple<VcaCountingOccupancyType, string> SelectedCountingOccupancyMode
        {
            get { return (Tuple<VcaCountingOccupancyType, string>)GetValue(SelectedCountingOccupancyModeProperty); }
            set { SetValue(SelectedCountingOccupancyModeProperty, value); }
        }

        public Tuple<VcaCountingOccupancyTime, string> SelectedCountingOccupancyTime
        {
            get { return (Tuple<VcaCountingOccupancyTime, string>)GetValue(SelectedCountingOccupancyTimeProperty); }
            set { SetValue(SelectedCountingOccupancyTimeProperty, value); }
        }

        #endregion

        #region ShapeDrawing Region

        /// <summary>
        /// Shape flags default to true. ResetPropertiesForSupportedElements restores
        /// SupportsShapeVisualizing, scene-change rules turn it off, and the whole-frame view turns
        /// SupportsShapeEditing off, which also makes ShowRuleShapes skip all drawing.
        /// </summary>
        public static readonly DependencyProperty SupportsShapeVisualizingProperty =
            DependencyProperty.Register("SupportsShapeVisualizing", typeof(bool), typeof(VcaRuleConfigPageViewModel),
                new UIPropertyMetadata(true));

        public static readonly DependencyProperty SupportsShapeEditingProperty =
            DependencyProperty.Register("SupportsShapeEditing", typeof(bool), typeof(VcaRuleConfigPageViewModel),
                new UIPropertyMetadata(true));

        /// <summary>
        /// Adding flags are switched by the load code and the shape added and deleted handlers: an
        /// area of interest allows one polygon, a tripwire rule up to _supportedNumberOfTripwires
        /// lines.
        /// </summary>
        public static readonly DependencyProperty IsTripwireAddingEnabledProperty =
            DependencyProperty.Register("IsTripwireAddingEnabled", typeof(bool), typeof(VcaRuleConfigPageViewModel),
                new UIPropertyMetadata(true));

        public static readonly DependencyProperty IsAoiAddingEnabledProperty =
            DependencyProperty.Register("IsAoiAddingEnabled", typeof(bool), typeof(VcaRuleConfigPageViewModel),
                new UIPropertyMetadata(true));

        /// <summary>
        /// Command fields stay null until InitCommands runs from Init; the bound properties below
        /// expose them.
        /// </summary>
        ICommand _filterForMinimumSizeShowCommand;
        ICommand _filterForMinimumSizeEditForegroundCommand;
        ICommand _filterForMinimumSizeEditBackgroundCommand;
        ICommand _filterForMaximumSizeShowCommand;
        ICommand _filterForMaximumSizeEditForegroundCommand;
        ICommand _filterForMaximumSizeEditBackgroundCommand;

        /// <summary>
        /// Declared as RelayCommand rather than ICommand because FireCanExecuteChanged is called on
        /// them after selection, drawing mode or cache changes.
        /// </summary>
        RelayCommand _pictureBoxShowRuleShapesCommand;

        RelayCommand _deleteShapeCommand;

        RelayCommand _deleteAllShapesCommand;

        ICommand _pictureBoxAoiCommand;

        ICommand _pictureBoxTripWireCommand;

        ICommand _pictureBoxMultilineTripwireCommand;

        /// <summary>
        /// Arrow overlays in absolute view coordinates. UpdateTripwireArrowDirections only appends
        /// to this list, so every caller clears it and the drawing view model's meta shapes first,
        /// then calls ShowMetaShapes.
        /// </summary>
        readonly List<Shape> _metaShapes = new List<Shape>();

        /// <summary>
        /// Accepted rule geometry in relative coordinates. UpdateViewModelForOV6 fills it from the
        /// rule, UpdateCachedRuleShapes refills it from the drawing view model after edits,
        /// UpdateEntityForOV6 saves from it, and ShowRuleShapes redraws from it. The shape-added
        /// handler only copies into it in RULE_SHAPE mode, so finished filter rectangles go to the
        /// rule's filters instead.
        /// </summary>
        UniversalShapeCollection _ruleShapesCache = new UniversalShapeCollection();

        /// <summary>
        /// Meaning of the next finished shape. RULE_SHAPE stores it as rule geometry; each FILTER
        /// value writes a rectangle into the minimum or maximum filter, FOREGROUND going to
        /// NearRectangle and BACKGROUND to FarRectangle.
        /// </summary>
        private enum VcaRuleDrawingMode
        {
            NONE,
            RULE_SHAPE,
            FILTER_MIN_FOREGROUND,
            FILTER_MAX_FOREGROUND,
            FILTER_MIN_BACKGROUND,
            FILTER_MAX_BACKGROUND
        }

        /// <summary>
        /// The rule and its RuleDescription are dereferenced at once, so neither may be null.
        /// IgnoreModified is held true across the setup and cleared at the end, the same bracket
        /// Init and UpdateViewModel use around their bulk assignments.
        /// </summary>
        public VcaRuleConfigPageViewModel(VideoAnalysisRule rule)
        {
            IgnoreModified = true;
            Rule = rule;
            // The caption and RuleType are taken from the rule here so the page has a title and
            // type before Init runs.
            RuleType = rule.RuleDescription.RuleBaseType;
            //Initialization of bindings and commands


            AoiPlaneTypesBinding = new ObservableCollection<Tuple<VcaPlaneType, string>>();
            // The collections are created empty here so bindings and Find lookups have an instance
            // before Init fills them; UpdateViewModelForOV6 looks selections up in these lists, so
            // it is meant to run after Init.
            AoiViewTypesBinding = new ObservableCollection<Tuple<VcaViewType, string>>();
            CountingOccupancyModesBinding = new ObservableCollection<Tuple<VcaCountingOccupancyType, string>>();
            CountingOccupancyTimesBinding = new ObservableCollection<Tuple<VcaCountingOccupancyTime, string>>();
            TripwireDirectionsBinding = new ObservableCollection<Tuple<VcaTripwireDirection, string>>();
            TripwireCrossingDirectionsBinding = new ObservableCollection<Tuple<VcaTripwireOrder, string>>();
            SceneChangeTypesBinding = new ObservableCollection<Tuple<VcaSceneChangeTypes, string>>();
            TriggerTypesBinding = new ObservableCollection<Tuple<string, VcaTriggerType>>();
            AccumulationTypes = new ObservableCollection<VcaTypeOfAccumulation>();

            //Init PageCaption
            PageCaption = Rule.RuleName;

            //Init RuleType
            RuleType = Rule.RuleDescription.RuleBaseType;


            // Index order of this list is the order in which the drawing view model receives line
            // colors.
            _tripwireLinesColorList = new List<Color>();
            _tripwireLinesColorList.Add(Colors.Blue);
            _tripwireLinesColorList.Add(Colors.Aqua);
            IgnoreModified = false;
        }

        #endregion

        #region public properties

        /// <summary>
        /// The rule object this page edits in place; UpdateEntity writes into it and replaces its
        /// RuleDescription.
        /// </summary>
        public VideoAnalysisRule Rule { get; protected set; }

        /// <summary>
        /// Live camera view model, created or replaced in PageShow, hidden in PageHide and disposed
        /// in Dispose.
        /// </summary>
        public SolneDor.Controls.GridObjectViewModel GridObjectVM
        {
            get { return (SolneDor.Controls.GridObjectViewModel)GetValue(GridObjectVMProperty); }
            set { SetValue(GridObjectVMProperty, value); }
        }

        /// <summary>
        /// The grid object view model is disposed before the base class so the camera view goes
        /// away together with the page.
        /// </summary>
        public override void Dispose()
        {
            if (GridObjectVM != null)
                GridObjectVM.Dispose();

            base.Dispose();
        }

        /// <summary>
        /// Call order matters here. ShapeDrawingVM must exist before the direction and view-type
        /// bindings are filled, because selecting a default direction redraws tripwire arrows and
        /// selecting the default view type can run UpdateGUI, both of which use the drawing view
        /// model. The option lists are filled before InitCapabilities so that capability code finds
        /// its entries.
        /// </summary>
        public override Task Init(IEntityAgent entityAgent, out Error error)
        {
            IgnoreModified = true;
            // The base class runs first; the layer entities used below are read after it has run.
            var task = base.Init(entityAgent, out error);
            // The analytics channel is looked up by the layer entity type and later serves the
            // counter reset command.
            GenericChannel = GenericAnalyticsChannelFactory.GetGenericAnalyticsChannel(LayerLightweightEntity.Type);
            // Created first because the binding initializers below trigger property callbacks that
            // draw on it.
            InitShapeDrawingViewModel();

            //Init all the commands necessary.
            InitCommands();

            //Init the tripwire direction and crossing order bindings
            InitTripwireDirectionsAndCrossingOrderBindings();

            //Init the aoi plane and view type bindings
            InitAoiPlaneAndViewTypeBindings();

            //Init the occupancy mode and occupancy time bindings
            InitOccupancyModeAndTimeBindings();

            //Init capabilities
            InitCapabilities();

            InitSceneChangeTypes();

            InitAccumulationTypes();

            IgnoreModified = false;

            //Subscribe to the eventagent
            InstallationManager.GetInstance().GetInstallation(LayerHeavyweightEntity.InstallationID).EventAgent.HeavyweightEventReceived += EventAgent_HeavyweightEventReceived;

            // The overlay gets this view model as DataContext so its bindings see the drawing view
            // model and commands; it is attached to the camera view in PageShow.
            _shapeDrawingOverlayControl = new ShapeDrawingOverlay { DataContext = this };
            // The error returned to the caller is set to OK here after all steps have run.
            error = Error.OK;
            return task;
        }

        public GenericAnalyticsChannel GenericChannel { get; protected set; }

        /// <summary>
        /// Receives heavyweight events from the installation's event agent, subscribed in Init and
        /// PageShow.
        /// </summary>
        private void EventAgent_HeavyweightEventReceived(HeavyweightEvent evt)
        {
            // EventOccurred is a dependency property and may only be set on the dispatcher thread,
            // so calls from other threads are re-entered there synchronously with the same event.
            if (Dispatcher.CheckAccess() == false)
            {
                Dispatcher.Invoke(new Action<HeavyweightEvent>(EventAgent_HeavyweightEventReceived), evt);
                return;
            }
            // Only rule events are considered; every other event type returns without touching
            // EventOccurred.
            if (evt.Type == (EventType)EventId.VCA_RuleEvent)
            {
                if (evt.SourceID == Rule.TriggerID)
                    EventOccurred = true;
                EventOccurred = false;
            }
        }

        /// <summary>
        /// Deregisters the rule from the event agent. This is used in the RuleOverviewViewModel.
        /// </summary>
        public void DeregisterFromEventAgent()
        {
            // Removes the handler added in Init or PageShow; PageHide calls this, and PageShow
            // removes and re-adds it so the handler is attached at most once.
            InstallationManager.GetInstance().GetInstallation(LayerHeavyweightEntity.InstallationID).EventAgent.HeavyweightEventReceived -= EventAgent_HeavyweightEventReceived;
        }

        /// <summary>
        /// DependencyProperty "EventOccurredProperty".
        /// </summary>
        public static readonly DependencyProperty EventOccurredProperty =
            DependencyProperty.Register("EventOccurred", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(false));

        public bool EventOccurred
        {
            get { return (bool)this.GetValue(VcaRuleConfigPageViewModel.EventOccurredProperty); }
            set { this.SetValue(VcaRuleConfigPageViewModel.EventOccurredProperty, value); }
        }

        /// <summary>
        /// Loads the rule into the page. The base class runs first, then name, caption and type
        /// name, then the OV6 details for OV channels, and finally UpdateGUI, which needs the
        /// freshly filled shape cache and trigger selection. IgnoreModified stays true throughout,
        /// so loading is not reported as user edits.
        /// </summary>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            IgnoreModified = true;
            base.UpdateViewModel(entityAgent, ignoreModified);
            Name = Rule.RuleName;
            PageCaption = Rule.RuleName;
            // Only four base types have a display name; any other type, such as the registered
            // default SetPerspectionRatio, leaves RuleTypeName unchanged.
            switch (Rule.RuleDescription.RuleBaseType)
            {
                case VcaRuleBaseType.Aoi:
                    RuleTypeName = Resource1.Vca_RuleType_Aoi;
                    break;
                case VcaRuleBaseType.Tripwire:
                    RuleTypeName = Resource1.Vca_RuleType_Tripwire;
                    break;
                case VcaRuleBaseType.Misc:
                    RuleTypeName = Resource1.Vca_RuleType_Misc;
                    break;
                case VcaRuleBaseType.SceneChange:
                    RuleTypeName = Resource1.Vca_RuleType_SceneChange;
                    break;
            }

            // The OV6 loader is chosen by the channel class, while the loader itself checks the
            // rule class.
            if (AnalysisChannel is VideoAnalysis_OV_Channel)
            {
                UpdateViewModelForOV6();
            }

            // Copied for every rule class, outside the OV6 branch.
            this.SelectedLiveModeAccumulationType = Rule.TypeOfCountingAccumulationForLiveMode;

            // Runs last so the capability flags and the redrawn shapes match everything loaded
            // above.
            UpdateGUI();
            IgnoreModified = false;
        }


        /// <summary>
        /// Rebuilds the capability flags for the current RuleType and redraws the rule shapes. It
        /// also runs from the trigger-type callback and after leaving the whole-frame view, so it
        /// must tolerate being called several times during one load. Each PrepareGuiFor method
        /// starts from ResetPropertiesForSupportedElements, so flags from a previous type do not
        /// linger.
        /// </summary>
        public override void UpdateGUI()
        {
            base.UpdateGUI();
            IsEnabled = Rule.Enabled;
            Name = Rule.RuleName;
            if (RuleType == VcaRuleBaseType.Tripwire)
            {
                PrepareGuiForTripwire();
            }

            if (RuleType == VcaRuleBaseType.Aoi)
            {
                PrepareGuiForAoi();
            }

            if (RuleType == VcaRuleBaseType.SceneChange)
            {
                PrepareGuiForSceneChange();
            }

            // Redraws the cached shapes and arrows after the flags are set, since ShowRuleShapes
            // depends on SupportsShapeEditing.
            ShowRuleShapes();
        }

        /// <summary>
        /// Copies an OV6 rule into the page: target-type check boxes, trigger-specific parameters,
        /// area or tripwire geometry into _ruleShapesCache, the scene-change type, and the size and
        /// additional filter settings. Setting several of these selections fires property callbacks
        /// that re-run UpdateGUI while loading is still in progress; UpdateViewModel calls
        /// UpdateGUI again at the end.
        /// </summary>
        private void UpdateViewModelForOV6()
        {
            VideoAnalysisRuleOV6 rule = Rule as VideoAnalysisRuleOV6;
            if (rule != null)
            {
                // RuleType is refreshed before anything else so the type-specific branches below
                // and the later UpdateGUI use the rule's own base type.
                RuleType = rule.RuleDescription.RuleBaseType;

                //Target type and MetaData Handling
                if ((this.Rule.RuleDescription.TargetType & VcaTargetType.All) == VcaTargetType.All)
                {
                    this.AnyChecked = true;
                }
                else
                {
                    this.AnyChecked = false;
                }
                // Human, Vehicle and Unknown must be assigned after AnyChecked: setting AnyChecked
                // runs OnTargetTypeChanged, which overwrites all three, and these assignments
                // restore the bits actually stored in the rule.
                if ((this.Rule.RuleDescription.TargetType & VcaTargetType.Human) == VcaTargetType.Human)
                {
                    this.HumanChecked = true;
                }
                else
                {
                    this.HumanChecked = false;
                }
                if ((this.Rule.RuleDescription.TargetType & VcaTargetType.Vehicle) == VcaTargetType.Vehicle)
                {
                    this.VehicleChecked = true;
                }
                else
                {
                    this.VehicleChecked = false;
                }
                if ((this.Rule.RuleDescription.TargetType & VcaTargetType.Unknown) == VcaTargetType.Unknown)
                {
                    this.UnknownChecked = true;
                }
                else
                {
                    this.UnknownChecked = false;
                }

                //Determine all common aoi properties (counting, filter, etc.
                if (rule.RuleDescription.RuleBaseType == VcaRuleBaseType.Aoi)
                {
                    // A null result from Find is treated as no match and falls back to the first
                    // trigger in the list, so TriggerTypesBinding needs at least one entry here.
                    // Assigning SelectedTriggerType runs OnTriggerTypeChanged, which calls
                    // UpdateGUI.
                    SelectedTriggerType = TriggerTypesBinding.Find(i => i.Item2 == rule.RuleDescription.TriggerType);
                    if (SelectedTriggerType == null)
                        SelectedTriggerType = TriggerTypesBinding[0];

                    // Only Occupies and Dwells carry counting data; the two later branches load
                    // the single start time used by left-behind and loitering triggers.
                    if (rule.RuleDescription.TriggerType == VcaTriggerType.Occupies)
                    {
                        VcaRuleBaseOccupies ruleBase = rule.RuleDescription as VcaRuleBaseOccupies;
                        if (ruleBase != null)
                        {
                            this.CountingOnlyIsEnabled = ruleBase.DataOnly;
                            this.CountingOnlyAmount = (int)ruleBase.NumberOfPeople;
                            this.SelectedCountingOccupancyTime = this.CountingOccupancyTimesBinding.Find(i => i.Item1 == ruleBase.OccupancyTimeType);
                            // The selected occupancy time is dereferenced, so the stored
                            // OccupancyTimeType must be one of the listed values. In live mode the
                            // time is shown as 0, matching UpdateEntityForOV6, which saves 0 for
                            // live mode.
                            if (this.SelectedCountingOccupancyTime.Item1 == VcaCountingOccupancyTime.LiveMode)
                            {
                                this.CountingOnlyLoiteringTime = 0;
                            }
                            else
                            {
                                this.CountingOnlyLoiteringTime = (int)ruleBase.OccupancyTime;
                            }
                            this.SelectedCountingOccupancyMode = this.CountingOccupancyModesBinding.Find(i => i.Item1 == ruleBase.OccupancyType);
                        }
                    }
                    if (rule.RuleDescription.TriggerType == VcaTriggerType.Dwells)
                    {
                        VcaRuleBaseDwells ruleBase = rule.RuleDescription as VcaRuleBaseDwells;
                        if (ruleBase != null)
                        {
                            this.CountingOnlyIsEnabled = ruleBase.DataOnly;
                            this.CountingOnlyAmount = ruleBase.NumberOfPeople;
                            // Unlike Occupies, the dwell duration is copied unchanged regardless
                            // of the selected time type.
                            this.CountingOnlyLoiteringTime = ruleBase.DwellDuration;
                            this.SelectedCountingOccupancyTime = this.CountingOccupancyTimesBinding.Find(i => i.Item1 == ruleBase.DwellsTimeType);
                            this.SelectedCountingOccupancyMode = this.CountingOccupancyModesBinding.Find(i => i.Item1 == ruleBase.DwellsType);
                        }
                    }
                    if (rule.RuleDescription.TriggerType == VcaTriggerType.IsLeftBehind)
                    {
                        VcaRuleBaseLeftBehind ruleBase = rule.RuleDescription as VcaRuleBaseLeftBehind;
                        if (ruleBase != null)
                        {
                            // StartTime is cast to int seconds, the unit documented on the
                            // left-behind and loitering properties.
                            this.AdditionalParameterLeftBehindSince = (int) ruleBase.StartTime;
                        }
                    }
                    if (rule.RuleDescription.TriggerType == VcaTriggerType.Loiters)
                    {
                        VcaRuleBaseLoitering ruleBase = rule.RuleDescription as VcaRuleBaseLoitering;
                        if (ruleBase != null)
                        {
                            this.AdditionalParameterLoiteringAfter = (int) ruleBase.StartTime;
                        }
                    }
                    // Setting the view type runs OnViewTypeChanged: a whole-frame view forces the
                    // ground plane, turns off shape editing and clears the drawn elements, while a
                    // section view rebuilds the trigger list and calls UpdateGUI.
                    SelectedAoiPlaneType = this.AoiPlaneTypesBinding.Find(i=> i.Item1 == rule.RuleDescription.PlaneType);
                    this.SelectedAoiViewType = this.AoiViewTypesBinding.Find(i=> i.Item1 == rule.RuleDescription.ViewType);
                    // Only the first stored polyline is loaded, as a polygon, and it switches
                    // further area drawing off. With no polyline the cache stays empty and
                    // IsAoiAddingEnabled keeps its current value.
                    this._ruleShapesCache.Clear();
                    if (rule.RuleDescription.PolyLines.Count > 0)
                    {
                        List<Point> pointsList = rule.RuleDescription.PolyLines[0];
                        UniversalShape shape = new UniversalShape(ShapeType.POLYGON, pointsList.ToArray());
                        this._ruleShapesCache.Add(shape);
                        IsAoiAddingEnabled = false;
                    }
                }
                else if (rule.RuleDescription.RuleBaseType == VcaRuleBaseType.Tripwire)
                {
                    if (rule.RuleDescription is VcaRuleBaseTripWire)
                    {
                        VcaRuleBaseTripWire ruleBase = rule.RuleDescription as VcaRuleBaseTripWire;
                        _ruleShapesCache.Clear();
                        // Each stored polyline becomes a shape by point count: three or more
                        // points become a MULTILINE, exactly two a LINE, and shorter lists are
                        // skipped. For example, three points give one MULTILINE with two segments,
                        // each of which later gets its own arrow.
                        foreach (List<Point> pointList in ruleBase.PolyLines)
                        {
                            // Multiline check comes first because a list of two points must become
                            // a plain LINE.
                            if (pointList.Count > 2)
                            {
                                UniversalShape shape = new UniversalShape(ShapeType.MULTILINE, pointList.ToArray());
                                this._ruleShapesCache.Add(shape);
                            }
                            else if (pointList.Count == 2)
                            {
                                UniversalShape shape = new UniversalShape(ShapeType.LINE, pointList.ToArray());
                                this._ruleShapesCache.Add(shape);
                            }
                        }
                        // _supportedNumberOfTripwires starts at -1 and is set only in
                        // PrepareGuiForTripwireOV6, which runs later in UpdateGUI. At this point
                        // any count is >= -1, so adding starts disabled here, and
                        // PrepareGuiForTripwireOV6 sets it again from the real limit.
                        if (ruleBase.PolyLines.Count >= _supportedNumberOfTripwires)
                        {
                            IsTripwireAddingEnabled = false;
                        }
                        else
                        {
                            IsTripwireAddingEnabled = true;
                        }

                        // More than one stored tripwire shows the second-direction, crossing-order
                        // and duration controls.
                        if (ruleBase.PolyLines.Count > 1)
                        {
                            ShowDoubleTripwireProperties = true;
                        }
                        else
                        {
                            ShowDoubleTripwireProperties = false;
                        }

                        // Selections are matched by enum value in the option lists; changing
                        // either direction redraws the arrows through OnTripwireDirectionChanged.
                        this.SelectedFirstTripwireDirection = this.TripwireDirectionsBinding.Find(i => i.Item1 == ruleBase.FirstDirection);
                        this.SelectedSecondTripwireDirection = this.TripwireDirectionsBinding.Find(i => i.Item1 == ruleBase.SecondDirection);
                        this.SelectedTripwireCrossingDirection = this.TripwireCrossingDirectionsBinding.Find(i => i.Item1 == ruleBase.CrossingOrder);
                        this.ParameterDuration = (int)ruleBase.Duration;
                    }
                }
                else if (rule.RuleDescription.RuleBaseType == VcaRuleBaseType.SceneChange)
                {
                    if (rule.RuleDescription is VcaRuleBaseSceneChange)
                    {
                        VcaRuleBaseSceneChange ruleBase = rule.RuleDescription as VcaRuleBaseSceneChange;
                        this.SelectedSceneChangeType = this.SceneChangeTypesBinding.Find(i=> i.Item1 == ruleBase.SceneChangeType);
                    }
                }

                // The filter settings are loaded for every base type, including scene-change
                // rules.
                FilterForMinimumSizeIsEnabled = rule.MinimumFilter.UseFilter;
                FilterForMaximumSizeIsEnabled = rule.MaximumFilter.UseFilter;
                AdditionalFilterSalienceIsEnabled = rule.UseShapeDirectionFilter;
                AdditionalFilterMaximumSizeChangeIsEnabled = rule.MaxSizeChangeFilter.UseFilter;
                // Rounding to two decimals before the int cast keeps a product that lands just
                // below a whole number, such as 28.9999999 for a ratio near 0.29, from being
                // truncated to 28.
                AdditionalFilterMaximumSizeChange = (int)Math.Round(rule.MaxSizeChangeFilter.MaxSizeRatio * 100, 2);
            }
        }

        /// <summary>
        /// Appends orientation arrows for at most the first two drawn shapes, in view coordinates.
        /// A direction of Any produces no arrow; a LINE gets one arrow at its midpoint and a
        /// MULTILINE one arrow per segment, so three points give two arrows. Polygons match neither
        /// type and add nothing. The direction selection of a shape's index is dereferenced, so it
        /// must be non-null whenever that shape exists.
        /// </summary>
        private void UpdateTripwireArrowDirections()
        {
            var currentShapes = this.ShapeDrawingVM.GetRelativeShapes();
            for (int i = 0; i < currentShapes.Count; i++)
            {
                if (i == 0 || i == 1)
                {
                    Boolean isRightToLeft = false;
                    if (i == 0)
                    {
                        if (this.SelectedFirstTripwireDirection.Item1 == VcaTripwireDirection.Any)
                            continue;
                        // isRightToLeft is true exactly for DirectionAToDirectionB and decides
                        // which side of the line GetArrow's head points to.
                        isRightToLeft = this.SelectedFirstTripwireDirection.Item1 == VcaTripwireDirection.DirectionAToDirectionB;
                    }
                    else
                    {
                        if (this.SelectedSecondTripwireDirection.Item1 == VcaTripwireDirection.Any)
                            continue;
                        isRightToLeft = (this.SelectedSecondTripwireDirection.Item1 == VcaTripwireDirection.DirectionAToDirectionB);
                    }

                    UniversalShape currentShape = currentShapes[i];
                    // Shapes from GetRelativeShapes are in relative coordinates, so the midpoint
                    // is computed first and then scaled to the current view size.
                    if (currentShape.Type == ShapeType.LINE)
                    {
                        ///Determine the centerpoint and the direction
                        CenterpointAndDirection centerpoint = GetCenterPointAndDirection(currentShape.Points[0], currentShape.Points[1]);



                        // While the view has no size yet, no arrow is created; the size-changed
                        // handler rebuilds the arrows once width and height are known.
                        if (this.ShapeDrawingVM.CurrentWidth > 0 && this.ShapeDrawingVM.CurrentHeight > 0)
                        {
                            centerpoint.MakeAbsolute(this.ShapeDrawingVM.CurrentWidth, this.ShapeDrawingVM.CurrentHeight);
                            Arrow currentArrow = GetArrow(centerpoint, isRightToLeft);

                            if (currentArrow != null)
                            {
                                _metaShapes.Add(currentArrow);
                            }
                        }
                    }

                    if (currentShape.Type == ShapeType.MULTILINE)
                    {
                        // One arrow per segment: a multiline of n points yields n-1 midpoints,
                        // each computed from two consecutive points.
                        for (int pointListIndex = 0; pointListIndex < (currentShape.Points.Length - 1); pointListIndex++)
                        {
                            ///Determine the centerpoint and the direction
                            CenterpointAndDirection centerpoint = GetCenterPointAndDirection(currentShape.Points[pointListIndex], currentShape.Points[pointListIndex + 1]);

                            if (this.ShapeDrawingVM.CurrentWidth > 0 && this.ShapeDrawingVM.CurrentHeight > 0)
                            {
                                centerpoint.MakeAbsolute(this.ShapeDrawingVM.CurrentWidth, this.ShapeDrawingVM.CurrentHeight);
                                Arrow currentArrow = GetArrow(centerpoint, isRightToLeft);
                                if (currentArrow != null)
                                {
                                    _metaShapes.Add(currentArrow);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This function gets the middle point and the normalized vector of the direction of a line. The two points given are therefore
        /// two adjacent points of a line.
        /// </summary>
        /// <param name="first">The first point of a line</param>
        /// <param name="second">The second point of a line</param>
        /// <returns></returns>
        private CenterpointAndDirection GetCenterPointAndDirection(Point first, Point second)
        {
            // The center is computed as first plus half the length along the unit direction, which
            // is the midpoint. Example: (0.2, 0.4) to (0.6, 0.4) gives difference (0.4, 0), length
            // 0.4, direction (1, 0) and center (0.4, 0.4).
            CenterpointAndDirection output = new CenterpointAndDirection();

            double dX = second.X - first.X;
            double dY = second.Y - first.Y;

            Vector distanceVector = new Vector(dX, dY);
            // The length is taken before Normalize, because normalizing changes the vector in
            // place to length 1.
            double length = distanceVector.Length;

            distanceVector.Normalize();

            output.Direction = distanceVector;

            var intermediatePoint = first;
            // Adding a scaled Vector to a Point yields a Point, so Center stays in the same
            // relative coordinate space as the inputs.
            output.Center = intermediatePoint + (length / 2.0 * distanceVector);

            return output;
        }

        /// <summary>
        /// This function transforms a point and a direction vector into an arrow element, which can be visualized as an overlay for a 
        /// tripwire shape.
        /// </summary>
        /// <param name="centerAndDirection"></param>
        /// <param name="rightToLeft"></param>
        /// <returns></returns>
        private Arrow GetArrow(CenterpointAndDirection centerAndDirection, Boolean rightToLeft)
        {
            // Returns null when the center and direction are marked null, and callers skip null
            // results. Otherwise it builds a fixed-size orange arrow perpendicular to the line
            // through its center.
            Arrow arrowElem = null;
            if (!centerAndDirection.IsNull)
            {
                // The direction is copied and normalized again so the arrow length does not depend
                // on the length of the stored direction.
                Vector squeezedVector = new Vector(centerAndDirection.Direction.X, centerAndDirection.Direction.Y);
                squeezedVector.Normalize();
                int arrowLength = 40;

                // Rotating (x, y) to (-y, x) gives a perpendicular. For a line drawn left to
                // right, direction (1, 0) gives (0, 1); with rightToLeft true the tail is at
                // center minus (0, 20) and the head at center plus (0, 20), so on screen, where y
                // grows downward, the head lies below the line. arrowLength / 2 is integer
                // division and gives 20, so the arrow is 40 units long.
                Vector pointingVector = new Vector(-squeezedVector.Y, squeezedVector.X);

                Point arrowTailPoint;
                Point arrowHeadPoint;

                // The flag only swaps head and tail; the arrow always crosses the line through its
                // midpoint.
                if (rightToLeft)
                {
                    arrowTailPoint = centerAndDirection.Center - (arrowLength / 2) * pointingVector;
                    arrowHeadPoint = centerAndDirection.Center + (arrowLength / 2) * pointingVector;
                }
                else
                {
                    arrowTailPoint = centerAndDirection.Center + (arrowLength / 2) * pointingVector;
                    arrowHeadPoint = centerAndDirection.Center - (arrowLength / 2) * pointingVector;
                }

                arrowElem = new Arrow();
                arrowElem.Stroke = new SolidColorBrush(SolneDorColors.Orange);
                arrowElem.StrokeThickness = 3;
                arrowElem.Tag = true;     //Mark metaShapes with true
                arrowElem.X1 = arrowTailPoint.X;
                arrowElem.Y1 = arrowTailPoint.Y;
                arrowElem.X2 = arrowHeadPoint.X;
                arrowElem.Y2 = arrowHeadPoint.Y;
                arrowElem.HeadWidth = 5;
                arrowElem.HeadHeight = 10;
                arrowElem.Fill = new SolidColorBrush(SolneDorColors.Orange);
            }
            return arrowElem;
        }

        /// <summary>
        /// Writes the page back into Rule. The caption follows the edited name so the page title
        /// matches immediately.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            Rule.Enabled = IsEnabled;
            Rule.RuleName = Name;
            PageCaption = Name;

            // As on the load side, the OV6 writer is chosen by the channel class.
            if (AnalysisChannel is VideoAnalysis_OV_Channel)
            {
                UpdateEntityForOV6();
            }
            Rule.TypeOfCountingAccumulationForLiveMode = this.SelectedLiveModeAccumulationType;
        }

        /// <summary>
        /// Builds a brand-new description object for the current RuleType and assigns it to
        /// rule.RuleDescription, so only the fields set here survive a save. The filter flags, the
        /// target type and the base type are then applied to the rule and the new description.
        /// </summary>
        public void UpdateEntityForOV6()
        {
            VideoAnalysisRuleOV6 rule = Rule as VideoAnalysisRuleOV6;
            if (rule != null)
            {
                //Common Rule Capabilities (Counting ,Filter, etc.)
                if (RuleType == VcaRuleBaseType.Aoi)
                {
                    VcaRuleBase ruleBase = null;
                    // SelectedTriggerType is dereferenced, so an area rule needs a selected
                    // trigger before saving. A trigger type not listed in this switch leaves
                    // ruleBase null, so RuleDescription is set to null and the null checks below
                    // skip the base type and target type.
                    switch (SelectedTriggerType.Item2)
                    {
                        case VcaTriggerType.Enters:
                            ruleBase = new VcaRuleBaseEnters();
                            ruleBase.TriggerType = VcaTriggerType.Enters;
                            break;
                        case VcaTriggerType.Exits:
                            ruleBase = new VcaRuleBaseExits();
                            ruleBase.TriggerType = VcaTriggerType.Exits;
                            break;
                        case VcaTriggerType.Appears:
                            ruleBase = new VcaRuleBaseAppears();
                            ruleBase.TriggerType = VcaTriggerType.Appears;
                            break;
                        case VcaTriggerType.Disappears:
                            ruleBase = new VcaRuleBaseDisappears();
                            ruleBase.TriggerType = VcaTriggerType.Disappears;
                            break;
                        case VcaTriggerType.Inside:
                            ruleBase = new VcaRuleBaseInside();
                            ruleBase.TriggerType = VcaTriggerType.Inside;
                            break;
                        case VcaTriggerType.Takenaway:
                            ruleBase = new VcaRuleBaseTakenAway();
                            ruleBase.TriggerType = VcaTriggerType.Takenaway;
                            break;
                        case VcaTriggerType.IsLeftBehind:
                            // Left-behind and loitering rules carry only the start time in seconds
                            // from their page property.
                            ruleBase = new VcaRuleBaseLeftBehind();
                            ((VcaRuleBaseLeftBehind)ruleBase).StartTime = this.AdditionalParameterLeftBehindSince;
                            ruleBase.TriggerType = VcaTriggerType.IsLeftBehind;
                            break;
                        case VcaTriggerType.Loiters:
                            ruleBase = new VcaRuleBaseLoitering();
                            ((VcaRuleBaseLoitering)ruleBase).StartTime = this.AdditionalParameterLoiteringAfter;
                            ruleBase.TriggerType = VcaTriggerType.Loiters;
                            break;
                        case VcaTriggerType.Occupies:
                            // The occupancy time and mode selections are dereferenced, so both
                            // must be set; in live mode the time is written as 0, mirroring the
                            // load side, which shows 0.
                            ruleBase = new VcaRuleBaseOccupies();
                            ((VcaRuleBaseOccupies)ruleBase).NumberOfPeople = this.CountingOnlyAmount;
                            ((VcaRuleBaseOccupies)ruleBase).OccupancyTimeType = this.SelectedCountingOccupancyTime.Item1;
                            // Only a time type other than LiveMode keeps the entered seconds.
                            if (this.SelectedCountingOccupancyTime.Item1 != VcaCountingOccupancyTime.LiveMode)
                            {
                                ((VcaRuleBaseOccupies)ruleBase).OccupancyTime = this.CountingOnlyLoiteringTime;
                            }
                            else
                            {
                                ((VcaRuleBaseOccupies)ruleBase).OccupancyTime = 0;
                            }
                            ((VcaRuleBaseOccupies)ruleBase).OccupancyType = this.SelectedCountingOccupancyMode.Item1;
                            ((VcaRuleBaseOccupies)ruleBase).DataOnly = this.CountingOnlyIsEnabled;


                            ruleBase.TriggerType = VcaTriggerType.Occupies;
                            break;
                        case VcaTriggerType.Dwells:
                            ruleBase = new VcaRuleBaseDwells();
                            ((VcaRuleBaseDwells)ruleBase).NumberOfPeople = this.CountingOnlyAmount;
                            ((VcaRuleBaseDwells)ruleBase).DwellDuration = this.CountingOnlyLoiteringTime;
                            ((VcaRuleBaseDwells)ruleBase).DataOnly = this.CountingOnlyIsEnabled;
                            ((VcaRuleBaseDwells)ruleBase).DwellsTimeType = this.SelectedCountingOccupancyTime.Item1;
                            ((VcaRuleBaseDwells)ruleBase).DwellsType = this.SelectedCountingOccupancyMode.Item1;
                            ruleBase.TriggerType = VcaTriggerType.Dwells;
                            break;
                    }

                    // Plane and view come from the selections for every area trigger. Only the
                    // first cached shape is saved, as a single polyline; with an empty cache the
                    // description gets no polyline.
                    if (ruleBase != null)
                    {
                        ruleBase.PlaneType = this.SelectedAoiPlaneType.Item1;
                        ruleBase.ViewType = this.SelectedAoiViewType.Item1;
                        // The cache, not the drawing view model, is saved, so shapes that are only
                        // on screen while a filter view is shown do not end up in the rule.
                        var currentShapes = this._ruleShapesCache;
                        if (currentShapes.Count > 0)
                        {
                            UniversalShape shape = currentShapes[0];
                            ruleBase.PolyLines.Add(shape.Points.ToList());
                        }
                    }

                    rule.RuleDescription = ruleBase;
                }
                else if (RuleType == VcaRuleBaseType.Tripwire)
                {
                    // A new tripwire description starts with its own default values; only the
                    // parameters that apply to the number of cached lines are overwritten.
                    VcaRuleBaseTripWire ruleBase = new VcaRuleBaseTripWire();
                    var currentShapes = this._ruleShapesCache;
                    // One line stores the first direction and crossing order; two lines add the
                    // second direction and the duration. Zero or three or more lines leave the new
                    // description's defaults.
                    if (currentShapes.Count == 1)
                    {
                        ruleBase.FirstDirection = this.SelectedFirstTripwireDirection.Item1;
                        ruleBase.CrossingOrder = this.SelectedTripwireCrossingDirection.Item1;
                    }
                    else if (currentShapes.Count == 2)
                    {
                        ruleBase.FirstDirection = this.SelectedFirstTripwireDirection.Item1;
                        ruleBase.SecondDirection = this.SelectedSecondTripwireDirection.Item1;
                        ruleBase.CrossingOrder = this.SelectedTripwireCrossingDirection.Item1;
                        ruleBase.Duration = this.ParameterDuration;
                    }

                    // Polylines are saved only for one or two shapes; for example two cached lines
                    // of two points each become two polylines of two points.
                    if (currentShapes.Count > 0 && currentShapes.Count < 3)
                    {
                        foreach (UniversalShape shape in currentShapes)
                        {
                            ruleBase.PolyLines.Add(shape.Points.ToList());
                        }
                    }
                    rule.RuleDescription = ruleBase;
                }
                else if (RuleType == VcaRuleBaseType.SceneChange)
                {
                    // Scene-change rules store only the selected change type; the selection must
                    // not be null.
                    VcaRuleBaseSceneChange ruleBase = new VcaRuleBaseSceneChange();
                    ruleBase.SceneChangeType = this.SelectedSceneChangeType.Item1;
                    rule.RuleDescription = ruleBase;
                }

                // The filter settings are written for every base type.
                rule.MinimumFilter.UseFilter = FilterForMinimumSizeIsEnabled;
                rule.MaximumFilter.UseFilter = FilterForMaximumSizeIsEnabled;
                rule.UseShapeDirectionFilter = AdditionalFilterSalienceIsEnabled;
                rule.MaxSizeChangeFilter.UseFilter = AdditionalFilterMaximumSizeChangeIsEnabled;
                // Converts the whole percentage back to a ratio, for example 40 becomes 0.4f.
                rule.MaxSizeChangeFilter.MaxSizeRatio = AdditionalFilterMaximumSizeChange / 100.0f;

                // The new description receives the page's RuleType; the check covers the null
                // description left by an unlisted trigger type.
                if (rule.RuleDescription != null)
                {
                    rule.RuleDescription.RuleBaseType = RuleType;
                }

                //Target type and MetaData Handling
                VcaTargetType selectedTargetType = VcaTargetType.Null;
                // The target type is built by OR-ing one bit set per checked box, starting from
                // Null; for example Human and Vehicle checked gives Human | Vehicle, and nothing
                // checked leaves Null.
                if (this.HumanChecked)
                    selectedTargetType |= VcaTargetType.Human;
                if (this.VehicleChecked)
                    selectedTargetType |= VcaTargetType.Vehicle;
                if (UnknownChecked)
                    selectedTargetType |= VcaTargetType.Unknown;
                if (this.AnyChecked)
                    selectedTargetType |= VcaTargetType.All;

                if (rule.RuleDescription != null)
                {
                    rule.RuleDescription.TargetType = selectedTargetType;
                }

                //This is a hack so that the engine can determine which counting event is which. It is not used by the engine but rather by the GUI.
                if ((long)AnalysisChannel.Type == (long)EntityType.SOLNEDOR_ANALYTICS_OV_PERSON_COUNTER ||
                    (long)AnalysisChannel.Type == (long)EntityType.SOLNEDOR_ANALYTICS_OV_PEDESTRIAN_TRACKER_INDOOR)
                {
                    // Only these two channel types set the flag, and only to true; for other types
                    // the rule keeps its previous value.
                    rule.IsCountEvent = true;
                }
            }
        }

        /// <summary>
        /// Checks the page before saving: the name may not be empty or whitespace, and each enabled
        /// size filter needs both rectangles with non-zero width and height. The rectangles are
        /// read from the rule itself, because the filter drawing handlers store them there
        /// directly.
        /// </summary>
        public override DataValidResult DataValid()
        {
            // A name of only spaces trims to empty and is rejected like a null name.
            if (Name == null || Name.Trim().Equals(String.Empty))
                return new DataValidResult(false, Resource1.NameNotEmpty);

            if (Rule != null)
            {
                VideoAnalysisRuleOV6 ovRule = Rule as VideoAnalysisRuleOV6;
                if (ovRule != null)
                {
                    Boolean rectangleNotValid = false;
                    // Any zero side fails; for example a near rectangle of 0.1 by 0.2 with a far
                    // rectangle of 0 by 0.3 makes the filter invalid.
                    if (FilterForMinimumSizeIsEnabled)
                    {
                        if (ovRule.MinimumFilter.FarRectangle.Size.Width == 0 || ovRule.MinimumFilter.FarRectangle.Size.Height == 0
                            || ovRule.MinimumFilter.NearRectangle.Size.Width == 0 || ovRule.MinimumFilter.NearRectangle.Size.Height == 0)
                        {
                            rectangleNotValid = true;
                        }
                    }

                    if (FilterForMaximumSizeIsEnabled)
                    {
                        if (ovRule.MaximumFilter.FarRectangle.Size.Width == 0 || ovRule.MaximumFilter.FarRectangle.Size.Height == 0
                            || ovRule.MaximumFilter.NearRectangle.Size.Width == 0 || ovRule.MaximumFilter.NearRectangle.Size.Height == 0)
                        {
                            rectangleNotValid = true;
                        }
                    }

                    // The error message is a format string that receives the rule name.
                    if (rectangleNotValid)
                    {
                        String message = Resource1.VaRuleFilterInvalid;
                        return new DataValidResult(false, String.Format(message, this.Name));
                    }
                }
            }

            return new DataValidResult(true);
        }

        #endregion

        #region Command handler

        /// <summary>
        /// After confirmation the rule is removed from the channel's rule list and its page is
        /// closed, and the page reports a modification. The cast requires Rule to be a
        /// VideoAnalysisRuleOV6.
        /// </summary>
        private void DeleteRuleCommandHandler()
        {
            String message = Resource1.Vca_Config_Rule_DeleteRuleMsg;
            if (VmsDialogs.ShowQuestion(message) == VmsDialogResult.Yes)
            {
                // The rule is removed from the channel before the page so the change is already in
                // the channel when Modified is raised.
                AnalysisChannel.Rules.Remove((VideoAnalysisRuleOV6)Rule);
                ConfigLayerViewModel.RemoveConfigPage(this);
                Modified(this, new EventArgs());
            }
        }
        /// <summary>
        /// Resets counting data after confirmation, through the analytics channel obtained in Init.
        /// </summary>
        private void ResetCounterCommandHandler()
        {
            String message = Resource1.Analytics_DeleteCountingDataMsg;
            String info = Resource1.Analytics_DeleteCountingDataDsc;
            if (VmsDialogs.ShowQuestion(message, info) == VmsDialogResult.Yes)
            {
                // With a rule and a channel, only this rule's counter in its installation is
                // reset; otherwise the parameterless overload is called.
                if (Rule != null && AnalysisChannel != null)
                {
                    GenericChannel.ResetCounter(Rule.UniqueID, AnalysisChannel.InstallationID);
                }
                else
                {
                    GenericChannel.ResetCounter();
                }
            }
        }
        /// <summary>
        /// Only acts when exactly two tripwires exist. The drawing view model, the cache and the
        /// two direction selections are all swapped so each direction stays attached to its line.
        /// </summary>
        private void SwitchTripwireLineorderCommandhandler()
        {
            if (_ruleShapesCache.Count == 2)
            {
                // SwarpElements(0, 1) swaps the two drawn elements so the screen order matches the
                // swapped cache order set below.
                ShapeDrawingVM.SwarpElements(0, 1);

                UniversalShape holdShape = _ruleShapesCache[0];
                UniversalShape secondshape = _ruleShapesCache[1];
                _ruleShapesCache[0] = secondshape;
                _ruleShapesCache[1] = holdShape;

                // Swapping the selections fires OnTripwireDirectionChanged twice, which redraws
                // the arrows for the new order.
                var firstDirection = this.SelectedFirstTripwireDirection;
                this.SelectedFirstTripwireDirection = this.SelectedSecondTripwireDirection;
                this.SelectedSecondTripwireDirection = firstDirection;

                // The change is reported with null event arguments.
                Modified(this, null);
            }
        }

        /// <summary>
        /// RelayCommmand `SwitchTripwireLineorderCommand`.
        /// </summary>
        ICommand _deleteRuleCommand;
        ICommand _resetCounterCommand;
        ICommand _switchTripwireLineorderCommand;
        public ICommand DeleteRuleCommand
        {
            get
            {
                return _deleteRuleCommand;
            }
            private set
            {
                if (Equals(_deleteRuleCommand, value))
                    return;
                _deleteRuleCommand = value;
                RaisePropertyChanged("DeleteRuleCommand");
            }
        }

        public ICommand ResetCounterCommand
        {
            get
            {
                return _resetCounterCommand;
            }
            private set
            {
                if (Equals(_resetCounterCommand, value))
                    return;
                _resetCounterCommand = value;
                RaisePropertyChanged("ResetCounterCommand");
            }
        }

        public ICommand SwitchTripwireLineorderCommand
        {
            get
            {
                return _switchTripwireLineorderCommand;
            }
            private set
            {
                if (Equals(_switchTripwireLineorderCommand, value))
                    return;
                _switchTripwireLineorderCommand = value;
                RaisePropertyChanged("SwitchTripwireLineorderCommand");
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Casts the layer entity to VideoAnalysis; a layer entity of another class throws
        /// InvalidCastException, and a null entity returns null.
        /// </summary>
        public VideoAnalysis AnalysisChannel
        {
            get
            {
                return (VideoAnalysis)LayerHeavyweightEntity;
            }
        }

        /// <summary>
        /// DependencyProperty "Name" ist scalar.
        /// </summary>
        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register("Name", typeof(string), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(String.Empty, OnPagePropertyChanged));

        /// <summary>
        /// Defaults to an empty string, which DataValid rejects; edits are reported through
        /// OnPagePropertyChanged.
        /// </summary>
        public string Name
        {
            get { return (string)this.GetValue(VcaRuleConfigPageViewModel.NameProperty); }
            set { this.SetValue(VcaRuleConfigPageViewModel.NameProperty, value); }
        }
        /// <summary>
        /// `SupportsCounterReset' as `Scalar' Property (Databinding)
        /// </summary>
        public static readonly DependencyProperty SupportsCounterResetProperty =
            DependencyProperty.Register("SupportsCounterReset", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(false));

        public bool SupportsCounterReset
        {
            get { return (bool)this.GetValue(VcaRuleConfigPageViewModel.SupportsCounterResetProperty); }
            set { this.SetValue(VcaRuleConfigPageViewModel.SupportsCounterResetProperty, value); }
        }

        /// <summary>
        /// Registered default is SetPerspectionRatio; the constructor overwrites it with the rule's
        /// base type before the page is used.
        /// </summary>
        public static readonly DependencyProperty RuleTypeProperty =
            DependencyProperty.Register("RuleType", typeof(VcaRuleBaseType), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(VcaRuleBaseType.SetPerspectionRatio));

        public VcaRuleBaseType RuleType
        {
            get { return (VcaRuleBaseType)this.GetValue(VcaRuleConfigPageViewModel.RuleTypeProperty); }
            set { this.SetValue(VcaRuleConfigPageViewModel.RuleTypeProperty, value); }
        }

        // Human

        public static readonly DependencyProperty HumanCheckedProperty =
            DependencyProperty.Register("HumanChecked", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(false, OnTargetTypeChanged));

        /// <summary>
        /// The four target flags share OnTargetTypeChanged, which couples AnyChecked to the other
        /// three.
        /// </summary>
        public bool HumanChecked
        {
            get { return (bool)this.GetValue(VcaRuleConfigPageViewModel.HumanCheckedProperty); }
            set { this.SetValue(VcaRuleConfigPageViewModel.HumanCheckedProperty, value); }
        }

        // Vehicle

        public static readonly DependencyProperty VehicleCheckedProperty =
            DependencyProperty.Register("VehicleChecked", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(false, OnTargetTypeChanged));

        public bool VehicleChecked
        {
            get { return (bool)this.GetValue(VcaRuleConfigPageViewModel.VehicleCheckedProperty); }
            set { this.SetValue(VcaRuleConfigPageViewModel.VehicleCheckedProperty, value); }
        }

        // Unknown

        public static readonly DependencyProperty UnknownCheckedProperty =
            DependencyProperty.Register("UnknownChecked", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(false, OnTargetTypeChanged));

        public bool UnknownChecked
        {
            get { return (bool)this.GetValue(VcaRuleConfigPageViewModel.UnknownCheckedProperty); }
            set { this.SetValue(VcaRuleConfigPageViewModel.UnknownCheckedProperty, value); }
        }
        // Any

        public static readonly DependencyProperty AnyCheckedProperty =
            DependencyProperty.Register("AnyChecked", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(false, OnTargetTypeChanged));

        public bool AnyChecked
        {
            get { return (bool)this.GetValue(VcaRuleConfigPageViewModel.AnyCheckedProperty); }
            set { this.SetValue(VcaRuleConfigPageViewModel.AnyCheckedProperty, value); }
        }

        /// <summary>
        /// Runs when either direction selection changes: both the local arrow list and the drawing
        /// view model's meta shapes are cleared before the arrows are rebuilt, so old arrows do not
        /// remain. ShapeDrawingVM must already exist.
        /// </summary>
        private void OnTripwireDirectionChangedOV6()
        {
            this._metaShapes.Clear();
            this.ShapeDrawingVM.ClearMetaShapes();

            UpdateTripwireArrowDirections();

            ShowMetaShapes();
        }

        /// <summary>
        /// The capability flags depend on the trigger, so a trigger change rebuilds the whole page
        /// state.
        /// </summary>
        private void OnTriggerTypeChanged()
        {
            UpdateGUI();
        }

        /// <summary>
        /// Whole-frame view has no drawn area: the plane is forced to ground and locked, loitering
        /// is hidden, shape editing is turned off and the drawn elements are cleared. The cache is
        /// left as it is, so saving still writes any cached polygon.
        /// </summary>
        private void OnViewTypeChangedOV6(VcaViewType viewType)
        {
            // The ground tuple is looked up in the option list so the selection is the same
            // instance the combo box shows.
            if (viewType == VcaViewType.Wholeframe)
            {
                SelectedAoiPlaneType = AoiPlaneTypesBinding.Find(t => t.Item1 == VcaPlaneType.Ground);
                IsPlaneTypeSelectionEnabled = false;
                SupportsTargetLoiters = false;
                SupportsShapeEditing = false;
                ShapeDrawingVM.ClearElements();
            }
            else
            {
                // Shape editing is switched back on before UpdateGUI so ShowRuleShapes draws the
                // cached shapes again.
                SupportsShapeEditing = true;
                IsPlaneTypeSelectionEnabled = true;
                // The trigger list is rebuilt with new tuple instances before the page state is
                // refreshed.
                InitCapabilitiesOV6();
                UpdateGUI();
            }
        }

        private ObservableCollection<Tuple<VcaTripwireDirection, string>> _tripwireDirectionsBinding;
        private ObservableCollection<Tuple<VcaTripwireOrder, string>> _tripwireCrossingDirectionsBinding;

        public static readonly DependencyProperty SupportsTargetIsLeftBehindProperty =
            DependencyProperty.Register("SupportsTargetIsLeftBehind", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(true));

        public bool SupportsTargetIsLeftBehind
        {
            get { return (bool)GetValue(SupportsTargetIsLeftBehindProperty); }
            set { SetValue(SupportsTargetIsLeftBehindProperty, value); }
        }

        public static readonly DependencyProperty SupportsTargetLoitersProperty =
            DependencyProperty.Register("SupportsTargetLoiters", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(true));

        public bool SupportsTargetLoiters
        {
            get { return (bool)GetValue(SupportsTargetLoitersProperty); }
            set { SetValue(SupportsTargetLoitersProperty, value); }
        }

        public static readonly DependencyProperty SupportsParameterCrossingOrderProperty =
            DependencyProperty.Register("SupportsParameterCrossingOrder", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(true));

        public bool SupportsParameterCrossingOrder
        {
            get { return (bool)GetValue(SupportsParameterCrossingOrderProperty); }
            set { SetValue(SupportsParameterCrossingOrderProperty, value); }
        }

        public static readonly DependencyProperty SupportsParameterSecondDirectionProperty =
            DependencyProperty.Register("SupportsParameterSecondDirection", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(true));

        public bool SupportsParameterSecondDirection
        {
            get { return (bool)GetValue(SupportsParameterSecondDirectionProperty); }
            set { SetValue(SupportsParameterSecondDirectionProperty, value); }
        }

        public static readonly DependencyProperty SupportsParameterDurationProperty =
            DependencyProperty.Register("SupportsParameterDuration", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(true));

        public bool SupportsParameterDuration
        {
            get { return (bool)GetValue(SupportsParameterDurationProperty); }
            set { SetValue(SupportsParameterDurationProperty, value); }
        }

        /// <summary>
        /// Duration defaults to 30 and is only saved when two tripwires exist.
        /// </summary>
        public static readonly DependencyProperty ParameterDurationProperty =
            DependencyProperty.Register("ParameterDuration", typeof(int), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(30, OnPagePropertyChanged));

        public int ParameterDuration
        {
            get { return (int)GetValue(ParameterDurationProperty); }
            set { SetValue(ParameterDurationProperty, value); }
        }

        public ObservableCollection<Tuple<VcaTripwireDirection, string>> TripwireDirectionsBinding
        {
            get { return _tripwireDirectionsBinding; }
            protected set
            {
                if (Equals(_tripwireDirectionsBinding, value))
                    return;
                _tripwireDirectionsBinding = value;
                RaisePropertyChanged("TripwireDirectionsBinding");
            }
        }

        public ObservableCollection<Tuple<VcaTripwireOrder, string>> TripwireCrossingDirectionsBinding
        {
            get { return _tripwireCrossingDirectionsBinding; }
            protected set
            {
                if (Equals(_tripwireCrossingDirectionsBinding, value))
                    return;
                _tripwireCrossingDirectionsBinding = value;
                RaisePropertyChanged("TripwireCrossingDirectionsBinding");
            }
        }

        /// <summary>
        /// Both direction selections redraw the tripwire arrows when changed, while the crossing
        /// order only marks the page as changed.
        /// </summary>
        public static readonly DependencyProperty SelectedFirstTripwireDirectionProperty =
            DependencyProperty.Register("SelectedFirstTripwireDirection", typeof(Tuple<VcaTripwireDirection, string>), typeof(VcaRuleConfigPageViewModel),
            new UIPropertyMetadata(OnTripwireDirectionChanged));

        public static readonly DependencyProperty SelectedSecondTripwireDirectionProperty =
            DependencyProperty.Register("SelectedSecondTripwireDirection", typeof(Tuple<VcaTripwireDirection, string>), typeof(VcaRuleConfigPageViewModel),
            new UIPropertyMetadata(OnTripwireDirectionChanged));

        public static readonly DependencyProperty SelectedTripwireCrossingDirectionProperty =
            DependencyProperty.Register("SelectedTripwireCrossingDirection", typeof(Tuple<VcaTripwireOrder, string>), typeof(VcaRuleConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));

        public Tuple<VcaTripwireDirection, string> SelectedFirstTripwireDirection
        {
            get { return (Tuple<VcaTripwireDirection, string>)GetValue(SelectedFirstTripwireDirectionProperty); }
            set { SetValue(SelectedFirstTripwireDirectionProperty, value); }
        }

        public Tuple<VcaTripwireDirection, string> SelectedSecondTripwireDirection
        {
            get { return (Tuple<VcaTripwireDirection, string>)GetValue(SelectedSecondTripwireDirectionProperty); }
            set { SetValue(SelectedSecondTripwireDirectionProperty, value); }
        }

        public Tuple<VcaTripwireOrder, string> SelectedTripwireCrossingDirection
        {
            get { return (Tuple<VcaTripwireOrder, string>)GetValue(SelectedTripwireCrossingDirectionProperty); }
            set { SetValue(SelectedTripwireCrossingDirectionProperty, value); }
        }

        /// <summary>
        /// This property is in seconds!!
        /// </summary>
        public static readonly DependencyProperty AdditionalParameterLoiteringAfterProperty =
            DependencyProperty.Register("AdditionalParameterLoiteringAfter", typeof(int), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(30, OnPagePropertyChanged));
        /// <summary>
        /// This property is in seconds!!
        /// </summary>
        public static readonly DependencyProperty AdditionalParameterLeftBehindSinceProperty =
            DependencyProperty.Register("AdditionalParameterLeftBehindSince", typeof(int), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(30, OnPagePropertyChanged));

        /// <summary>
        /// Both start-time properties default to 30 seconds.
        /// </summary>
        public int AdditionalParameterLoiteringAfter
        {
            get { return (int)GetValue(AdditionalParameterLoiteringAfterProperty); }
            set { SetValue(AdditionalParameterLoiteringAfterProperty, value); }
        }

        public int AdditionalParameterLeftBehindSince
        {
            get { return (int)GetValue(AdditionalParameterLeftBehindSinceProperty); }
            set { SetValue(AdditionalParameterLeftBehindSinceProperty, value); }
        }

        /// <summary>
        /// Set to false while the whole-frame view forces the ground plane.
        /// </summary>
        public static readonly DependencyProperty IsPlaneTypeSelectionEnabledProperty =
            DependencyProperty.Register("IsPlaneTypeSelectionEnabled", typeof(bool), typeof(VcaRuleConfigPageViewModel),
                new UIPropertyMetadata(true));

        public bool IsPlaneTypeSelectionEnabled
        {
            get { return (bool)GetValue(IsPlaneTypeSelectionEnabledProperty); }
            set { SetValue(IsPlaneTypeSelectionEnabledProperty, value); }
        }

        private ObservableCollection<Tuple<VcaPlaneType, string>> _aoiPlaneTypesBinding;
        private ObservableCollection<Tuple<VcaViewType, string>> _aoiViewTypesBinding;

        public ObservableCollection<Tuple<VcaPlaneType, string>> AoiPlaneTypesBinding
        {
            get { return _aoiPlaneTypesBinding; }
            protected set
            {
                if (Equals(_aoiPlaneTypesBinding, value))
                    return;
                _aoiPlaneTypesBinding = value;
                RaisePropertyChanged("AoiPlaneTypesBinding");
            }
        }

        public ObservableCollection<Tuple<VcaViewType, string>> AoiViewTypesBinding
        {
            get { return _aoiViewTypesBinding; }
            protected set
            {
                if (Equals(_aoiViewTypesBinding, value))
                    return;
                _aoiViewTypesBinding = value;
                RaisePropertyChanged("AoiViewTypesBinding");
            }
        }

        public static readonly DependencyProperty SelectedAoiPlaneTypeProperty =
            DependencyProperty.Register("SelectedAoiPlaneType", typeof(Tuple<VcaPlaneType, string>), typeof(VcaRuleConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Unlike the plane type, the view type has its own callback, because switching to whole
        /// frame changes what can be drawn.
        /// </summary>
        public static readonly DependencyProperty SelectedAoiViewTypeProperty =
            DependencyProperty.Register("SelectedAoiViewType", typeof(Tuple<VcaViewType, string>), typeof(VcaRuleConfigPageViewModel),
            new UIPropertyMetadata(OnViewTypeChanged));

        public Tuple<VcaPlaneType, string> SelectedAoiPlaneType
        {
            get { return (Tuple<VcaPlaneType, string>)GetValue(SelectedAoiPlaneTypeProperty); }
            set { SetValue(SelectedAoiPlaneTypeProperty, value); }
        }

        public Tuple<VcaViewType, string> SelectedAoiViewType
        {
            get { return (Tuple<VcaViewType, string>)GetValue(SelectedAoiViewTypeProperty); }
            set { SetValue(SelectedAoiViewTypeProperty, value); }
        }

        /// <summary>
        /// RelayCommmand `FilterForMinimumSizeShowCommand'.
        /// </summary>
        public ICommand FilterForMinimumSizeShowCommand
        {
            get
            {
                return _filterForMinimumSizeShowCommand;
            }
            private set
            {
                if (Equals(_filterForMinimumSizeShowCommand, value))
                    return;
                _filterForMinimumSizeShowCommand = value;
                RaisePropertyChanged("FilterForMinimumSizeShowCommand");
            }
        }

        /// <summary>
        /// RelayCommmand `FilterForMinimumSizeEditForegroundCommand'.
        /// </summary>
        public ICommand FilterForMinimumSizeEditForegroundCommand
        {
            get
            {
                return _filterForMinimumSizeEditForegroundCommand;
            }
            private set
            {
                if (Equals(_filterForMinimumSizeEditForegroundCommand, value))
                    return;
                _filterForMinimumSizeEditForegroundCommand = value;
                RaisePropertyChanged("FilterForMinimumSizeEditForegroundCommand");
            }
        }

        /// <summary>
        /// RelayCommmand `FilterForMinimumSizeEditBackgroundCommand'.
        /// </summary>
        public ICommand FilterForMinimumSizeEditBackgroundCommand
        {
            get
            {
                return _filterForMinimumSizeEditBackgroundCommand;
            }
            private set
            {
                if (Equals(_filterForMinimumSizeEditBackgroundCommand, value))
                    return;
                _filterForMinimumSizeEditBackgroundCommand = value;
                RaisePropertyChanged("FilterForMinimumSizeEditBackgroundCommand");
            }
        }

        /// <summary>
        /// RelayCommmand `FilterForMaximumSizeShowCommand'.
        /// </summary>
        public ICommand FilterForMaximumSizeShowCommand
        {
            get
            {
                return _filterForMaximumSizeShowCommand;
            }
            private set
            {
                if (Equals(_filterForMaximumSizeShowCommand, value))
                    return;
                _filterForMaximumSizeShowCommand = value;
                RaisePropertyChanged("FilterForMaximumSizeShowCommand");
            }
        }

        /// <summary>
        /// RelayCommmand `FilterForMaximumSizeEditForegroundCommand'.
        /// </summary>
        public ICommand FilterForMaximumSizeEditForegroundCommand
        {
            get
            {
                return _filterForMaximumSizeEditForegroundCommand;
            }
            private set
            {
                if (Equals(_filterForMaximumSizeEditForegroundCommand, value))
                    return;
                _filterForMaximumSizeEditForegroundCommand = value;
                RaisePropertyChanged("FilterForMaximumSizeEditForegroundCommand");
            }
        }

        /// <summary>
        /// RelayCommmand `FilterForMaximumSizeEditBackgroundCommand'.
        /// </summary>
        public ICommand FilterForMaximumSizeEditBackgroundCommand
        {
            get
            {
                return _filterForMaximumSizeEditBackgroundCommand;
            }
            private set
            {
                if (Equals(_filterForMaximumSizeEditBackgroundCommand, value))
                    return;
                _filterForMaximumSizeEditBackgroundCommand = value;
                RaisePropertyChanged("FilterForMaximumSizeEditBackgroundCommand");
            }
        }

        public bool AdditionalFilterMaximumSizeChangeIsEnabled
        {
            set { SetValue(AdditionalFilterMaximumSizeChangeIsEnabledProperty, value); }
            get { return (bool)GetValue(AdditionalFilterMaximumSizeChangeIsEnabledProperty); }
        }

        public int AdditionalFilterMaximumSizeChange
        {
            set
            {
                SetValue(AdditionalFilterMaximumSizeChangeProperty, value);
            }
            get { return (int)GetValue(AdditionalFilterMaximumSizeChangeProperty); }
        }

        private ObservableCollection<Tuple<VcaSceneChangeTypes, string>> _sceneChangeTypesBinding;

        public ObservableCollection<Tuple<VcaSceneChangeTypes, string>> SceneChangeTypesBinding
        {
            get { return _sceneChangeTypesBinding; }
            protected set
            {
                if (Equals(_sceneChangeTypesBinding, value))
                    return;
                _sceneChangeTypesBinding = value;
                RaisePropertyChanged("SceneChangeTypesBinding");
            }
        }

        public static readonly DependencyProperty SelectedSceneChangeTypeProperty =
            DependencyProperty.Register("SelectedSceneChangeType", typeof(Tuple<VcaSceneChangeTypes, string>), typeof(VcaRuleConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));

        public Tuple<VcaSceneChangeTypes, string> SelectedSceneChangeType
        {
            get { return (Tuple<VcaSceneChangeTypes, string>)GetValue(SelectedSceneChangeTypeProperty); }
            set { SetValue(SelectedSceneChangeTypeProperty, value); }
        }

        public static readonly DependencyProperty SupportsSceneChangeProperty =
            DependencyProperty.Register("SupportsSceneChange", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(false));

        public bool SupportsSceneChange
        {
            get { return (bool)this.GetValue(VcaRuleConfigPageViewModel.SupportsSceneChangeProperty); }
            set { this.SetValue(VcaRuleConfigPageViewModel.SupportsSceneChangeProperty, value); }
        }

        public static readonly DependencyProperty SupportsTripwireParametersProperty =
            DependencyProperty.Register("SupportsTripwireParameters", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(false));

        public bool SupportsTripwireParameters
        {
            get { return (bool)this.GetValue(VcaRuleConfigPageViewModel.SupportsTripwireParametersProperty); }
            set { this.SetValue(VcaRuleConfigPageViewModel.SupportsTripwireParametersProperty, value); }
        }

        public static readonly DependencyProperty SupportsAoiParametersProperty =
            DependencyProperty.Register("SupportsAoiParameters", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(false));

        public bool SupportsAoiParameters
        {
            get { return (bool)this.GetValue(VcaRuleConfigPageViewModel.SupportsAoiParametersProperty); }
            set { this.SetValue(VcaRuleConfigPageViewModel.SupportsAoiParametersProperty, value); }
        }

        public static readonly DependencyProperty SupportsFilterForMinimumSizeProperty =
            DependencyProperty.Register("SupportsFilterForMinimumSize", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(false));

        public bool SupportsFilterForMinimumSize
        {
            get { return (bool)this.GetValue(VcaRuleConfigPageViewModel.SupportsFilterForMinimumSizeProperty); }
            set { this.SetValue(VcaRuleConfigPageViewModel.SupportsFilterForMinimumSizeProperty, value); }
        }

        public static readonly DependencyProperty SupportsFilterForMaximumSizeProperty =
            DependencyProperty.Register("SupportsFilterForMaximumSize", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(false));

        public bool SupportsFilterForMaximumSize
        {
            get { return (bool)this.GetValue(VcaRuleConfigPageViewModel.SupportsFilterForMaximumSizeProperty); }
            set { this.SetValue(VcaRuleConfigPageViewModel.SupportsFilterForMaximumSizeProperty, value); }
        }

        public static readonly DependencyProperty SupportsCountingParametersProperty =
            DependencyProperty.Register("SupportsCountingParameters", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(false));

        public bool SupportsCountingParameters
        {
            get { return (bool)this.GetValue(VcaRuleConfigPageViewModel.SupportsCountingParametersProperty); }
            set { this.SetValue(VcaRuleConfigPageViewModel.SupportsCountingParametersProperty, value); }
        }

        public static readonly DependencyProperty SupportsDisplayCountingDataInLiveModeProperty =
            DependencyProperty.Register("SupportsDisplayCountingDataInLiveMode", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(false));

        public bool SupportsDisplayCountingDataInLiveMode
        {
            get { return (bool)this.GetValue(VcaRuleConfigPageViewModel.SupportsDisplayCountingDataInLiveModeProperty); }
            set { this.SetValue(VcaRuleConfigPageViewModel.SupportsDisplayCountingDataInLiveModeProperty, value); }
        }

        public static readonly DependencyProperty SupportsAdditionalFiltersProperty =
            DependencyProperty.Register("SupportsAdditionalFilters", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(false));

        public bool SupportsAdditionalFilters
        {
            get { return (bool)this.GetValue(VcaRuleConfigPageViewModel.SupportsAdditionalFiltersProperty); }
            set { this.SetValue(VcaRuleConfigPageViewModel.SupportsAdditionalFiltersProperty, value); }
        }

        public static readonly DependencyProperty SupportsTestingWithArchiveDataProperty =
            DependencyProperty.Register("SupportsTestingWithArchiveData", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(false));

        public bool SupportsTestingWithArchiveData
        {
            get { return (bool)this.GetValue(VcaRuleConfigPageViewModel.SupportsTestingWithArchiveDataProperty); }
            set { this.SetValue(VcaRuleConfigPageViewModel.SupportsTestingWithArchiveDataProperty, value); }
        }

        public static readonly DependencyProperty CameraViewTypeProperty =
            DependencyProperty.Register("CameraViewType", typeof(VCACameraViewType), typeof(VcaRuleConfigPageViewModel));

        public VCACameraViewType CameraViewType
        {
            get { return (VCACameraViewType)this.GetValue(VcaRuleConfigPageViewModel.CameraViewTypeProperty); }
            set { this.SetValue(VcaRuleConfigPageViewModel.CameraViewTypeProperty, value); }
        }

        public static readonly DependencyProperty RuleTypeNameProperty =
            DependencyProperty.Register("RuleTypeName", typeof(String), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(""));

        public string RuleTypeName
        {
            get { return (String)this.GetValue(VcaRuleConfigPageViewModel.RuleTypeNameProperty); }
            set { this.SetValue(VcaRuleConfigPageViewModel.RuleTypeNameProperty, value); }
        }

        /// <summary>
        /// True when more than one tripwire exists; set by loading, adding and deleting shapes.
        /// </summary>
        public static readonly DependencyProperty ShowDoubleTripwirePropertiesProperty =
            DependencyProperty.Register("ShowDoubleTripwireProperties", typeof(Boolean), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(false));

        public bool ShowDoubleTripwireProperties
        {
            get { return (Boolean)this.GetValue(VcaRuleConfigPageViewModel.ShowDoubleTripwirePropertiesProperty); }
            set { this.SetValue(VcaRuleConfigPageViewModel.ShowDoubleTripwirePropertiesProperty, value); }
        }

        /// <summary>
        /// Defaults to ResetAfterNHours and is copied to and from the rule for every rule class.
        /// </summary>
        public static readonly DependencyProperty SelectedLiveModeAccumulationTypeProperty =
            DependencyProperty.Register("SelectedLiveModeAccumulationType", typeof(VcaTypeOfAccumulation), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(VcaTypeOfAccumulation.ResetAfterNHours, OnPagePropertyChanged));

        public VcaTypeOfAccumulation SelectedLiveModeAccumulationType
        {
            get { return (VcaTypeOfAccumulation)this.GetValue(VcaRuleConfigPageViewModel.SelectedLiveModeAccumulationTypeProperty); }
            set { this.SetValue(VcaRuleConfigPageViewModel.SelectedLiveModeAccumulationTypeProperty, value); }
        }

        ObservableCollection<VcaTypeOfAccumulation> _accumulationTypes;
        public ObservableCollection<VcaTypeOfAccumulation> AccumulationTypes
        {
            get { return _accumulationTypes; }
            protected set
            {
                if (Equals(_accumulationTypes, value))
                    return;
                _accumulationTypes = value;
                RaisePropertyChanged("AccumulationTypes");
            }
        }

        ObservableCollection<Tuple<string, VcaTriggerType>> _triggerTypesBinding;
        public ObservableCollection<Tuple<string, VcaTriggerType>> TriggerTypesBinding
        {
            get { return _triggerTypesBinding; }
            protected set
            {
                if (Equals(_triggerTypesBinding, value))
                    return;
                _triggerTypesBinding = value;
                RaisePropertyChanged("TriggerTypesBinding");
            }
        }

        /// <summary>
        /// Private mode that tells the shape-added handler how to interpret the next finished
        /// shape.
        /// </summary>
        VcaRuleDrawingMode CurrentDrawingMode
        {
            get
            {
                return _currentDrawingModeProperty;
            }

            set
            {
                if (_currentDrawingModeProperty == value)
                    return;

                // Leaving RULE_SHAPE for NONE also stops drawing in the view model; leaving a
                // filter mode does not, because the shape-added handler already sets the view
                // model's mode to NONE itself.
                if (_currentDrawingModeProperty == VcaRuleDrawingMode.RULE_SHAPE && ShapeDrawingVM != null && value == VcaRuleDrawingMode.NONE)
                    ShapeDrawingVM.SetCurrentDrawingMode(ShapeType.NONE);

                _currentDrawingModeProperty = value;
                RaisePropertyChanged("CurrentDrawingMode");
            }
        }

        ShapeDrawingControlViewModel _shapeDrawingVM;
        /// <summary>
        /// Created in Init, so it is null before Init; methods that use it are reached only through
        /// callbacks after that point.
        /// </summary>
        public ShapeDrawingControlViewModel ShapeDrawingVM
        {
            get
            {
                return _shapeDrawingVM;
            }
            protected set
            {
                if (Equals(_shapeDrawingVM, value))
                    return;
                _shapeDrawingVM = value;
                RaisePropertyChanged("ShapeDrawingVM");
            }
        }

        public Tuple<String, VcaTriggerType> SelectedTriggerType
        {
            get { return (Tuple<String, VcaTriggerType>)this.GetValue(VcaRuleConfigPageViewModel.SelectedTriggerTypeProperty); }
            set { this.SetValue(VcaRuleConfigPageViewModel.SelectedTriggerTypeProperty, value); }
        }

        /// <summary>
        /// DependencyProperty "OnTargetTypeChanged"
        /// </summary>
        public static void OnTargetTypeChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            // Static callback for all four target flags; anything other than this view model is
            // ignored.
            VcaRuleConfigPageViewModel d = source as VcaRuleConfigPageViewModel;

            if (d == null)
                return;

            // Checking AnyChecked sets the three individual flags; each of those assignments
            // re-enters this callback, which then only forwards the change because its property is
            // not AnyCheckedProperty.
            if (e.Property == AnyCheckedProperty)
            {
                if ((Boolean)e.NewValue == true)
                {
                    d.HumanChecked = true;
                    d.VehicleChecked = true;
                    d.UnknownChecked = true;
                }
                else
                {
                    d.HumanChecked = false;
                    d.VehicleChecked = false;
                    d.UnknownChecked = true;
                }
            }

            ConfigPageViewModel.OnPagePropertyChanged(source, e);
        }

        public static readonly DependencyProperty SelectedTriggerTypeProperty =
            DependencyProperty.Register("SelectedTriggerType", typeof(Tuple<String, VcaTriggerType>), typeof(VcaRuleConfigPageViewModel),
            new UIPropertyMetadata(OnTriggerTypeChanged));

        /// <summary>
        /// DependencyProperty "OnTriggerTypeChanged"
        /// </summary>
        public static void OnTriggerTypeChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            // Static callback for SelectedTriggerType; it refreshes the page only for OV6 rules
            // and a non-null selection, so clearing the selection only reports the change.
            VcaRuleConfigPageViewModel d = source as VcaRuleConfigPageViewModel;

            if (d == null)
                return;

            // The rule-class check keeps other rule classes from running the OV6 capability logic.
            if (d.Rule is VideoAnalysisRuleOV6)
            {
                if (d.SelectedTriggerType != null)
                    d.OnTriggerTypeChanged();
            }

            ConfigPageViewModel.OnPagePropertyChanged(source, e);
        }

        /// <summary>
        /// DependencyProperty "OnTripwireDirectionChanged"
        /// </summary>
        public static void OnTripwireDirectionChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            // Redraws arrows for OV6 rules and reports the change for every rule class.
            VcaRuleConfigPageViewModel d = source as VcaRuleConfigPageViewModel;

            if (d == null)
                return;

            if (d.Rule is VideoAnalysisRuleOV6)
            {
                d.OnTripwireDirectionChangedOV6();
            }

            ConfigPageViewModel.OnPagePropertyChanged(source, e);
        }

        /// <summary>
        /// DependencyProperty "OnViewTypeChanged".
        /// </summary>
        public static void OnViewTypeChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            // For OV6 rules the new value is unpacked, so the view type selection must never be
            // set to null for those rules.
            VcaRuleConfigPageViewModel d = source as VcaRuleConfigPageViewModel;

            if (d == null)
                return;

            if (d.Rule is VideoAnalysisRuleOV6)
            {
                // Only Item1, the enum value, is used; the text part is for display.
                var tuple = (Tuple<VcaViewType, string>)(e.NewValue);
                VcaViewType type = tuple.Item1;
                d.OnViewTypeChangedOV6(type);
            }

            ConfigPageViewModel.OnPagePropertyChanged(source, e);
        }

        #region Drawing Commands

        public RelayCommand PictureBoxShowRuleShapesCommand
        {
            get
            {
                return _pictureBoxShowRuleShapesCommand;
            }
            protected set
            {
                if (Equals(_pictureBoxShowRuleShapesCommand, value))
                    return;
                _pictureBoxShowRuleShapesCommand = value;
                RaisePropertyChanged("PictureBoxShowRuleShapesCommand");
            }
        }

        public RelayCommand DeleteShapeCommand
        {
            get
            {
                return _deleteShapeCommand;
            }
            protected set
            {
                if (Equals(_deleteShapeCommand, value))
                    return;
                _deleteShapeCommand = value;
                RaisePropertyChanged("DeleteShapeCommand");
            }
        }

        public RelayCommand DeleteAllShapesCommand
        {
            get
            {
                return _deleteAllShapesCommand;
            }
            protected set
            {
                if (Equals(_deleteAllShapesCommand, value))
                    return;
                _deleteAllShapesCommand = value;
                RaisePropertyChanged("DeleteAllShapesCommand");
            }
        }

        public ICommand PictureBoxAoiCommand
        {
            get
            {
                return _pictureBoxAoiCommand;
            }
            protected set
            {
                if (Equals(_pictureBoxAoiCommand, value))
                    return;
                _pictureBoxAoiCommand = value;
                RaisePropertyChanged("PictureBoxAoiCommand");
            }
        }

        public ICommand PictureBoxTripWireCommand
        {
            get
            {
                return _pictureBoxTripWireCommand;
            }
            protected set
            {
                if (Equals(_pictureBoxTripWireCommand, value))
                    return;
                _pictureBoxTripWireCommand = value;
                RaisePropertyChanged("PictureBoxTripWireCommand");
            }
        }

        public ICommand PictureBoxMultilineTripwireCommand
        {
            get
            {
                return _pictureBoxMultilineTripwireCommand;
            }
            protected set
            {
                if (Equals(_pictureBoxMultilineTripwireCommand, value))
                    return;
                _pictureBoxMultilineTripwireCommand = value;
                RaisePropertyChanged("PictureBoxMultilineTripwireCommand");
            }
        }
        #endregion

        /// <summary>
        /// DependencyProperty "SupportsShapeVisualizing"
        /// </summary>
        public bool SupportsShapeVisualizing
        {
            get { return (bool)GetValue(SupportsShapeVisualizingProperty); }
            set { SetValue(SupportsShapeVisualizingProperty, value); }
        }

        /// <summary>
        /// DependencyProperty "SupportsShapeEditing"
        /// </summary>
        public bool SupportsShapeEditing
        {
            get { return (bool)GetValue(SupportsShapeEditingProperty); }
            set { SetValue(SupportsShapeEditingProperty, value); }
        }

        public bool IsTripwireAddingEnabled
        {
            set { SetValue(IsTripwireAddingEnabledProperty, value); }
            get { return (bool)GetValue(IsTripwireAddingEnabledProperty); }
        }

        public bool IsAoiAddingEnabled
        {
            set { SetValue(IsAoiAddingEnabledProperty, value); }
            get { return (bool)GetValue(IsAoiAddingEnabledProperty); }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// This method adds all commands used in this module to the RelayCommand list, which are monitored by the CanExecute Changed Event.
        /// </summary>
        private void InitCommands()
        {
            //Initialize commands. Every command has two ways of calling canexecutemethods. Either implicit or explicit, for performance issues.

            //Rule Management
            DeleteRuleCommand = new RelayCommand(param => DeleteRuleCommandHandler());
            ResetCounterCommand = new RelayCommand(param => ResetCounterCommandHandler());
            SwitchTripwireLineorderCommand = new RelayCommand(param => SwitchTripwireLineorderCommandhandler());
            //Rule Filter
            FilterForMinimumSizeShowCommand = new RelayCommand(param => FilterForMinimumSizeShowCommandHandler());
            FilterForMinimumSizeEditForegroundCommand = new RelayCommand(param => FilterForMinimumSizeEditForegroundCommandHandler());
            FilterForMinimumSizeEditBackgroundCommand = new RelayCommand(param => FilterForMinimumSizeEditBackgroundCommandHandler());
            FilterForMaximumSizeShowCommand = new RelayCommand(param => FilterForMaximumSizeShowCommandHandler());
            FilterForMaximumSizeEditForegroundCommand = new RelayCommand(param => FilterForMaximumSizeEditForegroundCommandHandler());
            FilterForMaximumSizeEditBackgroundCommand = new RelayCommand(param => FilterForMaximumSizeEditBackgroundCommandHandler());

            //Rule Drawing
            DeleteShapeCommand = new RelayCommand(param => PictureBoxDeleteShapeCommandHandler(), param => IsShapeSelected && _canDelete);
            // These predicates read fields the command cannot observe, so every change to
            // IsShapeSelected, _canDelete or _ruleShapesCache is followed by FireCanExecuteChanged
            // on the affected command.
            DeleteAllShapesCommand = new RelayCommand(param => PictureBoxDeleteAllShapesCommandHandler(), param => _canDelete && _ruleShapesCache.Count > 0);
            PictureBoxShowRuleShapesCommand = new RelayCommand(param => PictureBoxShowRuleShapesCommandHandler(), param => _ruleShapesCache.Count > 0);
            // The three drawing commands share one handler and differ only in the shape type
            // passed in.
            PictureBoxAoiCommand = new RelayCommand(param => PictureBoxEditShapeCommandHandler(ShapeType.POLYGON));
            PictureBoxTripWireCommand = new RelayCommand(param => PictureBoxEditShapeCommandHandler(ShapeType.LINE));
            PictureBoxMultilineTripwireCommand = new RelayCommand(param => PictureBoxEditShapeCommandHandler(ShapeType.MULTILINE));
        }

        /// <summary>
        /// This method checks for  the capabilities of the current rule and initializes the binding collections of the picturebox and the aoi properties accordingly.
        /// </summary>
        private void InitCapabilities()
        {
            // Non-OV6 rules get no trigger list here.
            if (Rule is VideoAnalysisRuleOV6)
            {
                InitCapabilitiesOV6();
            }
        }

        /// <summary>
        /// Fills the trigger list by layer entity type. Person counter and indoor pedestrian
        /// tracker layers offer the same five triggers, the device layer eight, queue management
        /// four, and vehicle layers only Inside, which is also selected. Any other type leaves the
        /// list empty.
        /// </summary>
        private void InitCapabilitiesOV6()
        {
            EntityType type = LayerLightweightEntity.Type;

            // Clearing first keeps repeated calls, such as after leaving the whole-frame view,
            // from adding duplicate entries.
            TriggerTypesBinding.Clear();
            if ((long)type == (long)EntityType.SOLNEDOR_ANALYTICS_OV_PERSON_COUNTER)
            {
                Tuple<String, VcaTriggerType> leaves = new Tuple<String, VcaTriggerType>(Resource1.Vca_Config_Rule_TargetLeaves, VcaTriggerType.Exits);
                TriggerTypesBinding.Add(leaves);

                Tuple<String, VcaTriggerType> enters = new Tuple<String, VcaTriggerType>(Resource1.Vca_Config_Rule_TargetEnters, VcaTriggerType.Enters);
                TriggerTypesBinding.Add(enters);

                Tuple<String, VcaTriggerType> loitering = new Tuple<String, VcaTriggerType>(Resource1.Vca_Config_Rule_TargetLoiters, VcaTriggerType.Loiters);
                TriggerTypesBinding.Add(loitering);

                Tuple<String, VcaTriggerType> occupancy = new Tuple<String, VcaTriggerType>(Resource1.Vca_Config_Rule_Occupancy, VcaTriggerType.Occupies);
                TriggerTypesBinding.Add(occupancy);

                Tuple<String, VcaTriggerType> dwell = new Tuple<String, VcaTriggerType>(Resource1.Vca_Config_Rule_DwellTime, VcaTriggerType.Dwells);
                TriggerTypesBinding.Add(dwell);

            }
            else if ((EntityType)this.LayerLightweightEntity.Type == EntityType.SOLNEDOR_ANALYTICS_OV_PEDESTRIAN_TRACKER_INDOOR)
            {
                Tuple<String, VcaTriggerType> leaves = new Tuple<String, VcaTriggerType>(Resource1.Vca_Config_Rule_TargetLeaves, VcaTriggerType.Exits);
                TriggerTypesBinding.Add(leaves);

                Tuple<String, VcaTriggerType> enters = new Tuple<String, VcaTriggerType>(Resource1.Vca_Config_Rule_TargetEnters, VcaTriggerType.Enters);
                TriggerTypesBinding.Add(enters);

                Tuple<String, VcaTriggerType> loitering = new Tuple<String, VcaTriggerType>(Resource1.Vca_Config_Rule_TargetLoiters, VcaTriggerType.Loiters);
                TriggerTypesBinding.Add(loitering);

                Tuple<String, VcaTriggerType> occupancy = new Tuple<String, VcaTriggerType>(Resource1.Vca_Config_Rule_Occupancy, VcaTriggerType.Occupies);
                TriggerTypesBinding.Add(occupancy);

                Tuple<String, VcaTriggerType> dwell = new Tuple<String, VcaTriggerType>(Resource1.Vca_Config_Rule_DwellTime, VcaTriggerType.Dwells);
                TriggerTypesBinding.Add(dwell);
            }
            else if ((long)type == (long)EntityType.SOLNEDOR_ANALYTICS_OV_DEVICE)
            {
                Tuple<String, VcaTriggerType> leaves = new Tuple<String, VcaTriggerType>(Resource1.Vca_Config_Rule_TargetLeaves, VcaTriggerType.Exits);
                TriggerTypesBinding.Add(leaves);

                Tuple<String, VcaTriggerType> enters = new Tuple<String, VcaTriggerType>(Resource1.Vca_Config_Rule_TargetEnters, VcaTriggerType.Enters);
                TriggerTypesBinding.Add(enters);

                Tuple<String, VcaTriggerType> disappears = new Tuple<String, VcaTriggerType>(Resource1.Vca_Config_Rule_TargetDisappears, VcaTriggerType.Disappears);
                TriggerTypesBinding.Add(disappears);

                Tuple<String, VcaTriggerType> appears = new Tuple<String, VcaTriggerType>(Resource1.Vca_Config_Rule_TargetAppears, VcaTriggerType.Appears);
                TriggerTypesBinding.Add(appears);

                Tuple<String, VcaTriggerType> inside = new Tuple<String, VcaTriggerType>(Resource1.Vca_Config_Rule_TargetIsInside, VcaTriggerType.Inside);
                TriggerTypesBinding.Add(inside);

                Tuple<String, VcaTriggerType> takenAway = new Tuple<String, VcaTriggerType>(Resource1.Vca_Config_Rule_TargetIsTakenAway, VcaTriggerType.Takenaway);
                TriggerTypesBinding.Add(takenAway);

                Tuple<String, VcaTriggerType> leftBehind = new Tuple<String, VcaTriggerType>(Resource1.Vca_Config_Rule_TargetIsLeftBehind, VcaTriggerType.IsLeftBehind);
                TriggerTypesBinding.Add(leftBehind);

                Tuple<String, VcaTriggerType> loitering = new Tuple<String, VcaTriggerType>(Resource1.Vca_Config_Rule_TargetLoiters, VcaTriggerType.Loiters);
                TriggerTypesBinding.Add(loitering);
            }
            else if ((long)type == (long)EntityType.SOLNEDOR_ANALYTICS_OV_QUEUE_MANAGEMENT)
            {
                Tuple<String, VcaTriggerType> leaves = new Tuple<String, VcaTriggerType>(Resource1.Vca_Config_Rule_TargetLeaves, VcaTriggerType.Exits);
                TriggerTypesBinding.Add(leaves);

                Tuple<String, VcaTriggerType> enters = new Tuple<String, VcaTriggerType>(Resource1.Vca_Config_Rule_TargetEnters, VcaTriggerType.Enters);
                TriggerTypesBinding.Add(enters);

                Tuple<String, VcaTriggerType> disappears = new Tuple<String, VcaTriggerType>(Resource1.Vca_Config_Rule_TargetDisappears, VcaTriggerType.Disappears);
                TriggerTypesBinding.Add(disappears);

                Tuple<String, VcaTriggerType> appears = new Tuple<String, VcaTriggerType>(Resource1.Vca_Config_Rule_TargetAppears, VcaTriggerType.Appears);
                TriggerTypesBinding.Add(appears);
            }
            else if ((EntityType)this.LayerLightweightEntity.Type == EntityType.SOLNEDOR_ANALYTICS_OV_VEHICLE)
            {
                Tuple<String, VcaTriggerType> inside = new Tuple<String, VcaTriggerType>(Resource1.Vca_Config_Rule_TargetIsInside, VcaTriggerType.Inside);
                TriggerTypesBinding.Add(inside);
                // Selecting Inside fires OnTriggerTypeChanged, so UpdateGUI runs immediately from
                // here.
                this.SelectedTriggerType = inside;
            }
        }

        /// <summary>
        /// Fills three travel directions and two crossing orders and selects Any in both direction
        /// selections and the crossing order. Each selection change redraws arrows, which is why
        /// ShapeDrawingVM must already exist.
        /// </summary>
        private void InitTripwireDirectionsAndCrossingOrderBindings()
        {
            TripwireDirectionsBinding.Clear();
            var anyDirection = new Tuple<VcaTripwireDirection, string>(VcaTripwireDirection.Any, Resource1.Vca_Config_TripwireDirection_Any);
            TripwireDirectionsBinding.Add(anyDirection);
            TripwireDirectionsBinding.Add(new Tuple<VcaTripwireDirection, string>(VcaTripwireDirection.DirectionAToDirectionB, Resource1.Vca_Config_TripwireDirection_DirectionA));
            TripwireDirectionsBinding.Add(new Tuple<VcaTripwireDirection, string>(VcaTripwireDirection.DirectionBToDirectionA, Resource1.Vca_Config_TripwireDirection_DirectionB));

            // The same Any tuple is used for both selections so both combo boxes start on the
            // first entry.
            this.SelectedFirstTripwireDirection = anyDirection;
            this.SelectedSecondTripwireDirection = anyDirection;

            TripwireCrossingDirectionsBinding.Clear();
            var anyCrossingOrder = new Tuple<VcaTripwireOrder, string>(VcaTripwireOrder.Any, Resource1.Vca_Config_TripwireCrossingOrder_Any);
            TripwireCrossingDirectionsBinding.Add(anyCrossingOrder);
            TripwireCrossingDirectionsBinding.Add(new Tuple<VcaTripwireOrder, string>(VcaTripwireOrder.TripwireABFirst, Resource1.Vca_Config_TripwireCrossingOrder_Tw1First));

            this.SelectedTripwireCrossingDirection = anyCrossingOrder;
        }

        /// <summary>
        /// Two plane types with Ground selected and two view types with Section selected.
        /// </summary>
        private void InitAoiPlaneAndViewTypeBindings()
        {
            AoiPlaneTypesBinding.Clear();
            Tuple<VcaPlaneType, String> groundType = new Tuple<VcaPlaneType, string>(VcaPlaneType.Ground, Resource1.Vca_Config_AoiPlaneType_Ground);
            AoiPlaneTypesBinding.Add(groundType);
            AoiPlaneTypesBinding.Add(new Tuple<VcaPlaneType, string>(VcaPlaneType.Image, Resource1.Vca_Config_AoiPlaneType_Image));

            SelectedAoiPlaneType = groundType;

            this.AoiViewTypesBinding.Clear();
            Tuple<VcaViewType, String> sectionViewType = new Tuple<VcaViewType, string>(VcaViewType.Section, Resource1.Vca_Config_AoiViewType_Section);
            this.AoiViewTypesBinding.Add(sectionViewType);
            this.AoiViewTypesBinding.Add(new Tuple<VcaViewType, string>(VcaViewType.Wholeframe, Resource1.Vca_Config_AoiViewType_WholeFrame));
            // IgnoreModified is saved and restored instead of simply cleared, so a caller that
            // already set it, as Init does, keeps it set. For OV6 rules this selection also runs
            // InitCapabilitiesOV6 and UpdateGUI through OnViewTypeChanged, so the trigger list is
            // already filled before Init reaches InitCapabilities.
            bool bCache = IgnoreModified;
            IgnoreModified = true;
            this.SelectedAoiViewType = sectionViewType;
            IgnoreModified = bCache;
        }

        /// <summary>
        /// Three occupancy modes and two occupancy times; the first entry of each, AtLeat and
        /// LiveMode, is selected.
        /// </summary>
        private void InitOccupancyModeAndTimeBindings()
        {
            CountingOccupancyModesBinding.Clear();
            Tuple<VcaCountingOccupancyType, String> occupancyType = new Tuple<VcaCountingOccupancyType, string>(VcaCountingOccupancyType.AtLeat, Resource1.Vca_Config_Counting_OccupancyMode_AtLeast);
            CountingOccupancyModesBinding.Add(occupancyType);
            CountingOccupancyModesBinding.Add(new Tuple<VcaCountingOccupancyType, string>(VcaCountingOccupancyType.Exactly, Resource1.Vca_Config_Counting_OccupancyMode_Exactly));
            CountingOccupancyModesBinding.Add(new Tuple<VcaCountingOccupancyType, string>(VcaCountingOccupancyType.NotMoreThan, Resource1.Vca_Config_Counting_OccupancyMode_NotMoreThan));

            SelectedCountingOccupancyMode = occupancyType;

            this.CountingOccupancyTimesBinding.Clear();
            Tuple<VcaCountingOccupancyTime, String> occupancyTime = new Tuple<VcaCountingOccupancyTime, string>(VcaCountingOccupancyTime.LiveMode, Resource1.Vca_Config_Counting_OccupancyTime_Any);
            this.CountingOccupancyTimesBinding.Add(occupancyTime);
            this.CountingOccupancyTimesBinding.Add(new Tuple<VcaCountingOccupancyTime, string>(VcaCountingOccupancyTime.Seconds, Resource1.Vca_Config_Counting_OccupancyTime_Seconds));

            this.SelectedCountingOccupancyTime = occupancyTime;
        }

        /// <summary>
        /// This method initializes all the properties (commands, properties, events) for the shape drawing control model.
        /// </summary>
        private void InitShapeDrawingViewModel()
        {
            // A fresh drawing view model is created for each Init and its events are wired to this
            // page's handlers.
            ShapeDrawingVM = new ShapeDrawingControlViewModel();
            // Rectangles are allowed for the filter editing as well as lines, polygons and
            // multilines for the rule geometry.
            ShapeDrawingVM.SetSupportedDrawingModes(ShapeType.RECTANGLE | ShapeType.LINE | ShapeType.POLYGON | ShapeType.MULTILINE);
            this.ShapeDrawingVM.OnElementAdded += ShapeDrawingViewModel_OnShapeAdded;
            this.ShapeDrawingVM.OnElementDeleted += ShapeDrawingViewModel_OnShapeDeleted;
            this.ShapeDrawingVM.OnSizeChangedEvent += ShapeDrawingVideoImageSizeChangedEvent;
            ShapeDrawingVM.ElementSelected += ShapeDrawingViewModel_ElementSelected;
            ShapeDrawingVM.ElementDeselected += ShapeDrawingViewModel_ElementDeselected;
            //Init default colors
            ShapeDrawingVM.DefaultShapeColor = SolneDorColors.Blue;
            // The same list instance filled in the constructor is handed over.
            ShapeDrawingVM.LineColorsList = _tripwireLinesColorList;
            // Dragging is turned off for drawn shapes.
            ShapeDrawingVM.IsDraggingEnabled = false;
        }

        /// <summary>
        /// Six accumulation choices, in the order the selector lists them.
        /// </summary>
        private void InitAccumulationTypes()
        {
            AccumulationTypes.Clear();
            AccumulationTypes.Add(VcaTypeOfAccumulation.ResetAfterNHours);
            AccumulationTypes.Add(VcaTypeOfAccumulation.ResetAfterNMinutes);
            AccumulationTypes.Add(VcaTypeOfAccumulation.ResetAfterNImages);
            AccumulationTypes.Add(VcaTypeOfAccumulation.ResetManually);
            AccumulationTypes.Add(VcaTypeOfAccumulation.ResetAfterNObjects);
            AccumulationTypes.Add(VcaTypeOfAccumulation.ResetAfterNSeconds);
        }

        #endregion

        #region Drawing

        /// <summary>
        /// Mirrors the drawing view model's selection for the DeleteShapeCommand predicate;
        /// ShowRuleShapes resets it to false before redrawing.
        /// </summary>
        Boolean IsShapeSelected { get; set; }

        /// <summary>
        /// Each selection change fires CanExecuteChanged so the delete button follows the
        /// selection.
        /// </summary>
        private void ShapeDrawingViewModel_ElementDeselected()
        {
            IsShapeSelected = false;
            DeleteShapeCommand.FireCanExecuteChanged();
        }

        private void ShapeDrawingViewModel_ElementSelected()
        {
            IsShapeSelected = true;
            DeleteShapeCommand.FireCanExecuteChanged();
        }

        #endregion

        #region ConfigPage Capabilities

        /// <summary>
        /// Six scene-change types with Any selected.
        /// </summary>
        private void InitSceneChangeTypes()
        {
            SceneChangeTypesBinding.Clear();
            Tuple<VcaSceneChangeTypes, String> sceneChangeTypeAny = new Tuple<VcaSceneChangeTypes, string>(VcaSceneChangeTypes.Any, Resource1.Vca_SceneChangeType_Any);
            SceneChangeTypesBinding.Add(sceneChangeTypeAny);
            SceneChangeTypesBinding.Add(new Tuple<VcaSceneChangeTypes, string>(VcaSceneChangeTypes.LightOn, Resource1.Vca_SceneChangeType_LightOn));
            SceneChangeTypesBinding.Add(new Tuple<VcaSceneChangeTypes, string>(VcaSceneChangeTypes.LightOff, Resource1.Vca_SceneChangeType_LightOff));
            SceneChangeTypesBinding.Add(new Tuple<VcaSceneChangeTypes, string>(VcaSceneChangeTypes.LightOnorOff, Resource1.Vca_SceneChangeType_LightOnOrOff));
            SceneChangeTypesBinding.Add(new Tuple<VcaSceneChangeTypes, string>(VcaSceneChangeTypes.UnknownEvent, Resource1.Vca_SceneChangeType_UnknownEvent));
            SceneChangeTypesBinding.Add(new Tuple<VcaSceneChangeTypes, string>(VcaSceneChangeTypes.Tampering, Resource1.Vca_SceneChangeType_Tampering));

            SelectedSceneChangeType = sceneChangeTypeAny;
        }

        /// <summary>
        /// The reset turns off every section flag first; only OV6 rules then get tripwire
        /// capabilities.
        /// </summary>
        private void PrepareGuiForTripwire()
        {
            //Tripwire is default, but set false to other capabilities   
            ResetPropertiesForSupportedElements();

            if (Rule is VideoAnalysisRuleOV6)
            {
                PrepareGuiForTripwireOV6();
            }
        }

        /// <summary>
        /// Enables tripwire parameters and size filters and sets the line limit: 1 for person
        /// counter and indoor pedestrian tracker layers, which also show live counting data, and 2
        /// otherwise, which also enables duration and crossing order.
        /// </summary>
        private void PrepareGuiForTripwireOV6()
        {

            SupportsTripwireParameters = true;
            // The limit is reset to 0 before the branch below sets the value for the layer type.
            _supportedNumberOfTripwires = 0;
            SupportsParameterDuration = false;
            SupportsParameterCrossingOrder = false;

            SupportsFilterForMaximumSize = true;
            SupportsFilterForMinimumSize = true;
            SupportsAdditionalFilters = true;

            // The layer entity type is compared as a long against the two counting types.
            if ((long)this.LayerLightweightEntity.Type == (long)EntityType.SOLNEDOR_ANALYTICS_OV_PERSON_COUNTER ||
                (long)this.LayerLightweightEntity.Type == (long)EntityType.SOLNEDOR_ANALYTICS_OV_PEDESTRIAN_TRACKER_INDOOR)
            {
                _supportedNumberOfTripwires = 1;

                SupportsDisplayCountingDataInLiveMode = true;

            }
            else
            {
                _supportedNumberOfTripwires = 2;
                SupportsParameterDuration = true;
                SupportsParameterCrossingOrder = true;
            }
            // Example: a person counter with one cached line gives 1 < 1, false, so adding is
            // disabled; any other layer with one line gives 1 < 2 and adding stays enabled.
            IsTripwireAddingEnabled = _ruleShapesCache.Count < _supportedNumberOfTripwires;
        }

        /// <summary>
        /// After the reset, only OV6 rules get scene-change capabilities.
        /// </summary>
        private void PrepareGuiForSceneChange()
        {
            //Set nearly all capabilities false
            ResetPropertiesForSupportedElements();
            if (Rule is VideoAnalysisRuleOV6)
            {
                PrepareGuiForSceneChangeOV6();
            }
        }

        /// <summary>
        /// Scene-change rules have no shapes, so visualizing is turned off.
        /// </summary>
        private void PrepareGuiForSceneChangeOV6()
        {
            SupportsSceneChange = true;
            SupportsShapeVisualizing = false;
        }

        /// <summary>
        /// After the reset, only OV6 rules get area capabilities.
        /// </summary>
        private void PrepareGuiForAoi()
        {
            //Set nearly all capabilities false
            ResetPropertiesForSupportedElements();
            if (Rule is VideoAnalysisRuleOV6)
            {
                PrepareGuiForAoiOV6();
            }
        }

        /// <summary>
        /// Shows the cached area first, then hides the tripwire parameters and the two
        /// trigger-specific parameters before turning on what the selected trigger needs. The size
        /// and additional filters are always offered for areas.
        /// </summary>
        private void PrepareGuiForAoiOV6()
        {
            this.ShowRuleShapes();
            SupportsParameterDuration = false;
            SupportsParameterSecondDirection = false;
            SupportsTargetIsLeftBehind = false;
            SupportsTargetLoiters = false;

            // With no trigger selected none of the parameter sections is turned on.
            if (SelectedTriggerType != null)
            {
                switch (SelectedTriggerType.Item2)
                {
                    // Occupancy forces the Section view. Assigning the tuple found in the list
                    // starts the view-type callback only when a different instance was selected,
                    // since dependency properties report changes only when the value differs.
                    case VcaTriggerType.Occupies:
                        {
                            //Let the user pick as aoi only rectangles.
                            this.SelectedAoiViewType = this.AoiViewTypesBinding.Find(t => t.Item1 == VcaViewType.Section);
                            this.SupportsCountingParameters = true;
                            this.SupportsDisplayCountingDataInLiveMode = true;
                        }
                        break;
                    case VcaTriggerType.Dwells:
                        {
                            this.SupportsCountingParameters = true;
                            this.SupportsDisplayCountingDataInLiveMode = true;
                        }
                        break;
                    case VcaTriggerType.IsLeftBehind:
                        {
                            this.SupportsTargetIsLeftBehind = true;
                            this.SupportsAoiParameters = true;
                        }
                        break;
                    case VcaTriggerType.Loiters:
                        {
                            this.SupportsTargetLoiters = true;
                            this.SupportsAoiParameters = true;
                        }
                        break;
                    default:
                        {
                            this.SupportsAoiParameters = true;
                        }
                        break;
                }
            }

            // Crossing order applies only to two tripwires, so it is hidden for areas.
            SupportsParameterCrossingOrder = false;

            SupportsFilterForMaximumSize = true;
            SupportsFilterForMinimumSize = true;
            SupportsAdditionalFilters = true;
        }

        /// <summary>
        /// Baseline for every rule type: section flags off, parameter flags on, shape visualizing
        /// on; each PrepareGuiFor method then adjusts only what its type needs.
        /// </summary>
        private void ResetPropertiesForSupportedElements()
        {
            SupportsAdditionalFilters = false;
            SupportsAoiParameters = false;
            SupportsCountingParameters = false;
            SupportsFilterForMaximumSize = false;
            SupportsFilterForMinimumSize = false;
            SupportsParameterCrossingOrder = true;
            SupportsParameterDuration = true;
            SupportsParameterSecondDirection = true;
            SupportsSceneChange = false;
            SupportsTargetIsLeftBehind = true;
            SupportsTargetLoiters = true;
            SupportsTripwireParameters = false;
            SupportsDisplayCountingDataInLiveMode = false;
            SupportsShapeVisualizing = true;
        }

        #endregion

        /// <summary>
        /// PageShow, HideOverride
        /// </summary>
        public override void PageShow()
        {
            // Only analytics device layers get a live camera view. The grid object view model is
            // replaced when the device now points at another camera, created when missing, and
            // otherwise only has its classification and frame rate refreshed. Tracking data is
            // then shown and the event handler is attached once.
            base.PageShow();
            // Other layer types only run the base class behavior.
            if (LayerHeavyweightEntity is AnalyticsDevice)
            {
                // The existing view model is assumed to be a CameraGridObjectViewModel; a camera
                // ID mismatch disposes it so a new one is created below.
                if(GridObjectVM != null && ((CameraGridObjectViewModel)GridObjectVM).CameraID != ((AnalyticsDevice)LayerHeavyweightEntity).CameraID)
                {
                    GridObjectVM.Dispose();
                    GridObjectVM = null;
                }

                // If the camera lookup fails or returns null, GridObjectVM stays null and the show
                // step below is skipped.
                if (GridObjectVM == null)
                {
                    var cameraResult = EntityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(((AnalyticsDevice)LayerHeavyweightEntity).CameraID);
                    if (cameraResult.Result == Error.OK && cameraResult.ReturnValue != null)
                    {
                        this.GridObjectVM = GridObjectViewModel.GetInstance(cameraResult.ReturnValue, null, true);
                        // The overlay with the shape drawing control is placed on the new camera
                        // view.
                        this.GridObjectVM.AddControlToOSD(_shapeDrawingOverlayControl);
                        this.GridObjectVM.IsSelected = true;   // So the grid is being updated
                        // The device's classification and camera frame rate are pushed into the
                        // grid object, which is assumed to be a CameraGridObjectImpl; the frame
                        // rate is cast from long to int and used for all three frame rate slots.
                        int classification = ((AnalyticsDevice)this.LayerHeavyweightEntity).VideoClassification;
                        ((CameraGridObjectImpl)GridObjectVM.GridObject).SetAlternativeVideoClassification(classification);

                        //We need to set the framerate to the framerate of the underlying engine instance manually
                        long fps = ((AnalyticsDevice)this.LayerHeavyweightEntity).CameraFPS;
                        ((CameraGridObjectImpl)GridObjectVM.GridObject).SetFramerate(new Camera.CamSettings<int>((int)fps, (int)fps, (int)fps), new Camera.CamSettings<StreamingMode>(default(StreamingMode), default(StreamingMode), default(StreamingMode)));
                    }
                    
                }
                else
                {
                    //Update classification since we are still connected to a camera (probably just changed classification)
                    int classification = ((AnalyticsDevice)this.LayerHeavyweightEntity).VideoClassification;
                    ((CameraGridObjectImpl)GridObjectVM.GridObject).SetAlternativeVideoClassification(classification);
                    // The reused view model is selected again so the grid keeps updating.
                    GridObjectVM.IsSelected = true;

                    // We need to set the framerate to the framerate of the underlying engine instance manually
                    long fps = ((AnalyticsDevice)this.LayerHeavyweightEntity).CameraFPS;
                    ((CameraGridObjectImpl)GridObjectVM.GridObject).SetFramerate(new Camera.CamSettings<int>((int)fps, (int)fps, (int)fps), new Camera.CamSettings<StreamingMode>(default(StreamingMode), default(StreamingMode), default(StreamingMode)));
                }

                // The as-cast skips the show step when no camera view model exists.
                var cameraRVM = GridObjectVM as CameraGridObjectViewModel;
                if (cameraRVM != null)
                {
                    cameraRVM.OnGridObjectShow();

                    // Tracking data is only switched on when it is off.
                    if (!((ICameraGridObject)cameraRVM.GridObject).ShowTrackingData)
                        ((ICameraGridObject)cameraRVM.GridObject).ShowTrackingData = true;
                }
                //Subscribe to the eventagent
                InstallationManager.GetInstance().GetInstallation(LayerHeavyweightEntity.InstallationID).EventAgent.HeavyweightEventReceived -= EventAgent_HeavyweightEventReceived;
                // Removing the handler before adding it keeps it attached once, even though Init
                // already subscribed it.
                InstallationManager.GetInstance().GetInstallation(LayerHeavyweightEntity.InstallationID).EventAgent.HeavyweightEventReceived += EventAgent_HeavyweightEventReceived;
            }
        }

        /// <summary>
        /// Hides the camera view and detaches the event handler; PageShow attaches it again.
        /// </summary>
        public override void PageHide()
        {
            base.PageHide();

            if (GridObjectVM != null)
                GridObjectVM.OnGridObjectHide();
            // Events are not processed while the page is hidden.
            DeregisterFromEventAgent();
        }

        /// <summary>
        /// Arrows are stored in absolute view coordinates, so a size change rebuilds them from the
        /// relative shapes.
        /// </summary>
        private void ShapeDrawingVideoImageSizeChangedEvent()
        {
            this._metaShapes.Clear();
            UpdateTripwireArrowDirections();
            ShowMetaShapes();
        }

        #region Event handler

        /// <summary>
        /// Stores a newly drawn rectangle into the minimum filter. The drawing view model must hold
        /// exactly one shape whose first three points run top-left, top-right, bottom-right, the
        /// same order the show handler uses. Example: (0.1, 0.2), (0.4, 0.2), (0.4, 0.6) gives a
        /// Rect at (0.1, 0.2) with width 0.3 and height 0.4.
        /// </summary>
        private void UpdateEntityMinSizeFilter()
        {
            if (Rule is VideoAnalysisRuleOV6)
            {
                VideoAnalysisRuleOV6 rule = Rule as VideoAnalysisRuleOV6;
                UniversalShapeCollection shapes = this.ShapeDrawingVM.GetRelativeShapes();
                // Any other shape count returns without touching the filter.
                if (shapes.Count != 1)
                    return; // Should actually contain exactly one elements at this point
                UniversalShape shape = shapes[0];
                // Width comes from the first two points and height from the second and third, so
                // the point order of the rectangle matters.
                double X = shape.Points[0].X;
                double Y = shape.Points[0].Y;
                double width = shape.Points[1].X - shape.Points[0].X;
                double height = shape.Points[2].Y - shape.Points[1].Y;
                Rect r = new Rect(X, Y, width, height);

                // Foreground modes write NearRectangle and background modes FarRectangle; other
                // modes leave the filter unchanged.
                if (CurrentDrawingMode == VcaRuleDrawingMode.FILTER_MIN_FOREGROUND)
                {
                    rule.MinimumFilter.NearRectangle = r;
                }
                else if (CurrentDrawingMode == VcaRuleDrawingMode.FILTER_MIN_BACKGROUND)
                {
                    rule.MinimumFilter.FarRectangle = r;
                }
            }
        }

        /// <summary>
        /// Same calculation as UpdateEntityMinSizeFilter, applied to the maximum filter.
        /// </summary>
        private void UpdateEntityMaxSizeFilter()
        {
            if (Rule is VideoAnalysisRuleOV6)
            {
                VideoAnalysisRuleOV6 rule = Rule as VideoAnalysisRuleOV6;
                UniversalShapeCollection shapes = this.ShapeDrawingVM.GetRelativeShapes();
                if (shapes.Count != 1)
                    return; // Should actually contain exactly one elements at this point
                UniversalShape shape = shapes[0];
                double X = shape.Points[0].X;
                double Y = shape.Points[0].Y;
                double width = shape.Points[1].X - shape.Points[0].X;
                double height = shape.Points[2].Y - shape.Points[1].Y;
                Rect r = new Rect(X, Y, width, height);

                if (CurrentDrawingMode == VcaRuleDrawingMode.FILTER_MAX_FOREGROUND)
                {
                    rule.MaximumFilter.NearRectangle = r;
                }
                else if (CurrentDrawingMode == VcaRuleDrawingMode.FILTER_MAX_BACKGROUND)
                {
                    rule.MaximumFilter.FarRectangle = r;
                }
            }
        }

        /// <summary>
        /// Shows the stored minimum-filter rectangles instead of the rule shapes. Deleting is
        /// disabled, the canvas is cleared and perspectival drawing is enabled; rectangles still at
        /// their default all-zero value are not drawn.
        /// </summary>
        private void FilterForMinimumSizeShowCommandHandler()
        {
            // The flag change is followed by FireCanExecuteChanged on both delete commands so
            // their buttons update.
            _canDelete = false;
            DeleteShapeCommand.FireCanExecuteChanged();
            DeleteAllShapesCommand.FireCanExecuteChanged();
            ShapeDrawingVM.ClearElements();
            // Rule shape editing turns this back off in PictureBoxEditShapeCommandHandler.
            ShapeDrawingVM.IsPerspectivalDrawingEnabled = true;

            // Get corresponding rectangles from entity
            if (Rule is VideoAnalysisRuleOV6)
            {
                VideoAnalysisRuleOV6 rule = Rule as VideoAnalysisRuleOV6;
                Rect r = rule.MinimumFilter.NearRectangle;

                // Corners are listed clockwise from top-left, matching the order
                // UpdateEntityMinSizeFilter reads back.
                UniversalShape nearRectangle = new UniversalShape(ShapeType.RECTANGLE, new Point[] { r.TopLeft, r.TopRight, r.BottomRight, r.BottomLeft });
                // A rectangle whose corners are all at (0, 0) has never been drawn and is skipped.
                if (!IsCleanShape(nearRectangle))
                {
                    ShapeDrawingVM.AddRelativeShapeToBeDrawn(nearRectangle, FilterForMinMaxForegroundColor);
                }

                r = rule.MinimumFilter.FarRectangle;

                UniversalShape farRectangle = new UniversalShape(ShapeType.RECTANGLE, new Point[] { r.TopLeft, r.TopRight, r.BottomRight, r.BottomLeft });
                if (!IsCleanShape(farRectangle))
                {
                    ShapeDrawingVM.AddRelativeShapeToBeDrawn(farRectangle, FilterForMinMaxBackgroundColor);
                }
            }
        }

        /// <summary>
        /// Each edit handler disables deleting, sets the filter mode before clearing the canvas,
        /// picks the pen color and starts rectangle drawing; the shape-added handler then stores
        /// the result.
        /// </summary>
        private void FilterForMinimumSizeEditForegroundCommandHandler()
        {
            _canDelete = false;
            DeleteShapeCommand.FireCanExecuteChanged();
            DeleteAllShapesCommand.FireCanExecuteChanged();
            // The mode is set before drawing starts so the shape-added handler knows where to
            // store the finished rectangle.
            CurrentDrawingMode = VcaRuleDrawingMode.FILTER_MIN_FOREGROUND;
            ShapeDrawingVM.ClearElements();
            ShapeDrawingVM.CurrentShapeColor = this.FilterForMinMaxForegroundColor;
            ShapeDrawingVM.SetCurrentDrawingMode(ShapeType.RECTANGLE);
        }

        private void FilterForMinimumSizeEditBackgroundCommandHandler()
        {
            _canDelete = false;
            DeleteShapeCommand.FireCanExecuteChanged();
            DeleteAllShapesCommand.FireCanExecuteChanged();
            CurrentDrawingMode = VcaRuleDrawingMode.FILTER_MIN_BACKGROUND;
            ShapeDrawingVM.ClearElements();
            ShapeDrawingVM.CurrentShapeColor = this.FilterForMinMaxBackgroundColor;
            ShapeDrawingVM.SetCurrentDrawingMode(ShapeType.RECTANGLE);
        }

        /// <summary>
        /// Same steps as the minimum-filter display, applied to the maximum filter.
        /// </summary>
        private void FilterForMaximumSizeShowCommandHandler()
        {
            _canDelete = false;
            DeleteShapeCommand.FireCanExecuteChanged();
            DeleteAllShapesCommand.FireCanExecuteChanged();
            ShapeDrawingVM.ClearElements();
            ShapeDrawingVM.IsPerspectivalDrawingEnabled = true;

            // Get corresponding rectangles from entity
            if (Rule is VideoAnalysisRuleOV6)
            {
                VideoAnalysisRuleOV6 rule = Rule as VideoAnalysisRuleOV6;
                Rect r = rule.MaximumFilter.NearRectangle;

                UniversalShape nearRectangle = new UniversalShape(ShapeType.RECTANGLE, new Point[] { r.TopLeft, r.TopRight, r.BottomRight, r.BottomLeft });
                if (!IsCleanShape(nearRectangle))
                {
                    // The maximum-filter display uses fixed purple and yellow colors rather than
                    // the foreground and background properties.
                    ShapeDrawingVM.AddRelativeShapeToBeDrawn(nearRectangle, Colors.Purple);
                }

                r = rule.MaximumFilter.FarRectangle;

                UniversalShape farRectangle = new UniversalShape(ShapeType.RECTANGLE, new Point[] { r.TopLeft, r.TopRight, r.BottomRight, r.BottomLeft });
                if (!IsCleanShape(farRectangle))
                {
                    ShapeDrawingVM.AddRelativeShapeToBeDrawn(farRectangle, Colors.Yellow);
                }
            }
        }

        /// <summary>
        /// The maximum-filter edit handlers reuse the same foreground and background colors as the
        /// minimum filter.
        /// </summary>
        private void FilterForMaximumSizeEditForegroundCommandHandler()
        {
            _canDelete = false;
            DeleteShapeCommand.FireCanExecuteChanged();
            DeleteAllShapesCommand.FireCanExecuteChanged();
            CurrentDrawingMode = VcaRuleDrawingMode.FILTER_MAX_FOREGROUND;
            ShapeDrawingVM.ClearElements();
            ShapeDrawingVM.CurrentShapeColor = this.FilterForMinMaxForegroundColor;
            ShapeDrawingVM.SetCurrentDrawingMode(ShapeType.RECTANGLE);
        }

        private void FilterForMaximumSizeEditBackgroundCommandHandler()
        {
            _canDelete = false;
            DeleteShapeCommand.FireCanExecuteChanged();
            DeleteAllShapesCommand.FireCanExecuteChanged();
            CurrentDrawingMode = VcaRuleDrawingMode.FILTER_MAX_BACKGROUND;
            ShapeDrawingVM.ClearElements();
            ShapeDrawingVM.CurrentShapeColor = this.FilterForMinMaxBackgroundColor;
            ShapeDrawingVM.SetCurrentDrawingMode(ShapeType.RECTANGLE);
        }

        /// <summary>
        /// Returns true when every point is at (0, 0), which is what a default Rect produces, and
        /// also for a shape with no points. Example: a Rect at (0, 0) with width 0.2 has top-right
        /// corner (0.2, 0), so it is not clean.
        /// </summary>
        Boolean IsCleanShape(UniversalShape shape)
        {
            Boolean isCleanShape = true;
            foreach (Point point in shape.Points)
            {
                // One non-zero coordinate in any point is enough to mark the shape as drawn.
                if (point.X != 0 || point.Y != 0)
                {
                    if (isCleanShape == true)
                        isCleanShape = false;
                }
            }
            return isCleanShape;
        }

        /// <summary>
        /// Rebuilds the cache from copies of the drawing view model's relative shapes, so later
        /// changes to the drawn elements do not alter the cached geometry.
        /// </summary>
        private void UpdateCachedRuleShapes()
        {
            _ruleShapesCache.Clear();
            foreach (var shape in this.ShapeDrawingVM.GetRelativeShapes())
            {
                this._ruleShapesCache.Add(shape.CreateCopy());
            }
        }

        #region TripWire Helper

        /// <summary>
        /// This function displays all the shapes of the rule.
        /// </summary>
        private void ShowRuleShapes()
        {
            // Redraws the cached rule shapes and their arrows only while shape editing is
            // supported and the drawing view model exists; the selection flag is cleared because
            // the canvas is rebuilt.
            if (this.SupportsShapeEditing && this.ShapeDrawingVM != null)
            {
                IsShapeSelected = false;
                ShapeDrawingVM.ClearElements();
                foreach (UniversalShape shape in _ruleShapesCache)
                {
                    //create a copy so the previous shape stays clean!
                    UniversalShape shapeCopy = new UniversalShape(shape.Type, shape.Points);
                    shapeCopy.ID = shape.ID;
                    this.ShapeDrawingVM.AddRelativeShapeToBeDrawn(shapeCopy);
                }

                // Arrows are rebuilt after the shapes because they are computed from the shapes
                // just added.
                _metaShapes.Clear();
                this.ShapeDrawingVM.ClearMetaShapes();
                UpdateTripwireArrowDirections();
                ShowMetaShapes();

                // Returning to rule shapes ends any filter view, so deleting is enabled again.
                _canDelete = true;
                DeleteShapeCommand.FireCanExecuteChanged();
                DeleteAllShapesCommand.FireCanExecuteChanged();
            }
        }

        /// <summary>
        /// Arrows are added as fixed overlays that can be neither dragged nor resized.
        /// </summary>
        private void ShowMetaShapes()
        {
            foreach (Shape element in _metaShapes)
            {
                // The attached canvas properties are set before adding, so the arrows are locked
                // from the moment they appear.
                DragEnabledContainerCanvas.SetCanItemBeDragged(element, false);
                DragEnabledContainerCanvas.SetCanItemBeResized(element, false);
                this.ShapeDrawingVM.AddElement(element);
            }
        }
        #endregion

        /// <summary>
        /// Sets the delete flag and redraws the rule shapes, leaving any filter view.
        /// </summary>
        private void PictureBoxShowRuleShapesCommandHandler()
        {
            _canDelete = true;
            ShowRuleShapes();
        }

        /// <summary>
        /// The drawing view model raises OnElementDeleted, handled by
        /// ShapeDrawingViewModel_OnShapeDeleted, which updates the cache.
        /// </summary>
        private void PictureBoxDeleteShapeCommandHandler()
        {
            this.ShapeDrawingVM.DeleteSelectedShape();
        }

        /// <summary>
        /// Deleting all shapes also goes through the drawing view model's delete event.
        /// </summary>
        private void PictureBoxDeleteAllShapesCommandHandler()
        {
            this.ShapeDrawingVM.DeleteAllShapes();
        }

        /// <summary>
        /// Handles every finished shape according to CurrentDrawingMode. Rule shapes refresh the
        /// cache, commands, arrows and adding limits; filter rectangles are stored in the rule and
        /// both rectangles of that filter are shown again. Afterwards the mode returns to NONE, the
        /// page is marked modified and hidden elements become visible again.
        /// </summary>
        private void ShapeDrawingViewModel_OnShapeAdded(object sender)
        {
            switch (CurrentDrawingMode)
            {
                case VcaRuleDrawingMode.RULE_SHAPE:
                    {
                        // The cache is refreshed first so the command predicates and arrows below
                        // see the new shape.
                        UpdateCachedRuleShapes();
                        DeleteAllShapesCommand.FireCanExecuteChanged();
                        PictureBoxShowRuleShapesCommand.FireCanExecuteChanged();
                        _metaShapes.Clear();
                        this.ShapeDrawingVM.ClearMetaShapes();
                        UpdateTripwireArrowDirections();
                        ShowMetaShapes();

                        if (RuleType == VcaRuleBaseType.Tripwire)
                        {
                            // Example: on a person counter layer the limit is 1, so the first line
                            // disables adding and stops drawing; on other layers this happens
                            // after the second line.
                            if (ShapeDrawingVM.ShapeCount >= _supportedNumberOfTripwires)
                            {
                                IsTripwireAddingEnabled = false;
                                ShapeDrawingVM.SetCurrentDrawingMode(ShapeType.NONE);
                            }

                            // A second line reveals the two-tripwire parameters.
                            if (ShapeDrawingVM.ShapeCount > 1)
                            {
                                ShowDoubleTripwireProperties = true;
                            }
                            else
                            {
                                ShowDoubleTripwireProperties = false;
                            }
                        }
                        else if (RuleType == VcaRuleBaseType.Aoi)
                        {
                            IsAoiAddingEnabled = false;
                        }
                    }
                    break;
                // Each filter case stores the rectangle, then redraws the stored rectangles of
                // that filter through its show handler.
                case VcaRuleDrawingMode.FILTER_MIN_FOREGROUND:
                    UpdateEntityMinSizeFilter();
                    FilterForMinimumSizeShowCommandHandler();
                    break;
                case VcaRuleDrawingMode.FILTER_MIN_BACKGROUND:
                    UpdateEntityMinSizeFilter();
                    FilterForMinimumSizeShowCommandHandler();
                    break;
                case VcaRuleDrawingMode.FILTER_MAX_FOREGROUND:
                    UpdateEntityMaxSizeFilter();
                    FilterForMaximumSizeShowCommandHandler();
                    break;
                case VcaRuleDrawingMode.FILTER_MAX_BACKGROUND:
                    UpdateEntityMaxSizeFilter();
                    FilterForMaximumSizeShowCommandHandler();
                    break;
            }

            // Going from RULE_SHAPE to NONE also stops drawing in the view model through the
            // CurrentDrawingMode setter; the explicit call covers the filter modes.
            CurrentDrawingMode = VcaRuleDrawingMode.NONE;
            ShapeDrawingVM.SetCurrentDrawingMode(ShapeType.NONE);
            // Every finished shape marks the page modified, even with mode NONE.
            Modified(this, new EventArgs());
            // Makes elements visible again after PictureBoxEditShapeCommandHandler hid them for
            // polygon drawing.
            this.ShapeDrawingVM.ShowElements();
        }

        /// <summary>
        /// Rebuilds the cache from the remaining shapes, redraws them with arrows and re-enables
        /// adding where the limit allows.
        /// </summary>
        private void ShapeDrawingViewModel_OnShapeDeleted(object sender)
        {
            // The cache is refreshed before ShowRuleShapes, which draws from the cache.
            UpdateCachedRuleShapes();
            ShowRuleShapes();
            PictureBoxShowRuleShapesCommand.FireCanExecuteChanged();
            if (RuleType == VcaRuleBaseType.Tripwire)
            {
                // Example: on a two-line layer, deleting one of two lines leaves one, below the
                // limit, so adding is enabled again and the two-tripwire parameters are hidden.
                if (this.ShapeDrawingVM.ShapeCount < _supportedNumberOfTripwires)
                {
                    IsTripwireAddingEnabled = true;
                }

                if (this.ShapeDrawingVM.ShapeCount < 2)
                {
                    ShowDoubleTripwireProperties = false;
                }
            }
            else if (RuleType == VcaRuleBaseType.Aoi)
            {
                IsAoiAddingEnabled = true;
            }
            Modified(this, new EventArgs());
        }

        /// <summary>
        /// This method is called when a user clicks on one of the picturebox toggle buttons. It prepares the drawing of the shapes on the engine, so that
        /// each clicking event is mapped to a single shape.
        /// </summary>
        /// <param name="type"></param>
        private void PictureBoxEditShapeCommandHandler(ShapeType type)
        {
            // Starts drawing a rule shape of the given type. Perspectival drawing is turned off
            // and the cached shapes are redrawn, which also leaves any filter view; lines and
            // multilines keep the existing shapes visible, while other types hide them until the
            // shape-added handler shows them again.
            this.ShapeDrawingVM.IsPerspectivalDrawingEnabled = false;
            ShowRuleShapes();
            // Line and multiline drawing keep the shapes on screen; every other type, here the
            // area polygon, hides them.
            switch (type)
            {
                case ShapeType.LINE:
                case ShapeType.MULTILINE:
                    {
                        break;
                    }
                default:
                    {
                        this.ShapeDrawingVM.HideElements();
                    }
                    break;
            }


            // The view model's mode is set before the page's mode; moving from NONE to RULE_SHAPE
            // does not touch the view model in the CurrentDrawingMode setter, so this call is what
            // starts drawing.
            this.ShapeDrawingVM.SetCurrentDrawingMode(type);
            CurrentDrawingMode = VcaRuleDrawingMode.RULE_SHAPE;
        }
        #endregion
    }
}
