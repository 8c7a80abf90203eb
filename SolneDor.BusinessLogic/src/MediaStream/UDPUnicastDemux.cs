using SolneDor.Base;
using SolneDor.Base.Configuration;
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Collections.Generic;
using System.Linq;


namespace SolneDor.BusinessLogic.MediaStream
{
	public class UDPUnicastDemux : Demuxer, IUDPDemux
	{
	#region Member

		private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(UDPUnicastDemux));

		private const int HEADER_HIERARCHY_LEVEL = 1;
		private static object LockObject = new object();
		/// <summary>
		/// Only UDPDMux of this processe.
		/// </summary>
		private static UDPUnicastDemux UDPMulticastDemux;
		/// <summary>
		/// port, where we listen for UDP-Pakets.
		/// </summary>
		private static int UDPPort;

		/// <summary>
		/// The thread that demultiplexes the udp messages
		/// </summary>
		private static Thread Thread;
		private static bool Exiting;
		/// <summary>
		/// The one and only UDPClient 
		/// </summary>
		private static MyUDPClient UDPClient;
		// key: SessionID, value: MediaStream
		private Dictionary<ulong, WeakReference> _mediaStreams = new Dictionary<ulong, WeakReference>();
		private IInvalidSessionManager _invalidSessionMgr;
		private ulong _tempSessionID;
		private long _consecutiveSessionIDs = 0;

		private IPEndPoint _remotEndPoint = null;

		#endregion Member

		#region Constructor

		private UDPUnicastDemux()
		{
			if (Log.IsInfoEnabled())
			{
				_invalidSessionMgr = new VerboseInvalidSessionManager();
			}
			else
			{
				_invalidSessionMgr = new SimpleInvalidSessionManager();
			}
		}

		#endregion

		#region Class Method

		/// <summary>
		/// returns a instance of a UDPUnicastDemux
		/// </summary>
		/// <returns>UDPUnicastDemux</returns>
		public static UDPUnicastDemux GetInstance()
		{
			lock (LockObject)
			{
				if (UDPMulticastDemux == null)
				{
					UDPPort = ConfigurationManager.Conf.StreamingPort;
					UDPMulticastDemux = new UDPUnicastDemux();
					UDPMulticastDemux.RegisterforApplicationClose();

					try
					{
						// open the only UDP-Socket on the selected port.
						UDPClient = new MyUDPClient(UDPPort);
						UDPClient.Client.ReceiveBufferSize = 20971520; // 20  MB
					}
					catch (Exception ex)
					{
						Log.Error(MethodBase.GetCurrentMethod().Name, "Exception in UdpUnicastDemux.GetInstance with port "
							+ UDPPort.ToString() + ": " + ex.Message);
						UDPMulticastDemux = null;
						return UDPMulticastDemux;
					}

					// close the thread if there is one:
					if (Thread != null)
					{
						try
						{
							Thread.Abort();
						}
						catch (Exception ex)
						{
							Log.Error(MethodBase.GetCurrentMethod().Name, ex.Message + ex.StackTrace);
						}
					}

					// start the new thread
					Exiting = false;
					Thread = new Thread(UDPMulticastDemux.UDPDemuxThread);
					Thread.Priority = ThreadPriority.Normal;
					Thread.Name = "UDPUnicastDemux";
					Thread.IsBackground = true;
					Thread.Start();
				}
			}

			return UDPMulticastDemux;
		}

		/// <summary>
		/// Just open a UDPClient to check the port. But do not demux anything.
		/// 
		/// </summary>
		/// <returns></returns>
		public static Error CheckUDPPort()
		{
			if (UDPMulticastDemux != null)
			{
				// UDPDemux is running, so the UDP port should be open 
				return Error.OK;
			}
			int port = ConfigurationManager.Conf.StreamingPort;
			try
			{
				// open a second is not good when UDPDemux is running
				UdpClient udpClient = new UdpClient(port);
				// close it to free up anything
				udpClient.Close();
			}
			catch (Exception ex)
			{
				Log.Error(MethodBase.GetCurrentMethod().Name, "Exception in UdpDemux.CheckUDPPort with port " 
					+ port.ToString() + ": " + ex.Message);
				return new Error(ErrorCode.GUI_UNABLETOOPENUDPPORT);
			}

			return Error.OK;
		}

		#endregion
		#region Method

	

		public override void FreeCommonResources()
		{
			Exiting = true;

			if (Thread != null)
			{
				try
				{
					Thread.Abort();
				}
				catch { }
			}

			if (UDPClient != null)
			{
				try
				{
					UDPClient.Close();
				}
				catch { }
			}

			UDPMulticastDemux = null;
		}

		/// <summary>
		/// check, whether a sessionID is valid
		/// if a imageStream with a given sessionID is allrady established, then we return false
		/// </summary>
		/// <param name="sessionId">the SessionID</param>
		/// <returns>true if the sessionId's image stream is closed, otherwise false.</returns>
		public bool IsSessionIDValid(ulong sessionId)
		{
			// if such media Stream exist already, this is would 
			// result in two mediastreams with the same uncique sessionID
			// Thats why a sessionID must be valid before it can be used.
			if (_mediaStreams.ContainsKey(sessionId))
			{
				// this sessionId is allrady occupied by another mediaStream
				return false;
			}
			// not found in _mediaStreams or imageStream closed
			return true;
		}


