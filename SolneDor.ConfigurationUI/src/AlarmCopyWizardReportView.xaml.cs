using System.Windows;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The cameras the alarm copy failed for (an AlarmCopyWizardReportViewModel).
    /// </summary>
    public partial class AlarmCopyWizardReportView : Window
    {
        public AlarmCopyWizardReportView()
        {
            InitializeComponent();
        }
    }
}
