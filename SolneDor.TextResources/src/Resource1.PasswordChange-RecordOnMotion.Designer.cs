namespace SolneDor.TextResources {
    public partial class Resource1 {
        
        public static string PasswordChange_Password {
            get {
                return ResourceManager.GetString("PasswordChange_Password", resourceCulture);
            }
        }
        
        public static string PasswordChange_Password2 {
            get {
                return ResourceManager.GetString("PasswordChange_Password2", resourceCulture);
            }
        }
        
        public static string PasswordChange_Password2Repeat {
            get {
                return ResourceManager.GetString("PasswordChange_Password2Repeat", resourceCulture);
            }
        }
        
        public static string PasswordChange_PasswordChanged {
            get {
                return ResourceManager.GetString("PasswordChange_PasswordChanged", resourceCulture);
            }
        }
        
        public static string PasswordChange_PasswordNotChanged {
            get {
                return ResourceManager.GetString("PasswordChange_PasswordNotChanged", resourceCulture);
            }
        }
        
        public static string PasswordChange_PasswordRepeat {
            get {
                return ResourceManager.GetString("PasswordChange_PasswordRepeat", resourceCulture);
            }
        }
        
        public static string PasswordChange_SecurePasswordDefinition {
            get {
                return ResourceManager.GetString("PasswordChange_SecurePasswordDefinition", resourceCulture);
            }
        }
        
        public static string PasswordChange_Text {
            get {
                return ResourceManager.GetString("PasswordChange_Text", resourceCulture);
            }
        }
        
        public static string PasswordChange_Title {
            get {
                return ResourceManager.GetString("PasswordChange_Title", resourceCulture);
            }
        }
        
        public static string PasswordChange_UsePassword2 {
            get {
                return ResourceManager.GetString("PasswordChange_UsePassword2", resourceCulture);
            }
        }
        
        public static string PasswordChange_UseSecurePassword {
            get {
                return ResourceManager.GetString("PasswordChange_UseSecurePassword", resourceCulture);
            }
        }
        
        public static string PasswordChange_Validation_NoPassword {
            get {
                return ResourceManager.GetString("PasswordChange_Validation_NoPassword", resourceCulture);
            }
        }
        
        public static string PasswordChange_Validation_NoPassword2 {
            get {
                return ResourceManager.GetString("PasswordChange_Validation_NoPassword2", resourceCulture);
            }
        }
        
        public static string PasswordChange_Validation_Password2NotChanged {
            get {
                return ResourceManager.GetString("PasswordChange_Validation_Password2NotChanged", resourceCulture);
            }
        }
        
        public static string PasswordChange_Validation_Password2NotSecure {
            get {
                return ResourceManager.GetString("PasswordChange_Validation_Password2NotSecure", resourceCulture);
            }
        }
        
        public static string PasswordChange_Validation_PasswordNotChanged {
            get {
                return ResourceManager.GetString("PasswordChange_Validation_PasswordNotChanged", resourceCulture);
            }
        }
        
        public static string PasswordChange_Validation_PasswordNotSecure {
            get {
                return ResourceManager.GetString("PasswordChange_Validation_PasswordNotSecure", resourceCulture);
            }
        }
        
        public static string PasswordChange_Validation_Passwords2NotEqual {
            get {
                return ResourceManager.GetString("PasswordChange_Validation_Passwords2NotEqual", resourceCulture);
            }
        }
        
        public static string PasswordChange_Validation_PasswordsNotEqual {
            get {
                return ResourceManager.GetString("PasswordChange_Validation_PasswordsNotEqual", resourceCulture);
            }
        }
        
        public static string PasswordCheck_Error {
            get {
                return ResourceManager.GetString("PasswordCheck_Error", resourceCulture);
            }
        }
        
        public static string PasswordCheck_Password {
            get {
                return ResourceManager.GetString("PasswordCheck_Password", resourceCulture);
            }
        }
        
        public static string PasswordCheck_Password2 {
            get {
                return ResourceManager.GetString("PasswordCheck_Password2", resourceCulture);
            }
        }
        
        public static string PasswordCheck_Text {
            get {
                return ResourceManager.GetString("PasswordCheck_Text", resourceCulture);
            }
        }
        
        public static string PasswordCheck_Title {
            get {
                return ResourceManager.GetString("PasswordCheck_Title", resourceCulture);
            }
        }
        
        public static string PasswordCheck_Username {
            get {
                return ResourceManager.GetString("PasswordCheck_Username", resourceCulture);
            }
        }
        
        public static string PasswordCheck_Validation_InvalidPassword {
            get {
                return ResourceManager.GetString("PasswordCheck_Validation_InvalidPassword", resourceCulture);
            }
        }
        
        public static string PasswordCheck_Validation_NoPassword {
            get {
                return ResourceManager.GetString("PasswordCheck_Validation_NoPassword", resourceCulture);
            }
        }
        
        public static string PasswordDialog_Title {
            get {
                return ResourceManager.GetString("PasswordDialog_Title", resourceCulture);
            }
        }
        
        public static string PasswordForConfirmation {
            get {
                return ResourceManager.GetString("PasswordForConfirmation", resourceCulture);
            }
        }
        
        public static string PasswordPush_Failed {
            get {
                return ResourceManager.GetString("PasswordPush_Failed", resourceCulture);
            }
        }
        
        public static string PasswordPush_FailedOneCamera {
            get {
                return ResourceManager.GetString("PasswordPush_FailedOneCamera", resourceCulture);
            }
        }
        
        public static string PasswordPush_PushNewPasswordToCamera {
            get {
                return ResourceManager.GetString("PasswordPush_PushNewPasswordToCamera", resourceCulture);
            }
        }
        
        public static string PasswordPush_PushPassword {
            get {
                return ResourceManager.GetString("PasswordPush_PushPassword", resourceCulture);
            }
        }
        
        public static string PasswordPush_Question {
            get {
                return ResourceManager.GetString("PasswordPush_Question", resourceCulture);
            }
        }
        
        public static string PasswordPush_Question_Description {
            get {
                return ResourceManager.GetString("PasswordPush_Question_Description", resourceCulture);
            }
        }
        
        public static string PasswordPush_Success {
            get {
                return ResourceManager.GetString("PasswordPush_Success", resourceCulture);
            }
        }
        
        public static string PasswordPush_ToolTip {
            get {
                return ResourceManager.GetString("PasswordPush_ToolTip", resourceCulture);
            }
        }
        
        public static string PasswordWithColon {
            get {
                return ResourceManager.GetString("PasswordWithColon", resourceCulture);
            }
        }
        
        public static string Patrol_EntryNameDialogTextControlPoint {
            get {
                return ResourceManager.GetString("Patrol_EntryNameDialogTextControlPoint", resourceCulture);
            }
        }
        
        public static string Patrol_EntryNameDialogTextGroup {
            get {
                return ResourceManager.GetString("Patrol_EntryNameDialogTextGroup", resourceCulture);
            }
        }
        
        public static string Patrol_EntryNameDialogTitle {
            get {
                return ResourceManager.GetString("Patrol_EntryNameDialogTitle", resourceCulture);
            }
        }
        
        public static string Patrol_EntryNameDialogTitleControlPoint {
            get {
                return ResourceManager.GetString("Patrol_EntryNameDialogTitleControlPoint", resourceCulture);
            }
        }
        
        public static string Patrol_EntryNameDialogTitleGroup {
            get {
                return ResourceManager.GetString("Patrol_EntryNameDialogTitleGroup", resourceCulture);
            }
        }
        
        public static string PatrolAction {
            get {
                return ResourceManager.GetString("PatrolAction", resourceCulture);
            }
        }
        
        public static string PatrolConfigActionGroup {
            get {
                return ResourceManager.GetString("PatrolConfigActionGroup", resourceCulture);
            }
        }
        
        public static string PatrolConfigControlPointTitle {
            get {
                return ResourceManager.GetString("PatrolConfigControlPointTitle", resourceCulture);
            }
        }
        
        public static string PatrolConfigDelete {
            get {
                return ResourceManager.GetString("PatrolConfigDelete", resourceCulture);
            }
        }
        
        public static string PatrolConfigDown {
            get {
                return ResourceManager.GetString("PatrolConfigDown", resourceCulture);
            }
        }
        
        public static string PatrolConfigDurationPause {
            get {
                return ResourceManager.GetString("PatrolConfigDurationPause", resourceCulture);
            }
        }
        
        public static string PatrolConfigEdit {
            get {
                return ResourceManager.GetString("PatrolConfigEdit", resourceCulture);
            }
        }
        
        public static string PatrolConfigName {
            get {
                return ResourceManager.GetString("PatrolConfigName", resourceCulture);
            }
        }
        
        public static string PatrolConfigNameControlPoint {
            get {
                return ResourceManager.GetString("PatrolConfigNameControlPoint", resourceCulture);
            }
        }
        
        public static string PatrolConfigNameGroup {
            get {
                return ResourceManager.GetString("PatrolConfigNameGroup", resourceCulture);
            }
        }
        
        public static string PatrolConfigNewControlPoint {
            get {
                return ResourceManager.GetString("PatrolConfigNewControlPoint", resourceCulture);
            }
        }
        
        public static string PatrolConfigNewGroup {
            get {
                return ResourceManager.GetString("PatrolConfigNewGroup", resourceCulture);
            }
        }
        
        public static string PatrolConfigNewPause {
            get {
                return ResourceManager.GetString("PatrolConfigNewPause", resourceCulture);
            }
        }
        
        public static string PatrolConfigPauseTitle {
            get {
                return ResourceManager.GetString("PatrolConfigPauseTitle", resourceCulture);
            }
        }
        
        public static string PatrolConfigPositions {
            get {
                return ResourceManager.GetString("PatrolConfigPositions", resourceCulture);
            }
        }
        
        public static string PatrolConfigStandardPause {
            get {
                return ResourceManager.GetString("PatrolConfigStandardPause", resourceCulture);
            }
        }
        
        public static string PatrolConfigTimeDialogTitle {
            get {
                return ResourceManager.GetString("PatrolConfigTimeDialogTitle", resourceCulture);
            }
        }
        
        public static string PatrolConfigUp {
            get {
                return ResourceManager.GetString("PatrolConfigUp", resourceCulture);
            }
        }
        
        public static string PatrolConfigUseStandard {
            get {
                return ResourceManager.GetString("PatrolConfigUseStandard", resourceCulture);
            }
        }
        
        public static string PatrolConfigWindow {
            get {
                return ResourceManager.GetString("PatrolConfigWindow", resourceCulture);
            }
        }
        
        public static string PatrolConfigWindowDialogTitle {
            get {
                return ResourceManager.GetString("PatrolConfigWindowDialogTitle", resourceCulture);
            }
        }
        
        public static string PatrolControlPoint {
            get {
                return ResourceManager.GetString("PatrolControlPoint", resourceCulture);
            }
        }
        
        public static string PatrolControlPointDescription {
            get {
                return ResourceManager.GetString("PatrolControlPointDescription", resourceCulture);
            }
        }
        
        public static string PatrolControlPointMessage {
            get {
                return ResourceManager.GetString("PatrolControlPointMessage", resourceCulture);
            }
        }
        
        public static string PatrolEntryShowInFocusTile {
            get {
                return ResourceManager.GetString("PatrolEntryShowInFocusTile", resourceCulture);
            }
        }
        
        public static string PatrolEventsStart {
            get {
                return ResourceManager.GetString("PatrolEventsStart", resourceCulture);
            }
        }
        
        public static string PatrolEventsStop {
            get {
                return ResourceManager.GetString("PatrolEventsStop", resourceCulture);
            }
        }
        
        public static string PatrolGeneralConfigPage_BreakTime_W_Unit_Colon {
            get {
                return ResourceManager.GetString("PatrolGeneralConfigPage_BreakTime_W_Unit_Colon", resourceCulture);
            }
        }
        
        public static string PatrolGeneralConfigPage_GuardMode {
            get {
                return ResourceManager.GetString("PatrolGeneralConfigPage_GuardMode", resourceCulture);
            }
        }
        
        public static string PatrolGeneralConfigPage_Name_Colon {
            get {
                return ResourceManager.GetString("PatrolGeneralConfigPage_Name_Colon", resourceCulture);
            }
        }
        
        public static string PatrolGroupDefaultName {
            get {
                return ResourceManager.GetString("PatrolGroupDefaultName", resourceCulture);
            }
        }
        
        public static string PatrolLoopEnabled {
            get {
                return ResourceManager.GetString("PatrolLoopEnabled", resourceCulture);
            }
        }
        
        public static string PatrolNoneSelected {
            get {
                return ResourceManager.GetString("PatrolNoneSelected", resourceCulture);
            }
        }
        
        public static string PatrolPaused {
            get {
                return ResourceManager.GetString("PatrolPaused", resourceCulture);
            }
        }
        
        public static string Patrols {
            get {
                return ResourceManager.GetString("Patrols", resourceCulture);
            }
        }
        
        public static string PatrolsControl_Break {
            get {
                return ResourceManager.GetString("PatrolsControl_Break", resourceCulture);
            }
        }
        
        public static string PatrolsControl_Play {
            get {
                return ResourceManager.GetString("PatrolsControl_Play", resourceCulture);
            }
        }
        
        public static string PatrolSelected {
            get {
                return ResourceManager.GetString("PatrolSelected", resourceCulture);
            }
        }
        
        public static string PatrolSelectedWithTimer {
            get {
                return ResourceManager.GetString("PatrolSelectedWithTimer", resourceCulture);
            }
        }
        
        public static string PatrolSettingsWarningTitle {
            get {
                return ResourceManager.GetString("PatrolSettingsWarningTitle", resourceCulture);
            }
        }
        
        public static string PatrolShowAllInFocusTile {
            get {
                return ResourceManager.GetString("PatrolShowAllInFocusTile", resourceCulture);
            }
        }
        
        public static string PatrolShowInFocusTile {
            get {
                return ResourceManager.GetString("PatrolShowInFocusTile", resourceCulture);
            }
        }
        
        public static string PatrolShowInMainWindow {
            get {
                return ResourceManager.GetString("PatrolShowInMainWindow", resourceCulture);
            }
        }
        
        public static string PatrolShowInWindow {
            get {
                return ResourceManager.GetString("PatrolShowInWindow", resourceCulture);
            }
        }
        
        public static string PatrolStarted {
            get {
                return ResourceManager.GetString("PatrolStarted", resourceCulture);
            }
        }
        
        public static string PatrolsWindow_Loop {
            get {
                return ResourceManager.GetString("PatrolsWindow_Loop", resourceCulture);
            }
        }
        
        public static string PatrolsWindow_Start {
            get {
                return ResourceManager.GetString("PatrolsWindow_Start", resourceCulture);
            }
        }
        
        public static string PatrolsWindow_Stop {
            get {
                return ResourceManager.GetString("PatrolsWindow_Stop", resourceCulture);
            }
        }
        
        public static string PatrolsWindow_Wait {
            get {
                return ResourceManager.GetString("PatrolsWindow_Wait", resourceCulture);
            }
        }
        
        public static string PatrolTriggeredAndPTZSetWarning {
            get {
                return ResourceManager.GetString("PatrolTriggeredAndPTZSetWarning", resourceCulture);
            }
        }
        
        public static string PatrolWaitCustom {
            get {
                return ResourceManager.GetString("PatrolWaitCustom", resourceCulture);
            }
        }
        
        public static string PatrolWaitDefault {
            get {
                return ResourceManager.GetString("PatrolWaitDefault", resourceCulture);
            }
        }
        
        public static string Period {
            get {
                return ResourceManager.GetString("Period", resourceCulture);
            }
        }
        
        public static string PhoneWindow_AcceptCall {
            get {
                return ResourceManager.GetString("PhoneWindow_AcceptCall", resourceCulture);
            }
        }
        
        public static string PhoneWindow_Button {
            get {
                return ResourceManager.GetString("PhoneWindow_Button", resourceCulture);
            }
        }
        
        public static string PhoneWindow_ButtonCall {
            get {
                return ResourceManager.GetString("PhoneWindow_ButtonCall", resourceCulture);
            }
        }
        
        public static string PhoneWindow_HangUp {
            get {
                return ResourceManager.GetString("PhoneWindow_HangUp", resourceCulture);
            }
        }
        
        public static string PhoneWindow_MuteMicrophone {
            get {
                return ResourceManager.GetString("PhoneWindow_MuteMicrophone", resourceCulture);
            }
        }
        
        public static string PhoneWindow_MuteSpeaker {
            get {
                return ResourceManager.GetString("PhoneWindow_MuteSpeaker", resourceCulture);
            }
        }
        
        public static string PhoneWindow_Refuse {
            get {
                return ResourceManager.GetString("PhoneWindow_Refuse", resourceCulture);
            }
        }
        
        public static string PhoneWindow_Title_SIP {
            get {
                return ResourceManager.GetString("PhoneWindow_Title_SIP", resourceCulture);
            }
        }
        
        public static string Picturesexport_Export {
            get {
                return ResourceManager.GetString("Picturesexport_Export", resourceCulture);
            }
        }
        
        public static string Picturesexport_Name_Colon {
            get {
                return ResourceManager.GetString("Picturesexport_Name_Colon", resourceCulture);
            }
        }
        
        public static string Picturesexport_Path_Colon {
            get {
                return ResourceManager.GetString("Picturesexport_Path_Colon", resourceCulture);
            }
        }
        
        public static string PicturesexportComprassion {
            get {
                return ResourceManager.GetString("PicturesexportComprassion", resourceCulture);
            }
        }
        
        public static string PicturesexportFormat {
            get {
                return ResourceManager.GetString("PicturesexportFormat", resourceCulture);
            }
        }
        
        public static string PicturesexportOption {
            get {
                return ResourceManager.GetString("PicturesexportOption", resourceCulture);
            }
        }
        
        public static string PicturesexportSequenz {
            get {
                return ResourceManager.GetString("PicturesexportSequenz", resourceCulture);
            }
        }
        
        public static string PluginDetails {
            get {
                return ResourceManager.GetString("PluginDetails", resourceCulture);
            }
        }
        
        public static string PluginNotCertifiedCaption {
            get {
                return ResourceManager.GetString("PluginNotCertifiedCaption", resourceCulture);
            }
        }
        
        public static string PluginNotCertifiedMessage {
            get {
                return ResourceManager.GetString("PluginNotCertifiedMessage", resourceCulture);
            }
        }
        
        public static string Plus15min {
            get {
                return ResourceManager.GetString("Plus15min", resourceCulture);
            }
        }
        
        public static string Port {
            get {
                return ResourceManager.GetString("Port", resourceCulture);
            }
        }
        
        public static string PortWithColon {
            get {
                return ResourceManager.GetString("PortWithColon", resourceCulture);
            }
        }
        
        public static string Position {
            get {
                return ResourceManager.GetString("Position", resourceCulture);
            }
        }
        
        public static string PreRecordingDuration_Unit_Colon {
            get {
                return ResourceManager.GetString("PreRecordingDuration_Unit_Colon", resourceCulture);
            }
        }
        
        public static string PreSetConfigName {
            get {
                return ResourceManager.GetString("PreSetConfigName", resourceCulture);
            }
        }
        
        public static string PreSetConfigNameInput {
            get {
                return ResourceManager.GetString("PreSetConfigNameInput", resourceCulture);
            }
        }
        
        public static string PreSetConfigNewCameraPosition {
            get {
                return ResourceManager.GetString("PreSetConfigNewCameraPosition", resourceCulture);
            }
        }
        
        public static string PreSetConfigVSourceGrandEyeMaxPresets {
            get {
                return ResourceManager.GetString("PreSetConfigVSourceGrandEyeMaxPresets", resourceCulture);
            }
        }
        
        public static string PrintChart_Print {
            get {
                return ResourceManager.GetString("PrintChart_Print", resourceCulture);
            }
        }
        
        public static string PrintChart_PrintButton {
            get {
                return ResourceManager.GetString("PrintChart_PrintButton", resourceCulture);
            }
        }
        
        public static string PrintChart_PrintInfo {
            get {
                return ResourceManager.GetString("PrintChart_PrintInfo", resourceCulture);
            }
        }
        
        public static string PrintChartViewModel_NoCharts {
            get {
                return ResourceManager.GetString("PrintChartViewModel_NoCharts", resourceCulture);
            }
        }
        
        public static string PrintDialogCamera {
            get {
                return ResourceManager.GetString("PrintDialogCamera", resourceCulture);
            }
        }
        
        public static string PrintDialogComment {
            get {
                return ResourceManager.GetString("PrintDialogComment", resourceCulture);
            }
        }
        
        public static string PrintDialogHeadertext {
            get {
                return ResourceManager.GetString("PrintDialogHeadertext", resourceCulture);
            }
        }
        
        public static string PrintDialogPrintTime {
            get {
                return ResourceManager.GetString("PrintDialogPrintTime", resourceCulture);
            }
        }
        
        public static string PrintDialogRecordingTime {
            get {
                return ResourceManager.GetString("PrintDialogRecordingTime", resourceCulture);
            }
        }
        
        public static string PrintDialogUsername {
            get {
                return ResourceManager.GetString("PrintDialogUsername", resourceCulture);
            }
        }
        
        public static string ProblemStepsReporter {
            get {
                return ResourceManager.GetString("ProblemStepsReporter", resourceCulture);
            }
        }
        
        public static string ProductIDViewMessage {
            get {
                return ResourceManager.GetString("ProductIDViewMessage", resourceCulture);
            }
        }
        
        public static string ProductIDViewMessage_link {
            get {
                return ResourceManager.GetString("ProductIDViewMessage_link", resourceCulture);
            }
        }
        
        public static string ProductIDViewMessageStartup {
            get {
                return ResourceManager.GetString("ProductIDViewMessageStartup", resourceCulture);
            }
        }
        
        public static string ProductIDViewProductID {
            get {
                return ResourceManager.GetString("ProductIDViewProductID", resourceCulture);
            }
        }
        
        public static string ProductIDViewTitle {
            get {
                return ResourceManager.GetString("ProductIDViewTitle", resourceCulture);
            }
        }
        
        public static string ProductName {
            get {
                return ResourceManager.GetString("ProductName", resourceCulture);
            }
        }
        
        public static string ProductNameBVI {
            get {
                return ResourceManager.GetString("ProductNameBVI", resourceCulture);
            }
        }
        
        public static string ProductNameBVIServer {
            get {
                return ResourceManager.GetString("ProductNameBVIServer", resourceCulture);
            }
        }
        
        public static string Profile {
            get {
                return ResourceManager.GetString("Profile", resourceCulture);
            }
        }
        
        public static string Profile_RangeFPS {
            get {
                return ResourceManager.GetString("Profile_RangeFPS", resourceCulture);
            }
        }
        
        public static string ProfileChange_ProfileChanged {
            get {
                return ResourceManager.GetString("ProfileChange_ProfileChanged", resourceCulture);
            }
        }
        
        public static string ProfileWindow_PlsSelectProfile {
            get {
                return ResourceManager.GetString("ProfileWindow_PlsSelectProfile", resourceCulture);
            }
        }
        
        public static string ProfileWindow_Title {
            get {
                return ResourceManager.GetString("ProfileWindow_Title", resourceCulture);
            }
        }
        
        public static string Program_Administrator {
            get {
                return ResourceManager.GetString("Program_Administrator", resourceCulture);
            }
        }
        
        public static string Program_Administrator_False {
            get {
                return ResourceManager.GetString("Program_Administrator_False", resourceCulture);
            }
        }
        
        public static string Program_Administrator_True {
            get {
                return ResourceManager.GetString("Program_Administrator_True", resourceCulture);
            }
        }
        
        public static string Program_Date {
            get {
                return ResourceManager.GetString("Program_Date", resourceCulture);
            }
        }
        
        public static string Program_INR {
            get {
                return ResourceManager.GetString("Program_INR", resourceCulture);
            }
        }
        
        public static string Program_LicenseInformations {
            get {
                return ResourceManager.GetString("Program_LicenseInformations", resourceCulture);
            }
        }
        
        public static string Program_LicenseInformations_CompleteInformations {
            get {
                return ResourceManager.GetString("Program_LicenseInformations_CompleteInformations", resourceCulture);
            }
        }
        
        public static string Program_OperatingSystem {
            get {
                return ResourceManager.GetString("Program_OperatingSystem", resourceCulture);
            }
        }
        
        public static string Program_PasswordValidity {
            get {
                return ResourceManager.GetString("Program_PasswordValidity", resourceCulture);
            }
        }
        
        public static string Program_PasswordValidity_Unlimited {
            get {
                return ResourceManager.GetString("Program_PasswordValidity_Unlimited", resourceCulture);
            }
        }
        
        public static string Program_Process {
            get {
                return ResourceManager.GetString("Program_Process", resourceCulture);
            }
        }
        
        public static string Program_Profile {
            get {
                return ResourceManager.GetString("Program_Profile", resourceCulture);
            }
        }
        
        public static string Program_Program {
            get {
                return ResourceManager.GetString("Program_Program", resourceCulture);
            }
        }
        
        public static string Program_Server {
            get {
                return ResourceManager.GetString("Program_Server", resourceCulture);
            }
        }
        
        public static string Program_System {
            get {
                return ResourceManager.GetString("Program_System", resourceCulture);
            }
        }
        
        public static string Program_Title {
            get {
                return ResourceManager.GetString("Program_Title", resourceCulture);
            }
        }
        
        public static string Program_User {
            get {
                return ResourceManager.GetString("Program_User", resourceCulture);
            }
        }
        
        public static string Program_UserName {
            get {
                return ResourceManager.GetString("Program_UserName", resourceCulture);
            }
        }
        
        public static string Program_Version {
            get {
                return ResourceManager.GetString("Program_Version", resourceCulture);
            }
        }
        
        public static string ProgressBar_Titel {
            get {
                return ResourceManager.GetString("ProgressBar_Titel", resourceCulture);
            }
        }
        
        public static string ProgressBar_Titel_LPRExport {
            get {
                return ResourceManager.GetString("ProgressBar_Titel_LPRExport", resourceCulture);
            }
        }
        
        public static string ProgressBar_Titel_LPRImport {
            get {
                return ResourceManager.GetString("ProgressBar_Titel_LPRImport", resourceCulture);
            }
        }
        
        public static string ProgressBarCaption {
            get {
                return ResourceManager.GetString("ProgressBarCaption", resourceCulture);
            }
        }
        
        public static string PTZAddUserPresetError {
            get {
                return ResourceManager.GetString("PTZAddUserPresetError", resourceCulture);
            }
        }
        
        public static string PTZAutoFocus {
            get {
                return ResourceManager.GetString("PTZAutoFocus", resourceCulture);
            }
        }
        
        public static string PtzControlledBy {
            get {
                return ResourceManager.GetString("PtzControlledBy", resourceCulture);
            }
        }
        
        public static string PTZDeletePresetError {
            get {
                return ResourceManager.GetString("PTZDeletePresetError", resourceCulture);
            }
        }
        
        public static string PTZFocusFar {
            get {
                return ResourceManager.GetString("PTZFocusFar", resourceCulture);
            }
        }
        
        public static string PTZFocusNear {
            get {
                return ResourceManager.GetString("PTZFocusNear", resourceCulture);
            }
        }
        
        public static string PTZIrisAuto {
            get {
                return ResourceManager.GetString("PTZIrisAuto", resourceCulture);
            }
        }
        
        public static string PTZIrisMinus {
            get {
                return ResourceManager.GetString("PTZIrisMinus", resourceCulture);
            }
        }
        
        public static string PTZIrisPlus {
            get {
                return ResourceManager.GetString("PTZIrisPlus", resourceCulture);
            }
        }
        
        public static string PTZPresetAdminPreset {
            get {
                return ResourceManager.GetString("PTZPresetAdminPreset", resourceCulture);
            }
        }
        
        public static string PTZPresetNameWithUserInfoFormat {
            get {
                return ResourceManager.GetString("PTZPresetNameWithUserInfoFormat", resourceCulture);
            }
        }
        
        public static string PTZPresetUserPreset {
            get {
                return ResourceManager.GetString("PTZPresetUserPreset", resourceCulture);
            }
        }
        
        public static string PTZZoomMinus {
            get {
                return ResourceManager.GetString("PTZZoomMinus", resourceCulture);
            }
        }
        
        public static string PTZZoomPlus {
            get {
                return ResourceManager.GetString("PTZZoomPlus", resourceCulture);
            }
        }
        
        public static string PZTViewModel_Msg_HomePositionDeletion {
            get {
                return ResourceManager.GetString("PZTViewModel_Msg_HomePositionDeletion", resourceCulture);
            }
        }
        
        public static string PZTViewModel_NoPermissionDeletePtzPreset {
            get {
                return ResourceManager.GetString("PZTViewModel_NoPermissionDeletePtzPreset", resourceCulture);
            }
        }
        
        public static string NorneLiaErrorMessage {
            get {
                return ResourceManager.GetString("NorneLiaErrorMessage", resourceCulture);
            }
        }
        
        public static string NorneLiaTitle {
            get {
                return ResourceManager.GetString("NorneLiaTitle", resourceCulture);
            }
        }
        
        public static string NorneLiaTooltip {
            get {
                return ResourceManager.GetString("NorneLiaTooltip", resourceCulture);
            }
        }
        
        public static string Lanratra_Url {
            get {
                return ResourceManager.GetString("Lanratra_Url", resourceCulture);
            }
        }
        
        public static string Querys_Querys {
            get {
                return ResourceManager.GetString("Querys_Querys", resourceCulture);
            }
        }
        
        public static string Querys_UpdateButton {
            get {
                return ResourceManager.GetString("Querys_UpdateButton", resourceCulture);
            }
        }
        
        public static string QuerysViewModel_MultipleQuerys {
            get {
                return ResourceManager.GetString("QuerysViewModel_MultipleQuerys", resourceCulture);
            }
        }
        
        public static string QuerysViewModel_NoQuery {
            get {
                return ResourceManager.GetString("QuerysViewModel_NoQuery", resourceCulture);
            }
        }
        
        public static string QuerysViewModel_SaveButton {
            get {
                return ResourceManager.GetString("QuerysViewModel_SaveButton", resourceCulture);
            }
        }
        
        public static string RadioButtonHumanExport {
            get {
                return ResourceManager.GetString("RadioButtonHumanExport", resourceCulture);
            }
        }
        
        public static string RadioButtonMachineExport {
            get {
                return ResourceManager.GetString("RadioButtonMachineExport", resourceCulture);
            }
        }
        
        public static string RE_BackupPassEmpty {
            get {
                return ResourceManager.GetString("RE_BackupPassEmpty", resourceCulture);
            }
        }
        
        public static string RE_BackupPathEmpty {
            get {
                return ResourceManager.GetString("RE_BackupPathEmpty", resourceCulture);
            }
        }
        
        public static string RE_DeleteDescription {
            get {
                return ResourceManager.GetString("RE_DeleteDescription", resourceCulture);
            }
        }
        
        public static string RE_DeleteError {
            get {
                return ResourceManager.GetString("RE_DeleteError", resourceCulture);
            }
        }
        
        public static string RE_DeleteMessage {
            get {
                return ResourceManager.GetString("RE_DeleteMessage", resourceCulture);
            }
        }
        
        public static string RE_ManualExportPassEmpty {
            get {
                return ResourceManager.GetString("RE_ManualExportPassEmpty", resourceCulture);
            }
        }
        
        public static string RE_NotRegistered {
            get {
                return ResourceManager.GetString("RE_NotRegistered", resourceCulture);
            }
        }
        
        public static string ReceiverOrCameraEmptyDescription {
            get {
                return ResourceManager.GetString("ReceiverOrCameraEmptyDescription", resourceCulture);
            }
        }
        
        public static string ReceiverOrCameraEmptyMessage {
            get {
                return ResourceManager.GetString("ReceiverOrCameraEmptyMessage", resourceCulture);
            }
        }
        
        public static string RecentWithColon {
            get {
                return ResourceManager.GetString("RecentWithColon", resourceCulture);
            }
        }
        
        public static string RecordOnMotion_AlarmRecordingNotEnabledWarning {
            get {
                return ResourceManager.GetString("RecordOnMotion_AlarmRecordingNotEnabledWarning", resourceCulture);
            }
        }
        
        public static string RecordOnMotion_Enable {
            get {
                return ResourceManager.GetString("RecordOnMotion_Enable", resourceCulture);
            }
        }
        
        public static string RecordOnMotion_Name {
            get {
                return ResourceManager.GetString("RecordOnMotion_Name", resourceCulture);
            }
        }
        
        public static string RecordOnMotion_postAlarmDuration {
            get {
                return ResourceManager.GetString("RecordOnMotion_postAlarmDuration", resourceCulture);
            }
        }
        
        public static string RecordOnMotion_preAlarmDuration {
            get {
                return ResourceManager.GetString("RecordOnMotion_preAlarmDuration", resourceCulture);
            }
        }
        
        public static string RecordOnMotion_Warning_BothMD_Activated {
            get {
                return ResourceManager.GetString("RecordOnMotion_Warning_BothMD_Activated", resourceCulture);
            }
        }
    }
}
