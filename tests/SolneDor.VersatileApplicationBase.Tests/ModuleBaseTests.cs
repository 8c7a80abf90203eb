using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.VersatileApplicationBase.GenericDVR;
using SolneDor.VersatileApplicationBase.VaCommon;

namespace SolneDor.VersatileApplicationBase.Tests
{
    /// <summary>
    /// What every module shares: its entry in the shared configuration file, the check of a signed analytics plug-in
    /// and the tracking data it sends to its camera's device manager.
    /// </summary>
    [TestFixture]
    public class ModuleBaseTests
    {
        private string _folder;

        [SetUp]
        public void CreateFolder()
        {
            _folder = Path.Combine(Path.GetTempPath(), "va-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
        }

        [TearDown]
        public void RemoveFolder()
        {
            Directory.Delete(_folder, true);
        }

        [Test]
        public void ASecondModuleOfTheSameTypeGetsItsOwnEntry()
        {
            var file = Path.Combine(_folder, "va.conf.xml");
            new GenericDVRConfig(new FileSystem()) { Filename = file, BackupName = file + ".bk" }.Read(9);
            new GenericDVRConfig(new FileSystem()) { Filename = file, BackupName = file + ".bk" }.Read(10);

            var modules = new VersatileApplicationConfig(new FileSystem()) { Filename = file, BackupName = file + ".bk" }.GetAllConfigurationsAsNumberPair(false);

            CollectionAssert.AreEquivalent(new[] { 9, 10 }, modules.Select(m => m.ConfigID));
        }

        [Test]
        public void APluginSignedInAnotherOrderThanTheFolderListsItsFilesVerifies()
        {
            File.WriteAllText(Path.Combine(_folder, "first.dll"), "first");
            File.WriteAllText(Path.Combine(_folder, "second.dll"), "second");
            var files = Directory.GetFiles(_folder).Select(f => new FileInfo(f)).Reverse().ToList();
            var signing = new VcaApiSigning();
            signing.SignFiles("Maker", "Plugin", "x64", files, false, true);
            var signature = Path.Combine(_folder, "plugin.xml");
            signing.WriteXml(signature);

            var check = new VcaApiSigning();
            Assert.IsTrue(check.ReadXml(signature));
            Assert.IsTrue(check.VerifyHash());
        }

        [Test]
        public void TrackingDataForAnUnreachableDeviceManagerIsDroppedWithoutAnError()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var closed = (IPEndPoint)listener.LocalEndpoint;
            listener.Stop();
            var writer = new VaCommon.TrackingDataWriter(new DeviceLogger());

            Assert.DoesNotThrow(() => writer.SendTrackingData(new TrackingDataInformation("Device", 1, 2, closed, new byte[] { 1, 2, 3 }, 1000)));
        }
    }
}
