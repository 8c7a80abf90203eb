using System.Windows;
using SolneDor.Base;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels;
using SolneDor.TextResources;

namespace SolneDor.ClientUI
{
    /// <summary>
    /// Takes the current user's new password (and second password, where the user has one), each twice, and sets it
    /// through the view model; the dialog result is true once the installation took it.
    /// </summary>
    public partial class PasswordChangeView : DefaultWindowBase
    {
        private readonly PasswordChangeViewModel _viewModel;

        public PasswordChangeView(PasswordChangeViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            DataContext = viewModel;
            Password2Panel.Visibility = viewModel.UsePassword2 ? Visibility.Visible : Visibility.Collapsed;
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            if (PasswordBox.Password != PasswordRepeatBox.Password
                || (_viewModel.UsePassword2 && Password2Box.Password != Password2RepeatBox.Password))
            {
                VmsDialogs.ShowWarning(Resource1.Common_PasswordsNotEqual, string.Empty, Error.Unknown);
                return;
            }

            _viewModel.Password = PasswordBox.Password;
            _viewModel.PasswordRepeat = PasswordRepeatBox.Password;
            _viewModel.Password2 = Password2Box.Password;
            _viewModel.Password2Repeat = Password2RepeatBox.Password;
            Error error = _viewModel.ChangePassword();
            if (error == Error.OK)
            {
                DialogResult = true;
            }
            else
            {
                VmsDialogs.ShowError(this, string.Empty, string.Empty, error);
            }
        }
    }
}
