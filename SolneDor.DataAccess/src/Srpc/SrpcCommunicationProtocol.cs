using SolneDor.Base;
using SolneDor.Base.Configuration;
using System;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Threading;
using System.Timers;


namespace SolneDor.DataAccess.Srpc
{
	/// <summary>
	/// Client end of one remote-call connection. Outgoing requests are queued and sent by a single
	/// consumer thread, answers are matched to pending requests by message ID, incoming requests go
	/// to OnRequestReceived, and a timer fails requests whose timeout has passed.
	/// </summary>
	public class SrpcCommunicationProtocol : ICommunicationProtocol, IDisposable
	{
		private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(SrpcCommunicationProtocol));

		/// <summary>
		/// Milliseconds the consumer waits on an empty queue before looping again, so a cleared
		/// _doConsume is noticed within about five seconds.
		/// </summary>
		private const int DEQUEUE_TIMEOUT = 5000;

		/// <summary>
		/// Refusals within this span after Dispose log only at debug level, because requests still
		/// in the queue are expected to drain then.
		/// </summary>
		private readonly TimeSpan _disposeMessageTimeSpan = TimeSpan.FromSeconds(1);

		private readonly SrpcMessageHeaderParserSelector _messageHeaderParserSelector;
		private ISrpcMessageHeaderParser _messageHeaderParser;
		private readonly SrpcTransmissionHeaderParser _transmissionHeaderParser;

		/// <summary>
		/// Incoming data alternates between a fixed-size transmission header and a body whose
		/// length that header gives.
		/// </summary>
		private enum ReadingState
		{
			HEADER,
			BODY
		}
		private INetworkLayer _netLayer;
		private string Name => $"{RemoteHost}:{RemotePort} for service {ServiceID.FormatAsIDWithOriginalValue()}";
		#region Properties

		#region Init

		/// <summary>
		/// Service for which this instance conveys messages
		/// </summary>
		public long ServiceID { get; set; }

		/// <summary>
		/// Host to connect to
		/// </summary>
		public string RemoteHost { get; set; }

		/// <summary>
		/// Port on the host to connect to
		/// </summary>
		public int RemotePort { get; set; }

		/// <summary>
		/// Shows if version one or version two is used
		/// </summary>
		public Version Version { get; private set; }

		#endregion

		#region transformations
		/// <summary>
		/// Called if bytes have to be encrypted (in case of sending data to the server)
		/// Send a ReceiveTransformation containing the inverse SendTransformation if the bytes are encrypted
		/// Please use this together with EncryptTraffic to encrypt the data stream.
		/// </summary>
		public Func<byte[], byte[]> SendTransformation { get; set; }

		/// <summary>
		/// Called if bytes have to be decrypted (in case of receiving data from the server).
		/// The inverse SendTransformation ("ReceiveTransformation") should be sent as it is the default way to decrypt messages
		/// Please use this together with EncryptTraffic to encrypt the data stream.
		/// </summary>
		public Func<byte[], byte[]> ReceiveTransformation
		{
			get;
			set;
		}

		/// <summary>
		/// Shows if all calls to SrpcCommunicationProtocol should automatically be encrypted (with the values provided by SendTransformation).
		/// </summary>
		public bool EncryptTraffic { get; set; }

		#endregion

		#region Management
		/// <summary>
		/// Delegate will be called if the connection state changes. It is highly recommended to assign a value to this property.
		/// If the connection is lost (state becomes "Lost") the object should be disposed
		/// </summary>
		public Action<ICommunicationProtocol, ConnectionState> OnConnectionStateChanged { get; set; }

		/// <summary>
		/// Delegate will be called if a new request has been received. The return value indicates the result of the call.
		/// </summary>
		public Func<ICommunicationProtocol, byte[], GObject, MethodResult<GObject>> OnRequestReceived { get; set; }

		/// <summary>
		/// Delegate will be called if any call is made and SendTokenis true.
		/// There's no need to implement this delegate if SendToken is false.
		/// </summary>
		public Func<byte[]> ProvideToken { get; set; }

		#endregion

		#endregion

		#region Private fields
		private readonly object _disposeLock = new object();
		private ReadingState _srpcReadingState;
		private SrpcMessageHeader _srpcCurrentMessageHeader;
		private SrpcTransmissionHeader _srpcCurrentTransmissionHeader;
		protected Socket Socket;
		private readonly System.Timers.Timer _timeoutTimer = new System.Timers.Timer();

