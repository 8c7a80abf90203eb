/*
 * Drives the configuration-mode entity tree. It builds root nodes through a visitor chosen for the
 * current list of entity types, and offers sort, new-folder, new-entity, copy, delete and edit
 * commands whose availability and tooltips come mostly from that visitor. SetEntityTypes swaps the
 * visitor and SetBranchID changes the branch; each then rebuilds or re-filters the roots and
 * refreshes the buttons through UpdateButtons. Command handlers act on the currently checked
 * nodes, and most paths clear those checks afterwards. A click opens, or brings forward, a
 * configuration layer for the selected entity, and authorization or license changes for the
 * config-mode installation refresh the view on the UI thread.
 */
using Microsoft.Win32.SafeHandles;

using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.DataAccess;
using SolneDor.Exception;
using SolneDor.ImageResources;
using SolneDor.TextResources;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using System.Windows;

using EntityType = SolneDor.Base.EntityType;
using Resource1 = SolneDor.TextResources.Resource1;

namespace SolneDor.Controls
{
    public class ConfigurationTreeViewModel : ExtendedEntityTreeViewModel, DropTarget
    {
        /// <summary>
        /// Runs Sort and is enabled by IsSortEnabled. CheckedChanged refreshes the CanExecute of
        /// only this command, while UpdateButtons refreshes all six commands.
        /// </summary>
        public RelayCommand SortCommand { get; private set; }

        /// <summary>
        /// Starts as an empty string. UpdateButtons and CheckedChanged set it to ToolTipSort or
        /// TooltipNotAvailable, following IsSortEnabled.
        /// </summary>
        public static readonly DependencyProperty SortToolTipProperty = DependencyProperty.Register("SortToolTip", typeof(string), typeof(ConfigurationTreeViewModel), new UIPropertyMetadata(string.Empty));
        public string SortToolTip
        {
            get { return (string)GetValue(SortToolTipProperty); }
            set { SetValue(SortToolTipProperty, value); }
        }

        public RelayCommand CreateNewFolderCommand { get; private set; }

        /// <summary>
        /// Starts empty. Only UpdateButtons sets it, choosing TooltipNewFolder when the visitor is
        /// not flat and TooltipNotAvailable otherwise.
        /// </summary>
        public static readonly DependencyProperty CreateNewFolderToolTipProperty = DependencyProperty.Register("CreateNewFolderToolTip", typeof(string), typeof(ConfigurationTreeViewModel), new UIPropertyMetadata(string.Empty));
        public string CreateNewFolderToolTip
        {
            get { return (string)GetValue(CreateNewFolderToolTipProperty); }
            set { SetValue(CreateNewFolderToolTipProperty, value); }
        }

        public RelayCommand CreateNewEntityCommand { get; private set; }

        /// <summary>
        /// Starts empty. UpdateButtons sets it to TooltipNew when the visitor allows creation;
        /// otherwise it says "not available" for system-exclusive visitors and "not authorized" for
        /// all others.
        /// </summary>
        public static readonly DependencyProperty CreateNewEntityToolTipProperty = DependencyProperty.Register("CreateNewEntityToolTip", typeof(string), typeof(ConfigurationTreeViewModel), new UIPropertyMetadata(string.Empty));
        public string CreateNewEntityToolTip
        {
            get { return (string)GetValue(CreateNewEntityToolTipProperty); }
            set { SetValue(CreateNewEntityToolTipProperty, value); }
        }

        public RelayCommand CopySelectedEntityCommand { get; private set; }

        /// <summary>
        /// Starts empty and is set by UpdateButtons; its not-available versus not-authorized choice
        /// also depends on whether creation is enabled.
        /// </summary>
        public static readonly DependencyProperty CopySelectedEntityToolTipProperty = DependencyProperty.Register("CopySelectedEntityToolTip", typeof(string), typeof(ConfigurationTreeViewModel), new UIPropertyMetadata(string.Empty));
        public string CopySelectedEntityToolTip
        {
            get { return (string)GetValue(CopySelectedEntityToolTipProperty); }
            set { SetValue(CopySelectedEntityToolTipProperty, value); }
        }

        public RelayCommand DeleteSelectedEntityCommand { get; private set; }

        /// <summary>
        /// Starts empty and is set by UpdateButtons from the visitor's delete flag and
        /// system-exclusive flag.
        /// </summary>
        public static readonly DependencyProperty DeleteSelectedEntityToolTipProperty = DependencyProperty.Register("DeleteSelectedEntityToolTip", typeof(string), typeof(ConfigurationTreeViewModel), new UIPropertyMetadata(string.Empty));
        public string DeleteSelectedEntityToolTip
        {
            get { return (string)GetValue(DeleteSelectedEntityToolTipProperty); }
            set { SetValue(DeleteSelectedEntityToolTipProperty, value); }
        }

        public RelayCommand EditCommand { get; private set; }

        /// <summary>
        /// IsEditEnabled always returns true, so UpdateButtons always sets this to TooltipEdit.
        /// </summary>
        public static readonly DependencyProperty EditToolTipProperty = DependencyProperty.Register("EditToolTip", typeof(string), typeof(ConfigurationTreeViewModel), new UIPropertyMetadata(string.Empty));
        public string EditToolTip
        {
            get { return (string)GetValue(EditToolTipProperty); }
            set { SetValue(EditToolTipProperty, value); }
        }

