/*
 * Merges the alarm list and the system event list into one grouped list for a tree-list grid. A
 * change in either source list only requests a debounced rebuild. The rebuild runs on the UI
 * thread: it wraps every alarm and every system event in a MergedAlarmSystemViewModel, groups them
 * with EventGrouper and replaces Elements. When that leaves fewer entries than before, it resumes
 * the notification sound for the newest remaining entry. The class also passes its commands on to
 * the two source lists, follows the application's styling mode for its theme, and loads and saves
 * column widths through Init and UpdateConfiguration.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using DevExpress.Xpf.Grid;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic.Sound;
using SolneDor.Controls.ViewModels.Events;
using SolneDor.ImageResources;
using System.Linq;
using System.ComponentModel;

namespace SolneDor.Controls.ViewModels.SurveillanceMode
{
    /// <summary>
    /// Each public constructor sets only one of Alarm and SystemEvent. The derived properties below
    /// check Alarm first and otherwise read SystemEvent or return an empty value.
    /// </summary>
    public class MergedAlarmSystemViewModel : AbstractViewModel, IComparable<MergedAlarmSystemViewModel>, IEventViewModel
    {
        public AlarmViewModel Alarm;
        public SystemEventViewModel SystemEvent;

        public MergedAlarmSystemViewModel(AlarmViewModel alarm)
            : this()
        {
            Alarm = alarm;
            Text = alarm.Text;
        }

        public MergedAlarmSystemViewModel(SystemEventViewModel systemEvent)
            : this()
        {
            SystemEvent = systemEvent;
            Text = systemEvent.Text;
        }

        /// <summary>
        /// Runs before both public constructors, so Children is never null.
        /// </summary>
        private MergedAlarmSystemViewModel()
        {
            Children = new List<IEventViewModel>();
        }

        /// <summary>
        /// When Alarm is null, these properties dereference SystemEvent, so one of the two must be
        /// set.
        /// </summary>
        public Guid InstallationID => Alarm != null ? Alarm.InstallationID : SystemEvent.InstallationID;

        public DateTime Time => Alarm != null ? Alarm.Time : SystemEvent.Time;

        /// <summary>
        /// For an alarm, the type comes from the event that triggered it, not from the alarm view
        /// model itself.
        /// </summary>
        public EventType EventType => Alarm != null ? Alarm.TriggeredAlarm.Event.Type : SystemEvent.EventType;

        public string ErrorCode => Alarm != null ? string.Empty : SystemEvent.ErrorCode;

        public string Source => Alarm != null ? string.Empty : SystemEvent.Source;
        /// <summary>
        /// For an alarm, SourceID is the triggered alarm's AlarmID.
        /// </summary>
        public long SourceID => Alarm != null ? Alarm.TriggeredAlarm.AlarmID : SystemEvent.SourceID;

        public string SecondColumn { get; }

        public ImageIdentifier ImageIdentifier => Alarm != null ? Alarm.ImageIdentifier : ImageIdentifier.Empty;

        public string Priority => Alarm != null ? Alarm.Priority : string.Empty;

        /// <summary>
        /// The setter does nothing for system events. For alarms it selects the action whose Text
        /// equals the given string, so the value has to match one of the localized labels that
        /// AlarmStatusViewModel assigns.
        /// </summary>
        public string Status
        {
            get => Alarm != null ? Alarm.Status : string.Empty;
            set
            {
                if (Alarm == null) return;

                Actions.SelectedItem = Actions.Elements.Find(e => e.Text.Equals(value));
                RaisePropertyChanged(nameof(Status));
            }
        }

        public BusinessLogic.HeavyweightEntities.AlarmClassification Classification
        {
            get => Alarm != null ? Alarm.Classification : null;
            set
            {
                if (Alarm == null) return;

                // Matches the classification by ID rather than by reference, so a separate
                // instance with the same ID still selects the list's own element.
                Classifications.SelectedItem = Classifications.Elements.Find(e => e.ID.Equals(value.ID));
                RaisePropertyChanged(nameof(Classification));
            }
        }

        public string Description => Alarm != null ? Alarm.Description : SystemEvent.Description;

        public string Tooltip { get; }

        public GenericListViewModel<AlarmStatusViewModel> Actions => Alarm?.Actions;

        public GenericListViewModel<BusinessLogic.HeavyweightEntities.AlarmClassification> Classifications => Alarm?.AvailableClassifications;

        public Brush BackgroundColor => Alarm?.BackgroundColor;

        /// <summary>
        /// RemoveSelectedSystemEvents casts these children to MergedAlarmSystemViewModel.
        /// </summary>
        public List<IEventViewModel> Children { get; }

        public override string ToString()
        {
            return GetType().Name + ", Text=\"" + Source + "\"";
        }

        /// <summary>
        /// Orders by Time alone. Two entries with the same Time compare as 0 whatever they wrap.
        /// </summary>
        public int CompareTo(MergedAlarmSystemViewModel other)
        {
            return Time.CompareTo(other.Time);
        }
    }

    public class MergedAlarmSystemEventListViewModel : AbstractListViewModel<MergedAlarmSystemViewModel>
    {
        private string _theme;

        private readonly SystemEventListViewModel _systemEventsList;
        private readonly AlarmListViewModel _alarmsList;
        /// <summary>
        /// Collapses bursts of CollectionChanged events from both source lists into a single
        /// rebuild.
        /// </summary>
        private readonly DelayedExecutionWithTimer _delayedElementsCollectionChanged;
        /// <summary>
        /// Changes only in ToggleAllCommandExecute and starts false, so the first toggle always
        /// expands.
        /// </summary>
        private bool _isListExpanded;
        private readonly INotificationSoundPlayer _notificationSoundPlayer;

        public ColumnInfosViewModel ColumnInfos { get; set; }
        public ObservableCollection<MergedAlarmSystemViewModel> Elements { get; }

        public ICommand ConfirmRemoveAllAlarmsSystemEventsCommand { get; protected set; }

        public ICommand RemoveSelectedSystemEventsCommand { get; }

        public bool ShowFilteredSearchResultsOnly => ConfigurationManager.Conf.ShowFilteredSearchResultsOnly;

        public ObservableCollection<MergedAlarmSystemViewModel> SelectedItems { get; set; } =
            new ObservableCollection<MergedAlarmSystemViewModel>();

        public string Theme
        {
            get => _theme;
            set => Set(ref _theme, value);
        }

        public ICommand ToggleAllCommand { get; }
        /// <summary>
        /// Scratch list that is cleared and refilled on every rebuild before grouping.
        /// </summary>
        private readonly List<MergedAlarmSystemViewModel> _elements = new List<MergedAlarmSystemViewModel>();
        public ObservableCollection<MergedAlarmSystemViewModel> ItemsGroups { get; set; }

        public MergedAlarmSystemEventListViewModel(
            SystemEventListViewModel systemEventsList,
            AlarmListViewModel alarmsList,
            INotificationSoundPlayer notificationSoundPlayer)
        {
            // Created before the source lists are subscribed, so an early change notification
            // already has a timer to request.
            _delayedElementsCollectionChanged = new DelayedExecutionWithTimer(DelayedElementsCollectionChanged, 500, 100000);
            ColumnInfos = new ColumnInfosViewModel(true);
            Elements = new ObservableCollection<MergedAlarmSystemViewModel>();

            _systemEventsList = systemEventsList;
            _alarmsList = alarmsList;
            // Both source lists feed the same handler, so a change in either one rebuilds the
            // whole merged list.
            _alarmsList.Elements.CollectionChanged += ElementsCollectionChanged;
            _systemEventsList.Elements.CollectionChanged += ElementsCollectionChanged;

            ConfirmRemoveAllAlarmsSystemEventsCommand = new RelayCommand(_ => ConfirmRemoveAllAlarmsSystemEventsHandler());
            ToggleAllCommand = new RelayCommand(ToggleAllCommandExecute);
            RemoveSelectedSystemEventsCommand = new RelayCommand(_ => RemoveSelectedSystemEvents());

            ApplicationViewModel.ViewModel.PropertyChanged += ApplicationViewModelOnPropertyChanged;
            // Sets the initial theme; the PropertyChanged subscription above keeps it current
            // afterwards.
            SetThemeFromApplicationViewModelStyle();

            _notificationSoundPlayer = notificationSoundPlayer;
        }

        /// <summary>
        /// Collects the system event of each selected row plus the system events of that row's
        /// children. Selected alarm rows are skipped. The whole batch goes to the system event list
        /// in one call.
        /// </summary>
        private void RemoveSelectedSystemEvents()
        {
            if (SelectedItems != null)
            {
                var systemEventsToRemove = new List<SystemEventViewModel>();
                foreach (var item in SelectedItems)
                {
                    if (item.SystemEvent != null)
                    {
                        systemEventsToRemove.Add(item.SystemEvent);
                        systemEventsToRemove.AddRange(item.Children.Cast<MergedAlarmSystemViewModel>().Select(e => e.SystemEvent));
                    }
                }
                _systemEventsList.RemoveSelectedCommandHandler(systemEventsToRemove);
            }
        }

        private void ToggleAllCommandExecute(object param)
        {
            // Only a TreeListControl passed as the command parameter is handled; any other
            // parameter is ignored.
            if (!(param is TreeListControl mergedAlarmSystemList)) return;
            if (_isListExpanded)
            {
                mergedAlarmSystemList.View.CollapseAllNodes();
                _isListExpanded = false;
            }
            else
            {
                mergedAlarmSystemList.View.ExpandAllNodes();
                _isListExpanded = true;
            }
        }

        private void SetThemeFromApplicationViewModelStyle()
        {
            // StylingMode.White maps to Office2016White, and every other mode maps to
            // Office2019Black.
            Theme = ApplicationViewModel.ViewModel.CurrentStylingMode == StylingMode.White ? "Office2016White" : "Office2019Black";
        }

        private void ApplicationViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals(nameof(ApplicationViewModel.CurrentStylingMode)))
            {
                SetThemeFromApplicationViewModelStyle();
            }
        }

        private void ConfirmRemoveAllAlarmsSystemEventsHandler()
        {
            // Alarms are confirmed, while system events are removed.
            _alarmsList?.ConfirmAllAlarmsCommandHandler();
            _systemEventsList?.RemoveAllCommandHandler();
        }

        private void ElementsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _delayedElementsCollectionChanged.RequestExecution();
        }

        /// <summary>
        /// Runs when the debounce timer fires, possibly off the UI thread.
        /// </summary>
        private void DelayedElementsCollectionChanged()
        {
            // Re-queues itself asynchronously on the UI thread and returns. The queued call passes
            // this check and rebuilds.
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.BeginInvoke(DelayedElementsCollectionChanged);
                return;
            }

            // Rebuilt from scratch each time, alarms first and then system events, so the grouper
            // always sees the complete current set.
            _elements.Clear();
            foreach (var element in _alarmsList.Elements)
            {
                var viewModel = new MergedAlarmSystemViewModel(element);
                _elements.Add(viewModel);
            }

            foreach (var element in _systemEventsList.Elements)
            {
                var viewModel = new MergedAlarmSystemViewModel(element);
                _elements.Add(viewModel);
            }

            var groups = EventGrouper.DefaultEventGrouper.Group(_elements).Cast<MergedAlarmSystemViewModel>();

            // The count is taken after grouping, so it counts group rows rather than raw events.
            var oldCountItems = Elements.Count;
            Elements.ClearAndAddRange(groups);

            // Only a shrinking list resumes the sound. For example, 5 rows before and 3 after
            // gives 2 > 0, so ResumeSound runs. A growing or unchanged count does nothing.
            if (oldCountItems - Elements.Count > 0)
            {
                ResumeSound();
            }
        }

        private void ResumeSound()
        {
            // Picks the first entry carrying the latest Time. For an empty list FirstOrDefault
            // returns null and nothing is resumed.
            var lastEvent = Elements.FirstOrDefault(x => x.Time == Elements.Max(y => y.Time));

            // A merged entry wraps only one of the two, so at most one of these branches resumes a
            // sound.
            if (lastEvent?.Alarm != null)
            {
                _notificationSoundPlayer?.ResumeAlarmSound(lastEvent.Alarm.EventID);
            }
            if (lastEvent?.SystemEvent != null)
            {
                _notificationSoundPlayer?.ResumeEventNotificationSound(lastEvent.SystemEvent.EventID);
            }
        }

        public void Init(Base.Configuration.Configuration conf)
        {
            // Stored zero widths become -1 before ColumnInfos reads them. The eight defaults of
            // 200 are the fallback passed alongside.
            ResetColumns(conf.MergedAlarmSystemListColumnWidths);
            var initColumnWidths = new[] { 200, 200, 200, 200, 200, 200, 200, 200 };
            ColumnInfos.InitColumnWidth(8, conf.MergedAlarmSystemListColumnWidths, initColumnWidths);
        }

        /// <summary>
        /// Changes the array in place, so the configuration's own array is altered. For example,
        /// [120, 0, 80] becomes [120, -1, 80]. A null array is left alone.
        /// </summary>
        private static void ResetColumns(int[] model)
        {
            if (model == null)
            {
                return;
            }

            for (int i = 0; i < model.Length; i++)
            {
                if (model[i] == 0)
                {
                    model[i] = -1;
                }
            }
        }

        public void UpdateConfiguration(Base.Configuration.Configuration conf)
        {
            // Writes the grid's current widths back, to be read by Init the next time.
            conf.MergedAlarmSystemListColumnWidths = ColumnInfos.GetWidths();
        }
    }
}
