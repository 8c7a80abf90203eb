/*
 * Adjusts a device definition for one video source of a multi-view camera, chosen by entry number,
 * and sets the source-name suffix. Entries 1 to 4, entries 5 and 6, and entry 7 each get one
 * entity type and a fixed resolution list; any other number becomes the fisheye view. Unlike
 * ModifyGrandeyeHalocamDefinition, each branch here applies resolutions, default index and
 * NoOfHWMDInputs to every stream definition of capture mode 0, not just the first.
 */
using System.Collections.Generic;

namespace SolneDor.Base.SpecialVideoServerDefinitions
{
    public class ModifyGrandeyeHalocamIpcH264Definition : IModifySpecialVideoServerDefinition
    {
        /// <summary>
        /// The suffix is assigned in every branch, overwriting whatever the caller passed in.
        /// </summary>
        public void ModifySpecialVideoServerDefinition(ref DeviceDefinition deviceDefinition, int videoSourceEntryNr, ref string sourceNameExtension)
        {
            // Each case is braced, which gives every branch its own scope for its same-named
            // locals.
            switch (videoSourceEntryNr)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                    {
                        // For example, entry 2 gives the suffix " 2".
                        sourceNameExtension = " " + videoSourceEntryNr;
                        var supportedTypes = new List<long> { 211201 };
                        // Frame-rate caps come from the first resolution of stream definition 0
                        // and are read before the loop below overwrites that list. Every stream
                        // then shares this one list instance, so a change made through one stream
                        // shows in all of them.
                        var supportedCameraResolutions = new List<CameraResolution>
                        {
                        new CameraResolution( "", "1024x768", 1024, 768,
                                deviceDefinition.SupportedCaptureModes[0].MultiStreamingDefinitions[0]
                                    .SupportedCameraResolutions[0].MaxMilliFPS),
                        new CameraResolution( "", "640x480", 640, 480,
                                deviceDefinition.SupportedCaptureModes[0].MultiStreamingDefinitions[0]
                                    .SupportedCameraResolutions[0].MaxMilliFPS),
                        new CameraResolution( "", "320x240", 320, 240,
                                deviceDefinition.SupportedCaptureModes[0].MultiStreamingDefinitions[0]
                                    .SupportedCameraResolutions[0].MaxMilliFPS),
                        new CameraResolution( "", "160x120", 160, 120,
                                deviceDefinition.SupportedCaptureModes[0].MultiStreamingDefinitions[0]
                                    .SupportedCameraResolutions[0].MaxMilliFPS)
                        };
                        // Index 1 makes 640x480 the default.
                        var defaultCameraResolutionIndex = 1;
                        var noOfHWMDInputs = 0;
                        var maxTotalNumberOfStreams = 1;

                        // Entity types are replaced, dropping any the definition held before.
                        deviceDefinition.SupportedVideoSourceEntityTypes = supportedTypes;
                        // Every stream definition of capture mode 0 receives the same resolutions,
                        // default index and input count.
                        foreach (StreamDefinition streamDefinition in deviceDefinition.SupportedCaptureModes[0].MultiStreamingDefinitions)
                        {
                            streamDefinition.SupportedCameraResolutions = supportedCameraResolutions;
                            streamDefinition.DefaultCameraResolutionIndex = defaultCameraResolutionIndex;
                            streamDefinition.NoOfHWMDInputs = noOfHWMDInputs;
                        }
                        // Capture mode 0 is limited to one stream.
                        deviceDefinition.SupportedCaptureModes[0].MaxTotalNumberOfStreams = maxTotalNumberOfStreams;
                        break;
                    }
                case 5:
                case 6:
                    {
                        // Entries 5 and 6 differ only in the A or B suffix.
                        if (videoSourceEntryNr == 5)
                        {
                            sourceNameExtension = " Panorama 180 A";
                        }
                        else
                        {
                            sourceNameExtension = " Panorama 180 B";
                        }

                        var supportedTypes = new List<long> { 211202 };
                        // Wide 1024x336 and 640x208 frames, again capped at the frame rate of the
                        // first existing resolution.
                        var supportedCameraResolutions = new List<CameraResolution>
                        {
                        new CameraResolution("", "1024x336", 1024, 336,
                            deviceDefinition.SupportedCaptureModes[0].MultiStreamingDefinitions[0]
                                .SupportedCameraResolutions[0].MaxMilliFPS),
                        new CameraResolution("", "640x208", 640, 208,
                            deviceDefinition.SupportedCaptureModes[0].MultiStreamingDefinitions[0]
                                .SupportedCameraResolutions[0].MaxMilliFPS)
                        };
                        // Index 1 makes 640x208 the default.
                        var defaultCameraResolutionIndex = 1;
                        var noOfHWMDInputs = 0;
                        var maxTotalNumberOfStreams = 1;

                        deviceDefinition.SupportedVideoSourceEntityTypes = supportedTypes;
                        foreach (StreamDefinition streamDefinition in deviceDefinition.SupportedCaptureModes[0].MultiStreamingDefinitions)
                        {
                            streamDefinition.SupportedCameraResolutions = supportedCameraResolutions;
                            streamDefinition.DefaultCameraResolutionIndex = defaultCameraResolutionIndex;
                            streamDefinition.NoOfHWMDInputs = noOfHWMDInputs;
                        }
                        // CanPTZ is cleared for these entries, which is not done for entries 1 to
                        // 4.
                        deviceDefinition.MiscVideoServerCapabilities.CanPTZ = false;
                        deviceDefinition.SupportedCaptureModes[0].MaxTotalNumberOfStreams = maxTotalNumberOfStreams;
                        break;
                    }
                case 7:
                    {
                        // Entry 7 uses its own entity type with the same two wide resolutions.
                        sourceNameExtension = " Panorama 360 ";
                        var supportedTypes = new List<long> { 211203 };
                        var supportedCameraResolutions = new List<CameraResolution>
                        {
                        new CameraResolution("", "1024x336", 1024, 336,
                            deviceDefinition.SupportedCaptureModes[0].MultiStreamingDefinitions[0]
                                .SupportedCameraResolutions[0].MaxMilliFPS),
                        new CameraResolution("", "640x208", 640, 208,
                            deviceDefinition.SupportedCaptureModes[0].MultiStreamingDefinitions[0]
                                .SupportedCameraResolutions[0].MaxMilliFPS)
                        };
                        var defaultCameraResolutionIndex = 1;
                        var noOfHWMDInputs = 0;
                        var maxTotalNumberOfStreams = 1;

                        deviceDefinition.SupportedVideoSourceEntityTypes = supportedTypes;
                        foreach (StreamDefinition streamDefinition in deviceDefinition.SupportedCaptureModes[0].MultiStreamingDefinitions)
                        {
                            streamDefinition.SupportedCameraResolutions = supportedCameraResolutions;
                            streamDefinition.DefaultCameraResolutionIndex = defaultCameraResolutionIndex;
                            streamDefinition.NoOfHWMDInputs = noOfHWMDInputs;
                        }
                        // Besides CanPTZ, entry 7 also clears tampering and video-loss detection.
                        deviceDefinition.MiscVideoServerCapabilities.CanPTZ = false;
                        deviceDefinition.MiscVideoServerCapabilities.CanDetectTampering = false;
                        deviceDefinition.MiscVideoServerCapabilities.CanDetectVideoloss = false;
                        deviceDefinition.SupportedCaptureModes[0].MaxTotalNumberOfStreams = maxTotalNumberOfStreams;
                        break;
                    }
                // Any other entry number, including 0 or a negative value, lands here.
                default: //fisheye
                    {
                        // Resolutions, default index and the stream limit stay as they are. Only
                        // NoOfHWMDInputs is set to 1 on every stream, where the other branches use
                        // 0.
                        sourceNameExtension = " Fisheye ";
                        var supportedTypes = new List<long> { 211200 };
                        var noOfHWMDInputs = 1;

                        // The fisheye entity type replaces any earlier entity types.
                        deviceDefinition.SupportedVideoSourceEntityTypes = supportedTypes;
                        foreach (StreamDefinition streamDefinition in deviceDefinition.SupportedCaptureModes[0].MultiStreamingDefinitions)
                        {
                            streamDefinition.NoOfHWMDInputs = noOfHWMDInputs;
                        }
                        deviceDefinition.MiscVideoServerCapabilities.CanPTZ = false;
                        break;
                    }
            }
        }
    }
}
