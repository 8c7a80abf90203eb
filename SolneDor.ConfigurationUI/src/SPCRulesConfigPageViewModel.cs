/*
 * View model for the page that edits the current device's event-trigger rules. UpdateViewModel
 * extends the shared event-group list, wraps the device's event triggers into Triggers, and
 * creates the Add, Add10 and Delete commands. Edits inside a wrapper and changes to the collection
 * both report through OnTriggersChange. The commands work on Triggers and _eventGroups, so
 * UpdateViewModel must have run before they are used.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Base;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    public class SPCRulesConfigPageViewModel : ConfigPageViewModel
    {
        #region fields & properties

        private ObservableCollection<RuleTriggerWrapper> _triggers;
        public ObservableCollection<RuleTriggerWrapper> Triggers
        {
            get
            {
                return _triggers;
            }
            private set
            {
                if (Equals(_triggers, value)) return;
                _triggers = value;
                RaisePropertyChanged("Triggers");
            }
        }

        private void OnTriggersChange()
        {
            OnPagePropertyChanged(this, default(System.Windows.DependencyPropertyChangedEventArgs));
        }

        private RelayCommand _add;
        public RelayCommand Add
        {
            get { return _add; }
            private set
            {
                if (Equals(_add, value))
                {
                    return;
                }
                _add = value;
                RaisePropertyChanged("Add");
            }
        }

        private RelayCommand _add10;
        public RelayCommand Add10
        {
            get { return _add10; }
            private set
            {
                if (Equals(_add10, value))
                {
                    return;
                }
                _add10 = value;
                RaisePropertyChanged("Add10");
            }
        }

        /// <summary>
        /// Appends count new rows that all share _eventGroups. Each Add raises CollectionChanged,
        /// so DoAdd(10) reports ten changes, while the new wrappers' own constructors call nothing
        /// back.
        /// </summary>
        private void DoAdd(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Triggers.Add(RuleTriggerWrapper.CreateNew(_eventGroups, OnTriggersChange));
            }
        }

        private RelayCommand _delete;
        public RelayCommand Delete
        {
            get { return _delete; }
            private set
            {
                if (Equals(_delete, value))
                {
                    return;
                }
                _delete = value;
                RaisePropertyChanged("Delete");
            }
        }

        /// <summary>
        /// Filters a copy and then refills the same Triggers instance, so the CollectionChanged
        /// handler attached in UpdateViewModel stays in place.
        /// </summary>
        private void DoDelete()
        {
            List<RuleTriggerWrapper> temp = new List<RuleTriggerWrapper>(Triggers);
            temp.RemoveAll(t => t.Delete);
            Triggers.ClearAndAddRange(temp);
        }

        #endregion

        #region constructors

        /// <summary>
        /// Kept across reloads and passed to every wrapper, so all rows offer the same group items.
        /// </summary>
        private List<EventGroupWrapper> _eventGroups = new List<EventGroupWrapper>();

        public SPCRulesConfigPageViewModel()
        {
            IgnoreModified = true;
            PageCaption = Resource1.Configuration_SPC_Rules;
            IgnoreModified = false;
        }

        #endregion

        /// <summary>
        /// Builds a group only for each SPCEventType whose ID is not yet in _eventGroups, then
        /// appends the converted list to the shared list.
        /// </summary>
        private void UpdateEventGroups()
        {
            List<SPCEventGroup> eventGroups = new List<SPCEventGroup>();
            foreach (SPCEventType type in SPCEventType.GetAllValues())
            {
                if (_eventGroups.FindIndex(g => g.ID == type.ID) < 0)
                {
                    eventGroups.Add(new SPCEventGroup(type));
                }
            }
            _eventGroups.AddRange(EventGroupWrapper.Convert(eventGroups));
        }


        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);

            IgnoreModified = true;

            UpdateEventGroups();

            List<SPCEventTrigger> eventTriggers = ((SPCDevice)LayerHeavyweightEntity).Children.FindAll(e => e is SPCEventTrigger).ConvertAll(e => (SPCEventTrigger)e);
            List<RuleTriggerWrapper> rtws = RuleTriggerWrapper.Convert(eventTriggers, _eventGroups, OnTriggersChange);
            Triggers = new ObservableCollection<RuleTriggerWrapper>(rtws);
            // Attached after the collection is filled, so the initial load raises no change. Each
            // reload attaches it to the new collection.
            Triggers.CollectionChanged += (sender, e) => OnTriggersChange();

            // Commands are recreated on every update; Add and Add10 differ only in the row count
            // passed to DoAdd.
            Add = new RelayCommand(obj => DoAdd(1));
            Add10 = new RelayCommand(obj => DoAdd(10));
            Delete = new RelayCommand(obj => DoDelete());

            IgnoreModified = false;
        }

        /// <summary>
        /// Empty override; nothing is written back to the entity here.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
        }
    }
}
