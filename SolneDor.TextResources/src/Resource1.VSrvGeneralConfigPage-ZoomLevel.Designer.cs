namespace SolneDor.TextResources {
    public partial class Resource1 {
        
        public static string VSrvGeneralConfigPage_UserName_Colon {
            get {
                return ResourceManager.GetString("VSrvGeneralConfigPage_UserName_Colon", resourceCulture);
            }
        }
        
        public static string Warning_AlarmRecordingTime_reduced {
            get {
                return ResourceManager.GetString("Warning_AlarmRecordingTime_reduced", resourceCulture);
            }
        }
        
        public static string Warning_LoopWithoutDelay {
            get {
                return ResourceManager.GetString("Warning_LoopWithoutDelay", resourceCulture);
            }
        }
        
        public static string Warning_MdsZoneAlmostFull_Desc {
            get {
                return ResourceManager.GetString("Warning_MdsZoneAlmostFull_Desc", resourceCulture);
            }
        }
        
        public static string Warning_MdsZoneAlmostFull_Msg {
            get {
                return ResourceManager.GetString("Warning_MdsZoneAlmostFull_Msg", resourceCulture);
            }
        }
        
        public static string Warning_Min_Size {
            get {
                return ResourceManager.GetString("Warning_Min_Size", resourceCulture);
            }
        }
        
        public static string Warning_NoActions {
            get {
                return ResourceManager.GetString("Warning_NoActions", resourceCulture);
            }
        }
        
        public static string Warning_Port {
            get {
                return ResourceManager.GetString("Warning_Port", resourceCulture);
            }
        }
        
        public static string Warning_PresetsWithoutDelay {
            get {
                return ResourceManager.GetString("Warning_PresetsWithoutDelay", resourceCulture);
            }
        }
        
        public static string Warning_standardRecordingTime_reduced {
            get {
                return ResourceManager.GetString("Warning_standardRecordingTime_reduced", resourceCulture);
            }
        }
        
        public static string WarningCloseApplication {
            get {
                return ResourceManager.GetString("WarningCloseApplication", resourceCulture);
            }
        }
        
        public static string WarningCopyEntityNotSupportedDescription {
            get {
                return ResourceManager.GetString("WarningCopyEntityNotSupportedDescription", resourceCulture);
            }
        }
        
        public static string WarningCopyEntityNotSupportedMessage {
            get {
                return ResourceManager.GetString("WarningCopyEntityNotSupportedMessage", resourceCulture);
            }
        }
        
        public static string WarningCopyEntityNotSupportedTypeArchive {
            get {
                return ResourceManager.GetString("WarningCopyEntityNotSupportedTypeArchive", resourceCulture);
            }
        }
        
        public static string WarningCopyEntityNotSupportedTypeFolder {
            get {
                return ResourceManager.GetString("WarningCopyEntityNotSupportedTypeFolder", resourceCulture);
            }
        }
        
        public static string WarningDeleteAccessControl {
            get {
                return ResourceManager.GetString("WarningDeleteAccessControl", resourceCulture);
            }
        }
        
        public static string WarningDeleteBranchNotEmpty {
            get {
                return ResourceManager.GetString("WarningDeleteBranchNotEmpty", resourceCulture);
            }
        }
        
        public static string WarningDeleteEmptyBranch {
            get {
                return ResourceManager.GetString("WarningDeleteEmptyBranch", resourceCulture);
            }
        }
        
        public static string WarningDeleteEntityAndParentMsg {
            get {
                return ResourceManager.GetString("WarningDeleteEntityAndParentMsg", resourceCulture);
            }
        }
        
        public static string WarningDeleteEntityMsg {
            get {
                return ResourceManager.GetString("WarningDeleteEntityMsg", resourceCulture);
            }
        }
        
        public static string WarningDeleteEventInterfaceRules {
            get {
                return ResourceManager.GetString("WarningDeleteEventInterfaceRules", resourceCulture);
            }
        }
        
        public static string WarningDeleteReferenceImage {
            get {
                return ResourceManager.GetString("WarningDeleteReferenceImage", resourceCulture);
            }
        }
        
        public static string WarningDeleteSystemEntityMsg {
            get {
                return ResourceManager.GetString("WarningDeleteSystemEntityMsg", resourceCulture);
            }
        }
        
        public static string WarningSanyo {
            get {
                return ResourceManager.GetString("WarningSanyo", resourceCulture);
            }
        }
        
        public static string WarnTimeNotsyncCaption {
            get {
                return ResourceManager.GetString("WarnTimeNotsyncCaption", resourceCulture);
            }
        }
        
        public static string WarnTimeNotSyncMessage {
            get {
                return ResourceManager.GetString("WarnTimeNotSyncMessage", resourceCulture);
            }
        }
        
        public static string WebbrowserBack {
            get {
                return ResourceManager.GetString("WebbrowserBack", resourceCulture);
            }
        }
        
        public static string WebBrowserErrorDescription {
            get {
                return ResourceManager.GetString("WebBrowserErrorDescription", resourceCulture);
            }
        }
        
        public static string WebBrowserErrorMessage {
            get {
                return ResourceManager.GetString("WebBrowserErrorMessage", resourceCulture);
            }
        }
        
        public static string WebbrowserForward {
            get {
                return ResourceManager.GetString("WebbrowserForward", resourceCulture);
            }
        }
        
        public static string WebbrowserHome {
            get {
                return ResourceManager.GetString("WebbrowserHome", resourceCulture);
            }
        }
        
        public static string WebbrowserReload {
            get {
                return ResourceManager.GetString("WebbrowserReload", resourceCulture);
            }
        }
        
        public static string WebbrowserStop {
            get {
                return ResourceManager.GetString("WebbrowserStop", resourceCulture);
            }
        }
        
        public static string WebClient_Version {
            get {
                return ResourceManager.GetString("WebClient_Version", resourceCulture);
            }
        }
        
        public static string WebpageAuthorizations {
            get {
                return ResourceManager.GetString("WebpageAuthorizations", resourceCulture);
            }
        }
        
        public static string Wednesday {
            get {
                return ResourceManager.GetString("Wednesday", resourceCulture);
            }
        }
        
        public static string Wednesday_Short {
            get {
                return ResourceManager.GetString("Wednesday_Short", resourceCulture);
            }
        }
        
        public static string WinDebugSipDesc {
            get {
                return ResourceManager.GetString("WinDebugSipDesc", resourceCulture);
            }
        }
        
        public static string WinDebugSipMsg {
            get {
                return ResourceManager.GetString("WinDebugSipMsg", resourceCulture);
            }
        }
        
        public static string WindowBottomControl_AlertList {
            get {
                return ResourceManager.GetString("WindowBottomControl_AlertList", resourceCulture);
            }
        }
        
        public static string WindowBottomControl_ArchivPlayer {
            get {
                return ResourceManager.GetString("WindowBottomControl_ArchivPlayer", resourceCulture);
            }
        }
        
        public static string WindowBottomControl_ISearch {
            get {
                return ResourceManager.GetString("WindowBottomControl_ISearch", resourceCulture);
            }
        }
        
        public static string WindowBottomControl_Search {
            get {
                return ResourceManager.GetString("WindowBottomControl_Search", resourceCulture);
            }
        }
        
        public static string WindowFullscreen {
            get {
                return ResourceManager.GetString("WindowFullscreen", resourceCulture);
            }
        }
        
        public static string WindowHelp {
            get {
                return ResourceManager.GetString("WindowHelp", resourceCulture);
            }
        }
        
        public static string WindowHideControls {
            get {
                return ResourceManager.GetString("WindowHideControls", resourceCulture);
            }
        }
        
        public static string WindowMultiInstallationLogin {
            get {
                return ResourceManager.GetString("WindowMultiInstallationLogin", resourceCulture);
            }
        }
        
        public static string WindowShowControls {
            get {
                return ResourceManager.GetString("WindowShowControls", resourceCulture);
            }
        }
        
        public static string WriteProtection_Action {
            get {
                return ResourceManager.GetString("WriteProtection_Action", resourceCulture);
            }
        }
        
        public static string WriteProtection_Cameras {
            get {
                return ResourceManager.GetString("WriteProtection_Cameras", resourceCulture);
            }
        }
        
        public static string WriteProtection_Result {
            get {
                return ResourceManager.GetString("WriteProtection_Result", resourceCulture);
            }
        }
        
        public static string WriteProtection_Title {
            get {
                return ResourceManager.GetString("WriteProtection_Title", resourceCulture);
            }
        }
        
        public static string WriteProtectionErrors {
            get {
                return ResourceManager.GetString("WriteProtectionErrors", resourceCulture);
            }
        }
        
        public static string WriteProtectionErrorsCumulated {
            get {
                return ResourceManager.GetString("WriteProtectionErrorsCumulated", resourceCulture);
            }
        }
        
        public static string WriteProtectionWindow_NoResults {
            get {
                return ResourceManager.GetString("WriteProtectionWindow_NoResults", resourceCulture);
            }
        }
        
        public static string WriteProtectionWindow_Result_Camera {
            get {
                return ResourceManager.GetString("WriteProtectionWindow_Result_Camera", resourceCulture);
            }
        }
        
        public static string WriteProtectionWindow_Result_End {
            get {
                return ResourceManager.GetString("WriteProtectionWindow_Result_End", resourceCulture);
            }
        }
        
        public static string WriteProtectionWindow_Result_Start {
            get {
                return ResourceManager.GetString("WriteProtectionWindow_Result_Start", resourceCulture);
            }
        }
        
        public static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
        
        public static string Zone_Dialog_Disc_Space {
            get {
                return ResourceManager.GetString("Zone_Dialog_Disc_Space", resourceCulture);
            }
        }
        
        public static string Zone_Dialog_None_Existing_Path {
            get {
                return ResourceManager.GetString("Zone_Dialog_None_Existing_Path", resourceCulture);
            }
        }
        
        public static string Zone_Dialog_None_Existing_Path_Cant_Created {
            get {
                return ResourceManager.GetString("Zone_Dialog_None_Existing_Path_Cant_Created", resourceCulture);
            }
        }
        
        public static string Zone_Dialog_None_Existing_UNC_Path {
            get {
                return ResourceManager.GetString("Zone_Dialog_None_Existing_UNC_Path", resourceCulture);
            }
        }
        
        public static string Zone_Dialog_Warning {
            get {
                return ResourceManager.GetString("Zone_Dialog_Warning", resourceCulture);
            }
        }
        
        public static string Zone_Dialog_Warning_Already_Exists {
            get {
                return ResourceManager.GetString("Zone_Dialog_Warning_Already_Exists", resourceCulture);
            }
        }
        
        public static string Zone_Dialog_Warning_Check_Size_Manually {
            get {
                return ResourceManager.GetString("Zone_Dialog_Warning_Check_Size_Manually", resourceCulture);
            }
        }
        
        public static string Zone_Dialog_Warning_Lost_Of_Recording {
            get {
                return ResourceManager.GetString("Zone_Dialog_Warning_Lost_Of_Recording", resourceCulture);
            }
        }
        
        public static string ZoomLevelProp {
            get {
                return ResourceManager.GetString("ZoomLevelProp", resourceCulture);
            }
        }
        
        public static string ZoomLevelPropSTD {
            get {
                return ResourceManager.GetString("ZoomLevelPropSTD", resourceCulture);
            }
        }
    }
}
