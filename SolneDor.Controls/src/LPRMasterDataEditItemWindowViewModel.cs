/*
 * Backs a WPF window for adding, editing or viewing one license-plate master-data record of an
 * installation. Every editable value is a dependency property, and the change callbacks raise a
 * shared changed flag once the first initialization has finished. The constructor loads groups,
 * field headers and history headers, then UpdateGui pushes either the record or blank defaults
 * into the properties, depending on the current mode. Saving copies the properties into a new
 * record, asks the recognition agent whether the plate exists as the mode expects, and then
 * inserts or updates it. A locked queue of pending plates lets the same window step through
 * several records, loading the next one after each save or cancel, while worker tasks hand UI work
 * back through the dispatcher.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using System.Collections.Generic;
using SolneDor.TextResources;

namespace SolneDor.Controls
{
    /// <summary>
    /// Window positions are read from the configuration in the constructor and written back by the
    /// two overrides at the end. Everything else is state for the one record on screen plus the
    /// queue of pending plates.
    /// </summary>
    public class LPRMasterDataEditItemWindowViewModel : WindowPositioningViewModel
    {
        /// <summary>
        /// Registered without a change callback, so editing the plate text alone does not mark the
        /// record as changed. In EDIT mode the box is made read-only through
        /// LicensePlateTextBoxIsReadOnly.
        /// </summary>
        private static readonly DependencyProperty LicensePlateTextProperty =
            DependencyProperty.Register("LicensePlateText", typeof(string),
                typeof(LPRMasterDataEditItemWindowViewModel));

        private static readonly DependencyProperty LicensePlateTextBoxIsReadOnlyProperty =
            DependencyProperty.Register("LicensePlateTextBoxIsReadOnly", typeof(bool),
                typeof(LPRMasterDataEditItemWindowViewModel));

        /// <summary>
        /// All ten generic field registrations share the empty-string default and
        /// OnPropertyChanged, which marks the record changed only when the new string differs from
        /// the old one. Their order matches indexes 0 to 9 of LPRMasterData.GenericFields and of
        /// GenericFieldHeaders.
        /// </summary>
        private static readonly DependencyProperty FirstGenericFieldProperty =
            DependencyProperty.Register("FirstGenericField", typeof(string), typeof(LPRMasterDataEditItemWindowViewModel),
                new UIPropertyMetadata("", OnPropertyChanged));

        private static readonly DependencyProperty SecondGenericFieldProperty =
            DependencyProperty.Register("SecondGenericField", typeof(string), typeof(LPRMasterDataEditItemWindowViewModel),
                new UIPropertyMetadata("", OnPropertyChanged));

        private static readonly DependencyProperty ThirdGenericFieldProperty =
            DependencyProperty.Register("ThirdGenericField", typeof(string), typeof(LPRMasterDataEditItemWindowViewModel),
                new UIPropertyMetadata("", OnPropertyChanged));

        private static readonly DependencyProperty FourthGenericFieldProperty =
            DependencyProperty.Register("FourthGenericField", typeof(string), typeof(LPRMasterDataEditItemWindowViewModel),
                new UIPropertyMetadata("", OnPropertyChanged));

        private static readonly DependencyProperty FifthGenericFieldProperty =
            DependencyProperty.Register("FifthGenericField", typeof(string), typeof(LPRMasterDataEditItemWindowViewModel),
                new UIPropertyMetadata("", OnPropertyChanged));

        private static readonly DependencyProperty SixthGenericFieldProperty =
            DependencyProperty.Register("SixthGenericField", typeof(string), typeof(LPRMasterDataEditItemWindowViewModel),
                new UIPropertyMetadata("", OnPropertyChanged));

        private static readonly DependencyProperty SeventhGenericFieldProperty =
            DependencyProperty.Register("SeventhGenericField", typeof(string), typeof(LPRMasterDataEditItemWindowViewModel),
                new UIPropertyMetadata("", OnPropertyChanged));

        private static readonly DependencyProperty EighthGenericFieldProperty =
            DependencyProperty.Register("EighthGenericField", typeof(string), typeof(LPRMasterDataEditItemWindowViewModel),
                new UIPropertyMetadata("", OnPropertyChanged));

        private static readonly DependencyProperty NinethGenericFieldProperty =
            DependencyProperty.Register("NinethGenericField", typeof(string), typeof(LPRMasterDataEditItemWindowViewModel),
                new UIPropertyMetadata("", OnPropertyChanged));

        private static readonly DependencyProperty TenthGenericFieldProperty =
            DependencyProperty.Register("TenthGenericField", typeof(string), typeof(LPRMasterDataEditItemWindowViewModel),
                new UIPropertyMetadata("", OnPropertyChanged));

        /// <summary>
        /// Registered without a default value, so both dates hold default(DateTime) until UpdateGui
        /// or one of the date commands assigns them.
        /// </summary>
        private static readonly DependencyProperty ValidFromProperty =
            DependencyProperty.Register("ValidFrom", typeof(DateTime), typeof(LPRMasterDataEditItemWindowViewModel),
                new UIPropertyMetadata(OnDateTimePropertyChanged));

        private static readonly DependencyProperty ValidTillProperty =
            DependencyProperty.Register("ValidTill", typeof(DateTime), typeof(LPRMasterDataEditItemWindowViewModel),
                new UIPropertyMetadata(OnDateTimePropertyChanged));

        private static readonly DependencyProperty EmailToProperty =
            DependencyProperty.Register("EmailTo", typeof(string), typeof(LPRMasterDataEditItemWindowViewModel),
                new UIPropertyMetadata("", OnPropertyChanged));

        private static readonly DependencyProperty EmailTextProperty =
            DependencyProperty.Register("EmailText", typeof(string), typeof(LPRMasterDataEditItemWindowViewModel),
                new UIPropertyMetadata("", OnPropertyChanged));

        /// <summary>
        /// TimeRange and IsAlwaysValid use OnAdditionalPropertyChanged, which marks the record
        /// changed on every change notification without comparing the old and new values.
        /// </summary>
        public static readonly DependencyProperty TimeRangeProperty =
            DependencyProperty.Register("TimeRange", typeof(LightweightEntity), typeof(LPRMasterDataEditItemWindowViewModel),
                new UIPropertyMetadata(OnAdditionalPropertyChanged));

        private static DependencyProperty IsAlwaysValidProperty =
            DependencyProperty.Register("IsAlwaysValid", typeof(bool),
                typeof(LPRMasterDataEditItemWindowViewModel), new UIPropertyMetadata(OnAdditionalPropertyChanged));

        /// <summary>
        /// Every change of the selected group marks the record changed through
        /// OnSelectedGroupChanged, including the first-group selection made by InitLPRGroups after
        /// initialization.
        /// </summary>
        public static readonly DependencyProperty SelectedLprGroupProperty =
            DependencyProperty.Register("SelectedLprGroup", typeof(LightweightEntity), typeof(LPRMasterDataEditItemWindowViewModel),
                new UIPropertyMetadata(OnSelectedGroupChanged));

        /// <summary>
        /// Never assigned directly by the editing code; the CurrentMode setter recomputes it on
        /// every mode change.
        /// </summary>
        public static readonly DependencyProperty IsGuiEnabledProperty =
            DependencyProperty.Register("IsGuiEnabled", typeof(bool),
                typeof(LPRMasterDataEditItemWindowViewModel), new UIPropertyMetadata(false));

        public static readonly DependencyProperty EmailSubjectProperty =
            DependencyProperty.Register("EmailSubject", typeof(string), typeof(LPRMasterDataEditItemWindowViewModel),
                new UIPropertyMetadata("", OnPropertyChanged));

        /// <summary>
        /// True from the moment a store task is queued until the existence check in
        /// TryStoreLPRMasterDataAsync has produced its result.
        /// </summary>
        public static readonly DependencyProperty ValidationInProgressProperty =
            DependencyProperty.Register("ValidationInProgress", typeof(bool),
                typeof(LPRMasterDataEditItemWindowViewModel));

        /// <summary>
        /// Rebuilt by UpdateGui for every non-null record; selections made in that list come back
        /// through TimeRangesChange.
        /// </summary>
        public TimeRangeListViewModel TimeRanges { get; private set; }
        public LightweightEntity TimeRange
        {
            get { return (LightweightEntity)GetValue(TimeRangeProperty); }
            set
            {
                SetValue(TimeRangeProperty, value);
            }
        }

        /// <summary>
        /// Callback handed to TimeRangeListViewModel. SetValue raises no callback when the same
        /// entity is assigned again, so the handler is called directly with default arguments,
        /// which it ignores apart from the source, to make sure the record counts as changed.
        /// </summary>
        private void TimeRangesChange()
        {
            TimeRange = TimeRanges.SelectedEntry.Entity;
            OnAdditionalPropertyChanged(this, default(DependencyPropertyChangedEventArgs));
        }

        public string EmailSubject
        {
            get { return (string)GetValue(EmailSubjectProperty); }
            set { SetValue(EmailSubjectProperty, value); }
        }

        public bool ValidationInProgress
        {
            get { return (bool)GetValue(ValidationInProgressProperty); }
            set { SetValue(ValidationInProgressProperty, value); }
        }

        public bool IsViewClosed { get; set; }

        protected LPRMasterDataEditMode CurrentModeProperty;
        protected LPRMasterDataEditMode CurrentMode
        {
            get
            {
                return CurrentModeProperty;
            }

            // Every assignment recomputes IsGuiEnabled: HISTORY disables the editing controls,
            // while ADD, EDIT and any other mode enable them.
            set
            {
                CurrentModeProperty = value;
                if (value == LPRMasterDataEditMode.HISTORY)
                {
                    IsGuiEnabled = false;
                }
                else
                {
                    IsGuiEnabled = true;
                }
            }
        }

        public bool IsGuiEnabled
        {
            get { return (bool)GetValue(IsGuiEnabledProperty); }
            set { SetValue(IsGuiEnabledProperty, value); }
        }

        public ICommand OkayCommand { get; protected set; }

        public ICommand CancelCommand { get; protected set; }

        public ICommand CancelAllCommand { get; private set; }

        public ICommand ActivateCommand { get; set; }

        public ICommand AlwaysCommand { get; set; }

        public ICommand TodayCommand { get; set; }

        public ICommand TomorrowCommand { get; set; }

        public ICommand ThisWeekCommand { get; set; }

        public ICommand NextWeekCommand { get; set; }

        public ICommand NeverCommand { get; set; }

        /// <summary>
        /// Emptied and refilled with every license-plate group of the installation by
        /// InitLPRGroups.
        /// </summary>
        public ObservableCollection<LightweightEntity> LPRGroupsBinding { get; set; }

        public LightweightEntity SelectedLprGroup
        {
            get { return (LightweightEntity)GetValue(SelectedLprGroupProperty); }
            set
            {
                SetValue(SelectedLprGroupProperty, value);
            }
        }

        /// <summary>
        /// Filled asynchronously by InitHistory and replaced as a whole on each load.
        /// </summary>
        public ObservableCollection<LPRMasterDataResultItemViewModel> LPRHistory { get; set; }

        public List<string> HistoryHeaders
        {
            get { return (List<string>)GetValue(HistoryHeadersProperty); }
            set { SetValue(HistoryHeadersProperty, value); }
        }

        public ObservableCollection<GenericDataFieldHeader> GenericFieldHeaders { get; set; }

        public string LicensePlateText
        {
            get { return (string)GetValue(LicensePlateTextProperty); }
            set
            {
                SetValue(LicensePlateTextProperty, value);
            }
        }

        public string FirstGenericField
        {
            get { return (string)GetValue(FirstGenericFieldProperty); }
            set
            {
                SetValue(FirstGenericFieldProperty, value);
            }
        }

        public string SecondGenericField
        {
            get { return (string)GetValue(SecondGenericFieldProperty); }
            set
            {
                SetValue(SecondGenericFieldProperty, value);
            }
        }

        public string ThirdGenericField
        {
            get { return (string)GetValue(ThirdGenericFieldProperty); }
            set
            {
                SetValue(ThirdGenericFieldProperty, value);
            }
        }

        public string FourthGenericField
        {
            get { return (string)GetValue(FourthGenericFieldProperty); }
            set
            {
                SetValue(FourthGenericFieldProperty, value);
            }
        }

        public string FifthGenericField
        {
            get { return (string)GetValue(FifthGenericFieldProperty); }
            set
            {
                SetValue(FifthGenericFieldProperty, value);
            }
        }

        public string SixthGenericField
        {
            get { return (string)GetValue(SixthGenericFieldProperty); }
            set
            {
                SetValue(SixthGenericFieldProperty, value);
            }
        }

        public string SeventhGenericField
        {
            get { return (string)GetValue(SeventhGenericFieldProperty); }
            set
            {
                SetValue(SeventhGenericFieldProperty, value);
            }
        }

        public string EighthGenericField
        {
            get { return (string)GetValue(EighthGenericFieldProperty); }
            set
            {
                SetValue(EighthGenericFieldProperty, value);
            }
        }

        public string NinethGenericField
        {
            get { return (string)GetValue(NinethGenericFieldProperty); }
            set
            {
                SetValue(NinethGenericFieldProperty, value);
            }
        }

        public string TenthGenericField
        {
            get { return (string)GetValue(TenthGenericFieldProperty); }
            set
            {
                SetValue(TenthGenericFieldProperty, value);
            }
        }

        public DateTime ValidFrom
        {
            get { return (DateTime)GetValue(ValidFromProperty); }
            set
            {
                SetValue(ValidFromProperty, value);
            }
        }

        public DateTime ValidTill
        {
            get { return (DateTime)GetValue(ValidTillProperty); }
            set
            {
                SetValue(ValidTillProperty, value);
            }
        }

        public string EmailTo
        {
            get { return (string)GetValue(EmailToProperty); }
            set
            {
                SetValue(EmailToProperty, value);
            }
        }

        public string EmailText
        {
            get { return (string)GetValue(EmailTextProperty); }
            set
            {
                SetValue(EmailTextProperty, value);
            }
        }

        public bool IsAlwaysValid
        {
            get { return (bool)GetValue(IsAlwaysValidProperty); }
            set
            {
                SetValue(IsAlwaysValidProperty, value);
            }
        }

        /// <summary>
        /// EntityAgent of the installation
        /// </summary>
        private IEntityAgent EntAgent => InstallationManager.GetInstance().GetInstallation(InstallationID).EntityAgent;

        /// <summary>
        /// RecognitionAgent of the installation
        /// </summary>

        private RecognitionAgent RecognitionAgent =>
                InstallationManager.GetInstance().GetInstallation(InstallationID).RecognitionAgent;

        public bool LicensePlateTextBoxIsReadOnly
        {
            get { return (bool)GetValue(LicensePlateTextBoxIsReadOnlyProperty); }
            set { SetValue(LicensePlateTextBoxIsReadOnlyProperty, value); }
        }

        /// <summary>
        /// True only when the recognition agent supplied a header during InitHeaderFields.
        /// </summary>
        public bool IsInitialized => (HeaderFields != null);

        /// <summary>
        /// Picks the installation that EntAgent, RecognitionAgent and the current user are taken
        /// from. The agents are looked up again on every access, so changing this field in
        /// InitForAdhoc redirects all later calls.
        /// </summary>
        protected Guid InstallationID = Guid.Empty;

        private static Logger Log = LoggerFactory.GetLogger(typeof(LPRMasterDataEditItemWindowViewModel));

        /// <summary>
        /// Guards AdHocQueue against adds from other threads while the window removes or clears
        /// entries.
        /// </summary>
        private object QueueLockObject = new object();

        /// <summary>
        /// Pending plates: Item1 is the record, Item2 chooses EDIT when true and ADD when false
        /// once the entry is loaded, and Item3 is the installation to switch to. The first entry is
        /// the one shown in the window.
        /// </summary>
        private List<Tuple<LPRMasterData, bool, Guid>> AdHocQueue = new List<Tuple<LPRMasterData, bool, Guid>>();

        /// <summary>
        /// Marks the record changed only when the date really differs, so assigning the same
        /// DateTime leaves the flag untouched.
        /// </summary>
        private static void OnDateTimePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            LPRMasterDataEditItemWindowViewModel vm = source as LPRMasterDataEditItemWindowViewModel;
            DateTime newValue = (DateTime)e.NewValue;
            DateTime oldValue = (DateTime)e.OldValue;
            if (!newValue.Equals(oldValue))
            {
                vm.SetDataHasChanged();
            }
        }

        public static void OnAdditionalPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            LPRMasterDataEditItemWindowViewModel vm = source as LPRMasterDataEditItemWindowViewModel;
            if (vm != null)
            {
                vm.SetDataHasChanged();
            }
        }

        /// <summary>
        /// Shared by the generic fields and the e-mail fields; it compares the strings with Equals
        /// before marking the record changed.
        /// </summary>
        private static void OnPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            LPRMasterDataEditItemWindowViewModel vm = source as LPRMasterDataEditItemWindowViewModel;
            string newValue = (string)e.NewValue;
            string oldValue = (string)e.OldValue;
            if (!newValue.Equals(oldValue))
            {
                vm.SetDataHasChanged();
            }
        }

        private static void OnSelectedGroupChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            LPRMasterDataEditItemWindowViewModel vm = source as LPRMasterDataEditItemWindowViewModel;
            vm.SetDataHasChanged();
        }

        /// <summary>
        /// Fixed one-day range, both dates in 1980, assigned by the Never command.
        /// </summary>
        public static readonly DateTime NeverValidFrom = new DateTime(1980, 01, 01);

        public static readonly DateTime NeverValidTill = new DateTime(1980, 01, 02);

        public static readonly DependencyProperty HistoryHeadersProperty =
            DependencyProperty.Register("HistoryHeaders", typeof(List<string>), typeof(LPRMasterDataEditItemWindowViewModel));

        /// <summary>
        /// Matches the ten generic field properties and the indexes 0 to 9 used in UpdateGui,
        /// CreateMasterDataFromProperties and the validation code.
        /// </summary>
        private static readonly int NumberOfGenericFields = 10;

        /// <summary>
        /// Cast unchecked into ErrorCode by CheckStorePossible when the existence check contradicts
        /// the mode: this one for an ADD of a plate that already exists, the next one for an EDIT
        /// of a plate that is missing.
        /// </summary>
        private const int LprMasterDataExistsAlreadyCode = -39030;

        private const int LprMasterDataDoesntExistCode = -39031;

        public static readonly DependencyProperty CurrentQueueCountTextProperty =
            DependencyProperty.Register("CurrentQueueCountText", typeof(string), typeof(LPRMasterDataEditItemWindowViewModel),
                new UIPropertyMetadata(""));

        public static readonly DependencyProperty EnableQueueItemsInGuiProperty =
            DependencyProperty.Register("EnableQueueItemsInGui", typeof(bool), typeof(LPRMasterDataEditItemWindowViewModel),
                new UIPropertyMetadata(false));

        /// <summary>
        /// Header definitions from the recognition agent, or null when the installation supplies
        /// none.
        /// </summary>
        private List<GenericDataFieldHeader> HeaderFields;
        /// <summary>
        /// 24 hours of 60 minutes of 60 seconds; day and week ranges end at start plus this value
        /// times the day count minus one second.
        /// </summary>
        private readonly int SecondsPerDay = 86400;
        /// <summary>
        /// Set by the view; HideDialog calls HideView only when it has been assigned.
        /// </summary>
        public Action HideView;
        public Action CloseView;
        /// <summary>
        /// Set by the change callbacks once InitDone is true; StoreLPRMasterDataWithoutCheck reads
        /// it to decide whether a non-ADD save needs an update call.
        /// </summary>
        private bool DataHasChanged;
        /// <summary>
        /// Becomes true at the end of the first Init, so the values pushed in during construction
        /// do not count as user changes.
        /// </summary>
        private bool InitDone;

        /// <summary>
        /// Record on screen. It is null after the single-argument constructor and is replaced by
        /// queue loads and by a failed existence check.
        /// </summary>
        protected LPRMasterData LicensePlate;


        /// <summary>
        /// CurrentMode is set before Init so that UpdateGui, called at the end of Init, already
        /// knows whether to load the record or show blank defaults. Ten blank headers are added
        /// first so the validation code can always index 0 to 9. EDIT needs a non-null record,
        /// because UpdateGui reads its fields directly in that mode.
        /// </summary>
        public LPRMasterDataEditItemWindowViewModel(Guid installationID, LPRMasterData licensePlate,
                                                    LPRMasterDataEditMode editMode)
        {
            IsViewClosed = false;

            WindowPositionLeft = ConfigurationManager.Conf.LprMasterDataItemEditorLocation.Left;
            WindowPositionTop = ConfigurationManager.Conf.LprMasterDataItemEditorLocation.Top;
            InstallationID = installationID;
            LicensePlate = licensePlate;
            CurrentMode = editMode;

            LPRGroupsBinding = new ObservableCollection<LightweightEntity>();
            LPRHistory = new ObservableCollection<LPRMasterDataResultItemViewModel>();
            HistoryHeaders = new List<string>();
            GenericFieldHeaders = new ObservableCollection<GenericDataFieldHeader>();

            for (int i = 0; i < NumberOfGenericFields; i++)
            {
                GenericFieldHeaders.Add(new GenericDataFieldHeader(i, "", false, false));
            }

            Init();

            InitCommands();
        }

        /// <summary>
        /// Opens the editor in ADD mode with no record: an empty plate, both dates set to now and
        /// always-valid on.
        /// </summary>
        public LPRMasterDataEditItemWindowViewModel(Guid installationID)
            : this(installationID, null, LPRMasterDataEditMode.ADD)
        { }

        /// <summary>
        /// Groups load first so UpdateGui can select one. HeaderFields must be loaded before the
        /// history and generic headers because both read it. InitDone is set last so nothing during
        /// setup marks the record changed.
        /// </summary>
        private void Init()
        {
            InitLPRGroups();
            InitHeaderFields();
            InitHistoryHeaders();
            InitGenericFieldHeaders();
            UpdateGui();
            InitDone = true;
        }

        /// <summary>
        /// Re-enters itself on the UI thread and forces ADD mode. When the installation differs it
        /// runs the full Init, which ends in UpdateGui; otherwise only UpdateGui runs.
        /// </summary>
        private void InitForAdhoc(Guid installationID)
        {
            if(!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<Guid>(InitForAdhoc), installationID);
                return;
            }

            CurrentMode = LPRMasterDataEditMode.ADD;

            if(InstallationID != installationID)
            {
                InstallationID = installationID;
                Init();
                return;
            }

            UpdateGui();
        }

        /// <summary>
        /// Every command ignores its parameter and forwards to one handler. OkayCommand and
        /// CancelCommand have protected setters, so derived classes can replace them after this
        /// runs.
        /// </summary>
        protected void InitCommands()
        {
            ActivateCommand = new RelayCommand((param) =>
            {
                ActivateTicketDateChange();
            });

            OkayCommand = new RelayCommand((param) =>
            {
                OkayCommandHandler();
            });

            AlwaysCommand = new RelayCommand((param) => { SetAlwaysValid(); });

            TodayCommand = new RelayCommand((param) => { TodayCommandHandler(); });

            TomorrowCommand = new RelayCommand((param) => { TomorrowCommandHandler(); });

            ThisWeekCommand = new RelayCommand((param) => { ThisWeekCommandHandler(); });

            NextWeekCommand = new RelayCommand((param) => { NextWeekCommandHandler(); });

            NeverCommand = new RelayCommand((param) => { NeverCommandHandler(); });

            CancelAllCommand = new RelayCommand((param) => { CancelAllCommandHandler(); });

            CancelCommand = new RelayCommand((param) => { CancelCommandHandler(); });
        }

        /// <summary>
        /// Copies the header's generic field definitions into a new list, so later changes to the
        /// agent's collection do not reach this view model.
        /// </summary>
        private void InitHeaderFields()
        {
            var header = RecognitionAgent.Header;
            if (header != null)
            {
                HeaderFields = header.GenericFieldProperties.ToList();
            }
            else
            {
                HeaderFields = null;
            }
        }

        /// <summary>
        /// Five fixed columns come first, then one column per header field with a non-empty title.
        /// For example, titles "Name" and "" add only a sixth column, "Name".
        /// </summary>
        private void InitHistoryHeaders()
        {
            HistoryHeaders = new System.Collections.Generic.List<string>();
            HistoryHeaders.Add(Resource1.HeaderUser);
            HistoryHeaders.Add(Resource1.HeaderDate);
            HistoryHeaders.Add(Resource1.LPRColumnHeaderGroup);
            HistoryHeaders.Add(Resource1.HeaderValidFrom);
            HistoryHeaders.Add(Resource1.HeaderValidTill);

            if (HeaderFields != null) {
                for (int i = 0; i < HeaderFields.Count; i++) {
                    if (HeaderFields[i].Title != "")
                    {
                        HistoryHeaders.Add(HeaderFields[i].Title);
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the calling thread; Task.Start then runs InitHistory on a thread-pool thread, so
        /// the history query does not block the window.
        /// </summary>
        private void InitHistoryAsync()
        {
            // clear with worker, because elements added again in callback
            LPRHistory.Clear();

            Task t = new Task(InitHistory);
            t.Start();
        }

        /// <summary>
        /// Builds the item view models off the UI thread and hands them over in one call, so the
        /// bound collection changes only once on the dispatcher.
        /// </summary>
        private void InitHistory()
        {
            var historicItems = RecognitionAgent.GetMasterDataHistory(LicensePlate);
            var historyItemViewModels = new List<LPRMasterDataResultItemViewModel>();

            for (int i = 0; i < historicItems.Count; i++)
            {
                historyItemViewModels.Add(new LPRMasterDataResultItemViewModel(historicItems[i]));
            }
            UpdateHistoryBinding(historyItemViewModels);
        }

        /// <summary>
        /// Marshals to the dispatcher and clears again before adding, so the fetched items replace
        /// whatever the collection holds at that moment.
        /// </summary>
        private void UpdateHistoryBinding(List<LPRMasterDataResultItemViewModel> historyItems)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<List<LPRMasterDataResultItemViewModel>>(
                    UpdateHistoryBinding), historyItems);
                return;
            }
            LPRHistory.Clear();
            LPRHistory.AddRange(historyItems);
        }

        /// <summary>
        /// Selects the first group as the default. When the installation has no groups,
        /// SelectedLprGroup keeps its previous value.
        /// </summary>
        private void InitLPRGroups()
        {
            LPRGroupsBinding.Clear();
            var lprGroups = EntAgent.GetLightweightEntitiesByType(EntityType.LicensePlateGroup);
            foreach (var group in lprGroups)
            {
                LPRGroupsBinding.Add(group);
            }

            if (LPRGroupsBinding.Count > 0)
            {
                SelectedLprGroup = LPRGroupsBinding[0];
            }
        }

        private void InitGenericFieldHeaders()
        {
            if (HeaderFields != null)
            {
                UpdateGenericFieldHeadersBinding(HeaderFields);
            }
        }

        /// <summary>
        /// Updates the existing header objects in place instead of replacing them. For example, a
        /// header list of 8 entries blanks all ten titles and flags, while 12 entries copy only the
        /// first ten.
        /// </summary>
        private void UpdateGenericFieldHeadersBinding(List<GenericDataFieldHeader> headers)
        {
            // Init GenericFieldHeaders
            if (GenericFieldHeaders == null)
            {
                GenericFieldHeaders = new ObservableCollection<GenericDataFieldHeader>();
                for (int i = 0; i < NumberOfGenericFields; i++)
                {
                    GenericFieldHeaders.Add(new GenericDataFieldHeader(i, "", false, false));
                }
            }

            // Update Values
            if (headers == null || headers.Count < NumberOfGenericFields)
            {
                for (int i = 0; i < NumberOfGenericFields; i++)
                {
                    var genHeader = GenericFieldHeaders[i];
                    genHeader.Index = i;
                    genHeader.Title = "";
                    genHeader.Obligation = false;
                    genHeader.Searchable = false;
                }
            }
            else
            {
                for (int i = 0; i < NumberOfGenericFields; i++)
                {
                    var header = headers[i];
                    var genHeader = GenericFieldHeaders[i];
                    genHeader.Index = i;
                    genHeader.Title = header.Title;
                    genHeader.Obligation = header.Obligation;
                    genHeader.Searchable = header.Searchable;
                }
            }
        }

        /// <summary>
        /// Marshals to the dispatcher because it sets dependency properties, which only the UI
        /// thread may touch.
        /// </summary>
        protected void UpdateGui()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(UpdateGui));
                return;
            }

            // Reloads the group list when the window has been hidden before, since the list was
            // built for the earlier load.
            if(IsViewClosed)
            {
                InitLPRGroups();
            }

            // EDIT locks the plate text, starts the history load and copies every field of the
            // record into the properties; the group is matched by ID.
            if (CurrentMode == LPRMasterDataEditMode.EDIT)
            {
                LicensePlateTextBoxIsReadOnly = true;
                IsAlwaysValid = LicensePlate.AlwaysValid;

                // Init history
                InitHistoryAsync();

                // Init generic fields
                GetGenericFieldEntries();

                // Init properties
                LicensePlateText = LicensePlate.LicensePlateText;
                ValidFrom = LicensePlate.ValidFrom;
                ValidTill = LicensePlate.ValidTill;
                EmailTo = LicensePlate.EmailAction;
                EmailText = LicensePlate.EmailText;
                // A negative TimeID means the record has no time range. A failed lookup is only
                // logged and leaves TimeRange as it was.
                if(LicensePlate.TimeID >= 0)
                {
                    try
                    {
                        TimeRange = InstallationManager.GetLightweightEntity(InstallationID, LicensePlate.TimeID);
                    }
                    catch { Log.Warn(nameof(UpdateGui), "Can not load TimeRange for MasterData"); }
                }

                // Init Generic fields
                FirstGenericField = LicensePlate.GenericFields[0];
                SecondGenericField = LicensePlate.GenericFields[1];
                ThirdGenericField = LicensePlate.GenericFields[2];
                FourthGenericField = LicensePlate.GenericFields[3];
                FifthGenericField = LicensePlate.GenericFields[4];
                SixthGenericField = LicensePlate.GenericFields[5];
                SeventhGenericField = LicensePlate.GenericFields[6];
                EighthGenericField = LicensePlate.GenericFields[7];
                NinethGenericField = LicensePlate.GenericFields[8];
                TenthGenericField = LicensePlate.GenericFields[9];

                // Init group
                SelectedLprGroup = LPRGroupsBinding.Find(i => i.ID == LicensePlate.GroupID);
            }
            else
            {
                // ADD and HISTORY come here: the plate stays editable, both dates become now and
                // always-valid is switched on. Generic fields, e-mail fields and group keep their
                // previous values.
                LicensePlateTextBoxIsReadOnly = false;
                if (LicensePlate == null)
                {
                    LicensePlateText = "";
                }
                else
                {
                    LicensePlateText = LicensePlate.LicensePlateText;
                }
                DateTime now = DateTime.Now;
                ValidFrom = now;
                ValidTill = now;
                IsAlwaysValid = true;
            }


            // The time range list is rebuilt for each record. A negative TimeID selects the first
            // element; otherwise the element with the same ID is selected, and if none matches the
            // selection and TimeRange stay unchanged. Exceptions are logged, not rethrown.
            if(LicensePlate != null)
            {
                try
                {
                    TimeRanges = new TimeRangeListViewModel(InstallationID, 0,
                        new Action(TimeRangesChange));

                    if (LicensePlate.TimeID < 0)
                    {
                        TimeRanges.SelectedEntry = TimeRanges.Elements[0];
                        TimeRange = TimeRanges.SelectedEntry.Entity;
                    }
                    else
                    {
                        foreach (EntitySelectionViewModel range in TimeRanges.Elements)
                        {
                            if (LicensePlate.TimeID == range.Entity.ID)
                            {
                                TimeRanges.SelectedEntry = range;
                                TimeRange = TimeRanges.SelectedEntry.Entity;
                            }
                        }
                    }
                }
                catch { Log.Warn(nameof(UpdateGui), "Can not initialize Time Ranges"); }
            }
        }

        /// <summary>
        /// Needs at least ten entries in LicensePlate.GenericFields, since indexes 0 to 9 are read
        /// directly.
        /// </summary>
        private void GetGenericFieldEntries()
        {
            FirstGenericField = LicensePlate.GenericFields[0];
            SecondGenericField = LicensePlate.GenericFields[1];
            ThirdGenericField = LicensePlate.GenericFields[2];
            FourthGenericField = LicensePlate.GenericFields[3];
            FifthGenericField = LicensePlate.GenericFields[4];
            SixthGenericField = LicensePlate.GenericFields[5];
            SeventhGenericField = LicensePlate.GenericFields[6];
            EighthGenericField = LicensePlate.GenericFields[7];
            NinethGenericField = LicensePlate.GenericFields[8];
            TenthGenericField = LicensePlate.GenericFields[9];
        }

        /// <summary>
        /// Validation runs before anything is queued. Invalid input shows the warning dialog and
        /// returns without calling onSuccess or onError.
        /// </summary>
        private void StoreLPRMasterDataAsync(Action onSuccess, Action onError)
        {
            if(!IsDataValid())
            {
                Log.Warn("StoreLPRMasterData", "Data to be added is not valid.");
                ShowUserWarning();
                return;
            }

            ValidationInProgress = true;

            Task t = new Task(() => TryStoreLPRMasterDataAsync(onSuccess, onError));

            t.Start();
        }

        /// <summary>
        /// The task's first step marshals straight back with Invoke, so the existence check and the
        /// store run on the UI thread while the worker thread waits for them.
        /// </summary>
        private void TryStoreLPRMasterDataAsync(Action onSuccess, Action onError)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(() => TryStoreLPRMasterDataAsync(onSuccess, onError)));
                return;
            }


            var newMasterData = CreateMasterDataFromProperties();

            // A failed existence lookup also returns a non-OK error and therefore goes to the mode
            // switch below, the same as a plate that contradicts the mode.
            if (CheckStorePossible(newMasterData) == SolneDor.Base.Error.OK)
            {
                ValidationInProgress = false;
                // The store runs before onSuccess, because onSuccess may load the next queued plate
                // and change the mode.
                Error storeError = StoreLPRMasterDataWithoutCheck(newMasterData);
                if (storeError == SolneDor.Base.Error.OK)
                {
                    onSuccess();
                }
                else
                {
                    ShowUserWarning();
                    onError();
                }
            }
            else
            {
                // Keeping the entered values as the record lets UpdateGui, called by the mode
                // switch, show what the user typed rather than the earlier record.
                LicensePlate = newMasterData;
                DoStateSwitchAndShowErrorForStoreError();
                ValidationInProgress = false;
                onError();
            }
        }

        /// <summary>
        /// For example, an ADD of an existing plate gets the exists-already error and an EDIT of a
        /// missing plate gets the does-not-exist error. An error from the lookup itself is returned
        /// unchanged. HISTORY takes the EDIT branch.
        /// </summary>
        private Error CheckStorePossible(LPRMasterData newMasterData)
        {
            var lpRes = RecognitionAgent.LPRMasterDataLPExists(newMasterData.LicensePlateText);

            if (lpRes.Result != Error.OK)
            {
                return lpRes.Result;
            }

            if (CurrentMode == LPRMasterDataEditMode.ADD)
            {
                if (lpRes.ReturnValue == true)
                {
                    return new Error(unchecked((ErrorCode)LprMasterDataExistsAlreadyCode));
                }
                else
                {
                    // Entry does not exist right now
                    return Error.OK;
                }
            }
            else
            {
                if (lpRes.ReturnValue == false)
                {
                    return new Error(unchecked((ErrorCode)LprMasterDataDoesntExistCode));
                }
                else
                {
                    // Entry exists, everything is fine
                    return Error.OK;
                }
            }
        }

        /// <summary>
        /// Flips the mode so that the next OK tries the opposite operation: an ADD of an existing
        /// plate becomes an edit of that plate. In HISTORY mode neither branch matches, so no
        /// dialog is shown.
        /// </summary>
        private void DoStateSwitchAndShowErrorForStoreError()
        {
            if (CurrentMode == LPRMasterDataEditMode.ADD)
            {
                CurrentMode = LPRMasterDataEditMode.EDIT;
                UpdateGui();
                VmsDialogs.ShowError(Resource1.Lpr_MasterDataEditor_PlateExistsAready_Msg,
                    Resource1.Lpr_MasterDataEditor_PlateExistsAready_Desc);
            }
            else if (CurrentMode == LPRMasterDataEditMode.EDIT)
            {
                CurrentMode = LPRMasterDataEditMode.ADD;
                UpdateGui();
                VmsDialogs.ShowError(Resource1.Lpr_MasterDataEditor_PlateDoesNotExist_Msg,
                    Resource1.Lpr_MasterDataEditor_PlateDoesNotExist_Desc);
            }
        }

        /// <summary>
        /// Stores the given license plate data without checking for consistency in the database
        /// </summary>
        private Error StoreLPRMasterDataWithoutCheck(LPRMasterData newMasterData)
        {
            // Every mode other than ADD takes the update path. When DataHasChanged is false no
            // call is made and OK is returned, so saving an unchanged record still counts as
            // success.
            Error error = Error.OK;

            if (CurrentMode == LPRMasterDataEditMode.ADD)
            {
                // Add data
                error = RecognitionAgent.InsertLPRMasterDataWithoutCheck(newMasterData);
                if (error != Error.OK)
                {

                    Log.Warn("StoreLPRMasterData", "Failed to add data.");
                }
            }
            else
            {
                if (DataHasChanged)
                {
                    // Update data
                    error = RecognitionAgent.UpdateLPRMasterDataWithoutCheck(newMasterData);

                    if (error != Error.OK)
                    {
                        Log.Warn("StoreLPRMasterData", "Failed to update data.");
                    }
                }
            }

            return error;
        }

        private void ShowUserWarning()
        {
            // Marshals to the dispatcher because it is also reached from code paths that run off
            // the UI thread.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(ShowUserWarning));
                return;
            }


            string msg = Resource1.Lpr_MasterDataEditor_FailedToSave_Msg;
            string desc = Resource1.Lpr_MasterDataEditor_FailedToSave_Desc;

            VmsDialogs.ShowInfo(msg, desc);
        }

        private LPRMasterData CreateMasterDataFromProperties()
        {
            // Uses Invoke with a return value so a caller on another thread still gets the record
            // that was built on the UI thread.
            if (!Dispatcher.CheckAccess())
            {
                return Dispatcher.Invoke<LPRMasterData>(
                    new Func<LPRMasterData>(CreateMasterDataFromProperties));
            }

            LPRMasterData newMasterData = new LPRMasterData();
            newMasterData.LicensePlateText = LicensePlateText;
            newMasterData.ValidFrom = ValidFrom;
            newMasterData.ValidTill = ValidTill;
            newMasterData.AlwaysValid = IsAlwaysValid;
            newMasterData.EmailAction = EmailTo;
            newMasterData.EmailText = EmailText;

            // Add generic fields
            newMasterData.GenericFields[0] = FirstGenericField;
            newMasterData.GenericFields[1] = SecondGenericField;
            newMasterData.GenericFields[2] = ThirdGenericField;
            newMasterData.GenericFields[3] = FourthGenericField;
            newMasterData.GenericFields[4] = FifthGenericField;
            newMasterData.GenericFields[5] = SixthGenericField;
            newMasterData.GenericFields[6] = SeventhGenericField;
            newMasterData.GenericFields[7] = EighthGenericField;
            newMasterData.GenericFields[8] = NinethGenericField;
            newMasterData.GenericFields[9] = TenthGenericField;

            // Add user and date
            newMasterData.Created = DateTime.Now;
            newMasterData.CreatedBy = InstallationManager.GetInstance().
                                       GetInstallation(InstallationID).AuthAgent.CurrentUserID;

            // Add group to it
            if (SelectedLprGroup != null)
            {
                newMasterData.GroupID = SelectedLprGroup.ID;
            }

            // Add Timerange to it
            if (TimeRange != null)
            {
                newMasterData.TimeID = TimeRange.ID;
            }

            return newMasterData;
        }

        /// <summary>
        /// Switching always-valid off lets the entered date range apply.
        /// </summary>
        private void ActivateTicketDateChange()
        {
            IsAlwaysValid = false;
        }

        /// <summary>
        /// Ignores changes until InitDone is true, so values assigned during construction do not
        /// count as edits.
        /// </summary>
        private void SetDataHasChanged()
        {
            if (InitDone)
            {
                DataHasChanged = true;
            }
        }

        private void SetAlwaysValid()
        {
            IsAlwaysValid = true;
        }

        /// <summary>
        /// Check if the data is ok to let user add/edit it
        /// </summary>
        public bool IsDataValid()
        {
            // Reads dependency properties, so calls from other threads are marshalled and wait for
            // the result.
            if (!Dispatcher.CheckAccess())
            {
                return Dispatcher.Invoke<bool>(new Func<bool>(IsDataValid));
            }

            // Check LicensePlate
            if (CurrentMode == LPRMasterDataEditMode.ADD)
            {
                // Only ADD checks the plate text, since EDIT keeps the text box read-only. An
                // empty plate, or one containing an apostrophe, is rejected.
                if (LicensePlateText == "" || LicensePlateText.Contains('\''))
                {
                    return false;
                }
            }

            // Check email fields
            if (EmailTo.Contains('\'') || EmailSubject.Contains('\'') || EmailText.Contains('\'') ||
                EmailTo.Contains(')') || EmailSubject.Contains(')') || EmailText.Contains(')'))
            {
                // One apostrophe or closing parenthesis in the recipient, subject or text rejects
                // the whole record; for example, the subject "Visit (guest)" fails because of its
                // ')'.
                return false;
            }

            // Check Generic Data
            if (!IsGenericDataValid())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A field is required only when its header has both a non-empty title and Obligation set,
        /// so untitled fields are never required. Both checks run, and either one makes the result
        /// false.
        /// </summary>
        private bool IsGenericDataValid()
        {
            bool isValid = true;

            var fieldHeaders = GenericFieldHeaders;

            // Check obligation
            if (((fieldHeaders[0].Title != "" && fieldHeaders[0].Obligation && this.FirstGenericField == "") ||
                (fieldHeaders[1].Title != "" && fieldHeaders[1].Obligation && this.SecondGenericField == "") ||
                (fieldHeaders[2].Title != "" && fieldHeaders[2].Obligation && this.ThirdGenericField == "") ||
                (fieldHeaders[3].Title != "" && fieldHeaders[3].Obligation && this.FourthGenericField == "") ||
                (fieldHeaders[4].Title != "" && fieldHeaders[4].Obligation && this.FifthGenericField == "") ||
                (fieldHeaders[5].Title != "" && fieldHeaders[5].Obligation && this.SixthGenericField == "") ||
                (fieldHeaders[6].Title != "" && fieldHeaders[6].Obligation && this.SeventhGenericField == "") ||
                (fieldHeaders[7].Title != "" && fieldHeaders[7].Obligation && this.EighthGenericField == "") ||
                (fieldHeaders[8].Title != "" && fieldHeaders[8].Obligation && this.NinethGenericField == "") ||
                (fieldHeaders[9].Title != "" && fieldHeaders[9].Obligation && this.TenthGenericField == "")))
            {
                isValid = false;
            }

            // Check for invalid symbols
            if (CheckForInvalid(this.FirstGenericField) || CheckForInvalid(this.SecondGenericField) ||
                CheckForInvalid(this.ThirdGenericField) || CheckForInvalid(this.FourthGenericField) ||
                CheckForInvalid(this.FifthGenericField) || CheckForInvalid(this.SixthGenericField) ||
                CheckForInvalid(this.SeventhGenericField) || CheckForInvalid(this.EighthGenericField) ||
                CheckForInvalid(this.NinethGenericField) || CheckForInvalid(this.TenthGenericField))
            {
                isValid = false;
            }

            return isValid;
        }

        /// <summary>
        /// For example, "O'Neil" and "A)" return true, while "(AB" returns false because only the
        /// closing parenthesis is checked.
        /// </summary>
        private bool CheckForInvalid(string field)
        {
            return ((field.Contains('\'')) || (field.Contains(')')));
        }

        /// <summary>
        /// Accepts indexes 0 to 10 inclusive. Unlike SetDataHasChanged, it sets the flag without
        /// waiting for InitDone.
        /// </summary>
        private void OnGenericFieldChanged(int indexOfField)
        {
            if (indexOfField < 0 || indexOfField > NumberOfGenericFields)
            {
                return;
            }

            DataHasChanged = true;
        }

        /// <summary>
        /// Replaces all special characters from dot matrix LP
        /// </summary>
        private string NormalizeLP(string lp)
        {
            // Reverses DecorateLP for plates without these characters: "(_A_B_1)" becomes "AB1".
            lp = lp.Replace("(", "");
            lp = lp.Replace(")", "");
            lp = lp.Replace("_", "");

            return lp;
        }

        /// <summary>
        /// Decorates a lp with brackets and underscores
        /// </summary>
        private string DecorateLP(string lp)
        {
            // "AB1" becomes "(_A_B_1)": every character gets a leading underscore, and the result
            // is wrapped in parentheses.
            string decoratedLP =  "(";
            foreach (char c in lp)
            {
                decoratedLP += ("_" + c);
            }
            decoratedLP += ")";

            return decoratedLP;
        }


        /// <summary>
        /// Set only through UpdateCurrentQueueCount, which formats the count into a resource text.
        /// </summary>
        public string CurrentQueueCountText
        {
            get { return (string)GetValue(CurrentQueueCountTextProperty); }
            set { SetValue(CurrentQueueCountTextProperty, value); }
        }

        /// <summary>
        /// Turned on when a second plate is queued and off when the queue is down to one entry or
        /// cleared.
        /// </summary>
        public bool EnableQueueItemsInGui
        {
            get { return (bool)GetValue(EnableQueueItemsInGuiProperty); }
            set { SetValue(EnableQueueItemsInGuiProperty, value); }
        }

        /// <summary>
        /// Adds a license plate with masterdata to add/update
        /// return current queue count if element is added/updated
        /// return -1 if element already exits in queue
        /// </summary>
        public int AddLprMasterData(LPRMasterData data, bool isOutdated, Guid installationID)
        {
            // The duplicate check and the insert share one lock. Plates are compared by exact
            // text, so "AB1" and "ab1" are both queued.
            lock(QueueLockObject)
            {
                foreach(var item in AdHocQueue)
                {
                    if(item.Item1.LicensePlateText == data.LicensePlateText)
                    {
                        return -1;
                    }
                }

                AdHocQueue.Add(new Tuple<LPRMasterData, bool, Guid>(data, isOutdated, installationID));
            }

            // init first element for gui
            if(AdHocQueue.Count == 1)
            {
                // Only the first queued record is loaded into the window; later ones wait until a
                // save or cancel moves on.
                LicensePlate = data;
                UpdateGui();
            }

            // The text counts the entries waiting behind the one on screen: a third add gives a
            // count of 3 and a text showing 2.
            if(AdHocQueue.Count > 1)
            {
                EnableAdHocGuiItems();
                UpdateCurrentQueueCount(AdHocQueue.Count - 1);
            }

            return AdHocQueue.Count;
        }

        /// <summary>
        /// Builds an always-valid record holding only the plate text and queues it with Item2
        /// false, so it opens in ADD mode.
        /// </summary>
        public int AddUnknownLprMasterData(string licensePlateText, Guid installationID)
        {
            LPRMasterData newData = new LPRMasterData();
            newData.AlwaysValid = true;
            newData.LicensePlateText = licensePlateText;
            return AddLprMasterData(newData, false, installationID);
        }

        private bool LoadNextMasterDataFromQueue()
        {
            lock (QueueLockObject)
            {
                // Removes entries matching either the text in the box or the loaded record's text,
                // so the entry just saved or skipped leaves the queue even if the two texts
                // differ.
                AdHocQueue.RemoveAll(item =>
                {
                    return item.Item1.LicensePlateText == LicensePlateText;
                });

                // remove currentLoaded and lp already into db
                AdHocQueue.RemoveAll(item =>
                {
                    return item.Item1.LicensePlateText == LicensePlate.LicensePlateText;
                });
            }

            // False tells the caller that nothing is left, so it hides the window.
            if(AdHocQueue.Count == 0)
            {
                return false;
            }

            if (AdHocQueue.Count == 1)
            {
                EnableQueueItemsInGui = false;
            }

            // Here the count includes the entry about to be loaded: with three queued and one
            // saved, two remain and the text shows 2.
            if (AdHocQueue.Count > 1)
            {
                UpdateCurrentQueueCount(AdHocQueue.Count);
            }

            // The loaded entry stays in the queue until the next save or cancel removes it by its
            // plate text.
            var currentItem = AdHocQueue[0];
            LicensePlate = currentItem.Item1;
            LicensePlate.CreatedBy = InstallationManager.GetInstance().
                                       GetInstallation(InstallationID).AuthAgent.CurrentUserID;
            // InitForAdhoc forces ADD mode before calling UpdateGui, and it rebuilds groups and
            // headers when the installation differs. The mode of the entry is set afterwards and
            // UpdateGui is then called again below.
            InitForAdhoc(currentItem.Item3);

            if (currentItem.Item2)
            {
                // master data already in db, edit it
                CurrentMode = LPRMasterDataEditMode.EDIT;
            }
            else
            {
                CurrentMode = LPRMasterDataEditMode.ADD;
            }

            UpdateGui();

            return true;
        }

        /// <summary>
        /// Marshals to the dispatcher because AddLprMasterData can be called from any thread.
        /// </summary>
        private void UpdateCurrentQueueCount(int count)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<int>(UpdateCurrentQueueCount), count);
                return;
            }

            CurrentQueueCountText = 
                string.Format(Resource1.Lpr_MasterDataEditor_MoreItemsInQueue, count); 
        }

        /// <summary>
        /// Skips the current plate without saving: LoadNextMasterDataFromQueue removes it and shows
        /// the next one, or the window is hidden.
        /// </summary>
        private void CancelCommandHandler()
        {
            if(!LoadNextMasterDataFromQueue())
            {
                HideDialog();
            }
        }

        /// <summary>
        /// Empties the queue under the lock, hides the queue controls and resets the count text
        /// before hiding the window.
        /// </summary>
        private void CancelAllCommandHandler()
        {
            lock(QueueLockObject)
            {
                AdHocQueue.Clear();
            }
            DisableAdHocGuiItems();
            UpdateCurrentQueueCount(0);
            HideDialog();
        }

        /// <summary>
        /// Both callbacks reset the wait cursor. After a successful save the next queued plate is
        /// loaded, or the window is closed when none is left.
        /// </summary>
        private void OkayCommandHandler()
        {
            SolneDor.Base.DelegateUtils.SetWaitCursor();

            StoreLPRMasterDataAsync(
                onSuccess:
                () =>
                {
                    DelegateUtils.ResetWaitCursor();

                    if (!LoadNextMasterDataFromQueue())
                    {
                        CloseDialog();
                    }
                },
                onError:
                () =>
                {
                    DelegateUtils.ResetWaitCursor();
                });          
        }

        /// <summary>
        /// For example, pressing it at 14:30 gives today 00:00:00 to today 23:59:59.
        /// </summary>
        private void TodayCommandHandler()
        {
            ValidFrom =
                DateTime.Now.Date;

            ValidTill =
                ValidFrom.AddSeconds(SecondsPerDay - 1);

            IsAlwaysValid = false;
        }

        /// <summary>
        /// Same as today shifted by one day: tomorrow 00:00:00 to 23:59:59.
        /// </summary>
        private void TomorrowCommandHandler()
        {
            ValidFrom =
                DateTime.Now.Date.AddDays(1);

            ValidTill =
                ValidFrom.AddSeconds(SecondsPerDay - 1);

            IsAlwaysValid = false;
        }

        /// <summary>
        /// DayOfWeek counts Sunday as 0. On a Wednesday (3) it goes back 2 days to Monday 00:00:00
        /// and ends Sunday 23:59:59; on a Sunday (0) it moves forward one day to the following
        /// Monday.
        /// </summary>
        private void ThisWeekCommandHandler()
        {
            ValidFrom =
                DateTime.Today.AddDays(-1 * (int)DateTime.Today.DayOfWeek + 1);

            ValidTill =
                ValidFrom.AddSeconds(7 * SecondsPerDay - 1);

            IsAlwaysValid = false;
        }

        /// <summary>
        /// Goes back to Sunday and adds 8 days. On a Wednesday that is back 3 and forward 8, the
        /// Monday of next week; on a Sunday it gives the Monday 8 days later. The range lasts seven
        /// days minus one second.
        /// </summary>
        private void NextWeekCommandHandler()
        {
            var now = DateTime.Now.Date;

            ValidFrom =
                now
                    .Subtract(new TimeSpan((int)now.DayOfWeek, 0, 0, 0))
                    .AddDays(8);

            ValidTill =
                ValidFrom.AddSeconds(7 * SecondsPerDay - 1);

            IsAlwaysValid = false;
        }

        /// <summary>
        /// Assigns the fixed 1980 range and switches always-valid off, so that range is what the
        /// record stores.
        /// </summary>
        private void NeverCommandHandler()
        {
            ValidFrom = NeverValidFrom;
            ValidTill = NeverValidTill;

            IsAlwaysValid = false;
        }

        // Hide Dialog Window ( Normal Window not Fly out) 
        private void HideDialog()
        {
            // IsViewClosed is set only when a view has registered HideView; UpdateGui then reloads
            // the groups on the next load.
            if (HideView != null)
            {
                HideView();
                IsViewClosed = true;
            }
        }

        /// <summary>
        /// Calls a listener
        /// </summary>
        private void CloseDialog()
        {
            // Only calls HideDialog, so a successful save ends the same way as cancelling.
            HideDialog();
        }

        private void EnableAdHocGuiItems()
        {
            // Marshals to the dispatcher because it is reached from AddLprMasterData, which can
            // run on any thread.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(EnableAdHocGuiItems));
                return;
            }

            EnableQueueItemsInGui = true;
        }

        private void DisableAdHocGuiItems()
        {
            if(!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(DisableAdHocGuiItems));
                return;
            }

            EnableQueueItemsInGui = false;
        }

        /// <summary>
        /// Stores the current left position of the window in the configuration
        /// </summary>
        protected override void StoreNewWindowPositionLeft()
        {
            // The cast drops the fraction, so a left position of 120.7 is stored as 120.
            ConfigurationManager.Conf.LprMasterDataItemEditorLocation.Left = (int)WindowPositionLeft;
        }

        /// <summary>
        /// Stores the top position of the window in the configuration
        /// </summary>
        protected override void StoreNewWindowPositionTop()
        {
            // Truncated to an int the same way as the left position.
            ConfigurationManager.Conf.LprMasterDataItemEditorLocation.Top = (int)WindowPositionTop;
        }
    }
}
