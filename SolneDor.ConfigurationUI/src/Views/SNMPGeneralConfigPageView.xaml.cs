using System.Windows;
using System.Windows.Controls;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The page ConfigPageFactory shows for its view model (the DataContext).
    /// </summary>
    public partial class SNMPGeneralConfigPageView : UserControl
    {
        public SNMPGeneralConfigPageView()
        {
            InitializeComponent();
        }

        private SNMPGeneralConfigPageViewModel ViewModel => (SNMPGeneralConfigPageViewModel)DataContext;

        // A password box can't be bound: its text goes to the view model as it is typed. Untouched, a box leaves the
        // stored password as it is.
        private void AuthenticationPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ViewModel.AuthenticationPassword = AuthenticationPasswordInput.Password;
        }

        private void EncryptionPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ViewModel.EncryptionPassword = EncryptionPasswordInput.Password;
        }
    }
}
