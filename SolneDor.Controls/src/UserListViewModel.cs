/*
 * Lists the users of a group's installation who share the group's branch, sorted, with each marked
 * by whether the group contains it. Change notifications from the entries are forwarded to a
 * callback supplied by the owner.
 */
using System;
using System.Collections.Generic;

using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels;
using System.Diagnostics.CodeAnalysis;

namespace SolneDor.Controls
{
    public class UserListViewModel : AbstractListViewModel<UserViewModel>
    {
        private Action _onChangeCallback;

        public UserListViewModel(Group group, Action onChange)
        {
            List<User> allUsers = InstallationManager.GetInstance().GetInstallation(group.InstallationID).AuthAgent.GetAllUsers();

            //remove all users who are not in the group's branch
            var branchID = InstallationManager.GetInstance().GetInstallation(group.InstallationID).EntityAgent.GetLightweightEntity(group.ID).GetBranchID();
            // Each user's branch is looked up through that user's own installation and compared
            // with the group's branch.
            allUsers.RemoveAll(u => InstallationManager.GetInstance().GetInstallation(u.InstallationID).EntityAgent.GetLightweightEntity(u.ID).GetBranchID() != branchID);

            allUsers.Sort((entry1, entry2) => EntityComparer.Compare(entry1, entry2, -1, false));

            foreach(var user in allUsers)
            {
                // The third argument is false only for user 1001 in group 1022 and true for every
                // other pair.
                Elements.Add(new UserViewModel(user, group.Users.Contains(user.ID), group.ID != 1022 || user.ID != 1001 ,OnChange));
            }

            // The callback is stored after the entries are built, so OnChange calls made during
            // construction reach nothing.
            _onChangeCallback = onChange;
        }

        protected override void OnChange()
        {
            // A null callback turns change notifications into no-ops.
            if (_onChangeCallback != null)
            {
                _onChangeCallback();
            }
        }
    }
}