        /// <summary>
        /// Registered without metadata, so it starts false. CheckedChanged sets it from the checked
        /// nodes, independently of EditCommand, whose CanExecute is always true.
        /// </summary>
        public static readonly DependencyProperty EditEnabledProperty = DependencyProperty.Register("EditEnabled", typeof(bool), typeof(ConfigurationTreeViewModel));
        public bool EditEnabled
        {
            get { return (bool)GetValue(EditEnabledProperty); }
            set { SetValue(EditEnabledProperty, value); }
        }

        /// <summary>
        /// Starts false and is set only by CheckedChanged. It is separate from
        /// DeleteSelectedEntityCommand's CanExecute, which asks the visitor.
        /// </summary>
        public static readonly DependencyProperty DeleteEnabledProperty = DependencyProperty.Register("DeleteEnabled", typeof(bool), typeof(ConfigurationTreeViewModel));
        public bool DeleteEnabled
        {
            get { return (bool)GetValue(DeleteEnabledProperty); }
            set { SetValue(DeleteEnabledProperty, value); }
        }

        /// <summary>
        /// Set true by CheckedChanged only when exactly one non-synthetic node is checked; with two
        /// checked it is false, although CopySelectedEntity itself loops over any number.
        /// </summary>
        public static readonly DependencyProperty CopyEnabledProperty = DependencyProperty.Register("CopyEnabled", typeof(bool), typeof(ConfigurationTreeViewModel));
        public bool CopyEnabled
        {
            get { return (bool)GetValue(CopyEnabledProperty); }
            set { SetValue(CopyEnabledProperty, value); }
        }

        /// <summary>
        /// Starts false and mirrors the visitor's IsDragDropEnabled each time UpdateButtons runs.
        /// </summary>
        public static readonly DependencyProperty DragDropEnabledProperty = DependencyProperty.Register("DragDropEnabled", typeof(bool), typeof(ConfigurationTreeViewModel), new UIPropertyMetadata(false));
        public bool DragDropEnabled
        {
            get { return (bool)GetValue(DragDropEnabledProperty); }
            set { SetValue(DragDropEnabledProperty, value); }
        }

        /// <summary>
        /// Receives every DragOver and Drop call that this view model forwards.
        /// </summary>
        private DropTarget DropTarget;
        /// <summary>
        /// The branch whose entity tree is loaded for the time-range reference check in
        /// DeleteSelectedEntity. It starts at 0, so SetBranchID(0) before any other change returns
        /// without rebuilding.
        /// </summary>
        private long CurrentBranchID;
        /// <summary>
        /// The entity types the tree shows. It starts as SystemExclusive alone, and SetEntityTypes
        /// compares it to new types in order.
        /// </summary>
        private List<EntityType> CurrentEntityTypes;
        /// <summary>
        /// Built from CurrentEntityTypes. It supplies the roots, the flat-or-tree layout, the
        /// create, copy, delete, multi-select and drag-drop flags, and the create, copy and delete
        /// operations. SetEntityTypes disposes and replaces it.
        /// </summary>
        private ConfigurationTreeVisitor CurrentVisitor;

        /// <summary>
        /// Used only to record exceptions thrown by configuration layer initialization in
        /// OnMouseClick.
        /// </summary>
        private readonly Logger Log = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Creates the commands and the drop target, starts with a SystemExclusive visitor, and
        /// subscribes InstallationChanged to both the authorization and the license change events.
        /// It builds no roots and sets no tooltips here; that happens on the first SetBranchID,
        /// SetEntityTypes or installation event.
        /// </summary>
        public ConfigurationTreeViewModel()
        {
            DropTarget = new TreeViewDropTargetImpl();
            SortCommand = new RelayCommand(obj => Sort(), obj => IsSortEnabled());
            CreateNewFolderCommand = new RelayCommand(obj => CreateNewFolder(), obj => IsCreateNewFolderEnabled());
            CreateNewEntityCommand = new RelayCommand(obj => CreateNewEntity(), obj => IsCreateNewEntityEnabled());
            CopySelectedEntityCommand = new RelayCommand(obj => CopySelectedEntity(), obj => IsCopySelectedEntityEnabled());
            DeleteSelectedEntityCommand = new RelayCommand(obj => DeleteSelectedEntity(), obj => IsDeleteSelectedEntityEnabled());
            EditCommand = new RelayCommand(obj => Edit(), obj => IsEditEnabled());

            CurrentEntityTypes = new List<EntityType>() { EntityType.SystemExclusive };
            CurrentVisitor = ConfigurationTreeVisitorFactory.GetVisitorForTypes(CurrentEntityTypes);
            InstallationManager.GetInstance().AuthorizationChanged += InstallationChanged;
            LicenseChangeNotification.GetInstance().LicenseChanged += InstallationChanged;
        }

