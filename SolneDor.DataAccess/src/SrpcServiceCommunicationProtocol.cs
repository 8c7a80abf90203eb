/*
 * Makes the inherited protocol run over a NetworkLayerAsync that wraps its Socket in a
 * SocketAdapter and is initialized before being returned.
 */
using SolneDor.DataAccess.Srpc;

namespace SolneDor.DataAccess
{
    public class SrpcServiceCommunicationProtocol : SrpcCommunicationProtocol
    {
        protected override INetworkLayer CreateNetworkLayer()
        {
            var net = new NetworkLayerAsync();
            net.Init(new SocketAdapter(Socket), true);
            return net;
        }
    }
}
