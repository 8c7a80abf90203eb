/*
 * Builds a patrol tree with one expanded root for the given entity, loaded with all logic and
 * marked visible. Node creation is overridden so the root uses PatrolTreeNodeViewModel, and
 * through that class its children do too.
 */
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.TreeViews;
using System.Linq;

namespace SolneDor.ConfigurationUI
{
  public class PatrolTreeViewModel : ExtendedEntityTreeViewModel
  {
    #region Constructors

    public PatrolTreeViewModel(LightweightEntity rootNode)
      : base()
    {
      EntityTreeNodeViewModel node = CreateEntityTreeNodeViewModel();
      node.SetModel(rootNode, TreeLoadingLogic.All, TreeVisibilityLogic.Visible);
      node.IsExpanded = true;
      Roots.Add(node);
    }

    #endregion

    #region EntityTreeViewModel Methods

    protected override EntityTreeNodeViewModel CreateEntityTreeNodeViewModel()
    {
      return new PatrolTreeNodeViewModel();
    }

    #endregion
  }
}
