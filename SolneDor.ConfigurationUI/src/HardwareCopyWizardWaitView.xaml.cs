using System.Windows;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The progress window of the hardware copy wizard.
    /// </summary>
    public partial class HardwareCopyWizardWaitView : Window
    {
        public HardwareCopyWizardWaitView()
        {
            InitializeComponent();
        }
    }
}
