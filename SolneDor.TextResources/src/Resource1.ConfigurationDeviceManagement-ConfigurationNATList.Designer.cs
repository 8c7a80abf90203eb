#pragma warning disable 1591

namespace SolneDor.TextResources {
    public partial class Resource1 {

        public static string Configuration_DeviceManagement_Threshold_FramrateDelta {
            get {
                return ResourceManager.GetString("Configuration_DeviceManagement_Threshold_FramrateDelta", resourceCulture);
            }
        }
        
        public static string Configuration_DeviceManagement_Threshold_MaximumFramesDropped {
            get {
                return ResourceManager.GetString("Configuration_DeviceManagement_Threshold_MaximumFramesDropped", resourceCulture);
            }
        }
        
        public static string Configuration_DeviceManagement_Threshold_MaximumPacketLoss {
            get {
                return ResourceManager.GetString("Configuration_DeviceManagement_Threshold_MaximumPacketLoss", resourceCulture);
            }
        }
        
        public static string Configuration_DeviceManagement_Thresholds {
            get {
                return ResourceManager.GetString("Configuration_DeviceManagement_Thresholds", resourceCulture);
            }
        }
        
        public static string Configuration_DeviceManagement_UseBackup {
            get {
                return ResourceManager.GetString("Configuration_DeviceManagement_UseBackup", resourceCulture);
            }
        }
        
        public static string Configuration_DeviceManagement_UseOverwriteProtection {
            get {
                return ResourceManager.GetString("Configuration_DeviceManagement_UseOverwriteProtection", resourceCulture);
            }
        }
        
        public static string Configuration_DeviceManagement_UseOverwriteProtectionForPreparedExports {
            get {
                return ResourceManager.GetString("Configuration_DeviceManagement_UseOverwriteProtectionForPreparedExports", resourceCulture);
            }
        }
        
        public static string Configuration_EMailList_Address_Add {
            get {
                return ResourceManager.GetString("Configuration_EMailList_Address_Add", resourceCulture);
            }
        }
        
        public static string Configuration_EMailList_Address_AddMessage {
            get {
                return ResourceManager.GetString("Configuration_EMailList_Address_AddMessage", resourceCulture);
            }
        }
        
        public static string Configuration_EMailList_Address_Delete {
            get {
                return ResourceManager.GetString("Configuration_EMailList_Address_Delete", resourceCulture);
            }
        }
        
        public static string Configuration_EMailList_Address_DeleteFlag {
            get {
                return ResourceManager.GetString("Configuration_EMailList_Address_DeleteFlag", resourceCulture);
            }
        }
        
        public static string Configuration_EMailList_Address_Name {
            get {
                return ResourceManager.GetString("Configuration_EMailList_Address_Name", resourceCulture);
            }
        }
        
        public static string Configuration_EMailList_Address_NameNotUnique {
            get {
                return ResourceManager.GetString("Configuration_EMailList_Address_NameNotUnique", resourceCulture);
            }
        }
        
        public static string Configuration_EMailList_Address_NameNotValidDescription {
            get {
                return ResourceManager.GetString("Configuration_EMailList_Address_NameNotValidDescription", resourceCulture);
            }
        }
        
        public static string Configuration_EMailList_Address_NameNotValidMessage {
            get {
                return ResourceManager.GetString("Configuration_EMailList_Address_NameNotValidMessage", resourceCulture);
            }
        }
        
        public static string Configuration_EMailList_Address_NameWithColon {
            get {
                return ResourceManager.GetString("Configuration_EMailList_Address_NameWithColon", resourceCulture);
            }
        }
        
        public static string Configuration_EMailList_Address_Rename {
            get {
                return ResourceManager.GetString("Configuration_EMailList_Address_Rename", resourceCulture);
            }
        }
        
        public static string Configuration_EMailList_Address_RenameMessage {
            get {
                return ResourceManager.GetString("Configuration_EMailList_Address_RenameMessage", resourceCulture);
            }
        }
        
        public static string Configuration_EMailList_AlarmAddresses {
            get {
                return ResourceManager.GetString("Configuration_EMailList_AlarmAddresses", resourceCulture);
            }
        }
        
        public static string Configuration_EMailList_List_Add {
            get {
                return ResourceManager.GetString("Configuration_EMailList_List_Add", resourceCulture);
            }
        }
        
