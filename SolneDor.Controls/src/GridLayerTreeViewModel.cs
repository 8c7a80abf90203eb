/*
 * Builds a tree with a single expanded root for the given entity, loaded by branch and with
 * bottom-up visibility, whose nodes follow the grid layer visibility rules.
 */
using SolneDor.Base;
using SolneDor.Controls.ViewModels.TreeViews;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls
{
    public class GridLayerTreeViewModel : ExtendedEntityTreeViewModel
    {
        public GridLayerTreeViewModel(LightweightEntity rootNode)
            : base()
        {
            var rootNodeViewModel = CreateEntityTreeNodeViewModel();
            rootNodeViewModel.SetModel(rootNode, TreeLoadingLogic.Branch,
                                       TreeVisibilityLogic.BottomUp);
            rootNodeViewModel.IsExpanded = true;
            Roots.Add(rootNodeViewModel);
        }

        /// <summary>
        /// Overriding this makes the root created in the constructor a GridLayerTreeNodeViewModel,
        /// and that node creates its children as the same type.
        /// </summary>
        protected override EntityTreeNodeViewModel CreateEntityTreeNodeViewModel()
        {
            return new GridLayerTreeNodeViewModel();
        }
    }
}
