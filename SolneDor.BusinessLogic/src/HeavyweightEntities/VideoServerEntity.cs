using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEvents;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// HeavyEntity representaton for VMS VideoServer
    /// </summary>
    [Serializable]
    public class VideoServerEntity : DeviceEntity
    {
        #region Members
        public string HardwareHost = "localhost"; //hostname or IP address of the hardware device
        public int HardwarePort = 80; //TCP port of the hardware device
        public int HardwareHttpsPort = 443;
        public int HardwareRtspPort = -1; //TCP port for rtsp
        public string API = "";				// Api of the hardware, e.g. axis, sony, ...	
        public string User = "";			// username for logging into the hardware device
        public string Password = "";		// password for logging into the hardware device

        public bool UseHttps;
        public long AdditionalREID;
        public bool UseAuthorization;
        public string PluginSpecificInitParameter = ""; // initialisation string handed to a generic DVR plug-in
        public int DVRModelType = -1; // index of the generic DVR plug-in's model (-1: the plug-in's default)

        public VideoServerArchive Archive = new VideoServerArchive();

        public DeviceDefinition DeviceDefinition;
        public VideoCameraDefinition VideoCameraDefinition;
        public CameraResolution CaptureModeResolution;

        public long CustomVideoStreamNetworkTimeout = -1;

        // The audio source the server streams with its video (-1: none), and its codec and bitrate.
        public long AudioSourceID = -1;
        public MediaCodec AudioCodec = MediaCodec.Undefined;
        public int AudioDefaultBitrate = 64000;

        /// <summary>
        /// Indicates whether to use dynamic/virtual cameras or not.
        /// If this value is set to true, every video camera attached to this server will be splitted into multiple cameras
        /// </summary>
        public bool UseVirtualCameras;
        #endregion

        #region Constructor
        public VideoServerEntity() : base(-1, @"VideoServer", EntityType.VideoServer, 10)
        {
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Builds a specific DeviceDefinition for a videosource 
        /// </summary>
        /// <param name="index">Index of Videosource, index 1 for first videosource, index 2 for second videosource,...</param>
        /// <returns>Specific DeviceDefinition for a declared videosource</returns>
        public DeviceDefinition GetDeviceDefinitionForVideoSource(int index)
        {
            // index is 1-based; an index out of range or missing per-source capabilities falls
            // back to the shared server definition.
            if (HasVideoSourceCapabilities(index))
            {
                // Work on a copy so the shared definition keeps its per-source list; only the
                // fields this source defines replace the copied values.
                var newDefinition = DeviceDefinition.Copy();
                var capabilities = DeviceDefinition.VideoSourceCapabilities[index - 1];
                CopyCaptureMode(capabilities, newDefinition);
                CopyImageRotation(capabilities, newDefinition);
                CopyMiscVideoServerCapabilities(capabilities, newDefinition);
                CopyAudioCapabilities(capabilities, newDefinition);
                CopySupportedEdgeStoragePlaybackSpeeds(capabilities, newDefinition);
                CopyDeviceGroupMemberships(capabilities, newDefinition);
                // Cleared so the per-source definition carries no nested source list.
                newDefinition.VideoSourceCapabilities.Clear();
                return newDefinition;
            }
            // Returns the same instance, not a copy; changes made by the caller change this
            // server's definition.
            return DeviceDefinition;
        }

        private bool HasVideoSourceCapabilities(int index)
        {
            // Index 1 maps to element 0, so a Count of 2 accepts indexes 1 and 2 only.
            return DeviceDefinition?.VideoSourceCapabilities != null && index > 0 && DeviceDefinition.VideoSourceCapabilities.Count >= index;
        }

        private static void CopyDeviceGroupMemberships(VideoSourceCapabilities capabilities, DeviceDefinition newDefinition)
        {
            // An empty membership list keeps the server-wide memberships instead of clearing them.
            if (capabilities.DeviceGroupMemberships != null && capabilities.DeviceGroupMemberships.Count > 0)
            {
                // A new list, so adding or removing entries later does not touch the source's
                // list.
                newDefinition.DeviceGroupMemberships = new List<DeviceGroups>(capabilities.DeviceGroupMemberships);
            }
        }

        private static void CopySupportedEdgeStoragePlaybackSpeeds(VideoSourceCapabilities capabilities, DeviceDefinition newDefinition)
        {
            if (capabilities.SupportedEdgeStoragePlaybackSpeeds != null)
            {
                // Entries are rebuilt one by one so the result shares no speed objects; a non-null
                // empty list replaces the server's speeds with none.
                newDefinition.SupportedEdgeStoragePlaybackSpeeds = new List<EdgeStoragePlaybackSpeed>();
                capabilities.SupportedEdgeStoragePlaybackSpeeds.ForEach(e => newDefinition.SupportedEdgeStoragePlaybackSpeeds.Add(new EdgeStoragePlaybackSpeed { SpeedName = e.SpeedName, SpeedValue = e.SpeedValue }));
            }
        }

        private static void CopyAudioCapabilities(VideoSourceCapabilities capabilities, DeviceDefinition newDefinition)
        {
            if (capabilities.AudioCapabilities != null)
            {
                newDefinition.AudioCapabilities = capabilities.AudioCapabilities.Copy();
            }
        }

        private static void CopyMiscVideoServerCapabilities(VideoSourceCapabilities capabilities, DeviceDefinition newDefinition)
        {
            if (capabilities.MiscVideoServerCapabilities != null)
            {
                newDefinition.MiscVideoServerCapabilities = capabilities.MiscVideoServerCapabilities.Copy();
            }
        }

        private static void CopyImageRotation(VideoSourceCapabilities capabilities, DeviceDefinition newDefinition)
        {
            if (capabilities.ImageRotation != null)
            {
                newDefinition.ImageRotationCapabilities = capabilities.ImageRotation.Copy();
            }
        }

        private static void CopyCaptureMode(VideoSourceCapabilities capabilities, DeviceDefinition newDefinition)
        {
            if (capabilities.CaptureMode != null)
            {
                // Only this source's capture mode is offered, so the default must point at index
                // 0.
                newDefinition.SupportedCaptureModes = new List<CaptureModeDefinition>() { capabilities.CaptureMode.Copy() };
                newDefinition.DefaultCaptureModeIndex = 0;
            }
        }

        /// <summary>
        /// Builds a specific VideoCameraDefinition for a videosource 
        /// </summary>
        /// <param name="index">Index of Videosource, index 1 for first videosource, index 2 for second videosource,...</param>
        /// <returns>Specific VideoCameraDefinition for a declared videosource</returns>
        public VideoCameraDefinition GetVideoCameraDefinitionForVideoSource(int index)
        {
            // A copy is made only when the source has its own PTZ capabilities; otherwise the
            // shared instance is returned.
            if (VideoCameraDefinition != null && HasVideoSourceCapabilities(index))
            {
                var vidCamDefinition = VideoCameraDefinition.Copy();
                if (DeviceDefinition.VideoSourceCapabilities[index - 1].PtzCapabilities != null)
                {
                    vidCamDefinition.Features = DeviceDefinition.VideoSourceCapabilities[index - 1].PtzCapabilities.Copy();
                    return vidCamDefinition;
                }
            }
            return VideoCameraDefinition;
        }

        private readonly ILogger _log = LoggerFactory.GetLogger(typeof(VideoServerEntity));

        public VideoServerEntity Copy
        {
            get
            {
                // Copies by converting to the VMS form and back; null when the installation is not
                // found.
                var installation = InstallationManager.GetInstance().GetInstallation(InstallationID);
                if (installation != null)
                {
                    return (VideoServerEntity)FromVMSEntity(ToVMSEntity(), installation.EntityAgent.GetParentEntityType);
                }
                return null;
            }
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Also counts as affected when the ID equals this server's REID.
        /// </summary>
        public override bool IsAffectedBy(long entityID)
        {
            _log.Debug("IsAffectedBy", entityID.ToString());
            if (base.IsAffectedBy(entityID))
            {
                return true;
            }
            if (REID == entityID)
            {
                return true;
            }
            _log.Debug("IsAffectedBy", "return false");
            return false;
        }
        #endregion
    }
}
