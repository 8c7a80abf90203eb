/*
 * Runs LPR queries for one installation and shows the results in two bound collections, one for
 * individual events and one for statistics. A query dialog collects the filter settings. The fetch
 * then runs on a background task against the installation's recognition agent, and the results are
 * marshalled back to the UI thread. Init must be called with an installation ID before any query
 * runs; until then StartQueryCommand does nothing and the agent wrappers resolve Guid.Empty.
 * StatisticsOnly is set when a query starts and decides which collection an export writes.
 * Selecting a row raises SelectionChanged and enables the master data command, which opens an add,
 * edit or view dialog for the selected plate.
 */
using GalaSoft.MvvmLight;
using Microsoft.Win32;
using Lanratra.Analytics.Contract.Enums;
using Color = System.Windows.Media.Color;
using CountryCode = SolneDor.Base.CountryCode;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.TextResources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using SolneDor.Controls.LPR;
using Resource = Lanratra.Shared.UI.Contract.Resources.Resource;

namespace SolneDor.Controls.ViewModels.LPR
{
    /// <summary>
    /// Holds the query dialog state, both result grids, the selected event and the three commands
    /// for one installation at a time.
    /// </summary>
    public class LprResultViewModel : ObservableObject
    {
        #region Attributes

        private readonly IInstallationRepository _installationRepository;
        private readonly IDialogService _dialogService;
        /// <summary>
        /// Gates StartQueryCommandHandler. It becomes true only at the end of Init and is never
        /// reset, so a later Init call just switches the installation.
        /// </summary>
        private bool _initDone;
        /// <summary>
        /// Created once in the constructor and reused for every query, so the filter choices stay
        /// between dialog openings. The start handler reads FilterStatisticsOnly and SortBy from it
        /// after the dialog closes, and the master data handler reads FilterStatisticsOnly from it
        /// too.
        /// </summary>
        private readonly LprModeQueryDialogViewModel _dialogViewModel;

        /// <summary>
        /// Indicates if an LPR Server is available.
        /// </summary>
        private bool _lprAvailable;

        // selected LPREventData of datagrid
        private LprModeResultItemViewModel _selectedLprEvent;

        /// <summary>
        /// Set only when a statistics query starts. A filter mode with no mapped header gives an
        /// empty header.
        /// </summary>
        private string _firstColumnForStatistics;
        private bool _statisticsOnly;

        #endregion

        #region Public properties

        /// <summary>
        /// Indicates if an LPR Server is available.
        /// </summary>
        public bool LprAvailable
        {
            get { return _lprAvailable; }
            // ObservableObject.Set raises PropertyChanged only when the value actually changes.
            set { Set(ref _lprAvailable, value); }
        }

        #endregion

        #region Custom events

        /// <summary>
        /// Subscribers receive the raw LPREventData of the selected row, not its row view model.
        /// </summary>
        public delegate void SelectedEventChangedHandler(LPREventData eventData);

        /// <summary>
        /// Occurs when another LPR event is selected.
        /// </summary>
        public event SelectedEventChangedHandler SelectionChanged;

        #endregion

        #region Binding methods

        /// <summary>
        /// Stores the results of an LPR event query for data binding.
        /// </summary>
        public ObservableCollection<LprModeResultItemViewModel> EventResultsBinding {get;}

        public LprModeResultItemViewModel SelectedLprEvent
        {
            get { return _selectedLprEvent; }
            set
            {
                // Set returns false when the same row is assigned again, so re-selecting it raises
                // neither SelectionChanged nor a command refresh.
                if (Set(ref _selectedLprEvent, value))
                {
                    RaiseSelectedLprEventItemChanged();
                }
            }
        }

        /// <summary>
        /// Returns the statistic query results as a data bindable collection.
        /// </summary>
        public ObservableCollection<LprModeStatisticResultItemViewModel> StatisticResultsBinding { get;}

        /// <summary>
        /// The column header for the statistics view (corresponds to the selected filter mode).
        /// </summary>
        public string FirstColumnForStatistics
        {
            get { return _firstColumnForStatistics; }
            set { Set(ref _firstColumnForStatistics, value); }
        }

        #endregion

        #region Additional Binding properties

        /// <summary>
        /// True if last query was a statistics only query, otherwise false.
        /// </summary>
        public bool StatisticsOnly
        {
            get { return _statisticsOnly; }
            set { Set(ref _statisticsOnly, value); }
        }

        #endregion

        #region Security

