/*
 * Code-behind for a window that the user moves by dragging with the left mouse button. The drag
 * handler shows a move cursor and calls DragMove. The other mouse handler restores the arrow only
 * once the button is up, so the move cursor stays while dragging.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using SolneDor.ImageResources;

namespace SolneDor.Controls.LPR
{
    /// <summary>
    /// Interaction logic for LPRMasterDataEditItemWindow.xaml
    /// </summary>
    public partial class LPRMasterDataEditItemWindow : Window
    {
        public LPRMasterDataEditItemWindow()
        {
            // Style resources are added before InitializeComponent so that they are already in the
            // window's resources when its XAML loads.
            this.Resources.AddStyleResources();
            this.InitializeComponent();
        }

        private void Drag(object sender, MouseButtonEventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                Cursor = Cursors.SizeAll;
                DragMove();
            }
        }

        private void ResetCursor(object sender, MouseEventArgs e)
        {
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                Cursor = Cursors.Arrow;
            }
        }
    }
}
