using System;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using SolneDor.Base;
using SolneDor.DataAccess.Certificate;

namespace SolneDor.DataAccess
{
    /// <summary>
    /// Opens connections to a dispatcher (the core server or a service in service mode). Each
    /// connection starts with a dispatcher header that says what the connection carries and for
    /// which service or entity: protocol 4 bytes, service id 8, session id 8, demux id 8.
    /// </summary>
    public static class SocketFactory
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(SocketFactory));

        private const int DISPATCHER_HEADER_SIZE = 28;

        public enum ConnectionProtocol
        {
            Srpc = 1,
            MediaStream = 2,
            Hierarchy = 3
        }

        public static byte[] CreateDispatcherHeaderBytes(long serviceID, ConnectionProtocol protocol, long sessionID, long demuxID)
        {
            var header = new byte[DISPATCHER_HEADER_SIZE];
            var offset = 0;
            ByteArraySerializer.PutInt4(ref header, ref offset, (int)protocol);
            ByteArraySerializer.PutInt8(ref header, ref offset, serviceID);
            ByteArraySerializer.PutInt8(ref header, ref offset, sessionID);
            ByteArraySerializer.PutInt8(ref header, ref offset, demuxID);
            return header;
        }

        /// <summary>
        /// Reads the dispatcher header of an accepted Srpc connection and returns its service id.
        /// A short or closed read, a read timeout or another protocol give -1.
        /// </summary>
        public static long ReadDispatcherHeaderBytes(Socket socket)
        {
            var header = new byte[DISPATCHER_HEADER_SIZE];
            try
            {
                var received = 0;
                while (received < header.Length)
                {
                    var count = socket.Receive(header, received, header.Length - received, SocketFlags.None);
                    if (count == 0)
                    {
                        return -1;
                    }
                    received += count;
                }
            }
            catch (Exception e)
            {
                Log.Info("ReadDispatcherHeaderBytes", e.GetType().Name + ": " + e.Message);
                return -1;
            }

            var offset = 0;
            if (ByteArraySerializer.ReadInt4(header, ref offset) != (int)ConnectionProtocol.Srpc)
            {
                return -1;
            }
            return ByteArraySerializer.ReadInt8(header, ref offset);
        }

        /// <summary>
        /// Connects and sends the Srpc dispatcher header for the service. Returns null when no
        /// address of the host accepts the connection.
        /// </summary>
        public static Socket CreateConnectedSrpcSocket(string host, int port, long serviceID)
        {
            IPAddress[] addresses;
            try
            {
                addresses = IPAddress.TryParse(host, out var address) ? new[] { address } : Dns.GetHostAddresses(host);
            }
            catch (Exception e)
            {
                Log.Info("CreateConnectedSrpcSocket", host + ": " + e.Message);
                return null;
            }

            foreach (var address in addresses)
            {
                var socket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
                try
                {
                    socket.Connect(address, port);
                    socket.Send(CreateDispatcherHeaderBytes(serviceID, ConnectionProtocol.Srpc, 0, 0));
                    return socket;
                }
                catch (SocketException e)
                {
                    Log.Info("CreateConnectedSrpcSocket", $"{address}:{port}: {e.Message}");
                    socket.Close();
                }
            }
            return null;
        }

        /// <summary>
        /// As CreateConnectedSrpcSocket, then TLS over the connection; the server certificate must
        /// pass the certificate validator. A refused certificate throws AuthenticationException.
        /// </summary>
        public static Tuple<Socket, SslStream> CreateConnectedSslSrpcSocket(string host, int port, long serviceID)
        {
            var socket = CreateConnectedSrpcSocket(host, port, serviceID);
            if (socket == null)
            {
                return new Tuple<Socket, SslStream>(null, null);
            }

            var validator = CertificateValidatorFactory.GetCertificateValidator(new System.IO.Abstractions.FileSystem());
            var stream = new SslStream(new NetworkStream(socket, false), false, (sender, certificate, chain, errors) => validator.ValidateCertificate(certificate));
            try
            {
                stream.AuthenticateAsClient(host);
            }
            catch (Exception)
            {
                stream.Dispose();
                socket.Close();
                throw;
            }
            return new Tuple<Socket, SslStream>(socket, stream);
        }
    }
}
