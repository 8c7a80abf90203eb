/*
 * Rewrites the capture settings of a device definition so that each video source entry number gets
 * its own name suffix, PTZ flag and resolution lists across five capture modes. The public method
 * runs one private setter per capture mode index, from 0 to 4 in that order. Each setter reads the
 * MaxMilliFPS value already stored in its mode, builds a new resolution list for the entry number,
 * and puts that list on every stream of the mode. The device definition and the suffix string are
 * passed by reference through all five setters, so the last setter to write the suffix and the PTZ
 * flag decides what the caller gets back. For entry numbers other than 1, the resolutions of
 * capture mode 0 are left as they were.
 */
using System;
using System.Collections.Generic;

namespace SolneDor.Base.SpecialVideoServerDefinitions
{
    /// <summary>
    /// Works from fixed tables keyed on the video source entry number and has no fields of its own,
    /// so a single instance holds no state between calls.
    /// </summary>
    public class ModifyAxisM3047Definition : IModifySpecialVideoServerDefinition
    {
        /// <summary>
        /// Edits the caller's device definition in place and overwrites the caller's suffix
        /// variable. The calls below go from capture mode index 0 to index 4, while the setters are
        /// declared further down in the reverse order. Every setter indexes into
        /// SupportedCaptureModes, so the definition passed in must already hold at least five
        /// capture modes, or the call fails part way through with some modes already rewritten.
        /// </summary>
        public void ModifySpecialVideoServerDefinition(ref DeviceDefinition deviceDefinition,
                                                       int videoSourceEntryNr, ref String sourceNameExtension)
        {
            // Capture mode 0 only changes for entry number 1. For any other entry it leaves that
            // mode's resolutions, the suffix and the PTZ flag exactly as they were.
            SetDefinitionForFirstCaptureMode(ref deviceDefinition, videoSourceEntryNr, ref sourceNameExtension);
            // From here on each setter writes the suffix and CanPTZ for every entry number,
            // whether or not it matches a listed case, so each call overwrites what the previous
            // one set.
            SetDefinitionForSecondCaptureMode(ref deviceDefinition, videoSourceEntryNr, ref sourceNameExtension);
            SetDefinitionForThirdCaptureMode(ref deviceDefinition, videoSourceEntryNr, ref sourceNameExtension);
            SetDefinitionForFourthCaptureMode(ref deviceDefinition, videoSourceEntryNr, ref sourceNameExtension);
            // Runs last, and its switch assigns the suffix and CanPTZ in every branch, including
            // default, so its values are the ones the caller sees. The setters for modes 1 to 3
            // write the same suffix and flag for each entry number, so the order does not change
            // the outcome today. A change to a name or flag only takes effect if it is made in
            // this setter, and the outputs only stay consistent if every setter gets the same
            // change.
            SetDefinitionForFifthCaptureMode(ref deviceDefinition, videoSourceEntryNr, ref sourceNameExtension);
        }

