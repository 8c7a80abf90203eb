/*
 * Code-behind for the export dialog. It hosts the configuration panel and wires that panel's
 * buttons and size picker to the ExportMainViewModel held in DataContext. Each export button
 * validates through the view model, writes the configuration back, and then starts a server or
 * client export on a cloned view model. Closing also saves the configuration before setting
 * DialogResult.
 */
using System.Windows;
using System.Windows.Controls;
using SolneDor.Controls.ViewModels.Export;
using SolneDor.Media.Adapter;
using SolneDor.TextResources;
using System.Windows.Forms;

namespace SolneDor.Controls.Export
{
    public partial class ExportMainView
    {
        /// <summary>
        /// The cast throws if DataContext holds another type, and a null DataContext gives null.
        /// </summary>
        private ExportMainViewModel ViewModel => (ExportMainViewModel) this.DataContext;

        public ExportMainView()
        {
            ColorUpdater.RegisterUpdate(this);
            // Add styles from SolneDor.Controls assembly 
            this.Resources.AddStyleResources();
           
            InitializeComponent();
            
            // Handlers are attached after InitializeComponent, because the named child controls
            // exist only from then on.
            ExportConfigurationControl.ExportPathButton.Click += ExportPathSelect_Click;
            ExportConfigurationControl.FolderSize.SelectionChanged += FolderSize_SelectionChanged;
            ExportConfigurationControl.ExportButton.Click += Export_Click;
            ExportConfigurationControl.ExportAndCloseButton.Click += ExportAndClose_Click;
            ExportConfigurationControl.CloseButton.Click += CloseWindow_Click;
        }

        private void ExportPathSelect_Click(object sender, RoutedEventArgs e)
        {
            var folderBrowserDialog = new FolderBrowserDialog();
            // Cancelling the folder dialog leaves the current path unchanged.
            if (folderBrowserDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
            ViewModel.ExportPath = folderBrowserDialog.SelectedPath;
        }

        private void FolderSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ViewModel == null) return;

            // Maps the selected media code to a maximum size; "U" and any code not listed fall to
            // 100.
            switch (ExportConfigurationControl.FolderSize.SelectedValue.ToString())
            {
                case "CD":
                    // 80 min uncompressed -> up to 700 megabyte
                    ViewModel.MaximumSize = 700;
                    break;
                case "DVD":
                    //DVD-Video 4.7GB
                    ViewModel.MaximumSize = 4812;
                    break;
                case "DVD2":
                    //DVD-Video (DL) 8.8GB
                    ViewModel.MaximumSize = 8704;
                    break;
                case "BD":
                    //BD-Video  25GB
                    ViewModel.MaximumSize = 25600;
                    break;
                case "BD2":
                    //BD-Video ( Dual Layer )  50GB
                    ViewModel.MaximumSize = 51200;
                    break;
                case "U":
                default:
                    ViewModel.MaximumSize = 100;
                    break;

            }
        }

        private void ExportAndClose_Click(object sender, RoutedEventArgs e)
        {
            if (!ViewModel.Validate()) return;
            DoExport();
            // Setting DialogResult closes the window shown with ShowDialog, so this happens only
            // after a valid export has been started.
            DialogResult = true;
        }

        private void Export_Click(object sender, RoutedEventArgs e)
        {
            if (!ViewModel.Validate()) return;
            DoExport();
        }

        private void DoExport()
        {
            // The configuration is written back before cloning so the copy starts with the user's
            // current settings.
            ViewModel.UpdateConfiguration();

            // The export runs on the object Clone returns, not on the view model bound to the
            // dialog.
            var _clientViewModel = (ExportMainViewModel)ViewModel.Clone();
            // The export kind comes from the Tag of the selected combo box item, and anything
            // other than ExportType.Server runs as a client export.
            var selectedValue = (ExportType) ((ComboBoxItem) ExportConfigurationControl.ExportType.SelectedItem).Tag;

            if (selectedValue == ExportType.Server)
            {
                _clientViewModel.StartExportServer();
            }
            else
            {
                _clientViewModel.StartExportClient();
            }
        } 

        private void CloseWindow_Click(object sender, RoutedEventArgs e)
        {
            ((ExportMainViewModel) this.DataContext).UpdateConfiguration();
            // Unlike the export buttons, closing skips validation.
            DialogResult = true;
        }
    }
}
