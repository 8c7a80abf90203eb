using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.TreeViews;

namespace SolneDor.Controls
{
    public class ExtendedEntityTreeNodeViewModel : EntityTreeNodeViewModel
    {
        public bool HierarchicalView
        {
            get
            {
                //Since it is per installation, we always write and read the value from the root
                ExtendedEntityTreeNodeViewModel current = this;
                // Every Parent is cast to this type, so a parent of any other type throws
                // InvalidCastException.
                while (current.Parent != null)
                {
                    current = (ExtendedEntityTreeNodeViewModel)current.Parent;
                }
                return current.HierarchicalViewProperty;
            }
            set
            {
                //Since it is per installation, we always set the value on the root
                ExtendedEntityTreeNodeViewModel current = this;
                while (current.Parent != null)
                {
                    current = (ExtendedEntityTreeNodeViewModel)current.Parent;
                }

                // Returning early avoids rebuilding the whole subtree when the value is unchanged.
                if (current.HierarchicalViewProperty == value)
                {
                    //Value did not change
                    return;
                }

                current.HierarchicalViewProperty = value;
                //Update complete subtree                
                current.SetModel(current.EntityModel, current.LoadingLogic, current.VisibilityLogic);
                // The root is expanded so the rebuilt children can be seen.
                current.IsExpanded = true;
            }
        }

        private bool HierarchicalViewProperty = true;

        public ExtendedEntityTreeNodeViewModel()
        {
        }

        //------------------------------------------------------------------------
        protected override void ProcessChildModels()
        {
            // Keyed by the installation and device ID, so channels of the same device share one device node. For
            // example, channels 11 and 12 of device 5 both end up under a single node for 5.
            Dictionary<Tuple<Guid, long>, ExtendedEntityTreeNodeViewModel> uniqueParents = new Dictionary<Tuple<Guid, long>, ExtendedEntityTreeNodeViewModel>();

            //Handle children
            foreach (var child in EntityModel.GetLogicalChildren())
            {
                // In case the child is grouped below its physical parent
                if (VideoGrouping(child))
                {
                    //Check if the parent was already inserted
                    LightweightEntity parentDevice = child.GetPhysicalParent();
                    ExtendedEntityTreeNodeViewModel parentViewModel;
                    Tuple<Guid, long> parentKey = new Tuple<Guid, long>(parentDevice.InstallationID, parentDevice.ID);
                    if (!uniqueParents.TryGetValue(parentKey, out parentViewModel))
                    {
                        //Parent wasn't processed before, therefore create
                        parentViewModel = (ExtendedEntityTreeNodeViewModel)CreateNewTreeNodeViewModel();
                        InvisibleNodes.Add(parentViewModel);
                        // The device node is added to InvisibleNodes before SetModel, so it
                        // already has its place when its model is set.
                        parentViewModel.SetModel(parentDevice, this, LoadingLogic, VisibilityLogic);
                        uniqueParents.Add(parentKey, parentViewModel);
                    }

                    // The channel is given to the device node instead of to this node, which
                    // groups it one level down.
                    parentViewModel.ProcessChildModel(child, parentViewModel);
                }
                else
                {
                    ProcessChildModel(child, this);
                }
            }

            //Perform an update on all created parents
            foreach (var parentViewModel in uniqueParents.Values)
            {
                // Device nodes are updated only after all channels are added, so each device is
                // updated once and not once per channel.
                parentViewModel.UpdateAll();
            }
        }

