namespace SolneDor.TextResources {
    public partial class Resource1 {

        public static string Configuration_NATList_Delete {
            get {
                return ResourceManager.GetString("Configuration_NATList_Delete", resourceCulture);
            }
        }
        
        public static string Configuration_NATList_DeleteFlag {
            get {
                return ResourceManager.GetString("Configuration_NATList_DeleteFlag", resourceCulture);
            }
        }
        
        public static string Configuration_NATList_Original {
            get {
                return ResourceManager.GetString("Configuration_NATList_Original", resourceCulture);
            }
        }
        
        public static string Configuration_NATList_Translated {
            get {
                return ResourceManager.GetString("Configuration_NATList_Translated", resourceCulture);
            }
        }
        
        public static string Configuration_OperatingDaysConfigurationNeeded {
            get {
                return ResourceManager.GetString("Configuration_OperatingDaysConfigurationNeeded", resourceCulture);
            }
        }
        
        public static string Configuration_OperatingDaysExcludeLabel {
            get {
                return ResourceManager.GetString("Configuration_OperatingDaysExcludeLabel", resourceCulture);
            }
        }
        
        public static string Configuration_OperatingDaysExtendRetentionTime {
            get {
                return ResourceManager.GetString("Configuration_OperatingDaysExtendRetentionTime", resourceCulture);
            }
        }
        
        public static string Configuration_OperatingDaysIncludeLabel {
            get {
                return ResourceManager.GetString("Configuration_OperatingDaysIncludeLabel", resourceCulture);
            }
        }
        
        public static string Configuration_OperatingDaysOperatingHours {
            get {
                return ResourceManager.GetString("Configuration_OperatingDaysOperatingHours", resourceCulture);
            }
        }
        
        public static string Configuration_OriginalResolution {
            get {
                return ResourceManager.GetString("Configuration_OriginalResolution", resourceCulture);
            }
        }
        
        public static string Configuration_Patrol_Persons {
            get {
                return ResourceManager.GetString("Configuration_Patrol_Persons", resourceCulture);
            }
        }
        
        public static string Configuration_Profile_Activated {
            get {
                return ResourceManager.GetString("Configuration_Profile_Activated", resourceCulture);
            }
        }
        
        public static string Configuration_Profile_AdditionalModuleMapping {
            get {
                return ResourceManager.GetString("Configuration_Profile_AdditionalModuleMapping", resourceCulture);
            }
        }
        
        public static string Configuration_Profile_Alarm {
            get {
                return ResourceManager.GetString("Configuration_Profile_Alarm", resourceCulture);
            }
        }
        
        public static string Configuration_Profile_ConfirmClose {
            get {
                return ResourceManager.GetString("Configuration_Profile_ConfirmClose", resourceCulture);
            }
        }
        
        public static string Configuration_Profile_ConfirmCloseWithPassword {
            get {
                return ResourceManager.GetString("Configuration_Profile_ConfirmCloseWithPassword", resourceCulture);
            }
        }
        
        public static string Configuration_Profile_EnforceDefaultPassword {
            get {
                return ResourceManager.GetString("Configuration_Profile_EnforceDefaultPassword", resourceCulture);
            }
        }
        
        public static string Configuration_Profile_FeatureSet {
            get {
                return ResourceManager.GetString("Configuration_Profile_FeatureSet", resourceCulture);
            }
        }
        
        public static string Configuration_Profile_FPS {
            get {
                return ResourceManager.GetString("Configuration_Profile_FPS", resourceCulture);
            }
        }
        
        public static string Configuration_Profile_ImageSettings {
            get {
                return ResourceManager.GetString("Configuration_Profile_ImageSettings", resourceCulture);
            }
        }
        
        public static string Configuration_Profile_InactivityLogoff {
            get {
                return ResourceManager.GetString("Configuration_Profile_InactivityLogoff", resourceCulture);
            }
        }
        
        public static string Configuration_Profile_InactivityLogoffTimeout {
            get {
                return ResourceManager.GetString("Configuration_Profile_InactivityLogoffTimeout", resourceCulture);
            }
        }
        
        public static string Configuration_Profile_Large {
            get {
                return ResourceManager.GetString("Configuration_Profile_Large", resourceCulture);
            }
        }
        
