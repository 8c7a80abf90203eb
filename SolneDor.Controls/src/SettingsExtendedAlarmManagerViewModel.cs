/*
 * View model for an extended alarm rule form, holding operation, time interval and time value
 * choices plus the video analysis rules of one installation. The constructor fills the choice
 * lists and loads the rules once through the installation's entity agent. Dependency property
 * callbacks tie the form together: changing SelectedIntervall rebuilds TimeValue and toggles the
 * label and combo box, and changing SelectedRule copies its name into RuleName, whose change
 * toggles the border. GetChannelForRule searches analysis agents and VCA API channels for the
 * entity that owns a given rule.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Media;
using SolneDor.TextResources;


namespace SolneDor.Controls
{
    /// <summary>
    /// Derives from DependencyObject so that its properties can take part in WPF binding and change
    /// callbacks.
    /// </summary>
    public class SettingsExtendedAlarmManagerViewModel : DependencyObject
    {
        /// <summary>
        /// Set only by the constructor; EntAgent resolves the installation from it on every access.
        /// </summary>
        private Guid InstallationID;

        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Holds the "less" resource string at index 0 and "greater" at index 1.
        /// </summary>
        public ObservableCollection<string> Operations
        {
            get;
            protected set;
        }

        /// <summary>
        /// Holds hours, days, weeks and months at indices 0 to 3, the values IntervallIndexChanged
        /// tests SelectedIntervall against.
        /// </summary>
        public ObservableCollection<string> TimeIntervall
        {
            get;
            protected set;
        }

        /// <summary>
        /// Filled once by GetRules during construction and never reloaded.
        /// </summary>
        public ObservableCollection<VideoAnalysisRuleOV6> Rules
        {
            get;
            protected set;
        }

        public int SelectedOperation
        {
            get { return (int)GetValue(SelectedOperationProperty); }
            set { SetValue(SelectedOperationProperty, value); }
        }

        /// <summary>
        /// Reset to 0 each time the interval changes.
        /// </summary>
        public int SelectedTimeValue
        {
            get { return (int)GetValue(SelectedTimeValueProperty); }
            set { SetValue(SelectedTimeValueProperty, value); }
        }

        public int SelectedIntervall
        {
            get { return (int)GetValue(SelectedIntervallProperty); }
            set { SetValue(SelectedIntervallProperty, value); }
        }

        public Visibility LabelVisibility
        {
            get { return (Visibility)GetValue(LabelVisibilityProperty); }
            set { SetValue(LabelVisibilityProperty, value); }
        }

        public Visibility ComboVisibility
        {
            get { return (Visibility)GetValue(ComboVisibilityProperty); }
            set { SetValue(ComboVisibilityProperty, value); }
        }

        /// <summary>
        /// Replaced with a new collection on each interval change, so binding sees the change
        /// through the dependency property.
        /// </summary>
        public ObservableCollection<int> TimeValue
        {
            get { return (ObservableCollection<int>)GetValue(TimeValueProperty); }
            set { SetValue(TimeValueProperty, value); }
        }

        public Visibility BorderVisibility
        {
            get { return (Visibility)GetValue(BorderVisibilityProperty); }
            set { SetValue(BorderVisibilityProperty, value); }
        }

        public string RuleName
        {
            get { return (string)GetValue(RuleNameProperty); }
            set { SetValue(RuleNameProperty, value); }
        }

        public VideoAnalysisRuleOV6 SelectedRule
        {
            get { return (VideoAnalysisRuleOV6)GetValue(SelectedRuleProperty); }
            set { SetValue(SelectedRuleProperty, value); }
        }

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(string), typeof(SettingsExtendedAlarmManagerViewModel), new UIPropertyMetadata(string.Empty));


        public static readonly DependencyProperty SelectedOperationProperty =
            DependencyProperty.Register("SelectedOperation", typeof(int), typeof(SettingsExtendedAlarmManagerViewModel), new UIPropertyMetadata(0));

        public static readonly DependencyProperty SelectedTimeValueProperty =
            DependencyProperty.Register("SelectedTimeValue", typeof(int), typeof(SettingsExtendedAlarmManagerViewModel), new UIPropertyMetadata(0));

        /// <summary>
        /// Changing SelectedIntervall runs IntervallIndexChanged.
        /// </summary>
        public static readonly DependencyProperty SelectedIntervallProperty =
            DependencyProperty.Register("SelectedIntervall", typeof(int), typeof(SettingsExtendedAlarmManagerViewModel), new UIPropertyMetadata(0, new System.Windows.PropertyChangedCallback(OnIndexChanged)));

        public static readonly DependencyProperty LabelVisibilityProperty =
            DependencyProperty.Register("LabelVisibility", typeof(Visibility), typeof(SettingsExtendedAlarmManagerViewModel), new UIPropertyMetadata(Visibility.Hidden));

        public static readonly DependencyProperty ComboVisibilityProperty =
            DependencyProperty.Register("ComboVisibility", typeof(Visibility), typeof(SettingsExtendedAlarmManagerViewModel), new UIPropertyMetadata(Visibility.Hidden));

        /// <summary>
        /// Defaults to null, but the constructor assigns a list before any interval callback can
        /// call Clear on it.
        /// </summary>
        public static readonly DependencyProperty TimeValueProperty =
            DependencyProperty.Register("TimeValue", typeof(ObservableCollection<int>), typeof(SettingsExtendedAlarmManagerViewModel), new UIPropertyMetadata(null));

        public static readonly DependencyProperty BorderVisibilityProperty =
            DependencyProperty.Register("BorderVisibility", typeof(Visibility), typeof(SettingsExtendedAlarmManagerViewModel), new UIPropertyMetadata(Visibility.Hidden));

        /// <summary>
        /// Changing RuleName runs CheckVisibility.
        /// </summary>
        public static readonly DependencyProperty RuleNameProperty =
            DependencyProperty.Register("RuleName", typeof(string), typeof(SettingsExtendedAlarmManagerViewModel), new UIPropertyMetadata(string.Empty, new System.Windows.PropertyChangedCallback(OnRuleNameChanged)));

        /// <summary>
        /// Changing SelectedRule runs SelectedRuleChanged, which may in turn change RuleName and
        /// the border.
        /// </summary>
        public static readonly DependencyProperty SelectedRuleProperty =
            DependencyProperty.Register("SelectedRule", typeof(VideoAnalysisRuleOV6), typeof(SettingsExtendedAlarmManagerViewModel), new UIPropertyMetadata(null, new System.Windows.PropertyChangedCallback(OnSelectedRuleChanged)));

        /// <summary>
        /// All three static callbacks forward to the instance and ignore sources of any other type.
        /// </summary>
        private static void OnSelectedRuleChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            SettingsExtendedAlarmManagerViewModel test = source as SettingsExtendedAlarmManagerViewModel;
            if (test != null)
            {
                test.SelectedRuleChanged();
            }
        }

        private static void OnRuleNameChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            SettingsExtendedAlarmManagerViewModel test = source as SettingsExtendedAlarmManagerViewModel;
            if (test != null)
            {
                test.CheckVisibility();
            }
        }

        private static void OnIndexChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            SettingsExtendedAlarmManagerViewModel test = source as SettingsExtendedAlarmManagerViewModel;
            if (test != null)
            {
                test.IntervallIndexChanged();
            }
        }

        /// <summary>
        /// Setting SelectedRule back to null clears RuleName, which hides the border.
        /// </summary>
        private void SelectedRuleChanged()
        {
            // A selected rule copies its RuleName; an empty string then hides the border through
            // CheckVisibility.
            this.RuleName = this.SelectedRule != null ? this.SelectedRule.RuleName : string.Empty;
        }

        private void IntervallIndexChanged()
        {
            // For example, index 2 (weeks) shows the label and combo box with values 1 to 7, and
            // index 3 gives 1 to 31. Index 1 (days) gives 0 to 23, and index 0 (hours) also gives
            // 0 to 23 but hides both controls.
            if (this.SelectedIntervall != 0)
            {
                this.LabelVisibility = Visibility.Visible;
                this.ComboVisibility = Visibility.Visible;
                // The old collection is emptied before it is replaced, so anything still holding
                // it sees no values.
                this.TimeValue.Clear();
                if (this.SelectedIntervall == 1)
                {
                    this.TimeValue = new ObservableCollection<int>(AddTimeValuesDay());
                }
                else if (this.SelectedIntervall == 2)
                {
                    this.TimeValue = new ObservableCollection<int>(AddTimeValuesWeek());
                }
                else if (this.SelectedIntervall == 3)
                {
                    this.TimeValue = new ObservableCollection<int>(AddTimeValuesMonth());
                }
            }
            else
            {
                this.TimeValue.Clear();
                this.TimeValue = new ObservableCollection<int>(AddTimeValuesDay());
                this.LabelVisibility = Visibility.Hidden;
                this.ComboVisibility = Visibility.Hidden;
            }
            // Selects the first entry of the new list: 0 for the hour lists, 1 for weeks and
            // months.
            this.SelectedTimeValue = 0;
        }

        private void CheckVisibility()
        {
            // Only an exact empty string hides the border; a null RuleName is not equal to it and
            // shows the border.
            if (this.RuleName == string.Empty)
            {
                this.BorderVisibility = Visibility.Hidden;
            }
            else
            {
                this.BorderVisibility = Visibility.Visible;
            }
        }

        public IEntityAgent EntAgent
        {
            // The installation lookup repeats on each call, so GetRules and GetChannelForRule each
            // resolve it several times.
            get { return InstallationManager.GetInstance().GetInstallation(InstallationID).EntityAgent; }
        }

        public SettingsExtendedAlarmManagerViewModel(Guid installationID)
        {
            InstallationID = installationID;
            // TimeValue starts with the 0 to 23 list that matches the default interval index 0.
            this.TimeValue = new ObservableCollection<int>(AddTimeValuesDay());
            this.TimeIntervall = new ObservableCollection<string>(AddTimeIntervalls());
            this.Operations = new ObservableCollection<string>(AddOperations());
            this.Rules = new ObservableCollection<VideoAnalysisRuleOV6>();
            // GetRules adds to Rules, so it must run after the collection is created.
            this.GetRules();
        }

        private List<int> AddTimeValuesMonth()
        {
            List<int> list = new List<int>();
            // Builds the day-of-month values 1 to 31.
            for (int i = 1; i < 32; i++)
            {
                list.Add(i);
            }
            return list;
        }

        private List<int> AddTimeValuesWeek()
        {
            List<int> list = new List<int>();
            // Builds the day-of-week values 1 to 7.
            for (int i = 1; i < 8; i++)
            {
                list.Add(i);
            }
            return list;
        }

        private void GetRules()
        {
            // Rules come from local agents followed by virtual local agents. Each is loaded as a
            // VideoAnalysis entity, and entities that do not load with Error.OK are skipped
            // without logging.
            List<LightweightEntity> lvs = this.EntAgent.GetLightweightEntitiesByType(EntityType.VideoAnalysis_LocalAgent);
            Collection<LightweightEntity> lightweightEntities = new Collection<LightweightEntity>();
            foreach (LightweightEntity lv in lvs)
            {
                lightweightEntities.Add(lv);
            }

            List<LightweightEntity> las = this.EntAgent.GetLightweightEntitiesByType(EntityType.VideoAnalysis_LocalAgentVirtual);
            foreach (LightweightEntity la in las)
            {
                lightweightEntities.Add(la);
            }
            foreach (LightweightEntity lightweightEntity in lightweightEntities)
            {
                if (lightweightEntity != null)
                {
                    MethodResult<VideoAnalysis> methodResult = this.EntAgent.GetHeavyweightEntityByID<VideoAnalysis>(lightweightEntity.ID);
                    if (methodResult.Result == Error.OK)
                    {
                        foreach (VideoAnalysisRuleOV6 rule in methodResult.ReturnValue.Rules)
                        {
                            this.Rules.Add(rule);
                        }
                    }
                }
            }
        }

        private List<string> AddOperations()
        {
            // The order here fixes the meaning of each SelectedOperation index.
            return new List<string>() { Resource1.NewQueryViewModel_MathLess, Resource1.NewQueryViewModel_MathGreater };
        }

        private List<string> AddTimeIntervalls()
        {
            return new List<string>() { Resource1.CountingNewScenario_Hours, Resource1.CountingNewScenario_Days, Resource1.CountingNewScenario_Weeks, Resource1.CountingNewScenario_Months };
        }

        private List<int> AddTimeValuesDay()
        {
            List<int> list = new List<int>();
            // Builds the hour values 0 to 23, used for both hour and day intervals.
            for (int i = 0; i < 24; i++)
            {
                list.Add(i);
            }
            return list;
        }

        /// <summary>
        /// Returns null when no entity owns the rule. The loops do not break on a match, so the
        /// last matching entity in the order local agents, virtual agents, then VCA API channels
        /// wins.
        /// </summary>
        public LightweightEntity GetChannelForRule(VideoAnalysisRuleOV6 rule)
        {
            LightweightEntity channel = null;
            Collection<LightweightEntity> lightweightEntities = new Collection<LightweightEntity>();
            List<LightweightEntity> laList = this.EntAgent.GetLightweightEntitiesByType(EntityType.VideoAnalysis_LocalAgent);
            foreach (LightweightEntity la in laList)
            {
                lightweightEntities.Add(la);
            }
            List<LightweightEntity> lvaList = this.EntAgent.GetLightweightEntitiesByType(EntityType.VideoAnalysis_LocalAgentVirtual);
            foreach (LightweightEntity lva in lvaList)
            {
                lightweightEntities.Add(lva);
            }
            List<LightweightEntity> cams = this.EntAgent.GetLightweightEntitiesByType(EntityType.VcaApiChannel);
            foreach (LightweightEntity cam in cams)
            {
                lightweightEntities.Add(cam);
            }
            foreach (LightweightEntity lightweightEntity in lightweightEntities)
            {
                if (lightweightEntity != null)
                {
                    // Agent entities are loaded as VideoAnalysis with OV6 rules; rules are matched
                    // by UniqueID alone.
                    if (lightweightEntity.Type == EntityType.VideoAnalysis_LocalAgent || lightweightEntity.Type == EntityType.VideoAnalysis_LocalAgentVirtual)
                    {
                        MethodResult<VideoAnalysis> methodResult = this.EntAgent.GetHeavyweightEntityByID<VideoAnalysis>(lightweightEntity.ID);
                        if (methodResult.Result == Error.OK)
                        {
                            foreach (VideoAnalysisRuleOV6 oldRule in methodResult.ReturnValue.Rules)
                            {
                                if (rule.UniqueID == oldRule.UniqueID)
                                {
                                    channel = lightweightEntity;
                                }
                            }
                        }
                    }
                    else if (lightweightEntity.Type == EntityType.VcaApiChannel)
                    {
                        // VCA API channels hold generic rules, which are compared by UniqueID
                        // against the OV6 rule passed in.
                        MethodResult<VcaApiChannelEntity> methodResult = this.EntAgent.GetHeavyweightEntityByID<VcaApiChannelEntity>(lightweightEntity.ID);
                        if (methodResult.Result == Error.OK)
                        {
                            foreach (VideoAnalysisRuleGeneric oldRule in methodResult.ReturnValue.Rules)
                            {
                                if (rule.UniqueID == oldRule.UniqueID)
                                {
                                    channel = lightweightEntity;
                                }
                            }
                        }
                    }
                }
            }
            return channel;
        }
    }
}
