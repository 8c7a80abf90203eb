/*
 * Code-behind for a window that handles its own moving, resizing, sizing buttons and closing.
 * Left-button presses on the content drag the window. Presses on named edge and corner rectangles
 * send a system command through SendMessage to the handle captured in SourceInitialized, with the
 * cursor set to match. Closing clears the alarm view model and hides the window, and key events go
 * to the view model when it is a VmsWindowViewModel.
 */
using SolneDor.Controls;
using SolneDor.Controls.ViewModels;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;

namespace SolneDor.ClientUI
{
    /// <summary>
    /// Interaction logic for the Alarm Side Window
    /// </summary>
    public partial class AlarmSideWindow : Window
    {
        /// <summary>
        /// Message id that ResizeWindow sends together with the direction-dependent command.
        /// </summary>
        private const int WMSYSCOMMAND = 0x0112;

        /// <summary>
        /// Set once the window has a Win32 handle; ResizeWindow depends on it, so resizing can only
        /// work after SourceInitialized.
        /// </summary>
        private HwndSource _hwndSource;

        public AlarmSideWindow()
        {
            InitializeComponent();

            // The HWND source exists only after SourceInitialized, so it cannot be read in the
            // constructor.
            this.SourceInitialized += InitializeWindowSource;
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);


        private void Drag(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // SizeAll stays during the drag; ResetCursor restores the arrow once the left
                // button is released.
                this.Cursor = Cursors.SizeAll;
                // DragMove needs the left button down, which the check above ensures.
                DragMove();
            }
        }
        private void InitializeWindowSource(object sender, EventArgs e)
        {
            _hwndSource = PresentationSource.FromVisual((Visual)sender) as HwndSource;
        }

        private void ResizeWindow(ResizeDirection direction)
        {
            // The wParam is 61440 plus the ResizeDirection value, so each direction yields its own
            // command for this window handle.
            SendMessage(_hwndSource.Handle, WMSYSCOMMAND, (IntPtr)(61440 + (int)direction), IntPtr.Zero);
        }

