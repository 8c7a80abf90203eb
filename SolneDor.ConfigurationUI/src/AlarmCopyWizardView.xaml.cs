using System.Windows;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The wizard that copies an alarm to other cameras (an AlarmCopyWizardViewModel): the name prefix of the copies, the cameras and the profiles.
    /// </summary>
    public partial class AlarmCopyWizardView : Window
    {
        public AlarmCopyWizardView()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
