using System;
using System.Collections.Generic;
using Moq;
using NUnit.Framework;
using SolneDor.ACSPluginAPI;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.VersatileApplicationBase.GenericAccessControl;
using GenericAccessControlEntity = SolneDor.BusinessLogic.HeavyweightEntities.GenericAccessControl;

namespace SolneDor.VersatileApplicationBase.Tests
{
    /// <summary>
    /// The generic access control module: a door event of the plug-in announces the access point's trigger of that
    /// event, and an access point's action controls its door, as the runtime created both entities.
    /// </summary>
    [TestFixture]
    public class GenericAccessControlTests
    {
        private const long DoorId = 7;

        /// <summary>A first-version plug-in (what the module's plug-in folder holds) with one door.</summary>
        private class DoorPlugin : ACSPlugin
        {
            public readonly ACSDoor Door = new ACSDoor(DoorId, "Door A");
            public readonly List<Tuple<long, ACSDoorControl>> Controls = new List<Tuple<long, ACSDoorControl>>();

            public DoorPlugin()
            {
                Door.AddDoorEvent(ACSDoorEvent.ACCESS_DENIED);
                Door.AddDoorEvent(ACSDoorEvent.ACCESS_GRANTED);
            }

            public string PluginManufacturer => "Test";
            public string PluginName => "Doors";
            public string PluginVersion => "1";
            public string PluginUUID => "0a6b2c4e-1111-4222-8333-444455556666";
            public bool CanAuthenticate => false;
            public string DefaultUsername => "";
            public string DefaultPassword => "";
            public bool CanSetHostOrIP => true;
            public bool CanSetPort => true;
            public int DefaultPort => 80;
            public Dictionary<long, ACSDoor> Doors => new Dictionary<long, ACSDoor> { { DoorId, Door } };
            public void SetCredentials(string username, string password) { }
            public void SetExternalServiceParameters(string hostOrIP, int port) { }
            public ACSError Init() => ACSError.OK;
            public ACSError Shutdown() => ACSError.OK;
            public ACSError GetDoorState(long doorID, out ACSDoorState doorState) { doorState = default(ACSDoorState); return ACSError.OK; }

            public ACSError ControlDoor(long doorID, ACSDoorControl doorControl)
            {
                Controls.Add(Tuple.Create(doorID, doorControl));
                return ACSError.OK;
            }

            public event Action<string> LogEvent;
            public event Action<ACSError> ErrorEvent;
            public ACSError RegisterForDoorEvents(long doorID, ACSDoorEvent doorEvent, Action<long, ACSDoorEvent, string, string, long, long> callback) => Door.RegisterForDoorEvents(doorEvent, callback);
            public ACSError DeregisterForDoorEvents(long doorID, ACSDoorEvent doorEvent, Action<long, ACSDoorEvent, string, string, long, long> callback) => Door.DeregisterForDoorEvents(doorEvent, callback);
        }

        /// <summary>An entity of the tree whose children are looked up in the test's entities.</summary>
        private class TreeEntity : LightweightEntity
        {
            private readonly Dictionary<long, LightweightEntity> _tree;

            public TreeEntity(Dictionary<long, LightweightEntity> tree, long id, string name, EntityType type, params long[] children)
                : base(Guid.Empty, id, name, type, 0, true, 0)
            {
                _tree = tree;
                tree[id] = this;
                foreach (long child in children)
                {
                    PhysicalChildrenIDs.Add(child);
                }
            }

            protected override LightweightEntity GetLightweightEntity(long id) => _tree.TryGetValue(id, out var entity) ? entity : null;
        }

        private readonly Dictionary<long, LightweightEntity> _tree = new Dictionary<long, LightweightEntity>();
        private readonly List<Trigger> _announced = new List<Trigger>();
        private DoorPlugin _plugin;
        private GenericAccessControlDevice _device;

        [SetUp]
        public void SetUp()
        {
            _tree.Clear();
            _announced.Clear();
            new TreeEntity(_tree, 100, "Controller", EntityType.GenericAccessControl, 200);
            var accessPoint = new TreeEntity(_tree, 200, "Door A", EntityType.GenericAccessControlPoint, 301, 302, 401);
            new TreeEntity(_tree, 301, "Lock Access Point", EntityType.GenericAccessControlLockDoorControl);
            new TreeEntity(_tree, 302, "Unlock Access Point", EntityType.GenericAccessControlUnlockDoorControl);
            new TreeEntity(_tree, 401, "Access Point Access Denied", EntityType.GenericAccessControlAccessDeniedTrigger);

            var entityAgent = new Mock<IEntityAgent>();
            entityAgent.Setup(a => a.GetLightweightEntity(It.IsAny<long>())).Returns((long id) => _tree.TryGetValue(id, out var e) ? e : null);
            entityAgent.Setup(a => a.GetHeavyweightEntityByID<GenericAccessPoint>(200, It.IsAny<VmsTimeout>()))
                .Returns(new MethodResult<GenericAccessPoint>(new GenericAccessPoint { ID = 200, ExternalID = DoorId, Enabled = true }));
            entityAgent.Setup(a => a.NextId).Returns(900);
            var eventAgent = new Mock<IEventAgent>();
            eventAgent.Setup(a => a.Announce(It.IsAny<HeavyweightEvent>(), It.IsAny<VmsTimeout>()))
                .Callback((HeavyweightEvent e, VmsTimeout _) => _announced.Add((Trigger)e));

            _plugin = new DoorPlugin();
            _device = new GenericAccessControlDevice(entityAgent.Object, eventAgent.Object, 100)
            {
                GenericAccessControlEntity = new GenericAccessControlEntity { ID = 100 },
                Plugin = new ACSPluginConverter().Convert(_plugin)
            };
            var mapping = new AccessControlObjectsToEntityMappingCache();
            mapping.AddAccessPoint(DoorId, accessPoint);
            _device.SetAccessControlObjectsToEntityMapping(mapping);
            _device.RegisterDoorEvents();
        }

        [Test]
        public void ADoorEventAnnouncesTheAccessPointsTriggerOfThatEvent()
        {
            _plugin.Door.NotifyDoorEvent(ACSDoorEvent.ACCESS_DENIED, "denied", "Smith", 42, 5000);
            _plugin.Door.NotifyDoorEvent(ACSDoorEvent.ACCESS_GRANTED, "granted", "Jones", 43, 6000);

            Assert.AreEqual(1, _announced.Count, "the access point has no trigger for granted access");
            Assert.AreEqual(401, _announced[0].SourceID);
            Assert.AreEqual("Door A / Smith / 42 / denied", _announced[0].TriggerText);
        }

        [Test]
        public void AnActionOfAnAccessPointControlsItsDoorAndAnUnknownActionDoesNothing()
        {
            _device.HandleTrigger(302);
            _device.HandleTrigger(301);
            _device.HandleTrigger(999);

            CollectionAssert.AreEqual(new[] { Tuple.Create(DoorId, ACSDoorControl.UNLOCK_DOOR), Tuple.Create(DoorId, ACSDoorControl.LOCK_DOOR) }, _plugin.Controls);
        }
    }
}
