using System;
using System.Collections.Concurrent;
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
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.BusinessLogic.MediaStream;
using SolneDor.BusinessLogic.ViewerCore;
using SolneDor.DataAccess;
using SolneDor.DataAccess.ImageExport;

namespace SolneDor.BusinessLogic.Tests
{
    /// <summary>
    /// The jobs of 059 through its own code as a client joins it: logged in through the
    /// installation manager against the core server stand-in of 062, and the offline viewer on an
    /// exported sequence.
    /// </summary>
    public class JobTests
    {
        private static VmsTimeout Timeout => VmsTimeout.FromSeconds(10);

        [OneTimeSetUp]
        public void WithoutWpf()
        {
            // WPF is not there under Mono: the product whose client keeps no media image cache, and
            // the WPF types that the jobs name on their way (see WpfUnderMono.cs).
            ProductInfo.SetCurrentProduct(Product.Axis);
            WpfUnderMono.Resolve();
        }

        [TearDown]
        public void LogOut()
        {
            InstallationManager.GetInstance().GetInstallationIDs().ForEach(id => InstallationManager.GetInstance().Disconnect(id));
        }

        /// <summary>
        /// An installation with the user "operator" (password "secret") working in profile 30, the
        /// alarm scenario 50, and the camera 41 of the video server 40, which the user may watch live.
        /// </summary>
        private static CoreServer Site()
        {
            var server = new CoreServer();
            server.AddEntity(Below(new HeavyweightEntity((long)EntityID.LogicalRoot, "Site", EntityType.Installation, -1) { Enabled = true }, -1));
            server.AddEntity(Below(new HeavyweightEntity((long)EntityID.PhysicalRoot, "Devices", EntityType.PathDevices, -1) { Enabled = true }, -1));
            server.AddEntity(Below(new Profile { ID = 30, Name = "Operators", Type = EntityType.UserGroup, Enabled = true }, 0));
            var user = new User { ID = 20, Name = "operator", Type = EntityType.User, Enabled = true, ProfileID = 30 };
            user.Rights.Add(new Right(RightType.Live, 41));
            server.AddUser(Below(user, 0), "secret");
            server.AddEntity(Below(new Alarm { ID = 50, Name = "Gate forced", Type = EntityType.Alarm, Enabled = true }, 0));
            server.AddEntity(Below(new VideoServerEntity { ID = 40, Name = "Encoder", Type = EntityType.VideoServer, Enabled = true }, 0, 1));
            server.AddEntity(Below(new VideoSourceEntity { ID = 41, Name = "Gate", Type = EntityType.VideoInput, Enabled = true }, 0, 40));
            server.SetParentType(EntityType.VideoInput, EntityType.VideoSource);
            server.SetParentType(EntityType.VideoSource, EntityType.Camera);
            server.Start(0);
            return server;
        }

        internal static VMSEntity Below(HeavyweightEntity entity, long logicalParent, long physicalParent = -1)
        {
            var vmsEntity = entity.ToVMSEntity();
            vmsEntity.LogicalParent = logicalParent;
            vmsEntity.PhysicalParent = physicalParent;
            return vmsEntity;
        }

        internal static ClientLoginInfo Login(CoreServer server, string password) =>
            new ClientLoginInfo { Host = IPAddress.Loopback.ToString(), Port = server.Port, User = "operator", Password = password };

        internal static IInstallationFacade LogIn(CoreServer server)
        {
            var login = InstallationManager.GetInstance().Init(Login(server, "secret"));
            Assert.AreEqual(Error.OK, login.Result);
            return InstallationManager.GetInstance().GetInstallationFacade(login.ReturnValue);
        }

        private static T Next<T>(BlockingCollection<HeavyweightEvent> events) where T : HeavyweightEvent
        {
            while (events.TryTake(out var evt, TimeSpan.FromSeconds(10)))
            {
                if (evt is T found)
                {
                    return found;
                }
            }
            Assert.Fail("no " + typeof(T).Name);
            return null;
        }

        [Test]
        public void AUserLogsInToTheInstallationAndOutAndAWrongPasswordIsRefused()
        {
            using (var server = Site())
            {
                var manager = InstallationManager.GetInstance();
                Assert.AreEqual(new Error(ErrorCode.CorePasswordWrong), manager.Init(Login(server, "wrong")).Result);

                var login = manager.Init(Login(server, "secret"));
                Assert.AreEqual(Error.OK, login.Result);
                Assert.AreEqual(server.InstallationID, login.ReturnValue);
                var installation = manager.GetInstallationFacade(login.ReturnValue);
                Assert.AreEqual(20, installation.ClientId);
                Assert.AreEqual(20, installation.TokenAgent.Token.Payload.UserId);
                Assert.AreEqual(30, installation.CurrentUserProfile.ID);

                Assert.AreEqual(Error.OK, manager.Disconnect(login.ReturnValue));
                Assert.IsNull(manager.GetInstallationFacade(login.ReturnValue));
            }
        }

