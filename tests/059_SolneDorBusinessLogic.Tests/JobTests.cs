using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Net;
using System.Threading;
using CoreServerStandIn;
using Moq;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.BusinessLogic.Camera;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.MediaStream;
using SolneDor.BusinessLogic.ViewerCore;
using SolneDor.DataAccess;
using SolneDor.DataAccess.ImageExport;
using SolneDor.DataAccess.Srpc;

namespace SolneDor.BusinessLogic.Tests
{
    /// <summary>
    /// The jobs of 059 through its own code: events against the core server stand-in of 062,
    /// and the offline viewer on an exported sequence. The jobs the stand-in cannot serve yet
    /// (login through InstallationFacade, the entity tree through EntityAgentImpl) are marked
    /// with what it lacks.
    /// </summary>
    public class JobTests
    {
        private static VmsTimeout Timeout => VmsTimeout.FromSeconds(10);

        private static CoreServiceProxyImpl Connect(CoreServer server, long serviceID)
        {
            var protocol = new SrpcCommunicationProtocol { RemoteHost = IPAddress.Loopback.ToString(), RemotePort = server.Port, ServiceID = serviceID };
            Assert.AreEqual(Error.OK, protocol.Init());
            return new CoreServiceProxyImpl(protocol, new SrpcRequestNameRepository(new SrpcVersion3RequestNameIdentifierProvider()));
        }

        [Test]
        public void AUserLogsInWithTheServersSaltAndAWrongPasswordIsRefused()
        {
            using (var server = new CoreServer())
            {
                server.AddEntity(new VMSEntity(1, EntityType.Installation) { Name = "Site", Enabled = true, Configuration = new byte[0] });
                server.AddUser(20, "operator", "secret", 1);
                server.Start(0);

                var protocol = new SrpcCommunicationProtocol { RemoteHost = IPAddress.Loopback.ToString(), RemotePort = server.Port, ServiceID = 1 };
                Assert.AreEqual(Error.OK, protocol.Init());
                using (var proxy = new CoreServiceProxyImpl(protocol, new SrpcRequestNameRepository(new SrpcVersion3RequestNameIdentifierProvider())))
                {
                    // The crypto agent fetches the salt the password is hashed with.
                    var crypto = new CryptoAgent();
                    Assert.AreEqual(Error.OK, crypto.Init(new CryptoProxyImpl(protocol)));
                    Assert.AreEqual(server.Salt, crypto.Salt);

                    var entityAgent = new Mock<IEntityAgent>();
                    entityAgent.SetupGet(agent => agent.InstallationID).Returns(Guid.NewGuid());
                    entityAgent.Setup(agent => agent.GetHeavyweightEntitiesByType<User>(It.IsAny<EntityType>(), It.IsAny<VmsTimeout>())).Returns(new MethodResult<List<User>>(new List<User>()));
                    entityAgent.Setup(agent => agent.GetHeavyweightEntitiesByType<Group>(It.IsAny<EntityType>(), It.IsAny<VmsTimeout>())).Returns(new MethodResult<List<Group>>(new List<Group>()));
                    entityAgent.Setup(agent => agent.GetHeavyweightEntitiesByType<WeeklyTimeRange>(It.IsAny<EntityType>(), It.IsAny<VmsTimeout>())).Returns(new MethodResult<List<WeeklyTimeRange>>(new List<WeeklyTimeRange>()));
                    entityAgent.Setup(agent => agent.GetHeavyweightEntitiesByType<Calendar>(It.IsAny<EntityType>(), It.IsAny<VmsTimeout>())).Returns(new MethodResult<List<Calendar>>(new List<Calendar>()));
                    var auth = new AuthorizationAgentImpl();
                    Assert.AreEqual(Error.OK, auth.Init(proxy, entityAgent.Object, new ServiceEntitySharingAgent(), new ServiceEntityRestrictingAgent(),
                                                        new Mock<SolneDor.BusinessLogic.ITokenProvider>().Object, new Mock<ILicenseAgent>().Object, new Mock<IEventAgent>().Object));

                    var refused = auth.IsAuthenticatedWithHashedPass("operator", CryptUtils.CreateHashFromSaltAndPass(crypto.Salt, "wrong"), null, Timeout);
                    Assert.AreEqual(new Error(ErrorCode.CorePasswordWrong), refused.Result);

                    var login = auth.IsAuthenticatedWithHashedPass("operator", CryptUtils.CreateHashFromSaltAndPass(crypto.Salt, "secret"), null, Timeout);
                    Assert.AreEqual(Error.OK, login.Result);
                    Assert.AreEqual(20, login.ReturnValue.Item1);
                    Assert.IsNotEmpty(login.ReturnValue.Item2, "no token");
                    auth.Dispose();
                    crypto.Dispose();
                }
            }
        }