        /// <summary>
        /// Fills capture mode index 4. For entries 3, 4 and 12 the widest size is 2048x1152, one
        /// step below the 2304-wide lists that modes 2 and 3 give the same entries. 2048x1152 is
        /// 16:9 because 2048 / 16 = 128 and 128 * 9 = 1152.
        /// </summary>
        private static void SetDefinitionForFifthCaptureMode(ref DeviceDefinition deviceDefinition,
                                                             int videoSourceEntryNr, ref String sourceNameExtension)
        {
            // Both locals are declared without a value. Every switch branch, including default,
            // assigns both, and the compiler's definite-assignment check needs that before the
            // loop at the end can read them.
            int defaultCameraResolutionIndex;
            List<CameraResolution> supportedCameraResolutions;
            // Reads MaxMilliFPS from the first resolution of the first stream in this mode before
            // the loop below replaces that stream's list. The same value is then stamped on every
            // new resolution, so all sizes in the mode share one rate. This needs mode 4 to exist
            // and to hold at least one stream with at least one resolution, or indexing fails
            // before this mode is touched.
            int maxMilliFPS = deviceDefinition.SupportedCaptureModes[4].MultiStreamingDefinitions[0]
                              .SupportedCameraResolutions[0].MaxMilliFPS;
            // Entry numbers with no case of their own, such as 0, negative numbers or anything
            // above 12, fall into the default branch and are treated exactly like entry 1.
            switch (videoSourceEntryNr)
            {
                // Entry 12 gets five 16:9 sizes, from 2048x1152 down to 640x360, with PTZ enabled.
                case 12:
                    sourceNameExtension = " Corridor";
                    deviceDefinition.MiscVideoServerCapabilities.CanPTZ = true;
                    defaultCameraResolutionIndex = 0;
                    supportedCameraResolutions = new List<CameraResolution>(new[]
                    {
                        new CameraResolution(2048, 1152, maxMilliFPS),
                        new CameraResolution(1920, 1080, maxMilliFPS),
                        new CameraResolution(1280, 720, maxMilliFPS),
                        new CameraResolution(1024, 576, maxMilliFPS),
                        new CameraResolution(640, 360, maxMilliFPS)
                    });
                    break;
                // Entry 11 is one of only two branches that turn PTZ off, together with the
                // overview. Its ten 4:3 sizes run from 1728x1296 down to 480x360. 1728x1296 is 4:3
                // because 1728 / 4 = 432 and 432 * 3 = 1296.
                case 11:
                    sourceNameExtension = " Double Panorama Corner";
                    deviceDefinition.MiscVideoServerCapabilities.CanPTZ = false;
                    defaultCameraResolutionIndex = 0;
                    supportedCameraResolutions = new List<CameraResolution>(new[]
                    {
                        new CameraResolution(1728, 1296, maxMilliFPS),
                        new CameraResolution(1600, 1200, maxMilliFPS),
                        new CameraResolution(1440, 1080, maxMilliFPS),
                        new CameraResolution(1280, 960, maxMilliFPS),
                        new CameraResolution(1024, 768, maxMilliFPS),
                        new CameraResolution(960, 720, maxMilliFPS),
                        new CameraResolution(800, 600, maxMilliFPS),
                        new CameraResolution(768, 576, maxMilliFPS),
                        new CameraResolution(640, 480, maxMilliFPS),
                        new CameraResolution(480, 360, maxMilliFPS)
                    });
                    break;
                // Entries 10 and 9 get identical lists of six 8:3 sizes and differ only in the
                // suffix. 1728x648 is 8:3 because 1728 / 8 = 216 and 216 * 3 = 648.
                case 10:
                    sourceNameExtension = " Corner Right";
                    deviceDefinition.MiscVideoServerCapabilities.CanPTZ = true;
                    defaultCameraResolutionIndex = 0;
                    supportedCameraResolutions = new List<CameraResolution>(new[]
                    {
                        new CameraResolution(1728, 648, maxMilliFPS),
                        new CameraResolution(1600, 600, maxMilliFPS),
                        new CameraResolution(1280, 480, maxMilliFPS),
                        new CameraResolution(960, 360, maxMilliFPS),
                        new CameraResolution(768, 288, maxMilliFPS),
                        new CameraResolution(640, 240, maxMilliFPS)
                    });
                    break;
                case 9:
                    sourceNameExtension = " Corner Left";
                    deviceDefinition.MiscVideoServerCapabilities.CanPTZ = true;
                    defaultCameraResolutionIndex = 0;
                    supportedCameraResolutions = new List<CameraResolution>(new[]
                    {
                        new CameraResolution(1728, 648, maxMilliFPS),
                        new CameraResolution(1600, 600, maxMilliFPS),
                        new CameraResolution(1280, 480, maxMilliFPS),
                        new CameraResolution(960, 360, maxMilliFPS),
                        new CameraResolution(768, 288, maxMilliFPS),
                        new CameraResolution(640, 240, maxMilliFPS)
                    });
                    break;
                // Entries 5 to 8 share one branch. The suffix number is the entry number minus 4,
                // so entry 5 gives " View Area 1" and entry 8 gives " View Area 4". In this mode
                // their list tops out at 1280x720.
                case 5:
                case 6:
                case 7:
                case 8:
                    sourceNameExtension = " View Area " + (videoSourceEntryNr - 4);
                    deviceDefinition.MiscVideoServerCapabilities.CanPTZ = true;
                    defaultCameraResolutionIndex = 0;
                    supportedCameraResolutions = new List<CameraResolution>(new[]
                    {
                        new CameraResolution(1280, 720, maxMilliFPS),
                        new CameraResolution(1024, 576, maxMilliFPS),
                        new CameraResolution(640, 360, maxMilliFPS)
                    });
                    break;
                // Entries 4 and 3 get the same five 16:9 sizes as entry 12 in this mode, each
                // built as a separate list.
                case 4:
                    sourceNameExtension = " Quad View";
                    deviceDefinition.MiscVideoServerCapabilities.CanPTZ = true;
                    defaultCameraResolutionIndex = 0;
                    supportedCameraResolutions = new List<CameraResolution>(new[]
                    {
                        new CameraResolution(2048, 1152, maxMilliFPS),
                        new CameraResolution(1920, 1080, maxMilliFPS),
                        new CameraResolution(1280, 720, maxMilliFPS),
                        new CameraResolution(1024, 576, maxMilliFPS),
                        new CameraResolution(640, 360, maxMilliFPS)
                    });
                    break;
                case 3:
                    sourceNameExtension = " Double Panorama";
                    deviceDefinition.MiscVideoServerCapabilities.CanPTZ = true;
                    defaultCameraResolutionIndex = 0;
                    supportedCameraResolutions = new List<CameraResolution>(new[]
                    {
                        new CameraResolution(2048, 1152, maxMilliFPS),
                        new CameraResolution(1920, 1080, maxMilliFPS),
                        new CameraResolution(1280, 720, maxMilliFPS),
                        new CameraResolution(1024, 576, maxMilliFPS),
                        new CameraResolution(640, 360, maxMilliFPS)
                    });
                    break;
                // Entry 2 offers only two very wide sizes, both 32:9. 2048x576 is 32:9 because
                // 2048 / 32 = 64 and 64 * 9 = 576.
                case 2:
                    sourceNameExtension = " Panorama";
                    deviceDefinition.MiscVideoServerCapabilities.CanPTZ = true;
                    defaultCameraResolutionIndex = 0;
                    supportedCameraResolutions = new List<CameraResolution>(new[]
                    {
                        new CameraResolution(2048, 576, maxMilliFPS),
                        new CameraResolution(1280, 360, maxMilliFPS)
                    });
                    break;
                // Entry 1 and every unlisted entry share this branch: four square sizes from
                // 1200x1200 down to 480x480, with PTZ off.
                case 1:
                default:
                    // This is the only suffix written with a trailing space. It matches the text
                    // the mode 0 setter writes for entry 1.
                    sourceNameExtension = " Overview ";
                    deviceDefinition.MiscVideoServerCapabilities.CanPTZ = false;
                    defaultCameraResolutionIndex = 0;
                    supportedCameraResolutions = new List<CameraResolution>(new[]
                    {
                        new CameraResolution(1200, 1200, maxMilliFPS),
                        new CameraResolution(720, 720, maxMilliFPS),
                        new CameraResolution(640, 640, maxMilliFPS),
                        new CameraResolution(480, 480, maxMilliFPS)
                    });
                    break;
            }

            // Every stream in the mode gets the same list object, not a copy each. Adding or
            // removing a size through one stream's property therefore shows up on all streams of
            // this mode.
            foreach (StreamDefinition streamDefinition in
                deviceDefinition.SupportedCaptureModes[4].MultiStreamingDefinitions)
            {
                streamDefinition.SupportedCameraResolutions = supportedCameraResolutions;
                // Index 0 picks the first and largest size. It is always in range because no
                // branch builds an empty list.
                streamDefinition.DefaultCameraResolutionIndex = defaultCameraResolutionIndex;
            }
        }

