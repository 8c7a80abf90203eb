using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Timers;

using SolneDor.Base;

namespace SolneDor.GatewayService
{
    /// <summary>
    /// The RTSPProxy class is used by the VA GatewayService to listen on a TCP port and handle RTSP streams.
    /// </summary>
    public class RTSPProxy
    {
        /// <summary>
        /// The TCP port used for RTSP.
        /// </summary>
        public int Port = 0;

        /// <summary>
        /// IP value. Default value means Any.
        /// </summary>
        public string Ip = "";

        private Logger Log = LoggerFactory.GetLogger(typeof(RTSPProxy));

        /// <summary>
        /// The IPv4 socket which is needed to accept connection requests from iPhones and the VA frontend.
        /// </summary>
        private Socket ServerSocket = null;

        /// <summary>
        /// The IPv6 socket which is needed to accept connection requests from iPhones and the VA frontend.
        /// </summary>
        private Socket ServerSocketv6 = null;

        /// <summary>
        /// This temporary socket is needed to accept connection requests from iPhones and the VA frontend.
        /// This socket is assigned to the new RTSPHandler instance as soon a client connection is established.
        /// </summary>
        private Socket ClientSocket = null;

        /// <summary>
        /// A timer for removing RTSP handlers which have been shut down.
        /// </summary>
        private System.Timers.Timer DeletetTimerForRTSPHandlers = new System.Timers.Timer(10000);

        /// <summary>
        /// The thread used to listen on the IPv4 RTSP port.
        /// </summary>
        private Thread ServerThread = null;

        /// <summary>
        /// The thread used to listen on the IPv6 RTSP port.
        /// </summary>
        private Thread ServerThreadv6 = null;

        /// <summary>
        /// A flag used by the threads to know when to stop.
        /// </summary>
        private bool Stopping = false;

        /// <summary>
        /// This hashtable is used to store unique IDs which are created by the VA frontend when it gets a video stream from API_DVRGetVideoEx2.
        /// These IDs are required for closing RTSP connections which are no longer needed.
        /// The value is the TransGatewayID which is used as a key in VAServerGatewayService.ConfigCollection.
        /// </summary>
        private Hashtable VideoSessionIDsHashTable = new Hashtable();

        /// <summary>
        /// This hashtable is used to store unique IDs which are created by the WebClient when it gets a video stream from API_PTZGetMediaUriEx2.
        /// </summary>
        private Hashtable VideoSessionIDsToSessionID = new Hashtable();

        /// <summary>
        /// This hashtable is used to store unique IDs which are created by the VA frontend when it gets a mobile video stream.
        /// These IDs are required for closing RTSP connections which are no longer needed.
        /// The value is the MobileCamInfo object of the mobile camera.
        /// </summary>
        private Hashtable MobileCamsHashTable = new Hashtable();

        /// <summary>
        /// This hashtable is used to store unique IDs which are created by WCF for each VA worker session
        /// </summary>
        private Hashtable MobileCamVideoSessionIDsToSessionID = new Hashtable();

        /// <summary>
        /// This hashtable is used to store unique IDs which are created by the VA frontend when it gets a video stream from API_DVRGetVideoEx2 for the webclient.
        /// The keys are the UniqueID values which are used to identify a video stream.
        /// The value is the session ID which requested the video stream.
        /// </summary>
        private Hashtable VideoSessionIDsForWebclientHashTable = new Hashtable();

        /// <summary>
        /// This hashtable is used to store unique IDs which are created by the VA frontend when it gets a video stream from API_DVRGetVideoEx2 for the webclient.
        /// The keys are the UniqueID values which are used to identify a video stream.
        /// The value is the session ID which requested the video stream.
        /// </summary>
        private Hashtable VideoSessionIDsForWebclientToSessionID = new Hashtable();

        /// <summary>
        /// This hashtable stores the live or archive JPEG object for each video stream (the uniqueid)
        /// </summary>
        private Hashtable ImageHandlerForWebclientSession = new Hashtable();

        /// <summary>
        /// The list of all active RTSP handlers.
        /// </summary>
        private List<RTSPHandler> Handlers = new List<RTSPHandler>();

