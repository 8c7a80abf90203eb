using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;

using Resources = SolneDor.TextResources.Resource1;
using SolneDorEntityType = SolneDor.Base.EntityType;
using SolneDor.BusinessLogic.LightweightEntities;

namespace SolneDor.Controls.ViewModels.Counting
{
    /// <summary>
    /// Viewmodel for SettingsExtendedAlarmManager.xaml
    /// </summary>
    public class SettingsExtendedAlarmManagerViewModel : DependencyObject
    {

        #region Declarations

        /// <summary>
        /// Used for every EntAgent lookup and never changed after construction.
        /// </summary>
        private System.Guid _installationID;

        #endregion

        #region Dependency Properties
        // DP to change Image in Operationscombobox
        public static readonly DependencyProperty ValueProperty =
           DependencyProperty.Register("Value", typeof(string), typeof(SettingsExtendedAlarmManagerViewModel), new UIPropertyMetadata(string.Empty));

        // DP for SelectedIndex for Operations
        public static readonly DependencyProperty SelectedOperationProperty =
           DependencyProperty.Register("SelectedOperation", typeof(int), typeof(SettingsExtendedAlarmManagerViewModel), new UIPropertyMetadata(0));

        // DP for SelectedIndex for Timevalues
        public static readonly DependencyProperty SelectedTimeValueProperty =
          DependencyProperty.Register("SelectedTimeValue", typeof(int), typeof(SettingsExtendedAlarmManagerViewModel), new UIPropertyMetadata(0));

        // DP for SelectedIndex for Intervalls
        public static readonly DependencyProperty SelectedIntervallProperty =
           DependencyProperty.Register("SelectedIntervall", typeof(int), typeof(SettingsExtendedAlarmManagerViewModel), new UIPropertyMetadata(0, new PropertyChangedCallback(OnIndexChanged)));

        // DP for Label Visibility 
        public static readonly DependencyProperty LabelVisibilityProperty =
           DependencyProperty.Register("LabelVisibility", typeof(Visibility), typeof(SettingsExtendedAlarmManagerViewModel), new UIPropertyMetadata(Visibility.Hidden));

        // DP for Combobox Visibility
        public static readonly DependencyProperty ComboVisibilityProperty =
            DependencyProperty.Register("ComboVisibility", typeof(Visibility), typeof(SettingsExtendedAlarmManagerViewModel), new UIPropertyMetadata(Visibility.Hidden));

        // DP for string with individual text value
        public static readonly DependencyProperty TimeValueProperty =
           DependencyProperty.Register("TimeValue", typeof(ObservableCollection<int>), typeof(SettingsExtendedAlarmManagerViewModel), new UIPropertyMetadata(null));

        // DP for border visibility
        public static readonly DependencyProperty BorderVisibilityProperty =
           DependencyProperty.Register("BorderVisibility", typeof(Visibility), typeof(SettingsExtendedAlarmManagerViewModel), new UIPropertyMetadata(Visibility.Hidden));

        // DP for RuleName
        public static readonly DependencyProperty RuleNameProperty =
           DependencyProperty.Register("RuleName", typeof(string), typeof(SettingsExtendedAlarmManagerViewModel), new UIPropertyMetadata(string.Empty, new PropertyChangedCallback(OnRuleNameChanged)));

        // DP for selected rule
        public static readonly DependencyProperty SelectedRuleProperty =
           DependencyProperty.Register("SelectedRule", typeof(VideoAnalysisRuleOV6), typeof(SettingsExtendedAlarmManagerViewModel), new UIPropertyMetadata(null, new PropertyChangedCallback(OnSelectedRuleChanged)));

        #endregion

        #region Dependency Property Wrappers

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets the selected operation index.
        /// </summary>
        public int SelectedOperation
        {
            get { return (int)GetValue(SelectedOperationProperty); }
            set { SetValue(SelectedOperationProperty, value); }
        }

