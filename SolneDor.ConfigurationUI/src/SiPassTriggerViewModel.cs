/*
 * View model for editing one SiPass trigger: it holds the trigger's name, enabled and delete
 * flags, a chosen event group, and a node chosen through up to five cascading level lists drawn
 * from a tree, and it turns these back into a SiPassTrigger. SetModel loads a trigger and
 * remembers its node identifier, and Update later rebuilds the level lists from the tree and
 * reselects the path down to that node. A selection at one level refills the next level with that
 * node's children and raises Changed. The event list is rebuilt whenever the group supplier raises
 * GroupsChanged, and it keeps the previous selection by ID when that ID is still present.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using COMClientAPILib;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Derives from DependencyObject so that Name, Enabled and Delete can be WPF dependency
    /// properties that the view binds to.
    /// </summary>
    class SiPassTriggerViewModel : DependencyObject
    {
        /// <summary>
        /// After each rebuild this list holds a "no events" entry with ID -1 first, then the
        /// supplier's groups sorted by name, then one entry for each eObjState value.
        /// </summary>
        public GenericListViewModel<SiPassVirtualEventGroupViewModel> AvailableEvents { get; private set; }
        /// <summary>
        /// Each level list starts with SiPassNode.Empty, and level N+1 holds the children of the
        /// node selected at level N.
        /// </summary>
        public GenericListViewModel<SiPassNode> AvailableLevel1Nodes { get; private set; }
        public GenericListViewModel<SiPassNode> AvailableLevel2Nodes { get; private set; }
        public GenericListViewModel<SiPassNode> AvailableLevel3Nodes { get; private set; }
        public GenericListViewModel<SiPassNode> AvailableLevel4Nodes { get; private set; }
        public GenericListViewModel<SiPassNode> AvailableLevel5Nodes { get; private set; }

        private SiPassEventGroupSupplier _groupSupplier;
        /// <summary>
        /// The tree is fetched through this delegate on every refill, so each refill reads whatever
        /// tree the delegate returns at that moment.
        /// </summary>
        private Func<SiPassTree> _getSiPassTree;
        /// <summary>
        /// Set by SetModel and cleared by Update once the node is found in the tree; it stays set
        /// while the node is not found, so a later Update can try again.
        /// </summary>
        private SiPassNodeIdentifier _originalTriggerNode;
        public long TriggerEntityID;

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public bool Enabled
        {
            get { return (bool)GetValue(EnabledProperty); }
            set { SetValue(EnabledProperty, value); }
        }

        public bool Delete
        {
            get { return (bool)GetValue(DeleteProperty); }
            set { SetValue(DeleteProperty, value); }
        }

        /// <summary>
        /// All five lists are created and hooked before the first fill, so any selection change
        /// raised during UpdateAvailableLevel1Nodes finds the deeper lists in place; the events
        /// list is filled last from the supplier's current groups.
        /// </summary>
        public SiPassTriggerViewModel(SiPassEventGroupSupplier groupSupplier, Func<SiPassTree> getSiPassTreeFunc)
        {
            _groupSupplier = groupSupplier;
            _groupSupplier.GroupsChanged += OnGroupsChanged;

            _getSiPassTree = getSiPassTreeFunc;

            AvailableEvents = new GenericListViewModel<SiPassVirtualEventGroupViewModel>();
            // Choosing an event group only raises Changed and refills nothing.
            AvailableEvents.SelectionChanged += (SiPassVirtualEventGroupViewModel node) => RaiseChanged();

            AvailableLevel1Nodes = new GenericListViewModel<SiPassNode>();
            AvailableLevel1Nodes.SelectionChanged += (node) => OnAvailableLevel1NodesSelectionChanged();
            AvailableLevel2Nodes = new GenericListViewModel<SiPassNode>();
            AvailableLevel2Nodes.SelectionChanged += (node) => OnAvailableLevel2NodesSelectionChanged();
            AvailableLevel3Nodes = new GenericListViewModel<SiPassNode>();
            AvailableLevel3Nodes.SelectionChanged += (node) => OnAvailableLevel3NodesSelectionChanged();
            AvailableLevel4Nodes = new GenericListViewModel<SiPassNode>();
            AvailableLevel4Nodes.SelectionChanged += (node) => OnAvailableLevel4NodesSelectionChanged();
            AvailableLevel5Nodes = new GenericListViewModel<SiPassNode>();
            AvailableLevel5Nodes.SelectionChanged += (node) => OnAvailableLevel5NodesSelectionChanged();

            UpdateAvailableLevel1Nodes();
            OnGroupsChanged();
        }

        /// <summary>
        /// Static callback registered for Name and Enabled that forwards a property change to the
        /// instance's Changed event.
        /// </summary>
        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SiPassTriggerViewModel triggerModel = d as SiPassTriggerViewModel;
            if (triggerModel != null)
            {
                triggerModel.RaiseChanged();
            }
        }

        /// <summary>
        /// The event group is selected at once because AvailableEvents is already filled by the
        /// constructor, but the node is only stored here and is applied to the level lists when
        /// Update runs.
        /// </summary>
        public void SetModel(SiPassTrigger trigger)
        {
            this.TriggerEntityID = trigger.ID;
            this.Name = trigger.Name;
            this.Enabled = trigger.Enabled;
            SetSelectedEventGroupID(trigger.EventGroupID);
            _originalTriggerNode = new SiPassNodeIdentifier((EObjType)trigger.ObjectType, trigger.AlarmObjectID);
        }

        /// <summary>
        /// A negative ID, or an ID with no matching entry, leaves the current selection as it is;
        /// with several matches the first in list order wins, and supplier groups come before the
        /// state entries.
        /// </summary>
        private void SetSelectedEventGroupID(long id)
        {
            if (id >= 0)
            {
                foreach (SiPassVirtualEventGroupViewModel eventGroup in AvailableEvents.Elements)
                {
                    if (eventGroup.ID == id)
                    {
                        AvailableEvents.SelectedItem = eventGroup;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Picks the list element whose Identifier equals the given one; if there is none it falls
        /// back to the first element, which is SiPassNode.Empty in lists filled by the
        /// UpdateAvailableLevel methods.
        /// </summary>
        private void SetSelectedItem(GenericListViewModel<SiPassNode> list, SiPassNodeIdentifier identifier)
        {
            foreach (SiPassNode node in list.Elements)
            {
                if (node.Identifier.Equals(identifier))
                {
                    list.SelectedItem = node;
                    return;
                }
            } 
            list.SelectedItem = list.Elements[0];
        }

        /// <summary>
        /// Rebuilds level 1 and, if the stored trigger node exists in the tree, walks from it up to
        /// the root and then selects that path level by level from the top.
        /// </summary>
        internal void Update()
        {
            UpdateAvailableLevel1Nodes();
            SiPassNode node = _getSiPassTree().FindNode(n => n.Identifier.Equals(_originalTriggerNode));
            if(node != null)
            {
                Stack<SiPassNode> path = new Stack<SiPassNode>();

                // The root, whose Parent is null, is never pushed, so the stack holds the nodes
                // from level 1 down to the target. Example: root→A→B→C pushes C, B, A; A then goes
                // to level 1, B to level 2 and C to level 3, while levels 4 and 5 keep Empty.
                while(node.Parent != null)
                {
                    path.Push(node);
                    node = node.Parent;
                }

                UpdateAvailableLevel1Nodes();
                node = path.Count > 0 ? path.Pop() : null;
                // Levels are set top-down because each level's SelectionChanged handler refills
                // the next list from this selection, and the next SetSelectedItem searches that
                // refilled list; any path entries below level 5 are ignored.
                if (node != null) SetSelectedItem(AvailableLevel1Nodes, node.Identifier);

                node = path.Count > 0 ? path.Pop() : null;
                if (node != null) SetSelectedItem(AvailableLevel2Nodes, node.Identifier);

                node = path.Count > 0 ? path.Pop() : null;
                if (node != null) SetSelectedItem(AvailableLevel3Nodes, node.Identifier);

                node = path.Count > 0 ? path.Pop() : null;
                if (node != null) SetSelectedItem(AvailableLevel4Nodes, node.Identifier);

                node = path.Count > 0 ? path.Pop() : null;
                if (node != null) SetSelectedItem(AvailableLevel5Nodes, node.Identifier);

                // Cleared only after a successful lookup, so a later Update does not reset the
                // user's later choices back to the loaded node.
                _originalTriggerNode = null;
            }
        }

        /// <summary>
        /// Rebuilds the event list from the given groups and then tries to restore the previously
        /// selected ID, defaulting to the "no events" entry.
        /// </summary>
        private void UpdateAvailableEvents(IEnumerable<SiPassEventGroupViewModel> availableEventGroups)
        {
            long oldSelectionID = -1;
            if (AvailableEvents.SelectedItem != null)
            {
                oldSelectionID = AvailableEvents.SelectedItem.ID;
            }

            List<SiPassVirtualEventGroupViewModel> events = new List<SiPassVirtualEventGroupViewModel>();

            foreach (SiPassEventGroupViewModel group in availableEventGroups)
            {
                events.Add(group);
            }

            // Only the supplier groups are sorted; the state entries are appended afterwards in
            // enum order and the "no events" entry is inserted at the front.
            events.Sort((e1, e2) => NatCompare.Compare(e1.Name, e2.Name));

            foreach (eObjState objState in Enum.GetValues(typeof(eObjState)))
            {
                SiPassSingleEventGroupViewModel vm = new SiPassSingleEventGroupViewModel();
                vm.Name = objState.ToString();
                // The ID is the enum's integer value, which is what ToTrigger writes as
                // EventGroupID when this entry is chosen.
                vm.ID = (int) objState;

                events.Add(vm);
            }

            SiPassSingleEventGroupViewModel noEventsSelection = new SiPassSingleEventGroupViewModel();
            // SetSelectedEventGroupID ignores negative IDs, so this entry is only ever selected by
            // the assignment below.
            noEventsSelection.ID = -1;
            noEventsSelection.Name = Resource1.Configuration_SiPass_Rule_NoEvents;

            events.Insert(0, noEventsSelection);

            AvailableEvents.Elements.ClearAndAddRange(events);
            // The "no events" entry is selected first as the default; if the old ID is -1 or no
            // longer present, it stays selected.
            AvailableEvents.SelectedItem = noEventsSelection;
            SetSelectedEventGroupID(oldSelectionID);
        }

        private void OnGroupsChanged()
        {
            UpdateAvailableEvents(_groupSupplier.GetGroups());
        }

        /// <summary>
        /// A new level-1 choice refills level 2 with Empty selected, which in turn cascades so that
        /// the deeper levels are refilled too.
        /// </summary>
        private void OnAvailableLevel1NodesSelectionChanged()
        {
            RaiseChanged();
            UpdateAvailableLevel2Nodes();
        }

        private void OnAvailableLevel2NodesSelectionChanged()
        {
            RaiseChanged();
            UpdateAvailableLevel3Nodes();
        }

        private void OnAvailableLevel3NodesSelectionChanged()
        {
            RaiseChanged();
            UpdateAvailableLevel4Nodes();
        }

        private void OnAvailableLevel4NodesSelectionChanged()
        {
            RaiseChanged();
            UpdateAvailableLevel5Nodes();
        }

        /// <summary>
        /// Level 5 is the deepest list, so there is nothing further to refill.
        /// </summary>
        private void OnAvailableLevel5NodesSelectionChanged()
        {
            RaiseChanged();
        }

        /// <summary>
        /// Fills level 1 with Empty followed by the tree root's children, and resets the selection
        /// to Empty.
        /// </summary>
        private void UpdateAvailableLevel1Nodes()
        {
            AvailableLevel1Nodes.Elements.Clear();

            AvailableLevel1Nodes.Elements.Add(SiPassNode.Empty);
            foreach (SiPassNode building in _getSiPassTree().Children)
                AvailableLevel1Nodes.Elements.Add(building);

            AvailableLevel1Nodes.SelectedItem = SiPassNode.Empty;
        }

        private void UpdateAvailableLevel2Nodes()
        {
            AvailableLevel2Nodes.Elements.Clear();
            AvailableLevel2Nodes.Elements.Add(SiPassNode.Empty);

            // Guarded against a null selection; the list still gets its Empty entry and Empty
            // selected.
            if (AvailableLevel1Nodes.SelectedItem != null)
            {
                foreach (SiPassNode building in AvailableLevel1Nodes.SelectedItem.Children)
                    AvailableLevel2Nodes.Elements.Add(building);
            }

            AvailableLevel2Nodes.SelectedItem = SiPassNode.Empty;
        }

        private void UpdateAvailableLevel3Nodes()
        {
            AvailableLevel3Nodes.Elements.Clear();
            AvailableLevel3Nodes.Elements.Add(SiPassNode.Empty);

            if (AvailableLevel2Nodes.SelectedItem != null)
            {
                foreach (SiPassNode building in AvailableLevel2Nodes.SelectedItem.Children)
                    AvailableLevel3Nodes.Elements.Add(building);
            }

            AvailableLevel3Nodes.SelectedItem = SiPassNode.Empty;
        }

        private void UpdateAvailableLevel4Nodes()
        {
            AvailableLevel4Nodes.Elements.Clear();
            AvailableLevel4Nodes.Elements.Add(SiPassNode.Empty);

            if (AvailableLevel3Nodes.SelectedItem != null)
            {
                foreach (SiPassNode building in AvailableLevel3Nodes.SelectedItem.Children)
                    AvailableLevel4Nodes.Elements.Add(building);
            }

            AvailableLevel4Nodes.SelectedItem = SiPassNode.Empty;
        }

        private void UpdateAvailableLevel5Nodes()
        {
            AvailableLevel5Nodes.Elements.Clear();
            AvailableLevel5Nodes.Elements.Add(SiPassNode.Empty);

            if (AvailableLevel4Nodes.SelectedItem != null)
            {
                foreach (SiPassNode building in AvailableLevel4Nodes.SelectedItem.Children)
                    AvailableLevel5Nodes.Elements.Add(building);
            }

            AvailableLevel5Nodes.SelectedItem = SiPassNode.Empty;
        }

        /// <summary>
        /// Builds a new trigger from the current state; the alarm object comes from the deepest
        /// level whose selection is not Empty. Example: levels 1 and 2 chosen, 3 to 5 Empty gives
        /// the level-2 node's ObjectID and ObjType; with all levels Empty both become -1.
        /// </summary>
        public SiPassTrigger ToTrigger()
        {
            SiPassTrigger trigger = new SiPassTrigger();
            trigger.ID = this.TriggerEntityID;
            trigger.Name = this.Name;
            trigger.Enabled = this.Enabled;
            // With the "no events" entry selected this writes -1.
            trigger.EventGroupID = AvailableEvents.SelectedItem.ID;
            if (AvailableLevel5Nodes.SelectedItem != SiPassNode.Empty)
            {
                trigger.AlarmObjectID = AvailableLevel5Nodes.SelectedItem.ObjectID;
                trigger.ObjectType = (int)AvailableLevel5Nodes.SelectedItem.ObjType;
            }
            else if (AvailableLevel4Nodes.SelectedItem != SiPassNode.Empty)
            {
                trigger.AlarmObjectID = AvailableLevel4Nodes.SelectedItem.ObjectID;
                trigger.ObjectType = (int)AvailableLevel4Nodes.SelectedItem.ObjType;
            }
            else if (AvailableLevel3Nodes.SelectedItem != SiPassNode.Empty)
            {
                trigger.AlarmObjectID = AvailableLevel3Nodes.SelectedItem.ObjectID;
                trigger.ObjectType = (int)AvailableLevel3Nodes.SelectedItem.ObjType;
            }
            else if (AvailableLevel2Nodes.SelectedItem != SiPassNode.Empty)
            {
                trigger.AlarmObjectID = AvailableLevel2Nodes.SelectedItem.ObjectID;
                trigger.ObjectType = (int)AvailableLevel2Nodes.SelectedItem.ObjType;
            }
            else if (AvailableLevel1Nodes.SelectedItem != SiPassNode.Empty)
            {
                trigger.AlarmObjectID = AvailableLevel1Nodes.SelectedItem.ObjectID;
                trigger.ObjectType = (int)AvailableLevel1Nodes.SelectedItem.ObjType;
            }
            else
            {
                trigger.AlarmObjectID = -1;
                trigger.ObjectType = -1;
            }
            return trigger;
        }

        /// <summary>
        /// Raised on changes to Name or Enabled and on every selection change in the event and
        /// level lists, but not on changes to Delete.
        /// </summary>
        public event Action Changed;

        private void RaiseChanged()
        {
            if (Changed != null)
            {
                Changed();
            }
        }

        /// <summary>
        /// Registered without a change callback, so toggling Delete does not raise Changed and
        /// ToTrigger does not copy it.
        /// </summary>
        public static readonly DependencyProperty DeleteProperty = DependencyProperty.Register("Delete", typeof(bool), typeof(SiPassTriggerViewModel), new UIPropertyMetadata(false));

        // Using a DependencyProperty as the backing store for Enabled.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty EnabledProperty = DependencyProperty.Register("Enabled", typeof(bool), typeof(SiPassTriggerViewModel), new UIPropertyMetadata(false, OnPropertyChanged));

        // Using a DependencyProperty as the backing store for Name.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(SiPassTriggerViewModel), new UIPropertyMetadata(string.Empty, OnPropertyChanged));
    }
}
