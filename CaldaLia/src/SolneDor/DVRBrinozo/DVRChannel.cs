/*
 * Represents one camera channel on a DVR server reached through GamsSDK, with live, archive and
 * camera-control connections. Live frames passed to OnNewFrame go straight to the plugin. Archive
 * frames are queued in an ArchiveDeliverThread, which delivers them. Closing an archive session
 * only pauses delivery and starts a 10-second timer, and the SDK connection is torn down when the
 * timer fires. If a new archive request arrives before then with the same speed and frame types,
 * and its start frame is cached, the cached frames are replayed. _sessionID, _connectionHandle and
 * the timer hold the state that ties these steps together.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using SolneDor.DVRPluginAPI;
using SolneDor.DVRPluginBase;
using SolneDor.DVRPluginBrinozo;
using CaldaLia;
using System.Diagnostics;

namespace SolneDor.DVRBrinozo
{



    /// <summary>
    /// The timer's Elapsed handler can run on a thread-pool thread at the same time as calls from
    /// other threads, and none of the shown members take a lock.
    /// </summary>
    public class DVRChannel
    {
        /// <summary>
        /// Set true by a successful live or archive open or by cache reuse. CloseArchiveConnection
        /// sets it false while the SDK connection is still held until the close timer fires.
        /// </summary>
        public bool                                 IsRunning               { get; private set; }
        /// <summary>
        /// Exclusive upper bound for preset numbers, so valid slots are 0 to 19. The field is
        /// static and writable, so changing it affects every channel.
        /// </summary>
        public static int                           MaxNumberOfPresetSlots  = 20;
        
        private Camera                              _camera;
        private DVRPluginBrinozo                    _plugin                 = null;         //Reference to the owning DVRPlugin
        private AccessMode                          _mode;
        /// <summary>
        /// -1 means no handle. The close methods treat any negative server or connection handle as
        /// nothing to close.
        /// </summary>
        private int                                 _serverHandle           = -1;
        private int                                 _channelIndex           = -1;
        private int                                 _connectionHandle       = -1;
        /// <summary>
        /// Frame-type filter of the current archive connection. CanUseCache compares new requests
        /// against it, and null selects trend 1 when the connection opens.
        /// </summary>
        private List<DVRFrameType>                  _requestedFrameTypes    = null;
        /// <summary>
        /// An empty string means no archive session. Both open methods tear down an existing
        /// session first when this is non-empty.
        /// </summary>
        private string                              _sessionID              = "";
        private ReceiveThread                       _receiver               = null;
        private bool                                _isControlConnectionOpen= false;
        private DVRCodec                            _codec                  = DVRCodec.Unknown;
        private ArchiveDeliverThread                _deliverThread          = null;
        private long                                _archiveStartTimestamp  = -1;
        /// <summary>
        /// Speed of the current archive connection, compared against the next request for cache
        /// reuse. It is reset to 1 when an open fails on the handle.
        /// </summary>
        private double                              _playbackSpeed          = 1;
        /// <summary>
        /// Grace period of 10000 ms between CloseArchiveConnection and the actual SDK close. The
        /// Elapsed handler stops the timer, so it fires once per start.
        /// </summary>
        private System.Timers.Timer                 _stopArchiveTimer       = new System.Timers.Timer(10000);
        /// <summary>
        /// Measures wall time from an archive open to its close, only for the statistics logged in
        /// CloseArchiveConnection.
        /// </summary>
        private Stopwatch                           _archiveStatistikStopWatch = new Stopwatch(); 
        public int ChannelID 
        { 
            get { return _channelIndex; } 
        } 
         
        public int CameraID 
        { 
            get { return _camera.id; } 
        }



        /// <summary>
        /// Only stores the references and maps the codec; no SDK connection is opened here. The
        /// coder_name match is exact and case-sensitive, so for example "h264" maps to
        /// DVRCodec.Unknown.
        /// </summary>
        public DVRChannel(DVRPluginBrinozo plugin,ReceiveThread receiver, Camera camera, int serverHandle, int channelIndex)
        {
            _deliverThread = new ArchiveDeliverThread(plugin, channelIndex);
            _plugin = plugin;
            _camera = camera;
            _serverHandle = serverHandle;
            _channelIndex = channelIndex;
            _receiver = receiver;
            _stopArchiveTimer.Elapsed += CloseArchiveConnectionElapsed;

            switch (_camera.coder_name)
            {
                case "MPEG4"      : _codec = DVRCodec.MPEG4;      break;
                case "H264"       : _codec = DVRCodec.H264;       break;
                case "MPEG4-IREF" : _codec = DVRCodec.MPEG4IFrame;      break;
                default           : _codec = DVRCodec.Unknown;    break;
            }

                 
        }

        /// <summary>
        /// Sends a playback trend to the DVR. The shown callers use -2 for reverse, 2 for a filter
        /// without PFrame and 1 otherwise. Codes -1 and -2 return OtherError, and -3 reports and
        /// returns ConnectionLost. For -4 the method returns NoError. Unknown codes report
        /// ConnectionLost to the plugin but still return NoError.
        /// </summary>
        public DVRError SetTrend(int trend)
        {
            int ret = GamsSDK.tvcc_set_rec_trend( _serverHandle, trend);
            if (ret != 0)
            {
                switch (ret)
                {
                    case -1: Log("Generic Error"); return DVRError.OtherError;
                    case -2: Log("Server handle or Input Camera wrong"); return DVRError.OtherError;
                    case -3: Log("Connection Error"); _plugin.Error(DVRError.ConnectionLost); return DVRError.ConnectionLost;
                    case -4: Log("function not supported by the DVR"); break;
                    default: Log("Unknown Error"); _plugin.Error(DVRError.ConnectionLost); break;
                }
            }
            return DVRError.NoError;
        }

        /// <summary>
        /// Entry point for archive playback. It either replays from the deliver thread's cache or
        /// closes any existing session and opens a new SDK connection.
        /// </summary>
        public DVRError OpenArchiveConnection(string sessionID, long speed, long timestamp, List<DVRFrameType> listOfFrameTypes)
        {
            // Stopping the pending close first keeps a delayed teardown from running after the
            // session has been reused or replaced.
            _stopArchiveTimer.Stop();
            _archiveStatistikStopWatch.Restart();
            
            if (CanUseCache(speed,timestamp,listOfFrameTypes))
            {
                Log("Reuse Session");
                _archiveStartTimestamp = timestamp;
                _sessionID = sessionID;
                IsRunning = true;
                _deliverThread.Start(_sessionID,timestamp,speed);
                return DVRError.NoError;
            }

            Log("Create new Session");
            // A non-empty id here is a session left open by CloseArchiveConnection whose close
            // timer was just stopped.
            if (_sessionID != "")
            {
                Log("Shutdown old Archive connections and start a new one.");
                CloseArchiveConnectionInternal(_sessionID);
            }
            return OpenArchiveConnectionInternal(sessionID, speed, timestamp, listOfFrameTypes);
            
        }

        /// <summary>
        /// Reuse needs three things: the frame one millisecond before the requested start is
        /// cached, the speed equals the previous one, and the frame-type lists match. The lists are
        /// compared ignoring order, by count and then by membership of each new entry. Because of
        /// this, lists with repeats can match; for example, new {PFrame, PFrame} matches stored
        /// {PFrame, UnknownFrame}.
        /// </summary>
        private bool CanUseCache(long speed, long timestamp, List<DVRFrameType> listFrameTypes)
        {

            if (!_deliverThread.IsInCache(timestamp-1))
            {
                
                Log("Can't use cache. Last Session Frame is not in cache");
                return false;

            }

            // speed is a long and _playbackSpeed a double, so the comparison is numeric after
            // conversion. A speed of 2 matches 2.0.
            if (speed != _playbackSpeed)
            {
                Log("Can't use cache. PlaybackSpeed differs.");
                return false;
            }

            //If has the same memory address they are equal.
            if (listFrameTypes == _requestedFrameTypes) return true;
            //One of them is null
            if  (listFrameTypes == null && _requestedFrameTypes != null) return false;
            if ( listFrameTypes != null && _requestedFrameTypes == null) return false;

            var tmp = _requestedFrameTypes;
            // Different counts end the check early. With equal counts, every new entry must appear
            // in the stored list.
            if (listFrameTypes != null && tmp != null && tmp.Count != listFrameTypes.Count) return false;

            if (listFrameTypes != null)
            {
                foreach (var frame in listFrameTypes)
                {
                    if (!_requestedFrameTypes.Contains(frame)) return false;
                }
            }

            return true;
        }

        

        /// <summary>
        /// Opens a new recorded-stream connection starting at the given millisecond timestamp. The
        /// timestamp is truncated to whole seconds; for example, 1000500 ms gives epoch 1000. For
        /// reverse playback 3 s is added, so with speed -1 it becomes 1003.
        /// </summary>
        public DVRError OpenArchiveConnectionInternal(string sessionID, long speed, long timestamp, List<DVRFrameType> listOfFrameTypes)
        {
            int ret = -1;
            int con = -1;
            _connectionHandle = -1;
            int epoch = (Int32) (timestamp/1000);
            if (speed < 0) epoch += 3;

            // These are stored before the SDK call so that a later CanUseCache compares against
            // this request even if the open fails further down.
            _playbackSpeed = speed;
            _requestedFrameTypes = listOfFrameTypes;
            _archiveStartTimestamp = timestamp;
            
            // The deliver thread is started before the connection exists, so it is ready when the
            // first frame is queued through OnNewFrame.
            _deliverThread.Start(sessionID,timestamp,speed);

            try
            {
                 ret = GamsSDK.tvcc_open_rec_connection_epoch(_serverHandle, ref con, ref _camera, System.IntPtr.Zero,epoch);
            }
            catch (Exception ex)
            {
                Log("Exception: " + ex);
                return DVRError.OtherError;
            }
            
            // Codes -4 and unknown do not return here. They fall through to the handle check
            // below, which decides the result from con.
            if (ret != 0)
            {
                switch (ret)
                {
                    case -1: Log("Generic Error"); return DVRError.OtherError;
                    case -2: Log("Server handle or Input Camera wrong"); return DVRError.OtherError;
                    case -3: Log("Connection Error"); _plugin.Error(DVRError.ConnectionLost); return DVRError.ConnectionLost;
                    case -4: Log("Stream does not exist"); break;
                    case -5: Log("Stream is not available because user is not authorized or because another user is already connected."); return DVRError.AccessDenied;
                    case -701: Log("Generic error"); return DVRError.OtherError;
                    default: Log("Unknown Error"); _plugin.Error(DVRError.ConnectionLost); break;
                }
            }
            // A negative handle clears the stored filter and resets the speed to 1, so the failed
            // request's parameters are no longer stored for reuse.
            if (con < 0)
            {
                _requestedFrameTypes = null;
                _playbackSpeed = 1;
                Log("Connection handle invalid. Can't start archive streaming");
                return DVRError.OtherError;
            }


            // Negative speed selects trend -2. A filter without PFrame selects trend 2, and
            // everything else, including a null filter, selects trend 1. The trend result is not
            // checked.
            if (speed < 0)
            {
                SetTrend(-2);
            }
            else if (_requestedFrameTypes != null && !_requestedFrameTypes.Contains(DVRFrameType.PFrame))
            {
                SetTrend(2);
            }
            else
            {
                SetTrend(1);    
            }
            
            
            // The handle and session id are stored only after success. On the failure paths above,
            // _sessionID stays empty because any older session was closed before this call.
            _connectionHandle = con;

            _mode = AccessMode.ARCHIVE;
            
            IsRunning = true;
            _sessionID = sessionID;
            // Registration with the receiver comes last, after _mode is set to ARCHIVE, so
            // OnNewFrame queues frames instead of sending them live.
            _receiver.RegisterForFrames(this);
            return DVRError.NoError;
        }

        /// <summary>
        /// Does not close the SDK connection. It pauses delivery, logs the session statistics,
        /// clears IsRunning and starts the close timer, so a quick reopen can reuse the cache.
        /// </summary>
        public DVRError CloseArchiveConnection(string sessionID)
        {

            _deliverThread.Pause();
            
            _archiveStatistikStopWatch.Stop();
            
            Log("ArchiveSession: " +  _deliverThread.NumberOfFramesSent+" Frames in this session.");
            Log("ArchiveSession takes : " + _archiveStatistikStopWatch.ElapsedMilliseconds + " ms.");
            Log("ArchiveDuration: " + (_deliverThread.TimestampLastDeliveredFrame -_deliverThread.TimestampFirstDeliveredFrame));
            // For example, 300 frames in 10000 ms logs 30. If no time has elapsed, the
            // floating-point division gives infinity or NaN rather than throwing.
            Log("ArchiveFPS: " +(1000.0 * (float)_deliverThread.NumberOfFramesSent / (float)_archiveStatistikStopWatch.ElapsedMilliseconds));
            Log("ArchiveDropped:" + _deliverThread.DroppedFrames);
            Log("Size PreCache: "+ _deliverThread.DeliveredCache.GetNumberOfFrames());
            Log("Size Cache: " + _deliverThread.ReceivedCache.GetNumberOfFrames());

            // Breaks into an attached debugger only when a session delivered no frames.
            if (_deliverThread.NumberOfFramesSent == 0 && Debugger.IsAttached)
            {
                Debugger.Break();
            }
            
            

            
            IsRunning = false;
            _stopArchiveTimer.Start();


            return DVRError.NoError;
        }

        /// <summary>
        /// Runs on a thread-pool thread 10 s after CloseArchiveConnection, unless an open call
        /// stopped the timer. It closes whatever session id is current at that moment.
        /// </summary>
        public void CloseArchiveConnectionElapsed(object sender, System.Timers.ElapsedEventArgs e )
        {
            Log("CloseConnectionTimerElapsed");
            _stopArchiveTimer.Stop();
            CloseArchiveConnectionInternal(_sessionID);
        }

        /// <summary>
        /// Performs the real archive teardown. With an invalid server or connection handle it only
        /// stops delivery, deregisters and clears the session id, and returns OtherError without
        /// changing IsRunning. Otherwise the handle is passed by ref to the SDK close. If that
        /// close throws, the channel deregisters and resets its state, but the deliver thread is
        /// not stopped.
        /// </summary>
        public DVRError CloseArchiveConnectionInternal(string sessionID)
        {
            if (_serverHandle < 0 || _connectionHandle < 0)
            {
                _deliverThread.Stop();
                _receiver.DeregisterforFrames(this);
                _sessionID = "";
                return DVRError.OtherError;
            }

            IntPtr handle = IntPtr.Zero;

            try
            {
                GamsSDK.tvcc_close_rec_connection(_serverHandle, ref _connectionHandle, ref handle);
            }
            catch (Exception ex)
            {
                Log("Exception: " + ex);
                _receiver.DeregisterforFrames(this);
                _sessionID = "";
                IsRunning = false;
                return DVRError.OtherError;
            }
            _deliverThread.Stop();
            _receiver.DeregisterforFrames(this);
            _deliverThread.Stop();
            _sessionID = "";
            IsRunning = false;
            

            return DVRError.NoError;
        }

        /// <summary>
        /// Opens the live stream. A pending archive close is cancelled and any archive session is
        /// closed at once, so the timer cannot later close a connection while live.
        /// </summary>
        public DVRError OpenLiveConnection()
        {
            _stopArchiveTimer.Stop();
            if (_sessionID != "")
            {
                CloseArchiveConnectionInternal(_sessionID);
            }
            int ret = -1;
            int con = -1;
            _connectionHandle = -1;

            try
            {
                ret = GamsSDK.tvcc_open_live_connection(_serverHandle, ref con, ref _camera, System.IntPtr.Zero,0,0);
            }
            catch (Exception ex)
            {
                Log("Exception: " + ex);
                return DVRError.OtherError;
            }
            
            // Any non-zero code ends in OtherError. Codes -3 and unknown also report
            // ConnectionLost to the plugin.
            if (ret  != 0)
            {
                switch (ret)
                {
                    case -1: Log("Generic Error"); return DVRError.OtherError;
                    case -2: Log("Server handle or Input Camera wrong"); return DVRError.OtherError;
                    case -3: Log("Connection Error"); _plugin.Error(DVRError.ConnectionLost); break;
                    case -4: Log("Stream does not exist"); break;
                    case -701: Log("Generic error"); return DVRError.OtherError;
                    default: Log("Unknown Error"); _plugin.Error(DVRError.ConnectionLost); break;
                }
                return DVRError.OtherError;
            }
            if (con<0)
            {
                Log("Connection handle invalid. Can't start live streaming");
                return DVRError.OtherError;
            }
            _connectionHandle = con;
            
            _mode = AccessMode.LIVE;
            // Clearing the session id means a later archive open does not try to close this live
            // connection as an archive session.
            _sessionID = "";
            _receiver.RegisterForFrames(this);

            IsRunning = true;
            return DVRError.NoError;
        }

        /// <summary>
        /// The frame type is always passed as UnknownFrame. In LIVE mode the frame goes to the
        /// plugin synchronously and the plugin's result is returned. In ARCHIVE mode it is wrapped
        /// in a MediaFrame and queued for the deliver thread, and NoError is returned.
        /// </summary>
        public SolneDor.DVRPluginAPI.DVRError OnNewFrame(int width, int height, Byte[] frameData, long timestamp)
        {
            DVRFrameType frametType = DVRFrameType.UnknownFrame;
            
            switch (this._mode)
            {
                case AccessMode.LIVE : return _plugin.SendLiveFrame(_channelIndex, _codec, frametType, width, height, frameData, timestamp);
                case AccessMode.ARCHIVE : var frm = new MediaFrame(_codec, frametType, width, height, frameData, timestamp);
                                          _deliverThread.AddFrame(frm);
                                          return DVRError.NoError;
                default: Log("OnNewFrame: Unknown Access Mode"); return DVRError.OtherError;
            }
            
        }
        /// <summary>
        /// Closes the live stream. With invalid handles it only deregisters and returns OtherError.
        /// The connection handle is passed by ref to the SDK, and _mode is left unchanged.
        /// </summary>
        public DVRError CloseLiveConnection()
        {
            if (_serverHandle < 0 || _connectionHandle < 0)
            {
                Log("CloseLiveconnection: Parameters invalid");
                _receiver.DeregisterforFrames(this);
                return DVRError.OtherError;
            }

            IntPtr handle = IntPtr.Zero;

            try
            {
                GamsSDK.tvcc_close_live_connection(_serverHandle, ref _connectionHandle, ref handle);
            }
            catch (Exception ex)
            {
                Log("Exception: " + ex);
                _receiver.DeregisterforFrames(this);
                IsRunning = false;
                return DVRError.OtherError;
            }
            _receiver.DeregisterforFrames(this);
            IsRunning = false;
            return DVRError.NoError;
        }

        /// <summary>
        /// Opens the control connection used for pan, tilt and zoom. The flag is set only when the
        /// SDK returns zero or more. Code -701 is checked before the other codes.
        /// </summary>
        private DVRError OpenControlConnection()
        {
            try 
            {
                int ret = -1;
                ret =  GamsSDK.tvcc_open_control_connection(_serverHandle, ref _camera);
                if (ret < 0) 
                {                   
                    if (ret == -701) 
                    {
                        Log("Error recovering data");
                        return DVRError.OtherError;
                    }
                    else 
                    {
                        switch (ret) 
                        {
                            case -1    : Log("Generic error"); return DVRError.OtherError;
                            case -2    : Log("server_handle parameter and/or input camera is not properly initialized"); return DVRError.NotInitialized;
                            case -3    : Log("Error, check camera search parameters"); return DVRError.OtherError;
                            case -4    : Log("Error opening network connection"); return DVRError.OtherError;
                            case -5    : Log("Error reading data on open connection"); return DVRError.OtherError;                        
                            default    : Log("Unknown error login"); return DVRError.OtherError;
                        }
                    }
                }
                else {
                    _isControlConnectionOpen=true;
                    return DVRError.NoError;
                }
            }
            catch (Exception ex)
            {
                Log("Exception: " + ex);
                return DVRError.OtherError;
            }
        }
        
        /// <summary>
        /// A negative SDK result leaves _isControlConnectionOpen true, while an exception clears
        /// it.
        /// </summary>
        private DVRError CloseControlConnection()
        {
            try {
                if (GamsSDK.tvcc_close_control_connection(_serverHandle, ref _camera) < 0) {
                    Log("tvcc_close_control_connection failed.");
                    return DVRError.OtherError;
                }
                _isControlConnectionOpen = false;
                return DVRError.NoError;
            } 
            catch (Exception ex)
            {
                Log("Exception: " + ex);
                _isControlConnectionOpen = false;
                return DVRError.OtherError;
            }
        }
        
        
        /// <summary>
        /// Stores the current camera position in a numeric preset slot from 0 to
        /// MaxNumberOfPresetSlots - 1. "5" is sent with store flag 1 and "20" is rejected as out of
        /// range. Input such as "abc" or null makes Int32.Parse throw, and that exception is caught
        /// here.
        /// </summary>
        public DVRError SetPresetPosition(string PresetSlot)
        {
            int preset = -1;
            try 
            {
                preset = Int32.Parse(PresetSlot);
            }
            catch(Exception ex)
            {
                Log("Can't parse preset string into an int. this device supports only numeric slots. Exception: " + ex);
                return DVRError.OtherError;
            }
            
            if (preset >=0 && preset < MaxNumberOfPresetSlots)
            {
                return SendPresetCommand(preset,true);
            }
            else
            {
                Log("Preset slot number is out of range");
                return DVRError.OtherError;
            }
        }
        
        /// <summary>
        /// Uses the same parsing and range check as SetPresetPosition, but sends store flag 0 so
        /// the camera moves to the slot.
        /// </summary>
        public DVRError GotoPresetPosition(string PresetSlot)
        {
            int preset = -1;
            try 
            {
                preset = Int32.Parse(PresetSlot);
            }
            catch(Exception ex)
            {
                Log("Can't parse preset string into an int. this device supports only numeric slots. Exception: " + ex);
                return DVRError.OtherError;
            }
            
            if (preset >=0 && preset < MaxNumberOfPresetSlots)
            {
                return SendPresetCommand(preset,false);
            }
            else
            {
                Log("Preset slot number is out of range");
                return DVRError.OtherError;
            }
        }
        
        /// <summary>
        /// Returns NoError without calling the SDK.
        /// </summary>
        public DVRError RemovePresetPosition(string PresetSlot)
        {
            return DVRError.NoError;
        }
        
        
        /// <summary>
        /// A storeValue of true maps to 1 and false to 0. Unlike SendContinuesPTZ, this method does
        /// not open the control connection and does not catch SDK exceptions, so they reach the
        /// caller.
        /// </summary>
        private DVRError SendPresetCommand(int number, bool storeValue)
        {
            int set = 0;
            if (storeValue) set = 1;
            
            int ret = GamsSDK.tvcc_control_preset(_serverHandle, ref _camera,  number,  set);
            if (ret < 0) 
            {
                switch (ret)
                {
                    case -1    : Log("Generic error"); return DVRError.OtherError;
                    case -2    : Log("server_handle parameter and/or input camera is not properly initialized"); return DVRError.NotInitialized;
                    case -3    : Log("Error, the follows camera is not controllable"); return DVRError.OtherError;
                    case -4    : Log("PTZ execution error"); return DVRError.OtherError;
                    default    : Log("Unknown error login"); return DVRError.OtherError;
                }

            }
            return DVRError.NoError;
        }
        
        /// <summary>
        /// Opens the control connection on first use and ignores that result. The pan, tilt and
        /// zoom values go to the SDK unchanged, and negative SDK codes map as in SendPresetCommand.
        /// </summary>
        public DVRError SendContinuesPTZ(int pan, int tilt, int zoom)
        {
            if (!_isControlConnectionOpen)
            {
                OpenControlConnection();
            }
            
            try {
                int ret = -1;
                ret =  GamsSDK.tvcc_control_camera(_serverHandle, ref _camera, pan, tilt, zoom);
                if (ret < 0) 
                {
                     switch (ret)
                     {
                        case -1    : Log("Generic error"); return DVRError.OtherError;
                        case -2    : Log("server_handle parameter and/or input camera is not properly initialized"); return DVRError.NotInitialized;
                        case -3    : Log("Error, the follows camera is not controllable"); return DVRError.OtherError;
                        case -4    : Log("Error PTZ execution error"); return DVRError.OtherError;
                        default    : Log("Unknown error login"); return DVRError.OtherError;
                     }

                 }
                return DVRError.NoError;
            
            }
            catch (Exception ex)
            {
                Log("Exception: " + ex);
                return DVRError.OtherError;
            }
        }

        /// <summary>
        /// Passes errors through to the owning plugin.
        /// </summary>
        public void Error(DVRError err)
        {
            _plugin.Error(err);
        }
        
        /// <summary>
        /// Prefixes each message with the channel index; for example, channel 3 logs "DVRChannel: 3
        /// Reuse Session".
        /// </summary>
        public void Log(string text)
        {
            _plugin.Log("DVRChannel: " + _channelIndex + " " + text);    
        }

        
        
    }
}
