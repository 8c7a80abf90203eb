/*
 * Code-behind for a borderless dialog window. The window moves by left-button dragging, shows a
 * move cursor while doing so, closes from its button, and applies ColorUpdater to itself and two
 * text blocks once loaded.
 */
using System.Windows;
using System.Windows.Input;

namespace SolneDor.Controls {
    /// <summary>
    /// Interaction logic for VmsDialog.xaml
    /// </summary>
    public partial class VmsDialog : Window {
        public VmsDialog() {
            // This runs before InitializeComponent, so whatever it adds to Resources is present
            // when the XAML loads.
            ResourceDictionaryExtensions.AddStyleResources(Resources);
            InitializeComponent();
        }

        private void Drag(object sender, MouseButtonEventArgs e) {
            if (Mouse.LeftButton == MouseButtonState.Pressed) {
                Cursor = Cursors.SizeAll;
                // DragMove throws unless the left button is down, so the check above guards it.
                DragMove();
            }
        }

        private void ResetCursor(object sender, MouseEventArgs e) {
            if (Mouse.LeftButton != MouseButtonState.Pressed) {
                Cursor = Cursors.Arrow;
            }
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e) {
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            ColorUpdater.Update(this);
            ColorUpdater.UpdateTextBlock(TextBlock1);
            ColorUpdater.UpdateTextBlock(TextBlock2);
        }


    }
}