        /// <summary>
        /// Fills capture mode index 3 with short lists. Most entries get just the largest size and
        /// one small one, for example 2304x1296 and 640x360 for entries 12, 4 and 3.
        /// </summary>
        private static void SetDefinitionForFourthCaptureMode(ref DeviceDefinition deviceDefinition,
                                                              int videoSourceEntryNr, ref String sourceNameExtension)
        {
            int defaultCameraResolutionIndex;
            List<CameraResolution> supportedCameraResolutions;
            // Reads MaxMilliFPS from mode index 3, so each mode keeps its own rate even though it
            // shares suffixes and flags with the other modes.
            int maxMilliFPS = deviceDefinition.SupportedCaptureModes[3].MultiStreamingDefinitions[0]
                              .SupportedCameraResolutions[0].MaxMilliFPS;
            switch (videoSourceEntryNr)
            {
                case 12:
                    sourceNameExtension = " Corridor";
                    deviceDefinition.MiscVideoServerCapabilities.CanPTZ = true;
                    defaultCameraResolutionIndex = 0;
                    supportedCameraResolutions = new List<CameraResolution>(new[]
                    {
                        new CameraResolution(2304, 1296, maxMilliFPS),
                        new CameraResolution(640, 360, maxMilliFPS)
                    });
                    break;
                // Entry 11 keeps PTZ off here as well, and lists three 4:3 sizes from 1728x1296
                // down to 480x360.
                case 11:
                    sourceNameExtension = " Double Panorama Corner";
                    deviceDefinition.MiscVideoServerCapabilities.CanPTZ = false;
                    defaultCameraResolutionIndex = 0;
                    supportedCameraResolutions = new List<CameraResolution>(new[]
                    {
                        new CameraResolution(1728, 1296, maxMilliFPS),
                        new CameraResolution(640, 480, maxMilliFPS),
                        new CameraResolution(480, 360, maxMilliFPS)
                    });
                    break;
                // Entries 10 and 9 each list just the largest and smallest of the 8:3 sizes used
                // in modes 2 and 4.
                case 10:
                    sourceNameExtension = " Corner Right";
                    deviceDefinition.MiscVideoServerCapabilities.CanPTZ = true;
                    defaultCameraResolutionIndex = 0;
                    supportedCameraResolutions = new List<CameraResolution>(new[]
                    {
                        new CameraResolution(1728, 648, maxMilliFPS),
                        new CameraResolution(640, 240, maxMilliFPS)
                    });
                    break;
                case 9:
                    sourceNameExtension = " Corner Left";
                    deviceDefinition.MiscVideoServerCapabilities.CanPTZ = true;
                    defaultCameraResolutionIndex = 0;
                    supportedCameraResolutions = new List<CameraResolution>(new[]
                    {
                        new CameraResolution(1728, 648, maxMilliFPS),
                        new CameraResolution(640, 240, maxMilliFPS)
                    });
                    break;
                // The view areas get 1920x1080 and 640x360. In mode 4 the largest size for them is
                // 1280x720.
                case 5:
                case 6:
                case 7:
                case 8:
                    sourceNameExtension = " View Area " + (videoSourceEntryNr - 4);
                    deviceDefinition.MiscVideoServerCapabilities.CanPTZ = true;
                    defaultCameraResolutionIndex = 0;
                    supportedCameraResolutions = new List<CameraResolution>(new[]
                    {
                        new CameraResolution(1920, 1080, maxMilliFPS),
                        new CameraResolution(640, 360, maxMilliFPS)
                    });
                    break;
                case 4:
                    sourceNameExtension = " Quad View";
                    deviceDefinition.MiscVideoServerCapabilities.CanPTZ = true;
                    defaultCameraResolutionIndex = 0;
                    supportedCameraResolutions = new List<CameraResolution>(new[]
                    {
                        new CameraResolution(2304, 1296, maxMilliFPS),
                        new CameraResolution(640, 360, maxMilliFPS)
                    });
                    break;
                case 3:
                    sourceNameExtension = " Double Panorama";
                    deviceDefinition.MiscVideoServerCapabilities.CanPTZ = true;
                    defaultCameraResolutionIndex = 0;
                    supportedCameraResolutions = new List<CameraResolution>(new[]
                    {
                        new CameraResolution(2304, 1296, maxMilliFPS),
                        new CameraResolution(640, 360, maxMilliFPS)
                    });
                    break;
                // Entry 2 has a single size, 2304x648, so index 0 is the only valid default.
                // 2304x648 is 32:9 because 2304 / 32 = 72 and 72 * 9 = 648.
                case 2:
                    sourceNameExtension = " Panorama";
                    deviceDefinition.MiscVideoServerCapabilities.CanPTZ = true;
                    defaultCameraResolutionIndex = 0;
                    supportedCameraResolutions = new List<CameraResolution>(new[]
                    {
                        new CameraResolution(2304, 648, maxMilliFPS)
                    });
                    break;
                // The overview list here starts at 1920x1920 rather than 1200x1200 as in mode 4,
                // then drops straight to 720x720.
                case 1:
                default:
                    sourceNameExtension = " Overview ";
                    deviceDefinition.MiscVideoServerCapabilities.CanPTZ = false;
                    defaultCameraResolutionIndex = 0;
                    supportedCameraResolutions = new List<CameraResolution>(new[]
                    {
                        new CameraResolution(1920, 1920, maxMilliFPS),
                        new CameraResolution(720, 720, maxMilliFPS),
                        new CameraResolution(640, 640, maxMilliFPS),
                        new CameraResolution(480, 480, maxMilliFPS)
                    });
                    break;
            }

            // As in the other setters, all streams of mode 3 share the one list built above and
            // default to its first entry.
            foreach (StreamDefinition streamDefinition in
                deviceDefinition.SupportedCaptureModes[3].MultiStreamingDefinitions)
            {
                streamDefinition.SupportedCameraResolutions = supportedCameraResolutions;
                streamDefinition.DefaultCameraResolutionIndex = defaultCameraResolutionIndex;
            }
        }