        //------------------------------------------------------------------------
        protected override void OnLogicalChildAdded(long id)
        {
            //We have to check if the newly created child is still a child of the parent model assigned to this node,
            //since we might be subscribed to an entity to which the child was moved
            LightweightEntity child = EntityModel.GetLogicalChildren().Find(entity => entity.ID == id);
            if (child == null)
            {
                return;
            }

            //Try to receive special handling
            if (VideoGrouping(child))
            {
                //One special handling provided for now
                List<ExtendedEntityTreeNodeViewModel> nodes = new List<ExtendedEntityTreeNodeViewModel>();
                nodes.AddRange(Nodes.ToList().ConvertAll(n => (ExtendedEntityTreeNodeViewModel)n));
                nodes.AddRange(InvisibleNodes.ConvertAll(n => (ExtendedEntityTreeNodeViewModel)n));
                LightweightEntity parentEntity = child.GetPhysicalParent();


                // The device node is matched by installation and ID together, because an entity ID
                // alone may repeat across installations.
                ExtendedEntityTreeNodeViewModel parentNode = nodes.Find(n => n.InstallationID.Equals(parentEntity.InstallationID) && n.ID == parentEntity.ID);
                if (parentNode == null)
                {
                    parentNode = (ExtendedEntityTreeNodeViewModel)CreateNewTreeNodeViewModel();
                    InvisibleNodes.Add(parentNode);
                    parentNode.SetModel(parentEntity, this, LoadingLogic, VisibilityLogic);

                    //If Parent node was not available yet, move all nodes without a physical parent (y coz installation changed, x) inside
                    List<LightweightEntity> nodesWithoutPhysicalParent = new List<LightweightEntity>();
                    // Earlier siblings of the same device were shown directly under this node
                    // while the device had only one channel. They are collected so they can move
                    // under the new device node.
                    List<ExtendedEntityTreeNodeViewModel> rootChildren = nodes.FindAll(n => n.EntityModel != null && n.EntityModel.GetPhysicalParent() != null && n.EntityModel.GetPhysicalParent().InstallationID.Equals(parentEntity.InstallationID) && n.EntityModel.GetPhysicalParent().ID == parentEntity.ID);
                    foreach (ExtendedEntityTreeNodeViewModel vm in rootChildren)
                    {
                        LightweightEntity le = vm.EntityModel;
                        nodesWithoutPhysicalParent.Add(le);

                        //Remove nodes from root
                        Nodes.Remove(vm);
                        InvisibleNodes.Remove(vm);
                        // The old nodes are disposed. New nodes are then created from the saved
                        // entities under the device node.
                        vm.Dispose();
                    }

                    //Add removed nodes to new child node
                    foreach (LightweightEntity le in nodesWithoutPhysicalParent)
                    {
                        ExtendedEntityTreeNodeViewModel vm = (ExtendedEntityTreeNodeViewModel)parentNode.CreateNewTreeNodeViewModel();
                        parentNode.InvisibleNodes.Add(vm);
                        vm.SetModel(le, parentNode, parentNode.LoadingLogic, parentNode.VisibilityLogic);
                    }
                }

                ExtendedEntityTreeNodeViewModel childNode = (ExtendedEntityTreeNodeViewModel)parentNode.CreateNewTreeNodeViewModel();
                parentNode.InvisibleNodes.Add(childNode);
                childNode.SetModel(child, parentNode, parentNode.LoadingLogic, parentNode.VisibilityLogic);

            }
            else
            {
                //No special handling just add it to the child collection
                ExtendedEntityTreeNodeViewModel childNode = (ExtendedEntityTreeNodeViewModel)CreateNewTreeNodeViewModel();
                InvisibleNodes.Add(childNode);
                childNode.SetModel(child, this, LoadingLogic, VisibilityLogic);
            }
        }

        //------------------------------------------------------------------------
        protected override void OnLogicalChildRemoved(long id)
        {
            //First, check if the child is available
            List<ExtendedEntityTreeNodeViewModel> nodes = new List<ExtendedEntityTreeNodeViewModel>();
            nodes.AddRange(Nodes.ToList().ConvertAll(n => (ExtendedEntityTreeNodeViewModel)n));
            nodes.AddRange(InvisibleNodes.ConvertAll(n => (ExtendedEntityTreeNodeViewModel)n));
            // First the direct children of this node are searched, visible ones and invisible
            // ones.
            ExtendedEntityTreeNodeViewModel node = nodes.Find(n => n.ID == id);

            //if not, check direct children, therefore we have to do this in two steps
            if (node == null)
            {
                ExtendedEntityTreeNodeViewModel parentViewModel = null;

                foreach (var parent in nodes)
                {
                    // Children that were never loaded are skipped. A grouped channel under such a
                    // device node is not found, and nothing is removed.
                    if (parent.NodesInitialized())
                    {
                        //We have to gather the child nodes and the invisible nodes to find the target node
                        List<ExtendedEntityTreeNodeViewModel> childNodes = new List<ExtendedEntityTreeNodeViewModel>();
                        childNodes.AddRange(parent.Nodes.ToList().ConvertAll(n => (ExtendedEntityTreeNodeViewModel)n));
                        childNodes.AddRange(parent.InvisibleNodes.ConvertAll(n => (ExtendedEntityTreeNodeViewModel)n));
                        node = childNodes.Find(n => n.ID == id);

                        if (node != null)
                        {
                            parentViewModel = parent;
                            break;
                        }
                    }
                }

                // Nothing was found anywhere, so there is nothing to remove.
                if (parentViewModel == null || parentViewModel.EntityModel == null)
                {
                    return;
                }

                parentViewModel.Nodes.Remove(node);
                parentViewModel.InvisibleNodes.Remove(node);
                node.Dispose();

                //After removal, check, if the parent node must be removed
                List<LightweightEntity> logicalChildren = parentViewModel.Parent.EntityModel.GetLogicalChildren().FindAll(c => c.PhysicalParentID == parentViewModel.EntityModel.ID);
                // Zero channels left: the device node becomes empty and is removed.
                if (logicalChildren.Count == 0)
                {
                    //Remove cascading from parent since it has no more viewable children
                    Nodes.Remove(parentViewModel);
                    InvisibleNodes.Remove(parentViewModel);
                    parentViewModel.Dispose();
                }
                else if (logicalChildren.Count == 1 && !(VideoGrouping(logicalChildren[0])))
                {
                    //remove node and move grandchild into parent
                    Nodes.Remove(parentViewModel);
                    InvisibleNodes.Remove(parentViewModel);
                    parentViewModel.Dispose();

                    //No special handling just add it to the child collection
                    foreach (LightweightEntity child in logicalChildren)
                    {
                        ExtendedEntityTreeNodeViewModel childNode = (ExtendedEntityTreeNodeViewModel)CreateNewTreeNodeViewModel();
                        InvisibleNodes.Add(childNode);
                        childNode.SetModel(child, this, LoadingLogic, VisibilityLogic);
                    }
                }
            } 
            else
            {
                Nodes.Remove(node);
                InvisibleNodes.Remove(node);
                node.Dispose();
            }
        }

