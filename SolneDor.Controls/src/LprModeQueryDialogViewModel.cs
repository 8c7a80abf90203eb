using System;
using System.Collections.ObjectModel;
using System.Windows;
using SolneDor.BusinessLogic;
using SolneDor.Base;
using SolneDor.TextResources;
using System.Windows.Controls;
using SolneDor.DataAccess;
using NG = SolneDor.BusinessLogic.NG;

namespace SolneDor.Controls
{
    public class LprModeQueryDialogViewModel : DependencyObject
    {


        /// <summary>
        /// Flag to control that events are only handled after initializaion of filter panel
        /// </summary>
        private bool InitDone = false;

        /// <summary>
        /// checks if events already registered
        /// </summary>
        private bool AlreadyRegisteredForEvents = false;
        
        /// <summary>
        /// Flag to control if plate text should be filtered
        /// </summary>
        public bool FilterLicensePlateText
        {
            get { return (bool)GetValue(FilterLicensePlateTextProperty); }
            set { SetValue(FilterLicensePlateTextProperty, value); }
        }
        public static readonly DependencyProperty FilterLicensePlateTextProperty = 
            DependencyProperty.Register("FilterLicensePlateText", typeof(bool), typeof(LprModeQueryDialogViewModel),
            new UIPropertyMetadata((PropertyChangedCallback)OnPropertyChanged));

        /// <summary>
        /// Flag to control if container code text should be filtered
        /// </summary>
        public bool FilterContainerCodeText
        {
            get { return (bool)GetValue(FilterContainerCodeTextProperty); }
            set { SetValue(FilterContainerCodeTextProperty, value); }
        }
        public static readonly DependencyProperty FilterContainerCodeTextProperty =
            DependencyProperty.Register("FilterContainerCodeText", typeof(bool), typeof(LprModeQueryDialogViewModel),
            new UIPropertyMetadata((PropertyChangedCallback)OnPropertyChanged));

        /// <summary>
        /// Flag to control if panels should be filtered 
        /// </summary>
        public bool FilterGroups
        {
            get { return (bool)GetValue(FilterGroupsProperty); }
            set { SetValue(FilterGroupsProperty, value); }
        }
        public static readonly DependencyProperty FilterGroupsProperty =
            DependencyProperty.Register("FilterGroups", typeof(bool), typeof(LprModeQueryDialogViewModel));

        /// <summary>
        /// Flag to control if lanes should be filtered 
        /// </summary>
        public bool FilterLanes
        {
            get { return (bool)GetValue(FilterLaneProperty); }
            set { SetValue(FilterLaneProperty, value); }
        }
        public static readonly DependencyProperty FilterLaneProperty =
            DependencyProperty.Register("FilterLanes", typeof(bool), typeof(LprModeQueryDialogViewModel));

        /// <summary>
        /// Flag to control if there is a time range filter 
        /// </summary>
        public bool FilterTimeRange
        {
            get { return (bool)GetValue(FilterTimeRangeProperty); }
            set { SetValue(FilterTimeRangeProperty, value); }
        }
        public static readonly DependencyProperty FilterTimeRangeProperty =
            DependencyProperty.Register("FilterTimeRange", typeof(bool), typeof(LprModeQueryDialogViewModel));

        /// <summary>
        /// Flag to control if statistics only should be filtered
        /// </summary>
        public bool FilterStatisticsOnly
        {
            get { return (bool)GetValue(FilterStatisticsOnlyProperty); }
            set { SetValue(FilterStatisticsOnlyProperty, value); }
        }
        public static readonly DependencyProperty FilterStatisticsOnlyProperty =
            DependencyProperty.Register("FilterStatisticsOnly", typeof(bool), typeof(LprModeQueryDialogViewModel),
            new UIPropertyMetadata((PropertyChangedCallback)OnPropertyChanged));

        /// <summary>
        /// Content to filter on plates
        /// </summary>
        public string LicensePlateText
        {
            get { return (string)GetValue(LicensePlateTextProperty); }
            set { SetValue(LicensePlateTextProperty, value); }
        }
        public static readonly DependencyProperty LicensePlateTextProperty = 
            DependencyProperty.Register("LicensePlateText", typeof(string), typeof(LprModeQueryDialogViewModel),
            new UIPropertyMetadata("",
            new PropertyChangedCallback(LprModeQueryDialogViewModel.OnPropertyChanged)));

