using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    /// <summary>
    /// Base visitor. Every action is disabled, no roots are shown, and the create, copy and
    /// delete dialogs are shared with the subclasses, which change behaviour through the
    /// virtual hooks.
    /// </summary>
    internal class DefaultConfigurationTreeVisitor : DependencyObject, IConfigurationTreeVisitor
    {
        protected static readonly SolneDor.Base.ILogger Log = Base.LoggerFactory.GetLogger(typeof(DefaultConfigurationTreeVisitor));

        private const long ProtectedSystemEntityID = 1022;
        private const long ProtectedSystemRootID = 1001;

        protected SolneDor.BusinessLogic.LightweightEntity WatchedEntity;
        protected Guid CurrentInstallationID
        {
            get
            {
                return ApplicationViewModel.ViewModel.ConfigModeInstallationID;
            }
        }
        protected long CurrentBranchID
        {
            get
            {
                return ApplicationViewModel.ViewModel.ConfigModeBranchID;
            }
        }
        protected IEntityAgent CurrentEntityAgent
        {
            get
            {
                // This is evaluated on each access, so it always follows the installation
                // currently selected in config mode. It throws if that installation is not
                // found.
                return InstallationManager.GetInstance().GetInstallation(CurrentInstallationID).EntityAgent;
            }
        }

        protected bool IsLicensed(Func<SolneDor.BusinessLogic.License.License, bool> check)
        {
            return new LicenseCheck().IsLicensed(CurrentInstallationID, check);
        }

        /// <summary>
        /// Whether the installation is licensed for directory (Active Directory) users and groups.
        /// </summary>
        protected bool CheckLicenceForAd()
        {
            return IsLicensed(license => license.EnableActiveDirectoryLogin);
        }

        /// <summary>
        /// The validity check is always made against the system cameras tree type, whatever
        /// kind of entity this visitor handles.
        /// </summary>
        protected bool EntityRightCombinationValid(RightType rightType)
        {
            return RightsCheck.EntityRightCombinationValid(EntityType.TREE_CONFIGURATION_SYSTEM_CAMERAS, rightType);
        }

        protected bool CurrentUserHasRight(RightType rightType)
        {
            return RightsCheck.CurrentUserHasRight(CurrentInstallationID, CurrentBranchID, rightType);
        }

        #region ConfigurationProperties

        public virtual bool IsFlat
        {
            get { return false; }
        }

        public virtual bool IsCreateEnabled
        {
            get { return false; }
        }

        public virtual bool IsDeleteEnabled
        {
            get { return false; }
        }

        public virtual bool IsCopyEnabled
        {
            get { return false; }
        }

        public virtual bool IsMultiEnabled
        {
            get { return false; }
        }

        public virtual bool IsDragDropEnabled
        {
            get { return false; }
        }

        public virtual bool IsSystemExclusiveControl
        {
            get { return false; }
        }

        #endregion

        #region CopyEntity

        public virtual void CopyEntity(LightweightEntity entity, bool openConfigPage)
        {
            string viewName = GetCreateNewEntityMessage();
            string messageCopy = GetCopyEntityPrefix();

            GetNameViewModel viewModel = new GetNameViewModel();
            viewModel.Init(SolneDor.Base.Configuration.ConfigurationManager.Conf.ConfigModeGetNameWindowBounds);
            viewModel.Message = viewName;
            viewModel.Name = entity.Name + " " + messageCopy;

            bool? isOk;

            // The dialog is rebuilt on every pass, because a closed WPF window cannot be shown
            // again. The shared view model keeps the typed name and the window bounds between
            // passes.
            do
            {
                GetNameView getNameView = new GetNameView();
                getNameView.DataContext = viewModel;
                // The window is centred on its owner only while no saved bounds exist yet.
                if (viewModel.Initialized == false)
                    getNameView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                isOk = VmsDialogs.ShowDialog(getNameView);
                // The window bounds are stored after every close, including cancel.
                viewModel.UpdateConfiguration();
            }
            while (isOk == true && CheckName(viewModel.Name) == false);

            if (isOk == true)
            {
                string entityName = viewModel.Name;

                long branchID = CurrentBranchID;
                // The copy is made from the full heavyweight entity loaded from the store, not
                // from the lightweight tree item. If the load fails, the method ends without a
                // message.
                MethodResult<HeavyweightEntity> ret = CurrentEntityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(entity.ID);

                if (Error.OK == ret.Result)
                {
                    HeavyweightEntity entityDB = ret.ReturnValue;
                    entityDB.Name = entityName;
                    // The copy is made by giving the loaded heavyweight object a new ID and
                    // adding it under the source's logical parent. The -1 passed as the last
                    // argument is the same value every copy path here uses.
                    entityDB.ID = CurrentEntityAgent.NextId;
                    Error error = CurrentEntityAgent.AddEntityWithoutPhysicalParent(entityDB, entity.LogicalParentID, -1);

                    if (error != Error.OK)
                    {
                        VmsDialogs.ShowError(Resource1.CopyEntityError, string.Empty, error);
                        return;
                    }

                    // Children are created only after the parent has been added. A failure at
                    // this point leaves the new parent in place without its children.
                    error = CreateChildren(entityDB.ID);

                    if (error != Error.OK)
                    {
                        VmsDialogs.ShowError(Resource1.CopyEntityError, string.Empty, error);
                        return;
                    }

                    if (openConfigPage)
                    {
                        // The lightweight entity is fetched twice, once to pick the page and
                        // once to initialise it. If there is no page type for it, nothing
                        // opens.
                        var configLayer = ApplicationViewModel.ViewModel.GetConfigLayerViewModel(InstallationManager.GetLightweightEntity(entityDB.InstallationID, entityDB.ID));
                        if (configLayer != null)
                        {
                            error = configLayer.Init(InstallationManager.GetLightweightEntity(entityDB.InstallationID, entityDB.ID));

                            if (error == Error.OK)
                            {
                                ApplicationViewModel.ViewModel.AddConfigLayerViewModel(configLayer);
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Hook for copies that need more than the entity itself. The default adds nothing and
        /// reports success.
        /// </summary>
        protected virtual Error CreateChildren(long newEntityID)
        {
            // Do nothing in default visitor
            // Override and create needed children

            return Error.OK;
        }
        #endregion

        #region DeleteEntity

        protected virtual VmsDialogResult ShowDeleteWarning(LightweightEntity entity)
        {
            // Two fixed entity IDs always get a warning-only dialog, whose result is returned
            // as it is. For them, the AskDelete setting has no effect.
            if (entity.ID == ProtectedSystemEntityID ||
                 entity.ID == ProtectedSystemRootID)
            {
                return VmsDialogs.ShowWarning(string.Format(Resource1.WarningDeleteSystemEntityMsg, entity.LocalizedName), "", null);
            }

            #region Folder

            // A non-empty folder gets a warning instead of the normal question, and its dialog
            // result decides.
            if (entity.Type == EntityType.FOLDER && entity.LogicalChildrenIDs.Count > 0)
            {
                return VmsDialogs.ShowWarning(
                    Resource1.DeleteFolderNotEmptyMessage,
                    Resource1.DeleteFolderNotEmptyDescription,
                    null);
            }

            #endregion

            #region Hardware

            else if (CurrentEntityAgent.IsEqualOrSubtypeOf(EntityType.HW_VIDEOSOURCE, entity.Type))
            {
                var physicalParent = entity.GetPhysicalParent();
                if (physicalParent != null &&
                    CurrentEntityAgent.IsEqualOrSubtypeOf(EntityType.HW_VIDEOSERVER, physicalParent.Type))
                {
                    var physicalParentChildren = physicalParent.GetPhysicalChildren().FindAll(x => CurrentEntityAgent.IsEqualOrSubtypeOf(EntityType.HW_VIDEOSOURCE, x.Type));
                    if (physicalParentChildren.Count > 1)
                    {
                        if (SolneDor.Base.Configuration.ConfigurationManager.Conf.AskDelete)
                        {
                            // The dialog's checkbox is bound through ref. Ticking "never show
                            // again" stores AskDelete as false, so later deletes skip the
                            // question and count as confirmed.
                            bool askDelete = SolneDor.Base.Configuration.ConfigurationManager.Conf.AskDelete;
                            var ret = VmsDialogs.ShowQuestion(
                                string.Format(Resource1.WarningDeleteEntityAndParentMsg, entity.LocalizedName),
                                "",
                                false,
                                Resource1.Common_NeverShowAgain,
                                ref askDelete
                                );
                            SolneDor.Base.Configuration.ConfigurationManager.Conf.AskDelete = !askDelete;
                            return ret;
                        }
                        else
                        {
                            return VmsDialogResult.Yes;
                        }
                    }
                }
            }
            #endregion

            #region AccessControl

            else if (CurrentEntityAgent.IsEqualOrSubtypeOf(EntityType.HW_ACCESSCONTROL, entity.Type))
            {
                // Access control devices with physical children always ask, even when
                // AskDelete is off. The answer still updates AskDelete.
                if (entity.GetPhysicalChildren().Count > 0)
                {
                    bool askDelete = SolneDor.Base.Configuration.ConfigurationManager.Conf.AskDelete;
                    var ret = VmsDialogs.ShowQuestion(
                                                        string.Format(Resource1.WarningDeleteAccessControl, entity.LocalizedName),
                                                        "",
                                                        false,
                                                        Resource1.Common_NeverShowAgain,
                                                        ref askDelete
                                                       );
                    SolneDor.Base.Configuration.ConfigurationManager.Conf.AskDelete = !askDelete;
                    return ret;
                }
            }

            #endregion

            #region Default Branch

            // If AskDelete is off, the delete is confirmed without any dialog.
            if (SolneDor.Base.Configuration.ConfigurationManager.Conf.AskDelete)
            {
                bool askDelete = SolneDor.Base.Configuration.ConfigurationManager.Conf.AskDelete;
                var ret = VmsDialogs.ShowQuestion(
                                                    string.Format(Resource1.WarningDeleteEntityMsg, entity.LocalizedName),
                                                    "",
                                                    false,
                                                    Resource1.Common_NeverShowAgain,
                                                    ref askDelete
                                                   );
                SolneDor.Base.Configuration.ConfigurationManager.Conf.AskDelete = !askDelete;
                return ret;
            }
            else
            {
                return VmsDialogResult.Yes;
            }

            #endregion
        }

        public virtual bool DeleteEntity(LightweightEntity entity)
        {
            if (ShowDeleteWarning(entity) != VmsDialogResult.Yes)
            {
                return false;
            }

            // The wait cursor is set here and reset only in DeleteEntityCallback. Subclasses
            // that queue extra delete tasks set it again for each task.
            DelegateUtils.SetWaitCursor();

            // Any open configuration page for the entity is closed before the delete is
            // queued, so no open page remains for the entity once it has been removed.
            var entitiesViewModels = ApplicationViewModel.ViewModel.GetAllOpenConfigLayers();
            if (entitiesViewModels.Count > 0)
            {
                // Only the first open layer whose ID matches the entity is closed.
                ConfigLayerViewModel configLayerViewModel = entitiesViewModels.Find(layer => layer.ID == entity.ID);

                if (configLayerViewModel != null)
                {
                    ApplicationViewModel.ViewModel.GetContainingWindowForConfigLayer(configLayerViewModel).RemoveConfigLayerViewModel(configLayerViewModel);
                }
            }

            // The audit events for users and groups are announced before the delete task even
            // starts. They are sent whether or not the server-side delete later succeeds.
            if (entity.Type == EntityType.TREE_CONFIGURATION_USERS_USER)
            {
                var evt = new SolneDor.BusinessLogic.HeavyweightEvents.UserConfigured(
                    InstallationManager.GetInstance().GetInstallation(CurrentInstallationID).EntityAgent.NextId,
                    entity.ID,
                    InstallationManager.GetInstance().GetInstallation(CurrentInstallationID).AuthAgent.CurrentUserID,
                    SolneDor.BusinessLogic.HeavyweightEvents.EventModificationType.DELETE,
                    DateTime.Now
                   )
                {
                    InstallationID = entity.InstallationID,
                    Username = entity.Name,
                    ActiveDirectoryUser = InstallationManager.GetInstance().GetInstallation(CurrentInstallationID).AuthAgent.CurrentUserActiveDirectoryName
                };
                InstallationManager.GetInstance().GetInstallation(CurrentInstallationID).EventAgent.Announce(evt);
            }

            if (entity.Type == EntityType.TREE_CONFIGURATION_GROUPS_GROUP)
            {
                var evt = new SolneDor.BusinessLogic.HeavyweightEvents.GroupConfigured(
                    InstallationManager.GetInstance().GetInstallation(CurrentInstallationID).EntityAgent.NextId,
                    entity.ID,
                    InstallationManager.GetInstance().GetInstallation(CurrentInstallationID).AuthAgent.CurrentUserID,
                    SolneDor.BusinessLogic.HeavyweightEvents.EventModificationType.DELETE,
                    DateTime.Now
                   )
                {
                    InstallationID = entity.InstallationID,
                    Groupname = entity.Name,
                    ActiveDirectoryUser = InstallationManager.GetInstance().GetInstallation(CurrentInstallationID).AuthAgent.CurrentUserActiveDirectoryName
                };
                InstallationManager.GetInstance().GetInstallation(CurrentInstallationID).EventAgent.Announce(evt);
            }

            // The delete runs on a pool thread so the UI stays responsive, and this method
            // returns true as soon as the task is queued. The true result means "confirmed and
            // started", not "deleted". Failures surface later, in DeleteEntityCallback.
            var delTask = new Task<Error>(() =>
            {
                return CurrentEntityAgent.DeleteEntity(entity.ID);
            });
            // ContinueWith runs on a pool thread, which is why the callback first marshals
            // itself onto the Dispatcher.
            delTask.ContinueWith((t) => DeleteEntityCallback(t));
            delTask.Start();
            return true;
        }

        protected virtual void DeleteEntityCallback(Task<Error> task)
        {
            // Pool-thread continuations re-enter this method through Dispatcher.Invoke and
            // return. Cursor and dialog work must happen on the UI thread that owns this
            // DependencyObject.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<Task<Error>>(DeleteEntityCallback), task);
                return;
            }

            DelegateUtils.ResetWaitCursor();
            // A faulted task is checked before Result is read. Reading Result on a faulted
            // task rethrows an AggregateException, which would escape on the UI thread.
            if (task.Exception != null)
            {
                // The exception itself is not shown to the user. The dialog reports a generic
                // Unknown error code.
                VmsDialogs.ShowError(Resource1.DeleteEntityError, string.Empty, new Error(ErrorCode.Unknown));
                return;
            }

            if (task.Result != Error.OK)
            {
                VmsDialogs.ShowError(Resource1.DeleteEntityError, string.Empty, task.Result);
                return;
            }
        }

        #endregion

        #region CreateNewFolder

        public void CreateNewFolder()
        {
            string defaultMessage = Resource1.AddFolderMessageDefault;
            string defaultName = Resource1.AddFolderNameDefault;
            EntityType type = EntityType.FOLDER;

            GetNameViewModel viewModel = new GetNameViewModel();
            viewModel.Init(SolneDor.Base.Configuration.ConfigurationManager.Conf.ConfigModeGetNameWindowBounds);
            viewModel.Message = defaultMessage;
            viewModel.Name = defaultName;

            bool? isOk;

            do
            {
                GetNameView getNameView = new GetNameView();
                getNameView.DataContext = viewModel;
                if (viewModel.Initialized == false)
                    getNameView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                isOk = VmsDialogs.ShowDialog(getNameView);
                viewModel.UpdateConfiguration();
            }
            while (isOk == true && CheckName(viewModel.Name) == false);

            // A folder is always created with the FOLDER type in the current branch. Its name
            // must still pass the subclass's CheckName, which checks it against the subclass's
            // entity type rather than against folders.
            if (isOk == true)
            {
                string entityName = viewModel.Name;

                long branchID = CurrentBranchID;
                DelegateUtils.SetWaitCursor();

                // branchID and the name are captured in locals before the task starts, so the
                // pool thread does not read view-model state.
                var createTask = new Task<MethodResult<long>>(() =>
                {
                    return CurrentEntityAgent.CreateEntity(branchID, type, entityName);
                });
                createTask.ContinueWith((t) => CreateNewFolderCallback(t));
                createTask.Start();
                
            }
        }

        private void CreateNewFolderCallback(Task<MethodResult<long>> task)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<Task<MethodResult<long>>>(CreateNewFolderCallback), task);
                return;
            }

            DelegateUtils.ResetWaitCursor();
            // This reads Result without a fault check, so an exception in the create task
            // rethrows on the UI thread.
            MethodResult<long> ret = task.Result;

            if (ret.Result != Error.OK)
            {
                VmsDialogs.ShowError(Resource1.AddFolderError, string.Empty, ret.Result);
            }
        }


        #endregion

        #region CreateNewEntity

        /// <summary>
        /// Shared create flow: ask for a name until it is unique, then create the entity off
        /// the UI thread. The base type is UNKNOWN, so subclasses that use this flow override
        /// GetNewEntityType.
        /// </summary>
        public virtual void CreateNewEntity()
        {
            string defaultMessage = GetCreateNewEntityMessage();
            string defaultName = GetNewEntityDefaulName();
            EntityType type = GetNewEntityType();

            GetNameViewModel viewModel = new GetNameViewModel();
            viewModel.Init(SolneDor.Base.Configuration.ConfigurationManager.Conf.ConfigModeGetNameWindowBounds);
            viewModel.Message = defaultMessage;
            viewModel.Name = defaultName;

            bool? isOk;

            do
            {
                Window getNameView = new GetNameView();
                getNameView.DataContext = viewModel;
                if (viewModel.Initialized == false)
                    getNameView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                isOk = VmsDialogs.ShowDialog(getNameView);
                viewModel.UpdateConfiguration();
            }
            while (isOk == true && CheckName(viewModel.Name) == false);

            if (isOk == true)
            {
                string entityName = viewModel.Name;

                long branchID = CurrentBranchID;
                DelegateUtils.SetWaitCursor();

                var createTask = new Task<MethodResult<long>>(() =>
                {
                    return CurrentEntityAgent.CreateEntity(branchID, type, entityName);
                });
                createTask.ContinueWith((t) => CreateNewEntityCallback(t));
                createTask.Start();
                
            }
        }

        protected virtual void CreateNewEntityCallback(Task<MethodResult<long>> task)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<Task<MethodResult<long>>>(CreateNewEntityCallback), task);
                return;
            }

            DelegateUtils.ResetWaitCursor();
            // Exceptions from the create task are logged with their type, source and stack
            // trace, and so is the first inner exception. The dialog shows only the exception
            // type name.
            if (task.Exception != null)
            {
                Log.Info("CreateNewEntityCallback", "", String.Format("{0}, {1} \n{2}", task.Exception.GetType().Name, task.Exception.Source, task.Exception.StackTrace));
                if (task.Exception.InnerException != null)
                    Log.Info("CreateNewEntityCallback", "", String.Format("{0}, {1} \n{2}", task.Exception.InnerException.GetType().Name, task.Exception.InnerException.Source, task.Exception.InnerException.StackTrace));

                VmsDialogs.ShowError(Resource1.AddEntityError, task.Exception.GetType().Name, null);
                return;
            }

            MethodResult<long> ret = task.Result;

            if (ret.Result != Error.OK)
            {
                VmsDialogs.ShowError(Resource1.AddEntityError, string.Empty, ret.Result);
                return;
            }

            // The first sleep comes before the first read, because the create call can return
            // before the heavyweight entity is readable.
            ThreadUtils.SleepAfterCreateNewEntity(); // Make shure that HE has been created
            // Open in configuration window
            MethodResult<HeavyweightEntity> heRes = InstallationManager.GetInstance().GetInstallation(CurrentInstallationID).EntityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(ret.ReturnValue);
            int numberOfTrials = 0;
            bool error = false;
            // This is a polling loop: a null ReturnValue means "not yet available", not an
            // error. There are up to eight extra reads, each preceded by
            // SleepAfterCreateNewEntity.
            while (heRes.ReturnValue == null)
            {
                ThreadUtils.SleepAfterCreateNewEntity(); // Make shure that HE has been created
                heRes = InstallationManager.GetInstance().GetInstallation(CurrentInstallationID).EntityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(ret.ReturnValue);
                numberOfTrials++;
                // After the eighth retry the loop gives up. error then blocks the audit events
                // and the config page, and the entity stays created.
                if (numberOfTrials >= 8)
                {
                    Log.Error("CreateNewEntityCallback", "Could not load HeavyweightEntity after it was created, maybe Core Slave was synchronized to late");
                    error = true;
                    break;
                }
            }

            if (!error)
            {
                var newLightweightEntity = InstallationManager.GetLightweightEntity(CurrentInstallationID, ret.ReturnValue);
                if (newLightweightEntity != null)
                {

                    ConfigLayerViewModel configLayer = ApplicationViewModel.ViewModel.GetConfigLayerViewModel(newLightweightEntity);
                    // The audit events for new users and groups are sent only after the entity
                    // could be loaded again, unlike delete, which sends them up front.
                    if (newLightweightEntity.Type == EntityType.TREE_CONFIGURATION_USERS_USER)
                    {
                        var evt = new SolneDor.BusinessLogic.HeavyweightEvents.UserConfigured(
                            InstallationManager.GetInstance().GetInstallation(CurrentInstallationID).EntityAgent.NextId,
                            newLightweightEntity.ID,
                            InstallationManager.GetInstance().GetInstallation(CurrentInstallationID).AuthAgent.CurrentUserID,
                            SolneDor.BusinessLogic.HeavyweightEvents.EventModificationType.CREATE,
                            DateTime.Now
                           )
                        {
                            Username = newLightweightEntity.Name,
                            InstallationID = newLightweightEntity.InstallationID,
                            ActiveDirectoryUser = InstallationManager.GetInstance().GetInstallation(CurrentInstallationID).AuthAgent.CurrentUserActiveDirectoryName
                        };
                        InstallationManager.GetInstance().GetInstallation(CurrentInstallationID).EventAgent.Announce(evt);
                    }

                    if (newLightweightEntity.Type == EntityType.TREE_CONFIGURATION_GROUPS_GROUP)
                    {
                        var evt = new SolneDor.BusinessLogic.HeavyweightEvents.GroupConfigured(
                            InstallationManager.GetInstance().GetInstallation(CurrentInstallationID).EntityAgent.NextId,
                            newLightweightEntity.ID,
                            InstallationManager.GetInstance().GetInstallation(CurrentInstallationID).AuthAgent.CurrentUserID,
                            SolneDor.BusinessLogic.HeavyweightEvents.EventModificationType.CREATE,
                            DateTime.Now
                           )
                        {
                            Groupname = newLightweightEntity.Name,
                            InstallationID = newLightweightEntity.InstallationID,
                            ActiveDirectoryUser = InstallationManager.GetInstance().GetInstallation(CurrentInstallationID).AuthAgent.CurrentUserActiveDirectoryName
                        };
                        InstallationManager.GetInstance().GetInstallation(CurrentInstallationID).EventAgent.Announce(evt);
                    }
                    if (configLayer != null && configLayer.Init(newLightweightEntity) == Error.OK)
                    {
                        ApplicationViewModel.ViewModel.AddConfigLayerViewModel(configLayer);
                    }
                }
            }
        }

        protected virtual string GetCreateNewEntityMessage()
        {
            return Resource1.AddEntityMessageDefault;
        }

        protected virtual string GetCopyEntityMessage()
        {
            return Resource1.AddEntityMessageDefault;
        }

        protected virtual string GetNewEntityDefaulName()
        {
            return Resource1.AddEntityNameDefault;
        }

        protected virtual string GetCopyEntityPrefix()
        {
            return Resource1.CopyEntityPrefix;
        }

        protected virtual EntityType GetNewEntityType()
        {
            return EntityType.UNKNOWN;
        }

        /// <summary>
        /// By default, uniqueness is checked against the type this visitor creates. Visitors
        /// whose created type differs, or that have none, override this.
        /// </summary>
        protected virtual bool CheckName(string proposedNewName)
        {
            return CheckUniqueNameForType(proposedNewName, GetNewEntityType());
        }

        protected virtual bool CheckUniqueNameForType(string proposedNewName, EntityType type)
        {
            // The user is told about a clash here, so callers only loop again.
            bool unique = CurrentEntityAgent.CheckNameIsUniqueForEntityType(proposedNewName, type);

            if (!unique)
            {
                string message = GetNotUniqueNameMessage(proposedNewName);
                string messageDescription = Resource1.AddEntityNameNotUniqueDescription;
                VmsDialogs.ShowInfo(message, messageDescription);
            }

            return unique;
        }

        protected virtual string GetUnformattedNotUniqueNameMessage()
        {
            return Resource1.AddEntityNameNotUniqueDefault;
        }

        protected virtual string GetNotUniqueNameMessage(string proposedNewName)
        {
            // The message resource gets the rejected name as placeholder {0}.
            return string.Format(GetUnformattedNotUniqueNameMessage(), proposedNewName);
        }

        #endregion

        #region Configuration Tree specific functions

        /// <summary>
        /// A negative branch ID means no branch is selected, so no roots are shown. Null models
        /// are skipped, which lets subclasses yield missing folders safely.
        /// </summary>
        public virtual IEnumerable<ConfigurationTreeNodeViewModel> CreateRoots()
        {
            if (CurrentBranchID < 0)
            {
                yield break;
            }

            foreach (var model in FindRootModels())
            {
                if (model != null)
                {
                    var viewModel = new ConfigurationTreeNodeViewModel();
                    // Each root loads its children per branch and applies visibility from the
                    // top down.
                    viewModel.SetModel(model, TreeLoadingLogic.Branch, TreeVisibilityLogic.TOP_DOWN);
                    yield return viewModel;
                }
            }
        }

        protected virtual IEnumerable<LightweightEntity> FindRootModels()
        {
            return new List<LightweightEntity>();
        }

        protected LightweightEntity FindBranch()
        {
            var entity = InstallationManager.GetInstance().GetInstallation(CurrentInstallationID);
            // Returns null when the installation is missing. FindChildOfType accepts null, so
            // lookups chain without checks.
            return entity == null ? null : entity.EntityAgent.GetLightweightEntity(CurrentBranchID);
        }

        protected LightweightEntity FindChildOfType(LightweightEntity entity, EntityType type)
        {
            if (entity == null)
            {
                return null;
            }

            // Only the first logical child of the type is returned.
            foreach (var item in entity.GetLogicalChildren())
            {
                if (item.Type == type)
                {
                    return item;
                }
            }

            return null;
        }

        public Action RootsChanged { get; set; }

        protected void RaiseRootsChanged()
        {
            if (RootsChanged != null)
            {
                RootsChanged();
            }
        }

        /// <summary>
        /// Dispose only drops the RootsChanged listener. It does not unsubscribe from the
        /// watched entity's collection.
        /// </summary>
        public virtual void Dispose()
        {
            RootsChanged = null;
        }

        /// <summary>
        /// Only one entity is watched at a time. The old subscription is removed first, so
        /// repeated FindRootModels calls do not stack handlers.
        /// </summary>
        protected void WatchEntity(SolneDor.BusinessLogic.LightweightEntity entityToWatch)
        {
            if (WatchedEntity != null)
            {
                WatchedEntity.LogicalChildrenIDs.CollectionChanged -= WatchedEntityChildrenChanged;
            }

            WatchedEntity = entityToWatch;

            if (WatchedEntity != null)
            {
                WatchedEntity.LogicalChildrenIDs.CollectionChanged += WatchedEntityChildrenChanged;
            }
        }

        /// <summary>
        /// Any add or remove under the watched folder rebuilds the roots. The handler does not
        /// look at which items changed.
        /// </summary>
        protected void WatchedEntityChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaiseRootsChanged();
        }

        internal List<SolneDor.Base.EntityType> CurrentEntityTypes = new List<SolneDor.Base.EntityType>();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The key of the create action the user picked, empty when the create button itself was pressed.
        /// </summary>
        public string CreateNewEntityParameter { get; set; }

        public List<EntityActionItem> CreateNewEntityActions { get; } = new List<EntityActionItem>();

        public Action ShowCreateNewEntityActions { get; set; }

        public virtual bool IsSpecialButtonEnabled(List<EntityTreeNodeViewModel> viewModelList)
        {
            return false;
        }

        public virtual void SpecialButtonAction(List<EntityTreeNodeViewModel> viewModelList)
        {
        }

        public virtual string SpecialButtonImage
        {
            get { return null; }
        }

        public virtual string SpecialButtonToolTip
        {
            get { return string.Empty; }
        }

        #endregion
    }
}
