#region

using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;

using SolneDor.Base.Configuration;

using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.MediaStream;

#endregion

namespace SolneDor.BusinessLogic.MediaStream
{
    /// <summary>
    /// One UDP socket, shared by the whole process, on the configured streaming port. Datagrams are
    /// sent to streams by session ID, and the streams are held only by weak references.
    /// </summary>
    public class UdpUnicastDemux : Demuxer, UDPDemux
    {
        #region Members

        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static object LockObject = new object();
        const int HEADER_HIERARCHY_LEVEL = 1;

        /// <summary>
        /// One instance of UdpDemux - use GetInstance
        /// </summary>
        private static UdpUnicastDemux UdpMulticastDemux;

        /// <summary>
        /// UDP demux port
        /// </summary>
        private static int UdpPort;

        /// <summary>
        /// UDP read datagrams thread.
        /// </summary>
        private static Thread Thread;

        /// <summary>
        /// The demux shall no receive any more datagrams. Sign to kill.
        /// </summary>
        private static bool Exiting;

        /// <summary>
        /// Physical udp client for receiving datagrams
        /// </summary>
        private static MyUDPClient UdpClient;

        /// <summary>
        /// This hashtable returns the corresponding imageStream for every session ID
        /// </summary>
        private Dictionary<ulong, WeakReference> _mediaStreams = new Dictionary<ulong, WeakReference>();

        /// <summary>
        /// Handles received datagrams that belongs no to any known session
        /// </summary>
        private IInvalidSessionManager _invalidSessionMgr;

        /// <summary>
        /// Used to recognize consecutive sessionIDs
        /// </summary>
        private ulong _tempSessionID;

        /// <summary>
        /// Determine the number of consecutive sessionIDs. Used for informative purposes
        /// </summary>
        private long _consecutiveSessionIDs;

        private IPEndPoint _remotEndPoint;

        #endregion

        #region Constructor

