using System.Windows;

namespace SolneDor.Controls
{
    /// <summary>
    /// Dialog for the report settings of a video analysis rule exported to a report (an ExportVaToReportViewModel).
    /// </summary>
    public partial class ExportVaToReport : Window
    {
        public ExportVaToReport()
        {
            InitializeComponent();
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
