using System;
using System.Net.Sockets;
using System.Threading;
using SolneDor.Base;

namespace SolneDor.ServerExtensionProcessController
{
    /// <summary>
    /// An instance of this class represents a server
    /// that sends the current date and time of this machine to clients.
    /// </summary>
    /// 
    public class NetworkDateServer
    {
        private bool IsStopServer;
        
        /// <summary>
        /// This class takes care of sending the time back to the client.
        /// </summary>
        /// 
        internal class DateSender
        {
            /// <summary>
            /// This method sends the current date and time to the client.
            /// </summary>
            /// <param name="client">provides the client</param>
            /// 
            public void SendDateToClient(object client)
            {
                TcpClient tcpClient = (TcpClient)client;
                NetworkStream clientStream = tcpClient.GetStream();

                byte[] data = System.Text.Encoding.ASCII.GetBytes(System.DateTime.Now.ToString());
                clientStream.Write(data, 0, data.Length);

                clientStream.Close();
                tcpClient.Close();
            }
        }

        
        /// <summary>
        /// stops time server
        /// </summary>
        /// 
        public void StopServer()
        {
            IsStopServer = true;
        }

        /// <summary>
        /// starts time server
        /// </summary>
        /// 
        public void StartServer()
        {
            IsStopServer = false;
            while (!IsStopServer)
            {
                Thread.Sleep(1000);
            }
        }
    }
}
