/*
 * Configuration-mode sitemap tree built on one root for the configuration installation. It offers
 * commands to switch between full and regular view, to expand or collapse everything, and to open
 * a multi-configuration layer for the checked video nodes. Every node is created with a callback
 * into OnCheckedChanged, so each check change re-queries whether MultiConfig may run. Drag and
 * drop calls are passed on to a TreeViewDropTargetImpl.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.TextResources;
using System;
using System.Collections.Generic;
using System.Windows;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels.TreeViews;

namespace SolneDor.Controls
{
  public class SitemapTreeViewModel : ExtendedEntityTreeViewModel, DropTarget
  {
    /// <summary>
    /// Receives the DragOver and Drop calls this class accepts as a DropTarget.
    /// </summary>
    private DropTarget DropTarget;
    private bool _isFullViewEnabled;
    private bool _isHierarchicalViewEnabled = true;
    private bool? _dialogResult;

    /// <summary>
    /// True shows the full view and false the regular view.
    /// </summary>
    public bool IsFullViewEnabled
    {
      get
      {
        return this._isFullViewEnabled;
      }
      set
      {
        // Set returns true only on an actual change, so the tree's view mode is switched only when
        // the value flips.
        if (this.Set(ref this._isFullViewEnabled, value))
          this.SetViewMode(value ? VmsViewMode.Full : VmsViewMode.Regular);
      }
    }

    public bool IsHierarchicalViewEnabled
    {
      get
      {
        return this._isHierarchicalViewEnabled;
      }
      set
      {
        if (this.Set(ref this._isHierarchicalViewEnabled, value))
          this.HierarchicalView = value;
      }
    }

    public bool? DialogResult
    {
      get
      {
        return this._dialogResult;
      }
      set
      {
        this.Set(ref this._dialogResult, value);
      }
    }

    public RelayCommand SwitchViewMode { get; private set; }

    public RelayCommand ExpandAll { get; private set; }

    public RelayCommand CollapseAll { get; private set; }

    public RelayCommand SwitchHierarchicalView { get; private set; }

    public RelayCommand MultiConfig { get; private set; }

    public SitemapTreeViewModel()
    {
      this.DropTarget = new TreeViewDropTargetImpl();
      EntityTreeNodeViewModel evm = this.CreateEntityTreeNodeViewModel();
      // Sorting is held off while the root loads, and the subtree is then sorted once.
      evm.SuspendSort();
      // The root is loaded branch by branch with TopDown visibility, so SetViewMode updates each
      // node before its children.
      evm.SetModel(InstallationManager.GetInstance().GetInstallation(ApplicationViewModel.ViewModel.ConfigModeInstallationID).EntityAgent.GetRootEntity(), TreeLoadingLogic.Branch, TreeVisibilityLogic.TopDown);
      evm.IsExpanded = true;
      evm.ResumeSort();
      evm.SortNodesRecursive();
      this.Roots.Add(evm);
      // Only MultiConfig has a CanExecute check. ExpandAll and CollapseAll can run at any time.
      this.MultiConfig = new RelayCommand((Action<object>) (param => this.MultiConfigExecute()), (Predicate<object>) (param => this.MultiConfigCanExecute()));
      this.ExpandAll = new RelayCommand((Action<object>) (param => this.ExpandAllExecute()));
      this.CollapseAll = new RelayCommand((Action<object>) (param => this.CollapseAllExecute()));
      // Both properties are set to their defaults, which raises no change. The root therefore
      // starts with the node's default view mode.
      this.IsFullViewEnabled = false;
      this.IsHierarchicalViewEnabled = true;
    }

    private void SetViewMode(VmsViewMode newViewMode)
    {
      // The cast holds because roots come only from CreateEntityTreeNodeViewModel in the
      // constructor.
      foreach (SitemapTreeNodeViewModel root in this.Roots)
      {
        root.SuspendSort();
        root.SetViewMode(newViewMode);
        root.ResumeSort();
        root.SortNodesRecursive();
      }
    }

    private void ExpandAllExecute()
    {
      foreach (SitemapTreeNodeViewModel root in this.Roots)
      {
        root.IsExpanded = true;
        this.SetExpandedStateForAllChildren((EntityTreeNodeViewModel) root, true);
      }
    }

    private void CollapseAllExecute()
    {
      foreach (SitemapTreeNodeViewModel root in this.Roots)
      {
        // The root stays expanded while every descendant below it collapses, so its first level
        // stays in view.
        root.IsExpanded = true;
        this.SetExpandedStateForAllChildren((EntityTreeNodeViewModel) root, false);
      }
    }

    /// <summary>
    /// Walks the subtree depth-first with an explicit stack, setting each descendant but not
    /// startNode itself. Only Nodes are followed, so children in InvisibleNodes keep their state.
    /// </summary>
    private void SetExpandedStateForAllChildren(EntityTreeNodeViewModel startNode, bool newIsExpanded)
    {
      Stack<EntityTreeNodeViewModel> evmStack = new Stack<EntityTreeNodeViewModel>();
      foreach (EntityTreeNodeViewModel node in startNode.Nodes)
        evmStack.Push(node);
      while (evmStack.Count > 0)
      {
        EntityTreeNodeViewModel evm = evmStack.Pop();
        evm.IsExpanded = newIsExpanded;
        foreach (EntityTreeNodeViewModel node in evm.Nodes)
          evmStack.Push(node);
      }
    }

    private void MultiConfigExecute()
    {
      DelegateUtils.SetWaitCursor();
      List<LightweightEntity> selection = this.FindCheckedVideo().ConvertAll<LightweightEntity>((Converter<EntityTreeNodeViewModel, LightweightEntity>) (e => e.EntityModel));
      if (selection.Count > 0)
      {
        // The layer is chosen from the first selected entity, and the whole selection is then
        // handed to its Init. A null layer means nothing opens.
        ConfigLayerViewModel viewModel = ApplicationViewModel.ViewModel.GetConfigLayerViewModel(selection[0]);
        if (viewModel != null)
        {
          Error error = viewModel.Init(selection);
          if (error != Error.OK)
            VmsDialogs.ShowError(Resource1.Configuration_CannotOpen, string.Empty, error);
          else
            ApplicationViewModel.ViewModel.AddConfigLayerViewModel(viewModel);
        }
      }
      DelegateUtils.ResetWaitCursor();
      // Set to true on every path, including an empty selection, a missing layer or a failed Init.
      this.DialogResult = new bool?(true);
    }

    /// <summary>
    /// The command is enabled only when at least one checked node is a VideoServer or VideoSource. It is
    /// re-queried through OnCheckedChanged.
    /// </summary>
    private bool MultiConfigCanExecute()
    {
      return this.FindCheckedVideo().Count > 0;
    }

    /// <summary>
    /// Checked nodes of type VideoServer or VideoSource, including their subtypes.
    /// </summary>
    private List<EntityTreeNodeViewModel> FindCheckedVideo()
    {
      return this.FindCheckedNodes().FindAll((Predicate<EntityTreeNodeViewModel>) (e =>
      {
        if (!e.EntityModel.IsEqualOrSubtypeOf(EntityType.VideoServer))
          return e.EntityModel.IsEqualOrSubtypeOf(EntityType.VideoSource);
        return true;
      }));
    }

    protected override EntityTreeNodeViewModel CreateEntityTreeNodeViewModel()
    {
      // Only roots are created here. Deeper nodes get the same callback through
      // SitemapTreeNodeViewModel.CreateNewTreeNodeViewModel.
      return (EntityTreeNodeViewModel) new SitemapTreeNodeViewModel(new Action(this.OnCheckedChanged));
    }

    private void OnCheckedChanged()
    {
      // Makes bound controls re-query MultiConfigCanExecute after any check in the tree changes.
      this.MultiConfig.FireCanExecuteChanged();
    }

    public void DragOver(DropInfo dropInfo)
    {
      this.DropTarget.DragOver(dropInfo);
    }

    public void Drop(DropInfo dropInfo)
    {
      this.DropTarget.Drop(dropInfo);
    }
  }
}
