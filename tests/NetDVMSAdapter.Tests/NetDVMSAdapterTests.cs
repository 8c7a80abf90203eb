using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.MemoryMappedFiles;
using System.Text;
using System.Linq;
using System.Threading;
using System.Xml;
using NUnit.Framework;
using Ocularis;

namespace NetDVMSAdapter.Tests
{
    public class NetDVMSAdapterTests
    {
        const string Server = "http://videoos.net/2/ServerCommandService";
        const string EngineGuid = "6f1c4a9e-0000-4000-8000-000000000001";
        const string DoorGuid = "D0000000-0000-4000-8000-00000000000A";

        RecorderServerStandIn _server;
        CentralServerStandIn _central;
        INVRAdapter _adapter;

        [OneTimeSetUp]
        public void FindAdaptersBesideTheRepository()
        {
            NvrAdapterRepository.UseExecutingAssembly.Set();
        }

        [SetUp]
        public void StartServers()
        {
            _server = new RecorderServerStandIn();
            _server.Users["admin"] = "secret";
            _central = new CentralServerStandIn();
            _central.Users["admin"] = "123456";
            _server.Pages["/systeminfo.xml"] = SystemInfo("NetDVMS Enterprise", "");
            _server.Operations["PTZMoveRelative"] = op => "";
            _adapter = NvrAdapterRepository.GetAvailable().Single(d => d.AdapterType.FullName == "NetDVMSAdapter.NetDVMSAdapterImpl").GetINVRAdapter();
        }

        [TearDown]
        public void StopServers()
        {
            _adapter.Logout();
            _server.Dispose();
            _central.Dispose();
        }

        string SystemInfo(string product, string guidError)
        {
            string host = "<hostname>127.0.0.1</hostname><port>" + _server.Port + "</port>";
            return "<methodresponse><engines><engine name='Engine 1' master='yes' productname='" + product + "'>" + host
                + "<guid" + guidError + ">" + EngineGuid + "</guid><defaultrecordingtimeseconds>20</defaultrecordingtimeseconds>"
                + "<cameras><camera cameraid='Door'><guid>" + DoorGuid + "</guid>" + host
                + "<ptz><pan>relative</pan><ptzcenter>yes</ptzcenter><ptzrectangle>no</ptzrectangle><ptzjoystick>yes</ptzjoystick><zoom>relative</zoom></ptz>"
                + "<userrights><live>yes</live><browse>yes</browse><ptz>yes</ptz><presets>yes</presets></userrights>"
                + "<outputs><output guid='o-1'>Siren</output></outputs><events><event type='Manual' guid='e-1'>Open door</event></events>"
                + "<presets><preset>Gate</preset></presets></camera></cameras>"
                + "<audiodevices><audiodevice><guid>m-1</guid><displayname>Door mic</displayname>" + host + "<userrights><live>yes</live><browse>no</browse></userrights></audiodevice></audiodevices>"
                + "<globalevents><event type='Manual' guid='g-1'>Lockdown</event></globalevents>"
                + "<devicemappings><devicemapping><device1guid>m-1</device1guid><device2guid>" + DoorGuid + "</device2guid></devicemapping></devicemappings>"
                + "<matrix><matrixmonitors><matrixmonitor guid='w-1'><name>Wall</name></matrixmonitor></matrixmonitors></matrix>"
                + "<userrights><viewbrowse>no</viewbrowse><viewlive>yes</viewlive><viewsetup>no</viewsetup></userrights>"
                + "</engine></engines></methodresponse>";
        }

        LoginResult Login(string password = "secret")
        {
            return _adapter.Login(_server.Address, "admin", password, Authentication.BASIC, TimeSpan.FromSeconds(10));
        }

        ICamera Door()
        {
            return _adapter.Cameras().Single();
        }

