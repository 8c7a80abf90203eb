using System.Windows;
using System.Windows.Input;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The device finder (a DeviceFinderViewModel): the devices found on the network, to add to the configuration.
    /// </summary>
    public partial class DeviceFinderView : Window
    {
        public DeviceFinderView()
        {
            InitializeComponent();
        }

        // The view model adds the selected device on Enter (Ctrl+Enter also opens its configuration).
        private void Devices_KeyDown(object sender, KeyEventArgs e)
        {
            ((DeviceFinderViewModel)DataContext).OnKeyPressed(e);
        }
    }
}
