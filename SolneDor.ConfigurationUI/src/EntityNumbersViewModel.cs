/*
 * Holds a flat list of entity number entries, shown through a view grouped by each entry's Branch
 * value, and offers two commands that assign numbers to them. AddEntries builds one entry per
 * entity of a type in an installation, takes its stored number when one matches by entity ID, and
 * hooks the entry's change callback so changes come out through this model's PropertyChanged
 * event. RenumberAll and RenumberMissing both work on a sorted copy of the list and set Number on
 * the shared entry objects, so the collection itself is not reordered.
 */
using SolneDor.BusinessLogic;
using SolneDor.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.ConfigurationUI
{
    public class EntityNumbersViewModel : DependencyObject
    {
        public ObservableCollection<EntityNumberEntryViewModel> Entries { get; set; }
        /// <summary>
        /// View over Entries; because it wraps the collection, entries added later appear in it and
        /// are grouped by their Branch property.
        /// </summary>
        public ListCollectionView GroupedEntries { get; set; }
        public RelayCommand RenumberAllCommand { get; private set; }
        public RelayCommand RenumberMissingCommand { get; private set; }

        public event PropertyChangedCallback PropertyChanged;

        public EntityNumbersViewModel()
        {
            Entries = new ObservableCollection<EntityNumberEntryViewModel>();
            GroupedEntries = new ListCollectionView(Entries);
            GroupedEntries.GroupDescriptions.Add(new PropertyGroupDescription("Branch"));

            RenumberAllCommand = new RelayCommand((obj) => RenumberAll());
            RenumberMissingCommand = new RelayCommand((obj) => RenumberMissing());
        }

        /// <summary>
        /// Gives every entry a fresh number from 1 upward in the order of the sorted copy,
        /// overwriting existing numbers, so three entries become 1, 2 and 3.
        /// </summary>
        private void RenumberAll()
        {
            List<EntityNumberEntryViewModel> entries = new List<EntityNumberEntryViewModel>(Entries);

            entries.Sort(Compare);

            int next = 1;
            foreach (EntityNumberEntryViewModel entry in entries)
            {
                entry.Number = next++;
            }
        }

        private void RenumberMissing()
        {
            // Max over an empty sequence throws, so an empty list returns before reaching it.
            if (Entries.Count == 0)
            {
                return;
            }
            List<EntityNumberEntryViewModel> entries = new List<EntityNumberEntryViewModel>(Entries);

            entries.Sort(Compare);

            // Only numbers below zero count as missing, and new ones continue after the highest
            // number present: with 3, -1, 5, -1 the max is 5, so the two gaps get 6 and 7. Zero is
            // left as it is.
            int next = entries.Select(e => e.Number).Max() + 1;
            foreach (EntityNumberEntryViewModel entry in entries)
            {
                if (entry.Number < 0)
                {
                    entry.Number = next++;
                }
            }
        }
        private int Compare(EntityNumberEntryViewModel entryA, EntityNumberEntryViewModel entryB)
        {
            return 0;
        }

        /// <summary>
        /// Forwards an entry's change with the entry as sender, and only when something has
        /// subscribed.
        /// </summary>
        private void OnEntryPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(d, e);
            }
        }

        /// <summary>
        /// Appends without clearing, so a second call adds more entries, even for entities already
        /// listed. Find takes the first stored number whose EntityID matches, and entities with no
        /// match keep the number the entry starts with.
        /// </summary>
        public void AddEntries(Guid installationID, List<EntityNumberEntry> numbers, EntityType type)
        {
            InstallationFacade ins = InstallationManager.GetInstance().GetInstallation(installationID);
            foreach(LightweightEntity entity in ins.EntityAgent.GetLightweightEntitiesByType(type))
            {
                EntityNumberEntry numberEntry = numbers.Find(ene => ene.EntityID == entity.ID);
                EntityNumberEntryViewModel enevm = new EntityNumberEntryViewModel(entity);
                if (numberEntry != null)
                {
                    enevm.Number = numberEntry.Number;
                }
                enevm.PropertyChanged += new PropertyChangedCallback(OnEntryPropertyChanged);
                Entries.Add(enevm);
            }
        }

        /// <summary>
        /// Works like the other overload, except that entities whose Type is in typesToBeIgnored
        /// are skipped.
        /// </summary>
        public void AddEntries(Guid installationID, List<EntityNumberEntry> numbers, EntityType type, List<EntityType> typesToBeIgnored)
        {
            InstallationFacade ins = InstallationManager.GetInstance().GetInstallation(installationID);
            foreach (LightweightEntity entity in ins.EntityAgent.GetLightweightEntitiesByType(type))
            {
                if (!typesToBeIgnored.Contains(entity.Type))
                {
                    EntityNumberEntry numberEntry = numbers.Find(ene => ene.EntityID == entity.ID);
                    EntityNumberEntryViewModel enevm = new EntityNumberEntryViewModel(entity);
                    if (numberEntry != null)
                    {
                        enevm.Number = numberEntry.Number;
                    }
                    enevm.PropertyChanged += new PropertyChangedCallback(OnEntryPropertyChanged);
                    Entries.Add(enevm);
                }
            }
        }

    }
}
