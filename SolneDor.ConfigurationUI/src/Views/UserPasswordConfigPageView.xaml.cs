using System.Windows;
using System.Windows.Controls;
using SolneDor.ConfigurationUI.ViewModels.User;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The page ConfigPageFactory shows for its view model (the DataContext).
    /// </summary>
    public partial class UserPasswordConfigPageView : UserControl
    {
        public UserPasswordConfigPageView()
        {
            InitializeComponent();
        }

        private UserPasswordConfigPageViewModel ViewModel => (UserPasswordConfigPageViewModel)DataContext;

        // A password box can't be bound: its text goes to the view model as it is typed.
        private void Password_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ViewModel.Password = PasswordInput.Password;
        }

        private void PasswordRepeat_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ViewModel.PasswordRepeat = PasswordRepeatInput.Password;
        }

        private void Password2_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ViewModel.Password2 = Password2Input.Password;
        }

        private void Password2Repeat_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ViewModel.Password2Repeat = Password2RepeatInput.Password;
        }
    }
}
