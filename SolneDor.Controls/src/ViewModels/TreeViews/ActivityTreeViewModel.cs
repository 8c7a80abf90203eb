using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    /// <summary>
    /// View model for a node of the activity tree.
    /// </summary>
    public class ActivityTreeNodeViewModel : ExtendedEntityTreeNodeViewModel
    {
        protected ActivityTreeViewModel RootList;
        protected bool HideSubBranches;
        /// <summary>
        /// Null unless this node holds a valid activity type, so folders and servers never show up
        /// as activities.
        /// </summary>
        public LightweightEntity Activity => EntityModel != null && IsValidActivityType(EntityModel) ? EntityModel : null;
        /// <summary>
        /// Parent is cast to ActivityTreeNodeViewModel, so every parent of an activity node must be
        /// of that type.
        /// </summary>
        public LightweightEntity ActivityParent => EntityModel != null && IsValidActivityType(EntityModel) && Parent != null ? ((ActivityTreeNodeViewModel)Parent).EntityModel : null;
        /// <summary>
        /// A flag indicating if multiple entries can be checked.
        /// </summary>
        public bool AllowMultiCheck { get; private set; }
        protected Action<ActivityTreeNodeViewModel> CheckedChanged { get; private set; }

        /// <summary>
        /// Create a view model for a node of the activity tree.
        /// </summary>
        /// <param name="rootList">The root list of the tree of this node</param>
        /// <param name="hideSubBranches"><c>true</c> to hide activities of sub branches</param>
        /// <param name="checkedChanged">An action to perform if the check status changes</param>
        public ActivityTreeNodeViewModel(ActivityTreeViewModel rootList, bool hideSubBranches, Action<ActivityTreeNodeViewModel> checkedChanged)
        {
            RootList = rootList;
            AllowMultiCheck = rootList.AllowMultiCheck;
            HideSubBranches = hideSubBranches;
            CheckedChanged = checkedChanged;
        }

        /// <summary>
        /// Dispose this view model.
        /// </summary>
        public override void Dispose()
        {
            // Releasing the root list lets the tree be collected. OnCheckedChanged dereferences
            // RootList, so it must not run after disposal.
            RootList = null;
            base.Dispose();
        }

        /// <summary>
        /// Process a logical child model.
        /// </summary>
        /// <remarks>
        /// All logical children of a video server are shown in the same video source node.
        /// This method is responsible for finding proper parent node for children of type <see cref="EntityType.VideoSource"/>.
        /// </remarks>
        /// <param name="childModel">The <see cref="LightweightEntity"/> model of the child</param>
        /// <param name="parent">The parent <see cref="EntityTreeNodeViewModel"/> of the node for the <paramref name="childModel"/></param>
        protected override void ProcessChildModel(LightweightEntity childModel, EntityTreeNodeViewModel parent)
        {
            // The node is created and attached before the video source handling, so the recursive
            // calls below can find it through FindNode.
            var node = (ActivityTreeNodeViewModel)CreateNewTreeNodeViewModel();
            node.SuppressSort = SuppressSort;
            // Parent has to be an ActivityTreeNodeViewModel, because its loading and visibility
            // logic are passed on to the child.
            node.SetModel(childModel, parent, ((ActivityTreeNodeViewModel)parent).LoadingLogic, ((ActivityTreeNodeViewModel)parent).VisibilityLogic);
            ((ActivityTreeNodeViewModel)parent).AddNode(node);

            if (childModel.IsEqualOrSubtypeOf(EntityType.VideoSource))
            {
                var videosourceModel = childModel.GetPhysicalParent();
                // No grouping happens when the source has no physical parent or sits directly
                // under an installation; the node then stays a plain leaf.
                if (videosourceModel == null || videosourceModel.IsEqualOrSubtypeOf(EntityType.Installation))
                {
                    return;
                }

                // Outside a video server node, the logical children of the source's physical
                // parent are nested under the new source node.
                if (!parent.EntityModel.IsEqualOrSubtypeOf(EntityType.VideoServer))
                {
                    // add all logical children to the same videosource node
                    foreach (var videosourceChild in videosourceModel.GetLogicalChildren())
                    {
                        node.ProcessChildModel(videosourceChild, node);
                    }
                }
                else
                {
                    // Under a server node, its logical children are added beside the sources,
                    // skipping IDs that are already present so that several sources do not add
                    // duplicates.
                    foreach (var childEntity in videosourceModel.GetLogicalChildren())
                    {
                        // only add if not already set in parent
                        if (((ActivityTreeNodeViewModel)parent).FindNode(n => n.ID == childEntity.ID) == null)
                        {
                            ((ActivityTreeNodeViewModel)parent).ProcessChildModel(childEntity, parent);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Perform appropriate actions when a logical child with the given <paramref name="id"/> was added.
        /// </summary>
        /// <remarks>
        /// All logical children of a video server are shown in the same video source node.
        /// This method is responsible for keeping track of logical children of a <see cref="EntityType.VideoServer"/> with a single <see cref="EntityType.VideoSource"/>.
        /// </remarks>
        /// <param name="id">The ID of the child being added</param>
        protected override void OnLogicalChildAdded(long id)
        {
            base.OnLogicalChildAdded(id);
            // Only video servers group their logical children under a single video source.
            if (EntityModel.IsEqualOrSubtypeOf(EntityType.VideoServer))
            {
                var actionModel = EntityModel;
                var actionServerChildren = (from entity in actionModel.GetPhysicalChildren()
                                            where entity.IsEqualOrSubtypeOf(EntityType.VideoSource)
                                            select entity).ToList();
                // Grouping applies only when the server has exactly one video source. With two or
                // more, the children are not placed under any source.
                if (actionServerChildren.Count == 1)
                {
                    EntityTreeNodeViewModel branchViewModel = this;
                    // Climbs to the nearest branch node, because FindNode searches downward from
                    // there. A node with a null EntityModel on the way is passed over.
                    while (branchViewModel != null && (branchViewModel.EntityModel == null || !branchViewModel.EntityModel.IsEqualOrSubtypeOf(EntityType.Branch)))
                    {
                        branchViewModel = branchViewModel.Parent;
                    }

                    if (branchViewModel == null)
                    {
                        return;
                    }

                    var videosourceEntity = actionServerChildren[0];
                    // Matched by installation and ID, because entity IDs are only unique within
                    // one installation.
                    var videosourceNode = FindNode((ActivityTreeNodeViewModel)branchViewModel, n => n.InstallationID.Equals(videosourceEntity.InstallationID) && n.ID == videosourceEntity.ID);
                    if (videosourceNode != null)
                    {
                        // Find returns null when the child is not among the logical children, and
                        // SetModel then gets a null model.
                        var child = actionModel.GetLogicalChildren().Find(entity => entity.ID == id);
                        var childTreeNode = (ActivityTreeNodeViewModel)videosourceNode.CreateNewTreeNodeViewModel();
                        // The node is added to InvisibleNodes before SetModel, so a search made
                        // during SetModel can already find it.
                        videosourceNode.InvisibleNodes.Add(childTreeNode);
                        childTreeNode.SetModel(child, videosourceNode, videosourceNode.LoadingLogic, videosourceNode.VisibilityLogic);
                    }
                }
            }
        }

        /// <summary>
        /// Perform appropriate actions when logical child with the given <paramref name="id"/> was removed.
        /// </summary>
        /// <remarks>
        /// All logical children of a video server are shown in the same video source node.
        /// This method is responsible for keeping track of logical children of type <see cref="EntityType.VideoSource"/> with parent <see cref="EntityType.VideoServer"/>.
        /// </remarks>
        /// <param name="id">The ID of the child being removed</param>
        protected override void OnLogicalChildRemoved(long id)
        {
            // The branch is found first, while the removed node is still in the tree.
            EntityTreeNodeViewModel branchViewModel = this;
            while (branchViewModel != null && (branchViewModel.EntityModel == null || !branchViewModel.EntityModel.IsEqualOrSubtypeOf(EntityType.Branch)))
            {
                branchViewModel = branchViewModel.Parent;
            }

            if (branchViewModel == null)
            {
                return;
            }

            // Find videosource node (which is a child of a video server node)
            var videosourceNode = FindNode((ActivityTreeNodeViewModel)branchViewModel, n => n.InstallationID.Equals(branchViewModel.InstallationID) && n.ID == id && n.EntityModel.IsEqualOrSubtypeOf(EntityType.VideoSource));
            // A counterpart is only taken when the source sits directly under a video server node;
            // otherwise the counts below are zero.
            var actionNode = videosourceNode != null && videosourceNode.Parent.EntityModel.IsEqualOrSubtypeOf(EntityType.VideoServer) ? (ActivityTreeNodeViewModel)videosourceNode.Parent : null;

            // Sources are counted in both the visible and the invisible lists, because grouped
            // sources may be hidden.
            var countRealChildren = actionNode == null ? 0 : actionNode.Nodes.FindAll(n => n.EntityModel.IsEqualOrSubtypeOf(EntityType.VideoSource)).Count +
                                                             actionNode.InvisibleNodes.FindAll(n => n.EntityModel.IsEqualOrSubtypeOf(EntityType.VideoSource)).Count;
            // One fewer to account for the source being removed. For example, 2 sources before
            // removal leave 1, which brings grouping back.
            var countVisibleRealChildren = countRealChildren - 1;

            // -1 marks that there is no server; this value fails the greater-than-zero check
            // below.
            var videoserverID = actionNode != null ? actionNode.ID : -1;

            // The counts and the server ID are captured before the base removal, because that
            // removal changes the nodes they come from.
            base.OnLogicalChildRemoved(id);

            // Show the logical children under the remaining videosource node if only one is left
            if (countVisibleRealChildren == 1 && videoserverID > 0)
            {
                // The remaining source is found by its physical parent ID, because the removed
                // node is gone by now.
                var videosourceViewModel = FindNode((ActivityTreeNodeViewModel)branchViewModel, n => n.EntityModel.IsEqualOrSubtypeOf(EntityType.VideoSource) && n.EntityModel.PhysicalParentID == videoserverID);

                if (actionNode != null && videosourceViewModel != null)
                {
                    // All logical children of the server are attached again as invisible nodes
                    // under the single remaining source.
                    foreach (var child in actionNode.EntityModel.GetLogicalChildren())
                    {
                        var childTreeNode = (ActivityTreeNodeViewModel)videosourceViewModel.CreateNewTreeNodeViewModel();
                        videosourceViewModel.InvisibleNodes.Add(childTreeNode);
                        childTreeNode.SetModel(child, videosourceViewModel, videosourceViewModel.LoadingLogic, videosourceViewModel.VisibilityLogic);
                    }
                }
            }

        }

        /// <summary>
        /// Find a tree node matching the given predicate, starting at this node.
        /// </summary>
        /// <param name="match">The predicate to check</param>
        /// <returns>The <see cref="ActivityTreeNodeViewModel"/> node or <c>null</c> if not found</returns>
        private ActivityTreeNodeViewModel FindNode(Predicate<ActivityTreeNodeViewModel> match)
        {
            var startNode = this;
            return FindNode(startNode, match);
        }

        /// <summary>
        /// Find a tree node matching the given predicate.
        /// </summary>
        /// <param name="root">The starting point for the search</param>
        /// <param name="match">The predicate to check</param>
        /// <returns>The <see cref="ActivityTreeNodeViewModel"/> node or <c>null</c> if not found</returns>
        private ActivityTreeNodeViewModel FindNode(ActivityTreeNodeViewModel root, Predicate<ActivityTreeNodeViewModel> match)
        {
            // A node whose children were never initialized is not searched, so unexpanded parts of
            // the tree can hold matches that go unfound.
            if (root.NodesInitialized())
            {
                var children = new List<ActivityTreeNodeViewModel>();
                // Takes a snapshot of the visible nodes so the search does not go through the live
                // collection.
                children.AddRange(root.Nodes.ToList().ConvertAll(n => (ActivityTreeNodeViewModel)n));
                children.AddRange(root.InvisibleNodes.ConvertAll(n => (ActivityTreeNodeViewModel)n));

                // Each level is checked in full before going deeper, so a nearer match wins over a
                // deeper one.
                var result = children.Find(n => match(n));
                if (result != null)
                {
                    return result;
                }

                foreach (var child in children)
                {
                    result = FindNode(child, match);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Create a sub node for this node.
        /// </summary>
        /// <returns>The <see cref="ActivityTreeNodeViewModel"/> sub node</returns>
        protected override EntityTreeNodeViewModel CreateNewTreeNodeViewModel()
        {
            // Sub nodes share the root list, the sub-branch setting and the callback.
            return new ActivityTreeNodeViewModel(RootList, HideSubBranches, CheckedChanged);
        }

        /// <summary>
        /// Check if the given node <paramref name="entity"/> is visible.
        /// </summary>
        /// <param name="requester">The node requesting the check</param>
        /// <param name="entity">The <see cref="LightweightEntity"/> to check for</param>
        /// <returns><c>true</c> if the <paramref name="entity"/> is visible, false otherwise</returns>
        protected override bool CheckVisibility(EntityTreeNodeViewModel requester, LightweightEntity entity)
        {
            if (entity == null)
            {
                // A null entity is visible, so the root node always shows.
                return true;
            }

            // Configuration profiles never show children in activity trees.
            if (requester.EntityModel.IsEqualOrSubtypeOf(EntityType.ConfigurationProfile))
            {
                return false;
            }

            // avoid loops between a node and itself
            if (requester.InstallationID.Equals(entity.InstallationID) && requester.ID == entity.ID)
            {
                // count video server and folder nodes above the requester
                var countParents = 0;
                var tmp = requester;
                while (tmp != null)
                {
                    // Nodes without a model are skipped, though the walk still continues through
                    // their parents.
                    if (tmp.EntityModel == null)
                    {
                        tmp = tmp.Parent;
                    }
                    else
                    {
                        if (tmp.EntityModel.IsEqualOrSubtypeOf(EntityType.VideoServer) || tmp.EntityModel.IsEqualOrSubtypeOf(EntityType.LogicalFolder))
                        {
                            ++countParents;
                        }

                        tmp = tmp.Parent;
                    }
                }

                if (countParents >= 2)
                {
                    return false;
                }
            }

            // do not show sub branches
            if (HideSubBranches && entity.GetBranchID() != 0)
            {
                return false;
            }

            if (IsValidActivityType(entity))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The base activity type accepts nothing, so subclasses define which entities count as
        /// activities.
        /// </summary>
        protected virtual bool IsValidActivityType(LightweightEntity entity)
        {
            return false;
        }

        /// <summary>
        /// Update this node check state.
        /// </summary>
        /// <remarks>
        /// Only nodes of a valid activity type are checkable.
        /// </remarks>
        protected override void UpdateCheckable()
        {
            // A node without a model is never checkable.
            IsCheckable = EntityModel != null && IsValidActivityType(EntityModel);
        }

        /// <summary>
        /// Called if the check state changes.
        /// </summary>
        protected override void OnCheckedChanged()
        {
            // uncheck all except the node which was checked
            if (!AllowMultiCheck && IsChecked)
            {
                // In single check mode, checking a node unchecks every other node in every root.
                // Unchecking a node does not trigger this sweep.
                Uncheck(RootList.Roots.ToList(), true);
            }

            // The callback also fires when a node is unchecked, and once for each node the sweep
            // above changes.
            CheckedChanged?.Invoke(this);
        }

        /// <summary>
        /// Uncheck all nodes of the view model tree.
        /// </summary>
        public void UncheckAll()
        {
            Uncheck(Nodes.ToList(), false);
            // Invisible nodes are unchecked too, so hidden checked nodes do not stay selected. The
            // node itself keeps its own state.
            Uncheck(InvisibleNodes, false);
        }

        /// <summary>
        /// Uncheck all given <paramref name="models"/>
        /// </summary>
        /// <param name="models">The list of nodes to perform the uncheck operation</param>
        /// <param name="keepOwnCheckState"><c>true</c> to keep the current check state of the node, <c>false</c> otherwise</param>
        private void Uncheck(List<EntityTreeNodeViewModel> models, bool keepOwnCheckState)
        {
            foreach (var model in models)
            {
                Uncheck(model, keepOwnCheckState);
            }
        }

        /// <summary>
        /// Uncheck <paramref name="model"/> and all sub nodes of the view model tree.
        /// </summary>
        /// <param name="model">The node to perform the uncheck operation</param>
        /// <param name="keepOwnCheckState"><c>true</c> to keep the current check state of the <paramref name="model"/> node, <c>false</c> otherwise</param>
        private void Uncheck(EntityTreeNodeViewModel model, bool keepOwnCheckState)
        {
            // With keepOwnCheckState, only this node is spared; every other node is set to
            // unchecked.
            if (!keepOwnCheckState || Equals(model) == false)
            {
                model.IsChecked = false;
            }

            // Snapshots are taken so that changes caused by check state handlers during the walk
            // do not disturb the enumeration.
            Uncheck(model.Nodes.ToList(), keepOwnCheckState);
            Uncheck(model.InvisibleNodes, keepOwnCheckState);
        }

        /// <summary>
        /// Collapse all nodes of the node tree
        /// </summary>
        public void CollapseAll()
        {
            Collapse(Nodes.ToList());
            Collapse(InvisibleNodes);
        }

        /// <summary>
        /// Collapse all given <paramref name="models"/>
        /// </summary>
        /// <param name="models">The list of nodes to perform the collapse operation</param>
        private void Collapse(List<EntityTreeNodeViewModel> models)
        {
            foreach (var model in models)
            {
                Collapse(model);
            }
        }

        /// <summary>
        /// Collapse <paramref name="model"/> and all sub nodes of the view model tree.
        /// </summary>
        /// <param name="model">The node to perform the collapse operation</param>
        private void Collapse(EntityTreeNodeViewModel model)
        {
            // Collapses this node and everything under it, invisible nodes included.
            model.IsExpanded = false;
            Collapse(model.Nodes.ToList());
            Collapse(model.InvisibleNodes);
        }

        /// <summary>
        /// Expand all checked nodes of the node tree
        /// </summary>
        public void ExpandAllChecked()
        {
            ExpandChecked(Nodes.ToList());
            ExpandChecked(InvisibleNodes);
        }

        /// <summary>
        /// Expand all checked nodes among the given <paramref name="models"/>
        /// </summary>
        /// <param name="models">The list of nodes to perform the expand operation</param>
        private void ExpandChecked(List<EntityTreeNodeViewModel> models)
        {
            foreach (var model in models)
            {
                ExpandChecked(model);
            }
        }

        /// <summary>
        /// Expand <paramref name="model"/> if checked and all checked sub nodes of the view model tree.
        /// </summary>
        /// <param name="model">The node to perform the expand operation</param>
        private void ExpandChecked(EntityTreeNodeViewModel model)
        {
            if (model.IsChecked)
            {
                // A checked node only expands when it has visible children, but all of its
                // ancestors are expanded so that it can be seen.
                model.IsExpanded = model.Nodes.Count > 0;
                for (var tmp = model.Parent; tmp != null; tmp = tmp.Parent)
                {
                    tmp.IsExpanded = true;
                }
            }

            // The walk continues under unchecked nodes too, so deeper checked nodes are still
            // revealed.
            ExpandChecked(model.Nodes.ToList());
            ExpandChecked(model.InvisibleNodes);
        }
    }

    /// <summary>
    /// View model for the tree of activities.
    /// </summary>
    public class ActivityTreeViewModel : ExtendedEntityTreeViewModel
    {
        /// <summary>
        /// A flag indicating if multiple entries can be checked.
        /// </summary>
        public bool AllowMultiCheck { get; private set; }

        /// <summary>
        /// Show or hide sub branch activities.
        /// </summary>
        public bool HideSubBranches { get; private set; }

        /// <summary>
        /// Handed to the root node, and from there to every sub node.
        /// </summary>
        protected Action<ActivityTreeNodeViewModel> CheckedChanged { get; private set; }

        /// <summary>
        /// Create a view model for the activity tree.
        /// </summary>
        /// <param name="allowMultiCheck"><c>true</c> to allow the check state for multiple activities, <c>false</c> to allow the check state for one item only</param>
        /// <param name="hideSubBranches"><c>true</c> to hide activities of sub branches</param>
        /// <param name="checkedChanged">An action to perform if the check status changes</param>
        public ActivityTreeViewModel(bool allowMultiCheck, bool hideSubBranches, Action<ActivityTreeNodeViewModel> checkedChanged)
        {
            AllowMultiCheck = allowMultiCheck;
            HideSubBranches = hideSubBranches;
            CheckedChanged = checkedChanged;
        }

        /// <summary>
        /// Creates a root node for this tree
        /// </summary>
        /// <returns>The <see cref="ActivityTreeNodeViewModel"/> root node</returns>
        protected override EntityTreeNodeViewModel CreateEntityTreeNodeViewModel()
        {
            // All root nodes share this tree as their root list, which the single check sweep
            // uses.
            return new ActivityTreeNodeViewModel(this, HideSubBranches, CheckedChanged);
        }

        /// <summary>
        /// Uncheck all nodes of the tree.
        /// </summary>
        public void UncheckAll()
        {
            // Roots must be ActivityTreeNodeViewModel; any other root type would fail the cast in
            // the foreach.
            foreach (ActivityTreeNodeViewModel root in Roots)
            {
                root.UncheckAll();
            }
        }

        /// <summary>
        /// Collapse all nodes of the tree.
        /// </summary>
        public void CollapseAll()
        {
            foreach (ActivityTreeNodeViewModel root in Roots)
            {
                root.CollapseAll();
            }
        }

        /// <summary>
        /// Expand all checked nodes of the tree.
        /// </summary>
        public void ExpandAllChecked()
        {
            foreach (ActivityTreeNodeViewModel root in Roots)
            {
                root.ExpandAllChecked();
            }
        }
    }
}
