/*
 * Drives the configuration tree for user groups. It offers two ways to create groups: a plain
 * group named by the user, or one or more Active Directory groups chosen in a directory picker. It
 * also handles copy, delete and an Active Directory sync request. Every group is created together
 * with its own profile, linked through the group's ProfileID, and each pair is saved under the
 * branch's group root and profile root in one batch on a worker task. The callback then reports
 * any Active Directory names that were skipped because a group with that name already existed, and
 * deleting a group also deletes its linked profile in the background.
 */
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using Tulpep.ActiveDirectoryObjectPicker;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    internal class GroupConfigurationTreeVisitor : DefaultConfigurationTreeVisitor
    {
        #region Construct

        /// <summary>
        /// Keeps the three agents used for the sync event and registers the two creation entries.
        /// The Active Directory entry's IsEnabled is set once here from the licence check, while
        /// the sync button re-checks the licence on every call.
        /// </summary>
        public GroupConfigurationTreeVisitor(IEventAgent eventAgent, IAuthorizationAgent authorizationAgent, IEntityAgent entityAgent)
        {
            _eventAgent = eventAgent;
            _authorizationAgent = authorizationAgent;
            _entityAgent = entityAgent;
            _alreadyExistingGroups = new List<string>();

            // The Key of each entry is what CreateNewEntity matches CreateNewEntityParameter
            // against.
            CreateNewEntityActions.Add(new EntityActionItem
            {
                Key = EntityActionCreateBasicGroup,
                Name = Resource1.ConfigurationMenu_AddBasicGroup,
                Action = () => { CreateBasicGroup(); },
                IsEnabled = true,
            });

            CreateNewEntityActions.Add(new EntityActionItem
            {
                Key = EntityActionCreateAcitveDirectoryGroup,
                Name = Resource1.ConfigurationMenu_AddActiveDirectoryGroup,
                Action = () => { CreateActiveDirectoryGroup(); },
                IsEnabled = CheckLicenceForAd(),
            });
        }

        #endregion Construct

        #region private overrides

        public override string SpecialButtonImage { get { return @"/SolneDor.ImageResources;component/Images/sync.png"; } }

        /// <summary>
        /// The sync button follows the Active Directory licence only; the selected nodes play no
        /// part.
        /// </summary>
        public override bool IsSpecialButtonEnabled(List<EntityTreeNodeViewModel> viewModelList)
        {
            return CheckLicenceForAd();
        }

        public override void SpecialButtonAction(List<EntityTreeNodeViewModel> viewModelList)
        {
            // Only announces a sync-request event carrying a fresh id from NextId, the current
            // user and the current local time; the tree is not changed here.
            _eventAgent.Announce(new HeavyweightEvent(_entityAgent.NextId, EventType.ActiveDirectoryGroupsSyncRequest, _authorizationAgent.CurrentUserID, 0, DateTime.Now));
        }

        private void CreateActiveDirectoryGroup()
        {
            // Without a reachable domain the picker is never opened and the user only sees a
            // warning.
            if (!ActiveDirectoryUtils.IsDomainAvailable())
            {
                VmsDialogs.ShowWarning("", Resource1.NoDomainWarning);
                return;
            }
            // Multi-select picker limited to groups; objectSid is the only attribute fetched, so
            // it sits at index 0 of each selected object's FetchedAttributes.
            var directoryObjectPickerDialog = new DirectoryObjectPickerDialog
            {
                AllowedObjectTypes = ObjectTypes.Groups,
                DefaultObjectTypes = ObjectTypes.Groups,
                AllowedLocations = Locations.All,
                DefaultLocations = Locations.JoinedDomain,
                MultiSelect = true,
                ShowAdvancedView = true,
                AttributesToFetch = new Collection<string> { "objectSid" }
            };

            // Cancelling the picker creates nothing and records no name clashes.
            if (directoryObjectPickerDialog.ShowDialog() != DialogResult.OK) return;

            var tupleList = new List<Tuple<Group, Profile>>();
            // Existing names are read once, before the loop; the match is case-insensitive under
            // the current culture, so "Sales" and "SALES" count as the same group.
            var existingLightweightGroups = CurrentEntityAgent.GetLightweightEntitiesByType(EntityType.Group);

            foreach (var directoryObject in directoryObjectPickerDialog.SelectedObjects)
            {
                // Parses the binary objectSid; its Value, the SID's string form, becomes the
                // group's SecureId.
                var securityIdentifier = new SecurityIdentifier((byte[])directoryObject.FetchedAttributes[0], 0);

                // new ad group could have the same name as existing group (maybe disabled)
                if (existingLightweightGroups.Any(x => x.Name.Equals(directoryObject.Name, StringComparison.CurrentCultureIgnoreCase)))
                {
                    // A clashing name is not created but collected, so CreateNewEntityCallback can
                    // list it after the save.
                    _alreadyExistingGroups.Add(directoryObject.Name);
                    continue;
                }
                var tuple = CreateGroupEntityTuple(directoryObject.Name, securityIdentifier.Value, true);
                tupleList.Add(tuple);
            }

            // All new groups from one pick are saved as a single batch.
            SaveEntities(tupleList);
        }

        private void CreateBasicGroup()
        {
            var strMessage = GetCreateNewEntityMessage();
            var strDefaultName = GetNewEntityDefaulName();

            var getNameVm = new GetNameViewModel();
            // The dialog's window bounds come from the stored configuration.
            getNameVm.Init(ConfigurationManager.Conf.ConfigModeGetNameWindowBounds);

            getNameVm.Message = strMessage;
            getNameVm.Name = strDefaultName;

            bool? dialogResult;
            // Repeats while the user confirms a name that CheckName rejects; a fresh view is built
            // on each pass but bound to the same view model, so the typed name is kept. A false or
            // null result (cancel or close) ends the loop.
            do
            {
                var createEntityView = new GetNameView();
                createEntityView.DataContext = getNameVm;
                // Only the first showing is centered on the owner window.
                if (!getNameVm.Initialized)
                {
                    createEntityView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }

                dialogResult = VmsDialogs.ShowDialog(createEntityView);

                getNameVm.UpdateConfiguration();
            } while (dialogResult.HasValue && dialogResult.Value && !CheckName(getNameVm.Name));

            if (dialogResult.HasValue && dialogResult.Value)
            {
                // An empty SecureId and a false Active Directory flag mark a plain group.
                var tuple = CreateGroupEntityTuple(getNameVm.Name, "", false);

                SaveEntities(new List<Tuple<Group, Profile>> { tuple });
            }
        }

        /// <summary>
        /// Builds an unsaved group and profile with the same name, both enabled with media id 18
        /// and each given an id read from NextId; the group points to the profile through
        /// ProfileID.
        /// </summary>
        private Tuple<Group, Profile> CreateGroupEntityTuple(string name, string secureId, bool isActiveDirectoryGroup)
        {
            var group = new Group()
            {
                Name = name,
                Type = GetNewEntityType(),
                ID = CurrentEntityAgent.NextId,
                Enabled = true,
                MediaID = 18,
                SecureId = secureId,
                UseActiveDirectorySupport = isActiveDirectoryGroup
            };

            var profile = new Profile(true)
            {
                ID = CurrentEntityAgent.NextId,
                Type = EntityType.Profile,
                Enabled = true,
                MediaID = 18,
                Name = name
            };

            group.ProfileID = profile.ID;
            return new Tuple<Group, Profile>(group, profile);
        }

        /// <summary>
        /// Looks for the group root and the profile root among the current branch's logical
        /// children; if either one is missing, nothing is saved and no callback runs.
        /// </summary>
        private void SaveEntities(List<Tuple<Group, Profile>> tupleList)
        {
            LightweightEntity groupRoot = null;
            LightweightEntity profileRoot = null;
            foreach (var child in CurrentEntityAgent.GetLightweightEntity(CurrentBranchID).GetLogicalChildren())
            {
                if (child.Type == EntityType.GroupRoot) { groupRoot = child; }
                if (child.Type == EntityType.ProfileRoot) { profileRoot = child; }
            }

            if (groupRoot != null && profileRoot != null)
            {
                // Each entry carries an entity and, in its fourth item, the id of the root it goes
                // under, with -1 in the other items. Each group is added before its profile, so n
                // groups give 2n entries with a group first.
                var entitesToSave = new List<Tuple<HeavyweightEntity, long, long, long, long>>();
                foreach (var tuple in tupleList)
                {
                    entitesToSave.Add(new Tuple<HeavyweightEntity, long, long, long, long>(tuple.Item1, -1, -1, groupRoot.ID, -1));
                    entitesToSave.Add(new Tuple<HeavyweightEntity, long, long, long, long>(tuple.Item2, -1, -1, profileRoot.ID, -1));
                }

                if (entitesToSave.Any())
                {
                    // Recorded for the callback: one group gives 2 entries, two groups give 4.
                    _groupInfoCount = entitesToSave.Count;
                    // The add runs in a task; CreateNewEntityCallback is chained to it before the
                    // task is started.
                    var addTask = new Task<MethodResult<long>>(() =>
                    {
                        return AddGroups(entitesToSave);
                    });
                    addTask.ContinueWith(CreateNewEntityCallback);
                    addTask.Start();
                }
            }
        }

        /// <summary>
        /// Reports and clears any collected name clashes, then passes the result to the base only
        /// when at most one group was saved. With 4 or more entries (two or more groups), the base
        /// callback is skipped.
        /// </summary>
        protected override void CreateNewEntityCallback(Task<MethodResult<long>> task)
        {
            if (_alreadyExistingGroups.Any())
            {
                // For example, two clashes give the text "Sales, HR".
                string result = string.Join(", ", _alreadyExistingGroups);
                _alreadyExistingGroups.Clear();
                VmsDialogs.ShowInfo(Resource1.ExistingADGroupsWarning, result);
            }

            if (_groupInfoCount > 2)
            {
                return;
            }
            base.CreateNewEntityCallback(task);
        }

        /// <summary>
        /// The roots are the children of the group root, not the root itself. Because this is an
        /// iterator, WatchEntity runs only when the sequence is enumerated; without a group root
        /// the sequence is empty.
        /// </summary>
        protected override IEnumerable<LightweightEntity> FindRootModels()
        {
            var groupRoot = FindChildOfType(FindBranch(), EntityType.GroupRoot);
            if (groupRoot != null)
            {
                WatchEntity(groupRoot);
                foreach (var lightweightEntity in groupRoot.GetLogicalChildren())
                    yield return lightweightEntity;
            }
        }

        /// <summary>
        /// With no parameter, the list of creation entries is shown first. Then the entry whose key
        /// matches the parameter case-insensitively runs ("ad" matches "AD"); an unknown key does
        /// nothing.
        /// </summary>
        public override void CreateNewEntity()
        {
            if (string.IsNullOrEmpty(CreateNewEntityParameter))
            {
                ShowCreateNewEntityActions?.Invoke();
            }

            var item = CreateNewEntityActions.FirstOrDefault(x => x.Key.Equals(CreateNewEntityParameter, StringComparison.CurrentCultureIgnoreCase));
            if (item != null)
            {
                item.Action();
            }
        }

        /// <summary>
        /// Runs on a worker task. If any entry fails, the entries that succeeded (code zero or above) are
        /// deleted again. On success, the id of the first entry, the first group, is returned.
        /// </summary>
        private MethodResult<long> AddGroups(List<Tuple<HeavyweightEntity, long, long, long, long>> entites)
        {
            // Errors are checked at two levels: the call as a whole, then the per-entry results
            // inside its return value.
            var result = CurrentEntityAgent.AddEntities(entites);
            if (result != Error.OK)
            {
                return new MethodResult<long>(result);
            }

            var data = result.ReturnValue;
            if (data.ContainsError())
            {
                data.Results.Where(x => x.Item2 >= 0).ForEach(x => CurrentEntityAgent.DeleteEntity(x.Item1));
                return new MethodResult<long>(result.ReturnValue.GetAnyError());
            }

            return new MethodResult<long>(result.ReturnValue.Results.First().Item1);
        }

        /// <summary>
        /// Copies a group under a unique name. The stored group is reloaded, renamed, given new ids
        /// and saved under the original's logical parent. A new empty profile with the same name is
        /// created rather than a copy of the old profile's contents.
        /// </summary>
        public override void CopyEntity(LightweightEntity entity, bool openConfigPage)
        {
            var strMessage = GetCreateNewEntityMessage();
            var entityCopyName = entity.Name + " " + GetCopyEntityPrefix();

            var getNameVm = new GetNameViewModel();
            getNameVm.Init(ConfigurationManager.Conf.ConfigModeGetNameWindowBounds);
            {
                getNameVm.Message = strMessage;
                getNameVm.Name = entityCopyName;
            }

            bool? dialogResult;
            do
            {
                var createEntityView = new GetNameView();
                createEntityView.DataContext = getNameVm;
                if (!getNameVm.Initialized)
                {
                    createEntityView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }

                dialogResult = VmsDialogs.ShowDialog(createEntityView);

                getNameVm.UpdateConfiguration();
            } while (dialogResult.HasValue && dialogResult.Value && !CheckName(getNameVm.Name));

            if (dialogResult.HasValue && dialogResult.Value)
            {
                var createdEntityName = getNameVm.Name;

                var entityToCopyFrom = CurrentEntityAgent.GetHeavyweightEntityByID<Group>(entity.ID);
                // The profile is looked up only when the group loaded; otherwise a generic error
                // result is used, so the check below fails and nothing is copied.
                var profileToCopyFrom = entityToCopyFrom.Result == Error.OK
                    ? CurrentEntityAgent.GetHeavyweightEntityByID<Profile>(entityToCopyFrom.ReturnValue.ProfileID)
                    : new MethodResult<Profile>(new Error(ErrorCode.Generic));

                if (entityToCopyFrom.Result == Error.OK && profileToCopyFrom.Result == Error.OK)
                {
                    // set new name and id
                    entityToCopyFrom.ReturnValue.Name = createdEntityName;
                    // The loaded object itself becomes the copy; its new ID and ProfileID are what
                    // set it apart from the original.
                    entityToCopyFrom.ReturnValue.ID = CurrentEntityAgent.NextId;

                    var newProfile = new Profile(true)
                    {
                        ID = CurrentEntityAgent.NextId,
                        Type = EntityType.Profile,
                        Enabled = true,
                        MediaID = 18,
                        Name = createdEntityName
                    };
                    entityToCopyFrom.ReturnValue.ProfileID = newProfile.ID;

                    var addResult = CurrentEntityAgent.AddEntityWithoutPhysicalParent(entityToCopyFrom.ReturnValue, entity.LogicalParentID);
                    if (addResult != Error.OK)
                    {
                        VmsDialogs.ShowError(Resource1.CopyEntityError, string.Empty, addResult);
                        return;
                    }

                    // The new profile goes under the same logical parent as the original group's
                    // profile.
                    var newProfileParentId = CurrentEntityAgent.GetLightweightEntity(profileToCopyFrom.ReturnValue.ID).LogicalParentID;
                    addResult = CurrentEntityAgent.AddEntityWithoutPhysicalParent(newProfile, newProfileParentId);
                    // If adding the profile fails, the copied group is deleted again, so no group
                    // is left pointing at a profile that was never saved.
                    if (addResult != Error.OK)
                    {
                        // simple clean up
                        CurrentEntityAgent.DeleteEntity(entityToCopyFrom.ReturnValue.ID);
                        VmsDialogs.ShowError(Resource1.CopyEntityError, string.Empty, addResult);
                        return;
                    }

                    if (openConfigPage)
                    {
                        // The config page is built for the new group's lightweight entity and is
                        // added only when its Init returns OK.
                        var lightweightEntity = InstallationManager.GetLightweightEntity(entityToCopyFrom.ReturnValue.InstallationID, entityToCopyFrom.ReturnValue.ID);
                        var result = ApplicationViewModel.ViewModel.GetConfigLayerViewModel(lightweightEntity);
                        if (result != null)
                        {
                            addResult = result.Init(InstallationManager.GetLightweightEntity(entityToCopyFrom.ReturnValue.InstallationID, entityToCopyFrom.ReturnValue.ID));
                            if (addResult == Error.OK)
                            {
                                ApplicationViewModel.ViewModel.AddConfigLayerViewModel(result);
                            }
                        }
                    }
                }
            }
        }

        public override bool DeleteEntity(LightweightEntity entity)
        {
            // The linked profile id is read from the installation's auth agent before the base
            // call deletes the group.
            var groupProfileId = InstallationManager.GetInstance().GetInstallation(CurrentInstallationID).AuthAgent.GetGroup(entity.ID).ProfileID;
            // If the base call declines, for example after the user refuses the delete warning,
            // the profile is left alone.
            if (!base.DeleteEntity(entity))
            {
                return false;
            }
            DelegateUtils.SetWaitCursor();

            // The profile is deleted in a worker task whose result goes to DeleteEntityCallback;
            // true is returned without waiting for it.
            var deleteTask = new Task<Error>(() => { return CurrentEntityAgent.DeleteEntity(groupProfileId); });
            deleteTask.ContinueWith((t) => {
                DeleteEntityCallback(t);
            });
            deleteTask.Start();

            return true;
        }

        protected override string GetUnformattedNotUniqueNameMessage()
        {
            return Resource1.AddEntityNameNotUniqueGroup;
        }

        protected override bool CheckName(string proposedNewName)
        {
            return CheckUniqueNameForType(proposedNewName, EntityType.Group);
        }

        protected override string GetCreateNewEntityMessage()
        {
            return Resource1.AddEntityMessageGroup;
        }

        protected override string GetNewEntityDefaulName()
        {
            return Resource1.AddEntityNameGroup;
        }

        protected override EntityType GetNewEntityType()
        {
            return EntityType.Group;
        }

        protected override VmsDialogResult ShowDeleteWarning(LightweightEntity entity)
        {
            // The entity with id 1022 gets the system-entity warning, showing its localized name,
            // instead of the base delete prompt.
            if (entity.ID == 1022)
            {
                return VmsDialogs.ShowWarning(string.Format(Resource1.WarningDeleteSystemEntityMsg, entity.LocalizedName));
            }
            return base.ShowDeleteWarning(entity);
        }
        #endregion

        #region Properties

        /// <summary>
        /// The group list is flat. Create, delete and copy need GroupCreate, drag and drop needs
        /// GroupModify, and multi-selection is off.
        /// </summary>
        public override bool IsFlat { get { return true; } }
        public override bool IsCreateEnabled { get { return EntityRightCombinationValid(RightType.GroupCreate) && CurrentUserHasRight(RightType.GroupCreate); } }
        public override bool IsDeleteEnabled { get { return EntityRightCombinationValid(RightType.GroupCreate) && CurrentUserHasRight(RightType.GroupCreate); } }
        public override bool IsCopyEnabled { get { return EntityRightCombinationValid(RightType.GroupCreate) && CurrentUserHasRight(RightType.GroupCreate); } }
        public override bool IsMultiEnabled { get { return false; } }
        public override bool IsDragDropEnabled { get { return EntityRightCombinationValid(RightType.GroupModify) && CurrentUserHasRight(RightType.GroupModify); } }

        #endregion Properties

        #region Private Members

        /// <summary>
        /// Keys matched case-insensitively by CreateNewEntity.
        /// </summary>
        const string EntityActionCreateAcitveDirectoryGroup = "AD";

        const string EntityActionCreateBasicGroup = "Basic";

        private readonly IEventAgent _eventAgent;
        private readonly IAuthorizationAgent _authorizationAgent;
        private readonly IEntityAgent _entityAgent;
        /// <summary>
        /// Entry count of the last saved batch, two per group, read by CreateNewEntityCallback.
        /// </summary>
        private int _groupInfoCount;
        /// <summary>
        /// Active Directory names skipped as duplicates; filled in CreateActiveDirectoryGroup and
        /// emptied when the callback reports them.
        /// </summary>
        private List<string> _alreadyExistingGroups;
        #endregion
    }
}
