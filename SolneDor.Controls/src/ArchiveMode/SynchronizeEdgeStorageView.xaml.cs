/*
 * Dialog window that adds shared style resources before loading its XAML layout and sets a true
 * dialog result when OK is clicked.
 */
using System.Windows;

namespace SolneDor.Controls.ArchiveMode
{
    public partial class SynchronizeEdgeStorageView : DefaultWindowBase
    {
        public SynchronizeEdgeStorageView()
        {
            Resources.AddStyleResources();
            InitializeComponent();
        }

        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
