/*
 * A header bar that moves and closes whichever window hosts it. Dragging with the left button
 * moves that window. The exit handler runs an optional cleanup delegate and then closes the
 * window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SolneDor.Controls {
    /// <summary>
    /// Interaction logic for WindowHeaderControl.xaml
    /// </summary>
    public partial class WindowHeaderControl : UserControl {
        public static readonly DependencyProperty CleanUpActionProperty = DependencyProperty.Register("CleanUpAction", typeof(Action), typeof(WindowHeaderControl), new PropertyMetadata(null));
        /// <summary>
        /// WindowTitle reuses TextBlock.TextProperty through AddOwner, so it shares that property's
        /// identity and metadata.
        /// </summary>
        public static readonly DependencyProperty WindowTitleProperty = TextBlock.TextProperty.AddOwner(typeof(WindowHeaderControl));

        public Action CleanUpAction {
            get { return (Action)GetValue(CleanUpActionProperty); }
            set { SetValue(CleanUpActionProperty, value); }
        }

        public string WindowTitle {
            get { return (string)GetValue(WindowTitleProperty); }
            set { SetValue(WindowTitleProperty, value); }
        }

        public WindowHeaderControl() {
            InitializeComponent();
        }

        private void ResetCursor(object sender, MouseEventArgs e) {
            if (Mouse.LeftButton != MouseButtonState.Pressed) {
                Cursor = Cursors.Arrow;
            }
        }

        private void Drag(object sender, MouseButtonEventArgs e) {
            if (Mouse.LeftButton == MouseButtonState.Pressed) {
                Cursor = Cursors.SizeAll;
                // GetWindow returns null when the control is not inside a Window, and the
                // null-conditional call then skips the move.
                var window = Window.GetWindow(this);
                window?.DragMove();
            }
        }

        private void OnExit(object sender, RoutedEventArgs e) {
            // Cleanup runs before Close, while the window is still open, and a null action is
            // skipped.
            CleanUpAction?.Invoke();

            var window = Window.GetWindow(this);
            window?.Close();
        }
    }
}
