/*
 * Edits which entities stop a patrol. UpdateViewModel loads the patrol's StopTriggerIDs into
 * Triggers as (trigger, logical parent) pairs. The SelectTriggers command lets the user replace
 * that list through an activity-choice dialog built on the lazily created AvailableTriggers tree,
 * and UpdateEntity writes the trigger IDs back to the patrol. Every change to Triggers reaches the
 * page through TriggersChanged. UpdateViewModel has to run before the command or UpdateEntity,
 * since it creates the collection both of them use.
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
    public class PatrolEndConfigPageViewModel : ConfigPageViewModel
    {
        #region Fields

        /// <summary>
        /// Holds false, its default, because no constructor here assigns it. It is passed to both
        /// the tree and its root node.
        /// </summary>
        private readonly bool _hideSubBranchesInAvailableTriggers;

        #region AvailableTriggers

        private TriggerTreeViewModel _availableTriggersProperty;

        #endregion AvailableTriggers

        // Determine with which trigger the patrol will be ended
        private RelayCommand _selectTriggers;

        #region Triggers

        /// <summary>
        /// Each pair is (trigger entity, its logical parent); only Item1's ID is saved.
        /// </summary>
        private ObservableCollection<Tuple<LightweightEntity, LightweightEntity>> _triggers;

        #endregion Triggers

        #region Buttons

        private ObservableCollection<LightweightEntity> _buttons;

        #endregion Buttons
        #endregion Fields

        #region Properties

        public RelayCommand SelectTriggers
        {
            get
            {
                return this._selectTriggers;
            }

            private set
            {
                if (object.Equals(this._selectTriggers, value))
                {
                    return;
                }

                this._selectTriggers = value;
                this.RaisePropertyChanged("SelectTriggers");
            }
        }

        #region AvailableTriggers

        public TriggerTreeViewModel AvailableTriggers
        {
            get
            {
                if (_availableTriggersProperty == null)
                {
                    // Built on first access and reused by every later dialog. It needs
                    // LayerLightweightEntity to be set, so it must not be read before the page has
                    // been updated. The same IsValidTrigger filter goes to the tree and to its
                    // root node.
                    _availableTriggersProperty = new TriggerTreeViewModel(true, _hideSubBranchesInAvailableTriggers, IsValidTrigger);

                    var rootViewModel = new TriggerTreeNodeViewModel(this._availableTriggersProperty, _hideSubBranchesInAvailableTriggers, IsValidTrigger);

                    // The root is the layer's branch entity, looked up through the entity agent of
                    // the layer's installation, using NoLoadingLogic and BranchAlwaysVisible.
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
            // Any add, remove or clear on Triggers is forwarded as a page property change, so
            // edits made through the dialog reach the page's change handling.
            OnPagePropertyChanged(this, new DependencyPropertyChangedEventArgs());
        }

        #endregion Triggers

        #region Buttons

        public ObservableCollection<LightweightEntity> Buttons
        {
            get
            {
                return this._buttons;
            }

            private set
            {
                if (object.Equals(this._buttons, value))
                {
                    return;
                }

                this._buttons = value;
                this.RaisePropertyChanged("Buttons");
            }
        }
        #endregion Buttons
        #endregion Properties

        #region Init
        public PatrolEndConfigPageViewModel() : base()
        {
            this.IgnoreModified = true;
            this.PageCaption = Resource1.Configuration_Alarm_End;
            this.IgnoreModified = false;
        }

        public override void Dispose()
        {
            // The tree exists only if AvailableTriggers was read, so it may still be null here.
            if (this._availableTriggersProperty != null)
            {
                this._availableTriggersProperty.Dispose();
            }
        }

        #endregion Init

        #region AvailableTriggers

        private bool IsValidTrigger(EntityType triggerType)
        {
            // Rejects pan, tilt, zoom, relay out, relay in and the two access point types. For
            // example, RelayIn yields false and any other type yields true.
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
            // The flag is raised after the base update and lowered at the end, so the collection
            // events fired while InitTriggers fills the list happen with IgnoreModified set.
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
            // The collection is new on every update, so the removal only guards against
            // subscribing twice. The handler is attached before InitTriggers adds items.
            this.Triggers.CollectionChanged -= TriggersChanged;
            this.Triggers.CollectionChanged += TriggersChanged;

            InitTriggers();

            #endregion Triggers

            this.IgnoreModified = false;
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            // The cast throws InvalidCastException if the layer entity is not a Patrol.
            var heavyEntity = (BusinessLogic.HeavyweightEntities.Patrol)this.LayerHeavyweightEntity;

            #region Triggers

            // Triggers
            heavyEntity.StopTriggerIDs.Clear();
            foreach (var trigger in this.Triggers)
            {
                // StopTriggerIDs is rebuilt from scratch in list order, so an ID that InitTriggers
                // skipped is not written back.
                heavyEntity.StopTriggerIDs.Add(trigger.Item1.ID);
            }
            #endregion Triggers
        }

        #endregion Update

        #region Private Methods

        private void InitTriggers()
        {
            //Fill list with all triggers
            foreach (var triggerID in ((BusinessLogic.HeavyweightEntities.Patrol)this.LayerHeavyweightEntity).StopTriggerIDs)
            {
                LightweightEntity entityTrigger = this.EntityAgent.GetLightweightEntity(triggerID);
                // The null-conditional turns a trigger that cannot be found into null, and the
                // check below then skips it.
                LightweightEntity entityParent = entityTrigger?.GetLogicalParent();

                // An entry is kept only if the entity exists, has a logical parent and is not an
                // AlarmTemplate or a subtype of one.
                if (entityTrigger != null && entityParent != null && !entityTrigger.IsEqualOrSubtypeOf(EntityType.AlarmTemplate))
                    this.Triggers.Add(new Tuple<LightweightEntity, LightweightEntity>(entityTrigger, entityParent));
            }
        }

        #endregion Private Methods

        #region Commands

        private void DoSelectTriggers()
        {
            // The current triggers become the dialog's preselection.
            var list = new List<LightweightEntity>();

            foreach (var trigger in Triggers)
            {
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
            // Cancelling or closing gives false or null and leaves Triggers unchanged. On OK,
            // Clear and each Add each raise CollectionChanged, so TriggersChanged fires once per
            // step.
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
    }
}
