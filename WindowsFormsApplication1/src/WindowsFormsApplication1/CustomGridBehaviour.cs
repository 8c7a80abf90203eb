/*
 * Grid behavior that records which rows the latest mouse press acted on: all selected rows when
 * Ctrl or Shift is held, otherwise only the current row.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace WindowsFormsApplication1
{
    class CustomGridBehaviour : BaseGridBehavior
    {
        private List<GridViewRowInfo> selectedRows = new List<GridViewRowInfo>();
        public List<GridViewRowInfo> SelectedRows
        {
            get { return selectedRows; }
        }
        public override bool OnMouseDown(MouseEventArgs e)
        {
            // Cleared on every press, so the list never mixes rows from earlier clicks.
            selectedRows.Clear();
            // Base handling runs first so SelectedRows and CurrentRow already reflect this click.
            bool result = base.OnMouseDown(e);
            if ((Control.ModifierKeys & Keys.Control) == Keys.Control ||
            (Control.ModifierKeys & Keys.Shift) == Keys.Shift)
            {
                selectedRows.AddRange(this.GridControl.SelectedRows);
            }
            else
            {
                selectedRows.Add(this.GridControl.CurrentRow);
            }
            return result;
        }
    }
}
