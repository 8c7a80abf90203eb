/*
 * Builds a patrol tree with one root: the constructor creates the root through the overridden
 * factory, binds it to rootNode with tree loading and visibility settings, expands it and adds it
 * to Roots.
 */
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.TreeViews;

namespace SolneDor.ConfigurationUI.ViewModels.Patrol
{
    public class PatrolTreeViewModel : SolneDor.Controls.ExtendedEntityTreeViewModel
    {
        public PatrolTreeViewModel(LightweightEntity rootNode)
        {
            var tmpRoot = CreateEntityTreeNodeViewModel();
            tmpRoot.SetModel(rootNode,
                TreeLoadingLogic.TreeVisibility,
                TreeVisibilityLogic.TreeVisibility);
            tmpRoot.IsExpanded = true;
            Roots.Add(tmpRoot);
        }

        /// <summary>
        /// instantiates new EntityTreeNodeViewModel
        /// </summary>
        protected override EntityTreeNodeViewModel CreateEntityTreeNodeViewModel()
        {
            // Makes each node from this factory a PatrolTreeNodeViewModel, so the root uses the
            // patrol visibility filter.
            return new PatrolTreeNodeViewModel();
        }
    }
}
