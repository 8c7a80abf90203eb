using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;

namespace SolneDor.VcaApiPluginTest.Tests
{
    [TestFixture, Apartment(ApartmentState.STA)]
    public class PluginTesterTests
    {
        private static string InTestFolder(string file) => Path.Combine(TestContext.CurrentContext.TestDirectory, file);

        [Test]
        public void ShowsTheTestPluginAndFeedsTheSelectedChannel()
        {
            using (var form = new MainForm(InTestFolder("SolneDor.VcaApiTestPlugin.dll")))
            {
                form.Show();

                var device = (DeviceNode)form.PluginTree.Nodes.Cast<TreeNode>().Single();
                Assert.That(device.Text, Is.EqualTo("SolneDor AG Test Plugin Active"));
                var channel = (ChannelNode)device.Nodes.Cast<TreeNode>().Single();
                Assert.That(channel.Text, Is.EqualTo("Channel 1"));
                Assert.That(channel.Nodes.Cast<RuleNode>().Select(r => r.Text),
                    Is.EqualTo(new[] { "Tripwire 2", "Area 51", "Entrance 2", "Emergency Exit" }));

                form.PluginTree.SelectedNode = channel;
                var watch = Stopwatch.StartNew();
                while (form.LastMetaData == null && watch.ElapsedMilliseconds < 5000)
                {
                    Application.DoEvents();
                    Thread.Sleep(20);
                }
                Assert.That(form.LastMetaData?.Targets, Has.Count.EqualTo(2));
            }
        }

        [Test]
        public void TheSelectorFindsNoPluginInAnAssemblyWithoutADeviceOrAMissingFile()
        {
            var selector = new VcaPluginSelector();

            Assert.That(selector.LoadAndTest(InTestFolder("SolneDor.VcaApiPluginTest.exe")), Is.Empty);
            Assert.That(selector.LoadAndTest(InTestFolder("missing.dll")), Is.Empty);
            Assert.That(selector.GetDevice(), Is.Null);
        }
    }
}
