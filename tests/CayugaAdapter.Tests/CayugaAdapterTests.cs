using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using CoreServerStandIn;
using NUnit.Framework;
using Ocularis;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.Tests;
using SolneDor.DataAccess;
using SolneDor.ImageResources;

namespace CayugaAdapter.Tests
{
    /// <summary>
    /// The adapter as the client loads it, from the Adapters folder through the adapter repository,
    /// against the core server stand-in on 127.0.0.1, which reports no licence.
    /// </summary>
    public class CayugaAdapterTests
    {
        CoreServer _server;
        INVRAdapter _adapter;

        [OneTimeSetUp]
        public void FillAdaptersFolder()
        {
            // The adapter logs in as a product that keeps the media image cache, which WPF builds and Mono can't (its
            // Freezable.Freeze throws): the cache stands as a host built it before, and the WPF types on the way of a
            // login are taken as 059's tests take them.
            WpfUnderMono.Resolve();
            ImageCacheBuilt();

            string bin = Path.GetDirectoryName(typeof(NvrAdapterRepository).Assembly.Location);
            Directory.CreateDirectory(Path.Combine(bin, "Adapters"));
            File.Copy(Path.Combine(bin, "CayugaAdapter.dll"), Path.Combine(bin, "Adapters", "CayugaAdapter.dll"), true);
            NvrAdapterRepository.UseExecutingAssembly.Set();
        }

        // A method of its own, so that the cache's type is loaded only once WPF resolves.
        private static void ImageCacheBuilt()
        {
            typeof(ImageCacheManager).GetProperty(nameof(ImageCacheManager.StaticCachesInitialized)).SetValue(null, true);
        }

        [SetUp]
        public void Start()
        {
            _server = new CoreServer();
            _server.AddEntity(Below(new HeavyweightEntity((long)EntityID.LogicalRoot, "Site", EntityType.Installation, -1) { Enabled = true }));
            _server.AddEntity(Below(new Profile { ID = 30, Name = "Operators", Type = EntityType.UserGroup, Enabled = true }));
            _server.AddUser(Below(new User { ID = 20, Name = "operator", Type = EntityType.User, Enabled = true, ProfileID = 30 }), "secret");
            _server.AddEntity(Below(new HeavyweightEntity((long)EntityID.PhysicalRoot, "Devices", EntityType.PathDevices, -1) { Enabled = true }));
            _server.AddEntity(Below(new VideoServerEntity { ID = 40, Name = "Encoder", Type = EntityType.VideoServer, Enabled = true }, (long)EntityID.PhysicalRoot));
            _server.AddEntity(Below(new VideoSourceEntity { ID = 41, Name = "Gate", Type = EntityType.VideoInput, Enabled = true }, 40));
            _server.Start(0);
            _adapter = NvrAdapterRepository.GetAvailable().Single(d => d.GetINVRAdapter() is CayugaAdapter).GetINVRAdapter();
        }

        [TearDown]
        public void Stop()
        {
            InstallationManager.GetInstance().GetInstallationIDs().ForEach(id => InstallationManager.GetInstance().Disconnect(id));
            _server.Dispose();
        }

        private static VMSEntity Below(HeavyweightEntity entity, long physicalParent = -1)
        {
            var vmsEntity = entity.ToVMSEntity();
            vmsEntity.LogicalParent = entity.ID == (long)EntityID.LogicalRoot || entity.ID == (long)EntityID.PhysicalRoot ? -1 : 0;
            vmsEntity.PhysicalParent = physicalParent;
            return vmsEntity;
        }

        string Host { get { return "127.0.0.1:" + _server.Port; } }

        [Test]
        public void TheRepositoryCreatesTheAdapterThatDetectsTheCoreServerAndNoServerOnAClosedPort()
        {
            Assert.IsTrue(_adapter.Detect(Host, TimeSpan.FromSeconds(10)));

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Assert.IsFalse(_adapter.Detect("127.0.0.1:" + closedPort, TimeSpan.FromSeconds(10)));
        }

        [Test]
        public void ALoginIsRefusedForAWrongPasswordAndForAServerThatReportsNoLicence()
        {
            Assert.AreEqual(LoginResult.Failure, _adapter.Login(Host, "operator", "wrong", Authentication.Native, TimeSpan.FromSeconds(10)));
            StringAssert.Contains(((int)SolneDor.Base.ErrorCode.CorePasswordWrong).ToString(), _adapter.GetErrorString());

            // The right password gets through to the server, but without a licence read from it the
            // adapter does not log in and lists no cameras.
            Assert.AreEqual(LoginResult.Failure, _adapter.Login(Host, "operator", "secret", Authentication.Native, TimeSpan.FromSeconds(10)));
            Assert.IsEmpty(_adapter.Cameras());
            _adapter.Logout();
        }

