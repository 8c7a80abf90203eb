using System.Collections.Generic;
using System.Linq;

namespace SolneDor.Base
{
    /// <summary>
    /// Capabilities of one video source of a device, for devices whose sources differ from each
    /// other. A null member means the device-wide definition applies.
    /// </summary>
    public class VideoSourceCapabilities
    {
        public AudioCapabilities AudioCapabilities;
        public CaptureModeDefinition CaptureMode;
        public ImageRotationCapabilities ImageRotation;
        public VsFeatures PtzCapabilities;
        public MiscVideoServerCapabilities MiscVideoServerCapabilities;
        public List<CameraResolution> Resolutions;
        public List<DeviceGroups> DeviceGroupMemberships;
        public List<EdgeStoragePlaybackSpeed> SupportedEdgeStoragePlaybackSpeeds;
        /// <summary>Whether this source is offered at all; a device may list a slot it does not enable.</summary>
        public bool VideoSourceEnabled = true;

        public VideoSourceCapabilities Copy()
        {
            return new VideoSourceCapabilities
            {
                AudioCapabilities = AudioCapabilities?.Copy(),
                CaptureMode = CaptureMode?.Copy(),
                ImageRotation = ImageRotation?.Copy(),
                PtzCapabilities = PtzCapabilities?.Copy(),
                MiscVideoServerCapabilities = MiscVideoServerCapabilities?.Copy(),
                Resolutions = Resolutions?.Select(r => r.Copy()).ToList(),
                DeviceGroupMemberships = DeviceGroupMemberships == null ? null : new List<DeviceGroups>(DeviceGroupMemberships),
                SupportedEdgeStoragePlaybackSpeeds = SupportedEdgeStoragePlaybackSpeeds?.Select(s => s.Copy()).ToList(),
                VideoSourceEnabled = VideoSourceEnabled
            };
        }
    }
}
