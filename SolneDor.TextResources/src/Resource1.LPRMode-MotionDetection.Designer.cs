namespace SolneDor.TextResources {
    public partial class Resource1 {
        
        public static string LPR_Mode_ResultDetails_Date {
            get {
                return ResourceManager.GetString("LPR_Mode_ResultDetails_Date", resourceCulture);
            }
        }
        
        public static string LPR_Mode_ResultDetails_Start {
            get {
                return ResourceManager.GetString("LPR_Mode_ResultDetails_Start", resourceCulture);
            }
        }
        
        public static string LPR_Mode_ResultDetails_Stop {
            get {
                return ResourceManager.GetString("LPR_Mode_ResultDetails_Stop", resourceCulture);
            }
        }
        
        public static string LPR_Mode_ResultDetails_Time {
            get {
                return ResourceManager.GetString("LPR_Mode_ResultDetails_Time", resourceCulture);
            }
        }
        
        public static string LPR_Mode_ResultDetails_ViewOrCam {
            get {
                return ResourceManager.GetString("LPR_Mode_ResultDetails_ViewOrCam", resourceCulture);
            }
        }
        
        public static string LPR_ModuleConfigPage_Charset {
            get {
                return ResourceManager.GetString("LPR_ModuleConfigPage_Charset", resourceCulture);
            }
        }
        
        public static string LPR_ModuleConfigPage_ChosenCharset {
            get {
                return ResourceManager.GetString("LPR_ModuleConfigPage_ChosenCharset", resourceCulture);
            }
        }
        
        public static string LPR_ModuleConfigPage_Database {
            get {
                return ResourceManager.GetString("LPR_ModuleConfigPage_Database", resourceCulture);
            }
        }
        
        public static string LPR_ModuleConfigPage_DetectSpaces {
            get {
                return ResourceManager.GetString("LPR_ModuleConfigPage_DetectSpaces", resourceCulture);
            }
        }
        
        public static string LPR_ModuleConfigPage_Expertmode {
            get {
                return ResourceManager.GetString("LPR_ModuleConfigPage_Expertmode", resourceCulture);
            }
        }
        
        public static string LPR_ModuleConfigPage_Password {
            get {
                return ResourceManager.GetString("LPR_ModuleConfigPage_Password", resourceCulture);
            }
        }
        
        public static string LPR_ModuleConfigPage_Server {
            get {
                return ResourceManager.GetString("LPR_ModuleConfigPage_Server", resourceCulture);
            }
        }
        
        public static string LPR_ModuleConfigPage_Settings {
            get {
                return ResourceManager.GetString("LPR_ModuleConfigPage_Settings", resourceCulture);
            }
        }
        
        public static string LPR_ModuleConfigPage_SqlExport {
            get {
                return ResourceManager.GetString("LPR_ModuleConfigPage_SqlExport", resourceCulture);
            }
        }
        
        public static string LPR_ModuleConfigPage_Table {
            get {
                return ResourceManager.GetString("LPR_ModuleConfigPage_Table", resourceCulture);
            }
        }
        
        public static string LPR_ModuleConfigPage_Url {
            get {
                return ResourceManager.GetString("LPR_ModuleConfigPage_Url", resourceCulture);
            }
        }
        
        public static string LPR_ModuleConfigPage_Username {
            get {
                return ResourceManager.GetString("LPR_ModuleConfigPage_Username", resourceCulture);
            }
        }
        
        public static string LPR_ModuleConfigPage_XmlExport {
            get {
                return ResourceManager.GetString("LPR_ModuleConfigPage_XmlExport", resourceCulture);
            }
        }
        
        public static string LPR_ModuleConfigPage_XmlExportPath {
            get {
                return ResourceManager.GetString("LPR_ModuleConfigPage_XmlExportPath", resourceCulture);
            }
        }
        
        public static string LPR_ModuleConfigPage_XmlIncludeImages {
            get {
                return ResourceManager.GetString("LPR_ModuleConfigPage_XmlIncludeImages", resourceCulture);
            }
        }
        
        public static string LPR_ServiceConfigPage_BackgroundColor {
            get {
                return ResourceManager.GetString("LPR_ServiceConfigPage_BackgroundColor", resourceCulture);
            }
        }
        
        public static string LPR_ServiceConfigPage_EnableAutomaticInput {
            get {
                return ResourceManager.GetString("LPR_ServiceConfigPage_EnableAutomaticInput", resourceCulture);
            }
        }
        
        public static string LPR_ServiceConfigPage_EnableXmlExportForUnknown {
            get {
                return ResourceManager.GetString("LPR_ServiceConfigPage_EnableXmlExportForUnknown", resourceCulture);
            }
        }
        
        public static string LPR_ServiceConfigPage_GenericsMandatoryField {
            get {
                return ResourceManager.GetString("LPR_ServiceConfigPage_GenericsMandatoryField", resourceCulture);
            }
        }
        
        public static string LPR_ServiceConfigPage_GenericsSearchable {
            get {
                return ResourceManager.GetString("LPR_ServiceConfigPage_GenericsSearchable", resourceCulture);
            }
        }
        
        public static string LPR_ServiceConfigPage_GenericsTitel {
            get {
                return ResourceManager.GetString("LPR_ServiceConfigPage_GenericsTitel", resourceCulture);
            }
        }
        
        public static string LPR_ServiceConfigPage_InvalidLpr {
            get {
                return ResourceManager.GetString("LPR_ServiceConfigPage_InvalidLpr", resourceCulture);
            }
        }
        
        public static string LPR_ServiceConfigPage_TextColor {
            get {
                return ResourceManager.GetString("LPR_ServiceConfigPage_TextColor", resourceCulture);
            }
        }
        
        public static string LPR_ServiceConfigPage_UnknownLpr {
            get {
                return ResourceManager.GetString("LPR_ServiceConfigPage_UnknownLpr", resourceCulture);
            }
        }
        
        public static string LPR_ServiceConfigPage_UserdefinedGenerics {
            get {
                return ResourceManager.GetString("LPR_ServiceConfigPage_UserdefinedGenerics", resourceCulture);
            }
        }
        
        public static string LPR_UnknownGroup {
            get {
                return ResourceManager.GetString("LPR_UnknownGroup", resourceCulture);
            }
        }
        
        public static string LPRColumnHeaderGroup {
            get {
                return ResourceManager.GetString("LPRColumnHeaderGroup", resourceCulture);
            }
        }
        
        public static string LPRColumnHeaderLicensePlate {
            get {
                return ResourceManager.GetString("LPRColumnHeaderLicensePlate", resourceCulture);
            }
        }
        
        public static string LPRColumnHeaderMailTo {
            get {
                return ResourceManager.GetString("LPRColumnHeaderMailTo", resourceCulture);
            }
        }
        
        public static string LprGroupListDefaultName {
            get {
                return ResourceManager.GetString("LprGroupListDefaultName", resourceCulture);
            }
        }
        
        public static string LPRLane_EqualListNames {
            get {
                return ResourceManager.GetString("LPRLane_EqualListNames", resourceCulture);
            }
        }
        
        public static string LPRLane_NewListMsg {
            get {
                return ResourceManager.GetString("LPRLane_NewListMsg", resourceCulture);
            }
        }
        
        public static string LPRLane_NoLayer {
            get {
                return ResourceManager.GetString("LPRLane_NoLayer", resourceCulture);
            }
        }
        
        public static string LPRLane_TooManyCams {
            get {
                return ResourceManager.GetString("LPRLane_TooManyCams", resourceCulture);
            }
        }
        
        public static string LprMasterDataEditingMode {
            get {
                return ResourceManager.GetString("LprMasterDataEditingMode", resourceCulture);
            }
        }
        
        public static string LprMasterDataEditPanel_Filter_Colon {
            get {
                return ResourceManager.GetString("LprMasterDataEditPanel_Filter_Colon", resourceCulture);
            }
        }
        
        public static string LprMasterDataEditPanel_ToolTipChangeView {
            get {
                return ResourceManager.GetString("LprMasterDataEditPanel_ToolTipChangeView", resourceCulture);
            }
        }
        
        public static string LprMasterDataEditPanel_ToolTipDelete {
            get {
                return ResourceManager.GetString("LprMasterDataEditPanel_ToolTipDelete", resourceCulture);
            }
        }
        
        public static string LprMasterDataEditPanel_ToolTipDeleteHistory {
            get {
                return ResourceManager.GetString("LprMasterDataEditPanel_ToolTipDeleteHistory", resourceCulture);
            }
        }
        
        public static string LprMasterDataEditPanel_ToolTipDeltePermanent {
            get {
                return ResourceManager.GetString("LprMasterDataEditPanel_ToolTipDeltePermanent", resourceCulture);
            }
        }
        
        public static string LprMasterDataEditPanel_ToolTipEdit {
            get {
                return ResourceManager.GetString("LprMasterDataEditPanel_ToolTipEdit", resourceCulture);
            }
        }
        
        public static string LprMasterDataEditPanel_ToolTipExport {
            get {
                return ResourceManager.GetString("LprMasterDataEditPanel_ToolTipExport", resourceCulture);
            }
        }
        
        public static string LprMasterDataEditPanel_ToolTipImport {
            get {
                return ResourceManager.GetString("LprMasterDataEditPanel_ToolTipImport", resourceCulture);
            }
        }
        
        public static string LprMasterDataEditPanel_ToolTipNew {
            get {
                return ResourceManager.GetString("LprMasterDataEditPanel_ToolTipNew", resourceCulture);
            }
        }
        
        public static string LprMasterDataEditPanel_ToolTipRefresh {
            get {
                return ResourceManager.GetString("LprMasterDataEditPanel_ToolTipRefresh", resourceCulture);
            }
        }
        
        public static string LprMasterDataEditPanel_ToolTipRestore {
            get {
                return ResourceManager.GetString("LprMasterDataEditPanel_ToolTipRestore", resourceCulture);
            }
        }
        
        public static string LprMasterDataEditPanel_ToolTipShowDeleted {
            get {
                return ResourceManager.GetString("LprMasterDataEditPanel_ToolTipShowDeleted", resourceCulture);
            }
        }
        
        public static string LprMasterDataImportSuccesfullMessage {
            get {
                return ResourceManager.GetString("LprMasterDataImportSuccesfullMessage", resourceCulture);
            }
        }
        
        public static string LprModeBU_AddView {
            get {
                return ResourceManager.GetString("LprModeBU_AddView", resourceCulture);
            }
        }
        
        public static string LprModeBU_CloseAllViews {
            get {
                return ResourceManager.GetString("LprModeBU_CloseAllViews", resourceCulture);
            }
        }
        
        public static string LprModeBU_CloseView {
            get {
                return ResourceManager.GetString("LprModeBU_CloseView", resourceCulture);
            }
        }
        
        public static string LprModeBU_LprModul {
            get {
                return ResourceManager.GetString("LprModeBU_LprModul", resourceCulture);
            }
        }
        
        public static string LprModeBU_OpenNewViewWindow {
            get {
                return ResourceManager.GetString("LprModeBU_OpenNewViewWindow", resourceCulture);
            }
        }
        
        public static string LprModeBU_SwitchViewAutomatic {
            get {
                return ResourceManager.GetString("LprModeBU_SwitchViewAutomatic", resourceCulture);
            }
        }
        
        public static string LprModeControlContent_LprDetails {
            get {
                return ResourceManager.GetString("LprModeControlContent_LprDetails", resourceCulture);
            }
        }
        
        public static string LprModeControlDown_Alert {
            get {
                return ResourceManager.GetString("LprModeControlDown_Alert", resourceCulture);
            }
        }
        
        public static string LprModeControlDown_MasterData {
            get {
                return ResourceManager.GetString("LprModeControlDown_MasterData", resourceCulture);
            }
        }
        
        public static string LprModeControlDown_Start {
            get {
                return ResourceManager.GetString("LprModeControlDown_Start", resourceCulture);
            }
        }
        
        public static string LprModeControlDown_Stop {
            get {
                return ResourceManager.GetString("LprModeControlDown_Stop", resourceCulture);
            }
        }
        
        public static string LprModeControlDown_ViewCam {
            get {
                return ResourceManager.GetString("LprModeControlDown_ViewCam", resourceCulture);
            }
        }
        
        public static string LprModeTooManyEventsMessage1 {
            get {
                return ResourceManager.GetString("LprModeTooManyEventsMessage1", resourceCulture);
            }
        }
        
        public static string LprModeTooManyEventsMessage2 {
            get {
                return ResourceManager.GetString("LprModeTooManyEventsMessage2", resourceCulture);
            }
        }
        
        public static string LprModeTooManyEventsMessage3 {
            get {
                return ResourceManager.GetString("LprModeTooManyEventsMessage3", resourceCulture);
            }
        }
        
        public static string LprModeTooManyEventsQuestion {
            get {
                return ResourceManager.GetString("LprModeTooManyEventsQuestion", resourceCulture);
            }
        }
        
        public static string LPRValidityAlways {
            get {
                return ResourceManager.GetString("LPRValidityAlways", resourceCulture);
            }
        }
        
        public static string LPRVCA_ConfigPage_thirdPartyId {
            get {
                return ResourceManager.GetString("LPRVCA_ConfigPage_thirdPartyId", resourceCulture);
            }
        }
        
        public static string LPRWildcardHelp {
            get {
                return ResourceManager.GetString("LPRWildcardHelp", resourceCulture);
            }
        }
        
        public static string Maintenance {
            get {
                return ResourceManager.GetString("Maintenance", resourceCulture);
            }
        }
        
        public static string MainWindowArchiveModeAlarmSearch {
            get {
                return ResourceManager.GetString("MainWindowArchiveModeAlarmSearch", resourceCulture);
            }
        }
        
        public static string MainWindowArchiveModeISearchResult {
            get {
                return ResourceManager.GetString("MainWindowArchiveModeISearchResult", resourceCulture);
            }
        }
        
        public static string MainWindowConfigurationmodeAdministration {
            get {
                return ResourceManager.GetString("MainWindowConfigurationmodeAdministration", resourceCulture);
            }
        }
        
        public static string MainWindowConfigurationModeCompany {
            get {
                return ResourceManager.GetString("MainWindowConfigurationModeCompany", resourceCulture);
            }
        }
        
        public static string MainWindowControlbarExport {
            get {
                return ResourceManager.GetString("MainWindowControlbarExport", resourceCulture);
            }
        }
        
        public static string MainWindowControlbarSearchButton {
            get {
                return ResourceManager.GetString("MainWindowControlbarSearchButton", resourceCulture);
            }
        }
        
        public static string MainWindowHeaderLoginTag {
            get {
                return ResourceManager.GetString("MainWindowHeaderLoginTag", resourceCulture);
            }
        }
        
        public static string MainWindowHeaderUserIPID {
            get {
                return ResourceManager.GetString("MainWindowHeaderUserIPID", resourceCulture);
            }
        }
        
        public static string MainWindowLPRModeQuery {
            get {
                return ResourceManager.GetString("MainWindowLPRModeQuery", resourceCulture);
            }
        }
        
        public static string MainWindowMenuDatei {
            get {
                return ResourceManager.GetString("MainWindowMenuDatei", resourceCulture);
            }
        }
        
        public static string MainWindowMenuDateiAddServer {
            get {
                return ResourceManager.GetString("MainWindowMenuDateiAddServer", resourceCulture);
            }
        }
        
        public static string MainWindowMenuDateiProfilchange {
            get {
                return ResourceManager.GetString("MainWindowMenuDateiProfilchange", resourceCulture);
            }
        }
        
        public static string MainWindowMenuDateiReportMode {
            get {
                return ResourceManager.GetString("MainWindowMenuDateiReportMode", resourceCulture);
            }
        }
        
        public static string MainWindowMenuExtras {
            get {
                return ResourceManager.GetString("MainWindowMenuExtras", resourceCulture);
            }
        }
        
        public static string MainWindowMenuExtrasOverrideProtection {
            get {
                return ResourceManager.GetString("MainWindowMenuExtrasOverrideProtection", resourceCulture);
            }
        }
        
        public static string MainWindowMenuHelp {
            get {
                return ResourceManager.GetString("MainWindowMenuHelp", resourceCulture);
            }
        }
        
        public static string MainWindowMenuHelpOnlineHelp {
            get {
                return ResourceManager.GetString("MainWindowMenuHelpOnlineHelp", resourceCulture);
            }
        }
        
        public static string MainWindowMenuHelpUserGuid {
            get {
                return ResourceManager.GetString("MainWindowMenuHelpUserGuid", resourceCulture);
            }
        }
        
        public static string MainWindowMenuInfo {
            get {
                return ResourceManager.GetString("MainWindowMenuInfo", resourceCulture);
            }
        }
        
        public static string MainWindowMenuInfoLicenz {
            get {
                return ResourceManager.GetString("MainWindowMenuInfoLicenz", resourceCulture);
            }
        }
        
        public static string MainWindowMenuView {
            get {
                return ResourceManager.GetString("MainWindowMenuView", resourceCulture);
            }
        }
        
        public static string MainWindowModeCameraOverview {
            get {
                return ResourceManager.GetString("MainWindowModeCameraOverview", resourceCulture);
            }
        }
        
        public static string MainWindowSurveillanceModeAudio {
            get {
                return ResourceManager.GetString("MainWindowSurveillanceModeAudio", resourceCulture);
            }
        }
        
        public static string MainWindowSurveillanceModeButtons {
            get {
                return ResourceManager.GetString("MainWindowSurveillanceModeButtons", resourceCulture);
            }
        }
        
        public static string MainWindowSurveillanceModeControl {
            get {
                return ResourceManager.GetString("MainWindowSurveillanceModeControl", resourceCulture);
            }
        }
        
        public static string MainWindowSurveillanceModeDispatcher {
            get {
                return ResourceManager.GetString("MainWindowSurveillanceModeDispatcher", resourceCulture);
            }
        }
        
        public static string MainWindowSurveillanceModePatrols {
            get {
                return ResourceManager.GetString("MainWindowSurveillanceModePatrols", resourceCulture);
            }
        }
        
        public static string ManualRefImgComp_UnableToCompare {
            get {
                return ResourceManager.GetString("ManualRefImgComp_UnableToCompare", resourceCulture);
            }
        }
        
        public static string Manufacturer {
            get {
                return ResourceManager.GetString("Manufacturer", resourceCulture);
            }
        }
        
        public static string ManufacturerWithColon {
            get {
                return ResourceManager.GetString("ManufacturerWithColon", resourceCulture);
            }
        }
        
        public static string MapBackgroundImage {
            get {
                return ResourceManager.GetString("MapBackgroundImage", resourceCulture);
            }
        }
        
        public static string MapDelete {
            get {
                return ResourceManager.GetString("MapDelete", resourceCulture);
            }
        }
        
        public static string MapFieldOfView {
            get {
                return ResourceManager.GetString("MapFieldOfView", resourceCulture);
            }
        }
        
        public static string MapGeneralConfigPageView_AddPolygon {
            get {
                return ResourceManager.GetString("MapGeneralConfigPageView_AddPolygon", resourceCulture);
            }
        }
        
        public static string MapGeneralConfigPageView_BackgroundImage {
            get {
                return ResourceManager.GetString("MapGeneralConfigPageView_BackgroundImage", resourceCulture);
            }
        }
        
        public static string MapGeneralConfigPageView_FieldOfView_Color {
            get {
                return ResourceManager.GetString("MapGeneralConfigPageView_FieldOfView_Color", resourceCulture);
            }
        }
        
        public static string MapGeneralConfigPageView_FieldOfView_InnerRadius {
            get {
                return ResourceManager.GetString("MapGeneralConfigPageView_FieldOfView_InnerRadius", resourceCulture);
            }
        }
        
        public static string MapGeneralConfigPageView_FieldOfView_OuterRadius {
            get {
                return ResourceManager.GetString("MapGeneralConfigPageView_FieldOfView_OuterRadius", resourceCulture);
            }
        }
        
        public static string MapGeneralConfigPageView_Mirror {
            get {
                return ResourceManager.GetString("MapGeneralConfigPageView_Mirror", resourceCulture);
            }
        }
        
        public static string MapGeneralConfigPageView_NameMap_Colon {
            get {
                return ResourceManager.GetString("MapGeneralConfigPageView_NameMap_Colon", resourceCulture);
            }
        }
        
        public static string MapGeneralConfigPageView_PolygonColor {
            get {
                return ResourceManager.GetString("MapGeneralConfigPageView_PolygonColor", resourceCulture);
            }
        }
        
        public static string MapGeneralConfigPageView_RemovePolygon {
            get {
                return ResourceManager.GetString("MapGeneralConfigPageView_RemovePolygon", resourceCulture);
            }
        }
        
        public static string MapGeneralConfigPageView_Rot_Angle {
            get {
                return ResourceManager.GetString("MapGeneralConfigPageView_Rot_Angle", resourceCulture);
            }
        }
        
        public static string MapGeneralConfigPageView_Rot_Angle_Lock {
            get {
                return ResourceManager.GetString("MapGeneralConfigPageView_Rot_Angle_Lock", resourceCulture);
            }
        }
        
        public static string MapGeneralConfigPageView_SelectedIcon_Colon {
            get {
                return ResourceManager.GetString("MapGeneralConfigPageView_SelectedIcon_Colon", resourceCulture);
            }
        }
        
        public static string MapGeneralConfigPageView_ShowIcon {
            get {
                return ResourceManager.GetString("MapGeneralConfigPageView_ShowIcon", resourceCulture);
            }
        }
        
        public static string MapGeneralConfigPageView_ShowLabel {
            get {
                return ResourceManager.GetString("MapGeneralConfigPageView_ShowLabel", resourceCulture);
            }
        }
        
        public static string MapGeneralConfigPageView_Size_Relative {
            get {
                return ResourceManager.GetString("MapGeneralConfigPageView_Size_Relative", resourceCulture);
            }
        }
        
        public static string MapGeneralConfigPageView_Symbol_Colon {
            get {
                return ResourceManager.GetString("MapGeneralConfigPageView_Symbol_Colon", resourceCulture);
            }
        }
        
        public static string MapGeneralConfigPageView_UseCutomIcons {
            get {
                return ResourceManager.GetString("MapGeneralConfigPageView_UseCutomIcons", resourceCulture);
            }
        }
        
        public static string MapGeneralConfigPageView_View_Angle {
            get {
                return ResourceManager.GetString("MapGeneralConfigPageView_View_Angle", resourceCulture);
            }
        }
        
        public static string MapMirror {
            get {
                return ResourceManager.GetString("MapMirror", resourceCulture);
            }
        }
        
        public static string MapName {
            get {
                return ResourceManager.GetString("MapName", resourceCulture);
            }
        }
        
        public static string MapRelativeSize {
            get {
                return ResourceManager.GetString("MapRelativeSize", resourceCulture);
            }
        }
        
        public static string MapRotationAngle {
            get {
                return ResourceManager.GetString("MapRotationAngle", resourceCulture);
            }
        }
        
        public static string MapShowFieldOfView {
            get {
                return ResourceManager.GetString("MapShowFieldOfView", resourceCulture);
            }
        }
        
        public static string MapSymbol {
            get {
                return ResourceManager.GetString("MapSymbol", resourceCulture);
            }
        }
        
        public static string MapTextVisible {
            get {
                return ResourceManager.GetString("MapTextVisible", resourceCulture);
            }
        }
        
        public static string MaxDB {
            get {
                return ResourceManager.GetString("MaxDB", resourceCulture);
            }
        }
        
        public static string MaxPostAlertDuration_Unit_Colon {
            get {
                return ResourceManager.GetString("MaxPostAlertDuration_Unit_Colon", resourceCulture);
            }
        }
        
        public static string MD5 {
            get {
                return ResourceManager.GetString("MD5", resourceCulture);
            }
        }
        
        public static string MDB_Service {
            get {
                return ResourceManager.GetString("MDB_Service", resourceCulture);
            }
        }
        
        public static string MediaIDWithColon {
            get {
                return ResourceManager.GetString("MediaIDWithColon", resourceCulture);
            }
        }
        
        public static string Menu_Change_Language {
            get {
                return ResourceManager.GetString("Menu_Change_Language", resourceCulture);
            }
        }
        
        public static string Menu_Quit {
            get {
                return ResourceManager.GetString("Menu_Quit", resourceCulture);
            }
        }
        
        public static string Menu_SaveAll {
            get {
                return ResourceManager.GetString("Menu_SaveAll", resourceCulture);
            }
        }
        
        public static string MenuAutomaticExportErrors {
            get {
                return ResourceManager.GetString("MenuAutomaticExportErrors", resourceCulture);
            }
        }
        
        public static string MenuChangeInstallation {
            get {
                return ResourceManager.GetString("MenuChangeInstallation", resourceCulture);
            }
        }
        
        public static string MenuChangeProfile {
            get {
                return ResourceManager.GetString("MenuChangeProfile", resourceCulture);
            }
        }
        
        public static string MenuChangeUser {
            get {
                return ResourceManager.GetString("MenuChangeUser", resourceCulture);
            }
        }
        
        public static string MenuClientConfig {
            get {
                return ResourceManager.GetString("MenuClientConfig", resourceCulture);
            }
        }
        
        public static string MenuConfigureLogo {
            get {
                return ResourceManager.GetString("MenuConfigureLogo", resourceCulture);
            }
        }
        
        public static string MenuCycleLayers {
            get {
                return ResourceManager.GetString("MenuCycleLayers", resourceCulture);
            }
        }
        
        public static string MenuCycleLayersGenericTimeFormatSeconds {
            get {
                return ResourceManager.GetString("MenuCycleLayersGenericTimeFormatSeconds", resourceCulture);
            }
        }
        
        public static string MenuCycleLayersNever {
            get {
                return ResourceManager.GetString("MenuCycleLayersNever", resourceCulture);
            }
        }
        
        public static string MenuEntryToolsRestrictionManager {
            get {
                return ResourceManager.GetString("MenuEntryToolsRestrictionManager", resourceCulture);
            }
        }
        
        public static string MenuEntryToolsShareManager {
            get {
                return ResourceManager.GetString("MenuEntryToolsShareManager", resourceCulture);
            }
        }
        
        public static string MenuExport {
            get {
                return ResourceManager.GetString("MenuExport", resourceCulture);
            }
        }
        
        public static string MenuExportDesigner {
            get {
                return ResourceManager.GetString("MenuExportDesigner", resourceCulture);
            }
        }
        
        public static string MenuExportDesignerLoad {
            get {
                return ResourceManager.GetString("MenuExportDesignerLoad", resourceCulture);
            }
        }
        
        public static string MenuExportDesignerNew {
            get {
                return ResourceManager.GetString("MenuExportDesignerNew", resourceCulture);
            }
        }
        
        public static string MenuExportDesignerResume {
            get {
                return ResourceManager.GetString("MenuExportDesignerResume", resourceCulture);
            }
        }
        
        public static string MenuExportReport {
            get {
                return ResourceManager.GetString("MenuExportReport", resourceCulture);
            }
        }
        
        public static string MenuICPAWindow {
            get {
                return ResourceManager.GetString("MenuICPAWindow", resourceCulture);
            }
        }
        
        public static string MenuInfo_ActivateProduct {
            get {
                return ResourceManager.GetString("MenuInfo_ActivateProduct", resourceCulture);
            }
        }
        
        public static string MenuInfo_ActivateProductOffline {
            get {
                return ResourceManager.GetString("MenuInfo_ActivateProductOffline", resourceCulture);
            }
        }
        
        public static string MenuInfo_ActivateProductOnline {
            get {
                return ResourceManager.GetString("MenuInfo_ActivateProductOnline", resourceCulture);
            }
        }
        
        public static string MenuInfo_ShowInformation {
            get {
                return ResourceManager.GetString("MenuInfo_ShowInformation", resourceCulture);
            }
        }
        
        public static string MenuInfo_ShowInformationLicense {
            get {
                return ResourceManager.GetString("MenuInfo_ShowInformationLicense", resourceCulture);
            }
        }
        
        public static string MenuInfo_ShowInformationProgram {
            get {
                return ResourceManager.GetString("MenuInfo_ShowInformationProgram", resourceCulture);
            }
        }
        
        public static string MenuInfo_ShowInformationSystem {
            get {
                return ResourceManager.GetString("MenuInfo_ShowInformationSystem", resourceCulture);
            }
        }
        
        public static string MenuLicenseActivate {
            get {
                return ResourceManager.GetString("MenuLicenseActivate", resourceCulture);
            }
        }
        
        public static string MenuLicenseInfo {
            get {
                return ResourceManager.GetString("MenuLicenseInfo", resourceCulture);
            }
        }
        
        public static string MenuLicenseShow {
            get {
                return ResourceManager.GetString("MenuLicenseShow", resourceCulture);
            }
        }
        
        public static string MenuLicenseUpload {
            get {
                return ResourceManager.GetString("MenuLicenseUpload", resourceCulture);
            }
        }
        
        public static string MenuModeConfig {
            get {
                return ResourceManager.GetString("MenuModeConfig", resourceCulture);
            }
        }
        
        public static string MenuModeReport {
            get {
                return ResourceManager.GetString("MenuModeReport", resourceCulture);
            }
        }
        
        public static string MenuMultiInstallationLogin {
            get {
                return ResourceManager.GetString("MenuMultiInstallationLogin", resourceCulture);
            }
        }
        
        public static string MenuProgramShow {
            get {
                return ResourceManager.GetString("MenuProgramShow", resourceCulture);
            }
        }
        
        public static string MenuRequestProductID {
            get {
                return ResourceManager.GetString("MenuRequestProductID", resourceCulture);
            }
        }
        
        public static string MenuRestrictionCreate {
            get {
                return ResourceManager.GetString("MenuRestrictionCreate", resourceCulture);
            }
        }
        
        public static string MenuRestrictionEdit {
            get {
                return ResourceManager.GetString("MenuRestrictionEdit", resourceCulture);
            }
        }
        
        public static string MenuSharingCreate {
            get {
                return ResourceManager.GetString("MenuSharingCreate", resourceCulture);
            }
        }
        
        public static string MenuSharingEdit {
            get {
                return ResourceManager.GetString("MenuSharingEdit", resourceCulture);
            }
        }
        
        public static string MenuSystemShow {
            get {
                return ResourceManager.GetString("MenuSystemShow", resourceCulture);
            }
        }
        
        public static string MenuWriteProtection {
            get {
                return ResourceManager.GetString("MenuWriteProtection", resourceCulture);
            }
        }
        
        public static string MergeConfirmRemoveAll {
            get {
                return ResourceManager.GetString("MergeConfirmRemoveAll", resourceCulture);
            }
        }
        
        public static string MetadataManagerConfigPage_ActivatedChannels_Colon {
            get {
                return ResourceManager.GetString("MetadataManagerConfigPage_ActivatedChannels_Colon", resourceCulture);
            }
        }
        
        public static string MetadataManagerConfigPage_LicensedChannels_Colon {
            get {
                return ResourceManager.GetString("MetadataManagerConfigPage_LicensedChannels_Colon", resourceCulture);
            }
        }
        
        public static string MetadataManagerConfigPage_NotEnoughLicensedChannels {
            get {
                return ResourceManager.GetString("MetadataManagerConfigPage_NotEnoughLicensedChannels", resourceCulture);
            }
        }
        
        public static string MetadataManagerConfigPage_QueryErrorMessage {
            get {
                return ResourceManager.GetString("MetadataManagerConfigPage_QueryErrorMessage", resourceCulture);
            }
        }
        
        public static string Minus15min {
            get {
                return ResourceManager.GetString("Minus15min", resourceCulture);
            }
        }
        
        public static string ModeArchive {
            get {
                return ResourceManager.GetString("ModeArchive", resourceCulture);
            }
        }
        
        public static string ModeConfig {
            get {
                return ResourceManager.GetString("ModeConfig", resourceCulture);
            }
        }
        
        public static string ModeLive {
            get {
                return ResourceManager.GetString("ModeLive", resourceCulture);
            }
        }
        
        public static string ModeLpr {
            get {
                return ResourceManager.GetString("ModeLpr", resourceCulture);
            }
        }
        
        public static string ModeReport {
            get {
                return ResourceManager.GetString("ModeReport", resourceCulture);
            }
        }
        
        public static string Monday {
            get {
                return ResourceManager.GetString("Monday", resourceCulture);
            }
        }
        
        public static string Monday_Short {
            get {
                return ResourceManager.GetString("Monday_Short", resourceCulture);
            }
        }
        
        public static string MotionDetection_ActivateFilterWarning {
            get {
                return ResourceManager.GetString("MotionDetection_ActivateFilterWarning", resourceCulture);
            }
        }
        
        public static string MotionDetection_DectionResolution {
            get {
                return ResourceManager.GetString("MotionDetection_DectionResolution", resourceCulture);
            }
        }
        
        public static string MotionDetection_DetectionInterval {
            get {
                return ResourceManager.GetString("MotionDetection_DetectionInterval", resourceCulture);
            }
        }
        
        public static string MotionDetection_fullFrame {
            get {
                return ResourceManager.GetString("MotionDetection_fullFrame", resourceCulture);
            }
        }
    }
}
