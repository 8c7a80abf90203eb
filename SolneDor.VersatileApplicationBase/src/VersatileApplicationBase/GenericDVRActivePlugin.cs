/*
 * Bridges one loaded DVR plugin to a single remote GenericDVR client over an SRPC listener. Init
 * opens the listener on Port and routes every registered request name, plus the
 * VideoServerEntityID service ID, into SRPCCallBack. SRPCCallBack parses each incoming GObject
 * into a typed request and hands it, under one lock, to a handler. Most handlers first check that
 * a GenericDVRInitReq has already created Plugin and cached VideoServerEntity, then call the
 * plugin with a zero-based channel. In the other direction, the plugin's frame, log and error
 * events become GenericDVR request objects pushed back over the one stored connection,
 * Srpcd.Protocol. SelectedPlugin, VideoServerEntityID, Port and InstallationID are read by Init
 * and the handlers, so they need their values before Init is called.
 */
using System.Net;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.DataAccess;
using SolneDor.DVRPluginAPI;
using SolneDor.DVRPluginBase;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

namespace SolneDor.VersatileApplicationBase
{
    /// <summary>
    /// Holds the state for one plugin server: the listener, at most one accepted client connection,
    /// at most one live plugin instance and the channel map built for it. Disposal is one-way: once
    /// Disposed is set, frame callbacks and connection events are ignored.
    /// </summary>
    public class GenericDVRActivePlugin : IDisposable
    {
        /// <summary>
        /// Die ausgew?hlte Plugin
        /// </summary>
        internal Guid SelectedPlugin = Guid.Empty;
        /// <summary>
        /// Die im Plugin ausgew?hlte VideoServer ID.
        /// </summary>
        internal long VideoServerEntityID = -1;

        /// <summary>
        /// Port auf dem das Plugin Server l?uft und auf eingehende Verbindungen wartet. 
        /// </summary>
        internal int Port = -1;

        /// <summary>
        /// Die Installation ID auf der das Plugin l?uft.
        /// </summary>
        internal Guid InstallationID = Guid.Empty;

        /// <summary>
        /// Das VideoServer Entity, das beim Init geladen wurde.
        /// </summary>
        internal VideoServerEntity VideoServerEntity;

        /// <summary>
        /// Die Plugin Instanz
        /// </summary>
        internal DVRPlugin Plugin;

        /// <summary>
        /// Mapt den PluginChannel auf die VideoSourceID. Muss berechnet werden da es diese nicht als fertig Privat-Entity Properie gibt.
        /// </summary>
        internal Dictionary<int, long> VideoSourceChannelMap = new Dictionary<int, long>();

        /// <summary>
        /// Marker ob bereits disposed wurde
        /// </summary>
        private bool Disposed;

        /// <summary>
        /// Lock object
        /// </summary>
        private object SRPCDeviceLock = new object();

        /// <summary>
        /// Lock object
        /// </summary>
        private object SRPConnectLock = new object();

        /// <summary>
        /// Owns the listening socket and the request routing. Its Protocol property holds the
        /// single accepted connection that plugin events are sent through; null there means no
        /// client is connected.
        /// </summary>
        internal SrpcDispatcher Srpcd = new SrpcDispatcher();


        /// <summary>
        /// One logger shared by all instances, named after the declaring type.
        /// </summary>
        static readonly Logger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Invoked with this instance in two cases: when the client disconnects, after Dispose has
        /// already run, and when the no-connection check finds that no client ever connected. This
        /// class does not unregister itself from any owner; that is left to the subscriber.
        /// </summary>
        public System.Action<GenericDVRActivePlugin> OnConnectionClosed;

        /// <summary>
        /// Timer to check if the GenericDVR module connects to the plugin.
        /// </summary>
        public System.Threading.Timer NoConnectionCheckTimer = null;

        /// <summary>
        /// Translates the plugin codec enum into the VMS codec enum before a frame is sent. Raw
        /// frames are reported as little-endian RGB565. DVRCodecNone and any value not listed both
        /// come out as VideoCodecUnknown.
        /// </summary>
        private static VideoCodec DVRCodecTypToCodecType(DVRCodec codec)
        {
            switch (codec)
            {
                case DVRCodec.DVRCodecNone:
                    return VideoCodec.VideoCodecUnknown;
                case DVRCodec.DVRCodecRaw:
                    return VideoCodec.VideoCodecRgb565le;
                case DVRCodec.DVRCodecH264:
                    return VideoCodec.VideoCodecH264;
                case DVRCodec.DVRCodecH265:
                    return VideoCodec.H265;
                case DVRCodec.DVRCodecMJPG:
                    return VideoCodec.VideoCodecMJpeg;
                case DVRCodec.DVRCodecMPEG4:
                    return VideoCodec.VideoCodecMpeg4;
                default:
                    return VideoCodec.VideoCodecUnknown;
            }
        }

        /// <summary>
        /// Maps plugin frame types one to one onto FrameType. Any unlisted value falls back to
        /// FrameTypeBase, the same result that DVRFrameTypeBase gives.
        /// </summary>
        private static FrameType DVRFrameTypeToFrameType(DVRFrameType framerType)
        {
            switch (framerType)
            {
                case DVRFrameType.DVRFrameTypeBase:
                    return FrameType.FrameTypeBase;
                case DVRFrameType.DVRFrameTypeIFrame:
                    return FrameType.FrameTypeIFrame;
                case DVRFrameType.DVRFrameTypePFrame:
                    return FrameType.FrameTypePFrame;
                case DVRFrameType.DVRFrameTypeBFrame:
                    return FrameType.FrameTypeBFrame;
                default:
                    return FrameType.FrameTypeBase;
            }
        }

        /// <summary>
        /// Starts the no-connection timer, then the SRPC listener, and registers the routes only
        /// after StartListen returns OK. It returns the StartListen result, or Error.Unknown if an
        /// exception is thrown before StartListen completes. When listening fails, the timer keeps
        /// running and no routes are registered.
        /// </summary>
        public Error Init()
        {
            Error err = Error.Unknown;
            try
            {
                // The timer is created without a due time and is armed by the next call, so the
                // first tick comes 60000 ms after Init.
                NoConnectionCheckTimer = new System.Threading.Timer(CheckIfNoConnectionWasEstablished);
                NoConnectionCheckTimer.Change(60000, 60000);

                Srpcd.Init();
                // The state change handler is attached before listening starts, so a client
                // accepted right after StartListen still reaches OnSRPCConnectionStateChanged.
                Srpcd.ConnectionStateChangedEvent += OnSRPCConnectionStateChanged;

                err = Srpcd.StartListen(IPAddress.Any, Port);
                if (err == Error.OK)
                {
                    // Every route, whether by service ID or by request name, goes to SRPCCallBack.
                    // That method picks the handler from the type of the parsed request, not from
                    // the name it arrived under.
                    Srpcd.RegisterServiceID(VideoServerEntityID, SRPCCallBack);
                    Srpcd.RegisterRequestName("GenericInit", SRPCCallBack);
                    Srpcd.RegisterRequestName("GenericStartLiveStreaming", SRPCCallBack);
                    Srpcd.RegisterRequestName("GenericStopLiveStreaming", SRPCCallBack);
                    Srpcd.RegisterRequestName("GenericShutdown", SRPCCallBack);
                    Srpcd.RegisterRequestName("GenericPing", SRPCCallBack);
                    Srpcd.RegisterRequestName("GenericGetDeviceDefinition", SRPCCallBack);
                    Srpcd.RegisterRequestName("GenericGetVideoSourceDefinition", SRPCCallBack);
                    Srpcd.RegisterRequestName("GenericStartArchiveStreaming", SRPCCallBack);
                    Srpcd.RegisterRequestName("GenericStopArchiveStreaming", SRPCCallBack);
                    Srpcd.RegisterRequestName("GenericReadNearestFrame", SRPCCallBack);
                    Srpcd.RegisterRequestName("GenericReadNextFrame", SRPCCallBack);
                    Srpcd.RegisterRequestName("GenericReadPreviousFrame", SRPCCallBack);
                    Srpcd.RegisterRequestName("GenericGetRecordingInfos", SRPCCallBack);
                    Srpcd.RegisterRequestName("GenericReadPreviousFrame", SRPCCallBack);
                    Srpcd.RegisterRequestName("GenericReadNearestFrame", SRPCCallBack);
                    Srpcd.RegisterRequestName("GenericReadNextFrame", SRPCCallBack);
                    Srpcd.RegisterRequestName("GenericSendContinuousCommand", SRPCCallBack);
                    Srpcd.RegisterRequestName("GenericAddPresetPosition", SRPCCallBack);
                    Srpcd.RegisterRequestName("GenericSetPresetPosition", SRPCCallBack);
                    Srpcd.RegisterRequestName("GenericRemovePresetPosition", SRPCCallBack);
                    Srpcd.RegisterRequestName("GenericGetInputStates", SRPCCallBack);
                    Srpcd.RegisterRequestName("GenericSetOutputState", SRPCCallBack);
                }
            }
            catch (Exception e)
            {
                Log.Info("Init", "Exception: " + e);
            }
            return err;
        }

