/*
 * Code-behind for a search progress window. Closing it by any route sets Cancelled on its
 * ISearchProgressWindowViewModel DataContext, and pressing the left button on the element wired to
 * Drag moves the window.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using SolneDor.Controls;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaction logic for ISearchProgressWindow.xaml
    /// </summary>
    public partial class ISearchProgressWindow
    {
        public ISearchProgressWindow()
        {
            // Style resources are added before InitializeComponent so the XAML can find them while
            // it loads.
            Resources.AddStyleResources();
            InitializeComponent();
            Closing += OnClosing;
        }

        private void OnClosing(object sender, CancelEventArgs cancelEventArgs)
        {
            // Only a DataContext of ISearchProgressWindowViewModel is told; with any other
            // DataContext, the window closes without signalling cancellation.
            if (DataContext is ISearchProgressWindowViewModel)
            {
                ((ISearchProgressWindowViewModel)DataContext).Cancelled = true;
            }
        }

        private void Close_button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Drag(object sender, MouseButtonEventArgs e)
        {
            // DragMove runs only while the left button is down; the SizeAll cursor stays until
            // ResetCursor sees the button released.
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

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ColorUpdater.Update(this);
        }
    }
}
