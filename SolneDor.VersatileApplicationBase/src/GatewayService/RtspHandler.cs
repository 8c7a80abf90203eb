/*
 * Serves one accepted connection from a client or CM. The first chunk read is parsed for a session
 * parameter that picks the mode: webclient live, webclient archive, client to transcoding channel,
 * or mobile camera. The proxy then validates that session. In the two RTSP modes, an upstream
 * socket is opened to the channel's stream source or to the camera host. Run forwards client bytes
 * upstream while an RtspBackTunnel thread carries replies back. In the webclient modes nothing is
 * opened upstream: frames arrive through a JPEG handler's NewFrameEvent and go to the client as
 * Base64 text. Setting Shutdown ends the loop, and Run then closes the sockets and releases the
 * resources of the mode.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SolneDor.BusinessLogic;
using SolneDor.DataAccess;
using System.Drawing.Imaging;
using System.IO;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Media;
using System.Linq;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SolneDor.GatewayService {
	public class RtspHandler {
		private ILogger _log = LoggerFactory.GetLogger(typeof (RtspHandler));

		private Socket _fromMobileClientOrCmSocket;
		private string _clientOrCmip;
		private Socket _toStEorMobileClientSocket;
		private RtspBackTunnel _rtspBackTunnel;
		/// <summary>
		/// True until the first non-empty read. That chunk is both parsed for the session and, in
		/// the RTSP modes, forwarded upstream in the same pass.
		/// </summary>
		private bool _firstRun = true;
		private string _videoSessionID = String.Empty;
		private string _sessionID = String.Empty;
		/// <summary>
		/// Set only when the proxy accepts the video session. The per-mode release at the end of
		/// Run is skipped while this is false.
		/// </summary>
		private bool _valid;
		/// <summary>
		/// Set by a videosession or staticentityid parameter, and cleared by videoprovided. If no
		/// webclient key is present either, the mobile camera path is taken.
		/// </summary>
		private bool _clientToSte;
		private bool _nodejsConnection;
		private bool _nodejsArchiveConnection;
		private RtspProxy _proxy;
		/// <summary>
		/// Counts consecutive empty or failed reads. Receive timeouts skip it because they continue
		/// before the count.
		/// </summary>
		private int _timeOutCounter;
		/// <summary>
		/// Stays 0 unless the proxy returns a numeric ID for the session. It is compared with
		/// SourceID in the entity event handler.
		/// </summary>
		private long _entityIDofTranscodingGatewayChannel;
		private MobileCamInfo _mobileCamInfo;
		private TransCodingGatewayChannelSolneDorEntity _transChannel;
		/// <summary>
		/// If true connection will be closed by <see cref="Run"/>
		/// </summary>
		public bool Shutdown;
		private int _buffersize;
		/// <summary>
		/// Serializes OnNewFrame calls, which run on the thread that raises NewFrameEvent rather
		/// than on Run's thread.
		/// </summary>
		private object _internalImageLock = new object();
		private LiveJPEGObject _liveJpeg;
		private ArchiveJPEGObject _archiveJpeg;
		/// <summary>
		/// Uses to send image data to the client.
		/// </summary>
		private string _endCharactersOfFramesForWebclient = @"$S33T3C$";

		/// <summary>
		/// Encodes each frame as Base64, adds the delimiter and sends it to the client. A null or
		/// empty frame sends nothing, and a failed send sets Shutdown so Run ends. While not
		/// shutting down, every frame restarts the handler's Timer with a 10000 interval, so the
		/// timer only elapses after a gap that long between frames.
		/// </summary>
		private void OnNewFrame(Byte[] frame)
		{
			lock (_internalImageLock)
			{
				var analysisFrameBase64 = string.Empty;
				if (frame != null)
				{
					analysisFrameBase64 = Convert.ToBase64String(frame);
				}
				// Reads the field once so that the check and the Send use the same socket, even if
				// Run nulls the field at the same moment.
				var clientSocket = _fromMobileClientOrCmSocket;
				if (clientSocket != null && clientSocket.Connected && !string.IsNullOrWhiteSpace(analysisFrameBase64))
				{
					try
					{
						clientSocket.Send(Encoding.UTF8.GetBytes(analysisFrameBase64 + _endCharactersOfFramesForWebclient));
					}
					catch (Exception ex)
					{
						_log.Error("OnNewFrame", "Exception occured: " + ex.Message);
						Shutdown = true;
					}
				}

				if(_liveJpeg != null) {
					if(!Shutdown) {
						_liveJpeg.Timer.Stop();
						_liveJpeg.Timer.Interval = 10000;
						_liveJpeg.Timer.Start();
					}
				}

				if(_archiveJpeg != null) {
					if(!Shutdown) {
						_archiveJpeg.Timer.Stop();
						_archiveJpeg.Timer.Interval = 10000;
						_archiveJpeg.Timer.Start();
					}
				}
			}
		}

		/// <summary>
		/// The 10-second receive timeout makes Receive in Run give back control at least that
		/// often, so a Shutdown set by another thread is noticed.
		/// </summary>
		public RtspHandler(Socket fromClientOrCmSocket, RtspProxy proxy) {
			_proxy = proxy;
			_fromMobileClientOrCmSocket = fromClientOrCmSocket;
			// The remote endpoint text is used only in log messages and the tunnel thread's name.
			_clientOrCmip = _fromMobileClientOrCmSocket.RemoteEndPoint.ToString();
			_buffersize = _fromMobileClientOrCmSocket.ReceiveBufferSize;
			_fromMobileClientOrCmSocket.SendBufferSize = 1024 * 1024;
			_fromMobileClientOrCmSocket.ReceiveTimeout = 10000;
			_fromMobileClientOrCmSocket.SendTimeout = 10000;
		}

		public void Run() {
			_log.Info("run", "RTSP handler thread started.");
			byte[] result = new byte[_buffersize];
			while(!Shutdown) {
				int bytesRead = -1;
				try {
					if(Shutdown || _fromMobileClientOrCmSocket == null) {
						Shutdown = true;
						break;
					}
					if(_fromMobileClientOrCmSocket != null && _fromMobileClientOrCmSocket.Connected == false) {
						Shutdown = true;
						break;
					}
					// After the first request, the loop also ends when the mode's partner is gone.
					// In RTSP modes that is a disconnected upstream socket; in webclient modes it
					// is a JPEG handler that has shut down.
					if(_firstRun == false) {
						if(!_nodejsConnection) {
							if (_toStEorMobileClientSocket != null && _toStEorMobileClientSocket.Connected == false) {
								Shutdown = true;
								break;
							}
						} else if (_nodejsArchiveConnection) {
							if (_archiveJpeg != null && _archiveJpeg.Shutdown) {
								Shutdown = true;
								break;
							}
						} else {
							if (_liveJpeg != null && _liveJpeg.Shutdown) {
								Shutdown = true;
								break;
							}
						}
					}
					if(_fromMobileClientOrCmSocket != null)
						bytesRead = _fromMobileClientOrCmSocket.Receive(result);
				}
				catch (Exception ex) {
					var e = ex as SocketException;
					// Timeouts retry at once and are not added to _timeOutCounter.
					if(e != null && e.SocketErrorCode == SocketError.TimedOut) {
						continue;
					}
					// Other errors close the socket only when Shutdown is already set. Otherwise
					// bytesRead stays -1 and the pass counts as idle below.
					if(Shutdown) {
						try {
							_fromMobileClientOrCmSocket.Shutdown(SocketShutdown.Both);
							_fromMobileClientOrCmSocket.Close();

						}
						catch (Exception exception) {
							_log.Error("run", "Exception occured: " + exception.Message);
						}

						break;
					}
				}

				// 6000 consecutive idle passes end the connection, each with a 10 ms sleep. A
				// zero-byte read, which Receive returns once the peer has closed, also takes this
				// path.
				if(bytesRead <= 0) {
					if(_timeOutCounter > 6000)
						Shutdown = true; //No communication for more than 10 minute
					Thread.Sleep(10);
					_timeOutCounter++;
				}
				else {
					_timeOutCounter = 0;
					if(_firstRun) {
						_firstRun = false;
						try {
							// Only the bytesRead prefix is parsed, because the rest of the buffer
							// holds nothing from this request.
							byte[] buffer = new byte[bytesRead];
							Array.Copy(result, buffer, bytesRead);
							ParseInitialRequest(buffer);
						}
						catch (Exception ex) {
							// Any parse failure ends the connection, for example a matched key
							// with no value after '=' or a non-numeric static entity ID.
							_log.Error("run", "Exception occured: " + ex.Message);
							Shutdown = true;
							break;
						}

						// Validation and handler lookup are separate calls. A valid session can
						// still have no handler, and then no frames are sent.
						if (_nodejsConnection && !_nodejsArchiveConnection) {
							if (!string.IsNullOrEmpty(_proxy.VideoSessionIDForWebclientIsValid(_videoSessionID))) {
								_valid = true;
							}
							var handler = _proxy.ImageHandlerForWebclientUniqueID(_videoSessionID);
							if (handler != null) {
								_liveJpeg = handler;
								handler.NewFrameEvent += OnNewFrame;
							}
						} else if (_nodejsArchiveConnection) {
							if (!string.IsNullOrEmpty(_proxy.VideoSessionIDForWebclientIsValid(_videoSessionID))) {
								_valid = true;
							}
							var handler = _proxy.ImageHandlerForWebclientArchiveUniqueID(_videoSessionID);
							if (handler != null) {
								_archiveJpeg = handler;
								handler.NewFrameEvent += OnNewFrame;
							}
						}
						else if(_clientToSte) {
							// The proxy answers with the channel's entity ID as a string; an empty
							// answer means the session is invalid.
							string tmpID = _proxy.VideoSessionIDIsValid(_videoSessionID);
							if(!String.IsNullOrEmpty(tmpID)) {
								_entityIDofTranscodingGatewayChannel = Convert.ToInt64(tmpID);
								_valid = true;
							}
							if(_entityIDofTranscodingGatewayChannel > 0) {
								// The channel is read from the first installation. The handler
								// subscribes to entity events only if the entity loads and has the
								// channel type.
								var entityResult = InstallationManager.GetInstance().GetInstallation(InstallationManager.GetInstance().GetInstallationIDs()[0]).EntityAgent.GetHeavyweightEntityByID<TransCodingGatewayChannelSolneDorEntity>(_entityIDofTranscodingGatewayChannel);
								if(entityResult != null && entityResult.Result == Error.OK && InstallationManager.GetInstance().GetInstallation(InstallationManager.GetInstance().GetInstallationIDs()[0]).IsEqualOrSubtypeOf(EntityType.TRANS_CODING_GATEWAY_CHANNEL, entityResult.ReturnValue.Type)) {
									_transChannel = entityResult.ReturnValue;
									if(_transChannel != null)
										InstallationManager.GetInstance().HeavyweightEventReceived += RTSPHandler_HeavyweightEventReceived;
								}
							}
						}
						else if(_proxy.MobileCamVideoSessionIDIsValid(_videoSessionID) != null)
							_valid = true;

						// The socket field is set to null here, so the closing code after the loop
						// skips it. Because _valid is false, no per-mode release runs either.
						if(!_valid) {
							_log.Info("run", "Provided video session ID for RTSP isn't valid, stopping this connection.");
							Shutdown = true;
							try {
								_fromMobileClientOrCmSocket.Disconnect(true);
								_fromMobileClientOrCmSocket.Close();
								_fromMobileClientOrCmSocket = null;
							}
							catch (Exception ex) {
								_log.Error("run", "Exception occured: " + ex.Message);
							}
							break;
						}

						// The resolved session ID is what IsHandlerForSessionID compares against.
						if (_nodejsConnection) {
							_sessionID = _proxy.GetSessionIDFromVideoSessionForWebclient(_videoSessionID);
						} else if (_clientToSte)
							_sessionID = _proxy.GetSessionIDFromVideoSession(_videoSessionID);
						else {
							_mobileCamInfo = _proxy.GetMobileCamInfoFromMobileCamVideoSession(_videoSessionID);
							_sessionID = _mobileCamInfo.SessionID;
						}

						// The upstream connection is made only once, and only for the RTSP modes.
						if (!_nodejsConnection && _toStEorMobileClientSocket == null) {
							try {
								if(_clientToSte) {
										int timeOutCounter = 0;
										// Polls the channel once a second until its state reaches
										// TGC_STATE_RTSP_WAITING. It gives up when the counter
										// passes 60, after 61 sleeps of about a second each, or
										// when Shutdown is set.
										while(_transChannel.TranscodingState < (long) TgcState.TGC_STATE_RTSP_WAITING && !Shutdown) {
											if(timeOutCounter > 60) {
												Shutdown = true;
												break;
											}

											Thread.Sleep(1000);
											var entityResult = InstallationManager.GetInstance().GetInstallation(InstallationManager.GetInstance().GetInstallationIDs()[0]).EntityAgent.GetHeavyweightEntityByID<TransCodingGatewayChannelSolneDorEntity>(_entityIDofTranscodingGatewayChannel);
											if(entityResult != null && entityResult.Result == Error.OK && InstallationManager.GetInstance().GetInstallation(InstallationManager.GetInstance().GetInstallationIDs()[0]).IsEqualOrSubtypeOf(EntityType.TRANS_CODING_GATEWAY_CHANNEL, entityResult.ReturnValue.Type)) {
												_transChannel = entityResult.ReturnValue;
											}
											timeOutCounter++;
										}
										// This break leaves Run's main loop, not the polling loop,
										// so the cleanup after the loop runs.
										if(Shutdown)
											break;
										// The channel is marked as RTSP started and saved before
										// the stream source is contacted.
										_transChannel.TranscodingState = (long) TgcState.TGC_STATE_RTSP_START;
									InstallationManager.GetInstance().GetInstallation(InstallationManager.GetInstance().GetInstallationIDs()[0]).EntityAgent.SetEntity(_transChannel);

									if(_toStEorMobileClientSocket == null) {
										_toStEorMobileClientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
										_toStEorMobileClientSocket.SendTimeout = 10000;
										_toStEorMobileClientSocket.ReceiveTimeout = 10000;
										// IPAddress.Parse takes only a literal address. A Parse or
										// Connect failure is logged by the catch below and leaves
										// an unconnected socket. The Connected check on the next
										// pass then turns that into Shutdown.
										_toStEorMobileClientSocket.Connect(new IPEndPoint(IPAddress.Parse(_transChannel.TranscodingStreamSourceIP), (int) _transChannel.TranscodingStreamSourcePort));
										// The client socket is the tunnel's destination and the
										// upstream socket its source, so replies flow back to the
										// client.
										_rtspBackTunnel = new RtspBackTunnel(_fromMobileClientOrCmSocket, _toStEorMobileClientSocket);
										_log.Info("run", "Provided video session ID for RTSP is valid, forwarding to TranscodingEngine.");
										var backTunnelThread = new Thread(_rtspBackTunnel.Run) { Name = "RTSP connection to client " + _clientOrCmip, IsBackground = true };
										backTunnelThread.Start();
									}
								} else {
									if(_toStEorMobileClientSocket == null) {
										_toStEorMobileClientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
										_toStEorMobileClientSocket.SendTimeout = 10000;
										_toStEorMobileClientSocket.ReceiveTimeout = 10000;
										// Host is either an address alone, which uses port 554, or
										// "address:port". For example, "A:8554" yields url "A" and
										// port 8554.
										if(_mobileCamInfo != null) {
											string url = _mobileCamInfo.Host ?? String.Empty;
											int port = 554;
											if(url.Contains(":")) {
												var block = _mobileCamInfo.Host.Split(':');
												url = block[0];
												if(block.Length > 1)
													port = Convert.ToInt32(block[1]);
											}
											_toStEorMobileClientSocket.Connect(new IPEndPoint(IPAddress.Parse(url), port));
											_rtspBackTunnel = new RtspBackTunnel(_fromMobileClientOrCmSocket, _toStEorMobileClientSocket);
											_log.Info("run", "Forwarding CM to MobileClient.");
											var backTunnelThread = new Thread(_rtspBackTunnel.Run) { Name = "RTSP connection to client " + url, IsBackground = true };
											backTunnelThread.Start();
										}
										else
											Shutdown = true;
									}

								}

							}
							catch (Exception ex) {
								_log.Error("run", "Exception occured: " + ex.Message);
							}
						}
					}
				    // Every received chunk goes upstream, including the first request. In
				    // webclient modes there is no upstream socket, so client input is read and
				    // dropped.
				    if (_toStEorMobileClientSocket != null)
				    {
				        try
				        {
				            _toStEorMobileClientSocket.Send(result, 0, bytesRead, SocketFlags.None);
				        }
				        catch (Exception ex)
				        {
				            _log.Error("Run", " Exception occured: " + ex.Message);
				        }
				    }
				}
			}

			if(Shutdown) {
				_log.Info("run", "RTSP connection to " + _clientOrCmip + " closed.");
				if(_fromMobileClientOrCmSocket != null) {
					try {
						// Close with a timeout lets queued data be sent for up to one second
						// before the socket is released.
						_fromMobileClientOrCmSocket.Close(1000);
					}
					catch (Exception ex) {
						_log.Error("Run", " Exception occured: " + ex.Message);
					}
				}
				if(_toStEorMobileClientSocket != null) {
					try {
						_toStEorMobileClientSocket.Close(1000);
					}
					catch (Exception ex) {
						_log.Error("Run", " Exception occured: " + ex.Message);
					}
				}
				try {
					if(_valid) {
						if (_nodejsConnection) {
							if (_liveJpeg != null) {
								// Flags the JPEG handler to shut down.
								_liveJpeg.Shutdown = true;
							}
							if (_archiveJpeg != null) {
								_archiveJpeg.Shutdown = true;
							}
							
						} else if(_clientToSte) {
							if(_transChannel != null)
								// Unsubscribe to event that changes status of the transcoding
								InstallationManager.GetInstance().HeavyweightEventReceived -= RTSPHandler_HeavyweightEventReceived;
						}
						else {
							if(_mobileCamInfo != null) {
								// Finds the first dummy video source whose MobileCamUID matches
								// this device and which is enabled with all its parents. Its entry
								// in the status entity loaded below is then set to false.
								var entityResult = InstallationManager.GetInstance().GetInstallation(InstallationManager.GetInstance().GetInstallationIDs()[0]).EntityAgent.GetHeavyweightEntitiesByType<VideoSourceEntity>(EntityType.DUMMY_VIDEO_SOURCE_ENTITY_TYPE);
								VideoSourceEntity videoSource = null;
								if(entityResult.Result == Error.OK && entityResult.ReturnValue != null && entityResult.ReturnValue.Count > 0) {
									foreach (var item in entityResult.ReturnValue) {
										if (item.MobileCamUID.Equals(_mobileCamInfo.UniqueDeviceID) && InstallationManager.IsEntityAndAllParentsEnabledAndWithoutError(InstallationManager.GetInstance().GetInstallationIDs()[0], item.ID)) {
											videoSource = item;
											break;
										}
									}
								}
								if(videoSource != null) {
									var mobileCamState = InstallationManager.GetInstance().GetInstallation(InstallationManager.GetInstance().GetInstallationIDs()[0]).EntityAgent.GetHeavyweightEntityByID<MobileCamStatusEntity>(1060); // hardcoded MobileState
									if(mobileCamState != null && mobileCamState.Result == Error.OK) {
										var mobileCamStatus = mobileCamState.ReturnValue;
										if(mobileCamStatus != null) {
											mobileCamStatus.SetStatus(false, videoSource.ID);
											InstallationManager.GetInstance().GetInstallation(InstallationManager.GetInstance().GetInstallationIDs()[0]).EntityAgent.SetEntity(mobileCamStatus);
										}
									}
								}
							}
						}
					}
				}
				catch (Exception ex) {
					_log.Error("Run", " Exception occured: " + ex.Message);
				}
				try {
					// The tunnel is stopped last. Its loop exits after its current receive
					// returns.
					if(_rtspBackTunnel != null)
						_rtspBackTunnel.Stop();
				}
				catch (Exception ex) {
					_log.Error("run", "Exception occured: " + ex.Message);
				}
			}
		}

		private void ParseInitialRequest(byte[] result) {
			string element = new UTF8Encoding().GetString(result);
			element = element.TrimEnd('\0');
			try {
				string[] blocks = element.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
				if(blocks.Length > 0)
					_log.Info("ParseInitialRequest", "Client sent following RTSP command: " + blocks[0]);
			}
			catch (Exception ex) {
				_log.Error("Run", " Exception occured: " + ex.Message);
			}
			string requestID = element.Substring(element.IndexOf('?') + 1);
			int index_endUrl = requestID.IndexOf(" ", StringComparison.Ordinal);
			if (index_endUrl > 0)
				requestID = requestID.Substring(0, index_endUrl);

			requestID = requestID.Replace("&uml;", "&");
			requestID = requestID.Replace("&amp;", "&");
			foreach (string parameter in requestID.Split('?')) {
				string[] parBlocks = parameter.Split('=');
				// Keys match case-insensitively as substrings, in this order. When several keys
				// match, the last parameter's session ID wins, while the mode flags set along the
				// way stay set.
				if(parBlocks[0].ToLower().Contains("videosession")) {
					_videoSessionID = parBlocks[1];
					_clientToSte = true;
				}
				else if(parBlocks[0].ToLower().Contains("videoprovided")) {
					_videoSessionID = parBlocks[1];
					_clientToSte = false;
				}
				else if(parBlocks[0].ToLower().Contains("nodesession")) {
					_videoSessionID = parBlocks[1];
					_nodejsConnection = true;
				} else if (parBlocks[0].ToLower().Contains("nodearchivesession")) {
					_videoSessionID = parBlocks[1];
					_nodejsConnection = true;
					_nodejsArchiveConnection = true;
				} else if (parBlocks[0].ToLower().Contains("staticentityid")) {
					// Asks the proxy to create a new live RTSP session for the given entity ID,
					// then treats it like a videosession request.
					var newLiveRequest = long.Parse(parBlocks[1]);
					var newLive = _proxy.Create_Live_RTSP(newLiveRequest, "original", -1, -1, -1);
					_videoSessionID = newLive.VideoSessionID;
					_clientToSte = true;
				}
					
			}
		}

		/// <summary>
		/// Forward dewarping commands like pan, tilit, zoom.
		/// </summary>
		/// <param name="panSpeed">valid rage are -1.0f to 1.f</param>
		/// <param name="tiltSpeed">valid rage are -1.0f to 1.f</param>
		/// <param name="zoomSpeed">valid rage are -1.0f to 1.f</param>
		public void SendDewarpingCommands(float panSpeed, float tiltSpeed, float zoomSpeed) {
			// Sent straight to the upstream socket, separately from the forwarded client bytes.
			// Nothing is sent before the upstream connection exists or once Shutdown is set.
			if(_toStEorMobileClientSocket != null && Shutdown == false) {
				try {
					// The invariant culture keeps '.' as the decimal separator, so 0.5 is always
					// written as "pan: 0.5".
					var request = "SET_PARAMETER RTSP/1.0\r\n" + "Content-type: text/parameters\r\n" + "dewarping\r\n" + "pan: " + panSpeed.ToString(CultureInfo.InvariantCulture) + "\r\n" + "tilt: " + tiltSpeed.ToString(CultureInfo.InvariantCulture) + "\r\n" + "zoom: " + zoomSpeed.ToString(CultureInfo.InvariantCulture) + "\r\n" + "\r\n";
					var requestBytes = Encoding.ASCII.GetBytes(request);
					_toStEorMobileClientSocket.Send(requestBytes);
				}
				catch (Exception ex) {
					_log.Error("SendDewarpingCommands", " Exception occured: " + ex.Message);
				}
			}
		}

		/// <summary>
		/// Show Analytics metadata overlays.
		/// </summary>
		/// <param name="showObjects"></param>
		/// <param name="showClassifications"></param>
		/// <param name="showRules"></param>
		/// <param name="showPaths"></param>
		public void SendMetaDataParameters(bool showObjects, bool showClassifications, bool showRules, bool showPaths) {
			if(_toStEorMobileClientSocket != null && Shutdown == false) {
				try {
					// Concatenating a bool writes "True" or "False".
					var request = "SET_PARAMETER RTSP/1.0\r\n" + "Content-type: text/parameters\r\n" + "metadata\r\n" + "showObjects: " + showObjects + "\r\n" + "showClassifications: " + showClassifications + "\r\n" + "showRules: " + showRules + "\r\n" + "showPaths: " + showPaths + "\r\n" + "\r\n";
					var requestBytes = Encoding.ASCII.GetBytes(request);
					_toStEorMobileClientSocket.Send(requestBytes);
				} catch (Exception ex) {
					_log.Error("SendDewarpingCommands", " Exception occured: " + ex.Message);
				}
			}
		}

		#region Events
		/// <summary>
		/// Event raised if data to of entities changed.
		/// </summary>
		/// <param name="args"></param>
		private void RTSPHandler_HeavyweightEventReceived(HeavyweightEvent args) {
			// Change current status
			if(args.SourceID == _entityIDofTranscodingGatewayChannel) {
				// Reloads the channel on any event from it. A state beyond TGC_STATE_RUNNING, such
				// as shutting down or lost connection, or a disabled channel, ends the connection.
				var entityResult = InstallationManager.GetInstance().GetInstallation(InstallationManager.GetInstance().GetInstallationIDs()[0]).EntityAgent.GetHeavyweightEntityByID<TransCodingGatewayChannelSolneDorEntity>(_entityIDofTranscodingGatewayChannel);
				if(entityResult != null && entityResult.Result == Error.OK && InstallationManager.GetInstance().GetInstallation(InstallationManager.GetInstance().GetInstallationIDs()[0]).IsEqualOrSubtypeOf(EntityType.TRANS_CODING_GATEWAY_CHANNEL, entityResult.ReturnValue.Type)) {
					_transChannel = entityResult.ReturnValue;
					if(_transChannel.TranscodingState > (long) TgcState.TGC_STATE_RUNNING || !_transChannel.ChannelEnabled)
						Shutdown = true;
				}
			}
		}
		#endregion

		#region Shutdown and Checks
		/// <summary>
		/// Unlike Stop, this also stops the back tunnel at once instead of waiting for Run's
		/// cleanup to do it.
		/// </summary>
		public void ShutdownRequest() {
			Shutdown = true;
			if (_rtspBackTunnel != null)
				_rtspBackTunnel.Stop();
		}

		public void Stop() {
			Shutdown = true;
		}

		/// <summary>
		/// Both session fields are empty until the first request is parsed, so an empty argument
		/// matches a new handler.
		/// </summary>
		public bool IsHandlerForSessionID(string sessionID) {
			return _sessionID.Equals(sessionID);
		}

		public bool IsHandlerForVideoSessionID(string videoSessionID) {
			return _videoSessionID.Equals(videoSessionID);
		}

		public bool IsHandlerForUniqueID(string uniqueID) {
			return _mobileCamInfo != null && _mobileCamInfo.UniqueDeviceID.Equals(uniqueID);
		}

		/// <summary>
		/// Only the transcoding channel mode sets _transChannel, so other modes always return
		/// false.
		/// </summary>
		public bool IsHandlerForVideoSourceID(long id) {
			if(_transChannel != null && _transChannel.CameraID == id) {
				return true;
			}
			return false;
		}


		#endregion

		/// <summary>
		/// The values are ordered by lifecycle because Run and the event handler compare them with
		/// &lt; and &gt;.
		/// </summary>
		private enum TgcState : long {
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
	}
}