        public static string Configuration_EMailList_List_AddMessage {
            get {
                return ResourceManager.GetString("Configuration_EMailList_List_AddMessage", resourceCulture);
            }
        }
        
        public static string Configuration_EMailList_List_Delete {
            get {
                return ResourceManager.GetString("Configuration_EMailList_List_Delete", resourceCulture);
            }
        }
        
        public static string Configuration_EMailList_List_DeleteFlag {
            get {
                return ResourceManager.GetString("Configuration_EMailList_List_DeleteFlag", resourceCulture);
            }
        }
        
        public static string Configuration_EMailList_List_Name {
            get {
                return ResourceManager.GetString("Configuration_EMailList_List_Name", resourceCulture);
            }
        }
        
        public static string Configuration_EMailList_List_NameNotUnique {
            get {
                return ResourceManager.GetString("Configuration_EMailList_List_NameNotUnique", resourceCulture);
            }
        }
        
        public static string Configuration_EMailList_List_NameWithColon {
            get {
                return ResourceManager.GetString("Configuration_EMailList_List_NameWithColon", resourceCulture);
            }
        }
        
        public static string Configuration_EMailList_List_Rename {
            get {
                return ResourceManager.GetString("Configuration_EMailList_List_Rename", resourceCulture);
            }
        }
        
        public static string Configuration_EMailList_List_RenameMessage {
            get {
                return ResourceManager.GetString("Configuration_EMailList_List_RenameMessage", resourceCulture);
            }
        }
        
        public static string Configuration_EMailList_SystemAddresses {
            get {
                return ResourceManager.GetString("Configuration_EMailList_SystemAddresses", resourceCulture);
            }
        }
        
        public static string Configuration_EMailSMTP_Activated {
            get {
                return ResourceManager.GetString("Configuration_EMailSMTP_Activated", resourceCulture);
            }
        }
        
        public static string Configuration_EMailSMTP_EncryptionMethod {
            get {
                return ResourceManager.GetString("Configuration_EMailSMTP_EncryptionMethod", resourceCulture);
            }
        }
        
        public static string Configuration_EMailSMTP_EncryptionMethod_None {
            get {
                return ResourceManager.GetString("Configuration_EMailSMTP_EncryptionMethod_None", resourceCulture);
            }
        }
        
        public static string Configuration_EMailSMTP_EncryptionMethod_SSL {
            get {
                return ResourceManager.GetString("Configuration_EMailSMTP_EncryptionMethod_SSL", resourceCulture);
            }
        }
        
        public static string Configuration_EMailSMTP_EncryptionMethod_TLS {
            get {
                return ResourceManager.GetString("Configuration_EMailSMTP_EncryptionMethod_TLS", resourceCulture);
            }
        }
        
        public static string Configuration_EMailSMTP_Password {
            get {
                return ResourceManager.GetString("Configuration_EMailSMTP_Password", resourceCulture);
            }
        }
        
        public static string Configuration_EMailSMTP_Sender {
            get {
                return ResourceManager.GetString("Configuration_EMailSMTP_Sender", resourceCulture);
            }
        }
        
        public static string Configuration_EMailSMTP_SendTestEMail {
            get {
                return ResourceManager.GetString("Configuration_EMailSMTP_SendTestEMail", resourceCulture);
            }
        }
        
        public static string Configuration_EMailSMTP_SendTestEMail_Modified {
            get {
                return ResourceManager.GetString("Configuration_EMailSMTP_SendTestEMail_Modified", resourceCulture);
            }
        }
        
        public static string Configuration_EMailSMTP_SendTestEMail_NoRecipients {
            get {
                return ResourceManager.GetString("Configuration_EMailSMTP_SendTestEMail_NoRecipients", resourceCulture);
            }
        }
        
        public static string Configuration_EMailSMTP_SendTestEMail_Success {
            get {
                return ResourceManager.GetString("Configuration_EMailSMTP_SendTestEMail_Success", resourceCulture);
            }
        }
        
        public static string Configuration_EMailSMTP_SMTPAddress {
            get {
                return ResourceManager.GetString("Configuration_EMailSMTP_SMTPAddress", resourceCulture);
            }
        }
        
