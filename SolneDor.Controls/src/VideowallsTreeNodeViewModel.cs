/*
 * Tree node for the videowalls tree that decides which entities appear. Container types are always
 * visible, and videowall layouts are shown only when they are enabled and viewable.
 */
namespace SolneDor.Controls {
    using SolneDor.Base;
    using SolneDor.BusinessLogic;

    public class VideowallsTreeNodeViewModel : EntityTreeNodeViewModel {

        public VideowallsTreeNodeViewModel() : base() {
        }

        /// <summary>
        /// Child nodes are created as this same type, so the visibility rule applies at every depth
        /// of the tree.
        /// </summary>
        protected override EntityTreeNodeViewModel CreateNewTreeNodeViewModel() {
            return new VideowallsTreeNodeViewModel();
        }

        protected override bool CheckVisibility(EntityTreeNodeViewModel requester, LightweightEntity entity) {
            if (entity == null) {
                return false;
            }
            // The two container types are shown before the enabled and rights checks, so they stay
            // visible even when disabled.
            if(entity.Type == EntityType.VIDEOWALLS) { return true; }
            if(entity.Type == EntityType.VIDEOWALL_LAYOUTS) { return true; }
            if (!entity.InheritedEnabled) {
                return false;
            }          
            // This also accepts subtypes of VIDEOWALL_LAYOUT, and it requires the current user's
            // VIEW right.
            return entity.IsEqualOrSubtypeOf(EntityType.VIDEOWALL_LAYOUT) && entity.CurrentUserHasRight(RightType.VIEW);
        }
    }
}
