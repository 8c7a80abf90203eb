/*
 * Backs a configuration tree view. It builds the tree's root nodes through a visitor object that
 * is replaced whenever a new entity-type list is set, and it exposes commands, tooltips and enable
 * flags for the toolbar. Create, copy, delete and the special action are forwarded to the visitor,
 * working on the checked nodes. Edit either opens rename dialogs for folders or opens
 * configuration layers. Branch changes, installation or license changes and the visitor's
 * RootsChanged callback rebuild the tree. UpdateButtons then re-queries each command and refreshes
 * the tooltips, while CheckedChanged recomputes the Edit, Delete and Copy flags from the current
 * check state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    public class ConfigurationTreeViewModel : ExtendedEntityTreeViewModel, DropTarget
    {
        /// <summary>
        /// DragOver and Drop forward to this drop target. It is created once in the constructor and
        /// never replaced.
        /// </summary>
        readonly DropTarget _dropTarget;
        private readonly ILogger _log = LoggerFactory.GetLogger(typeof(ConfigurationTreeViewModel));

        public ConfigurationTreeViewModel()
        {
            _dropTarget = new TreeViewDropTargetImpl();
            // Each RelayCommand pairs an action with a CanExecute predicate. The predicates read
            // visitor state, so UpdateButtons must fire CanExecuteChanged after the visitor or its
            // rights change.
            SpecialButtonCommand =
                new RelayCommand(obj => SpecialButtonAction(), obj => IsSpecialButtonEnabled());

            CreateNewFolderCommand =
                new RelayCommand(obj => CreateNewFolder(), obj => IsCreateNewFolderEnabled());

            // The command parameter is passed through to CreateNewEntity, which turns it into a
            // string for the visitor.
            CreateNewEntityCommand =
                new RelayCommand(obj => CreateNewEntity(obj), obj => IsCreateNewEntityEnabled());

            CopySelectedEntityCommand =
                new RelayCommand(obj => CopySelectedEntity(), obj => IsCopySelectedEntityEnabled());

            DeleteSelectedEntityCommand =
                new RelayCommand(obj => DeleteSelectedEntity(), obj => IsDeleteSelectedEntityEnabled());

            EditCommand =
                new RelayCommand(obj => Edit(), obj => IsEditEnabled());

            CreateNewEntitiesViewModels = new ObservableCollection<CreateNewEntitiesViewModel>();
            // Starting with the NONE list makes previousNone true in the first SetEntityTypes
            // call, so the first real type list always triggers a full rebuild.
            _currentEntityTypes = new List<EntityType> { EntityTypeLists.TYPELIST_NONE };
            // Placeholder visitor used until SetEntityTypes installs one. Its property changes are
            // re-raised under the same name, so bindings that read through the visitor, such as
            // SpecialButtonToolTip and SpecialButtonImage, refresh.
            _currentVisitor = new DefaultConfigurationTreeVisitor();
            _currentVisitor.PropertyChanged += delegate (object sender, PropertyChangedEventArgs args)
            {
                RaisePropertyChanged(args.PropertyName);
            };

            // The tooltips start empty rather than null until the first UpdateButtons call fills
            // them.
            _createNewFolderToolTip = String.Empty;
            _createNewEntityToolTip = String.Empty;
            _copySelectedEntityToolTip = String.Empty;
            _deleteSelectedEntityToolTip = String.Empty;
            _editToolTip = String.Empty;

            // Authorization changes and license changes share one handler, because both can change
            // what the current user may do in the tree.
            InstallationManager.GetInstance().AuthorizationChanged += InstallationChanged;
            LicenseChangeNotification.GetInstance().LicenseChanged += InstallationChanged;
        }

        /// <summary>
        /// Runs on the UI thread. When raised from another thread, it re-invokes itself
        /// synchronously through DelegateUtils with the same ID. Events for installations other
        /// than the one open in configuration mode are ignored. For the matching installation, a
        /// flat tree is rebuilt and the buttons are re-evaluated in every case, so enablement and
        /// tooltips follow the new rights.
        /// </summary>
        private void InstallationChanged(Guid installationID)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<Guid>(InstallationChanged), new Object[] { installationID });
                return;
            }

            if (installationID.Equals(ApplicationViewModel.ViewModel.ConfigModeInstallationID))
            {
                if (IsFlatDisplayType()) RebuildTree();
                UpdateButtons();
            }
        }

        /// <summary>
        /// Node factory override used by the base tree view model, so nodes it creates are of the
        /// configuration-specific node type.
        /// </summary>
        protected override EntityTreeNodeViewModel CreateEntityTreeNodeViewModel()
        {
            return new ConfigurationTreeNodeViewModel();
        }

        public RelayCommand SpecialButtonCommand { get; private set; }
        /// <summary>
        /// Read live from the current visitor. Changes reach the UI only through the
        /// PropertyChanged events re-raised from the visitor.
        /// </summary>
        public string SpecialButtonToolTip
        {
            get { return _currentVisitor.SpecialButtonToolTip; }
        }

        public ObservableCollection<CreateNewEntitiesViewModel> CreateNewEntitiesViewModels { get; }
        private bool _showCreateNewEntitiesPopup;

        /// <summary>
        /// Set to true by the visitor through the ShowCreateNewEntityActions callback installed in
        /// SetEntityTypes, which opens the popup of create actions.
        /// </summary>
        public bool ShowCreateNewEntitiesPopup
        {
            get { return _showCreateNewEntitiesPopup; }
            set
            {
                Set(ref _showCreateNewEntitiesPopup, value, nameof(ShowCreateNewEntitiesPopup));
                _showCreateNewEntitiesPopup = value;
                RaisePropertyChanged("ShowCreateNewEntitiesPopup");
            }
        }

        public RelayCommand CreateNewFolderCommand { get; private set; }
        private string _createNewFolderToolTip;
        public string CreateNewFolderToolTip
        {
            get { return _createNewFolderToolTip; }
            set
            {
                _createNewFolderToolTip = value;
                RaisePropertyChanged("CreateNewFolderToolTip");
            }
        }

        public RelayCommand CreateNewEntityCommand { get; private set; }
        private string _createNewEntityToolTip;
        public string CreateNewEntityToolTip
        {
            get { return _createNewEntityToolTip; }
            set
            {
                _createNewEntityToolTip = value;
                RaisePropertyChanged("CreateNewEntityToolTip");
            }
        }

        public RelayCommand CopySelectedEntityCommand { get; private set; }
        private string _copySelectedEntityToolTip;
        public string CopySelectedEntityToolTip
        {
            get { return _copySelectedEntityToolTip; }
            set
            {
                _copySelectedEntityToolTip = value;
                RaisePropertyChanged("CopySelectedEntityToolTip");
            }
        }

        public RelayCommand DeleteSelectedEntityCommand { get; private set; }
        private string _deleteSelectedEntityToolTip;
        public string DeleteSelectedEntityToolTip
        {
            get { return _deleteSelectedEntityToolTip; }
            set
            {
                _deleteSelectedEntityToolTip = value;
                RaisePropertyChanged("DeleteSelectedEntityToolTip");
            }
        }

        public RelayCommand EditCommand { get; private set; }
        private string _editToolTip;
        public string EditToolTip
        {
            get { return _editToolTip; }
            set
            {
                _editToolTip = value;
                RaisePropertyChanged("EditToolTip");
            }
        }

        /// <summary>
        /// CheckedChanged recomputes EditEnabled, DeleteEnabled and CopyEnabled from the checked
        /// nodes. These flags are separate from the commands' CanExecute predicates, which depend
        /// only on the visitor.
        /// </summary>
        private bool _editEnabled;

        public bool EditEnabled
        {
            get { return _editEnabled; }
            set
            {
                _editEnabled = value;
                RaisePropertyChanged("EditEnabled");
            }
        }

        private bool _deleteEnabled;

        public bool DeleteEnabled
        {
            get { return _deleteEnabled; }
            set
            {
                _deleteEnabled = value;
                RaisePropertyChanged("DeleteEnabled");
            }
        }

        private bool _copyEnabled;

        public bool CopyEnabled
        {
            get { return _copyEnabled;}
            set
            {
                _copyEnabled = value;
                RaisePropertyChanged("CopyEnabled");
            }
        }

        private bool _dragDropEnabled;

        /// <summary>
        /// Recomputed from the visitor in every UpdateButtons call.
        /// </summary>
        public bool DragDropEnabled
        {
            get { return _dragDropEnabled; }
            set
            {
                _dragDropEnabled = value;
                RaisePropertyChanged("DragDropEnabled");
            }
        }

        public string SpecialButtonImage
        {
            get { return _currentVisitor.SpecialButtonImage; }
        }

        /// <summary>
        /// Passes every checked node, including entity-type nodes, to the visitor. Copy, delete and
        /// edit filter those nodes out.
        /// </summary>
        public void SpecialButtonAction()
        {
            _currentVisitor.SpecialButtonAction(this.FindCheckedNodes());
        }

        /// <summary>
        /// Depends on the checked nodes. For that reason CheckedChanged fires CanExecuteChanged on
        /// this command.
        /// </summary>
        private bool IsSpecialButtonEnabled()
        {
            return _currentVisitor.IsSpecialButtonEnabled(this.FindCheckedNodes());
        }

        public void CreateNewFolder()
        {
            _currentVisitor.CreateNewFolder();
        }

        /// <summary>
        /// Folders are offered only when creation is allowed and the visitor shows a hierarchical,
        /// non-flat tree.
        /// </summary>
        private bool IsCreateNewFolderEnabled()
        {
            return _currentVisitor.IsCreateEnabled && !_currentVisitor.IsFlat;
        }

        public void CreateNewEntity(object parameter)
        {
            // A null parameter becomes an empty string. FillCreateNewEntityActions also hands this
            // method to each popup item as its callback.
            this._currentVisitor.CreateNewEntityParameter = parameter?.ToString() ?? "";
            this._currentVisitor.CreateNewEntity();
        }

        private bool IsCreateNewEntityEnabled()
        {
            return this._currentVisitor.IsCreateEnabled;
        }

        public void CopySelectedEntity()
        {
            // Nodes of type TYPE_ENTITYTYPE or its subtypes are excluded, so only ordinary
            // entities are copied.
            var checkedModels = this.FindCheckedNodes().FindAll(e => !e.EntityModel.IsEqualOrSubtypeOf(EntityType.TYPE_ENTITYTYPE));
            // The flag is true for 1 to 19 copied nodes and false for 20 or more. For example, 25
            // checked nodes give false on every CopyEntity call; what the flag changes is decided
            // by the visitor.
            bool askForEachEntity = checkedModels.Count < 20;

            foreach (var node in checkedModels)
            {
                // A folder-typed node is not copied. Instead, the user gets one warning per folder
                // naming it, and the loop continues with the remaining nodes.
                if(node.EntityModel.Type != EntityType.TYPE_ENTITYTYPE_FOLDER)
                {
                    _currentVisitor.CopyEntity(node.EntityModel, askForEachEntity);
                }
                else
                {
                    var title = string.Format(Resource1.WarningCopyEntityNotSupportedMessage, node.EntityModel.LocalizedName);
                    var description = string.Format(Resource1.WarningCopyEntityNotSupportedDescription, Resource1.WarningCopyEntityNotSupportedTypeFolder);
                    VmsDialogs.ShowWarning(title, description);
                }
            }

            // Every node considered is unchecked afterwards, including warned folders.
            checkedModels.ForEach(node => node.IsChecked = false);
        }

        private bool IsCopySelectedEntityEnabled()
        {
            return _currentVisitor.IsCopyEnabled;
        }

        /// <summary>
        /// Picks one of three paths. Time ranges without doors get a reference check before
        /// deletion. Any door blocks the whole deletion. Keyboards have their buttons deleted
        /// first. Every other selection is deleted directly, in the sorted order.
        /// </summary>
        public void DeleteSelectedEntity()
        {
            var checkedModels = this.FindCheckedNodes().FindAll(e => !e.EntityModel.IsEqualOrSubtypeOf(EntityType.TYPE_ENTITYTYPE));
            // The early return for an empty selection also guarantees that First() below has an
            // element.
            if (checkedModels.Count == 0) return;

            // Sorts by descending LogicalIndex, so the entity with the highest index comes first.
            // The time-range check below looks at every checked entity, so any selection that
            // contains a time range and no door follows the time-range branch.
            checkedModels.Sort((e1, e2) => e2.EntityModel.LogicalIndex - e1.EntityModel.LogicalIndex);
            //The timerange can not be deleted, while it is reference - this need to be checked.
            if (checkedModels.Any(node => node.EntityModel.Type == EntityType.TYPE_ENTITYTYPE_TIMERANGE)
                && !checkedModels.Any(node => node.EntityModel.Type == SolneDor.Base.EntityType.TYPE_CAC_DOOR))
            {
                // The IDs of every checked node, not only the time ranges, go into the reference
                // search.
                List<long> deleteEntities = checkedModels.ConvertAll(entity => entity.ID);
                // The installation of the first sorted node, the one with the highest
                // LogicalIndex, is used for the whole selection.
                var entAgent = InstallationManager.GetInstance().GetInstallation(checkedModels.First().InstallationID).EntityAgent;
                // The task is created cold, so the continuation can be attached before Start is
                // called. It loads the heavyweight entity tree of the current branch away from the
                // calling thread.
                var hweEntities = new Task<MethodResult<HeavyweightEntity>>(() => {return entAgent.GetHeavyweightEntitiesAsTree(_currentBranchID, new List<int>(), 1); });
                // Runs after the tree load finishes. It uses hweEntities.Result, which is already
                // available at that point.
                hweEntities.ContinueWith(a =>
                {
                    //list of all entities, that referenece entities of type TYPE_ENTITYTYPE_TIMERANGE
                    var searchResult = new EntityReferenceSearch().GetReferences(hweEntities.Result.ReturnValue, deleteEntities.ToArray());
                    // Deletion goes ahead only when the search succeeds and reports no references.
                    // References found or a failed search block every selected time range.
                    if (searchResult.Result == Error.OK && searchResult.ReturnValue.Count != 0)
                    {
                        // Builds one line per reference pair, formatted with the referenced
                        // entity's name and the referencing entity's name. Nothing is deleted on
                        // this path, and the nodes stay checked.
                        StringBuilder message = new StringBuilder();
                        foreach (var pair in searchResult.ReturnValue)
                        {
                            message.AppendFormat(Resource1.DeleteTimeRange_reference, pair.FoundEntity.LocalizedName, pair.ReferenceEntity.LocalizedName);
                            message.Append("\n");
                        }
                        VmsDialogs.ShowInfo(VmsDialogs.OwnerWindow, Resource1.DeleteTimeRange_Message, message.ToString());
                    }
                    else if (searchResult.Result != Error.OK)
                    {
                        // The error dialog has an empty title and text and only carries the error
                        // from the search.
                        VmsDialogs.ShowError(string.Empty, string.Empty, searchResult.Result);
                    }
                    else
                    {
                        // In C# each foreach iteration has its own selectedNode variable, so every
                        // queued delegate deletes its own node, not the last one.
                        foreach (var selectedNode in checkedModels)
                        {
                            DelegateUtils.BeginInvoke(delegate { _currentVisitor.DeleteEntity(selectedNode.EntityModel); });
                        }
                        // Nodes are unchecked only on this deleting path. Blocked or failed
                        // searches leave the selection checked.
                        checkedModels.ForEach(node => node.IsChecked = false);
                    }
                });
                hweEntities.Start();
            }
            else
            {
                var types = checkedModels.ConvertAll(node => node.EntityModel.Type);

                // A door anywhere in the selection stops the deletion with an info message. This
                // includes selections that mix doors and time ranges. Nothing is deleted, and the
                // nodes stay checked.
                if (types.Contains(SolneDor.Base.EntityType.TYPE_CAC_DOOR))
                {
                    VmsDialogs.ShowInfo(VmsDialogs.OwnerWindow, Resource1.AccessControl_WarningDeleteDoors, "");
                }
                else if (types.Contains(SolneDor.Base.EntityType.TYPE_KBD))
                {
                    // Once any keyboard is selected, every selected node has its logical
                    // keyboard-button children deleted before the node itself. For example, a
                    // keyboard with 3 buttons causes 3 button deletions followed by the keyboard
                    // deletion.
                    foreach (var selectedNode in checkedModels)
                    {
                        foreach (var kbdButton in selectedNode.EntityModel.GetLogicalChildren().Where(c => c.Type == SolneDor.Base.EntityType.TYPE_KBD_BUTTON))
                        {
                            _currentVisitor.DeleteEntity(kbdButton);
                        }

                        _currentVisitor.DeleteEntity(selectedNode.EntityModel);
                    }

                    checkedModels.ForEach(node => node.IsChecked = false);
                }
                else
                {
                    // Deletes in descending LogicalIndex order, as sorted above.
                    foreach (var selectedNode in checkedModels)
                    {
                        _currentVisitor.DeleteEntity(selectedNode.EntityModel);
                    }

                    checkedModels.ForEach(node => node.IsChecked = false);
                }
            }
        }

        private bool IsDeleteSelectedEntityEnabled()
        {
            return _currentVisitor.IsDeleteEnabled;
        }

        /// <summary>
        /// Marshals synchronously to the UI thread. Edit and delete start enabled for one or more
        /// entity nodes, and copy only for exactly one node. A multi-capable visitor then adds
        /// further restrictions.
        /// </summary>
        public void CheckedChanged()
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action(CheckedChanged));
                return;
            }

            List<EntityTreeNodeViewModel> checkedModels = this.FindCheckedNodes().FindAll(e => !e.EntityModel.IsEqualOrSubtypeOf(EntityType.TYPE_ENTITYTYPE));
            bool singleEnable = checkedModels.Count > 0;
            bool deleteEnable = checkedModels.Count > 0;
            bool copyEnable = checkedModels.Count == 1;

            if (checkedModels.Count > 0 && _currentVisitor.IsMultiEnabled)
            {
                bool isIpDevice = false;

                // The first checked node sets the reference kind: IP camera or quadrant prototype,
                // or anything else.
                if (checkedModels[0].EntityModel.IsEqualOrSubtypeOf(EntityType.TYPE_IP_CAMERA_PROTOTYPE) ||
                    checkedModels[0].EntityModel.IsEqualOrSubtypeOf(EntityType.TYPE_QUADRANT_PROTOTYPE))
                {
                    isIpDevice = true;
                }

                foreach (var checkedModel in checkedModels)
                {
                    // Any node of the other kind disables edit. Example: camera first, then a
                    // door. The door test gives false == !true, which is true, so singleEnable
                    // becomes false. A camera followed by another camera gives true == false,
                    // which is false, so edit stays enabled.
                    if ((checkedModel.EntityModel.IsEqualOrSubtypeOf(EntityType.TYPE_IP_CAMERA_PROTOTYPE) ||
                         checkedModel.EntityModel.IsEqualOrSubtypeOf(EntityType.TYPE_QUADRANT_PROTOTYPE)) ==
                        !isIpDevice)
                    {
                        singleEnable = false;
                        break;
                    }
                }

                // every config layer allows multiple config layers except multi config before m4333
                foreach (var config in ApplicationViewModel.ViewModel.GetAllOpenConfigLayers())
                {
                    // One open layer that disallows this disables both edit and delete. Copy is
                    // unaffected.
                    if (!config.AllowMultipleConfigLayersBesidesMultiConfig)
                    {
                        singleEnable = false;
                        deleteEnable = false;
                        break;
                    }
                }
            }

            EditEnabled = singleEnable;
            DeleteEnabled = deleteEnable;
            CopyEnabled = copyEnable;
            // Only the special command is re-queried here, because its predicate is the only one
            // that reads the checked nodes.
            SpecialButtonCommand.FireCanExecuteChanged();
        }

        private IRightsCheck _rightCheck;

        public IRightsCheck RightCheck
        {
            // While no check has been assigned, every read returns a fresh DefaultRightsCheck. It
            // is not cached in the field.
            get { return _rightCheck ?? new DefaultRightsCheck(); }
            set { _rightCheck = value; }
        }

        /// <summary>
        /// Entities are looked up fresh from the installation, and checked nodes whose entity is no
        /// longer found are skipped. Folders get one rename dialog each, shown one after another.
        /// All other entities are opened as configuration layers, under a wait cursor.
        /// </summary>
        private void Edit()
        {
            var checkedModels = this.FindCheckedNodes().FindAll(e => !e.EntityModel.IsEqualOrSubtypeOf(EntityType.TYPE_ENTITYTYPE));
            List<LightweightEntity> pathEntities = new List<LightweightEntity>();
            List<LightweightEntity> layerModelList = new List<LightweightEntity>();
            foreach (var checkedModel in checkedModels)
            {
                LightweightEntity entity = InstallationManager.GetInstance().GetInstallation(checkedModel.InstallationID).EntityAgent.GetLightweightEntity(checkedModel.ID);
                if (entity == null)
                {
                    continue;
                }

                if (entity.IsEqualOrSubtypeOf(EntityType.TYPE_ENTITYTYPE_FOLDER))
                {
                    pathEntities.Add(entity);
                }
                else
                {
                    layerModelList.Add(entity);
                }
            }
            if (pathEntities.Count > 0)
            {
                foreach (var pathEntity in pathEntities)
                {
                    GetNameViewModel editNameViewModel = new GetNameViewModel();
                    // The name field is editable when the user holds either of the rights checked
                    // in IsPathEntityViewEditable.
                    editNameViewModel.IsEditEnabled = this.IsPathEntityViewEditable(pathEntity);
                    editNameViewModel.Init(ConfigurationManager.Conf.ConfigModeGetNameWindowBounds);
                    editNameViewModel.Message = Resource1.AddEntityMessageDefault;
                    editNameViewModel.Name = pathEntity.Name;
                    var editNameView = new GetNameView() { DataContext = editNameViewModel };
                    // The dialog is centred on its owner only when the view model reports that it
                    // was not initialized by Init.
                    if (!editNameViewModel.Initialized)
                    {
                        editNameView.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                    }
                    var dialogResult = VmsDialogs.ShowDialog(editNameView);
                    // Runs whatever the dialog result was, before the result is checked.
                    editNameViewModel.UpdateConfiguration();
                    // ShowDialog returns a nullable bool. The name is written only when it is
                    // true, and both null and false count as cancelled.
                    if (dialogResult != null && (bool)dialogResult)
                    {
                        InstallationFacade inst = InstallationManager.GetInstance().GetInstallation(pathEntity.InstallationID);
                        if (inst != null)
                        {
                            // Renames by ID through the entity agent. A failure shows an error,
                            // and the loop continues with the next folder.
                            Error err = inst.EntityAgent.SetName(pathEntity.ID, editNameViewModel.Name);
                            if (err != Error.OK)
                            {
                                VmsDialogs.ShowError(string.Empty, string.Empty, err);
                            }
                        }
                    }
                }
            }
            DelegateUtils.SetWaitCursor();
            if (layerModelList.Count > 0)
            {
                //try to open ConfigLayerModels in same config layerview
                if (_currentVisitor.IsMultiEnabled && !layerModelList[0].IsEqualOrSubtypeOf(EntityType.TYPE_IP_CAMERA_PROTOTYPE) &&
                    !layerModelList[0].IsEqualOrSubtypeOf(EntityType.TYPE_QUADRANT_PROTOTYPE))
                {
                    ConfigLayerViewModel layer = ApplicationViewModel.ViewModel.GetConfigLayerViewModel.Invoke(layerModelList[0]);
                    if (layer != null)
                    {
                        Error error = layer.Init(layerModelList);
                        if (error != Error.OK)
                        {
                            VmsDialogs.ShowError(Resource1.Configuration_CannotOpen, string.Empty, error);
                        }
                        else
                        {
                            ApplicationViewModel.ViewModel.AddConfigLayerViewModel(layer);
                        }
                    }
                }
                else
                {
                    // Each entity gets its own layer and its own error dialog on failure. A failed
                    // entity does not stop the others.
                    foreach (var layerModel in layerModelList)
                    {
                        ConfigLayerViewModel layer = ApplicationViewModel.ViewModel.GetConfigLayerViewModel.Invoke(layerModel);
                        if (layer != null)
                        {
                            Error error = layer.Init(layerModel);
                            if (error != Error.OK)
                            {
                                VmsDialogs.ShowError(Resource1.Configuration_CannotOpen, string.Empty, error);
                            }
                            else
                            {
                                ApplicationViewModel.ViewModel.AddConfigLayerViewModel(layer);
                            }
                        }
                    }

                }
            }
            DelegateUtils.ResetWaitCursor();

            // Every checked node is unchecked, including those whose entity was not found.
            checkedModels.ForEach(node => node.IsChecked = false);
        }
        private bool IsPathEntityViewEditable(LightweightEntity pathEntity)
        {
            // Only the first two rights of the tuple are evaluated below.
            var otherRights = new Tuple<RightType, RightType, RightType>(RightType.GET_OTHER_RY_RIGHTS, RightType.GET_OTHER_N_RIGHTS, RightType.GET_OTHER_X_RIGHTS);


            // A right counts as granted when it is INVALID_RIGHT_TYPE, or when it is a valid
            // combination for entity-type entities and the current user holds it in the entity's
            // branch.
            bool namePathEditable = otherRights.Item1.Equals(RightType.INVALID_RIGHT_TYPE)
                                    || (RightCheck.EntityRightCombinationValid(EntityType.TYPE_ENTITYTYPE, otherRights.Item1) && RightCheck.CurrentUserHasRight(pathEntity.InstallationID,
                                    pathEntity.GetBranchID(), otherRights.Item1));

            bool nameAlertEditable = otherRights.Item2.Equals(RightType.INVALID_RIGHT_TYPE)
                                     || (RightCheck.EntityRightCombinationValid(EntityType.TYPE_ENTITYTYPE, otherRights.Item2) && RightCheck.CurrentUserHasRight(pathEntity.InstallationID,
                                     pathEntity.GetBranchID(), otherRights.Item2));


            // Either of the two rights is enough to make the name editable.
            return (namePathEditable || nameAlertEditable);
        }

        private bool IsEditEnabled()
        {
            return true;
        }

        /// <summary>
        /// The branch the tree shows. DeleteSelectedEntity also uses it to load entities for the
        /// time-range reference search.
        /// </summary>
        private long _currentBranchID;
        public void SetBranchID(long id)
        {
            // Setting the same branch again does nothing. Any other value rebuilds the tree and
            // refreshes the buttons.
            if (_currentBranchID == id) return;

            _currentBranchID = id;
            RebuildTree();
            UpdateButtons();
        }

        private List<EntityType> _currentEntityTypes;
        private IConfigurationTreeVisitor _currentVisitor;

        /// <summary>
        /// The comparison with the current list is order-sensitive: the same types in a different
        /// order count as a change. The old visitor is disposed before its replacement is built for
        /// the configuration-mode installation. The replacement gets the roots callback, the popup
        /// callback and property-change forwarding.
        /// </summary>
        public void SetEntityTypes(EntityTypeLists.EntityTypeList types)
        {
            if (_currentEntityTypes.SequenceEqual(types)) return;

            bool wasFlat = IsFlatDisplayType();
            // True for the initial NONE list, so leaving the startup state always rebuilds the
            // tree.
            bool previousNone = _currentEntityTypes.Count == 0 || _currentEntityTypes.Contains(EntityTypeLists.TYPELIST_NONE);

            // Copied, so later changes to the caller's list do not affect the visibility filter.
            _currentEntityTypes = new List<EntityType>(types);
            _currentVisitor.Dispose();
            _currentVisitor = types.CreateConfigurationTreeVisitor(InstallationManager.GetInstance().GetInstallationFacade(ApplicationViewModel.ViewModel.ConfigModeInstallationID));
            _currentVisitor.RootsChanged = OnRootsChanged;
            _currentVisitor.ShowCreateNewEntityActions = ShowCreateNewEntityActions;
            _currentVisitor.PropertyChanged += delegate (object sender, PropertyChangedEventArgs args)
            {
                RaisePropertyChanged(args.PropertyName);
            };
            FillCreateNewEntityActions();

            // The tree is rebuilt when the new view is flat, or when switching from a flat view or
            // from NONE. Only a switch between two hierarchical views keeps the existing nodes and
            // just re-filters them. For example, going from one folder view to another keeps the
            // nodes, while going from flat to a folder view rebuilds.
            if (IsFlatDisplayType())
            {
                RebuildTree();
            }
            else if (wasFlat || previousNone)
            {
                RebuildTree();
            }
            else
            {
                // no need to rebuild, so just change already created nodes' visibility
                foreach (var node in Roots)
                {
                    // Visibility changes happen between SuspendSort and ResumeSort, and the
                    // subtree is then sorted once with SortNodesRecursive.
                    node.SuspendSort();
                    ((ConfigurationTreeNodeViewModel)node).SetVisibleEntityTypes(_currentEntityTypes);
                    node.ResumeSort();
                    node.SortNodesRecursive();
                }

            }
            UpdateButtons();
            // Raised explicitly because the image is read through the new visitor.
            RaisePropertyChanged("SpecialButtonImage");
        }

        private void FillCreateNewEntityActions()
        {
            // The popup items are rebuilt from the new visitor's create actions on every type
            // change. The previous items are cleared first.
            CreateNewEntitiesViewModels.Clear();

            if (_currentVisitor.CreateNewEntityActions.Any())
            {
                foreach (var action in _currentVisitor.CreateNewEntityActions)
                {
                    CreateNewEntitiesViewModels.Add(new CreateNewEntitiesViewModel(action.Key, action.Name, CreateNewEntity, action.IsEnabled));
                }
            
            }
        }

        private void ShowCreateNewEntityActions()
        {
            ShowCreateNewEntitiesPopup = true;
        }

        /// <summary>
        /// Re-queries all six commands, then picks the tooltips. A disabled action reads "not
        /// available" when the visitor has system-exclusive control, and "not authorized"
        /// otherwise. Copy also reads "not available" when creation is allowed, so a copy that is
        /// off while creation is on is not reported as a rights problem.
        /// </summary>
        private void UpdateButtons()
        {
            SpecialButtonCommand.FireCanExecuteChanged();
            CreateNewFolderCommand.FireCanExecuteChanged();
            CreateNewEntityCommand.FireCanExecuteChanged();
            CopySelectedEntityCommand.FireCanExecuteChanged();
            DeleteSelectedEntityCommand.FireCanExecuteChanged();
            EditCommand.FireCanExecuteChanged();

            CreateNewFolderToolTip = (IsCreateNewFolderEnabled() ? Resource1.TooltipNewFolder : Resource1.TooltipNotAvailable);
            if (IsCreateNewEntityEnabled()) CreateNewEntityToolTip = Resource1.TooltipNew;
            else CreateNewEntityToolTip = (IsSystemExclusiveControl() ? Resource1.TooltipNotAvailable : Resource1.TooltipNotAuthorized);
            if (IsCopySelectedEntityEnabled()) CopySelectedEntityToolTip = Resource1.TooltipDuplicate;
            else CopySelectedEntityToolTip = (IsSystemExclusiveControl() || IsCreateNewEntityEnabled() ? Resource1.TooltipNotAvailable : Resource1.TooltipNotAuthorized);
            if (IsDeleteSelectedEntityEnabled()) DeleteSelectedEntityToolTip = Resource1.TooltipDelete;
            else DeleteSelectedEntityToolTip = (IsSystemExclusiveControl() ? Resource1.TooltipNotAvailable : Resource1.TooltipNotAuthorized);
            EditToolTip = (IsEditEnabled() ? Resource1.TooltipEdit : Resource1.TooltipNotAuthorized);

            DragDropEnabled = IsDragDropEnabled();
        }

        private bool IsDragDropEnabled()
        {
            return _currentVisitor.IsDragDropEnabled;
        }

        private bool IsSystemExclusiveControl()
        {
            return _currentVisitor.IsSystemExclusiveControl;
        }

        private bool IsFlatDisplayType()
        {
            return _currentVisitor.IsFlat;
        }

        /// <summary>
        /// The visitor may call this from another thread. In that case RebuildTree itself is
        /// invoked synchronously on the UI thread.
        /// </summary>
        private void OnRootsChanged()
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action(RebuildTree));
                return;
            }

            RebuildTree();
        }

        private void RebuildTree()
        {
            // Old roots are disposed before ClearAndAddRange replaces them with the new set in one
            // call.
            foreach (EntityTreeNodeViewModel root in Roots) root.Dispose();

            Roots.ClearAndAddRange(this.CreateRoots());
        }

        /// <summary>
        /// Wraps the visitor's roots. It applies the visibility filter, expands each root, then
        /// disposes and drops roots that ended up invisible. The rest are sorted with
        /// EntityComparer, which takes the flat flag into account, and each root's subtree is
        /// sorted. Entity-type branches are then expanded recursively.
        /// </summary>
        private List<ConfigurationTreeNodeViewModel> CreateRoots()
        {
            var list = new List<ConfigurationTreeNodeViewModel>(_currentVisitor.CreateRoots());
            // remove invisible nodes
            // remove nodes from visibility filter settings
            foreach (ConfigurationTreeNodeViewModel node in list)
            {
                node.SuspendSort();
                node.SetVisibleEntityTypes(_currentEntityTypes);
                node.IsExpanded = true;
                node.ResumeSort();
            }
            list.FindAll((r) => !r.IsVisible).ForEach((r) => r.Dispose());
            // Invisible roots were disposed on the line above and are now removed from the list.
            list = list.FindAll((r) => r.IsVisible);

            list.Sort((entry1, entry2) => EntityComparer.Compare(entry1.EntityModel, entry2.EntityModel, IsFlatDisplayType()));
            list.ForEach((r) => r.SortNodesRecursive());
            list.ForEach((r) => SetExpandedState(r));

            return list;
        }

        /// <summary>
        /// Recursion follows only entity-type nodes. It stops at the first node that is not of an
        /// entity type, so that node keeps the expanded state it already had.
        /// </summary>
        private void SetExpandedState(ConfigurationTreeNodeViewModel root)
        {
            if (root.EntityModel.IsEqualOrSubtypeOf(EntityType.TYPE_ENTITYTYPE))
            {
                root.IsExpanded = true;
                foreach (var node in root.Nodes.Where(x => x is ConfigurationTreeNodeViewModel).Cast<ConfigurationTreeNodeViewModel>())
                {
                    SetExpandedState(node);
                }
            }
        }

        /// <summary>
        /// A click on a node either brings its configuration layer to the front, when the layer is
        /// already open in the main grid, or creates, initializes and adds a new one. In both cases
        /// the layer's expanded state is updated so the clicked entity shows. Nothing happens when
        /// no node is selected or its entity is no longer found.
        /// </summary>
        protected override void OnMouseClick()
        {
            base.OnMouseClick();

            EntityTreeNodeViewModel selected = this.FindSelectedNode();
            if (selected != null)
            {
                LightweightEntity entity = GetSelectedLightweightEntity(selected);
                if (entity == null) return;
                // Keyboard buttons are mapped to their physical parent's ID, so a click on a
                // button targets the keyboard's layer.
                long selectedNodeID = AdaptSelectedNodeID(entity);

                if (ApplicationViewModel.ViewModel.MainWindow.ConfigModeGridLayers.ContainsConfigLayer(selectedNodeID))
                {
                    ApplicationViewModel.ViewModel.MainWindow.ConfigModeGridLayers.BringToFront(selectedNodeID);

                    var currentWindow = ApplicationViewModel.ViewModel.GetContainingWindowForConfigLayer(selectedNodeID);

                    // Null-conditional access lets a missing window, grid or layer list skip the
                    // expansion step without failing.
                    if (currentWindow?.ConfigModeGridLayers?.ConfigLayerViewModels != null)
                    {
                        ConfigLayerViewModel layer = currentWindow.ConfigModeGridLayers.ConfigLayerViewModels.Find(p => p.ID == selectedNodeID);
                        layer?.UpdateExpandedState(new List<LightweightEntity> { entity });
                    }
                    
                    return;
                }

                ConfigLayerViewModel layerViewModel = ApplicationViewModel.ViewModel.GetConfigLayerViewModel.Invoke(entity);
                if (layerViewModel != null)
                {
                    var error = Error.OK;
                    try
                    {
                        error = layerViewModel.Init(entity);
                    }
                    catch (Exception e)
                    {
                        // An exception thrown by Init is logged and turned into an
                        // ARGUMENT_NULL_ERROR error, so the user sees the same cannot-open dialog
                        // as for a returned error.
                        error = new Error(ErrorCode.ARGUMENT_NULL_ERROR);
                        _log.Error("OnMouseClick", "Exception occurred " + e);
                    }

                    if (error != Error.OK)
                    {
                        VmsDialogs.ShowError(Resource1.Configuration_CannotOpen, string.Empty, error);
                        return;
                    }

                    // Added before the window lookup, which searches for the window that now
                    // contains this layer.
                    ApplicationViewModel.ViewModel.AddConfigLayerViewModel(layerViewModel);

                    var currentWindow = ApplicationViewModel.ViewModel.GetContainingWindowForConfigLayer(layerViewModel);

                    if (currentWindow?.ConfigModeGridLayers?.ConfigLayerViewModels != null)
                    {
                        ConfigLayerViewModel viewModel = currentWindow.ConfigModeGridLayers.ConfigLayerViewModels.Find(p => p.ID == layerViewModel.ID);
                        viewModel?.UpdateExpandedState(new List<LightweightEntity> { entity });
                    }
                }
                
            }
        }

        private static LightweightEntity GetSelectedLightweightEntity(EntityTreeNodeViewModel selectedNode)
        {
            return InstallationManager.GetInstance().GetInstallation(selectedNode.InstallationID).EntityAgent.GetLightweightEntity(selectedNode.ID);
        }

        private static long AdaptSelectedNodeID(LightweightEntity entity)
        {
            // Example: a keyboard button whose PhysicalParentID is 42 yields 42, while any other
            // entity yields its own ID.
            return entity.IsEqualOrSubtypeOf(EntityType.TYPE_KBD_BUTTON) ? entity.PhysicalParentID : entity.ID;
        }

        /// <summary>
        /// Both drag-and-drop calls go to the drop target created in the constructor.
        /// </summary>
        public void DragOver(DropInfo dropInfo)
        {
            _dropTarget.DragOver(dropInfo);
        }
        public void Drop(DropInfo dropInfo)
        {
            _dropTarget.Drop(dropInfo);
        }
    }
}
