/*
 * Provides a map entity tree whose nodes filter entities through an optional
 * IEntityVisibilityCheck. MapTreeViewModel creates its root through its factory override, loads
 * the given root as a branch with bottom-up visibility, and expands it. Each node hands the same
 * check to the child nodes it creates, so the whole tree shares one filter.
 */
using SolneDor.BusinessLogic;
using SolneDor.Controls.Helpers;
using SolneDor.Controls.ViewModels.TreeViews;

namespace SolneDor.Controls.ViewModels.Map
{
    public class MapTreeNodeViewModel
       : ExtendedEntityTreeNodeViewModel
    {
        private readonly IEntityVisibilityCheck _visibilityCheck; 

        public MapTreeNodeViewModel(IEntityVisibilityCheck visibilityCheck)
        {
            _visibilityCheck = visibilityCheck;
        }

        protected override EntityTreeNodeViewModel CreateNewTreeNodeViewModel()
        {
            return new MapTreeNodeViewModel(_visibilityCheck);
        }

        protected override bool CheckVisibility(EntityTreeNodeViewModel requester, LightweightEntity entity)
        {
            // A null entity counts as visible rather than being passed to the check; without a check every entity shows.
            if (entity == null || _visibilityCheck == null) return true;

            return _visibilityCheck.IsVisible(entity);
        }

        /// <summary>
        /// Exposes the node's filter publicly, passing null as the requester because
        /// CheckVisibility here does not use it.
        /// </summary>
        public bool IsEntityVisible(LightweightEntity entity)
        {
            return CheckVisibility(null, entity);
        }
    }

    public class MapTreeViewModel : ExtendedEntityTreeViewModel
    {
        private readonly IEntityVisibilityCheck _visibilityCheck;

        /// <summary>The whole branch, unfiltered.</summary>
        public MapTreeViewModel(LightweightEntity rootNode) : this(rootNode, null)
        {
        }

        /// <summary>
        /// visibilityCheck may be null, in which case every entity is visible.
        /// </summary>
        public MapTreeViewModel(LightweightEntity rootNode, IEntityVisibilityCheck visibilityCheck)
        {
            // This must be assigned before the factory call below, because
            // CreateEntityTreeNodeViewModel reads it.
            _visibilityCheck = visibilityCheck;

            EntityTreeNodeViewModel rootNodeViewModel = CreateEntityTreeNodeViewModel();

            rootNodeViewModel.SetModel(rootNode, TreeLoadingLogic.Branch, TreeVisibilityLogic.BOTTOM_UP);
            rootNodeViewModel.IsExpanded = true;

            Roots.Add(rootNodeViewModel);
        }

        protected sealed override EntityTreeNodeViewModel CreateEntityTreeNodeViewModel()
        {
            return new MapTreeNodeViewModel(_visibilityCheck);
        }
    }
}