        /// <summary>
        /// True if user has any LPR (LPR event right or LPR masterdata right), otherwise false.
        /// </summary>
        private bool HasLprRight
        {
            get
            {
                // Looks the installation up through the InstallationManager singleton on every
                // evaluation, using the current _installationID. Before Init that ID is
                // Guid.Empty. Whenever the lookup yields null, the start command stays disabled.
                var insObj = InstallationManager.GetInstance().GetInstallation(_installationID);
                if (insObj == null)
                {
                    return false;
                }

                // Administrators bypass the per-entity right checks.
                if (insObj.AuthAgent.CurrentUserIsAdmin)
                    return true;
                // For other users, the entity agent decides through LprHelper whether any event or
                // master data right exists.
                var lprHelper = new LprHelper();
                return lprHelper.HasAnyLprRights(insObj.EntityAgent);
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// CanExecute of this command runs the installation lookup in HasLprRight each time it is
        /// re-queried.
        /// </summary>
        public RelayCommand StartQueryCommand { get; private set; }

        public RelayCommand ExportCommand { get; protected set; }

        public RelayCommand MasterDataCommand { get; private set; }

        #endregion

        /// <summary>
        /// Wrapper class for EentityAgent
        /// </summary>
        private IEntityAgent EntAgent => _installationRepository.GetInstallationFacade(_installationID).EntityAgent;

        /// <summary>
        /// Wrapper class for RecognitionAgent
        /// </summary>
        protected virtual IRecognitionAgent RecAgent => _installationRepository.GetInstallationFacade(_installationID).RecognitionAgent;

        /// <summary>
        /// One logger shared by all instances. Only the master data handler writes to it, and only
        /// when the master data fetch fails.
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(LprResultViewModel));

        /// <summary>
        /// Filesystem wrapper
        /// </summary>
        public IFileSystem FileSystem { get; set; } = new FileSystem();

        /// <summary>
        /// Readable only inside the class. Both export writers read it and then reset it after a
        /// successful write, so each export needs a fresh path from the save dialog or from the
        /// caller.
        /// </summary>
        public string ExportFilename { private get; set; } = string.Empty;

        /// <summary>
        /// The repository resolves the entity and recognition agents on each access through
        /// EntAgent and RecAgent, so every call uses whichever installation ID is current.
        /// </summary>
        public LprResultViewModel(IInstallationRepository installationRepository, IDialogService dialogService)
        {
            _installationRepository = installationRepository;
            _dialogService = dialogService;
            EventResultsBinding = new ObservableCollection<LprModeResultItemViewModel>();
            StatisticResultsBinding = new ObservableCollection<LprModeStatisticResultItemViewModel>();
            // Shares the repository with the dialog view model. That view model is initialised
            // later, in Init, with the same installation ID.
            _dialogViewModel = new LprModeQueryDialogViewModel(installationRepository);

            // Must run in the constructor because Init and the binding updates call
            // FireCanExecuteChanged on these commands.
            InitCommands();
        }

        /// <summary>
        /// Stays Guid.Empty until Init is called.
        /// </summary>
        private Guid _installationID = Guid.Empty;

        /// <summary>
        /// Initializes the ViewModel.
        /// This method must be invoked after one of the installations is selected.
        /// </summary>
        public void Init(Guid installationID)
        {
            // The ID is stored before the CanExecute refresh, so HasLprRight already checks the
            // new installation. _initDone is set last, once the dialog view model has been
            // initialised.
            _installationID = installationID;
            StartQueryCommand.FireCanExecuteChanged();
            _dialogViewModel.Init(_installationID);
            _initDone = true;
        }

        #region Command init

        /// <summary>
        /// Initializes the commands.
        /// </summary>
        private void InitCommands()
        {
            // Execution just delegates to the handler. All branching happens there.
            StartQueryCommand = new RelayCommand(
                (param) =>
                {
                    StartQueryCommandHandler();
                },

                //CanExecute => true if user has LPR right
                param => HasLprRight);

            // Master Data
            MasterDataCommand = new RelayCommand(
                (param) =>
                {
                    // Enabled only while a row is selected. RaiseSelectedLprEventItemChanged
                    // re-queries this after every selection change.
                    MasterDataCommandHandler();

                },

                //CanExecute => true if an LPR event is selected
                param => SelectedLprEvent != null
                );

            // Export
            ExportCommand = new RelayCommand(
                (param) =>
                {
                    // The CanExecute below checks both collections. UpdateEventsBinding and
                    // UpdateStatisticsBinding re-raise it, so the Export button turns on once
                    // either grid has rows.
                    ExportCommandHandler();
                },
                //CanExecute => true if event or statistics data is not empty
                param => (EventResultsBinding.Count > 0 || StatisticResultsBinding.Count > 0)
            );
        }

        #endregion

        #region Start Query

        /// <summary>
        /// Can be reached from a background thread, through the restart paths in
        /// FetchEventsCallback. It then re-invokes itself on the UI thread and the original call
        /// returns at once.
        /// </summary>
        private void StartQueryCommandHandler()
        {
            // Only the main thread is allowed to open up new windows
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(StartQueryCommandHandler);
                return;
            }

            // Before Init the command silently does nothing. Any dialog result other than true
            // also ends without a query.
            if (_initDone)
            {
                //show query dialog
                var dialogResult = ShowQueryDialog();

                //if OK -> start query
                if (dialogResult == true)
                {
                    // The factory turns the dialog state into query parameters. StatisticsOnly is
                    // updated before the fetch starts, so an export run before the results arrive
                    // already uses the new mode against the old rows.
                    GetEventsQueryParametersFactory factory = new GetEventsQueryParametersFactory();
                    GetEventsQueryParameters parameters = factory.Create(_dialogViewModel);
                    StatisticsOnly = _dialogViewModel.FilterStatisticsOnly;

                    if (_dialogViewModel.FilterStatisticsOnly)
                    {
                        // For statistics, the header is set right away. The time bounds are
                        // converted with TimeConversion because the statistics call takes longs,
                        // while the event path passes the whole parameters object.
                        FirstColumnForStatistics = FilterModeToStatisticsColumnHeader(_dialogViewModel.SortBy);
                        var sortBy = _dialogViewModel.SortBy;
                        long startTimeLong = TimeConversion.DateTimeToLong(parameters.MinimumTime);
                        long stopTimeLong = TimeConversion.DateTimeToLong(parameters.MaximumTime);
                        // Both fetch calls are fire-and-forget. The handler returns while the
                        // background task is still running.
                        FetchStatisticsAsync(parameters.LicensePlate, parameters.GroupIds, parameters.LaneIds, startTimeLong, stopTimeLong, sortBy);
                    }
                    else
                    {
                        FetchEventsAsync(parameters);
                    }
                }
            }
        }

