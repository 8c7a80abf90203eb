using SolneDor.Base;
using SolneDor.BusinessLogic;
using System;
using System.Linq;
using System.Runtime.CompilerServices;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    /// <summary>
    /// ViewModel class which manages a EntityTreeview specifically for a UserModeWindow.
    /// It additionally provides logic to track the users position in the tree which is then highlighted
    /// to maintain context.
    /// </summary>
    public class UserEntityTreeViewModel : EntityTreeViewModel, IUpdateableTreeViewModel
    {
        public UserModeSearchViewModel SearchViewModel { get; set; }

        #region Construction

        /// <summary>
        /// Create a new instance of UserEntityTreeViewModel.
        /// </summary>
        /// <param name="offlineMode">Indicates if the application is working in offline mode without a server connection.</param>
        public UserEntityTreeViewModel(bool offlineMode = false) : base(offlineMode)
        {
            this.SearchViewModel = new UserModeSearchViewModel(this);
        }

        #endregion Construction

        #region Public methods

        /// <summary>
        /// Update the whole tree.
        /// </summary>
        /// <param name="installationID">ID of the installation.</param>
        /// <param name="userID">ID of the user to update.</param>
        public void Update(Guid installationID, long userID)
        {
            // Installation events may arrive on a worker thread, but Roots is bound to the UI, so
            // work is marshalled to the dispatcher thread first.
            if (!DelegateUtils.CheckAccess())
            {
                // Synchronous Invoke, unlike the event handlers' BeginInvoke, so the caller waits
                // until the tree has been rebuilt.
                DelegateUtils.Invoke(new Action<Guid, long>(Update), installationID, userID);
                return;
            }

            // Only an installation in which the user entity can be resolved is rebuilt; otherwise
            // the tree stays as it is.
            if (InstallationManager.GetLightweightEntity(installationID, userID) != null)
            {
                // Without a root for this installation, its InstallationAdded has not run yet and
                // there is nothing to rebuild.
                var oldRoot = this.Roots.Find(r => r.InstallationID.Equals(installationID));
                if (oldRoot == null)
                    return;
                var oldRootID = oldRoot.ID;
                // The tree is rebuilt only when the user's branch root has moved to another
                // entity; an unchanged root keeps the current nodes and their expansion state.
                if (this.GetRootOfTree(installationID).GetBranchID() != oldRootID)
                {
                    // Remove must come before Add, because each installation has exactly one root
                    // node and the removal finds the first match.
                    InstallationRemoved(installationID);
                    InstallationAdded(installationID);
                }
            }
        }

        /// <summary>
        /// Returns the root entity of the tree to display in the UserModeWindow.
        /// </summary>
        /// <param name="installationID">A valid installation ID.</param>
        /// <returns>The entity at the root of the physical branch of the current user.</returns>
        protected LightweightEntity GetRootOfTree(Guid installationID)
        {
            // Assumes the installation and its current user are known; a missing installation
            // causes a null dereference here.
            var installation = InstallationManager.GetInstance().GetInstallation(installationID);

            var user = installation.EntityAgent.GetLightweightEntity(installation.AuthAgent.CurrentUserID);

            // The displayed root is the top of the current user's physical branch, not the
            // installation root, so users only see their own part of the tree.
            var rootID = new TreeRootFinder().GetTreeRootEntityId(installation.EntityAgent, installation.AuthAgent, user);

            return installation.EntityAgent.GetLightweightEntity(rootID);
        }

        #endregion Public methods

        #region EventHandling

        /// <summary>
        /// Handles adding an installation to the tree when it has been added to the system
        /// </summary>
        /// <param name="installationID">ID of the added installation.</param>
        protected override void InstallationAdded(Guid installationID)
        {
            if (!DelegateUtils.CheckAccess())
            {
                // BeginInvoke queues the handler, so events for one installation are processed in
                // the order they were queued.
                DelegateUtils.BeginInvoke(new Action<Guid>(InstallationAdded), installationID);
                return;
            }

            var root = this.GetRootOfTree(installationID); //Only display branch root entity

            var newRoot = this.CreateEntityTreeNodeViewModel();

            // Sorting is suspended while the model loads so children are not re-sorted once per
            // inserted node.
            newRoot.SuspendSort();
            newRoot.SetModel(root, TreeLoadingLogic.Branch, TreeVisibilityLogic.BOTTOM_UP);
            newRoot.IsExpanded = true; //Expand the new root to give the user some context about what has changed
            newRoot.ResumeSort();

            Roots.Add(newRoot);
        }

        /// <summary>
        /// Handles disconnecting an installation if it is not reachable anymore
        /// </summary>
        /// <param name="installationID">ID of the disconnected installation.</param>
        protected override void InstallationDisconnected(Guid installationID)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.BeginInvoke(new Action<Guid>(InstallationDisconnected), installationID);
                return;
            }

            foreach (var root in Roots)
            {
                if (root.InstallationID.Equals(installationID))
                {
                    // The node is kept and only marked, so a later reconnect can reload it in
                    // place without losing its position in Roots.
                    root.SetDisconnected();
                }
            }
        }

        /// <summary>
        /// Handles reconnecting an installation if it is reachable again.
        /// </summary>
        /// <param name="installationID">ID of the reconnected installation.</param>
        protected override void InstallationReconnected(Guid installationID)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.BeginInvoke(new Action<Guid>(InstallationReconnected), installationID);
                return;
            }

            foreach (var root in Roots)
            {
                if (root.InstallationID.Equals(installationID))
                {
                    // The branch root is looked up again because the user's position may have
                    // changed while the installation was offline.
                    var actualRoot = GetRootOfTree(installationID);
                    root.SetModel(actualRoot, TreeLoadingLogic.Branch, TreeVisibilityLogic.BOTTOM_UP);
                }
            }
        }

        /// <summary>
        /// Handles removing an installation to the tree when it has been removed from the system
        /// </summary>
        /// <param name="installationID">ID of the removed installation.</param>
        protected override void InstallationRemoved(Guid installationID)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.BeginInvoke(new Action<Guid>(InstallationRemoved), installationID);
                return;
            }

            EntityTreeNodeViewModel removedTree = null;
            // Only the first root for the installation is removed, matching the single root that
            // InstallationAdded creates.
            foreach (EntityTreeNodeViewModel root in Roots)
            {
                if (root.InstallationID.Equals(installationID))
                {
                    removedTree = root;
                    break;
                }
            }

            if (removedTree != null)
            {
                Roots.Remove(removedTree);
                // Disposed only after it is taken out of Roots so the view never binds to a
                // disposed node.
                removedTree.Dispose();
            }
        }

        #endregion EventHandling
    }
}
