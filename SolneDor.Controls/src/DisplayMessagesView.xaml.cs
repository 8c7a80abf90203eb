/*
 * Shows a message dialog window that the user can drag with the left mouse button and close with
 * OK or Cancel, each setting DialogResult. Colors are applied to the window and its Message text
 * once it has loaded.
 */
namespace SolneDor.Controls
{
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for DisplayMessagesView.xaml
    /// </summary>
    public partial class DisplayMessagesView : Window
    {
        public DisplayMessagesView()
        {
            // Style resources are added before InitializeComponent, so that styles referenced
            // while the XAML loads can be found.
            ResourceDictionaryExtensions.AddStyleResources(this.Resources);
            this.InitializeComponent();
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void Drag(object sender, MouseButtonEventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                this.Cursor = Cursors.SizeAll;

                // DragMove returns only after the button is released, so the move cursor stays
                // visible for the whole drag.
                this.DragMove();
            }
        }

        private void ResetCursor(object sender, MouseEventArgs e)
        {
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                this.Cursor = Cursors.Arrow;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ColorUpdater.Update(this);
            ColorUpdater.UpdateTextBlock(this.Message);
        }
    }
}
