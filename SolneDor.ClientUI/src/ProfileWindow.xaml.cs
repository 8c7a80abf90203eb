/*
 * Backs the profile dialog and turns the DelegateUtils.WaitCursor flag off while it is open. The
 * constructor saves and clears the flag before loading the XAML, and OnClosed restores it. The
 * flag therefore comes back whether OK, with a true DialogResult, or the close button ends the
 * dialog.
 */
using System.Windows;
using System.Windows.Input;
using SolneDor.Base;

namespace SolneDor.ClientUI {
    /// <summary>
    /// Interaction logic for ProfileWindow.xaml
    /// </summary>
    public partial class ProfileWindow : Window {
        /// <summary>
        /// Holds the WaitCursor value from before this window opened, which OnClosed puts back.
        /// </summary>
        private readonly bool _cursorState;

        public ProfileWindow() {
            _cursorState = DelegateUtils.WaitCursor;
            DelegateUtils.WaitCursor = false;
            InitializeComponent();
        }

        private void ButtonOkClick(object sender, RoutedEventArgs e) {
            DialogResult = true;
        }

        private void Close_button_Click(object sender, RoutedEventArgs e) {
            Close();
        }

        private void Drag(object sender, MouseButtonEventArgs e) {
            if (Mouse.LeftButton == MouseButtonState.Pressed) {
                Cursor = Cursors.SizeAll;
                DragMove();
            }
        }

        private void ResetCursor(object sender, MouseEventArgs e) {
            if (Mouse.LeftButton != MouseButtonState.Pressed) {
                Cursor = Cursors.Arrow;
            }
        }

        protected override void OnClosed(System.EventArgs e) {
            DelegateUtils.WaitCursor = _cursorState;
            base.OnClosed(e);
        }
    }
}
