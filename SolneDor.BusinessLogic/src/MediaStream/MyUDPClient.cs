using System.Net.Sockets;

namespace SolneDor.BusinessLogic.MediaStream
{
    public class MyUDPClient : UdpClient
    {
        public MyUDPClient(int port)
            : base(port)
        {
            // The get calls only read the value and have no effect on the buffer.
            Client.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, 4); // Get the previous recvBufferSize value.
            // 5 MB receive buffer (5 * 1024 * 1024) absorbs bursts of datagrams while the reader
            // thread is busy.
            Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, 5242880); // Set it to 5 MB
            Client.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, 4); // Get the new recvBufferSize value.
        }
    }
}