        /// <summary>
        /// The constructor of RTSPProxy.
        /// </summary>
        /// <param name="ip">The IP value.</param>
        /// <param name="port">The TCP port used for RTSP.</param>
        public RTSPProxy(string ip, int port)
        {
            // The address is stored here, but both sockets below bind to the any-address of their
            // family regardless of this value.
            this.Port = port;
            this.Ip = ip;
            // Create the IPv4 server socket ...
            this.ServerSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // The Socket constructor either returns an instance or throws, so a failure to create
            // or bind surfaces as an exception from this constructor.
            if (this.ServerSocket != null)
            {
                // Bind with the local IP address and port number ....
                this.ServerSocket.Bind(new IPEndPoint(IPAddress.Any, port));
                // Start listening ...
                this.ServerSocket.Listen(-1);
            }
            else
            {
                Log.Error("RTSPProxy", "Can't start RTSP proxy, maybe the port is blocked!");
            }

            // Create the IPv6 server socket
            try
            {
                // IPv6 setup is optional; any failure here leaves ServerSocketv6 null, and
                // StartProxy then starts no IPv6 listener.
                this.ServerSocketv6 = new Socket(AddressFamily.InterNetworkV6, SocketType.Stream, ProtocolType.Tcp);

                // This tests the IPv4 socket, not the IPv6 one; the IPv6 socket is bound whenever
                // the IPv4 socket exists.
                if (ServerSocket != null)
                {
                    // Bind with the local IP address and port number ....
                    ServerSocketv6.Bind(new IPEndPoint(IPAddress.IPv6Any, port));
                    // Start listening ...
                    ServerSocketv6.Listen(-1);
                }
                else
                {
                    Log.Error("RTSPProxy", "Can't start RTSP proxy, maybe the port is blocked!");
                }
            }
            catch
            {
                // A null IPv6 socket is the signal used by StartProxy and RestartProxy to skip
                // IPv6 entirely.
                ServerSocketv6 = null;
            }

            // The cleanup timer is wired here but only started by StartProxy, so removal of
            // shut-down handlers begins only once the proxy runs.
            this.DeletetTimerForRTSPHandlers.Elapsed += new System.Timers.ElapsedEventHandler(DeletetTimerForRTSPHandlers_Elapsed);
        }

        /// <summary>
        /// Adds a session ID together with the corresponding channel name which is used on the gateway for later access.
        /// This mapping must be added before video streaming can be used.
        /// </summary>
        /// <param name="videoSessionID">The video session ID.</param>
        /// <param name="transGatewayChannelEntity">The channel name.</param>
        /// <param name="sessionID">The session which requested this video stream (e.g. the VA worker session).</param>
        public void AddVideoSessionID(string videoSessionID, string transGatewayChannelEntity, string sessionID)
        {
            // Don't allow a video session ID to be present more than once ...
            if (!this.VideoSessionIDsHashTable.ContainsKey(videoSessionID))
                this.VideoSessionIDsHashTable.Add(videoSessionID, transGatewayChannelEntity);
            // The two tables are filled independently, so a duplicate ID keeps the first channel
            // and the first session for that ID.
            if (!this.VideoSessionIDsToSessionID.ContainsKey(videoSessionID))
                this.VideoSessionIDsToSessionID.Add(videoSessionID, sessionID);
        }

        /// <summary>
        /// Adds a session ID together with the corresponding live object which is used on the gateway for later access.
        /// This mapping must be added before video streaming can be used.
        /// </summary>
        /// <param name="videoSessionID">The video session ID.</param>
        /// <param name="sessionID">The session which requested this video stream (e.g. the WebClient session).</param>
        /// <param name="liveObject">The live JPEG object.</param>
        public void AddVideoSessionIDForWebclient(string videoSessionID, string sessionID, LiveJPEGObject liveObject)
        {
            // Don't allow a video session ID to be present more than once ...
            if (!this.VideoSessionIDsForWebclientHashTable.ContainsKey(videoSessionID))
                this.VideoSessionIDsForWebclientHashTable.Add(videoSessionID, sessionID);
            // A repeated registration for an existing ID changes nothing; the first session and
            // JPEG object stay in place.
            if (!this.VideoSessionIDsForWebclientToSessionID.ContainsKey(videoSessionID))
                this.VideoSessionIDsForWebclientToSessionID.Add(videoSessionID, sessionID);

            // Register a RTSP handler for JPEG streaming ..
            if (!this.ImageHandlerForWebclientSession.ContainsKey(videoSessionID))
                this.ImageHandlerForWebclientSession.Add(videoSessionID, liveObject);
        }

