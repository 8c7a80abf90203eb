using System;
using System.IO;
using NUnit.Framework;

namespace SolneDor.SEIPluginConfiguration.Tests
{
    public class SEIPluginConfigurationSerializerTests
    {
        private string _file;

        [SetUp]
        public void WriteAConfiguration()
        {
            var door = new SeiItemType { Id = "10", Name = "Door", ThirdPartyId = "Lnl_Reader" };
            door.StateTypes.Add(new SeiStateType { Id = "1", Name = "Open", ThirdPartyId = "OPEN", Priority = 5 });
            door.AssignedEventTypes.Add(new SeiEventType { Id = "100", Name = "Forced" });
            door.AddProperty("panel", "3");
            var config = new SEIPluginConfig { PluginName = "Sample" };
            config.ItemTypes.Add(door);
            config.NativeEventTypes.Add(new SeiEventType { Id = "100", Name = "Forced", Children = { new SeiEventType { Id = "101", Name = "Forced again" } } });

            _file = Path.GetTempFileName();
            SEIPluginConfigurationSerializer.WritePluginConfiguration(config, _file);
        }

        [TearDown]
        public void Remove() => File.Delete(_file);

        [Test]
        public void ReadPluginConfiguration_GivesBackWhatWasWritten()
        {
            var config = SEIPluginConfigurationSerializer.ReadPluginConfiguration(_file);

            Assert.AreEqual("Sample", config.PluginName);
            var door = config.ItemTypes[0];
            Assert.AreEqual(new[] { "10", "Door", "Lnl_Reader" }, new[] { door.Id, door.Name, door.ThirdPartyId });
            Assert.IsTrue(door.Active);
            Assert.AreEqual(5, door.StateTypes[0].Priority);
            Assert.AreEqual("100", door.AssignedEventTypes[0].Id);
            Assert.AreEqual("3", door.Properties["panel"]);
            Assert.AreEqual("101", config.NativeEventTypes[0].Children[0].Id);
        }

        [Test]
        public void ReadPluginConfiguration_RefusesAnEditedOrUncheckedFile()
        {
            File.WriteAllText(_file, File.ReadAllText(_file).Replace("Sample", "Edited"));
            var edited = Assert.Throws<SeiPluginConfigurationException>(() => SEIPluginConfigurationSerializer.ReadPluginConfiguration(_file));
            StringAssert.Contains("does not match checksum", edited.Message);

            File.WriteAllText(_file, "<SEIPluginConfiguration/>");
            var unchecked_ = Assert.Throws<SeiPluginConfigurationException>(() => SEIPluginConfigurationSerializer.ReadPluginConfiguration(_file));
            StringAssert.Contains("Cannot find checksum", unchecked_.Message);
        }

        [Test]
        public void AddProperty_RefusesASecondValueForAKey()
        {
            var type = new SeiActionType();
            type.AddProperty("k", "1");
            Assert.Throws<ArgumentException>(() => type.AddProperty("k", "2"));
        }
    }
}
