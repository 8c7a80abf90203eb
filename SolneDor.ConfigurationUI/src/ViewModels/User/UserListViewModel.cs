/*
 * Lists the users of the group's branch as candidate members of that group, sorted with
 * EntityComparer. Each row starts ticked when the group already holds the user, and
 * GroupRightsHelper decides whether the current user may change it. Row changes reach OnChange,
 * which forwards them to the callback given to the constructor.
 */
using System;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels;

namespace SolneDor.ConfigurationUI.ViewModels.User
{
    // The entity types, not the configuration pages' namespaces of the same names.
    using Group = SolneDor.BusinessLogic.HeavyweightEntities.Group;

    public class UserListViewModel : AbstractListViewModel<UserViewModel>
    {
        private Action _onChangeCallback;

        public UserListViewModel(Group group, Action onChange)
        {
            var authAgent = InstallationManager.GetInstance().GetInstallationFacade(group.InstallationID).AuthAgent;
            var users = InstallationManager.GetInstance().GetInstallation(group.InstallationID).AuthAgent.GetAllUsers();

            long branchID = InstallationManager.GetInstance().GetInstallation(group.InstallationID).EntityAgent.GetLightweightEntity(group.ID).GetBranchID();

            // Users whose branch differs from the group's are dropped before sorting.
            users.RemoveAll(u => (InstallationManager.GetInstance().GetInstallation(u.InstallationID).EntityAgent.GetLightweightEntity(u.ID).GetBranchID() != branchID));

            users.Sort((entry1, entry2) => EntityComparer.Compare(entry1, entry2, -1));

            foreach (var user in users)
            {
                Elements.Add(new UserViewModel(user, group.Users.Contains(user.ID), GroupRightsHelper.IsGroupSelectedEnabled(group, user, authAgent), OnChange));
            }
            // Stored after the rows are built; until then OnChange finds no callback and does
            // nothing.
            _onChangeCallback = onChange;
        }

        protected override void OnChange()
        {
            if (_onChangeCallback != null)
                _onChangeCallback();
        }
    }
}
