/*
 * Switches the connection to SSL: CreateSocket keeps the SslStream from the factory's socket pair,
 * and CreateNetworkLayer, which the base class calls after CreateSocket, hands socket and stream
 * to an SSL network layer.
 */
using System.Net.Security;
using System.Net.Sockets;
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    public class SrpcCommunicationProtocolSsl : SrpcCommunicationProtocol
    {
        private SslStream _stream;

        protected override Socket CreateSocket()
        {
            var socket = SocketFactory.CreateConnectedSslSrpcSocket(RemoteHost, RemotePort, ServiceID);
            _stream = socket.Item2;
            return socket.Item1;
        }

        protected override NetworkLayer CreateNetworkLayer()
        {
            var networkLayer = new NetworkLayerSslImpl();
            networkLayer.Init(Socket, _stream);
            return networkLayer;
        }
    }
}
