using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    /// <summary>
    /// Every call takes a VmsTimeout and reports its result through MethodResult, so callers check
    /// the returned result rather than expect exceptions for a failed call.
    /// </summary>
    public interface DeviceManagementProxy : IProxy
    {
        /// <summary>
        /// Unlike the other members, this identifier is settable, so its value can change after the
        /// proxy has been handed out.
        /// </summary>
        long ID
        {
            get;
            set;
        }

        /// <summary>
        /// Get the number of cameras currently using a user
        /// </summary>
        /// <param name="cameraIDs"></param>
        /// <param name="userIDs"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        MethodResult<long> CountLiveCameraUsage(IEnumerable<long> cameraIDs, IEnumerable<long> userIDs, IEnumerable<string> activeDirectoryUserNames, long minTime, long maxTime, VmsTimeout timeout);

        /// <summary>
        /// Get a list of cameras currently using a user along with the or users causing the load.
        /// </summary>
        /// <param name="cameraIDs"></param>
        /// <param name="userIDs"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        MethodResult<IEnumerable<CameraUsageInfo>> GetLiveCameraUsage(IEnumerable<long> cameraIDs, IEnumerable<long> userIDs, IEnumerable<string> activeDirectoryUserNames, long minTime, long maxTime, VmsTimeout timeout);

        /// <summary>
        /// Check port and host accessibility for cameras or videoservers
        /// </summary>
        /// <param name="entityType">Camera or VideoServer</param>
        /// <param name="host">Host Address</param>
        /// <param name="port">Port</param>
        /// <param name="user">User name for login</param>
        /// <param name="pass">Password for login</param>
        /// <param name="timeout">Timeout long operation</param>
        /// <returns>Error SUCCESS - all ok else fail</returns>
        MethodResult<Error> CheckDeviceInfos(EntityType entityType, string host, int port, bool useAuthorisation, string user, string pass, VmsTimeout timeout);

        /// <summary>
        /// Get the recorded hours per camera in the latest time span
        /// </summary>
        /// <param name="timeSpan">The time span in milliseconds, the replay duration will be checked in</param>
        /// <param name="timeout">Timeout that must not be exceeded</param>
        /// <returns></returns>
        MethodResult<CameraRecordingStatistic> GetCameraRecordingStatistics(long timeSpan, VmsTimeout timeout);
    }
}
