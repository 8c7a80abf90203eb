/*
 * Lets a side window be moved, resized from its edges and corners, maximized and minimized by its
 * own handlers, and passes key presses and closing on to a VmsWindowViewModel in its DataContext.
 * Named rectangles set a matching resize cursor on mouse events. When one is pressed while the
 * window isn't maximized, a WM_SYSCOMMAND goes through user32 SendMessage to the handle captured
 * in SourceInitialized. Before the window closes, the view model moves all layers to the main
 * window; once it has closed, the tab cache behaviour is given the current tab.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shapes;

using SolneDor.Controls;
using SolneDor.Controls.GridObjects;
using SolneDor.Controls.ViewModels;
using SolneDor.DataAccess;
using System.ComponentModel;

namespace SolneDor.ClientUI
{
    /// <summary>
    /// Interaction logic for SideWindow.xaml
    /// </summary>
    public partial class SideWindow : Window
    {
        /// <summary>
        /// Message identifier sent by ResizeWindow; the wParam built there selects the operation.
        /// </summary>
        private const int WMSYSCOMMAND = 0x0112;

        /// <summary>
        /// Assigned when SourceInitialized fires; ResizeWindow reads its Handle, so it has to be
        /// set before any resize is requested.
        /// </summary>
        private HwndSource _hwndSource;

        public SideWindow()
        {
            InitializeComponent();

            // SourceInitialized is raised once the native window exists, the earliest point at
            // which its HwndSource can be obtained.
            SourceInitialized += InitializeWindowSource;
            // OnWindowClosing runs before the window goes away, so the view model can move its
            // layers out first.
            Closing += OnWindowClosing;
        }

        private void Drag(object sender, MouseButtonEventArgs e)
        {
            // Only a left-button press starts a move, and DragMove needs the left button held
            // down.
            if (e.ChangedButton == MouseButton.Left)
            {
                // The SizeAll cursor stays until ResetCursor runs on a later mouse event with the
                // button released.
                Cursor = Cursors.SizeAll;
                this.DragMove();
            }
        }

        //--------------------------------------------------------
        //  InitializeWindowSource
        //--------------------------------------------------------
        private void InitializeWindowSource(Object sender, EventArgs e)
        {
            // sender is the window itself; the as cast leaves the field null if its presentation
            // source is not an HwndSource.
            _hwndSource = PresentationSource.FromVisual((Visual)sender) as HwndSource;
        }

        //--------------------------------------------------------
        //  ResizeWindow
        //--------------------------------------------------------
        private void ResizeWindow(ResizeDirection direction)
        {
            // wParam is 61440 plus the direction's integer value, so a direction whose value is 3
            // sends 61443; SendMessage returns only after the window procedure has handled the
            // message.
            SendMessage(_hwndSource.Handle, WMSYSCOMMAND, (IntPtr)(61440 + (int)direction), IntPtr.Zero);
        }

        //--------------------------------------------------------
        //  ResetCursor
        //--------------------------------------------------------
        private void ResetCursor(object sender, MouseEventArgs e)
        {
            // Keeps a move or resize cursor in place while the left button is still held, so it
            // isn't reset in the middle of a drag.
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                Cursor = Cursors.Arrow;
            }
        }

        //--------------------------------------------------------
        //  Resize
        //--------------------------------------------------------
        private void Resize(object sender, MouseButtonEventArgs e)
        {
            // Only the named edge rectangles act; any other sender returns at once.
            Rectangle rectangle = sender as Rectangle;
            if (rectangle == null)
            {
                return;
            }

            //--------------------------------------------------------
            //  switch(rectangle.Name)
            //--------------------------------------------------------
            if(WindowState != WindowState.Maximized)
            { 
            // Reached only when the window isn't maximized. Names must match the rectangle names
            // exactly, and an unrecognised name does nothing.
            switch (rectangle.Name)
            {
                //--------------------------------------------------------
                //  Case: top
                //  Change cursor
                //  Call resize
                //--------------------------------------------------------
                case "top":
                    {
                        // The top and bottom edges share the north-south cursor.
                        Cursor = Cursors.SizeNS;
                        ResizeWindow(ResizeDirection.TOP);
                        break;
                    }

                //--------------------------------------------------------
                //  Case: bottom
                //  Change cursor
                //  Call resize
                //--------------------------------------------------------
                case "bottom":
                    {
                        Cursor = Cursors.SizeNS;
                        ResizeWindow(ResizeDirection.BOTTOM);
                        break;
                    }
                //--------------------------------------------------------
                //  Case: left
                //  Change cursor
                //  Call resize
                //--------------------------------------------------------
                case "left":
                    {
                        // The left and right edges share the west-east cursor.
                        Cursor = Cursors.SizeWE;
                        ResizeWindow(ResizeDirection.LEFT);
                        break;
                    }


                //--------------------------------------------------------
                //  Case: right
                //  Change cursor
                //  Call resize
                //--------------------------------------------------------
                case "right":
                    {
                        Cursor = Cursors.SizeWE;
                        ResizeWindow(ResizeDirection.RIGHT);
                        break;
                    }

                //--------------------------------------------------------
                //  Case: topLeft
                //  Change cursor
                //  Call resize
                //--------------------------------------------------------
                case "topLeft":
                    {
                        // topLeft and bottomRight take the NWSE diagonal cursor, while topRight
                        // and bottomLeft take NESW.
                        Cursor = Cursors.SizeNWSE;
                        ResizeWindow(ResizeDirection.TOPLEFT);
                        break;
                    }


                //--------------------------------------------------------
                //  Case: topRight
                //  Change cursor
                //  Call resize
                //--------------------------------------------------------
                case "topRight":
                    {
                        Cursor = Cursors.SizeNESW;
                        ResizeWindow(ResizeDirection.TOPRIGHT);
                        break;
                    }

                //--------------------------------------------------------
                //  Case: bottomLeft
                //  Change cursor
                //  Call resize
                //--------------------------------------------------------
                case "bottomLeft":
                    {
                        Cursor = Cursors.SizeNESW;
                        ResizeWindow(ResizeDirection.BOTTOMLEFT);
                        break;
                    }

                //--------------------------------------------------------
                //  Case: bottomRight
                //  Change cursor
                //  Call resize
                //--------------------------------------------------------
                case "bottomRight":
                    {
                        Cursor = Cursors.SizeNWSE;
                        ResizeWindow(ResizeDirection.BOTTOMRIGHT);
                        break;
                    }
            }
        }
        }
        //--------------------------------------------------------
        //  DisplayResizeCursor
        //--------------------------------------------------------
        private void DisplayResizeCursor(object sender, MouseEventArgs e)
        {
            // Uses the same name-to-cursor mapping as Resize but sends nothing and skips the
            // maximized test, so hovering an edge of a maximized window still shows a resize
            // cursor.
            Rectangle rectangle = sender as Rectangle;
            if (rectangle == null)
            {
                return;
            }

            //--------------------------------------------------------
            //  switch(rectangle.Name)
            //--------------------------------------------------------
            switch (rectangle.Name)
            {
                //--------------------------------------------------------
                //  Case: top
                //  Change cursor
                //--------------------------------------------------------
                case "top":
                    {
                        // Same north-south cursor as the bottom edge.
                        Cursor = Cursors.SizeNS;
                        break;
                    }

                //--------------------------------------------------------
                //  Case: bottom
                //  Change cursor
                //--------------------------------------------------------
                case "bottom":
                    {
                        Cursor = Cursors.SizeNS;
                        break;
                    }

                //--------------------------------------------------------
                //  Case: left
                //  Change cursor
                //--------------------------------------------------------
                case "left":
                    {
                        // Same west-east cursor as the right edge.
                        Cursor = Cursors.SizeWE;
                        break;
                    }

                //--------------------------------------------------------
                //  Case: right
                //  Change cursor
                //--------------------------------------------------------
                case "right":
                    {
                        Cursor = Cursors.SizeWE;
                        break;
                    }

                //--------------------------------------------------------
                //  Case: topLeft
                //  Change cursor
                //--------------------------------------------------------
                case "topLeft":
                    {
                        // Diagonal pairing matches Resize: NWSE here and for bottomRight.
                        Cursor = Cursors.SizeNWSE;
                        break;
                    }

                //--------------------------------------------------------
                //  Case: topRight
                //  Change cursor
                //--------------------------------------------------------
                case "topRight":
                    {
                        Cursor = Cursors.SizeNESW;
                        break;
                    }

                //--------------------------------------------------------
                //  Case: bottomLeft
                //  Change cursor
                //--------------------------------------------------------
                case "bottomLeft":
                    {
                        Cursor = Cursors.SizeNESW;
                        break;
                    }

                //--------------------------------------------------------
                //  Case: bottomRight
                //  Change cursor
                //--------------------------------------------------------
                case "bottomRight":
                    {
                        Cursor = Cursors.SizeNWSE;
                        break;
                    }
            }
        }

        //--------------------------------------------------------
        //  SendMessage
        //--------------------------------------------------------
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            // Close raises Closing, where OnWindowClosing moves the layers out before the window
            // disappears.
            this.Close();
        }

        private void StrechButtonClick(object sender, RoutedEventArgs e)
        {
            // Toggles only between Normal and Maximized; a Minimized window matches neither case
            // and is left as it is.
            switch (WindowState)
            {
                case WindowState.Normal:
                    WindowState = WindowState.Maximized;
                    break;
                case WindowState.Maximized:
                    WindowState = WindowState.Normal;
                    break;
            }         
        }


        private void MinimizeButtonClick(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void ContentControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Every state other than Maximized, Minimized included, goes to Maximized. The second
            // test holds whenever the first fails, so a double click always flips between
            // Maximized and Normal.
            if (this.WindowState != WindowState.Maximized)
            {
                this.WindowState = WindowState.Maximized;

            }
            else if (this.WindowState == WindowState.Maximized)
            {
                this.WindowState = WindowState.Normal;
            }
        }

        private void SideWindowView_KeyDown(object sender, KeyEventArgs e)
        {
            // Keys are passed on only when the DataContext is a VmsWindowViewModel; with any other
            // context they are ignored.
            VmsWindowViewModel vmsWindowVM = this.DataContext as VmsWindowViewModel;
            if (vmsWindowVM != null)
            {
                vmsWindowVM.OnKeyPressDown(e);
            }
        }
        private void SideWindowView_KeyUp(object sender, KeyEventArgs e)
        {
            VmsWindowViewModel vmsWindowVM = this.DataContext as VmsWindowViewModel;
            if (vmsWindowVM != null)
            {
                // Unlike the key-down path, the sender is passed along with the arguments.
                vmsWindowVM.OnKeyPressUp(sender, e);
            }
        }
        private void SideWindowView_Closed(object sender, EventArgs e)
        {
            // Hands the tab returned by GridLayerTabsControl.GetTab() to the tab cache behaviour
            // after the window has closed.
            TabControlCacheBehaviour.OnWindowClosed(GridLayerTabsControl.GetTab());
        }

        private void OnWindowClosing(object sender, CancelEventArgs e)
        {
            // e.Cancel is never set, so closing goes ahead, and the layers are moved while the
            // window still exists.
            VmsWindowViewModel vmsWindowVM = this.DataContext as VmsWindowViewModel;
            if (vmsWindowVM != null)
            {
                vmsWindowVM.MoveAllLayersToMainWindow();
            }
        }
    }
}