        /// <summary>
        /// Virtual so the dialog can be replaced. Only a result of true starts a query.
        /// </summary>
        protected virtual bool? ShowQueryDialog()
        {
            var dlg = new LprModeQueryDialog { DataContext = _dialogViewModel };
            return _dialogService.ShowDialog(dlg);
        }

        #endregion

        #region Fetch events

        /// <summary>
        /// Fetches all LPR's data asynchronously.
        /// </summary>
        protected virtual void FetchEventsAsync(GetEventsQueryParameters parameters)
        {
            // The task is created unstarted, and its continuation is attached before Start. The
            // continuation runs on a pool thread, so FetchEventsCallback and its helpers marshal
            // to the UI thread wherever they show windows or touch bindings.
            var task = new Task<MethodResult<IEnumerable<LPREventData>>>(() => FetchEvents(parameters));

            // Continue if fetching and adding all events is finished
            task.ContinueWith(t =>
            {
                FetchEventsCallback(t.Result);
            }
            );
            task.Start();
        }

        /// <summary>
        /// When true, an empty result or a No answer to the too-many-events question reopens the
        /// query dialog. Subclasses can override it to stop that loop.
        /// </summary>
        protected virtual bool RestartQueryIfTooManyEvents
        {
            get { return true; }
        }

        /// <summary>
        /// Fetches all LPR events matching the given query parameters.
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        private MethodResult<IEnumerable<LPREventData>> FetchEvents(GetEventsQueryParameters parameters)
        {
            // Start load animation
            DelegateUtils.WaitCursor = true;
            // Blocks the background thread until the server answers. The wait cursor is switched
            // on before this call and off after it.
            var result = RecAgent.GetLprEvents(parameters);

            // Stop load animation
            DelegateUtils.WaitCursor = false;
            return result;
        }

        /// <summary>
        /// Calls the show warning method on the dialog service.
        /// If the method is not called on the UI thread,
        /// its going to be invoked.
        /// </summary>
        /// <param name="message">The message that shall be shown.</param>
        /// <param name="description">A description for the message.</param>
        /// <param name="error">Error state to show</param>
        private void ShowWarning(string message, string description, SolneDor.Base.Error error)
        {
            if (!DelegateUtils.CheckAccess())
            {
                // Re-invokes itself with the same arguments on the UI thread. The dialog service
                // is called only from there.
                DelegateUtils.Invoke(new Action<string, string, SolneDor.Base.Error>(ShowWarning), message, description, error);
                return;
            }

            _dialogService.ShowWarning(message, description, error);
        }

