using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CameraStandIns;
using NUnit.Framework;
using SUNAPIDriver;

namespace SUNAPIDriver.Tests
{
    [TestFixture]
    public class SUNAPIDriverTests
    {
        SunapiStandIn _device;
        static readonly DateTime Hour = new DateTime(2024, 1, 2, 3, 0, 0, DateTimeKind.Utc);
        static readonly long HourID = SUNAPIClip.GetHourID(new DateTimeOffset(Hour));

        [SetUp]
        public void StartDevice() { _device = new SunapiStandIn(); }

        [TearDown]
        public void StopDevice() { _device.Dispose(); }

        static Tuple<bool, string> Call(Action<Action<bool, object, string>> start)
        {
            var done = new ManualResetEvent(false);
            Tuple<bool, string> result = null;
            start((ok, context, msg) => { result = Tuple.Create(ok, msg); done.Set(); });
            Assert.IsTrue(done.WaitOne(20000), "no callback");
            return result;
        }

        static void Until(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++)
                Thread.Sleep(100);
            Assert.IsTrue(condition());
        }

        SUNAPIDevice Login(string pass = "secret")
        {
            var dev = new SUNAPIDevice();
            var res = Call(cb => dev.Login(_device.EndPoint, "admin", pass, cb, null));
            Assert.IsTrue(res.Item1, res.Item2);
            return dev;
        }

        [Test]
        public void Detect_FindsProtectedDeviceButNotClosedPort()
        {
            var found = Call(cb => new SUNAPIDevice().Detect(_device.EndPoint, cb, null));
            Assert.IsTrue(found.Item1);

            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var closed = (IPEndPoint)probe.LocalEndpoint;
            probe.Stop();
            Assert.IsFalse(Call(cb => new SUNAPIDevice().Detect(closed, cb, null)).Item1);
        }

        [Test]
        public void Login_ReadsDeviceInfoAndChannel()
        {
            var dev = Login();
            Assert.AreEqual("SNP-6320", dev.Model);
            Assert.AreEqual("000918AABBCC", dev.MAC);
            Assert.AreEqual("Lobby", dev.Name);
            Assert.AreEqual("Lobby:0", dev.Cameras.Single().Name);
        }

        [Test]
        public void Login_RefusesWrongPasswordAndIncompleteDeviceInfo()
        {
            var dev = new SUNAPIDevice();
            Assert.IsFalse(Call(cb => dev.Login(_device.EndPoint, "admin", "wrong", cb, null)).Item1);

            _device.Mac = null;
            var res = Call(cb => dev.Login(_device.EndPoint, "admin", "secret", cb, null));
            Assert.AreEqual(Tuple.Create(false, "Failed to parse login response"), res);
        }

        [Test]
        public void Camera_GivesLiveAndPlaybackAddresses()
        {
            var cam = Login().Cameras[0];
            Assert.AreEqual("rtsp://admin:secret@127.0.0.1:558/profile1/media.smp", cam.GetLiveUrl());
            CollectionAssert.AreEqual(new[] { "MJPEG", "H.264" }, cam.LiveStreams.Select(s => s.Name));
            Assert.AreEqual("rtsp://admin:secret@127.0.0.1/recording/play.smp", cam.GetPlaybackUrl());
            Assert.AreEqual("Range: clock=20240102T030000Z-20240102T031500Z\r\nRate-Control: no",
                cam.GetRTSPPlayHeader(new DateTimeOffset(Hour), new DateTimeOffset(Hour.AddMinutes(15))));
        }

        [Test]
        public void Recorder_SplitsCamerasByChannelAndDiscoversTheirStreams()
        {
            _device.Model = "SRM-872";
            _device.Profiles.Add((3, 1, "Door"));
            var dev = Login();
            Assert.IsTrue(dev.UseOverlappedTimeline);
            CollectionAssert.AreEqual(new[] { 0, 3 }, dev.Cameras.Select(c => c.ChannelNo));
            Assert.AreEqual("rtsp://admin:secret@127.0.0.1:558/LiveChannel/3/media.smp", dev.Cameras[1].GetLiveUrl());
            CollectionAssert.AreEqual(new[] { "rtsp://admin:secret@127.0.0.1:554/profile1/media.smp", "rtsp://admin:secret@127.0.0.1:554/profile2/media.smp" },
                dev.Cameras[0].LiveStreams.Select(s => s.URI));
        }

