namespace SolneDor.TextResources {
    public partial class Resource1 {
        
        public static string DescriptionInvalidEntry {
            get {
                return ResourceManager.GetString("DescriptionInvalidEntry", resourceCulture);
            }
        }
        
        public static string DescriptionLicensePlateAdded {
            get {
                return ResourceManager.GetString("DescriptionLicensePlateAdded", resourceCulture);
            }
        }
        
        public static string DescriptionLicensePlateConfigured {
            get {
                return ResourceManager.GetString("DescriptionLicensePlateConfigured", resourceCulture);
            }
        }
        
        public static string DescriptionLicensePlateDeleted {
            get {
                return ResourceManager.GetString("DescriptionLicensePlateDeleted", resourceCulture);
            }
        }
        
        public static string DescriptionLogoff {
            get {
                return ResourceManager.GetString("DescriptionLogoff", resourceCulture);
            }
        }
        
        public static string DescriptionLogon {
            get {
                return ResourceManager.GetString("DescriptionLogon", resourceCulture);
            }
        }
        
        public static string DescriptionLogonFailed {
            get {
                return ResourceManager.GetString("DescriptionLogonFailed", resourceCulture);
            }
        }
        
        public static string DescriptionMDBCannotMountZone {
            get {
                return ResourceManager.GetString("DescriptionMDBCannotMountZone", resourceCulture);
            }
        }
        
        public static string DescriptionMDBCannotStartMDS {
            get {
                return ResourceManager.GetString("DescriptionMDBCannotStartMDS", resourceCulture);
            }
        }
        
        public static string DescriptionMDBEdgeStorageRecordingFetched {
            get {
                return ResourceManager.GetString("DescriptionMDBEdgeStorageRecordingFetched", resourceCulture);
            }
        }
        
        public static string DescriptionMDBNoMoreZoneSpace {
            get {
                return ResourceManager.GetString("DescriptionMDBNoMoreZoneSpace", resourceCulture);
            }
        }
        
        public static string DescriptionMultimediaDatabaseStarted {
            get {
                return ResourceManager.GetString("DescriptionMultimediaDatabaseStarted", resourceCulture);
            }
        }
        
        public static string DescriptionMultimediaDatabaseStopped {
            get {
                return ResourceManager.GetString("DescriptionMultimediaDatabaseStopped", resourceCulture);
            }
        }
        
        public static string DescriptionPatrolControlPoint {
            get {
                return ResourceManager.GetString("DescriptionPatrolControlPoint", resourceCulture);
            }
        }
        
        public static string DescriptionPatrolPaused {
            get {
                return ResourceManager.GetString("DescriptionPatrolPaused", resourceCulture);
            }
        }
        
        public static string DescriptionPatrolStarted {
            get {
                return ResourceManager.GetString("DescriptionPatrolStarted", resourceCulture);
            }
        }
        
        public static string DescriptionPatrolStopped {
            get {
                return ResourceManager.GetString("DescriptionPatrolStopped", resourceCulture);
            }
        }
        
        public static string DescriptionProblemResolved {
            get {
                return ResourceManager.GetString("DescriptionProblemResolved", resourceCulture);
            }
        }
        
        public static string DescriptionRegistrationFailed {
            get {
                return ResourceManager.GetString("DescriptionRegistrationFailed", resourceCulture);
            }
        }
        
        public static string DescriptionREInvalidStatus {
            get {
                return ResourceManager.GetString("DescriptionREInvalidStatus", resourceCulture);
            }
        }
        
        public static string DescriptionRingbuffer {
            get {
                return ResourceManager.GetString("DescriptionRingbuffer", resourceCulture);
            }
        }
        
        public static string DescriptionServerTimeChanged {
            get {
                return ResourceManager.GetString("DescriptionServerTimeChanged", resourceCulture);
            }
        }
        
        public static string DescriptionServiceStarted {
            get {
                return ResourceManager.GetString("DescriptionServiceStarted", resourceCulture);
            }
        }
        
        public static string DescriptionServiceStopped {
            get {
                return ResourceManager.GetString("DescriptionServiceStopped", resourceCulture);
            }
        }
        