        public static string Configuration_EMailSMTP_SMTPPort {
            get {
                return ResourceManager.GetString("Configuration_EMailSMTP_SMTPPort", resourceCulture);
            }
        }
        
        public static string Configuration_EMailSMTP_User {
            get {
                return ResourceManager.GetString("Configuration_EMailSMTP_User", resourceCulture);
            }
        }
        
        public static string Configuration_EnableAudio {
            get {
                return ResourceManager.GetString("Configuration_EnableAudio", resourceCulture);
            }
        }
        
        public static string Configuration_EncodingInterval {
            get {
                return ResourceManager.GetString("Configuration_EncodingInterval", resourceCulture);
            }
        }
        
        public static string Configuration_EventInterface_ApplyToAllItems {
            get {
                return ResourceManager.GetString("Configuration_EventInterface_ApplyToAllItems", resourceCulture);
            }
        }
        
        public static string Configuration_EventManager_Actions {
            get {
                return ResourceManager.GetString("Configuration_EventManager_Actions", resourceCulture);
            }
        }
        
        public static string Configuration_EventManager_AffectedServices {
            get {
                return ResourceManager.GetString("Configuration_EventManager_AffectedServices", resourceCulture);
            }
        }
        
        public static string Configuration_EventManager_AffectedServices_DM {
            get {
                return ResourceManager.GetString("Configuration_EventManager_AffectedServices_DM", resourceCulture);
            }
        }
        
        public static string Configuration_EventManager_AffectedServices_MDB {
            get {
                return ResourceManager.GetString("Configuration_EventManager_AffectedServices_MDB", resourceCulture);
            }
        }
        
        public static string Configuration_EventManager_AffectedServices_OPC {
            get {
                return ResourceManager.GetString("Configuration_EventManager_AffectedServices_OPC", resourceCulture);
            }
        }
        
        public static string Configuration_EventManager_AffectedServices_VA {
            get {
                return ResourceManager.GetString("Configuration_EventManager_AffectedServices_VA", resourceCulture);
            }
        }
        
        public static string Configuration_EventManager_AutoDeletion {
            get {
                return ResourceManager.GetString("Configuration_EventManager_AutoDeletion", resourceCulture);
            }
        }
        
        public static string Configuration_EventManager_AutoDeletionFrequency {
            get {
                return ResourceManager.GetString("Configuration_EventManager_AutoDeletionFrequency", resourceCulture);
            }
        }
        
        public static string Configuration_EventManager_AutoDeletionFrequency_Days {
            get {
                return ResourceManager.GetString("Configuration_EventManager_AutoDeletionFrequency_Days", resourceCulture);
            }
        }
        
        public static string Configuration_EventManager_AutoDeletionFrequency_Hours {
            get {
                return ResourceManager.GetString("Configuration_EventManager_AutoDeletionFrequency_Hours", resourceCulture);
            }
        }
        
        public static string Configuration_EventManager_AutoDeletionFrequency_Months {
            get {
                return ResourceManager.GetString("Configuration_EventManager_AutoDeletionFrequency_Months", resourceCulture);
            }
        }
        
        public static string Configuration_EventManager_AutoDeletionFrequency_Years {
            get {
                return ResourceManager.GetString("Configuration_EventManager_AutoDeletionFrequency_Years", resourceCulture);
            }
        }
        
        public static string Configuration_EventManager_DeadTime {
            get {
                return ResourceManager.GetString("Configuration_EventManager_DeadTime", resourceCulture);
            }
        }
        
        public static string Configuration_EventManager_Description {
            get {
                return ResourceManager.GetString("Configuration_EventManager_Description", resourceCulture);
            }
        }
        
        public static string Configuration_EventManager_EMailAddresses {
            get {
                return ResourceManager.GetString("Configuration_EventManager_EMailAddresses", resourceCulture);
            }
        }
        
        public static string Configuration_EventManager_EMailTime {
            get {
                return ResourceManager.GetString("Configuration_EventManager_EMailTime", resourceCulture);
            }
        }
        
        public static string Configuration_EventManager_Feature_Action {
            get {
                return ResourceManager.GetString("Configuration_EventManager_Feature_Action", resourceCulture);
            }
        }
        
        public static string Configuration_EventManager_Feature_DeadTime {
            get {
                return ResourceManager.GetString("Configuration_EventManager_Feature_DeadTime", resourceCulture);
            }
        }
        
