using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SolneDor.TextResources;

namespace SolneDor.ClientUI
{
    /// <summary>
    /// Interaction logic for ProductIDView.xaml
    /// </summary>
    public partial class ProductIDView : Window
    {
        #region Constructor

        /// <summary>
        /// Default constructor
        /// </summary>
        public ProductIDView()
        {
            InitializeComponent();

            if (OemResources.IsZaldaLiaVersion)
            {
                // Partner edition replaces the licensing link in the message text; the replace
                // does nothing if the XAML text no longer contains the exact vendor address.
                ProductIDMessage.Text = ProductIDMessage.Text.Replace("http://www.vendor.example/support/licensing", "http://www.partner.example/support/recorderlicensing");
                // Every "INR" in the message becomes "SLC", including occurrences inside other
                // words.
                ProductIDMessage.Text = ProductIDMessage.Text.Replace("INR", "SLC");
            }
        }

        #endregion  // Constructor

        #region Events
        /// <summary>
        /// This function is used to close the window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Close_button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


        /// <summary>
        /// drag window using mouse
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Drag(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // PreviewMouseDown fires for any button, but DragMove requires the left button down,
            // so other clicks never start a drag.
            if (Mouse.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                this.Cursor = Cursors.SizeAll;
                this.DragMove();
            }
        }

        /// <summary>
        /// changes the cursor back to arrow after dragging
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ResetCursor(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The SizeAll cursor set while dragging stays until a mouse move with the left button
            // released.
            if (Mouse.LeftButton != System.Windows.Input.MouseButtonState.Pressed)
            {
                this.Cursor = Cursors.Arrow;
            }
        }


        private void OK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        #endregion  // Events
    }
}
