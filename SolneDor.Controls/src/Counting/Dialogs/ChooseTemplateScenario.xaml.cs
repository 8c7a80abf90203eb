using System.Windows;

namespace SolneDor.Controls.Counting.Dialogs
{
    /// <summary>
    /// Asks whether a counting query is saved as a template or as a scenario (a ChooseTemplateScenarioViewModel).
    /// </summary>
    public partial class ChooseTemplateScenario : Window
    {
        public ChooseTemplateScenario()
        {
            InitializeComponent();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