        /// <summary>
        /// Fills capture mode index 2 with the fullest 16:9 lists. For entries 12, 4 and 3 these
        /// run through 2304x1296, 2048x1152 and 1920x1080 down to 640x360.
        /// </summary>
        private static void SetDefinitionForThirdCaptureMode(ref DeviceDefinition deviceDefinition,
                                                             int videoSourceEntryNr, ref String sourceNameExtension)
        {
            int defaultCameraResolutionIndex;
            List<CameraResolution> supportedCameraResolutions;
            // Reads MaxMilliFPS from mode index 2. This mode must already hold a stream with at
            // least one resolution, or the read fails before any list in it is replaced.
            int maxMilliFPS = deviceDefinition.SupportedCaptureModes[2].MultiStreamingDefinitions[0]
                              .SupportedCameraResolutions[0].MaxMilliFPS;
            switch (videoSourceEntryNr)
            {
                case 12:
                    sourceNameExtension = " Corridor";
                    deviceDefinition.MiscVideoServerCapabilities.CanPTZ = true;
                    defaultCameraResolutionIndex = 0;
                    supportedCameraResolutions = new List<CameraResolution>(new[]
                    {
                        new CameraResolution(2304, 1296, maxMilliFPS),
                        new CameraResolution(2048, 1152, maxMilliFPS),
                        new CameraResolution(1920, 1080, maxMilliFPS),
                        new CameraResolution(1280, 720, maxMilliFPS),
                        new CameraResolution(1024, 576, maxMilliFPS),
                        new CameraResolution(640, 360, maxMilliFPS)
                    });
                    break;
                // Entry 11 gets the same ten 4:3 sizes as in mode 4, with PTZ off.
                case 11:
                    sourceNameExtension = " Double Panorama Corner";
                    deviceDefinition.MiscVideoServerCapabilities.CanPTZ = false;
                    defaultCameraResolutionIndex = 0;
                    supportedCameraResolutions = new List<CameraResolution>(new[]
                    {
                        new CameraResolution(1728, 1296, maxMilliFPS),
                        new CameraResolution(1600, 1200, maxMilliFPS),
                        new CameraResolution(1440, 1080, maxMilliFPS),
                        new CameraResolution(1280, 960, maxMilliFPS),
                        new CameraResolution(1024, 768, maxMilliFPS),
                        new CameraResolution(960, 720, maxMilliFPS),
                        new CameraResolution(800, 600, maxMilliFPS),
                        new CameraResolution(768, 576, maxMilliFPS),
                        new CameraResolution(640, 480, maxMilliFPS),
                        new CameraResolution(480, 360, maxMilliFPS)
                    });
                    break;
                // Entries 10 and 9 again share six identical 8:3 sizes, matching mode 4.
                case 10:
                    sourceNameExtension = " Corner Right";
                    deviceDefinition.MiscVideoServerCapabilities.CanPTZ = true;
                    defaultCameraResolutionIndex = 0;
                    supportedCameraResolutions = new List<CameraResolution>(new[]
                    {
                        new CameraResolution(1728, 648, maxMilliFPS),
                        new CameraResolution(1600, 600, maxMilliFPS),
                        new CameraResolution(1280, 480, maxMilliFPS),
                        new CameraResolution(960, 360, maxMilliFPS),
                        new CameraResolution(768, 288, maxMilliFPS),
                        new CameraResolution(640, 240, maxMilliFPS)
                    });
                    break;
                case 9:
                    sourceNameExtension = " Corner Left";
                    deviceDefinition.MiscVideoServerCapabilities.CanPTZ = true;
                    defaultCameraResolutionIndex = 0;
                    supportedCameraResolutions = new List<CameraResolution>(new[]
                    {
                        new CameraResolution(1728, 648, maxMilliFPS),
                        new CameraResolution(1600, 600, maxMilliFPS),
                        new CameraResolution(1280, 480, maxMilliFPS),
                        new CameraResolution(960, 360, maxMilliFPS),
                        new CameraResolution(768, 288, maxMilliFPS),
                        new CameraResolution(640, 240, maxMilliFPS)
                    });
                    break;
                // The view areas get four 16:9 sizes here, starting at 1920x1080.
                case 5:
                case 6:
                case 7:
                case 8:
                    sourceNameExtension = " View Area " + (videoSourceEntryNr - 4);
                    deviceDefinition.MiscVideoServerCapabilities.CanPTZ = true;
                    defaultCameraResolutionIndex = 0;
                    supportedCameraResolutions = new List<CameraResolution>(new[]
                    {
                        new CameraResolution(1920, 1080, maxMilliFPS),
                        new CameraResolution(1280, 720, maxMilliFPS),
                        new CameraResolution(1024, 576, maxMilliFPS),
                        new CameraResolution(640, 360, maxMilliFPS)
                    });
                    break;
                case 4:
                    sourceNameExtension = " Quad View";
                    deviceDefinition.MiscVideoServerCapabilities.CanPTZ = true;
                    defaultCameraResolutionIndex = 0;
                    supportedCameraResolutions = new List<CameraResolution>(new[]
                    {
                        new CameraResolution(2304, 1296, maxMilliFPS),
                        new CameraResolution(2048, 1152, maxMilliFPS),
                        new CameraResolution(1920, 1080, maxMilliFPS),
                        new CameraResolution(1280, 720, maxMilliFPS),
                        new CameraResolution(1024, 576, maxMilliFPS),
                        new CameraResolution(640, 360, maxMilliFPS)
                    });
                    break;
                case 3:
                    sourceNameExtension = " Double Panorama";
                    deviceDefinition.MiscVideoServerCapabilities.CanPTZ = true;
                    defaultCameraResolutionIndex = 0;
                    supportedCameraResolutions = new List<CameraResolution>(new[]
                    {
                        new CameraResolution(2304, 1296, maxMilliFPS),
                        new CameraResolution(2048, 1152, maxMilliFPS),
                        new CameraResolution(1920, 1080, maxMilliFPS),
                        new CameraResolution(1280, 720, maxMilliFPS),
                        new CameraResolution(1024, 576, maxMilliFPS),
                        new CameraResolution(640, 360, maxMilliFPS)
                    });
                    break;
                // Entry 2 lists three 32:9 sizes. 1280x360 is 32:9 because 1280 / 32 = 40 and 40 *
                // 9 = 360.
                case 2:
                    sourceNameExtension = " Panorama";
                    deviceDefinition.MiscVideoServerCapabilities.CanPTZ = true;
                    defaultCameraResolutionIndex = 0;
                    supportedCameraResolutions = new List<CameraResolution>(new[]
                    {
                        new CameraResolution(2304, 648, maxMilliFPS),
                        new CameraResolution(2048, 576, maxMilliFPS),
                        new CameraResolution(1280, 360, maxMilliFPS)
                    });
                    break;
                // Seven square sizes from 1920x1920 down to 480x480, with PTZ off, for entry 1 and
                // any unlisted entry.
                case 1:
                default:
                    sourceNameExtension = " Overview ";
                    deviceDefinition.MiscVideoServerCapabilities.CanPTZ = false;
                    defaultCameraResolutionIndex = 0;
                    supportedCameraResolutions = new List<CameraResolution>(new[]
                    {
                        new CameraResolution(1920, 1920, maxMilliFPS),
                        new CameraResolution(1728, 1728, maxMilliFPS),
                        new CameraResolution(1440, 1440, maxMilliFPS),
                        new CameraResolution(1200, 1200, maxMilliFPS),
                        new CameraResolution(720, 720, maxMilliFPS),
                        new CameraResolution(640, 640, maxMilliFPS),
                        new CameraResolution(480, 480, maxMilliFPS)
                    });
                    break;
            }

            // All streams of mode 2 receive this shared list and index 0, so the default is the
            // largest size in the list.
            foreach (StreamDefinition streamDefinition in
                deviceDefinition.SupportedCaptureModes[2].MultiStreamingDefinitions)
            {
                streamDefinition.SupportedCameraResolutions = supportedCameraResolutions;
                streamDefinition.DefaultCameraResolutionIndex = defaultCameraResolutionIndex;
            }
        }

