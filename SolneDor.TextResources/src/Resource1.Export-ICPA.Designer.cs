namespace SolneDor.TextResources {
    public partial class Resource1 {

        public static string Export_InvalidTime {
            get {
                return ResourceManager.GetString("Export_InvalidTime", resourceCulture);
            }
        }

        public static string Export_JpegToClient {
            get {
                return ResourceManager.GetString("Export_JpegToClient", resourceCulture);
            }
        }

        public static string Export_NativeExportClient {
            get {
                return ResourceManager.GetString("Export_NativeExportClient", resourceCulture);
            }
        }

        public static string Export_NativeExportServer {
            get {
                return ResourceManager.GetString("Export_NativeExportServer", resourceCulture);
            }
        }

        public static string Export_NoVideoSource {
            get {
                return ResourceManager.GetString("Export_NoVideoSource", resourceCulture);
            }
        }

        public static string Export_OrganizeVideoExport {
            get {
                return ResourceManager.GetString("Export_OrganizeVideoExport", resourceCulture);
            }
        }

        public static string Export_Password {
            get {
                return ResourceManager.GetString("Export_Password", resourceCulture);
            }
        }

        public static string Export_Password_Resetted {
            get {
                return ResourceManager.GetString("Export_Password_Resetted", resourceCulture);
            }
        }

        public static string Export_RecordingAlarm {
            get {
                return ResourceManager.GetString("Export_RecordingAlarm", resourceCulture);
            }
        }

        public static string Export_RecordingStandard {
            get {
                return ResourceManager.GetString("Export_RecordingStandard", resourceCulture);
            }
        }

        public static string Export_Running {
            get {
                return ResourceManager.GetString("Export_Running", resourceCulture);
            }
        }

        public static string Export_ScheduleDateTime {
            get {
                return ResourceManager.GetString("Export_ScheduleDateTime", resourceCulture);
            }
        }

        public static string Export_SplitFolderSize {
            get {
                return ResourceManager.GetString("Export_SplitFolderSize", resourceCulture);
            }
        }

        public static string Export_SplitFolderSizeCustom {
            get {
                return ResourceManager.GetString("Export_SplitFolderSizeCustom", resourceCulture);
            }
        }

        public static string Export_SplitMaximumSize {
            get {
                return ResourceManager.GetString("Export_SplitMaximumSize", resourceCulture);
            }
        }

        public static string Export_SplitMaximumSizeUnit {
            get {
                return ResourceManager.GetString("Export_SplitMaximumSizeUnit", resourceCulture);
            }
        }

        public static string Export_Title {
            get {
                return ResourceManager.GetString("Export_Title", resourceCulture);
            }
        }

        public static string Export_Type {
            get {
                return ResourceManager.GetString("Export_Type", resourceCulture);
            }
        }

        public static string Export_UseBandwidthLimit {
            get {
                return ResourceManager.GetString("Export_UseBandwidthLimit", resourceCulture);
            }
        }

        public static string Export_UseSchedule {
            get {
                return ResourceManager.GetString("Export_UseSchedule", resourceCulture);
            }
        }

        public static string Export_UseSplit {
            get {
                return ResourceManager.GetString("Export_UseSplit", resourceCulture);
            }
        }

        public static string Export_UseStandardPassword {
            get {
                return ResourceManager.GetString("Export_UseStandardPassword", resourceCulture);
            }
        }

        public static string Export_Validation_DeselectPrivacyMask {
            get {
                return ResourceManager.GetString("Export_Validation_DeselectPrivacyMask", resourceCulture);
            }
        }

        public static string Export_Validation_LowMaximumSize {
            get {
                return ResourceManager.GetString("Export_Validation_LowMaximumSize", resourceCulture);
            }
        }

        public static string Export_Validation_NoCameras {
            get {
                return ResourceManager.GetString("Export_Validation_NoCameras", resourceCulture);
            }
        }

        public static string Export_Validation_NoDefaultPassword {
            get {
                return ResourceManager.GetString("Export_Validation_NoDefaultPassword", resourceCulture);
            }
        }

        public static string Export_Validation_NoExportPath {
            get {
                return ResourceManager.GetString("Export_Validation_NoExportPath", resourceCulture);
            }
        }

        public static string Export_Validation_NoPassword {
            get {
                return ResourceManager.GetString("Export_Validation_NoPassword", resourceCulture);
            }
        }

        public static string Export_Validation_NoRecordingMode {
            get {
                return ResourceManager.GetString("Export_Validation_NoRecordingMode", resourceCulture);
            }
        }

        public static string Export_Validation_OldDefaultPassword {
            get {
                return ResourceManager.GetString("Export_Validation_OldDefaultPassword", resourceCulture);
            }
        }

        public static string Export_Validation_PasswordsNotEqual {
            get {
                return ResourceManager.GetString("Export_Validation_PasswordsNotEqual", resourceCulture);
            }
        }

        public static string Export_Validation_StartInFuture {
            get {
                return ResourceManager.GetString("Export_Validation_StartInFuture", resourceCulture);
            }
        }

        public static string Export_Validation_StartInFutureScheduled {
            get {
                return ResourceManager.GetString("Export_Validation_StartInFutureScheduled", resourceCulture);
            }
        }

        public static string Export_WaitingForFreeSlot {
            get {
                return ResourceManager.GetString("Export_WaitingForFreeSlot", resourceCulture);
            }
        }

        public static string ExportConfiguration {
            get {
                return ResourceManager.GetString("ExportConfiguration", resourceCulture);
            }
        }

        public static string ExportConfigurationWithColon {
            get {
                return ResourceManager.GetString("ExportConfigurationWithColon", resourceCulture);
            }
        }

        public static string ExportData_CSV {
            get {
                return ResourceManager.GetString("ExportData_CSV", resourceCulture);
            }
        }

        public static string ExportData_Excel {
            get {
                return ResourceManager.GetString("ExportData_Excel", resourceCulture);
            }
        }

        public static string ExportData_Export {
            get {
                return ResourceManager.GetString("ExportData_Export", resourceCulture);
            }
        }

        public static string ExportData_ExportButton {
            get {
                return ResourceManager.GetString("ExportData_ExportButton", resourceCulture);
            }
        }

        public static string ExportData_PDF {
            get {
                return ResourceManager.GetString("ExportData_PDF", resourceCulture);
            }
        }

        public static string ExportDataViewModel_NoQuerySelected {
            get {
                return ResourceManager.GetString("ExportDataViewModel_NoQuerySelected", resourceCulture);
            }
        }

        public static string ExportDesignerConfirmationWarning {
            get {
                return ResourceManager.GetString("ExportDesignerConfirmationWarning", resourceCulture);
            }
        }

        public static string ExportDesignerLoadConfiguration {
            get {
                return ResourceManager.GetString("ExportDesignerLoadConfiguration", resourceCulture);
            }
        }

        public static string ExportDesignerLoadConfigurationConfirmation {
            get {
                return ResourceManager.GetString("ExportDesignerLoadConfigurationConfirmation", resourceCulture);
            }
        }

        public static string ExportDesignerLoadConfigurationFailed {
            get {
                return ResourceManager.GetString("ExportDesignerLoadConfigurationFailed", resourceCulture);
            }
        }

        public static string ExportDesignerLoadConfigurationWrongFormat {
            get {
                return ResourceManager.GetString("ExportDesignerLoadConfigurationWrongFormat", resourceCulture);
            }
        }

        public static string ExportDesignerLoadConfigurationWrongInstallation {
            get {
                return ResourceManager.GetString("ExportDesignerLoadConfigurationWrongInstallation", resourceCulture);
            }
        }

        public static string ExportDesignerLoadRemoveSequences {
            get {
                return ResourceManager.GetString("ExportDesignerLoadRemoveSequences", resourceCulture);
            }
        }

        public static string ExportDesignerNewConfigurationConfirmation {
            get {
                return ResourceManager.GetString("ExportDesignerNewConfigurationConfirmation", resourceCulture);
            }
        }

        public static string ExportDesignerOpenFailed {
            get {
                return ResourceManager.GetString("ExportDesignerOpenFailed", resourceCulture);
            }
        }

        public static string ExportPreparationDeleteDescription {
            get {
                return ResourceManager.GetString("ExportPreparationDeleteDescription", resourceCulture);
            }
        }

        public static string ExportPreparationEditor {
            get {
                return ResourceManager.GetString("ExportPreparationEditor", resourceCulture);
            }
        }

        public static string ExportPreparationSavedWithResult {
            get {
                return ResourceManager.GetString("ExportPreparationSavedWithResult", resourceCulture);
            }
        }

        public static string ExportStatus_Camera {
            get {
                return ResourceManager.GetString("ExportStatus_Camera", resourceCulture);
            }
        }

        public static string ExportStatus_CameraMultiFormat {
            get {
                return ResourceManager.GetString("ExportStatus_CameraMultiFormat", resourceCulture);
            }
        }

        public static string ExportStatus_ClientPreparing_Data {
            get {
                return ResourceManager.GetString("ExportStatus_ClientPreparing_Data", resourceCulture);
            }
        }

        public static string ExportStatus_ClientPreparing_DataFormat {
            get {
                return ResourceManager.GetString("ExportStatus_ClientPreparing_DataFormat", resourceCulture);
            }
        }

        public static string ExportStatus_ClientPreparing_Message {
            get {
                return ResourceManager.GetString("ExportStatus_ClientPreparing_Message", resourceCulture);
            }
        }

        public static string ExportStatus_ClientTransfering_Data {
            get {
                return ResourceManager.GetString("ExportStatus_ClientTransfering_Data", resourceCulture);
            }
        }

        public static string ExportStatus_ClientTransfering_DataFormat {
            get {
                return ResourceManager.GetString("ExportStatus_ClientTransfering_DataFormat", resourceCulture);
            }
        }

        public static string ExportStatus_ClientTransfering_Duration {
            get {
                return ResourceManager.GetString("ExportStatus_ClientTransfering_Duration", resourceCulture);
            }
        }

        public static string ExportStatus_ClientTransfering_DurationFormat {
            get {
                return ResourceManager.GetString("ExportStatus_ClientTransfering_DurationFormat", resourceCulture);
            }
        }

        public static string ExportStatus_ClientTransfering_Message {
            get {
                return ResourceManager.GetString("ExportStatus_ClientTransfering_Message", resourceCulture);
            }
        }

        public static string ExportStatus_Server_Data {
            get {
                return ResourceManager.GetString("ExportStatus_Server_Data", resourceCulture);
            }
        }

        public static string ExportStatus_Server_DataFormat {
            get {
                return ResourceManager.GetString("ExportStatus_Server_DataFormat", resourceCulture);
            }
        }

        public static string ExportStatus_Server_Message {
            get {
                return ResourceManager.GetString("ExportStatus_Server_Message", resourceCulture);
            }
        }

        public static string ExportStatus_Title {
            get {
                return ResourceManager.GetString("ExportStatus_Title", resourceCulture);
            }
        }

        public static string ExportStatus_UnitGigabyte {
            get {
                return ResourceManager.GetString("ExportStatus_UnitGigabyte", resourceCulture);
            }
        }

        public static string ExtDevice_CameraAndProfileMissing {
            get {
                return ResourceManager.GetString("ExtDevice_CameraAndProfileMissing", resourceCulture);
            }
        }

        public static string ExtDevice_CameraMissing {
            get {
                return ResourceManager.GetString("ExtDevice_CameraMissing", resourceCulture);
            }
        }

        public static string ExtDevice_ParameterInvalid {
            get {
                return ResourceManager.GetString("ExtDevice_ParameterInvalid", resourceCulture);
            }
        }

        public static string ExtDevice_ParamterMissing {
            get {
                return ResourceManager.GetString("ExtDevice_ParamterMissing", resourceCulture);
            }
        }

        public static string EyeMenuToolTip {
            get {
                return ResourceManager.GetString("EyeMenuToolTip", resourceCulture);
            }
        }

        public static string Failed7z {
            get {
                return ResourceManager.GetString("Failed7z", resourceCulture);
            }
        }

        public static string FileDialogFilterWav {
            get {
                return ResourceManager.GetString("FileDialogFilterWav", resourceCulture);
            }
        }

        public static string FileNotFound {
            get {
                return ResourceManager.GetString("FileNotFound", resourceCulture);
            }
        }

        public static string FilterSaveFileDialogAll {
            get {
                return ResourceManager.GetString("FilterSaveFileDialogAll", resourceCulture);
            }
        }

        public static string FilterSaveFileDialogJPEG {
            get {
                return ResourceManager.GetString("FilterSaveFileDialogJPEG", resourceCulture);
            }
        }

        public static string FirmwarePush_FirmwareAlreadyExists {
            get {
                return ResourceManager.GetString("FirmwarePush_FirmwareAlreadyExists", resourceCulture);
            }
        }

        public static string FirmwarePush_FirmwareCheckFailed {
            get {
                return ResourceManager.GetString("FirmwarePush_FirmwareCheckFailed", resourceCulture);
            }
        }

        public static string FirmwarePush_FirmwareDeleteFailed {
            get {
                return ResourceManager.GetString("FirmwarePush_FirmwareDeleteFailed", resourceCulture);
            }
        }

        public static string FirmwarePush_FirmwareDeleteSuccessful {
            get {
                return ResourceManager.GetString("FirmwarePush_FirmwareDeleteSuccessful", resourceCulture);
            }
        }

        public static string FirmwarePush_FirmwareDoesNotExists {
            get {
                return ResourceManager.GetString("FirmwarePush_FirmwareDoesNotExists", resourceCulture);
            }
        }

        public static string FirmwarePush_FirmwareSendFailed {
            get {
                return ResourceManager.GetString("FirmwarePush_FirmwareSendFailed", resourceCulture);
            }
        }

        public static string FirmwarePush_FirmwareSendSuccessful {
            get {
                return ResourceManager.GetString("FirmwarePush_FirmwareSendSuccessful", resourceCulture);
            }
        }

        public static string FocusTile {
            get {
                return ResourceManager.GetString("FocusTile", resourceCulture);
            }
        }

        public static string FolderDoesNotExist {
            get {
                return ResourceManager.GetString("FolderDoesNotExist", resourceCulture);
            }
        }

        public static string Font_Colors {
            get {
                return ResourceManager.GetString("Font_Colors", resourceCulture);
            }
        }

        public static string Font_Size {
            get {
                return ResourceManager.GetString("Font_Size", resourceCulture);
            }
        }

        public static string FormatWithColon {
            get {
                return ResourceManager.GetString("FormatWithColon", resourceCulture);
            }
        }

        public static string FrameRate_Unit_Fps_Colon {
            get {
                return ResourceManager.GetString("FrameRate_Unit_Fps_Colon", resourceCulture);
            }
        }

        public static string Friday {
            get {
                return ResourceManager.GetString("Friday", resourceCulture);
            }
        }

        public static string Friday_Short {
            get {
                return ResourceManager.GetString("Friday_Short", resourceCulture);
            }
        }

        public static string From {
            get {
                return ResourceManager.GetString("From", resourceCulture);
            }
        }

        public static string Fvideos {
            get {
                return ResourceManager.GetString("Fvideos", resourceCulture);
            }
        }

        public static string GatewayServiceConfigPageView_IP_Check {
            get {
                return ResourceManager.GetString("GatewayServiceConfigPageView_IP_Check", resourceCulture);
            }
        }

        public static string GatewayServiceConfigPageView_NodeJS_Port {
            get {
                return ResourceManager.GetString("GatewayServiceConfigPageView_NodeJS_Port", resourceCulture);
            }
        }

        public static string GatewayServiceConfigPageView_RTSP_Port {
            get {
                return ResourceManager.GetString("GatewayServiceConfigPageView_RTSP_Port", resourceCulture);
            }
        }

        public static string GatewayServiceConfigPageView_SOAP_IP_Adress {
            get {
                return ResourceManager.GetString("GatewayServiceConfigPageView_SOAP_IP_Adress", resourceCulture);
            }
        }

        public static string GatewayServiceConfigPageView_SOAP_IP_Adress_Hint {
            get {
                return ResourceManager.GetString("GatewayServiceConfigPageView_SOAP_IP_Adress_Hint", resourceCulture);
            }
        }

        public static string GatewayServiceConfigPageView_SOAP_Port {
            get {
                return ResourceManager.GetString("GatewayServiceConfigPageView_SOAP_Port", resourceCulture);
            }
        }

        public static string General_Invalid {
            get {
                return ResourceManager.GetString("General_Invalid", resourceCulture);
            }
        }

        public static string General_Options {
            get {
                return ResourceManager.GetString("General_Options", resourceCulture);
            }
        }

        public static string General_ServerProblem_PleaseEnterManually_Desc {
            get {
                return ResourceManager.GetString("General_ServerProblem_PleaseEnterManually_Desc", resourceCulture);
            }
        }

        public static string General_ServerProblem_PleaseEnterManually_Msg {
            get {
                return ResourceManager.GetString("General_ServerProblem_PleaseEnterManually_Msg", resourceCulture);
            }
        }

        public static string General_ServerProblem_PleaseRetry_Desc {
            get {
                return ResourceManager.GetString("General_ServerProblem_PleaseRetry_Desc", resourceCulture);
            }
        }

        public static string General_ServerProblem_PleaseRetry_Msg {
            get {
                return ResourceManager.GetString("General_ServerProblem_PleaseRetry_Msg", resourceCulture);
            }
        }

        public static string General_Variable {
            get {
                return ResourceManager.GetString("General_Variable", resourceCulture);
            }
        }

        public static string GeneralMapSettings {
            get {
                return ResourceManager.GetString("GeneralMapSettings", resourceCulture);
            }
        }

        public static string GenericCameraDriver {
            get {
                return ResourceManager.GetString("GenericCameraDriver", resourceCulture);
            }
        }

        public static string GenericRegularGrid {
            get {
                return ResourceManager.GetString("GenericRegularGrid", resourceCulture);
            }
        }

        public static string GenericTriggerEventType {
            get {
                return ResourceManager.GetString("GenericTriggerEventType", resourceCulture);
            }
        }

        public static string GenericXplusY {
            get {
                return ResourceManager.GetString("GenericXplusY", resourceCulture);
            }
        }

        public static string GeoCoordinates_CoordinateSystem {
            get {
                return ResourceManager.GetString("GeoCoordinates_CoordinateSystem", resourceCulture);
            }
        }

        public static string GeoCoordinates_CoordinateSystemWebMercator {
            get {
                return ResourceManager.GetString("GeoCoordinates_CoordinateSystemWebMercator", resourceCulture);
            }
        }

        public static string GeoCoordinates_Latitude {
            get {
                return ResourceManager.GetString("GeoCoordinates_Latitude", resourceCulture);
            }
        }

        public static string GeoCoordinates_Longitude {
            get {
                return ResourceManager.GetString("GeoCoordinates_Longitude", resourceCulture);
            }
        }

        public static string GeoCoordinates_Title {
            get {
                return ResourceManager.GetString("GeoCoordinates_Title", resourceCulture);
            }
        }

        public static string GetStartingNumberViewMessage {
            get {
                return ResourceManager.GetString("GetStartingNumberViewMessage", resourceCulture);
            }
        }

        public static string GetStartingNumberViewTitle {
            get {
                return ResourceManager.GetString("GetStartingNumberViewTitle", resourceCulture);
            }
        }

        public static string greater_symbol {
            get {
                return ResourceManager.GetString("greater_symbol", resourceCulture);
            }
        }

        public static string greather_than_two_times {
            get {
                return ResourceManager.GetString("greather_than_two_times", resourceCulture);
            }
        }

        public static string GridLayerCloseQuestion {
            get {
                return ResourceManager.GetString("GridLayerCloseQuestion", resourceCulture);
            }
        }

        public static string GridLayerEditor_Col_Colon {
            get {
                return ResourceManager.GetString("GridLayerEditor_Col_Colon", resourceCulture);
            }
        }

        public static string GridLayerEditor_Connect {
            get {
                return ResourceManager.GetString("GridLayerEditor_Connect", resourceCulture);
            }
        }

        public static string GridLayerEditor_Disconnect {
            get {
                return ResourceManager.GetString("GridLayerEditor_Disconnect", resourceCulture);
            }
        }

        public static string GridLayerEditor_Row_Colon {
            get {
                return ResourceManager.GetString("GridLayerEditor_Row_Colon", resourceCulture);
            }
        }

        public static string GridLayerEditor_Titel {
            get {
                return ResourceManager.GetString("GridLayerEditor_Titel", resourceCulture);
            }
        }

        public static string GridLayerEditorInstruction {
            get {
                return ResourceManager.GetString("GridLayerEditorInstruction", resourceCulture);
            }
        }

        public static string GridLayerEditorInstructionHint {
            get {
                return ResourceManager.GetString("GridLayerEditorInstructionHint", resourceCulture);
            }
        }

        public static string GridLayerEditorInstructionJoinSplit {
            get {
                return ResourceManager.GetString("GridLayerEditorInstructionJoinSplit", resourceCulture);
            }
        }

        public static string GridLayerEntityType {
            get {
                return ResourceManager.GetString("GridLayerEntityType", resourceCulture);
            }
        }

        public static string GridLayerIcon {
            get {
                return ResourceManager.GetString("GridLayerIcon", resourceCulture);
            }
        }

        public static string GridLayerName {
            get {
                return ResourceManager.GetString("GridLayerName", resourceCulture);
            }
        }

        public static string GridLayersViewModelDragDropHandler_CreateLayersFromViewModel_CheckBoxCaption {
            get {
                return ResourceManager.GetString("GridLayersViewModelDragDropHandler_CreateLayersFromViewModel_CheckBoxCaption", resourceCulture);
            }
        }

        public static string GridLayersViewModelDragDropHandler_CreateLayersFromViewModel_Message {
            get {
                return ResourceManager.GetString("GridLayersViewModelDragDropHandler_CreateLayersFromViewModel_Message", resourceCulture);
            }
        }

        public static string GridLayersViewModelDragDropHandler_CreateLayersFromViewModel_Question {
            get {
                return ResourceManager.GetString("GridLayersViewModelDragDropHandler_CreateLayersFromViewModel_Question", resourceCulture);
            }
        }

        public static string GridObjectAlwaysHideControls {
            get {
                return ResourceManager.GetString("GridObjectAlwaysHideControls", resourceCulture);
            }
        }

        public static string GridObjectAlwaysShowControls {
            get {
                return ResourceManager.GetString("GridObjectAlwaysShowControls", resourceCulture);
            }
        }

        public static string GridObjectBackgroundColor {
            get {
                return ResourceManager.GetString("GridObjectBackgroundColor", resourceCulture);
            }
        }

        public static string GridObjectClick2Track {
            get {
                return ResourceManager.GetString("GridObjectClick2Track", resourceCulture);
            }
        }

        public static string GridObjectClose {
            get {
                return ResourceManager.GetString("GridObjectClose", resourceCulture);
            }
        }

        public static string GridObjectDeselect {
            get {
                return ResourceManager.GetString("GridObjectDeselect", resourceCulture);
            }
        }

        public static string GridObjectOpenInNewTab {
            get {
                return ResourceManager.GetString("GridObjectOpenInNewTab", resourceCulture);
            }
        }

        public static string GridObjectOpenInSideWindow {
            get {
                return ResourceManager.GetString("GridObjectOpenInSideWindow", resourceCulture);
            }
        }

        public static string GridObjectRotateImage {
            get {
                return ResourceManager.GetString("GridObjectRotateImage", resourceCulture);
            }
        }

        public static string GridObjectTitlebarFontSize {
            get {
                return ResourceManager.GetString("GridObjectTitlebarFontSize", resourceCulture);
            }
        }

        public static string Group {
            get {
                return ResourceManager.GetString("Group", resourceCulture);
            }
        }

        public static string Hardware_DigitalInput_High {
            get {
                return ResourceManager.GetString("Hardware_DigitalInput_High", resourceCulture);
            }
        }

        public static string Hardware_DigitalInput_Low {
            get {
                return ResourceManager.GetString("Hardware_DigitalInput_Low", resourceCulture);
            }
        }

        public static string Hardware_DigitalOutput_High {
            get {
                return ResourceManager.GetString("Hardware_DigitalOutput_High", resourceCulture);
            }
        }

        public static string Hardware_DigitalOutput_Low {
            get {
                return ResourceManager.GetString("Hardware_DigitalOutput_Low", resourceCulture);
            }
        }

        public static string Hardware_HardwareMotionDetectionInput {
            get {
                return ResourceManager.GetString("Hardware_HardwareMotionDetectionInput", resourceCulture);
            }
        }

        public static string Hardware_MotionDetectionDeadTime_OEM {
            get {
                return ResourceManager.GetString("Hardware_MotionDetectionDeadTime_OEM", resourceCulture);
            }
        }

        public static string Hardware_MotionDetectionDeadTime_OEM_Tooltip {
            get {
                return ResourceManager.GetString("Hardware_MotionDetectionDeadTime_OEM_Tooltip", resourceCulture);
            }
        }

        public static string Hardware_SPSInput_Off {
            get {
                return ResourceManager.GetString("Hardware_SPSInput_Off", resourceCulture);
            }
        }

        public static string Hardware_SPSInput_On {
            get {
                return ResourceManager.GetString("Hardware_SPSInput_On", resourceCulture);
            }
        }

        public static string Hardware_SPSOutput_Off {
            get {
                return ResourceManager.GetString("Hardware_SPSOutput_Off", resourceCulture);
            }
        }

        public static string Hardware_SPSOutput_On {
            get {
                return ResourceManager.GetString("Hardware_SPSOutput_On", resourceCulture);
            }
        }

        public static string Hardware_TCPInput {
            get {
                return ResourceManager.GetString("Hardware_TCPInput", resourceCulture);
            }
        }

        public static string HardwareCopyWizardDontCheckFollowingParameters {
            get {
                return ResourceManager.GetString("HardwareCopyWizardDontCheckFollowingParameters", resourceCulture);
            }
        }

        public static string HDMotionDetectionConfigHardwareMotionDetectionInput {
            get {
                return ResourceManager.GetString("HDMotionDetectionConfigHardwareMotionDetectionInput", resourceCulture);
            }
        }

        public static string HeaderAlarm {
            get {
                return ResourceManager.GetString("HeaderAlarm", resourceCulture);
            }
        }

        public static string HeaderCamera {
            get {
                return ResourceManager.GetString("HeaderCamera", resourceCulture);
            }
        }

        public static string HeaderDate {
            get {
                return ResourceManager.GetString("HeaderDate", resourceCulture);
            }
        }

        public static string HeaderSystem {
            get {
                return ResourceManager.GetString("HeaderSystem", resourceCulture);
            }
        }

        public static string HeaderUser {
            get {
                return ResourceManager.GetString("HeaderUser", resourceCulture);
            }
        }

        public static string HeaderValidFrom {
            get {
                return ResourceManager.GetString("HeaderValidFrom", resourceCulture);
            }
        }

        public static string HeaderValidTill {
            get {
                return ResourceManager.GetString("HeaderValidTill", resourceCulture);
            }
        }

        public static string HelpOutdatedDesc {
            get {
                return ResourceManager.GetString("HelpOutdatedDesc", resourceCulture);
            }
        }

        public static string HelpOutdatedMsg {
            get {
                return ResourceManager.GetString("HelpOutdatedMsg", resourceCulture);
            }
        }

        public static string HelpWindow_Manual {
            get {
                return ResourceManager.GetString("HelpWindow_Manual", resourceCulture);
            }
        }

        public static string HelpWindow_Title {
            get {
                return ResourceManager.GetString("HelpWindow_Title", resourceCulture);
            }
        }

        public static string Holiday {
            get {
                return ResourceManager.GetString("Holiday", resourceCulture);
            }
        }

        public static string Hours {
            get {
                return ResourceManager.GetString("Hours", resourceCulture);
            }
        }

        public static string Hours_Colon {
            get {
                return ResourceManager.GetString("Hours_Colon", resourceCulture);
            }
        }

        public static string HwCopyWizardView_AdressArea_Colon {
            get {
                return ResourceManager.GetString("HwCopyWizardView_AdressArea_Colon", resourceCulture);
            }
        }

        public static string HwCopyWizardView_AdressArea_Invalid {
            get {
                return ResourceManager.GetString("HwCopyWizardView_AdressArea_Invalid", resourceCulture);
            }
        }

        public static string HwCopyWizardView_AlertRecording {
            get {
                return ResourceManager.GetString("HwCopyWizardView_AlertRecording", resourceCulture);
            }
        }

        public static string HwCopyWizardView_CopyWizard {
            get {
                return ResourceManager.GetString("HwCopyWizardView_CopyWizard", resourceCulture);
            }
        }

        public static string HwCopyWizardView_DigitalInput {
            get {
                return ResourceManager.GetString("HwCopyWizardView_DigitalInput", resourceCulture);
            }
        }

        public static string HwCopyWizardView_DigitalOutput {
            get {
                return ResourceManager.GetString("HwCopyWizardView_DigitalOutput", resourceCulture);
            }
        }

        public static string HwCopyWizardView_DM_Colon {
            get {
                return ResourceManager.GetString("HwCopyWizardView_DM_Colon", resourceCulture);
            }
        }

        public static string HwCopyWizardView_ImageRotation {
            get {
                return ResourceManager.GetString("HwCopyWizardView_ImageRotation", resourceCulture);
            }
        }

        public static string HwCopyWizardView_InvalidName {
            get {
                return ResourceManager.GetString("HwCopyWizardView_InvalidName", resourceCulture);
            }
        }

        public static string HwCopyWizardView_MotionDetection {
            get {
                return ResourceManager.GetString("HwCopyWizardView_MotionDetection", resourceCulture);
            }
        }

        public static string HwCopyWizardView_Name_Pwd {
            get {
                return ResourceManager.GetString("HwCopyWizardView_Name_Pwd", resourceCulture);
            }
        }

        public static string HwCopyWizardView_NameCam_Colon {
            get {
                return ResourceManager.GetString("HwCopyWizardView_NameCam_Colon", resourceCulture);
            }
        }

        public static string HwCopyWizardView_NoDeviceManagerSelected {
            get {
                return ResourceManager.GetString("HwCopyWizardView_NoDeviceManagerSelected", resourceCulture);
            }
        }

        public static string HwCopyWizardView_NotSupported {
            get {
                return ResourceManager.GetString("HwCopyWizardView_NotSupported", resourceCulture);
            }
        }

        public static string HwCopyWizardView_NumberCopies_Colon {
            get {
                return ResourceManager.GetString("HwCopyWizardView_NumberCopies_Colon", resourceCulture);
            }
        }

        public static string HwCopyWizardView_SelectAll {
            get {
                return ResourceManager.GetString("HwCopyWizardView_SelectAll", resourceCulture);
            }
        }

        public static string HwCopyWizardView_SelectSettingsToCopy {
            get {
                return ResourceManager.GetString("HwCopyWizardView_SelectSettingsToCopy", resourceCulture);
            }
        }

        public static string HwCopyWizardView_SettingsToSet_Colon {
            get {
                return ResourceManager.GetString("HwCopyWizardView_SettingsToSet_Colon", resourceCulture);
            }
        }

        public static string HwCopyWizardView_StrRecording {
            get {
                return ResourceManager.GetString("HwCopyWizardView_StrRecording", resourceCulture);
            }
        }

        public static string HwCopyWizardView_VideoProfile {
            get {
                return ResourceManager.GetString("HwCopyWizardView_VideoProfile", resourceCulture);
            }
        }

        public static string HwCopyWizardWaitView_CamsAreCopied {
            get {
                return ResourceManager.GetString("HwCopyWizardWaitView_CamsAreCopied", resourceCulture);
            }
        }

        public static string hyphen {
            get {
                return ResourceManager.GetString("hyphen", resourceCulture);
            }
        }

        public static string Icon {
            get {
                return ResourceManager.GetString("Icon", resourceCulture);
            }
        }

        public static string IconForMap {
            get {
                return ResourceManager.GetString("IconForMap", resourceCulture);
            }
        }

        public static string ICPAChkKeepAspectRatio {
            get {
                return ResourceManager.GetString("ICPAChkKeepAspectRatio", resourceCulture);
            }
        }
    }
}
