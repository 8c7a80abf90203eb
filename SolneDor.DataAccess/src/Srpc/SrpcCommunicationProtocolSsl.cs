using System.Net.Security;
using System.Net.Sockets;
using SolneDor.Base;


namespace SolneDor.DataAccess.Srpc
{
    /// <summary>
    /// basically does the same as SrpcCommunicationProtocol except it encrypts the connection by using SSL
    /// </summary>
    public class SrpcCommunicationProtocolSsl : SrpcCommunicationProtocol
    {
        /// <summary>
        /// Set by CreateSocket and read by CreateNetworkLayer, so the two must run in that order
        /// for each connection, as Init and Reconnect do.
        /// </summary>
        private SslStream _stream;

        /// <inheritdoc />
        public SrpcCommunicationProtocolSsl() : base(SrpcVersion.Current)
        {
        }

		protected override Socket CreateSocket()
		{
			var socketAndStream = SocketFactory.CreateConnectedSslSrpcSocket(RemoteHost, RemotePort, ServiceID);
			_stream = socketAndStream.Item2;
			return socketAndStream.Item1;
		}

		/// <summary>
		/// Uses the stream from the latest CreateSocket so that traffic goes through SSL and not
		/// the raw socket.
		/// </summary>
		protected override INetworkLayer CreateNetworkLayer()
		{
			var netLayer = new NetworkLayerSsl();
			netLayer.Init(Socket, _stream);
			return netLayer;
		}
    }
}
