namespace SolneDor.TextResources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class Resource1 {
        
        public static string VideoSource_Continuous {
            get {
                return ResourceManager.GetString("VideoSource_Continuous", resourceCulture);
            }
        }
        
        public static string VideoSource_DeviceMulticast {
            get {
                return ResourceManager.GetString("VideoSource_DeviceMulticast", resourceCulture);
            }
        }
        
        public static string VideoSource_DeviceMulticast_TTL {
            get {
                return ResourceManager.GetString("VideoSource_DeviceMulticast_TTL", resourceCulture);
            }
        }
        
        public static string VideoSource_Dewarping_360Plus3 {
            get {
                return ResourceManager.GetString("VideoSource_Dewarping_360Plus3", resourceCulture);
            }
        }
        
        public static string VideoSource_Dewarping_360View {
            get {
                return ResourceManager.GetString("VideoSource_Dewarping_360View", resourceCulture);
            }
        }
        
        public static string VideoSource_Dewarping_Auto {
            get {
                return ResourceManager.GetString("VideoSource_Dewarping_Auto", resourceCulture);
            }
        }
        
        public static string VideoSource_Dewarping_Ceiling {
            get {
                return ResourceManager.GetString("VideoSource_Dewarping_Ceiling", resourceCulture);
            }
        }
        
        public static string VideoSource_Dewarping_DualViewPanorama {
            get {
                return ResourceManager.GetString("VideoSource_Dewarping_DualViewPanorama", resourceCulture);
            }
        }
        
        public static string VideoSource_Dewarping_Floor {
            get {
                return ResourceManager.GetString("VideoSource_Dewarping_Floor", resourceCulture);
            }
        }
        
        public static string VideoSource_Dewarping_Panorama {
            get {
                return ResourceManager.GetString("VideoSource_Dewarping_Panorama", resourceCulture);
            }
        }
        
        public static string VideoSource_Dewarping_PanoramaPlus2 {
            get {
                return ResourceManager.GetString("VideoSource_Dewarping_PanoramaPlus2", resourceCulture);
            }
        }
        
        public static string VideoSource_Dewarping_Quadview {
            get {
                return ResourceManager.GetString("VideoSource_Dewarping_Quadview", resourceCulture);
            }
        }
        
        public static string VideoSource_Dewarping_VirtualPTZ {
            get {
                return ResourceManager.GetString("VideoSource_Dewarping_VirtualPTZ", resourceCulture);
            }
        }
        
        public static string VideoSource_Dewarping_Wall {
            get {
                return ResourceManager.GetString("VideoSource_Dewarping_Wall", resourceCulture);
            }
        }
        
        public static string VideoSource_DigitalOutputNeedHoldingTime {
            get {
                return ResourceManager.GetString("VideoSource_DigitalOutputNeedHoldingTime", resourceCulture);
            }
        }
        
        public static string VideoSource_EdgeStorage_ActivateTrigger {
            get {
                return ResourceManager.GetString("VideoSource_EdgeStorage_ActivateTrigger", resourceCulture);
            }
        }
        
        public static string VideoSource_EdgeStorage_OptionalTimeRange {
            get {
                return ResourceManager.GetString("VideoSource_EdgeStorage_OptionalTimeRange", resourceCulture);
            }
        }
        
        public static string VideoSource_EdgeStorageType_CheckOnDeviceStart {
            get {
                return ResourceManager.GetString("VideoSource_EdgeStorageType_CheckOnDeviceStart", resourceCulture);
            }
        }
        
        public static string VideoSource_EdgeStorageType_FillGaps {
            get {
                return ResourceManager.GetString("VideoSource_EdgeStorageType_FillGaps", resourceCulture);
            }
        }
        
        public static string VideoSource_EdgeStorageType_ImportSpeed {
            get {
                return ResourceManager.GetString("VideoSource_EdgeStorageType_ImportSpeed", resourceCulture);
            }
        }
        
        public static string VideoSource_EdgeStorageType_SyncSelectedRanges {
            get {
                return ResourceManager.GetString("VideoSource_EdgeStorageType_SyncSelectedRanges", resourceCulture);
            }
        }
        
        public static string VideoSource_ExternalPTZBackReferenceReset {
            get {
                return ResourceManager.GetString("VideoSource_ExternalPTZBackReferenceReset", resourceCulture);
            }
        }
        
