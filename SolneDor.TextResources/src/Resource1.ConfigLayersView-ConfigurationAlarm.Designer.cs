namespace SolneDor.TextResources {
    using System.Diagnostics.CodeAnalysis;
    
    
    public partial class Resource1 {
        
        public static string ConfigLayersView_ConfigModeNameButtons {
            get {
                return ResourceManager.GetString("ConfigLayersView_ConfigModeNameButtons", resourceCulture);
            }
        }
        
        public static string ConfigLayersView_ConfigModeNameCalendar {
            get {
                return ResourceManager.GetString("ConfigLayersView_ConfigModeNameCalendar", resourceCulture);
            }
        }
        
        public static string ConfigLayersView_ConfigModeNameCamera {
            get {
                return ResourceManager.GetString("ConfigLayersView_ConfigModeNameCamera", resourceCulture);
            }
        }
        
        public static string ConfigLayersView_ConfigModeNameEventInterface {
            get {
                return ResourceManager.GetString("ConfigLayersView_ConfigModeNameEventInterface", resourceCulture);
            }
        }
        
        public static string ConfigLayersView_ConfigModeNameGroup {
            get {
                return ResourceManager.GetString("ConfigLayersView_ConfigModeNameGroup", resourceCulture);
            }
        }
        
        public static string ConfigLayersView_ConfigModeNameGuardTours {
            get {
                return ResourceManager.GetString("ConfigLayersView_ConfigModeNameGuardTours", resourceCulture);
            }
        }
        
        public static string ConfigLayersView_ConfigModeNameLayers {
            get {
                return ResourceManager.GetString("ConfigLayersView_ConfigModeNameLayers", resourceCulture);
            }
        }
        
        public static string ConfigLayersView_ConfigModeNameLPRGroup {
            get {
                return ResourceManager.GetString("ConfigLayersView_ConfigModeNameLPRGroup", resourceCulture);
            }
        }
        
        public static string ConfigLayersView_ConfigModeNameMaps {
            get {
                return ResourceManager.GetString("ConfigLayersView_ConfigModeNameMaps", resourceCulture);
            }
        }
        
        public static string ConfigLayersView_ConfigModeNameOtherHardware {
            get {
                return ResourceManager.GetString("ConfigLayersView_ConfigModeNameOtherHardware", resourceCulture);
            }
        }
        
        public static string ConfigLayersView_ConfigModeNameProfile {
            get {
                return ResourceManager.GetString("ConfigLayersView_ConfigModeNameProfile", resourceCulture);
            }
        }
        
        public static string ConfigLayersView_ConfigModeNameSequence {
            get {
                return ResourceManager.GetString("ConfigLayersView_ConfigModeNameSequence", resourceCulture);
            }
        }
        
        public static string ConfigLayersView_ConfigModeNameServer {
            get {
                return ResourceManager.GetString("ConfigLayersView_ConfigModeNameServer", resourceCulture);
            }
        }
        
        public static string ConfigLayersView_ConfigModeNameSystem {
            get {
                return ResourceManager.GetString("ConfigLayersView_ConfigModeNameSystem", resourceCulture);
            }
        }
        
        public static string ConfigLayersView_ConfigModeNameTime {
            get {
                return ResourceManager.GetString("ConfigLayersView_ConfigModeNameTime", resourceCulture);
            }
        }
        
        public static string ConfigLayersView_ConfigModeNameTriggers {
            get {
                return ResourceManager.GetString("ConfigLayersView_ConfigModeNameTriggers", resourceCulture);
            }
        }
        
        public static string ConfigLayersView_ConfigModeNameUser {
            get {
                return ResourceManager.GetString("ConfigLayersView_ConfigModeNameUser", resourceCulture);
            }
        }
        
        public static string ConfigLayersView_ConfigModeNameVideowall {
            get {
                return ResourceManager.GetString("ConfigLayersView_ConfigModeNameVideowall", resourceCulture);
            }
        }
        
        public static string ConfigLayersView_ConfigModeNameWebsites {
            get {
                return ResourceManager.GetString("ConfigLayersView_ConfigModeNameWebsites", resourceCulture);
            }
        }
        
        public static string ConfigLayersView_OpenInNewWindow {
            get {
                return ResourceManager.GetString("ConfigLayersView_OpenInNewWindow", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_CannotInitExcelWriter {
            get {
                return ResourceManager.GetString("ConfigSettingExport_CannotInitExcelWriter", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_CompletTimeLimit {
            get {
                return ResourceManager.GetString("ConfigSettingExport_CompletTimeLimit", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_CreateWorksheet {
            get {
                return ResourceManager.GetString("ConfigSettingExport_CreateWorksheet", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_EmptyFieldStringDefault {
            get {
                return ResourceManager.GetString("ConfigSettingExport_EmptyFieldStringDefault", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_EntitiyAgentIsNull {
            get {
                return ResourceManager.GetString("ConfigSettingExport_EntitiyAgentIsNull", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_ErrorNoInstallationID {
            get {
                return ResourceManager.GetString("ConfigSettingExport_ErrorNoInstallationID", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_FileNameWithColon {
            get {
                return ResourceManager.GetString("ConfigSettingExport_FileNameWithColon", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Finished {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Finished", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_ActivatedRecordingType {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_ActivatedRecordingType", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_ActiveServer {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_ActiveServer", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_ActiveSource {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_ActiveSource", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_AdditionalRecording {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_AdditionalRecording", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_AlertRecording {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_AlertRecording", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_AspectRatio {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_AspectRatio", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_Bandwidth {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_Bandwidth", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_Camera_Id {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_Camera_Id", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_CameraSideMotionDetection {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_CameraSideMotionDetection", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_Classification {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_Classification", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_ClientAction {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_ClientAction", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_Codec {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_Codec", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_Compression {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_Compression", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_Condition {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_Condition", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_DM {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_DM", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_EdgeStorageTriggered {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_EdgeStorageTriggered", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_EndAction {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_EndAction", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_Entity {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_Entity", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_Firmware {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_Firmware", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_Fps {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_Fps", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_Group {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_Group", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_IO {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_IO", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_IpAdresse {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_IpAdresse", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_IsAdminYesNo {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_IsAdminYesNo", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_Name {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_Name", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_Nr {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_Nr", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_Passwd {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_Passwd", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_PathInTree {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_PathInTree", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_Period {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_Period", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_Prio {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_Prio", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_Profile {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_Profile", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_Quality {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_Quality", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_RecordingType {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_RecordingType", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_Resolution {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_Resolution", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_RingBufferSize {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_RingBufferSize", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_ServerAction {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_ServerAction", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_ServerActionDevice {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_ServerActionDevice", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_ServiceSideMotionDetection {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_ServiceSideMotionDetection", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_StandardRecording {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_StandardRecording", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_StartAction {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_StartAction", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_Stream {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_Stream", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_StreamingMode {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_StreamingMode", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_Type {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_Type", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_UserName {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_UserName", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_UserRights {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_UserRights", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_UserType {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_UserType", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_Validity {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_Validity", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_VaModule {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_VaModule", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_VideoServerDescription {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_VideoServerDescription", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_Header_VideoSourceDescription {
            get {
                return ResourceManager.GetString("ConfigSettingExport_Header_VideoSourceDescription", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_HostNameNotSet {
            get {
                return ResourceManager.GetString("ConfigSettingExport_HostNameNotSet", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_NotSuccessful {
            get {
                return ResourceManager.GetString("ConfigSettingExport_NotSuccessful", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_OpenHostConnection {
            get {
                return ResourceManager.GetString("ConfigSettingExport_OpenHostConnection", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_OutputFilenameNotSet {
            get {
                return ResourceManager.GetString("ConfigSettingExport_OutputFilenameNotSet", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_OutputFolderDoesNotExist {
            get {
                return ResourceManager.GetString("ConfigSettingExport_OutputFolderDoesNotExist", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_OutputFolderNotSet {
            get {
                return ResourceManager.GetString("ConfigSettingExport_OutputFolderNotSet", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_OutputPathWithColon {
            get {
                return ResourceManager.GetString("ConfigSettingExport_OutputPathWithColon", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_PortNumberNotValid {
            get {
                return ResourceManager.GetString("ConfigSettingExport_PortNumberNotValid", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_SaveTheExcelFile {
            get {
                return ResourceManager.GetString("ConfigSettingExport_SaveTheExcelFile", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_SectionNameAlertScenario {
            get {
                return ResourceManager.GetString("ConfigSettingExport_SectionNameAlertScenario", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_SectionNameCamera {
            get {
                return ResourceManager.GetString("ConfigSettingExport_SectionNameCamera", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_SectionNameGroups {
            get {
                return ResourceManager.GetString("ConfigSettingExport_SectionNameGroups", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_SectionNameUser {
            get {
                return ResourceManager.GetString("ConfigSettingExport_SectionNameUser", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_SelectAtLeastOneExportOption {
            get {
                return ResourceManager.GetString("ConfigSettingExport_SelectAtLeastOneExportOption", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_StartExcelOutput {
            get {
                return ResourceManager.GetString("ConfigSettingExport_StartExcelOutput", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_UserHasNoAdminRights {
            get {
                return ResourceManager.GetString("ConfigSettingExport_UserHasNoAdminRights", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_WriteAlertScenarioSettings {
            get {
                return ResourceManager.GetString("ConfigSettingExport_WriteAlertScenarioSettings", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_WriteCameraSettings {
            get {
                return ResourceManager.GetString("ConfigSettingExport_WriteCameraSettings", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_WriteGroupSettings {
            get {
                return ResourceManager.GetString("ConfigSettingExport_WriteGroupSettings", resourceCulture);
            }
        }
        
        public static string ConfigSettingExport_WriteUserSettings {
            get {
                return ResourceManager.GetString("ConfigSettingExport_WriteUserSettings", resourceCulture);
            }
        }
        
        public static string ConfigTreeView_Search_Colon {
            get {
                return ResourceManager.GetString("ConfigTreeView_Search_Colon", resourceCulture);
            }
        }
        
        public static string Configuration_AccessControl_AreaName {
            get {
                return ResourceManager.GetString("Configuration_AccessControl_AreaName", resourceCulture);
            }
        }
        
        public static string Configuration_AccessControl_DeviceName {
            get {
                return ResourceManager.GetString("Configuration_AccessControl_DeviceName", resourceCulture);
            }
        }
        
        public static string Configuration_AdminRights_Alarms {
            get {
                return ResourceManager.GetString("Configuration_AdminRights_Alarms", resourceCulture);
            }
        }
        
        public static string Configuration_AdminRights_Buttons {
            get {
                return ResourceManager.GetString("Configuration_AdminRights_Buttons", resourceCulture);
            }
        }
        
        public static string Configuration_AdminRights_Cameras {
            get {
                return ResourceManager.GetString("Configuration_AdminRights_Cameras", resourceCulture);
            }
        }
        
        public static string Configuration_AdminRights_CompanyCalendar {
            get {
                return ResourceManager.GetString("Configuration_AdminRights_CompanyCalendar", resourceCulture);
            }
        }
        
        public static string Configuration_AdminRights_CreateDelete {
            get {
                return ResourceManager.GetString("Configuration_AdminRights_CreateDelete", resourceCulture);
            }
        }
        
        public static string Configuration_AdminRights_Edit {
            get {
                return ResourceManager.GetString("Configuration_AdminRights_Edit", resourceCulture);
            }
        }
        
        public static string Configuration_AdminRights_EventInterface {
            get {
                return ResourceManager.GetString("Configuration_AdminRights_EventInterface", resourceCulture);
            }
        }
        
        public static string Configuration_AdminRights_Layers {
            get {
                return ResourceManager.GetString("Configuration_AdminRights_Layers", resourceCulture);
            }
        }
        
        public static string Configuration_AdminRights_LPR {
            get {
                return ResourceManager.GetString("Configuration_AdminRights_LPR", resourceCulture);
            }
        }
        
        public static string Configuration_AdminRights_Maps {
            get {
                return ResourceManager.GetString("Configuration_AdminRights_Maps", resourceCulture);
            }
        }
        
        public static string Configuration_AdminRights_OtherHardware {
            get {
                return ResourceManager.GetString("Configuration_AdminRights_OtherHardware", resourceCulture);
            }
        }
        
        public static string Configuration_AdminRights_Patrols {
            get {
                return ResourceManager.GetString("Configuration_AdminRights_Patrols", resourceCulture);
            }
        }
        
        public static string Configuration_AdminRights_Sequences {
            get {
                return ResourceManager.GetString("Configuration_AdminRights_Sequences", resourceCulture);
            }
        }
        
        public static string Configuration_AdminRights_Server {
            get {
                return ResourceManager.GetString("Configuration_AdminRights_Server", resourceCulture);
            }
        }
        
        public static string Configuration_AdminRights_System {
            get {
                return ResourceManager.GetString("Configuration_AdminRights_System", resourceCulture);
            }
        }
        
        public static string Configuration_AdminRights_TimeManagement {
            get {
                return ResourceManager.GetString("Configuration_AdminRights_TimeManagement", resourceCulture);
            }
        }
        
        public static string Configuration_AdminRights_Triggers {
            get {
                return ResourceManager.GetString("Configuration_AdminRights_Triggers", resourceCulture);
            }
        }
        
        public static string Configuration_AdminRights_Users {
            get {
                return ResourceManager.GetString("Configuration_AdminRights_Users", resourceCulture);
            }
        }
        
        public static string Configuration_AdminRights_VideoWalls {
            get {
                return ResourceManager.GetString("Configuration_AdminRights_VideoWalls", resourceCulture);
            }
        }
        
        public static string Configuration_AdminRights_View {
            get {
                return ResourceManager.GetString("Configuration_AdminRights_View", resourceCulture);
            }
        }
        
        public static string Configuration_AdminRights_Websites {
            get {
                return ResourceManager.GetString("Configuration_AdminRights_Websites", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_0 {
            get {
                return ResourceManager.GetString("Configuration_Alarm_0", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_1 {
            get {
                return ResourceManager.GetString("Configuration_Alarm_1", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_2 {
            get {
                return ResourceManager.GetString("Configuration_Alarm_2", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_3 {
            get {
                return ResourceManager.GetString("Configuration_Alarm_3", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_Activated {
            get {
                return ResourceManager.GetString("Configuration_Alarm_Activated", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_AlarmCamera {
            get {
                return ResourceManager.GetString("Configuration_Alarm_AlarmCamera", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_AlarmFPS {
            get {
                return ResourceManager.GetString("Configuration_Alarm_AlarmFPS", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_AlarmsMustBeActivatedBeforeConfirming {
            get {
                return ResourceManager.GetString("Configuration_Alarm_AlarmsMustBeActivatedBeforeConfirming", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_CamerasAndLayers {
            get {
                return ResourceManager.GetString("Configuration_Alarm_CamerasAndLayers", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_Colors {
            get {
                return ResourceManager.GetString("Configuration_Alarm_Colors", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_ComplexMode {
            get {
                return ResourceManager.GetString("Configuration_Alarm_ComplexMode", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_ComplexMode_Confirmation {
            get {
                return ResourceManager.GetString("Configuration_Alarm_ComplexMode_Confirmation", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_ComplexMode_Delta {
            get {
                return ResourceManager.GetString("Configuration_Alarm_ComplexMode_Delta", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_ComplexMode_GroupTriggers1 {
            get {
                return ResourceManager.GetString("Configuration_Alarm_ComplexMode_GroupTriggers1", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_ComplexMode_GroupTriggers2 {
            get {
                return ResourceManager.GetString("Configuration_Alarm_ComplexMode_GroupTriggers2", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_ComplexMode_GroupTriggers3 {
            get {
                return ResourceManager.GetString("Configuration_Alarm_ComplexMode_GroupTriggers3", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_ComplexMode_InitTriggers {
            get {
                return ResourceManager.GetString("Configuration_Alarm_ComplexMode_InitTriggers", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_Description {
            get {
                return ResourceManager.GetString("Configuration_Alarm_Description", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_DetailedAlarmView {
            get {
                return ResourceManager.GetString("Configuration_Alarm_DetailedAlarmView", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_DoNotRestoreUI {
            get {
                return ResourceManager.GetString("Configuration_Alarm_DoNotRestoreUI", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_Duration {
            get {
                return ResourceManager.GetString("Configuration_Alarm_Duration", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_EMailFormat {
            get {
                return ResourceManager.GetString("Configuration_Alarm_EMailFormat", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_EMailFormat_Sequence {
            get {
                return ResourceManager.GetString("Configuration_Alarm_EMailFormat_Sequence", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_EMailFormat_Video {
            get {
                return ResourceManager.GetString("Configuration_Alarm_EMailFormat_Video", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_EMailFTP {
            get {
                return ResourceManager.GetString("Configuration_Alarm_EMailFTP", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_EMailVideoSources {
            get {
                return ResourceManager.GetString("Configuration_Alarm_EMailVideoSources", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_End {
            get {
                return ResourceManager.GetString("Configuration_Alarm_End", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_EndActions {
            get {
                return ResourceManager.GetString("Configuration_Alarm_EndActions", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_EndButtons {
            get {
                return ResourceManager.GetString("Configuration_Alarm_EndButtons", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_EndButtonTriggers {
            get {
                return ResourceManager.GetString("Configuration_Alarm_EndButtonTriggers", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_EndEMails {
            get {
                return ResourceManager.GetString("Configuration_Alarm_EndEMails", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_EndTriggers {
            get {
                return ResourceManager.GetString("Configuration_Alarm_EndTriggers", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_EndWithServer {
            get {
                return ResourceManager.GetString("Configuration_Alarm_EndWithServer", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_FTPUploadFormat {
            get {
                return ResourceManager.GetString("Configuration_Alarm_FTPUploadFormat", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_FTPUploadFormat_Sequence {
            get {
                return ResourceManager.GetString("Configuration_Alarm_FTPUploadFormat_Sequence", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_FTPUploadFormat_Video {
            get {
                return ResourceManager.GetString("Configuration_Alarm_FTPUploadFormat_Video", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_FTPUploadVideoSources {
            get {
                return ResourceManager.GetString("Configuration_Alarm_FTPUploadVideoSources", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_Message {
            get {
                return ResourceManager.GetString("Configuration_Alarm_Message", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_Name {
            get {
                return ResourceManager.GetString("Configuration_Alarm_Name", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_OnlyRemoveWhenEndedAndConfirmed {
            get {
                return ResourceManager.GetString("Configuration_Alarm_OnlyRemoveWhenEndedAndConfirmed", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_Persons {
            get {
                return ResourceManager.GetString("Configuration_Alarm_Persons", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_PopupMessage {
            get {
                return ResourceManager.GetString("Configuration_Alarm_PopupMessage", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_PreAlarm {
            get {
                return ResourceManager.GetString("Configuration_Alarm_PreAlarm", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_Priority {
            get {
                return ResourceManager.GetString("Configuration_Alarm_Priority", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_PriorityHigh {
            get {
                return ResourceManager.GetString("Configuration_Alarm_PriorityHigh", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_PriorityHigh_Confirm {
            get {
                return ResourceManager.GetString("Configuration_Alarm_PriorityHigh_Confirm", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_PriorityLow {
            get {
                return ResourceManager.GetString("Configuration_Alarm_PriorityLow", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_PriorityLow_NoConfirm {
            get {
                return ResourceManager.GetString("Configuration_Alarm_PriorityLow_NoConfirm", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_PriorityLow_Settings {
            get {
                return ResourceManager.GetString("Configuration_Alarm_PriorityLow_Settings", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_PriorityMediumAndHigh_Settings {
            get {
                return ResourceManager.GetString("Configuration_Alarm_PriorityMediumAndHigh_Settings", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_Profiles {
            get {
                return ResourceManager.GetString("Configuration_Alarm_Profiles", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_Program {
            get {
                return ResourceManager.GetString("Configuration_Alarm_Program", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_ProgramArgs {
            get {
                return ResourceManager.GetString("Configuration_Alarm_ProgramArgs", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_Server {
            get {
                return ResourceManager.GetString("Configuration_Alarm_Server", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_Settings {
            get {
                return ResourceManager.GetString("Configuration_Alarm_Settings", resourceCulture);
            }
        }
        
        public static string Configuration_Alarm_SoundActivate {
            get {
                return ResourceManager.GetString("Configuration_Alarm_SoundActivate", resourceCulture);
            }
        }
    }
}
