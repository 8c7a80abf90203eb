/*
 * Presents a Tour as a two-level list of groups and entries. It finds the selected node by reading
 * the IsSelected flags on the child view models rather than keeping a field of its own. Init
 * copies DeadTime and rebuilds Groups from the tour's groups. Linear-search helpers map an entry
 * to its group and index, and the neighbour helpers use them to step within one group. SelectEntry
 * clears every flag, selects one entry, expands its group and then notifies through
 * SelectedEntryChanged.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.Controls
{
    public class SequenceViewModel : AbstractEntityViewModel
    {
        /// <summary>
        /// A public delegate field rather than an event, so assigning it replaces any earlier
        /// handler. RaiseSelectedEntryChanged does nothing while it is null.
        /// </summary>
        public Action SelectedEntryChanged;

        public ObservableCollection<SequenceGroupViewModel> Groups { get; protected set; }
        public bool LoopEnabled { get; set; }
        public long DeadTime;
        public bool IsInitialized;

        public SequenceViewModel(LightweightEntity entity)
            : base(entity)
        {
            Groups = new ObservableCollection<SequenceGroupViewModel>();
        }

        /// <summary>
        /// Clears Groups before refilling, so a second call rebuilds from the new tour. LoopEnabled
        /// is left unchanged, and IsInitialized becomes true only after every group is built.
        /// </summary>
        public void Init(Tour sequence)
        {
            DeadTime = sequence.DeadTime;
            Groups.Clear();
            foreach (TourGroup tourgroup in sequence.TourGroups)
            {
                Groups.Add(new SequenceGroupViewModel(sequence.InstallationID, tourgroup));
            }
            IsInitialized = true;
        }

        private void RaiseSelectedEntryChanged()
        {
            if (SelectedEntryChanged != null)
            {
                SelectedEntryChanged();
            }
        }

        /// <summary>
        /// Scans groups in order, testing each group before its own entries, and returns the first
        /// selected node. For example, if the second entry of group 1 is selected and group 2 is
        /// selected, the entry wins.
        /// </summary>
        public object SelectedViewModel
        {
            get
            {
                foreach (SequenceGroupViewModel sgvm in Groups)
                {
                    if (sgvm.IsSelected)
                    {
                        return sgvm;
                    }

                    foreach (SequenceEntryViewModel sevm in sgvm.Entries)
                    {
                        if (sevm.IsSelected)
                        {
                            return sevm;
                        }
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Null when nothing is selected, or when the first selected node found is a group.
        /// </summary>
        public SequenceEntryViewModel SelectedSequenceEntryViewModel => SelectedViewModel as SequenceEntryViewModel;

        public SequenceGroupViewModel SelectedSequenceGroupViewModel => SelectedViewModel as SequenceGroupViewModel;

        /// <summary>
        /// Matches by Contains on each group's Entries; returns null when no group holds the entry.
        /// </summary>
        public SequenceGroupViewModel GetGroupForEntry(SequenceEntryViewModel entry)
        {
            foreach (SequenceGroupViewModel sgvm in Groups)
            {
                if (sgvm.Entries.Contains(entry))
                {
                    return sgvm;
                }
            }
            return null;
        }

        public bool IsGroupSelected()
        {
            foreach (SequenceGroupViewModel sgvm in Groups)
            {
                if (sgvm.IsSelected)
                {
                    return true;
                }
            }

            return false;
        }

        protected SequenceGroupViewModel GetSelectedGroup()
        {
            foreach (SequenceGroupViewModel sgvm in Groups)
            {
                if (sgvm.IsSelected)
                {
                    return sgvm;
                }
            }

            return null;
        }

        public bool IsEntrySelected()
        {
            foreach (SequenceGroupViewModel sgvm in Groups)
            {
                foreach (SequenceEntryViewModel sevm in sgvm.Entries)
                {
                    if (sevm.IsSelected)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        protected SequenceEntryViewModel GetSelectedEntry()
        {
            foreach (SequenceGroupViewModel sgvm in Groups)
            {
                foreach (SequenceEntryViewModel sevm in sgvm.Entries)
                {
                    if (sevm.IsSelected)
                    {
                        return sevm;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Compares references; -1 means the group is not in Groups.
        /// </summary>
        public int GetGroupIndex(SequenceGroupViewModel group)
        {
            for (int i = 0; i < Groups.Count; i++)
            {
                if (Groups[i] == group)
                {
                    return i;
                }
            }

            return -1;
        }

        public int GetEntryIndex(SequenceGroupViewModel group, SequenceEntryViewModel entry)
        {
            for (int j = 0; j < group.Entries.Count; j++)
            {
                if (group.Entries[j] == entry)
                {
                    return j;
                }
            }

            return -1;
        }

        /// <summary>
        /// The last group has no successor and yields null. An unknown group gives index -1, so
        /// Groups[0] is returned, unless Groups is empty, where -1 equals Count - 1 and null comes
        /// back.
        /// </summary>
        private SequenceGroupViewModel GetNextGroup(SequenceGroupViewModel group)
        {
            int indexOfGroup = GetGroupIndex(group);

            if (indexOfGroup == Groups.Count - 1)
            {
                return null;
            }

            return Groups[indexOfGroup + 1];
        }

        /// <summary>
        /// Stays inside the entry's group. The last entry yields null rather than moving on to the
        /// next group, and an entry held by no group also yields null.
        /// </summary>
        private SequenceEntryViewModel GetNextInGroup(SequenceEntryViewModel entry)
        {
            int indexOfGroup = GetGroupIndex(GetGroupForEntry(entry));
            if (indexOfGroup < 0)
            {
                return null;
            }

            SequenceGroupViewModel group = Groups[indexOfGroup];
            int indexOfEntry = GetEntryIndex(group, entry);

            // Falls back to the group's first entry when the entry is at no index.
            if (indexOfEntry < 0)
            {
                return GetFirstInGroup(group);
            }

            if (indexOfEntry == group.Entries.Count - 1)
            {
                return null;
            }

            return group.Entries[indexOfEntry + 1];
        }

        private SequenceEntryViewModel GetPreviousInGroup(SequenceEntryViewModel entry)
        {
            int indexOfGroup = GetGroupIndex(GetGroupForEntry(entry));
            if (indexOfGroup < 0)
            {
                return null;
            }

            SequenceGroupViewModel group = Groups[indexOfGroup];
            int indexOfEntry = GetEntryIndex(group, entry);

            // Falls back to the group's last entry when the entry is at no index.
            if (indexOfEntry < 0)
            {
                return GetLastInGroup(group);
            }

            if (indexOfEntry == 0)
            {
                return null;
            }

            return group.Entries[indexOfEntry - 1];
        }

        public SequenceEntryViewModel GetFirstInGroup(SequenceGroupViewModel group)
        {
            if (group.Entries.Count == 0)
            {
                return null;
            }

            return group.Entries[0];
        }

        public SequenceEntryViewModel GetLastInGroup(SequenceGroupViewModel group)
        {
            if (group.Entries.Count == 0)
            {
                return null;
            }

            return group.Entries[group.Entries.Count - 1];
        }

        /// <summary>
        /// Returns the first entry of the first group that has any, skipping empty groups; null
        /// when no group has entries.
        /// </summary>
        private SequenceEntryViewModel GetFirstEntry()
        {
            foreach (SequenceGroupViewModel sgvm in Groups)
            {
                foreach (SequenceEntryViewModel sevm in sgvm.Entries)
                {
                    return sevm;
                }
            }
            return null;
        }

        /// <summary>
        /// Walks groups from the end so trailing empty groups are skipped. For example, groups with
        /// 2, 3 and 0 entries give the third entry of the second group.
        /// </summary>
        private SequenceEntryViewModel GetLastEntry()
        {
            for (int i = Groups.Count - 1; i >= 0; i--)
            {
                SequenceGroupViewModel group = Groups[i];
                if (group.Entries.Count > 0)
                {
                    return group.Entries[group.Entries.Count - 1];
                }
            }

            return null;
        }

        /// <summary>
        /// Order matters. DeleselectAll runs first so that only this entry ends up flagged; then
        /// only its group stays expanded while the others collapse. Subscribers are notified last,
        /// once the flags are settled.
        /// </summary>
        private void SelectEntry(SequenceEntryViewModel entry)
        {
            DeleselectAll();
            entry.IsSelected = true;
            SequenceGroupViewModel group = GetGroupForEntry(entry);
            foreach (SequenceGroupViewModel sgvm in Groups)
            {
                sgvm.IsExpanded = (sgvm == group);
                foreach (SequenceEntryViewModel sevm in sgvm.Entries)
                {
                    if (sevm == entry)
                    {
                        sevm.IsSelected = true;
                    }
                }
            }

            RaiseSelectedEntryChanged();
        }

        /// <summary>
        /// Clears both group and entry flags, so the selection properties return null until
        /// something is selected again.
        /// </summary>
        private void DeleselectAll()
        {
            foreach (SequenceGroupViewModel sgvm in Groups)
            {
                sgvm.IsSelected = false;
                foreach (SequenceEntryViewModel sevm in sgvm.Entries)
                {
                    sevm.IsSelected = false;
                }
            }
        }
    }

}
