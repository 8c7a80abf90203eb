using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SolneDor.TextResources;

namespace SolneDor.ClientUI
{
    public partial class AddLicenseWindow : Window
    {
        #region Constructor

        /// <summary>
        /// default Constructor of add license window
        /// </summary>
        public AddLicenseWindow()
        {
            InitializeComponent();

            if (OemResources.IsZaldaLiaVersion)
            {
                // Partner edition swaps the default license file name in the message text; if the
                // XAML text no longer contains "Solnedor.key" the replace leaves it unchanged.
                UploadLicenseMessage.Text = UploadLicenseMessage.Text.Replace("Solnedor.key", "License.key");
            }
        }

        #endregion  // Constructor

        #region Events
        /// <summary>
        /// confirms the dialog
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">RoutedEventArgs</param>
        void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        /// <summary>
        /// Handles both the title bar close button and the cancel button, so either one closes the
        /// dialog with a false result.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// lets the user choose a license file
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">RoutedEventArgs</param>
        void Button_Click_1(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();

            // One filter entry covers both .key and .zip files; the description comes from
            // resources and the pattern is fixed here.
            dialog.Filter = Resource1.License_SaveDialogFilterDescription + "|*.key;*.zip";

            // The chosen path is copied to the text box only on OK, so cancelling keeps whatever
            // was typed before.
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                fileTextBox.Text = dialog.FileName;
            }

        }

        /// <summary>
        /// drag window using mouse
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Drag(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // PreviewMouseDown fires for any button, but DragMove requires the left button down,
            // so the check keeps other clicks from starting a drag.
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
            // The whole window handles PreviewMouseMove, so the SizeAll cursor set during a drag
            // stays until the mouse moves with the left button released.
            if (Mouse.LeftButton != System.Windows.Input.MouseButtonState.Pressed)
            {
                this.Cursor = Cursors.Arrow;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }
        #endregion  // Events


    }
}
