namespace SolneDor.ClientUI
{
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Controls;
    using ViewModels;
    using WindowState = System.Windows.WindowState;
    using Forms = System.Windows.Forms;

    /// <summary>
    /// Interaction logic for CountingTabWindow.xaml
    /// </summary>
    public partial class CountingTabWindow
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="CountingTabWindow"/> class.
        /// </summary>
        public CountingTabWindow()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The reset cursor.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void ResetCursor(object sender, MouseEventArgs e)
        {
            // Only resets the cursor when no drag is in progress, so the SizeAll cursor set by
            // Drag stays visible while the left button is held during a move.
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                this.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// The drag.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void Drag(object sender, MouseButtonEventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                // The cursor is set before DragMove because DragMove does not return until the
                // button is released; ResetCursor restores the arrow afterwards.
                this.Cursor = Cursors.SizeAll;
                // DragMove throws unless the left mouse button is down, which is why the pressed
                // check above guards it.
                this.DragMove();
            }
        }

        /// <summary>
        /// Close button function
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void Close_button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Strech button function will shrink the window if it is already maximized or maximize the window and change the margin accordingly.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void StrechButtonClick(object sender, RoutedEventArgs e)
        {
            MainCountingViewModel vm = this.DataContext as MainCountingViewModel;
            // Without a MainCountingViewModel as DataContext the window is left unchanged, so
            // state and margins stay consistent with each other.
            if (vm == null)
            {
                return;
            }

            switch (this.WindowState)
            {
                case WindowState.Normal:
                    // Width is cleared to NaN first so the tab control can lay out freely while
                    // the window state changes, then fixed again by SetStandardWidth once the new
                    // size is in place.
                    vm.CountingWindow.CountingTabControlVm.ChangeWidthToNaN();
                    vm.CountingWindow.CountingTabControlVm.ResizeIfZoomed();
                    this.WindowState = WindowState.Maximized;
                    // Height is set to the primary screen's working area after maximizing, so on a
                    // second monitor the height still follows the primary screen.
                    this.Height = Forms.Screen.PrimaryScreen.WorkingArea.Height;
                    vm.CountingWindow.CountingTabControlVm.SetStandardWidth();
                    // A maximized borderless window uses a smaller outer margin and no inner
                    // margin; the Normal branch restores 15 and (1, 1, 10, 10).
                    this.Outer.Margin = new Thickness(6);
                    this.Inner.Margin = new Thickness(0);
                    break;
                case WindowState.Maximized:
                    vm.CountingWindow.CountingTabControlVm.ChangeWidthToNaN();
                    vm.CountingWindow.CountingTabControlVm.SetCurrentSizeToDefault();
                    this.WindowState = WindowState.Normal;
                    // Restoring to Normal also sets the height to the full working-area height of
                    // the primary screen, so the restored window is as tall as the maximized one.
                    this.Height = Forms.Screen.PrimaryScreen.WorkingArea.Height;
                    vm.CountingWindow.CountingTabControlVm.SetStandardWidth();
                    this.Outer.Margin = new Thickness(15);
                    this.Inner.Margin = new Thickness(1, 1, 10, 10);
                    break;
            }
        }

        /// <summary>
        /// Minimize window function
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void MinimizeButtonClick(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Grid left button down function
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MainCountingViewModel vm = this.DataContext as MainCountingViewModel;
            if (vm == null)
            {
                return;
            }

            // Clicks anywhere on the grid are forwarded to the chart line handler of the tab
            // control view model.
            vm.CountingWindow.CountingTabControlVm.ChartElementLine_MouseLeftButtonDown(sender, e);
        }

        #region Thumb

        /// <summary>
        /// Resizes the window you can only resize the height not the width / resizes the window if the new height is greater than the windows min height
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void TopThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // Both the current height and the proposed height must exceed MinHeight; a drag that
            // would reach or pass MinHeight snaps the height to MinHeight + 4 instead. Example:
            // MinHeight 300, Height 310, VerticalChange 15 gives 295, so Height becomes 304.
            if (this.Height > this.MinHeight && this.Height - e.VerticalChange > this.MinHeight)
            {
                this.Height = this.Height - e.VerticalChange;
                // Dragging the top edge moves Top by the same amount the height shrinks, so the
                // bottom edge stays put. Example: VerticalChange -20 adds 20 to Height and moves
                // Top up by 20.
                this.Top = this.Top + e.VerticalChange;
            }
            else
            {
                // The snap keeps the height 4 above MinHeight so the first condition still holds
                // on the next drag event and resizing can continue.
                this.Height = this.MinHeight + 4;
            }
        }

        /// <summary>
        /// Resizes the window you can only resize the height not the width / resizes the window if the new height is greater than the windows min height
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void BottomThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            if (this.Height > this.MinHeight && this.Height + e.VerticalChange > this.MinHeight)
            {
                // The bottom edge only changes Height; Top stays fixed, so no position update is
                // needed.
                this.Height = this.Height + e.VerticalChange;
            }
            else
            {
                this.Height = this.MinHeight + 4;
            }
        }

        /// <summary>
        /// Resizes the window you can only resize the width not height / resizes the window if the new width is greater than the windows min width
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void LeftThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // Same rule as the top edge on the horizontal axis: a width that would not exceed
            // MinWidth snaps to MinWidth + 4.
            if (this.Width > this.MinWidth && this.Width - e.HorizontalChange > this.MinWidth)
            {
                this.Width = this.Width - e.HorizontalChange;
                // Left moves with the drag so the right edge stays fixed while the left edge is
                // resized.
                this.Left = this.Left + e.HorizontalChange;
            }
            else
            {
                this.Width = this.MinWidth + 4;
            }
        }

        /// <summary>
        /// Resizes the window you can only resize the width not height / resizes the window if the new width is greater than the windows min width
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void RightThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            if (this.Width > this.MinWidth && this.Width + e.HorizontalChange > this.MinWidth)
            {
                // The right edge only changes Width; Left stays fixed.
                this.Width = this.Width + e.HorizontalChange;
            }
            else
            {
                this.Width = this.MinWidth + 4;
            }
        }

        /// <summary>
        /// Resizes the window you can only resize the height and width diagonally / resizes the window if the new height and width are greater than the windows min height or width
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void TopLeftThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // Corner thumbs apply the vertical and horizontal rules independently, so one axis can
            // snap to its minimum while the other still follows the drag.
            if (this.Height > this.MinHeight && this.Height - e.VerticalChange > this.MinHeight)
            {
                this.Height = this.Height - e.VerticalChange;
                this.Top = this.Top + e.VerticalChange;
            }
            else
            {
                this.Height = this.MinHeight + 4;
            }

            if (this.Width > this.MinWidth && this.Width - e.HorizontalChange > this.MinWidth)
            {
                this.Width = this.Width - e.HorizontalChange;
                this.Left = this.Left + e.HorizontalChange;
            }
            else
            {
                this.Width = this.MinWidth + 4;
            }
        }

        /// <summary>
        /// Resizes the window you can only resize the height and width diagonally / resizes the window if the new height and width are greater than the windows min height or width
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void TopRightThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            if (this.Height > this.MinHeight && this.Height - e.VerticalChange > this.MinHeight)
            {
                this.Height = this.Height - e.VerticalChange;
                this.Top = this.Top + e.VerticalChange;
            }
            else
            {
                this.Height = this.MinHeight + 4;
            }

            // Top-right combines the top-edge height rule with the right-edge width rule, so only
            // Top is adjusted, never Left.
            if (this.Width > this.MinWidth && this.Width + e.HorizontalChange > this.MinWidth)
            {
                this.Width = this.Width + e.HorizontalChange;
            }
            else
            {
                this.Width = this.MinWidth + 4;
            }
        }

        /// <summary>
        /// Resizes the window you can only resize the height and width diagonally / resizes the window if the new height and width are greater than the windows min height or width
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void BottomLeftThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            if (this.Height > this.MinHeight && this.Height + e.VerticalChange > this.MinHeight)
            {
                this.Height = this.Height + e.VerticalChange;
            }
            else
            {
                this.Height = this.MinHeight + 4;
            }

            // Bottom-left combines the bottom-edge height rule with the left-edge width rule, so
            // only Left is adjusted, never Top.
            if (this.Width > this.MinWidth && this.Width - e.HorizontalChange > this.MinWidth)
            {
                this.Width = this.Width - e.HorizontalChange;
                this.Left = this.Left + e.HorizontalChange;
            }
            else
            {
                this.Width = this.MinWidth + 4;
            }
        }

        /// <summary>
        /// Resizes the window you can only resize the height and width diagonally / resizes the window if the new height and width are greater than the windows min height or width
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void BottomRightThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // Bottom-right grows from the fixed top-left corner, so neither Top nor Left changes.
            if (this.Height > this.MinHeight && this.Height + e.VerticalChange > this.MinHeight)
            {
                this.Height = this.Height + e.VerticalChange;
            }
            else
            {
                this.Height = this.MinHeight + 4;
            }

            if (this.Width > this.MinWidth && this.Width + e.HorizontalChange > this.MinWidth)
            {
                this.Width = this.Width + e.HorizontalChange;
            }
            else
            {
                this.Width = this.MinWidth + 4;
            }
        }

        #endregion
        #endregion
    }
}