		/// <summary>
		/// open a media stream for a given sessionId
		/// </summary>
		/// <param name="sessionId">the sessionId we want to register</param>
		/// <param name="imageStream">the media stream associated with this sessionId</param>
		public bool Open(IStreamReceiver<byte[]> imageStream, ulong sessionId)
		{
			// Remove possibly existing session with this ID.
			// NOTE: This situation should not exist!
			lock (_mediaStreams)
			{
				if (_mediaStreams.ContainsKey(sessionId))
				{
					_mediaStreams.Remove(sessionId);
				}

				Log.Info(MethodBase.GetCurrentMethod().Name, "Open an stream with Session ID: " + sessionId);

				_mediaStreams.Add(sessionId, new WeakReference(imageStream));
			}

			return true;
		}


		/// <summary>
		/// close a media stream for a given session ID
		/// </summary>
		/// <param name="sessionId">session ID of the media stream</param>
		public void Close(ulong sessionId)
		{
			try
			{
				lock (_mediaStreams)
				{
					_mediaStreams.Remove(sessionId);
				}
			}
			catch (Exception ex)
			{
				Log.Error(MethodBase.GetCurrentMethod().Name, "Exception closing imageStream: " + ex.Message);
			}
			Log.Debug(MethodBase.GetCurrentMethod().Name, "remaining imageStreams: " + _mediaStreams.Count);
		}

		#endregion Method

		/// <summary>
		/// main thread, that receives UDPDat.
		/// </summary>
		private void UDPDemuxThread()
		{
			IPEndPoint remoteIpEndPoint = new IPEndPoint(IPAddress.Any, 0);

			while (!Exiting)
			{
				try
				{
					// if there is data in the store then read it 
					// else wait until there is some! 
					byte[] receiveBytes = UDPClient.Receive(ref remoteIpEndPoint);
					_remotEndPoint = remoteIpEndPoint;
					ReceivedData(receiveBytes, remoteIpEndPoint);
				}
				catch (Exception ex)
				{
					if (Exiting)
					{
						break;
					}
					Log.Error("updDemuxThread", "UDPDemux exception: " + ex.Message);
				}
			}
		}
		private void ReceivedData(byte[] receiveBytes, IPEndPoint remoteIpEndPoint)
		{
			IStreamReceiver<byte[]> imageStream = null; 
			if (receiveBytes.Length < 26)
			{
				Log.Error("receivedData", "UdpUnicastDemux: illegal data: datagram to short");
				return;
			}

			// read the first 3 bytes:
			uint magic = (uint)ByteArraySerializer.ReadIntX(receiveBytes, 3, 0);

			// read the fourth byte into two bit fields
			int typeAndLevel = (int)ByteArraySerializer.ReadIntX(receiveBytes, 1, 3);

			// upper nibble: hierarchy level, lower nibble: header version
			int hierarchyLevel = (typeAndLevel & 0xF0) >> 4;
			int headerVersion = typeAndLevel & 0x0F;

			// check the magic of the data
			if (magic != 0x5EE7EC)
			{
				Log.Error("receivedData", "UdpUnicastDemux: illegal data: no magic");
				return;
			}

			// check for valid data
			if (hierarchyLevel != HEADER_HIERARCHY_LEVEL)
			{
				Log.Error("receivedData", "UdpUnicastDemux: wrong header hierachy level");
				return;
			}

			if (headerVersion != 1)
			{
				Log.Error("receivedData", "UdpUnicastDemux: wrong header version level");
				return;
			}

			// read the session id:
			ulong sessionId = (ulong)ByteArraySerializer.ReadIntX(receiveBytes, 8, 4);

			if (_tempSessionID == sessionId)
			{
				_consecutiveSessionIDs++;
			}
			else
			{
				if (_consecutiveSessionIDs > 10)
				{
					Log.Warn("receivedData", "SessionID: " + _tempSessionID.ToString() + " received for " + _consecutiveSessionIDs.ToString() + " Consecutive UDP Pakets");
				}
				_tempSessionID = sessionId;
				_consecutiveSessionIDs = 0;
			}

			// retrieve streamid from dictionary:
			WeakReference imageStreamReference;
			bool found;
			lock (_mediaStreams)
			{
				found = _mediaStreams.TryGetValue(sessionId, out imageStreamReference);
			}
			if (found && imageStreamReference != null)
			{
				imageStream = imageStreamReference.Target as IStreamReceiver<byte[]>;
			}

			if (imageStream == null)
			{
				_invalidSessionMgr.AddInvalidSession(remoteIpEndPoint.Address.ToString(), sessionId);
				Log.Error("receivedData", "UdpUnicastDemux: invalid sessionID " + sessionId.ToString() + " from " + remoteIpEndPoint.Address?.ToString());
				return;
			}
			// after opening enqueue to right imageStream:
			imageStream.EnqueueFrame(receiveBytes);
		}



		/// <summary>
		/// Send Audio Data to streamingPort
		/// </summary>
		/// <param name="audioBytes">Audio Data</param>
		/// <param name="endPoint">EndPoint to Send Audio Data</param>
		/// <returns>compound errorcode</returns>
		public Error SendAudioData(byte[] audioBytes, IPEndPoint endPoint, ulong sessionID)
		{
			try
			{
				if (endPoint != null)
				{
				 UDPClient.Send(audioBytes, audioBytes.Length, endPoint);
				}
			}
			catch (Exception exception)
			{
				Log.Error(MethodInfo.GetCurrentMethod().Name, "Exception occured: " + exception.Message);
				return new Error(ErrorCode.AUDIO_DATA_SEND_FAILED);
			}

			return Error.OK;
		}
	}
}
