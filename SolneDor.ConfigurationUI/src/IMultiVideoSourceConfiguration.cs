/*
 * Defines what a view model offers for editing one or several video sources at once. Each editable
 * setting is exposed as a MultiConfigEx<T> wrapping its value, grouped by settings tab: general,
 * advanced, recording, profiles, export, privacy masking, server-based motion detection and edge
 * storage. Alongside these settings it exposes the VideoSourceEntity and VideoServerEntity lists
 * being edited, matching Original lists of the same element type, and the installation and branch
 * IDs involved. Operations that cannot be expressed as one wrapped value, such as adding or
 * deleting video profiles, storing privacy masks or checking motion detection state, are plain
 * methods. MultiVideoServerConfiguration holds a list of this interface in MultiVideoSources.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.ConfigurationUI.ViewModels.Video;
using SolneDor.Controls;
using SolneDor.ImageResources;
using System.Collections.Generic;
using System.Windows.Media;

namespace SolneDor.ConfigurationUI
{
    public interface IMultiVideoSourceConfiguration
    {
        // Multi Config Helper
        bool ModifiedOnLoad { get; set; }
        /// <summary>
        /// Entities under edit; OriginalVideoSources has the same element type, so a caller holds
        /// both the current and the original entity collections.
        /// </summary>
        List<VideoSourceEntity> VideoSources { get; }
        List<VideoServerEntity> VideoServers { get; }
        /// <summary>
        /// Installations are offered in two forms, a list and the single SingleInstallationID Guid;
        /// both are read-only here.
        /// </summary>
        List<System.Guid> AffectedInstallationIDs { get; }
        System.Guid SingleInstallationID { get; }
        /// <summary>
        /// Branches follow the same pattern as installations: a list of long IDs plus one
        /// SingleBranchID.
        /// </summary>
        List<long> AffectedBranchIDs { get; }
        long SingleBranchID { get; }
        List<DeviceDefinition> DeviceDefinitions { get; }
        //list of SERVER BASED MD Objects
        List<VideoAnalysisMotionDetectionChannel> ServerBasedMotionDetectionChannels { get; }
        /// <summary>
        /// Same element type as ServerBasedMotionDetectionChannels, so the current and original
        /// channel lists can be compared item by item.
        /// </summary>
        List<VideoAnalysisMotionDetectionChannel> OriginalServerBasedMotionDetectionChannels { get; }
       
        List<VideoCameraDefinition> VideoCameraDefinitions { get; }

        List<VideoSourceEntity> OriginalVideoSources { get; }
        List<VideoServerEntity> OriginalVideoServers { get; }

        // General
        MultiConfigEx<string> Title { get; set; }
        /// <summary>
        /// Wrapping each setting in MultiConfigEx lets one property stand for the same setting
        /// across every edited source.
        /// </summary>
        MultiConfigEx<bool> Enabled { get; set; }
        MultiConfigEx<bool> UseTitle { get; set; }
        MultiConfigEx<string> Name { get; set; }
        MultiConfigEx<StreamStartMode> StreamVideoAudio { get; set; }
        MultiConfigEx<int> VideoSourceID { get; set; }
        /// <summary>
        /// Has a getter only, so the entity ID cannot be replaced through this interface, unlike
        /// VideoSourceID, which has a setter.
        /// </summary>
        MultiConfigEx<long> EntityID { get; }
        MultiConfigEx<bool> TimeDateEnabled { get; set; }
        MultiConfigEx<bool> SwitchArrowButtons { get; set; }
        MultiConfigEx<bool> PresetPositionsEnabled { get; set; }
        MultiConfigEx<StreamingPriority> StreamingPriority { get; set; }
        MultiConfigEx<int> ImageRotation { get; set; }
        MultiConfigEx<bool> PTZEnabled { get; set; }
        MultiConfigEx<PTZMode> PTZMode { get; set; }
        MultiConfigEx<long> PTZSensitivityValue { get; set; }
        MultiConfigEx<LightweightEntity> ExternalPTZDevice { get; set; }
        MultiConfigEx<ImageIdentifier> CustomIconsList { get; set; }
        MultiConfigEx<DewarpingTypeElement> DewarpingType { get; set; }
        MultiConfigEx<DewarpingOrientionElement> DewarpingOrientation { get; set; }
        MultiConfigEx<DewarpingLense> DewarpingLense { get; set; }
       
        MultiConfigEx<VsInactivityAction> InactivityAction { get; set; }
        MultiConfigEx<VsNetworkFailureAction> NetworkFailureAction { get; set; }
        MultiConfigEx<long> NetworkFailureActionDeadTime { get; set; }
        MultiConfigEx<VsStartAction> VideoStreamingStartAction { get; set; }
        MultiConfigEx<VsStopAction> VideoStreamingStopAction { get; set; }

        // Advanced Tab
        MultiConfigEx<VsFeatures> Features { get; set; }
        MultiConfigEx<EntityType> Type { get; set; }
        /// <summary>
        /// Gives the device type as a VideoCameraDefinition, the element type of
        /// VideoCameraDefinitions, next to Type, which gives it as an EntityType.
        /// </summary>
        MultiConfigEx<VideoCameraDefinition> TypeAsDefinition { get; set; }

        // Recording Tab
        MultiConfigEx<List<long>> StandardRecordingPreconditionIDs { get; set; } 
        MultiConfigEx<bool> StandardRecordingEnabled { get; set; }
        MultiConfigEx<LightweightEntity> StandardRecordingTimeRange { get; set; }
        MultiConfigEx<long> StandardRecordingMaxRecordingTime { get; set; }
        MultiConfigEx<bool> AlarmRecordingEnabled { get; set; }
        MultiConfigEx<long> AlarmRecordingMaxRecordingTime { get; set; }
        MultiConfigEx<long> AlarmRecordingPreAlarmTime { get; set; }
        MultiConfigEx<long> AlarmRecordingPostEventTime { get; set; }
        MultiConfigEx<bool> DataAgingStandardEnabled { get; set; }
        MultiConfigEx<bool> DataAgingAlarmEnabled { get; set; }
        MultiConfigEx<int> DataAgingFramerate { get; set; }
        MultiConfigEx<long> DataAgingThreshold { get; set; }

        MultiConfigEx<long> SystemMessageWhenLastFullFrameIsTooOldTime { get; set; }
        MultiConfigEx<long> SystemMessageWhenLastAlarmFullFrameIsTooOldTime { get; set; }

        // Video Profiles
        MultiVideoProfileConfiguration BaseProfileAlarm { get; set; }
        /// <summary>
        /// The two base profiles are plain MultiVideoProfileConfiguration values, not wrapped in
        /// MultiConfigEx.
        /// </summary>
        MultiVideoProfileConfiguration BaseProfileStandard { get; set; }
        
        /// <summary>
        /// CanVCam has a getter only, so callers change the virtual camera state through EnableVCam
        /// rather than by assignment.
        /// </summary>
        bool CanVCam { get; }
        void EnableVCam(bool enable);
        
        /// <summary>
        /// The settable list of extra profiles; AllVideoProfiles is read-only and uses the same
        /// element type.
        /// </summary>
        List<MultiVideoProfileConfiguration> AdditionalVideoProfiles { get; set; }
        
        List<MultiVideoProfileConfiguration> AllVideoProfiles { get; }

        // Automatic Export
        MultiConfigEx<bool> AutomaticExportStandardRecording { get; set; }
        MultiConfigEx<bool> AutomaticExportAlarmRecording { get; set; }
        MultiConfigEx<LightweightEntity> AutomaticExportTimeRange { get; set; }

        // Video Export
        MultiConfigEx<bool> AVExportVideoShowTextOverlay { get; set; }
        MultiConfigEx<CameraResolution> AVExportVideoResolution { get; set; }
        MultiConfigEx<long> AVExportVideoMaximumDuration { get; set; }
        MultiConfigEx<bool> AVExportVideoLimitDuration { get; set; }
        MultiConfigEx<int> CameraAngle { get; set; }
        MultiConfigEx<double> CameraHeight { get; set; }
        MultiConfigEx<string> ChipSize { get; set; }
        MultiConfigEx<double> FocalLength { get; set; }
        MultiConfigEx<bool> AVExportVideoReduceFramerate { get; set; }

        // Image Export
        MultiConfigEx<bool> AVExportImagesCreateZIPFile { get; set; }
        MultiConfigEx<bool> AVExportImagesReduceFramerate { get; set; }
        MultiConfigEx<int> AVExportImagesFramerate { get; set; }

        // Tampering
        MultiConfigEx<bool> EnableTampering { get; set; }
        // Videoloss
        MultiConfigEx<bool> EnableVideoloss { get; set; }

        // HWMD
        List<MultiConfigEx<MultiHWMotionDetectionItem>> MultiMotionDetectionItems { get; set; }

        // Generic Event Triggers
        List<MultiConfigEx<MultiGenericEventTriggerItem>> MultiGenericTriggerItems { get; set; }

        // Privacy Masking
        MultiConfigEx<ImageSource> PrivacyMaskingOfficeModeReferenceImage { get; set; }
        MultiConfigEx<bool> EnablePrivacyMasking { get; set; }
        MultiConfigEx<bool> EnableStaticObjectsMode { get; set; }
        MultiConfigEx<bool> EnableScramblingMode { get; set; }
        MultiConfigEx<bool> EnableMovingObjects { get; set; }
        MultiConfigEx<KeyValuePair<string, Color>> StaticObjectsModeMaskColor { get; set; }
        MultiConfigEx<int> StaticObjectsModeTransparencyLevel { get; set; }
        MultiConfigEx<int> MovingObjectsMaskingDuration { get; set; }
        MultiConfigEx<int> MovingObjectsMaskingGranularity { get; set; }
        MultiConfigEx<int> MovingObjectsMaskingSensitivity { get; set; }
        MultiConfigEx<bool> MovingObjectsEnableBlackWhite { get; set; }
        MultiConfigEx<UniversalShapeCollection> StaticObjectsMasks { get; set; }
        /// <summary>
        /// Has a getter only, unlike the other privacy masking switches, so it cannot be assigned
        /// through this interface.
        /// </summary>
        MultiConfigEx<bool> EnableFullStaticObjectsMode { get; }

        // ServerBased Tampering
        MultiConfigEx<bool> EnablePerformServerSideTampering { get; set; }

        // ServerBased Motion Detection
        MultiConfigEx<bool> EnablePerformServerBasedMotionDetection { get; set; }
        MultiConfigEx<MotionDetectionMode> MotionDetectionMode { get; set; }
        MultiConfigEx<bool> ActivateGaussFilter { get; set; }
        MultiConfigEx<bool> EnablePerformAutoRefImageComparison { get; set; }
        MultiConfigEx<int> ThresholdAutoRefImageComparison { get; set; }
        MultiConfigEx<int> ThresholdServerBasedTampering { get; set; }
        /// <summary>
        /// The schedule uses separate DateTime values for the weekly and daily time points, an
        /// interval in minutes, a mode and a weekday list.
        /// </summary>
        MultiConfigEx<System.DateTime> ExecutionTimePointWeekly { get; set; }
        MultiConfigEx<System.DateTime> ExecutionTimePointDaily { get; set; }
        MultiConfigEx<long> ExecutionIntervalMinutes { get; set; }
        MultiConfigEx<ExecuteModeEnum> ExecutionMode { get; set; }
        MultiConfigEx<VaWeekDays> ExecutionDayList { get; set; }
        MultiConfigEx<LightweightEntity> ServerBasedMotionDetectionSelectedModule { get; set; }
        MultiConfigEx<VideoClassification> ServerBasedMotionDetectionSelectedProfile { get; set; }

        // Functions that cant be presented as MultiConfigEx<T>
        void AddVideoProfile();
        /// <summary>
        /// Deletes a profile by its position, so an index taken before AddVideoProfile or another
        /// deletion may point to a different profile afterwards.
        /// </summary>
        void DeleteVideoProfile(int index);
        /// <summary>
        /// Unlike the other profile operations, this one returns a bool, so callers can act on its
        /// outcome.
        /// </summary>
        bool CheckAndDeleteSuperfluousVideoProfiles();
        void DeletePrivacyMaskingHistory();
        /// <summary>
        /// Returns a single VsPrivacyMask, while StorePrivacyMasks and InitNewestPrivacyMasks take
        /// no arguments and return nothing.
        /// </summary>
        VsPrivacyMask GetNewestStaticObjectsMask();
        void StorePrivacyMasks();
        void InitNewestPrivacyMasks();
        int NoOfHwmdInputs { get; }
        bool CanChangeNumberOfVideoProfiles { get; }
        /// <summary>
        /// Takes the ID of the new audio source as a long, not an entity.
        /// </summary>
        void DisableAudioInAllProfiles(long newAudioSourceID);

        // Remaining Unsorted
        MultiConfigEx<bool> RecordOnMotionEnabled { get; set; }
        MultiConfigEx<int> RecordOnMotionPostAlert { get; set; }
        MultiConfigEx<int> RecordOnMotionPreAlert { get; set; }
        MultiConfigEx<bool> DatabasePriority { get; set; }

        //is MutliConfig
        bool IsMultiConfig { get; }
        /// <summary>
        /// Read-only summary flag alongside IsMultiConfig, with no setter.
        /// </summary>
        bool IsAnyServerBasedMotionDetectionEnabled { get; }

        // PTZ
        bool ExternalPTZDeviceChanged { get; set; }
        /// <summary>
        /// Settable longs that sit next to ExternalPTZDeviceChanged and hold the previous external
        /// PTZ ID and back reference.
        /// </summary>
        long OldExternalPtzID { get; set; }
        long OldExternalPtzBackReference { get; set; }
        /// <summary>
        /// Takes a VideoSourceEntity directly instead of going through the wrapped
        /// ExternalPTZDevice value.
        /// </summary>
        void UpdateExternalPTZOnly(VideoSourceEntity entity);

        // EdgeStorage
        MultiConfigEx<EdgeStorageTypeElement> EdgeStorageType { get; set; }
        /// <summary>
        /// The whole list of TourTime entries is wrapped as one value, so it is read and assigned
        /// as a single setting.
        /// </summary>
        MultiConfigEx<List<TourTime>> EdgeStorageSyncTimes { get; set; }
        MultiConfigEx<EdgeStorageSyncTrack> EdgeStorageSyncTrack { get; set; }
        MultiConfigEx<bool> EdgeStorageCheckOnDeviceStart { get; set; }
        MultiConfigEx<bool> EdgeStorageActivateTrigger { get; set; }
        MultiConfigEx<bool> EdgeStorageUseOptionalTimeRange { get; set; }
        MultiConfigEx<long> EdgeStorageOptionalTimeRange { get; set; }
        MultiConfigEx<string> EdgeStoragePlaybackSpeed { get; set; }

        //AV-Profile for alarms
        MultiConfigEx<MultiVideoProfileConfiguration> AlarmRecordingVideoProfile { get; set; }
        //AudioOut
        MultiConfigEx<bool> AudioOutEnabled { get; set; }

        /// <summary>
        /// Read-only capability flags; none of them has a setter.
        /// </summary>
        bool SupportsServerSidefunctions { get; }
        bool SupportsCameraSidefunctions { get; }
        bool SupportsCameraPhysics { get; }

        MultiConfigEx<CaptureModeDefinition> CaptureMode { get; set; }

        /// <summary>
        /// A read-only list of capture mode definitions, next to the single wrapped CaptureMode.
        /// </summary>
        List<CaptureModeDefinition> SelectedCaptureModes { get; }

        /// <summary>
        /// Returns two flags through out parameters, hwmdActive and smdActive, instead of a return
        /// value.
        /// </summary>
        void CheckMDActivationState(out bool hwmdActive, out bool smdActive);

        /// <summary>
        /// Reports motion detection validity as a DataValidResult from SolneDor.Controls.
        /// </summary>
        DataValidResult MotionDetectionDataValid();

        void SetDefaultEdgeStorageImportSpeed();
    }
}