        /// <summary>
        /// Callback method. In the case, that an error occurs while fetching the next event,
        /// this method is going to be invoked and read the error code and show
        /// this error to the user via a warning message dialog.
        /// </summary>
        /// <param name="result">The method result.</param>
        protected void FetchEventsCallback(MethodResult<IEnumerable<LPREventData>> result)
        {
            
            // A server error ends the query with a warning carrying that error. Both grids keep
            // their previous contents.
            if (result.Result != Error.OK)
            {
                ShowWarning(Resource1.Lpr_Error_EventQueryMsg, Resource1.NewQueryViewModel_ErrorFetchingDataFromServer, result.Result);
                return;
            }
            // Materialised once, so the emptiness check, the count and the later processing all
            // use the same list.
            var data = result.ReturnValue.ToList();
            if (!data.Any())
            {
                // The no-data warning passes a null error.
                ShowWarning(Resource1.Lpr_Error_EventQueryMsg, Resource1.NewQueryViewModel_NoDataFound, null);
                if (RestartQueryIfTooManyEvents)
                    StartQueryCommandHandler();
                return;
            }
            // Example: with MaxEventsInLpr at 1000, 1000 events go straight to the grid, but 1001
            // events lead to the question below.
            if (data.Count > ConfigurationManager.Conf.MaxEventsInLpr)
            {
                // Only the main thread is allowed to open up new windows
                if (!DelegateUtils.CheckAccess())
                {
                    // Only this branch needs the UI thread for its dialogs. The call restarts on
                    // the UI thread, runs the earlier checks again and calls ToList on the return
                    // value a second time.
                    DelegateUtils.Invoke(new Action<MethodResult<IEnumerable<LPREventData>>>(FetchEventsCallback), result);
                    return;
                }
                // The question names both the actual event count and the configured maximum.
                string message = string.Format(Resource1.LprModeTooManyEventsMessage1, data.Count) + Environment.NewLine;
                string postMessage = string.Format(Resource1.LprModeTooManyEventsMessage2, ConfigurationManager.Conf.MaxEventsInLpr);
                var dialogResult =_dialogService.ShowQuestion(message + postMessage, Resource1.LprModeTooManyEventsQuestion, false);
                // Yes goes on to the save dialog. If the user answers Yes but cancels the save
                // dialog, or gives any answer other than Yes or No, the method ends with no grid
                // update and no restart.
                if (dialogResult == VmsDialogResult.Yes && ShowExportSaveFileDialog() == true)
                {
                    // The rows go straight to the file and are never bound to the grid, so the
                    // Export command state does not change on this path.
                    DelegateUtils.WaitCursor = true;
                    // Synchronous export on the UI thread. No completion message is
                    // shown on this path, unlike ExportAsync.
                    ExportEvents(CreateLprModeResultItemViewModels(data));
                    DelegateUtils.WaitCursor = false;
                }
                else if (dialogResult == VmsDialogResult.No)
                {
                    // No reopens the query dialog when restarting is enabled, so the user can
                    // narrow the filter.
                    if (RestartQueryIfTooManyEvents)
                        StartQueryCommandHandler();
                    return;
                }
            }
            else
            {
                // Reached only with between one and MaxEventsInLpr events.
                ShowQueryResults(data);
            }
        }

        /// <summary>
        /// Shows the query results of a fetch events method in the data grid.
        /// </summary>
        /// <param name="data">Event data of query.</param>
        private void ShowQueryResults(List<LPREventData> data)
        {
            // Building the rows calls the entity and recognition agents. On the normal path this
            // happens on the background thread, and only the binding update is marshalled.
            var results = CreateLprModeResultItemViewModels(data);
            UpdateEventsBinding(results);
        }

