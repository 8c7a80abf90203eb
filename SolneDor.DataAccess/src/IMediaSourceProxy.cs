/*
 * Proxy contract for a media source's recordings: recording infos, RTSP strings stored by key,
 * write-protected time ranges, alarm recordings and edge storage synchronisation. Time ranges are
 * long start and stop timestamps, except in GetAlarmRecordingIDs, which takes DateTime values.
 */
using System;
using System.Collections.Generic;

using SolneDor.Base;

namespace SolneDor.DataAccess
{
    public interface IMediaSourceProxy : IProxy
    {
		#region Events

        event Action<ConnectionState> ConnectionStateChanged;
		
		#endregion

        #region Recording Handling

        /// <summary>
        /// The nullable filters may be passed as null. The token bytes go along with the request.
        /// </summary>
        MethodResult<GetRecordingInfosResult> GetRecordingInfos(long entityID, long? cummulationDistance, long? alarmScenarioID, long? startTimestamp, long? stopTimestamp, byte[] tokenBytes, VmsTimeout timeout);

		#endregion
		
		#region RTSPString Handling

        MethodResult<string> ReadRTSPInformation(string key, VmsTimeout timeout);

        Error StoreRTSPInformation(string key, string rtspString, VmsTimeout timeout);

        Error RemoveRTSPInformation(string key, VmsTimeout timeout);

		#endregion
		
		#region Write Protection Handling

        MethodResult<List<Tuple<long, long>>> GetWriteProtections(long startTimestamp, long stopTimestamp, VmsTimeout timeout);

        /// <summary>
        /// SetWriteProtection and RemoveRecording return a pair of longs, while
        /// RemoveWriteProtection returns only an Error.
        /// </summary>
        MethodResult<Tuple<long, long>> SetWriteProtection(long startTimestamp, long stopTimestamp, VmsTimeout timeout);

        Error RemoveWriteProtection(long startTimestamp, long stopTimestamp, VmsTimeout timeout);

        MethodResult<Tuple<long, long>> RemoveRecording(long id, long startTimestamp, long stopTimestamp, VmsTimeout timeout);

		#endregion
		
		#region Alarm Recording Handling

        /// <summary>
        /// All three arguments are ref, so the call can change the caller's timestamps and alarm
        /// ID. It takes no timeout.
        /// </summary>
        Error MarkAlarmRecording(ref long startTimestamp, ref long stopTimestamp, ref long alarmID);

        MethodResult<Range> GetAlarmRecordingForAlarmID(long alarmID);

        MethodResult<Range> GetAlarmRecording(long entityID, Guid installationID, long time, VmsTimeout timeout);

        MethodResult<List<AlarmRecordingInfo>> GetAlarmScenarioOccurrencies(long startTimestamp, long stopTimestamp, VmsTimeout timeout);

        MethodResult<List<IRecording>> GetAlarmRecordingIDs(DateTime start, DateTime stop);

        /// <summary>
        /// alarmID is ref here too, so the call may change the caller's variable.
        /// </summary>
        Error StartAlarmRecording(long preAlarm, long postAlarm, ref long alarmID);

		#endregion

        #region Edge Storage Synchronisation

        /// <summary>
        /// Takes a start and end time and no timeout.
        /// </summary>
        Error SynchronizeEdgeStorage(long startTime, long endTime);

        #endregion Edge Storage Synchronisation
    }
}
