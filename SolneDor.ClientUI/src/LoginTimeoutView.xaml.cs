using System.Windows;
using SolneDor.Controls;

namespace SolneDor.ClientUI
{
    /// <summary>
    /// Shown when a login timed out: the user sets the timeout of the connection to the core server (a
    /// LoginTimeoutViewModel is its DataContext).
    /// </summary>
    public partial class LoginTimeoutView : DefaultWindowBase
    {
        public LoginTimeoutView()
        {
            InitializeComponent();
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