        /// <summary>
        /// Timer callback that runs once. It stops and disposes the timer first, so later ticks
        /// cannot repeat the check. It then reports the instance through OnConnectionClosed if no
        /// client connection has been stored yet. It does not call Dispose itself.
        /// </summary>
        public void CheckIfNoConnectionWasEstablished(object state)
        {            
            try
            {
                NoConnectionCheckTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
                NoConnectionCheckTimer.Dispose();
                NoConnectionCheckTimer = null;
                Log.Info("CheckIfNoConnectionWasEstablished", "Check if there was no connection to this Plugin");
                //The object is still alive but there is no connection to the Plugin was established and the object is not new then dispose this object.
                if (this.Srpcd != null && this.Srpcd.Protocol == null)
                {                    
                    Log.Info("CheckIfNoConnectionWasEstablished", "Dispose unused plugin");
                    // With no subscriber, an unused instance is only logged and stays alive.
                    if (OnConnectionClosed != null)
                    {
                        OnConnectionClosed(this);
                    }                   
                }
            }
            catch (Exception e)
            {
                Log.Info("CheckIfNoConnectionWasEstablished", "Exception: " + e);
            }
        }

        /// <summary>
        /// Idempotent through Disposed: a second call returns at once. Cleanup runs in order:
        /// timer, then dispatcher, then the stored connection, then the plugin. An exception in the
        /// first three steps is logged and does not skip DeletePlugin.
        /// </summary>
        public void Dispose()
        {
            if (Disposed)
                return;
            Log.Info("Dispose", "Dispose Plugin");
            try
            {
                //Dispose the NoConnectionCheckTimer.
                if (NoConnectionCheckTimer != null)
                {
                    NoConnectionCheckTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
                    NoConnectionCheckTimer.Dispose();
                    NoConnectionCheckTimer = null;
                }

                if (this.Srpcd != null)
                {
                    // Unsubscribing before the dispatcher is disposed keeps a disconnect raised
                    // during teardown from re-entering OnSRPCConnectionStateChanged, which would
                    // otherwise pass its Disposed check, because Disposed is set only at the end.
                    Srpcd.ConnectionStateChangedEvent -= OnSRPCConnectionStateChanged;
                    Srpcd.Dispose();
                    // The stored connection is disposed and cleared after the dispatcher.
                    // SendError and OnChannelError test Srpcd.Protocol for null, so they stop
                    // sending once it is cleared.
                    if (Srpcd.Protocol != null)
                    {
                        Srpcd.Protocol.Dispose();
                        Srpcd.Protocol = null;
                    }                        
                }
            }
            catch (Exception e)
            {
                Log.Info("Dispose", "Exception: " + e);
            }

            // DeletePlugin runs outside the try, so the plugin is shut down even when dispatcher
            // cleanup threw. Disposed is set only after it returns.
            DeletePlugin();
            Disposed = true;
        }

        /// <summary>
        /// Shuts the plugin down and detaches this instance's handlers from its five events. With
        /// no plugin it returns OK. A failed Shutdown is logged, but the handlers are still
        /// detached, Plugin is still cleared and the Shutdown error is returned. If an exception is
        /// thrown, Plugin stays assigned and the last known error is returned, which is Unknown if
        /// Shutdown never returned.
        /// </summary>
        public DVRError DeletePlugin()
        {
            Log.Info("DeletePlugin", "Delete Plugin with Port: " + Port);
            var err = DVRError.Unknown;
            //Delete Plugin
            try
            {
                if (Plugin == null)
                {                    
                    return DVRError.OK;
                }

                // Shutdown is called while the handlers are still attached, so frames or errors
                // the plugin raises during shutdown still reach this object.
                err = this.Plugin.Shutdown();
                if (err != DVRError.OK)
                {
                    Log.Info("OnConnectionStateChanged", "Shutdown failed with error: " + err);
                }

                // Handlers are removed from the same instance they were added to in
                // OnGenericInitRequest, so a replaced or deleted plugin can no longer push frames
                // or errors through this object.
                this.Plugin.OnLiveFrameEvent -= OnLiveFrame;
                this.Plugin.OnArchiveFrameEvent -= OnArchiveFrame;
                this.Plugin.LogEvent -= OnLog;
                this.Plugin.ErrorEvent -= OnError;
                this.Plugin.ChannelErrorEvent -= OnChannelError;                
            }
            catch (Exception e)
            {
                Log.Info("DeletePlugin", "Exception: " + e);
                return err;
            }

            // Reached only when no exception occurred. From here on, the Plugin null checks in the
            // handlers turn requests away until a new GenericDVRInitReq.
            Plugin = null;

            return err;
        }

        /// <summary>
        /// Reaktion auf Ver- und getrennte Verbindung.
        /// </summary>
        /// <param name="communicationProtocol">Sender</param>
        /// <param name="state">Verbindungszustand</param>
        public void OnSRPCConnectionStateChanged(CommunicationProtocol communicationProtocol, ConnectionState state)
        {
            // Reacts to two states only; others are ignored, and events arriving after Dispose are
            // dropped. A network disconnect disposes this instance and then raises
            // OnConnectionClosed. An open connection is stored as Srpcd.Protocol when none is
            // stored yet; otherwise the new connection is disposed, so one instance serves one
            // client.
            lock(SRPConnectLock)
            {
                if (this.Disposed)
                    return;

                try
                {
                    //Verbindung geschlossen
                    if (state == ConnectionState.ConnectionStateNetworkDisconnected)
                    {
                        Log.Info("OnConnectionStateChanged", "NetworkDisconnected");
                        Log.Info("OnConnectionStateChanged", "Connection closed from: IP: " + communicationProtocol.RemoteHost + " Port: " + communicationProtocol.RemotePort);
                        // Dispose runs before OnConnectionClosed, so the subscriber receives an
                        // instance whose plugin, timer and dispatcher are already shut down.
                        Dispose();
                        if(OnConnectionClosed != null)
                        {
                            OnConnectionClosed(this);
                        }
                        
                    }

                    //Verbindung ge?ffnet
                    if (state == ConnectionState.ConnectionStateOpen)
                    {
                        Log.Info("OnConnectionStateChanged", "Connection opened from: IP: " + communicationProtocol.RemoteHost + " Port: " + communicationProtocol.RemotePort);
                        // For example, a second client connecting while the first is still open
                        // has its connection closed here, and the first client keeps
                        // Srpcd.Protocol.
                        if(Srpcd.Protocol != null)
                        {
                            Log.Info("OnSRPCConnectionStateChanged", "There is already an open connection for this plugin. Please disconnect first.");
                            communicationProtocol.Dispose();
                            return;
                                                        
                        }
                        else
                        {
                            //Save the communicationProtocol if there is none.
                            Srpcd.Protocol = communicationProtocol;
                        }
                        
                    }
                }
                catch (Exception e)
                {
                    Log.Info("OnSRPCConnectionStateChanged", "Exception:" + e);
                }
            }
        }