        public static string DescriptionSubCoreServiceUnreachable {
            get {
                return ResourceManager.GetString("DescriptionSubCoreServiceUnreachable", resourceCulture);
            }
        }
        
        public static string DescriptionUnknownCameraAccessCreated {
            get {
                return ResourceManager.GetString("DescriptionUnknownCameraAccessCreated", resourceCulture);
            }
        }
        
        public static string DescriptionUnknownCameraAccessDeleted {
            get {
                return ResourceManager.GetString("DescriptionUnknownCameraAccessDeleted", resourceCulture);
            }
        }
        
        public static string DescriptionUnknownCameraAccessEdited {
            get {
                return ResourceManager.GetString("DescriptionUnknownCameraAccessEdited", resourceCulture);
            }
        }
        
        public static string DescriptionUserCameraAccessCreated {
            get {
                return ResourceManager.GetString("DescriptionUserCameraAccessCreated", resourceCulture);
            }
        }
        
        public static string DescriptionUserCameraAccessDeleted {
            get {
                return ResourceManager.GetString("DescriptionUserCameraAccessDeleted", resourceCulture);
            }
        }
        
        public static string DescriptionUserCameraAccessEdited {
            get {
                return ResourceManager.GetString("DescriptionUserCameraAccessEdited", resourceCulture);
            }
        }
        
        public static string DescriptionUserConfiguredAdd {
            get {
                return ResourceManager.GetString("DescriptionUserConfiguredAdd", resourceCulture);
            }
        }
        
        public static string DescriptionUserConfiguredChange {
            get {
                return ResourceManager.GetString("DescriptionUserConfiguredChange", resourceCulture);
            }
        }
        
        public static string DescriptionUserConfiguredDelete {
            get {
                return ResourceManager.GetString("DescriptionUserConfiguredDelete", resourceCulture);
            }
        }
        
        public static string DescriptionUserDeactivatedAfterTooManyFailedLogonAttempts {
            get {
                return ResourceManager.GetString("DescriptionUserDeactivatedAfterTooManyFailedLogonAttempts", resourceCulture);
            }
        }
        
        public static string DescriptionVaVideoAvailable {
            get {
                return ResourceManager.GetString("DescriptionVaVideoAvailable", resourceCulture);
            }
        }
        
        public static string DescriptionVaVideoLost {
            get {
                return ResourceManager.GetString("DescriptionVaVideoLost", resourceCulture);
            }
        }
        
        public static string DescriptionVideoSourceConfigured {
            get {
                return ResourceManager.GetString("DescriptionVideoSourceConfigured", resourceCulture);
            }
        }
        
        public static string DescriptionVideoSourceDeleted {
            get {
                return ResourceManager.GetString("DescriptionVideoSourceDeleted", resourceCulture);
            }
        }
        
        public static string DetailedAlarmViewAlarmLoop {
            get {
                return ResourceManager.GetString("DetailedAlarmViewAlarmLoop", resourceCulture);
            }
        }
        
        public static string DetailedAlarmViewPreAlarmLoop {
            get {
                return ResourceManager.GetString("DetailedAlarmViewPreAlarmLoop", resourceCulture);
            }
        }
        
        public static string DetailedAlarmViewStillPicture {
            get {
                return ResourceManager.GetString("DetailedAlarmViewStillPicture", resourceCulture);
            }
        }
        
        public static string DeviceFinder_Add {
            get {
                return ResourceManager.GetString("DeviceFinder_Add", resourceCulture);
            }
        }
        
        public static string DeviceFinder_AddAndConfigure {
            get {
                return ResourceManager.GetString("DeviceFinder_AddAndConfigure", resourceCulture);
            }
        }
        
        public static string DeviceFinder_AddWithMulticonfig {
            get {
                return ResourceManager.GetString("DeviceFinder_AddWithMulticonfig", resourceCulture);
            }
        }
        
        public static string DeviceFinder_ColorOfKnownDevicesText {
            get {
                return ResourceManager.GetString("DeviceFinder_ColorOfKnownDevicesText", resourceCulture);
            }
        }
        