        public static string VideoSource_ExternalPTZInvalid {
            get {
                return ResourceManager.GetString("VideoSource_ExternalPTZInvalid", resourceCulture);
            }
        }
        
        public static string VideoSource_FIRMWAREREQUIRED {
            get {
                return ResourceManager.GetString("VideoSource_FIRMWAREREQUIRED", resourceCulture);
            }
        }
        
        public static string VideoSource_FIRMWAREREQUIRED_PANASONIC_CAPTUREMODE {
            get {
                return ResourceManager.GetString("VideoSource_FIRMWAREREQUIRED_PANASONIC_CAPTUREMODE", resourceCulture);
            }
        }
        
        public static string VideoSource_FirstStreamLowSecondStreamHigher {
            get {
                return ResourceManager.GetString("VideoSource_FirstStreamLowSecondStreamHigher", resourceCulture);
            }
        }
        
        public static string VideoSource_FirstStreamResolutionsSecondStreamResolutions {
            get {
                return ResourceManager.GetString("VideoSource_FirstStreamResolutionsSecondStreamResolutions", resourceCulture);
            }
        }
        
        public static string VideoSource_FisheyeDeactivateAllChannels {
            get {
                return ResourceManager.GetString("VideoSource_FisheyeDeactivateAllChannels", resourceCulture);
            }
        }
        
        public static string VideoSource_FpsAndResolutionInvalid {
            get {
                return ResourceManager.GetString("VideoSource_FpsAndResolutionInvalid", resourceCulture);
            }
        }
        
        public static string VideoSource_FpsHigherThanMax {
            get {
                return ResourceManager.GetString("VideoSource_FpsHigherThanMax", resourceCulture);
            }
        }
        
        public static string VideoSource_FpsHigherThanMax2 {
            get {
                return ResourceManager.GetString("VideoSource_FpsHigherThanMax2", resourceCulture);
            }
        }
        
        public static string VideoSource_FullHDResolutionNoMultistreaming {
            get {
                return ResourceManager.GetString("VideoSource_FullHDResolutionNoMultistreaming", resourceCulture);
            }
        }
        
        public static string VideoSource_FullHDResolutionNoMultistreamingMJPEG {
            get {
                return ResourceManager.GetString("VideoSource_FullHDResolutionNoMultistreamingMJPEG", resourceCulture);
            }
        }
        
        public static string VideoSource_FullHDResolutionOnlyInOneStream {
            get {
                return ResourceManager.GetString("VideoSource_FullHDResolutionOnlyInOneStream", resourceCulture);
            }
        }
        
        public static string VideoSource_GrandeyeMemoryConsumption {
            get {
                return ResourceManager.GetString("VideoSource_GrandeyeMemoryConsumption", resourceCulture);
            }
        }
        
        public static string VideoSource_GrandeyePresetMax {
            get {
                return ResourceManager.GetString("VideoSource_GrandeyePresetMax", resourceCulture);
            }
        }
        
        public static string VideoSource_GrundigDynacolordMaxFPS {
            get {
                return ResourceManager.GetString("VideoSource_GrundigDynacolordMaxFPS", resourceCulture);
            }
        }
        
        public static string VideoSource_GrundigDynacolordMaxResolution {
            get {
                return ResourceManager.GetString("VideoSource_GrundigDynacolordMaxResolution", resourceCulture);
            }
        }
        
        public static string VideoSource_H264_REBOOT_REQUIRED {
            get {
                return ResourceManager.GetString("VideoSource_H264_REBOOT_REQUIRED", resourceCulture);
            }
        }
        
        public static string VideoSource_H264MaximumBandwidth {
            get {
                return ResourceManager.GetString("VideoSource_H264MaximumBandwidth", resourceCulture);
            }
        }
        
        public static string VideoSource_H264MaximumBandwidthInProfile {
            get {
                return ResourceManager.GetString("VideoSource_H264MaximumBandwidthInProfile", resourceCulture);
            }
        }
        
        public static string VideoSource_HDonlyOnBaseStream {
            get {
                return ResourceManager.GetString("VideoSource_HDonlyOnBaseStream", resourceCulture);
            }
        }
        
