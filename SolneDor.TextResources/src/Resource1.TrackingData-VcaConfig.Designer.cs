#pragma warning disable 1591

namespace SolneDor.TextResources
{
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    public partial class Resource1 
    {
        public static string TrackingDataMenuItem => ResourceManager.GetString("TrackingDataMenuItem", resourceCulture);

        public static string TrackingDataShow => ResourceManager.GetString("TrackingDataShow", resourceCulture);

        public static string TrackingDataShowAlways => ResourceManager.GetString("TrackingDataShowAlways", resourceCulture);

        public static string TrackingDataShowClassification => ResourceManager.GetString("TrackingDataShowClassification", resourceCulture);

        public static string TrackingDataShowCounts => ResourceManager.GetString("TrackingDataShowCounts", resourceCulture);

        public static string TrackingDataShowPath => ResourceManager.GetString("TrackingDataShowPath", resourceCulture);

        public static string TrackingDataShowRules => ResourceManager.GetString("TrackingDataShowRules", resourceCulture);

        public static string TranscodingEngine_Port_Range_Error => ResourceManager.GetString("TranscodingEngine_Port_Range_Error", resourceCulture);

        public static string TranscodingEngineConfigPage_Assigned_DM_Server_Colon => ResourceManager.GetString("TranscodingEngineConfigPage_Assigned_DM_Server_Colon", resourceCulture);

        public static string TranscodingEngineConfigPage_Canel_Colon => ResourceManager.GetString("TranscodingEngineConfigPage_Canel_Colon", resourceCulture);

        public static string TranscodingEngineConfigPage_Common_Colon => ResourceManager.GetString("TranscodingEngineConfigPage_Common_Colon", resourceCulture);

        public static string TranscodingEngineConfigPage_HighestRTSP_port_Colon => ResourceManager.GetString("TranscodingEngineConfigPage_HighestRTSP_port_Colon", resourceCulture);

        public static string TranscodingEngineConfigPage_LowesRTSP_port_Colon => ResourceManager.GetString("TranscodingEngineConfigPage_LowesRTSP_port_Colon", resourceCulture);

        public static string TranscodingEngineConfigPage_MaxNumberCanel => ResourceManager.GetString("TranscodingEngineConfigPage_MaxNumberCanel", resourceCulture);

        public static string TranscodingEngineConfigPage_Name_Colon => ResourceManager.GetString("TranscodingEngineConfigPage_Name_Colon", resourceCulture);

        public static string TranscodingEngineConfigPage_Server_Colon => ResourceManager.GetString("TranscodingEngineConfigPage_Server_Colon", resourceCulture);

        public static string TranscodingGateway_PortRangeError => ResourceManager.GetString("TranscodingGateway_PortRangeError", resourceCulture);

        public static string TransferClick2TrackHistory => ResourceManager.GetString("TransferClick2TrackHistory", resourceCulture);

        public static string TreeNodeCollapseAll => ResourceManager.GetString("TreeNodeCollapseAll", resourceCulture);

        public static string TreeNodeExpandAll => ResourceManager.GetString("TreeNodeExpandAll", resourceCulture);

        public static string TreeView_Labels_Colon => ResourceManager.GetString("TreeView_Labels_Colon", resourceCulture);

        public static string TreeView_Search_Colon => ResourceManager.GetString("TreeView_Search_Colon", resourceCulture);

        public static string TreeViewConnectionLost => ResourceManager.GetString("TreeViewConnectionLost", resourceCulture);

        public static string TryReconnectFromUser => ResourceManager.GetString("TryReconnectFromUser", resourceCulture);

        public static string Tuesday => ResourceManager.GetString("Tuesday", resourceCulture);

        public static string Tuesday_Short => ResourceManager.GetString("Tuesday_Short", resourceCulture);

        public static string Type => ResourceManager.GetString("Type", resourceCulture);

        public static string TypeWithColon => ResourceManager.GetString("TypeWithColon", resourceCulture);

        public static string UnavailableSince => ResourceManager.GetString("UnavailableSince", resourceCulture);

        public static string Unit_MegaByte_Colon => ResourceManager.GetString("Unit_MegaByte_Colon", resourceCulture);

        public static string UniversalDataExport_ErrorMessage => ResourceManager.GetString("UniversalDataExport_ErrorMessage", resourceCulture);

        public static string UniversalDataExport_OutputMessage => ResourceManager.GetString("UniversalDataExport_OutputMessage", resourceCulture);

        public static string Unknown => ResourceManager.GetString("Unknown", resourceCulture);

        public static string UnknownUser => ResourceManager.GetString("UnknownUser", resourceCulture);

        public static string Unlimited => ResourceManager.GetString("Unlimited", resourceCulture);

        public static string Unsaved_Changes => ResourceManager.GetString("Unsaved_Changes", resourceCulture);

        public static string UploadLicenseButton => ResourceManager.GetString("UploadLicenseButton", resourceCulture);

        public static string UploadLicenseMessage => ResourceManager.GetString("UploadLicenseMessage", resourceCulture);

        public static string UploadLicenseTitle => ResourceManager.GetString("UploadLicenseTitle", resourceCulture);

        public static string UrlWithColon => ResourceManager.GetString("UrlWithColon", resourceCulture);

        public static string UseDisplayAgent_TCP_Port => ResourceManager.GetString("UseDisplayAgent_TCP_Port", resourceCulture);

        public static string UseHTTPS => ResourceManager.GetString("UseHTTPS", resourceCulture);

        public static string UseLocalCredentialsForAllInstallations => ResourceManager.GetString("UseLocalCredentialsForAllInstallations", resourceCulture);

        public static string UseNatMapping => ResourceManager.GetString("UseNatMapping", resourceCulture);

        public static string UseOnePortForWebclient => ResourceManager.GetString("UseOnePortForWebclient", resourceCulture);

        public static string UseOnePortForWebclientWarning => ResourceManager.GetString("UseOnePortForWebclientWarning", resourceCulture);

        public static string User => ResourceManager.GetString("User", resourceCulture);

        public static string User_Config_Archive_Comment => ResourceManager.GetString("User_Config_Archive_Comment", resourceCulture);

        public static string User_Exists => ResourceManager.GetString("User_Exists", resourceCulture);

        public static string User_Not_Exists => ResourceManager.GetString("User_Not_Exists", resourceCulture);

        public static string UserComment_Accepted => ResourceManager.GetString("UserComment_Accepted", resourceCulture);

        public static string UserComment_Deferred => ResourceManager.GetString("UserComment_Deferred", resourceCulture);

        public static string UserComment_Rejected => ResourceManager.GetString("UserComment_Rejected", resourceCulture);

        public static string UserComments_Caption => ResourceManager.GetString("UserComments_Caption", resourceCulture);

        public static string UserComments_Header_Action => ResourceManager.GetString("UserComments_Header_Action", resourceCulture);

        public static string UserComments_Header_Comment => ResourceManager.GetString("UserComments_Header_Comment", resourceCulture);

        public static string UserComments_Header_Time => ResourceManager.GetString("UserComments_Header_Time", resourceCulture);

        public static string UserComments_Header_User => ResourceManager.GetString("UserComments_Header_User", resourceCulture);

        public static string UserGroups_Rights_Page_Secure_Password => ResourceManager.GetString("UserGroups_Rights_Page_Secure_Password", resourceCulture);

        public static string UserManual_Directory => ResourceManager.GetString("UserManual_Directory", resourceCulture);

        public static string UserManual_Glossary => ResourceManager.GetString("UserManual_Glossary", resourceCulture);

        public static string UserManual_Index => ResourceManager.GetString("UserManual_Index", resourceCulture);

        public static string UserManual_Search_Colon => ResourceManager.GetString("UserManual_Search_Colon", resourceCulture);

        public static string UserQueryPanel_ShowUserEvents => ResourceManager.GetString("UserQueryPanel_ShowUserEvents", resourceCulture);

        public static string UserQueryPanel_User => ResourceManager.GetString("UserQueryPanel_User", resourceCulture);

        public static string UserWithColon => ResourceManager.GetString("UserWithColon", resourceCulture);

        public static string VA_Configuration_Changes_Warning => ResourceManager.GetString("VA_Configuration_Changes_Warning", resourceCulture);

        public static string ValidateDeviceSettings => ResourceManager.GetString("ValidateDeviceSettings", resourceCulture);

        public static string ValidHostnames => ResourceManager.GetString("ValidHostnames", resourceCulture);

        public static string ValidHostnamesToolTip => ResourceManager.GetString("ValidHostnamesToolTip", resourceCulture);

        public static string VaRuleFilterInvalid => ResourceManager.GetString("VaRuleFilterInvalid", resourceCulture);

        public static string VaVideoAvailableMessageBody => ResourceManager.GetString("VaVideoAvailableMessageBody", resourceCulture);

        public static string VaVideoAvailableMessageSubject => ResourceManager.GetString("VaVideoAvailableMessageSubject", resourceCulture);

        public static string VaVideoLossMessageBody => ResourceManager.GetString("VaVideoLossMessageBody", resourceCulture);

        public static string VaVideoLossMessageSubject => ResourceManager.GetString("VaVideoLossMessageSubject", resourceCulture);

        public static string Vca_Api_ChannelConfigPage_ExternallyDeletedDesc => ResourceManager.GetString("Vca_Api_ChannelConfigPage_ExternallyDeletedDesc", resourceCulture);

        public static string Vca_Api_ChannelConfigPage_ExternallyDeletedMsg => ResourceManager.GetString("Vca_Api_ChannelConfigPage_ExternallyDeletedMsg", resourceCulture);

        public static string Vca_Api_ChannelConfigPage_OpenConfigPage => ResourceManager.GetString("Vca_Api_ChannelConfigPage_OpenConfigPage", resourceCulture);

        public static string Vca_Api_ChannelConfigPage_UseAuthentication => ResourceManager.GetString("Vca_Api_ChannelConfigPage_UseAuthentication", resourceCulture);

        public static string Vca_Api_ChannelConfigPage_UseAuthenticationParametersFromModule => ResourceManager.GetString("Vca_Api_ChannelConfigPage_UseAuthenticationParametersFromModule", resourceCulture);

        public static string Vca_Api_ChannelConfigPage_UseFromCamera => ResourceManager.GetString("Vca_Api_ChannelConfigPage_UseFromCamera", resourceCulture);

        public static string Vca_Api_ModuleConfigPage_ExternalService => ResourceManager.GetString("Vca_Api_ModuleConfigPage_ExternalService", resourceCulture);

        public static string Vca_Api_ModuleConfigPage_UseAuthentication => ResourceManager.GetString("Vca_Api_ModuleConfigPage_UseAuthentication", resourceCulture);

        public static string Vca_Api_ModuleConfigPage_UseExternalService => ResourceManager.GetString("Vca_Api_ModuleConfigPage_UseExternalService", resourceCulture);

        public static string Vca_ClassificationType_NoClassification => ResourceManager.GetString("Vca_ClassificationType_NoClassification", resourceCulture);

        public static string Vca_Config_AddNewRule => ResourceManager.GetString("Vca_Config_AddNewRule", resourceCulture);

        public static string Vca_Config_AddRuleWizard_MaxRulesDesc => ResourceManager.GetString("Vca_Config_AddRuleWizard_MaxRulesDesc", resourceCulture);

        public static string Vca_Config_AddRuleWizard_MaxRulesMsg => ResourceManager.GetString("Vca_Config_AddRuleWizard_MaxRulesMsg", resourceCulture);

        public static string Vca_Config_AddRuleWizard_RuleName => ResourceManager.GetString("Vca_Config_AddRuleWizard_RuleName", resourceCulture);

        public static string Vca_Config_AddRuleWizard_RuleTypes => ResourceManager.GetString("Vca_Config_AddRuleWizard_RuleTypes", resourceCulture);

        public static string Vca_Config_AoiPlaneType_Ground => ResourceManager.GetString("Vca_Config_AoiPlaneType_Ground", resourceCulture);

        public static string Vca_Config_AoiPlaneType_Image => ResourceManager.GetString("Vca_Config_AoiPlaneType_Image", resourceCulture);

        public static string Vca_Config_AoiViewType_Section => ResourceManager.GetString("Vca_Config_AoiViewType_Section", resourceCulture);

        public static string Vca_Config_AoiViewType_WholeFrame => ResourceManager.GetString("Vca_Config_AoiViewType_WholeFrame", resourceCulture);

        public static string Vca_Config_ApiChannel_Module => ResourceManager.GetString("Vca_Config_ApiChannel_Module", resourceCulture);

        public static string Vca_Config_ApiModule_ApiVersion => ResourceManager.GetString("Vca_Config_ApiModule_ApiVersion", resourceCulture);

        public static string Vca_Config_ApiModule_Manufacturer => ResourceManager.GetString("Vca_Config_ApiModule_Manufacturer", resourceCulture);

        public static string Vca_Config_ApiModule_Type => ResourceManager.GetString("Vca_Config_ApiModule_Type", resourceCulture);

        public static string Vca_Config_Calibration => ResourceManager.GetString("Vca_Config_Calibration", resourceCulture);

        public static string Vca_Config_Change_Tripwire_Order => ResourceManager.GetString("Vca_Config_Change_Tripwire_Order", resourceCulture);

        public static string Vca_Config_ChooseArchiveData => ResourceManager.GetString("Vca_Config_ChooseArchiveData", resourceCulture);

        public static string Vca_Config_CommonControl_Cam => ResourceManager.GetString("Vca_Config_CommonControl_Cam", resourceCulture);

        public static string Vca_Config_CommonControl_ChannelStatus => ResourceManager.GetString("Vca_Config_CommonControl_ChannelStatus", resourceCulture);

        public static string Vca_Config_CommonControl_ClassificationType => ResourceManager.GetString("Vca_Config_CommonControl_ClassificationType", resourceCulture);

        public static string Vca_Config_CommonControl_FrameRateForAnalysis => ResourceManager.GetString("Vca_Config_CommonControl_FrameRateForAnalysis", resourceCulture);

        public static string Vca_Config_CommonControl_State => ResourceManager.GetString("Vca_Config_CommonControl_State", resourceCulture);

        public static string Vca_Config_CommonControl_VcaModule => ResourceManager.GetString("Vca_Config_CommonControl_VcaModule", resourceCulture);

        public static string Vca_Config_Counting_OccupancyMode_AtLeast => ResourceManager.GetString("Vca_Config_Counting_OccupancyMode_AtLeast", resourceCulture);

        public static string Vca_Config_Counting_OccupancyMode_Exactly => ResourceManager.GetString("Vca_Config_Counting_OccupancyMode_Exactly", resourceCulture);

        public static string Vca_Config_Counting_OccupancyMode_NotMoreThan => ResourceManager.GetString("Vca_Config_Counting_OccupancyMode_NotMoreThan", resourceCulture);

        public static string Vca_Config_Counting_OccupancyTime_Any => ResourceManager.GetString("Vca_Config_Counting_OccupancyTime_Any", resourceCulture);

        public static string Vca_Config_Counting_OccupancyTime_Seconds => ResourceManager.GetString("Vca_Config_Counting_OccupancyTime_Seconds", resourceCulture);

        public static string Vca_Config_Delete => ResourceManager.GetString("Vca_Config_Delete", resourceCulture);

        public static string Vca_Config_DeleteAll => ResourceManager.GetString("Vca_Config_DeleteAll", resourceCulture);

        public static string Vca_Config_Edit => ResourceManager.GetString("Vca_Config_Edit", resourceCulture);

        public static string Vca_Config_ErrorInFrameRate => ResourceManager.GetString("Vca_Config_ErrorInFrameRate", resourceCulture);

        public static string Vca_Config_ErrorInGenericParameters => ResourceManager.GetString("Vca_Config_ErrorInGenericParameters", resourceCulture);

        public static string Vca_Config_ErrorInName => ResourceManager.GetString("Vca_Config_ErrorInName", resourceCulture);

        public static string Vca_Config_Expert_AdditionalParameters => ResourceManager.GetString("Vca_Config_Expert_AdditionalParameters", resourceCulture);

        public static string Vca_Config_Expert_DeleteImagesAfterNdays => ResourceManager.GetString("Vca_Config_Expert_DeleteImagesAfterNdays", resourceCulture);

        public static string Vca_Config_Expert_ExportImagesOnAlarm => ResourceManager.GetString("Vca_Config_Expert_ExportImagesOnAlarm", resourceCulture);

        public static string Vca_Config_Expert_ForceNewViewAngle => ResourceManager.GetString("Vca_Config_Expert_ForceNewViewAngle", resourceCulture);

        public static string Vca_Config_Expert_GenericParameters => ResourceManager.GetString("Vca_Config_Expert_GenericParameters", resourceCulture);

        public static string Vca_Config_Expert_LearnNewViewAngles => ResourceManager.GetString("Vca_Config_Expert_LearnNewViewAngles", resourceCulture);

        public static string Vca_Config_Expertmode => ResourceManager.GetString("Vca_Config_Expertmode", resourceCulture);

        public static string Vca_Config_MissingCalibrationDataMsg => ResourceManager.GetString("Vca_Config_MissingCalibrationDataMsg", resourceCulture);

        public static string Vca_Config_MissingCalibrationDataWithForceViewOrLearnNewViewAngleMsg => ResourceManager.GetString("Vca_Config_MissingCalibrationDataWithForceViewOrLearnNewViewAngleMsg", resourceCulture);

        public static string Vca_Config_MultiSegmentTW => ResourceManager.GetString("Vca_Config_MultiSegmentTW", resourceCulture);

        public static string Vca_Config_NoSelection => ResourceManager.GetString("Vca_Config_NoSelection", resourceCulture);

        public static string Vca_Config_RestartChannel => ResourceManager.GetString("Vca_Config_RestartChannel", resourceCulture);

        public static string Vca_Config_Rule_AdditionalFilters => ResourceManager.GetString("Vca_Config_Rule_AdditionalFilters", resourceCulture);

        public static string Vca_Config_Rule_AdditionalParameters => ResourceManager.GetString("Vca_Config_Rule_AdditionalParameters", resourceCulture);

        public static string Vca_Config_Rule_AOI_PlaneType => ResourceManager.GetString("Vca_Config_Rule_AOI_PlaneType", resourceCulture);

        public static string Vca_Config_Rule_AOI_ViewType => ResourceManager.GetString("Vca_Config_Rule_AOI_ViewType", resourceCulture);

        public static string Vca_Config_Rule_CountingOnly => ResourceManager.GetString("Vca_Config_Rule_CountingOnly", resourceCulture);

        public static string Vca_Config_Rule_DeleteRule => ResourceManager.GetString("Vca_Config_Rule_DeleteRule", resourceCulture);

        public static string Vca_Config_Rule_DeleteRuleMsg => ResourceManager.GetString("Vca_Config_Rule_DeleteRuleMsg", resourceCulture);

        public static string Vca_Config_Rule_DisplayActualCount => ResourceManager.GetString("Vca_Config_Rule_DisplayActualCount", resourceCulture);

        public static string Vca_Config_Rule_DisplayActualCount_All => ResourceManager.GetString("Vca_Config_Rule_DisplayActualCount_All", resourceCulture);

        public static string Vca_Config_Rule_DisplayActualCount_Daily => ResourceManager.GetString("Vca_Config_Rule_DisplayActualCount_Daily", resourceCulture);

        public static string Vca_Config_Rule_DisplayActualCount_Hourly => ResourceManager.GetString("Vca_Config_Rule_DisplayActualCount_Hourly", resourceCulture);

        public static string Vca_Config_Rule_DisplayActualCount_Monthly => ResourceManager.GetString("Vca_Config_Rule_DisplayActualCount_Monthly", resourceCulture);

        public static string Vca_Config_Rule_DisplayActualCount_Type => ResourceManager.GetString("Vca_Config_Rule_DisplayActualCount_Type", resourceCulture);

        public static string Vca_Config_Rule_DisplayActualCount_Weekly => ResourceManager.GetString("Vca_Config_Rule_DisplayActualCount_Weekly", resourceCulture);

        public static string Vca_Config_Rule_DisplayActualCount_Yearly => ResourceManager.GetString("Vca_Config_Rule_DisplayActualCount_Yearly", resourceCulture);

        public static string Vca_Config_Rule_Duration => ResourceManager.GetString("Vca_Config_Rule_Duration", resourceCulture);

        public static string Vca_Config_Rule_DwellTime => ResourceManager.GetString("Vca_Config_Rule_DwellTime", resourceCulture);

        public static string Vca_Config_Rule_FilterForMaximumSize => ResourceManager.GetString("Vca_Config_Rule_FilterForMaximumSize", resourceCulture);

        public static string Vca_Config_Rule_FilterForMinimumSize => ResourceManager.GetString("Vca_Config_Rule_FilterForMinimumSize", resourceCulture);

        public static string Vca_Config_Rule_FireOn => ResourceManager.GetString("Vca_Config_Rule_FireOn", resourceCulture);

        public static string Vca_Config_Rule_FirstDirection => ResourceManager.GetString("Vca_Config_Rule_FirstDirection", resourceCulture);

        public static string Vca_Config_Rule_LeftBehindAfterNseconds => ResourceManager.GetString("Vca_Config_Rule_LeftBehindAfterNseconds", resourceCulture);

        public static string Vca_Config_Rule_LoiteringAfterNseconds => ResourceManager.GetString("Vca_Config_Rule_LoiteringAfterNseconds", resourceCulture);

        public static string Vca_Config_Rule_LoiteringTime => ResourceManager.GetString("Vca_Config_Rule_LoiteringTime", resourceCulture);

        public static string Vca_Config_Rule_MaximumSizeChange => ResourceManager.GetString("Vca_Config_Rule_MaximumSizeChange", resourceCulture);

        public static string Vca_Config_Rule_NumberOfPeople => ResourceManager.GetString("Vca_Config_Rule_NumberOfPeople", resourceCulture);

        public static string Vca_Config_Rule_Occupancy => ResourceManager.GetString("Vca_Config_Rule_Occupancy", resourceCulture);

        public static string Vca_Config_Rule_Order => ResourceManager.GetString("Vca_Config_Rule_Order", resourceCulture);

        public static string Vca_Config_Rule_OutputMode => ResourceManager.GetString("Vca_Config_Rule_OutputMode", resourceCulture);

        public static string Vca_Config_Rule_Parameters => ResourceManager.GetString("Vca_Config_Rule_Parameters", resourceCulture);

        public static string Vca_Config_Rule_ResetCounter => ResourceManager.GetString("Vca_Config_Rule_ResetCounter", resourceCulture);

        public static string Vca_Config_Rule_RuleType => ResourceManager.GetString("Vca_Config_Rule_RuleType", resourceCulture);

        public static string Vca_Config_Rule_Salience => ResourceManager.GetString("Vca_Config_Rule_Salience", resourceCulture);

        public static string Vca_Config_Rule_SecondDirection => ResourceManager.GetString("Vca_Config_Rule_SecondDirection", resourceCulture);

        public static string Vca_Config_Rule_TargetAny => ResourceManager.GetString("Vca_Config_Rule_TargetAny", resourceCulture);

        public static string Vca_Config_Rule_TargetAppears => ResourceManager.GetString("Vca_Config_Rule_TargetAppears", resourceCulture);

        public static string Vca_Config_Rule_TargetClassificationType => ResourceManager.GetString("Vca_Config_Rule_TargetClassificationType", resourceCulture);

        public static string Vca_Config_Rule_TargetDisappears => ResourceManager.GetString("Vca_Config_Rule_TargetDisappears", resourceCulture);

        public static string Vca_Config_Rule_TargetEnters => ResourceManager.GetString("Vca_Config_Rule_TargetEnters", resourceCulture);

        public static string Vca_Config_Rule_TargetIsInside => ResourceManager.GetString("Vca_Config_Rule_TargetIsInside", resourceCulture);

        public static string Vca_Config_Rule_TargetIsLeftBehind => ResourceManager.GetString("Vca_Config_Rule_TargetIsLeftBehind", resourceCulture);

        public static string Vca_Config_Rule_TargetIsTakenAway => ResourceManager.GetString("Vca_Config_Rule_TargetIsTakenAway", resourceCulture);

        public static string Vca_Config_Rule_TargetLeaves => ResourceManager.GetString("Vca_Config_Rule_TargetLeaves", resourceCulture);

        public static string Vca_Config_Rule_TargetLoiters => ResourceManager.GetString("Vca_Config_Rule_TargetLoiters", resourceCulture);

        public static string Vca_Config_Rule_TargetPerson => ResourceManager.GetString("Vca_Config_Rule_TargetPerson", resourceCulture);

        public static string Vca_Config_Rule_TargetsizeBackground => ResourceManager.GetString("Vca_Config_Rule_TargetsizeBackground", resourceCulture);

        public static string Vca_Config_Rule_TargetsizeForeground => ResourceManager.GetString("Vca_Config_Rule_TargetsizeForeground", resourceCulture);

        public static string Vca_Config_Rule_TargetUnknown => ResourceManager.GetString("Vca_Config_Rule_TargetUnknown", resourceCulture);

        public static string Vca_Config_Rule_TargetVehicle => ResourceManager.GetString("Vca_Config_Rule_TargetVehicle", resourceCulture);

        public static string Vca_Config_Rule_View => ResourceManager.GetString("Vca_Config_Rule_View", resourceCulture);

        public static string Vca_Config_Rule_Visualize => ResourceManager.GetString("Vca_Config_Rule_Visualize", resourceCulture);

        public static string Vca_Config_ServerBasedMotionDetection_Activated => ResourceManager.GetString("Vca_Config_ServerBasedMotionDetection_Activated", resourceCulture);

        public static string Vca_Config_ServerBasedMotionDetection_DeletRegionMsg => ResourceManager.GetString("Vca_Config_ServerBasedMotionDetection_DeletRegionMsg", resourceCulture);

        public static string Vca_Config_ServerBasedMotionDetection_MaxNumberOfRegionsReachedMsg => ResourceManager.GetString("Vca_Config_ServerBasedMotionDetection_MaxNumberOfRegionsReachedMsg", resourceCulture);

        public static string Vca_Config_ServerBasedMotionDetection_Sensitivity => ResourceManager.GetString("Vca_Config_ServerBasedMotionDetection_Sensitivity", resourceCulture);

        public static string Vca_Config_ServerBasedMotionDetection_StartTest => ResourceManager.GetString("Vca_Config_ServerBasedMotionDetection_StartTest", resourceCulture);
    }
}
#pragma warning restore 1591
