/*
 * Builds the configuration tree: this node type decides which entities become child nodes, adjusts
 * where some children sit, and supplies tooltips and check behaviour. Visibility combines a
 * per-node list of entity types with the current user's create, edit and view rights for each
 * entity category, a license flag and an OEM edition switch. The type list is copied from parent
 * to child in SetModel and pushed down the subtree by SetVisibleEntityTypes. The visibility logic
 * decides whether each node updates itself before or after its children. Logical add and remove
 * events keep the parent's visible and invisible node lists in step.
 */
using System.Collections.Generic;
using System.Linq;

using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.TextResources;

namespace SolneDor.Controls.ViewModels.TreeViews
{
  public class ConfigurationTreeNodeViewModel : ExtendedEntityTreeNodeViewModel
  {
    /// <summary>
    /// Filter of entity types whose entities, including subtypes, may be shown under this node. It
    /// starts as a single ALL entry, and SetVisibleEntityTypes falls back to that entry on null or
    /// empty input. Each node holds its own copy, so later changes to a caller's list do not reach
    /// it.
    /// </summary>
    private List<EntityType> _visibleEntityTypes = new List<EntityType>() { EntityType.ALL };

    /// <summary>
    /// Shared by all instances; GetDefaultTooltip uses it to log inconsistent data and caught
    /// exceptions.
    /// </summary>
    private static ILogger Log = LoggerFactory.GetLogger(typeof(ConfigurationTreeNodeViewModel));

    public ConfigurationTreeNodeViewModel() : base()
    {
    }

    /// <summary>
    /// Makes the base class build children of this type. SetVisibleEntityTypes and
    /// OnLogicalChildRemoved cast children to this type and rely on it.
    /// </summary>
    protected override EntityTreeNodeViewModel CreateNewTreeNodeViewModel()
    {
      return new ConfigurationTreeNodeViewModel();
    }

    /// <summary>
    /// Stores a copy of the filter and reapplies visibility through the whole loaded subtree. With
    /// TOP_DOWN this node runs UpdateAll before its children receive the list. With BOTTOM_UP every
    /// child is updated first and this node last.
    /// </summary>
    internal void SetVisibleEntityTypes(List<EntityType> types)
    {
      if (types == null
          || types.Count == 0)
      {
        _visibleEntityTypes = new List<EntityType>() { EntityType.ALL };
      }
      else
      {
        _visibleEntityTypes = new List<EntityType>(types);
      }
      if (VisibilityLogic == TreeVisibilityLogic.TOP_DOWN)
      {
        UpdateAll();
      }
      // propagate to all children
      if (NodesInitialized())
      {
        // Hidden children are included as well, so a node filtered out under the old list can
        // become visible under the new one.
        List<EntityTreeNodeViewModel> all = new List<EntityTreeNodeViewModel>();
        all.AddRange(Nodes);
        all.AddRange(InvisibleNodes);
        // Children receive the caller's original argument, not the copy, so a null or empty
        // argument resets each level to ALL on its own. A child of another node type would make
        // the cast yield null and the call throw.
        foreach (EntityTreeNodeViewModel childNode in all)
        {
          (childNode as ConfigurationTreeNodeViewModel).SetVisibleEntityTypes(types);
        }
      }
      if (VisibilityLogic == TreeVisibilityLogic.BOTTOM_UP)
      {
        UpdateAll();
      }
    }

    /// <summary>
    /// Adds one grouping case to those of the base class: a video archive whose physical parent is
    /// a camera.
    /// </summary>
    protected override bool VideoGrouping(LightweightEntity childEntity)
    {
      return base.VideoGrouping(childEntity) || ArchiveVideoGrouping(childEntity);
    }
    /// <summary>
    /// Grouping VideoArchive/Camera
    /// </summary>
    /// <param name="childEntity"></param>
    /// <returns></returns>
    private bool ArchiveVideoGrouping(LightweightEntity childEntity)
    {
      // True only when the child is a VIDEO_ARCHIVE (or subtype) and its physical parent is a
      // CAMERA (or subtype).
      LightweightEntity parentEntity = childEntity.GetPhysicalParent();
      return childEntity.IsEqualOrSubtypeOf(EntityType.VIDEO_ARCHIVE) && parentEntity.IsEqualOrSubtypeOf(EntityType.CAMERA);
    }

