using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using CoreServerStandIn;
using Moq;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.DataAccess;
using SolneDor.BusinessLogic.VideoWall;
using SolneDor.GatewayService;
using SolneDor.VersatileApplicationBase.GatewayService;

namespace SolneDor.VersatileApplicationBase.Tests
{
    /// <summary>
    /// The gateway service's parts that are built: the web client's start page, the REST endpoint's query string
    /// lists, the session log-on and its licence check, the module's loss and return of its core, who receives an alarm
    /// and the dewarping of a JPEG stream.
    /// </summary>
    [TestFixture]
    public class GatewayServiceTests
    {
        private static string ReadPage(string host)
        {
            var logic = new Mock<IGatewayServiceLogic>();
            logic.SetupGet(l => l.InstallationID).Returns(Guid.Empty);
            using (var stream = new URLHandling(logic.Object).Request_Client_URL(host))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        [Test]
        public void ClientUrlPageForwardsTheBrowserToTheHostsWebClient()
        {
            var page = ReadPage("https://gateway.example:8443");

            StringAssert.StartsWith("<!DOCTYPE HTML>", page);
            StringAssert.Contains("window.location.href = 'https://gateway.example:8443/clientstart.html'", page);
        }

        [Test]
        public void ClientUrlPageKeepsAHostileHostInsideTheScriptString()
        {
            var page = ReadPage("x'</script><script>alert(1)//");

            StringAssert.Contains(@"window.location.href = 'x\'\x3C/script>\x3Cscript>alert(1)///clientstart.html'", page);
            StringAssert.DoesNotContain("</script><script>", page);
            StringAssert.Contains("window.location.href = '/clientstart.html'", ReadPage(null));
        }

        [Test]
        public void QueryStringListsDropPartsThatAreNoNumbers()
        {
            var converter = new CustomQueryStringConverter();

            Assert.IsTrue(converter.CanConvert(typeof(List<long>)));
            CollectionAssert.AreEqual(new List<long> { 1, 3 }, (List<long>)converter.ConvertStringToValue("1,x,3", typeof(List<long>)));
            CollectionAssert.IsEmpty((List<int>)converter.ConvertStringToValue(" ", typeof(List<int>)));
            Assert.AreEqual("4,5", converter.ConvertValueToString(new List<int> { 4, 5 }, typeof(List<int>)));
        }

        private static SessionLogon Connect(bool connectedToServices, Guid installationID, CLIENTTYPE type)
        {
            var logic = new Mock<IGatewayServiceLogic>();
            logic.SetupGet(l => l.ConnectedToSolneDorServices).Returns(connectedToServices);
            logic.SetupGet(l => l.InstallationID).Returns(installationID);
            var sessions = new SessionHandling(logic.Object, null, null, null);
            var user = Convert.ToBase64String(Encoding.UTF8.GetBytes("mobile"));
            var password = Convert.ToBase64String(Encoding.UTF8.GetBytes("secret"));
            return sessions.Connect(user, password, (int)type);
        }

        [Test]
        public void ConnectIsRefusedWhileTheCoreIsUnreachable()
        {
            var logon = Connect(false, Guid.Empty, CLIENTTYPE.MobileClient);

            Assert.AreEqual((int)ErrorCode.ConnectionFail, logon.ErrorCode);
            Assert.IsTrue(string.IsNullOrEmpty(logon.SessionID));
        }

        /// <summary>Logs this process in to a core stand-in that holds a user "mobile" (password "secret") and the entities.</summary>
        private static Guid LogIn(CoreServer core, params HeavyweightEntity[] entities)
        {
            Hold(core, entities);
            var login = InstallationManager.GetInstance().Init(new ClientLoginInfo { Host = IPAddress.Loopback.ToString(), Port = core.Port, User = "mobile", Password = "secret" });
            Assert.AreEqual(Error.OK, login.Result);
            return login.ReturnValue;
        }

        /// <summary>Starts a core stand-in that holds a user "mobile" (password "secret", with the rights) and the entities.</summary>
        private static void Hold(CoreServer core, HeavyweightEntity[] entities, params Right[] rights) => Hold(core, 0, entities, rights);

        private static void Hold(CoreServer core, int port, HeavyweightEntity[] entities, params Right[] rights)
        {
            ProductInfo.SetCurrentProduct(Product.Axis);
            BusinessLogic.Tests.WpfUnderMono.Resolve();
            core.AddEntity(Below(new HeavyweightEntity((long)EntityID.LogicalRoot, "Site", EntityType.Installation, -1) { Enabled = true }, -1));
            core.AddEntity(Below(new HeavyweightEntity((long)EntityID.PhysicalRoot, "Devices", EntityType.PathDevices, -1) { Enabled = true }, -1));
            core.AddEntity(Below(new Profile { ID = 30, Name = "Mobile", Type = EntityType.UserGroup, Enabled = true }, 0));
            var user = new User { ID = 20, Name = "mobile", Type = EntityType.User, Enabled = true, ProfileID = 30 };
            user.Rights.AddRange(rights);
            core.AddUser(Below(user, 0), "secret");
            foreach (var entity in entities)
            {
                core.AddEntity(Below(entity, 0));
            }
            core.Start(port);
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static string Base64(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));

        /// <summary>
        /// The gateway module as the worker starts it: it logs in to the core as its service and opens its contract on
        /// free local ports; the contract's operations turn session IDs into their sessions and hand on.
        /// </summary>
        [Test]
        public void TheGatewayModuleOpensLicensedSessionsAndAnswersThemThroughItsHandlers()
        {
            BusinessLogic.Tests.WpfUnderMono.Resolve();
            EntityTypeHierarchy.Instance.Clear(); // the camera types below are this core's
            using (var core = new CoreServer())
            {
                core.SetParentType(EntityType.VideoInput, EntityType.VideoSource);
                core.SetParentType(EntityType.VideoSource, EntityType.Camera);
                Hold(core, new HeavyweightEntity[]
                {
                    new Group { ID = 1022, Name = "Administrators", Type = EntityType.Group, Enabled = true, Users = new List<long>() },
                    new VideoSourceEntity { ID = 601, Name = "Gate", Type = EntityType.VideoInput, Enabled = true },
                    new VideoSourceEntity { ID = 602, Name = "Vault", Type = EntityType.VideoInput, Enabled = true },
                    new VideoSourceEntity { ID = 603, Name = "Old gate", Type = EntityType.VideoInput, Enabled = false }
                }, new Right(RightType.View, 601), new Right(RightType.View, 603));
                var config = new VAConfigGatewayService(new System.IO.Abstractions.FileSystem())
                {
                    ServiceID = 700, ServerIP = IPAddress.Loopback.ToString(), ServerPort = core.Port, ModulPort = FreePort(), SoapPort = FreePort(), RtspPort = FreePort()
                };
                var configFactory = new Mock<IConfigFactory>();
                configFactory.Setup(f => f.Create(7)).Returns(config);
                using (var starter = new Starter(7, configFactory.Object, InstallationManager.GetInstance()))
                {
                    // Start sets WPF's dispatcher thread first, which Mono's WindowsBase can't; the login that follows it is called as it.
                    Assert.IsTrue((bool)typeof(Runtime).GetMethod("ConnectAsService", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(starter, new object[] { config.ServerIP, config.ServerPort }));
                    // The SOAP and REST endpoints listen (HTTPS: Mono holds no server certificate for them, so the contract is called on the module).
                    starter.StartGatewayService();
                    using (var client = new TcpClient())
                    {
                        client.Connect(IPAddress.Loopback, config.SoapPort);
                    }
                    GatewayServiceLogic gateway = starter;

                    var refused = gateway.Connect(Base64("mobile"), Base64("secret"), (int)CLIENTTYPE.Webclient);
                    Assert.AreEqual((int)ErrorCode.NoLicense, refused.ErrorCode, "the licence check admits no web client");
                    var logon = gateway.Connect(Base64("mobile"), Base64("secret"), (int)CLIENTTYPE.MobileClient);
                    Assert.AreEqual((int)ErrorCode.OK, logon.ErrorCode);

                    var cameras = gateway.Request_Camera_List(logon.SessionID);
                    Assert.AreEqual((int)ErrorCode.OK, cameras.ErrorCode);
                    CollectionAssert.AreEqual(new[] { "Gate" }, cameras.Entity.ConvertAll(camera => camera.EntityName), "only enabled cameras the user may view");
                    Assert.AreEqual((int)ErrorCode.NotAuthorised, gateway.Request_Camera_Info(logon.SessionID, 602).ErrorCode);
                    Assert.AreEqual((int)ErrorCode.EntityNameNotFound, gateway.Request_Camera_Info(logon.SessionID, 604).ErrorCode);
                    Assert.AreEqual((int)ErrorCode.GS_SESSION_NOT_EXISTING, gateway.Request_Camera_List("unknown").ErrorCode);
                    Assert.AreEqual((int)ErrorCode.OK, gateway.Request_Version_Info(logon.SessionID).ErrorCode);

                    Assert.IsTrue(gateway.Disconnect(logon.SessionID));
                    Assert.AreEqual((int)ErrorCode.GS_SESSION_NOT_EXISTING, gateway.Ping(logon.SessionID).ErrorCode, "a closed session is gone");
                    Assert.IsNull(gateway.Request_Bare_Live_JPEG(logon.SessionID, 601, 320));
                }
            }
        }

        /// <summary>
        /// A gateway module whose core goes away refuses logins, and once its connection to the core is back it registers
        /// at the core again and sets its status there.
        /// </summary>
        [Test]
        public void TheGatewayRefusesLoginsWhileItsCoreIsAwayAndRegistersAgainWhenItIsBack()
        {
            var conf = SolneDor.Base.Configuration.ConfigurationManager.Conf;
            var (retries, wait) = (conf.ReconnectMaxRetries, conf.ReconnectFollowingWaits);
            (conf.ReconnectMaxRetries, conf.ReconnectFollowingWaits) = (20, 500);
            var core = new CoreServer();
            Hold(core, new HeavyweightEntity[0]);
            var config = new VAConfigGatewayService(new System.IO.Abstractions.FileSystem())
            {
                ServiceID = 700, ServerIP = IPAddress.Loopback.ToString(), ServerPort = core.Port, ModulPort = FreePort()
            };
            var configFactory = new Mock<IConfigFactory>();
            configFactory.Setup(f => f.Create(7)).Returns(config);
            try
            {
                using (var starter = new Starter(7, configFactory.Object, InstallationManager.GetInstance()))
                {
                    using (core)
                    {
                        Assert.IsTrue((bool)typeof(Runtime).GetMethod("ConnectAsService", BindingFlags.Instance | BindingFlags.NonPublic)
                            .Invoke(starter, new object[] { config.ServerIP, config.ServerPort }));
                    }
                    Assert.IsTrue(SpinWait.SpinUntil(() => !starter.ConnectedToSolneDorServices, 10000));
                    GatewayServiceLogic gateway = starter;
                    Assert.AreEqual((int)ErrorCode.ConnectionFail, gateway.Connect(Base64("mobile"), Base64("secret"), (int)CLIENTTYPE.MobileClient).ErrorCode);

                    using (core = new CoreServer())
                    {
                        Hold(core, config.ServerPort, new[] { new HeavyweightEntity(700, "Gateway", EntityType.gatewayService, -1) { Enabled = true } });
                        Assert.IsTrue(SpinWait.SpinUntil(() => starter.ConnectedToSolneDorServices, 10000));
                        Assert.IsTrue(core.Events.Any(e => e.Type == EventType.EntityStatusChanged && e.SourceID == 700), "the module set its status at the core again");
                    }
                }
            }
            finally
            {
                (conf.ReconnectMaxRetries, conf.ReconnectFollowingWaits) = (retries, wait);
            }
        }

        [TearDown]
        public void LogOut()
        {
            InstallationManager.GetInstance().GetInstallationIDs().ForEach(id => InstallationManager.GetInstance().Disconnect(id));
        }

        [Test]
        public void TheWebPageListHoldsTheEnabledPagesTheUserMayRead()
        {
            using (var core = new CoreServer())
            {
                var logic = new Mock<IGatewayServiceLogic>();
                logic.SetupGet(l => l.InstallationID).Returns(LogIn(core,
                    new WebPage(501, "Plan") { URL = "http://plan", Enabled = true },
                    new WebPage(502, "Old plan") { URL = "http://old", Enabled = false },
                    new WebPage(503, "Secret") { URL = "http://secret", Enabled = true }));
                logic.Setup(l => l.CheckUserRights(It.IsAny<SessionContext>(), It.IsIn(501L, 502L), RightType.Read)).Returns(true);
                var context = new SessionContext("s", new User { ID = 20 }, new Profile { ID = 30 }, "ip", 1000, "en", null, null);

                var pages = new WebPageHandling(logic.Object).Request_WebPage_List(context);

                Assert.AreEqual((int)ErrorCode.OK, pages.ErrorCode);
                CollectionAssert.AreEqual(new[] { "http://plan" }, pages.Entities.ConvertAll(page => page.URL));
            }
        }

        [Test]
        public void ADisabledWebPageIsReportedAsNotExisting()
        {
            using (var core = new CoreServer())
            {
                var logic = new Mock<IGatewayServiceLogic>();
                logic.SetupGet(l => l.InstallationID).Returns(LogIn(core, new WebPage(502, "Old plan") { URL = "http://old", Enabled = false }));
                logic.Setup(l => l.CheckUserRights(It.IsAny<SessionContext>(), 502, RightType.Read)).Returns(true);
                var context = new SessionContext("s", new User { ID = 20 }, new Profile { ID = 30 }, "ip", 1000, "en", null, null);

                var page = new WebPageHandling(logic.Object).Request_WebPage_Info(context, 502);

                Assert.AreEqual((int)ErrorCode.WebPage_NotExisting, page.ErrorCode);
                Assert.IsNull(page.URL);
            }
        }

        [Test]
        public void TheFastArchiveRequestRefusesATimeBeyondTheUsersArchiveAccessLimit()
        {
            var camera = new LightweightEntity(Guid.Empty, 601, "Gate", EntityType.VideoInput);
            var entityAgent = new Mock<IEntityAgent>();
            entityAgent.Setup(a => a.GetLightweightEntity(601)).Returns(camera);
            var installation = new Mock<IInstallationFacade>();
            installation.SetupGet(i => i.EntityAgent).Returns(entityAgent.Object);
            var logic = new Mock<IGatewayServiceLogic>();
            logic.SetupGet(l => l.AlarmEvents).Returns(new Dictionary<long, AlarmObject>());
            logic.Setup(l => l.CheckUserRights(It.IsAny<SessionContext>(), 601, RightType.PlayArchiveMedia)).Returns(true);
            var now = new DateTime(2026, 3, 2, 12, 0, 0);
            var restrictions = new Mock<SolneDor.Media.GridObjects.IRestrictionProvider>();
            restrictions.Setup(r => r.GetArchiveAccessLimit(It.IsAny<SolneDor.BusinessLogic.JwtToken.IToken>())).Returns(60000); // the last minute only
            var context = new SessionContext("s", new User { ID = 20 }, new Profile { ID = 30 }, "ip", 1000, "en", null, null);
            var video = new VideoHandling(logic.Object, installation.Object, Mock.Of<ITimeService>(t => t.Now == now), restrictions.Object);

            var hourAgo = TimeConversion.DateTimeToLong(now.AddHours(-1));
            var refused = video.Request_Fast_Archive_RTSP(context, 601, -1, hourAgo, hourAgo + 1000, "h264", 640, 480);

            Assert.AreEqual((int)ErrorCode.ClientInsufficientRights, refused.ErrorCode);
        }

        [Test]
        public void AnArchiveImageAtATimeWithoutRecordingIsReportedAsNoArchiveImage()
        {
            BusinessLogic.Tests.WpfUnderMono.Resolve();
            using (var core = new CoreServer())
            {
                var logic = new Mock<IGatewayServiceLogic>();
                logic.SetupGet(l => l.InstallationID).Returns(LogIn(core, new VideoSourceEntity { ID = 601, Name = "Gate", Type = EntityType.VideoInput, Enabled = true }));
                logic.Setup(l => l.CheckUserRights(It.IsAny<SessionContext>(), 601, RightType.VIDEOREPLAY)).Returns(true);
                var context = new SessionContext("s", new User { ID = 20 }, new Profile { ID = 30 }, "ip", 1000, "en", null, null);

                var image = new JpegHandling(logic.Object, null).Request_Archive_JPEG_Stepwise(context, 601, 320, TimeConversion.DateTimeToLong(DateTime.Now), StepDirection.NONE);

                Assert.AreEqual((int)ErrorCode.Gateway_NoArchiveImageAvailable, image.ErrorCode);
                Assert.AreEqual(-1, image.Camera.EntityID);
            }
        }

        [Test]
        public void TheCountOfARuleSumsItsCountsEndingInTheRangeForAUserWhoMayViewTheChannelsResults()
        {
            using (var core = new CoreServer())
            {
                var logic = new Mock<IGatewayServiceLogic>();
                logic.SetupGet(l => l.InstallationID).Returns(LogIn(core));
                logic.Setup(l => l.CheckUserRights(It.IsAny<SessionContext>(), 41, RightType.VideoAnalysis_Results_View)).Returns(true);
                var agent = InstallationManager.GetInstance().GetInstallation(logic.Object.InstallationID).RecognitionAgent;
                foreach (var (delta, end) in new[] { (3, 1000L), (4, 2000L), (5, 9000L) })
                {
                    Assert.AreEqual(Error.OK, agent.AddCountEventData(new CountingEventData { RuleId = 7, ChannelId = 41, Delta = delta, StartTime = end - 500, EndTime = end }));
                }
                var context = new SessionContext("s", new User { ID = 20 }, new Profile { ID = 30 }, "ip", 1000, "en", null, null);
                var lpr = new LPRHandling(logic.Object);

                Assert.AreEqual(7, lpr.Request_Number_Of_Counts(context, 41, 7, 0, 5000).Count);
                var refused = lpr.Request_Number_Of_Counts(context, 42, 7, 0, 5000);
                Assert.AreEqual((-1L, (int)ErrorCode.Unauthorized), (refused.Count, refused.ErrorCode));
            }
        }

        [Test]
        public void ConfirmingAnOpenAlarmAnnouncesItToTheCoreAsTheUsersConfirmationOfItsScenario()
        {
            using (var core = new CoreServer())
            {
                var installationID = LogIn(core);
                var logic = new Mock<IGatewayServiceLogic>();
                logic.SetupGet(l => l.InstallationID).Returns(installationID);
                logic.SetupGet(l => l.AlarmEventsHashTableLock).Returns(new object());
                logic.SetupGet(l => l.AlarmEvents).Returns(new Dictionary<long, AlarmObject> { { 77, new AlarmObject(77, 9, null, "Door", DateTime.Now, 0, false) } });
                var alarms = new AlarmHandling(logic.Object, null, InstallationManager.GetInstance().GetInstallation(installationID));
                var context = new SessionContext("s", new User { ID = 20 }, new Profile { ID = 30 }, "ip", 1000, "en", null, null);

                Assert.AreEqual((int)ErrorCode.GS_SESSION_NOT_EXISTING, alarms.Confirm_Alarm(context, 0).ErrorCode, "no alarm ID");
                Assert.AreEqual((int)ErrorCode.OK, alarms.Confirm_Alarm(context, 77).ErrorCode);

                VMSEvent confirmed = null;
                for (var i = 0; i < 50 && confirmed == null; i++, Thread.Sleep(100))
                {
                    confirmed = core.Events.FirstOrDefault(e => e.Type == EventType.AlarmConfirmed);
                }
                Assert.IsNotNull(confirmed);
                Assert.AreEqual(77, confirmed.EventID);
                Assert.AreEqual(9, confirmed.SourceID);
                Assert.AreEqual(20, confirmed.CauseID);
            }
        }

        [Test]
        public void AnArchiveCommentIsAskedOfAUserWhoseSettingsWantOneAndOfADirectoryUserWhoseGroupDoes()
        {
            using (var core = new CoreServer())
            {
                core.AddUser(Below(new User { ID = 21, Name = "auditor", Type = EntityType.User, Enabled = true, ProfileID = 30, CommentNecessaryForArchiveMode = true }, 0), "pw");
                var logic = new Mock<IGatewayServiceLogic>();
                logic.SetupGet(l => l.InstallationID).Returns(LogIn(core));
                var archive = new ArchiveHandling(logic.Object);
                SessionContext Session(long userID, params Group[] groups) =>
                    new SessionContext("s", new User { ID = userID }, new Profile { ID = 30 }, "ip", 1000, "en", null, null) { GroupEntities = new List<Group>(groups) };

                Assert.IsTrue(archive.Comment_Necessary_For_Archive(Session(21)).CommentNeeded);
                Assert.IsFalse(archive.Comment_Necessary_For_Archive(Session(20)).CommentNeeded);
                Assert.IsTrue(archive.Comment_Necessary_For_Archive(Session((long)EntityID.ActiveDirectoryUser, new Group(), new Group { CommentNecessaryForArchiveMode = true })).CommentNeeded);
            }
        }

        [Test]
        public void AVideowallShowGoesToTheDisplaysLayerItsTileOrTheClientsLocalTileWithTheRightOfItsKind()
        {
            var context = new SessionContext("s", new User { ID = 20 }, new Profile { ID = 30 }, "ip", 1000, "en", null, null);
            var videowall = new Mock<IVideoWallInterface>();
            var installationID = Guid.NewGuid();

            new ShowEntityOnVideowall(context, EntityType.Camera, 601, -1, -1, 9).SendEntityToVideowall(videowall.Object, installationID);
            new ShowEntityOnVideowall(context, EntityType.MapEntity, 602, -1, -1, -1, 3, "red").SendEntityToVideowall(videowall.Object, installationID);
            new ShowEntityOnVideowall(context, EntityType.WebPage, 603, -1, 2, -1, 4, "blue", true).SendEntityToVideowall(videowall.Object, installationID);

            videowall.Verify(v => v.SendEntityToVideowall(installationID, 601));
            videowall.Verify(v => v.SendEntityToVideowall(installationID, 602, 3, "red"));
            videowall.Verify(v => v.SendEntityToVideowallLocalTile(installationID, 603, 4, "blue"));
            videowall.VerifyNoOtherCalls();

            var logic = new Mock<IGatewayServiceLogicInternal>();
            logic.Setup(l => l.CheckUserRights(context, 604, RightType.LAYOUT_ACCESS_VIEW)).Returns(true);
            Assert.IsTrue(new ShowEntityOnVideowall(context, EntityType.GridLayer, 604, -1, 1, -1).HasUserRights(logic.Object));
            Assert.IsFalse(new ShowEntityOnVideowall(context, EntityType.Patrol, 604, -1, 1, -1).HasUserRights(logic.Object), "a patrol needs the camera read right");
        }

        private static VMSEntity Below(HeavyweightEntity entity, long logicalParent)
        {
            var vmsEntity = entity.ToVMSEntity();
            vmsEntity.LogicalParent = logicalParent;
            vmsEntity.PhysicalParent = -1;
            return vmsEntity;
        }

        [Test]
        public void AnAlarmReachesTheAdministratorAndTheUsersWhoseOwnOrGroupProfileTheScenarioNames()
        {
            var alarm = new AlarmObject(1, 2, null, "Door", DateTime.Now, 0, false) { ProfileIDs = { 40 } };
            SessionContext Session(long userID, long profileID, params long[] groupProfiles) =>
                new SessionContext("s", new User { ID = userID }, new Profile { ID = profileID }, "ip", 1000, "en", null, null)
                {
                    GroupEntities = new List<Group>(Array.ConvertAll(groupProfiles, p => new Group { ProfileID = p }))
                };

            Assert.IsTrue(EntityHandling.CanUserOrGroupReceiveAlarm(Session(1001, 1), alarm), "the administrator gets every alarm");
            Assert.IsTrue(EntityHandling.CanUserOrGroupReceiveAlarm(Session(7, 40), alarm));
            Assert.IsTrue(EntityHandling.CanUserOrGroupReceiveAlarm(Session(7, 41, 50, 40), alarm));
            Assert.IsFalse(EntityHandling.CanUserOrGroupReceiveAlarm(Session(7, 41, 50), alarm));
            Assert.AreEqual(AlarmStatus.Processed, EntityHandling.GetState(EventType.ALARM_FINISHED));
        }

        [Test]
        public void DewarpingMovementsGoToTheJpegStreamAsAnRtspSetParameter()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var stream = new LiveJPEGObject { Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp) };
                stream.Socket.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
                using (var server = listener.AcceptSocket())
                {
                    stream.SendDewarpingCommands(1.5f, -2, 0);
                    var buffer = new byte[512];
                    server.ReceiveTimeout = 5000;
                    var text = Encoding.ASCII.GetString(buffer, 0, server.Receive(buffer));

                    StringAssert.StartsWith("SET_PARAMETER RTSP/1.0\r\n", text);
                    StringAssert.Contains("dewarping\r\npan: 1.5\r\ntilt: -2\r\nzoom: 0\r\n\r\n", text);
                }
                stream.Socket.Close();
            }
            finally
            {
                listener.Stop();
            }
        }

        [Test]
        public void AJpegStreamWhoseSourceRefusesTheConnectionShutsDownInsteadOfThrowing()
        {
            var stream = new LiveJPEGObject
            {
                Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp),
                ChannelEntity = new TransCodingGatewayChannelSolneDorEntity { TranscodingState = 2, TranscodingStreamSourceIP = "127.0.0.1", TranscodingStreamSourcePort = FreePort() }
            };

            Assert.DoesNotThrow(stream.Run);
            Assert.IsTrue(stream.Shutdown);
        }
    }
}
