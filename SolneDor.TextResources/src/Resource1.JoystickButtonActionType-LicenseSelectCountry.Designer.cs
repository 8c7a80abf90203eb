namespace SolneDor.TextResources {
    public partial class Resource1 {
        
        public static string JoystickButtonActionTypePTZAutoIrisOn {
            get {
                return ResourceManager.GetString("JoystickButtonActionTypePTZAutoIrisOn", resourceCulture);
            }
        }
        
        public static string JoystickButtonActionTypePTZContinousZoomMinus {
            get {
                return ResourceManager.GetString("JoystickButtonActionTypePTZContinousZoomMinus", resourceCulture);
            }
        }
        
        public static string JoystickButtonActionTypePTZContinousZoomPlus {
            get {
                return ResourceManager.GetString("JoystickButtonActionTypePTZContinousZoomPlus", resourceCulture);
            }
        }
        
        public static string JoystickButtonActionTypePTZFocusMinus {
            get {
                return ResourceManager.GetString("JoystickButtonActionTypePTZFocusMinus", resourceCulture);
            }
        }
        
        public static string JoystickButtonActionTypePTZFocusPlus {
            get {
                return ResourceManager.GetString("JoystickButtonActionTypePTZFocusPlus", resourceCulture);
            }
        }
        
        public static string JoystickButtonActionTypePTZHome {
            get {
                return ResourceManager.GetString("JoystickButtonActionTypePTZHome", resourceCulture);
            }
        }
        
        public static string JoystickButtonActionTypePTZIrisMinus {
            get {
                return ResourceManager.GetString("JoystickButtonActionTypePTZIrisMinus", resourceCulture);
            }
        }
        
        public static string JoystickButtonActionTypePTZIrisPlus {
            get {
                return ResourceManager.GetString("JoystickButtonActionTypePTZIrisPlus", resourceCulture);
            }
        }
        
        public static string JoystickButtonActionTypePTZPreset {
            get {
                return ResourceManager.GetString("JoystickButtonActionTypePTZPreset", resourceCulture);
            }
        }
        
        public static string JoystickButtonActionTypeTalkToCamera {
            get {
                return ResourceManager.GetString("JoystickButtonActionTypeTalkToCamera", resourceCulture);
            }
        }
        
        public static string JoystickControlAction {
            get {
                return ResourceManager.GetString("JoystickControlAction", resourceCulture);
            }
        }
        
        public static string JoystickControlActivate {
            get {
                return ResourceManager.GetString("JoystickControlActivate", resourceCulture);
            }
        }
        
        public static string JoystickControlActivateZAxis {
            get {
                return ResourceManager.GetString("JoystickControlActivateZAxis", resourceCulture);
            }
        }
        
        public static string JoystickControlCat {
            get {
                return ResourceManager.GetString("JoystickControlCat", resourceCulture);
            }
        }
        
        public static string JoystickControlData {
            get {
                return ResourceManager.GetString("JoystickControlData", resourceCulture);
            }
        }
        
        public static string JoystickControlDescriptionText {
            get {
                return ResourceManager.GetString("JoystickControlDescriptionText", resourceCulture);
            }
        }
        
        public static string JoystickControlJogDail {
            get {
                return ResourceManager.GetString("JoystickControlJogDail", resourceCulture);
            }
        }
        
        public static string JoystickControlName {
            get {
                return ResourceManager.GetString("JoystickControlName", resourceCulture);
            }
        }
        
        public static string JoystickControlNumAxis {
            get {
                return ResourceManager.GetString("JoystickControlNumAxis", resourceCulture);
            }
        }
        
        public static string JoystickControlNumber {
            get {
                return ResourceManager.GetString("JoystickControlNumber", resourceCulture);
            }
        }
        
        public static string JoystickControlNumKeys {
            get {
                return ResourceManager.GetString("JoystickControlNumKeys", resourceCulture);
            }
        }
        
        public static string JoystickControlShuttleWheel {
            get {
                return ResourceManager.GetString("JoystickControlShuttleWheel", resourceCulture);
            }
        }
        
        public static string JoystickControlTimeout {
            get {
                return ResourceManager.GetString("JoystickControlTimeout", resourceCulture);
            }
        }
        
        public static string JoystickControlVirtualButtons {
            get {
                return ResourceManager.GetString("JoystickControlVirtualButtons", resourceCulture);
            }
        }
        
        public static string JoystickControlVirtualSequence {
            get {
                return ResourceManager.GetString("JoystickControlVirtualSequence", resourceCulture);
            }
        }
        
        public static string Key_Alt {
            get {
                return ResourceManager.GetString("Key_Alt", resourceCulture);
            }
        }
        
        public static string Key_Ctrl {
            get {
                return ResourceManager.GetString("Key_Ctrl", resourceCulture);
            }
        }
        
        public static string KeyboardShortcuts {
            get {
                return ResourceManager.GetString("KeyboardShortcuts", resourceCulture);
            }
        }
        
        public static string LanguageChangeDynamicLanguages {
            get {
                return ResourceManager.GetString("LanguageChangeDynamicLanguages", resourceCulture);
            }
        }
        
        public static string LanguageChangeTitle {
            get {
                return ResourceManager.GetString("LanguageChangeTitle", resourceCulture);
            }
        }
        
        public static string LassoTooManyCamerasDescription {
            get {
                return ResourceManager.GetString("LassoTooManyCamerasDescription", resourceCulture);
            }
        }
        
        public static string LassoTooManyCamerasMessage {
            get {
                return ResourceManager.GetString("LassoTooManyCamerasMessage", resourceCulture);
            }
        }
        
        public static string LastExported {
            get {
                return ResourceManager.GetString("LastExported", resourceCulture);
            }
        }
        
        public static string LastModified {
            get {
                return ResourceManager.GetString("LastModified", resourceCulture);
            }
        }
        
        public static string LastReconnectTry {
            get {
                return ResourceManager.GetString("LastReconnectTry", resourceCulture);
            }
        }
        
        public static string LayerSelectionView_SelectView {
            get {
                return ResourceManager.GetString("LayerSelectionView_SelectView", resourceCulture);
            }
        }
        
        public static string LayerSelectionView_SelectViewToOpenOnClick {
            get {
                return ResourceManager.GetString("LayerSelectionView_SelectViewToOpenOnClick", resourceCulture);
            }
        }
        
        public static string LayoutWithColon {
            get {
                return ResourceManager.GetString("LayoutWithColon", resourceCulture);
            }
        }
        
        public static string LG_ExportParcletracking {
            get {
                return ResourceManager.GetString("LG_ExportParcletracking", resourceCulture);
            }
        }
        
        public static string LG_ExportPrintVideoframe {
            get {
                return ResourceManager.GetString("LG_ExportPrintVideoframe", resourceCulture);
            }
        }
        
        public static string LG_ExportSaveToFile {
            get {
                return ResourceManager.GetString("LG_ExportSaveToFile", resourceCulture);
            }
        }
        
        public static string LG_FocusCameraMode {
            get {
                return ResourceManager.GetString("LG_FocusCameraMode", resourceCulture);
            }
        }
        
        public static string LG_Message_Header {
            get {
                return ResourceManager.GetString("LG_Message_Header", resourceCulture);
            }
        }
        
        public static string LG_Message_NoregionSelected {
            get {
                return ResourceManager.GetString("LG_Message_NoregionSelected", resourceCulture);
            }
        }
        
        public static string LG_NavigationMode {
            get {
                return ResourceManager.GetString("LG_NavigationMode", resourceCulture);
            }
        }
        
        public static string LG_NormalMode {
            get {
                return ResourceManager.GetString("LG_NormalMode", resourceCulture);
            }
        }
        
        public static string LG_ReferenceMode {
            get {
                return ResourceManager.GetString("LG_ReferenceMode", resourceCulture);
            }
        }
        
        public static string LG_SaveFrameWithEventInfo {
            get {
                return ResourceManager.GetString("LG_SaveFrameWithEventInfo", resourceCulture);
            }
        }
        
        public static string LG_SendFrameWithEventInfoEmail {
            get {
                return ResourceManager.GetString("LG_SendFrameWithEventInfoEmail", resourceCulture);
            }
        }
        
        public static string LG_ShowCameraSettings {
            get {
                return ResourceManager.GetString("LG_ShowCameraSettings", resourceCulture);
            }
        }
        
        public static string LG_VideoDataExport {
            get {
                return ResourceManager.GetString("LG_VideoDataExport", resourceCulture);
            }
        }
        
        public static string License_Error_AlreadyPersonalized {
            get {
                return ResourceManager.GetString("License_Error_AlreadyPersonalized", resourceCulture);
            }
        }
        
        public static string License_Error_InrNotFound {
            get {
                return ResourceManager.GetString("License_Error_InrNotFound", resourceCulture);
            }
        }
        
        public static string License_Error_LicenseUploadFailed {
            get {
                return ResourceManager.GetString("License_Error_LicenseUploadFailed", resourceCulture);
            }
        }
        
        public static string License_Error_LicenseWebServiceFailed {
            get {
                return ResourceManager.GetString("License_Error_LicenseWebServiceFailed", resourceCulture);
            }
        }
        
        public static string License_Error_LicenseWebServiceFailed_OnSSI {
            get {
                return ResourceManager.GetString("License_Error_LicenseWebServiceFailed_OnSSI", resourceCulture);
            }
        }
        
        public static string License_Error_NotPersonalized {
            get {
                return ResourceManager.GetString("License_Error_NotPersonalized", resourceCulture);
            }
        }
        
        public static string License_Error_ProductIdChanged {
            get {
                return ResourceManager.GetString("License_Error_ProductIdChanged", resourceCulture);
            }
        }
        
        public static string License_GetLicense {
            get {
                return ResourceManager.GetString("License_GetLicense", resourceCulture);
            }
        }
        
        public static string License_Information {
            get {
                return ResourceManager.GetString("License_Information", resourceCulture);
            }
        }
        
        public static string License_INR {
            get {
                return ResourceManager.GetString("License_INR", resourceCulture);
            }
        }
        
        public static string License_NewLicense {
            get {
                return ResourceManager.GetString("License_NewLicense", resourceCulture);
            }
        }
        
        public static string License_ProjectAddress1 {
            get {
                return ResourceManager.GetString("License_ProjectAddress1", resourceCulture);
            }
        }
        
        public static string License_ProjectAddress2 {
            get {
                return ResourceManager.GetString("License_ProjectAddress2", resourceCulture);
            }
        }
        
        public static string License_ProjectCity {
            get {
                return ResourceManager.GetString("License_ProjectCity", resourceCulture);
            }
        }
        
        public static string License_ProjectCountry {
            get {
                return ResourceManager.GetString("License_ProjectCountry", resourceCulture);
            }
        }
        
        public static string License_ProjectEMail {
            get {
                return ResourceManager.GetString("License_ProjectEMail", resourceCulture);
            }
        }
        
        public static string License_ProjectName {
            get {
                return ResourceManager.GetString("License_ProjectName", resourceCulture);
            }
        }
        
        public static string License_ProjectPhone {
            get {
                return ResourceManager.GetString("License_ProjectPhone", resourceCulture);
            }
        }
        
        public static string License_ProjectZip {
            get {
                return ResourceManager.GetString("License_ProjectZip", resourceCulture);
            }
        }
        
        public static string License_SaveDialogFilterDescription {
            get {
                return ResourceManager.GetString("License_SaveDialogFilterDescription", resourceCulture);
            }
        }
        
        public static string License_SelectCountry {
            get {
                return ResourceManager.GetString("License_SelectCountry", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Afghanistan {
            get {
                return ResourceManager.GetString("License_SelectCountry_Afghanistan", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_ÅlandIslands {
            get {
                return ResourceManager.GetString("License_SelectCountry_ÅlandIslands", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Albania {
            get {
                return ResourceManager.GetString("License_SelectCountry_Albania", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Algeria {
            get {
                return ResourceManager.GetString("License_SelectCountry_Algeria", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_AmericanSamoa {
            get {
                return ResourceManager.GetString("License_SelectCountry_AmericanSamoa", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Andorra {
            get {
                return ResourceManager.GetString("License_SelectCountry_Andorra", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Angola {
            get {
                return ResourceManager.GetString("License_SelectCountry_Angola", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Anguilla {
            get {
                return ResourceManager.GetString("License_SelectCountry_Anguilla", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Antarctica {
            get {
                return ResourceManager.GetString("License_SelectCountry_Antarctica", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_AntiguaAndBarbuda {
            get {
                return ResourceManager.GetString("License_SelectCountry_AntiguaAndBarbuda", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Argentina {
            get {
                return ResourceManager.GetString("License_SelectCountry_Argentina", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Armenia {
            get {
                return ResourceManager.GetString("License_SelectCountry_Armenia", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Aruba {
            get {
                return ResourceManager.GetString("License_SelectCountry_Aruba", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Australia {
            get {
                return ResourceManager.GetString("License_SelectCountry_Australia", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Austria {
            get {
                return ResourceManager.GetString("License_SelectCountry_Austria", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Austria1 {
            get {
                return ResourceManager.GetString("License_SelectCountry_Austria1", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Azerbaijan {
            get {
                return ResourceManager.GetString("License_SelectCountry_Azerbaijan", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Bahamas {
            get {
                return ResourceManager.GetString("License_SelectCountry_Bahamas", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Bahrain {
            get {
                return ResourceManager.GetString("License_SelectCountry_Bahrain", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Bangladesh {
            get {
                return ResourceManager.GetString("License_SelectCountry_Bangladesh", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Barbados {
            get {
                return ResourceManager.GetString("License_SelectCountry_Barbados", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Belarus {
            get {
                return ResourceManager.GetString("License_SelectCountry_Belarus", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Belgium {
            get {
                return ResourceManager.GetString("License_SelectCountry_Belgium", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Belize {
            get {
                return ResourceManager.GetString("License_SelectCountry_Belize", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Benin {
            get {
                return ResourceManager.GetString("License_SelectCountry_Benin", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Bermuda {
            get {
                return ResourceManager.GetString("License_SelectCountry_Bermuda", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Bhutan {
            get {
                return ResourceManager.GetString("License_SelectCountry_Bhutan", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_BoliviaContent_PlurinationalStateOf {
            get {
                return ResourceManager.GetString("License_SelectCountry_BoliviaContent_PlurinationalStateOf", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_BosniaAndHerzegovina {
            get {
                return ResourceManager.GetString("License_SelectCountry_BosniaAndHerzegovina", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Botswana {
            get {
                return ResourceManager.GetString("License_SelectCountry_Botswana", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_BouvetIsland {
            get {
                return ResourceManager.GetString("License_SelectCountry_BouvetIsland", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Brazil {
            get {
                return ResourceManager.GetString("License_SelectCountry_Brazil", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_BritishIndianOceanTerritory {
            get {
                return ResourceManager.GetString("License_SelectCountry_BritishIndianOceanTerritory", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_BruneiDarussalam {
            get {
                return ResourceManager.GetString("License_SelectCountry_BruneiDarussalam", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Bulgaria {
            get {
                return ResourceManager.GetString("License_SelectCountry_Bulgaria", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_BurkinaFaso {
            get {
                return ResourceManager.GetString("License_SelectCountry_BurkinaFaso", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Burundi {
            get {
                return ResourceManager.GetString("License_SelectCountry_Burundi", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Cambodia {
            get {
                return ResourceManager.GetString("License_SelectCountry_Cambodia", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Cameroon {
            get {
                return ResourceManager.GetString("License_SelectCountry_Cameroon", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Canada {
            get {
                return ResourceManager.GetString("License_SelectCountry_Canada", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Canada1 {
            get {
                return ResourceManager.GetString("License_SelectCountry_Canada1", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_CapeVerde {
            get {
                return ResourceManager.GetString("License_SelectCountry_CapeVerde", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_CaymanIslands {
            get {
                return ResourceManager.GetString("License_SelectCountry_CaymanIslands", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_CentralAfricanRepublic {
            get {
                return ResourceManager.GetString("License_SelectCountry_CentralAfricanRepublic", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Chad {
            get {
                return ResourceManager.GetString("License_SelectCountry_Chad", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Chile {
            get {
                return ResourceManager.GetString("License_SelectCountry_Chile", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_China {
            get {
                return ResourceManager.GetString("License_SelectCountry_China", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_ChristmasIsland {
            get {
                return ResourceManager.GetString("License_SelectCountry_ChristmasIsland", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Cocos_Keeling_Islands {
            get {
                return ResourceManager.GetString("License_SelectCountry_Cocos_Keeling_Islands", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Colombia {
            get {
                return ResourceManager.GetString("License_SelectCountry_Colombia", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Comoros {
            get {
                return ResourceManager.GetString("License_SelectCountry_Comoros", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Congo {
            get {
                return ResourceManager.GetString("License_SelectCountry_Congo", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_CongoContent_TheDemocraticRepublicOfThe {
            get {
                return ResourceManager.GetString("License_SelectCountry_CongoContent_TheDemocraticRepublicOfThe", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_CookIslands {
            get {
                return ResourceManager.GetString("License_SelectCountry_CookIslands", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_CostaRica {
            get {
                return ResourceManager.GetString("License_SelectCountry_CostaRica", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_CôteDIvoire {
            get {
                return ResourceManager.GetString("License_SelectCountry_CôteDIvoire", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Croatia {
            get {
                return ResourceManager.GetString("License_SelectCountry_Croatia", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Cuba {
            get {
                return ResourceManager.GetString("License_SelectCountry_Cuba", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Cyprus {
            get {
                return ResourceManager.GetString("License_SelectCountry_Cyprus", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_CzechRepublic {
            get {
                return ResourceManager.GetString("License_SelectCountry_CzechRepublic", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Denmark {
            get {
                return ResourceManager.GetString("License_SelectCountry_Denmark", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Djibouti {
            get {
                return ResourceManager.GetString("License_SelectCountry_Djibouti", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Dominica {
            get {
                return ResourceManager.GetString("License_SelectCountry_Dominica", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_DominicanRepublic {
            get {
                return ResourceManager.GetString("License_SelectCountry_DominicanRepublic", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Ecuador {
            get {
                return ResourceManager.GetString("License_SelectCountry_Ecuador", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Egypt {
            get {
                return ResourceManager.GetString("License_SelectCountry_Egypt", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_ElSalvador {
            get {
                return ResourceManager.GetString("License_SelectCountry_ElSalvador", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_EquatorialGuinea {
            get {
                return ResourceManager.GetString("License_SelectCountry_EquatorialGuinea", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Eritrea {
            get {
                return ResourceManager.GetString("License_SelectCountry_Eritrea", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Estonia {
            get {
                return ResourceManager.GetString("License_SelectCountry_Estonia", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Ethiopia {
            get {
                return ResourceManager.GetString("License_SelectCountry_Ethiopia", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_FalklandIslands_Malvinas {
            get {
                return ResourceManager.GetString("License_SelectCountry_FalklandIslands_Malvinas", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_FaroeIslands {
            get {
                return ResourceManager.GetString("License_SelectCountry_FaroeIslands", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Fiji {
            get {
                return ResourceManager.GetString("License_SelectCountry_Fiji", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Finland {
            get {
                return ResourceManager.GetString("License_SelectCountry_Finland", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_France {
            get {
                return ResourceManager.GetString("License_SelectCountry_France", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_France1 {
            get {
                return ResourceManager.GetString("License_SelectCountry_France1", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_FrenchGuiana {
            get {
                return ResourceManager.GetString("License_SelectCountry_FrenchGuiana", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_FrenchPolynesia {
            get {
                return ResourceManager.GetString("License_SelectCountry_FrenchPolynesia", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_FrenchSouthernTerritories {
            get {
                return ResourceManager.GetString("License_SelectCountry_FrenchSouthernTerritories", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Gabon {
            get {
                return ResourceManager.GetString("License_SelectCountry_Gabon", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Gambia {
            get {
                return ResourceManager.GetString("License_SelectCountry_Gambia", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Georgia {
            get {
                return ResourceManager.GetString("License_SelectCountry_Georgia", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Germany {
            get {
                return ResourceManager.GetString("License_SelectCountry_Germany", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Germany1 {
            get {
                return ResourceManager.GetString("License_SelectCountry_Germany1", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Ghana {
            get {
                return ResourceManager.GetString("License_SelectCountry_Ghana", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Gibraltar {
            get {
                return ResourceManager.GetString("License_SelectCountry_Gibraltar", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Greece {
            get {
                return ResourceManager.GetString("License_SelectCountry_Greece", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Greenland {
            get {
                return ResourceManager.GetString("License_SelectCountry_Greenland", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Grenada {
            get {
                return ResourceManager.GetString("License_SelectCountry_Grenada", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Guadeloupe {
            get {
                return ResourceManager.GetString("License_SelectCountry_Guadeloupe", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Guam {
            get {
                return ResourceManager.GetString("License_SelectCountry_Guam", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Guatemala {
            get {
                return ResourceManager.GetString("License_SelectCountry_Guatemala", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Guernsey {
            get {
                return ResourceManager.GetString("License_SelectCountry_Guernsey", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Guinea {
            get {
                return ResourceManager.GetString("License_SelectCountry_Guinea", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Guinea_Bissau {
            get {
                return ResourceManager.GetString("License_SelectCountry_Guinea_Bissau", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Guyana {
            get {
                return ResourceManager.GetString("License_SelectCountry_Guyana", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Haiti {
            get {
                return ResourceManager.GetString("License_SelectCountry_Haiti", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_HeardIslandAndMcdonaldIslands {
            get {
                return ResourceManager.GetString("License_SelectCountry_HeardIslandAndMcdonaldIslands", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Honduras {
            get {
                return ResourceManager.GetString("License_SelectCountry_Honduras", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_HongKong {
            get {
                return ResourceManager.GetString("License_SelectCountry_HongKong", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Hungary {
            get {
                return ResourceManager.GetString("License_SelectCountry_Hungary", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Iceland {
            get {
                return ResourceManager.GetString("License_SelectCountry_Iceland", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_India {
            get {
                return ResourceManager.GetString("License_SelectCountry_India", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Indonesia {
            get {
                return ResourceManager.GetString("License_SelectCountry_Indonesia", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_IranContent_IslamicRepublicOf {
            get {
                return ResourceManager.GetString("License_SelectCountry_IranContent_IslamicRepublicOf", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Iraq {
            get {
                return ResourceManager.GetString("License_SelectCountry_Iraq", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Ireland {
            get {
                return ResourceManager.GetString("License_SelectCountry_Ireland", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_IsleOfMan {
            get {
                return ResourceManager.GetString("License_SelectCountry_IsleOfMan", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Israel {
            get {
                return ResourceManager.GetString("License_SelectCountry_Israel", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Italy {
            get {
                return ResourceManager.GetString("License_SelectCountry_Italy", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Italy1 {
            get {
                return ResourceManager.GetString("License_SelectCountry_Italy1", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Jamaica {
            get {
                return ResourceManager.GetString("License_SelectCountry_Jamaica", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Japan {
            get {
                return ResourceManager.GetString("License_SelectCountry_Japan", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Jersey {
            get {
                return ResourceManager.GetString("License_SelectCountry_Jersey", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Jordan {
            get {
                return ResourceManager.GetString("License_SelectCountry_Jordan", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Kazakhstan {
            get {
                return ResourceManager.GetString("License_SelectCountry_Kazakhstan", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Kenya {
            get {
                return ResourceManager.GetString("License_SelectCountry_Kenya", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Kiribati {
            get {
                return ResourceManager.GetString("License_SelectCountry_Kiribati", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_KoreaContent_DemocraticPeoplesRepublicOf {
            get {
                return ResourceManager.GetString("License_SelectCountry_KoreaContent_DemocraticPeoplesRepublicOf", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_KoreaContent_RepublicOf {
            get {
                return ResourceManager.GetString("License_SelectCountry_KoreaContent_RepublicOf", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Kuwait {
            get {
                return ResourceManager.GetString("License_SelectCountry_Kuwait", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Kyrgyzstan {
            get {
                return ResourceManager.GetString("License_SelectCountry_Kyrgyzstan", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_LaoPeoplesDemocraticRepublic {
            get {
                return ResourceManager.GetString("License_SelectCountry_LaoPeoplesDemocraticRepublic", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Latvia {
            get {
                return ResourceManager.GetString("License_SelectCountry_Latvia", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Lebanon {
            get {
                return ResourceManager.GetString("License_SelectCountry_Lebanon", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Lesotho {
            get {
                return ResourceManager.GetString("License_SelectCountry_Lesotho", resourceCulture);
            }
        }
        
        public static string License_SelectCountry_Liberia {
            get {
                return ResourceManager.GetString("License_SelectCountry_Liberia", resourceCulture);
            }
        }
    }
}
