/*
 * Lets a wizard edit one alarm and then writes the choices back into that same Alarm object. The
 * constructor finds the alarm's branch in its installation and uses it as the root for three
 * pickers: a trigger tree, a camera list and a profile list. The bindable properties hold the
 * plain settings, and two counters are worked out from the pickers on each read. Selection
 * callbacks from the pickers raise change notices for those counters. UpdateEntity must run last:
 * it turns the properties into alarm fields and, when a camera is chosen, into layer, client and
 * service actions.
 */
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic;
using SolneDor.Base;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.ListViewModels;
using SolneDor.Controls.ViewModels.TreeViews;

namespace SolneDor.ConfigurationUI.ViewModels.AlarmWizard
{
    public class AlarmWizardViewModel : INotifyPropertyChanged
    {
        #region fields

        /// <summary>
        /// The constructor stores the caller's own Alarm reference here, so UpdateEntity changes
        /// the object the caller passed in.
        /// </summary>
        public Alarm ConfiguredAlarm;
        private string _title;
        private string _additionalText;
        private bool _showAlarmPopup;
        private bool _showAdditionalText;
        private int _alarmDuration;
        private bool _usePreAlarm;
        private int _preAlarmDuration;

        #endregion

        #region properties

        public string Title
        {
            get { return _title; }
            set
            {
                if (value == _title) return;
                _title = value;
                OnPropertyChanged();
            }
        }

        public string AdditionalText
        {
            get { return _additionalText; }
            set
            {
                if (value == _additionalText) return;
                _additionalText = value;
                OnPropertyChanged();
            }
        }

        public EntitySelectionListViewModel CameraViewModel { get; }

        public TriggerTreeViewModel AvailableTriggers { get; }

        public EntitySelectionListViewModel Users { get; }

        /// <summary>
        /// Accepts every entity type, so neither the tree nor its root node leaves out any trigger.
        /// </summary>
        private bool IsValidTrigger(EntityType triggerType)
        {
            return true;
        }

        public bool AllProfileSelected
        {
            // True only when every user is selected, so an empty list also gives true because All
            // finds nothing to reject; while Users is null the result is false.
            get { return Users?.Elements.All(u => u.IsSelected) ?? false; }
            set
            {
                // The check compares against the computed getter, so setting true when every user
                // is already selected skips the loop and raises no notice.
                if (value == AllProfileSelected)
                {
                    return;
                }
                if (Users != null)
                {
                    foreach (var user in Users.Elements)
                    {
                        user.IsSelected = value;
                    }
                }
                OnPropertyChanged();
            }
        }

        public bool ShowAlarmPopup
        {
            get { return _showAlarmPopup; }
            set
            {
                if (value == _showAlarmPopup) return;
                _showAlarmPopup = value;
                OnPropertyChanged();
            }
        }

        public bool ShowAdditionalText
        {
            get { return _showAdditionalText; }
            set
            {
                if (value == _showAdditionalText) return;
                _showAdditionalText = value;
                OnPropertyChanged();
            }
        }

        public int AlarmDuration
        {
            get { return _alarmDuration; }
            set
            {
                if (value == _alarmDuration) return;
                _alarmDuration = value;
                OnPropertyChanged();
            }
        }

        public bool UsePreAlarm
        {
            get { return _usePreAlarm; }
            set
            {
                if (value == _usePreAlarm) return;
                _usePreAlarm = value;
                OnPropertyChanged();
            }
        }

        public int PreAlarmDuration
        {
            get { return _preAlarmDuration; }
            set
            {
                if (value == _preAlarmDuration) return;
                _preAlarmDuration = value;
                OnPropertyChanged();
            }
        }

        public int NumberOfEvents
        {
            get
            {
                // Worked out afresh on each read by gathering the checked tree nodes;
                // OnSelectedChanged raises its change notice because it has no field of its own.
                return AvailableTriggers.FindCheckedNodes().Count;
            }
        }

        public int NumberOfSelectedProfiles
        {
            // Counted on each read from the profile list; OnUserSelectionChanged raises its notice
            // whenever the list reports a change.
            get { return Users.Elements.Count(i => i.IsSelected); }
        }
        #endregion

        public AlarmWizardViewModel(Alarm alarm)
        {
            IInstallationFacade configuredInstallation =
                InstallationManager.GetInstance().GetInstallation(alarm.InstallationID);
            // The branch ID of the alarm's lightweight entity is the shared root used for the
            // trigger node, the camera list and the profile list.
            long alarmParent = configuredInstallation.EntityAgent.GetLightweightEntity(alarm.ID).GetBranchID();
            ConfiguredAlarm = alarm;
            // Defaults are a duration of 60 and a pre-alarm of 0; UpdateEntity writes a pre-alarm
            // of 0 anyway while UsePreAlarm is false.
            AlarmDuration = 60;
            PreAlarmDuration = 0;

            Title = ConfiguredAlarm.Name;
            AllProfileSelected = false;
            AvailableTriggers = new TriggerTreeViewModel(true, false, IsValidTrigger);
            // One root node bound to the alarm's branch; its selection changes go to
            // OnSelectedChanged so NumberOfEvents stays current, and it starts expanded.
            TriggerTreeNodeViewModel backgroundEventNode = new TriggerTreeNodeViewModel(AvailableTriggers, false, OnSelectedChanged, IsValidTrigger);
            backgroundEventNode.SetModel(
                InstallationManager.GetInstance().GetInstallation(alarm.InstallationID).EntityAgent.GetLightweightEntity(
                    alarmParent));
            backgroundEventNode.IsExpanded = true;
            AvailableTriggers.Roots.Add(backgroundEventNode);

            //Set VM properties
            CameraViewModel = new EntitySelectionListViewModel(
                configuredInstallation.EntityAgent,
                alarmParent,
                EntitySelectionBranches.Camera,
                new global::System.Collections.Generic.List<EntityType> { EntityType.VideoSource },
                x => false,
                x => true,
                showSite: false,
                dataChangedAction: OnCameraSelectionChanged);
            // The first camera is chosen up front, so UpdateEntity adds camera actions unless the
            // user clears the choice; with no cameras nothing is chosen.
            if (CameraViewModel.Elements.Count > 0)
            {
                CameraViewModel.SelectedEntry = CameraViewModel.Elements[0];
            }

            Users = new EntitySelectionListViewModel(
                configuredInstallation.EntityAgent,
                alarmParent,
                EntitySelectionBranches.Profile,
                new global::System.Collections.Generic.List<EntityType>(EntityTypeLists.Profile),
                x => false,
                x => true,
                showSite: false,
                dataChangedAction: OnUserSelectionChanged);
        }

