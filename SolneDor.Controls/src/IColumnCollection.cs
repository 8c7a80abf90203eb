using System;
using System.Collections.Generic;
using SolneDor.Controls.Helpers;

namespace SolneDor.Controls
{
    /// <summary>
    /// The columns a DynamicGridView shows: the visible ones in order, moves made in the grid, and a
    /// notice (id, index, removed) when a column is shown or hidden.
    /// </summary>
    public interface IColumnCollection
    {
        IEnumerable<GridViewColumnInfo> GetVisibleColumns();

        void MoveColumn(int oldStartingIndex, int newStartingIndex);

        event Action<int, int, bool> ColumnsVisibilityChanged;

        bool TryGetColumnInfo(int id, out GridViewColumnInfo columnInfo);
    }
}
