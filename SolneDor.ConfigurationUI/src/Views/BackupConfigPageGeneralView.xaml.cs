using System.Windows;
using System.Windows.Controls;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The page ConfigPageFactory shows for its view model (the DataContext).
    /// </summary>
    public partial class BackupConfigPageGeneralView : UserControl
    {
        public BackupConfigPageGeneralView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A password box can't be bound: its text goes to the view model as it is typed. Untouched, the boxes leave the
        /// stored password as it is.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((BackupGeneralConfigPageViewModel)DataContext).BackupPassword = PasswordBox.Password;
        }

        private void PasswordRepeatBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((BackupGeneralConfigPageViewModel)DataContext).BackupPasswordRepeat = PasswordRepeatBox.Password;
        }
    }
}
