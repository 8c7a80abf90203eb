/*
 * Builds and runs counting queries for a video-analysis installation and keeps the results as rows
 * for charting. Bindable inputs are dependency properties: channel, rule, start and end time,
 * interval, an average flag and an optional comparison. Their static change callbacks snap dates
 * to interval boundaries, reload the rule list when the channel changes, enable or disable the
 * comparison inputs, and set the Changed* and modified flags. Before a query runs, the inputs are
 * copied into parallel collections that CountingSqlParser.BuildSqlCommand turns into a command for
 * the recognition agent, and each returned counting event becomes a row in Data. A new query adds
 * a copy of this view model to QuerysVm.Querys and redraws the charts; an update rewrites each
 * checked query in place, so SetViewModels has to be called before either path runs.
 */
using System;
using SolneDor.Controls.ViewModels.Counting;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.Controls
{
    /// <summary>
    /// Derives from DependencyObject so the inputs can be dependency properties; each static
    /// callback casts the source back to this type and forwards to an instance method, and the
    /// public bool fields below are flags those methods set.
    /// </summary>
    public class NewQueryViewModel : DependencyObject
    {
        /// <summary>
        /// Key used to look up the installation again each time EntAgent is read, and to take
        /// RecAgent once in the first constructor.
        /// </summary>
        private Guid InstallationID;
        /// <summary>
        /// Set only by SetViewModels and null until then; NewQuery, UpdateQuery, GetRandomColor and
        /// template loading all read Querys through it.
        /// </summary>
        private QuerysViewModel QuerysVm;
        /// <summary>
        /// Set only by SetViewModels; NewQuery and UpdateQuery call CreateCharts on it after
        /// changing the query list.
        /// </summary>
        private CountingTabControlViewModel CountingTabVm;

        /// <summary>
        /// Row layout is rule name, channel name, row start, row end, the event's Delta and the
        /// query colour wrapped in a one-element tuple; NewQuery and UpdateQuery clear and refill
        /// it.
        /// </summary>
        public ObservableCollection<Tuple<string, string, DateTime, DateTime, long, Tuple<Color>>> Data { get; set; }

        /// <summary>
        /// Taken once from the installation in the first constructor; the copy constructor shares
        /// the same agent reference.
        /// </summary>
        public IRecognitionAgent RecAgent;

        /// <summary>
        /// Resolved through InstallationManager on every read instead of being cached, so each
        /// GetChannel and SelectedChannelChanged call repeats the installation lookup.
        /// </summary>
        public IEntityAgent EntAgent => InstallationManager.GetInstance().GetInstallation(InstallationID).EntityAgent;

        /// <summary>
        /// Cleared and refilled by SelectedChannelChanged, so it only holds the rules of the
        /// channel that was selected most recently.
        /// </summary>
        public ObservableCollection<VideoAnalysisRule> Rules { get; protected set; }

        /// <summary>
        /// Filled once by GetChannel in the first constructor; a copy gets its own collection
        /// holding the same entity objects.
        /// </summary>
        public ObservableCollection<LightweightEntity> Channels { get; protected set; }

        /// <summary>
        /// Holds the six entries from AddMathSigns. Code reads them only by position: index 0 is
        /// the empty entry, and the last index is the range comparison that enables the second
        /// count.
        /// </summary>
        public ObservableCollection<string> MathSigns { get; protected set; }

        #region Commands

        /// <summary>
        /// Bound to the OK action; its handler either creates a new query or updates the checked
        /// ones, depending on NewQueryButton.
        /// </summary>
        public ICommand OkCommand { get; protected set; }

        /// <summary>
        /// True means OK builds a new query and NewQuery refuses duplicate names; false means OK
        /// runs UpdateQuery, which sets this back to true.
        /// </summary>
        public bool NewQueryButton = true;
        /// <summary>
        /// This field and the five below are the parallel inputs for
        /// CountingSqlParser.BuildSqlCommand. SetTemplateParameters, SetComplexScenario or
        /// UpdateQuery rebuild them before each query, and NewQuery reads them instead of the
        /// dependency properties.
        /// </summary>
        private Collection<long> SelectedChannels = new Collection<long>();
        private Collection<long> SelectedRules = new Collection<long>();
        private Collection<DateTime> start = new Collection<DateTime>();
        private Collection<DateTime> end = new Collection<DateTime>();
        private Collection<string> testSigns = new Collection<string>();
        /// <summary>
        /// Holds Period values cast to int; NewQuery's multi-rule bucketing checks for 1 (DAYS) and
        /// 2 (HOURS).
        /// </summary>
        private List<int> IntervallPeriod = new List<int>();
        /// <summary>
        /// Each Changed* flag is set true by the callback of its input. UpdateQuery copies a stored
        /// query's value only while the matching flag is false, and NewQuery clears them after a
        /// successful run.
        /// </summary>
        public bool ChangedPeriodTime;
        public bool ChangedStartDate;
        public bool ChangedEndDate;
        public bool ChangedAverage;
        public bool ChangedMathCount;
        public bool ChangedMathCountBetween;
        /// <summary>
        /// Set true by SetNewQueryModifiedTrue from most input callbacks.
        /// </summary>
        public bool NewQueryModified;
        /// <summary>
        /// Set by SelectedMathSignChanged and IsAverageIsChanged before they write IsExpanded, so
        /// CheckExpertModeModified sees the new value when the IsExpanded callback fires.
        /// </summary>
        public bool ExpertModeModified;
        /// <summary>
        /// Invoked with 1 by NewQuery when a query returns no rows and more than one channel is
        /// selected; it must be assigned before that case occurs.
        /// </summary>
        public Action<int> ChangeView;
        /// <summary>
        /// Wires in the query list and tab view models; call this before OK or template loading,
        /// because those paths dereference both.
        /// </summary>
        public void SetViewModels(QuerysViewModel querys, CountingTabControlViewModel countingTab)
        {
            QuerysVm = querys;
            CountingTabVm = countingTab;
        }
        /// <summary>
        /// Order matters here: every property set fires its callback. Channels must exist before
        /// GetChannel, Rules before SelectedChannel is assigned, and MathSigns before any
        /// comparison logic runs.
        /// </summary>
        public NewQueryViewModel(Guid installationID)
        {
            InstallationID = installationID;
            

            // Taken once; copies made later reuse this reference rather than looking it up again.
            RecAgent = InstallationManager.GetInstance().GetInstallation(InstallationID).RecognitionAgent;
            // EndDate is set first so the StartDate callback compares against a current end. With
            // the default MINUTES interval, only seconds are removed: at 14:37:25 the range
            // becomes 13:37:00 to 14:37:00.
            EndDate = DateTime.Now;
            StartDate = DateTime.Now.AddHours(-1);
            Channels = new ObservableCollection<LightweightEntity>();
           
            // Requires Channels to be non-null already, because GetChannel appends to it.
            GetChannel();

            // Created before SelectedChannel is assigned below, because the channel callback
            // clears and refills this collection.
            Rules = new ObservableCollection<VideoAnalysisRule>();
            Data = new ObservableCollection<Tuple<string, string, DateTime, DateTime, long, Tuple<Color>>>();
            MathSigns = new ObservableCollection<string>();
            // Must come before anything that selects a math sign, because SelectedMathSignChanged
            // indexes MathSigns by position.
            AddMathSigns();

            // Assigning the channel fires SelectedChannelChanged, which loads that channel's rules
            // and already selects the first one if there are any.
            if (Channels.Count != 0)
            {
                SelectedChannel = Channels[0];
            }
            if (Rules.Count != 0)
            {
                SelectedRule = Rules[0];
            }

            // The command parameter is ignored; the handler reads only the view model's own state.
            OkCommand = new RelayCommand(param =>
            {
                OkCommandHandler();
            });
        }

        /// <summary>
        /// Makes the snapshot that is stored in QuerysVm.Querys. The source must have a non-null
        /// SelectedChannel and SelectedRule, because both lookups dereference them. Setting
        /// SelectedChannel here reloads Rules from the entity agent, so the rule is matched by
        /// RuleName against the reloaded list, not against the copied one.
        /// </summary>
        public NewQueryViewModel(NewQueryViewModel copyCountingWindowViewModel)
        {
            InstallationID = copyCountingWindowViewModel.InstallationID;

            RecAgent = copyCountingWindowViewModel.RecAgent;
            ForegroundColor = copyCountingWindowViewModel.ForegroundColor;
            // Channels and Rules are copied before the selections so that the Find calls below
            // have something to search.
            Channels = new ObservableCollection<LightweightEntity>(copyCountingWindowViewModel.Channels);
            Rules = new ObservableCollection<VideoAnalysisRule>(copyCountingWindowViewModel.Rules);

            QueryName = copyCountingWindowViewModel.QueryName;
            StartDate = copyCountingWindowViewModel.StartDate;
            EndDate = copyCountingWindowViewModel.EndDate;
            PeriodTime = copyCountingWindowViewModel.PeriodTime;
            SelectedChannel = Channels.ToList().Find(c => c.ID == copyCountingWindowViewModel.SelectedChannel.ID);
            SelectedRule = Rules.ToList().Find(r => r.RuleName == copyCountingWindowViewModel.SelectedRule.RuleName);

            // The copy builds its own MathSigns list, so the selected sign is carried over as a
            // string and not as a list position.
            MathSigns = new ObservableCollection<string>();
            AddMathSigns();
            SelectedMathSign = copyCountingWindowViewModel.SelectedMathSign;
            MathSignCount = copyCountingWindowViewModel.MathSignCount;
            MathSignCountBetween = copyCountingWindowViewModel.MathSignCountBetween;
            AverageIsChecked = copyCountingWindowViewModel.AverageIsChecked;

            // Copied last so the rows are not touched by any callback triggered during the copy;
            // the new collection holds the same row tuples.
            Data = new ObservableCollection<Tuple<string, string, DateTime, DateTime, long, Tuple<Color>>>(copyCountingWindowViewModel.Data);
        }

        /// <summary>
        /// In new-query mode, SetTemplateParameters(null) first fills the parallel collections from
        /// the current inputs and NewQuery then runs them; otherwise each checked query is updated
        /// from the current inputs.
        /// </summary>
        public void OkCommandHandler()
        {
            if (NewQueryButton)
            {
                SetTemplateParameters(null);
                NewQuery(false);
            }
            else
            {
                UpdateQuery();
            }
        }
        #endregion

        #region DependencyPropertys

        #region QueryName
        /// <summary>
        /// The default text is "Default", which UpdateQuery restores; NewQuery compares this name
        /// against the existing queries and rejects a duplicate.
        /// </summary>
        public static readonly DependencyProperty QueryNameProperty = DependencyProperty.Register("QueryName", typeof(string), typeof(NewQueryViewModel), new UIPropertyMetadata("Default", OnPropertyNameChanged)
        );

        private static void OnPropertyNameChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            NewQueryViewModel itw = source as NewQueryViewModel;
            itw?.SetNewQueryModifiedTrue();
        }
        public string QueryName
        {
            get => (string)GetValue(QueryNameProperty);
            set => SetValue(QueryNameProperty, value);
        }

        #endregion

        #region PeriodTime

        /// <summary>
        /// Defaults to MINUTES. A change snaps StartDate and EndDate to the new interval's boundary
        /// before the modified flag is set.
        /// </summary>
        public static readonly DependencyProperty PeriodTimeProperty = DependencyProperty.Register("PeriodTime", typeof(Period), typeof(NewQueryViewModel), new UIPropertyMetadata(Period.MINUTES, OnPropertyChangedPeriodTime));

        /// <summary>
        /// The numeric values are what gets stored in IntervallPeriod through an int cast, and
        /// NewQuery's bucketing tests for 1 and 2.
        /// </summary>
        public enum Period
        {
            DAYS = 1,
            HOURS = 2,
            MINUTES = 3,
            WHOLEPERIOD=4,
        }
        private static void OnPropertyChangedPeriodTime(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            NewQueryViewModel nqw = source as NewQueryViewModel;
            if (nqw != null)
            {
                nqw.PeriodTimeIsChanged();
                nqw.SetNewQueryModifiedTrue();
            }
        }

        public Period PeriodTime
        {
            get => (Period)GetValue(PeriodTimeProperty);
            set => SetValue(PeriodTimeProperty, value);
        }

        #endregion

        #region HoursAvailable

        /// <summary>
        /// Written by ValidateStartDate and ValidateTimeRange according to how old or how long the
        /// range is; this class itself only writes it.
        /// </summary>
        public static readonly DependencyProperty HoursAvailableProperty = DependencyProperty.Register("HoursAvailable", typeof(bool), typeof(NewQueryViewModel), new UIPropertyMetadata(true)
        );

        public bool HoursAvailable
        {
            get => (bool)GetValue(HoursAvailableProperty);
            set => SetValue(HoursAvailableProperty, value);
        }

        #endregion

        #region MinutesAvailable

        /// <summary>
        /// Turned off together with a switch from MINUTES to HOURS once the start is more than
        /// three months in the past.
        /// </summary>
        public static readonly DependencyProperty MinutesAvailableProperty = DependencyProperty.Register("MinutesAvailable", typeof(bool), typeof(NewQueryViewModel), new UIPropertyMetadata(true)
        );

        public bool MinutesAvailable
        {
            get => (bool)GetValue(MinutesAvailableProperty);
            set => SetValue(MinutesAvailableProperty, value);
        }

        #endregion

        #region StartDate

        /// <summary>
        /// The metadata default DateTime.Now is evaluated once, when the static field is
        /// initialised, so it reflects type-initialisation time; the constructors overwrite it.
        /// </summary>
        public static readonly DependencyProperty StartDateProperty = DependencyProperty.Register("StartDate", typeof(DateTime), typeof(NewQueryViewModel), new UIPropertyMetadata(DateTime.Now, OnPropertyChangedStartDate)
        );

        /// <summary>
        /// Validation runs before the modified flag is set; the setters inside ValidateStartDate
        /// re-enter this callback, and each nested call finishes before the outer one continues.
        /// </summary>
        private static void OnPropertyChangedStartDate(DependencyObject Source, DependencyPropertyChangedEventArgs e)
        {
            NewQueryViewModel nqw = Source as NewQueryViewModel;
            if (nqw != null)
            {
                nqw.ValidateStartDate();
                nqw.SetNewQueryModifiedTrue();
            }

        }
        public DateTime StartDate
        {
            get => (DateTime)GetValue(StartDateProperty);
            set => SetValue(StartDateProperty, value);
        }

        #endregion

        #region EndDate

        /// <summary>
        /// Shares the start date's one-time default; the first constructor sets this property
        /// before StartDate.
        /// </summary>
        public static readonly DependencyProperty EndDateProperty = DependencyProperty.Register("EndDate", typeof(DateTime), typeof(NewQueryViewModel), new UIPropertyMetadata(DateTime.Now, OnPropertyChangedEndDate)
        );

        /// <summary>
        /// Same pattern as the start-date callback: validation, which may assign EndDate again and
        /// re-enter here, then the modified flag.
        /// </summary>
        private static void OnPropertyChangedEndDate(DependencyObject Source, DependencyPropertyChangedEventArgs e)
        {
            NewQueryViewModel nqw = Source as NewQueryViewModel;
            if (nqw != null)
            {
                nqw.ValidateEndDate();
                nqw.SetNewQueryModifiedTrue();
            }

        }
        public DateTime EndDate
        {
            get => (DateTime)GetValue(EndDateProperty);
            set => SetValue(EndDateProperty, value);
        }

        #endregion

        #region SelectedChannel

        /// <summary>
        /// A change reloads Rules for the new channel; WPF raises the callback only when the new
        /// value differs from the old one.
        /// </summary>
        public static readonly DependencyProperty SelectedChannelProperty = DependencyProperty.Register("SelectedChannel", typeof(LightweightEntity), typeof(NewQueryViewModel), new UIPropertyMetadata(null, OnChannelChanged)
        );

        private static void OnChannelChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            NewQueryViewModel nqw = source as NewQueryViewModel;
            if (nqw != null)
            {
                nqw.SelectedChannelChanged();
                nqw.SetNewQueryModifiedTrue();
            }

        }

        public LightweightEntity SelectedChannel
        {
            get
            {
                return (LightweightEntity)GetValue(SelectedChannelProperty);
            }
            set
            {
                SetValue(SelectedChannelProperty, value);
            }
        }

        #endregion

        #region SelectedRule

        /// <summary>
        /// Its callback only marks the query as modified; GetRuleName also assigns this property as
        /// a side effect.
        /// </summary>
        public static readonly DependencyProperty SelectedRuleProperty = DependencyProperty.Register("SelectedRule", typeof(VideoAnalysisRule), typeof(NewQueryViewModel), new UIPropertyMetadata(null,OnRuleChanged)
        );

        private static void OnRuleChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            NewQueryViewModel nqw = source as NewQueryViewModel;
            if (nqw != null) nqw.SetNewQueryModifiedTrue();
        }

        public VideoAnalysisRule SelectedRule
        {
            get => (VideoAnalysisRule)GetValue(SelectedRuleProperty);
            set => SetValue(SelectedRuleProperty, value);
        }

        #endregion

        #region ButtonName

        /// <summary>
        /// UpdateQuery resets the button text to this same resource once it returns to new-query
        /// mode.
        /// </summary>
        public static readonly DependencyProperty ButtonNameProperty = DependencyProperty.Register("ButtonName", typeof(string), typeof(NewQueryViewModel), new UIPropertyMetadata(TextResources.Resource1.NewQueryViewModel_NewQueryButton)
        );

        public string ButtonName
        {
            get => (string)GetValue(ButtonNameProperty);
            set => SetValue(ButtonNameProperty, value);
        }
        #endregion

        #region SelectedMathSign

        /// <summary>
        /// Defaults to an empty string, the same value as MathSigns[0], so no comparison is
        /// selected initially.
        /// </summary>
        public static readonly DependencyProperty SelectedMathSignProperty = DependencyProperty.Register("SelectedMathSign", typeof(string), typeof(NewQueryViewModel), new UIPropertyMetadata(string.Empty, OnPropertyChangedSelectedMathSign)
        );

        public string SelectedMathSign
        {
            get => (string)GetValue(SelectedMathSignProperty);
            set => SetValue(SelectedMathSignProperty, value);
        }

        /// <summary>
        /// Recomputes which comparison inputs are enabled before marking the query modified.
        /// </summary>
        private static void OnPropertyChangedSelectedMathSign(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            NewQueryViewModel nqw = source as NewQueryViewModel;
            if (nqw != null)
            {
                nqw.SelectedMathSignChanged();
                nqw.SetNewQueryModifiedTrue();
            }
        }
        #endregion

        #region MathCount

        /// <summary>
        /// Free text; ToSqlNumber converts it when the test token is built, so text that does not
        /// parse as an integer adds an empty number.
        /// </summary>
        public static readonly DependencyProperty MathSignCountProperty = DependencyProperty.Register("MathSignCount", typeof(string), typeof(NewQueryViewModel), new UIPropertyMetadata(string.Empty, OnPropertyChangedMath)
        );

        public string MathSignCount
        {
            get => (string)GetValue(MathSignCountProperty);
            set => SetValue(MathSignCountProperty, value);
        }

        /// <summary>
        /// Only records that the count changed, so UpdateQuery keeps the edited value instead of
        /// the stored one.
        /// </summary>
        private static void OnPropertyChangedMath(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            NewQueryViewModel nqw = source as NewQueryViewModel;
            if (nqw != null)
            {
                nqw.ValidateMathSignCount();
                nqw.SetNewQueryModifiedTrue();
            }
        }

        #endregion

        #region AverageIsChecked

        /// <summary>
        /// When true, the query adds an "AVG" token to testSigns.
        /// </summary>
        public static readonly DependencyProperty AverageIsCheckedProperty = DependencyProperty.Register("AverageIsChecked", typeof(bool), typeof(NewQueryViewModel), new UIPropertyMetadata(false, OnPropertyChangedIsAverageChecked)
        );

        /// <summary>
        /// Also expands or collapses the expert section through IsAverageIsChanged.
        /// </summary>
        private static void OnPropertyChangedIsAverageChecked(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            NewQueryViewModel nqw = source as NewQueryViewModel;
            if (nqw != null)
            {
                nqw.IsAverageIsChanged();
                nqw.SetNewQueryModifiedTrue();
            }
        }

        public bool AverageIsChecked
        {
            get => (bool)GetValue(AverageIsCheckedProperty);
            set => SetValue(AverageIsCheckedProperty, value);
        }

        #endregion

        #region InputEnabled

        /// <summary>
        /// UpdateQuery sets this back to true when it returns to new-query mode.
        /// </summary>
        public static readonly DependencyProperty InputEnabledProperty = DependencyProperty.Register("InputEnabled", typeof(bool), typeof(NewQueryViewModel), new UIPropertyMetadata(true)
        );

        public bool InputEnabled
        {
            get => (bool)GetValue(InputEnabledProperty);
            set => SetValue(InputEnabledProperty, value);
        }

        #endregion

        #region EnableBetween

        /// <summary>
        /// True only while the last MathSigns entry is selected; see SelectedMathSignChanged.
        /// </summary>
        public static readonly DependencyProperty EnableBetweenProperty = DependencyProperty.Register("EnableBetween", typeof(bool), typeof(NewQueryViewModel), new UIPropertyMetadata(false)
        );

        public bool EnableBetween
        {
            get => (bool)GetValue(EnableBetweenProperty);
            set => SetValue(EnableBetweenProperty, value);
        }

        #endregion

        #region MathSignCountBetween

        /// <summary>
        /// Upper bound used only with the last MathSigns entry, where it becomes the second number
        /// of the "Between ... AND ..." token.
        /// </summary>
        public static readonly DependencyProperty MathSignCountBetweenProperty = DependencyProperty.Register("MathSignCountBetween", typeof(string), typeof(NewQueryViewModel), new UIPropertyMetadata(string.Empty, OnPropertyChangedMathBetween)
        );

        public string MathSignCountBetween
        {
            get => (string)GetValue(MathSignCountBetweenProperty);
            set => SetValue(MathSignCountBetweenProperty, value);
        }

        private static void OnPropertyChangedMathBetween(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            NewQueryViewModel nqw = source as NewQueryViewModel;
            if (nqw != null)
            {
                nqw.ValidateMathCountBetween();
                nqw.SetNewQueryModifiedTrue();
            }
        }

        
        #endregion

        #region ForegroundColor

        /// <summary>
        /// Registered without metadata, so it starts as the default System.Drawing.Color; NewQuery
        /// assigns a palette colour that no existing query uses.
        /// </summary>
        public static readonly DependencyProperty ForegroundColorProperty = DependencyProperty.Register("ForegroundColor", typeof(Color), typeof(NewQueryViewModel));

        public Color ForegroundColor
        {
            get => (Color)GetValue(ForegroundColorProperty);
            set => SetValue(ForegroundColorProperty, value);
        }
        #endregion

        #region EnableMathSignCount

        /// <summary>
        /// False while MathSigns[0] is selected; SelectedMathSignChanged also clears MathSignCount
        /// in that case.
        /// </summary>
        public static readonly DependencyProperty EnableMathSignCountProperty = DependencyProperty.Register("EnableMathSignCount", typeof(bool), typeof(NewQueryViewModel), new UIPropertyMetadata(false)
        );

        public bool EnableMathSignCount
        {
            get => (bool)GetValue(EnableMathSignCountProperty);
            set => SetValue(EnableMathSignCountProperty, value);
        }

        #endregion

        #region IsExpanded

        /// <summary>
        /// The callback can turn a collapse straight back into an expand while the average flag or
        /// a comparison is active.
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register("IsExpanded", typeof(bool), typeof(NewQueryViewModel), new UIPropertyMetadata(false, OnIsExpandedChanged)
        );

        private static void OnIsExpandedChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            NewQueryViewModel nqw = source as NewQueryViewModel;
            if (nqw != null)
                nqw.CheckExpertModeModified();
        }

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        #endregion
        #endregion

        #region EventHandler
        private void ValidateMathCountBetween()
        {
            ChangedMathCountBetween = true;

        }

        /// <summary>
        /// Enables the second count only for the last entry, and the first count for anything but
        /// index 0. It expands the section for any real comparison. ExpertModeModified is written
        /// before IsExpanded, so the IsExpanded callback sees the new value. When collapsing,
        /// CheckExpertModeModified still re-expands if AverageIsChecked is true.
        /// </summary>
        private void SelectedMathSignChanged()
        {
            if (SelectedMathSign == MathSigns[MathSigns.Count - 1])
            {
                EnableBetween = true;
            }
            else
            {
                EnableBetween = false;
            }

            if (SelectedMathSign == MathSigns[0])
            {
                // Clearing the count fires its own callback, so ChangedMathCount becomes true even
                // though the user did not type anything.
                MathSignCount = string.Empty;
                EnableMathSignCount = false;
            }
            else
            {
                EnableMathSignCount = true;
            }
            if (SelectedMathSign != MathSigns[0])
            {
                ExpertModeModified = true;
                IsExpanded = true;
            }
            else
            {
                ExpertModeModified = false;
                IsExpanded = false;
            }
        }

        /// <summary>
        /// Snaps the existing dates to the new interval first, then records the change for
        /// UpdateQuery.
        /// </summary>
        private void PeriodTimeIsChanged()
        {
            ValidateStartEndDate();
            ChangedPeriodTime = true;

        }

        /// <summary>
        /// A start after the end is moved to one hour before the end, and the dates are snapped.
        /// The interval then follows the start's age: within three months both finer intervals are
        /// allowed; older than three months MINUTES becomes HOURS; older than six months HOURS
        /// becomes DAYS. A start seven months back with MINUTES passes both checks and ends at
        /// DAYS, with each PeriodTime assignment snapping the dates again. A start in the future
        /// leaves both availability flags unchanged.
        /// </summary>
        private void ValidateStartDate()
        {
            if (StartDate > EndDate)
            {
                VmsDialogs.ShowInfo(TextResources.Resource1.NewQueryViewModel_InvalidEnddate, string.Empty);
                StartDate = EndDate.AddHours(-1);
            }
            ValidateStartEndDate();

            if (DateTime.Now > StartDate)
            {
                if (StartDate > DateTime.Now.AddMonths(-3))
                {
                    MinutesAvailable = true;
                    HoursAvailable = true;
                }
            }
            if (StartDate < DateTime.Now.AddMonths(-3))
            {
                MinutesAvailable = false;
                HoursAvailable = true;
                if (PeriodTime == Period.MINUTES)
                {
                    PeriodTime = Period.HOURS;
                }
            }

            if (StartDate < DateTime.Now.AddMonths(-6))
            {
                MinutesAvailable = false;
                HoursAvailable = false;
                if (PeriodTime == Period.HOURS)
                {
                    PeriodTime = Period.DAYS;
                }
            }

            ChangedStartDate = true;

        }

        /// <summary>
        /// An end before the start is reset to the current time rather than to a value relative to
        /// the start, and the dates are then snapped.
        /// </summary>
        private void ValidateEndDate()
        {
            if (StartDate > EndDate)
            {
                VmsDialogs.ShowInfo(TextResources.Resource1.NewQueryViewModel_InvalidEnddate, string.Empty);
                EndDate = DateTime.Now;
            }
            ValidateStartEndDate();

            ChangedEndDate = true;
        }

        /// <summary>
        /// The span is start minus end, normally negative, hence Math.Abs. Hours is the hour
        /// component (0 to 23), not the total: 1 day 0 hours hits the first block through Days, 2
        /// hours hits it through Hours, and 1 hour 30 minutes hits neither. The second block needs
        /// Days of 2 or more, so 1 day 5 hours only switches MINUTES to HOURS.
        /// </summary>
        private void ValidateTimeRange()
        {
            TimeSpan timeSpan = StartDate - EndDate;

            //start and endtime between one hour
            if (Math.Abs(timeSpan.Hours) > 1 || (Math.Abs(timeSpan.Days) >= 1))
            {
                MinutesAvailable = false;
                HoursAvailable = true;

                if (PeriodTime == Period.MINUTES)
                {
                    PeriodTime = Period.HOURS;
                }
            }

            //start and endtime between one day
            if (Math.Abs(timeSpan.Days) > 1)
            {
                MinutesAvailable = false;
                HoursAvailable = false;

                if (PeriodTime == Period.HOURS)
                {
                    PeriodTime = Period.DAYS;
                }
            }
        }

        /// <summary>
        /// Nothing happens for a null channel, so Rules keeps its old contents. Otherwise Rules is
        /// cleared and reloaded: a plugin-configuration channel is read as a VcaApiChannelEntity
        /// with generic rules, and any other channel as a VideoAnalysis with OV6 rules. If the load
        /// fails or returns no rules, Rules stays empty and SelectedRule keeps its previous value.
        /// </summary>
        private void SelectedChannelChanged()
        {
            if (SelectedChannel != null)
            {
                Rules.Clear();

                if (SelectedChannel.Type != EntityType.VCA_PLUGIN_CHANNEL_CONFIGURATION)
                {
                    // V1 code
                    MethodResult<VideoAnalysis> res = EntAgent.GetHeavyweightEntityByID<VideoAnalysis>(SelectedChannel.ID);
                    if (res.Result == Error.OK)
                    {
                        foreach (VideoAnalysisRuleOV6 rule in res.ReturnValue.Rules)
                        {
                            Rules.Add(rule);
                        }
                    }
                }
                else
                {
                    // V2
                    MethodResult<VcaApiChannelEntity> res = EntAgent.GetHeavyweightEntityByID<VcaApiChannelEntity>(SelectedChannel.ID);
                    if (res.Result == Error.OK)
                    {
                        foreach (VideoAnalysisRuleGeneric rule in res.ReturnValue.Rules)
                        {
                            Rules.Add(rule);
                        }
                    }
                }

                if (Rules.Count != 0)
                {
                    SelectedRule = Rules[0];
                }
            }
        }

        /// <summary>
        /// An ID of -1 maps to the "different rules" text. Any other ID selects the matching rule
        /// from the current Rules as a side effect and returns its name; an ID not in Rules makes
        /// Find return null and the name access throws. While building rows, this is called before
        /// GetChannelName, so the lookup uses the rules loaded for the previous row's channel.
        /// </summary>
        private string GetRuleName(long ruleID)
        {
            if (ruleID == -1)
            {
                return TextResources.Resource1.Counting_DifferentRules;
            }
            else
            {

                SelectedRule = Rules.ToList().Find(r => r.UniqueID == ruleID);

                return SelectedRule.RuleName;
            }
        }

        /// <summary>
        /// An ID of -1 maps to the "different channels" text. Any other ID selects the matching
        /// channel, which reloads Rules whenever the channel actually changes, and returns its
        /// name; an unknown ID makes Find return null and the name access throws.
        /// </summary>
        private string GetChannelName(long channelID)
        {
            if (channelID == -1)
            {
                return TextResources.Resource1.Counting_DifferentChannels;
            }
            else
            {
                SelectedChannel = Channels.ToList().Find(c => c.ID == channelID);

                return SelectedChannel.Name;
            }
        }

        #endregion

       

        /// <summary>
        /// Loads analog, IP and DVR-configuration entities in that order; the order decides which
        /// channel the constructor selects first.
        /// </summary>
        private void GetChannel()
        {
            
            // Analog Channel
            List<LightweightEntity> analogChannel = EntAgent.GetLightweightEntitiesByType(EntityType.ANALOG_CHANNEL).ToList();
            foreach (LightweightEntity analog in analogChannel)
            {
                Channels.Add(analog);
            }

            // IP Channel
            List<LightweightEntity> ipChannel = EntAgent.GetLightweightEntitiesByType(EntityType.IP_CHANNEL).ToList();
            foreach (LightweightEntity ip in ipChannel)
            {
                Channels.Add(ip);
            }

            // DVR Channel
            List<LightweightEntity> dvrChannel = EntAgent.GetLightweightEntitiesByType(EntityType.CONFIGURATION_OF_DVR_SERVER).ToList();
            foreach (LightweightEntity dvr in dvrChannel)
            {
                Channels.Add(dvr);
            }
        }

        /// <summary>
        /// The order is significant: index 0 is the empty entry, the last entry is the range
        /// comparison, and template data picks signs by index into this list.
        /// </summary>
        private void AddMathSigns()
        {
            MathSigns.Add("");
            MathSigns.Add(TextResources.Resource1.NewQueryViewModel_MathLess);
            MathSigns.Add(TextResources.Resource1.NewQueryViewModel_MathLessEqual);
            MathSigns.Add(TextResources.Resource1.NewQueryViewModel_MathGreater);
            MathSigns.Add(TextResources.Resource1.NewQueryViewModel_MathGreatherEqual);
            MathSigns.Add(TextResources.Resource1.NewQueryViewModel_Between);
        }

        /// <summary>
        /// Only records the edit, so UpdateQuery does not overwrite the typed count with the stored
        /// one.
        /// </summary>
        private void ValidateMathSignCount()
        {
            ChangedMathCount = true;
        }

        /// <summary>
        /// Parses with NumberStyles.Integer in the current culture (surrounding spaces and a
        /// leading sign allowed) and writes the result in invariant culture. " 42 " gives "42" and
        /// "-7" gives "-7", while "3.5", "1,000" or a value beyond the long range gives an empty
        /// string.
        /// </summary>
        private static string ToSqlNumber(string value)
        {
            long number;
            return long.TryParse(value, NumberStyles.Integer, CultureInfo.CurrentCulture, out number) ? number.ToString(CultureInfo.InvariantCulture) : string.Empty;
        }

        /// <summary>
        /// Checking the box expands the section. Unchecking sets ExpertModeModified false and
        /// collapses, but CheckExpertModeModified re-expands while a comparison other than
        /// MathSigns[0] is still selected.
        /// </summary>
        private void IsAverageIsChanged()
        {
            ChangedAverage = true;
            if (AverageIsChecked)
            {
                ExpertModeModified = true;
                IsExpanded = true;
            }
            else
            {
                ExpertModeModified = false;
                IsExpanded = false;
            }
        }

        /// <summary>
        /// Draws from the SolneDorColors palette, converts from WPF Color to System.Drawing.Color,
        /// and draws again while any existing query already uses that colour. The loop ends only
        /// once it hits a colour that no query in QuerysVm.Querys has.
        /// </summary>
        private Color GetRandomColor()
        {
            Random rnd = new Random();
            Color c;
            List<System.Windows.Media.Color> colors = SolneDorColors.GetColorCollection() as List<System.Windows.Media.Color>;
            bool redo = false;

            do
            {
                redo = false;
                System.Windows.Media.Color tmp = colors[rnd.Next(colors.Count)];
                c = Color.FromArgb(tmp.A, tmp.R, tmp.G, tmp.B);

                foreach (CheckableViewModel<NewQueryViewModel> v in QuerysVm.Querys)
                {
                    if (v.Value.ForegroundColor == c)
                    {
                        redo = true;
                    }
                }
            } while (redo);

            return c;
        }

        /// <summary>
        /// Steps back one unit at a time, and each assignment fires the date callbacks again.
        /// Seconds are always dropped; HOURS also drops minutes; DAYS also drops hours, down to
        /// midnight. MINUTES and WHOLEPERIOD keep minutes. For example, 13:37:25 becomes 13:00:00
        /// under HOURS, and sub-second parts are left untouched.
        /// </summary>
        private void ValidateStartEndDate()
        {
            while (StartDate.Second != 0)
            {
                StartDate = StartDate.AddSeconds(-1);
            }
            while (EndDate.Second != 0)
            {
                EndDate = EndDate.AddSeconds(-1);
            }
            if (PeriodTime == Period.HOURS)
            {
                while (StartDate.Minute != 0)
                {
                    StartDate = StartDate.AddMinutes(-1);
                }
                while (EndDate.Minute != 0)
                {
                    EndDate = EndDate.AddMinutes(-1);
                }
            }
            if (PeriodTime == Period.DAYS)
            {
                while (StartDate.Minute != 0)
                {
                    StartDate = StartDate.AddMinutes(-1);
                }
                while (EndDate.Minute != 0)
                {
                    EndDate = EndDate.AddMinutes(-1);
                }
                while (StartDate.Hour != 0)
                {
                    StartDate = StartDate.AddHours(-1);
                }
                while (EndDate.Hour != 0)
                {
                    EndDate = EndDate.AddHours(-1);
                }

            }

        }

        /// <summary>
        /// Item1 to Item6 are channel IDs, rule IDs, starts, ends, interval values and test tokens.
        /// The fields are pointed at the caller's collections after the old ones are cleared.
        /// NewQuery still needs a non-null SelectedChannel and SelectedRule and, in new-query mode,
        /// a name that no existing query uses.
        /// </summary>
        public void SetComplexScenario(Tuple<Collection<long>, Collection<long>, Collection<DateTime>, Collection<DateTime>, List<int>, Collection<string>> data, string name)
        {
            SelectedChannels.Clear();
            SelectedRules.Clear();
            start.Clear();
            end.Clear();
            testSigns.Clear();
            IntervallPeriod.Clear();

            QueryName = name;
            SelectedChannels = data.Item1;
            SelectedRules = data.Item2;
            start = data.Item3;
            end = data.Item4;
            IntervallPeriod = data.Item5;
            testSigns = data.Item6;

            NewQuery(false);
        }

        /// <summary>
        /// Returns Abort unless the agent reports an error, in which case it returns the answer
        /// from the error question. The command comes from the parallel collections, so they have
        /// to be filled before this runs.
        /// </summary>
        public VmsDialogResult NewQuery(bool isSameQuery)
        {
            VmsDialogResult dialogResult = VmsDialogResult.Abort;
            bool queryExists = false;
            
           
            // The duplicate check compares names for exact equality and runs only in new-query
            // mode.
            if (NewQueryButton)
            {
                for (int i = 0; i < QuerysVm.Querys.Count; i++)
                {
                    if (QuerysVm.Querys[i].Value.QueryName == QueryName)
                    {
                        queryExists = true;
                    }
                }
            }
            // All four conditions must hold; otherwise the else branch lists every missing item in
            // a single info dialog.
            if (SelectedChannel != null && SelectedRule != null && QueryName != string.Empty && !queryExists)
            {
                string sqlCommand = string.Empty;

                sqlCommand = CountingSqlParser.BuildSqlCommand(SelectedChannels, SelectedRules, start, end, IntervallPeriod, testSigns);

                //create new Viewmodel with character from current ViewModel
                NewQueryViewModel newCountingWindowViewModel = new NewQueryViewModel(this);

                // GetCountingQueryData runs synchronously on the calling thread, with the wait
                // cursor shown around it.
                DelegateUtils.SetWaitCursor();
                MethodResult<IEnumerable<CountingEventData>> res = RecAgent.GetCountingQueryData(sqlCommand);
                DelegateUtils.ResetWaitCursor();


                if (res.Result == Error.OK)
                {
                    if (res.ReturnValue.Count() != 0)
                    {
                        List<CountingEventData> tmpEvents = res.ReturnValue.ToList();
                        // With more than one rule, events are aligned so that counts from
                        // different rules in the same interval share a StartTime, then merged by
                        // summing Delta.
                        if (SelectedRules.Count > 1)
                        {

                            List<CountingEventData> bucketedEvents = new List<CountingEventData>();
                            // Derives two reference times from the earliest start, and the seconds
                            // survive. For 09:42:10, subtracting the minute and the hour gives
                            // 00:00:10, so nextDayMin is 00:00:10 the next day. The second pass
                            // gives 09:00:10, so nextHourMin is 10:00:10.
                            long startTimeMin = res.ReturnValue.Min(ev => ev.StartTime);
                            DateTime dateMin = TimeConversion.LongToDateTime(startTimeMin);
                            dateMin = dateMin.AddMinutes(-TimeConversion.LongToDateTime(startTimeMin).Minute);
                            dateMin = dateMin.AddHours(-TimeConversion.LongToDateTime(startTimeMin).Hour);
                            DateTime nextDayMin = dateMin.AddDays(1);
                            dateMin = TimeConversion.LongToDateTime(startTimeMin);
                            dateMin = dateMin.AddMinutes(-TimeConversion.LongToDateTime(startTimeMin).Minute);
                            DateTime nextHourMin = dateMin.AddHours(1);
                            long endTimeMax = res.ReturnValue.Max(ev => ev.EndTime);

                            foreach (var e in res.ReturnValue)
                            {
                                DateTime stan = TimeConversion.LongToDateTime(e.StartTime);
                                DateTime enan = TimeConversion.LongToDateTime(e.EndTime);
                                // In DAYS mode, an event starting after nextDayMin is moved to
                                // midnight of its own start day; events up to that time keep their
                                // original start.
                                if (IntervallPeriod.Contains(1))
                                {
                                    if (e.StartTime < startTimeMin || e.StartTime > TimeConversion.DateTimeToLong(nextDayMin))
                                    {
                                        e.StartTime = TimeConversion.DateTimeToLong(new DateTime(stan.Year, stan.Month, stan.Day, 0, 0, 0));
                                    }
                                }
                                
                                // In HOURS mode, an event starting after nextHourMin is moved to
                                // the top of its own hour, and every earlier event gets
                                // startTimeMin. With an earliest start of 09:42:10, a 09:50 event
                                // becomes 09:42:10 and an 11:15:30 event becomes 11:00:00.
                                if (IntervallPeriod.Contains(2))
                                {
                                    if (e.StartTime < startTimeMin || e.StartTime > TimeConversion.DateTimeToLong(nextHourMin))
                                    {
                                        e.StartTime = TimeConversion.DateTimeToLong(new DateTime(stan.Year, stan.Month, stan.Day, stan.Hour, 0, 0));
                                    }
                                    else
                                    {
                                        e.StartTime = startTimeMin;
                                    }
                                }
                                // Every event except those ending at the overall maximum has its
                                // end widened: under DAYS, if start and end fall on the same day
                                // of month, the end becomes the next midnight; under HOURS, if
                                // they share the same hour value, the end becomes the next full
                                // hour, so 14:05 to 14:20 ends at 15:00.
                                if (endTimeMax != e.EndTime)
                                {
                                    if (IntervallPeriod.Contains(1) && stan.Day == enan.Day)
                                    {
                                        dateMin = new DateTime(enan.Year, enan.Month, enan.Day, 0, 0, 0);
                                        e.EndTime = TimeConversion.DateTimeToLong(dateMin.AddDays(1));
                                    }
                                    if (IntervallPeriod.Contains(2) && stan.Hour == enan.Hour)
                                    {
                                        dateMin = new DateTime(enan.Year, enan.Month, enan.Day, enan.Hour , 0, 0);
                                        e.EndTime = TimeConversion.DateTimeToLong(dateMin.AddHours(1));
                                    }
                                }
                                bucketedEvents.Add(e);
                            }

                            // Groups the aligned events by StartTime and sums Delta. Channel, end
                            // and rule are taken from the first event in each group, so a merged
                            // row shows only that event's rule.
                            tmpEvents = bucketedEvents.GroupBy(item => item.StartTime)
                                .Select(item => new CountingEventData { StartTime = item.Key, Delta = item.Sum(x => x.Delta), ChannelId = item.Select(ev => ev.ChannelId).First(), EndTime = item.Select(ev => ev.EndTime).First(), RuleId = item.Select(ev => ev.RuleId).First() })
                                .ToList();
                        }
                        Data.Clear();

                        // The same colour goes to this view model and to the snapshot, so the
                        // stored query and its rows match.
                        ForegroundColor = GetRandomColor();
                        newCountingWindowViewModel.ForegroundColor = ForegroundColor;

                        // Rows are added in StartTime order; only the raw result's first and last
                        // elements get boundary handling.
                        foreach (CountingEventData e in tmpEvents.OrderBy(o => o.StartTime).ToList())
                        {

                            // The raw result's first element has its row start snapped down to the
                            // interval boundary: midnight for DAYS, the full hour for HOURS.
                            // MINUTES keeps the raw time, and WHOLEPERIOD uses the input StartDate
                            // and EndDate. A 09:42 start under HOURS shows as 09:00.
                            if (res.ReturnValue.First() == e)
                            {
                                DateTime TimeAct = TimeConversion.LongToDateTime(e.StartTime);
                                switch (PeriodTime)
                                {
                                    case Period.DAYS:
                                        while (TimeAct.Minute != 0)
                                        {
                                            TimeAct = TimeAct.AddMinutes(-1);
                                        }
                                        for (; TimeAct.Hour != 0;)
                                        {
                                            TimeAct = TimeAct.AddHours(-1);
                                        }
                                        
                                        Data.Add(new Tuple<string, string, DateTime, DateTime, long, Tuple<Color>>(GetRuleName(e.RuleId), GetChannelName(e.ChannelId), TimeAct, TimeConversion.LongToDateTime(e.EndTime), e.Delta, new Tuple<Color>(ForegroundColor)));
                                        break;

                                    case Period.HOURS:
                                        while (TimeAct.Minute != 0)
                                        {
                                            TimeAct = TimeAct.AddMinutes(-1);
                                        }
                                        
                                        Data.Add(new Tuple<string, string, DateTime, DateTime, long, Tuple<Color>>(GetRuleName(e.RuleId), GetChannelName(e.ChannelId), TimeAct, TimeConversion.LongToDateTime(e.EndTime), e.Delta, new Tuple<Color>(ForegroundColor)));
                                        break;
                                    case Period.MINUTES:
                                        Data.Add(new Tuple<string, string, DateTime, DateTime, long, Tuple<Color>>(GetRuleName(e.RuleId), GetChannelName(e.ChannelId), TimeConversion.LongToDateTime(e.StartTime), TimeConversion.LongToDateTime(e.EndTime), e.Delta, new Tuple<Color>(ForegroundColor)));
                                        break;
                                    case Period.WHOLEPERIOD:
                                        Data.Add(new Tuple<string, string, DateTime, DateTime, long, Tuple<Color>>(GetRuleName(e.RuleId), GetChannelName(e.ChannelId), StartDate, EndDate, e.Delta, new Tuple<Color>(ForegroundColor)));
                                        break;
                                }
                            }

                            else if (res.ReturnValue.Last() == e)
                            {
                                DateTime TimeAct = TimeConversion.LongToDateTime(e.EndTime);
                                switch (PeriodTime)
                                {
                                    case Period.DAYS:
                                        while (TimeAct.Minute != 0)
                                        {
                                            TimeAct = TimeAct.AddMinutes(-1);
                                        }
                                        for (; TimeAct.Hour != 0;)
                                        {
                                            TimeAct = TimeAct.AddHours(-1);
                                        }
                                        
                                        Data.Add(new Tuple<string, string, DateTime, DateTime, long, Tuple<Color>>(GetRuleName(e.RuleId), GetChannelName(e.ChannelId), TimeConversion.LongToDateTime(e.StartTime), TimeAct, e.Delta, new Tuple<Color>(ForegroundColor)));
                                        break;

                                    case Period.HOURS:
                                        while (TimeAct.Minute != 0)
                                        {
                                            TimeAct = TimeAct.AddMinutes(-1);
                                        }
                                        
                                        Data.Add(new Tuple<string, string, DateTime, DateTime, long, Tuple<Color>>(GetRuleName(e.RuleId), GetChannelName(e.ChannelId), TimeConversion.LongToDateTime(e.StartTime), TimeAct, e.Delta, new Tuple<Color>(ForegroundColor)));
                                        break;
                                    case Period.MINUTES:
                                        Data.Add(new Tuple<string, string, DateTime, DateTime, long, Tuple<Color>>(GetRuleName(e.RuleId), GetChannelName(e.ChannelId), TimeConversion.LongToDateTime(e.StartTime), TimeConversion.LongToDateTime(e.EndTime), e.Delta, new Tuple<Color>(ForegroundColor)));
                                        break;
                                    case Period.WHOLEPERIOD:
                                        Data.Add(new Tuple<string, string, DateTime, DateTime, long, Tuple<Color>>(GetRuleName(e.RuleId), GetChannelName(e.ChannelId), StartDate, EndDate, e.Delta, new Tuple<Color>(ForegroundColor)));
                                        break;

                                }

                            }
                            else
                            {
                                // Rows other than the raw first and last keep the event's own
                                // start and end.
                                Data.Add(new Tuple<string, string, DateTime, DateTime, long, Tuple<Color>>(GetRuleName(e.RuleId), GetChannelName(e.ChannelId), TimeConversion.LongToDateTime(e.StartTime), TimeConversion.LongToDateTime(e.EndTime), e.Delta, new Tuple<Color>(ForegroundColor)));
                            }
                        }

                        // The snapshot gets its own collection holding the same row tuples, so
                        // clearing Data later leaves the stored query intact.
                        newCountingWindowViewModel.Data = new ObservableCollection<Tuple<string, string, DateTime, DateTime, long, Tuple<Color>>>(Data);

                        //add new Viewmodel to list of queries
                        QuerysVm.Querys.Add(new CheckableViewModel<NewQueryViewModel>(newCountingWindowViewModel));
                        QuerysVm.Querys.Last().IsChecked = true;
                        CountingTabVm.CreateCharts();
                        // The flags are cleared so that a later update takes these inputs from the
                        // stored query until the user edits them again.
                        ChangedAverage = false;
                        ChangedEndDate = false;
                        ChangedMathCount = false;
                        ChangedMathCountBetween = false;
                        ChangedPeriodTime = false;
                        ChangedStartDate = false;
                    }
                    // With several channels the view is switched first, and then the no-data
                    // message is shown; nothing is added to the list.
                    if (res.ReturnValue.Count() == 0)
                    {
                        if (SelectedChannels.Count > 1)
                        {
                            ChangeView(1);
                        }
                        VmsDialogs.ShowInfo(TextResources.Resource1.NewQueryViewModel_NoDataFound, string.Empty);
                    }
                }
                else
                {
                    // The agent's error code is shown as text, and the dialog's answer becomes the
                    // return value.
                    dialogResult = VmsDialogs.ShowQuestion(TextResources.Resource1.CountingQuery_Error, res.Result.ToString(), false);
                }
            }
            else
            {
                // Each failed condition adds its own line to one message.
                string resultString = string.Empty;

                if (SelectedChannel == null)
                {
                    resultString += TextResources.Resource1.NewQueryViewModel_SelectChannel + "\n";
                }

                if (SelectedRule == null)
                {
                    resultString += TextResources.Resource1.NewQueryViewModel_SelectRule + "\n";
                }

                if (QueryName == "")
                {
                    resultString += TextResources.Resource1.NewQueryViewModel_EnterQueryName + "\n";
                }
                if (queryExists)
                {
                    resultString += TextResources.Resource1.NewQueryViewModel_QueryNameExists + "\n";
                }

                VmsDialogs.ShowInfo(resultString, string.Empty);
            }

            return dialogResult;
        }

        /// <summary>
        /// The Task only defers the start, because its body immediately calls Dispatcher.Invoke, so
        /// all the work runs on the dispatcher thread after UpdateQuery has returned. That work
        /// includes the blocking query and the dialogs. Each checked query is rebuilt from the
        /// current inputs, falling back to its stored values where nothing was changed.
        /// </summary>
        public void UpdateQuery()
        {
            Task tas = new Task(()=>
            {
                Dispatcher.Invoke(() =>
            {

                
                DelegateUtils.SetWaitCursor();
                // Captured before the loop, because the loop assigns SelectedChannel, SelectedRule
                // and SelectedMathSign; the stored values are used only if these were null at the
                // start.
                LightweightEntity channel = SelectedChannel;
                VideoAnalysisRule rule = SelectedRule;
                string mathSign = SelectedMathSign;
                for (int i = 0; i < QuerysVm.Querys.Count; i++)
                {
                    if (QuerysVm.Querys[i].IsChecked)
                    {
                        // The stored name is kept, so the replacement snapshot has the same name
                        // as the query it replaces.
                        QueryName = QuerysVm.Querys[i].Value.QueryName;

                        if (channel == null)
                        {
                            SelectedChannel = Channels.ToList().Find(r => r.ID == QuerysVm.Querys[i].Value.SelectedChannel.ID);
                        }

                        if (rule == null)
                        {
                            SelectedRule = Rules.ToList().Find(r => r.UniqueID == QuerysVm.Querys[i].Value.SelectedRule.UniqueID);
                        }

                        // Assigning the stored value fires the callback that sets the Changed flag
                        // to true, so the flag is set back to false straight afterwards. The same
                        // pattern repeats for the other inputs below.
                        if (!ChangedStartDate)
                        {
                            StartDate = QuerysVm.Querys[i].Value.StartDate;
                            ChangedStartDate = false;
                        }
                        if (!ChangedEndDate)
                        {
                            EndDate = QuerysVm.Querys[i].Value.EndDate;
                            ChangedEndDate = false;
                        }
                        if (!ChangedPeriodTime)
                        {
                            PeriodTime = QuerysVm.Querys[i].Value.PeriodTime;
                            ChangedPeriodTime = false;
                        }
                        if (!ChangedAverage)
                        {
                            AverageIsChecked = QuerysVm.Querys[i].Value.AverageIsChecked;
                            ChangedAverage = false;
                        }
                        if (mathSign == null)
                        {
                            SelectedMathSign = MathSigns.ToList().Find(r => r == QuerysVm.Querys[i].Value.SelectedMathSign);
                        }
                        if (!ChangedMathCount)
                        {
                            MathSignCount = QuerysVm.Querys[i].Value.MathSignCount;
                            ChangedMathCount = false;
                        }
                        if (!ChangedMathCountBetween)
                        {
                            MathSignCountBetween = QuerysVm.Querys[i].Value.MathSignCountBetween;
                            ChangedMathCountBetween = false;
                        }

                        // Each checked query becomes a single-part query built from the current
                        // inputs.
                        SelectedChannels.Clear();
                        SelectedRules.Clear();
                        start.Clear();
                        end.Clear();
                        testSigns.Clear();
                        IntervallPeriod.Clear();

                        IntervallPeriod.Add((int)PeriodTime);
                        SelectedChannels.Add(SelectedChannel.ID);
                        SelectedRules.Add(SelectedRule.UniqueID);
                        start.Add(StartDate);
                        end.Add(EndDate);

                        #region Math Test

                        // Builds the same test tokens as SetTemplateParameters does for a single
                        // query.
                        if (AverageIsChecked)
                        {
                            testSigns.Add("AVG");
                        }
                        if (SelectedMathSign != string.Empty && MathSignCount != string.Empty)
                        {
                            // For Between with both counts, the token is "Between ", the first
                            // count, " AND " and the second count. Counts "5" and "10" give
                            // "Between 5 AND 10".
                            testSigns.Add(SelectedMathSign + ToSqlNumber(MathSignCount));
                            if (SelectedMathSign == MathSigns[MathSigns.Count - 1] && MathSignCountBetween != "")
                            {
                                testSigns[testSigns.Count - 1] = "Between " + ToSqlNumber(MathSignCount) + " AND " + ToSqlNumber(MathSignCountBetween);
                            }
                        }
                        #endregion

                        // Keeps the stored colour so the chart line of an updated query does not
                        // change colour.
                        ForegroundColor = QuerysVm.Querys[i].Value.ForegroundColor;

                        var sqlCommand = CountingSqlParser.BuildSqlCommand(SelectedChannels, SelectedRules, start, end, IntervallPeriod, testSigns);

                        MethodResult<IEnumerable<CountingEventData>> res = RecAgent.GetCountingQueryData(sqlCommand);

                        // Rows are rebuilt straight from the returned events, with no bucketing
                        // and no boundary snapping.
                        if (res.Result == Error.OK)
                        {
                            Data.Clear();

                            foreach (CountingEventData e in res.ReturnValue)
                            {
                                Data.Add(new Tuple<string, string, DateTime, DateTime, long, Tuple<Color>>(GetRuleName(e.RuleId), GetChannelName(e.ChannelId), TimeConversion.LongToDateTime(e.StartTime), TimeConversion.LongToDateTime(e.EndTime), e.Delta, new Tuple<Color>(ForegroundColor)));
                            }
                        }

                        // On an error or an empty result the stored query is left as it was; only
                        // a non-empty result replaces it with a fresh snapshot of this view model.
                        if (res.Result != Error.OK)
                        {
                            VmsDialogs.ShowInfo(TextResources.Resource1.CountingQuery_Error, res.Result.ToString());
                        }
                        else if (res.ReturnValue.Count() == 0)
                        {
                            VmsDialogs.ShowInfo(TextResources.Resource1.NewQueryViewModel_NoDataFound, string.Empty);
                        }
                        else
                        {
                            QuerysVm.Querys[i].Value = new NewQueryViewModel(this);
                        }
                    }

                    // These resets run on every loop iteration, whether or not the entry was
                    // checked, returning to new-query mode with the default name and button text.
                    InputEnabled = true;
                    QueryName = "Default";
                    ButtonName = TextResources.Resource1.NewQueryViewModel_NewQueryButton;
                    NewQueryButton = true;
                }
                // The charts are rebuilt once, after all checked queries have been processed.
                CountingTabVm.CreateCharts();
                DelegateUtils.ResetWaitCursor();
            });
            });
            tas.Start();
        }


        #region TemplateLoading
        /// <summary>
        /// Clears the parallel collections and adds nothing when the channel or rule is null, so
        /// NewQuery then reports what is missing. With null data it builds a one-part query from
        /// the current inputs. With scenario data it loads every part and also sets the form
        /// fields.
        /// </summary>
        public void SetTemplateParameters(NewScenarioViewModel data)
        {
            SelectedChannels.Clear();
            SelectedRules.Clear();
            start.Clear();
            end.Clear();
            testSigns.Clear();
            IntervallPeriod.Clear();

            if (SelectedChannel != null && SelectedRule != null)
            {
                if (data == null)
                {


                    SelectedChannels.Add(SelectedChannel.ID);
                    SelectedRules.Add(SelectedRule.UniqueID);
                    start.Add(StartDate);
                    end.Add(EndDate);
                    IntervallPeriod.Add((int)PeriodTime);
                    if (AverageIsChecked)
                    {
                        testSigns.Add("AVG");
                    }
                    // The token is the selected sign's text followed by the integer count; for the
                    // last entry with a second count, it is replaced by the "Between ... AND ..."
                    // form.
                    if (SelectedMathSign != string.Empty && MathSignCount!=string.Empty)
                    {
                        testSigns.Add(SelectedMathSign + ToSqlNumber(MathSignCount));
                        if (SelectedMathSign == MathSigns[MathSigns.Count - 1] && MathSignCountBetween!="")
                        {
                            testSigns[testSigns.Count - 1] = "Between " + ToSqlNumber(MathSignCount) + " AND " + ToSqlNumber(MathSignCountBetween);

                        }
                    }
                }

                else
                {
                    // A query with the scenario's name is removed first, so reloading a saved
                    // scenario replaces it.
                    foreach (CheckableViewModel<NewQueryViewModel> query in QuerysVm.Querys)
                    {
                        if (query.Value.QueryName == data.ScenarioName)
                        {
                            QuerysVm.Querys.Remove(query);
                            break;
                        }
                    }
                    // Template names get a number equal to one plus the count of existing names
                    // containing the scenario name: with "Lobby(1)" and "Lobby(2)" present, the
                    // next is "Lobby(3)".
                    if (data.IsTemplate)
                    {
                        int i = 1;
                        foreach (CheckableViewModel<NewQueryViewModel> query in QuerysVm.Querys)
                        {
                            if (query.Value.QueryName.Contains(data.ScenarioName))
                            {
                                i++;
                            }
                        }
                        QueryName = data.ScenarioName + "(" + i + ")";
                    }
                    else
                    {
                        QueryName = data.ScenarioName;
                    }

                    // The form shows the first part's channel and rule; Find yields null when an
                    // ID is not in the current lists.
                    SelectedChannel = Channels.ToList().Find(r => r.ID == data.MultipleChannelID.First());
                    SelectedRule = Rules.ToList().Find(r => r.UniqueID == data.MultipleRuleID.First());
                    PeriodTime = data.SelectedIntervall;
                    AverageIsChecked = data.AverageIsChecked;
                    // data.SelectedMathSign is an index into MathSigns, not the sign's text.
                    SelectedMathSign = MathSigns[data.SelectedMathSign];
                    MathSignCount = data.MathNumber;
                    MathSignCountBetween = data.MathSignCountBetween;

                    // MultipleChannelID sets the number of parts; every other Multiple* list is
                    // indexed by the same j, so each must be at least that long.
                    for (int j = 0; j < data.MultipleChannelID.Count; j++)
                    {
                        SelectedChannels.Add(data.MultipleChannelID[j]);
                        SelectedRules.Add(data.MultipleRuleID[j]);
                        IntervallPeriod.Add(data.MultiplePeriod[j]);
                        // The form fields end up holding the values of the last part that has an
                        // average or a comparison.
                        if (data.MultipleAverage[j])
                        {
                            AverageIsChecked = data.MultipleAverage[j];
                            testSigns.Add("AVG");
                        }
                        if (data.MultipleSelMathSign[j] != 0 && data.MultipleSelMathNumber[j] != string.Empty)
                        {
                            testSigns.Add(MathSigns[data.MultipleSelMathSign[j]] + ToSqlNumber(data.MultipleSelMathNumber[j]));
                            SelectedMathSign = MathSigns[data.MultipleSelMathSign[j]];
                            MathSignCount = data.MultipleSelMathNumber[j];
                            if (data.MultipleSelMathSign[j] == MathSigns.Count - 1 && data.MultipleSelMathNumberBetween[j] != string.Empty)
                            {
                                testSigns[testSigns.Count - 1] = "Between " + ToSqlNumber(data.MultipleSelMathNumber[j]) + " AND " + ToSqlNumber(data.MultipleSelMathNumberBetween[j]);
                                MathSignCountBetween = data.MultipleSelMathNumberBetween[j];
                            }
                        }

                        // The reference time is now with whole seconds removed; it is recomputed
                        // for each part.
                        DateTime time = DateTime.Now;
                        while (time.Second != 0)
                        {
                            time = time.AddSeconds(-1);
                        }

                        #region Time

                        // Mode 0 picks whole units ending at the last boundary, with N as the
                        // part's number. Minutes: at 10:37 with N=4 the range is 10:32 to 10:37.
                        // Hours: at 10:37 with N=2 the end is 10:00 and the start 07:00. Days:
                        // from today's midnight back N+1 days.
                        if (data.MultipleSelTime[j] == 0)
                        {
                            if (data.MultipleSelPeriod[j] == 0)
                            {
                                end.Add(time);
                                start.Add(time.AddMinutes(-Convert.ToInt32((data.MultipleSelNumber[j] + 1))));
                            }
                            else if (data.MultipleSelPeriod[j] == 1)
                            {
                                while (time.Minute != 0)
                                {
                                    time = time.AddMinutes(-1);
                                }
                                start.Add(time.AddHours(-Convert.ToInt32((data.MultipleSelNumber[j] + 1))));
                                end.Add(time);
                            }
                            else if (data.MultipleSelPeriod[j] == 2)
                            {
                                while (time.Minute != 0)
                                {
                                    time = time.AddMinutes(-1);
                                }
                                while (time.Hour != 0)
                                {
                                    time = time.AddHours(-1);
                                }

                                start.Add(time.AddDays(-Convert.ToInt32((data.MultipleSelNumber[j] + 1))));
                                end.Add(time);
                            }
                            else if (data.MultipleSelPeriod[j] == 3)
                            {
                                // Weeks step back to the Sunday midnight at or before today
                                // (DayOfWeek 0), then the start moves back a further N*7+1 days;
                                // with N=1 that is eight days before that Sunday.
                                while (time.Minute != 0)
                                {
                                    time = time.AddMinutes(-1);
                                }
                                while (time.Hour != 0)
                                {
                                    time = time.AddHours(-1);
                                }
                                while (time.DayOfWeek != 0)
                                {
                                    time = time.AddDays(-1);
                                }
                                start.Add(time.AddDays(-(Convert.ToInt32(data.MultipleSelNumber[j]) * 7 + 1)));
                                end.Add(time);
                            }
                            else if (data.MultipleSelPeriod[j] == 4)
                            {
                                // Months step back day by day until the month differs from the
                                // current month, giving midnight of the previous month's last day
                                // as the end; the start is N+1 months before that plus one day.
                                while (time.Minute != 0)
                                {
                                    time = time.AddMinutes(-1);
                                }
                                while (time.Hour != 0)
                                {
                                    time = time.AddHours(-1);
                                }
                                while (time.Month == DateTime.Now.Month)
                                {
                                    time = time.AddDays(-1);
                                }
                                end.Add(time);
                                time = time.AddMonths(-Convert.ToInt32((data.MultipleSelNumber[j] + 1)));
                                start.Add(time.AddDays(1));

                            }
                            // The form dates follow the first part, and assigning them runs the
                            // usual date validation.
                            StartDate = start.First();
                            EndDate = end.First();
                        }

                        else if (data.MultipleSelTime[j] == 1)
                        {
                            if (data.MultipleSelPeriod[j] == 0)
                            {
                                start.Add(time.AddMinutes(-Convert.ToInt32((data.MultipleSelNumber[j] + 1))));
                            }
                            else if (data.MultipleSelPeriod[j] == 1)
                            {
                                start.Add(time.AddHours(-Convert.ToInt32((data.MultipleSelNumber[j] + 1))));
                            }
                            else if (data.MultipleSelPeriod[j] == 2)
                            {
                                start.Add(time.AddDays(-Convert.ToInt32((data.MultipleSelNumber[j] + 1))));
                            }
                            else if (data.MultipleSelPeriod[j] == 3)
                            {
                                start.Add(time.AddDays(-(Convert.ToInt32(data.MultipleSelNumber[j]) * 7 + 1)));
                            }
                            else if (data.MultipleSelPeriod[j] == 4)
                            {
                                start.Add(time.AddMonths(-Convert.ToInt32((data.MultipleSelNumber[j] + 1))));
                            }
                            end.Add(time);
                        }

                        else
                        {
                            start.Add(data.StartTime);
                            end.Add(data.EndTime);
                            StartDate = data.StartTime;
                            EndDate = data.EndTime;
                        }
                        #endregion

                        // Each part's combination sign is appended after that part's own tokens,
                        // so testSigns is a flat sequence. A part with an average and a comparison
                        // adds AVG, the comparison token, then its combination sign.
                        testSigns.Add(data.MultipleCombSigns[j]);


                    }
                }
            }
        }

        private void SetNewQueryModifiedTrue()
        {
            NewQueryModified = true;

        }

        /// <summary>
        /// Forces the section open while ExpertModeModified is set, or while the average flag or a
        /// comparison other than MathSigns[0] is active; only when none holds does a collapse
        /// stand.
        /// </summary>
        private void CheckExpertModeModified()
        {
            if (ExpertModeModified)
                IsExpanded = true;
            else
            {
                if (AverageIsChecked || SelectedMathSign != MathSigns[0])
                    IsExpanded = true;
            }
        }

        #endregion
    }
}