        /// <summary>
        /// Single entry point for every registered route. The type tests pick exactly one handler,
        /// whose result is returned unchanged. Because the tests run under SRPCDeviceLock, handlers
        /// never overlap, and that includes plugin loading during init. A request of any type not
        /// tested here gets SrpcmsgMethodNotSupported. The live streaming handlers have no catch of
        /// their own, so their exceptions end up in the catch below as Error.Unknown.
        /// </summary>
        public MethodResult<GObject> SRPCCallBack(GObject go, long sid)
        {
            // Default answer, returned only when none of the type tests below matches.
            MethodResult<GObject> Result = new MethodResult<GObject>(new Error(ErrorCode.SrpcmsgMethodNotSupported));
            try
            {
                // Parsing happens before the lock is taken, so a message that fails to parse
                // throws into the catch without holding up other requests.
                SrpcRequestObject rsp = SrpcRequestObject.CreateFromGObject(go);
                lock (SRPCDeviceLock)
                {
                    //----------------------
                    // Generic DVR
                    //----------------------
                    if (rsp is GenericDVRInitReq)
                    {
                        GenericDVRInitReq req = rsp as GenericDVRInitReq;
                        return OnGenericInitRequest(req);
                    }

                    if (rsp is GenericDVRStartLiveStreamingReq)
                    {
                        GenericDVRStartLiveStreamingReq req = rsp as GenericDVRStartLiveStreamingReq;
                        return OnStartLiveStreamingRequest(req);
                    }

                    if (rsp is GenericDVRStopLiveStreamingReq)
                    {
                        GenericDVRStopLiveStreamingReq req = rsp as GenericDVRStopLiveStreamingReq;
                        return OnGenericStopLiveStreamingRequest(req);
                    }

                    if (rsp is GenericDVRGetDeviceDefinitionReq)
                    {
                        GenericDVRGetDeviceDefinitionReq req = rsp as GenericDVRGetDeviceDefinitionReq;
                        return OnGetDeviceDefinitionRequest(req);
                    }

                    if (rsp is GenericDVRGetRecordingInfosReq)
                    {
                        GenericDVRGetRecordingInfosReq req = rsp as GenericDVRGetRecordingInfosReq;
                        return OnGetRecordingInfosRequest(req);
                    }

                    if (rsp is GenericDVRGetVideoSourceDefinitionReq)
                    {
                        GenericDVRGetVideoSourceDefinitionReq req = rsp as GenericDVRGetVideoSourceDefinitionReq;
                        return OnGetVideoSourceDefinitionRequest(req);
                    }

                    if (rsp is GenericDVRStartArchiveStreamingReq)
                    {
                        GenericDVRStartArchiveStreamingReq req = rsp as GenericDVRStartArchiveStreamingReq;
                        return OnStartArchiveStreamingRequest(req);
                    }

                    if (rsp is GenericDVRStopArchiveStreamingReq)
                    {
                        GenericDVRStopArchiveStreamingReq req = rsp as GenericDVRStopArchiveStreamingReq;
                        return OnStopArchiveStreamingRequest(req);
                    }

                    if (rsp is GenericDVRReadPreviousFrameReq)
                    {
                        GenericDVRReadPreviousFrameReq req = rsp as GenericDVRReadPreviousFrameReq;
                        return OnReadPreviousFrameRequest(req);
                    }

                    if (rsp is GenericDVRReadNearestFrameReq)
                    {
                        GenericDVRReadNearestFrameReq req = rsp as GenericDVRReadNearestFrameReq;
                        return OnReadNearestFrameRequest(req);
                    }

                    if (rsp is GenericDVRReadNextFrameReq)
                    {
                        GenericDVRReadNextFrameReq req = rsp as GenericDVRReadNextFrameReq;
                        return OnReadNextFrameRequest(req);
                    }
                    if (rsp is GenericDVRSendContinuousCommandReq)
                    {
                        GenericDVRSendContinuousCommandReq req = rsp as GenericDVRSendContinuousCommandReq;
                        return OnSendContinuousCommandReq(req);
                    }
                    if (rsp is GenericDVRAddPresetPositionReq)
                    {
                        GenericDVRAddPresetPositionReq req = rsp as GenericDVRAddPresetPositionReq;
                        return OnAddPresetPositionReq(req);
                    }
                    if (rsp is GenericDVRSetPresetPositionReq)
                    {
                        GenericDVRSetPresetPositionReq req = rsp as GenericDVRSetPresetPositionReq;
                        return OnSetPresetPositionReq(req);
                    }
                    if (rsp is GenericDVRRemovePresetPositionReq)
                    {
                        GenericDVRRemovePresetPositionReq req = rsp as GenericDVRRemovePresetPositionReq;
                        return OnRemovePresetPositionReq(req);
                    }
                    if (rsp is GenericDVRGetInputStatesReq)
                    {
                        GenericDVRGetInputStatesReq req = rsp as GenericDVRGetInputStatesReq;
                        return OnGetInputStatesReq(req);
                    }
                    if (rsp is GenericDVRSetOutputStateReq)
                    {
                        GenericDVRSetOutputStateReq req = rsp as GenericDVRSetOutputStateReq;
                        return OnSetOutputStateReq(req);
                    }
                    if (rsp is GenericDVRShutdownReq)
                    {
                        GenericDVRShutdownReq request = rsp as GenericDVRShutdownReq;
                        return OnGenericShutdownRequest(request);
                    }

                    if (rsp is GenericDVRPingReq)
                    {
                        GenericDVRPingReq request = rsp as GenericDVRPingReq;
                        return OnGenericPingRequest(request);
                    }
                }
                return Result;
            }
            catch (Exception e)
            {
                Log.Info("SRPCCallBack", "Exception: " + e);
                return new MethodResult<GObject>(Error.Unknown);
            }            
        }

        /// <summary>
        /// Sets one device output through the plugin. The output number and state are passed
        /// through unchanged; unlike the channel-based handlers, there is no entity lookup or ID
        /// check. A plugin error is mapped with DVRErrorToError.
        /// </summary>
        private MethodResult<GObject> OnSetOutputStateReq(GenericDVRSetOutputStateReq request)
        {
            try
            {
                Log.Info("OnSetOutputStateReq", "OnSetOutputStateReq for " + request.VideoServerEntityID);
                if (Plugin == null)
                {
                    Log.Info("OnSetOutputStateReq", "Plugin is null. Call Init first. Source ID is: " + request.VideoServerEntityID);
                    return new MethodResult<GObject>(new Error(ErrorCode.Unknown));
                }
                var res = Plugin.SetOutputState(request.OutputNumber, request.IOState);
                if (res != DVRError.OK)
                {
                    Log.Info("OnSetOutputStateReq", "Error setting output state");
                    return new MethodResult<GObject>(DVRErrorToError(res));
                }
                return new MethodResult<GObject>(new Error(Base.ErrorCode.OK));
            }
            catch (Exception e)
            {
                Log.Info("OnGetOutputStateReq", "Exception: " + e);
                return new MethodResult<GObject>(new Error(ErrorCode.Unknown));
            }
        }

        /// <summary>
        /// Reads all input states from the plugin and returns them as the payload of a
        /// GenericDVRGetInputStatesRsp.
        /// </summary>
        private MethodResult<GObject> OnGetInputStatesReq(GenericDVRGetInputStatesReq request)
        {
            try
            {
                Log.Info("OnGetInputStatesReq", "OnGetInputStatesReq for " + request.VideoServerEntityID);

                if (Plugin == null)
                {
                    Log.Info("OnGetInputStatesReq", "Plugin is null. Call Init first. Source ID is: " + request.VideoServerEntityID);
                    return new MethodResult<GObject>(new Error(ErrorCode.Unknown));
                }
                int[] states;
                var res = Plugin.GetInputStates(out states);
                // A call that reports OK but leaves states null also fails. DVRErrorToError then
                // sends that OK through its default case, so the client receives
                // ErrorCode.Unknown.
                if (res != DVRError.OK || states == null)
                {
                    Log.Info("OnGetInputStatesReq", "Error getting Input state");
                    return new MethodResult<GObject>(DVRErrorToError(res));
                }
                var rsp = new GenericDVRGetInputStatesRsp(states);

                return new MethodResult<GObject>(new Error(Base.ErrorCode.OK), rsp.ToGObject());
            }
            catch (Exception e)
            {
                Log.Info("OnGetInputStatesReq", "Exception: " + e);
                return new MethodResult<GObject>(new Error(ErrorCode.Unknown));
            }
        }