        [Test]
        public void Recorder_ReadsTheOverlappedTimelineOfItsChannels()
        {
            _device.Model = "SRM-872";
            _device.Profiles.Add((1, 1, "Door"));
            _device.Recordings.Add((1, Hour.AddMinutes(10), Hour.AddMinutes(20).AddSeconds(-1), "Video"));
            var storage = Login().Cameras[1].Storage;
            Assert.IsNull(storage.GetClipsAt(HourID, 1));
            Until(() => storage.GetClipsAt(HourID, 1) != null);
            Assert.AreEqual(new DateTimeOffset(Hour.AddMinutes(10)), storage.GetClipsAt(HourID, 1).Single()._start);
            Assert.IsFalse(storage.GetClipsAt(HourID, 0).Single()._hasVideo);
            Assert.IsTrue(_device.Requests.Any(r => r.Contains("OverlappedID=0&ChannelIDList=0,1")));
        }

        [Test]
        public void PTZ_ZoomCommandsReachTheDevice()
        {
            var ptz = Login().Cameras[0].PTZ;
            Assert.IsTrue(ptz.HasZoomBox && ptz.AnyPTZ);
            ptz.ZoomTo(5);
            Until(() => _device.Zoom == 5);
            ptz.ZoomIn();
            Until(() => _device.Zoom == 6);
            ptz.SetPanTiltZoomBox(0.25f, 0.5f, 0.75f, 1f);
            Until(() => _device.AreaZoomBox == "2500,5000,7500,10000");
        }

        [Test]
        public void PTZ_AbsentWhenTheDeviceHasNone()
        {
            _device.HasPtz = false;
            Assert.IsFalse(Login().Cameras[0].PTZ.AnyPTZ);
        }

        [Test]
        public void Storage_ReadsTheHourTimeline()
        {
            _device.Recordings.Add((0, Hour.AddMinutes(10), Hour.AddMinutes(20).AddSeconds(-1), "MotionDetection"));
            var storage = Login().Cameras[0].Storage;
            Assert.IsNull(storage.GetClipsAt(HourID));
            SUNAPIClip[] clips = null;
            Until(() => (clips = storage.GetClipsAt(HourID)) != null);
            var clip = clips.Single();
            Assert.AreEqual(new DateTimeOffset(Hour.AddMinutes(10)), clip._start);
            Assert.AreEqual(new DateTimeOffset(Hour.AddMinutes(20)), clip._stop);
            Assert.IsTrue(clip._hasVideo);
            Assert.AreEqual(2, clip._recordingType);
        }

        [Test]
        public void Storage_GivesOnlyTheClipsOfTheRequestedRange()
        {
            _device.Recordings.Add((0, Hour.AddMinutes(10), Hour.AddMinutes(20).AddSeconds(-1), "Video"));
            _device.Recordings.Add((0, Hour.AddMinutes(40), Hour.AddMinutes(50).AddSeconds(-1), "Video"));
            var storage = Login().Cameras[0].Storage;
            storage.GetClipsAt(HourID);
            Until(() => storage.GetClipsAt(HourID) != null);
            var clip = storage.GetClipsInRange(new DateTimeOffset(Hour.AddMinutes(35)), new DateTimeOffset(Hour.AddMinutes(55))).Single();
            Assert.AreEqual(new DateTimeOffset(Hour.AddMinutes(40)), clip._start);
        }

        [Test]
        public void Storage_MergesAdjoiningClipsAndMarksEmptyHours()
        {
            _device.Recordings.Add((0, Hour.AddMinutes(20), Hour.AddMinutes(30).AddSeconds(-1), "Video"));
            _device.Recordings.Add((0, Hour.AddMinutes(10), Hour.AddMinutes(20).AddSeconds(-1), "Video"));
            var storage = Login().Cameras[0].Storage;
            Assert.IsTrue(storage.IsContinous(new DateTimeOffset(Hour), new DateTimeOffset(Hour.AddMinutes(30))));
            Until(() => storage.GetClipsAt(HourID) != null);
            var clip = storage.GetClipsAt(HourID).Single();
            Assert.AreEqual(new DateTimeOffset(Hour.AddMinutes(10)), clip._start);
            Assert.AreEqual(new DateTimeOffset(Hour.AddMinutes(30)), clip._stop);
            Assert.IsFalse(storage.IsContinous(new DateTimeOffset(Hour), new DateTimeOffset(Hour.AddMinutes(30))));

            Until(() => storage.GetClipsAt(HourID + 1) != null);
            var empty = storage.GetClipsAt(HourID + 1).Single();
            Assert.IsFalse(empty._hasVideo);
            Assert.AreEqual(new DateTimeOffset(Hour.AddHours(1)), empty._start);
        }
    }
}