        #region methods

        private void OnCameraSelectionChanged()
        {
        }

        private void OnUserSelectionChanged()
        {
            // Both properties are worked out from the list, so their notices have to be raised
            // here by name.
            OnPropertyChanged("NumberOfSelectedProfiles");
            OnPropertyChanged("AllProfileSelected");
        }

        public void OnSelectedChanged(ActivityTreeNodeViewModel model)
        {
            OnPropertyChanged("NumberOfEvents");
        }

        #endregion

        #region UpdateEntity

        /// <summary>
        /// Each call appends camera actions to the alarm's lists without clearing them, so calling
        /// it twice adds the same camera actions again.
        /// </summary>
        public void UpdateEntity()
        {
            ConfiguredAlarm.Name = Title;
            ConfiguredAlarm.StartTriggerIDs = AvailableTriggers.FindCheckedNodes().Select(i => i.ID).ToList();
            // The duration is multiplied by 1000 in int arithmetic before the conversion, so the
            // default 60 becomes 60000.
            ConfiguredAlarm.Duration = global::System.Convert.ToInt64(AlarmDuration * 1000);
            ConfiguredAlarm.PopupMessage = AdditionalText;
            // Written only when the pre-alarm is on: a PreAlarmDuration of 5 gives 5000, and if
            // UsePreAlarm is false the result is 0 whatever the duration.
            ConfiguredAlarm.PreAlarm = UsePreAlarm ? global::System.Convert.ToInt64(PreAlarmDuration * 1000) : 0;
            ConfiguredAlarm.ProfileIDs = Users.Elements.Where(i => i.IsSelected).Select(i => i.ID).ToList();
            // A popup sets priority 10; otherwise it is 190.
            ConfiguredAlarm.Priority = ShowAlarmPopup ? 10 : 190;

            // The layer and client actions are added before the camera tree is looked up, so they
            // stay on the alarm even if that lookup fails.
            if (CameraViewModel.SelectedEntry != null)
            {
                ClientLayerAction camera = new ClientLayerAction {CameraID = CameraViewModel.SelectedEntry.ID};
                ConfiguredAlarm.ClientLayerActions.Add(camera);
                ClientAction clientAction = new ClientAction(CameraViewModel.SelectedEntry.ID, true, false);
                ConfiguredAlarm.ClientActions.Add(clientAction);
                // Two separate ServiceAction objects with the same ServiceID, so the start and end
                // lists never share one instance.
                ServiceAction serviceAction = new ServiceAction { ServiceID = CameraViewModel.SelectedEntry.ID };
                ServiceAction channelServiceAction = new ServiceAction { ServiceID = CameraViewModel.SelectedEntry.ID };
                // Loads the camera with its children from the camera's own installation, so that
                // the live and playback services can be found among its children.
                MethodResult<HeavyweightEntity> cameraTreeResult =
                    InstallationManager.GetInstance()
                        .GetInstallation(CameraViewModel.SelectedEntry.InstallationID)
                        .EntityAgent.GetHeavyweightEntitiesAsTree(CameraViewModel.SelectedEntry.ID, new global::System.Collections.Generic.List<int>(), 2);
                if (cameraTreeResult != null && cameraTreeResult.Result == Error.OK)
                {
                    // Find returns null when the camera lacks either service; that action is then
                    // skipped.
                    HeavyweightEntity liveEntity = cameraTreeResult.ReturnValue.Children.Find(e => e.Type == EntityType.LiveChannelService);
                    HeavyweightEntity playbackEntity = cameraTreeResult.ReturnValue.Children.Find(e => e.Type == EntityType.InstantReplayChannelService);
                    if (liveEntity != null)
                    {
                        long liveID = liveEntity.ID;
                        // The live channel service becomes a start action and the instant replay
                        // service an end action.
                        serviceAction.ActionID = liveID;
                        ConfiguredAlarm.StartServiceActions.Add(serviceAction);
                    }
                    if (playbackEntity != null)
                    {
                        long playbackID = playbackEntity.ID;
                        channelServiceAction.ActionID = playbackID;
                        ConfiguredAlarm.EndServiceActions.Add(channelServiceAction);
                    }
                }
            }
        }
        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
