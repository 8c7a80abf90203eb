using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels;
namespace SolneDor.ClientUI
{
    /// <summary>
    /// The settings of this client (the Client configuration menu command).
    /// </summary>
    public partial class ClientConfigView : DefaultWindowBase
    {
        public ClientConfigView()
        {
            InitializeComponent();
            // The view model's OK and Cancel commands set its DialogResult, which closes the dialog.
            DataContextChanged += (sender, e) =>
            {
                if (e.NewValue is ClientConfigViewModel viewModel)
                {
                    DependencyPropertyDescriptor.FromProperty(ClientConfigViewModel.DialogResultProperty, typeof(ClientConfigViewModel))
                        .AddValueChanged(viewModel, (o, a) => DialogResult = viewModel.DialogResult);
                }
            };
        }

        /// <summary>
        /// A password box can't be bound: it shows the display agent's stored password.
        /// </summary>
        private void DisplayAgentPassword_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ((PasswordBox)sender).Password = (e.NewValue as ClientConfigViewModel)?.DisplayAgentLoginPassword ?? string.Empty;
        }

        /// <summary>
        /// The password typed is the display agent's, which OK stores.
        /// </summary>
        private void DisplayAgentPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (DataContext is ClientConfigViewModel viewModel)
            {
                viewModel.DisplayAgentLoginPassword = ((PasswordBox)sender).Password;
            }
        }
    }
}
