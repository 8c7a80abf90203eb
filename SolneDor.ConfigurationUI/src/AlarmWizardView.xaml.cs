using System.Windows;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The wizard that sets up a new alarm (an AlarmWizardViewModel): its name, duration, pre-alarm, popup, the camera it shows, its start triggers and the profiles it goes to.
    /// </summary>
    public partial class AlarmWizardView : Window
    {
        public AlarmWizardView()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
