/*
 * Backs an editor for a counting scenario or template as a WPF DependencyObject. The main
 * constructor loads the channels of one installation, and each channel choice reloads that
 * channel's VideoAnalysisRule list through a property callback. Further change callbacks keep
 * dependent state in step: they refill the number list when the period changes, enable the second
 * bound for the between sign, and round and range-check the fixed start and end times, which also
 * narrows the allowed counting interval for older start dates. SaveTemplateCommand writes the
 * selection as a CountingTemplates record through the recognition agent. It either replaces the
 * entry at EditIndex or appends a copy to the list of the chooser registered with
 * SetChooseScenarioViewModel or SetChooseTemplateViewModel, then announces TemplateDataChanged and
 * calls Close on that chooser.
 */
namespace SolneDor.Controls.ViewModels.Counting
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;

    using SolneDor.Base;
    using SolneDor.BusinessLogic;
    using SolneDor.BusinessLogic.HeavyweightEntities;
    using SolneDor.BusinessLogic.HeavyweightEvents;
    using SolneDor.TextResources;

    /// <summary>
    /// Every dependency property below is stored on this object, and most have a static callback
    /// that forwards to an instance method. SetValue with an unchanged value raises no callback, so
    /// a callback only runs when a value really changes.
    /// </summary>
    public class NewScenarioViewModel : DependencyObject
    {
        #region Delegates

        /// <summary>
        /// AddNumbers compares these values with SelectedPeriod, which indexes the Period list. The
        /// value 3 (WHOLEPERIOD) therefore lines up with the weeks entry of that list.
        /// </summary>
        public enum Intervall
        {
            /// <summary>
            /// Represents the minutes counter.
            /// </summary>
            MINUTES = 0, 

            /// <summary>
            /// Represents several hours
            /// </summary>
            HOURS, 

            /// <summary>
            /// Represents several days
            /// </summary>
            DAYS, 

            /// <summary>
            /// Whole Period
            /// </summary>
            WHOLEPERIOD
        }
        /// <summary>
        /// The values match the positions of the MathSigns list, so SelectedMathSign holds one of
        /// these numbers. SaveTemplate stores it as text in RestrictionSign.
        /// </summary>
        public enum MathSignTypes
        {
            /// <summary>
            /// Index 0 stands for no restriction. SelectedMathSignChanged then clears MathNumber
            /// and disables its input.
            /// </summary>
            NOTHING = 0, 

            /// <summary>
            /// represents the math sign "<"
            /// </summary>
            LESS, 

            /// <summary>
            /// represents the math sign "<="
            /// </summary>
            LESSEQUAL, 

            /// <summary>
            /// represents the math sign ">"
            /// </summary>
            GREATHER, 

            /// <summary>
            /// represents the math sign ">="
            /// </summary>
            GREATHEREQUAL, 

            /// <summary>
            /// represents the math sign type between
            /// </summary>
            BETWEEN
        }

        /// <summary>
        /// The period types.
        /// </summary>
        public enum PeriodTypes
        {
            /// <summary>
            /// Represents the period type minutes
            /// </summary>
            MINUTES = 0, 

            /// <summary>
            /// Represents the period type hours
            /// </summary>
            HOURS, 

            /// <summary>
            /// Represents the period type days
            /// </summary>
            DAYS, 
            
            /// <summary>
            /// Represents the period type weeks
            /// </summary>
            WEEKS, 
            
            /// <summary>
            /// Represents the period type months
            /// </summary>
            MONTHS
        }

        /// <summary>
        /// The time template types.
        /// </summary>
        public enum TimeTemplateTypes
        {
            /// <summary>
            /// Represents the time template last
            /// </summary>
            LAST = 0, 

            /// <summary>
            /// Represents the from now time template
            /// </summary>
            FROMNOW, 

            /// <summary>
            /// Represents the fix time template
            /// </summary>
            FIX
        }

        #endregion

        #region Constants and Fields

        /// <summary>
        /// The default text comes from the resource file and is read once, when the property is
        /// registered.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title", 
            typeof(string), 
            typeof(NewScenarioViewModel), 
            new UIPropertyMetadata(Resource1.CountingNewScenario_GroupBox));

        /// <summary>
        /// Holds an index into the Period list. A change rebuilds Numbers and then re-runs
        /// ValidateIntervall.
        /// </summary>
        public static readonly DependencyProperty SelectedPeriodProperty = DependencyProperty.Register(
            "SelectedPeriod", 
            typeof(int), 
            typeof(NewScenarioViewModel), 
            new UIPropertyMetadata(0, OnPeriodChanged));

        /// <summary>
        /// The property is registered under the name "ScenarioName", so bindings use that name, not
        /// the field's name. New instances start with the text "Default".
        /// </summary>
        public static readonly DependencyProperty TemplateNameProperty = DependencyProperty.Register(
            "ScenarioName", typeof(string), typeof(NewScenarioViewModel), new UIPropertyMetadata("Default"));

        /// <summary>
        /// This property has no change callback, so rounding of StartTime and EndTime to the
        /// interval only happens when a date or the time template changes.
        /// </summary>
        public static readonly DependencyProperty SelectedIntervallProperty = DependencyProperty.Register(
            "SelectedIntervall", 
            typeof(NewQueryViewModel.Period), 
            typeof(NewScenarioViewModel), 
            new UIPropertyMetadata(NewQueryViewModel.Period.MINUTES));

        public static readonly DependencyProperty AverageIsCheckedProperty = DependencyProperty.Register(
            "AverageIsChecked", typeof(bool), typeof(NewScenarioViewModel), new UIPropertyMetadata(false));

        /// <summary>
        /// Holds a MathSignTypes value. A change runs SelectedMathSignChanged, which sets
        /// EnableBetween and EnableMathSignCount.
        /// </summary>
        public static readonly DependencyProperty SelectedMathSignProperty = DependencyProperty.Register(
            "SelectedMathSign", 
            typeof(int), 
            typeof(NewScenarioViewModel), 
            new UIPropertyMetadata(0, OnPropertyChangedSelectedMathSign));

        /// <summary>
        /// Turned on for any sign other than index 0, and turned off when the sign goes back to 0.
        /// </summary>
        public static readonly DependencyProperty EnableMathSignCountProperty =
            DependencyProperty.Register(
                "EnableMathSignCount", typeof(bool), typeof(NewScenarioViewModel), new UIPropertyMetadata(false));

        /// <summary>
        /// The restriction value is kept and saved as entered text; nothing here parses it as a
        /// number.
        /// </summary>
        public static readonly DependencyProperty MathNumberProperty = DependencyProperty.Register(
            "MathNumber", typeof(string), typeof(NewScenarioViewModel), new UIPropertyMetadata(string.Empty));

        public static readonly DependencyProperty EnableBetweenProperty = DependencyProperty.Register(
            "EnableBetween", typeof(bool), typeof(NewScenarioViewModel), new UIPropertyMetadata(false));

        /// <summary>
        /// Second bound used with the between sign (index 5). It is saved as text in
        /// RestrictionNumberBetween.
        /// </summary>
        public static readonly DependencyProperty MathSignCountBetweenProperty =
            DependencyProperty.Register(
                "MathSignCountBetween", typeof(string), typeof(NewScenarioViewModel), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Starts enabled. ValidateStartDate and ValidateIntervall switch it off for start dates or
        /// periods beyond three months.
        /// </summary>
        public static readonly DependencyProperty EnableMinutesProperty = DependencyProperty.Register(
            "EnableMinutes", typeof(bool), typeof(NewScenarioViewModel), new UIPropertyMetadata(true));

        /// <summary>
        /// Starts enabled and is switched off for start dates or periods beyond six months.
        /// </summary>
        public static readonly DependencyProperty EnableHoursProperty = DependencyProperty.Register(
            "EnableHours", typeof(bool), typeof(NewScenarioViewModel), new UIPropertyMetadata(true));

        /// <summary>
        /// A change runs SelectedChannelChanged, which clears and refills Rules from the entity
        /// agent and selects the first rule.
        /// </summary>
        public static readonly DependencyProperty SelectedChannelProperty = DependencyProperty.Register(
            "SelectedChannel", 
            typeof(LightweightEntity), 
            typeof(NewScenarioViewModel), 
            new UIPropertyMetadata(null, OnChannelChanged));

        /// <summary>
        /// This property has no callback. SaveTemplate reads its UniqueID, and the copy constructor
        /// matches it by RuleName.
        /// </summary>
        public static readonly DependencyProperty SelectedRuleProperty = DependencyProperty.Register(
            "SelectedRule", typeof(VideoAnalysisRule), typeof(NewScenarioViewModel), new UIPropertyMetadata(null));

        /// <summary>
        /// Holds a TimeTemplateTypes value, which is an index into TimeTemplates. Picking FIX (2)
        /// sets FixIsSelected and validates the dates; any other value runs ValidateIntervall.
        /// </summary>
        public static readonly DependencyProperty SelectedTimeTemplateProperty = DependencyProperty.Register(
            "SelectedTimeTemplate", 
            typeof(int), 
            typeof(NewScenarioViewModel), 
            new UIPropertyMetadata(0, OnTimeTemplateChanged));

        /// <summary>
        /// This is an index into Numbers, not the number shown. For example, index 2 in the hours
        /// list means 3. A change re-runs ValidateIntervall.
        /// </summary>
        public static readonly DependencyProperty SelectedNumberIndexProperty = DependencyProperty.Register(
            "SelectedNumberIndex", typeof(int), typeof(NewScenarioViewModel), new UIPropertyMetadata(0, OnNumberChanged));

        /// <summary>
        /// Set only through SelectedTimeTemplateChanged. It decides whether Period is saved as the
        /// period index or as a "start/end" pair of converted times.
        /// </summary>
        public static readonly DependencyProperty FixIsSelectedProperty = DependencyProperty.Register(
            "FixIsSelected", 
            typeof(bool), 
            typeof(NewScenarioViewModel), 
            new UIPropertyMetadata(false));

        /// <summary>
        /// DateTime.Now is evaluated once, when the static field is initialised, so every instance
        /// defaults to that same moment and not to its own creation time.
        /// </summary>
        public static readonly DependencyProperty StartTimeProperty = DependencyProperty.Register(
            "StartTime", 
            typeof(DateTime), 
            typeof(NewScenarioViewModel), 
            new UIPropertyMetadata(DateTime.Now, OnStartDateChanged));

        /// <summary>
        /// Like StartTime, the default is the moment the type was first set up. A change runs
        /// ValidateEndDate.
        /// </summary>
        public static readonly DependencyProperty EndTimeProperty = DependencyProperty.Register(
            "EndTime", typeof(DateTime), typeof(NewScenarioViewModel), new UIPropertyMetadata(DateTime.Now, OnEndDateChanged));

        /// <summary>
        /// A change runs CheckExpertMode. If the flag is set to false while averaging or a sign is
        /// active, that callback sets it straight back to true.
        /// </summary>
        public static readonly DependencyProperty ExpertModeModifiedProperty = DependencyProperty.Register(
            "ExpertModeModified",
            typeof(bool),
            typeof(NewScenarioViewModel),
            new UIPropertyMetadata(false, OnExpertModeChanged));

        /// <summary>
        /// Starts false. GetChannel sets it when channels exist, and SelectedChannelChanged sets it
        /// when rules exist; nothing in this class sets it back to false.
        /// </summary>
        public static readonly DependencyProperty SaveIsEnabledProperty = DependencyProperty.Register(
            "SaveIsEnabled", typeof(bool), typeof(NewScenarioViewModel), new UIPropertyMetadata(false));

        /// <summary>
        /// Position of the edited entry in the chooser's Scenarios or Templates list. With
        /// EditTemplate set, it must point at an existing entry, because the default -1 makes the
        /// list indexer throw.
        /// </summary>
        public int EditIndex = -1;

        /// <summary>
        /// When true, SaveTemplate replaces the entry at EditIndex and skips the duplicate-name
        /// check; when false, it appends a new entry.
        /// </summary>
        public bool EditTemplate;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Only the Multiple* lists are created here. Channels, Rules and the other choice lists
        /// stay null, and no command or installation is set up.
        /// </summary>
        public NewScenarioViewModel()
        {
            this.MultipleChannelID = new ObservableCollection<long>();
            this.MultipleRuleID = new ObservableCollection<long>();
            this.MultipleCombSigns = new ObservableCollection<string>();
            this.MultipleSelNumber = new ObservableCollection<int>();
            this.MultipleSelPeriod = new ObservableCollection<int>();
            this.MultipleSelTime = new ObservableCollection<int>();
            this.MultipleAverage = new ObservableCollection<bool>();
            this.MultipleSelMathNumber = new ObservableCollection<string>();
            this.MultipleSelMathNumberBetween = new ObservableCollection<string>();
            this.MultipleSelMathSign = new ObservableCollection<int>();
            this.MultiplePeriod = new ObservableCollection<int>();
        }

        /// <summary>
        /// The order matters: InstallationID is needed by EntAgent inside GetChannel, and Rules
        /// must exist before SelectedChannel is assigned, because that assignment's callback clears
        /// and fills Rules.
        /// </summary>
        public NewScenarioViewModel(Guid installationID)
        {
            this.InstallationID = installationID;
            // GetInstallation is called again here and in EntAgent; the result is not kept apart
            // from the agent itself.
            this.RecAgent = InstallationManager.GetInstance().GetInstallation(this.InstallationID).RecognitionAgent;

            this.Channels = new ObservableCollection<LightweightEntity>();
            // Fills Channels from the entity agent and enables saving when at least one channel is
            // found.
            this.GetChannel();

            this.Rules = new ObservableCollection<VideoAnalysisRule>();

            this.MathSigns = new ObservableCollection<string>();
            this.AddMathSigns();

            this.Period = new ObservableCollection<string>();
            this.AddPeriod();

            this.Numbers = new ObservableCollection<int>();
            // SelectedPeriod is still 0 here, so Numbers starts with the minute values 1 to 59.
            this.AddNumbers();

            this.TimeTemplates = new ObservableCollection<string>();
            this.AddTimeTemplates();

            this.MultipleChannelID = new ObservableCollection<long>();
            this.MultipleRuleID = new ObservableCollection<long>();
            this.MultipleSelNumber = new ObservableCollection<int>();
            this.MultipleSelPeriod = new ObservableCollection<int>();
            this.MultipleSelTime = new ObservableCollection<int>();
            this.MultipleCombSigns = new ObservableCollection<string>();
            this.MultipleAverage = new ObservableCollection<bool>();
            this.MultipleSelMathNumber = new ObservableCollection<string>();
            this.MultipleSelMathNumberBetween = new ObservableCollection<string>();
            this.MultipleSelMathSign = new ObservableCollection<int>();
            this.MultiplePeriod = new ObservableCollection<int>();

            // The parameter is ignored; each execution runs SaveTemplate.
            this.SaveTemplateCommand =
                new RelayCommand(
                    (object param) =>
                    {
                        this.SaveTemplate();
                    });

            if (this.Channels.Count != 0)
            {
                // This assignment raises OnChannelChanged, which loads the channel's rules and
                // already selects the first one.
                this.SelectedChannel = this.Channels[0];
            }

            // Rules is filled by the channel callback above, so this usually re-assigns the rule
            // that is already selected. With no channels it stays empty.
            if (this.Rules.Count != 0)
            {
                this.SelectedRule = this.Rules[0];
            }
        }

        /// <summary>
        /// Builds the detached copy stored in the chooser lists. The source must have a non-null
        /// SelectedChannel and SelectedRule, because both are dereferenced at the end.
        /// </summary>
        public NewScenarioViewModel(NewScenarioViewModel copy)
        {
            this.InstallationID = copy.InstallationID;
            // Only the reference is copied, so the copy shares the source's recognition agent.
            this.RecAgent = copy.RecAgent;
            this.IsMultipleQueryTemplate = copy.IsMultipleQueryTemplate;
            this.MultipleChannelID = new ObservableCollection<long>(copy.MultipleChannelID);
            this.MultipleRuleID = new ObservableCollection<long>(copy.MultipleRuleID);
            this.MultipleCombSigns = new ObservableCollection<string>(copy.MultipleCombSigns);
            this.MultipleSelNumber = new ObservableCollection<int>(copy.MultipleSelNumber);
            this.MultipleSelPeriod = new ObservableCollection<int>(copy.MultipleSelPeriod);
            this.MultipleSelTime = new ObservableCollection<int>(copy.MultipleSelTime);
            this.MultipleAverage = new ObservableCollection<bool>(copy.MultipleAverage);
            this.MultipleSelMathNumber = new ObservableCollection<string>(copy.MultipleSelMathNumber);
            this.MultipleSelMathNumberBetween = new ObservableCollection<string>(copy.MultipleSelMathNumberBetween);
            this.MultipleSelMathSign = new ObservableCollection<int>(copy.MultipleSelMathSign);
            this.MultiplePeriod = new ObservableCollection<int>(copy.MultiplePeriod);
            // Plain fields are copied before the dependency properties below, whose setters may
            // run callbacks that read other state.
            this.SelectedRuleID = copy.SelectedRuleID;
            this.SelectedChannelID = copy.SelectedChannelID;
            this.AverageIsChecked = copy.AverageIsChecked;
            this.EnableBetween = copy.EnableBetween;
            this.EnableHours = copy.EnableHours;
            this.EnableMathSignCount = copy.EnableMathSignCount;
            this.EnableMinutes = copy.EnableMinutes;
            this.MathNumber = copy.MathNumber;
            this.MathSignCountBetween = copy.MathSignCountBetween;

            // MathSigns and Period are the same collection instances as in the source, while
            // Numbers, Channels, Rules and the Multiple* lists are new collections holding the
            // same items.
            this.MathSigns = copy.MathSigns;

            this.Numbers = new ObservableCollection<int>(copy.Numbers);

            this.Period = copy.Period;

            this.SelectedIntervall = copy.SelectedIntervall;
            // A non-zero sign runs SelectedMathSignChanged. MathNumber was copied first, and it is
            // only cleared for sign 0.
            this.SelectedMathSign = copy.SelectedMathSign;
            // If the source used FIX, the callback runs ValidateStartDate against this instance's
            // StartTime and EndTime, which are not copied and still hold their defaults.
            this.SelectedTimeTemplate = copy.SelectedTimeTemplate;
            // The index is set before SelectedPeriod, so when the period callback rebuilds
            // Numbers, AddNumbers keeps this index as long as it fits the new list.
            this.SelectedNumberIndex = copy.SelectedNumberIndex;
            this.SelectedPeriod = copy.SelectedPeriod;
            this.ScenarioName = copy.ScenarioName;

            this.Channels = new ObservableCollection<LightweightEntity>(copy.Channels);
            this.Rules = new ObservableCollection<VideoAnalysisRule>(copy.Rules);

            // Setting the channel raises OnChannelChanged, which reloads Rules from the entity
            // agent because InstallationID is already set, and then selects the first rule.
            this.SelectedChannel = this.Channels.Find(c => c.ID == copy.SelectedChannel.ID);
            // Runs after the channel callback refilled Rules, so the rule is matched by RuleName
            // in the fresh list and overrides the first-rule default.
            this.SelectedRule = this.Rules.Find(r => r.RuleName == copy.SelectedRule.RuleName);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Display names in the order minutes, hours, days, weeks, months, so each position matches
        /// a PeriodTypes value.
        /// </summary>
        public ObservableCollection<string> Period { get; set; }
        
        /// <summary>
        /// The choices for SelectedNumberIndex. AddNumbers rebuilds them from 1 upward for each
        /// period.
        /// </summary>
        public ObservableCollection<int> Numbers { get; set; }

        public ObservableCollection<string> MathSigns { get; set; }

        public ObservableCollection<LightweightEntity> Channels { get; set; }

        public ObservableCollection<VideoAnalysisRule> Rules { get; set; }

        public ObservableCollection<string> TimeTemplates { get; set; }

        /// <summary>
        /// The Multiple* lists run in parallel: each new save appends exactly one entry to every
        /// one of them, so a given index describes the same saved item in all of them.
        /// </summary>
        public ObservableCollection<long> MultipleChannelID { get; set; }

        public ObservableCollection<long> MultipleRuleID { get; set; }

        /// <summary>
        /// Receives SelectedPeriod, the index into the Period list, on each new save.
        /// </summary>
        public ObservableCollection<int> MultipleSelPeriod { get; set; }

        public ObservableCollection<int> MultipleSelNumber { get; set; }

        public ObservableCollection<int> MultipleSelTime { get; set; }

        public ObservableCollection<string> MultipleCombSigns { get; set; }
        
        public ObservableCollection<int> MultipleSelMathSign { get; set; }

        public ObservableCollection<string> MultipleSelMathNumber { get; set; }

        public ObservableCollection<string> MultipleSelMathNumberBetween { get; set; }

        public ObservableCollection<bool> MultipleAverage { get; set; }

        /// <summary>
        /// Receives SelectedIntervall cast to int, not SelectedPeriod.
        /// </summary>
        public ObservableCollection<int> MultiplePeriod { get; set; }

        public ICommand SaveTemplateCommand { get; protected set; }

        public string Title
        {
            get
            {
                return (string)this.GetValue(TitleProperty);
            }

            set
            {
                this.SetValue(TitleProperty, value);
            }
        }

        /// <summary>
        /// Current selected time period (min,hour,...)
        /// </summary>
        public int SelectedPeriod
        {
            get
            {
                return (int)this.GetValue(SelectedPeriodProperty);
            }

            set
            {
                this.SetValue(SelectedPeriodProperty, value);
            }
        }

        public string ScenarioName
        {
            get
            {
                return (string)this.GetValue(TemplateNameProperty);
            }

            set
            {
                this.SetValue(TemplateNameProperty, value);
            }
        }

        public NewQueryViewModel.Period SelectedIntervall
        {
            get
            {
                return (NewQueryViewModel.Period)this.GetValue(SelectedIntervallProperty);
            }

            set
            {
                this.SetValue(SelectedIntervallProperty, value);
            }
        }

        public bool AverageIsChecked
        {
            get
            {
                return (bool)this.GetValue(AverageIsCheckedProperty);
            }

            set
            {
                this.SetValue(AverageIsCheckedProperty, value);
            }
        }

        public int SelectedMathSign
        {
            get
            {
                return (int)this.GetValue(SelectedMathSignProperty);
            }

            set
            {
                this.SetValue(SelectedMathSignProperty, value);
            }
        }

        public bool EnableMathSignCount
        {
            get
            {
                return (bool)this.GetValue(EnableMathSignCountProperty);
            }

            set
            {
                this.SetValue(EnableMathSignCountProperty, value);
            }
        }

        public string MathNumber
        {
            get
            {
                return (string)this.GetValue(MathNumberProperty);
            }

            set
            {
                this.SetValue(MathNumberProperty, value);
            }
        }

        public bool EnableBetween
        {
            get
            {
                return (bool)this.GetValue(EnableBetweenProperty);
            }

            set
            {
                this.SetValue(EnableBetweenProperty, value);
            }
        }

        public string MathSignCountBetween
        {
            get
            {
                return (string)this.GetValue(MathSignCountBetweenProperty);
            }

            set
            {
                this.SetValue(MathSignCountBetweenProperty, value);
            }
        }

        public bool EnableMinutes
        {
            get
            {
                return (bool)this.GetValue(EnableMinutesProperty);
            }

            set
            {
                this.SetValue(EnableMinutesProperty, value);
            }
        }

        public bool EnableHours
        {
            get
            {
                return (bool)this.GetValue(EnableHoursProperty);
            }

            set
            {
                this.SetValue(EnableHoursProperty, value);
            }
        }

        public LightweightEntity SelectedChannel
        {
            get
            {
                return (LightweightEntity)this.GetValue(SelectedChannelProperty);
            }

            set
            {
                this.SetValue(SelectedChannelProperty, value);
            }
        }

        public VideoAnalysisRule SelectedRule
        {
            get
            {
                return (VideoAnalysisRule)this.GetValue(SelectedRuleProperty);
            }

            set
            {
                this.SetValue(SelectedRuleProperty, value);
            }
        }

        public int SelectedTimeTemplate
        {
            get
            {
                return (int)this.GetValue(SelectedTimeTemplateProperty);
            }

            set
            {
                this.SetValue(SelectedTimeTemplateProperty, value);
            }
        }

        public int SelectedNumberIndex
        {
            get
            {
                return (int)this.GetValue(SelectedNumberIndexProperty);
            }

            set
            {
                this.SetValue(SelectedNumberIndexProperty, value);
            }
        }

        public bool FixIsSelected
        {
            get
            {
                return (bool)this.GetValue(FixIsSelectedProperty);
            }

            set
            {
                this.SetValue(FixIsSelectedProperty, value);
            }
        }

        public DateTime StartTime
        {
            get
            {
                return (DateTime)this.GetValue(StartTimeProperty);
            }

            set
            {
                this.SetValue(StartTimeProperty, value);
            }
        }

        public DateTime EndTime
        {
            get
            {
                return (DateTime)this.GetValue(EndTimeProperty);
            }

            set
            {
                this.SetValue(EndTimeProperty, value);
            }
        }

        public bool ExpertModeModified
        {
            get
            {
                return (bool)this.GetValue(ExpertModeModifiedProperty);
            }

            set
            {
                this.SetValue(ExpertModeModifiedProperty, value);
            }
        }

        public bool SaveIsEnabled
        {
            get
            {
                return (bool)this.GetValue(SaveIsEnabledProperty);
            }

            set
            {
                this.SetValue(SaveIsEnabledProperty, value);
            }
        }

        /// <summary>
        /// Filled from SelectedChannel.ID by SaveTemplate and copied by the copy constructor.
        /// </summary>
        public long SelectedChannelID;

        public long SelectedRuleID;

        public bool IsMultipleQueryTemplate;

        #endregion

        /// <summary>
        /// Looked up from the installation on every read. It returns null while InstallationID is
        /// Guid.Empty, which is the case after the parameterless constructor.
        /// </summary>
        public IEntityAgent EntAgent
        {
            get
            {
                if (this.InstallationID != Guid.Empty)
                {
                    return InstallationManager.GetInstance().GetInstallation(this.InstallationID).EntityAgent;
                }

                return null;
            }
        }

        /// <summary>
        /// Receives all template reads, writes and deletions in SaveTemplate.
        /// </summary>
        public IRecognitionAgent RecAgent;

        /// <summary>
        /// Set to true by SaveTemplate just before a new entry is appended.
        /// </summary>
        public bool IsTemplate;

        public bool IsVaToo;

        public Guid InstallationID;

        #region Methods

        /// <summary>
        /// The static callbacks all follow the same pattern: cast the source to this type and
        /// forward to an instance method, doing nothing for other DependencyObject types.
        /// </summary>
        private static void OnExpertModeChanged(
            DependencyObject source, 
            DependencyPropertyChangedEventArgs e)
        {
            var vm = source as NewScenarioViewModel;
            if (vm != null)
            {
                vm.CheckExpertMode();
            }
        }

        private static void OnStartDateChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var vm = source as NewScenarioViewModel;
            if (vm != null)
            {                
                vm.ValidateStartDate();
            }
        }

        private static void OnPeriodChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var vm = source as NewScenarioViewModel;
            if (vm != null)
            {
                vm.AddNumbers();
                vm.ValidateIntervall();
            }
        }

        private static void OnPropertyChangedSelectedMathSign(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var vm = source as NewScenarioViewModel;
            if (vm != null)
            {
                vm.SelectedMathSignChanged();
            }
        }

        private static void OnNumberChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var vm = source as NewScenarioViewModel;
            if (vm != null)
            {
                vm.ValidateIntervall();
            }
        }

        private static void OnChannelChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var vm = source as NewScenarioViewModel;
            if (vm != null)
            {
                vm.SelectedChannelChanged();
            }
        }

        private static void OnTimeTemplateChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var vm = source as NewScenarioViewModel;
            if (vm != null)
            {                
                vm.SelectedTimeTemplateChanged();
            }
        }
        
        private static void OnEndDateChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var vm = source as NewScenarioViewModel;
            if (vm != null)
            {
                vm.ValidateEndDate();
            }
        }

        /// <summary>
        /// Only ever sets the flag to true. Because it runs as ExpertModeModified's own callback,
        /// an active average or sign keeps the flag from being cleared.
        /// </summary>
        private void CheckExpertMode()
        {
            if (this.AverageIsChecked || this.SelectedMathSign != 0)
            {
                this.ExpertModeModified = true;
            }
        }

        private void ValidateEndDate()
        {
            // If the end lies before the start, the end is reset to the current time, or to one
            // hour after a start in the future, and the change callback checks that value again.
            if (this.StartTime > this.EndTime)
            {
                VmsDialogs.ShowInfo(Resource1.NewQueryViewModel_InvalidEnddate, string.Empty);
                // For example, with the start tomorrow at 10:00, the end becomes tomorrow at
                // 11:00. With the start yesterday, the end becomes the current time.
                this.EndTime = this.StartTime > DateTime.Now ? this.StartTime.AddHours(1) : DateTime.Now;
            }

            this.ValidateStartEndDate();
        }

        /// <summary>
        /// Runs whenever StartTime changes and when the FIX time template is picked. It fixes an
        /// inverted range, rounds both times, and then limits the intervals allowed for old start
        /// dates.
        /// </summary>
        private void ValidateStartDate()
        {
            if (this.StartTime > this.EndTime)
            {               
                VmsDialogs.ShowInfo(Resource1.NewQueryViewModel_InvalidEnddate, string.Empty);
                // Moves the start to one hour before the end. The assignment raises this same
                // callback again, which validates the new value before this call goes on.
                this.StartTime = this.EndTime.AddHours(-1);
            }

            // Rounds both times down to the unit of SelectedIntervall before the age checks below
            // read StartTime.
            this.ValidateStartEndDate();

            // A start in the past but within the last three months re-enables both the minute and
            // hour intervals. A start in the future leaves the flags as they are.
            if (DateTime.Now > this.StartTime)
            {
                if (this.StartTime > DateTime.Now.AddMonths(-3))
                {
                    this.EnableMinutes = true;
                    this.EnableHours = true;
                }
            }

            // The three- and six-month checks run in sequence. For example, a start seven months
            // back with MINUTES first moves to HOURS and then to DAYS, leaving both flags off.
            if (this.StartTime < DateTime.Now.AddMonths(-3))
            {
                this.EnableMinutes = false;
                this.EnableHours = true;

                if (this.SelectedIntervall == NewQueryViewModel.Period.MINUTES)
                {
                    this.SelectedIntervall = NewQueryViewModel.Period.HOURS;
                }
            }

            if (this.StartTime < DateTime.Now.AddMonths(-6))
            {
                this.EnableMinutes = false;
                this.EnableHours = false;

                if (this.SelectedIntervall == NewQueryViewModel.Period.HOURS)
                {
                    this.SelectedIntervall = NewQueryViewModel.Period.DAYS;
                }
            }
        }

        /// <summary>
        /// Rounds StartTime and EndTime down by stepping backwards one unit at a time. Seconds are
        /// always cleared, minutes too for HOURS, and hours too for DAYS, so 14:37:25 becomes
        /// 00:00:00 of the same day.
        /// </summary>
        private void ValidateStartEndDate()
        {
            // Each assignment raises the StartTime callback, so ValidateStartDate runs again
            // inside this loop before the next step. The same holds for EndTime and
            // ValidateEndDate. Only whole seconds are removed; AddSeconds keeps any fraction.
            while (this.StartTime.Second != 0)
            {
                this.StartTime = this.StartTime.AddSeconds(-1);
            }

            while (this.EndTime.Second != 0)
            {
                this.EndTime = this.EndTime.AddSeconds(-1);
            }

            // With hourly counting both times land on the full hour, for example 09:45 becomes
            // 09:00.
            if (this.SelectedIntervall == NewQueryViewModel.Period.HOURS)
            {
                while (this.StartTime.Minute != 0)
                {
                    this.StartTime = this.StartTime.AddMinutes(-1);
                }

                while (this.EndTime.Minute != 0)
                {
                    this.EndTime = this.EndTime.AddMinutes(-1);
                }
            }

            // With daily counting both times are taken back to midnight. Stepping back from the
            // current hour to 0 never crosses into the previous day.
            if (this.SelectedIntervall == NewQueryViewModel.Period.DAYS)
            {
                while (this.StartTime.Minute != 0)
                {
                    this.StartTime = this.StartTime.AddMinutes(-1);
                }

                while (this.EndTime.Minute != 0)
                {
                    this.EndTime = this.EndTime.AddMinutes(-1);
                }

                while (this.StartTime.Hour != 0)
                {
                    this.StartTime = this.StartTime.AddHours(-1);
                }

                while (this.EndTime.Hour != 0)
                {
                    this.EndTime = this.EndTime.AddHours(-1);
                }
            }
        }

        /// <summary>
        /// These two fields are set only through the setters below. Whichever is non-null decides
        /// the messages, the list that is edited, and whether channel and rule IDs are saved as -1.
        /// If both are set, both branches run.
        /// </summary>
        private ChooseScenarioViewModel _chooseScenarioViewModel;

        private ChooseTemplateViewModel _chooseTemplateViewModel;

        /// <summary>
        /// Registers the scenario chooser whose Scenarios list SaveTemplate edits and whose
        /// Scenario it closes.
        /// </summary>
        public void SetChooseScenarioViewModel(ChooseScenarioViewModel vm)
        {
            this._chooseScenarioViewModel = vm;
        }

        public void SetChooseTemplateViewModel(ChooseTemplateViewModel vm)
        {
            this._chooseTemplateViewModel = vm;
        }

        /// <summary>
        /// Saves the current selection. In edit mode it deletes the stored record for the entry's
        /// name, replaces the entry and writes a new record; otherwise it checks the name, appends
        /// to the Multiple* lists and the chooser list, and writes a record. Both modes end by
        /// announcing the change.
        /// </summary>
        private void SaveTemplate()
        {
            // Without a channel and a rule nothing is saved and no message is shown. This guard
            // also covers the copy constructor, which dereferences both.
            if (this.SelectedChannel != null && this.SelectedRule != null)
            {
                this.SelectedChannelID = this.SelectedChannel.ID;
                this.SelectedRuleID = this.SelectedRule.UniqueID;
                // The edit path does not compare the name with stored templates, so the new name
                // may equal another existing one.
                if (this.EditTemplate)
                {
                    if (this._chooseScenarioViewModel != null)
                    {
                        // Uses the name held by the entry at EditIndex. The delete runs before
                        // that entry is replaced, because afterwards the entry carries the edited
                        // name.
                        this.RecAgent.DeleteCountingTemplates(
                            CountingSqlParser.DeleteTemplate(
                                this._chooseScenarioViewModel.Scenarios[this.EditIndex].Value.ScenarioName));
                        // The list receives a separate copy, so later edits on this instance do
                        // not change the stored entry.
                        this._chooseScenarioViewModel.Scenarios[this.EditIndex] =
                            new CheckableViewModel<NewScenarioViewModel>(new NewScenarioViewModel(this));
                        var template = new CountingTemplates();
                        template.Average =
                            this.AverageIsChecked;

                        template.ChannelID = this.SelectedChannelID;
                        template.Intervall = (int)this.SelectedIntervall;
                        template.RestrictionNumber = this.MathNumber;
                        template.RestrictionNumberBetween = this.MathSignCountBetween;
                        // The sign is stored as its numeric index, for example "5" for between,
                        // not as the displayed symbol.
                        template.RestrictionSign = this.SelectedMathSign.ToString();
                        template.Name = this.ScenarioName;
                        // Stores the index into Numbers; for example, index 2 in the hours list,
                        // which shows 3, is saved as 2.
                        template.Number = this.SelectedNumberIndex;
                        // Without FIX, Period holds the Period list index as text, such as "1" for
                        // hours. With FIX it holds two converted times joined by "/".
                        if (this.FixIsSelected == false)
                        {
                            template.Period = this.SelectedPeriod.ToString();
                        }
                        else
                        {
                            template.Period = TimeConversion.DateTimeToLong(this.StartTime) + "/"
                                              + TimeConversion.DateTimeToLong(this.EndTime);
                        }

                        template.RuleID = this.SelectedRuleID;
                        template.TimeIntervall = this.SelectedTimeTemplate.ToString();
                        template.CombSign = string.Empty;
                        this.RecAgent.AddTemplateData(template);
                    }

                    // The template record mirrors the scenario record except that channel and rule
                    // are stored as -1, so the template is not bound to a channel or rule.
                    if (this._chooseTemplateViewModel != null)
                    {
                        this.RecAgent.DeleteCountingTemplates(
                            CountingSqlParser.DeleteTemplate(
                                this._chooseTemplateViewModel.Templates[this.EditIndex].Value.ScenarioName));
                        this._chooseTemplateViewModel.Templates[this.EditIndex] =
                            new CheckableViewModel<NewScenarioViewModel>(new NewScenarioViewModel(this));
                        var template = new CountingTemplates();
                        template.Average =
                            this.AverageIsChecked;

                        template.ChannelID = -1;
                        template.Intervall = (int)this.SelectedIntervall;
                        template.RestrictionNumber = this.MathNumber;
                        template.RestrictionNumberBetween = this.MathSignCountBetween;
                        template.RestrictionSign = this.SelectedMathSign.ToString();
                        template.Name = this.ScenarioName;
                        template.Number = this.SelectedNumberIndex;
                        if (this.FixIsSelected == false)
                        {
                            template.Period = this.SelectedPeriod.ToString();
                        }
                        else
                        {
                            template.Period = TimeConversion.DateTimeToLong(this.StartTime) + "/"
                                              + TimeConversion.DateTimeToLong(this.EndTime);
                        }

                        template.RuleID = -1;
                        template.TimeIntervall = this.SelectedTimeTemplate.ToString();
                        template.CombSign = string.Empty;
                        this.RecAgent.AddTemplateData(template);
                    }
                }
                else
                {
                    // Each stored template is read through the recognition agent. Names are
                    // compared with ==, which is ordinal and case-sensitive.
                    foreach (CountingTemplates dbData in this.RecAgent.GetAllTemplateData())
                    {
                        // On a duplicate name the matching message is shown and nothing is saved
                        // or changed. If neither chooser is registered, the loop goes on.
                        if (this.ScenarioName == dbData.Name)
                        {
                            if (this._chooseScenarioViewModel != null)
                            {
                                VmsDialogs.ShowInfo(Resource1.CountingNewScenario_ScenarioNameExists, string.Empty);
                                return;
                            }

                            if (this._chooseTemplateViewModel != null)
                            {
                                VmsDialogs.ShowInfo(Resource1.CountingNewTemplate_TemplateNameExists, string.Empty);
                                return;
                            }
                        }

                        if (this.ScenarioName == string.Empty)
                        {
                            if (this._chooseScenarioViewModel != null)
                            {
                                VmsDialogs.ShowInfo(Resource1.CountingNewScenario_NoScenarioName, string.Empty);
                                return;
                            }

                            if (this._chooseTemplateViewModel != null)
                            {
                                VmsDialogs.ShowInfo(Resource1.CountingNewTemplate_NoTemplateName, string.Empty);
                                return;
                            }
                        }
                    }

                    // Validation has passed, so from here the selection is committed.
                    this.IsTemplate = true;
                    // One value is appended to every Multiple* list, which keeps them aligned by
                    // index.
                    this.MultipleAverage.Add(this.AverageIsChecked);
                    this.MultipleChannelID.Add(this.SelectedChannel.ID);
                    this.MultipleCombSigns.Add(string.Empty);
                    // MultiplePeriod receives the counting interval, while MultipleSelPeriod below
                    // receives the period index.
                    this.MultiplePeriod.Add((int)this.SelectedIntervall);
                    this.MultipleRuleID.Add(this.SelectedRule.UniqueID);
                    this.MultipleSelMathNumber.Add(this.MathNumber);
                    this.MultipleSelMathNumberBetween.Add(this.MathSignCountBetween);
                    this.MultipleSelMathSign.Add(this.SelectedMathSign);
                    this.MultipleSelNumber.Add(this.SelectedNumberIndex);
                    this.MultipleSelPeriod.Add(this.SelectedPeriod);
                    this.MultipleSelTime.Add(this.SelectedTimeTemplate);
                    // The copy is made after the appends above, so it carries the newly extended
                    // Multiple* lists.
                    if (this._chooseScenarioViewModel != null)
                    {
                        this._chooseScenarioViewModel.Scenarios.Add(
                            new CheckableViewModel<NewScenarioViewModel>(new NewScenarioViewModel(this)));
                    }

                    if (this._chooseTemplateViewModel != null)
                    {
                        this._chooseTemplateViewModel.Templates.Add(
                            new CheckableViewModel<NewScenarioViewModel>(new NewScenarioViewModel(this)));
                    }

                    // The task runs synchronously, and its Dispatcher.Invoke runs on this (the UI)
                    // thread, so the record below is written before the announcement and close
                    // calls below.
                    var task = new Task(
                        () =>
                        {
                            this.Dispatcher.Invoke(
                                new Action(
                                    () =>
                                    {
                                        var last = new CountingTemplates();
                                        if (this._chooseScenarioViewModel != null)
                                        {
                                            last.Name = this.ScenarioName;
                                            // Last() is the copy appended just above, so Average
                                            // and ChannelID equal this instance's own values.
                                            last.Average = this._chooseScenarioViewModel.Scenarios.Last()
                                                .Value.AverageIsChecked;

                                            last.ChannelID = this._chooseScenarioViewModel.Scenarios.Last()
                                                .Value.SelectedChannel.ID;
                                            last.Intervall = (int)this.SelectedIntervall;
                                            last.RestrictionNumber = this.MathNumber;
                                            last.RestrictionNumberBetween = this.MathSignCountBetween;
                                            last.RestrictionSign = this.SelectedMathSign.ToString();
                                            last.Name = this.ScenarioName;
                                            last.Number = this.SelectedNumberIndex;
                                            if (this.FixIsSelected == false)
                                            {
                                                last.Period = this.SelectedPeriod.ToString();
                                            }
                                            else
                                            {
                                                last.Period = TimeConversion.DateTimeToLong(this.StartTime) + "/"
                                                              + TimeConversion.DateTimeToLong(this.EndTime);
                                            }

                                            last.RuleID = this.SelectedRule.UniqueID;
                                            last.TimeIntervall = this.SelectedTimeTemplate.ToString();
                                            last.CombSign = string.Empty;
                                        }

                                        if (this._chooseTemplateViewModel != null)
                                        {
                                            last.Name = this.ScenarioName;
                                            last.Average = this._chooseTemplateViewModel.Templates.Last()
                                                .Value.AverageIsChecked;

                                            // Templates store -1 for channel and rule, as in the
                                            // edit branch.
                                            last.ChannelID = -1;
                                            last.Intervall = (int)this.SelectedIntervall;
                                            last.RestrictionNumber = this.MathNumber;
                                            last.RestrictionNumberBetween = this.MathSignCountBetween;
                                            last.RestrictionSign = this.SelectedMathSign.ToString();
                                            last.Name = this.ScenarioName;
                                            last.Number = this.SelectedNumberIndex;
                                            if (this.FixIsSelected == false)
                                            {
                                                last.Period = this.SelectedPeriod.ToString();
                                            }
                                            else
                                            {
                                                last.Period = TimeConversion.DateTimeToLong(this.StartTime) + "/"
                                                              + TimeConversion.DateTimeToLong(this.EndTime);
                                            }

                                            last.RuleID = -1;
                                            last.TimeIntervall = this.SelectedTimeTemplate.ToString();
                                            last.CombSign = string.Empty;
                                        }

                                        // If neither chooser is registered, a record with only
                                        // default values is written.
                                        this.RecAgent.AddTemplateData(last);
                                    }));
                        });

                    task.RunSynchronously();
                }
                
                // Runs after both the edit and the new path, so listeners hear about the change
                // once per save. The event is built with the entity agent's NextId.
                InstallationManager.GetInstance().GetInstallation(this.InstallationID).Announce(
                    new TemplateDataChanged(this.EntAgent.NextId));
                // Close is called on the registered chooser's Scenario or Template once the data
                // has been written.
                if (this._chooseScenarioViewModel != null)
                {
                    this._chooseScenarioViewModel.Scenario.Close();
                }

                if (this._chooseTemplateViewModel != null)
                {
                    this._chooseTemplateViewModel.Template.Close();
                }
            }
        }

        /// <summary>
        /// Adds the period.
        /// </summary>
        private void AddPeriod()
        {
            // The order fixes the index meanings used by SelectedPeriod, AddNumbers and
            // ValidateIntervall, where 4 means months.
            this.Period.Add(Resource1.CountingNewScenario_Minutes);
            this.Period.Add(Resource1.CountingNewScenario_Hours);
            this.Period.Add(Resource1.CountingNewScenario_Days);
            this.Period.Add(Resource1.CountingNewScenario_Weeks);
            this.Period.Add(Resource1.CountingNewScenario_Months);
        }

        /// <summary>
        /// Rebuilds Numbers for the current SelectedPeriod: 0 gives 1–59, 1 gives 1–24, 2 gives
        /// 1–31, 3 gives 1–4 and 4 gives 1–12. It keeps the old index when it still fits.
        /// </summary>
        private void AddNumbers()
        {
            // The index is read before Clear, because it refers to the list that is about to be
            // replaced.
            var pos = this.SelectedNumberIndex;

            // For any SelectedPeriod outside 0 to 4 the list stays empty after this and the index
            // is reset to 0.
            this.Numbers.Clear();
            if (this.SelectedPeriod == (int)Intervall.MINUTES)
            {
                for (int i = 1; i < 60; i++)
                {
                    this.Numbers.Add(i);
                }
            }
            else if (this.SelectedPeriod == (int)Intervall.HOURS)
            {
                for (int i = 1; i < 25; i++)
                {
                    this.Numbers.Add(i);
                }
            }
            else if (this.SelectedPeriod == (int)Intervall.DAYS)
            {
                for (int i = 1; i < 32; i++)
                {
                    this.Numbers.Add(i);
                }
            }
            else if (this.SelectedPeriod == (int)Intervall.WHOLEPERIOD)
            {
                // The value 3 is the weeks entry in Period, so weeks offer 1 to 4.
                for (int i = 1; i < 5; i++)
                {
                    this.Numbers.Add(i);
                }
            }
            else if (this.SelectedPeriod == (int)PeriodTypes.MONTHS)
            {
                for (int i = 1; i < 13; i++)
                {
                    this.Numbers.Add(i);
                }
            }

            // For example, index 40 (41 minutes) cannot exist in the 24-entry hours list and
            // becomes 0; index 10 stays 10. Setting the index raises OnNumberChanged only when the
            // value changes.
            if (pos >= this.Numbers.Count)
            {
                this.SelectedNumberIndex = 0;
            }
            else
            {
                this.SelectedNumberIndex = pos;
            }
        }

        /// <summary>
        /// The order must match MathSignTypes, because SelectedMathSign is used as a number against
        /// it (0 none, 5 between).
        /// </summary>
        private void AddMathSigns()
        {
            this.MathSigns.Add(string.Empty);
            this.MathSigns.Add(Resource1.NewQueryViewModel_MathLess);
            this.MathSigns.Add(Resource1.NewQueryViewModel_MathLessEqual);
            this.MathSigns.Add(Resource1.NewQueryViewModel_MathGreater);
            this.MathSigns.Add(Resource1.NewQueryViewModel_MathGreatherEqual);
            this.MathSigns.Add(Resource1.NewQueryViewModel_Between);
        }

        /// <summary>
        /// Sets which restriction inputs are enabled for the chosen sign.
        /// </summary>
        private void SelectedMathSignChanged()
        {
            // Index 5 is BETWEEN, the only sign that needs the second bound.
            if (this.SelectedMathSign == 5)
            {
                this.EnableBetween = true;
            }
            else
            {
                this.EnableBetween = false;
            }

            // With no sign chosen the restriction value is cleared and its input disabled; every
            // other sign enables it.
            if (this.SelectedMathSign == 0)
            {
                this.MathNumber = string.Empty;
                this.EnableMathSignCount = false;
                return;
            }

            this.EnableMathSignCount = true;
        }

        /// <summary>
        /// Re-enables both intervals and then limits them for long periods. Only months
        /// (SelectedPeriod 4) is restricted, matching the three- and six-month limits in
        /// ValidateStartDate.
        /// </summary>
        private void ValidateIntervall()
        {
            this.EnableHours = true;
            this.EnableMinutes = true;
            if (this.SelectedPeriod == 4)
            {
                // Index 3 or more means 4 months or more, so minutes are disabled and HOURS is
                // set. Index 6 or more (7 months or more) then moves on to DAYS.
                if (this.SelectedNumberIndex > 2)
                {
                    this.EnableMinutes = false;
                    this.SelectedIntervall = NewQueryViewModel.Period.HOURS;
                }

                if (this.SelectedNumberIndex > 5)
                {
                    this.EnableHours = false;
                    this.SelectedIntervall = NewQueryViewModel.Period.DAYS;
                }
            }
        }

        /// <summary>
        /// Loads the installation's VcaApiChannel entities into Channels. It needs InstallationID
        /// to be set, because EntAgent returns null otherwise.
        /// </summary>
        private void GetChannel()
        {
            IEnumerable<LightweightEntity> channelList =
                this.EntAgent.GetLightweightEntitiesByType(EntityType.VcaApiChannel);

            foreach (LightweightEntity item in channelList)
            {
                this.Channels.Add(item);
            }

            if (this.Channels.Count != 0)
            {
                this.SaveIsEnabled = true;
            }
        }

        /// <summary>
        /// The order matches TimeTemplateTypes, so index 2 is FIX.
        /// </summary>
        private void AddTimeTemplates()
        {
            this.TimeTemplates.Add(Resource1.CountingNewScenario_TimeLast);
            this.TimeTemplates.Add(Resource1.CountingNewScenario_FromNow);
            this.TimeTemplates.Add(Resource1.CountingNewTemplateScenario_FixIntervall);
        }

        /// <summary>
        /// Reloads Rules for the newly chosen channel. It is skipped when the channel is null or no
        /// installation is set, for example in the parameterless constructor.
        /// </summary>
        private void SelectedChannelChanged()
        {
            if (this.SelectedChannel != null && this.InstallationID != Guid.Empty)
            {
                MethodResult<VcaApiChannelEntity> result =
                                this.EntAgent.GetHeavyweightEntityByID<VcaApiChannelEntity>(this.SelectedChannel.ID);

                // Rules is cleared before the result is checked, so a failed lookup leaves the
                // list empty.
                this.Rules.Clear();
                if (result.Result == Error.OK)
                {
                    foreach (VideoAnalysisRule rule in result.ReturnValue.Rules)
                    {
                        this.Rules.Add(rule);
                    }
                }
                // Assigning the first rule replaces any earlier choice. The copy constructor
                // overrides this afterwards by matching the rule's name.
                if (this.Rules.Count != 0)
                {
                    this.SelectedRule = this.Rules[0];
                }
            }

            // Only enables saving; an empty rule list leaves SaveIsEnabled as it was.
            if (this.Rules.Count != 0)
            {
                this.SaveIsEnabled = true;
            }
        }

        /// <summary>
        /// FIX switches to explicit start and end times and validates them. The other templates
        /// fall back to period-based checks.
        /// </summary>
        private void SelectedTimeTemplateChanged()
        {
            if (this.SelectedTimeTemplate == (int)TimeTemplateTypes.FIX)
            {
                this.FixIsSelected = true;
                // Validates the dates that are already set, so they are rounded to the current
                // interval and the interval is narrowed for old start dates.
                this.ValidateStartDate();
            }
            else
            {
                this.FixIsSelected = false;
                this.ValidateIntervall();
            }
        }

        #endregion
    }
}
