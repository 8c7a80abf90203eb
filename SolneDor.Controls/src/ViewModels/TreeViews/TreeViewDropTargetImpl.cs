/*
 * Decides whether a dragged entity tree node may be dropped on another node, and carries out the
 * move through the entity agent of the target's installation. DragOver and Drop both unwrap the
 * view models in DropInfo, require both to carry an entity model and to share one view-model type,
 * and then ask IsDroppable. DragOver also marks an allowed drop as a copy. It expands a path node
 * held under the pointer for more than half a second, using the two hover fields as shared state.
 * Drop computes the new parent and index with the drop calculator, then either reorders within one
 * branch or hands cross-branch moves to DropEntity. DropEntity picks a handler by type, and many
 * handlers issue their tree-location calls on a background task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    /// <summary>
    /// Holds hover state between DragOver calls and clears it at the start of each Drop.
    /// </summary>
    public class TreeViewDropTargetImpl : DropTarget
    {
        /// <summary>
        /// Static logger shared by all instances; in this class only DropPath writes to it.
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(TreeViewDropTargetImpl));

        /// <summary>
        /// Node the pointer was last seen over during a drag, compared with Equals against the
        /// current target to detect hovering on the same node.
        /// </summary>
        private EntityTreeNodeViewModel _lastDragOverItem;
        /// <summary>
        /// Time the hover timer started on _lastDragOverItem. DateTime.MinValue means no timer is
        /// running, either before the first hover or right after an expand was triggered.
        /// </summary>
        private DateTime _lastDragOverTime = DateTime.MinValue;
        /// <summary>
        /// Turns the result of the drop calculator into a LightweightEntity that the handlers in
        /// this class pass on to the entity agent.
        /// </summary>
        private readonly LightweightEntityConverter _entityConverter;
        private readonly DropCalculator _dropCalculator;
        /// <summary>
        /// Type lists read by IsDroppable (Free and OnlyBetweenBranches) and given to the drop
        /// calculator, so both judge types from the same instance.
        /// </summary>
        private readonly DraggableTypeInformation _draggableTyeInformation;

        /// <summary>
        /// Builds the helpers from the global installation manager; the drop calculator receives
        /// the same type information instance plus GetBranchForEntity for its branch lookups.
        /// </summary>
        public TreeViewDropTargetImpl()
        {
            _entityConverter = new LightweightEntityConverter(InstallationManager.GetInstance());
            _draggableTyeInformation = new DraggableTypeInformation();
            _dropCalculator = new DropCalculator(_draggableTyeInformation, GetBranchForEntity);
        }

        /// <summary>
        /// Branch lookup handed to the drop calculator: it finds the entity's own installation by
        /// InstallationID and asks that installation's entity agent for the entity with the
        /// entity's branch ID.
        /// </summary>
        private static ILightweightEntity GetBranchForEntity(ILightweightEntity entity)
        {
            return InstallationManager.GetInstance().GetInstallation(entity.InstallationID).EntityAgent.GetLightweightEntity(entity.GetBranchID());
        }

        /// <summary>
        /// Returns if <paramref name="dragSource"/> was moved onto a child of iself.
        /// </summary>
        private bool IsRecursiveMove(LightweightEntity dragSource, LightweightEntity dropTarget)
        {
            // Walks from the target up through its logical parents, the target included, until a
            // parent is null. Example: source A and target C with C under B under A visits C, B, A
            // and returns true on A; a target in another subtree reaches the top and returns
            // false.
            var walker = dropTarget;
            while (walker != null)
            {
                if (walker.ID == dragSource.ID)
                {
                    return true;
                }
                walker = walker.GetLogicalParent();
            }
            return false;
        }

        /// <summary>
        /// Decides whether the ancestor walk is needed. It compares exact types, not subtypes, so
        /// subtypes of Path or Branch skip the walk. Four source/target pairs qualify: path on
        /// path, local system branch on local system branch, branch on local system branch and
        /// branch on branch.
        /// </summary>
        private bool MustCheckForRecursiveMove(LightweightEntity dragSource, LightweightEntity dropTarget)
        {
            var isPath = dragSource.Type == EntityType.Path && dropTarget.Type == EntityType.Path;
            var isLocalSystemBranch = dragSource.Type == EntityType.LocalSystemBranch && dropTarget.Type == EntityType.LocalSystemBranch;
            var isBranchToLocalSystemBranch = dragSource.Type == EntityType.Branch && dropTarget.Type == EntityType.LocalSystemBranch;
            var isBranch = dragSource.Type == EntityType.Branch && dropTarget.Type == EntityType.Branch;
            return isPath || isLocalSystemBranch || isBranchToLocalSystemBranch || isBranch;
        }

        /// <summary>
        /// Rules are checked top to bottom and the first one that decides wins, so moving a rule
        /// changes which drops are allowed. Null entities and a drop onto itself are refused first.
        /// Example: a video server dragged onto a Branch is accepted at the video rule before the
        /// branch comparison is ever made.
        /// </summary>
        public bool IsDroppable(LightweightEntity dragSource, LightweightEntity dropTarget)
        {
            if (dragSource == null || dropTarget == null || dragSource.ID == dropTarget.ID)
            {
                return false;
            }

            // The ancestor walk runs only for path-to-path, branch-to-branch, branch-to-local-system-branch
            // and local-system-branch-to-local-system-branch moves. These are the moves where the
            // target can lie inside the source.
            if (MustCheckForRecursiveMove(dragSource, dropTarget) && IsRecursiveMove(dragSource, dropTarget))
            {
                return false;
            }

            // Local system branches may only go onto another local system branch or onto the
            // entity whose ID is 0.
            if (dragSource.IsEqualOrSubtypeOf(EntityType.LocalSystemBranch))
            {
                return dropTarget.IsEqualOrSubtypeOf(EntityType.LocalSystemBranch) || dropTarget.ID == 0;
            }

            // Branches accept branches, local system branches and the entity with ID 0 as targets;
            // any other target is refused here.
            if (dragSource.IsEqualOrSubtypeOf(EntityType.Branch))
            {
                return dropTarget.IsEqualOrSubtypeOf(EntityType.Branch) || dropTarget.IsEqualOrSubtypeOf(EntityType.LocalSystemBranch) || dropTarget.ID == 0;
            }

            // From here on the source is neither a branch nor a local system branch, and no other
            // type may land on a local system branch.
            if (dropTarget.Type == EntityType.LocalSystemBranch)
            {
                return false;
            }

            // These two fixed entity IDs are never draggable.
            if (dragSource.ID == 1001 || dragSource.ID == 1022)
            {
                return false;
            }

            //does not work in one operation
            if (dragSource.Type == EntityType.RecordingServer || dragSource.Type == EntityType.MapConfig)
            {
                return false;
            }

            // A path moves only onto another path (or a subtype of it) or onto the entity with ID
            // 0; every other target is refused.
            if (dragSource.Type == EntityType.Path)
            {
                return dropTarget.IsEqualOrSubtypeOf(EntityType.Path) || dropTarget.ID == 0;
            }

            // A video server or video source dropped straight on a Branch is accepted whatever
            // branch it lives in; on other targets it falls through to the later rules.
            if (dragSource.IsEqualOrSubtypeOf(EntityType.VideoServer) || dragSource.IsEqualOrSubtypeOf(EntityType.VideoSource))
            {
                if (dropTarget.Type == EntityType.Branch)
                {
                    return true;
                }
            }

            // Types in the Free list are accepted on any target that passed the checks above.
            if (_draggableTyeInformation.Free.Any(type => dragSource.IsEqualOrSubtypeOf(type)))
            {
                return true;
            }

            // Computed once and reused by both rules below; IsSameBranch compares the branch IDs
            // of source and target.
            var isSameBranch = IsSameBranch(dragSource, dropTarget);

            if (!isSameBranch)
            {
                // A core service may go to a branch without a logical parent. Otherwise it is
                // refused when the target branch already holds a core service child. Example:
                // children Devices and CoreService give false; children Devices alone fall
                // through, and the drop is then accepted only if its type is listed in
                // OnlyBetweenBranches.
                if (dragSource.IsEqualOrSubtypeOf(EntityType.CoreService) || dragSource.IsEqualOrSubtypeOf(EntityType.NewlyAddedCoreService))
                {
                    var branch = GetBranch(dropTarget);
                    if (branch.GetLogicalParent() == null)
                    {
                        return true;
                    }
                    foreach (var child in branch.GetLogicalChildren())
                    {
                        if (child.IsEqualOrSubtypeOf(EntityType.CoreService))
                        {
                            return false;
                        }
                    }
                }
                // Types in OnlyBetweenBranches are accepted only when source and target lie in
                // different branches.
                if (_draggableTyeInformation.OnlyBetweenBranches.Any(type => dragSource.IsEqualOrSubtypeOf(type)))
                {
                    return true;
                }
            }

            // Within one branch a video server may be moved onto a path node or a branch node.
            if (isSameBranch && dragSource.IsEqualOrSubtypeOf(EntityType.VideoServer))
            {
                if (dropTarget.Type == EntityType.Path || dropTarget.Type == EntityType.Branch)
                {
                    return true;
                }
            }

            // Every case not matched above is refused.
            return false;
        }

        /// <summary>
        /// Branch of the drop target, used only by the core service rule in IsDroppable; virtual so
        /// a subclass can supply the branch in another way.
        /// </summary>
        protected virtual LightweightEntity GetBranch(LightweightEntity dropTarget)
        {
            return dropTarget.GetBranch();
        }

        /// <summary>
        /// Branch and local system branch sources always count as being in a different branch.
        /// Because of that, Drop routes them to DropEntity and IsDroppable applies its
        /// different-branch rules to them. Other entities compare their branch IDs.
        /// </summary>
        private bool IsSameBranch(LightweightEntity dragSource, LightweightEntity dropTarget)
        {
            // a branch is always under another branch
            if (dragSource.Type == EntityType.Branch || dragSource.Type == EntityType.LocalSystemBranch)
            {
                return false;
            }
            return (dragSource.GetBranchID() == dropTarget.GetBranchID());
        }

        /// <summary>
        /// Leaves the choice of parent to the drop calculator and converts its result with
        /// _entityConverter.
        /// </summary>
        private LightweightEntity CalculateNewParent(LightweightEntity dragSource, LightweightEntity dropTarget, EntityTreeNodeViewModel dropTargetViewModel)
        {
           return _entityConverter.Convert(_dropCalculator.CalculateNewParent(dragSource, dropTarget, dropTargetViewModel));
        }

        /// <summary>
        /// Called repeatedly while the pointer moves over the tree. It writes dropInfo.Effects only
        /// when the drop is allowed, so a rejected drop leaves the effects as they arrived.
        /// </summary>
        public void DragOver(DropInfo dropInfo)
        {
            // Data and TargetItem are cast directly, so each must be an EntityTreeNodeViewModel or
            // null; the null-conditional reads below cover the null case.
            var dragSourceViewModel = (EntityTreeNodeViewModel)dropInfo.Data;
            var dropTargetViewModel = (EntityTreeNodeViewModel)dropInfo.TargetItem;

            var dropTarget = dropTargetViewModel?.EntityModel;

            var dragSource = dragSourceViewModel?.EntityModel;
            if (dragSource == null  || dropTarget == null)
            {
                // something went wrong, do not accept this drop
                return;
            }

            // sources and targets must be the same type, otherwise drag'n'drop is not possible
            if (dragSourceViewModel.GetType() != dropTargetViewModel.GetType())
            {
                return;
            }

            // A collapsed local system branch opens as soon as the pointer is over it, before the
            // droppable check, so even a refused drop expands it.
            if (dropTarget.Type == EntityType.LocalSystemBranch && dropTargetViewModel.IsExpanded == false)
                dropTargetViewModel.IsExpanded = true;
            if (!IsDroppable(dragSource, dropTarget))
            {
                // something is not valid, do not accept this drop
                return;
            }
            {
                // Allowed drops show the copy effect. Only path targets go on to the hover-expand
                // logic below; for any other target the hover fields stay as they were.
                dropInfo.Effects = DragDropEffects.Copy;
                if (!dropTarget.IsEqualOrSubtypeOf(EntityType.Path))
                { 
                    return;
                }
            }

            // Hover-to-expand for paths. Example: the first DragOver on path P at 0 ms stores P
            // and the time, and a call at 300 ms does nothing. At 600 ms, 600 > 500, so P expands
            // if it has child nodes and the time resets to MinValue; the next call restarts the
            // timer. Moving to another node restarts the timer for that node.
            if (_lastDragOverItem != null && _lastDragOverItem.Equals(dropTargetViewModel))
            {
                if (_lastDragOverTime != DateTime.MinValue)
                {
                    var timePassed = (DateTime.Now - _lastDragOverTime).TotalMilliseconds;
                    if (timePassed > 500)
                    {
                        // The |= never collapses a node: it opens P only when P has nodes and
                        // otherwise keeps its current state.
                        dropTargetViewModel.IsExpanded |= dropTargetViewModel.Nodes.Count > 0;
                        _lastDragOverTime = DateTime.MinValue;
                    }
                }
                else
                {
                    _lastDragOverTime = DateTime.Now;
                }
            }
            else
            {
                _lastDragOverItem = dropTargetViewModel;
                _lastDragOverTime = DateTime.Now;
            }

        }

        /// <summary>
        /// Clearing the hover state first means the next drag starts a fresh timer, even when this
        /// drop is refused. The checks from DragOver are then repeated, so an invalid drop changes
        /// nothing.
        /// </summary>
        public void Drop(DropInfo dropInfo)
        {
            _lastDragOverTime = DateTime.MinValue;
            _lastDragOverItem = null;
            var dragSourceViewModel = (EntityTreeNodeViewModel)dropInfo.Data;
            var dropTargetViewModel = (EntityTreeNodeViewModel)dropInfo.TargetItem;

            var dropTarget = dropTargetViewModel?.EntityModel;

            var dragSource = dragSourceViewModel?.EntityModel;
            if (dragSource == null || dropTarget == null)
            {
                // something went wrong, do not accept this drop
                return;
            }
            if (dragSourceViewModel.GetType() != dropTargetViewModel.GetType()) // sources and targets must be the same type, otherwise drag'n'drop is not possible
            {
                return;
            }
            if (!IsDroppable(dragSource, dropTarget))
            {
                // something is not valid, do not accept this drop
                return;
            }

            // Entity agent of the target's installation; every tree-location change made by this
            // drop goes through it.
            var agent = InstallationManager.GetInstance().GetInstallation(dropTarget.InstallationID).EntityAgent;
            if (dragSourceViewModel.Parent != null && dragSourceViewModel.Parent.EntityModel.IsEqualOrSubtypeOf(EntityType.Path))
            {   // auto collapse node if it is the last child
                // Runs before the move, so the count still includes the dragged node. Example: a
                // parent path with one node gives 1 - 1 = 0, so &= collapses it; with three nodes
                // the result is true and its state is kept.
                dragSourceViewModel.Parent.IsExpanded &= (dragSourceViewModel.Parent.Nodes.Count - 1 > 0);
            }
            if (dropTarget.IsEqualOrSubtypeOf(EntityType.Path))
            {   // always expand path
                dropTargetViewModel.IsExpanded = true;
            }
            // Parent and index are computed for every drop, although the shift cases and several
            // cross-branch handlers place the entity by other means.
            var newParent = CalculateNewParent(dragSource, dropTarget, dropTargetViewModel);
            var newIndex = _dropCalculator.CalculateNewIndex(dragSource, dropTarget, dropTargetViewModel, newParent);
            var authAgent = InstallationManager.GetInstance().GetInstallation(dropTarget.InstallationID).AuthAgent;

            // Drop operations that are in a different tree as well
            if (!IsSameBranch(dragSource, dropTarget))
            {
                // Cross-branch drops, including every branch or local system branch source, go to
                // the type dispatch. The hardware check below applies only to moves inside one
                // branch.
                DropEntity(dragSource, agent, newParent, newIndex, dropTarget, dropTargetViewModel, authAgent);
                return;
            }

            // HW Items does not allow dragging.
            if (InvalidDropUnderHardware(dropTargetViewModel))
            {
                return;
            }

            // Drop operations in the same branch
            // Special cases

            // dragging a video server moves its video sources
            if (dragSource.IsEqualOrSubtypeOf(EntityType.VideoServer))
            {
                // Only the server's video sources that sit logically under the server node's
                // parent are moved; the server entity itself is not repositioned here. They are
                // sorted by ID and given consecutive indices. Example: IDs 7 and 5 with newIndex 2
                // end up as 5 at 2 and 7 at 3.
                var videoSources = dragSource.GetPhysicalChildren().FindAll(e => e.IsEqualOrSubtypeOf(EntityType.VideoSource) && e.LogicalParentID == dragSourceViewModel.Parent.ID);
                videoSources.Sort((e1, e2) => (int)(e1.ID - e2.ID));
                foreach (var videoSource in videoSources)
                {
                    agent.SetTreeLocation(TreeType.Logical, videoSource.ID, newParent.ID, newIndex++);
                }
            }
            else if (dragSource.IsEqualOrSubtypeOf(EntityType.VideoSource) && dropTarget.IsEqualOrSubtypeOf(EntityType.VideoServer))
            {
                // Dropping a source on a video server appends it after the highest logical index
                // among that server's sources under the same parent. Without such a source the
                // calculated index is kept.
                var videoSourceIndexes = dropTarget.GetPhysicalChildren().FindAll(e => e.IsEqualOrSubtypeOf(EntityType.VideoSource) && e.LogicalParentID == dropTargetViewModel.Parent.ID).ConvertAll(e => e.LogicalIndex);
                // Example: the server's sources under that parent have logical indexes 1 and 4, so
                // the dragged source goes to 5.
                if (videoSourceIndexes.Count > 0)
                    newIndex = videoSourceIndexes.Max() + 1;
                agent.SetTreeLocation(TreeType.Logical, dragSource.ID, newParent.ID, newIndex);
            }

            // shift drop to allow positioning after the target
            else if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                // Shift is read from the live keyboard state at drop time and is only considered
                // when neither video rule above applied. Both shift cases ignore newParent and
                // newIndex.
                if (dropTarget.Type == EntityType.Branch)
                {
                    // drop directly on branch means: drop on first position
                    agent.SetTreeLocation(TreeType.Logical, dragSource.ID, dropTarget.ID, 0);
                }
                else
                {
                    // Places the source as the next sibling of the target. Example: a target at
                    // logical index 3 under parent X puts the source at index 4 under X.
                    agent.SetTreeLocation(TreeType.Logical, dragSource.ID, dropTarget.LogicalParentID, dropTarget.LogicalIndex + 1);
                }
            }
            else
            {
                // Plain same-branch move to the calculated parent and index.
                agent.SetTreeLocation(TreeType.Logical, dragSource.ID, newParent.ID, newIndex);
            }
        }

        /// <summary>
        /// Picks the first matching handler in a fixed order, so an entity that matches several
        /// type tests is handled by the earliest one. Set-location, branch and path moves and the
        /// fallback act on the calling thread. Most other handlers queue their tree-location calls
        /// on a background task, so Drop returns before those changes are made.
        /// </summary>
        private void DropEntity(LightweightEntity dragSource, IEntityAgent entityAgent, LightweightEntity newParent, int newIndex, LightweightEntity dropTarget, EntityTreeNodeViewModel dropTargetViewModel, IAuthorizationAgent authAgent)
        {
            // Working value for the container type in the target branch; IsDropUserOrGroup and
            // IsDropInsideDifferentBranch overwrite it through ref when they match.
            EntityType type = EntityType.MapPortal;
            // Monitor groups, user configs, roles and portals keep the calculated parent and
            // index, with no related entities moved.
            if (IsSetLocation(dragSource))
            {
                entityAgent.SetTreeLocation(TreeType.Logical, dragSource.ID, newParent.ID, newIndex);
                return;
            }

            if (IsDropRuntime(dragSource))
            {
                DropRuntime(entityAgent, dragSource, dropTarget);
                return;
            }

            if(IsDropInterfaceItem(dragSource))
            {
                DropEventInterfaceItem(entityAgent, dragSource, dropTarget, dropTargetViewModel);
                return;
            }

            bool isServer;
            // isServer tells the handler whether the dragged entity is the server itself or one of
            // its sources.
            if (IsAudioVideoServerOrSource(dragSource, out isServer))
            {
                DropAudioVideoServerOrSource(entityAgent, dragSource, newParent, newIndex, isServer);
                return;
            }

            LightweightEntity profile;
            // Users and groups also move their profile, which this test looks up through the
            // authorization agent before the move.
            if(IsDropUserOrGroup(entityAgent, authAgent, dragSource, out profile, ref type))
            {
                DropUserOrGroup(entityAgent, dragSource, dropTarget, profile, type);
                return;
            }
            if(IsDropInsideDifferentBranch(dragSource, ref type))
            {
                DropInsideDifferentBranch(entityAgent, dragSource, dropTarget, type);
                return;
            }

            if (IsDropCoreService(dragSource))
            {
                DropCoreService(entityAgent, dragSource, dropTarget);
                return;
            }

            if(IsDropBranch(dragSource))
            {
                DropBranch(entityAgent, dragSource, newParent, newIndex);
                return;
            }

            if (IsDropPath(dragSource))
            {
                DropPath(entityAgent, dragSource, newParent, newIndex);
                return;
            }
           

            // Access control, device controller, event interface device and generic device types
            // are moved inside this test, which returns true once it has started a move.
            if (IsDroppedToPathDevices(entityAgent, dragSource, dropTarget, dropTargetViewModel))
            {
                return;
            }

            // Fallback: the entity goes directly under the drop target at the calculated index,
            // not under newParent.
            entityAgent.SetTreeLocation(TreeType.Logical, dragSource.ID, dropTarget.ID, newIndex);
        }

        /// <summary>
        /// Newly added core services are converted before the move; existing ones are only moved.
        /// </summary>
        private void DropCoreService(IEntityAgent entityAgent, LightweightEntity dragSource, LightweightEntity dropTarget)
        {
            if (dragSource.IsEqualOrSubtypeOf(EntityType.NewlyAddedCoreService))
            {
                DropCoreServiceSubNewlyAdded(entityAgent, dragSource, dropTarget);
                return;
            }

            DropCoreServiceSub(entityAgent, dragSource, dropTarget);
        }

        private bool IsDropCoreService(LightweightEntity dragSource)
        {
            var isService = dragSource.IsEqualOrSubtypeOf(EntityType.CoreService);
            var isCoreService = dragSource.IsEqualOrSubtypeOf(EntityType.NewlyAddedCoreService);

            return isService || isCoreService;
        }

        /// <summary>
        /// Sets type to the rights container type and looks up the profile of the user or group by
        /// ProfileID. When neither test matches, profile is a new empty entity and type is left as
        /// it came in.
        /// </summary>
        private static bool IsDropUserOrGroup(IEntityAgent entityAgent, IAuthorizationAgent authAgent, LightweightEntity dragSource, out LightweightEntity profile, ref EntityType type)
        {
            var isUserOrGroup = false;
            profile = new LightweightEntity();
            if (dragSource.IsEqualOrSubtypeOf(EntityType.User))
            {
                type = EntityType.UserRight;
                isUserOrGroup = true;
                profile = entityAgent.GetLightweightEntity(authAgent.GetUser(dragSource.ID).ProfileID);
            }
            else if (dragSource.IsEqualOrSubtypeOf(EntityType.UserGroup))
            {
                type = EntityType.GroupRight;
                isUserOrGroup = true;
                profile = entityAgent.GetLightweightEntity(authAgent.GetGroup(dragSource.ID).ProfileID);
            }
            return isUserOrGroup;
        }

        /// <summary>
        /// Maps the dragged type to its container type in the target branch: screen layouts to
        /// MapPortal, templates to TemplateGroup, scheduler tasks to SchedulerTaskGroup and scenes
        /// to ScreenModule. Integration devices, external systems and command server connections go
        /// to DeviceGroup. The first matching test wins.
        /// </summary>
        private static bool IsDropInsideDifferentBranch(LightweightEntity dragSource, ref EntityType type)
        {
            var isDifferentBranch = false;
            if (dragSource.IsEqualOrSubtypeOf(EntityType.ScreenLayout))
            {
                type = EntityType.MapPortal;
                isDifferentBranch = true;
            }
            else if (dragSource.IsEqualOrSubtypeOf(EntityType.Template))
            {
                type = EntityType.TemplateGroup;
                isDifferentBranch = true;
            }
            else if (dragSource.IsEqualOrSubtypeOf(EntityType.SchedulerTask))
            {
                type = EntityType.SchedulerTaskGroup;
                isDifferentBranch = true;
            }
            else if (dragSource.IsEqualOrSubtypeOf(EntityType.Scene))
            {
                type = EntityType.ScreenModule;
                isDifferentBranch = true;
            }
            else if (dragSource.IsEqualOrSubtypeOf(EntityType.IntegrationDevice) ||
                     dragSource.IsEqualOrSubtypeOf(EntityType.ExternalSystem) ||
                     dragSource.IsEqualOrSubtypeOf(EntityType.CommandServerConnection))
            {
                type = EntityType.DeviceGroup;
                isDifferentBranch = true;
            }
            return isDifferentBranch;
        }

        /// <summary>
        /// isServer is set before the source test; an entity passing both tests would be given to
        /// the server handler.
        /// </summary>
        private bool IsAudioVideoServerOrSource(LightweightEntity dragSource, out bool isServer)
        { 
            isServer = IsDropAudioVideoServer(dragSource);
            var isSource = IsDropAudioVideoSource(dragSource);
            return isServer || isSource;
        }

        private static bool IsDropAudioVideoServer(LightweightEntity dragSource)
        {
            return dragSource.IsEqualOrSubtypeOf(EntityType.VideoServer) || dragSource.IsEqualOrSubtypeOf(EntityType.AudioServer);
        }
        private static bool IsDropAudioVideoSource(LightweightEntity dragSource)
        {
            return dragSource.IsEqualOrSubtypeOf(EntityType.VideoSource) || dragSource.IsEqualOrSubtypeOf(EntityType.AudioSource);
        }
        private static bool IsDropInterfaceItem(LightweightEntity dragSource)
        {
            return dragSource.IsEqualOrSubtypeOf(EntityType.EventInterfaceDevicePort) || dragSource.IsEqualOrSubtypeOf(EntityType.EventInterfaceDeviceDevice);
        }
        private static bool IsDropPath(LightweightEntity dragSource)
        {
            return dragSource.IsEqualOrSubtypeOf(EntityType.Path);
        }
        private static bool IsDropBranch(LightweightEntity dragSource)
        {
            return dragSource.IsEqualOrSubtypeOf(EntityType.Branch) || dragSource.IsEqualOrSubtypeOf(EntityType.LocalSystemBranch);
        }

        /// <summary>
        /// Performs the move as a side effect and returns whether one was started. The tests run in
        /// order: AccessControl, DeviceController, EventInterfaceDevice, Device. An entity matching
        /// several of them is handled by the first.
        /// </summary>
        private bool IsDroppedToPathDevices(IEntityAgent agent, LightweightEntity dragSource, LightweightEntity dropTarget, EntityTreeNodeViewModel dropTargetViewModel)
        {
            var isDropped = false;
            if (dragSource.IsEqualOrSubtypeOf(EntityType.AccessControl))
            {
                isDropped = true;
                DropAccessControlChild(agent, dragSource, dropTarget, dropTargetViewModel);
            }
            else if (dragSource.IsEqualOrSubtypeOf(EntityType.DeviceController))
            {
                isDropped = true;
                DropAccessControl(agent, dragSource, dropTarget);
            }
            else if (dragSource.IsEqualOrSubtypeOf(EntityType.EventInterfaceDevice))
            {
                isDropped = true;
                DropEventInterfaceDevice(agent, dragSource, dropTarget);
            }
            else if(dragSource.IsEqualOrSubtypeOf(EntityType.Device))
            {
                isDropped = true;
                DropDevice(agent, dragSource, dropTarget);
            }
            return isDropped;
        }

        /// <summary>
        /// Types that are placed at the calculated parent and index without moving any related
        /// entities.
        /// </summary>
        private static bool IsSetLocation(LightweightEntity dragSource)
        {
            return (dragSource.IsEqualOrSubtypeOf(EntityType.MonitorGroup)) ||
                   (dragSource.IsEqualOrSubtypeOf(EntityType.UserConfig)) ||
                   (dragSource.IsEqualOrSubtypeOf(EntityType.Role)) ||
                   (dragSource.IsEqualOrSubtypeOf(EntityType.Portal));
        }
        /// <summary>
        /// Types that DropRuntime moves into the server group of the target branch.
        /// </summary>
        private static bool IsDropRuntime(LightweightEntity dragSource)
        {
            return dragSource.IsEqualOrSubtypeOf(EntityType.Application) ||
                   dragSource.IsEqualOrSubtypeOf(EntityType.ReportDefinition) ||
                   dragSource.IsEqualOrSubtypeOf(EntityType.Action) ||
                   dragSource.IsEqualOrSubtypeOf(EntityType.Button) ||
                   dragSource.IsEqualOrSubtypeOf(EntityType.Alarm) ||
                   dragSource.IsEqualOrSubtypeOf(EntityType.Schedule) ||
                   dragSource.IsEqualOrSubtypeOf(EntityType.AnalyticsAvailability) ||
                   dragSource.IsEqualOrSubtypeOf(EntityType.Macro) ||
                   dragSource.IsEqualOrSubtypeOf(EntityType.ExportTarget) ||
                   IsSpecialRuntime(dragSource);
        }
        private static bool IsSpecialRuntime(LightweightEntity dragSource)
        {
            return dragSource.IsEqualOrSubtypeOf(EntityType.Printer) ||
                   dragSource.IsEqualOrSubtypeOf(EntityType.LicensingServer) ||
                   dragSource.IsEqualOrSubtypeOf(EntityType.LiveAlarm);
        }

        /// <summary>
        /// True when the target node's parent node is a device group; Drop then ignores a
        /// same-branch drop onto that node.
        /// </summary>
        private bool InvalidDropUnderHardware(EntityTreeNodeViewModel dropTarget)
        {
            var parent = dropTarget.Parent;
            return parent != null && parent.EntityModel.IsEqualOrSubtypeOf(EntityType.DeviceGroup);
        }
        
        /// <summary>
        /// dropTarget here is the calculated new parent passed in by DropEntity. The path is moved
        /// at once. Hardware behind the video sources and access control entries found under it
        /// then moves to the target branch's device group on a background task. Without a device
        /// group a warning is logged and nothing moves, not even the path.
        /// </summary>
        private void DropPath(IEntityAgent entityAgent, LightweightEntity dragSource, LightweightEntity dropTarget, int newIndex)
        {
            var newBranch = entityAgent.GetLightweightEntity(dropTarget.GetBranchID());
            var newDevices = newBranch.GetLogicalChildren().FirstOrDefault(child => child.Type == EntityType.DeviceGroup);
            if (newDevices == null)
            {
                Log.Warn("DropPath", "Did not find devices folder of destination branch, abort action.");
                return;
            }

            entityAgent.SetTreeLocation(TreeType.Logical, dragSource.ID, dropTarget.ID, newIndex);
            // children serves as a work list. Nested paths append their own children. Video
            // sources and access control entries add their physical parent to itemsToBeMoved, and
            // the entry itself to itemsNotToBeMoved, since it already moved as part of the path.
            // Example: path P holding source S of server V and sub-path Q with entry A of hardware
            // H gives V, H and S, A.
            var children = dragSource.GetLogicalChildren();
            var itemsToBeMoved = new List<LightweightEntity>();
            var itemsNotToBeMoved = new List<LightweightEntity>();
            while (children.Count > 0)
            {
                if (children[0].IsEqualOrSubtypeOf(EntityType.VideoSource))
                {
                    var videoServer = children[0].GetPhysicalParent();
                    itemsToBeMoved.Add(videoServer);
                    itemsNotToBeMoved.Add(children[0]);
                    children.RemoveAt(0);
                }
                else if (children[0].IsEqualOrSubtypeOf(EntityType.AccessControl))
                {
                    var accessControlHardware = children[0].GetPhysicalParent();
                    itemsToBeMoved.Add(accessControlHardware);
                    itemsNotToBeMoved.Add(children[0]);
                    children.RemoveAt(0);
                }
                else if (children[0].IsEqualOrSubtypeOf(EntityType.Path))
                {
                    children.AddRange(children[0].GetLogicalChildren());
                    children.RemoveAt(0);
                }
                else
                {
                    children.RemoveAt(0);
                }

            }
            Task.Factory.StartNew(() =>
            {
                // Each tuple holds entity ID, new parent ID and index, with -1 for every entry.
                // Hardware goes to the device group in both trees. Its other video sources and
                // access control entries, those not found under the dragged path, move logically
                // to the target when it is a path, otherwise to the branch.
                var newLogicalLocations = new List<Tuple<long, long, int>>();
                var newPhysicalLocations = new List<Tuple<long, long, int>>();
                foreach (var entity in itemsToBeMoved)
                {
                    newLogicalLocations.Add(new Tuple<long, long, int>(entity.ID, newDevices.ID, -1));
                    newPhysicalLocations.Add(new Tuple<long, long, int>(entity.ID, newDevices.ID, -1));
                    var videoSources = entity.GetPhysicalChildren().FindAll(item => item.IsEqualOrSubtypeOf(EntityType.VideoSource));
                    foreach (var videoSource in videoSources)
                    {
                        if (itemsNotToBeMoved.Find(item => item.ID == videoSource.ID) == null)
                        {
                            long newBranchID = newBranch.ID;
                            if (dropTarget.Type == EntityType.Path)
                            {
                                newBranchID = dropTarget.ID;
                            }
                            newLogicalLocations.Add(new Tuple<long, long, int>(videoSource.ID, newBranchID, -1));
                        }
                    }

                    // The same placement rule applied to the hardware's access control children.
                    videoSources = entity.GetPhysicalChildren().FindAll(item => item.IsEqualOrSubtypeOf(EntityType.AccessControl));
                    foreach (var accessPoint in videoSources)
                    {
                        if (itemsNotToBeMoved.Find(item => item.ID == accessPoint.ID) == null)
                        {
                            long newBranchID = newBranch.ID;
                            if (dropTarget.Type == EntityType.Path)
                            {
                                newBranchID = dropTarget.ID;
                            }
                            newLogicalLocations.Add(new Tuple<long, long, int>(accessPoint.ID, newBranchID, -1));
                        }
                    }
                }
                // All logical moves are sent in one call, followed by all physical moves.
                entityAgent.SetTreeLocations(TreeType.Logical, newLogicalLocations);
                entityAgent.SetTreeLocations(TreeType.Physical, newPhysicalLocations);
            });
        }

        /// <summary>
        /// Moves an existing core service directly under the target's branch entity on a background
        /// task.
        /// </summary>
        private void DropCoreServiceSub(IEntityAgent agent, LightweightEntity dragSource, LightweightEntity dropTarget)
        {
            var newBranch = agent.GetLightweightEntity(dropTarget.GetBranchID());
            Task.Factory.StartNew(() =>
            {
                agent.SetTreeLocation(TreeType.Logical, dragSource.ID, newBranch.ID, -1);
            });
        }
        /// <summary>
        /// Gives a newly added core service the type CoreService and media ID 11, then moves it
        /// under the target's branch; all three steps run on the background task.
        /// </summary>
        private void DropCoreServiceSubNewlyAdded(IEntityAgent agent, LightweightEntity dragSource, LightweightEntity dropTarget)
        {
            var newBranch = agent.GetLightweightEntity(dropTarget.GetBranchID());
            Task.Factory.StartNew(() =>
            {
                dragSource.ChangeType(EntityType.CoreService);
                dragSource.ChangeMediaID(11);
                agent.SetTreeLocation(TreeType.Logical, dragSource.ID, newBranch.ID, -1);
            });
        }

        /// <summary>
        /// Runtime types go under the first ServerGroup child of the target's branch; a branch
        /// without one leaves the entity in place.
        /// </summary>
        private void DropRuntime(IEntityAgent agent, LightweightEntity dragSource, LightweightEntity dropTarget)
        {
            var newBranch = agent.GetLightweightEntity(dropTarget.GetBranchID());
            var newServers = GetFirstChildOfType(newBranch, EntityType.ServerGroup);
            if(newServers == null)
            {
                return;
            }
            Task.Factory.StartNew(() =>
            {
                agent.SetTreeLocation(TreeType.Logical, dragSource.ID, newServers.ID, -1);
            });
        }

        /// <summary>
        /// Matches the exact type of logical children, not subtypes, and returns null when none
        /// exists; every caller checks for null before moving.
        /// </summary>
        private static LightweightEntity GetFirstChildOfType(LightweightEntity branch, EntityType type)
        {
            return branch.GetLogicalChildren().FirstOrDefault(child => child.Type == type);
        }

        /// <summary>
        /// The access control hardware is placed logically under the new branch and physically
        /// under its device group. Each physical child then goes logically under newParent when
        /// that is a path, otherwise under the branch. Nothing moves if the branch has no device
        /// group.
        /// </summary>
        private void MoveAccessControl(IEntityAgent agent, LightweightEntity accessControl, LightweightEntity newParent)
        {
            var newBranch = agent.GetLightweightEntity(newParent.GetBranchID());
            var newDevices = GetFirstChildOfType(newBranch, EntityType.DeviceGroup);
            if (newDevices == null)
            {
                return;
            }
            Task.Factory.StartNew(() =>
            {
                agent.SetTreeLocation(TreeType.Logical, accessControl.ID, newBranch.ID, -1);
                agent.SetTreeLocation(TreeType.Physical, accessControl.ID, newDevices.ID, -1);
                foreach (var accessPoint in accessControl.GetPhysicalChildren())
                {
                    long newBranchID = newBranch.ID;
                    if (newParent.Type == EntityType.Path)
                    {
                        newBranchID = newParent.ID;
                    }
                    agent.SetTreeLocation(TreeType.Logical, accessPoint.ID, newBranchID, -1);
                }
            });
        }
        /// <summary>
        /// Same split as MoveAccessControl without the child loop: the logical parent is the branch
        /// and the physical parent is the device group.
        /// </summary>
        private void MoveEventInterfaceDevice(IEntityAgent agent, LightweightEntity eventInterfaceDevice, LightweightEntity newParent)
        {
            var newBranch = agent.GetLightweightEntity(newParent.GetBranchID());
            var newDevices = GetFirstChildOfType(newBranch, EntityType.DeviceGroup);
            if(newDevices == null)
            {
                return;
            }
            Task.Factory.StartNew(() =>
            {
                agent.SetTreeLocation(TreeType.Logical, eventInterfaceDevice.ID, newBranch.ID, -1);
                agent.SetTreeLocation(TreeType.Physical, eventInterfaceDevice.ID, newDevices.ID, -1);
            });
        }

        private void DropAccessControl(IEntityAgent agent, LightweightEntity dragSource, LightweightEntity dropTarget)
        {
            MoveAccessControl(agent, dragSource, dropTarget);
        }
        /// <summary>
        /// Dropping an access control entry moves its whole physical parent, so every entry of that
        /// hardware follows.
        /// </summary>
        private void DropAccessControlChild(IEntityAgent agent, LightweightEntity dragSource, LightweightEntity dropTarget, EntityTreeNodeViewModel dropTargetViewModel)
        {
            var newParent = CalculateNewParent(dragSource, dropTarget, dropTargetViewModel);
            MoveAccessControl(agent, dragSource.GetPhysicalParent(), newParent);
        }
        private void DropEventInterfaceDevice(IEntityAgent agent, LightweightEntity dragSource, LightweightEntity dropTarget)
        {
            MoveEventInterfaceDevice(agent, dragSource, dropTarget);
        }
        /// <summary>
        /// The dragged port or device item is expected to lie below an event interface device in
        /// the physical tree; the loop climbs physical parents until it finds one and moves that
        /// device instead.
        /// </summary>
        private void DropEventInterfaceItem(IEntityAgent agent, LightweightEntity dragSource, LightweightEntity dropTarget, EntityTreeNodeViewModel dropTargetViewModel)
        {
            var newParent = CalculateNewParent(dragSource, dropTarget, dropTargetViewModel);
            var eventInterfaceDevice = dragSource.GetPhysicalParent();
            while(!eventInterfaceDevice.IsEqualOrSubtypeOf(EntityType.EventInterfaceDevice))
            {
                eventInterfaceDevice = eventInterfaceDevice.GetPhysicalParent();
            }
            MoveEventInterfaceDevice(agent, eventInterfaceDevice, newParent);
        }

        private void DropInsideDifferentBranch(IEntityAgent agent, LightweightEntity dragSource, LightweightEntity dropTarget, EntityType dropPathType)
        {
            MoveToDifferentBranch(agent, dragSource, dropTarget, dropPathType);
        }

        /// <summary>
        /// Dropping a source moves its server too, so both cases end in
        /// MoveAudioOrVideoServerToNewBranch.
        /// </summary>
        private void DropAudioVideoServerOrSource(IEntityAgent entityAgent, LightweightEntity dragSource, LightweightEntity newParent, int newIndex, bool isServer)
        {
            if (isServer)
            {
                DropAudioVideoServer(entityAgent, dragSource, newParent, newIndex);
                return;
            }
            DropAudioVideoSource(entityAgent, dragSource, newParent, newIndex);
        }

        private void DropAudioVideoSource(IEntityAgent agent, LightweightEntity dragSource, LightweightEntity newParent, int newIndex)
        {
            var server = dragSource.GetPhysicalParent();
            MoveAudioOrVideoServerToNewBranch(agent, server, newParent, newIndex);
        }
        private void DropAudioVideoServer(IEntityAgent agent, LightweightEntity dragSource, LightweightEntity newParent, int newIndex)
        {
            MoveAudioOrVideoServerToNewBranch(agent, dragSource, newParent, newIndex);
        }

        /// <summary>
        /// Sources are collected on the calling thread. The background task then puts the server
        /// under the device group in both trees, and places each source logically under newParent
        /// at consecutive indices. Example: newIndex 2 with three sources gives indices 2, 3 and 4.
        /// Without a device group nothing moves.
        /// </summary>
        private void MoveAudioOrVideoServerToNewBranch(IEntityAgent agent, LightweightEntity server, LightweightEntity newParent, int newIndex)
        {
            var newBranch = agent.GetLightweightEntity(newParent.GetBranchID());
            var newDevices = GetFirstChildOfType(newBranch, EntityType.DeviceGroup);
            if(newDevices == null)
            {
                return;
            }
            var sources = new List<LightweightEntity>();
            foreach (var source in server.GetPhysicalChildren())
            {
                if (source.IsEqualOrSubtypeOf(EntityType.VideoSource) || source.IsEqualOrSubtypeOf(EntityType.AudioSource))
                {
                    sources.Add(source);
                }
            }
            Task.Factory.StartNew(() =>
            {
                agent.SetTreeLocation(TreeType.Logical, server.ID, newDevices.ID, -1);
                agent.SetTreeLocation(TreeType.Physical, server.ID, newDevices.ID, -1);
                foreach (var source in sources)
                {
                    agent.SetTreeLocation(TreeType.Logical, source.ID, newParent.ID, newIndex++);
                }
            });
        }

        /// <summary>
        /// Generic devices go under the device group of the target branch in both trees.
        /// </summary>
        private void DropDevice(IEntityAgent agent, LightweightEntity dragSource, LightweightEntity dropTarget)
        {
            var newBranch = agent.GetLightweightEntity(dropTarget.GetBranchID());
            var newDevices = GetFirstChildOfType(newBranch, EntityType.DeviceGroup);
            if (newDevices == null)
            {
                return;
            }
            Task.Factory.StartNew(() =>
            {
                agent.SetTreeLocation(TreeType.Logical, dragSource.ID, newDevices.ID, -1);
                agent.SetTreeLocation(TreeType.Physical, dragSource.ID, newDevices.ID, -1);
            });
        }

        /// <summary>
        /// Moves the user or group into the first child of the given rights type, and its profile
        /// into the first Profiles child of the target branch. If either container is missing,
        /// neither moves.
        /// </summary>
        private void DropUserOrGroup(IEntityAgent entityAgent, LightweightEntity dragSource, LightweightEntity dropTarget, LightweightEntity profile, EntityType dropPathType)
        {                   
            var newBranch = entityAgent.GetLightweightEntity(dropTarget.GetBranchID());                      
            var newPath = GetFirstChildOfType(newBranch, dropPathType);
            var newProfiles = GetFirstChildOfType(newBranch, EntityType.Profiles);
            if (newPath == null || newProfiles == null)
            {
                return;
            }
            Task.Factory.StartNew(() =>
            {       
                entityAgent.SetTreeLocation(TreeType.Logical, dragSource.ID, newPath.ID, -1);
                entityAgent.SetTreeLocation(TreeType.Logical, profile.ID, newProfiles.ID, -1);
            });                  
        }
     
        /// <summary>
        /// dropTarget is the calculated new parent. With shift held over a local system branch, the
        /// dragged branch becomes its next sibling in both trees, for example physical index 2
        /// becomes 3. Otherwise it goes under dropTarget at newIndex in both trees.
        /// </summary>
        private void DropBranch(IEntityAgent entityAgent, LightweightEntity dragSource, LightweightEntity dropTarget, int newIndex)
        {
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                if (dropTarget.Type == EntityType.LocalSystemBranch)
                {
                    entityAgent.SetTreeLocation(TreeType.Logical, dragSource.ID, dropTarget.LogicalParentID, dropTarget.LogicalIndex + 1);
                    entityAgent.SetTreeLocation(TreeType.Physical, dragSource.ID, dropTarget.PhysicalParentID, dropTarget.PhysicalIndex + 1);
                    return;
                }
            }
            entityAgent.SetTreeLocation(TreeType.Logical, dragSource.ID, dropTarget.ID, newIndex);
            if (dropTarget.ID == 0)
            {
                // A logical parent with ID 0 maps to physical parent 1.
                entityAgent.SetTreeLocation(TreeType.Physical, dragSource.ID, 1, newIndex);
                return;
            }
            entityAgent.SetTreeLocation(TreeType.Physical, dragSource.ID, dropTarget.ID, newIndex);
        }

        /// <summary>
        /// The container is the first logical child of the target branch with exactly pathType, for
        /// example TemplateGroup for a template; without one the entity stays where it is.
        /// </summary>
        private void MoveToDifferentBranch(IEntityAgent entityAgent, LightweightEntity dragSource, LightweightEntity dropTarget, EntityType pathType)
        {
            var newBranch = entityAgent.GetLightweightEntity(dropTarget.GetBranchID());
            var newPath = GetFirstChildOfType(newBranch, pathType);
            if (newPath == null)
            {
                return;
            }
            Task.Factory.StartNew(() =>
            {
                entityAgent.SetTreeLocation(TreeType.Logical, dragSource.ID, newPath.ID, -1);
            });            
        }
    }
}