    /// <summary>
    /// After the base setup, a child inherits the filter of its config-tree parent. Because this
    /// goes through SetVisibleEntityTypes, it also triggers UpdateAll and reaches any children
    /// already loaded. A node without such a parent keeps its own list, which starts as ALL.
    /// </summary>
    protected override void SetModel(LightweightEntity userEntity, EntityTreeNodeViewModel parent, TreeLoadingLogic loadingLogic, TreeVisibilityLogic visibilityLogic)
    {
      base.SetModel(userEntity, parent, loadingLogic, visibilityLogic);

      ConfigurationTreeNodeViewModel configParent = parent as ConfigurationTreeNodeViewModel;
      if (configParent != null)
      {
        SetVisibleEntityTypes(configParent._visibleEntityTypes);
      }
    }

    /// <summary>
    /// Returns "Manufacturer Name" from a device definition, or an empty string. Monitors are
    /// looked up by the type of their physical parent, monitoring groups by their own type with
    /// flag false, and IO objects by their own type with flag true. Other types get no tooltip. On
    /// an exception the result stays empty, because the tooltip is only assigned after a definition
    /// is found.
    /// </summary>
    protected override string GetDefaultTooltip()
    {
      string tooltip = string.Empty;
      if (EntityModel != null)
      {
        try
        {
          DeviceDefinition def = null;
          if (EntityModel.IsEqualOrSubtypeOf(EntityType.MONITOR))
          {
            var entity = EntityModel.GetPhysicalParent();
            if (entity != null)
            {
              def = Definitions.GetDeviceDefinition(entity.Type, false);
            }
            else
            {
              // A monitor without a physical parent is only logged, so its tooltip stays empty.
              Log.Info("GetDefaultTooltip", "Inconsistent data. Entity " + EntityModel.Name + " in folder " + EntityModel.GetLogicalParent().Name + " does not have a physicasl parent");
            }
          }
          else if (EntityModel.IsEqualOrSubtypeOf(EntityType.MONITORING_GROUP))
          {
            def = Definitions.GetDeviceDefinition(EntityModel.Type, false);
          }
          else if (EntityModel.IsEqualOrSubtypeOf(EntityType.IO_OBJECT))
          {
            def = Definitions.GetDeviceDefinition(EntityModel.Type, true);
          }
          if (null != def)
          {
            tooltip = def.Manufacturer + " " + def.Name;
          }
        }
        catch (System.Exception exc)
        {
          // The exception is swallowed, so a failed lookup never breaks tree display.
          Log.Info("GetDefaultTooltip", "Exception creating tooltip: " + exc.GetType().Name + ", " + exc.Message);
        }
      }
      return tooltip;
    }

    protected override void OnCheckedChanged()
    {
      // Check changes are not handled per node; each one notifies the main window's configuration
      // tree as a whole.
      ApplicationViewModel.ViewModel.MainWindow.ConfigurationTree.CheckedChanged();
    }

    protected override void ProcessChildModel(LightweightEntity childModel,
                                              EntityTreeNodeViewModel parent)
    {
      // Check whether the new node to be created is an IntegraMonitorMC. We check this by checking
      // for the existance of physical children as we cannot compare the type as such.
      // When removing it, place it directly under the SSH but do not create an additional "IO-Box".
      if (childModel.IsEqualOrSubtypeOf(EntityType.INTEGRA_MONITORING_MC)
          && !(childModel.PhysicalChildrenIDs.Count > 0))
      {
        // Only the parent argument changes: the base class still creates the node, but one level
        // higher. Example: an MC with zero physical children found under node X, whose parent is
        // Y, is attached to Y. If the parent is not a config node, the cast yields null.
        parent = (parent as ConfigurationTreeNodeViewModel).Parent;
      }
      base.ProcessChildModel(childModel, parent);
    }

