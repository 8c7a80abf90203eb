using System;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels;
using SolneDor.TextResources;

namespace SolneDor.ClientUI
{
    /// <summary>
    /// Asks the current user of an installation for the password before the client logs off or closes, where the user's
    /// profile wants that; the dialog result is true only for the right password.
    /// </summary>
    public partial class EnterPasswordForConfirmationWindow : DefaultWindowBase
    {
        private readonly PasswordCheckViewModel _viewModel = new PasswordCheckViewModel();

        public EnterPasswordForConfirmationWindow(Guid installationID)
        {
            InitializeComponent();
            _viewModel.SetInstallation(InstallationManager.GetInstance().GetInstallation(installationID));
            UserNameText.Text = _viewModel.UserName;
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.Password = PasswordBox.Password;
            _viewModel.Password2 = Password2Box.Password;
            if (_viewModel.CheckPassword() == Error.OK)
            {
                DialogResult = true;
            }
            else
            {
                VmsDialogs.ShowError(this, Resource1.Auth_Wrong_Description);
            }
        }
    }
}
