using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using NUnit.Framework;
using SolneDor.EventInterface;

namespace SolneDor.LenelOnGuard.SEIPlugin.Tests
{
    /// <summary>
    /// The plug-in as the event interface host uses it once its signature check has passed: created
    /// in the host's directory (holding EventPlugins\SolneDor.LenelOnGuard.SEIPlugin\), its device
    /// initialised with the user's parameters, against the OpenAccess stand-in.
    /// </summary>
    public class OnGuardSeiPluginTests
    {
        [Test]
        public void DeviceConnectsListsTheHardwareAndTurnsABridgeEventIntoAStateChange()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using (var server = new OpenAccessServer.OpenAccessServer(port, "operator", "s3cret", "id-1"))
            {
                server.TrustCertificate();
                server.Start();
                server.AddInstance("Lnl_Panel", new { ID = 1, Name = "Panel 1" });
                server.AddInstance("Lnl_Reader", new { ReaderID = 2, PanelID = 1, Name = "Front door" });
                server.AddInstance("Lnl_AlarmInput", new { ID = 9, PanelID = 1, AlarmPanelID = 3, InputID = 4, Name = "Window" });

                Environment.CurrentDirectory = TestContext.CurrentContext.TestDirectory;
                var device = new OnGuardSeiPlugin().CreateDevice();
                var stateChanges = new BlockingCollection<StateChangedEventArgs>();
                device.StateChangedCallback = (sender, change) => stateChanges.Add(change);
                device.Init(
                    new[] { new SeiParameter("Host or IP", "127.0.0.1"), new SeiParameter("Username", "operator"), new SeiParameter("Password", "s3cret", true) },
                    new[] { new SeiParameter("Port", port.ToString()) });
                try
                {
                    var items = device.GetItems().ToList();
                    Assert.AreEqual(new[] { "OnGuard System", "Panel 1" }, items.Select(i => i.Name));
                    Assert.AreEqual(new[] { "Front door", "Window" }, items[1].ChildItems.Select(i => i.Name));
                    StateChangedEventArgs change;
                    do
                    {
                        Assert.IsTrue(stateChanges.TryTake(out change, 10000), "not subscribed");
                    } while (change.ItemId != items[0].Id || change.NewStateId != 1001);
                    Assert.AreEqual(1001, device.GetItemState(items[0].Id), "system item Connected");

                    server.PublishEvent(new { event_type = 4, event_subtype = 1, controller_id = 1, device_id = 2, subdevice_id = 0, event_source_name = "Front door" });

                    var frontDoor = items[1].ChildItems.First();
                    do
                    {
                        Assert.IsTrue(stateChanges.TryTake(out change, 10000), "no state change");
                    } while (change.ItemId != frontDoor.Id);
                    Assert.AreEqual(201, change.NewStateId, "Door Forced Open");
                    Assert.AreEqual(201, device.GetItemState(frontDoor.Id));
                }
                finally
                {
                    device.Dispose();
                }
            }
        }
    }
}
