using System;
using System.IO;
using System.Linq;
using NUnit.Framework;
using SolneDor.EventInterface;
using SolneDor.SEIPluginConfiguration;

namespace SolneDor.SEIFramework.Configuration.Tests
{
    public class SeiConfigurationManagerTests
    {
        public class DoorConfigurationManager : SeiConfigurationManager
        {
            public DoorConfigurationManager(SEIPluginConfig config) : base(config) { }
        }

        /// <summary>An active door type (two active states, one inactive) and an inactive camera type.</summary>
        public static SEIPluginConfig DoorSystem()
        {
            var door = new SeiItemType { Id = "10", Name = "Door", ThirdPartyId = "Lnl_Reader" };
            door.StateTypes.Add(new SeiStateType { Id = "1", Name = "Open", ThirdPartyId = "OPEN", EntryEvent = "DOOR_OPENED", Priority = 5 });
            door.StateTypes.Add(new SeiStateType { Id = "2", Name = "Forced", ThirdPartyId = "FORCED", EntryEvent = "DOOR_FORCED", Priority = 1 });
            door.StateTypes.Add(new SeiStateType { Id = "3", Name = "Locked", ThirdPartyId = "LOCKED", EntryEvent = "LOCK", Priority = 0, Active = false });
            door.AssignedEventTypes.Add(new SeiEventType { Id = "100", Name = "Forced" });
            door.ActionTypes.Add(new SeiActionType { Id = "50", Name = "Open door", ThirdPartyId = "open" });
            var config = new SEIPluginConfig { PluginName = "Doors" };
            config.ItemTypes.Add(door);
            config.ItemTypes.Add(new SeiItemType { Id = "11", Name = "Camera", ThirdPartyId = "Lnl_Camera", Active = false });
            config.NativeEventTypes.Add(new SeiEventType { Id = "100", Name = "Forced", ThirdPartyId = "forced", Children = { new SeiEventType { Id = "101", Name = "Forced twice" } } });
            config.CustomEventTypes.Add(new SeiEventType { Id = "200", Name = "Custom", Children = { new SeiEventType { Id = "201", Name = "Custom child" } } });
            return config;
        }

        [Test]
        public void ConfigurationFileIsTurnedIntoTheTypesThePluginReports()
        {
            var file = Path.GetTempFileName();
            SEIPluginConfigurationSerializer.WritePluginConfiguration(DoorSystem(), file);
            var manager = new DoorConfigurationManager(SEIPluginConfigurationSerializer.ReadPluginConfiguration(file));
            File.Delete(file);

            var door = manager.GetItemTypeInfos().Single();
            Assert.AreEqual(10, door.Id);
            Assert.AreEqual(new[] { 1, 2, SeiConfigurationManager.UNKNOWN_STATE_TYPE_ID }, door.StateTypeIds);
            Assert.AreEqual(new[] { 100 }, door.EventTypeIds);
            Assert.AreEqual(new[] { 50 }, door.ActionTypeIds);
            Assert.AreEqual(new[] { 100, 101, 200 }, manager.GetEventTypeInfos().Select(e => e.Id));
            Assert.AreEqual(10, manager.GetItemTypeId("Lnl_Reader"));
            Assert.AreEqual("Lnl_Reader", manager.GetItemTypeThirdPartyId(10));
            Assert.AreEqual("50", manager.FindActionByTid(10, "open").Id);
            Assert.AreEqual("Forced", manager.FindEventTypeByTID("forced").Name);
        }

        [Test]
        public void UnknownTypesAndUnreadableIdsAreReported()
        {
            var config = DoorSystem();
            var manager = new DoorConfigurationManager(config);
            Assert.Throws<ArgumentException>(() => manager.GetItemTypeId("Lnl_Alarm"));
            Assert.IsNull(manager.FindActionById(10, 51));
            Assert.IsNull(manager.FindEventTypeByTID("unknown"));

            config.ItemTypes[0].ActionTypes.Add(new SeiActionType { Id = "lock", Name = "Lock", ThirdPartyId = "lock" });
            Assert.Throws<SeiException>(() => manager.GetActionTypeInfos());
        }
    }
}