        public static string Configuration_Profile_Layers {
            get {
                return ResourceManager.GetString("Configuration_Profile_Layers", resourceCulture);
            }
        }
        
        public static string Configuration_Profile_LockUserInterface {
            get {
                return ResourceManager.GetString("Configuration_Profile_LockUserInterface", resourceCulture);
            }
        }
        
        public static string Configuration_Profile_Medium {
            get {
                return ResourceManager.GetString("Configuration_Profile_Medium", resourceCulture);
            }
        }
        
        public static string Configuration_Profile_Normal {
            get {
                return ResourceManager.GetString("Configuration_Profile_Normal", resourceCulture);
            }
        }
        
        public static string Configuration_Profile_Patrols {
            get {
                return ResourceManager.GetString("Configuration_Profile_Patrols", resourceCulture);
            }
        }
        
        public static string Configuration_Profile_PTZLockTimeout {
            get {
                return ResourceManager.GetString("Configuration_Profile_PTZLockTimeout", resourceCulture);
            }
        }
        
        public static string Configuration_Profile_RenderMode {
            get {
                return ResourceManager.GetString("Configuration_Profile_RenderMode", resourceCulture);
            }
        }
        
        public static string Configuration_Profile_RenderMode_HighQuality {
            get {
                return ResourceManager.GetString("Configuration_Profile_RenderMode_HighQuality", resourceCulture);
            }
        }
        
        public static string Configuration_Profile_RenderMode_HighSpeed {
            get {
                return ResourceManager.GetString("Configuration_Profile_RenderMode_HighSpeed", resourceCulture);
            }
        }
        
        public static string Configuration_Profile_Selected {
            get {
                return ResourceManager.GetString("Configuration_Profile_Selected", resourceCulture);
            }
        }
        
        public static string Configuration_Profile_SingleImage {
            get {
                return ResourceManager.GetString("Configuration_Profile_SingleImage", resourceCulture);
            }
        }
        
        public static string Configuration_Profile_Small {
            get {
                return ResourceManager.GetString("Configuration_Profile_Small", resourceCulture);
            }
        }
        
        public static string Configuration_Profile_StandardModuleMapping {
            get {
                return ResourceManager.GetString("Configuration_Profile_StandardModuleMapping", resourceCulture);
            }
        }
        
        public static string Configuration_Profile_StreamingMode {
            get {
                return ResourceManager.GetString("Configuration_Profile_StreamingMode", resourceCulture);
            }
        }
        
        public static string Configuration_Profile_StreamingMode_Full {
            get {
                return ResourceManager.GetString("Configuration_Profile_StreamingMode_Full", resourceCulture);
            }
        }
        
        public static string Configuration_Profile_StreamingMode_Reduced {
            get {
                return ResourceManager.GetString("Configuration_Profile_StreamingMode_Reduced", resourceCulture);
            }
        }
        
        public static string Configuration_Profile_UseGlobalClientSideExportPath {
            get {
                return ResourceManager.GetString("Configuration_Profile_UseGlobalClientSideExportPath", resourceCulture);
            }
        }
        
        public static string Configuration_Profile_UseGlobalClientSideExportPath_Tooltip {
            get {
                return ResourceManager.GetString("Configuration_Profile_UseGlobalClientSideExportPath_Tooltip", resourceCulture);
            }
        }
        
        public static string Configuration_Profile_VideoClassifications {
            get {
                return ResourceManager.GetString("Configuration_Profile_VideoClassifications", resourceCulture);
            }
        }
        
        public static string Configuration_Profile_VideoClassifications_None {
            get {
                return ResourceManager.GetString("Configuration_Profile_VideoClassifications_None", resourceCulture);
            }
        }
        
        public static string Configuration_Profile_VideoWallModuleMapping {
            get {
                return ResourceManager.GetString("Configuration_Profile_VideoWallModuleMapping", resourceCulture);
            }
        }
        
        public static string Configuration_Quality {
            get {
                return ResourceManager.GetString("Configuration_Quality", resourceCulture);
            }
        }
        
        public static string Configuration_Resolution {
            get {
                return ResourceManager.GetString("Configuration_Resolution", resourceCulture);
            }
        }
        
        public static string Configuration_Rights_All {
            get {
                return ResourceManager.GetString("Configuration_Rights_All", resourceCulture);
            }
        }
        
