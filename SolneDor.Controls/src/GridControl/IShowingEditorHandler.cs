using DevExpress.Xpf.Grid;

namespace SolneDor.Controls.GridControl
{
    /// <summary>
    /// A row of a SimpleGridControl table that is asked before one of its cell editors opens, and can cancel it.
    /// </summary>
    public interface IShowingEditorHandler
    {
        void OnShowingEditor(ShowingEditorEventArgs e);
    }
}
