using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEvents;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class VideoSourceEntity : HeavyweightEntity
    {
        #region attibutes

        private const string CLASS_NAME = "VideoSourceEntity";
        private readonly ILogger _log = LoggerFactory.GetLogger(typeof(VideoSourceEntity));
        private readonly PrivacyMaskHelper _privacyMaskHelper = new PrivacyMaskHelper();
        public int VideoSourceID = 0;

        public int ServerEntryNr = 1;

        public bool AllowDisabling = false;
        public VsFeatures Features = new VsFeatures();
        public int StreamOnDemandMode = 0;

        [XmlElement("StreamingMode")]
        public string OldStreamingMode = "";

        private MediaCodec _streamingModeProperty = MediaCodec.Unknown;
        public string Title = "";

        [XmlElement("ExternalPTZID")]
        public long ExternalPtzId = 0;
        public long ExternalPTZBackReference = 0;
        public RenderModeType RenderMode = 0;
        public bool UseTitle = false;
        public bool TimeDateEnabled = false;
        public bool RotateImage = false;
        private int _imageRotationProperty = 0;
        public PTZModeType PTZMode;
        public bool AutoFocus = false;
        public bool AutoIris = false;
        public long MultiMediaDBID = 0;
        public bool EnableVideoloss = true;
        public bool EnableTampering = true;
        public VsInactivityAction InactivityAction = new VsInactivityAction();
        public VsNetworkFailureAction NetworkFailureAction = new VsNetworkFailureAction();
        public long NetworkFailureActionDeadtime = 3600000; // Default: 1h
        public VsStartAction VideoStreamingStartAction = new VsStartAction();
        public VsStopAction VideoStreamingStopAction = new VsStopAction();
        /// <remarks>The XmlElement is used for backwards compatibility (v:FtpExport ==> v:AlarmExportVideo)</remarks>
        [XmlElement("FtpExport")]
        public AlarmExportVideo AlarmExportVideo = new AlarmExportVideo();

        public AlarmExportImageSequece AlarmExportImageSequece = new AlarmExportImageSequece();
        public bool PTZEnabled = true;

        public CameraPhysics CameraPhysics = new CameraPhysics();
        public bool PresetPositionsEnabled = true;

        public VsMulticast Multicast = new VsMulticast();
        public VsMulticast DeviceMulticast = new VsMulticast();

        public VsStandardRecording StandardRecording = new VsStandardRecording();
        public VsAlarmRecording AlarmRecording = new VsAlarmRecording();
        public VsEdgeStorage EdgeStorage = new VsEdgeStorage();

        public DataAging DataAging = new DataAging();

        public List<int> BaseProfileClassifications = new List<int>();

        public bool BaseProfileIsStandardProfile = true;

        public Transmission BaseProfileTransmission = new Transmission(TransmissionType.Unicast);

        public int BaseProfileRTSPPort = 554;
        public string BaseProfileStreamName = "";

        public string BaseProfileStreamAlias = "";
        public bool BaseProfileAudioEnabled
        {
            get
            {
                if (_baseProfileAudioSetProperty)
                {
                    return _baseProfileAudioEnabledProperty;
                }

                return AudioEnabled;
            }

            set
            {
                _baseProfileAudioSetProperty = true;
                _baseProfileAudioEnabledProperty = value;
            }
        }

        private bool _baseProfileAudioEnabledProperty = default;
        private bool _baseProfileAudioSetProperty = default;
        public bool BaseProfileFetchPermanently = false;
        public int BaseProfileStreamHashCode = 0;

        public bool AudioOutEnabled = false;
        public bool AudioEnabled = false;
        public int AudioStreamIndex { get; set; } = -1;
        public int AudioDefaultBitrate { get; set; } = 64000;
        public MediaCodec AudioCodec { get; set; }

        public string GenericRTSPUrl = "";
        public string MobileCamUID = "";

        public List<VideoProfile> VideoProfiles = new List<VideoProfile>();
        public long ExportTimeRangeID = -1111;

        public long PrivacyTimeToRecover = 0;
        public VideoSourceArchive Archive = new VideoSourceArchive();
        public VsCropping Cropping = new VsCropping();
        public long VCamOriginalEntityID = -1; // Relevant for vcams. Contains the original entityID of the corresponding vnvr
        public long FirstVideoSourceEntityID = -1;
        public VsDewarping Dewarping = new VsDewarping(false, DewarpingType.None, DewarpingOrientation.None);

        [Obsolete] public List<VsCPA_ReferenceImage> ReferenceImages { get; set; } = new List<VsCPA_ReferenceImage>(); // Not written by the standard config creator

        public bool IncludePrivacyMasks = true;

        public bool EnableMetadata { get; set; }

        private List<VsPrivacyMask> _privacyMasksProperty = new List<VsPrivacyMask>();

        [XmlElement(typeof(CameraTourPosition))]

        public ArrayList CameraTour = new ArrayList();
        public bool CameraTourEnabled = false;
        public RecordOnMotionProperties RecordOnMotionProperty = new RecordOnMotionProperties();
        public bool SwitchArrowButtons { get; set; }

        public bool ShowUserNameOnPtz { get; set; }

        [Obsolete] public bool UseTimeShiftBuffer = false;

        [Obsolete] public int TimeshiftVideoBufferSize = 0;

        [Obsolete] public int UsedPictureArea = 100000;
        public int StreamingPriorityValue = 0;
        public long PTZSensitivityValue = 100;

        /// <summary>
        /// Represents the priority of the video source when streaming ranging from one to sixteen.
        /// If not set it is equal -1.
        /// </summary>
        [XmlIgnore]
        public StreamingPriority StreamingPriority
        {
            get
            {
                return new StreamingPriority(StreamingPriorityValue);
            }

            set
            {
                if (value.Value != -1)
                {
                    StreamingPriorityValue = value.Value;
                }
            }
        }

        /// <summary>
        /// This needs to be configurable. So on the EX camera the old one (25) can be used, on the other cameras a
        /// priority system can be used (35).
        /// </summary>
        public int DatabasePriority;

        public long SystemMessageWhenLastFullFrameIsTooOldTime = 0;
        public long SystemMessageWhenLastAlarmFullFrameIsTooOldTime = 0;
        public bool StaticURLExposure { get; set; }

        public bool RecordOnMotion
        {
            get
            {
                return RecordOnMotionProperty.RecordOnMotionEnabled;
            }
            set
            {
                RecordOnMotionProperty.RecordOnMotionEnabled = value;
            }
        }

        public bool IsConfiguredWithDefaults { get; set; } = true;

        #endregion

        #region constructor

        public VideoSourceEntity() : base(-1, "VideoSource", EntityType.TypeVideosourceEntity, ResourceID.VideosourceImageIndex)
        {

        }

        #endregion

        #region properties

        [XmlElement("MediaCodec")]
        public MediaCodec StreamingMode
        {
            get
            {
                if (OldStreamingMode == "image/jpeg")
                {
                    _streamingModeProperty = MediaCodec.MJPEG;
                }
                else if (OldStreamingMode == "video/mxpeg")
                {
                    _streamingModeProperty = MediaCodec.MxPEG;
                }
                else if (OldStreamingMode == "video/mpeg-4")
                {
                    _streamingModeProperty = MediaCodec.MPEG4;

                }
                else if (OldStreamingMode == "video/H.264")
                {
                    _streamingModeProperty = MediaCodec.H264;
                }
                else if (OldStreamingMode == "video/RTSP")
                {
                    _streamingModeProperty = MediaCodec.RTSP;
                }
                return _streamingModeProperty;
            }
            set
            {
                _streamingModeProperty = value;
                OldStreamingMode = "";
            }
        }

        public int ImageRotation
        {
            get
            {
                if (RotateImage && _imageRotationProperty == 0)
                {
                    return 180000;
                }

                return _imageRotationProperty;
            }

            set
            {
                _imageRotationProperty = value;
                RotateImage = value == 180000;
            }
        }

        [XmlIgnore]
        public bool PTZControlAvailable
        {
            get
            {
                if (Features.CanAbsolutePan || Features.CanAbsoluteTilt || Features.CanAbsoluteZoom ||
                    Features.CanAutoFocus ||
                    Features.CanAutoIris || Features.CanAutoNullLux || Features.CanCenterPT || Features.CanContinuousPan ||
                    Features.CanContinuousTilt ||
                    Features.CanContinuousZoom || Features.CanFocus || Features.CanIris || Features.CanNullLux ||
                    Features.CanRelativePan ||
                    Features.CanRelativeTilt || Features.CanRelativeZoom)
                {
                    if (PTZEnabled && ExternalPTZBackReference == 0)
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// This property SHOULD NOT be serialized. It is purely for implementing import/export functions
        /// (which we currently can't do through PropertyGrid) and for client applications.
        /// </summary>
        public bool MultiStreamingEnabled =>
            VideoProfiles != null && VideoProfiles.Count > 0;

        /// <summary>
        /// This property SHOULD NOT be serialized. It is purely for implementing import/export functions
        /// (which we currently can't do through PropertyGrid) and for client applications.
        /// </summary>
        [XmlIgnore]
        public VideoProfile BaseProfileStandard
        {
            get
            {
                return new BaseProfileConverter().ConvertStandard(this);
            }

            set
            {
                ApplyBaseProfileSettings(StandardRecording, value);
            }
        }

        /// <summary>
        /// This property SHOULD NOT be serialized. It is purely for implementing import/export functions
        /// (which we currently can't do through PropertyGrid) and for client applications.
        /// </summary>
        [XmlIgnore]
        public VideoProfile BaseProfileAlarm
        {
            get
            {
                return new BaseProfileConverter().ConvertAlarm(this);
            }

            set
            {
                ApplyBaseProfileSettings(AlarmRecording, value);
            }
        }

        private void ApplyBaseProfileSettings(VsRecording vsRecording, VideoProfile videoProfile)
        {
            SetVsRecordingFields(vsRecording, videoProfile);

            BaseProfileAudioEnabled = videoProfile.AudioEnabled;
            BaseProfileClassifications = new List<int>(videoProfile.Classifications);
            BaseProfileFetchPermanently = videoProfile.FetchPermanently;
            BaseProfileIsStandardProfile = videoProfile.IsStandardProfile;

            StreamingMode = videoProfile.StreamingMode;

            BaseProfileTransmission = videoProfile.Transmission;

            GenericRTSPUrl = videoProfile.GenericRTSPUrl;
            BaseProfileRTSPPort = videoProfile.RTSPPort;
            BaseProfileStreamName = videoProfile.StreamName;
            BaseProfileStreamAlias = videoProfile.StreamAlias;
        }

        private void SetVsRecordingFields(VsRecording recording, VideoProfile profile)
        {
            recording.BandWidth = profile.BandWidth;
            recording.BandwidthControl = profile.BandwidthControl;
            recording.Quality = profile.Quality;
            recording.Framerate = profile.Framerate;
            recording.IFrameDistance = profile.IFrameDistance;
            recording.ImageSize = profile.ImageSize;
            recording.EncodingInterval = profile.EncodingInterval;
            recording.MPEGProfile = profile.MPEGProfile;
        }

        public List<VsPrivacyMask> PrivacyMasks
        {
            get
            {
                return _privacyMasksProperty;
            }

            set
            {
                _privacyMasksProperty = value;
                _privacyMasksProperty.Sort(_privacyMaskHelper.CompareVsPrivacyMasks);
            }
        }

        public VsPrivacyMask GetNewestPrivacyMask()
        {
            return _privacyMaskHelper.GetNewestPrivacyMask(_privacyMasksProperty);
        }

        public VsPrivacyMask GetPrivacyMask(long time)
        {
            return _privacyMaskHelper.GetPrivacyMask(time, _privacyMasksProperty);
        }

        public VideoSourceEntity Copy
        {
            get { return (VideoSourceEntity)CreateCopy(); }
        }

        #endregion

        #region methods

        public override bool IsAffectedBy(long entityID)
        {
            string sFuncName = "[" + GetName() + ".IsAffectedBy]";
            _log.Debug(sFuncName, " " + entityID.ToString());

            if (base.IsAffectedBy(entityID))
            {
                return true;
            }

            _log.Debug(sFuncName, " return false");
            return false;
        }

        protected override string GetName()
        {
            return "VideoSourceEntity<" + Name + "/" + ID.ToString() + ">";
        }

        [XmlIgnore]
        public bool IsOfflineCamera => InstallationID == DataAccess.OfflineMode.OfflineCoreServiceProxy.OfflineInstallationID;

        public VideoSourceConfigured CreateVideoSourceConfiguredEvent()
        {
            var installation = InstallationManager.GetInstance().GetInstallation(InstallationID);
            if (installation?.AuthAgent == null)
            {
                return null;
            }

            var evt = new VideoSourceConfigured
            {
                InstallationID = InstallationID,
                EventID = InstallationManager.GetNextId(InstallationID),
                Time = System.DateTime.Now,
                VideoSourceName = Name,
                SourceID = ID,
                CauseID = installation.AuthAgent.CurrentUserID,
                SolneDorUser = installation.AuthAgent.GetCurrentUserName(),
                ActiveDirectoryUser = installation.AuthAgent.CurrentUserActiveDirectoryName,
                IpAddress = EnvironmentUtils.GetIPAddress(),
                StandardRecordingConfig = StandardRecording.CreateRecordingConfig(),
                AlarmRecordingConfig = AlarmRecording.CreateRecordingConfig()
            };

            evt.StandardRecordingConfig.Codec = StreamingMode.Name;
            evt.AlarmRecordingConfig.Codec = StreamingMode.Name;

            return evt;
        }

        public List<Click2TrackRegion> Click2TrackRegions { get; set; } = new List<Click2TrackRegion>(); // Not written by the standard config creator

        public string UniqueThirdPartyId { get; set; }

        #endregion
    }
}
