using System;
using System.Collections;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.DataAccess;

namespace SolneDor.BusinessLogic
{
    using SolneDor.BusinessLogic.HeavyweightEntities;

    /// <summary>
    /// Agent to customize device management behaviour
    /// </summary>
    public interface DeviceManagementAgent
    {
        /// <summary>
        /// ID of the installation
        /// </summary>
        Guid InstallationID{get;}

        /// <summary>
        /// ID of the VS
        /// </summary>
        long EntityID { get; }

        /// <summary>
        /// Name of the VS
        /// </summary>
        string EntityName { get; }

        #region Methods for device management usage The work over
        /// <summary>
        /// Checks if camera devices were changed and returns infos on it
        /// </summary>
        /// <param name="cameraConfiguration">The VideoServerEntity with the camera infos in it.</param>
        /// <returns>empty if no errors occur, returns else a string with removed, changed and new cameras.</returns>
        MethodResult<Error> CheckDeviceInfos(VideoServerEntity cameraConfiguration);

        /// <summary>
        /// Gets the usage information of live cameras
        /// </summary>
        /// <param name="cameraIDs">Camera IDs in question. May be empty or null, which indicates the look up of all camera IDs.</param>
        /// <param name="userIDs">User IDs in question. May be empty or null, which indicates the look up of all users.</param>
        /// <param name="userNames">User Active Directory names in question. May be empty or null, which indicates the look up of all users.</param>
        /// <param name="startTime">Time to start evaluation range. May be null if no start time is set. Format: UTC UnixTime</param>
        /// <param name="endTime">Time to end evaluation range. May be null if no end time is set. Format UTC UnixTime</param>
        /// <returns>Error code</returns>
        MethodResult<System.Collections.Generic.IEnumerable<CameraUsageInfo>> GetLiveCameraUsage(System.Collections.Generic.IEnumerable<long> cameraIDs, System.Collections.Generic.IEnumerable<long> userIDs, System.Collections.Generic.IEnumerable<String> activeDirectoryUserNames, long minTime, long maxTime);

        /// <summary>
        /// Gets the usage information of live cameras
        /// </summary>
        /// <param name="cameraIDs">Camera IDs in question. May be empty or null, which indicates the look up of all camera IDs.</param>
        /// <param name="userIDs">User IDs in question. May be empty or null, which indicates the look up of all users.</param>
        /// <param name="userNames">User Active Directory names in question. May be empty or null, which indicates the look up of all users.</param>
        /// <param name="startTime">Time to start evaluation range. May be null if no start time is set. Format: UTC UnixTime</param>
        /// <param name="endTime">Time to end evaluation range. May be null if no end time is set. Format UTC UnixTime</param>
        /// <param name="timeout">specified the timeout. Default is Short.</param>
        /// <returns>Error code</returns>
        MethodResult<System.Collections.Generic.IEnumerable<CameraUsageInfo>> GetLiveCameraUsage(System.Collections.Generic.IEnumerable<long> cameraIDs, System.Collections.Generic.IEnumerable<long> userIDs, System.Collections.Generic.IEnumerable<String> activeDirectoryUserNames, long minTime, long maxTime, VmsTimeout timeout);

        /// <summary>
        /// Gets the usage information of live cameras
        /// </summary>
        /// <param name="cameraIDs">Camera IDs in question. May be empty or null, which indicates the look up of all camera IDs.</param>
        /// <param name="userIDs">User IDs in question. May be empty or null, which indicates the look up of all users.</param>
        /// <param name="userNames">User Active Directory names in question. May be empty or null, which indicates the look up of all users.</param>
        /// <param name="startTime">Time to start evaluation range. May be null if no start time is set. Format: UTC UnixTime</param>
        /// <param name="endTime">Time to end evaluation range. May be null if no end time is set. Format UTC UnixTime</param>
        /// <param name="timeout">specified the timeout. Default is Short.</param>
        /// <returns>the number of entries</returns>
        MethodResult<long> CountLiveCameraUsage(System.Collections.Generic.IEnumerable<long> cameraIDs, System.Collections.Generic.IEnumerable<long> userIDs, System.Collections.Generic.IEnumerable<String> activeDirectoryUserNames, long minTime, long maxTime, VmsTimeout timeout);

        /// <summary>
        /// Gets the usage information of live cameras
        /// </summary>
        /// <param name="cameraIDs">Camera IDs in question. May be empty or null, which indicates the look up of all camera IDs.</param>
        /// <param name="userIDs">User IDs in question. May be empty or null, which indicates the look up of all users.</param>
        /// <param name="userNames">User Active Directory names in question. May be empty or null, which indicates the look up of all users.</param>
        /// <param name="startTime">Time to start evaluation range. May be null if no start time is set. Format: UTC UnixTime</param>
        /// <param name="endTime">Time to end evaluation range. May be null if no end time is set. Format UTC UnixTime</param>
        /// <returns>the number of entries</returns>
        MethodResult<long> CountLiveCameraUsage(System.Collections.Generic.IEnumerable<long> cameraIDs, System.Collections.Generic.IEnumerable<long> userIDs, System.Collections.Generic.IEnumerable<String> activeDirectoryUserNames, long minTime, long maxTime);

        /// <summary>
        /// Gets usage statistics for all cameras connected to this video server. The time interval
        /// that is taken into account is the time given using timeSpan. The computation starts
        /// at the most recent point in time.
        /// </summary>
        /// <param name="timeSpan">Time interval for which statistics should be computed.</param>
        /// <param name="timeout">specified the timeout. Default is Short.</param>
        /// <returns>array of camera recording statistics. the indices of the array coincide with those
        /// of the camera IDs.</returns>
        MethodResult<SolneDor.DataAccess.CameraRecordingStatistic> GetCameraRecordingStatistic(long timeSpan, VmsTimeout timeout);
        #endregion
    }
}