        /// <summary>
        /// Adds a session ID together with the corresponding archive object which is used on the gateway for later access.
        /// This mapping must be added before video streaming can be used.
        /// </summary>
        /// <param name="videoSessionID">The video session ID.</param>
        /// <param name="sessionID">The session which requested this video stream (e.g. the WebClient session).</param>
        /// <param name="archiveObject">The archive JPEG object.</param>
        public void AddVideoSessionIDForWebclient(string videoSessionID, string sessionID, ArchiveJPEGObject archiveObject)
        {
            // Don't allow a video session ID to be present more than once ...
            if (!this.VideoSessionIDsForWebclientHashTable.ContainsKey(videoSessionID))
                this.VideoSessionIDsForWebclientHashTable.Add(videoSessionID, sessionID);
            if (!this.VideoSessionIDsForWebclientToSessionID.ContainsKey(videoSessionID))
                this.VideoSessionIDsForWebclientToSessionID.Add(videoSessionID, sessionID);

            // Register a RTSP handler for JPEG streaming ..
            if (!this.ImageHandlerForWebclientSession.ContainsKey(videoSessionID))
                this.ImageHandlerForWebclientSession.Add(videoSessionID, archiveObject);
        }

        /// <summary>
        /// Checks if a particular video session ID is still present (this query can only be performed once).
        /// If it is present the session ID is returned otherwise and empty string is returned.
        /// </summary>
        /// <param name="videoSessionID">The video session ID.</param>
        /// <returns>A non-empty string means that the video session ID was still present, otherwise it was not present.</returns>
        public string VideoSessionIDForWebclientIsValid(string videoSessionID)
        {
            string rxValue = String.Empty;
            if (String.IsNullOrEmpty(videoSessionID))
                return rxValue;

            if (this.VideoSessionIDsForWebclientHashTable.ContainsKey(videoSessionID))
            {
                // The lookup consumes the entry, so a second call for the same ID returns an empty
                // string.
                rxValue = this.VideoSessionIDsForWebclientHashTable[videoSessionID] as string;
                this.VideoSessionIDsForWebclientHashTable.Remove(videoSessionID);
            }

            return rxValue;
        }

        /// <summary>
        /// Checks if a particular unique ID in the hashtable.
        /// </summary>
        public LiveJPEGObject ImageHandlerForWebclientUniqueID(string videoSessionID)
        {
            LiveJPEGObject rxValue = null;
            if (String.IsNullOrEmpty(videoSessionID))
                return rxValue;

            if (this.ImageHandlerForWebclientSession.ContainsKey(videoSessionID))
            {
                // The entry is removed even when it holds an archive object; the cast then yields
                // null and that archive object is lost for this ID.
                rxValue = this.ImageHandlerForWebclientSession[videoSessionID] as LiveJPEGObject;
                this.ImageHandlerForWebclientSession.Remove(videoSessionID);
            }

            return rxValue;
        }

        /// <summary>
        /// Checks if a particular unique ID in the hashtable.
        /// </summary>
        public ArchiveJPEGObject ImageHandlerForWebclientArchiveUniqueID(string videoSessionID)
        {
            ArchiveJPEGObject rxValue = null;
            if (String.IsNullOrEmpty(videoSessionID))
                return rxValue;

            if (this.ImageHandlerForWebclientSession.ContainsKey(videoSessionID))
            {
                // Live and archive objects share one table, so an ID registered with a live object
                // yields null here and is still removed.
                rxValue = this.ImageHandlerForWebclientSession[videoSessionID] as ArchiveJPEGObject;
                this.ImageHandlerForWebclientSession.Remove(videoSessionID);
            }

            return rxValue;
        }

        /// <summary>
        /// Checks if a particular video session ID is still present (this query can only be performed once).
        /// If it is present the channel name is returned otherwise and empty string is returned.
        /// </summary>
        /// <param name="videoSessionID">The video session ID.</param>
        /// <returns>A non-empty string means that the video session ID was still present, otherwise it was not present.</returns>
        public string VideoSessionIDIsValid(string videoSessionID)
        {
            string rxValue = "";
            if (string.IsNullOrEmpty(videoSessionID))
                return rxValue;
            if (this.VideoSessionIDsHashTable.ContainsKey(videoSessionID))
            {
                // One-shot lookup: the channel entry is removed, while the session mapping in
                // VideoSessionIDsToSessionID stays until GetSessionIDFromVideoSession or
                // CloseRTSPHandlersForSessionID removes it.
                rxValue = this.VideoSessionIDsHashTable[videoSessionID] as string;
                this.VideoSessionIDsHashTable.Remove(videoSessionID);
            }

            return rxValue;
        }