        public static string VideoSource_HikVisionMultistreaming {
            get {
                return ResourceManager.GetString("VideoSource_HikVisionMultistreaming", resourceCulture);
            }
        }
        
        public static string VideoSource_HikVisionMultistreaming2 {
            get {
                return ResourceManager.GetString("VideoSource_HikVisionMultistreaming2", resourceCulture);
            }
        }
        
        public static string VideoSource_HWMOTIONDETECTIONINVALIDALARM {
            get {
                return ResourceManager.GetString("VideoSource_HWMOTIONDETECTIONINVALIDALARM", resourceCulture);
            }
        }
        
        public static string VideoSource_HWMOTIONDETECTIONINVALIDALARM_IQ {
            get {
                return ResourceManager.GetString("VideoSource_HWMOTIONDETECTIONINVALIDALARM_IQ", resourceCulture);
            }
        }
        
        public static string VideoSource_HWMOTIONDETECTIONINVALIDSTD {
            get {
                return ResourceManager.GetString("VideoSource_HWMOTIONDETECTIONINVALIDSTD", resourceCulture);
            }
        }
        
        public static string VideoSource_HWMOTIONDETECTIONINVALIDSTD_IQ {
            get {
                return ResourceManager.GetString("VideoSource_HWMOTIONDETECTIONINVALIDSTD_IQ", resourceCulture);
            }
        }
        
        public static string VideoSource_MotionDetectionInvalidNrOfStreams {
            get {
                return ResourceManager.GetString("VideoSource_MotionDetectionInvalidNrOfStreams", resourceCulture);
            }
        }
        
        public static string VideoSource_MOTIONDETECTIONINVALIDSONYSIQURA {
            get {
                return ResourceManager.GetString("VideoSource_MOTIONDETECTIONINVALIDSONYSIQURA", resourceCulture);
            }
        }
        
        public static string VideoSource_MOTIONDETECTIONNotSupported {
            get {
                return ResourceManager.GetString("VideoSource_MOTIONDETECTIONNotSupported", resourceCulture);
            }
        }
        
        public static string VideoSource_MOTIONDETECTIONNotSupportedTransmission {
            get {
                return ResourceManager.GetString("VideoSource_MOTIONDETECTIONNotSupportedTransmission", resourceCulture);
            }
        }
        
        public static string VideoSource_Multicast {
            get {
                return ResourceManager.GetString("VideoSource_Multicast", resourceCulture);
            }
        }
        
        public static string VideoSource_Multicast_TTL {
            get {
                return ResourceManager.GetString("VideoSource_Multicast_TTL", resourceCulture);
            }
        }
        
        public static string VideoSource_MultistreamingFirstResolution {
            get {
                return ResourceManager.GetString("VideoSource_MultistreamingFirstResolution", resourceCulture);
            }
        }
        
        public static string VideoSource_MultistreamingMaxFramerateOnSecondStream {
            get {
                return ResourceManager.GetString("VideoSource_MultistreamingMaxFramerateOnSecondStream", resourceCulture);
            }
        }
        
        public static string VideoSource_MultiStreamingMaximumNumberOfStreamsDesc {
            get {
                return ResourceManager.GetString("VideoSource_MultiStreamingMaximumNumberOfStreamsDesc", resourceCulture);
            }
        }
        
        public static string VideoSource_MultiStreamingMaximumNumberOfStreamsForModePlural {
            get {
                return ResourceManager.GetString("VideoSource_MultiStreamingMaximumNumberOfStreamsForModePlural", resourceCulture);
            }
        }
        
        public static string VideoSource_MultiStreamingOneStreamResolutionAndCodec {
            get {
                return ResourceManager.GetString("VideoSource_MultiStreamingOneStreamResolutionAndCodec", resourceCulture);
            }
        }
        
        public static string VideoSource_MultistreamingProfileNameNotUnique {
            get {
                return ResourceManager.GetString("VideoSource_MultistreamingProfileNameNotUnique", resourceCulture);
            }
        }
        
        public static string VideoSource_MultistreamingRecordingResolution {
            get {
                return ResourceManager.GetString("VideoSource_MultistreamingRecordingResolution", resourceCulture);
            }
        }
        