        [Test]
        public void TheRepositoryFindsAndCreatesTheAdapter()
        {
            var description = NvrAdapterRepository.GetAvailable().Single(d => d.AdapterType.Name == "NetDVMSAdapterImpl");

            Assert.IsTrue(description.IsLayoutServer && description.IsInfoDispatcher && description.IsNetMartixHandler);
            Assert.IsTrue(description.GetINVRAdapter().Detect(_server.Address, TimeSpan.FromSeconds(5)), "a server that asks for a login is one");
        }

        [Test]
        public void LoginTakesATokenAndListsTheServersDevices()
        {
            Assert.AreEqual(LoginResult.Success, Login());

            Assert.AreEqual("token-1", ((IEltarelProvider)_adapter).GetEltarelData().Single().Token);
            Assert.AreEqual("Enterprise", _adapter.Protocol());
            ICamera door = Door();
            Assert.AreEqual(DoorGuid, door.GetID());
            Assert.AreEqual("SNetDVMS://$user$@" + _server.Address + "/guid=" + DoorGuid + "&label=Door", door.GetLiveUrl());
            Assert.AreSame(door, _adapter.GetCameraById(DoorGuid.ToLower()));
            Assert.AreEqual("Gate", door.PTZPresets().Single().GetDisplayName());
            Assert.AreEqual("Door mic", door.Mics().Single().GetDisplayName(), "the device mapping puts the microphone on the camera");
            CollectionAssert.AreEquivalent(new[] { "Siren" }, _adapter.Relays().Select(r => r.GetDisplayName()));
            CollectionAssert.AreEquivalent(new[] { "Lockdown" }, _adapter.Triggers().Select(t => t.GetDisplayName()));
            CollectionAssert.AreEquivalent(new[] { "Open door", "Lockdown" }, _adapter.Alerts().Select(a => a.GetDisplayName()), "manual alerts only");
            Assert.AreEqual("Wall", ((IInfoDispatcher)_adapter).Recipients().Single().GetDisplayName());
            Assert.AreEqual("Door", ((INVRAdapter2)_adapter).HardwareDevices().Single().GetDisplayName());
            Assert.IsTrue(_adapter.UserRights().ViewLive);
            Assert.IsFalse(_adapter.UserRights().ViewBrowse);
        }

        [Test]
        public void LayoutsAreReadFromTheServerThroughTheLayoutParser()
        {
            _server.ViewGroups["g-1"] = RecorderServerStandIn.OneCameraView("Lobby", DoorGuid.ToLower());
            Login();

            ILayoutGroup main = ((ILayoutServer)_adapter).RootGroup().ChildGroups().Single();
            Layout lobby = main.ChildGroups().Single().Layouts().Single();

            Assert.AreEqual("Main", main.GetDisplayName());
            StringAssert.Contains(Door().GetLiveUrl(), lobby.GetAugaString());
        }

        /// <summary>
        /// Signs in to the central event service and waits until its status list is read: the
        /// connection alert fires once the listener takes events.
        /// </summary>
        void LoginWithEvents()
        {
            // The hosting service calls this on the adapter class itself; no interface holds it.
            _adapter.GetType().GetMethod("EnableEvents", new[] { typeof(int), typeof(string), typeof(string) })
                .Invoke(_adapter, new object[] { _central.Port, "admin", "123456" });
            var connected = new ManualResetEvent(false);
            Assert.AreEqual(LoginResult.Success, Login());
            _adapter.Alerts().Single(a => a.GetDisplayName().StartsWith("Got Status Connection")).OnAlertReceived += a => connected.Set();
            Assert.IsTrue(connected.WaitOne(10000), "connected to the central event service");
        }

        [Test]
        public void ACentralEventReachesTheAlertsSubscriber()
        {
            LoginWithEvents();
            var fired = new ManualResetEvent(false);
            Door().Alerts().Single(a => a.GetDisplayName() == "Motion").OnAlertReceived += a => fired.Set();

            _central.Publish(CentralServerStandIn.Holding("CameraElement", DoorGuid.ToLower(), "Motion Detected"));

            Assert.IsTrue(fired.WaitOne(5000));
        }

