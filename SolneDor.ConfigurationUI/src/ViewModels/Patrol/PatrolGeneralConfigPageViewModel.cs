/*
 * Backs the general page of a patrol's configuration: the patrol name, a default pause in seconds,
 * the loop flag and an ordered list of groups holding entries. The user edits these through
 * dialog-driven commands and by dragging items from a source tree onto groups or entries.
 * UpdateViewModel must run first, because it loads the entity, builds PatrolViewModel and creates
 * every command; UpdateEntity writes the edited state back. Tree selection flows from
 * SelectedEntry into PatrolViewModel.SelectedViewModel and then into the Enable flags. Each user
 * edit raises Modified unless IgnoreModified is set.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels.Patrol;
using System;
using System.Windows;
using System.Windows.Input;

using SolneDor.TextResources;
using SolneDor.Controls.ViewModels.TreeViews;
using System.Collections;
using System.Collections.Generic;

namespace SolneDor.ConfigurationUI.ViewModels.Patrol
{
    /// <summary>
    /// Class representing the view model of the general patrol configuration page
    /// </summary>
    public class PatrolGeneralConfigPageViewModel : ConfigPageViewModel, DropTarget
    {

        #region Fields

        /// <summary>
        /// Changes to the name go through OnPagePropertyChanged, the same callback DefaultPause
        /// uses. UpdateEntity copies the name to the layer entity, and DataValid checks it.
        /// </summary>
        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register(
                "Name",
                typeof(string),
                typeof(PatrolGeneralConfigPageViewModel),
                new UIPropertyMetadata(OnPagePropertyChanged));

        public string Name
        {
            get
            {
                return (string)GetValue(NameProperty);
            }

            set
            {
                SetValue(NameProperty, value);
            }
        }

        /// <summary>
        /// Typed as object because the tree can select either a PatrolGroupViewModel or a
        /// PatrolEntryViewModel. Edit and the pause and control point commands cast it depending on
        /// which one it is.
        /// </summary>
        public static readonly DependencyProperty SelectedEntryProperty =
   DependencyProperty.Register(
       "SelectedEntry",
       typeof(object),
       typeof(PatrolGeneralConfigPageViewModel),
       new UIPropertyMetadata(OnSelectedEntryChanged));

        public object SelectedEntry
        {
            get
            {
                return GetValue(SelectedEntryProperty);
            }

            set
            {
                SetValue(SelectedEntryProperty, value);
            }
        }

        private static void OnSelectedEntryChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            // The cast cannot fail, because this callback is registered only for this type.
            // PatrolViewModel must already exist, so a selection before UpdateViewModel has run
            // would fail here.
            PatrolGeneralConfigPageViewModel si = (PatrolGeneralConfigPageViewModel)source;
            // The tree's selection is the patrol's selected group or step, which the buttons act on.
            si.PatrolViewModel.SelectedViewModel = e.NewValue;
            // Runs after the forwarding above because it reads PatrolViewModel.SelectedViewModel,
            // so the button states always follow the new selection.
            si.OnExtendedTreeSelectedEntryChanged();
        }

        /// <summary>
        /// Like the other Enable flags, this has no change callback and defaults to false. Only
        /// OnExtendedTreeSelectedEntryChanged sets it.
        /// </summary>
        public static readonly DependencyProperty EnableNewPauseProperty =
          DependencyProperty.Register(
              "EnableNewPause",
              typeof(bool),
              typeof(PatrolGeneralConfigPageViewModel),
              new UIPropertyMetadata(false));

        public bool EnableNewPause
        {
            get
            {
                return (bool)GetValue(EnableNewPauseProperty);
            }
            set
            {
                SetValue(EnableNewPauseProperty, value);
            }
        }

        public static readonly DependencyProperty EnableNewControlPointProperty =
                DependencyProperty.Register(
                    "EnableNewControlPoint",
                    typeof(bool),
                    typeof(PatrolGeneralConfigPageViewModel),
                    new UIPropertyMetadata(false));

        public bool EnableNewControlPoint
        {
            get
            {
                return (bool)GetValue(EnableNewControlPointProperty);
            }
            set
            {
                SetValue(EnableNewControlPointProperty, value);
            }
        }

        public static readonly DependencyProperty EnableUpProperty =
                DependencyProperty.Register(
                    "EnableUp",
                    typeof(bool),
                    typeof(PatrolGeneralConfigPageViewModel),
                    new UIPropertyMetadata(false));

        public bool EnableUp
        {
            get
            {
                return (bool)GetValue(EnableUpProperty);
            }
            set
            {
                SetValue(EnableUpProperty, value);
            }
        }

        public static readonly DependencyProperty EnableDownProperty =
                DependencyProperty.Register(
                    "EnableDown",
                    typeof(bool),
                    typeof(PatrolGeneralConfigPageViewModel),
                    new UIPropertyMetadata(false));

        public bool EnableDown
        {
            get
            {
                return (bool)GetValue(EnableDownProperty);
            }
            set
            {
                SetValue(EnableDownProperty, value);
            }
        }

        public static readonly DependencyProperty EnableDeleteProperty =
                DependencyProperty.Register(
                    "EnableDelete",
                    typeof(bool),
                    typeof(PatrolGeneralConfigPageViewModel),
                    new UIPropertyMetadata(false));

        public bool EnableDelete
        {
            get
            {
                return (bool)GetValue(EnableDeleteProperty);
            }
            set
            {
                SetValue(EnableDeleteProperty, value);
            }
        }

        public static readonly DependencyProperty EnableEditProperty =
                DependencyProperty.Register(
                    "EnableEdit",
                    typeof(bool),
                    typeof(PatrolGeneralConfigPageViewModel),
                    new UIPropertyMetadata(false));

        public bool EnableEdit
        {
            get
            {
                return (bool)GetValue(EnableEditProperty);
            }
            set
            {
                SetValue(EnableEditProperty, value);
            }
        }

        /// <summary>
        /// Held in whole seconds while the entity stores milliseconds. UpdateViewModel divides by
        /// 1000 and UpdateEntity multiplies by 1000, so a DefaultTime of 5000 shows here as 5.
        /// </summary>
        public static readonly DependencyProperty DefaultPauseProperty =
                DependencyProperty.Register(
                    "DefaultPause",
                    typeof(int),
                    typeof(PatrolGeneralConfigPageViewModel),
                    new UIPropertyMetadata(OnPagePropertyChanged));

        public int DefaultPause
        {
            get
            {
                return (int)GetValue(DefaultPauseProperty);
            }
            set
            {
                SetValue(DefaultPauseProperty, value);
            }
        }
        
        /// <summary>
        /// Stays null until UpdateViewModel assigns a new RelayCommand to it, as do the other
        /// command fields.
        /// </summary>
        private ICommand _newGroupCommand;
        private ICommand _newPauseCommand;
        private ICommand _newControlPointCommand;
        private ICommand _goUpCommand;
        private ICommand _goDownCommand;
        private ICommand _editCommand;
        private ICommand _deleteCommand;

        public ICommand NewGroupCommand
        {
            get { return _newGroupCommand; }
            // Skips equal values, but UpdateViewModel always passes a new RelayCommand instance,
            // so each reload raises the notification for every command.
            private set
            {
                if (object.Equals(_newGroupCommand, value))
                {
                    return;
                }

                _newGroupCommand = value;
                RaisePropertyChanged("NewGroupCommand");
            }
        }

        public ICommand NewPauseCommand
        {
            get { return _newPauseCommand; }
            private set
            {
                if (object.Equals(_newPauseCommand, value))
                {
                    return;
                }

                _newPauseCommand = value;
                RaisePropertyChanged("NewPauseCommand");
            }
        }

        public ICommand NewControlPointCommand
        {
            get { return _newControlPointCommand; }
            private set
            {
                if (object.Equals(_newControlPointCommand, value))
                {
                    return;
                }

                _newControlPointCommand = value;
                RaisePropertyChanged("NewControlPointCommand");
            }
        }

        public ICommand GoUpCommand
        {
            get { return _goUpCommand; }
            private set
            {
                if (object.Equals(_goUpCommand, value))
                {
                    return;
                }

                _goUpCommand = value;
                RaisePropertyChanged("GoUpCommand");
            }
        }

        public ICommand GoDownCommand
        {
            get { return _goDownCommand; }
            private set
            {
                if (object.Equals(_goDownCommand, value))
                {
                    return;
                }

                _goDownCommand = value;
                RaisePropertyChanged("GoDownCommand");
            }
        }

        public ICommand EditCommand
        {
            get { return _editCommand; }
            private set
            {
                if (object.Equals(_editCommand, value))
                {
                    return;
                }

                _editCommand = value;
                RaisePropertyChanged("EditCommand");
            }
        }

        public ICommand DeleteCommand
        {
            get { return _deleteCommand; }
            private set
            {
                if (object.Equals(_deleteCommand, value))
                {
                    return;
                }

                _deleteCommand = value;
                RaisePropertyChanged("DeleteCommand");
            }
        }

        #region PatrolGroup selection

        /// <summary>
        /// Holds the source tree that items are dragged from. UpdateViewModel rebuilds it from the
        /// branch entity of the patrol's layer.
        /// </summary>
        private PatrolTreeViewModel _patrolTreeViewModel = null;
        public PatrolTreeViewModel PatrolTreeViewModel
        {
            get
            {
                return _patrolTreeViewModel;
            }
            set
            {
                if (object.Equals(_patrolTreeViewModel, value))
                {
                    return;
                }

                _patrolTreeViewModel = value;
                RaisePropertyChanged("PatrolTreeViewModel");
            }
        }

        /// <summary>
        /// Three-state aggregate over the camera, layout and digital preset entries: true if all
        /// show in the focus tile, false if none do or there are none, and null if they are mixed.
        /// It is recomputed on each read.
        /// </summary>
        public bool? ShowAllInFocusTile
        {
            get
            {
                return CalculateShowAllInFocusTile();
            }
            set
            {
                // A null (indeterminate) value changes no entry. The notification still fires, so
                // a bound check box re-reads the computed state instead of keeping null.
                if (value != null)
                    ApplyShowAllInFocusTileToEntries(value.Value);

                OnPropertyChanged(false, "ShowAllInFocusTile");
            }
        }
        

        #endregion
        #endregion

        #region Properties
        /// <summary>
        /// Backing field for LoopEnabled. It is loaded from and written back to
        /// PatrolEntity.EnableLoop.
        /// </summary>
        private bool _loopEnabled = false;
        /// <summary>
        /// Gets the patrol entity
        /// </summary>
        public SolneDor.BusinessLogic.HeavyweightEntities.Patrol PatrolEntity
        {
            get;
            private set;
        }

        /// <summary>
        /// Raises its notification only when the value actually changes.
        /// </summary>
        public bool LoopEnabled
        {
            get { return _loopEnabled; }
            set
            {
                if (_loopEnabled != value)
                {
                    _loopEnabled = value;
                    OnPropertyChanged(false, "LoopEnabled");
                }
            }
        }

        /// <summary>
        /// Gets or sets the view model of the patrol view
        /// </summary>
        public PatrolViewModel PatrolViewModel
        {
            // Owns the groups, the entries and the current selection that nearly every method here
            // reads. It is replaced on each UpdateViewModel.
            get { return _patrolViewModel; }
            private set
            {
                if (object.Equals(_patrolViewModel, value))
                {
                    return;
                }

                _patrolViewModel = value;
                RaisePropertyChanged("PatrolViewModel");
            }
        }

        private PatrolViewModel _patrolViewModel;

        #endregion

        #region Constructor
        /// <summary>
        /// The caption is set while IgnoreModified is true, the same flag this class checks before
        /// raising Modified, so building the page does not count as an edit.
        /// </summary>
        public PatrolGeneralConfigPageViewModel()
        {
            IgnoreModified = true;
            this.PageCaption = Resource1.Common_General;
            IgnoreModified = false;
        }
        #endregion

        #region General Methods

        /// <summary>
        /// Recomputes every Enable flag from the current selection. With no selection, all of them
        /// are cleared. Any selection enables adding pauses, adding control points and deleting.
        /// Edit is enabled only for groups and for the entry kinds listed below. Up and down start
        /// enabled and are then cleared at the boundaries of the group list or of the selected
        /// entry's group.
        /// </summary>
        public void OnExtendedTreeSelectedEntryChanged()
        {
            
            // 1. If IsNothingSelected, then disable all other buttons
            if (PatrolViewModel.SelectedViewModel == null)
            {
                // Clears every selection-dependent flag before returning, so no button stays
                // enabled from the previous selection.
                EnableDown = false;
                EnableUp = false;
                EnableDelete = false;
                EnableEdit = false;

                EnableNewControlPoint = false;
                EnableNewPause = false;
                return;
            }

            // 2. Enable buttons which always depend on a selection
            EnableNewControlPoint = true;
            EnableNewPause = true;
            EnableDelete = true;

            // Action entries are missing from this list, so selecting one leaves EnableEdit false,
            // and Edit returns without opening a dialog.
            EnableEdit = this.SelectedEntry is PatrolGroupViewModel ||
                        (this.SelectedEntry is PatrolEntryViewModel && ((PatrolEntryViewModel)this.SelectedEntry).Model is PatrolWaitEntry)||
                        (this.SelectedEntry is PatrolEntryViewModel && ((PatrolEntryViewModel)this.SelectedEntry).Model is PatrolCameraEntry) ||
                        (this.SelectedEntry is PatrolEntryViewModel && ((PatrolEntryViewModel)this.SelectedEntry).Model is PatrolLayoutEntry) ||
                        (this.SelectedEntry is PatrolEntryViewModel && ((PatrolEntryViewModel)this.SelectedEntry).Model is PatrolLayerEntry) ||
                        (this.SelectedEntry is PatrolEntryViewModel && ((PatrolEntryViewModel)this.SelectedEntry).Model is PatrolControlPointEntry) ||
                        (this.SelectedEntry is PatrolEntryViewModel && ((PatrolEntryViewModel)this.SelectedEntry).Model is PatrolDigitalPresetEntry);

            // 3. Check up and down (1. should have been made)
            if (PatrolViewModel.Groups.Count <= 0)
            {
                // Without groups nothing can move. Returning here keeps the boundary checks below
                // from indexing Groups[0] on an empty list.
                EnableUp = false;
                EnableDown = false;
                return;
            }
           
            // Both directions start enabled. The checks below only take them away, so a group that
            // is both first and last (the only group) ends with both cleared.
            EnableUp = true;
            EnableDown = true;

            // 4. Check, if an group is selected
            if (PatrolViewModel.IsGroupSelected())
            {
                // If the group are on the top, then Move Up ist not possible
                if (PatrolViewModel.SelectedViewModel == PatrolViewModel.Groups[0])
                    EnableUp = false;

                // If the group are at bottom, then Move Down ist not possible
                if (PatrolViewModel.SelectedViewModel == PatrolViewModel.Groups[PatrolViewModel.Groups.Count - 1])
                    EnableDown = false;
            }

            // 5. Check, if an entry is selected
            if (PatrolViewModel.IsEntrySelected())
            {
                // Entries move only within their own group, so the first entry of a group cannot
                // move up even when an earlier group exists. For example, in a group holding [P,
                // Q], selecting P clears EnableUp and leaves EnableDown set.
                if (IsFirstEntryInGroup(PatrolViewModel.SelectedPatrolEntryViewModel))
                    EnableUp = false;

                if (IsLastEntryInGroup(PatrolViewModel.SelectedPatrolEntryViewModel))
                    EnableDown = false;
            }
        }

        /// <summary>
        /// Check if the entry is the first entry in the group
        /// </summary>
        /// <param name="entryVM">Entry, which should be checked</param>
        /// <returns>True, if the entry is the first element</returns>
        public bool IsFirstEntryInGroup(PatrolEntryViewModel entryVM)
        {
            // Compares references with whatever GetFirstInGroup returns for the entry's group. The
            // result is true only if it is this same view model instance.
            PatrolGroupViewModel group = PatrolViewModel.GetGroupForEntry(entryVM);
            if (PatrolViewModel.GetFirstInGroup(group) == entryVM)
                return true;

            return false;
        }

        /// <summary>
        /// Check if the entry is the last entry in the group
        /// </summary>
        /// <param name="entryVM">Entry, which should be checked</param>
        /// <returns>True, if the entry is the last element</returns>
        public bool IsLastEntryInGroup(PatrolEntryViewModel entryVM)
        {
            // Mirrors IsFirstEntryInGroup, using GetLastInGroup. For an entry that is alone in its
            // group both checks are true, so both move buttons are disabled.
            PatrolGroupViewModel group = PatrolViewModel.GetGroupForEntry(entryVM);
            if (PatrolViewModel.GetLastInGroup(group) == entryVM)
                return true;

            return false;
        }

        #endregion

        #region ConfigPage Methods
        /// <summary>
        /// Updates the view model from (xml) entity
        /// </summary>
        /// <param name="entityAgent">The entity agent</param>
        /// <param name="ignoreModified">Flag to tell if the modified flag should be ignored</param>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            // The base call runs first because LayerHeavyweightEntity, LayerLightweightEntity and
            // IgnoreModified, which the lines below use, come from the base page.
            base.UpdateViewModel(entityAgent, ignoreModified);

            // Held true for the whole load so that assigning Name, DefaultPause, LoopEnabled and
            // ShowAllInFocusTile is not reported as a user edit. It is reset to false at the end,
            // whatever the ignoreModified argument was.
            IgnoreModified = true;

            PatrolEntity = (SolneDor.BusinessLogic.HeavyweightEntities.Patrol)this.LayerHeavyweightEntity;
            this.Name = LayerHeavyweightEntity.Name;
            // Converts milliseconds to seconds with truncation: a DefaultTime of 2500 gives a
            // DefaultPause of 2, and UpdateEntity then writes back 2000.
            this.DefaultPause = (int)(PatrolEntity.DefaultTime / 1000);

            // The commands are recreated on every load. Each wraps a method of this instance and
            // ignores its parameter.
            this.NewGroupCommand = new RelayCommand(
                (object param) =>
                {
                    NewGroup();
                }
                );

            this.NewPauseCommand = new RelayCommand(
                (object param) =>
                {
                    NewPause();
                }
                );

            this.NewControlPointCommand = new RelayCommand(
                (object param) =>
                {
                    NewControlPoint();
                }
                );

            this.GoUpCommand = new RelayCommand(
                (object param) =>
                {
                    MoveUp();
                }
                );

            this.GoDownCommand = new RelayCommand(
                (object param) =>
                {
                    MoveDown();
                }
                );

            this.EditCommand = new RelayCommand(
                (object param) =>
                {
                    Edit();
                }
                );

            this.DeleteCommand = new RelayCommand(
                (object param) =>
                {
                    Delete();
                }
                );

            // The source tree covers the branch that the patrol's layer belongs to, looked up
            // through the passed entity agent.
            LightweightEntity branchEntity = entityAgent.GetLightweightEntity(this.LayerLightweightEntity.GetBranchID());
            this.PatrolTreeViewModel = new PatrolTreeViewModel(branchEntity);

            // A fresh PatrolViewModel replaces any earlier one. Init fills it from the patrol
            // entity, and everything that reads Groups depends on that.
            PatrolViewModel = new PatrolViewModel(this.LayerLightweightEntity);
            PatrolViewModel.Init(PatrolEntity);

            LoopEnabled = PatrolEntity.EnableLoop;

            // Assigning the computed value runs the setter. When the entries agree, it writes that
            // same value back to every focus-tile entry and calls Update on each; when they are
            // mixed, it only raises the notification.
            ShowAllInFocusTile = CalculateShowAllInFocusTile();
            
            IgnoreModified = false;
        }

        
        /// <summary>
        /// Writes the page back into the patrol entity, converting seconds to milliseconds: a
        /// DefaultPause of 5 becomes a DefaultTime of 5000.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            this.LayerHeavyweightEntity.Name = this.Name;
            PatrolEntity.DefaultTime = DefaultPause * 1000;
            PatrolEntity.EnableLoop = LoopEnabled;

            ArrayList patrolGroups = new ArrayList();

            // Each group first refreshes its model from its view model; only then is that model
            // collected, in the order shown in the tree.
            foreach (PatrolGroupViewModel group in PatrolViewModel.Groups)
            {
                group.UpdateModel();
                patrolGroups.Add(group.Model);
            }

            // if no wait entry is set to default, set it now
            foreach (PatrolGroupViewModel group in PatrolViewModel.Groups)
            {
                foreach (PatrolEntryViewModel entry in group.Entries)
                {
                    var waitEntry = entry.Model as PatrolWaitEntry;

                    if (waitEntry != null && waitEntry.UseDefaultTime && waitEntry.Time != PatrolEntity.DefaultTime)
                        waitEntry.Time = PatrolEntity.DefaultTime;
                }
            }

            // The groups collection on the entity is replaced as a whole, so groups deleted in the
            // view model are not kept.
            PatrolEntity.PatrolGroups = patrolGroups;
        }

        /// <summary>
        /// Asks for a group name in a modal dialog. Cancelling or leaving the name null or empty
        /// adds nothing. A name made only of spaces passes the length check. The new group is
        /// appended after all existing groups and needs no selection.
        /// </summary>
        public void NewGroup()
        {
            PatrolGroupNameDialog dlg = new PatrolGroupNameDialog();
            PatrolNewGroupOrControlPointNameViewModel groupVM = new PatrolNewGroupOrControlPointNameViewModel();
            dlg.DataContext = groupVM;

            if (dlg.ShowDialog() != true)
            {
                return;
            }

            // Add Group
            string name = groupVM.Name;
            if (name == null || name.Length <= 0)
            {
                return;
            }

            PatrolGroup group = new PatrolGroup();
            group.Name = name;
            // The view model is built with the patrol's installation ID, the same ID the other new
            // entries here use.
            PatrolGroupViewModel groupModel = new PatrolGroupViewModel(this.PatrolEntity.InstallationID, group);
            PatrolViewModel.Groups.Add(groupModel);

            if (!IgnoreModified)
                Modified(this, null);
        }

        /// <summary>
        /// Adds a wait entry to the selected group, or to the group of the selected entry. It is
        /// appended at the end of that group, not after the selected entry.
        /// </summary>
        public void NewPause()
        {
            // 1. If no entry or group is selected, just quit.
            if (PatrolViewModel.SelectedViewModel == null)
            {
                return;
            }

            // Same constructor as in Edit(PatrolWaitEntry), where it receives the entry's standard
            // flag and its time in seconds. Here the standard flag is set and the default pause
            // fills both seconds values.
            PatrolNewPauseViewModel waitVM = new PatrolNewPauseViewModel(true, DefaultPause, DefaultPause);
            PatrolPauseDialog dlg = new PatrolPauseDialog();
            dlg.DataContext = waitVM;

            if (dlg.ShowDialog() != true)
            {
                return;
            }

            int duration;
            bool useStandard = waitVM.UseStandard;

            // The dialog works in seconds and the entry in milliseconds. With the standard option,
            // the current DefaultPause is used, for example 5 becomes 5000; otherwise a typed 7
            // becomes 7000.
            if (useStandard)
            {
                duration = DefaultPause * 1000;
            }
            else  // If User overwrites duration
            {
                duration = waitVM.Duration * 1000;
            }

            // 2. If an entry is selected, select the group of the entry.
            PatrolGroupViewModel group;
            // When the selection is not an entry, it is taken to be a group; the cast relies on
            // that.
            if (PatrolViewModel.IsEntrySelected())
                group = PatrolViewModel.GetGroupForEntry((PatrolEntryViewModel)PatrolViewModel.SelectedViewModel);
            else
                group = (PatrolGroupViewModel)this.SelectedEntry;


            PatrolWaitEntry wait = new PatrolWaitEntry(duration, useStandard);
            PatrolEntryViewModel entry = new PatrolEntryViewModel(this.LayerHeavyweightEntity.InstallationID, wait);
            group.Entries.Add(entry);

            if (!IgnoreModified)
                Modified(this, null);
        }

        /// <summary>
        /// Works like NewPause but asks for a name, so cancelling or leaving the name empty exits
        /// before any group is looked up. The new control point is appended at the end of the
        /// group.
        /// </summary>
        public void NewControlPoint()
        {
            if (PatrolViewModel.SelectedViewModel == null)
            {
                return;
            }

            PatrolControlPointNameDialog dlg = new PatrolControlPointNameDialog();
            PatrolNewGroupOrControlPointNameViewModel groupVM = new PatrolNewGroupOrControlPointNameViewModel();
            dlg.DataContext = groupVM;

            if (dlg.ShowDialog() != true)
            {
                return;
            }

            string name = groupVM.Name;
            if (name == null || name.Length <= 0)
            {
                return;
            }

            // If an entry is selected, select the group of the entry.
            PatrolGroupViewModel group;
            if (PatrolViewModel.IsEntrySelected())
                group = PatrolViewModel.GetGroupForEntry((PatrolEntryViewModel)PatrolViewModel.SelectedViewModel);
            else
                group = (PatrolGroupViewModel)this.SelectedEntry;

            // Add Controlpoint
            PatrolControlPointEntry control = new PatrolControlPointEntry(name);
            PatrolEntryViewModel entry = new PatrolEntryViewModel(this.LayerHeavyweightEntity.InstallationID, control);
            group.Entries.Add(entry);

            if (!IgnoreModified)
                Modified(this, null);
        }

        /// <summary>
        /// Precondition: the selected group is not the first. OnExtendedTreeSelectedEntryChanged
        /// clears EnableUp in that case. Removing the group and inserting it one index lower swaps
        /// it with its predecessor, for example index 2 in [A, B, C] gives [A, C, B].
        /// </summary>
        public void MoveUpGroup()
        {
            PatrolGroupViewModel group = PatrolViewModel.SelectedPatrolGroupViewModel;
            int groupIndex = PatrolViewModel.GetGroupIndex(group);
            PatrolViewModel.Groups.Remove(group);
            PatrolViewModel.Groups.Insert(groupIndex - 1, group);
        }

        /// <summary>
        /// Precondition: the selected group is not the last. After Remove the list is one shorter,
        /// so inserting at the old index plus one places the group one step down: B at index 1 in
        /// [A, B, C] gives [A, C] and then [A, C, B].
        /// </summary>
        public void MoveDownGroup()
        {
            PatrolGroupViewModel group = PatrolViewModel.SelectedPatrolGroupViewModel;
            int groupIndex = PatrolViewModel.GetGroupIndex(group);
            PatrolViewModel.Groups.Remove(group);
            PatrolViewModel.Groups.Insert(groupIndex + 1, group);
        }

        /// <summary>
        /// Moves within the owning group only, in the same remove-then-insert way as MoveUpGroup.
        /// It requires that the entry is not first in its group, which is the case EnableUp is
        /// cleared for.
        /// </summary>
        public void MoveUpEntry()
        {
            PatrolEntryViewModel entry = PatrolViewModel.SelectedPatrolEntryViewModel;
            PatrolGroupViewModel group = PatrolViewModel.GetGroupForEntry(entry);
            int entryIndex = PatrolViewModel.GetEntryIndex(group, entry);
            group.Entries.Remove(entry);
            group.Entries.Insert(entryIndex - 1, entry);

            if (!IgnoreModified)
                Modified(this, null);
        }

        /// <summary>
        /// The mirror of MoveUpEntry. It requires that the entry is not last in its group.
        /// </summary>
        public void MoveDownEntry()
        {
            PatrolEntryViewModel entry = PatrolViewModel.SelectedPatrolEntryViewModel;
            PatrolGroupViewModel group = PatrolViewModel.GetGroupForEntry(entry);
            int entryIndex = PatrolViewModel.GetEntryIndex(group, entry);
            group.Entries.Remove(entry);
            group.Entries.Insert(entryIndex + 1, entry);

            if (!IgnoreModified)
                Modified(this, null);
        }

        /// <summary>
        /// Dispatches to the entry or the group variant. Group moves do not raise Modified
        /// themselves, so this method raises it; for entry moves it is raised both there and here.
        /// </summary>
        public void MoveUp()
        {
            if (PatrolViewModel.SelectedViewModel == null)
            {
                return;
            }

            if (PatrolViewModel.IsEntrySelected())
                MoveUpEntry();
            else
                MoveUpGroup();

            if (!IgnoreModified)
                Modified(this, null);
        }

        /// <summary>
        /// The mirror of MoveUp, with the same dispatch and the same Modified handling.
        /// </summary>
        public void MoveDown()
        {
            if (PatrolViewModel.SelectedViewModel == null)
            {
                return;
            }
            

            if (PatrolViewModel.IsEntrySelected())
                MoveDownEntry();
            else
                MoveDownGroup();

            if (!IgnoreModified)
                Modified(this, null);
        }

        /// <summary>
        /// Renames a control point in place. The dialog opens with the current name, and cancelling
        /// or leaving it empty keeps the old name.
        /// </summary>
        public void Edit(PatrolControlPointEntry entry)
        {
            PatrolControlPointNameDialog dlg = new PatrolControlPointNameDialog();
            PatrolNewGroupOrControlPointNameViewModel groupVM = new PatrolNewGroupOrControlPointNameViewModel();
            dlg.DataContext = groupVM;
            groupVM.Name = entry.Name;

            if (dlg.ShowDialog() != true)
            {
                return;
            }

            // Edit Controlpoint
            string name = groupVM.Name;
            if (name == null || name.Length <= 0)
            {
                return;
            }

            entry.Name = name;

            if (!IgnoreModified)
                Modified(this, null);
        }

        /// <summary>
        /// Reopens the pause dialog with the entry's standard flag, the default pause and the
        /// entry's time in seconds. For example, a Time of 7000 shows as 7.
        /// </summary>
        public void Edit(PatrolWaitEntry entry)
        {
            PatrolPauseDialog dlg = new PatrolPauseDialog();
            PatrolNewPauseViewModel waitVM = new PatrolNewPauseViewModel(entry.UseDefaultTime, DefaultPause, (int)(entry.Time / 1000));
            dlg.DataContext = waitVM;

            if (dlg.ShowDialog() != true)
            {
                return;
            }

            int duration;
            bool useStandard = waitVM.UseStandard;

            // The standard option takes the default that holds now, not the one the entry was made
            // with, so Time follows the current DefaultPause.
            if (useStandard)
            {
                duration = DefaultPause * 1000;

            }
            else  // If User overwrites duration
            {
                duration = waitVM.Duration * 1000;
            }

            entry.Time = duration;
            entry.UseDefaultTime = useStandard;

            if (!IgnoreModified)
                Modified(this, null);
        }

        /// <summary>
        /// Handles the camera, layout, layer and digital preset entries that Edit lets through. It
        /// fills the window dialog from the entry, writes the result back only if the dialog is
        /// confirmed, and then recomputes the shared focus-tile state.
        /// </summary>
        void EditWindow(PatrolEntryViewModel entry)
        {
            var dialog = new PatrolWindowDialog();
            var windowViewModel = new PatrolWindowViewModel();

            dialog.DataContext = windowViewModel;

            UpdateWindowViewModel(entry, windowViewModel);

            if (dialog.ShowDialog() != true)
            {
                return;
            }

            UpdateEntry(entry, windowViewModel);

            // Changing one entry's flag can turn the aggregate into all, none or mixed.
            // Reassigning it keeps the bound check box in step.
            ShowAllInFocusTile = CalculateShowAllInFocusTile();

            if (!IgnoreModified)
                Modified(this, null);
        }

        /// <summary>
        /// Copies the dialog's values into whichever of the four entry kinds the model is, then
        /// passes the changed model back to its view model. Layer entries take only the window
        /// index, since they have no ShowInFocusTile. Any other kind is left untouched.
        /// </summary>
        private void UpdateEntry(PatrolEntryViewModel entryViewModel, PatrolWindowViewModel windowViewModel)
        {
            {
                if (entryViewModel.Model is PatrolCameraEntry patrolCameraEntry)
                {
                    patrolCameraEntry.Window = windowViewModel.WindowIndex;
                    patrolCameraEntry.ShowInFocusTile = windowViewModel.ShowInFocusTile;
                    entryViewModel.Update(this.PatrolEntity.InstallationID, patrolCameraEntry);
                    return;
                }
            }

            {
                if (entryViewModel.Model is PatrolLayoutEntry patrolLayoutEntry)
                {
                    patrolLayoutEntry.Window = windowViewModel.WindowIndex;
                    patrolLayoutEntry.ShowInFocusTile = windowViewModel.ShowInFocusTile;
                    entryViewModel.Update(this.PatrolEntity.InstallationID, patrolLayoutEntry);
                    return;
                }
            }

            {
                if (entryViewModel.Model is PatrolLayerEntry patrolLayerEntry)
                {
                    patrolLayerEntry.Window = windowViewModel.WindowIndex;
                    entryViewModel.Update(this.PatrolEntity.InstallationID, patrolLayerEntry);
                    return;
                }
            }

            {
                if (entryViewModel.Model is PatrolDigitalPresetEntry patrolDigitalPresetEntry)
                {
                    patrolDigitalPresetEntry.Window = windowViewModel.WindowIndex;
                    patrolDigitalPresetEntry.ShowInFocusTile = windowViewModel.ShowInFocusTile;
                    entryViewModel.Update(this.PatrolEntity.InstallationID, patrolDigitalPresetEntry);
                    return;
                }
            }
        }

        /// <summary>
        /// Loads the dialog from the entry. IsShowInFocusTileAvailable is false only for layer
        /// entries, so the dialog knows not to offer the focus-tile option for them.
        /// </summary>
        private void UpdateWindowViewModel(PatrolEntryViewModel entryViewModel, PatrolWindowViewModel windowViewModel)
        {
            {
                if (entryViewModel.Model is PatrolCameraEntry patrolCameraEntry)
                {
                    windowViewModel.WindowIndex = patrolCameraEntry.Window;
                    windowViewModel.IsShowInFocusTileAvailable = true;
                    windowViewModel.ShowInFocusTile = patrolCameraEntry.ShowInFocusTile;
                    return;
                }
            }

            {
                if (entryViewModel.Model is PatrolLayoutEntry patrolLayoutEntry)
                {
                    windowViewModel.WindowIndex = patrolLayoutEntry.Window;
                    windowViewModel.IsShowInFocusTileAvailable = true;
                    windowViewModel.ShowInFocusTile = patrolLayoutEntry.ShowInFocusTile;
                    return;
                }
            }

            {
                if (entryViewModel.Model is PatrolLayerEntry patrolLayerEntry)
                {
                    windowViewModel.WindowIndex = patrolLayerEntry.Window;
                    windowViewModel.IsShowInFocusTileAvailable = false;
                    return;
                }
            }

            {
                if (entryViewModel.Model is PatrolDigitalPresetEntry patrolDigitalPresetEntry)
                {
                    windowViewModel.WindowIndex = patrolDigitalPresetEntry.Window;
                    windowViewModel.IsShowInFocusTileAvailable = true;
                    windowViewModel.ShowInFocusTile = patrolDigitalPresetEntry.ShowInFocusTile;
                    return;
                }
            }
        }

        /// <summary>
        /// Opens the editor that fits the selection: a rename dialog for groups, a name dialog for
        /// control points, the pause dialog for wait entries, and the window dialog for the rest.
        /// The EnableEdit check keeps out action entries and empty selections.
        /// </summary>
        public void Edit()
        {
            if (!EnableEdit)
            {
                return;
            }

            if (PatrolViewModel.SelectedViewModel == null)
            {
                return;
            }
             
            // If a group is selected:
            if (PatrolViewModel.SelectedViewModel is PatrolGroupViewModel)
            {
                PatrolGroupViewModel group = (PatrolGroupViewModel)PatrolViewModel.SelectedViewModel;
                PatrolGroupNameDialog dlg = new PatrolGroupNameDialog();
                PatrolNewGroupOrControlPointNameViewModel groupVM = new PatrolNewGroupOrControlPointNameViewModel();
                dlg.DataContext = groupVM;
                // Prefills the dialog with the group's current text. A confirmed, non-empty name
                // replaces DisplayText, and any other result keeps it.
                groupVM.Name = group.DisplayText;

                if (dlg.ShowDialog() != true)
                {
                    return;
                }

                // Rename Group
                string name = groupVM.Name;
                if (name == null || name.Length <= 0)
                {
                    return;
                }

                group.DisplayText = name;

                if (!IgnoreModified)
                    Modified(this, null);
            }
            // if an entry is selected:
            else
            {
                PatrolEntryViewModel entry = PatrolViewModel.SelectedViewModel as PatrolEntryViewModel;
                if(entry?.Model is PatrolControlPointEntry)
                {
                    Edit((PatrolControlPointEntry)entry.Model);
                    // Passes the edited model back to the entry view model so the tree can show
                    // the new name.
                    entry.Update(this.PatrolEntity.InstallationID, (PatrolControlPointEntry)entry.Model);

                    if (!IgnoreModified)
                        Modified(this, null);
                }
                else if (entry?.Model is PatrolWaitEntry)
                {
                    Edit((PatrolWaitEntry)entry.Model);
                    // Passes the edited wait model back to its entry view model so the tree can
                    // show the new duration.
                    entry.Update(this.PatrolEntity.InstallationID, (PatrolWaitEntry)entry.Model);

                    if (!IgnoreModified)
                        Modified(this, null);
                }
                else
                {
                    EditWindow(entry);
                }
            }
        }

        /// <summary>
        /// An entry selection takes priority and removes only that entry from its group. Otherwise
        /// the selection is taken to be a group, and the whole group is removed with its entries.
        /// </summary>
        public void Delete()
        {
            if (PatrolViewModel.SelectedViewModel == null)
            {
                return;
            }

            if (PatrolViewModel.SelectedPatrolEntryViewModel != null)
            {
                PatrolViewModel.GetGroupForEntry(PatrolViewModel.SelectedPatrolEntryViewModel).Entries.Remove(
                    PatrolViewModel.SelectedPatrolEntryViewModel);

                // Removing an entry can settle a mixed state. For example, flags [true, false]
                // with the false one removed become true, so the aggregate is recomputed.
                ShowAllInFocusTile = CalculateShowAllInFocusTile();

                if (!IgnoreModified)
                    Modified(this, null);

                return;
            }

            PatrolGroupViewModel groupToDelete = (PatrolGroupViewModel)PatrolViewModel.SelectedViewModel;
            PatrolViewModel.Groups.Remove(groupToDelete);

            ShowAllInFocusTile = CalculateShowAllInFocusTile();

            if (!IgnoreModified)
                Modified(this, null);
        }

        /// <summary>
        /// Looks up the installation by the patrol's ID on each call, rather than using the agent
        /// passed to UpdateViewModel.
        /// </summary>
        public IEntityAgent GetEntityAgent()
        {
            return InstallationManager.GetInstance().GetInstallation(this.LayerHeavyweightEntity.InstallationID).EntityAgent;
        }

        /// <summary>
        /// Sets the move effect only for a node from the source tree, dropped on a group or an
        /// entry, whose entity is a camera, digital preset, layout file, layer or action. In every
        /// other case Effects is left as it was. The filters must match the ones in Drop.
        /// </summary>
        public void DragOver(DropInfo dropInfo)
        {
            if (dropInfo.DragInfo == null)
            {
                return;
            }

            DragInfo di = dropInfo.DragInfo;

            // only accept PatrolTreeNodeViewModels on TreeView
            if (!(di.SourceItem is PatrolTreeNodeViewModel))
            {
                return;
            }

            // only accept drops on a PatrolGroupViewModel or a PatrolEntryViewModel
            if (!(dropInfo.TargetItem is PatrolGroupViewModel) &&
                !(dropInfo.TargetItem is PatrolEntryViewModel))
            {
                return;
            }

            PatrolTreeNodeViewModel patrolTreeViewModel = (PatrolTreeNodeViewModel)di.SourceItem;
            LightweightEntity entity = this.GetEntityAgent().GetLightweightEntity(patrolTreeViewModel.ID);

            // Patrols are rejected before the list of accepted types is checked, so a patrol is
            // refused even if it also matches one of those types.
            if (entity.IsEqualOrSubtypeOf(EntityType.PATROL))
            {
                return;
            }

            // The types Drop accepts get the move effect.
            if (entity.IsEqualOrSubtypeOf(EntityType.CAMERA) ||
                entity.IsEqualOrSubtypeOf(EntityType.DIGITALPRESET) ||
                entity.IsEqualOrSubtypeOf(EntityType.LAYOUTFILE) ||
                entity.IsEqualOrSubtypeOf(EntityType.LAYER) ||
                entity.IsEqualOrSubtypeOf(EntityType.ACTION))
            {
                dropInfo.Effects = DragDropEffects.Move;
            }
        }

        /// <summary>
        /// Creates an entry for the dragged entity and appends it at the end of the target group,
        /// or at the end of the group owning the target entry, whatever the drop position. It opens
        /// on window 0.
        /// </summary>
        public void Drop(DropInfo dropInfo)
        {
            if (dropInfo.DragInfo == null)
            {
                return;
            }

            DragInfo di = dropInfo.DragInfo;

            if (!(di.SourceItem is PatrolTreeNodeViewModel))
            {
                return;
            }

            // only accept drops on a PatrolGroupViewModel or a PatrolEntryViewModel
            if (!(dropInfo.TargetItem is PatrolGroupViewModel) &&
                !(dropInfo.TargetItem is PatrolEntryViewModel))
            {
                return;
            }
            PatrolTreeNodeViewModel patrolTreeViewModel = (PatrolTreeNodeViewModel)di.SourceItem;

            PatrolGroupViewModel groupVM;
            if (dropInfo.TargetItem is PatrolEntryViewModel)
                groupVM = PatrolViewModel.GetGroupForEntry(dropInfo.TargetItem as PatrolEntryViewModel);
            else
                groupVM = (PatrolGroupViewModel)dropInfo.TargetItem;

            LightweightEntity entity = this.GetEntityAgent().GetLightweightEntity(patrolTreeViewModel.ID);

            if (entity.IsEqualOrSubtypeOf(EntityType.PATROL))
            {
                return;
            }

            // New focus-tile entries follow the current aggregate. If all existing ones show in
            // the focus tile, so does the new one; a mixed state or no such entries gives false.
            bool useAllViewsWindow = ShowAllInFocusTile ?? false;

            PatrolEntry element;
            if (entity.IsEqualOrSubtypeOf(EntityType.CAMERA))
            {
                element = new PatrolCameraEntry(entity.ID, 0, useAllViewsWindow);
            }
            else if (entity.IsEqualOrSubtypeOf(EntityType.DIGITALPRESET))
            {
                element = new PatrolDigitalPresetEntry(entity.ID, 0, useAllViewsWindow);
            }
            else if (entity.IsEqualOrSubtypeOf(EntityType.LAYOUTFILE))
            {
                element = new PatrolLayoutEntry(entity.ID, 0, useAllViewsWindow);
            }
            else if (entity.IsEqualOrSubtypeOf(EntityType.LAYER))
            {
                // Layer entries take no focus-tile flag, and action entries take neither a window
                // nor the flag.
                element = new PatrolLayerEntry(entity.ID, 0);
            }
            else if (entity.IsEqualOrSubtypeOf(EntityType.ACTION))
            {
                element = new PatrolActionEntry(entity.ID);
            }
            else
            {
                return;
            }

            PatrolEntryViewModel entry = new PatrolEntryViewModel(this.LayerHeavyweightEntity.InstallationID, element);
            groupVM.Entries.Add(entry);

            // The new entry may change the aggregate, for example by adding a false flag to
            // all-true entries, which makes it mixed.
            ShowAllInFocusTile = CalculateShowAllInFocusTile();

            if (!IgnoreModified)
                Modified(this, null);
        }
        #endregion

        /// <summary>
        /// Checks the name first. An invalid name returns at once, with the base message or, when
        /// that is null or empty, the patrol-specific text formatted with the name. Only a valid
        /// name reaches the base checks.
        /// </summary>
        public override DataValidResult DataValid()
        {
            DataValidResult result = NameValid(this.Name);

            if (!result.IsValid)
            {
                bool useStandardMessage = result.Message == null || result.Message.Equals(String.Empty);

                string entityMessage = string.Format(Resource1.AddEntityNameNotUniquePatrol, this.Name);

                string message = useStandardMessage ? entityMessage : result.Message;

                return new DataValidResult(false, message);
            }

            return base.DataValid();
        }

        #region ShowInFocusTile Helpers

        /// <summary>
        /// Counts the true flags first, so an empty list yields false. For example, [true, true]
        /// gives true, [true, false] gives null, and [] gives false.
        /// </summary>
        private bool? CalculateShowAllInFocusTile()
        {
            var states = GetAllShowInFocusTileStatesOfEntries();

            var countOfTrueValues = states.FindAll(m => m == true).Count;

            if (countOfTrueValues == 0)
            {
                return false;
            }

            int numberOfFalseValues = states.Count - countOfTrueValues;

            if (numberOfFalseValues == 0)
            {
                return true;
            }

            return null;
        }

        /// <summary>
        /// Collects flags only from camera, layout and digital preset entries, group by group in
        /// list order. Wait, control point, layer and action entries add nothing.
        /// </summary>
        private List<bool> GetAllShowInFocusTileStatesOfEntries()
        {
            var result = new List<bool>();

            foreach (var group in PatrolViewModel.Groups)
            {
                foreach (var entry in group.Entries)
                {
                    PatrolEntry patrolEntry = entry.Model;

                    if (patrolEntry is PatrolCameraEntry patrolCameraEntry)
                    {
                        result.Add(patrolCameraEntry.ShowInFocusTile);
                    }
                    else if (patrolEntry is PatrolLayoutEntry patrolLayoutEntry)
                    {
                        result.Add(patrolLayoutEntry.ShowInFocusTile);
                    }
                    else if (patrolEntry is PatrolDigitalPresetEntry patrolDigitalPresetEntry)
                    {
                        result.Add(patrolDigitalPresetEntry.ShowInFocusTile);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Sets the flag on every camera, layout and digital preset entry and calls Update on each,
        /// so the tree shows the new state. Other entry kinds are skipped.
        /// </summary>
        private void ApplyShowAllInFocusTileToEntries(bool value)
        {
            foreach (var group in PatrolViewModel.Groups)
            {
                foreach (var entry in group.Entries)
                {
                    PatrolEntry patrolEntry = entry.Model;

                    if (patrolEntry is PatrolCameraEntry patrolCameraEntry)
                    {
                        patrolCameraEntry.ShowInFocusTile = value;
                        entry.Update(this.PatrolEntity.InstallationID, patrolCameraEntry);
                    }
                    else if (patrolEntry is PatrolLayoutEntry patrolLayoutEntry)
                    {
                        patrolLayoutEntry.ShowInFocusTile = value;
                        entry.Update(this.PatrolEntity.InstallationID, patrolLayoutEntry);
                    }
                    else if (patrolEntry is PatrolDigitalPresetEntry patrolDigitalPresetEntry)
                    {
                        patrolDigitalPresetEntry.ShowInFocusTile = value;
                        entry.Update(this.PatrolEntity.InstallationID, patrolDigitalPresetEntry);
                    }
                }
            }
        }
        #endregion
    }
}
