/*
 * Dialog code-behind. OK and Cancel set DialogResult, which closes a modal window and becomes
 * ShowDialog's result. Pressing the left button on the wired element drags the window.
 */
using System.Windows;
using System.Windows.Input;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaction logic for CreateGridLayerView.xaml
    /// </summary>
    public partial class CreateGridLayerView : Window
    {
        public CreateGridLayerView()
        {
            InitializeComponent();
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Drag(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so this check guards it. The SizeAll
            // cursor stays until ResetCursor runs with the button released.
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                Cursor = Cursors.SizeAll;
                DragMove();
            }
        }

        private void ResetCursor(object sender, MouseEventArgs e)
        {
            if (Mouse.LeftButton != MouseButtonState.Pressed)
                Cursor = Cursors.Arrow;
        }

        private void Close_button_Click(object sender, RoutedEventArgs e)
        {
            // Closing this way leaves DialogResult unset, so ShowDialog returns false.
            Close();
        }
    }
}
