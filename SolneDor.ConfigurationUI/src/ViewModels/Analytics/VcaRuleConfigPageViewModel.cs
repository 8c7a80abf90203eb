/*
 * Backs the WPF configuration page for one video analysis rule. It loads the rule's settings into
 * dependency properties, lets the user draw the rule's area or tripwires and the size-filter
 * rectangles on an overlay over the camera view, and writes the values back into the rule. Init
 * must run before the page is used, because it creates the shape drawing view model, the commands
 * and the option lists. UpdateViewModel copies rule to page and ends in UpdateGUI, which picks the
 * visible parameter groups for the rule type; UpdateEntity copies page to rule. The cached rule
 * shapes are read by the canvas redraw, the arrow markers and the save code alike.
 */
namespace SolneDor.ConfigurationUI.ViewModels.Analytics
{
	using SolneDor.Base;
    using SolneDor.BusinessLogic;
    using SolneDor.BusinessLogic.Camera;
    using SolneDor.BusinessLogic.HeavyweightEntities;
    using SolneDor.Controls;
    using SolneDor.Controls.Archive;
    using SolneDor.Controls.ViewModels.Configuration;
    using SolneDor.Media;
    using SolneDor.TextResources;
    using SolneDor.Media.GridObjects;
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Collections.ObjectModel;
    using global::System.Linq;
    using global::System.Threading.Tasks;
    using global::System.Windows;
    using global::System.Windows.Controls;
    using global::System.Windows.Input;
    using global::System.Windows.Media;
    using global::System.Windows.Shapes;
    using VideoAnalysisRuleOV6 = SolneDor.BusinessLogic.HeavyweightEntities.VideoAnalysisRuleOV6;

    /// <summary>
    /// Most page values are dependency properties whose metadata callbacks route changes to
    /// OnPagePropertyChanged from the base class. IgnoreModified is held true while the
    /// constructor, Init and UpdateViewModel set many properties in a row.
    /// </summary>
    public class VcaRuleConfigPageViewModel : ConfigPageViewModel
    {
        #region dependency properties

        /// <summary>
        /// Private registration with no metadata, so the value starts as null and changes raise no
        /// callback. PageShow creates the camera view on demand, and PageHide and Dispose reach it
        /// through the null-conditional operator.
        /// </summary>
        private static readonly DependencyProperty GridObjectVMProperty = DependencyProperty.Register("GridObjectVM", typeof(GridObjectViewModel), typeof(VcaRuleConfigPageViewModel));

        /// <summary>
        /// EventOccurred Dependency Property
        /// </summary>
        public static readonly DependencyProperty EventOccurredProperty = DependencyProperty.Register("EventOccurred", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(false));

        /// <summary>
        /// Name Dependency Property
        /// </summary>
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata("", OnPagePropertyChanged));

        /// <summary>
        /// SupportsCounterReset Dependency Property
        /// </summary>
        public static readonly DependencyProperty SupportsCounterResetProperty = DependencyProperty.Register("SupportsCounterReset", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(false));

        /// <summary>
        /// RuleType Dependency Property
        /// </summary>
        public static readonly DependencyProperty RuleTypeProperty = DependencyProperty.Register("RuleType", typeof(VcaRuleBaseType), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(VcaRuleBaseType.eUnknown));

        /// <summary>
        /// HumanChecked Dependency Property
        /// </summary>
        public static readonly DependencyProperty HumanCheckedProperty = DependencyProperty.Register("HumanChecked", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(false, OnTargetTypeChanged));

        /// <summary>
        /// VehicleChecked Dependency Property
        /// </summary>
        public static readonly DependencyProperty VehicleCheckedProperty = DependencyProperty.Register("VehicleChecked", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(false, OnTargetTypeChanged));

        /// <summary>
        /// UnknownChecked Dependency Property
        /// </summary>
        public static readonly DependencyProperty UnknownCheckedProperty = DependencyProperty.Register("UnknownChecked", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(false, OnTargetTypeChanged));

        /// <summary>
        /// AnyChecked Dependency Property
        /// </summary>
        public static readonly DependencyProperty AnyCheckedProperty = DependencyProperty.Register("AnyChecked", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(false, OnTargetTypeChanged));

        /// <summary>
        /// These detail flags start true, unlike the supported-parameter group further down.
        /// ResetPropertiesForSupportedElements restores them to true before each PrepareGui method
        /// switches off the ones a rule type does not offer.
        /// </summary>
        public static readonly DependencyProperty SupportsTargetIsLeftBehindProperty = DependencyProperty.Register("SupportsTargetIsLeftBehind", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(true));

        public static readonly DependencyProperty SupportsTargetLoitersProperty = DependencyProperty.Register("SupportsTargetLoiters", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(true));

        public static readonly DependencyProperty SupportsParameterCrossingOrderProperty = DependencyProperty.Register("SupportsParameterCrossingOrder", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(true));

        public static readonly DependencyProperty SupportsParameterSecondDirectionProperty = DependencyProperty.Register("SupportsParameterSecondDirection", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(true));

        public static readonly DependencyProperty SupportsParameterDurationProperty = DependencyProperty.Register("SupportsParameterDuration", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(true));

        /// <summary>
        /// Default 30. It is read from the tripwire description's Duration and written back only
        /// when the cache holds two tripwires. With a single tripwire, the description keeps
        /// whatever Duration a new VcaRuleBaseTripWire starts with.
        /// </summary>
        public static readonly DependencyProperty ParameterDurationProperty = DependencyProperty.Register("ParameterDuration", typeof(int), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(30, OnPagePropertyChanged));

        /// <summary>
        /// Both direction selections share OnTripwireDirectionChanged, which redraws the arrow
        /// markers. They stay null until InitTripwireDirectionsAndCrossingOrderBindings selects the
        /// Any entry for both.
        /// </summary>
        public static readonly DependencyProperty SelectedFirstTripwireDirectionProperty = DependencyProperty.Register("SelectedFirstTripwireDirection", typeof(Tuple<VcaTripwireDirection, string>), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(OnTripwireDirectionChanged));

        public static readonly DependencyProperty SelectedSecondTripwireDirectionProperty = DependencyProperty.Register("SelectedSecondTripwireDirection", typeof(Tuple<VcaTripwireDirection, string>), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(OnTripwireDirectionChanged));

