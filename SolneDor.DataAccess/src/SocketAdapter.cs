/*
 * Exposes a System.Net.Sockets.Socket through ISocket by forwarding each member directly to the
 * wrapped socket, so code depending on ISocket need not hold a Socket itself. The adapter keeps no
 * state of its own, and exceptions from the socket reach the caller unchanged.
 */
using System;
using System.Net.Sockets;

namespace SolneDor.DataAccess
{
    public class SocketAdapter : ISocket
    {
        private readonly Socket _socket;

        public SocketAdapter(Socket socket)
        {
            _socket = socket;
        }
        public int ReceiveBufferSize => _socket.ReceiveBufferSize;
        public bool Connected => _socket.Connected;

        public void Close()
        {
            _socket.Close();
        }
        public int Send(byte[] buffer)
        {
            return _socket.Send(buffer);
        }
        /// <summary>
        /// Unlike the single-argument Send, this overload drops the byte count that Socket.Send
        /// returns.
        /// </summary>
        public void Send(byte[] buffer, int offset, int size, SocketFlags socketFlags)
        {
            _socket.Send(buffer, offset, size, socketFlags);
        }
        public int Receive(byte[] buffer)
        {
            return _socket.Receive(buffer);
        }
        public void BeginReceive(byte[] buffer, int offset, int size, SocketFlags socketFlags, AsyncCallback callback, object state)
        {
            _socket.BeginReceive(buffer, offset, size, socketFlags, callback, state);
        }
        public int EndReceive(IAsyncResult ar)
        {
            return _socket.EndReceive(ar);
        }
    }
}
