using System;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;


namespace SolneDor.BusinessLogic.MediaStream
{
    /// <summary>
    /// This Demuxer combines the addresses from the same ports, opening one socket instead of many
    /// </summary>
    public class UDPMulticastDemux : Demuxer, IUDPDemux
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(UDPMulticastDemux));

        // singleton instance
        private static UDPMulticastDemux MulticastDemuxEx = null;

        // key is sessionID, value is ip address of multicast group
        internal static Dictionary<ulong, string> MulticastMemberships = new Dictionary<ulong, string>();

        // key is sessionID, value is the port where the datagrams should be send to
        internal static Dictionary<ulong, int> MulticastPorts = new Dictionary<ulong, int>();

        // sessionID -> imageStream
        internal static Dictionary<ulong, IStreamReceiver<Byte[]>> ImageStreams = new Dictionary<ulong, IStreamReceiver<Byte[]>>();

        // port -> MulticastUdpReader
        internal static Dictionary<int, MulticastUdpReader> MulticastUDPReaders = new Dictionary<int, MulticastUdpReader>();

        private static object LockObject = new Object();
        private static object MultiCastLockObject = new Object();


        private UDPMulticastDemux()
        {
        }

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

        public override void FreeCommonResources()
        {
        }

        /// <summary>
        /// A session ID is valid only while no stream is registered under it.
        /// </summary>
        public bool IsSessionIDValid(ulong sessionId)
        {
            return !ImageStreams.ContainsKey(sessionId);
        }

        /// <summary>
        /// Sessions on the same port share one reader. The group is joined only by the first
        /// session using that address on that port, and left only when its last session there closes.
        /// </summary>
        public bool Open( IStreamReceiver<Byte[]> imageStream, ulong sessionID)
        {
            // ImageStreams is changed outside MultiCastLockObject.
            if (ImageStreams.ContainsKey(sessionID))
            {
                this.Close(sessionID);
            }
            ImageStreams.Add(sessionID, imageStream);

            lock (MultiCastLockObject)
            {
                // first make sure nobody else uses this sessionID as a key
                if (MulticastPorts.ContainsKey(sessionID))
                {
                    int port = MulticastPorts[sessionID];

                    MulticastPorts.Remove(sessionID);
                    // A changed port is only logged; the new port replaces the old one.
                    if (port != imageStream.Multicast.Port)
                    {
                        Log.Error("Open", "MulticastPort for SessionID " + sessionID + " changed unexpected");
                    }
                }
                MulticastPorts.Add(sessionID, imageStream.Multicast.Port);

                MulticastUdpReader udpReader = GetUdpReaderInstance(imageStream.Multicast.Port);

                // join the multicast group
                // Warning: when being part of more than 20 multicast groups, we will receive a SocketException
                if (!IsMemberOnPort(imageStream.Multicast.Address, imageStream.Multicast.Port))    // join group only once per port
                    udpReader.UDPClient.JoinMulticastGroup(IPAddress.Parse(imageStream.Multicast.Address));

                // remember multicast address
                MulticastMemberships.Add(sessionID, imageStream.Multicast.Address);
            }

            return true;
        }

        // this method should only remove one of a set of imageStreams which have the same remotehost/remoteport
        // the local port stays allocated because probably other sessions are still using it!
        public void Close(ulong sessionId)
        {
            try
            {
                lock (MultiCastLockObject)
                {
                    // Membership must be removed before the port entry, because leaving the group
                    // looks up the port by session ID.
                    RemoveMulticastMembership(sessionId);

                    if (MulticastPorts.ContainsKey(sessionId))
                    {
                        MulticastPorts.Remove(sessionId);
                    }
                }

                ImageStreams.Remove(sessionId);
            }
            catch (Exception ex)
            {
                Log.Error("[Close]", "Exception closing imageStream: " + ex.Message);
            }
            Log.Debug("[Close]", "remaining imageStreams: " + ImageStreams.Count);
        }

        /// <summary>
        /// Readers are never removed, so a port stays bound after all its sessions close.
        /// </summary>
        private MulticastUdpReader GetUdpReaderInstance(int port)
        {
            MulticastUdpReader udpReader;

            // do we already have someone listening on this port?
            if(MulticastUDPReaders.TryGetValue(port, out udpReader))
            {   // yes, just return the UdpClient
                return udpReader;
            }
            else
            {
                // no, so start listening
                udpReader = new MulticastUdpReader(port);
                MulticastUDPReaders.Add(port, udpReader);
                return udpReader;
            }
        }

        private void RemoveMulticastMembership( ulong sessionID)
        {
            // do we have a multicast group for this sessionID?
            if (MulticastMemberships.ContainsKey(sessionID))
            {   // remove multicast membership 
                string multicastAddress = MulticastMemberships[sessionID];
                MulticastMemberships.Remove(sessionID);

                int port = MulticastPorts[sessionID];

                // do we need this multicast address on this port anymore?
                if (!IsMemberOnPort(multicastAddress, port))
                {
                    // nope, this was the only one using that multicast address on this port, so remove it from the multicast group
                    // Warning: when being part of more than 20 multicast groups, we will receive a SocketException.
                    // but maybe we should care about that in the code using this class!
                    MulticastUDPReaders[port].UDPClient.DropMulticastGroup(IPAddress.Parse(multicastAddress));
                }
            }
            else
            {
                Log.Error("RemoveMulticastMembership", "UDPMultiDemux.RemoveMulticastMembership: No such SessionID in MulticastMemberships");
            }
        }

        private static bool IsMemberOnPort(string address, int port)
        {
            foreach (KeyValuePair<ulong, string> membership in MulticastMemberships)
            {
                int memberPort;
                if (membership.Value == address && MulticastPorts.TryGetValue(membership.Key, out memberPort) && memberPort == port)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A null endpoint sends nothing and still returns OK. An unknown session throws on lookup
        /// and becomes an error result.
        /// </summary>
        public Error SendAudioData(byte[] audioBytes, IPEndPoint endPoint, ulong sessionID)
        {
            try
            {
                if (endPoint != null)
                {
                    var port = MulticastPorts[sessionID];
                    MulticastUDPReaders[port].UDPClient.Send(audioBytes, audioBytes.Length, endPoint);
                }
                   
            }
            catch (Exception e)
            {
                Log.Error("SendAudioData", "Exception occured: " + e.Message);
                return new Error(ErrorCode.ONVIF_SHUTTLE_CONTROL_FUNCTIONALITY_REMOVED);
            }

            return Error.OK;
        }
    }
}