        /// <summary>
        /// Content to filter on container codes
        /// </summary>
        public string ContainerCodeText
        {
            get { return (string)GetValue(ContainerCodeTextProperty); }
            set { SetValue(ContainerCodeTextProperty, value); }
        }
        public static readonly DependencyProperty ContainerCodeTextProperty =
            DependencyProperty.Register("ContainerCodeText", typeof(string), typeof(LprModeQueryDialogViewModel),
            new UIPropertyMetadata("",
            new PropertyChangedCallback(LprModeQueryDialogViewModel.OnPropertyChanged)));


        /// <summary>
        /// Sinlge filter value for begin of time range 
        /// </summary>
        public DateTime TimeFrom
        {
            get { return (DateTime)GetValue(TimeFromProperty); }
            set { SetValue(TimeFromProperty, value); }
        }
        public static readonly DependencyProperty TimeFromProperty =
            DependencyProperty.Register("TimeFrom", typeof(DateTime), typeof(LprModeQueryDialogViewModel),
            new UIPropertyMetadata(new PropertyChangedCallback(LprModeQueryDialogViewModel.OnPropertyChanged)));

        /// <summary>
        /// Sinlge filter value for end of time range 
        /// </summary>
        public DateTime TimeTill
        {
            get { return (DateTime)GetValue(TimeTillProperty); }
            set { SetValue(TimeTillProperty, value); }
        }
        public static readonly DependencyProperty TimeTillProperty =
            DependencyProperty.Register("TimeTill", typeof(DateTime), typeof(LprModeQueryDialogViewModel),
            new UIPropertyMetadata(new PropertyChangedCallback(LprModeQueryDialogViewModel.OnPropertyChanged)));

        /// <summary>
        /// Single filter for sorting result by date or incidence
        /// </summary>
        public LprFilterMode SortBy
        {
            get { return (LprFilterMode)GetValue(SortByProperty); }
            set { SetValue(SortByProperty, value); }
        }
        public static readonly DependencyProperty SortByProperty =
            DependencyProperty.Register("SortBy", typeof(LprFilterMode), typeof(LprModeQueryDialogViewModel));

        /// <summary>
        /// The selected query mode (license plates or container codes)
        /// </summary>
        public LprQueryMode SelectedQueryMode
        {
            get { return (LprQueryMode)GetValue(SelectedQueryModeProperty); }
            set { SetValue(SelectedQueryModeProperty, value); }
        }
        public static readonly DependencyProperty SelectedQueryModeProperty =
            DependencyProperty.Register("SelectedQueryMode", typeof(LprQueryMode), typeof(LprModeQueryDialogViewModel),
                                        new UIPropertyMetadata(new PropertyChangedCallback(OnPropertyChanged)));

        #region LPR3 Filter Properties
        /// <summary>
        /// Flag to control if corrected container codes (manuell correction or OCR failsafe) only should be filtered
        /// </summary>
        public bool FilterCorrectedContainerCodes
        {
            get { return (bool)GetValue(FilterCorrectedContainerCodesProperty); }
            set { SetValue(FilterCorrectedContainerCodesProperty, value); }
        }
        public static readonly DependencyProperty FilterCorrectedContainerCodesProperty =
            DependencyProperty.Register("FilterCorrectedContainerCodes", typeof(bool), typeof(LprModeQueryDialogViewModel));

        /// <summary>
        /// Flag to control if misclassified container codes only should be filtered
        /// </summary>
        public bool FilterMisclassifiedContainerCodes
        {
            get { return (bool)GetValue(FilterMisclassifiedContainerCodesProperty); }
            set { SetValue(FilterMisclassifiedContainerCodesProperty, value); }
        }
        public static readonly DependencyProperty FilterMisclassifiedContainerCodesProperty =
            DependencyProperty.Register("FilterMisclassifiedContainerCodes", typeof(bool), typeof(LprModeQueryDialogViewModel));

        /// <summary>
        /// Flag to control if cars without container only should be filtered 
        /// </summary>
        public bool FilterCarsWithoutContainer
        {
            get { return (bool)GetValue(FilterCarsWithoutContainerProperty); }
            set { SetValue(FilterCarsWithoutContainerProperty, value); }
        }
        public static readonly DependencyProperty FilterCarsWithoutContainerProperty =
            DependencyProperty.Register("FilterCarsWithoutContainer", typeof(bool), typeof(LprModeQueryDialogViewModel));
        #endregion

        /// <summary>
        /// When filtering by group IDs, the selected group IDs are retrieved.
        /// </summary>
        public Collection<long> SelectedGroups
        {
            get
            {
                // Built fresh on every read from the current check marks, so the list is empty
                // when nothing is checked.
                Collection<long> selectedGroups = new Collection<long>();

                foreach (QueryPanelItemViewModel item in GroupsBinding)
                {
                    if (item.IsChecked)
                    {
                        selectedGroups.Add(item.ID);
                    }
                }

                return selectedGroups;
            }
        }

