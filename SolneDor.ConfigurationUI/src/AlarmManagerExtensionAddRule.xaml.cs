using System.Windows;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The second step of adding an alarm manager extension rule: the complex scenario it counts and its alarm settings.
    /// </summary>
    public partial class AlarmManagerExtensionAddRule : Window
    {
        public AlarmManagerExtensionAddRule()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
