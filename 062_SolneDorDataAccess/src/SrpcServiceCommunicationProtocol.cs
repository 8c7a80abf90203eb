using System.Net.Sockets;

namespace SolneDor.DataAccess
{
    public class SrpcServiceCommunicationProtocol : SrpcCommunicationProtocol
    {
        /// <summary>
        /// The service side runs the asynchronous network layer on the accepted socket.
        /// </summary>
        protected override NetworkLayer CreateNetworkLayer()
        {
            var net = new NetworkLayerAsync();
            net.Init(Socket, true);
            return net;
        }
    }
}
