using System.ComponentModel;
using System.Windows;
using SolneDor.Controls;
using SolneDor.ClientUI.ViewModels;
namespace SolneDor.ClientUI
{
    /// <summary>
    /// The program, the current user and the installation (the Program menu command).
    /// </summary>
    public partial class ProgramWindow : DefaultWindowBase
    {
        public ProgramWindow()
        {
            InitializeComponent();
            // The view model's OK and Cancel commands set its DialogResult, which closes the dialog.
            DataContextChanged += (sender, e) =>
            {
                if (e.NewValue is ProgramViewModel viewModel)
                {
                    DependencyPropertyDescriptor.FromProperty(ProgramViewModel.DialogResultProperty, typeof(ProgramViewModel))
                        .AddValueChanged(viewModel, (o, a) => DialogResult = viewModel.DialogResult);
                }
            };
        }
    }
}
