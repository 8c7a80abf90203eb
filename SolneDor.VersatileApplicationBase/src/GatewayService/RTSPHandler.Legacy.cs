/*
 * Relays one incoming RTSP connection, whose mode and video session ID come from the query of its
 * first request, to a transcoding stream source or a mobile camera; for web-client sessions it
 * instead pushes JPEG frames back as Base64 text. Run is the thread body: it polls the incoming
 * socket, parses and validates the first request through the RTSPProxy, opens the outgoing socket,
 * starts an RTSPBackTunnel thread and then forwards each later chunk of bytes. Shutdown is the
 * shared stop flag; Run sets it, and so do Stop, ShutdownRequest, heavyweight events for the
 * channel and failed frame sends. Run's cleanup closes both sockets and releases the mode's state.
 * The IsHandlerFor methods let callers match this handler by session, video session, device or
 * camera ID once the first request has been handled.
 */
namespace SolneDor.GatewayService
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;
    using SolneDor.BusinessLogic;
    using SolneDor.BusinessLogic.HeavyweightEntities;
    using System.Linq;
    using SolneDor.Base;

    public class RTSPHandler
    {
        /// <summary>
        /// Fixed entity ID passed to GetHeavyweightEntityByID in the cleanup of mobile-camera
        /// sessions, to load the status entity whose flag is cleared for the camera's video source.
        /// </summary>
        private const long MobileCamStatusEntityID = 1060;

        private SolneDor.Base.Logger Log = LoggerFactory.GetLogger(typeof(RTSPHandler));
        /// <summary>
        /// Incoming socket, handed in by the constructor. Run nulls it only when the video session
        /// ID is rejected, so every later use checks it for null.
        /// </summary>
        private Socket fromMobileClientOrCMSocket = null;
        /// <summary>
        /// Outgoing socket, created lazily on the first request for transcoding and mobile-camera
        /// modes. It stays null for web-client (Nodejs) sessions, so nothing is forwarded in that
        /// mode.
        /// </summary>
        private Socket toSTEorMobileClientSocket = null;
        private RTSPBackTunnel rtspBackTunnel = null;

        private string clientOrCMIP = "";
        /// <summary>
        /// Set only when the proxy accepts the video session ID. Cleanup of the session entities
        /// runs only while this is true.
        /// </summary>
        private bool valid = false;
        /// <summary>
        /// Mode flags chosen from the first request's parameter names: ClientToSTE selects the
        /// transcoding path and NodejsConnection the web-client frame path. With neither flag set,
        /// the mobile-camera path is used.
        /// </summary>
        private bool ClientToSTE = false;
        /// <summary>
        /// True until the first chunk of bytes has been read. That chunk is parsed for the session,
        /// and the outgoing-socket checks in Run are skipped until then.
        /// </summary>
        private bool firstRun = true;
        private bool NodejsConnection = false;
        private bool NodejsArchiveConnection = false;

        private RTSPProxy proxy = null;

        /// <summary>
        /// Counts consecutive 10 ms idle passes of Run. It is reset whenever bytes arrive.
        /// </summary>
        private int timeOutCounter = 0;

        private string videoSessionID = string.Empty;
        private string sessionID = string.Empty;
        /// <summary>
        /// Parsed from the string returned by VideoSessionIDIsValid. It identifies the channel
        /// entity that is reloaded by ID and matched against event source IDs.
        /// </summary>
        private long entityIDofTranscodingGatewayChannel = 0;

        /// <summary>
        /// Set only on the mobile-camera path. It supplies the camera host for the outgoing
        /// connection, the device ID for IsHandlerForUniqueID and the video source lookup in
        /// cleanup.
        /// </summary>
        private MobileCamInfo mobileCamInfo = null;

        private SolneDor.BusinessLogic.HeavyweightEntities.TransCodingGatewayChannelSolneDorEntity transChannel = null;

        /// <summary>
        /// Replaced in the constructor by the socket's ReceiveBufferSize, so each Receive can take
        /// up to one full socket buffer.
        /// </summary>
        private int BUFFERSIZE = 1024;

        /// <summary>
        /// Polled by Run on every pass. Other threads and event callbacks set it to stop the
        /// handler.
        /// </summary>
        public bool Shutdown = false;

        /// <summary>
        /// Serializes OnNewFrame, so frames raised concurrently by the JPEG objects are sent whole
        /// and one after another.
        /// </summary>
        private object InternalImageLock = new object();

        private LiveJPEGObject LiveJpeg;
        private ArchiveJPEGObject ArchiveJpeg;

        /// <summary>
        /// Appended after every Base64 frame, so the web client can split the continuous text
        /// stream into frames.
        /// </summary>
        private string EndCharactersOfFramesForWebclient = "$S33T3C$";

        public RTSPHandler(Socket fromClientOrCMSocket, RTSPProxy proxy)
        {
            this.proxy = proxy;
            this.fromMobileClientOrCMSocket = fromClientOrCMSocket;
            this.clientOrCMIP = fromMobileClientOrCMSocket.RemoteEndPoint.ToString();

            // The send buffer is raised to 1 MiB (1024 × 1024) to absorb large frame writes. Both
            // timeouts are in milliseconds, so a stalled Receive or Send throws a SocketException
            // after 10 s instead of blocking forever.
            BUFFERSIZE = fromMobileClientOrCMSocket.ReceiveBufferSize;

            // Set high buffer
            fromMobileClientOrCMSocket.SendBufferSize = 1048576;

            // Arbitrary value to avoid blocking on send/receive
            fromMobileClientOrCMSocket.ReceiveTimeout = 10000;
            fromMobileClientOrCMSocket.SendTimeout = 10000;
        }

        public void Run()
        {
            Log.Info("run", "RTSP handler thread started.");

            // Every break below sets Shutdown first, and the loop condition exits only on
            // Shutdown. So the cleanup after the loop runs whenever Run leaves the loop normally.
            while (!Shutdown)
            {
                // A fresh buffer on each pass. Only the first r bytes are copied out further down,
                // so a short read never forwards stale bytes.
                byte[] buf = new byte[BUFFERSIZE];
                int r = -1;
                try
                {
                    // Client aborted? CM aborted? Shutdown!
                    if (Shutdown || fromMobileClientOrCMSocket == null)
                    {
                        Shutdown = true;
                        break;
                    }

                    if (fromMobileClientOrCMSocket != null && !fromMobileClientOrCMSocket.Connected)
                    {
                        Shutdown = true;
                        break;
                    }

                    // TGC connection aborted? Shutdown!
                    if (!firstRun)
                    {
                        // Peer liveness is checked only after the first request, because the
                        // outgoing socket or JPEG object exists only from then on. Proxied modes
                        // watch the outgoing socket; web-client modes watch the Shutdown flag of
                        // their JPEG object.
                        if (!NodejsConnection && toSTEorMobileClientSocket != null && !toSTEorMobileClientSocket.Connected)
                        {
                            Shutdown = true;
                            break;
                        }

                        if (NodejsConnection)
                        {
                            if (NodejsArchiveConnection)
                            {
                                if (ArchiveJpeg != null && ArchiveJpeg.Shutdown)
                                {
                                    Shutdown = true;
                                    break;
                                }
                            }
                            else
                            {
                                if (LiveJpeg != null && LiveJpeg.Shutdown)
                                {
                                    Shutdown = true;
                                    break;
                                }
                            }
                        }
                    }

                    // Read the next request, if any
                    if (fromMobileClientOrCMSocket != null && fromMobileClientOrCMSocket.Available > 0)
                    {
                        r = fromMobileClientOrCMSocket.Receive(buf);
                    }
                }
                catch (Exception ex)
                {
                    // A receive timeout just restarts the loop without counting toward the idle
                    // limit. Any other exception is logged nowhere unless Shutdown is already set;
                    // r then stays -1 and the idle branch handles the pass.
                    if (ex is SocketException)
                    {
                        SocketException se = (SocketException)ex;
                        if (se.SocketErrorCode == SocketError.TimedOut)
                        {
                            continue;
                        }
                    }

                    if (Shutdown)
                    {
                        try
                        {
                            fromMobileClientOrCMSocket.Shutdown(SocketShutdown.Both);
                            fromMobileClientOrCMSocket.Close();
                        }
                        catch (Exception e)
                        {
                            Log.Error("run", "Exception occured: " + e.Message);
                        }

                        break;
                    }
                }

                // Idle pass: 10 ms sleep per pass, so more than 6000 passes means about 60 s with
                // no incoming bytes (for example 6001 × 10 ms ≈ 60 s) before Shutdown is set. The
                // continue then reaches the loop condition, which exits.
                if (r <= 0)
                {
                    if (timeOutCounter > 6000)
                    {
                        Shutdown = true;
                    }
                    Thread.Sleep(10);
                    timeOutCounter++;
                    continue;
                }

                timeOutCounter = 0;
                byte[] bufDataRead = new byte[r];
                Array.Copy(buf, bufDataRead, r);

                // Only the first chunk is parsed. It must carry the whole request line with the
                // session parameter, because later chunks are forwarded unparsed.
                if (firstRun)
                {
                    firstRun = false;

                    string str = "";

                    try 
	                {
                        // Extract videoSessionID from first RTSP request
                        UTF8Encoding encoding = new UTF8Encoding();
                        str = encoding.GetString(bufDataRead);

                        str = str.TrimEnd('\0');

                        // Print complete inital RTSP command
	                    try
	                    {
                            string[] lines = str.Split(new string[]{"\r\n", "\n"}, StringSplitOptions.None);
                            if(lines.Length > 0)
                            {
                                Log.Info("run", "Client sent following RTSP command: " + lines[0]);
                            }
	                    }
	                    catch (Exception){}

                        string splitter = str.Substring(str.IndexOf('?') + 1);
                        int index = splitter.IndexOf(" ");
                        if(index > 0)
                        {
                            splitter = splitter.Substring(0, index);
                        }

                        // Both "&uml;" and "&amp;" are turned into a plain '&' before splitting.
                        splitter = splitter.Replace("&uml;", "&");
                        splitter = splitter.Replace("&amp;", "&");

                        // Parameters are split on '?' and then on '='. Names are matched
                        // case-insensitively by substring. In the example, "videosession" sets
                        // videoSessionID to "abc" and ClientToSTE to true. When several parameters
                        // match, the last one wins. A name without '=' throws when bla[1] is read,
                        // and the catch below shuts the handler down.
                        string[] args = splitter.Split('?');
                        foreach(string s in args)
                        {
                            string[] bla = s.Split('=');

                            if (bla[0].ToLower().Contains("videosession"))
                            {
                                videoSessionID = bla[1];
                                ClientToSTE = true;
                            }
                            else if (bla[0].ToLower().Contains("videoprovided"))
                            {
                                videoSessionID = bla[1];
                                ClientToSTE = false;
                            }
                            else if (bla[0].ToLower().Contains("nodesession"))
                            {
                                videoSessionID = bla[1];
                                NodejsConnection = true;
                            }
                            else if (bla[0].ToLower().Contains("nodearchivesession"))
                            {
                                videoSessionID = bla[1];
                                NodejsConnection = true;
                                NodejsArchiveConnection = true;
                            }
                        }
	                }
	                catch (Exception ex)
	                {
                        Log.Error("run", "Exception occured: " + ex.Message);
		                Shutdown = true;
                        break;
	                }

                    // Web-client live mode: the session is valid if the proxy returns a session ID
                    // for it. When a live JPEG object exists for the ID, OnNewFrame is subscribed,
                    // so frames are pushed to the client from the JPEG object's side instead of
                    // being read here.
                    if (NodejsConnection && !NodejsArchiveConnection)
                    {
                        string sessionIDAlsoNodejs = proxy.VideoSessionIDForWebclientIsValid(videoSessionID);
                        if (!string.IsNullOrEmpty(sessionIDAlsoNodejs))
                        {
                            valid = true;
                        }
                        LiveJPEGObject nodejsThread = proxy.ImageHandlerForWebclientUniqueID(videoSessionID);
                        if (nodejsThread != null)
                        {
                            LiveJpeg = nodejsThread;
                            nodejsThread.NewFrameEvent += new Action<byte[]>(OnNewFrame);
                        }
                    }
                    else if (NodejsArchiveConnection)
                    {
                        string sessionIDAlsoNodejs = proxy.VideoSessionIDForWebclientIsValid(videoSessionID);
                        if (!string.IsNullOrEmpty(sessionIDAlsoNodejs))
                        {
                            valid = true;
                        }
                        ArchiveJPEGObject nodejsThread = proxy.ImageHandlerForWebclientArchiveUniqueID(videoSessionID);
                        if (nodejsThread != null)
                        {
                            ArchiveJpeg = nodejsThread;
                            nodejsThread.NewFrameEvent += new Action<byte[]>(OnNewFrame);
                        }
                    }
                    else if (ClientToSTE)
                    {
                        // Check if the video session ID is valid and get the sessionID connected to this video session ID

                        string sessionIDAlso = proxy.VideoSessionIDIsValid(videoSessionID);
                        if (!string.IsNullOrEmpty(sessionIDAlso))
                        {
                            entityIDofTranscodingGatewayChannel = Convert.ToInt64(sessionIDAlso);

                            valid = true;
                        }

                        if (entityIDofTranscodingGatewayChannel > 0)
                        {
                            MethodResult<SolneDor.BusinessLogic.HeavyweightEntities.TransCodingGatewayChannelSolneDorEntity> transGateChan = InstallationManager.GetInstance().GetInstallation(InstallationManager.GetInstance().GetInstallationIDs()[0]).EntityAgent.GetHeavyweightEntityByID<SolneDor.BusinessLogic.HeavyweightEntities.TransCodingGatewayChannelSolneDorEntity>(entityIDofTranscodingGatewayChannel);
                            if (transGateChan != null && transGateChan.Result == SolneDor.Base.Error.OK && InstallationManager.GetInstance().GetInstallation(InstallationManager.GetInstance().GetInstallationIDs()[0]).IsEqualOrSubtypeOf(SolneDor.BusinessLogic.HeavyweightEntities.TransCodingGatewayChannelSolneDorEntity.EntityType, transGateChan.ReturnValue.Type))
                            {
                                transChannel = transGateChan.ReturnValue;
                                // Subscribes to heavyweight events so a state change or disabling
                                // of this channel can stop the handler. Cleanup unsubscribes with
                                // an equal delegate, which removes this subscription.
                                if (transChannel != null)
                                    InstallationManager.GetInstance().HeavyweightEventReceived += new Action<HeavyweightEvent>(RTSPHandler_HeavyweightEventReceived);
                            }
                        }
                    }
                    else
                    {
                        // Mobile-camera mode: valid if the proxy returns camera info for the ID.
                        // The info is fetched again further down and stored in the field.
                        MobileCamInfo mobileCamInfo = proxy.MobileCamVideoSessionIDIsValid(videoSessionID);
                        if (mobileCamInfo != null)
                        {
                            valid = true;
                        }
                    }

                    // If the video session ID was not valid, abort
                    if (!valid)
                    {
                        Log.Info("run", "Provided video session ID for RTSP isn't valid, stopping this connection.");

                        Shutdown = true;
                        try
                        {
                            fromMobileClientOrCMSocket.Disconnect(true);
                            fromMobileClientOrCMSocket.Close();
                            fromMobileClientOrCMSocket = null;
                        }
                        catch (Exception e)
                        {
                            Log.Error("run", "Exception occured: " + e.Message);
                        }
                        break;
                    }

                    // Get the sessionID connected to this video session ID

                    if (NodejsConnection)
                    {
                        // sessionID is filled only after validation. Until then
                        // IsHandlerForSessionID matches only an empty string.
                        sessionID = proxy.GetSessionIDFromVideoSessionForWebclient(videoSessionID);
                    }
                    else if (ClientToSTE)
                    {
                        sessionID = proxy.GetSessionIDFromVideoSession(videoSessionID);
                    }
                    else
                    {
                        // This assigns the field, which the connect step and the cleanup read. A
                        // null result here throws on the SessionID access.
                        mobileCamInfo = proxy.GetMobileCamInfoFromMobileCamVideoSession(videoSessionID);
                        sessionID = mobileCamInfo.SessionID;
                    }

                    // If this is the first run of the RTSPHandler & we deal with a new connection, connect to the CP2 or mobile client.

                    if (!NodejsConnection && toSTEorMobileClientSocket == null)
                    {
                        try
                        {
                            // CMServer to transcodingEngine connection or mobileClient to find transcodinGatewayChannel?
                            if (ClientToSTE)
                            {
                                int secondCounter = 0;
                                // Polls once per second until the channel's stored state reaches
                                // RTSP_WAITING (2) or later. Each poll reloads the entity, because
                                // transChannel is only a loaded copy. After more than 60 polls
                                // (about 61 s) the handler shuts down.
                                while (transChannel.TranscodingState < (long)TGC_STATE.TGC_STATE_RTSP_WAITING && !Shutdown)
                                {
                                    if (secondCounter > 60)
                                    {
                                        Shutdown = true;

                                        break;
                                    }

                                    Thread.Sleep(1000);

                                    MethodResult<TransCodingGatewayChannelSolneDorEntity> transGateChan = InstallationManager.GetInstance().GetInstallation(InstallationManager.GetInstance().GetInstallationIDs()[0]).EntityAgent.GetHeavyweightEntityByID<TransCodingGatewayChannelSolneDorEntity>(entityIDofTranscodingGatewayChannel);
                                    if (transGateChan != null && transGateChan.Result == SolneDor.Base.Error.OK && InstallationManager.GetInstance().GetInstallation(InstallationManager.GetInstance().GetInstallationIDs()[0]).IsEqualOrSubtypeOf(SolneDor.BusinessLogic.HeavyweightEntities.TransCodingGatewayChannelSolneDorEntity.EntityType, transGateChan.ReturnValue.Type))
                                    {
                                        transChannel = transGateChan.ReturnValue;
                                    }

                                    secondCounter++;
                                }

                                if (Shutdown)
                                {
                                    break;
                                }

                                // Marks the channel RTSP_START and saves it before connecting, so
                                // the stored state shows that the RTSP hand-off has begun.
                                transChannel.TranscodingState = (long)TGC_STATE.TGC_STATE_RTSP_START;

                                // Save the thing
                                InstallationManager.GetInstance().GetInstallation(InstallationManager.GetInstance().GetInstallationIDs()[0]).EntityAgent.SetEntity(transChannel);

                                if (toSTEorMobileClientSocket == null)
                                {
                                    toSTEorMobileClientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                                    toSTEorMobileClientSocket.SendTimeout = 10000;
                                    toSTEorMobileClientSocket.ReceiveTimeout = 10000;

                                    // Connects to the address and port stored on the channel.
                                    // IPAddress.Parse accepts only a literal address, so any parse
                                    // or connect failure ends up in the catch below and is logged.
                                    toSTEorMobileClientSocket.Connect(new IPEndPoint(IPAddress.Parse(transChannel.TranscodingStreamSourceIP), (int)transChannel.TranscodingStreamSourcePort));

                                    // The back tunnel gets both sockets and runs on a background
                                    // thread, so it does not keep the process alive. Its Stop is
                                    // called in cleanup and by ShutdownRequest.
                                    rtspBackTunnel = new RTSPBackTunnel(fromMobileClientOrCMSocket, toSTEorMobileClientSocket);

                                    Thread rtspBackTunnelThread = new Thread(rtspBackTunnel.Run);
                                    if (rtspBackTunnelThread != null)
                                    {
                                        Log.Info("run", "Provided video session ID for RTSP is valid, forwarding to TranscodingEngine.");

                                        rtspBackTunnelThread.Name = "RTSP connection to client " + clientOrCMIP;
                                        rtspBackTunnelThread.IsBackground = true;
                                        rtspBackTunnelThread.Start();
                                    }
                                }
                            }
                            // mobileClient to camera connection
                            else if (toSTEorMobileClientSocket == null)
                            {
                                toSTEorMobileClientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                                toSTEorMobileClientSocket.SendTimeout = 10000;
                                toSTEorMobileClientSocket.ReceiveTimeout = 10000;

                                if (mobileCamInfo != null)
                                {
                                    string hostFilteredForIP = mobileCamInfo.Host;
                                    int port = 554;
                                    if(mobileCamInfo.Host.Contains(":"))
                                    {
                                        string[] split = mobileCamInfo.Host.Split(':');
                                        hostFilteredForIP = split[0];
                                        if(split.Length > 1)
                                        {
                                            port = Convert.ToInt32(split[1]);
                                        }
                                    }
                                    toSTEorMobileClientSocket.Connect(new IPEndPoint(IPAddress.Parse(hostFilteredForIP), port));

                                    rtspBackTunnel = new RTSPBackTunnel(fromMobileClientOrCMSocket, toSTEorMobileClientSocket);

                                    Thread rtspBackTunnelThread = new Thread(rtspBackTunnel.Run);
                                    if (rtspBackTunnelThread != null)
                                    {
                                        Log.Info("run", "Forwarding CM to MobileClient.");

                                        rtspBackTunnelThread.Name = "RTSP connection to client " + hostFilteredForIP;
                                        rtspBackTunnelThread.IsBackground = true;
                                        rtspBackTunnelThread.Start();
                                    }
                                }
                                else
                                {
                                    // Without camera info there is nowhere to connect, so the
                                    // handler stops. The socket created above is closed in
                                    // cleanup.
                                    Shutdown = true;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Error("run", "Exception occured: " + ex.Message);
                        }
                    }
                }

                // Forward request from client/CM to STE

                if (toSTEorMobileClientSocket != null)
                {
                    try
                    {
                        toSTEorMobileClientSocket.Send(bufDataRead);
                    }
                    catch
                    {
                    }
                }
            }

            // Done, cleanup

            if (Shutdown)
            {
                Log.Info("run", "RTSP connection to " + clientOrCMIP + " closed.");

                if (fromMobileClientOrCMSocket != null)
                {
                    try { fromMobileClientOrCMSocket.Close(1000); }
                    catch { }
                }

                if (toSTEorMobileClientSocket != null)
                {
                    try { toSTEorMobileClientSocket.Close(1000); }
                    catch { }
                }

                try
                {
                    // If we could identify the client/CM we are probably still connected to the session database; clean it up.
                    
                    if (valid)
                    {
                        if (NodejsConnection)
                        {
                            if (LiveJpeg != null)
                            {
                                LiveJpeg.Shutdown = true;
                            }
                            if (ArchiveJpeg != null)
                            {
                                ArchiveJpeg.Shutdown = true;
                            }
                        }
                        else if (ClientToSTE)
                        {
                            if (transChannel != null)
                                InstallationManager.GetInstance().HeavyweightEventReceived -= new Action<HeavyweightEvent>(RTSPHandler_HeavyweightEventReceived);
                        }
                        else
                        {
                            if (mobileCamInfo != null)
                            {
                                // Picks the first video source whose MobileCamUID equals the
                                // camera's device ID and which, with all its parents, is enabled
                                // and without error. Its ID is then used to set the status to
                                // false in the status entity, which is saved back.
                                var allVs = InstallationManager.GetInstance().GetInstallation(InstallationManager.GetInstance().GetInstallationIDs()[0]).EntityAgent.GetHeavyweightEntitiesByType<VideoSourceEntity>(VideoSourceEntity.EntityType);
                                VideoSourceEntity vidSource = null;
                                if (allVs.Result == Error.OK && allVs.ReturnValue != null && allVs.ReturnValue.Count > 0)
                                {
                                    foreach (VideoSourceEntity vs in allVs.ReturnValue)
                                    {
                                        if (vs.MobileCamUID.Equals(mobileCamInfo.UniqueDeviceID) && InstallationManager.IsEntityAndAllParentsEnabledAndWithoutError(InstallationManager.GetInstance().GetInstallationIDs()[0], vs.ID))
                                        {
                                            vidSource = vs;
                                            break;
                                        }
                                    }
                                }
                                if (vidSource != null)
                                {
                                    var mobileCamStatus = InstallationManager.GetInstance().GetInstallation(InstallationManager.GetInstance().GetInstallationIDs()[0]).EntityAgent.GetHeavyweightEntityByID<MobileCamStatusEntity>(MobileCamStatusEntityID);
                                    if (mobileCamStatus != null && mobileCamStatus.Result == Error.OK)
                                    {
                                        MobileCamStatusEntity mCamStatus = mobileCamStatus.ReturnValue;
                                        if (mCamStatus != null)
                                        {
                                            mCamStatus.SetStatus(false, vidSource.ID);
                                            InstallationManager.GetInstance().GetInstallation(InstallationManager.GetInstance().GetInstallationIDs()[0]).EntityAgent.SetEntity(mCamStatus);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                }

                // Stops the back tunnel last, after both sockets have already been closed above.
                try
                {
                    if (rtspBackTunnel != null)
                    {
                        rtspBackTunnel.Stop();
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("run", "Exception occured: " + ex.Message);
                }
            }

            // We're done here.
        }

        /// <summary>
        /// Sends an RTSP SET_PARAMETER message with pan, tilt and zoom speeds over the outgoing
        /// socket. It does nothing in web-client mode or once Shutdown is set. float.ToString()
        /// uses the current culture, so the decimal separator follows the thread's culture
        /// settings.
        /// </summary>
        public void SendDewarpingCommands(float panSpeed, float tiltSpeed, float zoomSpeed)
        {
            if (toSTEorMobileClientSocket != null && !Shutdown)
            {
                try
                {
                    string response = "SET_PARAMETER RTSP/1.0\r\nContent-type: text/parameters\r\n" + "dewarping\r\n" + "pan: "
                        + panSpeed.ToString() + "\r\n" + "tilt: " + tiltSpeed.ToString() + "\r\n" + "zoom: " + zoomSpeed.ToString() + "\r\n\r\n";
                    Byte[] sendBytes = Encoding.ASCII.GetBytes(response);
                    toSTEorMobileClientSocket.Send(sendBytes);
                }
                catch (Exception ex)
                {
                    Log.Error("SendDewarpingCommands", " Exception occured: " + ex.Message);
                }
            }

        }

        /// <summary>
        /// Reacts only to events whose source is this handler's channel. It reloads the channel and
        /// shuts down when the state is above RUNNING (5), so SHUTTING_DOWN (6) or LOST_CONNECTION
        /// (7), or when the channel is disabled.
        /// </summary>
        void RTSPHandler_HeavyweightEventReceived(HeavyweightEvent args)
        {
            if (args.SourceID == entityIDofTranscodingGatewayChannel)
            {
                MethodResult<SolneDor.BusinessLogic.HeavyweightEntities.TransCodingGatewayChannelSolneDorEntity> transGateChan = InstallationManager.GetInstance().GetInstallation(InstallationManager.GetInstance().GetInstallationIDs()[0]).EntityAgent.GetHeavyweightEntityByID<SolneDor.BusinessLogic.HeavyweightEntities.TransCodingGatewayChannelSolneDorEntity>(entityIDofTranscodingGatewayChannel);
                if (transGateChan != null && transGateChan.Result == SolneDor.Base.Error.OK && InstallationManager.GetInstance().GetInstallation(InstallationManager.GetInstance().GetInstallationIDs()[0]).IsEqualOrSubtypeOf(SolneDor.BusinessLogic.HeavyweightEntities.TransCodingGatewayChannelSolneDorEntity.EntityType, transGateChan.ReturnValue.Type))
                {
                    transChannel = transGateChan.ReturnValue;
                    if (transChannel.TranscodingState > Convert.ToInt64(TGC_STATE.TGC_STATE_RUNNING) || !transChannel.ChannelEnabled)
                    {
                        Shutdown = true;
                    }
                }
            }
        }

        /// <summary>
        /// Unlike Stop, this also stops the back tunnel at once instead of waiting for Run's next
        /// pass and cleanup.
        /// </summary>
        public void ShutdownRequest()
        {
            Shutdown = true;
            if (rtspBackTunnel != null)
            {
                rtspBackTunnel.Stop();
            }
        }

        public void Stop()
        {
            Shutdown = true;
        }

        /// <summary>
        /// String equality against the session ID resolved on the first request. A null argument
        /// returns false.
        /// </summary>
        public bool IsHandlerForSessionID(string sessionID)
        {
            if (this.sessionID.Equals(sessionID))
            {
                return true;
            }

            return false;
        }

        public bool IsHandlerForVideoSessionID(string videoSessionID)
        {
            if (this.videoSessionID.Equals(videoSessionID))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Matches only mobile-camera sessions, because mobileCamInfo is set only on that path.
        /// </summary>
        public bool IsHandlerForUniqueID(string uniqueID)
        {
            if (mobileCamInfo != null && mobileCamInfo.UniqueDeviceID.Equals(uniqueID))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Matches only transcoding sessions, by the channel's CameraID. transChannel is set only
        /// on that path.
        /// </summary>
        public bool IsHandlerForVideoSourceID(long ID)
        {
            if (transChannel != null && transChannel.CameraID == ID)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The numeric order matters: Run waits while the state is below RTSP_WAITING, and the
        /// event handler stops the handler above RUNNING.
        /// </summary>
        private enum TGC_STATE : long
        {
            TGC_STATE_ERROR = -1,
            TGC_STATE_UNSTARTED = 0,
            TGC_STATE_FIRST_REQUEST = 1,
            TGC_STATE_RTSP_WAITING = 2,
            TGC_STATE_RTSP_START = 3,
            TGC_STATE_RTSP_DONE = 4,
            TGC_STATE_RUNNING = 5,
            TGC_STATE_SHUTTING_DOWN = 6,
            TGC_STATE_LOST_CONNECTION = 7
        }

        // Sends the newest frame to the web client
        private void OnNewFrame(Byte[] frame)
        {
            lock (InternalImageLock)
            {
                string image = string.Empty;

                if (frame != null)
                {
                    // The frame is sent as Base64 text followed by the end marker. An empty frame
                    // yields an empty string and is skipped.
                    image = System.Convert.ToBase64String(frame);
                }

                // Copies the field once, so the null and connected checks and the Send all use the
                // same socket object.
                Socket clientSocket = fromMobileClientOrCMSocket;
                if (clientSocket != null && clientSocket.Connected && !string.IsNullOrWhiteSpace(image))
                {
                    try
                    {
                        clientSocket.Send(Encoding.UTF8.GetBytes(image + EndCharactersOfFramesForWebclient));
                    }
                    catch (Exception ex)
                    {
                        Log.Error("OnNewFrame", "Exception occured: " + ex.Message);
                        // A failed send stops the handler; Run sees the flag on its next pass and
                        // cleans up.
                        Shutdown = true;
                    }
                }

                // Reset the timeout, because a new image was set
                if (LiveJpeg != null && !Shutdown)
                {
                    LiveJpeg.Timer.Stop();
                    LiveJpeg.Timer.Interval = 10000; // and reset the timer
                    LiveJpeg.Timer.Start();
                }

                if (ArchiveJpeg != null && !Shutdown)
                {
                    ArchiveJpeg.Timer.Stop();
                    ArchiveJpeg.Timer.Interval = 10000; // and reset the timer
                    ArchiveJpeg.Timer.Start();
                }
            }
        }
    }
}
