/*
 * Turns an accepted socket into an SRPC service protocol. It reads the dispatcher header under a
 * 5-second receive timeout and then switches to 60 seconds for data. It builds an encrypting
 * protocol with the caller's callbacks and transformations, records the remote address and port,
 * and initializes the protocol on the socket. The returned Result is the Init outcome.
 */
using System;
using System.Net;
using System.Net.Sockets;
using SolneDor.Base;
using SolneDor.DataAccess.Srpc;

namespace SolneDor.DataAccess
{
    public static class CommunicationProtocolFactory
    {
        private static readonly int ReceiveHeaderTimeout = (int)TimeSpan.FromSeconds(5).TotalMilliseconds;
        private static readonly int ReceiveDataTimeout = (int)TimeSpan.FromSeconds(60).TotalMilliseconds;

        public static MethodResult<ICommunicationProtocol> CreateSrpcServiceCommunicationProtocol(Socket socket,
                                                                   Func<ICommunicationProtocol, byte[], GObject, MethodResult<GObject>> onRequestReceived,
                                                                   Func<byte[], byte[]> sendTransformation,
                                                                   Func<byte[], byte[]> receiveTransformation,
                                                                   Action<ICommunicationProtocol, ConnectionState> onConnectionStateChanged)
        {
            var result = new MethodResult<ICommunicationProtocol>(Error.Unknown);

            socket.ReceiveTimeout = ReceiveHeaderTimeout;
            var handshakeReqID = SocketFactory.ReadDispatcherHeaderBytes(socket);
            // A non-positive header ID means no usable handshake. The socket is closed, and the
            // result stays Error.Unknown with no protocol.
            if (handshakeReqID <= 0)
            {
                socket.Close();
                return result;
            }

            socket.ReceiveTimeout = ReceiveDataTimeout;
            var protocol = new SrpcServiceCommunicationProtocol()
            {
                ServiceID = handshakeReqID,
                OnRequestReceived = onRequestReceived,

                EncryptTraffic = true,
                SendTransformation = sendTransformation,
                ReceiveTransformation = receiveTransformation,
                ReconnectMaxRetries = 0
            };

            // The remote host and port are set only when the endpoint is an IP endpoint; otherwise
            // they are left unset.
            if (socket.RemoteEndPoint is IPEndPoint ep)
            {
                protocol.RemoteHost = ep.Address.ToString();
                protocol.RemotePort = ep.Port;
            }

            protocol.OnConnectionStateChanged = onConnectionStateChanged;
            result.Result = protocol.Init(socket);
            // If Init fails, the protocol is disposed and the result carries that error with a
            // null value.
            if (result.Result != Error.OK)
            {
                protocol.Dispose();
                protocol = null;
            }

            result.ReturnValue = protocol;

            return result;
        }
    }
}
