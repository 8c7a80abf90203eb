/*
 * A client-side proxy that turns typed calls into named GObject requests and decodes the replies.
 * The calls cover recording timelines, alarm recordings, write protections, RTSP strings and
 * edge-storage sync. Most public methods build a request, either with CreateRequest or by adding
 * children by hand, and send it through TrySend or CommunicationProtocol.SendREQ. They check the
 * transport error first, then usually the reply's type, child count and a leading integer status
 * child, before reading values by position. Several replies pack time ranges into byte arrays of
 * relative starts and lengths, which are added to a reference time read first. MobileClientInfo is
 * a separate holder that converts to and from a four-child GObject by position.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    /// <summary>
    /// Standard implementation of the SolneDor.DataAccess.IMediaSourceProxy interface
    /// </summary>
    public class MediaSourceProxy : Proxy, IMediaSourceProxy
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(MediaSourceProxy));

        /// <summary>
        /// Separate named logger for timeline detail. Its debug level gates every range dump below,
        /// so decoding loops skip string formatting when it is off.
        /// </summary>
        private static readonly ILogger LogTimeLine = LoggerFactory.GetLoggerForName("SolneDor.DataAccess.MediaSourceProxyImplTimeLineInfo");

        /// <summary>
        /// A track byte equal to this value puts a decoded range into AlarmRanges; every other
        /// track value puts it into NormalRanges.
        /// </summary>
        private const Byte TRACK_ALARM = 0;

        /// <summary>
        /// Incoming request names for which HandleRequest returns null instead of a
        /// RemoteInvocationError result. List.Contains matches with default string equality, so the
        /// names are case-sensitive and must match exactly.
        /// </summary>
        private static readonly List<string> FireAndForgetRequestNames = new List<string>()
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

        #region Overrides

        /// <inheritdoc />
        protected override void OnSrpcConnectionStateChanged(ICommunicationProtocol sender, ConnectionState newState)
        {
            // The dispose runs before the base handler, so the base class still sees the
            // Connecting state after this proxy has been disposed. Any other product or state
            // passes straight through.
            if (ProductInfo.CurrentProductIsOcualris && newState == ConnectionState.Connecting)
                Dispose();
            base.OnSrpcConnectionStateChanged(sender, newState);
        }

        /// <inheritdoc />
        protected override MethodResult<GObject> HandleRequest(string requestName)
        {
            // Default: not handled
            MethodResult<GObject> processed = new MethodResult<GObject>(new Error(ErrorCode.RemoteInvocationError));

            // For example, "StatusRecording" yields null, while an unlisted name such as
            // "GetRecordingInfos" keeps the default RemoteInvocationError result.
            if (FireAndForgetRequestNames.Contains(requestName))
            {
                // Special case fire and forget
                processed = null;
            }

            // The result is either the error built above or null. No request name produces a
            // successful result here.
            return processed;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Passes the request name and arguments in order to GObject.Object2GObject. Methods whose
        /// arguments need no special shaping use this; the alarm methods build their GObject
        /// children by hand instead.
        /// </summary>
        private GObject CreateRequest(string name, params object[] param)
        {
            return GObject.Object2GObject(name, param);
        }

        #endregion
		
		#region Public methods

        /// <inheritdoc />
        public MethodResult<GetRecordingInfosResult> GetRecordingInfos(long entityID, long? cummulationDistance,
            long? alarmScenarioID, long? startTimestamp, long? stopTimestamp, byte[] tokenBytes, VmsTimeout timeout)
        {
            // Absent optional filters are sent as -1, so the request always carries five values in
            // a fixed order. For example, a null startTimestamp is sent as -1.
            GObject request = CreateRequest("GetRecordingInfos", entityID,
                cummulationDistance ?? -1, alarmScenarioID ?? -1, startTimestamp ?? -1, stopTimestamp ?? -1);

            // This is the only call here that forwards caller-supplied tokenBytes to TrySend; the
            // RTSP methods pass false in that position.
            MethodResult<GObject> res = TrySend(request, false, timeout, tokenBytes);
            if (res.Result != Error.OK)
            {
                Log.Error("GetRecordingInfos", "GetRecordingInfos failed. ErrorCode: " + res.Result);
                return new MethodResult<GetRecordingInfosResult>(res.Result);
            }

            GObject response = res.ReturnValue;
            // The reply must have exactly two children: child 0 is read as an Int8 reference time
            // and child 1 as the packed range bytes. Any other count logs the whole reply and
            // returns InvalidValue without decoding.
            if (response.ChildCount != 2)
            {
                Log.Error("GetRecordingInfos", "Bad response, expecting 2 children, received " + response.ChildCount);
                Log.Error("GetRecordingInfos", "Response GObject: " + response.ToStringExtended());
                return new MethodResult<GetRecordingInfosResult>(new Error(ErrorCode.InvalidValue));
            }

            GetRecordingInfosResult getRecordingInfosResult = BuildRecordingInfosResult(response);

            // Logging happens after decoding, so the dump shows the ranges exactly as they will be
            // returned.
            LogRecordingInfos(getRecordingInfosResult);

            return new MethodResult<GetRecordingInfosResult>(getRecordingInfosResult);
        }

        /// <summary>
        /// Dumps normal ranges, then alarm ranges, one debug line each. It returns at once when
        /// timeline debug is off, so callers need not check the level.
        /// </summary>
        private void LogRecordingInfos(GetRecordingInfosResult getRecordingInfosResult)
        {
            if (!LogTimeLine.IsDebugEnabled())
                return;

            LogTimeLine.Debug("GetRecordingInfos", GetNameInfo(), "NormalRanges:");
            getRecordingInfosResult.NormalRanges.ForEach(range =>
            {
                LogTimeLine.Debug("GetRecordingInfos", GetNameInfo(), $" {range}");
            });

            LogTimeLine.Debug("GetRecordingInfos", GetNameInfo(), "AlarmRanges:");
            getRecordingInfosResult.AlarmRanges.ForEach(range =>
            {
                LogTimeLine.Debug("GetRecordingInfos", GetNameInfo(), $" {range}");
            });
        }

        /// <summary>
        /// Decodes fixed-width records back to back until the offset reaches the array length. Each
        /// record is a 5-byte start relative to the reference time, a 4-byte length and a 1-byte
        /// track. An empty array yields a result with both lists empty.
        /// </summary>
        private GetRecordingInfosResult BuildRecordingInfosResult(GObject response)
        {
            GetRecordingInfosResult getRecordingInfosResult = new GetRecordingInfosResult();

            long referenceTime = response.GetChildAt(0).AsInt8;
            byte[] rangesWithAlarm = response.GetChildAt(1).AsByteArray;

            // The debug flag is read once and reused inside the loop rather than queried per
            // record.
            var logDebugEnabled = LogTimeLine.IsDebugEnabled();

            if (logDebugEnabled)
            {
                LogTimeLine.Debug("BuildRecordingInfosResult", GetNameInfo(),
                    $" reference time {referenceTime.LongToDateTime()} / {referenceTime}, {rangesWithAlarm.Length} bytes of data");
            }

            int offset = 0;
            while (offset < rangesWithAlarm.Length)
            {
                // ReadIntX reads the given number of bytes and advances offset past them. The
                // 5-byte and 4-byte widths and the following track byte must match the sender's
                // record layout, or every later record is misaligned.
                long timeStamp = ByteArraySerializer.ReadIntX(rangesWithAlarm, 5, ref offset);
                long timeRange = ByteArraySerializer.ReadIntX(rangesWithAlarm, 4, ref offset);

                Byte track = rangesWithAlarm[offset++];

                if (logDebugEnabled)
                {
                    LogTimeLine.Debug("BuildRecordingInfosResult", GetNameInfo(),
                        $" track {track}, timestamp {timeStamp}, timeRange {timeRange}");
                }

                Range range;

                // A length of -1 marks a range that is still open, so its end is taken as the
                // current time. Example: reference 1000, timestamp 200 gives Range(1200, now).
                if (timeRange == -1)
                {
                    range = new Range(referenceTime + timeStamp, TimeConversion.NowAsLong);
                }
                else if (timeRange < 1)
                {
                    // Should not happen (MDS does not create Ranges with negative length)
                    range = new Range(referenceTime + timeStamp, referenceTime + timeStamp + 1);
                }
                else
                {
                    // Normal case: reference 1000, timestamp 200 and length 50 give Range(1200,
                    // 1250). Zero or other negative lengths take the branch above and become
                    // one-unit ranges such as Range(1200, 1201).
                    range = new Range(referenceTime + timeStamp, referenceTime + timeStamp + timeRange);
                }

                // Ranges keep the order they appear in the byte array within each of the two
                // lists.
                if (track == TRACK_ALARM)
                {
                    getRecordingInfosResult.AlarmRanges.Add(range);
                }
                else
                {
                    getRecordingInfosResult.NormalRanges.Add(range);
                }
            }

            return getRecordingInfosResult;
        }

        /// <inheritdoc />
        public MethodResult<string> ReadRTSPInformation(string key, VmsTimeout timeout)
        {
            GObject request = CreateRequest("ReadRTSPInformation", key);
            // On OK the reply itself is read as a string; on any error ReturnValue is left unset
            // and only the error is passed back.
            var res = TrySend(request, false, timeout, false);

            var result = new MethodResult<string>(res.Result);

            if (result.Result == Error.OK)
            {
                result.ReturnValue = res.ReturnValue.AsString;
            }

            return result;
        }

        /// <inheritdoc />
        public Error StoreRTSPInformation(string key, string rtspString, VmsTimeout timeout)
        {
            // Only the transport/server error is returned; the reply content is ignored.
            GObject request = CreateRequest("StoreRTSPInformation", key, rtspString);
            var res = TrySend(request, false, timeout, false);
            return res.Result;
        }

        /// <inheritdoc />
        public Error RemoveRTSPInformation(string key, VmsTimeout timeout)
        {
            // As with StoreRTSPInformation, the reply body is not inspected; only the result code
            // is returned.
            GObject request = CreateRequest("RemoveRTSPInformation", key);
            var res = TrySend(request, false, timeout, false);
            return res.Result;
        }


        /// <inheritdoc />
        public MethodResult<List<Tuple<long, long>>> GetWriteProtections(long startTimestamp, long stopTimestamp, VmsTimeout timeout)
        {
            // Prepare the GObject request
            GObject request = CreateRequest("GetWriteProtections", startTimestamp, stopTimestamp);

            // Send the report and parse the response
            MethodResult<GObject> result = CommunicationProtocol.SendREQ(request, false, false, timeout);
            // The result starts with the send error; the reply is parsed only when that is OK. An
            // Object reply with at least two children is required, otherwise InvalidPacket is
            // returned.
            MethodResult<List<Tuple<long, long>>> ret = new MethodResult<List<Tuple<long, long>>>(result.Result);
            if (ret.Result == Error.OK)
            {
                GObject retValue = result.ReturnValue;
                if (retValue.Type != GObject.TYPE.Object)
                {
                    return new MethodResult<List<Tuple<long, long>>>(new Error(ErrorCode.InvalidPacket));
                }

                if (retValue.ChildCount < 2)
                {
                    return new MethodResult<List<Tuple<long, long>>>(new Error(ErrorCode.InvalidPacket));
                }

                // Child 0 is a status code; any nonzero value is turned directly into the returned
                // Error, and the list is not read.
                if (retValue.GetChildAt(0).AsInt4 != 0)
                {
                    return new MethodResult<List<Tuple<long, long>>>(new Error(retValue.GetChildAt(0).AsInt4));
                }

                // Success: Read returned list items
                ret.ReturnValue = new List<Tuple<long, long>>();
                // Each child of child 1 becomes a tuple of its first two Int8 children, in reply
                // order. An empty container gives an empty list with OK.
                foreach (GObject child in retValue.GetChildAt(1).GetChildren())
                {
                    ret.ReturnValue.Add(new Tuple<long, long>(
                        child.GetChildAt(0).AsInt8,
                        child.GetChildAt(1).AsInt8));
                }
            }

            // Done - return result
            return ret;
        }

        /// <inheritdoc />
        public MethodResult<Tuple<long, long>> SetWriteProtection(long startTimestamp, long stopTimestamp, VmsTimeout timeout)
        {
            // Prepare the GObject request
            GObject request = CreateRequest("SetWriteProtection", startTimestamp, stopTimestamp);

            // Send the report and parse the response
            MethodResult<GObject> result = CommunicationProtocol.SendREQ(request, false, true, timeout);
            // Same validation pattern as GetWriteProtections, but three children are required:
            // status, then two Int8 values returned as a tuple.
            MethodResult<Tuple<long, long>> ret = new MethodResult<Tuple<long, long>>(result.Result);
            if (ret.Result == Error.OK)
            {
                GObject retValue = result.ReturnValue;
                if (retValue.Type != GObject.TYPE.Object)
                {
                    return new MethodResult<Tuple<long, long>>(new Error(ErrorCode.InvalidPacket));
                }

                // Fewer than three children cannot supply the status plus both tuple values, so
                // the reply is rejected as InvalidPacket.
                if (retValue.ChildCount < 3)
                {
                    return new MethodResult<Tuple<long, long>>(new Error(ErrorCode.InvalidPacket));
                }

                if (retValue.GetChildAt(0).AsInt4 != 0)
                {
                    return new MethodResult<Tuple<long, long>>(new Error(retValue.GetChildAt(0).AsInt4));
                }

                // Success: Return
                ret.ReturnValue = new Tuple<long, long>(
                    retValue.GetChildAt(1).AsInt8,
                    retValue.GetChildAt(2).AsInt8);
            }

            // Done - return result
            return ret;
        }

        /// <inheritdoc />
        public Error RemoveWriteProtection(long startTimestamp, long stopTimestamp, VmsTimeout timeout)
        {
            // Prepare the GObject request
            GObject request = CreateRequest("RemoveWriteProtection", startTimestamp, stopTimestamp);

            // Send the report and parse the response
            MethodResult<GObject> result = CommunicationProtocol.SendREQ(request, false, true, timeout);
            // Only the send result is checked; the reply body is not parsed.
            return result.Result;
        }

        /// <inheritdoc />
        public MethodResult<Tuple<long, long>> RemoveRecording(long id, long startTimestamp, long stopTimestamp, VmsTimeout timeout)
        {
            // Prepare the GObject request
            GObject request = CreateRequest("MDSRemoveRecording", id, startTimestamp, stopTimestamp);

            // Send the report and parse the response
            MethodResult<GObject> result = CommunicationProtocol.SendREQ(request, false, false, timeout);
            // Sent under the wire name "MDSRemoveRecording" with the id first. The reply follows
            // the status-plus-two-Int8 shape used by SetWriteProtection.
            MethodResult<Tuple<long, long>> ret = new MethodResult<Tuple<long, long>>(result.Result);
            if (ret.Result == Error.OK)
            {
                GObject retValue = result.ReturnValue;
                if (retValue.Type != GObject.TYPE.Object)
                {
                    return new MethodResult<Tuple<long, long>>(new Error(ErrorCode.InvalidPacket));
                }

                if (retValue.ChildCount < 3)
                {
                    return new MethodResult<Tuple<long, long>>(new Error(ErrorCode.InvalidPacket));
                }

                if (retValue.GetChildAt(0).AsInt4 != 0)
                {
                    return new MethodResult<Tuple<long, long>>(new Error(retValue.GetChildAt(0).AsInt4));
                }

                // Success: Return
                ret.ReturnValue = new Tuple<long, long>(retValue.GetChildAt(1).AsInt8, retValue.GetChildAt(2).AsInt8);
            }

            // Done - return result
            return ret;
        }

        /// <inheritdoc />
        public MethodResult<List<AlarmRecordingInfo>> GetAlarmScenarioOccurrencies(long startTimestamp, long stopTimestamp, VmsTimeout timeout)
        {
            // Timeline debug is read once and reused for all logging inside the decoding loops.
            var logTraceIsEnabled = LogTimeLine.IsDebugEnabled();

            GObject request = new GObject(GObject.TYPE.Object, "GetAlarmScenarioOccurrencies", false);
            request.AddChild(new GObject(startTimestamp));
            request.AddChild(new GObject(stopTimestamp));

            if (logTraceIsEnabled)
            {
                LogTimeLine.Debug("GetAlarmScenarioOccurrencies", GetNameInfo(),
                    $"startTimestamp: {startTimestamp.LongToDateTime()} / {startTimestamp}, stopTimeStamp: {stopTimestamp.LongToDateTime()} / {stopTimestamp}");
            }

            MethodResult<GObject> sendResult = CommunicationProtocol.SendREQ(request, false, false, timeout);
            if (sendResult.Result != Error.OK)
            {
                Log.Info("GetAlarmRecording", "The server request returned " + sendResult.Result);

                return new MethodResult<List<AlarmRecordingInfo>>(sendResult.Result);
            }

            GObject response = sendResult.ReturnValue;
            // Child 0 is a status code; a nonzero value becomes the returned Error with no list.
            int ret = response.GetChildAt(0).AsInt4;
            if (ret != 0)
            {
                Log.Info("GetAlarmRecording", "The server request returned as Child" + ret);
                return new MethodResult<List<AlarmRecordingInfo>>(new Error(ret));
            }

            List<AlarmRecordingInfo> infos = new List<AlarmRecordingInfo>();
            GObject resultContainer = response.GetChildAt(1);
            // A null container is not an error: the method returns an empty list with OK.
            if (!resultContainer.IsNull)
            {
                foreach (GObject info in resultContainer.GetChildren())
                {
                    // Each child is a byte array holding an 8-byte alarm ID and an 8-byte base
                    // timestamp, followed by 9-byte records (a 5-byte start and a 4-byte length)
                    // until its end. The offset restarts at zero for every child.
                    int offset = 0;
                    byte[] infoBytes = info.AsByteArray;

                    long id = ByteArraySerializer.ReadInt8(infoBytes, ref offset);
                    long baseTimeStamp = ByteArraySerializer.ReadInt8(infoBytes, ref offset);

                    if (logTraceIsEnabled)
                    {
                        LogTimeLine.Debug("GetAlarmScenarioOccurrencies", GetNameInfo(),
                            $" AlarmID {id.FormatAsIDWithOriginalValue()}, reference time {baseTimeStamp.LongToDateTime()} / {baseTimeStamp}");
                    }

                    while (offset < infoBytes.Length)
                    {
                        long timeStamp = ByteArraySerializer.ReadIntX(infoBytes, 5, ref offset);
                        long timeRange = ByteArraySerializer.ReadIntX(infoBytes, 4, ref offset);

                        // Start and stop are the base plus the raw values, with no special case
                        // for -1 or zero lengths. Example: base 5000, start 100, length 30 gives
                        // 5100 to 5130.
                        AlarmRecordingInfo alarmRecordingInfo =
                            new AlarmRecordingInfo(id, (baseTimeStamp + timeStamp), (baseTimeStamp + timeStamp + timeRange));

                        if (logTraceIsEnabled)
                        {
                            LogTimeLine.Debug("GetAlarmScenarioOccurrencies", GetNameInfo(),
                                $"  Created {alarmRecordingInfo} from raw values start {timeStamp} and duration {timeRange}");
                        }


                        infos.Add(alarmRecordingInfo);
                    }
                }
            }

            // Sorts with AlarmRecordingInfo's default comparer, so the returned order is defined
            // by that type rather than by the reply.
            infos.Sort();

            if (logTraceIsEnabled)
            {
                LogTimeLine.Debug("GetAlarmScenarioOccurrencies", GetNameInfo(),
                $"Got {infos.Count} AlarmRecordingInfo");
            }

            return new MethodResult<List<AlarmRecordingInfo>>(infos);
        }

        /// <inheritdoc />
        public MethodResult<Range> GetAlarmRecording(long entityID, Guid installationID, long time, VmsTimeout timeout)
        {
            // Stays null when the server reports no usable recording. The method then still
            // returns Error.OK, so callers must check ReturnValue for null.
            Range alarmRecordingRange = null;

            // Prepare the GOject request
            GObject getAlarmTimerange = new GObject(GObject.TYPE.Object, "GetAlarmTimerange", false);
            getAlarmTimerange.AddChild(new GObject(entityID));
            getAlarmTimerange.AddChild(new GObject(time));

            // Send the request and parse the response
            MethodResult<GObject> sendResult = CommunicationProtocol.SendREQ(getAlarmTimerange, false, false, timeout);
            if (sendResult.Result != Error.OK)
            {
                Log.Info("GetAlarmRecording", "The server request returned " + sendResult.Result);

                return new MethodResult<Range>(sendResult.Result);
            }

            GObject response = sendResult.ReturnValue;
            // Two or three children are accepted: start and stop, plus an optional audio child.
            // Any other count returns InvalidValue.
            if (response.ChildCount < 2)
            {
                Log.Error("GetAlarmRecording", "Invalied response. Children count too low.");
                return new MethodResult<Range>(new Error(ErrorCode.InvalidValue));
            }

            if (response.ChildCount > 3)
            {
                Log.Error("GetAlarmRecording", "Invalid response. Children count too high.");
                return new MethodResult<Range>(new Error(ErrorCode.InvalidValue));
            }

            // Three outcomes follow. A negative start logs info and gives no range. A start more
            // than 60000 after the requested time logs a warning and gives no range. Otherwise a
            // range from start to stop is built.
            long start = response.GetChildAt(0).AsInt8;
            long stop = response.GetChildAt(1).AsInt8;
            // Defaults to an empty array so the audio check below also covers a missing or null
            // third child.
            byte[] audioBytes = Array.Empty<Byte>();
            if (response.ChildCount == 3 && !response.GetChildAt(2).IsNull)
            {
                audioBytes = response.GetChildAt(2).AsByteArray;
            }

            // Special cases
            if (start < 0)
            {
                // Start timestamp is -1: This is not an error - it might just mean there is no recording for the requested time.
                // No range is returned and an informational message is logged.
                Log.Info("GetAlarmRecording", "Assume there was no recording for " + entityID.FormatAsIDWithOriginalValue() + " at " + time.LongToDateTime());
            }
            else if (start > time + 60000)
            {
                // Example: requested time 100000 and start 170000 exceed the 160000 limit, so no
                // range is returned. A start of 150000 would produce a range.
                Log.Warn("GetAlarmRecording", "Request for" + time + "returned a starting time of " + start.LongToDateTime() + ": assume there was no recording");
            }
            else
            {
                // Return alarm recording from start stop
                alarmRecordingRange = new Range(installationID, entityID, true, start, stop);

                // Special case: Audio included!
                if (audioBytes.Length != 0)
                {
                    // The audio header is attached as the range's Tag only if it loads as
                    // initialized. Otherwise the range is returned without a tag.
                    AudioHeader audioHeader = AudioHeader.LoadFromByteArray(audioBytes);
                    if (audioHeader.Initialized)
                    {
                        alarmRecordingRange.Tag = audioHeader;
                    }
                }
            }

            // Reached on every path that got a valid reply, including the no-recording cases
            // above.
            return new MethodResult<Range>(Error.OK, alarmRecordingRange);
        }

        /// <inheritdoc />
        public Error MarkAlarmRecording(ref long startTimestamp, ref long stopTimestamp, ref long alarmID)
        {
            // Prepare the GOject request
            GObject markAsAlarmRecording = new GObject(GObject.TYPE.Object, "MarkAsAlarmRecording", false);
            // The ref arguments are sent in the order alarmID, start, stop. They are overwritten
            // only on full success, so on any error the caller's values stay unchanged.
            markAsAlarmRecording.AddChild(new GObject(alarmID));
            markAsAlarmRecording.AddChild(new GObject(startTimestamp));
            markAsAlarmRecording.AddChild(new GObject(stopTimestamp));

            // Send the request and parse the response
            MethodResult<GObject> sendResult = CommunicationProtocol.SendREQ(markAsAlarmRecording, false, true, VmsTimeout.Default);
            // Uses VmsTimeout.Default; this method has no timeout parameter.
            if (sendResult.Result != Error.OK)
            {
                Log.Info("MarkAlarmRecording", "The server request returned " + sendResult.Result);

                return sendResult.Result;
            }

            GObject response = sendResult.ReturnValue;

            if (response.Type != GObject.TYPE.Object)
            {
                Log.Error("MarkAlarmRecording", " Invalid GObject : " + response.ToStringExtended());
                return new Error(ErrorCode.InvalidPacket);
            }

            // The reply must hold a status plus three Int8 values: the alarm ID, the start and the
            // stop.
            if (response.ChildCount < 4)
            {
                Log.Error("MarkAlarmRecording", " Invalid GObject : " + response.ToStringExtended());
                return new Error(ErrorCode.InvalidPacket);
            }

            if (response.GetChildAt(0).AsInt4 != 0)
            {
                // Bad response
                return new Error(response.GetChildAt(0).AsInt4);
            }

            // success
            alarmID = response.GetChildAt(1).AsInt8;
            // Each ref output is read by position: child 1 is the alarm ID, child 2 the start and
            // child 3 the stop.
            startTimestamp = response.GetChildAt(2).AsInt8;
            stopTimestamp = response.GetChildAt(3).AsInt8;

            return Error.OK;
        }

        /// <inheritdoc />
        public MethodResult<Range> GetAlarmRecordingForAlarmID(long alarmID)
        {
            // Starts as Error.Unknown. Every return path below sets Result explicitly before
            // returning.
            MethodResult<Range> mrResult = new MethodResult<Range>(Error.Unknown);

            // Prepare the GOject request
            GObject request = new GObject(GObject.TYPE.Object, "GetAlarmInstance", false);
            request.AddChild(new GObject(alarmID));

            // Send the request and parse the response
            MethodResult<GObject> mrResponse = CommunicationProtocol.SendREQ(request, false, false, VmsTimeout.Default);

            // Error notification?
            if (mrResponse.Result.Code != ErrorCode.OK)
            {
                Log.Error("GetAlarmRecordingForAlarmID", mrResponse.Result.ToString());
                mrResult.Result = mrResponse.Result;
                return mrResult;
            }

            GObject response = mrResponse.ReturnValue;
            if (response.Type != GObject.TYPE.Object)
            {
                Log.Error("GetAlarmRecordingForAlarmID", " Invalid GObject : " + response.ToStringExtended());
                mrResult.Result = new Error(ErrorCode.InvalidPacket);
                return mrResult;
            }

            if (response.ChildCount < 3)
            {
                Log.Error("GetAlarmRecordingForAlarmID", " Invalid GObject : " + response.ToStringExtended());
                mrResult.Result = new Error(ErrorCode.InvalidPacket);
                return mrResult;
            }

            GObject rc = response.GetChildAt(0);
            // Unlike the other methods here, the status child's type is checked. A non-Int4 status
            // is rejected as InvalidPacket rather than read.
            if (rc.Type != GObject.TYPE.Int4)
            {
                Log.Error("GetAlarmRecordingForAlarmID", " Invalid GObject : " + response.ToStringExtended());
                mrResult.Result = new Error(ErrorCode.InvalidPacket);
                return mrResult;
            }

            Int32 ret = rc.AsInt4;
            // Only negative status codes fail here; zero and positive values are treated as
            // success. Several other methods here reject any nonzero status.
            if (ret < 0)
            {
                mrResult.Result = new Error(ret);
                Log.Error("GetAlarmRecordingForAlarmID", " " + mrResult.Result);
                return mrResult;
            }

            // success
            Int64 start = response.GetChildAt(1).AsInt8;
            Int64 stop = response.GetChildAt(2).AsInt8;

            // The reply carries no installation or entity, so the range is built with Guid.Empty
            // and entity -1.
            Range createdAlarmRecording = new Range(Guid.Empty, -1, true, start, stop);

            mrResult.ReturnValue = createdAlarmRecording;
            mrResult.Result = Error.OK;

            return mrResult;
        }

        /// <inheritdoc />
        public MethodResult<List<IRecording>> GetAlarmRecordingIDs(DateTime start, DateTime stop)
        {
            // ReturnValue is an empty list from the start, so it is non-null even on every failure
            // return.
            MethodResult<List<IRecording>> mrResult = new MethodResult<List<IRecording>>(Error.Unknown);
            mrResult.ReturnValue = new List<IRecording>();

            // Prepare the GOject request
            GObject request = new GObject(GObject.TYPE.Object, "GetAlarmInstances", false);
            // The start is clamped to at least 0, so a very early DateTime cannot send a negative
            // timestamp. The stop is sent unclamped.
            long min = Math.Max(0, start.DateTimeToLong());
            request.AddChild(new GObject(min));
            request.AddChild(new GObject(stop.DateTimeToLong()));

            // Send the request and parse the response
            MethodResult<GObject> mrResponse = CommunicationProtocol.SendREQ(request, false, false, VmsTimeout.Default);

            // Error notification?
            if (mrResponse.Result.Code != ErrorCode.OK)
            {
                Log.Error("GetAlarmRecordingIDs", " " + mrResponse.Result);
                mrResult.Result = mrResponse.Result;
                return mrResult;
            }

            GObject response = mrResponse.ReturnValue;
            if (response.Type != GObject.TYPE.Object)
            {
                Log.Error("GetAlarmRecordingIDs", " Invalid GObject : " + response.ToStringExtended());
                mrResult.Result = new Error(ErrorCode.InvalidPacket);
                return mrResult;
            }

            if (response.ChildCount < 2)
            {
                Log.Error("GetAlarmRecordingIDs", " Invalid GObject : " + response.ToStringExtended());
                mrResult.Result = new Error(ErrorCode.InvalidPacket);
                return mrResult;
            }

            GObject rc = response.GetChildAt(0);
            if (rc.Type != GObject.TYPE.Int4)
            {
                Log.Error("GetAlarmRecordingIDs", " Invalid GObject : " + response.ToStringExtended());
                mrResult.Result = new Error(ErrorCode.InvalidPacket);
                return mrResult;
            }

            Int32 ret = rc.AsInt4;
            if (ret < 0)
            {
                mrResult.Result = new Error(ret);
                Log.Error("GetAlarmRecordingIDs", " " + mrResult.Result);
                return mrResult;
            }

            GObject container = response.GetChildAt(1);
            // The container must be a Segment-typed GObject; its raw bytes are decoded below.
            if (container.Type != GObject.TYPE.Segment)
            {
                Log.Error("GetAlarmRecordingIDs", " Invalid GObject : " + response.ToStringExtended());
                mrResult.Result = new Error(ErrorCode.InvalidPacket);
                return mrResult;
            }

            // Layout: a BYTES_PER_INT64-wide reference start, then records of a
            // BYTES_PER_INT64-wide alarm ID, a 5-byte relative start and a 4-byte length, read
            // until the offset reaches the end.
            Byte[] bytes = container.AsByteArray;
            int offset = 0;
            long referenceStart =  ByteArraySerializer.ReadIntX(bytes, ByteArraySerializer.BYTES_PER_INT64, ref offset);
            while (offset < bytes.Length)
            {
                long alarmID = ByteArraySerializer.ReadIntX(bytes, ByteArraySerializer.BYTES_PER_INT64, ref offset);
                long relativeStart = ByteArraySerializer.ReadIntX(bytes, 5, ref offset);
                long length = ByteArraySerializer.ReadIntX(bytes, 4, ref offset);

                // Example: reference 10000, relative start 500 and length 200 give a recording
                // from 10500 to 10700. Installation and entity are unknown here, so Guid.Empty and
                // -1 are used.
                mrResult.ReturnValue.Add(new MediaSourceProxyRecording(Guid.Empty, -1, alarmID, true, referenceStart + relativeStart, referenceStart + relativeStart + length));
            }

            mrResult.Result = Error.OK;
            return mrResult;
        }

        /// <inheritdoc />
        public Error StartAlarmRecording(long preAlarm, long postAlarm, ref long alarmID)
        {
            // Prepare the GObject request
            GObject startAlarmRecording = new GObject(GObject.TYPE.Object, "StartAlarmRecording", false);
            // The incoming alarmID is sent first, before the pre- and post-alarm values. It is
            // replaced with the server's ID only when the reply status is zero.
            startAlarmRecording.AddChild(new GObject(alarmID));
            startAlarmRecording.AddChild(new GObject(preAlarm));
            startAlarmRecording.AddChild(new GObject(postAlarm));


            // Send the request and parse the response
            MethodResult<GObject> sendResult = CommunicationProtocol.SendREQ(startAlarmRecording, false, false, VmsTimeout.Default);
            if (sendResult.Result != Error.OK)
            {
                Log.Error("StartAlarmRecording", " " + sendResult.Result);
                return sendResult.Result;
            }

            GObject response = sendResult.ReturnValue;
            if (response.Type != GObject.TYPE.Object)
            {
                Log.Error("StartAlarmRecording", " Invalid GObject : " + response.ToStringExtended());
                return new Error(ErrorCode.InvalidPacket);
            }

            if (response.ChildCount < 2)
            {
                Log.Error("StartAlarmRecording", " Invalid GObject : " + response.ToStringExtended());
                return new Error(ErrorCode.InvalidPacket);
            }

            // A nonzero status is returned as an Error and leaves alarmID as the caller passed it.
            if (response.GetChildAt(0).AsInt4 != 0)
            {
                // Bad response
                return new Error(response.GetChildAt(0).AsInt4);
            }

            // success
            alarmID = response.GetChildAt(1).AsInt8;
            return Error.OK;
        }

        /// <inheritdoc />
        public Error SynchronizeEdgeStorage(long startTime, long endTime)
        {
            GObject request = CreateRequest("SynchronizeEdgeStorage", startTime, endTime);

            // Fire-and-check: only the send result is returned, and no reply content is read.
            return CommunicationProtocol.SendREQ(request, false, false, VmsTimeout.Default).Result;
        }

		#endregion
    }

    /// <summary>
    /// Info about connected Mobile Clients
    /// </summary>
    public class MobileClientInfo
    {
        /// <summary>
        /// IP End Point eg. 192.168.178.11:54324
        /// </summary>
        public string IPEndPoint;
        /// <summary>
        /// Timestamp at which the client logged in with the server
        /// </summary>
        public long LoginTimestamp;
        /// <summary>
        /// Featureset selected by the client during Login
        /// </summary>
        public long Featureset;
        /// <summary>
        /// Username of the client (duplicates will be removed internally)
        /// </summary>
        public string Username;

        /// <summary>
        /// Ctor
        /// </summary>
        public MobileClientInfo()
        { }

        /// <summary>
        /// Ctor
        /// </summary>
        public MobileClientInfo(string endPoint, long loginTimestamp, long featureset, string username)
        {
            // Stores the four values as given; Username is not deduplicated here.
            IPEndPoint = endPoint;
            LoginTimestamp = loginTimestamp;
            Featureset = featureset;
            Username = username;
        }

        /// <summary>
        /// Converts a GObject to a MobileClientInfo object
        /// </summary>
        /// <param name="obj">Object to be converted</param>
        /// <returns>Object composed of the data given by the GObject</returns>
        public static MobileClientInfo FromGObject(GObject obj)
        {
            // Reads four children by position without checking the child count. The positions must
            // match the order ToGObject writes them, so the two methods round-trip the same four
            // fields.
            return new MobileClientInfo()
            {
                IPEndPoint = obj.GetChildAt(0).AsString,
                LoginTimestamp = obj.GetChildAt(1).AsInt8,
                Featureset = obj.GetChildAt(2).AsInt8,
                Username = obj.GetChildAt(3).AsString
            };
        }

        /// <summary>
        /// Convert back to GObject
        /// </summary>
        public GObject ToGObject()
        {
            // Writes children in the fixed order endpoint, login timestamp, featureset, username
            // under the object name "Client". Reordering them would break FromGObject.
            GObject obj = new GObject(GObject.TYPE.Object, "Client", false);
            obj.AddChild(new GObject(IPEndPoint));
            obj.AddChild(new GObject(LoginTimestamp));
            obj.AddChild(new GObject(Featureset));
            obj.AddChild(new GObject(Username));

            return obj;
        }
    }
}