        [Test]
        public void TheEntityTreeIsReadIntoHeavyweightEntitiesAndAChangedEntityIsReported()
        {
            using (var server = Site())
            {
                var installation = LogIn(server);
                var tree = installation.EntityAgent.GetHeavyweightEntitiesAsTree((long)EntityID.LogicalRoot, null, (int)TreeType.LOGICAL, Timeout);
                Assert.AreEqual(Error.OK, tree.Result);
                Assert.AreEqual(30, tree.ReturnValue.Children.OfType<User>().Single().ProfileID);
                var profile = tree.ReturnValue.Children.OfType<Profile>().Single();

                var events = new BlockingCollection<HeavyweightEvent>();
                InstallationManager.GetInstance().HeavyweightEventReceived += events.Add;
                profile.Name = "Night shift";
                Assert.AreEqual(Error.OK, installation.EntityAgent.SetEntity(profile, Timeout));

                Assert.AreEqual(30, Next<EntityChanged>(events).SourceID);
                Assert.AreEqual("Night shift", installation.EntityAgent.GetLightweightEntity(30).Name);
                InstallationManager.GetInstance().HeavyweightEventReceived -= events.Add;
            }
        }

        [Test]
        public void TheEventManagerOfTheTreeIsShownUnderTheNameOfItsPath()
        {
            using (var server = Site())
            {
                server.AddEntity(Below(new HeavyweightEntity((long)EntityID.EventMgr, "EventMgr", EntityType.EventMgr, -1) { Enabled = true }, 0));
                var installation = LogIn(server);
                Assert.AreEqual(SolneDor.TextResources.Resource1.EntityNameEvents, installation.EntityAgent.GetLightweightEntity((long)EntityID.EventMgr).LocalizedName);
            }
        }

        [Test]
        public void AnAlarmRaisedOnTheServerReachesTheEventAgentAndTheOperatorConfirmsIt()
        {
            using (var server = Site())
            {
                var installation = LogIn(server);
                var events = new BlockingCollection<HeavyweightEvent>();
                installation.EventAgent.HeavyweightEventReceived += events.Add;

                server.Raise(new VMSEvent { Type = EventType.ALARM_TRIGGERED, SourceID = 50 });
                var triggered = Next<AlarmTriggered>(events);
                Assert.AreEqual(installation.InstallationID, triggered.InstallationID);
                var alarm = AlarmManager.GetInstance().GetTriggeredAlarm(installation.InstallationID, triggered.EventID);
                Assert.AreEqual(AlarmStatus.New, alarm.Status);

                AlarmManager.GetInstance().AlarmConfirmed(alarm, "seen");
                Assert.AreEqual(triggered.EventID, Next<AlarmConfirmed>(events).EventID);
                Assert.AreEqual(AlarmStatus.Confirmed, alarm.Status);
                Assert.AreEqual(EventType.ALARM_CONFIRMED, server.Events.Last().Type);
            }
        }

