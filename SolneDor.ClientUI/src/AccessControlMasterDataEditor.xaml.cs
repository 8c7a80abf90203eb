using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.AccessControl;

namespace SolneDor.ClientUI
{
    /// <summary>
    /// The persons of the installation's access-control system (the Access control data menu command).
    /// </summary>
    public partial class AccessControlMasterDataEditor : DefaultWindowBase
    {
        public AccessControlMasterDataEditor()
        {
            InitializeComponent();
        }

        /// <summary>A password box can't be bound: what is typed goes to the view model the connection takes it from.</summary>
        private void PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (DataContext is AccessControlMasterDataEditorViewModel viewModel)
            {
                viewModel.Password = ((PasswordBox)sender).Password;
            }
        }
    }
}
