/*
 * Decides what a double click on a tile does, using state read from the view model and three
 * actions supplied by the caller.
 */
using System;

namespace SolneDor.Controls.ViewModels.GridObject
{
    public class GridObjectViewModelDoubleClickHandler
    {
        private readonly IGridObjectViewModelDoubleClicked _viewModel;
        private readonly Action _sendToFocusTile;
        private readonly Action _removeFromLayer;
        private readonly Action _showIn1X1Layer;

        public GridObjectViewModelDoubleClickHandler(
            IGridObjectViewModelDoubleClicked viewModel,
            Action sendToFocusTile, Action removeFromLayer, Action showIn1X1Layer)
        {
            _viewModel = viewModel;
            _sendToFocusTile = sendToFocusTile;
            _removeFromLayer = removeFromLayer;
            _showIn1X1Layer = showIn1X1Layer;
        }

        /// <summary>
        /// Checks run in order. If double click is disabled or there is no surrounding layer,
        /// nothing happens. If the layer has focus tile elements, the tile goes to the focus tile.
        /// Otherwise a closeable tile in a 1x1 layer is removed, and any other tile, including a
        /// non-closeable one already in a 1x1 layer, is shown in a 1x1 layer.
        /// </summary>
        public void OnDoubleClicked()
        {
            if (_viewModel.DisableDoubleClick)
                return;

            if (_viewModel.SurroundingGridLayer == null)
                return;

            if (_viewModel.SurroundingGridLayer.GridLayerEntity.FocusTileGridElements.Count > 0)
            {
                _sendToFocusTile();
                return;
            }

            if (_viewModel.SurroundingGridLayer.Is1x1Layer && _viewModel.IsCloseable)
            {
                _removeFromLayer();
            }
            else
            {
                _showIn1X1Layer();
            }
        }
    }
}
