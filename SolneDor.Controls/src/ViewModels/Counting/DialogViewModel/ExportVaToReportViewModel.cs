/*
 * Holds the state of a dialog for choosing a time range and query filters as WPF dependency
 * properties, and keeps those properties consistent with each other. Each registered change
 * callback casts its source back to this class and forwards to an instance method. A change to the
 * time template, period, count index, resolution interval, math sign or expert flag therefore
 * recomputes StartTime and EndTime, the Numbers list or the Enable flags. The callbacks chain: a
 * validation step that sets SelectedIntervall runs SelectedIntervallChanged, and AddNumbers can
 * reset SelectedNumberIndex, which reruns ValidateIntervall. The integer selections are positions
 * in the collections filled by the constructor, so the fill order of those collections must stay
 * in step with the index checks in the methods.
 */
namespace SolneDor.Controls.ViewModels.Counting.DialogViewModel
{
    using SolneDor.TextResources;
    using System;
    using System.Collections.ObjectModel;
    using System.Windows;

    /// <summary>
    /// View model for the export panel.
    /// </summary>
    public class ExportVaToReportViewModel : DependencyObject
    {
        #region Private fields

        /// <summary>
        /// Copied from the constructor argument and not changed afterwards within this class.
        /// </summary>
        private Guid _installationID;

        #endregion Private fields

        #region Public DependencyProperties

