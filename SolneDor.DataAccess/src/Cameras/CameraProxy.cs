using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.DataAccess.Srpc;

namespace SolneDor.DataAccess.Cameras
{
    public class CameraProxy : ICameraProxy
    {
        private ISrpcRequestNameRepository _requestNameRepository;
        private ICommunicationProtocol _srpcLayer;

        public float AbsolutePanValue;

        public float AbsoluteTiltValue;

        public float AbsoluteZoomValue;

        public bool ZeroLuxValue;

        public string Name;

        protected bool Disposing;

        protected bool IsDisposed;

        private Dictionary<string, Action<GObject>> _requestActions;

        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(CameraProxy));

        public event Action<AbsolutePTZ> AbsolutePTZEvent;
        public event Action<AutoIris> AutoIrisEvent;
        public event Action<AutoFocus> AutoFocusEvent;
        public event Action<ZeroLux> ZeroLuxEvent;
        public event Action<ContentInfo> ContentStreamEvent;
        public event Action<RecordingState> RecordingEvent;
        public event Action<Service> ServiceEvent;

        public event Action<StatusControlLock> StatusControlLockEvent;

        public event Action<StatusControlPriority> StatusControlPriorityEvent;

        public event Action<StatusControlPtzUser> StatusControlPtzUserEvent;

        public event Action<MotionDetectionInfos> MotionDetectionInfoEvent;

        /// <summary>
        /// The connection state of the communication protocol between the client and the camera service changed.
        /// </summary>
        public event Action<ICommunicationProtocol, ConnectionState> ConnectionStateChangedEvent;

        public int Timeout { get; set; }

        protected long EntityID = -1;

        public CameraProxy()
        {
            Name = "CameraService";
        }

        /// <summary>
        /// Order matters. The callbacks are hooked onto the protocol before the name repository and
        /// action table are filled, so a status message that arrives in between can reach a handler
        /// with a null repository. The exception this causes is caught and logged in
        /// CommunicationProtocolReceiveCallback.
        /// </summary>
        public void Init(ICommunicationProtocol srpcLayer, ISrpcRequestNameRepository requestNameRepository, long ent)
        {
            EntityID = ent;

            // The timeout is read once here and is used by every later Request and Fire call
            // unless the Timeout property is set afterwards.
            Timeout = ConfigurationManager.Conf.Timeout;

            _srpcLayer = srpcLayer;
            _srpcLayer.OnRequestReceived = CommunicationProtocolReceiveCallback;
            _srpcLayer.OnConnectionStateChanged = this.OnSRPCConnectionStateChanged;

            _requestNameRepository = requestNameRepository;

            RegisterRequestNames(_requestNameRepository);
            RegisterRequestActions();
        }

        /// <summary>
        /// Every name here must also be a key in RegisterRequestActions, spelled the same way. The
        /// repository maps incoming hashes back to these strings, so a name missing here makes the
        /// matching status message arrive as an unknown hash.
        /// </summary>
        private void RegisterRequestNames(ISrpcRequestNameRepository requestNameRepository)
        {
            requestNameRepository.AddRequestName("StatusAbsolutePTZ");
            requestNameRepository.AddRequestName("StatusAutoIris");
            requestNameRepository.AddRequestName("StatusAutoFocus");
            requestNameRepository.AddRequestName("StatusZeroLux");
            requestNameRepository.AddRequestName("StatusContent");
            requestNameRepository.AddRequestName("StatusRecording");
            requestNameRepository.AddRequestName("StatusService");
            requestNameRepository.AddRequestName("StatusControlLock");
            requestNameRepository.AddRequestName("StatusControlPriority");
            requestNameRepository.AddRequestName("StatusPTZUser");
            requestNameRepository.AddRequestName("MotionDetectionInfo");
        }

        /// <summary>
        /// Keys must match the names registered in RegisterRequestNames exactly. The dictionary is
        /// built once in Init, so status messages that arrive before Init has run have no handler
        /// table.
        /// </summary>
        private void RegisterRequestActions()
        {
            _requestActions = new Dictionary<string, Action<GObject>>()
            {
                {"StatusAbsolutePTZ",  HandleRequestAbsolutePtz},
                {"StatusAutoIris", HandleRequestAutoIris},
                {"StatusAutoFocus", HandleRequestAutoFocus},
                {"StatusZeroLux", HandleRequestZeroLux},
                {"StatusContent", HandleRequestContentStream},
                {"StatusRecording", HandleRequestRecording},
                {"StatusService", HandleRequestService},
                {"StatusControlLock", HandleRequestControlLock},
                {"StatusControlPriority", HandleRequestControlPriority},
                {"StatusPTZUser", HandleRequestPtzUser},
                {"MotionDetectionInfo", HandleRequestMotionDetection}
            };
        }

        /// <summary>
        /// Only detaches the protocol callbacks. Nothing shown here sets Disposing or IsDisposed,
        /// so the guards that check those flags depend on a derived class setting them. Exceptions
        /// are logged at Info level and not rethrown, so Dispose never throws from here.
        /// </summary>
        public virtual void Dispose()
        {
            try
            {
                if (_srpcLayer != null)
                {
                    _srpcLayer.OnRequestReceived = null;
                    _srpcLayer.OnConnectionStateChanged = null;
                }
            }
#pragma warning disable CC0004 // Catch block cannot be empty
            catch (Exception exc)
#pragma warning restore CC0004 // Catch block cannot be empty
            {
                Log.Info("Dispose", exc.GetType().Name + ": " + exc.Message);
            }
        }