        /// <summary>
        /// Turns raw events into grid rows. It drops events whose group the user can neither modify
        /// nor delete, resolves each group's color and display name, and caches colors by group ID
        /// for the duration of the call.
        /// </summary>
        private Collection<LprModeResultItemViewModel> CreateLprModeResultItemViewModels(List<LPREventData> data)
        {
            var results = new Collection<LprModeResultItemViewModel>();
            // translates group ids to group colors (with cache)
            var groupIdToColor = new Dictionary<long, Color>();

            // A group counts as visible when the current user has the Delete or Modify right on
            // it.
            var visGroups = EntAgent.GetLightweightEntitiesByType(EntityType.LPRGroup)
                .Where(g => g.CurrentUserHasRight(RightType.Delete) || g.CurrentUserHasRight(RightType.Modify))
                .ToList();

            foreach (var eventItem in data)
            {
                // Example: an event in group 7, where the user has neither right, is skipped.
                // Events with GroupID -1 are always kept, whatever rights exist.
                if (eventItem.GroupID != -1 && visGroups.Find(g => g.ID == eventItem.GroupID) == null)
                {
                    continue;
                }
                Color groupColor;
                // The first event of a group costs one heavyweight fetch, and later events of that
                // group read from the cache.
                if (!groupIdToColor.ContainsKey(eventItem.GroupID))
                {
                    var result =EntAgent.GetHeavyweightEntityByID<LicensePlateGroup>(eventItem.GroupID);

                    if (result.Result == Error.OK)
                    {
                        groupColor = result.ReturnValue.DisplayBackColor;
                        // Only a successful fetch is cached under the group's own ID. After a
                        // failure, the next event of that group tries the fetch again.
                        groupIdToColor.Add(eventItem.GroupID,groupColor);
                    }
                    else
                    {
                        // When the group fetch fails, the row falls back to the unknown plates
                        // color, which is cached under key -1 once it has been fetched.
                        if (groupIdToColor.ContainsKey(-1))
                        {
                            groupColor = groupIdToColor[-1];
                        }
                        else
                        {
                            var unknownResult = RecAgent.GetUnknownPlatesBackColor();
                            if (unknownResult.Result == Error.OK)
                            {
                                groupColor = unknownResult.ReturnValue;
                                groupIdToColor.Add(-1, groupColor);
                            }
                            else
                            {
                                // If the unknown plates color can't be read either, the row is
                                // transparent. Nothing is cached, so the next such event asks
                                // again.
                                groupColor = Colors.Transparent;
                            }
                        }
                    }
                }
                else
                {
                    groupColor = groupIdToColor[eventItem.GroupID];
                }

                string groupName;
                // Any negative ID is shown with the unknown group text, filled with the group name
                // stored on the event.
                if (eventItem.GroupID < 0)
                {
                    groupName = string.Format(Resource1.LPR_UnknownGroup, eventItem.GroupName);
                }
                else
                {
                    // A group no longer known to the entity agent is labelled as deleted, again
                    // using the name stored on the event.
                    var groupItem = EntAgent.GetLightweightEntity(eventItem.GroupID);
                    if (groupItem == null)
                    {
                        groupName = string.Format(Resource1.Lpr_Mode_Result_GroupDeleted, eventItem.GroupName);
                    }
                    else
                    {
                        groupName = groupItem.Name;
                    }
                }

                

                var dataItem = new LprModeResultItemViewModel(eventItem, groupName, groupColor);
                results.Add(dataItem);
            }
            return results;
        }

        /// <summary>
        /// Updates the event data of the data grid.
        /// </summary>
        /// <param name="results">The new contents.</param>
        private void UpdateEventsBinding(Collection<LprModeResultItemViewModel> results)
        {
            // Only the main thread is allowed to change the data grid's items source property
            if (!DelegateUtils.CheckAccess())
            {
                // Touching the bound collection is only done on the UI thread, so off-thread calls
                // re-invoke this method there.
                DelegateUtils.Invoke(new Action<Collection<LprModeResultItemViewModel>>(UpdateEventsBinding), results);
                return;
            }

            EventResultsBinding.Clear();
            // The grid shows the rows in reverse of the order the server returned them.
            EventResultsBinding.AddRange(results.Reverse());
            // Lets the Export button react to the new row count.
            ExportCommand.FireCanExecuteChanged();
        }

        #endregion

        #region Statistics query

        /// <summary>
        /// Copies the group and lane IDs into collections on the calling thread. Any lazy sequence
        /// is therefore evaluated here, and the background task works on a fixed snapshot.
        /// </summary>
        private void FetchStatisticsAsync(string text, IEnumerable<long> groups, IEnumerable<long> lanes, long startTime, long stopTime, LprFilterMode sortBy)
        {
            var selectedGroups = new Collection<long>();
            foreach (var group in groups)
            {
                selectedGroups.Add(group);
            }

            var selectedLanes = new Collection<long>();
            foreach (var lane in lanes)
            {
                selectedLanes.Add(lane);
            }

            // Master data filtering is not used for statistics, so null is passed for it.
            var task = new Task<List<List<String>>>(() => FetchStatistics(
                text,
                selectedGroups,
                selectedLanes,
                null,
                startTime,
                stopTime,
                sortBy));
            task.ContinueWith(t =>
            {
                // The same filter mode is handed to the callback, which uses it to turn each row
                // key into display text.
                FetchStatisticsCallback(t.Result, sortBy);
            }
            );
            task.Start();
        }

        /// <summary>
        /// Any server error, or a null result, gives an empty list. The callback then clears the
        /// statistics grid without any warning, unlike the event path.
        /// </summary>
        private List<List<string>> FetchStatistics(string text, IEnumerable<long> groups, IEnumerable<long> lanes, IDictionary<int, string> masterData, long startTime, long stopTime, LprFilterMode sortBy)
        {
            string queryFilter = FilterModeToQueryString(sortBy);

            //Fetch statistic results via communication library
            var result = RecAgent.GetLprStatistics(text, groups, lanes, masterData, startTime, stopTime, queryFilter);
            // Rows are lists of strings. The callback reads the key from the first cell and the
            // count from the second.
            if (result.Result == Error.OK && result.ReturnValue != null)
            {
                return result.ReturnValue;
            }

            return new List<List<string>>();
        }

