/*
 * Builds capability descriptions for a DVR plugin by querying the plugin and filling in fixed
 * defaults. GetDeviceDefinition builds the server-level DeviceDefinition: group memberships,
 * network, digital IOs, one capture mode with one stream, and archive limits.
 * GetVideoSourceDefinition builds the per-camera definition with its PTZ features. The two are
 * linked: the server lists entity types 219900 and 219901 as supported video sources, and the
 * camera definition picks one of them based on the same continuous pan/tilt/zoom test the server
 * uses for CanPTZ. No state is kept between calls, and both methods set their out value and return
 * NoError.
 */
using SolneDor.Base;
using SolneDor.DVRPluginAPI;
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Xml.Serialization;


namespace SolneDor.VersatileApplicationBase.GenericDVR
{
    public class DefinitionGenerator
    {
        /// <summary>
        /// Gathers the plugin's name, version, channel count, IO counts and PTZ and archive
        /// abilities into a new definition; every other field is a constant.
        /// </summary>
        public DVRError GetDeviceDefinition(DVRPlugin dvrPlugin, out DeviceDefinition definition)
        {
            DeviceDefinition def = new DeviceDefinition();
            // The comparison is exact and case-sensitive, so only a plugin named exactly "Stretch"
            // skips these seven extra groups; General and Appearance are added further down for
            // every plugin.
            if (!dvrPlugin.PluginName.Equals("Stretch"))
            {
                def.DeviceGroupMemberships.Add(DeviceGroups.AcseriesAXEVIS);
                def.DeviceGroupMemberships.Add(DeviceGroups.AcseriesAXEVISPro);
                def.DeviceGroupMemberships.Add(DeviceGroups.AcseriesAXIS);
                def.DeviceGroupMemberships.Add(DeviceGroups.AcseriesAXISPro);
                def.DeviceGroupMemberships.Add(DeviceGroups.AcseriesICVue);
                def.DeviceGroupMemberships.Add(DeviceGroups.AXSYS);
                def.DeviceGroupMemberships.Add(DeviceGroups.AxSYSRCT);
            }

            // The device signature is the plugin version, so two plugins with the same version
            // string produce the same signature.
            def.Signature = dvrPlugin.PluginVersion;
            def.Manufacturer = dvrPlugin.PluginManufacture;
            def.Comments = new List<string> { "RE_APP_VERSION::DrWho" };
            
            // As a Server we need the DefaultMediaID
            def.DefaultMediaID = 55;
            def.SupportedApiVersions = new List<string> { "Generic DVR Plugin SDK" };
            def.DefaultApiVersion = "Generic DVR Plugin SDK";
            // Default channels
            def.NoOfCams = dvrPlugin.GetNumberOfChannels();
            
            // Virtualkameras
            def.VirtualCameraDefinition = new VirtualCameraDefinition
            {
                CanVirtualCamera = false,
                CanVirtualCameraCropping = false,
                NoOfVirtualCameras = 0
            };
          
            // These two values are exactly the EntityType values that GetVideoSourceDefinition can
            // assign, so every camera it describes belongs to a type the server accepts.
            def.SupportedVideoSourceEntityTypes = new List<long>
            {
                219900L,
                219901L
            };

            def.DeviceNetworkDefinition = new DeviceNetworkDefinition
            {
                CanChangeHttpPort = false,
                CanChangeHttpsPort = false,
                CanHttps = false,
                DefaultHttpPort = 80,
                DefaultHttpsPort = 443,
                DefaultPassword = "",
                DefaultUserName = "",
                UseAuthentication = true
            };

            def.ImageRotationCapabilities = new ImageRotationCapabilities
            {
                CanRotateJPEGImage = false,
                CanRotateMPEGImage = false,
                SupportedRotationAngles = new List<int>()
            };
            // The list ends up as 0 and 180000, because 180 * 1000 evaluates to 180000.
            def.ImageRotationCapabilities.SupportedRotationAngles.Add(0);
            def.ImageRotationCapabilities.SupportedRotationAngles.Add(180 * 1000);
            def.AudioCapabilities = new AudioCapabilities
            {
                CanAudio = false,
                NumberOfPossibleAudioStreams = 0,
                DefaultAudioCodecIndex = 0,
                AudioCodecs = new List<AudioCodecDefinition>()
            };
            def.AvailableIOs = new List<InputOutputCapabilities>();

            // Adds one Input entry per digital input and then one Output entry per digital output,
            // so inputs always come first. For example, 2 inputs and 1 output give [Input, Input,
            // Output]. The plugin count is queried again on every pass of the loop.
            for (int i = 0; i < dvrPlugin.GetNumberOfDigitalInputs(); i++)
            {
                def.AvailableIOs.Add(SolneDor.Base.InputOutputCapabilities.Input);
            }
            for (int i = 0; i < dvrPlugin.GetNumberOfDigitalOutputs(); i++)
            {
                def.AvailableIOs.Add(SolneDor.Base.InputOutputCapabilities.Output);
            }
            def.DeviceGroupMemberships.Add(DeviceGroups.General);
            def.DeviceGroupMemberships.Add(DeviceGroups.Appearance);

            def.MiscVideoServerCapabilities = new MiscVideoServerCapabilities
            {
                CanTimeDate = false,
                CanTitle = false,
                CanDetectTampering = false,
                CanDetectVideoloss = false,
                NoOfRS232s = 0,
                CanTimeshift = false,
                PTZSpeedMultiplier = 100
            };
            // PTZ counts as supported when any single axis is continuous. For example, a plugin
            // that can only zoom continuously still sets CanPTZ to true.
            if (dvrPlugin.CanContiniousPan() || dvrPlugin.CanContiniousTilt() || dvrPlugin.CanContiniousZoom())
                def.MiscVideoServerCapabilities.CanPTZ = true;
            else
                def.MiscVideoServerCapabilities.CanPTZ = false;

            // Put all the server definitions together
            def.EntityType = 209750L;
            // Builds the display name from the manufacturer and the plugin name, for example
            // "GenericDVR Acme Stretch Server".
            def.Name = "GenericDVR "+ dvrPlugin.PluginManufacture +" " + dvrPlugin.PluginName + " Server";
            def.SupportedCaptureModes = new List<CaptureModeDefinition>();
            def.DefaultCaptureModeIndex = 0;
            CaptureModeDefinition capmd = new CaptureModeDefinition();
            capmd.MultiStreamingDefinitions = new List<StreamDefinition>();
            StreamDefinition streamdef = new StreamDefinition();
            // Both branches build the same single 704x576 mode with one RTSP stream. The only
            // difference is that "Stretch" shows the FPS and compression fields (Hide...Field
            // false), while other plugins hide them.
            if (dvrPlugin.PluginName.Equals("Stretch"))
            {
                capmd.MaxTotalNumberOfStreams = 1;
                capmd.RebootRequired = false;
                capmd.ModeSuffix = "";
                // Taking the "Milli" in the field names at face value, 1000 to 100000 is 1 to 100
                // frames per second.
                capmd.Resolution = new CameraResolution
                {
                    Width = 704,
                    Height = 576,
                    MinMilliFPS = 1000,
                    MaxMilliFPS = 100000,
                    DisplayResolution = "Default",
                    ResolutionLimit = 1,
                    StreamLimit = 1
                };
                streamdef.HideBandwithField = true;
                streamdef.HideFPSField = false;
                streamdef.HideKompressionField = false;
                streamdef.HideIFrameField = true;
                streamdef.MaxIFrameDistance = 100;
                streamdef.MaxNumberOfStreams = 1;
                streamdef.MinIFrameDistance = 100;
                streamdef.NoOfHWMDInputs = 0;
                streamdef.RtspSettings = new RtspSettings
                {
                    CanChangeRtspPort = false,
                    CanMultipleRtspPorts = false,
                    DefaultRtspPort = -1
                };
                streamdef.StreamingMode = MediaCodec.RTSP;
                streamdef.DefaultMilliFPS = 100000;
                // The stream offers only the mode's own resolution, so a user cannot pick any
                // other size.
                streamdef.SupportedCameraResolutions = new List<CameraResolution> { capmd.Resolution };
            } else
            {
                capmd.MaxTotalNumberOfStreams = 1;
                capmd.RebootRequired = false;
                capmd.ModeSuffix = "";
                capmd.Resolution = new CameraResolution
                {
                    Width = 704,
                    Height = 576,
                    MinMilliFPS = 1000,
                    MaxMilliFPS = 100000,
                    DisplayResolution = "Default",
                    ResolutionLimit = 1,
                    StreamLimit = 1
                };
                streamdef.HideBandwithField = true;
                streamdef.HideFPSField = true;
                streamdef.HideKompressionField = true;
                streamdef.HideIFrameField = true;
                streamdef.MaxIFrameDistance = 100;
                streamdef.MaxNumberOfStreams = 1;
                streamdef.MinIFrameDistance = 100;
                streamdef.NoOfHWMDInputs = 0;
                streamdef.RtspSettings = new RtspSettings
                {
                    CanChangeRtspPort = false,
                    CanMultipleRtspPorts = false,
                    DefaultRtspPort = -1
                };
                streamdef.StreamingMode = MediaCodec.RTSP;
                streamdef.DefaultMilliFPS = 100000;
                streamdef.SupportedCameraResolutions = new List<CameraResolution> { capmd.Resolution };
            }
            // Exactly one stream goes into one capture mode, which matches DefaultCaptureModeIndex
            // 0 and MaxTotalNumberOfStreams 1.
            capmd.MultiStreamingDefinitions.Add(streamdef);
            def.SupportedCaptureModes.Add(capmd);
            def.ArchiveLimitations = new ArchiveLimitations
            {
                SupportedPlaybackspeeds = new List<long> {-1000, 1000 },
                SupportsBackwardPlayback = dvrPlugin.CanPlayBackwards(),
                SupportsNearestFrame = false,
                SupportsNextFrame = false,
                SupportsPreviousFrame = false,
                SupportsPreviewImage = false,
                SupportedRangeUpdateTimespans = new List<long> {(long)TimeSpan.FromDays(1).TotalMilliseconds },
                NeedsSecondInstanceForArchiveAccess = dvrPlugin.NeedsSecondInstanceForArchiveAccess(),
                DeviceCanOnlySaveIntegersInPresets = dvrPlugin.DeviceCanOnlySaveIntergersInPresets()
            };
            definition = def;
            return DVRError.NoError;
        }

