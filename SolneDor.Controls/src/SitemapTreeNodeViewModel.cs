/*
 * Sitemap tree node that filters the entities it shows by a view mode, decides which nodes can be
 * checked, and reports check changes through a callback. The tree pushes the view mode down
 * through every node with SetViewMode. Nodes created later copy the mode from their parent in
 * SetModel. CheckVisibility reads the mode, so a mode change has to be followed by re-evaluating
 * visibility, which SetViewMode does through UpdateAll. The callback given to the constructor is
 * handed on to every child this node creates.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls;
using System;
using System.Collections.Generic;
using SolneDor.Controls.ViewModels.TreeViews;

namespace SolneDor.Controls
{
  public class SitemapTreeNodeViewModel : ExtendedEntityTreeNodeViewModel
  {
    /// <summary>
    /// Invoked from OnCheckedChanged. When it is null, check changes are not reported.
    /// </summary>
    private Action CheckedChanged;
    private VmsViewMode ViewMode;
    public SitemapTreeNodeViewModel(Action checkedChanged)
    {
      this.CheckedChanged = checkedChanged;
    }

    protected override EntityTreeNodeViewModel CreateNewTreeNodeViewModel()
    {
      // Children share the parent's callback, so every node under a root reports to the same
      // listener. The cast in SetViewMode relies on every child being of this type.
      return (EntityTreeNodeViewModel) new SitemapTreeNodeViewModel(this.CheckedChanged);
    }

    internal void SetViewMode(VmsViewMode viewMode)
    {
      this.ViewMode = viewMode;
      // ViewMode is stored first because CheckVisibility reads it. With TopDown logic this node is
      // updated before its children, and with BottomUp after them.
      if (this.VisibilityLogic == TreeVisibilityLogic.TopDown)
        this.UpdateAll();
      // Children that are not created yet are skipped here; they take the mode from their parent
      // in SetModel.
      if (this.NodesInitialized())
      {
        // Both visible and hidden children are walked, so a child hidden under the old mode still
        // receives the new one and can become visible.
        List<EntityTreeNodeViewModel> children = new List<EntityTreeNodeViewModel>();
        children.AddRange((IEnumerable<EntityTreeNodeViewModel>) this.Nodes);
        children.AddRange((IEnumerable<EntityTreeNodeViewModel>) this.InvisibleNodes);
        children.ForEach((Action<EntityTreeNodeViewModel>) (child => ((SitemapTreeNodeViewModel) child).SetViewMode(this.ViewMode)));
      }
      if (this.VisibilityLogic != TreeVisibilityLogic.BottomUp)
        return;
      this.UpdateAll();
    }

    protected override void SetModel(LightweightEntity userEntity, EntityTreeNodeViewModel parent, TreeLoadingLogic loadingLogic, TreeVisibilityLogic visibilityLogic)
    {
      base.SetModel(userEntity, parent, loadingLogic, visibilityLogic);
      // A node without a sitemap parent, such as a root, keeps its current mode; any other node
      // copies its parent's.
      SitemapTreeNodeViewModel treeNodeViewModel = parent as SitemapTreeNodeViewModel;
      if (treeNodeViewModel == null)
        return;
      // Sorting is suspended while the mode cascades, and the whole subtree is then sorted once.
      this.SuspendSort();
      this.SetViewMode(treeNodeViewModel.ViewMode);
      this.ResumeSort();
      this.SortNodesRecursive();
    }

    protected override bool CheckVisibility(EntityTreeNodeViewModel requester, LightweightEntity entity)
    {
      // A null entity is reported visible here.
      if (entity == null)
        return true;
      // The checks below run in both modes. These fixed IDs and types are hidden whatever the base
      // check would say.
      long id = entity.ID;
      if (id == 3L)
        return false;
      if (id == 100L)
        return false;
      if (id == 112L)
        return false;
      if (id == 1059L)
        return false;
      if (entity.IsEqualOrSubtypeOf(EntityType.VideoAnalysisSolneDorMotionDetection))
        return false;
      if (entity.IsEqualOrSubtypeOf(EntityType.PathSystems))
        return false;
      if (entity.IsEqualOrSubtypeOf(EntityType.ConfigurationLock))
        return false;
      if (entity.IsEqualOrSubtypeOf(EntityType.Action))
        return false;
      if (entity.IsEqualOrSubtypeOf(EntityType.Trigger))
        return false;
      if (entity.IsEqualOrSubtypeOf(EntityType.ThirdParty))
        return false;
      if (entity.IsEqualOrSubtypeOf(EntityType.LogisticModule))
        return false;
      if (entity.IsEqualOrSubtypeOf(EntityType.AVExportService))
        return false;
      if (entity.IsEqualOrSubtypeOf(EntityType.RuntimeMDB))
        return false;
      if (entity.IsEqualOrSubtypeOf(EntityType.TransCodingGatewayChannelSolneDor))
        return false;
      // Regular mode also hides ID 2 and the listed types. Full mode skips this block and leaves
      // every other entity to the base check.
      if (this.ViewMode == VmsViewMode.Regular)
      {
        if (id == 2L)
          return false;
        if (entity.IsEqualOrSubtypeOf(EntityType.CoreServiceSub))
          return false;
        if (entity.IsEqualOrSubtypeOf(EntityType.CoreServiceSubNewlyAdded))
          return false;
        if (entity.IsEqualOrSubtypeOf(EntityType.PathUsers))
          return false;
        if (entity.IsEqualOrSubtypeOf(EntityType.PathGroups))
          return false;
        if (entity.IsEqualOrSubtypeOf(EntityType.PathProfiles))
          return false;
        if (entity.IsEqualOrSubtypeOf(EntityType.PathPatrols))
          return false;
        if (entity.IsEqualOrSubtypeOf(EntityType.PathSystems))
          return false;
        if (entity.IsEqualOrSubtypeOf(EntityType.PathSequences))
          return false;
        if (entity.IsEqualOrSubtypeOf(EntityType.PathREs))
          return false;
        if (entity.IsEqualOrSubtypeOf(EntityType.PathTimeManagement))
          return false;
        if (entity.IsEqualOrSubtypeOf(EntityType.PathAlarms))
          return false;
        if (entity.IsEqualOrSubtypeOf(EntityType.Button))
          return false;
        if (entity.IsEqualOrSubtypeOf(EntityType.PathDevices))
          return false;
      }
      return base.CheckVisibility(requester, entity);
    }

    protected override void UpdateCheckable()
    {
      // Paths, video servers and video sources are checkable, except archive video servers
      // (VideoServer_ARCHIVE) and archive video sources (VideoSource_ARCHIVE).
      bool isPath = this.EntityModel.IsEqualOrSubtypeOf(EntityType.Path);
      bool isVideoServer = this.EntityModel.IsEqualOrSubtypeOf(EntityType.VideoServer) && !this.EntityModel.IsEqualOrSubtypeOf(EntityType.VideoServer_ARCHIVE);
      bool isVideoSource = this.EntityModel.IsEqualOrSubtypeOf(EntityType.VideoSource) && !this.EntityModel.IsEqualOrSubtypeOf(EntityType.VideoSource_ARCHIVE);
      this.IsCheckable = isPath | isVideoServer | isVideoSource;
    }

    protected override void OnCheckedChanged()
    {
      if (this.CheckedChanged == null)
        return;
      this.CheckedChanged();
    }
  }
}