        /// <summary>
        /// Can be raised off the UI thread, so it re-enters itself synchronously through the
        /// dispatcher. Events for any installation other than the config-mode one are ignored. Flat
        /// display rebuilds its roots, while tree display keeps its nodes and only refreshes
        /// buttons and tooltips.
        /// </summary>
        void InstallationChanged(Guid installationID)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<Guid>(InstallationChanged), installationID);
                return;
            }

            if (installationID.Equals(ApplicationViewModel.ViewModel.ConfigModeInstallationID))
            {
                if (IsFlatDisplayType())
                {
                    RebuildTree();
                }
                UpdateButtons();
            }
        }

        /// <summary>
        /// Node-creation hook that makes this tree produce ConfigurationTreeNodeViewModel
        /// instances.
        /// </summary>
        protected override EntityTreeNodeViewModel CreateEntityTreeNodeViewModel()
        {
            return new ConfigurationTreeNodeViewModel();
        }

        /// <summary>
        /// Sorts the children of each checked folder under a wait cursor.
        /// </summary>
        public void Sort()
        {
            DelegateUtils.WaitCursor = true;

            List<EntityTreeNodeViewModel> checkedNodes = this.FindCheckedNodes();

            foreach (EntityTreeNodeViewModel node in checkedNodes)
            {
                // Only folders and folder subtypes are sorted. IsSortEnabled keeps the command
                // disabled whenever any non-folder is checked.
                if (node.EntityModel.IsEqualOrSubtypeOf(SolneDor.Base.EntityType.Folder))
                {
                    Error error = node.EntityModel.Sort();
                    // The first failure shows an error and stops the loop. With three checked
                    // folders where the second fails, the third is never sorted.
                    if (error != Error.OK)
                    {
                        VmsDialogs.ShowError("", string.Empty, error);
                        break;
                    }
                }
            }

            // All checked nodes are unchecked whatever the outcome, and only then is the wait
            // cursor cleared.
            checkedNodes.ForEach(node => node.IsChecked = false);

            DelegateUtils.WaitCursor = false;
        }

        /// <summary>
        /// Requires tree display and at least one checked folder with no other checked entity. Two
        /// checked folders give true; a folder plus one non-folder gives false; nothing checked
        /// gives false.
        /// </summary>
        private bool IsSortEnabled()
        {
            List<EntityTreeNodeViewModel> checkedNodes = this.FindCheckedNodes();
            List<EntityTreeNodeViewModel> folders = checkedNodes.FindAll(e => e.EntityModel.IsEqualOrSubtypeOf(SolneDor.Base.EntityType.Folder));
            List<EntityTreeNodeViewModel> notFolders = checkedNodes.FindAll(e => !e.EntityModel.IsEqualOrSubtypeOf(SolneDor.Base.EntityType.Folder));

            //Call Sort() on node is only valid if not flat display and folders have been checked with no other entities
            return CurrentVisitor.IsFlat ? false : (folders.Count > 0) && (notFolders.Count == 0);
        }

        public void CreateNewFolder()
        {
            // The visitor performs the creation; the command is enabled only when the visitor is
            // not flat.
            CurrentVisitor.CreateNewFolder();
        }

        private bool IsCreateNewFolderEnabled()
        {
            return !CurrentVisitor.IsFlat;
        }

        public void CreateNewEntity()
        {
            // Delegates to the visitor, whose IsCreateEnabled flag gates the command and picks the
            // tooltip.
            CurrentVisitor.CreateNewEntity();
        }

        private bool IsCreateNewEntityEnabled()
        {
            return CurrentVisitor.IsCreateEnabled;
        }

        public void CopySelectedEntity()
        {
            // Synthetic folders are dropped from the selection before copying, and are therefore
            // also never unchecked here.
            List<EntityTreeNodeViewModel> checkedNodes = this.FindCheckedNodes();
            List<EntityTreeNodeViewModel> checkedModels = checkedNodes.FindAll(e => !e.EntityModel.IsEqualOrSubtypeOf(SolneDor.Base.EntityType.SyntheticFolder));
            // The same flag goes to every copy: 19 selected entities pass true, and 20 or more
            // pass false.
            bool showDialog = checkedModels.Count < 20;
            foreach (EntityTreeNodeViewModel selectedModel in checkedModels)
            {
                // The test is on the exact Folder type, so only plain folders get the
                // not-supported warning, one warning per folder; any other type is handed to the
                // visitor.
                if (selectedModel.EntityModel.Type != EntityType.Folder)
                {
                    CurrentVisitor.CopyEntity(selectedModel.EntityModel, showDialog);
                }
                else
                {
                    string title = string.Format(Resource1.WarningCopyEntityNotSupportedMessage, selectedModel.EntityModel.LocalizedName);
                    string description = string.Format(Resource1.WarningCopyEntityNotSupportedDescription, Resource1.WarningCopyEntityNotSupportedTypeFolder);
                    VmsDialogs.ShowWarning(title, description, null);
                }
            }

            // Unchecks every copied or warned node once the loop ends.
            checkedModels.ForEach(node => node.IsChecked = false);
        }

        private bool IsCopySelectedEntityEnabled()
        {
            return CurrentVisitor.IsCopyEnabled;
        }

        public void DeleteSelectedEntity()
        {
            // Works only on non-synthetic checked nodes; an empty selection returns at once.
            List<EntityTreeNodeViewModel> checkedNodes = this.FindCheckedNodes();
            List<EntityTreeNodeViewModel> checkedModels = checkedNodes.FindAll(e => !e.EntityModel.IsEqualOrSubtypeOf(SolneDor.Base.EntityType.SyntheticFolder));

            if (checkedModels.Count == 0)
            {
                return;
            }

            // Sorts by LogicalIndex in descending order, so the entity with the highest index
            // comes first. With indices 3, 7 and 5 the order becomes 7, 5, 3. Deleting in this
            // order means removing one item does not move the position of any item still waiting
            // to be deleted. A selection that contains a time range and no door takes the
            // TimeRange branch, so every time range in it is checked for references.
            checkedModels.Sort((e1, e2) => e2.EntityModel.LogicalIndex - e1.EntityModel.LogicalIndex);

            // Save old Entitites to remove them
            List<long> deleteEntities = new List<long>();

            // Special Care for TimeRanges. Check for references
            if (checkedModels.Exists(m => m.EntityModel.Type == EntityType.TimeRange)
                && !checkedModels.Exists(m => m.EntityModel.Type == EntityType.AccessControlDoor
                    || m.EntityModel.Type == EntityType.AccessControlDoorIn
                    || m.EntityModel.Type == EntityType.AccessControlDoorOut))
            {
                // Captures the IDs of the whole selection, not only the time ranges, so the
                // reference search covers every entity about to be deleted.
                deleteEntities = checkedModels.ConvertAll(entity => entity.ID);

                // The agent comes from the installation of the first model, which after the
                // descending sort is the one with the highest LogicalIndex.
                IEntityAgent entAgent = InstallationManager.GetInstance().GetInstallation(checkedModels.First().InstallationID).EntityAgent;
                // The task is created unstarted so the continuation can be attached before it
                // runs; it starts further down.
                Task<MethodResult<HeavyweightEntity>> referenceTask = new Task<MethodResult<HeavyweightEntity>>(() =>
                    // Get all entities
                    entAgent.GetHeavyweightEntitiesAsTree(CurrentBranchID, new List<int>(), 1));
                // Evaluate TimeRanges
                referenceTask.ContinueWith(a =>
                {
                     //Check for references
                     EntityReferenceSearch refSearch = new EntityReferenceSearch();
                    // The continuation reads the loaded tree from the finished task and searches
                    // it for references to any of the captured IDs.
                    MethodResult<List<EntityReferenceSearchResult>> referenceResult = refSearch.GetReferences(referenceTask.Result.ReturnValue, deleteEntities.ToArray());

                    // If a reference exists, show message
                    if (referenceResult.Result == Error.OK && referenceResult.ReturnValue.Count > 0)
                    {
                        // Builds one line per found/referencing pair, so a time range used by
                        // several entities appears several times.
                        StringBuilder sb = new StringBuilder();

                        // Multiple free objects can refer to the same time range
                        foreach (var referenceTuple in referenceResult.ReturnValue)
                        {
                            sb.AppendFormat(Resource1.DeleteTimeRange_reference, referenceTuple.FoundEntity.LocalizedName, referenceTuple.ReferenceEntity.LocalizedName);
                            sb.Append("\n");
                        }

                        // When any reference exists, nothing in the selection is deleted and the
                        // nodes stay checked.
                        VmsDialogs.ShowInfo(VmsDialogs.DefaultWindow, Resource1.DeleteTimeRange_Message, sb.ToString());
                    }
                    else if (referenceResult.Result != Error.OK)
                    {
                        // A failed search is reported through BeginInvoke on the dispatcher, and
                        // nothing is deleted.
                        this.Dispatcher.BeginInvoke(new Action(() => VmsDialogs.ShowError(string.Empty, string.Empty, referenceResult.Result)));
                    }
                    else
                    {
                        // Delete entites
                        foreach (EntityTreeNodeViewModel checkedNodeModel in checkedModels)
                        {
                            // Delete on GUI thread
                            this.Dispatcher.BeginInvoke(new Action(() => CurrentVisitor.DeleteEntity(checkedNodeModel.EntityModel)));
                        }

                        // Runs right after the deletes are queued, before the dispatcher has
                        // carried them out.
                        checkedModels.ForEach(node => node.IsChecked = false);
                    }
                });

                // Starting the task here, after the continuation is attached, begins the load and
                // the reference check.
                referenceTask.Start();
            }
            else
            {
                // Reached when there is no time range, or when time ranges are selected together
                // with doors.
                List<SolneDor.Base.EntityType> entityTypes = checkedModels.ConvertAll(node => node.EntityModel.Type);
                if (entityTypes.Contains(SolneDor.Base.EntityType.AccessControlDoor)
                    || entityTypes.Contains(SolneDor.Base.EntityType.AccessControlDoorIn)
                   || entityTypes.Contains(SolneDor.Base.EntityType.AccessControlDoorOut))
                {
                    // Any door in the selection blocks the whole delete: an info message is shown,
                    // no entity is deleted, and the checks are kept.
                    VmsDialogs.ShowInfo(VmsDialogs.DefaultWindow, Resource1.AccessControl_WarningDeleteDoors, "");
                    return;
                }

                foreach (EntityTreeNodeViewModel selectedNodeModel in checkedModels)
                {
                    // Deletes run synchronously on the current thread, highest LogicalIndex first.
                    CurrentVisitor.DeleteEntity(selectedNodeModel.EntityModel);
                }

                checkedModels.ForEach(node => node.IsChecked = false);
            }
        }

        private bool IsDeleteSelectedEntityEnabled()
        {
            // The visitor's flag alone gates the command; CheckedChanged sets DeleteEnabled
            // separately.
            return CurrentVisitor.IsDeleteEnabled;
        }

        /// <summary>
        /// Recomputes EditEnabled, DeleteEnabled and CopyEnabled from the checked non-synthetic
        /// nodes, plus the sort command state and tooltip, and runs on the UI thread.
        /// </summary>
        public void CheckedChanged()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(CheckedChanged));
                return;
            }

            List<EntityTreeNodeViewModel> checkedNodes = this.FindCheckedNodes();
            List<EntityTreeNodeViewModel> checkedModels = checkedNodes.FindAll(e => !e.EntityModel.IsEqualOrSubtypeOf(SolneDor.Base.EntityType.SyntheticFolder));
            // Edit and delete start enabled whenever anything is checked, and copy only for a
            // single node; the extra limits below apply only when the visitor allows
            // multi-selection.
            bool editEnabled = checkedModels.Count > 0;
            bool deleteEnabled = checkedModels.Count > 0;
            bool copyEnabled = checkedModels.Count == 1;
            if (checkedModels.Count > 0 && CurrentVisitor.IsMultiEnabled)
            {
                bool isMultiConfig = false;
                List<EntityType> entityTypes = new List<EntityType>(CurrentEntityTypes);
                if(!CurrentVisitor.IsFlat)
                {
                    entityTypes.Add(EntityType.Folder);
                }

                // The first checked model decides whether this is a multi-config selection,
                // meaning an AdasConfig or BlindSpotWarningConfig or a subtype of either.
                if(checkedModels[0].EntityModel.IsEqualOrSubtypeOf(SolneDor.Base.EntityType.AdasConfig) ||
                    checkedModels[0].EntityModel.IsEqualOrSubtypeOf(SolneDor.Base.EntityType.BlindSpotWarningConfig))
                {
                    isMultiConfig = true;
                }

                foreach (EntityType entityType in entityTypes)
                {
                    if (checkedModels[0].EntityModel.IsEqualOrSubtypeOf(entityType))
                    {
                        break;
                    }
                }

                // Mixing the two kinds disables edit. For example, an AdasConfig checked first and
                // then a node of any other kind sets editEnabled false; delete stays enabled.
                foreach (EntityTreeNodeViewModel model in checkedModels)
                {
                    bool model_isMultiConfig = false;
                    if(model.EntityModel.IsEqualOrSubtypeOf(SolneDor.Base.EntityType.AdasConfig) ||
                        model.EntityModel.IsEqualOrSubtypeOf(SolneDor.Base.EntityType.BlindSpotWarningConfig))
                    {
                        model_isMultiConfig = true;
                    }
                    if(model_isMultiConfig != isMultiConfig)
                    {
                        editEnabled = false;
                        break;
                    }
                }

                // Edit and delete are not allowed while a config layer is open that does not allow
                // other config layers besides the multi config. Configuration should be saved first.
                foreach (var cpl in ApplicationViewModel.ViewModel.GetAllOpenConfigLayers())
                {
                    // One open layer with this flag set to false is enough to disable both edit
                    // and delete.
                    if (cpl.AllowMultipleConfigLayersBesidesMultiConfig == false)
                    {
                        editEnabled = false;
                        deleteEnabled = false;
                        break;
                    }
                }
            }

            // Writing these dependency properties notifies any bindings; none of the commands is
            // re-queried except Sort.
            EditEnabled = editEnabled;
            DeleteEnabled = deleteEnabled;
            CopyEnabled = copyEnabled;

            SortCommand.FireCanExecuteChanged();

            SortToolTip = IsSortEnabled() ? Resource1.ToolTipSort : Resource1.TooltipNotAvailable;
        }

        /// <summary>
        /// Renames checked folders one dialog at a time, then opens configuration layers for the
        /// other checked entities, and unchecks everything at the end.
        /// </summary>
        private void Edit()
        {
            List<EntityTreeNodeViewModel> checkedNodes = this.FindCheckedNodes();
            List<EntityTreeNodeViewModel> checkedModels = checkedNodes.FindAll(e => !e.EntityModel.IsEqualOrSubtypeOf(SolneDor.Base.EntityType.SyntheticFolder));

            List<LightweightEntity> editFolderEntities = new List<LightweightEntity>();
            List<LightweightEntity> editEntities = new List<LightweightEntity>();

            foreach (EntityTreeNodeViewModel model in checkedModels)
            {
                // Each entity is reloaded from its own installation. Lookups that return null are
                // skipped, so that node is neither renamed nor opened.
                LightweightEntity le = InstallationManager.GetInstance().GetInstallation(model.InstallationID).EntityAgent.GetLightweightEntity(model.ID);

                if (le != null)
                {
                    if (le.IsEqualOrSubtypeOf(SolneDor.Base.EntityType.Folder))
                    {
                        editFolderEntities.Add(le);
                    }
                    else
                    {
                        editEntities.Add(le);
                    }
                }
            }

            if (editFolderEntities.Count > 0)
            {
                foreach (LightweightEntity le in editFolderEntities)
                {
                    // open GetNameWindow
                    GetNameView addView = new GetNameView();
                    GetNameViewModel addViewModel = new GetNameViewModel();
                    // Restores the dialog bounds from configuration; UpdateConfiguration writes
                    // them back after the dialog closes.
                    addViewModel.Init(ConfigurationManager.Conf.ConfigModeGetNameWindowBounds);
                    addViewModel.Message = SolneDor.TextResources.Resource1.AddEntityMessageDefault;
                    addViewModel.Name = le.Name;
                    GetNameView editView = new GetNameView();
                    // The view model is bound to the view that is actually shown.
                    editView.DataContext = addViewModel;

                    // If the window has not been initialized yet. show it centered
                    if (!addViewModel.Initialized)
                    {
                        // Centers on the owner only when no stored bounds initialized the view
                        // model.
                        editView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    }

                    // show dialog
                    bool? result = VmsDialogs.ShowDialog(editView);

                    // save size position
                    addViewModel.UpdateConfiguration();

                    // Only an explicit confirmation renames; false or null leaves the folder
                    // unchanged.
                    if (result == true)
                    {
                        // The installation is looked up again by the entity's own ID and skipped
                        // if it is null.
                        InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(le.InstallationID);
                        if (installation != null)
                        {
                            // A rename error is shown, and the loop still continues with the next
                            // folder.
                            Error error = installation.EntityAgent.SetName(le.ID, addViewModel.Name);
                            if (error != Error.OK)
                                VmsDialogs.ShowError(string.Empty, string.Empty, error);
                        }
                    }
                }
            }


            // The wait cursor covers only layer opening, after all rename dialogs have closed.
            DelegateUtils.SetWaitCursor();

            if (editEntities.Count > 0)
            {
                // Multiselect is only possible for some specific entity types
                // Detect type of first selected entity
                // If entity is multi config, then show separate config layers

                if (this.CurrentVisitor.IsMultiEnabled
                    && !editEntities[0].IsEqualOrSubtypeOf(SolneDor.Base.EntityType.AdasConfig)
                    && !editEntities[0].IsEqualOrSubtypeOf(SolneDor.Base.EntityType.BlindSpotWarningConfig))
                {
                    // One layer is created from the first entity and initialized with the whole
                    // list; for three selected entities, a single Init call receives all three.
                    ConfigLayerViewModel configLayerViewModel = ApplicationViewModel.ViewModel.GetConfigLayerViewModel(editEntities[0]);

                    if (configLayerViewModel != null)
                    {
                        Error error = configLayerViewModel.Init(editEntities);

                        if (error != Error.OK)
                        {
                            VmsDialogs.ShowError(Resource1.Configuration_CannotOpen, string.Empty, error);
                        }
                        else
                        {
                            // Add to this window's overlay
                            ApplicationViewModel.ViewModel.AddConfigLayerViewModel(configLayerViewModel);
                        }
                    }
                }
                else
                {
                    // Multi-config selections, or visitors without multi-selection, get one layer
                    // per entity.
                    foreach (LightweightEntity le in editEntities)
                    {
                        ConfigLayerViewModel configLayerViewModel = ApplicationViewModel.ViewModel.GetConfigLayerViewModel(le);

                        if (configLayerViewModel != null)
                        {
                            Error error = configLayerViewModel.Init(le);

                            if (error != Error.OK)
                            {
                                VmsDialogs.ShowError(Resource1.Configuration_CannotOpen, string.Empty, error);
                                // A failed Init skips only that entity; the remaining ones are
                                // still opened.
                                continue;
                            }
                            else
                            {
                                // Add to this window's overlay
                                ApplicationViewModel.ViewModel.AddConfigLayerViewModel(configLayerViewModel);
                            }
                        }
                    }
                }
            }

            DelegateUtils.ResetWaitCursor();

            // Unchecks every non-synthetic node, including those skipped above.
            checkedModels.ForEach(node => node.IsChecked = false);
        }

        /// <summary>
        /// Always true, so EditCommand can always execute and its tooltip never shows "not
        /// authorized".
        /// </summary>
        private bool IsEditEnabled()
        {
            return true;
        }

        /// <summary>
        /// Setting the current branch again is ignored. Any other value rebuilds all roots and
        /// refreshes the buttons.
        /// </summary>
        public void SetBranchID(long id)
        {
            if (CurrentBranchID == id)
            {
                return;
            }

            CurrentBranchID = id;
            RebuildTree();
            UpdateButtons();
        }

        /// <summary>
        /// Replaces the visitor for the new type list and either rebuilds the roots or re-filters
        /// the existing ones in place, then refreshes the buttons.
        /// </summary>
        public void SetEntityTypes(params EntityType[] types)
        {
            // The comparison is order-sensitive, so {A, B} after {B, A} still counts as a change.
            if (CurrentEntityTypes.SequenceEqual(types))
            {
                return;
            }

            bool wasFlat = IsFlatDisplayType();
            // An empty type list is treated like SystemExclusive.
            bool wasSystemExclusive = CurrentEntityTypes.Count == 0 || CurrentEntityTypes.Contains(EntityType.SystemExclusive);

            CurrentEntityTypes = new List<EntityType>(types);
            // The old visitor is disposed before a new one is built for the new types.
            CurrentVisitor.Dispose();
            CurrentVisitor = ConfigurationTreeVisitorFactory.GetVisitorForTypes(CurrentEntityTypes);
            // Lets the new visitor trigger a rebuild when its roots change.
            CurrentVisitor.RootsChanged = OnRootsChanged;

            if (IsFlatDisplayType())
            {
                RebuildTree();
            }
            else
            {
                if (wasFlat || wasSystemExclusive)
                {
                    // Leaving flat or system-exclusive display needs fresh roots, not re-filtered
                    // ones.
                    RebuildTree(); // rebuild the tree to suppress empty roots
                }
                else
                {
                    // Tree-to-tree changes keep the existing roots. Sorting is suspended while
                    // visibility changes, then the whole subtree is sorted once.
                    foreach (ConfigurationTreeNodeViewModel node in Roots)
                    {
                        node.SuspendSort();
                        node.SetVisibleEntityTypes(CurrentEntityTypes);
                        node.ResumeSort();
                        node.SortNodesRecursive();
                    }
                }
            }

            UpdateButtons();
        }

        /// <summary>
        /// Re-queries CanExecute for all six commands and derives each tooltip from the same
        /// checks, so each tooltip matches its command's state.
        /// </summary>
        private void UpdateButtons()
        {
            SortCommand.FireCanExecuteChanged();
            CreateNewFolderCommand.FireCanExecuteChanged();
            CreateNewEntityCommand.FireCanExecuteChanged();
            CopySelectedEntityCommand.FireCanExecuteChanged();
            DeleteSelectedEntityCommand.FireCanExecuteChanged();
            EditCommand.FireCanExecuteChanged();

            SortToolTip = IsSortEnabled() ? Resource1.ToolTipSort : Resource1.TooltipNotAvailable;
            CreateNewFolderToolTip = IsCreateNewFolderEnabled() ? Resource1.TooltipNewFolder : Resource1.TooltipNotAvailable;

            if (IsCreateNewEntityEnabled())
            {
                CreateNewEntityToolTip = Resource1.TooltipNew;
            }
            else
            {
                // A disabled create reads "not available" for system-exclusive visitors and "not
                // authorized" otherwise.
                CreateNewEntityToolTip = IsSystemExclusiveControl() ? Resource1.TooltipNotAvailable : Resource1.TooltipNotAuthorized;
            }

            if (IsCopySelectedEntityEnabled())
            {
                CopySelectedEntityToolTip = Resource1.TooltipDuplicate;
            }
            else
            {
                // Copy reads "not available" when the visitor is system-exclusive or create is
                // allowed, and "not authorized" only when both are false.
                bool copyTooltipNotAvailable = IsSystemExclusiveControl() || IsCreateNewEntityEnabled();
                CopySelectedEntityToolTip = copyTooltipNotAvailable ? Resource1.TooltipNotAvailable : Resource1.TooltipNotAuthorized;
            }

            if (IsDeleteSelectedEntityEnabled())
            {
                DeleteSelectedEntityToolTip = Resource1.TooltipDelete;
            }
            else
            {
                DeleteSelectedEntityToolTip = IsSystemExclusiveControl() ? Resource1.TooltipNotAvailable : Resource1.TooltipNotAuthorized;
            }

            EditToolTip = IsEditEnabled() ? Resource1.TooltipEdit : Resource1.TooltipNotAuthorized;

            // Copies the visitor's drag-drop flag into the bound property.
            DragDropEnabled = IsDragDropEnabled();
        }

        private bool IsDragDropEnabled()
        {
            return CurrentVisitor.IsDragDropEnabled;
        }

        private bool IsSystemExclusiveControl()
        {
            return CurrentVisitor.IsSystemExclusiveControl;
        }

        private bool IsFlatDisplayType()
        {
            // Chooses between flat display and folder display; this affects rebuild decisions,
            // sorting and folder creation.
            return CurrentVisitor.IsFlat;
        }

        /// <summary>
        /// The visitor may raise this from another thread; Invoke blocks the caller until the
        /// rebuild has finished on the UI thread.
        /// </summary>
        private void OnRootsChanged()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(RebuildTree));
                return;
            }

            RebuildTree();
        }

        /// <summary>
        /// Old roots are disposed before they are replaced with freshly built ones.
        /// </summary>
        private void RebuildTree()
        {
            foreach (EntityTreeNodeViewModel root in Roots)
            {
                root.Dispose();
            }
            Roots.ClearAndAddRange(CreateRoots());
        }

        /// <summary>
        /// Gets the roots from the visitor, filters them to the current types, drops the invisible
        /// ones, and sorts them.
        /// </summary>
        private List<ConfigurationTreeNodeViewModel> CreateRoots()
        {
            // Copied into a list so it can be filtered and sorted here.
            List<ConfigurationTreeNodeViewModel> roots = new List<ConfigurationTreeNodeViewModel>(CurrentVisitor.CreateRoots());

            // Update EntityTypes accroding to current scope setting
            foreach (ConfigurationTreeNodeViewModel root in roots)
            {
                // Each root is filtered to the current types with sorting suspended, and is
                // expanded.
                root.SuspendSort();
                root.SetVisibleEntityTypes(CurrentEntityTypes);
                root.IsExpanded = true;
                root.ResumeSort();
            }
            // Clean up all not required roots.
            roots.FindAll(r => !r.IsVisible).ForEach(r => r.Dispose());
            // Keep only the visible roots.
            roots = roots.FindAll(r => r.IsVisible);
            // Roots are ordered by EntityComparer, which receives the visitor's flat flag; the
            // subtrees are then sorted as well.
            roots.Sort((entry1, entry2) => EntityComparer.Compare(entry1.EntityModel, entry2.EntityModel, -1, CurrentVisitor.IsFlat));
            // Each remaining root then sorts its own subtree.
            roots.ForEach(r => r.SortNodesRecursive());

            //Expand all SyntheticsFolder
            roots.ForEach(r => SetExpandedState(r));

            return roots;
        }

        /// <summary>
        /// Expands a synthetic folder and recurses into its children. A non-synthetic node stops
        /// the recursion, so synthetic folders below a normal folder stay as they are.
        /// </summary>
        private void SetExpandedState(ConfigurationTreeNodeViewModel root)
        {
            if (root.EntityModel.IsEqualOrSubtypeOf(SolneDor.Base.EntityType.SyntheticFolder))
            {
                root.IsExpanded = true;
                foreach (ConfigurationTreeNodeViewModel node in root.Nodes)
                {
                    SetExpandedState(node);
                }
            }
        }

        /// <summary>
        /// After the base handling, either brings an already open layer for the selected entity to
        /// the front, or creates and opens a new one.
        /// </summary>
        protected override void OnMouseClick()
        {
            base.OnMouseClick();

            EntityTreeNodeViewModel selectedNodeModel = this.FindSelectedNode();

            // If there is no node selected, there's nothing to do
            if (selectedNodeModel == null)
                return;

            // The entity agent comes from the selected node's installation.
            IEntityAgent agent = InstallationManager.GetInstance().GetInstallation(selectedNodeModel.InstallationID).EntityAgent;
            LightweightEntity clickedNode;

            // If there is a manual configuration layer open, then update the expanded state for all configuration layers.
            if (ApplicationViewModel.ViewModel.MainWindow.ConfigModeGridLayers.ContainsConfigLayer(selectedNodeModel.ID))
            {
                // An already open layer is brought to the front and only its expanded state is
                // updated; no new layer is created.
                ApplicationViewModel.ViewModel.MainWindow.ConfigModeGridLayers.BringToFront(selectedNodeModel.ID);

                VmsWindowViewModel containingWindowViewModel = ApplicationViewModel.ViewModel.GetContainingWindowForConfigLayer(selectedNodeModel.ID);
                if (containingWindowViewModel != null
                    && containingWindowViewModel.ConfigModeGridLayers != null
                    && containingWindowViewModel.ConfigModeGridLayers.ConfigLayerViewModels != null)
                {
                    // Find the existing layer
                    ConfigLayerViewModel foundViewModel = containingWindowViewModel.ConfigModeGridLayers.ConfigLayerViewModels.Find(p => p.ID == selectedNodeModel.ID);

                    if (foundViewModel != null)
                    {
                        // The entity is reloaded so the layer can update its expanded state from
                        // current data.
                        clickedNode = agent.GetLightweightEntity(selectedNodeModel.ID);
                        foundViewModel.UpdateExpandedState(new List<LightweightEntity> { clickedNode });
                    }
                }

                // Returns whether or not the containing window or the layer was found.
                return;
            }

            clickedNode = agent.GetLightweightEntity(selectedNodeModel.ID);
            // No layer is opened when the application returns none for this entity.
            ConfigLayerViewModel configLayerViewModel = ApplicationViewModel.ViewModel.GetConfigLayerViewModel(clickedNode);

            if (configLayerViewModel != null)
            {
                Error error = Error.Unknown;

                try
                {
                    // Exceptions from Init are logged and turned into a general error, so they end
                    // in the same error dialog as a returned failure.
                    error = configLayerViewModel.Init(clickedNode);
                }
                catch (System.Exception e)
                {
                    error = new Error(ErrorCode.GENERAL_ERROR);
                    Log.Error("OnMouseClick", "Exception occured " + e.Message + e.StackTrace);
                }

                if (error != Error.OK)
                {
                    VmsDialogs.ShowError(Resource1.Configuration_CannotOpen, string.Empty, error);
                    return;
                }
                else
                {
                    // Add to this window's overlay...
                    ApplicationViewModel.ViewModel.AddConfigLayerViewModel(configLayerViewModel);

                    // ...AND to the target window's overlay
                    VmsWindowViewModel containingWindowViewModel = ApplicationViewModel.ViewModel.GetContainingWindowForConfigLayer(configLayerViewModel);
                    // After adding the layer, the matching layer in its containing window, found
                    // by ID, also gets the clicked entity's expanded state.
                    if (containingWindowViewModel != null
                        && containingWindowViewModel.ConfigModeGridLayers != null
                        && containingWindowViewModel.ConfigModeGridLayers.ConfigLayerViewModels != null)
                    {
                        // Find the existing layer
                        ConfigLayerViewModel foundViewModel = containingWindowViewModel.ConfigModeGridLayers.ConfigLayerViewModels.Find(p => p.ID == configLayerViewModel.ID);

                        if (foundViewModel != null)
                        {
                            foundViewModel.UpdateExpandedState(new List<LightweightEntity> { clickedNode });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Forwards to the drop target created in the constructor. Whether dragging is offered at
        /// all is exposed separately through DragDropEnabled.
        /// </summary>
        public void DragOver(DropInfo dropInfo)
        {
            DropTarget.DragOver(dropInfo);
        }

        /// <summary>
        /// Forwards the drop to the same drop target as DragOver.
        /// </summary>
        public void Drop(DropInfo dropInfo)
        {
            DropTarget.Drop(dropInfo);
        }

    }
}
