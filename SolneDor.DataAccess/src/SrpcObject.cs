/*
 * Holds the request names exchanged over SRPC as string constants, plus a base class for request
 * and response objects that carries a Name and turns it into a GObject. A name travels as the
 * first 4 bytes of its MD5 hash, so changing any string value changes the identifier sent, and the
 * other side no longer finds a handler for it.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    public class SrpcObject
    {
        internal const string PING = "Ping";
        internal const string StartDevice = "StartDevice";
        internal const string StopDevice = "StopDevice";
        internal const string GetStatus = "GetStatus";
        internal const string TriggerAction = "TriggerAction";
        internal const string GetMobileClientList = "GetMobileClientList";

        /// <summary>
        /// In this group the constant names start with GenericDVR, but the strings sent start only
        /// with Generic, so the string value, not the constant name, is what a handler must be
        /// registered under.
        /// </summary>
        internal const string GenericDVRGetConnectionInfo = "GenericGetConnectionInfo";
        internal const string GenericDVRInit = "GenericInit";
        internal const string GenericDVRStartLiveStreaming = "GenericStartLiveStreaming";
        internal const string GenericDVRStopLiveStreaming = "GenericStopLiveStreaming";
        internal const string GenericDVROnReceiveNewFrame = "GenericOnReceiveNewFrame";
        internal const string GenericDVROnError = "GenericOnError";
        internal const string GenericDVROnChannelError = "GenericOnChannelError";
        internal const string GenericDVRShutdown = "GenericShutdown";
        internal const string GenericDVRPing = "GenericPing";
        internal const string GenericDVRGetDeviceDefinition = "GenericGetDeviceDefinition";
        internal const string GenericDVRGetVideoSourceDefinition = "GenericGetVideoSourceDefinition";
        internal const string GenericDVRGetRecordingInfos = "GenericGetRecordingInfos";
        internal const string GenericDVRStartArchiveStreaming = "GenericStartArchiveStreaming";
        internal const string GenericDVRStopArchiveStreaming = "GenericStopArchiveStreaming";
        internal const string GenericDVRReadNearestFrame = "GenericReadNearestFrame";
        internal const string GenericDVRReadNextFrame = "GenericReadNextFrame";
        internal const string GenericDVRReadPreviousFrame = "GenericReadPreviousFrame";
        internal const string GenericDVROnReceiveArchiveFrame = "GenericOnReceiveArchiveFrame";
        internal const string GenericDVRSendContinuousCommand = "GenericSendContinuousCommand";
        internal const string GenericDVRAddPresetPosition = "GenericAddPresetPosition";
        internal const string GenericDVRSetPresetPosition = "GenericSetPresetPosition";
        internal const string GenericDVRRemovePresetPosition = "GenericRemovePresetPosition";
        internal const string GenericDVRGetInputStates = "GenericGetInputStates";
        internal const string GenericDVRSetOutputState = "GenericSetOutputState";

        internal const string AllocateTranscodingChannel = "AllocateTranscodingChannel";
        internal const string CloseTranscodingChannel = "CloseTranscodingChannel";
        internal const string TranscodeFrames = "TranscodeFrames";
        internal const string SetTranscodingStreamParameter = "SetTranscodingStreamParameter";

        internal const string ViewStateForOVDevice = "ViewStateForOVDevice";

        /// <summary>
        /// The names under which the Srpc.Requests and Srpc.Responses classes read the same wire
        /// strings; the last two have no other name.
        /// </summary>
        internal const string GET_STATUS = GetStatus;
        /// <summary>
        /// As const aliases these resolve at compile time to the same strings as the names above,
        /// so both spellings hash to the same identifier.
        /// </summary>
        internal const string START_DEVICE = StartDevice;
        internal const string STOP_DEVICE = StopDevice;
        internal const string TRIGGER_ACTION = TriggerAction;
        internal const string GET_MOBILE_CLIENT_LIST = GetMobileClientList;
        internal const string ALLOCATE_TRANSCODING_CHANNEL = AllocateTranscodingChannel;
        internal const string CLOSE_TRANSCODING_CHANNEL = CloseTranscodingChannel;
        internal const string TRANSCODE_FRAMES = TranscodeFrames;
        internal const string SET_TRANSCODING_STREAM_PARAMETER = SetTranscodingStreamParameter;
        internal const string VIEW_STATE_FOR_OV_DEVICE = ViewStateForOVDevice;
        /// <summary>
        /// These two are strings of their own, so a receiver must register them under exactly these
        /// values.
        /// </summary>
        internal const string ALLOCATE_TRANSCODING_CHANNEL_WITH_TOKEN = "AllocateTranscodingChannelWithToken";
        internal const string GET_PERFORMANCE_DATA = "GetPerformanceData";

        /// <summary>
        /// Public and settable; ToGObject reads it at call time, so a later change shows up in the
        /// next GObject built.
        /// </summary>
        public string Name;

        /// <summary>
        /// Protected, so only subclasses such as SrpcResponseObject create instances, and each
        /// starts with an empty Name.
        /// </summary>
        protected SrpcObject()
        {
            Name = string.Empty;
        }

        /// <summary>
        /// Virtual so that a subclass can add its own content; the base version carries only the
        /// type and the name.
        /// </summary>
        public virtual GObject ToGObject()
        {
            GObject gobj = new GObject(GObject.TYPE.SRPC_OBJECT, Name);

            return gobj;
        }
    }
}
