/*
 * Runs one transcoding-gateway channel. When its channel entity is enabled and reaches transcoding
 * state 1, it reserves a free RTSP port in the gateway's range, builds a camera grid object and a
 * TranscodingStream on that port, and starts live play or archive playback. A second path,
 * InitTranscodingChannelInternal followed by TransCodeFrames, pushes supplied frames through a
 * render facade and collects its JPEG output through OnNewTranscodedFrame into a shared list. A
 * watchdog timer armed by InitCam4Service releases the channel when startup or transcoding stalls.
 * ReleaseChannel and Dispose both save the entity as disabled with allocator -1.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.Camera;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.JwtToken;
using SolneDor.DataAccess;
using SolneDor.DataAccess.Cameras;
using SolneDor.DataAccess.Srpc.Requests;
using SolneDor.Media;
using SolneDor.Media.GridObjects;

namespace SolneDor.VersatileApplicationBase.Transcoding
{
	public class ExtensionDeviceTransgate : ExtensionDevice, IRefreshToken
	{
		/// <summary>
		/// Milliseconds to wait for the media agent to connect in fast archive mode, polled every
		/// 300 ms: the check first exceeds this limit at 34 polls, when the counter reaches 10200.
		/// </summary>
		private const int MAXIMUM_FRAME_WAIT_TIME = 10000;
		/// <summary>
		/// Milliseconds TransCodeFrames waits for its last frame, polled every 10 ms, so it gives
		/// up once the counter reaches 2010.
		/// </summary>
		private const int TRANSCODING_TIMEOUT = 2000;

		private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(ExtensionDeviceTransgate));
		/// <summary>
		/// Typed view of DeviceConfig, or null when the config is of another type.
		/// </summary>
		internal TransCodingGatewayChannelSolneDorEntity TranscodingGatewayChannel => DeviceConfig as TransCodingGatewayChannelSolneDorEntity;

		/// <summary>
		/// Watchdog timer that drives TriggerReset2; it is created in InitCam4Service and disposed
		/// in Dispose.
		/// </summary>
		private Timer _myResetTimer2;

		/// <summary>
		/// Read by InitTranscodingChannelInternal and OnNewTranscodedFrame but never assigned in
		/// this class, so it must be set before either of them runs.
		/// </summary>
		internal SetTranscodingStreamParameterReq TranscodingParameters;
		/// <summary>
		/// Transcoding state seen at the previous watchdog tick, with -1 meaning none.
		/// EntityChanged resets it so the next tick is never counted as unchanged.
		/// </summary>
		private long _lastState = -1;
		/// <summary>
		/// Last transcoding state EntityChanged acted on, so the stream starts only when the state
		/// moves to 1, not on every change while it stays at 1.
		/// </summary>
		private long _lastTranscodingState = -1;
		/// <summary>
		/// Starts at DateTime.MinValue. The watchdog compares it against a 60 s limit.
		/// </summary>
		private DateTime _lastTranscodedFrameTime;

		private readonly object _lockObject = new object();
		private readonly object _transcodingRenderFacadeLock = new object();
		private TranscodingStream _transcodingStream;
		private RenderFacadeImpl _transcodingRenderFacade;
		/// <summary>
		/// Latest frame from the render facade. TransCodeFrames clears it and polls it until the
		/// expected timestamp arrives.
		/// </summary>
		private MediaFrame _tempFrame;
		/// <summary>
		/// Filled by OnNewTranscodedFrame. TransCodeFrames clears it and hands out this same
		/// instance, so a returned list changes on the next call.
		/// </summary>
		private readonly List<TranscodingContentFrame> _transcodedFrames = new List<TranscodingContentFrame>();
		private IToken _token;
		private readonly ITokenAgent _tokenAgent;

		public IToken Token
		{
			get => _token;
			// Registers the new token for refresh before storing it, so assigning through this
			// property always re-registers.
			set
			{
				_tokenAgent.RegisterForTokenRefresh(value, this);
				_token = value;
			}
		}

		protected override long ImageCounter
		{
			// Counts come from the active transcoding stream, or 0 without one. Writes are
			// ignored.
			get => _transcodingStream?.ImageCounter ?? 0;
			set {}
		}

		public ExtensionDeviceTransgate(IEntityAgent agent, ITokenAgent tokenAgent, long id) : base(agent, id, true)
		{
			_tokenAgent = tokenAgent;
			_lastTranscodedFrameTime = DateTime.MinValue;
		}

		/// <summary>
		/// Only arms the watchdog and ignores originalFormat. The stream itself is started later by
		/// EntityChanged.
		/// </summary>
		public override void InitCam4Service(bool originalFormat = false)
		{
			_myResetTimer2 = new Timer(TriggerReset2);
			// first startupcheck at 20 sec, interval at 15 sec
			_myResetTimer2.Change(20000, 15000);
		}

		/// <summary>
		/// A logout whose source ID equals the media agent's user ID forces a restart. When the
		/// grid object is not an IAudioGridObject the ID is null and the base class decides.
		/// </summary>
		internal override bool RestartRequired(HeavyweightEvent evt)
		{
			if (evt.Type == EventType.LogoutUser)
			{
				var sourceId = evt.SourceID;
				var userId = (CameraGridObject as IAudioGridObject)?.MediaAgent?.UserInformationProvider.GetUserInformation().UserId;
				if (sourceId == userId)
					return true;
			}
			return base.RestartRequired(evt);
		}

		/// <summary>
		/// Under _lockObject, an enabled channel whose state changes to 1 starts streaming, and a
		/// disabled channel with allocator -1 is released. For the state sequence 0, 1, 1 the
		/// stream starts once. A disabled device is disposed after the lock is left.
		/// </summary>
		internal override void EntityChanged()
		{
			base.EntityChanged();
			_lastState = -1;
			lock (_lockObject)
			{
				var conf = DeviceConfig as TransCodingGatewayChannelSolneDorEntity;
				if (conf != null)
				{
					if (conf.ChannelEnabled)
					{
						if ((conf.TranscodingState == 1) && (conf.TranscodingState != _lastTranscodingState))
							InternalInitCam4Service();
					}
					else if (conf.AllocatorID == -1)
					{
						ReleaseChannel();
					}
					_lastTranscodingState = conf.TranscodingState;
				}
			}

			if (!(DeviceConfig.Enabled))
			{
				Dispose();
			}
		}

		/// <summary>
		/// Any exception from the lookup becomes MethodFailedMedia. On success the entity is stored
		/// both as Entity and as DeviceConfig, and the casts throw if it is of another type. A
		/// server error is only logged, and its code is returned.
		/// </summary>
		protected override Error LoadEntity()
		{
			MethodResult<HeavyweightEntity> entityResult;
			try
			{                   // Note: Event Maintainance Mode -> GetHeavyweightEntityByID() could throw Exception!
				entityResult = EntityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(Id, VmsTimeout.Default);
			}
			catch (Exception e)
			{
				Log.Error("LoadEntity", e.ToString());
				return new Error(ErrorCode.MethodFailedMedia);
			}
			if (entityResult.Result == Error.OK)
			{
				Entity = (SolneDor.BusinessLogic.HeavyweightEntities.DeviceEntity)entityResult.ReturnValue;
				Log.Info("LoadEntity", TimeConversion.DateTimeToStringWithMillisec(DateTime.Now) + "  Loaded " + Entity.Name);

				DeviceConfig = (AnalyticsDevice)Entity;
				DeviceLog.DeviceName = DeviceConfig.Name;
			}
			else
			{
				Log.Error("LoadEntity", $"Server returned error for {Id.FormatAsIDWithOriginalValue()}: {entityResult.Result}");
			}
			return entityResult.Result;
		}

		/// <summary>
		/// Reloads the entity and discards the result.
		/// </summary>
		public void EntityStatusChanged()
		{
			LoadEntity();
		}

		internal override string GetDeviceInformation()
		{
			try
			{
				// Only an enabled channel reports the base description. Otherwise the entity's
				// type and name are used, or placeholders when there is no entity, and any
				// exception yields "Error".
				if (DeviceConfig is TransCodingGatewayChannelSolneDorEntity cca && cca.ChannelEnabled)
				{
					return base.GetDeviceInformation();
				}

				return $"{((Entity == null) ? "[No device config]" : Entity.Type.ToString())} {((Entity == null) ? "[No device config]" : Entity.Name)}";
			}
			catch (Exception e)
			{
				DeviceLog.Info("GetDeviceInformation", $"Exception: {e}");
			}
			return "Error";
		}

		/// <summary>
		/// Virtual so a subclass can replace how the device definition is obtained.
		/// </summary>
		protected virtual DeviceDefinition GetDeviceDefinition(VideoSourceEntity videoSource)
		{
			return new DeviceDefinitionHelper().GetVideoServerDeviceDefinition(videoSource);
		}

		protected virtual MethodResult<VideoSourceEntity> GetCameraEntity(long id)
		{
			return EntityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(id, null);
		}

		/// <summary>
		/// Saves the channel as disabled and unallocated only if it is not already in that state.
		/// It then tears down the stream, grid object, render facade, timer and token registration
		/// before the base class disposes.
		/// </summary>
		public override void Dispose()
		{
			if (TranscodingGatewayChannel.ChannelEnabled || TranscodingGatewayChannel.AllocatorID != -1)
			{
				DeviceLog.Info($"Setting Channel Enabled to false (1) TranscodingGatewayChannelID: {TranscodingGatewayChannel.ID}");
				TranscodingGatewayChannel.ChannelEnabled = false;
				TranscodingGatewayChannel.TranscodingState = 0;
				_lastTranscodingState = TranscodingGatewayChannel.TranscodingState;
				TranscodingGatewayChannel.AllocatorID = -1;
				EntityAgent.SetEntity(TranscodingGatewayChannel);
			}
			ClearTranscodingStreamAndCameraGridObject();
			DisposeTranscodingRenderFacade();
			_myResetTimer2?.Dispose();
			_myResetTimer2 = null;
			_tokenAgent.DeregisterForTokenRefresh(_token, this);
			base.Dispose();
		}

	    /// <summary>
	    /// Drops any previous stream first. A missing camera does nothing. A lack of free ports, or
	    /// any exception, goes to TriggerReset, which releases the channel unless it is in the
	    /// TemporaryToken state.
	    /// </summary>
	    private void InternalInitCam4Service()
	    {
	        ClearTranscodingStreamAndCameraGridObject();
		    var camera = GetCameraEntity(DeviceConfig.CameraID).ReturnValue;
		
		    try
	        {
	            if (camera != null)
	            {
	                CameraID = camera.ID;


		            DeviceLog.Info($"[{typeof(ExtensionDeviceTransgate)}] TranscodingGatewayChannelID:{TranscodingGatewayChannel.ID}. " +
	                               $"Starting new Channel with Camera ID: {camera.ID} " +
	                               $"Streaming Mode: {TranscodingGatewayChannel.StreamingMode}");

					// StreamingMode 1 means live play; any other value means archive.
					RequestedStreamType = (TranscodingGatewayChannel.StreamingMode == 1) ? StreamMode.Play : StreamMode.Archive;

					var gateway = EntityAgent.LocateService(TranscodingGatewayChannel.REID).ReturnValue;
					var host = gateway.ServiceHost;
					var runtime = EntityAgent.GetHeavyweightEntityByID<RuntimeTranscondingGateway>(TranscodingGatewayChannel.REID, null).ReturnValue;
					// The returned listener has already been started, so the port stays held until
					// the stream takes it over.
					var freeTcplistener = FindNextRTSPPort(runtime, host);
	                if (freeTcplistener == null)
	                {
	                    DeviceLog.Error($"[{typeof(ExtensionDeviceTransgate)}] TranscodingGatewayChannelID:{TranscodingGatewayChannel.ID}. " +
	                                    "No free RTSP port to start this channel");
	                    TriggerReset();
	                    return;
	                }
					// Sets a process-wide configuration flag, not a per-channel one.
					ConfigurationManager.Conf.AnalyticsShowDataInAllTiles = true;

		            TranscodingGatewayChannel.Tcplistener = freeTcplistener;
		            // The port is the text after the last colon of the endpoint; for example an
		            // endpoint text ending in ":8554" gives 8554.
		            TranscodingGatewayChannel.TranscodingStreamSourcePort = long.Parse(freeTcplistener.LocalEndpoint.ToString().Substring(freeTcplistener.LocalEndpoint.ToString().LastIndexOf(":", StringComparison.Ordinal) + 1));
	                CameraGridObject = new SolneDor.Media.GridObjects.CameraGridObjectImpl(camera, RequestedStreamType, Token);

					// -1 keeps the camera's own classification.
					if (TranscodingGatewayChannel.VideoClassification != -1)
					{
						CameraGridObject.SetAlternativeVideoClassification(TranscodingGatewayChannel.VideoClassification);
					}

					TranscodingGatewayChannel.TranscodingStreamSourceIP = host;
					// ReleaseChannel is given to the stream as its release callback, and
					// UpdateUserToken as its token callback.
					_transcodingStream = new TranscodingStream(TranscodingGatewayChannel, CameraGridObject, ReleaseChannel, Token, UpdateUserToken);
					_transcodingStream.StartListen();
					CameraGridObject.TranscodingStream = _transcodingStream;

					// Without a token, initialization waits until the stream supplies one through
					// UpdateUserToken.
					if (Token != null)
						InitCameraGridObject();
				}
			}
			catch (Exception e)
			{
				DeviceLog.Error($"[{typeof(ExtensionDeviceTransgate)}] {e}");
				TriggerReset();
			}
		}

	    private void ClearTranscodingStreamAndCameraGridObject()
	    {
		    _transcodingStream?.StopListener();
		    _transcodingStream = null;
		    ClearCameraGridObject();
	    }

	    private void UpdateUserToken(IToken token)
	    {
		    Token = token;
		    InitCameraGridObject();
	    }

	    /// <summary>
	    /// Audio settings are applied before the init result is checked. On failure it only logs.
	    /// Mode 0 starts archive playback, 1 starts live play, and any other value starts nothing.
	    /// </summary>
	    private void InitCameraGridObject()
	    {
		    var result = CameraGridObject.Init(Token);
		    if (CameraGridObject.WithAudio)
		    {
			    _transcodingStream.AudiCodec = CameraGridObject.VideoSourceEntity.AudioCodec;
			    CameraGridObject.AudioPermanentOn = true;
			}

            if (result != Error.OK)
		    {
			    DeviceLog.Error($" TranscodingGatewayChannelID:{TranscodingGatewayChannel.ID} Error initialising Decoder4ServiceObject: {result}");
			    return;
		    }

			switch (TranscodingGatewayChannel.StreamingMode)
			{
				case 0L:
					InitCameraGridObjectForArchive();
					break;
				case 1L:
					CameraGridObject.Play();
					break;
			}
	    }

	    /// <summary>
	    /// Fast mode waits for the media agent to connect, then jumps to ArchiveTimestamp with
	    /// false as the second argument. Otherwise it starts at the alarm range when an alarm ID is
	    /// set and the range is found, and at ArchiveTimestamp when not, both with true.
	    /// </summary>
	    private void InitCameraGridObjectForArchive()
	    {
		    if (TranscodingGatewayChannel.FastAsPossible)
		    {
			    long timeout = 0;
			    DeviceLog.Info($" TranscodingGatewayChannelID:{TranscodingGatewayChannel.ID}. ExtensionDeviceTransgate: FastAsPossible:  Wait for camera start");

			    // This loop blocks the calling thread, for up to about 10 s.
			    while (!CameraGridObject.MediaAgent.Connected)
			    {
				    Thread.Sleep(300);
				    timeout += 300;

				    if (timeout > MAXIMUM_FRAME_WAIT_TIME)
				    {
					    DeviceLog.Error($" TranscodingGatewayChannelID:{TranscodingGatewayChannel.ID} ExtensionDeviceTransgate: TIMEOUT waiting for Camera initialization. Abort with Error to user. " +
					                    $"Current State:{CameraGridObject.MediaAgent.State} Connected:{CameraGridObject.MediaAgent.Connected}");
					    return;
				    }
			    }
			    var result = ArchiveGoTo(TranscodingGatewayChannel.ArchiveTimestamp, false);

			    if (result == ErrorCode.OK)
			    {
				    DeviceLog.Info($"[{typeof(ExtensionDeviceTransgate)}] TranscodingGatewayChannelID:{TranscodingGatewayChannel.ID}. " +
				                   $"Jumping to Archive Position at {TimeConversion.LongToDateTime(TranscodingGatewayChannel.ArchiveTimestamp)}");
			    }
			    else
			    {
				    DeviceLog.Error($" TranscodingGatewayChannelID:{TranscodingGatewayChannel.ID} Error jumping to Archive Position for Transcoding Preparation: {result}");
			    }
		    }
		    else
		    {
			    Range myRange = null;
			    if (TranscodingGatewayChannel.AlarmID != -1)
			    {
				    myRange = new MediaSourceAgent(MyInstallationGuid, TranscodingGatewayChannel.CameraID)
					    .GetAlarmRange(TranscodingGatewayChannel.ArchiveTimestamp, VmsTimeout.Default).ReturnValue;
			    }

			    if (myRange != null)
			    {
				    var result = ArchiveGoTo(myRange.Start, true);

				    if (result == ErrorCode.OK)
				    {
					    DeviceLog.Info($"[{typeof(ExtensionDeviceTransgate)}] TranscodingGatewayChannelID:{TranscodingGatewayChannel.ID}. " +
					                   $"Jumping to Archive Position at {TimeConversion.LongToDateTime(myRange.Start)}");
				    }
				    else
				    {
					    DeviceLog.Error($" TranscodingGatewayChannelID:{TranscodingGatewayChannel.ID}. " +
					                    $"Error jumping to Archive Position for Transcoding Preparation: {result}");
				    }
			    }
			    else
			    {
				    var result = ArchiveGoTo(TranscodingGatewayChannel.ArchiveTimestamp, true);

				    if (result == ErrorCode.OK)
				    {
					    DeviceLog.Info($"[{typeof(ExtensionDeviceTransgate)}] TranscodingGatewayChannelID:{TranscodingGatewayChannel.ID}. " +
					                   $"Starting Archive Playback at {TimeConversion.LongToDateTime(TranscodingGatewayChannel.ArchiveTimestamp)}");
				    }
				    else
				    {
					    DeviceLog.Error($" TranscodingGatewayChannelID:{TranscodingGatewayChannel.ID}. " +
					                    $"Error starting Archive Playback for Transcoding: {result}");
				    }
			    }
		    }
	    }

	    private void ClearCameraGridObject()
	    {
		    // The grid object is stopped before it is disposed, and both happen under the base
		    // class lock shared with other users of CameraGridObject.
		    lock (CameraGridObjectLock)
		    {
			    CameraGridObject?.Stop();
			    CameraGridObject?.Dispose();
			    CameraGridObject = null;
		    }
	    }

		/// <summary>
		/// A failed camera lookup returns its error code, and a null camera returns
		/// MethodFailedDatabase. An existing render facade is reused when its camera equals this
		/// one, ignoring children; otherwise it is rebuilt for archive mode. The decoded-frame
		/// subscription is then renewed with the current JPEG parameters.
		/// </summary>
		internal ErrorCode InitTranscodingChannelInternal()
		{
				var result = GetCameraEntity(TranscodingParameters.CameraEntityID);
				if (result.Result != Error.OK)
				{
					return result.Result.Code;
				}
				if (result.ReturnValue == null)
				{
					return ErrorCode.MethodFailedDatabase;
				}

				var camera = result.ReturnValue;

				var definition = GetDeviceDefinition(camera);
				if ((_transcodingRenderFacade?.VideoSourceEntity == null) ||
					 !_transcodingRenderFacade.VideoSourceEntity.ToVMSEntity().EqualsWithoutChildren(camera.ToVMSEntity()))
				{
					DisposeTranscodingRenderFacade();
					_transcodingRenderFacade = new RenderFacadeImpl(new VsPrivacyMask(), state => { }, null, new ResourceCheckerFactory().Create());
					_transcodingRenderFacade.Init(camera, definition, StreamMode.Archive);
				}

				var format = new MediaFrameTargetFormat(FrameType.JPEG, -1, TranscodingParameters.VideoHeight, TranscodingParameters.Quality)
				{
                    Resize = true,
					Enabled = true,
					TargetFrameRate = TranscodingParameters.Framerate
				};
				// Dropping the handler first lets a repeated call replace the target format
				// instead of adding a second subscription.
				_transcodingRenderFacade.DeregisterForDecodedFrames(OnNewTranscodedFrame);
				_transcodingRenderFacade.RegisterForDecodedFrames(OnNewTranscodedFrame, format);

				return ErrorCode.OK;
		}

		/// <summary>
		/// Setting TemporaryToken keeps the watchdog's startup-timeout branch and TriggerReset from
		/// releasing the channel. Returns null when no render facade exists.
		/// </summary>
		internal List<TranscodingContentFrame> TransCodeFrames(List<TranscodingContentFrame> frames)
		{
			TranscodingGatewayChannel.TranscodingState = (long)TransCodingGatewayChannelSolneDorEntity.State.TemporaryToken;
			_lastTranscodingState = TranscodingGatewayChannel.TranscodingState;
			_transcodedFrames.Clear();
			List<TranscodingContentFrame> result = null;
			lock (_transcodingRenderFacadeLock)
			{
				if (_transcodingRenderFacade != null)
				{
					long lastFrameTimestamp = 0;
					foreach (var frame in frames)
					{
						_lastTranscodedFrameTime = DateTime.Now;
						_tempFrame.Result = Error.OK;
						_tempFrame.FrameData = null;
						var mediaFrame = new MediaFrame(frame.FrameData, frame.StartTimestamp, (FrameType)frame.MediaType, Error.OK) { Continue = true };
						if (mediaFrame.IsVideoFrame)
						{
							// Only video frames whose header parses are decoded, and the last such
							// timestamp is the one awaited.
							if (SolneDor.Media.MediaFrameParser.ParseMediaFrameHeader(ref mediaFrame, ""))
							{
								lastFrameTimestamp = mediaFrame.TimeStamp;
								_transcodingRenderFacade.OnNewMediaFrame(mediaFrame);
							}
							else
							{
								DeviceLog.Error("TransCodeFrames", "Frame could no be parsed");
							}
						}
					}

					// With no parsable video frame, lastFrameTimestamp stays 0, so the wait
					// usually ends by timeout.
					var timeout = 0;
					while (_tempFrame.FrameData == null || (_tempFrame.TimeStamp != lastFrameTimestamp))
					{
						if (_tempFrame.Result.Code == ErrorCode.EndOfVideoSource)
							break;

						Thread.Sleep(10);
						timeout += 10;

						if (timeout > TRANSCODING_TIMEOUT)
						{
							// A timeout is recorded on _tempFrame as a queue-full error. The
							// frames collected so far are still returned.
							_tempFrame.Result = new Error(ErrorCode.MaintainanceCompressionQueueFull);
							break;
						}
					}

					result = _transcodedFrames;
				}
			}
			return result;
		}

		/// <summary>
		/// Every frame is stored in _tempFrame so the wait in TransCodeFrames can see it. Error
		/// frames are not collected, and neither are frames closer than 1000000/Framerate timestamp
		/// units to the last kept one; at 25 fps that spacing is 40000, so from frames at 0, 30000
		/// and 45000 the ones at 0 and 45000 are kept.
		/// </summary>
		private void OnNewTranscodedFrame(MediaFrame newMediaFrame)
		{
			_tempFrame = newMediaFrame;
			if ((_tempFrame.Result.Code == ErrorCode.MaintainanceCompressionQueueFull) ||
				 (_tempFrame.Result.Code == ErrorCode.EndOfVideoSource))
			{
				return;
			}
			if ((_transcodedFrames.Count > 0) &&
				 ((_tempFrame.TimeStamp - _transcodedFrames[_transcodedFrames.Count-1].StartTimestamp) < 1000L * 1000L / TranscodingParameters.Framerate))
			{
				return;
			}
			_transcodedFrames.Add(new TranscodingContentFrame(_tempFrame));
		}

		/// <summary>
		/// Stops streaming, drops the token and the render facade, then saves the channel as
		/// disabled only if it was enabled or allocated, so a repeated call saves nothing.
		/// </summary>
		private void ReleaseChannel()
		{
			ClearTranscodingStreamAndCameraGridObject();
			_tokenAgent.DeregisterForTokenRefresh(Token, this);
			Token = null;
			DisposeTranscodingRenderFacade();
			if (TranscodingGatewayChannel.ChannelEnabled || TranscodingGatewayChannel.AllocatorID != -1)
			{
				DeviceLog.Info($"Setting Channel Enabled to false (2) TranscodingGatewayChannelID: {TranscodingGatewayChannel.ID}");
				TranscodingGatewayChannel.ChannelEnabled = false;
				TranscodingGatewayChannel.TranscodingState = 0;
				_lastTranscodingState = TranscodingGatewayChannel.TranscodingState;
				TranscodingGatewayChannel.AllocatorID = -1;
				EntityAgent.SetEntity(TranscodingGatewayChannel);
			}
		}

		private void DisposeTranscodingRenderFacade()
		{
			lock (_transcodingRenderFacadeLock)
			{
				_transcodingRenderFacade?.Dispose();
				_transcodingRenderFacade = null;
			}
		}

		/// <summary>
		/// Acts only when the state is the same as at the previous tick, 15 s earlier. An unchanged
		/// non-TemporaryToken state with no allocator is treated as a startup timeout. An allocated
		/// channel is released after 60 s without a frame. An unallocated TemporaryToken channel is
		/// released when its stream is missing or no longer running. Exceptions are only logged.
		/// </summary>
		private void TriggerReset2(object state)
		{
			try
			{
				if (TranscodingGatewayChannel.ChannelEnabled || TranscodingGatewayChannel.AllocatorID != -1)
				{
					if (TranscodingGatewayChannel.TranscodingState == _lastState)
					{
						if ((TranscodingGatewayChannel.TranscodingState != (long)TransCodingGatewayChannelSolneDorEntity.State.TemporaryToken) &&
						    (TranscodingGatewayChannel.AllocatorID == -1))
						{
							// startup failed for some reason, reset channel
							DeviceLog.Error($" TranscodingGatewayChannelID:{TranscodingGatewayChannel.ID}. Error, Transcoding Channel Startup Timeout");
							ReleaseChannel();
							return;
						}
						else
						{
							if (TranscodingGatewayChannel.AllocatorID != -1)
							{
								if (CameraGridObject != null)
								{
									// The grid object's last frame time overrides the time
									// recorded by TransCodeFrames.
									_lastTranscodedFrameTime = CameraGridObject.LastFrameRealtime;
								}
								// check last transcoding timeout
								if ((DateTime.Now - _lastTranscodedFrameTime) > new TimeSpan(0, 0, 60))
								{
									DeviceLog.Error($" TranscodingGatewayChannelID:{TranscodingGatewayChannel.ID}.  Error, Transcoding Channel Timeout");
									ReleaseChannel();
								}
							}
							else
							{
								if ((CameraGridObject == null) || (_transcodingStream == null) || (!(_transcodingStream.TranscodingRunning)))
								{
									DeviceLog.Error($" TranscodingGatewayChannelID:{TranscodingGatewayChannel.ID}. Error, Transcoding Channel Timeout");
									ReleaseChannel();
									return;
								}
							}
						}
					}
				}

				// Not reached after the releases that return, so the next tick compares against
				// the older value.
				_lastState = TranscodingGatewayChannel.TranscodingState;
			}
			catch (Exception e)
			{
				DeviceLog.Error($"Error, Transcoding Channel Startup Timeout: {e}");
			}
		}

		private void TriggerReset()
		{
			try
			{
				if (TranscodingGatewayChannel.TranscodingState != (long)TransCodingGatewayChannelSolneDorEntity.State.TemporaryToken)
				{
					// startup failed for some reason, reset channel
					DeviceLog.Error($" TranscodingGatewayChannelID:{TranscodingGatewayChannel.ID}. Error, Resetting Transcoding Channel");
					ReleaseChannel();
				}
			}
			catch (Exception e)
			{
				DeviceLog.Error($"Error, Resetting Transcoding Channel: {e}");
			}
		}

		/// <summary>
		/// Tries ports from the minimum inclusive to the maximum exclusive and returns the first
		/// listener that starts, already listening. It returns null when every port fails or the
		/// range is empty. An invalid host throws out of this method.
		/// </summary>
		private TcpListener FindNextRTSPPort(RuntimeTranscondingGateway myReConfigEntity, string host)
		{
			for (var i = myReConfigEntity.RTSPMinimumPort; i < myReConfigEntity.RTSPMaximumPort; i++)
			{
				var freeTcplistener = new TcpListener(IPAddress.Parse(host), (int)i);

				try
				{
					freeTcplistener.Start();
				}
				catch
				{
					continue;
				}

				return freeTcplistener;
			}
			return null;
		}

		public void OnTokenRefreshed(IToken newToken)
		{
			// Writes the field directly, skipping the setter's refresh registration.
			_token = newToken;
		}

		public void OnInvalidToken()
		{
			DeviceLog.Error("Error, Token invalid, resetting Transcoding Channel");
			ReleaseChannel();
		}
	}
}
