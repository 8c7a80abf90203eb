using System.Windows;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels;

namespace SolneDor.ClientUI
{
    /// <summary>
    /// Asks for the password of an installation's backup, twice; it closes with true once the view model accepts them.
    /// </summary>
    public partial class SetBackupPasswordWindow : DefaultWindowBase
    {
        private readonly SetBackupPasswordViewModel _viewModel;

        public SetBackupPasswordWindow(SetBackupPasswordViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            DataContext = viewModel;
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.Password = PasswordBox.Password;
            _viewModel.PasswordRepeat = PasswordRepeatBox.Password;
            if (_viewModel.CheckInput())
            {
                DialogResult = true;
            }
        }
    }
}
