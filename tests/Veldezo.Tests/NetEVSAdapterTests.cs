using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using NetDVMSAdapter.Tests;
using NUnit.Framework;
using Ocularis;

namespace Veldezo.Tests
{
    public class NetEVSAdapterTests
    {
        const string ServerId = "5e000000-0000-4000-8000-000000000001";
        const string RecorderId = "7e000000-0000-4000-8000-000000000002";
        const string LobbyId = "c0000000-0000-4000-8000-000000000003";
        const string IntruderId = "a0000000-0000-4000-8000-000000000004";

        RecorderServerStandIn _server;
        RecorderServerStandIn _recorder;
        INVRAdapter _adapter;
        string _recorderUri;
        string _addedRecorder = "";
        readonly Dictionary<string, List<string>> _sessions = new Dictionary<string, List<string>>();
        readonly List<KeyValuePair<string, string>> _pending = new List<KeyValuePair<string, string>>();
        bool _recorderDown;

        [OneTimeSetUp]
        public void FindAdaptersBesideTheRepository()
        {
            NvrAdapterRepository.UseExecutingAssembly.Set();
        }

        /// <summary>
        /// The management server holds the configuration and the view groups; the recorder's
        /// status service keeps status sessions with what each subscribed to and hands out the
        /// pending statuses of subscribed devices and events.
        /// </summary>
        [SetUp]
        public void StartServers()
        {
            _server = new RecorderServerStandIn();
            _server.Users["admin"] = "secret";
            _recorder = new RecorderServerStandIn();
            _recorderUri = "http://" + _recorder.Address + "/";
            _server.Operations["GetConfiguration"] = op => { _server.RequireToken(op); return Configuration(); };
            _server.Operations["GetProductInfo"] = op => "<GetProductInfoResult><ProductName>Corporate Server 4</ProductName></GetProductInfoResult>";
            _recorder.Operations["StartStatusSession"] = op =>
            {
                _server.RequireToken(op);
                if (_recorderDown)
                    throw new InvalidOperationException("Recorder stopped");
                string session = Guid.NewGuid().ToString();
                _sessions[session] = new List<string>();
                return "<StartStatusSessionResult>" + session + "</StartStatusSessionResult>";
            };
            _recorder.Operations["SubscribeDeviceStatus"] = op => Subscribe(op, "deviceIds");
            _recorder.Operations["SubscribeEventStatus"] = op => Subscribe(op, "eventIds");
            _recorder.Operations["GetStatus"] = op =>
            {
                List<string> subscribed = _sessions[RecorderServerStandIn.Text(op, "statusSessionId")];
                if (_recorderDown)
                    throw new InvalidOperationException("Recorder stopped");
                var due = _pending.Where(p => subscribed.Contains(p.Key)).ToList();
                _pending.RemoveAll(due.Contains);
                return "<GetStatusResult>" + string.Concat(due.Select(p => p.Value)) + "</GetStatusResult>";
            };
            _adapter = NvrAdapterRepository.GetAvailable().Single(d => d.AdapterType.FullName == "Ocularis.NetEVSAdapter").GetINVRAdapter();
        }

        string Subscribe(XmlElement op, string list)
        {
            _server.RequireToken(op);
            _sessions[RecorderServerStandIn.Text(op, "statusSessionId")].AddRange(op[list, op.NamespaceURI].ChildNodes.Cast<XmlNode>().Select(n => n.InnerText));
            return "";
        }

        void Pending(string type, string id, string members = "")
        {
            _pending.Add(new KeyValuePair<string, string>(id, "<StatusBase xmlns:i='http://www.w3.org/2001/XMLSchema-instance' i:type='" + type + "'><SourceId>" + id + "</SourceId>" + members + "</StatusBase>"));
        }

        [TearDown]
        public void StopServers()
        {
            _adapter.Logout();
            _server.Dispose();
            _recorder.Dispose();
        }

