/*
 * Acts as the client-side proxy for one camera entity over an SRPC communication layer. Outbound,
 * each Req method packs its arguments into a GObject message and sends it through Fire, which does
 * not wait for a reply, or Request, which does. Both end in TrySend, which calls the layer's
 * SendREQ with the current Timeout. Inbound, the layer calls
 * CommunicationProtocollReceiveCallback, which turns the message hash back into a name through the
 * request-name repository and raises the matching typed event. Init must run first: before it the
 * layer reference is null, and a send ends as Error.Unknown in TrySend's catch. While IsDisposed
 * or disposing is set, the send helpers return an error result without touching the layer, and
 * inbound messages are refused.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;

using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.DataAccess.Srpc;
using System.Reflection;

namespace SolneDor.DataAccess
{
    public class CameraProxy
    {
        #region Constants

        /// <summary>
        /// Fixed prefix for the identity string that GetName builds, for example
        /// "CameraProxy&lt;42&gt;" once Init has stored entity 42.
        /// </summary>
        private const string Class = "CameraProxy";

        #endregion Constants




        #region Events

        /// <summary>
        /// Every event here is raised synchronously by the InvokeOn helpers on whichever thread
        /// runs the calling code. Handlers receive only the payload, never the sender.
        /// SrpcErrorEvent itself is raised only by SrpcErrorCallback, which wraps the Error in an
        /// ErrorState.
        /// </summary>
        public event Action<ErrorState> SrpcErrorEvent;
        public event Action<AbsolutePTZ> AbsolutePTZEvent;
        public event Action<AutoIris> AutoIrisEvent;
        public event Action<AutoFocus> AutoFocusEvent;
        public event Action<ZeroLux> ZeroLuxEvent;
        public event Action<ContentInfo> ContentStreamEvent;
        public event Action<RecordingState> RecordingEvent;
        public event Action<Service> ServiceEvent;
        public event Action<StatusControlLock> StatusControlLockEvent;
        public event Action<StatusControlPriority> StatusControlPriorityEvent;
        public event Action<MotionDetectionInfos> MotionDetectionInfoEvent;
        public event Action<List<MediaFrame>> MultipleFramesEvent;

        /// <summary>
        /// Raised by OnSRPCConnectionStateChanged with the layer and state exactly as the layer
        /// reported them, once Init has installed that method as the layer's handler.
        /// </summary>
        public event Action<CommunicationProtocol, ConnectionState> ConnectionStateChangedEvent;

        #endregion Events

        #region Properties

        /// <summary>
        /// Copied from configuration in Init. Fire and Request read it anew on every send, so a
        /// change affects only later calls. Its unit is whatever VmsTimeout expects.
        /// </summary>
        public int Timeout { get; set; }

        /// <summary>
        /// Stays -1 until Init stores the entity, so log prefixes built earlier read
        /// "CameraProxy&lt;-1&gt;". It also appears in the ReqAddCameraPresets error message.
        /// </summary>
        protected long EntityID = -1;

        #endregion Properties
        
        #region Fields

        private AutoResetEvent _syncSrpcEvent = new AutoResetEvent(true);

        /// <summary>
        /// Overwritten with "CameraService" by the constructor. It is used as the label in the
        /// receive callback's log lines, separately from the GetName prefix used in warnings.
        /// </summary>
        public string Name = "";
        /// <summary>
        /// Cached camera position. Pan and tilt hold the wire integer divided by 1000 (1500 becomes
        /// 1.5), while zoom holds the raw integer. Successful ReqSetCenterPTZ, ReqSetAbsolutePT and
        /// ReqSetAbsoluteZ calls write them, and so do StatusAbsolutePTZ messages. Relative,
        /// continuous and zoom-area moves leave them unchanged.
        /// </summary>
        public float AbsolutePanValue = 0.0f;
        public float AbsoluteTiltValue = 0.0f;
        public float AbsoluteZoomValue = 0.0f;

        /// <summary>
        /// Written only by incoming StatusZeroLux messages; ReqSetZeroLux and ReqSetAutoZeroLux do
        /// not touch it.
        /// </summary>
        public bool ZeroLuxValue = false;


        /// <summary>
        /// Both flags are protected, so derived classes can set them. The four send helpers and the
        /// receive callback check both: while either is true, no message reaches the layer and
        /// inbound messages get a TIMEOUT result. ReqStopAllControlCommands, ReqSetStreamParameter
        /// and ReqSetTranscodingStreamParameter check only IsDisposed, and InvokeOnContentStream
        /// checks only disposing.
        /// </summary>
        protected bool disposing = false;
        protected bool IsDisposed = false;

        /// <summary>
        /// Holds the managed id of the thread that ran the constructor.
        /// </summary>
        int _startThreadID = -1;

        #endregion Fields

        #region Private/Internal Methods

        /// <summary>
        /// Sets the log label and records the creating thread. No layer is attached, so nothing can
        /// be sent until Init.
        /// </summary>
        public CameraProxy()
        {
            Name = "CameraService";
            _startThreadID = Thread.CurrentThread.ManagedThreadId;
        }

        /// <summary>
        /// One logger shared by all instances, keyed to the declaring type of the static
        /// initializer, which is CameraProxy.
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Binds this proxy to a layer and an entity. It stores ent for GetName, copies the
        /// configured Timeout, installs this instance's receive and connection-state handlers on
        /// the layer, and registers the inbound names. Calling it again with a different layer
        /// redirects later sends to the new layer. The earlier layer keeps its handlers pointing at
        /// this object, because only Dispose clears them.
        /// </summary>
        public void Init( CommunicationProtocol srpcLayer,
                          Srpc.ISrpcRequestNameRepository requestNameRepository,
                          long ent)
        {
            EntityID = ent;

            Timeout = ConfigurationManager.Conf.Timeout;

            _srpcLayer = srpcLayer;
            // Assigned with = rather than added, so whatever handler value the layer held before
            // is replaced. Dispose sets both back to null.
            _srpcLayer.OnRequestReceived = CommunicationProtocollReceiveCallback;
            _srpcLayer.OnConnectionStateChanged = OnSRPCConnectionStateChanged;

            _requestNameRepository = requestNameRepository;
            RegisterRequestNames(_requestNameRepository);
        }

        private Srpc.ISrpcRequestNameRepository _requestNameRepository;

        /// <summary>
        /// Registers the ten names handled by the receive callback's switch, so the repository can
        /// map an incoming hash back to one of them. The strings must match the case labels
        /// exactly. A hash the repository cannot resolve to a non-blank name is answered with
        /// SRPC_UNKNOWN_REQUEST before the switch is reached.
        /// </summary>
        private void RegisterRequestNames(Srpc.ISrpcRequestNameRepository requestNameRespository)
        {
            requestNameRespository.AddRequestName("StatusAbsolutePTZ");
            requestNameRespository.AddRequestName("StatusAutoIris");
            requestNameRespository.AddRequestName("StatusAutoFocus");
            requestNameRespository.AddRequestName("StatusZeroLux");
            requestNameRespository.AddRequestName("StatusContent");
            requestNameRespository.AddRequestName("StatusRecording");
            requestNameRespository.AddRequestName("StatusService");
            requestNameRespository.AddRequestName("StatusControlLock");
            requestNameRespository.AddRequestName("StatusControlPriority");
            requestNameRespository.AddRequestName("MotionDetectionInfo");
        }

        /// <summary>
        /// Only detaches the two handlers Init installed, so the layer stops calling into this
        /// object. It neither closes the layer nor changes IsDisposed or disposing. Before Init the
        /// layer is null and the method does nothing. Any exception is swallowed and logged at Info
        /// level with its type name and message.
        /// </summary>
        public virtual void Dispose()
        {
            try
            { 
                if (_srpcLayer != null)
                {
                    _srpcLayer.OnRequestReceived = null; //unregister handler
                    _srpcLayer.OnConnectionStateChanged = null;
                }
            }
            catch (Exception e)
            {
                Log.Info("Dispose", e.GetType().Name + ": " + e.Message);
            }
        }

        /// <summary>
        /// Logs the new state and then forwards both arguments unchanged to
        /// ConnectionStateChangedEvent. With no subscribers, only the log line remains.
        /// </summary>
        public void OnSRPCConnectionStateChanged(CommunicationProtocol prot, ConnectionState state)
        {
            Log.Info("OnSRPCConnectionStateChanged", "SRPC Connection State Changed: " + state.ToString());

            if (ConnectionStateChangedEvent != null)
            {
                ConnectionStateChangedEvent(prot, state);
            }
        }

        /// <summary>
        /// Produces "CameraProxy&lt;id&gt;". The Req methods wrap it as
        /// "[CameraProxy&lt;42&gt;.ReqSetZoomArea]" for their warning lines. It is virtual so
        /// derived proxies can change the label.
        /// </summary>
        protected virtual string GetName()
        {
            return Class + "<" + EntityID + ">";
        }

        #endregion Private/Internal Methods


        #region Private/Static Fields

        private CommunicationProtocol _srpcLayer;

        #endregion Private/Static Fields


        #region Public Methods

        /// <summary>
        /// Sends "MotionDetected" with no arguments and without waiting for a reply. A failure is
        /// logged at Warn and returned, not retried. The null argument reaches Object2GObject as a
        /// null parameter array, not as an array holding one null.
        /// </summary>
        public Error ReqMotionDetected()
        {
            string myName = "[" + GetName() + ".ReqMotionDetected]";

            MethodResult<GObject> res = Fire("MotionDetected", null);
            if (res.Result != Error.OK)
            {
                Log.Warn("ReqMotionDetected", myName + " returned [ " + res.Result + " ]");
            }

            return res.Result;
        }

        /// <summary>
        /// Same pattern as ReqMotionDetected, with the message name "MotionEnd".
        /// </summary>
        public Error ReqMotionEnded()
        {
            string myName = "[" + GetName() + ".ReqMotionEnded]";
            MethodResult<GObject> res = Fire("MotionEnd", null);
            if (res.Result != Error.OK)
            {
                Log.Warn("ReqMotionEnded", myName + " returned [ " + res.Result + " ]");
            }
            return res.Result;
        }

        /// <summary>
        /// Builds a SetCenterPT sequence: centerX, centerY, then the requester ID, priority and
        /// priority timeout. That trailing triple ends every hand-built control command in this
        /// class. Fire is used, so the result reflects only the send.
        /// </summary>
        public Error ReqSetCenterPTZ(long requestingEntityID, long requestingEntityPTZPriority,long requestingEntityPTZPriorityTimeout, int centerX, int centerY)
        {
            string myName = "[" + GetName() + ".ReqSetCenterPTZ]";

            GObject gObj = new GObject(GObject.TYPE.SEQUENCE, "SetCenterPT", false);
            gObj.AddChild(new GObject(centerX));
            gObj.AddChild(new GObject(centerY));
            gObj.AddChild(new GObject(requestingEntityID));
            gObj.AddChild(new GObject(requestingEntityPTZPriority));
            gObj.AddChild(new GObject(requestingEntityPTZPriorityTimeout));

            MethodResult<GObject> res = Fire(gObj);
            // On success the cached pan and tilt take the sent center coordinates scaled by 0.001,
            // the same scale StatusAbsolutePTZ applies (23500 becomes 23.5). This happens before
            // any status message confirms the move. Zoom is left as it was.
            if (res.Result != Error.OK)
            {
                Log.Warn("ReqSetCenterPTZ", myName + " returned [ " + res.Result + " ]");
            }
            else
            {
                // setting values of PTZ that were send
                AbsolutePanValue = (float)(centerX * 0.001f);
                AbsoluteTiltValue = (float)(centerY * 0.001f);
            }
            return res.Result;
        }


        /// <summary>
        /// Uses six fixed slots, numbered in the trailing comments. Slot 2 is a named INT4 created
        /// without a value, which keeps the pan/tilt-only command in the same layout as
        /// ReqSetAbsoluteZ; that method instead leaves slots 0 and 1 as placeholders. The message
        /// name here is "SetAbsolutePTZ".
        /// </summary>
        public Error ReqSetAbsolutePT(long requestingEntityID, long requestingEntityPTZPriority,long requestingEntityPTZPriorityTimeout,int pan, int tilt)
        {
            string myName = "[" + GetName() + ".ReqSetAbsolutePT]";

            GObject gObj = new GObject(GObject.TYPE.SEQUENCE, "SetAbsolutePTZ", false);
            gObj.AddChild(new GObject(pan));                                       //0
            gObj.AddChild(new GObject(tilt));                                      //1
            gObj.AddChild(new GObject(GObject.TYPE.INT4, "Zoom", true));           //2
            gObj.AddChild(new GObject(requestingEntityID));                        //3
            gObj.AddChild(new GObject(requestingEntityPTZPriority));               //4
            gObj.AddChild(new GObject(requestingEntityPTZPriorityTimeout));        //5

            MethodResult<GObject> res = Fire(gObj);

            // On success the cache uses pan / 1000f, which equals the 0.001f multiply in
            // ReqSetCenterPTZ. For example, pan 90000 and tilt -4500 cache as 90.0 and -4.5.
            if (res.Result != Error.OK)
            {
                Log.Warn("ReqSetAbsolutePT", myName + " returned [ " + res.Result + " ]");
            }
            else
            {
                // setting values of PTZ that were send
                AbsolutePanValue = pan / 1000f;
                AbsoluteTiltValue = tilt / 1000f;
            }
            return res.Result;
        }


        /// <summary>
        /// Sent under "SetAbsoluteZ", a different message name from the "SetAbsolutePTZ" used for
        /// pan and tilt. Zoom sits in slot 2 between two named placeholders. On success
        /// AbsoluteZoomValue takes zoom unscaled (3000 becomes 3000.0), matching the unscaled zoom
        /// read from StatusAbsolutePTZ.
        /// </summary>
        public Error ReqSetAbsoluteZ(long requestingEntityID, long requestingEntityPTZPriority,long requestingEntityPTZPriorityTimeout,int zoom)
        {
            string myName = "[" + GetName() + ".ReqSetAbsoluteZ]";

            GObject gObj = new GObject(GObject.TYPE.SEQUENCE, "SetAbsoluteZ", false);
            gObj.AddChild(new GObject(GObject.TYPE.INT4, "nPan", true));          //0
            gObj.AddChild(new GObject(GObject.TYPE.INT4, "nTilt", true));         //1
            gObj.AddChild(new GObject(zoom));                                     //2
            gObj.AddChild(new GObject(requestingEntityID));                       //3
            gObj.AddChild(new GObject(requestingEntityPTZPriority));              //4
            gObj.AddChild(new GObject(requestingEntityPTZPriorityTimeout));       //5

            MethodResult<GObject> res = Fire(gObj);
            if (res.Result != Error.OK)
            {
                Log.Warn("ReqSetAbsoluteZ", myName + " returned [ " + res.Result + " ]");
            }
            else
            {
                // setting values of Zoom that were send
                AbsoluteZoomValue = zoom;
            }
            return res.Result;
        }

        /// <summary>
        /// Same six-slot layout as ReqSetAbsolutePT, but sent as "SetRelativePTZ". The values are
        /// offsets, so the cached absolute position changes only when a StatusAbsolutePTZ message
        /// arrives.
        /// </summary>
        public Error ReqSetRelativePT(long requestingEntityID, long requestingEntityPTZPriority,long requestingEntityPTZPriorityTimeout,int pan, int tilt)
        {
            string myName = "[" + GetName() + ".ReqSetRelativePT]";

            GObject gObj = new GObject(GObject.TYPE.SEQUENCE, "SetRelativePTZ", false);
            gObj.AddChild(new GObject(pan));                                       //0
            gObj.AddChild(new GObject(tilt));                                      //1
            gObj.AddChild(new GObject(GObject.TYPE.INT4, "Zoom", true));           //2
            gObj.AddChild(new GObject(requestingEntityID));                        //3
            gObj.AddChild(new GObject(requestingEntityPTZPriority));               //4
            gObj.AddChild(new GObject(requestingEntityPTZPriorityTimeout));        //5

            MethodResult<GObject> res = Fire(gObj);
            if (res.Result != Error.OK)
            {
                Log.Warn("ReqSetRelativePT", myName + " returned [ " + res.Result + " ]");
            }
            return res.Result;
        }


        /// <summary>
        /// Also sent as "SetRelativePTZ". It differs from ReqSetRelativePT only in which of slots
        /// 0–2 carry values and which are placeholders. Here zoom is filled and pan and tilt are
        /// named INT4 slots without values.
        /// </summary>
        public Error ReqSetRelativeZ(long requestingEntityID, long requestingEntityPTZPriority,long requestingEntityPTZPriorityTimeout,int zoom)
        {
            string myName = "[" + GetName() + ".ReqSetRelativeZ]";

            GObject gObj = new GObject(GObject.TYPE.SEQUENCE, "SetRelativePTZ", false);
            gObj.AddChild(new GObject(GObject.TYPE.INT4, "nPan", true));         //0
            gObj.AddChild(new GObject(GObject.TYPE.INT4, "nTilt", true));        //1
            gObj.AddChild(new GObject(zoom));                                    //2
            gObj.AddChild(new GObject(requestingEntityID));                      //3
            gObj.AddChild(new GObject(requestingEntityPTZPriority));             //4
            gObj.AddChild(new GObject(requestingEntityPTZPriorityTimeout));      //5

            MethodResult<GObject> res = Fire(gObj);
            if (res.Result != Error.OK)
            {
                Log.Warn("ReqSetRelativeZ", myName + " returned [ " + res.Result + " ]");
            }
            return res.Result;

        }

        /// <summary>
        /// Seven children: the rectangle's x, y, width and height, then the requester triple. The
        /// rectangle is not checked for range or sign here, and the cached position is not updated.
        /// </summary>
        public Error ReqSetZoomArea(long requestingEntityID, long requestingEntityPTZPriority,long requestingEntityPTZPriorityTimeout,int x, int y, int width, int height)
        {
            string myName = "[" + GetName() + ".ReqSetZoomArea]";
            
            GObject gObj = new GObject(GObject.TYPE.SEQUENCE, "SetZoomArea", false);
            gObj.AddChild(new GObject(x));
            gObj.AddChild(new GObject(y));
            gObj.AddChild(new GObject(width));
            gObj.AddChild(new GObject(height));
            gObj.AddChild(new GObject(requestingEntityID));
            gObj.AddChild(new GObject(requestingEntityPTZPriority));
            gObj.AddChild(new GObject(requestingEntityPTZPriorityTimeout));

            MethodResult<GObject> res = Fire(gObj);

            if (res.Result != Error.OK)
            {
                Log.Warn("ReqSetZoomArea", myName + " returned [ " + res.Result + " ]");
            }

            return res.Result;
        }


        /// <summary>
        /// Waits for a reply. Any failure, including a send refused because the proxy is disposed,
        /// becomes SRPC_ERROR_INVALID_PARAM, so the original error code is not passed on. Success
        /// returns Error.OK rather than the reply object. Nothing is logged.
        /// </summary>
        public Error ReqUpdateGenericEventTrigger()
        {
            string myName = "[" + GetName() + ".ReqUpdateGenericEventTrigger]";
            MethodResult<GObject> res = Request("UpdateGenericEventTrigger", null);
            if (res.Result != Error.OK)
            {
                return new Error( ErrorCode.SRPC_ERROR_INVALID_PARAM);
            }
            return Error.OK;
        }

        /// <summary>
        /// Three speeds followed by the requester triple, sent without waiting for a reply. The
        /// debug lines before and after the send bracket its duration.
        /// </summary>
        public Error ReqSetContinuousPTZ( long requestingEntityID, long requestingEntityPTZPriority,long requestingEntityPTZPriorityTimeout, int panSpeed, int tiltSpeed, int zoomSpeed)
        {
            string myName = "[" + GetName() + ".ReqSetContinuousPT]";

            GObject gObj = new GObject(GObject.TYPE.SEQUENCE, "SetContinuousPTZ", false);
            gObj.AddChild(new GObject(panSpeed));
            gObj.AddChild(new GObject(tiltSpeed));
            gObj.AddChild(new GObject(zoomSpeed));
            gObj.AddChild(new GObject(requestingEntityID));
            gObj.AddChild(new GObject(requestingEntityPTZPriority));
            gObj.AddChild(new GObject(requestingEntityPTZPriorityTimeout));

            Log.Debug("ReqSetContinuousPTZ", "Fire Gobject");
            MethodResult<GObject> res = Fire(gObj);
            if (res.Result != Error.OK)
            {
                Log.Warn("ReqSetContinuousPTZ", myName + " returned [ " + res.Result + " ]");
            }
            Log.Debug("ReqSetContinuousPTZ", "Gobject fired");

            // All three speeds at zero form a stop command. That command is sent a second time
            // after a 100 ms pause on the calling thread, so callers block for at least that long.
            // The second send's result is discarded, and the return value reflects only the first.
            if (panSpeed == 0 && tiltSpeed == 0 && zoomSpeed == 0)
            {
                Thread.Sleep(100);
                Fire(gObj);
            }
            return res.Result;
        }

        /// <summary>
        /// Iris, focus and zero-lux commands share one shape. Slot 0 holds a single step, speed or
        /// on/off flag, followed by the requester triple. They are sent without waiting for a
        /// reply, and none of them updates cached state.
        /// </summary>
        public Error ReqSetAbsoluteIris(long requestingEntityID, long requestingEntityPTZPriority,long requestingEntityPTZPriorityTimeout,int step)
        {

            string myName = "[" + GetName() + ".ReqSetAbsoluteIris]";

            GObject gObj = new GObject(GObject.TYPE.SEQUENCE, "SetAbsoluteIris", false);
            gObj.AddChild(new GObject(step));
            gObj.AddChild(new GObject(requestingEntityID));
            gObj.AddChild(new GObject(requestingEntityPTZPriority));
            gObj.AddChild(new GObject(requestingEntityPTZPriorityTimeout));


            MethodResult<GObject> res = Fire(gObj);
            if (res.Result != Error.OK)
            {
                Log.Warn("ReqSetAbsoluteIris", myName + " returned [ " + res.Result + " ]");
            }
            return res.Result;
        }

        /// <summary>
        /// Same shape as ReqSetAbsoluteIris under "SetRelativeIris", with step read as an offset
        /// rather than a position.
        /// </summary>
        public Error ReqSetRelativeIris( long requestingEntityID, long requestingEntityPTZPriority,long requestingEntityPTZPriorityTimeout, int step)
        {
            string myName = "[" + GetName() + ".ReqSetRelativeIris]";

            GObject gObj = new GObject(GObject.TYPE.SEQUENCE, "SetRelativeIris", false);
            gObj.AddChild(new GObject(step));
            gObj.AddChild(new GObject(requestingEntityID));
            gObj.AddChild(new GObject(requestingEntityPTZPriority));
            gObj.AddChild(new GObject(requestingEntityPTZPriorityTimeout));

            MethodResult<GObject> res = Fire(gObj);
            if (res.Result != Error.OK)
            {
                Log.Warn("ReqSetRelativeIris", myName + " returned [ " + res.Result + " ]");
            }
            return res.Result;
        }

        /// <summary>
        /// Speed in slot 0, sent as "SetContinuousIris". No second stop send is made here, unlike
        /// ReqSetContinuousPTZ.
        /// </summary>
        public Error ReqSetContinuousIris(long requestingEntityID, long requestingEntityPTZPriority,long requestingEntityPTZPriorityTimeout, int speed)
        {
            string myName = "[" + GetName() + ".ReqSetContinuousIris]";

            GObject gObj = new GObject(GObject.TYPE.SEQUENCE, "SetContinuousIris", false);
            gObj.AddChild(new GObject(speed));
            gObj.AddChild(new GObject(requestingEntityID));
            gObj.AddChild(new GObject(requestingEntityPTZPriority));
            gObj.AddChild(new GObject(requestingEntityPTZPriorityTimeout));

            MethodResult<GObject> res = Fire(gObj);
            if (res.Result != Error.OK)
            {
                Log.Warn("ReqSetContinuousIris", myName + " returned [ " + res.Result + " ]");
            }
            return res.Result;
        }

        /// <summary>
        /// The bool goes through the GObject bool constructor. Incoming StatusAutoIris messages
        /// report the resulting state as an int, where any nonzero value means true.
        /// </summary>
        public Error ReqSetAutoIris(long requestingEntityID, long requestingEntityPTZPriority,long requestingEntityPTZPriorityTimeout, bool active)
        {
            string myName = "[" + GetName() + ".ReqSetAutoIris]";

            GObject gObj = new GObject(GObject.TYPE.SEQUENCE, "SetAutoIris", false);
            gObj.AddChild(new GObject(active));
            gObj.AddChild(new GObject(requestingEntityID));
            gObj.AddChild(new GObject(requestingEntityPTZPriority));
            gObj.AddChild(new GObject(requestingEntityPTZPriorityTimeout));

            MethodResult<GObject> res = Fire(gObj);
            if (res.Result != Error.OK)
            {
                Log.Warn("ReqSetAutoIris", myName + " returned [ " + res.Result + " ]");
            }
            return res.Result;
        }

        /// <summary>
        /// Step in slot 0, sent as "SetAbsoluteFocus".
        /// </summary>
        public Error ReqSetAbsoluteFocus(long requestingEntityID, long requestingEntityPTZPriority,long requestingEntityPTZPriorityTimeout, int step)
        {
            string myName = "[" + GetName() + ".ReqSetAbsoluteFocus]";
            GObject gObj = new GObject(GObject.TYPE.SEQUENCE, "SetAbsoluteFocus", false);
            gObj.AddChild(new GObject(step));
            gObj.AddChild(new GObject(requestingEntityID));
            gObj.AddChild(new GObject(requestingEntityPTZPriority));
            gObj.AddChild(new GObject(requestingEntityPTZPriorityTimeout));

            MethodResult<GObject> res = Fire(gObj);
            if (res.Result != Error.OK)
            {
                Log.Warn("ReqSetAbsoluteFocus", myName + " returned [ " + res.Result + " ]");
            }
            return res.Result;
        }

        /// <summary>
        /// The argument named speed fills the slot that carries step in ReqSetRelativeIris, sent as
        /// "SetRelativeFocus".
        /// </summary>
        public Error ReqSetRelativeFocus( long requestingEntityID, long requestingEntityPTZPriority,long requestingEntityPTZPriorityTimeout, int speed)
        {
            string myName = "[" + GetName() + ".ReqSetRelativeFocus]";
            GObject gObj = new GObject(GObject.TYPE.SEQUENCE, "SetRelativeFocus", false);
            gObj.AddChild(new GObject(speed));
            gObj.AddChild(new GObject(requestingEntityID));
            gObj.AddChild(new GObject(requestingEntityPTZPriority));
            gObj.AddChild(new GObject(requestingEntityPTZPriorityTimeout));

            MethodResult<GObject> res = Fire(gObj);
            if (res.Result != Error.OK)
            {
                Log.Warn("ReqSetRelativeFocus", myName + " returned [ " + res.Result + " ]");
            }
            return res.Result;
        }

        /// <summary>
        /// Speed in slot 0, sent as "SetContinuousFocus". A zero speed is sent once, like any other
        /// value.
        /// </summary>
        public Error ReqSetContinuousFocus(long requestingEntityID, long requestingEntityPTZPriority,long requestingEntityPTZPriorityTimeout, int speed)
        {

            string myName = "[" + GetName() + ".ReqSetContinuousFocus]";

            GObject gObj = new GObject(GObject.TYPE.SEQUENCE, "SetContinuousFocus", false);
            gObj.AddChild(new GObject(speed));
            gObj.AddChild(new GObject(requestingEntityID));
            gObj.AddChild(new GObject(requestingEntityPTZPriority));
            gObj.AddChild(new GObject(requestingEntityPTZPriorityTimeout));

            MethodResult<GObject> res = Fire(gObj);
            if (res.Result != Error.OK)
            {
                Log.Warn("ReqSetContinuousFocus", myName + " returned [ " + res.Result + " ]");
            }
            return res.Result;
        }

        /// <summary>
        /// The confirmed state comes back through StatusAutoFocus and AutoFocusEvent, not through
        /// this result.
        /// </summary>
        public Error ReqSetAutoFocus(long requestingEntityID, long requestingEntityPTZPriority,long requestingEntityPTZPriorityTimeout, bool active)
        {
            string myName = "[" + GetName() + ".ReqSetAutoFocus]";

            GObject gObj = new GObject(GObject.TYPE.SEQUENCE, "SetAutoFocus", false);
            gObj.AddChild(new GObject(active));
            gObj.AddChild(new GObject(requestingEntityID));
            gObj.AddChild(new GObject(requestingEntityPTZPriority));
            gObj.AddChild(new GObject(requestingEntityPTZPriorityTimeout));

            MethodResult<GObject> res = Fire(gObj);
            if (res.Result != Error.OK)
            {
                Log.Warn("ReqSetAutoFocus", myName + " returned [ " + res.Result + " ]");
            }
            return res.Result;
        }

        /// <summary>
        /// A successful send does not change ZeroLuxValue. Only a later StatusZeroLux message
        /// updates it and raises ZeroLuxEvent.
        /// </summary>
        public Error ReqSetZeroLux(long requestingEntityID, long requestingEntityPTZPriority, long requestingEntityPTZPriorityTimeout, bool active)
        {
            string myName = "[" + GetName() + ".ReqSetZeroLux]";

            GObject gObj = new GObject(GObject.TYPE.SEQUENCE, "SetZeroLux", false);
            gObj.AddChild(new GObject(active));
            gObj.AddChild(new GObject(requestingEntityID));
            gObj.AddChild(new GObject(requestingEntityPTZPriority));
            gObj.AddChild(new GObject(requestingEntityPTZPriorityTimeout));

            MethodResult<GObject> res = Fire(gObj);
            if (res.Result != Error.OK)
            {
                Log.Warn("ReqSetZeroLux", myName + " returned [ " + res.Result + " ]");
            }
            return res.Result;
        }

        /// <summary>
        /// Same shape as ReqSetZeroLux, sent under "SetAutoZeroLux".
        /// </summary>
        public Error ReqSetAutoZeroLux(long requestingEntityID, long requestingEntityPTZPriority,long requestingEntityPTZPriorityTimeout, bool active)
        {
            string myName = "[" + GetName() + ".ReqSetAutoZeroLux]";

            GObject gObj = new GObject(GObject.TYPE.SEQUENCE, "SetAutoZeroLux", false);
            gObj.AddChild(new GObject(active));
            gObj.AddChild(new GObject(requestingEntityID));
            gObj.AddChild(new GObject(requestingEntityPTZPriority));
            gObj.AddChild(new GObject(requestingEntityPTZPriorityTimeout));

            MethodResult<GObject> res = Fire(gObj);
            if (res.Result != Error.OK)
            {
                Log.Warn("ReqSetAutoZeroLux", myName + " returned [ " + res.Result + " ]");
            }
            return res.Result;
        }

        /// <summary>
        /// Carries only the requester triple. Home is whatever position the camera has stored; see
        /// ReqAddHomePosition.
        /// </summary>
        public Error ReqSetHomePosition(long requestingEntityID, long requestingEntityPTZPriority,long requestingEntityPTZPriorityTimeout)
        {
            string myName = "[" + GetName() + ".ReqSetHomePosition]";

            GObject gObj = new GObject(GObject.TYPE.SEQUENCE, "SetHomePosition", false);
            gObj.AddChild(new GObject(requestingEntityID));
            gObj.AddChild(new GObject(requestingEntityPTZPriority));
            gObj.AddChild(new GObject(requestingEntityPTZPriorityTimeout));

            MethodResult<GObject> res = Fire(gObj);
            if (res.Result != Error.OK)
            {
                Log.Warn("ReqSetHomePosition", myName + " returned [ " + res.Result + " ]");
            }
            return res.Result;
        }

        /// <summary>
        /// The preset is addressed by its string name in slot 0. The string is passed unchecked, so
        /// an empty or null name reaches the GObject string constructor as is.
        /// </summary>
        public Error ReqSetPresetPosition(long requestingEntityID, long requestingEntityPTZPriority,long requestingEntityPTZPriorityTimeout,string position)
        {
            string myName = "[" + GetName() + ".ReqSetPresetPosition]";
            GObject gObj = new GObject(GObject.TYPE.SEQUENCE, "SetPresetPosition", false);
            gObj.AddChild(new GObject(position));
            gObj.AddChild(new GObject(requestingEntityID));
            gObj.AddChild(new GObject(requestingEntityPTZPriority));
            gObj.AddChild(new GObject(requestingEntityPTZPriorityTimeout));

            MethodResult<GObject> res = Fire(gObj);
            if (res.Result != Error.OK)
            {
                Log.Warn("ReqSetPresetPosition", myName + " returned [ " + res.Result + " ]");
            }
            return res.Result;
        }

        /// <summary>
        /// A disposed proxy returns SRPC_CONNECTION_TIMEOUT before anything is built. That is the
        /// same code Fire(string) would give, but here it comes without a log line.
        /// </summary>
        public Error ReqStopAllControlCommands()
        {
            if (IsDisposed)
            {
                return new Error(SolneDor.Base.ErrorCode.SRPC_CONNECTION_TIMEOUT);
            }
            string myName = "[" + GetName() + ".ReqStopAllControlCommands]";
            MethodResult<GObject> res = Fire("StopAllControlCommands", null);
            // A null result coming back from the send chain is mapped to TIMEOUT here rather than
            // dereferenced.
            if (res == null)
            {
                return new Error(SolneDor.Base.ErrorCode.TIMEOUT);
            }

            if (res.Result != Error.OK)
            {
                Log.Warn("ReqStopAllControlCommands", myName + " returned [ " + res.Result + " ]");
            }
            return res.Result;
        }

        /// <summary>
        /// Opens a content stream with a reply expected. A null protocol throws from ToLower before
        /// any send, and nothing here catches that exception.
        /// </summary>
        public Error ReqOpenContentStream(StreamMode Type, int tcpPort, long clientID, long sessionID, string protocol)
        {
            string myName = "[" + GetName() + ".reqOpenContentStream]";

            Log.Debug("ReqOpenContentStream", "Call ReqOpenContentStream");
            MethodResult<GObject> res;
            // Matches the protocol case-insensitively against the enum member's name, so
            // "solnedor_rtp" and "SOLNEDOR_RTP" both take the three-argument form. Any other
            // protocol also sends protocol and clientID. The StreamMode value is handed to
            // Object2GObject as an enum object for it to encode.
            if (protocol.ToLower() == StreamingProtocolType.SOLNEDOR_RTP.ToString().ToLower())
            {
                res = Request("OpenContentStream", Type, tcpPort, sessionID);
            }
            else
            {
                res = Request("OpenContentStream", Type, tcpPort, sessionID, protocol, clientID);
            }

            Log.Debug("ReqOpenContentStream", "ReqOpenContentStream called");

            if (res.Result != Error.OK)
            {
                Log.Warn("reqOpenContentStream", myName + " returned [ " + res.Result + " ]");
                return res.Result;
            }
            return res.Result;
        }

        /// <summary>
        /// A disposed proxy reports OK without sending. A failed reply returns its error without
        /// logging. An exception is logged at Warn and also reported as OK, so the caller cannot
        /// tell it apart from success.
        /// </summary>
        public Error ReqSetStreamParameter(int jpegSpeed, string mpegSpeed, bool WithAudio, int videoClassification)
        {
            try
            {
                if (IsDisposed)
                {
                    return Error.OK;
                }

                string myName = "[" + GetName() + ".ReqSetStreamParameter]";

                MethodResult<GObject> res = Request("SetStreamParameter", jpegSpeed, mpegSpeed, WithAudio, videoClassification);

                if (res.Result != Error.OK)
                {
                    return res.Result;
                }
                return res.Result;
            }
            catch (Exception e)
            {
                Log.Warn("ReqSetStreamParameter", "ReqSetStreamParameter Exception: " + e);
                return Error.OK;
            }
        }

        /// <summary>
        /// Sends the nine values in the order listed and returns only the reply's Result. Like
        /// ReqSetStreamParameter it reports OK when disposed, but here an exception becomes
        /// Error.Unknown instead of OK.
        /// </summary>
        public Error ReqSetTranscodingStreamParameter(int jpegSpeed, string mpegSpeed, bool withAudio, int videoClassification
                                                     , long transcodingFramerate, int transcodedVideoHeight, int transcodingQuality, int transcodingMediaCodec, long maxBandwidth)
        {
            try
            {
                if (IsDisposed)
                {
                    return Error.OK;
                }
                return Request("SetTranscodingStreamParameterClientRequest",
                    jpegSpeed,
                    mpegSpeed,
                    withAudio,
                    videoClassification,
                    transcodingFramerate,
                    transcodedVideoHeight,
                    transcodingQuality,
                    transcodingMediaCodec,
                    maxBandwidth).Result;
            }
            catch (Exception e)
            {
                Log.Warn("ReqSetStreamParameter", "ReqSetStreamParameter Exception: " + e);
                return Error.Unknown;
            }
        }

        /// <summary>
        /// Sends the limit as one int under "SetBandwidthLimitation" without waiting for a reply.
        /// </summary>
        public Error ReqSetBandwidthLimit(int bandwidthLimit)
        {
            string myName = "[" + GetName() + ".ReqSetBandwidthLimit]";

            MethodResult<GObject> res = Fire("SetBandwidthLimitation", bandwidthLimit);

            if (res.Result != Error.OK)
            {
                Log.Warn("ReqSetBandwidthLimit", myName + " returned [ " + res.Result + " ]");
            }
            return res.Result;
        }

        /// <summary>
        /// SRPC_ERROR_CAMERA_OFFLINE is still returned to the caller but logged at Debug instead of
        /// Warn. The else branch runs for both OK and offline results.
        /// </summary>
        public Error ReqStartLiveStreaming(int transactionID)
        {
            string myName = "[" + GetName() + ".reqStartLiveStreaming]";

            Log.Debug("ReqStartLiveStreaming", "Call ReqStartLiveStreaming");
            MethodResult<GObject> res = Request("StartLiveStreaming", transactionID);

            if (res.Result != Error.OK && res.Result.Code != ErrorCode.SRPC_ERROR_CAMERA_OFFLINE)
            {
                Log.Warn("reqStartLiveStreaming", myName + " returned [ " + res.Result + " ]");
                return res.Result;
            }
            else
            {
                Log.Debug("ReqStartLiveStreaming", "ReqStartLiveStreaming called");
            }
            return res.Result;
        }

        /// <summary>
        /// Like ReqUpdateGenericEventTrigger, every failure is collapsed into
        /// SRPC_ERROR_INVALID_PARAM and success returns Error.OK. Nothing is logged.
        /// </summary>
        public Error ReqStopStreaming()
        {
            string myName = "[" + GetName() + ".reqStopStreaming]";

            MethodResult<GObject> res = Request("StopStreaming", null);

            if (res.Result != Error.OK)
            {
                return new Error( ErrorCode.SRPC_ERROR_INVALID_PARAM);
            }
            return Error.OK;
        }

        /// <summary>
        /// Passes the session id and returns the reply's result. Failures are logged at Warn.
        /// </summary>
        public Error ReqStartTalking(long sessionID)
        {
            string myName = "[" + GetName() + ".reqStartTalking]";

            MethodResult<GObject> res = Request("StartTalking", sessionID);

            if (res.Result != Error.OK)
            {
                Log.Warn("ReqStartTalking", myName + " returned [ " + res.Result + " ]");
            }
            return res.Result;
        }

        /// <summary>
        /// Mirrors ReqStartLiveStreaming: an offline camera is returned without a warning line.
        /// </summary>
        public Error ReqStopTalking(long sessionID)
        {
            string myName = "[" + GetName() + ".reqStopTalking]";

            MethodResult<GObject> res = Request("StopTalking", sessionID);
            if (res.Result != Error.OK && res.Result.Code != ErrorCode.SRPC_ERROR_CAMERA_OFFLINE)
            {
                Log.Warn("ReqStopTalking", myName + " returned [ " + res.Result + " ]");
            }
            return res.Result;
        }

        /// <summary>
        /// Chooses the message by direction. NEXT and any other mode, including values outside the
        /// enum, use "ReadNextFrame"; only PREVIOUS uses "ReadPreviousFrame". Failures are logged
        /// at Error level with an empty tag.
        /// </summary>
        public Error ReqReadFrame(GotoMode gotoMode, long timestampPosition, int transactionID)
        {
            Log.Debug("ReqReadFrame", "Timestamp: " + timestampPosition + " TransactionID: " + transactionID + " GotoMode: " + gotoMode);

            string myName = "[" + GetName() + ".reqReadFrame]";

            MethodResult<GObject> res;
            switch (gotoMode)
            {
                case GotoMode.NEXT:
                    res = Request("ReadNextFrame", timestampPosition, transactionID);
                    break;

                case GotoMode.PREVIOUS:
                    res = Request("ReadPreviousFrame", timestampPosition, transactionID);
                    break;

                default:
                    res = Request("ReadNextFrame", timestampPosition, transactionID);
                    break;
            }

            if (res.Result != Error.OK)
            {
                Log.Error("", myName + " returned [ " + res.Result + " ]");
                return res.Result;
            }
            return res.Result;
         }


        /// <summary>
        /// Converts the FrameType list to ints and sends it first, then the track, time range,
        /// volume cap, transaction id, milli-frames-per-second and playback speed, in that order. A
        /// null list throws before any send. Only the result code is returned and the reply's
        /// GObject is dropped.
        /// </summary>
        public Error ReqReadMultipleFrames(List<FrameType> mediaTypes, int track, long from, long to, long maxVolume, int transactionID, long millifps, long playbackSpeed)
        {
            string myName = "[" + GetName() + ".reqReadMultipleFrames]";
            Log.Debug("ReqReadMultipleFrames", "ReqReadMultipleFrames");
            MethodResult<GObject> res = Request("ReadMultipleFrames",
                mediaTypes.ConvertAll(x => (int)x), track, from, to, maxVolume, transactionID, millifps, playbackSpeed);

            if (res.Result != Error.OK)
            {
                Log.Warn("reqReadMultipleFrames", myName + " returned [ " + res.Result + " ]");
                return res.Result;
            }

            return res.Result;
        }

        /// <summary>
        /// Sent as "ReadGOP" with the timestamp and transaction id. As with ReqReadFrame, only the
        /// result code comes back to the caller.
        /// </summary>
        public Error ReqReadGroupOfPictures(long timestamp, int transactionID)
        {
            string myName = "[" + GetName() + ".ReqReadGroupOfPictures]";
            Log.Debug("ReqReadGroupOfPictures", "ReqReadGroupOfPictures, Timestamp:" + timestamp + " TransactionID: " + transactionID);

            MethodResult<GObject> res = Request("ReadGOP", timestamp, transactionID);

            if (res.Result != Error.OK)
            {
                Log.Warn("ReqReadGroupOfPictures", myName + " returned [ " + res.Result + " ]");
                return res.Result;
            }

            return res.Result;
        }

        /// <summary>
        /// Walks a frame list in order and writes Debug lines for suspicious timestamp steps. It
        /// never changes or rejects the list. Fewer than two frames are logged and skipped.
        /// </summary>
        private void DebugCheckForLongTimestampDifferences(List<MediaFrame> multipleFrames )
        {
            if (multipleFrames.Count < 2)
            {
                Log.Debug("DebugCheckForLongTimestampDifferences", "MediaFrame list contains less then 2 elements");
                return;
            }

            // Seeding with the first frame means the loop's first pass compares that frame with
            // itself, a difference of 0, and logs nothing.
            long lastFrameTimestamp = multipleFrames[0].TimeStamp;

            foreach (MediaFrame mediaFrame in multipleFrames)
            {
                // For example, 100 followed by 1300 gives 1200, which is above 1000 and is logged.
                // 1300 followed by 1200 gives -100, which is logged as out of order. Equal stamps
                // log nothing.
                if (mediaFrame.TimeStamp - lastFrameTimestamp > 1000)
                {
                    Log.Debug("checkForLongTimestampDifferences", "Difference between timestamps of received frames are bigger then 1000 ms. Is this right?");
                }

                if (mediaFrame.TimeStamp - lastFrameTimestamp < 0)
                {
                    Log.Debug("checkForLongTimestampDifferences", "Next frame has a timestamp smaller than the last one. Is this right?");
                }

                lastFrameTimestamp = mediaFrame.TimeStamp;
            }
        }

        /// <summary>
        /// The out snapshot is assigned on every path, including the transport-failure path, which
        /// pairs the send error with zero width, zero timestamp and an empty byte array.
        /// </summary>
        public Error ReqGetJpegSnapshot(int Width, int height, out JpegSnapshot jpegSnapshotEvent)
        {
            string myName = "[" + GetName() + ".reqGetJpegSnapshot]";
            MethodResult<GObject> res = Request("GetJpegSnapshot", Width, height);

            byte[] imgData;

            if (res.Result != Error.OK)
            {
                Log.Warn("reqGetJpegSnapshot", myName + " returned [ " + res.Result + " ]");
                jpegSnapshotEvent = new JpegSnapshot(res.Result, 0, 0, new byte[0]);
                return res.Result;
            }

            GObject gObj = res.ReturnValue;

            Error error;
            try
            {
                // A one-child reply is read as the camera's error code alone. That code goes into
                // the snapshot while the method returns OK, so callers must inspect the snapshot's
                // error as well. This test runs before the type check, so a one-child reply of any
                // type is accepted.
                if (gObj.ChildCount == 1)
                {
                    error = new Error(gObj.GetChildAt(0).AsInt4);
                    jpegSnapshotEvent = new JpegSnapshot(error, 0, 0, new byte[0]);
                    return Error.OK;
                }
                else if (!(gObj.Type == GObject.TYPE.SEQUENCE && gObj.ChildCount == 4))
                {
                    jpegSnapshotEvent = new JpegSnapshot(new Error(ErrorCode.SRPC_ERROR_INVALID_PARAM), 0, 0,new byte[0]);
                    Log.Warn("reqGetJpegSnapshot", myName + " Invalid GObject : " + gObj.ToString());
                    return new Error( ErrorCode.SRPC_ERROR_INVALID_PARAM);
                }

                // The four children are read in this layout: [0] error code as int, [1] width as
                // int, [2] timestamp as long, [3] image bytes. They go to JpegSnapshot in that
                // order, and the requested height is not read back.
                error = new Error(gObj.GetChildAt(0).AsInt4);

                int  width = gObj.GetChildAt(1).AsInt4;
                long timestamp = gObj.GetChildAt(2).AsInt8;
                imgData = gObj.GetChildAt(3).AsByteArray;
                jpegSnapshotEvent = new JpegSnapshot(error, width, timestamp, imgData);
            }
            catch (Exception e)
            {
                // Any exception while reading the children produces an empty snapshot carrying
                // SRPC_ERROR_INVALID_PARAM, and the method returns that same error.
                jpegSnapshotEvent = new JpegSnapshot(new Error(ErrorCode.SRPC_ERROR_INVALID_PARAM), 0, 0, new byte[0]);
                Log.Warn("reqGetJpegSnapshot", "Invalid GObject : " + gObj.ToString() + "  Exception: " + e.Message);
                return  new Error( ErrorCode.SRPC_ERROR_INVALID_PARAM);
            }
            return Error.OK;
        }

        /// <summary>
        /// Returns the raw reply, so callers must check Result and parse ReturnValue themselves.
        /// Nothing is logged here.
        /// </summary>
        public MethodResult<GObject> ReqGetAllPresetsFromCamera(long entityId)
        {
           return Request("GetAllPresetsFromCamera", entityId);
        }

        /// <summary>
        /// Runs the blocking ReqAddCameraPresets on the thread pool. A send failure is only logged,
        /// so the task still completes normally. An exception such as one from XML serialization
        /// faults the returned task instead.
        /// </summary>
        public Task ReqAddCameraPresetsAsync(List<CameraPreset> presets)
        {
            return Task.Run(() => ReqAddCameraPresets(presets));
        }

        /// <summary>
        /// XML-serializes the whole list into one string and sends it as the only parameter. An
        /// empty list is still sent, as an XML document with no entries. A failed reply is logged
        /// at Error with the entity id and is not reported to the caller.
        /// </summary>
        public void ReqAddCameraPresets(List<CameraPreset> presets)
        {
            var serializer = new XmlSerializer(typeof(List<CameraPreset>));
            var textWriter = new StringWriter();
            serializer.Serialize(textWriter, presets);

            var res = Request("AddCameraPresets", textWriter.ToString());
            if (res.Result != Error.OK)
            {
                Log.Error("ReqAddCameraPresets", string.Format("Adding camera ids to dm failed on camera: {0} with error code: {1}", EntityID, res.Result));
            }
        }

        /// <summary>
        /// ptzData starts as a one-byte array so the out parameter holds a value on every early
        /// return. The reply must be a bare BIN object whose bytes become ptzData.
        /// </summary>
        public Error ReqAddPresetPosition(long entityID, string presetName ,out byte[] ptzData)
        {
            string myName = "[" + GetName() + ".reqAddPresetPosition]";
            ptzData = new byte[1];
            MethodResult<GObject> res = Request("AddPresetPosition", entityID, presetName);
            if (res.Result != Error.OK)
            {
                Log.Warn("reqAddPresetPosition", myName + " returned [ " + res.Result + " ]");
                return res.Result;
            }
            
            GObject gObj = res.ReturnValue;
            if (gObj.Type != GObject.TYPE.BIN)
            {
                Log.Warn("reqAddPresetPosition", myName + " Invalid GObject : " + gObj.ToString());
                ptzData = new byte[1];
                return new Error( ErrorCode.SRPC_ERROR_INVALID_PARAM );
            }

            try
            {
                ptzData = gObj.AsByteArray;
                return res.Result;
            }
            catch
            {
                Log.Error("reqAddPresetPosition", "Invalid GObject : " + SolneDor.Base.ErrorCode.SRPC_ERROR_CONNECTION_FAILED);
                ptzData = new byte[1];
                return new Error( ErrorCode.SRPC_ERROR_INVALID_PARAM );
            }
        }

        public Error ReqRemovePresetPosition(String PreSetName)
        {
            string myName = "[" + GetName() + ".reqRemovePresetPosition]";
            MethodResult<GObject> res = Request("RemovePresetPosition", PreSetName);
            if (res.Result != Error.OK)
            {
                Log.Warn("reqRemovePresetPosition", myName + " returned [ " + res.Result + " ]");
            }
            return res.Result;
        }

        /// <summary>
        /// The reply must be a two-child sequence, as the existing comment below notes. The method
        /// returns the camera's code from child 0, not the transport result, so a delivered reply
        /// can still yield a non-OK error.
        /// </summary>
        public Error ReqAddHomePosition(out byte[] ptzData)
        {
            string myName = "[" + GetName() + ".reqAddHomePosition]";
            ptzData = new byte[1];
            MethodResult<GObject> res = Request("AddHomePosition", null);
            if (res.Result != Error.OK)
            {
                Log.Warn("reqAddHomePosition", myName + " returned [ " + res.Result + " ]");
                return res.Result;
            }
            // GObject = Result, PtzData
            GObject gObj = res.ReturnValue;
            if (gObj.Type != GObject.TYPE.SEQUENCE || gObj.ChildCount != 2)
            {
                Log.Warn("reqAddHomePosition", myName + " Invalid GObject : " + gObj.ToString());
                ptzData = new byte[1];
                return new Error( ErrorCode.SRPC_ERROR_INVALID_PARAM );
            }

            try
            {
                // ptzData is assigned before the code is read. If reading child 0 then throws, the
                // catch resets ptzData to one byte.
                ptzData = gObj.GetChildAt(1).AsByteArray;
                return new Error(gObj.GetChildAt(0).AsInt4);
            }
            catch
            {
                Log.Error("reqAddHomePosition", myName + " Invalid GObject : " + SolneDor.Base.ErrorCode.SRPC_ERROR_CONNECTION_FAILED);
                ptzData = new byte[1];
                return new Error( ErrorCode.SRPC_ERROR_INVALID_PARAM );
            }
        }

        /// <summary>
        /// Expects a sequence with exactly one child holding the camera's result code. That code,
        /// rather than the transport result, becomes the return value. Any other reply shape yields
        /// SRPC_ERROR_INVALID_PARAM.
        /// </summary>
        public Error ReqInvokeAction(long ActionID)
        {
            string myName = "[" + GetName() + ".reqInvokeAction]";
            MethodResult<GObject> res = Request("InvokeAction", ActionID);
            if (res.Result != Error.OK)
            {
                Log.Warn("reqInvokeAction", myName + " returned [ " + res.Result + " ]");
                return res.Result ;
            }
            // GObject = Result
            GObject gObj = res.ReturnValue;
            if (gObj.Type != GObject.TYPE.SEQUENCE || gObj.ChildCount != 1)
            {
                Log.Warn("reqInvokeAction", myName + " Invalid GObject : " + gObj.ToString());
                return new Error( ErrorCode.SRPC_ERROR_INVALID_PARAM );
            }
            return new Error(gObj.GetChildAt(0).AsInt4);
        }

        /// <summary>
        /// Sends the configuration bytes as the single parameter and applies the same one-child
        /// reply rule as ReqInvokeAction.
        /// </summary>
        public Error ReqStartMotionDetectionConfiguration(byte[] configData)
        {
            string myName = "[" + GetName() + ".reqStartMotionDetectionConfiguration]";
            MethodResult<GObject> res = Request("StartMotionDetectionCnf", configData);
            if (res.Result != Error.OK)
            {
                Log.Warn("reqStartMotionDetectionConfiguration", myName + " returned [ " + res.Result + " ]");
                return res.Result;
            }
            // GObject = Result
            GObject gObj = res.ReturnValue;
            if (gObj.Type != GObject.TYPE.SEQUENCE || gObj.ChildCount != 1)
            {
                Log.Warn("reqStartMotionDetectionConfiguration", myName + " Invalid GObject : " + gObj.ToString());
                return new Error( ErrorCode.SRPC_ERROR_INVALID_PARAM );
            }
            return new Error(gObj.GetChildAt(0).AsInt4);
        }

        /// <summary>
        /// Same reply rule as ReqStartMotionDetectionConfiguration, with no parameters.
        /// </summary>
        public Error ReqStopMotionDetectionConfiguration()
        {
            string myName = "[" + GetName() + ".reqStopMotionDetectionConfiguration]";
            MethodResult<GObject> res = Request("StopMotionDetectionCnf", null);
            if (res.Result != Error.OK)
            {
                Log.Warn("reqStopMotionDetectionConfiguration", myName + " returned [ " + res.Result + " ]");
                return res.Result;
            }
            // GObject = Result
            GObject gObj = res.ReturnValue;
            if (gObj.Type != GObject.TYPE.SEQUENCE || gObj.ChildCount != 1)
            {
                Log.Warn("reqStopMotionDetectionConfiguration", myName + " Invalid GObject : " + gObj.ToString());
                return new Error( ErrorCode.SRPC_ERROR_INVALID_PARAM );
            }
            return new Error(gObj.GetChildAt(0).AsInt4);
        }


        /// <summary>
        /// Sends user, clientId and userId in that order and returns only the result. Any reply
        /// payload is ignored.
        /// </summary>
        public Error ReqLogin(string user, long clientId, long userId)
        {
            string myName = "[" + GetName() + ".ReqLogin]";

            MethodResult<GObject> res = Request("Login", user, clientId, userId);

            if (res.Result != Error.OK)
            {
                Log.Warn("ReqLogin", myName + " returned [ " + res.Result + " ]");
                return res.Result;
            }
            
            return res.Result;
        }

        /// <summary>
        /// The timeout is passed through as a long without conversion. The lock holder is reported
        /// separately through StatusControlLock messages.
        /// </summary>
        public Error ReqLock(long timeout)
        {
            string myName = "[" + GetName() + ".ReqLock]";

            MethodResult<GObject> res = Request("LockControl", timeout);

            if (res.Result != Error.OK)
            {
                Log.Warn("reqLock", myName + " returned [ " + res.Result + " ]");
            }

            return res.Result;
        }

        /// <summary>
        /// Sends "UnlockControl" with no arguments. Failures are logged under the tag "reqUnlock"
        /// and returned.
        /// </summary>
        public Error ReqUnlock()
        {
            string myName = "[" + GetName() + ".ReqUnlock]";
            MethodResult<GObject> res = Request("UnlockControl", null);

            if (res.Result != Error.OK)
            {
                Log.Warn("reqUnlock", myName + " returned [ " + res.Result + " ]");
            }
            return res.Result;
        }

        #endregion Public Methods


        #region Notification Handling

        /// <summary>
        /// Logs the error at Error level, then raises SrpcErrorEvent with the Error wrapped in a
        /// new ErrorState when anyone is subscribed.
        /// </summary>
        private void SrpcErrorCallback(Error err)
        {
            Log.Error("srpcErrorCallback", "SRPC Error: " + err.ToString());

            if (SrpcErrorEvent != null)
            {
                SrpcErrorEvent(new ErrorState(err));
            }
        }

        /// <summary>
        /// Entry point for messages the camera pushes. It returns an error result only when
        /// refusing a message: a disposed proxy gets TIMEOUT and an unresolvable hash gets
        /// SRPC_UNKNOWN_REQUEST. The disposed check comes first, so the repository is not consulted
        /// after disposal.
        /// </summary>
        private MethodResult<GObject> CommunicationProtocollReceiveCallback( CommunicationProtocol sender, byte[] requestNameHash, GObject req)
        {
            if (IsDisposed || disposing)
            {
                return new MethodResult<GObject>(new Error(SolneDor.Base.ErrorCode.TIMEOUT));
            }

            string requestName = _requestNameRepository.GetRequestName(requestNameHash);

            if(String.IsNullOrWhiteSpace(requestName))
            {
                // The raw hash is logged in hex, since no name is available for it.
                Log.Warn("CommunicationProtocollReceiveCallback", "Received unknown request hash " + requestNameHash.ToHexString());
                return new MethodResult<GObject>(new Error(ErrorCode.SRPC_UNKNOWN_REQUEST));
            }

            try
            {
                switch (requestName)
                {
                    // Pan, tilt and zoom are each read in their own try block. A bad child leaves
                    // only that cached value stale, and the event is still raised with the full
                    // cache. For example, children 45000, -10000 and 2 become pan 45.0, tilt -10.0
                    // and zoom 2.0.
                    case "StatusAbsolutePTZ":
                        try
                        {
                            AbsolutePanValue = req.GetChildAt(0).AsInt4 / 1000f;
                        }
                        catch (Exception e)
                        {
                            Log.Error("CommunicationProtocollReceiveCallback", "Exception REQ_STATUS_ABSOLUTE_PTZ: " + e.Message);
                        }

                        try
                        {
                            AbsoluteTiltValue = req.GetChildAt(1).AsInt4 / 1000f;
                        }
                        catch (Exception e)
                        {
                            Log.Error("CommunicationProtocollReceiveCallback", "Exception REQ_STATUS_ABSOLUTE_PTZ: " + e.Message);
                        }
                        
                        try
                        {
                            AbsoluteZoomValue = (float)(req.GetChildAt(2).AsInt4);
                        }
                        catch (Exception e)
                        {
                            Log.Error("CommunicationProtocollReceiveCallback", "Exception REQ_STATUS_ABSOLUTE_PTZ: " + e.Message);
                        }
                        
                        InvokeOnAbsolutePTZ(this, new AbsolutePTZ(AbsolutePanValue, AbsoluteTiltValue, AbsoluteZoomValue));

                        Log.Debug("CommunicationProtocollReceiveCallback", Name + ": new PTZ: " + "pan=" + AbsolutePanValue + "  tilt: " + AbsoluteTiltValue + " zoom: " + AbsoluteZoomValue);

                        break;

                    case "StatusAutoIris":
                        // Any nonzero int counts as true, so 2 and -1 both report auto iris on.
                        bool autoIrisValue = req.GetChildAt(0).AsInt4 != 0;
                        InvokeOnAutoIris(this, new AutoIris( autoIrisValue ));
                        break;

                    case "StatusAutoFocus":
                        bool autoFocusValue = req.GetChildAt(0).AsInt4 != 0;
                        InvokeOnAutoFocus(this, new AutoFocus( autoFocusValue ));
                        break;

                    case "StatusZeroLux":
                        // The cache is written before the event is raised, so handlers that read
                        // ZeroLuxValue already see the new state.
                        ZeroLuxValue = req.GetChildAt(0).AsInt4 != 0;
                        InvokeOnZeroLux(this, new ZeroLux( ZeroLuxValue ));
                        break;

                    case "StatusContent":
                        // One StatusContent message raises two events: ContentStreamEvent, then
                        // RecordingEvent with the state carried inside the ContentInfo. If a
                        // content handler throws anything but ObjectDisposedException, the
                        // recording event is skipped and the outer catch logs the exception.
                        ContentInfo contentInfo = ContentInfo.FromGObject(req);
                        InvokeOnContentStream(this,contentInfo);
                        InvokeOnRecording(this, contentInfo.RecordingStateProperty );
                        break;

                    case "StatusRecording":
                        int recVal = req.GetChildAt(0).AsInt4;
                        RecordingState recordingState;

                        // Maps -1, 0, 1 and 255 to recording states. Any other value, such as 2,
                        // returns null at once, with no event and no log line.
                        switch (recVal)
                        {
                            case -1 : recordingState = SolneDor.Base.RecordingState.Error; break;
                            case 0  : recordingState = SolneDor.Base.RecordingState.Inactive; break;
                            case 1  : recordingState = SolneDor.Base.RecordingState.Active; break;
                            case 255: recordingState = SolneDor.Base.RecordingState.Overriden; break;
                            default: return null;
                        }

                        InvokeOnRecording(this, recordingState);
                        break; 

                    case "StatusService":
                        // Read from the message object itself rather than a child, unlike the
                        // other status cases.
                        var servVal  = req.AsInt4;
                        InvokeOnService(this, new Service( servVal ));
                        break;

                    case "StatusControlLock":
                        // The user name is child 0 as a string and the client id is child 1 as a
                        // long. They are read in reverse order, which has no effect.
                        long  clientID = req.GetChildAt(1).AsInt8;
                        string user    = req.GetChildAt(0).AsString;
                        Log.Debug("CommunicationProtocollReceiveCallback", Name, "New StatusControlLock: ClientID=" + clientID + " User=" + user);
                        InvokeOnStatusControlLock( this, new StatusControlLock( clientID, user ));
                        break;

                    case "StatusControlPriority":
                        // A single long at child 0. The log line labels it EntityID, although it
                        // is passed on as the priority.
                        long  priority = req.GetChildAt(0).AsInt8;
                        Log.Debug("CommunicationProtocollReceiveCallback", Name, "New StatusControlPriority: EntityID=" + priority );
                        InvokeOnStatusControlPriority( this, new StatusControlPriority( priority ));
                        break;

                    case "MotionDetectionInfo":
                        // The byte array goes unparsed into MotionDetectionInfos. The Debug line
                        // is guarded by IsDebugEnabled because this message can be frequent.
                        byte[] motionInfo = req.GetChildAt(0).AsByteArray;
                        InvokeOnMotionDetectionInfo( this, new MotionDetectionInfos( motionInfo ));
                        if (Log.IsDebugEnabled())
                        {
                            Log.Debug("CommunicationProtocollReceiveCallback", Name, "New motion detection info");
                        }
                        break;
                        

                    default:
                        // Reached when the repository resolves a hash to a non-blank name with no
                        // case above. The message is logged at Warn and answered with null, like a
                        // handled message.
                        Log.Warn("CommunicationProtocollReceiveCallback", Name, "Received unknown request: " + requestName );
                        break;
                }
            }
            catch (ObjectDisposedException)
            {
                // An ObjectDisposedException raised while parsing or in a handler is logged only
                // when debug logging is enabled. Any other exception is logged at Error with its
                // full text. In both cases control falls through to return null, so the layer
                // receives no error result.
                if (Log.IsDebugEnabled())
                {
                    Log.Debug("CommunicationProtocollReceiveCallback", 
                              Name,
                              string.Format("Camera {1}, ObjectDisposedException for {2}", GetName(),Name,req.Name));
                }
            }
            catch (Exception e)
            {
                Log.Error("CommunicationProtocollReceiveCallback", 
                          Name,
                          string.Format("Camera {1}, Exception for {2}: {3}", GetName(),Name,requestName,e.ToString()));
            }
            // Null answers every message that reached the switch, whether it was handled or
            // failed. Only the two early exits return a MethodResult.
            return null;
        }


        /// <summary>
        /// Reports busy when the layer's queue holds more than 5 entries: 6 gives true and 5 gives
        /// false. Any exception, including a null layer before Init, reports false.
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
        /// Each InvokeOn helper checks for subscribers and raises its event with the payload only.
        /// The sender argument is accepted but not forwarded. A handler exception propagates to the
        /// caller, which for status messages is the receive callback's catch.
        /// </summary>
        protected void InvokeOnAbsolutePTZ(Object sender, AbsolutePTZ absolutePTZEvent)
        {
            if (AbsolutePTZEvent != null)
            {
                AbsolutePTZEvent(absolutePTZEvent);
            }
        }

        protected void InvokeOnAutoIris(Object sender, AutoIris autoIris)
        {
            if (AutoIrisEvent != null)
            {
                AutoIrisEvent(autoIris);
            }
        }

        protected void InvokeOnAutoFocus(Object sender, AutoFocus autoFocus)
        {
            if (AutoFocusEvent != null)
            {
                AutoFocusEvent(autoFocus);
            }
        }

        protected void InvokeOnZeroLux(Object sender, ZeroLux zeroLux)
        {
            if (ZeroLuxEvent != null)
            {
                ZeroLuxEvent(zeroLux);
            }
        }

        /// <summary>
        /// Raises nothing while disposing is set. An ObjectDisposedException thrown by a handler is
        /// logged at Error here rather than reaching the receive callback. Other exceptions still
        /// propagate.
        /// </summary>
        protected void InvokeOnContentStream(Object sender, ContentInfo contentInfo)
        {
            if (ContentStreamEvent != null)
            {
                try
                {
                    if (disposing)
                    {
                        return;
                    }

                    ContentStreamEvent(contentInfo);
                }
                catch (ObjectDisposedException e)
                {
                    Log.Error("InvokeOnContentStream", "InvokeOnContentStream caused Exception" + e.ToString());
                }
            }
        }

        /// <summary>
        /// Raised both for StatusRecording and, through ContentInfo, for StatusContent, so
        /// subscribers can see the same state twice.
        /// </summary>
        protected void InvokeOnRecording(Object sender, RecordingState recordingState)
        {
            if (RecordingEvent != null)
            {
                RecordingEvent(recordingState);
            }
        }

        protected void InvokeOnService(Object sender, Service service)
        {
            if (ServiceEvent != null)
            {
                ServiceEvent(service);
            }
        }

        protected void InvokeOnStatusControlLock(Object sender, StatusControlLock statusControlLockEvent)
        {
            if (StatusControlLockEvent != null)
            {
                StatusControlLockEvent(statusControlLockEvent);
            }
        }

        protected void InvokeOnStatusControlPriority(Object sender, StatusControlPriority statusControlPriorityEvent)
        {
            if (StatusControlPriorityEvent != null)
            {
                StatusControlPriorityEvent(statusControlPriorityEvent);
            }
        }

        protected void InvokeOnMotionDetectionInfo(Object sender, MotionDetectionInfos motionDetectionInfo)
        {
            if (MotionDetectionInfoEvent != null)
            {
                MotionDetectionInfoEvent(motionDetectionInfo);
            }
        }

        /// <summary>
        /// No case in the receive switch calls this helper. MultipleFramesEvent fires only when
        /// other code invokes it.
        /// </summary>
        protected void InvokeOnMultipleFrames(Object sender, List<MediaFrame> multipleFrames)
        {
            if (MultipleFramesEvent != null)
            {
                MultipleFramesEvent(multipleFrames);
            }            
        }


        #endregion Notification Handling

        #region TCP Communication

        /// <summary>
        /// While disposed it returns Error.Unknown with a null ReturnValue. Otherwise
        /// Object2GObject builds the message from the name and parameters, and the reply-waiting
        /// path is taken.
        /// </summary>
        private MethodResult<GObject> Request(string name, params Object[] param)
        {
            if (IsDisposed || disposing)
            {
                var result = new MethodResult<GObject>(Error.Unknown);
                result.ReturnValue = null;
                return result;
            }

            GObject req = GObject.Object2GObject(name, param);

            return Request(req);
        }

        /// <summary>
        /// While disposed it returns SRPC_CONNECTION_TIMEOUT, a different code from the
        /// Error.Unknown returned by Request(string). Callers checking for a specific code must
        /// allow for both.
        /// </summary>
        private MethodResult<GObject> Fire(string name, params Object[] param)
        {
            if (IsDisposed || disposing)
            {
                var result = new MethodResult<GObject>(new Error(ErrorCode.SRPC_CONNECTION_TIMEOUT));
                result.ReturnValue = null;
                return result;
            }

            GObject req = GObject.Object2GObject(name, param);

            return Fire(req);
        }

        /// <summary>
        /// Repeats the disposed check so hand-built messages passed straight to Fire are also held
        /// back, here with Error.Unknown.
        /// </summary>
        private MethodResult<GObject> Fire(GObject req)
        {
            if (IsDisposed || disposing)
            {
                var result = new MethodResult<GObject>(Error.Unknown);
                return result;
            }
            // Sends with fireAndForget set to true, using the Timeout value as it is at this
            // moment.
            return TrySend(req, true, Timeout);
        }

        private MethodResult<GObject> Request(GObject req)
        {
            if (IsDisposed || disposing)
            {
                var result = new MethodResult<GObject>(Error.Unknown);
                return result;
            }

            // Sends with fireAndForget set to false, so the result can carry the camera's reply in
            // ReturnValue.
            return TrySend(req, false, Timeout);
        }

        /// <summary>
        /// Wraps the layer's SendREQ and creates a new VmsTimeout for each call from the timeout
        /// argument. The third SendREQ argument is always false. Any exception, including a null
        /// layer before Init, becomes Error.Unknown and is logged only when debug logging is
        /// enabled. Otherwise the layer's result is returned as is.
        /// </summary>
        private MethodResult<GObject> TrySend(GObject obj, bool fireAndForget, int timeout)
        {
            MethodResult<GObject> result = null;

            try
            {
                result = _srpcLayer.SendREQ(obj, fireAndForget, false, new VmsTimeout(timeout));             
            }
            catch (Exception e)
            {
                if (Log.IsDebugEnabled())
                {
                    Log.Debug("TrySend", string.Format("Unahndled {0}: {1}", e.GetType().Name, e.Message));
                }
                result = new MethodResult<GObject>(Error.Unknown);
            }
            return result;
        }
        #endregion TCP Communication
    }
}
