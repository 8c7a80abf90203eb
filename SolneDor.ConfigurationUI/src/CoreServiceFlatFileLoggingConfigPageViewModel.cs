/*
 * Edits the flat file logging settings of a CoreService entity: a summary log and an alarm log,
 * each held in dependency properties the page binds to. UpdateViewModel copies the entity's
 * FlatFileLoggingSummary and FlatFileLoggingAlarm into those properties, DataValid checks them,
 * and UpdateEntity writes them back, so UpdateViewModel has to run before UpdateEntity. The page
 * can also build a summary log on demand. A chosen start and end time of day become a window
 * ending no later than now, and the SummaryManualCreation command sends that window to the core
 * service on a background task, reporting the outcome through dialogs on the UI thread.
 */
namespace SolneDor.ConfigurationUI
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Windows;

    using SolneDor.Base;
    using SolneDor.BusinessLogic;
    using SolneDor.BusinessLogic.HeavyweightEntities;
    using SolneDor.Controls;
    using SolneDor.Controls.ViewModels;
    using SolneDor.Controls.ViewModels.Configuration;
    using SolneDor.TextResources;

    public partial class CoreServiceFlatFileLoggingConfigPageViewModel : ConfigPageViewModel
    {
        private static ILogger Log = LoggerFactory.GetLogger(typeof(CoreServiceFlatFileLoggingConfigPageViewModel));

        /// <summary>
        /// Builds a new list of the four separator captions from resources on every read, in the
        /// order default, semicolon, comma, tabulator.
        /// </summary>
        public List<string> SummaryLogSeparatorItems
        {
            get
            {
                return new List<string>() {
                    Resource1.Configuration_CoreService_Separator_Default,
                    Resource1.Configuration_CoreService_Separator_Semicolon,
                    Resource1.Configuration_CoreService_Separator_Comma,
                    Resource1.Configuration_CoreService_Separator_Tabulator
                };
            }
        }

        public bool SummaryLogEnabled { get { return (bool)GetValue(SummaryLogEnabledProperty); } set { SetValue(SummaryLogEnabledProperty, value); } }
        public string SummaryLogLocation { get { return (string)GetValue(SummaryLogLocationProperty); } set { SetValue(SummaryLogLocationProperty, value); } }
        public int SummaryLogSeparator { get { return (int)GetValue(SummaryLogSeparatorProperty); } set { SetValue(SummaryLogSeparatorProperty, value); } }
        public bool SummaryLogSeparatorFlag { get { return (bool)GetValue(SummaryLogSeparatorFlagProperty); } set { SetValue(SummaryLogSeparatorFlagProperty, value); } }
        public string SummaryLogPrefix { get { return (string)GetValue(SummaryLogPrefixProperty); } set { SetValue(SummaryLogPrefixProperty, value); } }
        public string SummaryLogFileExtension { get { return (string)GetValue(SummaryLogFileExtensionProperty); } set { SetValue(SummaryLogFileExtensionProperty, value); } }
        public string SummaryLogPostfix { get { return (string)GetValue(SummaryLogPostfixProperty); } set { SetValue(SummaryLogPostfixProperty, value); } }
        public int SummaryLogNumberOfFiles { get { return (int)GetValue(SummaryLogNumberOfFilesProperty); } set { SetValue(SummaryLogNumberOfFilesProperty, value); } }
        public DateTime SummaryManualStartTime { get { return (DateTime)GetValue(SummaryManualStartTimeProperty); } set { SetValue(SummaryManualStartTimeProperty, value); } }
        public DateTime SummaryManualStartDate { get { return (DateTime)GetValue(SummaryManualStartDateProperty); } set { SetValue(SummaryManualStartDateProperty, value); } }
        public DateTime SummaryManualEndTime { get { return (DateTime)GetValue(SummaryManualEndTimeProperty); } set { SetValue(SummaryManualEndTimeProperty, value); } }
        public DateTime SummaryManualEndDate { get { return (DateTime)GetValue(SummaryManualEndDateProperty); } set { SetValue(SummaryManualEndDateProperty, value); } }
        public bool AlarmLogEnabled { get { return (bool)GetValue(AlarmLogEnabledProperty); } set { SetValue(AlarmLogEnabledProperty, value); } }
        public string AlarmLogLocationDraft { get { return (string)GetValue(AlarmLogLocationDraftProperty); } set { SetValue(AlarmLogLocationDraftProperty, value); } }
        public string AlarmLogLocationOutbox { get { return (string)GetValue(AlarmLogLocationOutboxProperty); } set { SetValue(AlarmLogLocationOutboxProperty, value); } }
        public int AlarmLogNumberOfFiles { get { return (int)GetValue(AlarmLogNumberOfFilesProperty); } set { SetValue(AlarmLogNumberOfFilesProperty, value); } }
        public string AlarmLogFileExtension { get { return (string)GetValue(AlarmLogFileExtensionProperty); } set { SetValue(AlarmLogFileExtensionProperty, value); } }
        public RelayCommand SummaryManualCreation { get; private set; }

        /// <summary>
        /// Every setting of both logs shares OnPagePropertyChanged as its change callback; the four
        /// manual start and end properties below are registered differently.
        /// </summary>
        public static readonly DependencyProperty SummaryLogEnabledProperty = DependencyProperty.Register("SummaryLogEnabled", typeof(bool), typeof(CoreServiceFlatFileLoggingConfigPageViewModel), new UIPropertyMetadata(false, OnPagePropertyChanged));
        public static readonly DependencyProperty SummaryLogLocationProperty = DependencyProperty.Register("SummaryLogLocation", typeof(string), typeof(CoreServiceFlatFileLoggingConfigPageViewModel), new UIPropertyMetadata(string.Empty, OnPagePropertyChanged));
        public static readonly DependencyProperty SummaryLogPrefixProperty = DependencyProperty.Register("SummaryLogPrefix", typeof(string), typeof(CoreServiceFlatFileLoggingConfigPageViewModel), new UIPropertyMetadata(string.Empty, OnPagePropertyChanged));
        public static readonly DependencyProperty SummaryLogPostfixProperty = DependencyProperty.Register("SummaryLogPostfix", typeof(string), typeof(CoreServiceFlatFileLoggingConfigPageViewModel), new UIPropertyMetadata(string.Empty, OnPagePropertyChanged));
        public static readonly DependencyProperty SummaryLogNumberOfFilesProperty = DependencyProperty.Register("SummaryLogNumberOfFiles", typeof(int), typeof(CoreServiceFlatFileLoggingConfigPageViewModel), new UIPropertyMetadata(0, OnPagePropertyChanged));
        public static readonly DependencyProperty SummaryLogFileExtensionProperty = DependencyProperty.Register("SummaryLogFileExtension", typeof(string), typeof(CoreServiceFlatFileLoggingConfigPageViewModel), new UIPropertyMetadata(string.Empty, OnPagePropertyChanged));
        public static readonly DependencyProperty SummaryLogSeparatorProperty = DependencyProperty.Register("SummaryLogSeparator", typeof(int), typeof(CoreServiceFlatFileLoggingConfigPageViewModel), new UIPropertyMetadata(0, OnPagePropertyChanged));
        public static readonly DependencyProperty SummaryLogSeparatorFlagProperty = DependencyProperty.Register("SummaryLogSeparatorFlag", typeof(bool), typeof(CoreServiceFlatFileLoggingConfigPageViewModel), new UIPropertyMetadata(false, OnPagePropertyChanged));
        /// <summary>
        /// The defaults DateTime.Now.Date and DateTime.Now are read once, when the type's static
        /// fields are initialized, so every instance starts from the moment the class was first
        /// used, not from when the page opened. A change to either time property runs its own
        /// callback, which recomputes the matching date property; the two date properties have no
        /// callback at all.
        /// </summary>
        public static readonly DependencyProperty SummaryManualStartTimeProperty = DependencyProperty.Register("SummaryManualStartTime", typeof(DateTime), typeof(CoreServiceFlatFileLoggingConfigPageViewModel), new UIPropertyMetadata(DateTime.Now.Date, OnSummaryManualStartDateChanged));
        public static readonly DependencyProperty SummaryManualStartDateProperty = DependencyProperty.Register("SummaryManualStartDate", typeof(DateTime), typeof(CoreServiceFlatFileLoggingConfigPageViewModel));
        public static readonly DependencyProperty SummaryManualEndTimeProperty = DependencyProperty.Register("SummaryManualEndTime", typeof(DateTime), typeof(CoreServiceFlatFileLoggingConfigPageViewModel), new UIPropertyMetadata(DateTime.Now, OnSummaryManualEndDateChanged));
        public static readonly DependencyProperty SummaryManualEndDateProperty = DependencyProperty.Register("SummaryManualEndDate", typeof(DateTime), typeof(CoreServiceFlatFileLoggingConfigPageViewModel));

        public static readonly DependencyProperty AlarmLogEnabledProperty = DependencyProperty.Register("AlarmLogEnabled", typeof(bool), typeof(CoreServiceFlatFileLoggingConfigPageViewModel), new UIPropertyMetadata(false, OnPagePropertyChanged));
        public static readonly DependencyProperty AlarmLogLocationDraftProperty = DependencyProperty.Register("AlarmLogLocationDraft", typeof(string), typeof(CoreServiceFlatFileLoggingConfigPageViewModel), new UIPropertyMetadata(string.Empty, OnPagePropertyChanged));
        public static readonly DependencyProperty AlarmLogLocationOutboxProperty = DependencyProperty.Register("AlarmLogLocationOutbox", typeof(string), typeof(CoreServiceFlatFileLoggingConfigPageViewModel), new UIPropertyMetadata(string.Empty, OnPagePropertyChanged));
        public static readonly DependencyProperty AlarmLogNumberOfFilesProperty = DependencyProperty.Register("AlarmLogNumberOfFiles", typeof(int), typeof(CoreServiceFlatFileLoggingConfigPageViewModel), new UIPropertyMetadata(0, OnPagePropertyChanged));
        public static readonly DependencyProperty AlarmLogFileExtensionProperty = DependencyProperty.Register("AlarmLogFileExtension", typeof(string), typeof(CoreServiceFlatFileLoggingConfigPageViewModel), new UIPropertyMetadata(string.Empty, OnPagePropertyChanged));

        /// <summary>
        /// IgnoreModified is held true for the whole setup, so the caption, command and date
        /// assignments all happen with it set. The date properties are filled explicitly because
        /// the time properties' callbacks fire only on a change, not for their defaults.
        /// </summary>
        public CoreServiceFlatFileLoggingConfigPageViewModel()
        {
            IgnoreModified = true;

            PageCaption = Resource1.Configuration_CoreService_FlatFileLogging;
            // The command discards the task returned by CreateSummaryLogAsync; the user learns the
            // outcome only from the dialogs shown by that method and its continuation.
            SummaryManualCreation = new RelayCommand(obj => { this.CreateSummaryLogAsync(); });
            UpdateManualStartDate();
            UpdateManualEndDate();

            IgnoreModified = false;
        }

        /// <summary>
        /// Registered on SummaryManualStartTime, so a new start time refreshes
        /// SummaryManualStartDate; sources of any other type are ignored.
        /// </summary>
        private static void OnSummaryManualStartDateChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = source as CoreServiceFlatFileLoggingConfigPageViewModel;
            if (viewModel != null)
                viewModel.UpdateManualStartDate();
        }

        /// <summary>
        /// Registered on SummaryManualEndTime and refreshes SummaryManualEndDate in the same way.
        /// </summary>
        private static void OnSummaryManualEndDateChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = source as CoreServiceFlatFileLoggingConfigPageViewModel;
            if (viewModel != null)
                viewModel.UpdateManualEndDate();
        }

        /// <summary>
        /// Calls the base first, then loads the entity into the properties with IgnoreModified set,
        /// so the property callbacks these assignments trigger run with the flag on. Missing
        /// summary or alarm sub-objects are created on the entity itself, which is what lets
        /// UpdateEntity write into them later without null checks.
        /// </summary>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);
            IgnoreModified = true;

            var coreService = LayerHeavyweightEntity as CoreService;
            if (coreService != null)
            {
                if (coreService.FlatFileLoggingSummary == null)
                    coreService.FlatFileLoggingSummary = new FlatFileLoggingSummary();

                if(coreService.FlatFileLoggingAlarm == null)
                    coreService.FlatFileLoggingAlarm = new FlatFileLoggingAlarm();

                this.SummaryLogEnabled = coreService.FlatFileLoggingSummary.Enabled;
                this.SummaryLogLocation = coreService.FlatFileLoggingSummary.Location;
                this.SummaryLogPrefix = coreService.FlatFileLoggingSummary.Prefix;
                this.SummaryLogPostfix = coreService.FlatFileLoggingSummary.Postfix;
                this.SummaryLogNumberOfFiles = coreService.FlatFileLoggingSummary.NumberOfFiles;
                this.SummaryLogFileExtension = coreService.FlatFileLoggingSummary.FileExtension;
                this.SummaryLogSeparator = coreService.FlatFileLoggingSummary.Separator;
                this.SummaryLogSeparatorFlag = coreService.FlatFileLoggingSummary.SeparatorFlag;
                // A stored file count of 0 or -3 is shown as 1 on the page; the entity keeps its
                // own value until UpdateEntity writes the page's 1 back.
                if(SummaryLogNumberOfFiles <= 0)
                    SummaryLogNumberOfFiles = 1;

                this.AlarmLogEnabled = coreService.FlatFileLoggingAlarm.Enabled;
                this.AlarmLogLocationDraft = coreService.FlatFileLoggingAlarm.DraftLocation;
                this.AlarmLogLocationOutbox = coreService.FlatFileLoggingAlarm.OutboxLocation;
                this.AlarmLogNumberOfFiles = coreService.FlatFileLoggingAlarm.NumberOfFiles;
                this.AlarmLogFileExtension = coreService.FlatFileLoggingAlarm.FileExtension;
                // Same lower bound of 1 for the alarm log's file count.
                if(AlarmLogNumberOfFiles <= 0)
                    AlarmLogNumberOfFiles = 1;

                IgnoreModified = false;
            }
        }

        /// <summary>
        /// Copies every page property back onto the entity's existing summary and alarm objects,
        /// without calling the base. Both sub-objects are dereferenced directly, so this relies on
        /// UpdateViewModel having replaced any null one.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            var coreService = LayerHeavyweightEntity as CoreService;
            if (coreService != null)
            {
                coreService.FlatFileLoggingSummary.Enabled = this.SummaryLogEnabled;
                coreService.FlatFileLoggingSummary.Location = this.SummaryLogLocation;
                coreService.FlatFileLoggingSummary.Prefix = this.SummaryLogPrefix;
                coreService.FlatFileLoggingSummary.Postfix = this.SummaryLogPostfix;
                coreService.FlatFileLoggingSummary.NumberOfFiles = this.SummaryLogNumberOfFiles;
                coreService.FlatFileLoggingSummary.SeparatorFlag = this.SummaryLogSeparatorFlag;
                coreService.FlatFileLoggingSummary.Separator = this.SummaryLogSeparator;
                // Trailing whitespace is trimmed before FileUtils.SanitizeFile, so spaces typed
                // after the extension never reach the stored value.
                coreService.FlatFileLoggingSummary.FileExtension = FileUtils.SanitizeFile(SummaryLogFileExtension.TrimEnd());
                
                coreService.FlatFileLoggingAlarm.Enabled = this.AlarmLogEnabled;
                coreService.FlatFileLoggingAlarm.DraftLocation = this.AlarmLogLocationDraft;
                coreService.FlatFileLoggingAlarm.OutboxLocation = this.AlarmLogLocationOutbox;
                coreService.FlatFileLoggingAlarm.NumberOfFiles = this.AlarmLogNumberOfFiles;
                // Same trimming and sanitizing as the summary extension.
                coreService.FlatFileLoggingAlarm.FileExtension = FileUtils.SanitizeFile(AlarmLogFileExtension.TrimEnd());
            }
        }

        /// <summary>
        /// Checks only the locations of logs that are switched on and returns at the first empty or
        /// whitespace-only one, in the order summary location, alarm draft, alarm outbox; the
        /// message names that field through Common_Empty. Base validation runs only when all of
        /// them pass.
        /// </summary>
        public override DataValidResult DataValid()
        {
            if (SummaryLogEnabled)
            {
                if (string.IsNullOrWhiteSpace(SummaryLogLocation))
                    return new DataValidResult(false, string.Format(Resource1.Common_Empty, Resource1.Configuration_CoreService_FlatFileLogging_Summary_Location));
            }

            if (AlarmLogEnabled)
            {
                if (string.IsNullOrWhiteSpace(AlarmLogLocationDraft))
                    return new DataValidResult(false, string.Format(Resource1.Common_Empty, Resource1.Configuration_CoreService_FlatFileLogging_Alarm_LocationDraft));

                if (string.IsNullOrWhiteSpace(AlarmLogLocationOutbox))
                    return new DataValidResult(false, string.Format(Resource1.Common_Empty, Resource1.Configuration_CoreService_FlatFileLogging_Alarm_LocationOutbox));
            }

            return base.DataValid();
        }

        /// <summary>
        /// Stores now or now minus one day, time part included, depending on whether the start time
        /// of day has already passed on the current clock.
        /// </summary>
        private void UpdateManualStartDate()
        {
            SummaryManualStartDate = GetDateFromTime(SummaryManualStartTime, DateTime.Now);
        }

        /// <summary>
        /// Same for the end time, into SummaryManualEndDate.
        /// </summary>
        private void UpdateManualEndDate()
        {
            SummaryManualEndDate = GetDateFromTime(SummaryManualEndTime, DateTime.Now);
        }

        /// <summary>
        /// Pairs each chosen time of day with the date GetDateFromTime picks, so both ends fall
        /// within the last 24 hours. At 10:00, a start of 22:00 and an end of 09:30 become
        /// yesterday 22:00 to today 09:30. A start of 08:00 and an end of 22:00 become today 08:00
        /// and yesterday 22:00, which trips the start &gt; end check.
        /// </summary>
        private Task<Error> CreateSummaryLogAsync()
        {
            var start = GetDateFromTime(SummaryManualStartTime, DateTime.Now).Date.Add(SummaryManualStartTime.TimeOfDay);
            var end = GetDateFromTime(SummaryManualEndTime, DateTime.Now).Date.Add(SummaryManualEndTime.TimeOfDay);
            if (start > end)
            {
                string caption = Resource1.Configuration_CoreService_FlatFileLogging_Summary_ManualCreate_TimeMismatch;
                string message = Environment.NewLine + Resource1.Start + "  " + start;
                message += Environment.NewLine + Resource1.End + "  " + end;
                VmsDialogs.ShowError(caption, message, null);
                // For a reversed window no request is sent; the returned task only wraps an
                // E_VMS_InvalidArgument error and is not started here.
                return new Task<Error>(() => { return new Error(ErrorCode.E_VMS_InvalidArgument); });
            }

            // The wait cursor set here is reset in CreateSummaryLogCallback, which the
            // continuation runs whether the request succeeds, fails or throws.
            DelegateUtils.SetWaitCursor();
            Task<Error> task = new Task<Error>(() => { return CreateSummaryLog(start, end); });
            // The continuation may run off the UI thread, which is why CreateSummaryLogCallback
            // checks the dispatcher before touching the cursor or dialogs.
            task.ContinueWith(CreateSummaryLogCallback);
            task.Start();
            return task;
        }

        /// <summary>
        /// Runs on a pool thread, so it reads the saved summary settings of the entity, not the page's
        /// properties: the file is named from its prefix, the time range, its postfix and extension.
        /// </summary>
        private Error CreateSummaryLog(DateTime start, DateTime end)
        {
            // The cast throws if the entity is not a CoreService; that exception faults the task
            // and reaches the user through the callback's task.Exception branch.
            var summary = ((CoreService)LayerHeavyweightEntity).FlatFileLoggingSummary;
            // Each time becomes twelve digits through yyyyMMddHHmm. With prefix "S", postfix "_x"
            // and extension ".csv", the name is "S", twelve digits, "-", twelve digits, then
            // "_x.csv".
            string filename = summary.Prefix + start.ToString("yyyyMMddHHmm") + "-" + end.ToString("yyyyMMddHHmm") + summary.Postfix + summary.FileExtension;
            return new CoreServiceAgent(LayerHeavyweightEntity.InstallationID, LayerHeavyweightEntity.ID).CreateSummaryLogfile(start, end, filename, VmsTimeout.Default);
        }

        private void CreateSummaryLogCallback(Task<Error> task)
        {
            // Off the UI thread, Invoke re-enters this method synchronously on the dispatcher's
            // thread, and the original call then returns without doing anything else.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<Task<Error>>(CreateSummaryLogCallback), task);
                return;
            }

            DelegateUtils.ResetWaitCursor();
            // task.Exception is checked first because reading Result of a faulted task would
            // rethrow. A non-OK Error is handed to the error dialog, and OK shows a success
            // message.
            if (task.Exception != null)
                VmsDialogs.ShowError(Resource1.ErrorException, string.Empty, null);
            else if (task.Result != Error.OK)
                VmsDialogs.ShowError(string.Empty, string.Empty, task.Result);
            else
                VmsDialogs.ShowInfo(Resource1.Common_Success, string.Empty);
        }

        /// <summary>
        /// Returns the threshold itself when the time of day in userInput is earlier than the
        /// threshold's, otherwise the threshold minus one day; an equal time also counts as the day
        /// before. With a threshold of 14:00, an input of 13:59 gives today, and 14:00 or 20:00
        /// gives yesterday. CreateSummaryLogAsync uses only the Date part of the result.
        /// </summary>
        private DateTime GetDateFromTime(DateTime userInput, DateTime timeThreshold)
        {
            // The user wants to retrieve logs from a user defined time on a user defined day until a user defined day and time
            // whereby the user defined times don't exceed 24 hours in that time frame.
            // If the defined time now would exceed 24 hours we need to assume that the new user selected time refers to
            // the last "calendar" day.
            if (userInput.TimeOfDay < timeThreshold.TimeOfDay)
                return timeThreshold;
            else
                return timeThreshold.AddDays(-1);
        }
    }
}