        private static float[] Place(ViewPort viewport)
        {
            var location = viewport.GetLocation();
            return new[] { location.RelX, location.RelY, location.RelX2, location.RelY2 };
        }

        [Test]
        public void ALayoutTakesItsTilesFromTheTemplateOfItsGridAndAStoredGridOfAnUnknownSizeHasNone()
        {
            // The layout server works on the installation that the layouts are stored in, whose ID sequence names the tiles.
            var login = InstallationManager.GetInstance().Init(new ClientLoginInfo { Host = "127.0.0.1", Port = _server.Port, User = "operator", Password = "secret" });
            Assert.AreEqual(Error.OK, login.Result);
            GuidGenerate._InstallationId = login.ReturnValue;
            var installation = InstallationManager.GetInstance().GetInstallation(login.ReturnValue);

            // A new 2x3 layout: two rows of three tiles, row by row.
            var created = new CayugaLayout();
            created.Create(_adapter, new LayoutDescription { m_strGuid = "ZaldaLia.ViewLayout2x3" }, "Entrance");
            var tiles = created.Viewports().Cast<CayugaViewPort>().ToList();
            Assert.AreEqual(6, tiles.Select(tile => tile.GetID()).Distinct().Count());
            Assert.AreEqual(new[] { 1, 1 }, new[] { tiles[4].m_iRowIndex, tiles[4].m_iColIndex });
            Assert.AreEqual(new[] { .333f, .5f, .666f, 1f }, Place(tiles[4]));

            // A stored grid of three columns and two rows is the same template; its video tiles fill it in their order, and
            // the row of audio tiles that a grid layer keeps below them takes none.
            var stored = new CayugaLayout();
            var elements = new List<GridElement> { new GridElement(login.ReturnValue, 41, 0, 0), new GridElement(login.ReturnValue, 99, 1, 0) };
            stored.Parse(installation, _adapter, new GridLayerEntity(60, "Gate", 0, elements, 2, 3));
            Assert.AreEqual("60", stored.GetID());
            CollectionAssert.AreEqual(new[] { new[] { 0f, 0f, .333f, .5f }, new[] { .333f, 0f, .666f, .5f } }, stored.Viewports().Select(Place));

            var unknown = new CayugaLayout();
            unknown.Parse(installation, _adapter, new GridLayerEntity(61, "Wide", 0, elements, 2, 4));
            Assert.IsEmpty(unknown.Viewports());
        }

        [Test]
        public void AnAlarmTakesTheStateOfItsEventAndThePriorityOfItsScenarioOnTheClientsScale()
        {
            var scenario = new SolneDor.BusinessLogic.HeavyweightEntities.Alarm { ID = 50, Name = "Gate forced", Priority = 100 };
            Func<EventType, CayugaAdapter.STATE> state = type => new CayugaAdapter.Alarm(new HeavyweightEvent(1, type, 50, 0, DateTime.Now), scenario).AlarmState;
            Assert.AreEqual(CayugaAdapter.STATE.ACTIVE, state(EventType.AlarmTriggered));
            Assert.AreEqual(CayugaAdapter.STATE.ACTIVE, state(EventType.ALARM_STARTED_EVENT));
            Assert.AreEqual(CayugaAdapter.STATE.STOPPED, state(EventType.AlarmStopped));
            Assert.AreEqual(CayugaAdapter.STATE.CONFIRMED, state(EventType.AlarmConfirmed));
            Assert.AreEqual(CayugaAdapter.STATE.UNKNOWN, state(EventType.AlarmRejected));

            // The installation's priorities run from 10 to 191 (standard 100), the client's from 1 to 10.
            var alarm = new CayugaAdapter.Alarm(new HeavyweightEvent(1, EventType.AlarmTriggered, 50, 0, DateTime.Now), scenario);
            Assert.AreEqual(5, alarm.Priority);
            scenario.Priority = 10;
            Assert.AreEqual(1, alarm.Priority);
            scenario.Priority = 191;
            Assert.AreEqual(10, alarm.Priority);
        }
    }
}


namespace System.Windows.Media
{
    /// <summary>The type of the image cache's pictures, which 059's WPF stand-ins don't name.</summary>
    public abstract class ImageSource
    {
    }
}
