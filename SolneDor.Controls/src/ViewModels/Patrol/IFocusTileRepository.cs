using System.Collections.Generic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels.Layers;

namespace SolneDor.Controls.ViewModels.Patrol
{
    // Stores all focus tiles, sorted by installation ID
    public interface IFocusTileRepository
    {
        /// <summary>
        /// Each tuple pairs the layer with the grid element shown in the focus tile.
        /// </summary>
        IEnumerable<System.Tuple<IGridLayerViewModel, GridElement>> GetVisibleFocusTiles();
    }
}
