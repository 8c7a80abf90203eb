using System.Windows;
using System.Windows.Controls;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The page ConfigPageFactory shows for its view model (the DataContext).
    /// </summary>
    public partial class ArchiveGeneralConfigPageView : UserControl
    {
        public ArchiveGeneralConfigPageView()
        {
            InitializeComponent();
        }

        private ArchiveGeneralConfigPageViewModel ViewModel => (ArchiveGeneralConfigPageViewModel)DataContext;

        // A password box can't be bound: its text goes to the view model as it is typed.
        private void Password_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ViewModel.Password = PasswordInput.Password;
        }

        /// <summary>
        /// The page checks the password entered and clears it, so the box is emptied after the check.
        /// </summary>
        private void CheckPassword_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.CheckPassword.Execute(null);
            PasswordInput.Clear();
        }
    }
}