        /// <summary>
        /// Resolves the source through the cached server tree, then asks the plugin to remove the
        /// named preset on that source's channel. The source lookup runs before the plugin check,
        /// so an unknown source ID is answered with PluginServerNotFound.
        /// </summary>
        private MethodResult<GObject> OnRemovePresetPositionReq(GenericDVRRemovePresetPositionReq request)
        {
            try
            {
                Log.Info("OnRemovePresetPositionReq", "OnRemovePresetPositionReq for " + request.VideoSourceEntityID);
                var videoSourceEntity = GetVideoSourceEntity(request.VideoSourceEntityID);
                if (videoSourceEntity == null)
                {
                    Log.Info("OnRemovePresetPositionReq", "Called with a wrong VideoSourceID. RequestID was: " + request.VideoSourceEntityID);
                    return new MethodResult<GObject>(new Error(ErrorCode.PluginServerNotFound));
                }

                if (Plugin == null)
                {
                    Log.Info("OnRemovePresetPositionReq", "Plugin is null. Call Init first. Server ID is: " + request.VideoSourceEntityID);
                    return new MethodResult<GObject>(new Error(ErrorCode.Unknown));
                }

                // ServerEntryNr is one-based and plugin channels are zero-based, so an entry
                // number of 3 addresses plugin channel 2. Every handler that addresses a single
                // source uses the same conversion.
                var res = Plugin.RemovePresetPosition((int)videoSourceEntity.ServerEntryNr - 1, request.PresetName);
                if (res != DVRError.OK)
                {
                    return new MethodResult<GObject>(DVRErrorToError(res));
                }
                return new MethodResult<GObject>(new Error(Base.ErrorCode.OK));
            }
            catch (Exception e)
            {
                Log.Info("OnRemovePresetPositionReq", "Exception: " + e);
                return new MethodResult<GObject>(new Error(ErrorCode.Unknown));
            }
        }

        /// <summary>
        /// Moves the source to a named preset through GoToPreset. The lookup, the plugin check and
        /// the channel conversion follow the same order as in the remove handler.
        /// </summary>
        private MethodResult<GObject> OnSetPresetPositionReq(GenericDVRSetPresetPositionReq request)
        {
            try
            {
                Log.Info("OnSetPresetPositionReq", "OnSetPresetPositionReq for " + request.VideoSourceEntityID);
                var videoSourceEntity = GetVideoSourceEntity(request.VideoSourceEntityID);
                if (videoSourceEntity == null)
                {
                    Log.Info("OnSetPresetPositionReq", "Called with a wrong VideoSourceID. RequestID was: " + request.VideoSourceEntityID);
                    return new MethodResult<GObject>(new Error(ErrorCode.PluginServerNotFound));
                }

                if (Plugin == null)
                {
                    Log.Info("OnSetPresetPositionReq", "Plugin is null. Call Init first. Server ID is: " + request.VideoSourceEntityID);
                    return new MethodResult<GObject>(new Error(ErrorCode.Unknown));
                }

                var res = Plugin.GoToPreset((int)videoSourceEntity.ServerEntryNr - 1, request.PresetName);
                if (res != DVRError.OK)
                {
                    return new MethodResult<GObject>(DVRErrorToError(res));
                }
                return new MethodResult<GObject>(new Error(Base.ErrorCode.OK));
            }
            catch (Exception e)
            {
                Log.Info("OnSetPresetPositionReq", "Exception: " + e);
                return new MethodResult<GObject>(new Error(ErrorCode.Unknown));
            }
        }

        /// <summary>
        /// Asks the plugin to add a preset with the given name on the source's channel, with the
        /// same lookup and checks as the other preset handlers.
        /// </summary>
        private MethodResult<GObject> OnAddPresetPositionReq(GenericDVRAddPresetPositionReq request)
        {
            try
            {
                Log.Info("OnAddPresetPositionReq", "OnAddPresetPositionReq for " + request.VideoSourceEntityID);
                var videoSourceEntity = GetVideoSourceEntity(request.VideoSourceEntityID);
                if (videoSourceEntity == null)
                {
                    Log.Info("OnAddPresetPositionReq", "Called with a wrong VideoSourceID. RequestID was: " + request.VideoSourceEntityID);
                    return new MethodResult<GObject>(new Error(ErrorCode.PluginServerNotFound));
                }

                if (Plugin == null)
                {
                    Log.Info("OnAddPresetPositionReq", "Plugin is null. Call Init first. Server ID is: " + request.VideoSourceEntityID);
                    return new MethodResult<GObject>(new Error(ErrorCode.Unknown));
                }

                var res = Plugin.AddPresetPosition((int)videoSourceEntity.ServerEntryNr - 1, request.PresetName);
                if (res != DVRError.OK)
                {
                    return new MethodResult<GObject>(DVRErrorToError(res));
                }
                return new MethodResult<GObject>(new Error(Base.ErrorCode.OK));
            }
            catch (Exception e)
            {
                Log.Info("OnAddPresetPositionReq", "Exception: " + e);
                return new MethodResult<GObject>(new Error(ErrorCode.Unknown));
            }
        }

        /// <summary>
        /// Forwards a continuous pan, tilt and zoom move to the source's channel, after scaling
        /// each axis down by 1000.
        /// </summary>
        private MethodResult<GObject> OnSendContinuousCommandReq(GenericDVRSendContinuousCommandReq request)
        {
            try
            {
                Log.Info("OnSendContinuousCommandReq", "OnSendContinuousCommandReq for " + request.VideoSourceEntityID + " Pan: " + request.Pan);
                var videoSourceEntity = GetVideoSourceEntity(request.VideoSourceEntityID);
                if (videoSourceEntity == null)
                {
                    Log.Info("OnSendContinuousCommandReq", "Called with a wrong VideoSourceID. RequestID was: " + request.VideoSourceEntityID);
                    return new MethodResult<GObject>(new Error(ErrorCode.PluginServerNotFound));
                }

                if (Plugin == null)
                {
                    Log.Info("OnSendContinuousCommandReq", "Plugin is null. Call Init first. Server ID is: " + request.VideoSourceEntityID);
                    return new MethodResult<GObject>(new Error(ErrorCode.Unknown));
                }

                // Each value is cast to int before the division, so the division is an integer one
                // that truncates toward zero. For example, Pan 2500 becomes 2, Tilt -1500 becomes
                // -1, and any magnitude below 1000 becomes 0.
                var res = Plugin.SendContinuousPTZ((int)videoSourceEntity.ServerEntryNr - 1, (int)request.Pan / 1000, (int)request.Tilt / 1000, (int)request.Zoom / 1000);
                if (res != DVRError.OK)
                {
                    return new MethodResult<GObject>(DVRErrorToError(res));
                }
                return new MethodResult<GObject>(Error.OK);
            }
            catch (Exception e)
            {
                Log.Info("OnSendContinuousCommandReq", "Exception: " + e);
                return new MethodResult<GObject>(new Error(ErrorCode.Unknown));
            }
        }

        /// <summary>
        /// Answers every ping with a new GenericDVRPingRsp, without checking the server ID or
        /// whether a plugin exists. Both the error and the payload come from the SrpcResult built
        /// around the response.
        /// </summary>
        private MethodResult<GObject> OnGenericPingRequest(GenericDVRPingReq request)
        {
            Log.Debug("SRPCCallBack", "GenericDVRPingReq for " + request.VideoServerEntityID);
            GenericDVRPingRsp result = new GenericDVRPingRsp();
            SrpcResult SResult = new SrpcResult(result.ToGObject());
            return new MethodResult<GObject>(SResult.Err, SResult.GObj);
        }

        /// <summary>
        /// Shuts down and drops the plugin when the request names this server. The listener and the
        /// client connection stay open, so a later GenericDVRInitReq can create a new plugin on the
        /// same connection.
        /// </summary>
        private MethodResult<GObject> OnGenericShutdownRequest(GenericDVRShutdownReq request)
        {
            try
            {
                Log.Info("OnGenericShutdownRequest", "GenericDVRShutdownReq for " + request.VideoServerEntityID);
                if (this.VideoServerEntityID == request.VideoServerEntityID)
                {
                    if (Plugin == null)
                    {
                        Log.Info("OnGenericShutdownRequest", "Plugin was not created before. Do not send GenericDVRShutdownReq before GenericDVRInitReq");
                        return new MethodResult<GObject>(Error.Unknown);
                    }

                    //Delete the Plugin
                    var DeleteErr = DeletePlugin();
                    //clear the channelID map
                    this.VideoSourceChannelMap.Clear();
                    // The channel map has already been emptied at this point, whatever
                    // DeletePlugin returned.
                    if (DeleteErr == DVRError.OK)
                    {
                        return new MethodResult<GObject>(Error.OK);
                    }

                    Log.Info("OnGenericShutdownRequest", "Delete Plugin failed: " + DeleteErr);
                    return new MethodResult<GObject>(DVRErrorToError(DeleteErr));
                }

                Log.Info("OnGenericShutdownRequest", "GenericDVRShutdownReq called with a wrong VideoServerID. Plugin Server ID is: " + VideoServerEntityID + " RequestID was: " + request.VideoServerEntityID);
                return new MethodResult<GObject>(new Error(SolneDor.Base.ErrorCode.PluginServerNotFound));
            }
            catch (Exception e)
            {
                Log.Info("", "Exception in OnGenericShutdownRequest: " + e);
                return new MethodResult<GObject>(new Error(ErrorCode.Unknown));
            }
        }