        [Test]
        public void ACentralEventServiceOutOfReachIsReportedLostAndNotConnected()
        {
            _adapter.GetType().GetMethod("EnableEvents", new[] { typeof(int), typeof(string), typeof(string) })
                .Invoke(_adapter, new object[] { RecorderServerStandIn.FreePort(), "admin", "123456" });
            Assert.AreEqual(LoginResult.Success, Login());
            var lost = new ManualResetEvent(false);
            bool connected = false;
            _adapter.Alerts().Single(a => a.GetDisplayName().StartsWith("Lost Status Connection")).OnAlertReceived += a => lost.Set();
            _adapter.Alerts().Single(a => a.GetDisplayName().StartsWith("Got Status Connection")).OnAlertReceived += a => connected = true;

            Assert.IsTrue(lost.WaitOne(5000), "the watchdog that dials again runs");
            Assert.IsFalse(connected);
        }

        static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(50);
            Assert.IsTrue(condition());
        }

        [Test]
        public void CentralStatusesReachTheCameraAndTheDiskAlert()
        {
            LoginWithEvents();
            var statuses = new List<CAMERA_STATUS>();
            Door().OnCameraStatusChanged += (camera, status) => statuses.Add(status);
            bool diskFull = false;
            _adapter.Alerts().Single(a => a.GetDisplayName().StartsWith("Out of Disk Space on Engine 1")).OnAlertReceived += a => diskFull = true;

            foreach (var change in new[] { "Not Responding", "Responding", "Disabled" })
            {
                int count = statuses.Count;
                _central.Publish(CentralServerStandIn.Holding("CameraElement", DoorGuid, change));
                WaitFor(() => statuses.Count > count);
            }
            _central.Publish("<object><status>Running Out of Disk Space</status></object>");
            WaitFor(() => diskFull);

            CollectionAssert.AreEqual(new[] { CAMERA_STATUS.UNKNOWN, CAMERA_STATUS.NOT_RESPONDING, CAMERA_STATUS.RESPONDING, CAMERA_STATUS.DISABLED }, statuses,
                "a new subscriber first hears the stored state");
        }

        [Test]
        public void AWrongPasswordOrABrokenSlaveFailsTheLogin()
        {
            Assert.AreEqual(LoginResult.Failure, Login("wrong"));
            StringAssert.Contains("401", _adapter.GetErrorString());
            Assert.IsFalse(((ISimpleNVRInterface)_adapter).Login(_server.Address, "admin", "wrong", Authentication.BASIC, 10));

            _server.Pages["/systeminfo.xml"] = SystemInfo("NetDVMS Enterprise", " error='duplicate'");
            Assert.AreEqual(LoginResult.Failure, Login());
            Assert.AreEqual("The NetDVMS system has an incorrectly configured slave NVR", _adapter.GetErrorString());
            Assert.IsEmpty(_server.Sent("Login"), "no token is asked for");
        }

        [Test]
        public void EssentialServersTakeTheTokenThatAnotherProcessShares()
        {
            _server.Pages["/systeminfo.xml"] = SystemInfo("NetDVMS Essential", "");
            Assert.AreEqual(LoginResult.Failure, Login(), "no process shares tokens");

            using (var shared = MemoryMappedFile.CreateNew("TOKENMMF", 1024))
            {
                byte[] entries = Encoding.UTF8.GetBytes("other&token-x\n" + EngineGuid + "&shared-token\0");
                using (var view = shared.CreateViewStream())
                    view.Write(entries, 0, entries.Length);

                Assert.AreEqual(LoginResult.Success, Login());
            }
            Assert.AreEqual("shared-token", ((IEltarelProvider)_adapter).GetEltarelData().Single().Token);
            Assert.IsEmpty(_server.Sent("Login"));
        }

