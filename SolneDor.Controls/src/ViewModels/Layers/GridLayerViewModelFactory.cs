/*
 * Concrete factory that pairs GridLayerViewModel with GridLayerView. The constructor fills missing
 * dependencies with defaults, and every view model it creates shares the resulting grid object
 * view model factory. Both Create overloads forward their arguments unchanged and pass null as the
 * final constructor argument.
 */
namespace SolneDor.Controls.ViewModels.Layers
{
    #region Usings...

    using System.Windows.Controls;
    using GridObjects;
    using GridObject;
    using Media.GridObjects;
    using Archive;
    #endregion

    public class GridLayerViewModelFactory : BaseGridLayerViewModelFactory<GridLayerViewModel>
    {
        private readonly IGridObjectViewModelFactory _gridObjectViewModelFactory;

        /// <summary>
        /// A supplied camera factory is used only to build the default GridObjectViewModelFactory.
        /// When gridObjectViewModelFactory is given, the camera factory has no effect.
        /// </summary>
        public GridLayerViewModelFactory(IGridObjectViewModelFactory gridObjectViewModelFactory = null , ICameraGridObjectFactory cameraGridObjectFactory = null)
        {
            if (cameraGridObjectFactory == null)
            {
                cameraGridObjectFactory = new CameraGridObjectFactory();
            }
            if (gridObjectViewModelFactory == null)
            {
                // The order matters here, because the default view model factory needs the camera
                // factory resolved above.
                gridObjectViewModelFactory = new GridObjectViewModelFactory(cameraGridObjectFactory);
            }
            _gridObjectViewModelFactory = gridObjectViewModelFactory;

        }
        protected override UserControl CreateView()
        {
            return new GridLayerView();
        }

        protected override GridLayerViewModel Create(GridLayer gridLayerObject, IGridObjectManager gridObjectManager, bool configMode, bool suppressPlay, bool canBeLazy)
        {
            return new GridLayerViewModel(gridLayerObject, gridObjectManager, configMode, suppressPlay, canBeLazy, _gridObjectViewModelFactory, null);
        }

        protected override GridLayerViewModel Create(GridLayer gridLayerObject, IGridObjectManager gridObjectManager, System.DateTime mediaTime, float speed)
        {
            return new GridLayerViewModel(gridLayerObject, gridObjectManager, mediaTime, speed, _gridObjectViewModelFactory, null);
        }
    }
}
