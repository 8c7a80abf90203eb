/*
 * Edits a tour made of ordered groups, each holding action entries and wait (pause) entries, and
 * keeps toolbar enable flags in step with the tree selection. UpdateViewModel must run first: it
 * loads the Tour from the layer entity, converts its dead time from milliseconds to seconds,
 * creates the commands and builds SequenceViewModel, which every other member reads. The commands
 * and drag-and-drop edit SequenceViewModel's groups in place and call Modified unless
 * IgnoreModified is set. UpdateEntity writes the dead time and the groups, in their current order,
 * back to the Tour, and DataReasonable checks the groups before saving.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.ConfigurationUI.ViewModels.Sequence;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Page view model for a tour's groups and entries; as a DropTarget it receives items dragged
    /// from the SequenceTreeViewModel tree and turns dropped actions into entries.
    /// </summary>
    public class SequenceActionConfigPageViewModel : ConfigPageViewModel, DropTarget
    {
        /// <summary>
        /// Bound to the tree's selection; each change runs OnSelectedEntryChanged, which recomputes
        /// all Enable flags. EnableEdit and NewPause read this value, while the other checks read
        /// SequenceViewModel.SelectedViewModel.
        /// </summary>
        public object SelectedEntry
        {
            get { return GetValue(SelectedEntryProperty); }
            set { SetValue(SelectedEntryProperty, value); }
        }
        /// <summary>
        /// Static callback registered in SelectedEntryProperty's metadata; the cast holds because
        /// the property is registered only on this type.
        /// </summary>
        private static void OnSelectedEntryChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            SequenceActionConfigPageViewModel actionConfigPageViewModel = (SequenceActionConfigPageViewModel)source;
            actionConfigPageViewModel.OnExtendedTreeSelectedEntryChanged();
        }

        /// <summary>
        /// The five Enable flags default to false through their metadata and are set only by
        /// OnExtendedTreeSelectedEntryChanged.
        /// </summary>
        public bool EnableNewPause
        {
            get { return (bool)GetValue(EnableNewPauseProperty); }
            set { SetValue(EnableNewPauseProperty, value); }
        }
        public bool EnableUp
        {
            get { return (bool)GetValue(EnableUpProperty); }
            set { SetValue(EnableUpProperty, value); }
        }
        public bool EnableDown
        {
            get { return (bool)GetValue(EnableDownProperty); }
            set { SetValue(EnableDownProperty, value); }
        }
        public bool EnableEdit
        {
            get { return (bool)GetValue(EnableEditProperty); }
            set { SetValue(EnableEditProperty, value); }
        }
        public bool EnableDelete
        {
            get { return (bool)GetValue(EnableDeleteProperty); }
            set { SetValue(EnableDeleteProperty, value); }
        }

        /// <summary>
        /// Dead time in whole seconds, while the Tour stores milliseconds; UpdateViewModel divides
        /// by 1000 and UpdateEntity multiplies by 1000. Changes go through OnPagePropertyChanged
        /// from the property metadata.
        /// </summary>
        public int DeadTime
        {
            get
            {
                return (int)GetValue(DeadTimeProperty);
            }
            set
            {
                SetValue(DeadTimeProperty, value);
            }
        }

        /// <summary>
        /// All six commands stay null until UpdateViewModel creates them, and a later call replaces
        /// them with new instances.
        /// </summary>
        public ICommand NewGroupCommand { get; private set; }
        public ICommand NewPauseCommand { get; private set; }
        public ICommand GoUpCommand { get; private set; }
        public ICommand GoDownCommand { get; private set; }
        public ICommand EditCommand { get; private set; }
        public ICommand DeleteCommand { get; private set; }

        /// <summary>
        /// Tree of the branch's entities that serves as the drag source for Drop.
        /// </summary>
        public SequenceTreeViewModel SequenceTreeViewModel { get; set; }
        public Tour SequenceEntity { get; private set; }
        public SequenceViewModel SequenceViewModel { get; private set; }
        
        #region SequenceActionConfigPageViewModel


        /// <summary>
        /// IgnoreModified is raised around the caption assignment, the same flag this class checks
        /// before it calls Modified.
        /// </summary>
        public SequenceActionConfigPageViewModel()
        {
            IgnoreModified = true;
            PageCaption = SolneDor.TextResources.Resource1.Configuration_Sequence_Action;
            IgnoreModified = false;
        }
        /// <summary>
        /// With nothing selected, every flag is cleared. Otherwise pause, delete and edit (for a
        /// group or a wait entry) are enabled, and up and down are enabled unless the selection
        /// sits at an edge. For example, with groups [A,B,C] and B selected, both stay true; with A
        /// selected, only EnableUp goes false. An entry is judged within its own group, so the
        /// first entry of the second group cannot move up into the first group.
        /// </summary>
        public void OnExtendedTreeSelectedEntryChanged()
        {
            if (SequenceViewModel.SelectedViewModel == null)
            {
                EnableNewPause = false;
                EnableUp = false;
                EnableDown = false;
                EnableEdit = false;
                EnableDelete = false;
                return;
            }

            EnableNewPause = true;

            //Edit enabled, if group is selected or wait-entry is selected
            EnableEdit = (SelectedEntry is SequenceGroupViewModel || (SelectedEntry is SequenceEntryViewModel && ((SequenceEntryViewModel)SelectedEntry).Model is TourWaitEntry));

            //Delete enabled for all entries
            EnableDelete = true;

            // With no groups there is nothing to reorder, so up and down are both cleared.
            if (SequenceViewModel.Groups.Count <= 0)
            {
                EnableUp = false;
                EnableDown = false;
            }
            else
            {
                EnableUp = true;
                EnableDown = true;

                // Groups are compared by reference to the first and last items of Groups; a single
                // group clears both flags.
                if (SequenceViewModel.IsGroupSelected())
                {
                    if (SequenceViewModel.SelectedViewModel == SequenceViewModel.Groups[0])
                        EnableUp = false;

                    if (SequenceViewModel.SelectedViewModel == SequenceViewModel.Groups[SequenceViewModel.Groups.Count - 1])
                        EnableDown = false;
                }

                // The first and last positions come from SequenceViewModel for the entry's owning
                // group, so an entry that is alone in its group clears both flags.
                if (SequenceViewModel.IsEntrySelected())
                {
                    if (IsFirstEntryInGroup(SequenceViewModel.SelectedSequenceEntryViewModel))
                        EnableUp = false;

                    if (IsLastEntryInGroup(SequenceViewModel.SelectedSequenceEntryViewModel))
                        EnableDown = false;
                }
            }
        }
        /// <summary>
        /// Finds the entry's owning group and compares its first entry by reference with the given
        /// one.
        /// </summary>
        public bool IsFirstEntryInGroup(SequenceEntryViewModel entryVM)
        {
            var groupVM = SequenceViewModel.GetGroupForEntry(entryVM);
            if (SequenceViewModel.GetFirstInGroup(groupVM) == entryVM) { return true; }
            return false;
        }
        /// <summary>
        /// Same approach as IsFirstEntryInGroup, but compared against the group's last entry.
        /// </summary>
        public bool IsLastEntryInGroup(SequenceEntryViewModel entryVM)
        {
            var groupVM = SequenceViewModel.GetGroupForEntry(entryVM);
            if (SequenceViewModel.GetLastInGroup(groupVM) == entryVM) { return true; }
            return false;
        }
        #endregion

        #region Overrides
        /// <summary>
        /// The base update runs first so that LayerHeavyweightEntity and LayerLightweightEntity are
        /// set before the cast to Tour. The remaining loading runs with IgnoreModified set, so that
        /// these assignments do not count as user edits. SequenceViewModel is rebuilt from the Tour
        /// on each call, which drops any edits that were not written back.
        /// </summary>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);
            IgnoreModified = true;

            SequenceEntity = (Tour)LayerHeavyweightEntity;
            // The result is truncated to whole seconds: 2500 ms becomes 2, and it is written back
            // as 2000 ms.
            DeadTime = (int)(SequenceEntity.DeadTime / 1000);

            NewGroupCommand = new RelayCommand(param => NewGroup());
            NewPauseCommand = new RelayCommand(param => NewPause());
            GoUpCommand = new RelayCommand(param => MoveUp());
            GoDownCommand = new RelayCommand(param => MoveDown());
            EditCommand = new RelayCommand(param => Edit());
            DeleteCommand = new RelayCommand(param => Delete());

            // The drag-source tree is rooted at the branch entity of this layer's installation
            // rather than at the tour itself.
            var rootEntity = InstallationManager.GetInstance().GetInstallation(LayerLightweightEntity.InstallationID).EntityAgent.GetLightweightEntity(LayerLightweightEntity.GetBranchID());
            SequenceTreeViewModel = new SequenceTreeViewModel(rootEntity);

            SequenceViewModel = new SequenceViewModel(LayerLightweightEntity);
            SequenceViewModel.Init(SequenceEntity);
            IgnoreModified = false;

        }

        /// <summary>
        /// Converts seconds back to milliseconds (for example, 15 becomes 15000) and replaces
        /// TourGroups with a new list in the current display order, which is how the moves, adds
        /// and deletes reach the entity. Each group's UpdateModel is called before its Model is
        /// collected.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            SequenceEntity.DeadTime = DeadTime * 1000;

            ArrayList list = new ArrayList();
            foreach (SequenceGroupViewModel SequenceGroup in SequenceViewModel.Groups)
            {
                SequenceGroup.UpdateModel();
                list.Add(SequenceGroup.Model);
            }
            SequenceEntity.TourGroups = list;
        }

        /// <summary>
        /// Adds to the base results only while IsSequenceEnabled is true. If every group is empty,
        /// one warning is added. Otherwise the entries are flattened across the groups and checked
        /// for two preset actions on the same service with no wait entry between them.
        /// </summary>
        public override List<DataValidResult> DataReasonable()
        {
            List<DataValidResult> validDataResult = base.DataReasonable();

            if (IsSequenceEnabled())
            {
                bool sequenceHasContent = false;
                foreach (SequenceGroupViewModel SequenceGroup in SequenceViewModel.Groups)
                {
                    if (SequenceGroup.Entries.Count > 0)
                        sequenceHasContent = true;
                }
                if (!sequenceHasContent)
                {
                    validDataResult.Add(new DataValidResult(false, TextResources.Resource1.Warning_NoActions));
                }
                else
                {
                    //At least one entry is being present. Check all entries for invalid presets without time setting.
                    List<SequenceEntryViewModel> entries = new List<SequenceEntryViewModel>(GetAllEntries(SequenceViewModel.Groups));
                    // For each preset action at i, the inner loop scans forward until the next
                    // wait entry. For [P1(svc 5), P2(svc 5), wait] it warns once. For [P1, wait,
                    // P2] it does not warn. For three presets in a row on the same service it
                    // warns twice: P1 finds P2, then P2 finds P3.
                    for (int i = 0; i < entries.Count; i++)
                    {
                        TourActionEntry tourActionEntry = entries[i].Model as TourActionEntry;
                        if (tourActionEntry != null)
                        {
                            // Entities are looked up in the installation held in
                            // ApplicationViewModel's ConfigModeInstallationID; when the action is
                            // not found, that entry is skipped.
                            LightweightEntity actionLightwightEntity = InstallationManager.GetLightweightEntity(ApplicationViewModel.ViewModel.ConfigModeInstallationID, tourActionEntry.ActionID);
                            if (actionLightwightEntity != null
                                && actionLightwightEntity.Type == EntityTypeShort.Preset_9931)
                            {
                                //this is a preset action
                                //search now for the next wait and check if at least one preset action is being requested before the wait action
                                for (int j = i + 1; j < entries.Count; j++)
                                {
                                    TourWaitEntry tourWaitEntry = entries[j].Model as TourWaitEntry;
                                    if (tourWaitEntry != null)
                                    {
                                        // A wait entry ends the look-ahead for this preset,
                                        // because later presets are separated from it by a delay.
                                        break;
                                    }

                                    TourActionEntry nextTourActionEntry = entries[j].Model as TourActionEntry;
                                    if (nextTourActionEntry != null
                                        && nextTourActionEntry.ServiceID == tourActionEntry.ServiceID)
                                    {
                                        LightweightEntity tempActionLightwightEntity = InstallationManager.GetLightweightEntity(ApplicationViewModel.ViewModel.ConfigModeInstallationID, nextTourActionEntry.ActionID);
                                        if (tempActionLightwightEntity != null
                                            && tempActionLightwightEntity.Type == EntityTypeShort.Preset_9931)
                                        {
                                            // The device is looked up by the entry's ServiceID for
                                            // the message; if it is not found, the Unknown text is
                                            // used.
                                            LightweightEntity deviceLightwightEntity = InstallationManager.GetLightweightEntity(ApplicationViewModel.ViewModel.ConfigModeInstallationID, nextTourActionEntry.ServiceID);
                                            validDataResult.Add(new DataValidResult(false,
                                                String.Format(TextResources.Resource1.Warning_PresetsWithoutDelay,
                                                              deviceLightwightEntity == null ? TextResources.Resource1.Unknown : deviceLightwightEntity.LocalizedName)));
                                            // Stops after the first clash, so each preset adds at
                                            // most one warning.
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }


            return validDataResult;
        }

        #endregion

        #region Utility


        /// <summary>
        /// Lazy iterator, walking groups in order and then each group's entries, and yielding only
        /// entries that have a Model.
        /// </summary>
        internal IEnumerable<SequenceEntryViewModel> GetAllEntries(IEnumerable<SequenceGroupViewModel> groups)
        {
            foreach (SequenceGroupViewModel group in groups)
            {
                foreach (SequenceEntryViewModel entry in group.Entries)
                {
                    if (entry.Model != null)
                    {
                        yield return entry;
                    }
                }
            }
        }
        /// <summary>
        /// Checks the current SequenceViewModel.Groups for any wait entry.
        /// </summary>
        internal bool HasPause()
        {
            return HasPause(SequenceViewModel.Groups);
        }

        /// <summary>
        /// A null group sequence returns false; otherwise the result is true as soon as any
        /// flattened entry's Model is a TourWaitEntry.
        /// </summary>
        internal bool HasPause(IEnumerable<SequenceGroupViewModel> groups)
        {
            if (groups == null) { return false; }
            bool hasPause = false;
            foreach (SequenceEntryViewModel Entry in GetAllEntries(groups))
            {
                if (Entry.Model != null && Entry.Model is TourWaitEntry)
                {
                    hasPause = true;
                }
            }
            return hasPause;
        }

        #endregion

        /// <summary>
        /// Returns false when the layer view model is not a SequenceConfigLayerViewModel.
        /// </summary>
        bool IsSequenceEnabled()
        {
            var modeViewModel = ConfigLayerViewModel as SequenceConfigLayerViewModel;
            return modeViewModel != null && modeViewModel.IsSequenceEnabled();
        }

        /// <summary>
        /// Shows the name dialog pre-filled with the default group name and centred on its owner
        /// only when the name view model is not Initialized. UpdateConfiguration is called whatever
        /// the dialog result. A confirmed non-empty name appends a new empty TourGroup at the end;
        /// a cancel or an empty name changes nothing.
        /// </summary>
        public void NewGroup()
        {
            var getNameViewModel = new GetNameViewModel();
            getNameViewModel.Init(ConfigurationManager.Conf.ConfigModeGetNameWindowBounds);
            getNameViewModel.Message = TextResources.Resource1.AddSequenceGroupMessage;

            getNameViewModel.Name = TextResources.Resource1.AddSequenceGroupDefaultName;
            GetNameView view = new GetNameView();
            view.DataContext = getNameViewModel;
            if (!getNameViewModel.Initialized)
            {
                view.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            bool? result = VmsDialogs.ShowDialog(view);
            getNameViewModel.UpdateConfiguration();

            if (result.HasValue && result.Value)
            {
                string name = getNameViewModel.Name;
                if (name == null || name.Length <= 0) return;

                var model = new TourGroup();
                model.Name = name;
                var viewModel = new SequenceGroupViewModel(SequenceEntity.InstallationID, model);
                SequenceViewModel.Groups.Add(viewModel);
                if (!IgnoreModified) Modified(this, null);
            }
        }
        /// <summary>
        /// Needs a selection. The dialog's duration in seconds is stored in milliseconds (for
        /// example, 15 becomes 15000). The pause goes into the selected entry's group, or into the
        /// selected group, and is always appended at the end of that group rather than after the
        /// selected entry.
        /// </summary>
        public void NewPause()
        {
            if (SequenceViewModel.SelectedViewModel == null) return;

            var dialog = new SequencePauseDialog();
            var dataContext = new SequencePauseViewModel();
            dialog.DataContext = dataContext;
            bool? result = dialog.ShowDialog();

            if (result == null || !result.Value) return;

            int duration = 10 * 1000;
            duration = dataContext.Duration * 1000;
            SequenceGroupViewModel group = null;
            if (SequenceViewModel.IsEntrySelected())
            {
                group = SequenceViewModel.GetGroupForEntry((SequenceEntryViewModel)SequenceViewModel.SelectedViewModel);
            }
            else
            {
                // Uses SelectedEntry, the bound property, rather than
                // SequenceViewModel.SelectedViewModel.
                group = (SequenceGroupViewModel)SelectedEntry;
            }
            var entry = new TourWaitEntry(duration);
            var entry_vm = new SequenceEntryViewModel(LayerHeavyweightEntity.InstallationID, entry);
            group.Entries.Add(entry_vm);
            if (!IgnoreModified) Modified(this, null);
        }
        /// <summary>
        /// Remove then insert at the old index minus one: with [A,B,C] and C at index 2, the result
        /// is [A,C,B]. Precondition: the group is not first; EnableUp is cleared in that case.
        /// </summary>
        public void MoveUpGroup()
        {
            SequenceGroupViewModel group = SequenceViewModel.SelectedSequenceGroupViewModel;
            int groupIndex = SequenceViewModel.GetGroupIndex(group);
            SequenceViewModel.Groups.Remove(group);
            SequenceViewModel.Groups.Insert(groupIndex - 1, group);
        }
        /// <summary>
        /// After removal the list is one shorter, so inserting at the old index plus one puts the
        /// group one place later: [A,B,C] with B moved gives [A,C,B]. Precondition: the group is
        /// not last.
        /// </summary>
        public void MoveDownGroup()
        {
            SequenceGroupViewModel group = SequenceViewModel.SelectedSequenceGroupViewModel;
            int groupIndex = SequenceViewModel.GetGroupIndex(group);
            SequenceViewModel.Groups.Remove(group);
            SequenceViewModel.Groups.Insert(groupIndex + 1, group);
        }

        /// <summary>
        /// Moves the entry one place earlier within its own group only, using the same
        /// remove-then-insert steps as MoveUpGroup; precondition: the entry is not the first in its
        /// group.
        /// </summary>
        public void MoveUpEntry()
        {
            SequenceEntryViewModel entry = SequenceViewModel.SelectedSequenceEntryViewModel;
            SequenceGroupViewModel group = SequenceViewModel.GetGroupForEntry(entry);
            int entryIndex = SequenceViewModel.GetEntryIndex(group, entry);

            group.Entries.Remove(entry);
            group.Entries.Insert(entryIndex - 1, entry);
        }

        /// <summary>
        /// Moves the entry one place later within its own group; precondition: the entry is not the
        /// last in its group.
        /// </summary>
        public void MoveDownEntry()
        {
            SequenceEntryViewModel entry = SequenceViewModel.SelectedSequenceEntryViewModel;
            SequenceGroupViewModel group = SequenceViewModel.GetGroupForEntry(entry);
            int entryIndex = SequenceViewModel.GetEntryIndex(group, entry);

            group.Entries.Remove(entry);
            group.Entries.Insert(entryIndex + 1, entry);
        }

        /// <summary>
        /// Chooses between moving an entry or a group based on what is selected, then reports the
        /// change.
        /// </summary>
        public void MoveUp()
        {
            if (SequenceViewModel.SelectedViewModel == null) return;
            if (SequenceViewModel.IsEntrySelected()) MoveUpEntry();
            else MoveUpGroup();

            if (!IgnoreModified) Modified(this, null);

        }
        public void MoveDown()
        {
            if (SequenceViewModel.SelectedViewModel == null) return;
            if (SequenceViewModel.IsEntrySelected()) MoveDownEntry();
            else MoveDownGroup();
            if (!IgnoreModified) Modified(this, null);
        }


        /// <summary>
        /// Pre-fills the dialog with the stored milliseconds as seconds (12000 becomes 12). A
        /// confirmed duration of zero or less leaves the entry unchanged; a positive value is
        /// stored multiplied by 1000.
        /// </summary>
        public void Edit(TourWaitEntry entry)
        {
            var dialog = new SequencePauseDialog();
            var dataContext = new SequencePauseViewModel();
            dialog.DataContext = dataContext;
            dataContext.Duration = (int)(entry.Time / 1000);
            bool? result = dialog.ShowDialog();

            if (result == null || !result.Value) return;
            int duration = 10 * 1000;
            duration = dataContext.Duration;
            if (duration <= 0) return;

            entry.Time = dataContext.Duration * 1000;
            if (!IgnoreModified) Modified(this, null);
        }
        /// <summary>
        /// A selected group gets a rename dialog pre-filled with its DisplayText, and a confirmed
        /// non-empty name replaces that text; Modified is called once the dialog closes. A selected
        /// entry can be edited only if it is a wait entry; action entries are left alone.
        /// </summary>
        public void Edit()
        {
            if (SequenceViewModel.SelectedViewModel == null) return;


            if (SequenceViewModel.SelectedViewModel is SequenceGroupViewModel)
            {
                var groupVm = (SequenceGroupViewModel)SequenceViewModel.SelectedViewModel;
                var updateGroupNameViewModel = new GetNameViewModel();
                updateGroupNameViewModel.Init(ConfigurationManager.Conf.ConfigModeGetNameWindowBounds);
                updateGroupNameViewModel.Message = TextResources.Resource1.AddSequenceGroupMessage;

                updateGroupNameViewModel.Name = groupVm.DisplayText;
                GetNameView view = new GetNameView();
                view.DataContext = updateGroupNameViewModel;
                if (!updateGroupNameViewModel.Initialized)
                {
                    view.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
                bool? result = VmsDialogs.ShowDialog(view);
                updateGroupNameViewModel.UpdateConfiguration();

                if (result.HasValue && result.Value)
                {
                    string name = updateGroupNameViewModel.Name;
                    if (name == null || name.Length <= 0) return;
                    groupVm.DisplayText = name;

                }
                if (!IgnoreModified) Modified(this, null);
                return;
            }


            var viewModel = SequenceViewModel.SelectedViewModel as SequenceEntryViewModel;
            if (viewModel.Model is TourWaitEntry)
            {
                Edit((TourWaitEntry)viewModel.Model);
                // Refreshes the entry view model from the edited wait entry so the tree shows the
                // new duration.
                viewModel.Update(SequenceEntity.InstallationID, (TourWaitEntry)viewModel.Model);

            }

        }
        /// <summary>
        /// An entry is removed from its owning group; otherwise the selection is taken to be a
        /// group, which is removed together with all its entries. No confirmation is asked.
        /// </summary>
        public void Delete()
        {
            if (SequenceViewModel.SelectedViewModel == null) return;
            if (SequenceViewModel.SelectedSequenceEntryViewModel != null)
            {
                SequenceGroupViewModel group = SequenceViewModel.GetGroupForEntry(SequenceViewModel.SelectedSequenceEntryViewModel);
                group.Entries.Remove(SequenceViewModel.SelectedSequenceEntryViewModel);
            }
            else
            {
                SequenceGroupViewModel group = (SequenceGroupViewModel)SequenceViewModel.SelectedViewModel;
                SequenceViewModel.Groups.Remove(group);
            }
            if (!IgnoreModified) Modified(this, null);
        }


        /// <summary>
        /// Entity agent of the installation that owns this page's Tour; used for the drag-and-drop
        /// entity lookups.
        /// </summary>
        public IEntityAgent GetEntityAgent()
        {
            return (InstallationManager.GetInstance().GetInstallation(LayerHeavyweightEntity.InstallationID).EntityAgent);
        }
        /// <summary>
        /// Sets the Move effect only for a tree node dragged onto a group or entry whose entity is
        /// a logical view, physical layout, output group or action; in every other case Effects is
        /// left as it was.
        /// </summary>
        public void DragOver(DropInfo dropInfo)
        {
            if (dropInfo.DragInfo == null) return;

            DragInfo dragInfo = dropInfo.DragInfo;

            if (!(dragInfo.SourceItem is SequenceTreeNodeViewModel))
                return;

            if (dropInfo.TargetItem is SequenceGroupViewModel || dropInfo.TargetItem is SequenceEntryViewModel)
            {
                SequenceTreeNodeViewModel sequencenodevm = (SequenceTreeNodeViewModel)dragInfo.SourceItem;
                LightweightEntity entity = GetEntityAgent().GetLightweightEntity(sequencenodevm.ID);

                // Live nodes are rejected before the type checks, so they are refused even if they
                // also match one of the accepted types.
                if (entity.IsEqualOrSubtypeOf(EntityTypeShort.LiveNode_219800)) return;

                if (entity.IsEqualOrSubtypeOf(EntityTypeShort.LogicalView_210)
                    || entity.IsEqualOrSubtypeOf(EntityTypeShort.PhysicalLayout_75)
                    || entity.IsEqualOrSubtypeOf(EntityTypeShort.OutputGroup_65)
                    || entity.IsEqualOrSubtypeOf(EntityTypeShort.Action_99))
                    dropInfo.Effects = DragDropEffects.Move;

            }
        }

        /// <summary>
        /// Applies the same source and target checks as DragOver, then resolves the target group,
        /// using the owning group when the drop lands on an entry. Only action entities become a
        /// TourActionEntry; the new entry is appended at the end of that group, and any other type
        /// returns without a change.
        /// </summary>
        public void Drop(DropInfo dropInfo)
        {

            if (dropInfo.DragInfo == null) return;

            DragInfo dragInfo = dropInfo.DragInfo;

            if (!(dragInfo.SourceItem is SequenceTreeNodeViewModel))
                return;

            if (!(dropInfo.TargetItem is SequenceGroupViewModel) && !(dropInfo.TargetItem is SequenceEntryViewModel))
                return;

            SequenceTreeNodeViewModel sequencenodevm = (SequenceTreeNodeViewModel)dragInfo.SourceItem;
            SequenceGroupViewModel groupvm = null;

            if (dropInfo.TargetItem is SequenceEntryViewModel)
            {
                groupvm = SequenceViewModel.GetGroupForEntry(dropInfo.TargetItem as SequenceEntryViewModel);
            }
            else
            {
                groupvm = (SequenceGroupViewModel)dropInfo.TargetItem;
            }

            LightweightEntity entity = GetEntityAgent().GetLightweightEntity(sequencenodevm.ID);

            if (entity.IsEqualOrSubtypeOf(EntityTypeShort.LiveNode_219800)) return;

            TourEntry model = null;
            if (entity.IsEqualOrSubtypeOf(EntityTypeShort.Action_99))
            {
                // The second argument comes from ParentID, which is −1 when no parent is found.
                model = new TourActionEntry(entity.ID, ParentID(entity.ID));
            }
            else return;

            var entrvm = new SequenceEntryViewModel(LayerHeavyweightEntity.InstallationID, model);
            groupvm.Entries.Add(entrvm);
            if (!IgnoreModified) Modified(this, null);
        }

        /// <summary>
        /// Returns −1 when the entity or its parent cannot be found. Logical views use their
        /// physical parent and all other types use their logical parent.
        /// </summary>
        private long ParentID(long entityID)
        {
            long parentID = -1;
            LightweightEntity entity = GetEntityAgent().GetLightweightEntity(entityID);
            if (entity != null)
            {
                LightweightEntity parentEntity = null;
                if (entity.IsEqualOrSubtypeOf(EntityTypeShort.LogicalView_210))
                {
                    parentEntity = entity.GetPhysicalParent();
                }
                else
                {
                    parentEntity = entity.GetLogicalParent();
                }

                if (parentEntity != null)
                {
                    parentID = parentEntity.ID;
                }
            }
            return parentID;
        }




        #region Dependency Properties
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Registers OnSelectedEntryChanged so that every selection change refreshes the Enable
        /// flags.
        /// </summary>
        public static readonly DependencyProperty SelectedEntryProperty = DependencyProperty.Register("SelectedEntry", typeof(object), typeof(SequenceActionConfigPageViewModel), new UIPropertyMetadata(OnSelectedEntryChanged));
        public static readonly DependencyProperty EnableNewPauseProperty = DependencyProperty.Register("EnableNewPause", typeof(bool), typeof(SequenceActionConfigPageViewModel), new UIPropertyMetadata(false));
        public static readonly DependencyProperty EnableUpProperty = DependencyProperty.Register("EnableUp", typeof(bool), typeof(SequenceActionConfigPageViewModel), new UIPropertyMetadata(false));
        public static readonly DependencyProperty EnableDownProperty = DependencyProperty.Register("EnableDown", typeof(bool), typeof(SequenceActionConfigPageViewModel), new UIPropertyMetadata(false));
        public static readonly DependencyProperty EnableEditProperty = DependencyProperty.Register("EnableEdit", typeof(bool), typeof(SequenceActionConfigPageViewModel), new UIPropertyMetadata(false));
        public static readonly DependencyProperty EnableDeleteProperty = DependencyProperty.Register("EnableDelete", typeof(bool), typeof(SequenceActionConfigPageViewModel), new UIPropertyMetadata(false));
        /// <summary>
        /// The change callback is the base page's OnPagePropertyChanged, unlike the Enable flags,
        /// which have no callback.
        /// </summary>
        public static readonly DependencyProperty DeadTimeProperty = DependencyProperty.Register("DeadTime", typeof(int), typeof(SequenceActionConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        #endregion
    }
}