        /// <summary>
        /// Runs on the background pool thread. Each row key is formatted according to the filter
        /// mode, and entity names are looked up before the list is handed to UI-thread binding.
        /// Keys that can't be parsed as numbers are shown unchanged.
        /// </summary>
        private void FetchStatisticsCallback(List<List<string>> statistics, LprFilterMode filterMode)
        {
            var items = new List<LprModeStatisticResultItemViewModel>();
            foreach (var current in statistics)
            {
                string formattedString;

                switch (filterMode)
                {
                    // Plate text is used as it is.
                    case LprFilterMode.BY_LICENSE_PLATE_TEXT:
                        //filter mode: plate -> no transformation needed
                        formattedString = current[0];
                        break;
                    case LprFilterMode.BY_GROUP:
                        //filter mode: group -> replace ids with group names
                        try
                        {
                            // Example: key "12" shows entity 12's name, or the deleted-group text
                            // with 12 if no such entity exists. Key "-1" shows the unknown plate
                            // text. Key "abc" throws FormatException and is shown raw.
                            var id = long.Parse(current[0]);
                            if (id == -1)
                            {
                                formattedString = Resource1.Lpr_Mode_Result_UnknownLicensePlate;
                            }
                            else
                            {
                                var entity = EntAgent.GetLightweightEntity(id);
                                formattedString = entity != null ? entity.Name : string.Format(Resource1.Lpr_Mode_Result_GroupDeleted, id);
                            }
                        }
                        catch (FormatException)
                        {
                            formattedString = current[0];
                        }
                        catch (OverflowException)
                        {
                            formattedString = current[0];
                        }
                        break;
                    case LprFilterMode.BY_LANE:
                        try
                        {
                            // Lanes have no special -1 case, so any ID without an entity gets the
                            // deleted-lane text.
                            var id = long.Parse(current[0]);
                            var entity = EntAgent.GetLightweightEntity(id);
                            formattedString = entity != null ? entity.Name : string.Format(Resource1.Lpr_Mode_Result_LaneDeleted, id);
                        }
                        catch (FormatException)
                        {
                            formattedString = current[0];
                        }
                        catch (OverflowException)
                        {
                            formattedString = current[0];
                        }
                        break;
                    case LprFilterMode.BY_COUNTRY_CODE:
                        try
                        {
                            // The number is cast straight to CountryCode, so a value with no
                            // matching enum member still reaches GetAbbreviation. Only parse
                            // failures fall back to the raw key.
                            formattedString = CountryCodeUtils.GetAbbreviation((CountryCode)long.Parse(current[0]));
                        }
                        catch (FormatException)
                        {
                            formattedString = current[0];
                        }
                        catch (OverflowException)
                        {
                            formattedString = current[0];
                        }
                        break;
                    default:
                        // Any other filter mode shows the raw key.
                        formattedString = current[0];
                        break;
                }

                // The count stays the string that came from the server. It is neither parsed nor
                // checked.
                var newItem = new LprModeStatisticResultItemViewModel(formattedString, current[1]);

                items.Add(newItem);
            }

            UpdateStatisticsBinding(items);
        }

        private void UpdateStatisticsBinding(List<LprModeStatisticResultItemViewModel> statistics)
        {
            // Only the main thread is allowed to change the bound collections
            if (!DelegateUtils.CheckAccess())
            {
                // Marshals to the UI thread before replacing the bound collection.
                DelegateUtils.Invoke(new Action<List<LprModeStatisticResultItemViewModel>>(UpdateStatisticsBinding), statistics);
                return;
            }

            StatisticResultsBinding.Clear();
            // Unlike the event grid, statistics keep the server's order.
            StatisticResultsBinding.AddRange(statistics);
            ExportCommand.FireCanExecuteChanged();
        }

        #endregion

        #region Master data button