        [Test]
        public void FramesPushedByTheDeviceManagerReachTheCameraAgentInOrder()
        {
            using (var server = Site())
            {
                for (var number = 1; number <= 3; number++)
                {
                    server.AddFrame(41, 1000 + number * 40, FrameType.CONTENTV7_JPEG, new[] { (byte)number, (byte)number });
                }
                // The device definitions are data, as in the part's tests under src (nothing loads them
                // at login), and the client is set to stream over TCP.
                Definitions.InitDefinitions(new Dictionary<EntityType, DeviceDefinition> { [EntityType.VideoServer] = new DeviceDefinition { Type = EntityType.VideoServer } },
                                            new Dictionary<EntityType, VideoCameraDefinition>());
                SolneDor.Base.Configuration.ConfigurationManager.Conf.StreamingProtocol = StreamingProtocolType.TCP;
                var installation = LogIn(server);
                var camera = installation.EntityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(41).ReturnValue;

                using (var agent = MediaAgentFactory.CreateMediaAgentInstance(camera))
                {
                    var frames = new BlockingCollection<MediaFrame>();
                    agent.NewMediaFrameEvent += frames.Add;
                    Assert.AreEqual(Error.OK, agent.Init(StreamMode.Live));
                    Assert.AreEqual(Error.OK, agent.Start().Error);

                    var received = new List<MediaFrame>();
                    while (received.Count < 3 && frames.TryTake(out var frame, TimeSpan.FromSeconds(10)))
                    {
                        received.Add(frame);
                    }
                    CollectionAssert.AreEqual(new long[] { 1040, 1080, 1120 }, received.Select(frame => frame.TimeStamp));
                    CollectionAssert.AreEqual(new byte[] { 3, 3 }, (byte[])received[2].FrameData);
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
        public void AStepBackInTheOfflineViewerShowsTheFrameBefore()
        {
            var directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            try
            {
                var exporter = Exporter.Create();
                exporter.OpenFile(Path.Combine(directory, "gate.spt"), "pass", "Gate");
                exporter.AddImageData(new byte[] { 1 }, "first", new DateTime(2024, 1, 1, 8, 0, 0), 0);
                exporter.AddImageData(new byte[] { 2 }, "second", new DateTime(2024, 1, 1, 8, 0, 0), 40);
                exporter.AddImageData(new byte[] { 3 }, "third", new DateTime(2024, 1, 1, 8, 0, 0), 80);
                exporter.CloseFile();
                var fileSystem = new FileSystem();
                Assert.IsTrue(new ContentCreator(fileSystem).TryCreateSequence(fileSystem.DirectoryInfo.New(directory), out var sequence));
                Assert.IsTrue(sequence.CheckPass("pass"));

                // The archive controller steps back from the frame at 80 as Backwards, one tick before it.
                using (var agent = new OfflineAgent(sequence))
                {
                    var frames = new BlockingCollection<MediaFrame>();
                    agent.NewMediaFrameEvent += frames.Add;
                    Assert.AreEqual(Error.OK, agent.ReadFrame(GotoMode.Backwards, 79).Error);
                    Assert.IsTrue(frames.TryTake(out var frame, TimeSpan.FromSeconds(10)));
                    Assert.AreEqual(40, frame.TimeStamp);
                }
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
        /// The PTZ manager lets go of the camera it steers once the camera's installation is logged out.
        /// </summary>
        [Test]
        public void ThePtzManagerLetsGoOfItsCameraWhenItsInstallationIsLoggedOut()
        {
            using (var server = Site())
            using (var ptz = PTZ.PTZManagerFactory.GetNewInstance())
            {
                var installation = LogIn(server);
                var camera = installation.EntityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(41).ReturnValue;
                using (var agent = MediaAgentFactory.CreateMediaAgentInstance(camera))
                {
                    ptz.RegisterActiveCamera(agent);
                    Assert.AreEqual(41, ptz.ActiveEntity.ID);

                    InstallationManager.GetInstance().Disconnect(installation.InstallationID);

                    Assert.IsNull(ptz.ActiveEntity);
                }
            }
        }

        /// <summary>
        /// The import-export agent of a recorder drops its connection when the recorder ends it, so that its next call
        /// connects anew.
        /// </summary>
        [Test]
        public void TheImportExportAgentDropsItsConnectionWhenTheRecorderEndsIt()
        {
            using (var server = Site())
            {
                // A recorder of a server before 7.4: its data pool, with the SRPC endpoint the agent connects to.
                server.AddEntity(Below(new HeavyweightEntity(60, "Recorder", EntityType.DataPool, -1) { Enabled = true }, 0));
                server.AddEntity(Below(new HeavyweightEntity(61, "Export", EntityType.SRPCEndpoint, -1) { Enabled = true }, 60));
                var agent = new ImportExportAgent(LogIn(server).InstallationID, 60);
                Assert.AreEqual(Error.OK, agent.CreateProxyEx());
                Assert.AreEqual(IPAddress.Loopback.ToString(), agent.Host);

                server.Dispose();

                Assert.IsTrue(SpinWait.SpinUntil(() => agent.Host == string.Empty, 10000));
            }
        }

        [Test]
        public void ACountingTemplateAddedIsListedBackAndTheCountingQuerySumsARulesCountsInItsTimeRange()
        {
            using (var server = Site())
            {
                var agent = LogIn(server).RecognitionAgent;
                Assert.AreEqual(Error.OK, agent.AddTemplateData(new CountingTemplates { Name = "Visitors", ChannelID = 41, RuleID = 7, Average = true, AlarmValue = 50 }));
                var template = agent.GetAllTemplateData().Single();
                Assert.AreEqual(("Visitors", 41L, 7L, true, 50L), (template.Name, template.ChannelID, template.RuleID, template.Average, template.AlarmValue));

                var start = new DateTime(2024, 5, 1, 8, 0, 0);
                foreach (var count in new[] { (Delta: 3, Minute: 10), (Delta: 4, Minute: 50), (Delta: 5, Minute: 70) })
                {
                    var time = TimeConversion.DateTimeToLong(start.AddMinutes(count.Minute));
                    Assert.AreEqual(Error.OK, agent.AddCountEventData(new CountingEventData { RuleId = 7, ChannelId = 41, Delta = count.Delta, StartTime = time, EndTime = time + 60000 }));
                }
                // The counting window's query of the rule over one hour as a whole, as NewQueryViewModel builds it.
                var sum = agent.GetCountingQueryData(CountingSqlParser.BuildSqlCommand(new[] { 41L }, new[] { 7L }, new[] { start }, new[] { start.AddHours(1) }, new List<int> { 4 }, new string[0]));
                Assert.AreEqual(Error.OK, sum.Result);
                Assert.AreEqual((7L, 7L, 41L), (sum.ReturnValue.Single().Delta, sum.ReturnValue.Single().RuleId, sum.ReturnValue.Single().ChannelId));
            }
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
