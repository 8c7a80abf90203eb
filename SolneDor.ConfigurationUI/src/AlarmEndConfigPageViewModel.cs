/*
 * Loads an Alarm's end settings into bindable properties and writes them back. It handles the end
 * duration, the end-trigger list and the local buttons that end this alarm. UpdateViewModel
 * creates the SelectTriggers command and the Triggers and Buttons collections. It has to run
 * before the command is used or UpdateEntity is called. Triggers are chosen in a modal dialog
 * built on a lazily created tree filtered by IsValidTrigger. Changes to Duration and to the
 * Triggers collection both reach OnPagePropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels.TreeViews;
using SolneDor.Base;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    public class AlarmEndConfigPageViewModel : ConfigPageViewModel
    {
        #region Dependencyproperties

        /// <summary>
        /// The page holds Duration in seconds while the Alarm stores milliseconds: UpdateViewModel
        /// divides by 1000 and UpdateEntity multiplies by 1000.
        /// </summary>
        public static readonly DependencyProperty DurationProperty = DependencyProperty.Register("Duration", typeof(long),
            typeof(AlarmEndConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        public long Duration
        {
            get { return (long)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }

        #endregion

        #region RelayCommands

        /// <summary>
        /// Passed unchanged to both the tree and its root node, together with the IsValidTrigger
        /// filter.
        /// </summary>
        private readonly bool _hideSubBranchesInAvailableTriggers;

        private TriggerTreeViewModel _availableTriggersProperty;
        private RelayCommand _selectTriggers;

        public RelayCommand SelectTriggers
        {
            get { return _selectTriggers; }
            private set
            {
                if (Equals(_selectTriggers, value))
                {
                    return;
                }
                _selectTriggers = value;
                RaisePropertyChanged("SelectTriggers");
            }
        }
        #endregion

        public TriggerTreeViewModel AvailableTriggers
        {
            get
            {
                if (_availableTriggersProperty == null)
                {
                    // Built only on first access. The root is the layer's branch entity, loaded
                    // lazily and showing visible nodes only. Dispose releases the tree only if it
                    // was built.
                    _availableTriggersProperty = new TriggerTreeViewModel(true, _hideSubBranchesInAvailableTriggers, IsValidTrigger);
                    TriggerTreeNodeViewModel root = new TriggerTreeNodeViewModel(_availableTriggersProperty, _hideSubBranchesInAvailableTriggers, IsValidTrigger);
                    root.SetModel(InstallationManager.GetInstance().GetInstallation(LayerLightweightEntity.InstallationID).EntityAgent.GetLightweightEntity(LayerLightweightEntity.GetBranchID()),
                        TreeLoadingLogic.Lazy, TreeVisibilityLogic.VisibleOnly);
                    root.IsExpanded = true;

                    _availableTriggersProperty.Roots.Add(root);
                }

                return _availableTriggersProperty;
            }
        }

        private ObservableCollection<Tuple<LightweightEntity, LightweightEntity>> _triggers;

        public ObservableCollection<Tuple<LightweightEntity, LightweightEntity>> Triggers
        {
            get
            {
                return _triggers;
            }
            private set
            {
                if (Equals(_triggers, value))
                {
                    return;
                }
                _triggers = value;
                RaisePropertyChanged("Triggers");
            }
        }


        /// <summary>
        /// Any add, remove or clear on Triggers is reported as a page change, with empty event
        /// arguments.
        /// </summary>
        private void TriggersChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPagePropertyChanged(this, new DependencyPropertyChangedEventArgs());
        }

        private ObservableCollection<LightweightEntity> _buttons;

        public ObservableCollection<LightweightEntity> Buttons
        {
            get
            {
                return _buttons;
            }
            private set
            {
                if (Equals(_buttons, value))
                {
                    return;
                }
                _buttons = value;
                RaisePropertyChanged("Buttons");
            }
        }

        public AlarmEndConfigPageViewModel()
        {
            IgnoreModified = true;
            PageCaption = Resource1.Configuration_Alarm_End;
            IgnoreModified = false;
        }

        public override void Dispose()
        {
            if (_availableTriggersProperty != null)
            {
                _availableTriggersProperty.Dispose();
            }
        }

        /// <summary>
        /// Rejects alarm, alarm start and end, button trigger, hotkey, sequence and key-sequence
        /// types, and accepts every other type. For example, HOTKEY gives false, so hotkeys are not
        /// offered in the tree.
        /// </summary>
        private bool IsValidTrigger(EntityType triggerType)
        {
            return !(triggerType.Equals(EntityType.ALARM) || triggerType.Equals(EntityType.ALARM_END) ||
                     triggerType.Equals(EntityType.ALARM_START) || triggerType.Equals(EntityType.BUTTON_TRIGGER) ||
                     triggerType.Equals(EntityType.HOTKEY) || triggerType.Equals(EntityType.SEQUENCE) ||
                     triggerType.Equals(EntityType.KEYSEQUENCE));
        }

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);

            // IgnoreModified stays true until the end of this method, so every assignment and
            // collection add made while loading happens under it.
            IgnoreModified = true;
            SelectTriggers = new RelayCommand(obj => DoSelectTriggers());

            // Integer division drops the remainder: 30000 ms gives 30, and 1500 ms gives 1, which
            // UpdateEntity writes back as 1000.
            Duration = ((Alarm)LayerHeavyweightEntity).Duration / 1000;

            Triggers = new ObservableCollection<Tuple<LightweightEntity, LightweightEntity>>();
            // The handler is attached before InitTriggers, so the stored triggers added there also
            // raise CollectionChanged.
            Triggers.CollectionChanged += TriggersChanged;

            InitTriggers();

            Buttons = new ObservableCollection<LightweightEntity>();
            // Buttons come from two queries: lightweight buttons in this branch and heavyweight
            // buttons of type BUTTON. A heavyweight button is listed only if it is LOCAL, its
            // EndAlarmID equals this alarm's ID, and a lightweight entry with the same
            // installation and ID exists in the branch. If the heavyweight query does not return
            // OK, Buttons stays empty.
            List<LightweightEntity> entitiesByType = InstallationManager.GetInstance().GetInstallation(LayerHeavyweightEntity.InstallationID).EntityAgent.GetLightweightEntitiesByTypeInBranch(EntityType.BUTTON, LayerLightweightEntity.GetBranchID());
            MethodResult<List<Button>> button = InstallationManager.GetInstance().GetInstallation(LayerHeavyweightEntity.InstallationID).EntityAgent.GetHeavyweightEntitiesByType<Button>(EntityType.BUTTON);
            if (button.Result == Error.OK)
            {
                List<Button> allButtons = button.ReturnValue;
                // Sorting by name first makes Buttons appear in alphabetical order.
                allButtons.Sort((Button entry1, Button entry2) => string.Compare(entry1.Name, entry2.Name));

                foreach (Button allButton in allButtons)
                {
                    LightweightEntity button2 = entitiesByType.Find((LightweightEntity b) => b.InstallationID.Equals(allButton.InstallationID) && b.ID == allButton.ID);
                    if (allButton.ButtonType.Equals(ButtonType.LOCAL) && allButton.EndAlarmID == LayerHeavyweightEntity.ID && button2 != null)
                    {
                        Buttons.Add(button2);
                    }
                }
            }
            IgnoreModified = false;
        }

        /// <summary>
        /// Clears EndTriggerIDs and rebuilds it from Item1 of each entry in Triggers, in list
        /// order. Item2, the logical parent, is not stored.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            ((Alarm)LayerHeavyweightEntity).Duration = Duration * 1000;
            ((Alarm)LayerHeavyweightEntity).EndTriggerIDs.Clear();

            foreach (Tuple<LightweightEntity, LightweightEntity> trigger in Triggers)
            {
                ((Alarm)LayerHeavyweightEntity).EndTriggerIDs.Add(trigger.Item1.ID);
            }
        }

        /// <summary>
        /// Each stored ID is skipped if it cannot be resolved, has no logical parent, or is a
        /// button or button subtype. Because UpdateEntity clears and rebuilds EndTriggerIDs from
        /// Triggers, an ID skipped here is left out of the list that UpdateEntity writes.
        /// </summary>
        private void InitTriggers()
        {
            foreach (long triggerId in ((Alarm)LayerHeavyweightEntity).EndTriggerIDs)
            {
                LightweightEntity trigger = EntityAgent.GetLightweightEntity(triggerId);
                LightweightEntity cameraOrLocation = trigger?.GetLogicalParent();

                if (trigger != null && cameraOrLocation != null &&
                    !trigger.IsEqualOrSubtypeOf(EntityType.BUTTON))
                {
                    Triggers.Add(new Tuple<LightweightEntity, LightweightEntity>(trigger, cameraOrLocation));
                }
            }
        }

        private void DoSelectTriggers()
        {
            // The current triggers are passed to the dialog so they start out selected.
            List<LightweightEntity> chosenActivities = new List<LightweightEntity>();
            foreach (Tuple<LightweightEntity, LightweightEntity> trigger in Triggers)
            {
                chosenActivities.Add(trigger.Item1);
            }

            ActivityChoiceViewModel choiceViewModel = new ActivityChoiceViewModel(ConfigLayerViewModel, AvailableTriggers);
            choiceViewModel.SetSelectedActivities(chosenActivities);

            ActivityChoiceWindow choice = new ActivityChoiceWindow
            {
                DataContext = choiceViewModel,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };

            // Only an explicit true result replaces Triggers. A false or null result, such as a
            // cancelled or closed dialog, leaves Triggers unchanged.
            bool? result = choice.ShowDialog();
            if (result != null && (bool)result)
            {
                // Clear and each Add fire CollectionChanged separately, so OnPagePropertyChanged
                // runs once per step.
                Triggers.Clear();
                foreach (Tuple<LightweightEntity, LightweightEntity> camera in choiceViewModel.GetSelectedActivities())
                {
                    Triggers.Add(camera);
                }
            }
        }
    }
}
