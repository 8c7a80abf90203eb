/*
 * Configuration layer for a single user that assembles its pages, loads the user and saves edits
 * together with related side effects. CreateConfigPages adds the general, password, right-options
 * and user-rights pages, plus an admin-rights page when the license enables multilevel
 * administration. It also wires the general page's group selection into the other pages so their
 * rights reload when it changes. SaveConfiguration runs on the UI thread and goes through an
 * optional password change, the base save, branch-lock renaming, the profile name, group
 * membership and finally event announcements. A step that fails returns its error at once and
 * leaves the earlier steps in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.License;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Base;
using SolneDor.ConfigurationUI.ViewModels.User;

namespace SolneDor.ConfigurationUI
{
    public class UserConfigLayerViewModel : ConfigLayerViewModel
    {
        private UserGeneralConfigPageViewModel _generalConfigPage;
        private UserPasswordConfigPageViewModel _passwordConfigPage;
        private UserRightOptionsConfigPageViewModel _rightOptionsConfigPage;

        private UserUserRightsConfigPageViewModel _userRightsConfigPage;
        private UserAdminRightsConfigPageViewModel _adminRightsConfigPage;

        public UserConfigLayerViewModel() : base(null)
        {
            IsVerticalScrollableDisabledForLayer = true;
            IsResizeable = ScrollBarVisibility.Disabled;
        }

        protected override void CreateConfigPages()
        {
            //Config mode description 
            ConfigModeType = TextResources.Resource1.ConfigLayersView_ConfigModeNameUser;

            // A missing license counts as no multilevel administration, so in that case the
            // admin-rights page is neither created nor wired.
            License license = InstallationManager.GetInstance().GetInstallation(InstallationID).LicenseAgent.CurrentLicense;
            bool adminRightsAvailable = license != null && license.EnableMultilevelAdministration;

            _generalConfigPage = new UserGeneralConfigPageViewModel(HeavyweightEntityProperty as User);
            AddConfigPage(_generalConfigPage);

            _passwordConfigPage = new UserPasswordConfigPageViewModel(HeavyweightEntityProperty as User);
            AddConfigPage(_passwordConfigPage);

            // The page is always created because the group wiring below uses it, even when it is
            // not added to the layer.
            _rightOptionsConfigPage = new UserRightOptionsConfigPageViewModel(HeavyweightEntityProperty as User);
            //in ssi version this is not nescessary
            if (!TextResources.OemResources.IsOnSSIVersion)
            {
                AddConfigPage(_rightOptionsConfigPage);
            }
            
            _userRightsConfigPage = new UserUserRightsConfigPageViewModel(HeavyweightEntityProperty as User);
            AddConfigPage(_userRightsConfigPage);

            if (adminRightsAvailable)
            {
                _adminRightsConfigPage = new UserAdminRightsConfigPageViewModel(HeavyweightEntityProperty as User);
                AddConfigPage(_adminRightsConfigPage);
            }

            // The general page shows every group, while the other pages start with only the groups
            // that already list this user's ID.
            _generalConfigPage.AddGroupOnInitGUI = (group) => true;
            Func<BusinessLogic.HeavyweightEntities.Group, bool> temp = (group) => group.Users.Contains(LightweightEntity.ID);
            _passwordConfigPage.AddGroupOnInitGUI = temp;
            _rightOptionsConfigPage.AddGroupOnInitGUI = temp;
            _userRightsConfigPage.AddGroupOnInitGUI = temp;
            if (adminRightsAvailable)
            {
                _adminRightsConfigPage.AddGroupOnInitGUI = temp;
            }

            // When the selection on the general page changes, each other page gets the selected
            // groups copied in and the rights pages reload, so inherited rights follow the new
            // selection before saving.
            _generalConfigPage.OnGroupsChange = (groups) =>
            {
                var selectedGroups = groups.Elements.FindAll(g => g.IsSelected);

                _passwordConfigPage.GroupsVM.Elements.ClearAndAddRange(selectedGroups);

                _rightOptionsConfigPage.GroupsVM.Elements.ClearAndAddRange(selectedGroups);
                _rightOptionsConfigPage.LoadRights();

                _userRightsConfigPage.GroupsVM.Elements.ClearAndAddRange(selectedGroups);
                _userRightsConfigPage.LoadRights();

                if (adminRightsAvailable)
                {
                    _adminRightsConfigPage.GroupsVM.Elements.ClearAndAddRange(selectedGroups);
                    _adminRightsConfigPage.LoadRights();
                }
            };

            IsVerticalScrollableDisabledForLayer = true;
            IsResizeable = ScrollBarVisibility.Disabled;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the user-rights page is disposed here; its Dispose in turn disposes its
                // rights tree.
                _userRightsConfigPage.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Supplies the user get, set and delete right types, in that order.
        /// </summary>
        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            return new Tuple<RightType, RightType, RightType>(RightType.UserGet,
                                                              RightType.UserSet,
                                                              RightType.UserDel);
        }

        /// <summary>
        /// Tries the auth agent first and falls back to the entity agent; Error.Unknown is returned
        /// only when both give null.
        /// </summary>
        protected override MethodResult<HeavyweightEntity> LoadHeavyweightEntity()
        {
            User entity = InstallationManager.GetInstance().GetInstallation(InstallationID).AuthAgent.GetUser(LightweightEntity.ID);
            if (entity == null)
            {
                entity = InstallationManager.GetInstance().GetInstallation(InstallationID).EntityAgent.
                                                GetHeavyweightEntityByID<User>(LightweightEntity.ID).ReturnValue;
                if (entity == null)
                {
                    return new MethodResult<HeavyweightEntity>(Error.Unknown);
                }
            }
            return new MethodResult<HeavyweightEntity>(entity);
        }

        protected override Error SaveConfiguration()
        {
            // When called off the UI thread, the method runs itself again synchronously on the
            // dispatcher and returns that result, since it opens dialogs and sets UI state.
            if(Application.Current.Dispatcher != null)
            {
                if (!Application.Current.Dispatcher.CheckAccess())
                {
                    return Application.Current.Dispatcher.Invoke(SaveConfiguration);
                }
            }

            Error res;
            InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(Entity.InstallationID);
            // The stored name is read before the base save, so it is still the old name when it is
            // compared with the name typed on the general page.
            string name = LightweightEntity.Name;
            string curUserName = _generalConfigPage.Name;
            string parentLockname;
            string parentLockNameStr;
            string parentMessage;
            // Fetches the user name that currently holds the branch lock; after the save it tells
            // whether the edited user is that holder.
            installation.EntityAgent.GetBranchLockName(LightweightEntity.GetBranchID(),
                                                                out parentLockname,
                                                                out parentLockNameStr,
                                                                out parentMessage);
            if (_passwordConfigPage.ChangePassword)
            {
                PasswordCheckView passwordCheckView = new PasswordCheckView(Entity.InstallationID);
                passwordCheckView.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                // If the password check dialog is not confirmed, answering Yes goes on saving
                // without the password change, and any other answer stops the save with
                // WrongOldPassword.
                if (VmsDialogs.ShowDialog(ConfigLayersViewModel.WindowViewModel.Window, passwordCheckView) != true)
                {
                    //test, if user want`s to change password at all
                    if (OnShowQuestion.Invoke(TextResources.Resource1.ConfigLayer_WrongPasswordMsg,
                        TextResources.Resource1.ConfigLayer_WrongPasswordDesc, false) != VmsDialogResult.Yes)
                    {
                        return new Error(ErrorCode.WrongOldPassword);
                    }
                    _passwordConfigPage.ChangePassword = false;
                }
                else
                {
                    // Both entries are trimmed, and the second password is passed only when the
                    // page uses one; otherwise it is null.
                    string password = _passwordConfigPage.Password.Trim();
                    string password2 = _passwordConfigPage.UsePassword2 ? _passwordConfigPage.Password2.Trim() : null;
                    res = installation.AuthAgent.SetPasswordWithPlainPass(Entity.ID, password, password2, installation.Salt, false,
                                                       VmsTimeout.Default);
                    if (res != Error.OK)
                    {
                        return res;
                    }
                    (HeavyweightEntityProperty as User).UpdateLastPassChange();
                }
            }
            // By this point a confirmed password change is already stored, so a failure in the
            // base save does not undo it.
            res = base.SaveConfiguration();
            if (res != Error.OK)
            {
                return res;
            }

            //If the current user was changed then we also have to change the lock of the branch, once the new name is saved
            if (name.Equals(parentLockname) && !name.Equals(curUserName))
            {
                ApplicationViewModel.ViewModel.MainWindow.DisplayUserName = curUserName;
                installation.EntityAgent.SetBranchLockName(LightweightEntity.GetBranchID(), curUserName);
            }

            //Change the name of the entity that is represented in the OOI
            res = installation.EntityAgent.SetName((Entity as User).ProfileID, Entity.Name);
            if (res != Error.OK)
            {
                return res;
            }

            // Membership is synced from the general page: a selected group that lacks the user ID
            // gains it, and an unselected group that has it loses it. Only groups that changed are
            // saved and get a GroupConfigured event, and a failed save stops the loop with the
            // groups handled before it already saved.
            foreach (GroupViewModel grpVM in _generalConfigPage.GroupsVM.Elements)
            {
                BusinessLogic.HeavyweightEntities.Group grp = grpVM.Group;
                bool save = false;

                if (grpVM.IsSelected && !grp.Users.Contains(Entity.ID))
                {
                    grp.Users.Add(Entity.ID);
                    save = true;
                }

                if (!grpVM.IsSelected && grp.Users.Contains(Entity.ID))
                {
                    grp.Users.Remove(Entity.ID);
                    save = true;
                }

                if (save)
                {
                    res = EntityAgent.SetEntity(grp);
                    if (res != Error.OK)
                    {
                        return res;
                    }

                    var ev = new GroupConfigured(EntityAgent.NextId,
                                                                    grp.ID,
                                                                    InstallationManager.GetInstance().GetInstallation(InstallationID).AuthAgent.CurrentUserID,
                                                                    (int)ConfigMode.Edited,
                                                                    DateTime.Now);
                    ev.InstallationID = InstallationID;
                    ev.Groupname = grp.Name;
                    ev.ActiveDirectoryUser = installation.AuthAgent.CurrentUserActiveDirectoryName;
                    InstallationManager.GetInstance().GetInstallation(InstallationID).EventAgent.Announce(ev);
                }
            }

            // One UserConfigured event is announced for each save that reaches this point, whether
            // or not any group changed.
            var uev = new UserConfigured(EntityAgent.NextId,
                                                            HeavyweightEntityProperty.ID,
                                                            InstallationManager.GetInstance().GetInstallation(InstallationID).AuthAgent.CurrentUserID,
                                                            (int)ConfigMode.Edited,
                                                            DateTime.Now);
            uev.InstallationID = InstallationID;
            uev.Username = Entity.Name;
            uev.ActiveDirectoryUser = installation.AuthAgent.CurrentUserActiveDirectoryName;
            InstallationManager.GetInstance().GetInstallation(InstallationID).EventAgent.Announce(uev);

            // res is Error.OK here, since every failing step above has already returned.
            return res;
        }

        /// <summary>
        /// Flags a forced password change that the user is not allowed to make, with the message
        /// formatted from the page's ExpireTime; an empty array means there is nothing to report.
        /// </summary>
        protected override DataValidResult[] CheckForDataReasonable()
        {
            var list = new List<DataValidResult>();
            if (_passwordConfigPage.ForceChange && !_passwordConfigPage.AllowChange)
            {
                list.Add(new DataValidResult(false, string.Format(TextResources.Resource1.Configuration_User_Reasonable_PasswordChange,
                    _passwordConfigPage.ExpireTime)));
            }
            return list.ToArray();
        }

    }
}