        public static string Configuration_Rights_IsAdministratorText {
            get {
                return ResourceManager.GetString("Configuration_Rights_IsAdministratorText", resourceCulture);
            }
        }
        
        public static string Configuration_RTSPPort {
            get {
                return ResourceManager.GetString("Configuration_RTSPPort", resourceCulture);
            }
        }
        
        public static string Configuration_Rule_Add {
            get {
                return ResourceManager.GetString("Configuration_Rule_Add", resourceCulture);
            }
        }
        
        public static string Configuration_Rule_Add10 {
            get {
                return ResourceManager.GetString("Configuration_Rule_Add10", resourceCulture);
            }
        }
        
        public static string Configuration_Rule_Delete {
            get {
                return ResourceManager.GetString("Configuration_Rule_Delete", resourceCulture);
            }
        }
        
        public static string Configuration_SecuritySettings {
            get {
                return ResourceManager.GetString("Configuration_SecuritySettings", resourceCulture);
            }
        }
        
        public static string Configuration_SEI_RequiredParameter_Empty {
            get {
                return ResourceManager.GetString("Configuration_SEI_RequiredParameter_Empty", resourceCulture);
            }
        }
        
        public static string Configuration_SEI_RequiredParameters_Empty {
            get {
                return ResourceManager.GetString("Configuration_SEI_RequiredParameters_Empty", resourceCulture);
            }
        }
        
        public static string Configuration_SEI_Rule_Section_Empty_Desc {
            get {
                return ResourceManager.GetString("Configuration_SEI_Rule_Section_Empty_Desc", resourceCulture);
            }
        }
        
        public static string Configuration_SEI_Rule_Section_Empty_Msg {
            get {
                return ResourceManager.GetString("Configuration_SEI_Rule_Section_Empty_Msg", resourceCulture);
            }
        }
        
        public static string Configuration_Sequence_Action {
            get {
                return ResourceManager.GetString("Configuration_Sequence_Action", resourceCulture);
            }
        }
        
        public static string Configuration_Sequence_Actions_DeadTime {
            get {
                return ResourceManager.GetString("Configuration_Sequence_Actions_DeadTime", resourceCulture);
            }
        }
        
        public static string Configuration_Sequence_Actions_Delete {
            get {
                return ResourceManager.GetString("Configuration_Sequence_Actions_Delete", resourceCulture);
            }
        }
        
        public static string Configuration_Sequence_Actions_Down {
            get {
                return ResourceManager.GetString("Configuration_Sequence_Actions_Down", resourceCulture);
            }
        }
        
        public static string Configuration_Sequence_Actions_Edit {
            get {
                return ResourceManager.GetString("Configuration_Sequence_Actions_Edit", resourceCulture);
            }
        }
        
        public static string Configuration_Sequence_Actions_NewGroup {
            get {
                return ResourceManager.GetString("Configuration_Sequence_Actions_NewGroup", resourceCulture);
            }
        }
        
        public static string Configuration_Sequence_Actions_NewPause {
            get {
                return ResourceManager.GetString("Configuration_Sequence_Actions_NewPause", resourceCulture);
            }
        }
        
        public static string Configuration_Sequence_Actions_Positions {
            get {
                return ResourceManager.GetString("Configuration_Sequence_Actions_Positions", resourceCulture);
            }
        }
        
        public static string Configuration_Sequence_Actions_Up {
            get {
                return ResourceManager.GetString("Configuration_Sequence_Actions_Up", resourceCulture);
            }
        }
        
        public static string Configuration_Sequence_Activated {
            get {
                return ResourceManager.GetString("Configuration_Sequence_Activated", resourceCulture);
            }
        }
        
        public static string Configuration_Sequence_AddTime {
            get {
                return ResourceManager.GetString("Configuration_Sequence_AddTime", resourceCulture);
            }
        }
        
        public static string Configuration_Sequence_AddTimeRange {
            get {
                return ResourceManager.GetString("Configuration_Sequence_AddTimeRange", resourceCulture);
            }
        }
        
        public static string Configuration_Sequence_Delete {
            get {
                return ResourceManager.GetString("Configuration_Sequence_Delete", resourceCulture);
            }
        }
        