        public static string VideoSource_MultiStreamingResolutionCombinationWarning {
            get {
                return ResourceManager.GetString("VideoSource_MultiStreamingResolutionCombinationWarning", resourceCulture);
            }
        }
        
        public static string VideoSource_MultiStreamingResourcesExhaustedDesc {
            get {
                return ResourceManager.GetString("VideoSource_MultiStreamingResourcesExhaustedDesc", resourceCulture);
            }
        }
        
        public static string VideoSource_MultiStreamingResourcesExhaustedMsg {
            get {
                return ResourceManager.GetString("VideoSource_MultiStreamingResourcesExhaustedMsg", resourceCulture);
            }
        }
        
        public static string VideoSource_MultistreamingSameResolution {
            get {
                return ResourceManager.GetString("VideoSource_MultistreamingSameResolution", resourceCulture);
            }
        }
        
        public static string VideoSource_MultistreamingSecondResolution {
            get {
                return ResourceManager.GetString("VideoSource_MultistreamingSecondResolution", resourceCulture);
            }
        }
        
        public static string VideoSource_MultistreamingStandardAndAlarmSameResolution {
            get {
                return ResourceManager.GetString("VideoSource_MultistreamingStandardAndAlarmSameResolution", resourceCulture);
            }
        }
        
        public static string VideoSource_MultistreamingWrongResolution {
            get {
                return ResourceManager.GetString("VideoSource_MultistreamingWrongResolution", resourceCulture);
            }
        }
        
        public static string VideoSource_MultiStremingOnlyDefaultResolutionMJPEG {
            get {
                return ResourceManager.GetString("VideoSource_MultiStremingOnlyDefaultResolutionMJPEG", resourceCulture);
            }
        }
        
        public static string VideoSource_NoMPEG4andH264Streaming {
            get {
                return ResourceManager.GetString("VideoSource_NoMPEG4andH264Streaming", resourceCulture);
            }
        }
        
        public static string VideoSource_OnlyH264OnStreamX {
            get {
                return ResourceManager.GetString("VideoSource_OnlyH264OnStreamX", resourceCulture);
            }
        }
        
        public static string VideoSource_OnlyOneStreamWithResolution {
            get {
                return ResourceManager.GetString("VideoSource_OnlyOneStreamWithResolution", resourceCulture);
            }
        }
        
        public static string VideoSource_PanasonicMultistreamingSecondH264Stream {
            get {
                return ResourceManager.GetString("VideoSource_PanasonicMultistreamingSecondH264Stream", resourceCulture);
            }
        }
        
        public static string VideoSource_PanasonicNP502MaxRes {
            get {
                return ResourceManager.GetString("VideoSource_PanasonicNP502MaxRes", resourceCulture);
            }
        }
        
        public static string VideoSource_ProfileDefaultDesc {
            get {
                return ResourceManager.GetString("VideoSource_ProfileDefaultDesc", resourceCulture);
            }
        }
        
        public static string VideoSource_ProfileDoubleClassificationDesc {
            get {
                return ResourceManager.GetString("VideoSource_ProfileDoubleClassificationDesc", resourceCulture);
            }
        }
        
        public static string VideoSource_ProfileDoubleClassificationMsg {
            get {
                return ResourceManager.GetString("VideoSource_ProfileDoubleClassificationMsg", resourceCulture);
            }
        }
        
        public static string VideoSource_REBOOT_REQUIRED {
            get {
                return ResourceManager.GetString("VideoSource_REBOOT_REQUIRED", resourceCulture);
            }
        }
        
        public static string VideoSource_RecordingDifferentSettingsWarning {
            get {
                return ResourceManager.GetString("VideoSource_RecordingDifferentSettingsWarning", resourceCulture);
            }
        }
        
        public static string VideoSource_RecordingShowAlarmSettings {
            get {
                return ResourceManager.GetString("VideoSource_RecordingShowAlarmSettings", resourceCulture);
            }
        }
        
        public static string VideoSource_Relative {
            get {
                return ResourceManager.GetString("VideoSource_Relative", resourceCulture);
            }
        }
        
        public static string VideoSource_ResolutionInvalidTooltip {
            get {
                return ResourceManager.GetString("VideoSource_ResolutionInvalidTooltip", resourceCulture);
            }
        }
        
