/*
 * Drives the user branch of the configuration tree. It lists the users under the branch's user
 * folder as a flat list and ties create, delete, copy and drag and drop to the UserWrite right.
 * New users come from one of two menu actions registered in the constructor, a name-and-password
 * dialog or an Active Directory picker, and both end in SaveUser, which runs CreateUser on a
 * background task. Copying reuses the loaded user as the new entity, gives it a fresh profile,
 * adds it to the source user's groups and, for users without directory support, stores the entered
 * password. Deleting a user also deletes its profile once the base delete succeeds, and the
 * special button announces an Active Directory resync event.
 */
using Microsoft.Win32;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Tulpep.ActiveDirectoryObjectPicker;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    internal class UserConfigurationTreeVisitor : DefaultConfigurationTreeVisitor
    {
        #region private variables

        /// <summary>
        /// These three agents are used only by SpecialButtonAction to build and announce the resync
        /// event; the other methods go through CurrentEntityAgent and InstallationManager instead.
        /// </summary>
        private readonly IEventAgent _eventAgent;
        private readonly IAuthorizationAgent _authorizationAgent;
        private readonly IEntityAgent _entityAgent;

        #endregion private variables

        #region public properties

        /// <summary>
        /// True because FindRootModels yields the users themselves, without the user folder above
        /// them.
        /// </summary>
        public override bool IsFlat { get => true; }
        /// <summary>
        /// Create, delete, copy and drag and drop all need UserWrite.
        /// </summary>
        public override bool IsCreateEnabled { get => EntityRightCombinationValid(RightType.UserWrite) && CurrentUserHasRight(RightType.UserWrite); }
        public override bool IsDeleteEnabled { get => EntityRightCombinationValid(RightType.UserWrite) && CurrentUserHasRight(RightType.UserWrite); }
        public override bool IsCopyEnabled { get => EntityRightCombinationValid(RightType.UserWrite) && CurrentUserHasRight(RightType.UserWrite); }
        public override bool IsMultiEnabled { get => false; }
        public override bool IsDragDropEnabled { get => EntityRightCombinationValid(RightType.UserWrite) && CurrentUserHasRight(RightType.UserWrite); }

        #endregion public properties


        #region constructor

        public UserConfigurationTreeVisitor(IEventAgent eventAgent, IAuthorizationAgent authorizationAgent, IEntityAgent entityAgent)
        {
            _eventAgent = eventAgent;
            _authorizationAgent = authorizationAgent;
            _entityAgent = entityAgent;
            // The keys "base" and "ad" are what CreateNewEntity matches CreateNewEntityParameter
            // against, ignoring case.
            CreateNewEntityActions.Add(new EntityActionItem
            {
                Action = CreateNormalUser,
                IsEnabled = true,
                Key = "base",
                Name = Resource1.ConfigurationMenu_AddBasicUser
            });
            // The directory entry's IsEnabled is set once, from the licence check made here at
            // construction.
            CreateNewEntityActions.Add(new EntityActionItem
            {
                Action = CreateActiveDirectoryUser,
                IsEnabled = CheckLicenceForAd(),
                Key = "ad",
                Name = Resource1.ConfigurationMenu_AddActiveDirectoryUser
            });
        }
        #endregion constructor

        public override string SpecialButtonImage => "/SolneDor.ImageResources;component/Images/sync.png";

        #region public methods

        public override void CreateNewEntity()
        {
            // With no parameter the action menu is shown instead; the lookup below then finds no
            // key equal to an empty or null parameter, so no action runs directly.
            if (string.IsNullOrEmpty(CreateNewEntityParameter))
            {
                ShowCreateNewEntityActions?.Invoke();
            }

            var action = CreateNewEntityActions.FirstOrDefault(x => x.Key.Equals(CreateNewEntityParameter, StringComparison.CurrentCultureIgnoreCase));
            action?.Action();
        }

        protected override IEnumerable<LightweightEntity> FindRootModels()
        {
            // The method is an iterator, so this lookup runs only when the caller enumerates; with
            // no user folder under the branch the sequence is empty.
            var user = FindChildOfType(FindBranch(), EntityType.UserFolder);
            if (user == null)
            {
                yield break;
            }

            // The folder itself is passed to WatchEntity and never yielded; only its logical
            // children become roots.
            WatchEntity(user);
            foreach (var child in user.GetLogicalChildren())
            {
                yield return child;
            }
        }

        #endregion public methods

        #region private methods

        private void CreateActiveDirectoryUser()
        {
            // Without a reachable domain the picker is never opened and a warning is shown
            // instead.
            if (!ActiveDirectoryUtils.IsDomainAvailable())
            {
                VmsDialogs.ShowWarning("", Resource1.NoDomainWarning);
                return;
            }

            // Only objectSid is fetched, so FetchedAttributes[0] of each picked object holds its
            // SID bytes, read below from offset 0.
            DirectoryObjectPickerDialog picker = new DirectoryObjectPickerDialog
            {
                AllowedObjectTypes = ObjectTypes.Users,
                DefaultObjectTypes = ObjectTypes.Users,
                AllowedLocations = Locations.All,
                DefaultLocations = Locations.JoinedDomain,
                MultiSelect = true,
                ShowAdvancedView = true,
                AttributesToFetch = new System.Collections.ObjectModel.Collection<string> { "objectSid" }
            };
            if (picker.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The existing users are read once, before the loop, and each picked entry is
                // checked against this same list.
                var users = CurrentEntityAgent.GetHeavyweightEntitiesByType<User>(EntityType.User).ReturnValue;
                // Only a single pick passes showConfigPage to SaveUser; with several picks each
                // user is created without wait cursor or callback.
                bool singleSelect = picker.SelectedObjects.Length == 1;
                foreach (var item in picker.SelectedObjects)
                {
                    System.Security.Principal.SecurityIdentifier sid = new System.Security.Principal.SecurityIdentifier((byte[])item.FetchedAttributes[0], 0);
                    // The SID match is checked first; the name check, a case-sensitive comparison,
                    // runs only for a SID not yet used. Directory users are saved with an empty
                    // password.
                    if (users.Any(x => x.SecureId != null && x.SecureId.Equals(sid.Value)))
                    {
                        VmsDialogs.ShowInfo(Resource1.ExistingUserWithSameSecureIdWarning, item.Name);
                    }
                    else if (users.Any(x => x.Name.Equals(item.Name)))
                    {
                        VmsDialogs.ShowInfo(Resource1.ExistingUserWithSameNameWarning, item.Name);
                    }
                    else
                    {
                        SaveUser(item.Name, "", sid.Value, singleSelect);
                    }
                }
            }
        }

        private void CreateNormalUser()
        {
            //open name windows
            GetNameAndPasswordViewModel viewModel = new GetNameAndPasswordViewModel();
            viewModel.Init(ConfigurationManager.Conf.ConfigModeGetNameWindowBounds);
            viewModel.Message = Resource1.AddEntityMessageUser;
            viewModel.Name = Resource1.AddEntityNameUser;

            //if true and not unique name --> loop open name windows
            bool? res;
            // The dialog reopens as long as the user confirms with a name CheckName rejects;
            // cancelling or closing leaves res false or null and ends the loop.
            do
            {
                var window = new GetNameAndPasswordView();
                window.DataContext = viewModel;
                // The window is centred on its owner only while the view model is not initialized.
                if (!viewModel.Initialized)
                {
                    window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }

                res = VmsDialogs.ShowDialog(window);
                viewModel.UpdateConfiguration();
            } while (res.HasValue && res.Value && !CheckName(viewModel.Name));

            if (res.HasValue && res.Value)
            {
                string name = viewModel.Name;
                string pass = viewModel.Password;

                // A basic user has no SID, so an empty secure ID is passed, and the config page
                // flag is always true on this path.
                SaveUser(name, pass, "", true);
            }
        }

        private void SaveUser(string name, string pass, string secureId, bool showConfigPage = false)
        {
            // The task is created cold so the continuation can be attached before Start;
            // CreateUser runs in the current branch off the calling thread.
            Task<MethodResult<long>> task = new Task<MethodResult<long>>(() => CurrentEntityAgent.CreateUser(CurrentBranchID, name, pass, secureId));
            if (showConfigPage)
            {
                // Wait cursor and CreateNewEntityCallback apply only when showConfigPage is set;
                // otherwise the CreateUser result is not observed here.
                DelegateUtils.SetWaitCursor();
                task.ContinueWith(CreateNewEntityCallback);
            }

            task.Start();
        }

        public override void CopyEntity(LightweightEntity entity, bool openConfigPage)
        {
            string message = GetCreateNewEntityMessage();
            string copyPrefix = GetCopyEntityPrefix();

            // The loaded user object becomes the copy itself: its name, ID and profile ID are
            // overwritten below before it is added as a new entity.
            var newUserResult = CurrentEntityAgent.GetHeavyweightEntityByID<User>(entity.ID);
            // When the user cannot be loaded the profile is not fetched and its result carries
            // error code -1, so the check below rejects the copy.
            var profileResult = newUserResult.Result == Error.OK
                ? CurrentEntityAgent.GetHeavyweightEntityByID<Profile>(newUserResult.ReturnValue.ProfileID)
                : new MethodResult<Profile>(new Error(unchecked((ErrorCode)(-1))));

            // Groups of the source user, read now; each gets the new user's ID added further down.
            var groups = InstallationManager.GetInstance().GetInstallation(CurrentInstallationID).AuthAgent.GetGroupsOfUser(entity.ID);

            if (newUserResult.Result == Error.OK && profileResult.Result == Error.OK)
            {
                // Directory users get a name-only dialog; the others also get a password field,
                // whose value is later stored with SetPasswordWithPlainPass.
                var viewModelGetName = newUserResult.ReturnValue.UseActiveDirectorySupport
                    ? new GetNameViewModel()
                    : (GetNameViewModel)new GetNameAndPasswordViewModel();

                viewModelGetName.Init(ConfigurationManager.Conf.ConfigModeGetNameWindowBounds);
                viewModelGetName.Message = message;
                viewModelGetName.Name = entity.Name + " " + copyPrefix;

                bool res;
                do
                {
                    Window window = !newUserResult.ReturnValue.UseActiveDirectorySupport ? (Window)new GetNameAndPasswordView() : new GetNameView();
                    window.DataContext = viewModelGetName;
                    //use previous values only if window position has been changed
                    if (!viewModelGetName.Initialized)
                    {
                        window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    }

                    // GetValueOrDefault turns a null dialog result into false, so it counts as
                    // cancel, and cancelling returns before anything is saved.
                    res = VmsDialogs.ShowDialog(window).GetValueOrDefault();
                    viewModelGetName.UpdateConfiguration();
                }
                while (res && !CheckName(viewModelGetName.Name));

                if (!res)
                {
                    return;
                }

                newUserResult.ReturnValue.Name = viewModelGetName.Name;
                //Get new ID from the database.
                newUserResult.ReturnValue.ID = CurrentEntityAgent.NextId;

                // The source profile is not cloned: the copy gets a fresh enabled profile named
                // after the new user, added under the same logical parent as the source profile.
                Profile newProfile = new Profile(true);
                newProfile.ID = CurrentEntityAgent.NextId;
                newProfile.Type = EntityType.Profile;
                newProfile.Enabled = true;
                newProfile.MediaID = 17;
                newProfile.Name = viewModelGetName.Name;

                newUserResult.ReturnValue.ProfileID = newProfile.ID;

                // The steps run in this order and the first error is shown and ends the copy;
                // nothing an earlier step saved is undone here.
                var error = CurrentEntityAgent.AddEntityWithoutPhysicalParent(newUserResult.ReturnValue, entity.LogicalParentID);
                if (!error.Equals(Error.OK))
                {
                    VmsDialogs.ShowError(Resource1.CopyEntityError, string.Empty, error);
                    return;
                }

                error = CurrentEntityAgent.AddEntityWithoutPhysicalParent(newProfile, CurrentEntityAgent.GetLightweightEntity(profileResult.ReturnValue.ID).LogicalParentID);
                if (!error.Equals(Error.OK))
                {
                    VmsDialogs.ShowError(Resource1.CopyEntityError, string.Empty, error);
                    return;
                }

                foreach (var group in groups)
                {
                    group.Users.Add(newUserResult.ReturnValue.ID);
                    error = CurrentEntityAgent.SetEntity(group);
                    if (!error.Equals(Error.OK))
                    {
                        VmsDialogs.ShowError(Resource1.CopyEntityError, string.Empty, error);
                        return;
                    }
                }

                // A password error is shown but does not end the copy, so the config page can
                // still open afterwards.
                if (!newUserResult.ReturnValue.UseActiveDirectorySupport)
                {
                    var installation = InstallationManager.GetInstance().GetInstallation(newUserResult.ReturnValue.InstallationID);
                    error = installation.AuthAgent.SetPasswordWithPlainPass(newUserResult.ReturnValue.ID, ((GetNameAndPasswordViewModel)viewModelGetName).Password, string.Empty, installation.Salt);
                    if (!error.Equals(Error.OK))
                    {
                        VmsDialogs.ShowError(Resource1.CopyEntityError, string.Empty, error);
                    }
                }

                if (openConfigPage)
                {
                    // The layer is added only if a view model exists for the new user and its Init
                    // returns OK.
                    var configLayerViewModel = ApplicationViewModel.ViewModel.GetConfigLayerViewModel(CurrentEntityAgent.GetLightweightEntity(newUserResult.ReturnValue.ID));
                    if (configLayerViewModel != null)
                    {
                        error = configLayerViewModel.Init(CurrentEntityAgent.GetLightweightEntity(newUserResult.ReturnValue.ID));
                        if (error.Equals(Error.OK))
                        {
                            ApplicationViewModel.ViewModel.AddConfigLayerViewModel(configLayerViewModel);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same licence check as the directory menu entry, but it is evaluated on every
        /// call.
        /// </summary>
        public override bool IsSpecialButtonEnabled(List<EntityTreeNodeViewModel> viewModelList)
        {
            return CheckLicenceForAd();
        }

        public override void SpecialButtonAction(List<EntityTreeNodeViewModel> viewModelList)
        {
            // The resync is only requested here: an ActiveDirectoryResync event is announced with
            // a new ID from the entity agent, the current user ID and the current time.
            _eventAgent.Announce(new HeavyweightEvent(
                    _entityAgent.NextId,
                    EventType.ActiveDirectoryResync,
                    _authorizationAgent.CurrentUserID,
                    0,
                    DateTime.Now));
        }

        public override bool DeleteEntity(LightweightEntity entity)
        {
            // The profile ID is read through the auth agent before the base delete runs, while the
            // user can still be looked up.
            var profileId = InstallationManager.GetInstance().GetInstallation(CurrentInstallationID).AuthAgent.GetUser(entity.ID).ProfileID;
            // If the base delete is declined or fails, the profile is left untouched.
            if (!base.DeleteEntity(entity))
            {
                return false;
            }

            DelegateUtils.SetWaitCursor();

            // The profile is deleted on a background task and true is returned at once, before
            // that delete finishes; DeleteEntityCallback receives its Error.
            Task<Error> task = new Task<Error>(() => CurrentEntityAgent.DeleteEntity(profileId));
            task.ContinueWith(DeleteEntityCallback);
            task.Start();

            return true;
        }

        protected override string GetUnformattedNotUniqueNameMessage()
        {
            return Resource1.AddEntityNameNotUniqueUser;
        }

        /// <summary>
        /// Both the create and copy dialog loops use this to reject a name already taken by another
        /// user.
        /// </summary>
        protected override bool CheckName(string proposedNewName)
        {
            return CheckUniqueNameForType(proposedNewName, EntityType.User);
        }

        protected override VmsDialogResult ShowDeleteWarning(LightweightEntity entity)
        {
            // The entity with ID 1001 gets the system entity warning with an empty body; every
            // other user goes through the base warning.
            if (entity.ID.Equals(1001L))
            {
                return VmsDialogs.ShowWarning(string.Format(Resource1.WarningDeleteSystemEntityMsg, entity.LocalizedName), "");
            }

            return base.ShowDeleteWarning(entity);
        }
        #endregion private methods
    }
}