        [Test]
        public void AnEventRaisedOnTheServerReachesTheEventAgentsSubscribers()
        {
            using (var server = new CoreServer())
            {
                server.AddEntity(new VMSEntity(1, EntityType.Installation) { Name = "Site", Enabled = true, Configuration = new byte[0] });
                server.AddEntity(new VMSEntity(10, EntityType.VideoSource) { Name = "Gate", LogicalParent = 1, Configuration = new byte[0] });
                server.AddUser(20, "operator", "secret", 1);
                server.Start(0);

                var installationID = Guid.NewGuid();
                var entityAgent = new Mock<IEntityAgent>();
                entityAgent.SetupGet(agent => agent.InstallationID).Returns(installationID);

                using (var listening = Connect(server, 1))
                using (var other = Connect(server, 2))
                {
                    var eventAgent = new EventAgentImpl();
                    Assert.AreEqual(Error.OK, eventAgent.Init(listening, entityAgent.Object));
                    // A client subscribes once it has a profile.
                    Assert.AreEqual(Error.OK, eventAgent.SetCurrentProfile(new Profile { ID = 30 }, null));

                    var received = new List<HeavyweightEvent>();
                    var arrived = new ManualResetEventSlim();
                    eventAgent.HeavyweightEventReceived += evt =>
                    {
                        lock (received)
                        {
                            received.Add(evt);
                        }
                        arrived.Set();
                    };

                    // Another client changes the camera's status; the server raises the event.
                    Assert.AreEqual(Error.OK, other.SetStatus(10, 3, Timeout));

                    Assert.IsTrue(arrived.Wait(TimeSpan.FromSeconds(10)), "no event reached the subscriber");
                    var evtReceived = received.First();
                    Assert.AreEqual(10, evtReceived.SourceID);
                    Assert.AreEqual(EventType.EntityStatusChanged, evtReceived.Type);
                    Assert.AreEqual(installationID, evtReceived.InstallationID);
                    eventAgent.Dispose();
                }
            }
        }

        [Test]
        public void AnEventAnnouncedByTheEventAgentIsKeptByTheServer()
        {
            using (var server = new CoreServer())
            {
                server.AddEntity(new VMSEntity(1, EntityType.Installation) { Name = "Site", Enabled = true, Configuration = new byte[0] });
                server.Start(0);
                var entityAgent = new Mock<IEntityAgent>();
                entityAgent.SetupGet(agent => agent.InstallationID).Returns(Guid.NewGuid());
                using (var proxy = Connect(server, 1))
                {
                    var eventAgent = new EventAgentImpl();
                    Assert.AreEqual(Error.OK, eventAgent.Init(proxy, entityAgent.Object));

                    var evt = HeavyweightEventFactory.CreateFromVmsEvent(new VMSEvent { Type = EventType.EntityStatusChanged, SourceID = 1 });
                    eventAgent.Announce(evt, Timeout);

                    var kept = server.Events.Single();
                    Assert.AreEqual(EventType.EntityStatusChanged, kept.Type);
                    Assert.AreEqual(1, kept.SourceID);
                    eventAgent.Dispose();
                }
            }
        }

