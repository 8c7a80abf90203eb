using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using SolneDor.VcaApi;

namespace SolneDor.VcaApiTestPlugin.Tests
{
    [TestFixture]
    public class TestPluginTests
    {
        [Test]
        public void AnalysesFramesAndRaisesItsEventsInTurn()
        {
            ApiDevice device = new VcaPlugin();
            var channel = device.CreateNewChannel("Gate", 7, "localhost", 0);
            Assert.That(device.Channels, Has.Member(channel));
            Assert.That(channel.Rules, Has.Count.EqualTo(4));

            var states = new List<ChannelState>();
            var events = new List<string>();
            List<Alert> alerts = null;
            List<Count> counts = null;
            channel.ChannelStateChanged += (s, e) => states.Add(channel.GetChannelState);
            channel.MetaDataAvailable += (s, e) => events.Add("metadata");
            channel.AlertOccurred += (s, e) => alerts = channel.GetAlerts();
            channel.CountChanged += (s, e) => counts = channel.GetCountList();
            channel.ChannelChanged += (s, e) => events.Add("changed");
            channel.ErrorOccured += (s, e) => events.Add("error");
            Assert.That(channel.InitActiveChannel(320, 240, 3), Is.EqualTo(0));

            // The second frame differs from the first in one pixel, at x 100, y 50: the first target is centred there.
            var frame = new byte[320 * 240 * 3];
            channel.ProcessFrame(frame, 0);
            frame[(50 * 320 + 100) * 3 + 1] = 200;
            var target = channel.ProcessFrame(frame, 0).Targets[0].Boundingbox;
            Assert.That(target.X + target.Width / 2, Is.EqualTo(100 / 320.0).Within(1e-9));
            Assert.That(target.Y + target.Height / 2, Is.EqualTo(50 / 240.0).Within(1e-9));

            for (var i = 2; i < 360; i++)
            {
                channel.ProcessFrame(frame, 0);
            }

            Assert.That(states, Is.EqualTo(new[] { ChannelState.Sending, ChannelState.AlertingAndSending }));
            Assert.That(alerts.Select(a => a.TObject.Classification),
                Is.EqualTo(new[] { TrackingObjectClassification.Human, TrackingObjectClassification.Vehicle }));
            Assert.That(counts.Select(c => c.Counter), Is.EqualTo(new long[] { 300, 690 }));
            // Metadata comes from frame 151 to 250; channel-changed and error fire once each.
            Assert.That(events.Count(e => e == "metadata"), Is.EqualTo(100));
            Assert.That(events.Where(e => e != "metadata"), Is.EqualTo(new[] { "changed", "error" }));
        }

        [Test]
        public void AChannelWithoutRulesKeepsAnalysingFramesPastTheAlertRange()
        {
            ApiDevice device = new VcaPlugin();
            var channel = device.CreateNewChannel("Gate", 7, "localhost", 0);
            channel.Rules.Clear();
            Assert.That(channel.InitActiveChannel(320, 240, 3), Is.EqualTo(0));

            var frame = new byte[320 * 240 * 3];
            for (var i = 0; i < 260; i++)
            {
                Assert.That(channel.ProcessFrame(frame, 0), Is.Not.Null);
            }
        }
    }
}