    protected override void OnLogicalChildAdded(long id)
    {
      // The base class handles the new child first; the lookup below then runs against this node's
      // logical children.
      base.OnLogicalChildAdded(id);

      // The new entity is located by ID among the current logical children; Find yields null when
      // nothing matches.
      var entity = this.EntityModel.GetLogicalChildren().Find(entityObj => entityObj.ID == id);
      if (entity.IsEqualOrSubtypeOf(EntityType.INTEGRA_MONITORING_MC))
      {
        // An MC child also gets a second node under this node's parent, matching the placement in
        // ProcessChildModel. On the root there is no config parent, so nothing extra is created.
        var parentModel = Parent as ConfigurationTreeNodeViewModel;
        if (null == parentModel)
        {
          return;
        }

        var newVm = (ConfigurationTreeNodeViewModel)parentModel.CreateNewTreeNodeViewModel();
        // The node goes into the parent's invisible list, and SetModel then applies the parent's
        // loading logic, visibility logic and filter to it. Being in that list also lets later
        // SetVisibleEntityTypes calls on the parent reach it.
        parentModel.InvisibleNodes.Add(newVm);
        newVm.SetModel(entity, parentModel, parentModel.LoadingLogic, parentModel.VisibilityLogic);
      }
    }

    protected override void OnLogicalChildRemoved(long id)
    {
      base.OnLogicalChildRemoved(id);

      // Removal is also mirrored one level up, where OnLogicalChildAdded may have placed an extra
      // node for the same entity.
      var parentModel = Parent as ConfigurationTreeNodeViewModel;
      if (null != parentModel)
      {
        var all = new List<ConfigurationTreeNodeViewModel>();
        // Nodes is first copied into a List so ConvertAll can be used. Any node of another type
        // would make the explicit cast throw InvalidCastException.
        all.AddRange(System.Linq.Enumerable.ToList(parentModel.Nodes).ConvertAll<ConfigurationTreeNodeViewModel>(n => (ConfigurationTreeNodeViewModel)n));
        all.AddRange(parentModel.InvisibleNodes.ConvertAll<ConfigurationTreeNodeViewModel>(n => (ConfigurationTreeNodeViewModel)n));
        // Takes the first sibling node with that ID in either list, or null if none matches.
        var entityNode = all.Find(n => n.ID == id);
        if (null != entityNode)
        {
          // The node is removed from both lists, so it is dropped whether it was visible or
          // hidden. Remove on the list that lacks it just returns false. Disposing follows the
          // removal.
          parentModel.Nodes.Remove(entityNode);
          parentModel.InvisibleNodes.Remove(entityNode);
          entityNode.Dispose();
        }
      }
    }

    protected override void UpdateCheckable()
    {
      // Nodes are not checkable if the filter contains any System or Profile type. Example: a
      // filter holding one camera type and one System type gives IsCheckable false.
      List<EntityType> notCheckableTypes = new List<EntityType>();
      notCheckableTypes.AddRange(EntityTypeLists.System);
      notCheckableTypes.AddRange(EntityTypeLists.Profile);
      IsCheckable = !_visibleEntityTypes.Exists(t => notCheckableTypes.Contains(t));
    }

    /// <summary>
    /// True if at least one of the three rights passes both tests: the right is a valid combination
    /// for the USER entity type, and the current user holds it in the entity's installation and
    /// branch. All six lookups run before the results are combined. Example: only the view right
    /// held and valid gives true.
    /// </summary>
    private bool Check(LightweightEntity entity, RightType createRightType, RightType editRightType, RightType viewRightType)
    {
      bool expectedCreateEntityRight = RightsCheck.EntityRightCombinationValid(EntityType.USER, createRightType);
      bool hasCreateRight = RightsCheck.CurrentUserHasRight(entity.InstallationID, entity.GetBranchID(), createRightType);
      
      bool expectedEditEntityRight = RightsCheck.EntityRightCombinationValid(EntityType.USER, editRightType);
      bool hasEditRight = RightsCheck.CurrentUserHasRight(entity.InstallationID, entity.GetBranchID(), editRightType);

      bool expectedViewEntityRight = RightsCheck.EntityRightCombinationValid(EntityType.USER, viewRightType);
      bool hasViewRight = RightsCheck.CurrentUserHasRight(entity.InstallationID, entity.GetBranchID(), viewRightType);

      return (expectedCreateEntityRight && hasCreateRight) ||
             (expectedEditEntityRight && hasEditRight)     ||
             (expectedViewEntityRight && hasViewRight);
    }