        /// <summary>
        /// When filtering by lane IDs, the selected lane IDs are retrieved.
        /// </summary>
        public Collection<long> SelectedLanes
        {
            get
            {
                // Built fresh on every read; an empty result means no lane is checked.
                Collection<long> selectedLanes = new Collection<long>();

                foreach (QueryPanelItemViewModel item in LanesBinding)
                {
                    if (item.IsChecked)
                    {
                        selectedLanes.Add(item.ID);
                    }
                }

                return selectedLanes;
            }
        }

        /// <summary>
        /// The installationID
        /// </summary>
        private Guid InstallationID { get; set; }

        /// <summary>
        /// The EntityAgent to read connection attributes
        /// </summary>
        private IEntityAgent EntAgent
        {
            get
            {
                // Resolved on every access. The result is null when the installation is unknown,
                // and the Init helpers do not check for that.
                InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(this.InstallationID);
                if (installation != null)
                {      
                    return installation.EntityAgent;
                }

                return null;
            }
        }

        /// <summary>
        /// A collection for binding to all group ids
        /// </summary>
        public ObservableCollection<QueryPanelItemViewModel> GroupsBinding { get; private set; }

        /// <summary>
        /// A collection for binding to all lane ids
        /// </summary>
        public ObservableCollection<QueryPanelItemViewModel> LanesBinding { get; private set; }

        /// <summary>
        /// Stores all availible modes
        /// </summary>
        public ObservableCollection<string> ModesBinding { get; private set; }


        /// <summary>
        /// The change event handler
        /// </summary>
        /// <param name="source"></param>
        /// <param name="args"></param>
        private static void OnPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            LprModeQueryDialogViewModel view_model = (LprModeQueryDialogViewModel)source;
            // Property changes raised during Init, such as the default time range and query mode,
            // must not switch on filters. Without this guard, opening the dialog would already
            // enable the time range filter.
            if (view_model.InitDone == true)
            {
                if (args.Property == LicensePlateTextProperty)
                {
                    // The text flag follows the text: any non-empty value turns filtering on and
                    // clearing the box turns it off. A null value counts as non-empty here and
                    // turns the flag on.
                    if (view_model.LicensePlateText != "")
                    {
                        view_model.FilterLicensePlateText = true;
                    }
                    else
                    {
                        view_model.FilterLicensePlateText = false;
                    }
                }

                if (args.Property == ContainerCodeTextProperty)
                {
                    if (view_model.ContainerCodeText != "")
                    {
                        view_model.FilterContainerCodeText = true;
                    }
                    else
                    {
                        view_model.FilterContainerCodeText = false;
                    }
                }

                // Touching either end of the time range enables the time filter. Nothing here
                // turns it back off, because the flag is only ever set to true.
                if (args.Property == TimeFromProperty || args.Property == TimeTillProperty)
                {
                    view_model.FilterTimeRange = true;
                }
            }
        }

        public LprModeQueryDialogViewModel()
        {
            this.LanesBinding = new ObservableCollection<QueryPanelItemViewModel>();
            this.GroupsBinding = new ObservableCollection<QueryPanelItemViewModel>();
            this.ModesBinding = new ObservableCollection<string>();
        }

        /// <summary>
        /// Updates filter panel with new installation, filters etc
        /// </summary>
        /// <param name="installationID">the installationID</param>
        public void Init(Guid installationID)
        {
            InitDone = false;
            InstallationID = installationID;
            InitModes();
            InitGroups();
            InitLanes();
            InitTimeRange();

       
            // Init may be called again for another installation. The flag keeps the handler from
            // being added twice to the manager event, which would refresh lanes and groups twice
            // per event.
            if (!AlreadyRegisteredForEvents)
            {
                InstallationManager.GetInstance().HeavyweightEventReceived += EventAgent_HeavyweightEventReceived;
                AlreadyRegisteredForEvents = true;
            }

            // This is set last, so values written by the Init steps above never reach the
            // auto-filter logic in OnPropertyChanged.
            InitDone = true;
        }

        /// <summary>
        /// Reinitializes Groups and Lanes after changes in entity configuration
        /// </summary>
        /// <param name="obj"></param>
        void EventAgent_HeavyweightEventReceived(HeavyweightEvent obj)
        {
            // The agent is looked up once per event, because the installation may be gone; in that
            // case the event is ignored.
            IEntityAgent entity_agent = EntAgent;
            if (entity_agent != null)
            {
                LightweightEntity entity = entity_agent.GetLightweightEntity(obj.SourceID);
                if (entity != null)
                {
                    // Only lane and lane-group changes trigger a reload. A type that matches both
                    // is treated as a lane, because the lane check comes first.
                    if (entity_agent.IsEqualOrSubtypeOf(EntityType.CoreLane, entity.Type))
                    {
                        InitLanes();
                    }
                    else if (entity_agent.IsEqualOrSubtypeOf(EntityType.CoreLaneGroup, entity.Type))
                    {
                        InitGroups();
                    }
                }
            }
        }

