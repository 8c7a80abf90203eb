/*
 * Lazily yields the grid's visible rows in display order, mapping each visible index to a row
 * handle and then to its row object.
 */
using System.Collections.Generic;
using DevExpress.Xpf.Grid;

namespace SolneDor.Controls.GridControl
{
    public class VisibleRowsProvider<T> where T : class
    {
        private readonly DevExpress.Xpf.Grid.GridControl _control;
        public VisibleRowsProvider(DevExpress.Xpf.Grid.GridControl control)
        {
            _control = control;
        }

        public IEnumerable<T> Get()
        {
            // Runs only when enumerated and reads VisibleRowCount each pass; rows whose object is
            // null or not a T are skipped.
            for (var visibleIndex = 0; visibleIndex < _control.VisibleRowCount; visibleIndex++)
            {
                var rowHandle = _control.GetRowHandleByVisibleIndex(visibleIndex);

                if (_control.GetRow(rowHandle) is T row)
                {
                    yield return row;
                }
            }
        }
    }

}
