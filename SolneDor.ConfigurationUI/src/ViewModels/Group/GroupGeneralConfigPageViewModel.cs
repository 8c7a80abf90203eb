/*
 * Backs the general settings page of a group: activation, name, description, time range, trigger
 * input, background colour and member users, plus picking an Active Directory group.
 * UpdateViewModel copies these values from the layer's Group entity into dependency properties and
 * list view models. UpdateEntity writes them back and records in ChangedUsers which users joined
 * or left the group, for the layer's save to announce. Most property changes, together with the
 * time-range and user-list callbacks, go through OnPagePropertyChanged so that edits mark the
 * page. The trigger tree is built lazily and disposed with the page, and a picked group's security
 * identifier waits in a private field until UpdateEntity copies it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.ConfigurationUI.ViewModels.User;
using SolneDor.Base;
using SolneDor.Controls;
using SolneDor.Controls.Properties;
using SolneDor.Controls.ViewModels;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels.ListViewModels;
using SolneDor.Controls.ViewModels.TreeViews;
using SolneDor.TextResources;
using Tulpep.ActiveDirectoryObjectPicker;

namespace SolneDor.ConfigurationUI.ViewModels.Group
{
    using Group = SolneDor.BusinessLogic.HeavyweightEntities.Group;
    using User = SolneDor.BusinessLogic.HeavyweightEntities.User;
    using UserListViewModel = SolneDor.ConfigurationUI.ViewModels.User.UserListViewModel;

    public class GroupGeneralConfigPageViewModel : GroupConfigPageViewModel
    {
        /// <summary>
        /// Cleared and rebuilt on each UpdateEntity; it holds every user whose membership changed
        /// in that call, whether added or removed.
        /// </summary>
        internal List<User> ChangedUsers = new List<User>();

        public static readonly DependencyProperty IsActivatedProperty = DependencyProperty.Register("IsActivated",typeof (bool),typeof (GroupGeneralConfigPageViewModel),new UIPropertyMetadata(true,OnPagePropertyChanged));

        /// <summary>
        /// This metadata has no change callback, so switching whether activation may be toggled
        /// does not mark the page changed.
        /// </summary>
        public static readonly DependencyProperty IsActivatedEnabledProperty = DependencyProperty.Register("IsActivatedEnabled", typeof(bool), typeof(GroupGeneralConfigPageViewModel), new UIPropertyMetadata(true));

        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name",typeof (string),typeof (GroupGeneralConfigPageViewModel),new UIPropertyMetadata(OnPagePropertyChanged));

        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register("Description",typeof (string),typeof (GroupGeneralConfigPageViewModel),new UIPropertyMetadata(OnPagePropertyChanged));

        public static readonly DependencyProperty TimeRangeProperty = DependencyProperty.Register("TimeRange",typeof(LightweightEntity),typeof(GroupGeneralConfigPageViewModel),new UIPropertyMetadata(OnPagePropertyChanged));

        public static readonly DependencyProperty TriggerProperty = DependencyProperty.Register("Trigger",typeof(Tuple<LightweightEntity, LightweightEntity>),typeof(GroupGeneralConfigPageViewModel),new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// The colour defaults to black until UpdateViewModel sets it from the group.
        /// </summary>
        public static readonly DependencyProperty BackgroundColorProperty = DependencyProperty.Register("BackgroundColor",typeof(Color),typeof(GroupGeneralConfigPageViewModel),new UIPropertyMetadata(Color.Black,OnPagePropertyChanged));
        
        public bool IsActivated
        {
            get { return (bool)GetValue(IsActivatedProperty); }
            set { SetValue(IsActivatedProperty, value); }
        }
        
        public bool IsActivatedEnabled
        {
            get { return (bool)GetValue(IsActivatedEnabledProperty); }
            set { SetValue(IsActivatedEnabledProperty, value); }
        }
        
        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }
        
        public String Description
        {
            get { return (String)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }
        
        /// <summary>
        /// A plain property with no change notification; only UpdateViewModel sets it, and only for
        /// Active Directory groups.
        /// </summary>
        public string ActiveDirectoryTooltip { get; set; } = String.Empty;

        public LightweightEntity TimeRange
        {
            get { return (LightweightEntity)GetValue(TimeRangeProperty); }
            set { SetValue(TimeRangeProperty, value); }
        }

        private TimeRangeListViewModel _timeRanges;

        public TimeRangeListViewModel TimeRanges
        {
            get { return _timeRanges; }
            private set
            {
                if (Equals(_timeRanges, value))
                {
                    return;
                }

                _timeRanges = value;
                RaisePropertyChanged("TimeRanges");
            }
        }

        private void TimeRangesChange()
        {
            // Called by the time-range list when its selection changes; it assumes SelectedEntry
            // is non-null, copies its entity into TimeRange, and then forces a page change
            // notification.
            TimeRange = TimeRanges.SelectedEntry.Entity;
            OnPagePropertyChanged(this, default(DependencyPropertyChangedEventArgs));
        }

        private RelayCommand _selectTrigger;

        public RelayCommand SelectTrigger
        {
            get { return _selectTrigger; }
            private set
            {
                if (Equals(_selectTrigger, value))
                {
                    return;
                }

                _selectTrigger = value;
                RaisePropertyChanged("SelectTrigger");
            }
        }

        private bool HideSubBranchesInAvailableTriggers
        {
            // True when the layer's branch id is 0; both the trigger tree and its root node get
            // this flag.
            get { return LayerLightweightEntity.GetBranchID() == 0; }
        }
        
        private TriggerTreeViewModel _availableTriggersProperty;

        public TriggerTreeViewModel AvailableTriggers
        {
            get
            {
                // Built once on first access, with a single expanded root node for the layer's
                // branch entity; the trigger filter is IsValidTrigger.
                if (_availableTriggersProperty == null)
                {
                    _availableTriggersProperty = new TriggerTreeViewModel(false, HideSubBranchesInAvailableTriggers, IsValidTrigger);
                    var rootBranch = new TriggerTreeNodeViewModel(_availableTriggersProperty,HideSubBranchesInAvailableTriggers,IsValidTrigger);
                    rootBranch.SetModel(InstallationManager.GetInstance().GetInstallation(LayerLightweightEntity.InstallationID).EntityAgent.GetLightweightEntity(LayerLightweightEntity.GetBranchID()));
                    rootBranch.IsExpanded = true;
                    _availableTriggersProperty.Roots.Add(rootBranch);
                }
                return _availableTriggersProperty;
            }
        }

        public Tuple<LightweightEntity, LightweightEntity> Trigger
        {
            get { return (Tuple<LightweightEntity, LightweightEntity>)GetValue(TriggerProperty); }
            set { SetValue(TriggerProperty, value); }
        }

        private ObservableCollection<Color> _availableBackgroundColors;

        public ObservableCollection<Color> AvailableBackgroundColors
        {
            get { return _availableBackgroundColors; }
            private set
            {
                if (Equals(_availableBackgroundColors, value))
                {
                    return;
                }

                _availableBackgroundColors = value;
                RaisePropertyChanged("AvailableBackgroundColors");
            }
        }

        public Color BackgroundColor
        {
            get { return (Color)GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }

        private UserListViewModel _users;

        public UserListViewModel Users
        {
            get { return _users; }
            private set
            {
                if (Equals(_users, value))
                {
                    return;
                }

                _users = value;
                RaisePropertyChanged("Users");
            }
        }

        private void UsersChange()
        {
            OnPagePropertyChanged(this, default(DependencyPropertyChangedEventArgs));
        }

        private bool _isNormalGroup;

        public bool IsNormalGroup
        {
            get => _isNormalGroup;
            set
            {
                // The setter always raises a notification, even for an unchanged value;
                // IsActiveDirectoryGroup is derived from the same field but raises no notification
                // of its own.
                _isNormalGroup = value;
                RaisePropertyChanged(nameof(IsNormalGroup));
            }
        }

        public bool IsActiveDirectoryGroup
        {
            get => !_isNormalGroup;
        }

        /// <summary>
        /// Stays empty until an Active Directory group is picked; while it is empty, UpdateEntity
        /// leaves the group's SecureId as it is.
        /// </summary>
        private string _secureId = String.Empty;

        public GroupGeneralConfigPageViewModel()
            : base()
        {
            IgnoreModified = true;
            PageCaption = Resource1.Common_General;
            ChangeActiveDirectoryGroupCommand = new RelayCommand(param => ChangeActiveDirectoryGroup());
            IgnoreModified = false;
        }


        public override void Dispose()
        {
            if (_availableTriggersProperty != null)
            {
                _availableTriggersProperty.Dispose();
            }
            base.Dispose();
        }

        public RelayCommand ChangeActiveDirectoryGroupCommand { get; }

        private bool IsValidTrigger(EntityType triggerType)
        {
            // Seven group entity types are accepted as triggers; any other type is rejected by the
            // tree filter.
            return triggerType.Equals(EntityType.NORMALUSERGROUP)
               || triggerType.Equals(EntityType.EXPERTUSERGROUP)
               || triggerType.Equals(EntityType.ADMINISTRATORGROUP)
               || triggerType.Equals(EntityType.DEVELOPERGROUP)
               || triggerType.Equals(EntityType.INTERN_PROJECTGROUP)
               || triggerType.Equals(EntityType.INTERN_COPYGROUP)
               || triggerType.Equals(EntityType.CAMERAGROUP);
        }
        
        private void ChangeActiveDirectoryGroup()
        {
            if (!ActiveDirectoryUtils.IsDomainAvailable())
            {
                VmsDialogs.ShowWarning("", Resource1.NoDomainWarning);

            }
            // Only one group can be picked, and only objectSid is fetched, so FetchedAttributes[0]
            // holds the SID bytes read below.
            var picker = new DirectoryObjectPickerDialog()
            {
                AllowedObjectTypes = ObjectTypes.Groups,
                DefaultObjectTypes = ObjectTypes.Groups,
                AllowedLocations = Locations.All,
                DefaultLocations = Locations.JoinedDomain,
                MultiSelect = false,
                ShowAdvancedView = true,
                AttributesToFetch = new global::System.Collections.ObjectModel.Collection<string>
               {
                  "objectSid"
               }
            };
            if (picker.ShowDialog() == global::System.Windows.Forms.DialogResult.OK)
            {
                // Names are compared with existing GROUP entities case-insensitively under the
                // current culture; on a clash an info message is shown and both Name and the SID
                // stay unchanged.
                List<LightweightEntity> customEntitites = EntityAgent.GetLightweightEntitiesByType(EntityType.GROUP);
                // The picked object's SID bytes are parsed starting at offset 0, and their string
                // form is what gets stored.
                SecurityIdentifier sidObject = new SecurityIdentifier((Byte[])picker.SelectedObject.FetchedAttributes[0], 0);
                if (customEntitites.Any(x => x.Name.Equals(picker.SelectedObject.Name, StringComparison.CurrentCultureIgnoreCase)))
                {
                    VmsDialogs.ShowInfo(String.Format(Resource1.AddEntityNameNotUniqueGroup, picker.SelectedObject.Name), String.Empty);
                    return;
                }

                // Setting Name goes through its dependency property and marks the page changed;
                // the SID is only held here until UpdateEntity.
                Name = picker.SelectedObject.Name;
                _secureId = sidObject.Value;
            }
        }

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);

            IgnoreModified = true;
            
            // The command is created anew on every update.
            SelectTrigger = new RelayCommand(obj => DoSelectTrigger());

            IsActivated = LayerHeavyweightEntity.Enabled;
            // Activation cannot be toggled for an administrator group.
            IsActivatedEnabled = !IsAdministratorGroup;
            Name = LayerHeavyweightEntity.Name;

            
            if (LayerHeavyweightEntity is Group group)
            {
                Description = group.Description;
                IsNormalGroup = !group.UseActiveDirectorySupport;
                // The tooltip text is set only for Active Directory groups; for normal groups it
                // keeps its current value.
                if (!IsNormalGroup)
                {
                    ActiveDirectoryTooltip = Resource1.ActiveDirectory_Group_Name_Tooltip;
                }
                TimeRanges = new TimeRangeListViewModel(LayerHeavyweightEntity.InstallationID, LayerLightweightEntity.GetBranchID(), TimeRangesChange);
                // A TimeID of 0 or less selects the first listed range, so the list needs at least
                // one element. Otherwise the list is scanned for a matching id; if nothing
                // matches, neither the selection nor TimeRange is set here.
                if (group.TimeID <= 0)
                {
                    TimeRanges.SelectedEntry = TimeRanges.Elements[0];
                    TimeRange = TimeRanges.SelectedEntry.Entity;
                }
                else
                {
                    foreach (var entity in TimeRanges.Elements)
                    {
                        if (group.TimeID == entity.Entity.ID)
                        {
                            TimeRanges.SelectedEntry = entity;
                            TimeRange = TimeRanges.SelectedEntry.Entity;
                        }
                    }
                }

                LightweightEntity triggerEntity = EntityAgent.GetLightweightEntity(group.DigitalInputID);
                LightweightEntity triggerLogicalParent = triggerEntity?.GetLogicalParent();
                
                // A trigger is kept only when both the input entity and its logical parent exist;
                // otherwise the pair is (null, null), so Trigger itself is never null after
                // loading.
                if (triggerEntity != null && triggerLogicalParent != null)
                {
                    Trigger = new Tuple<LightweightEntity, LightweightEntity>(triggerEntity, triggerLogicalParent);
                }
                else
                {
                    Trigger = new Tuple<LightweightEntity, LightweightEntity>(null, null);
                }

                AvailableBackgroundColors = new ObservableCollection<Color>(new List<Color>(GroupViewModel.GroupBackgroundColors));

                // A stored colour that is not in the palette falls back to the default group
                // colour.
                BackgroundColor = AvailableBackgroundColors.Contains(group.BackgroundColor) ? group.BackgroundColor : GroupViewModel.GroupBackgroundColorDefault;

                Users = new UserListViewModel(group, UsersChange);
            }
            IgnoreModified = false;
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            base.UpdateEntity(entityAgent);

            LayerHeavyweightEntity.Enabled = IsActivated;
            LayerHeavyweightEntity.Name = Name;
            if (LayerHeavyweightEntity is Group group)
            {
                group.Description = Description;
                // Negative ids are all stored as -1, for example -5 is stored as -1; so is no
                // selection (a stored range no longer listed).
                group.TimeID = TimeRange == null || TimeRange.ID < 0 ? -1 : TimeRange.ID;
                // With no trigger selected, the input id is stored as -1.
                group.DigitalInputID = Trigger.Item1?.ID ?? -1;
                group.BackgroundColor = BackgroundColor;
                if (!String.IsNullOrEmpty(_secureId))
                {
                    group.SecureId = _secureId;
                }
                ChangedUsers.Clear();
                // Membership is diffed against the group's user ids. For example, with members {3,
                // 7} and users 7 and 9 selected, 9 is added, 3 is removed, and both end up in
                // ChangedUsers in list order, while 7 is left alone.
                foreach (UserViewModel user in Users.Elements)
                {
                    if (user.IsSelected && !group.Users.Contains(user.User.ID))
                    {
                        group.Users.Add(user.User.ID);
                        ChangedUsers.Add(user.User);
                    }
                    if (!user.IsSelected && group.Users.Contains(user.User.ID))
                    {   
                        group.Users.Remove(user.User.ID);
                        ChangedUsers.Add(user.User);
                    }
                }
            }
        }

        private void DoSelectTrigger()
        {
            LightweightEntity selectedTrigger = Trigger.Item1;
            var selectedTriggerList = new List<LightweightEntity>();
            // The current trigger is passed as the preselection even when it is null, so the list
            // always holds exactly one entry.
            selectedTriggerList.Add(selectedTrigger);
            var vm = new ActivityChoiceViewModel(ConfigLayerViewModel, AvailableTriggers);
            vm.SetSelectedActivities(selectedTriggerList);
            var chooser = new ActivityChoiceWindow()
            {
                DataContext = vm,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            if (chooser.ShowDialog() == true)
            {
                var triggerList = vm.GetSelectedActivities();
                // Confirming with nothing selected clears the trigger to (null, null); cancelling
                // the dialog leaves it unchanged.
                Tuple<LightweightEntity, LightweightEntity> newTrigger = triggerList.Count > 0 ? triggerList[0] : new Tuple<LightweightEntity, LightweightEntity>(null, null);
                Trigger = new Tuple<LightweightEntity, LightweightEntity>(newTrigger.Item1, newTrigger.Item2);
            }
        }

        public override DataValidResult DataValid()
        {
            DataValidResult nameValid = NameValid(Name);
            if (!nameValid.IsValid)
            {
                // A failed name check with no message of its own falls back to the name-not-unique
                // text; a valid name passes on to the base checks.
                bool isMessageNullOrEmpty = nameValid.Message == null || nameValid.Message.Equals(String.Empty);
                string msgName = String.Format(Resource1.AddEntityNameNotUniqueGroup, Name);
                string dataValidMessage = isMessageNullOrEmpty ? msgName : nameValid.Message;
                return new DataValidResult(false, dataValidMessage);
            }

            return base.DataValid();
        }
    }
}