        string Configuration()
        {
            return "<GetConfigurationResult><ServerId>" + ServerId + "</ServerId><Recorders>" + _addedRecorder + "<RecorderInfo><RecorderId>" + RecorderId + "</RecorderId>"
                + "<Name>Recorder 1</Name><WebServerUri>" + _recorderUri + "</WebServerUri>"
                + "<Cameras><CameraInfo><Name>Lobby</Name><DeviceId>" + LobbyId + "</DeviceId>"
                + "<CameraSecurity><Live>true</Live><Browse>true</Browse><PtzSecurity><ManualControl>true</ManualControl><PresetControl>true</PresetControl></PtzSecurity></CameraSecurity>"
                + "<PtzSettings><PtzEnabled>true</PtzEnabled><Presets><PresetInfo><Name>Entrance</Name></PresetInfo></Presets></PtzSettings>"
                + "<Streams><StreamInfo><StreamId>1</StreamId><Name>Live</Name><Default>true</Default></StreamInfo></Streams></CameraInfo></Cameras>"
                + "<Outputs><OutputInfo><DeviceId>o-1</DeviceId><Name>Siren</Name></OutputInfo></Outputs>"
                + "<Inputs><InputInfo><DeviceId>i-1</DeviceId><Name>Door contact</Name></InputInfo></Inputs></RecorderInfo></Recorders>"
                + "<AlertTypes><AlertTypeInfo><AlertTypeId>" + IntruderId + "</AlertTypeId><Name>Intruder</Name></AlertTypeInfo></AlertTypes>"
                + "<MatrixMonitors><MatrixMonitorInfo><MatrixMonitorId>w-1</MatrixMonitorId><Name>Wall</Name></MatrixMonitorInfo></MatrixMonitors>"
                + "<DeviceMappings><DeviceMappingInfo><DeviceA>" + LobbyId + "</DeviceA><DeviceB>" + IntruderId + "</DeviceB></DeviceMappingInfo></DeviceMappings>"
                + "<EventTypes><EventTypeInfo><EventTypeId>e-1</EventTypeId><Name>Lockdown</Name></EventTypeInfo><EventTypeInfo><Name>No id</Name></EventTypeInfo></EventTypes>"
                + "<ApplicationAccess><SmartClientSecurity><SmartClientLive>true</SmartClientLive><SmartClientBrowse>false</SmartClientBrowse>"
                + "<SmartClientSetup>false</SmartClientSetup></SmartClientSecurity></ApplicationAccess></GetConfigurationResult>";
        }

        LoginResult Login(string password = "secret")
        {
            return _adapter.Login(_server.Address, "admin", password, Authentication.BASIC, TimeSpan.FromSeconds(20));
        }

        ICamera Lobby()
        {
            return _adapter.Cameras().Single();
        }

        [Test]
        public void TheRepositoryFindsAndCreatesTheAdapter()
        {
            var description = NvrAdapterRepository.GetAvailable().Single(d => d.AdapterType.Name == "NetEVSAdapter");

            Assert.IsTrue(description.IsLayoutServer && description.IsInfoDispatcher && description.IsNetMartixHandler);
            Assert.IsTrue(description.GetINVRAdapter().Detect(_server.Address, TimeSpan.FromSeconds(5)), "a server that asks for a login is one");
        }

        [Test]
        public void LoginTakesATokenAndListsTheRecordersDevices()
        {
            Assert.AreEqual(LoginResult.Success, Login());

            Assert.AreEqual("token-2", ((IEltarelProvider)_adapter).GetEltarelData().Single().Token, "the data carries a renewed token");
            Assert.AreEqual("Corporate", _adapter.Protocol());
            ICamera lobby = Lobby();
            Assert.AreEqual("NetEVSCam://$user$@" + _recorder.Address + "/guid=" + LobbyId + "&label=Lobby", lobby.GetLiveUrl());
            Assert.AreEqual("Entrance", lobby.PTZPresets().Single().GetDisplayName());
            Assert.AreEqual("Intruder", lobby.Alerts().Single().GetDisplayName(), "the device mapping puts the alert on the camera");
            Assert.AreEqual(LobbyId + "_1", ((IMultiStreamCamera3)lobby).GetStreamByClassification(ServerId + "_Live").GetID(), "streams are classified per management server");
            CollectionAssert.AreEqual(new[] { "Siren" }, _adapter.Relays().Select(r => r.GetDisplayName()));
            CollectionAssert.AreEqual(new[] { "Door contact" }, _adapter.Inputs().Select(i => i.GetDisplayName()));
            CollectionAssert.AreEqual(new[] { "Lockdown" }, _adapter.Triggers().Select(t => t.GetDisplayName()), "an event type without an id is skipped");
            Assert.AreEqual("Wall", ((IInfoDispatcher)_adapter).Recipients().Single().GetDisplayName());
            Assert.IsTrue(_adapter.UserRights().ViewLive);
            Assert.IsFalse(_adapter.UserRights().ViewBrowse);
        }

        [Test]
        public void LayoutsAreReadFromTheServerThroughTheLayoutParser()
        {
            _server.ViewGroups["g-1"] = RecorderServerStandIn.OneCameraView("Lobby view", LobbyId);
            Login();

            Layout view = ((ILayoutServer)_adapter).RootGroup().ChildGroups().Single().ChildGroups().Single().Layouts().Single();

            Assert.AreEqual("Lobby view", view.GetDisplayName());
            StringAssert.Contains(Lobby().GetLiveUrl(), view.GetAugaString());
        }