        /// <summary>
        /// Fills capture mode index 1, where the lists are 4:3 or 8:3 instead of 16:9. Entries 12,
        /// 11, 8 down to 5, 4 and 3 all get the same eleven 4:3 sizes from 1920x1440 down to
        /// 480x360. Entries 10, 9 and 2 get seven 8:3 sizes from 1920x720.
        /// </summary>
        private static void SetDefinitionForSecondCaptureMode(ref DeviceDefinition deviceDefinition,
                                                              int videoSourceEntryNr, ref String sourceNameExtension)
        {
            int defaultCameraResolutionIndex;
            List<CameraResolution> supportedCameraResolutions;
            // Reads MaxMilliFPS from mode index 1, with the same precondition of at least one
            // stream holding at least one resolution.
            int maxMilliFPS = deviceDefinition.SupportedCaptureModes[1].MultiStreamingDefinitions[0]
                              .SupportedCameraResolutions[0].MaxMilliFPS;
            switch (videoSourceEntryNr)
            {
                // Entry 12 is 4:3 in this mode, unlike the 16:9 lists it gets in modes 2 to 4.
                // 1920x1440 is 4:3 because 1920 / 4 = 480 and 480 * 3 = 1440.
                case 12:
                    sourceNameExtension = " Corridor";
                    deviceDefinition.MiscVideoServerCapabilities.CanPTZ = true;
                    defaultCameraResolutionIndex = 0;
                    supportedCameraResolutions = new List<CameraResolution>(new[]
                    {
                        new CameraResolution(1920, 1440, maxMilliFPS),
                        new CameraResolution(1728, 1296, maxMilliFPS),
                        new CameraResolution(1600, 1200, maxMilliFPS),
                        new CameraResolution(1440, 1080, maxMilliFPS),
                        new CameraResolution(1280, 960, maxMilliFPS),
                        new CameraResolution(1024, 768, maxMilliFPS),
                        new CameraResolution(960, 720, maxMilliFPS),
                        new CameraResolution(800, 600, maxMilliFPS),
                        new CameraResolution(768, 576, maxMilliFPS),
                        new CameraResolution(640, 480, maxMilliFPS),
                        new CameraResolution(480, 360, maxMilliFPS)
                    });
                    break;
                case 11:
                    sourceNameExtension = " Double Panorama Corner";
                    deviceDefinition.MiscVideoServerCapabilities.CanPTZ = false;
                    defaultCameraResolutionIndex = 0;
                    supportedCameraResolutions = new List<CameraResolution>(new[]
                    {
                        new CameraResolution(1920, 1440, maxMilliFPS),
                        new CameraResolution(1728, 1296, maxMilliFPS),
                        new CameraResolution(1600, 1200, maxMilliFPS),
                        new CameraResolution(1440, 1080, maxMilliFPS),
                        new CameraResolution(1280, 960, maxMilliFPS),
                        new CameraResolution(1024, 768, maxMilliFPS),
                        new CameraResolution(960, 720, maxMilliFPS),
                        new CameraResolution(800, 600, maxMilliFPS),
                        new CameraResolution(768, 576, maxMilliFPS),
                        new CameraResolution(640, 480, maxMilliFPS),
                        new CameraResolution(480, 360, maxMilliFPS)
                    });
                    break;
                // Entries 10 and 9 start at 1920x720, which is 8:3 because 1920 / 8 = 240 and 240
                // * 3 = 720. One size larger than in the other modes is added ahead of 1728x648.
                case 10:
                    sourceNameExtension = " Corner Right";
                    deviceDefinition.MiscVideoServerCapabilities.CanPTZ = true;
                    defaultCameraResolutionIndex = 0;
                    supportedCameraResolutions = new List<CameraResolution>(new[]
                    {
                        new CameraResolution(1920, 720, maxMilliFPS),
                        new CameraResolution(1728, 648, maxMilliFPS),
                        new CameraResolution(1600, 600, maxMilliFPS),
                        new CameraResolution(1280, 480, maxMilliFPS),
                        new CameraResolution(960, 360, maxMilliFPS),
                        new CameraResolution(768, 288, maxMilliFPS),
                        new CameraResolution(640, 240, maxMilliFPS)
                    });
                    break;
                case 9:
                    sourceNameExtension = " Corner Left";
                    deviceDefinition.MiscVideoServerCapabilities.CanPTZ = true;
                    defaultCameraResolutionIndex = 0;
                    supportedCameraResolutions = new List<CameraResolution>(new[]
                    {
                        new CameraResolution(1920, 720, maxMilliFPS),
                        new CameraResolution(1728, 648, maxMilliFPS),
                        new CameraResolution(1600, 600, maxMilliFPS),
                        new CameraResolution(1280, 480, maxMilliFPS),
                        new CameraResolution(960, 360, maxMilliFPS),
                        new CameraResolution(768, 288, maxMilliFPS),
                        new CameraResolution(640, 240, maxMilliFPS)
                    });
                    break;
                // The view areas share the eleven 4:3 sizes used by entry 12 here, not the 16:9
                // sizes they get in the other modes.
                case 5:
                case 6:
                case 7:
                case 8:
                    sourceNameExtension = " View Area " + (videoSourceEntryNr - 4);
                    deviceDefinition.MiscVideoServerCapabilities.CanPTZ = true;
                    defaultCameraResolutionIndex = 0;
                    supportedCameraResolutions = new List<CameraResolution>(new[]
                    {
                        new CameraResolution(1920, 1440, maxMilliFPS),
                        new CameraResolution(1728, 1296, maxMilliFPS),
                        new CameraResolution(1600, 1200, maxMilliFPS),
                        new CameraResolution(1440, 1080, maxMilliFPS),
                        new CameraResolution(1280, 960, maxMilliFPS),
                        new CameraResolution(1024, 768, maxMilliFPS),
                        new CameraResolution(960, 720, maxMilliFPS),
                        new CameraResolution(800, 600, maxMilliFPS),
                        new CameraResolution(768, 576, maxMilliFPS),
                        new CameraResolution(640, 480, maxMilliFPS),
                        new CameraResolution(480, 360, maxMilliFPS)
                    });
                    break;
                case 4:
                    sourceNameExtension = " Quad View";
                    deviceDefinition.MiscVideoServerCapabilities.CanPTZ = true;
                    defaultCameraResolutionIndex = 0;
                    supportedCameraResolutions = new List<CameraResolution>(new[]
                    {
                        new CameraResolution(1920, 1440, maxMilliFPS),
                        new CameraResolution(1728, 1296, maxMilliFPS),
                        new CameraResolution(1600, 1200, maxMilliFPS),
                        new CameraResolution(1440, 1080, maxMilliFPS),
                        new CameraResolution(1280, 960, maxMilliFPS),
                        new CameraResolution(1024, 768, maxMilliFPS),
                        new CameraResolution(960, 720, maxMilliFPS),
                        new CameraResolution(800, 600, maxMilliFPS),
                        new CameraResolution(768, 576, maxMilliFPS),
                        new CameraResolution(640, 480, maxMilliFPS),
                        new CameraResolution(480, 360, maxMilliFPS)
                    });
                    break;
                case 3:
                    sourceNameExtension = " Double Panorama";
                    deviceDefinition.MiscVideoServerCapabilities.CanPTZ = true;
                    defaultCameraResolutionIndex = 0;
                    supportedCameraResolutions = new List<CameraResolution>(new[]
                    {
                        new CameraResolution(1920, 1440, maxMilliFPS),
                        new CameraResolution(1728, 1296, maxMilliFPS),
                        new CameraResolution(1600, 1200, maxMilliFPS),
                        new CameraResolution(1440, 1080, maxMilliFPS),
                        new CameraResolution(1280, 960, maxMilliFPS),
                        new CameraResolution(1024, 768, maxMilliFPS),
                        new CameraResolution(960, 720, maxMilliFPS),
                        new CameraResolution(800, 600, maxMilliFPS),
                        new CameraResolution(768, 576, maxMilliFPS),
                        new CameraResolution(640, 480, maxMilliFPS),
                        new CameraResolution(480, 360, maxMilliFPS)
                    });
                    break;
                // Entry 2 gets the same seven 8:3 sizes as the two corner entries here, instead of
                // the 32:9 sizes it has in the other modes.
                case 2:
                    sourceNameExtension = " Panorama";
                    deviceDefinition.MiscVideoServerCapabilities.CanPTZ = true;
                    defaultCameraResolutionIndex = 0;
                    supportedCameraResolutions = new List<CameraResolution>(new[]
                    {
                        new CameraResolution(1920, 720, maxMilliFPS),
                        new CameraResolution(1728, 648, maxMilliFPS),
                        new CameraResolution(1600, 600, maxMilliFPS),
                        new CameraResolution(1280, 480, maxMilliFPS),
                        new CameraResolution(960, 360, maxMilliFPS),
                        new CameraResolution(768, 288, maxMilliFPS),
                        new CameraResolution(640, 240, maxMilliFPS)
                    });
                    break;
                // Seven square sizes, the same as in mode 2, for entry 1 and any unlisted entry.
                case 1:
                default:
                    sourceNameExtension = " Overview ";
                    deviceDefinition.MiscVideoServerCapabilities.CanPTZ = false;
                    defaultCameraResolutionIndex = 0;
                    supportedCameraResolutions = new List<CameraResolution>(new[]
                    {
                        new CameraResolution(1920, 1920, maxMilliFPS),
                        new CameraResolution(1728, 1728, maxMilliFPS),
                        new CameraResolution(1440, 1440, maxMilliFPS),
                        new CameraResolution(1200, 1200, maxMilliFPS),
                        new CameraResolution(720, 720, maxMilliFPS),
                        new CameraResolution(640, 640, maxMilliFPS),
                        new CameraResolution(480, 480, maxMilliFPS)
                    });
                    break;
            }

            // All streams of mode 1 share this list and default to its first size.
            foreach (StreamDefinition streamDefinition in
                deviceDefinition.SupportedCaptureModes[1].MultiStreamingDefinitions)
            {
                streamDefinition.SupportedCameraResolutions = supportedCameraResolutions;
                streamDefinition.DefaultCameraResolutionIndex = defaultCameraResolutionIndex;
            }
        }

