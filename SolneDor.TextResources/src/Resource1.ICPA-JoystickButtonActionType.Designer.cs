namespace SolneDor.TextResources {
    
    
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    public partial class Resource1 {
        
        public static string ICPAChkShowAutomaticMode {
            get {
                return ResourceManager.GetString("ICPAChkShowAutomaticMode", resourceCulture);
            }
        }
        
        public static string ICPAChkShowDiff {
            get {
                return ResourceManager.GetString("ICPAChkShowDiff", resourceCulture);
            }
        }
        
        public static string ICPAChkUseNoiseFilter {
            get {
                return ResourceManager.GetString("ICPAChkUseNoiseFilter", resourceCulture);
            }
        }
        
        public static string ICPALabelAutoMode {
            get {
                return ResourceManager.GetString("ICPALabelAutoMode", resourceCulture);
            }
        }
        
        public static string ICPALiveImage {
            get {
                return ResourceManager.GetString("ICPALiveImage", resourceCulture);
            }
        }
        
        public static string ICPAMainTitle {
            get {
                return ResourceManager.GetString("ICPAMainTitle", resourceCulture);
            }
        }
        
        public static string ICPANoreferenceImage {
            get {
                return ResourceManager.GetString("ICPANoreferenceImage", resourceCulture);
            }
        }
        
        public static string ICPAPerformAutoMode {
            get {
                return ResourceManager.GetString("ICPAPerformAutoMode", resourceCulture);
            }
        }
        
        public static string ICPAPrintDialogHeader {
            get {
                return ResourceManager.GetString("ICPAPrintDialogHeader", resourceCulture);
            }
        }
        
        public static string ICPAReferenceImage {
            get {
                return ResourceManager.GetString("ICPAReferenceImage", resourceCulture);
            }
        }
        
        public static string ICPAResolutionChanged {
            get {
                return ResourceManager.GetString("ICPAResolutionChanged", resourceCulture);
            }
        }
        
        public static string ICPASemiAutomacticMode {
            get {
                return ResourceManager.GetString("ICPASemiAutomacticMode", resourceCulture);
            }
        }
        
        public static string ICPAShowDifferenceAsPercent {
            get {
                return ResourceManager.GetString("ICPAShowDifferenceAsPercent", resourceCulture);
            }
        }
        
        public static string ICPAShowDifferenceImages {
            get {
                return ResourceManager.GetString("ICPAShowDifferenceImages", resourceCulture);
            }
        }
        
        public static string ICPAShowMatchingRefImages {
            get {
                return ResourceManager.GetString("ICPAShowMatchingRefImages", resourceCulture);
            }
        }
        
        public static string ICPAShowObjectedCams {
            get {
                return ResourceManager.GetString("ICPAShowObjectedCams", resourceCulture);
            }
        }
        
        public static string ICPAStateAccepted {
            get {
                return ResourceManager.GetString("ICPAStateAccepted", resourceCulture);
            }
        }
        
        public static string ICPAStateNoRatioMatch {
            get {
                return ResourceManager.GetString("ICPAStateNoRatioMatch", resourceCulture);
            }
        }
        
        public static string ICPAStateNotAccepted {
            get {
                return ResourceManager.GetString("ICPAStateNotAccepted", resourceCulture);
            }
        }
        
        public static string ICPAStoppAutoOnLimitOverrun {
            get {
                return ResourceManager.GetString("ICPAStoppAutoOnLimitOverrun", resourceCulture);
            }
        }
        
        public static string ICPAStringAccepted {
            get {
                return ResourceManager.GetString("ICPAStringAccepted", resourceCulture);
            }
        }
        
        public static string ICPAStringChanged {
            get {
                return ResourceManager.GetString("ICPAStringChanged", resourceCulture);
            }
        }
        
        public static string ICPAStringComment {
            get {
                return ResourceManager.GetString("ICPAStringComment", resourceCulture);
            }
        }
        
        public static string ICPAStringCompleteReport {
            get {
                return ResourceManager.GetString("ICPAStringCompleteReport", resourceCulture);
            }
        }
        
        public static string ICPAStringContinueAnyway {
            get {
                return ResourceManager.GetString("ICPAStringContinueAnyway", resourceCulture);
            }
        }
        
        public static string ICPAStringCreateReferenceNow {
            get {
                return ResourceManager.GetString("ICPAStringCreateReferenceNow", resourceCulture);
            }
        }
        
        public static string ICPAStringDifferencePercentage {
            get {
                return ResourceManager.GetString("ICPAStringDifferencePercentage", resourceCulture);
            }
        }
        
        public static string ICPAStringDifferentialImage {
            get {
                return ResourceManager.GetString("ICPAStringDifferentialImage", resourceCulture);
            }
        }
        
        public static string ICPAStringGlobalThreshold {
            get {
                return ResourceManager.GetString("ICPAStringGlobalThreshold", resourceCulture);
            }
        }
        
        public static string ICPAStringInCompleteReport {
            get {
                return ResourceManager.GetString("ICPAStringInCompleteReport", resourceCulture);
            }
        }
        
        public static string ICPAStringInteractiveCameraPositionAuthentification {
            get {
                return ResourceManager.GetString("ICPAStringInteractiveCameraPositionAuthentification", resourceCulture);
            }
        }
        
        public static string ICPAStringLiveSnapshot {
            get {
                return ResourceManager.GetString("ICPAStringLiveSnapshot", resourceCulture);
            }
        }
        
        public static string ICPAStringLocalThreshold {
            get {
                return ResourceManager.GetString("ICPAStringLocalThreshold", resourceCulture);
            }
        }
        
        public static string ICPAStringNameOf {
            get {
                return ResourceManager.GetString("ICPAStringNameOf", resourceCulture);
            }
        }
        
        public static string ICPAStringNoReference {
            get {
                return ResourceManager.GetString("ICPAStringNoReference", resourceCulture);
            }
        }
        
        public static string ICPAStringNoSignal {
            get {
                return ResourceManager.GetString("ICPAStringNoSignal", resourceCulture);
            }
        }
        
        public static string ICPAStringNotChanged {
            get {
                return ResourceManager.GetString("ICPAStringNotChanged", resourceCulture);
            }
        }
        
        public static string ICPAStringNumbersOFAcceptedCams {
            get {
                return ResourceManager.GetString("ICPAStringNumbersOFAcceptedCams", resourceCulture);
            }
        }
        
        public static string ICPAStringNumbersOfRejectedCams {
            get {
                return ResourceManager.GetString("ICPAStringNumbersOfRejectedCams", resourceCulture);
            }
        }
        
        public static string ICPAStringNumberTotalCams {
            get {
                return ResourceManager.GetString("ICPAStringNumberTotalCams", resourceCulture);
            }
        }
        
        public static string ICPAStringPleaseCreateReferences {
            get {
                return ResourceManager.GetString("ICPAStringPleaseCreateReferences", resourceCulture);
            }
        }
        
        public static string ICPAStringPrint {
            get {
                return ResourceManager.GetString("ICPAStringPrint", resourceCulture);
            }
        }
        
        public static string ICPAStringProcessedAt {
            get {
                return ResourceManager.GetString("ICPAStringProcessedAt", resourceCulture);
            }
        }
        
        public static string ICPAStringProcessedBy {
            get {
                return ResourceManager.GetString("ICPAStringProcessedBy", resourceCulture);
            }
        }
        
        public static string ICPAStringProcessedOn {
            get {
                return ResourceManager.GetString("ICPAStringProcessedOn", resourceCulture);
            }
        }
        
        public static string ICPAStringReference {
            get {
                return ResourceManager.GetString("ICPAStringReference", resourceCulture);
            }
        }
        
        public static string ICPAStringReferenceImages {
            get {
                return ResourceManager.GetString("ICPAStringReferenceImages", resourceCulture);
            }
        }
        
        public static string ICPAStringRejected {
            get {
                return ResourceManager.GetString("ICPAStringRejected", resourceCulture);
            }
        }
        
        public static string ICPAStringRejectedPercentage {
            get {
                return ResourceManager.GetString("ICPAStringRejectedPercentage", resourceCulture);
            }
        }
        
        public static string ICPAStringSave {
            get {
                return ResourceManager.GetString("ICPAStringSave", resourceCulture);
            }
        }
        
        public static string ICPAStringSignature {
            get {
                return ResourceManager.GetString("ICPAStringSignature", resourceCulture);
            }
        }
        
        public static string ICPAStringSkipped {
            get {
                return ResourceManager.GetString("ICPAStringSkipped", resourceCulture);
            }
        }
        
        public static string ICPAStringWarningCreatingReference {
            get {
                return ResourceManager.GetString("ICPAStringWarningCreatingReference", resourceCulture);
            }
        }
        
        public static string ICPAStringWrongSize {
            get {
                return ResourceManager.GetString("ICPAStringWrongSize", resourceCulture);
            }
        }
        
        public static string ICPAThresholdLabel {
            get {
                return ResourceManager.GetString("ICPAThresholdLabel", resourceCulture);
            }
        }
        
        public static string IDWithColon {
            get {
                return ResourceManager.GetString("IDWithColon", resourceCulture);
            }
        }
        
        public static string ImageExporCameraFailed {
            get {
                return ResourceManager.GetString("ImageExporCameraFailed", resourceCulture);
            }
        }
        
        public static string ImageExporIgnoreExplanation {
            get {
                return ResourceManager.GetString("ImageExporIgnoreExplanation", resourceCulture);
            }
        }
        
        public static string ImageExportCameraFailoverFailed {
            get {
                return ResourceManager.GetString("ImageExportCameraFailoverFailed", resourceCulture);
            }
        }
        
        public static string ImageExportCameraPrimaryfailed {
            get {
                return ResourceManager.GetString("ImageExportCameraPrimaryfailed", resourceCulture);
            }
        }
        
        public static string ImageExportErrorTempDirDesc {
            get {
                return ResourceManager.GetString("ImageExportErrorTempDirDesc", resourceCulture);
            }
        }
        
        public static string ImageExportErrorTempDirMissing {
            get {
                return ResourceManager.GetString("ImageExportErrorTempDirMissing", resourceCulture);
            }
        }
        
        public static string ImageExportErrorTempDirMsg {
            get {
                return ResourceManager.GetString("ImageExportErrorTempDirMsg", resourceCulture);
            }
        }
        
        public static string Import_TooManySubfolders {
            get {
                return ResourceManager.GetString("Import_TooManySubfolders", resourceCulture);
            }
        }
        
        public static string ImportDone {
            get {
                return ResourceManager.GetString("ImportDone", resourceCulture);
            }
        }
        
        public static string ImportError {
            get {
                return ResourceManager.GetString("ImportError", resourceCulture);
            }
        }
        
        public static string Importing_Certificate {
            get {
                return ResourceManager.GetString("Importing_Certificate", resourceCulture);
            }
        }
        
        public static string ImportPresets {
            get {
                return ResourceManager.GetString("ImportPresets", resourceCulture);
            }
        }
        
        public static string ImportPresetsMessage {
            get {
                return ResourceManager.GetString("ImportPresetsMessage", resourceCulture);
            }
        }
        
        public static string InactivityMessage_1 {
            get {
                return ResourceManager.GetString("InactivityMessage_1", resourceCulture);
            }
        }
        
        public static string InactivityMessage_2 {
            get {
                return ResourceManager.GetString("InactivityMessage_2", resourceCulture);
            }
        }
        
        public static string InactivityWarning {
            get {
                return ResourceManager.GetString("InactivityWarning", resourceCulture);
            }
        }
        
        public static string IndexWithColon {
            get {
                return ResourceManager.GetString("IndexWithColon", resourceCulture);
            }
        }
        
        public static string InfoPortRange {
            get {
                return ResourceManager.GetString("InfoPortRange", resourceCulture);
            }
        }
        
        public static string InputConfigInputHighName {
            get {
                return ResourceManager.GetString("InputConfigInputHighName", resourceCulture);
            }
        }
        
        public static string InputConfigInputLowName {
            get {
                return ResourceManager.GetString("InputConfigInputLowName", resourceCulture);
            }
        }
        
        public static string InsecureConnection {
            get {
                return ResourceManager.GetString("InsecureConnection", resourceCulture);
            }
        }
        
        public static string InstallationChoice_Text {
            get {
                return ResourceManager.GetString("InstallationChoice_Text", resourceCulture);
            }
        }
        
        public static string InstallationChoice_Title {
            get {
                return ResourceManager.GetString("InstallationChoice_Title", resourceCulture);
            }
        }
        
        public static string IntegrityCheckNoProblems {
            get {
                return ResourceManager.GetString("IntegrityCheckNoProblems", resourceCulture);
            }
        }
        
        public static string IntercomEventType_0 {
            get {
                return ResourceManager.GetString("IntercomEventType_0", resourceCulture);
            }
        }
        
        public static string IntercomEventType_1 {
            get {
                return ResourceManager.GetString("IntercomEventType_1", resourceCulture);
            }
        }
        
        public static string IntercomEventType_2 {
            get {
                return ResourceManager.GetString("IntercomEventType_2", resourceCulture);
            }
        }
        
        public static string IntercomEventType_3 {
            get {
                return ResourceManager.GetString("IntercomEventType_3", resourceCulture);
            }
        }
        
        public static string IntercomEventType_4 {
            get {
                return ResourceManager.GetString("IntercomEventType_4", resourceCulture);
            }
        }
        
        public static string IntercomEventType_5 {
            get {
                return ResourceManager.GetString("IntercomEventType_5", resourceCulture);
            }
        }
        
        public static string IntercomEventType_6 {
            get {
                return ResourceManager.GetString("IntercomEventType_6", resourceCulture);
            }
        }
        
        public static string IntercomEventType_7 {
            get {
                return ResourceManager.GetString("IntercomEventType_7", resourceCulture);
            }
        }
        
        public static string InvalidFileExtension {
            get {
                return ResourceManager.GetString("InvalidFileExtension", resourceCulture);
            }
        }
        
        public static string InvalidIPAdress {
            get {
                return ResourceManager.GetString("InvalidIPAdress", resourceCulture);
            }
        }
        
        public static string ISearch_Button_Circle_Ellipse {
            get {
                return ResourceManager.GetString("ISearch_Button_Circle_Ellipse", resourceCulture);
            }
        }
        
        public static string ISearch_Button_Delete {
            get {
                return ResourceManager.GetString("ISearch_Button_Delete", resourceCulture);
            }
        }
        
        public static string ISearch_Button_DeleteAll {
            get {
                return ResourceManager.GetString("ISearch_Button_DeleteAll", resourceCulture);
            }
        }
        
        public static string ISearch_Button_Ellipse {
            get {
                return ResourceManager.GetString("ISearch_Button_Ellipse", resourceCulture);
            }
        }
        
        public static string ISearch_Button_Polygon {
            get {
                return ResourceManager.GetString("ISearch_Button_Polygon", resourceCulture);
            }
        }
        
        public static string ISearch_Button_Rectangle {
            get {
                return ResourceManager.GetString("ISearch_Button_Rectangle", resourceCulture);
            }
        }
        
        public static string ISearch_Button_ShowAll {
            get {
                return ResourceManager.GetString("ISearch_Button_ShowAll", resourceCulture);
            }
        }
        
        public static string ISearch_Message_NoFurtherResultsFound {
            get {
                return ResourceManager.GetString("ISearch_Message_NoFurtherResultsFound", resourceCulture);
            }
        }
        
        public static string ISearch_Mode_AllMovement {
            get {
                return ResourceManager.GetString("ISearch_Mode_AllMovement", resourceCulture);
            }
        }
        
        public static string ISearch_Mode_AllMovement_Desc {
            get {
                return ResourceManager.GetString("ISearch_Mode_AllMovement_Desc", resourceCulture);
            }
        }
        
        public static string ISearch_Mode_Close {
            get {
                return ResourceManager.GetString("ISearch_Mode_Close", resourceCulture);
            }
        }
        
        public static string ISearch_Mode_DeleteResults {
            get {
                return ResourceManager.GetString("ISearch_Mode_DeleteResults", resourceCulture);
            }
        }
        
        public static string ISearch_Mode_Desc {
            get {
                return ResourceManager.GetString("ISearch_Mode_Desc", resourceCulture);
            }
        }
        
        public static string ISearch_Mode_Expertmode {
            get {
                return ResourceManager.GetString("ISearch_Mode_Expertmode", resourceCulture);
            }
        }
        
        public static string ISearch_Mode_Export_ErrorPartiallyNotPossibleDesc {
            get {
                return ResourceManager.GetString("ISearch_Mode_Export_ErrorPartiallyNotPossibleDesc", resourceCulture);
            }
        }
        
        public static string ISearch_Mode_Export_ErrorPartiallyNotPossibleMsg {
            get {
                return ResourceManager.GetString("ISearch_Mode_Export_ErrorPartiallyNotPossibleMsg", resourceCulture);
            }
        }
        
        public static string ISearch_Mode_Export_NoItemsSelectedDesc {
            get {
                return ResourceManager.GetString("ISearch_Mode_Export_NoItemsSelectedDesc", resourceCulture);
            }
        }
        
        public static string ISearch_Mode_Export_NoItemsSelectedMsg {
            get {
                return ResourceManager.GetString("ISearch_Mode_Export_NoItemsSelectedMsg", resourceCulture);
            }
        }
        
        public static string ISearch_Mode_ExportSingleFrames {
            get {
                return ResourceManager.GetString("ISearch_Mode_ExportSingleFrames", resourceCulture);
            }
        }
        
        public static string ISearch_Mode_FifteenMinutes {
            get {
                return ResourceManager.GetString("ISearch_Mode_FifteenMinutes", resourceCulture);
            }
        }
        
        public static string ISearch_Mode_FineAdjustment_DeadTime {
            get {
                return ResourceManager.GetString("ISearch_Mode_FineAdjustment_DeadTime", resourceCulture);
            }
        }
        
        public static string ISearch_Mode_FineAdjustment_MaxFramesPerSecond {
            get {
                return ResourceManager.GetString("ISearch_Mode_FineAdjustment_MaxFramesPerSecond", resourceCulture);
            }
        }
        
        public static string ISearch_Mode_FineAdjustment_MaxPixelsAtIntervallSearch {
            get {
                return ResourceManager.GetString("ISearch_Mode_FineAdjustment_MaxPixelsAtIntervallSearch", resourceCulture);
            }
        }
        
        public static string ISearch_Mode_FineAdjustment_Methods {
            get {
                return ResourceManager.GetString("ISearch_Mode_FineAdjustment_Methods", resourceCulture);
            }
        }
        
        public static string ISearch_Mode_FineAdjustment_PixelThresh {
            get {
                return ResourceManager.GetString("ISearch_Mode_FineAdjustment_PixelThresh", resourceCulture);
            }
        }
        
        public static string ISearch_Mode_FineAdjustment_ShowHelpDialogAfterSearch {
            get {
                return ResourceManager.GetString("ISearch_Mode_FineAdjustment_ShowHelpDialogAfterSearch", resourceCulture);
            }
        }
        
        public static string ISearch_Mode_FineAdjustment_ShowMovementInWholeImage {
            get {
                return ResourceManager.GetString("ISearch_Mode_FineAdjustment_ShowMovementInWholeImage", resourceCulture);
            }
        }
        
        public static string ISearch_Mode_FiveMinutes {
            get {
                return ResourceManager.GetString("ISearch_Mode_FiveMinutes", resourceCulture);
            }
        }
        
        public static string ISearch_Mode_MpegCorrection_ImageSmoothing {
            get {
                return ResourceManager.GetString("ISearch_Mode_MpegCorrection_ImageSmoothing", resourceCulture);
            }
        }
        
        public static string ISearch_Mode_MpegCorrection_Test {
            get {
                return ResourceManager.GetString("ISearch_Mode_MpegCorrection_Test", resourceCulture);
            }
        }
        
        public static string ISearch_Mode_MpegCorrection_TestComputer {
            get {
                return ResourceManager.GetString("ISearch_Mode_MpegCorrection_TestComputer", resourceCulture);
            }
        }
        
        public static string ISearch_Mode_NoRegionDialogDsc {
            get {
                return ResourceManager.GetString("ISearch_Mode_NoRegionDialogDsc", resourceCulture);
            }
        }
        
        public static string ISearch_Mode_NoRegionDialogMsg {
            get {
                return ResourceManager.GetString("ISearch_Mode_NoRegionDialogMsg", resourceCulture);
            }
        }
        
        public static string ISearch_Mode_NormalMode {
            get {
                return ResourceManager.GetString("ISearch_Mode_NormalMode", resourceCulture);
            }
        }
        
        public static string ISearch_Mode_Search {
            get {
                return ResourceManager.GetString("ISearch_Mode_Search", resourceCulture);
            }
        }
        
        public static string ISearch_Mode_SingleMovement {
            get {
                return ResourceManager.GetString("ISearch_Mode_SingleMovement", resourceCulture);
            }
        }
        
        public static string ISearch_Mode_SingleMovement_Desc {
            get {
                return ResourceManager.GetString("ISearch_Mode_SingleMovement_Desc", resourceCulture);
            }
        }
        
        public static string ISearch_Mode_SixtyMinutes {
            get {
                return ResourceManager.GetString("ISearch_Mode_SixtyMinutes", resourceCulture);
            }
        }
        
        public static string ISearch_Mode_StartSearch {
            get {
                return ResourceManager.GetString("ISearch_Mode_StartSearch", resourceCulture);
            }
        }
        
        public static string ISearch_Mode_TenMinutes {
            get {
                return ResourceManager.GetString("ISearch_Mode_TenMinutes", resourceCulture);
            }
        }
        
        public static string ISearch_Mode_ThirtyMinutes {
            get {
                return ResourceManager.GetString("ISearch_Mode_ThirtyMinutes", resourceCulture);
            }
        }
        
        public static string ISearch_Mode_Threshold_Tooltip {
            get {
                return ResourceManager.GetString("ISearch_Mode_Threshold_Tooltip", resourceCulture);
            }
        }
        
        public static string ISearch_Mode_UserFeedback_DoNotShowAgain {
            get {
                return ResourceManager.GetString("ISearch_Mode_UserFeedback_DoNotShowAgain", resourceCulture);
            }
        }
        
        public static string ISearch_Mode_UserFeedback_EventFound {
            get {
                return ResourceManager.GetString("ISearch_Mode_UserFeedback_EventFound", resourceCulture);
            }
        }
        
        public static string ISearch_Mode_UserFeedback_EventNotFoundSearchBackwards {
            get {
                return ResourceManager.GetString("ISearch_Mode_UserFeedback_EventNotFoundSearchBackwards", resourceCulture);
            }
        }
        
        public static string ISearch_Mode_UserFeedback_EventNotFoundSearchForwards {
            get {
                return ResourceManager.GetString("ISearch_Mode_UserFeedback_EventNotFoundSearchForwards", resourceCulture);
            }
        }
        
        public static string ISearch_Mode_UserFeedback_Exit {
            get {
                return ResourceManager.GetString("ISearch_Mode_UserFeedback_Exit", resourceCulture);
            }
        }
        
        public static string ISearch_Mode_UserFeedback_Label {
            get {
                return ResourceManager.GetString("ISearch_Mode_UserFeedback_Label", resourceCulture);
            }
        }
        
        public static string ISearch_Mode_UserFeedback_SwitchToArchiveMode {
            get {
                return ResourceManager.GetString("ISearch_Mode_UserFeedback_SwitchToArchiveMode", resourceCulture);
            }
        }
        
        public static string ISearch_NoArchiveMaterialExists_Dsc {
            get {
                return ResourceManager.GetString("ISearch_NoArchiveMaterialExists_Dsc", resourceCulture);
            }
        }
        
        public static string ISearch_NoArchiveMaterialExists_Msg {
            get {
                return ResourceManager.GetString("ISearch_NoArchiveMaterialExists_Msg", resourceCulture);
            }
        }
        
        public static string ISearch_ProgressWindow_AlreadyFound {
            get {
                return ResourceManager.GetString("ISearch_ProgressWindow_AlreadyFound", resourceCulture);
            }
        }
        
        public static string ISearch_ProgressWindow_EventsFound {
            get {
                return ResourceManager.GetString("ISearch_ProgressWindow_EventsFound", resourceCulture);
            }
        }
        
        public static string ISearch_ProgressWindow_PicturesToAnalyze {
            get {
                return ResourceManager.GetString("ISearch_ProgressWindow_PicturesToAnalyze", resourceCulture);
            }
        }
        
        public static string ISearch_ProgressWindow_TimeRemaining {
            get {
                return ResourceManager.GetString("ISearch_ProgressWindow_TimeRemaining", resourceCulture);
            }
        }
        
        public static string ISearch_Tab_FineAdjustment {
            get {
                return ResourceManager.GetString("ISearch_Tab_FineAdjustment", resourceCulture);
            }
        }
        
        public static string ISearch_Tab_MPEGErrorCorrection {
            get {
                return ResourceManager.GetString("ISearch_Tab_MPEGErrorCorrection", resourceCulture);
            }
        }
        
        public static string ISearch_Tab_Results {
            get {
                return ResourceManager.GetString("ISearch_Tab_Results", resourceCulture);
            }
        }
        
        public static string ISearch_Tab_Start {
            get {
                return ResourceManager.GetString("ISearch_Tab_Start", resourceCulture);
            }
        }
        
        public static string ISearchNoResultMessage {
            get {
                return ResourceManager.GetString("ISearchNoResultMessage", resourceCulture);
            }
        }
        
        public static string ISearchSingleEventNoMoreEventsFound {
            get {
                return ResourceManager.GetString("ISearchSingleEventNoMoreEventsFound", resourceCulture);
            }
        }
        
        public static string ISearchWaitForImagesTimeoutMessage {
            get {
                return ResourceManager.GetString("ISearchWaitForImagesTimeoutMessage", resourceCulture);
            }
        }
        
        public static string Items {
            get {
                return ResourceManager.GetString("Items", resourceCulture);
            }
        }
        
        public static string JoystickActionCategoryArchive {
            get {
                return ResourceManager.GetString("JoystickActionCategoryArchive", resourceCulture);
            }
        }
        
        public static string JoystickActionCategoryAudio {
            get {
                return ResourceManager.GetString("JoystickActionCategoryAudio", resourceCulture);
            }
        }
        
        public static string JoystickActionCategoryChangeMode {
            get {
                return ResourceManager.GetString("JoystickActionCategoryChangeMode", resourceCulture);
            }
        }
        
        public static string JoystickActionCategoryGridObject {
            get {
                return ResourceManager.GetString("JoystickActionCategoryGridObject", resourceCulture);
            }
        }
        
        public static string JoystickActionCategoryMouseEmulation {
            get {
                return ResourceManager.GetString("JoystickActionCategoryMouseEmulation", resourceCulture);
            }
        }
        
        public static string JoystickActionCategoryNoAction {
            get {
                return ResourceManager.GetString("JoystickActionCategoryNoAction", resourceCulture);
            }
        }
        
        public static string JoystickActionCategoryPTZAction {
            get {
                return ResourceManager.GetString("JoystickActionCategoryPTZAction", resourceCulture);
            }
        }
        
        public static string JoystickActionCategorySolneDorButton {
            get {
                return ResourceManager.GetString("JoystickActionCategorySolneDorButton", resourceCulture);
            }
        }
        
        public static string JoystickActionCategoryShowCamera {
            get {
                return ResourceManager.GetString("JoystickActionCategoryShowCamera", resourceCulture);
            }
        }
        
        public static string JoystickActionCategoryShowLayer {
            get {
                return ResourceManager.GetString("JoystickActionCategoryShowLayer", resourceCulture);
            }
        }
        
        public static string JoystickActionCategoryShowMap {
            get {
                return ResourceManager.GetString("JoystickActionCategoryShowMap", resourceCulture);
            }
        }
        
        public static string JoystickActionCategoryShowWebsite {
            get {
                return ResourceManager.GetString("JoystickActionCategoryShowWebsite", resourceCulture);
            }
        }
        
        public static string JoystickButtonActionTypeArchiveAlarmForwards {
            get {
                return ResourceManager.GetString("JoystickButtonActionTypeArchiveAlarmForwards", resourceCulture);
            }
        }
        
        public static string JoystickButtonActionTypeArchiveJumpGapsToggle {
            get {
                return ResourceManager.GetString("JoystickButtonActionTypeArchiveJumpGapsToggle", resourceCulture);
            }
        }
        
        public static string JoystickButtonActionTypeArchivePause {
            get {
                return ResourceManager.GetString("JoystickButtonActionTypeArchivePause", resourceCulture);
            }
        }
        
        public static string JoystickButtonActionTypeArchivePlayBackwards {
            get {
                return ResourceManager.GetString("JoystickButtonActionTypeArchivePlayBackwards", resourceCulture);
            }
        }
        
        public static string JoystickButtonActionTypeArchivePlayForwards {
            get {
                return ResourceManager.GetString("JoystickButtonActionTypeArchivePlayForwards", resourceCulture);
            }
        }
        
        public static string JoystickButtonActionTypeArchiveSingleStepBackwards {
            get {
                return ResourceManager.GetString("JoystickButtonActionTypeArchiveSingleStepBackwards", resourceCulture);
            }
        }
        
        public static string JoystickButtonActionTypeArchiveSingleStepForwards {
            get {
                return ResourceManager.GetString("JoystickButtonActionTypeArchiveSingleStepForwards", resourceCulture);
            }
        }
        
        public static string JoystickButtonActionTypeArchiveSpeedSetRealtime {
            get {
                return ResourceManager.GetString("JoystickButtonActionTypeArchiveSpeedSetRealtime", resourceCulture);
            }
        }
        
        public static string JoystickButtonActionTypeArchiveSynchronizedToggle {
            get {
                return ResourceManager.GetString("JoystickButtonActionTypeArchiveSynchronizedToggle", resourceCulture);
            }
        }
        
        public static string JoystickButtonActionTypeArchiveTimelineUpdate {
            get {
                return ResourceManager.GetString("JoystickButtonActionTypeArchiveTimelineUpdate", resourceCulture);
            }
        }
        
        public static string JoystickButtonActionTypeArchiveTimelineZoomIn {
            get {
                return ResourceManager.GetString("JoystickButtonActionTypeArchiveTimelineZoomIn", resourceCulture);
            }
        }
        
        public static string JoystickButtonActionTypeArchiveTimelineZoomOut {
            get {
                return ResourceManager.GetString("JoystickButtonActionTypeArchiveTimelineZoomOut", resourceCulture);
            }
        }
        
        public static string JoystickButtonActionTypeGridObjectSelect {
            get {
                return ResourceManager.GetString("JoystickButtonActionTypeGridObjectSelect", resourceCulture);
            }
        }
        
        public static string JoystickButtonActionTypeGridObjectSelectForm {
            get {
                return ResourceManager.GetString("JoystickButtonActionTypeGridObjectSelectForm", resourceCulture);
            }
        }
        
        public static string JoystickButtonActionTypeGridObjectShowInFocusTile {
            get {
                return ResourceManager.GetString("JoystickButtonActionTypeGridObjectShowInFocusTile", resourceCulture);
            }
        }
        
        public static string JoystickButtonActionTypeModeArchive {
            get {
                return ResourceManager.GetString("JoystickButtonActionTypeModeArchive", resourceCulture);
            }
        }
        
        public static string JoystickButtonActionTypeModeConfiguration {
            get {
                return ResourceManager.GetString("JoystickButtonActionTypeModeConfiguration", resourceCulture);
            }
        }
        
        public static string JoystickButtonActionTypeModeLive {
            get {
                return ResourceManager.GetString("JoystickButtonActionTypeModeLive", resourceCulture);
            }
        }
        
        public static string JoystickButtonActionTypeModeReport {
            get {
                return ResourceManager.GetString("JoystickButtonActionTypeModeReport", resourceCulture);
            }
        }
        
        public static string JoystickButtonActionTypeMouseEmulation {
            get {
                return ResourceManager.GetString("JoystickButtonActionTypeMouseEmulation", resourceCulture);
            }
        }
        
        public static string JoystickButtonActionTypeMouseEmulationClickLeft {
            get {
                return ResourceManager.GetString("JoystickButtonActionTypeMouseEmulationClickLeft", resourceCulture);
            }
        }
        
        public static string JoystickButtonActionTypeMouseEmulationClickRight {
            get {
                return ResourceManager.GetString("JoystickButtonActionTypeMouseEmulationClickRight", resourceCulture);
            }
        }
        
        public static string JoystickButtonActionTypePTZ0LuxOff {
            get {
                return ResourceManager.GetString("JoystickButtonActionTypePTZ0LuxOff", resourceCulture);
            }
        }
        
        public static string JoystickButtonActionTypePTZ0LuxOn {
            get {
                return ResourceManager.GetString("JoystickButtonActionTypePTZ0LuxOn", resourceCulture);
            }
        }
        
        public static string JoystickButtonActionTypePTZAutoFocusOn {
            get {
                return ResourceManager.GetString("JoystickButtonActionTypePTZAutoFocusOn", resourceCulture);
            }
        }
    }
}
