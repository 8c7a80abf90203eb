/*
 * A WPF view model for the alarm server configuration page, which edits an Alarm entity's
 * pre-alarm time and its lists of start and end actions. UpdateViewModel must run first: it builds
 * the commands, converts the pre-alarm value and fills the action collections from the entity.
 * UpdateEntity writes them back. The select commands open a modal chooser over a lazily built
 * action tree, and each change to either collection runs ActionsChanged. ActionsChanged flags the
 * page as changed and publishes the video sources implied by the start actions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels.TreeViews;
using CommandAction=SolneDor.BusinessLogic.LightweightEntity;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    public class AlarmServerConfigPageViewModel : ConfigPageViewModel
    {
        #region binding properties

        /// <summary>
        /// The change callback is the same OnPagePropertyChanged that ActionsChanged calls, so
        /// editing the pre-alarm value and editing either action list are reported to the page the
        /// same way.
        /// </summary>
        public static readonly DependencyProperty PreAlarmProperty =
          DependencyProperty.Register("PreAlarm", typeof(long), typeof(AlarmServerConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Held in seconds: UpdateViewModel divides the entity's value by 1000 and UpdateEntity
        /// multiplies by 1000. A stored 5000 shows as 5, and an entered 7 is saved as 7000. Because
        /// the division is integer, a stored 1500 shows as 1 and is saved back as 1000.
        /// </summary>
        public long PreAlarm
        {
            get
            {
                return (long)GetValue(PreAlarmProperty);
            }
            set
            {
                SetValue(PreAlarmProperty, value);
            }
        }

        /// <summary>
        /// Both hide flags are readonly and initialised to false, so every tree and root node built
        /// below is created with sub-branches shown.
        /// </summary>
        private readonly bool _hideSubBranchesInAvailableStartActions = false;
        private ActionTreeViewModel _availableStartActions;
        private readonly bool _hideSubBranchesInAvailableEndActions = false;
        private ActionTreeViewModel _availableEndActionsProperty;

        /// <summary>
        /// Called by ActionsChanged whenever either action list changes. It receives the logical
        /// parents of the start actions whose type is SendRecordingFromVideoInput.
        /// </summary>
        public System.Action<List<LightweightEntity>> OnAvailableVideoSourcesChange;

        #region commands

        private RelayCommand _selectStartActions;
        private RelayCommand _selectEndActions;

        public RelayCommand SelectStartActions
        {
            get { return _selectStartActions; }
            private set
            {
                if (Equals(_selectStartActions, value))
                    return;
                _selectStartActions = value;
                RaisePropertyChanged("SelectStartActions");
            }
        }

        public RelayCommand SelectEndActions
        {
            get { return _selectEndActions; }
            private set
            {
                if (Equals(_selectEndActions, value))
                    return;
                _selectEndActions = value;
                RaisePropertyChanged("SelectEndActions");
            }
        }
        #endregion

        /// <summary>
        /// Built on first use and then kept, so a selection dialog opened again reuses the same
        /// tree. It has one expanded root: the lightweight entity for this layer's branch in the
        /// layer's installation. Children are filled by TreeLoadingLogic.FillNodesWithChildren, and
        /// IsValidStartAction is passed in as the filter.
        /// </summary>
        private ActionTreeViewModel AvailableStartActions
        {
            get
            {
                if (_availableStartActions == null)
                {
                    _availableStartActions = new ActionTreeViewModel(true, _hideSubBranchesInAvailableStartActions, IsValidStartAction);
                    ActionTreeNodeViewModel availableRootActivities = new ActionTreeNodeViewModel(_availableStartActions, _hideSubBranchesInAvailableStartActions, IsValidStartAction);
                    availableRootActivities.SetModel(InstallationManager.GetInstance().GetInstallation(LayerLightweightEntity.InstallationID).EntityAgent.GetLightweightEntity(LayerLightweightEntity.GetBranchID()),
                      TreeLoadingLogic.FillNodesWithChildren, TreeVisibilityLogic.ShowCommands);
                    availableRootActivities.IsExpanded = true;
                    _availableStartActions.Roots.Add((ActionTreeNodeViewModel)availableRootActivities);
                }
                return _availableStartActions;
            }
        }

        /// <summary>
        /// Mirrors AvailableStartActions, but filters with IsValidEndAction.
        /// </summary>
        public ActionTreeViewModel AvailableEndActions
        {
            get
            {
                if (_availableEndActionsProperty == null)
                {
                    _availableEndActionsProperty = new ActionTreeViewModel(true, _hideSubBranchesInAvailableEndActions, IsValidEndAction);
                    ActionTreeNodeViewModel availableRootActivities = new ActionTreeNodeViewModel(_availableEndActionsProperty, _hideSubBranchesInAvailableEndActions, IsValidEndAction);
                    availableRootActivities.SetModel(InstallationManager.GetInstance().GetInstallation(LayerLightweightEntity.InstallationID).EntityAgent.GetLightweightEntity(LayerLightweightEntity.GetBranchID()),
                      TreeLoadingLogic.FillNodesWithChildren, TreeVisibilityLogic.ShowCommands);
                    availableRootActivities.IsExpanded = true;
                    _availableEndActionsProperty.Roots.Add((ActionTreeNodeViewModel)availableRootActivities);
                }
                return _availableEndActionsProperty;
            }
        }

        /// <summary>
        /// Each tuple pairs a command action (Item1) with its logical parent (Item2). UpdateEntity
        /// saves each pair as ServiceAction(parent ID, action ID).
        /// </summary>
        public ObservableCollection<Tuple<CommandAction, CommandAction>> StartActions
        {
            get { return _startActions; }
            private set
            {
                if (Equals(_startActions, value))
                    return;
                _startActions = value;
                RaisePropertyChanged("StartActions");
            }
        }
        public ObservableCollection<Tuple<CommandAction, CommandAction>> EndActions
        {
            get { return _endActions; }
            private set
            {
                if (Equals(_endActions, value))
                    return;
                _endActions = value;
                RaisePropertyChanged("EndActions");
            }
        }
        private ObservableCollection<Tuple<CommandAction, CommandAction>> _startActions;
        private ObservableCollection<Tuple<CommandAction, CommandAction>> _endActions;

        /// <summary>
        /// Subscribed only after UpdateViewModel has filled both collections, so loading raises no
        /// change. Clear followed by Adds in the select dialogs runs this once per event.
        /// </summary>
        private void ActionsChanged(Object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPagePropertyChanged(this, new System.Windows.DependencyPropertyChangedEventArgs());

            if (OnAvailableVideoSourcesChange != null)
            {
                // Only StartActions is scanned, even when the change came from EndActions, because
                // recording sources come only from start actions.
                List<LightweightEntity> availableVideoSources = new List<LightweightEntity>();
                foreach (Tuple<CommandAction, CommandAction> startAction in StartActions)
                    if (startAction.Item1.Type.Equals(EntityType.EntityTypeSendRecordingFromVideoInputCommand))
                        availableVideoSources.Add(startAction.Item2);

                OnAvailableVideoSourcesChange.Invoke(availableVideoSources);
            }
        }
        #endregion

        /// <summary>
        /// IgnoreModified is set around the caption assignment in the same way UpdateViewModel sets
        /// it around loading.
        /// </summary>
        public AlarmServerConfigPageViewModel()
        {
            IgnoreModified = true;
            PageCaption = Resource1.Configuration_Alarm_Server;
            IgnoreModified = false;
        }

        /// <summary>
        /// Only trees that were actually built are disposed. A page whose dialogs were never opened
        /// has both fields still null.
        /// </summary>
        public override void Dispose()
        {
           if(_availableStartActions != null) _availableStartActions.Dispose();
           if(_availableEndActionsProperty != null) _availableEndActionsProperty.Dispose();
        }


        /// <summary>
        /// Compares exact types with Equals, not IsEqualOrSubtypeOf. It decides which commands the
        /// start-action tree offers.
        /// </summary>
        private bool IsValidStartAction(EntityType actionType)
        {
            return
                !actionType.Equals(EntityType.EntityTypeScriptCommand) &&
                !actionType.Equals(EntityType.EntityTypeFlowCommand) &&
                !actionType.Equals(EntityType.EntityTypeStopRecordCommand);
        }


        /// <summary>
        /// Stricter than the start filter. SendRecordingFromVideoInput and the poll commands are
        /// also excluded. StopRecord is excluded because UpdateEntity adds a stop for each
        /// recording start by itself.
        /// </summary>
        private bool IsValidEndAction(EntityType actionType)
        {
            return
                !actionType.Equals(EntityType.EntityTypeScriptCommand) &&
                !actionType.Equals(EntityType.EntityTypeFlowCommand) &&
                !actionType.Equals(EntityType.EntityTypeSendRecordingFromVideoInputCommand) &&
                !actionType.Equals(EntityType.EntityTypeStopRecordCommand) &&
                !actionType.Equals(EntityType.EntityTypeStartPollCommand) &&
                !actionType.Equals(EntityType.EntityTypeStopPollCommand);
        }


        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified = false)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);
            IgnoreModified = true;

            // The commands are recreated on every update. Their setters raise PropertyChanged only
            // when the instance differs, and a new instance always differs.
            SelectStartActions = new RelayCommand(obj =>
                {
                    DoSelectStartActions();
                });
            SelectEndActions = new RelayCommand(obj =>
                {
                    DoSelectEndActions();
                });

            PreAlarm = ((Alarm)LayerHeavyweightEntity).PreAlarm / 1000;

            StartActions = new ObservableCollection<Tuple<CommandAction, CommandAction>>();
            // Actions whose ID does not resolve, or that have no logical parent, are dropped. Flow
            // and script actions, including their subtypes, are left out of the list but remain on
            // the entity: CanRemove keeps them when saving.
            foreach (long actionID in ((Alarm)LayerHeavyweightEntity).StartServiceActions.ConvertAll((ServiceAction sa) => sa.ActionID))
            {
                CommandAction action = EntityAgent.GetLightweightEntity(actionID);
                LightweightEntity parent = action != null ? action.GetLogicalParent() : null;
                if (action != null && parent != null && !action.IsEqualOrSubtypeOf(EntityType.EntityTypeFlowCommand) && !action.IsEqualOrSubtypeOf(EntityType.EntityTypeScriptCommand))
                    StartActions.Add(new Tuple<CommandAction, CommandAction>(action, parent));
            }
            EndActions = new ObservableCollection<Tuple<CommandAction, CommandAction>>();
            foreach (long actionID in ((Alarm)LayerHeavyweightEntity).EndServiceActions.ConvertAll((ServiceAction sa) => sa.ActionID))
            {
                CommandAction action = EntityAgent.GetLightweightEntity(actionID);
                LightweightEntity parent = action != null ? action.GetLogicalParent() : null;
                // StopRecord actions are also hidden here. UpdateEntity derives them from the
                // recording start actions, so listing them would let them be saved twice.
                if (action != null && parent != null && !action.IsEqualOrSubtypeOf(EntityType.EntityTypeStopRecordCommand) && !action.IsEqualOrSubtypeOf(EntityType.EntityTypeFlowCommand) && !action.IsEqualOrSubtypeOf(EntityType.EntityTypeScriptCommand))
                    EndActions.Add(new Tuple<CommandAction, CommandAction>(action, parent));
            }

            // The handlers are attached to the new collection instances. Collections replaced by
            // an earlier update are no longer used by this page.
            StartActions.CollectionChanged += ActionsChanged;
            EndActions.CollectionChanged += ActionsChanged;

            IgnoreModified = false;
        }
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            ((Alarm)LayerHeavyweightEntity).PreAlarm = PreAlarm * 1000;
            ((Alarm)LayerHeavyweightEntity).AlarmFPS = -1;

            ((Alarm)LayerHeavyweightEntity).StartServiceActions.RemoveAll(CanRemove);
            ((Alarm)LayerHeavyweightEntity).EndServiceActions.RemoveAll(CanRemove);

            // Runs after the RemoveAll calls, so the lists are rebuilt from StartActions and
            // EndActions on top of whichever flow and script entries survived.
            foreach (Tuple<CommandAction, CommandAction> action in StartActions)
            {
                ((Alarm)LayerHeavyweightEntity).StartServiceActions.Add(new ServiceAction(action.Item2.ID, action.Item1.ID));
                // A recording start also adds an end action: the first StopRecord child of the
                // same parent. For example, starting recording on a video input stops that input's
                // recording when the alarm ends.
                if (action.Item1.Type.Equals(EntityType.EntityTypeSendRecordingFromVideoInputCommand))
                {
                    LightweightEntity stopCameraRecording = action.Item2.GetLogicalChildren().Find(c => c.Type.Equals(EntityType.EntityTypeStopRecordCommand));
                    ((Alarm)LayerHeavyweightEntity).EndServiceActions.Add(new ServiceAction(action.Item2.ID, stopCameraRecording.ID));
                }
            }
            foreach (Tuple<CommandAction, CommandAction> action in EndActions)
            {
                ((Alarm)LayerHeavyweightEntity).EndServiceActions.Add(new ServiceAction(action.Item2.ID, action.Item1.ID));
            }
        }

        /// <summary>
        /// Returns false only for actions that resolve to exactly Flow or Script type. Those stay
        /// on the entity because this page does not edit them. IDs that do not resolve return true
        /// and are removed.
        /// </summary>
        private bool CanRemove(ServiceAction serviceaction)
        {
            CommandAction action = InstallationManager.GetInstance().GetInstallation(LayerHeavyweightEntity.InstallationID).EntityAgent.GetLightweightEntity(serviceaction.ActionID);
            if (action != null)
                return !action.Type.Equals(EntityType.EntityTypeFlowCommand) && !action.Type.Equals(EntityType.EntityTypeScriptCommand);
            return true;
        }

        /// <summary>
        /// Seeds the chooser with the current commands (Item1 only). A dialog result of false or
        /// null leaves StartActions unchanged.
        /// </summary>
        private void DoSelectStartActions()
        {
            List<CommandAction> selectedActions = new List<CommandAction>();
            foreach (Tuple<CommandAction, CommandAction> actionPair in StartActions)
                selectedActions.Add(actionPair.Item1);

            ActivityChoiceViewModel activityChoiceViewModel = new ActivityChoiceViewModel(ConfigLayerViewModel, AvailableStartActions);
            activityChoiceViewModel.SetSelectedActivities(selectedActions);
            ActivityChoiceWindow activityChoiceWindow = new ActivityChoiceWindow();
            activityChoiceWindow.DataContext = activityChoiceViewModel;
            activityChoiceWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            bool? dialogResult = activityChoiceWindow.ShowDialog();

            if (dialogResult.HasValue && dialogResult.Value == true)
            {
                // The collection is replaced in place rather than reassigned, so the
                // CollectionChanged subscription made in UpdateViewModel stays attached.
                StartActions.Clear();
                foreach (Tuple<CommandAction, CommandAction> item in activityChoiceViewModel.GetSelectedActivities())
                {
                    StartActions.Add(item);
                }
            }
        }

        /// <summary>
        /// Same flow as DoSelectStartActions, using the end-action tree and EndActions.
        /// </summary>
        private void DoSelectEndActions()
        {
            List<CommandAction> selectedActions = new List<CommandAction>();
            foreach (Tuple<CommandAction, CommandAction> actionPair in EndActions)
                selectedActions.Add(actionPair.Item1);

            ActivityChoiceViewModel activityChoiceViewModel = new ActivityChoiceViewModel(ConfigLayerViewModel, AvailableEndActions);
            activityChoiceViewModel.SetSelectedActivities(selectedActions);
            ActivityChoiceWindow activityChoiceWindow = new ActivityChoiceWindow();
            activityChoiceWindow.DataContext = activityChoiceViewModel;
            activityChoiceWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            bool? dialogResult = activityChoiceWindow.ShowDialog();

            if (dialogResult.HasValue && dialogResult.Value == true)
            {
                // Cleared in place for the same reason as StartActions, so the change handler
                // keeps firing.
                EndActions.Clear();
                foreach (Tuple<CommandAction, CommandAction> item in activityChoiceViewModel.GetSelectedActivities())
                {
                    EndActions.Add(item);
                }
            }
        }
    }
}
