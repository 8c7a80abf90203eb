using System;
using System.IO;
using System.Linq;
using System.Threading;
using CameraStandIns;
using NUnit.Framework;
using Ocularis;

namespace ACCAdapter.Tests
{
    /// <summary>
    /// The adapter is loaded as the client loads it: copied into the Adapters folder and created by
    /// the adapter repository; the camera is the VAPIX stand-in on 127.0.0.1.
    /// </summary>
    public class ACCAdapterTests
    {
        static readonly DateTime Hour = new DateTime(2024, 1, 2, 3, 0, 0, DateTimeKind.Utc);
        VapixStandIn _device;

        [OneTimeSetUp]
        public void FillAdaptersFolder()
        {
            string bin = Path.GetDirectoryName(typeof(NvrAdapterRepository).Assembly.Location);
            Directory.CreateDirectory(Path.Combine(bin, "Adapters"));
            File.Copy(Path.Combine(bin, "ACCAdapter.dll"), Path.Combine(bin, "Adapters", "ACCAdapter.dll"), true);
            NvrAdapterRepository.UseExecutingAssembly.Set();
        }

        [SetUp]
        public void StartDevice()
        {
            _device = new VapixStandIn();
            _device.Recordings.Add(new VapixStandIn.Recording { Id = "C0", Start = Hour, Stop = Hour.AddMinutes(10) });
            _device.Recordings.Add(new VapixStandIn.Recording { Id = "C30", Start = Hour.AddMinutes(30), Stop = Hour.AddMinutes(40) });
        }

        [TearDown]
        public void StopDevice() { _device.Dispose(); }

        string Host { get { return "127.0.0.1:" + _device.Port; } }

        static INVRAdapter Adapter()
        {
            return NvrAdapterRepository.GetAvailable().Single(d => d.ToString() == "Axis Camera NVR V1.0").GetINVRAdapter();
        }

        ICamera LoggedInCamera()
        {
            INVRAdapter adapter = Adapter();
            Assert.AreEqual(LoginResult.Success, adapter.Login(Host, "admin", "secret", Authentication.BASIC, TimeSpan.FromSeconds(20)), adapter.GetErrorString());
            return adapter.Cameras().Single();
        }

        static T Until<T>(Func<T> poll) where T : class
        {
            T result = null;
            for (int i = 0; i < 200 && (result = poll()) == null; i++)
                Thread.Sleep(100);
            Assert.IsNotNull(result);
            return result;
        }

        static string FileTime(DateTime utc) { return utc.ToFileTimeUtc().ToString(); }

        [Test]
        public void RepositoryCreatesTheAdapterThatDetectsLogsInAndListsTheCamera()
        {
            INVRAdapter adapter = Adapter();
            Assert.IsTrue(adapter.Detect(Host, TimeSpan.FromSeconds(20)), adapter.GetErrorString());
            Assert.AreEqual(LoginResult.Success, adapter.Login(Host, "admin", "secret", Authentication.BASIC, TimeSpan.FromSeconds(20)));

            ICamera camera = adapter.Cameras().Single();
            Assert.AreEqual("AXIS M3045 - ACCC8E000001", camera.GetID());
            Assert.AreSame(camera, adapter.GetCameraById(camera.GetID()));
            Assert.AreEqual("ACCC8E000001_MIC", adapter.Mics().Single().GetID());
            Assert.AreEqual("Output 1", adapter.Relays().Single().GetDisplayName());

            adapter.Logout();
            Assert.AreEqual(LoginResult.Success, adapter.Login(Host, "admin", "secret", Authentication.BASIC, TimeSpan.FromSeconds(20)));
            Assert.AreEqual(1, adapter.Mics().Count(), "the microphone of the earlier login is gone");
            Assert.AreEqual(1, adapter.Triggers().Count(), "the trigger of the earlier login is gone");
        }

        [Test]
        public void DetectAndLoginReportWhyTheyFail()
        {
            INVRAdapter adapter = Adapter();
            _device.Dispose();
            Assert.IsFalse(adapter.Detect(Host, TimeSpan.FromSeconds(20)));
            Assert.AreEqual("Does not seem to be an Axis Edge Recording capable device", adapter.GetErrorString());

            _device = new VapixStandIn();
            Assert.AreEqual(LoginResult.Failure, adapter.Login(Host, "admin", "wrong", Authentication.BASIC, TimeSpan.FromSeconds(20)));
            StringAssert.StartsWith("Login Error", adapter.GetErrorString());
            Assert.IsEmpty(adapter.Cameras());
        }

