/*
 * Tree view model for videowalls that builds its nodes with the videowall filter. A click also
 * brings the chosen layout to the front.
 */
namespace SolneDor.Controls {
    using SolneDor.Base;
    using SolneDor.BusinessLogic;

    public class VideowallsTreeViewModel : UserEntityTreeViewModel {

        protected override EntityTreeNodeViewModel CreateEntityTreeNodeViewModel() {
            return new VideowallsTreeNodeViewModel();
        }

        /// <summary>
        /// Base click handling runs first, so SelectedEntry reflects the item that was clicked.
        /// </summary>
        protected override void OnMouseClick() {
            base.OnMouseClick();
            EntityTreeNodeViewModel entity = this.SelectedEntry;

            if (entity != null) {
                // The layer is identified by the pair of installation ID and entity ID, not by the
                // entity ID alone.
                VideowallDispatcherViewModel.BringToFrontVideowallLayoutLayer(entity.InstallationID, entity.ID);
            }
        }
    }
}
