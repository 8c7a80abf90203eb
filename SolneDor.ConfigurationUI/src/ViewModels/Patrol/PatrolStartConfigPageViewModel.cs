/*
 * Edits which entities start a patrol, in the same way the end page handles stopping it.
 * UpdateViewModel creates the SelectTriggers command and fills Triggers from the patrol's
 * StartTriggerIDs as (trigger, logical parent) pairs. The command opens an activity-choice dialog
 * over the lazily built AvailableTriggers tree and replaces the list on OK, and UpdateEntity
 * writes the IDs back. Changes to Triggers reach the page through TriggersChanged, and
 * UpdateViewModel must run before the command or UpdateEntity.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels.TreeViews;
using SolneDor.TextResources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;

namespace SolneDor.ConfigurationUI.ViewModels.Patrol
{
    public class PatrolStartConfigPageViewModel : ConfigPageViewModel
    {
        #region Fields

        // Determine with which trigger the patrol will be started
        private RelayCommand _selectTriggers;
        /// <summary>
        /// Holds false, its default, because no constructor here assigns it. It is passed to both
        /// the tree and its root node.
        /// </summary>
        private readonly bool _hideSubBranchesInAvailableTriggers;

        #region AvailableTriggers

        private TriggerTreeViewModel _availableTriggersProperty;

        #endregion AvailableTriggers

        #region Triggers

        /// <summary>
        /// Pairs of (trigger entity, logical parent); UpdateEntity keeps only Item1's ID.
        /// </summary>
        private ObservableCollection<Tuple<LightweightEntity, LightweightEntity>> _triggers;

        #endregion Triggers
        #endregion Fields        

        #region Properties
        public RelayCommand SelectTriggers
        {
            get
            {
                return _selectTriggers;
            }
            private set
            {
                // Skips the change notification when the same command instance is assigned again.
                if (Equals(_selectTriggers, value))
                {
                    return;
                }
                _selectTriggers = value;
                RaisePropertyChanged("SelectTriggers");
            }
        }

        #region AvailableTriggers

        public TriggerTreeViewModel AvailableTriggers
        {
            get
            {
                if (_availableTriggersProperty == null)
                {
                    // Created on first read and kept for later dialogs. Reading it needs
                    // LayerLightweightEntity, so it belongs after the page update.
                    _availableTriggersProperty = new TriggerTreeViewModel(true, _hideSubBranchesInAvailableTriggers, IsValidTrigger);

                    var rootViewModel = new TriggerTreeNodeViewModel(_availableTriggersProperty, _hideSubBranchesInAvailableTriggers, IsValidTrigger);

                    // The root node is the layer's branch entity, looked up through the entity
                    // agent of the layer's installation. It is set up with NoLoadingLogic and
                    // BranchAlwaysVisible and then expanded.
                    rootViewModel.SetModel(
                        InstallationManager.GetInstance().GetInstallation(
                            this.LayerLightweightEntity.InstallationID).EntityAgent
                        .GetLightweightEntity(
                            this.LayerLightweightEntity.GetBranchID()),
                        TreeLoadingLogic.NoLoadingLogic,
                        TreeVisibilityLogic.BranchAlwaysVisible);
                    rootViewModel.IsExpanded = true;

                    _availableTriggersProperty.Roots.Add(rootViewModel);
                }
                return _availableTriggersProperty;
            }
        }

        #endregion AvailableTriggers

        #region Triggers

        public ObservableCollection<Tuple<LightweightEntity, LightweightEntity>> Triggers
        {
            get
            {
                return this._triggers;
            }

            private set
            {
                if (object.Equals(this._triggers, value))
                {
                    return;
                }

                this._triggers = value;
                this.RaisePropertyChanged("Triggers");
            }
        }

        private void TriggersChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Reports every add, remove or clear on Triggers as a page property change.
            OnPagePropertyChanged(this, new DependencyPropertyChangedEventArgs());
        }

        #endregion Triggers
        #endregion Properties

        #region Init

        public PatrolStartConfigPageViewModel() : base()
        {
            this.IgnoreModified = true;

            this.PageCaption = Resource1.Configuration_Alarm_Start;

            this.IgnoreModified = false;
        }

        public override void Dispose()
        {
            // Null unless AvailableTriggers was read; the tree is disposed before the base class.
            if (this._availableTriggersProperty != null)
            {
                this._availableTriggersProperty.Dispose();
            }
            base.Dispose();
        }

        #endregion Init

        #region AvailableTriggers

        private bool IsValidTrigger(EntityType triggerType)
        {
            // False for pan, tilt, zoom, relay out, relay in and both access point types, and true
            // for anything else. For example, a Zoom entity cannot be picked as a trigger.
            return !triggerType.Equals(EntityType.Pan)
                && !triggerType.Equals(EntityType.Tilt)
                && !triggerType.Equals(EntityType.Zoom)
                && !triggerType.Equals(EntityType.RelayOut)
                && !triggerType.Equals(EntityType.RelayIn)
                && !triggerType.Equals(EntityType.AccessPoint)
                && !triggerType.Equals(EntityType.AccessPointImpersonalDiscriminable);
        }

        #endregion AvailableTriggers

        #region Update

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);
            // Set after the base update and cleared last, so the events raised while InitTriggers
            // loads the list occur with IgnoreModified set.
            this.IgnoreModified = true;

            #region Triggers

            this.SelectTriggers = new RelayCommand(obj =>
            {
                DoSelectTriggers();
            });

            #endregion Triggers

            #region Triggers

            // Triggers
            this.Triggers = new ObservableCollection<Tuple<LightweightEntity, LightweightEntity>>();
            // A fresh collection is created on every update. Removing the handler first keeps it
            // from being attached twice, and it is attached before InitTriggers adds items.
            this.Triggers.CollectionChanged -= TriggersChanged;
            this.Triggers.CollectionChanged += TriggersChanged;

            InitTriggers();

            #endregion Triggers

            this.IgnoreModified = false;
        }

        #endregion Update

        #region Commands

        private void DoSelectTriggers()
        {

            List<LightweightEntity> list = new List<LightweightEntity>();

            foreach (var trigger in Triggers)
            {
                // Passing the current triggers lets the dialog open with them preselected.
                list.Add(trigger.Item1);
            }

            var choiceViewModel = new ActivityChoiceViewModel(this.ConfigLayerViewModel, this.AvailableTriggers);
            choiceViewModel.SetSelectedActivities(list);

            var validTriggerSelectionDialog = new ActivityChoiceWindow()
            {
                DataContext = choiceViewModel,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };

            var dialogRes = validTriggerSelectionDialog.ShowDialog();
            // A false or null result leaves Triggers as it was. On OK, Clear raises one reset
            // event and each Add raises another, and each is routed through TriggersChanged.
            if (dialogRes.HasValue && dialogRes.Value)
            {
                this.Triggers.Clear();

                foreach (var trigger in choiceViewModel.GetSelectedActivities())
                {
                    this.Triggers.Add(trigger);
                }
            }
        }

        #endregion Commands

        #region Private Methods

        private void InitTriggers()
        {
            //Fill list with all triggers
            foreach (var triggerID in ((BusinessLogic.HeavyweightEntities.Patrol)this.LayerHeavyweightEntity).StartTriggerIDs)
            {
                LightweightEntity entityTrigger = this.EntityAgent.GetLightweightEntity(triggerID);
                // The null-conditional keeps an entity that cannot be found from throwing; such
                // IDs are dropped below.
                LightweightEntity entityParent = entityTrigger?.GetLogicalParent();

                // Example: of three stored IDs (one for an entity with a parent, one that no
                // longer resolves, one for an AlarmTemplate), only the first is listed.
                if (entityTrigger != null && entityParent != null && !entityTrigger.IsEqualOrSubtypeOf(EntityType.AlarmTemplate))
                    this.Triggers.Add(new Tuple<LightweightEntity, LightweightEntity>(entityTrigger, entityParent));
            }
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            var heavyEntity = (BusinessLogic.HeavyweightEntities.Patrol)this.LayerHeavyweightEntity;

            #region Triggers

            // Triggers
            heavyEntity.StartTriggerIDs.Clear();
            foreach (var trigger in this.Triggers)
            {
                // StartTriggerIDs is rebuilt from Triggers in list order, so IDs that InitTriggers
                // dropped are removed on save.
                heavyEntity.StartTriggerIDs.Add(trigger.Item1.ID);
            }
            #endregion Triggers
        }

        #endregion Private Methods
    }
}
