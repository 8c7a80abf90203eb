using System.Windows;
using System.Windows.Controls;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaction logic for JoystickControlView.xaml
    /// </summary>
    public partial class JoystickControlView : UserControl
    {
        public JoystickControlView()
        {
            InitializeComponent();
        }

        //used to scroll datagrid to selection a posisition at load
        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // This runs on every selection change, not only at load, so any new selection is
            // brought into view.
            ButtonsDisplay.ScrollIntoView(ButtonsDisplay.SelectedItem);
        }
    }
}