        [Test]
        public void CameraGivesLiveUrlsWithCredentialsAndOnePerStreamProfile()
        {
            ICamera camera = LoggedInCamera();
            string prefix = "accrtsphttp://admin:secret@" + Host + "/axis-media/media.amp";
            Assert.AreEqual(prefix, camera.GetLiveUrl());
            CollectionAssert.AreEqual(new[] { "0 Quality " + prefix + "?streamprofile=Quality", "1 Mobile " + prefix + "?streamprofile=Mobile" },
                ((IMultiStreamCamera)camera).Streams.Select(s => s.GetID() + " " + s.GetDisplayName() + " " + s.GetLiveUrl()));
        }

        [Test]
        public void PlaybackUrlIsUnknownUntilTheHourIsReadThenTheRecordingOrTheGap()
        {
            var urls = (IDynamicURLProvider)LoggedInCamera();
            Assert.AreEqual("unknown://\r\nValid_Start=" + FileTime(Hour) + "\r\nValid_Stop=" + FileTime(Hour.AddHours(1)) + "\r\n",
                urls.GetDynamicPlaybackURL(Hour.AddMinutes(5), 0).ToString());

            string recording = Until(() => { string s = urls.GetDynamicPlaybackURL(Hour.AddMinutes(5), 0).GetUrlString(); return s.StartsWith("unknown") ? null : s; });
            Assert.AreEqual("axrtsphttp://admin:secret@" + Host + "/axis-media/media.amp?recordingid=C0&pull=1\r\nValid_Start=" + FileTime(Hour)
                + "\r\nValid_Stop=" + FileTime(Hour.AddMinutes(10)) + "\r\nMSPerFrame=34\r\n", recording);
            StringAssert.StartsWith("nomedia://\r\nValid_Start=" + FileTime(Hour.AddMinutes(10)) + "\r\nValid_Stop=" + FileTime(Hour.AddMinutes(30)),
                urls.GetDynamicPlaybackURL(Hour.AddMinutes(20), 0).GetUrlString());
        }

        [Test]
        public void PresetIsListedAndInvokedOnTheCamera()
        {
            ICamera camera = LoggedInCamera();
            Assert.IsTrue(camera.CanPTZPresets());
            Assert.AreEqual(2, camera.GetPTZPresetCount());
            Assert.AreEqual("Gate", camera.GetPTZPresetName(1));
            camera.InvokePreset(1);
            Until(() => _device.Pan == 90 && _device.Tilt == -10 && _device.Zoom == 2000 ? "" : null);
        }

        [Test]
        public void PtzCommandsMapTheClientRangesOntoTheCamera()
        {
            ICamera camera = LoggedInCamera();
            camera.SetPanTiltRelative(PTZRelativeDirection.UpLeft);
            Until(() => _device.Pan == -10 && _device.Tilt == 10 ? "" : null);
            camera.SetZoomDirect(500);
            Until(() => _device.Zoom == 4999 ? "" : null);
            camera.SetZoomDirect(0);
            Until(() => _device.Zoom == 1 ? "" : null);
            camera.SetPanTiltDirect(5000, 0);
            Until(() => _device.Pan == 90 && _device.Tilt == -90 ? "" : null);
        }

        [Test]
        public void TimedRecordingStopsAfterItsSecondsAndAnUnderOneSecondOneStopsToo()
        {
            ICamera camera = LoggedInCamera();
            camera.StartRecording(TimeSpan.FromSeconds(2));
            VapixStandIn.Recording two = Until(() => _device.Recordings.FirstOrDefault(r => r.Id == "R3" && r.Status == "completed"));
            Assert.GreaterOrEqual((two.Stop.Value - two.Start).TotalSeconds, 1.5);

            Thread.Sleep(500);
            camera.StartRecording(TimeSpan.FromMilliseconds(500));
            Until(() => _device.Recordings.FirstOrDefault(r => r.Id == "R4" && r.Status == "completed"));
        }

        [Test]
        public void ClipListAndTimelineComeFromTheSdCard()
        {
            ICamera camera = LoggedInCamera();
            var provider = (IDynamicURLProvider2)camera;
            IClipList clips = Until(() => provider.GetClips(Hour, 0, Hour.AddHours(1), 0));
            CollectionAssert.AreEqual(new[] { "C0", "C30" },
                Enumerable.Range(0, clips.ClipCount).Select(i => clips.GetClip(i).GetUrlString().Split('=', '&')[1]));

            long hourID = (long)(Hour - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalHours;
            ITimelineInfo hour = Until(() => ((ITimelineInfoProvider)camera).GetTimelineInfo(hourID));
            Assert.AreEqual(Hour.ToFileTimeUtc(), hour.Validity_Start());
            CollectionAssert.AreEqual(new[] { "0-10", "10-30", "30-40", "40-60" }, Enumerable.Range(0, hour.ClipCount()).Select(i => hour.GetClip(i))
                .Select(c => (DateTime.FromFileTimeUtc(c.Start()) - Hour).TotalMinutes + "-" + (DateTime.FromFileTimeUtc(c.Stop()) - Hour).TotalMinutes));
        }
    }
}