        /// <summary>
        /// Adds a MobileCam using a MobileCamInfo object which is then added to the hashtable for later access.
        /// This mapping must be added before video streaming can be used.
        /// </summary>
        /// <param name="info">MobileCamInfo object containing all connection information.</param>
        public void AddMobileCam(MobileCamInfo info)
        {
            // Don't allow a video session ID to be present more than once ...
            if (!this.MobileCamsHashTable.ContainsKey(info.VideosessionID))
            {
                // The timer is subscribed only on first registration; its elapse drops the camera
                // from MobileCamsHashTable if no stream claims it first.
                this.MobileCamsHashTable.Add(info.VideosessionID, info);
                info.Timer.Elapsed += new ElapsedEventHandler(DeleteOutdatedMobileCamTimer_Elapsed);
            }

            if (!this.MobileCamVideoSessionIDsToSessionID.ContainsKey(info.VideosessionID))
                this.MobileCamVideoSessionIDsToSessionID.Add(info.VideosessionID, info);
        }

        /// <summary>
        /// Called by a timer, if creation of a stream request is not triggered by 
        /// iDVR, the stored object will be destroyed. Unbidden streaming is possible.
        /// </summary>
        /// <param name="sender">received MobileCam timer object.</param>
        /// <param name="e">timer parameter.</param>
        private void DeleteOutdatedMobileCamTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The sender must be a TimerWithID; its ID is the video session ID used as key in
            // AddMobileCam.
            TimerWithID timerObj = sender as TimerWithID;

            MobileCamInfo returnObj = null;
            // Called only for its side effect: the camera entry is removed and its timer stopped
            // and disposed.
            returnObj = this.MobileCamVideoSessionIDIsValid(timerObj.ID);  // destroy object
        }

        /// <summary>
        /// Checks if a particular video session ID is still present.
        /// If it is present the MobileCamInfo object is removed and returned.
        /// </summary>
        /// <param name="videoSessionID">The video session ID.</param>
        /// <returns>MobileCamInfo object if videoSessionID exists, otherwise null.</returns>
        public MobileCamInfo MobileCamVideoSessionIDIsValid(string videoSessionID)
        {
            MobileCamInfo rxValue = null;
            if (string.IsNullOrEmpty(videoSessionID))
                return rxValue;

            if (this.MobileCamsHashTable.ContainsKey(videoSessionID))
            {
                rxValue = this.MobileCamsHashTable[videoSessionID] as MobileCamInfo;
                // Stopping and unsubscribing before disposal keeps the timeout handler from firing
                // for an entry that is already removed.
                if (rxValue.Timer != null)
                {
                    rxValue.Timer.Stop();
                    rxValue.Timer.Elapsed -= new ElapsedEventHandler(DeleteOutdatedMobileCamTimer_Elapsed);
                    rxValue.Timer.Dispose();
                    rxValue.Timer = null;
                }
                this.MobileCamsHashTable.Remove(videoSessionID);       
            }
            return rxValue;
        }

        /// <summary>
        /// Called when the service gets started.
        /// </summary>
        /// <returns><c>True</c> when the service was successfully started, otherwise <c>False</c>.</returns>
        public bool StartProxy()
        {
            Boolean rxValue = false;
            this.Stopping = false;
            // A fresh thread is created on every start because a thread that was aborted cannot be
            // started again.
            this.ServerThread = new Thread(this.Run);
            if (this.ServerThread != null)
            {
                this.ServerThread.Start();
                rxValue = true;
                Log.Info("StartProxy", "Starting RTSP proxy on port: " + Port);

                // Start auto reset the timer for deleting RTSP handlers
                if (this.DeletetTimerForRTSPHandlers != null)
                {
                    // With AutoReset the cleanup runs every 10000 ms until StopProxy stops the
                    // timer.
                    this.DeletetTimerForRTSPHandlers.AutoReset = true;
                    this.DeletetTimerForRTSPHandlers.Start();
                }
                Log.Info("StartProxy", "RTSP proxy started.");
            }

            // Start thread for IPV6 ...
            if (this.ServerSocketv6 != null)
            {
                this.ServerThreadv6 = new Thread(this.RunV6);
                if (this.ServerThreadv6 != null)
                {
                    this.ServerThreadv6.Start();
                }
            }

            return rxValue;
        }

