using System;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels;

namespace SolneDor.ClientUI
{
    /// <summary>
    /// The write protections of the recordings of the cameras in a branch (the Write protection menu command).
    /// </summary>
    public partial class WriteProtectionWindow : DefaultWindowBase
    {
        private readonly WriteProtectionViewModel _viewModel;

        public WriteProtectionWindow(Guid installationID, long branchID)
        {
            InitializeComponent();
            _viewModel = new WriteProtectionViewModel(new DefaultDispatcherWrapper(), installationID, branchID,
                (message, error) => VmsDialogs.ShowError(this, message, string.Empty, error));
            DataContext = _viewModel;
        }

        private void ButtonQuery_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.Query();
        }

        private void ButtonRemove_Click(object sender, RoutedEventArgs e)
        {
            if (ResultList.SelectedItem is WriteProtection writeProtection)
            {
                _viewModel.RemoveWriteProtection(writeProtection);
            }
        }
    }
}
