/*
 * Holds shared timing values, a queue size and request name strings for camera commands, plus two
 * helpers that convert between milliseconds since 1970 and DateTime. The helpers are inverses
 * apart from rounding: one scales milliseconds to ticks and adds the 1970 offset, the other
 * removes the offset and scales back.
 */
using System;
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    public class CameraConstants
    {
        public const int ReconnectTimeout = 10000;
        public const int BandwidthTimer = 10000;
        public const int RandomTimeoutMin = 3000;
        public const int RandomTimeoutMax = 5000;
        public const int SrpcTimeout = 10000;
        public const int PtzTimeout = 100;
        public const int QueueSize = 10;
        /// <summary>
        /// Callers get each Req constant's string value, not its identifier, and several values
        /// differ from their names: ReqSetPresentPosition holds "SetPresetPosition" and
        /// ReqStatusMotionDection holds "MotionDetectionInfo". Search by value when matching
        /// request names.
        /// </summary>
        public const string ReqSetCenterPtz = "SetCenterPT";
        public const string ReqSetAbsolutPtz = "SetAbsolutePTZ";
        public const string ReqSetAbsoluteZ = "SetAbsoluteZ";
        public const string ReqSetRelativePtz = "SetRelativePTZ";
        public const string ReqSetAreaZoom = "SetZoomArea";
        public const string ReqSetContinuesPtz = "SetContinuousPTZ";
        public const string ReqSetAbsoluteIris = "SetAbsoluteIris";
        public const string ReqSetRelativeIris = "SetRelativeIris";
        public const string ReqSetContinuesIris = "SetContinuousIris";
        public const string ReqSetAutoIris = "SetAutoIris";
        public const string ReqSetAbsoluteFocus = "SetAbsoluteFocus";
        public const string ReqSetRelativeFocus = "SetRelativeFocus";
        public const string ReqSetContinuesFocus = "SetContinuousFocus";
        public const string ReqSetAutoFocus = "SetAutoFocus";
        public const string ReqSetZeroLux = "SetZeroLux";
        public const string ReqSetAutoZeroLux = "SetAutoZeroLux";
        public const string ReqSetHomePosition = "SetHomePosition";
        public const string ReqStopAllControlCommands = "StopAllControlCommands";
        public const string ReqSetPresentPosition = "SetPresetPosition";
        public const string ReqOpenContentStream = "OpenContentStream";
        public const string ReqSetStreamParameter = "SetStreamParameter";
        public const string ReqSetTranscodingStreamParameter = "SetTranscodingStreamParameterClientRequest";
        public const string ReqSetBandwidthLimit = "SetBandwidthLimitation";
        public const string ReqStartLiveStreaming = "StartLiveStreaming";
        public const string ReqStopStreaming = "StopStreaming";
        public const string ReqStartTalking = "StartTalking";
        public const string ReqStopTalking = "StopTalking";
        public const string ReqReadNearestFrame = "ReadNearestFrame";
        public const string ReqReadNextFrame = "ReadNextFrame";
        public const string ReqReadPreviousFrame = "ReadPreviousFrame";
        public const string ReqReadMultipleFrames = "ReadMultipleFrames";
        public const string ReqGetJpegSnapshot = "GetJpegSnapshot";
        public const string ReqGetAllPresetsFromCamera = "GetAllPresetsFromCamera";
        public const string ReqAddCameraPresets = "AddCameraPresets";
        public const string ReqAddPresetPosition = "AddPresetPosition";
        public const string ReqRemovePresetPosition = "RemovePresetPosition";
        public const string ReqAddHomePosition = "AddHomePosition";
        public const string ReqInvokeAction = "InvokeAction";
        public const string ReqStartMotionDetectionConfiguration = "StartMotionDetectionCnf";
        public const string ReqStopMotionDetectionConfiguration = "StopMotionDetectionCnf";
        public const string ReqLogin = "Login";
        public const string ReqLock = "LockControl";
        public const string ReqUnlock = "UnlockControl";
        public const string ReqMotionDetected = "MotionDetected";
        public const string ReqMotionEnd = "MotionEnd";
        public const string ReqReadGOP = "ReadGOP";
        public const string ReqUpdateGenericEventTrigger = "UpdateGenericEventTrigger";
        public const string ReqStatusAbsolutePtz = "StatusAbsolutePTZ";
        public const string ReqStatusAutoIris = "StatusAutoIris";
        public const string ReqStatusAutoFocus = "StatusAutoFocus";
        public const string ReqStatusZeroLux = "StatusZeroLux";
        public const string ReqStatusContentStream = "StatusContent";
        public const string ReqStatusRecording = "StatusRecording";
        public const string ReqStatusService = "StatusService";
        public const string ReqStatusControlLock = "StatusControlLock";
        public const string ReqStatusControlPriority = "StatusControlPriority";
        public const string ReqStatusMotionDection = "MotionDetectionInfo";

        /// <summary>
        /// Ticks of midnight on 1 January 1970 with unspecified kind, used as the epoch offset by
        /// both helpers.
        /// </summary>
        private static readonly long D1970 = new DateTime(1970, 1, 1).Ticks;

        /// <summary>
        /// DateTime ticks are 100 ns long, so 10000 ticks make one millisecond.
        /// </summary>
        private const long MmsecFactor = 10000;

        /// <summary>
        /// Treats Time as milliseconds since 1970 in UTC. It computes ticks = D1970 + Time*10000,
        /// and ToLocalTime reads that unspecified-kind result as UTC before shifting it to the
        /// local zone. Example: Time 1500 gives 15,000,000 ticks past the epoch, which is 1.5 s
        /// after midnight UTC, returned in local time. Ticks outside the DateTime range make the
        /// constructor throw.
        /// </summary>
        public static DateTime UnixTime2DateTime(long Time)
        {
            return new DateTime(D1970 + Time * MmsecFactor).ToLocalTime();
        }

        /// <summary>
        /// Converts to UTC first, taking an unspecified-kind input as local, then subtracts the
        /// epoch ticks and divides by 10000. Integer division drops sub-millisecond ticks, so
        /// 15,009,999 ticks past the epoch yields 1500.
        /// </summary>
        public static long DateTime2UnixTime(DateTime dayTime)
        {
            return (dayTime.ToUniversalTime().Ticks - D1970) / MmsecFactor;
        }
    }
}
