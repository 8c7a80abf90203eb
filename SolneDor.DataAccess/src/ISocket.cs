/*
 * Mirrors a subset of Socket members: send, synchronous and asynchronous receive, close and state.
 * BeginReceive here returns void, so EndReceive gets its IAsyncResult through the callback.
 */
using System;
using System.Net.Sockets;
using System.Runtime.CompilerServices;

namespace SolneDor.DataAccess
{
    public interface ISocket
    {
        int ReceiveBufferSize { get; }
        bool Connected { get; }

        void Close();
        int Send(byte[] buffer);
        void Send(byte[] buffer, int offset, int size, SocketFlags socketFlags);
        int Receive(byte[] buffer);
        void BeginReceive(byte[] buffer, int offset, int size, SocketFlags socketFlags, AsyncCallback callback, object state);
        int EndReceive(IAsyncResult ar);
    }
}