        private void ResetCursor(object sender, MouseEventArgs e)
        {
            // Leaves the cursor unchanged while the left button is held, so a running drag or
            // resize keeps its cursor.
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                this.Cursor = Cursors.Arrow;
            }

        }

        private void Resize(object sender, MouseButtonEventArgs e)
        {
            // Only Rectangle resizers take part; any other sender is ignored.
            if (!(sender is System.Windows.Shapes.Rectangle Item)) return;

            // A maximized window is not resized, so the press then does nothing.
            if (this.WindowState != WindowState.Maximized)
            {
                // The names must match the Rectangle names in the XAML; an unknown name sets no
                // cursor and sends nothing. The cursor mapping repeats DisplayResizeCursor, and
                // both must be changed together.
                switch (Item.Name)
                {
                    case "TopResizer":
                        this.Cursor = Cursors.SizeNS;
                        ResizeWindow(ResizeDirection.Top);
                        break;
                    case "BottomResizer":
                        this.Cursor = Cursors.SizeNS;
                        ResizeWindow(ResizeDirection.Bottom);
                        break;
                    case "LeftResizer":
                        this.Cursor = Cursors.SizeWE;
                        ResizeWindow(ResizeDirection.Left);
                        break;
                    case "RightResizer":
                        this.Cursor = Cursors.SizeWE;
                        ResizeWindow(ResizeDirection.Right);
                        break;
                    case "TopLeftResizer":
                        this.Cursor = Cursors.SizeNWSE;
                        ResizeWindow(ResizeDirection.TopLeft);
                        break;
                    case "TopRightResizer":
                        this.Cursor = Cursors.SizeNESW;
                        ResizeWindow(ResizeDirection.TopRight);
                        break;
                    case "BottomLeftResizer":
                        this.Cursor = Cursors.SizeNESW;
                        ResizeWindow(ResizeDirection.BottomLeft);
                        break;
                    case "BottomRightResizer":
                        this.Cursor = Cursors.SizeNWSE;
                        ResizeWindow(ResizeDirection.BottomRight);
                        break;
                }
            }
        }

        private void DisplayResizeCursor(object sender, MouseEventArgs e)
        {
            if (!(sender is System.Windows.Shapes.Rectangle Item)) return;
            // Hover feedback only: no message is sent, and unlike Resize this also runs when the
            // window is maximized.
            switch (Item.Name)
            {
                case "TopResizer":
                    this.Cursor = Cursors.SizeNS;
                    break;
                case "BottomResizer":
                    this.Cursor = Cursors.SizeNS;
                    break;
                case "LeftResizer":
                    this.Cursor = Cursors.SizeWE;
                    break;
                case "RightResizer":
                    this.Cursor = Cursors.SizeWE;
                    break;
                case "TopLeftResizer":
                    this.Cursor = Cursors.SizeNWSE;
                    break;
                case "TopRightResizer":
                    this.Cursor = Cursors.SizeNESW;
                    break;
                case "BottomLeftResizer":
                    this.Cursor = Cursors.SizeNESW;
                    break;
                case "BottomRightResizer":
                    this.Cursor = Cursors.SizeNWSE;
                    break;
            }
        }

        #region ButtonsClick

        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            // Only a VmsAlarmWindowViewModel is cleaned up, with its rows deleted and alarm events
            // deregistered before Visible goes false. Any exception there is swallowed, so the
            // window is still hidden.
            if (DataContext != null && DataContext is VmsAlarmWindowViewModel)
            {
                var windowviewModel = DataContext as VmsAlarmWindowViewModel;
                try
                {
                    windowviewModel.DeleteAllRows();
                    windowviewModel.DeregisterAlarmEvents();
                    windowviewModel.ResetAlarmCameraIndex();
                    windowviewModel.Visible = false;
                }
                catch { }
            }
            // Hidden rather than closed, so the same window object can be shown again.
            this.Hide();
        }

        private void StrechButtonClick(object sender, RoutedEventArgs e)
        {
            // Toggles only between Normal and Maximized; from Minimized the button does nothing.
            if (this.WindowState == System.Windows.WindowState.Normal)
            {
                this.WindowState = System.Windows.WindowState.Maximized;
            }
            else
            {
                if (this.WindowState == System.Windows.WindowState.Maximized)
                {
                    this.WindowState = System.Windows.WindowState.Normal;
                }
            }
        }

        private void MinimizeButtonClick(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }
        #endregion


        /// <summary>
        /// Toggles the window between maximized and normal state
        /// </summary>
        private void ContentControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Unlike the stretch button, any state other than Maximized, Minimized included,
            // switches to Maximized.
            if (this.WindowState != System.Windows.WindowState.Maximized)
            {
                this.WindowState = System.Windows.WindowState.Maximized;
            }
            else
            {
                if (this.WindowState == System.Windows.WindowState.Maximized)
                {
                    this.WindowState = System.Windows.WindowState.Normal;
                }
            }
        }

        private void SideWindowView_KeyDown(object sender, KeyEventArgs e)
        {
            // Forwarded only when the DataContext is a VmsWindowViewModel; otherwise the key is
            // not handled here.
            if (this.DataContext is VmsWindowViewModel)
            {
                (this.DataContext as VmsWindowViewModel).OnKeyPressDown(e);
            }
        }

        /// <summary>
        /// Fires, if any keys are released on this view.
        /// This calls the method OnKeyPressUp within the VmsWindowViewmodel class, if the user currently looks into any alarm view.
        /// </summary>
        /// <param name="sender">The object which sends this event</param>
        /// <param name="e">The key which was pressed</param>
        private void SideWindowView_KeyUp(object sender, KeyEventArgs e)
        {
            // Unlike the KeyDown path, the sender is passed on along with the event args.
            if (this.DataContext is VmsWindowViewModel)
            {
                (this.DataContext as VmsWindowViewModel).OnKeyPressUp(sender, e);
            }
        }

    }
}
