/*
 * Backs a WPF configuration page that lists the event notifications of one notification level on
 * an EventManager entity and edits their action, dead time, e-mail targets and profiles.
 * UpdateViewModel builds the commands, the action tree, the e-mail and profile selection lists and
 * the notification list. The editor properties (Action, DeadTime, EMails, Profiles) are shared,
 * and their change callbacks copy each new value into every currently selected notification entry.
 * DoEdit loads one selected entry into the editor, DoOverview resets both, and UpdateEntity writes
 * every entry back onto the matching EventNotificationDetail. Commands and lists are null until
 * UpdateViewModel has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SolneDor.BusinessLogic;
using SolneDor.Controls;
using SolneDor.Base;
using SolneDor.TextResources;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.ConfigurationUI
{
    public class EventManagerSystemEventsConfigPageViewModel : ConfigPageViewModel
    {
        #region private fields

        /// <summary>
        /// Set once in the constructor; UpdateViewModel keeps only notifications whose level Equals
        /// this value exactly.
        /// </summary>
        private string NotificationLevel;
        #endregion  //private fields



        //######################################
        //### all notification type relavant ###
        //######################################

        #region props and fields

        /// <summary>
        /// List of available Event Notification Entries
        /// </summary>
        public EventNotificationListViewModel EventNotifications { get; private set; }

        /// <summary>
        /// Change callback handed to EventNotificationListViewModel: it raises the page's change
        /// notification with empty event args and re-queries Edit's CanExecute, which depends on
        /// whether any entry is selected.
        /// </summary>
        private void EventNotificationsChange()
        {
            OnPagePropertyChanged(this, default(DependencyPropertyChangedEventArgs));
            // Edit is created before EventNotifications in UpdateViewModel, so it already exists
            // whenever the list can call back here.
            this.Edit.FireCanExecuteChanged();
        }

        /// <summary>
        /// Edit-Command
        /// </summary>
        public Base.RelayCommand Edit { get; private set; }

        private void DoEdit()
        {
            List<EventNotificationViewModel> edit =
                EventNotifications.Elements.FindAll(en => en.IsSelected).ToList();

            // Only a single selected entry is loaded into the editor; with two or more, nothing is
            // loaded and a warning is shown, yet EditMode still turns on, so later editor changes
            // are written to all selected entries at once.
            EventNotificationViewModel detail = (edit.Count == 1) ? edit[0] : null;

            if(detail == null)
            {
                EditModeWarning = Resource1.Configuration_EventManager_SystemEvents_EditMode_NoDetails;
            }
            else
            {
                // Copies are taken because the selection loops below change EMails and Profiles,
                // whose callbacks replace the selected entries' ID lists (including detail's) from
                // that partial selection.
                List<Int64> selectedEmailIDs = new List<Int64>(detail.EMailIDs);
                List<Int64> selectedProfileIDs = new List<Int64>(detail.ProfileIDs);

                EditModeWarning = String.Empty;

                // An action whose type is excluded by IsValidAction is not loaded, so the editor
                // keeps whatever Action it held before.
                if(detail.Action != null && detail.Action.Item1 != null && IsValidAction(detail.Action.Item1.Type))
                {
                    Action = detail.Action;
                }

                // The entry stores milliseconds and the editor shows seconds; integer division
                // truncates, e.g. 2500 becomes 2. Setting it fires OnDeadTimeChange, which writes
                // 2 * 1000 = 2000 back into the selected entry.
                DeadTime = detail.DeadTime / 1000;
                // DeadTimeEnabled has no change callback, so it only mirrors the entry's flag and
                // is never written back from here.
                DeadTimeEnabled = detail.DeadTimeEnabled;

                foreach(EntitySelectionViewModel vm in EMails.Elements)
                {
                    vm.IsSelected = selectedEmailIDs.Contains(vm.ID);
                }
                foreach(EntitySelectionViewModel vm in Profiles.Elements)
                {
                    vm.IsSelected = selectedProfileIDs.Contains(vm.ID);
                }
            }

            // Set in both branches, so the editor opens even when only the warning is shown.
            EditMode = true;
        }

        /// <summary>
        /// Overview-Command
        /// </summary>
        public Base.RelayCommand Overview { get; private set; }

        private void DoOverview()
        {
            // Entries are deselected first so that the resets below, which push values into
            // selected entries through the change callbacks, leave every entry's stored settings
            // untouched.
            foreach (EventNotificationViewModel vm in EventNotifications.Elements)
            {
                vm.IsSelected = false;
            }

            // The all-null tuple is the same empty value as the Action property's default.
            Action = new Tuple<LightweightEntity,LightweightEntity>(null,null);
            DeadTime = 0;

            foreach(EntitySelectionViewModel vm in EMails.Elements)
            {
                vm.IsSelected = false;
            }
            foreach(EntitySelectionViewModel vm in Profiles.Elements)
            {
                vm.IsSelected = false;
            }

            EditModeWarning = String.Empty;

            EditMode = false;
        }

        public static readonly DependencyProperty EditModeProperty =
            DependencyProperty.Register(
            "EditMode", typeof(bool), typeof(EventManagerSystemEventsConfigPageViewModel), new UIPropertyMetadata(false));
        /// <summary>
        /// The setter is private; only DoEdit and DoOverview switch between the overview and the
        /// editor.
        /// </summary>
        public bool EditMode
        {
            get { return (bool)GetValue(EditModeProperty); }
            private set { SetValue(EditModeProperty, value); }
        }

        public static readonly DependencyProperty EditModeWarningProperty =
            DependencyProperty.Register(
            "EditModeWarning", typeof(string), typeof(EventManagerSystemEventsConfigPageViewModel), new UIPropertyMetadata(string.Empty,OnEditModeWarningChange));
        public string EditModeWarning
        {
            get { return (string)GetValue(EditModeWarningProperty); }
            set { SetValue(EditModeWarningProperty, value); }
        }

        /// <summary>
        /// Static dependency-property callback that forwards to the instance method below.
        /// </summary>
        private static void OnEditModeWarningChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            EventManagerSystemEventsConfigPageViewModel viewModel = source as EventManagerSystemEventsConfigPageViewModel;
            viewModel.OnEditModeWarningChange();
        }

        private void OnEditModeWarningChange()
        {
            // True for any non-empty text; null and the empty string both hide the warning.
            EditModeWarningEnabled = (EditModeWarning != null) && !EditModeWarning.Equals(String.Empty);
        }

        public static readonly DependencyProperty EditModeWarningEnabledProperty =
            DependencyProperty.Register(
            "EditModeWarningEnabled", typeof(bool), typeof(EventManagerSystemEventsConfigPageViewModel), new UIPropertyMetadata(false));
        public bool EditModeWarningEnabled
        {
            get { return (bool)GetValue(EditModeWarningEnabledProperty); }
            set { SetValue(EditModeWarningEnabledProperty, value); }
        }

        #endregion  //props and fields



        //###################################
        //### notification type Actionlog ###
        //###################################

        #region props and fields

        public RelayCommand SelectAction { get; private set; }

        /// <summary>
        /// Opens a modal chooser preselected with the current action and, on OK, replaces Action,
        /// which then propagates to the selected entries.
        /// </summary>
        private void DoSelectAction()
        {
            //Get current action
            LightweightEntity selected = Action.Item1;

            //Insert selected Entities
            List<LightweightEntity> selectedActions = new List<LightweightEntity>();
            // Item1 may be null when no action is set, in which case a null is passed as the
            // preselection.
            selectedActions.Add(selected);

            //Create choice view model with the available actions
            ActivityChoiceViewModel vm = new ActivityChoiceViewModel(ConfigLayerViewModel,AvailableActions);

            //Prepare ActivityChoiceViewModel
            vm.SetSelectedActivities(selectedActions);

            //Show choice window
            ActivityChoiceWindow window = new ActivityChoiceWindow();
            window.DataContext = vm;
            window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            // ShowDialog blocks until the window closes; a null or false result leaves Action
            // unchanged.
            bool? ok = window.ShowDialog();

            //Update action if choice was successful
            if (ok.HasValue && ok.Value)
            {
                var result = vm.GetSelectedActivities();
                // Only the first chosen activity is used; an empty choice clears Action to the
                // all-null tuple, which UpdateEntity saves as ServiceAction(-1, -1).
                var selectedAction = result.Count > 0 ? result[0] : new Tuple<LightweightEntity, LightweightEntity>(null, null);

                Action = selectedAction;
            }
        }

        public ActionTreeViewModel AvailableActions { get; private set; }

        /// <summary>
        /// Filter shared by the action tree, its root node and DoEdit: a type is accepted unless it
        /// is one of the seven types listed here.
        /// </summary>
        private bool IsValidAction(Base.EntityType actionType)
        {
            return (!actionType.Equals(EntityType.AdvancedActionLogic) &&
                    !actionType.Equals(EntityType.ServiceVariable) &&
                    !actionType.Equals(EntityType.Script) &&
                    !actionType.Equals(EntityType.ScriptJob) &&
                    !actionType.Equals(EntityType.FtpPublish) &&
                    !actionType.Equals(EntityType.Export) &&
                    !actionType.Equals(EntityType.VolumeMeasurement)
                    );
        }

        public static readonly DependencyProperty ActionProperty =
            DependencyProperty.Register(
            "Action", typeof(Tuple<LightweightEntity, LightweightEntity>), typeof(EventManagerSystemEventsConfigPageViewModel), new UIPropertyMetadata(new Tuple<LightweightEntity, LightweightEntity>(null,null), OnActionChange));
        /// <summary>
        /// UpdateEntity saves this pair only when both items are non-null, passing Item2's ID first
        /// and Item1's ID second to ServiceAction.
        /// </summary>
        public Tuple<LightweightEntity, LightweightEntity> Action
        {
            get { return (Tuple<LightweightEntity, LightweightEntity>)GetValue(ActionProperty); }
            set { SetValue(ActionProperty, value); }
        }

        private static void OnActionChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            EventManagerSystemEventsConfigPageViewModel viewModel = source as EventManagerSystemEventsConfigPageViewModel;
            viewModel.OnActionChange();
        }

        /// <summary>
        /// Runs only when the property value actually changes, and hands the same tuple instance to
        /// every selected entry.
        /// </summary>
        protected virtual void OnActionChange()
        {
            foreach (EventNotificationViewModel vm in EventNotifications.Elements.FindAll(en => en.IsSelected))
            {
                vm.Action = Action;
            }
        }

        public static readonly DependencyProperty DeadTimeProperty =
            DependencyProperty.Register(
            "DeadTime", typeof(Int64), typeof(EventManagerSystemEventsConfigPageViewModel), new UIPropertyMetadata((Int64)0, OnDeadTimeChange));
        public Int64 DeadTime
        {
            get { return (Int64)GetValue(DeadTimeProperty); }
            set { SetValue(DeadTimeProperty, value); }
        }

        private static void OnDeadTimeChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            EventManagerSystemEventsConfigPageViewModel viewModel = source as EventManagerSystemEventsConfigPageViewModel;
            viewModel.OnDeadTimeChange();
        }

        /// <summary>
        /// Converts the editor's seconds to the entry's milliseconds, e.g. 30 becomes 30000;
        /// selected entries with DeadTimeEnabled false keep their own value.
        /// </summary>
        protected virtual void OnDeadTimeChange()
        {
            foreach (EventNotificationViewModel vm in EventNotifications.Elements.FindAll(en => en.IsSelected))
            {
                if (vm.DeadTimeEnabled)
                {
                    vm.DeadTime = DeadTime * 1000;
                }
            }
        }

        /// <summary>
        /// Defaults to true until DoEdit copies an entry's flag into it.
        /// </summary>
        public static readonly DependencyProperty DeadTimeEnabledProperty =
            DependencyProperty.Register(
            "DeadTimeEnabled", typeof(bool), typeof(EventManagerSystemEventsConfigPageViewModel), new UIPropertyMetadata(true));
        public bool DeadTimeEnabled
        {
            get { return (bool)GetValue(DeadTimeEnabledProperty); }
            set { SetValue(DeadTimeEnabledProperty, value); }
        }

        #endregion  //props and fields



        //###################################
        //### notification type E-Mail ###
        //###################################

        #region props and fields

        /// <summary>
        /// CheckBox-Tree of the available e-mails
        /// </summary>
        public EntitySelectionListViewModel EMails { get; private set; }

        /// <summary>
        /// Collects the IDs of all checked e-mail targets and replaces the e-mail ID list of each
        /// selected notification with them; with nothing checked, those lists are emptied.
        /// </summary>
        private void EMailsChange()
        {
            List<Int64> selectedEmailIDs = new List<Int64>();
            foreach (EntitySelectionViewModel entry in EMails.Elements.FindAll(e => e.IsSelected))
            {
                selectedEmailIDs.Add(entry.ID);
            }

            foreach (EventNotificationViewModel vm in EventNotifications.Elements.FindAll(en => en.IsSelected))
            {
                vm.EMailIDs.ClearAndAddRange(selectedEmailIDs);
            }
        }

        /// <summary>
        /// CheckBox-Tree of the available profiles
        /// </summary>
        public EntitySelectionListViewModel Profiles { get; private set; }

        /// <summary>
        /// Same pattern as EMailsChange, applied to the checked profiles and the entries' profile
        /// ID lists.
        /// </summary>
        private void ProfilesChange()
        {
            List<Int64> selectedProfileIDs = new List<Int64>();
            foreach (EntitySelectionViewModel entry in Profiles.Elements.FindAll(p => p.IsSelected))
            {
                selectedProfileIDs.Add(entry.ID);
            }

            foreach (EventNotificationViewModel vm in EventNotifications.Elements.FindAll(en => en.IsSelected))
            {
                vm.ProfileIDs.ClearAndAddRange(selectedProfileIDs);
            }
        }

        #endregion  //props and fields



        /// <summary>
        /// Constructor
        /// </summary>
        public EventManagerSystemEventsConfigPageViewModel(string title, string notificationLevel)
            : base()
        {
            //Do not interprete DataLoading as modification
            IgnoreModified = true;

            // Wrapped in IgnoreModified so that setting the caption does not mark the page as
            // modified.
            PageCaption = title;
            NotificationLevel = notificationLevel;

            //Finish DataLoading
            IgnoreModified = false;
        }

        /// <summary>
        /// AvailableActions is null until UpdateViewModel has run, hence the check; it is disposed
        /// before the base class.
        /// </summary>
        public override void Dispose()
        {
            //Dispose main sub trees to avoid real memory leaks
            if (AvailableActions != null)
            {
                AvailableActions.Dispose();
            }

            base.Dispose();
        }

        public override void UpdateViewModel()
        {
            // The base update runs first; the code below reads LayerLightweightEntity and
            // LayerHeavyweightEntity.
            base.UpdateViewModel();

            //Do not interprete DataLoading as modification
            IgnoreModified = true;

            //#### Overview and Edit ####
            Edit = new RelayCommand((obj) => DoEdit(), (obj) => EventNotifications != null && EventNotifications.Elements.FindAll(en => en.IsSelected).Count > 0);
            // Overview has no CanExecute predicate, so it is always available.
            Overview = new RelayCommand((obj) => DoOverview());

            //#### ActionLog ####
            AvailableActions = new ActionTreeViewModel(false, true, IsValidAction);
            // A single root node, filtered with the same IsValidAction predicate, is built from
            // entity 0 of the layer's installation, expanded, and added as the only root.
            var allActionsNode = new ActionTreeNodeViewModel(AvailableActions, true, IsValidAction);
            allActionsNode.SetModel(InstallationManager.GetInstance().GetInstallation(LayerLightweightEntity.InstallationID).EntityAgent.GetLightweightEntity(0), TreeLoadingLogic.DelayLoadAll, TreeVisibilityLogic.ForceShowChildren);
            allActionsNode.IsExpanded = true;
            AvailableActions.Roots.Add(allActionsNode);

            SelectAction = new RelayCommand((obj) => DoSelectAction());

            //#### E-Mails ####

            //Build list of VMs of available e-Mail targets
            List<LightweightEntity> entries = new List<LightweightEntity>();

            //Add System Address Script Group (because parent ID of the entity "SystemAddress" is 0
            LightweightEntity systemAddressGroup = InstallationManager.GetInstance().GetInstallation(LayerHeavyweightEntity.InstallationID).EntityAgent.GetLightweightEntity(1053);
            // The group entity is rebuilt with the localized caption while every other field is
            // copied; it is added first so it heads the e-mail list.
            systemAddressGroup = new LightweightEntity(systemAddressGroup.InstallationID, systemAddressGroup.ID, Resource1.Configuration_EMailList_SystemAddresses, systemAddressGroup.Type, systemAddressGroup.MediaID, systemAddressGroup.Enabled, systemAddressGroup.Status);
            entries.Add(systemAddressGroup);

            //All Email addresses
            List<LightweightEntity> emailAddress = InstallationManager.GetInstance().GetInstallation(LayerHeavyweightEntity.InstallationID).EntityAgent.GetLightweightEntity(1053).GetLogicalChildren().FindAll(e => e.IsEqualOrSubtypeOf(EntityType.Email));
            // Only logical children that are Email or a subtype of it are offered as targets.
            entries.AddRange(emailAddress);

            EMails = new EntitySelectionListViewModel(
                entries,
                false,
                (e) => false,
                (e) => true,
                false,
                EMailsChange);

            // Profiles are chosen from the entity types in EntityTypeLists.Profile; checking one
            // triggers ProfilesChange.
            Profiles = new EntitySelectionListViewModel(
                LayerHeavyweightEntity.InstallationID,
                0,
                EntitySelectionBranches.Self,
                new List<EntityType>(EntityTypeLists.Profile),
                (p) => false,
                (p) => true,
                false,
                ProfilesChange,
                false);

            //#### Notification list ####

            //Notifications of this level
            List<EventNotificationDetail> notifications = ((EventManager)LayerHeavyweightEntity).EventNotification.EventNotifications.FindAll(en => en.NotificationLevel.Equals(NotificationLevel));

            // Built last, after Edit exists and after NotificationLevel has filtered the details.
            EventNotifications = new EventNotificationListViewModel(LayerLightweightEntity.InstallationID, notifications, EventNotificationsChange);

            //Finish DataLoading
            IgnoreModified = false;
        }

        /// <summary>
        /// Writes every entry, selected or not, back onto the detail in the heavyweight entity that
        /// has the same notification level and event type.
        /// </summary>
        public override void UpdateEntity()
        {
            base.UpdateEntity();

            foreach (EventNotificationViewModel eventnotificationdetail in EventNotifications.Elements)
            {
                //Load (old) Entity value
                EventNotificationDetail detail = ((EventManager)LayerHeavyweightEntity).EventNotification.EventNotifications.Find(en => en.NotificationLevel.Equals(eventnotificationdetail.NotificationLevel) && en.EventType.Equals(eventnotificationdetail.EventType));

                //Save new (View and Entity) values, but do not set (!) them because the value fields are not 100% equal to the Entity values.
                detail.EmailAccumulation = eventnotificationdetail.ReportOnly;
                detail.SNMP = eventnotificationdetail.SNMP;
                detail.DeadTime = eventnotificationdetail.DeadTime;

                // Cleared and refilled so the detail keeps its existing list instance with the
                // entry's current IDs.
                detail.EmailListIDs.Clear();
                detail.EmailListIDs.AddRange(eventnotificationdetail.EMailIDs);

                detail.UserIDsForClientNotificationPanel.Clear();
                detail.UserIDsForClientNotificationPanel.AddRange(eventnotificationdetail.ProfileIDs);

                // A missing tuple or a missing half is saved as ServiceAction(-1, -1), meaning no
                // action.
                if (eventnotificationdetail.Action == null || eventnotificationdetail.Action.Item1 == null || eventnotificationdetail.Action.Item2 == null)
                {
                    detail.Action = new ServiceAction(-1, -1);
                }
                else
                {
                    detail.Action = new ServiceAction(eventnotificationdetail.Action.Item2.ID, eventnotificationdetail.Action.Item1.ID);
                }
            }
        }
    }
}
