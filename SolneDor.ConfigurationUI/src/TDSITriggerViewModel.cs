using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// One trigger of a TDSI panel: it fires when an event of its event group arrives whose text fields match. The
    /// event groups to choose from are those of the event groups page; a change of any value raises Changed.
    /// </summary>
    public class TDSITriggerViewModel : ObservableObject
    {
        private readonly TDSIEventGroupSupplier _groupSupplier;
        private string _name;
        private bool _enabled;
        private TDSIEventGroupViewModel _eventGroup;
        private long _eventGroupID = -1;
        private string _text1 = string.Empty;
        private string _text2 = string.Empty;
        private string _text3 = string.Empty;
        private string _text4 = string.Empty;
        private bool _delete;

        public event Action Changed;

        public long ID { get; set; }

        public ObservableCollection<TDSIEventGroupViewModel> EventGroups { get; } = new ObservableCollection<TDSIEventGroupViewModel>();

        public string Name { get => _name; set => SetAndRaiseChanged(ref _name, value); }

        public bool Enabled { get => _enabled; set => SetAndRaiseChanged(ref _enabled, value); }

        public TDSIEventGroupViewModel EventGroup
        {
            get => _eventGroup;
            set
            {
                if (SetAndRaiseChanged(ref _eventGroup, value) && value != null)
                {
                    _eventGroupID = value.ID;
                }
            }
        }

        public string Text1 { get => _text1; set => SetAndRaiseChanged(ref _text1, value); }

        public string Text2 { get => _text2; set => SetAndRaiseChanged(ref _text2, value); }

        public string Text3 { get => _text3; set => SetAndRaiseChanged(ref _text3, value); }

        public string Text4 { get => _text4; set => SetAndRaiseChanged(ref _text4, value); }

        /// <summary>
        /// Marks the trigger for the page's delete command.
        /// </summary>
        public bool Delete { get => _delete; set => Set(ref _delete, value); }

        public TDSITriggerViewModel(TDSIEventGroupSupplier groupSupplier)
        {
            _groupSupplier = groupSupplier;
            _groupSupplier.GroupsChanged += UpdateEventGroups;
            UpdateEventGroups();
        }

        public void SetModel(TDSITrigger trigger)
        {
            ID = trigger.ID;
            _name = trigger.Name;
            _enabled = trigger.Enabled;
            _eventGroupID = trigger.EventGroupID;
            _text1 = trigger.Text_1;
            _text2 = trigger.Text_2;
            _text3 = trigger.Text_3;
            _text4 = trigger.Text_4;
            UpdateEventGroups();
        }

        /// <summary>
        /// A new trigger entity with the values of this row, under its ID.
        /// </summary>
        public TDSITrigger ToTrigger()
        {
            return new TDSITrigger
            {
                ID = ID,
                Name = Name,
                Enabled = Enabled,
                EventGroupID = _eventGroupID,
                Text_1 = Text1,
                Text_2 = Text2,
                Text_3 = Text3,
                Text_4 = Text4
            };
        }

        /// <summary>
        /// Takes the event groups of the event groups page again, keeping the chosen one while it is there.
        /// </summary>
        private void UpdateEventGroups()
        {
            EventGroups.Clear();
            foreach (TDSIEventGroupViewModel group in _groupSupplier.GetGroups())
            {
                EventGroups.Add(group);
            }
            _eventGroup = new List<TDSIEventGroupViewModel>(EventGroups).Find(group => group.ID == _eventGroupID);
            RaisePropertyChanged(nameof(EventGroup));
        }

        private bool SetAndRaiseChanged<T>(ref T field, T value)
        {
            if (!Set(ref field, value))
            {
                return false;
            }
            Changed?.Invoke();
            return true;
        }
    }
}
