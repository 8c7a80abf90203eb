using System.Windows;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The last step of adding an alarm manager extension rule: the alarm the rule raises.
    /// </summary>
    public partial class AlarmManagerExtensionAlarm : Window
    {
        public AlarmManagerExtensionAlarm()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
