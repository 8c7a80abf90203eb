namespace SolneDor.ClientUI
{
    using System.Diagnostics;
    using System.Windows;

    using Microsoft.Win32;

    using SolneDor.Controls;
    using SolneDor.TextResources;

    /// <summary>
    /// Interaction logic for ActivateProductOfflineView.xaml
    /// </summary>
    public partial class ActivateProductOfflineView : DefaultWindowBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ActivateProductOfflineView"/> class.
        /// constructor of <see cref="ActivateProductOfflineView"/>
        /// </summary>
        public ActivateProductOfflineView()
        {
            this.InitializeComponent();

            // For the IsZaldaLiaVersion variant the XAML texts are rewritten after
            // InitializeComponent; each Replace only changes anything if the exact substring is
            // present in the XAML text.
            if (OemResources.IsZaldaLiaVersion)
            {
                // The link target is replaced inside the run text, and that text then also becomes
                // the hyperlink's NavigateUri below, so the displayed link and the opened address
                // stay the same.
                this.TextBlockLinkRun.Text = this.TextBlockLinkRun.Text.Replace(
                    "https://www.vendor-video.example/en/service/support/licensing",
                    "http://www.partner.example/support/recorderlicensing");

                this.TextBlockLinkText.Text = this.TextBlockLinkText.Text.Replace("INR", "SLC");
                this.UploadLicenseMessage.Text = this.UploadLicenseMessage.Text.Replace("Solnedor.key", "License.key");
            }

            // Must run after the replacement above; System.Uri throws if the run text is not an
            // absolute URI, so the XAML text has to stay a plain address.
            this.TextBlockHyperlink.NavigateUri = new System.Uri(this.TextBlockLinkRun.Text);

        }

        /// <summary>
        /// Button Import was pressed.
        /// </summary>
        /// <param name="sender">Sender element.</param>
        /// <param name="e">Activity parameters.</param>
        private void ButtonImport_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        /// <summary>
        /// Cancel button was pressed.
        /// </summary>
        /// <param name="sender">Sender element.</param>
        /// <param name="e">Activity parameters.</param>
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Select button was pressed.
        /// </summary>
        /// <param name="sender">Sender element.</param>
        /// <param name="e">Activity parameters.</param>
        private void ButtonSelect_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            // The filter accepts both .key and .zip files under one localized description.
            dialog.Filter = Resource1.License_SaveDialogFilterDescription + "|*.key;*.zip";
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Only the chosen path is stored; the file is not read here, and the caller reads
                // FileTextBox after DialogResult is true.
                this.FileTextBox.Text = dialog.FileName;
            }
        }

        /// <summary>
        /// Makes a hyperlink clickable.
        /// </summary>
        /// <param name="sender">The sender element.</param>
        /// <param name="e">Click-Event parameters.</param>
        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // Opens the address with the shell's default handler; setting Handled stops any
            // further navigation handling of the request.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
    }
}
