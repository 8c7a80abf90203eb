/*
 * Builds the configuration tree's node view model on top of the shared entity tree node, adding
 * three things: a per-node filter of visible entity types, rights-based visibility rules, and
 * special placement of archive boxes and archive cameras. The filter is copied from parent to
 * child when a node gets its model, and SetVisibleEntityTypes pushes it down the whole loaded
 * subtree. The tree's visibility logic decides whether each node refreshes before or after its
 * children. CheckVisibility applies the rights gates first and then the type filter, so a failed
 * rights check hides an entity whatever the filter says.
 */
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.TextResources;

namespace SolneDor.Controls
{
    /// <summary>
    /// View model of a treeview node.
    /// </summary>
    public class ConfigurationTreeNodeViewModel : ExtendedEntityTreeNodeViewModel
    {
        /// <summary>
        /// Shared by all nodes; used only to record tooltip problems at info level.
        /// </summary>
        private static Logger Log = LoggerFactory.GetLogger(typeof(ConfigurationTreeNodeViewModel));

        /// <summary>
        /// Entity types this node may show; starts as the single entry All and is never left empty,
        /// because SetVisibleEntityTypes swaps a null or empty list for the same default.
        /// </summary>
        private List<EntityType> VisibleEntityTypes = new List<EntityType> { EntityType.All };

        /// <summary>
        /// Ctor, sets default data
        /// </summary>
        public ConfigurationTreeNodeViewModel()
        {
            // Branch grouping is switched off for every configuration tree node.
            this.BranchGrouping = false;
        }

        /// <summary>
        /// Create a new tree node view model
        /// </summary>
        /// <returns></returns>
        protected override EntityTreeNodeViewModel CreateNewTreeNodeViewModel()
        {
            // Children built by the base class come from this factory, so every child is a
            // ConfigurationTreeNodeViewModel; the casts in SetVisibleEntityTypes,
            // ProcessChildModel and the child add/remove handlers rely on this and would throw
            // InvalidCastException otherwise.
            return new ConfigurationTreeNodeViewModel();
        }

        /// <summary>
        /// Replaces this node's type filter and applies it to the loaded subtree below it. The
        /// caller's list is copied, so later changes to that list do not reach the node.
        /// </summary>
        internal void SetVisibleEntityTypes(List<EntityType> types)
        {
            if (types == null || types.Count == 0)
            {
                this.VisibleEntityTypes = new List<EntityType> { EntityType.All };
            }
            else
            {
                this.VisibleEntityTypes = new List<EntityType>(types);
            }

            // With top-down logic this node refreshes before its children get the new filter; with
            // bottom-up logic (further down) it refreshes only after every child has been updated.
            if (this.VisibilityLogic == TreeVisibilityLogic.TopDown)
            {
                UpdateAll();
            }

            // Recursion happens only when children are already loaded; children loaded later pick
            // up the filter through SetModel.
            if (this.NodesInitialized())
            {
                // Invisible nodes are included so that children hidden by the old filter also get
                // the new one and can show up again.
                List<EntityTreeNodeViewModel> children = new List<EntityTreeNodeViewModel>();
                children.AddRange(this.Nodes);
                children.AddRange(this.InvisibleNodes);

                foreach (ConfigurationTreeNodeViewModel child in children)
                {
                    // The raw argument is passed on, so each child repeats the null-or-empty check
                    // itself.
                    child.SetVisibleEntityTypes(types);
                }
            }

            if (this.VisibilityLogic == TreeVisibilityLogic.BottomUp)
            {
                UpdateAll();
            }
        }

        /// <summary>
        /// Gets a value indicating whether or not this child is grouped in a video group.
        /// </summary>
        /// <param name="childEntity">The childEntity.</param>
        protected override bool VideoGrouping(LightweightEntity childEntity)
        {
            // Adds archive grouping on top of the base rule: a child is grouped if either test
            // matches.
            return base.VideoGrouping(childEntity) || ArchiveVideoGrouping(childEntity);
        }

