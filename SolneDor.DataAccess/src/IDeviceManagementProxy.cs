/*
 * Proxy contract for device administration: counting and listing live camera usage, checking
 * device information, recording statistics, device passwords and firmware files. It has a settable
 * ID beside Init from IProxy, and every call takes a VmsTimeout.
 */
using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    public interface IDeviceManagementProxy : IProxy
    {
        long ID { get; set; }

        #region LiveUsage

        /// <summary>
        /// Count and Get take the same filters: camera IDs, user IDs and directory user names
        /// within minTime and maxTime. Count returns only a number.
        /// </summary>
        MethodResult<long> CountLiveCameraUsage(IEnumerable<long> cameraIDs, IEnumerable<long> userIDs, IEnumerable<string> activeDirectoryUserNames, long minTime, long maxTime, VmsTimeout timeout);

        MethodResult<IEnumerable<CameraUsageInfo>> GetLiveCameraUsage(IEnumerable<long> cameraIDs, IEnumerable<long> userIDs, IEnumerable<string> activeDirectoryUserNames, long minTime, long maxTime, VmsTimeout timeout);

        #endregion

        #region Device Management

        /// <summary>
        /// The result wraps an Error, so an outer and an inner error can each be set.
        /// </summary>
        MethodResult<Error> CheckDeviceInfos(EntityType entityType, string host, int port, bool useAuthorisation, string user, string pass, VmsTimeout timeout);

        MethodResult<CameraRecordingStatistic> GetCameraRecordingStatistics(long timeSpan, VmsTimeout timeout);

        #endregion

        #region ChangeDevicePassword

        Error ChangeDevicePassword(long id, string newPassword, VmsTimeout timeout);

        #endregion

        #region Firmware

        /// <summary>
        /// Firmware is addressed by file name. SendFirmware carries the bytes, and
        /// UpgradeDeviceFirmware also names a device ID.
        /// </summary>
        MethodResult<bool> IsFirmwareAvailable(string filename, VmsTimeout timeout);

        Error DeleteFirmware(string filename, VmsTimeout timeout);

        Error SendFirmware(string filename, byte[] firmwareData, VmsTimeout timeout);

        Error UpgradeDeviceFirmware(long id, string filename, VmsTimeout timeout);

        #endregion
    }
}