        public static string VideoSource_ServerSideAnalyticsWithPTZ {
            get {
                return ResourceManager.GetString("VideoSource_ServerSideAnalyticsWithPTZ", resourceCulture);
            }
        }
        
        public static string VideoSource_SingleStremingNoDefaultResolutionMJPEG {
            get {
                return ResourceManager.GetString("VideoSource_SingleStremingNoDefaultResolutionMJPEG", resourceCulture);
            }
        }
        
        public static string VideoSource_Sony5thMJPEGWarning {
            get {
                return ResourceManager.GetString("VideoSource_Sony5thMJPEGWarning", resourceCulture);
            }
        }
        
        public static string VideoSource_StreamCountDependOnFramerate {
            get {
                return ResourceManager.GetString("VideoSource_StreamCountDependOnFramerate", resourceCulture);
            }
        }
        
        public static string VideoSource_StreamingMDError {
            get {
                return ResourceManager.GetString("VideoSource_StreamingMDError", resourceCulture);
            }
        }
        
        public static string VideoSource_StreamingModeErrorCaption {
            get {
                return ResourceManager.GetString("VideoSource_StreamingModeErrorCaption", resourceCulture);
            }
        }
        
        public static string VideoSource_TwoResolutionsAtSameTime {
            get {
                return ResourceManager.GetString("VideoSource_TwoResolutionsAtSameTime", resourceCulture);
            }
        }
        
        public static string VideoSource_VideoSettingsResetDesc {
            get {
                return ResourceManager.GetString("VideoSource_VideoSettingsResetDesc", resourceCulture);
            }
        }
        
        public static string VideowallConfig_DefaultLayer {
            get {
                return ResourceManager.GetString("VideowallConfig_DefaultLayer", resourceCulture);
            }
        }
        
        public static string VideowallConfig_displayAgentIP {
            get {
                return ResourceManager.GetString("VideowallConfig_displayAgentIP", resourceCulture);
            }
        }
        
        public static string VideowallConfig_eyevisWallName {
            get {
                return ResourceManager.GetString("VideowallConfig_eyevisWallName", resourceCulture);
            }
        }
        
        public static string VideowallConfig_NumberOfModulesX {
            get {
                return ResourceManager.GetString("VideowallConfig_NumberOfModulesX", resourceCulture);
            }
        }
        
        public static string VideowallConfig_NumberOfModulesY {
            get {
                return ResourceManager.GetString("VideowallConfig_NumberOfModulesY", resourceCulture);
            }
        }
        
        public static string VideowallConfig_NumberOfWindows {
            get {
                return ResourceManager.GetString("VideowallConfig_NumberOfWindows", resourceCulture);
            }
        }
        
        public static string VideowallConfig_VideowallType {
            get {
                return ResourceManager.GetString("VideowallConfig_VideowallType", resourceCulture);
            }
        }
        
        public static string VideowallDispatcherMode {
            get {
                return ResourceManager.GetString("VideowallDispatcherMode", resourceCulture);
            }
        }
        
        public static string VideowallName {
            get {
                return ResourceManager.GetString("VideowallName", resourceCulture);
            }
        }
        
        public static string VieowallConfig_eyevisIP {
            get {
                return ResourceManager.GetString("VieowallConfig_eyevisIP", resourceCulture);
            }
        }
        
        public static string Viewer_Delete_GenericFileContent_Message {
            get {
                return ResourceManager.GetString("Viewer_Delete_GenericFileContent_Message", resourceCulture);
            }
        }
        
        public static string Viewer_DeleteContentMessage {
            get {
                return ResourceManager.GetString("Viewer_DeleteContentMessage", resourceCulture);
            }
        }
        
        public static string Viewer_Mobotix_Caching {
            get {
                return ResourceManager.GetString("Viewer_Mobotix_Caching", resourceCulture);
            }
        }
        
        public static string Viewer_UnsupportedImageFormat {
            get {
                return ResourceManager.GetString("Viewer_UnsupportedImageFormat", resourceCulture);
            }
        }
        
        public static string VirtualCamera_StreamResBiggerThanCroppingWarning {
            get {
                return ResourceManager.GetString("VirtualCamera_StreamResBiggerThanCroppingWarning", resourceCulture);
            }
        }
        
