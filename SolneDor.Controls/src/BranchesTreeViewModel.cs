/*
 * Holds a single-root branch tree for the configuration-mode installation. Init disposes the old
 * roots and rebuilds the tree from the current user's branch. Sorting is suspended while the whole
 * tree loads, and one recursive sort runs at the end. A click toggles the selected node's
 * expansion, raises SelectedEntryChanged and passes the branch ID to the application on a
 * background task. Drag-and-drop calls are handed to a TreeViewDropTargetImpl.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SolneDor.BusinessLogic;
using System.Windows;
using SolneDor.Base;

namespace SolneDor.Controls
{
    public class BranchesTreeViewModel : EntityTreeViewModel, DropTarget
    {
        private DropTarget DropTarget;

        public event Action SelectedEntryChanged;

        protected override EntityTreeNodeViewModel CreateEntityTreeNodeViewModel()
        {
            return new BranchesTreeNodeViewModel();
        }

        /// <summary>
        /// The default is cast to long because a WPF dependency property rejects a default value
        /// whose type differs from the property type; an int 0 would fail.
        /// </summary>
        public static readonly DependencyProperty SelectedBranchIDProperty = DependencyProperty.Register(
            "SelectedBranchID",
            typeof(long),
            typeof(BranchesTreeViewModel),
            new UIPropertyMetadata(
                (long)0
                ));

        public long SelectedBranchID
        {
            get { return (long)GetValue(SelectedBranchIDProperty); }
            set { SetValue(SelectedBranchIDProperty, value); }
        }

        public BranchesTreeViewModel()
        {
            DropTarget = new TreeViewDropTargetImpl();
        }

        /// <summary>
        /// Initializes the <see cref="BranchesTreeViewModel"/>.
        /// </summary>
        public void Init()
        {
            //////////////////////////////////////////
            // Clear the tree to re-initialize it again
            //
            foreach (EntityTreeNodeViewModel rootNode in Roots)
            {
                rootNode.Dispose();
            }

            LightweightEntity rootModel = GetRootModel();
            EntityTreeNodeViewModel rootViewModel = CreateEntityTreeNodeViewModel();

            // With sorting suspended, SetModel loads the whole tree (TreeLoadingLogic.All) without
            // sorting each insertion. One SortNodesRecursive call after ResumeSort orders
            // everything.
            rootViewModel.SuspendSort();
            rootViewModel.SetModel(rootModel, TreeLoadingLogic.All, TreeVisibilityLogic.TopDown);
            rootViewModel.IsExpanded = true;

            // Roots is cleared only after the new root has been built completely.
            Roots.Clear();

            Roots.Add(rootViewModel);
            rootViewModel.ResumeSort();
            rootViewModel.SortNodesRecursive();
        }

        protected virtual LightweightEntity GetRootModel()
        {
            InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(ApplicationViewModel.ViewModel.ConfigModeInstallationID);
            if (installation == null)
            {
                // not logged in  
                return null;
            }

            // The root is the entity of the branch the current user belongs to.
            LightweightEntity currentUserEntity = installation.EntityAgent.GetLightweightEntity(installation.AuthAgent.CurrentUserID);
            LightweightEntity rootEntity = installation.EntityAgent.GetLightweightEntity(currentUserEntity.GetBranchID());
            return rootEntity;
        }

        /// <summary>
        /// Method called when the mouse button is released
        /// The SelectedPath is changed and event is fired.
        /// </summary>
        protected override void OnMouseClick()
        {
            EntityTreeNodeViewModel viewModel = SelectedEntry;
            if (viewModel != null)
            {
                // A node without children stays collapsed, and a node with BranchGroupID 0 always
                // expands. Any other node toggles. Example: an expanded group node with children
                // collapses, and clicking it again expands it.
                viewModel.IsExpanded = viewModel.Nodes.Count > 0 && (viewModel.BranchGroupID == 0 || viewModel.IsExpanded == false);
            }

            FireSelectedEntryChanged();
            if (viewModel != null && viewModel.ID != -1) //filters nullchanges
            {
                // Started on the thread pool, so SelectBranch runs off the UI thread and the click
                // returns immediately.
                Task task = new Task(() =>
                {
                    // Run in backgroundthread, because of a possible blocking with Comm
                    ApplicationViewModel.ViewModel.SelectBranch(viewModel.ID);
                });
                task.Start();
            }
        }

        public void FireSelectedEntryChanged()
        {
            if (SelectedEntryChanged != null)
                SelectedEntryChanged();
        }

        public void DragOver(DropInfo dropInfo)
        {
            DropTarget.DragOver(dropInfo);
        }

        public void Drop(DropInfo dropInfo)
        {
            DropTarget.Drop(dropInfo);
        }
    }
}
