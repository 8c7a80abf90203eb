/*
 * Receives media datagrams on the configured streaming UDP port through one process-wide instance
 * and routes each one to the stream receiver registered for its session ID. GetInstance creates
 * the instance, binds the socket and starts a background thread that loops over blocking receives.
 * Each datagram is checked for length, magic value, header hierarchy and version, then queued on
 * the matching receiver's InputQueue with its DataAvailable signal set. Receivers join through
 * Open and leave through Close, and are held only by weak references keyed by session ID.
 * FreeCommonResources stops the thread, closes the socket and clears the instance, so the next
 * GetInstance starts afresh.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Net.Sockets;
using SolneDor.Base;
using SolneDor.Base.Configuration;

namespace SolneDor.MediaStream
{
	public class UDPUnicastDemux : Demuxer, UDPDemux
	{
		private const int HeaderHierarchyLevel = 1;
		/// <summary>
		/// Static so the singleton, socket and thread all share one logger.
		/// </summary>
		private static readonly ILogger Log = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		private static UDPUnicastDemux UDPMulticastDemux = null;
		private static object LockObject = new object();
		private static int UDPPort = 0;
		private static Thread Thread = null;
		private static bool Exiting = false;
		private static MyUDPClient UDPClient;
        /// <summary>
        /// Running totals over every datagram received, including rejected ones; nothing shown here
        /// resets them.
        /// </summary>
        private static long ReceivedSegmentsProperty = 0;
        private static long ReceivedBytesProperty = 0;

        #region Pulic Properties
        //----------------------------------------------------------------
        /// <summary>
        /// Gets the number of received segments.
        /// </summary>
        /// <value>The received segments.</value>
        //----------------------------------------------------------------
        public static long ReceivedSegments
        {
            get
            {
                return ReceivedSegmentsProperty;
            }
        }

        //------------------------------------------------------------------
        /// <summary>
        /// Gets the total bytes the demux has received
        /// </summary>
        //------------------------------------------------------------------
        public static long ReceivedBytes
        {
            get
            {
                return ReceivedBytesProperty;
            }
        }
        #endregion

        private InvalidSessionManager InvalidSessionMgr;
		private ulong TempSessionID = 0;
		long ConsecutiveSessionIDs = 0;

		/// <summary>
		/// Weak references keep the demuxer from holding a receiver alive; a collected target is
		/// treated the same as an unregistered session.
		/// </summary>
		private Dictionary<ulong, WeakReference> MediaStreams = new Dictionary<ulong, WeakReference>();
		private object QueueLock = new object();
		private bool RunningProperty = false;
		private System.Net.IPEndPoint RemotEndPoint;

		//------------------------------------------------------------------
		// constructor
		private UDPUnicastDemux()
		{
			// A more detailed invalid-session manager is used only when info logging is on.
			if (Log.IsInfoEnabled())
			{
				InvalidSessionMgr = new VerboseInvalidSessionManager();
			}
			else
			{
				InvalidSessionMgr = new SimpleInvalidSessionManager();
			}
		}
		//------------------------------------------------------------------
		public static UDPUnicastDemux GetInstance()
		{
            // Creation happens under LockObject, so concurrent callers get the same instance or
            // the same null result.
            lock (LockObject)
            {
                if (UDPMulticastDemux == null)
				{
                    UDPPort = ConfigurationManager.Conf.StreamingPort;
                    UDPMulticastDemux = new UDPUnicastDemux();
					UDPMulticastDemux.RegisterforApplicationClose();

					try
					{
						// Binding the port can fail, for example when it is already in use. In
						// that case null is returned and the instance stays null, so a later call
						// tries again.
						UDPClient = new MyUDPClient(UDPPort);
                        // 20971520 bytes is 20 MiB, letting the OS buffer bursts while the thread
                        // is busy routing.
                        UDPClient.Client.ReceiveBufferSize = 20971520;
					}
					catch (Exception ex)
					{
						Log.Error(System.Reflection.MethodBase.GetCurrentMethod().Name, 
							"Exception in UdpUnicastDemux.GetInstance with port " + UDPPort.ToString() + ": " + ex.Message);
						UDPMulticastDemux = null;
						return UDPMulticastDemux;
					}

					// A thread left over from an earlier instance is aborted before the new one
					// starts. Exiting is reset afterwards, because FreeCommonResources leaves it
					// true.
					if (Thread != null)
					{
						try
						{
							Thread.Abort();
						}
						catch (Exception e)
						{
							Log.Error(System.Reflection.MethodBase.GetCurrentMethod().Name, e.Message + e.StackTrace);
						}
					}
					Exiting = false;
					Thread = new Thread(new ThreadStart(UDPMulticastDemux.UDPDemuxThread));
					Thread.Priority = ThreadPriority.Normal;
					Thread.Name = "UDPUnicastDemux";
					// As a background thread, it does not keep the process alive on exit.
					Thread.IsBackground = true;
					Thread.Start();
				}

				return UDPMulticastDemux;
			}
		}

		public static Error CheckUDPPort()
		{
			// While the demuxer exists, the port is already held by its own client, so probing
			// again would fail; OK is returned without a check.
			if (UDPMulticastDemux != null)
			{
				return Error.OK;
			}

            int udpPort = ConfigurationManager.Conf.StreamingPort;

			try
			{
				// Binds and releases a temporary client only to find out whether the port is free.
				UdpClient UdpClient = new UdpClient(udpPort);
				UdpClient.Close();
			}
			catch (Exception e)
			{
				Log.Error(System.Reflection.MethodBase.GetCurrentMethod().Name, "Exception in UdpDemux.CheckUDPPort with port " + udpPort.ToString() + ": " + e.Message);
                return new Error(ErrorCode.ERROR_VMS_START_STREAM_PORT_IS_INUSE);
			}

			return Error.OK;
		}

		public override void FreeCommonResources()
		{
			// Exiting is set before the abort and close, so the receive loop sees it when the
			// closed socket throws and exits quietly instead of logging an error.
			Exiting = true;
			if (Thread != null)
			{
				try
				{
					Thread.Abort();
				}
				catch
				{
				}
			}
			if (UDPClient != null)
			{
				try
				{
					UDPClient.Close();
				}
				catch
				{
				}
			}
			UDPMulticastDemux = null;
		}

		public void SetRunning(bool state, ulong sessionId)
		{
			RunningProperty = state;
		}

		/// <summary>
		/// Returns true only when no receiver is registered under the id yet.
		/// </summary>
		public bool IsSessionIDValid(ulong sessionId)
		{
			lock (MediaStreams)
			{
				if (MediaStreams.ContainsKey(sessionId))
				{
					return false;
				}
				else
				{
					return true;
				}
			}
		}

		/// <summary>
		/// Re-opening an id replaces the earlier registration instead of failing on a duplicate
		/// key. Always returns true.
		/// </summary>
		public bool Open(StreamReceiver imageStream, ulong sessionId)
		{
			lock (MediaStreams)
			{
				if (MediaStreams.ContainsKey(sessionId))
				{
					MediaStreams.Remove(sessionId);
				}

				Log.Info(System.Reflection.MethodBase.GetCurrentMethod().Name, 
					"Open an stream with Session ID: " + sessionId);

				MediaStreams.Add(sessionId, new WeakReference(imageStream));
			}
			return true;
		}

		public void Close(ulong sessionId)
		{
			try
			{
				lock (MediaStreams)
				{
					MediaStreams.Remove(sessionId);
				}
			}
			catch (Exception e)
			{
				Log.Error(System.Reflection.MethodBase.GetCurrentMethod().Name, 
					"Exception closing imageStream: " + e.Message);
			}
			// Reads the count outside the lock, so the logged value is informational only.
			Log.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name, 
				"remaining imageStreams: " + MediaStreams.Count);
		}

		private void ReceiveCallback(IAsyncResult ar)
		{
			if (UDPClient != null)
			{
                // The endpoint is filled in by EndReceive with the sender's address.
                System.Net.IPEndPoint ipEndPoint = new System.Net.IPEndPoint(System.Net.IPAddress.Any,0);
                try
                {
                    byte[] receiveBytes = UDPClient.EndReceive(ar, ref ipEndPoint);
                    ReceivedData(receiveBytes, ipEndPoint);
                }
                catch (Exception ex)
                {
                    Log.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name,
                            "UDPDemux exception: " + ex.Message);
                }
                // Re-arms the asynchronous receive after each datagram until shutdown.
                if (!Exiting)
                {
                    UDPClient.BeginReceive(new AsyncCallback(ReceiveCallback), null);
                }
			}
		}

		private void UDPDemuxThread()
		{
			System.Net.IPEndPoint ipEndPoint = new System.Net.IPEndPoint(System.Net.IPAddress.Any,0);
			// Loops until FreeCommonResources sets Exiting. Errors on single datagrams are logged
			// and the loop continues.
			while (Exiting == false)
			{
				try
				{
                    byte[] receiveBytes = UDPClient.Receive(ref ipEndPoint);
                    // The sender of the last datagram is kept.
                    RemotEndPoint = ipEndPoint;
                    ReceivedData(receiveBytes, ipEndPoint);
                }
				catch (Exception e)
				{
					if (Exiting)
                    {
                        break;
                    }
                    Log.Error("updDemuxThread", 
                        "UDPDemux exception: " + e.Message);
				}
			}
		}

        private void ReceivedData(byte[] receiveBytes, System.Net.IPEndPoint remoteIpEndPoint)
        {
            // Counters are updated before validation, so they include malformed and unroutable
            // datagrams.
            UDPUnicastDemux.ReceivedBytesProperty += receiveBytes.Length;
            UDPUnicastDemux.ReceivedSegmentsProperty++;

            // 26 bytes is the minimum length accepted here; shorter datagrams are dropped before
            // any header field is read.
            if (receiveBytes.Length < 26)
            {
                Log.Error("receivedData",
                    "UdpUnicastDemux: illegal data: datagram to short");
                return;
            }
            // The header fields sit back to back: the magic value at the start, one hierarchy byte
            // after it, then the 8-byte session ID.
            uint magicNumber = (uint)ByteArraySerializer.ReadIntX(receiveBytes, 3, 0);
            int hierarchy = (int)ByteArraySerializer.ReadIntX(receiveBytes, 1, 3);
            StreamReceiver imageStream;
            // The high nibble is the hierarchy level and the low nibble is the version. For
            // example, byte 0x11 gives level 1 and version 1, the only combination accepted.
            int headerHierarchyLevel = (hierarchy & 0xf0) >> 4;
            int headerVersionLevel = (hierarchy & 0x0f);

            if (magicNumber != 6219756u)
            {
                Log.Error("receivedData",
                    "UdpUnicastDemux: illegal data: no magic");
                return;
            }

            if (headerHierarchyLevel != HeaderHierarchyLevel)
            {
                Log.Error("receivedData",
                    "UdpUnicastDemux: wrong header hierachy level");
                return;
            }

            if (headerVersionLevel != 1)
            {
                Log.Error("receivedData",
                    "UdpUnicastDemux: wrong header version level");
                return;
            }

            ulong sessionID = (ulong)ByteArraySerializer.ReadIntX(receiveBytes, 8, 4);
 
            // Calculate number of SessionIDs received in a row
            if (TempSessionID == sessionID)
            {
                ConsecutiveSessionIDs++;
            }
            else
            {
                if (ConsecutiveSessionIDs > 10)
                {
                    Log.Warn("receivedData", "SessionID: " + TempSessionID + " received for " + ConsecutiveSessionIDs + " Consecutive UDP Pakets");
                }
                TempSessionID = sessionID;
                ConsecutiveSessionIDs = 0;
            }

            WeakReference streamReference;
            lock (MediaStreams)
            {
                imageStream = MediaStreams.TryGetValue(sessionID, out streamReference) ? streamReference.Target as StreamReceiver : null;
            }
            // While running, an unknown or collected session is recorded per sender address and
            // logged. When not running, it is dropped silently.
            if (imageStream == null && RunningProperty)
            {
                InvalidSessionMgr.AddInvalidSession(remoteIpEndPoint.Address.ToString(), sessionID);
                Log.Error("receivedData", 
                    "UdpUnicastDemux: invalid sessionID " + sessionID + " from " + remoteIpEndPoint.Address);
                return;
            }
            if (imageStream == null)
            {
                return; // drop the received frame
            }
            // When the receiver's queue already holds 1400 segments, the whole backlog and the
            // current datagram are discarded rather than letting the queue grow.
            int queueLength = 1400;
            lock (QueueLock)
            {
                if (imageStream.InputQueue.Count >= queueLength)
                {
                    imageStream.InputQueue.Clear();
                    imageStream.InputQueue.TrimExcess();
                    Log.Warn("receivedData",
                        "UdpUniDemux: too many segments in input queue.  Max Queue Length: " + queueLength + " Session: " + sessionID + " Queue cleared.");
                    return;
                }

                imageStream.InputQueue.Enqueue(receiveBytes);
                // Signals the receiver that data is waiting; this happens inside QueueLock, right
                // after the enqueue.
                imageStream.DataAvailable.Set();
            }
        }

        //---------------------------------------------------------------------------------------------
        public Error SendAudioData(byte[] audioBytes, System.Net.IPEndPoint endPoint, ulong sessionID)
        {
            try
            {
                // A null endpoint sends nothing but still returns OK.
                if (endPoint != null)
                {
                    UDPClient.Send(audioBytes, audioBytes.Length, endPoint);
                }
            }
            catch (Exception e)
            {
                Log.Error(System.Reflection.MethodBase.GetCurrentMethod().Name, "Exception occured: " + e.Message);
                return new Error(ErrorCode.ERROR_DVS_AUDIO_UPLOAD_DATAGRAM_SENT_FAILED);
            }
            return Error.OK;
        }
	}
}
