using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography;
using Moq;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.Base.PluginSystem;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.DataAccess.Srpc.Requests;
using SolneDor.EventInterface;
using SolneDor.VersatileApplicationBase.AxisBodyCamConnector;
using SolneDor.VersatileApplicationBase.EventInterface;
using SolneDor.VersatileApplicationBase.GenericDVR;

namespace SolneDor.VersatileApplicationBase.Tests
{
    /// <summary>A door system's SEI plug-in: one door whose "open" action opens it, which it reports as state and event.</summary>
    public class DoorSeiPlugin : SeiPlugin
    {
        public override IEnumerable<SeiItemTypeInfo> GetItemTypeInfos() => new[] { new SeiItemTypeInfo(1, "Door", new[] { 10, 11 }, new[] { 20 }, new[] { 30 }) };
        public override IEnumerable<SeiTypeInfo> GetStateTypeInfos() => new[] { new SeiTypeInfo(10, "Closed"), new SeiTypeInfo(11, "Open") };
        public override IEnumerable<SeiTypeInfo> GetEventTypeInfos() => new[] { new SeiTypeInfo(20, "Opened") };
        public override IEnumerable<SeiTypeInfo> GetActionTypeInfos() => new[] { new SeiTypeInfo(30, "Open") };
        public override IEnumerable<SeiParameter> GetRequiredParameters() => new[] { new SeiParameter("Host") };
        public override SeiDevice CreateDevice() => new DoorSeiDevice();
    }

    public class DoorSeiDevice : SeiDevice
    {
        private string _host;
        public override void Init(IEnumerable<SeiParameter> requiredParameters, IEnumerable<SeiParameter> optionalParameters)
        {
            base.Init(requiredParameters, optionalParameters);
            _host = requiredParameters.Single().Value;
        }

        public override IEnumerable<SeiItem> GetItems() => new[] { new Door() };
        public override int GetItemState(int itemId) => 10;

        public override void ExecuteAction(int itemId, int actionTypeId)
        {
            RaiseStateChanged(new StateChangedEventArgs { ItemId = itemId, NewStateId = 11 });
            RaiseEventOccured(new EventOccuredEventArgs { ItemId = itemId, EventId = 20, Time = DateTime.Now, Description = "opened at " + _host });
        }

        private class Door : SeiItem
        {
            public Door() : base(7, "Door 7", 1) { }
        }
    }

    [TestFixture]
    public class EventInterfaceAndBodyCamTests
    {
        private readonly List<HeavyweightEntity> _added = new List<HeavyweightEntity>();
        private readonly Dictionary<long, int> _statuses = new Dictionary<long, int>();
        private readonly List<Trigger> _announced = new List<Trigger>();
        private string _folder;
        private long _nextId;

