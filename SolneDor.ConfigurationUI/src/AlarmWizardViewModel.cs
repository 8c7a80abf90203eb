/*
 * Holds the settings of an alarm wizard in WPF dependency properties and writes them back into the
 * Alarm it was built with. The constructor looks up the branch that owns the alarm. From that
 * branch it builds a trigger tree, a camera list and a profile list. Callbacks from those views
 * keep the NumberOfEvents and NumberOfSelectedProfiles counters current, and AllProfileSelected
 * pushes one selection state to every profile. UpdateEntity copies the title, triggers, durations,
 * profiles, priority and camera actions into ConfiguredAlarm. It overwrites the scalar and ID-list
 * fields and appends to the action lists.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;

namespace SolneDor.ConfigurationUI
{
    public class AlarmWizardViewModel : DependencyObject
    {
        /// <summary>
        /// The same Alarm instance passed to the constructor; UpdateEntity writes into it in place
        /// rather than building a new one.
        /// </summary>
        public Alarm ConfiguredAlarm;

        /// <summary>
        /// This is the only property here registered with a change callback, which copies the new
        /// value onto every profile entry.
        /// </summary>
        public static readonly DependencyProperty AllProfileSelectedProperty =
            DependencyProperty.Register("AllProfileSelected", typeof(bool), typeof(AlarmWizardViewModel), new PropertyMetadata(OnAllProfileSelectedChanged));
        public static readonly DependencyProperty ShowAlarmPopupProperty =
            DependencyProperty.Register("ShowAlarmPopup", typeof(bool), typeof(AlarmWizardViewModel));
        public static readonly DependencyProperty ShowAdditionalTextProperty =
            DependencyProperty.Register("ShowAdditionalText", typeof(bool), typeof(AlarmWizardViewModel));
        public static readonly DependencyProperty AlarmDurationProperty =
            DependencyProperty.Register("AlarmDuration", typeof(int), typeof(AlarmWizardViewModel));
        public static readonly DependencyProperty UsePreAlarmProperty =
            DependencyProperty.Register("UsePreAlarm", typeof(bool), typeof(AlarmWizardViewModel));
        public static readonly DependencyProperty PreAlarmDurationProperty =
            DependencyProperty.Register("PreAlarmDuration", typeof(int), typeof(AlarmWizardViewModel));
        public static readonly DependencyProperty NumberOfEventsProperty =
            DependencyProperty.Register("NumberOfEvents", typeof(int), typeof(AlarmWizardViewModel));
        public static readonly DependencyProperty NumberOfSelectedProfilesProperty =
            DependencyProperty.Register("NumberOfSelectedProfiles", typeof(int), typeof(AlarmWizardViewModel));
        public static readonly DependencyProperty AdditionalTextProperty =
            DependencyProperty.Register("AdditionalText", typeof(string), typeof(AlarmWizardViewModel));

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(AlarmWizardViewModel));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public string AdditionalText
        {
            get { return (string)GetValue(AdditionalTextProperty); }
            set { SetValue(AdditionalTextProperty, value); }
        }

        public EntitySelectionListViewModel CameraViewModel { get; private set; }
        public TriggerTreeViewModel AvailableTriggers { get; private set; }
        public EntitySelectionListViewModel Users { get; private set; }

        /// <summary>
        /// Used as the trigger filter for the tree and its root node; it returns true for every
        /// entity type, so no trigger type is filtered out.
        /// </summary>
        private Boolean IsValidTrigger(EntityType triggerType)
        {
            return true;
        }

        public bool AllProfileSelected
        {
            get { return (bool)GetValue(AllProfileSelectedProperty); }
            set { SetValue(AllProfileSelectedProperty, value); }
        }

        /// <summary>
        /// Runs only when the value actually changes, and sets IsSelected on every element of Users
        /// to match the new state.
        /// </summary>
        public static void OnAllProfileSelectedChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            AlarmWizardViewModel wizard = (AlarmWizardViewModel)source;
            if (wizard.AllProfileSelected)
            {
                foreach (EntitySelectionViewModel entitySelectionViewModel in wizard.Users.Elements)
                {
                    entitySelectionViewModel.IsSelected = true;
                }
            }
            else
            {
                foreach (EntitySelectionViewModel entitySelectionViewModel in wizard.Users.Elements)
                {
                    entitySelectionViewModel.IsSelected = false;
                }
            }
        }

        /// <summary message="Gets or sets a value indicating whether to show an alarm popup message" />
        public bool ShowAlarmPopup
        {
            get { return (bool)GetValue(ShowAlarmPopupProperty); }
            set { SetValue(ShowAlarmPopupProperty, value); }
        }

        /// <summary message="Gets or sets a value indicating whether to show an additional text" />
        public bool ShowAdditionalText
        {
            get { return (bool)GetValue(ShowAdditionalTextProperty); }
            set { SetValue(ShowAdditionalTextProperty, value); }
        }

        /// <summary message="Gets or sets the alarm duration in seconds" />
        public int AlarmDuration
        {
            get { return (int)GetValue(AlarmDurationProperty); }
            set { SetValue(AlarmDurationProperty, value); }
        }

        /// <summary message="Gets or sets the value indicating whether a pre alarm should be used" />
        public bool UsePreAlarm
        {
            get { return (bool)GetValue(UsePreAlarmProperty); }
            set { SetValue(UsePreAlarmProperty, value); }
        }

        /// <summary message="Gets or sets the pre alarm duration in seconds" />
        public int PreAlarmDuration
        {
            get { return (int)GetValue(PreAlarmDurationProperty); }
            set { SetValue(PreAlarmDurationProperty, value); }
        }

        /// <summary message="Gets or sets the total number of events" />
        public int NumberOfEvents
        {
            get { return (int)GetValue(NumberOfEventsProperty); }
            set { SetValue(NumberOfEventsProperty, value); }
        }

        /// <summary message="Gets or sets the number of selected profiles" />
        public int NumberOfSelectedProfiles
        {
            get { return (int)GetValue(NumberOfSelectedProfilesProperty); }
            set { SetValue(NumberOfSelectedProfilesProperty, value); }
        }

        /// <summary>
        /// The order of steps matters: the branch ID found first is the root for the trigger tree
        /// and for both selection lists.
        /// </summary>
        public AlarmWizardViewModel(Alarm alarm)
        {
            // Resolves the alarm's own entity to the ID of its branch.
            Int64 rootServerId = InstallationManager.GetInstance().GetInstallation(alarm.InstallationID).EntityAgent.GetLightweightEntity(alarm.ID).GetBranchID();
            this.ConfiguredAlarm = alarm;

            // The value is in seconds, so the default of 60 becomes 60000 in UpdateEntity.
            this.AlarmDuration = 60;
            this.PreAlarmDuration = 0;
            this.Title = this.ConfiguredAlarm.Name;
            // False equals the registered default, so the change callback does not run here; this
            // matters because Users is still null at this point.
            this.AllProfileSelected = false;

            #region TriggerTree

            // The same value goes to both the tree and its root node.
            Boolean showCameras = false;

            // init trigger tree
            this.AvailableTriggers = new TriggerTreeViewModel(true, showCameras, IsValidTrigger);
            TriggerTreeNodeViewModel rootNode = new TriggerTreeNodeViewModel(AvailableTriggers, showCameras, OnSelectedChanged, IsValidTrigger);
            // The branch entity becomes the single expanded root of the trigger tree.
            rootNode.SetModel(InstallationManager.GetInstance().GetInstallation(alarm.InstallationID).EntityAgent.GetLightweightEntity(rootServerId), TreeLoadingLogic.Node, TreeVisibilityLogic.Node);
            rootNode.IsExpanded = true;
            this.AvailableTriggers.Roots.Add(rootNode);

            #endregion

            // Lists Camera entities from all branches; OnCameraSelectionChanged is the change
            // callback.
            this.CameraViewModel = new EntitySelectionListViewModel(
                alarm.InstallationID,
                rootServerId,
                EntitySelectionBranches.AllBranches,
                new List<EntityType>() { EntityTypes.Camera },
                (LightweightEntity p) => { return false; },
                (LightweightEntity p) => { return true; },
                false,
                OnCameraSelectionChanged,
                false);

            // Preselects the first camera so that UpdateEntity adds camera actions by default;
            // with no cameras, SelectedEntry is left unset.
            if (this.CameraViewModel.Elements.Count > 0)
            {
                this.CameraViewModel.SelectedEntry = this.CameraViewModel.Elements[0];
            }

            // Profiles come only from the current branch, unlike the cameras, which come from all
            // branches.
            this.Users = new EntitySelectionListViewModel(
                alarm.InstallationID,
                rootServerId,
                EntitySelectionBranches.CurrentBranch,
                new List<EntityType>(EntityTypeLists.Profile),
                (LightweightEntity p) => { return false; },
                (LightweightEntity p) => { return true; },
                false,
                OnUserSelectionChanged,
                false);
        }

        private void OnCameraSelectionChanged()
        {

        }

        /// <summary>
        /// Recounts all entries from zero on each change, so the count cannot drift from the actual
        /// selection.
        /// </summary>
        private void OnUserSelectionChanged()
        {
            this.NumberOfSelectedProfiles = 0;

            foreach (EntitySelectionViewModel entitySelectionViewModel in this.Users.Elements)
            {
                if (entitySelectionViewModel.IsSelected)
                {
                    this.NumberOfSelectedProfiles++;
                }
            }
        }

        /// <summary message="Occurs when an item was selected" />
        /// <param name="model" message="Gets or sets the model" />
        public void OnSelectedChanged(ActivityTreeNodeViewModel model)
        {
            // This is a running counter: a check adds one, and any other state subtracts one. The
            // count stays correct only if each toggle is reported exactly once.
            if (model.IsChecked == true)
            {
                this.NumberOfEvents++;
            }
            else
            {
                this.NumberOfEvents--;
            }
        }

        /// <summary>
        /// Replaces the trigger and profile lists with the current selections, so unchecked items
        /// drop out.
        /// </summary>
        public void UpdateEntity()
        {
            ConfiguredAlarm.Name = this.Title;

            // start/stop triggers
            List<Int64> triggerEntities = new List<Int64>();
            // Only checked nodes become start triggers, stored by entity ID.
            foreach (EntityTreeNodeViewModel triggerModelEntities in AvailableTriggers.FindCheckedNodes())
            {
                triggerEntities.Add(triggerModelEntities.ID);
            }

            ConfiguredAlarm.StartTriggerIDs = triggerEntities;
            // Converts seconds to milliseconds, for example 60 becomes 60000; the multiplication
            // is done in int before the conversion to Int64.
            ConfiguredAlarm.Duration = Convert.ToInt64(this.AlarmDuration * 1000);
            ConfiguredAlarm.PopupMessage = this.AdditionalText;
            // When the pre-alarm is off, PreAlarm is 0 whatever PreAlarmDuration holds.
            if (this.UsePreAlarm)
            {
                ConfiguredAlarm.PreAlarm = Convert.ToInt64(this.PreAlarmDuration * 1000);
            }
            else
            {
                ConfiguredAlarm.PreAlarm = 0;
            }

            List<Int64> profiles = new List<Int64>();
            foreach (EntitySelectionViewModel model in this.Users.Elements)
            {
                if (model.IsSelected == true)
                {
                    profiles.Add(model.ID);
                }
            }

            ConfiguredAlarm.ProfileIDs = profiles;

            // set priority according to popup
            if (this.ShowAlarmPopup)
            {
                ConfiguredAlarm.Priority = 10;
            }
            else
            {
                ConfiguredAlarm.Priority = 190;
            }

            // The camera actions are added to the existing lists, so each call of UpdateEntity
            // with a camera selected appends another set.
            if (this.CameraViewModel.SelectedEntry != null)
            {
                ClientLayerAction clientLayerAction = new ClientLayerAction();
                clientLayerAction.CameraID = this.CameraViewModel.SelectedEntry.ID;
                ConfiguredAlarm.ClientLayerActions.Add(clientLayerAction);

                ClientAction clientAction = new ClientAction(this.CameraViewModel.SelectedEntry.ID, true, false);
                ConfiguredAlarm.ClientActions.Add(clientAction);

                // fetch action ids
                ServiceAction serviceActionStart = new ServiceAction();
                serviceActionStart.ServiceID = this.CameraViewModel.SelectedEntry.ID;

                ServiceAction serviceActionEnd = new ServiceAction();
                serviceActionEnd.ServiceID = this.CameraViewModel.SelectedEntry.ID;

                // Loads the selected camera as a heavyweight entity so that its child action
                // entities can be searched by type.
                MethodResult<HeavyweightEntity> tempResult = InstallationManager.GetInstance().GetInstallation(this.CameraViewModel.SelectedEntry.InstallationID).EntityAgent.GetHeavyweightEntitiesAsTree(this.CameraViewModel.SelectedEntry.ID, new List<int>(), 2);
                // If this lookup fails, the client actions above stay added but no service actions
                // are added.
                if (tempResult != null && tempResult.Result == Error.OK)
                {
                    // Find returns null when the child type is missing; then no service actions are added.
                    var startEntity = tempResult.ReturnValue.Children.Find(e => (Int64)e.Type == (Int64)EntityTypes.ClientActionStartMotionDetection);
                    var endEntity = tempResult.ReturnValue.Children.Find(e => (Int64)e.Type == (Int64)EntityTypes.ClientActionEndMotionDetectionRecording);

                    // Both children must exist; if either one is missing, neither the start action
                    // nor the end action is added.
                    if (startEntity != null && endEntity != null)
                    {
                        Int64 startAction = startEntity.ID;
                        Int64 endAction = endEntity.ID;

                        serviceActionStart.ActionID = startAction;
                        serviceActionEnd.ActionID = endAction;

                        ConfiguredAlarm.StartServiceActions.Add(serviceActionStart);
                        ConfiguredAlarm.EndServiceActions.Add(serviceActionEnd);
                    }
                }
            }
        }
    }
}
