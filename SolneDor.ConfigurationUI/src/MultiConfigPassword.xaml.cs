using System.Windows;
using System.Windows.Controls;
using SolneDor.BusinessLogic;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Interactionlogic for MultiConfigPassword.xaml
    /// </summary>
    public partial class MultiConfigPassword
    {
        public MultiConfigPassword()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A password box can't be bound: its text goes to the setting's view model as it is typed.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (DataContext is MultiConfigViewModel<string> viewModel)
            {
                viewModel.Value = PasswordBox.Password;
            }
        }
    }
}