        public static string Configuration_Sequence_Edit {
            get {
                return ResourceManager.GetString("Configuration_Sequence_Edit", resourceCulture);
            }
        }
        
        public static string Configuration_Sequence_End {
            get {
                return ResourceManager.GetString("Configuration_Sequence_End", resourceCulture);
            }
        }
        
        public static string Configuration_Sequence_Flag {
            get {
                return ResourceManager.GetString("Configuration_Sequence_Flag", resourceCulture);
            }
        }
        
        public static string Configuration_Sequence_GroupDialog_Group {
            get {
                return ResourceManager.GetString("Configuration_Sequence_GroupDialog_Group", resourceCulture);
            }
        }
        
        public static string Configuration_Sequence_GroupDialog_Title {
            get {
                return ResourceManager.GetString("Configuration_Sequence_GroupDialog_Title", resourceCulture);
            }
        }
        
        public static string Configuration_Sequence_Interval {
            get {
                return ResourceManager.GetString("Configuration_Sequence_Interval", resourceCulture);
            }
        }
        
        public static string Configuration_Sequence_Name {
            get {
                return ResourceManager.GetString("Configuration_Sequence_Name", resourceCulture);
            }
        }
        
        public static string Configuration_Sequence_PauseDialog_Pause {
            get {
                return ResourceManager.GetString("Configuration_Sequence_PauseDialog_Pause", resourceCulture);
            }
        }
        
        public static string Configuration_Sequence_PauseDialog_Title {
            get {
                return ResourceManager.GetString("Configuration_Sequence_PauseDialog_Title", resourceCulture);
            }
        }
        
        public static string Configuration_Sequence_PTZPriority {
            get {
                return ResourceManager.GetString("Configuration_Sequence_PTZPriority", resourceCulture);
            }
        }
        
        public static string Configuration_Sequence_PTZPriority_Details {
            get {
                return ResourceManager.GetString("Configuration_Sequence_PTZPriority_Details", resourceCulture);
            }
        }
        
        public static string Configuration_Sequence_PTZPriorityTimeout {
            get {
                return ResourceManager.GetString("Configuration_Sequence_PTZPriorityTimeout", resourceCulture);
            }
        }
        
        public static string Configuration_Sequence_Repeat {
            get {
                return ResourceManager.GetString("Configuration_Sequence_Repeat", resourceCulture);
            }
        }
        
        public static string Configuration_Sequence_Repeat_False {
            get {
                return ResourceManager.GetString("Configuration_Sequence_Repeat_False", resourceCulture);
            }
        }
        
        public static string Configuration_Sequence_Repeat_True {
            get {
                return ResourceManager.GetString("Configuration_Sequence_Repeat_True", resourceCulture);
            }
        }
        
        public static string Configuration_Sequence_Start {
            get {
                return ResourceManager.GetString("Configuration_Sequence_Start", resourceCulture);
            }
        }
        
        public static string Configuration_Sequence_TimeDialog_End {
            get {
                return ResourceManager.GetString("Configuration_Sequence_TimeDialog_End", resourceCulture);
            }
        }
        
        public static string Configuration_Sequence_TimeDialog_Interval {
            get {
                return ResourceManager.GetString("Configuration_Sequence_TimeDialog_Interval", resourceCulture);
            }
        }
        
        public static string Configuration_Sequence_TimeDialog_Repeat {
            get {
                return ResourceManager.GetString("Configuration_Sequence_TimeDialog_Repeat", resourceCulture);
            }
        }
        
        public static string Configuration_Sequence_TimeDialog_Start {
            get {
                return ResourceManager.GetString("Configuration_Sequence_TimeDialog_Start", resourceCulture);
            }
        }
        
        public static string Configuration_Sequence_TimeDialog_Title {
            get {
                return ResourceManager.GetString("Configuration_Sequence_TimeDialog_Title", resourceCulture);
            }
        }
        
        public static string Configuration_Sequence_Weekdays {
            get {
                return ResourceManager.GetString("Configuration_Sequence_Weekdays", resourceCulture);
            }
        }
        
        public static string Configuration_ServerSide {
            get {
                return ResourceManager.GetString("Configuration_ServerSide", resourceCulture);
            }
        }
        
