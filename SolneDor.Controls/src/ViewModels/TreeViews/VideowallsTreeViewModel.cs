using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.TreeViews;
using SolneDor.Base;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    /// <summary>
    /// View model for a node in the tree of videowalls.
    /// </summary>
    public class VideowallsTreeNodeViewModel : EntityTreeNodeViewModel
    {
        /// <summary>
        /// Create a sub node for the current node.
        /// </summary>
        /// <returns>The <see cref="VideowallsTreeNodeViewModel"/> sub node</returns>
        protected override EntityTreeNodeViewModel CreateNewTreeNodeViewModel()
        {
            return new VideowallsTreeNodeViewModel();
        }

        /// <summary>
        /// Check if the given node <paramref name="entity"/> is visible.
        /// </summary>
        /// <param name="requester">The node requesting the check</param>
        /// <param name="entity">The <see cref="LightweightEntity"/> to check for</param>
        /// <returns><c>true</c> if the <paramref name="entity"/> is visible, false otherwise</returns>
        protected override bool CheckVisibility(EntityTreeNodeViewModel requester, LightweightEntity entity)
        {
            // A null entity is hidden, unlike the activity and branch trees, where a null entity
            // is visible.
            if (entity == null)
            {
                return false; // we are not insterested in children with no parent
            }

            // Only video wall maps and their subtypes that the current user may see are shown.
            return entity.IsEqualOrSubtypeOf(EntityType.VideowallMap) && entity.CurrentUserHasRight(RightType.Show);
        }
    }

    /// <summary>
    /// View model for the videowalls tree.
    /// </summary>
    public class VideowallsTreeViewModel : UserEntityTreeViewModel
    {
        /// <summary>
        /// The flag passed as false is handed to the base tree unchanged.
        /// </summary>
        public VideowallsTreeViewModel()
            : base(false)
        {

        }

        /// <summary>
        /// Creates a root node for this tree
        /// </summary>
        /// <returns>The <see cref="VideowallsTreeNodeViewModel"/> root node</returns>
        protected override EntityTreeNodeViewModel CreateEntityTreeNodeViewModel()
        {
            return new VideowallsTreeNodeViewModel();
        }

        /// <inheritdoc/>
        protected override void OnMouseClick()
        {
            // The base handling runs first, and only then is the layout layer of the selected wall
            // brought to the front.
            base.OnMouseClick();
            var viewModel = SelectedEntry;
            if (viewModel != null)
            {
                // The layer is identified by installation and entity ID, because IDs alone can
                // repeat across installations.
                VideowallDispatcherViewModel.BringToFrontVideowallLayoutLayer(viewModel.InstallationID, viewModel.ID);
            }
        }
    }
}