        /// <summary>
        /// Builds the camera definition from the plugin's PTZ abilities and speed limits; it does
        /// not depend on which channel is being described.
        /// </summary>
        public DVRError GetVideoSourceDefinition(DVRPlugin dvrPlugin, out VideoCameraDefinition definition)
        {
            VideoCameraDefinition def = new VideoCameraDefinition
            {
                Manufacturer = dvrPlugin.PluginManufacture,
                Comment = ""
            };
            // A plugin that can do any continuous pan, tilt or zoom gets entity type 219901, and
            // one that can do none gets 219900. This is the same test GetDeviceDefinition uses for
            // CanPTZ.
            if (dvrPlugin.CanContiniousPan() || dvrPlugin.CanContiniousTilt() || dvrPlugin.CanContiniousZoom())
            {
                def.DefaultMediaID = 57L;
                def.EntityType = 219901L;
            }
            else
            {
                def.DefaultMediaID = 53L;
                def.EntityType = 219900L;
            }
            def.DefaultMediaID = 57;
            def.Name = "GenericDVR " + dvrPlugin.PluginManufacture + " " + dvrPlugin.PluginName + " Source";
            def.PreferAbsolutePTZ = false;
            // Each plugin speed is multiplied by 1000. For example, a maximum pan speed of 5 gives
            // MaxPan 5000 and a minimum of 1 gives MinPan 1000. MinSpeed and MaxSpeed stay fixed
            // at 0 and 100 whatever the plugin reports.
            def.Features = new VsFeatures
            {
                CanContinuousPan = dvrPlugin.CanContiniousPan(),
                CanContinuousTilt = dvrPlugin.CanContiniousTilt(),
                CanContinuousZoom = dvrPlugin.CanContiniousZoom(),
                CanPreset = dvrPlugin.CanPreset(),
                MaxPan = dvrPlugin.GetMaximumPanSpeed() * 1000,
                MaxTilt = dvrPlugin.GetMaximumTiltSpeed() * 1000,
                MaxZoom = dvrPlugin.GetMaximumZoomSpeed() * 1000,
                MinPan = dvrPlugin.GetMinimumPanSpeed() * 1000,
                MinTilt = dvrPlugin.GetMinimumTiltSpeed() * 1000,
                MinZoom = dvrPlugin.GetMinimumZoomSpeed() * 1000,
                MinSpeed = 0,
                MaxSpeed = 100

            };
            definition = def;
            return DVRError.NoError;
        }
    }
}