        /// <summary>
        /// Initializes the combobox with LPR modes
        /// </summary>
        private void InitModes()
        {
            ModesBinding.Clear();
            string mode_license_plates = Resource1.LPR_Mode_QueryDialog_LincensePlate;
            string mode_container_codes = Resource1.LPR_Mode_QueryDialog_Containercode;

            ModesBinding.Add(mode_license_plates);
            ModesBinding.Add(mode_container_codes);

            // Resets the mode on each Init. The order of ModesBinding above matches the two query
            // modes.
            SelectedQueryMode = LprQueryMode.LincensePlates;
        }

        /// <summary>
        /// Initialize the binding for all group IDs
        /// </summary>
        private void InitGroups()
        {
            // The event can arrive on a background thread, but the bound collection must be
            // changed on the UI thread. So the call re-enters itself through the dispatcher and
            // returns early.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action(InitGroups));
                return;
            }
            // The checked group IDs are captured before the rebuild, so a configuration change
            // keeps the user's group selection.
            Collection<long> oldSelection = SelectedGroups;
            this.GroupsBinding.Clear();

            foreach (SolneDor.BusinessLogic.LightweightEntity obj in EntAgent.GetLightweightEntitiesByType(EntityType.CoreLaneGroup))
            {
                // Groups the current user may not query are left out, so they can never end up in
                // SelectedGroups.
                if (obj.CurrentUserHasRight(RightType.Query))
                {
                    QueryPanelItemViewModel item = new QueryPanelItemViewModel(obj, oldSelection.Contains(obj.ID));
                    item.IsCheckedChanged += new QueryPanelItemViewModel.IsCheckedChangedEventHandler(GroupItem_IsCheckedChanged);
                    this.GroupsBinding.Add(item);
                }
            }
        }

        private void InitTimeRange()
        {
            DateTime now = System.DateTime.Now;
            // The default window is the last 24 hours. For example, opening at 10:00 gives a range
            // from 10:00 yesterday to 10:00 today.
            TimeFrom = now - (new TimeSpan(1, 0, 0, 0));
            TimeTill = now;
        }

        /// <summary>
        /// Initialize the binding for all lane IDs
        /// </summary>
        private void InitLanes()
        {
            // Same marshalling as InitGroups: the configuration event may run off the UI thread.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action(InitLanes));
                return;
            }
            this.LanesBinding.Clear();

            // Unlike groups, lanes are listed without a query-right check.
            foreach (SolneDor.BusinessLogic.LightweightEntity obj in EntAgent.GetLightweightEntitiesByType(EntityType.CoreLane))
            {
                QueryPanelItemViewModel item = new QueryPanelItemViewModel(obj, false);
                item.IsCheckedChanged += new QueryPanelItemViewModel.IsCheckedChangedEventHandler(LaneItem_IsCheckedChanged);
                this.LanesBinding.Add(item);
            }
        }

        

        /// <summary>
        /// Sets the filter variables when some group got marked or unmarked.
        /// </summary>
        void GroupItem_IsCheckedChanged(long id, bool isChecked)
        {
            // A newly checked item always enables the filter. An uncheck only disables it when no
            // other group is still checked.
            if (isChecked)
            {
                this.FilterGroups = true;
            }
            else
            {
                bool someGroupStillChecked = false;

                foreach (QueryPanelItemViewModel item in GroupsBinding)
                {
                    if (item.IsChecked)
                    {
                        someGroupStillChecked = true;
                        break;
                    }
                }

                this.FilterGroups = someGroupStillChecked;
            }
        }

        /// <summary>
        /// Sets the filter variables when some lane got marked or unmarked.
        /// </summary>
        void LaneItem_IsCheckedChanged(long id, bool isChecked)
        {
            // Same rule as for groups: the lane filter stays on while at least one lane remains
            // checked.
            if (isChecked)
            {
                this.FilterLanes = true;
            }
            else
            {
                bool someLaneStillChecked = false;

                foreach (QueryPanelItemViewModel item in LanesBinding)
                {
                    if (item.IsChecked)
                    {
                        someLaneStillChecked = true;
                        break;
                    }
                }

                this.FilterLanes = someLaneStillChecked;
            }
        }
    }
}
