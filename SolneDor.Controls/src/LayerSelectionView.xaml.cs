/*
 * Code-behind for a dialog window whose OK and Cancel buttons report the user's choice to the
 * caller through DialogResult.
 */
using System.Windows;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaction logic for LayerSelectionView.xaml
    /// </summary>
    public partial class LayerSelectionView : DefaultWindowBase
    {
        public LayerSelectionView()
        {
            InitializeComponent();
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog, and ShowDialog then
            // returns this value.
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