        void LoginWithEvents()
        {
            _adapter.GetType().GetMethod("EnableEvents", Type.EmptyTypes).Invoke(_adapter, null);
            Assert.AreEqual(LoginResult.Success, Login());
        }

        [Test]
        public void ARecordedEventReachesTheAlertsSubscriber()
        {
            LoginWithEvents();
            int fired = 0;
            Lobby().Alerts().Single().OnAlertReceived += a => fired++;

            Pending("EventStatus", IntruderId);
            ((IStatusEventSource)_adapter).UpdateStatus();

            Assert.AreEqual(1, fired);
            CollectionAssert.AreEquivalent(new[] { LobbyId }, _recorder.Sent("SubscribeDeviceStatus").Single()["deviceIds", "http://videoos.net/2/XProtectCSRecorderStatus"].ChildNodes.Cast<XmlNode>().Select(n => n.InnerText));
        }

        [Test]
        public void ALostAndRegainedRecorderFiresItsOfflineAndOnlineAlerts()
        {
            LoginWithEvents();
            var fired = new List<string>();
            foreach (IAlert alert in _adapter.Alerts().Where(a => a.GetDisplayName().StartsWith("Recorder 1")))
                alert.OnAlertReceived += a => fired.Add(a.GetDisplayName());
            var status = (IStatusEventSource)_adapter;

            status.UpdateStatus();
            _recorderDown = true;
            status.UpdateStatus();
            status.UpdateStatus();
            _recorderDown = false;
            status.UpdateStatus();

            CollectionAssert.AreEqual(new[] { "Recorder 1 Offline", "Recorder 1 Online" }, fired, "once per change");
            Assert.AreEqual(2, _sessions.Count, "a new session once the recorder is back");
        }

        [Test]
        public void TheRecorderAddressFollowsNatAndFailover()
        {
            _server.Users.Clear();
            _recorderUri = "http://127.0.0.2:" + _recorder.Port + "/";
            _server.Pages["/natfix.aspx"] = "<natsetup><recorder guid='" + RecorderId + "' local='127.0.0.2' nat='127.0.0.1' is_local='no'/></natsetup>";
            Assert.AreEqual(LoginResult.Success, _adapter.Login(_server.Address, "", "", Authentication.NONE, TimeSpan.FromSeconds(20)));
            StringAssert.Contains("@" + _recorder.Address + "/", Lobby().GetLiveUrl(), "a client outside the recorder's network uses its NAT address");

            _recorderUri = "http://127.0.0.3:8080/";
            // A recorder added since the login stands first in the configuration; the one known is found by its ID.
            _addedRecorder = "<RecorderInfo><RecorderId>7e000000-0000-4000-8000-000000000005</RecorderId><WebServerUri>http://127.0.0.4:8080/</WebServerUri></RecorderInfo>";
            ((IFailOverHostInfo)_adapter).UpdateFailoverRecorderInfo();

            StringAssert.Contains("@127.0.0.3:8080/", Lobby().GetLiveUrl());
        }

        [Test]
        public void DeviceCommandsGoToTheServerThatHoldsTheDevice()
        {
            foreach (string command in new[] { "PresetMoveTo", "OutputTrigger" })
                _recorder.Operations[command] = op => { _server.RequireToken(op); return ""; };
            _server.Operations["EventTrigger"] = op => "";
            Login();

            Lobby().PTZPresets().Single().Select();
            _adapter.Relays().Single().Pulse(TimeSpan.FromSeconds(2));
            _adapter.Triggers().Single().Trigger();

            XmlElement move = _recorder.Sent("PresetMoveTo").Single();
            Assert.AreEqual(LobbyId + "Entrance", RecorderServerStandIn.Text(move, "deviceId") + RecorderServerStandIn.Text(move, "presetName"));
            Assert.AreEqual("2000000", _recorder.Sent("OutputTrigger").Single()["duration", move.NamespaceURI].InnerText);
            Assert.AreEqual("e-1", RecorderServerStandIn.Text(_server.Sent("EventTrigger").Single(), "eventId"));
        }

        [Test]
        public void AWrongPasswordFailsAndNoServerIsNotDetected()
        {
            Assert.AreEqual(LoginResult.Failure, Login("wrong"));
            Assert.IsFalse(((ISimpleNVRInterface)_adapter).Login(_server.Address, "admin", "wrong", Authentication.BASIC, 10));
            Assert.IsEmpty(_server.Sent("GetConfiguration"));

            Assert.IsFalse(_adapter.Detect("127.0.0.1:" + RecorderServerStandIn.FreePort(), TimeSpan.FromSeconds(5)));
        }
    }
}
