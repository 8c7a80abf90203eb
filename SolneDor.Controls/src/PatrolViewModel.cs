using System;
using System.Collections.ObjectModel;
using System.Linq;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.Controls
{
    /// <summary>
    /// A patrol with its groups of entries, as the patrol list runs it and the patrol page edits it. The selection is
    /// one group or one entry; the runner steps the selected entry through the groups in their order, and is told
    /// of every entry selected through SelectedEntryChanged.
    /// </summary>
    public class PatrolViewModel : AbstractEntityViewModel
    {
        private object _selectedViewModel;

        public ObservableCollection<PatrolGroupViewModel> Groups { get; } = new ObservableCollection<PatrolGroupViewModel>();

        /// <summary>
        /// False until Init has read the patrol's groups.
        /// </summary>
        public bool IsInitialized { get; private set; }

        public bool LoopEnabled { get; set; }

        /// <summary>
        /// The wait of a wait entry that takes the patrol's default, in milliseconds.
        /// </summary>
        public long DefaultWaitTime { get; private set; }

        public Action SelectedEntryChanged;

        public PatrolViewModel(LightweightEntity entity) : base(entity)
        {
        }

        public void Init(Patrol patrol)
        {
            Groups.Clear();
            foreach (PatrolGroup group in patrol.PatrolGroups ?? new System.Collections.ArrayList())
            {
                Groups.Add(new PatrolGroupViewModel(InstallationID, group));
            }
            DefaultWaitTime = patrol.DefaultTime;
            LoopEnabled = patrol.EnableLoop;
            IsInitialized = true;
        }

        /// <summary>
        /// The selected group or entry, or null.
        /// </summary>
        public object SelectedViewModel
        {
            get { return _selectedViewModel; }
            set
            {
                if (ReferenceEquals(_selectedViewModel, value))
                {
                    return;
                }
                SetIsSelected(_selectedViewModel, false);
                _selectedViewModel = value;
                SetIsSelected(_selectedViewModel, true);
                if (_selectedViewModel is PatrolEntryViewModel entry)
                {
                    GetGroupForEntry(entry).IsExpanded = true;
                    SelectedEntryChanged?.Invoke();
                }
            }
        }

        public PatrolEntryViewModel SelectedPatrolEntryViewModel => SelectedViewModel as PatrolEntryViewModel;

        public PatrolGroupViewModel SelectedPatrolGroupViewModel => SelectedViewModel as PatrolGroupViewModel;

        public bool IsEntrySelected() => SelectedViewModel is PatrolEntryViewModel;

        public bool IsGroupSelected() => SelectedViewModel is PatrolGroupViewModel;

        public PatrolGroupViewModel GetGroupForEntry(PatrolEntryViewModel entry) => Groups.FirstOrDefault(group => group.Entries.Contains(entry));

        public PatrolEntryViewModel GetFirstInGroup(PatrolGroupViewModel group) => group?.Entries.FirstOrDefault();

        public PatrolEntryViewModel GetLastInGroup(PatrolGroupViewModel group) => group?.Entries.LastOrDefault();

        public int GetGroupIndex(PatrolGroupViewModel group) => Groups.IndexOf(group);

        public int GetEntryIndex(PatrolGroupViewModel group, PatrolEntryViewModel entry) => group.Entries.IndexOf(entry);

        /// <summary>
        /// Selects the entry after the selected one, the first entry when none is selected. At the last entry a running
        /// patrol starts over only when it loops and otherwise stops there (false); a patrol stepped by hand starts
        /// over.
        /// </summary>
        public bool StepForward(bool play)
        {
            var entries = Groups.SelectMany(group => group.Entries).ToList();
            if (entries.Count == 0)
            {
                return false;
            }
            int next = entries.IndexOf(SelectedPatrolEntryViewModel) + 1;
            if (next == entries.Count)
            {
                if (play && !LoopEnabled)
                {
                    return false;
                }
                next = 0;
            }
            SelectedViewModel = entries[next];
            return true;
        }

        /// <summary>
        /// Selects the entry before the selected one. Before the first comes the last, for a running patrol only when
        /// it loops.
        /// </summary>
        public void StepBackward(bool play)
        {
            var entries = Groups.SelectMany(group => group.Entries).ToList();
            if (entries.Count == 0)
            {
                return;
            }
            int previous = entries.IndexOf(SelectedPatrolEntryViewModel) - 1;
            if (previous < 0)
            {
                if (play && !LoopEnabled)
                {
                    return;
                }
                previous = entries.Count - 1;
            }
            SelectedViewModel = entries[previous];
        }

        private static void SetIsSelected(object viewModel, bool isSelected)
        {
            if (viewModel is PatrolEntryViewModel entry)
            {
                entry.IsSelected = isSelected;
            }
            else if (viewModel is PatrolGroupViewModel group)
            {
                group.IsSelected = isSelected;
            }
        }
    }
}