        public static string VmsWindow_ConfigMode {
            get {
                return ResourceManager.GetString("VmsWindow_ConfigMode", resourceCulture);
            }
        }
        
        public static string VmsWindow_SurveillanceMode {
            get {
                return ResourceManager.GetString("VmsWindow_SurveillanceMode", resourceCulture);
            }
        }
        
        public static string VOIP_AudioStartTrigger {
            get {
                return ResourceManager.GetString("VOIP_AudioStartTrigger", resourceCulture);
            }
        }
        
        public static string VOIP_AudioStopTrigger {
            get {
                return ResourceManager.GetString("VOIP_AudioStopTrigger", resourceCulture);
            }
        }
        
        public static string VoIP_Recording {
            get {
                return ResourceManager.GetString("VoIP_Recording", resourceCulture);
            }
        }
        
        public static string VsDbConfigPage_AddTimeLimit_Colon {
            get {
                return ResourceManager.GetString("VsDbConfigPage_AddTimeLimit_Colon", resourceCulture);
            }
        }
        
        public static string VsDbConfigPage_DataAgingAlertRecording_Colon {
            get {
                return ResourceManager.GetString("VsDbConfigPage_DataAgingAlertRecording_Colon", resourceCulture);
            }
        }
        
        public static string VsDbConfigPage_DataAgingStdRecording_Colon {
            get {
                return ResourceManager.GetString("VsDbConfigPage_DataAgingStdRecording_Colon", resourceCulture);
            }
        }
        
        public static string VsDbConfigPage_ImageSizeDuringAlertRecording_Colon {
            get {
                return ResourceManager.GetString("VsDbConfigPage_ImageSizeDuringAlertRecording_Colon", resourceCulture);
            }
        }
        
        public static string VsDbConfigPage_ImageSizeDuringRecording_Colon {
            get {
                return ResourceManager.GetString("VsDbConfigPage_ImageSizeDuringRecording_Colon", resourceCulture);
            }
        }
        
        public static string VsDbConfigPage_RecordingCondition_Colon {
            get {
                return ResourceManager.GetString("VsDbConfigPage_RecordingCondition_Colon", resourceCulture);
            }
        }
        
        public static string VsDbConfigPage_RecordingCondition_MultipleValuesNotSupported {
            get {
                return ResourceManager.GetString("VsDbConfigPage_RecordingCondition_MultipleValuesNotSupported", resourceCulture);
            }
        }
        
        public static string VsDbConfigPage_RecordingOnlyIf_Colon {
            get {
                return ResourceManager.GetString("VsDbConfigPage_RecordingOnlyIf_Colon", resourceCulture);
            }
        }
        
        public static string VsDbConfigPage_RecordingTimeRange_Colon {
            get {
                return ResourceManager.GetString("VsDbConfigPage_RecordingTimeRange_Colon", resourceCulture);
            }
        }
        
        public static string VsDigitalPresets_Caption {
            get {
                return ResourceManager.GetString("VsDigitalPresets_Caption", resourceCulture);
            }
        }
        
        public static string VsDigitalPresets_New_Caption {
            get {
                return ResourceManager.GetString("VsDigitalPresets_New_Caption", resourceCulture);
            }
        }
        
        public static string VsDigitalPresets_New_Msg {
            get {
                return ResourceManager.GetString("VsDigitalPresets_New_Msg", resourceCulture);
            }
        }
        
        public static string VSDmModuleWarning {
            get {
                return ResourceManager.GetString("VSDmModuleWarning", resourceCulture);
            }
        }
        
        public static string VsGeneralConfigPage_OnPtzActivated_DisabledDigitalPresets_Dsc {
            get {
                return ResourceManager.GetString("VsGeneralConfigPage_OnPtzActivated_DisabledDigitalPresets_Dsc", resourceCulture);
            }
        }
        
        public static string VsGeneralConfigPage_OnPtzActivated_DisabledDigitalPresets_Msg {
            get {
                return ResourceManager.GetString("VsGeneralConfigPage_OnPtzActivated_DisabledDigitalPresets_Msg", resourceCulture);
            }
        }
        
        public static string VsGeneralConfigPageView_ActioEndVideoStream {
            get {
                return ResourceManager.GetString("VsGeneralConfigPageView_ActioEndVideoStream", resourceCulture);
            }
        }
        
