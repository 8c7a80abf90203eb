/*
 * Accepts RTSP clients on one TCP port over IPv4 and, when binding succeeds, IPv6, and gives each
 * accepted socket its own RtspHandler on a background thread. Alongside this it keeps one-shot
 * lookup tables that map video session IDs to channel entries, client session IDs, mobile-camera
 * info and JPEG image handlers; Add methods register entries, and the IsValid and Get methods
 * return and remove them. A recurring timer prunes handlers that report Shutdown, and control
 * calls are routed to the first handler that matches. The constructor binds the sockets,
 * StartProxy launches the accept threads, and StopProxy stops handlers, closes sockets and ends
 * the threads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SolneDor.Base;
using SolneDor.VersatileApplicationBase.GatewayService;

namespace SolneDor.GatewayService
{
    public class RtspProxy : IRtspProxy
    {
        readonly ILogger _log = LoggerFactory.GetLogger(typeof(RtspProxy));

        /// <summary>
        /// Port used for binding and logging; RestartProxy(int) replaces it before rebinding.
        /// </summary>
        int _port;

        Socket _serverSocket;
        /// <summary>
        /// Stays null when the constructor could not set up IPv6, and StartProxy and RestartProxy
        /// then skip IPv6 entirely.
        /// </summary>
        Socket _serverSocketV6;
		Socket _clientSocket;
        Thread _serverThread;
        Thread _serverThreadV6;

        /// <summary>
        /// Set by StopProxy before sockets close, so the accept loops treat the resulting Accept
        /// exception as a signal to exit rather than retry.
        /// </summary>
        bool _stopping;

        /// <summary>
        /// Fires every 10000 ms once StartProxy starts it with AutoReset, pruning shut-down
        /// handlers from _handlers.
        /// </summary>
        private readonly System.Timers.Timer _deleteTimerForRtspHandlers = new System.Timers.Timer(10000);

        /// <summary>
        /// videoSessionID to transGatewayChannelEntity; consumed by VideoSessionIDIsValid.
        /// </summary>
        private readonly Hashtable _videoSessionIDsHashTable = new Hashtable();
        /// <summary>
        /// videoSessionID to client sessionID; consumed by GetSessionIDFromVideoSession and scanned
        /// by CloseRTSPHandlersForSessionID.
        /// </summary>
        private readonly Hashtable _videoSessionIDsToSessionID = new Hashtable();

        private readonly Hashtable _mobileCamsHashTable = new Hashtable();
        /// <summary>
        /// Holds the same MobileCamInfo objects under the same key as _mobileCamsHashTable, so each
        /// of the two lookups can consume its own copy.
        /// </summary>
        private readonly Hashtable _mobileCamVideoSessionIDsToSessionID = new Hashtable();

        /// <summary>
        /// Both webclient tables store the same sessionID, so the validity check and the session
        /// lookup each remove their own entry independently.
        /// </summary>
        private readonly Hashtable _videoSessionIDsForWebclientHashTable = new Hashtable();
        private readonly Hashtable _videoSessionIDsForWebclientToSessionID = new Hashtable();
        /// <summary>
        /// Values are either LiveJPEGObject or ArchiveJPEGObject, keyed by the same videoSessionID.
        /// </summary>
        private readonly Hashtable _imageHandlerForWebclientSession = new Hashtable();

        /// <summary>
        /// Guarded by locking on the list itself; most readers iterate a copy from
        /// HandlersSnapshot.
        /// </summary>
        private readonly List<RtspHandler> _handlers = new List<RtspHandler>();

        private readonly IVideoHandling _videoHandling;

        /// <summary>
        /// Creates no sockets, leaves _videoHandling null and subscribes no timer handler, so only
        /// the other constructor prepares the proxy for StartProxy.
        /// </summary>
        public RtspProxy() { }

        /// <summary>
        /// Binds IPv4 immediately, so a port already in use throws from the constructor rather than
        /// from StartProxy.
        /// </summary>
        public RtspProxy(int port, IVideoHandling videoHandling)
        {
            _port = port;

            _videoHandling = videoHandling;
            _serverSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            _serverSocket.Bind(new IPEndPoint(IPAddress.Any, port));
            _serverSocket.Listen(-1);

            // IPv6 is optional: any failure while creating, binding or listening leaves the field
            // null and the proxy serves IPv4 only.
            try
            {
                _serverSocketV6 = new Socket(AddressFamily.InterNetworkV6, SocketType.Stream, ProtocolType.Tcp);
                _serverSocketV6.Bind(new IPEndPoint(IPAddress.IPv6Any, port));
                _serverSocketV6.Listen(-1);
            }
            catch
            {
                _serverSocketV6 = null;
            }

            // Subscribed once here; the timer does not run until StartProxy starts it.
            _deleteTimerForRtspHandlers.Elapsed += DeleteTimerForRtspHandlersElapsed;
        }

        /// <summary>
        /// Each table keeps the first value registered for a key and ignores later ones; because
        /// the tables are consumed separately, re-adding after one was consumed refills only that
        /// table.
        /// </summary>
        public void AddVideoSessionID(string videoSessionID, string transGatewayChannelEntity, string sessionID)
        {
            if (!_videoSessionIDsHashTable.ContainsKey(videoSessionID))
            {
                _videoSessionIDsHashTable.Add(videoSessionID, transGatewayChannelEntity);
            }

            if (!_videoSessionIDsToSessionID.ContainsKey(videoSessionID))
            {
                _videoSessionIDsToSessionID.Add(videoSessionID, sessionID);
            }
        }

        public void AddVideoSessionIDForWebclient(string videoSessionID, string sessionID, LiveJPEGObject liveObject)
        {
            if (!_videoSessionIDsForWebclientHashTable.ContainsKey(videoSessionID))
            {
                _videoSessionIDsForWebclientHashTable.Add(videoSessionID, sessionID);
            }

            if (!_videoSessionIDsForWebclientToSessionID.ContainsKey(videoSessionID))
            {
                _videoSessionIDsForWebclientToSessionID.Add(videoSessionID, sessionID);
            }
            if (!_imageHandlerForWebclientSession.ContainsKey(videoSessionID))
            {
                _imageHandlerForWebclientSession.Add(videoSessionID, liveObject);
            }
        }

        /// <summary>
        /// Shares _imageHandlerForWebclientSession with the live overload, so one key holds either
        /// a live or an archive handler, whichever was registered first.
        /// </summary>
        public void AddVideoSessionIDForWebclient(string videoSessionID, string sessionID, ArchiveJPEGObject archiveObject)
        {
            if (!_videoSessionIDsForWebclientHashTable.ContainsKey(videoSessionID))
            {
                _videoSessionIDsForWebclientHashTable.Add(videoSessionID, sessionID);
            }

            if (!_videoSessionIDsForWebclientToSessionID.ContainsKey(videoSessionID))
            {
                _videoSessionIDsForWebclientToSessionID.Add(videoSessionID, sessionID);
            }
            if (!_imageHandlerForWebclientSession.ContainsKey(videoSessionID))
            {
                _imageHandlerForWebclientSession.Add(videoSessionID, archiveObject);
            }
        }


        /// <summary>
        /// One-shot: returns the stored sessionID and removes it, so a second call for the same ID
        /// returns an empty string.
        /// </summary>
        public String VideoSessionIDForWebclientIsValid(string videoSessionID)
        {
            return IsValid(_videoSessionIDsForWebclientHashTable, videoSessionID, string.Empty);
        }

        /// <summary>
        /// If the key holds an ArchiveJPEGObject the cast yields null, yet IsValid still removes
        /// the entry, so the archive handler is lost.
        /// </summary>
        public LiveJPEGObject ImageHandlerForWebclientUniqueID(string videoSessionID)
        {
            return IsValid<LiveJPEGObject>(_imageHandlerForWebclientSession, videoSessionID, null);
        }

        /// <summary>
        /// Forwards to the video handling service with the digest session; the -1 defaults are
        /// passed through unchanged.
        /// </summary>
        public RTSPObject Create_Live_RTSP(long cameraID, String codec = "original", int fps = -1, int width = -1, int height = -1)
        {
            return _videoHandling.Create_Live_RTSP(SessionContext.DigestSession, cameraID, codec, fps, width, height);
        }

        public ArchiveJPEGObject ImageHandlerForWebclientArchiveUniqueID(string videoSessionID)
        {
            return IsValid<ArchiveJPEGObject>(_imageHandlerForWebclientSession, videoSessionID, null);
        }

        public String VideoSessionIDIsValid(string videoSessionID)
        {
            return IsValid(_videoSessionIDsHashTable, videoSessionID, string.Empty);
        }

        /// <summary>
        /// Consuming lookup: a null or empty ID or a missing key returns the default; otherwise the
        /// value is cast with as, which yields null on a type mismatch, and the entry is removed
        /// either way. Example: key "v1" holding "abc" returns "abc" once, then the default.
        /// </summary>
        private static T IsValid<T>(Hashtable table, string videoSessionID, T defaultReturnValue) where T : class
        {
            if (String.IsNullOrEmpty(videoSessionID))
            {
                return defaultReturnValue;
            }

            if (!table.ContainsKey(videoSessionID))
            {
                return defaultReturnValue;
            }

            var start = table[videoSessionID] as T;
            table.Remove(videoSessionID);
            return start;
        }

        /// <summary>
        /// info.Timer must be non-null when the key is new because Elapsed is subscribed without a
        /// check; subscribing only on first add keeps a duplicate add from attaching a second
        /// handler.
        /// </summary>
        public void AddMobileCam(MobileCamInfo info)
        {
            if (!_mobileCamsHashTable.ContainsKey(info.VideosessionID))
            {
                _mobileCamsHashTable.Add(info.VideosessionID, info);
                info.Timer.Elapsed += DeleteOutdatedMobileCamTimer_Elapsed;
            }

            if (!_mobileCamVideoSessionIDsToSessionID.ContainsKey(info.VideosessionID))
            {
                _mobileCamVideoSessionIDsToSessionID.Add(info.VideosessionID, info);
            }
        }

        /// <summary>
        /// Expiry path: looks up the entry by the timer's ID through the consuming method, which
        /// disposes the timer and drops the entry from _mobileCamsHashTable only.
        /// </summary>
        void DeleteOutdatedMobileCamTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            var timer = sender as TimerWithID;
            if (timer != null)
            {
                MobileCamVideoSessionIDIsValid(timer.ID);
            }
        }

        /// <summary>
        /// Consumes the entry from _mobileCamsHashTable and detaches and disposes its timer so it
        /// cannot fire later; the matching entry in _mobileCamVideoSessionIDsToSessionID stays in
        /// place.
        /// </summary>
        public MobileCamInfo MobileCamVideoSessionIDIsValid(string videoSessionID)
        {
            MobileCamInfo mobileCamInfo = null;
            if (string.IsNullOrEmpty(videoSessionID))
            {
                return null;
            }

            if (_mobileCamsHashTable.ContainsKey(videoSessionID))
            {
                mobileCamInfo = _mobileCamsHashTable[videoSessionID] as MobileCamInfo;
                if (mobileCamInfo?.Timer != null)
                {
                    //Stop timer after first time it gets checked
                    mobileCamInfo.Timer.Stop();
                    mobileCamInfo.Timer.Elapsed -= DeleteOutdatedMobileCamTimer_Elapsed;
                    mobileCamInfo.Timer.Dispose();
                    mobileCamInfo.Timer = null;
                }

                _mobileCamsHashTable.Remove(videoSessionID);
            }

            return mobileCamInfo;
        }

        /// <summary>
        /// Resets _stopping first so fresh accept loops run; the return value reflects only the
        /// IPv4 thread, and the IPv6 thread starts only if its socket exists.
        /// </summary>
        public bool StartProxy()
        {
            bool success = false;
            _stopping = false;
            _serverThread = new Thread(Run);
            if (_serverThread != null)
            {
                _serverThread.Start();
                success = true;

                _log.Info("StartProxy", "Starting RTSP proxy on port: " + _port);
                if (_deleteTimerForRtspHandlers != null)
                {
                    _deleteTimerForRtspHandlers.AutoReset = true;
                    _deleteTimerForRtspHandlers.Start();
                }
                _log.Info("StartProxy", "RTSP proxy started.");
            }

            if (_serverSocketV6 != null)
            {
                _serverThreadV6 = new Thread(RunV6);
                if (_serverThreadV6 != null)
                {
                    _serverThreadV6.Start();
                }
            }
            return success;
        }

        /// <summary>
        /// Runs only if StopProxy succeeded, since the old sockets must be closed first; IPv6 is
        /// recreated only if it existed, and here without a try/catch, so a bind failure propagates
        /// to the caller.
        /// </summary>
        public bool RestartProxy(int port)
        {
            if (StopProxy())
            {
                _port = port;
                _serverSocket = null;
                _serverSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                if (_serverSocket != null)
                {
                    _serverSocket.Bind(new IPEndPoint(IPAddress.Any, port));
                    _serverSocket.Listen(-1);
                }

                if (_serverSocketV6 != null)
                {
                    _serverSocketV6 = null;
                    _serverSocketV6 = new Socket(AddressFamily.InterNetworkV6, SocketType.Stream, ProtocolType.Tcp);
                    if (_serverSocketV6 != null)
                    {
                        _serverSocketV6.Bind(new IPEndPoint(IPAddress.IPv6Any, port));
                        _serverSocketV6.Listen(-1);
                    }
                }

                return StartProxy();
            }
            else return false;
        }

        /// <summary>
        /// Rebinds on the current port.
        /// </summary>
        public bool RestartProxy()
        {
            return RestartProxy(_port);
        }

        /// <summary>
        /// Order matters: the flag is set before sockets close so accept loops exit, the timer
        /// stops before the handler list is cleared, and handlers are stopped from a copy so Stop
        /// runs outside the lock. Close(10000) gives the listening sockets up to ten seconds to
        /// finish.
        /// </summary>
        public bool StopProxy()
        {
            _stopping = true;

            _log.Info("StopProxy", "Trying to stop RTSP proxy.");
            try
            {
                if (_deleteTimerForRtspHandlers != null)
                {
                    _deleteTimerForRtspHandlers.Stop();
                }

                // Returns false only when an exception escapes the inner catches; the socket close
                // errors are logged and do not prevent the threads from being aborted.
                foreach (RtspHandler hanl in HandlersSnapshot())
                {
                    hanl.Stop();
                }
                lock (_handlers) _handlers.Clear();

                if (_serverSocket != null)
                {
                    try
                    {
                        _serverSocket.Close(10000);
                    }
                    catch (Exception e)
                    {
                        _log.Error("StopProxy", "Exception occured: " + e.Message);
                    }
                }

                if (_serverSocketV6 != null)
                {
                    try
                    {
                        _serverSocketV6.Close(10000);
                    }
                    catch (Exception e)
                    {
                        _log.Error("StopProxy", "Exception occured: " + e.Message);
                    }
                }

                // Abort is a fallback in case a thread is still inside Accept.
                if (_serverThread != null)
                {
                    _serverThread.Abort();
                    _serverThread = null;
                }

                if (_serverThreadV6 != null)
                {
                    _serverThreadV6.Abort();
                    _serverThreadV6 = null;
                }

                _log.Info("StopProxy", "RTSP Proxy stopped.");

                return true;
            }
            catch (Exception e)
            {
                _log.Error("StopProxy", "Exception occured: " + e.Message);
            }
            return false;
        }

        /// <summary>
        /// Drops every video session mapped to sessionID from both tables, then stops handlers for
        /// the session and, in a second pass, handlers bound to any dropped video session. Cleanup
        /// errors are logged and handler stopping continues with whatever IDs were collected.
        /// </summary>
        public void CloseRTSPHandlersForSessionID(string sessionID)
        {
            List<string> entriesToRemove = new List<string>();
            try
            {
                if (_videoSessionIDsToSessionID.ContainsValue(sessionID))
                {
                    // Keys are collected into a list first because a Hashtable cannot be modified
                    // while it is being enumerated.
                    entriesToRemove.AddRange(
                        _videoSessionIDsToSessionID.Cast<DictionaryEntry>()
                            .Where(entry => entry.Value.Equals(sessionID))
                            .Select(entry => entry.Key as string));
                }
                foreach (string id in entriesToRemove)
                {
                    _videoSessionIDsToSessionID.Remove(id);
                }
                foreach (string id in entriesToRemove)
                {
                    _videoSessionIDsHashTable.Remove(id);
                }
            }
            catch (Exception e)
            {
                _log.Error("CloseRTSPHandlersForSessionID", "Exception occured: " + e.Message);
            }

            foreach (RtspHandler hanl in HandlersSnapshot())
            {
                if (hanl.IsHandlerForSessionID(sessionID))
                {
                    hanl.Stop();
                }
            }

            foreach (string id in entriesToRemove)
            {
                // Catches handlers tied to one of the removed video sessions that did not match
                // the session ID in the earlier pass.
                foreach (RtspHandler hanl in HandlersSnapshot().Where(handler => handler.IsHandlerForVideoSessionID(id)))
                {
                    hanl.Stop();
                }
            }
        }

        public void CloseRTSPHandlersForUniqueID(string uniqueID)
        {
            foreach (RtspHandler hanl in HandlersSnapshot().Where(handler => handler.IsHandlerForUniqueID(uniqueID)))
            {
                hanl.Stop();
            }
        }

        /// <summary>
        /// A handler that throws while being checked is logged and skipped, so one failure does not
        /// abort the count.
        /// </summary>
        public long GetNumberOfActiveRTSPHandlersForSessionID(string sessionID)
        {
            long noHandlers = 0;
            foreach (RtspHandler hanl in HandlersSnapshot())
            {
                try
                {
                    if (hanl.IsHandlerForSessionID(sessionID))
                    {
                        noHandlers++;
                    }
                }
                catch (Exception e)
                {
                    _log.Error("GetNumberOfActiveRTSPHandlersForSessionID", "Exception occured: " + e.Message);
                }
            }

            return noHandlers;
        }

        /// <summary>
        /// Only the first handler matching both session and camera receives the command;
        /// Error.Unknown means none matched.
        /// </summary>
        public Error SendDewarpingCommands(string sessionID, long cameraID, float panSpeed, float tiltSpeed, float zoomSpeed)
        {
            Error retVal = Error.Unknown;
            foreach (RtspHandler hanl in HandlersSnapshot())
            {
                if (hanl.IsHandlerForSessionID(sessionID) && hanl.IsHandlerForVideoSourceID(cameraID))
                {
                    hanl.SendDewarpingCommands(panSpeed, tiltSpeed, zoomSpeed);
                    retVal = Error.OK;
                    break;
                }
            }

            return retVal;
        }

        public Error SendMetaDataParameters(string sessionID, long cameraID, bool showObjects, bool showClassifications, bool showRules, bool showPaths)
        {
            Error retVal = Error.Unknown;
            foreach (RtspHandler hanl in HandlersSnapshot())
            {
                if (hanl.IsHandlerForSessionID(sessionID) && hanl.IsHandlerForVideoSourceID(cameraID))
                {
                    hanl.SendMetaDataParameters(showObjects, showClassifications, showRules, showPaths);
                    retVal = Error.OK;
                    break;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Same as the camera overload but matches the handler by video session ID instead of
        /// camera ID.
        /// </summary>
        public Error SendMetaDataParameters(string clientSessionID, string videoSessionId, bool showObjects, bool showClassifications, bool showRules, bool showPaths)
        {
            Error retVal = Error.Unknown;
            foreach (RtspHandler hanl in HandlersSnapshot())
            {
                if (hanl.IsHandlerForSessionID(clientSessionID) && hanl.IsHandlerForVideoSessionID(videoSessionId))
                {
                    hanl.SendMetaDataParameters(showObjects, showClassifications, showRules, showPaths);
                    retVal = Error.OK;
                    break;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Reads Count without the lock; the count includes shut-down handlers the timer has not
        /// pruned yet.
        /// </summary>
        public long GetNumberOfActiveRTSPHandlers()
        {
            if (_handlers != null)
            {
                return _handlers.Count;
            }
            return -1;
        }

        /// <summary>
        /// One-shot lookup: the mapping is removed once read, and an empty string is returned for
        /// empty or unknown IDs.
        /// </summary>
        public string GetSessionIDFromVideoSession(string videoSessionID)
        {
            string sessionID = String.Empty;
            if (String.IsNullOrEmpty(videoSessionID))
            {
                return sessionID;
            }

            if (_videoSessionIDsToSessionID.ContainsKey(videoSessionID))
            {
                sessionID = _videoSessionIDsToSessionID[videoSessionID] as string;
                _videoSessionIDsToSessionID.Remove(videoSessionID);
            }
            return sessionID;
        }

        public string GetSessionIDFromVideoSessionForWebclient(string videoSessionID)
        {
            var sessionID = string.Empty;
            if (string.IsNullOrEmpty(videoSessionID))
            {
                return sessionID;
            }

            if (_videoSessionIDsForWebclientToSessionID.ContainsKey(videoSessionID))
            {
                sessionID = _videoSessionIDsForWebclientToSessionID[videoSessionID] as string;
                _videoSessionIDsForWebclientToSessionID.Remove(videoSessionID);
            }
            return sessionID;
        }


        /// <summary>
        /// Interface function
        /// </summary>
        /// <param name="videoSessionID">This is the videosessionID (as given by client (e.g. RTSP DESCRIBE)) and not the SessionID given by the server</param>
        /// <returns></returns>
        public MobileCamInfo GetMobileCamInfoFromMobileCamVideoSession(string videoSessionID)
        {
            MobileCamInfo mobileCamInfo = null;
            if (string.IsNullOrEmpty(videoSessionID))
            {
                return null;
            }

            // Because the MobileCamInfo object is shared with _mobileCamsHashTable, disposing its
            // timer here also stops timed expiry of the entry in that table.
            if (_mobileCamVideoSessionIDsToSessionID.ContainsKey(videoSessionID))
            {
                mobileCamInfo = _mobileCamVideoSessionIDsToSessionID[videoSessionID] as MobileCamInfo;
                if (mobileCamInfo?.Timer != null)
                {
                    //Stop timer after first time it gets checked
                    mobileCamInfo.Timer.Stop();
                    mobileCamInfo.Timer.Elapsed -= DeleteOutdatedMobileCamTimer_Elapsed;
                    mobileCamInfo.Timer.Dispose();
                    mobileCamInfo.Timer = null;
                }

                _mobileCamVideoSessionIDsToSessionID.Remove(videoSessionID);
            }
            return mobileCamInfo;
        }

        /// <summary>
        /// Runs on a timer thread every ten seconds and removes handlers whose Shutdown flag is
        /// set, holding the lock so accept threads cannot add concurrently.
        /// </summary>
        void DeleteTimerForRtspHandlersElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            lock (_handlers)
            {
                if (_handlers != null && _handlers.Count > 0)
                {
                    for (int i = 0; i < _handlers.Count; i++)
                    {
                        if (_handlers[i].Shutdown)
                        {
                            _handlers.Remove(_handlers[i]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copying under the lock lets callers stop or query handlers without holding it while
        /// accept threads keep adding.
        /// </summary>
        private RtspHandler[] HandlersSnapshot()
        {
            lock (_handlers)
            {
                return _handlers.ToArray();
            }
        }

        /// <summary>
        /// IPv4 accept loop: each client gets 10-second send and receive timeouts, linger off,
        /// Nagle off and DontFragment, and is registered before its thread starts so timer pruning
        /// and lookups can see it.
        /// </summary>
        void Run()
        {
            while (!_stopping)
            {
                try
                {
                    Socket _clientSocket = null;
                    _clientSocket = _serverSocket.Accept();
                    _clientSocket.SendTimeout = 10000;
                    _clientSocket.ReceiveTimeout = 10000;
                    _clientSocket.Blocking = true;
                    // Linger disabled means closing the client socket returns without waiting for
                    // unsent data.
                    _clientSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, new LingerOption(false, 0));
                    _clientSocket.NoDelay = true;
                    _clientSocket.DontFragment = true;

                    if (_clientSocket.Connected)
                    {
                        _log.Info("Run", "New RTSP client connected from: " + _clientSocket.RemoteEndPoint);
                        RtspHandler hanl = new RtspHandler(_clientSocket, this);
                        lock (_handlers) _handlers.Add(hanl);
                        // Background thread, so an open client connection does not keep the
                        // process alive.
                        new Thread(hanl.Run) { IsBackground = true, Name = "Handler thread for connection with " + _clientSocket.RemoteEndPoint }.Start();
                    }
                }
                catch (Exception ex)
                {
                    _log.Error("Run", "Exception occured: " + ex.Message);
                    // While stopping, Accept throws once the socket is closed and the loop breaks;
                    // otherwise the error is logged and accepting continues.
                    if (_stopping) break;
                }
            }
        }

        /// <summary>
        /// IPv6 accept loop; unlike Run it sets only the two timeouts and leaves linger, NoDelay
        /// and DontFragment at their defaults.
        /// </summary>
        void RunV6()
        {
            while (!_stopping)
            {
                try
                {
                    Socket _clientSocket = null;
                    _clientSocket = _serverSocketV6.Accept();
                    _clientSocket.SendTimeout = 10000;
                    _clientSocket.ReceiveTimeout = 10000;
                    if (_clientSocket.Connected)
                    {
                        _log.Info("RunV6", "New RTSP client connected from: " + _clientSocket.RemoteEndPoint);
                        RtspHandler hanl = new RtspHandler(_clientSocket, this);
                        lock (_handlers) _handlers.Add(hanl);
                        new Thread(hanl.Run) { IsBackground = true, Name = "Handler thread for connection with " + _clientSocket.RemoteEndPoint }.Start();
                    }
                }
                catch (Exception ex)
                {
                    _log.Error("RunV6", "Exception occured: " + ex.Message);
                    if (_stopping) break;
                }
            }
        }
    }
}
