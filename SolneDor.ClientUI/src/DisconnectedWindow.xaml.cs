using System.Windows;
using SolneDor.Controls;

namespace SolneDor.ClientUI
{
    /// <summary>
    /// Shown while the only installation is disconnected; DisconnectedWindowHandler closes it with true once the
    /// installation is connected again.
    /// </summary>
    public partial class DisconnectedWindow : DefaultWindowBase
    {
        public DisconnectedWindow()
        {
            InitializeComponent();
        }

        private void ButtonQuit_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