        public static string Configuration_EventManager_Feature_EMail {
            get {
                return ResourceManager.GetString("Configuration_EventManager_Feature_EMail", resourceCulture);
            }
        }
        
        public static string Configuration_EventManager_Feature_Profile {
            get {
                return ResourceManager.GetString("Configuration_EventManager_Feature_Profile", resourceCulture);
            }
        }
        
        public static string Configuration_EventManager_Features {
            get {
                return ResourceManager.GetString("Configuration_EventManager_Features", resourceCulture);
            }
        }
        
        public static string Configuration_EventManager_LoopSound {
            get {
                return ResourceManager.GetString("Configuration_EventManager_LoopSound", resourceCulture);
            }
        }
        
        public static string Configuration_EventManager_ManualDeletion {
            get {
                return ResourceManager.GetString("Configuration_EventManager_ManualDeletion", resourceCulture);
            }
        }
        
        public static string Configuration_EventManager_ManualDeletion_Button {
            get {
                return ResourceManager.GetString("Configuration_EventManager_ManualDeletion_Button", resourceCulture);
            }
        }
        
        public static string Configuration_EventManager_ManualDeletion_DeleteAll {
            get {
                return ResourceManager.GetString("Configuration_EventManager_ManualDeletion_DeleteAll", resourceCulture);
            }
        }
        
        public static string Configuration_EventManager_ManualDeletion_DeleteDescription {
            get {
                return ResourceManager.GetString("Configuration_EventManager_ManualDeletion_DeleteDescription", resourceCulture);
            }
        }
        
        public static string Configuration_EventManager_ManualDeletion_DeleteOlderThan {
            get {
                return ResourceManager.GetString("Configuration_EventManager_ManualDeletion_DeleteOlderThan", resourceCulture);
            }
        }
        
        public static string Configuration_EventManager_ManualDeletion_Filter {
            get {
                return ResourceManager.GetString("Configuration_EventManager_ManualDeletion_Filter", resourceCulture);
            }
        }
        
        public static string Configuration_EventManager_PlaySound {
            get {
                return ResourceManager.GetString("Configuration_EventManager_PlaySound", resourceCulture);
            }
        }
        
        public static string Configuration_EventManager_Prefix {
            get {
                return ResourceManager.GetString("Configuration_EventManager_Prefix", resourceCulture);
            }
        }
        
        public static string Configuration_EventManager_Profiles {
            get {
                return ResourceManager.GetString("Configuration_EventManager_Profiles", resourceCulture);
            }
        }
        
        public static string Configuration_EventManager_ReportOnly {
            get {
                return ResourceManager.GetString("Configuration_EventManager_ReportOnly", resourceCulture);
            }
        }
        
        public static string Configuration_EventManager_SNMP {
            get {
                return ResourceManager.GetString("Configuration_EventManager_SNMP", resourceCulture);
            }
        }
        
        public static string Configuration_EventManager_Sound {
            get {
                return ResourceManager.GetString("Configuration_EventManager_Sound", resourceCulture);
            }
        }
        
        public static string Configuration_EventManager_SystemEvents {
            get {
                return ResourceManager.GetString("Configuration_EventManager_SystemEvents", resourceCulture);
            }
        }
        
        public static string Configuration_EventManager_SystemEvents_Edit {
            get {
                return ResourceManager.GetString("Configuration_EventManager_SystemEvents_Edit", resourceCulture);
            }
        }
        
        public static string Configuration_EventManager_SystemEvents_EditFlag {
            get {
                return ResourceManager.GetString("Configuration_EventManager_SystemEvents_EditFlag", resourceCulture);
            }
        }
        
        public static string Configuration_EventManager_SystemEvents_EditMode_NoDetails {
            get {
                return ResourceManager.GetString("Configuration_EventManager_SystemEvents_EditMode_NoDetails", resourceCulture);
            }
        }
        
        public static string Configuration_EventManager_SystemEvents_Error {
            get {
                return ResourceManager.GetString("Configuration_EventManager_SystemEvents_Error", resourceCulture);
            }
        }
        
        public static string Configuration_EventManager_SystemEvents_Info {
            get {
                return ResourceManager.GetString("Configuration_EventManager_SystemEvents_Info", resourceCulture);
            }
        }
        