        public static string Configuration_ServerSideOperation_ClassificationNotSelected {
            get {
                return ResourceManager.GetString("Configuration_ServerSideOperation_ClassificationNotSelected", resourceCulture);
            }
        }
        
        public static string Configuration_ServerSideOperation_VcaNotSelected {
            get {
                return ResourceManager.GetString("Configuration_ServerSideOperation_VcaNotSelected", resourceCulture);
            }
        }
        
        public static string Configuration_SiPass_EventGroup {
            get {
                return ResourceManager.GetString("Configuration_SiPass_EventGroup", resourceCulture);
            }
        }
        
        public static string Configuration_SiPass_EventGroups {
            get {
                return ResourceManager.GetString("Configuration_SiPass_EventGroups", resourceCulture);
            }
        }
        
        public static string Configuration_SiPass_Rule_EventGroup {
            get {
                return ResourceManager.GetString("Configuration_SiPass_Rule_EventGroup", resourceCulture);
            }
        }
        
        public static string Configuration_SiPass_Rule_NoEvents {
            get {
                return ResourceManager.GetString("Configuration_SiPass_Rule_NoEvents", resourceCulture);
            }
        }
        
        public static string Configuration_SiPass_Rules {
            get {
                return ResourceManager.GetString("Configuration_SiPass_Rules", resourceCulture);
            }
        }
        
        public static string Configuration_SNMP_Activated {
            get {
                return ResourceManager.GetString("Configuration_SNMP_Activated", resourceCulture);
            }
        }
        
        public static string Configuration_SNMP_Activated_v1 {
            get {
                return ResourceManager.GetString("Configuration_SNMP_Activated_v1", resourceCulture);
            }
        }
        
        public static string Configuration_SNMP_Activated_v2 {
            get {
                return ResourceManager.GetString("Configuration_SNMP_Activated_v2", resourceCulture);
            }
        }
        
        public static string Configuration_SNMP_Activated_v3 {
            get {
                return ResourceManager.GetString("Configuration_SNMP_Activated_v3", resourceCulture);
            }
        }
        
        public static string Configuration_SNMP_AdditionalManagementHost {
            get {
                return ResourceManager.GetString("Configuration_SNMP_AdditionalManagementHost", resourceCulture);
            }
        }
        
        public static string Configuration_SNMP_AdditionalManagementHostTrapListenPort {
            get {
                return ResourceManager.GetString("Configuration_SNMP_AdditionalManagementHostTrapListenPort", resourceCulture);
            }
        }
        
        public static string Configuration_SNMP_AuthenticationPassword {
            get {
                return ResourceManager.GetString("Configuration_SNMP_AuthenticationPassword", resourceCulture);
            }
        }
        
        public static string Configuration_SNMP_AuthenticationPassword_PasswordLengthError {
            get {
                return ResourceManager.GetString("Configuration_SNMP_AuthenticationPassword_PasswordLengthError", resourceCulture);
            }
        }
        
        public static string Configuration_SNMP_AuthenticationType {
            get {
                return ResourceManager.GetString("Configuration_SNMP_AuthenticationType", resourceCulture);
            }
        }
        
        public static string Configuration_SNMP_CommunityString {
            get {
                return ResourceManager.GetString("Configuration_SNMP_CommunityString", resourceCulture);
            }
        }
        
        public static string Configuration_SNMP_EncryptionPassword {
            get {
                return ResourceManager.GetString("Configuration_SNMP_EncryptionPassword", resourceCulture);
            }
        }
        
        public static string Configuration_SNMP_EncryptionPassword_PasswordLengthError {
            get {
                return ResourceManager.GetString("Configuration_SNMP_EncryptionPassword_PasswordLengthError", resourceCulture);
            }
        }
        
        public static string Configuration_SNMP_EncryptionType {
            get {
                return ResourceManager.GetString("Configuration_SNMP_EncryptionType", resourceCulture);
            }
        }
        
        public static string Configuration_SNMP_EnterpriseOID {
            get {
                return ResourceManager.GetString("Configuration_SNMP_EnterpriseOID", resourceCulture);
            }
        }
        
        public static string Configuration_SNMP_LocalTrapSendPort {
            get {
                return ResourceManager.GetString("Configuration_SNMP_LocalTrapSendPort", resourceCulture);
            }
        }
        