		private PendingRequestList _pendingRequests;
		private BlockingQueue<SrpcRequestResponseHandler> _queue;
		private Thread _consumingThread;
		private bool _pauseConsume;

		/// <summary>
		/// Milliseconds. The constructor overwrites these three with configured values, so a caller
		/// must set them after construction.
		/// </summary>
		public int ReconnectFirstWait = 2000;
		public int ReconnectFollowingWaits = 5000;
		public int ReconnectMaxRetries = 2;
		private bool _isDisconnected;
		public bool DoingReconnect;
		private bool _isDisposing;
		private int _disposedSendRequestCount;
		private bool _doConsume = true;
		private DateTime _disposeTime = DateTime.MaxValue;
		#endregion

		#region Constructors
		/// <inheritdoc />
		public SrpcCommunicationProtocol() : this(SrpcVersion.Current)
		{
		}

		public SrpcCommunicationProtocol(Version srpcVersion)
		{
			Version = srpcVersion;

			_messageHeaderParserSelector = new SrpcMessageHeaderParserSelector();
			_transmissionHeaderParser = new SrpcTransmissionHeaderParser();

			_messageHeaderParser = _messageHeaderParserSelector.GetParser(Version);
			_isDisposing = false;
			SetDefaultTimeouts();
		}
		#endregion

		#region Internal methods

		public void SetDefaultTimeouts()
		{
			ReconnectFirstWait = ConfigurationManager.Conf.ReconnectFirstWait;
			ReconnectMaxRetries = ConfigurationManager.Conf.ReconnectMaxRetries;
			ReconnectFollowingWaits = ConfigurationManager.Conf.ReconnectFollowingWaits;
		}

        /// <summary>
        /// Opens a new connection to RemoteHost and RemotePort. Port zero passes the check; only a
        /// negative port or an empty host is refused.
        /// </summary>
        public Error Init()
		{
			//Check properties and return an error if values are not okay
			if (string.IsNullOrEmpty(RemoteHost) || RemotePort < 0)
			{
				return new Error(ErrorCode.NOT_INITIALIZED);
			}

			Socket intSock = null;
			try
			{
				//Create new socket and initialize network layer
				intSock = CreateSocket();
				// From here the socket belongs to this instance. On failure Init(Socket) only
				// reports an error and does not dispose it.
				return Init(intSock);
			}
			catch (AuthenticationException e)
			{
				// intSock is still null when CreateSocket itself threw, so this only disposes a
				// socket that was assigned.
				intSock?.Dispose();
				Log.Error("Init", "Server not authenticated: " + e.Message);
				return new Error(ErrorCode.ERROR_NETWORK_AUTHENTICATION_FAILED);
			}
		}

		/// <summary>
		/// Inits this instance with the given connected socket. The caller is responsible for connecting the socket correctly and handing it over to this object.
		/// Please note that you must not use the socket instance afterwards.
		/// </summary>
		/// <param name="s">The s.</param>
		public Error Init(Socket s)
		{
			Socket = s;
			if (!CheckSocket())
			{
				return new Error(ErrorCode.ERROR_NOT_CONNECTED);
			}

			//Initialize network layer to be able to let it receive data
			_pendingRequests = new PendingRequestList();
			_srpcReadingState = ReadingState.HEADER;

			_isDisconnected = false;

			InitNetworkLayer();
			_timeoutTimer.Elapsed += OnTimerElapsed;
			_queue = new BlockingQueue<SrpcRequestResponseHandler>();
			_consumingThread = new Thread(Consume)
			{
				IsBackground = true,
				Name = "SRPC consume for " + Name
			};
			_consumingThread.Start();
			return Error.OK;
		}
		/// <summary>
		/// Builds a new socket and network layer for the same endpoint. The pending list is
		/// replaced first, so answers to requests sent before the loss can no longer be matched.
		/// </summary>
		private bool Reconnect(string host, int port, long serviceID)
		{
			_pendingRequests = new PendingRequestList();
			_srpcReadingState = ReadingState.HEADER;

			RemoteHost = host;
			RemotePort = port;
			ServiceID = serviceID;
			// Requires both an empty host and a negative port to give up, unlike Init, which
			// accepts neither.
			if (RemoteHost == "" && RemotePort < 0)
			{
				return false;
			}
			Socket?.Dispose();

			Socket = null;
			try
			{
				Socket = CreateSocket();
			}
			catch (AuthenticationException e)
			{
				Socket?.Dispose();
				Socket = null;
				Log.Error("Init", "Server not authenticated: " + e.Message);
				return false;
			}

			if (CheckSocket())
			{
				InitNetworkLayer();
				// Dispose may have happened while the socket was being opened. The new network
				// layer is then released at once instead of being left listening.
				if (_isDisposing)
				{
					Dispose();
				}
				_isDisconnected = false;
				CallConnectionStateChanged(ConnectionState.Reconnecting);
				return true;
			}
			return false;
		}

