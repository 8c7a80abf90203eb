/*
 * Relays bytes in one direction, from the FromTG socket to the ToTheClient socket, in a polling
 * loop that Run executes until Stop is called, the source disconnects, or about a minute passes
 * without data. The constructor sizes the read buffer from the source socket and sets 10-second
 * timeouts on both sockets. Run then reads whatever is waiting and forwards a trimmed copy. The
 * Shutdown flag is the only state that Stop and Run share.
 */
using System;
using System.Net.Sockets;
using System.Threading;

using SolneDor.Base;

namespace SolneDor.GatewayService
{
    public class RTSPBackTunnel
    {
        private Socket FromTG;
        private Socket ToTheClient;
        private Logger Log = SolneDor.Base.LoggerFactory.GetLogger(typeof(RTSPBackTunnel));
        private bool Shutdown = false;
        private int Buffersize = 2048;
        /// <summary>
        /// Counts consecutive idle passes of Run and is reset to 0 whenever bytes are forwarded.
        /// </summary>
        private int TimeOutCounter;

        public RTSPBackTunnel(Socket toTheClient, Socket fromTG)
        {
            string methodName = "RTSPBackTunnel";
            FromTG = fromTG;
            ToTheClient = toTheClient;
            try
            {
                // The per-read buffer size follows the source socket's receive buffer. If this
                // throws, the 2048 default stays and the timeout lines below are skipped.
                Buffersize = FromTG.ReceiveBufferSize;
                FromTG.SendTimeout = 10000;
                FromTG.ReceiveTimeout = 10000;
                ToTheClient.SendTimeout = 10000;
                ToTheClient.ReceiveTimeout = 10000;
            }
            catch (Exception e)
            {
                Log.Error(methodName, " Exception occured: " + e.Message);
            }
        }

        public void Stop()
        {
            Shutdown = true;
        }

        public void Run()
        {
            while (!Shutdown)
            {
                int BytesAvailable = -1;
                byte[] SocketData = new byte[Buffersize];
                try
                {
                    if (Shutdown || FromTG == null)
                    {
                        Shutdown = true;
                        break;
                    }
                    if (FromTG != null && !FromTG.Connected)
                    {
                        Shutdown = true;
                        break;
                    }
                    // Receive is only called when data is already waiting, so a pass normally
                    // returns at once instead of blocking for up to the 10-second receive timeout.
                    if (FromTG != null && FromTG.Available > 0)
                    {
                        BytesAvailable = FromTG.Receive(SocketData);
                    }
                }
                catch (Exception e)
                {
                    // A timed-out read restarts the loop without counting as idle. Other errors
                    // leave BytesAvailable at -1 and fall through to the idle branch unless
                    // Shutdown is set.
                    if (e is SocketException)
                    {
                        SocketException se = (SocketException)e;
                        if (se.SocketErrorCode == SocketError.TimedOut)
                        {
                            continue;
                        }
                    }
                    if (Shutdown)
                    {
                        break;
                    }
                }

                if (BytesAvailable <= 0)
                {
                    // Each idle pass sleeps 10 ms, so more than 6000 passes means at least 60
                    // seconds without data before the loop ends.
                    if (TimeOutCounter > 6000)
                    {
                        Shutdown = true;
                    }
                    Thread.Sleep(10);
                    TimeOutCounter++;
                }
                else
                {
                    TimeOutCounter = 0;
                    // Copies only the received bytes so Send does not forward the unused tail of
                    // the buffer. Send failures are ignored and the loop continues.
                    byte[] Socketdata = new byte[BytesAvailable];
                    Array.Copy(SocketData, Socketdata, BytesAvailable);
                    try
                    {
                        if (ToTheClient != null)
                            ToTheClient.Send(Socketdata);
                    }
                    catch {}
                }
            }
        }
    }
}
