using System.Collections.Generic;
using System.Linq;
using CoreServerStandIn;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.ConfigurationUI.ViewModels.Hardware;

namespace SolneDor.ConfigurationUI.Tests
{
    /// <summary>
    /// The add-hardware job and the device copy, through the add-hardware helper against the core server stand-in. The
    /// program hands the helper the configuration mode's installation and branch from ApplicationViewModel, which
    /// Mono can't load (it keeps WPF windows and brushes); the helper below takes them from the logged-in installation
    /// and the site's roots instead, and everything else runs as the program runs it.
    /// </summary>
    public class AddHardwareJobTests : CoreStandInJobTests
    {
        private const EntityType Encoder = (EntityType)200901L;
        private const EntityType EncoderCamera = (EntityType)210901L;

        private class ConfigModeHelper : AddHardwareHelper
        {
            private readonly IInstallationFacade _installation;

            public ConfigModeHelper(IInstallationFacade installation)
            {
                _installation = installation;
            }

            protected override IEntityAgent ConfigModeEntityAgent => _installation.EntityAgent;

            protected override long BranchDevicesID => (long)EntityID.PhysicalRoot;

            protected override long BranchPathID => (long)EntityID.LogicalRoot;
        }

        /// <summary>A site with an administrator and the type tree the helper asks about.</summary>
        private static CoreServer Site()
        {
            var server = NewSite();
            server.SetParentType(Encoder, EntityType.VideoServer);
            server.SetParentType(EncoderCamera, EntityType.VideoInput);
            server.SetParentType(EntityType.VideoInput, EntityType.VideoSource);
            server.SetParentType(EntityType.VideoAnalysisSMDChannel, EntityType.RuntimeVmd);
            server.Start(0);
            return server;
        }

        /// <summary>
        /// The name the add-hardware window and the device finder check before a device is added: a name that
        /// another device (an encoder, a kind of video server and so of device) holds is refused, one that only a
        /// user holds is not.
        /// </summary>
        [Test]
        public void ANewDeviceMayNotTakeAnotherDevicesNameButMayTakeAUsersName()
        {
            EntityTypeHierarchy.Instance.Clear(); // the device types below are this core's
            try
            {
                using (var server = NewSite())
                {
                    server.SetParentType(Encoder, EntityType.VideoServer);
                    server.SetParentType(EntityType.VideoServer, EntityType.Device);
                    server.AddEntity(Below(new HeavyweightEntity(40, "Gate", Encoder, -1) { Enabled = true }, 0, (long)EntityID.PhysicalRoot));
                    server.AddUser(Below(new SolneDor.BusinessLogic.HeavyweightEntities.User { ID = 21, Name = "Hall", Type = EntityType.User, Enabled = true, ProfileID = 30 }, 0), "secret");
                    server.Start(0);
                    var helper = new ConfigModeHelper(LogIn(server));

                    Assert.IsFalse(helper.IsNameUnique("Gate", out _, out _));
                    Assert.IsTrue(helper.IsNameUnique("Hall", out _, out _));
                    Assert.IsTrue(helper.IsNameUnique("Yard", out _, out _));
                }
            }
            finally
            {
                EntityTypeHierarchy.Instance.Clear();
            }
        }

        /// <summary>A one-camera encoder with a digital input and output that detects tampering and video loss.</summary>
        private static void EncoderDefinitions()
        {
            var streams = new StreamDefinition();
            var captureMode = new CaptureModeDefinition();
            captureMode.MultiStreamingDefinitions.Add(streams);
            var device = new DeviceDefinition { Type = Encoder, Name = "Encoder", Manufacturer = "Maker", NoOfCams = 1, NoOfInputs = 1, NoOfOutputs = 1 };
            device.SupportedCaptureModes.Add(captureMode);
            device.SupportedVideoSourceTypes = new List<EntityType> { EncoderCamera };
            device.MiscVideoServerCapabilities.CanDetectTampering = true;
            device.MiscVideoServerCapabilities.CanDetectVideoloss = true;
            var camera = new VideoCameraDefinition { Type = EncoderCamera, Name = "Encoder camera" };
            Definitions.InitDefinitions(new Dictionary<EntityType, DeviceDefinition> { [Encoder] = device },
                                        new Dictionary<EntityType, VideoCameraDefinition> { [EncoderCamera] = camera });
        }

