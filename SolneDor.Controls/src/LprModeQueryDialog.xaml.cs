/*
 * Code-behind for the LPR query dialog window. Two buttons close it by setting DialogResult to
 * true or false, and a close button shuts it without setting a result. Mouse handlers let the user
 * drag the window.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using NG = SolneDor.BusinessLogic.NG;
using SolneDor.BusinessLogic;
using SolneDor.Base;
using SolneDor.TextResources;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaktionslogik für LprModeQueryDialog.xaml
    /// </summary>
    public partial class LprModeQueryDialog : Window
    {
   
        public LprModeQueryDialog()
        {
            InitializeComponent();
        }

        private void Button1Click(object sender, RoutedEventArgs e)
        {
            // When the window is shown with ShowDialog, setting DialogResult closes it and becomes
            // the value ShowDialog returns.
            this.DialogResult = true;
        }

        private void Button2Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void Drag(object sender, MouseButtonEventArgs e)
        {
            // only allow dragging with left mouse button
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                this.Cursor = Cursors.SizeAll;
                // DragMove throws unless the left button is down, which is why the check above
                // comes first.
                this.DragMove();
            }
        }

        private void ResetCursor(object sender, MouseEventArgs e)
        {
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                // Skipped while the button is still held, so the SizeAll cursor stays for the
                // whole drag.
                this.Cursor = Cursors.Arrow;
            }
        }

        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            // Closes without setting DialogResult, unlike the two buttons above.
            this.Close();
        }
   
    }
}
