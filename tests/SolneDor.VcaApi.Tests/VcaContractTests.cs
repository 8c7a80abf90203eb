using System;
using System.Collections.Generic;
using System.IO;
using NUnit.Framework;
using SolneDor.VcaApi;
using VcaApiPluginReader;

namespace SolneDor.VcaApi.Tests
{
    /// <summary>
    /// A plug-in on the extended contract: an LPR device without object tracking.
    /// </summary>
    public class LprDevice : IApiDevice2
    {
        public string PluginManufacture => "Test maker";
        public string PluginName => "Plate reader";
        public string PluginVersion => "1.0";
        public List<ApiChannel> Channels { get; set; } = new List<ApiChannel>();
        public event EventHandler DeviceChanged;
        public event EventHandler ErrorOccurred;
        public DeviceType PluginType => DeviceType.LPR;
        public List<Tuple<string, string>> ChannelTypesAvailable => null;
        public int Init() => 0;
        public ApiChannel CreateNewChannel(string name, long ID, string hostOrIP, int port) => null;
        public int DeleteChannel(string thirdPartyID) => -1;
        public void SetCredentials(string username, string password) { }
        public void SetExternalServiceParameters(string hostOrIP, int port) { }
        public void Dispose() { }
        public bool IsObjectTrackingAvailable => false;
        public bool IsLPRAvailable => true;
    }

    [TestFixture]
    public class VcaContractTests
    {
        [Test]
        public void TheReaderTakesLprAndTrackingFromTheExtendedDeviceContract()
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            var plugin = typeof(LprDevice).Assembly.Location;
            File.Copy(plugin, Path.Combine(folder, Path.GetFileName(plugin)));

            var info = new PluginReader(folder).ReadPlugin();
            Directory.Delete(folder, true);

            Assert.That(info.PluginName, Is.EqualTo("Plate reader"), info.StatusMessage);
            Assert.That(info.Manufacturer, Is.EqualTo("Test maker"));
            Assert.That(info.CanLpr, Is.True);
            Assert.That(info.CanObjectTracking, Is.False);
        }
    }
}
