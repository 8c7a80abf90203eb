using System.Windows;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The wizard that copies a video server (a HardwareCopyWizardViewModel): the copies' name, addresses and number, the settings copied and the device management.
    /// </summary>
    public partial class HardwareCopyWizardView : Window
    {
        public HardwareCopyWizardView()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
