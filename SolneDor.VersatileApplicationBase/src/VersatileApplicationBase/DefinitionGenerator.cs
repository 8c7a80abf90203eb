/*
 * Builds the device-level and camera-level capability descriptions for a generic DVR plugin by
 * querying a DVRPlugin instance and filling in fixed defaults. GetDeviceDefinition describes the
 * recorder as a whole: group memberships, network, audio, I/O, one capture mode and archive
 * limits. GetVideoSourceDefinition describes one camera source and its PTZ features. The two are
 * linked through entity types: the device lists 219900 and 219901 as supported source types, and
 * the source definition picks one of them depending on whether the plugin reports any continuous
 * pan, tilt or zoom. Neither method keeps state, so they can be called in any order.
 */
using System;
using System.Collections.Generic;

using SolneDor.DataAccess;
using SolneDor.Base;
using SolneDor.Media;
using SolneDor.DVRPluginAPI;

namespace SolneDor.VersatileApplicationBase
{
    /// <summary>
    /// Holds no fields; each method builds a fresh object, returns it through its out parameter and
    /// reports SUCCESS when it completes, while exceptions thrown by plugin calls propagate to the
    /// caller.
    /// </summary>
    public class DefinitionGenerator
    {
        /// <summary>
        /// Fills a new DeviceDefinition from plugin queries plus constants, and assigns it to the
        /// out parameter only at the very end.
        /// </summary>
        public DVRError GetDeviceDefinition(DVRPlugin dvrPlugin, out DeviceDefinition definition)
        {
            DeviceDefinition _definition = new DeviceDefinition();
            // The name check uses string.Equals, which is ordinal and case-sensitive, so only a
            // plugin named exactly "Stretch" skips these seven groups and later gets visible FPS
            // and compression fields.
            if (!dvrPlugin.PluginName.ToString().Equals("Stretch"))
            {
                _definition.DeviceGroupMemberships.Add(DeviceGroups.PtzUnitArchive);
                _definition.DeviceGroupMemberships.Add(DeviceGroups.HardwareArchive);
                _definition.DeviceGroupMemberships.Add(DeviceGroups.PtzController);
                _definition.DeviceGroupMemberships.Add(DeviceGroups.Alarms);
                _definition.DeviceGroupMemberships.Add(DeviceGroups.PresetTour);
                _definition.DeviceGroupMemberships.Add(DeviceGroups.CanSynchronizeTime);
                _definition.DeviceGroupMemberships.Add(DeviceGroups.CanRetrieveLog);
            }
            // Version and manufacturer come straight from the plugin, so two plugins with the same
            // values produce identical signatures.
            _definition.Signature = dvrPlugin.PluginVersion;
            _definition.Manufacturer = dvrPlugin.PluginManufacture;
            _definition.Comments = new List<string>();
            _definition.Comments.Add("RE_APP_VERSION::DrWho");
            _definition.DefaultMediaID = 55L;
            _definition.SupportedApiVersions = new List<string>();
            _definition.SupportedApiVersions.Add("Generic DVR Plugin SDK");
            _definition.DefaultApiVersion = "Generic DVR Plugin SDK";
            // The camera count is whatever the plugin reports as its channel count.
            _definition.NoOfCams = dvrPlugin.GetNumberOfChannels();

            _definition.VirtualCameraDefinition = new VirtualCameraDefinition();
            _definition.VirtualCameraDefinition.CanVirtualCamera = false; // No virtual cameras
            _definition.VirtualCameraDefinition.CanVirtualCameraCropping = false;
            _definition.VirtualCameraDefinition.NoOfVirtualCameras = 0;

            // These are the only two EntityType values GetVideoSourceDefinition can produce, so
            // every generated source is accepted by this device.
            _definition.SupportedVideoSourceEntityTypes = new List<long>();
            _definition.SupportedVideoSourceEntityTypes.Add(219900L);
            _definition.SupportedVideoSourceEntityTypes.Add(219901L);

            _definition.DeviceNetworkDefinition = new DeviceNetworkDefinition();
            _definition.DeviceNetworkDefinition.CanChangeHttpPort = false; // <- no possibility for recorder admins to change this
            _definition.DeviceNetworkDefinition.CanChangeHttpsPort = false; // <- no possibility for recorder admins to change this
            _definition.DeviceNetworkDefinition.CanHttps = false; // <- SSL-connection not supported -> HTTPS false
            _definition.DeviceNetworkDefinition.DefaultHttpPort = 80;
            _definition.DeviceNetworkDefinition.DefaultHttpsPort = 443;
            // Empty default credentials are paired with authentication switched on, so no username
            // or password is prefilled.
            _definition.DeviceNetworkDefinition.DefaultPassword = "";
            _definition.DeviceNetworkDefinition.DefaultUserName = "";
            _definition.DeviceNetworkDefinition.UseAuthentication = true;

            _definition.ImageRotationCapabilities = new ImageRotationCapabilities();
            _definition.ImageRotationCapabilities.CanRotateJPEGImage = false;
            _definition.ImageRotationCapabilities.CanRotateMPEGImage = false;
            _definition.ImageRotationCapabilities.SupportedRotationAngles = new List<int>();
            _definition.ImageRotationCapabilities.SupportedRotationAngles.Add(0);
            _definition.ImageRotationCapabilities.SupportedRotationAngles.Add(180000);

            _definition.AudioCapabilities = new AudioCapabilities();
            _definition.AudioCapabilities.CanAudio = false;
            _definition.AudioCapabilities.NumberOfPossibleAudioStreams = 0;
            _definition.AudioCapabilities.DefaultAudioCodecIndex = 0;
            // Audio is off, and the codec list is left empty.
            _definition.AudioCapabilities.AudioCodecs = new List<AudioCodecDefinition>();

            _definition.AvailableIOs = new List<InputOutputCapabilities>();
            // The count methods are re-evaluated on every loop pass, and each input or output
            // becomes one entry. For example, 4 inputs and 2 outputs give four DigitalInput
            // entries followed by two DigitalOutput entries; a count of 0 adds nothing.
            for (int index = 0; index < dvrPlugin.GetNumberOfDigitalInputs(); index++)
            {
                _definition.AvailableIOs.Add(InputOutputCapabilities.DigitalInput);
            }
            for (int index = 0; index < dvrPlugin.GetNumberOfDigitalOutputs(); index++)
            {
                _definition.AvailableIOs.Add(InputOutputCapabilities.DigitalOutput);
            }

            // Makes sure the list exists before the two groups that every plugin gets are
            // appended. For non-"Stretch" plugins these two follow the seven groups added at the
            // top.
            _definition.DeviceGroupMemberships = _definition.DeviceGroupMemberships ?? new List<DeviceGroups>();
            _definition.DeviceGroupMemberships.Add(DeviceGroups.MediaServer);

            _definition.DeviceGroupMemberships.Add(DeviceGroups.GenericDVR);

            _definition.MiscVideoServerCapabilities = new MiscVideoServerCapabilities();
            _definition.MiscVideoServerCapabilities.CanTimeDate = false; // <- no possibility to change time
            _definition.MiscVideoServerCapabilities.CanTitle = false; // <- no possiblity to change title
            _definition.MiscVideoServerCapabilities.CanDetectTampering = false; // <- not supported
            _definition.MiscVideoServerCapabilities.CanDetectVideoloss = false; // <- not supported
            _definition.MiscVideoServerCapabilities.NoOfRS232s = 0; // <- No serial ports
            _definition.MiscVideoServerCapabilities.CanTimeshift = false;
            _definition.MiscVideoServerCapabilities.PTZSpeedMultiplier = 100.0f;
            // PTZ is reported if at least one axis supports continuous movement, for example pan
            // only with no tilt or zoom still gives CanPTZ true. The same test selects the entity
            // type in GetVideoSourceDefinition.
            if (true == dvrPlugin.CanContiniousPan() ||
                true == dvrPlugin.CanContiniousTilt() ||
                true == dvrPlugin.CanContiniousZoom())
            {
                _definition.MiscVideoServerCapabilities.CanPTZ = true;
            }
            else
            {
                _definition.MiscVideoServerCapabilities.CanPTZ = false;
            }

            _definition.EntityType = 209750L;
            // With manufacturer "M" and plugin name "P" this yields "GenericDVR M P Server"; the
            // source definition uses the same pattern ending in "Source".
            _definition.Name = "GenericDVR " + dvrPlugin.PluginManufacture + " " + dvrPlugin.PluginName + " Server";
            _definition.SupportedCaptureModes = new List<CaptureModeDefinition>();
            // Index 0 refers to the single capture mode added below, which is the only entry in
            // the list.
            _definition.DefaultCaptureModeIndex = 0;

            // Exactly one capture mode carrying exactly one stream definition is built, both
            // limited to a single stream.
            CaptureModeDefinition capt = new CaptureModeDefinition();
            capt.MultiStreamingDefinitions = new List<StreamDefinition>();
            StreamDefinition def = new StreamDefinition();
            // The two branches differ only in HideFPSField and HideKompressionField. "Stretch"
            // shows both fields and other plugins hide them. Both branches offer a single 704x576
            // resolution at 1000 to 100000 milli-FPS, that is 1 to 100 frames per second, with 100
            // as the default.
            if (dvrPlugin.PluginName.ToString().Equals("Stretch"))
            {
                capt.MaxTotalNumberOfStreams = 1;
                capt.RebootRequired = false;
                capt.ModeSuffix = "";
                capt.Resolution = new CameraResolution();
                capt.Resolution.Width = 704;
                capt.Resolution.Height = 576;
                capt.Resolution.MinMilliFPS = 1000;
                capt.Resolution.MaxMilliFPS = 100000;
                capt.Resolution.DisplayResolution = "Default";
                capt.Resolution.ResolutionLimit = 1;
                capt.Resolution.StreamLimit = 1;
                // Bandwidth and I-frame fields stay hidden; the I-frame distance is pinned by
                // equal minimum and maximum values of 100.
                def.HideBandwithField = true;
                def.HideFPSField = false;
                def.HideKompressionField = false;
                def.HideIFrameField = true;
                def.MaxIFrameDistance = 100;
                def.MaxNumberOfStreams = 1;
                def.MinIFrameDistance = 100;
                def.NoOfHWMDInputs = 0;
                def.RtspSettings = new RtspSettings();
                def.RtspSettings.CanChangeRtspPort = false;
                def.RtspSettings.CanMultipleRtspPorts = false;
                def.RtspSettings.DefaultRtspPort = -1;
                def.StreamingMode = MediaCodec.RTSP;
                def.DefaultMilliFPS = 100000;
                def.SupportedCameraResolutions = new List<CameraResolution>();
                def.SupportedCameraResolutions.Add(capt.Resolution);
            }
            else
            {
                capt.MaxTotalNumberOfStreams = 1;
                capt.RebootRequired = false;
                capt.ModeSuffix = "";
                capt.Resolution = new CameraResolution();
                capt.Resolution.Width = 704;
                capt.Resolution.Height = 576;
                capt.Resolution.MinMilliFPS = 1000;
                capt.Resolution.MaxMilliFPS = 100000;
                capt.Resolution.DisplayResolution = "Default";
                capt.Resolution.ResolutionLimit = 1;
                capt.Resolution.StreamLimit = 1;
                def.HideBandwithField = true;
                def.HideFPSField = true;
                def.HideKompressionField = true;
                def.HideIFrameField = true;
                def.MaxIFrameDistance = 100;
                def.MaxNumberOfStreams = 1;
                def.MinIFrameDistance = 100;
                def.NoOfHWMDInputs = 0;
                def.RtspSettings = new RtspSettings();
                def.RtspSettings.CanChangeRtspPort = false;
                def.RtspSettings.CanMultipleRtspPorts = false;
                def.RtspSettings.DefaultRtspPort = -1;
                def.StreamingMode = MediaCodec.RTSP;
                def.DefaultMilliFPS = 100000;
                def.SupportedCameraResolutions = new List<CameraResolution>();
                def.SupportedCameraResolutions.Add(capt.Resolution);
            }

            // The stream definition is attached only after the branch has filled it, and then the
            // mode is added to the device.
            capt.MultiStreamingDefinitions.Add(def);
            _definition.SupportedCaptureModes.Add(capt);

            _definition.ArchiveLimitations = new ArchiveLimitations();
            _definition.ArchiveLimitations.SupportedPlaybackspeeds = new List<long>();
            // Playback is limited to one negative and one positive speed of equal magnitude;
            // whether backward playback is actually possible is taken from the plugin.
            _definition.ArchiveLimitations.SupportedPlaybackspeeds.Add(-1000);
            _definition.ArchiveLimitations.SupportedPlaybackspeeds.Add(1000);
            _definition.ArchiveLimitations.SupportsBackwardPlayback = dvrPlugin.CanPlayBackwards();
            _definition.ArchiveLimitations.SupportsNearestFrame = false;
            _definition.ArchiveLimitations.SupportsNextFrame = false;
            _definition.ArchiveLimitations.SupportsPreviousFrame = false;
            _definition.ArchiveLimitations.SupportsPreviewImage = false;
            _definition.ArchiveLimitations.SupportedRangeUpdateTimespans = new List<long>();
            // One day expressed in milliseconds, 24 * 60 * 60 * 1000 = 86400000, is the only
            // offered range-update span.
            _definition.ArchiveLimitations.SupportedRangeUpdateTimespans.Add((long)TimeSpan.FromDays(1).TotalMilliseconds);
            // These two flags are passed through unchanged from the plugin.
            _definition.ArchiveLimitations.NeedsSecondInstanceForArchiveAccess = dvrPlugin.NeedsSecondInstanceForArchiveAccess();
            _definition.ArchiveLimitations.DeviceCanOnlySaveIntegersInPresets = dvrPlugin.DeviceCanOnlySaveIntergersInPresets();

            definition = _definition;

            return DVRError.SUCCESS;
        }

