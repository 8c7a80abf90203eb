/*
 * Code-behind for a search feedback dialog. Both of its buttons report a DialogResult of true, and
 * the window can be moved by dragging with the left button.
 */
using System.Windows;
using System.Windows.Input;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaction logic for ISearchUserFeedbackWindow.xaml
    /// </summary>
    public partial class ISearchUserFeedbackWindow
    {
        public ISearchUserFeedbackWindow()
        {
            Resources.AddStyleResources();
            InitializeComponent();
        }

        private void Drag(object sender, MouseButtonEventArgs e)
        {
            // Shows the SizeAll cursor while moving, which ResetCursor turns back to Arrow once
            // the button is released.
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

        private void Close_button_Click(object sender, RoutedEventArgs e)
        {
            SetDialogResult();
            Close();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // In WPF, setting DialogResult on a window opened with ShowDialog also closes it, so
            // this button ends the dialog too.
            SetDialogResult();
        }

        private void SetDialogResult()
        {
            DialogResult = true;
        }
    }
}