        public static string Configuration_EventManager_SystemEvents_Overview {
            get {
                return ResourceManager.GetString("Configuration_EventManager_SystemEvents_Overview", resourceCulture);
            }
        }
        
        public static string Configuration_EventManager_SystemEvents_Warning {
            get {
                return ResourceManager.GetString("Configuration_EventManager_SystemEvents_Warning", resourceCulture);
            }
        }
        
        public static string Configuration_EventManager_UseAutoDeletion {
            get {
                return ResourceManager.GetString("Configuration_EventManager_UseAutoDeletion", resourceCulture);
            }
        }
        
        public static string Configuration_EventTrigger {
            get {
                return ResourceManager.GetString("Configuration_EventTrigger", resourceCulture);
            }
        }
        
        public static string Configuration_Export_AutoExport {
            get {
                return ResourceManager.GetString("Configuration_Export_AutoExport", resourceCulture);
            }
        }
        
        public static string Configuration_Export_AutoExport_Hint {
            get {
                return ResourceManager.GetString("Configuration_Export_AutoExport_Hint", resourceCulture);
            }
        }
        
        public static string Configuration_Export_AutoExportAlarmrecording {
            get {
                return ResourceManager.GetString("Configuration_Export_AutoExportAlarmrecording", resourceCulture);
            }
        }
        
        public static string Configuration_Export_AutoExportStandardrecording {
            get {
                return ResourceManager.GetString("Configuration_Export_AutoExportStandardrecording", resourceCulture);
            }
        }
        
        public static string Configuration_Export_ManualExport {
            get {
                return ResourceManager.GetString("Configuration_Export_ManualExport", resourceCulture);
            }
        }
        
        public static string Configuration_Export_ManualPassword {
            get {
                return ResourceManager.GetString("Configuration_Export_ManualPassword", resourceCulture);
            }
        }
        
        public static string Configuration_Export_ManualTarget {
            get {
                return ResourceManager.GetString("Configuration_Export_ManualTarget", resourceCulture);
            }
        }
        
        public static string Configuration_Export_ManualTargetTime {
            get {
                return ResourceManager.GetString("Configuration_Export_ManualTargetTime", resourceCulture);
            }
        }
        
        public static string Configuration_FetchPermanently {
            get {
                return ResourceManager.GetString("Configuration_FetchPermanently", resourceCulture);
            }
        }
        
        public static string Configuration_FetchPermanently_Tooltip {
            get {
                return ResourceManager.GetString("Configuration_FetchPermanently_Tooltip", resourceCulture);
            }
        }
        
        public static string Configuration_FPS {
            get {
                return ResourceManager.GetString("Configuration_FPS", resourceCulture);
            }
        }
        
        public static string Configuration_FPS_Percent {
            get {
                return ResourceManager.GetString("Configuration_FPS_Percent", resourceCulture);
            }
        }
        
        public static string Configuration_GND_Activated {
            get {
                return ResourceManager.GetString("Configuration_GND_Activated", resourceCulture);
            }
        }
        
        public static string Configuration_GND_AllowedIPAddresses {
            get {
                return ResourceManager.GetString("Configuration_GND_AllowedIPAddresses", resourceCulture);
            }
        }
        
        public static string Configuration_GND_APIVersion {
            get {
                return ResourceManager.GetString("Configuration_GND_APIVersion", resourceCulture);
            }
        }
        
        public static string Configuration_GND_DeviceManagement {
            get {
                return ResourceManager.GetString("Configuration_GND_DeviceManagement", resourceCulture);
            }
        }
        
        public static string Configuration_GND_Input {
            get {
                return ResourceManager.GetString("Configuration_GND_Input", resourceCulture);
            }
        }
        
        public static string Configuration_GND_Input_ControlCharacter {
            get {
                return ResourceManager.GetString("Configuration_GND_Input_ControlCharacter", resourceCulture);
            }
        }
        
        public static string Configuration_GND_Input_ControlCharacter_CR {
            get {
                return ResourceManager.GetString("Configuration_GND_Input_ControlCharacter_CR", resourceCulture);
            }
        }
        
        public static string Configuration_GND_Input_ControlCharacter_CRLF {
            get {
                return ResourceManager.GetString("Configuration_GND_Input_ControlCharacter_CRLF", resourceCulture);
            }
        }
        
