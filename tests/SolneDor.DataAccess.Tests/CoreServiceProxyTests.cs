using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using CoreServerStandIn;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.DataAccess;
using SolneDor.DataAccess.Srpc;

namespace SolneDor.DataAccess.Tests
{
    /// <summary>
    /// CoreServiceProxyImpl against the core server stand-in, created as CoreServiceAgent creates it.
    /// </summary>
    public class CoreServiceProxyTests
    {
        private static VmsTimeout Timeout => VmsTimeout.FromSeconds(10);
        private CoreServer _server;
        private CoreServiceProxyImpl _proxy;

        [SetUp]
        public void Start()
        {
            _server = new CoreServer();
            _server.AddEntity(new VMSEntity(1, EntityType.Installation) { Name = "Site", Enabled = true, Configuration = new byte[0] });
            _server.AddEntity(new VMSEntity(10, EntityType.VideoSource) { Name = "Gate", LogicalParent = 1, LogicalIndex = 1, Configuration = new byte[] { 1, 2 } });
            _server.AddEntity(new VMSEntity(11, EntityType.VideoSource) { Name = "Hall", LogicalParent = 1, LogicalIndex = 0, Configuration = new byte[0] });
            _server.AddUser(20, "operator", "secret", 1);
            _server.Start(0);
            var protocol = new SrpcCommunicationProtocol { RemoteHost = IPAddress.Loopback.ToString(), RemotePort = _server.Port, ServiceID = 1 };
            Assert.AreEqual(Error.OK, protocol.Init());
            _proxy = new CoreServiceProxyImpl(protocol, new SrpcRequestNameRepository(new SrpcVersion3RequestNameIdentifierProvider()));
        }

        [TearDown]
        public void Stop()
        {
            _proxy.Dispose();
            _server.Dispose();
        }

        [Test]
        public void ListsTheEntityTreeSetsAnEntityAndReadsItBack()
        {
            var cameraTypes = new List<int> { (int)EntityType.VideoSource };
            var tree = _proxy.GetEntitiesAsTree(1, cameraTypes, true, (int)TreeType.LOGICAL, Timeout);
            Assert.AreEqual(Error.OK, tree.Result);
            CollectionAssert.AreEqual(new[] { "Hall", "Gate" }, tree.ReturnValue.Children.Select(child => child.Name));
            CollectionAssert.AreEqual(new byte[] { 1, 2 }, tree.ReturnValue.Children[1].Configuration);

            var camera = new VMSEntity(12, EntityType.VideoSource) { Name = "Yard", Enabled = true, Configuration = new byte[] { 7 }, LogicalParent = 1, LogicalIndex = 5, Description = "north" };
            Assert.AreEqual(Error.OK, _proxy.SetEntity(camera, Timeout));

            var read = _proxy.GetEntityByID(12, true, Timeout).ReturnValue;
            Assert.AreEqual("Yard", read.Name);
            Assert.AreEqual("north", read.Description);
            CollectionAssert.AreEqual(new byte[] { 7 }, read.Configuration);
            var cameras = _proxy.GetEntitiesAsTree(1, cameraTypes, false, (int)TreeType.LOGICAL, Timeout).ReturnValue;
            CollectionAssert.AreEqual(new[] { "Hall", "Gate", "Yard" }, cameras.Children.Select(child => child.Name));
        }

        [Test]
        public void UnknownEntitiesAndServicesAreNotFound()
        {
            Assert.AreEqual(new Error(ErrorCode.ObjectNotFound), _proxy.GetEntityByID(99, false, Timeout).Result);
            Assert.AreEqual(new Error(ErrorCode.ObjectNotFound), _proxy.LocateService(99, Timeout).Result);
            Assert.AreEqual(Error.OK, _proxy.RegisterService(30, EntityType.VideoSource, "recorder", 60100, Timeout));
            var located = _proxy.LocateService(30, Timeout).ReturnValue;
            Assert.AreEqual("recorder", located.ServiceHost);
            Assert.AreEqual(60100, located.ServicePort);
        }

        [Test]
        public void LogsInWithTheSaltedPasswordAndItsToken()
        {
            Assert.AreEqual(new Error(ErrorCode.CorePasswordWrong), _proxy.IsAuthorized("operator", CryptUtils.CreateHashFromSaltAndPass(_server.Salt, "wrong"), null, Timeout).Result);
            var login = _proxy.IsAuthorized("operator", CryptUtils.CreateHashFromSaltAndPass(_server.Salt, "secret"), null, Timeout);
            Assert.AreEqual(20, login.ReturnValue.Item1);
            Assert.AreEqual(Error.OK, _proxy.ValidateToken(login.ReturnValue.Item2, Timeout));
            Assert.AreEqual(new Error(ErrorCode.CoreTokenInvalid), _proxy.ValidateToken(new byte[16], Timeout));
        }

        [Test]
        public void SubscribersAreNotifiedAndEventsAreQueried()
        {
            var received = new List<VMSEvent>();
            var changed = new ManualResetEventSlim();
            _proxy.VmsEventReceived += evt => { lock (received) received.Add(evt); changed.Set(); };
            Assert.AreEqual(Error.OK, _proxy.Subscribe(1, 2, 0, new List<long> { (long)EventType.EntityChanged }, new List<long>(), "operator", Timeout));

            Assert.AreEqual(Error.OK, _proxy.SetStatus(10, 3, Timeout));
            Assert.AreEqual(Error.OK, _proxy.SetEntity(new VMSEntity(13, EntityType.VideoSource) { Name = "Dock", Configuration = new byte[0] }, Timeout));
            Assert.IsTrue(changed.Wait(TimeSpan.FromSeconds(10)));
            Assert.AreEqual(13, received.Single().SourceID);

            var ofDock = _proxy.GetEvents(null, null, new long[] { 13 }, null, null, null, 0, 0, 0, Timeout).ReturnValue;
            Assert.AreEqual(EventType.EntityChanged, ofDock.Single().Type);
            var statusChanges = _proxy.GetEvents(null, new[] { EventType.EntityStatusChanged }, null, null, null, null, 0, 0, 0, Timeout).ReturnValue;
            Assert.AreEqual(10, statusChanges.Single().SourceID);
        }
    }
}
