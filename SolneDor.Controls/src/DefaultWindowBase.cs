namespace SolneDor.Controls
{
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Base window for dialogs, giving one close path that subclasses can override.
    /// </summary>
    public class DefaultWindowBase : Window
    {
        /// <summary>
        /// Resets the cursor only once no drag is running, that is, once the left button is up.
        /// </summary>
        protected void ResetCursor(object sender, MouseEventArgs e)
        {
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                this.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// This is central point to close window via mouse event
        ///  We can avoid multiple event handler for button and window close by X click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            this.CloseWindow();
        }

        /// <summary>
        /// Single override point for closing; both CloseButtonClick and subclasses call it.
        /// </summary>
        protected virtual void CloseWindow()
        {
            this.Close();
        }
    }
}
