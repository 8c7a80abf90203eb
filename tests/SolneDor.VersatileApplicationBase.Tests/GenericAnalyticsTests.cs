using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lanratra.Analytics.Contract.DataClasses;
using Lanratra.Analytics.Contract.Interfaces;
using NUnit.Framework;
using SolneDor.VersatileApplicationBase.GenericAnalytics;
using Alert = Lanratra.Analytics.Contract.DataClasses.Alert;

namespace SolneDor.VersatileApplicationBase.Tests
{
    /// <summary>
    /// The generic analytics module: a VcaApi plug-in is loaded as an analytics device, runs on trial when it is not
    /// certified, and its channel's alerts and tracking data arrive as the contract's, named by the plug-in's rules.
    /// </summary>
    [TestFixture]
    public class GenericAnalyticsTests
    {
        [Test]
        public void AnUncertifiedPluginRunsOnTrialAndItsChannelsAlertsNameThePluginsRules()
        {
            var selector = new VcaPluginSelector(false);
            string name = selector.LoadAndTest(typeof(SolneDor.VcaApiTestPlugin.VcaPlugin).Assembly.Location);

            Assert.AreEqual("Test Plugin Active", name);
            Assert.IsFalse(selector.PluginContainer.IsSigned);
            Assert.That(selector.PluginContainer.ExpiredAt, Is.EqualTo(DateTime.Now.AddHours(12)).Within(TimeSpan.FromMinutes(1)));

            var device = selector.PluginContainer.Plugin;
            Assert.AreEqual(0, device.Init());
            var channel = (ActiveChannel)device.CreateNewChannel("Gate", 5, "", 0);
            CollectionAssert.AreEqual(new[] { "1", "2", "3", "4" }, channel.GetRules().Select(r => r.ThirdPartyId));

            var alerts = new List<Alert>();
            var targets = new List<ObjectTrackingData>();
            channel.AlertOccurred += (sender, alert) => alerts.Add(alert);
            channel.MetaDataAvailable += (sender, metaData) => targets.AddRange(metaData.Data);
            Assert.AreEqual(0, channel.Init(32, 24, 3));
            var frame = new byte[32 * 24 * 3];
            for (int i = 0; i < 205 && alerts.Count == 0; i++)
            {
                frame[i % frame.Length] = (byte)i;
                channel.ProcessFrame(frame, 1000 + i);
            }

            Assert.IsNotEmpty(alerts, "the plug-in raises its alerts after 200 frames");
            Assert.AreEqual("1", alerts[0].ThirdPartyRuleId, "its alerts name the first rule");
            Assert.That(targets.Select(t => t.Id), Has.Member(37L), "the alert's object is tracked");
        }

        [Test]
        public void AFileThatIsNoPluginLoadsNothing()
        {
            string path = Path.GetTempFileName();
            try
            {
                var selector = new VcaPluginSelector(false);
                Assert.AreEqual(string.Empty, selector.LoadAndTest(path));
                Assert.IsNull(selector.PluginContainer);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