        /// <summary>
        /// Looks the source up through the installation's EntityAgent rather than the cached server
        /// tree, so it does not depend on VideoServerEntity. It then stops live streaming on the
        /// zero-based channel.
        /// </summary>
        private MethodResult<GObject> OnGenericStopLiveStreamingRequest(GenericDVRStopLiveStreamingReq request)
        {
            var srcID = request.VideoSourceEntityID;
            var ent = InstallationManager.GetInstance().GetInstallation(InstallationID).EntityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(srcID);

            // Any lookup result other than OK, including a missing entity, is answered with
            // PluginServerNotFound further down.
            if (ent.Result == Error.OK)
            {
                if (Plugin == null)
                {
                    Log.Info("SRPCCallBack", "Plugin was not created before. Please send a GenericDVRInitReq before stop or start a channel.");
                    return new MethodResult<GObject>(Error.Unknown);
                }

                var err = Plugin.StopLiveStreaming((int)ent.ReturnValue.ServerEntryNr - 1);
                if (err == DVRError.OK)
                {
                    return new MethodResult<GObject>(Error.OK);
                }
                else
                {
                    Log.Info("GenericDVRStopLiveStreamingReq", "Failed stop Live Streaming: " +
                                                               err);
                    return new MethodResult<GObject>(DVRErrorToError(err));
                }
            }

            Log.Info("GenericDVRStartLiveStreamingReq", "Device unknown");
            return new MethodResult<GObject>(new Error(ErrorCode.PluginServerNotFound));
        }

        /// <summary>
        /// Mirrors the stop handler: an EntityAgent lookup, the plugin check, then
        /// StartLiveStreaming on ServerEntryNr - 1. The frames that follow arrive through
        /// OnLiveFrame, which tags them through VideoSourceChannelMap rather than through
        /// ServerEntryNr.
        /// </summary>
        private MethodResult<GObject> OnStartLiveStreamingRequest(GenericDVRStartLiveStreamingReq request)
        {
            var srcID = request.VideoSourceEntityID;
            Log.Info("SRPCCallBack", "GenericDVRStartLiveStreamingReq for " + request.VideoSourceEntityID);

            var ent = InstallationManager.GetInstance().GetInstallation(InstallationID).EntityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(srcID);

            if (ent.Result == Error.OK)
            {
                if (Plugin == null)
                {
                    Log.Info("SRPCCallBack", "Plugin was not created before. Please send a GenericDVRInitReq before start a channel.");
                    return new MethodResult<GObject>(Error.Unknown);
                }

                var err = Plugin.StartLiveStreaming((int)ent.ReturnValue.ServerEntryNr - 1);
                if (err == DVRError.OK)
                {
                    return new MethodResult<GObject>(Error.OK);
                }
                else
                {
                    Log.Info("GenericDVRStartLiveStreamingReq", "Failed start Live Streaming: " +
                                                               err);
                    return new MethodResult<GObject>(DVRErrorToError(err));
                }
            }

            Log.Info("GenericDVRStartLiveStreamingReq", "Device unknown");
            return new MethodResult<GObject>(new Error(ErrorCode.PluginServerNotFound));
        }

        /// <summary>
        /// Initialisiert/l?d das Plugin
        /// </summary>
        /// <param name="request"></param>
        private MethodResult<GObject> OnGenericInitRequest(GenericDVRInitReq request)
        {
            // Builds the plugin in a fixed order. It finds the configured plugin among those
            // loaded from disk and replaces any existing instance. Next it loads the server tree
            // and rebuilds the channel map. It then passes credentials, host, port, init string
            // and model, and calls Plugin.Init last. Any failing step answers Error.Unknown,
            // except a failing Plugin.Init, whose error is mapped. VideoServerEntity is set only
            // on full success.
            Log.Info("SRPCCallBack", "GenericDVRInitReq for " + request.VideoServerEntityID);

            var srvID = request.VideoServerEntityID;

            try
            {
                if (SelectedPlugin == Guid.Empty)
                {
                    Log.Info("SRPCCallBack", "SelectedPlugin ID is null. Please set a Plugin type in module config");
                    return new MethodResult<GObject>(Error.Unknown);
                }
                // Plugins are loaded from a DVRPlugins folder beside the entry assembly's file,
                // and this happens on every init request rather than once per instance.
                var StartUpPath = Path.Combine(Directory.GetParent(Assembly.GetEntryAssembly().Location).FullName, "DVRPlugins");            
                var pl = new DVRPluginLoader();
                var infos = pl.LoadPlugins(StartUpPath);
                foreach (var info in infos)
                {
                    // Guid.Parse throws on a PluginUUID that is not a GUID. That exception ends
                    // the whole request with Error.Unknown instead of skipping that one plugin.
                    if (Guid.Parse(info.DVRPlugin.PluginUUID) == SelectedPlugin)
                    {
                        if(Plugin != null)
                        {
                            Log.Info("SRPCCallBack", " Got an new GenericDVRInitRequest before the last one was shutdown with GenericDVRShutdownReq. Shutting down hard.");
                            // An init without a prior shutdown replaces the plugin. The old
                            // instance is shut down and detached first, so only the new one feeds
                            // frames into this object.
                            DeletePlugin();
                        }
                        Plugin = info.CreateNewInstance();
                        this.Plugin.OnLiveFrameEvent += OnLiveFrame;
                        this.Plugin.OnArchiveFrameEvent += OnArchiveFrame;
                        this.Plugin.LogEvent += OnLog;
                        this.Plugin.ErrorEvent += OnError;
                        this.Plugin.ChannelErrorEvent += OnChannelError;
                        // The first plugin with a matching UUID wins; later plugins are not looked
                        // at.
                        break;
                    }
                }
                if (Plugin == null)
                {
                    Log.Info("SRPCCallBack", "Can't find the plugin that was configured in the DVR module or create the plugin failed.");
                    return new MethodResult<GObject>(Error.Unknown);
                }

                // The tree root is this instance's VideoServerEntityID field, not the ID carried
                // in the request.
                var vidServer = InstallationManager.GetInstance().GetInstallation(InstallationID).EntityAgent.GetHeavyweightEntitiesAsTree(VideoServerEntityID, new List<int>(), 2);
                if (vidServer.Result != Error.OK)
                {
                    Log.Info("SRPCCallBack", "Failed to get the VideoServer Entity as Tree: " + vidServer.Result);
                    return new MethodResult<GObject>(Error.Unknown);
                }

                if (vidServer.ReturnValue == null)
                {
                    Log.Info("SRPCCallBack", "Failed to get the VideoServer Entity as Tree. VideoServerEntity is null");
                    return new MethodResult<GObject>(Error.Unknown);
                }

                var vid = vidServer.ReturnValue as VideoServerEntity;
                if (vid == null)
                {
                    Log.Info("SRPCCallBack", "Entity is not a VideoServer Entity");
                    return new MethodResult<GObject>(Error.Unknown);
                }

                // A server with no child entities is refused before any plugin parameter is set.
                if (vid.Children.Count <= 0)
                {
                    Log.Info("SRPCCallBack", "The VideoServer has no children!");
                    return new MethodResult<GObject>(Error.Unknown);
                }

                // Only children that are a VideoSource, or a subtype of one, get a channel number,
                // and the counter advances only for them. For example, children [source 501, some
                // other entity, source 502] map channel 0 to 501 and channel 1 to 502.
                int chCounter = 0;
                //Channel/VideoSourceEntity to VideoSourceID map setzen
                VideoSourceChannelMap.Clear();
                foreach (var channel in vid.Children)
                {
                    //das Entity muss ein VideoSourceEntity sein oder einer davon erben
                    // es spielt keine Rolle ob das geerbte Entity im SchemaManager existiert
                    if (InstallationManager.GetInstance().GetInstallation(InstallationID).EntityAgent.IsEqualOrSubtypeOf(EntityType.VideoSource, channel.Type))
                    {
                        VideoSourceChannelMap.Add(chCounter, channel.ID);
                        chCounter++;
                    }
                }

                // Credentials are passed only when the server entity has authorization enabled.
                if (vid.UseAuthorization)
                {
                    Plugin.SetCredentials(vid.User, vid.Password);
                }

                Plugin.SetExternalServiceParameters(vid.HardwareHost, vid.HardwarePort);
                Plugin.SetPluginSpecificInitializationString(vid.PluginSpecificInitParameter);

                // A negative DVRModelType leaves the plugin's model unset; 0 and above are passed
                // on.
                if (vid.DVRModelType >= 0)
                {
                    Log.Info("SRPCCallBack", "Set Plugin Model Type: " + vid.DVRModelType);
                    Plugin.SetDVRModel(vid.DVRModelType);
                }
                // Plugin.Init is called only after every setter above has run.
                var error = Plugin.Init();
                if (error == DVRError.OK)
                {
                    // Caching the tree here is what lets GetVideoSourceEntity resolve sources for
                    // the archive, recording, preset and PTZ handlers.
                    VideoServerEntity = vid;
                    return new MethodResult<GObject>(Error.OK);
                }
                Log.Info("SRPCCallBack", "Plugin.Init() failed: " + error);
                return new MethodResult<GObject>(DVRErrorToError(error));
            }
            catch (Exception e)
            {
                Log.Info("GenericDVRInitReq", "Exception: " + e);
                return new MethodResult<GObject>(Error.Unknown);
            }
        }

