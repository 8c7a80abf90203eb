using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading.Tasks;
using SolneDor.Base;
using SolneDor.Base.Statistics;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    /// <summary>
    /// View model for a node of branches tree.
    /// </summary>
    public class BranchesTreeNodeViewModel : EntityTreeNodeViewModel
    {
        private LightweightEntity _lockEntity;

        /// <summary>
        /// Create a sub node.
        /// </summary>
        /// <returns>The <see cref="BranchesTreeNodeViewModel"/> sub node</returns>
        protected override EntityTreeNodeViewModel CreateNewTreeNodeViewModel()
        {
            // Sub nodes are branch tree nodes too, so lock handling applies throughout the tree.
            return new BranchesTreeNodeViewModel();
        }

        /// <summary>
        /// Sets the model and initializes the node.
        /// </summary>
        /// <param name="userEntity">The model to bind the node to</param>
        /// <param name="parent">The parent node</param>
        /// <param name="loadingLogic">The logic for creating sub nodes</param>
        /// <param name="visibilityLogic">The logic to show new sub nodes</param>
        protected override void SetModel(LightweightEntity userEntity, EntityTreeNodeViewModel parent, TreeLoadingLogic loadingLogic, TreeVisibilityLogic visibilityLogic)
        {
            base.SetModel(userEntity, parent, loadingLogic, visibilityLogic);
            // Subscribes to the lock entity, so the name is refreshed whenever a user takes or
            // releases the lock.
            _lockEntity = FindLockEntity();
            if (_lockEntity != null)
            {
                _lockEntity.PropertyChanged += OnLockEntityNotifyPropertyChanged;
            }

            // Calling the name update at this point means a lock that already exists shows right
            // away.
            UpdateName();
        }

        /// <summary>
        /// Create nodes for all logic child entities.
        /// </summary>
        protected override void ProcessChildModels()
        {
            // Children are loaded for non-branch nodes and for branch 0. Other branch nodes load
            // no children here.
            if (!IsEqualOrSubtypeOf(EntityType.Branch, EntityModel.Type) || ID == 0)
            {
                base.ProcessChildModels();
            }
        }

        /// <summary>
        /// Invoked if a property of the lock entity was changed.
        /// </summary>
        /// <param name="sender">The lock entity changed</param>
        /// <param name="e">The event arguments</param>
        private void OnLockEntityNotifyPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change on the lock entity refreshes the node in full, which includes
            // its name.
            UpdateAll();
        }

        /// <summary>
        /// Called if a child has been added.
        /// </summary>
        /// <param name="id">The id of the child</param>
        protected override void OnLogicalChildAdded(long id)
        {
            base.OnLogicalChildAdded(id);
            var lockEntity = FindLockEntity();
            // A lock entity that appears after SetModel is subscribed only when it is the child
            // just added.
            if (lockEntity != null && lockEntity.ID == id)
            {
                _lockEntity = lockEntity;
                lockEntity.PropertyChanged += OnLockEntityNotifyPropertyChanged;
            }

            UpdateName();
        }

        /// <summary>
        /// Releases the node; the lock entity outlives it, so its handler is removed here.
        /// </summary>
        public override void Dispose()
        {
            if (_lockEntity != null)
            {
                _lockEntity.PropertyChanged -= OnLockEntityNotifyPropertyChanged;
            }

            base.Dispose();
        }

        /// <summary>
        /// Find the entity which lock this node.
        /// </summary>
        /// <returns>The lock entity</returns>
        protected virtual LightweightEntity FindLockEntity()
        {
            // Only exact Branch nodes have a lock entity; subtypes do not.
            if (EntityModel.Type != EntityType.Branch)
            {
                return null;
            }

            // This assumes the installation exists, since it is not checked for null here, unlike
            // in GetLockInfo.
            return InstallationManager.GetInstance().GetInstallation(InstallationID).EntityAgent.GetBranchLockEntity(ID);
        }

        /// <summary>
        /// Update this node name.
        /// </summary>
        protected override void UpdateName()
        {
            // The text is bound to the UI, so the update is moved to the UI thread when called
            // from elsewhere.
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(() => UpdateName());
                return;
            }

            if (EntityModel.Type == EntityType.Branch)
            {
                Text = EntityModel.Name;
                Tuple<string, string, string> lockInfo = GetLockInfo();
                if (!string.IsNullOrWhiteSpace(lockInfo.Item1))
                {
                    // For example, branch "North" locked by user "bob" shows as "North [bob]". A
                    // blank lock name leaves just the branch name.
                    Text = string.Format("{0} [{1}]", EntityModel.Name, lockInfo.Item1);
                }
            }
            else
            {
                base.UpdateName();
            }
        }

        /// <summary>
        /// Get the lock information from this database.
        /// </summary>
        /// <returns>The lock state</returns>
        protected virtual Tuple<string, string, string> GetLockInfo()
        {
            var installationFacade = InstallationManager.GetInstance().GetInstallation(InstallationID);
            string branchUserName, branchUserLang, branchUserTimeZone;
            // Without an installation, all three values are empty, so the branch shows as
            // unlocked.
            if (installationFacade != null)
            {
                installationFacade.EntityAgent.GetBranchLockName(ID, out branchUserName, out branchUserLang, out branchUserTimeZone);
            }
            else
            {
                branchUserName = string.Empty;
                branchUserLang = string.Empty;
                branchUserTimeZone = string.Empty;
            }

            return new Tuple<string, string, string>(branchUserName, branchUserLang, branchUserTimeZone);
        }

        /// <inheritdoc />
        protected override bool CheckVisibility(EntityTreeNodeViewModel requester, LightweightEntity entity)
        {
            if (entity == null)
            {
                // A null entity is visible, so the root node always shows.
                return true; // root node is always visible
            }

            if (entity.ID == 0)
            {
                // system branch is always visible
                return true;
            }

            // Branches and user groups only show when there is no installation, when the current
            // user is an admin, or when the user has configuration rights on that branch.
            if (entity.IsEqualOrSubtypeOf(EntityType.Branch) || entity.IsEqualOrSubtypeOf(EntityType.UserGroup))
            {
                var installationFacade = InstallationManager.GetInstance().GetInstallation(InstallationID);
                return installationFacade == null
                    || installationFacade.AuthAgent.CurrentUserIsAdmin
                    || installationFacade.AuthAgent.HasCurrentUserConfigurationRightsOnBranch(entity.GetBranchID()); // hide branches we do not have configuration right for
            }

            // Every other entity type is hidden, so the tree holds only branches and user groups.
            return false;
        }

        /// <summary>
        /// Get the node name from server.
        /// </summary>
        /// <returns>The node name</returns>
        public string GetNameWithoutLockInformation()
        {
            // Returns the localized name without the lock suffix that is added to Text.
            return EntityModel.LocalizedName;
        }

        /// <summary>
        /// Set the node name on the server.
        /// </summary>
        /// <param name="newName">The new name for the node</param>
        /// <returns>The result of the achange operation</returns>
        public Error SetNameWithoutLockInformation(string newName)
        {
            var currentName = EntityModel.LocalizedName;

            var result = Error.OK;
            // The server is only called when the name really changes, and an unchanged name
            // returns OK.
            if (!currentName.Equals(newName))
            {
                result = ((IEntityRepository)InstallationManager.GetInstance().GetInstallation(InstallationID).EntityAgent).SetName(ID, newName);
            }

            return result;
        }
    }

    /// <summary>
    /// View model for the tree of branches.
    /// </summary>
    public class BranchesTreeViewModel : EntityTreeViewModel, DropTarget
    {
        /// <summary>
        /// Process a node selection change.
        /// </summary>
        public event Action SelectedEntryChanged;

        /// <inheritdoc />
        protected override EntityTreeNodeViewModel CreateEntityTreeNodeViewModel()
        {
            return new BranchesTreeNodeViewModel();
        }

        private readonly DropTarget _dropTarget;

        /// <summary>
        /// The flag passed as false is handed to the base tree. Drag and drop is delegated to a
        /// tree drop target.
        /// </summary>
        public BranchesTreeViewModel()
            : base(false)
        {
            StaticStopwatch.Start(StaticStopwatch.CategoryStartup, "ViewModel branches");
            _dropTarget = new TreeViewDropTargetImpl();
            StaticStopwatch.Stop(StaticStopwatch.CategoryStartup, "ViewModel branches");
        }

        public void Init()
        {
            // dispose old tree
            foreach (var node in Roots)
            {
                node.Dispose();
            }

            var root = GetRootModel();
            var viewModel = CreateEntityTreeNodeViewModel();

            // Sorting is suspended while nodes are loaded, and one recursive sort runs at the end.
            viewModel.SuspendSort();
            viewModel.SetModel(root, TreeLoadingLogic.All, TreeVisibilityLogic.BOTTOM_UP);
            viewModel.IsExpanded = true;

            // must be called before resume sort as threads does not match
            Roots.Clear();
            Roots.Add(viewModel);

            viewModel.ResumeSort();
            viewModel.SortNodesRecursive();
        }

        protected virtual LightweightEntity GetRootModel()
        {
            InstallationFacade installationFacade = InstallationManager.GetInstance().GetInstallation(ApplicationViewModel.ViewModel.ConfigModeInstallationID);
            if (installationFacade == null)
            {
                // With no installation, the node gets a null root model.
                return null;
            }

            var loggedInUser = ((IEntityRepository)installationFacade.EntityAgent).GetLightweightEntity(installationFacade.AuthAgent.CurrentUserID);

            // The tree is rooted at the logged-in user's branch, not at the system root.
            return ((IEntityRepository)installationFacade.EntityAgent).GetLightweightEntity(loggedInUser.GetBranchID());
        }

        /// <summary>
        /// Called if a node selection has changed.
        /// </summary>
        protected override void OnMouseClick()
        {
            var viewModel = SelectedEntry;
            if (viewModel != null)
            {
                // Clicking toggles expansion, except for branch 0, which always stays expanded
                // when it has children. A node without children is collapsed.
                viewModel.IsExpanded = viewModel.Nodes.Count > 0 && (viewModel.ID == 0 || !viewModel.IsExpanded);
            }

            FireSelectedEntryChanged();

            if (IsBranch(viewModel))
            {
                // Selecting the branch runs on a background task, so the click handler does not
                // wait for it.
                var selectBranchIDTask = new Task(() => ApplicationViewModel.ViewModel.SelectBranch(viewModel.ID));
                selectBranchIDTask.Start();
            }
        }

        private bool IsBranch(EntityTreeNodeViewModel viewModel)
        {
            if (viewModel?.EntityModel == null)
            {
                return false;
            }

            // A branch with ID -1 does not count as a selectable branch.
            return viewModel.EntityModel.Type == EntityType.Branch && viewModel.ID != -1;
        }

        /// <summary>
        /// Raise the <see cref="SelectedEntryChanged"/> event.
        /// </summary>
        public void FireSelectedEntryChanged()
        {
            SelectedEntryChanged?.Invoke();
        }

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
