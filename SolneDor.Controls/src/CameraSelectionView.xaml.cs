/*
 * Code-behind for a selection dialog whose OK and Cancel buttons set DialogResult to true or
 * false. In WPF this closes a window shown with ShowDialog and returns that value to the caller.
 */
namespace SolneDor.Controls
{
    using System.Windows;

    using SolneDor.Base;
    using SolneDor.Controls.ViewModels;

    /// <summary>
    /// Interaction logic for CameraSelectionView.xaml
    /// </summary>
    public partial class CameraSelectionView : DefaultWindowBase
    {
        public CameraSelectionView()
        {
            this.InitializeComponent();
        }

        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
