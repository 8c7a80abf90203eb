/*
 * Code-behind for a draggable window that lists cameras: pressing the left button moves the window
 * under a move cursor, moving the mouse without the button down restores the arrow, and a change
 * of list selection is passed to the ICPAViewModel held in DataContext.
 */
namespace SolneDor.ClientUI
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Forms;
    using System.Windows.Threading;
    using SolneDor.BusinessLogic;
    using SolneDor.DataAccess;
    using Xceed.Wpf.Toolkit.PropertyGrid;
    using Xceed.Wpf.Toolkit;
    using System.IO.Compression;
    using SolneDor.Base;

    using SolneDor.Controls;

    public partial class ICPAWindow : Window
    {
        public ICPAWindow()
        {
            InitializeComponent();
            SolneDor.Controls.ColorUpdater.RegisterUpdate(this);
        }

        private void ResetCursor(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (Mouse.LeftButton != System.Windows.Input.MouseButtonState.Pressed)
            {
                Cursor = System.Windows.Input.Cursors.Arrow;
            }
        }

        private void Drag(object sender, MouseButtonEventArgs e)
        {
            // DragMove requires the left button to be down, so this check keeps it from being
            // called in any other state.
            if (Mouse.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                Cursor = System.Windows.Input.Cursors.SizeAll;
                DragMove();
            }
        }

        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // When the selection is cleared, SelectedItem is null, and that null reaches
            // CameraSelectionChanged unchanged.
            if (DataContext != null && DataContext is ICPAViewModel)
            {

                (DataContext as ICPAViewModel).CameraSelectionChanged((ICPACameraObject)listViewCameras.SelectedItem);

            }
        }

    }
}