        public static string Configuration_SNMP_ManagementHost {
            get {
                return ResourceManager.GetString("Configuration_SNMP_ManagementHost", resourceCulture);
            }
        }
        
        public static string Configuration_SNMP_ManagementHostTrapListenPort {
            get {
                return ResourceManager.GetString("Configuration_SNMP_ManagementHostTrapListenPort", resourceCulture);
            }
        }
        
        public static string Configuration_SNMP_SendTestMessage {
            get {
                return ResourceManager.GetString("Configuration_SNMP_SendTestMessage", resourceCulture);
            }
        }
        
        public static string Configuration_SNMP_SendTestMessage_Modified {
            get {
                return ResourceManager.GetString("Configuration_SNMP_SendTestMessage_Modified", resourceCulture);
            }
        }
        
        public static string Configuration_SNMP_SendTestMessage_Success {
            get {
                return ResourceManager.GetString("Configuration_SNMP_SendTestMessage_Success", resourceCulture);
            }
        }
        
        public static string Configuration_SNMP_Username {
            get {
                return ResourceManager.GetString("Configuration_SNMP_Username", resourceCulture);
            }
        }
        
        public static string Configuration_SNMP_v1_v2 {
            get {
                return ResourceManager.GetString("Configuration_SNMP_v1_v2", resourceCulture);
            }
        }
        
        public static string Configuration_SNMP_v3 {
            get {
                return ResourceManager.GetString("Configuration_SNMP_v3", resourceCulture);
            }
        }
        
        public static string Configuration_SPC_Activated {
            get {
                return ResourceManager.GetString("Configuration_SPC_Activated", resourceCulture);
            }
        }
        
        public static string Configuration_SPC_Area {
            get {
                return ResourceManager.GetString("Configuration_SPC_Area", resourceCulture);
            }
        }
        
        public static string Configuration_SPC_Area_NameActivated {
            get {
                return ResourceManager.GetString("Configuration_SPC_Area_NameActivated", resourceCulture);
            }
        }
        
        public static string Configuration_SPC_Area_NameDeactivated {
            get {
                return ResourceManager.GetString("Configuration_SPC_Area_NameDeactivated", resourceCulture);
            }
        }
        
        public static string Configuration_SPC_Areas {
            get {
                return ResourceManager.GetString("Configuration_SPC_Areas", resourceCulture);
            }
        }
        
        public static string Configuration_SPC_DestinationID {
            get {
                return ResourceManager.GetString("Configuration_SPC_DestinationID", resourceCulture);
            }
        }
        
        public static string Configuration_SPC_DeviceManagement {
            get {
                return ResourceManager.GetString("Configuration_SPC_DeviceManagement", resourceCulture);
            }
        }
        
        public static string Configuration_SPC_Name {
            get {
                return ResourceManager.GetString("Configuration_SPC_Name", resourceCulture);
            }
        }
        
        public static string Configuration_SPC_Port {
            get {
                return ResourceManager.GetString("Configuration_SPC_Port", resourceCulture);
            }
        }
        
        public static string Configuration_SPC_Rule_Add {
            get {
                return ResourceManager.GetString("Configuration_SPC_Rule_Add", resourceCulture);
            }
        }
        
        public static string Configuration_SPC_Rule_Add10 {
            get {
                return ResourceManager.GetString("Configuration_SPC_Rule_Add10", resourceCulture);
            }
        }
        
        public static string Configuration_SPC_Rule_Delete {
            get {
                return ResourceManager.GetString("Configuration_SPC_Rule_Delete", resourceCulture);
            }
        }
        
        public static string Configuration_SPC_Rule_DeleteFlag {
            get {
                return ResourceManager.GetString("Configuration_SPC_Rule_DeleteFlag", resourceCulture);
            }
        }
        
        public static string Configuration_SPC_Rule_DetectorGroup {
            get {
                return ResourceManager.GetString("Configuration_SPC_Rule_DetectorGroup", resourceCulture);
            }
        }
        
        public static string Configuration_SPC_Rule_EventGroup {
            get {
                return ResourceManager.GetString("Configuration_SPC_Rule_EventGroup", resourceCulture);
            }
        }
        
