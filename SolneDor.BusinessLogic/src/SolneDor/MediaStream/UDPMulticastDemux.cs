/*
 * Lets many sessions share one UDP socket per multicast port. Open records the session's stream,
 * port and address in static maps, reuses or creates the reader for the port, and joins the group
 * only when no other session holds that address on that port; Close undoes this and drops the
 * group once its last session leaves. A session's port entry must outlive its membership, as
 * membership removal and audio sending both look it up. The port, membership and reader maps
 * change under MultiCastLockObject; ImageStreams changes outside it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;

using System.Reflection;
using SolneDor.BusinessLogic;
using SolneDor.Base;
using SolneDor.BusinessLogic.MediaStream;

namespace SolneDor.MediaStream
{
    public class UDPMulticastDemux : Demuxer, UDPDemux
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Created once by GetInstance and kept for the life of the process.
        /// </summary>
        private static UDPMulticastDemux MulticastDemuxEx = null;

        // sessionID->multicastIP
        internal static Dictionary<ulong, string> MulticastMemberships = new Dictionary<ulong, string>();
        // sessionID->multicastport
        internal static Dictionary<ulong, int> MulticastPorts = new Dictionary<ulong, int>();
        // sessionID->imagestream
        internal static Dictionary<ulong, StreamReceiver> ImageStreams = new Dictionary<ulong, StreamReceiver>();
        //port->MulticastUDPReader
        internal static Dictionary<int, MulticastUdpReader> MulticastUDPReaders = new Dictionary<int, MulticastUdpReader>();
        
        /// <summary>
        /// LockObject guards only singleton creation; MultiCastLockObject guards the port,
        /// membership and reader maps.
        /// </summary>
        private static object LockObject = new object();
        private static object MultiCastLockObject = new object();

        private UDPMulticastDemux(){}

        /// <summary>
        /// The lock makes creation and the Exit registration happen once even if several threads
        /// call this at the same time.
        /// </summary>
        public static UDPMulticastDemux GetInstance()
        {
            lock (LockObject)
            {
                if (MulticastDemuxEx == null)
                {
                    MulticastDemuxEx = new UDPMulticastDemux();
                    MulticastDemuxEx.RegisterforApplicationClose();
                }                
            }
            return MulticastDemuxEx;
        }

        #region CommonResource

        /// <summary>
        /// Reached through the base Exit handler; nothing is released here.
        /// </summary>
        public override void FreeCommonResources()
        {
        }

        #endregion CommonResource

        #region connect

        /// <summary>
        /// True only when no stream is registered under the ID, so an ID is valid before Open and
        /// again after Close.
        /// </summary>
        public bool IsSessionIDValid(ulong sessionId)
        {
            return !ImageStreams.ContainsKey(sessionId);
        }

        public bool Open(StreamReceiver imageStream, ulong sessionID)
        {
            // Reopening an ID closes it first, clearing its stream, port and membership so the
            // Adds below do not throw on a duplicate key.
            if (ImageStreams.ContainsKey(sessionID))
            {
                Close(sessionID);
            }
            ImageStreams.Add(sessionID, imageStream);

            lock (MultiCastLockObject)
            {
                // Normally absent after Close; a leftover entry is removed so Add cannot throw,
                // and a port change is logged.
                if (MulticastPorts.ContainsKey(sessionID))
                {
                    int oldPort = MulticastPorts[sessionID];
                    MulticastPorts.Remove(sessionID);

                    if (oldPort != imageStream.Multicast.Port)
                        Log.Error("Open", "MulticastPort for SessionID " + sessionID + " changed unexpected");
                }
                MulticastPorts.Add(sessionID, imageStream.Multicast.Port);

                //Get Multicast UDPReader, eventually register new (opens and binds UDP Port)
                var udpMulticastClient = GetUdpReaderInstance(imageStream.Multicast.Port);
                
                // The group is joined only for the first session using this address on this port;
                // later sessions just record the membership so the group is dropped only when the
                // last one leaves.
                if (!MulticastMemberships.Any(m => m.Value == imageStream.Multicast.Address && MulticastPorts[m.Key] == imageStream.Multicast.Port))
                    udpMulticastClient.UDPClient.JoinMulticastGroup(IPAddress.Parse(imageStream.Multicast.Address));
                // Added after the check so this session does not count itself; every membership
                // needs a port entry, or the lookup in the check throws. Example: sessions A and B
                // on one address and port, A joins, B only records; closing A keeps the group,
                // closing B drops it.
                MulticastMemberships.Add(sessionID, imageStream.Multicast.Address);
            }
            return true;
        }

        /// <summary>
        /// Get a new MulticastUDPReader which is unique for one port. If the Port is already in use the registered MulticastUDPReader is returned.
        /// </summary>
        private MulticastUdpReader GetUdpReaderInstance(int port)
        {
            // Called under MultiCastLockObject from Open, so sessions on the same port share one
            // reader.
            if (MulticastUDPReaders.ContainsKey(port))
            {
                return MulticastUDPReaders[port];
            }
            else
            {
                var newMulticastUdpReader = new MulticastUdpReader(port);
                MulticastUDPReaders.Add(port, newMulticastUdpReader);
                return newMulticastUdpReader;
            }
        }

        /// <summary>
        /// Errors are logged, not thrown; if membership removal throws, this ID's port and stream
        /// entries stay.
        /// </summary>
        public void Close(ulong sessionId)
        {
            try
            {
                lock (MultiCastLockObject)
                {
                    // Must run before the port entry is removed, since it reads this session's
                    // port.
                    RemoveMulticastMembership(sessionId);
                    if (MulticastPorts.ContainsKey(sessionId))
                    {
                        MulticastPorts.Remove(sessionId);
                    }
                }
                ImageStreams.Remove(sessionId);
            }
            catch (Exception e)
            {
                Log.Error("[Close]", "Exception closing imageStream: " + e.Message);
            }

            Log.Debug("[Close]", "remaining imageStreams: " + ImageStreams.Count);
        }

        /// <summary>
        /// Removes the UDP MulticastMembership for a SessionID. Hereby the UDP Membership is only removed, if its the last SessionID left with this Membership. Precondition: locked by MultiCastLockObject
        /// </summary>
        private void RemoveMulticastMembership(ulong sessionID)
        {
            if (MulticastMemberships.ContainsKey(sessionID))
            {
                string multicastAddress = MulticastMemberships[sessionID];
                // Removed before the check below so only other sessions are counted.
                MulticastMemberships.Remove(sessionID);

                int port = MulticastPorts[sessionID];
                //If its the last user for this membership: remove Membership, else keep it
                if (!MulticastMemberships.Any(m => m.Value == multicastAddress && MulticastPorts[m.Key] == port))
                {
                    MulticastUDPReaders[port].UDPClient.DropMulticastGroup(IPAddress.Parse(multicastAddress));
                }
            }
            else
            {
                Log.Error("RemoveMulticastMembership", "UDPMultiDemux.RemoveMulticastMembership: No such SessionID in MulticastMemberships");
            }
        }

        #endregion connect

        #region send

        /// <summary>
        /// Sends on the socket of the session's multicast port. A null endpoint sends nothing and
        /// returns OK; an unknown session ID fails the port lookup and returns a connection error.
        /// </summary>
        public SolneDor.Base.Error SendAudioData(byte[] audioBytes, IPEndPoint endPoint, ulong sessionID)
        {
            try
            {
                if (endPoint != null)
                {
                    int port = MulticastPorts[sessionID];
                    MulticastUDPReaders[port].UDPClient.Send(audioBytes, audioBytes.Length, endPoint);
                }
            }
            catch (Exception e)
            {
                Log.Error("SendAudioData", "Exception occured: " + e.Message);
                return new Error(ErrorCode.Generic_ConnectionError);
            }
            return Error.OK;
        }

        #endregion send
    }
}
