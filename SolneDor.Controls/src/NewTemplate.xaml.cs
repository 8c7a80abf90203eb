/*
 * Code-behind for the new-template window. It filters typed input down to digits, moves the window
 * while the left mouse button is held, and closes the window on the close button.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaction logic for NewTemplate.xaml
    /// </summary>
    public partial class NewTemplate : Window
    {
        public NewTemplate()
        {
            InitializeComponent();
        }

        private void CheckNumber(object sender, TextCompositionEventArgs e)
        {
            Regex r = new Regex("[^0-9]+");
            // A match on any non-digit sets Handled, which cancels that text input, so "42" is
            // accepted and "4-2" is rejected.
            e.Handled = r.IsMatch(e.Text);
        }
        private void ResetCursor(object sender, MouseEventArgs e)
        {
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                // The arrow comes back only after the button is released, so the move cursor set
                // in Drag stays for the whole drag.
                Cursor = Cursors.Arrow;
            }
        }

        private void Drag(object sender, MouseButtonEventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                Cursor = Cursors.SizeAll;
                // DragMove needs the left button to be pressed, which the check above ensures, and
                // it returns once the button is released.
                DragMove();
            }
        }

        private void Close_button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
