using System.Collections.Generic;
using Moq;
using NUnit.Framework;
using Auga;

namespace Ocularis.Tests
{
    public class AugaAdapterTests
    {
        private static Mock<ICamera> Camera(string id, string url, bool live)
        {
            var camera = new Mock<ICamera>();
            camera.Setup(c => c.GetID()).Returns(id);
            camera.Setup(c => c.GetLiveUrl()).Returns(url);
            camera.Setup(c => c.HasLive()).Returns(live);
            camera.Setup(c => c.Alerts()).Returns(new IAlert[0]);
            camera.Setup(c => c.Relays()).Returns(new IRelay[0]);
            camera.Setup(c => c.Mics()).Returns(new IMicrophone[0]);
            camera.Setup(c => c.Speakers()).Returns(new ISpeaker[0]);
            return camera;
        }

        private static Mock<INVRAdapter> Adapter(IUserRights rights, params ICamera[] cameras)
        {
            var adapter = new Mock<INVRAdapter>();
            adapter.Setup(a => a.UserRights()).Returns(rights);
            adapter.Setup(a => a.Mics()).Returns(new IMicrophone[0]);
            adapter.Setup(a => a.Speakers()).Returns(new ISpeaker[0]);
            adapter.Setup(a => a.Cameras()).Returns(cameras);
            return adapter;
        }

        private static IMicrophone Mic(string url)
        {
            var mic = new Mock<IMicrophone>();
            mic.Setup(m => m.HasLive()).Returns(true);
            mic.Setup(m => m.GetLiveUrl()).Returns(url);
            return mic.Object;
        }

        [Test]
        public void RegisterAdapterHandsCamerasAndRightsToTheViewer()
        {
            var rights = new Mock<IUserRights>();
            rights.Setup(r => r.ViewBrowse).Returns(true);
            rights.Setup(r => r.ViewSetup).Returns(false);
            var camera = Camera("cam-1", "rtsp://cam1", true);
            camera.Setup(c => c.PlaybackLimit()).Returns(3600);
            camera.Setup(c => c.Alerts()).Returns(new[] { new Mock<IAlert>().Object });
            camera.Setup(c => c.CanAudio()).Returns(true);
            camera.Setup(c => c.Mics()).Returns(new[] { Mic("rtsp://mic1") });
            camera.Setup(c => c.CanPTZ()).Returns(true);
            camera.Setup(c => c.HasPanTiltCenter()).Returns(true);
            camera.Setup(c => c.CanPTZPresets()).Returns(true);
            var preset = new Mock<IPTZPreset>();
            preset.Setup(p => p.GetDisplayName()).Returns("Door");
            preset.Setup(p => p.GetID()).Returns("p-1");
            camera.Setup(c => c.PTZPresets()).Returns(new[] { preset.Object, preset.Object });
            var viewer = new AugaViewer();

            using (var augaAdapter = new AugaAdapter(viewer))
            {
                augaAdapter.RegisterAdapter(Adapter(rights.Object, camera.Object).Object);
            }

            Assert.AreEqual(1, viewer.BrowseEnabled);
            Assert.AreEqual(0, viewer.SetupEnabled);
            Assert.AreSame(camera.Object, viewer.Cameras["cam-1"]);
            Assert.AreSame(camera.Object, viewer.Cameras["rtsp://cam1"]);
            var privileges = viewer.Privileges["rtsp://cam1"];
            Assert.AreEqual(1, privileges["live"]);
            Assert.AreEqual(3600, privileges["browselimit"]);
            Assert.AreEqual(1, privileges["events"]);
            Assert.IsFalse(privileges.ContainsKey("outputs"));
            Assert.AreEqual("rtsp://mic1", privileges["cameramicrophone"]);
            Assert.AreEqual(1, privileges["pantiltcenter"]);
            Assert.IsFalse(privileges.ContainsKey("pantiltdirect"));
            Assert.AreEqual("p-1", privileges["ptzpreset_1_guid"]);
            Assert.AreEqual(2, privileges["ptzpresetcount"]);
            Assert.AreEqual(1, privileges["aviexport"]);
            Assert.IsFalse(privileges.ContainsKey("videoexport"));
        }

        [Test]
        public void CameraWithoutLiveIsOnlyRegisteredAndAudioNeedsCanAudio()
        {
            var offline = Camera("cam-off", "rtsp://off", false);
            var mute = Camera("cam-mute", "rtsp://mute", true);
            mute.Setup(c => c.Mics()).Returns(new[] { Mic("rtsp://mic2") });
            var fisheye = mute.As<IImmerVisionCamera>();
            fisheye.Setup(f => f.HasImmerVisionEnabled()).Returns(false);
            var viewer = new AugaViewer();

            new AugaAdapter(viewer).RegisterAdapter(Adapter(null, offline.Object, mute.Object).Object);

            Assert.AreEqual(0, viewer.BrowseEnabled, "no rights object leaves the modes as they were");
            Assert.AreSame(offline.Object, viewer.Cameras["cam-off"]);
            Assert.IsFalse(viewer.Privileges.ContainsKey("rtsp://off"));
            var privileges = viewer.Privileges["rtsp://mute"];
            Assert.IsFalse(privileges.ContainsKey("cameramicrophone"));
            Assert.AreEqual(0, privileges["immervisionenabled"]);
        }
    }
}