        public static string Configuration_GND_Input_ControlCharacter_LF {
            get {
                return ResourceManager.GetString("Configuration_GND_Input_ControlCharacter_LF", resourceCulture);
            }
        }
        
        public static string Configuration_GND_Input_ControlCharacter_None {
            get {
                return ResourceManager.GetString("Configuration_GND_Input_ControlCharacter_None", resourceCulture);
            }
        }
        
        public static string Configuration_GND_Input_ControlCharacter_UserDefined {
            get {
                return ResourceManager.GetString("Configuration_GND_Input_ControlCharacter_UserDefined", resourceCulture);
            }
        }
        
        public static string Configuration_GND_Input_CustomControlCharacter {
            get {
                return ResourceManager.GetString("Configuration_GND_Input_CustomControlCharacter", resourceCulture);
            }
        }
        
        public static string Configuration_GND_Input_DeadTime {
            get {
                return ResourceManager.GetString("Configuration_GND_Input_DeadTime", resourceCulture);
            }
        }
        
        public static string Configuration_GND_Input_NameNew {
            get {
                return ResourceManager.GetString("Configuration_GND_Input_NameNew", resourceCulture);
            }
        }
        
        public static string Configuration_GND_InputOutput_ConnectTo {
            get {
                return ResourceManager.GetString("Configuration_GND_InputOutput_ConnectTo", resourceCulture);
            }
        }
        
        public static string Configuration_GND_InputOutput_DeleteFlag {
            get {
                return ResourceManager.GetString("Configuration_GND_InputOutput_DeleteFlag", resourceCulture);
            }
        }
        
        public static string Configuration_GND_InputOutput_Name {
            get {
                return ResourceManager.GetString("Configuration_GND_InputOutput_Name", resourceCulture);
            }
        }
        
        public static string Configuration_GND_InputOutput_Password {
            get {
                return ResourceManager.GetString("Configuration_GND_InputOutput_Password", resourceCulture);
            }
        }
        
        public static string Configuration_GND_InputOutput_Port {
            get {
                return ResourceManager.GetString("Configuration_GND_InputOutput_Port", resourceCulture);
            }
        }
        
        public static string Configuration_GND_InputOutput_Protocol {
            get {
                return ResourceManager.GetString("Configuration_GND_InputOutput_Protocol", resourceCulture);
            }
        }
        
        public static string Configuration_GND_InputOutput_Protocol_HTTP {
            get {
                return ResourceManager.GetString("Configuration_GND_InputOutput_Protocol_HTTP", resourceCulture);
            }
        }
        
        public static string Configuration_GND_InputOutput_Protocol_HTTPS {
            get {
                return ResourceManager.GetString("Configuration_GND_InputOutput_Protocol_HTTPS", resourceCulture);
            }
        }
        
        public static string Configuration_GND_InputOutput_Protocol_TCP {
            get {
                return ResourceManager.GetString("Configuration_GND_InputOutput_Protocol_TCP", resourceCulture);
            }
        }
        
        public static string Configuration_GND_InputOutput_Protocol_TCP_Permanently {
            get {
                return ResourceManager.GetString("Configuration_GND_InputOutput_Protocol_TCP_Permanently", resourceCulture);
            }
        }
        
        public static string Configuration_GND_InputOutput_Text {
            get {
                return ResourceManager.GetString("Configuration_GND_InputOutput_Text", resourceCulture);
            }
        }
        
        public static string Configuration_GND_InputOutput_Type {
            get {
                return ResourceManager.GetString("Configuration_GND_InputOutput_Type", resourceCulture);
            }
        }
        
        public static string Configuration_GND_InputOutput_Type_ASCII {
            get {
                return ResourceManager.GetString("Configuration_GND_InputOutput_Type_ASCII", resourceCulture);
            }
        }
        
        public static string Configuration_GND_InputOutput_Type_HEX {
            get {
                return ResourceManager.GetString("Configuration_GND_InputOutput_Type_HEX", resourceCulture);
            }
        }
        
        public static string Configuration_GND_InputOutput_User {
            get {
                return ResourceManager.GetString("Configuration_GND_InputOutput_User", resourceCulture);
            }
        }
        
        public static string Configuration_GND_Inputs {
            get {
                return ResourceManager.GetString("Configuration_GND_Inputs", resourceCulture);
            }
        }
        
