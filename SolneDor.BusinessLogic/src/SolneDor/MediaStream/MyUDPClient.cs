/*
 * Opens a UDP client on the given port and sets its socket receive buffer to 5 MiB (5,242,880
 * bytes).
 */
using System.Net.Sockets;

namespace SolneDor.MediaStream
{
	public class MyUDPClient : UdpClient
	{
		public MyUDPClient(int port) : base(port)
		{
			Client.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, 4);
			Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, 1024 * 1024 * 5);
			Client.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, 4);
		}
	}
}