        /// <summary>
        /// True only for an archive camera whose physical parent is an archive box.
        /// </summary>
        private bool ArchiveVideoGrouping(LightweightEntity childEntity)
        {
            LightweightEntity parent = childEntity.GetPhysicalParent();
            return childEntity.IsEqualOrSubtypeOf(EntityType.ArchiveCamera) && parent.IsEqualOrSubtypeOf(EntityType.ArchiveBox);
        }

        protected override void SetModel(LightweightEntity userEntity, EntityTreeNodeViewModel parent, TreeLoadingLogic loadingLogic, TreeVisibilityLogic visibilityLogic)
        {
            // The base model is set first, while this node still holds its default filter; the
            // parent's filter is applied afterwards.
            base.SetModel(userEntity, parent, loadingLogic, visibilityLogic);

            ConfigurationTreeNodeViewModel parentNode = parent as ConfigurationTreeNodeViewModel;
            if (parentNode != null)
            {
                // A child inherits its parent's current filter; a root node, or a parent of
                // another type, leaves the default All in place.
                SetVisibleEntityTypes(parentNode.VisibleEntityTypes);
            }
        }

        /// <summary>
        /// Gets the tooltip text
        /// </summary>
        protected override string GetDefaultTooltip()
        {
            // Stays empty if there is no model, no matching device definition, or an exception
            // occurs.
            string tooltip = string.Empty;

            if (!(this.EntityModel is null))
            {
                try
                {
                    DeviceDefinition deviceDefinition = null;
                    // A profile takes its definition from the type of its physical parent. A
                    // device uses its own type. Device metadata uses
                    // Definitions.GetDeviceDefinition with the flag set to true. Any other entity
                    // gets no definition.
                    if (this.EntityModel.IsEqualOrSubtypeOf(EntityType.Profile))
                    {
                        LightweightEntity physicalParent = this.EntityModel.GetPhysicalParent();
                        if (!(physicalParent is null))
                        {
                            deviceDefinition = DeviceDefinitionHelper.GetDeviceDefinition(physicalParent.Type);
                        }
                        else
                        {
                            // A profile without a physical parent is only logged, and the tooltip
                            // stays empty.
                            Log.Info(nameof(this.GetDefaultTooltip), $"Inconsistent data. Entity {this.EntityModel.Name} in folder {this.EntityModel.GetLogicalParent().Name} does not have a physicasl parent");
                        }
                    }
                    else if (this.EntityModel.IsEqualOrSubtypeOf(EntityType.Device))
                    {
                        deviceDefinition = DeviceDefinitionHelper.GetDeviceDefinition(this.EntityModel.Type);
                    }
                    else if (this.EntityModel.IsEqualOrSubtypeOf(EntityType.DeviceMetadata))
                    {
                        deviceDefinition = Definitions.GetDeviceDefinition(this.EntityModel.Type, true);
                    }

                    if (!(deviceDefinition is null))
                    {
                        // Shows the manufacturer and the model name separated by a space.
                        tooltip = $"{deviceDefinition.Manufacturer} {deviceDefinition.Name}";
                    }
                }
                catch (System.Exception ex)
                {
                    // Every exception is caught so that building a tooltip never fails the caller;
                    // only the exception's type name and message are logged.
                    Log.Info(nameof(this.GetDefaultTooltip), "Exception creating tooltip: " + ex.GetType().Name + ", " + ex.Message);
                }
            }

            return tooltip;
        }

        /// <summary>
        /// Is executed if check box state has been changed.
        /// </summary>
        protected override void OnCheckedChanged()
        {
            // Check-box changes are forwarded to the main window's configuration tree rather than
            // handled on the node.
            ApplicationViewModel.ViewModel.MainWindow.ConfigurationTree.CheckedChanged();
        }

