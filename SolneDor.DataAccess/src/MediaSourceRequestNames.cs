using System.Linq;

namespace SolneDor.DataAccess
{
    /// <summary>
    /// Request names which media source.
    /// </summary>
    internal static class MediaSourceRequestNames
    {
        #region Recording Info Request

        /// <summary>
        /// Get times ranges (enabled or currently recording) of media store.
        /// </summary>
        internal const string GET_RECORDING_INFOS = @"GetRecordingInfos";

        #endregion

        #region RTSP

        /// <summary>
        /// Get RTSP server of media store.
        /// </summary>
        internal const string READ_RTSP_INFORMATION = @"ReadRTSPInformation";

        /// <summary>
        /// Configure RTSP server of media store.
        /// </summary>
        internal const string STORE_RTSP_INFORMATION = @"StoreRTSPInformation";

        /// <summary>
        /// Remove configuration of RTSP server of media store.
        /// </summary>
        internal const string REMOVE_RTSP_INFORMATION = @"RemoveRTSPInformation";

        #endregion RTSP

        #region Write Protection

        /// <summary>
        /// Get write protections of media store.
        /// </summary>
        internal const string GET_WRITE_PROTECTIONS = @"GetWriteProtections";

        /// <summary>
        /// Create a write protection.
        /// </summary>
        internal const string SET_WRITE_PROTECTION = @"SetWriteProtection";

        /// <summary>
        /// Remove a write protection.
        /// </summary>
        internal const string REMOVE_WRITE_PROTECTION = @"RemoveWriteProtection";

        #endregion

        /// <summary>
        /// Removes recordings from StorageMDS bypassing all autodelete methods and system delete
        /// protection. <para/>
        /// !!!Use only to remove manually!!! 
        /// </summary>
        internal const string REMOVE_RECORDING = @"MDSRemoveRecording";

        #region AlarmAnalysis

        /// <summary>
        /// Read alarm time range.
        /// </summary>
        internal const string GET_ALARM_TIME_RANGE = @"GetAlarmTimerange";

        /// <summary>
        /// Read alarm scenario occurencies.
        /// </summary>
        internal const string GET_ALARM_SCENARIO_OCCURRENCIES = @"GetAlarmScenarioOccurrencies";

        /// <summary>
        /// Marks a recording as alarm relate recording.
        /// This prolongs the lifetime of the recording, which means it won't be deleted by the cyclic delete function.
        /// However, this is non-blocking and does not need a successful response.
        /// </summary>
        internal const string MARK_ALARM_RECORDING = @"MarkAsAlarmRecording";

        /// <summary>
        /// Get alarm scenario time ranges.
        /// </summary>
        internal const string GET_TIME_RANGE_FOR_ALARM_ID = @"GetAlarmInstance";

        /// <summary>
        /// Get alarm scenario instance ID and time range for a specific alarm (and optional unit).
        /// </summary>
        internal const string GET_ALARM_RECORDING_I_DS = @"GetAlarmInstances";

        /// <summary>
        /// Request to start an recording if the named event occurrs.
        /// </summary>
        internal const string START_ALARM_RECORDING = @"StartAlarmRecording";

        #endregion

        #region Import Export

        /// <summary>
        /// Request to start syncronization with ManagementServer and remove all recording which are no
        /// longer in the management database; too start the syncronization its a must that the sigle
        /// images should use the same time source (SCM) as the management server
        /// </summary>
        internal const string REQ_SYNCHRONIZE_EDGE_STORAGE = @"SynchronizeEdgeStorage";

        #endregion
    }
}
