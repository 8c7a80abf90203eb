using System.ComponentModel;
using System.Windows;
using SolneDor.Controls;
using SolneDor.ClientUI.ViewModels;
namespace SolneDor.ClientUI
{
    /// <summary>
    /// The installation's information (the System menu command).
    /// </summary>
    public partial class SystemWindow : DefaultWindowBase
    {
        public SystemWindow()
        {
            InitializeComponent();
            // The view model's OK and Cancel commands set its DialogResult, which closes the dialog.
            DataContextChanged += (sender, e) =>
            {
                if (e.NewValue is SystemViewModel viewModel)
                {
                    DependencyPropertyDescriptor.FromProperty(SystemViewModel.DialogResultProperty, typeof(SystemViewModel))
                        .AddValueChanged(viewModel, (o, a) => DialogResult = viewModel.DialogResult);
                }
            };
        }
    }
}
