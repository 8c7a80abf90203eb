/*
 * Internal string constants naming camera and device management requests. Being const, each value
 * is inlined wherever it is used. The string values are the request names, not the constant names,
 * and they can differ from them: COUNT_LIVEUSAGE holds CountLoggingOfCameraLiveUsage.
 */
namespace SolneDor.DataAccess
{
    internal static class CameraManagementRequestNames
    {
        internal const string COUNT_LIVEUSAGE = "CountLoggingOfCameraLiveUsage";
        internal const string GET_LIVEUSAGE = "GetLoggingOfCameraLiveUsage";
        internal const string CHECK_DEVICE_INFOS = "CheckDeviceInfos";
        internal const string CHANGE_DEVICE_PASSWORD = "ChangeDevicePassword";
        internal const string IS_FIRMWARE_AVAILABLE = "IsFirmwareAvailable";
        internal const string DELETE_FIRMWARE = "DeleteFirmware";
        internal const string SEND_FIRMWARE = "SendFirmware";
        internal const string UPGRADE_DEVICE_FIRMWARE = "UpgradeDeviceFirmware";
        internal const string GET_CAMERA_RECORDING_STATISTICS = "GetCameraRecordingStatistics";
    }
}
