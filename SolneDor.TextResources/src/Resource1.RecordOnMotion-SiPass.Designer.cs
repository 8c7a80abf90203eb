namespace SolneDor.TextResources {
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Diese Klasse wurde von der StronglyTypedResourceBuilder automatisch generiert
    // -Klasse über ein Tool wie ResGen oder Visual Studio automatisch generiert.
    // Um einen Member hinzuzufügen oder zu entfernen, bearbeiten Sie die .ResX-Datei und führen Sie dann ResGen
    // mit der /str-Option erneut aus, oder Sie erstellen Ihr VS-Projekt neu.
    public partial class Resource1 {
        
        public static string RecordOnMotion_Warning_NoMD_Activated {
            get {
                return ResourceManager.GetString("RecordOnMotion_Warning_NoMD_Activated", resourceCulture);
            }
        }
        
        public static string RecordOnMotionSDMQuestion {
            get {
                return ResourceManager.GetString("RecordOnMotionSDMQuestion", resourceCulture);
            }
        }

        public static string ReferenceImageCheck_addImage {
            get {
                return ResourceManager.GetString("ReferenceImageCheck_addImage", resourceCulture);
            }
        }
        
        public static string ReferenceImageCheck_deleteImage {
            get {
                return ResourceManager.GetString("ReferenceImageCheck_deleteImage", resourceCulture);
            }
        }
        
        public static string ReferenceImageCompareTriggger {
            get {
                return ResourceManager.GetString("ReferenceImageCompareTriggger", resourceCulture);
            }
        }
        
        public static string ReferenceImageCompareTrigggerRestored {
            get {
                return ResourceManager.GetString("ReferenceImageCompareTrigggerRestored", resourceCulture);
            }
        }
        
        public static string RefImgComp_ArchiveMode {
            get {
                return ResourceManager.GetString("RefImgComp_ArchiveMode", resourceCulture);
            }
        }
        
        public static string RefImgComp_LiveMode {
            get {
                return ResourceManager.GetString("RefImgComp_LiveMode", resourceCulture);
            }
        }
        
        public static string RefImgComp_PickDate {
            get {
                return ResourceManager.GetString("RefImgComp_PickDate", resourceCulture);
            }
        }
        
        public static string RendererKeepAspectRatio {
            get {
                return ResourceManager.GetString("RendererKeepAspectRatio", resourceCulture);
            }
        }
        
        public static string Report_Error_Creating_File {
            get {
                return ResourceManager.GetString("Report_Error_Creating_File", resourceCulture);
            }
        }
        
        public static string ReportMode_Data_Empty {
            get {
                return ResourceManager.GetString("ReportMode_Data_Empty", resourceCulture);
            }
        }
        
        public static string ReportMode_FoodLine {
            get {
                return ResourceManager.GetString("ReportMode_FoodLine", resourceCulture);
            }
        }
        
        public static string ReportMode_QueryType {
            get {
                return ResourceManager.GetString("ReportMode_QueryType", resourceCulture);
            }
        }
        
        public static string ReportMode_ResultAnalysis {
            get {
                return ResourceManager.GetString("ReportMode_ResultAnalysis", resourceCulture);
            }
        }
        
        public static string ReportMode_TemplateDeleteQuestionText {
            get {
                return ResourceManager.GetString("ReportMode_TemplateDeleteQuestionText", resourceCulture);
            }
        }
        
        public static string ReportMode_TemplateDeleteQuestionTitle {
            get {
                return ResourceManager.GetString("ReportMode_TemplateDeleteQuestionTitle", resourceCulture);
            }
        }
        
        public static string ReportMode_TemplateNewDefaultName {
            get {
                return ResourceManager.GetString("ReportMode_TemplateNewDefaultName", resourceCulture);
            }
        }
        
        public static string ReportMode_TemplateNotSelectedText {
            get {
                return ResourceManager.GetString("ReportMode_TemplateNotSelectedText", resourceCulture);
            }
        }
        
        public static string ReportMode_TemplateNotSelectedTitle {
            get {
                return ResourceManager.GetString("ReportMode_TemplateNotSelectedTitle", resourceCulture);
            }
        }
        
        public static string ReportMode_TemplateOverwriteQuestionText {
            get {
                return ResourceManager.GetString("ReportMode_TemplateOverwriteQuestionText", resourceCulture);
            }
        }
        
        public static string ReportMode_TemplateOverwriteQuestionTitle {
            get {
                return ResourceManager.GetString("ReportMode_TemplateOverwriteQuestionTitle", resourceCulture);
            }
        }
        
        public static string ReportMode_TemplatesDialogSaveTemplateName {
            get {
                return ResourceManager.GetString("ReportMode_TemplatesDialogSaveTemplateName", resourceCulture);
            }
        }
        
        public static string ReportMode_TemplatesDialogSaveTemplateRelativeTime {
            get {
                return ResourceManager.GetString("ReportMode_TemplatesDialogSaveTemplateRelativeTime", resourceCulture);
            }
        }
        
        public static string ReportMode_TemplatesDialogSaveTitle {
            get {
                return ResourceManager.GetString("ReportMode_TemplatesDialogSaveTitle", resourceCulture);
            }
        }
        
        public static string ReportMode_UC1 {
            get {
                return ResourceManager.GetString("ReportMode_UC1", resourceCulture);
            }
        }
        
        public static string ReportMode_UserEvents_Actions {
            get {
                return ResourceManager.GetString("ReportMode_UserEvents_Actions", resourceCulture);
            }
        }
        
        public static string ReportMode_UserEvents_Archive {
            get {
                return ResourceManager.GetString("ReportMode_UserEvents_Archive", resourceCulture);
            }
        }
        
        public static string ReportMode_UserEvents_CameraConfiguration {
            get {
                return ResourceManager.GetString("ReportMode_UserEvents_CameraConfiguration", resourceCulture);
            }
        }
        
        public static string ReportMode_UserEvents_Export {
            get {
                return ResourceManager.GetString("ReportMode_UserEvents_Export", resourceCulture);
            }
        }
        
        public static string ReportMode_UserEvents_FailedLogOn {
            get {
                return ResourceManager.GetString("ReportMode_UserEvents_FailedLogOn", resourceCulture);
            }
        }
        
        public static string ReportMode_UserEvents_Logon {
            get {
                return ResourceManager.GetString("ReportMode_UserEvents_Logon", resourceCulture);
            }
        }
        
        public static string ReportMode_UserEvents_Mode {
            get {
                return ResourceManager.GetString("ReportMode_UserEvents_Mode", resourceCulture);
            }
        }
        
        public static string ReportMode_UserEvents_Patrols {
            get {
                return ResourceManager.GetString("ReportMode_UserEvents_Patrols", resourceCulture);
            }
        }
        
        public static string ReportMode_UserEvents_Restriction {
            get {
                return ResourceManager.GetString("ReportMode_UserEvents_Restriction", resourceCulture);
            }
        }
        
        public static string ReportMode_UserEvents_Sharing {
            get {
                return ResourceManager.GetString("ReportMode_UserEvents_Sharing", resourceCulture);
            }
        }
        
        public static string ReportModeEntityTypeNamingAlarm {
            get {
                return ResourceManager.GetString("ReportModeEntityTypeNamingAlarm", resourceCulture);
            }
        }
        
        public static string ReportModeEntityTypeNamingButton {
            get {
                return ResourceManager.GetString("ReportModeEntityTypeNamingButton", resourceCulture);
            }
        }
        
        public static string ReportModeEntityTypeNamingCompanyCalendar {
            get {
                return ResourceManager.GetString("ReportModeEntityTypeNamingCompanyCalendar", resourceCulture);
            }
        }
        
        public static string ReportModeEntityTypeNamingEventInterface {
            get {
                return ResourceManager.GetString("ReportModeEntityTypeNamingEventInterface", resourceCulture);
            }
        }
        
        public static string ReportModeEntityTypeNamingItem {
            get {
                return ResourceManager.GetString("ReportModeEntityTypeNamingItem", resourceCulture);
            }
        }
        
        public static string ReportModeEntityTypeNamingLayer {
            get {
                return ResourceManager.GetString("ReportModeEntityTypeNamingLayer", resourceCulture);
            }
        }
        
        public static string ReportModeEntityTypeNamingLicensePlateGroup {
            get {
                return ResourceManager.GetString("ReportModeEntityTypeNamingLicensePlateGroup", resourceCulture);
            }
        }
        
        public static string ReportModeEntityTypeNamingMap {
            get {
                return ResourceManager.GetString("ReportModeEntityTypeNamingMap", resourceCulture);
            }
        }
        
        public static string ReportModeEntityTypeNamingPatrol {
            get {
                return ResourceManager.GetString("ReportModeEntityTypeNamingPatrol", resourceCulture);
            }
        }
        
        public static string ReportModeEntityTypeNamingProfile {
            get {
                return ResourceManager.GetString("ReportModeEntityTypeNamingProfile", resourceCulture);
            }
        }
        
        public static string ReportModeEntityTypeNamingSequence {
            get {
                return ResourceManager.GetString("ReportModeEntityTypeNamingSequence", resourceCulture);
            }
        }
        
        public static string ReportModeEntityTypeNamingTimeTemplate {
            get {
                return ResourceManager.GetString("ReportModeEntityTypeNamingTimeTemplate", resourceCulture);
            }
        }
        
        public static string ReportModeEntityTypeNamingVideoServer {
            get {
                return ResourceManager.GetString("ReportModeEntityTypeNamingVideoServer", resourceCulture);
            }
        }
        
        public static string ReportModeEntityTypeNamingVideoWall {
            get {
                return ResourceManager.GetString("ReportModeEntityTypeNamingVideoWall", resourceCulture);
            }
        }
        
        public static string ReportModeEntityTypeNamingWebPage {
            get {
                return ResourceManager.GetString("ReportModeEntityTypeNamingWebPage", resourceCulture);
            }
        }
        
        public static string ReportModeError {
            get {
                return ResourceManager.GetString("ReportModeError", resourceCulture);
            }
        }
        
        public static string ReportModeLicensePlateConfigurationDiffEmailsAdded {
            get {
                return ResourceManager.GetString("ReportModeLicensePlateConfigurationDiffEmailsAdded", resourceCulture);
            }
        }
        
        public static string ReportModeLicensePlateConfigurationDiffEmailsAddedAndRemoved {
            get {
                return ResourceManager.GetString("ReportModeLicensePlateConfigurationDiffEmailsAddedAndRemoved", resourceCulture);
            }
        }
        
        public static string ReportModeLicensePlateConfigurationDiffEmailsRemoved {
            get {
                return ResourceManager.GetString("ReportModeLicensePlateConfigurationDiffEmailsRemoved", resourceCulture);
            }
        }
        
        public static string ReportModeLicensePlateConfigurationDiffEmailsUnchanged {
            get {
                return ResourceManager.GetString("ReportModeLicensePlateConfigurationDiffEmailsUnchanged", resourceCulture);
            }
        }
        
        public static string ReportModeLicensePlateConfigurationDiffGroupsAdded {
            get {
                return ResourceManager.GetString("ReportModeLicensePlateConfigurationDiffGroupsAdded", resourceCulture);
            }
        }
        
        public static string ReportModeLicensePlateConfigurationDiffGroupsAddedAndRemoved {
            get {
                return ResourceManager.GetString("ReportModeLicensePlateConfigurationDiffGroupsAddedAndRemoved", resourceCulture);
            }
        }
        
        public static string ReportModeLicensePlateConfigurationDiffGroupsRemoved {
            get {
                return ResourceManager.GetString("ReportModeLicensePlateConfigurationDiffGroupsRemoved", resourceCulture);
            }
        }
        
        public static string ReportModeLicensePlateConfigurationDiffGroupsUnchanged {
            get {
                return ResourceManager.GetString("ReportModeLicensePlateConfigurationDiffGroupsUnchanged", resourceCulture);
            }
        }
        
        public static string ReportModeLicensePlateConfigurationDiffTicketUnchanged {
            get {
                return ResourceManager.GetString("ReportModeLicensePlateConfigurationDiffTicketUnchanged", resourceCulture);
            }
        }
        
        public static string ReportModeLicensePlateConfigurationEmails {
            get {
                return ResourceManager.GetString("ReportModeLicensePlateConfigurationEmails", resourceCulture);
            }
        }
        
        public static string ReportModeLicensePlateConfigurationGroups {
            get {
                return ResourceManager.GetString("ReportModeLicensePlateConfigurationGroups", resourceCulture);
            }
        }
        
        public static string ReportModeLicensePlateConfigurationNoEmail {
            get {
                return ResourceManager.GetString("ReportModeLicensePlateConfigurationNoEmail", resourceCulture);
            }
        }
        
        public static string ReportModeLicensePlateConfigurationNoGroup {
            get {
                return ResourceManager.GetString("ReportModeLicensePlateConfigurationNoGroup", resourceCulture);
            }
        }
        
        public static string ReportModeLicensePlateConfigurationTemplate {
            get {
                return ResourceManager.GetString("ReportModeLicensePlateConfigurationTemplate", resourceCulture);
            }
        }
        
        public static string ReportModeLicensePlateConfigurationTicketAlwaysValid {
            get {
                return ResourceManager.GetString("ReportModeLicensePlateConfigurationTicketAlwaysValid", resourceCulture);
            }
        }
        
        public static string ReportModeLicensePlateConfigurationTicketNeverValid {
            get {
                return ResourceManager.GetString("ReportModeLicensePlateConfigurationTicketNeverValid", resourceCulture);
            }
        }
        
        public static string ReportModeLicensePlateConfigurationTicketNoTimePattern {
            get {
                return ResourceManager.GetString("ReportModeLicensePlateConfigurationTicketNoTimePattern", resourceCulture);
            }
        }
        
        public static string ReportModeLicensePlateConfigurationTicketTimePattern {
            get {
                return ResourceManager.GetString("ReportModeLicensePlateConfigurationTicketTimePattern", resourceCulture);
            }
        }
        
        public static string ReportModeNoResult {
            get {
                return ResourceManager.GetString("ReportModeNoResult", resourceCulture);
            }
        }
        
        public static string ReportModeResultDescription {
            get {
                return ResourceManager.GetString("ReportModeResultDescription", resourceCulture);
            }
        }
        
        public static string ReportModeResultLimitExceededDesc {
            get {
                return ResourceManager.GetString("ReportModeResultLimitExceededDesc", resourceCulture);
            }
        }
        
        public static string ReportModeResultLimitExceededMsg {
            get {
                return ResourceManager.GetString("ReportModeResultLimitExceededMsg", resourceCulture);
            }
        }
        
        public static string ReportModeResultTimestamp {
            get {
                return ResourceManager.GetString("ReportModeResultTimestamp", resourceCulture);
            }
        }
        
        public static string ReportModeSelectAll {
            get {
                return ResourceManager.GetString("ReportModeSelectAll", resourceCulture);
            }
        }
        
        public static string ReportModeSelectNone {
            get {
                return ResourceManager.GetString("ReportModeSelectNone", resourceCulture);
            }
        }
        
        public static string ReportModeTemplates {
            get {
                return ResourceManager.GetString("ReportModeTemplates", resourceCulture);
            }
        }
        
        public static string ReportModeUseAsTemplate {
            get {
                return ResourceManager.GetString("ReportModeUseAsTemplate", resourceCulture);
            }
        }
        
        public static string RequestProductID {
            get {
                return ResourceManager.GetString("RequestProductID", resourceCulture);
            }
        }
        
        public static string RequiredParametersWithColon {
            get {
                return ResourceManager.GetString("RequiredParametersWithColon", resourceCulture);
            }
        }
        
        public static string Restore_Error {
            get {
                return ResourceManager.GetString("Restore_Error", resourceCulture);
            }
        }
        
        public static string Restore_Success {
            get {
                return ResourceManager.GetString("Restore_Success", resourceCulture);
            }
        }
        
        public static string RestrictionAllCamerasUserGroupWarning {
            get {
                return ResourceManager.GetString("RestrictionAllCamerasUserGroupWarning", resourceCulture);
            }
        }
        
        public static string RestrictionAllCamerasWarning {
            get {
                return ResourceManager.GetString("RestrictionAllCamerasWarning", resourceCulture);
            }
        }
        
        public static string RestrictionAllUserGroupWarning {
            get {
                return ResourceManager.GetString("RestrictionAllUserGroupWarning", resourceCulture);
            }
        }
        
        public static string RestrictionByName {
            get {
                return ResourceManager.GetString("RestrictionByName", resourceCulture);
            }
        }
        
        public static string RestrictionCamerasError {
            get {
                return ResourceManager.GetString("RestrictionCamerasError", resourceCulture);
            }
        }
        
        public static string RestrictionCamerasSrpcError {
            get {
                return ResourceManager.GetString("RestrictionCamerasSrpcError", resourceCulture);
            }
        }
        
        public static string RestrictionCamerasSuccess {
            get {
                return ResourceManager.GetString("RestrictionCamerasSuccess", resourceCulture);
            }
        }
        
        public static string RestrictionDeleteDescription {
            get {
                return ResourceManager.GetString("RestrictionDeleteDescription", resourceCulture);
            }
        }
        
        public static string RestrictionDeviceName {
            get {
                return ResourceManager.GetString("RestrictionDeviceName", resourceCulture);
            }
        }
        
        public static string RestrictionEditor {
            get {
                return ResourceManager.GetString("RestrictionEditor", resourceCulture);
            }
        }
        
        public static string RestrictionEditorView_ByName {
            get {
                return ResourceManager.GetString("RestrictionEditorView_ByName", resourceCulture);
            }
        }
        
        public static string RestrictionEditorView_CurrentlyActive {
            get {
                return ResourceManager.GetString("RestrictionEditorView_CurrentlyActive", resourceCulture);
            }
        }
        
        public static string RestrictionEditorView_DeviceName {
            get {
                return ResourceManager.GetString("RestrictionEditorView_DeviceName", resourceCulture);
            }
        }
        
        public static string RestrictionEditorView_ForName {
            get {
                return ResourceManager.GetString("RestrictionEditorView_ForName", resourceCulture);
            }
        }
        
        public static string RestrictionEditorView_Start {
            get {
                return ResourceManager.GetString("RestrictionEditorView_Start", resourceCulture);
            }
        }
        
        public static string RestrictionEditorView_Stop {
            get {
                return ResourceManager.GetString("RestrictionEditorView_Stop", resourceCulture);
            }
        }
        
        public static string RestrictionForName {
            get {
                return ResourceManager.GetString("RestrictionForName", resourceCulture);
            }
        }
        
        public static string RestrictionSelector {
            get {
                return ResourceManager.GetString("RestrictionSelector", resourceCulture);
            }
        }
        
        public static string RestrictionStartsAt {
            get {
                return ResourceManager.GetString("RestrictionStartsAt", resourceCulture);
            }
        }
        
        public static string RestrictionStopsAt {
            get {
                return ResourceManager.GetString("RestrictionStopsAt", resourceCulture);
            }
        }
        
        public static string RightsNotification_GrantedRights {
            get {
                return ResourceManager.GetString("RightsNotification_GrantedRights", resourceCulture);
            }
        }
        
        public static string RightsNotification_Message {
            get {
                return ResourceManager.GetString("RightsNotification_Message", resourceCulture);
            }
        }
        
        public static string RightsNotification_ProhibitedRights {
            get {
                return ResourceManager.GetString("RightsNotification_ProhibitedRights", resourceCulture);
            }
        }
        
        public static string RuleName {
            get {
                return ResourceManager.GetString("RuleName", resourceCulture);
            }
        }
        
        public static string Rules {
            get {
                return ResourceManager.GetString("Rules", resourceCulture);
            }
        }
        
        public static string Saturday {
            get {
                return ResourceManager.GetString("Saturday", resourceCulture);
            }
        }
        
        public static string Saturday_Short {
            get {
                return ResourceManager.GetString("Saturday_Short", resourceCulture);
            }
        }
        
        public static string SaveDialogJsonFilterDescription {
            get {
                return ResourceManager.GetString("SaveDialogJsonFilterDescription", resourceCulture);
            }
        }
        
        public static string SavePassword {
            get {
                return ResourceManager.GetString("SavePassword", resourceCulture);
            }
        }
        
        public static string SaveUsername {
            get {
                return ResourceManager.GetString("SaveUsername", resourceCulture);
            }
        }
        
        public static string Search_Comment_Colon {
            get {
                return ResourceManager.GetString("Search_Comment_Colon", resourceCulture);
            }
        }
        
        public static string SecondsLowerCase {
            get {
                return ResourceManager.GetString("SecondsLowerCase", resourceCulture);
            }
        }
        
        public static string SecuritySettings_Config_AllowSavingOfCredentials {
            get {
                return ResourceManager.GetString("SecuritySettings_Config_AllowSavingOfCredentials", resourceCulture);
            }
        }
        
        public static string SecuritySettings_Config_FailedAttempts {
            get {
                return ResourceManager.GetString("SecuritySettings_Config_FailedAttempts", resourceCulture);
            }
        }
        
        public static string SecuritySettings_Config_FailedAttempts_Tooltip {
            get {
                return ResourceManager.GetString("SecuritySettings_Config_FailedAttempts_Tooltip", resourceCulture);
            }
        }
        
        public static string SecuritySettings_Config_GlobalServerSideExportPath {
            get {
                return ResourceManager.GetString("SecuritySettings_Config_GlobalServerSideExportPath", resourceCulture);
            }
        }
        
        public static string SecuritySettings_Config_ManualVideoBackup {
            get {
                return ResourceManager.GetString("SecuritySettings_Config_ManualVideoBackup", resourceCulture);
            }
        }
        
        public static string SecuritySettings_Config_ShowUserNameOverlay {
            get {
                return ResourceManager.GetString("SecuritySettings_Config_ShowUserNameOverlay", resourceCulture);
            }
        }
        
        public static string SecuritySettings_Config_ShowUserNameOverlay_Tooltip {
            get {
                return ResourceManager.GetString("SecuritySettings_Config_ShowUserNameOverlay_Tooltip", resourceCulture);
            }
        }
        
        public static string SecuritySettings_Config_UseGlobalServerSideExportPath {
            get {
                return ResourceManager.GetString("SecuritySettings_Config_UseGlobalServerSideExportPath", resourceCulture);
            }
        }
        
        public static string SecuritySettings_Config_UseGlobalServerSideExportPath_Tooltip {
            get {
                return ResourceManager.GetString("SecuritySettings_Config_UseGlobalServerSideExportPath_Tooltip", resourceCulture);
            }
        }
        
        public static string SelectCamerasHeader {
            get {
                return ResourceManager.GetString("SelectCamerasHeader", resourceCulture);
            }
        }
        
        public static string Selected {
            get {
                return ResourceManager.GetString("Selected", resourceCulture);
            }
        }
        
        public static string SelectUserAndGroupHeader {
            get {
                return ResourceManager.GetString("SelectUserAndGroupHeader", resourceCulture);
            }
        }
        
        public static string Sequence {
            get {
                return ResourceManager.GetString("Sequence", resourceCulture);
            }
        }
        
        public static string SequenceAction {
            get {
                return ResourceManager.GetString("SequenceAction", resourceCulture);
            }
        }
        
        public static string SequenceEntryWithoutDay {
            get {
                return ResourceManager.GetString("SequenceEntryWithoutDay", resourceCulture);
            }
        }
        
        public static string SequenceGroupDefaultName {
            get {
                return ResourceManager.GetString("SequenceGroupDefaultName", resourceCulture);
            }
        }
        
        public static string SequenceWait {
            get {
                return ResourceManager.GetString("SequenceWait", resourceCulture);
            }
        }
        
        public static string SequentialAlarm_ContinuousMode {
            get {
                return ResourceManager.GetString("SequentialAlarm_ContinuousMode", resourceCulture);
            }
        }
        
        public static string SequentialAlarm_RowMode {
            get {
                return ResourceManager.GetString("SequentialAlarm_RowMode", resourceCulture);
            }
        }
        
        public static string Server {
            get {
                return ResourceManager.GetString("Server", resourceCulture);
            }
        }
        
        public static string Server_Side_Motion_Detection_With_Colon {
            get {
                return ResourceManager.GetString("Server_Side_Motion_Detection_With_Colon", resourceCulture);
            }
        }
        
        public static string ServerWithColon {
            get {
                return ResourceManager.GetString("ServerWithColon", resourceCulture);
            }
        }
        
        public static string ServiceMonitoringName {
            get {
                return ResourceManager.GetString("ServiceMonitoringName", resourceCulture);
            }
        }
        
        public static string Set_Cache_Error {
            get {
                return ResourceManager.GetString("Set_Cache_Error", resourceCulture);
            }
        }
        
        public static string Set_Cache_Success {
            get {
                return ResourceManager.GetString("Set_Cache_Success", resourceCulture);
            }
        }
        
        public static string SHA {
            get {
                return ResourceManager.GetString("SHA", resourceCulture);
            }
        }
        
        public static string ShareAllCamerasUserGroupWarning {
            get {
                return ResourceManager.GetString("ShareAllCamerasUserGroupWarning", resourceCulture);
            }
        }
        
        public static string ShareAllCamerasWarning {
            get {
                return ResourceManager.GetString("ShareAllCamerasWarning", resourceCulture);
            }
        }
        
        public static string ShareAllUserGroupWarning {
            get {
                return ResourceManager.GetString("ShareAllUserGroupWarning", resourceCulture);
            }
        }
        
        public static string ShareWindow_Types {
            get {
                return ResourceManager.GetString("ShareWindow_Types", resourceCulture);
            }
        }
        
        public static string ShareWindow_UsersGroups {
            get {
                return ResourceManager.GetString("ShareWindow_UsersGroups", resourceCulture);
            }
        }
        
        public static string SharingByName {
            get {
                return ResourceManager.GetString("SharingByName", resourceCulture);
            }
        }
        
        public static string SharingCamerasError {
            get {
                return ResourceManager.GetString("SharingCamerasError", resourceCulture);
            }
        }
        
        public static string SharingCamerasSrpcError {
            get {
                return ResourceManager.GetString("SharingCamerasSrpcError", resourceCulture);
            }
        }
        
        public static string SharingCamerasSuccess {
            get {
                return ResourceManager.GetString("SharingCamerasSuccess", resourceCulture);
            }
        }
        
        public static string SharingDeleteDescription {
            get {
                return ResourceManager.GetString("SharingDeleteDescription", resourceCulture);
            }
        }
        
        public static string SharingDeviceName {
            get {
                return ResourceManager.GetString("SharingDeviceName", resourceCulture);
            }
        }
        
        public static string SharingEditor {
            get {
                return ResourceManager.GetString("SharingEditor", resourceCulture);
            }
        }
        
        public static string SharingEditorView_ByName {
            get {
                return ResourceManager.GetString("SharingEditorView_ByName", resourceCulture);
            }
        }
        
        public static string SharingEditorView_CurrentlyActive {
            get {
                return ResourceManager.GetString("SharingEditorView_CurrentlyActive", resourceCulture);
            }
        }
        
        public static string SharingEditorView_DeviceName {
            get {
                return ResourceManager.GetString("SharingEditorView_DeviceName", resourceCulture);
            }
        }
        
        public static string SharingEditorView_ForName {
            get {
                return ResourceManager.GetString("SharingEditorView_ForName", resourceCulture);
            }
        }
        
        public static string SharingEditorView_Start {
            get {
                return ResourceManager.GetString("SharingEditorView_Start", resourceCulture);
            }
        }
        
        public static string SharingEditorView_Stop {
            get {
                return ResourceManager.GetString("SharingEditorView_Stop", resourceCulture);
            }
        }
        
        public static string SharingForName {
            get {
                return ResourceManager.GetString("SharingForName", resourceCulture);
            }
        }
        
        public static string SharingSelector {
            get {
                return ResourceManager.GetString("SharingSelector", resourceCulture);
            }
        }
        
        public static string SharingStartsAt {
            get {
                return ResourceManager.GetString("SharingStartsAt", resourceCulture);
            }
        }
        
        public static string SharingStopsAt {
            get {
                return ResourceManager.GetString("SharingStopsAt", resourceCulture);
            }
        }
        
        public static string ShortcutKey {
            get {
                return ResourceManager.GetString("ShortcutKey", resourceCulture);
            }
        }
        
        public static string shorter_symbol {
            get {
                return ResourceManager.GetString("shorter_symbol", resourceCulture);
            }
        }
        
        public static string ShowFlatList {
            get {
                return ResourceManager.GetString("ShowFlatList", resourceCulture);
            }
        }
        
        public static string ShowGroupedList {
            get {
                return ResourceManager.GetString("ShowGroupedList", resourceCulture);
            }
        }
        
        public static string SideWindow {
            get {
                return ResourceManager.GetString("SideWindow", resourceCulture);
            }
        }
        
        public static string SideWindow_AddView {
            get {
                return ResourceManager.GetString("SideWindow_AddView", resourceCulture);
            }
        }
        
        public static string SideWindow_CamConfiguration {
            get {
                return ResourceManager.GetString("SideWindow_CamConfiguration", resourceCulture);
            }
        }
        
        public static string SideWindow_CloseAllViews {
            get {
                return ResourceManager.GetString("SideWindow_CloseAllViews", resourceCulture);
            }
        }
        
        public static string SideWindow_CloseViews {
            get {
                return ResourceManager.GetString("SideWindow_CloseViews", resourceCulture);
            }
        }
        
        public static string SideWindow_ConfigMode {
            get {
                return ResourceManager.GetString("SideWindow_ConfigMode", resourceCulture);
            }
        }
        
        public static string SideWindow_LPR_Modul {
            get {
                return ResourceManager.GetString("SideWindow_LPR_Modul", resourceCulture);
            }
        }
        
        public static string SideWindow_OpenViewInNewWindow {
            get {
                return ResourceManager.GetString("SideWindow_OpenViewInNewWindow", resourceCulture);
            }
        }
        
        public static string SideWindow_SwitchViewAutomatic {
            get {
                return ResourceManager.GetString("SideWindow_SwitchViewAutomatic", resourceCulture);
            }
        }
        
        public static string SideWindow_Title {
            get {
                return ResourceManager.GetString("SideWindow_Title", resourceCulture);
            }
        }
        
        public static string SIP_Accept {
            get {
                return ResourceManager.GetString("SIP_Accept", resourceCulture);
            }
        }
        
        public static string SIP_Calling {
            get {
                return ResourceManager.GetString("SIP_Calling", resourceCulture);
            }
        }
        
        public static string SIP_CallRequest {
            get {
                return ResourceManager.GetString("SIP_CallRequest", resourceCulture);
            }
        }
        
        public static string SIP_CheckMic {
            get {
                return ResourceManager.GetString("SIP_CheckMic", resourceCulture);
            }
        }
        
        public static string SIP_CheckSpeaker {
            get {
                return ResourceManager.GetString("SIP_CheckSpeaker", resourceCulture);
            }
        }
        
        public static string SIP_ConnectedWith {
            get {
                return ResourceManager.GetString("SIP_ConnectedWith", resourceCulture);
            }
        }
        
        public static string SIP_ConnectionFailed {
            get {
                return ResourceManager.GetString("SIP_ConnectionFailed", resourceCulture);
            }
        }
        
        public static string SIP_IncommingCall {
            get {
                return ResourceManager.GetString("SIP_IncommingCall", resourceCulture);
            }
        }
        
        public static string SIP_Initializing {
            get {
                return ResourceManager.GetString("SIP_Initializing", resourceCulture);
            }
        }
        
        public static string SIP_NotInitialized {
            get {
                return ResourceManager.GetString("SIP_NotInitialized", resourceCulture);
            }
        }
        
        public static string SIP_NotLicensed {
            get {
                return ResourceManager.GetString("SIP_NotLicensed", resourceCulture);
            }
        }
        
        public static string SIP_NotRegistered {
            get {
                return ResourceManager.GetString("SIP_NotRegistered", resourceCulture);
            }
        }
        
        public static string SIP_Ready {
            get {
                return ResourceManager.GetString("SIP_Ready", resourceCulture);
            }
        }
        
        public static string SIP_Registering {
            get {
                return ResourceManager.GetString("SIP_Registering", resourceCulture);
            }
        }
        
        public static string SiPass_DoorState_ALARMED {
            get {
                return ResourceManager.GetString("SiPass_DoorState_ALARMED", resourceCulture);
            }
        }
        
        public static string SiPass_DoorState_FORCED_OPEN {
            get {
                return ResourceManager.GetString("SiPass_DoorState_FORCED_OPEN", resourceCulture);
            }
        }
        
        public static string SiPass_DoorState_LOCKED {
            get {
                return ResourceManager.GetString("SiPass_DoorState_LOCKED", resourceCulture);
            }
        }
        
        public static string SiPass_DoorState_OPEN_TOO_LONG {
            get {
                return ResourceManager.GetString("SiPass_DoorState_OPEN_TOO_LONG", resourceCulture);
            }
        }
        
        public static string SiPass_DoorState_TAMPERED {
            get {
                return ResourceManager.GetString("SiPass_DoorState_TAMPERED", resourceCulture);
            }
        }
        
        public static string SiPass_DoorState_UNKNOWN {
            get {
                return ResourceManager.GetString("SiPass_DoorState_UNKNOWN", resourceCulture);
            }
        }
        
        public static string SiPass_DoorState_UNLOCKED {
            get {
                return ResourceManager.GetString("SiPass_DoorState_UNLOCKED", resourceCulture);
            }
        }
        
        public static string SiPass_EventGroupDefaultName {
            get {
                return ResourceManager.GetString("SiPass_EventGroupDefaultName", resourceCulture);
            }
        }
    }
}
