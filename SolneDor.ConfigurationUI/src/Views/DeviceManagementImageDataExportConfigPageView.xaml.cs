using System.Windows;
using System.Windows.Controls;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The page ConfigPageFactory shows for its view model (the DataContext).
    /// </summary>
    public partial class DeviceManagementImageDataExportConfigPageView : UserControl
    {
        public DeviceManagementImageDataExportConfigPageView()
        {
            InitializeComponent();
        }

        private DeviceManagementImageDataExportConfigPageViewModel ViewModel => (DeviceManagementImageDataExportConfigPageViewModel)DataContext;

        // A password box can't be bound: a new password goes to the view model as it is typed, with its length, which
        // the page shows as stars. Untouched, a box leaves the stored password as it is.
        private void BackupPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ViewModel.BackupPassword = BackupPasswordInput.Password;
            ViewModel.BackupPasswordLength = BackupPasswordInput.Password.Length;
        }

        private void ManualExportPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ViewModel.ManualExportPassword = ManualExportPasswordInput.Password;
            ViewModel.ManualExportPasswordLength = ManualExportPasswordInput.Password.Length;
        }

        // The folder buttons are enabled only where the device manager runs on this machine, whose folders the dialog
        // shows.
        private void SelectBackupPath_Click(object sender, RoutedEventArgs e)
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog { SelectedPath = ViewModel.BackupPath })
            {
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    ViewModel.BackupPath = dialog.SelectedPath;
                }
            }
        }

        private void SelectManualExportTempPath_Click(object sender, RoutedEventArgs e)
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog { SelectedPath = ViewModel.ManualExportTempPath })
            {
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    ViewModel.ManualExportTempPath = dialog.SelectedPath;
                }
            }
        }
    }
}
