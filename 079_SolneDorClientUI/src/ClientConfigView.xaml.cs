using System.ComponentModel;
using System.Windows;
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
    }
}
