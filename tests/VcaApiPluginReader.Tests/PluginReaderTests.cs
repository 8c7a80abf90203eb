using System;
using System.IO;
using NUnit.Framework;
using VcaApiPluginReader;

namespace VcaApiPluginReader.Tests
{
    [TestFixture]
    public class PluginReaderTests
    {
        private string _folder;

        [SetUp]
        public void CreatePluginFolder()
        {
            _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(_folder);
        }

        [TearDown]
        public void DeletePluginFolder() => Directory.Delete(_folder, true);

        private VcaPluginInfo ReadFolderWith(string dllName)
        {
            File.Copy(Path.Combine(TestContext.CurrentContext.TestDirectory, dllName), Path.Combine(_folder, dllName));
            return new PluginReader(_folder).ReadPlugin();
        }

        [Test]
        public void ReadsTheTestPluginFolder()
        {
            var info = ReadFolderWith("SolneDor.VcaApiTestPlugin.dll");

            Assert.That(info.PluginName, Is.EqualTo("Test Plugin Active"));
            Assert.That(info.Manufacturer, Is.EqualTo("SolneDor AG"));
            // An AnyCPU plug-in takes the bitness of the reading process.
            Assert.That(info.Architecture, Is.EqualTo(Environment.Is64BitProcess ? Architecture.X64 : Architecture.X86));
            // The test plug-in has no IApiDevice2: object tracking, no LPR.
            Assert.That(info.CanObjectTracking, Is.True);
            Assert.That(info.CanLpr, Is.False);
            StringAssert.Contains("Plugin name, manufacturer, lpr and object tracking functionality were updated", info.StatusMessage);
        }

        [Test]
        public void AFolderWithoutAVcaImplementationIsReportedAndLeavesTheNamesEmpty()
        {
            var info = ReadFolderWith("VcaApiPluginReader.dll");

            Assert.That(info.PluginName, Is.Empty);
            Assert.That(info.Manufacturer, Is.Empty);
            StringAssert.Contains("No dll found with implemented Vca interface", info.StatusMessage);
        }

        [Test]
        public void AMissingFolderIsReportedInTheStatus()
        {
            var info = new PluginReader(Path.Combine(_folder, "missing")).ReadPlugin();

            Assert.That(info.PluginName, Is.Empty);
            StringAssert.Contains("Error occured while accessing the dll folder", info.StatusMessage);
        }
    }
}