        private UdpUnicastDemux()
        {
            /// Konstruktor also not accessible. Use Getinstance();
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

        #region Get/Close Demux

        public static UdpUnicastDemux GetInstance()
        {
            lock (LockObject)
            {
                if (UdpMulticastDemux == null)
                {
                    // The port is read only when the first instance is created; later config
                    // changes have no effect until FreeCommonResources is called.
                    UdpPort = ConfigurationManager.Conf.StreamingPort;

                    /// Create instance of UdpDemux 
                    UdpMulticastDemux = new UdpUnicastDemux();

                    // Register this object for Applicationclose
                    UdpMulticastDemux.RegisterforApplicationClose();

                    try
                    {
                        UdpClient = new MyUDPClient(UdpPort);
                        // 20 MiB kernel buffer so bursts are not lost while the thread is busy
                        // handing datagrams to queues.
                        UdpClient.Client.ReceiveBufferSize = 20971520;
                    }
                    catch (Exception ex)
                    {
                        /// Exception should never happen 
                        /// The port should be available exclusively any time
                        Log.Error("GetInstance", "Exception in UdpUnicastDemux.GetInstance with port " + UdpPort + ": " + ex.Message);
                        // Leaves no instance behind, so the next call tries to bind the port
                        // again.
                        UdpMulticastDemux = null;
                        return UdpMulticastDemux;
                    }

                    /// Start the receiving thread
                    if (Thread != null)
                    {
                        try
                        {
                            Thread.Abort();
                        }
                        catch (Exception ex)
                        {
                            Log.Error("GetInstance", ex.Message + ex.StackTrace);
                        }
                    }                    
                    Exiting = false;
                    Thread = new Thread(UdpMulticastDemux.UdpDemuxThread);
                    Thread.Priority = ThreadPriority.Normal;
                    Thread.Name = "UDPUnicastDemux";
                    Thread.IsBackground = true;
                    Thread.Start();
                }
            }
            return UdpMulticastDemux;
        }

        /// <summary>
        /// Due to the singleton character of this class parallel request are necessary that they can be identified from a receiver.
        /// If the port is occupied from another instance, it was not possible to request this instance.
        /// The method CheckUDPPort uses a client secretly so that Port would be not occupied for then several client. 
        /// This method is necessary for example in control room that here pattern possibly occasions the start of client much of the time.
        /// </summary>
        /// <returns>Returns Error-Code if Port is occupied otherwise ERR_OK</returns>
        public static Error CheckUdpPort()
        {
            // If this process already holds the port, the test bind is skipped; it would fail
            // against our own socket.
            if (UdpMulticastDemux != null)
            {
                return Error.OK;
            }

            int port = ConfigurationManager.Conf.StreamingPort;
            try
            {
                // Test bind that is released at once. It fails when another process holds the
                // port.
                UdpClient checkUdpSocket = new UdpClient(port);
                checkUdpSocket.Close();
            }
            catch (Exception ex)
            {
                Log.Error("CheckUDPPort", "Exception in UdpDemux.CheckUDPPort with port " + port + ": " + ex.Message);
                return new Error(ErrorCode.ContentServiceDemuxSocketError);
            }

            return Error.OK;
        }

        /// <summary>
        /// Close instance of UDPDemux
        /// </summary>
        public override void FreeCommonResources()
        {
            // Set before the socket is closed, so the exception from the interrupted Receive ends
            // the thread quietly.
            Exiting = true;

            if (Thread != null)
            {
                try
                {
                    // Kill the receive thread
                    Thread.Abort();
                }
                catch
                {
                    // to be ignored
                }
            }

            if (UdpClient != null)
            {
                try
                {
                    // Close udp listener 
                    UdpClient.Close();
                }
                catch
                {
                    // to be ignored
                }
            }

            // The next GetInstance builds a new instance and opens a new socket.
            UdpMulticastDemux = null;
        }

        #endregion

        #region Open/Close ImageStream

        public bool IsSessionIDValid(ulong sessionId)
        {
            // True when the ID is not in use yet. The name means the ID is free for Open.
            lock (_mediaStreams)
            {
                return !_mediaStreams.ContainsKey(sessionId);
            }
        }

        /// <summary>
        /// Open an imageStream - registered it in mediastreamtable
        /// </summary>
        /// <param name="imageStream"></param>
        /// <param name="sessionId">refers to the image stream</param>
        /// <returns></returns>
        public bool Open(StreamReceiver imageStream, ulong sessionId)
        {
            lock (_mediaStreams)
            {
                /// Remove stream from the list if already open
                if (_mediaStreams.ContainsKey(sessionId))
                {
                    _mediaStreams.Remove(sessionId);
                }
                Log.Info("Open", "Open an stream with Session ID: " + sessionId);
                // Only a weak reference is kept; a stream that is collected without Close leaves an
                // entry whose Target is null, and its datagrams are then counted as an invalid
                // session.
                _mediaStreams.Add(sessionId, new WeakReference(imageStream));
            }

            return true;
        }

        /// <summary>
        /// Close a stream  - remove it from media stream table
        /// </summary>
        /// <param name="sessionId"></param>
        public void Close(ulong sessionId)
        {
            try
            {
                // Dictionary.Remove returns false for an unknown ID and does not throw.
                lock (_mediaStreams)
                {
                    _mediaStreams.Remove(sessionId);
                }
            }
            catch (Exception ex)
            {
                Log.Error("Close", "Exception closing imageStream: " + ex.Message);
            }
            int remaining;
            lock (_mediaStreams)
            {
                remaining = _mediaStreams.Count;
            }
            Log.Debug("Close", "remaining imageStreams: " + remaining);
        }

        #endregion

        #region Receiver Thread + Methods

        private void UdpDemuxThread()
        {
            IPEndPoint remoteIpEndPoint = new IPEndPoint(IPAddress.Any, 0);

            while (!Exiting)
            {
                try
                {
                    // Examine all the incoming data - not return until a datagram arrived
                    byte[] receiveBytes = UdpClient.Receive(ref remoteIpEndPoint);
                    // Remembers the last sender.
                    _remotEndPoint = remoteIpEndPoint;
                    ReceivedData(receiveBytes, remoteIpEndPoint);
                }
                catch (Exception ex)
                {
                    if (Exiting)
                    {
                        // We are done
                        break;
                    }

                    // Error occur
                    Log.Error("updDemuxThread", "UDPDemux exception: " + ex.Message);
                }
            }
        }

        // Copy the received data to the target ImageStream object
        // TCPIP clients are identified via their session IDs. We search
        // ImageStreams by this sessionIDs and copy the received data to it.
        private void ReceivedData(byte[] receiveBytes, IPEndPoint remoteIpEndPoint)
        {
            StreamReceiver imageStream = null;
            uint magic;     // 3 Bytes
            int frameType;
            int headerVersion;
            ulong sessionId;

            #region Short Packet size?

            // Shorter than the 26-byte header, so the fields read below would fall outside the
            // array.
            if (receiveBytes.Length < 26)
            {
                Log.Error("receivedData", "UdpUnicastDemux: illegal data: datagram to short");

                return;
            }

            #endregion

            #region Check hierachylevel in header

            // Read Magic aind validate
            magic = (uint) SolneDor.Base.ByteArraySerializer.ReadIntX(receiveBytes, 3, 0);

            // Read hierachylevel versionsnr and validate
            int hierarchyLevelVersion = (int)SolneDor.Base.ByteArraySerializer.ReadIntX(receiveBytes, 1, 3);

            // The high nibble is the hierarchy level and the low nibble the header version; both
            // must be 1, so the byte must be 0x11.
            frameType = (hierarchyLevelVersion & 0xF0) >> 4;
            headerVersion = hierarchyLevelVersion & 0x0F;

            if (magic != 6219756)
            {
                Log.Error("receivedData", "UdpUnicastDemux: illegal data: no magic");
                return;
            }

            if (frameType != HEADER_HIERARCHY_LEVEL)
            {
                Log.Error("receivedData", "UdpUnicastDemux: wrong header hierachy level");
                return;
            }

            if (headerVersion != 1)
            {
                Log.Error("receivedData", "UdpUnicastDemux: wrong header version level");
                return;
            }

            #endregion
            #region Read SessionID and find targeted imageStream

            // Read SessionID aus dem Datenstrom aus
            sessionId = (ulong)SolneDor.Base.ByteArraySerializer.ReadIntX(receiveBytes, 8, 4);

            // Counts runs of datagrams from the same session and logs runs longer than 10 when the
            // session changes.
            if (_tempSessionID == sessionId)
            {
                _consecutiveSessionIDs++;
            }
            else
            {
                // Display for logging and debugging
                if (_consecutiveSessionIDs > 10)
                {
                    Log.Warn("receivedData", "SessionID: " + _tempSessionID + " received for " + _consecutiveSessionIDs + " Consecutive UDP Pakets");
                }
                _tempSessionID = sessionId;
                _consecutiveSessionIDs = 0;
            }

            // Find corresponding ImageStream for the receied SessionID field
            WeakReference weakRef;
            lock (_mediaStreams)
            {
                if (_mediaStreams.TryGetValue(sessionId, out weakRef) && weakRef != null)
                {
                    imageStream = weakRef.Target as StreamReceiver;
                }
            }
            if (imageStream == null)
            {
                _invalidSessionMgr.AddInvalidSession(remoteIpEndPoint.Address.ToString(), sessionId);

                Log.Error("receivedData", "UdpUnicastDemux: invalid sessionID " + sessionId + " from " + remoteIpEndPoint.Address);
                return;
            }

            #endregion

            #region Queue Handling

            // 1400 queued datagrams. At about 1400 bytes each that is roughly 2 MB of backlog per
            // stream.
            int maxUdpQueueSize = 700 * 2; // 1 UDP Packet = 1400 Byte  = 22.4 MBit per Stream

            lock (imageStream.QueueLock)
            {
                if (imageStream.InputQueue.Count >= maxUdpQueueSize)
                {
                    // On overflow the whole backlog and the new datagram are dropped; the stream
                    // goes on with the next datagram that arrives.
                    imageStream.InputQueue.Clear();
                    imageStream.InputQueue.TrimExcess();

                    Log.Warn("receivedData", "UdpUniDemux: too many segments in input queue.  Max Queue Length: " + maxUdpQueueSize + " Session: " + sessionId +" Queue cleared.");
                    return;
                }

                // Copy data for ImageStream read thread
                imageStream.InputQueue.Enqueue(receiveBytes);

                // Notify read thread of new data
                imageStream.DataAvailable.Set();
            }
            #endregion
        }
        #endregion

        public Error SendAudioData(byte[] audioBytes, IPEndPoint endPoint, ulong sessionID)
        {
            try
            {
                if (endPoint != null)
                {
                    // Sends to endPoint. sessionID is not used.
                    UdpClient.Send(audioBytes, audioBytes.Length, endPoint);
                }
            }
            catch (Exception ex)
            {
                Log.Error("SendAudioData", "Exception occured: " + ex.Message);
                return new Error(ErrorCode.ContentServiceGetAudioDataError);
            }
            return Error.OK;
        }
    }
}
