/*
 * Backs a WPF report window. The user picks a query category, a From/Till range and filters, then
 * runs the query on that category's panel view model, and can export the results or save, load and
 * delete report templates. Four query panels and their view models are built once in the
 * constructor. Their positions in _queryPanels, _queryPanelViewModels and CategoryNames line up
 * with SelectedQueryTypeIndex. Template and rights-dependent operations use the installation ID
 * given to SetInstallationID, which also adjusts the system category to the user's rights, passes
 * the ID to each panel view model and loads templates in the background. Templates are reloaded
 * whenever the installation reports that the shared template entity changed, and Dispose detaches
 * that subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels.ReportMode;
using SolneDor.TextResources;
using SolneDor.Media.Interfaces;
using System.ComponentModel;
using SolneDor.Base.Configuration;

namespace SolneDor.Controls
{
    /// <summary>
    /// Delegate - Commands of ReportMode command should be set in ViewModel for better testability
    /// </summary>
    public class ReportModeWindowViewModel : DependencyObject, IDisposable
    {
        #region Static Fields

        #region Private Fields

        private static ILogger Log = LoggerFactory.GetLogger(typeof(ReportModeWindowViewModel));

        #endregion

        #region Dependency Properties

        private static readonly DependencyProperty TemplateButtonsVisibleProperty =
            DependencyProperty.Register("TemplateButtonsVisible", typeof(bool), typeof(ReportModeWindowViewModel));        

        private static readonly DependencyProperty TemplatesProperty =
            DependencyProperty.Register("Templates", typeof(TemplateListViewModel), typeof(ReportModeWindowViewModel));

        /// <summary>
        /// The change callback keeps the result column header and the visible query panel in step
        /// with the selected category. WPF raises it only when the value actually changes.
        /// </summary>
        private static readonly DependencyProperty SelectedQueryTypeIndexProperty =
            DependencyProperty.Register("SelectedQueryTypeIndex", typeof(int), typeof(ReportModeWindowViewModel),
            new UIPropertyMetadata(SelectedQueryTypeIndexPropertyChanged));

        public static readonly DependencyProperty TillProperty =
            DependencyProperty.Register("EndDate", typeof(DateAndTimeOfDayViewModel), typeof(ReportModeWindowViewModel));

        /// <summary>
        /// Defaults to true through its metadata; nothing in this class changes it.
        /// </summary>
        public static readonly DependencyProperty AuthGrantedProperty =
            DependencyProperty.Register("AuthGranted", typeof(bool), typeof(ReportModeWindowViewModel), new UIPropertyMetadata(true));

        public static readonly DependencyProperty FromProperty =
            DependencyProperty.Register("From", typeof(DateAndTimeOfDayViewModel), typeof(ReportModeWindowViewModel));

        private static readonly DependencyProperty ResultListSecondColumnNameProperty =
            DependencyProperty.Register("ResultListSecondColumnName", typeof(string), typeof(ReportModeWindowViewModel));

        private static readonly DependencyProperty PanelToShowProperty =
            DependencyProperty.Register("QueryPanelToShow", typeof(UserControl), typeof(ReportModeWindowViewModel));

        private static readonly DependencyProperty ResultItemsBindingProperty =
            DependencyProperty.Register("ResultItemsBinding", typeof(Collection<QueryResultItemViewModel>), typeof(ReportModeWindowViewModel));

        #endregion Dependency Properties

        #endregion Static Fields


        #region Fields
        /// <summary>
        /// Panels in category order: 0 alarm, 1 user, 2 camera usage, 3 system.
        /// SelectedQueryTypeIndex indexes this collection directly, and each panel's DataContext is
        /// expected to be its QueryPanelViewModel.
        /// </summary>
        private Collection<UserControl> _queryPanels;

        /// <summary>
        /// Set by SetInstallationID. Rights checks, installation lookups and the filter for
        /// template change events all use it.
        /// </summary>
        private Guid _installationID;

        /// <summary>
        /// Kept separately so SetInstallationID can add or remove the system category name when the
        /// user's rights change.
        /// </summary>
        private SystemQueryPanelViewModel _systemQueryPanelViewModel;

        /// <summary>
        /// Same order as _queryPanels. Used to pass the installation ID to every panel and to
        /// dispose them together.
        /// </summary>
        private List<QueryPanelViewModel> _queryPanelViewModels;

        #endregion Fields

        #region Properties

        public bool TemplateButtonsVisible
        {
            get { return (bool)GetValue(TemplateButtonsVisibleProperty); }
            set { SetValue(TemplateButtonsVisibleProperty, value); }
        }

        public TemplateListViewModel Templates
        {
            get { return (TemplateListViewModel)GetValue(TemplatesProperty); }
            set { SetValue(TemplatesProperty, value); }
        }

        public DateAndTimeOfDayViewModel From
        {
            get { return (DateAndTimeOfDayViewModel)GetValue(FromProperty); }
            set { SetValue(FromProperty, value); }
        }

        public bool AuthGranted
        {
            get { return (bool)GetValue(AuthGrantedProperty); }
            set { SetValue(AuthGrantedProperty, value); }
        }

        public DateAndTimeOfDayViewModel Till
        {
            get { return (DateAndTimeOfDayViewModel)GetValue(TillProperty); }
            set { SetValue(TillProperty, value); }
        }

        public int SelectedQueryTypeIndex
        {
            get { return (int)GetValue(SelectedQueryTypeIndexProperty); }
            set { SetValue(SelectedQueryTypeIndexProperty, value); }
        }

        public string ResultListSecondColumnName
        {
            get { return (string)GetValue(ResultListSecondColumnNameProperty); }
            set { SetValue(ResultListSecondColumnNameProperty, value); }
        }

        public UserControl QueryPanelToShow
        {
            get
            {
                return (UserControl)GetValue(PanelToShowProperty);
            }
            set
            {
                SetValue(PanelToShowProperty, value);
            }
        }

        public Collection<QueryResultItemViewModel> ResultItemsBinding
        {
            get { return (Collection<QueryResultItemViewModel>)GetValue(ResultItemsBindingProperty); }
            set { SetValue(ResultItemsBindingProperty, value); }
        }

        private bool IsSystemQueryAvailable
        {
            // Re-evaluated on every read, so the result reflects the rights for the installation
            // ID currently stored.
            get { return RightsCheck.CurrentUserHasRight(_installationID, 0, RightType.View); }
        }

        /// <summary>
        /// Items of the category dropdown. They are filled in the same order as _queryPanels, so an
        /// index selects both a name and its panel. The system entry is the last one and may be
        /// removed by SetInstallationID.
        /// </summary>
        public ObservableCollection<string> CategoryNames {get; set;}
        #endregion Properties

        #region CTOR

        /// <summary>
        /// CategoryNames is created first because InitQueryPanels appends to it.
        /// SelectedQueryTypeIndex is already 0 by default, so assigning 0 raises no change
        /// callback. That is why the header is set explicitly and InitQueryPanels shows panel 0
        /// itself. Templates starts from an empty ReportModeTemplates until SetInstallationID loads
        /// the stored ones.
        /// </summary>
        public ReportModeWindowViewModel()
        {
            // Init Category-Dropdown
            CategoryNames = new ObservableCollection<string>();

            // Create Commands
            ButtonOneDayCommand = new RelayCommand((param) => SetSelectedTimeToOneDay());
            ButtonOneWeekCommand = new RelayCommand((param) => SetSelectedTimeToOneWeek());
            ButtonStartCommand = new RelayCommand((param) => ButtonStartClicked());
            ButtonExportCommand = new RelayCommand((param) => ButtonExportClicked());

            From = new DateAndTimeOfDayViewModel(DateTime.Now.AddHours(-1));
            Till = new DateAndTimeOfDayViewModel(DateTime.Now);
            SelectedQueryTypeIndex = 0;
            ResultListSecondColumnName = Resource1.HeaderAlarm;
            InitQueryPanels();

            Templates = TemplateListViewModel.CreateViewModel(new ReportModeTemplates());

            ButtonSaveQueryCommand = new RelayCommand((param) => ButtonSaveQueryClicked());
            ButtonDeleteQueryCommand = new RelayCommand( (param) => ButtonDeleteQueryClicked() );

            ReportTemplateSelectedCommand = new RelayCommand((param) => ReportTemplateSelected());

            // Subscribe to changes of report templates
            InstallationManager.GetInstance().HeavyweightEventReceived += OnHeavyweightEventReceived;
        }

        #endregion CTOR

        #region IDisposable

        /// <summary>
        /// Without this call the installation manager's event keeps a reference to this instance,
        /// so it stays reachable and keeps reloading templates.
        /// </summary>
        public void Dispose()
        {
            // The panel view models are disposed and the HeavyweightEventReceived subscription
            // from the constructor is detached.
            InstallationManager.GetInstance().HeavyweightEventReceived -= OnHeavyweightEventReceived;
            _queryPanelViewModels.ForEach(panel => panel.Dispose());
        }

        #endregion

        #region Static Event Handler

        private static void SelectedQueryTypeIndexPropertyChanged(
            DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ReportModeWindowViewModel reportmodeWinViewmodel = (ReportModeWindowViewModel)source;
            int newIndex = (int)e.NewValue;
            // Only indexes 0 to 3 change the header. Any other value leaves the header as it was,
            // and ShowQueryPanel then ignores it as well.
            switch (newIndex)
            {
                case 0: //Alarm Query
                    reportmodeWinViewmodel.ResultListSecondColumnName = Resource1.HeaderAlarm;
                    break;
                case 1: //UserQuery
                    reportmodeWinViewmodel.ResultListSecondColumnName = Resource1.HeaderUser;
                    reportmodeWinViewmodel.QueryPanelToShow = null;
                    break;
                case 2: //SourceQuery
                    reportmodeWinViewmodel.ResultListSecondColumnName = Resource1.HeaderCamera;
                    break;
                case 3: //System Query
                    reportmodeWinViewmodel.ResultListSecondColumnName = Resource1.HeaderSystem;
                    break;
                default:
                    break;
            }

            // Runs for every index, so the panel for the new category replaces whatever the switch
            // set.
            reportmodeWinViewmodel.ShowQueryPanel(newIndex);
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Shifts a stored timestamp by the time elapsed since the reference moment, keeping its
        /// offset to "now". Example in TimeConversion units: date 900, relativeToDate 1000 and now
        /// 5000 give 5000 - 1000 + 900 = 4900, still 100 before now.
        /// </summary>
        public static long GetRelativeDateTime(long date, long relativeToDate)
        {
            return TimeConversion.DateTimeToLong(DateTime.Now) - relativeToDate + date;
        }

        #endregion Static Methods

        #region Methods

        /// <summary>
        /// The command properties are assigned in the constructor and forward to the public methods
        /// of the same names.
        /// </summary>
        public ICommand ReportTemplateSelectedCommand { get; set; }

        public ICommand ButtonOneDayCommand { get; set; }
        
        public ICommand ButtonOneWeekCommand { get; set; }

        public ICommand ButtonStartCommand { get; set; }

        public ICommand ButtonExportCommand { get; set; }

        public ICommand ButtonSaveQueryCommand { get; set; }

        public ICommand ButtonDeleteQueryCommand { get; set; }        

        /// <summary>
        /// The system category is shown only while the current user has View rights on this
        /// installation. The Contains check stops a second call from adding the name twice.
        /// </summary>
        public void SetInstallationID(Guid installationID)
        {
            _installationID = installationID;

            if (IsSystemQueryAvailable)
            {
                if(!CategoryNames.Contains(_systemQueryPanelViewModel.GetCategoryName()))
                {
                    CategoryNames.Add(_systemQueryPanelViewModel.GetCategoryName());
                }
            }
            else
            {
                // Runs before the removal, while the system name may still be the last entry.
                // Resetting the selection first keeps the index inside the shortened list.
                if (SelectedQueryTypeIndex == CategoryNames.Count - 1)
                {
                    SelectedQueryTypeIndex = 0;
                }
                CategoryNames.Remove(_systemQueryPanelViewModel.GetCategoryName());
            }

            _queryPanelViewModels.ForEach(vm => vm.InstallationID = installationID);

            // Reloads the rights-based button visibility and the templates for the new
            // installation.
            InitQueryTemplates();
        }

        /// <summary>
        /// Indexes outside the panel list are ignored, so the current panel stays visible.
        /// </summary>
        public void ShowQueryPanel(int index)
        {
            if (index < _queryPanels.Count && index >= 0)
            {
                QueryPanelToShow = _queryPanels[index];
            }
        }

        public void SetSelectedTimeToOneDay()
        {
            // Captured once so both ends of the range use the same instant. For example, 10:00 now
            // gives 10:00 yesterday to 10:00 today.
            DateTime timeNow = DateTime.Now;
            From.Value = timeNow - TimeSpan.FromDays(1);
            Till.Value = timeNow;
        }

        public void SetSelectedTimeToOneWeek()
        {
            DateTime timeNow = DateTime.Now;
            From.Value = timeNow - TimeSpan.FromDays(7);
            Till.Value = timeNow;
        }

        /// <summary>
        /// Rejects an empty or reversed range before querying. It runs the query on the selected
        /// category's panel view model, publishes that panel's result collection, and then reports
        /// a limit hit, an error, or an empty result.
        /// </summary>
        public void ButtonStartClicked()
        {
            try
            {                
                long fromDateTime = TimeConversion.DateTimeToLong(From.Value);
                long tillDateTime = TimeConversion.DateTimeToLong(Till.Value);

                // An equal From and Till counts as invalid as well, because the comparison uses
                // >=.
                if (fromDateTime >= tillDateTime)
                {
                    string caption = Resource1.DescriptionInvalidEntry;
                    string text = string.Format(Resource1.TimeControl_Invalid_From_To, Resource1.TimeControl_From_Colon, Resource1.TimeControl_To_Colon);
                    VmsDialogs.ShowInfo(caption, text);
                    return;
                }

                // The wait cursor is set only after validation, so the early return above never
                // leaves it set.
                DelegateUtils.SetWaitCursor();

                QueryPanelViewModel queryPanelViewModel = (QueryPanelViewModel)_queryPanels[SelectedQueryTypeIndex].DataContext;
                Error resultError = queryPanelViewModel.Query(fromDateTime, tillDateTime);
                // Results are published before the error checks, so a truncated result set is
                // still shown when the item limit is reached.
                ResultItemsBinding = queryPanelViewModel.ResultItemsBinding;

                DelegateUtils.ResetWaitCursor();

                // The limit case shows the configured maximum and is handled before the general
                // non-OK branch, so it is not reported as an error.
                if (resultError.Code == ErrorCode.FindOperationMaxResultItemsReached)
                {
                    string caption = Resource1.ReportModeResultLimitExceededMsg;                            
                    string text = string.Format(Resource1.ReportModeResultLimitExceededDesc, ConfigurationManager.Conf.MaxEventsInReport);
                    VmsDialogs.ShowInfo(caption, text);
                }
                else
                    if (!resultError.Equals(Error.OK)) // Show errors
                    {
                        VmsDialogs.ShowError(Resource1.ReportModeError, String.Empty, resultError);
                    }
                    else // No Error, but no result
                    {
                        if (queryPanelViewModel.ResultItemsBinding.Count == 0)
                        {
                            VmsDialogs.ShowInfo(Resource1.ReportModeNoResult, String.Empty);
                        }
                    }
            }
            catch (Exception ex)
            {
                // Resets the cursor here too, because an exception from the query would skip the
                // reset on the normal path.
                DelegateUtils.ResetWaitCursor();
                Log.Info("ButtonStartClicked", "Exception (" + ex.GetType() + "): " + ex.Message + " @ " + ex.Source); 
            }
        }

        /// <summary>
        /// Export is offered only when the last query produced rows. Otherwise a warning explains
        /// that there is nothing to export.
        /// </summary>
        public void ButtonExportClicked()
        {            
            if (ResultItemsBinding != null && ResultItemsBinding.Count > 0)
            {
                SaveFileDialog dialog = new SaveFileDialog();
                dialog.FileName = "Export"; // Default file name
                dialog.DefaultExt = ".csv"; // Default file extension
                // The filter offers CSV first and PDF second. The chosen file name, including its
                // extension, is passed to the exporter.
                dialog.Filter = Resource1.DeviceManagementInformation_CSVExport_SaveDialogFilterDescription + "|*.csv|" +
                                Resource1.ExportData_PDF + "|*.pdf";

                Nullable<bool> result = dialog.ShowDialog();

                // Verify user input to close dialog
                if (result.HasValue && result.Value == true)
                {
                    // The report is built from the current results, the current column header and
                    // the selected category name.
                    UniversalReportDataModel dataModel = GenerateReportData();
                    UniversalExportData exportData = new UniversalExportData();
                    exportData.Export(dataModel, dialog.FileName, false);
                }
            }
            else
            {
                VmsDialogs.ShowInfo(Resource1.Common_Caption_Warn, Resource1.ReportMode_Data_Empty);
            }
        }

        /// <summary>
        /// Saves the current range, category and filters as a template. The latest stored template
        /// entity is fetched from the installation, edited in a dialog, merged with the in-memory
        /// list, and written back. If that fetch does not return OK, nothing is saved and no
        /// message is shown.
        /// </summary>
        public void ButtonSaveQueryClicked()
        {
            try
            {
                //GetReportModeTemplates
                InstallationFacade installationFacade = InstallationManager.GetInstance().GetInstallation(_installationID);
                MethodResult<ReportModeTemplates> reportModeTemplatesResult
                    = installationFacade.EntityAgent.GetHeavyweightEntityByID<ReportModeTemplates>((long)SystemEntityID.ReportModeTemplates, null);
                if (reportModeTemplatesResult.Result == Error.OK)
                {
                    ReportModeTemplates reportModeTemplates = reportModeTemplatesResult.ReturnValue;
                    TemplateViewModel selectedTemplate = Templates.SelectedEntry;
                    ReportModeTemplate model = null;

                    long tempID = 0;
                    if (reportModeTemplates.Templates.Count > 0)
                    {
                        // A new ID is one more than the highest stored ID, or 0 for an empty list.
                        // For example, stored IDs 2 and 5 give 6.
                        tempID = reportModeTemplates.Templates.Max(t => t.ID) + 1;
                    }
                    // With no real selection a fresh template is given the new ID and a default
                    // name containing that ID. Otherwise the selected template's settings are
                    // copied under the new ID, keeping its name.
                    if (selectedTemplate == null || selectedTemplate.Equals(TemplateViewModel.EmptyTemplateViewModel))
                    {
                        model = new ReportModeTemplate();
                        model.ID = tempID;
                        model.Name = String.Format(Resource1.ReportMode_TemplateNewDefaultName, tempID);
                    }
                    else
                    {
                        model = selectedTemplate.CreateModel();
                        model.ID = tempID;
                        model.Name = selectedTemplate.Text;
                    }

                    ReportModeSaveQueryDialog dialog = new ReportModeSaveQueryDialog();
                    TemplateViewModel viewModel = TemplateViewModel.CreateViewModel(model);
                    dialog.DataContext = viewModel;

                    bool? dialogResult = VmsDialogs.ShowDialog(dialog);
                    if (dialogResult == true)
                    {
                        // The model is rebuilt from the dialog's view model to pick up the user's
                        // edits. The time fields are then overwritten from the current From and
                        // Till.
                        model = viewModel.CreateModel();
                        // Storing the save moment lets ReportTemplateSelected later shift the
                        // dates by the time elapsed since this save, through GetRelativeDateTime.
                        model.RelativeToTime = TimeConversion.DateTimeToLong(DateTime.Now);
                        model.FromDate = TimeConversion.DateTimeToLong(this.From.Date);
                        model.TillDate = TimeConversion.DateTimeToLong(this.Till.Date);
                        model.FromTime = TimeConversion.DateTimeToLong(this.From.TimeOfDay);
                        model.TillTime = TimeConversion.DateTimeToLong(this.Till.TimeOfDay);

                        QueryPanelViewModel queryPanelViewModel = (QueryPanelViewModel)_queryPanels[SelectedQueryTypeIndex].DataContext;

                        // The category is stored as its index, so it relies on the panel order set
                        // in InitQueryPanels.
                        model.ReportType = SelectedQueryTypeIndex;
                        model.EventTypes.Clear();
                        if (queryPanelViewModel.GetEventTypes() != null)
                        {
                            foreach (EventType eventType in queryPanelViewModel.GetEventTypes())
                            {
                                model.EventTypes.Add((long)eventType);
                            }
                        }
                        if (queryPanelViewModel.GetCheckedItemIDs() != null)
                        {
                            model.SourceIDs = new List<long>(queryPanelViewModel.GetCheckedItemIDs());
                        }

                        // If the list already holds an entry for this model, the user must confirm
                        // overwriting it before the list is changed.
                        if (Templates.GetChildViewModel(model) == null)
                        {
                            Templates.AddChildModel(model);
                            Templates.Sort();
                        }
                        else
                        {
                            VmsDialogResult result = VmsDialogs.ShowQuestion(
                                Resource1.ReportMode_TemplateOverwriteQuestionTitle,
                                string.Format(Resource1.ReportMode_TemplateOverwriteQuestionText, model.Name),
                                true);
                            if (result == VmsDialogResult.Yes)
                            {
                                Templates.AddChildModel(model);
                                Templates.Sort();
                            }
                            else
                            {
                                // "No" reopens the whole save flow by calling this method again,
                                // so a fresh fetch and a new name can be chosen. Any other answer
                                // abandons the save without writing anything.
                                if (result == VmsDialogResult.No)
                                {
                                    ButtonSaveQueryClicked();
                                }
                                return;
                            }
                        }

                        //update model    
                        Templates.UpdateModel(reportModeTemplates);
                        Error setEntityError = installationFacade.EntityAgent.SetEntity(reportModeTemplates);
                        if (setEntityError != Error.OK)
                        {
                            VmsDialogs.ShowError(string.Empty, string.Empty, setEntityError);
                        }
                    }
                    
                }
                
            }
            catch (Exception ex)
            {
                Log.Info("ButtonSaveQueryClicked", "Exception (" + ex.GetType() + "): " + ex.Message + " @ " + ex.Source);
            }
        }

        /// <summary>
        /// Removes the selected template from the list and writes the updated list into the stored
        /// template entity. The empty placeholder entry cannot be deleted.
        /// </summary>
        public void ButtonDeleteQueryClicked()
        {
            try
            {
                TemplateViewModel template = Templates.SelectedEntry;
                if (template != null && !template.Equals(TemplateViewModel.EmptyTemplateViewModel))
                {
                    if (VmsDialogs.ShowQuestion(
                                Resource1.ReportMode_TemplateDeleteQuestionTitle,
                                string.Format(Resource1.ReportMode_TemplateDeleteQuestionText, template.Text),
                                true)
                            == VmsDialogResult.Yes)
                    {
                        Log.Info("ButtonDeleteQueryClicked", "Delete selected report template");
                        int index = Templates.Elements.IndexOf(template);
                        // The selection moves before removal so it never points at the removed
                        // entry. It moves to the previous entry, or to the next one when the first
                        // is deleted. For example, deleting index 0 of three entries selects index
                        // 1. With a single entry the selection is left unchanged.
                        if (index > 0)
                        {
                            Templates.SelectedEntry = Templates.Elements[index - 1];
                        }
                        else if (Templates.Elements.Count > 1)
                        {
                            Templates.SelectedEntry = Templates.Elements[index + 1];
                        }

                        Templates.Elements.Remove(template);

                        // The stored entity is fetched only after the local removal, so if the
                        // fetch fails the entry is gone locally but stays stored.
                        InstallationFacade installationFacade = InstallationManager.GetInstance().GetInstallation(_installationID);
                        MethodResult<ReportModeTemplates> reportModeTemplatesResult
                            = installationFacade.EntityAgent.GetHeavyweightEntityByID<ReportModeTemplates>((long)SystemEntityID.ReportModeTemplates, null);
                        if (reportModeTemplatesResult.Result == Error.OK)
                        {
                            ReportModeTemplates reportModeTemplates = reportModeTemplatesResult.ReturnValue;

                            //update model    
                            Templates.UpdateModel(reportModeTemplates);
                            installationFacade.EntityAgent.SetEntity(reportModeTemplates);
                        }
                    }
                }
                else
                {
                    VmsDialogs.ShowInfo(
                            Resource1.ReportMode_TemplateNotSelectedTitle,
                            Resource1.ReportMode_TemplateNotSelectedText);
                }
            }
            catch (Exception ex)
            {
                Log.Error("ButtonDeleteQueryClicked", "Exception (" + ex.GetType() + "): " + ex.Message + " @ " + ex.Source);
            }
        }

        /// <summary>
        /// Applies the selected template to the window: range, category, event types and checked
        /// sources. Reference comparisons via object bypass any overloaded equality on
        /// TemplateViewModel.
        /// </summary>
        public void ReportTemplateSelected()
        {
            TemplateViewModel reportModeUserTemplate = Templates.SelectedEntry;
            if ((object)reportModeUserTemplate != null && (object)reportModeUserTemplate != (object)TemplateViewModel.EmptyTemplateViewModel)
            {
                ReportModeTemplate reportModeTemplate = reportModeUserTemplate.CreateModel();
                // Dates are always shifted by the time since the template was saved. A range saved
                // as "yesterday" therefore means yesterday relative to today.
                From.Date = TimeConversion.LongToDateTime(GetRelativeDateTime(reportModeTemplate.FromDate, reportModeTemplate.RelativeToTime));
                Till.Date = TimeConversion.LongToDateTime(GetRelativeDateTime(reportModeTemplate.TillDate, reportModeTemplate.RelativeToTime));
                // Times of day are shifted the same way only for relative templates. Otherwise the
                // stored times are used as they are.
                if (reportModeTemplate.IsTimestampRelative)
                {
                    From.TimeOfDay = TimeConversion.LongToDateTime(GetRelativeDateTime(reportModeTemplate.FromTime, reportModeTemplate.RelativeToTime));
                    Till.TimeOfDay = TimeConversion.LongToDateTime(GetRelativeDateTime(reportModeTemplate.TillTime, reportModeTemplate.RelativeToTime));
                }
                else
                {
                    From.TimeOfDay = TimeConversion.LongToDateTime(reportModeTemplate.FromTime);
                    Till.TimeOfDay = TimeConversion.LongToDateTime(reportModeTemplate.TillTime);
                }
                // Setting the index raises the change callback when it differs, which switches the
                // header and panel. The panel lookup below then uses the template's category.
                SelectedQueryTypeIndex = reportModeTemplate.ReportType;
                QueryPanelViewModel queryPanelViewModel = (QueryPanelViewModel)_queryPanels[SelectedQueryTypeIndex].DataContext;
                List<EventType> eventTypes = new List<EventType>();
                foreach (long eventType in reportModeTemplate.EventTypes)
                {
                    eventTypes.Add((EventType)eventType);
                }
                queryPanelViewModel.SetEventTypes(eventTypes.ToArray());
                queryPanelViewModel.SetCheckedItemIDs(reportModeTemplate.SourceIDs);
            }
        }

        #endregion Methods

        #region Private

        /// <summary>
        /// Builds the export table in landscape: timestamp at 18% width, the category-specific
        /// column at 30%, and the description with no width given. The rows are preceded by a
        /// section named after the selected category.
        /// </summary>
        private UniversalReportDataModel GenerateReportData()
        {
            int dateTimeColumnSize = 18; //Width in %
            int columnSize = 30;
            UniversalReportDataModel reportDataModel = new UniversalReportDataModel();
            reportDataModel.Orientation = TableOrientation.Landscape;
            reportDataModel.AddTableColumn(Resource1.ReportModeResultTimestamp, dateTimeColumnSize);
            reportDataModel.AddTableColumn(ResultListSecondColumnName, columnSize);
            reportDataModel.AddTableColumn(Resource1.ReportModeResultDescription);

            //Add Section with querytype information
            string queryType = CategoryNames[SelectedQueryTypeIndex];
            reportDataModel.AddTableSection(queryType);

            ////Add actual data to reportModel
            if (ResultItemsBinding != null)
            {
                foreach (QueryResultItemViewModel item in ResultItemsBinding)
                {
                    reportDataModel.AddRow(new object[] { item.TimeAsString, item.SecondColumn, item.Description });
                }
            }

            return reportDataModel;
        }

        /// <summary>
        /// The order of the four blocks defines the category indexes used everywhere else. Each
        /// panel is paired with its view model, and its category name is appended in the same
        /// position. If an exception occurs, it is logged and the lists keep whatever was added
        /// before the failure.
        /// </summary>
        private void InitQueryPanels()
        {
            try
            {
                _queryPanels = new Collection<UserControl>();
                _queryPanelViewModels = new List<QueryPanelViewModel>();
                AlarmQueryPanelViewModel alarmQueryPanelViewModel = new AlarmQueryPanelViewModel();
                AlarmQueryPanel alarmQueryPanel = new AlarmQueryPanel();
                alarmQueryPanel.SetViewModel(alarmQueryPanelViewModel);
                _queryPanels.Add(alarmQueryPanel);
                _queryPanelViewModels.Add(alarmQueryPanelViewModel);
                CategoryNames.Add(alarmQueryPanelViewModel.GetCategoryName());

                UserQueryPanelViewModel userQueryPanelViewModel = new UserQueryPanelViewModel();
                UserQueryPanel userQueryPanel = new UserQueryPanel();
                userQueryPanel.SetViewModel(userQueryPanelViewModel);
                _queryPanels.Add(userQueryPanel);
                _queryPanelViewModels.Add(userQueryPanelViewModel);
                CategoryNames.Add(userQueryPanelViewModel.GetCategoryName());

                CamUsageQueryPanelViewModel sourceQueryPanelViewModel = new CamUsageQueryPanelViewModel();
                CamUsageQueryPanel sourceQueryPanel = new CamUsageQueryPanel();
                sourceQueryPanel.SetViewModel(sourceQueryPanelViewModel);
                _queryPanels.Add(sourceQueryPanel);
                _queryPanelViewModels.Add(sourceQueryPanelViewModel);
                CategoryNames.Add(sourceQueryPanelViewModel.GetCategoryName());

                SystemQueryPanelViewModel systemQueryPanelViewModel = new SystemQueryPanelViewModel();
                SystemQueryPanel systemQueryPanel = new SystemQueryPanel();
                systemQueryPanel.SetViewModel(systemQueryPanelViewModel);
                _queryPanels.Add(systemQueryPanel);
                _queryPanelViewModels.Add(systemQueryPanelViewModel);
                CategoryNames.Add(systemQueryPanelViewModel.GetCategoryName());
                // The system view model is kept so SetInstallationID can add or remove its
                // category name according to the user's rights.
                _systemQueryPanelViewModel = systemQueryPanelViewModel;

                // Init Panel
                ShowQueryPanel(0); //Init Panel for first query category (AlarmsQueryPanel                
            }
            catch (Exception ex)
            {
                Log.Error("InitQueryPanels", "Error Initializing Query Panels: " + ex.Message);
            }
        }


        /// <summary>
        /// Re-evaluates whether the template buttons are shown, then loads the stored templates on
        /// a background task. The result is handed to GetReportModeTemplatesCallback.
        /// </summary>
        private void InitQueryTemplates()
        {
            // A DependencyObject may only be used on its owning thread, so calls from other
            // threads are re-run synchronously there through the Dispatcher.
            if (!CheckAccess())
            {
                Dispatcher.Invoke(new Action(InitQueryTemplates));
                return;
            }

            InstallationFacade currentInstallation = InstallationManager.GetInstance().GetInstallation(_installationID);
            if (currentInstallation == null)
            {
                Log.Info("InitQueryTemplates", "Invalid InstallationID: " + _installationID);
                return;
            }

            // Template buttons require Configure rights for the branch of the current user's
            // entity.
            long clientID = currentInstallation.EntityAgent.GetLightweightEntity(currentInstallation.AuthAgent.CurrentUserID).GetBranchID();
            currentInstallation.AuthAgent.GetUser(currentInstallation.AuthAgent.CurrentUserID);
            TemplateButtonsVisible = RightsCheck.CurrentUserHasRight(_installationID, clientID, RightType.Configure);

            Task<MethodResult<ReportModeTemplates>> task =
                new Task<MethodResult<ReportModeTemplates>>(() => currentInstallation.EntityAgent.
                    GetHeavyweightEntityByID<ReportModeTemplates>((long)SystemEntityID.ReportModeTemplates, null));
            // The continuation is attached before Start, so it runs once the fetch finishes. It
            // runs on a pool thread, which is why the callback marshals back itself.
            task.ContinueWith(GetReportModeTemplatesCallback);
            task.Start();
        }

        /// <summary>
        /// Replaces the template list with the loaded entity. Template buttons are hidden when the
        /// fetch throws or does not return OK.
        /// </summary>
        private void GetReportModeTemplatesCallback(Task<MethodResult<ReportModeTemplates>> task)
        {
            if (!CheckAccess())
            {
                Dispatcher.Invoke(new Action<Task<MethodResult<ReportModeTemplates>>>(GetReportModeTemplatesCallback), task);
                return;
            }

            // Checked before reading task.Result, which would rethrow the task's exception.
            if (task.Exception != null)
            {
                TemplateButtonsVisible = false;
                Log.Info("GetReportModeTemplatesCallback", "Exception: " + task.Exception.Message);
                return;
            }

            MethodResult<ReportModeTemplates> result = task.Result;
            if (result.Result == Error.OK)
            {
                ReportModeTemplates model = result.ReturnValue;
                // The previous selection is remembered so the rebuilt list can reselect the same
                // template by ID.
                TemplateViewModel selectedTemplate = null;
                if (Templates != null)
                {
                    selectedTemplate = Templates.SelectedEntry;
                }
                Templates = TemplateListViewModel.CreateViewModel(model);
                Templates.Sort();
                if (selectedTemplate != null)
                {
                     // If the previously selected template no longer exists in the reloaded list,
                     // for example after another client deleted it, the empty entry is selected.
                     Templates.SelectedEntry = Templates.Elements.FirstOrDefault(a => a.ID == selectedTemplate.ID) ?? TemplateViewModel.EmptyTemplateViewModel; 
                }
                else
                {
                    Templates.SelectedEntry = TemplateViewModel.EmptyTemplateViewModel;
                }
            }
            else
            {
                Log.Info("GetReportModeTemplatesCallback", "Disable templates: " + result.Result);
                TemplateButtonsVisible = false;
            }
        }

        /// <summary>
        /// Only modification events for the template entity of the current installation trigger a
        /// reload. Other events are ignored.
        /// </summary>
        private void OnHeavyweightEventReceived(HeavyweightEvent obj)
        {
            if (obj.Type == EventType.EntityWasModified && obj.InstallationID.Equals(_installationID) && obj.SourceID == (long)SystemEntityID.ReportModeTemplates)
            {
                InitQueryTemplates();
            }
        }

        #endregion
    }
}