    protected override bool CheckVisibility(EntityTreeNodeViewModel requester, LightweightEntity entity)
    {
      // A null entity counts as visible, before any rights or filter checks.
      if (entity == null)
      {
        return true;
      }
      // Checks run in this order: OEM edition, license, then category rights, then structural
      // rules, then the type filter. An entity that matches several categories must pass the
      // rights check of each one.
      if(!CheckVisibilityZaldaLia(entity))
      {
        return false;
      }

      if (!CheckVisibilityAdvancedMap(entity))
      {
        return false;
      }

      // Passes each System type as a predicate, so any System type or subtype needs workstation
      // rights.
      if (EntityTypeLists.System.Any(entity.IsEqualOrSubtypeOf))
      {
        if (!Check(entity, RightType.RIGHT_TYPE_WORKSTATION_CREATE, RightType.RIGHT_TYPE_WORKSTATION_EDIT, RightType.RIGHT_TYPE_WORKSTATION_VIEW))
        {
          return false;
        }
      }
      if (entity.IsEqualOrSubtypeOf(EntityType.OPERATING_LOCATION))
      {
        if (!Check(entity, RightType.RIGHT_TYPE_PORT_CREATE, RightType.RIGHT_TYPE_PORT_EDIT, RightType.RIGHT_TYPE_PORT_VIEW))
        {
          return false;
        }
      }

      if (entity.IsEqualOrSubtypeOf(EntityType.CAMERA) || entity.IsEqualOrSubtypeOf(EntityType.CAMERA_PRESET) ||
          entity.IsEqualOrSubtypeOf(EntityType.CAMERA_GROUP) || entity.IsEqualOrSubtypeOf(EntityType.CAMERASEQUENCE))
      {
        if (!Check(entity, RightType.RIGHT_TYPE_SP_VIDEO_CREATE, RightType.RIGHT_TYPE_SP_VIDEO_EDIT, RightType.RIGHT_TYPE_SP_VIDEO_VIEW))
        {
          return false;
        }
      }

      if (entity.IsEqualOrSubtypeOf(EntityType.CLIENT) ||
          entity.IsEqualOrSubtypeOf(EntityType.CLIENT_LOGICAL))
      {
        if (!Check(entity, RightType.RIGHT_TYPE_SERVER_CREATE, RightType.RIGHT_TYPE_SERVER_EDIT, RightType.RIGHT_TYPE_SERVER_VIEW))
        {
          return false;
        }
      }
      if (entity.IsEqualOrSubtypeOf(EntityType.APP_SEARCH) ||
          entity.IsEqualOrSubtypeOf(EntityType.APP_EXPORT))
      {
        if (!Check(entity, RightType.RIGHT_TYPE_SP_ANALYSIS_CREATE, RightType.RIGHT_TYPE_SP_ANALYSIS_EDIT, RightType.RIGHT_TYPE_SP_ANALYSIS_VIEW))
        {
          return false;
        }
      }

      if (entity.IsEqualOrSubtypeOf(EntityType.APP_VIDEO_WALL) ||
          entity.IsEqualOrSubtypeOf(EntityType.APP_GRAPHIC_WALL))
      {
        // Wall applications stay visible if the user has either video-wall or graphic-wall rights;
        // both checks must fail to hide them.
        if (!Check(entity, RightType.RIGHT_TYPE_SP_VWALL_CREATE, RightType.RIGHT_TYPE_SP_VWALL_EDIT, RightType.RIGHT_TYPE_SP_VWALL_VIEW) &&
            !Check(entity, RightType.RIGHT_TYPE_SP_GWALL_CREATE, RightType.RIGHT_TYPE_SP_GWALL_EDIT, RightType.RIGHT_TYPE_SP_GWALL_VIEW))
        {
          return false;
        }
      }
      if (entity.IsEqualOrSubtypeOf(EntityType.VIDEO_WALL))
      {
        if (!Check(entity, RightType.RIGHT_TYPE_SP_VWALL_CREATE, RightType.RIGHT_TYPE_SP_VWALL_EDIT, RightType.RIGHT_TYPE_SP_VWALL_VIEW))
        {
          return false;
        }
      }

      if (entity.IsEqualOrSubtypeOf(EntityType.GRAPHIC_WALL))
      {
        if (!Check(entity, RightType.RIGHT_TYPE_SP_GWALL_CREATE, RightType.RIGHT_TYPE_SP_GWALL_EDIT, RightType.RIGHT_TYPE_SP_GWALL_VIEW))
        {
          return false;
        }
      }

      if (entity.IsEqualOrSubtypeOf(EntityType.VWALL_SCREEN) ||
          entity.IsEqualOrSubtypeOf(EntityType.GWALL_SCREEN) ||
          entity.IsEqualOrSubtypeOf(EntityType.VWALL_CAMERA) ||
          entity.IsEqualOrSubtypeOf(EntityType.GWALL_GRAPHIC))
      {
        // Screens and wall items of both wall kinds are checked only against video-wall rights.
        if (!Check(entity, RightType.RIGHT_TYPE_SP_VWALL_CREATE, RightType.RIGHT_TYPE_SP_VWALL_EDIT, RightType.RIGHT_TYPE_SP_VWALL_VIEW))
        {
          return false;
        }
      }

      if (entity.IsEqualOrSubtypeOf(EntityType.MONITOR))
      {
        if (!Check(entity, RightType.RIGHT_TYPE_DEVICE_CREATE, RightType.RIGHT_TYPE_DEVICE_EDIT, RightType.RIGHT_TYPE_DEVICE_VIEW))
        {
          return false;
        }
      }
      if (entity.IsEqualOrSubtypeOf(EntityType.INTEGRA_MONITORING_MC))
      {
        if (!Check(entity, RightType.RIGHT_TYPE_DEVICE_CREATE, RightType.RIGHT_TYPE_DEVICE_EDIT, RightType.RIGHT_TYPE_DEVICE_VIEW))
        {
          return false;
        }
      }
      if (entity.IsEqualOrSubtypeOf(EntityType.MONITORING_GROUP))
      {
        if (!Check(entity, RightType.RIGHT_TYPE_CONFIG_GROUP_CREATE, RightType.RIGHT_TYPE_CONFIG_GROUP_EDIT, RightType.RIGHT_TYPE_CONFIG_GROUP_VIEW))
        {
          return false;
        }
      }

      if (entity.IsEqualOrSubtypeOf(EntityType.VIDEO_STREAM))
      {
        if (!Check(entity, RightType.RIGHT_TYPE_SP_VIDEO_CREATE, RightType.RIGHT_TYPE_SP_VIDEO_EDIT, RightType.RIGHT_TYPE_SP_VIDEO_VIEW))
        {
          return false;
        }
      }
      if (entity.IsEqualOrSubtypeOf(EntityType.VIDEO_SERVER))
      {
        if (!Check(entity, RightType.RIGHT_TYPE_SP_VIDEO_CREATE, RightType.RIGHT_TYPE_SP_VIDEO_EDIT, RightType.RIGHT_TYPE_SP_VIDEO_VIEW))
        {
          return false;
        }
      }
      if (entity.IsEqualOrSubtypeOf(EntityType.MICROPHONE) || entity.IsEqualOrSubtypeOf(EntityType.MICROPHONE_GROUP))
      {
        if (!Check(entity, RightType.RIGHT_TYPE_SP_VIDEO_CREATE, RightType.RIGHT_TYPE_SP_VIDEO_EDIT, RightType.RIGHT_TYPE_SP_VIDEO_VIEW))
        {
          return false;
        }
      }

      if (entity.IsEqualOrSubtypeOf(EntityType.SERIAL_INTERFACE))
      {
        if (!Check(entity, RightType.RIGHT_TYPE_PORT_CREATE, RightType.RIGHT_TYPE_PORT_EDIT, RightType.RIGHT_TYPE_PORT_VIEW))
        {
          return false;
        }
      }

      if (entity.IsEqualOrSubtypeOf(EntityType.IVM_DG_APPLICATION) ||
          entity.IsEqualOrSubtypeOf(EntityType.IVM_SG_APPLICATION) ||
          entity.IsEqualOrSubtypeOf(EntityType.IVM_MK_APPLICATIONS) ||
          entity.IsEqualOrSubtypeOf(EntityType.IVM_IO_BLOCKS_APPLICATION))
      {
        if (!Check(entity, RightType.RIGHT_TYPE_SP_ALARM_APP_CREATE, RightType.RIGHT_TYPE_SP_ALARM_APP_EDIT, RightType.RIGHT_TYPE_SP_ALARM_APP_VIEW))
        {
          return false;
        }
      }
      if (entity.IsEqualOrSubtypeOf(EntityType.IO_OBJECT))
      {
        if (!Check(entity, RightType.RIGHT_TYPE_ALARM_OBJECT_CREATE, RightType.RIGHT_TYPE_ALARM_OBJECT_EDIT, RightType.RIGHT_TYPE_ALARM_OBJECT_VIEW))
        {
          return false;
        }
      }

      if (entity.IsEqualOrSubtypeOf(EntityType.INTERACTIVE_LOOP) ||
          entity.IsEqualOrSubtypeOf(EntityType.INTERACTIVE_COMMAND) ||
          entity.IsEqualOrSubtypeOf(EntityType.INTERACTIVE_TOUCHSCREEN) ||
          entity.IsEqualOrSubtypeOf(EntityType.INTERACTIVE_APPLICATION) ||
          entity.IsEqualOrSubtypeOf(EntityType.INTERACTIVE_TOUCHSCREEN_PAGE))
      {
        if (!Check(entity, RightType.RIGHT_TYPE_ALARM_OBJECT_CREATE, RightType.RIGHT_TYPE_ALARM_OBJECT_EDIT, RightType.RIGHT_TYPE_ALARM_OBJECT_VIEW))
        {
          return false;
        }
      }

      if (entity.IsEqualOrSubtypeOf(EntityType.DYNAMIC_GUARD_TOUR))
      {
        if (!Check(entity, RightType.RIGHT_TYPE_TOUR_CREATE, RightType.RIGHT_TYPE_TOUR_EDIT, RightType.RIGHT_TYPE_TOUR_VIEW))
        {
          return false;
        }
      }
      if (entity.IsEqualOrSubtypeOf(EntityType.MAP))
      {
        if (!Check(entity, RightType.RIGHT_TYPE_MAP_CREATE, RightType.RIGHT_TYPE_MAP_EDIT, RightType.RIGHT_TYPE_MAP_VIEW))
        {
          return false;
        }
      }
      if (entity.IsEqualOrSubtypeOf(EntityType.ADVANCED_MAP))
      {
        if (!Check(entity, RightType.RIGHT_TYPE_MAP_CREATE, RightType.RIGHT_TYPE_MAP_EDIT, RightType.RIGHT_TYPE_MAP_VIEW))
        {
          return false;
        }
      }
      if (entity.IsEqualOrSubtypeOf(EntityType.GUARD_TOUR))
      {
        if (!Check(entity, RightType.RIGHT_TYPE_EXTENDED_TOUR_CREATE, RightType.RIGHT_TYPE_EXTENDED_TOUR_EDIT, RightType.RIGHT_TYPE_EXTENDED_TOUR_VIEW))
        {
          return false;
        }
      }
      if (entity.IsEqualOrSubtypeOf(EntityType.ALARM_LOOP))
      {
        if (!Check(entity, RightType.RIGHT_TYPE_SP_ALARM_CREATE, RightType.RIGHT_TYPE_SP_ALARM_EDIT, RightType.RIGHT_TYPE_SP_ALARM_VIEW))
        {
          return false;
        }
      }
      if (entity.IsEqualOrSubtypeOf(EntityType.ALARM_TRIGGER))
      {
        if (!Check(entity, RightType.RIGHT_TYPE_SP_TRIGGER_CREATE, RightType.RIGHT_TYPE_SP_TRIGGER_EDIT, RightType.RIGHT_TYPE_SP_TRIGGER_VIEW))
        {
          return false;
        }
      }
      if (entity.IsEqualOrSubtypeOf(EntityType.ALARM_FOLDER))
      {
        if (!Check(entity, RightType.RIGHT_TYPE_SP_ALARM_CREATE, RightType.RIGHT_TYPE_SP_ALARM_EDIT, RightType.RIGHT_TYPE_SP_ALARM_VIEW))
        {
          return false;
        }
      }
      if (entity.IsEqualOrSubtypeOf(EntityType.RECORDING_PROFILE))
      {
        if (!Check(entity, RightType.RIGHT_TYPE_RECORDING_PROFILE_CREATE, RightType.RIGHT_TYPE_RECORDING_PROFILE_EDIT, RightType.RIGHT_TYPE_RECORDING_PROFILE_VIEW))
        {
          return false;
        }
      }
      if (entity.IsEqualOrSubtypeOf(EntityType.USER))
      {
        if (!Check(entity, RightType.RIGHT_TYPE_USER_CREATE, RightType.RIGHT_TYPE_USER_EDIT, RightType.RIGHT_TYPE_USER_VIEW))
        {
          return false;
        }
      }
      if (entity.IsEqualOrSubtypeOf(EntityType.TLS_CERTIFICATE))
      {
        if (!Check(entity, RightType.RIGHT_STRUCTURE_BRANCH_CREATE, RightType.RIGHT_STRUCTURE_BRANCH_EDIT, RightType.RIGHT_STRUCTURE_BRANCH_VIEW))
        {
          return false;
        }
      }

      if (entity.IsEqualOrSubtypeOf(EntityType.REVIEW_RIGHT))
      {
        if (!Check(entity, RightType.RIGHT_TYPE_REVIEWPROJECT_CREATE, RightType.RIGHT_TYPE_REVIEWPROJECT_EDIT, RightType.RIGHT_TYPE_REVIEWPROJECT_VIEW))
        {
          return false;
        }
      }

      if (entity.IsEqualOrSubtypeOf(EntityType.VIDEO_ARCHIVE))
      {
        // After the rights checks, video archives are hidden in every case. They can still take
        // part in grouping through ArchiveVideoGrouping.
        return false;
      }

      // The root node always shows its own entity, matched by installation and ID, whatever the
      // filter says.
      if (this.Parent == null)
      {
        if (this.InstallationID.Equals(entity.InstallationID) && this.ID == entity.ID)
        {
          return true;
        }
      }

      // if the root node is selected just display it.
      if (entity.Type == EntityType.INSTALLATION)
      {
        // Exact type match only; subtypes of INSTALLATION fall through to the next check and are
        // hidden.
        return true;
      }

      // Entity has EntityType Installation as PhysicalChild but should not be displayed if Installation tree shall be displayed 
      if (entity.IsEqualOrSubtypeOf(EntityType.INSTALLATION))
      {
        return false;
      }
      // if none filter was specified we exit at this point and nothing should be displayed
      // for speed reasons
      if (_visibleEntityTypes.Count == 0)
      {
        return false;
      }
      if (entity.IsEqualOrSubtypeOf(EntityType.USER_ROOT))
      {
        // User root entities are hidden even when the filter is ALL.
        return false;
      }
      if (_visibleEntityTypes.Contains(EntityType.CLIENT)
         && entity.IsEqualOrSubtypeOf(EntityType.CLIENT))
      {
        // Returns before the tour rule, so clients and their subtypes are shown whenever CLIENT is
        // in the filter.
        return true;
      }
      if (_visibleEntityTypes.Contains(EntityType.GUARD_TOUR)
          && !(_visibleEntityTypes.Contains(EntityType.EXTENDED_TOUR))
          && entity.IsEqualOrSubtypeOf(EntityType.EXTENDED_TOUR))
      {
        // When the filter has GUARD_TOUR but not EXTENDED_TOUR, extended tours are hidden even if
        // another filter entry would match them.
        return false;
      }
      if (CheckVisibilityEntityTypes(entity))
      {
        return true;
      }
      return false;
    }

