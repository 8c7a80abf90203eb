using System;
using System.Windows.Forms;

namespace SolneDor.UpdateServer.Extensions
{
  /// <summary>
  /// Provides extensions for <see cref="TreeView"/>.
  /// </summary>
  public static class TreeViewExtensions
  {
    /// <summary>
    /// Updates the specified <see cref="TreeView"/> with animation.
    /// </summary>
    /// <param name="treeView">The tree view.</param>
    /// <param name="action">The action, that should be executed in the animation.</param>
    public static void UpdateTreeViewAnimation(this TreeView treeView, Action action)
    {
      // Suspends redrawing so all node changes made by the action appear in one repaint.
      treeView.BeginUpdate();

      // A null action is skipped, so the call only pairs BeginUpdate with EndUpdate.
      action?.Invoke();

      treeView.EndUpdate();
    }
  }
}
