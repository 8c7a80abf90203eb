// Test stand-in for the recorder's central event service: a TCP server on 127.0.0.1 (free port)
// that greets each client, checks its sign-in against the users it holds, answers the status
// condenser and status list requests (the list holds every object published so far) and sends each
// published object to the signed-in clients as a bubble. Its messages end with a NUL.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;

namespace NetDVMSAdapter.Tests
{
    public class CentralServerStandIn : IDisposable
    {
        readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        readonly List<NetworkStream> _signedIn = new List<NetworkStream>();
        public readonly Dictionary<string, string> Users = new Dictionary<string, string>();
        readonly List<string> _objects = new List<string>();
        public readonly int Port;

        public CentralServerStandIn()
        {
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true }.Start();
        }

        /// <summary>
        /// An object holding one element, such as a camera, in a state.
        /// </summary>
        public static string Holding(string classification, string guid, string status)
        {
            return "<object><object><classification>" + classification + "</classification><guid>" + guid + "</guid><status>" + status + "</status></object></object>";
        }

        void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = _listener.AcceptTcpClient();
                    new Thread(() => Serve(client.GetStream())) { IsBackground = true }.Start();
                }
            }
            catch (Exception) { }
        }

        void Serve(NetworkStream stream)
        {
            try
            {
                Send(stream, "<hello/>");
                var login = new XmlDocument();
                login.LoadXml(Read(stream));
                string password;
                if (!Users.TryGetValue(login.SelectSingleNode("//login/user").InnerText, out password) || password != login.SelectSingleNode("//login/pass").InnerText)
                {
                    Send(stream, "<reply>Logon Failed</reply>");
                    return;
                }
                Send(stream, "<reply>Logon OK</reply>");
                Read(stream);
                Send(stream, "<reply><object><classification>StatusCondenser</classification></object></reply>");
                Read(stream);
                lock (this)
                {
                    Send(stream, "<reply><object><statuslist>" + string.Concat(_objects) + "</statuslist></object></reply>");
                    _signedIn.Add(stream);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Keeps the object and sends it in a bubble to every signed-in client.
        /// </summary>
        public void Publish(string objectXml)
        {
            lock (this)
            {
                _objects.Add(objectXml);
                foreach (NetworkStream stream in _signedIn)
                    Send(stream, "<bubble><source>" + objectXml + "</source></bubble>");
            }
        }

        static void Send(NetworkStream stream, string body)
        {
            byte[] bytes = Encoding.ASCII.GetBytes("<?xml version=\"1.0\"?><zaldaliaSurveillance>" + body + "</zaldaliaSurveillance>\0");
            stream.Write(bytes, 0, bytes.Length);
        }

        static string Read(NetworkStream stream)
        {
            var text = new StringBuilder();
            var buffer = new byte[1024];
            while (!text.ToString().Contains("</zaldaliaSurveillance>"))
            {
                int read = stream.Read(buffer, 0, buffer.Length);
                if (read == 0)
                    throw new SocketException();
                text.Append(Encoding.ASCII.GetString(buffer, 0, read));
            }
            return text.ToString();
        }

        public void Dispose()
        {
            _listener.Stop();
            lock (this)
                foreach (NetworkStream stream in _signedIn)
                    stream.Close();
        }
    }
}
