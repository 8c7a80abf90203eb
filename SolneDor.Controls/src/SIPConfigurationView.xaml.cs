using System.Windows;
using System.Windows.Controls;
using SolneDor.Controls.ViewModels;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaction logic for SIPConfigurationView.xaml
    /// </summary>
    public partial class SIPConfigurationView : UserControl
    {
        /// <summary>
        /// Code-behind only; all logic is in SIPConfigurationViewModel.
        /// </summary>
        public SIPConfigurationView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A password box can't be bound: it shows the password of the account chosen (its data context).
        /// </summary>
        private void Password_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ((PasswordBox)sender).Password = (e.NewValue as SIPSettingsViewModel)?.Password ?? string.Empty;
        }

        /// <summary>
        /// The password typed goes to the chosen account.
        /// </summary>
        private void Password_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (((PasswordBox)sender).DataContext is SIPSettingsViewModel account)
            {
                account.Password = ((PasswordBox)sender).Password;
            }
        }

    }
}