        [SetUp]
        public void SetUp()
        {
            _folder = Path.Combine(Path.GetTempPath(), "va-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
        }

        [TearDown]
        public void TearDown()
        {
            try { Directory.Delete(_folder, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }

        private Mock<IEntityAgent> EntityAgent(HeavyweightEntity tree)
        {
            var agent = new Mock<IEntityAgent>();
            agent.Setup(a => a.GetHeavyweightEntitiesAsTree(tree.ID, It.IsAny<List<int>>(), It.IsAny<int>(), It.IsAny<VmsTimeout>())).Returns(new MethodResult<HeavyweightEntity>(tree));
            agent.Setup(a => a.NextId).Returns(() => ++_nextId);
            agent.Setup(a => a.AddEntity(It.IsAny<HeavyweightEntity>(), It.IsAny<long>(), It.IsAny<long>(), It.IsAny<long>(), It.IsAny<long>(), It.IsAny<VmsTimeout>()))
                .Callback((HeavyweightEntity e, long p, long pi, long l, long li, VmsTimeout _) => _added.Add(e)).Returns(Error.OK);
            agent.Setup(a => a.SetStatus(It.IsAny<long>(), It.IsAny<int>(), It.IsAny<VmsTimeout>())).Callback((long id, int status, VmsTimeout _) => _statuses[id] = status).Returns(Error.OK);
            agent.Setup(a => a.SetEntity(It.IsAny<HeavyweightEntity>(), It.IsAny<VmsTimeout>())).Returns(Error.OK);
            return agent;
        }

        [Test]
        public void TheEventInterfaceModuleRunsItsPluginsDeviceAndTurnsAnActionIntoTheItemsStateAndEventTrigger()
        {
            File.Copy(typeof(DoorSeiPlugin).Assembly.Location, Path.Combine(_folder, "DoorPlugin.dll"));
            var device = new EventInterfaceDeviceEntity { ID = 50, RequiredParameters = { new EventInterfaceParameter { Name = "Host", Value = "panel-1" } } };
            var entityAgent = EntityAgent(device);
            var eventAgent = new Mock<IEventAgent>();
            eventAgent.Setup(a => a.Announce(It.IsAny<HeavyweightEvent>(), It.IsAny<VmsTimeout>())).Callback((HeavyweightEvent e, VmsTimeout _) => _announced.Add((Trigger)e));
            var installation = Mock.Of<IInstallationFacade>(f => f.EntityAgent == entityAgent.Object && f.EventAgent == eventAgent.Object);
            var configFactory = Mock.Of<IConfigFactory>(f => f.Create(4) == new EventInterfaceConfig(new FileSystem()) { ServiceID = 600, PluginPath = _folder });
            var fileSystem = new FileSystem();
            var runtime = new EventInterfaceRuntime(4, configFactory, Mock.Of<IInstallationRepository>(r => r.GetInstallationFacade(It.IsAny<Guid>()) == installation),
                new PluginContainerFactory(fileSystem, new DefaultAssemblyLoader(), new SeiPluginValidator(fileSystem, SHA1.Create(), new EmbeddedResourceCertificateReader())));

            runtime.SrpcCallBack(new StartDeviceReq { EntityID = 50 }.ToGObject(), 1);

            var item = _added.OfType<EventInterfaceItem>().Single();
            Assert.AreEqual(("Door 7", 7, 1), (item.Name, item.ItemId, item.TypeId));
            var closed = _added.OfType<EventInterfaceStateTrigger>().Single(t => t.StateId == 10);
            var open = _added.OfType<EventInterfaceStateTrigger>().Single(t => t.StateId == 11);
            var opened = _added.OfType<EventInterfaceEventTrigger>().Single();
            var action = _added.OfType<EventInterfaceAction>().Single();
            Assert.AreEqual(1, _statuses[closed.ID], "the door's current state");

            runtime.SrpcCallBack(new TriggerActionReq { ServiceID = 50, ActionID = action.ID }.ToGObject(), 1);

            Assert.AreEqual((0, 1), (_statuses[closed.ID], _statuses[open.ID]));
            Assert.AreEqual(opened.ID, _announced.Single().SourceID);
            Assert.AreEqual("opened at panel-1", _announced.Single().TriggerText, "the device was opened with the entity's parameter");
            runtime.Dispose();
        }

        private class LoggedInAxisBodyCamRuntime : AxisBodyCamRuntime
        {
            public LoggedInAxisBodyCamRuntime(IConfigFactory configFactory) : base(8, configFactory, Mock.Of<IInstallationRepository>())
            {
            }

            public void LoggedIn(IEntityAgent entityAgent, RuntimeAxisBodyCamConnector entity) => OnConnectAsServiceSucceeded(entityAgent, entity);
        }

        [Test]
        public void TheBodyCamModuleServesItsEntitysCredentialsAndKeepsTheUsersACameraRegisters()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var entity = new RuntimeAxisBodyCamConnector { ID = 800, IpAddress = "127.0.0.1", ListeningPort = port, UserName = "cam", Password = "secret", Path = _folder, HttpsCertificate = new CertificateData { EnableSsl = false } };
            var entityAgent = new Mock<IEntityAgent>();
            entityAgent.Setup(a => a.SetEntity(It.IsAny<HeavyweightEntity>(), It.IsAny<VmsTimeout>())).Returns(Error.OK);
            var runtime = new LoggedInAxisBodyCamRuntime(Mock.Of<IConfigFactory>(f => f.Create(8) == new AxisBodyCamConfig(new FileSystem())));
            runtime.LoggedIn(entityAgent.Object, entity);
            try
            {
                using (var client = new HttpClient())
                {
                    var denied = new HttpRequestMessage(HttpMethod.Get, $"http://127.0.0.1:{port}/auth/v1.0") { Headers = { { "X-Auth-User", "cam" }, { "X-Auth-Key", "wrong" } } };
                    Assert.AreEqual(HttpStatusCode.Unauthorized, client.SendAsync(denied).Result.StatusCode);

                    var auth = client.SendAsync(new HttpRequestMessage(HttpMethod.Get, $"http://127.0.0.1:{port}/auth/v1.0") { Headers = { { "X-Auth-User", "cam" }, { "X-Auth-Key", "secret" } } }).Result;
                    Assert.AreEqual(HttpStatusCode.OK, auth.StatusCode);
                    Assert.AreEqual($"http://127.0.0.1:{port}/v1.0/storage", auth.Headers.GetValues("X-Storage-Url").Single());

                    var user = new HttpRequestMessage(HttpMethod.Put, $"http://127.0.0.1:{port}/v1.0/storage/Users/abc")
                    {
                        Headers = { { "X-Auth-Token", auth.Headers.GetValues("X-Auth-Token").Single() }, { "X-Object-Meta-Active", "true" }, { "X-Object-Meta-Name", "Officer Kim" } },
                        Content = new ByteArrayContent(new byte[0])
                    };
                    Assert.AreEqual(HttpStatusCode.Created, client.SendAsync(user).Result.StatusCode);
                }
            }
            finally
            {
                runtime.Dispose();
            }

            Assert.AreEqual("Officer Kim", entity.GetUserMetadata("abc").Name);
            entityAgent.Verify(a => a.SetEntity(entity, It.IsAny<VmsTimeout>()));
        }

        [Test]
        public void AConfiguredGenericDvrModuleIsListedWithItsModuleType()
        {
            var file = Path.Combine(_folder, "va.conf.xml");
            new GenericDVRConfig(new FileSystem()) { Filename = file, BackupName = file + ".bk" }.Read(9);

            var modules = new VersatileApplicationConfig(new FileSystem()) { Filename = file, BackupName = file + ".bk" }.GetAllConfigurationsAsNumberPair(false);

            Assert.AreEqual((int)VaModuleType.GenericDVR, modules.Single(m => m.ConfigID == 9).Type);
        }
    }
}
