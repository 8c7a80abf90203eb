/*
 * Builds a tree of entities in which only nodes whose entity type passes IsValidActivityType are
 * checkable and shown. It also keeps a video server's logical children attached to the node of
 * that server's video source. ProcessChildModel, OnLogicalChildAdded and OnLogicalChildRemoved
 * rebuild those attachments as entities arrive or leave, using InvisibleNodes while a server has a
 * single video source. Checking a node calls the CheckedChanged callback shared by the whole tree.
 * Without AllowMultiCheck, checking a node first clears every other check reachable from the roots
 * of the owning ActivityTreeViewModel. The recursive helpers walk both Nodes and InvisibleNodes,
 * so hidden children are also searched, unchecked, collapsed and expanded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.BusinessLogic;
using SolneDor.Base;

namespace SolneDor.Controls
{
    /// <summary>
    /// Subclasses choose the activity types by overriding IsValidActivityType. The base returns
    /// false for every type.
    /// </summary>
    public class ActivityTreeNodeViewModel : ExtendedEntityTreeNodeViewModel
    {
        private static Logger Log = LoggerFactory.GetLogger(typeof(ActivityTreeNodeViewModel));

        /// <summary>
        /// The owning tree. It supplies AllowMultiCheck and, in single-check mode, the roots to
        /// sweep. Dispose sets it to null.
        /// </summary>
        protected ActivityTreeViewModel RootList;
        /// <summary>
        /// When true, CheckVisibility rejects every entity whose GetBranchID() is non-zero. Each
        /// child created by CreateNewTreeNodeViewModel receives the same value.
        /// </summary>
        protected bool HideSubBranches;

        /// <summary>
        /// Null when there is no model or its type is not a valid activity type.
        /// </summary>
        public LightweightEntity Activity
        {
            get
            {
                if (EntityModel != null && IsValidActivityType(EntityModel.Type))
                {
                    return EntityModel;
                }
                return null;
            }
        }
        /// <summary>
        /// Reads the parent's model, but only when this node's own model is a valid activity type.
        /// Parent is cast to ActivityTreeNodeViewModel, so the cast fails if the parent is of
        /// another node class.
        /// </summary>
        public LightweightEntity ActivityParent
        {
            get
            {
                if (EntityModel != null && IsValidActivityType(EntityModel.Type) && Parent != null)
                {
                    return ((ActivityTreeNodeViewModel)Parent).EntityModel;
                }
                return null;
            }
        }

        /// <summary>
        /// Copied from the root list at construction and fixed after that. When false,
        /// OnCheckedChanged enforces a single checked node across the tree.
        /// </summary>
        public bool AllowMultiCheck { get; private set; }
        protected Action<ActivityTreeNodeViewModel> CheckedChanged { get; private set; }

        /// <summary>
        /// Every node of one tree shares the same root list, flag and callback, because
        /// CreateNewTreeNodeViewModel passes this node's values on.
        /// </summary>
        public ActivityTreeNodeViewModel(ActivityTreeViewModel rootList, bool hideSubBranches, Action<ActivityTreeNodeViewModel> checkedChanged)
        {
            RootList = rootList;
            AllowMultiCheck = rootList.AllowMultiCheck;

            HideSubBranches = hideSubBranches;
            // Grouping is enabled only when sub-branches are shown; with hideSubBranches set,
            // CheckVisibility already drops every entity of a non-zero branch.
            BranchGrouping = !hideSubBranches; //Try to save a bit of RAM in expense of not for every drawn pixel

            CheckedChanged = checkedChanged;
        }

        public override void Dispose()
        {
            // After this, OnCheckedChanged in single-check mode would read the null RootList, so
            // the node must not be checked again.
            RootList = null;
            base.Dispose();
        }

        /// <summary>
        /// Creates a node of this class for childModel, gives it the parent's loading and
        /// visibility logic, and adds it to the parent. For a video source whose physical parent is
        /// not an installation, it also brings in that server's logical children. If the parent is
        /// not a video server, they go under the new video-source node. If it is, they are added
        /// directly to the parent.
        /// </summary>
        protected override void ProcessChildModel(LightweightEntity childModel, EntityTreeNodeViewModel parent)
        {
            ActivityTreeNodeViewModel childViewModel = (ActivityTreeNodeViewModel)CreateNewTreeNodeViewModel();
            childViewModel.SuppressSort = SuppressSort;
            childViewModel.SetModel(childModel, parent, ((ActivityTreeNodeViewModel)parent).LoadingLogic, ((ActivityTreeNodeViewModel)parent).VisibilityLogic);
            ((ActivityTreeNodeViewModel)parent).AddNode(childViewModel);
            if (childModel.IsEqualOrSubtypeOf(EntityType.VideoSource))
            {
                LightweightEntity videoServerEntity = childModel.GetPhysicalParent();
                // A source with no physical parent, or one that hangs directly off an
                // installation, has no server children to attach.
                if (videoServerEntity == null || videoServerEntity.IsEqualOrSubtypeOf(EntityType.Installation))
                {
                    return;
                }
                // Each logical child of the server is processed recursively with the new
                // video-source node as parent. A child that is itself a video source therefore
                // repeats this step one level deeper.
                if (!parent.EntityModel.IsEqualOrSubtypeOf(EntityType.VideoServer))
                {
                    foreach (LightweightEntity item in videoServerEntity.GetLogicalChildren())
                    {
                        childViewModel.ProcessChildModel(item, childViewModel);
                    }
                }
                else
                {
                    foreach (LightweightEntity item in videoServerEntity.GetLogicalChildren())
                    {
                        // FindNode searches the parent's whole subtree, including invisible nodes,
                        // by ID alone. An item already present anywhere below the server node is
                        // not added a second time.
                        if (((ActivityTreeNodeViewModel)parent).FindNode(n => n.ID == item.ID) == null)
                        {
                            ((ActivityTreeNodeViewModel)parent).ProcessChildModel(item, parent);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs after the base handling. Extra work happens only when this node is a video server
        /// with exactly one physical video-source child; with zero or several sources nothing more
        /// is done. In that case the source's node is looked up below the nearest branch ancestor,
        /// and a node for the newly added logical child (found by id) is created under it as an
        /// invisible node.
        /// </summary>
        protected override void OnLogicalChildAdded(long id)
        {
            base.OnLogicalChildAdded(id);
            if (EntityModel.IsEqualOrSubtypeOf(EntityType.VideoServer))
            {
                LightweightEntity videoServerEntity = EntityModel;
                List<LightweightEntity> videosource = videoServerEntity.GetPhysicalChildren().FindAll(c => c.IsEqualOrSubtypeOf(EntityType.VideoSource));
                if (videosource.Count == 1)
                {
                    EntityTreeNodeViewModel treeViewModel = this;
                    // Climbs the Parent chain to the nearest node whose model is a Branch, passing
                    // over nodes without a model. If no branch ancestor exists there is nothing to
                    // search, so the method returns.
                    while (treeViewModel != null && (treeViewModel.EntityModel == null || !treeViewModel.EntityModel.IsEqualOrSubtypeOf(EntityType.Branch)))
                    {
                        treeViewModel = treeViewModel.Parent;
                    }

                    if (treeViewModel == null)
                        return;

                    LightweightEntity videosourceEntity = videosource[0];
                    ActivityTreeNodeViewModel videosourceNode = FindNode((ActivityTreeNodeViewModel)treeViewModel, n => n.InstallationID.Equals(videosourceEntity.InstallationID) && n.ID == videosourceEntity.ID);
                    if (videosourceNode != null)
                    {
                        LightweightEntity cameraEntity = videoServerEntity.GetLogicalChildren().Find(entity => entity.ID == id);
                        ActivityTreeNodeViewModel cameraViewModel = (ActivityTreeNodeViewModel)videosourceNode.CreateNewTreeNodeViewModel();
                        // The node goes into InvisibleNodes rather than through AddNode. FindNode
                        // and the recursive helpers still reach it there.
                        videosourceNode.InvisibleNodes.Add(cameraViewModel);
                        cameraViewModel.SetModel(cameraEntity, videosourceNode, videosourceNode.LoadingLogic, videosourceNode.VisibilityLogic);
                    }
                }
            }
        }

        /// <summary>
        /// Removing one of two video sources of a server leaves a single source. That remaining
        /// source then receives the server's logical children as invisible nodes, matching the
        /// layout OnLogicalChildAdded builds. Example: server V has sources A and B, and A is
        /// removed. The count taken below is 2, so 2 − 1 == 1 and B gets V's logical children.
        /// </summary>
        protected override void OnLogicalChildRemoved(long id)
        {
            EntityTreeNodeViewModel branchViewModel = this;
            while (branchViewModel != null && (branchViewModel.EntityModel == null || !branchViewModel.EntityModel.IsEqualOrSubtypeOf(EntityType.Branch)))
            {
                branchViewModel = branchViewModel.Parent;
            }

            if (branchViewModel == null)
                return;

            // Looks for a video-source node with this id and the branch node's installation
            // anywhere below the branch. The node counts only when its parent is a video server.
            var cameraNode = FindNode((ActivityTreeNodeViewModel)branchViewModel, n => n.InstallationID.Equals(branchViewModel.InstallationID) && n.ID == id && n.EntityModel.IsEqualOrSubtypeOf(EntityType.VideoSource));
            ActivityTreeNodeViewModel videoserverNode = (cameraNode != null && cameraNode.Parent.EntityModel.IsEqualOrSubtypeOf(EntityType.VideoServer) ? (ActivityTreeNodeViewModel)cameraNode.Parent : null);
            // Sources can sit in either Nodes or InvisibleNodes, so both lists are counted. The
            // count is 0 when no server node was found.
            int amountOfCamerasInVideoserver = videoserverNode == null ? 0 : videoserverNode.Nodes.FindAll(n => n.EntityModel.IsEqualOrSubtypeOf(EntityType.VideoSource)).Count + videoserverNode.InvisibleNodes.FindAll(n => n.EntityModel.IsEqualOrSubtypeOf(EntityType.VideoSource)).Count;
            // -1 marks "no server", and the `> 0` test below then skips the rebuild.
            long videoserverID = videoserverNode != null ? videoserverNode.ID : -1;

            // The counts are taken before this call, so they still include the removed source.
            // That is why the test below subtracts one.
            base.OnLogicalChildRemoved(id);

            if (amountOfCamerasInVideoserver - 1 == 1 && videoserverID > 0)
            {
                var remainingCameraNode = FindNode((ActivityTreeNodeViewModel)branchViewModel, n => n.EntityModel.IsEqualOrSubtypeOf(EntityType.VideoSource) && n.EntityModel.PhysicalParentID == videoserverID);
                foreach (var entity in videoserverNode.EntityModel.GetLogicalChildren())
                {
                    ActivityTreeNodeViewModel node = (ActivityTreeNodeViewModel)remainingCameraNode.CreateNewTreeNodeViewModel();
                    remainingCameraNode.InvisibleNodes.Add(node);
                    node.SetModel(entity, remainingCameraNode, remainingCameraNode.LoadingLogic, remainingCameraNode.VisibilityLogic);
                }
            }
        }
        /// <summary>
        /// Searches this node's descendants; the node itself is never tested.
        /// </summary>
        private ActivityTreeNodeViewModel FindNode(Predicate<ActivityTreeNodeViewModel> match)
        {
            return FindNode(this, match);
        }

        /// <summary>
        /// Tests all direct children of a level (visible first, then invisible) before descending
        /// into each child in order, and returns the first match. A subtree whose
        /// NodesInitialized() is false is not searched. Null is returned when nothing matches.
        /// </summary>
        private ActivityTreeNodeViewModel FindNode(ActivityTreeNodeViewModel root, Predicate<ActivityTreeNodeViewModel> match)
        {
            if (root.NodesInitialized())
            {
                List<ActivityTreeNodeViewModel> childs = new List<ActivityTreeNodeViewModel>();
                // Nodes is copied with ToList, so the search works on a snapshot of the children.
                childs.AddRange(root.Nodes.ToList().ConvertAll<ActivityTreeNodeViewModel>(n => (ActivityTreeNodeViewModel)n));
                childs.AddRange(root.InvisibleNodes.ConvertAll<ActivityTreeNodeViewModel>(n => (ActivityTreeNodeViewModel)n));

                ActivityTreeNodeViewModel nodeViewModel = childs.Find(n => match(n));
                if (nodeViewModel != null) return nodeViewModel;

                foreach (ActivityTreeNodeViewModel child in childs)
                {
                    nodeViewModel = FindNode(child, match);
                    if (nodeViewModel != null) return nodeViewModel;
                }
            }
            return null;
        }

        /// <summary>
        /// Passes on the root list, HideSubBranches and the callback, so every node created in the
        /// tree shares them.
        /// </summary>
        protected override EntityTreeNodeViewModel CreateNewTreeNodeViewModel()
        {
            return new ActivityTreeNodeViewModel(RootList, HideSubBranches, CheckedChanged);
        }

        /// <summary>
        /// The rules apply in order. A null entity is visible. Below a camera node nothing is
        /// visible. A node's own entity is hidden when the node has two or more VideoServer or
        /// IvsServer nodes in its chain, itself included; for example, a video-server node below
        /// another video-server node counts 2. With HideSubBranches, any entity of a non-zero
        /// branch is hidden. Anything else is visible only if its type is a valid activity type.
        /// </summary>
        protected override bool CheckVisibility(EntityTreeNodeViewModel requester, LightweightEntity entity)
        {
            if (entity == null)
                return true;

            // Cameras bleiben immer unsichtbar, nur über VideoServer erreichbar
            if (requester.EntityModel.IsEqualOrSubtypeOf(EntityType.Camera))
                return false;

            if (requester.InstallationID.Equals(entity.InstallationID) &&
                requester.ID == entity.ID)
            {
                // ordnet Cameras bzw VideoSources nicht irrtümlich dem direkt übergeordneten Knoten zu
                int count = 0;
                EntityTreeNodeViewModel nodeViewModel = requester;
                while (nodeViewModel != null)
                {
                    // Nodes without a model are passed over, but the walk continues upward.
                    if (nodeViewModel.EntityModel == null)
                    {
                        nodeViewModel = nodeViewModel.Parent;
                        continue;
                    }

                    if (nodeViewModel.EntityModel.IsEqualOrSubtypeOf(EntityType.VideoServer) || nodeViewModel.EntityModel.IsEqualOrSubtypeOf(EntityType.IvsServer))
                        count++;

                    nodeViewModel = nodeViewModel.Parent;
                }

                if (count >= 2)
                    return false;
            }

            if (HideSubBranches && entity.GetBranchID() != 0)
                return false;

            if (IsValidActivityType(entity.Type))
                return true;

            return false;
        }

        /// <summary>
        /// Returning false means that, without an override, no node is checkable and
        /// CheckVisibility rejects every non-null entity that reaches its final test.
        /// </summary>
        protected virtual bool IsValidActivityType(EntityType activityType)
        {
            return false;
        }
        protected override void UpdateCheckable()
        {
            // Checkable exactly when a model exists and its type passes IsValidActivityType.
            IsCheckable = EntityModel != null && IsValidActivityType(EntityModel.Type);
        }

        /// <summary>
        /// In single-check mode, checking this node sweeps every root of the tree, visible and
        /// invisible, clearing every check except this node's own. The sweep only ever sets false,
        /// so it never re-enters this branch. The callback then runs for both checks and unchecks.
        /// </summary>
        protected override void OnCheckedChanged()
        {
            if (!AllowMultiCheck && IsChecked)
            {
                Uncheck(RootList.Roots.ToList(), true);
            }
            if (CheckedChanged != null)
            {
                CheckedChanged(this);
            }
        }

        /// <summary>
        /// Clears the checks of all descendants; this node's own check is left as it is.
        /// </summary>
        public void UncheckAll()
        {
            Uncheck(Nodes.ToList(), false);
            Uncheck(InvisibleNodes, false);
        }

        private void Uncheck(List<EntityTreeNodeViewModel> models, bool keepOwnCheckState)
        {
            foreach (EntityTreeNodeViewModel model in models)
            {
                Uncheck(model, keepOwnCheckState);
            }
        }

        private void Uncheck(EntityTreeNodeViewModel model, bool keepOwnCheckState)
        {
            // The node that started the sweep is skipped only when keepOwnCheckState is true.
            // Every other node is unchecked before the recursion continues into its visible and
            // invisible children.
            if (!keepOwnCheckState || !this.Equals(model))
            {
                model.IsChecked = false;
            }
            Uncheck(model.Nodes.ToList(), keepOwnCheckState);
            Uncheck(model.InvisibleNodes, keepOwnCheckState);
        }

        /// <summary>
        /// Collapses every descendant, but not this node itself.
        /// </summary>
        public void CollapseAll()
        {
            Collapse(Nodes.ToList());
            Collapse(InvisibleNodes);
        }

        private void Collapse(List<EntityTreeNodeViewModel> models)
        {
            foreach (EntityTreeNodeViewModel model in models)
            {
                Collapse(model);
            }
        }

        private void Collapse(EntityTreeNodeViewModel model)
        {
            model.IsExpanded = false;
            Collapse(model.Nodes.ToList());
            Collapse(model.InvisibleNodes);
        }

        public void ExpandAllChecked()
        {
            ExpandChecked(Nodes.ToList());
            ExpandChecked(InvisibleNodes);
        }

        private void ExpandChecked(List<EntityTreeNodeViewModel> models)
        {
            foreach (EntityTreeNodeViewModel model in models)
            {
                ExpandChecked(model);
            }
        }

        /// <summary>
        /// A checked node expands only if it has visible children, and every ancestor up to the
        /// root is expanded so it comes into view. Example: a checked leaf three levels down stays
        /// collapsed, while its three ancestors become expanded. The recursion continues into all
        /// children, whether or not they are checked.
        /// </summary>
        private void ExpandChecked(EntityTreeNodeViewModel model)
        {
            if (model.IsChecked)
            {
                model.IsExpanded = model.Nodes.Count > 0;
                EntityTreeNodeViewModel parent = model.Parent;
                while (parent != null)
                {
                    parent.IsExpanded = true;
                    parent = parent.Parent;
                }
            }
            ExpandChecked(model.Nodes.ToList());
            ExpandChecked(model.InvisibleNodes);
        }
    }
}
