using System.Windows;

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
    }
}