        /// <summary>
        /// Opens the master data dialog for the selected event's plate. It does nothing when the
        /// last dialog setting was statistics only or when no row is selected.
        /// </summary>
        private void MasterDataCommandHandler()
        {
            if (_dialogViewModel == null || _dialogViewModel.FilterStatisticsOnly || SelectedLprEvent == null)
            {
                return;
            }

            // Runs synchronously on the UI thread. The lookup key is the plate stored on the
            // event.
            var masterDataResult = RecAgent.GetLPRMasterData(SelectedLprEvent.Event.LP);
            if (masterDataResult.Result == Error.OK)
            {
                // A successful result with a null value means the plate has no master data yet, so
                // the add path below is taken.
                if (masterDataResult.ReturnValue != null)
                {
                    //master data available: show edit item dialog
                    var groupItem = EntAgent.GetLightweightEntity(masterDataResult.ReturnValue.GroupID);
                    // If the master data points to a group the entity agent doesn't know, nothing
                    // is shown.
                    if (groupItem != null)
                    {
                        LPRMasterDataEditMode mode = LPRMasterDataEditMode.VIEW;
                        // Modify right, or group ID -1, gives edit mode. Otherwise the record
                        // opens read-only.
                        if (groupItem.CurrentUserHasRight(RightType.Modify) || groupItem.ID == -1)
                        {
                            mode = LPRMasterDataEditMode.EDIT;
                        }
                        var editItemViewModel = new LPRMasterDataEditItemWindowViewModel(InstallationManager.GetInstance(), _installationID, masterDataResult.ReturnValue, mode);
                        editItemViewModel.Init();
                        // On the edit path, a failed Init shows a retry error and no dialog opens.
                        if (!editItemViewModel.IsInitialized)
                        {
                            _dialogService.ShowError(Resource1.General_ServerProblem_PleaseRetry_Msg, Resource1.General_ServerProblem_PleaseRetry_Desc);
                            return;
                        }
                        var editItemDlg = new LPRMasterDataEditItemWindow {DataContext = editItemViewModel};
                        // The view model gets the window's Close and Hide methods, so it can end
                        // or hide its own window.
                        editItemViewModel.CloseView = editItemDlg.Close;
                        editItemViewModel.HideView = editItemDlg.Hide;
                        editItemDlg.ShowDialog();
                    }
                }
                else
                {
                    //no master data for license plate available: show add item dialog
                    LPRMasterData rawMasterData = new LPRMasterData(SelectedLprEvent.Text);
                    // The new record starts from the row's displayed text. Here a failed Init only
                    // shows an error asking for manual entry, and the add dialog still opens.
                    var editItemViewModel = new LPRMasterDataEditItemWindowViewModel(InstallationManager.GetInstance(), _installationID, rawMasterData, LPRMasterDataEditMode.ADD);
                    editItemViewModel.Init();
                    if (!editItemViewModel.IsInitialized)
                    {
                        _dialogService.ShowError(Resource1.General_ServerProblem_PleaseEnterManually_Msg, Resource1.General_ServerProblem_PleaseEnterManually_Desc);
                    }
                    var editItemDlg = new LPRMasterDataEditItemWindow {DataContext = editItemViewModel};
                    editItemViewModel.CloseView = editItemDlg.Close;
                    editItemViewModel.HideView = editItemDlg.Hide;
                    editItemDlg.ShowDialog();
                }
            }
            else
            {
                // A failed master data fetch is only logged. The user sees no message.
                Log.Warn(nameof(MasterDataCommandHandler), "Get LPR master data failed because of " + masterDataResult.Result.Code);
            }
        }

        #endregion

        #region Export

        /// <summary>
        /// Maps the filter mode to the column name the statistics query groups by.
        /// BY_LICENSE_PLATE_TEXT and any unmapped mode both fall to the default.
        /// </summary>
        private string FilterModeToQueryString(LprFilterMode filterMode)
        {
            switch (filterMode)
            {
                case LprFilterMode.BY_COUNTRY_CODE:
                    return "COUNTRY_CODE";
                case LprFilterMode.BY_GROUP:
                    return "GROUP_ID";
                case LprFilterMode.BY_LANE:
                    return "LANE_ID";
                default:
                    return "LP_TEXT";
            }
        }

        /// <summary>
        /// Gives the header for the first statistics column. An unmapped mode gives an empty
        /// header.
        /// </summary>
        private string FilterModeToStatisticsColumnHeader(LprFilterMode filterMode)
        {
            switch (filterMode)
            {
                case LprFilterMode.BY_LANE:
                    return Resource1.LPR_Mode_QueryDialog_Lane;
                case LprFilterMode.BY_GROUP:
                    return Resource1.LPR_Mode_QueryDialog_Group;
                case LprFilterMode.BY_LICENSE_PLATE_TEXT:
                    return Resource1.LPR_Mode_QueryDialog_LincensePlate;
                case LprFilterMode.BY_COUNTRY_CODE:
                    return Resource1.LPR_Mode_QueryDialog_Country;
                default:
                    return "";
            }
        }

        /// <summary>
        /// Only a confirmed save dialog starts an export. The returned task is not awaited here,
        /// and completion is reported by ExportCallback.
        /// </summary>
        private void ExportCommandHandler()
        {
            //show save file dialog
            if (ShowExportSaveFileDialog() == true)
            {
                //save logs to file
                ExportAsync();
            }
        }

        /// <summary>
        /// Shows a save file dialog. Sets ExportFilename to the chosen path.
        /// </summary>
        protected virtual bool? ShowExportSaveFileDialog()
        {
            // The suggested name is LPRData_ followed by the current time as yyyyMMdd_HHmm. The
            // filter allows only CSV files.
            var dlg = new SaveFileDialog
            {
                FileName = GenerateDefaultExportFileName(DateTime.Now),
                DefaultExt = ".csv",
                Filter = "CSV (.csv)|*.csv"
            };

            var result = dlg.ShowDialog();

            if (result == true)
            {
                // A cancelled dialog leaves ExportFilename unchanged.
                ExportFilename = dlg.FileName;
            }

            return result;
        }

