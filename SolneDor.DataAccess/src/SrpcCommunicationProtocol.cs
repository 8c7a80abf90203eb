/*
 * Runs one SRPC connection in both directions. Callers block in SendREQ while their request waits
 * in a queue, and a background consumer thread drains that queue through SendRequest, which
 * frames, optionally encrypts and sends each message and records it as pending. Incoming bytes
 * arrive through OnNetworkDataReceived, which alternates between a transmission header read and a
 * body read. It then either answers peer requests through OnRequestReceived and SendResponse, or
 * completes the pending request with the matching message ID. A timer fails pending requests whose
 * timeout has elapsed, and a connection loss fails all of them, pauses the consumer and starts a
 * reconnect thread; Dispose stops consuming and fails whatever is left.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using SolneDor.Base;
using SolneDor.Base.Configuration;

namespace SolneDor.DataAccess
{
    public class SrpcCommunicationProtocol : CommunicationProtocol, IDisposable
    {
        #region PendingRequest

        /// <summary>
        /// Links a sent request's message ID to the handler waiting for its response; entries stay
        /// in _pendingRequests from send until a response, timeout, connection loss or disposal
        /// removes them.
        /// </summary>
        internal class PendingRequest
        {
            internal byte[] MessageID;
            internal SrpcRequestResponseHandler RequestResponseHandler;

            internal PendingRequest(byte[] messageID, SrpcRequestResponseHandler requestResponseHandler)
            {
                MessageID = messageID;
                RequestResponseHandler = requestResponseHandler;
            }
        };

        #endregion

        #region ReadingState

        /// <summary>
        /// Which part of the incoming stream the next read delivers; the receive path only ever
        /// assigns Header and Body.
        /// </summary>
        internal enum ReadingState
        {
            DispatcherHeader,
            Header,
            Body
        }

        #endregion

        #region Constants

        /// <summary>
        /// Milliseconds the consumer waits for a queued request before rechecking _doConsume and
        /// _pauseConsume, so a Dispose ends the loop within about this long.
        /// </summary>
        private const int DequeueTimeout = 5000;

        #endregion

        protected static readonly ILogger Log = LoggerFactory.GetLogger(typeof (SrpcCommunicationProtocol));

        private NetworkLayer _netLayer;

        protected Socket Socket;

        /// <summary>
        /// Receive-side parse state carried over from one data callback to the next; the
        /// transmission header parsed in the Header read decides how the following Body read is
        /// handled.
        /// </summary>
        private ReadingState _srpcReadingState;
        private SrpcMessageHeader _srpcCurrentMessageHeader;
        private SrpcTransmissionHeader _srpcCurrentTransmissionHeader;

        /// <summary>
        /// Requests awaiting a response, guarded by _pendingRequestsLock; readers copy the list
        /// under the lock and work on the copy.
        /// </summary>
        private List<PendingRequest> _pendingRequests;
        /// <summary>
        /// Handlers waiting to be sent; SendREQ fills it and only the consumer thread drains it.
        /// </summary>
        private BlockingQueue<SrpcRequestResponseHandler> _queue;

        private Thread _consumingThread;
        /// <summary>
        /// Cleared only by Dispose, which ends the consumer loop.
        /// </summary>
        private bool _doConsume = true;

        /// <summary>
        /// One-shot timeout check: OnTimerElapsed stops it and UpdateTimer restarts it with the
        /// next interval.
        /// </summary>
        private System.Timers.Timer _timeoutTimer = new System.Timers.Timer();

        /// <summary>
        /// Set on connection loss to keep the consumer from sending; cleared by a connected new
        /// network layer or by the next SendREQ.
        /// </summary>
        private bool _pauseConsume;

        /// <summary>
        /// Set on connection loss and cleared after a successful reconnect; while set, SendRequest
        /// rejects requests with ESOCKETNOTCONNECTED.
        /// </summary>
        private bool _isDisconnected;
        /// <summary>
        /// For this span after _disposeTime, rejected sends are logged at Debug level only;
        /// _disposeTime stays at MaxValue until Dispose sets it.
        /// </summary>
        private readonly TimeSpan _disposeMessageTimeSpan = TimeSpan.FromSeconds(1);
        private DateTime _disposeTime = DateTime.MaxValue;
        private bool _isDisposing;
        /// <summary>
        /// Makes the _isDisposing check and the enqueue in SendREQ atomic with Dispose, so no
        /// request is queued after disposal has already failed the queue.
        /// </summary>
        private object _disposeLock = new object();
        private object _pendingRequestsLock = new object();
        /// <summary>
        /// Counts requests rejected after the quiet span and drives the log throttling in
        /// SendRequest.
        /// </summary>
        private int _disposedSendRequestCount;

        /// <summary>
        /// True while DoReconnect runs; it suppresses further connection-loss handling and the loss
        /// triggers in the send paths.
        /// </summary>
        public bool DoingReconnect;

        public int MaxUncompressedDataSize = 4096;
        /// <summary>
        /// Reconnect delays in milliseconds and the attempt count; the constructor replaces these
        /// defaults with configuration values.
        /// </summary>
        public int ReconnectFirstWait = 2*1000;
        public int ReconnectFollowingWaits = 5*1000;
        public int ReconnectMaxRetries = 2;

        /// <summary>
        /// Label used in log entries and thread names, built from host, port and service ID.
        /// </summary>
        private string Name
        {
            get { return string.Format("{0}:{1} for service {2}", RemoteHost, RemotePort, ServiceID.FormatAsIDWithOriginalValue()); }
        }

        #region Properties

        public long ServiceID { get; set; }
        public string RemoteHost { get; set; }
        public int RemotePort { get; set; }

        /// <summary>
        /// Applied to each outgoing frame when encryption is on; when unset, EncryptBytes returns
        /// null.
        /// </summary>
        public Func<byte[], byte[]> SendTransformation { get; set; }

        /// <summary>
        /// Applied to each incoming body flagged as encrypted; when unset, DecryptBytes returns
        /// null.
        /// </summary>
        public Func<byte[], byte[]> ReceiveTransformation { get; set; }

        /// <summary>
        /// Controls only outgoing requests; a response always copies the flags of the request it
        /// answers.
        /// </summary>
        public bool EncryptTraffic { get; set; }

        public Action<CommunicationProtocol, ConnectionState> OnConnectionStateChanged { get; set; }

        /// <summary>
        /// Handles requests sent by the peer; a non-null result is sent back as the response, and a
        /// null result sends nothing.
        /// </summary>
        public Func<CommunicationProtocol, byte[], GObject, MethodResult<GObject>> OnRequestReceived { get; set; }

        #endregion

        #region constructor

        public SrpcCommunicationProtocol()
        {
            _isDisposing = false;

            SetDefaultTimeouts();
        }

        /// <summary>
        /// Loads reconnect waits and the retry count from ConfigurationManager.Conf; calling it
        /// again restores them.
        /// </summary>
        public void SetDefaultTimeouts()
        {
            ReconnectFirstWait = ConfigurationManager.Conf.ReconnectFirstWait;
            ReconnectMaxRetries = ConfigurationManager.Conf.ReconnectMaxRetries;
            ReconnectFollowingWaits = ConfigurationManager.Conf.ReconnectFollowingWaits;
        }

        #endregion

        #region Socket setup stuff

        /// <summary>
        /// Connects through CreateSocket; a null or empty host or a negative port fails with EINVAL
        /// before any socket is made, while port 0 passes.
        /// </summary>
        public Error Init()
        {
            if (string.IsNullOrEmpty(RemoteHost) || RemotePort < 0)
            {
                return new Error(ErrorCode.EINVAL);
            }
            var s = CreateSocket();
            return Init(s);
        }

        /// <summary>
        /// Adopts an existing socket and starts both directions. The pending list and reading state
        /// are set before the network layer starts listening, because its data callback uses both;
        /// the consumer thread is a background thread, so it does not keep the process alive.
        /// </summary>
        public Error Init(Socket s)
        {
            Socket = s;

            // CheckSocket is virtual; the base version only tests for null.
            if (!CheckSocket())
                return new Error(ErrorCode.ESOCKETNOTCONNECTED);

            _pendingRequests = new List<PendingRequest>();
            _srpcReadingState = ReadingState.Header;
            _isDisconnected = false;

            InitNetworkLayer();

            _timeoutTimer.Elapsed += OnTimerElapsed;

            _queue = new BlockingQueue<SrpcRequestResponseHandler>();

            _consumingThread = new Thread(new ThreadStart(Consume));
            _consumingThread.IsBackground = true;
            _consumingThread.Name = "SRPC consume for " + Name;
            _consumingThread.Start();

            return Error.OK;
        }

        /// <summary>
        /// One reconnect attempt, run on the reconnect thread. It drops the pending list that
        /// HandleConnectionLoss already failed, resets the parser to Header and closes the old
        /// socket; if a new socket is made, it builds a fresh network layer, clears
        /// _isDisconnected, reports Reconnecting and returns true.
        /// </summary>
        private bool Reconnect(string host, int port, long serviceID)
        {
            _pendingRequests = new List<PendingRequest>();
            _srpcReadingState = ReadingState.Header;
            RemoteHost = host;
            RemotePort = port;
            ServiceID = serviceID;

            // Only an empty host together with a negative port stops the attempt here; either one
            // alone still reaches CreateSocket.
            if (RemoteHost == "" && RemotePort < 0)
            {
                return false;
            }

            if (Socket != null)
            {
                Socket.Dispose();
                Socket = null;
            }

            Socket = CreateSocket();
            if (CheckSocket())
            {
                InitNetworkLayer();
                // If disposal began during the attempt, Dispose tears the fresh layer down again.
                if (_isDisposing)
                    Dispose();
                _isDisconnected = false;
                CallConnectionStateChanged(ConnectionState.Reconnecting);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Fails everything in flight with one code: queued handlers through SetResult, which
        /// filters fire-and-forget ones, and pending requests, which are copied and cleared under
        /// the lock and completed outside it. Because the list is cleared, a response arriving
        /// later finds no request and is only logged.
        /// </summary>
        private void SetResultForAllPendingRequests(ErrorCode result)
        {
            if (_queue != null)
            {
                _queue.ForeachElement(element => SetResult(element, result));
            }

            var pendingRequests = new List<PendingRequest>();
            lock (_pendingRequestsLock)
            {
                if (_pendingRequests != null)
                {
                    pendingRequests.AddRange(_pendingRequests);
                    _pendingRequests.Clear();
                }
            }

            foreach (var request in pendingRequests)
            {
                request.RequestResponseHandler.SetResult(new MethodResult<GObject>(new Error(result)));
            }
        }

        /// <summary>
        /// Only writable handlers are completed. Fire-and-forget handlers accept only ESENDEROR, so
        /// on connection loss (EERDOTNET) they are left alone, while Dispose fails them.
        /// </summary>
        private void SetResult(SrpcRequestResponseHandler handler, ErrorCode code)
        {
            if (!handler.FireAndForget)
            {
                if (handler.CanWrite())
                {
                    handler.SetResult(new MethodResult<GObject>(new Error(code)));
                }
            }
            else if (code == ErrorCode.ESENDEROR && handler.CanWrite())
            {
                handler.SetResult(new MethodResult<GObject>(new Error(code)));
            }
        }

        #endregion

        #region Reconnection logic

        /// <summary>
        /// Reacts to a Disconnected state from the network layer or from SendREQ, and does nothing
        /// during disposal or while a reconnect runs. It pauses the consumer so queued requests are
        /// not sent into the lost connection, fails pending requests with EERDOTNET, marks the
        /// instance disconnected, reports ListenModeBroken and, if retries are allowed, reconnects
        /// on a background thread.
        /// </summary>
        private void HandleConnectionLoss()
        {
            if (_isDisposing || DoingReconnect)
                return;

            Log.Info("HandleConnectionLoss", "Try to start reconnection...");
            _pauseConsume = true;

            SetResultForAllPendingRequests(ErrorCode.EERDOTNET);

            _isDisconnected = true;
            CallConnectionStateChanged(ConnectionState.ListenModeBroken);

            // With ReconnectMaxRetries at 0 or less, no reconnect is tried and the instance stays
            // disconnected.
            if (ReconnectMaxRetries > 0)
            {
                Log.Info("HandleConnectionLoss", Name, "Start reconnect thread");
                var thread = new Thread(DoReconnect) {IsBackground = true, Name = string.Format("Srpc reconnect for {0}", Name)};
                thread.Start();
            }
        }

        /// <summary>
        /// Tries Reconnect up to ReconnectMaxRetries times, the first after ReconnectFirstWait and
        /// each later one after ReconnectFollowingWaits. Example: with 2 retries and waits of 2000
        /// and 5000 ms, attempts start at about 2 s and 7 s plus connect time; if both fail,
        /// CommunicationBroken is reported.
        /// </summary>
        private void DoReconnect()
        {
            DoingReconnect = true;
            Thread.Sleep(ReconnectFirstWait);
            if (Reconnect(RemoteHost, RemotePort, ServiceID))
            {
                Log.Info("DoReconnect", Name, string.Format("Reconnect to {0}:{1} succeeded", RemoteHost, RemotePort));
                DoingReconnect = false;
                return;
            }
            for (var tries = 1; tries < ReconnectMaxRetries; tries++)
            {
                Thread.Sleep(ReconnectFollowingWaits);
                if (Reconnect(RemoteHost, RemotePort, ServiceID))
                {
                    Log.Info("DoReconnect", Name, string.Format("Reconnect to {0}:{1} succeeded", RemoteHost, RemotePort));
                    DoingReconnect = false;
                    return;
                }
            }
            Log.Info("DoReconnect", Name, string.Format("Reconnect failed, giving up after {0} attemps", ReconnectMaxRetries));
            CallConnectionStateChanged(ConnectionState.CommunicationBroken);
            DoingReconnect = false;
        }

        #endregion

        #region Readonly properties

        /// <summary>
        /// Hook for subclasses; Init and Reconnect treat false as a failed connection.
        /// </summary>
        protected virtual bool CheckSocket()
        {
            return Socket != null;
        }

        /// <summary>
        /// Returns a socket that the factory has already connected; the SSL subclass overrides
        /// this.
        /// </summary>
        protected virtual Socket CreateSocket()
        {
            return SocketFactory.CreateConnectedSrpcSocket(RemoteHost, RemotePort, ServiceID);
        }

        #endregion

        #region NetworkLayer handling

        /// <summary>
        /// Hook that builds the layer for the current Socket; it runs only after CreateSocket, so
        /// Socket is already set.
        /// </summary>
        protected virtual NetworkLayer CreateNetworkLayer()
        {
            var networkLayer = new NetworkLayerAsync();
            networkLayer.Init(Socket, false);
            return networkLayer;
        }

        /// <summary>
        /// Replaces any existing layer with a new one for the current socket, routes its state
        /// changes and data to this class, and asks for a first read of 13 bytes, which
        /// OnNetworkDataReceived handles in the Header state. Exceptions are caught and dropped, so
        /// callers cannot tell whether the layer started.
        /// </summary>
        private void InitNetworkLayer()
        {
            try
            {
                if (_netLayer != null)
                {
                    _netLayer.Dispose();
                    _netLayer = null;
                }
                _netLayer = CreateNetworkLayer();

                _netLayer.OnConnectionStateChanged = OnNetworkConnectionStateChanged;
                _netLayer.StartListeningForData(13, OnNetworkDataReceived, Name);

                // Resumes the consumer that HandleConnectionLoss paused, but only when the new
                // layer reports a connection.
                if (_netLayer.Connected)
                {
                    _pauseConsume = false;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Exceptions from the subscriber are logged and swallowed so they cannot break the network
        /// or reconnect thread that raised the change.
        /// </summary>
        private void CallConnectionStateChanged(ConnectionState newState)
        {
            try
            {
                if (OnConnectionStateChanged != null)
                {
                    OnConnectionStateChanged(this, newState);
                }
            }
            catch (Exception e)
            {
                Log.Debug("CallConnectionStateChanged", "Exception: " + e);
            }
        }

        /// <summary>
        /// Every state goes to the subscriber first; only Disconnected then starts loss handling.
        /// </summary>
        private void OnNetworkConnectionStateChanged(ConnectionState newState)
        {
            CallConnectionStateChanged(newState);
            if (newState == ConnectionState.Disconnected)
            {
                HandleConnectionLoss();
            }
        }

        #endregion

        #region Timer handling

        /// <summary>
        /// Timeout sweep. The timer is stopped first so it stays idle while the sweep runs. Expired
        /// requests are removed under the lock and failed with ETIMEOUTGW outside it, and then
        /// UpdateTimer schedules the next sweep; after disposal nothing is swept or rescheduled.
        /// </summary>
        private void OnTimerElapsed(object sender, System.Timers.ElapsedEventArgs args)
        {
            if (_timeoutTimer != null)
                _timeoutTimer.Stop();
            if (_isDisposing)
                return;

            try
            {
                var effective = new List<PendingRequest>();
                lock (_pendingRequestsLock)
                {
                    effective.AddRange(_pendingRequests);
                }
                // A request counts as expired when its handler's VmsTimeout reports IsElapsed;
                // working on the copy avoids holding the lock during the check.
                var timeouted = effective.FindAll((request) => request.RequestResponseHandler.Timeout.IsElapsed);
                if (timeouted.Count > 0)
                {
                    lock (_pendingRequestsLock)
                    {
                        foreach (var request in timeouted)
                        {
                            _pendingRequests.Remove(request);
                        }
                    }
                    foreach (var request in timeouted)
                    {
                        request.RequestResponseHandler.SetResult(new MethodResult<GObject>(new Error(ErrorCode.ETIMEOUTGW)));
                    }
                }
            }
            catch (Exception e)
            {
                Log.Info("OnTimerElapsed", "Exception: " + e);
            }

            UpdateTimer();
        }

        #endregion

        #region Sending requests and receiving results

        /// <summary>
        /// Matches on the byte content of the message ID, because the ID parsed from a response is
        /// a different array from the one stored at send time.
        /// </summary>
        private PendingRequest FindRequest(byte[] messageID)
        {
            PendingRequest req;
            lock (_pendingRequestsLock)
            {
                req = _pendingRequests.Find(r => r.MessageID.EqualsContent(messageID));
            }
            return req;
        }

        /// <summary>
        /// Data callback from the network layer, whose return value is the number of bytes to read
        /// next. In the Header state the chunk is parsed as a transmission header and the next read
        /// is its SizeOfMessage. In the Body state the chunk is decrypted and expanded as flagged,
        /// parsed and dispatched, and the parser returns to Header with a 13-byte read. An
        /// unparsable header just requests another 13 bytes, and null data or an exception yields
        /// 0.
        /// </summary>
        private int OnNetworkDataReceived(byte[] data)
        {
            try
            {
                var sizeForNextRead = 0;
                if (data != null)
                {
                    if (_srpcReadingState == ReadingState.Header)
                    {
                        if (SrpcTransmissionHeader.TryParse(data, out _srpcCurrentTransmissionHeader))
                        {
                            sizeForNextRead = _srpcCurrentTransmissionHeader.SizeOfMessage;
                            _srpcReadingState = ReadingState.Body;
                        }
                        else
                        {
                            sizeForNextRead = 13;
                            _srpcReadingState = ReadingState.Header;
                        }
                    }
                    else
                    {
                        var arr = data;

                        if (_srpcCurrentTransmissionHeader.IsEncrypted)
                        {
                            // A failed decryption is only logged; parsing continues with whatever
                            // DecryptBytes returned.
                            arr = DecryptBytes(arr);
                            if (arr == null || arr.Length == 0)
                            {
                                Log.Info("OnNetworkDataReceived", Name, "DecryptBytes from socket stream failed.");
                            }
                        }

                        if (_srpcCurrentTransmissionHeader.IsCompressed)
                        {
                            // Decryption comes before expansion, the reverse of SendResponse,
                            // which compresses before it encrypts.
                            ZipUtils.Expand(arr, out arr);
                        }

#pragma warning disable 168
                        if (SrpcMessageHeader.TryParse(arr, out _srpcCurrentMessageHeader))
#pragma warning restore 168
                        {
                            // Rejects parameter sizes that do not fit after offset 29 of the body.
                            // Example: a 50-byte body allows up to 21 bytes of parameters; a size
                            // of 22 drops the message and goes back to a 13-byte header read.
                            if (arr == null || _srpcCurrentMessageHeader.SizeOfParameters < 0 || _srpcCurrentMessageHeader.SizeOfParameters > arr.Length - 29)
                            {
                                Log.Info("OnNetworkDataReceived", Name, "Parameter size does not match message length.");
                                _srpcReadingState = ReadingState.Header;
                                return 13;
                            }

                            var arrByteArray = new byte[_srpcCurrentMessageHeader.SizeOfParameters];
                            if (arr != null && arr.Length > 0)
                                Array.Copy(arr, 29, arrByteArray, 0, _srpcCurrentMessageHeader.SizeOfParameters);

                            var parameter = ByteArraySerializer.ByteArrayToGObject(arrByteArray);

                            if (_srpcCurrentMessageHeader.IsRequest)
                            {
                                if (OnRequestReceived != null)
                                {
                                    // The handler gets the hashed message name and the decoded
                                    // parameters; its answer is sent with the request's message ID
                                    // and the same encryption and compression flags.
                                    var result = OnRequestReceived(this, _srpcCurrentMessageHeader.HashedMessageName, parameter);
                                    GObject response = null;
                                    if (result != null)
                                    {
                                        response = result.ReturnValue;
                                        SendResponse(response, new Guid(_srpcCurrentMessageHeader.MessageID), result.Result.Code, _srpcCurrentTransmissionHeader.IsEncrypted,
                                            _srpcCurrentTransmissionHeader.IsCompressed);
                                    }
                                }
                            }
                            else if (_srpcCurrentMessageHeader.IsResponse)
                            {
                                MethodResult<GObject> result;
                                // An error flag in the header or parameters that decode to null
                                // both become an error result carrying the header's ErrorCode.
                                if (_srpcCurrentMessageHeader.IsError || parameter == null)
                                {
                                    result = new MethodResult<GObject>(new Error(_srpcCurrentMessageHeader.ErrorCode));
                                }
                                else
                                {
                                    result = new MethodResult<GObject>(parameter);
                                }
                                // A response with no pending request, for example one that already
                                // timed out or was failed on connection loss, is logged and
                                // dropped.
                                var req = FindRequest(_srpcCurrentMessageHeader.MessageID);
                                if (req == null)
                                {
                                    Log.Info("OnNetworkDataReceived", Name, "Could not find request for message id: " + _srpcCurrentMessageHeader.MessageID.ToHexString());
                                }
                                else
                                {
                                    lock (_pendingRequestsLock)
                                    {
                                        _pendingRequests.Remove(req);
                                    }
                                    req.RequestResponseHandler.SetResult(result);
                                }
                            }

                            sizeForNextRead = 13;
                            _srpcReadingState = ReadingState.Header;
                        }
                        else
                        {
                            sizeForNextRead = 13;
                            _srpcReadingState = ReadingState.Header;
                        }
                    }
                }
                return sizeForNextRead;
            }
            catch (Exception e)
            {
                Log.Info("OnNetworkDataReceived", "Exception: " + e);
            }
            return 0;
        }

        /// <summary>
        /// Public entry point; it blocks the caller until the consumer thread or the response path
        /// completes the handler. A missing or disconnected network layer triggers loss handling
        /// unless a reconnect is running, and the call fails at once. A missing queue means Init
        /// never got that far, and a null result from GetResultWhenAvailable becomes ETIMEOUTGW.
        /// </summary>
        public virtual MethodResult<GObject> SendREQ(GObject req, bool fireAndForget, VmsTimeout timeout)
        {
            var requestResponseHandler = new SrpcRequestResponseHandler(req, fireAndForget, timeout);

            if (_netLayer == null || !_netLayer.Connected)
            {
                if (!DoingReconnect)
                    OnNetworkConnectionStateChanged(ConnectionState.Disconnected);
                return new MethodResult<GObject>(new Error(ErrorCode.ESOCKETNOTCONNECTED));
            }

            if (_queue == null)
            {
                return new MethodResult<GObject>(new Error(ErrorCode.ENOTINITIALIZED));
            }
            lock (_disposeLock)
            {
                if (_isDisposing)
                {
                    return new MethodResult<GObject>(new Error(ErrorCode.ESENDEROR));
                }

                // Enqueuing also resumes a paused consumer.
                _pauseConsume = false;
                _queue.Enqueue(requestResponseHandler);
            }

            var res = requestResponseHandler.GetResultWhenAvailable();
            if (res == null)
            {
                res = new MethodResult<GObject>(new Error(ErrorCode.ETIMEOUTGW));
            }

            return res;
        }

        /// <summary>
        /// Runs on the consumer thread for each dequeued handler and completes it on every path
        /// except one. A non-fire-and-forget request that is sent successfully stays pending until
        /// a response, timeout, connection loss or disposal completes it. Checks run in this order:
        /// malformed request, expired timeout, disposal, disconnection, then serialization.
        /// </summary>
        private void SendRequest(SrpcRequestResponseHandler requestResponseHandler)
        {
            GObject req = requestResponseHandler.Request;
            bool fireAndForget = requestResponseHandler.FireAndForget;
            VmsTimeout timeout = requestResponseHandler.Timeout;
            
            var result = new MethodResult<GObject>(Error.OK);

            // A request whose Status equals MANDANTORY_ATTRIBUTES must not carry children; if it
            // does, it fails with EBAD.
            if (req.Status == SrpcMessageHeader.MANDANTORY_ATTRIBUTES)
                if (req.ChildCount > 0)
                {
                    requestResponseHandler.SetResult(new MethodResult<GObject>(new Error(ErrorCode.EBAD)));
                    return;
                }

            if (timeout.RemainingMilliseconds <= 0)
            {
                requestResponseHandler.SetResult(new MethodResult<GObject>(new Error(ErrorCode.ETIMEOUTGW)));
                return;
            }

            // Log throttling. Within one second of Dispose, only Debug entries are written; after
            // that, the counter is logged at 0, 100, and so on up to 900, then at each multiple of
            // 1000. Example: a count of 250 logs nothing, and 300 logs "301 calls".
            if (_isDisposing)
            {
                // this can be very spammy. while it might be some kind of information, it's not a real error
                if ((DateTime.Now - _disposeTime) < _disposeMessageTimeSpan)
                {
                    Log.Debug("Send", Name, "Disposed a few moments ago");
                }
                else
                {
                    if (_disposedSendRequestCount < 1000 && _disposedSendRequestCount % 100 == 0 || _disposedSendRequestCount >= 1000 && _disposedSendRequestCount % 1000 == 0)
                        Log.Info("Send", Name, string.Format("Disposed at {0:MM/dd HH:mm:ss}, {1} calls since then", _disposeTime, _disposedSendRequestCount + 1));
                    _disposedSendRequestCount++;
                }
                requestResponseHandler.SetResult(new MethodResult<GObject>(new Error(ErrorCode.ESENDEROR)));
                return;
            }

            if (_isDisconnected)
            {
                if (!DoingReconnect)
                    OnNetworkConnectionStateChanged(ConnectionState.CommunicationBroken);
                Log.Info("Send", Name, "Disconnected, this instance should be disposed");
                requestResponseHandler.SetResult(new MethodResult<GObject>(new Error(ErrorCode.ESOCKETNOTCONNECTED)));
                return;
            }

            byte[] reqbuffer = null;
            // Only a complex request with children, or a request without children that is not
            // complex, is serialized; any other combination sends the message header alone with a
            // payload length of 0.
            if (req.GetChildren() != null)
            {
                if (req.IsComplex)
                {
                    var ret = _netLayer.Serialize(req);

                    if (ret.Result == Error.OK)
                    {
                        reqbuffer = ret.ReturnValue;
                    }
                    else
                    {
                        result = new MethodResult<GObject>(ret.Result);
                    }
                }
            }
            else
            {
                if (!req.IsComplex)
                {
                    var ret = _netLayer.Serialize(req);
                    if (ret.Result == Error.OK)
                    {
                        reqbuffer = ret.ReturnValue;
                    }
                    else
                    {
                        result = new MethodResult<GObject>(ret.Result);
                    }
                }
            }


            if (result.Result != Error.OK)
            {
                requestResponseHandler.SetResult(result);
                return;
            }

            int reqbufferlength = 0;
            if (reqbuffer != null)
                reqbufferlength = reqbuffer.Length;

            // Each request gets a new GUID as its message ID, which is also the key that the
            // response is matched by.
            var srpcRequestHeader = new SrpcMessageHeader(SrpcMessageHeader.SrpcType.Request, Guid.NewGuid(), 0, req.Name, reqbufferlength);

            srpcRequestHeader.Type = 0;

            var reqheaderarr = srpcRequestHeader.ToByteArray();

            // The frame is the message header followed by the payload; only this frame goes
            // through EncryptBytes, and the transmission header is built afterwards from the final
            // frame length.
            var arr = new byte[reqheaderarr.Length + reqbufferlength];
            Array.Copy(reqheaderarr, arr, reqheaderarr.Length);
            if (reqbuffer != null)
            {
                Array.Copy(reqbuffer, 0, arr, reqheaderarr.Length, reqbuffer.Length);
            }

            var arry = arr;

            // Requests are never compressed here, so the transmission header always carries false
            // for compression.
            var compress = false;

            if (EncryptTraffic)
            {
                // With no SendTransformation set, this yields null and a frame length of 0.
                arry = EncryptBytes(arr);
            }

            int reqArryLength = 0;
            if (arry != null)
            {
                reqArryLength = arry.Length;
            }
            var srpcTransmissionHeader = new SrpcTransmissionHeader(compress, EncryptTraffic, reqArryLength);
            var transmissionheaderarr = srpcTransmissionHeader.ToByteArray();

            // Fire-and-forget requests are never registered as pending; the handler succeeds as
            // soon as Send returns.
            if (fireAndForget)
            {
                _netLayer.Send(transmissionheaderarr, arry);

                requestResponseHandler.SetResult(new MethodResult<GObject>(Error.OK));
                return;
            }

            if (_isDisposing)
            {
                Log.Info("Send", Name, "Disposed, this instance should no longer be in use");
                requestResponseHandler.SetResult(new MethodResult<GObject>(new Error(ErrorCode.ESENDEROR)));
                return;
            }

            // Registered before sending so that a response arriving immediately already finds its
            // request.
            lock (_pendingRequestsLock)
            {
                _pendingRequests.Add(new PendingRequest(srpcRequestHeader.MessageID, requestResponseHandler));
            }

            try
            {
                // The timer is rescheduled to the earliest remaining timeout, which now includes
                // this request.
                UpdateTimer();
                _netLayer.Send(transmissionheaderarr, arry);
            }
            catch (Exception e)
            {
                // On failure the handler gets EINVALIDSTATE and the request is taken off the
                // pending list.
                requestResponseHandler.SetResult(new MethodResult<GObject>(new Error(ErrorCode.EINVALIDSTATE)));
                lock (_pendingRequestsLock)
                {
                    var req1 = FindRequest(srpcRequestHeader.MessageID);
                    if (req1 != null)
                        _pendingRequests.Remove(req1);
                }
                Log.Warn("SendRequest", "Exception while updateTimer and sending data: " + e);
            }
        }

        /// <summary>
        /// Answers a peer request with the given message ID and code. A null response object sends
        /// only the message header, with an empty name. Otherwise the buffer is sized from
        /// rsp.SerializedSize and filled with the header and the serialized object. The body is
        /// compressed before it is encrypted, and the transmission header records both flags and
        /// the final length.
        /// </summary>
        private Error SendResponse(GObject rsp, Guid MessageID, ErrorCode result, bool encrypt, bool compress)
        {
            byte[] respayload = new byte[0];
            if (rsp == null)
            {
                var srpcResponseHeader = new SrpcMessageHeader(SrpcMessageHeader.SrpcType.Response, MessageID, (int) result, string.Empty, 0);
                respayload = srpcResponseHeader.ToByteArray();
            }
            else
            {
                var srpcResponseHeader = new SrpcMessageHeader(SrpcMessageHeader.SrpcType.Response, MessageID, (int) result, rsp.Name, rsp.SerializedSize);
                var respayloadHeaderarr = srpcResponseHeader.ToByteArray();
                respayload = new byte[respayloadHeaderarr.Length + rsp.SerializedSize];
                Array.Copy(respayloadHeaderarr, respayload, respayloadHeaderarr.Length);
                var respayload1 = ByteArraySerializer.GObjectToByteArray(rsp);
                Array.Copy(respayload1, 0, respayload, respayloadHeaderarr.Length, respayload1.Length);
            }


            var arry = respayload;

            if (compress)
            {
                ZipUtils.Compress(arry, out arry);
            }

            if (encrypt)
            {
                arry = EncryptBytes(arry);
            }

            var srpcTransmissionHeader = new SrpcTransmissionHeader(compress, encrypt, arry.Length);
            var transmissionheaderarr = srpcTransmissionHeader.ToByteArray();

            return _netLayer.Send(transmissionheaderarr, arry);
        }

        #endregion

        #region Module work functions

        /// <summary>
        /// Consumer thread body. It sends queued requests one at a time while not paused, and polls
        /// every 250 ms while paused or before a queue exists. If SendRequest throws, the handler
        /// gets EINVALIDSTATE when still writable, so its caller in SendREQ is not left waiting.
        /// </summary>
        private void Consume()
        {
            try
            {
                while (_doConsume)
                {
                    if (_queue != null && _pauseConsume == false)
                    {
                        SrpcRequestResponseHandler element;
                        if (!_queue.Dequeue(DequeueTimeout, out element))
                            continue;
                        if (element != null)
                        {
                            try
                            {
                                SendRequest(element);
                            }
                            catch (Exception ex)
                            {
                                Log.Info("Consume", "Exception: " + ex);
                                if (element.CanWrite())
                                {
                                    element.SetResult(new MethodResult<GObject>(new Error(ErrorCode.EINVALIDSTATE)));
                                }
                            }
                        }
                    }
                    else
                    {
                        Thread.Sleep(250);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Info("Consume", "Exception: " + e);
            }
        }

        /// <summary>
        /// Schedules the next timeout sweep: 1000 ms with nothing pending, otherwise the smallest
        /// remaining timeout clamped to 100 to 60000 ms. Example: a request with 40 ms left gives
        /// 100 ms, and one with 90 s left gives 60000 ms.
        /// </summary>
        private void UpdateTimer()
        {
            try
            {
                if (_timeoutTimer != null && !_isDisposing)
                {
                    var ms = 1000;
                    if (_pendingRequests.Count > 0)
                    {
                        ms = CalculateTimerTick();
                    }

                    if (ms < 100)
                        _timeoutTimer.Interval = 100;
                    else _timeoutTimer.Interval = ms;
                    _timeoutTimer.Start();
                }
            }
            catch (ObjectDisposedException)
            {
                Log.Debug("UpdateTimer", "ObjectDisposedException");
            }
            catch (Exception e)
            {
                Log.Info("UpdateTimer", "Exception: " + e);
            }
        }

        /// <summary>
        /// Starts at 60000 so the interval never exceeds one minute; it reads the pending requests
        /// from a copy taken under the lock.
        /// </summary>
        private int CalculateTimerTick()
        {
            var minTimeout = 60000;
            var now = TimeConversion.NowAsLong;

            var pendreqs = new List<PendingRequest>();
            lock (_pendingRequestsLock)
            {
                pendreqs.AddRange(_pendingRequests);
            }

            foreach (var req in pendreqs)
            {
                var ms = req.RequestResponseHandler.Timeout.RemainingMilliseconds;
                if (ms < minTimeout)
                    minTimeout = ms;
            }

            return minTimeout;
        }

        /// <summary>
        /// Shuts down under _disposeLock so no SendREQ can enqueue in between. It records the time
        /// for log throttling, stops the consumer loop, stops and disposes the timer, disposes the
        /// network layer, and fails all queued and pending requests with ESENDEROR, which also
        /// reaches fire-and-forget handlers.
        /// </summary>
        public void Dispose()
        {
            try
            {
                lock (_disposeLock)
                {
                    _disposeTime = DateTime.Now;
                    _isDisposing = true;
                    _doConsume = false;
                    if (_timeoutTimer != null)
                    {
                        _timeoutTimer.Stop();
                        _timeoutTimer.Dispose();
                    }

                    if (_netLayer != null)
                        _netLayer.Dispose();

                    SetResultForAllPendingRequests(ErrorCode.ESENDEROR);
                }
            }
            catch (ThreadAbortException ex)
            {
                Log.Debug("Dispose", ex.GetType().Name + ": " + ex.Message);
            }
            catch (Exception ex)
            {
                Log.Info("Dispose", ex.GetType().Name + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Reports 0 before Init, or if reading the count throws.
        /// </summary>
        public virtual int GetQueueCount()
        {
            var count = 0;

            try
            {
                if (_queue != null)
                {
                    count = _queue.Count;
                }
            }
            catch (Exception e)
            {
                Log.Warn("GetQueueCount", "Exception: " + e);
            }
            return count;
        }

        /// <summary>
        /// Returns null when SendTransformation is unset.
        /// </summary>
        private byte[] EncryptBytes(byte[] data)
        {
            if (SendTransformation != null)
            {
                return SendTransformation(data);
            }
            return null;
        }

        /// <summary>
        /// Returns null when ReceiveTransformation is unset, which the receive path logs as a
        /// failed decryption.
        /// </summary>
        private byte[] DecryptBytes(byte[] data)
        {
            if (ReceiveTransformation != null)
            {
                return ReceiveTransformation(data);
            }
            return null;
        }

        #endregion
    }
}
