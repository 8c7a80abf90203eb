/*
 * Backs a report window where the user picks a query category (alarm, user, camera usage or
 * system), a time range and filters, runs the query and shows the results as a flat or grouped
 * list. It also saves, deletes and reloads query templates, all of which live in one heavyweight
 * entity of the current installation. The constructor builds the four query panels and their view
 * models in a fixed order, so _queryPanels, _queryPanelViewModels and CategoryNames share indices
 * with SelectedQueryTypeIndex. SetInstallationID must then be called to bind an installation, add
 * or drop the system category by right, and load templates in the background. Template change
 * events trigger a reload, and Dispose undoes the constructor's subscriptions.
 */
using DevExpress.Xpf.Grid;
using GalaSoft.MvvmLight;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.GridControl;
using SolneDor.Controls.ViewModels.Events;
using SolneDor.TextResources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace SolneDor.Controls.ViewModels.ReportMode
{
    public class ReportModeWindowViewModel : ObservableObject, IDisposable
    {
        // LOGGER
        private static ILogger Log = LoggerFactory.GetLogger(typeof(ReportModeWindowViewModel));

        /// <summary>
        /// Captured on the thread that constructs the view model. GetReportModeTemplatesCallback
        /// uses it to get back onto that thread after the background template load.
        /// </summary>
        private readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;

        /// <summary>
        /// ID of the single heavyweight entity that holds every saved template. It is used for
        /// reads, for writes, and to filter change events in OnHeavyweightEventReceived.
        /// </summary>
        private const long ReportModeTemplatesEntityID = 1066L;
        /// <summary>
        /// Compared with error.Code cast to int after a query. A match is reported as an
        /// information dialog quoting MaxEventsInReport, not as an error, and the returned rows are
        /// still shown.
        /// </summary>
        private const int ResultSizeExceededErrorCode = -50403;

        /// <summary>
        /// Set from the ConfigureCameras right in InitQueryTemplates. It is forced to false
        /// whenever loading the templates fails.
        /// </summary>
        public bool TemplateButtonsVisible { 
            get { return _templateButtonsVisible; }
            set { Set(ref _templateButtonsVisible, value); }
        }
        private bool _templateButtonsVisible;

        /// <summary>
        /// Derived only in the ResultListSecondColumnName setter: it is true when the header text
        /// equals "Source".
        /// </summary>
        public bool IsSystem
        {
            get { return _isSystem; }
            set { Set(ref _isSystem, value); }
        }
        private bool _isSystem;

        public TemplateListViewModel Templates
        {
            get {  return _templates; }
            set { Set(ref _templates, value); }
        }
        private TemplateListViewModel _templates;

        /// <summary>
        /// Column widths are loaded from configuration in Init and written back in
        /// UpdateConfiguration.
        /// </summary>
        public ColumnInfosViewModel ColumnInfos { get; set; } = new ColumnInfosViewModel();

        public TimeFromTillViewModel TimeRestriction { get; set; }

        public bool AuthGranted
        {
            get { return _authGranted; }
            set { Set(ref _authGranted, value); }
        }
        private bool _authGranted = true;

        /// <summary>
        /// Index into _queryPanels and CategoryNames: 0 alarm, 1 user, 2 camera usage, 3 system.
        /// After Set, the switch and ShowQueryPanel run even when the value is unchanged. Any value
        /// outside 0 to 3 leaves the header as it was, and ShowQueryPanel ignores it.
        /// </summary>
        public int SelectedQueryTypeIndex
        {
            get { return _selectedQueryTypeIndex; }
            set
            {
                Set(ref _selectedQueryTypeIndex, value);
                switch (value)
                {
                    case 0:
                        ResultListSecondColumnName = Resource1.HeaderAlarm;
                        break;
                    case 1:
                        ResultListSecondColumnName = Resource1.HeaderUser;
                        // For the user category the panel is first cleared, and then
                        // ShowQueryPanel below assigns the user panel. Bindings therefore see null
                        // and then the panel.
                        QueryPanelToShow = null;
                        break;
                    case 2:
                        ResultListSecondColumnName = Resource1.HeaderCamera;
                        break;
                    case 3:
                        ResultListSecondColumnName = Resource1.HeaderSystem;
                        break;
                    default:
                        break;
                }

                ShowQueryPanel(value);
            }
        }
        /// <summary>
        /// Starts at -1 so that the constructor's assignment of 0 counts as a change.
        /// </summary>
        private int _selectedQueryTypeIndex = -1;

        public string ResultListSecondColumnName
        {
            get { return _resultListSecondColumnName; }
            set
            {
                // Set returns true only when the value really changed, so IsSystem is recomputed
                // only then.
                if (Set(ref _resultListSecondColumnName, value))
                {
                    IsSystem = value == "Source";
                }
            }
        }
        private string _resultListSecondColumnName;

        /// <summary>
        /// Assigned by ShowQueryPanel and cleared briefly when the user category is selected.
        /// </summary>
        public UserControl QueryPanelToShow
        {
            get { return _queryPanelToShow; }
            set
            {
                Set(ref _queryPanelToShow, value);
            }
        }
        private UserControl _queryPanelToShow;

        public ObservableCollection<QueryResultItemViewModel> ResultItemsBinding
        {
            get { return _resultItemsBinding; }
            set { Set(ref _resultItemsBinding, value); }
        }
        private ObservableCollection<QueryResultItemViewModel> _resultItemsBinding;
        /// <summary>
        /// UserControls in category order. Their DataContext is cast to QueryPanelViewModel
        /// whenever a query runs, a template is saved or a template is applied.
        /// </summary>
        private Collection<UserControl> _queryPanels;

        private Guid _installationID;

        /// <summary>
        /// Checked against branch 0 and the installation currently in _installationID, so it must
        /// be read only after that field is assigned.
        /// </summary>
        private bool IsSystemQueryAvailable
        {
            get
            {
                return RightsCheck.CurrentUserHasRight(_installationID, 0, RightType.SystemAlarmLog);
            }
        }

        /// <summary>
        /// Kept separately so SetInstallationID can add or remove this panel's category name by
        /// right.
        /// </summary>
        private SystemQueryPanelViewModel _systemQueryPanelViewModel;
        /// <summary>
        /// Same category order as _queryPanels, including the system view model. Each one receives
        /// the installation ID and is disposed in Dispose.
        /// </summary>
        private List<QueryPanelViewModel> _queryPanelViewModels;

        #region Binding
        /// <summary>
        /// Filled in category order by InitQueryPanels. The system entry, added last, stays only
        /// while the current user holds the SystemAlarmLog right.
        /// </summary>
        public ObservableCollection<string> CategoryNames { get; set; }
        /// <summary>
        /// Raised by ButtonExportClicked. The export itself is done by whoever subscribes.
        /// </summary>
        public event Action ExportClicked;
        public event Action ToggleAllClicked;
        #endregion

        public void SetInstallationID(Guid installationID)
        {
            // Assigned first because IsSystemQueryAvailable and InitQueryTemplates both read it.
            _installationID = installationID;

            if (IsSystemQueryAvailable)
            {
                // The Contains check keeps repeated calls with the right granted from adding the
                // system name twice.
                if (!CategoryNames.Contains(_systemQueryPanelViewModel.GetCategoryName()))
                {
                    CategoryNames.Add(_systemQueryPanelViewModel.GetCategoryName());
                }
            }
            else
            {
                // The system name is the last entry, so when it is selected the selection moves to
                // the alarm category before the name is removed. Example: four names with index 3
                // selected; the index becomes 0, then the list shrinks to three. Remove does
                // nothing if the name is already absent.
                if (SelectedQueryTypeIndex == CategoryNames.Count - 1)
                {
                    SelectedQueryTypeIndex = 0;
                }
                CategoryNames.Remove(_systemQueryPanelViewModel.GetCategoryName());
            }
            _queryPanelViewModels.ForEach(vm => vm.InstallationID = installationID);
            // Reloads templates and recomputes the template button rights for the new
            // installation.
            InitQueryTemplates();
        }
        
        public void ShowQueryPanel(int index)
        {
            // Out-of-range indices, including the initial -1, leave the shown panel unchanged.
            if (index >= 0 && index < _queryPanels.Count)
            {
                QueryPanelToShow = _queryPanels[index];
            }
        }
                
        public void SetSelectedTimeToOneDay()
        {
            // One shared "now" for both ends makes the range exactly one day long.
            // SetSelectedTimeToOneWeek below does the same for seven days.
            DateTime now = DateTime.Now;

            TimeRestriction.From.Value = now - TimeSpan.FromDays(1);
            TimeRestriction.Till.Value = now;
        }

        public void SetSelectedTimeToOneWeek()
        {
            DateTime now = DateTime.Now;

            TimeRestriction.From.Value = now - TimeSpan.FromDays(7);
            TimeRestriction.Till.Value = now;
        }

        public void ButtonStartClicked()
        {
            try
            {
                long btStart = TimeConversion.DateTimeToLong(TimeRestriction.From.Value);
                long btEnd = TimeConversion.DateTimeToLong(TimeRestriction.Till.Value);
                // An empty range, where start equals end, is rejected as well as a reversed one,
                // and no query runs.
                if (btStart >= btEnd)
                {
                    string dialogCaption = Resource1.DescriptionInvalidEntry;
                    string dialogContent = string.Format(Resource1.TimeControl_Invalid_From_To, Resource1.TimeControl_From_Colon, Resource1.TimeControl_To_Colon);
                    VmsDialogs.ShowInfo(dialogCaption, dialogContent);
                    return;
                }

                DelegateUtils.SetWaitCursor();

                #region Query
                // The selected index maps directly onto _queryPanels. The panel view model does
                // the query and keeps its own result collection.
                QueryPanelViewModel viewModel = (QueryPanelViewModel)_queryPanels[SelectedQueryTypeIndex].DataContext;
                Error error = viewModel.Query(btStart, btEnd);
                // Kept so switching between flat and grouped display can rebuild
                // ResultItemsBinding without querying again.
                _queryResult = viewModel.ResultItemsBinding;
                SetResultItemsBinding();
                // The cursor is reset before any dialog is shown. The results are already bound at
                // this point, so a truncated result still appears behind the limit message.
                DelegateUtils.ResetWaitCursor();
                if ((int)error.Code == ResultSizeExceededErrorCode)
                {
                    string dialogCaption = Resource1.ReportModeResultLimitExceededMsg;
                    string dialogContent = string.Format(Resource1.ReportModeResultLimitExceededDesc, ConfigurationManager.Conf.MaxEventsInReport);
                    VmsDialogs.ShowInfo(dialogCaption, dialogContent);
                }
                else if (error != Error.OK)
                {
                    VmsDialogs.ShowError(Resource1.ReportModeError, string.Empty, error);
                }
                else if (viewModel.ResultItemsBinding.Count == 0) 
                {
                    VmsDialogs.ShowInfo(Resource1.ReportModeNoResult, string.Empty);
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Exceptions only reset the cursor and are logged at info level. The user sees no
                // dialog.
                DelegateUtils.ResetWaitCursor();
                Log.Info(nameof(ButtonStartClicked), "Exception (" + ex.GetType() + "): " + ex.Message + " @ " + ex.Source);
            }
        }
        
        /// <summary>
        /// Result collection of the last query, shared by reference with the panel view model that
        /// produced it.
        /// </summary>
        private ObservableCollection<QueryResultItemViewModel> _queryResult;

        /// <summary>
        /// A non-null DetailDescriptor means grouped mode. In that mode EventGrouper's output is
        /// copied into a new collection whose rows expose the "Children" path used by the detail
        /// grid. In flat mode the query's own collection instance is bound directly.
        /// </summary>
        private void SetResultItemsBinding()
        {
            if (DetailDescriptor != null)
            {
                EventGrouper grouper = EventGrouper.DefaultEventGrouper;
                ResultItemsBinding = new ObservableCollection<QueryResultItemViewModel>(grouper.Group(_queryResult).Cast<QueryResultItemViewModel>());
            }
            else
            {
                ResultItemsBinding = _queryResult;
            }
        }

        public void ButtonExportClicked()
        {
            ExportClicked?.Invoke();
        }

        public void ButtonSaveQueryClicked()
        {
            try
            {
                // The templates entity is read fresh from the installation on every save, rather
                // than taken from the Templates list.
                InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(_installationID);
                
                MethodResult<ReportModeTemplates> result = installation.EntityAgent.GetHeavyweightEntityByID<ReportModeTemplates>(ReportModeTemplatesEntityID);
                if (result.Result == Error.OK)
                {
                    ReportModeTemplates templates = result.ReturnValue;

                    TemplateViewModel selectedTemplate = Templates.SelectedEntry;

                    ReportModeTemplate newTemplate;
                    long newTemplateID = 0;
                    if (templates.Templates.Count > 0)
                    {
                        // A new ID is one above the largest existing ID, or 0 when none exist.
                        // Example: IDs 0, 3 and 5 give 6.
                        newTemplateID = templates.Templates.Max(t => t.ID) + 1;
                    }

                    // With nothing or the empty entry selected, a blank template gets a default
                    // name built from the new ID. Otherwise the selected template is copied under
                    // the new ID and keeps its name, so the dialog starts from the current choice.
                    if (selectedTemplate == null || selectedTemplate.Equals(TemplateViewModel.EmptyTemplateViewModel))
                    {
                        newTemplate = new ReportModeTemplate();

                        newTemplate.ID = newTemplateID;
                        newTemplate.Name = string.Format(Resource1.ReportMode_TemplateNewDefaultName, newTemplateID);
                    }
                    else
                    {
                        newTemplate = selectedTemplate.CreateModel();

                        newTemplate.ID = newTemplateID;
                        newTemplate.Name = selectedTemplate.Text;
                    }

                    ReportModeSaveQueryDialog dialog = new ReportModeSaveQueryDialog();

                    TemplateViewModel viewModel = TemplateViewModel.CreateViewModel(newTemplate);

                    dialog.DataContext = viewModel;
                    // Only a true result saves. A false or null result from the dialog ends the
                    // method without writing anything.
                    if (VmsDialogs.ShowDialog(dialog) == true)
                    {
                        // The model is rebuilt from the edited view model. Its time fields are
                        // then overwritten from the current time range and stamped with the save
                        // moment, which ReportTemplateSelected later uses to shift dates relative
                        // to "now".
                        newTemplate = viewModel.CreateModel();
                        newTemplate.RelativeToTime = TimeConversion.DateTimeToLong(DateTime.Now);
                        newTemplate.FromDate = TimeConversion.DateTimeToLong(TimeRestriction.From.Date);
                        newTemplate.TillDate = TimeConversion.DateTimeToLong(TimeRestriction.Till.Date);
                        newTemplate.FromTime = TimeConversion.DateTimeToLong(TimeRestriction.From.TimeOfDay);
                        newTemplate.TillTime = TimeConversion.DateTimeToLong(TimeRestriction.Till.TimeOfDay);

                        QueryPanelViewModel queryPanel = (QueryPanelViewModel)_queryPanels[SelectedQueryTypeIndex].DataContext;
                        // The category index is stored as ReportType and later assigned back to
                        // SelectedQueryTypeIndex, so it depends on the fixed panel order.
                        newTemplate.ReportType = SelectedQueryTypeIndex;
                        // Cleared first so event types copied from the selected template are fully
                        // replaced by the panel's current ones. SourceIDs, by contrast, are
                        // replaced only when the panel returns a non-null list.
                        newTemplate.EventTypes.Clear();
                        if (queryPanel.GetEventTypes() != null)
                        {
                            foreach (var item in queryPanel.GetEventTypes())
                            {
                                newTemplate.EventTypes.Add((long)item);
                            }
                        }
                        if (queryPanel.GetCheckedItemIDs() != null)
                        {
                            newTemplate.SourceIDs = new List<long>(queryPanel.GetCheckedItemIDs());
                        }

                        //Check for existing entry
                        TemplateViewModel existingTemplate = Templates.GetChildViewModel(newTemplate);
                        // When GetChildViewModel finds a match, the user is asked whether to
                        // overwrite it.
                        if (existingTemplate == null)
                        {
                            Templates.AddChildModel(newTemplate);
                            Templates.Sort();
                        }
                        else
                        {
                            VmsDialogResult query = VmsDialogs.ShowQuestion(Resource1.ReportMode_TemplateOverwriteQuestionTitle, string.Format(Resource1.ReportMode_TemplateOverwriteQuestionText, newTemplate.Name), true);
                            if (query == VmsDialogResult.Yes)
                            {
                                // Yes stores the template through the same AddChildModel and Sort
                                // path as a new one.
                                Templates.AddChildModel(newTemplate);
                                Templates.Sort();
                            }
                            else if (query == VmsDialogResult.No)
                            {
                                // No restarts the whole save flow: the entity is reread and the
                                // dialog reopens with fresh defaults. The return keeps this outer
                                // call from writing anything afterwards. Any other answer cancels
                                // the save.
                                ButtonSaveQueryClicked();
                                return;
                            }
                            else
                            {
                                return;
                            }
                        }
                       
                        // Writes the current template list into the freshly read entity and then
                        // persists it. A failed write is shown as an error dialog.
                        Templates.UpdateModel(templates);

                        Error error = installation.EntityAgent.SetEntity(templates);
                        if (error != Error.OK)
                        {
                            VmsDialogs.ShowError(string.Empty, string.Empty, error);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one while reading the entity, is only logged at info
                // level.
                Log.Info(nameof(ButtonSaveQueryClicked), "Exception (" + ex.GetType() + "): " + ex.Message + " @ " + ex.Source);
            }
        }

        public void ButtonDeleteQueryClicked()
        {
            try
            {
                TemplateViewModel template = Templates.SelectedEntry;
            
                // Needs a real template selected. The empty entry or no selection produces the
                // "not selected" hint.
                if (template != null && !template.Equals(TemplateViewModel.EmptyTemplateViewModel))
                {                    
                    if (VmsDialogs.ShowQuestion(Resource1.ReportMode_TemplateDeleteQuestionTitle, string.Format(Resource1.ReportMode_TemplateDeleteQuestionText, template.Text), true) == VmsDialogResult.Yes)
                    {
                        Log.Info(nameof(ButtonDeleteQueryClicked), "Delete selected report template");
                        int index = Templates.Elements.IndexOf(template);
                        // The selection moves before removal, to the previous element, or to the
                        // next one when the first element is deleted and others remain. Example:
                        // deleting index 2 selects index 1; deleting index 0 of three selects
                        // index 1.
                        if (index > 0)
                        {
                            Templates.SelectedEntry = Templates.Elements[index - 1];
                        }
                        else if (Templates.Elements.Count > 1)
                        {
                            Templates.SelectedEntry = Templates.Elements[index + 1];
                        }
                        // The element is removed from the local list before the entity is read.
                        // The stored entity is then rewritten from that list through UpdateModel.
                        Templates.Elements.Remove(template);
                        InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(_installationID);

                        MethodResult<ReportModeTemplates> result = installation.EntityAgent.GetHeavyweightEntityByID<ReportModeTemplates>(ReportModeTemplatesEntityID);
                        if (result.Result == Error.OK)
                        {
                            ReportModeTemplates templates = result.ReturnValue;
                            Templates.UpdateModel(templates);

                            // The result of this write is not checked.
                            installation.EntityAgent.SetEntity(templates);
                        }
                    }
                }
                else
                {
                    VmsDialogs.ShowInfo(Resource1.ReportMode_TemplateNotSelectedTitle, Resource1.ReportMode_TemplateNotSelectedText);
                }
            }
            catch (Exception ex)
            {
                Log.Error(nameof(ButtonDeleteQueryClicked), "Exception (" + ex.GetType() + "): " + ex.Message + " @ " + ex.Source);
            }
        }

        public void ReportTemplateSelected()
        {
            TemplateViewModel template = Templates.SelectedEntry;
            // Date parts are always shifted to the present through GetRelativeDateTime.
            // Time-of-day parts are shifted only when IsTimestampRelative is set; otherwise the
            // stored times are used as they are.
            if (template != null && template != TemplateViewModel.EmptyTemplateViewModel)
            {
                ReportModeTemplate model = template.CreateModel();
                TimeRestriction.From.Date = TimeConversion.LongToDateTime(GetRelativeDateTime(model.FromDate, model.RelativeToTime));
                TimeRestriction.Till.Date = TimeConversion.LongToDateTime(GetRelativeDateTime(model.TillDate, model.RelativeToTime));
                if (model.IsTimestampRelative)
                {
                    TimeRestriction.From.TimeOfDay = TimeConversion.LongToDateTime(GetRelativeDateTime(model.FromTime, model.RelativeToTime));
                    TimeRestriction.Till.TimeOfDay = TimeConversion.LongToDateTime(GetRelativeDateTime(model.TillTime, model.RelativeToTime));
                }
                else
                {
                    TimeRestriction.From.TimeOfDay = TimeConversion.LongToDateTime(model.FromTime);
                    TimeRestriction.Till.TimeOfDay = TimeConversion.LongToDateTime(model.TillTime);
                }

                // The category is switched first so that the panel view model looked up next
                // belongs to the template's report type.
                SelectedQueryTypeIndex = model.ReportType;
                QueryPanelViewModel queryPanel = (QueryPanelViewModel)_queryPanels[SelectedQueryTypeIndex].DataContext;
                List<EventType> eventTypes = new List<EventType>();
                // Event types are stored as longs in the template and are cast back to the
                // EventType enum here.
                foreach (long item in model.EventTypes)
                {
                    eventTypes.Add((EventType)item);
                }
                queryPanel.SetEventTypes(eventTypes.ToArray());
                queryPanel.SetCheckedItemIDs(model.SourceIDs);
            }
        }

        /// <summary>
        /// Keeps the distance between a stored value and the moment of saving, measured in
        /// TimeConversion's long units. Example: saved at 1000 with a date of 900, evaluated at
        /// 1500, gives 1400, again 100 before now.
        /// </summary>
        public static long GetRelativeDateTime(long date, long relativeToDate)
        {
            return TimeConversion.DateTimeToLong(DateTime.Now) - relativeToDate + date;
        }

        #region Methods
        /// <summary>
        /// Must run after CategoryNames exists. Each panel and view model pair is added together
        /// with its category name, so all three lists keep the same index order. If an exception
        /// occurs, it is logged and the lists stay partly filled.
        /// </summary>
        private void InitQueryPanels()
        {
            try
            {
                _queryPanels = new Collection<UserControl>();
                _queryPanelViewModels = new List<QueryPanelViewModel>();

                AlarmQueryPanelViewModel alarmViewModel = new AlarmQueryPanelViewModel();
                AlarmQueryPanel queryPanel = new AlarmQueryPanel();
                queryPanel.SetViewModel(alarmViewModel);
                _queryPanels.Add(queryPanel);
                _queryPanelViewModels.Add(alarmViewModel);
                CategoryNames.Add(alarmViewModel.GetCategoryName());

                UserQueryPanelViewModel userViewModel = new UserQueryPanelViewModel();
                UserQueryPanel userQueryPanel = new UserQueryPanel();
                userQueryPanel.SetViewModel(userViewModel);
                _queryPanels.Add(userQueryPanel);
                _queryPanelViewModels.Add(userViewModel);
                CategoryNames.Add(userViewModel.GetCategoryName());

                CamUsageQueryPanelViewModel camViewModel = new CamUsageQueryPanelViewModel();
                CamUsageQueryPanel camQueryPanel = new CamUsageQueryPanel();
                camQueryPanel.SetViewModel(camViewModel);
                _queryPanels.Add(camQueryPanel);
                _queryPanelViewModels.Add(camViewModel);
                CategoryNames.Add(camViewModel.GetCategoryName());
                
                // The system view model is created like the others but also kept in
                // _systemQueryPanelViewModel so its category can be toggled by right later.
                SystemQueryPanelViewModel systemViewModel = new SystemQueryPanelViewModel();
                _queryPanelViewModels.Add(systemViewModel);
                CategoryNames.Add(systemViewModel.GetCategoryName());
                _systemQueryPanelViewModel = systemViewModel;

                SystemQueryPanel systemQueryPanel = new SystemQueryPanel();
                systemQueryPanel.SetViewModel(systemViewModel);
                _queryPanels.Add(systemQueryPanel);

                // Shows the alarm panel at index 0.
                ShowQueryPanel(0);
            }
            catch (Exception ex)
            {
                Log.Error(nameof(InitQueryPanels), "Error Initializing Query Panels: " + ex.Message);
            }
        }

        private void InitQueryTemplates()
        {
            // Reentry through the dispatcher keeps this method on a thread with dispatcher access
            // before it touches bound properties.
            if (!Dispatcher.CurrentDispatcher.CheckAccess())
            {
                Dispatcher.CurrentDispatcher.Invoke(InitQueryTemplates);
                return;
            }
            InstallationFacade currentInstallation = InstallationManager.GetInstance().GetInstallation(_installationID);
            // An unknown installation ID leaves the current Templates and button visibility
            // unchanged.
            if (currentInstallation == null)
            {
                Log.Info(nameof(InitQueryTemplates), "Invalid InstallationID: " + _installationID.ToString());
                return;
            }

            // The current user's branch decides whether the template buttons are visible, through
            // the ConfigureCameras right for that branch.
            long branchID = currentInstallation.EntityAgent.GetLightweightEntity(currentInstallation.AuthAgent.CurrentUserID).GetBranchID();
            currentInstallation.AuthAgent.GetUser(currentInstallation.AuthAgent.CurrentUserID);  

            TemplateButtonsVisible = RightsCheck.CurrentUserHasRight(_installationID, branchID, RightType.ConfigureCameras);

            // The entity is read on a background task. The continuation passes the finished task
            // to GetReportModeTemplatesCallback, which moves back onto the UI dispatcher.
            Task<MethodResult<ReportModeTemplates>> getTemplatesTask = new Task<MethodResult<ReportModeTemplates>>(() => 
                currentInstallation.EntityAgent.GetHeavyweightEntityByID<ReportModeTemplates>(ReportModeTemplatesEntityID));

            getTemplatesTask.ContinueWith(GetReportModeTemplatesCallback);
            getTemplatesTask.Start();
        }

        private void GetReportModeTemplatesCallback(Task<MethodResult<ReportModeTemplates>> task)
        {
            // Continuations run off the UI thread, so the callback re-invokes itself synchronously
            // on the dispatcher captured at construction.
            if (!_dispatcher.CheckAccess())
            {
                _dispatcher.Invoke(new Action<Task<MethodResult<ReportModeTemplates>>>(GetReportModeTemplatesCallback), task);
                return;
            }

            // A faulted read hides the template buttons and keeps the old Templates list.
            if (task.Exception != null)
            {
                TemplateButtonsVisible = false;
                Log.Info(nameof(GetReportModeTemplatesCallback), "Exception: " + task.Exception.Message);
                return;
            }

            MethodResult<ReportModeTemplates> result = task.Result;
            if (result.Result == Error.OK)
            {
                ReportModeTemplates templates = result.ReturnValue;
                TemplateViewModel selectedViewModel = null;
                if (Templates != null)
                {
                    // The old selection is kept before Templates is replaced, because the new list
                    // holds new view model instances.
                    selectedViewModel = Templates.SelectedEntry;
                }

                // Templates is rebuilt from the entity and sorted before the old selection is
                // looked up in it.
                Templates = TemplateListViewModel.CreateViewModel(templates);
                Templates.Sort();

                // The previous selection is found again by ID after the reload. If that template
                // no longer exists in the new set, the empty entry is selected.
                if (selectedViewModel != null)
                {
                    Templates.SelectedEntry = Templates.Elements.FirstOrDefault(a => a.ID == selectedViewModel.ID) ?? TemplateViewModel.EmptyTemplateViewModel;
                }
                else
                {
                    Templates.SelectedEntry = TemplateViewModel.EmptyTemplateViewModel;
                }
            }
            else
            {
                // A non-OK read result is logged, the template buttons are hidden, and the old
                // list stays.
                Log.Info(nameof(GetReportModeTemplatesCallback), "Disable templates: " + result.Result);
                TemplateButtonsVisible = false;
            }
        }
        

        private void OnHeavyweightEventReceived(HeavyweightEvent obj)
        {
            // Only change events for this installation's templates entity trigger a reload,
            // whatever their origin.
            if (obj.Type == EventType.ChangedReportModeTemplates && obj.InstallationID.Equals(_installationID) && obj.SourceID == ReportModeTemplatesEntityID)
            {
                InitQueryTemplates();
            }
        }

        public ReportModeWindowViewModel()
        {
            // Created first because InitQueryPanels adds category names to it.
            CategoryNames = new ObservableCollection<string>();

            ButtonOneDayCommand = new RelayCommand((object param) => SetSelectedTimeToOneDay());
            ButtonOneWeekCommand = new RelayCommand((object param) => SetSelectedTimeToOneWeek());
            ButtonStartCommand = new RelayCommand((object param) => ButtonStartClicked());
            ButtonExportCommand = new RelayCommand((object param) => ButtonExportClicked());
            ButtonSaveQueryCommand = new RelayCommand((object param) => ButtonSaveQueryClicked());
            ButtonDeleteQueryCommand = new RelayCommand((object param) => ButtonDeleteQueryClicked());
            ReportTemplateSelectedCommand = new RelayCommand((object param) => ReportTemplateSelected());
            ShowFlatListCommand = new RelayCommand((object param) => ShowFlatListClicked());
            ShowGroupedListCommand = new RelayCommand((object param) => ShowGroupedListClicked());
            ToggleAllCommand = new RelayCommand((object param) => ToggleAllCommandClicked());
            // The default range covers the hour before construction. From and Till each read
            // DateTime.Now separately.
            TimeRestriction = new TimeFromTillViewModel() { From = new DateAndTimeOfDayViewModel(DateTime.Now.AddHours(-1)), Till = new DateAndTimeOfDayViewModel(DateTime.Now) };
            ResultListSecondColumnName = Resource1.HeaderAlarm;
            InitQueryPanels();
            // The change from -1 to 0 selects the alarm category, sets its header and shows its
            // panel.
            SelectedQueryTypeIndex = 0;
            // Placeholder holding no templates until SetInstallationID triggers the real load.
            Templates = TemplateListViewModel.CreateViewModel(new ReportModeTemplates());

            // Subscriptions to the installation manager and the application view model are made
            // here; Dispose removes them again and disposes the panel view models.
            InstallationManager.GetInstance().HeavyweightEventReceived += OnHeavyweightEventReceived;
            // These handlers keep this instance reachable from InstallationManager and
            // ApplicationViewModel until Dispose removes them.
            ApplicationViewModel.ViewModel.PropertyChanged += ApplicationViewModelOnPropertyChanged;
            
            SetThemeFromApplicationViewModelStyle();
        }

        private void ToggleAllCommandClicked()
        {
            if (ToggleAllClicked != null)
            {
                ToggleAllClicked();
            }
        }

        private void ShowGroupedListClicked()
        {
            // The child grid shows the rows under each group. Its second header copies
            // ResultListSecondColumnName at click time, so a later category change shows up only
            // after grouping is clicked again. The Time column uses the "G" date display format.
            SimpleGridControl childGrid = new SimpleGridControl()
            {
                Columns =
                {
                    new GridColumn
                    {
                        Header = "Time",
                        FieldName = "Time",
                        Width = new GridColumnWidth(150, GridColumnUnitType.Pixel),
                        EditSettings = new DevExpress.Xpf.Editors.Settings.DateEditSettings{ DisplayFormat = "G" },
                    },
                    new GridColumn
                    {
                        Header = ResultListSecondColumnName,
                        FieldName = "SecondColumn",
                        Width = new GridColumnWidth(1, GridColumnUnitType.Star),
                    },
                    new GridColumn
                    {
                        FieldName = "Description",
                        Width = new GridColumnWidth(3, GridColumnUnitType.Star),
                    },
                },
            };
            // Each result row's "Children" property supplies the detail rows. Setting this
            // descriptor switches SetResultItemsBinding into grouped mode.
            DetailDescriptor = new DataControlDetailDescriptor
            {
                ItemsSourcePath = "Children",
                DataControl = childGrid,
            };
            SetResultItemsBinding();
        }

        private void ShowFlatListClicked()
        {
            // Clearing the descriptor switches back to binding the flat query collection directly.
            DetailDescriptor = null;
            SetResultItemsBinding();
        }

        private void ApplicationViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of CurrentStylingMode re-applies the theme.
            if (e.PropertyName.Equals(nameof(ApplicationViewModel.CurrentStylingMode)))
            {
                SetThemeFromApplicationViewModelStyle();
            }
        }
        
        private void SetThemeFromApplicationViewModelStyle()
        {
            // The light mode maps to Office2016White. Every other mode maps to Office2019Black.
            Theme = ApplicationViewModel.ViewModel.CurrentStylingMode == StylingMode.LIGHT ? "Office2016White" : "Office2019Black";
        }

        public ICommand ReportTemplateSelectedCommand { get; set; }

        public ICommand ButtonOneDayCommand { get; set; }

        public ICommand ButtonOneWeekCommand { get; set; }

        public ICommand ButtonStartCommand { get; set; }

        public ICommand ButtonExportCommand { get; set; }

        public ICommand ButtonSaveQueryCommand { get; set; }

        public ICommand ButtonDeleteQueryCommand { get; set; }

        #region Grouping

        /// <summary>
        /// Null means flat display and non-null means grouped display. SetResultItemsBinding
        /// branches on this value.
        /// </summary>
        public DataControlDetailDescriptor DetailDescriptor
        {
            get { return _detailDescriptor; }
            set { Set(ref _detailDescriptor, value); }
        }
        private DataControlDetailDescriptor _detailDescriptor;

        public string Theme
        {
            get { return _theme; }
            set { Set(ref _theme, value); }
        }
        private string _theme;

        public ICommand ShowFlatListCommand { get; set; }

        public ICommand ShowGroupedListCommand { get; set; }

        public ICommand ToggleAllCommand { get; set; }

        #endregion

        public void Init(Base.Configuration.Configuration configuration)
        {
            // Three table columns. These default widths are passed along with the widths stored in
            // configuration.
            int[] defaultWidths = { 150, 450, 450 };
            ColumnInfos.InitColumnWidth(3, configuration.ReportModeTableColumnWidths, defaultWidths);
        }

        public void UpdateConfiguration(Base.Configuration.Configuration configuration)
        {
            // Only writes the widths into the configuration object. Saving the configuration is up
            // to the caller.
            configuration.ReportModeTableColumnWidths = ColumnInfos.GetWidths();
        }

        public void Dispose()
        {
            // Removes the two subscriptions made in the constructor. The panel view models,
            // including the system one, are then disposed.
            InstallationManager.GetInstance().HeavyweightEventReceived -= OnHeavyweightEventReceived;
            ApplicationViewModel.ViewModel.PropertyChanged -= ApplicationViewModelOnPropertyChanged;
            _queryPanelViewModels.ForEach(panel => panel.Dispose());
        }
        #endregion
    }
}