        public static string Configuration_SPC_Rule_EventGroupEmpty {
            get {
                return ResourceManager.GetString("Configuration_SPC_Rule_EventGroupEmpty", resourceCulture);
            }
        }
        
        public static string Configuration_SPC_Rule_Name {
            get {
                return ResourceManager.GetString("Configuration_SPC_Rule_Name", resourceCulture);
            }
        }
        
        public static string Configuration_SPC_Rule_NameNew {
            get {
                return ResourceManager.GetString("Configuration_SPC_Rule_NameNew", resourceCulture);
            }
        }
        
        public static string Configuration_SPC_Rules {
            get {
                return ResourceManager.GetString("Configuration_SPC_Rules", resourceCulture);
            }
        }
        
        public static string Configuration_SPC_SourceID {
            get {
                return ResourceManager.GetString("Configuration_SPC_SourceID", resourceCulture);
            }
        }
        
        public static string Configuration_SPS_Activated {
            get {
                return ResourceManager.GetString("Configuration_SPS_Activated", resourceCulture);
            }
        }
        
        public static string Configuration_SPS_APIVersion {
            get {
                return ResourceManager.GetString("Configuration_SPS_APIVersion", resourceCulture);
            }
        }
        
        public static string Configuration_SPS_DeviceManagement {
            get {
                return ResourceManager.GetString("Configuration_SPS_DeviceManagement", resourceCulture);
            }
        }
        
        public static string Configuration_SPS_Host {
            get {
                return ResourceManager.GetString("Configuration_SPS_Host", resourceCulture);
            }
        }
        
        public static string Configuration_SPS_Input {
            get {
                return ResourceManager.GetString("Configuration_SPS_Input", resourceCulture);
            }
        }
        
        public static string Configuration_SPS_Input_DeadTime {
            get {
                return ResourceManager.GetString("Configuration_SPS_Input_DeadTime", resourceCulture);
            }
        }
        
        public static string Configuration_SPS_Input_NameClose {
            get {
                return ResourceManager.GetString("Configuration_SPS_Input_NameClose", resourceCulture);
            }
        }
        
        public static string Configuration_SPS_Input_NameNew {
            get {
                return ResourceManager.GetString("Configuration_SPS_Input_NameNew", resourceCulture);
            }
        }
        
        public static string Configuration_SPS_Input_NameOpen {
            get {
                return ResourceManager.GetString("Configuration_SPS_Input_NameOpen", resourceCulture);
            }
        }
        
        public static string Configuration_SPS_Input_Symbol {
            get {
                return ResourceManager.GetString("Configuration_SPS_Input_Symbol", resourceCulture);
            }
        }
        
        public static string Configuration_SPS_InputOutput_DeleteFlag {
            get {
                return ResourceManager.GetString("Configuration_SPS_InputOutput_DeleteFlag", resourceCulture);
            }
        }
        
        public static string Configuration_SPS_Inputs {
            get {
                return ResourceManager.GetString("Configuration_SPS_Inputs", resourceCulture);
            }
        }
        
        public static string Configuration_SPS_Inputs_Add {
            get {
                return ResourceManager.GetString("Configuration_SPS_Inputs_Add", resourceCulture);
            }
        }
        
        public static string Configuration_SPS_Inputs_Add10 {
            get {
                return ResourceManager.GetString("Configuration_SPS_Inputs_Add10", resourceCulture);
            }
        }
        
        public static string Configuration_SPS_Inputs_Delete {
            get {
                return ResourceManager.GetString("Configuration_SPS_Inputs_Delete", resourceCulture);
            }
        }
        
        public static string Configuration_SPS_Name {
            get {
                return ResourceManager.GetString("Configuration_SPS_Name", resourceCulture);
            }
        }
        
        public static string Configuration_SPS_Output {
            get {
                return ResourceManager.GetString("Configuration_SPS_Output", resourceCulture);
            }
        }
        
        public static string Configuration_SPS_Output_HoldTime {
            get {
                return ResourceManager.GetString("Configuration_SPS_Output_HoldTime", resourceCulture);
            }
        }
        
        public static string Configuration_SPS_Output_NameClose {
            get {
                return ResourceManager.GetString("Configuration_SPS_Output_NameClose", resourceCulture);
            }
        }
        