        //------------------------------------------------------------------------
        protected override void OnPhysicalChildAdded(long id)
        {

        }

        //------------------------------------------------------------------------
        protected override void OnPhysicalChildRemoved(long id)
        {
            //Recording Source
            if (EntityModel.IsEqualOrSubtypeOf(EntityType.RecordingSource))
            {
                //Video group removal
                if (EntityModel.GetPhysicalChildren().FindAll(c => c.IsEqualOrSubtypeOf(EntityType.MediaChannel)).Count == 1 && Parent.EntityModel.Type != EntityType.PathDevices && !(Parent.EntityModel.LogicalChildrenIDs.Contains(id)))
                {
                    //Check there were any children left
                    var logicalChildren = Parent.EntityModel.GetLogicalChildren().FindAll(c => c.PhysicalParentID == EntityModel.ID);

                    // Only when exactly one channel of this device remains does the device node
                    // give way to that channel.
                    if (logicalChildren.Count == 1)
                    {
                        //Dispose this node
                        Parent.Nodes.Remove(this);
                        Parent.InvisibleNodes.Remove(this);

                        //move the grandchild to the parent                        
                        LightweightEntity child = logicalChildren[0];

                        ExtendedEntityTreeNodeViewModel childNode = (ExtendedEntityTreeNodeViewModel)((ExtendedEntityTreeNodeViewModel)Parent).CreateNewTreeNodeViewModel();
                        Parent.InvisibleNodes.Add(childNode);
                        childNode.SetModel(child, Parent, ((ExtendedEntityTreeNodeViewModel)Parent).LoadingLogic, ((ExtendedEntityTreeNodeViewModel)Parent).VisibilityLogic);

                        // The node disposes itself last, after the parent no longer refers to it.
                        Dispose();
                    }
                }
            }
        }

        //------------------------------------------------------------------------
        protected virtual bool VideoGrouping(LightweightEntity childEntity)
        {
            // Grouping happens only while the root of this installation has hierarchical view
            // enabled.
            if (HierarchicalView && IsVideoSourceAndChildOfMultiVideoServer(childEntity))
            {
                return true;
            }
            return false;
        }

        //------------------------------------------------------------------------
        private bool IsVideoSourceAndChildOfMultiVideoServer(LightweightEntity childEntity)
        {
            //Check if the child is a video source
            if (!childEntity.IsEqualOrSubtypeOf(EntityType.MediaChannel))
            {
                return false;
            }

            //Get the parent of this child
            LightweightEntity parent = childEntity.GetPhysicalParent();
            if (parent == null)
            {
                return false;
            }

            //Check if the parent is a recording source
            if (!parent.IsEqualOrSubtypeOf(EntityType.RecordingSource))
            {
                return false;
            }

            //Check if the parent has more than 1 video source as children
            int videoSourcesCount = 0;
            foreach (var child in parent.GetPhysicalChildren())
            {
                //Check if the sibling is a video source and therefore, the parent has 2 or more video sources
                if (child.IsEqualOrSubtypeOf(EntityType.MediaChannel))
                {
                    videoSourcesCount++;
                }
            }

            // Grouping needs at least two channels. A device with a single channel shows that
            // channel without a group.
            return videoSourcesCount > 1;
        }

        //------------------------------------------------------------------------
        protected override EntityTreeNodeViewModel CreateNewTreeNodeViewModel()
        {
            // Overridden so that every child node is of this type too, which the casts in this
            // class rely on.
            var result = new ExtendedEntityTreeNodeViewModel();

            return result;
        }
    }
}
