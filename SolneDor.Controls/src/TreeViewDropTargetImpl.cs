/*
 * Decides whether one entity tree node may be dropped onto another, and then carries out the move.
 * DragOver and Drop both first pass the DropInfo through IsDroppable. DragOver also expands a node
 * that stays hovered for over half a second, using the LastDragOverItem and LastDragOverTime pair
 * that Drop clears. Drop handles branch-group and branch-entry moves through BranchGroupManager.
 * For ordinary entities it works out a new parent and index and calls the target installation's
 * entity agent: directly within one branch, or through type-specific helpers when the entity
 * changes branch. Most of those helpers find a folder node under the target branch and queue their
 * SetTreeLocation calls on a background task.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Linq;
using System.Threading.Tasks;
using SolneDor.BusinessLogic;
using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.Controls
{
    /// <summary>
    /// TreeViewDragDrop implementation
    /// </summary>
    public class TreeViewDropTargetImpl : DropTarget
    {  
        /// <summary>
        /// Entity types that the second IsDroppable overload accepts whether or not source and
        /// target share a branch. Matching uses IsEqualOrSubtypeOf, so subtypes count too.
        /// IsDropTargetValid reads the same list and requires these types to land on a ServerSet or
        /// on a child of one; otherwise CalculateNewParent falls back to the branch node.
        /// </summary>
        private List<EntityType> FreeDraggableTypes = new List<EntityType>() {
            EntityType.VideoServer,
            EntityType.VideoSource,
            EntityType.AlertDisplayInstance,
            EntityType.Path,
            EntityType.DMGeneralConfig,
            EntityType.default_org_DMDefaultOrgStructureConfig,
            EntityType.CISDMAccessPointConfig,
            EntityType.CISDMCardholderServiceConfig,
            EntityType.AlarmInput
        };

        /// <summary>
        /// Entity types that the second IsDroppable overload accepts only when the target lies in a
        /// different branch. Inside one branch they reach the final return false, because the
        /// same-branch path accepts nothing but a VideoServer. Matching includes subtypes.
        /// </summary>
        private List<EntityType> DraggableOnlyBetweenBranchesTypes = new List<EntityType>()
        {
            EntityType.CoreServiceSlave,
            EntityType.DMSystemConfig,
            EntityType.DMReportConfig,
            EntityType.DMSecurityConfig,
            EntityType.DMLogConfig,
            EntityType.DMEmailConfig,
            EntityType.DMSignalingConfig,
            EntityType.DMDatabaseConfig,
            EntityType.DMToolBarConfig,
            EntityType.DMDeviceConfig,
            EntityType.DMDevice,
            EntityType.AlarmSourceConfigFolder,
            EntityType.Patrol,
            EntityType.TimePattern,
            EntityType.Sequence,
            EntityType.User,
            EntityType.Group,
            EntityType.DMOptionConfig,
            EntityType.DMAlarmConfig
        };

        /// <summary>
        /// Start of the current hover period over LastDragOverItem. DateTime.MinValue means no
        /// period is running; DragOver then restarts it on the next call for the same node. Drop
        /// sets it back to MinValue.
        /// </summary>
        private DateTime LastDragOverTime = DateTime.MinValue;

        /// <summary>
        /// Checks if Dragged and Target Items are TreeViewModels
        /// </summary>
        /// <param name="dropInfo">drop informations</param>
        /// <returns>validation result</returns>
        private bool IsValidDropInfo(DropInfo dropInfo)
        {
            // Each guard returns false instead of throwing. Callers can therefore cast Data and
            // TargetItem with as and use both view models without further null checks once this
            // returns true.
            if (dropInfo == null)
            {
                return false;
            }

            if (dropInfo.Data == null)
            {
                return false;
            }

            // check if dragged item is an EntityTreeNodeViewModel
            if (!(dropInfo.Data is EntityTreeNodeViewModel))
            {
                return false;
            }

            if (dropInfo.TargetItem == null)
            {
                return false;
            }

            // check if drop target is an EntityTreeNodeViewModel
            if (!(dropInfo.TargetItem is EntityTreeNodeViewModel))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Node seen on the previous DragOver call. It is compared by reference, so a new node
        /// under the pointer restarts the expand timer.
        /// </summary>
        private EntityTreeNodeViewModel LastDragOverItem;


        /// <summary>
        /// Checks if drop can be done
        /// </summary>
        /// <param name="dropInfo">drop informations</param>
        /// <returns>is drop valid</returns>
        private bool IsDroppable(DropInfo dropInfo)
        {
            // The four branch-group and branch-entry cases below are tested in the same order as
            // in Drop, so every drop accepted here takes the matching path there.
            if (!IsValidDropInfo(dropInfo))
            {
                return false;
            }

            // make usage of TreeViewModels
            EntityTreeNodeViewModel dragSourceViewModel = dropInfo.Data as EntityTreeNodeViewModel;
            EntityTreeNodeViewModel dropTargetViewModel = dropInfo.TargetItem as EntityTreeNodeViewModel;

            // Either entity model may be null; the case tests below check for that. Nodes with a
            // positive BranchGroupID are judged without looking at their model.
            LightweightEntity dragSource = dragSourceViewModel.EntityModel;
            LightweightEntity dropTarget = dropTargetViewModel.EntityModel;

            // Both nodes must be of the exact same view model class; a derived class on only one
            // side refuses the drop.
            if (dragSourceViewModel.GetType().Equals(dropTargetViewModel.GetType()) == false)
                return false;

            //Branch Group drag and drop
            if (dragSourceViewModel.BranchGroupID > 0 && dropTargetViewModel.BranchGroupID >= 0)
            {
                //Don't add if we are adding to ourselves
                EntityTreeNodeViewModel parent = dropTargetViewModel;
                // Walks from the target node itself up to the root. If the dragged group's ID
                // appears anywhere on that chain, the group would end up inside itself, so the
                // drop is refused. Example: dragging group 5 onto a node whose grandparent has
                // BranchGroupID 5 returns false.
                while (parent != null)
                {
                    if (parent.BranchGroupID == dragSourceViewModel.BranchGroupID)
                        return false;
                    parent = parent.Parent;
                }
                // No ancestor is the dragged group, so moving a group into any node with
                // BranchGroupID of zero or more is allowed.
                return true;
            }
            else if (dragSourceViewModel.BranchGroupID > 0 && dropTarget != null && dropTarget.IsEqualOrSubtypeOf(EntityType.BranchEntry) && dropTarget.ID != 0)
            {
                //Don't add if we are adding to ourselves 
                EntityTreeNodeViewModel parent = dropTargetViewModel.Parent;
                // With a branch entry as target, the walk starts at the entry's parent. That
                // parent group is where Drop places the dragged group, beside the entry at its
                // grouping index.
                while (parent != null)
                {
                    if (parent.BranchGroupID == dragSourceViewModel.BranchGroupID)
                        return false;
                    parent = parent.Parent;
                }
                return true;
            }
            else if (dragSource != null && dragSource.IsEqualOrSubtypeOf(EntityType.BranchEntry) && dragSource.ID != 0 && dropTargetViewModel.BranchGroupID >= 0)
            {
                // A stored branch entry (nonzero ID) may go onto any node with a BranchGroupID of
                // zero or more. No ancestor walk is done for this case.
                return true;
            }
            else if (dragSource != null && dragSource.IsEqualOrSubtypeOf(EntityType.BranchEntry) && dragSource.ID != 0 && dropTarget != null && dropTarget.IsEqualOrSubtypeOf(EntityType.BranchEntry) && dropTarget.ID != 0)
            {
                // Entry onto entry: Drop places the dragged entry into the target entry's parent
                // group.
                return true;
            }

            // Everything past this point is an ordinary entity move and needs the dragged entity
            // model.
            if (dragSource == null)
                return false;
            if (dragSource.Type != EntityType.BranchEntry && dropTarget == null)
                return false;

            // The branch comparison is done here and passed in, so the overload below decides from
            // the two models and this flag alone.
            bool sameBranch = IsSameBranch(dragSource, dropTarget);

            return IsDroppable(sameBranch, dragSource, dropTarget);
        }

        /// <summary>
        /// Rules are checked in order and the first one that matches decides. Example: a
        /// VideoSource is in FreeDraggableTypes and is accepted before the branch check. A User in
        /// another branch is accepted by the list check further down. A User in the same branch
        /// falls through to false.
        /// </summary>
        protected bool IsDroppable(bool sameBranch, LightweightEntity dragSource, LightweightEntity dropTarget)
        {
            // A branch root is never movable.
            if (dragSource.Type == EntityType.BranchRoot)
                return false;

            // The exact ServerSet type may only be dropped onto a ServerSet or one of its
            // subtypes, in either branch.
            if (dragSource.Type == EntityType.ServerSet)
            {
                return dropTarget.IsEqualOrSubtypeOf(EntityType.ServerSet);
            }

            // Subtypes of ServerSet that are not the exact type are never movable.
            if (dragSource.IsEqualOrSubtypeOf(EntityType.ServerSet))
                return false;

            if (dragSource.ID == 2)
                return false;

            // Free types are accepted before the ID checks and the branch comparison below, so
            // neither can refuse them.
            foreach (var type in FreeDraggableTypes)
            {
                if (dragSource.IsEqualOrSubtypeOf(type))
                    return true;
            }

            if (dragSource.ID == 1001 || dragSource.ID == 1022)
            {
                return false;
            }

            // Cross-branch moves. CoreServiceSlave and CISDMAccessControl sources get an extra
            // per-branch check, and then must still match DraggableOnlyBetweenBranchesTypes.
            if (!sameBranch)
            {
                // The target branch is refused if it already has a CoreServiceSlave among its
                // logical children, so a second one cannot be added. A branch with no logical
                // parent skips this check.
                if (dragSource.IsEqualOrSubtypeOf(EntityType.CoreServiceSlave) ||
                    dragSource.IsEqualOrSubtypeOf(EntityType.CISDMAccessControl))
                {
                    // GetBranch is virtual, so a derived class can change how the target's branch
                    // is resolved for this check.
                    LightweightEntity branch = GetBranch(dropTarget);
                    if (branch.GetLogicalParent() == null)//No restriction in the core branch
                        return true;
                    foreach (LightweightEntity coreSlave in branch.GetLogicalChildren())
                    {
                        if (coreSlave.IsEqualOrSubtypeOf(EntityType.CoreServiceSlave))
                        {
                            return false;
                        }
                    }
                }
                // Only the listed types, or their subtypes, may cross branches; anything else
                // reaches the final false.
                foreach (var type in DraggableOnlyBetweenBranchesTypes)
                {
                    if (dragSource.IsEqualOrSubtypeOf(type))
                        return true;
                }
            }
            else
            {
                // Inside one branch, apart from the free types already accepted above, only a
                // VideoServer dropped onto an exact ServerSet or BranchEntry is accepted. Drop
                // moves that server's video sources for this case.
                if (dragSource.IsEqualOrSubtypeOf(EntityType.VideoServer))
                {
                    if (dropTarget.Type == EntityType.ServerSet || dropTarget.Type == EntityType.BranchEntry)
                        return true;
                }
            }

            // Default: refuse.
            return false;
        }

        /// <summary>
        /// Default lookup of the target's branch entity, used by the second IsDroppable overload;
        /// derived classes may override it.
        /// </summary>
        protected virtual LightweightEntity GetBranch(LightweightEntity dropTarget)
        {
            return dropTarget.GetBranch();
        }

        /// <summary>
        /// Checks if drop target is valid
        /// </summary>
        /// <param name="dragSource"></param>
        /// <param name="dropTarget"></param>
        /// <returns></returns>
        private bool IsDropTargetValid(LightweightEntity dragSource, LightweightEntity dropTarget)
        {
            // Only free-draggable sources are restricted here; every other type is reported valid.
            // The loop has no break, so the flag just records whether any listed type matched.
            bool isFreeDraggable = false;

            foreach(var type in FreeDraggableTypes)
            {
                if (dragSource.IsEqualOrSubtypeOf(type))
                {
                    isFreeDraggable = true;
                }
            }

            if (isFreeDraggable)
            {
                // Read before the type checks; it is only used when the target itself is not a
                // ServerSet.
                LightweightEntity logicalParentTarget = dropTarget.GetLogicalParent();

                if (dropTarget.Type == EntityType.ServerSet)
                {
                    return true;
                }

                if (logicalParentTarget != null && logicalParentTarget.Type == EntityType.ServerSet)
                {
                    return true;
                }

                return false;
            }

            // Non-free types have no placement rule of their own here; CalculateNewParent handles
            // them.
            return true;
        }

        /// <summary>
        /// Checks if the drag source is in the same branch as drop target
        /// </summary>
        /// <param name="dragSource"></param>
        /// <param name="dropTarget"></param>
        /// <returns></returns>
        private bool IsSameBranch(LightweightEntity dragSource, LightweightEntity dropTarget)
        {
            // Both entities must be non-null. Drop and IsDroppable only reach this after
            // confirming the source model exists.
            return dragSource.GetBranchID() == dropTarget.GetBranchID();
        }

        /// <summary>
        /// Calculates the new index for the dragSource within the list of the new parent.
        /// The index is the position of the dragSource within the logic children of the new parent. 
        /// </summary>
        /// <param name="dragSource">moved entity</param>
        /// <param name="dropTarget">target node where the entity was dropped</param>
        /// <returns></returns>
        private int CalculateNewIndex(LightweightEntity dragSource, LightweightEntity dropTarget, EntityTreeNodeViewModel dropTargetViewModel)
        {
            // standard index value. Do not alter the position of the item
            int index = -1;

            // The index stays -1 when the new parent is the target itself, as for drops onto a
            // ServerSet or BranchEntry, so the agent picks the position. Otherwise the item goes
            // right after the target among its new parent's children. Example: a target at
            // LogicalIndex 3 under a parent with 6 logical children gives index 4. If LogicalIndex
            // is not below the child count, the index stays -1.
            LightweightEntity newParent = CalculateNewParent(dragSource, dropTarget, dropTargetViewModel);
            // item is dropped different level
            if (newParent != dropTarget)
            {
                // A VideoServer target with physical children uses a position based on its video
                // sources instead of the server's own index.
                if (dropTarget.IsEqualOrSubtypeOf(EntityType.VideoServer) && dropTarget.PhysicalChildrenIDs.Count > 0)
                {
                    //move the new child under the first Video Source child
                    int smallestVSIndex = int.MaxValue;
                    foreach(var child in dropTarget.GetPhysicalChildren())
                    {
                        // Only VideoSource children count; other physical children are ignored.
                        if (child.IsEqualOrSubtypeOf(EntityType.VideoSource) && child.LogicalIndex < smallestVSIndex)
                        {
                            smallestVSIndex = child.LogicalIndex;
                        }                        
                    }
                    if (smallestVSIndex < int.MaxValue)
                    {
                        // One past the lowest VideoSource index. Example: sources at LogicalIndex
                        // 7 and 9 give 8.
                        index = smallestVSIndex+1;
                    }
                    else
                    {
                        // The server has physical children but none of them is a VideoSource.
                        index = -1;
                    }
                }
                else
                if (dropTarget.LogicalIndex < newParent.LogicalChildrenIDs.Count)
                    index = dropTarget.LogicalIndex + 1;
            }
            // -1 is passed on to SetTreeLocation as the index and also seeds the consecutive
            // numbering in Drop's VideoServer path.
            return index;
        }

        /// <summary>
        /// Calulates the new parent, where the dragSource should be placed.
        /// </summary>
        /// <param name="dragSource">moved Entity</param>
        /// <param name="dropTarget">Entity where dragSource was dropped</param>
        /// <returns></returns>
        private LightweightEntity CalculateNewParent(LightweightEntity dragSource, LightweightEntity dropTarget, EntityTreeNodeViewModel dropTargetViewModel)
        {
            // ServerSet and BranchEntry targets become the parent themselves. These checks run
            // before IsDropTargetValid, so a free type dropped directly on a ServerSet lands
            // inside it.
            if (dropTarget.Type == EntityType.ServerSet)
                return dropTarget;

            

            if (dropTarget.Type == EntityType.BranchEntry)
            {
                //Items dropped on a branch entry go directly under it
                return dropTarget;
            }

            //Handle drops that are not valid
            if (!IsDropTargetValid(dragSource, dropTarget))
            {
                // A free type dropped where IsDropTargetValid refuses it is placed directly under
                // its branch entity. That entity is looked up by the target's branch ID through
                // the target installation's entity agent.
                return InstallationManager.GetInstance().GetInstallation(dropTarget.InstallationID).EntityAgent.GetLightweightEntity(dropTarget.GetBranchID());
            }

            //Handle dropping onto Video Servers and access control integrations. In this case, the new parent of the drag source should be the parent of the node it has been dropped on
            if (dropTarget.IsEqualOrSubtypeOf(EntityType.VideoServer))
            {
                // Uses the parent as shown in the tree view, not the entity's logical parent, so
                // the item lands beside the server node.
                return dropTargetViewModel.Parent.EntityModel;
            }
            if (dropTarget.IsEqualOrSubtypeOf(EntityType.SiPassIntegration))
            {
                return dropTargetViewModel.Parent.EntityModel;
            }
            // Default: the item becomes a sibling of the target under the target's logical parent,
            // and CalculateNewIndex places it right after the target.
            return dropTarget.GetLogicalParent();
        }

        /// <summary>
        /// During drag over, a hovered node is expanded after half a second. 
        /// </summary>
        /// <param name="dropInfo"></param>
        public void DragOver(DropInfo dropInfo)
        {
            // Refused drops neither set Effects nor touch the hover timer.
            if (!IsDroppable(dropInfo))
            {
                return;
            }

            // Every allowed drop is shown with the Copy effect, whatever Drop will actually do.
            dropInfo.Effects = DragDropEffects.Copy;

            // make usage of TreeViewModels
            EntityTreeNodeViewModel dragSourceViewModel = dropInfo.Data as EntityTreeNodeViewModel;
            EntityTreeNodeViewModel dropTargetViewModel = dropInfo.TargetItem as EntityTreeNodeViewModel;

            LightweightEntity dragSource = dragSourceViewModel.EntityModel;
            LightweightEntity dropTarget = dropTargetViewModel.EntityModel;

            // Only branch-group nodes (BranchGroupID of zero or more) and ServerSet nodes expand
            // while hovered.
            if (dropTargetViewModel.BranchGroupID >= 0 || dropTarget.IsEqualOrSubtypeOf(EntityType.ServerSet))
            {
                // Hover timer for the same node. The first call records the time. A later call
                // more than 500 ms after that expands the node and clears the time, so the
                // following call starts a new period. Example: calls at 0, 300 and 600 ms record,
                // wait, then expand; a call at 650 ms restarts timing.
                if (LastDragOverItem == dropTargetViewModel)
                {
                    if (LastDragOverTime != DateTime.MinValue)
                    {
                        if ((DateTime.Now - LastDragOverTime).TotalMilliseconds > 500)
                        {
                            // The |= keeps an already expanded node open; a node with no child
                            // nodes is never expanded.
                            dropTargetViewModel.IsExpanded |= (dropTargetViewModel.Nodes.Count > 0);
                            // Clearing the time makes the next call on this node start a fresh
                            // period rather than expand again at once.
                            LastDragOverTime = DateTime.MinValue;
                        }
                    }
                    else
                    {
                        // The timer was cleared by an earlier expansion; restart it for the same
                        // node.
                        LastDragOverTime = DateTime.Now;
                    }
                }
                else
                {
                    // A different node is now hovered; remember it and start its timer.
                    LastDragOverItem = dropTargetViewModel;
                    LastDragOverTime = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// drops the dragged item.
        /// Performs the actual conversions
        /// </summary>
        /// <param name="dropInfo"></param>
        public void Drop(DropInfo dropInfo)
        {
            // Hover state is cleared before the checks, so even a refused drop resets the expand
            // timer.
            LastDragOverTime = DateTime.MinValue;
            LastDragOverItem = null;
            // The same rules as DragOver; the four branch cases below follow IsDroppable's order
            // exactly.
            if (!IsDroppable(dropInfo))
            {
                return;
            }

            // make usage of TreeViewModels
            EntityTreeNodeViewModel dragSourceViewModel = dropInfo.Data as EntityTreeNodeViewModel;
            EntityTreeNodeViewModel dropTargetViewModel = dropInfo.TargetItem as EntityTreeNodeViewModel;

            LightweightEntity dragSource = dragSourceViewModel.EntityModel;
            LightweightEntity dropTarget = dropTargetViewModel.EntityModel;

            //Branch group drag and drop
            if (dragSourceViewModel.BranchGroupID > 0 && dropTargetViewModel.BranchGroupID >= 0)
            {
                //Get our intallation ID. 
                var parent = dropTargetViewModel;
                // Climbs to the topmost node, whose InstallationID names the installation for the
                // BranchGroupManager call. The loop stops at the node whose Parent is null.
                while (parent != null && parent.Parent != null)
                    parent = parent.Parent;
                var installationID = parent.InstallationID;
                // With Shift held over a group, the dragged group is put beside the target: into
                // the target's parent group at the target's grouping index. Otherwise it becomes a
                // child of the target group.
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    //In the place we are dropping it.
                    if (dropTargetViewModel.BranchGroupID > 0)
                    {
                        Error retVal = BranchGroupManager.MoveGroupEntry(installationID, dragSourceViewModel.BranchGroupID, dropTargetViewModel.Parent.BranchGroupID, dropTargetViewModel.BranchGroupingIndex);
                    }
                    else
                    {
                        // A target with BranchGroupID 0 has no parent group to insert beside, so
                        // even with Shift the group goes into the target.
                        Error retVal = BranchGroupManager.MoveGroupEntry(installationID, dragSourceViewModel.BranchGroupID, dropTargetViewModel.BranchGroupID);
                    }
                }
                else
                {
                    // Without Shift, the dragged group is moved into the target group with no
                    // position given.
                    Error retVal = BranchGroupManager.MoveGroupEntry(installationID, dragSourceViewModel.BranchGroupID, dropTargetViewModel.BranchGroupID);
                }

                return;
            }
            else if (dragSourceViewModel.BranchGroupID > 0 && dropTarget != null && dropTarget.IsEqualOrSubtypeOf(EntityType.BranchEntry) && dropTarget.ID != 0)
            {
                // For a branch entry target the climb starts at its parent, which is also the
                // group the dragged group is placed into.
                var parent = dropTargetViewModel.Parent;
                while (parent != null && parent.Parent != null)
                    parent = parent.Parent;
                var installationID = parent.InstallationID;
                // Places the dragged group beside the entry, in the entry's parent group at the
                // entry's grouping index.
                Error retVal = BranchGroupManager.MoveGroupEntry(installationID, dragSourceViewModel.BranchGroupID, dropTargetViewModel.Parent.BranchGroupID, dropTargetViewModel.BranchGroupingIndex);

                return;
            }
            else if (dragSource != null && dragSource.IsEqualOrSubtypeOf(EntityType.BranchEntry) && dragSource.ID != 0 && dropTargetViewModel.BranchGroupID >= 0)
            {
                //Get our intallation ID. 
                var parent = dropTargetViewModel;
                // Same installation lookup as for groups; the moved item here is a branch entry
                // identified by its entity ID.
                while (parent != null && parent.Parent != null)
                    parent = parent.Parent;
                var installationID = parent.InstallationID;
                // Shift over a group places the entry beside that group at its grouping index;
                // otherwise the entry goes into the target group.
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {

                    if (dropTargetViewModel.BranchGroupID > 0)
                    {
                        Error retVal = BranchGroupManager.MoveBranchEntry(installationID, dragSource.ID, dropTargetViewModel.Parent.BranchGroupID, dropTargetViewModel.BranchGroupingIndex);
                    }
                    else
                    {
                        Error retVal = BranchGroupManager.MoveBranchEntry(installationID, dragSource.ID, dropTargetViewModel.BranchGroupID);
                    }
                }
                else
                {
                    // Without Shift, the entry is moved into the target group with no position
                    // given.
                    Error retVal = BranchGroupManager.MoveBranchEntry(installationID, dragSource.ID, dropTargetViewModel.BranchGroupID);
                }
                return;
            }
            else if (dragSource != null && dragSource.IsEqualOrSubtypeOf(EntityType.BranchEntry) && dragSource.ID != 0 && dropTarget != null && dropTarget.IsEqualOrSubtypeOf(EntityType.BranchEntry) && dropTarget.ID != 0)
            {
                // The climb starts at the target entry's parent group.
                var parent = dropTargetViewModel.Parent;
                while (parent != null && parent.Parent != null)
                    parent = parent.Parent;
                var installationID = parent.InstallationID;
                // Places the dragged entry beside the target entry in the same parent group, at
                // the target's grouping index.
                Error retVal = BranchGroupManager.MoveBranchEntry(installationID, dragSource.ID, dropTargetViewModel.Parent.BranchGroupID, dropTargetViewModel.BranchGroupingIndex);

                return;
            }

            //Collapse the old Server Set when it becomes empty
            if (dragSourceViewModel.Parent != null && dragSourceViewModel.Parent.EntityModel.IsEqualOrSubtypeOf(EntityType.ServerSet))
            {
                // Nodes.Count still includes the node being moved, hence the minus one. Example: a
                // ServerSet with 1 node gives 0, so the set collapses; with 3 nodes the result is
                // 2 and the state stays as it was.
                dragSourceViewModel.Parent.IsExpanded &= (dragSourceViewModel.Parent.Nodes.Count - 1 > 0);  //this only changes it if it goes to 0
            }

            //Handle dragging onto a collapsed Server Set
            if (dropTarget.IsEqualOrSubtypeOf(EntityType.ServerSet))
            {
                // A ServerSet target is opened so the dropped item is visible.
                dropTargetViewModel.IsExpanded = true;
            }

            // Both values are computed before the branch split; CalculateNewIndex runs
            // CalculateNewParent again internally, so the two agree.
            LightweightEntity newParent = CalculateNewParent(dragSource, dropTarget, dropTargetViewModel);
            int index = CalculateNewIndex(dragSource, dropTarget, dropTargetViewModel);

            // Both agents come from the target's installation, which the cross-branch helpers also
            // use.
            IEntityAgent entityAgent = InstallationManager.GetInstance().GetInstallation(dropTarget.InstallationID).EntityAgent;
            AuthorizationAgent authAgent = InstallationManager.GetInstance().GetInstallation(dropTarget.InstallationID).AuthAgent;

            // Same-branch moves are done synchronously on the calling thread with explicit parents
            // and indexes.
            if (IsSameBranch(dragSource, dropTarget))
            {
                // Targets whose tree parent is a DMGlobalConfig node are dropped without any move.
                // The expand and collapse changes above have already been applied by then.
                if (InvalidDropUnderHardware(dragSourceViewModel, dropTargetViewModel)) return;
                //If we are dragging a Video Server onto a Server Set or Branch entry, move all its Video Sources under the new parent
                if (dragSource.IsEqualOrSubtypeOf(EntityType.VideoServer))
                {
                    if (dropTarget.Type == EntityType.ServerSet || dropTarget.Type == EntityType.BranchEntry)
                    {
                        // Only the server's VideoSource children whose logical parent is the
                        // server's current tree parent move, each to the new parent without an
                        // index. The server entity itself is not relocated here.
                        var videoSourcesList = dragSource.GetPhysicalChildren().FindAll(e => e.IsEqualOrSubtypeOf(EntityType.VideoSource) && e.LogicalParentID == dragSourceViewModel.Parent.ID);
                        // Sorting by ID fixes the order in which the sources are appended.
                        videoSourcesList.Sort((e1, e2) => ((int)(e1.ID - e2.ID)));
                        foreach (var c in videoSourcesList)
                        {
                            entityAgent.SetTreeLocation(TreeType.Functional, c.ID, newParent.ID);
                        }
                        return;
                    }
                }
                // Other same-branch VideoServer drops move its sources beside the target.
                if (dragSource.IsEqualOrSubtypeOf(EntityType.VideoServer))
                {
                    var videoSourcesList = dragSource.GetPhysicalChildren().FindAll(e => e.IsEqualOrSubtypeOf(EntityType.VideoSource) && e.LogicalParentID == dragSourceViewModel.Parent.ID);
                    videoSourcesList.Sort((e1, e2) => ((int)(e1.ID - e2.ID)));
                    foreach (var c in videoSourcesList)
                    {
                        // Consecutive indexes keep the sources together in ID order. Example:
                        // starting index 4 with three sources gives 4, 5 and 6.
                        entityAgent.SetTreeLocation(TreeType.Functional, c.ID, newParent.ID, index);
                        ++index;
                    }
                }
                else if (dragSource.IsEqualOrSubtypeOf(EntityType.VideoSource) && dropTarget.IsEqualOrSubtypeOf(EntityType.VideoServer))
                {
                    //Move to the end of any existing Video Sources
                    var videoSourceIndexes = dropTarget.GetPhysicalChildren().FindAll(e => e.IsEqualOrSubtypeOf(EntityType.VideoSource) && e.LogicalParentID == dropTargetViewModel.Parent.ID).ConvertAll(e => e.LogicalIndex);
                    // The source goes after the last existing source shown beside the server.
                    // Example: indexes 2 and 5 give 6. With none, the index from CalculateNewIndex
                    // is kept.
                    if (videoSourceIndexes.Count > 0)
                        index = Enumerable.Max(videoSourceIndexes) + 1;
                    entityAgent.SetTreeLocation(TreeType.Functional, dragSource.ID, newParent.ID, index);
                }
                else if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    // Shift overrides the computed parent and index. A BranchEntry target receives
                    // the item at position 0; any other target gets it right after itself in its
                    // own logical parent.
                    if (dropTarget.Type == EntityType.BranchEntry)
                    {
                        entityAgent.SetTreeLocation(TreeType.Functional, dragSource.ID, dropTarget.ID, 0);
                    }
                    else
                    {
                        entityAgent.SetTreeLocation(TreeType.Functional, dragSource.ID, dropTarget.LogicalParentID, dropTarget.LogicalIndex + 1);
                    }
                }
                else
                {
                    // Plain same-branch move using the computed parent and index.
                    entityAgent.SetTreeLocation(TreeType.Functional, dragSource.ID, newParent.ID, index);
                }
            }
            else
            {
                // Cross-branch moves. The else-if chain is tested in order and the first
                // IsEqualOrSubtypeOf match wins, so a type that derives from several listed types
                // takes the earliest branch. The first few move synchronously to the computed
                // parent and index. Most others go to helpers that pick a folder in the target
                // branch. ServerSet sources pass the computed parent to DropPath. Unmatched types
                // go directly under the target.
                if (dragSource.IsEqualOrSubtypeOf(EntityType.AlertDisplayInstance))
                {
                    entityAgent.SetTreeLocation(TreeType.Functional, dragSource.ID, newParent.ID, index);
                }
                else if (dragSource.IsEqualOrSubtypeOf(EntityType.DMGeneralConfig))
                {
                    entityAgent.SetTreeLocation(TreeType.Functional, dragSource.ID, newParent.ID, index);
                }
                else if (dragSource.IsEqualOrSubtypeOf(EntityType.default_org_DMDefaultOrgStructureConfig))
                {
                    entityAgent.SetTreeLocation(TreeType.Functional, dragSource.ID, newParent.ID, index);
                }   
                else if (dragSource.IsEqualOrSubtypeOf(EntityType.Path))
                    entityAgent.SetTreeLocation(TreeType.Functional, dragSource.ID, newParent.ID, index);
                else if (dragSource.IsEqualOrSubtypeOf(EntityType.CoreServiceSlave))
                    DropCoreServiceSlave(entityAgent, dragSource, dropTarget);
                else if (dragSource.IsEqualOrSubtypeOf(EntityType.CISDMAccessControl))
                    DropCoreServiceSlaveNewlyAdded(entityAgent, dragSource, dropTarget);
                else if (dragSource.IsEqualOrSubtypeOf(EntityType.DMSystemConfig))
                    DropRuntime(entityAgent, dragSource, dropTarget);
                else if (dragSource.IsEqualOrSubtypeOf(EntityType.DMAlarmConfig))
                    DropRuntime(entityAgent, dragSource, dropTarget);

                else if (dragSource.IsEqualOrSubtypeOf(EntityType.DMReportConfig))
                    DropRuntime(entityAgent, dragSource, dropTarget);
                else if (dragSource.IsEqualOrSubtypeOf(EntityType.DMDeviceConfig))
                    DropRuntime(entityAgent, dragSource, dropTarget);
                else if (dragSource.IsEqualOrSubtypeOf(EntityType.DMOptionConfig))
                    DropRuntime(entityAgent, dragSource, dropTarget);
                else if (dragSource.IsEqualOrSubtypeOf(EntityType.DMDatabaseConfig))
                    DropRuntime(entityAgent, dragSource, dropTarget);
                else if (dragSource.IsEqualOrSubtypeOf(EntityType.DMToolBarConfig))
                    DropRuntime(entityAgent, dragSource, dropTarget);
                else if (dragSource.IsEqualOrSubtypeOf(EntityType.DMSecurityConfig))
                    DropRuntime(entityAgent, dragSource, dropTarget);
                else if (dragSource.IsEqualOrSubtypeOf(EntityType.DMLogConfig))
                    DropRuntime(entityAgent, dragSource, dropTarget);
                else if (dragSource.IsEqualOrSubtypeOf(EntityType.DMEmailConfig))
                    DropRuntime(entityAgent, dragSource, dropTarget);

                else if (dragSource.IsEqualOrSubtypeOf(EntityType.CISDMAccessPointConfig))
                    DropAccessControlChild(entityAgent, dragSource, dropTarget, dropTargetViewModel);
                else if (dragSource.IsEqualOrSubtypeOf(EntityType.CISDMCardholderServiceConfig))
                    DropAccessControlChild(entityAgent, dragSource, dropTarget, dropTargetViewModel);
                else if (dragSource.IsEqualOrSubtypeOf(EntityType.SiPassIntegration))
                    DropAccessControl(entityAgent, dragSource, dropTarget);
                else if (dragSource.IsEqualOrSubtypeOf(EntityType.DMSignalingConfig))
                    DropRuntime(entityAgent, dragSource, dropTarget);

                else if (dragSource.IsEqualOrSubtypeOf(EntityType.CoreProxyServer))
                    DropRuntime(entityAgent, dragSource, dropTarget);

                else if (dragSource.IsEqualOrSubtypeOf(EntityType.CISDMLicensingConfig))
                    DropRuntime(entityAgent, dragSource, dropTarget);

                else if (dragSource.IsEqualOrSubtypeOf(EntityType.VideoSource))
                    DropVideoSource(entityAgent, dragSource, dropTarget, dropTargetViewModel);
                else if (dragSource.IsEqualOrSubtypeOf(EntityType.VideoServer))
                    DropVideoServer(entityAgent, dragSource, dropTarget);
                else if (dragSource.IsEqualOrSubtypeOf(EntityType.AudioSource))
                    DropAudioSource(entityAgent, dragSource, dropTarget, dropTargetViewModel);
                else if (dragSource.IsEqualOrSubtypeOf(EntityType.AudioServer))
                    DropAudioServer(entityAgent, dragSource, dropTarget);
                else if (dragSource.IsEqualOrSubtypeOf(EntityType.DMDevice))
                    DropDevice(entityAgent, dragSource, dropTarget);
                else if (dragSource.IsEqualOrSubtypeOf(EntityType.User))
                    DropUser(entityAgent, authAgent, dragSource, dropTarget);
                else if (dragSource.IsEqualOrSubtypeOf(EntityType.Group))
                    DropGroup(entityAgent, authAgent, dragSource, dropTarget);
                else if (dragSource.IsEqualOrSubtypeOf(EntityType.TimePattern))
                    DropTimePattern(entityAgent, dragSource, dropTarget);
                else if (dragSource.IsEqualOrSubtypeOf(EntityType.AlarmSourceConfigFolder))
                    DropAlarm(entityAgent, dragSource, dropTarget);
                else if (dragSource.IsEqualOrSubtypeOf(EntityType.Patrol))
                    DropPatrol(entityAgent, authAgent, dragSource, dropTarget);
                else if (dragSource.IsEqualOrSubtypeOf(EntityType.Sequence))
                    DropSequence(entityAgent, authAgent, dragSource, dropTarget);
                else if (dragSource.IsEqualOrSubtypeOf(EntityType.ServerSet))
                    DropPath(entityAgent, dragSource, newParent);
                else
                    entityAgent.SetTreeLocation(TreeType.Functional, dragSource.ID, dropTarget.ID);
            }
        }

        /// <summary>
        /// Only the target's tree parent is examined; true when that parent is a DMGlobalConfig
        /// node.
        /// </summary>
        private bool InvalidDropUnderHardware(EntityTreeNodeViewModel dragSource, EntityTreeNodeViewModel dropTarget)
        {
            if (dropTarget.Parent != null && dropTarget.Parent.EntityModel.IsEqualOrSubtypeOf(EntityType.DMGlobalConfig))
                return true;
            return false;
        }

        /// <summary>
        /// Moves a ServerSet to a new parent, then moves the hardware behind its contents. The
        /// physical parents of every VideoSource and CISDMAccessPointConfig found under the set,
        /// including nested sets, go to the new branch's DMGlobalConfig node. Children of those
        /// parents that were not inside the set follow them there.
        /// </summary>
        private void DropPath(IEntityAgent entityAgent, LightweightEntity dragSource, LightweightEntity dropTarget)
        {
            #region Get Objects

            // newDevices is the first DMGlobalConfig child of the target branch and stays null if
            // there is none.
            LightweightEntity newBranch = entityAgent.GetLightweightEntity(dropTarget.GetBranchID());
            LightweightEntity newDevices = null;
            foreach (var coreNode in newBranch.GetLogicalChildren())
            {
                if (coreNode.Type == EntityType.DMGlobalConfig)
                {
                    newDevices = coreNode;
                    break;
                }
            }
            #endregion

            // The set itself is moved synchronously, before the hardware updates are queued.
            entityAgent.SetTreeLocation(TreeType.Functional, dragSource.ID, dropTarget.ID);
            
            // A worklist consumed from the front. Nested ServerSets are replaced by their
            // children, so the whole subtree is scanned breadth-first. Example: set A holding
            // [VS1, set B], with B holding [AP1], queues VS1's server and AP1's parent.
            List<LightweightEntity> entitiesToBeMoved = dragSource.GetLogicalChildren();
            List<LightweightEntity> itemsToBeMoved = new List<LightweightEntity>();
            List<LightweightEntity> itemsNotToBeMoved = new List<LightweightEntity>();
            while (entitiesToBeMoved.Count > 0)
            {
                if (entitiesToBeMoved[0].IsEqualOrSubtypeOf(EntityType.VideoSource))
                {
                    LightweightEntity videoServer = entitiesToBeMoved[0].GetPhysicalParent();
                    // The physical parent is queued once for each source found, so a server with
                    // two sources in the set is listed twice.
                    itemsToBeMoved.Add(videoServer);
                    // Children already inside the set are remembered so the later loops leave them
                    // where they are.
                    itemsNotToBeMoved.Add(entitiesToBeMoved[0]);
                    entitiesToBeMoved.RemoveAt(0);
                }
                else if (entitiesToBeMoved[0].IsEqualOrSubtypeOf(EntityType.CISDMAccessPointConfig))
                {
                    LightweightEntity accessControl = entitiesToBeMoved[0].GetPhysicalParent();
                    itemsToBeMoved.Add(accessControl);
                    itemsNotToBeMoved.Add(entitiesToBeMoved[0]);
                    entitiesToBeMoved.RemoveAt(0);
                }
                else if (entitiesToBeMoved[0].IsEqualOrSubtypeOf(EntityType.ServerSet))
                {
                    // Children are appended before the set is removed, so they are scanned after
                    // the items already queued.
                    entitiesToBeMoved.AddRange(entitiesToBeMoved[0].GetLogicalChildren());
                    entitiesToBeMoved.RemoveAt(0);
                }
                else
                {
                    entitiesToBeMoved.RemoveAt(0);
                }
            }

            // All lookups above run on the caller's thread; the task only builds the batches and
            // sends them.
            Task.Factory.StartNew(() =>
            {
                // Each tuple holds the entity ID, the new parent ID and index -1. The functional
                // batch gets the parents plus their outside children; the appointment batch gets
                // the parents only.
                List<Tuple<long, long, int>> newLocationsReal = new List<Tuple<long, long, int>>();
                List<Tuple<long, long, int>> newLocationsVirtual = new List<Tuple<long, long, int>>();

                foreach (var entity in itemsToBeMoved)
                {
                    newLocationsReal.Add(new Tuple<long, long, int>(entity.ID, newDevices.ID, -1));
                    newLocationsVirtual.Add(new Tuple<long, long, int>(entity.ID, newDevices.ID, -1));

                    #region Update Videosources below

                    // Physical VideoSource children of the moved parent, including those that were
                    // in the set.
                    var children = entity.GetPhysicalChildren().FindAll(item => { return item.IsEqualOrSubtypeOf(EntityType.VideoSource); });
                    #region Move to new branch
                    foreach (var videoSource in children)
                    {
                        // Matched by ID, so children found in the set keep their current
                        // functional place.
                        if (itemsNotToBeMoved.Find(item => { return item.ID == videoSource.ID; }) == null)
                        {
                            newLocationsReal.Add(new Tuple<long, long, int>(videoSource.ID, newDevices.ID, -1));
                        }
                    }
                    #endregion

                    #region Update access points below (i.e. move to new branch)
                    // The same handling for access point children of a moved integration.
                    children = entity.GetPhysicalChildren().FindAll(item => { return item.IsEqualOrSubtypeOf(EntityType.CISDMAccessPointConfig); });
                    foreach (var accessPoint in children)
                    {
                        if (itemsNotToBeMoved.Find(item => { return item.ID == accessPoint.ID; }) == null)
                        {
                            newLocationsReal.Add(new Tuple<long, long, int>(accessPoint.ID, newDevices.ID, -1));
                        }
                    }
                    #endregion

                    #endregion

                }
                // Functional locations are sent before appointment locations, each as one batch.
                entityAgent.SetTreeLocations(TreeType.Functional, newLocationsReal);
                entityAgent.SetTreeLocations(TreeType.ConfigSlaveAppointment, newLocationsVirtual);
            });
        }

        /// <summary>
        /// Resolves the target branch on the calling thread, then moves the slave directly under
        /// the branch entity on a background task.
        /// </summary>
        private void DropCoreServiceSlave(IEntityAgent agent, LightweightEntity dragSource, LightweightEntity dropTarget)
        {
            LightweightEntity newBranch = agent.GetLightweightEntity(dropTarget.GetBranchID());

            Task.Factory.StartNew(() =>
            {
                agent.SetTreeLocation(TreeType.Functional, dragSource.ID, newBranch.ID);
            });
        }
        /// <summary>
        /// The dragged CISDMAccessControl entity is converted before it is moved, all inside one
        /// task in this order: type, then media ID, then tree location.
        /// </summary>
        private void DropCoreServiceSlaveNewlyAdded(IEntityAgent agent, LightweightEntity dragSource, LightweightEntity dropTarget)
        {
            LightweightEntity newBranch = agent.GetLightweightEntity(dropTarget.GetBranchID());

            Task.Factory.StartNew(() =>
            {
                dragSource.ChangeType(EntityType.CoreServiceSlave);
                dragSource.ChangeMediaID(11);
                agent.SetTreeLocation(TreeType.Functional, dragSource.ID, newBranch.ID);
            });
        }

        /// <summary>
        /// Moves runtime configuration entities into the target branch's CISDMServerRuntimeFolder
        /// node, the first one found among its logical children. If none exists, newServers stays
        /// null.
        /// </summary>
        private void DropRuntime(IEntityAgent agent, LightweightEntity dragSource, LightweightEntity dropTarget)
        {
            #region Get Objects

            LightweightEntity newBranch     = agent.GetLightweightEntity(dropTarget.GetBranchID());
            LightweightEntity newServers    = null;

            foreach (var coreNode in newBranch.GetLogicalChildren())
            {
                if (coreNode.Type == EntityType.CISDMServerRuntimeFolder)
                {
                    newServers = coreNode;
                    break;
                }
            }
            #endregion

            Task.Factory.StartNew(() =>
            {
                agent.SetTreeLocation(TreeType.Functional, dragSource.ID, newServers.ID);
            });
        }

        /// <summary>
        /// Moves an integration and its physical children to the branch of newParent. The
        /// integration goes under the branch in the functional tree and under DMGlobalConfig in the
        /// appointment tree. Unlike the other helpers, it stops early when the branch has no
        /// DMGlobalConfig child.
        /// </summary>
        private void MoveAccessControl(IEntityAgent agent, LightweightEntity accessControl, LightweightEntity newParent)
        {
            #region Get Objects

            LightweightEntity newBranch = agent.GetLightweightEntity(newParent.GetBranchID());
            LightweightEntity newDevices = null;

            foreach (var coreNode in newBranch.GetLogicalChildren())
            {
                if (coreNode.Type == EntityType.DMGlobalConfig)
                {
                    newDevices = coreNode;
                    break;
                }
            }
            if (newDevices == null)
            {
                return;
            }

            #endregion

            Task.Factory.StartNew(() =>
            {
                agent.SetTreeLocation(TreeType.Functional, accessControl.ID, newBranch.ID);
                agent.SetTreeLocation(TreeType.ConfigSlaveAppointment, accessControl.ID, newDevices.ID);

                foreach (LightweightEntity child in accessControl.GetPhysicalChildren())
                {
                    // Children go under newParent only when it is a ServerSet; otherwise they go
                    // directly under the branch entity.
                    long parentID = newBranch.ID;
                    if (newParent.Type == EntityType.ServerSet)
                    {
                        parentID = newParent.ID;
                    }
                    agent.SetTreeLocation(TreeType.Functional, child.ID, parentID);
                }
            });
        }

        /// <summary>
        /// The drop target is passed as newParent, so the children land inside it only when it is a
        /// ServerSet.
        /// </summary>
        private void DropAccessControl(IEntityAgent agent, LightweightEntity dragSource, LightweightEntity dropTarget)
        {
            MoveAccessControl(agent, dragSource, dropTarget);
        }

        /// <summary>
        /// Dragging an access point or cardholder service moves its whole physical parent
        /// integration together with all of that parent's children. The children land under the
        /// parent from CalculateNewParent if that is a ServerSet.
        /// </summary>
        private void DropAccessControlChild(IEntityAgent agent, LightweightEntity dragSource, LightweightEntity dropTarget, EntityTreeNodeViewModel dropTargetViewModel)
        {
            var newParent = CalculateNewParent(dragSource, dropTarget, dropTargetViewModel);
            MoveAccessControl(agent, dragSource.GetPhysicalParent(), newParent);
        }

        /// <summary>
        /// Moves an alarm source folder under the target branch's AlarmFolder node, the first match
        /// among the branch's logical children. The move runs on a background task.
        /// </summary>
        private void DropAlarm(IEntityAgent agent, LightweightEntity dragSource, LightweightEntity dropTarget)
        {
            #region Get Objects

            LightweightEntity newBranch = agent.GetLightweightEntity(dropTarget.GetBranchID());
            LightweightEntity newAlarms = null;

            foreach (var coreNode in newBranch.GetLogicalChildren())
            {
                if (coreNode.Type == EntityType.AlarmFolder)
                {
                    newAlarms = coreNode;
                    break;
                }
            }

            #endregion

            Task.Factory.StartNew(() =>
            {
                agent.SetTreeLocation(TreeType.Functional, dragSource.ID, newAlarms.ID);
            });
        }

        /// <summary>
        /// Moves a time pattern under the target branch's CISDMSchedulerConfig node, the first
        /// match, on a background task.
        /// </summary>
        private void DropTimePattern(IEntityAgent agent, LightweightEntity dragSource, LightweightEntity dropTarget)
        {
            #region Get Objects

            LightweightEntity newBranch = agent.GetLightweightEntity(dropTarget.GetBranchID());
            LightweightEntity newTimes = null;

            foreach (var coreNode in newBranch.GetLogicalChildren())
            {
                if (coreNode.Type == EntityType.CISDMSchedulerConfig)
                {
                    newTimes = coreNode;
                    break;
                }
            }

            #endregion

            Task.Factory.StartNew(() =>
            {
                agent.SetTreeLocation(TreeType.Functional, dragSource.ID, newTimes.ID);
            });
        }

        /// <summary>
        /// Dragging one video source moves its whole server. The server goes under DMGlobalConfig
        /// in both trees, and all of its VideoSource children, not just the dragged one, go under
        /// the parent from CalculateNewParent.
        /// </summary>
        private void DropVideoSource(IEntityAgent agent, LightweightEntity dragSource, LightweightEntity dropTarget, EntityTreeNodeViewModel dropTargetViewModel)
        {
            #region Get Objects

            LightweightEntity newBranch = agent.GetLightweightEntity(dropTarget.GetBranchID());
            LightweightEntity newDevices = null;

            foreach (var coreNode in newBranch.GetLogicalChildren())
            {
                if (coreNode.Type == EntityType.DMGlobalConfig)
                {
                    newDevices = coreNode;
                    break;
                }
            }

            LightweightEntity         videoServer   = dragSource.GetPhysicalParent();
            List<LightweightEntity>   videoSources  = new List<LightweightEntity>();

            foreach(var c in videoServer.GetPhysicalChildren())
            {
                if (c.IsEqualOrSubtypeOf(EntityType.VideoSource))
                {
                    videoSources.Add(c);
                }
            }

            // Computed before the task starts. Example: a drop onto a ServerSet in the other
            // branch puts every source of the server into that set.
            var newParent = CalculateNewParent(dragSource, dropTarget, dropTargetViewModel);
            #endregion

            Task.Factory.StartNew(() =>
            {
                agent.SetTreeLocation(TreeType.Functional, videoServer.ID, newDevices.ID);
                agent.SetTreeLocation(TreeType.ConfigSlaveAppointment,videoServer.ID, newDevices.ID);
                foreach (LightweightEntity item in videoSources)
                {
                    agent.SetTreeLocation(TreeType.Functional, item.ID, newParent.ID);
                }
            });
        }

        /// <summary>
        /// Moves a video server to the target branch's DMGlobalConfig node in both trees. Its
        /// VideoSource children go into the target if that is a ServerSet, otherwise directly under
        /// the branch entity.
        /// </summary>
        private void DropVideoServer(IEntityAgent agent, LightweightEntity dragSource, LightweightEntity dropTarget)
        {
            #region Get Objects

            LightweightEntity newBranch = agent.GetLightweightEntity(dropTarget.GetBranchID());
            LightweightEntity newDevices = null;


            foreach (var coreNode in newBranch.GetLogicalChildren())
            {
                if (coreNode.Type == EntityType.DMGlobalConfig)
                {
                    newDevices = coreNode;
                    break;
                }
            }

            LightweightEntity videoServer = dragSource;

            List<LightweightEntity> videoSources = new List<LightweightEntity>();

            foreach (var c in videoServer.GetPhysicalChildren())
            {
                if (c.IsEqualOrSubtypeOf(EntityType.VideoSource))
                {
                    videoSources.Add(c);
                }
            }
            #endregion

            Task.Factory.StartNew(() =>
            {
                agent.SetTreeLocation(TreeType.Functional, videoServer.ID, newDevices.ID);
                agent.SetTreeLocation(TreeType.ConfigSlaveAppointment, videoServer.ID, newDevices.ID);
                foreach (LightweightEntity item in videoSources)
                {
                    long parentID = newBranch.ID;
                    if (dropTarget.Type == EntityType.ServerSet)
                    {
                        parentID = dropTarget.ID;
                    }
                    agent.SetTreeLocation(TreeType.Functional, item.ID, parentID);               
                }
            });
        }

        /// <summary>
        /// Audio counterpart of DropVideoSource. The dragged source's physical parent server moves
        /// under DMGlobalConfig in both trees. All of its AudioSource children go under the parent
        /// from CalculateNewParent.
        /// </summary>
        private void DropAudioSource(IEntityAgent agent, LightweightEntity dragSource, LightweightEntity dropTarget, EntityTreeNodeViewModel dropTargetViewModel)
        {
            #region Get Objects

            LightweightEntity newBranch = agent.GetLightweightEntity(dropTarget.GetBranchID());
            LightweightEntity newDevices = null;

            foreach (var coreNode in newBranch.GetLogicalChildren())
            {
                if (coreNode.Type == EntityType.DMGlobalConfig)
                {
                    newDevices = coreNode;
                    break;
                }
            }

            LightweightEntity audioServer = dragSource.GetPhysicalParent();

            List<LightweightEntity> audioSources = new List<LightweightEntity>();

            foreach (var c in audioServer.GetPhysicalChildren())
            {
                if (c.IsEqualOrSubtypeOf(EntityType.AudioSource))
                {
                    audioSources.Add(c);
                }
            }

            var newParent = CalculateNewParent(dragSource, dropTarget, dropTargetViewModel);
            #endregion

            Task.Factory.StartNew(() =>
            {
                agent.SetTreeLocation(TreeType.Functional, audioServer.ID, newDevices.ID);
                agent.SetTreeLocation(TreeType.ConfigSlaveAppointment, audioServer.ID, newDevices.ID);
                foreach (LightweightEntity item in audioSources)
                {
                    agent.SetTreeLocation(TreeType.Functional, item.ID, newParent.ID);
                }
            });
        }

        /// <summary>
        /// Moves an audio server to DMGlobalConfig in both trees. Unlike DropVideoServer, its
        /// AudioSource children always go directly under the branch entity, even when the target is
        /// a ServerSet.
        /// </summary>
        private void DropAudioServer(IEntityAgent agent, LightweightEntity dragSource, LightweightEntity dropTarget)
        {
            #region Get Objects

            LightweightEntity newBranch = agent.GetLightweightEntity(dropTarget.GetBranchID());
            LightweightEntity newDevices = null;


            foreach (var coreNode in newBranch.GetLogicalChildren())
            {
                if (coreNode.Type == EntityType.DMGlobalConfig)
                {
                    newDevices = coreNode;
                    break;
                }
            }

            LightweightEntity audioServer = dragSource;

            List<LightweightEntity> audioSources = new List<LightweightEntity>();

            foreach (var c in audioServer.GetPhysicalChildren())
            {
                if (c.IsEqualOrSubtypeOf(EntityType.AudioSource))
                {
                    audioSources.Add(c);
                }
            }
            #endregion

            Task.Factory.StartNew(() =>
            {
                agent.SetTreeLocation(TreeType.Functional, audioServer.ID, newDevices.ID);
                agent.SetTreeLocation(TreeType.ConfigSlaveAppointment, audioServer.ID, newDevices.ID);
                foreach (LightweightEntity item in audioSources)
                {
                    agent.SetTreeLocation(TreeType.Functional, item.ID, newBranch.ID);
                }
            });
        }

        /// <summary>
        /// Moves only the dragged device; its children are not moved. The local named videoServer
        /// simply holds the dragged entity.
        /// </summary>
        private void DropDevice(IEntityAgent agent, LightweightEntity dragSource, LightweightEntity dropTarget)
        {
            #region Get Objects

            LightweightEntity newBranch = agent.GetLightweightEntity(dropTarget.GetBranchID());
            LightweightEntity newDevices = null;

            foreach (var coreNode in newBranch.GetLogicalChildren())
            {
                if (coreNode.Type == EntityType.DMGlobalConfig)
                {
                    newDevices = coreNode;
                    break;
                }
            }

            LightweightEntity videoServer = dragSource;

            #endregion

            Task.Factory.StartNew(() =>
            {
                agent.SetTreeLocation(TreeType.Functional, videoServer.ID, newDevices.ID);
                agent.SetTreeLocation(TreeType.ConfigSlaveAppointment, videoServer.ID, newDevices.ID);
            });
        }

        /// <summary>
        /// Moves a user under the target branch's DMOrgStructureConfig node, and the user's profile
        /// under its ProfileFolder node. The loop has no break, so if a type occurs twice, the last
        /// match wins.
        /// </summary>
        private void DropUser(IEntityAgent entityAgent, AuthorizationAgent authAgent, LightweightEntity dragSource, LightweightEntity dropTarget)
        {
            #region Get Objects

            LightweightEntity newBranch = entityAgent.GetLightweightEntity(dropTarget.GetBranchID());

            LightweightEntity newUsers = null;
            LightweightEntity newProfiles = null;

            foreach (var coreNode in newBranch.GetLogicalChildren())
            {
                if (coreNode.Type == EntityType.DMOrgStructureConfig)
                {
                    newUsers = coreNode;
                }

                if (coreNode.Type == EntityType.ProfileFolder)
                    newProfiles = coreNode;
            }

            // The profile ID comes from the authorization agent's user record and is resolved on
            // the calling thread, before the task starts.
            LightweightEntity profile = entityAgent.GetLightweightEntity(authAgent.GetUser(dragSource.ID).ProfileID);

            #endregion

            Task.Factory.StartNew(() =>
            {
                entityAgent.SetTreeLocation(TreeType.Functional, dragSource.ID, newUsers.ID);
                entityAgent.SetTreeLocation(TreeType.Functional, profile.ID, newProfiles.ID);
            });
        }

        /// <summary>
        /// Same as DropUser for a group: the group goes to the GroupFolder node and its profile,
        /// found through the authorization agent's group record, to the ProfileFolder node.
        /// </summary>
        private void DropGroup(IEntityAgent entityAgent, AuthorizationAgent authAgent, LightweightEntity dragSource, LightweightEntity dropTarget)
        {
            #region Get Objects

            LightweightEntity newBranch = entityAgent.GetLightweightEntity(dropTarget.GetBranchID());

            LightweightEntity newGroups = null;
            LightweightEntity newProfiles = null;

            foreach (var coreNode in newBranch.GetLogicalChildren())
            {
                if (coreNode.Type == EntityType.GroupFolder)
                {
                    newGroups = coreNode;
                }

                if (coreNode.Type == EntityType.ProfileFolder)
                    newProfiles = coreNode;
            }

            LightweightEntity profile = entityAgent.GetLightweightEntity(authAgent.GetGroup(dragSource.ID).ProfileID);

            #endregion

            Task.Factory.StartNew(() =>
            {
                entityAgent.SetTreeLocation(TreeType.Functional, dragSource.ID, newGroups.ID);
                entityAgent.SetTreeLocation(TreeType.Functional, profile.ID, newProfiles.ID);
            });
        }

        /// <summary>
        /// A patrol goes to the target branch's PatrolFolder node.
        /// </summary>
        private void DropPatrol(IEntityAgent entityAgent, AuthorizationAgent authAgent, LightweightEntity dragSource, LightweightEntity dropTarget)
        {
            MoveToDifferentBranch(entityAgent, authAgent, dragSource, dropTarget, EntityType.PatrolFolder);
        }

        /// <summary>
        /// A sequence goes to the target branch's SequenceFolder node.
        /// </summary>
        private void DropSequence(IEntityAgent entityAgent, AuthorizationAgent authAgent, LightweightEntity dragSource, LightweightEntity dropTarget)
        {
            MoveToDifferentBranch(entityAgent, authAgent, dragSource, dropTarget, EntityType.SequenceFolder);
        }

        /// <summary>
        /// pathType is the folder type searched for among the target branch's logical children.
        /// There is no break, so the last matching folder is used. The move runs on a background
        /// task.
        /// </summary>
        private void MoveToDifferentBranch(IEntityAgent entityAgent, AuthorizationAgent authAgent, LightweightEntity dragSource, LightweightEntity dropTarget, EntityType pathType)
        {
            #region Get Objects

            LightweightEntity newBranch = entityAgent.GetLightweightEntity(dropTarget.GetBranchID());
            LightweightEntity newPath = null;

            foreach (var coreNode in newBranch.GetLogicalChildren())
            {
                if (coreNode.Type == pathType)
                {
                    newPath = coreNode;
                }
            }

            #endregion

            Task.Factory.StartNew(() =>
            {
                entityAgent.SetTreeLocation(TreeType.Functional, dragSource.ID, newPath.ID);
            });
        }
    }
}
