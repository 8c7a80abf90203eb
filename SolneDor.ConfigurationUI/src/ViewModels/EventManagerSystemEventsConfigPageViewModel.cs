/*
 * Backs a configuration page that lists the event notifications of one notification level and lets
 * the user edit several of them at once. UpdateViewModel builds the action tree, the e-mail
 * recipient list, the profile list and the filtered notification list from an entity agent.
 * UpdateEntity later writes every notification row back into the matching detail on the event
 * manager model. The Edit command enters edit mode for the checked rows. Most editable properties
 * read and write through SelectedItems: they show a common value only when all selected rows
 * agree, and a new value is written to every selected row. Overview clears all checks and leaves
 * edit mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels.ListViewModels;
using SolneDor.Controls.ViewModels.TreeViews;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels
{
    using EventManager = SolneDor.BusinessLogic.HeavyweightEntities.EventManager;

    /// <summary>
    /// EventNotifications, EMails, Profiles and AvailableActions are only assigned in
    /// UpdateViewModel, so the commands and the SelectedItems-based properties assume that method
    /// has run.
    /// </summary>
    public class EventManagerSystemEventsConfigPageViewModel : ConfigPageViewModel
    {
        #region Members

        /// <summary>
        /// Notification level shown by this page; UpdateViewModel keeps only the model's
        /// notifications whose NotificationLevel equals this string.
        /// </summary>
        private readonly string _notificationLevel;

        private EventNotificationListViewModel _eventNotifications;
        private bool _editMode;
        private ActionTreeViewModel _availableActions;
        private EntitySelectionListViewModel _eMails;
        private EntitySelectionListViewModel _profiles;

        #endregion

        #region Constructor

        public EventManagerSystemEventsConfigPageViewModel(string title, string notificationLevel)
        {
            // IgnoreModified is raised here and lowered at the end, the same bracket that
            // UpdateViewModel and DoEdit use while they set values from code.
            IgnoreModified = true;

            PageCaption = title;
            _notificationLevel = notificationLevel;

            // Edit is enabled only when the list exists and at least one row is checked. The null
            // test comes first because SelectedItems reads EventNotifications.Elements.
            // EventNotificationsSelectionChange makes the command re-evaluate this.
            Edit = new RelayCommand(obj => DoEdit(),
                                     obj => EventNotifications != null && SelectedItems.Any());
            Overview = new RelayCommand(obj => DoOverview());
            SelectAction = new RelayCommand(obj => DoSelectAction());

            IgnoreModified = false;
        }

        #endregion
        #region Properties
        public EventManager Model => (EventManager) LayerHeavyweightEntity;

        /// <summary>
        /// Evaluated anew on each access, so every caller sees the current check state. With no
        /// rows checked, All() over it yields true and Any() yields false.
        /// </summary>
        public IEnumerable<EventNotificationViewModel> SelectedItems => EventNotifications.Elements.Where(en => en.IsSelected);
        #endregion
        #region EventNotifications

        public EventNotificationListViewModel EventNotifications
        {
            get
            {
                return _eventNotifications;
            }

            private set
            {
                if (Equals(_eventNotifications, value))
                {
                    return;
                }

                _eventNotifications = value;

                // Replacing the list invalidates every property derived from the selected rows, so
                // each of them is announced again.
                RaisePropertyChanged("SelectedItems");
                RaisePropertyChanged("Action");
                RaisePropertyChanged("ActionVisible");
                RaisePropertyChanged("DeadTime");
                RaisePropertyChanged("DeadTimeEnabled");
                RaisePropertyChanged("AffectedServicesVisible");
                RaisePropertyChanged("AffectedServiceMDB");
                RaisePropertyChanged("AffectedServiceDM");
                RaisePropertyChanged("AffectedServiceOPC");
                RaisePropertyChanged("AffectedServiceVA");
                RaisePropertyChanged("EventNotifications");
            }
        }

        private void EventNotificationsChange()
        {
            // Reports a change in any notification row to the page, passing empty event arguments.
            OnPagePropertyChanged(this, default(DependencyPropertyChangedEventArgs));
        }

        private void EventNotificationsSelectionChange()
        {
            // Re-queries Edit's CanExecute so the command follows the number of checked rows.
            Edit.FireCanExecuteChanged();
        }

        #endregion
        #region Edit

        public RelayCommand Edit { get; }

        private void DoEdit()
        {
            IgnoreModified = true;

            // Each selected row's ID list is copied into its own list before the intersection
            // below.
            List<List<long>> emailIDs = (from item in SelectedItems
                                         select new List<long>(item.EMailIDs)).ToList();
            List<List<long>> profileIDs = (from item in SelectedItems
                                           select new List<long>(item.ProfileIDs)).ToList();

            // A recipient is checked only if every selected row contains it. For example, rows
            // with e-mail IDs {1,2} and {2,3} leave only ID 2 checked. The profile loop below
            // follows the same rule.
            foreach (EntitySelectionViewModel email in EMails.Elements)
            {
                email.IsSelected = emailIDs.All(list => list.Contains(email.ID));
            }

            foreach (EntitySelectionViewModel profile in Profiles.Elements)
            {
                profile.IsSelected = profileIDs.All(list => list.Contains(profile.ID));
            }

            // With exactly one row selected the warning is empty. With several rows, the resource
            // text is shown and EditModeWarningEnabled becomes true.
            EditModeWarning = SelectedItems.Count() == 1 ? string.Empty : Resource1.Configuration_EventManager_SystemEvents_EditMode_NoDetails;
            EditMode = true;

            // These are announced after edit mode is entered, so the detail controls re-read the
            // common values of the new selection.
            OnPropertyChanged(true, "AffectedServicesVisible");
            OnPropertyChanged(true, "AffectedServiceMDB");
            OnPropertyChanged(true, "AffectedServiceDM");
            OnPropertyChanged(true, "AffectedServiceOPC");
            OnPropertyChanged(true, "AffectedServiceVA");
            OnPropertyChanged(true, "Action");
            OnPropertyChanged(true, "ActionVisible");
            OnPropertyChanged(true, "DeadTime");
            OnPropertyChanged(true, "DeadTimeEnabled");

            IgnoreModified = false;
        }
        #endregion
        #region Overview

        public RelayCommand Overview { get; }

        private void DoOverview()
        {
            // Unchecks every row, recipient and profile, which leaves SelectedItems empty before
            // edit mode is left.
            foreach (EventNotificationViewModel notification in EventNotifications.Elements)
            {
                notification.IsSelected = false;
            }

            foreach (EntitySelectionViewModel email in EMails.Elements)
            {
                email.IsSelected = false;
            }

            foreach (EntitySelectionViewModel profile in Profiles.Elements)
            {
                profile.IsSelected = false;
            }

            EditModeWarning = string.Empty;
            EditMode = false;
        }
        #endregion
        #region EditMode

        public bool EditMode
        {
            get
            {
                return _editMode;
            }
            set
            {
                if (Equals(_editMode, value))
                {
                    return;
                }

                _editMode = value;

                RaisePropertyChanged("EditMode");
            }
        }

        #endregion
        #region EditModeWarning
        private string _editModeWarningProperty = string.Empty;
        public string EditModeWarning
        {
            get
            {
                return _editModeWarningProperty;
            }
            set
            {
                // Changes only when the text differs. It also announces EditModeWarningEnabled,
                // because that property derives from the same field.
                if (value != _editModeWarningProperty)
                {
                    _editModeWarningProperty = value;
                    OnPropertyChanged(false, "EditModeWarning");
                    OnPropertyChanged(false, "EditModeWarningEnabled");
                }
            }
        }

        public bool EditModeWarningEnabled
        {
            get
            {
                return !string.IsNullOrEmpty(_editModeWarningProperty);
            }
        }

        #endregion
        #region SelectAction
        public RelayCommand SelectAction { get; }

        private void DoSelectAction()
        {
            // The current common action becomes the only preselected entry of the dialog. When the
            // selected rows disagree, this is a pair of nulls, so the entry is null.
            LightweightEntity le = Action.Item1;
            List<LightweightEntity> ListpreEntList = new List<LightweightEntity>();
            ListpreEntList.Add(le);

            // The dialog is given the same tree that UpdateViewModel built with IsValidAction.
            ActivityChoiceViewModel vm = new ActivityChoiceViewModel(ConfigLayerViewModel, AvailableActions);
            vm.SetSelectedActivities(ListpreEntList);

            bool? result = new ActivityChoiceWindow { DataContext = vm,
                                                      WindowStartupLocation = WindowStartupLocation.CenterScreen }.ShowDialog();

            // ShowDialog returns a nullable bool; false and null both leave the rows untouched.
            if (result.HasValue && result.Value)
            {
                List<Tuple<LightweightEntity, LightweightEntity>> selectedActivities = vm.GetSelectedActivities();
                // Confirming with nothing chosen yields a pair of nulls. The Action setter writes
                // that pair to every selected row, and UpdateEntity later saves it as
                // ServiceAction(-1, -1).
                Tuple<LightweightEntity, LightweightEntity> selectedActivity = selectedActivities.Count > 0 ? selectedActivities[0] : new Tuple<LightweightEntity, LightweightEntity>(null, null);
                Action = selectedActivity;
            }
        }

        public ActionTreeViewModel AvailableActions
        {
            get
            {
                return _availableActions;
            }

            private set
            {
                if (Equals(_availableActions, value))
                {
                    return;
                }

                _availableActions = value;
                RaisePropertyChanged("AvailableActions");
            }
        }

        /// <summary>
        /// Returns false for seven excluded entity types and true for all others. It is handed to
        /// the action tree in UpdateViewModel, and the Action getter also uses it to hide a stored
        /// action of an excluded type.
        /// </summary>
        private bool IsValidAction(EntityType actionType)
        {
            bool action = !actionType.Equals(EntityType.SystemStartDMSCommand);
            action &= !actionType.Equals(EntityType.SystemReconnectCommand);
            action &= !actionType.Equals(EntityType.ActionSetGuard);
            action &= !actionType.Equals(EntityType.ActionResetGuard);
            action &= !actionType.Equals(EntityType.ActionSetSecurityLevel);
            action &= !actionType.Equals(EntityType.ActionResetSecurityLevel);
            action &= !actionType.Equals(EntityType.SystemDMSRelayCommand);
            return action;
        }
        #endregion
        #region Action

        public Tuple<LightweightEntity, LightweightEntity> Action
        {
            get
            {
                // The first selected row is the reference. Its pair is returned only if: every
                // selected row holds an action whose two entities match it by !=; the first entity
                // is not null; and its type passes IsValidAction. Any other case, including an
                // empty selection, yields a new pair of nulls, so callers never receive null.
                EventNotificationViewModel notification = SelectedItems.FirstOrDefault();

                if (notification == null
                    || notification.Action == null
                    || SelectedItems.Any(en => en.Action == null
                                      || en.Action.Item1 != notification.Action.Item1
                                      || en.Action.Item2 != notification.Action.Item2)
                    || notification.Action.Item1 == null
                    || !IsValidAction(notification.Action.Item1.Type))
                {
                    return new Tuple<LightweightEntity, LightweightEntity>(null, null);
                }

                return notification.Action;
            }

            set
            {
                // Writes only when at least one selected row differs from value, comparing both
                // items with !=. The same tuple instance is then assigned to every selected row.
                if (SelectedItems.Any(en => value == null && en.Action != null
                                      || value != null && en.Action == null
                                      || value != null && en.Action != null && (value.Item1 != en.Action.Item1 || value.Item2 != en.Action.Item2)))
                {
                    foreach (EventNotificationViewModel en in SelectedItems)
                    {
                        en.Action = value;
                    }

                    OnPropertyChanged(false, "Action");
                    OnPropertyChanged(false, "ActionVisible");
                }
            }
        }

        public bool ActionVisible
        {
            get
            {
                // True only when the getter found one valid action shared by all selected rows.
                return Action.Item1 != null;
            }
        }

        #endregion
        #region DeadTime

        public long DeadTime
        {
            get
            {
                EventNotificationViewModel notification = SelectedItems.FirstOrDefault();

                // Returns 0 when nothing is selected or the selected rows hold different values.
                if (notification == null || SelectedItems.Any(en => en.DeadTime != notification.DeadTime))
                {
                    return 0;
                }

                // Integer division by 1000, so a stored 2500 shows as 2.
                return notification.DeadTime / 1000;
            }

            set
            {
				// Stores value * 1000, and only into rows whose DeadTimeEnabled is true; entering
				// 5 writes 5000. Rows with it disabled keep their value, so the getter can still
				// report 0 afterwards if those rows differ.
				if (SelectedItems.Any(en => en.DeadTimeEnabled && en.DeadTime != value * 1000))
				{
					foreach (EventNotificationViewModel en in SelectedItems.Where(en => en.DeadTimeEnabled))
					{
						en.DeadTime = value * 1000;
					}

					OnPropertyChanged(false, "DeadTime");
				}
			}
        }

        public bool DeadTimeEnabled
        {
            get
            {
                // True if any selected row allows a dead time, which matches the rows the setter
                // writes to.
                return SelectedItems.Any(en => en.DeadTimeEnabled);
            }
        }

        #endregion
        #region AffectedServiceMDB
        
        public bool AffectedServicesVisible
        {
            get
            {
                // Visible only when every selected row has one of the two affected-service event
                // types. With nothing selected, All() returns true.
                return SelectedItems.All(en => en.EventType == (long) EntityType.EventManagerAffectedServiceChanged || en.EventType == (long) EntityType.EventManagerAffectedDMSServiceChanged);
            }
        }

        public bool AffectedServiceMDB
        {
            get
            {
                // Checked only when every selected row has the flag. The setter writes to all
                // selected rows only if at least one of them differs.
                return SelectedItems.All(en => en.AffectedServiceMDB);
            }
            set
            {
                if (SelectedItems.Any(en => en.AffectedServiceMDB != value))
                {
                    foreach (EventNotificationViewModel en in SelectedItems)
                    {
                        en.AffectedServiceMDB = value;
                    }

                    OnPropertyChanged(false, "AffectedServiceMDB");
                }
            }
        }

        #endregion
        #region AffectedServiceDM

        public bool AffectedServiceDM
        {
            get
            {
                // Same read-all and write-all-on-difference rule as AffectedServiceMDB.
                return SelectedItems.All(en => en.AffectedServiceDM);
            }
            set
            {
                if (SelectedItems.Any(en => en.AffectedServiceDM != value))
                {
                    foreach (EventNotificationViewModel en in SelectedItems)
                    {
                        en.AffectedServiceDM = value;
                    }

                    OnPropertyChanged(false, "AffectedServiceDM");
                }
            }
        }

        #endregion
        #region AffectedServiceOPC

        public bool AffectedServiceOPC
        {
            get
            {
                // Same read-all and write-all-on-difference rule as AffectedServiceMDB.
                return SelectedItems.All(en => en.AffectedServiceOPC);
            }
            set
            {
                if (SelectedItems.Any(en => en.AffectedServiceOPC != value))
                {
                    foreach (EventNotificationViewModel en in SelectedItems)
                    {
                        en.AffectedServiceOPC = value;
                    }

                    OnPropertyChanged(false, "AffectedServiceOPC");
                }
            }
        }

        #endregion
        #region AffectedServiceVA

        public bool AffectedServiceVA
        {
            get
            {
                return SelectedItems.All(en => en.AffectedServiceVA);
            }
            set
            {
                if (SelectedItems.Any(en => en.AffectedServiceVA != value))
                {
                    foreach (EventNotificationViewModel en in SelectedItems)
                    {
                        en.AffectedServiceVA = value;
                    }

                    OnPropertyChanged(false, "AffectedServiceVA");
                }
            }
        }

        #endregion
        #region EMails

        public EntitySelectionListViewModel EMails
        {
            get
            {
                return _eMails;
            }

            private set
            {
                if (Equals(_eMails, value))
                {
                    return;
                }

                _eMails = value;
                RaisePropertyChanged("EMails");
            }
        }

        private void EMailsChange()
        {
            // Whenever the recipient checks change, each selected row's e-mail list is replaced by
            // the currently checked IDs. In a multi-row edit, rows that started with different
            // lists therefore all end up with the same list.
            List<long> emailIDs = (from email in EMails.Elements
                                   where email.IsSelected
                                   select email.ID).ToList();

            foreach (EventNotificationViewModel en in SelectedItems)
            {
                en.EMailIDs.ClearAndAddRange(emailIDs);
            }
        }

        #endregion
        #region Profiles

        public EntitySelectionListViewModel Profiles
        {
            get
            {
                return _profiles;
            }
            private set
            {
                if (Equals(_profiles, value))
                {
                    return;
                }

                _profiles = value;
                RaisePropertyChanged("Profiles");
            }
        }

        private void ProfilesChange()
        {
            // Same replacement rule as EMailsChange, applied to each selected row's profile IDs.
            List<long> profileIDs = (from profile in Profiles.Elements
                                     where profile.IsSelected
                                     select profile.ID).ToList();

            foreach (EventNotificationViewModel en in SelectedItems)
            {
                en.ProfileIDs.ClearAndAddRange(profileIDs);
            }
        }

        #endregion
        #region Overrides

        public override void Dispose()
        {
            // AvailableActions is set only in UpdateViewModel, hence the null test.
            if (AvailableActions != null)
            {
                AvailableActions.Dispose();
            }

            base.Dispose();
        }

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            // Base state is refreshed first. The rebuild below then runs with IgnoreModified
            // raised.
            base.UpdateViewModel(entityAgent, ignoreModified);

            IgnoreModified = true;

            // A new tree is built on each update, and IsValidAction is handed to both the tree and
            // its root. The root loads the entire tree under entity 0 and starts expanded.
            AvailableActions = new ActionTreeViewModel(false, true, IsValidAction);

            ActionTreeNodeViewModel newActionRoot = new ActionTreeNodeViewModel(AvailableActions, true, IsValidAction);
            newActionRoot.SetModel(entityAgent.GetLightweightEntity(0), TreeLoadingLogic.EntireTree, TreeVisibilityLogic.CheckAllNodes);
            newActionRoot.IsExpanded = true;

            AvailableActions.Roots.Add(newActionRoot);

            List<LightweightEntity> emailRecievers = new List<LightweightEntity>();
            // The entity with ID 1053 becomes the first recipient. It is copied with its other
            // fields kept and its display text replaced by a resource string. Its logical children
            // of type ListRecipientGroupEmail, or a subtype of it, follow.
            var systemEmailSettings = entityAgent.GetLightweightEntity(1053);
            emailRecievers.Add(new LightweightEntity(systemEmailSettings.InstallationID, systemEmailSettings.ID, Resource1.Configuration_EMailList_SystemAddresses, systemEmailSettings.Type, systemEmailSettings.MediaID, systemEmailSettings.Enabled, systemEmailSettings.Status));
            var additionalEmailRecipientGroups = systemEmailSettings.GetLogicalChildren().Where(e => e.IsEqualOrSubtypeOf(EntityType.ListRecipientGroupEmail));
            emailRecievers.AddRange(additionalEmailRecipientGroups);
            // EMailsChange is the change callback, so checking a recipient rewrites the lists of
            // the selected rows.
            EMails = new EntitySelectionListViewModel(emailRecievers, false, e => false, e => true, false, EMailsChange);

            // Profiles are taken from entity 0 and limited to the profile entity types, with
            // ProfilesChange as the callback.
            Profiles = new EntitySelectionListViewModel(entityAgent, 0, EntitySelectionBranches.Self, new List<EntityType>(EntityTypeLists.Profile), p => false, p => true, false, ProfilesChange, false);

            // Only notifications of this page's level are listed. The two callbacks report row
            // changes and selection changes.
            EventNotifications = new EventNotificationListViewModel(entityAgent, Model.EventNotification.EventNotifications.Where(en => en.NotificationLevel == _notificationLevel), EventNotificationsChange, EventNotificationsSelectionChange);

            IgnoreModified = false;
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            // Every row is written back, not only the selected ones. Each row is matched to the
            // model detail with the same notification level and event type.
            foreach (EventNotificationViewModel en in EventNotifications.Elements)
            {
                EventNotificationDetail eventNotification = ((EventManager) LayerHeavyweightEntity).EventNotification.EventNotifications.Find(ien => ien.NotificationLevel.Equals(en.NotificationLevel) && ien.EventType.Equals(en.EventType));

                // The row's ReportOnly maps to EmailAccumulation. DeadTime is copied as stored,
                // already multiplied by 1000 by the page's DeadTime setter.
                eventNotification.EmailAccumulation = en.ReportOnly;
                eventNotification.SNMP = en.SNMP;
                eventNotification.DeadTime = en.DeadTime;

                // Each ID list is cleared and then refilled, so the model ends up holding exactly
                // the row's IDs.
                eventNotification.EmailListIDs.Clear();
                eventNotification.EmailListIDs.AddRange(en.EMailIDs);

                eventNotification.UserIDsForClientNotificationPanel.Clear();
                eventNotification.UserIDsForClientNotificationPanel.AddRange(en.ProfileIDs);

                // A missing action, or a pair with either entity missing, is saved as
                // ServiceAction(-1, -1). Otherwise the constructor receives the second entity's ID
                // before the first entity's ID.
                if (en.Action == null || en.Action.Item1 == null || en.Action.Item2 == null)
                {
                    eventNotification.Action = new ServiceAction(-1, -1);
                }
                else
                {
                    eventNotification.Action = new ServiceAction(en.Action.Item2.ID, en.Action.Item1.ID);
                }

                // Affected types are rebuilt from scratch, and each of the three flags below adds
                // its service entity type. For example, a row with only MDB and OPC set stores two
                // entries.
                eventNotification.AffectedEntityTypes.Clear();
                if (en.AffectedServiceMDB)
                {
                    eventNotification.AffectedEntityTypes.Add((long) EntityType.ServiceModuleDB);
                }
                if (en.AffectedServiceDM)
                {
                    eventNotification.AffectedEntityTypes.Add((long) EntityType.ServiceDeviceManager);
                }
                if (en.AffectedServiceOPC)
                {
                    eventNotification.AffectedEntityTypes.Add((long) EntityType.ServicePLCModule);
                }
                if (en.AffectedServiceVA)
                {
                    // no associated data structure
                }
            }
        }

        #endregion
    }
}