        /// <summary>
        /// Reads the next frame of the recording
        /// </summary>
        /// <param name="request">Request with Timestamp and VideSourceID</param>
        private MethodResult<GObject> OnReadNextFrameRequest(GenericDVRReadNextFrameReq request)
        {
            try
            {
                Log.Info("OnReadNextFrameRequest", "OnReadNextFrameRequest for " +
                                                   request.VideoSourceEntityID + " Timestamp: " +
                                                   request.Timestamp + " " +
                                                   TimeConversion.DateTimeToStringWithMillisec(TimeConversion.LongToDateTime(request.Timestamp)));
                return new MethodResult<GObject>(new Error(ErrorCode.OK));
            }
            catch (Exception e)
            {
                Log.Info("OnReadNextFrameRequest", "Exception: " + e);
                return new MethodResult<GObject>(new Error(ErrorCode.Unknown));
            }
        }

        /// <summary>
        /// Reads the nearest frame to a timestamp of the recording
        /// </summary>
        /// <param name="request">Request with Timestamp and VideOSourceID</param>
        private MethodResult<GObject> OnReadNearestFrameRequest(GenericDVRReadNearestFrameReq request)
        {
            try
            {
                Log.Info("OnReadNearestFrameRequest", "OnReadNearestFrameRequest for " +
                                                      request.VideoSourceEntityID + " Timestamp: " +
                                                      request.Timestamp + " " +
                                                      TimeConversion.DateTimeToStringWithMillisec(TimeConversion.LongToDateTime(request.Timestamp)));

                return new MethodResult<GObject>(new Error(ErrorCode.OK));
            }
            catch (Exception e)
            {
                Log.Info("OnReadNearestFrameRequest", "Exception: " + e);
                return new MethodResult<GObject>(new Error(ErrorCode.Unknown));
            }
        }

        /// <summary>
        /// Reads the previous frame of the recording
        /// </summary>
        /// <param name="request">Request with Timestamp and VideoSourceEntityID</param>
        private MethodResult<GObject> OnReadPreviousFrameRequest(GenericDVRReadPreviousFrameReq request)
        {
            try
            {
                Log.Info("OnReadPreviousFrameRequest", "OnReadPreviousFrameRequest for " +
                                                       request.VideoSourceEntityID + " Timestamp: " +
                                                       request.Timestamp + " " +
                                                       TimeConversion.DateTimeToStringWithMillisec(TimeConversion.LongToDateTime(request.Timestamp)));
                return new MethodResult<GObject>(new Error(ErrorCode.OK));
            }
            catch (Exception e)
            {
                Log.Info("OnReadPreviousFrameRequest", "Exception: " + e);
                return new MethodResult<GObject>(new Error(ErrorCode.Unknown));
            }
        }

        /// <summary>
        /// Beendet das Senden von Archiv Frames
        /// </summary>
        /// <param name="request">beinhaltet VideoSourceID</param>
        private MethodResult<GObject> OnStopArchiveStreamingRequest(GenericDVRStopArchiveStreamingReq request)
        {
            // Stops the archive session named by SessionID on the source's zero-based channel. The
            // session string is passed to the plugin unchanged.
            try
            {
                Log.Info("OnStopArchiveStreamingRequest", "StopArchiveStreamingRequest for " + request.VideoSourceEntityID + " SessionID: " + request.SessionID);

                var videoSourceEntity = GetVideoSourceEntity(request.VideoSourceEntityID);
                if (videoSourceEntity == null)
                {
                    Log.Info("OnStopArchiveStreamingRequest", "Called with a wrong VideoSourceID. RequestID was: " + request.VideoSourceEntityID);
                    return new MethodResult<GObject>(new Error(ErrorCode.PluginServerNotFound));
                }

                if (Plugin == null)
                {
                    Log.Info("OnStopArchiveStreamingRequest", "Plugin is null. Call Init first. Server ID is: " + request.VideoSourceEntityID);
                    return new MethodResult<GObject>(new Error(ErrorCode.Unknown));
                }

                var res = Plugin.StopArchiveStreaming((int)videoSourceEntity.ServerEntryNr - 1, request.SessionID);
                if (res != DVRError.OK)
                {
                    return new MethodResult<GObject>(DVRErrorToError(res));
                }
                return new MethodResult<GObject>(Error.OK);
            }
            catch (Exception e)
            {
                Log.Info("OnGetRecordingInfosRequest", "Exception: " + e);
                return new MethodResult<GObject>(new Error(ErrorCode.Unknown));
            }
        }

        /// <summary>
        /// Startet das Senden von Archiv Frames
        /// </summary>
        /// <param name="request">beinhaltet Session ID und VideoSourceID</param>
        private MethodResult<GObject> OnStartArchiveStreamingRequest(GenericDVRStartArchiveStreamingReq request)
        {
            // Starts archive playback for one session, at the requested speed and from the
            // requested timestamp, on the source's channel. The last plugin argument is passed as
            // null. OnArchiveFrame later forwards whatever session ID the plugin reports with each
            // frame.
            try
            {
                Log.Info("OnStartArchiveStreamingRequest", "StartArchiveStreamingRequest for " +
                                                           request.VideoSourceEntityID + " SessionID: " + request.SessionID +
                                                           " Timestamp: " + request.Timestamp +
                                                           " " + TimeConversion.DateTimeToStringWithMillisec(TimeConversion.LongToDateTime(request.Timestamp)) +
                                                           " Speed: " + request.Speed);

                var videoSourceEntity = GetVideoSourceEntity(request.VideoSourceEntityID);
                if (videoSourceEntity == null)
                {
                    Log.Info("OnStartArchiveStreamingRequest", "Called with a wrong VideoSourceID. RequestID was: " + request.VideoSourceEntityID);
                    return new MethodResult<GObject>(new Error(ErrorCode.PluginServerNotFound));
                }
                if (Plugin == null)
                {
                    Log.Info("OnStartArchiveStreamingRequest", "Plugin is null. Call Init first. Server ID is: " + request.VideoSourceEntityID);
                    return new MethodResult<GObject>(new Error(ErrorCode.Unknown));
                }
                var res = Plugin.StartArchiveStreaming((int)videoSourceEntity.ServerEntryNr - 1, request.SessionID, request.Speed, request.Timestamp, null);
                if (res != DVRError.OK)
                {
                    return new MethodResult<GObject>(DVRErrorToError(res));
                }
                return new MethodResult<GObject>(Error.OK);
            }
            catch (Exception e)
            {
                Log.Info("OnStartArchiveStreamingRequest", "Exception: " + e);
                return new MethodResult<GObject>(new Error(ErrorCode.Unknown));
            }
        }

