using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.LightweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using Tulpep.ActiveDirectoryObjectPicker;
using SolneDor.Base;
using System.Security.Principal;
using HeavyweightEntities = SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.ConfigurationUI.ViewModels.User
{
    // The entity types, not the configuration pages' namespaces of the same names.
    using Group = SolneDor.BusinessLogic.HeavyweightEntities.Group;

    public class UserConfigPageViewModel : ConfigPageViewModel
    {
        /// <summary>
        /// Occurs when the groups of the user changed.
        /// </summary>
        protected Action OnGroupsChangeCallback;

        /// <summary>
        /// This callback method will be called everytime a new <see cref="GroupViewModel"/> is 
        /// about to be created. If true is returned, the <see cref="GroupViewModel"/> will be added to the result;
        /// if false is returned it won't be. If <see cref="AddGroupOnInitGUI"/> is NULL, always add the group to the
        /// result.
        /// </summary>
        public Func<Group, bool> AddGroupOnInitGUI;

        /// <summary>
        /// Gets a value assigning whether the user is an administrator or a member of the administrator group.
        /// </summary>
        public bool IsAdministrator
        {
            get
            {
                return IsAdministratorUser || IsAdministratorGroupMember;
            }
        }

        /// <summary>
        /// Gets a value assigning whether this user is the preset administrator user.
        /// </summary>
        public bool IsAdministratorUser
        {
            get
            {
                return Model != null && Model.ID == 1001L;
            }
        }

        /// <summary>
        /// Gets a value assigning whether this user is a member of the preset administrators group.
        /// </summary>
        public bool IsAdministratorGroupMember
        {
            get
            {
                if (GroupsVM != null)
                {
                    return GroupsVM.Elements.Any(g => (g.ID == 1022L) && g.IsSelected);
                }
                return false;
            }
        }

        /// <summary>
        /// Gets the view model containing the <see cref="GroupViewModel"/>s.
        /// </summary>
        public GroupListViewModel GroupsVM
        {
            get;
            private set;
        }

        /// <summary>
        /// The administrator flags depend on group selection, so they are re-raised on every
        /// toggle. Passing false lets a toggle mark the layer as modified.
        /// </summary>
        private void GroupsChange()
        {
            if (OnGroupsChangeCallback != null)
                OnGroupsChangeCallback();

            OnPropertyChanged(false, "IsAdministratorGroupMember");
            OnPropertyChanged(false, "IsAdministrator");
        }

        /// <summary>
        /// Gets the corresponding data object.
        /// </summary>
        public HeavyweightEntities.User Model
        {
            get;
        }

        public UserConfigPageViewModel(HeavyweightEntities.User model)
        {
            Model = model;
        }

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);

            // Suppresses the modified flag while the page is being filled from the model, so
            // loading alone never marks the layer dirty.
            IgnoreModified = true;

            long branchID = InstallationManager.GetInstance().GetInstallation(Model.InstallationID).EntityAgent.GetLightweightEntity(Model.ID).GetBranchID();

            IAuthorizationAgent authAgent = InstallationManager.GetInstance().GetInstallationFacade(EntityAgent.InstallationID).AuthAgent;

            // Only groups in the same branch as the edited user are offered. That branch is
            // resolved through the user's own installation, while the groups come from the editing
            // facade's installation.
            List<Group> groups = authAgent.GetAllGroups().Where(g => (InstallationManager.GetInstance().GetInstallation(g.InstallationID).EntityAgent.GetLightweightEntity(g.ID).GetBranchID() == branchID)).ToList();

            groups.Sort((entry1, entry2) => EntityComparer.Compare(entry1, entry2, -1));
            // When AddGroupOnInitGUI is null, every branch group is kept. Otherwise it filters the
            // groups before their view models are built.
            GroupsVM = new GroupListViewModel(groups.Where(g => (AddGroupOnInitGUI == null || AddGroupOnInitGUI(g)))
                                         .Select(group => new GroupViewModel(group, group.Users.Contains(Model.ID), GroupRightsHelper.IsGroupSelectedEnabled(group, Model, authAgent), GroupsChange)),
                                        GroupsChange);

            // These are raised with ignoreModified true, because a change of selection state here
            // comes from loading, not from the editor.
            OnPropertyChanged(true, "IsAdministratorUser");
            OnPropertyChanged(true, "IsAdministratorGroupMember");
            OnPropertyChanged(true, "IsAdministrator");

            IgnoreModified = false;
        }

        /// <summary>
        /// Group membership is not written back here; derived pages write their own fields.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
        }

        protected override void OnPropertyChanged(bool ignoreModified = false, [global::System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(ignoreModified,propertyName);

            // Marks the layer modified only when neither the page-wide nor the per-call
            // suppression is active.
            if (ConfigLayerViewModel != null && !IgnoreModified && !ignoreModified)
            {
                ConfigLayerViewModel.IsModified = true;
            }
        }
    }
}
