/*
 * Backs a WPF form that defines a counting scenario or a counting template: a channel, one of that
 * channel's analysis rules, a relative or fixed time window, a counting interval and an optional
 * numeric restriction. Dependency-property change callbacks keep the form consistent. They rebuild
 * the number list when the period unit changes, reload rules when the channel changes, and disable
 * minute or hour intervals when a window is long or starts far back. SaveTemplate turns the
 * current values into a CountingTemplates record and stores it through the installation's
 * RecognitionAgent. It also puts a snapshot of this view model into the list of the chooser
 * attached through SetChooseScenarioViewModel or SetChooseTemplateViewModel, announces a
 * TemplateDataChanged event and closes that chooser's window.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.TextResources;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace SolneDor.Controls
{
  /// <summary>
  /// Derives from DependencyObject so its state can live in dependency properties with change
  /// callbacks. Those callbacks, and the Dispatcher used in SaveTemplate, tie an instance to the
  /// thread that created it.
  /// </summary>
  public class NewScenarioViewModel : DependencyObject
  {
    /// <summary>
    /// Creates only the eleven Multiple* lists. Channels, Rules and the other choice lists stay
    /// null, RecAgent and SaveTemplateCommand stay null, and InstallationID stays Guid.Empty, so
    /// EntAgent returns null for such an instance.
    /// </summary>
    public NewScenarioViewModel()
    {
      MultipleChannelID = new ObservableCollection<long>();
      MultipleRuleID = new ObservableCollection<long>();
      MultipleCombSigns = new ObservableCollection<string>();
      MultipleSelNumber = new ObservableCollection<int>();
      MultipleSelPeriod = new ObservableCollection<int>();
      MultipleSelTime = new ObservableCollection<int>();
      MultipleAverage = new ObservableCollection<bool>();
      MultipleSelMathNumber = new ObservableCollection<string>();
      MultipleSelMathNumberBetween = new ObservableCollection<string>();
      MultipleSelMathSign = new ObservableCollection<int>();
      MultiplePeriod = new ObservableCollection<int>();
    }
    public NewScenarioViewModel(Guid installationID)
    {
      this.InstallationID = installationID;
      // Fetched once here and reused by SaveTemplate for every delete and store of a template
      // record.
      RecAgent = InstallationManager.GetInstance().GetInstallation(InstallationID).RecognitionAgent;

      Channels = new ObservableCollection<LightweightEntity>();
      // GetChannel only fills Channels and may set SaveIsEnabled, so it can run before Rules is
      // created.
      GetChannel();
      Rules = new ObservableCollection<VideoAnalysisRule>();

      MathSigns = new ObservableCollection<string>();
      AddMathSigns();

      Period = new ObservableCollection<string>();
      AddPeriod();

      Numbers = new ObservableCollection<int>();
      AddNumbers();

      TimeTemplates = new ObservableCollection<string>();
      AddTimeTemplates();

      MultipleChannelID = new ObservableCollection<long>();
      MultipleRuleID = new ObservableCollection<long>();
      MultipleSelNumber = new ObservableCollection<int>();
      MultipleSelPeriod = new ObservableCollection<int>();
      MultipleSelTime = new ObservableCollection<int>();
      MultipleCombSigns = new ObservableCollection<string>();
      MultipleAverage = new ObservableCollection<bool>();
      MultipleSelMathNumber = new ObservableCollection<string>();
      MultipleSelMathNumberBetween = new ObservableCollection<string>();
      MultipleSelMathSign = new ObservableCollection<int>();
      MultiplePeriod = new ObservableCollection<int>();

      // The command parameter is ignored; SaveTemplate itself returns without doing anything when
      // no channel or rule is selected.
      SaveTemplateCommand = new RelayCommand(param => this.SaveTemplate());

      // Setting SelectedChannel fires OnChannelChanged, which fills Rules from the channel's
      // analysis entity and already selects the first rule, so Rules must exist before this point.
      // When the callback finds no rules, Rules stays empty and SelectedRule stays null.
      if (Channels.Count != 0)
        SelectedChannel = Channels[0];
      if (Rules.Count != 0)
        SelectedRule = Rules[0];
    }
    /// <summary>
    /// Snapshots an existing form so a chooser list entry does not change when the source is edited
    /// later. The Multiple* lists, Numbers, Channels and Rules get new collections, while MathSigns
    /// and Period refer to the same collection objects as the source.
    /// </summary>
    public NewScenarioViewModel(NewScenarioViewModel copy)
    {
      this.InstallationID = copy.InstallationID;
      this.RecAgent = copy.RecAgent;
      this.IsMultipleQueryTemplate = copy.IsMultipleQueryTemplate;

      MultipleChannelID = new ObservableCollection<long>(copy.MultipleChannelID);
      MultipleRuleID = new ObservableCollection<long>(copy.MultipleRuleID);
      MultipleCombSigns = new ObservableCollection<string>(copy.MultipleCombSigns);
      MultipleSelNumber = new ObservableCollection<int>(copy.MultipleSelNumber);
      MultipleSelPeriod = new ObservableCollection<int>(copy.MultipleSelPeriod);
      MultipleSelTime = new ObservableCollection<int>(copy.MultipleSelTime);
      MultipleAverage = new ObservableCollection<bool>(copy.MultipleAverage);
      MultipleSelMathNumber = new ObservableCollection<string>(copy.MultipleSelMathNumber);
      MultipleSelMathNumberBetween = new ObservableCollection<string>(copy.MultipleSelMathNumberBetween);
      MultipleSelMathSign = new ObservableCollection<int>(copy.MultipleSelMathSign);
      MultiplePeriod = new ObservableCollection<int>(copy.MultiplePeriod);

      // Assignment order matters because several setters fire callbacks, and WPF fires them only
      // when the value differs from the current one. SelectedMathSign updates the Enable flags,
      // SelectedTimeTemplate may run date validation, and SelectedPeriod rebuilds Numbers, keeping
      // SelectedNumberIndex only while it is still a valid index.
      this.SelectedRuleID = copy.SelectedRuleID;
      this.SelectedChannelID = copy.SelectedChannelID;
      this.AverageIsChecked = copy.AverageIsChecked;
      this.EnableBetween = copy.EnableBetween;
      this.EnableHours = copy.EnableHours;
      this.EnableMathSignCount = copy.EnableMathSignCount;
      this.EnableMinutes = copy.EnableMinutes;
      this.MathNumber = copy.MathNumber;
      this.MathSignCountBetween = copy.MathSignCountBetween;
      this.MathSigns = copy.MathSigns; 
      this.Numbers = new ObservableCollection<int>(copy.Numbers);
      this.Period = copy.Period;
      this.SelectedIntervall = copy.SelectedIntervall;
      this.SelectedMathSign = copy.SelectedMathSign;
      this.SelectedTimeTemplate = copy.SelectedTimeTemplate;
      this.SelectedNumberIndex = copy.SelectedNumberIndex;
      this.SelectedPeriod = copy.SelectedPeriod;
      this.ScenarioName = copy.ScenarioName;
      // Rules is set before SelectedChannel because assigning the channel fires OnChannelChanged,
      // which can clear and reload Rules from the entity agent and select its first rule. The next
      // line then restores the source's rule by matching RuleName within whatever Rules holds at
      // that point.
      this.Channels = new ObservableCollection<LightweightEntity>(copy.Channels);
      this.Rules = new ObservableCollection<VideoAnalysisRule>(copy.Rules);
      SelectedChannel = Channels.Find(c => { return c.ID == copy.SelectedChannel.ID; });
      SelectedRule = Rules.Find(r => { return r.RuleName == copy.SelectedRule.RuleName; });

    }

    /// <summary>
    /// Member order matches the order in which AddMathSigns fills MathSigns, so SelectedMathSign,
    /// an index into that list, is compared with these members cast to int.
    /// </summary>
    public enum MathSignTypes
    {
      NOTHING,
      LESS,
      LESSEQUAL,
      GREATHER,
      GREATHEREQUAL,
      BETWEEN
    }
    public enum Intervall
    {
      MINUTES,
      HOURS,
      DAYS,
      WHOLEPERIOD
    }
    /// <summary>
    /// Member order matches AddPeriod, so SelectedPeriod, an index into Period, is compared with
    /// these members by AddNumbers and ValidateIntervall.
    /// </summary>
    public enum PeriodTypes
    {
      MINUTES,
      HOURS,
      DAYS,
      WEEKS,
      MONTHS
    }
    /// <summary>
    /// Member order matches AddTimeTemplates. SelectedTimeTemplateChanged tests FIX to switch
    /// between a relative window and fixed start and end times.
    /// </summary>
    public enum TimeTemplateTypes
    {
      LAST,
      FROMNOW,
      FIX
    }

    public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(NewScenarioViewModel), new UIPropertyMetadata(Resource1.CountingNewScenario_GroupBox));
    public string Title
    {
      get { return (string)GetValue(TitleProperty); }
      set { SetValue(TitleProperty, value); }
    }

    /// <summary>
    /// Index into Period, the unit of a relative window. A change rebuilds Numbers and rechecks
    /// which counting intervals are allowed.
    /// </summary>
    public static readonly DependencyProperty SelectedPeriodProperty = DependencyProperty.Register("SelectedPeriod", typeof(int), typeof(NewScenarioViewModel), new UIPropertyMetadata(0, new PropertyChangedCallback(OnPeriodChanged)));
    public int SelectedPeriod
    {
      get { return (int)GetValue(SelectedPeriodProperty); }
      set { this.SetValue(SelectedPeriodProperty, value); }
    }

    /// <summary>
    /// Registered under the name ScenarioName with the literal Default as its initial value.
    /// SaveTemplate stores it as the record's Name and compares it with the names already stored.
    /// </summary>
    public static readonly DependencyProperty TemplateNameProperty = DependencyProperty.Register("ScenarioName", typeof(string), typeof(NewScenarioViewModel), new UIPropertyMetadata("Default"));
    public string ScenarioName
    {
      get { return (string)GetValue(TemplateNameProperty); }
      set { SetValue(TemplateNameProperty, value); }
    }

    /// <summary>
    /// Counting interval, typed with NewQueryViewModel.Period. SaveTemplate stores it cast to int,
    /// and the date and interval checks move it from MINUTES to HOURS or DAYS when the finer
    /// interval gets disabled.
    /// </summary>
    public static readonly DependencyProperty SelectedIntervallProperty = DependencyProperty.Register("SelectedIntervall", typeof(NewQueryViewModel.Period), typeof(NewScenarioViewModel), new UIPropertyMetadata(NewQueryViewModel.Period.MINUTES));
    public NewQueryViewModel.Period SelectedIntervall
    {
      get { return (NewQueryViewModel.Period)GetValue(SelectedIntervallProperty); }
      set { SetValue(SelectedIntervallProperty, value); }
    }

    public static readonly DependencyProperty AverageIsCheckedProperty = DependencyProperty.Register("AverageIsChecked", typeof(bool), typeof(NewScenarioViewModel), new UIPropertyMetadata(false));
    public bool AverageIsChecked
    {
      get { return (bool)GetValue(AverageIsCheckedProperty); }
      set { SetValue(AverageIsCheckedProperty, value); }
    }

    /// <summary>
    /// Index into MathSigns, where 0 means no restriction. SaveTemplate stores the index, not the
    /// sign text, converted to a string.
    /// </summary>
    public static readonly DependencyProperty SelectedMathSignProperty = DependencyProperty.Register("SelectedMathSign", typeof(int), typeof(NewScenarioViewModel), new UIPropertyMetadata(0, new PropertyChangedCallback(OnPropertyChangedSelectedMathSign)));
    public int SelectedMathSign
    {
      get { return (int)GetValue(SelectedMathSignProperty); }
      set { SetValue(SelectedMathSignProperty, value); }
    }

    public static readonly DependencyProperty EnableMathSignCountProperty = DependencyProperty.Register("EnableMathSignCount", typeof(bool), typeof(NewScenarioViewModel), new UIPropertyMetadata(false));
    public bool EnableMathSignCount
    {
      get { return (bool)GetValue(EnableMathSignCountProperty); }
      set { SetValue(EnableMathSignCountProperty, value); }
    }


    /// <summary>
    /// Kept as free text and stored unparsed as RestrictionNumber. It is cleared when the sign goes
    /// back to NOTHING.
    /// </summary>
    public static readonly DependencyProperty MathNumberProperty = DependencyProperty.Register("MathNumber", typeof(string), typeof(NewScenarioViewModel), new UIPropertyMetadata(string.Empty));
    public string MathNumber
    {
      get { return (string)GetValue(MathNumberProperty); }
      set { SetValue(MathNumberProperty, value); }
    }

    public static readonly DependencyProperty EnableBetweenProperty = DependencyProperty.Register("EnableBetween", typeof(bool), typeof(NewScenarioViewModel), new UIPropertyMetadata(false));
    public bool EnableBetween
    {
      get { return (bool)GetValue(EnableBetweenProperty); }
      set { SetValue(EnableBetweenProperty, value); }
    }

    /// <summary>
    /// Second bound, used only with BETWEEN, and stored as RestrictionNumberBetween. No callback
    /// clears it when the sign changes.
    /// </summary>
    public static readonly DependencyProperty MathSignCountBetweenProperty = DependencyProperty.Register("MathSignCountBetween", typeof(string), typeof(NewScenarioViewModel), new UIPropertyMetadata(string.Empty));
    public string MathSignCountBetween
    {
      get { return (string)GetValue(MathSignCountBetweenProperty); }
      set { SetValue(MathSignCountBetweenProperty, value); }
    }

    /// <summary>
    /// EnableMinutes and EnableHours both start true. ValidateStartDate and ValidateIntervall turn
    /// them off when the window starts too far back or spans too many months for that interval.
    /// </summary>
    public static readonly DependencyProperty EnableMinutesProperty = DependencyProperty.Register("EnableMinutes", typeof(bool), typeof(NewScenarioViewModel), new UIPropertyMetadata(true));
    public bool EnableMinutes
    {
      get { return (bool)GetValue(EnableMinutesProperty); }
      set { SetValue(EnableMinutesProperty, value); }
    }

    public static readonly DependencyProperty EnableHoursProperty = DependencyProperty.Register("EnableHours", typeof(bool), typeof(NewScenarioViewModel), new UIPropertyMetadata(true));
    public bool EnableHours
    {
      get { return (bool)GetValue(EnableHoursProperty); }
      set { SetValue(EnableHoursProperty, value); }
    }

    /// <summary>
    /// Changing the channel reloads Rules through SelectedChannelChanged. A null channel leaves
    /// Rules as it is.
    /// </summary>
    public static readonly DependencyProperty SelectedChannelProperty = DependencyProperty.Register("SelectedChannel", typeof(LightweightEntity), typeof(NewScenarioViewModel), new UIPropertyMetadata(null,new PropertyChangedCallback(OnChannelChanged)));
    public LightweightEntity SelectedChannel
    {
      get { return (LightweightEntity)GetValue(SelectedChannelProperty); }
      set { SetValue(SelectedChannelProperty, value); }
    }

    /// <summary>
    /// Has no callback. SaveTemplate reads its UniqueID, and the copy constructor finds the
    /// matching rule again by RuleName.
    /// </summary>
    public static readonly DependencyProperty SelectedRuleProperty = DependencyProperty.Register("SelectedRule", typeof(VideoAnalysisRule), typeof(NewScenarioViewModel), new UIPropertyMetadata((PropertyChangedCallback)null));
    public VideoAnalysisRule SelectedRule
    {
      get { return (VideoAnalysisRule)GetValue(SelectedRuleProperty); }
      set { SetValue(SelectedRuleProperty, value); }
    }

    /// <summary>
    /// Index into TimeTemplates, compared with TimeTemplateTypes members.
    /// </summary>
    public static readonly DependencyProperty SelectedTimeTemplateProperty = DependencyProperty.Register("SelectedTimeTemplate", typeof(int), typeof(NewScenarioViewModel), new UIPropertyMetadata(0, new PropertyChangedCallback(OnTimeTemplateChanged)));
    public int SelectedTimeTemplate
    {
      get { return (int)GetValue(SelectedTimeTemplateProperty); }
      set { SetValue(SelectedTimeTemplateProperty, value); }
    }

    /// <summary>
    /// An index into Numbers, not the number itself. Index 0 is the value 1, so with MONTHS the
    /// index 5 means six months. SaveTemplate stores the index as Number.
    /// </summary>
    public static readonly DependencyProperty SelectedNumberIndexProperty = DependencyProperty.Register("SelectedNumberIndex", typeof(int), typeof(NewScenarioViewModel), new UIPropertyMetadata(0, new PropertyChangedCallback(OnNumberChanged)));
    public int SelectedNumberIndex
    {
      get { return (int)GetValue(SelectedNumberIndexProperty); }
      set { SetValue(SelectedNumberIndexProperty, value); }
    }

    /// <summary>
    /// Set only by SelectedTimeTemplateChanged. It decides whether the saved Period holds the unit
    /// index or the fixed start and end pair.
    /// </summary>
    public static readonly DependencyProperty FixIsSelectedProperty = DependencyProperty.Register("FixIsSelected", typeof(bool), typeof(NewScenarioViewModel), new UIPropertyMetadata(false));
    public bool FixIsSelected
    {
      get { return (bool)GetValue(FixIsSelectedProperty); }
      set { SetValue(FixIsSelectedProperty, value); }
    }

    /// <summary>
    /// DateTime.Now in the metadata is evaluated once, when the static field is initialized, so
    /// every instance starts with that moment rather than its own creation time. EndTime's default
    /// is taken the same way.
    /// </summary>
    public static readonly DependencyProperty StartTimeProperty = DependencyProperty.Register("StartTime", typeof(DateTime), typeof(NewScenarioViewModel), new UIPropertyMetadata(DateTime.Now, new PropertyChangedCallback(OnStartDateChanged)));
    public DateTime StartTime
    {
      get { return (DateTime)GetValue(StartTimeProperty); }
      set { SetValue(StartTimeProperty, value); }
    }

    public static readonly DependencyProperty EndTimeProperty = DependencyProperty.Register("EndTime", typeof(DateTime), typeof(NewScenarioViewModel), new UIPropertyMetadata(DateTime.Now, new PropertyChangedCallback(OnEndDateChanged)));
    public DateTime EndTime
    {
      get { return (DateTime)GetValue(EndTimeProperty); }
      set { SetValue(EndTimeProperty, value); }
    }

    /// <summary>
    /// The callback only ever turns the flag on. Setting it to false is undone at once while
    /// Average is checked or a math sign is chosen.
    /// </summary>
    public static readonly DependencyProperty ExpertModeModifiedProperty = DependencyProperty.Register("ExpertModeModified", typeof(bool), typeof(NewScenarioViewModel), new UIPropertyMetadata(false, new PropertyChangedCallback(OnExpertModeChanged)));
    public bool ExpertModeModified
    {
      get { return (bool)GetValue(ExpertModeModifiedProperty); }
      set { SetValue(ExpertModeModifiedProperty, value); }
    }

    /// <summary>
    /// Turned on by GetChannel when channels exist and by SelectedChannelChanged when rules exist.
    /// Nothing in this class sets it back to false.
    /// </summary>
    public static readonly DependencyProperty SaveIsEnabledProperty = DependencyProperty.Register("SaveIsEnabled", typeof(bool), typeof(NewScenarioViewModel), new UIPropertyMetadata(false));
    public bool SaveIsEnabled
    {
      get { return (bool)GetValue(SaveIsEnabledProperty); }
      set { SetValue(SaveIsEnabledProperty, value); }
    }

    /// <summary>
    /// Each static callback casts the sender and forwards to an instance method. The cast and null
    /// check skip senders of another type.
    /// </summary>
    private static void OnExpertModeChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
    {
      NewScenarioViewModel slider = source as NewScenarioViewModel;
      if (slider != null)
        slider.CheckExpertMode();
    }

    private static void OnStartDateChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
    {
      NewScenarioViewModel slider = source as NewScenarioViewModel;
      if (slider != null)
        slider.ValidateStartDate();
    }

    /// <summary>
    /// Numbers is rebuilt first so that ValidateIntervall reads a SelectedNumberIndex that is valid
    /// for the new unit.
    /// </summary>
    private static void OnPeriodChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
    {
      NewScenarioViewModel slider = source as NewScenarioViewModel;
      if (slider != null)
      {
        slider.AddNumbers();
        slider.ValidateIntervall();
      }
    }

    private static void OnPropertyChangedSelectedMathSign(DependencyObject source, DependencyPropertyChangedEventArgs e)
    {
      NewScenarioViewModel slider = source as NewScenarioViewModel;
      if (slider != null)
        slider.SelectedMathSignChanged();
    }

    private static void OnNumberChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
    {
      NewScenarioViewModel slider = source as NewScenarioViewModel;
      if (slider != null)
        slider.ValidateIntervall();
    }

    private static void OnChannelChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
    {
      NewScenarioViewModel VM = source as NewScenarioViewModel;
      if (VM != null)
          VM.SelectedChannelChanged();
    }

    private static void OnTimeTemplateChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
    {
      NewScenarioViewModel slider = source as NewScenarioViewModel;
      if (slider != null)
        slider.SelectedTimeTemplateChanged();
    }

    private static void OnEndDateChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
    {
      NewScenarioViewModel slider = source as NewScenarioViewModel;
      if (slider != null)
        slider.ValidateEndDate();
    }

    /// <summary>
    /// Only sets the flag and never clears it, so a changed flag stays true while either expert
    /// setting is active.
    /// </summary>
    private void CheckExpertMode()
    {
      if (AverageIsChecked || SelectedMathSign != 0)
        ExpertModeModified = true;
    }

    /// <summary>
    /// An end before the start is replaced by the later of the start and the current time. For
    /// example, a start at 14:00 tomorrow gives an end at 14:00 tomorrow, while a start in the past
    /// gives an end of now. Assigning EndTime re-enters this method through its callback, and that
    /// nested run finds the pair in order.
    /// </summary>
    private void ValidateEndDate()
    {
      if (StartTime > EndTime)
      {
        VmsDialogs.ShowInfo(Resource1.NewQueryViewModel_InvalidEnddate, string.Empty);
        EndTime = StartTime > DateTime.Now ? StartTime : DateTime.Now;
      }

      ValidateStartEndDate();
    }
    /// <summary>
    /// Repairs an inverted pair by moving the start to one hour before the end, rounds both times,
    /// then sets the allowed intervals from how far back the start lies.
    /// </summary>
    private void ValidateStartDate()
    {
      if (StartTime > EndTime)
      {
        VmsDialogs.ShowInfo(Resource1.NewQueryViewModel_InvalidEnddate, string.Empty);
        // Assigning StartTime re-enters ValidateStartDate through OnStartDateChanged. The nested
        // run sees an ordered pair and completes before this call continues.
        StartTime = EndTime.AddHours(-1);
      }

      ValidateStartEndDate();

      // A start within the last three months allows both minutes and hours. A start at or after
      // the current time leaves both flags as they were.
      if (DateTime.Now > StartTime)
      {
        if (StartTime > DateTime.Now.AddMonths(-3))
        {
          EnableMinutes = true;
          EnableHours = true;
        }
      }

      // Beyond three months back, minutes are disabled and a MINUTES selection moves to HOURS.
      // Beyond six months the next block also runs, so a start seven months ago with MINUTES ends
      // on DAYS after passing through HOURS.
      if (StartTime < DateTime.Now.AddMonths(-3))
      {
        EnableMinutes = false;
        EnableHours = true;
        if (SelectedIntervall == NewQueryViewModel.Period.MINUTES)
        {
          SelectedIntervall = NewQueryViewModel.Period.HOURS;
        }
      }
      if (StartTime < DateTime.Now.AddMonths(-6))
      {
        EnableMinutes = false;
        EnableHours = false;
        if (SelectedIntervall == NewQueryViewModel.Period.HOURS)
        {
          SelectedIntervall = NewQueryViewModel.Period.DAYS;
        }
      }
    }

    /// <summary>
    /// Rounds both times down to the interval's granularity by stepping back one unit at a time.
    /// Seconds always go to zero, minutes also go to zero for HOURS, and hours go to zero as well
    /// for DAYS. For example, 10:37:45 becomes 10:00:00 with HOURS and 00:00:00 of the same day
    /// with DAYS. Parts below one second are not touched.
    /// </summary>
    private void ValidateStartEndDate()
    {
      // Each assignment fires the date callback, which runs this rounding again in full before the
      // assignment returns, so the outer loop then finds the value already at zero.
      while (StartTime.Second != 0)
        StartTime = StartTime.AddSeconds(-1);
      while (EndTime.Second != 0)
        EndTime = EndTime.AddSeconds(-1);

      if (SelectedIntervall == NewQueryViewModel.Period.HOURS)
      {
        while (StartTime.Minute != 0)
          StartTime = StartTime.AddMinutes(-1);
        while (EndTime.Minute != 0)
          EndTime = EndTime.AddMinutes(-1);
      }

      if (SelectedIntervall == NewQueryViewModel.Period.DAYS)
      {
        while (StartTime.Minute != 0)
          StartTime = StartTime.AddMinutes(-1);
        while (EndTime.Minute != 0)
          EndTime = EndTime.AddMinutes(-1);
        while (StartTime.Hour != 0)
          StartTime = StartTime.AddHours(-1);
        while (EndTime.Hour != 0)
          EndTime = EndTime.AddHours(-1);
      }
    }

    /// <summary>
    /// The attached chooser decides where SaveTemplate puts its snapshot and which window it
    /// closes. Scenario entries store the selected channel and rule, while template entries store
    /// -1 for both.
    /// </summary>
    public void SetChooseScenarioViewModel(ChooseScenarioViewModel vm)
    {
      ChooseScenarioViewModel = vm;
    }
    public void SetChooseTemplateViewModel(ChooseTemplateViewModel vm)
    {
      ChooseTemplateViewModel = vm;
    }

    /// <summary>
    /// Does nothing unless both a channel and a rule are selected. In edit mode it replaces the
    /// stored record and the list entry at EditIndex. Otherwise it stops on a name that is already
    /// stored, appends this query to the Multiple* lists, adds a snapshot to the chooser's list and
    /// stores a new record. Both paths then announce the change and close the chooser's window.
    /// </summary>
    private void SaveTemplate()
    {
      if (SelectedChannel != null && SelectedRule != null)
      {
        this.SelectedChannelID = SelectedChannel.ID;
        this.SelectedRuleID = SelectedRule.UniqueID;

        // EditIndex must be a valid position in the attached chooser's list. The old record is
        // deleted under that entry's old ScenarioName before the new record is added, so renaming
        // during an edit removes the old name.
        if (this.EditTemplate)
        {
          if (this.ChooseScenarioViewModel != null)
          {
            RecAgent.DeleteCountingTemplates(CountingSqlParser.DeleteTemplate(ChooseScenarioViewModel.Scenarios[EditIndex].Value.ScenarioName));
            // The copy constructor snapshots the current values, so the list entry does not follow
            // later changes to this form.
            ChooseScenarioViewModel.Scenarios[EditIndex] = new CheckableViewModel<NewScenarioViewModel>(new NewScenarioViewModel(this));
            CountingTemplates tmp = new CountingTemplates();

            // Read from the snapshot just inserted, which holds the same value as
            // AverageIsChecked.
            tmp.Average = ChooseScenarioViewModel.Scenarios[EditIndex].Value.AverageIsChecked;
            tmp.ChannelID = SelectedChannelID;
            tmp.Intervall = (int)SelectedIntervall;
            tmp.RestrictionNumber = MathNumber;
            tmp.RestrictionNumberBetween = MathSignCountBetween;
            tmp.RestrictionSign = SelectedMathSign.ToString();
            tmp.Name = ScenarioName;
            tmp.Number = SelectedNumberIndex;
            // A relative window stores the Period index as text, for example "1" for hours. A
            // fixed window stores both ends converted by TimeConversion.DateTimeToLong and joined
            // by a slash.
            if (!FixIsSelected)
            {
              tmp.Period = SelectedPeriod.ToString();
            }
            else
            {
              tmp.Period = (SolneDor.Base.TimeConversion.DateTimeToLong(StartTime).ToString() + '/' + SolneDor.Base.TimeConversion.DateTimeToLong(EndTime).ToString());
            }
            tmp.RuleID = SelectedRuleID;
            tmp.TimeIntervall = SelectedTimeTemplate.ToString();
            tmp.CombSign = string.Empty;
            RecAgent.AddTemplateData(tmp);
          }
          if (this.ChooseTemplateViewModel != null)
          {
            RecAgent.DeleteCountingTemplates(CountingSqlParser.DeleteTemplate(ChooseTemplateViewModel.Templates[EditIndex].Value.ScenarioName));
            ChooseTemplateViewModel.Templates[EditIndex] = new CheckableViewModel<NewScenarioViewModel>(new NewScenarioViewModel(this));
            CountingTemplates tmp = new CountingTemplates();

            tmp.Average = ChooseTemplateViewModel.Templates[EditIndex].Value.AverageIsChecked;
            // Template records are not tied to a channel or rule, so both IDs are stored as -1.
            tmp.ChannelID = -1;
            tmp.Intervall = (int)SelectedIntervall;
            tmp.RestrictionNumber = MathNumber;
            tmp.RestrictionNumberBetween = MathSignCountBetween;
            tmp.RestrictionSign = SelectedMathSign.ToString();
            tmp.Name = ScenarioName;
            tmp.Number = SelectedNumberIndex;
            if (!FixIsSelected)
            {
              tmp.Period = SelectedPeriod.ToString();
            }
            else
            {
              tmp.Period = (SolneDor.Base.TimeConversion.DateTimeToLong(StartTime).ToString() + '/' + SolneDor.Base.TimeConversion.DateTimeToLong(EndTime).ToString());
            }
            tmp.RuleID = -1;
            tmp.TimeIntervall = SelectedTimeTemplate.ToString();
            tmp.CombSign = string.Empty;
            RecAgent.AddTemplateData(tmp);
          }
        }
        else
        {
          // A stored record with the same name stops the save with a message for the attached
          // chooser kind and leaves the lists and storage unchanged.
          foreach (var template in RecAgent.GetAllTemplateData())
          {

            if (ScenarioName == template.Name)
            {
              if (this.ChooseScenarioViewModel != null)
              {
                VmsDialogs.ShowInfo(Resource1.CountingNewScenario_ScenarioNameExists, string.Empty);
                return;
              }
              else if (this.ChooseTemplateViewModel != null)
              {
                VmsDialogs.ShowInfo(Resource1.CountingNewTemplate_TemplateNameExists, string.Empty);
                return;
              }
            }
            else if (ScenarioName == string.Empty)
            {
              if (this.ChooseScenarioViewModel != null)
              {
                VmsDialogs.ShowInfo(Resource1.CountingNewScenario_NoScenarioName, string.Empty);
                return;
              }
              else if (this.ChooseTemplateViewModel != null)
              {
                VmsDialogs.ShowInfo(Resource1.CountingNewTemplate_NoTemplateName, string.Empty);
                return;
              }
            }
          }

          // Each new save appends one entry to each of the eleven Multiple* lists, so the same
          // position across the lists describes one query. MultiplePeriod receives the counting
          // interval, and MultipleSelPeriod receives the period unit index.
          this.IsTemplate = true;

          this.MultipleAverage.Add(AverageIsChecked);
          this.MultipleChannelID.Add(SelectedChannel.ID);
          this.MultipleCombSigns.Add(string.Empty);
          this.MultiplePeriod.Add((int)SelectedIntervall);
          this.MultipleRuleID.Add(SelectedRule.UniqueID);
          this.MultipleSelMathNumber.Add(MathNumber);
          this.MultipleSelMathNumberBetween.Add(MathSignCountBetween);
          this.MultipleSelMathSign.Add(SelectedMathSign);
          this.MultipleSelNumber.Add(SelectedNumberIndex);
          this.MultipleSelPeriod.Add(SelectedPeriod);
          this.MultipleSelTime.Add(SelectedTimeTemplate);

          // The snapshot is made after the lists are appended, so it carries them. The task below
          // reads that snapshot back with Last().
          if(this.ChooseScenarioViewModel != null)
            ChooseScenarioViewModel.Scenarios.Add(new CheckableViewModel<NewScenarioViewModel>(new NewScenarioViewModel(this)));
          if(this.ChooseTemplateViewModel != null)
            ChooseTemplateViewModel.Templates.Add(new CheckableViewModel<NewScenarioViewModel>(new NewScenarioViewModel(this)));

          // The task body marshals straight back to the UI thread with Dispatcher.Invoke, because
          // the dependency properties read here belong to this object's thread. The task runs
          // synchronously, so AddTemplateData stores the record before the announcement and
          // window close that follow.
          Task makeTemplate = new Task(() => {

            this.Dispatcher.Invoke(new Action(() =>
            {     
          CountingTemplates tmp = new CountingTemplates();
          
          if (this.ChooseScenarioViewModel != null)
          {
                tmp.Name = ScenarioName;
                // Last() is the snapshot appended above, so its channel is the one selected on
                // this form.
                tmp.Average = ChooseScenarioViewModel.Scenarios.Last().Value.AverageIsChecked;
                tmp.ChannelID = ChooseScenarioViewModel.Scenarios.Last().Value.SelectedChannel.ID;
                tmp.Intervall = (int)SelectedIntervall;
                tmp.RestrictionNumber = MathNumber;
                tmp.RestrictionNumberBetween = MathSignCountBetween;
                tmp.RestrictionSign = SelectedMathSign.ToString();
                tmp.Name = ScenarioName;
                tmp.Number = SelectedNumberIndex;
                if (!FixIsSelected)
                {
                  tmp.Period = SelectedPeriod.ToString();
                }
                else
                {
                  tmp.Period = (SolneDor.Base.TimeConversion.DateTimeToLong(StartTime).ToString() + '/' + SolneDor.Base.TimeConversion.DateTimeToLong(EndTime).ToString());
                }
                tmp.RuleID = SelectedRule.UniqueID;
                tmp.TimeIntervall = SelectedTimeTemplate.ToString();
                tmp.CombSign = string.Empty;
          }
          if (this.ChooseTemplateViewModel != null)
          {
                tmp.Name = ScenarioName;
                tmp.Average = ChooseTemplateViewModel.Templates.Last().Value.AverageIsChecked;
                tmp.ChannelID = -1;
                tmp.Intervall = (int)SelectedIntervall;
                tmp.RestrictionNumber = MathNumber;
                tmp.RestrictionNumberBetween = MathSignCountBetween;
                tmp.RestrictionSign = SelectedMathSign.ToString();
                tmp.Name = ScenarioName;
                tmp.Number = SelectedNumberIndex;
                if (!FixIsSelected)
                {
                  tmp.Period = SelectedPeriod.ToString();
                }
                else
                {
                  tmp.Period = (SolneDor.Base.TimeConversion.DateTimeToLong(StartTime).ToString() + '/' + SolneDor.Base.TimeConversion.DateTimeToLong(EndTime).ToString());
                }
                tmp.RuleID = -1;
                tmp.TimeIntervall = SelectedTimeTemplate.ToString();
                tmp.CombSign = string.Empty;
          }

          RecAgent.AddTemplateData(tmp);
            }));
          });

          makeTemplate.RunSynchronously();
        }

        // Runs after both the edit path and the new path. Listeners receive a TemplateDataChanged
        // that carries the entity agent's NextId.
        var arg = new TemplateDataChanged(SolneDor.BusinessLogic.InstallationManager.GetInstance().GetInstallation(InstallationID).EntityAgent.NextId);
        SolneDor.BusinessLogic.InstallationManager.GetInstance().GetInstallation(InstallationID).Announce(arg);

        // The window of each attached chooser is closed, which ends the form after a successful
        // save.
        if (this.ChooseScenarioViewModel != null)
        {
          ChooseScenarioViewModel.Scenario.Close();
        }
        if (this.ChooseTemplateViewModel != null)
        {
          ChooseTemplateViewModel.Template.Close();
        }
      }
    }

    /// <summary>
    /// Entry order must match PeriodTypes, since SelectedPeriod indexes this list and is compared
    /// with those members.
    /// </summary>
    private void AddPeriod()
    {
      Period.Add(Resource1.CountingNewScenario_Minutes);
      Period.Add(Resource1.CountingNewScenario_Hours);
      Period.Add(Resource1.CountingNewScenario_Days);
      Period.Add(Resource1.CountingNewScenario_Weeks);
      Period.Add(Resource1.CountingNewScenario_Months);
    }
    /// <summary>
    /// Rebuilds the choices for the selected unit: 1 to 59 minutes, 1 to 24 hours, 1 to 31 days, 1
    /// to 4 weeks or 1 to 12 months. The old index is kept while it still fits and is reset to 0
    /// otherwise. For example, index 40 (41 minutes) becomes 0 after switching to hours with 24
    /// entries, while index 10 stays and now means 11 hours.
    /// </summary>
    private void AddNumbers()
    {
      // Saved before the list is cleared so the old index can be restored afterwards.
      int number = SelectedNumberIndex;

      this.Numbers.Clear();
      if (SelectedPeriod == (int)PeriodTypes.MINUTES)
      {
        for (int i = 1; i < 60; i++)
        {
          Numbers.Add(i);
        }
      }
      else if (SelectedPeriod == (int)PeriodTypes.HOURS)
      {
        for (int i = 1; i < 25; i++)
        {
          Numbers.Add(i);
        }
      }
      else if (SelectedPeriod == (int)PeriodTypes.DAYS)
      {
        for (int i = 1; i < 32; i++)
        {
          Numbers.Add(i);
        }
      }
      else if (SelectedPeriod == (int)PeriodTypes.WEEKS)
      {
        for (int i = 1; i < 5; i++)
        {
          Numbers.Add(i);
        }
      }
      else if (SelectedPeriod == (int)PeriodTypes.MONTHS)
      {
        for (int i = 1; i < 13; i++)
        {
          Numbers.Add(i);
        }
      }

      // Setting an unchanged value does not fire OnNumberChanged, which is why OnPeriodChanged
      // calls ValidateIntervall itself afterwards.
      if (number >= Numbers.Count)
      {
        SelectedNumberIndex = 0;
      }
      else
      {
        SelectedNumberIndex = number;
      }
    }
    /// <summary>
    /// Entry order must match MathSignTypes. The empty first entry stands for NOTHING.
    /// </summary>
    private void AddMathSigns()
    {
      MathSigns.Add(string.Empty);
      MathSigns.Add(Resource1.NewQueryViewModel_MathLess);
      MathSigns.Add(Resource1.NewQueryViewModel_MathLessEqual);
      MathSigns.Add(Resource1.NewQueryViewModel_MathGreater);
      MathSigns.Add(Resource1.NewQueryViewModel_MathGreatherEqual);
      MathSigns.Add(Resource1.NewQueryViewModel_Between);
    }

    /// <summary>
    /// BETWEEN enables the second bound. NOTHING clears the first bound and disables its input,
    /// while MathSignCountBetween keeps its text.
    /// </summary>
    private void SelectedMathSignChanged()
    {
      if (SelectedMathSign == (int)MathSignTypes.BETWEEN)
      {
        EnableBetween = true;
      }
      else
      {
        EnableBetween = false;
      }

      if (SelectedMathSign == (int)MathSignTypes.NOTHING)
      {
        MathNumber = string.Empty;
        EnableMathSignCount = false;        
      }
      else
      {
        EnableMathSignCount = true;
      }
    }

    /// <summary>
    /// Starts with both intervals allowed, then limits long month windows. Index above 2 (four
    /// months or more) disables minutes and forces HOURS. Index above 5 (seven months or more) also
    /// disables hours and forces DAYS. For example, MONTHS with index 3 sets HOURS, replacing any
    /// earlier choice, DAYS included. Other units leave SelectedIntervall as chosen.
    /// </summary>
    private void ValidateIntervall()
    {
      EnableHours = true;
      EnableMinutes = true;
      if (SelectedPeriod == (int)PeriodTypes.MONTHS)
      {
        if (SelectedNumberIndex > 2)
        {
          EnableMinutes = false;
          SelectedIntervall = NewQueryViewModel.Period.HOURS;
        }

        if (SelectedNumberIndex > 5)
        {
          EnableHours = false;
          SelectedIntervall = NewQueryViewModel.Period.DAYS;
        }
      }
    }

    /// <summary>
    /// Fills Channels from three type queries in order, the first two passing combined flags. It
    /// needs a non-null EntAgent, which exists only with a non-empty InstallationID.
    /// </summary>
    private void GetChannel()
    {
      foreach (var tmp in EntAgent.GetLightweightEntitiesByType((EntityType)(EntityType.Virtual | EntityType.Camera)))
      {
        Channels.Add(tmp);
      }
      foreach (var tmp in EntAgent.GetLightweightEntitiesByType((EntityType)(EntityType.Virtual | EntityType.HualaisserCamera)))
      {
        Channels.Add(tmp);
      }
      foreach (var tmp in EntAgent.GetLightweightEntitiesByType(EntityType.METADATA_RECEIVER))
      {
        Channels.Add(tmp);
      }

      if (Channels.Count != 0)
        SaveIsEnabled = true;
    }
    private void AddTimeTemplates()
    {
      TimeTemplates.Add(Resource1.CountingNewScenario_TimeLast);
      TimeTemplates.Add(Resource1.CountingNewScenario_FromNow);
      TimeTemplates.Add(Resource1.CountingNewTemplateScenario_FixIntervall);
    }

    /// <summary>
    /// For channels other than the RVA type, rules come from the channel's VideoAnalysis entity or,
    /// when that lookup fails, from its VcaApiChannelEntity. Rules is cleared only after a lookup
    /// succeeds, so when both fail it keeps the previous contents. RVA channels and an empty
    /// InstallationID leave Rules untouched.
    /// </summary>
    private void SelectedChannelChanged()
    {
      if (SelectedChannel != null)
      {
        if (InstallationID != Guid.Empty)
        {
          if ((long)SelectedChannel.Type != (long)EntityType.RVA)
          {
            var ret = EntAgent.GetHeavyweightEntityByID<VideoAnalysis>(SelectedChannel.ID);
            if (ret.Result == Error.OK)
            {
              VideoAnalysis va = ret.ReturnValue;

              Rules.Clear();

              // The foreach casts each rule to VideoAnalysisRuleOV6, so every rule in va.Rules
              // must be of that type.
              foreach (VideoAnalysisRuleOV6 tmpRule in va.Rules)
              {
                Rules.Add(tmpRule);
              }
            }
            else
            {
              var ret2 = EntAgent.GetHeavyweightEntityByID<VcaApiChannelEntity>(SelectedChannel.ID);
              if (ret2.Result == Error.OK)
              {
                Rules.Clear();

                // Here each rule is cast to VideoAnalysisRuleGeneric instead.
                foreach (VideoAnalysisRuleGeneric tmpRule in ret2.ReturnValue.Rules)
                {
                  Rules.Add(tmpRule);
                }
              }
            }

            // Selecting the first rule gives SaveTemplate a non-null SelectedRule whenever the
            // channel has rules.
            if (Rules.Count != 0)
              SelectedRule = Rules[0];
          }
        }
      }
      if (Rules.Count != 0)
        SaveIsEnabled = true;
    }
    private void SelectedTimeTemplateChanged()
    {
      //Fix intervall is selected
      if (SelectedTimeTemplate == (int)TimeTemplateTypes.FIX)
      {
        FixIsSelected = true;
        // A fixed window validates the current start and end, which also sets the allowed
        // intervals from how far back the start lies.
        ValidateStartDate();
      }
      else
      {
        FixIsSelected = false;
        // A relative window recalculates the allowed intervals from the period unit and number
        // instead.
        ValidateIntervall();
      }
    }

    /// <summary>
    /// -1 until a chooser sets the entry being edited. It is read only when EditTemplate is true.
    /// </summary>
    public int EditIndex = -1;
    public bool EditTemplate;
    /// <summary>
    /// SelectedChannelID and SelectedRuleID are filled from the selection during SaveTemplate and
    /// carried over by the copy constructor.
    /// </summary>
    public long SelectedChannelID;
    public long SelectedRuleID;
    public RecognitionAgent RecAgent;
    public bool IsMultipleQueryTemplate;
    public ObservableCollection<string> Period { get; set; }
    public ObservableCollection<int> Numbers { get; set; }
    public ObservableCollection<string> MathSigns { get; set; }
    public ObservableCollection<LightweightEntity> Channels { get; set; }
    public ObservableCollection<VideoAnalysisRule> Rules { get; set; }
    public ObservableCollection<string> TimeTemplates { get; set; }

    /// <summary>
    /// Null when InstallationID is Guid.Empty. Each access looks the installation up again.
    /// </summary>
    public IEntityAgent EntAgent { get { if (InstallationID != Guid.Empty) return InstallationManager.GetInstance().GetInstallation(InstallationID).EntityAgent; else return null; } }
    /// <summary>
    /// Set to true by SaveTemplate on the new-entry path.
    /// </summary>
    public bool IsTemplate;
    public bool IsVaToo;

    /// <summary>
    /// Parallel lists filled by SaveTemplate, where one position across all of them holds one
    /// query's settings.
    /// </summary>
    public ObservableCollection<long> MultipleChannelID { get; set; }
    public ObservableCollection<long> MultipleRuleID { get; set; }
    public ObservableCollection<int> MultipleSelPeriod { get; set; }
    public ObservableCollection<int> MultipleSelNumber { get; set; }
    public ObservableCollection<int> MultipleSelTime { get; set; }
    public ObservableCollection<string> MultipleCombSigns { get; set; }
    public ObservableCollection<int> MultipleSelMathSign { get; set; }
    public ObservableCollection<string> MultipleSelMathNumber { get; set; }
    public ObservableCollection<string> MultipleSelMathNumberBetween { get; set; }
    public ObservableCollection<bool> MultipleAverage { get; set; }
    public ObservableCollection<int> MultiplePeriod { get; set; }

    /// <summary>
    /// Assigned only by the constructor that takes an installation ID.
    /// </summary>
    public ICommand SaveTemplateCommand { get; protected set; }
    private ChooseScenarioViewModel ChooseScenarioViewModel;
    private ChooseTemplateViewModel ChooseTemplateViewModel;
    public Guid InstallationID;
  }
}