        /// <summary>
        /// Crossing-order selection; Init starts it at the Any entry. UpdateEntityForOV6 writes it
        /// for one or two tripwires, while PrepareGuiForTripwireOV6 enables the control only on
        /// channels that allow two lines.
        /// </summary>
        public static readonly DependencyProperty SelectedTripwireCrossingDirectionProperty = DependencyProperty.Register("SelectedTripwireCrossingDirection", typeof(Tuple<VcaTripwireOrder, string>), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Start times for the loitering and left-behind triggers, default 30.
        /// UpdateViewModelForOV6 casts the rule's StartTime to int when loading. UpdateEntityForOV6
        /// writes the value into a new description of the matching trigger subclass.
        /// </summary>
        public static readonly DependencyProperty AdditionalParameterLoiteringAfterProperty = DependencyProperty.Register("AdditionalParameterLoiteringAfter", typeof(int), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(30, OnPagePropertyChanged));

        public static readonly DependencyProperty AdditionalParameterLeftBehindSinceProperty = DependencyProperty.Register("AdditionalParameterLeftBehindSince", typeof(int), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(30, OnPagePropertyChanged));

        /// <summary>
        /// Turned off when the whole-frame view is chosen, which also forces the ground plane;
        /// choosing a section view turns it back on.
        /// </summary>
        public static readonly DependencyProperty IsPlaneTypeSelectionEnabledProperty = DependencyProperty.Register("IsPlaneTypeSelectionEnabled", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(true));

        public static readonly DependencyProperty SelectedAoiPlaneTypeProperty = DependencyProperty.Register("SelectedAoiPlaneType", typeof(Tuple<VcaPlaneType, string>), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Uses OnViewTypeChanged rather than the plain page callback, so a view change also
        /// reshapes the page for OV6 rules. A whole-frame view clears the canvas and disables shape
        /// editing.
        /// </summary>
        public static readonly DependencyProperty SelectedAoiViewTypeProperty = DependencyProperty.Register("SelectedAoiViewType", typeof(Tuple<VcaViewType, string>), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(OnViewTypeChanged));

        /// <summary>
        /// Both size-filter switches share OnFilterForMinMaxEnabledChanged. That callback redraws
        /// the rule shapes when shape editing is supported, which replaces any filter rectangles
        /// currently on the canvas.
        /// </summary>
        public static readonly DependencyProperty FilterForMinimumSizeIsEnabledProperty = DependencyProperty.Register("FilterForMinimumSizeIsEnabled", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(false, OnFilterForMinMaxEnabledChanged));

        /// <summary>
        /// Default colors for the far (background) and near (foreground) filter rectangles. The
        /// minimum-size show view and all four edit modes use them, while the maximum-size show
        /// view draws purple and yellow instead.
        /// </summary>
        public static readonly DependencyProperty FilterForMinMaxBackgroundColorProperty = DependencyProperty.Register("FilterForMinMaxBackgroundColor", typeof(Color), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(Color.FromRgb(255, 231, 0)));

        public static readonly DependencyProperty FilterForMinMaxForegroundColorProperty = DependencyProperty.Register("FilterForMinMaxForegroundColor", typeof(Color), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(Color.FromRgb(125, 31, 105)));

        public static readonly DependencyProperty FilterForMaximumSizeIsEnabledProperty = DependencyProperty.Register("FilterForMaximumSizeIsEnabled", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(false, OnFilterForMinMaxEnabledChanged));

        /// <summary>
        /// Registered under the CLR property's name AdditionalFilterSalienceIsEnabled, though the
        /// field name spells it differently. UpdateEntityForOV6 maps it to the rule's
        /// UseShapeDirectionFilter.
        /// </summary>
        public static readonly DependencyProperty AdditionalFiltersSalienceIsEnabledProperty = DependencyProperty.Register("AdditionalFilterSalienceIsEnabled", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(false, OnPagePropertyChanged));

        public static readonly DependencyProperty AdditionalFilterMaximumSizeChangeIsEnabledProperty = DependencyProperty.Register("AdditionalFilterMaximumSizeChangeIsEnabled", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(false, OnPagePropertyChanged));

        /// <summary>
        /// A whole-number percentage. UpdateEntityForOV6 stores value / 100 as MaxSizeRatio, so 25
        /// becomes 0.25, and loading multiplies the ratio by 100 again.
        /// </summary>
        public static readonly DependencyProperty AdditionalFilterMaximumSizeChangeProperty = DependencyProperty.Register("AdditionalFilterMaximumSizeChange", typeof(int), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(0, OnPagePropertyChanged));

        /// <summary>
        /// Counting values shared by the occupancy and dwell triggers. The flag maps to DataOnly
        /// and the amount (default 1) to NumberOfPeople. The time (default 10) maps to
        /// OccupancyTime or DwellDuration.
        /// </summary>
        public static readonly DependencyProperty CountingOnlyIsEnabledProperty = DependencyProperty.Register("CountingOnlyIsEnabled", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(false, OnPagePropertyChanged));

        public static readonly DependencyProperty CountingOnlyAmountProperty = DependencyProperty.Register("CountingOnlyAmount", typeof(int), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(1, OnPagePropertyChanged));

        public static readonly DependencyProperty CountingOnlyLoiteringTimeProperty = DependencyProperty.Register("CountingOnlyLoiteringTime", typeof(int), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(10, OnPagePropertyChanged));

        /// <summary>
        /// Occupancy mode and time selections. InitOccupancyModeAndTimeBindings starts them at
        /// atLeast and Any, and the dwell trigger reuses both for its own type and time fields.
        /// </summary>
        public static readonly DependencyProperty SelectedCountingOccupancyModeProperty = DependencyProperty.Register("SelectedCountingOccupancyMode", typeof(Tuple<VcaCountingOccupancyType, string>), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        public static readonly DependencyProperty SelectedCountingOccupancyTimeProperty = DependencyProperty.Register("SelectedCountingOccupancyTime", typeof(Tuple<VcaCountingOccupancyTime, string>), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Cleared for scene-change rules by PrepareGuiForSceneChangeOV6 and set again by
        /// ResetPropertiesForSupportedElements.
        /// </summary>
        public static readonly DependencyProperty SupportsShapeVisualizingProperty = DependencyProperty.Register("SupportsShapeVisualizing", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(true));

        /// <summary>
        /// While false, ShowRuleShapes does nothing. OnViewTypeChangedOV6 clears it for the
        /// whole-frame view and sets it again for a section.
        /// </summary>
        public static readonly DependencyProperty SupportsShapeEditingProperty = DependencyProperty.Register("SupportsShapeEditing", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(true));

        /// <summary>
        /// Gates the drawing buttons. Tripwire adding turns off once the canvas holds
        /// _supportedNumberOfTripwires shapes, and AOI adding once one area exists;
        /// ShapeDrawingViewModel_OnShapeDeleted re-enables both.
        /// </summary>
        public static readonly DependencyProperty IsTripwireAddingEnabledProperty = DependencyProperty.Register("IsTripwireAddingEnabled", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(true));

        public static readonly DependencyProperty IsAoiAddingEnabledProperty = DependencyProperty.Register("IsAoiAddingEnabled", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(true));

        /// <summary>
        /// Scene-change selection. InitSceneChangeTypes starts it at the Any entry, and
        /// UpdateEntityForOV6 writes it into a new VcaRuleBaseSceneChange.
        /// </summary>
        public static readonly DependencyProperty SelectedSceneChangeTypeProperty = DependencyProperty.Register("SelectedSceneChangeType", typeof(Tuple<VcaSceneChangeTypes, string>), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        #region supported parameters Properties

        /// <summary>
        /// Unlike the detail flags above, these start false. The PrepareGui methods switch on the
        /// groups that the current rule type, trigger and channel support.
        /// </summary>
        public static readonly DependencyProperty SupportsSceneChangeProperty = DependencyProperty.Register("SupportsSceneChange", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(false));

        public static readonly DependencyProperty SupportsTripwireParametersProperty = DependencyProperty.Register("SupportsTripwireParameters", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(false));

        public static readonly DependencyProperty SupportsAoiParametersProperty = DependencyProperty.Register("SupportsAoiParameters", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(false));

        public static readonly DependencyProperty SupportsFilterForMinimumSizeProperty = DependencyProperty.Register("SupportsFilterForMinimumSize", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(false));

        public static readonly DependencyProperty SupportsFilterForMaximumSizeProperty = DependencyProperty.Register("SupportsFilterForMaximumSize", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(false));

        public static readonly DependencyProperty SupportsCountingParametersProperty = DependencyProperty.Register("SupportsCountingParameters", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(false));

        public static readonly DependencyProperty SupportsDisplayCountingDataInLiveModeProperty = DependencyProperty.Register("SupportsDisplayCountingDataInLiveMode", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(false));

        public static readonly DependencyProperty SupportsAdditionalFiltersProperty = DependencyProperty.Register("SupportsAdditionalFilters", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(false));

        public static readonly DependencyProperty SupportsTestingWithArchiveDataProperty = DependencyProperty.Register("SupportsTestingWithArchiveData", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(false));

        public static readonly DependencyProperty CameraViewTypeProperty = DependencyProperty.Register("CameraViewType", typeof(VCACameraViewType), typeof(VcaRuleConfigPageViewModel));

        /// <summary>
        /// Localized label for the rule type. UpdateViewModel sets it for AOI, tripwire, misc and
        /// scene-change rules; other types keep the previous text.
        /// </summary>
        public static readonly DependencyProperty RuleTypeNameProperty = DependencyProperty.Register("RuleTypeName", typeof(string), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(""));

        /// <summary>
        /// Set when more than one tripwire exists. It is recomputed on load and after each shape is
        /// added or deleted.
        /// </summary>
        public static readonly DependencyProperty ShowDoubleTripwirePropertiesProperty = DependencyProperty.Register("ShowDoubleTripwireProperties", typeof(bool), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(false));

        #endregion

        /// <summary>
        /// Says which target the next finished drawing belongs to.
        /// ShapeDrawingViewModel_OnShapeAdded branches on it and then resets it to NONE.
        /// </summary>
        private VcaRuleDrawingMode _currentDrawingModeProperty;

        /// <summary>
        /// Two line colors handed to the drawing view model as its LineColorsList in
        /// InitShapeDrawingViewModel.
        /// </summary>
        private List<Color> _tripwireLinesColorList;

        #endregion

        /// <summary>
        /// Overlay whose DataContext is this page. Init creates it, and PageShow places it on the
        /// on-screen display of a newly created camera view.
        /// </summary>
        private UserControl _shapeDrawingOverlayControl;

        /// <summary>
        /// Creates empty option collections before Init fills them, so the later Clear and Add
        /// calls and the lookups in UpdateViewModelForOV6 work on existing collections.
        /// </summary>
        public VcaRuleConfigPageViewModel(VideoAnalysisRule rule) : base()
        {
            IgnoreModified = true;
            Rule = rule;
            RuleType = rule.RuleDescription.RuleBaseType;
            AoiPlaneTypesBinding = new ObservableCollection<Tuple<VcaPlaneType, string>>();
            AoiViewTypesBinding = new ObservableCollection<Tuple<VcaViewType, string>>();
            CountingOccupancyModesBinding = new ObservableCollection<Tuple<VcaCountingOccupancyType, string>>();
            CountingOccupancyTimesBinding = new ObservableCollection<Tuple<VcaCountingOccupancyTime, string>>();
            TripwireDirectionsBinding = new ObservableCollection<Tuple<VcaTripwireDirection, string>>();
            TripwireCrossingDirectionsBinding = new ObservableCollection<Tuple<VcaTripwireOrder, string>>();
            SceneChangeTypesBinding = new ObservableCollection<Tuple<VcaSceneChangeTypes, string>>();
            TriggerTypesBinding = new ObservableCollection<Tuple<string, VcaTriggerType>>();
            AccumulationTypes = new ObservableCollection<VcaTypeOfAccumulation>();
            // The caption starts as the rule's stored name; UpdateViewModel and UpdateEntity
            // refresh it later.
            PageCaption = Rule.RuleName;
            RuleType = Rule.RuleDescription.RuleBaseType;
            _tripwireLinesColorList = new List<Color>() { Colors.Blue, Colors.Aqua };
            IgnoreModified = false;
        }

        /// <summary>
        /// Disposes the camera view created by PageShow, if any, before the base cleanup.
        /// </summary>
        public override void Dispose()
        {
            GridObjectVM?.Dispose();
            base.Dispose();
        }

        public GridObjectViewModel GridObjectVM
        {
            get { return (GridObjectViewModel)GetValue(GridObjectVMProperty); }
            set { SetValue(GridObjectVMProperty, value); }
        }

        /// <summary>
        /// Prepares the page once. IgnoreModified is held true across the setup calls and set back
        /// to false before subscribing to installation events. The task from the base Init is
        /// returned.
        /// </summary>
        public override Task Init(IEntityAgent entityAgent, out Error error)
        {
            IgnoreModified = true;
            var task = base.Init(entityAgent, out error);
            // Picks the generic analytics channel by the layer entity's type;
            // ResetCounterCommandHandler resets counters through it.
            GenericChannel = GenericAnalyticsChannelFactory.GetGenericAnalyticsChannel(LayerLightweightEntity.Type);
            // ShapeDrawingVM and the commands come first. For an OV6 rule, the view-type selection
            // made in InitAoiPlaneAndViewTypeBindings runs OnViewTypeChangedOV6 and UpdateGUI, and
            // the ShowRuleShapes call inside UpdateGUI uses both.
            InitShapeDrawingViewModel();
            InitCommands();
            InitTripwireDirectionsAndCrossingOrderBindings();
            InitAoiPlaneAndViewTypeBindings();
            InitOccupancyModeAndTimeBindings();
            InitCapabilities();
            InitSceneChangeTypes();
            InitAccumulationTypes();
            IgnoreModified = false;

            // Subscribes to installation events so that a generic event can update EventOccurred;
            // PageHide unsubscribes and PageShow subscribes again.
            InstallationManager.GetInstance().GetInstallation(LayerHeavyweightEntity.InstallationID).EventAgent.HeavyweightEventReceived += EventAgent_HeavyweightEventReceived;

            // The overlay binds to this page; PageShow adds it to a newly created camera view's
            // on-screen display.
            _shapeDrawingOverlayControl = new ShapeDrawingOverlay() { DataContext = this };

            error = Error.OK;
            return task;
        }

        /// <summary>
        /// Handles the event when a event comes from the agent EventAgent
        /// </summary>
        /// <param name="evt"></param>
        private void EventAgent_HeavyweightEventReceived(HeavyweightEvent evt)
        {
            // Events may arrive on another thread. The handler re-enters itself through
            // Dispatcher.Invoke, which waits for the UI thread, and then returns so the body runs
            // only on the dispatcher thread.
            if (Dispatcher != null && !Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<HeavyweightEvent>(EventAgent_HeavyweightEventReceived), evt);
                return;
            }

            // Only generic events are considered, and the event's SourceID is compared with the
            // rule's TriggerID.
            if (evt.Type.Equals(EventType.TYPE_GENERIC))
            {
                if (evt.SourceID == Rule.TriggerID)
                {
                    EventOccurred = true;
                }

                EventOccurred = false;
            }
        }

        /// <summary>
        /// Counterpart of the subscriptions made in Init and PageShow; PageHide calls it.
        /// </summary>
        public void DeregisterFromEventAgent()
        {
            InstallationManager.GetInstance().GetInstallation(LayerHeavyweightEntity.InstallationID).EventAgent.HeavyweightEventReceived -= EventAgent_HeavyweightEventReceived;
        }

        /// <summary>
        /// Loads the page from the rule in this order: base values, then name, caption and type
        /// label, then the OV6 fields when the channel is a VideoAnalysis_OV_Channel, then the
        /// live-mode accumulation choice. UpdateGUI runs last so the visible groups match what was
        /// loaded.
        /// </summary>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            // IgnoreModified is held true for the whole load and set to false at the end. The
            // ignoreModified argument goes only to the base call.
            IgnoreModified = true;
            base.UpdateViewModel(entityAgent, ignoreModified);
            Name = Rule.RuleName;
            PageCaption = Rule.RuleName;
            switch (Rule.RuleDescription.RuleBaseType)
            {
                case VcaRuleBaseType.eAoi:
                    RuleTypeName = Resource1.Vca_RuleType_Aoi;
                    break;

                case VcaRuleBaseType.eTripWire:
                    RuleTypeName = Resource1.Vca_RuleType_Tripwire;
                    break;

                case VcaRuleBaseType.eMisc:
                    RuleTypeName = Resource1.Vca_RuleType_Misc;
                    break;

                case VcaRuleBaseType.eSceneChange:
                    RuleTypeName = Resource1.Vca_RuleType_SceneChange;
                    break;
            }
            if (AnalysisChannel is VideoAnalysis_OV_Channel)
            {
                UpdateViewModelForOV6();
            }

            SelectedLiveModeAccumulationType = Rule.TypeOfCountingAccumulationForLiveMode;
            UpdateGUI();

            IgnoreModified = false;
        }

        /// <summary>
        /// Refreshes the enabled state and name, then resets and reapplies the parameter groups for
        /// the rule type before redrawing the cached shapes. Misc and unknown types get no group
        /// changes.
        /// </summary>
        public override void UpdateGUI()
        {
            base.UpdateGUI();
            IsEnabled = Rule.Enabled;
            Name = Rule.RuleName;

            if (RuleType == VcaRuleBaseType.eTripWire)
            {
                PrepareGuiForTripwire();
            }
            else if (RuleType == VcaRuleBaseType.eAoi)
            {
                PrepareGuiForAoi();
            }
            else if (RuleType == VcaRuleBaseType.eSceneChange)
            {
                PrepareGuiForSceneChange();
            }

            // Redraws the cached rule shapes and their arrows. This has an effect only while shape
            // editing is supported and ShapeDrawingVM exists.
            ShowRuleShapes();
        }

        /// <summary>
        /// Copies an OV6 rule into the page: first the target flags, then the fields of the rule
        /// base type, then the filter switches. AOI loads trigger, counting values and the area;
        /// tripwire loads lines and directions; scene change loads the change type. The shape cache
        /// is rebuilt from the rule's polylines and later drives both drawing and saving.
        /// </summary>
        private void UpdateViewModelForOV6()
        {
            var rule = Rule as VideoAnalysisRuleOV6;
            if (rule != null)
            {
                RuleType = rule.RuleDescription.RuleBaseType;

                // Any follows the rule's Any bit.
                // Setting it also sets the other three checkboxes through OnTargetTypeChanged, and
                // the checks below then overwrite them from the rule.
                if ((rule.RuleDescription.TargetType & VcaTargetType.eAny) == VcaTargetType.eAny)
                {
                    AnyChecked = true;
                }
                else
                {
                    AnyChecked = false;
                }

                if ((rule.RuleDescription.TargetType & VcaTargetType.eHuman) == VcaTargetType.eHuman)
                {
                    HumanChecked = true;
                }
                else
                {
                    HumanChecked = false;
                }

                if ((rule.RuleDescription.TargetType & VcaTargetType.eVehicle) == VcaTargetType.eVehicle)
                {
                    VehicleChecked = true;
                }
                else
                {
                    VehicleChecked = false;
                }

                if ((rule.RuleDescription.TargetType & VcaTargetType.eUnknown) == VcaTargetType.eUnknown)
                {
                    UnknownChecked = true;
                }
                else
                {
                    UnknownChecked = false;
                }

                // Each AOI trigger keeps its values in its own description subclass, so the
                // matching cast below is tried per trigger type and skipped when it fails.
                if (rule.RuleDescription.RuleBaseType == VcaRuleBaseType.eAoi)
                {
                    // The trigger is looked up in the list InitCapabilitiesOV6 built for this
                    // channel. When the rule's trigger is not offered there, the first entry is
                    // selected instead.
                    SelectedTriggerType = TriggerTypesBinding.Find(i => i.Item2 == rule.RuleDescription.TriggerType);
                    //do init if null
                    if (SelectedTriggerType == null)
                        SelectedTriggerType = TriggerTypesBinding[0];

                    switch (rule.RuleDescription.TriggerType)
                    {
                        case VcaTriggerType.eLeftBehind:
                            VcaRuleBaseLeftBehind ruleBaseLeftBehind = rule.RuleDescription as VcaRuleBaseLeftBehind;
                            if (ruleBaseLeftBehind != null)
                            {
                                AdditionalParameterLeftBehindSince = (int)ruleBaseLeftBehind.StartTime;
                            }
                            break;
                        case VcaTriggerType.eLoitering:
                            VcaRuleBaseLoitering ruleBaseLoitering = rule.RuleDescription as VcaRuleBaseLoitering;
                            if (ruleBaseLoitering != null)
                            {
                                AdditionalParameterLoiteringAfter = (int)ruleBaseLoitering.StartTime;
                            }
                            break;
                        case VcaTriggerType.eCountDwells:
                            var cod3 = rule.RuleDescription as VcaRuleBaseDwells;
                            if (cod3 != null)
                            {
                                CountingOnlyIsEnabled = cod3.DataOnly;
                                CountingOnlyAmount = cod3.NumberOfPeople;
                                CountingOnlyLoiteringTime = cod3.DwellDuration;
                                // Dwell descriptions name their time type and mode differently but
                                // use the same occupancy selection lists as the occupancy trigger.
                                SelectedCountingOccupancyTime = CountingOccupancyTimesBinding.Find(i => i.Item1.Equals(cod3.DwellsTimeType));
                                SelectedCountingOccupancyMode = CountingOccupancyModesBinding.Find(i => i.Item1.Equals(cod3.DwellsType));
                            }
                            break;
                        case VcaTriggerType.eCountOccupancy:
                            var cod2 = rule.RuleDescription as VcaRuleBaseOccupies;
                            if (cod2 != null)
                            {
                                CountingOnlyIsEnabled = cod2.DataOnly;
                                CountingOnlyAmount = (int)cod2.NumberOfPeople;
                                SelectedCountingOccupancyTime = CountingOccupancyTimesBinding.Find(i => i.Item1.Equals(cod2.OccupancyTimeType));
                                // With the Any time type the shown time is 0 whatever
                                // OccupancyTime holds. This matches UpdateEntityForOV6, which
                                // saves 0 for Any.
                                if (SelectedCountingOccupancyTime.Item1 == VcaCountingOccupancyTime.Any)
                                {
                                    CountingOnlyLoiteringTime = 0;
                                }
                                else
                                {
                                    CountingOnlyLoiteringTime = (int)cod2.OccupancyTime;
                                }

                                SelectedCountingOccupancyMode = CountingOccupancyModesBinding.Find(i => i.Item1.Equals(cod2.OccupancyType));
                            }
                            break;
                    }

                    // The plane is set before the view. A whole-frame view runs
                    // OnViewTypeChangedOV6, which replaces the plane selected here with ground and
                    // clears the canvas.
                    SelectedAoiPlaneType = AoiPlaneTypesBinding.Find(i => i.Item1.Equals(rule.RuleDescription.PlaneType));
                    SelectedAoiViewType = AoiViewTypesBinding.Find(i => i.Item1.Equals(rule.RuleDescription.ViewType));

                    // Only the first polyline becomes the cached area, as an eArea shape. Once it
                    // exists, adding another area is switched off. An AOI rule with no polylines
                    // leaves the cache empty.
                    _ruleShapesCache.Clear();
                    if (rule.RuleDescription.PolyLines.Count > 0)
                    {
                        var points = rule.RuleDescription.PolyLines[0];
                        UniversalShape shape = new UniversalShape(ShapeType.eArea, points.ToArray());
                        _ruleShapesCache.Add(shape);
                        IsAoiAddingEnabled = false;
                    }
                }
                else if (rule.RuleDescription.RuleBaseType == VcaRuleBaseType.eTripWire)
                {
                    // Each polyline with more than two points becomes a multi-segment line, and
                    // one with exactly two becomes a straight line. Polylines with fewer points
                    // are left out of the cache. For example, three points give an eMultiLine
                    // shape.
                    if (rule.RuleDescription is VcaRuleBaseTripWire)
                    {
                        var ruleBase = rule.RuleDescription as VcaRuleBaseTripWire;
                        _ruleShapesCache.Clear();
                        foreach (List<Point> pl in ruleBase.PolyLines)
                        {
                            if (pl.Count > 2)
                            {
                                UniversalShape shape = new UniversalShape(ShapeType.eMultiLine, pl.ToArray());
                                _ruleShapesCache.Add(shape);
                            }
                            else if (pl.Count == 2)
                            {
                                UniversalShape shape = new UniversalShape(ShapeType.eLine, pl.ToArray());
                                _ruleShapesCache.Add(shape);
                            }
                        }
                        // Compared against the limit in force at this moment.
                        // PrepareGuiForTripwireOV6, called later through UpdateGUI, sets the limit
                        // for the channel and recomputes this flag from the cache size.
                        if (ruleBase.PolyLines.Count >= _supportedNumberOfTripwires)
                        {
                            IsTripwireAddingEnabled = false;
                        }
                        else
                        {
                            IsTripwireAddingEnabled = true;
                        }
                        // Two or more lines enable the double-tripwire settings.
                        if (ruleBase.PolyLines.Count > 1)
                        {
                            ShowDoubleTripwireProperties = true;
                        }
                        else
                        {
                            ShowDoubleTripwireProperties = false;
                        }
                        // Directions and crossing order are matched by enum value against the
                        // lists built in Init; Duration is cast to int for the duration field.
                        SelectedFirstTripwireDirection = TripwireDirectionsBinding.Find(i => i.Item1.Equals(ruleBase.FirstDirection));
                        SelectedSecondTripwireDirection = TripwireDirectionsBinding.Find(i => i.Item1.Equals(ruleBase.SecondDirection));
                        SelectedTripwireCrossingDirection = TripwireCrossingDirectionsBinding.Find(i => i.Item1.Equals(ruleBase.CrossingOrder));
                        ParameterDuration = (int)ruleBase.Duration;
                    }
                }
                else if (rule.RuleDescription.RuleBaseType == VcaRuleBaseType.eSceneChange)
                {
                    if (rule.RuleDescription is VcaRuleBaseSceneChange)
                    {
                        var ruleBase = rule.RuleDescription as VcaRuleBaseSceneChange;
                        SelectedSceneChangeType = SceneChangeTypesBinding.Find(i => i.Item1.Equals(ruleBase.SceneChangeType));
                    }
                }

                // The filter switches are loaded for every OV6 rule type. The filter rectangles
                // themselves stay on the rule and are edited through the filter commands.
                FilterForMinimumSizeIsEnabled = rule.MinimumFilter.UseFilter;
                FilterForMaximumSizeIsEnabled = rule.MaximumFilter.UseFilter;
                AdditionalFilterSalienceIsEnabled = rule.UseShapeDirectionFilter;
                AdditionalFilterMaximumSizeChangeIsEnabled = rule.MaxSizeChangeFilter.UseFilter;
                // Turns the ratio into a whole percentage: 0.257 × 100 = 25.7, rounding to two
                // decimals keeps 25.7, and the int cast drops the fraction to give 25.
                AdditionalFilterMaximumSizeChange = (int)Math.Round((rule.MaxSizeChangeFilter.MaxSizeRatio * 100), 2);
            }
        }

        /// <summary>
        /// Rebuilds the orange direction arrows in _metaShapes for the first two canvas shapes. A
        /// line or multi-line gets one arrow per segment, centred on the segment and perpendicular
        /// to it; a line whose direction is Any gets none. Callers clear _metaShapes and the
        /// drawing's meta shapes first, and call ShowMetaShapes afterwards.
        /// </summary>
        private void UpdateTripwireArrowDirections()
        {
            UniversalShapeCollection usc = ((AbstractShapeDrawingControlViewModel)ShapeDrawingVM).GetRelativeShapes();

            for (int i = 0; i < usc.Count; i++)
            {
                // LINE
                if (i == 0 || i == 1)
                {
                    // eFirstLegal selects one side of the line and any other non-Any value the
                    // other side; GetArrow puts the arrow's tip on the chosen side.
                    bool bRightToLeft = false;
                    if (i == 0)
                    {
                        if (SelectedFirstTripwireDirection.Item1 == VcaTripwireDirection.eAny)
                            continue;

                        bRightToLeft = SelectedFirstTripwireDirection.Item1 == VcaTripwireDirection.eFirstLegal;
                    }
                    else
                    {
                        if (SelectedSecondTripwireDirection.Item1 == VcaTripwireDirection.eAny)
                            continue;

                        bRightToLeft = SelectedSecondTripwireDirection.Item1 == VcaTripwireDirection.eFirstLegal;
                    }

                    UniversalShape singleShape = usc[i];
                    // Shapes of other types, such as an area, get no arrows.
                    if (singleShape.Type == ShapeType.eLine)
                    {
                        var centerpointAndDirection = GetCenterPointAndDirection(singleShape.Points[0], singleShape.Points[1]);
                        // The segment centre and direction are passed through MakeAbsolute with
                        // the canvas width and height. While the canvas has no size yet no arrow
                        // is made; ShapeDrawingVideoImageSizeChangedEvent rebuilds the arrows once
                        // the size changes.
                        if (((AbstractShapeDrawingControlViewModel)ShapeDrawingVM).CurrentWidth > 0 && ((AbstractShapeDrawingControlViewModel)ShapeDrawingVM).CurrentHeight > 0)
                        {
                            centerpointAndDirection.MakeAbsolute(((AbstractShapeDrawingControlViewModel)ShapeDrawingVM).CurrentWidth, ((AbstractShapeDrawingControlViewModel)ShapeDrawingVM).CurrentHeight);
                            Arrow a = GetArrow(centerpointAndDirection, bRightToLeft);
                            if (a != null)
                            {
                                _metaShapes.Add(a);
                            }
                        }
                    }
                    else if (singleShape.Type == ShapeType.eMultiLine)
                    {
                        // A multi-line of n points has n − 1 segments, each with its own arrow;
                        // for four points j runs 0, 1 and 2.
                        for (int j = 0; j < singleShape.Points.Length - 1; j++)
                        {
                            var centerpointAndDirection = GetCenterPointAndDirection(singleShape.Points[j], singleShape.Points[j + 1]);
                            if (((AbstractShapeDrawingControlViewModel)ShapeDrawingVM).CurrentWidth > 0 && ((AbstractShapeDrawingControlViewModel)ShapeDrawingVM).CurrentHeight > 0)
                            {
                                centerpointAndDirection.MakeAbsolute(((AbstractShapeDrawingControlViewModel)ShapeDrawingVM).CurrentWidth, ((AbstractShapeDrawingControlViewModel)ShapeDrawingVM).CurrentHeight);
                                Arrow a = GetArrow(centerpointAndDirection, bRightToLeft);
                                if (a != null)
                                {
                                    _metaShapes.Add(a);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the unit direction from first to second and the segment midpoint. Example: first
        /// (2, 2) and second (6, 5) give the vector (4, 3), length 5, unit direction (0.8, 0.6),
        /// and centre (2, 2) + 2.5 × (0.8, 0.6) = (4, 3.5).
        /// </summary>
        private CenterpointAndDirection GetCenterPointAndDirection(Point first, Point second)
        {
            CenterpointAndDirection cpad = new CenterpointAndDirection();
            // get direction on virtual line
            // X
            double x = second.X - first.X;
            // Y
            double y = second.Y - first.Y;
            // we have a vector
            Vector vect = new Vector(x, y);
            // le is the length
            double le = vect.Length;
            vect.Normalize();
            cpad.Direction = vect;
            // center point determination
            // virtual center point
            Point p = first;
            cpad.Center = p + (le / 2 * vect);
            return cpad;
        }

        /// <summary>
        /// Builds a 40-unit arrow centred on the segment midpoint and perpendicular to the segment,
        /// or returns null when the input is flagged IsNull. The normal is the direction turned a
        /// quarter turn, so direction (1, 0) gives normal (0, 1).
        /// </summary>
        private Arrow GetArrow(CenterpointAndDirection centerAndDirection, bool rightToLeft)
        {
            Arrow a = null;
            if (!centerAndDirection.IsNull)
            {
                // get normalized vector for direction
                Vector direction = new Vector(centerAndDirection.Direction.X, centerAndDirection.Direction.Y);
                direction.Normalize();
                // length of arrow
                double arrowLength = 40.0d;
                // get normal direction to line dir
                Vector normal = new Vector(-direction.Y, direction.X);
                // get points
                Point p1;
                Point p2;
                // With rightToLeft the tip (P2) lies at centre + 20 × normal, otherwise at centre
                // − 20 × normal. For centre (100, 50) and normal (0, 1) that is (100, 70) or (100,
                // 30).
                if (rightToLeft)
                {
                    p1 = centerAndDirection.Center - (arrowLength / 2 * normal);
                    p2 = centerAndDirection.Center + (arrowLength / 2 * normal);
                }
                else
                {
                    p1 = centerAndDirection.Center + (arrowLength / 2 * normal);
                    p2 = centerAndDirection.Center - (arrowLength / 2 * normal);
                }
                // make arrow
                a = new Arrow();
                a.Stroke = new SolidColorBrush(SolneDorColors.Orange);
                a.StrokeThickness = 3.0d;
                a.Tag = true;
                a.X1 = p1.X;                                                // P1 
                a.Y1 = p1.Y;                                                // P1
                a.X2 = p2.X;                  // P2 arrow tip
                a.Y2 = p2.Y;                  // P2 arrow tip
                a.HeadWidth = 5.0d;
                a.HeadHeight = 10.0d;
                a.Fill = new SolidColorBrush(SolneDorColors.Orange);
            }
            return a;
        }

        /// <summary>
        /// Writes the page back into the rule. Every rule gets the enabled flag and name; the OV6
        /// description and filters follow when the channel is a VideoAnalysis_OV_Channel. The
        /// live-mode accumulation type is written last.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            Rule.Enabled = IsEnabled;
            Rule.RuleName = Name;
            PageCaption = Name;
            if (AnalysisChannel is VideoAnalysis_OV_Channel)
            {
                UpdateEntityForOV6();
            }

            Rule.TypeOfCountingAccumulationForLiveMode = SelectedLiveModeAccumulationType;
        }

        /// <summary>
        /// Replaces the rule's description with a new object built from the page, so description
        /// values the page does not hold are not carried over. The subclass depends on the rule
        /// type and, for AOI, on the selected trigger. Filters, target types and the
        /// channel-specific count flag are applied afterwards.
        /// </summary>
        public void UpdateEntityForOV6()
        {
            var VideoAnalysisRule = Rule as BusinessLogic.HeavyweightEntities.VideoAnalysisRuleOV6;
            if (VideoAnalysisRule != null)
            {
                // update trigger
                VcaTargetType tt;

                if (RuleType == VcaRuleBaseType.eAoi)
                {
                    VcaRuleBase ruleDescription = null;
                    // Each trigger maps to its own description subclass. A trigger not listed
                    // leaves the description null; the null checks further down then skip the
                    // rule-type and target-type writes.
                    switch (SelectedTriggerType.Item2)
                    {
                        case VcaTriggerType.eEnter:
                            ruleDescription = new VcaRuleBaseEnters();
                            ruleDescription.TriggerType = VcaTriggerType.eEnter;
                            break;

                        case VcaTriggerType.eExit:
                            ruleDescription = new VcaRuleBaseExits();
                            ruleDescription.TriggerType = VcaTriggerType.eExit;
                            break;

                        case VcaTriggerType.eAppear:
                            ruleDescription = new VcaRuleBaseAppears();
                            ruleDescription.TriggerType = VcaTriggerType.eAppear;
                            break;

                        case VcaTriggerType.eDisappear:
                            ruleDescription = new VcaRuleBaseDisappears();
                            ruleDescription.TriggerType = VcaTriggerType.eDisappear;
                            break;

                        case VcaTriggerType.eInside:
                            ruleDescription = new VcaRuleBaseInside();
                            ruleDescription.TriggerType = VcaTriggerType.eInside;
                            break;

                        case VcaTriggerType.eTakenAway:
                            ruleDescription = new VcaRuleBaseTakenAway();
                            ruleDescription.TriggerType = VcaTriggerType.eTakenAway;
                            break;

                        case VcaTriggerType.eLeftBehind:
                            ruleDescription = new VcaRuleBaseLeftBehind();
                            ((VcaRuleBaseLeftBehind)ruleDescription).StartTime = AdditionalParameterLeftBehindSince;
                            ruleDescription.TriggerType = VcaTriggerType.eLeftBehind;
                            break;

                        case VcaTriggerType.eLoitering:
                            ruleDescription = new VcaRuleBaseLoitering();
                            ((VcaRuleBaseLoitering)ruleDescription).StartTime = AdditionalParameterLoiteringAfter;
                            ruleDescription.TriggerType = VcaTriggerType.eLoitering;
                            break;

                        case VcaTriggerType.eCountOccupancy:
                            ruleDescription = new VcaRuleBaseOccupies();
                            ((VcaRuleBaseOccupies)ruleDescription).NumberOfPeople = CountingOnlyAmount;
                            ((VcaRuleBaseOccupies)ruleDescription).OccupancyTimeType = SelectedCountingOccupancyTime.Item1;
                            //clear CountingOnlyTime if type Any is checked
                            if (SelectedCountingOccupancyTime.Item1 == VcaCountingOccupancyTime.Any)
                            {
                                ((VcaRuleBaseOccupies)ruleDescription).OccupancyTime = 0;
                            }
                            else
                            {
                                ((VcaRuleBaseOccupies)ruleDescription).OccupancyTime = CountingOnlyLoiteringTime;
                            }
                            ((VcaRuleBaseOccupies)ruleDescription).OccupancyType = SelectedCountingOccupancyMode.Item1;
                            ((VcaRuleBaseOccupies)ruleDescription).DataOnly = CountingOnlyIsEnabled;
                            ruleDescription.TriggerType = VcaTriggerType.eCountOccupancy;
                            break;

                        case VcaTriggerType.eCountDwells:
                            ruleDescription = new VcaRuleBaseDwells();
                            ((VcaRuleBaseDwells)ruleDescription).NumberOfPeople = CountingOnlyAmount;
                            ((VcaRuleBaseDwells)ruleDescription).DwellDuration = CountingOnlyLoiteringTime;
                            ((VcaRuleBaseDwells)ruleDescription).DataOnly = CountingOnlyIsEnabled;
                            ((VcaRuleBaseDwells)ruleDescription).DwellsTimeType = SelectedCountingOccupancyTime.Item1;
                            ((VcaRuleBaseDwells)ruleDescription).DwellsType = SelectedCountingOccupancyMode.Item1;
                            ruleDescription.TriggerType = VcaTriggerType.eCountDwells;
                            break;
                    }

                    // Only the first cached shape is saved, its points copied into a new list as
                    // the area polyline.
                    if (ruleDescription != null)
                    {
                        ruleDescription.PlaneType = SelectedAoiPlaneType.Item1;
                        ruleDescription.ViewType = SelectedAoiViewType.Item1;

                        var relCanvasElements = _ruleShapesCache;
                        //collect Canvaselements
                        if (relCanvasElements.Count > 0)
                        {
                            UniversalShape singleShape = relCanvasElements[0];
                            ruleDescription.PolyLines.Add(singleShape.Points.ToList());
                        }
                    }
                    // The new description, or null, replaces the previous one here.
                    VideoAnalysisRule.RuleDescription = ruleDescription;
                }
                else if (RuleType == VcaRuleBaseType.eTripWire)
                {
                    VcaRuleBaseTripWire ruleDescription = new VcaRuleBaseTripWire();

                    // With one tripwire, the second direction and duration keep the defaults of a
                    // new VcaRuleBaseTripWire; with two, both come from the page. Any other count
                    // sets no directions.
                    if (_ruleShapesCache.Count == 1)
                    {
                        ruleDescription.FirstDirection = SelectedFirstTripwireDirection.Item1;
                        ruleDescription.CrossingOrder = SelectedTripwireCrossingDirection.Item1;
                    }
                    else if (_ruleShapesCache.Count == 2)
                    {
                        ruleDescription.FirstDirection = SelectedFirstTripwireDirection.Item1;
                        ruleDescription.SecondDirection = SelectedSecondTripwireDirection.Item1;
                        ruleDescription.CrossingOrder = SelectedTripwireCrossingDirection.Item1;
                        ruleDescription.Duration = ParameterDuration;
                    }

                    // Polylines are saved only when one or two shapes are cached, in cache order,
                    // so the swap in SwitchTripwireLineorderCommandhandler changes which line is
                    // saved first.
                    var relCanvasElements = _ruleShapesCache;
                    //collect Canvaselements
                    if (relCanvasElements.Count > 0 && relCanvasElements.Count < 3)
                    {
                        foreach (UniversalShape singleShape in relCanvasElements)
                        {
                            ruleDescription.PolyLines.Add(singleShape.Points.ToList());
                        }
                    }
                    VideoAnalysisRule.RuleDescription = ruleDescription;
                }
                else if (RuleType == VcaRuleBaseType.eSceneChange)
                {
                    // Scene-change descriptions carry only the change type; no polylines are
                    // added.
                    VcaRuleBaseSceneChange ruleDescription = new VcaRuleBaseSceneChange();
                    ruleDescription.SceneChangeType = SelectedSceneChangeType.Item1;
                    VideoAnalysisRule.RuleDescription = ruleDescription;
                }

                // The filter switches and the size-change percentage apply to every OV6 rule type;
                // a page value of 25 is stored as the ratio 0.25.
                VideoAnalysisRule.MinimumFilter.UseFilter = FilterForMinimumSizeIsEnabled;
                VideoAnalysisRule.MaximumFilter.UseFilter = FilterForMaximumSizeIsEnabled;
                VideoAnalysisRule.UseShapeDirectionFilter = AdditionalFilterSalienceIsEnabled;
                VideoAnalysisRule.MaxSizeChangeFilter.UseFilter = AdditionalFilterMaximumSizeChangeIsEnabled;
                VideoAnalysisRule.MaxSizeChangeFilter.MaxSizeRatio = (float)AdditionalFilterMaximumSizeChange / 100;

                if (VideoAnalysisRule.RuleDescription != null)
                {
                    // RuleType isn't set to parent class, set it to be sure not to miss it
                    VideoAnalysisRule.RuleDescription.RuleBaseType = RuleType;
                }

                // Target types combine as flags starting from None. Human and Vehicle checked give
                // eHuman | eVehicle, and Any checked adds eAny on top of the others.
                tt = VcaTargetType.None;
                if (HumanChecked)
                {
                    tt |= VcaTargetType.eHuman;
                }
                if (VehicleChecked)
                {
                    tt |= VcaTargetType.eVehicle;
                }
                if (UnknownChecked)
                {
                    tt |= VcaTargetType.eUnknown;
                }
                if (AnyChecked)
                {
                    tt |= VcaTargetType.eAny;
                }
                if (VideoAnalysisRule.RuleDescription != null)
                {
                    VideoAnalysisRule.RuleDescription.TargetType = tt;
                }

                // Rules on the two TWS channel types are flagged as count events; for other
                // channels the flag keeps its current value.
                if (AnalysisChannel.Type == EntityType.ENTITY_VIDEOANALYSISIVO_IOT_TWS_CHANNEL_SENSOR ||
                    AnalysisChannel.Type == EntityType.ENTITY_VIDEOANALYSISIVO_VA_TWS_CHANNEL_SENSOR)
                {
                    VideoAnalysisRule.IsCountEvent = true;
                }
            }
        }

        /// <summary>
        /// Rejects a null, empty or whitespace-only name first. For OV6 rules it then rejects an
        /// enabled minimum or maximum size filter whose near or far rectangle has zero width or
        /// height. The failure message is formatted with the rule name.
        /// </summary>
        public override DataValidResult DataValid()
        {
            // Check whether some text has been entered for name
            if (Name == null || Name.Trim().Equals(string.Empty))
            {
                return new DataValidResult(false, Resource1.NameNotEmpty);
            }

            if (Rule != null)
            {
                // Only OV6 rules have their filter rectangles checked; other rules pass once the
                // name is set.
                var VideoAnalysisRule = Rule as VideoAnalysisRuleOV6;
                if (VideoAnalysisRule != null)
                {
                    bool filterIsInvalid = false;
                    if (FilterForMinimumSizeIsEnabled)
                    {
                        // One zero dimension on either rectangle is enough: a near rectangle of
                        // 0.2 × 0 fails even when the far one is complete.
                        if (VideoAnalysisRule.MinimumFilter.FarRectangle.Size.Width == 0 ||
                            VideoAnalysisRule.MinimumFilter.FarRectangle.Size.Height == 0 ||
                            VideoAnalysisRule.MinimumFilter.NearRectangle.Size.Width == 0 ||
                            VideoAnalysisRule.MinimumFilter.NearRectangle.Size.Height == 0)
                        {
                            filterIsInvalid = true;
                        }
                    }
                    if (FilterForMaximumSizeIsEnabled)
                    {
                        if (VideoAnalysisRule.MaximumFilter.FarRectangle.Size.Width == 0 ||
                            VideoAnalysisRule.MaximumFilter.FarRectangle.Size.Height == 0 ||
                            VideoAnalysisRule.MaximumFilter.NearRectangle.Size.Width == 0 ||
                            VideoAnalysisRule.MaximumFilter.NearRectangle.Size.Height == 0)
                        {
                            filterIsInvalid = true;
                        }
                    }
                    if (filterIsInvalid)
                    {
                        var message = Resource1.VaRuleFilterInvalid;
                        return new DataValidResult(false, string.Format(message, Name));
                    }
                }
            }
            return new DataValidResult(true);
        }

        public ICommand DeleteRuleCommand { get { return _deleteRuleCommand; } private set { if (Equals(_deleteRuleCommand, value)) { return; } _deleteRuleCommand = value; RaisePropertyChanged(() => DeleteRuleCommand); } }

        /// <summary>
        /// Asks for confirmation, then removes the rule from the channel's rule list, removes this
        /// page from the layer and raises Modified.
        /// </summary>
        private void DeleteRuleCommandHandler()
        {
            string question = Resource1.Vca_Config_Rule_DeleteRuleMsg;
            if (VmsDialogs.ShowQuestion(question, "", false) == VmsDialogResult.Yes)
            {
                AnalysisChannel.Rules.Remove((VideoAnalysisRuleOV6)Rule);
                ConfigLayerViewModel.RemoveConfigPage(this);
                Modified(this, new EventArgs());
            }
        }

        private ICommand _deleteRuleCommand;

        /// <summary>
        /// The layer's heavyweight entity as an analysis channel; rule removal, the counter reset
        /// and the count-event check use it.
        /// </summary>
        public VideoAnalysis AnalysisChannel
        {
            get { return (VideoAnalysis)LayerHeavyweightEntity; }
        }
        /// <summary>
        /// The rule being edited; all loading and saving goes through it.
        /// </summary>
        public VideoAnalysisRule Rule { get; protected set; }
        /// <summary>
        /// Set in Init from the layer entity type; the counter reset command uses it.
        /// </summary>
        public GenericAnalyticsChannel GenericChannel { get; protected set; }

        #region Controle

        /// <summary>
        /// Attribute Name
        /// </summary>
        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        /// <summary>
        /// Gets or sets the EventOccurred property.
        /// </summary>
        public bool EventOccurred
        {
            get { return (bool)GetValue(EventOccurredProperty); }
            set { SetValue(EventOccurredProperty, value); }
        }

        /// <summary>
        /// SupportsCounterReset property
        /// </summary>
        public bool SupportsCounterReset
        {
            get
            {
                return (bool)GetValue(SupportsCounterResetProperty);
            }
            set
            {
                SetValue(SupportsCounterResetProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the RuleType property.  
        /// </summary>
        public VcaRuleBaseType RuleType
        {
            get { return (VcaRuleBaseType)GetValue(RuleTypeProperty); }
            set { SetValue(RuleTypeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the HumanChecked property.  
        /// </summary>
        public bool HumanChecked
        {
            get { return (bool)GetValue(HumanCheckedProperty); }
            set { SetValue(HumanCheckedProperty, value); }
        }

        /// <summary>
        /// Gets or sets the VehicleChecked property.  
        /// </summary>
        public bool VehicleChecked
        {
            get { return (bool)GetValue(VehicleCheckedProperty); }
            set { SetValue(VehicleCheckedProperty, value); }
        }

        /// <summary>
        /// Gets or sets the UnknownChecked property.  
        /// </summary>
        public bool UnknownChecked
        {
            get { return (bool)GetValue(UnknownCheckedProperty); }
            set { SetValue(UnknownCheckedProperty, value); }
        }

        /// <summary>
        /// Gets or sets the AnyChecked property.  
        /// </summary>
        public bool AnyChecked
        {
            get { return (bool)GetValue(AnyCheckedProperty); }
            set { SetValue(AnyCheckedProperty, value); }
        }

        public bool SupportsTargetIsLeftBehind
        {
            get { return (bool)GetValue(SupportsTargetIsLeftBehindProperty); }
            set { SetValue(SupportsTargetIsLeftBehindProperty, value); }
        }

        public bool SupportsTargetLoiters
        {
            get { return (bool)GetValue(SupportsTargetLoitersProperty); }
            set { SetValue(SupportsTargetLoitersProperty, value); }
        }

        public bool SupportsParameterCrossingOrder
        {
            get { return (bool)GetValue(SupportsParameterCrossingOrderProperty); }
            set { SetValue(SupportsParameterCrossingOrderProperty, value); }
        }

        public bool SupportsParameterSecondDirection
        {
            get { return (bool)GetValue(SupportsParameterSecondDirectionProperty); }
            set { SetValue(SupportsParameterSecondDirectionProperty, value); }
        }

        public bool SupportsParameterDuration
        {
            get { return (bool)GetValue(SupportsParameterDurationProperty); }
            set { SetValue(SupportsParameterDurationProperty, value); }
        }

        public int ParameterDuration
        {
            get { return (int)GetValue(ParameterDurationProperty); }
            set { SetValue(ParameterDurationProperty, value); }
        }

        private ObservableCollection<Tuple<VcaTripwireDirection, string>> _tripwireDirectionsBinding;
        /// <summary>
        /// The option-list setters raise PropertyChanged only when a different collection is
        /// assigned. The constructor assigns each list once, and the Init methods then clear and
        /// refill it in place.
        /// </summary>
        public ObservableCollection<Tuple<VcaTripwireDirection, string>> TripwireDirectionsBinding
        {
            get { return _tripwireDirectionsBinding; }
            protected set { if (Equals(_tripwireDirectionsBinding, value)) { return; } _tripwireDirectionsBinding = value; RaisePropertyChanged(() => TripwireDirectionsBinding); }
        }

        private ObservableCollection<Tuple<VcaTripwireOrder, string>> _tripwireCrossingDirectionsBinding;
        public ObservableCollection<Tuple<VcaTripwireOrder, string>> TripwireCrossingDirectionsBinding
        {
            get { return _tripwireCrossingDirectionsBinding; }
            protected set { if (Equals(_tripwireCrossingDirectionsBinding, value)) { return; } _tripwireCrossingDirectionsBinding = value; RaisePropertyChanged(() => TripwireCrossingDirectionsBinding); }
        }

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

        public bool IsPlaneTypeSelectionEnabled
        {
            get { return (bool)GetValue(IsPlaneTypeSelectionEnabledProperty); }
            set { SetValue(IsPlaneTypeSelectionEnabledProperty, value); }
        }

        private ObservableCollection<Tuple<VcaPlaneType, string>> _aoiPlaneTypesBinding;
        public ObservableCollection<Tuple<VcaPlaneType, string>> AoiPlaneTypesBinding
        {
            get { return _aoiPlaneTypesBinding; }
            protected set { if (Equals(_aoiPlaneTypesBinding, value)) { return; } _aoiPlaneTypesBinding = value; RaisePropertyChanged(() => AoiPlaneTypesBinding); }
        }

        private ObservableCollection<Tuple<VcaViewType, string>> _aoiViewTypesBinding;
        public ObservableCollection<Tuple<VcaViewType, string>> AoiViewTypesBinding
        {
            get { return _aoiViewTypesBinding; }
            protected set { if (Equals(_aoiViewTypesBinding, value)) { return; } _aoiViewTypesBinding = value; RaisePropertyChanged(() => AoiViewTypesBinding); }
        }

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

        private ICommand _filterForMinimumSizeShowCommand;
        public ICommand FilterForMinimumSizeShowCommand { get { return _filterForMinimumSizeShowCommand; } private set { if (Equals(_filterForMinimumSizeShowCommand, value)) { return; } _filterForMinimumSizeShowCommand = value; RaisePropertyChanged(() => FilterForMinimumSizeShowCommand); } }

        private ICommand _filterForMinimumSizeEditForegroundCommand;
        public ICommand FilterForMinimumSizeEditForegroundCommand { get { return _filterForMinimumSizeEditForegroundCommand; } private set { if (Equals(_filterForMinimumSizeEditForegroundCommand, value)) { return; } _filterForMinimumSizeEditForegroundCommand = value; RaisePropertyChanged(() => FilterForMinimumSizeEditForegroundCommand); } }

        private ICommand _filterForMinimumSizeEditBackgroundCommand;
        public ICommand FilterForMinimumSizeEditBackgroundCommand { get { return _filterForMinimumSizeEditBackgroundCommand; } private set { if (Equals(_filterForMinimumSizeEditBackgroundCommand, value)) { return; } _filterForMinimumSizeEditBackgroundCommand = value; RaisePropertyChanged(() => FilterForMinimumSizeEditBackgroundCommand); } }

        public bool FilterForMinimumSizeIsEnabled
        {
            get { return (bool)GetValue(FilterForMinimumSizeIsEnabledProperty); }
            set { SetValue(FilterForMinimumSizeIsEnabledProperty, value); }
        }

        /// <summary>
        /// Redraws the rule shapes whenever a size filter is switched on or off, then marks the
        /// page changed.
        /// </summary>
        public static void OnFilterForMinMaxEnabledChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var m = source as VcaRuleConfigPageViewModel;
            if (m != null)
            {
                m.ShowRuleShapes();
            }

            OnPagePropertyChanged(source, e);
        }

        /// <summary>
        /// Only AnyChecked cascades. True checks Human, Vehicle and Unknown; false unchecks Human
        /// and Vehicle and leaves Unknown checked. Each cascaded set re-enters this callback for
        /// its own property when the value changes, and there it only marks the page changed.
        /// </summary>
        public static void OnTargetTypeChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var m = source as VcaRuleConfigPageViewModel;
            if (m == null)
            {
                return;
            }

            if (e.Property == AnyCheckedProperty)
            {
                if ((bool)e.NewValue)
                {
                    m.HumanChecked = true;
                    m.VehicleChecked = true;
                    m.UnknownChecked = true;
                }
                else
                {
                    m.HumanChecked = false;
                    m.VehicleChecked = false;
                    m.UnknownChecked = true;
                }
            }

            OnPagePropertyChanged(source, e);
        }

        /// <summary>
        /// For OV6 rules a new trigger runs UpdateGUI, because the trigger decides which groups
        /// PrepareGuiForAoiOV6 enables. A null selection skips that step.
        /// </summary>
        public static void OnTriggerTypeChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var m = source as VcaRuleConfigPageViewModel;
            if (m == null)
            {
                return;
            }

            if (m.Rule is VideoAnalysisRuleOV6 && m.SelectedTriggerType != null)
            {
                m.OnTriggerTypeChanged();
            }

            OnPagePropertyChanged(source, e);
        }

        /// <summary>
        /// For OV6 rules, redraws the arrows so they follow the new direction, then marks the page
        /// changed.
        /// </summary>
        public static void OnTripwireDirectionChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var m = source as VcaRuleConfigPageViewModel;
            if (m == null)
            {
                return;
            }

            if (m.Rule is VideoAnalysisRuleOV6)
            {
                m.OnTripwireDirectionChangedOV6();
            }

            OnPagePropertyChanged(source, e);
        }

        /// <summary>
        /// The view type decides whether the page edits a section or the whole frame; only OV6
        /// rules react beyond marking the page changed.
        /// </summary>
        public static void OnViewTypeChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var m = source as VcaRuleConfigPageViewModel;
            if (m == null)
            {
                return;
            }

            if (m.Rule is VideoAnalysisRuleOV6)
            {
                // e.NewValue is the newly selected tuple, and its enum part chooses the layout.
                VcaViewType viewType = ((Tuple<VcaViewType, string>)e.NewValue).Item1;
                m.OnViewTypeChangedOV6(viewType);
            }

            OnPagePropertyChanged(source, e);
        }

        /// <summary>
        /// A whole-frame view forces the ground plane, locks the plane choice, hides loitering,
        /// disables shape editing and clears the canvas, then returns without UpdateGUI. Any other
        /// view re-enables editing and the plane choice, rebuilds the trigger list and calls
        /// UpdateGUI, which redraws the cached shapes.
        /// </summary>
        private void OnViewTypeChangedOV6(VcaViewType viewType)
        {
            if (viewType == VcaViewType.eWholeFrame)
            {
                SelectedAoiPlaneType = AoiPlaneTypesBinding.Find(t => t.Item1.Equals(VcaPlaneType.eGround));
                IsPlaneTypeSelectionEnabled = false;
                SupportsTargetLoiters = false;
                SupportsShapeEditing = false;
                ((AbstractShapeDrawingControlViewModel)ShapeDrawingVM).ClearElements();
                return;
            }

            // InitCapabilitiesOV6 clears and refills TriggerTypesBinding before UpdateGUI
            // recomputes the groups.
            SupportsShapeEditing = true;
            IsPlaneTypeSelectionEnabled = true;
            InitCapabilitiesOV6();
            UpdateGUI();
        }

        private void OnTriggerTypeChanged()
        {
            UpdateGUI();
        }

        /// <summary>
        /// Clears both the local arrow list and the drawing's meta shapes before recomputing, so
        /// the old arrows do not stay on the canvas.
        /// </summary>
        private void OnTripwireDirectionChangedOV6()
        {
            _metaShapes.Clear();
            ShapeDrawingVM.ClearMetaShapes();
            UpdateTripwireArrowDirections();
            ShowMetaShapes();
        }

        public Color FilterForMinMaxBackgroundColor
        {
            get { return (Color)GetValue(FilterForMinMaxBackgroundColorProperty); }
            set { SetValue(FilterForMinMaxBackgroundColorProperty, value); }
        }

        public Color FilterForMinMaxForegroundColor
        {
            get { return (Color)GetValue(FilterForMinMaxForegroundColorProperty); }
            set { SetValue(FilterForMinMaxForegroundColorProperty, value); }
        }

        private ICommand _filterForMaximumSizeShowCommand;
        public ICommand FilterForMaximumSizeShowCommand { get { return _filterForMaximumSizeShowCommand; } private set { if (Equals(_filterForMaximumSizeShowCommand, value)) { return; } _filterForMaximumSizeShowCommand = value; RaisePropertyChanged(() => FilterForMaximumSizeShowCommand); } }

        private ICommand _filterForMaximumSizeEditForegroundCommand;
        public ICommand FilterForMaximumSizeEditForegroundCommand { get { return _filterForMaximumSizeEditForegroundCommand; } private set { if (Equals(_filterForMaximumSizeEditForegroundCommand, value)) { return; } _filterForMaximumSizeEditForegroundCommand = value; RaisePropertyChanged(() => FilterForMaximumSizeEditForegroundCommand); } }

        private ICommand _filterForMaximumSizeEditBackgroundCommand;
        public ICommand FilterForMaximumSizeEditBackgroundCommand { get { return _filterForMaximumSizeEditBackgroundCommand; } private set { if (Equals(_filterForMaximumSizeEditBackgroundCommand, value)) { return; } _filterForMaximumSizeEditBackgroundCommand = value; RaisePropertyChanged(() => FilterForMaximumSizeEditBackgroundCommand); } }

        public bool FilterForMaximumSizeIsEnabled
        {
            get { return (bool)GetValue(FilterForMaximumSizeIsEnabledProperty); }
            set { SetValue(FilterForMaximumSizeIsEnabledProperty, value); }
        }

        public bool AdditionalFilterSalienceIsEnabled
        {
            get { return (bool)GetValue(AdditionalFiltersSalienceIsEnabledProperty); }
            set { SetValue(AdditionalFiltersSalienceIsEnabledProperty, value); }
        }

        public bool AdditionalFilterMaximumSizeChangeIsEnabled
        {
            get { return (bool)GetValue(AdditionalFilterMaximumSizeChangeIsEnabledProperty); }
            set { SetValue(AdditionalFilterMaximumSizeChangeIsEnabledProperty, value); }
        }

        public int AdditionalFilterMaximumSizeChange
        {
            get { return (int)GetValue(AdditionalFilterMaximumSizeChangeProperty); }
            set { SetValue(AdditionalFilterMaximumSizeChangeProperty, value); }
        }

        public bool CountingOnlyIsEnabled
        {
            get { return (bool)GetValue(CountingOnlyIsEnabledProperty); }
            set { SetValue(CountingOnlyIsEnabledProperty, value); }
        }

        public int CountingOnlyAmount
        {
            get { return (int)GetValue(CountingOnlyAmountProperty); }
            set { SetValue(CountingOnlyAmountProperty, value); }
        }

        public int CountingOnlyLoiteringTime
        {
            get { return (int)GetValue(CountingOnlyLoiteringTimeProperty); }
            set { SetValue(CountingOnlyLoiteringTimeProperty, value); }
        }

        private ObservableCollection<Tuple<VcaCountingOccupancyType, string>> _countingOccupancyModesBinding;
        public ObservableCollection<Tuple<VcaCountingOccupancyType, string>> CountingOccupancyModesBinding
        {
            get { return _countingOccupancyModesBinding; }
            protected set { if (Equals(_countingOccupancyModesBinding, value)) { return; } _countingOccupancyModesBinding = value; RaisePropertyChanged(() => CountingOccupancyModesBinding); }
        }

        private ObservableCollection<Tuple<VcaCountingOccupancyTime, string>> _countingOccupancyTimesBinding;
        public ObservableCollection<Tuple<VcaCountingOccupancyTime, string>> CountingOccupancyTimesBinding
        {
            get { return _countingOccupancyTimesBinding; }
            protected set { if (Equals(_countingOccupancyTimesBinding, value)) { return; } _countingOccupancyTimesBinding = value; RaisePropertyChanged(() => CountingOccupancyTimesBinding); }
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

        private RelayCommand _pictureBoxShowRuleShapesCommand;
        public RelayCommand PictureBoxShowRuleShapesCommand
        {
            get { return _pictureBoxShowRuleShapesCommand; }
            protected set { if (Equals(_pictureBoxShowRuleShapesCommand, value)) { return; } _pictureBoxShowRuleShapesCommand = value; RaisePropertyChanged(() => PictureBoxShowRuleShapesCommand); }
        }

        private RelayCommand _deleteShapeCommand;
        public RelayCommand DeleteShapeCommand
        {
            get { return _deleteShapeCommand; }
            protected set { if (Equals(_deleteShapeCommand, value)) { return; } _deleteShapeCommand = value; RaisePropertyChanged(() => DeleteShapeCommand); }
        }
        private RelayCommand _deleteAllShapesCommand;
        public RelayCommand DeleteAllShapesCommand
        {
            get { return _deleteAllShapesCommand; }
            protected set { if (Equals(_deleteAllShapesCommand, value)) { return; } _deleteAllShapesCommand = value; RaisePropertyChanged(() => DeleteAllShapesCommand); }
        }

        private ICommand _pictureBoxAoiCommand;
        public ICommand PictureBoxAoiCommand
        {
            get { return _pictureBoxAoiCommand; }
            protected set { if (Equals(_pictureBoxAoiCommand, value)) { return; } _pictureBoxAoiCommand = value; RaisePropertyChanged(() => PictureBoxAoiCommand); }
        }

        private ICommand _pictureBoxTripWireCommand;
        public ICommand PictureBoxTripWireCommand
        {
            get { return _pictureBoxTripWireCommand; }
            protected set { if (Equals(_pictureBoxTripWireCommand, value)) { return; } _pictureBoxTripWireCommand = value; RaisePropertyChanged(() => PictureBoxTripWireCommand); }
        }

        private ICommand _pictureBoxMultilineTripwireCommand;
        public ICommand PictureBoxMultilineTripwireCommand
        {
            get { return _pictureBoxMultilineTripwireCommand; }
            protected set { if (Equals(_pictureBoxMultilineTripwireCommand, value)) { return; } _pictureBoxMultilineTripwireCommand = value; RaisePropertyChanged(() => PictureBoxMultilineTripwireCommand); }
        }

        public bool SupportsShapeVisualizing
        {
            get { return (bool)GetValue(SupportsShapeVisualizingProperty); }
            set { SetValue(SupportsShapeVisualizingProperty, value); }
        }

        public bool SupportsShapeEditing
        {
            get { return (bool)GetValue(SupportsShapeEditingProperty); }
            set { SetValue(SupportsShapeEditingProperty, value); }
        }

        public bool IsTripwireAddingEnabled
        {
            get { return (bool)GetValue(IsTripwireAddingEnabledProperty); }
            set { SetValue(IsTripwireAddingEnabledProperty, value); }
        }

        public bool IsAoiAddingEnabled
        {
            get { return (bool)GetValue(IsAoiAddingEnabledProperty); }
            set { SetValue(IsAoiAddingEnabledProperty, value); }
        }

        private ObservableCollection<Tuple<VcaSceneChangeTypes, string>> _sceneChangeTypesBinding;
        public ObservableCollection<Tuple<VcaSceneChangeTypes, string>> SceneChangeTypesBinding
        {
            get { return _sceneChangeTypesBinding; }
            protected set { if (Equals(_sceneChangeTypesBinding, value)) { return; } _sceneChangeTypesBinding = value; RaisePropertyChanged(() => SceneChangeTypesBinding); }
        }

        public Tuple<VcaSceneChangeTypes, string> SelectedSceneChangeType
        {
            get { return (Tuple<VcaSceneChangeTypes, string>)GetValue(SelectedSceneChangeTypeProperty); }
            set { SetValue(SelectedSceneChangeTypeProperty, value); }
        }

        public bool SupportsSceneChange
        {
            get { return (bool)GetValue(SupportsSceneChangeProperty); }
            set { SetValue(SupportsSceneChangeProperty, value); }
        }

        public bool SupportsTripwireParameters
        {
            get { return (bool)GetValue(SupportsTripwireParametersProperty); }
            set { SetValue(SupportsTripwireParametersProperty, value); }
        }

        public bool SupportsAoiParameters
        {
            get { return (bool)GetValue(SupportsAoiParametersProperty); }
            set { SetValue(SupportsAoiParametersProperty, value); }
        }

        public bool SupportsFilterForMinimumSize
        {
            get { return (bool)GetValue(SupportsFilterForMinimumSizeProperty); }
            set { SetValue(SupportsFilterForMinimumSizeProperty, value); }
        }

        public bool SupportsFilterForMaximumSize
        {
            get { return (bool)GetValue(SupportsFilterForMaximumSizeProperty); }
            set { SetValue(SupportsFilterForMaximumSizeProperty, value); }
        }

        public bool SupportsCountingParameters
        {
            get { return (bool)GetValue(SupportsCountingParametersProperty); }
            set { SetValue(SupportsCountingParametersProperty, value); }
        }

        public bool SupportsDisplayCountingDataInLiveMode
        {
            get { return (bool)GetValue(SupportsDisplayCountingDataInLiveModeProperty); }
            set { SetValue(SupportsDisplayCountingDataInLiveModeProperty, value); }
        }

        public bool SupportsAdditionalFilters
        {
            get { return (bool)GetValue(SupportsAdditionalFiltersProperty); }
            set { SetValue(SupportsAdditionalFiltersProperty, value); }
        }

        public bool SupportsTestingWithArchiveData
        {
            get { return (bool)GetValue(SupportsTestingWithArchiveDataProperty); }
            set { SetValue(SupportsTestingWithArchiveDataProperty, value); }
        }

        public VCACameraViewType CameraViewType
        {
            get { return (VCACameraViewType)GetValue(CameraViewTypeProperty); }
            set { SetValue(CameraViewTypeProperty, value); }
        }

        public string RuleTypeName
        {
            get { return (string)GetValue(RuleTypeNameProperty); }
            set { SetValue(RuleTypeNameProperty, value); }
        }

        public bool ShowDoubleTripwireProperties
        {
            get { return (bool)GetValue(ShowDoubleTripwirePropertiesProperty); }
            set { SetValue(ShowDoubleTripwirePropertiesProperty, value); }
        }

        /// <summary>
        /// Live-mode accumulation choice, loaded from and saved to
        /// Rule.TypeOfCountingAccumulationForLiveMode for every rule; AccumulationTypes supplies
        /// the options.
        /// </summary>
        public VcaTypeOfAccumulation SelectedLiveModeAccumulationType
        {
            get { return (VcaTypeOfAccumulation)GetValue(SelectedLiveModeAccumulationTypeProperty); }
            set { SetValue(SelectedLiveModeAccumulationTypeProperty, value); }
        }

        /// <summary>
        /// Default enNone; a change marks the page changed.
        /// </summary>
        public static readonly DependencyProperty SelectedLiveModeAccumulationTypeProperty = DependencyProperty.Register("SelectedLiveModeAccumulationType", typeof(VcaTypeOfAccumulation), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(VcaTypeOfAccumulation.enNone, OnPagePropertyChanged));

        private ObservableCollection<VcaTypeOfAccumulation> _accumulationTypes;
        public ObservableCollection<VcaTypeOfAccumulation> AccumulationTypes
        {
            get { return _accumulationTypes; }
            protected set { if (Equals(_accumulationTypes, value)) { return; } _accumulationTypes = value; RaisePropertyChanged(() => AccumulationTypes); }
        }

        private ObservableCollection<Tuple<string, VcaTriggerType>> _triggerTypesBinding;
        /// <summary>
        /// Each entry pairs display text with a trigger type, text first, unlike the other option
        /// lists. InitCapabilitiesOV6 fills it per channel type.
        /// </summary>
        public ObservableCollection<Tuple<string, VcaTriggerType>> TriggerTypesBinding
        {
            get { return _triggerTypesBinding; }
            protected set { if (Equals(_triggerTypesBinding, value)) { return; } _triggerTypesBinding = value; RaisePropertyChanged(() => TriggerTypesBinding); }
        }

        public Tuple<string, VcaTriggerType> SelectedTriggerType
        {
            get { return (Tuple<string, VcaTriggerType>)GetValue(SelectedTriggerTypeProperty); }
            set { SetValue(SelectedTriggerTypeProperty, value); }
        }

        /// <summary>
        /// Uses OnTriggerTypeChanged, which runs UpdateGUI for OV6 rules so the parameter groups
        /// follow the trigger.
        /// </summary>
        public static readonly DependencyProperty SelectedTriggerTypeProperty = DependencyProperty.Register("SelectedTriggerType", typeof(Tuple<string, VcaTriggerType>), typeof(VcaRuleConfigPageViewModel), new UIPropertyMetadata(OnTriggerTypeChanged));

        #endregion dependency properties

        #region Properties

        /// <summary>
        /// Private drawing state. Leaving RULE_SHAPE for NONE also resets ShapeDrawingVM to
        /// ShapeType.None.
        /// </summary>
        private VcaRuleDrawingMode CurrentDrawingMode
        {
            get
            {
                return _currentDrawingModeProperty;
            }
            set
            {
                // Setting the current mode again returns early without raising PropertyChanged.
                if (_currentDrawingModeProperty == value)
                    return;

                //reset shape drawing control
                if (_currentDrawingModeProperty == VcaRuleDrawingMode.RULE_SHAPE)
                {
                    if (ShapeDrawingVM != null && value == VcaRuleDrawingMode.NONE)
                        ShapeDrawingVM.SetCurrentDrawingMode(ShapeType.None);
                }

                _currentDrawingModeProperty = value;
                RaisePropertyChanged(() => CurrentDrawingMode);
            }
        }

        /// <summary>
        /// RULE_SHAPE sends a finished drawing into the rule shape cache. The four filter modes
        /// pick the filter (MIN or MAX) and the rectangle: FOREGROUND writes NearRectangle and
        /// BACKGROUND writes FarRectangle.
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
        /// Part of the delete commands' CanExecute. It is false while filter rectangles are shown
        /// or being edited, keeping both delete commands disabled, and ShowRuleShapes sets it true
        /// again.
        /// </summary>
        private bool _canDelete = true;

        // contains the shapes currently in the shape drawing canvas
        private UniversalShapeCollection _ruleShapesCache = new UniversalShapeCollection();
        // contains the meta shapes currently drawn
        private readonly List<Shape> _metaShapes = new List<Shape>();


        /// <summary>
        /// Drawing canvas view model created in InitShapeDrawingViewModel. Many calls cast it to
        /// AbstractShapeDrawingControlViewModel for the element methods and events.
        /// </summary>
        private ShapeDrawingControlViewModel _shapeDrawingVM;

        /// <summary>
        /// Gets or sets the ShapeDrawingVM property.
        /// </summary>
        public ShapeDrawingControlViewModel ShapeDrawingVM
        {
            get { return _shapeDrawingVM; }
            protected set { if (Equals(_shapeDrawingVM, value)) { return; } _shapeDrawingVM = value; RaisePropertyChanged(() => ShapeDrawingVM); }
        }

        /// <summary>
        /// Maximum number of tripwires. It stays -1 until PrepareGuiForTripwireOV6 sets 1 for TWS
        /// channels or 2 otherwise.
        /// </summary>
        private int _supportedNumberOfTripwires = -1;
        #endregion Properties

        #region command handler

        /// <summary>
        /// InitCommands creates both commands without a CanExecute condition.
        /// </summary>
        public ICommand SwitchTripwireLineorderCommand { get { return _switchTripwireLineorderCommand; } private set { if (Equals(_switchTripwireLineorderCommand, value)) { return; } _switchTripwireLineorderCommand = value; RaisePropertyChanged(() => SwitchTripwireLineorderCommand); } }
        public ICommand ResetCounterCommand { get { return _resetCounterCommand; } private set { if (Equals(_resetCounterCommand, value)) { return; } _resetCounterCommand = value; RaisePropertyChanged(() => ResetCounterCommand); } }
        private ICommand _resetCounterCommand;
        private ICommand _switchTripwireLineorderCommand;

        /// <summary>
        /// After confirmation, resets the counter for this rule by its UniqueID and installation
        /// when rule and channel are available; otherwise it calls the parameterless reset.
        /// </summary>
        private void ResetCounterCommandHandler()
        {
            var questionNoMsg = Resource1.Analytics_DeleteCountingDataMsg;
            var desc = Resource1.Analytics_DeleteCountingDataDsc;
            VmsDialogResult res = VmsDialogs.ShowQuestion(questionNoMsg, desc, false);
            if (res == VmsDialogResult.Yes)
            {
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
        /// Swaps the two tripwires everywhere they are held: the canvas elements, the cache (which
        /// decides save order) and the two direction selections, so each direction stays with its
        /// line. It does nothing unless exactly two shapes are cached.
        /// </summary>
        private void SwitchTripwireLineorderCommandhandler()
        {
            if (_ruleShapesCache.Count == 2)
            {
                ShapeDrawingVM.SwarpElements(0, 1);
                var first = _ruleShapesCache[0];
                var second = _ruleShapesCache[1];
                _ruleShapesCache[0] = second;
                _ruleShapesCache[1] = first;
                // Setting the selections fires OnTripwireDirectionChanged, which redraws the
                // arrows for the swapped lines.
                var tempDirection = this.SelectedFirstTripwireDirection;
                SelectedFirstTripwireDirection = SelectedSecondTripwireDirection;
                SelectedSecondTripwireDirection = tempDirection;
                Modified(this, null);
            }
        }

        /// <summary>
        /// updates the rule with a new minmum size filter
        /// </summary>
        private void UpdateEntityMinSizeFilter()
        {
            // Stores the single drawn rectangle into the minimum filter; any other number of
            // canvas shapes is ignored. The rectangle is read from corners 0, 1 and 2 as top-left,
            // top-right and bottom-right, the same order the show handlers use when they build
            // rectangle shapes.
            if (Rule is VideoAnalysisRuleOV6)
            {
                var VideoAnalysisRule = Rule as VideoAnalysisRuleOV6;
                var relCanvasElements = ((AbstractShapeDrawingControlViewModel)ShapeDrawingVM).GetRelativeShapes();
                //collect Canvaselements
                if (relCanvasElements.Count != 1)
                {
                    return;
                }
                var shape = relCanvasElements[0];
                var x = shape.Points[0].X;
                var y = shape.Points[0].Y;
                // Example: points (0.1, 0.2), (0.4, 0.2) and (0.4, 0.6) give x 0.1, y 0.2, width
                // 0.3 and height 0.4.
                var width = shape.Points[1].X - shape.Points[0].X;
                var height = shape.Points[2].Y - shape.Points[1].Y;
                var rect = new Rect(x, y, width, height);

                // FOREGROUND sets NearRectangle and BACKGROUND sets FarRectangle; in the MAX modes
                // the minimum filter is left unchanged.
                if (CurrentDrawingMode == VcaRuleDrawingMode.FILTER_MIN_FOREGROUND)
                {
                    VideoAnalysisRule.MinimumFilter.NearRectangle = rect;
                }
                else if (CurrentDrawingMode == VcaRuleDrawingMode.FILTER_MIN_BACKGROUND)
                {
                    VideoAnalysisRule.MinimumFilter.FarRectangle = rect;
                }
            }
        }

        /// <summary>
        /// updates the rule with a new maximum size filter
        /// </summary>
        private void UpdateEntityMaxSizeFilter()
        {
            // Same steps as UpdateEntityMinSizeFilter, but writes into MaximumFilter for the two
            // MAX drawing modes.
            if (Rule is VideoAnalysisRuleOV6)
            {
                var VideoAnalysisRule = Rule as VideoAnalysisRuleOV6;
                var relCanvasElements = ((AbstractShapeDrawingControlViewModel)ShapeDrawingVM).GetRelativeShapes();
                //collect Canvaselements
                if (relCanvasElements.Count != 1)
                {
                    return;
                }
                var ss = relCanvasElements[0];
                var x = ss.Points[0].X;
                var y = ss.Points[0].Y;
                var width = ss.Points[1].X - ss.Points[0].X;
                var height = ss.Points[2].Y - ss.Points[1].Y;
                var rect = new Rect(x, y, width, height);

                if (CurrentDrawingMode == VcaRuleDrawingMode.FILTER_MAX_FOREGROUND)
                {
                    VideoAnalysisRule.MaximumFilter.NearRectangle = rect;
                }
                else if (CurrentDrawingMode == VcaRuleDrawingMode.FILTER_MAX_BACKGROUND)
                {
                    VideoAnalysisRule.MaximumFilter.FarRectangle = rect;
                }
            }
        }

        /// <summary>
        /// Shows the minimum filter's near and far rectangles on a cleared canvas with perspective
        /// drawing on, skipping any rectangle whose corners all lie at (0, 0). Deletion is disabled
        /// first, so the delete commands stay off while filter rectangles are on screen.
        /// </summary>
        private void FilterForMinimumSizeShowCommandHandler()
        {
            _canDelete = false;
            DeleteShapeCommand.FireCanExecuteChanged();
            DeleteAllShapesCommand.FireCanExecuteChanged();

            ((AbstractShapeDrawingControlViewModel)ShapeDrawingVM).ClearElements();
            ShapeDrawingVM.IsPerspectivalDrawingEnabled = true;
            if (Rule is VideoAnalysisRuleOV6)
            {
                var VideoAnalysisRule = Rule as VideoAnalysisRuleOV6;
                var foregroundRect = VideoAnalysisRule.MinimumFilter.NearRectangle;
                UniversalShape foregroundShape = new UniversalShape(ShapeType.eRectangle, new Point[] { foregroundRect.TopLeft, foregroundRect.TopRight, foregroundRect.BottomRight, foregroundRect.BottomLeft });
                // A rectangle whose corners all lie at the origin is not drawn.
                if (!IsCleanShape(foregroundShape))
                {
                    ShapeDrawingVM.AddRelativeShapeToBeDrawn(foregroundShape, FilterForMinMaxForegroundColor);
                }
                var backgroundRect = VideoAnalysisRule.MinimumFilter.FarRectangle;

                UniversalShape backgroundShape = new UniversalShape(ShapeType.eRectangle, new Point[] { backgroundRect.TopLeft, backgroundRect.TopRight, backgroundRect.BottomRight, backgroundRect.BottomLeft });
                if (!IsCleanShape(backgroundShape))
                {
                    ShapeDrawingVM.AddRelativeShapeToBeDrawn(backgroundShape, FilterForMinMaxBackgroundColor);
                }
            }
        }

        /// <summary>
        /// Starts drawing the minimum filter's near rectangle: the canvas is cleared, the
        /// foreground colour set and rectangle drawing switched on.
        /// ShapeDrawingViewModel_OnShapeAdded receives the finished rectangle, saves it and shows
        /// both rectangles again.
        /// </summary>
        private void FilterForMinimumSizeEditForegroundCommandHandler()
        {
            _canDelete = false;
            DeleteShapeCommand.FireCanExecuteChanged();
            DeleteAllShapesCommand.FireCanExecuteChanged();

            // The mode is set before drawing starts, because OnShapeAdded uses it to decide where
            // the rectangle goes.
            CurrentDrawingMode = VcaRuleDrawingMode.FILTER_MIN_FOREGROUND;
            ((AbstractShapeDrawingControlViewModel)ShapeDrawingVM).ClearElements();
            ShapeDrawingVM.CurrentShapeColor = FilterForMinMaxForegroundColor;
            ShapeDrawingVM.SetCurrentDrawingMode(ShapeType.eRectangle);
        }

        /// <summary>
        /// Same as the foreground handler, but the rectangle goes to the minimum filter's far
        /// rectangle and is drawn in the background colour.
        /// </summary>
        private void FilterForMinimumSizeEditBackgroundCommandHandler()
        {
            _canDelete = false;
            DeleteShapeCommand.FireCanExecuteChanged();
            DeleteAllShapesCommand.FireCanExecuteChanged();

            CurrentDrawingMode = VcaRuleDrawingMode.FILTER_MIN_BACKGROUND;
            ((AbstractShapeDrawingControlViewModel)ShapeDrawingVM).ClearElements();
            ShapeDrawingVM.CurrentShapeColor = FilterForMinMaxBackgroundColor;
            ShapeDrawingVM.SetCurrentDrawingMode(ShapeType.eRectangle);
        }

        /// <summary>
        /// Maximum-filter counterpart of the minimum show handler. Here the near rectangle is drawn
        /// purple and the far one yellow, not in the configured colours.
        /// </summary>
        private void FilterForMaximumSizeShowCommandHandler()
        {
            _canDelete = false;
            DeleteShapeCommand.FireCanExecuteChanged();
            DeleteAllShapesCommand.FireCanExecuteChanged();
            ((AbstractShapeDrawingControlViewModel)ShapeDrawingVM).ClearElements();
            ShapeDrawingVM.IsPerspectivalDrawingEnabled = true;
            if (Rule is VideoAnalysisRuleOV6)
            {
                var VideoAnalysisRule = Rule as VideoAnalysisRuleOV6;
                var foregroundRect = VideoAnalysisRule.MaximumFilter.NearRectangle;
                UniversalShape foregroundShape = new UniversalShape(ShapeType.eRectangle, new Point[] { foregroundRect.TopLeft, foregroundRect.TopRight, foregroundRect.BottomRight, foregroundRect.BottomLeft });
                if (!IsCleanShape(foregroundShape))
                {
                    ShapeDrawingVM.AddRelativeShapeToBeDrawn(foregroundShape, Colors.Purple);
                }

                var backgroundRect = VideoAnalysisRule.MaximumFilter.FarRectangle;
                UniversalShape backgroundShape = new UniversalShape(ShapeType.eRectangle, new Point[] { backgroundRect.TopLeft, backgroundRect.TopRight, backgroundRect.BottomRight, backgroundRect.BottomLeft });
                if (!IsCleanShape(backgroundShape))
                {
                    ShapeDrawingVM.AddRelativeShapeToBeDrawn(backgroundShape, Colors.Yellow);
                }
            }
        }

        /// <summary>
        /// Starts drawing the maximum filter's near rectangle in the foreground colour.
        /// </summary>
        private void FilterForMaximumSizeEditForegroundCommandHandler()
        {
            _canDelete = false;
            DeleteShapeCommand.FireCanExecuteChanged();
            DeleteAllShapesCommand.FireCanExecuteChanged();
            CurrentDrawingMode = VcaRuleDrawingMode.FILTER_MAX_FOREGROUND;
            ((AbstractShapeDrawingControlViewModel)ShapeDrawingVM).ClearElements();
            ShapeDrawingVM.CurrentShapeColor = FilterForMinMaxForegroundColor;
            ShapeDrawingVM.SetCurrentDrawingMode(ShapeType.eRectangle);
        }

        /// <summary>
        /// Starts drawing the maximum filter's far rectangle in the background colour.
        /// </summary>
        private void FilterForMaximumSizeEditBackgroundCommandHandler()
        {
            _canDelete = false;
            DeleteShapeCommand.FireCanExecuteChanged();
            DeleteAllShapesCommand.FireCanExecuteChanged();
            CurrentDrawingMode = VcaRuleDrawingMode.FILTER_MAX_BACKGROUND;
            ((AbstractShapeDrawingControlViewModel)ShapeDrawingVM).ClearElements();
            ShapeDrawingVM.CurrentShapeColor = FilterForMinMaxBackgroundColor;
            ShapeDrawingVM.SetCurrentDrawingMode(ShapeType.eRectangle);
        }

        /// <summary>
        /// True when every point lies at (0, 0). A Rect whose four values are all zero has all four
        /// corners at the origin, so its shape counts as clean; one corner elsewhere makes the
        /// result false.
        /// </summary>
        private bool IsCleanShape(UniversalShape shape)
        {
            bool isClean = true;
            foreach (var point in shape.Points)
            {
                if (point.X != 0 || point.Y != 0)
                {
                    if (isClean)
                    {
                        isClean = false;
                    }
                }
            }
            return isClean;
        }

        /// <summary>
        /// Replaces the cache with CreateCopy copies of every shape now on the canvas, in canvas
        /// order; UpdateEntityForOV6 saves from this cache.
        /// </summary>
        private void UpdateCachedRuleShapes()
        {
            _ruleShapesCache.Clear();
            foreach (UniversalShape shape in ((AbstractShapeDrawingControlViewModel)ShapeDrawingVM).GetRelativeShapes())
            {
                _ruleShapesCache.Add(shape.CreateCopy());
            }
        }

        /// <summary>
        /// Draws the ruleShape from the cache in the background.
        /// </summary>
        private void ShowRuleShapes()
        {
            // Clears the canvas and draws each cached shape as a new shape with the same type,
            // points and ID. It then rebuilds the arrows, allows deletion and refreshes both
            // delete commands. Nothing happens while shape editing is unsupported or before
            // ShapeDrawingVM exists.
            if (SupportsShapeEditing && ShapeDrawingVM != null)
            {
                // The selection flag is reset because the canvas is about to be rebuilt.
                IsShapeSelected = false;
                ((AbstractShapeDrawingControlViewModel)ShapeDrawingVM).ClearElements();
                foreach (UniversalShape shape in _ruleShapesCache)
                {
                    UniversalShape newShape = new UniversalShape(shape.Type, shape.Points);
                    newShape.ID = shape.ID;
                    ShapeDrawingVM.AddRelativeShapeToBeDrawn(newShape);
                }
                // The arrows are rebuilt for the redrawn shapes; both arrow lists are cleared
                // first so no arrow is added twice.
                _metaShapes.Clear();
                ShapeDrawingVM.ClearMetaShapes();
                UpdateTripwireArrowDirections();
                ShowMetaShapes();
                _canDelete = true;
                DeleteShapeCommand.FireCanExecuteChanged();
                DeleteAllShapesCommand.FireCanExecuteChanged();
            }
        }

        /// <summary>
        /// Adds each arrow to the canvas as a fixed element that can be neither dragged nor
        /// resized.
        /// </summary>
        private void ShowMetaShapes()
        {
            foreach (Shape s in _metaShapes)
            {
                DragEnabledContainerCanvas.SetCanItemBeDragged(s, false);
                DragEnabledContainerCanvas.SetCanItemBeResized(s, false);
                ((AbstractShapeDrawingControlViewModel)ShapeDrawingVM).AddElement(s);
            }
        }

        /// <summary>
        /// Brings the canvas back from a filter view to the rule shapes, with deletion allowed
        /// again.
        /// </summary>
        private void PictureBoxShowRuleShapesCommandHandler()
        {
            this._canDelete = true;
            ShowRuleShapes();
        }

        /// <summary>
        /// ShapeDrawingViewModel_OnShapeDeleted, the handler for the canvas's OnElementDeleted
        /// event, keeps the cache in step with deletions.
        /// </summary>
        private void PictureBoxDeleteShapeCommandHandler()
        {
            ShapeDrawingVM.DeleteSelectedShape();
        }

        /// <summary>
        /// Deletes every canvas shape through the drawing view model; the cache follows through
        /// ShapeDrawingViewModel_OnShapeDeleted.
        /// </summary>
        private void PictureBoxDeleteAllShapesCommandHandler()
        {
            ShapeDrawingVM.DeleteAllShapes();
        }

        /// <summary>
        /// Handles the event when a shape is added to the drawing canvas.
        /// </summary>
        /// <param name="sender">event sender</param>
        private void ShapeDrawingViewModel_OnShapeAdded(object sender)
        {
            // Runs when the canvas reports a finished shape. A rule shape refreshes the cache,
            // command states, arrows and add limits; a filter rectangle is saved to the rule and
            // the filter view redrawn. Each case ends by leaving drawing mode, raising Modified
            // and showing the canvas elements again, which PictureBoxEditShapeCommandHandler may
            // have hidden.
            switch (CurrentDrawingMode)
            {
                case VcaRuleDrawingMode.RULE_SHAPE:
                    // The cache is refreshed before the command states, because DeleteAll and Show
                    // test the cache size.
                    UpdateCachedRuleShapes();
                    DeleteAllShapesCommand.FireCanExecuteChanged();
                    PictureBoxShowRuleShapesCommand.FireCanExecuteChanged();
                    _metaShapes.Clear();
                    ShapeDrawingVM.ClearMetaShapes();
                    UpdateTripwireArrowDirections();
                    ShowMetaShapes();
                    // Tripwire drawing stops once the canvas holds the limit; with a limit of 2,
                    // the second line disables adding and ends drawing mode.
                    if (RuleType == VcaRuleBaseType.eTripWire)
                    {
                        //disable adding too much tripwires
                        if (ShapeDrawingVM.ShapeCount >= _supportedNumberOfTripwires)
                        {
                            IsTripwireAddingEnabled = false;
                            ShapeDrawingVM.SetCurrentDrawingMode(ShapeType.None);
                        }

                        if (ShapeDrawingVM.ShapeCount > 1)
                        {
                            ShowDoubleTripwireProperties = true;
                        }
                        else
                        {
                            ShowDoubleTripwireProperties = false;
                        }
                    }
                    else if (RuleType == VcaRuleBaseType.eAoi)
                    {
                        // An AOI rule holds one area, so drawing one disables further areas.
                        IsAoiAddingEnabled = false;
                    }
                    break;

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
            // After RULE_SHAPE the property setter already resets the canvas drawing mode; the
            // next line resets it for the filter modes as well.
            CurrentDrawingMode = VcaRuleDrawingMode.NONE;
            ShapeDrawingVM.SetCurrentDrawingMode(ShapeType.None);
            Modified(this, new EventArgs());

            ((AbstractShapeDrawingControlViewModel)ShapeDrawingVM).ShowElements();
        }

        /// <summary>
        /// Refreshes the cache from the canvas and redraws it, then re-enables adding: tripwires
        /// when below the limit, the AOI area in every case. The double-tripwire settings are
        /// hidden when fewer than two lines remain.
        /// </summary>
        private void ShapeDrawingViewModel_OnShapeDeleted(object sender)
        {
            // The cache is refreshed before ShowRuleShapes, which redraws the canvas from the
            // cache and would otherwise bring the deleted shape back.
            UpdateCachedRuleShapes();
            ShowRuleShapes();
            PictureBoxShowRuleShapesCommand.FireCanExecuteChanged();

            if (RuleType == VcaRuleBaseType.eTripWire)
            {
                if (ShapeDrawingVM.ShapeCount < _supportedNumberOfTripwires)
                {
                    IsTripwireAddingEnabled = true;
                }

                if (ShapeDrawingVM.ShapeCount < 2)
                {
                    ShowDoubleTripwireProperties = false;
                }
            }
            else if (RuleType == VcaRuleBaseType.eAoi)
            {
                IsAoiAddingEnabled = true;
            }

            Modified(this, new EventArgs());
        }

        /// <summary>
        /// Starts drawing a rule shape of the given type. Perspective drawing is turned off and the
        /// cached shapes redrawn; for an area the existing elements are hidden while the new one is
        /// drawn, while lines leave them visible. ShapeDrawingViewModel_OnShapeAdded shows the
        /// elements again.
        /// </summary>
        private void PictureBoxEditShapeCommandHandler(ShapeType type)
        {
            ShapeDrawingVM.IsPerspectivalDrawingEnabled = false;
            ShowRuleShapes();
            switch (type)
            {
                case ShapeType.eLine:
                case ShapeType.eMultiLine:
                    break;

                default:
                    ((AbstractShapeDrawingControlViewModel)ShapeDrawingVM).HideElements();
                    break;
            }
            ShapeDrawingVM.SetCurrentDrawingMode(type);
            CurrentDrawingMode = VcaRuleDrawingMode.RULE_SHAPE;
        }

        #endregion command handler

        #region Prepare Gui for trigger types

        /// <summary>
        /// Resets the supported-element flags and, for OV6 rules, enables the tripwire groups.
        /// </summary>
        private void PrepareGuiForTripwire()
        {
            ResetPropertiesForSupportedElements();
            if (Rule is VideoAnalysisRuleOV6)
            {
                this.PrepareGuiForTripwireOV6();
            }
        }

        /// <summary>
        /// Tripwire layout: tripwire parameters and both size filters on. TWS channels allow one
        /// tripwire and show live counting data; other channels allow two, with duration and
        /// crossing order. Example: a non-TWS channel with one cached line gives 1 &lt; 2, so
        /// adding stays enabled.
        /// </summary>
        private void PrepareGuiForTripwireOV6()
        {
            SupportsTripwireParameters = true;
            _supportedNumberOfTripwires = 0;
            SupportsParameterDuration = false;
            SupportsParameterCrossingOrder = false;
            SupportsFilterForMaximumSize = true;
            SupportsFilterForMinimumSize = true;
            SupportsAdditionalFilters = true;

            // temporary hotfix until the VCA configuration GUI is fully dynamic
            if (LayerLightweightEntity.Type == EntityType.ENTITY_VIDEOANALYSISIVO_IOT_TWS_CHANNEL_SENSOR || 
                LayerLightweightEntity.Type == EntityType.ENTITY_VIDEOANALYSISIVO_VA_TWS_CHANNEL_SENSOR)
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
            IsTripwireAddingEnabled = _ruleShapesCache.Count < _supportedNumberOfTripwires;
        }

        private void PrepareGuiForSceneChange()
        {
            ResetPropertiesForSupportedElements();
            if (Rule is VideoAnalysisRuleOV6)
            {
                this.PrepareGuiForSceneChangeOV6();
            }
        }

        /// <summary>
        /// Scene change shows the change-type group and turns off shape visualizing.
        /// </summary>
        private void PrepareGuiForSceneChangeOV6()
        {
            SupportsSceneChange = true;
            SupportsShapeVisualizing = false;
        }

        private void PrepareGuiForAoi()
        {
            ResetPropertiesForSupportedElements();
            if (Rule is VideoAnalysisRuleOV6)
            {
                this.PrepareGuiForAoiOV6();
            }
        }

        /// <summary>
        /// AOI layout: redraws the cached shapes, hides duration, second direction, left-behind and
        /// loiter parameters, then enables groups by trigger. Occupancy also forces the section
        /// view; dwell counting shows the counting parameters; left-behind and loitering show their
        /// own time parameter plus the AOI group; other triggers show just the AOI group. Both size
        /// filters and the additional filters are enabled for every AOI trigger.
        /// </summary>
        private void PrepareGuiForAoiOV6()
        {
            ShowRuleShapes();
            SupportsParameterDuration = false;
            SupportsParameterSecondDirection = false;
            SupportsTargetIsLeftBehind = false;
            SupportsTargetLoiters = false;

            // With no trigger selected, none of the trigger-dependent groups is enabled.
            if (SelectedTriggerType != null)
            {
                if (SelectedTriggerType.Item2 == VcaTriggerType.eCountOccupancy)
                {
                    // When the view was not already a section, this runs OnViewTypeChangedOV6 and
                    // so calls UpdateGUI again from inside UpdateGUI.
                    SelectedAoiViewType = AoiViewTypesBinding.Find(t => t.Item1.Equals(VcaViewType.eSection));
                    SupportsCountingParameters = true;
                    SupportsDisplayCountingDataInLiveMode = true;
                }
                else if (SelectedTriggerType.Item2 == VcaTriggerType.eCountDwells)
                {
                    SupportsCountingParameters = true;
                    SupportsDisplayCountingDataInLiveMode = true;
                }
                else if (SelectedTriggerType.Item2 == VcaTriggerType.eLeftBehind)
                {
                    SupportsTargetIsLeftBehind = true;
                    SupportsAoiParameters = true;
                }
                else if (SelectedTriggerType.Item2 == VcaTriggerType.eLoitering)
                {
                    SupportsTargetLoiters = true;
                    SupportsAoiParameters = true;
                }
                else
                {
                    SupportsAoiParameters = true;
                }
            }
            SupportsParameterCrossingOrder = false;
            SupportsFilterForMaximumSize = true;
            SupportsFilterForMinimumSize = true;
            SupportsAdditionalFilters = true;
        }

        /// <summary>
        /// Resets all properties that are used to represent whether a certain kind of configuration element or whether a certain configuration element parameter is supported.
        /// </summary>
        private void ResetPropertiesForSupportedElements()
        {
            // Baseline before each PrepareGui call: the optional groups are off, while the detail
            // flags (crossing order, duration, second direction, left-behind, loiters) and shape
            // visualizing are on for the rule-specific method to trim.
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

        #endregion Prepare Gui for trigger types

        /// <summary>
        /// For an analytics device, makes sure the camera view belongs to the device's camera,
        /// applies its video classification and frame rate, turns on tracking data and subscribes
        /// to installation events again. Other layer entities get only the base behaviour.
        /// </summary>
        public override void PageShow()
        {
            base.PageShow();

            if (LayerHeavyweightEntity is AnalyticsDevice)
            {
                // A camera view showing a different camera is disposed and rebuilt below.
                if (GridObjectVM != null && ((CameraGridObjectViewModel)(object)GridObjectVM).CameraID != (LayerHeavyweightEntity as AnalyticsDevice).CameraID)
                {
                    GridObjectVM.Dispose();
                    GridObjectVM = null;
                }

                if (GridObjectVM == null)
                {
                    // When the lookup fails or returns no camera entity, the page shows no camera
                    // view.
                    var resultVideoSourc = EntityAgent.GetHeavyweightEntityByID<VideoSourceEntity>((LayerHeavyweightEntity as AnalyticsDevice).CameraID);
                    if ((resultVideoSourc.Result != Error.OK) || (resultVideoSourc.ReturnValue == null))
                    {
                        GridObjectVM = null;
                    }
                    else
                    {
                        // A new view gets the shape drawing overlay and is selected. The device's
                        // CameraFPS, cast to int, fills all three slots of the frame-rate setting.
                        GridObjectVM = GridObjectViewModel.GetInstance(resultVideoSourc.ReturnValue, (IGridObjectManager)null, true);
                        GridObjectVM.AddControlToOSD(_shapeDrawingOverlayControl);
                        GridObjectVM.IsSelected = true;
                        var videoClassification = (LayerHeavyweightEntity as AnalyticsDevice).VideoClassification;
                        ((CameraGridObjectImpl)((CameraGridObjectViewModel)GridObjectVM).GridObject).SetAlternativeVideoClassification(videoClassification);
                        var fpsValue = (LayerHeavyweightEntity as AnalyticsDevice).CameraFPS;
                        ((CameraGridObjectImpl)((CameraGridObjectViewModel)GridObjectVM).GridObject).SetFramerate(new CamSettings<int>((int)fpsValue, (int)fpsValue, (int)fpsValue), new CamSettings<StreamingMode>(0, 0, 0));
                    }
                }
                else
                {
                    // An existing view for the same camera keeps its overlay; only video
                    // classification, selection and frame rate are applied again.
                    var videoClassification = (LayerHeavyweightEntity as AnalyticsDevice).VideoClassification;
                    ((CameraGridObjectImpl)((CameraGridObjectViewModel)GridObjectVM).GridObject).SetAlternativeVideoClassification(videoClassification);
                    GridObjectVM.IsSelected = true;
                    var fpsValue = (LayerHeavyweightEntity as AnalyticsDevice).CameraFPS;
                    ((CameraGridObjectImpl)((CameraGridObjectViewModel)GridObjectVM).GridObject).SetFramerate(new CamSettings<int>((int)fpsValue, (int)fpsValue, (int)fpsValue), new CamSettings<StreamingMode>(0, 0, 0));
                }

                // Tracking data is switched on each time the page is shown, if it is off.
                if (GridObjectVM is CameraGridObjectViewModel gridObjVM)
                {
                    gridObjVM.OnGridObjectShow();
                    if (!((ICameraGridObject)gridObjVM.GridObject).ShowTrackingData)
                    {
                        ((ICameraGridObject)gridObjVM.GridObject).ShowTrackingData = true;
                    }
                }

                // Removing before adding keeps a single subscription when PageShow runs repeatedly
                // or after Init has already subscribed.
                InstallationManager.GetInstance().GetInstallation(LayerHeavyweightEntity.InstallationID).EventAgent.HeavyweightEventReceived -= EventAgent_HeavyweightEventReceived;
                InstallationManager.GetInstance().GetInstallation(LayerHeavyweightEntity.InstallationID).EventAgent.HeavyweightEventReceived += EventAgent_HeavyweightEventReceived;
            }
        }

        /// <summary>
        /// Hides the camera view, if one exists, and stops listening for installation events;
        /// PageShow restores both.
        /// </summary>
        public override void PageHide()
        {
            base.PageHide();
            GridObjectVM?.OnGridObjectHide();
            DeregisterFromEventAgent();
        }

        #region ShapeDrawingLogic

        /// <summary>
        /// Creates the canvas model with rectangles, areas, lines and multi-lines allowed, connects
        /// its add, delete, resize and selection events to this page, and turns dragging off.
        /// </summary>
        private void InitShapeDrawingViewModel()
        {
            ShapeDrawingVM = new ShapeDrawingControlViewModel();
            ShapeDrawingVM.SetSupportedDrawingModes(ShapeType.eRectangle | ShapeType.eArea | ShapeType.eLine | ShapeType.eMultiLine);
            ((AbstractShapeDrawingControlViewModel)ShapeDrawingVM).OnElementAdded += ShapeDrawingViewModel_OnShapeAdded;
            ((AbstractShapeDrawingControlViewModel)ShapeDrawingVM).OnElementDeleted += ShapeDrawingViewModel_OnShapeDeleted;
            ((AbstractShapeDrawingControlViewModel)ShapeDrawingVM).OnSizeChangedEvent += ShapeDrawingVideoImageSizeChangedEvent;
            ShapeDrawingVM.ElementSelected += ShapeDrawingViewModel_ElementSelected;
            ShapeDrawingVM.ElementDeselected += ShapeDrawingViewModel_ElementDeselected;
            ShapeDrawingVM.DefaultShapeColor = SolneDorColors.Blue;
            ShapeDrawingVM.LineColorsList = _tripwireLinesColorList;
            ((AbstractShapeDrawingControlViewModel)ShapeDrawingVM).IsDraggingEnabled = false;
        }

        /// <summary>
        /// Arrow positions depend on the canvas size, so they are recomputed and added again
        /// whenever the video image changes size.
        /// </summary>
        private void ShapeDrawingVideoImageSizeChangedEvent()
        {
            _metaShapes.Clear();
            UpdateTripwireArrowDirections();
            ShowMetaShapes();
        }

        #endregion ShapeDrawingLogic

        #region init methods

        /// <summary>
        /// Each command is a RelayCommand. The delete and show commands have CanExecute predicates
        /// over _canDelete, IsShapeSelected and the cache size, so handlers that change those call
        /// FireCanExecuteChanged.
        /// </summary>
        private void InitCommands()
        {
            DeleteRuleCommand = new RelayCommand(param => this.DeleteRuleCommandHandler());
            ResetCounterCommand = new RelayCommand(param => this.ResetCounterCommandHandler());
            SwitchTripwireLineorderCommand = new RelayCommand(param => this.SwitchTripwireLineorderCommandhandler());

            FilterForMinimumSizeShowCommand = new RelayCommand(param => this.FilterForMinimumSizeShowCommandHandler());
            FilterForMinimumSizeEditForegroundCommand = new RelayCommand(param => this.FilterForMinimumSizeEditForegroundCommandHandler());
            FilterForMinimumSizeEditBackgroundCommand = new RelayCommand(param => this.FilterForMinimumSizeEditBackgroundCommandHandler());

            FilterForMaximumSizeShowCommand = new RelayCommand(param => this.FilterForMaximumSizeShowCommandHandler());
            FilterForMaximumSizeEditForegroundCommand = new RelayCommand(param => this.FilterForMaximumSizeEditForegroundCommandHandler());
            FilterForMaximumSizeEditBackgroundCommand = new RelayCommand(param => this.FilterForMaximumSizeEditBackgroundCommandHandler());

            // Deleting one shape needs a selected shape and deletion allowed; deleting all needs
            // deletion allowed and a non-empty cache; the show command needs a non-empty cache.
            DeleteShapeCommand = new RelayCommand(param => this.PictureBoxDeleteShapeCommandHandler(), param => IsShapeSelected && _canDelete);
            DeleteAllShapesCommand = new RelayCommand(param => this.PictureBoxDeleteAllShapesCommandHandler(), param => _canDelete && _ruleShapesCache.Count > 0);
            PictureBoxShowRuleShapesCommand = new RelayCommand(param => this.PictureBoxShowRuleShapesCommandHandler(), param => _ruleShapesCache.Count > 0);

            // The three drawing buttons share PictureBoxEditShapeCommandHandler and differ only in
            // the shape type.
            PictureBoxAoiCommand = new RelayCommand(param => this.PictureBoxEditShapeCommandHandler(ShapeType.eArea));
            PictureBoxTripWireCommand = new RelayCommand(param => this.PictureBoxEditShapeCommandHandler(ShapeType.eLine));
            PictureBoxMultilineTripwireCommand = new RelayCommand(param => this.PictureBoxEditShapeCommandHandler(ShapeType.eMultiLine));
        }

        /// <summary>
        /// Init the bindings which are supported by the rule and enables and disabled the GUI elements.
        /// </summary>
        private void InitCapabilities()
        {
            // Capabilities are set up only for OV6 rules; for other rules the trigger list stays
            // empty.
            if (Rule is VideoAnalysisRuleOV6)
            {
                InitCapabilitiesOV6();
            }
        }

        /// <summary>
        /// Inits the trigger types supported by the device.
        /// </summary>
        private void InitCapabilitiesOV6()
        {
            // Rebuilds the trigger list from the channel type. Both TWS channels offer leaves,
            // enters, loiters, occupancy and dwell time; the heatmap channel offers leaves,
            // enters, disappears and appears; the VA channel offers eight triggers; the inside
            // channel offers only inside and selects it. Other channel types get an empty list.
            EntityType chType = LayerLightweightEntity.Type;

            //init triggertypes
            TriggerTypesBinding.Clear();

            if (chType == EntityType.ENTITY_VIDEOANALYSISIVO_IOT_TWS_CHANNEL_SENSOR)
            {
                var tuponeLeaves = new Tuple<string, VcaTriggerType>(Resource1.Vca_Config_Rule_TargetLeaves, VcaTriggerType.eExit);
                this.TriggerTypesBinding.Add(tuponeLeaves);
                var tuponeEnters = new Tuple<string, VcaTriggerType>(Resource1.Vca_Config_Rule_TargetEnters, VcaTriggerType.eEnter);
                this.TriggerTypesBinding.Add(tuponeEnters);
                var tuponeLoitering = new Tuple<string, VcaTriggerType>(Resource1.Vca_Config_Rule_TargetLoiters, VcaTriggerType.eLoitering);
                this.TriggerTypesBinding.Add(tuponeLoitering);
                var tupOccupancy = new Tuple<string, VcaTriggerType>(Resource1.Vca_Config_Rule_Occupancy, VcaTriggerType.eCountOccupancy);
                TriggerTypesBinding.Add(tupOccupancy);
                var tupDwellTime = new Tuple<string, VcaTriggerType>(Resource1.Vca_Config_Rule_DwellTime, VcaTriggerType.eCountDwells);
                TriggerTypesBinding.Add(tupDwellTime);
            }
            else if (chType == EntityType.ENTITY_VIDEOANALYSISIVO_VA_TWS_CHANNEL_SENSOR)
            {
                var tuponeLeaves = new Tuple<string, VcaTriggerType>(Resource1.Vca_Config_Rule_TargetLeaves, VcaTriggerType.eExit);
                this.TriggerTypesBinding.Add(tuponeLeaves);
                var tuponeEnters = new Tuple<string, VcaTriggerType>(Resource1.Vca_Config_Rule_TargetEnters, VcaTriggerType.eEnter);
                this.TriggerTypesBinding.Add(tuponeEnters);
                var tuponeLoitering = new Tuple<string, VcaTriggerType>(Resource1.Vca_Config_Rule_TargetLoiters, VcaTriggerType.eLoitering);
                this.TriggerTypesBinding.Add(tuponeLoitering);
                var tupOccupancy = new Tuple<string, VcaTriggerType>(Resource1.Vca_Config_Rule_Occupancy, VcaTriggerType.eCountOccupancy);
                TriggerTypesBinding.Add(tupOccupancy);
                var tupDwellTime = new Tuple<string, VcaTriggerType>(Resource1.Vca_Config_Rule_DwellTime, VcaTriggerType.eCountDwells);
                TriggerTypesBinding.Add(tupDwellTime);
            }
            else if (chType == EntityType.ENTITY_VIDEOANALYSISIVO_HEATMAP_CHANNEL_SENSOR)
            {
                var tuponeLeaves = new Tuple<string, VcaTriggerType>(Resource1.Vca_Config_Rule_TargetLeaves, VcaTriggerType.eExit);
                this.TriggerTypesBinding.Add(tuponeLeaves);
                var tuponeEnters = new Tuple<string, VcaTriggerType>(Resource1.Vca_Config_Rule_TargetEnters, VcaTriggerType.eEnter);
                this.TriggerTypesBinding.Add(tuponeEnters);
                var tuponeDisappears = new Tuple<string, VcaTriggerType>(Resource1.Vca_Config_Rule_TargetDisappears, VcaTriggerType.eDisappear);
                this.TriggerTypesBinding.Add(tuponeDisappears);
                var tupAppear = new Tuple<string, VcaTriggerType>(Resource1.Vca_Config_Rule_TargetAppears, VcaTriggerType.eAppear);
                this.TriggerTypesBinding.Add(tupAppear);
            }
            else if (chType == EntityType.ENTITY_VIDEOANALYSISIVO_VA_CHANNEL_SENSOR)
            {
                var tuponeLeaves = new Tuple<string, VcaTriggerType>(Resource1.Vca_Config_Rule_TargetLeaves, VcaTriggerType.eExit);
                TriggerTypesBinding.Add(tuponeLeaves);
                var tuponeEnters = new Tuple<string, VcaTriggerType>(Resource1.Vca_Config_Rule_TargetEnters, VcaTriggerType.eEnter);
                this.TriggerTypesBinding.Add(tuponeEnters);
                var tuponeDisappears = new Tuple<string, VcaTriggerType>(Resource1.Vca_Config_Rule_TargetDisappears, VcaTriggerType.eDisappear);
                this.TriggerTypesBinding.Add(tuponeDisappears);
                var tupAppear = new Tuple<string, VcaTriggerType>(Resource1.Vca_Config_Rule_TargetAppears, VcaTriggerType.eAppear);
                this.TriggerTypesBinding.Add(tupAppear);
                var tupInside = new Tuple<string, VcaTriggerType>(Resource1.Vca_Config_Rule_TargetIsInside, VcaTriggerType.eInside);
                this.TriggerTypesBinding.Add(tupInside);
                var tupTakenAway = new Tuple<string, VcaTriggerType>(Resource1.Vca_Config_Rule_TargetIsTakenAway, VcaTriggerType.eTakenAway);
                this.TriggerTypesBinding.Add(tupTakenAway);
                var tupLeftBehind = new Tuple<string, VcaTriggerType>(Resource1.Vca_Config_Rule_TargetIsLeftBehind, VcaTriggerType.eLeftBehind);
                this.TriggerTypesBinding.Add(tupLeftBehind);
                var tuponeLoitering = new Tuple<string, VcaTriggerType>(Resource1.Vca_Config_Rule_TargetLoiters, VcaTriggerType.eLoitering);
                this.TriggerTypesBinding.Add(tuponeLoitering);
            }
            else if (chType == EntityType.ENTITY_VIDEOANALYSISIVO_INSIDE_CHANNEL_SENSOR)
            {
                // As the single option, inside is selected right away.
                var tuponeContains = new Tuple<string, VcaTriggerType>(Resource1.Vca_Config_Rule_TargetIsInside, VcaTriggerType.eInside);
                TriggerTypesBinding.Add(tuponeContains);
                SelectedTriggerType = tuponeContains;
            }
        }

        /// <summary>
        /// Inits the tripwire directions and crossing order.
        /// </summary>
        private void InitTripwireDirectionsAndCrossingOrderBindings()
        {
            // Three direction options (any, direction A, direction B) shared by both tripwires,
            // both starting at any; then two crossing orders (any, tripwire 1 first), starting at
            // any.
            TripwireDirectionsBinding.Clear();
            var upAnyDirection = new Tuple<VcaTripwireDirection, string>(VcaTripwireDirection.eAny, Resource1.Vca_Config_TripwireDirection_Any);
            this.TripwireDirectionsBinding.Add(upAnyDirection);
            var upFirstDirection = new Tuple<VcaTripwireDirection, string>(VcaTripwireDirection.eFirstLegal, Resource1.Vca_Config_TripwireDirection_DirectionA);
            this.TripwireDirectionsBinding.Add(upFirstDirection);
            var upSecondDirection = new Tuple<VcaTripwireDirection, string>(VcaTripwireDirection.eSecondLegal, Resource1.Vca_Config_TripwireDirection_DirectionB);
            this.TripwireDirectionsBinding.Add(upSecondDirection);
            this.SelectedFirstTripwireDirection = upAnyDirection;
            this.SelectedSecondTripwireDirection = upAnyDirection;

            TripwireCrossingDirectionsBinding.Clear();
            var upAnyCrossingOrder = new Tuple<VcaTripwireOrder, string>(VcaTripwireOrder.eAny, Resource1.Vca_Config_TripwireCrossingOrder_Any);
            this.TripwireCrossingDirectionsBinding.Add(upAnyCrossingOrder);
            var upFirstTripwireCrossing = new Tuple<VcaTripwireOrder, string>(VcaTripwireOrder.eFirstLegal, Resource1.Vca_Config_TripwireCrossingOrder_Tw1First);
            this.TripwireCrossingDirectionsBinding.Add(upFirstTripwireCrossing);
            this.SelectedTripwireCrossingDirection = upAnyCrossingOrder;
        }

        /// <summary>
        /// Inits the aoi plane and view type property bindings.
        /// </summary>
        private void InitAoiPlaneAndViewTypeBindings()
        {
            // Two plane types with ground selected, followed by two view types.
            AoiPlaneTypesBinding.Clear();
            var upGroundPlaneType = new Tuple<VcaPlaneType, string>(VcaPlaneType.eGround, Resource1.Vca_Config_AoiPlaneType_Ground);
            this.AoiPlaneTypesBinding.Add(upGroundPlaneType);
            var upImagePlaneType = new Tuple<VcaPlaneType, string>(VcaPlaneType.eImage, Resource1.Vca_Config_AoiPlaneType_Image);
            this.AoiPlaneTypesBinding.Add(upImagePlaneType);
            this.SelectedAoiPlaneType = upGroundPlaneType;

            AoiViewTypesBinding.Clear();
            var upAoiViewTypeSection = new Tuple<VcaViewType, string>(VcaViewType.eSection, Resource1.Vca_Config_AoiViewType_Section);
            AoiViewTypesBinding.Add(upAoiViewTypeSection);
            var upAoiViewTypeWholeFrame = new Tuple<VcaViewType, string>(VcaViewType.eWholeFrame, Resource1.Vca_Config_AoiViewType_WholeFrame);
            AoiViewTypesBinding.Add(upAoiViewTypeWholeFrame);

            // IgnoreModified is saved and restored rather than reset to false, so a caller already
            // holding it true keeps it true. For OV6 rules, this selection runs
            // OnViewTypeChangedOV6 and UpdateGUI.
            bool bCache = this.IgnoreModified;
            this.IgnoreModified = true;
            this.SelectedAoiViewType = upAoiViewTypeSection;
            this.IgnoreModified = bCache;
        }

        /// <summary>
        /// Inits the occupancy mode and time property bindings.
        /// </summary>
        private void InitOccupancyModeAndTimeBindings()
        {
            // Three occupancy modes starting at atLeast, then two time types starting at Any;
            // UpdateViewModelForOV6 later selects the rule's values from these lists.
            CountingOccupancyModesBinding.Clear();
            var upOccupancyModeAtLeast = new Tuple<VcaCountingOccupancyType, string>(VcaCountingOccupancyType.atLeast, Resource1.Vca_Config_Counting_OccupancyMode_AtLeast);
            this.CountingOccupancyModesBinding.Add(upOccupancyModeAtLeast);
            var upOccupancyModeExactly = new Tuple<VcaCountingOccupancyType, string>(VcaCountingOccupancyType.exactly, Resource1.Vca_Config_Counting_OccupancyMode_Exactly);
            this.CountingOccupancyModesBinding.Add(upOccupancyModeExactly);
            var upOccupancyModeNoMoreThan = new Tuple<VcaCountingOccupancyType, string>(VcaCountingOccupancyType.noMoreThan, Resource1.Vca_Config_Counting_OccupancyMode_NotMoreThan);
            this.CountingOccupancyModesBinding.Add(upOccupancyModeNoMoreThan);
            this.SelectedCountingOccupancyMode = upOccupancyModeAtLeast;

            CountingOccupancyTimesBinding.Clear();
            var upAnyOccupancyTime = new Tuple<VcaCountingOccupancyTime, string>(VcaCountingOccupancyTime.Any, Resource1.Vca_Config_Counting_OccupancyTime_Any);
            this.CountingOccupancyTimesBinding.Add(upAnyOccupancyTime);
            var upSecondsOccupancyTime = new Tuple<VcaCountingOccupancyTime, string>(VcaCountingOccupancyTime.Seconds, Resource1.Vca_Config_Counting_OccupancyTime_Seconds);
            this.CountingOccupancyTimesBinding.Add(upSecondsOccupancyTime);
            this.SelectedCountingOccupancyTime = upAnyOccupancyTime;
        }

        /// <summary>
        /// Gets or sets whether a shape is selected.
        /// </summary>
        private bool IsShapeSelected { get; set; }

        /// <summary>
        /// Selection events from the canvas keep IsShapeSelected in step and refresh the delete-one
        /// command.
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

        /// <summary>
        /// Inits the scene change types.
        /// </summary>
        private void InitSceneChangeTypes()
        {
            // Six scene-change options with Any selected first.
            SceneChangeTypesBinding.Clear();
            var anyTuple = new Tuple<VcaSceneChangeTypes, string>(VcaSceneChangeTypes.eAny, Resource1.Vca_SceneChangeType_Any);
            SceneChangeTypesBinding.Add(anyTuple);
            SceneChangeTypesBinding.Add(new Tuple<VcaSceneChangeTypes, string>(VcaSceneChangeTypes.eLightOn, Resource1.Vca_SceneChangeType_LightOn));
            SceneChangeTypesBinding.Add(new Tuple<VcaSceneChangeTypes, string>(VcaSceneChangeTypes.eLightOff, Resource1.Vca_SceneChangeType_LightOff));
            SceneChangeTypesBinding.Add(new Tuple<VcaSceneChangeTypes, string>(VcaSceneChangeTypes.eLight, Resource1.Vca_SceneChangeType_LightOnOrOff));
            SceneChangeTypesBinding.Add(new Tuple<VcaSceneChangeTypes, string>(VcaSceneChangeTypes.eGlobalMotionChange, Resource1.Vca_SceneChangeType_UnknownEvent));
            SceneChangeTypesBinding.Add(new Tuple<VcaSceneChangeTypes, string>(VcaSceneChangeTypes.eTampering, Resource1.Vca_SceneChangeType_Tampering));
            SelectedSceneChangeType = anyTuple;
        }

        /// <summary>
        /// Six accumulation choices, starting with enNone, listed as the options for
        /// SelectedLiveModeAccumulationType.
        /// </summary>
        private void InitAccumulationTypes()
        {
            AccumulationTypes.Clear();
            AccumulationTypes.Add(VcaTypeOfAccumulation.enNone);
            AccumulationTypes.Add(VcaTypeOfAccumulation.enTrigger);
            AccumulationTypes.Add(VcaTypeOfAccumulation.enOccupancy);
            AccumulationTypes.Add(VcaTypeOfAccumulation.enTotalCount);
            AccumulationTypes.Add(VcaTypeOfAccumulation.enEntries);
            AccumulationTypes.Add(VcaTypeOfAccumulation.enExits);
        }
        #endregion init methods
    }
}
