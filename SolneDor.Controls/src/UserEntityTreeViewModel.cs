/*
 * User-mode entity tree with one root per installation, rooted at the branch entity of that
 * installation's current user. Notifications that an installation was added, disconnected,
 * reconnected or removed are first marshalled onto the dispatcher thread. They then add, flag,
 * reload or drop that installation's root. A heavyweight event about the current user triggers a
 * rebuild when the user's branch no longer matches the root.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls;
using System;
using System.Collections.Generic;

namespace SolneDor.Controls
{
  public class UserEntityTreeViewModel : EntityTreeViewModel
  {
    public UserModeSearchViewModel SearchViewModel { get; set; }

    public UserEntityTreeViewModel()
    {
      this.SearchViewModel = new UserModeSearchViewModel(this);
      InstallationManager.GetInstance().HeavyweightEventReceived += new Action<HeavyweightEvent>(this.OnHeavyweightEventReceived);
    }

    protected virtual void OnHeavyweightEventReceived(HeavyweightEvent evt)
    {
      // Only events of type 102 whose source is the current user of a known installation are
      // passed on.
      if (evt.Type != (EventType) 102L || InstallationManager.GetInstance().GetInstallation(evt.InstallationID) == null || evt.SourceID != InstallationManager.GetInstance().GetInstallation(evt.InstallationID).AuthAgent.CurrentUserID)
        return;
      this.HandleUserChanged(evt.InstallationID, evt.SourceID);
    }

    protected virtual void HandleUserChanged(Guid installationID, long userID)
    {
      // Unlike the installation handlers, this one marshals with a blocking Invoke.
      if (!this.Dispatcher.CheckAccess())
      {
        this.Dispatcher.Invoke((Delegate) new Action<Guid, long>(this.HandleUserChanged), (object) installationID, (object) userID);
      }
      else
      {
        LightweightEntity lightweightEntity = InstallationManager.GetLightweightEntity(installationID, userID);
        if (lightweightEntity == null)
          return;
        // Find returns null when the installation has no root, and then there is nothing to rebuild.
        EntityTreeNodeViewModel currentRoot = this.Roots.Find((Predicate<EntityTreeNodeViewModel>) (r => r.InstallationID.Equals(installationID)));
        if (currentRoot == null)
          return;
        long id = currentRoot.ID;
        // Nothing happens while the user's branch is still the root. For example, a root with ID
        // 40 and branch 40 returns here, while branch 55 rebuilds the root on entity 55.
        if (lightweightEntity.GetBranchID() == id)
          return;
        // On the dispatcher thread both calls run at once and in this order, so the old root is
        // gone before the new one is added.
        this.InstallationRemoved(installationID);
        this.InstallationAdded(installationID);
      }
    }

    protected LightweightEntity GetRootOfTree(Guid installationID)
    {
      InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(installationID);
      // Two lookups are made: the current user's entity gives its branch ID, which is then
      // resolved to the branch entity used as the root.
      return installation.EntityAgent.GetLightweightEntity(installation.EntityAgent.GetLightweightEntity(installation.AuthAgent.CurrentUserID).GetBranchID());
    }

    protected override void InstallationAdded(Guid installationID)
    {
      if (!this.Dispatcher.CheckAccess())
      {
        this.Dispatcher.BeginInvoke((Delegate) new Action<Guid>(this.InstallationAdded), (object) installationID);
      }
      else
      {
        LightweightEntity rootEntity = this.GetRootOfTree(installationID);
        EntityTreeNodeViewModel evm = this.CreateEntityTreeNodeViewModel();
        evm.SuspendSort();
        // Roots load branch by branch with BottomUp visibility. Unlike the sitemap tree, no
        // SortNodesRecursive follows ResumeSort.
        evm.SetModel(rootEntity, TreeLoadingLogic.Branch, TreeVisibilityLogic.BottomUp);
        evm.IsExpanded = true;
        evm.ResumeSort();
        this.Roots.Add(evm);
      }
    }

    protected override void InstallationDisconnected(Guid installationID)
    {
      if (!this.Dispatcher.CheckAccess())
      {
        this.Dispatcher.BeginInvoke((Delegate) new Action<Guid>(this.InstallationDisconnected), (object) installationID);
      }
      else
      {
        foreach (EntityTreeNodeViewModel root in this.Roots)
        {
          // Every root of the installation is flagged, not just the first.
          if (root.InstallationID.Equals(installationID))
            root.SetDisconnected();
        }
      }
    }

    protected override void InstallationReconnected(Guid installationID)
    {
      if (!this.Dispatcher.CheckAccess())
      {
        this.Dispatcher.BeginInvoke((Delegate) new Action<Guid>(this.InstallationReconnected), (object) installationID);
      }
      else
      {
        foreach (EntityTreeNodeViewModel root in this.Roots)
        {
          if (root.InstallationID.Equals(installationID))
          {
            LightweightEntity lightweightEntity = this.GetRootOfTree(installationID);
            // The existing root node is reloaded in place, so it remains in Roots.
            root.SetModel(lightweightEntity, TreeLoadingLogic.Branch, TreeVisibilityLogic.BottomUp);
          }
        }
      }
    }

    protected override void InstallationRemoved(Guid installationID)
    {
      if (!this.Dispatcher.CheckAccess())
      {
        this.Dispatcher.BeginInvoke((Delegate) new Action<Guid>(this.InstallationRemoved), (object) installationID);
      }
      else
      {
        EntityTreeNodeViewModel treeNodeViewModel = (EntityTreeNodeViewModel) null;
        // Only the first root of the installation is removed and then disposed.
        foreach (EntityTreeNodeViewModel root in this.Roots)
        {
          if (root.InstallationID.Equals(installationID))
          {
            treeNodeViewModel = root;
            break;
          }
        }
        if (treeNodeViewModel == null)
          return;
        this.Roots.Remove(treeNodeViewModel);
        treeNodeViewModel.Dispose();
      }
    }
  }
}
