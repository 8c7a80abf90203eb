/*
 * Pulls a framed image stream from a transcoding channel's stream source and republishes each
 * complete frame through NewFrameEvent. Run waits for the channel entity to reach a usable
 * transcoding state, connects Socket, sends the play request and starts a background
 * ImageDemuxThread. It then keeps the connection alive until Shutdown is set. The demux thread
 * parses headers and frame bodies and passes each frame to ImageCallback. Shutdown is shared with
 * RTSPHandler_HeavyweightEventReceived, so an entity change event can end the keep-alive loop.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;
using SolneDor.Media;
using SolneDor.VersatileApplicationBase.GatewayService.CameraImage;

namespace SolneDor.GatewayService
{
	public abstract class JpegObject : IJpegObject
	{
		/// <summary>
		/// A header as parsed below is a three-byte TagGraphBegin tag, a byte whose high nibble
		/// must equal HeaderHierarchyLevel, and a four-byte frame size, eight bytes in all.
		/// </summary>
		private const int SyncSize = 4;
		private const int HeaderPartSize = 4;
		private const int HeaderSize = 8;
		/// <summary>
		/// Larger frame sizes are clamped, so a corrupt size allocates at most 100,000,000 bytes.
		/// </summary>
		private const int MaxDataSize = 100000000;
		private const int HeaderHierarchyLevel = 10;
		private const uint TagGraphBegin = 6219756u;

        private readonly ILogger _log = LoggerFactory.GetLogger(typeof(JpegObject)); 
        public string UniqueID { get; set; } = string.Empty;
		public Socket Socket;
		public long ID;
		public long EntityIdOfChannel = -1;
		public string SessionID { get; set; }
		public bool Shutdown { get; set; }
		public TransCodingGatewayChannelSolneDorEntity ChannelEntity;
		public Thread ConnectionThread;
		private ImageDemuxThread _imageDemuxThread;
		private Thread _demuxThread;
		private byte[] _internalImage;
		public bool ImagesFromSTSAvailable = false;
		public TimerWithID Timer { get; }

		public event Action<byte[]> NewFrameEvent;
		private object _internalImageLock = new object();

		protected JpegObject()
		{
			Timer = new TimerWithID();
		}

        /// <summary>
        /// Reloads the channel entity from the first installation for events about
        /// EntityIdOfChannel. A TranscodingState above 5 or a disabled channel sets Shutdown, which
        /// Run's keep-alive loop sees within about five seconds.
        /// </summary>
        public void RTSPHandler_HeavyweightEventReceived(HeavyweightEvent args)
		{
			if (args.SourceID != EntityIdOfChannel)
				return;

            MethodResult<TransCodingGatewayChannelSolneDorEntity> result = InstallationManager.GetInstance().GetInstallation(InstallationManager.GetInstance().GetInstallationIDs()[0]).EntityAgent.GetHeavyweightEntityByID<TransCodingGatewayChannelSolneDorEntity>(EntityIdOfChannel);
			if (result != null && result.Result == Error.OK && InstallationManager.GetInstance().GetInstallation(InstallationManager.GetInstance().GetInstallationIDs()[0]).IsEqualOrSubtypeOf(EntityType.TransCodingGatewayChannel, result.ReturnValue.Type))
			{
				ChannelEntity = result.ReturnValue;
				if(ChannelEntity.TranscodingState > 5 || !ChannelEntity.ChannelEnabled)
				{
					Shutdown = true;
				}
			}
		}

		/// <summary>
		/// Runs on the demux thread. The frame is copied into a fresh array that replaces
		/// _internalImage, and handlers run while the lock is held, so a slow handler delays
		/// parsing of the next frame.
		/// </summary>
		private void ImageCallback(byte[] mybytes) 
		{
			lock(_internalImageLock)
			{
				_internalImage = new byte[mybytes.Length];
				mybytes.CopyTo(_internalImage, 0);
				ImagesFromSTSAvailable = true;
				if (NewFrameEvent != null)
				{
					NewFrameEvent.Invoke(_internalImage);
				}
			}
		}
		/// <summary>
		/// Socket and ChannelEntity must be set before the call because both are dereferenced
		/// without null checks. Blocks until Shutdown.
		/// </summary>
		public void Run()
		{
			int retryCounter = 0;
			// Polls every 125 ms while TranscodingState is below 2. The counter runs from 0 to 31,
			// so Shutdown is set after at most 31 sleeps, about 3.9 seconds.
			while (ChannelEntity.TranscodingState < 2 && !Shutdown )
			{
				if(retryCounter > 30)
				{
					Shutdown = true;
					break;
				}

				System.Threading.Thread.Sleep(125);
				MethodResult<TransCodingGatewayChannelSolneDorEntity> result = InstallationManager.GetInstance().GetInstallation(InstallationManager.GetInstance().GetInstallationIDs()[0]).EntityAgent.GetHeavyweightEntityByID<TransCodingGatewayChannelSolneDorEntity>(EntityIdOfChannel);
				if (result != null && result.Result == Error.OK && InstallationManager.GetInstance().GetInstallation(InstallationManager.GetInstance().GetInstallationIDs()[0]).IsEqualOrSubtypeOf(EntityType.TransCodingGatewayChannel, result.ReturnValue.Type))
				{
					ChannelEntity = result.ReturnValue;
				}
				retryCounter++;
			}

			if (!Shutdown)
			{
				// A source IP of "-1" or a port of -1 means there is no stream source, so Shutdown
				// is set at once.
				if (!ChannelEntity.TranscodingStreamSourceIP.Equals("-1") && ChannelEntity.TranscodingStreamSourcePort != -1)
				{
					try
					{
						Socket.Connect(ChannelEntity.TranscodingStreamSourceIP, (int)ChannelEntity.TranscodingStreamSourcePort);
						if (Socket.Connected)
						{
							Socket.Send(System.Text.Encoding.ASCII.GetBytes("PLAY RDV"));
						}
						// The demux thread reads from the same socket that Run later uses for
						// keep-alive sends.
						_imageDemuxThread = new ImageDemuxThread(Socket, ImageCallback);
						_demuxThread = new Thread(_imageDemuxThread.ReadStreamingDataInternal);
						_demuxThread.Priority = ThreadPriority.Normal;
						_demuxThread.Name = "CameraImageHandler " + UniqueID;
						_demuxThread.IsBackground = true;
						_demuxThread.Start();
					}
					catch (Exception)
					{
						// An unreachable or refusing stream source ends the connection like a
						// missing one, so the socket is closed and the event released below.
						Shutdown = true;
					}
				}
				else
					Shutdown = true;
			}
		
			// Sends "$" every 5 seconds while connected. A send timeout retries at once without
			// sleeping, and other send errors are ignored until Shutdown is set.
			while (!Shutdown)
			{
				try
				{
					if (Shutdown == true || Socket == null)
					{
						Shutdown = true;
						break;
					}
					if(Socket != null && Socket.Connected == false)
					{
						Shutdown = true;
						break;
					}
					Socket?.Send(System.Text.Encoding.ASCII.GetBytes("$"));
				}
				catch (Exception exc)
				{
					if (exc is SocketException && ((SocketException)exc).SocketErrorCode == SocketError.TimedOut)
					{ 
						continue;
					}
					else if (Shutdown == true)
					{
						try
						{
							Socket.Shutdown(SocketShutdown.Both);
							Socket.Close();
						}
						catch (Exception)
						{
						}
						break;
					}
				}
				System.Threading.Thread.Sleep(5000);
			}
			if (Shutdown)
			{
                // Exiting stops the demux thread after its current read returns. Closing the
                // socket makes a blocked read fail, so the thread frees its resources.
                if(_imageDemuxThread != null)
				    _imageDemuxThread.Exiting = true;
                if (Socket != null)
                {
                    try
                    {
                        Socket.Close(1000);
                    }
                    catch
                    { 
                    
                    }
                }
                try
                {
                    // Detaches this handler from InstallationManager's HeavyweightEventReceived
                    // only when a channel entity was loaded.
                    if(ChannelEntity != null)
                        InstallationManager.GetInstance().HeavyweightEventReceived -= RTSPHandler_HeavyweightEventReceived;
                }
                catch (Exception ex)
                {
                    _log.Error(nameof(Run), "Exception occured:" + ex.Message);
                }
			}
		}

		/// <summary>
		/// A state machine reads the socket through a 1 MB buffered stream, one step per loop pass,
		/// until the socket disconnects, Exiting is set or a read throws.
		/// </summary>
		class ImageDemuxThread
		{
            private readonly ILogger _log = LoggerFactory.GetLogger(typeof(JpegObject)); 
		    private Socket _dataSocket;
			private NetworkStream _netStream;
			private NetworkStream _dummyNetWriteStream;
			private BufferedStream _dataStream;
			private byte[] _sync = new byte[SyncSize];
			private byte[] _headerBuffer = new byte[HeaderSize];

			private enum States
			{
				Synchronize = 0,
				ReadHeaderPart,
				ReadHeader,
				ReadFrame,
			}
			private States _state;
			private int _frameSize;
			private int _frameOffset;
			private byte[] _frameBytes;
			public bool Exiting = false;
			private Action<byte[]> _onNewImage;

			internal ImageDemuxThread(Socket dataSocket, Action<byte[]> onNewImage)
			{
				if (_dataSocket != null)
				{
					FreeResources();
				}
				_dataSocket = dataSocket;
				_onNewImage = onNewImage;
			}

			internal void ReadStreamingDataInternal()
			{
				try
				{
					_dataSocket.ReceiveBufferSize = 1024 * 1024;
					// The write stream owns the socket and the read stream does not, so closing
					// the write stream in FreeResources also closes the socket.
					_dummyNetWriteStream = new NetworkStream(_dataSocket, FileAccess.Write, true);
					_netStream = new NetworkStream(_dataSocket, FileAccess.Read, false);
					_dataStream = new BufferedStream(_netStream, 1024 * 1024);
					ReadStreamingData();
					if(Exiting)
						FreeResources();
				}
				catch (Exception)
				{
					FreeResources();
				}
			}

			private void FreeResources()
			{
				try
				{
					if (_dummyNetWriteStream != null)
					{
						_dummyNetWriteStream.Close();
						_dummyNetWriteStream = null;
					}
				}
				catch (Exception ex)
				{
                    _log.Error(nameof(FreeResources), "Exception occured:" + ex.Message);
				}
				_dataSocket = null;
			}

			private void ReadStreamingData()
			{
				InitStateData();
				// Starts by expecting an aligned eight-byte header. Byte-wise Synchronize is
				// entered only after a header check fails.
				_state = States.ReadHeader;
				while (_dataSocket.Connected)
				{
					switch (_state)
					{
						case States.Synchronize:
							Synchronize();
							break;
						case States.ReadHeaderPart:
							ReadHeaderPart();
							break;
						case States.ReadHeader:
							ReadHeader();
							break;
						case States.ReadFrame:
							ReadFrame();
							break;
						default:
							_state = States.Synchronize;
							break;
					}
					if (Exiting)
						return;
				}
			}

			private void InitStateData()
			{
				_frameSize = 0;
				_frameOffset = 0;

				for (int i = 0; i < SyncSize; i++)
					_sync[i] = 0;
			}

			/// <summary>
			/// Slides a four-byte window one byte per call: each new byte lands in _sync[3], and on
			/// a mismatch bytes 1 to 3 shift down. Once tag and nibble match, only the four size
			/// bytes remain, and ReadHeaderPart reads them.
			/// </summary>
			private void Synchronize()
			{
				int count = _dataStream.Read(_sync, 3, 1);
				if (Exiting)
					return;
				if (count == 0)
					throw new EndOfStreamException();

				if ((((uint)ByteArraySerializer.ReadIntX(_sync, 3, 0)) == TagGraphBegin) && (((ByteArraySerializer.ReadIntX(_sync, 1, 3)) & 0xF0) >> 4) == HeaderHierarchyLevel)
				{
					InitStateData();
					_state = States.ReadHeaderPart;
				}
				else
				{
					for (int i = 0; i < 3; i++)
						_sync[i] = _sync[i + 1];
				}
				return;
			}

			private void ReadHeaderPart()
			{
				int count = _dataStream.Read(_headerBuffer, 0, 4);
				if (Exiting)
					return;
				if (count == 0)
					throw new EndOfStreamException();

				if (count == 4)
				{
					InitStateData();
					_frameSize = ByteArraySerializer.ReadInt4(_headerBuffer, 0);
					
					// A non-positive size yields no frame and returns to aligned header reading. A
					// size of 5000 allocates a 5000-byte buffer.
					if (_frameSize <= 0)
					{
						_state = States.ReadHeader;
						return;
					}
					if(_frameSize > MaxDataSize)
						_frameSize = MaxDataSize;
					_frameBytes = new byte[_frameSize];
					_state = States.ReadFrame;
				}
			}

			private void ReadHeader()
			{
				int count = _dataStream.Read(_headerBuffer, 0, HeaderSize);
				if (Exiting)
					return;
				if (count == 0)
					throw new EndOfStreamException();

				// Only a full eight-byte read is parsed. A tag or nibble mismatch falls back to
				// Synchronize.
				if (count == HeaderSize)
				{
					if (((uint)ByteArraySerializer.ReadIntX(_headerBuffer, 3, 0)) != TagGraphBegin)
					{
						InitStateData();
						_state = States.Synchronize;
						return;
					}
					if (((ByteArraySerializer.ReadIntX(_headerBuffer, 1, 3)) & 0xF0) >> 4 != HeaderHierarchyLevel)
					{
						InitStateData();
						_state = States.Synchronize;
						return;
					}
					InitStateData();
					_frameSize = ByteArraySerializer.ReadInt4(_headerBuffer, 4);
					if (_frameSize <= 0)
					{
						_state = States.ReadHeader;
						return;
					}
					if (_frameSize > MaxDataSize)
						_frameSize = MaxDataSize;
					_frameBytes = new byte[_frameSize];
					_state = States.ReadFrame;
				}
			}

			private void ReadFrame()
			{
				// Reads may return fewer bytes than asked, so _frameOffset accumulates across
				// passes. A 5000-byte frame arriving as 3000 and then 2000 bytes is sent after the
				// second pass.
				int count = _dataStream.Read(_frameBytes, _frameOffset, _frameSize - _frameOffset);
				if (Exiting)
					return;
				if (count == 0)
					throw new EndOfStreamException();

				_frameOffset += count;
				if (_frameOffset == _frameSize)
				{
					SendFrame();
					InitStateData();
					_state = States.ReadHeader;
				}
			}

			private void SendFrame()
			{
                // The buffer is passed without a copy. Each later frame gets a newly allocated
                // _frameBytes, so this one is not overwritten.
                _onNewImage?.Invoke(_frameBytes);
			}
		}
	}
}
