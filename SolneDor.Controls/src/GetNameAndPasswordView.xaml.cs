using System.Windows;

namespace SolneDor.Controls
{
    /// <summary>
    /// Asks for the name and the password, twice, of a new user (GetNameAndPasswordViewModel); a password box can't be
    /// bound, so its text is handed to the view model as it changes.
    /// </summary>
    public partial class GetNameAndPasswordView : Window
    {
        public GetNameAndPasswordView()
        {
            InitializeComponent();
        }

        private void PasswordInput_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (DataContext is GetNameAndPasswordViewModel viewModel)
            {
                viewModel.Password = PasswordInput.Password;
                viewModel.PasswordRepeated = PasswordRepeatedInput.Password;
            }
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
