using System.Windows;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The progress window of the alarm copy (an AlarmCopyWizardWaitViewModel, which closes it when the copy ends).
    /// </summary>
    public partial class AlarmCopyWizardWaitView : Window
    {
        public AlarmCopyWizardWaitView()
        {
            InitializeComponent();
        }
    }
}
