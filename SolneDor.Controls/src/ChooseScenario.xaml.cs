/*
 * Code-behind that makes the scenario list's check boxes act as a single choice. Checking one box
 * unchecks every other item whose ScenarioName differs from that box's text and then asks the view
 * model for a preview. Unchecking a box asks the view model to undo the preview.
 */
using System.Windows;
using System.Windows.Controls;
using SolneDor.Controls.ViewModels.Counting;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaction logic for ChooseScenario.xaml
    /// </summary>
    public partial class ChooseScenario : UserControl
    {
        public ChooseScenario()
        {
            InitializeComponent();
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as CheckBox;

            // Each item must be a CheckableViewModel<NewScenarioViewModel>, or the cast throws.
            // Items are matched by name, so any item sharing the checked name stays checked.
            foreach (CheckableViewModel<NewScenarioViewModel> scenario in listBox1.Items)
            {
                if (scenario.Value.ScenarioName != (string) checkBox.Content)
                    scenario.IsChecked = false;
            }
            ((ChooseScenarioViewModel) DataContext).ChangePreview(sender, e);
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            ((ChooseScenarioViewModel) DataContext).UndoPreview(sender, e);
        }
    }
}
