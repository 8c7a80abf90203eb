/*
 * Connects a TCP socket to a resolved host and port, then keeps an asynchronous receive loop
 * running that splits incoming ASCII text into frames running from '#' to '%' and raises
 * DataReceived once per frame. StartClient must run first: it blocks on connectDone, which
 * ConnectCallback signals, and starts receiving only if ConnectionStatus became true. SendData
 * blocks the caller on sendDone until SendCallback finishes the asynchronous send, and sendFailed
 * carries the outcome back across threads. Each receive completion starts the next BeginReceive,
 * and unparsed tail text is kept in a shared StateObject between reads.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace TCPTesting
{
    public class AsyncTcpClient
    {
        private const int port = 11000;
        /// <summary>
        /// Signalled by ConnectCallback on both success and failure, so StartClient's wait ends
        /// early either way.
        /// </summary>
        private ManualResetEvent connectDone = new ManualResetEvent(false);
        private ManualResetEvent sendDone = new ManualResetEvent(false);
        /// <summary>
        /// Set when the receive loop ends on a zero-byte read or a socket that no longer reports
        /// Connected.
        /// </summary>
        private ManualResetEvent receiveDone = new ManualResetEvent(false);
        /// <summary>
        /// Result flag for the current SendData call, cleared before every send.
        /// </summary>
        private bool sendFailed;
        public delegate void DataRecievedEventHandler(object sender, string e);
        public event DataRecievedEventHandler DataReceived;
        private Socket client;
        /// <summary>
        /// Static, so every instance shares it; it holds leftover text when a receive loop ends.
        /// </summary>
        private static String response = String.Empty;
        public string host { get; set; }
        public int hostPort { get; set; }
        public bool ConnectionStatus { get; set; }

        public event EventHandler CommError;
        public event EventHandler Connected;
        public void StartClient()
        {
            try
            {
                IPHostEntry ipHostInfo = Dns.Resolve(host);
                // Only the first resolved address is used.
                IPAddress ipAddress = ipHostInfo.AddressList[0];
                IPEndPoint remoteEP = new IPEndPoint(ipAddress, hostPort);
                client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // Reset the event and the status before connecting, so a signal or flag left from
                // an earlier attempt can't be read as this attempt's result.
                connectDone.Reset();
                ConnectionStatus = false;
                client.BeginConnect(remoteEP, new AsyncCallback(ConnectCallback), client);
                // Waits at most 5000 ms. On timeout ConnectionStatus stays false and no receive
                // starts, although the pending connect may still complete later and raise
                // Connected.
                connectDone.WaitOne(5000);
                if (ConnectionStatus)
                {
                    Receive(client);
                }
            }
            catch (Exception e)
            {

                Console.WriteLine(e.ToString());
            }
        }
        public bool SendData(string txtToSend)
        {
            try
            {
                if (client != null)
                {
                    // Reset before sending, so the wait below is released by this send's callback
                    // and not by an earlier one.
                    sendDone.Reset();
                    sendFailed = false;
                    Send(client, txtToSend);
                    // No timeout here: the caller blocks until SendCallback signals.
                    sendDone.WaitOne();
                    if (sendFailed)
                    {
                        // Raised here, on the caller's thread, like the catch below.
                        if (CommError != null)
                        {
                            CommError(this, new EventArgs());
                        }
                        return false;
                    }
                    return true;
                }
            }
            catch (Exception)
            {
                CommError(this, new EventArgs());
            }
            
            // Reached when client is null because StartClient never created a socket, or after an
            // exception.
            return false;
        }
        public void Disconnect()
        {
            // Shutdown before Close, so pending data in both directions is handled before the
            // socket is released.
            client.Shutdown(SocketShutdown.Both);
            client.Close();
        }
        private void ConnectCallback(IAsyncResult ar)
        {
            try
            {
                Socket c = (Socket)ar.AsyncState;
                c.EndConnect(ar);
                Console.WriteLine("Socket connected to {0}", c.RemoteEndPoint.ToString());
                // The status is set and Connected raised before connectDone, so StartClient sees
                // true when its wait returns; Connected handlers run on the callback thread.
                ConnectionStatus = true;
                if (Connected != null)
                {
                    Connected(this, new EventArgs());
                }
                connectDone.Set();
            }
            catch (Exception e)
            {
                // Signalling here lets StartClient stop waiting instead of using up its 5000 ms.
                ConnectionStatus = false;
                connectDone.Set();
                DebuggerSupport.Debugger.OutputDebugStringVarArg("{0}", e.ToString());
            }
        }
        private void Receive(Socket client)
        {
            try
            {
                StateObject state = new StateObject();
                state.workSocket = client;
                // Reads up to 256 bytes per completion into the state's buffer; ReceiveCallback
                // starts each following read.
                client.BeginReceive(state.buffer, 0, 256, 0,
                    new AsyncCallback(ReceiveCallback), state);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }
        private void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                StateObject state = (StateObject)ar.AsyncState;
                Socket client = state.workSocket;
                int bytesRead;
                // A socket that no longer reports Connected is treated as a zero-byte read, which
                // ends the loop.
                if (client.Connected)
                {
                    bytesRead = client.EndReceive(ar);
                }
                else
                {
                    bytesRead = 0;
                }

                if (bytesRead > 0)
                {
                    state.sb.Append(Encoding.ASCII.GetString(state.buffer, 0, bytesRead));
                    // '.' in the frame pattern doesn't match '\n', so newlines are removed to let
                    // a frame that spans lines still match.
                    state.sb = state.sb.Replace("\n", "");
                    // ParseResponse removes completed frames and leaves any partial frame in sb,
                    // where the next read completes it.
                    ParseResponse(ref state.sb);
                    client.BeginReceive(state.buffer, 0, 256, 0,
                        new AsyncCallback(ReceiveCallback), state);
                }
                else
                {
                    // Leftover text of one character or less isn't stored.
                    if (state.sb.Length > 1)
                    {
                        response = state.sb.ToString();
                    }
                    receiveDone.Set();
                }
            }
            catch (System.Net.Sockets.SocketException)
            {

                // A socket error ends the loop without storing a response or setting receiveDone.
                return;
            }
            catch (Exception e)
            {
                MessageBox.Show("ReceiveCallback::" + e.ToString());

            }
        }
        private void ParseResponse(ref StringBuilder sb)
        {
            try
            {
                string s = sb.ToString();

                // The match is lazy, so each frame is the shortest run from '#' to the next '%'.
                // Example: "#A%#B%#C" yields "#A%" and "#B%", and "#C" stays buffered.
                System.Text.RegularExpressions.Regex p = new System.Text.RegularExpressions.Regex(@"#(.*?)%");
                for (System.Text.RegularExpressions.Match m = p.Match(s); m.Success; m = m.NextMatch())
                {
                    // Group 0 is the whole match, so handlers receive the '#' and '%' delimiters
                    // as well.
                    string ss = m.Groups[0].ToString();
                    int i = m.Index;
                    DataReceived(this, ss);
                    // Matching continues over the original string while s shrinks; removing the
                    // first occurrence each time strips the frames in order, and text outside any
                    // frame, such as the "x" in "x#A%", stays in the buffer.
                    s = CutOnlyOnce(s, ss);
                }
                sb.Clear();
                sb.Append(s);
            }
            catch (Exception e)
            {
                MessageBox.Show("ParseResponse::" + e.ToString());

            }
        }
        /// <summary>
        /// Returns source with its first occurrence of search removed, or an empty string when
        /// search isn't found.
        /// </summary>
        private String CutOnlyOnce(String source, String search)
        {
            string result = "";
            try
            {
                int i = source.IndexOf(search);
                if (i >= 0)
                {
                    result = source.Substring(0, i) + source.Substring(i + search.Length);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("CutOnlyOnce::" + e.Message);

            }

            return result;
        }
        /// <summary>
        /// ASCII encoding turns characters outside 0–127 into '?'.
        /// </summary>
        private void Send(Socket client, String data)
        {
            // Convert the string data to byte data using ASCII encoding.
            byte[] byteData = Encoding.ASCII.GetBytes(data);
            // Begin sending the data to the remote device.
            client.BeginSend(byteData, 0, byteData.Length, 0,
                new AsyncCallback(SendCallback), client);
        }
        private void SendCallback(IAsyncResult ar)
        {
            try
            {
                // Retrieve the socket from the state object.
                Socket client = (Socket)ar.AsyncState;
                // Complete sending the data to the remote device.
                client.EndSend(ar);
                // Signal that all bytes have been sent.
                sendDone.Set();
            }
            catch (Exception e)
            {

                Console.WriteLine(e.ToString());
                // The flag is set before sendDone, so SendData reads it only after its wait
                // returns.
                sendFailed = true;
                sendDone.Set();
            }
        }
    }
}
