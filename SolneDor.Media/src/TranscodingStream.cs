/*
 * Serves one transcoded camera channel to an RTSP or RDV client over a single TCP connection. A
 * listener thread accepts the connection and parses each received request, answering OPTIONS,
 * DESCRIBE (with digest authentication), SETUP, PLAY, PAUSE, GET_PARAMETER, SET_PARAMETER and
 * TEARDOWN. Frames come from the DirectShow sample-grabber callback (raw RGB encoded to JPEG, or
 * H.264/H.265 bytes) or through EnqueueMediaFrame, and are queued only while playing. A sender
 * thread started in the constructor drains that queue and either wraps each frame in an 8-byte RDV
 * header or splits it into RTSP-interleaved RTP packets with codec-specific payload headers. The
 * _play, _teardown and _stopThread flags, the socket field and the queue are shared between these
 * threads, and a 20-second one-shot timer, re-armed by every recognised request, tears the session
 * down when the client goes quiet.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Principal;
using System.Text;
using System.Runtime.InteropServices;
using System.Threading;
using DirectShowLib;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.JwtToken;
using SolneDor.DataAccess;
using Lanratra.Media.Contract;
using SolneDor.Base;
using SolneDor.Media.GridObjects;

namespace SolneDor.Media
{
    /// <summary>
    /// Acts both as the DirectShow sample-grabber callback and as the streaming endpoint for one
    /// channel; at most one client socket is served at a time, held in _transcodingStreamSocket.
    /// </summary>
    public class TranscodingStream : ISampleGrabberCB
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(TranscodingStream));

        /// <summary>
        /// Size of the '$', channel byte and two-byte length that RTSP interleaving puts before
        /// each RTP packet; packet buffers reserve these bytes first.
        /// </summary>
        private const int RTSP_INTERLEAVE_HEADER_SIZE = 4;
        /// <summary>
        /// Fixed RTP header length without CSRC entries; the payload header or payload starts right
        /// after these 12 bytes plus the interleave prefix.
        /// </summary>
        private const int RTP_HEADER_SIZE = 12;
        /// <summary>
        /// Sent in the Allow header of 405 replies from HandleCommandNotSupported.
        /// </summary>
        private const string ALLOWED_COMMAND_NAMES = "DESCRIBE, PAUSE, PLAY, SETUP, TEARDOWN, OPTIONS";
        private const string RTSP_OK = "RTSP/1.0 200 OK\r\n";
        private const string RTSP_UNAUTHORIZED = "RTSP/1.0 401 Unauthorized\r\n";
        private const string DIGEST_USERNAME = "Digest username=\"";
        private const string DIGEST_REALM = "realm=\"";
        private const string DIGEST_RESPONSE = "response=\"";
        private const string DIGEST_AUTHORIZATION = "Authorization: ";
        private const string DIGEST_URI = "uri=\"";
        /// <summary>
        /// NAL unit type given to the H.265 fragmentation header for frames that are not
        /// I-keyframes; I-keyframes use the type parsed from their own data.
        /// </summary>
        private const int DEFAULT_H265_NAL_UNIT_TYPE = 19;
        /// <summary>
        /// Non-null while listening; the accept loop runs only while this is set, and StartListen
        /// returns early if it is already assigned.
        /// </summary>
        private TcpListener _tcpListener;
        /// <summary>
        /// Set by TEARDOWN, request or socket errors and the reset timer; the accept loop checks it
        /// on each pass, disconnects and exits, and nothing in this class clears it, so an instance
        /// serves a single session.
        /// </summary>
        private bool _teardown = false;
        public TransCodingGatewayChannelSolneDorEntity TransCodingGatewayChannelData;
        private readonly IMetadataSwitch _metadataSwitch;
        private Thread _handleTranscodingStreamConnectionThread;
        /// <summary>
        /// Set only by StopListener; it ends the accept loop, the sender thread and any frame
        /// currently being packetized.
        /// </summary>
        private bool _stopThread;

        /// <summary>
        /// Reused JPEG encoding buffer, truncated to zero length before each MJPEG frame is
        /// encoded.
        /// </summary>
        private readonly MemoryStream _memStream = new MemoryStream();

        protected readonly FrameTypeParser FrameTypeParser = new FrameTypeParser();

        /// <summary>
        /// RTP timestamp of the last video frame sent; all fragments of one frame share it and PLAY
        /// reports it in RTP-Info.
        /// </summary>
        private int _rtpTimeStampVideo;
        /// <summary>
        /// RTP timestamp of the last audio frame sent; PLAY reports it in the audio RTP-Info entry.
        /// </summary>
        private int _rtpTimeStampAudio;
        /// <summary>
        /// Baseline taken from the first frame ever enqueued; RTP timestamps are computed as
        /// offsets from it.
        /// </summary>
        private Int64 _firstSolneDorTimestamp;

        /// <summary>
        /// Last video RTP timestamp, used to keep timestamps strictly increasing and reported by
        /// GET_PARAMETER; PLAY resets it to 0.
        /// </summary>
        private Int32 _previousRtpTimeStamp;
        /// <summary>
        /// Archive time that npt offsets are added to; GenerateRange sets it from the alarm range
        /// or the channel's archive timestamp.
        /// </summary>
        private Int64 _archiveStartTimestamp;
        /// <summary>
        /// Archive end time from a PLAY range; when positive, frames later than it are dropped and
        /// the archive callback is invoked.
        /// </summary>
        private Int64 _archiveEndTimestamp;
        /// <summary>
        /// RTP sequence counters start at 1 and are incremented once per packet sent for that
        /// medium.
        /// </summary>
        private Int16 _sequenceNumberVideo = 1;
        private Int16 _sequenceNumberAudio = 1;

        /// <summary>
        /// Gates enqueuing, the sender loop and SendPacket; PLAY sets it, PAUSE, TEARDOWN and
        /// resets clear it.
        /// </summary>
        private bool _play;
        /// <summary>
        /// Once autodetection ran for one connection it stays on, so later connections overwrite
        /// ProxyIPAdress too.
        /// </summary>
        private bool _autodetect;
        /// <summary>
        /// Makes SendPacket log the remote endpoint only for the first packet of this instance.
        /// </summary>
        private bool _connectionInfo;

        private Socket _transcodingStreamSocket;
        /// <summary>
        /// Last CSeq parsed from a non-RDV request; echoed in every reply and reused in the
        /// server-sent TEARDOWN.
        /// </summary>
        private int _cSeq;
        /// <summary>
        /// Random SSRCs drawn anew for each accepted connection and advertised in the SETUP
        /// Transport headers.
        /// </summary>
        private UInt32 _ssrcVideo;
        private UInt32 _ssrcAudio;
        /// <summary>
        /// Dimensions and stride used to wrap raw DirectShow RGB buffers as a 24-bit bitmap; they
        /// must match the grabber's media type.
        /// </summary>
        public int VideoWidth = 0;
        public int VideoHeight = 0;
        public int VideoStride = 0;
        /// <summary>
        /// When true, BufferCB drops every DirectShow buffer before it is inspected.
        /// </summary>
        public bool IgnoreDShowFrames;
        /// <summary>
        /// Request path captured from OPTIONS and inserted into the RTP-Info URLs of the PLAY
        /// reply.
        /// </summary>
        private string _videoSessionID = string.Empty;
        /// <summary>
        /// Length in seconds advertised for alarm playback; GenerateRange keeps it at 60 or more.
        /// </summary>
        private Int64 _playbackSeconds = 60;
        /// <summary>
        /// Maximum payload bytes per RTP packet; SETUP may replace it with a positive blocksize
        /// from the request.
        /// </summary>
        private Int32 _blockSize = 1300;
        /// <summary>
        /// npt range written into the SDP a=range line; GenerateRange replaces it in playback mode.
        /// </summary>
        private string _range = "0.000000-";
        /// <summary>
        /// Set from the User-Agent by the parser; selects "RTP/AVP" instead of "RTP/AVP/TCP" in the
        /// SDP video m-line.
        /// </summary>
        private bool _useRfcComplaintProto;
        /// <summary>
        /// When set, MJPEG frames are sent whole, without the JPEG payload header or the SOF/EOI
        /// trimming.
        /// </summary>
        private bool _oldMJPEGStreaming;
        #region Variable definitions

        /// <summary>
        /// Current stream time pushed in by UpdateTimeStamp; it stamps frames built from DirectShow
        /// buffers and answers GET_PARAMETER early in a stream.
        /// </summary>
        private Int64 _solneDorTimestamp;
        /// <summary>
        /// Timestamp of the last frame sent; it drives the MJPEG frame-rate throttle and
        /// GET_PARAMETER, and PLAY resets it to 0.
        /// </summary>
        private Int64 _previousSolneDorTimestamp;
        /// <summary>
        /// True until the first frame goes to the sender; while true, H.265 P-frames and audio
        /// frames are discarded.
        /// </summary>
        private bool _startWithIFrame = true;
        /// <summary>
        /// Session identifier from InstallationManager, used in Session headers and the SDP origin
        /// line.
        /// </summary>
        private readonly Int64 _sessionID;
        private bool _userAgentProvided;
        /// <summary>
        /// Keeps the nonce last issued in a 401 reply so the next DESCRIBE can be checked against
        /// it.
        /// </summary>
        private readonly NonceCalculator _nonceCalculator = new NonceCalculator();
        private readonly JpegRtpPacketizationHeader _jpegRtpPacketizationHeader;

        #endregion

        #region Token Variable

        /// <summary>
        /// Non-null means DESCRIBE answers with the SDP; it comes from the constructor or from a
        /// successful digest check.
        /// </summary>
        private IToken _token;
        /// <summary>
        /// RTP payload type for audio: 97 for AAC, 0 for anything else, chosen when a connection is
        /// accepted.
        /// </summary>
        private int _audioCodecRtpMediaType;
        /// <summary>
        /// Filled from incoming audio frames; CreateSdpAudio waits briefly for a non-zero sample
        /// rate before building the AAC lines.
        /// </summary>
        private int _audioSampleRate;
        private int _audioBitRate;

        #endregion

        #region public Properties/Event
        /// <summary>
        /// Audio codec of the channel; Undefined leaves the audio entry out of RTP-Info, and the
        /// value is read when a connection is accepted.
        /// </summary>
        public MediaCodec AudiCodec { get; set; } = MediaCodec.Undefined;
        /// <summary>
        /// True only while a client socket exists and reports itself connected.
        /// </summary>
        public bool TranscodingRunning
        {
            get
            {
                return (_transcodingStreamSocket != null && _transcodingStreamSocket.Connected);
            }
        }
        /// <summary>
        /// Counts frames handed to the sender, audio frames included.
        /// </summary>
        public int ImageCounter { get; private set; }

        /// <summary>
        /// Latest H.265 parameter sets taken from the frame parser; SendVpsSpsPps sends them before
        /// each H.265 I-keyframe.
        /// </summary>
        public byte[] SequenceParameterSet { get; private set; }
        public byte[] PictureParameterSet { get; private set; }
        public byte[] VideoParameterSet { get; private set; }

        public delegate void UpdateTimeStampDelegate(Int64 timestamp);

        #endregion

        /// <summary>
        /// Set by the request parser when the client speaks RDV; RDV requests skip CSeq parsing and
        /// get no PLAY reply.
        /// </summary>
        private bool _rdv = false;

        #region Constructors


        /// <summary>
        /// Starts the sender thread at once as a foreground thread that polls until StopListener
        /// sets _stopThread; listening starts later through StartListen or the first incoming
        /// frame.
        /// </summary>
        public TranscodingStream(TransCodingGatewayChannelSolneDorEntity transcodingChannel,
            IMetadataSwitch metadataSwitch, Action releaseChannelAction, IToken token, Action<IToken> updateUserToken)
        {
            TransCodingGatewayChannelData = transcodingChannel;
            _metadataSwitch = metadataSwitch;
            _disableChannelAction = releaseChannelAction;
            _updateUserToken = updateUserToken;
            _token = token;
            new Thread(SendTranscodedFrames) { Name = @"RTPSenderThread" }.Start();
            _sessionID = InstallationManager.GetNextId(TransCodingGatewayChannelData.InstallationID);
            _jpegRtpPacketizationHeader = new JpegRtpPacketizationHeader();
        }
        #endregion

        #region public Methods
        /// <summary>
        /// Stores the current stream time; frames built from DirectShow buffers are stamped with
        /// it.
        /// </summary>
        public void UpdateTimeStamp(Int64 timestamp)
        {
            _solneDorTimestamp = timestamp;

        }

        /// <summary>
        ///     Stop the listener
        /// </summary>
        public void StopListener()
        {
            // Tells a connected client to tear down before the listener is closed; closing the
            // server socket makes a pending AcceptSocket throw, which ends the accept loop.
            SendCommandTeardown();
            if (_tcpListener != null)
            {
                if (_tcpListener.Server != null)
                {
                    _tcpListener.Server.Close();
                }

                _tcpListener.Stop();
            }
            // Stops the sender thread and the accept loop on their next check.
            _stopThread = true;
        }

        /// <summary>
        ///     Start listen
        /// </summary>
        public void StartListen()
        {
            // Listens on the channel's configured source IP and port, or on the channel's own
            // listener when one is supplied.
            StartListen(IPAddress.Parse(TransCodingGatewayChannelData.TranscodingStreamSourceIP),
                (int)TransCodingGatewayChannelData.TranscodingStreamSourcePort, TransCodingGatewayChannelData.Tcplistener);
        }

        /// <summary>
        /// Set only after a listener is in place; frame callbacks call StartListen while it is
        /// false, so a failed start is retried with the next frame.
        /// </summary>
        private bool _tcpListenerStarted;
        /// <summary>
        /// One-shot 20-second timer whose expiry calls TriggerReset; every recognised request
        /// re-arms it.
        /// </summary>
        private System.Threading.Timer _myResetTimer;
        private readonly Action _disableChannelAction;
        private readonly Action<IToken> _updateUserToken;

        private void StartListen(IPAddress addr, int port, TcpListener tcplistener)
        {
            // The timer is armed before listening, so a session is reset if no recognised request
            // arrives within 20 seconds.
            _myResetTimer = new System.Threading.Timer(TriggerReset);
            _myResetTimer.Change(20000, -1);
            if (Log.IsInfoEnabled())
            {
                Log.Info("StartListen", " Requested local endpoint is " + addr?.ToString() + ":" + port);
            }

            // A second call with a listener in place does not open another one.
            if (_tcpListener != null)
            {
                Log.Warn("StartListen", " RTSPListener already connected.");
                return;
            }

            // A listener supplied by the channel is used as given, without calling Start on it.
            if (tcplistener != null)
            {
                _tcpListener = tcplistener;
            }
            else
            {
                _tcpListener = new TcpListener(addr, port);
                try
                {
                    // Stop before Start so a listener object can be started without an exception
                    // from a prior state.
                    _tcpListener.Stop();
                    _tcpListener.Start();
                }
                catch (Exception ex)
                {
                    // Clearing the listener keeps the accept thread from starting and allows a
                    // later retry.
                    _tcpListener = null;
                    Log.Warn("StartListen", " Cannot start listen" + ex.Message);
                    return;
                }
            }

            _tcpListenerStarted = true;
            // Background thread, so it does not keep the process alive while blocked in
            // AcceptSocket.
            _handleTranscodingStreamConnectionThread = new Thread(AcceptedSocket)
                { Name = @"HandleRTSPConnectionThread", IsBackground = true };
            _handleTranscodingStreamConnectionThread.Start();
        }

        /// <summary>
        /// Persists the channel entity through the first installation's entity agent; virtual so
        /// the persistence step can be replaced.
        /// </summary>
        protected virtual void SetEntity()
        {
            InstallationManager.GetInstance().GetInstallation(InstallationManager.GetInstance().GetInstallationIDs()[0]).EntityAgent.SetEntity(TransCodingGatewayChannelData);
        }

        /// <summary>
        /// Accepts one client, then keeps calling HandleConnection on that same socket, one receive
        /// per pass, until _teardown or _stopThread is set; afterwards the channel is released.
        /// </summary>
        private void AcceptedSocket()
        {
            Socket s = null;
            while (_tcpListener != null)
            {
                // this terminates the thread
                if (_stopThread) return;


                //this is for stopping the channel
                try
                {
                    // A teardown disconnects the socket if still connected and leaves the loop,
                    // which ends this thread.
                    if (_teardown)
                    {
                        if (s != null && s.Connected)
                        {
                            Log.Info("AcceptedSocket", "Disconnecting Socket: " + s.RemoteEndPoint);
                            s.Disconnect(true);
                        }
                        s = null;
                        break;
                    }

                    // A new connection is accepted only when no socket is held; the state is set
                    // to Accepted and saved before blocking.
                    if (s == null)
                    {


                        TransCodingGatewayChannelData.TranscodingState = (long)TranscodingState.Accepted;
                        SetEntity();
                        Log.Info("AcceptedSocket", $" Waiting for new connection on " + _tcpListener.LocalEndpoint);
                        // Blocks until a client connects; an exception here, such as from
                        // StopListener closing the listener, is caught below and sets _teardown.
                        s = _tcpListener.AcceptSocket();
                        Log.Info("AcceptedSocket",
                            $" Connection from " + s.RemoteEndPoint + " local endpoint " + _tcpListener.LocalEndpoint);
                        // Fresh random SSRCs per connection keep the streams of different sessions
                        // apart.
                        Random r = new Random();
                        _ssrcVideo = (uint)r.Next();
                        _ssrcAudio = (uint)r.Next();
                        _audioCodecRtpMediaType = AudiCodec == MediaCodec.AAC ? 97 : 0;
                        _transcodingStreamSocket = s;
                        _transcodingStreamSocket.DontFragment = true;
                        // NoDelay disables Nagle's algorithm so small RTP packets and replies are
                        // sent without waiting to coalesce.
                        _transcodingStreamSocket.NoDelay = true;
                        // In autodetect mode the proxy address becomes the text before the first
                        // colon of the remote endpoint string.
                        if (TransCodingGatewayChannelData.ProxyIPAdress.ToLower() == "autodetect" || _autodetect)
                        {
                            _autodetect = true;
                            TransCodingGatewayChannelData.ProxyIPAdress = s.RemoteEndPoint.ToString().Substring(0, s.RemoteEndPoint.ToString().IndexOf(":", StringComparison.Ordinal));
                        }

                    }
                    // Each pass handles exactly one received buffer from the client.
                    HandleConnection(new SocketAdapter(s));
                }
                catch (Exception ex)
                {
                    // Any failure ends the session: the next pass sees _teardown, disconnects and
                    // leaves the loop.
                    Log.Warn("AcceptedSocket", ex.Message);
                    _teardown = true;
                }
            }

            // Releases the channel through the callback given to the constructor once the loop
            // ends.
            DisableChannel();
        }

        /// <summary>
        /// Timer callback signature; forwards to the parameterless reset.
        /// </summary>
        private void TriggerReset(object state)
        {
            TriggerReset();
        }

        /// <summary>
        /// Ends the session from the timer or after a send failure: stops playback, empties the
        /// queue, sends TEARDOWN to the client, releases the channel, then drops the socket and the
        /// timer.
        /// </summary>
        private void TriggerReset()
        {
            if (Log.IsDebugEnabled())
            {
                Log.Debug("TriggerReset","Reset and Teardown: " + new StackTrace(true));
            }
            Log.Info("TriggerReset", "No Keep Alive for 20 sec");
            _teardown = true;
            _play = false;
            _myFrameQueue.Clear();
            // SendCommandTeardown already closes the socket and disposes the timer when it
            // succeeds; the following blocks handle whatever is still set.
            SendCommandTeardown();
            DisableChannel();

            try
            {
                try
                {
                    if (_transcodingStreamSocket != null)
                    {
                        _transcodingStreamSocket.Disconnect(true);
                        _transcodingStreamSocket = null;
                    }
                }
                catch
                {
                    _transcodingStreamSocket = null;
                }



                if (_myResetTimer != null)
                {
                    _myResetTimer.Dispose();
                    _myResetTimer = null;
                }
            }
            catch (Exception exc)
            {
                Log.Error("TriggerReset", "Error while RTSP Timeout" + exc.Message);
            }
        }

        /// <summary>
        /// Recreates the timer if a teardown disposed it, then re-arms it as a one-shot 20-second
        /// timeout (period -1 means no repeat).
        /// </summary>
        private void CreateOrResetTimer(string fctName)
        {
            if(_myResetTimer == null)
                _myResetTimer = new System.Threading.Timer(TriggerReset);
            _myResetTimer.Change(20000, -1);
            Log.Debug(fctName, "Timeout +20s");
        }

        /// <summary>
        ///     Recieve the request from the client
        /// </summary>
        /// <param name="socket"></param>
        internal void HandleConnection(ISocket socket)
        {
            try
            {
                // Buffer sized to the socket's receive buffer; a request longer than this is split
                // across passes.
                Byte[] buffer = new byte[socket.ReceiveBufferSize];

                socket.Receive(buffer);
                // The whole buffer is decoded, not just the bytes received, so unused zero bytes
                // are stripped by the TrimEnd below, whose char[1] holds only '\0'.
                string request = Encoding.UTF8.GetString(buffer, 0, socket.ReceiveBufferSize);
                request = request.Trim();
                request = request.TrimEnd(new char[1]);
                if (request != String.Empty && Log.IsDebugEnabled())
                {
                    Log.Debug("HandleConnection", "#############RECEIVED#################");
                    Log.Debug("HandleConnection", request);
                }
                // Data that is neither RTSP nor RDV is ignored and does not re-arm the timeout.
                if (!TranscodingStreamParser.IsRtsPorRdvRequest(request, ref _rdv))
                {
                    return;
                }

                CreateOrResetTimer("HandleConnection");
                // Reads User-Agent flags that decide the SDP m-line form and the MJPEG
                // packetization.
                TranscodingStreamParser.ParseUserAgent(request, ref _useRfcComplaintProto, ref _userAgentProvided, ref _oldMJPEGStreaming);

                HandleCommands(socket, request);
            }
            catch (System.Threading.ThreadAbortException exception)
            {
                Log.Warn("HandleConnection", exception.Message);
                // A thread abort also marks the session for teardown so the accept loop exits.
                _teardown = true;
            }
            catch (Exception exception)
            {
                Log.Warn("HandleConnection", exception.Message);
                _teardown = true;
            }
        }

        /// <summary>
        /// Parses the method and session path, handles SET_PARAMETER directly, and requires a CSeq
        /// for non-RDV requests before dispatching.
        /// </summary>
        private void HandleCommands(ISocket socket, string request)
        {
            string command;
            var videoSessionID=string.Empty;

            if (TranscodingStreamParser.ParseCommand(request, out command, out videoSessionID) != ErrorCode.OK)
            {
                return;
            }
            // SET_PARAMETER is processed without a CSeq and gets no reply.
            if(command == "SET_PARAMETER")
            {
                HandleCommandSetParameter(request);
                return;
            }
            // RDV requests carry no CSeq, so _cSeq keeps its previous value for the reply.
            if (!_rdv)
            {
                if (!TranscodingStreamParser.ParseCSeq(request, out _cSeq))
                {
                    return;
                }
            }
            HandleCommandsWithMessage(socket, request, command, videoSessionID);
        }

        /// <summary>
        /// Maps the parsed command to its handler; SETUPAUDIO sets up the audio channel, KEEPALIVE
        /// has no effect beyond the timeout re-arm done earlier, and anything unknown gets a 405.
        /// </summary>
        private void HandleCommandsWithMessage(ISocket socket, string request, string command, string videoSessionID)
        {
            switch (command)
            {
                case "OPTIONS":
                {
                    // The session path is captured here and reused in the PLAY reply's RTP-Info
                    // URLs.
                    _videoSessionID = videoSessionID;
                    HandleCommandOptions(socket, _cSeq);
                }
                    break;
                case "DESCRIBE":
                {
                    HandleCommandDescribe(socket, request, _cSeq);
                }
                    break;

                case "SETUP":
                {
                    // A blocksize in SETUP changes the RTP payload size for all later packets of
                    // both media.
                    ApplyBlockSize(request);

                    HandleCommandVideoSetup(socket, _cSeq);
                }
                    break;
                case "SETUPAUDIO":
                {
                    ApplyBlockSize(request);

                    HandleCommandAudioSetup(socket, _cSeq);
                }
                    break;

                case "TEARDOWN":
                {
                    // Set before replying so the accept loop exits on its next pass even if the
                    // reply fails.
                    _teardown = true;
                    HandleCommandTeardown(socket, _cSeq);
                }
                    break;

                case "PLAY":
                {
                    HandleCommandPlay(socket, _cSeq, request);
                }
                    break;

                case "PAUSE":
                {
                    HandleCommandPause(socket, _cSeq);
                }
                    break;

                case "GET_PARAMETER":
                {
                    HandleCommandGetParameter(socket, _cSeq);
                }
                    break;
                case "KEEPALIVE":
                {
                    //do nothing
                }
                    break;
                default:
                {
                    HandleCommandNotSupported(socket, _cSeq, request);
                }
                    break;
            }
        }

        /// <summary>
        /// Keeps the current block size unless the parser yields a positive value; a blocksize of
        /// 0, for example, leaves 1300 in place.
        /// </summary>
        private void ApplyBlockSize(string request)
        {
            int blockSize = _blockSize;
            TranscodingStreamParser.ParseBlockSize(request, ref blockSize);
            if (blockSize > 0)
            {
                _blockSize = blockSize;
            }
        }

        /// <summary>
        /// Ignores unsupported parameters, routes metadata switches to HandleMetadataParameter, and
        /// treats the rest as dewarping pan, tilt and zoom.
        /// </summary>
        private void HandleCommandSetParameter(string request)
        {
            if(!TranscodingStreamParser.IsSupportedSetParameterCommand(request))
            {
                return;
            }

            if(TranscodingStreamParser.IsMetadataSetParameterCommand(request))
            {
                HandleMetadataParameter(request);
                return;
            }

            try
            {
                float pan, tilt, zoom;
                // Parsing failures throw here and are logged below, leaving dewarping unchanged.
                TranscodingStreamParser.ParseDewarpingParameters(request, out pan, out tilt, out zoom);
                if (TransCodingGatewayChannelData.TranscodingStreamSetDewarping != null)
                {
                    // Applies the values, sleeps 200 ms on the request thread, then calls again
                    // with zeros, so each request acts for about 200 ms.
                    TransCodingGatewayChannelData.TranscodingStreamSetDewarping(pan, tilt, zoom);
                    Thread.Sleep(200);
                    TransCodingGatewayChannelData.TranscodingStreamSetDewarping(0, 0, 0);
                }
            }
            catch (Exception exception)
            {
                Log.Error("HandleCommandSetParameter", "Error while trying to parse dewarping pan/tilt/zoom" + exception.Message + exception.StackTrace);
            }
        }

        /// <summary>
        /// Copies the four parsed flags onto the metadata switch when one was supplied.
        /// </summary>
        private void HandleMetadataParameter(string request)
        {
            bool showTrackingData;
            bool showClassification;
            bool showRules;
            bool showPath;

            TranscodingStreamParser.ParseMetadataParameters(request, out showTrackingData, out showClassification, out showRules, out showPath);
            if (_metadataSwitch != null)
            {
                _metadataSwitch.ShowTrackingData = showTrackingData;
                _metadataSwitch.ShowClassification = showClassification;
                _metadataSwitch.ShowRules = showRules;
                _metadataSwitch.ShowPath = showPath;
            }
        }

        /// <summary>
        ///     Handle the RTSP teardown command
        /// </summary>
        /// <param name="s"></param>
        /// <param name="cSeq"></param>
        private void HandleCommandTeardown(ISocket s, int cSeq)
        {
            // The reply carries only CSeq and Session; after it is sent the channel is released,
            // playback stops, the queue is emptied and the timer and socket are dropped.
            string message = string.Format("{0}CSeq: {1}{2}", RTSP_OK, cSeq, Environment.NewLine) +
                String.Format("Session:{0}{1}{2}", _sessionID, Environment.NewLine, Environment.NewLine);

            try
            {
                SendRtspMessage(s, message, "HandleCommandTeardown");
                DisableChannel();
                _play = false;
                _myFrameQueue.Clear();
                if (_myResetTimer != null)
                {
                    _myResetTimer.Dispose();
                    _myResetTimer = null;
                }
                if (_transcodingStreamSocket != null)
                {
                    _transcodingStreamSocket.Disconnect(true);
                    _transcodingStreamSocket = null;
                }
            }
            catch (Exception exc)
            {
                Log.Error("HandleCommandTeardown", string.Format("Error: {0} ", exc));
            }
        }

        /// <summary>
        /// Sends a TEARDOWN request to the connected client, then clears playback state, the queue,
        /// the timer and the socket.
        /// </summary>
        private void SendCommandTeardown()
        {
            string message = string.Empty;
            // Reuses the last CSeq received from the client.
            message += $"TEARDOWN RTSP/1.0{System.Environment.NewLine}CSeq: {_cSeq} {System.Environment.NewLine}Session: {_sessionID}{System.Environment.NewLine}{System.Environment.NewLine}";
            try
            {
                byte[] data = Encoding.ASCII.GetBytes(message);
                // The request is sent only over a connected socket, but the local state below is
                // cleared either way.
                if (_transcodingStreamSocket != null && _transcodingStreamSocket.Connected)
                {
                    _transcodingStreamSocket.Send(data);
                }
                if (Log.IsDebugEnabled())
                {
                    Log.Debug("HandleConnection", "*************SENDING*******************");
                    Log.Debug("HandleConnection", message);
                }

                _play = false;
                _myFrameQueue.Clear();
                if (_myResetTimer != null)
                {
                    _myResetTimer.Dispose();
                    _myResetTimer = null;
                }

                if (_transcodingStreamSocket != null)
                {
                    _transcodingStreamSocket.Close();
                    _transcodingStreamSocket = null;
                }
            }
            catch (Exception e)
            {
                Log.Error("SendCommandTeardown", "Answer not send: " + e.Message);
            }
        }

        /// <summary>
        /// Invokes the release callback given to the constructor, if any.
        /// </summary>
        private void DisableChannel()
        {
            _disableChannelAction?.Invoke();
        }

        /// <summary>
        ///     Handle RTSP play command
        /// </summary>
        /// <param name="s"></param>
        /// <param name="cSeq"></param>
        private void HandleCommandPlay(ISocket s, int cSeq, string request)
        {
            // Works out the archive start from an npt or clock range, tells the archive source
            // where to start, replies with Range and RTP-Info, then enables sending and marks the
            // channel Playing.
            string rangeString = string.Empty;
            // Without a range the playback starts at the archive start found by DESCRIBE.
            Int64 startTime = _archiveStartTimestamp;
            string endTimeString = string.Empty;
            // npt values are seconds from the archive start; for npt=12.5 and an archive start of
            // 1000000 the start becomes 1012500.
            if (request.Contains("npt="))
            {
                float nptTimestamp, endNptTimestamp;
                nptTimestamp = TranscodingStreamParser.ParseNptTime(request, out endNptTimestamp);
                if (endNptTimestamp > 0)
                {
                    endTimeString = endNptTimestamp.ToString(CultureInfo.InvariantCulture);
                    _archiveEndTimestamp = this.NptTimeToArchiveTime(endNptTimestamp);
                }

                // The float is formatted with the current culture, which is why commas are
                // replaced with dots afterwards.
                rangeString = String.Format("Range: npt={0}-{1}{2}", nptTimestamp, endTimeString, Environment.NewLine);
                startTime = NptTimeToArchiveTime(nptTimestamp);
            }
            else if (request.Contains("clock="))
            {
                Int64 endTime;
                // clock= gives absolute UTC times; a positive end time is echoed in
                // yyyyMMddTHHmmss.fffZ form and stored as the archive end.
                startTime = TranscodingStreamParser.ParseUtcTime(request, out endTime);
                if (endTime > 0)
                {
                    endTimeString = SolneDor.Base.TimeConversion.LongToDateTimeUTC(endTime).ToString("yyyyMMddTHHmmss.fffZ");
                    this._archiveEndTimestamp = endTime;
                }

                rangeString = "Range: clock=" + SolneDor.Base.TimeConversion.LongToDateTimeUTC(startTime).ToString("yyyyMMddTHHmmss.fffZ") + "-" + endTimeString + Environment.NewLine;
            }

            rangeString = rangeString.Replace(",", ".");
            // RTP-Info reports the next video sequence number and current RTP timestamp for
            // trackID=1.
            string message =
                RTSP_OK +
                String.Format("CSeq: {0}{1}", cSeq, Environment.NewLine) +
                String.Format("Session: {0}{1}", _sessionID, Environment.NewLine) +
                rangeString +
                String.Format("RTP-Info: url=rtsp://{0}:{1}{2}/trackID=1;seq={3};rtptime={4}", TransCodingGatewayChannelData.ExternalRTSPIP, TransCodingGatewayChannelData.ExternalRTSPPort, _videoSessionID, _sequenceNumberVideo, _rtpTimeStampVideo);
            // The audio track is listed only when an audio codec is configured.
            if (AudiCodec != MediaCodec.Undefined)
            {
                message += string.Format(", url=rtsp://{0}:{1}{2}/trackID=2;seq={3};rtptime={4}", TransCodingGatewayChannelData.ExternalRTSPIP, TransCodingGatewayChannelData.ExternalRTSPPort, _videoSessionID, _sequenceNumberAudio, _rtpTimeStampAudio);
            }

            message += (Environment.NewLine + Environment.NewLine);

            try
            {
                // Clearing the previous timestamps makes GET_PARAMETER fall back to the live
                // timestamp until the first frame is sent.
                _previousSolneDorTimestamp = 0;
                _previousRtpTimeStamp = 0;
                // The archive source is repositioned before the reply goes out and before _play
                // lets frames through.
                TransCodingGatewayChannelData.TranscodingStreamSetArchive?.Invoke(false, true, startTime);
                // RDV clients get no PLAY reply.
                if (!_rdv)
                {
                    SendRtspMessage(s, message, "HandleCommandPlay");
                }
                _play = true;
                // The entity is saved only when the state actually changes.
                if (TransCodingGatewayChannelData.TranscodingState != (long)TranscodingState.Playing)
                {
                    TransCodingGatewayChannelData.TranscodingState = (long)TranscodingState.Playing;
                    SetEntity();
                }
            }
            catch (Exception exc)
            {
                Log.Error("HandleCommandPlay", string.Format("Error: {0} ", exc));
            }
        }


        /// <summary>
        /// Audio uses interleaved channels 2-3, matching the channel byte 2 written for audio
        /// packets.
        /// </summary>
        private void HandleCommandAudioSetup(ISocket s, int cseq)
        {
            string message = RTSP_OK +
                             String.Format("CSeq: {0}{1}", cseq, Environment.NewLine) +
                             String.Format("Session: {0};timeout=20{1}", _sessionID, Environment.NewLine) +
                             String.Format("Transport: RTP/AVP/TCP;unicast;interleaved=2-3;ssrc={0:X};mode=\"PLAY\"{1}{2}", _ssrcAudio,
                                 Environment.NewLine, Environment.NewLine);
            SendRtspMessage(s, message, "HandleCommandAudioSetup");
        }

        /// <summary>
        ///     Handle RTSP setup command
        /// </summary>
        /// <param name="s"></param>
        /// <param name="cseq"></param>
        private void HandleCommandVideoSetup(ISocket s, int cseq)
        {
            // Video uses interleaved channels 0-1, matching the channel byte 0 written for video
            // packets.
            string message = RTSP_OK +
                             String.Format("CSeq: {0}{1}", cseq, Environment.NewLine) +
                             String.Format("Session: {0};timeout=20{1}", _sessionID, Environment.NewLine) +
                             String.Format("Transport: RTP/AVP/TCP;unicast;interleaved=0-1;ssrc={0:X};mode=\"PLAY\"{1}{2}", _ssrcVideo,
                                 Environment.NewLine, Environment.NewLine);
            SendRtspMessage(s, message, "HandleCommandVideoSetup");
        }

        /// <summary>
        /// Checks a Digest Authorization header if present; with a token the reply carries the SDP,
        /// otherwise a 401 with a fresh nonce.
        /// </summary>
        private void HandleCommandDescribe(ISocket s, string request, int cseq)
        {
            string sdp;
            string message;

            if (ParseDigestAuthorization(request, out var digestAuthorization))
            {
                string uri = ParseUri(digestAuthorization);
                string digestUserName = ParseDigestUserName(digestAuthorization);
                string digestRealm = ParseDigestRealm(digestAuthorization);
                // Only credentials whose realm equals the camera name, the realm sent in the 401,
                // are checked.
                if (digestRealm == TransCodingGatewayChannelData.CameraName)
                {
                    string response = ParseDigestResponse(digestAuthorization);
                    // The response is checked against the nonce issued by the previous 401 reply.
                    if (VerifyDigestPassword(response, digestUserName, digestRealm, "DESCRIBE", uri, _nonceCalculator.LastCalculated, out var token))
                    {
                        _token = token;
                        _updateUserToken?.Invoke(token);
                    }
                }
            }

            // A token supplied to the constructor lets DESCRIBE succeed without any Authorization
            // header.
            if (_token != null)
            {
                sdp = GetSdp();
                message = RTSP_OK + String.Format("CSeq: {0}{1}", cseq, Environment.NewLine) +
                          "Content-Type: application/sdp" + Environment.NewLine +
                          string.Format("Content-Length: {0}{1}{2}", sdp.Length, Environment.NewLine,
                              Environment.NewLine) + sdp;
            }
            else
            {
                // Each 401 issues and stores a new nonce, replacing the one the next DESCRIBE will
                // be checked against.
                message = RTSP_UNAUTHORIZED + String.Format("CSeq: {0}{1}", cseq, Environment.NewLine) +
                          "WWW-Authenticate: Digest realm=\"" + TransCodingGatewayChannelData.CameraName + "\", nonce=\"" +
                          _nonceCalculator.CalculateAndStore() +
                          "\", stale=FALSE" + Environment.NewLine + Environment.NewLine;
            }

            SendRtspMessage(s, message, "HandleCommandDescribe");
        }

        /// <summary>
        /// Looks up the user by name, requires static URL access, recomputes the digest from the
        /// stored static password and, if it matches, issues a token; any failed step yields false
        /// and a null token.
        /// </summary>
        protected virtual bool VerifyDigestPassword(string digestResponse, string userName, string realm, string method, string uri, string nonce, out IToken token)
        {
            var installation =
                InstallationManager.GetInstance().GetInstallation(InstallationManager.GetInstance().GetInstallationIDs()[0]);
            var entityAgent = installation.EntityAgent;
            // The first lightweight user whose name matches exactly is used.
            var user = entityAgent.GetLightweightEntitiesByType(EntityType.User)
                .Find(delegate (LightweightEntity u) { return u.Name == userName; });
            if (user != null)
            {
                MethodResult<User> userResult = entityAgent.GetHeavyweightEntityByID<User>(user.ID, null);
                // Users without static URL access enabled are refused even when the password
                // matches.
                if (userResult.Result == Error.OK && userResult.ReturnValue.EnableStaticURLAccess)
                {
                    string expectedResponse = DigestHash(userName, userResult.ReturnValue.StaticURLAccessPassword, realm, method, uri, nonce);
                    if (expectedResponse == digestResponse)
                    {
                        // A matching digest still fails if no token can be obtained for the user.
                        MethodResult<byte[]> tokenForUser = installation.AuthAgent.GetTokenForUser(user.ID, VmsTimeout.Default);
                        if (tokenForUser.Result == Error.OK)
                        {
                            token = new JwtTokenHandler().Deserialize(tokenForUser.ReturnValue);
                            return true;
                        }
                    }
                }
            }
            token = null;
            return false;
        }

        /// <summary>
        /// Digest without qop: HA1 = MD5(user:realm:password), HA2 = MD5(method:uri), result =
        /// MD5(HA1:nonce:HA2).
        /// </summary>
        private string DigestHash(string username, string password, string realm, string method, string uri, string nonce)
        {
            string ha1 = CryptUtils.CreateMD5(username + ":" + realm + ":" + password);
            string ha2 = CryptUtils.CreateMD5(method + ":" + uri);
            return CryptUtils.CreateMD5(ha1 + ":" + nonce + ":" + ha2);
        }

        /// <summary>
        /// Takes the Authorization header value up to the end of its line; an empty result means no
        /// header.
        /// </summary>
        private bool ParseDigestAuthorization(string request, out string digestAuthorization)
        {
            digestAuthorization = ParseSubstring(request, DIGEST_AUTHORIZATION, Environment.NewLine);
            return !string.IsNullOrEmpty(digestAuthorization);
        }

        /// <summary>
        /// Each Parse helper returns the quoted value that follows its key inside the Authorization
        /// value, or an empty string when the key is absent.
        /// </summary>
        private string ParseUri(string digestAuthorization)
        {
            return ParseSubstring(digestAuthorization, DIGEST_URI, @"""");
        }

        private string ParseDigestResponse(string digestAuthorization)
        {
            return ParseSubstring(digestAuthorization, DIGEST_RESPONSE, @"""");
        }

        private string ParseDigestRealm(string digestAuthorization)
        {
            return ParseSubstring(digestAuthorization, DIGEST_REALM, @"""");
        }

        private string ParseDigestUserName(string digestAuthorization)
        {
            return ParseSubstring(digestAuthorization, DIGEST_USERNAME, @"""");
        }

        /// <summary>
        /// Returns the text after the first occurrence of start up to the next end; for start
        /// realm=" and end a quote, the text realm="cam", nonce=... yields cam, and a missing end
        /// returns the whole remainder.
        /// </summary>
        private string ParseSubstring(string request, string start, string end)
        {
            if (!request.Contains(start))
            {
                return string.Empty;
            }
            string[] split = request.Split(new string[] { start }, StringSplitOptions.None);
            int endIndex = split[1].IndexOf(end, StringComparison.Ordinal);
            return endIndex < 0 ? split[1] : split[1].Substring(0, endIndex);
        }

        /// <summary>
        /// Lists the methods the client may use.
        /// </summary>
        private void HandleCommandOptions(ISocket s, int cseq)
        {
            string message = RTSP_OK + String.Format("CSeq: {0}{1}", cseq, Environment.NewLine) +
                             "Public: DESCRIBE, PAUSE, PLAY, SETUP, TEARDOWN, OPTIONS" + Environment.NewLine + Environment.NewLine;
            SendRtspMessage(s, message, "HandleCommandOptions");
        }

        /// <summary>
        /// Sends the message as UTF-8; failures are logged under the given command name and not
        /// rethrown.
        /// </summary>
        private void SendRtspMessage(ISocket s, string message, string command)
        {
            try
            {
                byte[] data = Encoding.UTF8.GetBytes(message);
                s.Send(data);
                if (Log.IsDebugEnabled())
                {
                    Log.Debug("HandleConnection", "*************SENDING*******************");
                    Log.Debug("HandleConnection", message);
                }
            }
            catch (Exception e)
            {
                Log.Error(command, string.Format("Answer not send: {0} ", e));
            }
        }

        /// <summary>
        ///     Handle RTSP pause command
        /// </summary>
        /// <param name="s"></param>
        /// <param name="cseq"></param>
        private void HandleCommandPause(ISocket s, int cseq)
        {
            // The reply carries only CSeq.
            string message = RTSP_OK + String.Format("CSeq: {0}{1}{2}", cseq, Environment.NewLine, Environment.NewLine);

            try
            {
                // _play is cleared first so the sender idles and producers stop enqueuing before
                // the archive source is told to pause.
                _play = false;
                TransCodingGatewayChannelData.TranscodingStreamSetArchive?.Invoke(true, false, 0);
                SendRtspMessage(s, message, "HandleCommandPause");
            }
            catch (Exception exc)
            {
                Log.Error("HandleCommandPause", string.Format("Error: {0} ", exc));
            }
        }

        private void HandleCommandGetParameter(ISocket s, int cseq)
        {
            // Reports the timestamp of the last sent frame and the last video RTP timestamp so the
            // client can map RTP time back to stream time.
            long _solneDorTSTemp = _previousSolneDorTimestamp;
            //if _previousSolneDorTimestamp is 0, we are in the first second of a new stream!
            if (_solneDorTSTemp == 0)
            {
                // Right after PLAY with no timestamp yet, waits once for one second so a live
                // timestamp can arrive.
                if (_solneDorTimestamp == 0)
                {
                    Thread.Sleep(1000);
                }

                _solneDorTSTemp = _solneDorTimestamp;
            }

            // Content-Length is the length of this text; two line breaks follow the body.
            string content = String.Format("SolneDorTimestamp: {0}{1}LastRTPTimestamp: {2}", _solneDorTSTemp, System.Environment.NewLine, _previousRtpTimeStamp);
            string message = RTSP_OK + String.Format("CSeq: {0}{1}", cseq, System.Environment.NewLine)
                             + "Content-Type: text/parameters" + System.Environment.NewLine
                             + String.Format("Content-Length: {0}{1}{2}", content.Length, System.Environment.NewLine,
                                 System.Environment.NewLine) + content + System.Environment.NewLine + System.Environment.NewLine;
            SendRtspMessage(s, message, "HandleCommandGetParameter");
        }
        /// <summary>
        /// Replies 405 with the given text in the status line and the allowed methods in an Allow
        /// header.
        /// </summary>
        private void HandleCommandNotSupported(ISocket s, int cseq, string command)
        {
            string message = "RTSP/1.0 405 Method Not Allowed: " + command + Environment.NewLine +
                             String.Format("CSeq: {0}{1}", cseq, Environment.NewLine) +
                             "Allow: " + ALLOWED_COMMAND_NAMES + Environment.NewLine + Environment.NewLine;
            SendRtspMessage(s, message, "HandleCommandNotSupported");
        }

        /// <summary>
        /// For an alarm channel, fetches the alarm's recording range and advertises its length;
        /// otherwise starts at the channel's archive timestamp with an open-ended range.
        /// </summary>
        private void GenerateRange(string fctName)
        {
            Range playbackRange = null;
            if (TransCodingGatewayChannelData.AlarmID != -1)
            {
                using (var mediaSourceAgent = new MediaSourceAgent(InstallationManager.GetInstance().GetInstallationIDs()[0], TransCodingGatewayChannelData.CameraID))
                {
                    playbackRange = mediaSourceAgent.GetAlarmRange(TransCodingGatewayChannelData.ArchiveTimestamp, VmsTimeout.Default).ReturnValue;
                }
            }

            Log.Error(fctName, "Alarm Timestamp is: " + TimeConversion.LongToDateTime(TransCodingGatewayChannelData.ArchiveTimestamp));

            if (playbackRange != null)
            {
                Log.Info(fctName, "Timerange from: " + TimeConversion.LongToDateTime(playbackRange.Start) + " to: " + TimeConversion.LongToDateTime(playbackRange.Stop));
                _archiveStartTimestamp = playbackRange.Start;
                // The range length is divided by 1000 and raised to at least 60; a range spanning
                // 45000 gives 45, raised to 60, so _range becomes 0-60.
                _playbackSeconds = ((playbackRange.Stop - playbackRange.Start) / 1000);
                //Allow at least 1 min playback length
                _playbackSeconds = _playbackSeconds < 60 ? 60 : _playbackSeconds;
                _range = @"0-" + _playbackSeconds;
                _range = _range.Replace(",", ".");
            }
            else
            {
                // Without an alarm range playback starts at the archive timestamp and the
                // advertised npt range has no end.
                Log.Info(fctName, "No Alarm recording found, Playing time range from: " + TimeConversion.LongToDateTime(TransCodingGatewayChannelData.ArchiveTimestamp));
                _archiveStartTimestamp = TransCodingGatewayChannelData.ArchiveTimestamp;
                _range = @"0-";
            }
        }

        /// <summary>
        /// Builds the SDP: session lines, the video media section and, if an audio codec applies,
        /// the audio section.
        /// </summary>
        internal string GetSdp()
        {
            // Only playback channels with an archive timestamp get a recalculated range and start
            // time.
            if (TransCodingGatewayChannelData.ArchiveTimestamp != -1 && TransCodingGatewayChannelData.StreamingMode == (long)MediaStreamSourceMode.Playback)
            {
                GenerateRange("GetSdp");
            }

            if (!_userAgentProvided)
            {
                Log.Warn(nameof(GetSdp), "No User Agent was provided, using default settings");
            }

            // The session id is used both as session id and as version in the origin line.
            string mySdp = "v=0" + System.Environment.NewLine + String.Format("o=Lanratra {0} {1} IN IP4 {2}{3}", _sessionID, _sessionID, TransCodingGatewayChannelData.ExternalRTSPIP, System.Environment.NewLine)
                + "s=Lanratra Network Renderer" + System.Environment.NewLine
                + "i=Lanratra streaming session" + System.Environment.NewLine
                + "u=Lanratra" + System.Environment.NewLine
                + "e=NONE" + System.Environment.NewLine
                + "a=control:*" + System.Environment.NewLine
                + "a=range:npt=" + _range + System.Environment.NewLine;
            return mySdp + CreateSdpVideo() + CreateSdpAudio() + System.Environment.NewLine;
        }

        /// <summary>
        /// Waits up to ten times 100 ms for a sample rate, even when no audio arrives, then
        /// describes the audio track on payload type 0 or 97.
        /// </summary>
        private string CreateSdpAudio()
        {
            int retries = 0;
            while (_audioSampleRate == 0)
            {
                Thread.Sleep(100);
                retries++;
                if (retries >= 10)
                {
                    break;
                }
            }
            string audioStreamConfig = string.Format("m=audio 0 RTP/AVP {0}{1}", _audioCodecRtpMediaType, Environment.NewLine)
                                       + "b=AS:64" + Environment.NewLine
                                       + "c=IN IP4 0.0.0.0" + Environment.NewLine
                                       + "a=control:trackID=2" + Environment.NewLine;
            // G.711 µ-law uses the static payload type 0, so no rtpmap line is needed.
            if (AudiCodec == MediaCodec.G711µLaw)
            {
                return audioStreamConfig;
            }

            // AAC is described as MPEG4-GENERIC with the sample rate in the rtpmap and the
            // observed bit rate in the fmtp line.
            if (AudiCodec == MediaCodec.AAC)
            {
                audioStreamConfig += string.Format("a=rtpmap:{0} MPEG4-GENERIC/{1}/1{2}", _audioCodecRtpMediaType, _audioSampleRate, Environment.NewLine)
                                     + string.Format("a=fmtp:{0} streamtype=5;profile-level-id=2;mode=AAC-hbr;config=1208;sizelength=13;indexlength=3;indexdeltalength=3;bitrate={1}{2}", _audioCodecRtpMediaType, _audioBitRate, Environment.NewLine);
                return audioStreamConfig;
            }

            // Any other audio codec, Undefined included, yields no audio section.
            return string.Empty;
        }

        /// <summary>
        /// Waits up to about one second for the codec to become known, then describes the video
        /// track as trackID=1.
        /// </summary>
        private string CreateSdpVideo()
        {
            int retries = 0;
            while (TransCodingGatewayChannelData.StreamingCodec == MediaCodec.Unknown)
            {
                Thread.Sleep(100);
                retries++;
                if (retries >= 10)
                {
                    break;
                }
            }

            // MJPEG uses the static JPEG payload type 26; all other codecs use dynamic type 96.
            int rtpVideoMediaType = 96;
            if (TransCodingGatewayChannelData.StreamingCodec == MediaCodec.MJPEG)
            {
                rtpVideoMediaType = 26;
            }

            var videoStreamConfig = string.Format("m=video 0 RTP/AVP/TCP {0}{1}", rtpVideoMediaType, Environment.NewLine);
            // Clients flagged as RFC-compliant get the plain RTP/AVP profile in the m-line.
            if (_useRfcComplaintProto)
            {
                videoStreamConfig = string.Format("m=video 0 RTP/AVP {0}{1}", rtpVideoMediaType, Environment.NewLine);
            }

            videoStreamConfig += "c=IN IP4 0.0.0.0" + Environment.NewLine + "a=control:trackID=1" + Environment.NewLine;

            if (TransCodingGatewayChannelData.StreamingCodec == MediaCodec.MPEG4)
            {
                videoStreamConfig += "a=rtpmap:96 MP4V-ES/90000" + Environment.NewLine;
            }
            else if (TransCodingGatewayChannelData.StreamingCodec == MediaCodec.H264)
            {
                // H.264 advertises packetization mode 1, matching the FU-A fragmentation used when
                // sending.
                videoStreamConfig += "a=rtpmap:96 H264/90000" + Environment.NewLine +
                                     $"a=fmtp:96 packetization-mode={_packetizationMode}; profile-level-id=640014; ";
                videoStreamConfig += Environment.NewLine;
            }
            else if (TransCodingGatewayChannelData.StreamingCodec == MediaCodec.H265)
            {
                videoStreamConfig += "a=rtpmap:96 H265/90000" + Environment.NewLine;
            }
            else if (TransCodingGatewayChannelData.StreamingCodec == MediaCodec.MJPEG)
            {
                videoStreamConfig += "a=rtpmap:26 JPEG/90000" + Environment.NewLine;
            }

            return videoStreamConfig;
        }

        /// <summary>
        /// Converts npt seconds to archive time: 2.5 seconds with an archive start of 1000 gives
        /// 2500 + 1000 = 3500.
        /// </summary>
        private Int64 NptTimeToArchiveTime(float nptTimestamp)
        {
            return ((Int64)(nptTimestamp * 1000)) + _archiveStartTimestamp;
        }

        /// <summary>
        /// DirectShow hands each sample buffer here; the buffer is processed synchronously within
        /// this call.
        /// </summary>
        int ISampleGrabberCB.BufferCB(double sampleTime, IntPtr buffer, int bufferLen)
        {
            return this.GetSampleFromDirectShow(buffer, bufferLen);
        }

        int ISampleGrabberCB.SampleCB(double sampleTime, IMediaSample sample)
        {
            return 0;
        }

        /// <summary>
        /// Encodes one raw RGB frame as a JPEG key frame, downscaled to the channel's maximum size,
        /// and queues it; frames arriving faster than the camera frame rate are skipped.
        /// </summary>
        private void GetMotionJpegSampleFromDirectShow(IntPtr buffer)
        {
            // With 25 FPS the minimum gap is 1000000 / 25 = 40000 timestamp units since the last
            // sent frame.
            if (TransCodingGatewayChannelData.CameraFPS > 0 && _solneDorTimestamp - _previousSolneDorTimestamp < 1000000 / TransCodingGatewayChannelData.CameraFPS)
            {
                return;
            }

            // The bitmap reads the DirectShow buffer in place, so encoding must finish before the
            // callback returns.
            var bitmap = new Bitmap(this.VideoWidth, this.VideoHeight, this.VideoStride, PixelFormat.Format24bppRgb, buffer);
            var sourceBitmap = bitmap;




            // Keeps the aspect ratio while fitting within MaxWidth and MaxHeight; the bitmap is
            // resized only if the result differs.
            Size finalSize = ImageProcessing.LimitSizeToMaxWithAspectRatio(
                this.TransCodingGatewayChannelData.MaxWidth,
                this.TransCodingGatewayChannelData.MaxHeight,
                VideoWidth,
                VideoHeight);

            if (finalSize.Width != VideoWidth || finalSize.Height != VideoHeight)
            {
                bitmap = ImageProcessing.ResizeBitmap(bitmap, finalSize.Width, finalSize.Height, false, false);
            }

            // Rotate180FlipX equals a vertical flip, turning the bottom-up rows of a DirectShow
            // RGB buffer upright.
            bitmap.RotateFlip(RotateFlipType.Rotate180FlipX);
            _memStream.SetLength(0L);
            bitmap.Save(_memStream, ImageFormat.Jpeg);
            _memStream.Flush();
            // ToArray copies the encoded bytes, so the queued frame does not share the reused
            // stream buffer.
            byte[] jpegData = (byte[])_memStream.ToArray();
            var frameType = FrameType.MJPEG_Keyframe;
            int newWidth = bitmap.Width;
            int newHeight = bitmap.Height;
            bitmap.Dispose();
            sourceBitmap.Dispose();
            // Every MJPEG frame is a key frame stamped with the current stream time.
            MediaFrame tempframe = new MediaFrame(jpegData, this._solneDorTimestamp, frameType, Error.OK)
            {
                Width = newWidth,
                Height = newHeight,
                MediaCodec = this.TransCodingGatewayChannelData.StreamingCodec,
                MediaFrameDataArraySegment = new ArraySegment<byte>(jpegData, 0, jpegData.Length)
            };
            EnqueueNewMediaFrame(tempframe);
        }

        /// <summary>
        /// Routes a DirectShow buffer by codec, starting the listener on the first non-empty
        /// buffer; H.264/H.265 buffers are parsed even when not playing so parameter sets stay
        /// current, MJPEG only while playing. Always returns 0.
        /// </summary>
        private int GetSampleFromDirectShow(IntPtr buffer, int bufferLen)
        {
            try
            {
                if (IgnoreDShowFrames)
                {
                    return 0;
                }

                if (bufferLen == 0)
                {
                    return 0;
                }

                if (!_tcpListenerStarted)
                {
                    this.StartListen(IPAddress.Parse(this.TransCodingGatewayChannelData.TranscodingStreamSourceIP),
                        (int)this.TransCodingGatewayChannelData.TranscodingStreamSourcePort, TransCodingGatewayChannelData.Tcplistener);
                }

                if (this.TransCodingGatewayChannelData.StreamingCodec == MediaCodec.H264 || this.TransCodingGatewayChannelData.StreamingCodec == MediaCodec.H265)
                {
                    //We can receive Audio and Video Data from StreamingSource.. lets hope that if an Audio Frame arrives, we still have the correct
                    //Video Codec available :)
                    ParseMPEGContent(buffer, bufferLen);
                }
                else if (this.TransCodingGatewayChannelData.StreamingCodec == MediaCodec.MJPEG)
                {
                    if (!this._play)
                    {
                        return 0;
                    }

                    this.GetMotionJpegSampleFromDirectShow(buffer);
                }
            }
            catch (Exception exc)
            {
                // Errors are logged and the callback still returns 0.
                Log.Info("GetSampleFromDirectShow", "Exception: " + exc);
            }

            return 0;
        }

        /// <summary>
        /// Copies the unmanaged buffer into a managed array because the frame is queued and read
        /// later by the sender thread.
        /// </summary>
        private void ParseMPEGContent(IntPtr buffer, int bufferLen)
        {
            byte[] data = new byte[bufferLen];
            Marshal.Copy(buffer, data, 0, bufferLen);
            ParseMPEGContent(new ArraySegment<byte>(data, 0, data.Length));
        }

        /// <summary>
        /// Classifies the bytes, refreshes the stored H.265 parameter sets from the parser when a
        /// key frame or parameter set passes, and queues the frame while playing.
        /// </summary>
        private void ParseMPEGContent(ArraySegment<byte> sampleBytes)
        {
            if (sampleBytes.Array == null)
            {
                return;
            }

            var frame = this.FrameTypeParser.ParseMPEGContent(sampleBytes, _solneDorTimestamp, TransCodingGatewayChannelData.StreamingCodec, false);
            switch (frame.FrameType)
            {
                case FrameType.H265_IKeyframe:
                case FrameType.H265_VPS:
                case FrameType.H265_SPS:
                case FrameType.H265_PPS:
                    this.VideoParameterSet = TranscodingStreamParser.ParseXps(this.FrameTypeParser.VideoParameterSet);
                    this.SequenceParameterSet = TranscodingStreamParser.ParseXps(this.FrameTypeParser.SequenceParameterSet);
                    this.PictureParameterSet = TranscodingStreamParser.ParseXps(this.FrameTypeParser.PictureParameterSet);
                    break;
            }

            // Only H.265 I- and P-keyframes are queued for H.265, since parameter sets are sent
            // separately before each I-keyframe; every H.264 frame is queued.
            if (this._play && (frame.FrameType == FrameType.H265_IKeyframe || frame.FrameType == FrameType.H265_PKeyframe ||
                TransCodingGatewayChannelData.StreamingCodec == MediaCodec.H264))
            {
                EnqueueNewMediaFrame(frame);
            }
        }
        #endregion

        /// <summary>
        /// Entry point for frames from outside DirectShow; starts the listener if needed, records
        /// audio stream figures and queues the frame while playing.
        /// </summary>
        public void EnqueueMediaFrame(MediaFrame newFrame)
        {

            if (!_tcpListenerStarted)
            {
                this.StartListen(IPAddress.Parse(this.TransCodingGatewayChannelData.TranscodingStreamSourceIP),
                    (int)this.TransCodingGatewayChannelData.TranscodingStreamSourcePort, TransCodingGatewayChannelData.Tcplistener);
            }

            // A frame with a second segment is split: the first segment is parsed for parameter
            // sets and the second becomes the frame's payload.
            if (newFrame.MediaFrameDataArraySegment2.Count > 0 && newFrame.MediaFrameDataArraySegment2.Array != null)
            {
                this.ParseMPEGContent(newFrame.MediaFrameDataArraySegment);
                //build new Mediaframe
                newFrame.MediaFrameDataArraySegment = new ArraySegment<byte>(newFrame.MediaFrameDataArraySegment2.Array, newFrame.MediaFrameDataArraySegment2.Offset, newFrame.MediaFrameDataArraySegment2.Count);
                newFrame.MediaFrameDataArraySegment2 = default;
            }

            // Bit rate is multiplied by 1000 before use in the AAC fmtp line; the sample rate
            // unblocks the wait in CreateSdpAudio.
            if (newFrame.FrameType == FrameType.G711 || newFrame.MediaCodec == MediaCodec.AAC)
            {
                _audioBitRate = newFrame.AudioBitrate*1000;
                _audioSampleRate = newFrame.AudioSampleRate;
            }

            if (this._play)
            {
                EnqueueNewMediaFrame(newFrame);
            }
        }

        /// <summary>
        /// Only the first frame sets the baseline, since a non-zero value is never replaced.
        /// </summary>
        private void RememberFirstTimestamp(long timestamp)
        {
            if (_firstSolneDorTimestamp == 0)
            {
                _firstSolneDorTimestamp = timestamp;
            }
        }

        /// <summary>
        /// All frames enter the send queue here; the producer may wait for space, and frames past
        /// the archive end are dropped after signalling the archive source.
        /// </summary>
        private void EnqueueNewMediaFrame(MediaFrame newMediaFrame)
        {
            RememberFirstTimestamp(newMediaFrame.TimeStamp);
            // Blocks the producer in 10 ms steps while more than 10 frames are queued and playing.
            PreventQueueFlooding();

            // Once the end is passed, the archive source is called with the end time and the frame
            // is not queued.
            if (EndTimeReached(newMediaFrame))
            {
                TransCodingGatewayChannelData.TranscodingStreamSetArchive?.Invoke(true, false, _archiveEndTimestamp);
                return;
            }
            _myFrameQueue.Enqueue(newMediaFrame);
        }

        /// <summary>
        /// The wait ends as soon as playback stops, so a pause or teardown never leaves a producer
        /// stuck here.
        /// </summary>
        private void PreventQueueFlooding()
        {
            while (_myFrameQueue.Count > 10 && _play)
            {
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// True only when an end time is set and the frame lies after it.
        /// </summary>
        private bool EndTimeReached(MediaFrame newMediaFrame)
        {
            return _archiveEndTimestamp > 0 && _archiveEndTimestamp < newMediaFrame.TimeStamp;
        }

        /// <summary>
        /// Sends a video frame in RDV form: 8-byte header followed by the full FrameData array; any
        /// failure resets the whole session.
        /// </summary>
        private void SendTranscodedFramesRdv(MediaFrame mediaFrame)
        {
            try
            {
                byte[] header = new byte[8];
                int index = 0;
                // The first three bytes receive a fixed constant and byte 3 is then set to 0xA1.
                ByteArraySerializer.PutIntX(0x5EE7EC, header, 3, ref index);
                byte tmp = 0xA1;
                index = 3;
                ByteArraySerializer.PutByte(ref header, ref index, tmp);

                index = 4;
                // Bytes 4 to 7 hold the payload length.
                ByteArraySerializer.PutInt4(ref header, ref index, ((byte[])mediaFrame.FrameData).Length);

                byte[] finalData = new byte[header.Length + ((byte[])mediaFrame.FrameData).Length];
                header.CopyTo(finalData, 0);
                ((byte[])mediaFrame.FrameData).CopyTo(finalData, header.Length);
                CheckTranscodingState();
                SendPacket(finalData);
                // Records the sent frame's time for GET_PARAMETER.
                _previousSolneDorTimestamp = mediaFrame.TimeStamp;
            }
            catch (Exception exception)
            {
                Log.Warn("SendTranscodedFramesRdv", "Error in RDV Sender, Sending RDV Data, Resetting Connection" + exception);
                TriggerReset();
            }
        }

        /// <summary>
        /// For a JPEG, moves the start to the SOF0 segment and the end to the EOI marker, and
        /// returns the first component's vertical sampling factor; 2 is returned and the bounds
        /// stay unchanged when a marker is missing.
        /// </summary>
        private int FindVerticalSamplingFactorAndJPEGData(MediaFrame mediaFrame, ref int startOfFrame, ref int endOfFrame)
        {
            int verticalSamplingFactorForJpeg = 2;
            byte[] data = (byte[])mediaFrame.FrameData;

            for (int i = mediaFrame.MediaFrameDataArraySegment.Offset; i < data.Length - 1; i++)
            {
                // FF C0 marks SOF0; the start is placed after the marker bytes, at its length
                // field.
                if (data[i] == 0xff && data[i + 1] == 0xc0)
                {
                    startOfFrame = i + 2;
                    // Byte i+11 is the first component's sampling byte; its low nibble is the
                    // vertical factor, so 0x21 gives 1 and 0x22 gives 2.
                    verticalSamplingFactorForJpeg = (data[i + 11] & ~0xF0);
                    break;
                }
            }

            // Searches backwards for FF D9 and sets the end to the D9 byte's index, so sending
            // stops before that byte.
            for (int i = data.Length - 2; i > mediaFrame.MediaFrameDataArraySegment.Offset; i--)
            {
                if (data[i] == 0xff && data[i + 1] == 0xd9)
                {
                    endOfFrame = i + 1;
                    break;
                }
            }

            return verticalSamplingFactorForJpeg;
        }

        /// <summary>
        /// Picks audio or video timestamp rules depending on the frame kind.
        /// </summary>
        private void CalculateRtpTimestamps(MediaFrame mediaFrame)
        {
            if (mediaFrame.IsAudioFrame)
            {
                CalculateRtpTimestampsForAudio(mediaFrame);
            }
            else
            {
                CalculateRtpTimestampsForVideo(mediaFrame);
            }
        }

        /// <summary>
        /// Derives the video RTP timestamp from the time elapsed since the first frame and keeps it
        /// strictly increasing.
        /// </summary>
        private void CalculateRtpTimestampsForVideo(MediaFrame mediaFrame)
        {
            Int64 solneDorTimestamp = mediaFrame.TimeStamp - _firstSolneDorTimestamp;
            // The elapsed time is multiplied by 90; an elapsed value of 40 gives 3600.
            _rtpTimeStampVideo = (int)solneDorTimestamp * 90;


            // Equal or smaller values are pushed above the previous one: with a previous value of
            // 3600, both 3600 and 3000 become 3601.
            if (_rtpTimeStampVideo == _previousRtpTimeStamp)
            {
                _rtpTimeStampVideo++;
            }
            else if (_rtpTimeStampVideo < _previousRtpTimeStamp)
            {
                _rtpTimeStampVideo = _previousRtpTimeStamp + 1;
            }

            // Both values are kept for the next frame, GET_PARAMETER and the MJPEG throttle.
            _previousRtpTimeStamp = _rtpTimeStampVideo;
            _previousSolneDorTimestamp = mediaFrame.TimeStamp;
        }

        private void CalculateRtpTimestampsForAudio(MediaFrame mediaFrame)
        {
            Int64 solneDorTimestamp = mediaFrame.TimeStamp - _firstSolneDorTimestamp;
            if (mediaFrame.MediaCodec == MediaCodec.AAC)
            {
                // AAC advances by 1024 per frame, the sample count of one AAC frame, regardless of
                // the frame's time.
                _rtpTimeStampAudio += 1024;
            }
            else
            {
                // Other audio uses the elapsed time times 8; an elapsed value of 20 gives 160.
                _rtpTimeStampAudio = (int)solneDorTimestamp * 8;
            }
        }

        /// <summary>
        /// Before each H.265 I-keyframe, sends the stored VPS, SPS and PPS as separate single
        /// packets with the frame's RTP timestamp.
        /// </summary>
        private void SendVpsSpsPps(MediaFrame mediaFrame)
        {
            if (mediaFrame.FrameType != FrameType.H265_IKeyframe)
            {
                return;
            }

            // The index is reset between sets so each one is sent from its first byte.
            int ignore = 0;
            if (VideoParameterSet != null)
            {
                SendRtpData(null, VideoParameterSet.Length, VideoParameterSet, ref ignore);
                ignore = 0;
            }

            if (SequenceParameterSet != null)
            {
                SendRtpData(null, SequenceParameterSet.Length, SequenceParameterSet, ref ignore);
                ignore = 0;
            }

            if (PictureParameterSet != null)
            {
                SendRtpData(null, PictureParameterSet.Length, PictureParameterSet, ref ignore);
            }
        }

        /// <summary>
        /// Number of leading bytes skipped in non-MJPEG payloads (and MJPEG when old streaming is
        /// on) before packetization starts.
        /// </summary>
        private static int GetInitialBufferOffset(MediaFrame mediaFrame)
        {
            if (mediaFrame.MediaCodec == MediaCodec.H265)
            {
                return 6; //vps, sps and pps are included in frame data. we only want i-frame data.
            }

            if (mediaFrame.MediaCodec == MediaCodec.H264 || mediaFrame.MediaCodec == MediaCodec.MPEG4)
            {
                return 5; //skip meta frame data because we send vps, sps and pps headers itself
            }

            return 0;
        }

        /// <summary>
        /// Writes one packet to the client only while a socket exists and playback is on; otherwise
        /// the packet is dropped with a log entry.
        /// </summary>
        private void SendPacket(byte[] rawData)
        {
            if (_transcodingStreamSocket != null && _play)
            {
                if (!_connectionInfo)
                {
                    Log.Info(nameof(SendPacket), "Sending Packets to Proxy via TCP " + _transcodingStreamSocket.RemoteEndPoint);
                    _connectionInfo = true;
                }

                _transcodingStreamSocket.Send(rawData);
            }
            else
            {
                Log.Info(nameof(SendPacket), "Skip Sending Packets. Socket null or not in play state.");
            }
        }

        /// <summary>
        /// Splits one frame into RTP packets of at most _blockSize payload bytes, each with
        /// interleave prefix, RTP header and codec payload header; the last packet carries the
        /// marker bit, and any exception resets the session.
        /// </summary>
        private void SendTranscodedFrameRTSP(MediaFrame mediaFrame)
        {
            byte[] data = (byte[])mediaFrame.FrameData;
            int length = data.Length;

            int index = 0;
            // A non-empty segment replaces the full array, so only that slice is sent.
            if (mediaFrame.MediaFrameDataArraySegment.Count > 0)
            {
                length = mediaFrame.MediaFrameDataArraySegment.Count;
                data = mediaFrame.MediaFrameDataArraySegment.Array;
                index = mediaFrame.MediaFrameDataArraySegment.Offset;
            }

            int lastIndex = index + length;
            int verticalSamplingFactorForJpeg = 2;
            // New-style MJPEG is trimmed to its SOF0..EOI range; other frames skip a
            // codec-specific prefix.
            if (mediaFrame.FrameType == FrameType.MJPEG_Keyframe && !_oldMJPEGStreaming)
            {
                verticalSamplingFactorForJpeg = FindVerticalSamplingFactorAndJPEGData(mediaFrame, ref index, ref lastIndex);
            }
            else
            {
                index += GetInitialBufferOffset(mediaFrame);
            }

            // Timestamps are computed once per frame so every fragment carries the same RTP
            // timestamp.
            CalculateRtpTimestamps(mediaFrame);
            if (_stopThread)
            {
                return;
            }

            CheckTranscodingState();
            // Parameter sets are sent after the frame timestamp is known so they share it.
            SendVpsSpsPps(mediaFrame);
            bool isFirstBlock = true;
            int initialIndex = index;
            try
            {
                while (index < lastIndex)
                {
                    if (_stopThread)
                    {
                        return;
                    }

                    // With 3000 bytes and a block size of 1300 the packets carry 1300, 1300 and
                    // 400 bytes, and only the last has endOfFrame set.
                    int packetSize = Math.Min(lastIndex - index, _blockSize);
                    bool endOfFrame = (packetSize + index) == lastIndex;
                    // The offset passed is relative to the frame start and becomes the fragment
                    // offset in JPEG payload headers.
                    byte[] payloadPacketizationHeader = CreatePayloadPacketizationHeader(mediaFrame, index - initialIndex,
                        isFirstBlock, endOfFrame, verticalSamplingFactorForJpeg);

                    // Layout: 4-byte interleave prefix, 12-byte RTP header, payload header, then
                    // the payload slice.
                    byte[] interleavedPacket = new byte[4 + 12 + payloadPacketizationHeader.Length + packetSize];
                    SetRtspInterleaveHeader(mediaFrame, ref interleavedPacket);
                    SetRtpPacketHeader(mediaFrame, endOfFrame, interleavedPacket);
                    SetPayloadPacketizationHeader(payloadPacketizationHeader, interleavedPacket);

                    if (data != null)
                    {
                        Array.Copy(data, index, interleavedPacket, 12 + 4 + payloadPacketizationHeader.Length, packetSize);
                    }

                    index += packetSize;
                    SendPacket(interleavedPacket);
                    isFirstBlock = false;
                }
            }
            catch (Exception exception)
            {
                Log.Warn("SendTranscodedFrameRTSP", "Error in RTP Sender, Sending RTP Data, Resetting Connection. " + exception.Message);
                // A send error ends the session rather than skipping the frame.
                TriggerReset();
            }
        }

        /// <summary>
        /// Copies the codec payload header right after the RTP header, if there is one.
        /// </summary>
        private static void SetPayloadPacketizationHeader(byte[] payloadPacketizationHeader, byte[] interleavedPacket)
        {
            if (payloadPacketizationHeader.Length != 0)
            {
                Array.Copy(payloadPacketizationHeader, 0, interleavedPacket, 12 + 4, payloadPacketizationHeader.Length);
            }
        }

        /// <summary>
        /// Builds the RTP header, which also advances the sequence counter, and writes it after the
        /// interleave prefix.
        /// </summary>
        private void SetRtpPacketHeader(MediaFrame mediaFrame, bool endOfFrame, byte[] interleavedPacket)
        {
            RtpHeader rtpHeader = CreateRtpHeader(mediaFrame, endOfFrame);
            rtpHeader.ToByteArray(interleavedPacket, 4);
        }

        /// <summary>
        /// Sets the channel's transcoding state to 5 and saves the entity only when it differs, so
        /// repeated frames do not save repeatedly; errors are logged only.
        /// </summary>
        private void CheckTranscodingState()
        {
            try
            {
                if (TransCodingGatewayChannelData.TranscodingState != 5L)
                {
                    TransCodingGatewayChannelData.TranscodingState = 5L;
                    SetEntity();
                }
            }
            catch (Exception exception)
            {
                Log.Error("CheckTranscodingState", "Error in RTP Sender. " + exception.Message);
            }
        }

        /// <summary>
        /// Writes '$', the channel (0 for video, 2 for audio, matching SETUP) and the length
        /// excluding this 4-byte prefix, most significant byte first.
        /// </summary>
        private static void SetRtspInterleaveHeader(MediaFrame mediaFrame, ref byte[] interleavedPacket)
        {
            interleavedPacket[0] = 0x24;
            interleavedPacket[1] = 0x00;
            if (mediaFrame.IsAudioFrame)
            {
                interleavedPacket[1] = 0x02;
            }

            // A 1316-byte packet gets length 1312, written as 0x05 0x20.
            byte[] lengthArray = BitConverter.GetBytes((Int16)(interleavedPacket.Length - RTSP_INTERLEAVE_HEADER_SIZE));
            interleavedPacket[2] = lengthArray[1];
            interleavedPacket[3] = lengthArray[0];
        }

        /// <summary>
        /// Chooses the payload header: FU-A octets for H.264, single or fragmented NAL unit octets
        /// for H.265, an AU header for AAC, the JPEG header for new-style MJPEG, and none
        /// otherwise.
        /// </summary>
        private byte[] CreatePayloadPacketizationHeader(MediaFrame mediaFrame, int offset,
            bool startOfFrame, bool endOfFrame, int verticalSamplingFactorForJpeg)
        {
            if (mediaFrame.MediaCodec == MediaCodec.H264)
            {
                return NalUnitCreator.CreateNALunitTypeOctetsForFU_A_NALUnit(mediaFrame.FrameType, startOfFrame, endOfFrame);
            }

            if (mediaFrame.MediaCodec == MediaCodec.H265)
            {
                // An H.265 frame that fits in one packet gets the single NAL unit form.
                if (startOfFrame && endOfFrame)
                {
                    return NalUnitCreator.CreateNALUnitTypeOctetsForH265_SingleNALUnit();
                }

                // Fragmented H.265 I-keyframes use the NAL type parsed from their data; other
                // frames use the default type.
                int h265NalUnitType = DEFAULT_H265_NAL_UNIT_TYPE;
                if (mediaFrame.FrameType == FrameType.H265_IKeyframe)
                {
                    h265NalUnitType = FrameTypeParser.ParseH265NalUnitType(mediaFrame.MediaFrameDataArraySegment);
                }

                return NalUnitCreator.CreateNALunitTypeOctetsForH265_NALUnit(mediaFrame.FrameType,
                    startOfFrame,
                    endOfFrame, h265NalUnitType);
            }

            if (mediaFrame.MediaCodec == MediaCodec.AAC)
            {
                // The AU header carries the segment's byte count.
                return MPEG4ElementaryStreamAuHeader.CreateHeader(mediaFrame.MediaFrameDataArraySegment.Count);
            }

            if (mediaFrame.FrameType == FrameType.MJPEG_Keyframe && !_oldMJPEGStreaming)
            {
                // The offset places this fragment within the JPEG scan data and the sampling
                // factor comes from SOF0.
                return _jpegRtpPacketizationHeader.CreateJpegRtpHeader(mediaFrame, offset, verticalSamplingFactorForJpeg);
            }

            return Array.Empty<byte>();
        }

        /// <summary>
        /// Fills payload type, sequence number, SSRC and timestamp from the audio or video state
        /// and advances that medium's sequence number.
        /// </summary>
        private RtpHeader CreateRtpHeader(MediaFrame mediaFrame, bool endOfFrame)
        {
            RtpHeader rtpHeader = new RtpHeader();
            // The marker flags the last packet of a frame.
            rtpHeader.Marker = endOfFrame;

            if (mediaFrame.IsAudioFrame)
            {
                rtpHeader.PayloadType = _audioCodecRtpMediaType;
                rtpHeader.SequenceNumber = _sequenceNumberAudio;
                rtpHeader.SSRC = _ssrcAudio;
                rtpHeader.Timestamp = _rtpTimeStampAudio;
                _sequenceNumberAudio = (Int16)(_sequenceNumberAudio + 1);
            }
            else
            {
                rtpHeader.PayloadType = mediaFrame.MediaCodec == MediaCodec.MJPEG ? 26 : 96;
                rtpHeader.SequenceNumber = _sequenceNumberVideo;
                rtpHeader.SSRC = _ssrcVideo;
                rtpHeader.Timestamp = _rtpTimeStampVideo;
                _sequenceNumberVideo = (Int16)(_sequenceNumberVideo + 1);
            }

            return rtpHeader;
        }
        /// <summary>
        /// Advertised in the H.264 fmtp line; mode 1 is non-interleaved.
        /// </summary>
        private readonly int _packetizationMode = (int)PacketizationModes.NON_INTERLEAVED;
        /// <summary>
        /// Shared between the producers and the sender thread; PAUSE, teardown and reset empty it.
        /// </summary>
        private readonly BlockingQueue<MediaFrame> _myFrameQueue = new BlockingQueue<MediaFrame>();
        private enum PacketizationModes
        {
            NON_INTERLEAVED = 1
        }
        /// <summary>
        /// Sender thread: polls every millisecond while the queue is empty or playback is off,
        /// drops leading frames until the first usable one, and sends the rest; exceptions are
        /// logged and the loop continues until _stopThread.
        /// </summary>
        private void SendTranscodedFrames()
        {

            while (true)
            {
                try
                {
                    if (_stopThread)
                    {
                        Log.Info("SendTranscodedFrames", "Stop Thread called");
                        break;
                    }

                    if (_myFrameQueue.Count == 0 || !_play)
                    {
                        Thread.Sleep(1);
                        continue;
                    }

                    MediaFrame mediaFrame = _myFrameQueue.Dequeue();
                    // Until the first frame is sent, H.265 P-frames and audio are thrown away so
                    // the stream starts with a decodable frame.
                    if (ShouldSkipFrame(mediaFrame))
                    {
                        Log.Info("SendTranscodedFrames", "Skip Frames till first full video frame");
                        continue;
                    }

                    ImageCounter++;
                    // Cleared after the first sent frame and never set again here, so later frames
                    // are not filtered.
                    _startWithIFrame = false;
                    SendCorrespondingTranscodedFrame(mediaFrame);
                }
                catch (Exception e)
                {
                    Log.Warn("SendTranscodedFrames", string.Format("Exception: {0}", e));
                }
            }
        }

        /// <summary>
        /// RDV channels send only video frames, dropping audio; RTSP channels send both; other
        /// stream types send nothing.
        /// </summary>
        private void SendCorrespondingTranscodedFrame(MediaFrame mediaFrame)
        {
            if (TransCodingGatewayChannelData.TranscodingStreamType == (long)TranscodingStreamType.RDV &&
                !mediaFrame.IsAudioFrame)
            {
                SendTranscodedFramesRdv(mediaFrame);
            }
            else if (TransCodingGatewayChannelData.TranscodingStreamType == (long)TranscodingStreamType.RTSP)
            {
                SendTranscodedFrameRTSP(mediaFrame);
            }
        }

        /// <summary>
        /// True only before the first sent frame, for H.265 P-keyframes and audio frames.
        /// </summary>
        private bool ShouldSkipFrame(MediaFrame mediaFrame)
        {
            return _startWithIFrame && (mediaFrame.FrameType == FrameType.H265_PKeyframe ||
                                        mediaFrame.IsAudioFrame);
        }

        /// <summary>
        /// Builds and sends one video packet carrying packetSize bytes of tempFramData from
        /// bufferIndex, advancing bufferIndex past them; used for the H.265 parameter sets.
        /// </summary>
        private void SendRtpData(byte[] payloadPacketizationHeader, int packetSize, byte[] tempFramData,
            ref int bufferIndex)
        {
            if (payloadPacketizationHeader == null)
            {
                payloadPacketizationHeader = System.Array.Empty<byte>();
            }

            byte[] data = new byte[RTSP_INTERLEAVE_HEADER_SIZE + RTP_HEADER_SIZE + payloadPacketizationHeader.Length + packetSize];

            RtpHeader rtpHeader = new RtpHeader();
            // Payload type follows the channel codec rather than a frame's codec.
            rtpHeader.PayloadType = TransCodingGatewayChannelData.StreamingCodec == MediaCodec.MJPEG ? 26 : 96;
            rtpHeader.SequenceNumber = _sequenceNumberVideo;
            rtpHeader.SSRC = _ssrcVideo;
            rtpHeader.Timestamp = _rtpTimeStampVideo;
            _sequenceNumberVideo = (Int16)(_sequenceNumberVideo + 1);

            // The marker is set when this slice reaches the end of the array, which is the case
            // for each whole parameter set.
            if (bufferIndex + packetSize == tempFramData.Length)
            {
                rtpHeader.Marker = true;
            }

            rtpHeader.ToByteArray(data, 4);
            Array.Copy(tempFramData, bufferIndex, data, RTP_HEADER_SIZE + RTSP_INTERLEAVE_HEADER_SIZE + payloadPacketizationHeader.Length, packetSize);
            bufferIndex = bufferIndex + packetSize;

            if (payloadPacketizationHeader.Length != 0)
            {
                Array.Copy(payloadPacketizationHeader, 0, data, 16, payloadPacketizationHeader.Length);
            }

            // Construct rtp interleave payload
            data[0] = 0x24;
            // Always the video channel, since only video data passes through this method.
            data[1] = 0x00; //channel Number

            // Shorts can be sent little endian, but RTP wants them big endian => swap MSB, LSB
            byte[] sendPacketLengthArray = BitConverter.GetBytes((Int16)(data.Length - 4));
            data[2] = sendPacketLengthArray[1]; //Length
            data[3] = sendPacketLengthArray[0]; //Length

            SendPacket(data);
        }
    }
}