    private bool CheckVisibilityEntityTypes(LightweightEntity entity)
    {
      // Matches by subtype, so a single base-type entry admits all of its subtypes. An empty list
      // matches nothing.
      foreach (EntityType entityType in _visibleEntityTypes)
      {
        if (entity.IsEqualOrSubtypeOf(entityType))
        {
          return true;
        }
      }
      return false;
    }

    private bool CheckVisibilityAdvancedMap(LightweightEntity entity)
    {
      // Check if Licence is valid
      if (entity.Type == EntityType.ADVANCED_MAP && !InstallationManager.GetInstance().GetInstallationFacade(entity.InstallationID).LicenseAgent.CurrentLicense.EnableAdvancedMap)
      {
        return false;
      }
      return true;
    }

    private bool CheckVisibilityZaldaLia(LightweightEntity entity)
    {
      if (OemResources.IsZaldaLiaVersion)
      {
        // In that edition, TLS certificates, recording profiles (both including subtypes) and the
        // entity with ID 116 are hidden before any rights are checked.
        if (entity.IsEqualOrSubtypeOf(EntityType.TLS_CERTIFICATE) ||
            entity.IsEqualOrSubtypeOf(EntityType.RECORDING_PROFILE) ||
            entity.ID == 116)
        {
          return false;
        }
      }
      return true;
    }

  }
}
