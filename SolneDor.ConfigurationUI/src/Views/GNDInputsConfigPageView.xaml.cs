using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SolneDor.ConfigurationUI.ViewModels.GND;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The page ConfigPageFactory shows for its view model (the DataContext).
    /// </summary>
    public partial class GNDInputsConfigPageView : UserControl
    {
        public GNDInputsConfigPageView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The page sets the rows between two flags alike when the second is clicked with shift held.
        /// </summary>
        private void Items_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ((GNDInputsConfigPageViewModel)DataContext).IsShiftDown = (Keyboard.Modifiers & ModifierKeys.Shift) != 0;
        }

        /// <summary>
        /// A password box can't be bound: its text goes to its row as it is typed. Untouched, the box leaves the row's
        /// stored password as it is.
        /// </summary>
        private void Password_PasswordChanged(object sender, RoutedEventArgs e)
        {
            var passwordBox = (PasswordBox)sender;
            ((GNDInputViewModel)passwordBox.DataContext).Password = passwordBox.Password;
        }
    }
}
