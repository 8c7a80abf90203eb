using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CameraStandIns;
using NUnit.Framework;
using VAPIXDriver;

namespace VAPIXDriver.Tests
{
    [TestFixture]
    public class VAPIXDriverTests
    {
        VapixStandIn _device;
        static readonly DateTime Hour = new DateTime(2024, 1, 2, 3, 0, 0, DateTimeKind.Utc);

        [SetUp]
        public void StartDevice() { _device = new VapixStandIn(); }

        [TearDown]
        public void StopDevice() { _device.Dispose(); }

        static void Until(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++)
                Thread.Sleep(100);
            Assert.IsTrue(condition());
        }

        static T Wait<T>(Action<Action<T>> start)
        {
            var done = new ManualResetEvent(false);
            T result = default(T);
            start(r => { result = r; done.Set(); });
            Assert.IsTrue(done.WaitOne(20000), "no callback");
            return result;
        }

        VapixCamera Connect(string password = "secret")
        {
            var cam = new VapixCamera("127.0.0.1:" + _device.Port, "admin", password);
            Assert.AreEqual(password == "secret", Wait<bool>(cam.Connect), cam.LastError);
            return cam;
        }

        void Record(int fromMinute, int toMinute)
        {
            _device.Recordings.Add(new VapixStandIn.Recording { Id = "C" + fromMinute, Start = Hour.AddMinutes(fromMinute), Stop = Hour.AddMinutes(toMinute) });
        }

        [Test]
        public void Detect_FindsCameraButNotClosedPort()
        {
            Assert.IsTrue(Wait<bool>(done => VapixCamera.Detect(_device.EndPoint, done)));
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var closed = (IPEndPoint)probe.LocalEndpoint;
            probe.Stop();
            Assert.IsFalse(Wait<bool>(done => VapixCamera.Detect(closed, done)));
        }

        [Test]
        public void Connect_DiscoversEveryFeature()
        {
            var cam = Connect();
            Assert.AreEqual("AXIS M3045 - ACCC8E000001", cam.DeviceInfo.DeviceDesc);
            Assert.IsTrue(cam.DeviceInfo.HasAudio);
            CollectionAssert.AreEqual(new[] { "1920 x 1080", "640 x 480" }, cam.LiveFeed.Resolutions.Select(r => r.ToString()));
            CollectionAssert.AreEqual(new[] { Format.JPEG, Format.H264 }, cam.LiveFeed.Formats);
            CollectionAssert.AreEqual(new[] { "Quality", "Mobile" }, cam.LiveFeed.Profiles.Select(p => p.Name));
            Assert.AreEqual(1, cam.IO.IPorts);
            Assert.AreEqual(1, cam.IO.OPorts);
            Assert.IsTrue(cam.Recordings.HasDisk);
            Assert.IsTrue(cam.PTZ.HasAbsPan && cam.PTZ.HasRelZoom && cam.PTZ.HasZoomBox && !cam.PTZ.HasJoystick);
            CollectionAssert.AreEqual(new[] { "1 Home", "3 Gate" }, cam.PTZ.Presets.Select(p => p.ID + " " + p.Name));
            Assert.AreEqual("Round", cam.GuardTour.Tours.Single().Name);
        }

        [Test]
        public void Connect_ReportsWrongPasswordAsLoginError()
        {
            var cam = Connect("wrong");
            StringAssert.StartsWith("Login Error", cam.LastError);
        }

        [Test]
        public void Connect_ToleratesCameraWithoutPtzGuardToursOrDisk()
        {
            _device.PtzCaps.Clear();
            _device.Params.Remove("root.GuardTour.G0.Running");
            _device.Params.Remove("root.GuardTour.G0.Name");
            _device.DiskStatus = "disconnected";
            var cam = Connect();
            Assert.IsFalse(cam.PTZ.AnyPTZ);
            StringAssert.Contains("404", cam.LastError);
            Assert.IsEmpty(cam.GuardTour.Tours);
            Assert.IsFalse(cam.Recordings.HasDisk);
        }

        [Test]
        public void PTZ_MovesZoomsAndGoesToPresets()
        {
            var ptz = Connect().PTZ;
            ptz.Direction(PTZ.Directions.UPRIGHT);
            Until(() => _device.Pan == 10 && _device.Tilt == 10);
            ptz.ZoomTo(500);
            Until(() => _device.Zoom == 500);
            ptz.ZoomIn();
            Until(() => _device.Zoom == 800);
            ptz.SelectPTZ(ptz.Presets.Single(p => p.Name == "Gate"));
            Until(() => _device.Pan == 90 && _device.Tilt == -10 && _device.Zoom == 2000);
        }

