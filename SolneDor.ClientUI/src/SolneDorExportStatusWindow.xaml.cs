namespace SolneDor.ClientUI
{
    using System.Windows;
    using System.Windows.Input;


    /// <summary>
    /// Interaction logic for SolneDorExportStatusWindow.xaml
    /// </summary>
    public partial class SolneDorExportStatusWindow : Window
    {

        /// <summary>
        /// creates a new SolneDorExportStatus window.
        /// </summary>
        /// <param name="viewModel">Viewmodel, which includes all necessary info.</param>
        public SolneDorExportStatusWindow(Controls.ExportStatusViewModel viewModel)
        {
            // Set viewmodel
            this.DataContext = viewModel;
            // Initialize windnow
            InitializeComponent();
            // Registers the window with the shared colour updater after InitializeComponent, so
            // the named elements already exist when colours are applied.
            Controls.ColorUpdater.RegisterUpdate(this);
        }

        /// <summary>
        /// The window's closeWindow button was clicked
        /// </summary>
        private void CloseWindow_Click(object sender, RoutedEventArgs e)
        {
            // Close the window
            this.Close();
        }

        /// <summary>
        /// The window's close button was clicked
        /// </summary>
        private void Close_button_Click(object sender, RoutedEventArgs e)
        {
            // Close the window
            this.Close();
        }

        /// <summary>
        /// The window's drag & drop handler was called
        /// </summary>
        private void Drag(object sender, MouseButtonEventArgs e)
        {
            // The window has no title bar, so dragging happens only through the top bar; DragMove
            // needs the left button held down, otherwise it throws.
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                // The cursor is set before DragMove because that call blocks until the button is
                // released.
                this.Cursor = Cursors.SizeAll;
                // Drag & Drop
                this.DragMove();
            }
        }

        private void ResetCursor(object sender, MouseEventArgs e)
        {
            // Mouse moves during a drag leave the move cursor in place; the first move after
            // release puts the arrow back.
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                this.Cursor = Cursors.Arrow;
            }
        }
    }
}
