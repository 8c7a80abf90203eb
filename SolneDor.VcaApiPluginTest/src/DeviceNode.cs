/*
 * Wraps an ApiDevice in a WinForms tree node that keeps the device for later lookup.
 */
using SolneDor.VcaApi;
using System.Windows.Forms;

namespace SolneDor.VcaApiPluginTest
{
    public class DeviceNode : TreeNode
    {
        public readonly ApiDevice MyDevice;

        public DeviceNode(ApiDevice device)
        {
            MyDevice = device;
            // Label and key join manufacturer and plugin name with one space; for example, "X" and
            // "Y" give "X Y".
            Text = device.PluginManufacture + " "+ device.PluginName;
            Name = device.PluginManufacture + " " + device.PluginName;
        }
    }
}