        protected override void ProcessChildModel(LightweightEntity childModel, EntityTreeNodeViewModel parent)
        {
            // An archive box with no physical children is attached one level higher, to the given
            // parent's own parent, instead of to the given parent. Archive boxes that have
            // physical children keep the given parent.
            if (childModel.IsEqualOrSubtypeOf(EntityType.ArchiveBox))
            {
                if (childModel.PhysicalChildrenIDs.Count == 0)
                {
                    parent = ((ConfigurationTreeNodeViewModel)parent).Parent;
                }
            }

            base.ProcessChildModel(childModel, parent);
        }

        protected override void OnLogicalChildAdded(long id)
        {
            // The base class handles the usual insertion first; the extra work below applies only
            // to archive boxes.
            base.OnLogicalChildAdded(id);

            // The new child is looked up by ID among the model's logical children.
            LightweightEntity childEntity = this.EntityModel.GetLogicalChildren().Find(entity => entity.ID == id);
            if (childEntity.IsEqualOrSubtypeOf(EntityType.ArchiveBox))
            {
                // The archive box node is created under this node's parent, i.e. as a sibling. At
                // the root, where there is no parent, nothing extra is done.
                ConfigurationTreeNodeViewModel parent = (ConfigurationTreeNodeViewModel)this.Parent;
                if (parent is null)
                {
                    return;
                }

                ConfigurationTreeNodeViewModel node = (ConfigurationTreeNodeViewModel)parent.CreateNewTreeNodeViewModel();

                // The node is registered in the parent's invisible list before its model is set,
                // so SetModel runs on a node the parent already owns; it also passes the parent's
                // loading and visibility logic.
                parent.InvisibleNodes.Add(node);

                node.SetModel(childEntity, parent, parent.LoadingLogic, parent.VisibilityLogic);
            }
        }

        protected override void OnLogicalChildRemoved(long id)
        {
            // After the base removal, a sibling with the same ID is also looked for under this
            // node's parent; this pairs with the sibling created in OnLogicalChildAdded for
            // archive boxes.
            base.OnLogicalChildRemoved(id);

            ConfigurationTreeNodeViewModel parent = (ConfigurationTreeNodeViewModel)this.Parent;
            if (!(parent is null))
            {
                List<ConfigurationTreeNodeViewModel> children = new List<ConfigurationTreeNodeViewModel>();
                // Nodes is copied with ToList, so the search works on a snapshot and is not
                // affected when Remove later changes the collection.
                children.AddRange(parent.Nodes.ToList().ConvertAll(n => (ConfigurationTreeNodeViewModel)n));
                children.AddRange(parent.InvisibleNodes.ConvertAll(n => (ConfigurationTreeNodeViewModel)n));

                ConfigurationTreeNodeViewModel node = children.Find(n => n.ID == id);
                if (!(node is null))
                {
                    // The node is removed from both lists because it may sit in either one; Remove
                    // does nothing on the list that does not hold it. It is disposed only after it
                    // has been taken out of both.
                    parent.Nodes.Remove(node);
                    parent.InvisibleNodes.Remove(node);
                    node.Dispose();
                }
            }
        }

        protected override void UpdateCheckable()
        {
            // The node can be checked only if its filter contains no system type and no profile
            // type. A filter holding even one type from either list makes it uncheckable.
            List<EntityType> notCheckableTypes = new List<EntityType>();
            notCheckableTypes.AddRange(EntityTypeLists.System);
            notCheckableTypes.AddRange(EntityTypeLists.Profile);

            this.IsCheckable = !this.VisibleEntityTypes.Exists(t => notCheckableTypes.Contains(t));
        }