        /// <summary>
        /// Gibt eine Liste von Recordins bzw von Aufnahmen
        /// </summary>
        /// <param name="request">beinhaltet die VideoSourceID, die Start und Endzeit</param>
        private MethodResult<GObject> OnGetRecordingInfosRequest(GenericDVRGetRecordingInfosReq request)
        {
            // Asks the plugin for the recorded ranges between From and To on the source's channel
            // and returns them packed by RangeToDMBlob. An OK result with a null list counts as a
            // failure and, through DVRErrorToError's default case, reaches the client as
            // ErrorCode.Unknown.
            try
            {
                Log.Info("OnGetRecordingInfosRequest", "GetRecordingInfosRequest for " +
                                                       request.VideoSourceEntityID +
                                                       " From: " + request.From + " " + TimeConversion.LongToDateTime(request.From) +
                                                       " To: " + request.To + " " + TimeConversion.LongToDateTime(request.To));

                var videoSourceEntity = GetVideoSourceEntity(request.VideoSourceEntityID);
                if (videoSourceEntity == null)
                {
                    Log.Info("OnGetRecordingInfosRequest", "Called with a wrong VideoSourceID. RequestID was: " + request.VideoSourceEntityID);
                    return new MethodResult<GObject>(new Error(ErrorCode.PluginServerNotFound));
                }

                if (Plugin == null)
                {
                    Log.Info("OnGetRecordingInfosRequest", "Plugin is null. Call Init first. Server ID is: " + request.VideoSourceEntityID);
                    return new MethodResult<GObject>(new Error(ErrorCode.Unknown));
                }

                List<DVRRange> ranges;
                var err = Plugin.GetRecordingInfo((int)videoSourceEntity.ServerEntryNr - 1, request.From, request.To, out ranges);
                if (err != DVRError.OK || ranges == null)
                {
                    Log.Info("OnGetRecordingInfosRequest", "Failed to get ranges from plugin.");
                    return new MethodResult<GObject>(DVRErrorToError(err));
                }

                var blob = RangeToDMBlob(ranges);
                if (blob == null)
                {
                    Log.Info("OnGetRecordingInfosRequest", "Failed to convert ranges to BinaryBlob");
                    return new MethodResult<GObject>(new Error(ErrorCode.Unknown));
                }

                var rsp = new GenericDVRGetRecordingInfosRsp(blob);

                return new MethodResult<GObject>(SolneDor.Base.Error.OK, rsp.ToGObject());
            }
            catch (Exception e)
            {
                Log.Info("OnGetRecordingInfosRequest", "Exception: " + e);
                return new MethodResult<GObject>(new Error(ErrorCode.Unknown));
            }
        }

        /// <summary>
        /// a byte[] of playback ranges in the nodemanager blob format
        /// </summary>
        /// <param name="ranges">list of playback ranges</param>
        /// <returns>a byte[] of playback ranges in the nodemanager blob format</returns>
        private byte[] RangeToDMBlob(List<DVRRange> ranges)
        {
            // Each range takes 13 bytes, written back to back with no header: an 8-byte start from
            // PutInt8, a 4-byte duration from PutInt4 and a 1-byte type. Three ranges give a
            // 39-byte array, with records starting at offsets 0, 13 and 26.
            const int length = 8 + 4 + 1; // length of one playbackRange
            // The array is sized up front from the count. An empty list yields an empty array,
            // which the caller still returns as a successful answer.
            var blob = new byte[ranges.Count * length];
            var pos = 0;

            foreach (var playbackRange in ranges)
            {
                // The duration is stored, not the stop time. A range from 1000 to 4000 is written
                // as start 1000 and length 3000, in whatever unit the plugin uses. The next line
                // narrows the difference to int.
                var recordingCloseTime = playbackRange.Stop - playbackRange.Start;

                ByteArraySerializer.PutInt8(ref blob, ref pos, playbackRange.Start);
                ByteArraySerializer.PutInt4(ref blob, ref pos, (int)(recordingCloseTime));
                ByteArraySerializer.PutByte(ref blob, ref pos, (byte)playbackRange.Type);
            }

            if (blob != null && blob.Length % length == 0)
                return blob;

            Log.Info("RangeToDMBlob", "Converting failed.");
            return null;
        }

        /// <summary>
        /// Hilfsfunktion zum Holen der VideoSourceEntity per VideoSourceEntityID per VideoServer Tree
        /// </summary>
        private VideoSourceEntity GetVideoSourceEntity(long videoSourceEntityID)
        {
            // Linear search over the cached server's direct children for a VideoSourceEntity with
            // the given ID; children of other types are skipped. It returns null when nothing
            // matches, which callers answer with PluginServerNotFound. It reads VideoServerEntity,
            // which is set only after a successful init.
            VideoSourceEntity videoSourceEntity = null;
            foreach (var c in VideoServerEntity.Children)
            {
                var vc = c as VideoSourceEntity;
                if (vc != null && vc.ID == videoSourceEntityID)
                {
                    videoSourceEntity = vc;
                    break;
                }
            }
            return videoSourceEntity;
        }

        /// <summary>
        /// Answers only for this server's ID, and only once a plugin exists. DefinitionGenerator
        /// builds a camera definition from the plugin, which is returned as XML text inside the
        /// response.
        /// </summary>
        private MethodResult<GObject> OnGetVideoSourceDefinitionRequest(GenericDVRGetVideoSourceDefinitionReq request)
        {
            try
            {
                Log.Info("SRPCCallBack", "GenericDVRGetVideoSourceDefinitionReq for " + request.VideoServerEntityID);

                if (VideoServerEntityID != request.VideoServerEntityID)
                {
                    Log.Info("GenericDVRGetVideoSourceDefinitionReq", "Called with a wrong VideoServerID. Plugin Server ID is: " + VideoServerEntityID + " RequestID was: " + request.VideoServerEntityID);
                    return new MethodResult<GObject>(new Error(ErrorCode.PluginServerNotFound));
                }
                if (Plugin == null)
                {
                    Log.Info("OnGetVideoSourceDefinitionRequest", "Plugin is null. Call Init first. Server ID is: " + request.VideoServerEntityID);
                    return new MethodResult<GObject>(new Error(ErrorCode.Unknown));
                }
                DefinitionGenerator defGen = new DefinitionGenerator();
                VideoCameraDefinition cameraDef;
                defGen.GetVideoSourceDefinition(Plugin, out cameraDef);
                GenericDVRGetVideoSourceDefinitionRsp grsp = null;

                // XmlSerializer writes the whole definition into a StringWriter, and the resulting
                // string is the only payload of the response.
                XmlSerializer serializer = new XmlSerializer(typeof(VideoCameraDefinition));
                using (var writer = new StringWriter())
                {
                    serializer.Serialize(writer, cameraDef);
                    grsp = new GenericDVRGetVideoSourceDefinitionRsp(writer.ToString());
                }
                if (grsp == null || grsp.CameraDefinition == null)
                {
                    Log.Info("GenericDVRGetDeviceDefinitionReq", "Failed to serialize DevideDefinition " + request.VideoServerEntityID);
                    return new MethodResult<GObject>(new Error(ErrorCode.Unknown));
                }
                return new MethodResult<GObject>(grsp.ToGObject());
            }
            catch (Exception e)
            {
                Log.Info("OnGetVideoSourceDefinitionRequest", "Exception: " + e);
                return new MethodResult<GObject>(new Error(ErrorCode.Unknown));
            }
        }

