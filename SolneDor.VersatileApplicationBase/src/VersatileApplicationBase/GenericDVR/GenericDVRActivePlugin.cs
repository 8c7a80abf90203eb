/*
 * Hosts one DVR plugin behind a request dispatcher. Init listens on Port and sends the server's
 * service ID and a set of request names to SrpcCallBack, which turns each incoming GObject into a
 * typed request and runs the matching handler under a lock. A GenericInit request must come before
 * the others: it loads the plugin whose UUID equals SelectedPlugin, maps plugin channels to video
 * sources, configures and initializes the plugin, and caches the server entity tree that the
 * per-source handlers search. Frames, log text and errors from the plugin go back through its
 * events as requests over the one connection stored in Srpcd.Protocol. A one-minute timer and a
 * network disconnect both report to the owner through OnConnectionClosed.
 */
namespace SolneDor.VersatileApplicationBase.GenericDVR
{
    using System;
    using System.IO;
    using System.Net;
    using System.Reflection;
    using System.Threading;
    using System.Xml.Serialization;
    using SolneDor.Base;
    using SolneDor.BusinessLogic;
    using SolneDor.BusinessLogic.HeavyweightEntities;
    using SolneDor.DataAccess;
    using SolneDor.DVRPluginAPI;
    using SolneDor.DVRPluginBase;
    using System.Collections.Generic;

    /// <summary>
    /// One instance serves one video server entity on one port and holds at most one accepted
    /// connection and one plugin instance at a time. The owner sets SelectedPlugin,
    /// VideoServerEntityID, Port and InstallationID before calling Init. After that, the instance
    /// is driven by incoming requests, plugin events and connection state changes.
    /// </summary>
    public class GenericDVRActivePlugin : IDisposable
    {
        /// <summary>
        /// GetCurrentMethod runs inside the static initializer, so DeclaringType is this class and
        /// log entries are tagged with it.
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The plugin to use
        /// </summary>
        internal Guid SelectedPlugin = Guid.Empty;

        /// <summary>
        /// The DVRModule ID
        /// </summary>
        internal long VideoServerEntityID = -1;

        /// <summary>
        /// The DVRModule
        /// </summary>
        internal VideoServerEntity VideoServerEntity;

        /// <summary>
        /// The plugin
        /// </summary>
        internal DVRPlugin Plugin;

        /// <summary>
        /// The port
        /// </summary>
        internal int Port = -1;

        /// <summary>
        /// The installation ID
        /// </summary>
        internal Guid InstallationID = Guid.Empty;

        /// <summary>
        /// Maps a zero-based plugin channel number to a camera entity ID. Filled in
        /// OnGenericInitRequest by counting only camera children, in child order. Frame and channel
        /// error events use it to translate plugin channels, and events for channels not in the map
        /// are dropped.
        /// </summary>
        internal Dictionary<int, long> VideoSourceChannelMap = new Dictionary<int, long>();

        /// <summary>
        /// Taken by SrpcCallBack around every handler, so only one request runs against the plugin
        /// at a time. Frame, log and error events from the plugin do not take this lock.
        /// </summary>
        private object _srpcDeviceLock = new object();
        /// <summary>
        /// Serializes OnSrpcConnectionStateChanged, so the check and the assignment of
        /// Srpcd.Protocol for a new connection cannot interleave with another state change.
        /// </summary>
        private object _srpConnectLock = new object();

        /// <summary>
        /// srpcd
        /// </summary>
        internal SrpcDispatcher Srpcd = new SrpcDispatcher();

        /// <summary>
        /// Disposed
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Invoked with this instance when the network connection drops (after Dispose) or when the
        /// check timer finds no connection after a minute. The owner decides what to do with the
        /// instance, since the timer path does not dispose it.
        /// </summary>
        public Action<GenericDVRActivePlugin> OnConnectionClosed;

        /// <summary>
        /// Fires once, one minute after Init, because its callback stops and disposes it on the
        /// first tick. Dispose also stops it if it is still alive.
        /// </summary>
        public Timer NoConnectionCheckTimer;

        /// <summary>
        /// DVRCodecTypToCodecType
        /// </summary>
        /// <param name="codec">The codec<see cref="DVRCodec"/></param>
        /// <returns>The <see cref="VideoCodec"/></returns>
        private static VideoCodec DVRCodecTypToCodecType(DVRCodec codec)
        {
            // The plugin's codec enum is translated to the host's VideoCodec. JPEG becomes MJPEG,
            // and PCM maps to Unknown, as does any codec not listed here.
            switch (codec)
            {
                case DVRCodec.PCM:
                    return VideoCodec.Unknown;

                case DVRCodec.H264:
                    return VideoCodec.H264;

                case DVRCodec.MxPEG:
                    return VideoCodec.MxPEG;

                case DVRCodec.JPEG:
                    return VideoCodec.MJPEG;

                case DVRCodec.RAW_YUV420P:
                    return VideoCodec.RawYuv420p;

                case DVRCodec.RAW_YUV422P:
                    return VideoCodec.RawYuv422p;

                // Unlisted codecs fall back to Unknown instead of throwing, so a new plugin codec
                // still produces a frame request, only with an Unknown codec value.
                default:
                    return VideoCodec.Unknown;
            }
        }

        /// <summary>
        /// DVRFrameTypeToFrameType
        /// </summary>
        /// <param name="framerType">The framerType<see cref="DVRFrameType"/></param>
        /// <returns>The <see cref="FrameType"/></returns>
        private static FrameType DVRFrameTypeToFrameType(DVRFrameType framerType)
        {
            // Each of the I, P and B frame types and Metadata has a direct counterpart. Any other
            // value becomes FrameType.Unknown, and the result is cast to int before it is put into
            // a frame request.
            switch (framerType)
            {
                case DVRFrameType.I:
                    return FrameType.I_Frame;

                case DVRFrameType.P:
                    return FrameType.P_Frame;

                case DVRFrameType.B:
                    return FrameType.B_Frame;

                case DVRFrameType.Metadata:
                    return FrameType.Metadata;

                default:
                    return FrameType.Unknown;
            }
        }

        /// <summary>
        /// Init the plugin
        /// </summary>
        /// <returns>The Error</returns>
        public Error Init()
        {
            // Stays Unknown if an exception is thrown before StartListen returns, so a setup
            // failure reports Unknown instead of OK.
            var ret = Error.Unknown;
            try
            {
                // The timer is created without a due time and armed on the next line. Its callback
                // runs on a thread pool thread, independent of the dispatcher.
                NoConnectionCheckTimer = new Timer(CheckIfNoConnectionWasEstablished);
                // The first callback comes after 60000 ms. The 60000 ms period is never reached,
                // because the callback disposes the timer on its first run. The timer is armed
                // before listening starts, so it also runs when StartListen fails.
                NoConnectionCheckTimer.Change(60 * 1000, 60 * 1000); //kill it after one minute without connection

                Srpcd.Init();
                // The handler is subscribed before listening starts, so a connection that arrives
                // right after StartListen still gets stored in Srpcd.Protocol.
                Srpcd.ConnectionStateChangedEvent += OnSrpcConnectionStateChanged;
                // The dispatcher listens on all local addresses at Port. Handlers are registered
                // only when this returns OK, and its error is what Init returns.
                ret = Srpcd.StartListen(IPAddress.Any, Port);
                if (ret == Error.OK)
                {
                    // Requests addressed by this server's entity ID and requests identified by any
                    // of the names below all go to SrpcCallBack. That method then chooses the
                    // handler from the type of the decoded request object.
                    Srpcd.RegisterServiceID(VideoServerEntityID, SrpcCallBack);
                    Srpcd.RegisterRequestName("GenericInit", SrpcCallBack);
                    Srpcd.RegisterRequestName("GenericStartLiveStreaming", SrpcCallBack);
                    Srpcd.RegisterRequestName("GenericStopLiveStreaming", SrpcCallBack);
                    Srpcd.RegisterRequestName("GenericShutdown", SrpcCallBack);
                    Srpcd.RegisterRequestName("GenericPing", SrpcCallBack);

                    Srpcd.RegisterRequestName("GenericGetDeviceDefinition", SrpcCallBack);
                    Srpcd.RegisterRequestName("GenericGetVideoSourceDefinition", SrpcCallBack);
                    Srpcd.RegisterRequestName("GenericStartArchiveStreaming", SrpcCallBack);
                    Srpcd.RegisterRequestName("GenericStopArchiveStreaming", SrpcCallBack);
                    Srpcd.RegisterRequestName("GenericReadNearestFrame", SrpcCallBack);
                    Srpcd.RegisterRequestName("GenericReadNextFrame", SrpcCallBack);
                    Srpcd.RegisterRequestName("GenericReadPreviousFrame", SrpcCallBack);
                    Srpcd.RegisterRequestName("GenericGetRecordingInfos", SrpcCallBack);
                    Srpcd.RegisterRequestName("GenericReadPreviousFrame", SrpcCallBack);
                    Srpcd.RegisterRequestName("GenericReadNearestFrame", SrpcCallBack);
                    Srpcd.RegisterRequestName("GenericReadNextFrame", SrpcCallBack);

                    Srpcd.RegisterRequestName("GenericSendContinuousCommand", SrpcCallBack);
                    Srpcd.RegisterRequestName("GenericAddPresetPosition", SrpcCallBack);
                    Srpcd.RegisterRequestName("GenericSetPresetPosition", SrpcCallBack);
                    Srpcd.RegisterRequestName("GenericRemovePresetPosition", SrpcCallBack);
                    
                    Srpcd.RegisterRequestName("GenericGetInputStates", SrpcCallBack);
                    Srpcd.RegisterRequestName("GenericSetOutputState", SrpcCallBack);
                }
            }
            catch (Exception e)
            {
                Log.Info(nameof(Init), "Exception: " + e);
            }

            return ret;
        }