        /// <summary>
        /// Called when the service gets changed, can be used to restart the service running
        /// </summary>
        /// <returns><c>True</c> when the service was successfully started, otherwise <c>False</c>.</returns>
        public bool RestartProxy(int port)
        {
            Boolean rxValue = false;

            // Sockets are recreated only after a successful stop, because StopProxy closes the old
            // listening sockets.
            if (this.StopProxy())
            {
                this.Port = port;

                // Recreate IPv4 sockets
                this.ServerSocket = null;
                this.ServerSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                if (this.ServerSocket != null)
                {
                    // Bind with the local IP address and port number ....
                    this.ServerSocket.Bind(new IPEndPoint(IPAddress.Any, port));
                    // Start listening ...
                    this.ServerSocket.Listen(-1);
                }

                // Recreate IPv6 sockets 
                if (this.ServerSocketv6 != null)
                {
                    // IPv6 is recreated only if it existed before, so an IPv6 setup that failed at
                    // construction stays disabled after a restart.
                    this.ServerSocketv6 = null;
                    this.ServerSocketv6 = new Socket(AddressFamily.InterNetworkV6, SocketType.Stream, ProtocolType.Tcp);
                    // As in the constructor, this tests the IPv4 socket rather than the IPv6 one.
                    if (ServerSocket != null)
                    {
                        // Bind with the local IP address and port number ....
                        ServerSocketv6.Bind(new IPEndPoint(IPAddress.IPv6Any, port));
                        // Start listening ...
                        ServerSocketv6.Listen(-1);
                    }
                }

                // Start Proxy
                rxValue = this.StartProxy();
            }
            return rxValue;
        }

        /// <summary>
        /// Called when the service gets changed, can be used to restart the service running
        /// </summary>
        /// <returns><c>True</c> when the service was successfully started, otherwise <c>False</c>.</returns>
        public bool RestartProxy()
        {
            Boolean rxValue = false;

            rxValue = this.RestartProxy(this.Port);

            return rxValue;
        }

        /// <summary>
        /// Called when the service shuts down.
        /// </summary>
        /// <returns><c>True</c> when the service was stopped successfully, otherwise <c>False</c>.</returns>
        public bool StopProxy()
        {
            Boolean rxValue = false;
            // Setting the flag first lets the accept loops exit when closing the sockets makes
            // Accept throw.
            this.Stopping = true;
            Log.Info("StopProxy", "Trying to stop RTSP proxy.");
            try
            {
                if (this.DeletetTimerForRTSPHandlers != null)
                    this.DeletetTimerForRTSPHandlers.Stop();

                // Handlers are stopped before the list is cleared so that no handler stays running
                // without being tracked.
                foreach (RTSPHandler handler in GetHandlersSnapshot())
                {
                    handler.Stop();
                }
                lock (this.Handlers)
                {
                    this.Handlers.Clear();
                }

                if (this.ServerSocket != null)
                {
                    try
                    {
                        // Close with a timeout to allow pending data to be sent
                        this.ServerSocket.Close(10000);
                    }
                    catch (Exception e)
                    {
                        Log.Error("StopProxy", "Exception occured: " + e.Message);
                    }
                }

                if (this.ServerSocketv6 != null)
                {
                    try
                    {
                        // Close with a timeout to allow pending data to be sent
                        this.ServerSocketv6.Close(10000);
                    }
                    catch (Exception e)
                    {
                        Log.Error("StopProxy", "Exception occured: " + e.Message);
                    }
                }

                // Abort is a fallback for a listener thread still blocked in Accept after its
                // socket is closed.
                if (this.ServerThread != null)
                {
                    this.ServerThread.Abort();
                    this.ServerThread = null;
                }

                if (this.ServerThreadv6 != null)
                {
                    this.ServerThreadv6.Abort();
                    this.ServerThreadv6 = null;
                }
                
                rxValue = true;
                Log.Info("StopProxy", "RTSP Proxy stopped.");

            }
            catch (Exception e)
            {
                Log.Error("StopProxy", "Exception occured: " + e.Message);
            }

            return rxValue;
        }