        [Test]
        public void AnExportedSequenceIsOpenedByTheOfflineViewerAndPlayedInOrder()
        {
            var directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            try
            {
                var exporter = Exporter.Create();
                exporter.OpenFile(Path.Combine(directory, "gate.spt"), "pass", "Gate");
                exporter.AddImageData(new byte[] { 1, 1, 1 }, "first", new DateTime(2024, 1, 1, 8, 0, 0), 0);
                exporter.AddImageData(new byte[] { 2, 2 }, "second", new DateTime(2024, 1, 1, 8, 0, 0), 40);
                exporter.AddImageData(new byte[] { 3 }, "third", new DateTime(2024, 1, 1, 8, 0, 0), 80);
                exporter.CloseFile();

                var fileSystem = new FileSystem();
                Assert.IsTrue(new ContentCreator(fileSystem).TryCreateSequence(fileSystem.DirectoryInfo.New(directory), out var sequence));
                Assert.AreEqual("Gate", sequence.Alias);
                Assert.AreEqual(ViewerCore.ISequenceType.GenericSequence, sequence.SequenceType);

                // Without the password no image is handed out.
                Assert.AreEqual(MediaFrame.Invalid.Result, sequence.GetImage(40, GotoMode.Exact, false).Result);
                Assert.IsFalse(sequence.CheckPass("other"));
                Assert.IsTrue(sequence.CheckPass("pass"));
                CollectionAssert.AreEqual(new byte[] { 2, 2 }, (byte[])sequence.GetImage(40, GotoMode.Exact, false).FrameData);

                // Played through the offline agent, the frames arrive in order.
                var agent = new OfflineAgent(sequence);
                var frames = new List<MediaFrame>();
                var done = new ManualResetEventSlim();
                agent.NewMediaFrameEvent += frame =>
                {
                    lock (frames)
                    {
                        frames.Add(frame);
                        if (frames.Count == 3)
                        {
                            done.Set();
                        }
                    }
                };
                agent.SetPlaybackSpeed(float.MaxValue);
                Assert.AreEqual(Error.OK, agent.StartBuffered(sequence.FirstTime, sequence.LastTime, false).Error);
                Assert.IsTrue(done.Wait(TimeSpan.FromSeconds(10)), "received " + frames.Count + " frames");
                CollectionAssert.AreEqual(new long[] { 0, 40, 80 }, frames.Select(frame => frame.TimeStamp));
                CollectionAssert.AreEqual(new byte[] { 3 }, (byte[])frames[2].FrameData);
                agent.Dispose();
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }

        [Test]
        public void AUserWithoutTheRightIsRefusedTheActionThatNeedsIt()
        {
            // The user may watch the camera live but not steer it.
            var rights = RightHandlerFactory.CreateAllProhibited();
            rights.Grant(RightType.Live);
            var user = new Mock<IUserInformationProvider>();
            user.Setup(provider => provider.CheckUserRights(It.IsAny<long>(), It.IsAny<RightType>())).Returns((long id, RightType type) => rights.HasRight(type));
            user.Setup(provider => provider.GetUserProfile()).Returns(new Profile { ID = 30 });

            var camera = new HeavyweightEntity(10, "Gate", EntityType.Camera, 0) { InstallationID = Guid.NewGuid() };
            var agent = new CameraAgentOffTheInstallation(camera, new Mock<IMediaStreamFactory>().Object, user.Object);
            agent.UpdateCamAuthorization();

            Assert.IsTrue(agent.AccessRights.Live);
            Assert.IsFalse(agent.AccessRights.PTZ);
            Assert.AreEqual(ErrorCode.UserHasNoAccessRight, agent.SetContinuousPanTilt(0.5f, 0).Code);

            // Once granted, the same command is taken.
            rights.Grant(RightType.PTZ);
            agent.UpdateCamAuthorization();
            Assert.AreEqual(Error.OK, agent.SetContinuousPanTilt(0.5f, 0));
        }

        /// <summary>
        /// A camera agent whose entity and event agents are not looked up in the installation
        /// manager (the engine's own seams for that).
        /// </summary>
        private class CameraAgentOffTheInstallation : CameraAgent
        {
            private static readonly IEntityAgent EntityAgent = new Mock<IEntityAgent>().Object;
            private static readonly IEventAgent EventAgent = new Mock<IEventAgent>().Object;

            public CameraAgentOffTheInstallation(HeavyweightEntity ent, IMediaStreamFactory mediaStreamFactory, IUserInformationProvider userInformationProvider)
                : base(ent, mediaStreamFactory, userInformationProvider)
            {
            }

            protected override IEntityAgent GetEntityAgent() => EntityAgent;

            protected override IEventAgent GetEventAgent() => EventAgent;

            protected override EntityType GetParentEntityType() => EntityType.VideoServer;
        }
    }
}