        public static string VsGeneralConfigPageView_ActionOnIncativity {
            get {
                return ResourceManager.GetString("VsGeneralConfigPageView_ActionOnIncativity", resourceCulture);
            }
        }
        
        public static string VsGeneralConfigPageView_ActioOnNetworkError {
            get {
                return ResourceManager.GetString("VsGeneralConfigPageView_ActioOnNetworkError", resourceCulture);
            }
        }
        
        public static string VsGeneralConfigPageView_ActioStartVideoStream {
            get {
                return ResourceManager.GetString("VsGeneralConfigPageView_ActioStartVideoStream", resourceCulture);
            }
        }
        
        public static string VsGeneralConfigPageView_CameraId_Colon {
            get {
                return ResourceManager.GetString("VsGeneralConfigPageView_CameraId_Colon", resourceCulture);
            }
        }
        
        public static string VsGeneralConfigPageView_CameraOrientation {
            get {
                return ResourceManager.GetString("VsGeneralConfigPageView_CameraOrientation", resourceCulture);
            }
        }
        
        public static string VsGeneralConfigPageView_CameraType_Colon {
            get {
                return ResourceManager.GetString("VsGeneralConfigPageView_CameraType_Colon", resourceCulture);
            }
        }
        
        public static string VsGeneralConfigPageView_ControlCam {
            get {
                return ResourceManager.GetString("VsGeneralConfigPageView_ControlCam", resourceCulture);
            }
        }
        
        public static string VsGeneralConfigPageView_CustomVideoStreamNetworkTimeout_Colon {
            get {
                return ResourceManager.GetString("VsGeneralConfigPageView_CustomVideoStreamNetworkTimeout_Colon", resourceCulture);
            }
        }
        
        public static string VsGeneralConfigPageView_DewarpingMode {
            get {
                return ResourceManager.GetString("VsGeneralConfigPageView_DewarpingMode", resourceCulture);
            }
        }
        
        public static string VsGeneralConfigPageView_DisplayTitle {
            get {
                return ResourceManager.GetString("VsGeneralConfigPageView_DisplayTitle", resourceCulture);
            }
        }
        
        public static string VsGeneralConfigPageView_Expose_Static_URL_Colon {
            get {
                return ResourceManager.GetString("VsGeneralConfigPageView_Expose_Static_URL_Colon", resourceCulture);
            }
        }
        
        public static string VsGeneralConfigPageView_ExtPTZdevice {
            get {
                return ResourceManager.GetString("VsGeneralConfigPageView_ExtPTZdevice", resourceCulture);
            }
        }
        
        public static string VsGeneralConfigPageView_FishEyObjective {
            get {
                return ResourceManager.GetString("VsGeneralConfigPageView_FishEyObjective", resourceCulture);
            }
        }
        
        public static string VsGeneralConfigPageView_ImgRotation {
            get {
                return ResourceManager.GetString("VsGeneralConfigPageView_ImgRotation", resourceCulture);
            }
        }
        
        public static string VsGeneralConfigPageView_InvertArrowKeys {
            get {
                return ResourceManager.GetString("VsGeneralConfigPageView_InvertArrowKeys", resourceCulture);
            }
        }
        
        public static string VsGeneralConfigPageView_Name_Colon {
            get {
                return ResourceManager.GetString("VsGeneralConfigPageView_Name_Colon", resourceCulture);
            }
        }
        
        public static string VsGeneralConfigPageView_PositionCam {
            get {
                return ResourceManager.GetString("VsGeneralConfigPageView_PositionCam", resourceCulture);
            }
        }
        
        public static string VsGeneralConfigPageView_PTZSensitivity_Colon {
            get {
                return ResourceManager.GetString("VsGeneralConfigPageView_PTZSensitivity_Colon", resourceCulture);
            }
        }
        
        public static string VsGeneralConfigPageView_Show_DateTime {
            get {
                return ResourceManager.GetString("VsGeneralConfigPageView_Show_DateTime", resourceCulture);
            }
        }
        
        public static string VsGeneralConfigPageView_ShowUserNameOnPtz {
            get {
                return ResourceManager.GetString("VsGeneralConfigPageView_ShowUserNameOnPtz", resourceCulture);
            }
        }
        