        /// <summary>
        /// Protected and parameterised by time, so the name can be produced for any given moment.
        /// </summary>
        protected string GenerateDefaultExportFileName(DateTime dateTime)
        {
            return string.Format("LPRData_{0:yyyyMMdd_HHmm}", dateTime);
        }

        /// <summary>
        /// Exports the list of LPR events to a csv file.
        /// </summary>
        public Task ExportAsync()
        {
            // Rows are copied from the bound collections on the calling thread. The background
            // write therefore works on a snapshot while the UI may replace the grid contents.
            // Events are cloned through the LPREventData copy constructor.
            Task task;
            // StatisticsOnly describes the last started query, which decides which grid is
            // written.
            if (StatisticsOnly)
            {
                var items = new List<LprModeStatisticResultItemViewModel>();
                foreach (var vmItem in StatisticResultsBinding)
                {
                    var newItem = new LprModeStatisticResultItemViewModel(vmItem.Text, vmItem.Amount);
                    items.Add(newItem);
                }
                task = new Task(() =>
                {
                    ExportStatistics(items);
                }
                );
            }
            else
            {
                var items = new List<LprModeResultItemViewModel>();
                foreach (var vmItem in EventResultsBinding)
                {
                    var newItem = new LprModeResultItemViewModel(new LPREventData(vmItem.Event), vmItem.GroupName, vmItem.GroupColor);
                    items.Add(newItem);
                }
                task = new Task(() =>
                {
                    ExportEvents(items);
                }
                );
            }

            // The wait cursor is switched on before the task starts. ExportCallback switches it
            // off on the UI thread, whether the write succeeded or failed.
            DelegateUtils.WaitCursor = true;
            task.ContinueWith(ExportCallback);
            task.Start();
            // Returned so callers can await the write. The callback is a separate continuation
            // that may still be running when this task completes.
            return task;
        }

        /// <summary>
        /// Writes one semicolon-separated line per row, in the form time;plate;group, under a
        /// header built from resource strings. Values are written as they are, without quoting.
        /// </summary>
        private void ExportEvents(IEnumerable<LprModeResultItemViewModel> items)
        {
            var lines = new List<string>();
            string header = Resource1.Lpr_Mode_Result_Time + ";" + Resource1.LPR_Mode_QueryDialog_LincensePlate + ";" + Resource1.LPR_Mode_QueryDialog_Group;
            lines.Add(header);
            lines.AddRange(items.Select(item => $"{item.TimeOfOccurence};{item.Text};{item.GroupName}"));
            FileSystem.File.WriteAllLines(ExportFilename, lines);
            ExportFilename = "";
        }

        /// <summary>
        /// Writes two-column lines in the form key;amount under a two-field header, with rows in
        /// grid order.
        /// </summary>
        private void ExportStatistics(List<LprModeStatisticResultItemViewModel> items)
        {
            var lines = new List<string>();
            string header = Resource1.Lpr_Mode_Result_Time + ";" + Resource1.LPR_Mode_QueryDialog_LincensePlate;
            lines.Add(header);
            lines.AddRange(items.Select(item => item.Text + ";" + item.Amount));
            FileSystem.File.WriteAllLines(ExportFilename, lines);
            ExportFilename = "";
        }

        private void ExportCallback(Task result)
        {
            // Only the main thread is allowed to open up new windows
            if (!DelegateUtils.CheckAccess())
            {
                // Re-invokes itself on the UI thread, because the continuation arrives on a pool
                // thread.
                DelegateUtils.Invoke(new Action<Task>(ExportCallback), result);
                return;
            }

            // Stop load animation
            DelegateUtils.WaitCursor = false;

            // A faulted export task carries a non-null Exception. That gives a warning with
            // Error.Unknown instead of the success notice.
            if (result.Exception == null)
            {
                string notification = Resource1.Lpr_Mode_ExportFinished;
                _dialogService.ShowInfo(notification,"");
            }
            else
            {
                string notification = Resource1.Lpr_Mode_ExportFailed;
                _dialogService.ShowWarning(notification, "", Error.Unknown);
            }
        }

        #endregion

        /// <summary>
        /// Subscribers are notified only when a row is selected, so clearing the selection sends no
        /// event. The master data command state is refreshed in both cases.
        /// </summary>
        private void RaiseSelectedLprEventItemChanged()
        {
            //notify ViewModel
            if (SelectionChanged != null && SelectedLprEvent != null)
            {
                // Passes the event data of the selected row, not the row view model.
                SelectionChanged(SelectedLprEvent.Event);
            }

            // Refreshes MasterDataCommand, whose CanExecute depends on whether a row is selected.
            MasterDataCommand.FireCanExecuteChanged();
        }
    }
}