        /// <summary>
        /// Timer callback. It turns the instance into a one-shot check for whether any client
        /// connected within the first minute.
        /// </summary>
        public void CheckIfNoConnectionWasEstablished(object state)
        {
            try
            {
                // The timer is stopped and disposed before the check, so this callback does not
                // run a second time. The field is cleared so that Dispose later skips the timer.
                NoConnectionCheckTimer.Change(Timeout.Infinite, Timeout.Infinite); //stop the check timer
                NoConnectionCheckTimer.Dispose(); //Dispose timer
                NoConnectionCheckTimer = null;
                Log.Info(nameof(CheckIfNoConnectionWasEstablished), "Check if there was no connection to this Plugin");
                if (Srpcd != null)
                {
                    // A null Protocol means OnSrpcConnectionStateChanged never accepted a
                    // connection. Only then is the owner told to drop the instance. An instance
                    // that has a connection is left alone.
                    if (Srpcd.Protocol == null)
                    {
                        Log.Info(nameof(CheckIfNoConnectionWasEstablished), "Dispose unused plugin");
                        if (OnConnectionClosed != null)
                        {
                            // The owner is notified but the instance is not disposed here.
                            // Disposing is up to the OnConnectionClosed handler.
                            OnConnectionClosed.Invoke(this);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Info(nameof(CheckIfNoConnectionWasEstablished), "Exception: " + e);
            }
        }

        /// <summary>
        /// The Dispose
        /// </summary>
        public void Dispose()
        {
            //Check if Dispose was already called
            if (_disposed)
            {
                // Repeated calls do nothing. OnSrpcConnectionStateChanged calls Dispose and the
                // owner may call it again after OnConnectionClosed.
                return;
            }

            Log.Info(nameof(Dispose), "Dispose Plugin");
            try
            {
                // The timer may already be null if its one-shot callback has run.
                if (NoConnectionCheckTimer != null)
                {
                    NoConnectionCheckTimer.Change(Timeout.Infinite, Timeout.Infinite); //stop the check timer
                    NoConnectionCheckTimer.Dispose(); //Dispose timer
                    NoConnectionCheckTimer = null;
                }

                if (Srpcd != null)
                {
                    // The handler is unsubscribed before the dispatcher is disposed, so tearing
                    // down the connection cannot call OnSrpcConnectionStateChanged again.
                    Srpcd.ConnectionStateChangedEvent -= OnSrpcConnectionStateChanged;
                    Srpcd.Dispose();

                    // The accepted connection is disposed separately from the dispatcher and then
                    // cleared. Later null-conditional sends in SendError and OnChannelError then
                    // skip sending.
                    if (Srpcd.Protocol != null)
                    {
                        ((IDisposable)Srpcd.Protocol).Dispose();
                        Srpcd.Protocol = null;
                    }
                }
            }
            catch (Exception e)
            {
                Log.Info(nameof(Dispose), "Exception: " + e);
            }

            // Runs outside the try block, so the plugin is shut down even when disposing the
            // dispatcher or the connection threw.
            DeletePlugin();

            // The flag is set only after teardown. Frame events arriving during Dispose pass the
            // _disposed check and depend on the Srpcd checks inside the frame handlers.
            _disposed = true;
        }

        /// <summary>
        /// Shuts down the current plugin and detaches this instance from its events. It returns the
        /// plugin's Shutdown result, or OK when there is no plugin, so a repeated call after a
        /// successful delete is harmless.
        /// </summary>
        public DVRError DeletePlugin()
        {
            Log.Info(nameof(DeletePlugin), "Delete Plugin with Port: " + Port);

            DVRError err = DVRError.UNKNOWN;
            try
            {
                if (Plugin == null)
                {
                    return DVRError.OK;
                }

                // A failed Shutdown is only logged. The event handlers below are removed either
                // way, so a plugin that did not shut down cleanly no longer reaches this instance.
                err = Plugin.Shutdown();

                if (err != DVRError.OK)
                {
                    Log.Info("OnConnectionStateChanged", "Shutdown failed with error: " + err);
                }

                Plugin.OnLiveFrameEvent -= OnLiveFrame;
                Plugin.OnArchiveFrameEvent -= OnArchiveFrame;
                Plugin.LogEvent -= OnLog;
                Plugin.ErrorEvent -= OnError;
                Plugin.ChannelErrorEvent -= OnChannelError;
            }
            catch (Exception e)
            {
                Log.Info(nameof(DeletePlugin), "Exception: " + e);
                // On an exception Plugin is not cleared. The returned value is UNKNOWN if Shutdown
                // itself threw, or Shutdown's result if unsubscribing threw.
                return err;
            }

            // Plugin is cleared only after a clean pass, which makes the handlers' null checks
            // report that a GenericInit request is needed again.
            Plugin = null;
            return err;
        }

        /// <summary>
        /// OnSrpcConnectionStateChanged
        /// </summary>
        /// <param name="communicationProtocol">The communicationProtocol<see cref="ICommunicationProtocol"/></param>
        /// <param name="state">The state<see cref="ConnectionState"/></param>
        public void OnSrpcConnectionStateChanged(ICommunicationProtocol communicationProtocol, ConnectionState state)
        {
            // Connection events may come from dispatcher threads. The lock keeps the Protocol
            // check and assignment for a new connection atomic, and the _disposed check stops any
            // event from acting on a torn-down instance.
            lock (_srpConnectLock)
            {
                if (_disposed)
                {
                    return;
                }

                try
                {
                    // A dropped network connection ends the whole instance: Dispose shuts the
                    // plugin down and the owner is then told through OnConnectionClosed.
                    if (state == ConnectionState.NetworkDisconnected)
                    {
                        //Close channel and close plugin
                        Log.Info("OnConnectionStateChanged", "NetworkDisconnected");
                        Log.Info("OnConnectionStateChanged", "Connection closed from: IP: " + communicationProtocol.RemoteHost + " Port: " + communicationProtocol.RemotePort);
                        Dispose();
                        if (OnConnectionClosed != null)
                        {
                            OnConnectionClosed.Invoke(this);
                        }
                    }

                    if (state == ConnectionState.NetworkConnection)
                    {
                        //Open channel
                        Log.Info("OnConnectionStateChanged", "Connection opened from: IP: " + communicationProtocol.RemoteHost + " Port: " + communicationProtocol.RemotePort);
                        // Only one client connection is kept per instance. A second connection is
                        // disposed right away and the first one stays in Srpcd.Protocol.
                        if (Srpcd.Protocol != null)
                        {
                            Log.Info("OnSRPCConnectionStateChanged", "There is already an open connection for this plugin. Please disconnect first.");
                            ((IDisposable)communicationProtocol).Dispose();
                            return;
                        }

                        // From here on, all frames and error notifications are sent over this
                        // connection.
                        Srpcd.Protocol = communicationProtocol;
                    }

                    return;
                }
                catch (Exception e)
                {
                    Log.Info("OnSRPCConnectionStateChanged", "Exception:" + e);
                    return;
                }
            }
        }

        /// <summary>
        /// SrpcCallBack
        /// </summary>
        /// <param name="go">The go<see cref="GObject"/></param>
        /// <param name="sid">The sid<see cref="long"/></param>
        /// <returns>The <see cref="MethodResult{GObject}"/></returns>
        public MethodResult<GObject> SrpcCallBack(GObject go, long sid)
        {
            // This is returned when the decoded request matches none of the cases below, so an
            // unknown request type receives ObjectNotFound.
            var res = new MethodResult<GObject>(new Error(ErrorCode.ObjectNotFound));
            try
            {
                // The raw GObject is decoded into a typed request. The switch below chooses the
                // handler from the runtime type of that object, not from the request name that was
                // registered.
                SrpcRequestObject srpcGobject = SrpcObjectFactory.CreateRequestFromGObject(go);
            
                // Every handler runs under this lock, so an init, shutdown or streaming command
                // cannot run at the same time as another request against the same Plugin field.
                lock (_srpcDeviceLock)
                {
                    switch (srpcGobject)
                    {
                        case GenericDVRInitReq request:
                        {
                            return OnGenericInitRequest(request);
                        }

                        case GenericDVRStartLiveStreamingReq request:
                        {
                            return OnStartLiveStreamingRequest(request);
                        }

                        case GenericDVRStopLiveStreamingReq request:
                        {
                            return OnGenericStopLiveStreamingRequest(request);
                        }

                        case GenericDVRGetDeviceDefinitionReq request:
                        {
                            return OnGetDeviceDefinitionRequest(request);
                        }

                        case GenericDVRGetRecordingInfosReq request:
                        {
                            return OnGetRecordingInfosRequest(request);
                        }

                        case GenericDVRGetVideoSourceDefinitionReq request:
                        {
                            return OnGetVideoSourceDefinitionRequest(request);
                        }

                        case GenericDVRStartArchiveStreamingReq request:
                        {
                            return OnStartArchiveStreamingRequest(request);
                        }

                        case GenericDVRStopArchiveStreamingReq request:
                        {
                            return OnStopArchiveStreamingRequest(request);
                        }

                        case GenericDVRReadPreviousFrameReq request:
                        {
                            return OnReadPreviousFrameRequest(request);
                        }

                        case GenericDVRReadNearestFrameReq request:
                        {
                            return OnReadNearestFrameRequest(request);
                        }

                        case GenericDVRReadNextFrameReq request:
                        {
                            return OnReadNextFrameRequest(request);
                        }
                        
                        case GenericDVRSendContinuousCommandReq request:
                        {
                            return OnSendContinuousCommandReq(request);
                        }
                         
                        case GenericDVRAddPresetPositionReq request:
                        {
                            return OnAddPresetPositionReq(request);
                        }

                        case GenericDVRSetPresetPositionReq request:
                        {
                            return OnSetPresetPositionReq(request);
                        }

                        case GenericDVRRemovePresetPositionReq request:
                        {
                            return OnRemovePresetPositionReq(request);
                        }

                        case GenericDVRGetInputStatesReq request:
                        {
                            return OnGetInputStatesReq(request);
                        }

                        case GenericDVRSetOutputStateReq request:
                        {
                            return OnSetOutputStateReq(request);
                        }
                        case GenericDVRShutdownReq request:
                        {
                            return OnGenericShutdownRequest(request);
                        }

                        case GenericDVRPingReq request:
                        {
                            return OnGenericPingRequest(request);
                        }
                    }
                }

                return res;
            }
            catch(Exception e)
            {
                Log.Info("SRPCCallBack", "Exception: " + e);
                // Exceptions from decoding or from handlers without their own try block (the
                // init-independent live streaming handlers and ping) are answered with
                // Error.Unknown.
                return new MethodResult<GObject>(Error.Unknown);
            }    
        }

        /// <summary>
        /// Sets one output of the device through the plugin. OutputNumber and IOState from the
        /// request are passed on unchanged, and no lookup of a video source is involved.
        /// </summary>
        private MethodResult<GObject> OnSetOutputStateReq(GenericDVRSetOutputStateReq request)
        {
            try
            {
                Log.Info(nameof(OnSetOutputStateReq), "OnSetOutputStateReq for " + request.VideoServerEntityID);

                if (Plugin == null)
                {
                    Log.Info(nameof(OnSetOutputStateReq), "Plugin is null. Call Init first. Source ID is: " + request.VideoServerEntityID);
                    return new MethodResult<GObject>(new Error(ErrorCode.AmViNoFittingPortFound));
                }

                // A plugin error is translated through DVRErrorToError. For example,
                // INVALID_PARAMETER is answered with AmViBadRequest.
                DVRError err = Plugin.SetOutputState(request.OutputNumber, request.IOState);
                if (err != DVRError.OK)
                {
                    Log.Info(nameof(OnSetOutputStateReq), "Error setting output state");
                    return new MethodResult<GObject>(DVRErrorToError(err));
                }

                return new MethodResult<GObject>(new Error(ErrorCode.Ok));
            }
            catch (Exception e)
            {
                Log.Info("OnGetOutputStateReq", "Exception: " + e);
                return new MethodResult<GObject>(new Error(ErrorCode.AmViNoFittingPortFound));
            }
        }

        private MethodResult<GObject> OnGetInputStatesReq(GenericDVRGetInputStatesReq request)
        {
            try
            {
                Log.Info(nameof(OnGetInputStatesReq), "OnGetInputStatesReq for " + request.VideoServerEntityID);

                if (Plugin == null)
                {
                    Log.Info(nameof(OnGetInputStatesReq), "Plugin is null. Call Init first. Source ID is: " + request.VideoServerEntityID);
                    return new MethodResult<GObject>(new Error(ErrorCode.AmViNoFittingPortFound));
                }

                // When the plugin reports OK but returns a null array, the call is still treated
                // as a failure. DVRErrorToError then maps OK through its default case, so the
                // client receives AmViNoFittingPortFound.
                DVRError err = Plugin.GetInputStates(out int[] states);
                if (err != DVRError.OK || states == null)
                {
                    Log.Info(nameof(OnGetInputStatesReq), "Error getting Input state");
                    return new MethodResult<GObject>(DVRErrorToError(err));
                }

                // The state array is wrapped in a response object and returned as the result
                // GObject, together with an Ok error.
                var srpcObject = new GenericDVRGetInputStatesRsp( states);
                return new MethodResult<GObject>(new Error(ErrorCode.Ok), srpcObject.ToGObject());
            }
            catch (Exception e)
            {
                Log.Info(nameof(OnGetInputStatesReq), "Exception: " + e);
                return new MethodResult<GObject>(new Error(ErrorCode.AmViNoFittingPortFound));
            }
        }

        private MethodResult<GObject> OnRemovePresetPositionReq(GenericDVRRemovePresetPositionReq request)
        {
            try
            {
                Log.Info(nameof(OnRemovePresetPositionReq), "OnRemovePresetPositionReq for " + request.VideoSourceEntityID);
                // The source is looked up in the cached server tree from init. An unknown ID gives
                // AmViNoFittingNetworkSlotFound, and that check runs before the Plugin null check.
                // If no init has succeeded, VideoServerEntity is null, the lookup throws and the
                // catch answers AmViNoFittingPortFound.
                VideoSourceEntity videoSource = GetVideoSourceEntity(request.VideoSourceEntityID);
                if (videoSource == null)
                {
                    Log.Info(nameof(OnRemovePresetPositionReq), "Called with a wrong VideoSourceID. RequestID was: " + request.VideoSourceEntityID);
                    return new MethodResult<GObject>(new Error(ErrorCode.AmViNoFittingNetworkSlotFound));
                }

                if (Plugin == null)
                {
                    Log.Info(nameof(OnRemovePresetPositionReq), "Plugin is null. Call Init first. Server ID is: " + request.VideoSourceEntityID);
                    return new MethodResult<GObject>(new Error(ErrorCode.AmViNoFittingPortFound));
                }

                // The plugin is addressed by ServerEntryNr minus one. A source with entry number 1
                // is plugin channel 0, and entry 4 is channel 3. The same offset is used by every
                // per-source handler in this class.
                DVRError err = Plugin.RemovePresetPosition(videoSource.ServerEntryNr - 1, request.PresetName);

                if (err != DVRError.OK)
                {
                    return new MethodResult<GObject>(DVRErrorToError(err));
                }

                return new MethodResult<GObject>(new Error(ErrorCode.Ok));
            }
            catch (Exception e)
            {
                Log.Info(nameof(OnRemovePresetPositionReq), "Exception: " + e);
                return new MethodResult<GObject>(new Error(ErrorCode.AmViNoFittingPortFound));
            }
        }

        private MethodResult<GObject> OnSetPresetPositionReq(GenericDVRSetPresetPositionReq request)
        {
            try
            {
                Log.Info(nameof(OnSetPresetPositionReq), "OnSetPresetPositionReq for " + request.VideoSourceEntityID);
                VideoSourceEntity videoSource = GetVideoSourceEntity(request.VideoSourceEntityID);
                if (videoSource == null)
                {
                    Log.Info(nameof(OnSetPresetPositionReq), "Called with a wrong VideoSourceID. RequestID was: " + request.VideoSourceEntityID);
                    return new MethodResult<GObject>(new Error(ErrorCode.AmViNoFittingNetworkSlotFound));
                }

                if (Plugin == null)
                {
                    Log.Info(nameof(OnSetPresetPositionReq), "Plugin is null. Call Init first. Server ID is: " + request.VideoSourceEntityID);
                    return new MethodResult<GObject>(new Error(ErrorCode.AmViNoFittingPortFound));
                }

                // Moves the camera to a named preset through the plugin's GoToPreset. Adding and
                // removing presets follow the same lookup, check and offset sequence.
                DVRError err = Plugin.GoToPreset(videoSource.ServerEntryNr - 1, request.PresetName);

                if (err != DVRError.OK)
                {
                    return new MethodResult<GObject>(DVRErrorToError(err));
                }

                return new MethodResult<GObject>(new Error(ErrorCode.Ok));
            }
            catch (Exception e)
            {
                Log.Info(nameof(OnSetPresetPositionReq), "Exception: " + e);
                return new MethodResult<GObject>(new Error(ErrorCode.AmViNoFittingPortFound));
            }
        }

        private MethodResult<GObject> OnAddPresetPositionReq(GenericDVRAddPresetPositionReq request)
        {
            try
            {
                Log.Info(nameof(OnAddPresetPositionReq), "OnAddPresetPositionReq for " + request.VideoSourceEntityID);
                VideoSourceEntity videoSource = GetVideoSourceEntity(request.VideoSourceEntityID);
                if (videoSource == null)
                {
                    Log.Info(nameof(OnAddPresetPositionReq), "Called with a wrong VideoSourceID. RequestID was: " + request.VideoSourceEntityID);
                    return new MethodResult<GObject>(new Error(ErrorCode.AmViNoFittingNetworkSlotFound));
                }

                if (Plugin == null)
                {
                    Log.Info(nameof(OnAddPresetPositionReq), "Plugin is null. Call Init first. Server ID is: " + request.VideoSourceEntityID);
                    return new MethodResult<GObject>(new Error(ErrorCode.AmViNoFittingPortFound));
                }

                DVRError err = Plugin.AddPresetPosition(videoSource.ServerEntryNr - 1, request.PresetName);

                if (err != DVRError.OK)
                {
                    return new MethodResult<GObject>(DVRErrorToError(err));
                }

                return new MethodResult<GObject>(new Error(ErrorCode.Ok));
            }
            catch (Exception e)
            {
                Log.Info(nameof(OnAddPresetPositionReq), "Exception: " + e);
                return new MethodResult<GObject>(new Error(ErrorCode.AmViNoFittingPortFound));
            }
        }

        private MethodResult<GObject> OnSendContinuousCommandReq(GenericDVRSendContinuousCommandReq request)
        {
            try
            {
                Log.Info(nameof(OnSendContinuousCommandReq), "OnSendContinuousCommandReq for " + request.VideoSourceEntityID + " Pan: " + request.Pan);
                VideoSourceEntity videoSource = GetVideoSourceEntity(request.VideoSourceEntityID);
                if (videoSource == null)
                {
                    Log.Info(nameof(OnSendContinuousCommandReq), "Called with a wrong VideoSourceID. RequestID was: " + request.VideoSourceEntityID);
                    return new MethodResult<GObject>(new Error(ErrorCode.AmViNoFittingNetworkSlotFound));
                }

                if (Plugin == null)
                {
                    Log.Info(nameof(OnSendContinuousCommandReq), "Plugin is null. Call Init first. Server ID is: " + request.VideoSourceEntityID);
                    return new MethodResult<GObject>(new Error(ErrorCode.AmViNoFittingPortFound));
                }

                // Pan, tilt and zoom are each divided by 1000 before they reach the plugin, so a
                // request value of 1000 arrives as 1 and a value of -500 arrives as a thousandth
                // of that. The channel uses the same ServerEntryNr minus one offset.
                DVRError err = Plugin.SendContinuousPTZ(videoSource.ServerEntryNr - 1, request.Pan / 1000, request.Tilt / 1000, request.Zoom / 1000);

                if (err != DVRError.OK)
                {
                    return new MethodResult<GObject>(DVRErrorToError(err));
                }

                return new MethodResult<GObject>(Error.OK);
            }
            catch (Exception e)
            {
                Log.Info(nameof(OnSendContinuousCommandReq), "Exception: " + e);
                return new MethodResult<GObject>(new Error(ErrorCode.AmViNoFittingPortFound));
            }
        }

        /// <summary>
        /// Answers a keep-alive without touching the plugin, so it succeeds before init and after
        /// shutdown. It has no try block, so any exception is answered by SrpcCallBack with
        /// Error.Unknown.
        /// </summary>
        private MethodResult<GObject> OnGenericPingRequest(GenericDVRPingReq request)
        {
            Log.Debug("SRPCCallBack", "GenericDVRPingReq for " + request.VideoServerEntityID);

            var rsp = new GenericDVRPingRsp();
            // The response object goes through SrpcResult, and that result's Err and GObj become
            // the method result.
            SrpcResult rsp2 = new SrpcResult(rsp.ToGObject());

            return new MethodResult<GObject>(rsp2.Err, rsp2.GObj);
        }

        private MethodResult<GObject> OnGenericShutdownRequest(GenericDVRShutdownReq request)
        {
            try
            {
                Log.Info(nameof(OnGenericShutdownRequest), "GenericDVRShutdownReq for " + request.VideoServerEntityID);
                // A shutdown is only accepted for the server this instance was set up with. For
                // any other ID the request is refused without touching the plugin.
                if (VideoServerEntityID == request.VideoServerEntityID)
                {
                    if (Plugin == null)
                    {
                        Log.Info(nameof(OnGenericShutdownRequest), "Plugin was not created before. Do not send GenericDVRShutdownReq before GenericDVRInitReq");
                        return new MethodResult<GObject>(Error.Unknown);
                    }

                    // The plugin is shut down and detached, but the instance, its dispatcher and
                    // its connection stay alive, so a new GenericInit request can create the
                    // plugin again.
                    var err = DeletePlugin();

                    // The channel map is cleared whatever DeletePlugin returned, so frame events
                    // that still arrive find no video source and are dropped.
                    VideoSourceChannelMap.Clear();

                    if (err == DVRError.OK)
                    {
                        return new MethodResult<GObject>(Error.OK);
                    }

                    Log.Info(nameof(OnGenericShutdownRequest), "Delete Plugin failed: " + err);
                    return new MethodResult<GObject>(DVRErrorToError(err));
                }

                Log.Info(
                    nameof(OnGenericShutdownRequest),
                    "GenericDVRShutdownReq called with a wrong VideoServerID. Plugin Server ID is: " + VideoServerEntityID + " RequestID was: " +
                    request.VideoServerEntityID);
                return new MethodResult<GObject>(new Error(ErrorCode.AmViNoFittingNetworkSlotFound));
            }
            catch (Exception e)
            {
                Log.Info("", "Exception in OnGenericShutdownRequest: " + e);
                return new MethodResult<GObject>(new Error(ErrorCode.AmViNoFittingPortFound));
            }
        }

        /// <summary>
        /// Stops live video for one source. The source is resolved through the installation's
        /// entity agent rather than the cached tree, so it needs a valid InstallationID but not a
        /// completed GenericInit request for the lookup.
        /// </summary>
        private MethodResult<GObject> OnGenericStopLiveStreamingRequest(GenericDVRStopLiveStreamingReq request)
        {
            long videoSourceEntityID = request.VideoSourceEntityID;

            //Get connected channel
            MethodResult<VideoSourceEntity> videoSourceEntityResult = InstallationManager
                .GetInstance().GetInstallation(InstallationID).EntityAgent
                .GetHeavyweightEntityByID<VideoSourceEntity>(videoSourceEntityID);

            // A lookup result other than OK is reported as an unknown device with
            // AmViNoFittingNetworkSlotFound. The plugin is checked only after the source is found.
            if (videoSourceEntityResult.Result == Error.OK)
            {
                if (Plugin == null)
                {
                    Log.Info("SRPCCallBack", "Plugin was not created before. Please send a GenericDVRInitReq before stop or start a channel.");
                    return new MethodResult<GObject>(Error.Unknown);
                }

                // The same ServerEntryNr minus one channel offset as the other per-source
                // handlers. Entry 2 stops plugin channel 1.
                var err = Plugin.StopLiveStreaming(videoSourceEntityResult.ReturnValue.ServerEntryNr - 1);
                if (err == DVRError.OK)
                {
                    return new MethodResult<GObject>(Error.OK);
                }

                Log.Info("GenericDVRStopLiveStreamingReq", "Failed stop Live Streaming: " + err);
                return new MethodResult<GObject>(DVRErrorToError(err));
            }

            Log.Info("GenericDVRStartLiveStreamingReq", "Device unknown");
            return new MethodResult<GObject>(new Error(ErrorCode.AmViNoFittingNetworkSlotFound));
        }

        /// <summary>
        /// Starts live video for one source, resolved the same way as in the stop handler. Once it
        /// succeeds, frames for that channel come back through OnLiveFrame.
        /// </summary>
        private MethodResult<GObject> OnStartLiveStreamingRequest(GenericDVRStartLiveStreamingReq request)
        {
            long videoSourceEntityID = request.VideoSourceEntityID;
            Log.Info("SRPCCallBack", "GenericDVRStartLiveStreamingReq for " + request.VideoSourceEntityID);

            //Get connected channel
            MethodResult<VideoSourceEntity> videoSourceEntityResult = InstallationManager
                .GetInstance().GetInstallation(InstallationID).EntityAgent
                .GetHeavyweightEntityByID<VideoSourceEntity>(videoSourceEntityID);

            if (videoSourceEntityResult.Result == Error.OK)
            {
                if (Plugin == null)
                {
                    Log.Info("SRPCCallBack", "Plugin was not created before. Please send a GenericDVRInitReq before start a channel.");
                    return new MethodResult<GObject>(Error.Unknown);
                }

                // A failure is mapped through DVRErrorToError. CONNECTION_FAILD, for example, is
                // answered with AmViNoMediaServerAvailable.
                var err = Plugin.StartLiveStreaming(videoSourceEntityResult.ReturnValue.ServerEntryNr - 1);
                if (err == DVRError.OK)
                {
                    return new MethodResult<GObject>(Error.OK);
                }

                Log.Info("GenericDVRStartLiveStreamingReq", "Failed start Live Streaming: " + err);
                return new MethodResult<GObject>(DVRErrorToError(err));
            }

            Log.Info("GenericDVRStartLiveStreamingReq", "Device unknown");
            return new MethodResult<GObject>(new Error(ErrorCode.AmViNoFittingNetworkSlotFound));
        }

        /// <summary>
        /// Builds the plugin, the channel map and the cached server tree. Every other handler
        /// except ping depends on this having succeeded.
        /// </summary>
        private MethodResult<GObject> OnGenericInitRequest(GenericDVRInitReq request)
        {
            Log.Info("SRPCCallBack", "GenericDVRInitReq for " + request.VideoServerEntityID);

            try
            {
                if (SelectedPlugin == Guid.Empty)
                {
                    Log.Info("SRPCCallBack", "SelectedPlugin ID is null. Please set a Plugin type in module config");
                    return new MethodResult<GObject>(Error.Unknown);
                }

                // Plugins are loaded from a DVRPlugins folder next to the entry assembly, so the
                // location depends on the executable that hosts this code, not on the working
                // directory.
                string pluginFolder = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "DVRPlugins");
                //Create DVRPlugin
                foreach (DVRPluginInfo pluginInfo in new DVRPluginLoader().LoadPlugins(pluginFolder))
                {
                    // Guid.Parse throws when a loaded plugin's UUID is not a valid GUID. The
                    // exception ends the whole init through the catch below with Error.Unknown.
                    if (Guid.Parse(pluginInfo.DVRPlugin.PluginUUID) == SelectedPlugin)
                    {
                        // A second init without a shutdown in between tears down the old plugin
                        // first, so only one plugin instance ever delivers events here.
                        if (Plugin != null)
                        {
                            Log.Info("SRPCCallBack", " Got an new GenericDVRInitRequest before the last one was shutdown with GenericDVRShutdownReq. Shutting down hard.");
                            DeletePlugin();
                        }

                        Plugin = pluginInfo.CreateNewInstance();

                        // The five handlers are attached right after the plugin is created and
                        // removed again in DeletePlugin. The loop stops at the first matching
                        // plugin.
                        Plugin.OnLiveFrameEvent += OnLiveFrame;
                        Plugin.OnArchiveFrameEvent += OnArchiveFrame;
                        Plugin.LogEvent += OnLog;
                        Plugin.ErrorEvent += OnError;
                        Plugin.ChannelErrorEvent += OnChannelError;
                        break;
                    }
                }

                // Plugin is still null here when no loaded plugin matched SelectedPlugin and none
                // was created by an earlier init.
                if (Plugin == null)
                {
                    Log.Info("SRPCCallBack", "Can't find the plugin that was configured in the DVR module or create the plugin failed.");
                    return new MethodResult<GObject>(Error.Unknown);
                }

                //Get DVRModule
                var dvrModule = InstallationManager.GetInstance().GetInstallation(InstallationID).EntityAgent
                    .GetHeavyweightEntitiesAsTree(VideoServerEntityID, new List<int>(), 2);

                if (dvrModule.Result != Error.OK)
                {
                    Log.Info("SRPCCallBack", "Failed to get the VideoServer Entity as Tree: " + dvrModule.Result);
                    return new MethodResult<GObject>(Error.Unknown);
                }

                if (dvrModule.ReturnValue == null)
                {
                    Log.Info("SRPCCallBack", "Failed to get the VideoServer Entity as Tree. VideoServerEntity is null");
                    return new MethodResult<GObject>(Error.Unknown);
                }

                if (!(dvrModule.ReturnValue is VideoServerEntity videoServerEntity))
                {
                    Log.Info("SRPCCallBack", "Entity is not a VideoServer Entity");
                    return new MethodResult<GObject>(Error.Unknown);
                }

                if (videoServerEntity.Children.Count <= 0)
                {
                    Log.Info("SRPCCallBack", "The VideoServer has no children!");
                    return new MethodResult<GObject>(Error.Unknown);
                }

                //Create Video Channel Mapping
                int channelNr = 0;
                // The map is rebuilt from scratch on every init. Only children that are cameras or
                // camera subtypes get a number, counted from 0 in child order. For example,
                // children [camera 101, other 102, camera 103] give {0: 101, 1: 103}.
                VideoSourceChannelMap.Clear();
                foreach (HeavyweightEntity child in videoServerEntity.Children)
                {
                    //Only cam 
                    if (InstallationManager.GetInstance().GetInstallation(InstallationID).EntityAgent
                        .IsEqualOrSubtypeOf(EntityType.Camera, child.Type))
                    {
                        VideoSourceChannelMap.Add(channelNr, child.ID);
                        channelNr++;
                    }
                }

                //Configure Plugin
                if (videoServerEntity.UseAuthorization)
                {
                    Plugin.SetCredentials(videoServerEntity.User, videoServerEntity.Password);
                }

                // Host, port and the plugin-specific init string are always passed before
                // Plugin.Init, which needs them to connect.
                Plugin.SetExternalServiceParameters(videoServerEntity.HardwareHost, videoServerEntity.HardwarePort);

                Plugin.SetPluginSpecificInitializationString(videoServerEntity.PluginSpecificInitParameter);
                // A negative DVRModelType leaves the plugin's model unset. Zero or higher is
                // passed to SetDVRModel.
                if (videoServerEntity.DVRModelType >= 0)
                {
                    Log.Info("SRPCCallBack", "Set Plugin Model Type: " + videoServerEntity.DVRModelType);
                    Plugin.SetDVRModel(videoServerEntity.DVRModelType);
                }

                // Only a successful Init caches the server tree. On failure the plugin and channel
                // map stay in place, but VideoServerEntity keeps its earlier value, which is null
                // before any successful init.
                DVRError err = Plugin.Init();
                if (err == DVRError.OK)
                {
                    VideoServerEntity = videoServerEntity;
                    return new MethodResult<GObject>(Error.OK);
                }

                Log.Info("SRPCCallBack", "Plugin.Init() failed: " + err);
                return new MethodResult<GObject>(DVRErrorToError(err));
            }
            catch (Exception e)
            {
                Log.Info("GenericDVRInitReq", "Exception: " + e);
                return new MethodResult<GObject>(Error.Unknown);
            }
        }

        /// <summary>
        /// OnReadNextFrameRequest
        /// </summary>
        /// <param name="request">The request<see cref="GenericDVRReadNextFrameReq"/></param>
        private MethodResult<GObject> OnReadNextFrameRequest(GenericDVRReadNextFrameReq request)
        {
            try
            {
                Log.Info(
                    nameof(OnReadNextFrameRequest),
                    "OnReadNextFrameRequest for " + request.VideoSourceEntityID + " Timestamp: " + request.Timestamp + " " +
                    TimeConversion.DateTimeToStringWithMillisec(TimeConversion.LongToDateTime(request.Timestamp)));

                return new MethodResult<GObject>(new Error(ErrorCode.Ok));
            }
            catch (Exception e)
            {
                Log.Info(nameof(OnReadNextFrameRequest), "Exception: " + e);
                return new MethodResult<GObject>(new Error(ErrorCode.AmViNoFittingPortFound));
            }
        }

        /// <summary>
        /// OnReadNearestFrameRequest
        /// </summary>
        /// <param name="request">The request<see cref="GenericDVRReadNearestFrameReq"/></param>
        private MethodResult<GObject> OnReadNearestFrameRequest(GenericDVRReadNearestFrameReq request)
        {
            try
            {
                Log.Info(
                    nameof(OnReadNearestFrameRequest),
                    "OnReadNearestFrameRequest for " + request.VideoSourceEntityID + " Timestamp: " + request.Timestamp + " " +
                    TimeConversion.DateTimeToStringWithMillisec(TimeConversion.LongToDateTime(request.Timestamp)));

                return new MethodResult<GObject>(new Error(ErrorCode.Ok));
            }
            catch (Exception e)
            {
                Log.Info(nameof(OnReadNearestFrameRequest), "Exception: " + e);
                return new MethodResult<GObject>(new Error(ErrorCode.AmViNoFittingPortFound));
            }
        }

        /// <summary>
        /// OnReadPreviousFrameRequest
        /// </summary>
        /// <param name="request">The request<see cref="GenericDVRReadPreviousFrameReq"/></param>
        private MethodResult<GObject> OnReadPreviousFrameRequest(GenericDVRReadPreviousFrameReq request)
        {
            try
            {
                Log.Info(
                    nameof(OnReadPreviousFrameRequest),
                    "OnReadPreviousFrameRequest for " + request.VideoSourceEntityID + " Timestamp: " + request.Timestamp + " " +
                    TimeConversion.DateTimeToStringWithMillisec(TimeConversion.LongToDateTime(request.Timestamp)));

                return new MethodResult<GObject>(new Error(ErrorCode.Ok));
            }
            catch (Exception e)
            {
                Log.Info(nameof(OnReadPreviousFrameRequest), "Exception: " + e);
                return new MethodResult<GObject>(new Error(ErrorCode.AmViNoFittingPortFound));
            }
        }

        /// <summary>
        /// OnStopArchiveStreamingRequest
        /// </summary>
        /// <param name="request">The request<see cref="GenericDVRStopArchiveStreamingReq"/></param>
        /// <returns>The <see cref="MethodResult"/></returns>
        private MethodResult<GObject> OnStopArchiveStreamingRequest(GenericDVRStopArchiveStreamingReq request)
        {
            try
            {
                Log.Info(
                    nameof(OnStopArchiveStreamingRequest),
                    "StopArchiveStreamingRequest for " + request.VideoSourceEntityID + " SessionID: " + request.SessionID);

                //Get connected channel
                VideoSourceEntity videoSource = GetVideoSourceEntity(request.VideoSourceEntityID);
                if (videoSource == null)
                {
                    Log.Info(nameof(OnStopArchiveStreamingRequest), "Called with a wrong VideoSourceID. RequestID was: " + request.VideoSourceEntityID);
                    return new MethodResult<GObject>(new Error(ErrorCode.AmViNoFittingNetworkSlotFound));
                }

                if (Plugin == null)
                {
                    Log.Info(nameof(OnStopArchiveStreamingRequest), "Plugin is null. Call Init first. Server ID is: " + request.VideoSourceEntityID);
                    return new MethodResult<GObject>(new Error(ErrorCode.AmViNoFittingPortFound));
                }

                DVRError err = Plugin.StopArchiveStreaming(videoSource.ServerEntryNr - 1, request.SessionID);

                if (err != DVRError.OK)
                {
                    return new MethodResult<GObject>(DVRErrorToError(err));
                }

                return new MethodResult<GObject>(Error.OK);
            }
            catch (Exception e)
            {
                Log.Info(nameof(OnGetRecordingInfosRequest), "Exception: " + e);
                return new MethodResult<GObject>(new Error(ErrorCode.AmViNoFittingPortFound));
            }
        }

        /// <summary>
        /// OnStartArchiveStreamingRequest
        /// </summary>
        /// <param name="request">The request<see cref="GenericDVRStartArchiveStreamingReq"/></param>
        /// <returns>The <see cref="MethodResult"/></returns>
        private MethodResult<GObject> OnStartArchiveStreamingRequest(GenericDVRStartArchiveStreamingReq request)
        {
            try
            {
                Log.Info(nameof(OnStartArchiveStreamingRequest),
                    "StartArchiveStreamingRequest for " + request.VideoSourceEntityID + " SessionID: " + request.SessionID + " Timestamp: " + request.Timestamp + " " +
                    TimeConversion.DateTimeToStringWithMillisec(TimeConversion.LongToDateTime(request.Timestamp)) + " Speed: " + request.Speed);

                //Get connected channel      
                VideoSourceEntity videoSource = GetVideoSourceEntity(request.VideoSourceEntityID);
                if (videoSource == null)
                {
                    Log.Info(nameof(OnStartArchiveStreamingRequest), "Called with a wrong VideoSourceID. RequestID was: " + request.VideoSourceEntityID);
                    return new MethodResult<GObject>(new Error(ErrorCode.AmViNoFittingNetworkSlotFound));
                }

                if (Plugin == null)
                {
                    Log.Info(nameof(OnStartArchiveStreamingRequest), "Plugin is null. Call Init first. Server ID is: " + request.VideoSourceEntityID);
                    return new MethodResult<GObject>(new Error(ErrorCode.AmViNoFittingPortFound));
                }

                // Starts playback for one source at the request's timestamp and speed, tagged with
                // the session ID. The last argument is passed as null. Archive frames then arrive
                // through OnArchiveFrame carrying that session ID.
                DVRError err = Plugin.StartArchiveStreaming(videoSource.ServerEntryNr - 1, request.SessionID, request.Speed, request.Timestamp, null);
                if (err != DVRError.OK)
                {
                    return new MethodResult<GObject>(DVRErrorToError(err));
                }

                return new MethodResult<GObject>(Error.OK);
            }
            catch (Exception e)
            {
                Log.Info(nameof(OnStartArchiveStreamingRequest), "Exception: " + e);
                return new MethodResult<GObject>(new Error(ErrorCode.AmViNoFittingPortFound));
            }
        }

        /// <summary>
        /// OnGetRecordingInfosRequest
        /// </summary>
        /// <param name="request">The request<see cref="GenericDVRGetRecordingInfosReq"/></param>
        /// <returns>The <see cref="MethodResult"/></returns>
        private MethodResult<GObject> OnGetRecordingInfosRequest(GenericDVRGetRecordingInfosReq request)
        {
            try
            {
                Log.Info(
                    nameof(OnGetRecordingInfosRequest),
                    "GetRecordingInfosRequest for " + request.VideoSourceEntityID + " From: " + request.From + " " +
                    TimeConversion.LongToDateTime(request.From) + " To: " + request.To + " " + TimeConversion.LongToDateTime(request.To));

                //Get connected channel
                VideoSourceEntity videoSource = GetVideoSourceEntity(request.VideoSourceEntityID);
                if (videoSource == null)
                {
                    Log.Info(nameof(OnGetRecordingInfosRequest), "Called with a wrong VideoSourceID. RequestID was: " + request.VideoSourceEntityID);
                    return new MethodResult<GObject>(new Error(ErrorCode.AmViNoFittingNetworkSlotFound));
                }

                if (Plugin == null)
                {
                    Log.Info(nameof(OnGetRecordingInfosRequest), "Plugin is null. Call Init first. Server ID is: " + request.VideoSourceEntityID);
                    return new MethodResult<GObject>(new Error(ErrorCode.AmViNoFittingPortFound));
                }

                // The plugin returns the recorded ranges between From and To for the channel. A
                // failure, or OK with a null list, is mapped through DVRErrorToError.
                var err = Plugin.GetRecordingInfo(videoSource.ServerEntryNr - 1, request.From, request.To, out List<DVRRange> ranges);
                if ((err != DVRError.OK) || (ranges == null))
                {
                    Log.Info(nameof(OnGetRecordingInfosRequest), "Failed to get ranges from plugin.");
                    return new MethodResult<GObject>(DVRErrorToError(err));
                }

                // The ranges are packed into a flat byte array before being put in the response.
                // An empty range list gives a zero-length blob, not a failure.
                byte[] blob = RangeToDMBlob(ranges);
                if (blob == null)
                {
                    Log.Info(nameof(OnGetRecordingInfosRequest), "Failed to convert ranges to BinaryBlob");
                    return new MethodResult<GObject>(new Error(ErrorCode.AmViNoFittingPortFound));
                }

                var srpcObject = new GenericDVRGetRecordingInfosRsp(blob);
                return new MethodResult<GObject>(Error.OK, srpcObject.ToGObject());
            }
            catch (Exception e)
            {
                Log.Info(nameof(OnGetRecordingInfosRequest), "Exception: " + e);
                return new MethodResult<GObject>(new Error(ErrorCode.AmViNoFittingPortFound));
            }
        }

        /// <summary>
        /// RangeToDMBlob
        /// </summary>
        /// <param name="ranges">The ranges<see cref="List{DVRRange}"/></param>
        /// <returns>The <see cref="byte[]"/></returns>
        private byte[] RangeToDMBlob(List<DVRRange> ranges)
        {
            // Each range takes exactly 13 bytes: an 8-byte start, a 4-byte length and a 1-byte
            // type. Two ranges, for example, need a 26-byte array.
            var res = new byte[ranges.Count * 13];
            var index = 0;

            foreach (DVRRange range in ranges)
            {
                // Length is Stop minus Start, cast to int. A range from 1000 to 1500 is written as
                // start 1000 and length 500.
                var length = (int)(range.Stop - range.Start);
                // The index is passed by reference to each Put call and the fields are written in
                // the order start, length, type, matching the 13 bytes reserved per range.
                ByteArraySerializer.PutInt8(ref res, ref index, range.Start);
                ByteArraySerializer.PutInt4(ref res, ref index, length);
                ByteArraySerializer.PutByte(ref res, ref index, (byte)range.Type);
            }

            if ((res == null) || ((res.Length % 13) != 0))
            {
                Log.Info(nameof(RangeToDMBlob), "Converting failed.");
                return null;
            }

            return res;
        }

        /// <summary>
        /// Performs a lookup for the given entity ID amongst the current video server entity's children.
        /// </summary>
        /// <param name="videoSourceEntityID">The video source entity's ID to look up.</param>
        /// <returns>The matching video source entity or <c>null</c>, if there is none for the given ID.</returns>
        /// <remarks>Instead of fetching the whole hierarchy every time we need to look for one of its children, we implement a simple lookup function here.</remarks>
        private VideoSourceEntity GetVideoSourceEntity(long videoSourceEntityID)
        {
            // Only direct children that are VideoSourceEntity instances are considered. The first
            // one with a matching ID wins, and null means no match.
            VideoSourceEntity videoSource = null;

            // VideoServerEntity is null until a GenericInit request succeeds. The loop then
            // throws, and each calling handler turns that into AmViNoFittingPortFound in its
            // catch.
            foreach (HeavyweightEntity child in VideoServerEntity.Children)
            {
                if (child is VideoSourceEntity videoSourceEntity && videoSourceEntity.ID == videoSourceEntityID)
                {
                    videoSource = videoSourceEntity;

                    break;
                }
            }

            return videoSource;
        }

        /// <summary>
        /// OnGetVideoSourceDefinitionRequest
        /// </summary>
        /// <param name="request">The request<see cref="GenericDVRGetVideoSourceDefinitionReq"/></param>
        /// <returns>The <see cref="MethodResult"/></returns>
        private MethodResult<GObject> OnGetVideoSourceDefinitionRequest(GenericDVRGetVideoSourceDefinitionReq request)
        {
            try
            {
                Log.Info("SRPCCallBack", "GenericDVRGetVideoSourceDefinitionReq for " + request.VideoServerEntityID);
                // Like shutdown, the definition is only given for the server this instance was set
                // up with.
                if (VideoServerEntityID != request.VideoServerEntityID)
                {
                    Log.Info(
                        "GenericDVRGetVideoSourceDefinitionReq",
                        "Called with a wrong VideoServerID. Plugin Server ID is: " + VideoServerEntityID + " RequestID was: " +
                        request.VideoServerEntityID);
                    return new MethodResult<GObject>(new Error(ErrorCode.AmViNoFittingNetworkSlotFound));
                }

                if (Plugin == null)
                {
                    Log.Info(nameof(OnGetVideoSourceDefinitionRequest), "Plugin is null. Call Init first. Server ID is: " + request.VideoServerEntityID);
                    return new MethodResult<GObject>(new Error(ErrorCode.AmViNoFittingPortFound));
                }

                var definitionGenerator = new DefinitionGenerator();
                // The generator asks the plugin for its camera capabilities and fills a
                // VideoCameraDefinition, which is serialized to XML below.
                definitionGenerator.GetVideoSourceDefinition(Plugin, out VideoCameraDefinition cameraDefinition);

                XmlSerializer xmlserializer = new XmlSerializer(typeof(VideoCameraDefinition));
                GenericDVRGetVideoSourceDefinitionRsp rsp;
                // The definition travels as an XML string inside the response. The writer is
                // disposed once the string has been taken.
                using (var stringWriter = new StringWriter())
                {
                    xmlserializer.Serialize(stringWriter, cameraDefinition);
                    rsp = new GenericDVRGetVideoSourceDefinitionRsp(stringWriter.ToString());
                }

                if (rsp.CameraDefinition == null)
                {
                    Log.Info("GenericDVRGetDeviceDefinitionReq", "Failed to serialize DevideDefinition " + request.VideoServerEntityID);
                    return new MethodResult<GObject>(new Error(ErrorCode.AmViNoFittingPortFound));
                }

                return new MethodResult<GObject>(rsp.ToGObject());
            }
            catch (Exception e)
            {
                Log.Info(nameof(OnGetVideoSourceDefinitionRequest), "Exception: " + e);
                return new MethodResult<GObject>(new Error(ErrorCode.AmViNoFittingPortFound));
            }
        }

        /// <summary>
        /// OnGetDeviceDefinitionRequest
        /// </summary>
        /// <param name="request">The request<see cref="GenericDVRGetDeviceDefinitionReq"/></param>
        /// <returns>The <see cref="MethodResult"/></returns>
        private MethodResult<GObject> OnGetDeviceDefinitionRequest(GenericDVRGetDeviceDefinitionReq request)
        {
            try
            {
                Log.Info("SRPCCallBack", "GenericDVRGetDeviceDefinitionReq for " + request.VideoServerEntityID);
                if (VideoServerEntityID != request.VideoServerEntityID)
                {
                    Log.Info(
                        "GenericDVRGetDeviceDefinitionReq",
                        "Called with a wrong VideoServerID. Plugin Server ID is: " + VideoServerEntityID + " RequestID was: " +
                        request.VideoServerEntityID);
                    return new MethodResult<GObject>(new Error(ErrorCode.AmViNoFittingNetworkSlotFound));
                }

                if (Plugin == null)
                {
                    Log.Info("GenericDVRGetDeviceDefinitionReq", "Plugin is null. Call Init first. Server ID is: " + request.VideoServerEntityID);
                    return new MethodResult<GObject>(new Error(ErrorCode.AmViNoFittingPortFound));
                }

                var definitionGenerator = new DefinitionGenerator();
                // Same flow as the video source definition, but for the whole device. The response
                // is additionally wrapped in SrpcResult so that its error and GObject become the
                // method result.
                definitionGenerator.GetDeviceDefinition(Plugin, out DeviceDefinition deviceDefinition);

                XmlSerializer xmlserializer = new XmlSerializer(typeof(DeviceDefinition));
                GenericDVRGetDeviceDefinitionRsp rsp;
                using (var stringWriter = new StringWriter())
                {
                    xmlserializer.Serialize(stringWriter, deviceDefinition);
                    rsp = new GenericDVRGetDeviceDefinitionRsp(stringWriter.ToString());
                }

                if (rsp.DeviceDefinition == null)
                {
                    Log.Info("GenericDVRGetDeviceDefinitionReq", "Failed to serialize DevideDefinition " + request.VideoServerEntityID);
                    return new MethodResult<GObject>(new Error(ErrorCode.AmViNoFittingPortFound));
                }

                var res = new SrpcResult(rsp.ToGObject());
                return new MethodResult<GObject>(res.Err, res.GObj);
            }
            catch (Exception e)
            {
                Log.Info(nameof(OnGetDeviceDefinitionRequest), "Exception: " + e);
                return new MethodResult<GObject>(new Error(ErrorCode.AmViNoFittingPortFound));
            }
        } 

        /// <summary>
        /// OnArchiveFrame
        /// </summary>
        /// <param name="channelNumber">The channelNumber<see cref="int"/></param>
        /// <param name="sessionID">The sessionID<see cref="string"/></param>
        /// <param name="codec">The codec<see cref="DVRCodec"/></param>
        /// <param name="framerType">The framerType<see cref="DVRFrameType"/></param>
        /// <param name="width">The width<see cref="int"/></param>
        /// <param name="height">The height<see cref="int"/></param>
        /// <param name="frameData">The frameData<see cref="byte[]"/></param>
        /// <param name="timestamp">The timestamp<see cref="long"/></param>
        /// <returns>The <see cref="DVRError"/></returns>
        private DVRError OnArchiveFrame(int channelNumber, string sessionID, DVRCodec codec, DVRFrameType framerType, int width, int height, byte[] frameData, long timestamp)
        {
            // Plugin event for a recorded frame. Once the instance is disposed, frames are dropped
            // but OK is still returned to the plugin.
            if (_disposed)
            {
                Log.Info("Info", "Skip sending Frame. Disposed");
                return DVRError.OK;
            }

            var archiveFrameReq = new GenericDVROnReceiveArchiveFrameReq();

            // TryGetValue writes the camera entity ID straight into the request's VideoSourceID
            // field. Frames for a channel missing from the map are ignored silently, and the
            // method still returns OK.
            if (VideoSourceChannelMap.TryGetValue(channelNumber, out archiveFrameReq.VideoSourceID))
            {
                archiveFrameReq.SessionID = sessionID;
                archiveFrameReq.FrameType = (int)DVRFrameTypeToFrameType(framerType);
                archiveFrameReq.Codec = (int)DVRCodecTypToCodecType(codec);
                archiveFrameReq.Width = width;
                archiveFrameReq.Height = height;
                archiveFrameReq.FrameData = frameData;
                archiveFrameReq.Timestamp = timestamp;

                try
                {
                    if (Srpcd == null)
                    {
                        Log.Info("Info", "Skip sending Frame. Disposed");
                        return DVRError.OK;
                    }

#pragma warning disable CS0618 // Typ oder Element ist veraltet
                    // The request is sent over the stored connection with a timeout of ten times
                    // VmsTimeout.Default. With no connection stored, Protocol is null and the call
                    // throws, which the catch below only logs.
                    var result = Srpcd.Protocol.SendREQ(archiveFrameReq.ToGObject(), true, VmsTimeout.Default * 10);
#pragma warning restore CS0618 // Typ oder Element ist veraltet

                    Log.Debug(nameof(OnArchiveFrame), "Timestamp: " + timestamp);

                    // A failed send means the client can no longer take frames. The client is
                    // notified with AmViNoFittingPortFound, then the plugin is torn down, and
                    // further frames stop reaching this handler because DeletePlugin removes it.
                    if (result.Result != Error.OK)
                    {
                        Log.Info("OnNewArchive", "SendREQ failed. Delete Plugin");

                        //Send Error
                        SendError(new Error(ErrorCode.AmViNoFittingPortFound));
                        if (Plugin != null)
                        {
                            DeletePlugin();
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Info(nameof(OnArchiveFrame), "Exception: " + e);
                }
            }

            // The plugin always receives OK, whether the frame was sent, dropped or failed, so a
            // delivery problem never shows up as a plugin error.
            return DVRError.OK;
        }

        /// <summary>
        /// OnLiveFrame
        /// </summary>
        /// <param name="channelNumber">The channelNumber<see cref="int"/></param>
        /// <param name="codec">The codec<see cref="DVRCodec"/></param>
        /// <param name="framerType">The framerType<see cref="DVRFrameType"/></param>
        /// <param name="width">The width<see cref="int"/></param>
        /// <param name="height">The height<see cref="int"/></param>
        /// <param name="frameData">The frameData<see cref="byte[]"/></param>
        /// <param name="timestamp">The timestamp<see cref="long"/></param>
        /// <returns>The <see cref="DVRError"/></returns>
        private DVRError OnLiveFrame(int channelNumber, DVRCodec codec, DVRFrameType framerType, int width, int height, byte[] frameData, long timestamp)
        {
            // Plugin event for a live frame. It follows the same path as OnArchiveFrame, without a
            // session ID.
            if (_disposed)
            {
                Log.Info("Info", "Skip sending Frame. Disposed");
                return DVRError.OK;
            }

            var newFrameReq = new GenericDVROnNewFrameReq();

            // Channels that are not in the map are dropped without a log entry, as are all
            // channels once a shutdown has cleared the map.
            if (VideoSourceChannelMap.TryGetValue(channelNumber, out newFrameReq.VideoSourceID))
            {
                newFrameReq.FrameType = (int)DVRFrameTypeToFrameType(framerType);
                newFrameReq.Codec = (int)DVRCodecTypToCodecType(codec);
                newFrameReq.Width = width;
                newFrameReq.Height = height;
                newFrameReq.FrameData = frameData;
                newFrameReq.Timestamp = timestamp;

                try
                {
                    if (Srpcd == null)
                    {
                        Log.Info("Info", "Skip sending Frame. Disposed");
                        return DVRError.OK;
                    }

#pragma warning disable CS0618 // Typ oder Element ist veraltet
                    // Sent the same way as archive frames, with ten times the default timeout. A
                    // null Protocol throws here and is only logged.
                    var result = Srpcd.Protocol.SendREQ(newFrameReq.ToGObject(), true, VmsTimeout.Default * 10);
#pragma warning restore CS0618 // Typ oder Element ist veraltet

                    // On a send failure the client is told with AmViNoFittingPortFound and the
                    // plugin is deleted, so live streaming ends for every channel, not only this
                    // one.
                    if (result.Result != Error.OK)
                    {
                        Log.Info("OnNewFrame", "SendREQ failed. Delete Plugin");

                        //Send Error
                        SendError(new Error(ErrorCode.AmViNoFittingPortFound));
                        if (Plugin != null)
                        {
                            DeletePlugin();
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Info("OnNewFrame", "Exception: " + e);
                }
            }

            return DVRError.OK;
        }

        /// <summary>
        /// OnLog
        /// </summary>
        /// <param name="text">The text<see cref="string"/></param>
        private void OnLog(string text)
        {
            // Plugin log text is written to this class's logger at Info level, with OnLog as the
            // source.
            Log.Info(nameof(OnLog), text);
        }

        /// <summary>
        /// SendError
        /// </summary>
        /// <param name="err">The err<see cref="Error"/></param>
        public void SendError(Error err)
        {
            try
            {
                Log.Info(nameof(SendError), "Sending Error: " + err);
                // The host error code is sent as an int in a GenericDVROnErrorReq, not tied to a
                // video source.
                var onErrorRequest = new GenericDVROnErrorReq { ErrorCode = (int)err.Code };

#pragma warning disable CS0618 // Typ oder Element ist veraltet
                // The null-conditional calls mean nothing is sent when the dispatcher or
                // connection is gone, for example after Dispose cleared Protocol.
                Srpcd?.Protocol?.SendREQ(onErrorRequest.ToGObject(), true, VmsTimeout.Default * 10);
#pragma warning restore CS0618 // Typ oder Element ist veraltet
            }
            catch (Exception e)
            {
                Log.Info(nameof(OnError), "Exception: " + e);
            }
        }

        private Error DVRErrorToError(DVRError error)
        {
            // INVALID_PARAMETER, INVALID_CHANNEL, CONNECTION_FAILD, NOT_IMPLEMENTED and
            // ACCESS_DENIED each have a specific host code. Every other value, including OK, falls
            // to AmViNoFittingPortFound.
            switch (error)
            {
                case DVRError.INVALID_PARAMETER:
                    return new Error(ErrorCode.AmViBadRequest);
                case DVRError.INVALID_CHANNEL:
                    return new Error(ErrorCode.AmViBadChannel);
                case DVRError.CONNECTION_FAILD:
                    return new Error(ErrorCode.AmViNoMediaServerAvailable);
                case DVRError.NOT_IMPLEMENTED:
                    return new Error(ErrorCode.AmViNotImplemented);
                case DVRError.ACCESS_DENIED:
                    return new Error(ErrorCode.ServerInvalidCredentials);
                default:
                    return new Error(ErrorCode.AmViNoFittingPortFound);
            }
        }

        /// <summary>
        /// OnError
        /// </summary>
        /// <param name="error">The error<see cref="DVRError"/></param>
        private void OnError(DVRError error)
        {
            // Plugin-wide errors are forwarded to the client as a GenericDVROnErrorReq, after the
            // same translation that request handlers use.
            SendError(DVRErrorToError(error));
        }

        private void OnChannelError(int channelID, DVRError error)
        {
            var onChannelErrorRequest = new GenericDVROnChannelErrorReq();

            // The plugin channel is translated to a camera entity ID through the map. Errors for
            // unmapped channels are not forwarded.
            if (VideoSourceChannelMap.TryGetValue(channelID, out onChannelErrorRequest.VideoSourceID))
            {
                // The same translation as DVRErrorToError, stored as an int code. ACCESS_DENIED
                // becomes ServerInvalidCredentials and anything unlisted becomes
                // AmViNoFittingPortFound.
                switch (error)
                {
                    case DVRError.INVALID_PARAMETER:
                        onChannelErrorRequest.ErrorCode = (int)ErrorCode.AmViBadRequest;
                        break;
                    case DVRError.INVALID_CHANNEL:
                        onChannelErrorRequest.ErrorCode = (int)ErrorCode.AmViBadChannel;
                        break;
                    case DVRError.CONNECTION_FAILD:
                        onChannelErrorRequest.ErrorCode = (int)ErrorCode.AmViNoMediaServerAvailable;
                        break;
                    case DVRError.NOT_IMPLEMENTED:
                        onChannelErrorRequest.ErrorCode = (int)ErrorCode.AmViNotImplemented;
                        break;
                    case DVRError.ACCESS_DENIED:
                        onChannelErrorRequest.ErrorCode = (int)ErrorCode.ServerInvalidCredentials;
                        break;
                    default:
                        onChannelErrorRequest.ErrorCode = (int)ErrorCode.AmViNoFittingPortFound;
                        break;
                }

                try
                {
#pragma warning disable CS0618 // Typ oder Element ist veraltet
                    // Sent only while a connection is stored. Send exceptions are logged and not
                    // passed back to the plugin.
                    Srpcd?.Protocol?.SendREQ(onChannelErrorRequest.ToGObject(), true, VmsTimeout.Default * 10);
#pragma warning restore CS0618 // Typ oder Element ist veraltet
                }
                catch (Exception e)
                {
                    Log.Info(nameof(OnError), "Exception: " + e);
                }
            }
        }
    }
}