        public static string VsGeneralConfigPageView_Streaming_Priority_Colon {
            get {
                return ResourceManager.GetString("VsGeneralConfigPageView_Streaming_Priority_Colon", resourceCulture);
            }
        }
        
        public static string VsGeneralConfigPageView_TilePanMode {
            get {
                return ResourceManager.GetString("VsGeneralConfigPageView_TilePanMode", resourceCulture);
            }
        }
        
        public static string VsGeneralConfigPageView_TimeOut_Unit {
            get {
                return ResourceManager.GetString("VsGeneralConfigPageView_TimeOut_Unit", resourceCulture);
            }
        }
        
        public static string VsGeneralConfigPageView_Titel_Colon {
            get {
                return ResourceManager.GetString("VsGeneralConfigPageView_Titel_Colon", resourceCulture);
            }
        }
        
        public static string VsMotionDetection_SaveError {
            get {
                return ResourceManager.GetString("VsMotionDetection_SaveError", resourceCulture);
            }
        }
        
        public static string VsPresetConfigPage_Button_MakeHome {
            get {
                return ResourceManager.GetString("VsPresetConfigPage_Button_MakeHome", resourceCulture);
            }
        }
        
        public static string VSrvGeneralConfigPage_API_Revision_Colon {
            get {
                return ResourceManager.GetString("VSrvGeneralConfigPage_API_Revision_Colon", resourceCulture);
            }
        }
        
        public static string VSrvGeneralConfigPage_Auth {
            get {
                return ResourceManager.GetString("VSrvGeneralConfigPage_Auth", resourceCulture);
            }
        }
        
        public static string VSrvGeneralConfigPage_DM_Srv_Colon {
            get {
                return ResourceManager.GetString("VSrvGeneralConfigPage_DM_Srv_Colon", resourceCulture);
            }
        }
        
        public static string VSrvGeneralConfigPage_GenericDriver_QueryDevice {
            get {
                return ResourceManager.GetString("VSrvGeneralConfigPage_GenericDriver_QueryDevice", resourceCulture);
            }
        }
        
        public static string VSrvGeneralConfigPage_GenericDriver_QueryDevice_Warning {
            get {
                return ResourceManager.GetString("VSrvGeneralConfigPage_GenericDriver_QueryDevice_Warning", resourceCulture);
            }
        }
        
        public static string VSrvGeneralConfigPage_Host_Colon {
            get {
                return ResourceManager.GetString("VSrvGeneralConfigPage_Host_Colon", resourceCulture);
            }
        }
        
        public static string VSrvGeneralConfigPage_Http_Port_Colon {
            get {
                return ResourceManager.GetString("VSrvGeneralConfigPage_Http_Port_Colon", resourceCulture);
            }
        }
        
        public static string VSrvGeneralConfigPage_Https_Port_Colon {
            get {
                return ResourceManager.GetString("VSrvGeneralConfigPage_Https_Port_Colon", resourceCulture);
            }
        }
        
        public static string VSrvGeneralConfigPage_Name_Colon {
            get {
                return ResourceManager.GetString("VSrvGeneralConfigPage_Name_Colon", resourceCulture);
            }
        }
        
        public static string VSrvGeneralConfigPage_OpenInBrowser {
            get {
                return ResourceManager.GetString("VSrvGeneralConfigPage_OpenInBrowser", resourceCulture);
            }
        }
        
        public static string VSrvGeneralConfigPage_PluginSpecificInitParameter_Colon {
            get {
                return ResourceManager.GetString("VSrvGeneralConfigPage_PluginSpecificInitParameter_Colon", resourceCulture);
            }
        }
        
        public static string VSrvGeneralConfigPage_Pwd_Colon {
            get {
                return ResourceManager.GetString("VSrvGeneralConfigPage_Pwd_Colon", resourceCulture);
            }
        }
        
        public static string VSrvGeneralConfigPage_RTSP_Port_Colon {
            get {
                return ResourceManager.GetString("VSrvGeneralConfigPage_RTSP_Port_Colon", resourceCulture);
            }
        }
        
        public static string VSrvGeneralConfigPage_Type_Colon {
            get {
                return ResourceManager.GetString("VSrvGeneralConfigPage_Type_Colon", resourceCulture);
            }
        }
    }
}