        public static string DeviceFinder_ColumnHeader_Address {
            get {
                return ResourceManager.GetString("DeviceFinder_ColumnHeader_Address", resourceCulture);
            }
        }
        
        public static string DeviceFinder_ColumnHeader_Manufacturer {
            get {
                return ResourceManager.GetString("DeviceFinder_ColumnHeader_Manufacturer", resourceCulture);
            }
        }
        
        public static string DeviceFinder_ColumnHeader_ModelName {
            get {
                return ResourceManager.GetString("DeviceFinder_ColumnHeader_ModelName", resourceCulture);
            }
        }
        
        public static string DeviceFinder_ColumnHeader_SerialOrMac {
            get {
                return ResourceManager.GetString("DeviceFinder_ColumnHeader_SerialOrMac", resourceCulture);
            }
        }
        
        public static string DeviceFinder_ColumnHeader_Type {
            get {
                return ResourceManager.GetString("DeviceFinder_ColumnHeader_Type", resourceCulture);
            }
        }
        
        public static string DeviceFinder_Detected {
            get {
                return ResourceManager.GetString("DeviceFinder_Detected", resourceCulture);
            }
        }
        
        public static string DeviceFinder_DeviceManager {
            get {
                return ResourceManager.GetString("DeviceFinder_DeviceManager", resourceCulture);
            }
        }
        
        public static string DeviceFinder_DevicesNotChecked_Msg {
            get {
                return ResourceManager.GetString("DeviceFinder_DevicesNotChecked_Msg", resourceCulture);
            }
        }
        
        public static string DeviceFinder_DevicesNotCheckedCount {
            get {
                return ResourceManager.GetString("DeviceFinder_DevicesNotCheckedCount", resourceCulture);
            }
        }
        
        public static string DeviceFinder_Import {
            get {
                return ResourceManager.GetString("DeviceFinder_Import", resourceCulture);
            }
        }
        
        public static string DeviceFinder_Import_AllFiles {
            get {
                return ResourceManager.GetString("DeviceFinder_Import_AllFiles", resourceCulture);
            }
        }
        
        public static string DeviceFinder_Import_ApplyImportedConfigurationInProgress {
            get {
                return ResourceManager.GetString("DeviceFinder_Import_ApplyImportedConfigurationInProgress", resourceCulture);
            }
        }
        
        public static string DeviceFinder_Import_ConfigurationLoaded {
            get {
                return ResourceManager.GetString("DeviceFinder_Import_ConfigurationLoaded", resourceCulture);
            }
        }
        
        public static string DeviceFinder_Import_ImportMessage {
            get {
                return ResourceManager.GetString("DeviceFinder_Import_ImportMessage", resourceCulture);
            }
        }
        
        public static string DeviceFinder_Import_LoadingConfigurationFailed {
            get {
                return ResourceManager.GetString("DeviceFinder_Import_LoadingConfigurationFailed", resourceCulture);
            }
        }
        
        public static string DeviceFinder_Import_SearchInProgress {
            get {
                return ResourceManager.GetString("DeviceFinder_Import_SearchInProgress", resourceCulture);
            }
        }
        
        public static string DeviceFinder_NumberOfDevicesFoundText {
            get {
                return ResourceManager.GetString("DeviceFinder_NumberOfDevicesFoundText", resourceCulture);
            }
        }
        
        public static string DeviceFinder_Password {
            get {
                return ResourceManager.GetString("DeviceFinder_Password", resourceCulture);
            }
        }
        
        public static string DeviceFinder_SelectAll {
            get {
                return ResourceManager.GetString("DeviceFinder_SelectAll", resourceCulture);
            }
        }
        
        public static string DeviceFinder_StartServices_Msg {
            get {
                return ResourceManager.GetString("DeviceFinder_StartServices_Msg", resourceCulture);
            }
        }
        
        public static string DeviceFinder_Timeout_Tooltip {
            get {
                return ResourceManager.GetString("DeviceFinder_Timeout_Tooltip", resourceCulture);
            }
        }
        
        public static string DeviceFinder_Tooltip_Address {
            get {
                return ResourceManager.GetString("DeviceFinder_Tooltip_Address", resourceCulture);
            }
        }
        
