/*
 * GridControl subclass whose showing-editor handler lets row objects decide about editing. When
 * raised by a TableView and the row implements IShowingEditorHandler, the event args go to that
 * row, which can change them.
 */
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.Native;
using System.Windows;

namespace SolneDor.Controls.GridControl
{
    /// <summary>
    /// Interaction logic for SimpleGridControl.xaml
    /// </summary>
    public partial class SimpleGridControl : DevExpress.Xpf.Grid.GridControl
    {
        public SimpleGridControl()
        {
            InitializeComponent();
        }

        public SimpleGridControl(IDataControlOriginationElement item)
            : base(item)
        { }

        private void GridViewBase_OnShowingEditor(object sender, ShowingEditorEventArgs e)
        {
            if (sender is TableView)
            {
                if (e.Row is IShowingEditorHandler handlerRow)
                {
                    handlerRow.OnShowingEditor(e);
                }
            }
        }
    }
}
