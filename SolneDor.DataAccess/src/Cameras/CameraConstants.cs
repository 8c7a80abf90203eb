/*
 * Holds millisecond timeouts, sizes and request-name strings for the camera code, plus two helpers
 * that convert between millisecond Unix time and DateTime. The request names are plain string
 * constants, so changing a value changes it wherever that constant is used. Both conversions share
 * one epoch tick value and one ticks-per-millisecond factor. Apart from the local/UTC shift and
 * the loss of sub-millisecond ticks, each conversion undoes the other.
 */
using System;

namespace SolneDor.DataAccess.Cameras
{
    public class CameraConstants
    {
        public const int RECONNECT_TIMEOUT = 10 * 1000; // 10s

        public const int BANDWIDTH_TIMER = 10 * 1000; // 10s
        /// <summary>
        /// The MIN and MAX pair spans 3000 to 5000 ms. Keep MIN no larger than MAX so the pair
        /// still describes a valid range.
        /// </summary>
        public const int RANDOM_TIMEOUT_MIN = 3 * 1000; // 3s
        public const int RANDOM_TIMEOUT_MAX = 5 * 1000; // 5s

        public const int SRPC_TIMEOUT = 10 * 1000; // 10s
        public const int PTZ_TIMEOUT = 100;
        public const int QUEUE_SIZE = 10;

        /// <summary>
        /// Only the string value, not the constant's name, exists at runtime, so editing a value
        /// changes every place that uses the constant.
        /// </summary>
        public const string REQ_SET_CENTER_PTZ = "SetCenterPT";
        public const string REQ_SET_ABSOLUT_PTZ = "SetAbsolutePTZ";
        public const string REQ_SET_ABSOLUTE_Z = "SetAbsoluteZ";
        public const string REQ_SET_RELATIVE_PTZ = "SetRelativePTZ";
        public const string REQ_SET_AREA_ZOOM = "SetZoomArea";
        public const string REQ_SET_CONTINUES_PTZ = "SetContinuousPTZ";
        public const string REQ_SET_ABSOLUTE_IRIS = "SetAbsoluteIris";
        public const string REQ_SET_RELATIVE_IRIS = "SetRelativeIris";
        public const string REQ_SET_CONTINUES_IRIS = "SetContinuousIris";
        public const string REQ_SET_AUTO_IRIS = "SetAutoIris";
        public const string REQ_SET_ABSOLUTE_FOCUS = "SetAbsoluteFocus";
        public const string REQ_SET_RELATIVE_FOCUS = "SetRelativeFocus";
        public const string REQ_SET_CONTINUES_FOCUS = "SetContinuousFocus";
        public const string REQ_SET_AUTO_FOCUS = "SetAutoFocus";
        public const string REQ_SET_ZERO_LUX = "SetZeroLux";
        public const string REQ_SET_AUTO_ZERO_LUX = "SetAutoZeroLux";
        public const string REQ_SET_HOME_POSITION = "SetHomePosition";
        public const string REQ_STOP_ALL_CONTROL_COMMANDS = "StopAllControlCommands";
        public const string REQ_SET_PRESENT_POSITION = "SetPresetPosition";

        public const string REQ_OPEN_CONTENT_STREAM = "OpenContentStream";
        public const string REQ_SET_STREAM_PARAMETER = "SetStreamParameter";
        public const string REQ_SET_TRANSCODING_STREAM_PARAMETER = "SetTranscodingStreamParameterClientRequest";
        public const string REQ_SET_BANDWIDTH_LIMIT = "SetBandwidthLimitation";
        public const string REQ_START_LIVE_STREAMING = "StartLiveStreaming";
        public const string REQ_STOP_STREAMING = "StopStreaming";
        public const string REQ_START_TALKING = "StartTalking";
        public const string REQ_STOP_TALKING = "StopTalking";
        public const string REQ_READ_NEAREST_FRAME = "ReadNearestFrame";
        public const string REQ_READ_NEXT_FRAME = "ReadNextFrame";
        public const string REQ_READ_PREVIOUS_FRAME = "ReadPreviousFrame";
        public const string REQ_READ_MULTIPLE_FRAMES = "ReadMultipleFrames";
        public const string REQ_GET_JPEG_SNAPSHOT = "GetJpegSnapshot";