        public static string DeviceFinder_Tooltip_Bonjour_StartServiceTooltip {
            get {
                return ResourceManager.GetString("DeviceFinder_Tooltip_Bonjour_StartServiceTooltip", resourceCulture);
            }
        }
        
        public static string DeviceFinder_Tooltip_BonjourNotAvailable {
            get {
                return ResourceManager.GetString("DeviceFinder_Tooltip_BonjourNotAvailable", resourceCulture);
            }
        }
        
        public static string DeviceFinder_Tooltip_ChooseManufacturer {
            get {
                return ResourceManager.GetString("DeviceFinder_Tooltip_ChooseManufacturer", resourceCulture);
            }
        }
        
        public static string DeviceFinder_Tooltip_ChooseModel {
            get {
                return ResourceManager.GetString("DeviceFinder_Tooltip_ChooseModel", resourceCulture);
            }
        }
        
        public static string DeviceFinder_Tooltip_DM {
            get {
                return ResourceManager.GetString("DeviceFinder_Tooltip_DM", resourceCulture);
            }
        }
        
        public static string DeviceFinder_Tooltip_Expander {
            get {
                return ResourceManager.GetString("DeviceFinder_Tooltip_Expander", resourceCulture);
            }
        }
        
        public static string DeviceFinder_Tooltip_Name {
            get {
                return ResourceManager.GetString("DeviceFinder_Tooltip_Name", resourceCulture);
            }
        }
        
        public static string DeviceFinder_Tooltip_Password {
            get {
                return ResourceManager.GetString("DeviceFinder_Tooltip_Password", resourceCulture);
            }
        }
        
        public static string DeviceFinder_Tooltip_RecordOnMotion {
            get {
                return ResourceManager.GetString("DeviceFinder_Tooltip_RecordOnMotion", resourceCulture);
            }
        }
        
        public static string DeviceFinder_Tooltip_ShowOnlyKnownDevices {
            get {
                return ResourceManager.GetString("DeviceFinder_Tooltip_ShowOnlyKnownDevices", resourceCulture);
            }
        }
        
        public static string DeviceFinder_Tooltip_StartStop {
            get {
                return ResourceManager.GetString("DeviceFinder_Tooltip_StartStop", resourceCulture);
            }
        }
        
        public static string DeviceFinder_Tooltip_ToggleItemGroup {
            get {
                return ResourceManager.GetString("DeviceFinder_Tooltip_ToggleItemGroup", resourceCulture);
            }
        }
        
        public static string DeviceFinder_Tooltip_UPnP_StartServiceTooltip {
            get {
                return ResourceManager.GetString("DeviceFinder_Tooltip_UPnP_StartServiceTooltip", resourceCulture);
            }
        }
        
        public static string DeviceFinder_Tooltip_Username {
            get {
                return ResourceManager.GetString("DeviceFinder_Tooltip_Username", resourceCulture);
            }
        }
        
        public static string DeviceFinder_Username {
            get {
                return ResourceManager.GetString("DeviceFinder_Username", resourceCulture);
            }
        }
        
