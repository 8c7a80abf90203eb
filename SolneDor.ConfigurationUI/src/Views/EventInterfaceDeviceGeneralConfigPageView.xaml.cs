using System.Windows;
using System.Windows.Controls;
using SolneDor.ConfigurationUI.ViewModels.EventInterface;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The page ConfigPageFactory shows for its view model (the DataContext).
    /// </summary>
    public partial class EventInterfaceDeviceGeneralConfigPageView : UserControl
    {
        public EventInterfaceDeviceGeneralConfigPageView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A password box can't be bound: its text goes to its parameter as it is typed. Untouched, the box leaves the
        /// parameter's stored value as it is.
        /// </summary>
        private void Parameter_PasswordChanged(object sender, RoutedEventArgs e)
        {
            var passwordBox = (PasswordBox)sender;
            ((EventInterfaceParameterViewModel)passwordBox.DataContext).Value = passwordBox.Password;
        }
    }
}
