/*
 * Shows the trigger children of a device entity as an editable collection of wrappers, with
 * commands to add one trigger, add ten, or delete the marked ones. UpdateViewModel builds the
 * collection and the commands. The collection's CollectionChanged event and the callback handed to
 * each wrapper both lead to OnTriggersChange, which reports a page change through
 * OnPagePropertyChanged.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using System.Collections.Generic;
using System.Windows;

namespace SolneDor.ConfigurationUI
{
    public class ICXRulesConfigPageViewModel : ConfigPageViewModel
    {
        #region properties

        /// <summary>
        /// This field and the three commands stay null until UpdateViewModel has run.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<ICXRuleTriggerWrapper> _triggers;
        public System.Collections.ObjectModel.ObservableCollection<ICXRuleTriggerWrapper> Triggers
        {
            get
            {
                return _triggers;
            }
            private set
            {
                if (!Equals(_triggers, value))
                {
                    _triggers = value;
                    RaisePropertyChanged("Triggers");
                }
            }
        }



        private Base.RelayCommand _add;
        public Base.RelayCommand Add
        {
            get
            {
                return _add;
            }
            private set
            {
                if (!Equals(_add, value))
                {
                    _add = value;
                    RaisePropertyChanged("Add");
                }
            }
        }

        private Base.RelayCommand _add10;
        public Base.RelayCommand Add10
        {
            get
            {
                return _add10;
            }
            private set
            {
                if (!Equals(_add10, value))
                {
                    _add10 = value;
                    RaisePropertyChanged("Add10");
                }
            }
        }

        /// <summary>
        /// Each appended wrapper raises CollectionChanged, so Add10 reports ten page changes. Each
        /// wrapper also gets OnTriggersChange, so its own edits report too.
        /// </summary>
        private void DoAdd(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Triggers.Add(ICXRuleTriggerWrapper.CreateNew(OnTriggersChange));
            }
        }

        private Base.RelayCommand _delete;
        public Base.RelayCommand Delete
        {
            get
            {
                return _delete;
            }
            private set
            {
                if (!Equals(_delete, value))
                {
                    _delete = value;
                    RaisePropertyChanged("Delete");
                }
            }
        }

        /// <summary>
        /// Works on a copy of the collection: every wrapper whose Delete flag is set is dropped,
        /// and the live collection is refilled with the rest in their old order. The collection is
        /// refilled even when nothing is marked.
        /// </summary>
        private void DoDelete()
        {
            List<ICXRuleTriggerWrapper> triggers = new List<ICXRuleTriggerWrapper>(Triggers);
            triggers.RemoveAll(delegate (ICXRuleTriggerWrapper t)
            {
                return t.Delete;
            });
            Triggers.ClearAndAddRange(triggers);
        }

        
        #endregion

        /// <summary>
        /// The event arguments are empty because no dependency property changed.
        /// </summary>
        private void OnTriggersChange()
        {
            OnPagePropertyChanged(this, new System.Windows.DependencyPropertyChangedEventArgs());
        }

        #region constructor
        public ICXRulesConfigPageViewModel()
        {
            // The caption is assigned while IgnoreModified is raised, and the flag is lowered
            // right after.
            IgnoreModified = true;
            PageCaption = Resource1.Configuration_ATS_Rules;
            IgnoreModified = false;
        }
        #endregion

        #region public methods

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);

            IgnoreModified = true;

            // Keeps only the children that are trigger entities, casts them and wraps them, and
            // each wrapper holds OnTriggersChange.
            List<ICXRuleTriggerWrapper> triggers = ICXRuleTriggerWrapper.Convert((((SchneiderDevice)LayerHeavyweightEntity).Children.FindAll((HeavyweightEntity e) => { return (e is SchneiderIntercomTrigger); })).ConvertAll((HeavyweightEntity e) => { return (SchneiderIntercomTrigger)e; }), OnTriggersChange);
            Triggers = new System.Collections.ObjectModel.ObservableCollection<ICXRuleTriggerWrapper>(triggers);
            // The handler is attached to the collection that was just built. Each call replaces
            // Triggers, so collections from earlier calls keep their own handler but are no longer
            // bound.
            Triggers.CollectionChanged += (sender, e) =>
            {
                OnTriggersChange();
            };

            // All three commands are created again on every call and capture this instance.
            Add = new Base.RelayCommand(delegate (object obj)
            {
                DoAdd(1);
            });

            Add10 = new Base.RelayCommand(delegate (object obj)
            {
                DoAdd(10);
            });

            Delete = new Base.RelayCommand(delegate (object obj)
            {
                DoDelete();
            });

            IgnoreModified = false;
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {

        }
        
        #endregion
    }
}
