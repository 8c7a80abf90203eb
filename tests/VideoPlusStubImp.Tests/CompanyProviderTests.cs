using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NUnit.Framework;
using OCAdapter;
using OcularisBase;
using VideoPlusStubImp;

namespace VideoPlusStubImp.Tests
{
    /// <summary>
    /// The Video+ provider's jobs, logged in through OCAdapter at the base stand-in on 127.0.0.1.
    /// </summary>
    [TestFixture, NonParallelizable]
    public class CompanyProviderTests
    {
        const string Lobby = "cam-lobby", Gate = "cam-gate";
        OcularisBaseStandIn _base;
        CompanyProvider _provider;

        [SetUp]
        public void Start()
        {
            _base = new OcularisBaseStandIn();
            BaseServer nvr = new BaseServer { ID = "nvr-1", Label = "Recorder 1", Driver = "ocularis" };
            nvr.Cameras.Add(new BaseCamera { ID = Lobby, Name = "Lobby", LiveUrl = "rtsp://nvr-1/lobby", CanRecord = true, Presets = { "Door", "Desk" } });
            nvr.Cameras.Add(new BaseCamera { ID = Gate, Name = "Gate", LiveUrl = "rtsp://nvr-1/gate" });
            _base.Site.Servers.Add(nvr);
            _provider = new CompanyProvider();
            _provider.Initialize();
        }

        [TearDown]
        public void Stop()
        {
            _base.Dispose();
        }

        static bool IsFree(int port)
        {
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, port);
            try { probe.Start(); probe.Stop(); return true; }
            catch (System.Net.Sockets.SocketException) { return false; }
        }

        [Test]
        public void AWrongPasswordIsRefusedAndTheRightOneListsTheCamerasPresetsAndRecords()
        {
            int port = 40000;
            while (!IsFree(port))
                port++;
            using (var high = new OcularisBaseStandIn(port))
                Assert.That(_provider.Login("NVR1", high.Host, "admin", "admin", "", "Windows"), Is.True);
            Assert.That(_provider.Login("NVR1", _base.Host, "admin", "wrong", "", "Windows"), Is.False);
            Assert.That(_provider.Login("NVR1", _base.Host, "admin", "admin", "", "Windows"), Is.True);

            Dictionary<string, string> cameras = _provider.FetchCamerasFromServer("NVR1");
            Assert.That(cameras, Is.EquivalentTo(new Dictionary<string, string> { { Lobby, "Lobby" }, { Gate, "Gate" } }));
            Assert.That(_provider.GetCameraName(Gate), Is.EqualTo("Gate"));
            Assert.That(_provider.HasPresets(Lobby), Is.True);
            Assert.That(_provider.HasPresets(Gate), Is.False);
            Assert.That(_provider.GetCameraPresets(Lobby), Is.EquivalentTo(new Dictionary<string, string> { { "0", "Door" }, { "1", "Desk" } }));

            _provider.StartRecording(Lobby);
            _provider.StartRecording(Gate);
            _provider.StopRecording(Lobby);
            for (int i = 0; i < 50 && _base.Commands.Count < 2; i++)
                Thread.Sleep(100);
            Assert.That(_base.Commands.Select(c => c.CameraID + " " + c.Command + " " + c.Value), Is.EqualTo(new[] { Lobby + " record 1000", Lobby + " record 0" }));

            Assert.That(_provider.Logout("NVR1"), Is.True);
            Assert.That(_provider.ConnectionCameraNames, Is.Empty);
            Assert.That(_provider.Logout("NVR1"), Is.False);
        }

        [Test]
        public void RecordingAndSignalEventsAreForwardedAndKeptAsTheCameraStatus()
        {
            Assert.That(_provider.Login("NVR1", _base.Host, "admin", "admin", "", "Windows"), Is.True);
            _provider.FetchCamerasFromServer("NVR1");
            var forwarded = new List<string>();
            _provider.CameraEvent += (sender, time, cameraID, mode) => { lock (forwarded) forwarded.Add(cameraID + " " + mode); };

            _base.Send(new CameraEventMessage { CameraID = Lobby, Code = 5, Name = "Motion", Occurred = DateTime.Now });
            _base.Send(new CameraEventMessage { CameraID = Lobby, Code = 6, Name = "Recording Start", Occurred = DateTime.Now });
            DateTime now = DateTime.Now;
            _base.Send(new MessageTypes.StatusEvent(Gate, MessageTypes.StatusType.Online, MessageTypes.SystemType.Camera) { LastUpdate = now });
            _base.Send(new MessageTypes.StatusEvent(Gate, MessageTypes.StatusType.Offline, MessageTypes.SystemType.Camera) { LastUpdate = now.AddSeconds(1) });
            // an older report still goes to the host, but does not change the kept status
            _base.Send(new MessageTypes.StatusEvent(Gate, MessageTypes.StatusType.Online, MessageTypes.SystemType.Camera) { LastUpdate = now.AddSeconds(-5) });
            for (int i = 0; i < 50 && forwarded.Count < 4; i++)
                Thread.Sleep(100);
            Assert.That(forwarded, Is.EqualTo(new[] { Lobby + " RECORD START", Gate + " SIGNAL START", Gate + " SIGNAL STOP", Gate + " SIGNAL START" }));

            bool recording = false, linked = true;
            _provider.GetCameraStatus(Lobby, ref recording, ref linked);
            Assert.That(new[] { recording, linked }, Is.EqualTo(new[] { true, true }));
            _provider.GetCameraStatus(Gate, ref recording, ref linked);
            Assert.That(new[] { recording, linked }, Is.EqualTo(new[] { false, false }));
        }

        [Test]
        public void AFirstSignalLossAndALaterOlderReportLeaveTheCameraUnlinked()
        {
            Assert.That(_provider.Login("NVR1", _base.Host, "admin", "admin", "", "Windows"), Is.True);
            _provider.FetchCamerasFromServer("NVR1");
            int forwarded = 0;
            _provider.CameraEvent += (sender, time, cameraID, mode) => Interlocked.Increment(ref forwarded);

            DateTime now = DateTime.Now;
            _base.Send(new MessageTypes.StatusEvent(Lobby, MessageTypes.StatusType.Offline, MessageTypes.SystemType.Camera) { LastUpdate = now });
            _base.Send(new MessageTypes.StatusEvent(Gate, MessageTypes.StatusType.Online, MessageTypes.SystemType.Camera) { LastUpdate = now });
            _base.Send(new MessageTypes.StatusEvent(Gate, MessageTypes.StatusType.Offline, MessageTypes.SystemType.Camera) { LastUpdate = now.AddSeconds(2) });
            // delayed: older than the loss above, newer than the first report
            _base.Send(new MessageTypes.StatusEvent(Gate, MessageTypes.StatusType.Online, MessageTypes.SystemType.Camera) { LastUpdate = now.AddSeconds(1) });
            for (int i = 0; i < 50 && forwarded < 4; i++)
                Thread.Sleep(100);
            Assert.That(forwarded, Is.EqualTo(4));

            bool recording = false, linked = true;
            _provider.GetCameraStatus(Lobby, ref recording, ref linked);
            Assert.That(linked, Is.False);
            linked = true;
            _provider.GetCameraStatus(Gate, ref recording, ref linked);
            Assert.That(linked, Is.False);
        }
    }
}