        /// <summary>
        /// Gets or sets the selected time value index.
        /// </summary>
        public int SelectedTimeValue
        {
            get { return (int)GetValue(SelectedTimeValueProperty); }
            set { SetValue(SelectedTimeValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets the selected intervall index.
        /// </summary>
        public int SelectedIntervall
        {
            get { return (int)GetValue(SelectedIntervallProperty); }
            set { SetValue(SelectedIntervallProperty, value); }
        }

        /// <summary>
        /// Gets or sets the label visibility.
        /// </summary>
        public Visibility LabelVisibility
        {
            get { return (Visibility)GetValue(LabelVisibilityProperty); }
            set { SetValue(LabelVisibilityProperty, value); }
        }

        /// <summary>
        /// Gets or sets the combobox visibility.
        /// </summary>
        public Visibility ComboVisibility
        {
            get { return (Visibility)GetValue(ComboVisibilityProperty); }
            set { SetValue(ComboVisibilityProperty, value); }
        }

        /// <summary>
        /// Gets or sets the time values.
        /// </summary>
        public ObservableCollection<int> TimeValue
        {
            get { return (ObservableCollection<int>)GetValue(TimeValueProperty); }
            set { SetValue(TimeValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets the border visibility.
        /// </summary>
        public Visibility BorderVisibility
        {
            get { return (Visibility)GetValue(BorderVisibilityProperty); }
            set { SetValue(BorderVisibilityProperty, value); }
        }

        /// <summary>
        /// Gets or sets the rule name.
        /// </summary>
        public string RuleName
        {
            get { return (string)GetValue(RuleNameProperty); }
            set { SetValue(RuleNameProperty, value); }
        }

        /// <summary>
        /// Gets or sets the selected rule.
        /// </summary>
        public VideoAnalysisRuleOV6 SelectedRule
        {
            get { return (VideoAnalysisRuleOV6)GetValue(SelectedRuleProperty); }
            set { SetValue(SelectedRuleProperty, value); }
        }

        #endregion

        #region Dependency Property Changed Events

        /// <summary>
        /// Called when the selected rule changed.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnSelectedRuleChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var diagram = source as SettingsExtendedAlarmManagerViewModel;
            if (diagram != null)
            {
                diagram.SelectedRuleChanged();
            }
        }

        /// <summary>
        /// Call when Rulename changed
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private static void OnRuleNameChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var diagram = source as SettingsExtendedAlarmManagerViewModel;
            if (diagram != null)
            {
                diagram.CheckVisibility();
            }
        }

        /// <summary>
        /// Call when Intervall index changed
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private static void OnIndexChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var diagram = source as SettingsExtendedAlarmManagerViewModel;
            if (diagram != null)
            {
                diagram.IntervallIndexChanged();
            }
        }

        #endregion

        #region Event handling Method

        /// <summary>
        /// Method called when the selected rule changed
        /// </summary>
        private void SelectedRuleChanged()
        {
            // A null SelectedRule clears RuleName to the empty string; the assignment to RuleName
            // then triggers OnRuleNameChanged, so the border
            // visibility follows the rule selection.
            RuleName = SelectedRule != null ? SelectedRule.RuleName : string.Empty;
        }

        /// <summary>
        /// Method controls visiblity of value combobox and signs combobox
        /// </summary>
        private void IntervallIndexChanged()
        {
            // Index 0 is the first entry of TimeIntervall (hours); any other index shows the label
            // and the value combobox and loads a matching value range.
            if (SelectedIntervall != 0)
            {
                LabelVisibility = Visibility.Visible;
                ComboVisibility = Visibility.Visible;
                // Clearing the old collection before replacing it also empties any view still
                // bound to the old instance, so no stale values stay visible before the binding
                // picks up the new one.
                TimeValue.Clear();
                // The indices follow the order built in AddTimeIntervalls: 1 = days, 2 = weeks, 3
                // = months. Reordering that list changes which range each entry loads, and an
                // index above 3 leaves the new list empty because TimeValue was just cleared.
                if (SelectedIntervall == 1)
                {
                    TimeValue = new ObservableCollection<int>(AddTimeValuesDay());
                }
                else if (SelectedIntervall == 2)
                {
                    TimeValue = new ObservableCollection<int>(AddTimeValuesWeek());
                }
                else if (SelectedIntervall == 3)
                {
                    TimeValue = new ObservableCollection<int>(AddTimeValuesMonth());
                }
            }
            else
            {
                TimeValue.Clear();
                // With hours selected the hour range is still loaded, but the label and combobox
                // are hidden.
                TimeValue = new ObservableCollection<int>(AddTimeValuesDay());
                LabelVisibility = Visibility.Hidden;
                ComboVisibility = Visibility.Hidden;
            }
            // The reset runs after TimeValue has been replaced, so index 0 always refers to the
            // first entry of the new list: hour 0 for index 0 or 1, day 1 for week or month.
            SelectedTimeValue = 0; //Might be set back to 0 with every Intervall change
        }

        /// <summary>
        /// Checks the visibility.
        /// </summary>
        private void CheckVisibility()
        {
            // Only the exact empty string hides the border; a null RuleName leads to Visible.
            if (RuleName == string.Empty)
            {
                BorderVisibility = Visibility.Hidden;
            }
            else
            {
                BorderVisibility = Visibility.Visible;
            }
        }

        #endregion Dependency Property changed Events

        #region Methods

        /// <summary>
        /// Method for adding Time values for days of a month to itemssource
        /// </summary>
        /// <returns>list of int for Timevalues combobox</returns>
        private List<int> AddTimeValuesMonth()
        {
            List<int> result = new List<int>();
            // Yields the days 1..31 for every month regardless of its length.
            for (int i = 1; i < 32; i++)
            {
                result.Add(i);
            }
            return result;
        }

        /// <summary>
        /// Method for adding Time values for days of a week to itemssource
        /// </summary>
        /// <returns>list of int for Timevalues combobox</returns>
        private List<int> AddTimeValuesWeek()
        {
            List<int> result = new List<int>();
            // Yields the weekdays 1..7.
            for (int i = 1; i < 8; i++)
            {
                result.Add(i);
            }
            return result;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the operations.
        /// </summary>
        public ObservableCollection<string> Operations { get; protected set; }

        /// <summary>
        /// Gets the time intervall.
        /// </summary>
        public ObservableCollection<string> TimeIntervall { get; protected set; }

        /// <summary>
        /// Gets the Video Analyirs Rules
        /// </summary>
        public ObservableCollection<VideoAnalysisRuleOV6> Rules { get; protected set; }

        #endregion

        #region IEntityRepository

        /// <summary>
        /// IEntityAgent of current Installation
        /// </summary>
        public IEntityAgent EntAgent
        {
            // Resolved again on every access rather than cached, so it always reflects the
            // installation currently registered for this ID.
            get { return InstallationManager.GetInstance().GetInstallation(_installationID).EntityAgent; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Class Contructor
        /// </summary>
        /// <param name="installationID">The installation id.</param>
        public SettingsExtendedAlarmManagerViewModel(System.Guid installationID)
        {
            _installationID = installationID;

            // TimeValue must exist before any SelectedIntervall change, because
            // IntervallIndexChanged calls Clear on it without a null check; the hour range matches
            // the default interval index 0.
            TimeValue = new ObservableCollection<int>(AddTimeValuesDay());
            TimeIntervall = new ObservableCollection<string>(AddTimeIntervalls());
            Operations = new ObservableCollection<string>(AddOperations());
            Rules = new ObservableCollection<VideoAnalysisRuleOV6>();
            // GetRules reads EntAgent, so the installation ID has to be set first; every access to
            // EntAgent looks the installation up again through InstallationManager.
            GetRules();
        }

        /// <summary>
        /// Method to get all rules from channels and webservice channels
        /// </summary>
        private void GetRules()
        {      
            var solnedorChannels = EntAgent.GetLightweightEntitiesByType(SolneDorEntityType.SolneDorVideoAnalysisChannelType);
            var wsChannels = EntAgent.GetLightweightEntitiesByType(SolneDorEntityType.WSVideoAnalysisChannelType);
            Collection<LightweightEntity> channels = new Collection<LightweightEntity>();
            // Rules collect in the order of the regular channels followed by the webservice
            // channels, and the rules of each channel keep their own order.
            foreach (var chan in solnedorChannels)
            {
                channels.Add(chan);
            }
            foreach (var chan in wsChannels)
            {
                channels.Add(chan);
            }
            
            foreach (var ch in channels)
            {
                // Null entries in the entity lists are ignored.
                if (ch != null)
                {
                    var methodResultVA = EntAgent.GetHeavyweightEntityByID<VideoAnalysis>(ch.ID);
                    // Channels whose VideoAnalysis entity cannot be loaded are skipped silently,
                    // so Rules may be incomplete without any error being shown.
                    if (methodResultVA.Result == Error.OK)
                    {
                        foreach (var rule in methodResultVA.ReturnValue.Rules)
                        {
                            Rules.Add(rule);
                        }
                    }
                }
            }
        }

        #endregion

        #region Setting Items of Comboboxes
        /// <summary>
        /// Method for adding filter operations to itemssource
        /// </summary>
        /// /// <returns>list of string for Operation Combobox</returns>
        private List<string> AddOperations()
        {
            // The position is the index stored in SelectedOperation: 0 = less, 1 = greater.
            List<string> list = new List<string>() { Resources.NewQueryViewModel_MathLess, Resources.NewQueryViewModel_MathGreater };
            return list;
        }

        /// <summary>
        /// Method for adding Time intervalls to itemssource
        /// </summary>
        /// <returns>list of string for Time intervalls combobox</returns>
        private List<string> AddTimeIntervalls()
        {
            // This order defines the index meaning that IntervallIndexChanged relies on.
            List<string> list = new List<string>()
            {Resources.CountingNewScenario_Hours,Resources.CountingNewScenario_Days,Resources.CountingNewScenario_Weeks,
             Resources.CountingNewScenario_Months};
            return list;
        }
        #endregion

        #region Adding Items for Comboboxes
        /// <summary>
        /// Method for adding Time values for hours to itemssource
        /// </summary>
        /// <returns>list of int for Timevalues combobox</returns>
        private List<int> AddTimeValuesDay()
        {
            List<int> result = new List<int>();
            // Yields the hours 0..23, so hours start at zero while days start at one.
            for (int i = 0; i < 24; i++)
            {
                result.Add(i);
            }
            return result;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Method to get channel for rule
        /// </summary>
        /// <param name="rule">The rule.</param>
        public LightweightEntity GetChannelForRule(VideoAnalysisRuleOV6 rule)
        {
            LightweightEntity resultEntity = null;
            Collection<LightweightEntity> channels = new Collection<LightweightEntity>();
            
            // Unlike GetRules, this also includes VcaApi channels, so a rule can be resolved to
            // its channel even though it never appears in Rules.
            foreach (var chan in EntAgent.GetLightweightEntitiesByType(SolneDorEntityType.SolneDorVideoAnalysisChannelType))
            {
                channels.Add(chan);
            }
            foreach (var chan in EntAgent.GetLightweightEntitiesByType(SolneDorEntityType.WSVideoAnalysisChannelType))
            {
                channels.Add(chan);
            }
            foreach (var chan in EntAgent.GetLightweightEntitiesByType(SolneDorEntityType.VcaApiChannel))
            {
                channels.Add(chan);
            }

            foreach (var ch in channels)
            {
                if (ch != null)
                {
                    // Each channel type is loaded as its own heavyweight entity type; a channel of
                    // any other type is skipped.
                    if (ch.Type == SolneDorEntityType.SolneDorVideoAnalysisChannelType || ch.Type == SolneDorEntityType.WSVideoAnalysisChannelType)
                    {
                        var methodResultVA = EntAgent.GetHeavyweightEntityByID<VideoAnalysis>(ch.ID);
                        if (methodResultVA.Result == Error.OK)
                        {
                            foreach (var aRule in methodResultVA.ReturnValue.Rules)
                            {
                                // The loop does not stop at the first match; if several channels
                                // hold a rule with the same UniqueID, the last channel in the
                                // collection order wins.
                                if (rule.UniqueID == aRule.UniqueID)
                                {
                                    resultEntity = ch;
                                }
                            }
                        }
                    }
                    else if (ch.Type == SolneDorEntityType.VcaApiChannel)
                    {
                        var methodResultVA = EntAgent.GetHeavyweightEntityByID<VcaApiChannelEntity>(ch.ID);
                        if (methodResultVA.Result == Error.OK)
                        {
                            foreach (var aRule in methodResultVA.ReturnValue.Rules)
                            {
                                if (rule.UniqueID == aRule.UniqueID)
                                {
                                    resultEntity = ch;
                                }
                            }
                        }
                    }
                }
            }
            // Null when no channel holds a rule with the same UniqueID or when every entity load
            // failed.
            return resultEntity;
        }

        #endregion
    }
}
