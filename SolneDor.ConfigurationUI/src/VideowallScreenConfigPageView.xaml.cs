using System.Windows;
using System.Windows.Controls;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Interaction logic for VideowallScreenConfigPageView.xaml
    /// </summary>
    public partial class VideowallScreenConfigPageView : UserControl
    {
        public VideowallScreenConfigPageView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A password box can't be bound: the SGS password goes to the view model as it is typed. Untouched, the box leaves
        /// the stored password as it is.
        /// </summary>
        private void Password_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((VideowallScreenConfigPageViewModel)DataContext).Password = PasswordInput.Password;
        }
    }
}
