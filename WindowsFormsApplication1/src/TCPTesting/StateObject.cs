/*
 * Bundles a socket, a 256-byte buffer and a StringBuilder into one state object.
 */
using System.Text;
using System.Net.Sockets;

namespace TCPTesting
{
    public class StateObject
    {
        public Socket workSocket = null;
        public const int BufferSize = 256;
        public byte[] buffer = new byte[BufferSize];
        public StringBuilder sb = new StringBuilder();
    }
}
