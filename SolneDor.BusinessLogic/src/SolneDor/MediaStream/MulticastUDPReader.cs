/*
 * Receives multicast datagrams on one port in a background thread, strips a leading 12-byte sender
 * header, checks the magic value and header level, and hands the rest to every UDPMediaStream
 * whose entity ID matches and whose multicast port equals this reader's port. The constructor
 * creates the client and then starts the thread, so a failed client leaves the reader idle.
 * FreeCommonResources sets Exiting before aborting the thread and closing the socket, so that the
 * resulting exception ends the loop quietly. ReceiveCallback feeds the same ReceivedData path and
 * re-arms itself until Exiting is set.
 */
using System;
using System.Collections;
using System.Net;
using System.Reflection;
using System.Threading;
using SolneDor.Base;
using SolneDor.MediaStream;

namespace SolneDor.MediaStream
{
	/// <summary>
	/// This object reads the datagram and queues it into the queue of the right object.
	/// </summary>
	internal class MulticastUDPReader : Demuxer
	{
		private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private const int EvmenexOffset = 12;	//offset because of some propietary sender header, that needs to be stripped

		private const int HeaderHierarchyLevel = 1;
			
		/// <summary>
		/// UDP client receiving the multicast datagrams
		/// </summary>
		public MyUDPClient UDPClient;

		/// <summary>
		/// Thread is listing on UDP-Stream-port. Forwards all read Datagrams
		/// </summary>
		private Thread Thread;

		/// <summary>
		/// set to true when application is closing
		/// </summary>
		private bool Exiting;

		/// <summary>
		/// Port number on which this client should instance an UDPClient
		/// </summary>
		private int Port;

	    /// <summary>
	    /// Overwritten by each Receive with the sender of the datagram just read.
	    /// </summary>
	    protected IPEndPoint RemoteIPEndPoint = new IPEndPoint(IPAddress.Any, 0);

	    /// <summary>
		/// Constructor
		/// </summary>
		public MulticastUDPReader (int port)
		{
			// A zero or negative port is only logged; it is still passed to the client.
			if (port <= 0)
			{
				Log.Error("MulticastUDPReader", "The UDP streaming Port Number is invalid, a random port will be used. This will NOT work because the CM does not know which port we choose.");
			}

            Port = port;
            RegisterforApplicationClose();

            try
            {
                // On failure the constructor returns early: UDPClient stays null and no thread
                // starts, so nothing is ever delivered.
                UDPClient = new MyUDPClient(port);
            }
            catch (Exception e)
            {
                Log.Error("MulticastUDPReader", "Exception in UdpMulticastDemux.GetInstance with port " + port + ": " + e.Message);
                return;
            }
            Thread = new Thread(UDPDemuxThread);
            Thread.Priority = ThreadPriority.Normal;
            // A background thread does not keep the process alive on shutdown.
            Thread.IsBackground = true;
            Thread.Name = "UdpMulticastDemux";
            Thread.Start();
        }

		/// <summary>
		/// Free local resources
		/// </summary>
		public override void FreeCommonResources()
		{
			// Must be set before the abort and close, so the receive loop treats the exception
			// they cause as shutdown rather than an error.
			Exiting = true;

			if (Thread != null)
			{
				try
				{
					Thread.Abort();
				}
				catch
				{
					Log.Info("Dispose", "Exception while Thread Abort");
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
					Log.Info("Dispose", "Exception while socket close");
				}
			}
		}

		/// <summary>
		/// UDP Receive-Callback
		/// </summary>
		/// <param name="ar"></param>
		private void ReceiveCallback(IAsyncResult ar)
		{
			if (UDPClient != null)
			{
				IPEndPoint remoteIpEndPoint = new IPEndPoint(IPAddress.Any, 0);
				try
				{
					byte[] receiveBytes = UDPClient.EndReceive(ar, ref remoteIpEndPoint);
					ReceivedData(receiveBytes, remoteIpEndPoint);
				}
				catch (Exception e)
				{
					Log.Debug("ReceiveCallback", "UDPDemux exception: " + e.Message);
				}
				if (!Exiting)
				{
					// Re-arms after every datagram, including failed ones, until Exiting is set.
					UDPClient.BeginReceive(ReceiveCallback, null);
				}
			}
		}