        public static string Configuration_SPS_Output_NameNew {
            get {
                return ResourceManager.GetString("Configuration_SPS_Output_NameNew", resourceCulture);
            }
        }
        
        public static string Configuration_SPS_Output_NameOpen {
            get {
                return ResourceManager.GetString("Configuration_SPS_Output_NameOpen", resourceCulture);
            }
        }
        
        public static string Configuration_SPS_Outputs {
            get {
                return ResourceManager.GetString("Configuration_SPS_Outputs", resourceCulture);
            }
        }
        
        public static string Configuration_SPS_Outputs_Add {
            get {
                return ResourceManager.GetString("Configuration_SPS_Outputs_Add", resourceCulture);
            }
        }
        
        public static string Configuration_SPS_Outputs_Add10 {
            get {
                return ResourceManager.GetString("Configuration_SPS_Outputs_Add10", resourceCulture);
            }
        }
        
        public static string Configuration_SPS_Outputs_Delete {
            get {
                return ResourceManager.GetString("Configuration_SPS_Outputs_Delete", resourceCulture);
            }
        }
        
        public static string Configuration_SPS_Port {
            get {
                return ResourceManager.GetString("Configuration_SPS_Port", resourceCulture);
            }
        }
        
        public static string Configuration_Status_Icons {
            get {
                return ResourceManager.GetString("Configuration_Status_Icons", resourceCulture);
            }
        }
        
        public static string Configuration_Stream {
            get {
                return ResourceManager.GetString("Configuration_Stream", resourceCulture);
            }
        }
        
        public static string Configuration_StreamCodec {
            get {
                return ResourceManager.GetString("Configuration_StreamCodec", resourceCulture);
            }
        }
        
        public static string Configuration_StreamSelection {
            get {
                return ResourceManager.GetString("Configuration_StreamSelection", resourceCulture);
            }
        }
        
        public static string Configuration_tampering_EdgeImage {
            get {
                return ResourceManager.GetString("Configuration_tampering_EdgeImage", resourceCulture);
            }
        }
        
        public static string Configuration_Tampering_Header {
            get {
                return ResourceManager.GetString("Configuration_Tampering_Header", resourceCulture);
            }
        }
        
        public static string Configuration_tampering_LiveImage {
            get {
                return ResourceManager.GetString("Configuration_tampering_LiveImage", resourceCulture);
            }
        }
        
        public static string Configuration_Tampering_Message {
            get {
                return ResourceManager.GetString("Configuration_Tampering_Message", resourceCulture);
            }
        }
        
        public static string Configuration_tampering_Reset {
            get {
                return ResourceManager.GetString("Configuration_tampering_Reset", resourceCulture);
            }
        }
        
        public static string Configuration_Tampering_Threshold {
            get {
                return ResourceManager.GetString("Configuration_Tampering_Threshold", resourceCulture);
            }
        }
        
        public static string Configuration_tampering_ThresholdText {
            get {
                return ResourceManager.GetString("Configuration_tampering_ThresholdText", resourceCulture);
            }
        }
        
        public static string Configuration_Tampering_VideolossMessage {
            get {
                return ResourceManager.GetString("Configuration_Tampering_VideolossMessage", resourceCulture);
            }
        }
        
        public static string Configuration_TDSI_Activated {
            get {
                return ResourceManager.GetString("Configuration_TDSI_Activated", resourceCulture);
            }
        }
        
        public static string Configuration_TDSI_DeviceManagement {
            get {
                return ResourceManager.GetString("Configuration_TDSI_DeviceManagement", resourceCulture);
            }
        }
        
        public static string Configuration_TDSI_EventGroup {
            get {
                return ResourceManager.GetString("Configuration_TDSI_EventGroup", resourceCulture);
            }
        }
        
        public static string Configuration_TDSI_EventGroups {
            get {
                return ResourceManager.GetString("Configuration_TDSI_EventGroups", resourceCulture);
            }
        }
        
        public static string Configuration_TDSI_ExportDelimiter {
            get {
                return ResourceManager.GetString("Configuration_TDSI_ExportDelimiter", resourceCulture);
            }
        }
        
        public static string Configuration_TDSI_ExportDirectory {
            get {
                return ResourceManager.GetString("Configuration_TDSI_ExportDirectory", resourceCulture);
            }
        }
    }
}
