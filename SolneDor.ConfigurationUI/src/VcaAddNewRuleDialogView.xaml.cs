using System.Windows;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The dialog that names and types a new analytics rule, on a VcaAddNewRuleDialogViewModel.
    /// </summary>
    public partial class VcaAddNewRuleDialogView : Window
    {
        public VcaAddNewRuleDialogView()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
