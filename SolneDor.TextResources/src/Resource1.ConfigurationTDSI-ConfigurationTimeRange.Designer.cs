namespace SolneDor.TextResources {
    public partial class Resource1 {
        
        public static string Configuration_TDSI_Rule_NoEvents {
            get {
                return ResourceManager.GetString("Configuration_TDSI_Rule_NoEvents", resourceCulture);
            }
        }
        
        public static string Configuration_TDSI_Rules {
            get {
                return ResourceManager.GetString("Configuration_TDSI_Rules", resourceCulture);
            }
        }
        
        public static string Configuration_TDSI_Text1 {
            get {
                return ResourceManager.GetString("Configuration_TDSI_Text1", resourceCulture);
            }
        }
        
        public static string Configuration_TDSI_Text2 {
            get {
                return ResourceManager.GetString("Configuration_TDSI_Text2", resourceCulture);
            }
        }
        
        public static string Configuration_TDSI_Text3 {
            get {
                return ResourceManager.GetString("Configuration_TDSI_Text3", resourceCulture);
            }
        }
        
        public static string Configuration_TDSI_Text4 {
            get {
                return ResourceManager.GetString("Configuration_TDSI_Text4", resourceCulture);
            }
        }
        
        public static string Configuration_Transmissiontype {
            get {
                return ResourceManager.GetString("Configuration_Transmissiontype", resourceCulture);
            }
        }
        
        public static string Configuration_Undefined {
            get {
                return ResourceManager.GetString("Configuration_Undefined", resourceCulture);
            }
        }
        
        public static string Configuration_User_Activated {
            get {
                return ResourceManager.GetString("Configuration_User_Activated", resourceCulture);
            }
        }
        
        public static string Configuration_User_AdminRights {
            get {
                return ResourceManager.GetString("Configuration_User_AdminRights", resourceCulture);
            }
        }
        
        public static string Configuration_User_AllowChange {
            get {
                return ResourceManager.GetString("Configuration_User_AllowChange", resourceCulture);
            }
        }
        
        public static string Configuration_User_AllowCurrentDay {
            get {
                return ResourceManager.GetString("Configuration_User_AllowCurrentDay", resourceCulture);
            }
        }
        
        public static string Configuration_User_AllowCurrentDayTooltip {
            get {
                return ResourceManager.GetString("Configuration_User_AllowCurrentDayTooltip", resourceCulture);
            }
        }
        
        public static string Configuration_User_ArchiveRestrictionTime {
            get {
                return ResourceManager.GetString("Configuration_User_ArchiveRestrictionTime", resourceCulture);
            }
        }
        
        public static string Configuration_User_ArchiveRestrictionTime_Minutes {
            get {
                return ResourceManager.GetString("Configuration_User_ArchiveRestrictionTime_Minutes", resourceCulture);
            }
        }
        
        public static string Configuration_User_ChangePassword {
            get {
                return ResourceManager.GetString("Configuration_User_ChangePassword", resourceCulture);
            }
        }
        
        public static string Configuration_User_Description {
            get {
                return ResourceManager.GetString("Configuration_User_Description", resourceCulture);
            }
        }
        
        public static string Configuration_User_EnableStaticURLAccess {
            get {
                return ResourceManager.GetString("Configuration_User_EnableStaticURLAccess", resourceCulture);
            }
        }
        
        public static string Configuration_User_ExpireTime {
            get {
                return ResourceManager.GetString("Configuration_User_ExpireTime", resourceCulture);
            }
        }
        
        public static string Configuration_User_ExpireTime_Days {
            get {
                return ResourceManager.GetString("Configuration_User_ExpireTime_Days", resourceCulture);
            }
        }
        
        public static string Configuration_User_ExtendForNonOperatingDays {
            get {
                return ResourceManager.GetString("Configuration_User_ExtendForNonOperatingDays", resourceCulture);
            }
        }
        
        public static string Configuration_User_ExtendForNonOperatingDaysTooltip {
            get {
                return ResourceManager.GetString("Configuration_User_ExtendForNonOperatingDaysTooltip", resourceCulture);
            }
        }
        
        public static string Configuration_User_ForceChange {
            get {
                return ResourceManager.GetString("Configuration_User_ForceChange", resourceCulture);
            }
        }
        
        public static string Configuration_User_Groups {
            get {
                return ResourceManager.GetString("Configuration_User_Groups", resourceCulture);
            }
        }
        
        public static string Configuration_User_LastChange {
            get {
                return ResourceManager.GetString("Configuration_User_LastChange", resourceCulture);
            }
        }
        
        public static string Configuration_User_ManualRecording {
            get {
                return ResourceManager.GetString("Configuration_User_ManualRecording", resourceCulture);
            }
        }
        
        public static string Configuration_User_MiscOptions {
            get {
                return ResourceManager.GetString("Configuration_User_MiscOptions", resourceCulture);
            }
        }
        
        public static string Configuration_User_Name {
            get {
                return ResourceManager.GetString("Configuration_User_Name", resourceCulture);
            }
        }
        
        public static string Configuration_User_NewPassword {
            get {
                return ResourceManager.GetString("Configuration_User_NewPassword", resourceCulture);
            }
        }
        
        public static string Configuration_User_NewPassword_Repeat {
            get {
                return ResourceManager.GetString("Configuration_User_NewPassword_Repeat", resourceCulture);
            }
        }
        
        public static string Configuration_User_NewPassword2 {
            get {
                return ResourceManager.GetString("Configuration_User_NewPassword2", resourceCulture);
            }
        }
        
        public static string Configuration_User_NewPassword2_Repeat {
            get {
                return ResourceManager.GetString("Configuration_User_NewPassword2_Repeat", resourceCulture);
            }
        }
        
        public static string Configuration_User_Password {
            get {
                return ResourceManager.GetString("Configuration_User_Password", resourceCulture);
            }
        }
        
        public static string Configuration_User_Reasonable_PasswordChange {
            get {
                return ResourceManager.GetString("Configuration_User_Reasonable_PasswordChange", resourceCulture);
            }
        }
        
        public static string Configuration_User_RestrictionOperatingHours {
            get {
                return ResourceManager.GetString("Configuration_User_RestrictionOperatingHours", resourceCulture);
            }
        }
        
        public static string Configuration_User_RestrictionOperatingHoursTooltip {
            get {
                return ResourceManager.GetString("Configuration_User_RestrictionOperatingHoursTooltip", resourceCulture);
            }
        }
        
        public static string Configuration_User_RightOptions {
            get {
                return ResourceManager.GetString("Configuration_User_RightOptions", resourceCulture);
            }
        }
        
        public static string Configuration_User_Rights_Hint {
            get {
                return ResourceManager.GetString("Configuration_User_Rights_Hint", resourceCulture);
            }
        }
        
        public static string Configuration_User_UsePassword2 {
            get {
                return ResourceManager.GetString("Configuration_User_UsePassword2", resourceCulture);
            }
        }
        
        public static string Configuration_User_UserRights {
            get {
                return ResourceManager.GetString("Configuration_User_UserRights", resourceCulture);
            }
        }
        
        public static string Configuration_User_UseSecurePassword {
            get {
                return ResourceManager.GetString("Configuration_User_UseSecurePassword", resourceCulture);
            }
        }
        
        public static string Configuration_UserRights_ButtonUse {
            get {
                return ResourceManager.GetString("Configuration_UserRights_ButtonUse", resourceCulture);
            }
        }
        
        public static string Configuration_UserRights_CameraExportAVI {
            get {
                return ResourceManager.GetString("Configuration_UserRights_CameraExportAVI", resourceCulture);
            }
        }
        
        public static string Configuration_UserRights_CameraExportSolneDorToClient {
            get {
                return ResourceManager.GetString("Configuration_UserRights_CameraExportSolneDorToClient", resourceCulture);
            }
        }
        
        public static string Configuration_UserRights_CameraExportSolneDorToServer {
            get {
                return ResourceManager.GetString("Configuration_UserRights_CameraExportSolneDorToServer", resourceCulture);
            }
        }
        
        public static string Configuration_UserRights_CameraLive {
            get {
                return ResourceManager.GetString("Configuration_UserRights_CameraLive", resourceCulture);
            }
        }
        
        public static string Configuration_UserRights_CameraPreset {
            get {
                return ResourceManager.GetString("Configuration_UserRights_CameraPreset", resourceCulture);
            }
        }
        
        public static string Configuration_UserRights_CameraPresetCreate {
            get {
                return ResourceManager.GetString("Configuration_UserRights_CameraPresetCreate", resourceCulture);
            }
        }
        
        public static string Configuration_UserRights_CameraPTZ {
            get {
                return ResourceManager.GetString("Configuration_UserRights_CameraPTZ", resourceCulture);
            }
        }
        
        public static string Configuration_UserRights_CameraPTZPriority {
            get {
                return ResourceManager.GetString("Configuration_UserRights_CameraPTZPriority", resourceCulture);
            }
        }
        
        public static string Configuration_UserRights_CameraRecorded {
            get {
                return ResourceManager.GetString("Configuration_UserRights_CameraRecorded", resourceCulture);
            }
        }
        
        public static string Configuration_UserRights_CameraRecordedDelete {
            get {
                return ResourceManager.GetString("Configuration_UserRights_CameraRecordedDelete", resourceCulture);
            }
        }
        
        public static string Configuration_UserRights_CameraWriteProtection {
            get {
                return ResourceManager.GetString("Configuration_UserRights_CameraWriteProtection", resourceCulture);
            }
        }
        
        public static string Configuration_UserRights_EditReportTemplates {
            get {
                return ResourceManager.GetString("Configuration_UserRights_EditReportTemplates", resourceCulture);
            }
        }
        
        public static string Configuration_UserRights_IntrusionDetection {
            get {
                return ResourceManager.GetString("Configuration_UserRights_IntrusionDetection", resourceCulture);
            }
        }
        
        public static string Configuration_UserRights_LayerUse {
            get {
                return ResourceManager.GetString("Configuration_UserRights_LayerUse", resourceCulture);
            }
        }
        
        public static string Configuration_UserRights_LPGroupChange {
            get {
                return ResourceManager.GetString("Configuration_UserRights_LPGroupChange", resourceCulture);
            }
        }
        
        public static string Configuration_UserRights_LPGroupUse {
            get {
                return ResourceManager.GetString("Configuration_UserRights_LPGroupUse", resourceCulture);
            }
        }
        
        public static string Configuration_UserRights_MapUse {
            get {
                return ResourceManager.GetString("Configuration_UserRights_MapUse", resourceCulture);
            }
        }
        
        public static string Configuration_UserRights_MpegAudio {
            get {
                return ResourceManager.GetString("Configuration_UserRights_MpegAudio", resourceCulture);
            }
        }
        
        public static string Configuration_UserRights_PrivacyZones {
            get {
                return ResourceManager.GetString("Configuration_UserRights_PrivacyZones", resourceCulture);
            }
        }
        
        public static string Configuration_UserRights_NorneLia {
            get {
                return ResourceManager.GetString("Configuration_UserRights_NorneLia", resourceCulture);
            }
        }
        
        public static string Configuration_UserRights_ReferenceImageCreate {
            get {
                return ResourceManager.GetString("Configuration_UserRights_ReferenceImageCreate", resourceCulture);
            }
        }
        
        public static string Configuration_UserRights_ReportMode {
            get {
                return ResourceManager.GetString("Configuration_UserRights_ReportMode", resourceCulture);
            }
        }
        
        public static string Configuration_UserRights_Restriction {
            get {
                return ResourceManager.GetString("Configuration_UserRights_Restriction", resourceCulture);
            }
        }
        
        public static string Configuration_UserRights_Sharing {
            get {
                return ResourceManager.GetString("Configuration_UserRights_Sharing", resourceCulture);
            }
        }
        
        public static string Configuration_UserRights_Supervisor {
            get {
                return ResourceManager.GetString("Configuration_UserRights_Supervisor", resourceCulture);
            }
        }
        
        public static string Configuration_UserRights_TriggerUse {
            get {
                return ResourceManager.GetString("Configuration_UserRights_TriggerUse", resourceCulture);
            }
        }
        
        public static string Configuration_UserRights_ViewEventInterface {
            get {
                return ResourceManager.GetString("Configuration_UserRights_ViewEventInterface", resourceCulture);
            }
        }
        
        public static string Configuration_VCam {
            get {
                return ResourceManager.GetString("Configuration_VCam", resourceCulture);
            }
        }
        
        public static string Configuration_VCamEnable {
            get {
                return ResourceManager.GetString("Configuration_VCamEnable", resourceCulture);
            }
        }
        
        public static string Configuration_VCamEnableTooltip {
            get {
                return ResourceManager.GetString("Configuration_VCamEnableTooltip", resourceCulture);
            }
        }
        
        public static string Configuration_VCamJumpToNextResolution {
            get {
                return ResourceManager.GetString("Configuration_VCamJumpToNextResolution", resourceCulture);
            }
        }
        
        public static string Configuration_VCamParamter {
            get {
                return ResourceManager.GetString("Configuration_VCamParamter", resourceCulture);
            }
        }
        
        public static string Configuration_VCamReloadImage {
            get {
                return ResourceManager.GetString("Configuration_VCamReloadImage", resourceCulture);
            }
        }
        
        public static string Configuration_Video_UpdateTimebasedRecordingWarningDescription {
            get {
                return ResourceManager.GetString("Configuration_Video_UpdateTimebasedRecordingWarningDescription", resourceCulture);
            }
        }
        
        public static string Configuration_Video_UpdateTimebasedRecordingWarningMessage {
            get {
                return ResourceManager.GetString("Configuration_Video_UpdateTimebasedRecordingWarningMessage", resourceCulture);
            }
        }
        
        public static string Configuration_VideoClassifications_Add {
            get {
                return ResourceManager.GetString("Configuration_VideoClassifications_Add", resourceCulture);
            }
        }
        
        public static string Configuration_VideoClassifications_AddMessage {
            get {
                return ResourceManager.GetString("Configuration_VideoClassifications_AddMessage", resourceCulture);
            }
        }
        
        public static string Configuration_VideoClassifications_DefaultSecondStream {
            get {
                return ResourceManager.GetString("Configuration_VideoClassifications_DefaultSecondStream", resourceCulture);
            }
        }
        
        public static string Configuration_VideoClassifications_Delete {
            get {
                return ResourceManager.GetString("Configuration_VideoClassifications_Delete", resourceCulture);
            }
        }
        
        public static string Configuration_VideoClassifications_DeleteFlag {
            get {
                return ResourceManager.GetString("Configuration_VideoClassifications_DeleteFlag", resourceCulture);
            }
        }
        
        public static string Configuration_VideoClassifications_Name {
            get {
                return ResourceManager.GetString("Configuration_VideoClassifications_Name", resourceCulture);
            }
        }
        
        public static string Configuration_VideoClassifications_Rename {
            get {
                return ResourceManager.GetString("Configuration_VideoClassifications_Rename", resourceCulture);
            }
        }
        
        public static string Configuration_VideoClassifications_RenameMessage {
            get {
                return ResourceManager.GetString("Configuration_VideoClassifications_RenameMessage", resourceCulture);
            }
        }
        
        public static string Configuration_VideoServer {
            get {
                return ResourceManager.GetString("Configuration_VideoServer", resourceCulture);
            }
        }
        
        public static string Configuration_VideoSource {
            get {
                return ResourceManager.GetString("Configuration_VideoSource", resourceCulture);
            }
        }
        
        public static string Configuration_VideoSource_Manipulation {
            get {
                return ResourceManager.GetString("Configuration_VideoSource_Manipulation", resourceCulture);
            }
        }
        
        public static string Configuration_VideoSource_SystemMessageWhenLastFullImageIsTooOld {
            get {
                return ResourceManager.GetString("Configuration_VideoSource_SystemMessageWhenLastFullImageIsTooOld", resourceCulture);
            }
        }
        
        public static string Configuration_VideoStream {
            get {
                return ResourceManager.GetString("Configuration_VideoStream", resourceCulture);
            }
        }
        
        public static string Configuration_VideoStreams {
            get {
                return ResourceManager.GetString("Configuration_VideoStreams", resourceCulture);
            }
        }
        
        public static string Configuration_WebApi_ExternalAccessUrl {
            get {
                return ResourceManager.GetString("Configuration_WebApi_ExternalAccessUrl", resourceCulture);
            }
        }
        
        public static string Configuration_WebPlayerStreamer_AddressAndPort {
            get {
                return ResourceManager.GetString("Configuration_WebPlayerStreamer_AddressAndPort", resourceCulture);
            }
        }
        
        public static string Configuration_WebPlayerStreamer_DeviceManager {
            get {
                return ResourceManager.GetString("Configuration_WebPlayerStreamer_DeviceManager", resourceCulture);
            }
        }
        
        public static string ConfigurationAdvancedMapCoordinateX {
            get {
                return ResourceManager.GetString("ConfigurationAdvancedMapCoordinateX", resourceCulture);
            }
        }
        
        public static string ConfigurationAdvancedMapCoordinateY {
            get {
                return ResourceManager.GetString("ConfigurationAdvancedMapCoordinateY", resourceCulture);
            }
        }
        
        public static string ConfigurationAdvancedMapScale {
            get {
                return ResourceManager.GetString("ConfigurationAdvancedMapScale", resourceCulture);
            }
        }
        
        public static string ConfigurationAdvancedMapUrl {
            get {
                return ResourceManager.GetString("ConfigurationAdvancedMapUrl", resourceCulture);
            }
        }
        
        public static string ConfigurationBranchLockedDescription {
            get {
                return ResourceManager.GetString("ConfigurationBranchLockedDescription", resourceCulture);
            }
        }
        
        public static string ConfigurationBranchLockedMessage {
            get {
                return ResourceManager.GetString("ConfigurationBranchLockedMessage", resourceCulture);
            }
        }
        
        public static string ConfigurationBranchLockedMessageMulti {
            get {
                return ResourceManager.GetString("ConfigurationBranchLockedMessageMulti", resourceCulture);
            }
        }
        
        public static string ConfigurationContentHeader {
            get {
                return ResourceManager.GetString("ConfigurationContentHeader", resourceCulture);
            }
        }
        
        public static string ConfigurationCSMNotAvailableDescription {
            get {
                return ResourceManager.GetString("ConfigurationCSMNotAvailableDescription", resourceCulture);
            }
        }
        
        public static string ConfigurationCSMNotAvailableMessage {
            get {
                return ResourceManager.GetString("ConfigurationCSMNotAvailableMessage", resourceCulture);
            }
        }
        
        public static string ConfigurationDeleteDevice {
            get {
                return ResourceManager.GetString("ConfigurationDeleteDevice", resourceCulture);
            }
        }
        
        public static string ConfigurationDeleteGenericEventTriggerWarning {
            get {
                return ResourceManager.GetString("ConfigurationDeleteGenericEventTriggerWarning", resourceCulture);
            }
        }
        
        public static string ConfigurationExportRecordings {
            get {
                return ResourceManager.GetString("ConfigurationExportRecordings", resourceCulture);
            }
        }
        
        public static string ConfigurationExportSectionNameAlarmscenarios {
            get {
                return ResourceManager.GetString("ConfigurationExportSectionNameAlarmscenarios", resourceCulture);
            }
        }
        
        public static string ConfigurationExportSectionNameCamera {
            get {
                return ResourceManager.GetString("ConfigurationExportSectionNameCamera", resourceCulture);
            }
        }
        
        public static string ConfigurationExportSectionNameGroups {
            get {
                return ResourceManager.GetString("ConfigurationExportSectionNameGroups", resourceCulture);
            }
        }
        
        public static string ConfigurationExportSectionNameUser {
            get {
                return ResourceManager.GetString("ConfigurationExportSectionNameUser", resourceCulture);
            }
        }
        
        public static string ConfigurationIntegrityCheck {
            get {
                return ResourceManager.GetString("ConfigurationIntegrityCheck", resourceCulture);
            }
        }
        
        public static string ConfigurationIntegrityCheck_ConfigProblems {
            get {
                return ResourceManager.GetString("ConfigurationIntegrityCheck_ConfigProblems", resourceCulture);
            }
        }
        
        public static string ConfigurationIntegrityCheckColumnDescription {
            get {
                return ResourceManager.GetString("ConfigurationIntegrityCheckColumnDescription", resourceCulture);
            }
        }
        
        public static string ConfigurationIntegrityCheckColumnHeaderBranchA {
            get {
                return ResourceManager.GetString("ConfigurationIntegrityCheckColumnHeaderBranchA", resourceCulture);
            }
        }
        
        public static string ConfigurationIntegrityCheckColumnHeaderBranchB {
            get {
                return ResourceManager.GetString("ConfigurationIntegrityCheckColumnHeaderBranchB", resourceCulture);
            }
        }
        
        public static string ConfigurationIntegrityCheckColumnHeaderEntityA {
            get {
                return ResourceManager.GetString("ConfigurationIntegrityCheckColumnHeaderEntityA", resourceCulture);
            }
        }
        
        public static string ConfigurationIntegrityCheckColumnHeaderEntityB {
            get {
                return ResourceManager.GetString("ConfigurationIntegrityCheckColumnHeaderEntityB", resourceCulture);
            }
        }
        
        public static string ConfigurationIntegrityCheckErrorDescException {
            get {
                return ResourceManager.GetString("ConfigurationIntegrityCheckErrorDescException", resourceCulture);
            }
        }
        
        public static string ConfigurationIntegrityCheckErrorMsg {
            get {
                return ResourceManager.GetString("ConfigurationIntegrityCheckErrorMsg", resourceCulture);
            }
        }
        
        public static string ConfigurationIntegrityCheckNoProblemsFound {
            get {
                return ResourceManager.GetString("ConfigurationIntegrityCheckNoProblemsFound", resourceCulture);
            }
        }
        
        public static string ConfigurationIntegrityCheckResultTypeIllegalReference {
            get {
                return ResourceManager.GetString("ConfigurationIntegrityCheckResultTypeIllegalReference", resourceCulture);
            }
        }
        
        public static string ConfigurationIntegrityCheckResultTypeTwoCores {
            get {
                return ResourceManager.GetString("ConfigurationIntegrityCheckResultTypeTwoCores", resourceCulture);
            }
        }
        
        public static string ConfigurationMenu_AddActiveDirectoryGroup {
            get {
                return ResourceManager.GetString("ConfigurationMenu_AddActiveDirectoryGroup", resourceCulture);
            }
        }
        
        public static string ConfigurationMenu_AddActiveDirectoryUser {
            get {
                return ResourceManager.GetString("ConfigurationMenu_AddActiveDirectoryUser", resourceCulture);
            }
        }
        
        public static string ConfigurationMenu_AddBasicGroup {
            get {
                return ResourceManager.GetString("ConfigurationMenu_AddBasicGroup", resourceCulture);
            }
        }
        
        public static string ConfigurationMenu_AddBasicUser {
            get {
                return ResourceManager.GetString("ConfigurationMenu_AddBasicUser", resourceCulture);
            }
        }
        
        public static string ConfigurationMenuAddNewHardware {
            get {
                return ResourceManager.GetString("ConfigurationMenuAddNewHardware", resourceCulture);
            }
        }
        
        public static string ConfigurationMenuAddNewStore {
            get {
                return ResourceManager.GetString("ConfigurationMenuAddNewStore", resourceCulture);
            }
        }
        
        public static string ConfigurationMenuButtonAbort {
            get {
                return ResourceManager.GetString("ConfigurationMenuButtonAbort", resourceCulture);
            }
        }
        
        public static string ConfigurationMenuButtonSave {
            get {
                return ResourceManager.GetString("ConfigurationMenuButtonSave", resourceCulture);
            }
        }
        
        public static string ConfigurationMenuButtonSaveChanges {
            get {
                return ResourceManager.GetString("ConfigurationMenuButtonSaveChanges", resourceCulture);
            }
        }
        
        public static string ConfigurationMenuExtraoptionCheckBox {
            get {
                return ResourceManager.GetString("ConfigurationMenuExtraoptionCheckBox", resourceCulture);
            }
        }
        
        public static string ConfigurationMenuExtraoptionName {
            get {
                return ResourceManager.GetString("ConfigurationMenuExtraoptionName", resourceCulture);
            }
        }
        
        public static string ConfigurationMenuSec1Con1 {
            get {
                return ResourceManager.GetString("ConfigurationMenuSec1Con1", resourceCulture);
            }
        }
        
        public static string ConfigurationMenuSec1Con3 {
            get {
                return ResourceManager.GetString("ConfigurationMenuSec1Con3", resourceCulture);
            }
        }
        
        public static string ConfigurationMenuSec1Con4 {
            get {
                return ResourceManager.GetString("ConfigurationMenuSec1Con4", resourceCulture);
            }
        }
        
        public static string ConfigurationMenuSec2Con_AuomRefImageComp {
            get {
                return ResourceManager.GetString("ConfigurationMenuSec2Con_AuomRefImageComp", resourceCulture);
            }
        }
        
        public static string ConfigurationMenuSec2Con1 {
            get {
                return ResourceManager.GetString("ConfigurationMenuSec2Con1", resourceCulture);
            }
        }
        
        public static string ConfigurationMenuSec2Con10 {
            get {
                return ResourceManager.GetString("ConfigurationMenuSec2Con10", resourceCulture);
            }
        }
        
        public static string ConfigurationMenuSec2Con11 {
            get {
                return ResourceManager.GetString("ConfigurationMenuSec2Con11", resourceCulture);
            }
        }
        
        public static string ConfigurationMenuSec2Con2 {
            get {
                return ResourceManager.GetString("ConfigurationMenuSec2Con2", resourceCulture);
            }
        }
        
        public static string ConfigurationMenuSec2Con3 {
            get {
                return ResourceManager.GetString("ConfigurationMenuSec2Con3", resourceCulture);
            }
        }
        
        public static string ConfigurationMenuSec2Con4 {
            get {
                return ResourceManager.GetString("ConfigurationMenuSec2Con4", resourceCulture);
            }
        }
        
        public static string ConfigurationMenuSec2Con5 {
            get {
                return ResourceManager.GetString("ConfigurationMenuSec2Con5", resourceCulture);
            }
        }
        
        public static string ConfigurationMenuSec2Con8 {
            get {
                return ResourceManager.GetString("ConfigurationMenuSec2Con8", resourceCulture);
            }
        }
        
        public static string ConfigurationMenuSec2Con9 {
            get {
                return ResourceManager.GetString("ConfigurationMenuSec2Con9", resourceCulture);
            }
        }
        
        public static string ConfigurationNewDevice {
            get {
                return ResourceManager.GetString("ConfigurationNewDevice", resourceCulture);
            }
        }
        
        public static string ConfigurationSearchOverviewTypeAlarmscenario {
            get {
                return ResourceManager.GetString("ConfigurationSearchOverviewTypeAlarmscenario", resourceCulture);
            }
        }
        
        public static string ConfigurationSearchOverviewTypeButton {
            get {
                return ResourceManager.GetString("ConfigurationSearchOverviewTypeButton", resourceCulture);
            }
        }
        
        public static string ConfigurationSearchOverviewTypeDM {
            get {
                return ResourceManager.GetString("ConfigurationSearchOverviewTypeDM", resourceCulture);
            }
        }
        
        public static string ConfigurationSearchOverviewTypeGroup {
            get {
                return ResourceManager.GetString("ConfigurationSearchOverviewTypeGroup", resourceCulture);
            }
        }
        
        public static string ConfigurationSearchOverviewTypeGroupProfile {
            get {
                return ResourceManager.GetString("ConfigurationSearchOverviewTypeGroupProfile", resourceCulture);
            }
        }
        
        public static string ConfigurationSearchOverviewTypeLayer {
            get {
                return ResourceManager.GetString("ConfigurationSearchOverviewTypeLayer", resourceCulture);
            }
        }
        
        public static string ConfigurationSearchOverviewTypeMap {
            get {
                return ResourceManager.GetString("ConfigurationSearchOverviewTypeMap", resourceCulture);
            }
        }
        
        public static string ConfigurationSearchOverviewTypePatrol {
            get {
                return ResourceManager.GetString("ConfigurationSearchOverviewTypePatrol", resourceCulture);
            }
        }
        
        public static string ConfigurationSearchOverviewTypeSequence {
            get {
                return ResourceManager.GetString("ConfigurationSearchOverviewTypeSequence", resourceCulture);
            }
        }
        
        public static string ConfigurationSearchOverviewTypeTimerange {
            get {
                return ResourceManager.GetString("ConfigurationSearchOverviewTypeTimerange", resourceCulture);
            }
        }
        
        public static string ConfigurationSearchOverviewTypeUser {
            get {
                return ResourceManager.GetString("ConfigurationSearchOverviewTypeUser", resourceCulture);
            }
        }
        
        public static string ConfigurationSearchOverviewTypeUserProfile {
            get {
                return ResourceManager.GetString("ConfigurationSearchOverviewTypeUserProfile", resourceCulture);
            }
        }
        
        public static string ConfigurationSearchOverviewTypeVideowall {
            get {
                return ResourceManager.GetString("ConfigurationSearchOverviewTypeVideowall", resourceCulture);
            }
        }
        
        public static string ConfigurationSearchReferenceTypeAlarm {
            get {
                return ResourceManager.GetString("ConfigurationSearchReferenceTypeAlarm", resourceCulture);
            }
        }
        
        public static string ConfigurationSearchReferenceTypeButton {
            get {
                return ResourceManager.GetString("ConfigurationSearchReferenceTypeButton", resourceCulture);
            }
        }
        
        public static string ConfigurationSearchReferenceTypeDM {
            get {
                return ResourceManager.GetString("ConfigurationSearchReferenceTypeDM", resourceCulture);
            }
        }
        
        public static string ConfigurationSearchReferenceTypeGridLayer {
            get {
                return ResourceManager.GetString("ConfigurationSearchReferenceTypeGridLayer", resourceCulture);
            }
        }
        
        public static string ConfigurationSearchReferenceTypeMap {
            get {
                return ResourceManager.GetString("ConfigurationSearchReferenceTypeMap", resourceCulture);
            }
        }
        
        public static string ConfigurationSearchReferenceTypePatrol {
            get {
                return ResourceManager.GetString("ConfigurationSearchReferenceTypePatrol", resourceCulture);
            }
        }
        
        public static string ConfigurationSearchReferenceTypeSequence {
            get {
                return ResourceManager.GetString("ConfigurationSearchReferenceTypeSequence", resourceCulture);
            }
        }
        
        public static string ConfigurationSearchReferenceTypeVA {
            get {
                return ResourceManager.GetString("ConfigurationSearchReferenceTypeVA", resourceCulture);
            }
        }
        
        public static string ConfigurationSearchReferenceTypeVideoServer {
            get {
                return ResourceManager.GetString("ConfigurationSearchReferenceTypeVideoServer", resourceCulture);
            }
        }
        
        public static string ConfigurationSearchReferenceTypeVideoSource {
            get {
                return ResourceManager.GetString("ConfigurationSearchReferenceTypeVideoSource", resourceCulture);
            }
        }
        
        public static string ConfigurationSitemapCut {
            get {
                return ResourceManager.GetString("ConfigurationSitemapCut", resourceCulture);
            }
        }
        
        public static string ConfigurationSitemapFullView {
            get {
                return ResourceManager.GetString("ConfigurationSitemapFullView", resourceCulture);
            }
        }
        
        public static string ConfigurationSitemapHierarchicalView {
            get {
                return ResourceManager.GetString("ConfigurationSitemapHierarchicalView", resourceCulture);
            }
        }
        
        public static string ConfigurationSitemapMultiConfig {
            get {
                return ResourceManager.GetString("ConfigurationSitemapMultiConfig", resourceCulture);
            }
        }
        
        public static string ConfigurationSitemapPaste {
            get {
                return ResourceManager.GetString("ConfigurationSitemapPaste", resourceCulture);
            }
        }
        
        public static string ConfigurationStoreSistoreDesc {
            get {
                return ResourceManager.GetString("ConfigurationStoreSistoreDesc", resourceCulture);
            }
        }
        
        public static string ConfigurationStoreSistoreMsg {
            get {
                return ResourceManager.GetString("ConfigurationStoreSistoreMsg", resourceCulture);
            }
        }
        
        public static string ConfigurationTimeRange0 {
            get {
                return ResourceManager.GetString("ConfigurationTimeRange0", resourceCulture);
            }
        }
        
        public static string ConfigurationTimeRange1 {
            get {
                return ResourceManager.GetString("ConfigurationTimeRange1", resourceCulture);
            }
        }
        
        public static string ConfigurationTimeRange10 {
            get {
                return ResourceManager.GetString("ConfigurationTimeRange10", resourceCulture);
            }
        }
        
        public static string ConfigurationTimeRange11 {
            get {
                return ResourceManager.GetString("ConfigurationTimeRange11", resourceCulture);
            }
        }
        
        public static string ConfigurationTimeRange12 {
            get {
                return ResourceManager.GetString("ConfigurationTimeRange12", resourceCulture);
            }
        }
    }
}