        [Test]
        public void PTZ_ZoomRectZoomsOnTheTighterAxisOrCentres()
        {
            var ptz = Connect().PTZ;
            ptz.ZoomRect(0.25f, 0.25f, 0.5f, 0.75f);
            Until(() => _device.AreaZoom == "375,500,200");
            ptz.ZoomRect(0.5f, 0.25f, 0.505f, 0.75f);
            Until(() => { lock (_device) return _device.Requests.Any(r => r.Contains("center=500,250&")); });
        }

        [Test]
        public void GuardTour_StartsAndStops()
        {
            var tours = Connect().GuardTour;
            tours.StartTour(tours.Tours[0]);
            Until(() => _device.Params["root.GuardTour.G0.Running"] == "yes");
            tours.StopTour(tours.Tours[0]);
            Until(() => _device.Params["root.GuardTour.G0.Running"] == "no");
        }

        [Test]
        public void IO_DrivesOutputAndVirtualInput()
        {
            var io = Connect().IO;
            io.SetIOPattern(0, "/");
            Until(() => _device.Ports.ContainsKey("port2") && _device.Ports["port2"] == "/");
            io.SetManualTrigger("/");
            Until(() => _device.Ports.ContainsKey("virtual6"));
        }

        [Test]
        public void Recordings_StartStopAndList()
        {
            var recordings = Connect().Recordings;
            recordings.StartRecording();
            Until(() => _device.Recordings.Count == 1);
            var running = Wait<VAPIXDriver.Clip[]>(done => recordings.IsRecording((clips, ctx) => done(clips), null)).Single();
            Assert.IsTrue(running.InProgress);
            // the camera's reply to the start names the recording that the plain stop ends
            Until(() => { recordings.StopRecording(); Thread.Sleep(100); return _device.Recordings[0].Status == "completed"; });

            Record(10, 20);
            var listed = Wait<VAPIXDriver.Clip[]>(done => recordings.GetClips(new DateTimeOffset(Hour), new DateTimeOffset(Hour.AddHours(1)), (clips, ctx) => done(clips)));
            var clip = listed.Single();
            Assert.AreEqual("C10", clip.ID);
            Assert.AreEqual(new DateTimeOffset(Hour.AddMinutes(10)), clip.StartTimeUTC);
            Assert.AreEqual(new DateTimeOffset(Hour.AddMinutes(20)), clip.StopTimeUTC);
            Assert.IsFalse(clip.InProgress);
            Assert.AreEqual(34, clip.MsPerFrame);
        }

        [Test]
        public void ClipLibrary_FillsTheHourAndFindsClips()
        {
            Record(0, 10);
            Record(30, 40);
            var library = Connect().Clips;
            long hourID = VAPIXDriver.Clip.GetHourID(new DateTimeOffset(Hour));
            Assert.IsNull(library.GetClipsAt(hourID));
            ClipLibrary.ClipCollection hour = null;
            Until(() => (hour = library.GetClipsAt(hourID)) != null);
            CollectionAssert.AreEqual(new[] { "NORMAL 0-10", "NO_MEDIA 10-30", "NORMAL 30-40", "NO_MEDIA 40-60" },
                hour._clips.Select(c => c.ClipType + " " + (c.StartTimeUTC - Hour).TotalMinutes + "-" + (c.StopTimeUTC - Hour).TotalMinutes));
            Assert.AreEqual("C30", library.GetClosestClip(Hour.AddMinutes(35)).ID);
            Assert.AreEqual("C30", library.GetNextClip(Hour.AddMinutes(20)).ID);
            Assert.AreEqual("C0", library.GetPrevClip(Hour.AddMinutes(20)).ID);
        }

        [Test]
        public void ClipLibrary_FindsTheClipThatStartsAtTheRequestedTime()
        {
            Record(0, 10);
            Record(30, 40);
            var library = Connect().Clips;
            long hourID = VAPIXDriver.Clip.GetHourID(new DateTimeOffset(Hour));
            library.GetClipsAt(hourID);
            Until(() => library.GetClipsAt(hourID) != null);
            Assert.AreEqual("C30", library.GetClosestClip(Hour.AddMinutes(30)).ID);
            Assert.AreEqual("C30", library.GetNextClip(Hour.AddMinutes(30)).ID);
        }

        [Test]
        public void Connect_ReportsAnUnreachableCamera()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var closed = (IPEndPoint)probe.LocalEndpoint;
            probe.Stop();
            var cam = new VapixCamera(closed.ToString(), "admin", "secret");
            Assert.IsFalse(Wait<bool>(cam.Connect));
        }

        [Test]
        public void ClipLibrary_FindsFirstAndLastRecording()
        {
            Record(0, 10);
            Record(30, 40);
            var library = Connect().Clips;
            Assert.AreEqual("C0", Wait<VAPIXDriver.Clip>(library.GetFirstClip).ID);
            Assert.AreEqual("C30", Wait<VAPIXDriver.Clip>(library.GetLastClip).ID);
        }
    }
}
