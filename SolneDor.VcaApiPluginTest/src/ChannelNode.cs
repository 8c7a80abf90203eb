/*
 * Wraps an ApiChannel in a WinForms tree node that keeps the channel and uses its name as label
 * and key.
 */
using SolneDor.VcaApi;
using System.Windows.Forms;

namespace SolneDor.VcaApiPluginTest
{
    public class ChannelNode : TreeNode
    {
        public readonly ApiChannel MyChannel;

        public ChannelNode(ApiChannel channel)
        {
            MyChannel = channel;
            Text = channel.Name;
            Name = channel.Name;
        }
    }
}
