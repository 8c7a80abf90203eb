using System.Windows;

namespace SolneDor.Controls
{
    /// <summary>
    /// Dialog for the alarm settings of a report scenario exported to video analysis (an ExportReportToVaViewModel).
    /// </summary>
    public partial class ExportReportToVa : Window
    {
        public ExportReportToVa()
        {
            InitializeComponent();
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
