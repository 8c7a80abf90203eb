/*
 * Backs a window that adds, edits or shows one licence-plate master-data record for an
 * installation, and works through a queue of ad hoc plates one at a time. The constructor sets up
 * the mode, the commands and blank field headers, and Init then loads the groups and headers from
 * the installation's agents and fills the form through UpdateGui. Okay validates on the calling
 * thread, then a background task hands back to the UI thread to check whether the plate exists and
 * to insert or update it. After a successful save or a cancel, the next queued entry is loaded
 * into the same properties, or the view is hidden. Property setters mark the record as changed
 * only after Init has finished.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.ListViewModels;
using SolneDor.TextResources;
using Resource = SolneDor.TextResources.Resource1;
using static SolneDor.BusinessLogic.InstallationManager;

namespace SolneDor.Controls.ViewModels.LPR
{
    public class LPRMasterDataEditItemWindowViewModel: WindowPositioningViewModel
    {
        /// <summary>
        /// NeverCommandHandler writes this pair into the form: a fixed one-day range far in the
        /// past.
        /// </summary>
        public static readonly DateTime NeverValidFrom = new DateTime(1980, 1, 1);
        public static readonly DateTime NeverValidTill = new DateTime(1980, 1, 2);

        #region Private fields

        #region Generic Fields

        /// <summary>
        /// These ten values map by position to LicensePlate.GenericFields[0..9] and to
        /// GenericFieldHeaders[0..9]. They start as "" so that the Contains and == "" checks in
        /// validation have a string to work on before any record is loaded.
        /// </summary>
        private string _firstGenericField = "";
        private string _secondGenericField = "";
        private string _thirdGenericField = "";
        private string _fourthGenericField = "";
        private string _fifthGenericField = "";
        private string _sixthGenericField = "";
        private string _seventhGenericField = "";
        private string _eighthGenericField = "";
        private string _ninethGenericField = "";
        private string _tenthGenericField = "";
        #endregion


        private string _licensePlateText;
        private bool _licensePlateTextBoxIsReadOnly;
        private DateTime _validFrom;
        private DateTime _validTill;
        private string _emailTo = "";
        private string _emailText = "";
        private string _emailSubject = "";
        private LightweightEntity _timeRange;
        /// <summary>
        /// When true, the form treats the record as valid regardless of ValidFrom and ValidTill.
        /// The date shortcut commands set it back to false so that their range applies.
        /// </summary>
        private bool _isAlwaysValid;

        private LightweightEntity _selectedLprGroup;

        private bool _isGuiEnabled;
        private bool _validationInProgress;

        /// <summary>
        /// Stays null until InitHeaderFields runs, and also stays null if the recognition agent has
        /// no header. IsInitialized and both header builders test it.
        /// </summary>
        private List<GenericDataFieldHeader> _headerFields;

        /// <summary>
        /// Backing store for CurrentMode. Writing it directly skips the IsGuiEnabled update that
        /// the CurrentMode setter performs.
        /// </summary>
        protected LPRMasterDataEditMode CurrentModeProperty;

        #endregion

        #region Properties
        public LightweightEntity TimeRange
        {
            get => _timeRange;
            set => Set(ref _timeRange, value);
        }

        public TimeRangeListViewModel TimeRanges { get; private set; }

        /// <summary>
        /// Callback handed to TimeRangeListViewModel. It copies the picked entry into TimeRange and
        /// counts as a user edit.
        /// </summary>
        private void TimeRangesChange()
        {
            TimeRange = TimeRanges.SelectedEntry.Entity;
            SetDataHasChanged();
        }

        public string EmailSubject
        {
            get => _emailSubject;
            set => Set(ref _emailSubject, value);
        }

        public bool ValidationInProgress
        {
            get => _validationInProgress;
            set => Set(ref _validationInProgress, value);
        }

        /// <summary>
        /// The view assigns this. HideDialog does nothing while it is null, and IsViewClosed then
        /// stays false.
        /// </summary>
        public Action HideView;
        public Action CloseView;

        private string _currentQueueCountText = "";

        public bool IsViewClosed { get; set; }

        /// <summary>
        /// VIEW disables the whole form through IsGuiEnabled. ADD and EDIT enable it. Each mode
        /// switch therefore updates the enabled state as well.
        /// </summary>
        protected LPRMasterDataEditMode CurrentMode
        {
            get => CurrentModeProperty;
            set
            {
                CurrentModeProperty = value;
                IsGuiEnabled = value != LPRMasterDataEditMode.VIEW;
            }
        }

        public bool IsGuiEnabled
        {
            get => _isGuiEnabled;
            set => Set(ref _isGuiEnabled, value);
        }

        public System.Windows.Input.ICommand OkayCommand { get; protected set; }
        public System.Windows.Input.ICommand CancelCommand { get; protected set; }
        public System.Windows.Input.ICommand CancelAllCommand { get; private set; }
        public System.Windows.Input.ICommand ActivateCommand { get; set; }
        public System.Windows.Input.ICommand AlwaysCommand { get; set; }
        public System.Windows.Input.ICommand TodayCommand { get; set; }
        public System.Windows.Input.ICommand TomorrowCommand { get; set; }
        public System.Windows.Input.ICommand ThisWeekCommand { get; set; }
        public System.Windows.Input.ICommand NextWeekCommand { get; set; }
        public System.Windows.Input.ICommand NeverCommand { get; set; }

        public ObservableCollection<LightweightEntity> LPRGroupsBinding { get; set; }
        public ObservableCollection<LPRMasterDataResultItemViewModel> LPRHistory { get; set; }
        public ObservableCollection<GenericDataFieldHeader> GenericFieldHeaders { get; set; }

        public string LicensePlateText
        {
            get => _licensePlateText;
            set => Set(ref _licensePlateText, value);
        }

        #region Generic fields
        /// <summary>
        /// Each generic-field setter calls SetDataHasChanged only when Set reports that the value
        /// actually changed. Loading a record with the same text therefore does not count as an
        /// edit.
        /// </summary>
        public string FirstGenericField
        {
            get => _firstGenericField;
            set
            {
                if (Set(ref _firstGenericField, value))
                {
                    SetDataHasChanged();
                }
            }
        }

        public string SecondGenericField
        {
            get => _secondGenericField;
            set
            {
                if (Set(ref _secondGenericField, value))
                {
                    SetDataHasChanged();
                }
            }
        }

        public string ThirdGenericField
        {
            get => _thirdGenericField;
            set
            {
                if (Set(ref _thirdGenericField, value))
                {
                    SetDataHasChanged();
                }
            }
        }

        public string FourthGenericField
        {
            get => _fourthGenericField;
            set
            {
                if (Set(ref _fourthGenericField, value))
                {
                    SetDataHasChanged();
                }
            }
        }

        public string FifthGenericField
        {
            get => _fifthGenericField;
            set
            {
                if (Set(ref _fifthGenericField, value))
                {
                    SetDataHasChanged();
                }
            }
        }

        public string SixthGenericField
        {
            get => _sixthGenericField;
            set
            {
                if (Set(ref _sixthGenericField, value))
                {
                    SetDataHasChanged();
                }
            }
        }

        public string SeventhGenericField
        {
            get => _seventhGenericField;
            set
            {
                if (Set(ref _seventhGenericField, value))
                {
                    SetDataHasChanged();
                }
            }
        }

        public string EighthGenericField
        {
            get => _eighthGenericField;
            set
            {
                if (Set(ref _eighthGenericField, value))
                {
                    SetDataHasChanged();
                }
            }
        }

        public string NinethGenericField
        {
            get => _ninethGenericField;
            set
            {
                if (Set(ref _ninethGenericField, value))
                {
                    SetDataHasChanged();
                }
            }
        }

        public string TenthGenericField
        {
            get => _tenthGenericField;
            set
            {
                if (Set(ref _tenthGenericField, value))
                {
                    SetDataHasChanged();
                }
            }
        }
        #endregion 

        /// <summary>
        /// Date and validity setters follow the same pattern. Edits after Init set _dataHasChanged,
        /// which decides whether EDIT mode sends an update.
        /// </summary>
        public DateTime ValidFrom
        {
            get => _validFrom;
            set
            {
                if (Set(ref _validFrom, value))
                {
                    SetDataHasChanged();
                }
            }
        }
        public DateTime ValidTill
        {
            get => _validTill;
            set
            {
                if (Set(ref _validTill, value))
                {
                    SetDataHasChanged();
                }
            }
        }
        public string EmailTo
        {
            get => _emailTo;
            set
            {
                if (Set(ref _emailTo, value))
                {
                    SetDataHasChanged();
                }
            }
        }
        public string EmailText
        {
            get => _emailText;
            set
            {
                if (Set(ref _emailText, value))
                {
                    SetDataHasChanged();
                }
            }
        }
        public bool IsAlwaysValid
        {
            get => _isAlwaysValid;
            set
            {
                if (Set(ref _isAlwaysValid, value))
                {
                    SetDataHasChanged();
                }
            }
        }

        public LightweightEntity SelectedLprGroup
        {
            get => _selectedLprGroup;
            set
            {
                if (Set(ref _selectedLprGroup, value))
                {
                    SetDataHasChanged();
                }
            }
        }
        #endregion

        private List<string> _historyHeaders;
        /// <summary>
        /// Column titles for the history grid: five fixed columns, followed by the title of each
        /// generic field that has one.
        /// </summary>
        public List<string> HistoryHeaders
        {
            get => _historyHeaders;
            set => Set(ref _historyHeaders, value);
        }

        private IInstallationRepository _installationRepository;
        private Guid _installationId;

        private static ILogger Log = LoggerFactory.GetLogger(typeof(LPRMasterDataEditItemWindowViewModel));

        /// <summary>
        /// Both agents are fetched from the repository on every access using the current
        /// _installationId. After InitForAdhoc switches the installation, every later call goes to
        /// the new one.
        /// </summary>
        private IEntityAgent EntAgent => _installationRepository.GetInstallationFacade(_installationId).EntityAgent;
        private IRecognitionAgent RecognitionAgent => _installationRepository.GetInstallationFacade(_installationId).RecognitionAgent;

        /// <summary>
        /// Set only through SetDataHasChanged. StoreLPRMasterDataWithoutCheck skips the update call
        /// in EDIT mode while this is false.
        /// </summary>
        private bool _dataHasChanged;

        public bool LicensePlateTextBoxIsReadOnly
        {
            get => _licensePlateTextBoxIsReadOnly;
            set => Set(ref _licensePlateTextBoxIsReadOnly, value);
        }

        /// <summary>
        /// The record shown in the form. It is null when the short constructor is used. The EDIT
        /// and VIEW branches of UpdateGui read from it directly, so those modes need a record.
        /// </summary>
        protected LPRMasterData LicensePlate;

        /// <summary>
        /// Makes no backend calls: the window position comes from configuration and the mode setter
        /// sets IsGuiEnabled. Init must be called afterwards to load groups, headers and field
        /// values.
        /// </summary>
        public LPRMasterDataEditItemWindowViewModel(
            IInstallationRepository installationRepository,
            Guid installationId,
            LPRMasterData licensePlate,
            LPRMasterDataEditMode editMode)
            : base()
        {
            IsViewClosed = false;

            WindowPositionLeft = ConfigurationManager.Conf.LprMasterDataItemEditorLocation.Left;
            WindowPositionTop = ConfigurationManager.Conf.LprMasterDataItemEditorLocation.Top;

            _installationRepository = installationRepository;
            _installationId = installationId;

            LicensePlate = licensePlate;

            CurrentMode = editMode;

            LPRGroupsBinding = new ObservableCollection<LightweightEntity>();
            LPRHistory = new ObservableCollection<LPRMasterDataResultItemViewModel>();
            HistoryHeaders = new List<string>();
            GenericFieldHeaders = new ObservableCollection<GenericDataFieldHeader>();
            // Blank placeholder headers, TABLE_FIELD_AMOUNT of them, so that IsGenericDataValid
            // can index headers 0 to 9 even before Init replaces their contents.
            for (int i = 0; i < GenericDataTable.TABLE_FIELD_AMOUNT; i++)
            {
                GenericFieldHeaders.Add(new GenericDataFieldHeader(i, "", false, false));
            }
            InitCommands();
        }

        /// <summary>
        /// Opens an empty ADD form with no record, which leaves TimeRanges unset until a record
        /// arrives.
        /// </summary>
        public LPRMasterDataEditItemWindowViewModel(
            IInstallationRepository installationRepository,
            Guid installationId)
            : this(installationRepository, installationId, null, LPRMasterDataEditMode.ADD)
        { }

        public bool IsInitialized => _headerFields != null;

        /// <summary>
        /// The order matters. Groups come first so that SetLicensePlateInformation can find the
        /// record's group, and header fields come before the two header builders that read them.
        /// _initDone is set last so that property assignments made during Init do not mark the
        /// record as changed.
        /// </summary>
        public void Init()
        {
            InitLPRGroups();
            InitHeaderFields();
            InitHistoryHeaders();
            InitGenericFieldHeaders();
            UpdateGui();
            _initDone = true;
        }

        /// <summary>
        /// Runs on the UI thread and always switches to ADD. A different installation triggers a
        /// full Init against that installation's agents. For the same installation, only the form
        /// is refreshed.
        /// </summary>
        private void InitForAdhoc(Guid installationID)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<Guid>(InitForAdhoc), installationID);
                return;
            }

            CurrentMode = LPRMasterDataEditMode.ADD;

            if (_installationId != installationID)
            {
                _installationId = installationID;
                Init();
            }
            else
            {
                UpdateGui();
            }
        }

        protected void InitCommands()
        {
            ActivateCommand = new RelayCommand(param => { ActivateTicketDateChange(); });
            OkayCommand = new RelayCommand(param => { OkayCommandHandler(); });
            AlwaysCommand = new RelayCommand(param => { SetAlwaysValid(); });
            TodayCommand = new RelayCommand(param => { TodayCommandHandler(); });
            TomorrowCommand = new RelayCommand(param => { TomorrowCommandHandler(); });
            ThisWeekCommand = new RelayCommand(param => { ThisWeekCommandHandler(); });
            NextWeekCommand = new RelayCommand(param => { NextWeekCommandHandler(); });
            NeverCommand = new RelayCommand(param => { NeverCommandHandler(); });
            CancelAllCommand = new RelayCommand(param => { CancelAllCommandHandler(); });
            CancelCommand = new RelayCommand(param => { CancelCommandHandler(); });
        }

        private void InitHeaderFields()
        {
            // The null-conditional leaves _headerFields null when there is no header. In that case
            // the headers stay blank and IsInitialized stays false.
            _headerFields = RecognitionAgent.Header?.GenericFieldProperties.ToList();
        }

        private void InitHistoryHeaders()
        {
            HistoryHeaders = new List<string>();
            HistoryHeaders.Add(Resource.HeaderUser);
            HistoryHeaders.Add(Resource.HeaderDate);
            HistoryHeaders.Add(Resource.LPRColumnHeaderGroup);
            HistoryHeaders.Add(Resource.HeaderValidFrom);
            HistoryHeaders.Add(Resource.HeaderValidTill);

            if (_headerFields != null)
            {
                // Untitled fields get no column. For example, three titled fields give 5 + 3 = 8
                // history columns.
                foreach (GenericDataFieldHeader header in _headerFields.Where(t => t.Title != ""))
                {
                    HistoryHeaders.Add(header.Title);
                }
            }
        }

        /// <summary>
        /// Clears the grid at once on the calling thread, then fetches the rows on a thread-pool
        /// task so that the form does not wait for the history query.
        /// </summary>
        private void InitHistoryAsync()
        {
            LPRHistory.Clear();

            var thread = new System.Threading.Tasks.Task(InitHistory);
            thread.Start();
        }

        /// <summary>
        /// Runs off the UI thread and queries history for whatever LicensePlate holds at that
        /// moment. Only the handoff to UpdateHistoryBinding touches the bound collection.
        /// </summary>
        private void InitHistory()
        {
            List<LPRMasterDataResultItemViewModel> newHistoryItems = RecognitionAgent
                .GetMasterDataHistory(LicensePlate).Select(t => new LPRMasterDataResultItemViewModel(t)).ToList();

            UpdateHistoryBinding(newHistoryItems);
        }

        /// <summary>
        /// Marshals to the UI thread before touching the ObservableCollection. It clears again so
        /// that the new rows replace whatever is there rather than adding to it.
        /// </summary>
        private void UpdateHistoryBinding(List<LPRMasterDataResultItemViewModel> historyItems)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<List<LPRMasterDataResultItemViewModel>>(UpdateHistoryBinding),
                    historyItems);
                return;
            }

            LPRHistory.Clear();

            LPRHistory.AddRange(historyItems);
        }

        /// <summary>
        /// By default only groups the user may modify are offered. With includeUseRight, groups the
        /// user may only view are listed too. The first listed group becomes the default selection.
        /// With an empty list, the selection is left unchanged.
        /// </summary>
        protected void InitLPRGroups(bool includeUseRight = false)
        {
            LPRGroupsBinding.Clear();

            var allLPRGroups = EntAgent.GetLightweightEntitiesByType(EntityType.LPRGroup);
            if (includeUseRight)
            {
                LPRGroupsBinding.AddRange(allLPRGroups.FindAll(g => g.CurrentUserHasRight(RightType.ModifyLPRGroup) || g.CurrentUserHasRight(RightType.ViewLPRGroup)));
            }
            else
            {
                LPRGroupsBinding.AddRange(allLPRGroups.FindAll(g => g.CurrentUserHasRight(RightType.ModifyLPRGroup)));
            }

            if (LPRGroupsBinding.Count > 0)
            {
                SelectedLprGroup = LPRGroupsBinding[0];
            }
        }

        private void InitGenericFieldHeaders()
        {
            if (_headerFields != null)
            {
                UpdateGenericFieldHeadersBinding(_headerFields);
            }
        }

        /// <summary>
        /// Updates the existing header objects in place instead of replacing them, so controls
        /// bound to the items keep their bindings. A missing list, or one shorter than
        /// TABLE_FIELD_AMOUNT, blanks every header. Entries beyond that count are ignored.
        /// </summary>
        private void UpdateGenericFieldHeadersBinding(List<GenericDataFieldHeader> headers)
        {
            if (GenericFieldHeaders == null)
            {
                GenericFieldHeaders = new ObservableCollection<GenericDataFieldHeader>();
                for (var i = 0; i < GenericDataTable.TABLE_FIELD_AMOUNT; i++)
                {
                    GenericFieldHeaders.Add(new GenericDataFieldHeader(i, "", false, false));
                }
            }

            if (headers == null || headers.Count < GenericDataTable.TABLE_FIELD_AMOUNT)
            {
                for (var i = 0; i < GenericDataTable.TABLE_FIELD_AMOUNT; i++)
                {
                    var item = GenericFieldHeaders[i];
                    item.Index = i;
                    item.Title = "";
                    item.Obligation = false;
                    item.Searchable = false;
                }

                return;
            }

            for (var i = 0; i < GenericDataTable.TABLE_FIELD_AMOUNT; i++)
            {
                var source = headers[i];
                var target = GenericFieldHeaders[i];

                target.Index = i;
                target.Title = source.Title;
                target.Obligation = source.Obligation;
                target.Searchable = source.Searchable;
            }
        }

        /// <summary>
        /// Refills the form from LicensePlate according to CurrentMode, always on the UI thread.
        /// After the view has been hidden once, the group list is rebuilt to include view-only
        /// groups. The time range list is rebuilt on each call whenever a record is present.
        /// </summary>
        protected void UpdateGui()
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action(UpdateGui));
                return;
            }

            if (IsViewClosed)
            {
                InitLPRGroups(includeUseRight: true);
            }

            if (CurrentMode == LPRMasterDataEditMode.EDIT)
            {
                // EDIT loads the history in the background, and both generic-field copies and the
                // rest of the record are taken from LicensePlate.
                LicensePlateTextBoxIsReadOnly = false;
                IsAlwaysValid = LicensePlate.AlwaysValid;

                InitHistoryAsync();
                GetGenericFieldEntries();
                SetLicensePlateInformation();
            }
            else if (CurrentMode == LPRMasterDataEditMode.VIEW)
            {
                // VIEW shows the record read-only and sets IsAlwaysValid to true before the
                // record's fields are copied in.
                LicensePlateTextBoxIsReadOnly = true;
                IsAlwaysValid = true;
                SetLicensePlateInformation();
            }
            else if (CurrentMode == LPRMasterDataEditMode.ADD)
            {
                // An ad hoc record may bring a plate text into ADD mode. Otherwise the text starts
                // empty.
                LicensePlateText = LicensePlate != null ? LicensePlate.LicensePlateText : string.Empty;

                // From and till both start at the same instant. They only matter once a date
                // command or the user clears IsAlwaysValid.
                var now = DateTime.Now;
                ValidFrom = now;
                ValidTill = now;
                IsAlwaysValid = true;
            }

            if (LicensePlate != null)
            {
                try //to protect other functions if time range VM fails
                {
                    TimeRanges = new TimeRangeListViewModel(_installationId, 0, TimeRangesChange);
                    // A negative TimeID selects the first time range in the list. Otherwise the
                    // entry whose entity ID equals TimeID is selected. If none matches, the
                    // selection stays as the list view model built it.
                    if (LicensePlate.TimeID < 0)
                    {
                        TimeRanges.SelectedEntry = TimeRanges.Elements[0];
                        TimeRange = TimeRanges.SelectedEntry.Entity;
                    }
                    else
                    {
                        // The loop does not stop at the first match, so if IDs repeated, the last
                        // match would win.
                        foreach (EntitySelectionViewModel element in TimeRanges.Elements)
                        {
                            if (LicensePlate.TimeID == element.Entity.ID)
                            {
                                TimeRanges.SelectedEntry = element;
                                TimeRange = TimeRanges.SelectedEntry.Entity;
                            }
                        }
                    }
                }
                catch
                {
                    Log.Warn(nameof(UpdateGui), "Can not initialize Time Ranges");
                }
            }
        }

        /// <summary>
        /// Copies the stored record into the form. GenericFields must have at least ten entries. If
        /// the record's group is not in LPRGroupsBinding, for example because the user lacks the
        /// right, Find yields null and no group is selected.
        /// </summary>
        private void SetLicensePlateInformation()
        {
            LicensePlateText = LicensePlate.LicensePlateText;
            ValidFrom = LicensePlate.ValidFrom;
            ValidTill = LicensePlate.ValidTill;
            EmailTo = LicensePlate.EmailAction;
            EmailText = LicensePlate.EmailText;

            if (LicensePlate.TimeID >= 0)
            {
                try
                {
                // Looks up the time range entity through the statically imported
                // InstallationManager helper. A failure is only logged, and TimeRange keeps its
                // previous value.
                TimeRange = GetLightweightEntity(_installationId, LicensePlate.TimeID);
                }
                catch
                {
                    Log.Warn(nameof(SetLicensePlateInformation), "Can not load TimeRange for MasterData");
                }
            }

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

            SelectedLprGroup = LPRGroupsBinding.Find(i => i.ID == LicensePlate.GroupID);
        }

        /// <summary>
        /// Copies the same ten values that SetLicensePlateInformation copies. EDIT calls both, so
        /// the second copy sets equal values and reports no change.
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
        /// Validation runs before any thread is started. Invalid data shows the save warning and
        /// returns without calling either callback. Valid data raises ValidationInProgress and
        /// continues on a task.
        /// </summary>
        private void StoreLPRMasterDataAsync(Action onSuccess, Action onError)
        {
            if (!IsDataValid())
            {
                Log.Warn("StoreLPRMasterData", "Data to be added is not valid.");
                ShowUserWarning();
                return;
            }

            ValidationInProgress = true;
            var thread = new System.Threading.Tasks.Task(() => TryStoreLPRMasterDataAsync(onSuccess, onError));
            thread.Start();
        }

        /// <summary>
        /// The task immediately hands itself back to the UI thread, so the existence check, the
        /// store and both callbacks run there.
        /// </summary>
        private void TryStoreLPRMasterDataAsync(Action onSuccess, Action onError)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action(() => TryStoreLPRMasterDataAsync(onSuccess, onError)));
                return;
            }

            // The data is captured from the form and stored before onSuccess runs, because
            // onSuccess may load the next queued plate into the same properties and change the mode.
            var newMasterData = CreateMasterDataFromProperties();
            if (CheckStorePossible(newMasterData) == Error.OK)
            {
                ValidationInProgress = false;
                if (StoreLPRMasterDataWithoutCheck(newMasterData))
                {
                    onSuccess.Invoke();
                }
                else
                {
                    ShowUserWarning();
                    onError.Invoke();
                }
            }
            else
            {
                // The entered values become LicensePlate so that the UpdateGui run after the mode
                // switch shows what the user typed. For example, ADD with an existing plate gets
                // PLATE_EXISTS, switches to EDIT, loads that plate's history and shows the "exists
                // already" error.
                LicensePlate = newMasterData;
                DoStateSwitchAndShowErrorForStoreError();

                ValidationInProgress = false;
                onError.Invoke();
            }
        }

        /// <summary>
        /// Returns OK when the plate exists in EDIT mode or does not exist in ADD mode. It returns
        /// PLATE_EXISTS for ADD with an existing plate and PLATE_DOES_NOT_EXIST otherwise. If the
        /// existence query itself fails, its error is passed on unchanged.
        /// </summary>
        private Error CheckStorePossible(LPRMasterData newMasterData)
        {
            var isPresent = RecognitionAgent.LPRMasterDataLpExists(newMasterData.LicensePlateText);
            if (isPresent.Result == Error.OK)
            {
                if (CurrentMode == LPRMasterDataEditMode.ADD)
                {
                    return isPresent.ReturnValue ? new Error(ErrorCode.LPR_IRET_PLATE_EXISTS) : Error.OK;
                }
                return isPresent.ReturnValue ? Error.OK : new Error(ErrorCode.LPR_IRET_PLATE_DOES_NOT_EXIST);
            }
            else
            {
                return isPresent.Result;
            }
        }

        /// <summary>
        /// Flips between ADD and EDIT to match what the backend reported, refreshes the form, and
        /// then shows the matching error dialog. Any other mode gets neither a switch nor a
        /// message.
        /// </summary>
        private void DoStateSwitchAndShowErrorForStoreError()
        {
            if (CurrentMode == LPRMasterDataEditMode.ADD)
            {
                CurrentMode = LPRMasterDataEditMode.EDIT;
                UpdateGui();

                VmsDialogs.ShowError(
                    Resource.Lpr_MasterDataEditor_PlateExistsAready_Msg,
                    Resource.Lpr_MasterDataEditor_PlateExistsAready_Desc);
            }
            else if (CurrentMode == LPRMasterDataEditMode.EDIT)
            {
                CurrentMode = LPRMasterDataEditMode.ADD;
                UpdateGui();

                VmsDialogs.ShowError(
                    Resource.Lpr_MasterDataEditor_PlateDoesNotExist_Msg,
                    Resource.Lpr_MasterDataEditor_PlateDoesNotExist_Desc);
            }
        }

        /// <summary>
        /// ADD always inserts. Any other mode sends an update only if something changed after Init.
        /// An unchanged record counts as success without a backend call.
        /// </summary>
        private bool StoreLPRMasterDataWithoutCheck(LPRMasterData newMasterData)
        {
            if (CurrentMode == LPRMasterDataEditMode.ADD)
            {
                if (RecognitionAgent.InsertLPRMasterDataWithoutCheck(newMasterData) != Error.OK)
                {
                    Log.Warn("StoreLPRMasterData", "Failed to add data.");
                    return false;
                }
            }
            else
            {
                if (_dataHasChanged)
                {
                    if (RecognitionAgent.UpdateLPRMasterDataWithoutCheck(newMasterData) != Error.OK)
                    {
                        Log.Warn("StoreLPRMasterData", "Failed to update data.");
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Shown both for form data that fails validation and for a failed insert or update.
        /// </summary>
        private void ShowUserWarning()
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(ShowUserWarning);
                return;
            }

            string message = Resource1.Lpr_MasterDataEditor_FailedToSave_Msg;
            string description = Resource1.Lpr_MasterDataEditor_FailedToSave_Desc;
            VmsDialogs.ShowInfo(message, description);

        }

        /// <summary>
        /// Builds a new record from the form on the UI thread. When called from another thread, the
        /// result comes back through Invoke and is cast. Created is set to now and CreatedBy to the
        /// current user. GroupID and TimeID keep the new object's defaults when nothing is
        /// selected.
        /// </summary>
        private LPRMasterData CreateMasterDataFromProperties()
        {
            if (!DelegateUtils.CheckAccess())
            {
                return (LPRMasterData)DelegateUtils.Invoke(CreateMasterDataFromProperties);
            }

            var data = new LPRMasterData();
            data.LicensePlateText = LicensePlateText;
            data.ValidFrom = ValidFrom;
            data.ValidTill = ValidTill;
            data.AlwaysValid = IsAlwaysValid;
            data.EmailAction = EmailTo;
            data.EmailText = EmailText;

            data.GenericFields[0] = FirstGenericField;
            data.GenericFields[1] = SecondGenericField;
            data.GenericFields[2] = ThirdGenericField;
            data.GenericFields[3] = FourthGenericField;
            data.GenericFields[4] = FifthGenericField;
            data.GenericFields[5] = SixthGenericField;
            data.GenericFields[6] = SeventhGenericField;
            data.GenericFields[7] = EighthGenericField;
            data.GenericFields[8] = NinethGenericField;
            data.GenericFields[9] = TenthGenericField;
            data.Created = DateTime.Now;
            data.CreatedBy = _installationRepository.GetInstallationFacade(_installationId).AuthAgent.CurrentUserID;

            if (SelectedLprGroup != null)
            {
                data.GroupID = SelectedLprGroup.ID;
            }

            if (TimeRange != null)
            {
                data.TimeID = TimeRange.ID;
            }

            return data;
        }

        private void ActivateTicketDateChange()
        {
            IsAlwaysValid = false;
        }

        /// <summary>
        /// False until Init completes, so values loaded during Init never count as user edits.
        /// </summary>
        private bool _initDone;
        private void SetDataHasChanged()
        {
            if (_initDone)
            {
                _dataHasChanged = true;
            }
        }

        private void SetAlwaysValid()
        {
            IsAlwaysValid = true;
        }

        /// <summary>
        /// Marshals to the UI thread, and a null result from Invoke counts as invalid. Only ADD
        /// checks the plate text, rejecting "" or any apostrophe. Every mode rejects an apostrophe
        /// or ')' in the e-mail fields, so "see (note)" fails and "see (note" passes.
        /// </summary>
        public bool IsDataValid()
        {
            if (!DelegateUtils.CheckAccess())
            {
                return (bool?)DelegateUtils.Invoke(new Func<bool>(IsDataValid)) ?? false;
            }

            if (CurrentMode == LPRMasterDataEditMode.ADD)
            {
                if (LicensePlateText == "" || LicensePlateText.Contains('\''))
                {
                    return false;
                }
            }

            if (EmailTo.Contains('\'') ||
                EmailSubject.Contains('\'') ||
                EmailText.Contains('\'') ||
                EmailTo.Contains(')') ||
                EmailSubject.Contains(')') ||
                EmailText.Contains(')'))
            {
                return false;
            }

            return IsGenericDataValid();
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so each line reads "field has a title, is mandatory,
        /// and is empty". For example, header 2 titled and mandatory with ThirdGenericField ""
        /// makes the data invalid. Untitled fields are never required. All ten values must also
        /// pass the character check.
        /// </summary>
        private bool IsGenericDataValid()
        {
            var allEntriesValid = true;
            var headers = GenericFieldHeaders;

            if (headers[0].Title != "" && headers[0].Obligation && FirstGenericField == "" || 
                headers[1].Title != "" && headers[1].Obligation && SecondGenericField== "" || 
                headers[2].Title != "" && headers[2].Obligation && ThirdGenericField== "" || 
                headers[3].Title != "" && headers[3].Obligation && FourthGenericField== "" || 
                headers[4].Title != "" && headers[4].Obligation && FifthGenericField== "" || 
                headers[5].Title != "" && headers[5].Obligation && SixthGenericField== "" || 
                headers[6].Title != "" && headers[6].Obligation && SeventhGenericField== "" || 
                headers[7].Title != "" && headers[7].Obligation && EighthGenericField== "" || 
                headers[8].Title != "" && headers[8].Obligation && NinethGenericField== "" || 
                headers[9].Title != "" && headers[9].Obligation && TenthGenericField== "") 
            {
                allEntriesValid = false;
            }
            if (CheckForInvalid(FirstGenericField) ||
                CheckForInvalid(SecondGenericField) ||
                CheckForInvalid(ThirdGenericField) ||
                CheckForInvalid(FourthGenericField) ||
                CheckForInvalid(FifthGenericField) ||
                CheckForInvalid(SixthGenericField) ||
                CheckForInvalid(SeventhGenericField) ||
                CheckForInvalid(EighthGenericField) ||
                CheckForInvalid(NinethGenericField) ||
                CheckForInvalid(TenthGenericField))
            {
                allEntriesValid = false;
            }
            return allEntriesValid;
        }

        /// <summary>
        /// True when the value holds an apostrophe or a closing parenthesis.
        /// </summary>
        private bool CheckForInvalid(string field)
        {
            return field.Contains('\'') || field.Contains(')');
        }

        #region AdHoc
        /// <summary>
        /// Each queue entry holds the record, a flag that opens it in EDIT mode when true and in
        /// ADD mode otherwise, and the installation to load it from. The lock guards changes to the
        /// list, while the Count checks below read it outside the lock.
        /// </summary>
        private readonly object _queueLockObject = new object();
        private List<Tuple<LPRMasterData, bool, Guid>> _adHocQueue = new List<Tuple<LPRMasterData, bool, Guid>>();

        public string CurrentQueueCountText
        {
            get => _currentQueueCountText;
            set => Set(ref _currentQueueCountText, value);
        }

        private bool _enableQueueItemsInGui;
        public bool EnableQueueItemsInGui
        {
            get => _enableQueueItemsInGui;
            set => Set(ref _enableQueueItemsInGui, value);
        }

        /// <summary>
        /// Adds an LPRMasterData to the adhoc queue.
        /// Must be executed in GUI thread.
        /// </summary>
        /// <param name="data">LPRMasterData to be added</param>
        /// <param name="isOutdated">Whether the license plate of the LPRMasterData is outdated</param>
        /// <param name="installationID">The installation in which the LPRMasterData is to be added</param>
        /// <returns>The length of the queue after adding the data</returns>
        public int AddLprMasterData(LPRMasterData data, bool isOutdated, Guid installationID)
        {
            // A plate text already queued is refused with -1 and nothing is added or shown.
            lock (_queueLockObject)
            {
                foreach (Tuple<LPRMasterData, bool, Guid> item in _adHocQueue)
                {
                    if (item.Item1.LicensePlateText == data.LicensePlateText)
                    {
                        return -1;
                    }
                }

                _adHocQueue.Add(new Tuple<LPRMasterData, bool, Guid>(data, isOutdated, installationID));
            }

            // The first entry is shown at once, under the current mode and installation.
            if (_adHocQueue.Count == 1)
            {
                LicensePlate = data;
                UpdateGui();
            }

            // The text counts entries waiting behind the one on screen. For example, a third add
            // returns 3 and passes 2.
            if (_adHocQueue.Count > 1)
            {
                EnableAdHocGuiItems();
                UpdateCurrentQueueCount(_adHocQueue.Count - 1);
            }

            return _adHocQueue.Count;
        }

        /// <summary>
        /// Queues a plate that has no record yet as always valid, with the flag false, so it opens
        /// in ADD mode when loaded from the queue.
        /// </summary>
        public int AddUnknownLprMasterData(string licensePlateText, Guid installationID)
        {
            var data = new LPRMasterData
            {
                AlwaysValid = true,
                LicensePlateText = licensePlateText
            };

            return AddLprMasterData(data, false, installationID);
        }

        private bool LoadNextMasterDataFromQueue()
        {

            // Entries matching either the form's plate text or LicensePlate's text are removed,
            // because the user may have edited the text before saving or cancelling.
            lock (_queueLockObject)
            {
                //remove old (maybe invalid) entries in queue
                _adHocQueue.RemoveAll(item => item.Item1.LicensePlateText == LicensePlateText);
                _adHocQueue.RemoveAll(item => item.Item1.LicensePlateText == LicensePlate.LicensePlateText);
            }

            if (_adHocQueue.Count == 0)
            {
                return false;
            }

            if (_adHocQueue.Count == 1)
            {
                // Only the entry about to be shown remains, so the queue controls are hidden.
                EnableQueueItemsInGui = false;
            }

            if (_adHocQueue.Count > 1)
            {
                UpdateCurrentQueueCount(_adHocQueue.Count);
            }

            // The queue head is now the entry on screen. It stays in the queue until the next call
            // removes it by its plate text.
            Tuple<LPRMasterData, bool, Guid> item = _adHocQueue[0];
            LicensePlate = item.Item1;
            LicensePlate.CreatedBy = _installationRepository.GetInstallationFacade(_installationId).AuthAgent.CurrentUserID;
            // InitForAdhoc forces ADD mode, so it runs before the entry's mode is set.
            InitForAdhoc(item.Item3);
            // InitForAdhoc has just set ADD, and the entry's flag now decides the final mode.
            // UpdateGui then refills the form under that mode.
            if (item.Item2)
            {
                CurrentMode = LPRMasterDataEditMode.EDIT;
            }
            else
            {
                CurrentMode = LPRMasterDataEditMode.ADD;
            }


            UpdateGui();
            return true;
        }

        private void UpdateCurrentQueueCount(int count)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<int>(UpdateCurrentQueueCount), count);
                return;
            }

            CurrentQueueCountText = string.Format(Resource1.Lpr_MasterDataEditor_MoreItemsInQueue, count);
        }

        /// <summary>
        /// Skips the entry on screen without saving. The window is hidden only when nothing is left
        /// to show.
        /// </summary>
        private void CancelCommandHandler()
        {
            if (!LoadNextMasterDataFromQueue())
            {
                HideDialog();
            }
        }

        /// <summary>
        /// Drops every queued entry, hides the queue controls, resets the count text and hides the
        /// window.
        /// </summary>
        private void CancelAllCommandHandler()
        {
            lock (_queueLockObject)
            {
                _adHocQueue.Clear();
            }
            DisableAdHocGuiItems();
            UpdateCurrentQueueCount(0);
            HideDialog();
        }

        /// <summary>
        /// On success, the wait cursor is reset and the next queued entry is shown, or the dialog
        /// closes. On failure, only the cursor is reset and the form stays open with the user's
        /// input.
        /// </summary>
        private void OkayCommandHandler()
        {
            DelegateUtils.SetWaitCursor();
            StoreLPRMasterDataAsync(
                () =>
                {
                    DelegateUtils.ResetWaitCursor();
                    if (!LoadNextMasterDataFromQueue())
                    {
                        CloseDialog();
                    }
                },
                DelegateUtils.ResetWaitCursor);
        }
        #endregion

        #region Set Dates Command
        private readonly int _secondsPerDay = 24 * 60 * 60;

        /// <summary>
        /// For example, at 14:30 the range runs from 00:00:00 to 23:59:59 of today. IsAlwaysValid
        /// is cleared so that the range takes effect.
        /// </summary>
        private void TodayCommandHandler()
        {
            ValidFrom = DateTime.Now.Date;
            ValidTill = ValidFrom.AddSeconds(_secondsPerDay - 1);
            IsAlwaysValid = false;
        }

        private void TomorrowCommandHandler()
        {
            // Same one-day range as Today, shifted forward by one day.
            ValidFrom = DateTime.Now.Date.AddDays(1);
            ValidTill = ValidFrom.AddSeconds(_secondsPerDay - 1);
            IsAlwaysValid = false;
        }

        private void ThisWeekCommandHandler()
        {
            // DayOfWeek counts Sunday as 0, so the start is the Monday of the current week. On a
            // Wednesday (3) that is today - 3 + 1 = 2 days back. On a Sunday (0) it is tomorrow.
            // The range ends at Sunday 23:59:59.
            ValidFrom = DateTime.Today.AddDays(-1 * (int)DateTime.Today.DayOfWeek + 1);
            ValidTill = ValidFrom.AddSeconds(7 * _secondsPerDay - 1);
            IsAlwaysValid = false;
        }

        private void NextWeekCommandHandler()
        {
            // Steps back to the Sunday that starts the current DayOfWeek week, then adds 8 days to
            // reach the following Monday. On a Wednesday this is the Monday five days ahead, and
            // on a Sunday it is eight days ahead.
            var start = DateTime.Now.Date;
            start = start.Subtract(new TimeSpan((int)start.DayOfWeek, 0, 0, 0));
            start = start.AddDays(8);
            ValidFrom = start;
            ValidTill = ValidFrom.AddSeconds(7 * _secondsPerDay - 1);
            IsAlwaysValid = false;
        }

        private void NeverCommandHandler()
        {
            // Writes the fixed past range and clears IsAlwaysValid so that the range is applied.
            ValidFrom = NeverValidFrom;
            ValidTill = NeverValidTill;
            IsAlwaysValid = false;
        }
        #endregion

        #region WindowPositions

        /// <summary>
        /// Writes the position back to the shared configuration. The cast to int truncates any
        /// fractional part.
        /// </summary>
        protected override void StoreNewWindowPositionLeft()
        {
            ConfigurationManager.Conf.LprMasterDataItemEditorLocation.Left = (int)WindowPositionLeft;
        }

        protected override void StoreNewWindowPositionTop()
        {
            ConfigurationManager.Conf.LprMasterDataItemEditorLocation.Top = (int)WindowPositionTop;
        }
        #endregion

        #region Window closing or hiding

        /// <summary>
        /// IsViewClosed is set only if a view handler exists. Once set, the next UpdateGui rebuilds
        /// the group list to include view-only groups.
        /// </summary>
        private void HideDialog()
        {
            if (HideView != null)
            {
                HideView.Invoke();
                IsViewClosed = true;
            }
        }

        /// <summary>
        /// Closes the dialog
        /// </summary>
        private void CloseDialog()
        {
            HideDialog();
        }
        #endregion

        /// <summary>
        /// Marshals to the UI thread before changing the bound flag, because AddLprMasterData may
        /// be called from another thread.
        /// </summary>
        private void EnableAdHocGuiItems()
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(EnableAdHocGuiItems);
                return;
            }

            EnableQueueItemsInGui = true;
        }

        private void DisableAdHocGuiItems()
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(DisableAdHocGuiItems);
                return;
            }

            EnableQueueItemsInGui = false;
        }
    }
}