		/// <summary>
		/// inner listining loop
		/// </summary>
		private void UDPDemuxThread()
		{
			// Receive errors are logged and receiving continues; the loop ends only on an
			// exception seen after Exiting is set.
			while (true)
			{
				try
				{
                    byte[] receiveBytes1 = UDPClient.Receive(ref RemoteIPEndPoint);
                    ReceivedData(receiveBytes1, RemoteIPEndPoint);
				}
				catch (Exception e) 
				{
					if (Exiting)
					{
						break;
					}
					Log.Error("updDemuxThread", "Exception: " + e.Message);
				}
			}
		}

		/// <summary>
		/// Process the received bytes
		/// </summary>
		/// <param name="receiveBytes1"></param>
		/// <param name="remoteIpEndPoint"></param>
		private void ReceivedData (byte[] receiveBytes1, IPEndPoint remoteIpEndPoint)
		{
			int length;
			length = receiveBytes1.Length;
			// Example: a 38-byte datagram leaves 26 bytes after the strip and passes the header
			// check below; 37 bytes leave 25 and are dropped.
			if (length <= EvmenexOffset)
			{
				Log.Error("receivedData", "UdpMulticastDemux: illegal data: datagram shorter than RTP-Header");
				return;
			}
			byte[] receiveBytes;
			receiveBytes = new byte[receiveBytes1.Length - EvmenexOffset];
			System.Array.Copy(receiveBytes1, EvmenexOffset, receiveBytes, 0, length - EvmenexOffset);
			length = length - EvmenexOffset;
			if (receiveBytes.Length < Constants.UDPHHeaderLen)
			{
				Log.Error("receivedData", "UdpMultiDemux: illegal data: datagram to short");
				return;
			}
			UInt32 MediaStreamMagicNr;
			MediaStreamMagicNr = (UInt32)ByteArraySerializer.ReadIntX(receiveBytes, 3, 0);
			int RSKVersion;
			// The header level is the high nibble of byte 3; for example, a byte of 0x1A gives
			// level 1.
			RSKVersion = ((int)ByteArraySerializer.ReadIntX(receiveBytes, 1, 3) & 0xF0) >> 4;
            if (MediaStreamMagicNr != Constants.MagicV6)
			{
				Log.Error("receivedData", "MulticastUDPREader: illegal data: no magic");
				return;
			}
			if (RSKVersion != HeaderHierarchyLevel)
			{
				Log.Error("receivedData", "MulticastUDPREader: wrong header hierarchy level");
				return;
			}
            
			long EntityID;
			// Every matching stream receives a reference to the same stripped byte array.
			EntityID = ByteArraySerializer.ReadIntX(receiveBytes, 8, 4);
			foreach (UDPMediaStream mediaStream in UDPMulticastDemux.ImageStreams.Values)
			{
				// A null entry drops the datagram for all streams, including ones not yet visited.
				if (mediaStream == null) 
				{
					Log.Error("receivedData", "MulticastUDPREader: invalid mediaStream from " + remoteIpEndPoint.Address);
					return;
				}
				if (mediaStream.EntityID == EntityID) 
				{
					ulong SessionID;
					SessionID = mediaStream.SessionID;
					ByteArraySerializer.ReadIntX(receiveBytes, 2, EvmenexOffset);
					if (mediaStream.Multicast.Port != Port)
					{
						Log.Debug("receivedData", "MulticastUDPREader: invalid Port for sessionID " + SessionID + " Expected: " + mediaStream.Multicast.Port + " Actual: " + Port);
					}
					else
					{
						int MaxQueueLen = Constants.MaxUPDQueueLen;
						// At 1400 entries the whole queue is emptied and its capacity released,
						// and this datagram is dropped too.
						if (mediaStream.InputQueue.Count >= MaxQueueLen)
						{
							mediaStream.InputQueue.Clear();
							mediaStream.InputQueue.TrimExcess();
							Log.Warn("receivedData", "MulticastUDPREader: too many segments in input queue.  Max Queue Length: " + MaxQueueLen + " Session: " + SessionID + " Queue cleared.");
							return;
						}
						mediaStream.InputQueue.Enqueue(receiveBytes);
						// Wakes the stream's consumer that waits for queued segments.
						mediaStream.DataAvailable.Set();
					}
				}
			}
		}
	}

}