        public static string DeviceFinderTitle {
            get {
                return ResourceManager.GetString("DeviceFinderTitle", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_ActualTimeRange {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_ActualTimeRange", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_AgeOfOldestTimeStamp {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_AgeOfOldestTimeStamp", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_AmountOfDroppedFrames {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_AmountOfDroppedFrames", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_AmountOfFrames {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_AmountOfFrames", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_AssignedDiskSpaceGB {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_AssignedDiskSpaceGB", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_Bitrate {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_Bitrate", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_Camera {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_Camera", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_CameraFirmware {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_CameraFirmware", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_CameraID {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_CameraID", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_CameraIP {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_CameraIP", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_CameraManufacturer {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_CameraManufacturer", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_CameraModel {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_CameraModel", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_Cameras {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_Cameras", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_Codec {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_Codec", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_CSVExport {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_CSVExport", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_CSVExport_Error {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_CSVExport_Error", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_CSVExport_Error_FileInUse {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_CSVExport_Error_FileInUse", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_CSVExport_SaveDialogFilterDescription {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_CSVExport_SaveDialogFilterDescription", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_DroppedFrames {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_DroppedFrames", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_ExpectedBitrate {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_ExpectedBitrate", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_ExpectedCodec {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_ExpectedCodec", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_ExpectedFramerate {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_ExpectedFramerate", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_ExpectedHeight {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_ExpectedHeight", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_ExpectedVideoBitrate {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_ExpectedVideoBitrate", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_ExpectedVideoFramerate {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_ExpectedVideoFramerate", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_ExpectedWidth {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_ExpectedWidth", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_FirstImage {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_FirstImage", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_Images {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_Images", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_ImageSizeB {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_ImageSizeB", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_LastImage {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_LastImage", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_MaximumDiskSpaceMB {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_MaximumDiskSpaceMB", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_MaximumTimeRange {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_MaximumTimeRange", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_PacketLossRatio {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_PacketLossRatio", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_Path {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_Path", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_Percent {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_Percent", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_PercentageOfTimeUsed {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_PercentageOfTimeUsed", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_PercentTime {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_PercentTime", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_PercentTime_Format {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_PercentTime_Format", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_Recording {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_Recording", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_Recording_Alarm {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_Recording_Alarm", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_Recording_Standard {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_Recording_Standard", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_RecordingLimited {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_RecordingLimited", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_Refresh {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_Refresh", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_SelectedTimeRange {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_SelectedTimeRange", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_Sequences {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_Sequences", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_Server {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_Server", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_SizeInGigabyte {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_SizeInGigabyte", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_Status {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_Status", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_Status_False {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_Status_False", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_Status_True {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_Status_True", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_StatusOfRecording {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_StatusOfRecording", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_Summary {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_Summary", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_TimeRange {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_TimeRange", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_TimeRange_Never {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_TimeRange_Never", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_TimeRange_OneDay {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_TimeRange_OneDay", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_TimeRange_OneHour {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_TimeRange_OneHour", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_TimeRange_OneWeek {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_TimeRange_OneWeek", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_Title {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_Title", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_UsedDiskSpaceGB {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_UsedDiskSpaceGB", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_UsedDiskSpaceMB {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_UsedDiskSpaceMB", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_UsedDiskSpacePercentage {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_UsedDiskSpacePercentage", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_VideoBitrate {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_VideoBitrate", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_VideoFramerate {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_VideoFramerate", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_Writable {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_Writable", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_Writable_False {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_Writable_False", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_Writable_True {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_Writable_True", resourceCulture);
            }
        }
        
        public static string DeviceManagementInformation_Zones {
            get {
                return ResourceManager.GetString("DeviceManagementInformation_Zones", resourceCulture);
            }
        }
        
        public static string DeviceManagmentInformation_CameraManufacturer {
            get {
                return ResourceManager.GetString("DeviceManagmentInformation_CameraManufacturer", resourceCulture);
            }
        }
        
        public static string DigitalIOActivated {
            get {
                return ResourceManager.GetString("DigitalIOActivated", resourceCulture);
            }
        }
        
        public static string DigitalIODeadtime {
            get {
                return ResourceManager.GetString("DigitalIODeadtime", resourceCulture);
            }
        }
        
        public static string DigitalIOHoldTime {
            get {
                return ResourceManager.GetString("DigitalIOHoldTime", resourceCulture);
            }
        }
        
        public static string DigitalIOIconForClosed {
            get {
                return ResourceManager.GetString("DigitalIOIconForClosed", resourceCulture);
            }
        }
        
        public static string DigitalIOIconForOpened {
            get {
                return ResourceManager.GetString("DigitalIOIconForOpened", resourceCulture);
            }
        }
        
        public static string DigitalIOInput {
            get {
                return ResourceManager.GetString("DigitalIOInput", resourceCulture);
            }
        }
        
        public static string DigitalIONameForClose {
            get {
                return ResourceManager.GetString("DigitalIONameForClose", resourceCulture);
            }
        }
        
        public static string DigitalIONameForClosed {
            get {
                return ResourceManager.GetString("DigitalIONameForClosed", resourceCulture);
            }
        }
        
        public static string DigitalIONameForOpen {
            get {
                return ResourceManager.GetString("DigitalIONameForOpen", resourceCulture);
            }
        }
        
        public static string DigitalIONameForOpened {
            get {
                return ResourceManager.GetString("DigitalIONameForOpened", resourceCulture);
            }
        }
        
        public static string DigitalIOOutput {
            get {
                return ResourceManager.GetString("DigitalIOOutput", resourceCulture);
            }
        }
        
        public static string Directory {
            get {
                return ResourceManager.GetString("Directory", resourceCulture);
            }
        }
        
        public static string DisconnectedWindowTitle {
            get {
                return ResourceManager.GetString("DisconnectedWindowTitle", resourceCulture);
            }
        }
        
        public static string DisconnectMessage {
            get {
                return ResourceManager.GetString("DisconnectMessage", resourceCulture);
            }
        }
        
        public static string DisplayAgentMode {
            get {
                return ResourceManager.GetString("DisplayAgentMode", resourceCulture);
            }
        }
        
        public static string DisplayAgentPrefixWithColon {
            get {
                return ResourceManager.GetString("DisplayAgentPrefixWithColon", resourceCulture);
            }
        }
        
        public static string DisplayAgentTcpPortWarning {
            get {
                return ResourceManager.GetString("DisplayAgentTcpPortWarning", resourceCulture);
            }
        }
        
        public static string DisplayConfigDialog_MediumTileThreshold {
            get {
                return ResourceManager.GetString("DisplayConfigDialog_MediumTileThreshold", resourceCulture);
            }
        }
        
        public static string DisplayConfigDialog_SmallTileThreshold {
            get {
                return ResourceManager.GetString("DisplayConfigDialog_SmallTileThreshold", resourceCulture);
            }
        }
        
        public static string DisplayConfigDialog_TileSizeThreshold {
            get {
                return ResourceManager.GetString("DisplayConfigDialog_TileSizeThreshold", resourceCulture);
            }
        }
        
        public static string DisplayServerIPMultiInstallationLogin {
            get {
                return ResourceManager.GetString("DisplayServerIPMultiInstallationLogin", resourceCulture);
            }
        }
        
        public static string DisplayServerIPNotConnected {
            get {
                return ResourceManager.GetString("DisplayServerIPNotConnected", resourceCulture);
            }
        }
        
        public static string DisplayUserNameMultiInstallationLogin {
            get {
                return ResourceManager.GetString("DisplayUserNameMultiInstallationLogin", resourceCulture);
            }
        }
        
        public static string DisplayUserNameNotConnected {
            get {
                return ResourceManager.GetString("DisplayUserNameNotConnected", resourceCulture);
            }
        }
        
        public static string Do_not_close_during_operation {
            get {
                return ResourceManager.GetString("Do_not_close_during_operation", resourceCulture);
            }
        }
        
        public static string EdgeStorageHint {
            get {
                return ResourceManager.GetString("EdgeStorageHint", resourceCulture);
            }
        }
        
        public static string EdgeStorageName {
            get {
                return ResourceManager.GetString("EdgeStorageName", resourceCulture);
            }
        }
        
        public static string EdgeStorageSyncTime {
            get {
                return ResourceManager.GetString("EdgeStorageSyncTime", resourceCulture);
            }
        }
        
        public static string EdgeStorageSyncTrack {
            get {
                return ResourceManager.GetString("EdgeStorageSyncTrack", resourceCulture);
            }
        }
        
        public static string EdgeStorageType {
            get {
                return ResourceManager.GetString("EdgeStorageType", resourceCulture);
            }
        }
        
        public static string Edit_Zone {
            get {
                return ResourceManager.GetString("Edit_Zone", resourceCulture);
            }
        }
        
        public static string EditRestrictionSrpcError {
            get {
                return ResourceManager.GetString("EditRestrictionSrpcError", resourceCulture);
            }
        }
        
        public static string EditSharingSrpcError {
            get {
                return ResourceManager.GetString("EditSharingSrpcError", resourceCulture);
            }
        }
        
        public static string EditUserDefinedGridLayerNberError {
            get {
                return ResourceManager.GetString("EditUserDefinedGridLayerNberError", resourceCulture);
            }
        }
    }
}
