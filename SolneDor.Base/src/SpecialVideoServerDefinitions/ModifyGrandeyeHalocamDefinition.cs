/*
 * Rewrites a device definition for one video source of a multi-view camera, chosen by its entry
 * number, and sets the suffix for that source's name. Entries 1 to 4, entries 5 and 6, and entry 7
 * each get one entity type and their own resolution list. Any other number, including 0 or a
 * negative value, is treated as the fisheye source. Each branch writes only into capture mode 0
 * and its stream definition 0, so other stream definitions are left untouched. The first three
 * cases need at least one existing resolution there.
 */
using System.Collections.Generic;

namespace SolneDor.Base.SpecialVideoServerDefinitions
{
    public class ModifyGrandeyeHalocamDefinition : IModifySpecialVideoServerDefinition
    {
        /// <summary>
        /// The name suffix is assigned in every branch, so whatever value the caller passed in is
        /// always overwritten.
        /// </summary>
        public void ModifySpecialVideoServerDefinition(ref DeviceDefinition deviceDefinition, int videoSourceEntryNr, ref string sourceNameExtension)
        {
            switch (videoSourceEntryNr)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                    // For example, entry 3 gives the suffix " 3" with a leading space.
                    sourceNameExtension = " " + videoSourceEntryNr;
                    var supportedTypes = new List<long> { 211201 };
                    // All four resolutions reuse the frame-rate cap of the first resolution
                    // already in stream definition 0. That value is read here, before the list is
                    // replaced below, so the order of these statements matters.
                    var supportedCameraResolutions = new List<CameraResolution>
                    {
                        new CameraResolution("", "1024x768", 1024, 768,
                                deviceDefinition.SupportedCaptureModes[0].MultiStreamingDefinitions[0]
                                    .SupportedCameraResolutions[0].MaxMilliFPS),
                        new CameraResolution("", "640x480", 640, 480,
                                deviceDefinition.SupportedCaptureModes[0].MultiStreamingDefinitions[0]
                                    .SupportedCameraResolutions[0].MaxMilliFPS),
                        new CameraResolution("", "320x240", 320, 240,
                                deviceDefinition.SupportedCaptureModes[0].MultiStreamingDefinitions[0]
                                    .SupportedCameraResolutions[0].MaxMilliFPS),
                        new CameraResolution("", "160x120", 160, 120,
                                deviceDefinition.SupportedCaptureModes[0].MultiStreamingDefinitions[0]
                                    .SupportedCameraResolutions[0].MaxMilliFPS)
                    };
                    // Index 1 makes 640x480 the default in the list above.
                    var defaultCameraResolutionIndex = 1;
                    var noOfHWMDInputs = 0;
                    var maxTotalNumberOfStreams = 1;

                    // The entity type list is replaced, not extended, so any types the definition
                    // held earlier are dropped.
                    deviceDefinition.SupportedVideoSourceEntityTypes = supportedTypes;
                    deviceDefinition.SupportedCaptureModes[0].MultiStreamingDefinitions[0].SupportedCameraResolutions =
                        supportedCameraResolutions;
                    deviceDefinition.SupportedCaptureModes[0].MultiStreamingDefinitions[0]
                        .DefaultCameraResolutionIndex = defaultCameraResolutionIndex;
                    deviceDefinition.SupportedCaptureModes[0].MultiStreamingDefinitions[0].NoOfHWMDInputs =
                        noOfHWMDInputs;
                    // Limits capture mode 0 to a single stream.
                    deviceDefinition.SupportedCaptureModes[0].MaxTotalNumberOfStreams = maxTotalNumberOfStreams;
                    break;
                case 5:
                case 6:
                    // Entries 5 and 6 share the setup below and differ only in the A or B suffix.
                    if (videoSourceEntryNr == 5)
                    {
                        sourceNameExtension = " Panorama 180 A";
                    }
                    else
                    {
                        sourceNameExtension = " Panorama 180 B";
                    }

                    supportedTypes = new List<long> {211202};
                    supportedCameraResolutions = new List<CameraResolution>
                    {
                        new CameraResolution("", "1024x336", 1024, 336,
                            deviceDefinition.SupportedCaptureModes[0].MultiStreamingDefinitions[0]
                                .SupportedCameraResolutions[0].MaxMilliFPS),
                        new CameraResolution("", "640x208", 640, 208,
                            deviceDefinition.SupportedCaptureModes[0].MultiStreamingDefinitions[0]
                                .SupportedCameraResolutions[0].MaxMilliFPS)
                    };
                    // Index 1 makes 640x208 the default of the two wide resolutions above.
                    defaultCameraResolutionIndex = 1;
                    noOfHWMDInputs = 0;
                    maxTotalNumberOfStreams = 1;

                    // Uses the same replacement order as entries 1 to 4: entity types,
                    // resolutions, default index, NoOfHWMDInputs, then the stream limit.
                    deviceDefinition.SupportedVideoSourceEntityTypes = supportedTypes;
                    deviceDefinition.SupportedCaptureModes[0].MultiStreamingDefinitions[0].SupportedCameraResolutions =
                        supportedCameraResolutions;
                    deviceDefinition.SupportedCaptureModes[0].MultiStreamingDefinitions[0]
                        .DefaultCameraResolutionIndex = defaultCameraResolutionIndex;
                    deviceDefinition.SupportedCaptureModes[0].MultiStreamingDefinitions[0].NoOfHWMDInputs =
                        noOfHWMDInputs;
                    deviceDefinition.SupportedCaptureModes[0].MaxTotalNumberOfStreams = maxTotalNumberOfStreams;
                    // Unlike entries 1 to 4, these entries also clear CanPTZ.
                    deviceDefinition.MiscVideoServerCapabilities.CanPTZ = false;
                    break;
                case 7:
                    // Entry 7 reuses the two wide resolutions and, besides CanPTZ, also clears
                    // tampering and video-loss detection.
                    sourceNameExtension = " Panorama 360 ";
                    // Entry 7 gets its own entity type, distinct from the one used for 5 and 6.
                    supportedTypes = new List<long> {211203};
                    supportedCameraResolutions = new List<CameraResolution>
                    {
                        new CameraResolution("", "1024x336", 1024, 336,
                            deviceDefinition.SupportedCaptureModes[0].MultiStreamingDefinitions[0]
                                .SupportedCameraResolutions[0].MaxMilliFPS),
                        new CameraResolution("", "640x208", 640, 208,
                            deviceDefinition.SupportedCaptureModes[0].MultiStreamingDefinitions[0]
                                .SupportedCameraResolutions[0].MaxMilliFPS)
                    };
                    defaultCameraResolutionIndex = 1;
                    noOfHWMDInputs = 0;
                    maxTotalNumberOfStreams = 1;

                    deviceDefinition.SupportedVideoSourceEntityTypes = supportedTypes;
                    deviceDefinition.SupportedCaptureModes[0].MultiStreamingDefinitions[0].SupportedCameraResolutions =
                        supportedCameraResolutions;
                    deviceDefinition.SupportedCaptureModes[0].MultiStreamingDefinitions[0]
                        .DefaultCameraResolutionIndex = defaultCameraResolutionIndex;
                    deviceDefinition.SupportedCaptureModes[0].MultiStreamingDefinitions[0].NoOfHWMDInputs =
                        noOfHWMDInputs;
                    deviceDefinition.SupportedCaptureModes[0].MaxTotalNumberOfStreams = maxTotalNumberOfStreams;
                    deviceDefinition.MiscVideoServerCapabilities.CanPTZ = false;
                    deviceDefinition.MiscVideoServerCapabilities.CanDetectTampering = false;
                    deviceDefinition.MiscVideoServerCapabilities.CanDetectVideoloss = false;
                    break;
                default:
                    // The default branch keeps the existing resolutions and default index. It only
                    // sets NoOfHWMDInputs to 1, where the other branches use 0, and it clears
                    // CanPTZ.
                    sourceNameExtension = " Fisheye ";
                    supportedTypes = new List<long> {211200};
                    noOfHWMDInputs = 1;
                    maxTotalNumberOfStreams = 1;

                    // Capture mode 0 and stream definition 0 must still exist here, even though no
                    // resolution is read.
                    deviceDefinition.SupportedVideoSourceEntityTypes = supportedTypes;
                    deviceDefinition.SupportedCaptureModes[0].MultiStreamingDefinitions[0].NoOfHWMDInputs =
                        noOfHWMDInputs;
                    deviceDefinition.SupportedCaptureModes[0].MaxTotalNumberOfStreams = maxTotalNumberOfStreams;
                    deviceDefinition.MiscVideoServerCapabilities.CanPTZ = false;
                    break;
            }
        }
    }
}