        /// <summary>
        /// Indicates whether or not the RTSP proxy is running.
        /// </summary>
        /// <returns><c>True</c> when the proxy is running, otherwise <c>False</c>.</returns>
        public bool IsRunning()
        {
            Boolean rxValue = false;
            if (this.ServerThread != null || this.ServerThreadv6 != null)
            {
                // This reads ServerThread even when only the IPv6 thread is set; with ServerThread
                // null this throws.
                if (this.Stopping == false && this.ServerThread.IsAlive == true)
                {
                    rxValue = true;
                }
                if (ServerThreadv6 != null)
                {
                    if (this.ServerThreadv6.IsAlive == true && this.Stopping == false)
                    {
                        rxValue = true;
                    }
                }
            }
            else
            {
                rxValue = false;
            }

            return rxValue;
        }

        /// <summary>
        /// Closes all RTSP connections which were created by a specific session ID.
        /// </summary>
        /// <param name="sessionID">The session ID (e.g. a VA worker session).</param>
        public void CloseRTSPHandlersForSessionID(string sessionID)
        {
            List<String> removeValuesList = new List<String>();

            try
            {
                // Keys are first collected and then removed, because a Hashtable cannot be changed
                // while it is being enumerated.
                if (this.VideoSessionIDsToSessionID.ContainsValue(sessionID))
                {
                    foreach (DictionaryEntry entry in this.VideoSessionIDsToSessionID)
                    {
                        if (entry.Value.Equals(sessionID))
                        {
                            removeValuesList.Add(entry.Key as string);
                        }
                    }
                }

                foreach (String key in removeValuesList)
                {
                    this.VideoSessionIDsToSessionID.Remove(key);
                }

                foreach (String key in removeValuesList)
                {
                    this.VideoSessionIDsHashTable.Remove(key);
                }
            }
            catch (Exception e)
            {
                Log.Error("CloseRTSPHandlersForSessionID", "Exception occured: " + e.Message);
            }

            // Close RTSP Handlers for the WebClient...
            foreach (RTSPHandler handler in GetHandlersSnapshot())
            {
                // WebClient handlers are matched by session ID, and VA client handlers below by
                // the video session IDs gathered above.
                if (handler.IsHandlerForSessionID(sessionID))
                {
                    handler.Stop();
                }
            }

            // Close RTSP Handlers for normal VA client...
            foreach (String key in removeValuesList)
            {
                foreach (RTSPHandler handler in GetHandlersSnapshot())
                {
                    if (handler.IsHandlerForVideoSessionID(key))
                    {
                        handler.Stop();
                    }
                }
            }
        }

        /// <summary>
        /// Close RTSP Handlers by unique ID
        /// </summary>
        /// <param name="uniqueID">The unique id</param>
        public void CloseRTSPHandlersForUniqueID(string uniqueID)
        {
            // Close RTSP Handlers for the WebClient...
            foreach (RTSPHandler handler in GetHandlersSnapshot())
            {
                if (handler.IsHandlerForUniqueID(uniqueID))
                {
                    handler.Stop();
                }
            }
        }

        /// <summary>
        /// Gets the number of active RTSP handlers for a specific session ID.
        /// </summary>
        /// <param name="sessionID">The session ID (e.g. VA worker session).</param>
        /// <returns>The amount of active RTSP handlers this session has.</returns>
        public Int64 GetNumberOfActiveRTSPHandlersForSessionID(String sessionID)
        {
            Int64 rxValue = 0;
            foreach (RTSPHandler handler in GetHandlersSnapshot())
            {
                try
                {
                    // A handler that throws while being queried is simply left out of the count.
                    if (handler.IsHandlerForSessionID(sessionID))
                        rxValue += 1;
                }
                catch (Exception)
                {
                    // Ignore exceptions here ...
                }
            }
            return rxValue;
        }

