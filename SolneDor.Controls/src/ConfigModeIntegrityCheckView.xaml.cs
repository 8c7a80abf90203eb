/*
 * Code-behind for a window whose OK button closes it through the inherited virtual CloseWindow, so
 * a subclass override of CloseWindow also applies to OK.
 */
namespace SolneDor.Controls
{
    using System.Windows;

    /// <summary>
    /// Interaction logic for ConfigModeIntegrityCheckView.xaml
    /// </summary>
    public partial class ConfigModeIntegrityCheckView : DefaultWindowBase
    {
        public ConfigModeIntegrityCheckView()
        {
            this.InitializeComponent();
        }

        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            this.CloseWindow();
        }
    }
}
