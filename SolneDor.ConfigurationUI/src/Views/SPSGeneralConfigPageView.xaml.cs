using System.Windows;
using System.Windows.Controls;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The page ConfigPageFactory shows for its view model (the DataContext).
    /// </summary>
    public partial class SPSGeneralConfigPageView : UserControl
    {
        public SPSGeneralConfigPageView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A password box can't be bound: its text goes to the view model as it is typed. Untouched, the box leaves the
        /// stored password as it is.
        /// </summary>
        private void Password_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((SPSGeneralConfigPageViewModel)DataContext).Password = PasswordBox.Password;
        }
    }
}