        private static List<EntityType> ChildTypes(HeavyweightEntity entity) => entity.Children.Select(child => child.Type).ToList();

        [Test]
        public void AddedHardwareIsStoredAsACameraWithItsChildrenAndACopyStandsBesideIt()
        {
            using (var server = Site())
            {
                EncoderDefinitions();
                var installation = LogIn(server);
                var helper = new ConfigModeHelper(installation);

                var info = new CreateDeviceInfo { Type = Encoder, Name = "Gate", Host = "127.0.0.1", Channels = -1, ReID = -1, ActivateRecordOnMotion = true };
                Assert.AreEqual(Error.OK, helper.CreateDevice(info, out DeviceEntity device, out IEnumerable<TreeLocation> locations));
                Assert.AreEqual(Error.OK, helper.StoreDevice(device, locations));

                var stored = installation.EntityAgent.GetHeavyweightEntitiesAsTree(device.ID, null, 2).ReturnValue;
                Assert.AreEqual("Gate", stored.Name);
                var camera = stored.Children.Single(child => child.Type == EncoderCamera);
                Assert.AreEqual("Gate", camera.Name);
                CollectionAssert.IsSubsetOf(new[] { EntityType.DigitalInputHigh, (EntityType)9802L, (EntityType)9911L, (EntityType)9912L }, ChildTypes(stored));
                // The recording and export actions, tampering, video loss, the motion detection channel and its trigger.
                CollectionAssert.IsSubsetOf(new[] { (EntityType)9903L, (EntityType)9904L, (EntityType)9905L, (EntityType)270700L, (EntityType)9814L }, ChildTypes(camera));
                Assert.AreEqual(1, camera.Children.OfType<Tampering>().Count());
                Assert.AreEqual(1, camera.Children.OfType<VideoLoss>().Count());
                // Recording on motion was asked for: the camera's motion detection channel detects.
                Assert.IsTrue(((VideoSourceEntity)camera).RecordOnMotion);
                var motionDetection = camera.Children.OfType<VideoAnalysisMotionDetectionChannel>().Single();
                Assert.IsTrue(motionDetection.Enabled && motionDetection.PerformMotiondetection);

                Assert.AreEqual(Error.OK, helper.CopyDevice(new CopyDeviceInfo { OriginalDeviceID = device.ID, NewName = "Gate 2" }, out DeviceEntity copy, out IEnumerable<TreeLocation> copyLocations));
                Assert.AreEqual(Error.OK, helper.StoreDevice(copy, copyLocations));

                var copied = installation.EntityAgent.GetHeavyweightEntitiesAsTree(copy.ID, null, 2).ReturnValue;
                Assert.AreNotEqual(device.ID, copied.ID);
                Assert.AreEqual("Gate 2", copied.Name);
                var copiedCamera = copied.Children.Single(child => child.Type == EncoderCamera);
                Assert.AreNotEqual(camera.ID, copiedCamera.ID);
                // The copy takes the actions and triggers under new IDs, the motion channel's full-frame trigger too;
                // its motion detection channel is not copied.
                CollectionAssert.AreEquivalent(new[] { (EntityType)9903L, (EntityType)9904L, (EntityType)9905L, EntityType.Tampering, EntityType.VideoLoss, (EntityType)9814L }, ChildTypes(copiedCamera));
                CollectionAssert.IsEmpty(copiedCamera.Children.Select(child => child.ID).Intersect(camera.Children.Select(child => child.ID)));
                // The original stays as it was.
                Assert.AreEqual("Gate", installation.EntityAgent.GetHeavyweightEntitiesAsTree(device.ID, null, 2).ReturnValue.Name);
            }
        }
    }
}

namespace System.Windows.Media
{
    /// <summary>The office mode's reference image that the video source configuration keeps (see WpfUnderMono.cs).</summary>
    public abstract class ImageSource
    {
    }
}
