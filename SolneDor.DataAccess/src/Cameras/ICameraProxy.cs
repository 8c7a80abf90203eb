/*
 * Declares the contract a client uses to talk to one camera over SRPC. Init binds a communication
 * protocol, a request-name repository and the camera entity id. After that, the Req methods send
 * commands and queries to the camera, and the events deliver state the camera reports back, such
 * as PTZ, iris, focus, recording, control lock and motion detection. Connection changes enter
 * through OnSRPCConnectionStateChanged, and ConnectionStateChangedEvent reports them paired with
 * the protocol they came from.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SolneDor.Base;
using SolneDor.DataAccess.Srpc;

namespace SolneDor.DataAccess.Cameras
{
    /// <summary>
    ///     SRCP Communcation definition between client and camera
    ///     all SRCP Communciation from the client to the camera
    ///         sends over this interface (only exception central event)
    /// </summary>
    public interface ICameraProxy
    {
        event Action<AbsolutePTZ> AbsolutePTZEvent;
        event Action<AutoIris> AutoIrisEvent;
        event Action<AutoFocus> AutoFocusEvent;
        event Action<ZeroLux> ZeroLuxEvent;
        event Action<ContentInfo> ContentStreamEvent;
        event Action<RecordingState> RecordingEvent;
        event Action<Service> ServiceEvent;
        event Action<StatusControlLock> StatusControlLockEvent;
        event Action<StatusControlPriority> StatusControlPriorityEvent;
        event Action<StatusControlPtzUser> StatusControlPtzUserEvent;
        event Action<MotionDetectionInfos> MotionDetectionInfoEvent;
        /// <summary>
        /// Carries the protocol instance as well as the state, so a subscriber listening to several
        /// connections can tell which one changed.
        /// </summary>
        event Action<ICommunicationProtocol, ConnectionState> ConnectionStateChangedEvent;
        int Timeout { get; set; }

        /// <summary>
        /// Callers can only read this flag; any change to it comes from the implementation.
        /// </summary>
        bool WeAreVeryBusy { get; }

        /// <summary>
        ///     init SRPC Connection and hock all needed communication calls
        /// </summary>
        /// <param name="srpcLayer">ISrpcLayer</param>
        /// <param name="requestNameRepository">To get test requests</param>
        /// <param name="ent">camera id </param>
        void Init(ICommunicationProtocol srpcLayer, ISrpcRequestNameRepository requestNameRepository, long ent);

        /// <summary>
        /// Dispose is a plain member because ICameraProxy does not inherit IDisposable, so a
        /// variable typed as ICameraProxy cannot be used in a using statement and must be disposed
        /// explicitly.
        /// </summary>
        void Dispose();

        /// <summary>
        /// Its signature matches ConnectionStateChangedEvent's Action&lt;ICommunicationProtocol,
        /// ConnectionState&gt;, so it can be attached directly as a handler for that shape of
        /// callback.
        /// </summary>
        void OnSRPCConnectionStateChanged(ICommunicationProtocol prot, ConnectionState state);
        Error ReqMotionDetected();
        Error ReqMotionEnded();
        /// <summary>
        /// Most control commands from here through ReqSetPresetPosition start with the requesting
        /// entity's ID, PTZ priority and priority timeout, so each request states who asks and at
        /// what priority. ReqUpdateGenericEventTrigger is the exception.
        /// </summary>
        Error ReqSetCenterPTZ(long requestingEntityID, long requestingEntityPTZPriority, long requestingEntityPTZPriorityTimeout, int centerX, int centerY);
        Error ReqSetAbsolutePanTilt(long requestingEntityID, long requestingEntityPTZPriority, long requestingEntityPTZPriorityTimeout, int pan, int tilt);
        Error ReqSetAbsoluteZ(long requestingEntityID, long requestingEntityPTZPriority, long requestingEntityPTZPriorityTimeout, int zoom);
        Error ReqSetRelativeZ(long requestingEntityID, long requestingEntityPTZPriority, long requestingEntityPTZPriorityTimeout, int zoom);
        Error ReqSetZoomArea(long requestingEntityID, long requestingEntityPTZPriority, long requestingEntityPTZPriorityTimeout, int x, int y, int width, int height);
        Error ReqUpdateGenericEventTrigger();
        Error ReqSetContinuousPTZ(long requestingEntityID, long requestingEntityPTZPriority, long requestingEntityPTZPriorityTimeout, int panSpeed, int tiltSpeed, int zoomSpeed);
        Error ReqSetAbsoluteIris(long requestingEntityID, long requestingEntityPTZPriority, long requestingEntityPTZPriorityTimeout, int step);
        Error ReqSetRelativeIris(long requestingEntityID, long requestingEntityPTZPriority, long requestingEntityPTZPriorityTimeout, int step);
        Error ReqSetContinuousIris(long requestingEntityID, long requestingEntityPTZPriority, long requestingEntityPTZPriorityTimeout, int speed);
        Error ReqSetAutoIris(long requestingEntityID, long requestingEntityPTZPriority, long requestingEntityPTZPriorityTimeout, bool active);
        Error ReqSetAbsoluteFocus(long requestingEntityID, long requestingEntityPTZPriority, long requestingEntityPTZPriorityTimeout, int step);
        Error ReqSetRelativeFocus(long requestingEntityID, long requestingEntityPTZPriority, long requestingEntityPTZPriorityTimeout, int speed);
        Error ReqSetContinuousFocus(long requestingEntityID, long requestingEntityPTZPriority, long requestingEntityPTZPriorityTimeout, int speed);
        Error ReqSetAutoFocus(long requestingEntityID, long requestingEntityPTZPriority, long requestingEntityPTZPriorityTimeout, bool active);
        Error ReqSetZeroLux(long requestingEntityID, long requestingEntityPTZPriority, long requestingEntityPTZPriorityTimeout, bool active);
        Error ReqSetAutoZeroLux(long requestingEntityID, long requestingEntityPTZPriority, long requestingEntityPTZPriorityTimeout, bool active);
        Error ReqSetHomePosition(long requestingEntityID, long requestingEntityPTZPriority, long requestingEntityPTZPriorityTimeout);
        Error ReqSetPresetPosition(long requestingEntityID, long requestingEntityPTZPriority, long requestingEntityPTZPriorityTimeout, string position);
        /// <summary>
        /// Unlike the set commands above, this one takes no requester identity or priority.
        /// </summary>
        Error ReqStopAllControlCommands();
        /// <summary>
        /// Takes the stream mode, TCP port, client and session IDs and a protocol name.
        /// ReqStartTalking and ReqStopTalking also take a session ID.
        /// </summary>
        Error ReqOpenContentStream(StreamMode type, int tcpPort, long clientID, long sessionID, string protocol);
        Error ReqSetStreamParameter(int jpegSpeed, string mpegSpeed, bool withAudio, int videoClassification);
        /// <summary>
        /// Takes the same four arguments as ReqSetStreamParameter, followed by the transcoding
        /// frame rate, height, quality, codec and maximum bandwidth.
        /// </summary>
        Error ReqSetTranscodingStreamParameter(int jpegSpeed, string mpegSpeed, bool withAudio, int videoClassification, long transcodingFramerate, int transcodedVideoHeight, int transcodingQuality, int transcodingMediaCodec, long maxBandwidth);
        Error ReqSetBandwidthLimit(int bandwidthLimit);
        Error ReqStartLiveStreaming(int transactionID);
        Error ReqStopStreaming();
        Error ReqStartTalking(long sessionID);
        Error ReqStopTalking(long sessionID);
        /// <summary>
        /// ReqReadFrame, ReqReadMultipleFrames and ReqReadGroupOfPictures each take a
        /// transactionID, as ReqStartLiveStreaming does.
        /// </summary>
        Error ReqReadFrame(GotoMode gotoMode, long timestampPosition, int transactionID);
        Error ReqReadMultipleFrames(List<FrameType> mediaTypes, int track, long from, long to, long maxVolume, int transactionID, long millifps, long playbackSpeed, byte[] serializedToken);
        Error ReqReadGroupOfPictures(long timestamp, int transactionID);
        /// <summary>
        /// The snapshot comes back through the out parameter, while the return value carries only
        /// the Error.
        /// </summary>
        Error ReqGetJpegSnapshot(int width, int height, out JpegSnapshot jpegSnapshotEvent);
        /// <summary>
        /// Returns MethodResult&lt;GObject&gt; rather than Error, so the result can carry the
        /// preset data as well as the outcome.
        /// </summary>
        MethodResult<GObject> ReqGetAllPresetsFromCamera(long entityId);
        /// <summary>
        /// Async variant of ReqAddCameraPresets. Neither variant returns an Error, so no per-call
        /// outcome comes back to the caller.
        /// </summary>
        Task ReqAddCameraPresetsAsync(List<CameraPreset> presets);

        void ReqAddCameraPresets(List<CameraPreset> presets);

        /// <summary>
        /// Get a camera preset.
        /// </summary>
        /// <param name="entityID">The id of the camera.</param>
        /// <param name="presetName">The name of the preset</param>
        /// <param name="ptzData">PTZ data of the preset</param>
        /// <returns>Returns an empty error object if successful, otherwise the error object to determine the cause.</returns>
        Error ReqAddPresetPosition(long entityID, string presetName, out Byte[] ptzData);
        /// <summary>
        /// Removes a preset by name alone, without the entity id that ReqAddPresetPosition takes.
        /// </summary>
        Error ReqRemovePresetPosition(string preSetName);
        /// <summary>
        /// Like ReqAddPresetPosition, it hands back the PTZ data through an out parameter.
        /// </summary>
        Error ReqAddHomePosition(out Byte[] ptzData);
        /// <summary>
        /// Configuration data is passed as raw bytes; ReqStopMotionDetectionConfiguration takes no
        /// arguments.
        /// </summary>
        Error ReqStartMotionDetectionConfiguration(byte[] configData);
        Error ReqStopMotionDetectionConfiguration();
        Error ReqLogin(String user, long clientId, long userId);

        /// <summary>
        /// Takes a timeout for the lock; ReqUnlock takes no arguments.
        /// </summary>
        Error ReqLock(long timeout);

        Error ReqUnlock();
    }
}
