/*
 * Code-behind for the report print dialog: Print closes the window only after a successful print
 * through its data context, while Cancel closes it unconditionally.
 */
using SolneDor.ClientUI.ViewModels.ManualReferenceComparison;
using SolneDor.Controls;

namespace SolneDor.ClientUI.ManualReferenceComparison {
    /// <summary>
    /// Interaction logic for PrintReportView.xaml
    /// </summary>
    public partial class PrintReportView : DefaultWindowBase {
        public PrintReportView() {
            InitializeComponent();
        }

        private void ButtonPrint_Click(object sender, System.Windows.RoutedEventArgs e) {
            // A data context that is not a PrintReportViewModel, or a PrintReport that returns
            // false, leaves the dialog open so the user can retry or cancel.
            if (!(DataContext is PrintReportViewModel viewModel) || !viewModel.PrintReport()) return;

            Close();
        }

        private void ButtonCancel_Click(object sender, System.Windows.RoutedEventArgs e) {
            Close();
        }
    }
}
