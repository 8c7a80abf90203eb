/*
 * Sends a text command over TCP to a port derived from a configuration number and returns the
 * first non-empty chunk of the reply, or an empty string if the command is under two characters,
 * the connection fails or nothing arrives.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace SolneDor.Base
{
    public static class ExtensionCommands
    {
        public static string WriteAndReadCommands(string messageIn, int ConfigID, string ip)
        {
            IPAddress _host = System.Net.IPAddress.Parse(ip);
            // The port is offset by the ID; for example, ConfigID 3 gives port 60804.
            int _port = 60801 + ConfigID;
            string _read = string.Empty;

            if (messageIn.Length < 2)
                return _read;

            IPEndPoint com = new IPEndPoint(_host, _port);

            TcpClient client;
            // An IPv6 endpoint needs a client created for that address family.
            if (com.AddressFamily == AddressFamily.InterNetworkV6)
            {
                client = new TcpClient(AddressFamily.InterNetworkV6);
            }
            else
            {
                client = new TcpClient();
            }

            try
            {
                client.SendTimeout = 2000;
                client.Connect(com);
            }
            catch
            {
                return "";
            }
            NetworkStream ns = client.GetStream();
            // The reply is decoded with the same default encoding.
            byte[] msgRequest = Encoding.Default.GetBytes(messageIn);
            ns.Write(msgRequest, 0, msgRequest.Length);
            ns.Flush();
            byte[] bytesFrom = new byte[4096];
            int read;
            bool enough = true;
            while (enough)
            {
                read = 0;
                try
                {
                    read = ns.Read(bytesFrom, 0, 4096);
                }
                catch
                {
                    break;
                }
                if (read == 0) break;
                // The loop ends after the first non-empty read, so at most 4096 bytes of the reply
                // are returned.
                _read = Encoding.Default.GetString(bytesFrom, 0, read);
                if (_read.Length > 0)
                {
                    enough = false;
                    break;
                }
            }
            ns.Close();
            client.Close();
            return _read;
        }
    }
}
