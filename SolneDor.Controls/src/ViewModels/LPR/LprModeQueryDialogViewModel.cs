/*
 * Backs a license-plate query dialog with WPF dependency properties for filter flags, plate text,
 * a time window and a sort mode, plus checkable lists of groups and lanes for one installation.
 * Init loads both lists and a one-day window ending now, then subscribes once to repository entity
 * events. When an event's source entity is a lane or a group, the matching list is rebuilt on the
 * UI thread and the checked IDs are kept. After Init, editing the plate text or either time bound
 * updates its filter flag, and checking items keeps FilterGroups and FilterLanes in step with the
 * lists. Dispose detaches the event handler.
 */
using SolneDor.BusinessLogic;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace SolneDor.Controls.ViewModels.LPR
{
    /// <summary>
    /// Init must be called before use, because the constructor leaves both lists empty and the
    /// other properties at their registered defaults.
    /// </summary>
    public class LprModeQueryDialogViewModel : DependencyObject, IDisposable
    {
        #region DependencyProperties

        public static readonly DependencyProperty FilterLicensePlateTextProperty =
            DependencyProperty.Register("FilterLicensePlateText", typeof(bool), typeof(LprModeQueryDialogViewModel), new UIPropertyMetadata(new PropertyChangedCallback(OnPropertyChanged)));
        public bool FilterLicensePlateText
        {
            get { return (bool)GetValue(FilterLicensePlateTextProperty); }
            set { SetValue(FilterLicensePlateTextProperty, value); }
        }

        public static readonly DependencyProperty FilterGroupsProperty =
            DependencyProperty.Register("FilterGroups", typeof(bool), typeof(LprModeQueryDialogViewModel));
        public bool FilterGroups
        {
            get { return (bool)GetValue(FilterGroupsProperty); }
            set { SetValue(FilterGroupsProperty, value); }
        }

        public static readonly DependencyProperty FilterLaneProperty =
            DependencyProperty.Register("FilterLanes", typeof(bool), typeof(LprModeQueryDialogViewModel));
        public bool FilterLanes
        {
            get { return (bool)GetValue(FilterLaneProperty); }
            set { SetValue(FilterLaneProperty, value); }
        }

        public static readonly DependencyProperty FilterTimeRangeProperty =
            DependencyProperty.Register("FilterTimeRange", typeof(bool), typeof(LprModeQueryDialogViewModel), new UIPropertyMetadata(new PropertyChangedCallback(OnPropertyChanged)));
        public bool FilterTimeRange
        {
            get { return (bool)GetValue(FilterTimeRangeProperty); }
            set { SetValue(FilterTimeRangeProperty, value); }
        }

        public static readonly DependencyProperty FilterStatisticsOnlyProperty =
            DependencyProperty.Register("FilterStatisticsOnly", typeof(bool), typeof(LprModeQueryDialogViewModel), new UIPropertyMetadata(new PropertyChangedCallback(OnPropertyChanged)));
        public bool FilterStatisticsOnly
        {
            get { return (bool)GetValue(FilterStatisticsOnlyProperty); }
            set { SetValue(FilterStatisticsOnlyProperty, value); }
        }

        /// <summary>
        /// Defaults to the empty string, which OnPropertyChanged treats as "no plate filter". A
        /// null value counts as non-empty there, so it turns the filter on.
        /// </summary>
        public static readonly DependencyProperty LicensePlateTextProperty =
            DependencyProperty.Register("LicensePlateText", typeof(string), typeof(LprModeQueryDialogViewModel), new UIPropertyMetadata("", new PropertyChangedCallback(OnPropertyChanged)));
        public string LicensePlateText
        {
            get { return (string)GetValue(LicensePlateTextProperty); }
            set { SetValue(LicensePlateTextProperty, value); }
        }

        /// <summary>
        /// InitTimeRange sets this during Init while _initDone is false, so that default never
        /// switches FilterTimeRange on.
        /// </summary>
        public static readonly DependencyProperty TimeFromProperty =
            DependencyProperty.Register("TimeFrom", typeof(DateTime), typeof(LprModeQueryDialogViewModel), new UIPropertyMetadata(new PropertyChangedCallback(OnPropertyChanged)));
        public DateTime TimeFrom
        {
            get { return (DateTime)GetValue(TimeFromProperty); }
            set { SetValue(TimeFromProperty, value); }
        }

        public static readonly DependencyProperty TimeTillProperty =
            DependencyProperty.Register("TimeTill", typeof(DateTime), typeof(LprModeQueryDialogViewModel), new UIPropertyMetadata(new PropertyChangedCallback(OnPropertyChanged)));
        public DateTime TimeTill
        {
            get { return (DateTime)GetValue(TimeTillProperty); }
            set { SetValue(TimeTillProperty, value); }
        }

        public static readonly DependencyProperty SortByProperty =
            DependencyProperty.Register("SortBy", typeof(LprFilterMode), typeof(LprModeQueryDialogViewModel));
        public LprFilterMode SortBy
        {
            get { return (LprFilterMode)GetValue(SortByProperty); }
            set { SetValue(SortByProperty, value); }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Builds a new collection from the checked items on every read, in list order. Callers get
        /// a snapshot, and it is empty when nothing is checked.
        /// </summary>
        public Collection<long> SelectedGroups
        {
            get
            {
                var result = new Collection<long>();

               foreach (var item in GroupsBinding)
               {
                   if (item.IsChecked)
                   {
                       result.Add(item.ID);
                   }
               }

                return result;
            }
        }

        public Collection<long> SelectedLanes
        {
            get
            {
                var result = new Collection<long>();

                foreach (var item in LanesBinding)
                {
                    if (item.IsChecked)
                    {
                        result.Add(item.ID);
                    }
                }

                return result;
            }
        }

        private Guid InstallationID { get; set; }

        /// <summary>
        /// Looks up the facade again on every read and returns null when the repository has none
        /// for InstallationID.
        /// </summary>
        private SolneDor.BusinessLogic.IEntityAgent EntAgent
        {
            get
            {
                var installation = _installationRepository.GetInstallationFacade(InstallationID);
                if (installation != null)
                {
                    return installation.EntityAgent;
                }

                return null;
            }
        }

        public ObservableCollection<QueryPanelItemViewModel> GroupsBinding
        {
            get;
            private set;
        }

        public ObservableCollection<QueryPanelItemViewModel> LanesBinding
        {
            get;
            private set;
        }

        #endregion

        #region privates 

        private IInstallationRepository _installationRepository;

        /// <summary>
        /// Stays false while Init assigns defaults, so OnPropertyChanged does not treat them as
        /// user edits.
        /// </summary>
        private bool _initDone;
        /// <summary>
        /// Lets Init run again, for example for another installation, without attaching the event
        /// handler a second time.
        /// </summary>
        private bool _alreadyRegisteredForEvents;

        #endregion


        /// <summary>
        /// Shared change callback for several properties. FilterLicensePlateText, FilterTimeRange
        /// and FilterStatisticsOnly also route here but reach no branch, so setting FilterTimeRange
        /// below re-enters this method without further effect.
        /// </summary>
        private static void OnPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            var me = (LprModeQueryDialogViewModel) source;

            if (me._initDone)
            {
                if (args.Property == LicensePlateTextProperty)
                {
                    // For example, "ABC" sets the flag to true and "" sets it to false.
                    me.FilterLicensePlateText = me.LicensePlateText != "";
                }
                else if (args.Property == TimeFromProperty || args.Property == TimeTillProperty)
                {
                    // Changing either end of the time range turns the time-range filter on.
                    me.FilterTimeRange = true;
                }
            }
        }

        //ctor
        public LprModeQueryDialogViewModel(IInstallationRepository installationRepository)
        {
            _installationRepository = installationRepository;
            LanesBinding = new ObservableCollection<QueryPanelItemViewModel>();
            GroupsBinding = new ObservableCollection<QueryPanelItemViewModel>();
        }

  
        /// <summary>
        /// _initDone is cleared first so that the time defaults set here don't raise the filter
        /// flags. The lists are rebuilt for the new installation, and checked IDs that still exist
        /// stay checked.
        /// </summary>
        public void Init(Guid installationID)
        {
            _initDone = false;
            InstallationID = installationID;
            InitGroups();
            InitLanes();
            InitTimeRange();
            if (!_alreadyRegisteredForEvents)
            {
                _installationRepository.HeavyweightEventReceived += EventAgent_HeavyweightEventReceived;
                _alreadyRegisteredForEvents = true;
            }
            _initDone = true;
        }

        /// <summary>
        /// Removing a handler that was never added is a no-op for C# events, so this works even if
        /// Init never ran.
        /// </summary>
        public void Dispose()
        {
            _installationRepository.HeavyweightEventReceived -= EventAgent_HeavyweightEventReceived;
        }

        /// <summary>
        /// May be raised off the UI thread; InitLanes and InitGroups marshal themselves. The lane
        /// test runs first and returns, so an entity type that matches both only reloads lanes.
        /// Unknown sources and a missing installation are ignored.
        /// </summary>
        private void EventAgent_HeavyweightEventReceived(HeavyweightEvent obj)
        {
            var EntAgent = this.EntAgent;
            if (EntAgent != null)
            {
                var source = EntAgent.GetLightweightEntity(obj.SourceID);

                if (source != null)
                {
                    if (EntAgent.IsEqualOrSubtypeOf(Base.EntityType.Lane, source.Type))
                    {
                        InitLanes();
                        return;
                    }
                    if (EntAgent.IsEqualOrSubtypeOf(Base.EntityType.Group, source.Type))
                    {
                        InitGroups();
                    }
                }
            }
        }

        #region private

        private void InitGroups()
        {
            // Dispatcher.Invoke is synchronous, so the caller waits until the rebuild has finished
            // on the UI thread.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new System.Action(InitGroups));
                return;
            }
            // Like lanes, the checked group IDs are captured before Clear, so a reload caused by
            // an entity event keeps the user's group selection.
            var oldSelection = SelectedGroups.ToList();
            GroupsBinding.Clear();
            var groups = EntAgent.GetLightweightEntitiesByType(Base.EntityType.Group);
            foreach (var group in groups)
            {
                // Only groups on which the current user holds the edit right are listed, so a
                // previously checked group drops out of the selection if that right is gone.
                if (group.CurrentUserHasRight(Base.RightType.EditRight))
                {
                    // An item starts checked when its ID was checked before the reload. For
                    // example, if the old selection is {5, 9}, group 9 comes back checked and
                    // group 7 does not.
                    var item = new QueryPanelItemViewModel((SolneDor.BusinessLogic.LightweightEntity)group, oldSelection.Any(id => group.ID == id));
                    item.IsCheckedChanged += GroupItem_IsCheckedChanged;
                    GroupsBinding.Add(item);
                }
        }
        }
        private void InitTimeRange()
        {
            var Now = DateTime.Now;
            // Subtracts one day from local time. For example, Now at 10:00 gives TimeFrom 10:00
            // the previous day.
            this.TimeFrom = Now - new TimeSpan(1, 0, 0, 0);
            this.TimeTill = Now;
        }
        private void InitLanes()
        {


            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new System.Action(InitLanes));
                return;
            }

            // The snapshot must be taken before Clear, because SelectedLanes reads LanesBinding
            // and would return nothing afterwards.
            var oldSelection = SelectedLanes.ToList();

            LanesBinding.Clear();
            var lanes = EntAgent.GetLightweightEntitiesByType(Base.EntityType.Lane);
            var plmvLanes = EntAgent.GetLightweightEntitiesByType(Base.EntityType.PlmvLane);
            // Plain lanes come first, then PlmvLane entities. Unlike groups, no rights check is
            // applied.
            foreach (var lane in lanes.Concat(plmvLanes))
            {
                var item = new QueryPanelItemViewModel(lane, oldSelection.Any(id => lane.ID == id));
                item.IsCheckedChanged += LaneItem_IsCheckedChanged;
                LanesBinding.Add(item);
            }
        }

        /// <summary>
        /// Checking an item sets the flag at once. Unchecking rescans every item: with A and B
        /// checked, unchecking B leaves the flag true, and unchecking A as well makes it false.
        /// </summary>
        private void GroupItem_IsCheckedChanged(long id, bool isChecked)
        {
            if (!isChecked)
            {
                var isAnyChecked = false;
                foreach (var item in GroupsBinding)
                {
                    if (item.IsChecked)
                    {
                        isAnyChecked = true;
                    }
                }
                FilterGroups = isAnyChecked;
            }
            else
            {
                FilterGroups = true;
            }
        }

        /// <summary>
        /// Keeps FilterLanes true exactly while at least one lane is checked, using the same rescan
        /// as for groups.
        /// </summary>
        private void LaneItem_IsCheckedChanged(long id, bool isChecked)
        {
            if (!isChecked)
            {
                var isAnyChecked = false;
                foreach (var item in LanesBinding)
                {
                    if (item.IsChecked)
                    {
                        isAnyChecked = true;
                    }
                }
                FilterLanes = isAnyChecked;
            }
            else
            {
                FilterLanes = true;
            }
        }

        #endregion
    }
}
