/*
 * Lists existing scenarios as a picker: each selected NewScenarioViewModel is passed to the
 * UpdateOptions callback, and then the selection is cleared.
 */
using SolneDor.Controls.ViewModels.Counting;
using System;
using System.Windows;
using System.Windows.Controls;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaction logic for ComplexScenarioExistingScenario.xaml
    /// </summary>
    public partial class ComplexScenarioExistingScenario : UserControl
    {
        /// <summary>
        /// Called for every selected item without a null check, so it must be assigned before the
        /// user selects anything.
        /// </summary>
        public Action<NewScenarioViewModel> UpdateOptions;

        public ComplexScenarioExistingScenario()
        {
            InitializeComponent();
        }

        private void Click(object sender, SelectionChangedEventArgs e)
        {
            if (listBox1.SelectedItem != null)
            {
                foreach (NewScenarioViewModel selectedItem in listBox1.SelectedItems)
                {
                    UpdateOptions(selectedItem);
                }
                // Clearing the selection raises SelectionChanged again, but SelectedItem is then
                // null, so that second pass does nothing.
                listBox1.SelectedItem = null;
            }
        }
    }
}
