/*
 * Turns media-source operations into named GObject requests, sends them over the communication
 * protocol, and checks each reply before decoding it into ranges, tuples, strings or error codes.
 * Most methods follow one path: build the request, send it, and stop on a transport error. Where
 * the reply is checked, the method then requires a structure with enough children and a zero or
 * success status in child 0, and only then reads the payload. Several replies carry packed byte
 * arrays: a base timestamp followed by fixed-width records whose offsets are added to that base.
 * Incoming requests are only classified, never processed. The class shares no per-instance state,
 * only its static loggers and request-name list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.DataAccess
{
    using Base;

    public class MediaSourceProxyImpl : Proxy, MediaSourceProxy
    {
        /// <summary>
        /// Track byte values found in the last byte of each GetRecordingInfos record. Only
        /// TrackAlarm is ever compared, so any byte other than 0, including unknown values, is
        /// counted as a normal range.
        /// </summary>
        private const byte TrackAlarm = 0;
        private const byte TrackNormal = 1;

        /// <summary>
        /// General logger for failures and bad responses.
        /// </summary>
        private static readonly ILogger Log = Base.LoggerFactory.GetLogger(typeof(MediaSourceProxyImpl));
        /// <summary>
        /// Separate logger whose name is the full class name plus a suffix, so the verbose timeline
        /// dumps can be switched on apart from Log; its debug check gates all the range tracing
        /// below.
        /// </summary>
        private static readonly ILogger LogTimeLine = Base.LoggerFactory.GetLoggerForName(typeof(MediaSourceProxyImpl).FullName + "TimeLineInfo");

        public MediaSourceProxyImpl() : base()
        {
        }

        /// <summary>
        /// The proxy disposes itself only when the current-product check in ProductInfo holds and
        /// the new state is Disconnected. Dispose runs before the base handler, so the base handler
        /// always sees an already disposed proxy in that case.
        /// </summary>
        protected override void OnSrpcConnectionStateChanged(CommunicationProtocol sender, SolneDor.Base.ConnectionState newState)
        {
            if (Base.ProductInfo.CurrentProductIsOcualris && newState == Base.ConnectionState.Disconnected)
                this.Dispose();

            base.OnSrpcConnectionStateChanged(sender, newState);
        }

        /// <summary>
        /// Ask the proxy to handle an incoming request
        /// </summary>
        /// <param name="requestName">Name of the request</param>
        /// <param name="obj">A GObject selected by userName</param>
        /// <returns>An MethodResult which contains a G object and an error.</returns>
        protected override MethodResult<GObject> HandleRequest(System.String requestName, GObject obj)
        {
            // Every request is answered with STD_ERR_METH_NOT_IMPL by default. Only the names in
            // FireAndForgetRequestNames get null back instead of an error result.
            MethodResult<GObject> ret = new MethodResult<GObject>(Error.STD_ERR_METH_NOT_IMPL);
            if (FireAndForgetRequestNames.Contains(requestName))
                ret = null;
            
            return ret;
        }
        /// <summary>
        /// Static, shared by all instances. Contains does an exact, case-sensitive match, so a name
        /// that differs only in case still gets the not-implemented error.
        /// </summary>
        private static List<string> FireAndForgetRequestNames = new List<string>()
        {
            "StatusAbsolutePTZ",
            "StatusAutoIris",
            "StatusAutoFocus",
            "StatusZeroLux",
            "StatusContent",
            "StatusRecording",
            "StatusService",
            "StatusControlLock",
            "MotionDetectionInfo"
        };


        /// <summary>
        /// convenience for GObject.Object2GObject
        /// </summary>
        /// <param name="name"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        private GObject CreateRequest(string name, params object[] param)
        {
            // Because the parameter is params object[], callers that pass an explicit new object[]
            // { ... } hand over that array itself as the parameter list; it is not wrapped in
            // another array.
            return GObject.Object2GObject(name, param);
        }

        #region RecordingLoading region
        /// <summary>
        /// Queries MMS for streaming info (alarm and normal recordings of given media source) between given time range.
        /// </summary>
        /// <param name="entityID">SolneDor ID of the media source.</param>
        /// <param name="startTimestamp">Start time to query; if null query from past to future times.</param>
        /// <param name="stopTimestamp">Stop time to query; -1 means to query until NOW timestamp; if null query from past to future times.</param>
        /// <param name="timeout">Duration after which the request will be canceled.</param>
        public MethodResult<GetRecordingInfosResult> GetRecordingInfos(long entityID, long? cummulationDistance,
            long? alarmScenarioID, long? startTimestamp, long? stopTimestamp, VmsTimeout timeout)
        {
            // The flag is read once, so every timeline log line in this call follows the same
            // decision even if the level changes mid-call.
            bool IsDebugEnabled = LogTimeLine.IsDebugEnabled();

            // Each null optional is sent as -1L, so the request always carries five 64-bit values.
            // For example, stopTimestamp == null and stopTimestamp == -1 produce identical
            // requests.
            GObject sentRequestGobject = this.CreateRequest("GetRecordingInfos",
                                                 new object[] { entityID,
                                                                cummulationDistance != null ? cummulationDistance.Value : -1L,
                                                                alarmScenarioID     != null ? alarmScenarioID.Value     : -1L,
                                                                startTimestamp      != null ? startTimestamp.Value      : -1L,
                                                                stopTimestamp       != null ? stopTimestamp.Value       : -1L
                                                              });

            // On failure the reply's error is carried into result below. ReturnValue stays null,
            // which later also skips the debug dump.
            MethodResult<GObject> gObjectResult = TrySend(sentRequestGobject, false, timeout);

            MethodResult<GetRecordingInfosResult> result = new MethodResult<GetRecordingInfosResult>(gObjectResult.Result);

            if (result.Result != Error.OK)
            {
                Log.Info("GetRecordingInfos", "GetRecordingInfos failed. ErrorCode: " + result.Result);
            }


            if (result.Result == Error.OK)
            {
                #region hack due to MACS 26835

                // The reply must have exactly two children: child 0 is the reference timestamp
                // (Int8) that every record offset is added to, and child 1 is the packed byte
                // array of records.
                GObject rg = gObjectResult.ReturnValue;

                if (rg.ChildCount != 2)
                {
                    Log.Info("GetRecordingInfos", "Bad response, expecting 2 children, received " + rg.ChildCount.ToString());
                    if (Log.IsDebugEnabled())
                        Log.Debug("GetRecordingInfos", "Response GObject: " + rg.ToStringExtended());
                    // Any other child count yields a fresh result built from -20220, so the caller
                    // gets no ranges at all rather than a partial result.
                    return new MethodResult<GetRecordingInfosResult>(new Error(-20220));
                }

                result.ReturnValue = new GetRecordingInfosResult();
                long timestamp = rg.GetChildAt(0).AsInt8;
                byte[] ranges = rg.GetChildAt(1).AsByteArray;

                if (IsDebugEnabled)
                    LogTimeLine.Debug("GetRecordingInfos", this.GetNameInfo(), string.Format(" reference time {0} / {1}, {2} bytes of data", TimeConversion.LongToDateTime(timestamp), timestamp, ranges.Length));

                // Each record is 10 bytes: a 5-byte start offset, a 4-byte length and a 1-byte
                // track. ReadIntX advances pos through its ref parameter, and pos++ consumes the
                // track byte, so the loop has no increment clause.
                for (int pos = 0; pos < ranges.Length;)
                {
                    long start = ByteArraySerializer.ReadIntX(ranges, 5, ref pos);
                    long range = ByteArraySerializer.ReadIntX(ranges, 4, ref pos);
                    byte track = ranges[pos++];

                    if (IsDebugEnabled)
                        LogTimeLine.Debug("GetRecordingInfos", this.GetNameInfo(), string.Format(" track {0}, timestamp {1}, timerange {2}", track, start, range));

                    SolneDor.Base.Range r;
                    // A length of -1 marks a range that is still open and is closed at the current
                    // time. Any other length below 1 becomes a 1-unit range so it still has a
                    // non-empty extent. For example, timestamp 1000000, start 500 and range 2000
                    // give [1000500, 1002500].
                    if (range == -1)
                    {
                        r = new Range(timestamp + start, TimeConversion.NowAsLong);
                    }
                    else if (range < 1)
                    {
                        r = new Range(timestamp + start, timestamp + start + 1L);
                    }
                    else
                    {
                        r = new Range(timestamp + start, timestamp + start + range);
                    }
                    // Alarm and normal ranges are kept in separate lists, in the order the records
                    // appear in the byte array.
                    if (track == MediaSourceProxyImpl.TrackAlarm)
                        result.ReturnValue.AlarmRanges.Add(r);
                    else
                        result.ReturnValue.NormalRanges.Add(r);
                }
                #endregion hack
            }

            // The dump runs only on success, because result.ReturnValue is still null after a
            // transport error.
            if (IsDebugEnabled)
            {
                if (result.ReturnValue != null)
                {
                    LogTimeLine.Debug("GetRecordingInfos", this.GetNameInfo(), string.Format("NormalRanges:"));
                    foreach (var a in result.ReturnValue.NormalRanges)
                        LogTimeLine.Debug("GetRecordingInfos", this.GetNameInfo(), string.Format(" {0}", a));

                    LogTimeLine.Debug("GetRecordingInfos", this.GetNameInfo(), string.Format("AlarmRanges:"));
                    foreach (var a in result.ReturnValue.AlarmRanges)
                        LogTimeLine.Debug("GetRecordingInfos", this.GetNameInfo(), string.Format(" {0}", a));
                }
            }

            return result;
        }
        #endregion RecordingLoading region

        /// <summary>
        /// Looks up RTSP string for a given key on the MMS instance.
        /// </summary>
        /// <param name="key">Key to which RTSP string was assigned in the past and later stored via StoreRTSPInformation() or similar methods.</param>
        /// <param name="timeout">Duration after which the request will be canceled.</param>
        public MethodResult<string> ReadRTSPInformation(string key, VmsTimeout timeout)
        {
            // The reply's payload is read directly as a string. It is read only when the transport
            // result is OK; there is no structure or status check.
            GObject g_request = this.CreateRequest("ReadRTSPInformation", new object[] { key });
            MethodResult<GObject> g_result = TrySend(g_request, false, timeout);
            MethodResult<string> result = new MethodResult<string>(g_result.Result);
            if (result.Result == Error.OK)
                result.ReturnValue = g_result.ReturnValue.AsString;

            return result;
        }

        /// <summary>
        /// Assigns a RTSP string to a given key at the MMS instance.
        /// </summary>
        /// <param name="rtspString">RTSP string to assign to key.</param>
        /// <param name="key">Key to assign RTSP string to.</param>
        /// <param name="timeout">Duration after which the request will be canceled.</param>
        public Error StoreRTSPInformation(string key, string rtspString, VmsTimeout timeout)
        {
            // Only the transport error is returned; the reply body is not inspected.
            GObject g_request = this.CreateRequest("StoreRTSPInformation", new object[] { key, rtspString });
            Error result = TrySend(g_request, false, timeout).Result;

            return result;
        }

        /// <summary>
        /// Deletes a RTSP string for a given key on the MMS instance.
        /// </summary>
        /// <param name="key">Key to which RTSP string was assigned in the past and later stored via StoreRTSPInformation() or similar methods.</param>
        /// <param name="timeout">Duration after which the request will be canceled.</param>
        public Error RemoveRTSPInformation(string key, VmsTimeout timeout)
        {
            // Like StoreRTSPInformation, success means only that the send returned Error.OK.
            GObject g_request = this.CreateRequest("RemoveRTSPInformation", new object[] { key });
            Error result = TrySend(g_request, false, timeout).Result;

            return result;
        }

        /// <summary>
        /// Sends through CommunicationProtocol.SendREQ directly rather than TrySend. A valid reply
        /// is a structure with at least two children: a status Int4 in child 0 and, in child 1, a
        /// list whose entries each hold two Int8 values that become one tuple. A non-success status
        /// is returned as an Error built from that code, with no list.
        /// </summary>
        public MethodResult<List<Tuple<long, long>>> GetWriteProtections(long startTimestamp, long stopTimestamp, VmsTimeout timeout)
        {
            GObject g_request = this.CreateRequest("GetWriteProtections", new object[] { startTimestamp, stopTimestamp });
            MethodResult<GObject> g_result = this.CommunicationProtocol.SendREQ(g_request, false, false, timeout);
            MethodResult<List<Tuple<long, long>>> result = new MethodResult<List<Tuple<long, long>>>(g_result.Result);
            if (result.Result == Error.OK)
            {
                GObject respObject = g_result.ReturnValue;
                if (respObject.Type != GObject.TYPE.OT_STRUCTURE)
                    return new MethodResult<List<Tuple<long, long>>>(Error.STD_ERR_COM_BADRESPONSE);
                if (respObject.ChildCount < 2)
                    return new MethodResult<List<Tuple<long, long>>>(Error.STD_ERR_COM_BADRESPONSE);
                if (respObject.GetChildAt(0).AsInt4 != (int)ErrorCode.C_SUCCESS)
                {
                    return new MethodResult<List<Tuple<long, long>>>(new Error(respObject.GetChildAt(0).AsInt4));
                }
                else
                {
                    result.ReturnValue = new List<Tuple<long, long>>();
                    foreach (var g in respObject.GetChildAt(1).GetChildren())
                        result.ReturnValue.Add(new Tuple<long, long>(g.GetChildAt(0).AsInt8, g.GetChildAt(1).AsInt8));
                }
            }
            return result;
        }

        /// <summary>
        /// The reply needs at least three children: a status, then two Int8 values returned as the
        /// tuple. These come from the server, so they can differ from the requested startTimestamp
        /// and stopTimestamp.
        /// </summary>
        public MethodResult<Tuple<long, long>> SetWriteProtection(
            long startTimestamp, long stopTimestamp, VmsTimeout timeout)
        {
            GObject g_request = this.CreateRequest("SetWriteProtection", new object[] 
            { 
                startTimestamp, 
                stopTimestamp
            });

            MethodResult<GObject> g_result = this.CommunicationProtocol.SendREQ(g_request, false, false, timeout);
            MethodResult<Tuple<long, long>> result = new MethodResult<Tuple<long, long>>(g_result.Result);
            if (result.Result == Error.OK)
            {
                GObject respObject = g_result.ReturnValue;
                if (respObject.Type != GObject.TYPE.OT_STRUCTURE)
                    return new MethodResult<Tuple<long, long>>(Error.STD_ERR_COM_BADRESPONSE);
                if (respObject.ChildCount < 3)
                    return new MethodResult<Tuple<long, long>>(Error.STD_ERR_COM_BADRESPONSE);
                if (respObject.GetChildAt(0).AsInt4 != (int)ErrorCode.C_SUCCESS)
                {
                    return new MethodResult<Tuple<long, long>>(new Error(respObject.GetChildAt(0).AsInt4));
                }
                else
                {
                    result.ReturnValue = new Tuple<long, long>(respObject.GetChildAt(1).AsInt8, respObject.GetChildAt(2).AsInt8);
                }
            }
            return result;
        }

        /// <summary>
        /// Only the transport result is returned; the reply's status child is not checked, unlike
        /// SetWriteProtection.
        /// </summary>
        public Error RemoveWriteProtection(long startTimestamp, long stopTimestamp, VmsTimeout timeout)
        {
            GObject g_request = this.CreateRequest("RemoveWriteProtection", new object[] 
            { 
                startTimestamp, 
                stopTimestamp
            });

            MethodResult<GObject> g_result = this.CommunicationProtocol.SendREQ(g_request, false, false, timeout);
            return g_result.Result;
        }

        /// <summary>
        /// Sent as "MDSRemoveRecording" with id first, then the time span. The reply is checked
        /// exactly as in SetWriteProtection: a structure with three or more children, a success
        /// status, and a tuple from children 1 and 2.
        /// </summary>
        public MethodResult<Tuple<long, long>> RemoveRecording(long id, long startTimestamp, long stopTimestamp, VmsTimeout timeout)
        {
            GObject g_request = this.CreateRequest("MDSRemoveRecording", new object[] 
            { 
                id,
                startTimestamp, 
                stopTimestamp
            });

            MethodResult<GObject> g_result = this.CommunicationProtocol.SendREQ(g_request, false, false, timeout);
            MethodResult<Tuple<long, long>> result = new MethodResult<Tuple<long, long>>(g_result.Result);
            if (result.Result == Error.OK)
            {
                GObject respObject = g_result.ReturnValue;
                if (respObject.Type != GObject.TYPE.OT_STRUCTURE)
                    return new MethodResult<Tuple<long, long>>(Error.STD_ERR_COM_BADRESPONSE);
                if (respObject.ChildCount < 3)
                    return new MethodResult<Tuple<long, long>>(Error.STD_ERR_COM_BADRESPONSE);
                if (respObject.GetChildAt(0).AsInt4 != (int)ErrorCode.C_SUCCESS)
                {
                    return new MethodResult<Tuple<long, long>>(new Error(respObject.GetChildAt(0).AsInt4));
                }
                else
                {
                    result.ReturnValue = new Tuple<long, long>(respObject.GetChildAt(1).AsInt8, respObject.GetChildAt(2).AsInt8);
                }
            }
            return result;
        }

        /// <summary>
        /// gets all alarm ranges existing in a given time range.
        /// precondition: gets executed async!
        /// </summary>
        /// <param name="startTimestamp">start of time range to request</param>
        /// <param name="stopTimestamp">end of time range to request</param>
        /// <param name="timeout">VmsTimeout for the request</param>
        public MethodResult<List<AlarmRecordingInfo>> GetAlarmScenarioOccurrencies(long startTimestamp, long stopTimestamp, VmsTimeout timeout)
        {
            // The request structure is built by hand rather than through CreateRequest, with two
            // Int8 children for the start and stop.
            bool IsDebugEnabled = LogTimeLine.IsDebugEnabled();

            GObject gObj = new GObject(GObject.TYPE.OT_STRUCTURE, "GetAlarmScenarioOccurrencies");
            gObj.AddChild(new GObject(startTimestamp));
            gObj.AddChild(new GObject(stopTimestamp));

            if (IsDebugEnabled)
                LogTimeLine.Debug("GetAlarmScenarioOccurrencies", this.GetNameInfo(), string.Format("startTimestamp: {0} / {1}, stopTimeStamp: {2} / {3}", TimeConversion.LongToDateTime(startTimestamp), startTimestamp, TimeConversion.LongToDateTime(stopTimestamp), stopTimestamp));

            // Transport errors and server status errors are both logged under the
            // "GetAlarmRecording" tag, not this method's name.
            MethodResult<GObject> res = this.CommunicationProtocol.SendREQ(gObj, false, false, timeout);
            if (res.Result != Error.OK)
            {
                Log.Info("GetAlarmRecording", "The server request returned " + res.Result);
                return new MethodResult<List<AlarmRecordingInfo>>(res.Result);
            }
            GObject ret = res.ReturnValue;
            // Child 0 is taken as the status and child 1 as the payload, without checking the type
            // or child count first. Any non-zero status becomes the returned Error.
            int result = ret.GetChildAt(0).AsInt4;
            if (result != 0)
            {
                Log.Info("GetAlarmRecording", "The server request returned as Child" + result);
                return new MethodResult<List<AlarmRecordingInfo>>(new Error(result));
            }
            List<AlarmRecordingInfo> recordings = new List<AlarmRecordingInfo>();
            // A null child 1 is not an error; the method then returns OK with an empty list.
            GObject cameraRanges = ret.GetChildAt(1);
            if (cameraRanges.IsNull == false)
            {
                foreach (GObject cameraRange in cameraRanges.GetChildren())
                {
                    // Each child is a byte array made of an 8-byte alarm ID and an 8-byte base
                    // timestamp, then 9-byte records of a 5-byte offset and a 4-byte duration. For
                    // example, base 10000, offset 200 and duration 50 give a recording from 10200
                    // to 10250.
                    int startPosition = 0;
                    byte[] cameraRangeAsBytes = cameraRange.AsByteArray;
                    long alarmID = ByteArraySerializer.ReadInt8(cameraRangeAsBytes, ref startPosition);
                    long baseTimestamp = ByteArraySerializer.ReadInt8(cameraRangeAsBytes, ref startPosition);

                    if (IsDebugEnabled)
                        LogTimeLine.Debug("GetAlarmScenarioOccurrencies", this.GetNameInfo(), string.Format(" AlarmID {0}, reference time {1} / {2}", alarmID.FormatAsIDWithOriginalValue(), TimeConversion.LongToDateTime(baseTimestamp), baseTimestamp));

                    while (startPosition < cameraRangeAsBytes.Length)
                    {
                        long recordingTimestamp = ByteArraySerializer.ReadIntX(cameraRangeAsBytes, 5, ref startPosition);
                        long recordingDuration = ByteArraySerializer.ReadIntX(cameraRangeAsBytes, 4, ref startPosition);
                        AlarmRecordingInfo ari = new AlarmRecordingInfo(alarmID, baseTimestamp + recordingTimestamp, baseTimestamp + recordingTimestamp + recordingDuration);
                        if (IsDebugEnabled)
                            LogTimeLine.Debug("GetAlarmScenarioOccurrencies", this.GetNameInfo(), string.Format("  Created {0} from raw values start {1} and duration {2}", ari, recordingTimestamp, recordingDuration));

                        recordings.Add(ari);
                    }
                }
            }
            // Recordings from all children are merged into one list and sorted by
            // AlarmRecordingInfo's own comparison, so the input order is not kept.
            recordings.Sort();

            if (IsDebugEnabled)
                LogTimeLine.Debug("GetAlarmScenarioOccurrencies", this.GetNameInfo(), string.Format("Got {0} AlarmRecordingInfo", recordings.Count));

            return new MethodResult<List<AlarmRecordingInfo>>(recordings);
        }

        /// <summary>
        /// Only entityID and time are sent; installationID is used only to build the returned
        /// Range. A reply must have 2 or 3 children, otherwise an Error built from -20220 is
        /// returned.
        /// </summary>
        public MethodResult<Range> GetAlarmRecording(long entityID, Guid installationID, long time, VmsTimeout timeout)
        {
            SolneDor.Base.Range range = null;
            GObject gObj = new GObject(GObject.TYPE.OT_STRUCTURE, "GetAlarmTimerange");
            gObj.AddChild(new GObject(entityID));
            gObj.AddChild(new GObject(time));
            MethodResult<GObject> res = this.CommunicationProtocol.SendREQ(gObj, false, false, timeout);
            if (res.Result != Error.OK)
            {
                Log.Info("GetAlarmRecording", "The server request returned " + res.Result.ToString());
                return new MethodResult<Range>(res.Result);
            }
            else
            {
                GObject ret = res.ReturnValue;
                if (ret.ChildCount < 2)
                {
                    Log.Error("GetAlarmRecording", "Invalied response. Children count too low.");
                    return new MethodResult<Range>(new Error(-20220));
                }
                if (ret.ChildCount > 3)
                {
                    Log.Error("GetAlarmRecording", "Invalid response. Children count too high.");
                    return new MethodResult<Range>(new Error(-20220));
                }
                long timestamp = ret.GetChildAt(0).AsInt8;
                long markedRangeDuration = ret.GetChildAt(1).AsInt8;
                // The optional third child holds an audio header; if it is absent or null, the
                // empty array means no Tag is attached.
                byte[] audioHeader = new byte[0];
                if (ret.ChildCount == 3 && !ret.GetChildAt(2).IsNull)
                    audioHeader = ret.GetChildAt(2).AsByteArray;

                // Both "no recording" cases still return Error.OK, but with a null range. For
                // example, time 5000000 and timestamp 5070000 exceed time + 60000 = 5060000 and
                // are treated as no recording.
                if (timestamp < 0)
                {
                    Log.Info("GetAlarmRecording", "Assume there was no recording for " + entityID.FormatAsIDWithOriginalValue() + " at " + TimeConversion.LongToDateTime(time));
                }
                else if (timestamp > time + 60000L)
                {
                    Log.Warn("GetAlarmRecording", "Request for" + time.ToString() + "returned a starting time of " + TimeConversion.LongToDateTime(timestamp) + ": assume there was no recording");
                }
                else
                {
                    // The Tag is set only when the header bytes load into an AudioHeader that
                    // reports Initialized; otherwise the range is returned untagged.
                    range = new Range(installationID, entityID, true, timestamp, markedRangeDuration);
                    if (audioHeader.Length != 0)
                    {
                        AudioHeader ah = AudioHeader.LoadFromByteArray(audioHeader);
                        if (ah.Initialized)
                            range.Tag = ah;
                    }
                }
                return new MethodResult<Range>(Error.OK, range);
            }

        }

        /// <summary>
        /// Marks a given timerange a alarm recording in MMS instance. Target camera will be extracted 
        /// from given recording ID.
        /// </summary>
        /// <param name="startTimestamp">[in/out] Start time of recording to be tagged. Will potentially be modified to be exact</param>
        /// <param name="stopTimestamp">Stop time of recording to be tagged. Will potentially be modified to  to be exact</param>
        /// <param name="alarmID">[in/out] ID of recorded alarm. If negative, MMS will generate a unique one by itself. Will potentially be modified to actually used value.</param>
        public Error MarkAlarmRecording(ref long startTimestamp, ref long stopTimestamp, ref long alarmID)
        {
            // Always uses VmsTimeout.Default. Children are sent in the order alarmID, start, stop.
            // The three ref parameters are overwritten only after a reply with at least four
            // children and a zero status; on every error path they keep the caller's values.
            GObject gObj = new GObject(GObject.TYPE.OT_STRUCTURE, "MarkAsAlarmRecording");
            gObj.AddChild(new GObject(alarmID));
            gObj.AddChild(new GObject(startTimestamp));
            gObj.AddChild(new GObject(stopTimestamp));

            MethodResult<GObject> res = this.CommunicationProtocol.SendREQ(gObj, false, false, VmsTimeout.Default);
            if (res.Result != Error.OK)
            {
                Log.Info("MarkAlarmRecording", "The server request returned " + res.Result.ToString());
                return res.Result;
            }
            else
            {
                GObject ret = res.ReturnValue;
                if (ret.Type != GObject.TYPE.OT_STRUCTURE)
                {
                    Log.Error("MarkAlarmRecording", " Invalid GObject : " + ret.ToStringExtended());
                    return Error.STD_ERR_COM_BADRESPONSE;
                }
                if (ret.ChildCount < 4)
                {
                    Log.Error("MarkAlarmRecording", " Invalid GObject : " + ret.ToStringExtended());
                    return Error.STD_ERR_COM_BADRESPONSE;
                }
                if (ret.GetChildAt(0).AsInt4 != 0)
                {
                    return new Error(ret.GetChildAt(0).AsInt4);
                }


                alarmID = ret.GetChildAt(1).AsInt8;
                startTimestamp = ret.GetChildAt(2).AsInt8;
                stopTimestamp = ret.GetChildAt(3).AsInt8;

                return Error.OK;
            }
        }

        /// <summary>
        /// Gets alarm recording infos known to MMS instance for given alarm ID.
        /// </summary>
        public MethodResult<Range> GetAlarmRecordingForAlarmID(long alarmID)
        {
            // The result starts as Error.Unknown and each branch overwrites it. Failure is tested
            // through Code against C_SUCCESS rather than by comparing whole Error values.
            MethodResult<Range> result = new MethodResult<Range>(Error.Unknown);

            GObject gObj = new GObject(GObject.TYPE.OT_STRUCTURE, "GetAlarmInstance");
            gObj.AddChild(new GObject(alarmID));

            MethodResult<GObject> res = this.CommunicationProtocol.SendREQ(gObj, false, false, VmsTimeout.Default);
            if (res.Result.Code != ErrorCode.C_SUCCESS)
            {
                Log.Error("GetAlarmRecordingForAlarmID", res.Result.ToString());
                result.Result = res.Result;
                return result;
            }
            else
            {
                GObject ret = res.ReturnValue;

                if (ret.Type != GObject.TYPE.OT_STRUCTURE)
                {
                    Log.Error("GetAlarmRecordingForAlarmID", " Invalid GObject : " + ret.ToStringExtended());
                    result.Result = Error.STD_ERR_COM_BADRESPONSE;
                    return result;
                }
                if (ret.ChildCount < 3)
                {
                    Log.Error("GetAlarmRecordingForAlarmID", " Invalid GObject : " + ret.ToStringExtended());
                    result.Result = Error.STD_ERR_COM_BADRESPONSE;
                    return result;
                }
                GObject ret0 = ret.GetChildAt(0);
                // The status child must really be an INTEGER_4 here. Only a negative status counts
                // as failure, so a positive code is accepted as success.
                if (ret0.Type != GObject.TYPE.OT_INTEGER_4)
                {
                    Log.Error("GetAlarmRecordingForAlarmID", " Invalid GObject : " + ret.ToStringExtended());
                    result.Result = Error.STD_ERR_COM_BADRESPONSE;
                    return result;
                }
                int respError = ret0.AsInt4;
                if (respError < 0)
                {
                    result.Result = new Error(respError);
                    Log.Error("GetAlarmRecordingForAlarmID", " " + result.Result.ToString());
                    return result;
                }

                long timestamp = ret.GetChildAt(1).AsInt8;
                long duration = ret.GetChildAt(2).AsInt8;

                // The range carries no installation or entity (Guid.Empty, -1); only the timestamp
                // and duration come from the reply.
                Range range = new Range(Guid.Empty, -1, true, timestamp, duration);
                result.ReturnValue = range;
                result.Result = Error.OK;
                return result;
            }
        }

        /// <summary>
        /// Gets alarm recording timeranges from MMS instance which overlap with given time range.
        /// </summary>
        /// <param name="start">Start of the time range to request.</param>
        /// <param name="stop">End of the time range to request.</param>
        public MethodResult<List<Recording>> GetAlarmRecordingIDs(DateTime start, DateTime stop)
        {
            // ReturnValue is set to an empty list before sending, so callers get an empty list
            // rather than null on every failure path.
            MethodResult<List<Recording>> result = new MethodResult<List<Recording>>(Error.Unknown);
            result.ReturnValue = new List<Recording>();

            GObject gObj = new GObject(GObject.TYPE.OT_STRUCTURE, "GetAlarmInstances");
            //Avoid negative numbers -> OverflowException
            long startlong = Math.Max(0, TimeConversion.DateTimeToLong(start));
            gObj.AddChild(new GObject(startlong));
            // Only the start is clamped to 0; the stop is sent unchanged.
            gObj.AddChild(new GObject(TimeConversion.DateTimeToLong(stop)));


            MethodResult<GObject> res = this.CommunicationProtocol.SendREQ(gObj, false, false, VmsTimeout.Default);
            if (res.Result.Code != ErrorCode.C_SUCCESS)
            {
                Log.Error("GetAlarmRecordingIDs", " " + res.Result.ToString());
                result.Result = res.Result;
                return result;
            }
            else
            {
                GObject ret = res.ReturnValue;

                if (ret.Type != GObject.TYPE.OT_STRUCTURE)
                {
                    Log.Error("GetAlarmRecordingIDs", " Invalid GObject : " + ret.ToStringExtended());
                    result.Result = Error.STD_ERR_COM_BADRESPONSE;
                    return result;
                }
                if (ret.ChildCount < 2)
                {
                    Log.Error("GetAlarmRecordingIDs", " Invalid GObject : " + ret.ToStringExtended());
                    result.Result = Error.STD_ERR_COM_BADRESPONSE;
                    return result;
                }
                GObject ret0 = ret.GetChildAt(0);
                if (ret0.Type != GObject.TYPE.OT_INTEGER_4)
                {
                    Log.Error("GetAlarmRecordingIDs", " Invalid GObject : " + ret.ToStringExtended());
                    result.Result = Error.STD_ERR_COM_BADRESPONSE;
                    return result;
                }
                int respError = ret0.AsInt4;
                if (respError < 0)
                {
                    result.Result = new Error(respError);
                    Log.Error("GetAlarmRecordingIDs", " " + result.Result.ToString());
                    return result;
                }


                GObject ret1 = ret.GetChildAt(1);
                // Unlike GetAlarmScenarioOccurrencies, the payload must be a byte array; a null or
                // other type is a bad response.
                if (ret1.Type != GObject.TYPE.OT_BYTEARRAY)
                {
                    Log.Error("GetAlarmRecordingIDs", " Invalid GObject : " + ret.ToStringExtended());
                    result.Result = Error.STD_ERR_COM_BADRESPONSE;
                    return result;
                }

                byte[] ranges = ret1.AsByteArray;

                int position = 0;
                // Layout: an 8-byte base timestamp, then 17-byte records of an 8-byte entity ID, a
                // 5-byte offset and a 4-byte duration. For example, base 1000, offset 40 and
                // duration 60 give a recording from 1040 to 1100.
                long baseTimestamp = ByteArraySerializer.ReadIntX(ranges, 8, ref position);

                while (position < ranges.Length)
                {
                    long entityID = ByteArraySerializer.ReadIntX(ranges, 8, ref position);
                    long start2 = ByteArraySerializer.ReadIntX(ranges, 5, ref position);
                    long duration = ByteArraySerializer.ReadIntX(ranges, 4, ref position);

                    // Each entry leaves the installation and the first ID unset (Guid.Empty, -1),
                    // and only the entity ID comes from the record.
                    result.ReturnValue.Add(new MediaSourceProxyRecording(Guid.Empty, -1, entityID, true, baseTimestamp + start2, baseTimestamp + start2 + duration));
                }
                result.Result = Error.OK;
                return result;
            }
        }

        /// <summary>
        /// Sends alarmID, preAlarm and postAlarm in that order with the default timeout. alarmID is
        /// replaced by reply child 1 only after a structure with at least two children and a zero
        /// status.
        /// </summary>
        public Error StartAlarmRecording(long preAlarm, long postAlarm, ref long alarmID)
        {
            GObject gObj = new GObject(GObject.TYPE.OT_STRUCTURE, "StartAlarmRecording");
            gObj.AddChild(new GObject(alarmID));
            gObj.AddChild(new GObject(preAlarm));
            gObj.AddChild(new GObject(postAlarm));

            MethodResult<GObject> res = this.CommunicationProtocol.SendREQ(gObj, false, false, VmsTimeout.Default);
            if (res.Result != Error.OK)
            {
                Log.Error("StartAlarmRecording", " " + res.Result.ToString());
                return res.Result;
            }
            else
            {
                GObject ret = res.ReturnValue;
                if (ret.Type != GObject.TYPE.OT_STRUCTURE)
                {
                    Log.Error("StartAlarmRecording", " Invalid GObject : " + ret.ToStringExtended());
                    return Error.STD_ERR_COM_BADRESPONSE;
                }
                if (ret.ChildCount < 2)
                {
                    Log.Error("StartAlarmRecording", " Invalid GObject : " + ret.ToStringExtended());
                    return Error.STD_ERR_COM_BADRESPONSE;
                }
                if (ret.GetChildAt(0).AsInt4 != 0)
                {
                    return new Error(ret.GetChildAt(0).AsInt4);
                }

                alarmID = ret.GetChildAt(1).AsInt8;

                return Error.OK;
            }
        }

        /// <summary>
        /// Only the transport result is returned; the reply body is not inspected.
        /// </summary>
        public Error SynchronizeEdgeStorage(long startTime, long endTime) // timestamps in [ms]
        {
            GObject g_request = this.CreateRequest("SynchronizeEdgeStorage", new object[] 
            { 
                startTime, 
                endTime
            });

            MethodResult<GObject> g_result = this.CommunicationProtocol.SendREQ(g_request, false, false, VmsTimeout.Default);
            return g_result.Result;
        }
    }
}
