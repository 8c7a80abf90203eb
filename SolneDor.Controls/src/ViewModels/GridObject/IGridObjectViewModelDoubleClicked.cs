/*
 * Double-click data of a grid object: surrounding layer, whether closeable, whether double-click
 * is disabled.
 */
using SolneDor.Controls.ViewModels.Layers;

namespace SolneDor.Controls.ViewModels.GridObject
{
    public interface IGridObjectViewModelDoubleClicked
    {
        IGridLayerViewModel SurroundingGridLayer { get; }

        bool IsCloseable { get; }

        bool DisableDoubleClick { get; }
    }
}
