using System;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels;
using SolneDor.TextResources;

namespace SolneDor.Controls
{
    /// <summary>
    /// Asks the current user of an installation for the password (and second password); the dialog result is true only
    /// when the installation accepts them, which then stay readable for a following change.
    /// </summary>
    public partial class PasswordCheckView : DefaultWindowBase
    {
        private readonly PasswordCheckViewModel _viewModel = new PasswordCheckViewModel();

        public PasswordCheckView(Guid installationID)
        {
            InitializeComponent();
            _viewModel.SetInstallation(InstallationManager.GetInstance().GetInstallation(installationID));
            UserNameText.Text = _viewModel.UserName;
        }

        public string Password => _viewModel.Password;

        public string Password2 => _viewModel.Password2;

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