        /// <summary>
        /// The communication protocol triggers this method to propagate its current connection state.
        /// </summary>
        public void OnSRPCConnectionStateChanged(ICommunicationProtocol prot, ConnectionState state)
        {
            Log.Info("OnSRPCConnectionStateChanged", "SRPC Connection State Changed: " + state);
            ConnectionStateChangedEvent?.Invoke(prot, state);
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <returns>the name</returns>
        protected virtual string GetName()
        {
            return "CameraProxy" + "<" + EntityID + ">";
        }

        /// <summary>
        /// Fire-and-forget notice; the result only says whether the send was handed off.
        /// </summary>
        public Error ReqMotionDetected()
        {
            var result = Fire("MotionDetected", null);
            if (result.Result != Error.OK)
            {
                Log.Warn("ReqMotionDetected", EntityID.ToString(), "returned [ " + result.Result + " ]");
            }

            return result.Result;
        }

        public Error ReqMotionEnded()
        {
            var result = Fire("MotionEnd", null);
            if (result.Result != Error.OK)
            {
                Log.Warn("ReqMotionEnded", EntityID.ToString(), "returned [ " + result.Result + " ]");
            }

            return result.Result;
        }

        /// <param name="requestingEntityID">the id of the entity which requests the control for the camera</param>
        /// <param name="requestingEntityPTZPriority">a value describing the priority of the request for PTZ control within the hierarchy of the service(s)</param>
        /// <param name="requestingEntityPTZPriorityTimeout">if the request should be rejected after this time (see Milliseconds)</param>
        /// <param name="centerX">the x position the camera should be focussed on (1001 = that means full right)</param>
        /// <param name="centerY">the y position the camera should be focussed on (1001 = that means full down)</param>
        public Error ReqSetCenterPTZ(long requestingEntityID, long requestingEntityPTZPriority, long requestingEntityPTZPriorityTimeout, int centerX, int centerY)
        {
            GObject ptzCommand = new GObject(GObject.TYPE.SEQUENCE, "SetCenterPT", false);

            ptzCommand.AddChild(new GObject(centerX));
            ptzCommand.AddChild(new GObject(centerY));

            ptzCommand.AddChild(new GObject(requestingEntityID));
            ptzCommand.AddChild(new GObject(requestingEntityPTZPriority));
            ptzCommand.AddChild(new GObject(requestingEntityPTZPriorityTimeout));

            var result = Fire(ptzCommand);
            if (result.Result != Error.OK)
            {
                Log.Warn("ReqSetCenterPTZ", EntityID.ToString(), "returned [ " + result.Result + " ]");
            }
            else
            {
                // The camera values are scaled by one thousandth and cached only after the service
                // accepts the command. For example, centerX 500 and centerY 1001 store pan 0.5 and
                // tilt 1.001.
                AbsolutePanValue = centerX * 0.001f;
                AbsoluteTiltValue = centerY * 0.001f;
            }

            return result.Result;
        }

        /// <param name="requestingEntityID">the id of the entity which requests the control for the camera</param>
        /// <param name="requestingEntityPTZPriority">a value describing the priority of the request for PTZ control within the hierarchy of the service(s)</param>
        /// <param name="requestingEntityPTZPriorityTimeout">if the request should be rejected after this time (see Milliseconds)</param>
        /// <param name="pan">absolute camera value</param>
        /// <param name="tilt">absolute camera value</param>
        public Error ReqSetAbsolutePanTilt(long requestingEntityID, long requestingEntityPTZPriority, long requestingEntityPTZPriorityTimeout, int pan, int tilt)
        {
            GObject ptzCommand = new GObject(GObject.TYPE.SEQUENCE, "SetAbsolutePTZ", false);

            ptzCommand.AddChild(new GObject(pan));
            ptzCommand.AddChild(new GObject(tilt));
            // Zoom is sent as a typed placeholder child, so the service receives the same
            // SetAbsolutePTZ layout as a full PTZ command and leaves zoom unchanged.
            ptzCommand.AddChild(new GObject(GObject.TYPE.INT, "Zoom", true));

            ptzCommand.AddChild(new GObject(requestingEntityID));
            ptzCommand.AddChild(new GObject(requestingEntityPTZPriority));
            ptzCommand.AddChild(new GObject(requestingEntityPTZPriorityTimeout));

            var result = Fire(ptzCommand);
            if (result.Result != Error.OK)
            {
                Log.Warn("ReqSetAbsolutePanTilt", EntityID.ToString(), " returned [ " + result.Result + " ]");
            }
            else
            {
                // Same scale as the status handler: pan 1500 is stored as 1.5. This is an
                // int-to-float division, so no integer truncation happens.
                AbsolutePanValue = pan / 1000f;
                AbsoluteTiltValue = tilt / 1000f;
            }

            return result.Result;
        }

        /// <param name="requestingEntityID">the id of the entity which requests the control for the camera</param>
        /// <param name="requestingEntityPTZPriority">a value describing the priority of the request for PTZ control within the hierarchy of the service(s)</param>
        /// <param name="requestingEntityPTZPriorityTimeout">if the request should be rejected after this time (see Milliseconds)</param>
        /// <param name="zoom">absolute camera value</param>
        public Error ReqSetAbsoluteZ(long requestingEntityID, long requestingEntityPTZPriority, long requestingEntityPTZPriorityTimeout, int zoom)
        {
            GObject ptzCommand = new GObject(GObject.TYPE.SEQUENCE, "SetAbsoluteZ", false);

            // Pan and tilt are placeholders here, so only zoom moves. Zoom is cached unscaled,
            // unlike pan and tilt.
            ptzCommand.AddChild(new GObject(GObject.TYPE.INT, "nPan", true));
            ptzCommand.AddChild(new GObject(GObject.TYPE.INT, "nTilt", true));
            ptzCommand.AddChild(new GObject(zoom));

            ptzCommand.AddChild(new GObject(requestingEntityID));
            ptzCommand.AddChild(new GObject(requestingEntityPTZPriority));
            ptzCommand.AddChild(new GObject(requestingEntityPTZPriorityTimeout));

            var result = Fire(ptzCommand);
            if (result.Result != Error.OK)
            {
                Log.Warn("ReqSetAbsoluteZ", EntityID.ToString(), " returned [ " + result.Result + " ]");
            }
            else
            {
                AbsoluteZoomValue = zoom;
            }

            return result.Result;
        }

        /// <param name="requestingEntityID">the id of the entity which requests the control for the camera</param>
        /// <param name="requestingEntityPTZPriority">a value describing the priority of the request for PTZ control within the hierarchy of the service(s)</param>
        /// <param name="requestingEntityPTZPriorityTimeout">if the request should be rejected after this time (see Milliseconds)</param>
        /// <param name="zoom">speed of zoom</param>
        public Error ReqSetRelativeZ(long requestingEntityID, long requestingEntityPTZPriority, long requestingEntityPTZPriorityTimeout, int zoom)
        {
            // Uses the SetRelativePTZ request name with pan and tilt as placeholders, so only the
            // zoom child carries a value.
            GObject ptzCommand = new GObject(GObject.TYPE.SEQUENCE, "SetRelativePTZ", false);

            ptzCommand.AddChild(new GObject(GObject.TYPE.INT, "nPan", true));
            ptzCommand.AddChild(new GObject(GObject.TYPE.INT, "nTilt", true));
            ptzCommand.AddChild(new GObject(zoom));

            ptzCommand.AddChild(new GObject(requestingEntityID));
            ptzCommand.AddChild(new GObject(requestingEntityPTZPriority));
            ptzCommand.AddChild(new GObject(requestingEntityPTZPriorityTimeout));

            return (Error)FireAndLogErrorResult(ptzCommand);
        }

        /// <param name="requestingEntityID">the id of the entity which requests the control for the camera</param>
        /// <param name="requestingEntityPTZPriority">a value describing the priority of the request for PTZ control within the hierarchy of the service(s)</param>
        /// <param name="requestingEntityPTZPriorityTimeout">if the request should be rejected after this time (see Milliseconds)</param>
        /// <param name="x">of the video</param>
        /// <param name="y">of the video</param>
        /// <param name="width">content visible in area [X:x,Y:y][Width:width,Height:heigth]</param>
        /// <param name="height">height of visible area</param>
        public Error ReqSetZoomArea(long requestingEntityID, long requestingEntityPTZPriority, long requestingEntityPTZPriorityTimeout, int x, int y, int width, int height)
        {
            GObject ptzCommand = new GObject(GObject.TYPE.SEQUENCE, "SetZoomArea", false);

            ptzCommand.AddChild(new GObject(x));
            ptzCommand.AddChild(new GObject(y));
            ptzCommand.AddChild(new GObject(width));
            ptzCommand.AddChild(new GObject(height));

            ptzCommand.AddChild(new GObject(requestingEntityID));
            ptzCommand.AddChild(new GObject(requestingEntityPTZPriority));
            ptzCommand.AddChild(new GObject(requestingEntityPTZPriorityTimeout));

            return (Error)FireAndLogErrorResult(ptzCommand);
        }

        /// <summary>
        /// Updates the GenericEventTrigger in the VGC
        /// </summary>
        /// <returns><see cref="Error.OK"/> if the triggers could be successfully updated</returns>
        public Error ReqUpdateGenericEventTrigger()
        {
            var result = Request("UpdateGenericEventTrigger", null);
            // Any failure is collapsed to INVALID_REQUEST, so the original error code is lost.
            return result.Result == Error.OK ? Error.OK : new Error(ErrorCode.INVALID_REQUEST);
        }

        /// <param name="requestingEntityID">the id of the entity which requests the control for the camera</param>
        /// <param name="requestingEntityPTZPriority">a value describing the priority of the request for PTZ control within the hierarchy of the service(s)</param>
        /// <param name="requestingEntityPTZPriorityTimeout">if the request should be rejected after this time (see Milliseconds)</param>
        /// <param name="panSpeed">camera speed for PTZ</param>
        /// <param name="tiltSpeed">camera speed for PTZ</param>
        /// <param name="zoomSpeed">camera speed for zoom</param>
        public Error ReqSetContinuousPTZ(long requestingEntityID, long requestingEntityPTZPriority, long requestingEntityPTZPriorityTimeout, int panSpeed, int tiltSpeed, int zoomSpeed)
        {
            GObject ptzCommand = new GObject(GObject.TYPE.SEQUENCE, "SetContinuousPTZ", false);
            ptzCommand.AddChild(new GObject(panSpeed));
            ptzCommand.AddChild(new GObject(tiltSpeed));
            ptzCommand.AddChild(new GObject(zoomSpeed));

            ptzCommand.AddChild(new GObject(requestingEntityID));
            ptzCommand.AddChild(new GObject(requestingEntityPTZPriority));
            ptzCommand.AddChild(new GObject(requestingEntityPTZPriorityTimeout));

            Log.Debug("ReqSetContinuousPTZ", "Fire Gobject");

            var result = FireAndLogErrorResult(ptzCommand);

            Log.Debug("ReqSetContinuousPTZ", "Gobject fired");

            //In case of "stop movement", we resend the PTZ command.
            //This is a workaround to ensure that the command gets through to the VGC
            //if the camera is already in the requested state
            if (panSpeed == 0 && tiltSpeed == 0 && zoomSpeed == 0)
            {
                Thread.Sleep(100);
                Fire(ptzCommand);
            }

            return result.Result;
        }

        /// <param name="requestingEntityID">the id of the entity which requests the control for the camera</param>
        /// <param name="requestingEntityPTZPriority">a value describing the priority of the request for PTZ control within the hierarchy of the service(s)</param>
        /// <param name="requestingEntityPTZPriorityTimeout">if the request should be rejected after this time (see Milliseconds)</param>
        /// <param name="step">absolute camera value</param>
        public Error ReqSetAbsoluteIris(long requestingEntityID, long requestingEntityPTZPriority, long requestingEntityPTZPriorityTimeout, int step)
        {
            GObject ptzCommand = new GObject(GObject.TYPE.SEQUENCE, "SetAbsoluteIris", false);

            ptzCommand.AddChild(new GObject(step));

            ptzCommand.AddChild(new GObject(requestingEntityID));
            ptzCommand.AddChild(new GObject(requestingEntityPTZPriority));
            ptzCommand.AddChild(new GObject(requestingEntityPTZPriorityTimeout));

            return (Error)FireAndLogErrorResult(ptzCommand);
        }

        /// <param name="requestingEntityID">the id of the entity which requests the control for the camera</param>
        /// <param name="requestingEntityPTZPriority">a value describing the priority of the request for PTZ control within the hierarchy of the service(s)</param>
        /// <param name="requestingEntityPTZPriorityTimeout">if the request should be rejected after this time (see Milliseconds)</param>
        /// <param name="step">absolute camera value</param>
        public Error ReqSetRelativeIris(long requestingEntityID, long requestingEntityPTZPriority, long requestingEntityPTZPriorityTimeout, int step)
        {
            GObject ptzCommand = new GObject(GObject.TYPE.SEQUENCE, "SetRelativeIris", false);

            ptzCommand.AddChild(new GObject(step));

            ptzCommand.AddChild(new GObject(requestingEntityID));
            ptzCommand.AddChild(new GObject(requestingEntityPTZPriority));
            ptzCommand.AddChild(new GObject(requestingEntityPTZPriorityTimeout));

            return (Error)FireAndLogErrorResult(ptzCommand);
        }

        /// <param name="requestingEntityID">the id of the entity which requests the control for the camera</param>
        /// <param name="requestingEntityPTZPriority">a value describing the priority of the request for PTZ control within the hierarchy of the service(s)</param>
        /// <param name="requestingEntityPTZPriorityTimeout">if the request should be rejected after this time (see Milliseconds)</param>
        /// <param name="speed">absolute camera value</param>
        public Error ReqSetContinuousIris(long requestingEntityID, long requestingEntityPTZPriority, long requestingEntityPTZPriorityTimeout, int speed)
        {
            GObject ptzCommand = new GObject(GObject.TYPE.SEQUENCE, "SetContinuousIris", false);

            ptzCommand.AddChild(new GObject(speed));

            ptzCommand.AddChild(new GObject(requestingEntityID));
            ptzCommand.AddChild(new GObject(requestingEntityPTZPriority));
            ptzCommand.AddChild(new GObject(requestingEntityPTZPriorityTimeout));

            return (Error)FireAndLogErrorResult(ptzCommand);
        }

        /// <param name="requestingEntityID">the id of the entity which requests the control for the camera</param>
        /// <param name="requestingEntityPTZPriority">a value describing the priority of the request for PTZ control within the hierarchy of the service(s)</param>
        /// <param name="requestingEntityPTZPriorityTimeout">if the request should be rejected after this time (see Milliseconds)</param>
        /// <param name="active">set auto iris on/off</param>
        public Error ReqSetAutoIris(long requestingEntityID, long requestingEntityPTZPriority, long requestingEntityPTZPriorityTimeout, bool active)
        {
            GObject ptzCommand = new GObject(GObject.TYPE.SEQUENCE, "SetAutoIris", false);

            ptzCommand.AddChild(new GObject(active));

            ptzCommand.AddChild(new GObject(requestingEntityID));
            ptzCommand.AddChild(new GObject(requestingEntityPTZPriority));
            ptzCommand.AddChild(new GObject(requestingEntityPTZPriorityTimeout));

            return (Error)FireAndLogErrorResult(ptzCommand);
        }

        /// <param name="requestingEntityID">the id of the entity which requests the control for the camera</param>
        /// <param name="requestingEntityPTZPriority">a value describing the priority of the request for PTZ control within the hierarchy of the service(s)</param>
        /// <param name="requestingEntityPTZPriorityTimeout">if the request should be rejected after this time (see Milliseconds)</param>
        /// <param name="step">absolute camera value</param>
        public Error ReqSetAbsoluteFocus(long requestingEntityID, long requestingEntityPTZPriority, long requestingEntityPTZPriorityTimeout, int step)
        {
            GObject ptzCommand = new GObject(GObject.TYPE.SEQUENCE, "SetAbsoluteFocus", false);

            ptzCommand.AddChild(new GObject(step));

            ptzCommand.AddChild(new GObject(requestingEntityID));
            ptzCommand.AddChild(new GObject(requestingEntityPTZPriority));
            ptzCommand.AddChild(new GObject(requestingEntityPTZPriorityTimeout));

            return (Error)FireAndLogErrorResult(ptzCommand);
        }

        /// <param name="requestingEntityID">the id of the entity which requests the control for the camera</param>
        /// <param name="requestingEntityPTZPriority">a value describing the priority of the request for PTZ control within the hierarchy of the service(s)</param>
        /// <param name="requestingEntityPTZPriorityTimeout">if the request should be rejected after this time (see Milliseconds)</param>
        /// <param name="speed">absolute camera value</param>
        public Error ReqSetRelativeFocus(long requestingEntityID, long requestingEntityPTZPriority, long requestingEntityPTZPriorityTimeout, int speed)
        {
            GObject ptzCommand = new GObject(GObject.TYPE.SEQUENCE, "SetRelativeFocus", false);

            ptzCommand.AddChild(new GObject(speed));

            ptzCommand.AddChild(new GObject(requestingEntityID));
            ptzCommand.AddChild(new GObject(requestingEntityPTZPriority));
            ptzCommand.AddChild(new GObject(requestingEntityPTZPriorityTimeout));

            return (Error)FireAndLogErrorResult(ptzCommand);
        }

        /// <param name="requestingEntityID">the id of the entity which requests the control for the camera</param>
        /// <param name="requestingEntityPTZPriority">a value describing the priority of the request for PTZ control within the hierarchy of the service(s)</param>
        /// <param name="requestingEntityPTZPriorityTimeout">if the request should be rejected after this time (see Milliseconds)</param>
        /// <param name="speed">absolute camera value</param>
        public Error ReqSetContinuousFocus(long requestingEntityID, long requestingEntityPTZPriority, long requestingEntityPTZPriorityTimeout, int speed)
        {
            GObject ptzCommand = new GObject(GObject.TYPE.SEQUENCE, "SetContinuousFocus", false);

            ptzCommand.AddChild(new GObject(speed));

            ptzCommand.AddChild(new GObject(requestingEntityID));
            ptzCommand.AddChild(new GObject(requestingEntityPTZPriority));
            ptzCommand.AddChild(new GObject(requestingEntityPTZPriorityTimeout));

            return (Error)FireAndLogErrorResult(ptzCommand);
        }

        /// <param name="requestingEntityID">the id of the entity which requests the control for the camera</param>
        /// <param name="requestingEntityPTZPriority">a value describing the priority of the request for PTZ control within the hierarchy of the service(s)</param>
        /// <param name="requestingEntityPTZPriorityTimeout">if the request should be rejected after this time (see Milliseconds)</param>
        /// <param name="active">set autofocus on/off</param>
        public Error ReqSetAutoFocus(long requestingEntityID, long requestingEntityPTZPriority, long requestingEntityPTZPriorityTimeout, bool active)
        {
            GObject ptzCommand = new GObject(GObject.TYPE.SEQUENCE, "SetAutoFocus", false);

            ptzCommand.AddChild(new GObject(active));

            ptzCommand.AddChild(new GObject(requestingEntityID));
            ptzCommand.AddChild(new GObject(requestingEntityPTZPriority));
            ptzCommand.AddChild(new GObject(requestingEntityPTZPriorityTimeout));

            return (Error)FireAndLogErrorResult(ptzCommand);
        }

        /// <param name="requestingEntityID">the id of the entity which requests the control for the camera</param>
        /// <param name="requestingEntityPTZPriority">a value describing the priority of the request for PTZ control within the hierarchy of the service(s)</param>
        /// <param name="requestingEntityPTZPriorityTimeout">if the request should be rejected after this time (see Milliseconds)</param>
        /// <param name="active">set zero lux on/off (lightsensor off)</param>
        public Error ReqSetZeroLux(long requestingEntityID, long requestingEntityPTZPriority, long requestingEntityPTZPriorityTimeout, bool active)
        {
            GObject ptzCommand = new GObject(GObject.TYPE.SEQUENCE, "SetZeroLux", false);

            ptzCommand.AddChild(new GObject(active));

            ptzCommand.AddChild(new GObject(requestingEntityID));
            ptzCommand.AddChild(new GObject(requestingEntityPTZPriority));
            ptzCommand.AddChild(new GObject(requestingEntityPTZPriorityTimeout));

            return (Error)FireAndLogErrorResult(ptzCommand);
        }

        /// <param name="requestingEntityID">the id of the entity which requests the control for the camera</param>
        /// <param name="requestingEntityPTZPriority">a value describing the priority of the request for PTZ control within the hierarchy of the service(s)</param>
        /// <param name="requestingEntityPTZPriorityTimeout">if the request should be rejected after this time (see Milliseconds)</param>
        /// <param name="active">set auto zero lux on/off (lightsensor automatic)</param>
        public Error ReqSetAutoZeroLux(long requestingEntityID, long requestingEntityPTZPriority, long requestingEntityPTZPriorityTimeout, bool active)
        {
            GObject ptzCommand = new GObject(GObject.TYPE.SEQUENCE, "SetAutoZeroLux", false);

            ptzCommand.AddChild(new GObject(active));

            ptzCommand.AddChild(new GObject(requestingEntityID));
            ptzCommand.AddChild(new GObject(requestingEntityPTZPriority));
            ptzCommand.AddChild(new GObject(requestingEntityPTZPriorityTimeout));

            return (Error)FireAndLogErrorResult(ptzCommand);
        }

        /// <param name="requestingEntityID">the id of the entity which requests the control for the camera</param>
        /// <param name="requestingEntityPTZPriority">a value describing the priority of the request for PTZ control within the hierarchy of the service(s)</param>
        /// <param name="requestingEntityPTZPriorityTimeout">if the request should be rejected after this time (see Milliseconds)</param>
        public Error ReqSetHomePosition(long requestingEntityID, long requestingEntityPTZPriority, long requestingEntityPTZPriorityTimeout)
        {
            GObject ptzCommand = new GObject(GObject.TYPE.SEQUENCE, "SetHomePosition", false);

            ptzCommand.AddChild(new GObject(requestingEntityID));
            ptzCommand.AddChild(new GObject(requestingEntityPTZPriority));
            ptzCommand.AddChild(new GObject(requestingEntityPTZPriorityTimeout));

            return (Error)FireAndLogErrorResult(ptzCommand);
        }

        /// <param name="requestingEntityID">the id of the entity which requests the control for the camera</param>
        /// <param name="requestingEntityPTZPriority">a value describing the priority of the request for PTZ control within the hierarchy of the service(s)</param>
        /// <param name="requestingEntityPTZPriorityTimeout">if the request should be rejected after this time (see Milliseconds)</param>
        /// <param name="position">preset name (position to go to)</param>
        public Error ReqSetPresetPosition(long requestingEntityID, long requestingEntityPTZPriority, long requestingEntityPTZPriorityTimeout, string position)
        {
            GObject ptzCommand = new GObject(GObject.TYPE.SEQUENCE, "SetPresetPosition", false);

            ptzCommand.AddChild(new GObject(position));

            ptzCommand.AddChild(new GObject(requestingEntityID));
            ptzCommand.AddChild(new GObject(requestingEntityPTZPriority));
            ptzCommand.AddChild(new GObject(requestingEntityPTZPriorityTimeout));

            return (Error)FireAndLogErrorResult(ptzCommand);
        }

        public Error ReqStopAllControlCommands()
        {
            if (IsDisposed)
            {
                return new Error(ErrorCode.CONNECTION_NOT_OPEN);
            }

            var result = Fire("StopAllControlCommands", null);
            // A null result is treated as a timeout. The helpers shown here never return null, but
            // the check still guards against it.
            if (result == null)
            {
                return new Error(ErrorCode.TIMEOUT);
            }

            LogErrorResult(result);
            return result.Result;
        }

        /// <param name="type">the stream type</param>
        /// <param name="tcpPort">postcondition: port != server side port of stream == port for player or requester</param>
        /// <param name="clientID">the primary key of the client in the ent table</param>
        /// <param name="sessionID">the ID of the session to which is opened a content stream. Must be set, because has nothing to do with the transportation of the actual content, but just fills this member in the content info structure and starts the recording as described in the configuration file!</param>
        /// <param name="protocol">the protocol type</param>
        public Error ReqOpenContentStream(StreamMode type, int tcpPort, long clientID, long sessionID, string protocol)
        {
            Log.Debug("ReqOpenContentStream", "Call ReqOpenContentStream");
            MethodResult<GObject> result;

            // The comparison ignores case. With NOT_SET the shorter three-argument form is sent
            // without the protocol and client id, so clientID is unused in that case.
            if (protocol.ToLower() == StreamingProtocolType.NOT_SET.ToString().ToLower())
            {
                result = Request("OpenContentStream", type, tcpPort, sessionID);
            }
            else
            {
                result = Request("OpenContentStream", type, tcpPort, sessionID, protocol, clientID);
            }

            Log.Debug("ReqOpenContentStream", "ReqOpenContentStream called");

            LogErrorResult(result);

            return result.Result;
        }

        /// <param name="jpegSpeed">JPEG speed (max numbers of images per second)</param>
        /// <param name="mpegSpeed">MPEG-4 speed (frames per second)</param>
        /// <param name="withAudio">if or if not audio is sent to the client</param>
        /// <param name="videoClassification"><see cref="VideoClassificationType"/></param>
        public Error ReqSetStreamParameter(int jpegSpeed, string mpegSpeed, bool withAudio, int videoClassification)
        {
            // While disposed this reports OK without sending. If an exception is thrown, OK is
            // also returned after logging, so callers cannot tell a failure apart from success.
            var result = SolneDor.Base.Error.OK;

            try
            {
                if (IsDisposed)
                {
                    return SolneDor.Base.Error.OK;
                }

                MethodResult<GObject> result2 = Request("SetStreamParameter", jpegSpeed, mpegSpeed, withAudio, videoClassification);
                LogErrorResult(result2);

                return result2.Result;
            }
            catch (Exception ex)
            {
                Log.Warn("ReqSetStreamParameter", "ReqSetStreamParameter Exception: " + ex);
            }

            return result;
        }

        /// <param name="jpegSpeed">JPEG speed (max numbers of images per second)</param>
        /// <param name="mpegSpeed">MPEG-4 speed (frames per second)</param>
        /// <param name="withAudio">if or if not audio is sent to the client</param>        
        /// <param name="videoClassification"><see cref="VideoClassificationType"/></param>
        /// <param name="transcodingFramerate">framerate after transcoding</param>
        /// <param name="transcodedVideoHeight">height of the transcoded video stream</param>
        /// <param name="transcodingQuality">quality factor for the encoder</param>
        /// <param name="transcodingMediaCodec">mediacodec for transcoding</param>
        /// <param name="maxBandwidth">max bandwidth for the transcoded stream</param>
        public Error ReqSetTranscodingStreamParameter(int jpegSpeed, string mpegSpeed, bool withAudio, int videoClassification,
                                                       long transcodingFramerate, int transcodedVideoHeight, int transcodingQuality, int transcodingMediaCodec, long maxBandwidth)
        {
            // Disposed also reports OK here, but an exception returns Unknown, unlike
            // ReqSetStreamParameter. The error result is not logged.
            var result = SolneDor.Base.Error.Unknown;

            try
            {
                if (IsDisposed)
                {
                    return SolneDor.Base.Error.OK;
                }

                MethodResult<GObject> res = Request("SetTranscodingStreamParameterClientRequest", jpegSpeed, mpegSpeed, withAudio, videoClassification,
                    transcodingFramerate, transcodedVideoHeight, transcodingQuality, transcodingMediaCodec, maxBandwidth);

                return res.Result;
            }
            catch (Exception ex)
            {
                Log.Warn("ReqSetStreamParameter", "ReqSetStreamParameter Exception: " + ex);
            }

            return result;
        }

        /// <param name="bandwidthLimit">Bandwidth limit in kilobytes</param>
        public Error ReqSetBandwidthLimit(int bandwidthLimit)
        {
            var result = Fire("SetBandwidthLimitation", bandwidthLimit);

            LogErrorResult(result);
            return result.Result;
        }

        public Error ReqStartLiveStreaming(int transactionID)
        {
            Log.Debug("ReqStartLiveStreaming", "Call ReqStartLiveStreaming");

            //Request
            var result = Request("StartLiveStreaming", transactionID);

            // A TIMEOUT is not logged as a warning, but it is still returned to the caller like
            // any other result.
            if (result.Result != Error.OK
                && result.Result.Code != ErrorCode.TIMEOUT)
            {
                Log.Warn("ReqStartLiveStreaming", EntityID.ToString(), "returned [ " + result.Result + " ]");
                return result.Result;
            }

            Log.Debug("ReqStartLiveStreaming", "ReqStartLiveStreaming called");

            return result.Result;
        }

        public Error ReqStopStreaming()
        {
            var result = Request("StopStreaming", null);
            // As with the trigger update, every failure becomes INVALID_REQUEST.
            return result.Result == Error.OK ? Error.OK : new Error(ErrorCode.INVALID_REQUEST);
        }

        /// <summary>
        /// Starts audio streaming
        /// </summary>
        /// <param name="sessionID">Unique ID of the audio stream</param>
        public Error ReqStartTalking(long sessionID)
        {
            var result = Request("StartTalking", sessionID);

            LogErrorResult(result);
            return result.Result;
        }

        /// <summary>
        /// Stops audio streaming
        /// </summary>
        /// <param name="sessionID">Same id as used on ReqStartTalking</param>
        public Error ReqStopTalking(long sessionID)
        {
            var result = Request("StopTalking", sessionID);

            LogErrorResult(result);
            return result.Result;
        }

        /// <summary>
        /// Reads operation for the Playback
        /// </summary>
        /// <param name="gotoMode"><see cref="GotoMode"/></param>
        public Error ReqReadFrame(GotoMode gotoMode, long timestampPosition, int transactionID)
        {
            Log.Debug("ReqReadFrame", "Timestamp: " + timestampPosition + " TransactionID: " + transactionID + " GotoMode: " + gotoMode);
            MethodResult<GObject> result;
            // Any mode other than PREV reads forward.
            if (gotoMode == GotoMode.PREV)
                result = RequestEx("ReadPreviousFrame", true, timestampPosition, transactionID);
            else
                result = RequestEx("ReadNextFrame", true, timestampPosition, transactionID);

            LogErrorResult(result);
            return result.Result;
        }

        /// <summary>
        /// Iterates over all matching containers in the timeline and reads the frame(s) from each container
        /// </summary>
        /// <param name="mediaTypes">The media type of the containers.</param>
        /// <param name="track">The track within the media type of the container.</param>
        /// <param name="from">The from timestamp of the query.</param>
        /// <param name="to">The to timestamp of the query.</param>
        /// <param name="maxVolume">The maximum volume / amount of frames to retrieve</param>
        /// <param name="transactionID">The transactionID of the request.</param>
        /// <param name="millifps">The millifps of the request.</param>
        /// <param name="playbackSpeed">The maximum playback speed of the request.</param>
        public Error ReqReadMultipleFrames(List<FrameType> mediaTypes, int track, long from, long to, long maxVolume, int transactionID, long millifps, long playbackSpeed, byte[] serializedToken)
        {
            Log.Debug("ReqReadMultipleFrames", this.Name, "");
            // The media types are sent as ints. A null token still requests token sending; see the
            // byte-array RequestEx overload.
            MethodResult<GObject> result = RequestEx("ReadMultipleFrames", serializedToken, mediaTypes.ConvertAll<int>(x => (int)x), track, from, to, maxVolume, transactionID, millifps, playbackSpeed);

            LogErrorResult(result);
            return result.Result;
        }        

        /// <summary>
        /// Reads the first 2 frames of a group of pictures starting on the timestamp of the containing entry
        /// </summary>
        public Error ReqReadGroupOfPictures(long timestamp, int transactionID)
        {
            Log.Debug("ReqReadGroupOfPictures", this.Name, "Timestamp:" + timestamp + " TransactionID: " + transactionID);
            MethodResult<GObject> result = RequestEx("ReadGOP", true, timestamp, transactionID);

            LogErrorResult(result);
            return result.Result;
        }

        /// <summary>
        /// Read an snapshot immediately from the camera
        /// </summary>
        public Error ReqGetJpegSnapshot(int width, int height, out JpegSnapshot jpegSnapshotEvent)
        {
            // The out value is always assigned. A reply with a single child is an error code from
            // the service, and the method then returns OK with that error carried inside the
            // snapshot. A full reply is a sequence of exactly four children: error, offset of the
            // next image, timestamp and data.
            var result = Request("GetJpegSnapshot", width, height);
            if (result.Result != Error.OK)
            {
                Log.Warn("ReqGetJpegSnapshot", EntityID.ToString(), " returned [ " + result.Result + " ]");
                jpegSnapshotEvent = new JpegSnapshot(result.Result, 0, 0, new byte[0]);
                return result.Result;
            }

            var obj = result.ReturnValue;

            try
            {
                //catching exception here, because we can NEVER know what kind of value we get from the protocol
                if (obj.ChildCount == 1)
                {
                    var err = new Error(obj.GetChildAt(0).AsInt4);

                    jpegSnapshotEvent = new JpegSnapshot(err, 0, 0, new byte[0]);

                    return Error.OK;
                }
                else if (obj.Type != GObject.TYPE.SEQUENCE
                    || obj.ChildCount != 4)
                {
                    jpegSnapshotEvent = new JpegSnapshot(new Error(ErrorCode.INVALID_REQUEST), 0, 0, new byte[0]);
                    Log.Warn("ReqGetJpegSnapshot", EntityID.ToString(), "Invalid GObject : " + obj);

                    return new Error(ErrorCode.INVALID_REQUEST);
                }

                Error err2 = new Error(obj.GetChildAt(0).AsInt4);
                int offsetNextImage = obj.GetChildAt(1).AsInt4;
                long timestamp = obj.GetChildAt(2).AsInt8;
                byte[] data = obj.GetChildAt(3).AsByteArray;

                jpegSnapshotEvent = new JpegSnapshot(err2, offsetNextImage, timestamp, data);
            }
            catch (Exception ex)
            {
                jpegSnapshotEvent = new JpegSnapshot(new Error(ErrorCode.INVALID_REQUEST), 0, 0, new byte[0]);
                Log.Warn("ReqGetJpegSnapshot", "Invalid GObject : " + obj + "  Exception: " + ex.Message);

                return new Error(ErrorCode.INVALID_REQUEST);
            }
            return Error.OK;
        }

        /// <summary>
        /// Reads all presets from the camera storage on the Service
        /// </summary>
        /// <param name="entityId">Id of the camera entity</param>
        /// <returns>MethodResult object which contains the presets from the Service camera</returns>
        public MethodResult<GObject> ReqGetAllPresetsFromCamera(long entityId)
        {
            return Request("GetAllPresetsFromCamera", entityId);
        }

        /// <summary>
        /// Asynchronously adds camera presets to the camera in the Service
        /// </summary>
        /// <param name="presets">List of presets to be added to the camera</param>
        public Task ReqAddCameraPresetsAsync(List<CameraPreset> presets)
        {
            return Task.Run(() => ReqAddCameraPresets(presets));
        }

        /// <summary>
        /// Adds camera presets to the camera in the Service
        /// </summary>
        /// <param name="presets">List of presets to be added to the camera</param>
        public void ReqAddCameraPresets(List<CameraPreset> presets)
        {
            // The presets travel as an XML string in one request. A failure is only logged and is
            // not returned; the async wrapper runs this on the thread pool, so an exception from
            // serialization surfaces only through the returned Task.
            var serializer = new XmlSerializer(typeof(List<CameraPreset>));
            var stringWriter = new StringWriter();
            serializer.Serialize(stringWriter, presets);

            var result = Request("AddCameraPresets", stringWriter.ToString());
            if (result.Result != Error.OK)
            {
                Log.Error("ReqAddCameraPresets", $"Adding camera ids to dm failed on camera: {EntityID} with error code: {result.Result}");
            }
        }

        /// <summary>
        /// instructs the manager to add a preset until next start
        /// </summary>
        /// <param name="entityID">ent identifier</param>
        /// <param name="presetName">name of the preset</param>
        /// <param name="ptzData">preset content</param>
        public Error ReqAddPresetPosition(long entityID, string presetName, out byte[] ptzData)
        {
            // ptzData is never null on return. Every failure path leaves a one-byte array, so
            // callers must check the returned Error and not the array length.
            ptzData = new byte[1];

            var result = Request("AddPresetPosition", entityID, presetName);
            if (result.Result != Error.OK)
            {
                Log.Warn("ReqAddPresetPosition", EntityID.ToString(), "returned [ " + result.Result + " ]");
                return result.Result;
            }

            var userObj = result.ReturnValue;
            // A success reply must be a single binary object; any other type is rejected as
            // INVALID_REQUEST.
            if (userObj.Type != GObject.TYPE.BINARY)
            {
                Log.Warn("ReqAddPresetPosition", EntityID.ToString(), "Invalid GObject : " + userObj);
                ptzData = new byte[1];
                return new Error(ErrorCode.INVALID_REQUEST);
            }

            try
            {
                ptzData = (byte[])userObj.AsByteArray;

                return result.Result;
            }
            catch
            {
                Log.Error("ReqAddPresetPosition", "Invalid GObject : " + ErrorCode.INVALID_OBJECT_TYPE);
                ptzData = new byte[1];
                return new Error(ErrorCode.INVALID_REQUEST);
            }


        }

        public Error ReqRemovePresetPosition(string preSetName)
        {
            var result = Request("RemovePresetPosition", preSetName);
            LogErrorResult(result);
            return result.Result;
        }

        /// <summary>
        /// Adds home position of the camera to DM.
        /// </summary>
        /// <param name="ptzData">Binary information about the home position.</param>
        public Error ReqAddHomePosition(out byte[] ptzData)
        {
            // A success reply is a sequence of an error code and binary data. The returned Error
            // comes from the first child, so the transport can succeed while the service still
            // reports an error.
            ptzData = new byte[1];
            var result = Request("AddHomePosition", null);
            if (result.Result != Error.OK)
            {
                Log.Warn("ReqAddHomePosition", EntityID.ToString(), "returned [ " + result.Result + " ]");
                return result.Result;
            }

            var userObj = result.ReturnValue;
            if (userObj.Type != GObject.TYPE.SEQUENCE
                || userObj.ChildCount != 2)
            {
                Log.Warn("ReqAddHomePosition", EntityID.ToString(), "Invalid GObject : " + userObj);
                ptzData = new byte[1];
                return new Error(ErrorCode.INVALID_REQUEST);
            }

            try
            {
                ptzData = (byte[])userObj.GetChildAt(1).AsByteArray;

                return new Error(userObj.GetChildAt(0).AsInt4);
            }
            catch
            {
                Log.Error("ReqAddHomePosition", EntityID.ToString(), "Invalid GObject : " + ErrorCode.INVALID_OBJECT_TYPE);
                ptzData = new byte[1];
                return new Error(ErrorCode.INVALID_REQUEST);
            }
        }

        /// <summary>
        /// Start motion detection configuration
        /// </summary>
        /// <param name="configData">Configuration</param>
        public Error ReqStartMotionDetectionConfiguration(byte[] configData)
        {
            var result = Request("StartMotionDetectionCnf", configData);
            if (result.Result != Error.OK)
            {
                Log.Warn("ReqStartMotionDetectionConfiguration", EntityID.ToString(), "returned [ " + result.Result + " ]");
                return result.Result;
            }

            // A valid reply is a sequence with one int child, and that child becomes the returned
            // Error.
            var userObj = result.ReturnValue;
            if (userObj.Type != GObject.TYPE.SEQUENCE
                || userObj.ChildCount != 1)
            {
                Log.Warn("ReqStartMotionDetectionConfiguration", EntityID.ToString(), "Invalid GObject : " + userObj);

                return new Error(ErrorCode.INVALID_REQUEST);
            }
            return new Error(userObj.GetChildAt(0).AsInt4);
        }

        /// <summary>
        /// Stop motion detection configuration
        /// </summary>
        public Error ReqStopMotionDetectionConfiguration()
        {
            var result = Request("StopMotionDetectionCnf", null);
            if (result.Result != Error.OK)
            {
                Log.Warn("ReqStopMotionDetectionConfiguration", EntityID.ToString(), "returned [ " + result.Result + " ]");
                return result.Result;
            }

            var userObj = result.ReturnValue;
            if (userObj.Type != GObject.TYPE.SEQUENCE
                || userObj.ChildCount != 1)
            {
                Log.Warn("ReqStopMotionDetectionConfiguration", EntityID.ToString(), "Invalid GObject : " + userObj);

                return new Error(ErrorCode.INVALID_REQUEST);
            }
            return new Error(userObj.GetChildAt(0).AsInt4);
        }

        /// <summary>
        /// Logs in to camera service
        /// </summary>
        /// <param name="user">User name</param>
        /// <param name="clientId">Client's ent identifier</param>
        /// <param name="userId">User's ent identifier</param>
        public Error ReqLogin(string user, long clientId, long userId)
        {
            var result = Request("Login", user, clientId, userId);
            LogErrorResult(result);
            return result.Result;
        }

        /// <summary> Locks PTZ-Control for a given period. 
        /// </summary>
        /// <param name="timeout">Timeout for previous set priority lock</param>
        public Error ReqLock(long timeout)
        {
            var result = Request("LockControl", timeout);
            LogErrorResult(result);
            return result.Result;
        }

        /// <summary>
        /// Unlocks PTZ control for the requestor
        /// </summary>
        public Error ReqUnlock()
        {
            var result = Request("UnlockControl", null);
            LogErrorResult(result);
            return result.Result;
        }

        /// <summary>
        /// Entry point for every status message the service pushes. After Dispose starts it answers
        /// TIMEOUT, and an unknown hash gets INVALID_PARAMETERS. A handled message returns null,
        /// even when the handler threw, so one bad status message never reaches the protocol layer
        /// as an exception.
        /// </summary>
        private MethodResult<GObject> CommunicationProtocolReceiveCallback(ICommunicationProtocol sender, byte[] requestNameHash, GObject req)
        {
            if (IsDisposed || Disposing)
            {
                return new MethodResult<GObject>(new Error(ErrorCode.TIMEOUT));
            }

            // The hash resolves only for names added in RegisterRequestNames. A name added there
            // but left out of RegisterRequestActions is accepted here and then only logged as
            // unknown in HandleRequest.
            var requestName = _requestNameRepository.GetRequestName(requestNameHash);
            if (string.IsNullOrWhiteSpace(requestName))
            {
                Log.Warn("CommunicationProtocolReceiveCallback", Name, "Received unknown request hash " + requestNameHash.ToHexString());
                return new MethodResult<GObject>(new Error(ErrorCode.INVALID_PARAMETERS));
            }

            try
            {
                HandleRequest(req, requestName);
            }
            catch (ObjectDisposedException)
            {
                if (Log.IsDebugEnabled())
                {
                    Log.Debug("CommunicationProtocolReceiveCallback", Name, Name + " Camera " + GetName() + ", ObjectDisposedException for " + req.Name);
                }
            }
            catch (Exception e)
            {
                Log.Error("CommunicationProtocolReceiveCallback", Name, $"{Name} Camera {GetName()}, Exception for {requestName}: {e}");
            }

            // Null here means the proxy sends no reply object for a handled status message.
            return null;
        }

        private void HandleRequest(GObject req, string requestName)
        {
            Action<GObject> action;
            if (_requestActions.TryGetValue(requestName, out action))
            {
                action(req);
                return;
            }

            Log.Warn("HandleRequest", Name, "Received unknown request: " + requestName);
        }

        /// <summary>
        /// Any nonzero value counts as on. The value is cached in ZeroLuxValue before the event
        /// fires, so handlers can read the field.
        /// </summary>
        private void HandleRequestZeroLux(GObject req)
        {
            ZeroLuxValue = req.GetChildAt(0).AsInt4 == 0 ? false : true;

            ZeroLuxEvent?.Invoke(new ZeroLux(ZeroLuxValue));
        }

        private void HandleRequestAutoFocus(GObject req)
        {
            AutoFocusEvent?.Invoke(new AutoFocus(IntToBool(req.GetChildAt(0).AsInt4)));

            Log.Debug("HandleRequestAutoFocus", Name, "New auto focus info");
        }

        private void HandleRequestAutoIris(GObject req)
        {
            AutoIrisEvent?.Invoke(new AutoIris(IntToBool(req.GetChildAt(0).AsInt4)));

            Log.Debug("HandleRequestAutoIris", Name, "New auto iris info");
        }

        private void HandleRequestMotionDetection(GObject req)
        {
            var infos = req.GetChildAt(0).AsByteArray;

            MotionDetectionInfoEvent?.Invoke(new MotionDetectionInfos(infos));
            Log.Debug("HandleRequestMotionDetection", Name, "New motion detection info");
        }

        private void HandleRequestControlPriority(GObject req)
        {

            var clientID = req.GetChildAt(0).AsInt8;
            Log.Debug("HandleRequestControlPriority", Name, "New StatusControlPriority: EntityID=" + clientID);

            StatusControlPriorityEvent?.Invoke(new StatusControlPriority(clientID));
        }

        private void HandleRequestPtzUser(GObject req)
        {

            var user = req.GetChildAt(0).AsString;

            StatusControlPtzUserEvent?.Invoke(new StatusControlPtzUser(user));
        }

        /// <summary>
        /// The child order is user at index 0 and client id at index 1, the reverse of the order in
        /// which they are read here.
        /// </summary>
        private void HandleRequestControlLock(GObject req)
        {

            var clientID = req.GetChildAt(1).AsInt8;
            var user = req.GetChildAt(0).AsString;
            Log.Debug("HandleRequestControlLock", Name, "New StatusControlLock: ClientID=" + clientID + " User=" + user);

            StatusControlLockEvent?.Invoke(new StatusControlLock(clientID, user));
        }

        private void HandleRequestService(GObject req)
        {

            // Reads the request object itself as an int, not its first child like the other
            // handlers.
            int isRunning = req.AsInt4;

            ServiceEvent?.Invoke(new Service(isRunning));
        }

        /// <summary>
        /// One content status message raises two events: the content stream event, which is skipped
        /// while Disposing, and then the recording event taken from the same info.
        /// </summary>
        private void HandleRequestContentStream(GObject req)
        {
            ContentInfo info = ContentInfo.FromGObject(req);
            InvokeOnContentStream(info);
            RecordingEvent?.Invoke(info.RecordingStateProperty);
        }

        private static bool IntToBool(int i)
        {
            return (i != 0);
        }

        /// <summary>
        /// Only the four listed codes raise an event; any other value is silently dropped. The
        /// value 0xff is compared as the int 255.
        /// </summary>
        private void HandleRequestRecording(GObject req)
        {

            RecordingState result;
            switch (req.GetChildAt(0).AsInt4)
            {
                case -1:
                    result = RecordingState.VIDEO_AUDIO_ON_STATE;
                    break;

                case 0:
                    result = RecordingState.VIDEO_AUDIO_OFF_STATE;
                    break;

                case 1:
                    result = RecordingState.VIDEO_ON_AUDIO_OFF_STATE;
                    break;

                case 0xff:
                    result = RecordingState.NO_INFO;
                    break;

                default:
                    return;
            }

            RecordingEvent?.Invoke(result);
        }

        /// <summary>
        /// Each axis is parsed in its own try, so a missing or malformed child leaves that axis at
        /// its previous cached value and does not stop the others. The event always fires, possibly
        /// with partly stale values. Pan and tilt are divided by 1000, for example 2500 becomes
        /// 2.5; zoom is taken as it is.
        /// </summary>
        private void HandleRequestAbsolutePtz(GObject req)
        {
            try
            {
                AbsolutePanValue = req.GetChildAt(0).AsInt4 / 1000.0f;
            }
            catch (Exception exc)
            {
                Log.Error("HandleRequestAbsolutePtz", Name, "Exception REQ_STATUS_ABSOLUTE_PTZ: " + exc.Message);
            }

            try
            {
                AbsoluteTiltValue = req.GetChildAt(1).AsInt4 / 1000.0f;
            }
            catch (Exception exc)
            {
                Log.Error("HandleRequestAbsolutePtz", Name, "Exception REQ_STATUS_ABSOLUTE_PTZ: " + exc.Message);
            }

            try
            {
                AbsoluteZoomValue = req.GetChildAt(2).AsInt4;
            }
            catch (Exception exc)
            {
                Log.Error("HandleRequestAbsolutePtz", Name, "Exception REQ_STATUS_ABSOLUTE_PTZ: " + exc.Message);
            }

            AbsolutePTZEvent?.Invoke(new AbsolutePTZ(AbsolutePanValue, AbsoluteTiltValue, AbsoluteZoomValue));
            Log.Debug("HandleRequestAbsolutePtz", Name, "New PTZ: pan=" + AbsolutePanValue + "  tilt=" + AbsoluteTiltValue + " zoom=" + AbsoluteZoomValue);
        }

        /// <summary>
        /// True when more than five items are queued in the protocol layer. Any exception,
        /// including a null protocol before Init, reports false.
        /// </summary>
        public bool WeAreVeryBusy
        {
            get
            {
                try
                {
                    if (_srpcLayer.GetQueueCount() > 5)
                    {
                        Log.Debug("WeAreVeryBusy", "WeAreVeryBusy: queue.Count > CameraConstants.QUEUE_SIZE / 2");
                        return true;
                    }

                    return false;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// The Disposing check sits inside the try, so a stream event already in progress is not
        /// cancelled. Only ObjectDisposedException is caught; other handler exceptions propagate to
        /// CommunicationProtocolReceiveCallback, which logs them.
        /// </summary>
        protected void InvokeOnContentStream(ContentInfo contentInfo)
        {
            if (ContentStreamEvent != null)
            {
                try
                {
                    if (Disposing)
                    {
                        return;
                    }

                    ContentStreamEvent(contentInfo);
                }
                catch (ObjectDisposedException ex)
                {
                    Log.Error("InvokeOnContentStream", "InvokeOnContentStream caused Exception" + ex);
                }
            }
        }

        private MethodResult<GObject> Request(string name, params object[] param)
        {
            return RequestEx(name, false, param);
        }

        /// <summary>
        /// The disposed state is checked both before and after building the GObject, because
        /// disposal can begin during conversion. Both checks report Error.Unknown rather than a
        /// connection error.
        /// </summary>
        private MethodResult<GObject> RequestEx(string name, bool sendToken, params object[] param)
        {

            if (IsDisposed || Disposing)
            {
                return new MethodResult<GObject>(Error.Unknown);
            }

            GObject req = GObject.Object2GObject(name, param);
            if (IsDisposed || Disposing)
            {
                return new MethodResult<GObject>(Error.Unknown);
            }

            return TrySend(req, false, sendToken, Timeout);
        }

        /// <summary>
        /// A null token falls back to the bool overload with sendToken true, so a token is still
        /// requested even when none is passed.
        /// </summary>
        private MethodResult<GObject> RequestEx(string name, byte[] serializedToken, params object[] param)
        {

            if (IsDisposed || Disposing)
            {
                return new MethodResult<GObject>(Error.Unknown);
            }

            GObject req = GObject.Object2GObject(name, param);
            if (IsDisposed || Disposing)
            {
                return new MethodResult<GObject>(Error.Unknown);
            }

            if(serializedToken != null)
            {
                return TrySend(req, false, serializedToken, Timeout);
            }

            return TrySend(req, false, true, Timeout);
        }

        /// <summary>
        /// Unlike the other guards, this one returns CONNECTION_NOT_OPEN. Callers such as
        /// ReqStopAllControlCommands can therefore tell a disposed proxy apart from a send failure.
        /// </summary>
        private MethodResult<GObject> Fire(string name, params object[] param)
        {

            if (IsDisposed || Disposing)
            {
                return new MethodResult<GObject>(new Error(ErrorCode.CONNECTION_NOT_OPEN)) { ReturnValue = null };
            }

            GObject obj = GObject.Object2GObject(name, param);
            return Fire(obj);
        }

        /// <summary>
        /// Fire-and-forget: the result reflects only whether the protocol layer accepted the send,
        /// not whether the camera acted.
        /// </summary>
        private MethodResult<GObject> Fire(GObject req)
        {
            if (IsDisposed || Disposing)
            {
                return new MethodResult<GObject>(Error.Unknown);
            }

            return TrySend(req, true, false, Timeout);
        }

        /// <summary>
        /// CallerMemberName makes the warning carry the name of the public Req method. The Fire
        /// wrapper passes its own caller name through so that name is kept.
        /// </summary>
        private void LogErrorResult(MethodResult<GObject> result, [System.Runtime.CompilerServices.CallerMemberName] string memberName = "")
        {
            if (result.Result != Error.OK)
                Log.Warn(memberName, Name, result.Result.ToString());
        }

        private MethodResult<GObject> FireAndLogErrorResult(GObject req, [System.Runtime.CompilerServices.CallerMemberName] string memberName = "")
        {
            var result = Fire(req);
            LogErrorResult(result, memberName);
            return result;
        }

        /// <summary>
        /// Every exception from the protocol layer is turned into Error.Unknown and logged, so
        /// callers never see send exceptions; they see an error code instead.
        /// </summary>
        private MethodResult<GObject> TrySend(GObject obj, bool fireAndForget, bool sendToken, int timeout)
        {
            try
            {
                return _srpcLayer.SendREQ(obj, fireAndForget, sendToken, new VmsTimeout(timeout));
            }
            catch (Exception exc)
            {
                Log.Error("TrySend", "Unhandled " + exc.GetType().Name + ": " + exc.Message);
            }

            return new MethodResult<GObject>(Error.Unknown);
        }

        private MethodResult<GObject> TrySend(GObject obj, bool fireAndForget, byte[] serializedToken, int timeout)
        {
            try
            {
                return _srpcLayer.SendREQ(obj, fireAndForget, serializedToken, new VmsTimeout(timeout));
            }
            catch (Exception exc)
            {
                Log.Error("TrySend", "Unhandled " + exc.GetType().Name + ": " + exc.Message);
            }

            return new MethodResult<GObject>(Error.Unknown);
        }
    }
}
