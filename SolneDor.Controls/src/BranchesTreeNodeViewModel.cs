/*
 * Shows branches in a tree. A locked branch is labelled with the lock holder's user name, and only
 * branches the current user may configure are shown. SetModel and OnLogicalChildAdded look up the
 * branch's lock entity and subscribe to its PropertyChanged, so any change to the lock refreshes
 * the node through UpdateAll. Child models are loaded only for non-branch nodes and for the branch
 * with ID 0. Renaming compares against the localized name instead of the displayed text, which may
 * carry the lock suffix.
 */
using System;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls
{
    public class BranchesTreeNodeViewModel : EntityTreeNodeViewModel
    {
        /// <summary>
        /// The last lock entity subscribed to. Dispose removes the handler from this one.
        /// </summary>
        private LightweightEntity _lockEntity;

        public BranchesTreeNodeViewModel()
        {
        }

        protected override EntityTreeNodeViewModel CreateNewTreeNodeViewModel()
        {
            return new BranchesTreeNodeViewModel();
        }

        protected override void SetModel(LightweightEntity userEntity, EntityTreeNodeViewModel parent, TreeLoadingLogic loadingLogic, TreeVisibilityLogic visibilityLogic)
        {
            base.SetModel(userEntity, parent, loadingLogic, visibilityLogic);

            _lockEntity = FindLockEntity();
            if (_lockEntity != null)
            {
                // The handler is added on every SetModel and on every matching child add, and
                // removed when the node is disposed.
                _lockEntity.PropertyChanged += OnLockEntityNotifyPropertyChanged;
            }

            UpdateName();
        }

        protected override void ProcessChildModels()
        {
            // Any branch other than the one with ID 0 stops here and loads no child models.
            if (IsEqualOrSubtypeOf(EntityType.Branch, EntityModel.Type) && ID != 0)
                return;

            base.ProcessChildModels();
        }

        private void OnLockEntityNotifyPropertyChanged(Object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            UpdateAll();
        }

        protected override void OnLogicalChildAdded(long id)
        {
            base.OnLogicalChildAdded(id);

            LightweightEntity lockEntity = FindLockEntity();
            // A subscription happens only when the added child is the lock entity itself.
            if (lockEntity != null && lockEntity.ID == id)
            {
                _lockEntity = lockEntity;
                lockEntity.PropertyChanged += OnLockEntityNotifyPropertyChanged;
            }

            // The name is refreshed on every logical child addition, because a new lock entity
            // changes the lock text.
            UpdateName();
        }

        public override void Dispose()
        {
            // The lock entity outlives the node, so its handler is removed with the node.
            if (_lockEntity != null)
            {
                _lockEntity.PropertyChanged -= OnLockEntityNotifyPropertyChanged;
            }

            base.Dispose();
        }

        protected virtual LightweightEntity FindLockEntity()
        {
            // This compares the type exactly, so a subtype of Branch gets no lock entity, unlike
            // the IsEqualOrSubtypeOf checks used elsewhere.
            if (EntityModel.Type != EntityType.Branch)
                return null;

            return InstallationManager.GetInstance().GetInstallation(InstallationID).EntityAgent.GetBranchLockEntity(ID);
        }
        protected override void UpdateName()
        {
            // When called off the dispatcher thread, the method reruns itself there synchronously
            // through Invoke and returns.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(this.UpdateName);
                return;
            }

            // Only the user name (Item1) is shown. Example: a branch "North" locked by "UserA"
            // reads "North [UserA]". A blank or whitespace user name leaves the plain name.
            if (EntityModel.Type == EntityType.Branch)
            {
                Text = EntityModel.Name;
                Tuple<string, string, string> lockInfo = GetLockInfo();
                if (!String.IsNullOrWhiteSpace(lockInfo.Item1))
                {
                    Text = String.Format("{0} [{1}]", EntityModel.Name, lockInfo.Item1);
                }
            }
            else
            {
                base.UpdateName();
            }
        }

        /// <summary>
        /// Item1 is the user name, Item2 the workstation and Item3 the installation name. All three
        /// are empty when the installation is not found.
        /// </summary>
        protected virtual Tuple<string, string, string> GetLockInfo()
        {
            string lockUserName;
            string lockWorkstationName;
            string lockInstallationName;

            var inst = InstallationManager.GetInstance().GetInstallation(InstallationID);

            if (inst != null)
            {
                // Get lock information including username, ws and white labeled installation name                
                inst.EntityAgent.GetBranchLockName(ID, out lockUserName, out lockWorkstationName,
                    out lockInstallationName);
            }
            else
            {
                // Only initialize lock information, should no installation be found
                lockUserName = string.Empty;
                lockWorkstationName = string.Empty;
                lockInstallationName = string.Empty;
            }

            return new Tuple<string, string, string>(lockUserName, lockWorkstationName, lockInstallationName);
        }

        /// <summary>
        /// Null entities and ID 0 are always visible. A branch is visible to an admin, to a user
        /// with configuration rights on the branch's GetBranchID(), or to anyone when the
        /// installation cannot be found. Every non-branch entity is hidden.
        /// </summary>
        protected override bool CheckVisibility(EntityTreeNodeViewModel requester, LightweightEntity entity)
        {
            if (entity == null)
                return true;

            if (entity.ID == 0) // GlobalBranch
                return true;

            if (entity.IsEqualOrSubtypeOf(EntityType.Branch))
            {
                InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(InstallationID);
                if (installation != null)
                {
                    if (installation.AuthAgent.CurrentUserIsAdmin)
                        return true;

                    return installation.AuthAgent.HasCurrentUserConfigurationRightsOnBranch(
                        entity.GetBranchID());
                }

                return true;
            }

            return false;
        }

        public string GetNameWithoutLockInformation()
        {
            // do not return Text, but EntityModel.LocalizedName to get the name
            return EntityModel.LocalizedName;
        }

        /// <summary>
        /// SetName is called only when the new name differs from the localized name by a
        /// case-sensitive comparison. Otherwise the result is Error.OK.
        /// </summary>
        public Error SetNameWithoutLockInformation(string newName)
        {
            String oldName = EntityModel.LocalizedName;
            Error result = Error.OK;
            if (!oldName.Equals(newName))
            {
                result = InstallationManager.GetInstance().GetInstallation(InstallationID).EntityAgent.SetName(ID, newName);
            }
            return result;
        }    
    }
}