        public static string Configuration_GND_Inputs_Add {
            get {
                return ResourceManager.GetString("Configuration_GND_Inputs_Add", resourceCulture);
            }
        }
        
        public static string Configuration_GND_Inputs_Add10 {
            get {
                return ResourceManager.GetString("Configuration_GND_Inputs_Add10", resourceCulture);
            }
        }
        
        public static string Configuration_GND_Inputs_Delete {
            get {
                return ResourceManager.GetString("Configuration_GND_Inputs_Delete", resourceCulture);
            }
        }
        
        public static string Configuration_GND_Name {
            get {
                return ResourceManager.GetString("Configuration_GND_Name", resourceCulture);
            }
        }
        
        public static string Configuration_GND_Output {
            get {
                return ResourceManager.GetString("Configuration_GND_Output", resourceCulture);
            }
        }
        
        public static string Configuration_GND_Output_NameNew {
            get {
                return ResourceManager.GetString("Configuration_GND_Output_NameNew", resourceCulture);
            }
        }
        
        public static string Configuration_GND_Outputs {
            get {
                return ResourceManager.GetString("Configuration_GND_Outputs", resourceCulture);
            }
        }
        
        public static string Configuration_GND_Outputs_Add {
            get {
                return ResourceManager.GetString("Configuration_GND_Outputs_Add", resourceCulture);
            }
        }
        
        public static string Configuration_GND_Outputs_Add10 {
            get {
                return ResourceManager.GetString("Configuration_GND_Outputs_Add10", resourceCulture);
            }
        }
        
        public static string Configuration_GND_Outputs_Delete {
            get {
                return ResourceManager.GetString("Configuration_GND_Outputs_Delete", resourceCulture);
            }
        }
        
        public static string Configuration_Group_Activated {
            get {
                return ResourceManager.GetString("Configuration_Group_Activated", resourceCulture);
            }
        }
        
        public static string Configuration_Group_Active_Directory_Support {
            get {
                return ResourceManager.GetString("Configuration_Group_Active_Directory_Support", resourceCulture);
            }
        }
        
        public static string Configuration_Group_AdminRights {
            get {
                return ResourceManager.GetString("Configuration_Group_AdminRights", resourceCulture);
            }
        }
        
        public static string Configuration_Group_ArchiveRestrictionTime {
            get {
                return ResourceManager.GetString("Configuration_Group_ArchiveRestrictionTime", resourceCulture);
            }
        }
        
        public static string Configuration_Group_ArchiveRestrictionTime_Minutes {
            get {
                return ResourceManager.GetString("Configuration_Group_ArchiveRestrictionTime_Minutes", resourceCulture);
            }
        }
        
        public static string Configuration_Group_Colors {
            get {
                return ResourceManager.GetString("Configuration_Group_Colors", resourceCulture);
            }
        }
        
        public static string Configuration_Group_Description {
            get {
                return ResourceManager.GetString("Configuration_Group_Description", resourceCulture);
            }
        }
        
        public static string Configuration_Group_DigitalInput {
            get {
                return ResourceManager.GetString("Configuration_Group_DigitalInput", resourceCulture);
            }
        }
        
        public static string Configuration_Group_Name {
            get {
                return ResourceManager.GetString("Configuration_Group_Name", resourceCulture);
            }
        }
        
        public static string Configuration_Group_RightOptions {
            get {
                return ResourceManager.GetString("Configuration_Group_RightOptions", resourceCulture);
            }
        }
        
        public static string Configuration_Group_Rights_Hint {
            get {
                return ResourceManager.GetString("Configuration_Group_Rights_Hint", resourceCulture);
            }
        }
        
        public static string Configuration_Group_TimeRange {
            get {
                return ResourceManager.GetString("Configuration_Group_TimeRange", resourceCulture);
            }
        }
        
        public static string Configuration_Group_UserRights {
            get {
                return ResourceManager.GetString("Configuration_Group_UserRights", resourceCulture);
            }
        }
        
        public static string Configuration_Group_Users {
            get {
                return ResourceManager.GetString("Configuration_Group_Users", resourceCulture);
            }
        }
        
        public static string Configuration_ICX_Activated {
            get {
                return ResourceManager.GetString("Configuration_ICX_Activated", resourceCulture);
            }
        }
        