        [Test]
        public void RelativePtzSendsThePanAndTiltOfTheDirection()
        {
            Login();
            var ptz = (IPTZDevice)Door();

            ptz.SetPanTiltRelative(PTZRelativeDirection.UpLeft);
            ptz.SetPanTiltRelative(PTZRelativeDirection.ZoomOut);
            ptz.SetPanTiltRelative(PTZRelativeDirection.Home);

            var moves = _server.Sent("PTZMoveRelative").Select(op => op["ptzArgs", Server].ChildNodes.Cast<XmlNode>()
                .Where(n => n.LocalName == "movement").Select(n => n.ChildNodes[0].InnerText + n.ChildNodes[1].InnerText)).ToList();
            Assert.AreEqual(2, moves.Count, "home is no relative move");
            CollectionAssert.AreEqual(new[] { "tilt-1", "pan-1" }, moves[0]);
            CollectionAssert.AreEqual(new[] { "zoom-1" }, moves[1]);
        }

        [Test]
        public void APushViewActivatedAgainAfterANewLoginTakesMatrixCommands()
        {
            int port = RecorderServerStandIn.FreePort();
            _server.ViewGroups["g-1"] = "<viewgroup xmlns=''><groups><group displayname='Views' id='sub-1' shortcut=''><groups/><views>"
                + "<view id='view-1' displayname='Wall' shortcut='1' viewlayouttype='VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout1x1, VideoOS.RemoteClient.Application'><viewitems>"
                + "<viewitem id='vi-1' displayname='Push' shortcut='' type='VideoOS.RemoteClient.Plugin.Matrix.MatrixViewItem, VideoOS.RemoteClient.Plugin.Matrix'>"
                + "<iteminfo matrixwindow='1' matrixport='" + port + "' matrixpassword='pw'/></viewitem>"
                + "</viewitems><properties/></view></views><properties/></group></groups></viewgroup>";
            Login();
            Layout wall = ((ILayoutServer)_adapter).RootGroup().ChildGroups().Single().ChildGroups().Single().Layouts().Single();
            wall.Activate();
            _adapter.Logout();
            Login();
            var pushed = new ManualResetEvent(false);
            ((IInfoDispatcher)_adapter).OnMessageForRecipient += msg => pushed.Set();

            wall.Activate();
            using (var client = new System.Net.Sockets.TcpClient("127.0.0.1", port))
            {
                byte[] command = Encoding.ASCII.GetBytes("a+b+pw+d+" + DoorGuid + "+f+g+h+i+NetMatrixMonitorEnd");
                client.GetStream().Write(command, 0, command.Length);
            }

            Assert.IsTrue(pushed.WaitOne(5000));
        }

        [Test]
        public void ARelayPulseSendsItsDurationInMicroseconds()
        {
            const string Recorder = "http://videoos.net/2/RecorderCommandService";
            _server.Operations["OutputTrigger"] = op => "";
            Login();

            _adapter.Relays().Single().Pulse(TimeSpan.FromMilliseconds(1500));

            Assert.AreEqual("1500000", _server.Sent("OutputTrigger").Single()["duration", Recorder]["MicroSeconds", Recorder].InnerText);
        }

        [Test]
        public void AJoystickMoveSendsItsSpeedsWithADecimalPointInACommaCulture()
        {
            _server.Operations["PTZMoveStart"] = op => "";
            Login();
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                ((IPTZDevice)Door()).SetPanTiltJoystick(0.5f, -0.25f, 0f);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }

            var speeds = _server.Sent("PTZMoveStart").Single()["ptzArgs", Server].ChildNodes.Cast<XmlNode>()
                .Where(n => n.LocalName == "speed").Select(n => n.ChildNodes[1].InnerText);
            CollectionAssert.AreEqual(new[] { "0.5", "0.25", "0" }, speeds);
        }
    }
}
