using GalaSoft.MvvmLight;
using Microsoft.Win32;
using Lanratra.Export;
using Lanratra.Export.Advanced.UI;
using SolneDor.TextResources;
using System.Windows;
using System.Windows.Input;
using ImageResources = SolneDor.ImageResources;
using Lanratra.Export.Contract;
using System.Windows.Controls;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaktionslogik für AviExportView.xaml
    /// </summary>
    public partial class AviExportView : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AviExportView"/> class.
        /// </summary>
        public AviExportView()
        {
            // Style resources are added before InitializeComponent so that the XAML can resolve
            // them while the window is being built.
            ResourceDictionaryExtensions.AddStyleResources(Resources);
            InitializeComponent();
        }

        /// <summary>
        /// Handles the Click event of the Close_button control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void Close_button_Click(object sender, RoutedEventArgs e)
        {
            // With no AviExportViewModel as DataContext there is no export to cancel, and the
            // window still closes.
            var ctx = DataContext as AviExportViewModel;
            if (ctx != null)
            {
                // Export abbrechen
                ctx.CancelExport();
            }

            // Closing always follows the cancel call, so the window never stays open waiting for
            // the export to stop.
            Close();
        }

        /// <summary>
        /// Resets the cursor.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs" /> instance containing the event data.</param>
        private void ResetCursor(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Handles the mouse button
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                // Set the cursor to the arrow
                Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Drags the specified sender.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs" /> instance containing the event data.</param>
        private void Drag(object sender, MouseButtonEventArgs e)
        {
            // Handles the mouse button
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                // Set the cursor to the all
                Cursor = Cursors.SizeAll;
                // DragMove only works while the left button is down, which the check above
                // ensures; it blocks until the button is released.
                DragMove();
            }
        }

        /// <summary>
        /// Handles the Click event of the Button control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult also closes the window when it was opened with ShowDialog; on a
            // window shown modelessly it throws.
            this.DialogResult = true;
        }
    }
}