        /// <summary>
        /// Follows the same flow as the video source definition, but produces a DeviceDefinition.
        /// The response GObject is wrapped in SrpcResult, and its error and object are returned
        /// together.
        /// </summary>
        private MethodResult<GObject> OnGetDeviceDefinitionRequest(GenericDVRGetDeviceDefinitionReq request)
        {
            try
            {
                Log.Info("SRPCCallBack", "GenericDVRGetDeviceDefinitionReq for " + request.VideoServerEntityID);

                if (VideoServerEntityID != request.VideoServerEntityID)
                {
                    Log.Info("GenericDVRGetDeviceDefinitionReq", "Called with a wrong VideoServerID. Plugin Server ID is: " + VideoServerEntityID + " RequestID was: " + request.VideoServerEntityID);
                    return new MethodResult<GObject>(new Error(ErrorCode.PluginServerNotFound));
                }

                if (Plugin == null)
                {
                    Log.Info("GenericDVRGetDeviceDefinitionReq", "Plugin is null. Call Init first. Server ID is: " + request.VideoServerEntityID);
                    return new MethodResult<GObject>(new Error(ErrorCode.Unknown));
                }


                DefinitionGenerator defGen = new DefinitionGenerator();
                DeviceDefinition deviceDefinition;
                defGen.GetDeviceDefinition(Plugin, out deviceDefinition);

                XmlSerializer serializer = new XmlSerializer(typeof(DeviceDefinition));
                GenericDVRGetDeviceDefinitionRsp grsp = null;
                using (var writer = new StringWriter())
                {
                    serializer.Serialize(writer, deviceDefinition);
                    grsp = new GenericDVRGetDeviceDefinitionRsp(writer.ToString());
                }
                if (grsp == null || grsp.DeviceDefinition == null)
                {
                    Log.Info("GenericDVRGetDeviceDefinitionReq", "Failed to serialize DevideDefinition " + request.VideoServerEntityID);
                    return new MethodResult<GObject>(new Error(ErrorCode.Unknown));
                }
                SrpcResult SResult = new SrpcResult(grsp.ToGObject());
                return new MethodResult<GObject>(SResult.Err, SResult.GObj);
            }
            catch (Exception e)
            {
                Log.Info("OnGetDeviceDefinitionRequest", "Exception: " + e);
                return new MethodResult<GObject>(new Error(ErrorCode.Unknown));
            }
        }
        /// <summary>
        /// Plugin callback for archive frames. Frames arriving after Dispose, and frames on
        /// channels missing from VideoSourceChannelMap, are dropped. Every other frame becomes a
        /// GenericDVROnReceiveArchiveFrameReq sent over the stored connection. The plugin always
        /// gets DVRError.OK back, even when the send failed.
        /// </summary>
        private DVRError OnArchiveFrame(int channelNumber, string sessionID, DVRCodec codec, DVRFrameType framerType, int width, int height, byte[] frameData, long timestamp)
        {
            if (Disposed)
            {
                Log.Info("Info", "Skip sending Frame. Disposed");
                return DVRError.OK;
            }

            var ev = new GenericDVROnReceiveArchiveFrameReq();
            // TryGetValue writes the entity ID straight into the request's VideoSourceID field; on
            // a miss nothing is sent.
            if (VideoSourceChannelMap.TryGetValue(channelNumber, out ev.VideoSourceID))
            {
                ev.SessionID = sessionID;
                ev.FrameType = (int)DVRFrameTypeToFrameType(framerType);
                ev.Codec = (int)DVRCodecTypToCodecType(codec);
                ev.Width = width;
                ev.Height = height;
                ev.FrameData = frameData;
                ev.Timestamp = timestamp;
                try
                {
                    if (Srpcd == null)
                    {
                        Log.Info("Info", "Skip sending Frame. Disposed");
                        return DVRError.OK;
                    }
                    // SendREQ is called with ten times VmsTimeout.Default and its result is
                    // checked, so this callback returns only after the send has completed or
                    // failed.
                    var res = this.Srpcd.Protocol.SendREQ(ev.ToGObject(), true, VmsTimeout.Default * 10);
                    Log.Debug("OnArchiveFrame", "Timestamp: " + timestamp);
                    if (res.Result != Error.OK)
                    {
                        // A failed send reports ErrorCode.Unknown to the client through SendError
                        // and then deletes the plugin, which stops further frames. The client
                        // connection itself stays open.
                        Log.Info("OnNewArchive", "SendREQ failed. Delete Plugin");
                        SendError(new Error(ErrorCode.Unknown));
                        if (Plugin != null)
                        {
                            DeletePlugin();
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Info("OnArchiveFrame", "Exception: " + e);
                }
            }
            return DVRError.OK;
        }

        /// <summary>
        /// Follows the same path as OnArchiveFrame for live frames, building a
        /// GenericDVROnNewFrameReq without a session ID. A failed send likewise reports an error
        /// and deletes the plugin, so live streaming needs a new GenericDVRInitReq before it can
        /// start again.
        /// </summary>
        private DVRError OnLiveFrame(int channelNumber, DVRCodec codec, DVRFrameType framerType, int width, int height, byte[] frameData, long timestamp)
        {
            if (Disposed)
            {
                Log.Info("Info", "Skip sending Frame. Disposed");
                return DVRError.OK;
            }

            var ev = new GenericDVROnNewFrameReq();
            if (VideoSourceChannelMap.TryGetValue(channelNumber, out ev.VideoSourceID))
            {
                ev.FrameType = (int)DVRFrameTypeToFrameType(framerType);
                ev.Codec = (int)DVRCodecTypToCodecType(codec);
                ev.Width = width;
                ev.Height = height;
                ev.FrameData = frameData;
                ev.Timestamp = timestamp;
                try
                {
                    if (Srpcd == null)
                    {
                        Log.Info("Info", "Skip sending Frame. Disposed");
                        return DVRError.OK;
                    }
                    var res = this.Srpcd.Protocol.SendREQ(ev.ToGObject(), true, VmsTimeout.Default * 10);
                    if (res.Result != Error.OK)
                    {
                        Log.Info("OnNewFrame", "SendREQ failed. Delete Plugin");
                        SendError(new Error(ErrorCode.Unknown));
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
        /// Routes the plugin's log text into this class's logger at Info level.
        /// </summary>
        private void OnLog(string text)
        {
            Log.Info("OnLog", text);
            return;
        }

        /// <summary>
        /// Pushes a GenericDVROnErrorReq carrying the numeric error code to the client. Without a
        /// stored connection nothing is sent. Send failures are only logged, so callers never see
        /// an exception from here.
        /// </summary>
        public void SendError(Error err)
        {
            try
            {
                Log.Info("SendError", "Sending Error: " + err);

                GenericDVROnErrorReq ev = new GenericDVROnErrorReq();
                ev.ErrorCode = (int)err.Code;
                if (Srpcd != null && Srpcd.Protocol != null)
                {
                    Srpcd.Protocol.SendREQ(ev.ToGObject(), true, VmsTimeout.Default * 10);
                }
            }
            catch (Exception e)
            {
                Log.Info("OnError", "Exception: " + e);
            }
        }

        /// <summary>
        /// Maps the five plugin error values that have a dedicated VMS code. Every other value,
        /// DVRError.OK included, becomes ErrorCode.Unknown, so callers use it only on failure
        /// paths.
        /// </summary>
        private Error DVRErrorToError(DVRError error)
        {
            var err = new Error(ErrorCode.Unknown);
            switch(error)
            {
                case DVRError.AuthenticationFailed:
                    err = new Error(ErrorCode.PluginAuthenticationFailed);
                    break;
                case DVRError.ExternalLibraryNotFound:
                    err = new Error(ErrorCode.PluginExternalLibraryLoadFailed);
                    break;
                case DVRError.VendorSDKBindingSizeMismatch:
                    err = new Error(ErrorCode.PluginVendorSDKBindingSizeMismatch);
                    break;
                case DVRError.DeviceCommunicationFailed:
                    err = new Error(ErrorCode.PluginDeviceCommunicationFailed);
                    break;
                case DVRError.LicenseFailure:
                    err = new Error(ErrorCode.PluginLicenseFailure);
                    break;
                default:
                    err = new Error(ErrorCode.Unknown);
                    break;

            }
            return err;
        }

        /// <summary>
        /// Plugin-wide errors are mapped and sent to the client without any channel information.
        /// </summary>
        private void OnError(DVRError error)
        {
            var err = DVRErrorToError(error);
            SendError(err);
        }

        /// <summary>
        /// Per-channel variant of OnError. The plugin channel is translated to a source entity ID
        /// through VideoSourceChannelMap. The error is mapped with the same table as
        /// DVRErrorToError but stored as an int code, and the message is sent only while a
        /// connection is stored. Errors for channels not in the map are dropped without a log
        /// entry.
        /// </summary>
        private void OnChannelError(int channelID, DVRError error)
        {

            var chErr = new GenericDVROnChannelErrorReq();
            if (VideoSourceChannelMap.TryGetValue(channelID, out chErr.VideoSourceID))
            {
                switch (error)
                {
                    case DVRError.AuthenticationFailed:
                        chErr.ErrorCode = (int)ErrorCode.PluginAuthenticationFailed;
                        break;
                    case DVRError.ExternalLibraryNotFound:
                        chErr.ErrorCode = (int)ErrorCode.PluginExternalLibraryLoadFailed;
                        break;
                    case DVRError.VendorSDKBindingSizeMismatch:
                        chErr.ErrorCode = (int)ErrorCode.PluginVendorSDKBindingSizeMismatch;
                        break;
                    case DVRError.DeviceCommunicationFailed:
                        chErr.ErrorCode = (int)ErrorCode.PluginDeviceCommunicationFailed;
                        break;
                    case DVRError.LicenseFailure:
                        chErr.ErrorCode = (int)ErrorCode.PluginLicenseFailure;
                        break;
                    default:
                        chErr.ErrorCode = (int)ErrorCode.Unknown;
                        break;

                }
                try
                {
                    if (Srpcd != null && Srpcd.Protocol != null)
                    {
                        Srpcd.Protocol.SendREQ(chErr.ToGObject(), true, VmsTimeout.Default * 10);
                    }
                }
                catch (Exception e)
                {
                    Log.Info("OnError", "Exception: " + e);
                }
            }
        }
    }
}