        /// <summary>
        /// Fills capture mode index 0, but only for entry 1. It is the only setter without a switch
        /// or default branch, so for any other entry it changes nothing after reading MaxMilliFPS.
        /// </summary>
        private static void SetDefinitionForFirstCaptureMode(ref DeviceDefinition deviceDefinition,
                                                             int videoSourceEntryNr, ref String sourceNameExtension)
        {
            // The read comes before the entry check. If mode 0 has no stream, or its first stream
            // has no resolution, the call fails even for entries that would leave this mode
            // untouched.
            int maxMilliFPS = deviceDefinition.SupportedCaptureModes[0].MultiStreamingDefinitions[0]
                              .SupportedCameraResolutions[0].MaxMilliFPS;
            // Index 0 selects 2048x2048, the first and largest size in the list below.
            int defaultCameraResolutionIndex = 0;
            if (videoSourceEntryNr == 1)
            {
                // Both values written here are overwritten by each later setter. Those setters
                // write the same suffix and false for entry 1, so nothing changes in the end.
                sourceNameExtension = " Overview ";
                deviceDefinition.MiscVideoServerCapabilities.CanPTZ = false;
                // Eight square sizes. This is the only list in the class that starts at 2048x2048.
                List<CameraResolution> supportedCameraResolutions = new List<CameraResolution>(new[]
                {
                    new CameraResolution(2048, 2048, maxMilliFPS),
                    new CameraResolution(1920, 1920, maxMilliFPS),
                    new CameraResolution(1728, 1728, maxMilliFPS),
                    new CameraResolution(1440, 1440, maxMilliFPS),
                    new CameraResolution(1200, 1200, maxMilliFPS),
                    new CameraResolution(720, 720, maxMilliFPS),
                    new CameraResolution(640, 640, maxMilliFPS),
                    new CameraResolution(480, 480, maxMilliFPS)
                });
                // As in the other modes, every stream of mode 0 gets this same list object.
                foreach (StreamDefinition streamDefinition in
                    deviceDefinition.SupportedCaptureModes[0].MultiStreamingDefinitions)
                {
                    streamDefinition.SupportedCameraResolutions = supportedCameraResolutions;
                    streamDefinition.DefaultCameraResolutionIndex = defaultCameraResolutionIndex;
                }
            }
        }
    }
}