        /// <summary>
        /// Sends PTZ-(Dewarping-) commands to the camera
        /// </summary>
        /// <param name="sessionID">The session which is used to identify the RTSP stream.</param>
        /// <param name="cameraID">The ID of the camera. If it doesn't matter to which camera some commands should be sent use <c>-1</c></param>
        /// <param name="panSpeed">The speed to pan the camera in positive or negative direction (between <c>-1f</c> and <c>1f</c>).</param>
        /// <param name="tiltSpeed">The speed to tilt the camera in positive or negative direction (between <c>-1f</c> and <c>1f</c>).</param>
        /// <param name="zoomSpeed">The speed to zoom the camera in positive or negative direction (between <c>-1f</c> and <c>1f</c>).</param>
        /// <returns><see cref="Error.OK"/> if sending the commands was successful, in other cases see the Error enumeration (defined in Base.dll).</returns>
        public Error SendDewarpingCommands(string sessionID, Int64 cameraID, float panSpeed, float tiltSpeed, float zoomSpeed)
        {
            Error rxValue = Error.Unknown;
            foreach (RTSPHandler handler in GetHandlersSnapshot())
            {
                // Only the first matching handler gets the command; Error.Unknown is returned when
                // none matches.
                if ((handler.IsHandlerForSessionID(sessionID)) && (handler.IsHandlerForVideoSourceID(cameraID)))
                {
                    handler.SendDewarpingCommands(panSpeed, tiltSpeed, zoomSpeed);
                    rxValue = Error.OK;
                    break;
                }
            }

            return rxValue;
        }

        /// <summary>
        /// Gets the number of all active RTSP handlers.
        /// </summary>
        /// <returns>The amount of RTSP handlers.</returns>
        public Int64 GetNumberOfActiveRTSPHandlers()
        {
            // Handlers is set at construction and never reassigned, so -1 is returned only if that
            // ever changes.
            if (this.Handlers != null)
                return this.Handlers.Count;
            else
                return -1;
        }

        /// <summary>
        /// Get the session ID for a given video session ID.
        /// </summary>
        /// <param name="videoSessionID">The video session ID.</param>
        /// <returns>The session ID or an empty string if the video session ID is unknown.</returns>
        public String GetSessionIDFromVideoSession(String videoSessionID)
        {
            String rxValue = "";
            if (string.IsNullOrEmpty(videoSessionID))
                return rxValue;
            if (this.VideoSessionIDsToSessionID.ContainsKey(videoSessionID))
            {
                rxValue = this.VideoSessionIDsToSessionID[videoSessionID] as String;
                // This lookup also removes the mapping, so a later CloseRTSPHandlersForSessionID
                // no longer finds this video session ID.
                this.VideoSessionIDsToSessionID.Remove(videoSessionID);
            }

            return rxValue;
        }

        /// <summary>
        /// Get the session ID for a given video session ID. Used by the WebClient.
        /// </summary>
        /// <param name="videoSessionID">The video session ID.</param>
        /// <returns>The session ID or an empty string if the video session ID is unknown.</returns>
        public String GetSessionIDFromVideoSessionForWebclient(String videoSessionID)
        {
            String rxValue = "";
            if (string.IsNullOrEmpty(videoSessionID))
                return rxValue;
            if (this.VideoSessionIDsForWebclientToSessionID.ContainsKey(videoSessionID))
            {
                rxValue = this.VideoSessionIDsForWebclientToSessionID[videoSessionID] as String;
                this.VideoSessionIDsForWebclientToSessionID.Remove(videoSessionID);
            }

            return rxValue;
        }

        /// <summary>
        /// Get the MobileCam information for a given video session ID.
        /// </summary>
        /// <param name="videoSessionID">The video session ID.</param>
        /// <returns>The MobileCamInfo object or null if the video session ID is unknown.</returns>
        public MobileCamInfo GetMobileCamInfoFromMobileCamVideoSession(String videoSessionID)
        {
            MobileCamInfo rxValue = null;
            if (string.IsNullOrEmpty(videoSessionID))
                return rxValue;
            if (this.MobileCamVideoSessionIDsToSessionID.ContainsKey(videoSessionID))
            {
                MobileCamInfo mobileCamInfo = MobileCamVideoSessionIDsToSessionID[videoSessionID] as MobileCamInfo;
                rxValue = mobileCamInfo;
                // The timer is stopped here as well so that a camera claimed through this table
                // does not later fire its timeout handler.
                if (rxValue.Timer != null)
                {
                    rxValue.Timer.Stop();
                    rxValue.Timer.Elapsed -= new ElapsedEventHandler(DeleteOutdatedMobileCamTimer_Elapsed);
                    rxValue.Timer.Dispose();
                    rxValue.Timer = null;
                }
                this.MobileCamVideoSessionIDsToSessionID.Remove(videoSessionID);
            }

            return rxValue;
        }

        #region private methods

