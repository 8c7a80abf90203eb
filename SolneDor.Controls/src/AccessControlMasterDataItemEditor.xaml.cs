/*
 * Moves a dialog window by mouse drag and closes it through two buttons. The cursor shows the move
 * shape during a drag and returns to the arrow once the left button is up. Each button sets
 * DialogResult before closing: false for the close button, true for the other.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaction logic for AccessControlMasterDataItemEditor.xaml
    /// </summary>
    public partial class AccessControlMasterDataItemEditor : Window
    {
        public AccessControlMasterDataItemEditor()
        {
            InitializeComponent();
        }

        private void Drag(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down and returns only after release, hence
            // this check.
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                Cursor = Cursors.SizeAll;
                DragMove();
            }
        }

        private void ResetCursor(object sender, MouseEventArgs e)
        {
            // Keeps SizeAll while the button is still held, so the move cursor lasts through the
            // whole drag.
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                Cursor = Cursors.Arrow;
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }
    }
}