        /// <summary>
        /// Gets or sets selected time template.
        /// </summary>
        public int SelectedTimeTemplate
        {
            get
            {
                // Index into TimeTemplates: 0 and 1 drive the rolling range calculations, and 2
                // switches to a fixed range that ValidateStartDate only checks.
                return (int)GetValue(SelectedTimeTemplateProperty);
            }

            set
            {
                SetValue(SelectedTimeTemplateProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets fixisselected.
        /// </summary>
        public bool FixIsSelected
        {
            get
            {
                // Within this class it is written only by SelectedTimeTemplateChanged, which sets
                // it true exactly when SelectedTimeTemplate is 2.
                return (bool)GetValue(FixIsSelectedProperty);
            }

            set
            {
                SetValue(FixIsSelectedProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets Number.
        /// </summary>
        public int SelectedNumberIndex
        {
            get
            {
                // Zero-based position in Numbers, so every range calculation uses this value plus
                // one as its count of units; for example 0 means one unit and 11 means twelve.
                return (int)GetValue(SelectedNumberIndexProperty);
            }

            set
            {
                SetValue(SelectedNumberIndexProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets selectedperiod.
        /// </summary>
        public int SelectedPeriod
        {
            get
            {
                // Index into Period, following the fill order in AddPeriod from minutes (0) up to
                // months (4); any other value leaves Numbers empty.
                return (int)GetValue(SelectedPeriodProperty);
            }

            set
            {
                SetValue(SelectedPeriodProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets start time.
        /// </summary>
        public DateTime StartTime
        {
            get
            {
                // For templates 0 and 1 this is recomputed by both range methods; for template 2
                // it is only corrected by ValidateStartDate.
                return (DateTime)GetValue(StartTimeProperty);
            }

            set
            {
                SetValue(StartTimeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets end time.
        /// </summary>
        public DateTime EndTime
        {
            get
            {
                // For template 0 it is aligned to the start of the current period unit, and for
                // template 1 it is the current minute; template 2 leaves it as it is.
                return (DateTime)GetValue(EndTimeProperty);
            }

            set
            {
                SetValue(EndTimeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets enable minutes.
        /// </summary>
        public bool EnableMinutes
        {
            get
            {
                // Starts true; ValidateIntervall clears it for ranges of four months or more, and
                // ValidateStartDate clears it for starts older than three months.
                return (bool)GetValue(EnableMinutesProperty);
            }

            set
            {
                SetValue(EnableMinutesProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets selected intervall.
        /// </summary>
        public NewQueryViewModel.Period SelectedIntervall
        {
            get
            {
                // Resolution of the range; ValidateIntervall and ValidateStartDate coarsen it to
                // HOURS or DAYS for long ranges, and every change recomputes the times through
                // SelectedIntervallChanged.
                return (NewQueryViewModel.Period)GetValue(SelectedIntervallProperty);
            }

            set
            {
                SetValue(SelectedIntervallProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets enable hours.
        /// </summary>
        public bool EnableHours
        {
            get
            {
                // Starts true; it is cleared for ranges of seven months or more and for starts
                // older than six months.
                return (bool)GetValue(EnableHoursProperty);
            }

            set
            {
                SetValue(EnableHoursProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets expert mode modified.
        /// </summary>
        public bool ExpertModeModified
        {
            get
            {
                // While AverageIsChecked is set or a non-empty math sign is selected, any change
                // of this flag is answered by CheckExpertMode setting it back to true.
                return (bool)GetValue(ExpertModeModifiedProperty);
            }

            set
            {
                SetValue(ExpertModeModifiedProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets Selected math sign.
        /// </summary>
        public int SelectedMathSign
        {
            get
            {
                // Index into MathSigns, where 0 is the empty entry and 5 the between entry.
                return (int)GetValue(SelectedMathSignProperty);
            }

            set
            {
                SetValue(SelectedMathSignProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets average is checked.
        /// </summary>
        public bool AverageIsChecked
        {
            get
            {
                // Read only by CheckExpertMode; changing it does not run a callback of its own.
                return (bool)GetValue(AverageIsCheckedProperty);
            }

            set
            {
                SetValue(AverageIsCheckedProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets enable between.
        /// </summary>
        public bool EnableBetween
        {
            get
            {
                // True only while SelectedMathSign is 5, the between entry.
                return (bool)GetValue(EnableBetweenProperty);
            }

            set
            {
                SetValue(EnableBetweenProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets math number.
        /// </summary>
        public string MathNumber
        {
            get
            {
                // Registered default is the text "0"; SelectedMathSignChanged replaces it with an
                // empty string when the empty sign is selected.
                return (string)GetValue(MathNumberProperty);
            }

            set
            {
                SetValue(MathNumberProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets enable math sign count.
        /// </summary>
        public bool EnableMathSignCount
        {
            get
            {
                // Starts false, matching the default SelectedMathSign of 0; after a sign change it
                // is true for every entry except position 0.
                return (bool)GetValue(EnableMathSignCountProperty);
            }

            set
            {
                SetValue(EnableMathSignCountProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets math sign count between.
        /// </summary>
        public string MathSignCountBetween
        {
            get
            {
                return (string)GetValue(MathSignCountBetweenProperty);
            }

            set
            {
                SetValue(MathSignCountBetweenProperty, value);
            }
        }

        #endregion Public DependencyProperties

        #region Public Dependencyproperty

        /// <summary>
        /// The default of 0 equals the initial value, so the callback does not run at construction;
        /// WPF invokes it only when the effective value changes.
        /// </summary>
        public static readonly DependencyProperty SelectedTimeTemplateProperty =
         DependencyProperty.Register("SelectedTimeTemplate",
                                       typeof(int),
                                       typeof(ExportVaToReportViewModel),
                                       new UIPropertyMetadata(0, OnTimeTemplateChanged));

        public static readonly DependencyProperty FixIsSelectedProperty =
                 DependencyProperty.Register("FixIsSelected",
                                               typeof(bool),
                                               typeof(ExportVaToReportViewModel),
                                               new UIPropertyMetadata(false));

        public static readonly DependencyProperty SelectedNumberIndexProperty =
                        DependencyProperty.Register("SelectedNumberIndex",
                                                      typeof(int),
                                                      typeof(ExportVaToReportViewModel),
                                                      new UIPropertyMetadata(0, OnNumberChanged));

        public static readonly DependencyProperty SelectedPeriodProperty =
                               DependencyProperty.Register("SelectedPeriod",
                                                             typeof(int),
                                                             typeof(ExportVaToReportViewModel),
                                                             new UIPropertyMetadata(0, OnPeriodChanged));

        /// <summary>
        /// DateTime.Now here is evaluated once, when the class's static fields are initialised, so
        /// every instance starts with that same moment until a callback recomputes the times.
        /// </summary>
        public static readonly DependencyProperty StartTimeProperty =
               DependencyProperty.Register("StartTime",
                                             typeof(DateTime),
                                             typeof(ExportVaToReportViewModel),
                                             new UIPropertyMetadata(DateTime.Now));

        public static readonly DependencyProperty EndTimeProperty =
                      DependencyProperty.Register("EndTime",
                                                    typeof(DateTime),
                                                    typeof(ExportVaToReportViewModel),
                                                    new UIPropertyMetadata(DateTime.Now));

        public static readonly DependencyProperty EnableMinutesProperty =
                             DependencyProperty.Register("EnableMinutes",
                                                           typeof(bool),
                                                           typeof(ExportVaToReportViewModel),
                                                           new UIPropertyMetadata(true));

        /// <summary>
        /// Starts at MINUTES, the finest resolution, which the two validation methods may later
        /// replace.
        /// </summary>
        public static readonly DependencyProperty SelectedIntervallProperty =
                             DependencyProperty.Register("SelectedIntervall",
                                                           typeof(NewQueryViewModel.Period),
                                                           typeof(ExportVaToReportViewModel),
                                                           new UIPropertyMetadata(NewQueryViewModel.Period.MINUTES, OnSelectedIntervallChanged));

        public static readonly DependencyProperty EnableHoursProperty =
                      DependencyProperty.Register("EnableHours",
                                                    typeof(bool),
                                                    typeof(ExportVaToReportViewModel),
                                                    new UIPropertyMetadata(true));

        public static readonly DependencyProperty ExpertModeModifiedProperty =
          DependencyProperty.Register("ExpertModeModified",
                                        typeof(bool),
                                        typeof(ExportVaToReportViewModel),
                                        new UIPropertyMetadata(false, OnExpertModeChanged));

        public static readonly DependencyProperty SelectedMathSignProperty =
                             DependencyProperty.Register("SelectedMathSign",
                                                           typeof(int),
                                                           typeof(ExportVaToReportViewModel),
                                                           new UIPropertyMetadata(0, OnPropertyChangedSelectedMathSign));

        public static readonly DependencyProperty AverageIsCheckedProperty =
                               DependencyProperty.Register("AverageIsChecked",
                                                             typeof(bool),
                                                             typeof(ExportVaToReportViewModel),
                                                             new UIPropertyMetadata(false));

        public static readonly DependencyProperty EnableBetweenProperty =
                             DependencyProperty.Register("EnableBetween",
                                                           typeof(bool),
                                                           typeof(ExportVaToReportViewModel),
                                                           new UIPropertyMetadata(false));

        public static readonly DependencyProperty MathNumberProperty =
                      DependencyProperty.Register("MathNumber",
                                                    typeof(string),
                                                    typeof(ExportVaToReportViewModel),
                                                    new UIPropertyMetadata("0"));

        public static readonly DependencyProperty EnableMathSignCountProperty =
                      DependencyProperty.Register("EnableMathSignCount",
                                                    typeof(bool),
                                                    typeof(ExportVaToReportViewModel),
                                                    new UIPropertyMetadata(false));

        public static readonly DependencyProperty MathSignCountBetweenProperty =
                        DependencyProperty.Register("MathSignCountBetween",
                                                      typeof(string),
                                                      typeof(ExportVaToReportViewModel),
                                                      new UIPropertyMetadata("0"));

        #endregion Public Dependencyproperty

        #region public collections

        /// <summary>
        /// Gets or sets time templates.
        /// </summary>
        public ObservableCollection<string> TimeTemplates { get; protected set; }

        /// <summary>
        /// Gets or sets numbers.
        /// </summary>
        public ObservableCollection<int> Numbers { get; protected set; }

        /// <summary>
        /// Gets or sets period.
        /// </summary>
        public ObservableCollection<string> Period { get; protected set; }

        /// <summary>
        /// Gets or sets math signs.
        /// </summary>
        public ObservableCollection<string> MathSigns { get; protected set; }

        #endregion public collections

        #region Dependency Events

        /// <summary>
        /// When the selected math sign is changed.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private static void OnPropertyChangedSelectedMathSign(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            // Every static callback follows this pattern: the cast yields null for any other
            // DependencyObject, and the change is then ignored.
            ExportVaToReportViewModel viewModel = source as ExportVaToReportViewModel;

            if (viewModel != null)
            {
                viewModel.SelectedMathSignChanged();
            }
        }

        /// <summary>
        /// Expert mode changed.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private static void OnExpertModeChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ExportVaToReportViewModel lightModeViewModel = source as ExportVaToReportViewModel;

            if (lightModeViewModel != null)
            {
                // This also runs for changes that CheckExpertMode itself makes; setting the flag
                // to true when it is already true is not a change, so the recursion stops after
                // one step.
                lightModeViewModel.CheckExpertMode();
            }
        }

        /// <summary>
        /// Selected intervall changed.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private static void OnSelectedIntervallChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ExportVaToReportViewModel viewModel = source as ExportVaToReportViewModel;

            if (viewModel != null)
            {
                // Reached both from the view and from ValidateIntervall and ValidateStartDate,
                // which set SelectedIntervall while they adjust the Enable flags.
                viewModel.SelectedIntervallChanged();
            }
        }

        /// <summary>
        /// Selected time template changed.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private static void OnTimeTemplateChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ExportVaToReportViewModel viewModel = source as ExportVaToReportViewModel;

            if (viewModel != null)
            {
                viewModel.SelectedTimeTemplateChanged();
            }
        }

        /// <summary>
        /// Number changed.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private static void OnNumberChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ExportVaToReportViewModel viewModel = source as ExportVaToReportViewModel;

            if (viewModel != null)
            {
                // Only the Enable flags and the interval are revalidated here; StartTime and
                // EndTime are recomputed only if this changes SelectedIntervall.
                viewModel.ValidateIntervall();
            }
        }

        /// <summary>
        /// Period changed.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private static void OnPeriodChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ExportVaToReportViewModel viewModel = source as ExportVaToReportViewModel;

            if (viewModel != null)
            {
                // The count list is rebuilt first, so SelectedNumberIndex is brought within the
                // new list before ValidateIntervall reads it.
                viewModel.AddNumbers();
                viewModel.ValidateIntervall();
            }
        }

        #endregion Dependency Events

        #region Constructor

        /// <summary>
        /// initializes export view model.
        /// </summary>
        /// <param name="installationId"></param>
        public ExportVaToReportViewModel(Guid installationId)
        {
            this._installationID = installationId;
            // Each collection is created before its fill method runs, because those methods add
            // straight to the property.
            this.TimeTemplates = new ObservableCollection<string>();
            this.AddTimeTemplates();
            this.Numbers = new ObservableCollection<int>();
            // Runs while SelectedPeriod still has its default of 0, so Numbers starts with the 59
            // minute counts from 1 to 59.
            this.AddNumbers();
            this.Period = new ObservableCollection<string>();
            this.AddPeriod();
            this.MathSigns = new ObservableCollection<string>();
            this.AddMathSigns();
        }

        #endregion Constructor

        #region Dependency Methods

        /// <summary>
        /// Selected time template changed.
        /// </summary>
        private void SelectedTimeTemplateChanged()
        {
            // Template 2 is a fixed range, so the current StartTime and EndTime are kept and only
            // checked; the other templates reset the interval limits and then recompute both times
            // below.
            if (this.SelectedTimeTemplate == 2)
            {
                this.FixIsSelected = true;
                this.ValidateStartDate();
            }
            else
            {
                this.FixIsSelected = false;
                this.ValidateIntervall();
            }

            // Only the seconds are stepped back here, so the milliseconds of DateTime.Now stay in
            // the value.
            var time = DateTime.Now;

            //remove the seconds
            while (time.Second != 0)
            {
                // Takes at most 59 one-second steps, and the minute never changes because the loop
                // stops at second 0.
                time = time.AddSeconds(-1);
            }

            // Template 0 aligns the end to the start of the current period unit and counts whole
            // units back from it; for the minute period the end is the current minute.
            if (this.SelectedTimeTemplate == 0)
            {
                if (this.SelectedPeriod == 0)
                {
                    this.EndTime = time;
                    // For example, at 10:23:45 with index 4 the range runs from 10:18 to 10:23,
                    // with the leftover milliseconds kept.
                    this.StartTime = time.AddMinutes(-Convert.ToInt32(this.SelectedNumberIndex + 1));
                }
                else if (this.SelectedPeriod == 1)
                {
                    // Stepping back a minute at a time lands on the top of the current hour; at
                    // 10:23 with index 1 the range runs from 08:00 to 10:00.
                    while (time.Minute != 0)
                    {
                        time = time.AddMinutes(-1);
                    }

                    this.StartTime = time.AddHours(-Convert.ToInt32(this.SelectedNumberIndex + 1));
                    this.EndTime = time;
                }
                else if (this.SelectedPeriod == 2)
                {
                    while (time.Minute != 0)
                    {
                        time = time.AddMinutes(-1);
                    }
                    // After the minutes and hours are cleared, time is today's midnight, so index
                    // 0 gives yesterday midnight to today midnight.
                    while (time.Hour != 0)
                    {
                        time = time.AddHours(-1);
                    }

                    this.StartTime = time.AddDays(-Convert.ToInt32(this.SelectedNumberIndex + 1));
                    this.EndTime = time;
                }
                else if (this.SelectedPeriod == 3)
                {
                    while (time.Minute != 0)
                    {
                        time = time.AddMinutes(-1);
                    }
                    while (time.Hour != 0)
                    {
                        time = time.AddHours(-1);
                    }
                    // Steps back to the most recent Sunday at midnight, which is today if today is
                    // a Sunday; index 1 then spans the 14 days before that Sunday.
                    while (time.DayOfWeek != DayOfWeek.Sunday)
                    {
                        time = time.AddDays(-1);
                    }

                    this.StartTime = time.AddDays(-(Convert.ToInt32(this.SelectedNumberIndex + 1) * 7));
                    this.EndTime = time;
                }
                else if (this.SelectedPeriod == 4)
                {
                    while (time.Minute != 0)
                    {
                        time = time.AddMinutes(-1);
                    }

                    while (time.Hour != 0)
                    {
                        time = time.AddHours(-1);
                    }

                    // Stepping back a day at a time while the month still equals the current one
                    // ends at midnight of the last day of the previous month; from 15 March this
                    // stops on the last day of February.
                    while (time.Month == DateTime.Now.Month)
                    {
                        time = time.AddDays(-1);
                    }

                    this.EndTime = time;
                    // The start counts whole months back from that end and then moves one day
                    // forward; with an end of 28 February at midnight and index 0, AddMonths gives
                    // 28 January and the start becomes 29 January.
                    time = time.AddMonths(-Convert.ToInt32(this.SelectedNumberIndex + 1));
                    this.StartTime = time.AddDays(1);
                }
            }
            else if (this.SelectedTimeTemplate == 1)
            {
                // Template 1 keeps the current minute as the end without aligning it to the period
                // unit; weeks count 7 days each, and months use AddMonths.
                if (this.SelectedPeriod == 0)
                {
                    this.StartTime = time.AddMinutes(-Convert.ToInt32(this.SelectedNumberIndex + 1));
                }
                else if (this.SelectedPeriod == 1)
                {
                    this.StartTime = time.AddHours(-Convert.ToInt32(this.SelectedNumberIndex + 1));
                }
                else if (this.SelectedPeriod == 2)
                {
                    this.StartTime = time.AddDays(-Convert.ToInt32(this.SelectedNumberIndex + 1));
                }
                else if (this.SelectedPeriod == 3)
                {
                    this.StartTime = time.AddDays(-Convert.ToInt32(this.SelectedNumberIndex + 1) * 7);
                }
                else if (this.SelectedPeriod == 4)
                {
                    this.StartTime = time.AddMonths(-Convert.ToInt32(this.SelectedNumberIndex + 1));
                }

                // Set for every period value, even when no StartTime branch matched.
                this.EndTime = time;
            }
        }

        /// <summary>
        /// Add template items.
        /// </summary>
        private void AddTimeTemplates()
        {
            // The fill order defines the SelectedTimeTemplate values: the first entry is 0, the
            // second 1 and the third, the fixed interval, 2.
            this.TimeTemplates.Add(Resource1.CountingNewScenario_TimeLast);
            this.TimeTemplates.Add(Resource1.CountingNewScenario_FromNow);
            this.TimeTemplates.Add(Resource1.CountingNewTemplateScenario_FixIntervall);
        }

        /// <summary>
        /// Add number collection.
        /// </summary>
        private void AddNumbers()
        {
            // Captured before Clear so that the previous selection can be restored when it still
            // exists in the new list.
            int tmpIndex = this.SelectedNumberIndex;

            this.Numbers.Clear();
            // Each period gets counts from 1 to one less than its loop bound: 59 minutes, 24
            // hours, 31 days, 4 weeks or 12 months.
            if (this.SelectedPeriod == 0)
            {
                for (int i = 1; i < 60; i++)
                {
                    this.Numbers.Add(i);
                }
            }
            else if (this.SelectedPeriod == 1)
            {
                for (int i = 1; i < 25; i++)
                {
                    this.Numbers.Add(i);
                }
            }
            else if (this.SelectedPeriod == 2)
            {
                for (int i = 1; i < 32; i++)
                {
                    this.Numbers.Add(i);
                }
            }
            else if (this.SelectedPeriod == 3)
            {
                for (int i = 1; i < 5; i++)
                {
                    this.Numbers.Add(i);
                }
            }
            else if (this.SelectedPeriod == 4)
            {
                for (int i = 1; i < 13; i++)
                {
                    this.Numbers.Add(i);
                }
            }

            // For example, index 40 (41 minutes) is reset to 0 when the period changes to hours,
            // which have only 24 entries, while index 10 is kept; with an unknown period the list
            // is empty and the index becomes 0.
            if (tmpIndex >= this.Numbers.Count)
            {
                // Writing the index runs OnNumberChanged only if the value actually changes.
                this.SelectedNumberIndex = 0;
            }
            else
            {
                this.SelectedNumberIndex = tmpIndex;
            }
        }

        /// <summary>
        /// Check whether the intervall is only for current data.
        /// </summary>
        private void ValidateIntervall()
        {
            // Both flags are reset first, so only the months period can leave either of them
            // disabled.
            this.EnableHours = true;
            this.EnableMinutes = true;
            if (this.SelectedPeriod == 4)
            {
                // Index 3 or more means at least four months; minute resolution is switched off
                // and the interval becomes HOURS whatever it was before, which reruns
                // SelectedIntervallChanged.
                if (this.SelectedNumberIndex > 2)
                {
                    this.EnableMinutes = false;
                    this.SelectedIntervall = NewQueryViewModel.Period.HOURS;
                }

                // Index 6 or more means seven months or more; hours are switched off too, and the
                // HOURS just set is overridden with DAYS.
                if (this.SelectedNumberIndex > 5)
                {
                    this.EnableHours = false;
                    this.SelectedIntervall = NewQueryViewModel.Period.DAYS;
                }
            }
        }

        /// <summary>
        /// Add Period items.
        /// </summary>
        private void AddPeriod()
        {
            // The fill order defines SelectedPeriod: 0 minutes, 1 hours, 2 days, 3 weeks and 4
            // months, matching the branches in AddNumbers and in both range calculations.
            this.Period.Add(Resource1.CountingNewScenario_Minutes);
            this.Period.Add(Resource1.CountingNewScenario_Hours);
            this.Period.Add(Resource1.CountingNewScenario_Days);
            this.Period.Add(Resource1.CountingNewScenario_Weeks);
            this.Period.Add(Resource1.CountingNewScenario_Months);
        }

        /// <summary>
        /// Selected intervall changed.
        /// </summary>
        private void SelectedIntervallChanged()
        {
            // The branches mirror those of SelectedTimeTemplateChanged; the one difference is the
            // extra millisecond loop before the seconds.
            var time = DateTime.Now;

            //remove the seconds and milliseconds
            while (time.Millisecond != 0)
            {
                // Steps back one millisecond at a time until the Millisecond component is 0,
                // taking at most 999 steps.
                time = time.AddMilliseconds(-1);
            }

            while (time.Second != 0)
            {
                time = time.AddSeconds(-1);
            }

            // Templates 0 and 1 give the same ranges as in SelectedTimeTemplateChanged, and
            // template 2 leaves the fixed times untouched.
            if (this.SelectedTimeTemplate == 0)
            {
                if (this.SelectedPeriod == 0)
                {
                    this.EndTime = time;
                    this.StartTime = time.AddMinutes(-Convert.ToInt32(this.SelectedNumberIndex + 1));
                }
                else if (this.SelectedPeriod == 1)
                {
                    while (time.Minute != 0)
                    {
                        time = time.AddMinutes(-1);
                    }

                    this.StartTime = time.AddHours(-Convert.ToInt32(this.SelectedNumberIndex + 1));
                    this.EndTime = time;
                }
                else if (this.SelectedPeriod == 2)
                {
                    while (time.Minute != 0)
                    {
                        time = time.AddMinutes(-1);
                    }

                    while (time.Hour != 0)
                    {
                        time = time.AddHours(-1);
                    }

                    this.StartTime = time.AddDays(-Convert.ToInt32(this.SelectedNumberIndex + 1));
                    this.EndTime = time;
                }
                else if (this.SelectedPeriod == 3)
                {
                    while (time.Minute != 0)
                    {
                        time = time.AddMinutes(-1);
                    }

                    while (time.Hour != 0)
                    {
                        time = time.AddHours(-1);
                    }

                    while (time.DayOfWeek != DayOfWeek.Sunday)
                    {
                        time = time.AddDays(-1);
                    }

                    this.StartTime = time.AddDays(-(Convert.ToInt32(this.SelectedNumberIndex + 1) * 7));
                    this.EndTime = time;
                }
                else if (this.SelectedPeriod == 4)
                {
                    while (time.Minute != 0)
                    {
                        time = time.AddMinutes(-1);
                    }

                    while (time.Hour != 0)
                    {
                        time = time.AddHours(-1);
                    }

                    // The same month stepping as in SelectedTimeTemplateChanged, ending at
                    // midnight of the previous month's last day.
                    while (time.Month == DateTime.Now.Month)
                    {
                        time = time.AddDays(-1);
                    }

                    this.EndTime = time;
                    time = time.AddMonths(-Convert.ToInt32(this.SelectedNumberIndex + 1));
                    this.StartTime = time.AddDays(1);
                }
            }
            else if (this.SelectedTimeTemplate == 1)
            {
                if (this.SelectedPeriod == 0)
                {
                    this.StartTime = time.AddMinutes(-Convert.ToInt32(this.SelectedNumberIndex + 1));
                }
                else if (this.SelectedPeriod == 1)
                {
                    this.StartTime = time.AddHours(-Convert.ToInt32(this.SelectedNumberIndex + 1));
                }
                else if (this.SelectedPeriod == 2)
                {
                    this.StartTime = time.AddDays(-Convert.ToInt32(this.SelectedNumberIndex + 1));
                }
                else if (this.SelectedPeriod == 3)
                {
                    this.StartTime = time.AddDays(-Convert.ToInt32(this.SelectedNumberIndex + 1) * 7);
                }
                else if (this.SelectedPeriod == 4)
                {
                    this.StartTime = time.AddMonths(-Convert.ToInt32(this.SelectedNumberIndex + 1));
                }

                this.EndTime = time;
            }
        }

        /// <summary>
        /// Check whether we are in experter mode or not.
        /// </summary>
        private void CheckExpertMode()
        {
            // Only ever sets the flag; nothing in this class sets it back to false.
            if (this.AverageIsChecked || this.SelectedMathSign != 0)
            {
                this.ExpertModeModified = true;
            }
        }

        /// <summary>
        /// Add math signs.
        /// </summary>
        private void AddMathSigns()
        {
            // The empty string at position 0 stands for no comparison, and the between entry at
            // position 5 is the one SelectedMathSignChanged checks.
            this.MathSigns.Add(string.Empty);
            this.MathSigns.Add(Resource1.NewQueryViewModel_MathLess);
            this.MathSigns.Add(Resource1.NewQueryViewModel_MathLessEqual);
            this.MathSigns.Add(Resource1.NewQueryViewModel_MathGreater);
            this.MathSigns.Add(Resource1.NewQueryViewModel_MathGreatherEqual);
            this.MathSigns.Add(Resource1.NewQueryViewModel_Between);
        }

        /// <summary>
        /// Check math sign changed.
        /// </summary>
        private void SelectedMathSignChanged()
        {
            // Position 5 is the between entry, which enables the second bound input.
            if (this.SelectedMathSign == 5)
            {
                this.EnableBetween = true;
            }
            else
            {
                this.EnableBetween = false;
            }

            // Position 0, the empty entry, clears MathNumber and disables the count input; any
            // other sign enables the input without changing MathNumber.
            if (this.SelectedMathSign == 0)
            {
                this.MathNumber = string.Empty;
                this.EnableMathSignCount = false;
            }
            else
            {
                this.EnableMathSignCount = true;
            }
        }

        /// <summary>
        /// Validate start date.
        /// </summary>
        private void ValidateStartDate()
        {
            // A start after the end is reported and replaced by one hour before the end, so the
            // checks below always see a start no later than the end.
            if (this.StartTime > this.EndTime)
            {
                VmsDialogs.ShowInfo(Resource1.NewQueryViewModel_InvalidEnddate, string.Empty);
                this.StartTime = this.EndTime.AddHours(-1);
            }

           
            // A start in the past but within the last three months re-enables both resolutions; a
            // start in the future skips this and leaves the flags as they were.
            if (DateTime.Now > this.StartTime)
            {
                if(this.StartTime > DateTime.Now.AddMonths(-3))
                {
                    this.EnableMinutes = true;
                    this.EnableHours = true;
                }
            }

            // The two age checks run in this order, so a start older than six months first has
            // MINUTES coarsened to HOURS and then HOURS to DAYS; for example, a start seven months
            // back with MINUTES ends with DAYS.
            if (this.StartTime < DateTime.Now.AddMonths(-3))
            {
                this.EnableMinutes = false;
                this.EnableHours = true;

                // Only MINUTES is replaced, so an interval already set to DAYS stays.
                if(this.SelectedIntervall == NewQueryViewModel.Period.MINUTES)
                {
                    this.SelectedIntervall = NewQueryViewModel.Period.HOURS;
                }
            }

            if (this.StartTime < DateTime.Now.AddMonths(-6))
            {
                this.EnableMinutes = false;
                this.EnableHours = false;

                // Only HOURS is replaced here; DAYS stays, and MINUTES cannot remain because the
                // block above has already converted it.
                if (this.SelectedIntervall == NewQueryViewModel.Period.HOURS)
                {
                    this.SelectedIntervall = NewQueryViewModel.Period.DAYS;
                }
            }
        }


        #endregion Method
    }
}
