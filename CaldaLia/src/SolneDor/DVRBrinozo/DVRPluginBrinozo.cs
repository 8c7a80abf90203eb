/*
 * Logs into a networked video recorder through native SDK calls and keeps the returned server
 * handle. Init builds one channel object per discovered camera, and all of them share a single
 * receive thread. Init has to succeed first: the streaming, PTZ and preset calls check
 * _initialized, and channel lookups happen under _startStopStreamingLock. Shutdown tears things
 * down in reverse order and logs out on a helper thread it waits up to 15 seconds for. Recording
 * availability is answered either by scanning hours and minutes day by day or by one timeline
 * request, chosen by a device capability bit, and results are cached per channel for 60 seconds. A
 * timer polls the device every 10 seconds, and errors and frames leave through the events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

using CaldaLia;

using SolneDor.DVRPluginAPI;
using SolneDor.DVRPluginBase;
using SolneDor.DVRPluginBrinozo;

namespace SolneDor.DVRBrinozo
{
    /// <summary>
    /// DVR plugin for Brinozo DVRs based on the GAMS SDK
    /// </summary>
    // ReSharper disable once CheckNamespace
    public class DVRPluginBrinozo : DVRPlugin
    {
        /// <summary>
        /// -1 means no session. Connect replaces it with the non-negative login result,
        /// LogoutAfterFailedInit resets it to -1, and Shutdown skips closing connections while it
        /// is -1.
        /// </summary>
        private int _serverHandle = -1;
        /// <summary>
        /// Counts every call to SendLiveFrame and SendArchiveFrame, whether or not a handler is
        /// attached.
        /// </summary>
        private int _numberFramesReceived = 0;
        private string _hostname = "";
        private int _port = -1;
        private string _username = "";
        private string _password = "";
        private const bool WriteFramesToFile = false;
        /// <summary>
        /// Shared by Init, Shutdown and every channel lookup in the streaming, PTZ and preset
        /// calls, so the channel list is not rebuilt or cleared while a channel is being used.
        /// </summary>
        private object _startStopStreamingLock = new object();
        /// <summary>
        /// Filled by Init from RetreiveCameraInfo. A camera's index in this list is the channel
        /// number used by every other method, and the list stays null until Init gets that far.
        /// </summary>
        protected List<CaldaLia.Camera> AvailibleCameras;
        private ReceiveThread _frameReceiveThread;
        /// <summary>
        /// Capacity of the native camera array handed to the SDK; the SDK reports how many entries
        /// it actually filled.
        /// </summary>
        private const int MaxCameras = 32;
        /// <summary>
        /// Init appends one channel per camera, with ChannelID equal to the camera's index;
        /// Shutdown clears the list.
        /// </summary>
        private List<DVRChannel> _listChannels = new List<DVRChannel>();
        private bool _initialized = false;
        /// <summary>
        /// Counts consecutive failed polls; it returns to zero after a successful poll or after an
        /// error has been raised.
        /// </summary>
        private int _pingError = 0;
        /// <summary>
        /// Incremented only on the new recording API path; GetRecordingInfo consults the cache only
        /// once this is non-zero.
        /// </summary>
        private long _recordingInfosCalled = 0;
        /// <summary>
        /// Capability bitmask stored by GetDeviceCapabilities: bit 4 selects the new recording API,
        /// bit 3 is reported as fast forward/rewind support.
        /// </summary>
        private uint _deviceCapabilities = 0;
        /// <summary>
        /// Set by SetDVRModel; Connect logs in without saving credentials when it is 3 or 4.
        /// </summary>
        private int _selectedModelID;
        /// <summary>
        /// Written by LogoutThreadProc and read by Shutdown after the logout thread has been
        /// joined.
        /// </summary>
        DVRError _logoutThreadResult = DVRError.NoError;
        private System.Threading.Timer _pingDeviceTimer = null;
        /// <summary>
        /// Keyed by channel index, with one entry per camera created in Init; entries are replaced
        /// by AddRangesToCache.
        /// </summary>
        protected Dictionary<int, RangeCacheEntry> CachedRanges;

        

        #region Event Handlers
        /// <summary>
        /// Event for logging debug messages
        /// </summary>
        public event Action<string> LogEvent;

        /// <summary>
        /// Event that is triggered when an error occurs
        /// </summary>
        public event Action<DVRError> ErrorEvent;

        /// <summary>
        /// Event that is triggered when an error at a connection occurs
        /// </summary>
        public event Action<int, DVRError> ChannelErrorEvent;

        /// <summary>
        /// Event for sending Live Frame
        /// </summary>
        public event OnReceiveLiveFrameDelegate OnLiveFrameEvent;

        /// <summary>
        /// Event for sending Archive Frame
        /// </summary>
        public event OnReceiveArchiveFrameDelegate OnArchiveFrameEvent;
        #endregion

        #region GAMS SDK
        /// <summary>
        /// Both members are static, so every plugin instance in the process shares them and SDK
        /// initialization runs once per process.
        /// </summary>
        private static object InitLock = new object();
        static bool GamsSDKInitialized = false;
        /// <summary>
        /// Reads the SDK version first, then initializes the SDK; an exception in either step
        /// returns false. The shared flag is set only after both steps succeed, so a failed attempt
        /// is retried on the next call.
        /// </summary>
        private bool InitGamsSDK()
        {
            lock (InitLock)
            {
                if (GamsSDKInitialized)
                    return true;

                // Filled in by reference by the version call; only its major and minor fields are
                // logged.
                version_no gams = new version_no();
                try
                {
                    GamsSDK.tvcc_getversion(ref gams);
                    String version = "GAMSSDK: Mayor Version : " + gams.major + " Minor Version: " + gams.minor;
                    Log(version);
                }
                catch (Exception e)
                {
                    Log("Exception getting Version Number: " + e);
                    return false;
                }

                Log("Initialize GAMSSDK");

                try
                {
                    GamsSDK.tvcc_init();
                }
                catch (Exception e)
                {
                    Log("Failed tvcc_init: " + e + e.StackTrace);
                    return false;
                }

                GamsSDKInitialized = true;
                return true;
            }
        }
        #endregion

        #region DVR Plugin Base Settings
        /// <summary>
        /// Gets if the DVR needs a second instance for archive acces
        /// </summary>
        /// <returns>Second instance</returns>
        public bool NeedsSecondInstanceForArchiveAccess()
        {
            return true;
        }

        /// <summary>
        /// Gets if the device/plugin only supports integers as presetnames
        /// </summary>
        /// <returns></returns>
        public bool DeviceCanOnlySaveIntergersInPresets()
        {
            return true;
        }

        /// <summary>
        /// Initializes the DVR
        /// </summary>
        /// <returns>DVRError</returns>
        public virtual DVRError Init()
        {
            // The whole sequence runs under the lock that Shutdown and the channel calls also
            // take. Connect must come first because each later SDK call needs _serverHandle. Every
            // failure after login goes through LogoutAfterFailedInit, so the session is released
            // and the handle reset.
            lock (_startStopStreamingLock)
            {
                // Init GAMS SDK
                InitGamsSDK();

                // A Connect failure returns directly because no session exists yet to log out of.
                DVRError error = Connect();
                if (error != DVRError.NoError)
                    return error;
                error = SetFrameFormat();
                if (error != DVRError.NoError)
                    return LogoutAfterFailedInit(error);

                // The SDK is asked to use the client time format; any return other than
                // TVCC_NO_ERROR aborts Init.
                if (GamsSDK.tvcc_set_time_format((int)time_format.TVCC_TIME_FORMAT_CLIENT) != (int)login_errors.TVCC_NO_ERROR)
                {
                    return LogoutAfterFailedInit(DVRError.UnexpectedPluginError);
                }

                EnableArchiveStreamsAsFastAsPossible();

                // This must run before any recording query or CanPlayBackwards call, because those
                // read the stored capability mask.
                error = GetDeviceCapabilities();
                if (error != DVRError.NoError)
                    return LogoutAfterFailedInit(error);

                // A null result covers an SDK error, a device reporting zero cameras, and any
                // exception during marshalling; in each case Init fails.
                AvailibleCameras = RetreiveCameraInfo();

                if (AvailibleCameras == null)
                    return LogoutAfterFailedInit(DVRError.UnexpectedPluginError);

                //Init Range Cache
                CachedRanges = new Dictionary<int, RangeCacheEntry>();
                // The empty cache entries let CheckCache index CachedRanges by channel number
                // without finding the key missing.
                for (int i = 0; i < AvailibleCameras.Count; i++)
                {
                    CachedRanges[i] = new RangeCacheEntry();
                }

                // Create Receive Thread
                _frameReceiveThread = new ReceiveThread(_serverHandle);
                _frameReceiveThread.LogEvent += Log;
                _frameReceiveThread.ErrorEvent += Error;

                // A timer left over from an earlier Init is disposed before the new one is
                // created.
                if (_pingDeviceTimer != null)
                {
                    _pingDeviceTimer.Change(0, 0);
                    _pingDeviceTimer.Dispose();
                    _pingDeviceTimer = null;
                }

                // Channel i wraps camera i, which keeps ChannelID equal to the list index that the
                // bound checks assume.
                for (int i = 0; i < AvailibleCameras.Count; i++)
                {
                    DVRChannel newChannel = new DVRChannel(this, _frameReceiveThread, AvailibleCameras[i], _serverHandle, i);
                    _listChannels.Add(newChannel);
                }

                // Create Ping Thread
                _pingError = 0;
                _pingDeviceTimer = new System.Threading.Timer(PingDevice);
                // A due time of 0 makes the first poll run at once; after that it repeats every
                // 10,000 ms on a thread-pool thread.
                _pingDeviceTimer.Change(0, 10000);

                // Set last, and only when every step above succeeded; the other public calls
                // refuse to work while it is false.
                _initialized = true;
            }
            return DVRError.NoError;
        }

        /// <summary>
        /// Exceptions from logout are logged rather than thrown, so the caller still receives the
        /// original Init error. The handle is reset either way.
        /// </summary>
        private DVRError LogoutAfterFailedInit(DVRError error)
        {
            try
            {
                GamsSDK.tvcc_logout(_serverHandle);
            }
            catch (Exception e)
            {
                Log("Init: Logout Exception: " + e);
            }
            _serverHandle = -1;
            return error;
        }

        /// <summary>
        /// Writes the raw frame bytes to a file in the current working directory, named from the
        /// frame and channel numbers. FileMode.Create overwrites an existing file with the same
        /// name, and write errors are only logged.
        /// </summary>
        public void DumpFrameToFile(int channelNumber, long frameNumber, byte[] imageData)
        {
            try
            {
                using (var stream = new FileStream("FrameData" + frameNumber + "Channel" + channelNumber + ".bin", FileMode.Create, FileAccess.Write))
                {
                    stream.Write(imageData, 0, imageData.Count());
                }
            }

            catch (Exception e)
            {
                Log("Exception getting frame: " + e);
            }
        }

        /// <summary>
        /// Connect to Brinozo DVR
        /// </summary>
        private DVRError Connect()
        {
            // Credentials are saved by default; model IDs 3 and 4 switch to not saving them.
            int login_result = (int)login_errors.TVCC_NO_ERROR;

            int save_credential = (int)save_creds_option.CRED_SAVE;

            if(_selectedModelID == 3 || _selectedModelID == 4)
            {
                save_credential = (int)save_creds_option.CRED_NO_SAVE;
            }

            try
            {
                login_result = GamsSDK.tvcc_login_extended(_hostname, _port, _username, _password, save_credential);
            }
            catch (Exception e)
            {
                Log("Login Exception: " + e);
                return DVRError.UnexpectedPluginError;
            }

            // A non-negative result is the server handle, and a negative one is an error code.
            // TVCC_PARAM_ERROR is reported as CannotConnect, and codes not listed become
            // UnexpectedPluginError.
            if (login_result < 0)
            {
                //Fehler Behandlung
                switch (login_result)
                {
                    case (int)login_errors.TVCC_GEN_ERROR:
                        Log("Generic error");
                        return DVRError.UnexpectedPluginError;
                    case (int)login_errors.TVCC_PARAM_ERROR:
                        Log("Can't connect to server");
                        return DVRError.CannotConnect;
                    case (int)login_errors.TVCC_INVALID_CREDENTIALS:
                        Log("Username or password wrong");
                        return DVRError.InvalidCredentials;
                    default:
                        Log("Unknown error login");
                        return DVRError.UnexpectedPluginError;
                }
            }
            _serverHandle = login_result;
            return DVRError.NoError;
        }

        /// <summary>
        /// The SDK call returns the format now in effect, so any value other than the compressed
        /// format counts as failure.
        /// </summary>
        private DVRError SetFrameFormat()
        {
            try
            {
                if (GamsSDK.tvcc_set_frame_format(_serverHandle, (int)frame_formats.TVCC_FRAME_COMPRESSED) != (int)frame_formats.TVCC_FRAME_COMPRESSED)
                {
                    Log("tvcc_set_frame_format can't set to receive compressed Frames");
                    return DVRError.UnexpectedPluginError;
                }
            }
            catch (Exception e)
            {
                Log("tvcc_set_frame_format exception: " + e);
                return DVRError.UnexpectedPluginError;
            }
            return DVRError.NoError;
        }

        /// <summary>
        /// Beende den FrameReceive Thread
        /// </summary>
        /// <returns>DVRError</returns>
        public DVRError Shutdown()
        {
            // Order matters. The timer is stopped first so no poll runs against a handle being
            // released. Then running channels are closed, all SDK connections closed, the receive
            // thread stopped, the plugin marked uninitialized, and finally the session is logged
            // out.
            lock (_startStopStreamingLock)
            {
                if (!_initialized)
                {
                    Log("Can't Shutdown a Plugin that wasn't started before.");
                    return DVRError.UnexpectedPluginError;
                }

                if (_pingDeviceTimer != null)
                {
                    _pingDeviceTimer.Change(0, 0);
                    _pingDeviceTimer.Dispose();
                    _pingDeviceTimer = null;
                }

                try
                {
                    // Close all Live Channels
                    foreach (DVRChannel channel in _listChannels)
                    {
                        if (channel.IsRunning)
                            channel.CloseLiveConnection();
                    }
                    
                    // After clearing, a channel lookup finds nothing until Init runs again.
                    _listChannels.Clear();

                    if (_serverHandle != -1)
                    {
                        try
                        {
                            if (GamsSDK.tvcc_close_all_connections(_serverHandle) < 0)
                            {
                                Log("Error tvcc_close_all_connections");
                            }
                        }
                        catch (Exception e)
                        {
                            Log("Shutdown: Exception: " + e);
                        }
                    }

                    if (_frameReceiveThread != null)
                    {
                        _frameReceiveThread.StopReceiveThread();
                        _frameReceiveThread.LogEvent -= Log;
                        _frameReceiveThread.ErrorEvent -= Error;
                        _frameReceiveThread = null;
                    }

                    _initialized = false;

                    // Logout runs on its own background thread so a hanging native call blocks
                    // Shutdown for at most 15 seconds and does not keep the process alive.
                    var thLogout = new System.Threading.Thread(LogoutThreadProc);
                    thLogout.IsBackground = true;
                    thLogout.Start();

                    // Join returns true only when the thread has finished within 15,000 ms, and in
                    // that case the thread has already written _logoutThreadResult.
                    if (thLogout.Join(15000))
                        return _logoutThreadResult;
                    else
                    {
                        Log("Logout Thread does not exist in 15 sec. Kill Logout thread.");
                        thLogout.Abort();
                        thLogout = null;
                        return DVRError.UnexpectedPluginError;
                    }

                    
                }
                catch (Exception e)
                {
                    Log("Exception in Shutdown: " + e);
                    return DVRError.UnexpectedPluginError;
                }
            }
        }

        /// <summary>
        /// Timer callback, run on a thread-pool thread without taking the lock. Only consecutive
        /// failures count: with fail, fail, success, fail the counter ends at 1. Three failures in
        /// a row raise NotConnected once and reset the counter, so the next report needs three more
        /// failures.
        /// </summary>
        public void PingDevice(object state)
        {
            try
            {
                int result = GamsSDK.tvcc_poll(_serverHandle);

                if (result < 0)
                {
                    _pingError++;

                    //Critical Error trigger Failover and Plugin wird neu gestartet
                    if (_pingError >= 3)
                    {
                        Log("tvcc_poll failed 3 times. Send Error to DM. ErrorCode: " + result);
                        Error(DVRError.NotConnected);
                        _pingError = 0;
                    }
                    else
                    {
                        Log("tvcc_poll failed " + _pingError + " times.");
                    }
                }
                else
                {
                    _pingError = 0;
                }
            }
            catch (Exception e)
            {
                Log("Ping Device: Exception: " + e);
            }   
        }

        /// <summary>
        /// A negative logout result sets UnexpectedPluginError. An exception is only logged, so
        /// that path still ends with NoError.
        /// </summary>
        public void LogoutThreadProc()
        {
            try
            {
                if (GamsSDK.tvcc_logout(_serverHandle) < 0)
                {
                    Log("Error while shutting down");
                    _logoutThreadResult = DVRError.UnexpectedPluginError;
                    return;
                }

                Log("Successfully close connection to server.");
            }
            catch (Exception e)
            {
                Log("Shutdown: Exception: " + e);
            }

            _logoutThreadResult = DVRError.NoError;
        }

        /// <summary>
        /// Builds a native array of 32 pointers, each pointing to its own native block that holds a
        /// default Camera struct. The SDK fills the structs and overwrites the count. All 32 slots
        /// are copied back and all native memory is freed before the result is checked, and only
        /// the first count entries are returned.
        /// </summary>
        protected virtual List<CaldaLia.Camera> RetreiveCameraInfo()
        {
            int getCameraResult = -1;
            try
            {
                int numberOfCameras = MaxCameras;    // Definiere 32 Kameras als Maximum

                List<IntPtr> listPtrForDispose = new List<IntPtr>();

                Camera[] arrCameras = new Camera[numberOfCameras];
                // The array holds one pointer per slot, e.g. 32 × 8 = 256 bytes in a 64-bit
                // process.
                IntPtr pArray = Marshal.AllocHGlobal(IntPtr.Size * numberOfCameras);

                int index = 0;
                foreach (var camera in arrCameras)
                {
                    IntPtr p = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Camera)));
                    listPtrForDispose.Add(p);
                    // fDeleteOld is false because each block is freshly allocated and holds no
                    // earlier struct.
                    Marshal.StructureToPtr(camera, p, false);
                    Marshal.WriteIntPtr(pArray, (index * IntPtr.Size), p);
                    ++index;
                }

                // numberOfCameras goes in as the capacity (32) and comes back as the number of
                // cameras the SDK reports.
                getCameraResult = GamsSDK.tvcc_get_cameras(_serverHandle, pArray, ref numberOfCameras);

                // Every slot is read back, not only the reported count, since the count is trusted
                // only after the checks below.
                for (int i = 0; i < arrCameras.Length; i++)
                {
                    Camera c2 = (Camera)Marshal.PtrToStructure(Marshal.ReadIntPtr(pArray, (i * IntPtr.Size)),
                                                               typeof(Camera));
                    arrCameras[i] = c2;
                }


                // The native blocks are released here, before the result checks, so the error
                // returns below do not skip the cleanup.
                Marshal.FreeHGlobal(pArray);
                foreach (var ptr in listPtrForDispose)
                {
                    Marshal.FreeHGlobal(ptr);
                }

                if (getCameraResult < 0)
                {
                    Log("Error getting cameras");
                    return null;
                }

                // A device reporting zero cameras is treated as a failure, which makes Init fail.
                if (numberOfCameras <= 0)
                {
                    Log("The DVR has no active cameras");
                    return null;
                }

                Log("DVR supports up to " + numberOfCameras + " cameras.");
                for (int i = 0; i < numberOfCameras; i++)
                {
                    Log("Camera Id   : " + arrCameras[i].id);
                    Log("Camera Name : " + arrCameras[i].camera_name);
                    Log("Coder Name : " + arrCameras[i].coder_name);
                    Log("Camera Status : " + arrCameras[i].status);
                }

                var listCameras = new List<Camera>();

                // Only the first numberOfCameras entries are kept; list index i becomes channel
                // number i.
                for (int i = 0; i < numberOfCameras; i++)
                {
                    listCameras.Add(arrCameras[i]);
                }
                
                return listCameras;
            }
            catch (Exception e)
            {
                Log("Exception getting Cameras: " + e);
                return null;
            }
        }

        /// <summary>
        /// Only logs the result code; nothing else in the plugin reacts to it.
        /// </summary>
        public void OnGamsSDKConnect(int result)
        {
            Log("OnGamsSDKConnect: Result was: " + result);
        }

        public void OnGamsSDKDisconnect(int result)
        {
            Log("OnGamsSDKDisconnect: Result was: " + result);
        }


        public string PluginManufacture { get { return "Brinozo"; } }

        public string PluginName { get { return "BrinozoDVR"; } }

        public string PluginVersion { get { return "1.0"; } }

        public string PluginUUID { get { return "3561F84B-89B2-4D45-97B3-BB7FF8C895D7"; } }

        /// <summary>
        /// Stored only; Connect reads these values, so they must be set before Init.
        /// </summary>
        public void SetExternalServiceParameters(string hostOrIP, int port)
        {
            this._hostname = hostOrIP;
            this._port = port;
        }

        public void SetCredentials(string username, string password)
        {
            this._username = username;
            this._password = password;
        }

        /// <summary>
        /// Only stored; Connect compares it when choosing whether the SDK saves credentials.
        /// </summary>
        public void SetDVRModel(int modelID)
        {
            this._selectedModelID = modelID;
        }

        /// <summary>
        /// Without subscribers the message is dropped. Handlers run synchronously on the caller's
        /// thread, which may be the ping timer or the receive thread.
        /// </summary>
        public void Log(string text)
        {
            if (LogEvent != null)
                LogEvent(text);
        }

        /// <summary>
        /// Called from the ping timer and from the receive thread, so subscribers may be invoked
        /// off the host's own thread.
        /// </summary>
        public void Error(DVRError errorCode)
        {
            if (ErrorEvent != null)
                ErrorEvent(errorCode);
        }

        public void ChannelError(int channelNumber, DVRError errorCode)
        {
            if (ChannelErrorEvent != null)
                ChannelErrorEvent(channelNumber, errorCode);
        }

        /// <summary>
        /// Returns the handler's result; with several subscribers, the value from the last one
        /// invoked is returned. No subscriber, or an exception in a handler, yields
        /// UnexpectedPluginError.
        /// </summary>
        public DVRError SendLiveFrame(int channelNumber, DVRPluginAPI.DVRCodec codec, DVRPluginAPI.DVRFrameType framerType, int width, int height, byte[] frameData, long timestamp)
        {
            try
            {

                _numberFramesReceived++;

                if (OnLiveFrameEvent != null)
                    return OnLiveFrameEvent(channelNumber, codec, framerType, width, height, frameData, timestamp);
                else
                    Log("Can't send Frame. OnNewFrameEvent has no delegates added.");
            }
            catch (Exception e)
            {
                Log("Exception  in sendFrame: " + e);
            }
            return DVRError.UnexpectedPluginError;
        }

        /// <summary>
        /// Same flow as SendLiveFrame, plus the archive session ID, which is passed through
        /// unchanged.
        /// </summary>
        public DVRError SendArchiveFrame(int channelNumber, string sessionID, DVRPluginAPI.DVRCodec codec, DVRPluginAPI.DVRFrameType framerType, int width, int height, byte[] frameData, long timestamp)
        {
            try
            {
                _numberFramesReceived++;

                if (OnArchiveFrameEvent != null)
                    return OnArchiveFrameEvent(channelNumber, sessionID, codec, framerType, width, height, frameData, timestamp);
                else
                    Log("Can't send Frame. OnNewFrameEvent has no delegates added.");
            }
            catch (Exception e)
            {
                Log("Exception  in sendFrame: " + e);
            }
            return DVRError.UnexpectedPluginError;
        }


        #region Specification
        /// <summary>
        /// Contains a list of all supported Models NOTE: The first available Model should be the default selected item in the dialog
        /// </summary>
        public List<DVRPluginAPI.DVRModel> SupportedModels
        {
            // Builds a new list on every access, containing one model with ID 0 and default port
            // 6783.
            get
            {
                List<DVRModel> listModels = new List<DVRModel>();
                DVRModel model = new DVRModel();
                model.ModelID = 0;
                model.ModelName = "EV Series";
                model.DefaultIP = "";
                model.DefaultPort = 6783;
                model.DefaultUsername = "Amministratore";
                model.DefaultPassword = "12345";
                listModels.Add(model);
                return listModels;
            }
        }
        #endregion

        #region Live Functions
        /// <summary>
        /// Gets the number of channels of the device
        /// </summary>
        /// <returns></returns>
        public virtual int GetNumberOfChannels()
        {
            // Returns 0 before Init has filled the camera list. GetRecordingRangeNew passes this
            // count to the range parser.
            if (AvailibleCameras == null)
            {
                Log("Availible Cameras == null");
                return 0;
            }

            return AvailibleCameras.Count;
        }

        /// <summary>
        /// Logs the failure and forwards it unchanged through ErrorEvent.
        /// </summary>
        public void OnErrorReceiveThread(DVRError error)
        {
            Log("Error in Receive Thread");
            Error(error);
        }

        /// <summary>
        /// The initialized flag and the upper bound are checked before the lock is taken. Valid
        /// channels run from 0 to Count-1. A negative number passes the check, Find returns null,
        /// and the resulting exception is caught and reported as UnexpectedPluginError.
        /// </summary>
        public DVRError StartLiveStreaming(int channelNumber)
        {
            try
            {
                if(!_initialized)
                {
                    Log("Can't start Livestreaming if the init wasn't called or failed before.");
                    return DVRError.UnexpectedPluginError;
                }

                // With 4 cameras, channel 3 is accepted and channel 4 is rejected, since 4 > 4 -
                // 1.
                if (channelNumber > AvailibleCameras.Count - 1)
                {
                    Log("Open Stream failed because channelIndex is bigger than available channels. Index was: " + channelNumber + "Device has only: " + AvailibleCameras.Count + " Channels");
                    return DVRError.UnexpectedPluginError;
                }

                Log("Start Live Streaming Channel: " + channelNumber);

                lock (_startStopStreamingLock)
                {
                    // ChannelID equals the camera's list index because Init created channel i for
                    // camera i.
                    DVRChannel dvrChannel = _listChannels.Find(element => element.ChannelID == channelNumber);

                    //Close Channel wenn es schon offen ist, wird nicht geschlossen von der Hoststation
                    if (dvrChannel.IsRunning)
                    {
                        Log("Channel was already started. Please Stop a channel before start the same channel again. Automatically stop now the old channel.");
                        dvrChannel.CloseLiveConnection();
                    }

                    DVRError result = dvrChannel.OpenLiveConnection();
                    if (result != DVRError.NoError)
                    {
                        Log("Can't start Live streaming. ErrorCode: " + result.ToString());
                        return result;
                    }
                }

                return DVRError.NoError;
            }
            catch (Exception e)
            {
                Log("Exception StartLiveStream: " + e);
            }
            return DVRError.UnexpectedPluginError;
        }


        /// <summary>
        /// Stopping a channel that is not running returns NoError, so repeated stops are harmless.
        /// </summary>
        public DVRError StopLiveStreaming(int channelNumber)
        {

            try
            {
                if (!_initialized)
                {
                    Log("Can't stop Livestreaming if the init wasn't called or failed before.");
                    return DVRError.UnexpectedPluginError;
                }

                if (channelNumber > AvailibleCameras.Count - 1)
                {
                    Log("Stop Stream failed because channelIndex is bigger than available channels. Index was: " + channelNumber + "Device has only: " + AvailibleCameras.Count + " Channels");
                    return DVRError.UnexpectedPluginError;
                }

                Log("Stop Live Streaming Channel: " + channelNumber);

                lock (_startStopStreamingLock)
                {
                    DVRChannel dvrChannel = _listChannels.Find(element => element.ChannelID == channelNumber);

                    // Close Connection if it is open
                    if (dvrChannel.IsRunning)
                    {
                        dvrChannel.CloseLiveConnection();
                    }
                    else
                    {
                        Log("StopStream ignored. Channel " + channelNumber + " not running.");
                        return DVRError.NoError;
                    }
                    return DVRError.NoError;
                }

            }
            catch (Exception e)
            {
                Log("StopLiveStreaming Exception: " + e);
                return DVRError.UnexpectedPluginError;
            }
        }
        #endregion

        public int ConnectionsAllowedPerProcess
        {
            get
            {
                // A fixed limit; nothing else in the plugin checks or enforces it.
                return 50;
            }
        }

        /// <summary>
        /// The string is ignored.
        /// </summary>
        public void SetPluginSpecificInitializationString(string initString)
        {
            //NOT SUPPORTED
        }

        /// <summary>
        /// Retrieves the recording days of a month as a string
        /// </summary>
        /// <param name="cam">Camara</param>
        /// <param name="year">Year</param>
        /// <param name="month">Month</param>
        /// <param name="days">Recording days</param>
        /// <returns></returns>
        public DVRError GetRecordingMDays(CaldaLia.Camera cam, int year, int month, out string days)
        {
            days = "";
            IntPtr ptrHours = IntPtr.Zero;
            int length = 0;
            // cam is passed by reference because the native signature takes a pointer to the
            // Camera struct.
            int tvcc_result = GamsSDK.tvcc_get_rec_mdays(_serverHandle, ref cam, year, month, ref ptrHours, ref length);
            if (tvcc_result < 0)
            {
                switch (tvcc_result)
                {
                    case (int)login_errors.TVCC_GEN_ERROR:
                        Log("Generic error");
                        return DVRError.UnexpectedPluginError;
                    case (int)login_errors.TVCC_PARAM_ERROR:
                        Log("server_handle parameter and/or input camera is not properly initialized");
                        return DVRError.CannotConnect;
                    case (int)login_errors.TVCC_CONNECT_ERROR:
                        Log("Connection Error");
                        return DVRError.CannotConnect;
                    case (int)login_errors.TVCC_NO_DATA:
                        Log("there are no recordings on the specified day for the specified camera");
                        return DVRError.NoError;
                    case (int)login_errors.TVCC_ACCESS_DENIED:
                        Log("stream is not available because user is not authorized or because another user is already connected");
                        return DVRError.NotAuthorized;
                    case (int)login_errors.TVCC_OUT_OF_MEMORY:
                        Log("unable to allocate memory for the data array");
                        return DVRError.UnexpectedPluginError;
                    default:
                        Log("Unknown error tvcc_get_rec_mdays");
                        return DVRError.UnexpectedPluginError;
                }
            }

            days = Marshal.PtrToStringAnsi(ptrHours, length);
            return DVRError.NoError;
        }

        /// <summary>
        /// Retrieves recording hours in a space seperated string
        /// </summary>
        /// <param name="cam">Camara</param>
        /// <param name="date">Date as DDMMYYYY</param>
        /// <param name="hours">Recording hours</param>
        /// <returns></returns>
        public virtual DVRError GetRecordingHours(CaldaLia.Camera cam, string date, out string hours)
        {
            hours = "";
            IntPtr ptrHours = IntPtr.Zero;
            int length = 0;
            int tvcc_result = GamsSDK.tvcc_get_rec_hours(_serverHandle, ref cam, date, ref ptrHours, ref length);
            if (tvcc_result < 0)
            {
                switch (tvcc_result)
                {
                    case (int)login_errors.TVCC_GEN_ERROR:
                        Log("Generic error");
                        return DVRError.UnexpectedPluginError;
                    case (int)login_errors.TVCC_PARAM_ERROR:
                        Log("server_handle parameter and/or input camera is not properly initialized");
                        return DVRError.CannotConnect;
                    case (int)login_errors.TVCC_CONNECT_ERROR:
                        Log("Connection Error");
                        return DVRError.CannotConnect;
                    case (int)login_errors.TVCC_NO_DATA:
                        Log("there are no recordings on the specified day for the specified camera");
                        hours = "";
                        return DVRError.NoError;
                    case (int)login_errors.TVCC_ACCESS_DENIED:
                        Log("stream is not available because user is not authorized or because another user is already connected");
                        return DVRError.NotAuthorized;
                    case (int)login_errors.TVCC_OUT_OF_MEMORY:
                        Log("unable to allocate memory for the data array");
                        return DVRError.UnexpectedPluginError;
                    default:
                        Log("Unknown error tvcc_get_rec_hours");
                        return DVRError.UnexpectedPluginError;
                }
            }

            hours = Marshal.PtrToStringAnsi(ptrHours, length);
            return DVRError.NoError;
        }

        /// <summary>
        /// Splits on single spaces and skips empty pieces, which come from doubled spaces. Tokens
        /// that fail to parse are written to the console and skipped, so "0 1  x 13" becomes [0, 1,
        /// 13].
        /// </summary>
        private static List<int> StringToIntList(string hours)
        {
            string[] splitted = hours.Split(' ');
            List<int> listHours = new List<int>();
            foreach (string s in splitted)
            {
                if (s.Length > 0)
                {
                    try
                    {
                        int i = Int32.Parse(s);
                        listHours.Add(i);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Exception: " + e);
                    }
                }
            }
            return listHours;
        }

        /// <summary>
        /// Returns the recording minutes as a space seperated string
        /// </summary>
        /// <param name="cam">Camera</param>
        /// <param name="date">Date as DDMMYYYY</param>
        /// <param name="hour">Hour for minutes</param>
        /// <param name="minutes">string</param>
        /// <returns></returns>
        public virtual DVRError GetRecordingMinutes(CaldaLia.Camera cam, string date, int hour, out string minutes)
        {
            minutes = "";
            IntPtr ptrHours = IntPtr.Zero;
            int length = 0;
            int tvcc_result = GamsSDK.tvcc_get_rec_minutes(_serverHandle, ref cam, date, hour, ref ptrHours, ref length);

            if (tvcc_result < 0)
            {
                switch (tvcc_result)
                {
                    case (int)login_errors.TVCC_GEN_ERROR:
                        Log("Generic error");
                        return DVRError.UnexpectedPluginError;
                    case (int)login_errors.TVCC_PARAM_ERROR:
                        Log("server_handle parameter and/or input camera is not properly initialized");
                        return DVRError.CannotConnect;
                    case (int)login_errors.TVCC_CONNECT_ERROR:
                        Log("Connection Error");
                        return DVRError.CannotConnect;
                    case (int)login_errors.TVCC_NO_DATA:
                        Log("there are no recordings on the specified day for the specified camera");
                        return DVRError.NoError;
                    case (int)login_errors.TVCC_ACCESS_DENIED:
                        Log("stream is not available because user is not authorized or because another user is already connected");
                        return DVRError.NotAuthorized;
                    case (int)login_errors.TVCC_OUT_OF_MEMORY:
                        Log("unable to allocate memory for the data array");
                        return DVRError.UnexpectedPluginError;
                    default:
                        Log("Unknown error tvcc_get_rec_minutes");
                        return DVRError.UnexpectedPluginError;
                }
            }

            minutes = Marshal.PtrToStringAnsi(ptrHours, length);
            return DVRError.NoError;
        }

        /// <summary>
        /// Returns all resource ranges in a given time interval Min Granularity is 10 minutes (EV Series Models)
        /// </summary>
        /// <param name="from">From is taken into account</param>
        /// <param name="to">To is not taken into account</param>
        /// <param name="ranges">List of Ranges</param>
        /// <returns></returns>
        public DVRError GetRecordingInfo(int channelNumber, long from, long to, out List<DVRRange> ranges)
        {
            if (from == -1 && to == -1)
            {
                from = TimeConverter.DateTimeToLong(DateTime.Today);
                to = TimeConverter.DateTimeToLong(DateTime.Today + TimeSpan.FromDays(1)) - 1;
            }

            DateTime fromAsDate = TimeConverter.LongToDateTime(from);
            // A span over one day only logs a warning here; the old path then scans every day,
            // while the new path rejects the request.
            if ((TimeConverter.LongToDateTime(to) - fromAsDate) > TimeSpan.FromDays(1))
            {
                Log("WARNING: GetRecordingRange query for more than 1 day. This is VERY slow on Brinozo DVRs. Please do ask for time ranges bigger than one day");
            }

            if (_recordingInfosCalled != 0)
            {
                if (CheckCache(channelNumber, from, to))
                {
                    return GetRangeFromCache(channelNumber, out ranges);
                }
            }
            if (!SupportsNewRecordingAPI())
            {
                return GetRecordingRangeOld(channelNumber, from, to, out ranges);
            }
            else
            {
                _recordingInfosCalled++;
                return GetRecordingRangeNew(channelNumber, from, to, out ranges);
            }
        }

        /// <summary>
        /// Walks day by day from the start date until curDate reaches end, scanning all 24 hours of
        /// each day regardless of the exact from/to times. A recorded 10-minute slot opens a range
        /// if none is open. A missing slot, or a missing hour, closes the open range 1 ms before
        /// that time. Stop == -1 marks a range still open.
        /// </summary>
        public DVRError GetRecordingRangeOld(int channelNumber, long from, long to, out List<DVRRange> ranges)
        {
            var camera = AvailibleCameras[channelNumber];
            ranges = null;
            string hours;
            DateTime start = TimeConverter.LongToDateTime(from);
            DateTime end = TimeConverter.LongToDateTime(to);
            // Both curDate and firstDayStart are midnight of the start day, so every slot time
            // below is an offset from the same instant.
            DateTime curDate = new DateTime(start.Year, start.Month, start.Day);
            long firstDayStart = TimeConverter.DateTimeToLong(start.Date);
            int j = 0;
            long curTime = 0;
            int granulariyInMinutes = 10;
            List<DVRRange> curRange = new List<DVRRange>();
            // As a do-while, the loop scans at least one day even when end is not after start.
            do
            {
                // The date string is in day-month-year order, as the SDK's hour and minute queries
                // take it.
                string yyyymmdd = curDate.ToString("ddMMyyyy");
                GetRecordingHours(camera, yyyymmdd, out hours);
                List<int> h = StringToIntList(hours);
                for (long i = 0; i < 24; ++i)
                {
                    // Example: hour 2 lists minutes "0 10 20". Slot 0 opens a range at 02:00, and
                    // slots 10 and 20 keep it open. Slot 30 is missing, so the range stops at
                    // 02:30 minus 1 ms, and slots 40 and 50 change nothing.
                    if (h.Contains((int)i))
                    {
                        string minutes;
                        GetRecordingMinutes(camera, yyyymmdd, (int)i, out minutes);
                        List<int> m = StringToIntList(minutes);

                        for (long k = 0; k < 60; k += granulariyInMinutes)
                        {
                            // Each 10-minute slot's time is derived from midnight of the first
                            // day. With j=1, i=2, k=30:
                            // (1*1440 + 120 + 30) minutes * 60000 = 95,400,000 ms past that midnight.
                            curTime = firstDayStart + ((j * 24 * 60) + (i * 60) + k) * 60 * 1000;
                            if (m.Contains((int)k))
                            {
                                // A new range starts only when the list is empty or its last range
                                // already has both ends set; otherwise the open range simply
                                // continues.
                                if (curRange.Count == 0 || (curRange[curRange.Count - 1].Start != (-1) &&
                                    curRange[curRange.Count - 1].Stop != (-1)))
                                {
                                    DVRRange r = new DVRRange();
                                    r.Start = curTime;
                                    curRange.Add(r);
                                }
                            }
                            else
                            {
                                if (curRange.Count != 0)
                                {
                                    var r = curRange[curRange.Count - 1];
                                    if (r.Start != (-1) && r.Stop == (-1))
                                    {
                                        r.Stop = curTime - 1;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // For a hour with no recordings, the slot time is the start of that hour,
                        // so an open range ends 1 ms before it.
                        curTime = firstDayStart + (j * 24 * 60 + i * 60) * 60 * 1000;
                        if (curRange.Count != 0)
                        {
                            var r = curRange[curRange.Count - 1];
                            if (r.Start != (-1) && r.Stop == (-1))
                            {
                                r.Stop = curTime - 1;
                            }
                        }
                    }
                }
                // j counts the days already scanned and is the day offset used in the slot-time
                // formula.
                curDate += TimeSpan.FromDays(1);
                j++;
            } while (curDate < end);

            // After the last day, any range still open is closed one millisecond before the end of
            // the last scanned day, measured from midnight of the first day.
            curTime = firstDayStart + (long)j * 24 * 60 * 60 * 1000;
            if (curRange.Count != 0)
            {
                var r = curRange[curRange.Count - 1];
                if (r.Start != (-1) && r.Stop == (-1))
                {
                    r.Stop = curTime - 1;
                }
            }

            ranges = curRange;
            // The result is cached under the requested from/to, so an identical query within 60
            // seconds can be answered from the cache.
            AddRangesToCache(channelNumber, from, to, ranges);
            return DVRError.NoError;
        }

        /// <summary>
        /// The channel number must be a key created by Init, because it is indexed directly. Both
        /// bounds are truncated to whole minutes the same way AddRangesToCache does, e.g.
        /// 10:15:42.500 becomes 10:15:00.000. An entry older than 60 seconds or with different
        /// bounds is a miss.
        /// </summary>
        public bool CheckCache(int channelNumber, long from, long to)
        {
            if (CachedRanges == null)
            {
                Log("Cache not created.");
                return false;
            }
            if(DateTime.Now - CachedRanges[channelNumber].CacheAge > TimeSpan.FromSeconds(60))
            {
                Log("Cache too old");
                return false;
            }

            // Cut off seconds & milliseconds because brinozo does not support this
            DateTime dtFrom = TimeConverter.LongToDateTime(from);
            DateTime dtTo = TimeConverter.LongToDateTime(to);
            dtFrom = dtFrom.Subtract(TimeSpan.FromSeconds(dtFrom.Second));
            dtFrom = dtFrom.Subtract(TimeSpan.FromMilliseconds(dtFrom.Millisecond));
            dtTo = dtTo.Subtract(TimeSpan.FromSeconds(dtTo.Second));
            dtTo = dtTo.Subtract(TimeSpan.FromMilliseconds(dtTo.Millisecond));

            if(CachedRanges[channelNumber].From != dtFrom || CachedRanges[channelNumber].To != dtTo)
            {
                Log("Timeranges not identical");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Requests a single day as three 1440-entry bitmask arrays, pinned only for the duration
        /// of the native call. Only the recording array is parsed, for every channel at once
        /// starting at the start time the SDK reports. The requested channel's ranges are returned
        /// and every channel's ranges are cached.
        /// </summary>
        public DVRError GetRecordingRangeNew(int channelNumber, long from, long to, out List<DVRRange> ranges)
        {
            var camera = AvailibleCameras[channelNumber];

            rec_timeline_t_ timerange = new rec_timeline_t_();
            
            // The span is truncated to whole minutes, so a full-day window ending 1 ms before
            // midnight (1439.99 minutes) passes, and anything above 1440 minutes is rejected.
            if( (long)(TimeConverter.LongToDateTime(to) - TimeConverter.LongToDateTime(from)).TotalMinutes > 1440)
            {
                Log("This plugin supports query only 1 day recording ranges");
                ranges = null;
                return DVRError.UnexpectedPluginError;
            }

            // The SDK takes the start in seconds, so milliseconds are divided by 1000, e.g. 90,000
            // ms becomes 90 s.
            int startInSec = (int)(from / 1000);
            int maxEntiresInMinutesForDay = 1440;  // We request the recording ranges for one specific day (from - > to) -> 24 hours * 60 minutes
            ulong[] data = new ulong[maxEntiresInMinutesForDay];
            ulong[] input_data = new ulong[maxEntiresInMinutesForDay];
            ulong[] motion_data = new ulong[maxEntiresInMinutesForDay];

            // Pinning keeps the managed arrays from being moved while the SDK writes through the
            // raw pointers stored in timerange.
            GCHandle handleRecData = GCHandle.Alloc(data, GCHandleType.Pinned);
            IntPtr ptrRecData = handleRecData.AddrOfPinnedObject();

            GCHandle handleInputData = GCHandle.Alloc(input_data, GCHandleType.Pinned);
            IntPtr ptrInputData = handleInputData.AddrOfPinnedObject();

            GCHandle handleMotionData = GCHandle.Alloc(motion_data, GCHandleType.Pinned);
            IntPtr ptrMotionData = handleMotionData.AddrOfPinnedObject();

            timerange.n_max_entries = maxEntiresInMinutesForDay;
            timerange.recs = ptrRecData;
            timerange.input_recs = ptrInputData;
            timerange.motion_recs = ptrMotionData;

            // TVCC_NO_DATA comes back as NoError, so the parser then sees the arrays still zeroed,
            // with no recording bits set.
            DVRError csResult = GetRecordingTimeline(_serverHandle, ref timerange, startInSec, ref maxEntiresInMinutesForDay);

            // Free Pointers
            handleRecData.Free();
            handleInputData.Free();
            handleMotionData.Free();

            if (csResult != DVRError.NoError)
            {
                ranges = null;
                return csResult;
            }
            
           
            Dictionary<int, List<DVRRange>> parsedRanges = new Dictionary<int, List<DVRRange>>();
            // Receving the recordings only works for 10 Minutes resultion and only one day at a time
            // Therefore we need min length of the array 60*24/10 - > 144
            RangeParser.GenerateRangesFromBitmasks(GetNumberOfChannels(), data, timerange.start_time, ref parsedRanges);

            var parsedRangesAsString = RangeParser.LogRanges(parsedRanges);
            Log("GetRecordingRange: " + parsedRangesAsString);
           

            // A channel missing from the parsed result is an error, even though the SDK call
            // itself succeeded.
            if (!parsedRanges.ContainsKey(channelNumber))
            {
                Log("GetRecordingRange: ChannelNumber invalid.");
                ranges = null;
                return DVRError.UnexpectedPluginError;
            }
                       

            ranges = parsedRanges[channelNumber];

            //Add Cache
            // do this for all channles
            foreach (var rangePerChannel in parsedRanges)
            {
                AddRangesToCache(rangePerChannel.Key, from, to, rangePerChannel.Value);
            }

            return DVRError.NoError;
        }

        /// <summary>
        /// Virtual wrapper around the native timeline call. timerange is filled in place. The error
        /// codes are mapped as in the other recording queries, and TVCC_NO_DATA counts as success.
        /// </summary>
        protected virtual DVRError GetRecordingTimeline(int serverhandle, ref rec_timeline_t_ timerange, int fromInSeconds, ref int maxEntries)
        {
           
            int recTimelineResult = GamsSDK.tvcc_get_rec_timeline(serverhandle, fromInSeconds, ref timerange, ref maxEntries);

            if (recTimelineResult < 0)
            {
                switch (recTimelineResult)
                {
                    case (int)login_errors.TVCC_GEN_ERROR:
                        Log("Generic error");
                        return DVRError.UnexpectedPluginError;
                    case (int)login_errors.TVCC_PARAM_ERROR:
                        Log("server_handle parameter and/or input camera is not properly initialized");
                        return DVRError.CannotConnect;
                    case (int)login_errors.TVCC_CONNECT_ERROR:
                        Log("Connection Error");
                        return DVRError.CannotConnect;
                    case (int)login_errors.TVCC_NO_DATA:
                        Log("there are no recordings on the specified day for the specified camera");
                        return DVRError.NoError;
                    case (int)login_errors.TVCC_ACCESS_DENIED:
                        Log("stream is not available because user is not authorized or because another user is already connected");
                        return DVRError.NotAuthorized;
                    case (int)login_errors.TVCC_OUT_OF_MEMORY:
                        Log("unable to allocate memory for the data array");
                        return DVRError.UnexpectedPluginError;
                    default:
                        Log("Unknown error");
                        return DVRError.UnexpectedPluginError;
                }
            }
            return DVRError.NoError;

        }

        /// <summary>
        /// Truncates both bounds to whole minutes exactly as CheckCache does, so identical queries
        /// produce matching keys. The entry is stamped with the current time, which starts its
        /// 60-second lifetime, and it replaces any earlier entry for the channel.
        /// </summary>
        private void AddRangesToCache(int channelNumber, long from, long to, List<DVRRange> rangesForCamera)
        {
            DateTime dtFrom = TimeConverter.LongToDateTime(from);
            DateTime dtTo = TimeConverter.LongToDateTime(to);
            dtFrom = dtFrom.Subtract(TimeSpan.FromSeconds(dtFrom.Second));
            dtFrom = dtFrom.Subtract(TimeSpan.FromMilliseconds(dtFrom.Millisecond));
            dtTo = dtTo.Subtract(TimeSpan.FromSeconds(dtTo.Second));
            dtTo = dtTo.Subtract(TimeSpan.FromMilliseconds(dtTo.Millisecond));

            CachedRanges[channelNumber] = new RangeCacheEntry(DateTime.Now, dtFrom, dtTo, rangesForCamera);
        }

        /// <summary>
        /// Returns the list object held in the cache itself, so a caller that modifies it also
        /// changes the cached entry.
        /// </summary>
        private DVRError GetRangeFromCache(int channelNumber, out List<DVRRange> ranges)
        {
            if (!CachedRanges.ContainsKey(channelNumber))
            {
                Log("GetRecordingRange: ChannelNumber invalid.");
                ranges = null;
                return DVRError.UnexpectedPluginError;
            }
            ranges = CachedRanges[channelNumber].ListOfRanges;
            return DVRError.NoError;
        }
        #endregion



        /// <summary>
        /// Same checks and locking as StartLiveStreaming. A running channel is closed with the new
        /// sessionID before reopening. speed, timeStamp and the frame types are passed unchanged to
        /// the channel.
        /// </summary>
        public DVRError StartArchiveStreaming(int channelNumber, string sessionID, long speed, long timeStamp, List<DVRFrameType> listOfFrameTypes)
        {
            try
            {
                if (!_initialized)
                {
                    Log("Can't start StartArchiveStreaming if the init wasn't called or failed before.");
                    return DVRError.UnexpectedPluginError;
                }

                if (channelNumber > AvailibleCameras.Count - 1)
                {
                    Log("StartArchiveStreaming failed because channelIndex is bigger than available channels. Index was: " + channelNumber + "Device has only: " + AvailibleCameras.Count + " Channels");
                    return DVRError.UnexpectedPluginError;
                }

                Log("Start Archive Streaming Channel: " + channelNumber + " from Timestamp: " + timeStamp);

                lock (_startStopStreamingLock)
                {
                    DVRChannel dvrChannel = _listChannels.Find(element => element.ChannelID == channelNumber);

                    //Close Channel wenn es schon offen ist, wird nicht geschlossen von der Hoststation
                    if (dvrChannel.IsRunning)
                    {
                        Log("Channel was already started. Please Stop a channel before start the same channel again. Automatically stop now the old channel.");
                        dvrChannel.CloseArchiveConnection(sessionID);
                    }

                    DVRError result = dvrChannel.OpenArchiveConnection(sessionID, speed, timeStamp, listOfFrameTypes);
                    if (result != DVRError.NoError)
                    {
                        Log("Can't start Archive streaming. ErrorCode: " + result.ToString());
                        return result;
                    }
                }

                return DVRError.NoError;
            }
            catch (Exception e)
            {
                Log("Exception StartArchiveStream: " + e);
            }
            return DVRError.UnexpectedPluginError;
        }

        /// <summary>
        /// Same checks as StopLiveStreaming. A channel that is not running is reported as NoError,
        /// and a running one is closed for the given sessionID.
        /// </summary>
        public DVRError StopArchiveStreaming(int channelNumber, string sessionID)
        {
           
                try
                {
                    if (!_initialized)
                    {
                        Log("Can't stop Archive streaming if the init wasn't called or failed before.");
                        return DVRError.UnexpectedPluginError;
                    }

                    if (channelNumber > AvailibleCameras.Count - 1)
                    {
                        Log("Stop Stream failed because channelIndex is bigger than available channels. Index was: " + channelNumber + "Device has only: " + AvailibleCameras.Count + " Channels");
                        return DVRError.UnexpectedPluginError;
                    }

                    Log("Stop Archive Streaming Channel: " + channelNumber);

                    lock (_startStopStreamingLock)
                    {
                        DVRChannel dvrChannel = _listChannels.Find(element => element.ChannelID == channelNumber);

                        // Close Connection if it is open
                        if (dvrChannel.IsRunning)
                        {
                            dvrChannel.CloseArchiveConnection(sessionID);
                        }
                        else
                        {
                            Log("StopStream ignored. Channel " + channelNumber + " not running.");
                            return DVRError.NoError;
                        }
                        return DVRError.NoError;
                    }

                }
                catch (Exception e)
                {
                    Log("StopArchiveStreaming Exception: " + e);
                    return DVRError.UnexpectedPluginError;
                }
            
        }

        #region Helper Functions
        /// <summary>
        /// Uses a 1 MiB native buffer. If the SDK reports a size that is not smaller than the
        /// buffer, an empty string is returned instead of a truncated one. Exceptions are logged
        /// and also yield an empty string.
        /// </summary>
        private string GetMachineInfo()
        {
            string sResult = "";
            try
            {
                int bufferSize = 1048576;
                int sizeWritten = -1;
                IntPtr buffer = Marshal.AllocHGlobal(bufferSize);

                GamsSDK.tvcc_get_machine_info(_serverHandle, buffer, bufferSize, ref sizeWritten);

                if (sizeWritten >= bufferSize)
                {
                    Log("MachineInfo string is bigger than allocated size. Increase buffer size");
                    return sResult;
                }

                sResult = Marshal.PtrToStringAnsi(buffer, sizeWritten);
            }
            catch (Exception e)
            {
                Log("Exception: " + e);
            }
            return sResult;
        }

        private void EnableArchiveStreamsAsFastAsPossible()
        {
            // The call takes no server handle, so the setting applies to the SDK as a whole rather
            // than to this session.
            GamsSDK.tvcc_set_rec_synchronization(0);
        }

        /// <summary>
        /// Bit 4 is 0x10. The mask is zero until GetDeviceCapabilities succeeds, so the old
        /// recording path is chosen before then.
        /// </summary>
        private bool SupportsNewRecordingAPI()
        {
            // bit mask for new record info API 
            if ((_deviceCapabilities & (0x0001 << 4)) > 0)
                return true;

            return false;
        }

        /// <summary>
        /// On a negative result the mapped error is returned and the stored mask stays unchanged.
        /// On success the two known bits are logged and the whole mask is kept for later checks.
        /// </summary>
        DVRError GetDeviceCapabilities()
        {
            uint capabilities = 0;
            int result = GamsSDK.tvcc_get_rec_capabilities(_serverHandle, ref capabilities);

            if (result < 0)
            {
                switch (result)
                {
                    case (int)login_errors.TVCC_GEN_ERROR:
                        Log("Generic error");
                        return DVRError.UnexpectedPluginError;
                    case (int)login_errors.TVCC_PARAM_ERROR:
                        Log("server_handle parameter and/or input camera is not properly initialized");
                        return DVRError.CannotConnect;
                    case (int)login_errors.TVCC_CONNECT_ERROR:
                        Log("Connection Error");
                        return DVRError.CannotConnect;
                    default:
                        Log("Unknown error login");
                        return DVRError.UnexpectedPluginError;
                }
            }

            if ((capabilities & (0x0001 << 4)) > 0)
                Log("Device supports new RecordingInfo API");

            // Bit 3 FF/Rewind
            if ((capabilities & (0x0001 << 3)) > 0)
                Log("Device supports fast forward and fast backward");

            _deviceCapabilities = capabilities;

            return DVRError.NoError;
        }

        #endregion

        #region PTZ

        /// <summary>
        /// Only the upper limits of 128 are checked, and this happens before the initialized check;
        /// values below -128 are not rejected here. The command itself is delegated to the channel
        /// found for the number.
        /// </summary>
        public DVRError SendContinuousPTZ(int channelNumber, int pan, int tilt, int zoom)
        {
            //Protect Device
            if (pan > GetMaximumPanSpeed() || tilt > GetMaximumTiltSpeed() || zoom > GetMaximumZoomSpeed())
            {
                Log("PTZ Values bigger than allowed. Check Device Definition");
                return DVRError.UnexpectedPluginError;
            }
            try
            {
                if (!_initialized)
                {
                    Log("Can't SendContinuousPTZ if the init wasn't called or failed before.");
                    return DVRError.UnexpectedPluginError;
                }

                if (channelNumber > AvailibleCameras.Count - 1)
                {
                    Log("SendContinuousPTZ failed because channelIndex is bigger than available channels. Index was: " + channelNumber + "Device has only: " + AvailibleCameras.Count + " Channels");
                    return DVRError.UnexpectedPluginError;
                }

                lock (_startStopStreamingLock)
                {
                    DVRChannel dvrChannel = _listChannels.Find(element => element.ChannelID == channelNumber);

                    // After Shutdown has cleared the list, or for a negative channel number, Find
                    // returns null and this branch reports an error.
                    if (dvrChannel == null)
                    {
                        Log("SendContinuousPTZ failed. No Live stream requested before sending PTZ. ChannelNumber was: " + channelNumber);
                        return DVRError.UnexpectedPluginError;
                    }
                    return dvrChannel.SendContinuesPTZ(pan, tilt, zoom);
                }
            }
            catch (Exception e)
            {
                Log("StopArchiveStreaming Exception: " + e);
                return DVRError.UnexpectedPluginError;
            }
        }
        #endregion

        #region Preset

        /// <summary>
        /// The preset name is passed unchanged to the channel, which stores it; all validation of
        /// the name happens there.
        /// </summary>
        public DVRError AddPresetPosition(int channelNumber, string name)
        {
            try
            {
                if (!_initialized)
                {
                    Log("Can't AddPresetPosition if the init wasn't called or failed before.");
                    return DVRError.UnexpectedPluginError;
                }

                if (channelNumber > AvailibleCameras.Count - 1)
                {
                    Log("AddPresetPosition failed because channelIndex is bigger than available channels. Index was: " + channelNumber + "Device has only: " + AvailibleCameras.Count + " Channels");
                    return DVRError.UnexpectedPluginError;
                }

                lock (_startStopStreamingLock)
                {
                    DVRChannel dvrChannel = _listChannels.Find(element => element.ChannelID == channelNumber);

                    if (dvrChannel == null)
                    {
                        Log("AddPresetPosition failed. No Live stream requested before sending PTZ. ChannelNumber was: " + channelNumber);
                        return DVRError.UnexpectedPluginError;
                    }
                    return dvrChannel.SetPresetPosition(name);
                }
            }
            catch (Exception e)
            {
                Log("AddPresetPosition Exception: " + e);
                return DVRError.UnexpectedPluginError;
            }
        }

        /// <summary>
        /// Same checks as AddPresetPosition; the channel moves the camera to the named preset.
        /// </summary>
        public DVRError GoToPreset(int channelNumber, string name)
        {
            try
            {
                if (!_initialized)
                {
                    Log("Can't GoToPreset if the init wasn't called or failed before.");
                    return DVRError.UnexpectedPluginError;
                }

                if (channelNumber > AvailibleCameras.Count - 1)
                {
                    Log("GoToPreset failed because channelIndex is bigger than available channels. Index was: " + channelNumber + "Device has only: " + AvailibleCameras.Count + " Channels");
                    return DVRError.UnexpectedPluginError;
                }

                lock (_startStopStreamingLock)
                {
                    DVRChannel dvrChannel = _listChannels.Find(element => element.ChannelID == channelNumber);

                    if (dvrChannel == null)
                    {
                        Log("GoToPreset failed. No Live stream requested before sending PTZ. ChannelNumber was: " + channelNumber);
                        return DVRError.UnexpectedPluginError;
                    }
                    return dvrChannel.GotoPresetPosition(name);
                }
            }
            catch (Exception e)
            {
                Log("GoToPreset Exception: " + e);
                return DVRError.UnexpectedPluginError;
            }
        }

        /// <summary>
        /// Same checks as AddPresetPosition; the channel deletes the named preset.
        /// </summary>
        public DVRError RemovePresetPosition(int channelNumber, string name)
        {
            try
            {
                if (!_initialized)
                {
                    Log("Can't RemovePresetPosition if the init wasn't called or failed before.");
                    return DVRError.UnexpectedPluginError;
                }

                if (channelNumber > AvailibleCameras.Count - 1)
                {
                    Log("RemovePresetPosition failed because channelIndex is bigger than available channels. Index was: " + channelNumber + "Device has only: " + AvailibleCameras.Count + " Channels");
                    return DVRError.UnexpectedPluginError;
                }

                lock (_startStopStreamingLock)
                {
                    DVRChannel dvrChannel = _listChannels.Find(element => element.ChannelID == channelNumber);

                    if (dvrChannel == null)
                    {
                        Log("RemovePresetPosition failed. No Live stream requested before sending PTZ. ChannelNumber was: " + channelNumber);
                        return DVRError.UnexpectedPluginError;
                    }
                    return dvrChannel.RemovePresetPosition(name);
                }
            }
            catch (Exception e)
            {
                Log("RemovePresetPosition Exception: " + e);
                return DVRError.UnexpectedPluginError;
            }
        }

        #endregion

        #region Cam Parameters
        public int GetMaximumNumberOfPresets()
        {
            // The preset slot limit is defined by DVRChannel, not by this class.
            return DVRChannel.MaxNumberOfPresetSlots;
        }

        /// <summary>
        /// The pan, tilt and zoom limits are symmetric at ±128. SendContinuousPTZ enforces only the
        /// upper values.
        /// </summary>
        public int GetMaximumPanSpeed()
        {
            return 128;
        }

        public int GetMaximumTiltSpeed()
        {
            return 128;
        }

        public int GetMaximumZoomSpeed()
        {
            return 128;
        }

        public int GetMinimumPanSpeed()
        {
            return -128;
        }

        public int GetMinimumTiltSpeed()
        {
            return -128;
        }

        public int GetMinimumZoomSpeed()
        {
            return -128;
        }

        public bool CanContiniousPan()
        {
            return true;
        }

        public bool CanContiniousZoom()
        {
            return true;
        }

        public bool CanContiniousTilt()
        {
            return true;
        }

        public bool CanPreset()
        {
            return true;
        }

        /// <summary>
        /// Bit 3 is 0x08, read from the mask stored during Init, so this returns false before Init
        /// has run.
        /// </summary>
        public bool CanPlayBackwards()
        {
            // Bit 3 FF/Rewind
            if ((_deviceCapabilities & (0x0001 << 3)) > 0)
                return true;

            return false;
        }
        #endregion

        #region Input / Output
        /// <summary>
        /// Queries the device with a buffer of 1024 ints, pinned for the call, and uses only the
        /// returned count. Any error logs and returns 0.
        /// </summary>
        public int GetNumberOfDigitalInputs()
        {
            int max_inputs = 1024;
            int[] data = new int[max_inputs];
            int n_inputs_returned = -1;
            GCHandle handleRecData = GCHandle.Alloc(data, GCHandleType.Pinned);
            IntPtr ptrRecData = handleRecData.AddrOfPinnedObject();
            int tvcc_result = GamsSDK.tvcc_get_inputs(_serverHandle, ptrRecData, ref n_inputs_returned, max_inputs);
            handleRecData.Free();

            if (tvcc_result < 0)
            {
                switch (tvcc_result)
                {
                    case (int)login_errors.TVCC_CONNECT_ERROR:
                        Log("connection not opened");
                        break;
                    case (int)login_errors.TVCC_GEN_ERROR:
                        Log("server handle invalid");
                        break;
                    default:
                        Log("Unknown error login");
                        break;
                }
                return 0;
            }
            
            return n_inputs_returned;
        }

        /// <summary>
        /// Same pattern as GetNumberOfDigitalInputs, for outputs; any error returns 0.
        /// </summary>
        public int GetNumberOfDigitalOutputs()
        {
            int max_outputs = 1024;
            int[] data = new int[max_outputs];
            int n_outputs_returned = -1;
            GCHandle handleRecData = GCHandle.Alloc(data, GCHandleType.Pinned);
            IntPtr ptrRecData = handleRecData.AddrOfPinnedObject();
            int result = GamsSDK.tvcc_get_outputs(_serverHandle, ptrRecData, ref n_outputs_returned, max_outputs);
            handleRecData.Free();

            if (result < 0)
            {
                switch (result)
                {
                    case (int)login_errors.TVCC_CONNECT_ERROR:
                        Log("connection not opened");
                        break;
                    case (int)login_errors.TVCC_GEN_ERROR:
                        Log("server handle invalid");
                        break;
                    default:
                        Log("Unknown error login");
                        break;
                }
                return 0;
            }

            return n_outputs_returned;
        }

        /// <summary>
        /// First asks for the input count, then queries again with a byte buffer of that size and
        /// widens each byte to an int. Example: a count of 3 and bytes {0, 1, 0} give {0, 1, 0}. A
        /// count of 0 yields an empty array.
        /// </summary>
        public DVRError GetInputStates(out int[] inputStates)
        {
            inputStates = null;
            int max_inputs = GetNumberOfDigitalInputs();
            byte[] data = new byte[max_inputs];
            int n_inputs_returned = -1;
            GCHandle handleRecData = GCHandle.Alloc(data, GCHandleType.Pinned);
            IntPtr ptrRecData = handleRecData.AddrOfPinnedObject();
            int tvcc_result = GamsSDK.tvcc_get_inputs(_serverHandle, ptrRecData, ref n_inputs_returned, max_inputs);
            handleRecData.Free();

            if (tvcc_result < 0)
            {
                switch (tvcc_result)
                {
                    case (int)login_errors.TVCC_CONNECT_ERROR:
                        Log("connection not opened");
                        return DVRError.UnexpectedPluginError;
                    case (int)login_errors.TVCC_GEN_ERROR:
                        Log("server handle invalid");
                        return DVRError.UnexpectedPluginError;
                    default:
                        Log("Unknown error login");
                        return DVRError.UnexpectedPluginError;
                }
            }

            inputStates = new int[max_inputs];

            for (int i = 0; i < inputStates.Length; i++)
            {
                inputStates[i] = data[i];
            }
            return DVRError.NoError;
        }

        /// <summary>
        /// outputNumber and state are passed straight to the SDK, and every negative result maps to
        /// UnexpectedPluginError.
        /// </summary>
        public DVRError SetOutputState(int outputNumber, int state)
        {
            int tvcc_result = GamsSDK.tvcc_set_output(_serverHandle, outputNumber, state);

            if (tvcc_result < 0)
            {
                switch (tvcc_result)
                {
                    case (int)login_errors.TVCC_CONNECT_ERROR:
                        Log("connection not opened");
                        return DVRError.UnexpectedPluginError;
                    case (int)login_errors.TVCC_GEN_ERROR:
                        Log("server handle invalid");
                        return DVRError.UnexpectedPluginError;
                    default:
                        Log("Unknown error login");
                        return DVRError.UnexpectedPluginError;
                }
            }
            return DVRError.NoError;
        }

        #endregion // Input / Ouput Functions

    }
}