        /// <summary>
        /// Returns a copy of the handler list taken under its lock.
        /// </summary>
        private RTSPHandler[] GetHandlersSnapshot()
        {
            lock (this.Handlers)
            {
                return this.Handlers.ToArray();
            }
        }

        /// <summary>
        /// Timer elapsed for deleting
        /// </summary>
        /// <param name="sender">The timer sender who hase been elapsed</param>
        /// <param name="e">Elapsed event args</param>
        private void DeletetTimerForRTSPHandlers_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Remove all RTSP Handlers where "shutdown == true" ...
            lock (this.Handlers)
            {
                if (this.Handlers != null && this.Handlers.Count > 0)
                {
                    // Removing while the index moves forward skips the element after each removed one;
                    // skipped handlers are removed on a later tick.
                    for (int i = 0; i < this.Handlers.Count; i++)
                    {
                        if (this.Handlers[i].Shutdown == true)
                        {
                            this.Handlers.Remove(this.Handlers[i]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The thread used to listen on the RTSP port and create new RTSP handlers for new clients.
        /// </summary>
        private void Run()
        {
            while (this.Stopping == false)
            {
                try
                {
                    // Each accept loop keeps the accepted socket in its own local variable until it
                    // is handed to its handler.
                    Socket ClientSocket = null;
                    ClientSocket = ServerSocket.Accept();
                    ClientSocket.SendTimeout = 10000;
                    ClientSocket.ReceiveTimeout = 10000;
                    ClientSocket.Blocking = true;

                    // Send zero timeout on close to avoid TIME_WAIT by using linger.
                    ClientSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, new LingerOption(false, 0));
                    ClientSocket.NoDelay = true; // Bypasses buffered writing ...
                    ClientSocket.DontFragment = true; // Force packets not to be fragmented ....

                    if (ClientSocket.Connected == true)
                    {
                        Log.Info("run", "New RTSP client connected from: " + ClientSocket.RemoteEndPoint.ToString());

                        // This RTSP handler is used to process incoming connection...
                        RTSPHandler handler = new RTSPHandler(ClientSocket, this);
                        if (handler != null)
                        {
                            Thread handlerThread = new Thread(handler.Run);
                            if (handlerThread != null)
                            {
                                lock (this.Handlers)
                                {
                                    this.Handlers.Add(handler);
                                }

                                // Background threads do not keep the process alive when the
                                // service ends.
                                handlerThread.IsBackground = true; // Close thread on service terminating ...
                                handlerThread.Name = "Handler thread for connection with " + ClientSocket.RemoteEndPoint.ToString();
                                handlerThread.Start();
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Outside a shutdown, an accept error is logged and the loop keeps accepting.
                    Log.Error("run", "Exception occured: " + e.Message);

                    // If this exception happened while shutting down we can stop here ...
                    if (this.Stopping == true)
                        break;
                }
            }
        }

        /// <summary>
        /// The thread used to listen on the IPv6 RTSP port and create new RTSP handlers for new clients.
        /// </summary>
        private void RunV6()
        {
            while (this.Stopping == false)
            {
                try
                {
                    Socket ClientSocket = null;
                    // Unlike the IPv4 loop, no linger, NoDelay, DontFragment or Blocking options
                    // are set on IPv6 clients.
                    ClientSocket = ServerSocketv6.Accept();
                    ClientSocket.SendTimeout = 10000;
                    ClientSocket.ReceiveTimeout = 10000;

                    if (ClientSocket.Connected == true)
                    {
                        Log.Info("runv6", "New RTSP client connected from: " + ClientSocket.RemoteEndPoint.ToString());

                        // This RTSP handler is used to process incoming connection...
                        RTSPHandler handler = new RTSPHandler(ClientSocket, this);
                        if (handler != null)
                        {
                            Thread handlerThread = new Thread(handler.Run);
                            if (handlerThread != null)
                            {
                                lock (this.Handlers)
                                {
                                    this.Handlers.Add(handler);
                                }

                                handlerThread.IsBackground = true; // Close thread on service terminating ...
                                handlerThread.Name = "Handler thread for connection with " + ClientSocket.RemoteEndPoint.ToString();
                                handlerThread.Start();
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Error("runv6", "Exception occured: " + e.Message);

                    // If this exception happened while shutting down we can stop here ...
                    if (this.Stopping == true)
                        break;
                }
            }
        }
        #endregion
    }
}
