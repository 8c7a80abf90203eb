namespace SolneDor.TextResources {
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Diese Klasse wurde von der StronglyTypedResourceBuilder automatisch generiert
    // -Klasse über ein Tool wie ResGen oder Visual Studio automatisch generiert.
    // Um einen Member hinzuzufügen oder zu entfernen, bearbeiten Sie die .ResX-Datei und führen Sie dann ResGen
    // mit der /str-Option erneut aus, oder Sie erstellen Ihr VS-Projekt neu.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public partial class Resource1 {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource1() {
        }
        
        /// <summary>
        ///   Gibt die zwischengespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SolneDor.TextResources.Resource1", typeof(Resource1).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Überschreibt die CurrentUICulture-Eigenschaft des aktuellen Threads für alle
        ///   Ressourcenzuordnungen, die diese stark typisierte Ressourcenklasse verwenden.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string AccessControl_Action_Allow {
            get {
                return ResourceManager.GetString("AccessControl_Action_Allow", resourceCulture);
            }
        }
        
        public static string AccessControl_Action_Lock {
            get {
                return ResourceManager.GetString("AccessControl_Action_Lock", resourceCulture);
            }
        }
        
        public static string AccessControl_Action_Unlock {
            get {
                return ResourceManager.GetString("AccessControl_Action_Unlock", resourceCulture);
            }
        }
        
        public static string AccessControl_ConfigPage_AccessDenied {
            get {
                return ResourceManager.GetString("AccessControl_ConfigPage_AccessDenied", resourceCulture);
            }
        }
        
        public static string AccessControl_ConfigPage_AccessGranted {
            get {
                return ResourceManager.GetString("AccessControl_ConfigPage_AccessGranted", resourceCulture);
            }
        }
        
        public static string AccessControl_ConfigPage_AccessNotTaken {
            get {
                return ResourceManager.GetString("AccessControl_ConfigPage_AccessNotTaken", resourceCulture);
            }
        }
        
        public static string AccessControl_ConfigPage_AccessTaken {
            get {
                return ResourceManager.GetString("AccessControl_ConfigPage_AccessTaken", resourceCulture);
            }
        }
        
        public static string AccessControl_ConfigPage_DefaultEvents {
            get {
                return ResourceManager.GetString("AccessControl_ConfigPage_DefaultEvents", resourceCulture);
            }
        }
        
        public static string AccessControl_ConfigPage_DoorSabotaged {
            get {
                return ResourceManager.GetString("AccessControl_ConfigPage_DoorSabotaged", resourceCulture);
            }
        }
        
        public static string AccessControl_ConfigPage_Events {
            get {
                return ResourceManager.GetString("AccessControl_ConfigPage_Events", resourceCulture);
            }
        }
        
        public static string AccessControl_ConfigPage_Module {
            get {
                return ResourceManager.GetString("AccessControl_ConfigPage_Module", resourceCulture);
            }
        }
        
        public static string AccessControl_ConfigPage_StateChanged {
            get {
                return ResourceManager.GetString("AccessControl_ConfigPage_StateChanged", resourceCulture);
            }
        }
        
        public static string AccessControl_ConfigPage_UseDefaultEvents {
            get {
                return ResourceManager.GetString("AccessControl_ConfigPage_UseDefaultEvents", resourceCulture);
            }
        }
        
        public static string AccessControl_Mode_QueryDialog_AccessPoint {
            get {
                return ResourceManager.GetString("AccessControl_Mode_QueryDialog_AccessPoint", resourceCulture);
            }
        }
        
        public static string AccessControl_ModeBU_AccessControlModul {
            get {
                return ResourceManager.GetString("AccessControl_ModeBU_AccessControlModul", resourceCulture);
            }
        }
        
        public static string AccessControl_WarningDeleteDoors {
            get {
                return ResourceManager.GetString("AccessControl_WarningDeleteDoors", resourceCulture);
            }
        }
        
        public static string ActivateClick2Track {
            get {
                return ResourceManager.GetString("ActivateClick2Track", resourceCulture);
            }
        }
        
        public static string Activated {
            get {
                return ResourceManager.GetString("Activated", resourceCulture);
            }
        }
        
        public static string ActivateProductOfflineViewTitle {
            get {
                return ResourceManager.GetString("ActivateProductOfflineViewTitle", resourceCulture);
            }
        }
        
        public static string ActiveDirectory_Change_Group {
            get {
                return ResourceManager.GetString("ActiveDirectory_Change_Group", resourceCulture);
            }
        }
        
        public static string ActiveDirectory_Change_User {
            get {
                return ResourceManager.GetString("ActiveDirectory_Change_User", resourceCulture);
            }
        }
        
        public static string ActiveDirectory_Group_Name_Tooltip {
            get {
                return ResourceManager.GetString("ActiveDirectory_Group_Name_Tooltip", resourceCulture);
            }
        }
        
        public static string ActiveDirectory_User_Name_Tooltip {
            get {
                return ResourceManager.GetString("ActiveDirectory_User_Name_Tooltip", resourceCulture);
            }
        }
        
        public static string ActiveDirectoryGroups {
            get {
                return ResourceManager.GetString("ActiveDirectoryGroups", resourceCulture);
            }
        }
        
        public static string Add_Volume_Error {
            get {
                return ResourceManager.GetString("Add_Volume_Error", resourceCulture);
            }
        }
        
        public static string Add_Volume_Success {
            get {
                return ResourceManager.GetString("Add_Volume_Success", resourceCulture);
            }
        }
        
        public static string Add_Zone {
            get {
                return ResourceManager.GetString("Add_Zone", resourceCulture);
            }
        }
        
        public static string AddAlarmClassificationButton {
            get {
                return ResourceManager.GetString("AddAlarmClassificationButton", resourceCulture);
            }
        }
        
        public static string AddAlarmWindow {
            get {
                return ResourceManager.GetString("AddAlarmWindow", resourceCulture);
            }
        }
        
        public static string AddBranchError {
            get {
                return ResourceManager.GetString("AddBranchError", resourceCulture);
            }
        }
        
        public static string AddBranchGroupError {
            get {
                return ResourceManager.GetString("AddBranchGroupError", resourceCulture);
            }
        }
        
        public static string AddBranchGroupLinkingError {
            get {
                return ResourceManager.GetString("AddBranchGroupLinkingError", resourceCulture);
            }
        }
        
        public static string AddBranchGroupMessage {
            get {
                return ResourceManager.GetString("AddBranchGroupMessage", resourceCulture);
            }
        }
        
        public static string AddBranchGroupName {
            get {
                return ResourceManager.GetString("AddBranchGroupName", resourceCulture);
            }
        }
        
        public static string AddBranchMessage {
            get {
                return ResourceManager.GetString("AddBranchMessage", resourceCulture);
            }
        }
        
        public static string AddBranchName {
            get {
                return ResourceManager.GetString("AddBranchName", resourceCulture);
            }
        }
        
        public static string AddBranchNameNotUnique {
            get {
                return ResourceManager.GetString("AddBranchNameNotUnique", resourceCulture);
            }
        }
        
        public static string AddEntityError {
            get {
                return ResourceManager.GetString("AddEntityError", resourceCulture);
            }
        }
        
        public static string AddEntityMessageAdvancedMap {
            get {
                return ResourceManager.GetString("AddEntityMessageAdvancedMap", resourceCulture);
            }
        }
        
        public static string AddEntityMessageAlarm {
            get {
                return ResourceManager.GetString("AddEntityMessageAlarm", resourceCulture);
            }
        }
        
        public static string AddEntityMessageButton {
            get {
                return ResourceManager.GetString("AddEntityMessageButton", resourceCulture);
            }
        }
        
        public static string AddEntityMessageCompanyCalendar {
            get {
                return ResourceManager.GetString("AddEntityMessageCompanyCalendar", resourceCulture);
            }
        }
        
        public static string AddEntityMessageDefault {
            get {
                return ResourceManager.GetString("AddEntityMessageDefault", resourceCulture);
            }
        }
        
        public static string AddEntityMessageGroup {
            get {
                return ResourceManager.GetString("AddEntityMessageGroup", resourceCulture);
            }
        }
        
        public static string AddEntityMessageLayer {
            get {
                return ResourceManager.GetString("AddEntityMessageLayer", resourceCulture);
            }
        }
        
        public static string AddEntityMessageLicensePlateGroup {
            get {
                return ResourceManager.GetString("AddEntityMessageLicensePlateGroup", resourceCulture);
            }
        }
        
        public static string AddEntityMessageMap {
            get {
                return ResourceManager.GetString("AddEntityMessageMap", resourceCulture);
            }
        }
        
        public static string AddEntityMessagePatrol {
            get {
                return ResourceManager.GetString("AddEntityMessagePatrol", resourceCulture);
            }
        }
        
        public static string AddEntityMessageSequence {
            get {
                return ResourceManager.GetString("AddEntityMessageSequence", resourceCulture);
            }
        }
        
        public static string AddEntityMessageTimerange {
            get {
                return ResourceManager.GetString("AddEntityMessageTimerange", resourceCulture);
            }
        }
        
        public static string AddEntityMessageTrigger {
            get {
                return ResourceManager.GetString("AddEntityMessageTrigger", resourceCulture);
            }
        }
        
        public static string AddEntityMessageUser {
            get {
                return ResourceManager.GetString("AddEntityMessageUser", resourceCulture);
            }
        }
        
        public static string AddEntityMessageVideowallMap {
            get {
                return ResourceManager.GetString("AddEntityMessageVideowallMap", resourceCulture);
            }
        }
        
        public static string AddEntityMessageWebpage {
            get {
                return ResourceManager.GetString("AddEntityMessageWebpage", resourceCulture);
            }
        }
        
        public static string AddEntityNameAdvancedMap {
            get {
                return ResourceManager.GetString("AddEntityNameAdvancedMap", resourceCulture);
            }
        }
        
        public static string AddEntityNameAlarm {
            get {
                return ResourceManager.GetString("AddEntityNameAlarm", resourceCulture);
            }
        }
        
        public static string AddEntityNameButton {
            get {
                return ResourceManager.GetString("AddEntityNameButton", resourceCulture);
            }
        }
        
        public static string AddEntityNameCompanyCalendar {
            get {
                return ResourceManager.GetString("AddEntityNameCompanyCalendar", resourceCulture);
            }
        }
        
        public static string AddEntityNameDefault {
            get {
                return ResourceManager.GetString("AddEntityNameDefault", resourceCulture);
            }
        }
        
        public static string AddEntityNameGridLayer {
            get {
                return ResourceManager.GetString("AddEntityNameGridLayer", resourceCulture);
            }
        }
        
        public static string AddEntityNameGroup {
            get {
                return ResourceManager.GetString("AddEntityNameGroup", resourceCulture);
            }
        }
        
        public static string AddEntityNameLayer {
            get {
                return ResourceManager.GetString("AddEntityNameLayer", resourceCulture);
            }
        }
        
        public static string AddEntityNameLicensePlateGroup {
            get {
                return ResourceManager.GetString("AddEntityNameLicensePlateGroup", resourceCulture);
            }
        }
        
        public static string AddEntityNameMap {
            get {
                return ResourceManager.GetString("AddEntityNameMap", resourceCulture);
            }
        }
        
        public static string AddEntityNameNotUniqueAlarm {
            get {
                return ResourceManager.GetString("AddEntityNameNotUniqueAlarm", resourceCulture);
            }
        }
        
        public static string AddEntityNameNotUniqueAlarmClassification {
            get {
                return ResourceManager.GetString("AddEntityNameNotUniqueAlarmClassification", resourceCulture);
            }
        }
        
        public static string AddEntityNameNotUniqueButton {
            get {
                return ResourceManager.GetString("AddEntityNameNotUniqueButton", resourceCulture);
            }
        }
        
        public static string AddEntityNameNotUniqueCamera {
            get {
                return ResourceManager.GetString("AddEntityNameNotUniqueCamera", resourceCulture);
            }
        }
        
        public static string AddEntityNameNotUniqueCompanyCalendar {
            get {
                return ResourceManager.GetString("AddEntityNameNotUniqueCompanyCalendar", resourceCulture);
            }
        }
        
        public static string AddEntityNameNotUniqueDefault {
            get {
                return ResourceManager.GetString("AddEntityNameNotUniqueDefault", resourceCulture);
            }
        }
        
        public static string AddEntityNameNotUniqueDescription {
            get {
                return ResourceManager.GetString("AddEntityNameNotUniqueDescription", resourceCulture);
            }
        }
        
        public static string AddEntityNameNotUniqueGroup {
            get {
                return ResourceManager.GetString("AddEntityNameNotUniqueGroup", resourceCulture);
            }
        }
        
        public static string AddEntityNameNotUniqueLayer {
            get {
                return ResourceManager.GetString("AddEntityNameNotUniqueLayer", resourceCulture);
            }
        }
        
        public static string AddEntityNameNotUniqueLicensePlateGroup {
            get {
                return ResourceManager.GetString("AddEntityNameNotUniqueLicensePlateGroup", resourceCulture);
            }
        }
        
        public static string AddEntityNameNotUniqueMap {
            get {
                return ResourceManager.GetString("AddEntityNameNotUniqueMap", resourceCulture);
            }
        }
        
        public static string AddEntityNameNotUniquePatrol {
            get {
                return ResourceManager.GetString("AddEntityNameNotUniquePatrol", resourceCulture);
            }
        }
        
        public static string AddEntityNameNotUniqueSeiRule {
            get {
                return ResourceManager.GetString("AddEntityNameNotUniqueSeiRule", resourceCulture);
            }
        }
        
        public static string AddEntityNameNotUniqueSequence {
            get {
                return ResourceManager.GetString("AddEntityNameNotUniqueSequence", resourceCulture);
            }
        }
        
        public static string AddEntityNameNotUniqueTimerange {
            get {
                return ResourceManager.GetString("AddEntityNameNotUniqueTimerange", resourceCulture);
            }
        }
        
        public static string AddEntityNameNotUniqueTrigger {
            get {
                return ResourceManager.GetString("AddEntityNameNotUniqueTrigger", resourceCulture);
            }
        }
        
        public static string AddEntityNameNotUniqueUser {
            get {
                return ResourceManager.GetString("AddEntityNameNotUniqueUser", resourceCulture);
            }
        }
        
        public static string AddEntityNameNotUniqueVideowall {
            get {
                return ResourceManager.GetString("AddEntityNameNotUniqueVideowall", resourceCulture);
            }
        }
        
        public static string AddEntityNameNotUniqueWebpage {
            get {
                return ResourceManager.GetString("AddEntityNameNotUniqueWebpage", resourceCulture);
            }
        }
        
        public static string AddEntityNamePatrol {
            get {
                return ResourceManager.GetString("AddEntityNamePatrol", resourceCulture);
            }
        }
        
        public static string AddEntityNameSequence {
            get {
                return ResourceManager.GetString("AddEntityNameSequence", resourceCulture);
            }
        }
        
        public static string AddEntityNameTimerange {
            get {
                return ResourceManager.GetString("AddEntityNameTimerange", resourceCulture);
            }
        }
        
        public static string AddEntityNameTrigger {
            get {
                return ResourceManager.GetString("AddEntityNameTrigger", resourceCulture);
            }
        }
        
        public static string AddEntityNameUser {
            get {
                return ResourceManager.GetString("AddEntityNameUser", resourceCulture);
            }
        }
        
        public static string AddEntityNameVideowallMap {
            get {
                return ResourceManager.GetString("AddEntityNameVideowallMap", resourceCulture);
            }
        }
        
        public static string AddEntityNameWebpage {
            get {
                return ResourceManager.GetString("AddEntityNameWebpage", resourceCulture);
            }
        }
        
        public static string AddFolderError {
            get {
                return ResourceManager.GetString("AddFolderError", resourceCulture);
            }
        }
        
        public static string AddFolderMessageDefault {
            get {
                return ResourceManager.GetString("AddFolderMessageDefault", resourceCulture);
            }
        }
        
        public static string AddFolderNameDefault {
            get {
                return ResourceManager.GetString("AddFolderNameDefault", resourceCulture);
            }
        }
        
        public static string AddHardwareCheckDeviceParamsErrorQuestion {
            get {
                return ResourceManager.GetString("AddHardwareCheckDeviceParamsErrorQuestion", resourceCulture);
            }
        }
        
        public static string AddHardwareCheckDeviceParamsFailed {
            get {
                return ResourceManager.GetString("AddHardwareCheckDeviceParamsFailed", resourceCulture);
            }
        }
        
        public static string AddHardwareError {
            get {
                return ResourceManager.GetString("AddHardwareError", resourceCulture);
            }
        }
        
        public static string AddHardwareErrorDmNotReachable {
            get {
                return ResourceManager.GetString("AddHardwareErrorDmNotReachable", resourceCulture);
            }
        }
        
        public static string AddHardwareIpDefault {
            get {
                return ResourceManager.GetString("AddHardwareIpDefault", resourceCulture);
            }
        }
        
        public static string AddHardwareIpSip {
            get {
                return ResourceManager.GetString("AddHardwareIpSip", resourceCulture);
            }
        }
        
        public static string AddHardwareNotAvailable {
            get {
                return ResourceManager.GetString("AddHardwareNotAvailable", resourceCulture);
            }
        }
        
        public static string AddHardwarePassword {
            get {
                return ResourceManager.GetString("AddHardwarePassword", resourceCulture);
            }
        }
        
        public static string AddHardwareREAccessControlModul {
            get {
                return ResourceManager.GetString("AddHardwareREAccessControlModul", resourceCulture);
            }
        }
        
        public static string AddHardwareREAnalyticsModul {
            get {
                return ResourceManager.GetString("AddHardwareREAnalyticsModul", resourceCulture);
            }
        }
        
        public static string AddHardwareREAnalyticsServer3DModul {
            get {
                return ResourceManager.GetString("AddHardwareREAnalyticsServer3DModul", resourceCulture);
            }
        }
        
        public static string AddHardwareREDefault {
            get {
                return ResourceManager.GetString("AddHardwareREDefault", resourceCulture);
            }
        }
        
        public static string AddHardwareREEventInterfaceModul {
            get {
                return ResourceManager.GetString("AddHardwareREEventInterfaceModul", resourceCulture);
            }
        }
        
        public static string AddHardwareRELprModul {
            get {
                return ResourceManager.GetString("AddHardwareRELprModul", resourceCulture);
            }
        }
        
        public static string AddHardwareUseAuthorization {
            get {
                return ResourceManager.GetString("AddHardwareUseAuthorization", resourceCulture);
            }
        }
        
        public static string AddHardwareUser {
            get {
                return ResourceManager.GetString("AddHardwareUser", resourceCulture);
            }
        }
        
        public static string AddHardwareVideoSourceChannels {
            get {
                return ResourceManager.GetString("AddHardwareVideoSourceChannels", resourceCulture);
            }
        }
        
        public static string AdditionalWindowTitle {
            get {
                return ResourceManager.GetString("AdditionalWindowTitle", resourceCulture);
            }
        }
        
        public static string AddSequenceGroupDefaultName {
            get {
                return ResourceManager.GetString("AddSequenceGroupDefaultName", resourceCulture);
            }
        }
        
        public static string AddSequenceGroupMessage {
            get {
                return ResourceManager.GetString("AddSequenceGroupMessage", resourceCulture);
            }
        }
        
        public static string AddWindow {
            get {
                return ResourceManager.GetString("AddWindow", resourceCulture);
            }
        }
        
        public static string AdminTool_Add_New_Volume {
            get {
                return ResourceManager.GetString("AdminTool_Add_New_Volume", resourceCulture);
            }
        }
        
        public static string AdminTool_Add_New_Volume_Information {
            get {
                return ResourceManager.GetString("AdminTool_Add_New_Volume_Information", resourceCulture);
            }
        }
        
        public static string AdminTool_Adjust_Cache_Information {
            get {
                return ResourceManager.GetString("AdminTool_Adjust_Cache_Information", resourceCulture);
            }
        }
        
        public static string AdminTool_Adjust_Cache_Size {
            get {
                return ResourceManager.GetString("AdminTool_Adjust_Cache_Size", resourceCulture);
            }
        }
        
        public static string AdminTool_BackupDB_Information {
            get {
                return ResourceManager.GetString("AdminTool_BackupDB_Information", resourceCulture);
            }
        }
        
        public static string AdminTool_BackupDBButton {
            get {
                return ResourceManager.GetString("AdminTool_BackupDBButton", resourceCulture);
            }
        }
        
        public static string AdminTool_BackupRestoreGroupBox {
            get {
                return ResourceManager.GetString("AdminTool_BackupRestoreGroupBox", resourceCulture);
            }
        }
        
        public static string AdminTool_Browse {
            get {
                return ResourceManager.GetString("AdminTool_Browse", resourceCulture);
            }
        }
        
        public static string AdminTool_Cache_Hint {
            get {
                return ResourceManager.GetString("AdminTool_Cache_Hint", resourceCulture);
            }
        }
        
        public static string AdminTool_CacheSizeGroupBox {
            get {
                return ResourceManager.GetString("AdminTool_CacheSizeGroupBox", resourceCulture);
            }
        }
        
        public static string AdminTool_Cant_Load_Certificate_Instructions {
            get {
                return ResourceManager.GetString("AdminTool_Cant_Load_Certificate_Instructions", resourceCulture);
            }
        }
        
        public static string AdminTool_Certificate_Path_Label {
            get {
                return ResourceManager.GetString("AdminTool_Certificate_Path_Label", resourceCulture);
            }
        }
        
        public static string AdminTool_Check {
            get {
                return ResourceManager.GetString("AdminTool_Check", resourceCulture);
            }
        }
        
        public static string AdminTool_CSM {
            get {
                return ResourceManager.GetString("AdminTool_CSM", resourceCulture);
            }
        }
        
        public static string AdminTool_Current_Cache_Size {
            get {
                return ResourceManager.GetString("AdminTool_Current_Cache_Size", resourceCulture);
            }
        }
        
        public static string AdminTool_Current_Capacity_Utilization {
            get {
                return ResourceManager.GetString("AdminTool_Current_Capacity_Utilization", resourceCulture);
            }
        }
        
        public static string AdminTool_Customer_Sepecific_Certificate {
            get {
                return ResourceManager.GetString("AdminTool_Customer_Sepecific_Certificate", resourceCulture);
            }
        }
        
        public static string AdminTool_DbExtensionGroupBox {
            get {
                return ResourceManager.GetString("AdminTool_DbExtensionGroupBox", resourceCulture);
            }
        }
        
        public static string AdminTool_EntityManagerGroupBox {
            get {
                return ResourceManager.GetString("AdminTool_EntityManagerGroupBox", resourceCulture);
            }
        }
        
        public static string AdminTool_Error_Cache_Size_Label {
            get {
                return ResourceManager.GetString("AdminTool_Error_Cache_Size_Label", resourceCulture);
            }
        }
        
        public static string AdminTool_Error_Size_Label {
            get {
                return ResourceManager.GetString("AdminTool_Error_Size_Label", resourceCulture);
            }
        }
        
        public static string AdminTool_Estimated_Storage_Period {
            get {
                return ResourceManager.GetString("AdminTool_Estimated_Storage_Period", resourceCulture);
            }
        }
        
        public static string AdminTool_Estimated_Storage_Period_Hint {
            get {
                return ResourceManager.GetString("AdminTool_Estimated_Storage_Period_Hint", resourceCulture);
            }
        }
        
        public static string AdminTool_Export_Password_Empty {
            get {
                return ResourceManager.GetString("AdminTool_Export_Password_Empty", resourceCulture);
            }
        }
        
        public static string AdminTool_Export_Password_Label {
            get {
                return ResourceManager.GetString("AdminTool_Export_Password_Label", resourceCulture);
            }
        }
        
        public static string AdminTool_File {
            get {
                return ResourceManager.GetString("AdminTool_File", resourceCulture);
            }
        }
        
        public static string AdminTool_InfoLabel {
            get {
                return ResourceManager.GetString("AdminTool_InfoLabel", resourceCulture);
            }
        }
        
        public static string AdminTool_InstallCertificate {
            get {
                return ResourceManager.GetString("AdminTool_InstallCertificate", resourceCulture);
            }
        }
        
        public static string AdminTool_InstallCertificate_Failed {
            get {
                return ResourceManager.GetString("AdminTool_InstallCertificate_Failed", resourceCulture);
            }
        }
        
        public static string AdminTool_Instruction_Content {
            get {
                return ResourceManager.GetString("AdminTool_Instruction_Content", resourceCulture);
            }
        }
        
        public static string AdminTool_Keystore_Cant_Loaded {
            get {
                return ResourceManager.GetString("AdminTool_Keystore_Cant_Loaded", resourceCulture);
            }
        }
        
        public static string AdminTool_LabelCSSWarning {
            get {
                return ResourceManager.GetString("AdminTool_LabelCSSWarning", resourceCulture);
            }
        }
        
        public static string AdminTool_Maxium_Size_GB {
            get {
                return ResourceManager.GetString("AdminTool_Maxium_Size_GB", resourceCulture);
            }
        }
        
        public static string AdminTool_Network_Authorization {
            get {
                return ResourceManager.GetString("AdminTool_Network_Authorization", resourceCulture);
            }
        }
        
        public static string AdminTool_Network_Authorization_Hint {
            get {
                return ResourceManager.GetString("AdminTool_Network_Authorization_Hint", resourceCulture);
            }
        }
        
        public static string AdminTool_Network_Authorization_Information {
            get {
                return ResourceManager.GetString("AdminTool_Network_Authorization_Information", resourceCulture);
            }
        }
        
        public static string AdminTool_NetworkPasswordGroupBox {
            get {
                return ResourceManager.GetString("AdminTool_NetworkPasswordGroupBox", resourceCulture);
            }
        }
        
        public static string AdminTool_Path {
            get {
                return ResourceManager.GetString("AdminTool_Path", resourceCulture);
            }
        }
        
        public static string AdminTool_Remove_Zone {
            get {
                return ResourceManager.GetString("AdminTool_Remove_Zone", resourceCulture);
            }
        }
        
        public static string AdminTool_Require_Authorization {
            get {
                return ResourceManager.GetString("AdminTool_Require_Authorization", resourceCulture);
            }
        }
        
        public static string AdminTool_RestoreButton {
            get {
                return ResourceManager.GetString("AdminTool_RestoreButton", resourceCulture);
            }
        }
        
        public static string AdminTool_RestoreDB_Information {
            get {
                return ResourceManager.GetString("AdminTool_RestoreDB_Information", resourceCulture);
            }
        }
        
        public static string AdminTool_Second_Password {
            get {
                return ResourceManager.GetString("AdminTool_Second_Password", resourceCulture);
            }
        }
        
        public static string AdminTool_Security {
            get {
                return ResourceManager.GetString("AdminTool_Security", resourceCulture);
            }
        }
        
        public static string AdminTool_ServerCommunicationsGroupBox {
            get {
                return ResourceManager.GetString("AdminTool_ServerCommunicationsGroupBox", resourceCulture);
            }
        }
        
        public static string AdminTool_ServerCommunicationsLabel {
            get {
                return ResourceManager.GetString("AdminTool_ServerCommunicationsLabel", resourceCulture);
            }
        }
        
        public static string AdminTool_Size_GB {
            get {
                return ResourceManager.GetString("AdminTool_Size_GB", resourceCulture);
            }
        }
        
        public static string AdminTool_Size_MB {
            get {
                return ResourceManager.GetString("AdminTool_Size_MB", resourceCulture);
            }
        }
        
        public static string AdminTool_WarningLabel {
            get {
                return ResourceManager.GetString("AdminTool_WarningLabel", resourceCulture);
            }
        }
        
        public static string AdminTool_WarningPortLabel {
            get {
                return ResourceManager.GetString("AdminTool_WarningPortLabel", resourceCulture);
            }
        }
        
        public static string AdminTool_Zones {
            get {
                return ResourceManager.GetString("AdminTool_Zones", resourceCulture);
            }
        }
        
        public static string AdminTool_Zones_Path_And_Size {
            get {
                return ResourceManager.GetString("AdminTool_Zones_Path_And_Size", resourceCulture);
            }
        }
        
        public static string AdminTool_Zones_Window_Path {
            get {
                return ResourceManager.GetString("AdminTool_Zones_Window_Path", resourceCulture);
            }
        }
        
        public static string AdvancedMap_ElementHasCoordinates {
            get {
                return ResourceManager.GetString("AdvancedMap_ElementHasCoordinates", resourceCulture);
            }
        }
        
        public static string AdvancedMap_ItemAlreadyOnMap {
            get {
                return ResourceManager.GetString("AdvancedMap_ItemAlreadyOnMap", resourceCulture);
            }
        }
        
        public static string AdvancedMap_ItemAlreadyOnMapReplace {
            get {
                return ResourceManager.GetString("AdvancedMap_ItemAlreadyOnMapReplace", resourceCulture);
            }
        }
        
        public static string AdvancedMap_UseElementCoordinates {
            get {
                return ResourceManager.GetString("AdvancedMap_UseElementCoordinates", resourceCulture);
            }
        }
        
        public static string AES128 {
            get {
                return ResourceManager.GetString("AES128", resourceCulture);
            }
        }
        
        public static string AES192 {
            get {
                return ResourceManager.GetString("AES192", resourceCulture);
            }
        }
        
        public static string AES256 {
            get {
                return ResourceManager.GetString("AES256", resourceCulture);
            }
        }
        
        public static string Alarm {
            get {
                return ResourceManager.GetString("Alarm", resourceCulture);
            }
        }
        
        public static string Alarm_Manual {
            get {
                return ResourceManager.GetString("Alarm_Manual", resourceCulture);
            }
        }
        
        public static string Alarm_NameManualRecording {
            get {
                return ResourceManager.GetString("Alarm_NameManualRecording", resourceCulture);
            }
        }
        
        public static string Alarm_Open {
            get {
                return ResourceManager.GetString("Alarm_Open", resourceCulture);
            }
        }
        
        public static string Alarm_PriorityHigh {
            get {
                return ResourceManager.GetString("Alarm_PriorityHigh", resourceCulture);
            }
        }
        
        public static string Alarm_PriorityLow {
            get {
                return ResourceManager.GetString("Alarm_PriorityLow", resourceCulture);
            }
        }
        
        public static string Alarm_PriorityMiddle {
            get {
                return ResourceManager.GetString("Alarm_PriorityMiddle", resourceCulture);
            }
        }
        
        public static string Alarm_Processed {
            get {
                return ResourceManager.GetString("Alarm_Processed", resourceCulture);
            }
        }
        
        public static string AlarmClassification {
            get {
                return ResourceManager.GetString("AlarmClassification", resourceCulture);
            }
        }
        
        public static string AlarmClassification_DefaultName {
            get {
                return ResourceManager.GetString("AlarmClassification_DefaultName", resourceCulture);
            }
        }
        
        public static string AlarmClassification_NameMustBeUnique {
            get {
                return ResourceManager.GetString("AlarmClassification_NameMustBeUnique", resourceCulture);
            }
        }
        
        public static string AlarmClassification_NameMustNotBeEmpty {
            get {
                return ResourceManager.GetString("AlarmClassification_NameMustNotBeEmpty", resourceCulture);
            }
        }
        
        public static string AlarmClassificationName {
            get {
                return ResourceManager.GetString("AlarmClassificationName", resourceCulture);
            }
        }
        
        public static string AlarmColor {
            get {
                return ResourceManager.GetString("AlarmColor", resourceCulture);
            }
        }
        
        public static string AlarmConfigPage_LoopSound {
            get {
                return ResourceManager.GetString("AlarmConfigPage_LoopSound", resourceCulture);
            }
        }
        
        public static string AlarmConfigPage_UseCustomSound {
            get {
                return ResourceManager.GetString("AlarmConfigPage_UseCustomSound", resourceCulture);
            }
        }
        
        public static string AlarmConfiguration_Test {
            get {
                return ResourceManager.GetString("AlarmConfiguration_Test", resourceCulture);
            }
        }
        
        public static string AlarmConfirmAll {
            get {
                return ResourceManager.GetString("AlarmConfirmAll", resourceCulture);
            }
        }
        
        public static string AlarmCopyNameView_InformationAboutCamName {
            get {
                return ResourceManager.GetString("AlarmCopyNameView_InformationAboutCamName", resourceCulture);
            }
        }
        
        public static string AlarmCopyNameView_plsSetPrefixAlertScenario_Colon {
            get {
                return ResourceManager.GetString("AlarmCopyNameView_plsSetPrefixAlertScenario_Colon", resourceCulture);
            }
        }
        
        public static string AlarmCopyNameView_Sample_Colon {
            get {
                return ResourceManager.GetString("AlarmCopyNameView_Sample_Colon", resourceCulture);
            }
        }
        
        public static string AlarmCopyWizard_Cams {
            get {
                return ResourceManager.GetString("AlarmCopyWizard_Cams", resourceCulture);
            }
        }
    }
}