        public static string Configuration_ICX_DeviceManagement {
            get {
                return ResourceManager.GetString("Configuration_ICX_DeviceManagement", resourceCulture);
            }
        }
        
        public static string Configuration_ICX_Password {
            get {
                return ResourceManager.GetString("Configuration_ICX_Password", resourceCulture);
            }
        }
        
        public static string Configuration_ICX_RemoteHost {
            get {
                return ResourceManager.GetString("Configuration_ICX_RemoteHost", resourceCulture);
            }
        }
        
        public static string Configuration_ICX_RemotePort {
            get {
                return ResourceManager.GetString("Configuration_ICX_RemotePort", resourceCulture);
            }
        }
        
        public static string Configuration_ICX_Rule_Callee {
            get {
                return ResourceManager.GetString("Configuration_ICX_Rule_Callee", resourceCulture);
            }
        }
        
        public static string Configuration_ICX_Rule_Caller {
            get {
                return ResourceManager.GetString("Configuration_ICX_Rule_Caller", resourceCulture);
            }
        }
        
        public static string Configuration_ICX_Rule_Events {
            get {
                return ResourceManager.GetString("Configuration_ICX_Rule_Events", resourceCulture);
            }
        }
        
        public static string Configuration_ICX_Rule_Name {
            get {
                return ResourceManager.GetString("Configuration_ICX_Rule_Name", resourceCulture);
            }
        }
        
        public static string Configuration_ICX_Rule_NameNew {
            get {
                return ResourceManager.GetString("Configuration_ICX_Rule_NameNew", resourceCulture);
            }
        }
        
        public static string Configuration_ICX_Rules {
            get {
                return ResourceManager.GetString("Configuration_ICX_Rules", resourceCulture);
            }
        }
        
        public static string Configuration_ICX_UseAuthorization {
            get {
                return ResourceManager.GetString("Configuration_ICX_UseAuthorization", resourceCulture);
            }
        }
        
        public static string Configuration_IFrameDistance {
            get {
                return ResourceManager.GetString("Configuration_IFrameDistance", resourceCulture);
            }
        }
        
        public static string Configuration_IsStandardProfile {
            get {
                return ResourceManager.GetString("Configuration_IsStandardProfile", resourceCulture);
            }
        }
        
        public static string Configuration_ManagementDatabase {
            get {
                return ResourceManager.GetString("Configuration_ManagementDatabase", resourceCulture);
            }
        }
        
        public static string Configuration_Map_FileSizeErrorDsc {
            get {
                return ResourceManager.GetString("Configuration_Map_FileSizeErrorDsc", resourceCulture);
            }
        }
        
        public static string Configuration_Map_FileSizeErrorMsg {
            get {
                return ResourceManager.GetString("Configuration_Map_FileSizeErrorMsg", resourceCulture);
            }
        }
        
        public static string Configuration_MotionDetection {
            get {
                return ResourceManager.GetString("Configuration_MotionDetection", resourceCulture);
            }
        }
        
        public static string Configuration_MotionDetectionMode {
            get {
                return ResourceManager.GetString("Configuration_MotionDetectionMode", resourceCulture);
            }
        }
        
        public static string Configuration_MotionDetectionMode_Fast {
            get {
                return ResourceManager.GetString("Configuration_MotionDetectionMode_Fast", resourceCulture);
            }
        }
        
        public static string Configuration_MotionDetectionMode_Quality {
            get {
                return ResourceManager.GetString("Configuration_MotionDetectionMode_Quality", resourceCulture);
            }
        }
        
        public static string Configuration_MPEGProfile {
            get {
                return ResourceManager.GetString("Configuration_MPEGProfile", resourceCulture);
            }
        }
        
        public static string Configuration_MultipleVideoServer {
            get {
                return ResourceManager.GetString("Configuration_MultipleVideoServer", resourceCulture);
            }
        }
        
        public static string Configuration_MultipleVideoSources {
            get {
                return ResourceManager.GetString("Configuration_MultipleVideoSources", resourceCulture);
            }
        }
        
        public static string Configuration_NATList_Add {
            get {
                return ResourceManager.GetString("Configuration_NATList_Add", resourceCulture);
            }
        }
    }
}
#pragma warning restore 1591