        /// <summary>
        /// Returns true if the current user holds at least one of the create, edit or view rights
        /// for the entity's installation and branch, and that right is valid for
        /// EntityType.RightEntity. All six lookups are made before the results are combined.
        /// </summary>
        private bool Check(LightweightEntity entity, RightType createRightType, RightType editRightType, RightType viewRightType)
        {
            bool createRightValid = RightsCheck.EntityRightCombinationValid(EntityType.RightEntity, createRightType);
            bool createRightGranted = RightsCheck.CurrentUserHasRight(entity.InstallationID, entity.GetBranchID(), createRightType);
            bool editRightValid = RightsCheck.EntityRightCombinationValid(EntityType.RightEntity, editRightType);
            bool editRightGranted = RightsCheck.CurrentUserHasRight(entity.InstallationID, entity.GetBranchID(), editRightType);
            bool viewRightValid = RightsCheck.EntityRightCombinationValid(EntityType.RightEntity, viewRightType);
            bool viewRightGranted = RightsCheck.CurrentUserHasRight(entity.InstallationID, entity.GetBranchID(), viewRightType);
            return (createRightValid && createRightGranted) || (editRightValid && editRightGranted) || (viewRightValid && viewRightGranted);
        }

        /// <summary>
        /// The order of the steps matters: rights gates return false first, then personal folders,
        /// then the root's own entity, schedules, servers and finally the type filter. A later true
        /// can never undo an earlier false. A null entity counts as visible.
        /// </summary>
        protected override bool CheckVisibility(EntityTreeNodeViewModel requester, LightweightEntity entity)
        {
            if (entity is null)
            {
                return true;
            }

            // In the SSI edition, matrix switchers and web entities are always hidden, before any
            // rights are checked.
            if (OemResources.IsOnSSIVersion)
            {
                if (entity.IsEqualOrSubtypeOf(EntityType.MatrixSwitcher) || entity.IsEqualOrSubtypeOf(EntityType.Web))
                {
                    return false;
                }
            }
            
            // Each block below tests one group of entity types against one create/edit/view right
            // triple, and hides the entity if the user holds none of the three. An entity that
            // matches several groups must pass every matching check.
            if (entity.IsEqualOrSubtypeOf(EntityType.Logic_HTTP) 
                || entity.IsEqualOrSubtypeOf(EntityType.Logic_VSDK) 
                || entity.IsEqualOrSubtypeOf(EntityType.Logic_SMS_SMTP)  
                || entity.IsEqualOrSubtypeOf(EntityType.pController) 
                || entity.IsEqualOrSubtypeOf(EntityType.AnalyticsEngine) 
                || entity.IsEqualOrSubtypeOf(EntityType.ALED_TCP_Input) 
                || entity.IsEqualOrSubtypeOf(EntityType.Logic_Speech) 
                || entity.IsEqualOrSubtypeOf(EntityType.Logic_Exe) 
                || entity.IsEqualOrSubtypeOf(EntityType.Web)
                || entity.IsEqualOrSubtypeOf(EntityType.MatrixSwitcher))
            {
                if (!Check(entity,
                    RightType.WorkerCreate,
                    RightType.WorkerEdit,
                    RightType.WorkerView))
                {
                    return false;
                }
            }

            if (entity.IsEqualOrSubtypeOf(EntityType.Device_Discovery))
            {
                if (!Check(entity,
                    RightType.DeviceDiscoveryCreate,
                    RightType.DeviceDiscoveryEdit,
                    RightType.DeviceDiscoveryView))
                {
                    return false;
                }
            }

            if (entity.IsEqualOrSubtypeOf(EntityType.Device_ManualConfigutation)
                || entity.IsEqualOrSubtypeOf(EntityType.Device_MI_Device)
                || entity.IsEqualOrSubtypeOf(EntityType.Device_Remote)
                || entity.IsEqualOrSubtypeOf(EntityType.Device_VMS))
            {
                if (!Check(entity,
                    RightType.DeviceConfigurationCreate,
                    RightType.DeviceConfigurationEdit,
                    RightType.DeviceConfigurationView))
                {
                    return false;
                }
            }

            // Profiles are checked with the same device rights as devices.
            if (entity.IsEqualOrSubtypeOf(EntityType.Device) || entity.IsEqualOrSubtypeOf(EntityType.Profile))
            {
                if (!Check(entity,
                    RightType.DeviceCreate,
                    RightType.DeviceEdit,
                    RightType.DeviceView))
                {
                    return false;
                }
            }

            if (entity.IsEqualOrSubtypeOf(EntityType.Const_Profile_GPI_Output)
                || (entity.IsEqualOrSubtypeOf(EntityType.Const_Profile_GPI_Input)))
            {
                if (!Check(entity, RightType.ProfileDiscoveryCreate, RightType.ProfileDiscoveryEdit, RightType.ProfileDiscoveryView))
                {
                    return false;
                }
            }

            if (entity.IsEqualOrSubtypeOf(EntityType.mobileServerDevice))
            {
                if (!Check(entity,
                    RightType.MobileServerDeviceCreate,
                    RightType.MobileServerDeviceEdit,
                    RightType.MobileServerDeviceView))
                {
                    return false;
                }
            }

            // These archive, streaming, export, query and metadata types are checked with the
            // mobile server device rights.
            if (entity.IsEqualOrSubtypeOf(EntityType.ArchiveDevice)
                || entity.IsEqualOrSubtypeOf(EntityType.StreamingDevice)
                || entity.IsEqualOrSubtypeOf(EntityType.ScheduledExport)
                || entity.IsEqualOrSubtypeOf(EntityType.Query)
                || entity.IsEqualOrSubtypeOf(EntityType.Query)
                || entity.IsEqualOrSubtypeOf(EntityType.ArchivedMetadata))
            {
                if (!Check(entity,
                    RightType.MobileServerDeviceCreate,
                    RightType.MobileServerDeviceEdit,
                    RightType.MobileServerDeviceView))
                {
                    return false;
                }
            }

            if (entity.IsEqualOrSubtypeOf(EntityType.Branch))
            {
                if (!Check(entity,
                    RightType.BranchCreate,
                    RightType.BranchEdit,
                    RightType.BranchView))
                {
                    return false;
                }
            }

            if (entity.IsEqualOrSubtypeOf(EntityType.Camera))
            {
                if (!Check(entity,
                    RightType.CameraCreate,
                    RightType.CameraEdit,
                    RightType.CameraView))
                {
                    return false;
                }
            }

            if (entity.IsEqualOrSubtypeOf(EntityType.Microphone))
            {
                if (!Check(entity,
                    RightType.MicrophoneCreate,
                    RightType.MicrophoneEdit,
                    RightType.MicrophoneView))
                {
                    return false;
                }
            }

            if (entity.IsEqualOrSubtypeOf(EntityType.Folder))
            {
                if (!Check(entity,
                    RightType.FolderCreate,
                    RightType.FolderEdit,
                    RightType.FolderView))
                {
                    return false;
                }
            }

            if (entity.IsEqualOrSubtypeOf(EntityType.Site))
            {
                if (!Check(entity, RightType.SiteCreate, RightType.SiteEdit, RightType.SiteView))
                {
                    return false;
                }
            }

            if (entity.IsEqualOrSubtypeOf(EntityType.AUser))
            {
                if (!Check(entity,
                    RightType.UserCreate,
                    RightType.UserEdit,
                    RightType.UserView))
                {
                    return false;
                }
            }

            if (entity.IsEqualOrSubtypeOf(EntityType.AUserGroup))
            {
                if (!Check(entity,
                    RightType.UserGroupCreate,
                    RightType.UserGroupEdit,
                    RightType.UserGroupView))
                {
                    return false;
                }
            }

            if (entity.IsEqualOrSubtypeOf(EntityType.ARightGroup))
            {
                if (!Check(entity,
                    RightType.RightGroupCreate,
                    RightType.RightGroupEdit,
                    RightType.RightGroupView))
                {
                    return false;
                }
            }

            // Flows are also checked with the mobile server device rights.
            if (entity.IsEqualOrSubtypeOf(EntityType.Flow))
            {
                if (!Check(entity,
                    RightType.MobileServerDeviceCreate,
                    RightType.MobileServerDeviceEdit,
                    RightType.MobileServerDeviceView))
                {
                    return false;
                }
            }

            if (entity.IsEqualOrSubtypeOf(EntityType.AManagedConfigurationGroup))
            {
                if (!Check(entity,
                    RightType.ManagedConfigurationGroupCreate,
                    RightType.ManagedConfigurationGroupEdit,
                    RightType.ManagedConfigurationGroupView))
                {
                    return false;
                }
            }

            if (entity.IsEqualOrSubtypeOf(EntityType.Device_Integration))
            {
                if (!Check(entity,
                    RightType.DeviceDiscoveryCreate,
                    RightType.DeviceDiscoveryEdit,
                    RightType.DeviceDiscoveryView))
                {
                    return false;
                }
            }

            if (entity.IsEqualOrSubtypeOf(EntityType.ConfigurationGroup))
            {
                if (!Check(entity,
                    RightType.ConfigurationGroupCreate,
                    RightType.ConfigurationGroupEdit,
                    RightType.ConfigurationGroupView))
                {
                    return false;
                }
            }

            if (entity.IsEqualOrSubtypeOf(EntityType.Gateway_KNX))
            {
                if (!Check(entity,
                    RightType.DeviceDiscoveryCreate,
                    RightType.DeviceDiscoveryEdit,
                    RightType.DeviceDiscoveryView))
                {
                    return false;
                }
            }

            if (entity.IsEqualOrSubtypeOf(EntityType.Gateway_Matrix))
            {
                if (!Check(entity,
                    RightType.DeviceDiscoveryCreate,
                    RightType.DeviceDiscoveryEdit,
                    RightType.DeviceDiscoveryView))
                {
                    return false;
                }
            }

            // I/O profiles are checked with the managed configuration group rights.
            if (entity.IsEqualOrSubtypeOf(EntityType.Const_Profile_I_O))
            {
                if (!Check(entity,
                    RightType.ManagedConfigurationGroupCreate,
                    RightType.ManagedConfigurationGroupEdit,
                    RightType.ManagedConfigurationGroupView))
                {
                    return false;
                }
            }

            // Personal folders are never shown, even when the user holds the folder rights.
            if (entity.IsEqualOrSubtypeOf(EntityType.PERSONALFOLDER))
            {
                return false;
            }

            // For the root node, its own entity (same installation and ID) is shown no matter what
            // the type filter says, as long as it passed the checks above.
            if (requester.Parent is null)
            {
                if(requester.InstallationID.Equals(entity.InstallationID) && requester.ID == entity.ID)
                {
                    return true;
                }
            }

            // Only the exact GlobalSchedule type is shown; the next check hides every subtype of
            // it.
            if (entity.Type == EntityType.GlobalSchedule)
            {
                return true;
            }

            if (entity.IsEqualOrSubtypeOf(EntityType.GlobalSchedule))
            {
                return false;
            }

            // Leaves the entity hidden if the filter is empty.
            if (this.VisibleEntityTypes.Count == 0)
            {
                return false;
            }

            // Servers are hidden whenever they reach this point; only the root's own entity,
            // handled above, can get past.
            if (entity.IsEqualOrSubtypeOf(EntityType.Server))
            {
                return false;
            }

            // When profiles are in the filter, devices stay visible even if Device is not listed.
            if (this.VisibleEntityTypes.Contains(EntityType.Profile) && entity.IsEqualOrSubtypeOf(EntityType.Device))
            {
                return true;
            }

            // A filter that names cameras but not microphones hides microphones explicitly, before
            // the general type match below.
            if (this.VisibleEntityTypes.Contains(EntityType.Camera) && 
                !this.VisibleEntityTypes.Contains(EntityType.Microphone) && 
                entity.IsEqualOrSubtypeOf(EntityType.Microphone))
            {
                return false;
            }

            // Otherwise the entity is shown if it equals or derives from any type in the filter;
            // for example, a filter of Camera and Microphone shows a microphone through its
            // Microphone entry.
            foreach (EntityType type in this.VisibleEntityTypes)
            {
                if (entity.IsEqualOrSubtypeOf(type))
                {
                    return true;
                }
            }

            // No filter entry matched, so the entity stays hidden.
            return false;
        }
    }
}
