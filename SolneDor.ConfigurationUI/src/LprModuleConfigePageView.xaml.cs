using System.Windows.Controls;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Interaction logic for LprModuleConfigePageView.xaml
    /// </summary>
    public partial class LprModuleConfigePageView : UserControl
    {
        public LprModuleConfigePageView()
        {
            // InitializeComponent must run first; named controls stay null until the XAML loads.
            this.InitializeComponent();
        }

        /// <summary>
        /// A password box can't be bound: its text goes to the view model as it is typed. Untouched, the box leaves the
        /// stored SQL password as it is.
        /// </summary>
        private void SqlPassword_PasswordChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            ((ViewModels.LPR.LPRModuleConfigPageViewModel)DataContext).SqlPassword = textBox7.Password;
        }
    }
}
