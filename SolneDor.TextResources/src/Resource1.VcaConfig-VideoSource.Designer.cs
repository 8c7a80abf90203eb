namespace SolneDor.TextResources {
    public partial class Resource1 {

        public static string Vca_Config_ServerBasedMotionDetection_StopTest {
            get {
                return ResourceManager.GetString("Vca_Config_ServerBasedMotionDetection_StopTest", resourceCulture);
            }
        }
        
        public static string Vca_Config_ServerBasedMotionDetection_Threshold {
            get {
                return ResourceManager.GetString("Vca_Config_ServerBasedMotionDetection_Threshold", resourceCulture);
            }
        }
        
        public static string Vca_Config_ServerBasedMotionDetection_TooLessPointsInRegionMsg {
            get {
                return ResourceManager.GetString("Vca_Config_ServerBasedMotionDetection_TooLessPointsInRegionMsg", resourceCulture);
            }
        }
        
        public static string Vca_Config_ServerBasedMotionDetection_UnnamedRegion {
            get {
                return ResourceManager.GetString("Vca_Config_ServerBasedMotionDetection_UnnamedRegion", resourceCulture);
            }
        }
        
        public static string Vca_Config_Start {
            get {
                return ResourceManager.GetString("Vca_Config_Start", resourceCulture);
            }
        }
        
        public static string Vca_Config_Stop {
            get {
                return ResourceManager.GetString("Vca_Config_Stop", resourceCulture);
            }
        }
        
        public static string Vca_Config_TestingWithArchiveData {
            get {
                return ResourceManager.GetString("Vca_Config_TestingWithArchiveData", resourceCulture);
            }
        }
        
        public static string Vca_Config_TooFewTiresMsg {
            get {
                return ResourceManager.GetString("Vca_Config_TooFewTiresMsg", resourceCulture);
            }
        }
        
        public static string Vca_Config_TripwireCrossingOrder_Any {
            get {
                return ResourceManager.GetString("Vca_Config_TripwireCrossingOrder_Any", resourceCulture);
            }
        }
        
        public static string Vca_Config_TripwireCrossingOrder_Tw1First {
            get {
                return ResourceManager.GetString("Vca_Config_TripwireCrossingOrder_Tw1First", resourceCulture);
            }
        }
        
        public static string Vca_Config_TripwireDirection_Any {
            get {
                return ResourceManager.GetString("Vca_Config_TripwireDirection_Any", resourceCulture);
            }
        }
        
        public static string Vca_Config_TripwireDirection_DirectionA {
            get {
                return ResourceManager.GetString("Vca_Config_TripwireDirection_DirectionA", resourceCulture);
            }
        }
        
        public static string Vca_Config_TripwireDirection_DirectionB {
            get {
                return ResourceManager.GetString("Vca_Config_TripwireDirection_DirectionB", resourceCulture);
            }
        }
        
        public static string Vca_Config_UseArchiveData {
            get {
                return ResourceManager.GetString("Vca_Config_UseArchiveData", resourceCulture);
            }
        }
        
        public static string Vca_Config_UseOptimizationForPeople {
            get {
                return ResourceManager.GetString("Vca_Config_UseOptimizationForPeople", resourceCulture);
            }
        }
        
        public static string Vca_RuleType_Aoi {
            get {
                return ResourceManager.GetString("Vca_RuleType_Aoi", resourceCulture);
            }
        }
        
        public static string Vca_RuleType_Misc {
            get {
                return ResourceManager.GetString("Vca_RuleType_Misc", resourceCulture);
            }
        }
        
        public static string Vca_RuleType_SceneChange {
            get {
                return ResourceManager.GetString("Vca_RuleType_SceneChange", resourceCulture);
            }
        }
        
        public static string Vca_RuleType_Tripwire {
            get {
                return ResourceManager.GetString("Vca_RuleType_Tripwire", resourceCulture);
            }
        }
        
        public static string Vca_SceneChangeType_Any {
            get {
                return ResourceManager.GetString("Vca_SceneChangeType_Any", resourceCulture);
            }
        }
        
        public static string Vca_SceneChangeType_LightOff {
            get {
                return ResourceManager.GetString("Vca_SceneChangeType_LightOff", resourceCulture);
            }
        }
        
        public static string Vca_SceneChangeType_LightOn {
            get {
                return ResourceManager.GetString("Vca_SceneChangeType_LightOn", resourceCulture);
            }
        }
        
        public static string Vca_SceneChangeType_LightOnOrOff {
            get {
                return ResourceManager.GetString("Vca_SceneChangeType_LightOnOrOff", resourceCulture);
            }
        }
        
        public static string Vca_SceneChangeType_Tampering {
            get {
                return ResourceManager.GetString("Vca_SceneChangeType_Tampering", resourceCulture);
            }
        }
        
        public static string Vca_SceneChangeType_UnknownEvent {
            get {
                return ResourceManager.GetString("Vca_SceneChangeType_UnknownEvent", resourceCulture);
            }
        }
        
        public static string Vca_TypesOfTriggers_Caption {
            get {
                return ResourceManager.GetString("Vca_TypesOfTriggers_Caption", resourceCulture);
            }
        }
        
        public static string Vca_View_BadSignal {
            get {
                return ResourceManager.GetString("Vca_View_BadSignal", resourceCulture);
            }
        }
        
        public static string Vca_View_Good {
            get {
                return ResourceManager.GetString("Vca_View_Good", resourceCulture);
            }
        }
        
        public static string Vca_View_Invalid {
            get {
                return ResourceManager.GetString("Vca_View_Invalid", resourceCulture);
            }
        }
        
        public static string Vca_View_Searching {
            get {
                return ResourceManager.GetString("Vca_View_Searching", resourceCulture);
            }
        }
        
        public static string Vca_View_Unknown {
            get {
                return ResourceManager.GetString("Vca_View_Unknown", resourceCulture);
            }
        }
        
        public static string VcaApiGenericKey {
            get {
                return ResourceManager.GetString("VcaApiGenericKey", resourceCulture);
            }
        }
        
        public static string VcaApiGenericParameter {
            get {
                return ResourceManager.GetString("VcaApiGenericParameter", resourceCulture);
            }
        }
        
        public static string VcaApiGenericValue {
            get {
                return ResourceManager.GetString("VcaApiGenericValue", resourceCulture);
            }
        }
        
        public static string VcaAspectRatioMessageBody {
            get {
                return ResourceManager.GetString("VcaAspectRatioMessageBody", resourceCulture);
            }
        }
        
        public static string VcaAutoRevImg_Config_AlertThreshold {
            get {
                return ResourceManager.GetString("VcaAutoRevImg_Config_AlertThreshold", resourceCulture);
            }
        }
        
        public static string VcaAutoRevImg_Config_CurrentThreshold {
            get {
                return ResourceManager.GetString("VcaAutoRevImg_Config_CurrentThreshold", resourceCulture);
            }
        }
        
        public static string VcaBadSignalMessageBody {
            get {
                return ResourceManager.GetString("VcaBadSignalMessageBody", resourceCulture);
            }
        }
        
        public static string VcaBadSignalMessageSubject {
            get {
                return ResourceManager.GetString("VcaBadSignalMessageSubject", resourceCulture);
            }
        }
        
        public static string VcaCalibrationCtrl_ButtonTire {
            get {
                return ResourceManager.GetString("VcaCalibrationCtrl_ButtonTire", resourceCulture);
            }
        }
        
        public static string VcaCalibrationCtrl_ButtonVehicles {
            get {
                return ResourceManager.GetString("VcaCalibrationCtrl_ButtonVehicles", resourceCulture);
            }
        }
        
        public static string VcaCalibrationCtrl_HeaderPerson {
            get {
                return ResourceManager.GetString("VcaCalibrationCtrl_HeaderPerson", resourceCulture);
            }
        }
        
        public static string VcaCalibrationCtrl_HeaderVehicles {
            get {
                return ResourceManager.GetString("VcaCalibrationCtrl_HeaderVehicles", resourceCulture);
            }
        }
        
        public static string VcaCalibrationTire_FrontLeft {
            get {
                return ResourceManager.GetString("VcaCalibrationTire_FrontLeft", resourceCulture);
            }
        }
        
        public static string VcaCalibrationTire_FrontRight {
            get {
                return ResourceManager.GetString("VcaCalibrationTire_FrontRight", resourceCulture);
            }
        }
        
        public static string VcaCalibrationTire_RearLeft {
            get {
                return ResourceManager.GetString("VcaCalibrationTire_RearLeft", resourceCulture);
            }
        }
        
        public static string VcaCalibrationTire_RearRight {
            get {
                return ResourceManager.GetString("VcaCalibrationTire_RearRight", resourceCulture);
            }
        }
        
        public static string VcaCameraViewType {
            get {
                return ResourceManager.GetString("VcaCameraViewType", resourceCulture);
            }
        }
        
        public static string VcaCameraViewTypeAny {
            get {
                return ResourceManager.GetString("VcaCameraViewTypeAny", resourceCulture);
            }
        }
        
        public static string VcaCameraViewTypeIndoor {
            get {
                return ResourceManager.GetString("VcaCameraViewTypeIndoor", resourceCulture);
            }
        }
        
        public static string VcaCameraViewTypeIndoorHumanOnly {
            get {
                return ResourceManager.GetString("VcaCameraViewTypeIndoorHumanOnly", resourceCulture);
            }
        }
        
        public static string VcaCameraViewTypeOutdoor {
            get {
                return ResourceManager.GetString("VcaCameraViewTypeOutdoor", resourceCulture);
            }
        }
        
        public static string VcaCameraViewTypeOutdoorNoHuman {
            get {
                return ResourceManager.GetString("VcaCameraViewTypeOutdoorNoHuman", resourceCulture);
            }
        }
        
        public static string VcaDeleteRule {
            get {
                return ResourceManager.GetString("VcaDeleteRule", resourceCulture);
            }
        }
        
        public static string VcaDeleteRules {
            get {
                return ResourceManager.GetString("VcaDeleteRules", resourceCulture);
            }
        }
        
        public static string VcaDeleteRulesDescription {
            get {
                return ResourceManager.GetString("VcaDeleteRulesDescription", resourceCulture);
            }
        }
        
        public static string VcaDeleteRulesError {
            get {
                return ResourceManager.GetString("VcaDeleteRulesError", resourceCulture);
            }
        }
        
        public static string VcaRuleConfigPage_RuleExists {
            get {
                return ResourceManager.GetString("VcaRuleConfigPage_RuleExists", resourceCulture);
            }
        }
        
        public static string VcaServerBasedTampering_Config_CurrentThreshold {
            get {
                return ResourceManager.GetString("VcaServerBasedTampering_Config_CurrentThreshold", resourceCulture);
            }
        }
        
        public static string VcaThirdPartyCommunicationLostMessageBody {
            get {
                return ResourceManager.GetString("VcaThirdPartyCommunicationLostMessageBody", resourceCulture);
            }
        }
        
        public static string VcaThirdPartyCommunicationRestoredMessageBody {
            get {
                return ResourceManager.GetString("VcaThirdPartyCommunicationRestoredMessageBody", resourceCulture);
            }
        }
        
        public static string VcaUnavailableRules {
            get {
                return ResourceManager.GetString("VcaUnavailableRules", resourceCulture);
            }
        }
        
        public static string VcaUnknownViewMessageBody {
            get {
                return ResourceManager.GetString("VcaUnknownViewMessageBody", resourceCulture);
            }
        }
        
        public static string VcaUnknownViewMessageSubject {
            get {
                return ResourceManager.GetString("VcaUnknownViewMessageSubject", resourceCulture);
            }
        }
        
        public static string VcaViewRestoredMessageBody {
            get {
                return ResourceManager.GetString("VcaViewRestoredMessageBody", resourceCulture);
            }
        }
        
        public static string VcaViewRestoredMessageSubject {
            get {
                return ResourceManager.GetString("VcaViewRestoredMessageSubject", resourceCulture);
            }
        }
        
        public static string VersionMismatch_Caption {
            get {
                return ResourceManager.GetString("VersionMismatch_Caption", resourceCulture);
            }
        }
        
        public static string VersionMismatch_Warning {
            get {
                return ResourceManager.GetString("VersionMismatch_Warning", resourceCulture);
            }
        }
        
        public static string VersionMismatchClientNewer_Tooltip {
            get {
                return ResourceManager.GetString("VersionMismatchClientNewer_Tooltip", resourceCulture);
            }
        }
        
        public static string VersionMismatchClientOlder_Tooltip {
            get {
                return ResourceManager.GetString("VersionMismatchClientOlder_Tooltip", resourceCulture);
            }
        }
        
        public static string VersionWithColon {
            get {
                return ResourceManager.GetString("VersionWithColon", resourceCulture);
            }
        }
        
        public static string VideoAnalysis_VideoAnalysisCalibrationDataIncomplete {
            get {
                return ResourceManager.GetString("VideoAnalysis_VideoAnalysisCalibrationDataIncomplete", resourceCulture);
            }
        }
        
        public static string VideoAnalysis_VideoAnalysisCalibrationNotEnoughData {
            get {
                return ResourceManager.GetString("VideoAnalysis_VideoAnalysisCalibrationNotEnoughData", resourceCulture);
            }
        }
        
        public static string VideoAnalysis_VideoAnalysisCalibrationTurnOffDeleteRules {
            get {
                return ResourceManager.GetString("VideoAnalysis_VideoAnalysisCalibrationTurnOffDeleteRules", resourceCulture);
            }
        }
        
        public static string VideoAnalysis_VideoAnalysisRuleNotUnique {
            get {
                return ResourceManager.GetString("VideoAnalysis_VideoAnalysisRuleNotUnique", resourceCulture);
            }
        }
        
        public static string VideoAnalysis_VideoAnalysisRuleNotUniqueOtherDevice {
            get {
                return ResourceManager.GetString("VideoAnalysis_VideoAnalysisRuleNotUniqueOtherDevice", resourceCulture);
            }
        }
        
        public static string VideoAnalysis_VideoAnalysisRuleNotUniqueSameDevice {
            get {
                return ResourceManager.GetString("VideoAnalysis_VideoAnalysisRuleNotUniqueSameDevice", resourceCulture);
            }
        }
        
        public static string VideoAnalytics_BadSignal {
            get {
                return ResourceManager.GetString("VideoAnalytics_BadSignal", resourceCulture);
            }
        }
        
        public static string VideoAnalytics_FarNearError {
            get {
                return ResourceManager.GetString("VideoAnalytics_FarNearError", resourceCulture);
            }
        }
        
        public static string VideoAnalytics_MinMaxFilterError {
            get {
                return ResourceManager.GetString("VideoAnalytics_MinMaxFilterError", resourceCulture);
            }
        }
        
        public static string VideoAnalytics_NoView {
            get {
                return ResourceManager.GetString("VideoAnalytics_NoView", resourceCulture);
            }
        }
        
        public static string VideoAnalytics_RuleSuccess {
            get {
                return ResourceManager.GetString("VideoAnalytics_RuleSuccess", resourceCulture);
            }
        }
        
        public static string VideoClassification_BandwidthOptimization {
            get {
                return ResourceManager.GetString("VideoClassification_BandwidthOptimization", resourceCulture);
            }
        }
        
        public static string VideoClassification_DefaultName {
            get {
                return ResourceManager.GetString("VideoClassification_DefaultName", resourceCulture);
            }
        }
        
        public static string VideoClassification_DefaultName_1 {
            get {
                return ResourceManager.GetString("VideoClassification_DefaultName_1", resourceCulture);
            }
        }
        
        public static string VideoClassification_DefaultName_2 {
            get {
                return ResourceManager.GetString("VideoClassification_DefaultName_2", resourceCulture);
            }
        }
        
        public static string VideoClassification_DefaultName_3 {
            get {
                return ResourceManager.GetString("VideoClassification_DefaultName_3", resourceCulture);
            }
        }
        
        public static string VideoClassification_DefaultName_4 {
            get {
                return ResourceManager.GetString("VideoClassification_DefaultName_4", resourceCulture);
            }
        }
        
        public static string VideoClassification_DefaultName_5 {
            get {
                return ResourceManager.GetString("VideoClassification_DefaultName_5", resourceCulture);
            }
        }
        
        public static string VideoClassification_NameInvalidEmpty {
            get {
                return ResourceManager.GetString("VideoClassification_NameInvalidEmpty", resourceCulture);
            }
        }
        
        public static string VideoClassification_NameInvalidMsg {
            get {
                return ResourceManager.GetString("VideoClassification_NameInvalidMsg", resourceCulture);
            }
        }
        
        public static string VideoClassification_NameInvalidNotUnique {
            get {
                return ResourceManager.GetString("VideoClassification_NameInvalidNotUnique", resourceCulture);
            }
        }
        
        public static string VideoClassification_NewMsg {
            get {
                return ResourceManager.GetString("VideoClassification_NewMsg", resourceCulture);
            }
        }
        
        public static string VideoClassification_RenameMsg {
            get {
                return ResourceManager.GetString("VideoClassification_RenameMsg", resourceCulture);
            }
        }
        
        public static string VideoClassification_UniqueName {
            get {
                return ResourceManager.GetString("VideoClassification_UniqueName", resourceCulture);
            }
        }
        
        public static string VideoOpenConfigurationMessage {
            get {
                return ResourceManager.GetString("VideoOpenConfigurationMessage", resourceCulture);
            }
        }
        
        public static string VideoOpenMultiConfigurationMessage {
            get {
                return ResourceManager.GetString("VideoOpenMultiConfigurationMessage", resourceCulture);
            }
        }
        
        public static string VideoPlayer_Archive {
            get {
                return ResourceManager.GetString("VideoPlayer_Archive", resourceCulture);
            }
        }
        
        public static string VideoPlayer_AudioOnly {
            get {
                return ResourceManager.GetString("VideoPlayer_AudioOnly", resourceCulture);
            }
        }
        
        public static string VideoPlayer_AudioPermanentOn {
            get {
                return ResourceManager.GetString("VideoPlayer_AudioPermanentOn", resourceCulture);
            }
        }
        
        public static string VideoPlayer_AudioPermenentOff {
            get {
                return ResourceManager.GetString("VideoPlayer_AudioPermenentOff", resourceCulture);
            }
        }
        
        public static string VideoPlayer_Button_2 {
            get {
                return ResourceManager.GetString("VideoPlayer_Button_2", resourceCulture);
            }
        }
        
        public static string VideoPlayer_Button_3 {
            get {
                return ResourceManager.GetString("VideoPlayer_Button_3", resourceCulture);
            }
        }
        
        public static string VideoPlayer_Button_4 {
            get {
                return ResourceManager.GetString("VideoPlayer_Button_4", resourceCulture);
            }
        }
        
        public static string VideoPlayer_Button_5 {
            get {
                return ResourceManager.GetString("VideoPlayer_Button_5", resourceCulture);
            }
        }
        
        public static string VideoPlayer_Button_6 {
            get {
                return ResourceManager.GetString("VideoPlayer_Button_6", resourceCulture);
            }
        }
        
        public static string VideoPlayer_Button13 {
            get {
                return ResourceManager.GetString("VideoPlayer_Button13", resourceCulture);
            }
        }
        
        public static string VideoPlayer_Button14 {
            get {
                return ResourceManager.GetString("VideoPlayer_Button14", resourceCulture);
            }
        }
        
        public static string VideoPlayer_Button15 {
            get {
                return ResourceManager.GetString("VideoPlayer_Button15", resourceCulture);
            }
        }
        
        public static string VideoPlayer_Button16 {
            get {
                return ResourceManager.GetString("VideoPlayer_Button16", resourceCulture);
            }
        }
        
        public static string VideoPlayer_Button17 {
            get {
                return ResourceManager.GetString("VideoPlayer_Button17", resourceCulture);
            }
        }
        
        public static string VideoPlayer_Button18 {
            get {
                return ResourceManager.GetString("VideoPlayer_Button18", resourceCulture);
            }
        }
        
        public static string VideoPlayer_Button19 {
            get {
                return ResourceManager.GetString("VideoPlayer_Button19", resourceCulture);
            }
        }
        
        public static string VideoPlayer_Button20 {
            get {
                return ResourceManager.GetString("VideoPlayer_Button20", resourceCulture);
            }
        }
        
        public static string VideoPlayer_Button21 {
            get {
                return ResourceManager.GetString("VideoPlayer_Button21", resourceCulture);
            }
        }
        
        public static string VideoPlayer_Button22 {
            get {
                return ResourceManager.GetString("VideoPlayer_Button22", resourceCulture);
            }
        }
        
        public static string VideoPlayer_Button23 {
            get {
                return ResourceManager.GetString("VideoPlayer_Button23", resourceCulture);
            }
        }
        
        public static string VideoPlayer_Button24 {
            get {
                return ResourceManager.GetString("VideoPlayer_Button24", resourceCulture);
            }
        }
        
        public static string VideoPlayer_Button25 {
            get {
                return ResourceManager.GetString("VideoPlayer_Button25", resourceCulture);
            }
        }
        
        public static string VideoPlayer_ISearch {
            get {
                return ResourceManager.GetString("VideoPlayer_ISearch", resourceCulture);
            }
        }
        
        public static string VideoPlayer_Preset {
            get {
                return ResourceManager.GetString("VideoPlayer_Preset", resourceCulture);
            }
        }
        
        public static string VideoPlayer_Time1 {
            get {
                return ResourceManager.GetString("VideoPlayer_Time1", resourceCulture);
            }
        }
        
        public static string VideoPlayer_Time2 {
            get {
                return ResourceManager.GetString("VideoPlayer_Time2", resourceCulture);
            }
        }
        
        public static string VideoProfileBaseProfileName {
            get {
                return ResourceManager.GetString("VideoProfileBaseProfileName", resourceCulture);
            }
        }
        
        public static string VideoRecordOnMotionDescription {
            get {
                return ResourceManager.GetString("VideoRecordOnMotionDescription", resourceCulture);
            }
        }
        
        public static string VideoRecordOnMotionInfo {
            get {
                return ResourceManager.GetString("VideoRecordOnMotionInfo", resourceCulture);
            }
        }
        
        public static string VideoRecordOnMotionTitle {
            get {
                return ResourceManager.GetString("VideoRecordOnMotionTitle", resourceCulture);
            }
        }
        
        public static string VideoServerConfigPageTCPInput_PortDoubled {
            get {
                return ResourceManager.GetString("VideoServerConfigPageTCPInput_PortDoubled", resourceCulture);
            }
        }
        
        public static string VideoServerFirmwareWithColon {
            get {
                return ResourceManager.GetString("VideoServerFirmwareWithColon", resourceCulture);
            }
        }
        
        public static string VideoSource_Absolute {
            get {
                return ResourceManager.GetString("VideoSource_Absolute", resourceCulture);
            }
        }
        
        public static string VideoSource_AperMultistreamingSecondMaxFPS {
            get {
                return ResourceManager.GetString("VideoSource_AperMultistreamingSecondMaxFPS", resourceCulture);
            }
        }
        
        public static string VideoSource_ApplySettingsTimeWarning {
            get {
                return ResourceManager.GetString("VideoSource_ApplySettingsTimeWarning", resourceCulture);
            }
        }
        
        public static string VideoSource_AudioStreamIndexDoublDesc {
            get {
                return ResourceManager.GetString("VideoSource_AudioStreamIndexDoublDesc", resourceCulture);
            }
        }
        
        public static string VideoSource_AudioStreamIndexDoubleMsg {
            get {
                return ResourceManager.GetString("VideoSource_AudioStreamIndexDoubleMsg", resourceCulture);
            }
        }
        
        public static string VideoSource_BOSCHMultistreaming1080p {
            get {
                return ResourceManager.GetString("VideoSource_BOSCHMultistreaming1080p", resourceCulture);
            }
        }
        
        public static string VideoSource_BOSCHMultistreamingFirstStream {
            get {
                return ResourceManager.GetString("VideoSource_BOSCHMultistreamingFirstStream", resourceCulture);
            }
        }
        
        public static string VideoSource_BOSCHMultistreamingRecordingHD {
            get {
                return ResourceManager.GetString("VideoSource_BOSCHMultistreamingRecordingHD", resourceCulture);
            }
        }
        
        public static string VideoSource_BOSCHMultistreamingSecondStream {
            get {
                return ResourceManager.GetString("VideoSource_BOSCHMultistreamingSecondStream", resourceCulture);
            }
        }
        
        public static string VideoSource_CAPTUREMODE_REBOOT_REQUIRED {
            get {
                return ResourceManager.GetString("VideoSource_CAPTUREMODE_REBOOT_REQUIRED", resourceCulture);
            }
        }
        
        public static string VideoSource_CaptureModeAllowsOnlyOneH264 {
            get {
                return ResourceManager.GetString("VideoSource_CaptureModeAllowsOnlyOneH264", resourceCulture);
            }
        }
        
        public static string VideoSource_CaptureModeResolutionInOnlyOneStream {
            get {
                return ResourceManager.GetString("VideoSource_CaptureModeResolutionInOnlyOneStream", resourceCulture);
            }
        }
        
        public static string VideoSource_ChangeAudioEnabledWarning {
            get {
                return ResourceManager.GetString("VideoSource_ChangeAudioEnabledWarning", resourceCulture);
            }
        }
        
        public static string VideoSource_ChangeCaptureModeWarning {
            get {
                return ResourceManager.GetString("VideoSource_ChangeCaptureModeWarning", resourceCulture);
            }
        }
        
        public static string VideoSource_ChangeCaptureModeWarning2 {
            get {
                return ResourceManager.GetString("VideoSource_ChangeCaptureModeWarning2", resourceCulture);
            }
        }
        
        public static string VideoSource_Config_PrivacyMasking_Activate {
            get {
                return ResourceManager.GetString("VideoSource_Config_PrivacyMasking_Activate", resourceCulture);
            }
        }
        
        public static string VideoSource_Config_PrivacyMasking_AdditionalSettings {
            get {
                return ResourceManager.GetString("VideoSource_Config_PrivacyMasking_AdditionalSettings", resourceCulture);
            }
        }
        
        public static string VideoSource_Config_PrivacyMasking_Balanced {
            get {
                return ResourceManager.GetString("VideoSource_Config_PrivacyMasking_Balanced", resourceCulture);
            }
        }
        
        public static string VideoSource_Config_PrivacyMasking_ClearHistoryDesc {
            get {
                return ResourceManager.GetString("VideoSource_Config_PrivacyMasking_ClearHistoryDesc", resourceCulture);
            }
        }
        
        public static string VideoSource_Config_PrivacyMasking_ClearHistoryMsg {
            get {
                return ResourceManager.GetString("VideoSource_Config_PrivacyMasking_ClearHistoryMsg", resourceCulture);
            }
        }
        
        public static string VideoSource_Config_PrivacyMasking_Coarse {
            get {
                return ResourceManager.GetString("VideoSource_Config_PrivacyMasking_Coarse", resourceCulture);
            }
        }
        
        public static string VideoSource_Config_PrivacyMasking_Delete {
            get {
                return ResourceManager.GetString("VideoSource_Config_PrivacyMasking_Delete", resourceCulture);
            }
        }
        
        public static string VideoSource_Config_PrivacyMasking_DeleteAll {
            get {
                return ResourceManager.GetString("VideoSource_Config_PrivacyMasking_DeleteAll", resourceCulture);
            }
        }
        
        public static string VideoSource_Config_PrivacyMasking_DeleteHistory {
            get {
                return ResourceManager.GetString("VideoSource_Config_PrivacyMasking_DeleteHistory", resourceCulture);
            }
        }
        
        public static string VideoSource_Config_PrivacyMasking_Ellipse {
            get {
                return ResourceManager.GetString("VideoSource_Config_PrivacyMasking_Ellipse", resourceCulture);
            }
        }
        
        public static string VideoSource_Config_PrivacyMasking_Fine {
            get {
                return ResourceManager.GetString("VideoSource_Config_PrivacyMasking_Fine", resourceCulture);
            }
        }
        
        public static string VideoSource_Config_PrivacyMasking_High {
            get {
                return ResourceManager.GetString("VideoSource_Config_PrivacyMasking_High", resourceCulture);
            }
        }
        
        public static string VideoSource_Config_PrivacyMasking_Long {
            get {
                return ResourceManager.GetString("VideoSource_Config_PrivacyMasking_Long", resourceCulture);
            }
        }
        
        public static string VideoSource_Config_PrivacyMasking_Low {
            get {
                return ResourceManager.GetString("VideoSource_Config_PrivacyMasking_Low", resourceCulture);
            }
        }
        
        public static string VideoSource_Config_PrivacyMasking_MaskColor {
            get {
                return ResourceManager.GetString("VideoSource_Config_PrivacyMasking_MaskColor", resourceCulture);
            }
        }
        
        public static string VideoSource_Config_PrivacyMasking_Masking {
            get {
                return ResourceManager.GetString("VideoSource_Config_PrivacyMasking_Masking", resourceCulture);
            }
        }
        
        public static string VideoSource_Config_PrivacyMasking_MaskingDuration {
            get {
                return ResourceManager.GetString("VideoSource_Config_PrivacyMasking_MaskingDuration", resourceCulture);
            }
        }
        
        public static string VideoSource_Config_PrivacyMasking_Middle {
            get {
                return ResourceManager.GetString("VideoSource_Config_PrivacyMasking_Middle", resourceCulture);
            }
        }
        
        public static string VideoSource_Config_PrivacyMasking_MovingObjectsMode {
            get {
                return ResourceManager.GetString("VideoSource_Config_PrivacyMasking_MovingObjectsMode", resourceCulture);
            }
        }
        
        public static string VideoSource_Config_PrivacyMasking_NothingActivated {
            get {
                return ResourceManager.GetString("VideoSource_Config_PrivacyMasking_NothingActivated", resourceCulture);
            }
        }
        
        public static string VideoSource_Config_PrivacyMasking_NotLicensed {
            get {
                return ResourceManager.GetString("VideoSource_Config_PrivacyMasking_NotLicensed", resourceCulture);
            }
        }
        
        public static string VideoSource_Config_PrivacyMasking_OfficeMode {
            get {
                return ResourceManager.GetString("VideoSource_Config_PrivacyMasking_OfficeMode", resourceCulture);
            }
        }
        
        public static string VideoSource_Config_PrivacyMasking_Pixelation {
            get {
                return ResourceManager.GetString("VideoSource_Config_PrivacyMasking_Pixelation", resourceCulture);
            }
        }
        
        public static string VideoSource_Config_PrivacyMasking_Polygon {
            get {
                return ResourceManager.GetString("VideoSource_Config_PrivacyMasking_Polygon", resourceCulture);
            }
        }
        
        public static string VideoSource_Config_PrivacyMasking_Rectangle {
            get {
                return ResourceManager.GetString("VideoSource_Config_PrivacyMasking_Rectangle", resourceCulture);
            }
        }
        
        public static string VideoSource_Config_PrivacyMasking_ReferenceImage {
            get {
                return ResourceManager.GetString("VideoSource_Config_PrivacyMasking_ReferenceImage", resourceCulture);
            }
        }
        
        public static string VideoSource_Config_PrivacyMasking_RegionsInvalid {
            get {
                return ResourceManager.GetString("VideoSource_Config_PrivacyMasking_RegionsInvalid", resourceCulture);
            }
        }
        
        public static string VideoSource_Config_PrivacyMasking_ReloadImage {
            get {
                return ResourceManager.GetString("VideoSource_Config_PrivacyMasking_ReloadImage", resourceCulture);
            }
        }
        
        public static string VideoSource_Config_PrivacyMasking_ScrambledMask {
            get {
                return ResourceManager.GetString("VideoSource_Config_PrivacyMasking_ScrambledMask", resourceCulture);
            }
        }
        
        public static string VideoSource_Config_PrivacyMasking_Scrambling {
            get {
                return ResourceManager.GetString("VideoSource_Config_PrivacyMasking_Scrambling", resourceCulture);
            }
        }
        
        public static string VideoSource_Config_PrivacyMasking_Sensitivity {
            get {
                return ResourceManager.GetString("VideoSource_Config_PrivacyMasking_Sensitivity", resourceCulture);
            }
        }
        
        public static string VideoSource_Config_PrivacyMasking_Short {
            get {
                return ResourceManager.GetString("VideoSource_Config_PrivacyMasking_Short", resourceCulture);
            }
        }
        
        public static string VideoSource_Config_PrivacyMasking_StaticObjects {
            get {
                return ResourceManager.GetString("VideoSource_Config_PrivacyMasking_StaticObjects", resourceCulture);
            }
        }
        
        public static string VideoSource_Config_PrivacyMasking_Transparency {
            get {
                return ResourceManager.GetString("VideoSource_Config_PrivacyMasking_Transparency", resourceCulture);
            }
        }
        
        public static string VideoSource_Config_SecondStreamChangeOnCamera {
            get {
                return ResourceManager.GetString("VideoSource_Config_SecondStreamChangeOnCamera", resourceCulture);
            }
        }
        
        public static string VideoSource_ConfigureOnCamera {
            get {
                return ResourceManager.GetString("VideoSource_ConfigureOnCamera", resourceCulture);
            }
        }
    }
}
