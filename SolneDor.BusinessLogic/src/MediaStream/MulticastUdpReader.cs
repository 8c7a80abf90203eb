/*
 * Receives UDP datagrams on one port on a background thread and hands valid ones to the matching
 * media streams. Each datagram loses its 12-byte prefix, and the 26-byte header behind it must
 * carry the sync constant and a hierarchy nibble of 1. The 8-byte entity ID at offset 4 is
 * compared with every stream in UDPMulticastDemux.ImageStreams. The payload, header included, is
 * enqueued to each stream whose entity ID matches and whose multicast port equals this reader's
 * port. The constructor registers for application exit, so FreeCommonResources sets _exiting,
 * stops the thread and closes the socket.
 */
using System;
using System.Threading;
using SolneDor.Base;
using System.Windows.Threading;
using System.Net.Sockets;
using System.Net;

namespace SolneDor.BusinessLogic.MediaStream
{
    /// <summary>
    /// Reads UDP multicast datagrams, checks their header and passes them
    /// to the media streams of the matching entity
    /// </summary>
    internal class MulticastUdpReader : Demuxer
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(MulticastUdpReader));

        private const int DatagramPrefixLength = 12; // the first 12 bytes of each datagram are skipped
        /// <summary>
        /// The layer 1 header contains 4 Bit version (currently 1), 
        /// 4 bits length, 6 bits frame type (reserved) and 2 bits extension type (reserved)
        /// </summary>
        private const int HeaderHierarchyLevel = 1;

        /// <summary>
        /// Stays null if the socket cannot be created; then no receive thread is started.
        /// </summary>
        public MyUDPClient UDPClient;

        private Thread _thread;
        /// <summary>
        /// Set by FreeCommonResources so the receive loop can tell a shutdown exception from a real
        /// error.
        /// </summary>
        private bool _exiting;

        /// <summary>
        /// Compared against each stream's multicast port; a stream on another port never gets this
        /// reader's data.
        /// </summary>
        private int _port;

        /// <summary>
        /// Member to save the info of remote endpoint (from CM in this case).
        /// </summary>
        protected IPEndPoint RemoteIPEndPoint = new IPEndPoint(IPAddress.Any, 0);

        public MulticastUdpReader(int port)
        {
            // A port of zero or less is only logged; the constructor carries on with it.
            if (port <= 0)
            {
                Log.Error("MulticastUdpReader", "The UDP streaming Port Number is invalid, a random port will be used. This will NOT work because the CM does not know which port we choose.");
            }

            _port = port;

            // Registered before the socket is created, which is harmless because
            // FreeCommonResources checks both the thread and the client for null.
            RegisterforApplicationClose();

            try
            {
                UDPClient = new MyUDPClient(port);
            }
            catch (Exception ex)
            {
                Log.Error("MulticastUdpReader", "Exception in UdpMulticastDemux.GetInstance with port " + port + ": " + ex.Message);
                // Returning here leaves _thread null, so no receive loop runs for this instance.
                return;
            }

            if (_thread == null)
            {
                // As a background thread it does not keep the process alive on exit.
                _thread = new Thread(UdpDemuxThread)
                {
                    Priority = ThreadPriority.Normal,                
                    IsBackground = true,                             
                    Name = "UdpMulticastDemux"                       
                };
                _thread.Start();
            }
        }
        public override void FreeCommonResources()
        {
            // Set before the abort and close, so the exception they cause in Receive ends the loop
            // instead of being logged as an error.
            _exiting = true;
            if (_thread != null)
            {
                try
                {
                    // A failure here is logged at info level and the client is still closed below.
                    _thread.Abort();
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
        /// UDP read-Thread, gets started by Demux-Constructor
        /// </summary>
        private void UdpDemuxThread()
        {
            // The loop ends only through the break when an exception arrives after _exiting is
            // set; any other exception is logged and receiving goes on.
            for (;;) 
            {
                try
                {
                    // Receive overwrites RemoteIPEndPoint with the sender of this datagram.
                    byte[] receiveBytes = UDPClient.Receive(ref RemoteIPEndPoint);

                    ReceivedData(receiveBytes, RemoteIPEndPoint); 
                }
                catch (Exception e)
                {
                    if (_exiting)
                        break;
                    Log.Error("updDemuxThread", "Exception: " + e.Message); 
                }                
          } // end of while
        } // end of UDPDemux_Thread


        private void ReceivedData(byte[] receiveBytes1, IPEndPoint remoteIpEndPoint)
        {
            int iLen = receiveBytes1.Length;

            // A datagram must hold more than the 12 prefix bytes to be looked at.
            if (iLen <= DatagramPrefixLength)
            {	// UDP-Header ist immer 12 Byte lang
                Log.Error("receivedData", "UdpMulticastDemux: illegal data: datagram shorter than RTP-Header");
                return;
            }

            // Strips the prefix, for example a 50-byte datagram becomes a 38-byte buffer.
            byte[] receiveBytes = new byte[receiveBytes1.Length - DatagramPrefixLength];
            Array.Copy(receiveBytes1, DatagramPrefixLength, receiveBytes, 0, iLen - DatagramPrefixLength);

            // With the 12-byte prefix, a datagram needs at least 38 bytes to pass this check.
            if (receiveBytes.Length < 26)
            {	// LongHeader hat fix 26Bytes
                Log.Error("receivedData", "UdpMultiDemux: illegal data: datagram to short");
                return;
            }

            // Bytes 0 to 2 hold the sync value; the upper nibble of byte 3 is the hierarchy
            // length, so 0x13 gives (0x13 & 0xf0) >> 4 = 1 and passes.
            var svalue = (uint)ByteArraySerializer.ReadIntX(receiveBytes, 3, 0);
            var shortHeader = (int)ByteArraySerializer.ReadIntX(receiveBytes, 1, 3);
            var lenHeader = (shortHeader & 0xf0) >> 4; 	// immer nur 1 lang

            // Sync-Konstante überprüfen
            if (svalue != 0x5ee896)
            {
                Log.Error("receivedData", "MulticastUDPREader: illegal data: no magic");
                return;
            }
            if (lenHeader != HeaderHierarchyLevel)
            {
                Log.Error("receivedData", "MulticastUDPREader: wrong header hierarchy level");
                return;
            }
            // usable UDP data -> collect it
            var longValue = ByteArraySerializer.ReadIntX(receiveBytes, 8, 4);
            // A datagram can reach several streams if they share the entity ID.
            foreach (IStreamReceiver<byte[]> stream in UDPMulticastDemux.ImageStreams.Values)
            {
                var mc = (UDPMediaStream)stream;
                if (mc == null)
                {
                    Log.Error("receivedData", "MulticastUDPREader: invalid mediaStream from " + remoteIpEndPoint.Address);
                    // Returning stops the whole loop, so streams after this entry do not get the
                    // datagram.
                    return;
                }
                if (mc.EntityID == longValue)
                {
                    var sessionId = mc.SessionID;

                    // A stream with the matching entity but another port is skipped with only a
                    // debug log.
                    if (mc.Multicast.Port != _port)
                    {
                        Log.Debug("receivedData", "MulticastUDPREader: invalid Port for sessionID " + sessionId + " Expected: " + mc.Multicast.Port + " Actual: " + _port);
                        continue;
                    }

                    // The enqueued buffer still begins with the 26-byte header.
                    mc.EnqueueFrame(receiveBytes);
                }
            }
        }
    }
}
