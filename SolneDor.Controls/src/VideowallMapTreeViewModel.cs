/*
 * Builds a videowall map tree with a single expanded root set from the given entity, loaded by
 * branch with bottom-up visibility.
 */
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.TreeViews;



namespace SolneDor.Controls
{
    public class VideowallMapTreeViewModel : ExtendedEntityTreeViewModel
    {
        public VideowallMapTreeViewModel(LightweightEntity rootNode)
            : base()
        {
            EntityTreeNodeViewModel root = CreateEntityTreeNodeViewModel();
            root.SetModel(rootNode, TreeLoadingLogic.Branch, TreeVisibilityLogic.BOTTOM_UP);
            root.IsExpanded = true;
            this.Roots.Add(root);
        }
        /// <summary>
        /// Gives the root, created in the constructor, the node type that filters its children.
        /// </summary>
        protected override EntityTreeNodeViewModel CreateEntityTreeNodeViewModel()
        {
            return new VideowallMapTreeNodeViewModel();
        }
    }
}