        public const string REQ_GET_ALL_PRESETS_FROM_CAMERA = "GetAllPresetsFromCamera";
        public const string REQ_ADD_CAMERA_PRESETS = "AddCameraPresets";
        public const string REQ_ADD_PRESET_POSITION = "AddPresetPosition";
        public const string REQ_REMOVE_PRESET_POSITION = "RemovePresetPosition";
        public const string REQ_ADD_HOME_POSITION = "AddHomePosition";
        public const string REQ_INVOKE_ACTION = "InvokeAction";

        public const string REQ_START_MOTION_DETECTION_CONFIGURATION = "StartMotionDetectionCnf";
        public const string REQ_STOP_MOTION_DETECTION_CONFIGURATION = "StopMotionDetectionCnf";

        public const string REQ_LOGIN = "Login";
        public const string REQ_LOCK = "LockControl";
        public const string REQ_UNLOCK = "UnlockControl";

        public const string REQ_MOTION_DETECTED = "MotionDetected";
        public const string REQ_MOTION_END = "MotionEnd";
        public const string REQ_READ_GOP = "ReadGOP";

        public const string REQ_UPDATE_GENERIC_EVENT_TRIGGER = "UpdateGenericEventTrigger";

        public const string REQ_STATUS_ABSOLUTE_PTZ = "StatusAbsolutePTZ";
        public const string REQ_STATUS_AUTO_IRIS = "StatusAutoIris";
        public const string REQ_STATUS_AUTO_FOCUS = "StatusAutoFocus";
        public const string REQ_STATUS_ZERO_LUX = "StatusZeroLux";
        public const string REQ_STATUS_CONTENT_STREAM = "StatusContent";
        public const string REQ_STATUS_RECORDING = "StatusRecording";
        public const string REQ_STATUS_SERVICE = "StatusService";
        public const string REQ_STATUS_CONTROL_LOCK = "StatusControlLock";
        public const string REQ_STATUS_CONTROL_PRIORITY = "StatusControlPriority";
        public const string REQ_STATUS_PTZ_USER = "StatusPTZUser";
        public const string REQ_STATUS_MOTION_DECTION = "MotionDetectionInfo";

        /// <summary>
        /// Dividing a tick count by this factor turns it into whole milliseconds.
        /// </summary>
        private const long MMSEC_FACTOR = 10 * 1000; // 1 Msec == 10 * 1000 * 100ns
        /// <summary>
        /// Tick count of midnight, 1 January 1970, with unspecified kind. Both conversions treat it
        /// as the UTC epoch.
        /// </summary>
        private static readonly long D1970 = new DateTime(1970, 1, 1).Ticks;

        /// <summary>
        /// Treats time as milliseconds since the epoch. For example, 1000 gives D1970 + 10000000
        /// ticks, which is 00:00:01 UTC on 1 January 1970. ToLocalTime then shifts that to the
        /// machine's zone, because it takes the unspecified-kind value as UTC. An input whose tick
        /// count falls outside the DateTime range makes the constructor throw.
        /// </summary>
        public static DateTime UnixTime2DateTime(long time)
        {
            return new DateTime(D1970 + time*MMSEC_FACTOR).ToLocalTime();
        }

        /// <summary>
        /// Local or unspecified values are first moved to UTC, then the epoch ticks are subtracted.
        /// Integer division by 10000 drops sub-millisecond ticks, so 15000 ticks after the epoch
        /// gives 1. Dates before 1970 give negative results, truncated toward zero.
        /// </summary>
        public static long DateTime2UnixTime(DateTime dayTime)
        {
            return (dayTime.ToUniversalTime().Ticks - D1970)/MMSEC_FACTOR;
        }
    }
}