        /// <summary>
        /// Describes one camera source of the plugin; only the PTZ-related values depend on the
        /// plugin, and the rest are constants.
        /// </summary>
        public DVRError GetVideoSourceDefinition(DVRPlugin dvrPlugin, out VideoCameraDefinition definition)
        {
            VideoCameraDefinition _definition = new VideoCameraDefinition();
            _definition.Manufacturer = dvrPlugin.PluginManufacture;
            _definition.Comment = "";

            // Any continuous axis selects entity type 219901; a plugin with none selects 219900.
            // Both values appear in the device's SupportedVideoSourceEntityTypes.
            if (true == dvrPlugin.CanContiniousPan() ||
                true == dvrPlugin.CanContiniousTilt() ||
                true == dvrPlugin.CanContiniousZoom())
            {
                _definition.DefaultMediaID = 57L;
                _definition.EntityType = 219901L;
            }
            else
            {
                _definition.DefaultMediaID = 53L;
                _definition.EntityType = 219900L;
            }
            _definition.DefaultMediaID = 57L;
            _definition.Name = "GenericDVR " + dvrPlugin.PluginManufacture + " " + dvrPlugin.PluginName + " Source";
            _definition.PreferAbsolutePTZ = false;
            
            _definition.Features = new VsFeatures();
            // Each continuous flag is queried again here, separately from the combined check
            // above.
            _definition.Features.CanContinuousPan = dvrPlugin.CanContiniousPan();
            _definition.Features.CanContinuousTilt = dvrPlugin.CanContiniousTilt();
            _definition.Features.CanContinuousZoom = dvrPlugin.CanContiniousZoom();
            _definition.Features.CanPreset = dvrPlugin.CanPreset();
            // Plugin speeds are multiplied by 1000 for the definition, so a reported maximum pan
            // speed of 5 becomes 5000 and a minimum of 0 stays 0.
            _definition.Features.MaxPan = dvrPlugin.GetMaximumPanSpeed() * 1000;
            _definition.Features.MaxTilt = dvrPlugin.GetMaximumTiltSpeed() * 1000;
            _definition.Features.MaxZoom = dvrPlugin.GetMaximumZoomSpeed() * 1000;
            _definition.Features.MinPan = dvrPlugin.GetMinimumPanSpeed() * 1000;
            _definition.Features.MinTilt = dvrPlugin.GetMinimumTiltSpeed() * 1000;
            _definition.Features.MinZoom = dvrPlugin.GetMinimumZoomSpeed() * 1000;
            // The overall speed range is fixed at 0 to 100 regardless of the per-axis values the
            // plugin reports.
            _definition.Features.MinSpeed = 0;
            _definition.Features.MaxSpeed = 100;

            definition = _definition;

            return DVRError.SUCCESS;
        }
    }
}