		private void SetResultForAllPendingRequests(ErrorCode result)
		{
			// Queued requests that were never sent are answered as well as sent ones, so no caller
			// blocks in SendReq after a loss or dispose.
			_queue?.ForeachElement(element => SetResult(element, result));
			_pendingRequests.SetResultForAll(result);
		}

		/// <summary>
		/// Fire-and-forget callers are normally not told about failures. Only an abort from Dispose
		/// reaches them, because the handler may still be waiting to be sent.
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
			else if (code == ErrorCode.ERROR_NETWORK_OPERATION_ABORTED)
			{
				// if the connection breaks while sending FAF requests they should still be notified that there was an error
				if (handler.CanWrite())
				{
					handler.SetResult(new MethodResult<GObject>(new Error(code)));
				}
			}
			
		}

		/// <summary>
		/// Called if there's a connection loss  and reconnect should be attempted.
		/// </summary>
		private void HandleConnectionLoss()
		{
			// Guards against a second reconnect thread when several loss notifications arrive, and
			// against reconnecting after Dispose.
			if (_isDisposing || DoingReconnect)
			{
				return;
			}

			Log.Info("HandleConnectionLoss", "Try to start reconnection...");
			// Consumption pauses before pending requests are failed, so the consumer does not send
			// more requests on the broken layer meanwhile.
			_pauseConsume = true;
			SetResultForAllPendingRequests(ErrorCode.ERROR_NETWORK_CONNECTION_LOST);
			_isDisconnected = true;

			CallConnectionStateChanged(ConnectionState.Interrupted);
			// With zero or fewer retries no reconnect runs, and the state stays Interrupted with
			// _isDisconnected set.
			if (ReconnectMaxRetries > 0)
			{
				Log.Info("HandleConnectionLoss", Name, "Start reconnect thread");
				var reconnectionThread = new Thread(DoReconnect)
				{
					IsBackground = true,
					Name = "Srpc reconnect for " + Name
				};
				reconnectionThread.Start();
			}
		}

		/// <summary>
		/// Makes up to ReconnectMaxRetries attempts. With first wait 2000, following wait 5000 and
		/// 2 retries, the attempts start after about 2 s and about 7 s. DoingReconnect stays true
		/// after final failure, so later losses start no new thread.
		/// </summary>
		private void DoReconnect()
		{
			DoingReconnect = true;
			Thread.Sleep(ReconnectFirstWait);
			var reconnected = Reconnect(RemoteHost, RemotePort, ServiceID);
			if (reconnected)
			{
				Log.Info("DoReconnect", Name, $"Reconnect to {RemoteHost}:{RemotePort} succeeded");
				DoingReconnect = false;
				return;
			}
			for (var i = 1; i < ReconnectMaxRetries; i++)
			{
				Thread.Sleep(ReconnectFollowingWaits);
				reconnected = Reconnect(RemoteHost, RemotePort, ServiceID);
				if (reconnected)
				{
					Log.Info("DoReconnect", Name, $"Reconnect to {RemoteHost}:{RemotePort} succeeded");
					DoingReconnect = false;
					return;
				}
			}
			Log.Info("DoReconnect", Name, $"Reconnect failed, giving up after {ReconnectMaxRetries} attempts");
			CallConnectionStateChanged(ConnectionState.Disconnected);
		}

		protected virtual bool CheckSocket()
		{
			return Socket != null;
		}

		protected virtual Socket CreateSocket()
		{
			return SocketFactory.CreateConnectedSrpcSocket(RemoteHost, RemotePort, ServiceID);
		}

		protected virtual INetworkLayer CreateNetworkLayer()
		{
			var netLayer = new NetworkLayerAsync();
			netLayer.Init(new SocketAdapter(Socket), false);
			return netLayer;
		}

		/// <summary>
		/// Initializes the network layer. This also starts listening for incoming messages from the host
		/// </summary>
		private void InitNetworkLayer()
		{
			try
			{
				_netLayer?.Dispose();
				_netLayer = null;
				_netLayer = CreateNetworkLayer();
				_netLayer.OnConnectionStateChanged = OnNetworkConnectionStateChanged;
				// 13 is the transmission header size in bytes. It is the first read length and the
				// length requested whenever the parser returns to the header state.
				_netLayer.StartListeningForData(13, OnNetworkDataReceived, Name);
				if (_netLayer.Connected)
				{
					// Consumption resumes only when the new layer reports a connection; otherwise
					// requests stay queued.
					_pauseConsume = false;
				}
			}
			catch (Exception e)
			{
				Log.Warn("InitNetworkLayer", e.ToString());

			}
		}

		private void CallConnectionStateChanged(ConnectionState newState)
		{
			try
			{
				OnConnectionStateChanged?.Invoke(this, newState);
			}
			catch (Exception e)
			{
				Log.Warn("CallConnectionStateChanged", e.ToString());
			}
		}

		private void OnNetworkConnectionStateChanged(ConnectionState newState)
		{
			CallConnectionStateChanged(newState);
			if (newState == ConnectionState.Lost)
			{
				HandleConnectionLoss();
			}
		}

		/// <summary>
		/// Checks if there are timedout requests inside of the _pendingRequestsList and returns the appropriate result. Afterwards it checks when the next request is going to timeout and restarts the timer accordingly.
		/// </summary>
		private void OnTimerElapsed(object sender, ElapsedEventArgs args)
		{
			// Stopped first so a long CheckTimeout cannot overlap another tick; UpdateTimer
			// restarts it.
			_timeoutTimer?.Stop();
			if (_isDisposing)
			{
				return;
			}

			try
			{
				_pendingRequests.CheckTimeout();
			}
			catch (Exception e)
			{
				Log.Info("OnTimerElapsed", "Exception: " + e);
			}

			UpdateTimer();
		}

		/// <summary>
		/// Receives all commands starting from SrpcEndpoint in most of the cases (this is the callback, if other Framework-Parts use service and so forth the call are redirected to SrpcEndpoint/SrpcClient)   </summary>
		/// <param name="data">The data.</param>
		private int OnNetworkDataReceived(byte[] data)
		{
			try
			{
				int numBytesToReceive = 0;

				if (data != null)
				{
					if (_srpcReadingState == ReadingState.HEADER)
					{
						//Parse transmission header and setup state for reading the body
						if (_transmissionHeaderParser.TryParse(data, out _srpcCurrentTransmissionHeader))
						{
							numBytesToReceive = _srpcCurrentTransmissionHeader.SizeOfMessage;
							_srpcReadingState = ReadingState.BODY;
						}
						else
						{
							//should not happen...ever. if it happens we ignore the package and wait for the next transmission header., which is strongly assumed to be there anyway
							numBytesToReceive = 13;
							_srpcReadingState = ReadingState.HEADER;
						}

					}
					else if (_srpcReadingState == ReadingState.BODY)
					{
						var receivedBytes = data;
						//Decrypt
						if (_srpcCurrentTransmissionHeader.IsEncrypted)
						{
							receivedBytes = DecryptBytes(receivedBytes);
							if (receivedBytes == null || receivedBytes.Length == 0)
							{
								Log.Info("OnNetworkDataReceived", Name, "DecryptBytes from socket stream failed.");
							}
						}

						//Decompress
						if (_srpcCurrentTransmissionHeader.IsCompressed)
						{
							ZipUtils.Expand(receivedBytes, out receivedBytes);
							if (receivedBytes == null || receivedBytes.Length == 0)
							{
								Log.Info("OnNetworkDataReceived", "Expand from received data failed.");
							}
						}

						//Switch header version if not current
						if (Version != _srpcCurrentTransmissionHeader.Version)
						{
							Log.Info("OnNetworkDataReceived", $"Switching srpc version from {Version} to {_srpcCurrentTransmissionHeader.Version}");
							Version = _srpcCurrentTransmissionHeader.Version;
							_messageHeaderParser = _messageHeaderParserSelector.GetParser(Version);
						}

						//Parse message header.
						if (_messageHeaderParser.TryParse(receivedBytes, out _srpcCurrentMessageHeader)
						    && HasValidParameterSize(receivedBytes, _srpcCurrentMessageHeader))
						{
							//Message header is clear
							var messageBody = new byte[_srpcCurrentMessageHeader.SizeOfParameters];
							if (receivedBytes != null && receivedBytes.Length > 0)
							{
								var offset = _messageHeaderParser.GetHeaderSize(_srpcCurrentMessageHeader);
								Array.Copy(receivedBytes, offset, messageBody, 0, _srpcCurrentMessageHeader.SizeOfParameters);
							}
							var gobject = ByteArraySerializer.ByteArrayToGObject(messageBody);

							if (_srpcCurrentMessageHeader.IsRequest)
							{
								//Handle request from client
								if (OnRequestReceived != null)
								{
									var rsp = OnRequestReceived(this, _srpcCurrentMessageHeader.RequestIdentifier, gobject);
									if (rsp != null)
									{
										var retGO = rsp.ReturnValue;
										// The response reuses the request's encryption and
										// compression flags, so a peer gets answers in the form it
										// used.
										SendResponse(retGO, new Guid(_srpcCurrentMessageHeader.MessageID), rsp.Result.Code, _srpcCurrentTransmissionHeader.IsEncrypted, _srpcCurrentTransmissionHeader.IsCompressed);
									}
								}
							}
							else if (_srpcCurrentMessageHeader.IsResponse)
							{
								//We received a response from the server. Set Response on pending request or finish call if its a FireandForget
								MethodResult<GObject> result;
								// An error flag or an empty body both become an error result
								// carrying the header's error code.
								if (_srpcCurrentMessageHeader.IsError || gobject == null)
								{
									result = new MethodResult<GObject>(new Error(_srpcCurrentMessageHeader.ErrorCode));
								}
								else
								{
									result = new MethodResult<GObject>(gobject);
								}

								var pendingRequest = _pendingRequests.Find(_srpcCurrentMessageHeader.MessageID);
								if (pendingRequest == null)
								{
									Log.Info("OnNetworkDataReceived", Name, "Could not find request for message id: " + _srpcCurrentMessageHeader.MessageID.ToHexString());
								}
								else
								{
									// Removed before the result is set, so the timeout timer
									// cannot also complete this request.
									_pendingRequests.Remove(pendingRequest);
									pendingRequest.RequestResponseHandler.SetResult(result);
								}
							}
							//In any case, set up for next read
							numBytesToReceive = 13;
							_srpcReadingState = ReadingState.HEADER;
						}
						else
						{
							numBytesToReceive = 13;
							_srpcReadingState = ReadingState.HEADER;
						}
					}
				}

				return numBytesToReceive;
			}
			catch (Exception e)
			{
				Log.Info("OnNetworkDataReceived", "Exception: " + e);
				return 0;
			}
		}

		public virtual MethodResult<GObject> SendREQ(GObject req, bool fireAndForget, bool sendToken, VmsTimeout timeout)
		{
			var proto = new SrpcRequestResponseHandler(req, fireAndForget, sendToken, timeout);
			return SendReq(proto);
		}

		public virtual MethodResult<GObject> SendREQ(GObject req, bool fireAndForget, byte[] token, VmsTimeout timeout)
		{
			var proto = new SrpcRequestResponseHandler(req, fireAndForget, token, timeout);
			return SendReq(proto);
		}

		[Obsolete("Say whether the token is sent.")]
		public virtual MethodResult<GObject> SendREQ(GObject req, bool fireAndForget, VmsTimeout timeout)
		{
			return SendReq(new SrpcRequestResponseHandler(req, fireAndForget, timeout));
		}

		private MethodResult<GObject> SendReq(SrpcRequestResponseHandler reqRespHandler)
		{
			// Sending with no live layer reports the loss itself, which may start a reconnect, and
			// fails at once without queueing.
			if (_netLayer == null || !_netLayer.Connected)
			{
				if (!DoingReconnect)
				{
					OnNetworkConnectionStateChanged(ConnectionState.Lost);
				}
				return new MethodResult<GObject>(new Error(ErrorCode.ERROR_NOT_CONNECTED));
			}
			if (_queue == null)
			{
				return new MethodResult<GObject>(new Error(ErrorCode.ERROR_NETWORK_PROTOCOL_OBJECT_DISPOSED));
			}
			// lock to prevent queueing requests while being disposed, because that may lead to undetected
			// timeouts and threads waiting for a response alltogether
			lock (_disposeLock)
			{
				if (_isDisposing)
				{
					//object is disposed
					return new MethodResult<GObject>(new Error(ErrorCode.ERROR_NETWORK_OPERATION_ABORTED));
				}

				_pauseConsume = false;
				_queue.Enqueue(reqRespHandler);
			}

			// Blocks the caller until the consumer thread or the timer sets a result. A null
			// result counts as a timeout.
			return reqRespHandler.GetResultWhenAvailable() ?? new MethodResult<GObject>(new Error(ErrorCode.ERROR_NETWORK_PROTOCOL_METHOD_TIMEOUT));
		}
		/// <summary>
		/// Actually sends the request, this method does not queue the request and is not intended to be called directly.
		/// </summary>
		private void SendRequest(SrpcRequestResponseHandler requestResponseHandler)
		{
			var data = requestResponseHandler.Request;
			var fireAndForget = requestResponseHandler.FireAndForget;
			var timeout = requestResponseHandler.Timeout;
			var result = new MethodResult<GObject>(Error.OK);

			//Check validity
			if (data.Status == GObject.Flags.COMPLEX && data.ChildCount != 0)
			{
				requestResponseHandler.SetResult(new MethodResult<GObject>(new Error(ErrorCode.ERROR_NETWORK_PROTOCOL_METHOD_COMPLEX)));
				return;
			}

			// timeout may have elapsed while waiting in the queue; if so, don't send the request at all and just continue
			if (timeout.RemainingMilliseconds <= 0)
			{
				requestResponseHandler.SetResult(new MethodResult<GObject>(new Error(ErrorCode.ERROR_NETWORK_PROTOCOL_METHOD_TIMEOUT)));
				return;
			}

			//Check if we're still valid
			if (_isDisposing)
			{
				if (DateTime.Now - _disposeTime < _disposeMessageTimeSpan)
				{
					Log.Debug("SendRequest", Name, "Disposed a few moments ago");
				}
				else
				{
					//The more calls we refuse here, the rarer the log message (otherwise it would produce thousands of log messages until the VmsObject had cleaned up on its own)
					if ((_disposedSendRequestCount < 1000 && _disposedSendRequestCount % 100 == 0)
					    || (_disposedSendRequestCount >= 1000 && _disposedSendRequestCount % 1000 == 0))
					{
						Log.Info("SendRequest", Name, $"Disposed at {_disposeTime:MM/dd HH:mm:ss}, {_disposedSendRequestCount + 1} calls since then");
					}
					_disposedSendRequestCount++;
				}
				//object is disposed
				requestResponseHandler.SetResult(new MethodResult<GObject>(new Error(ErrorCode.ERROR_NETWORK_OPERATION_ABORTED)));
				return;
			}

			if (_isDisconnected)
			{
				if (!DoingReconnect)
				{
					OnNetworkConnectionStateChanged(ConnectionState.Disconnected);
				}
				Log.Info("SendRequest", Name, "Disconnected, this instance should be disposed");
				requestResponseHandler.SetResult(new MethodResult<GObject>(new Error(ErrorCode.ERROR_NETWORK_NOT_CONNECTED_RECONNECTION_EXCEEDED)));
				return;
			}
			
			//Transform GObject
			byte[] transformedData = null;
			// Only a request with children and the complex flag, or one without children and
			// without it, is serialized. Otherwise the body is sent empty.
			if (data.GetChildren() != null)
			{
				if (data.IsComplex)
				{
					var serializationResult = _netLayer.Serialize(data);
					if (serializationResult.Result == Error.OK)
					{
						transformedData = serializationResult.ReturnValue;
					}
					else
					{
						result = new MethodResult<GObject>(serializationResult.Result);
					}
				}
			}
			else
			{
				if (!data.IsComplex)
				{
					var serializationResult = _netLayer.Serialize(data);
					if (serializationResult.Result == Error.OK)
					{
						transformedData = serializationResult.ReturnValue;
					}
					else
					{
						result = new MethodResult<GObject>(serializationResult.Result);
					}
				}
			}

			if (result.Result != Error.OK)
			{
				requestResponseHandler.SetResult(result);
				return;
			}

			//Save messageID + buildTime + some other information to object for validity checking of possible response
			var lengthOfData = transformedData == null ? 0 : transformedData.Length;
			var messageHeader = BuildMessageHeader(requestResponseHandler, lengthOfData);

			//Serialize to bytes and send/save
			var serializedMessageHeader = _messageHeaderParser.ToByteArray(messageHeader);

			//Combine header + data
			var byteData = new byte[serializedMessageHeader.Length + lengthOfData];
			//First: Copy header
			Array.Copy(serializedMessageHeader, byteData, serializedMessageHeader.Length);
			//Second: Copy data
			if (transformedData != null)
			{
				Array.Copy(transformedData, 0, byteData, serializedMessageHeader.Length, transformedData.Length);
			}

			//Encrypt
			var transformedByteData = byteData;
			if (EncryptTraffic)
			{
				transformedByteData = EncryptBytes(byteData);
			}

			//Create transmission header
			var transLength = 0;
			if (transformedByteData != null)
			{
				transLength = transformedByteData.Length;
			}
			// Outgoing requests are never compressed.
			var transHeader = new SrpcTransmissionHeader(Version, false, EncryptTraffic, transLength);
			if (fireAndForget)
			{
				//Fire and forget -> no answer is expected
				_netLayer.Send(_transmissionHeaderParser.ToByteArray(transHeader), transformedByteData);

				requestResponseHandler.SetResult(new MethodResult<GObject>(Error.OK));
				return;
			}

			//Something went wrong (disposing happened while processing before adding it to _pendingRequests) -> no answer is expected because the pending request list is already cleared and disposed off.
			if (_isDisposing)
			{
				Log.Info("SendRequest", Name, "Disposed, this instance should no longer be in use");
				requestResponseHandler.SetResult(new MethodResult<GObject>(new Error(ErrorCode.ERROR_NETWORK_OPERATION_ABORTED)));
				return;
			}

			//We expect an answer so save it
			var pendingRequest = new PendingRequest(messageHeader.MessageID, requestResponseHandler);
			_pendingRequests.Add(pendingRequest);

			try
			{
				// The request is added before the timer update and send, so an answer arriving
				// straight away finds it and the timer includes its deadline.
				UpdateTimer();
				//We expect an answer so send bytes
				_netLayer.Send(_transmissionHeaderParser.ToByteArray(transHeader), transformedByteData);
			}
			catch (Exception e)
			{
				requestResponseHandler.SetResult(new MethodResult<GObject>(new Error(ErrorCode.ERROR_NETWORK_SEND_BUFFER_CORRUPTED)));
				_pendingRequests.Remove(pendingRequest);
				Log.Warn("SendRequest", "Exception while updateTimer and sending data: " + e);
			}
		}

		/// <summary>
		///  Sends a response to the remote end.
		/// </summary>
		private void SendResponse(GObject rsp, Guid messageID, ErrorCode result, bool encrypt, bool compress)
		{
			//Serialize GObject
			byte[] transformedData;
			SrpcMessageHeader messageHeader;

			var rspIsNull = rsp == null;

			if (rspIsNull)
			{
				var requestIdentifier = _messageHeaderParser.CreateRequestIdentifier(string.Empty);
				messageHeader = new SrpcMessageHeader(SrpcType.RESPONSE, messageID, (int)result, requestIdentifier, 0);
				transformedData = _messageHeaderParser.ToByteArray(messageHeader);
			}
			else
			{
				var requestIdentifier = _messageHeaderParser.CreateRequestIdentifier(rsp.Name ?? string.Empty);
				messageHeader = new SrpcMessageHeader(SrpcType.RESPONSE, messageID, (int)result, requestIdentifier, rsp.SerializedSize);
				var serializedMessageHeader = _messageHeaderParser.ToByteArray(messageHeader);
				transformedData = new byte[serializedMessageHeader.Length + rsp.SerializedSize];
				Array.Copy(serializedMessageHeader, transformedData, serializedMessageHeader.Length);
				var serializedGobj = ByteArraySerializer.GObjectToByteArray(rsp);
				Array.Copy(serializedGobj, 0, transformedData, serializedMessageHeader.Length, serializedGobj.Length);
			}

			//Compress
			if (compress)
			{
				ZipUtils.Compress(transformedData, out transformedData);
			}

			//Encrypt
			if (encrypt)
			{
				transformedData = EncryptBytes(transformedData);
			}

			//Create transmission header
			var trans = new SrpcTransmissionHeader(Version, compress, encrypt, transformedData.Length);
			var serializedTransHeader = _transmissionHeaderParser.ToByteArray(trans);

			//Send
			_netLayer.Send(serializedTransHeader, transformedData);
		}

		/// <summary>
		///     Consumes items off the queue in an idle state
		/// </summary>
		private void Consume()
		{
			try
			{
				while (_doConsume)
				{
					// While paused or before the queue exists, the loop polls every 250 ms instead
					// of blocking.
					if (_queue != null && !_pauseConsume)
					{
						if (_queue.Dequeue(DEQUEUE_TIMEOUT, out var handler))
						{
							if (handler != null)
							{
								try
								{
									SendRequest(handler);
								}
								catch (Exception ex)
								{
									Log.Info("Consume", "Exception: " + ex);
									if (handler.CanWrite())
									{
										handler.SetResult(new MethodResult<GObject>(new Error(ErrorCode.ERROR_NETWORK_SEND_BUFFER_CORRUPTED)));
									}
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
		///     Sets the timer to the next timeout
		/// </summary>
		private void UpdateTimer()
		{
			try
			{
				if (_timeoutTimer != null && !_isDisposing)
				{
					// Default tick of one second when nothing is pending. The interval never goes
					// below 100 ms, and 60000 is passed to CalculateTimerTick.
					var delta = 1000;
					// the timer will be not started until the first request appears
					if (!_pendingRequests.IsEmpty)
					{
						delta = _pendingRequests.CalculateTimerTick(60000);
					}
					_timeoutTimer.Interval = delta < 100 ? 100 : delta;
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
		#endregion

		#region Disposing
		/// <summary>
		///     interrupts all waiting clients and frees all connections / ressources
		/// </summary>
		public void Dispose()
		{
			try
			{
				// we don't want to die while waiting for a connection to return - the dispose is very fast so this lock should not be of any harm
				lock (_disposeLock)
				{
					// Recorded before the flags are set, so refusals in SendRequest can tell a
					// recent dispose from an old one.
					_disposeTime = DateTime.Now;
					_isDisposing = true;
					_doConsume = false;

					if (_timeoutTimer != null)
					{
						_timeoutTimer.Stop();
						_timeoutTimer.Dispose();
					}

					_netLayer?.Dispose();
					// Runs after the network layer is gone, so answers cannot arrive while waiting
					// callers are being failed.
					SetResultForAllPendingRequests(ErrorCode.ERROR_NETWORK_OPERATION_ABORTED);
				}
			}
			catch (ThreadAbortException e)
			{
				Log.Debug("Dispose", $"{e.GetType().Name}: {e.Message}");
			}
			catch (Exception e)
			{
				Log.Info("Dispose", $"{e.GetType().Name}: {e.Message}");
			}
		}
		#endregion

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

		#region Private methods
		private byte[] EncryptBytes(byte[] data)
		{
			return SendTransformation?.Invoke(data);
		}

		private byte[] DecryptBytes(byte[] data)
		{
			return ReceiveTransformation?.Invoke(data);
		}

		/// <summary>
		/// Rejects a negative size. An empty buffer is accepted only for a zero size; otherwise the
		/// header size plus the parameter size must fit in the buffer.
		/// </summary>
		private bool HasValidParameterSize(byte[] receivedBytes, SrpcMessageHeader header)
		{
			if (header.SizeOfParameters < 0)
			{
				return false;
			}
			if (receivedBytes == null || receivedBytes.Length == 0)
			{
				return header.SizeOfParameters == 0;
			}
			var offset = _messageHeaderParser.GetHeaderSize(header);
			return offset >= 0 && offset <= receivedBytes.Length && header.SizeOfParameters <= receivedBytes.Length - offset;
		}

		#endregion

		#region Internal Methods
		/// <summary>
		/// Creates the message header for the given request response handler with the given data length
		/// </summary>
		internal SrpcMessageHeader BuildMessageHeader(SrpcRequestResponseHandler requestResponseHandler, int lengthOfData)
		{
			//Save messageID + buildTime + some other information to object for validity checking of possible response
			var requestIdentifier = _messageHeaderParser.CreateRequestIdentifier(requestResponseHandler.Request.Name);
			// Each request gets a new GUID as its message ID, which is the key used to match the
			// answer.
			var messageHeader = new SrpcMessageHeader(SrpcType.REQUEST, Guid.NewGuid(), 0, requestIdentifier, lengthOfData) {Type = (byte)SrpcType.REQUEST};

			if (requestResponseHandler.SendToken)
			{
				// A token given with the request wins over ProvideToken. An empty token is left
				// off.
				var sendToken = requestResponseHandler.Token ?? ProvideToken?.Invoke();
				if (sendToken != null && sendToken.Length > 0)
				{
					messageHeader.Token = sendToken;
				}
			}

			return messageHeader;
		}
		#endregion
	}
}
