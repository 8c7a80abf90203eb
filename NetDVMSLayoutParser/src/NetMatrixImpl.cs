/*
 * Listens on a TCP port for push-video commands and hands two strings, which the delegate names
 * strPass and strGuid, to OnNewCommand. Start binds every IPv4 interface and begins an accept
 * loop. OnAccept gives each connection its own buffer and re-arms the accept. OnReceive appends
 * incoming ASCII until the text holds the end marker, then closes the connection and splits the
 * message on '+'. Two message shapes are handled: one in plain fields and one with a shifted-byte
 * segment. Callbacks run on socket completion threads, so OnNewCommand may be called on a thread
 * other than the one that called Start.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace NetDVMSLayoutParser
{
    public class NetMatrixImpl
    {
        public delegate void NewCommand(string strPass, string strGuid);
        public NewCommand OnNewCommand = null;

        string m_strPassword = "";
        int m_iPort = -1;

        Socket m_serverSocket;
        /// <summary>
        /// Exceptions from socket creation, bind or listen, such as a port already in use, reach
        /// the caller. The backlog holds up to 5 pending connections.
        /// </summary>
        public void Start(int iPort, string strPassword)
        {
            m_strPassword = strPassword;
            m_iPort = iPort;
            try
            {
                m_serverSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                m_serverSocket.Bind(new IPEndPoint(IPAddress.Any, iPort));
                m_serverSocket.Listen(5);
                m_serverSocket.BeginAccept(new AsyncCallback(OnAccept), this);
            }
            catch (Exception)
            {
                throw;

            }
        }
        /// <summary>
        /// Closing the listener makes the pending accept callback fail; that failure and the re-arm
        /// attempt are both caught in OnAccept.
        /// </summary>
        public void Stop()
        {
            try
            {
                if (m_serverSocket != null)
                {
                    m_serverSocket.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Per-connection receive state: the text decoded so far, the socket, and how many bytes of
        /// the 1024-byte buffer are filled. Each read lands after m_iBytesRead, so one message is
        /// limited to the buffer size.
        /// </summary>
        class ZaldaliaMatrixClient
        {
            public string m_strInbound = null;
            public Socket m_clientSocket = null;
            public int m_iBytesRead = 0;
            public byte[] m_inBuffer = new byte[1024];
        }
        void OnAccept(IAsyncResult res)
        {
            try
            {
                Socket clientSocket = m_serverSocket.EndAccept(res);

                ZaldaliaMatrixClient client = new ZaldaliaMatrixClient();
                client.m_clientSocket = clientSocket;
                clientSocket.BeginReceive(client.m_inBuffer, client.m_iBytesRead, client.m_inBuffer.Length - client.m_iBytesRead, SocketFlags.None, new AsyncCallback(OnReceive), client);
            }
            catch (Exception)
            {
            }
            // Re-armed in its own try so a failed accept of one client does not stop the listener.
            try
            {
                m_serverSocket.BeginAccept(new AsyncCallback(OnAccept), this);
            }
            catch (Exception)
            {
            }
        }
        void OnReceive(IAsyncResult res)
        {
            ZaldaliaMatrixClient client = null;
            try
            {
                client = (ZaldaliaMatrixClient)res.AsyncState;
                int iAmountRead = client.m_clientSocket.EndReceive(res);
                // Zero bytes means the peer closed; the connection is dropped without a command.
                if (iAmountRead <= 0)
                    return;

                //get string and store it in the client object, hoping the client is polite
                //and terminates with whatever it meant

                int iStart = client.m_iBytesRead;
                int iEnd = iStart + iAmountRead;

                // Only the newly read bytes are decoded and appended, e.g. after reads of 40 and
                // 20 bytes, iStart is 40 and bytes 40 to 59 are added.
                client.m_strInbound += System.Text.Encoding.ASCII.GetString(client.m_inBuffer, iStart, iEnd - iStart);
                client.m_iBytesRead += iAmountRead;

                //end of transmission is inherent in the protocol
                if (client.m_strInbound.Contains("NetMatrixMonitorEnd"))
                {
                    client.m_clientSocket.Close();

                    string[] substrs = client.m_strInbound.Split(new char[] { '+' });
                    // Ten fields: fields 2 and 4 are passed as they are. Four fields: field 2 is
                    // the shifted segment. Other counts fire no command.
                    if (substrs.Length == 10)
                    {
                        if (OnNewCommand != null) OnNewCommand(substrs[2], substrs[4]);
                        return;
                    }
                    else
                    {
                        if (substrs.Length == 4)
                        {
                            byte[] newArray = new byte[substrs[2].Length];
                            // The segment is copied from the raw buffer, not taken from the
                            // string, because ASCII decoding turns bytes above 127 into '?'. Its
                            // offset counts from iStart past field 0, field 1 and two '+'
                            // separators; fields of 5 and 3 characters put it at iStart + 10. One
                            // byte per character makes string lengths equal byte counts.
                            int iStartEncrypted = iStart + substrs[0].Length + substrs[1].Length + 1 + 1;
                            Buffer.BlockCopy(client.m_inBuffer, iStartEncrypted, newArray, 0, substrs[2].Length);

                            byte[] decrypted = new byte[substrs[2].Length];
                            for (int i = 0; i < newArray.Length; i++)
                            {
                                // Each byte is shifted down by 17, wrapping within the byte range.
                                decrypted[i] = (byte)(newArray[i] - 17);
                            }

                            string strDecrypted = System.Text.Encoding.ASCII.GetString(decrypted);
                            string[] substrs2 = strDecrypted.Split(new char[] { '+' });
                            if (substrs2.Length > 2)
                            {
                                // Fields 0 and 2 of the result lose their first and last
                                // character, e.g. a 6-character field gives its middle 4; a field
                                // shorter than 2 characters throws into the catch.
                                if (OnNewCommand != null) OnNewCommand(substrs2[0].Substring(1, substrs2[0].Length - 2), substrs2[2].Substring(1, substrs2[2].Length - 2));
                            }
                            return;
                        }
                    }
                }
                //keep going if not terminated
                client.m_clientSocket.BeginReceive(client.m_inBuffer, client.m_iBytesRead, client.m_inBuffer.Length - client.m_iBytesRead, SocketFlags.None, new AsyncCallback(OnReceive), client);
            }
            catch (Exception e)
            {
                // Errors go only to the trace output; the connection is not read again.
                string strError = "Error processing netmatrix command: " + e.Message;
                System.Diagnostics.Trace.WriteLine(strError);
            }
        }

        /// <summary>
        /// Only replaces the stored value; the listener keeps running on its port.
        /// </summary>
        public void SetPassword(string strMatrixPassword)
        {
            m_strPassword = strMatrixPassword;
        }
    }
}
