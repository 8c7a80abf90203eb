/*
 * Supplies the concrete view model and view for grid layers. Each Create overload builds a
 * GridLayerViewModel with the matching constructor, and CreateView returns a new GridLayerView on
 * every call. Every layer built here shares one grid object view model factory, either injected or
 * created by default.
 */
using System;
using System.Windows.Controls;
using SolneDor.BusinessLogic;
using SolneDor.Controls.Archive;
using SolneDor.Controls.ViewModels.GridObject;
using SolneDor.Media;
using SolneDor.Media.GridObjects;

namespace SolneDor.Controls
{
    public class GridLayerViewModelFactory : BaseGridLayerViewModelFactory<GridLayerViewModel>
    {
        private readonly IGridObjectViewModelFactory _gridObjectViewModelFactory;

        public GridLayerViewModelFactory(IGridObjectViewModelFactory gridObjectViewModelFactory = null,
            ICameraGridObjectFactory cameraGridObjectFactory = null)
        {
            // The camera grid object factory is used only when no grid object view model factory
            // is given. When one is injected, the camera factory argument has no effect.
            cameraGridObjectFactory = cameraGridObjectFactory == null ? new CameraGridObjectFactory() : cameraGridObjectFactory;
            if (gridObjectViewModelFactory == null)
                gridObjectViewModelFactory = new GridObjectViewModelFactory(cameraGridObjectFactory);
            this._gridObjectViewModelFactory = gridObjectViewModelFactory;
        }

        protected override UserControl CreateView()
        {
            return new GridLayerView();
        }

        protected override GridLayerViewModel Create(GridLayer gridLayerObject, IGridObjectManager gridObjectManager, bool configMode, bool suppressPlay, bool canBeLazy)
        {
            return new GridLayerViewModel(gridLayerObject, gridObjectManager, configMode, suppressPlay, canBeLazy, _gridObjectViewModelFactory);
        }

        protected override GridLayerViewModel Create(GridLayer gridLayerObject, IGridObjectManager gridObjectManager, DateTime mediaTime, float speed)
        {
            return new GridLayerViewModel(gridLayerObject, gridObjectManager, mediaTime, speed, _gridObjectViewModelFactory);
        }

        protected override GridLayerViewModel Create(GridLayer gridLayerObject, IGridObjectManager gridObjectManager, Sequence sequence)
        {
            return new GridLayerViewModel(gridLayerObject, gridObjectManager, sequence, _gridObjectViewModelFactory);
        }
    }
}
