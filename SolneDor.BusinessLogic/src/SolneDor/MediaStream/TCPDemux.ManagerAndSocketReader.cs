/*
 * Keeps one TCP demultiplexer per installation, host and port, connects it, and reads the frames
 * it receives. GetInstance creates or replaces a demux in the shared TcpDemuxers dictionary under
 * TcpDemuxersLock and makes sure the monitor thread runs. That thread connects each uninitialized
 * demux, starts a TCPDemuxSocketReader on its own thread, sends the stored dispatcher header and
 * keeps polling the socket, marking the demux broken on failure. The reader runs a state machine
 * over the byte stream, resynchronizes on the magic value, and queues each complete frame with the
 * StreamReceiver found for its session. Installation disconnects remove the matching demuxers and
 * close their sockets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Net;
using System.Net.Sockets;
using SolneDor.Base;
using System.Threading;
using System.Diagnostics;
using SolneDor.DataAccess;
using SolneDor.BusinessLogic;

namespace SolneDor.MediaStream
{
    /// <summary>
    /// Manager to create all des available TCPDemux Connections
    /// </summary>
    public class TCPDemuxManager
    {
        /// <summary>
        /// Log of class
        /// </summary>
        static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


        // ReSharper disable once InconsistentNaming

        /// <summary>
        /// lock object for demuxer dictonary
        /// </summary>
        static readonly object TcpDemuxersLock = new object();


        /// <summary>
        /// contain all available demuxer
        /// </summary>
        // ReSharper disable once InconsistentNaming
        static readonly Dictionary<string, TCPDemux> TcpDemuxers = new Dictionary<string, TCPDemux>();


        /// <summary>
        /// thread to control various jobs
        /// </summary>
        static Thread TcpMonitorThread;


        /// <summary>
        /// Static TCP Demux connection Broken Event 
        /// </summary>
        public static event OnConnectionBrokenHandler StaticOnConnectionBroken;

        /// <summary>
        /// Static Constructor
        /// </summary>
        static TCPDemuxManager()
        {
            //register for event
            InstallationManager.GetInstance().ConnectionStateChanged += OnConnectionStateChanged;
        }

        /// <summary>
        /// Free resources
        /// </summary>
        public static void FreeCommonResources()
        {
            // Aborts the monitor thread without clearing the field, so a later GetInstance sees
            // IsAlive false and starts a new one. Any exception from Abort is only logged.
            if(TcpMonitorThread != null)
            {
                try
                {
                    TcpMonitorThread.Abort();
                }
                catch(Exception)
                {
                    Log.Info("FreeCommonResources", "Exception while Thread abort.");
                }
            }
        }

        /// <summary>
        /// get the singleton instance (thread safe)
        /// </summary>
        /// <param name="entityID">id of the client</param>
        /// <param name="sessionID">id of the session</param>
        /// <param name="host">remote host</param>
        /// <param name="port">the tcp port of the dm connection</param>
        /// <param name="installationID">installationID</param>
        /// <returns>instance of TCPDemux Object</returns>
        public static TCPDemux GetInstance(long entityID, ulong sessionID, string host, int port,
            Guid installationID)
        {
            // Clears the shared exit flag so the monitor thread and readers started below do not
            // return at their first Exiting check.
            TCPDemux.Exiting = false;

            TCPDemux tcpDemux;

            int count;

            // Start critical code
            lock(TcpDemuxersLock)
            {
                // create Key
                string key = CreateKey(installationID, host, port);
                bool newDemux = false;

                // get object from dictonary
                // ReSharper disable once InconsistentNaming
                if(!TcpDemuxers.TryGetValue(key, out tcpDemux))
                {
                    newDemux = true;
                }

                //check if connection broken
                if(tcpDemux != null && tcpDemux.ConnectionIsBroken == true)
                {
                    // A demux whose connection was marked broken is dropped and closed, then
                    // rebuilt below under the same key. This is how a broken connection gets
                    // reconnected.
                    newDemux = true;

                    // remove from dictonary
                    TcpDemuxers.Remove(key);

                    tcpDemux.CloseDemux();
                }

                Log.Debug("GetInstance", $"Key for {installationID} {host} {port} is {key}. NewOne = {newDemux}");

                if(newDemux)
                {
                    tcpDemux = new TCPDemux();

                    InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(installationID);
                    if(installation != null)
                    {
                        // Only an installation known to InstallationManager gets a demux, and its
                        // id comes from that installation's EntityAgent.NextId.
                        tcpDemux.DemuxIDProperty = installation.EntityAgent.NextId;
                    }
                    else
                    {
                        // Returns before the demux is added to the dictionary and before the
                        // monitor thread is checked, so nothing is left for the monitor thread to
                        // connect.
                        return null;
                    }

                    tcpDemux.RemoteInstallationID = installationID;
                    tcpDemux.OriginalRemotePort = port;
                    tcpDemux.OriginalRemoteHost = host;
                    tcpDemux.RemoteHost = new ServerAddress(host, port);
                    // Initialized false is what the monitor thread looks for. On its next pass it
                    // opens the socket and starts the reader for this demux.
                    tcpDemux.Initialized = false;
                    tcpDemux.RegisterforApplicationClose();

                    TcpDemuxers.Add(key, tcpDemux);

                    Log.Info("GetInstance",
                        "Created new TCPDemux with DemuxID: " + tcpDemux.DemuxIDProperty + "for host: " + host);

                    //get dispatcher header with sessionID and TCP DemuxID	
                    byte[] dispatcherHeaderBytes = SocketFactory.CreateDispatcherHeaderBytes(
                        entityID,
                        SocketFactory.ConnectionProtocol.Hierarchy,
                        (long)sessionID,
                        tcpDemux.DemuxID);

                    // The header is only stored here. The monitor thread sends it once the socket
                    // is connected, then clears NewDispatchHeader and sets TcpPortReady.
                    tcpDemux.LastDispatchHeader = dispatcherHeaderBytes;
                    tcpDemux.NewDispatchHeader = true;
                }


                // create tcpMonitor thread if not already existing
                if(TcpMonitorThread == null || TcpMonitorThread.IsAlive == false)
                {
                    // Also restarts the monitor after it has ended, for example after
                    // FreeCommonResources aborted it or an unexpected exception left its loop.
                    TcpMonitorThread = new Thread(TcpMonitorThreadFunction);
                    TcpMonitorThread.Priority = ThreadPriority.Normal;
                    TcpMonitorThread.IsBackground = true;
                    TcpMonitorThread.Name = "TCPMonitorThread";
                    TcpMonitorThread.Start();
                }
            }
            // End critical code

            //wait until socket connects
            count = 0;
            // Waits outside the lock because the monitor thread needs TcpDemuxersLock to connect
            // the socket and send the header; holding the lock here would block until the timeout.
            // A demux that is already ready skips the loop.
            while(tcpDemux != null && tcpDemux.TcpPortReady == false)
            {
                Thread.Sleep(100);
                count = count + 100;
                // 100 steps of 100 ms give a 10 s limit. On timeout the demux is still returned,
                // with TcpPortReady false.
                if(count == 10000)
                {
                    Log.Error("GetInstance", "Timeout while waiting for TCPDemux to connect");
                    break;
                }
            }

            return tcpDemux;
        }

        /// <summary>
        /// Create Key
        /// </summary>
        /// <param name="installationID">installationID</param>
        /// <param name="host">host</param>
        /// <param name="port">port</param>
        /// <returns>key string</returns>
        private static string CreateKey(Guid installationID, string host, int port)
        {
            return installationID + host + port;
        }


        /// <summary>
        /// tcp monitor thread
        /// </summary>
        private static void TcpMonitorThreadFunction()
        {
            // Shared by all demuxers in one pass and reset only when a demux is initialized. Once
            // a connect step fails, it stops the later steps: thread abort, reader start and
            // header send.
            bool exception = false;
            try
            {
                //Endless loop needed because the connection to A or B can be broken or not established
                while(true)
                {
                    //start critical code
                    lock(TcpDemuxersLock)
                    {
                        //get a list of activ demuxer
                        foreach(TCPDemux tcpDemux in TcpDemuxers.Values)
                        {
                            // Exiting ends the whole thread from inside the loop, and leaving the
                            // lock block releases TcpDemuxersLock.
                            if(TCPDemux.Exiting)
                            {
                                return;
                            }

                            // Initialized is set first, so a failed connect is not retried on the
                            // next pass. In this code a retry comes from GetInstance replacing the
                            // demux once ConnectionIsBroken is set.
                            if(tcpDemux.Initialized == false)
                            {
                                tcpDemux.Initialized = true;
                                exception = false;
                                try
                                {
                                    // Closes a socket left from an earlier connection before a new
                                    // one is opened.
                                    if(tcpDemux.VideoDataSocket != null)
                                    {
                                        if(tcpDemux.VideoDataSocket.Connected ||
                                           tcpDemux.VideoDataSocket.IsBound)
                                        {
                                            // close socket 
                                            tcpDemux.VideoDataSocket.Close();
                                        }
                                    }
                                }
                                catch(Exception e)
                                {
                                    Log.Error(
                                        "tcpMonitorThreadFunction",
                                        "Exception in TcpDemux.GetInstance while disconnecting : " + e);
                                }

                                try
                                {
                                    // Connects to the address NatMapping.Map returns for the
                                    // original host and port, not to the original values, and
                                    // replaces RemoteHost on every initialization.
                                    tcpDemux.RemoteHost =
                                        NatMapping.Map(tcpDemux.RemoteInstallationID,
                                            tcpDemux.OriginalRemoteHost,
                                            tcpDemux.OriginalRemotePort);

                                    try
                                    {
                                        // IPv4 is tried first with a 4 s connect timeout.
                                        // CreateSocket throws when the connect fails, which leads
                                        // to one IPv6 attempt. If no address resolves,
                                        // CreateSocket returns null instead, the ReceiveTimeout
                                        // line throws, and the catch below handles it.
                                        tcpDemux.VideoDataSocket = CreateSocket(tcpDemux.RemoteHost.Host, tcpDemux.RemoteHost.Port, AddressFamily.InterNetwork,
                                            TimeSpan.FromSeconds(4));
                                    }
                                    catch(Exception ipv4Ex)
                                    {
                                        Log.Debug("tcpMonitorThreadFunction",
                                            $"Exception opening ip v4 VideoDataSocket: {ipv4Ex.Message}");
                                        tcpDemux.VideoDataSocket = CreateSocket(tcpDemux.RemoteHost.Host, tcpDemux.RemoteHost.Port, AddressFamily.InterNetworkV6,
                                            TimeSpan.FromSeconds(4));
                                    }
                                    // Blocking reads on this socket give up after 15 s.
                                    tcpDemux.VideoDataSocket.ReceiveTimeout = 15000;
                                    Log.Debug("tcpMonitorThreadFunction",
                                        "Socket Connected to:" + tcpDemux.RemoteHost.Host + ":" +
                                        tcpDemux.RemoteHost.Port);
                                }
                                catch(Exception e)
                                {
                                    if(TCPDemux.Exiting)
                                    {
                                        return;
                                    }
                                    // Marks the demux broken, raises its ConnectionBroken event,
                                    // then sleeps 1 s while still holding TcpDemuxersLock.
                                    // GetInstance and disconnect handling wait meanwhile.
                                    exception = true;
                                    if(tcpDemux != null)
                                    {
                                        tcpDemux.ConnectionIsBroken = true;
                                        tcpDemux.RaiseOnConnectionBroken(
                                            new ConnectionBrokenEventArgs(
                                                "tcpMonitorThread: Error while trying to connect to " +
                                                tcpDemux.RemoteHost.Host + ":" + tcpDemux.RemoteHost.Port));
                                    }
                                    Log.Error("tcpMonitorThreadFunction", "Exception: " + e);
                                    Thread.Sleep(1000);
                                }

                                try
                                {
                                    // Stops a reader thread from an earlier connection before a
                                    // new reader is created for the new socket.
                                    if((exception == false) && tcpDemux.DemuxThread != null)
                                    {
                                        // Kill the Thread in case that the underlying tcp connection
                                        // does not reflect the connection status
                                        tcpDemux.DemuxThread.Abort();
                                    }
                                }
                                catch(Exception e)
                                {
                                    Log.Error("tcpMonitorThreadFunction",
                                        "tcpMonitorThread exception while demuxThread.Abort(): " + e);
                                    exception = true;
                                }

                                try
                                {
                                    if(exception == false)
                                    {
                                        // The reader gets the new socket plus two callbacks from
                                        // the demux. GetReceiver finds the StreamReceiver for a
                                        // session ID, and ConnectionBroken is called by the reader
                                        // when the stream ends.
                                        tcpDemux.TcpDemuxThreadClass =
                                            new TCPDemuxSocketReader(tcpDemux.VideoDataSocket);

                                        tcpDemux.TcpDemuxThreadClass.GetStreamReceiver =
                                            tcpDemux.GetReceiver;

                                        tcpDemux.TcpDemuxThreadClass.ConnectionBroken =
                                            tcpDemux.ConnectionBroken;


                                        // start new stream
                                        tcpDemux.DemuxThread =
                                            new Thread(
                                                tcpDemux.TcpDemuxThreadClass.ReadStreamingDataInternal);
                                        // Runs at highest priority as a background thread, so the
                                        // reader does not keep the process alive.
                                        tcpDemux.DemuxThread.Priority = ThreadPriority.Highest;
                                        tcpDemux.DemuxThread.Name = "TcpDemux.DemuxThread";
                                        tcpDemux.DemuxThread.IsBackground = true;
                                        tcpDemux.DemuxThread.Start();
                                    }
                                }
                                catch(Exception e)
                                {
                                    if(TCPDemux.Exiting)
                                    {
                                        return;
                                    }
                                    exception = true;
                                    Log.Error("tcpMonitorThreadFunction",
                                        "tcpMonitorThread exception: " + e);
                                }
                            }

                            string remoteHostInfoForExceptions = "[" + tcpDemux.RemoteHost.Host +
                                                                 ":" + tcpDemux.RemoteHost.Port + "]";

                            try
                            {
                                // Sent once per header stored by GetInstance. Setting TcpPortReady
                                // releases the wait loop in GetInstance, and a send failure marks
                                // the demux broken.
                                if((exception == false) && tcpDemux.NewDispatchHeader)
                                {
                                    tcpDemux.VideoDataSocket.Send(tcpDemux.LastDispatchHeader);
                                    tcpDemux.NewDispatchHeader = false;
                                    tcpDemux.TcpPortReady = true;
                                }
                            }
                            catch(Exception e)
                            {
                                if(TCPDemux.Exiting)
                                {
                                    return;
                                }
                                tcpDemux.ConnectionIsBroken = true;
                                tcpDemux.RaiseOnConnectionBroken(
                                    new ConnectionBrokenEventArgs(
                                        "tcpMonitorThread: Error while sending dispatchheader " +
                                        remoteHostInfoForExceptions));
                                Log.Error("tcpMonitorThreadFunction",
                                    "tcpMonitorThread exception while sending DispatchHeader: " +
                                    remoteHostInfoForExceptions + e.Message);
                                Thread.Sleep(1000);
                            }

                            //Check a few critical things now
                            try
                            {
                                // Runs on every pass for an initialized demux that is not yet
                                // broken, checking in order: null socket, Connected false, error
                                // poll, write poll. The first failing check marks the demux broken
                                // and raises the event, and the later checks are skipped for that
                                // pass.
                                if((tcpDemux.Initialized == true) &&
                                   (tcpDemux.ConnectionIsBroken == false))
                                {
                                    //Is tcpConnection still ok?
                                    if(tcpDemux.VideoDataSocket == null)
                                    {
                                        Log.Error("tcpMonitorThreadFunction",
                                            "Socket is null" + remoteHostInfoForExceptions);
                                        tcpDemux.ConnectionIsBroken = true;
                                        try
                                        {
                                            tcpDemux.RaiseOnConnectionBroken(
                                                new ConnectionBrokenEventArgs(
                                                    "tcpMonitorThread: Socket is null, trying to reconnect..." +
                                                    remoteHostInfoForExceptions));
                                        }
                                        catch(Exception e)
                                        {
                                            Log.Error("tcpMonitorThreadFunction",
                                                " Error Signaling ConnectionBroken, Continue anyway and reset Connection: " +
                                                e.Message + e.StackTrace);
                                        }
                                    }
                                    else if(tcpDemux.VideoDataSocket.Connected == false)
                                    {
                                        if(tcpDemux.ConnectionIsBroken == false)
                                        {
                                            Log.Error("tcpMonitorThreadFunction",
                                                "Socket is disconnected" +
                                                remoteHostInfoForExceptions);
                                        }
                                        tcpDemux.ConnectionIsBroken = true;
                                        try
                                        {
                                            tcpDemux.RaiseOnConnectionBroken(
                                                new ConnectionBrokenEventArgs(
                                                    "tcpMonitorThread: Socket is disconnected, trying to reconnect..."));
                                        }
                                        catch(Exception e)
                                        {
                                            Log.Error("tcpMonitorThreadFunction",
                                                " Error Signaling ConnectionBroken, Continue anyway and reset Connection: " +
                                                e.Message + e.StackTrace);
                                        }
                                        Thread.Sleep(1000);
                                    }
                                    else if(tcpDemux.VideoDataSocket.Poll(100000,
                                        SelectMode.SelectError) == true)
                                    {
                                        // Poll takes microseconds, so 100000 waits up to 0.1 s for
                                        // an error state on the socket.
                                        Log.Error("tcpMonitorThreadFunction",
                                            "tcpMonitorThread polling Socket for error was positive" +
                                            remoteHostInfoForExceptions);
                                        tcpDemux.ConnectionIsBroken = true;
                                        try
                                        {
                                            tcpDemux.RaiseOnConnectionBroken(
                                                new ConnectionBrokenEventArgs(
                                                    "tcpMonitorThread detected a connection error, trying to reconnect..."));
                                        }
                                        catch(Exception e)
                                        {
                                            Log.Error("tcpMonitorThreadFunction",
                                                " Error Signaling ConnectionBroken, Continue anyway and reset Connection: " +
                                                e);
                                        }
                                        Thread.Sleep(1000);
                                    }
                                    else if(tcpDemux.VideoDataSocket.Poll(100000,
                                        SelectMode.SelectWrite) == false)
                                    {
                                        // A socket that is not writable within 0.1 s is treated as
                                        // broken too.
                                        Log.Error("tcpMonitorThreadFunction",
                                            "tcpMonitorThread polling Socket for Write-Status was negative" +
                                            remoteHostInfoForExceptions);
                                        tcpDemux.ConnectionIsBroken = true;
                                        try
                                        {
                                            tcpDemux.RaiseOnConnectionBroken(
                                                new ConnectionBrokenEventArgs(
                                                    "tcpMonitorThread: Socket.Write status negative, trying to reconnect..."));
                                        }
                                        catch(Exception e)
                                        {
                                            Log.Error("tcpMonitorThreadFunction",
                                                "Error Signaling ConnectionBroken, Continue anyway and reset Connection: " +
                                                e);
                                        }
                                        Thread.Sleep(1000);
                                    }
                                }
                            }
                            catch(Exception e)
                            {
                                if(TCPDemux.Exiting)
                                {
                                    return;
                                }
                                tcpDemux.ConnectionIsBroken = true;
                                Log.Error("tcpMonitorThreadFunction",
                                    "Error in tcpMonitorThread, trying to reconnect: " + e);
                                tcpDemux.RaiseOnConnectionBroken(
                                    new ConnectionBrokenEventArgs(
                                        "tcpMonitorThread: Error while Monitoring Connection, trying to reconnect..."));
                                Thread.Sleep(1000);
                            }
                        }
                    }

                    //End critical code
                    Thread.Sleep(1000);
                } // while(true)
            }
            catch(Exception e)
            {
                if(TCPDemux.Exiting)
                {
                    return;
                }
                // Reached when an exception escapes the per-demux handlers. The thread then ends,
                // StaticOnConnectionBroken is raised, and the next GetInstance starts a new
                // monitor thread.
                Log.Error("tcpMonitorThread ended unsuspected", e.ToString());

                if(StaticOnConnectionBroken != null)
                {
                    DelegateUtils.CallDelegate("TcpDemux.tcpMonitorThreadFunction",
                        StaticOnConnectionBroken, new ConnectionBrokenEventArgs(
                            "tcpMonitorThread: Fatal error in tcpMonitorThread"));
                }
            }
        }


        /// <summary>
        /// On connection state changed
        /// </summary>
        /// <param name="installationID">installation</param>
        /// <param name="newState">new state</param>
        private static void OnConnectionStateChanged(Guid installationID, ConnectionState newState)
        {
            // Both Disconnected and Disconnecting drop the installation's demuxers; all other
            // states are ignored.
            if(newState == ConnectionState.Disconnected || newState == ConnectionState.Disconnecting)
            {
                OnInstallationDisconnected(installationID);
            }
        }

        /// <summary>
        /// On installation disconnected
        /// </summary>
        /// <param name="installationID">id of the installation</param>
        private static void OnInstallationDisconnected(Guid installationID)
        {
            // start critical code
            lock(TcpDemuxersLock)
            {
                // Keys are collected first and removed in a second loop, because removing entries
                // from a Dictionary while enumerating its Values throws.
                List<string> demuxKeysToErase = new List<string>();

                foreach(TCPDemux demux in TcpDemuxers.Values)
                {
                    if(installationID.Equals(demux.RemoteInstallationID))
                    {
                        demuxKeysToErase.Add(CreateKey(demux.RemoteInstallationID, demux.OriginalRemoteHost,
                            demux.OriginalRemotePort));
                    }
                }

                foreach(string key in demuxKeysToErase)
                {
                    TCPDemux demux;
                    if(TcpDemuxers.TryGetValue(key, out demux))
                    {
                        if(demux.VideoDataSocket != null)
                        {
                            if(demux.VideoDataSocket.Connected || demux.VideoDataSocket.IsBound)
                            {
                                demux.VideoDataSocket.Close();
                            }
                        }
                        // Once removed, the demux is no longer visited by the monitor thread's
                        // polling.
                        TcpDemuxers.Remove(key);
                    }
                }
            }
            // End critical code
        }

        /// <summary>
        /// create a tcp socket
        /// </summary>
        /// <param name="host">host</param>
        /// <param name="port">port</param>
        /// <param name="preferredAddressFamily">preferred ip address version</param>
        /// <param name="timeout">Timeout</param>
        /// <returns>socket</returns>
        private static Socket CreateSocket(string host, int port, AddressFamily preferredAddressFamily, TimeSpan timeout)
        {
            if(Log.IsDebugEnabled())
            {
                Log.Debug("createSocket", host + ":" + port);
            }

            IPAddress ipAddress = null;

            // A literal IP address is used as is; anything else goes through DNS.
            if(IPAddress.TryParse(host, out ipAddress) == false)
            {
                List<IPAddress> addressList = new List<IPAddress>(Dns.GetHostEntry(host).AddressList);

                // Takes the first resolved address of the preferred family, else the first address
                // of any family. For example, with InterNetwork preferred and only IPv6 addresses
                // resolved, the IPv6 address is used.
                ipAddress = addressList.Find(address => address.AddressFamily == preferredAddressFamily);

                //If there are no addresses in the preferred family, take one not in the preferred family
                if(ipAddress == null && addressList.Count > 0)
                {
                    ipAddress = addressList[0];
                }
            }

            if(ipAddress == null)
            {
                Log.Error("createSocket", " Could not get IPAddress for " + host);
                // Returns null rather than throwing when nothing resolves, so the IPv4 catch in
                // the monitor thread does not move on to IPv6.
                return null;
            }

            if(Log.IsDebugEnabled())
            {
                Log.Debug("createSocket", "Endpoint to " + ipAddress);
            }

            Socket retval = new Socket(ipAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp)
            {
                Blocking = true
            };
            //1s linger for win < 2k3, 0 linger for 2k3 and later
            retval.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger,
                new LingerOption(false, 0));
            IPEndPoint endpoint = new IPEndPoint(ipAddress, port);

            // BeginConnect starts the connect and the wait handle blocks up to the timeout. A
            // connect still pending after that counts as a failure below.
            retval.BeginConnect(endpoint, null, null).AsyncWaitHandle.WaitOne(timeout, true);

            if(retval.Connected == false)
            {
                retval.Close();
                // Closes the socket before throwing, so the caller gets either a connected socket
                // or an exception.
                throw new ApplicationException("Failed to connect server " +
                                               host + ":" + port);
            }

            Log.Info("CreateSocket", "Connection to DM established: " + host + ":" + port);
            return retval;
        }
    }


    /// <summary>
    /// Socket reader for TCPDemux
    /// </summary>
    internal class TCPDemuxSocketReader
    {
        /// <summary>
        /// Socket to DM
        /// </summary>
        Socket DataSocket;


        /// <summary>
        /// Stream to DM
        /// </summary>
        NetworkStream NetStream;


        /// <summary>
        ///  <--- don't know what this is later necessary for
        /// </summary>
        NetworkStream DummyNetWriteStream;


        /// <summary>
        /// link
        /// </summary>
        BufferedStream DataStream;


        /// <summary>
        /// delegarte function for connection broken
        /// </summary>
        internal Action<string> ConnectionBroken;

        /// <summary>
        /// state of the tcp demux socket reader
        /// </summary>
        TCPDemuxSocketReaderStates State;


        /// <summary>
        /// frame nr
        /// </summary>
        int FrameNr;


        /// <summary>
        /// frame size
        /// </summary>
        int FrameSize;


        /// <summary>
        /// frame offset
        /// </summary>
        int FrameOffset;


        /// <summary>
        /// seesion id
        /// </summary>
        ulong SessionID;


        /// <summary>
        /// transaction id
        /// </summary>
        ushort TransactionID;


        /// <summary>
        /// true when connection is terminating
        /// </summary>
        bool Closing;


        /// <summary>
        /// bytes of a frame
        /// </summary>
        byte[] FrameBytes;


        /// <summary>
        /// Synchronization buffer
        /// </summary>
        byte[] Sync = new byte[4];


        /// <summary>
        /// future use for streaming analys
        /// </summary>
        byte[] HeaderBuffer = new byte[26];


        /// <summary>
        /// tims stamp of the last ping received
        /// </summary>
        internal DateTime LastPingReceived = DateTime.Now;


        /// <summary>
        /// provide information about the receiver (no instance knows at the point the thread is created)
        /// </summary>
        internal Func<ulong, StreamReceiver> GetStreamReceiver;


        /// <summary>
        /// Log of class
        /// </summary>
        static ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="dataSocket">dataSocket</param>
        internal TCPDemuxSocketReader(Socket dataSocket)
        {
            if(DataSocket != null)
            {
                FreeResources();
            }
            // Only stores the socket. Nothing is read until ReadStreamingDataInternal runs on the
            // thread the monitor creates.
            DataSocket = dataSocket;
        }


        /// <summary>
        /// read the stream
        /// </summary>
        internal void ReadStreamingDataInternal()
        {
            try
            {
                // 0x100000 is 1 MiB, used for both the socket receive buffer and the
                // BufferedStream below.
                DataSocket.ReceiveBufferSize = 0x100000;

                // future use for streaming analysis
                DummyNetWriteStream = new NetworkStream(DataSocket, FileAccess.Write, true);

                // create stream to DM
                NetStream = new NetworkStream(DataSocket, FileAccess.Read, false);
                // The read stream does not own the socket (false), while the write stream above
                // does (true). Closing DummyNetWriteStream in FreeResources therefore also closes
                // the socket.
                DataStream = new BufferedStream(NetStream, 0x100000);

                // read the stream
                ReadStreamingData();

                Log.Debug("ReadStreamingData", "TcpDemuxThread exit");
            }
            catch(EndOfStreamException)
            {
                // The read methods throw EndOfStreamException for a closed or silent peer, and
                // only this case calls the ConnectionBroken callback. Other exceptions are just
                // logged.
                ConnectionBroken?.Invoke("TCPDemuxThread: Exception in TCPDemuxthread, closing connection...");
            }
            catch(Exception e)
            {
                if(TCPDemux.Exiting)
                {
                    Log.Debug("ReadStreamingData", "TcpDemuxThread exit");
                }
                else
                {
                    Log.Error("ReadStreamingData", "TcpDemuxThread exception: " + e);
                }
            }
            finally
            {
                // Runs after every exit path, whether normal, by exception or on Exiting.
                FreeResources();
            }
        }

        /// <summary>
        /// free resources
        /// </summary>
        private void FreeResources()
        {
            try
            {
                if(DummyNetWriteStream != null)
                {
                    DummyNetWriteStream.Close();
                    DummyNetWriteStream = null;
                }
                if(DataStream != null)
                {
                    DataStream.Close();
                }
            }
            catch(Exception e)
            {
                Log.Error("freeResources", "TcpDemuxThread close dummyNetWriteStream: Exception: " + e);
            }
            // Clearing GetStreamReceiver makes any later SendFrame log an error and drop the
            // frame.
            DataSocket = null;
            GetStreamReceiver = null;
        }

        /// <summary>
        /// read the stream
        /// </summary>
        private void ReadStreamingData()
        {
            InitStateData();

            // Starts in ReadHeader, expecting the stream to begin on a header boundary.
            // Synchronize is entered only after a bad header or a bad length.
            State = TCPDemuxSocketReaderStates.ReadHeader;

            // Each state method does at most one read and sets the next state. The loop ends when
            // the socket disconnects, on Exiting, after Close, or when a read method throws.
            while(DataSocket.Connected == true)
            {
                switch(State)
                {
                    case TCPDemuxSocketReaderStates.Synchronize:
                        Synchronize();
                        break;

                    case TCPDemuxSocketReaderStates.ReadHeaderPart:
                        ReadHeaderPart();
                        break;

                    case TCPDemuxSocketReaderStates.ReadHeader:
                        ReadHeader();
                        break;
                    case TCPDemuxSocketReaderStates.ReadFrame:
                        ReadFrame();
                        break;
                    default:
                        // Any unknown state falls back to resynchronizing.
                        State = TCPDemuxSocketReaderStates.Synchronize;
                        break;
                }

                if(TCPDemux.Exiting)
                {
                    return;
                }
                if(Closing)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// init the vars
        /// </summary>
        private void InitStateData()
        {
            // Resets the read position and size for the next header or frame. FrameNr and
            // TransactionID keep their values until the next header sets them.
            FrameSize = 0;
            FrameOffset = 0;
            SessionID = 0;
            for(int i = 0; i < 4; i++)
            {
                Sync[i] = 0;
            }
        }


        /// <summary>
        /// synchronize stream 
        /// </summary>
        private void Synchronize()
        {
            // Reads one byte into the last slot of a 4-byte sliding window. The first 3 bytes must
            // equal MagicNumber, and the high nibble of the fourth must equal ProtocolVersion.
            int read = DataStream.Read(Sync, 3, 1);
            if(TCPDemux.Exiting)
            {
                return;
            }
            if(read == 0)
            {
                Log.Info("Synchronize", "Requested packet length: " + (VideoHeaderLength - FrameOffset));
                throw new EndOfStreamException();
            }

            //Magic or Signature => 0x5EE7EC

            uint signatur = (uint)ByteArraySerializer.ReadIntX(Sync, 3, 0);
            // For example, a fourth byte of 0x11 gives (0x11 & 0xF0) >> 4 = 1.
            uint protocol = ((uint)ByteArraySerializer.ReadIntX(Sync, 1, 3) & 0xF0) >> 4;

            // On a match the magic and header-info bytes are already consumed, so only the
            // remaining 22 header bytes are left for ReadHeaderPart.
            if(signatur == MagicNumber && protocol == ProtocolVersion)
            {
                InitStateData();
                State = TCPDemuxSocketReaderStates.ReadHeaderPart;
            }
            else
            {
                // shift sync bytes
                for(int i = 0; i < 3; i++)
                {
                    // Shifts the window one byte left, so the magic value is found at any byte
                    // position. From the zeroed start, at least 4 reads are needed before a match.
                    Sync[i] = Sync[i + 1];
                }
            }
        }

        // ReSharper disable once InconsistentNaming
        private const int VideoSynchronisationHeaderLength = 22;
        // ReSharper disable once InconsistentNaming
        private const int VideoHeaderLength = 26;
        // ReSharper disable once InconsistentNaming
        private const int MagicOffset = 3;
        // ReSharper disable once InconsistentNaming
        private const int HeaderTypeOffset = 1;
        // ReSharper disable once InconsistentNaming
        private const int SessionIdOffset = 8;
        // ReSharper disable once InconsistentNaming
        private const int SessionIdSyncOffset = 0;
        // ReSharper disable once InconsistentNaming
        private const int FrameLengthSyncOffset = 14;
        // ReSharper disable once InconsistentNaming
        private const int FrameLengthFullFrameOffset = 18;
        // ReSharper disable once InconsistentNaming
        private const int TransactionIdOffset = 2;
        // ReSharper disable once InconsistentNaming
        private const uint ProtocolVersion = 1;

        // ReSharper disable once InconsistentNaming
        private const uint MagicNumber = 0x5EE7EC;

        /// <summary>
        /// read the header part
        /// </summary>
        private void ReadHeaderPart()
        {
            // Fills HeaderBuffer from index 0 with the 22 bytes that follow magic and header info.
            // A short read keeps the state, and the next call continues at FrameOffset.
            int read = DataStream.Read(HeaderBuffer, FrameOffset, VideoSynchronisationHeaderLength - FrameOffset);
            if(TCPDemux.Exiting)
            {
                return;
            }
            if(read == 0)
            {
                Log.Info("ReadHeader", "Requested packet length: " + (VideoHeaderLength - FrameOffset));
                throw new EndOfStreamException();
            }

            FrameOffset += read;
            if(FrameOffset == VideoSynchronisationHeaderLength)
            {
                // Resets FrameOffset to 0 so the frame body is later read from its start.
                InitStateData();
                // Offsets here are 4 less than in the full 26-byte header: session is 8 bytes at 0
                // (full 4), frame number at 10 (full 14), length at 14 (full 18), transaction id 2
                // bytes at 8 (full 12).
                SessionID = (ulong)ByteArraySerializer.ReadIntX(HeaderBuffer, SessionIdOffset, SessionIdSyncOffset);
                FrameSize = ByteArraySerializer.ReadInt4(HeaderBuffer, FrameLengthSyncOffset);
                int threadNr = ByteArraySerializer.ReadInt4(HeaderBuffer, 10);
                // A length of 0 or less, or a frame number of -1, marks a ping. It only updates
                // LastPingReceived and returns to normal header reading.
                if(FrameSize <= 0 || threadNr == -1)
                {
                    Log.Debug("readHeaderPart", "TcpDemux: Ping received");
                    LastPingReceived = DateTime.Now;
                    State = TCPDemuxSocketReaderStates.ReadHeader;
                    return;
                }
                FrameNr = threadNr;
                TransactionID = (ushort)ByteArraySerializer.ReadIntX(HeaderBuffer, TransactionIdOffset, SessionIdOffset);

                // get all missing bytes of the potentially videoframe header
                if(FrameSize > MaxFrameSize)
                {
                    // A length above 100000000 bytes is taken as lost sync, and the reader
                    // searches for the magic value again instead of allocating.
                    Log.Info("ReadHeader", "Frame size bigger as allowed: Frame size: " + FrameSize);
                    InitStateData();
                    State = TCPDemuxSocketReaderStates.Synchronize;
                    return;
                }
                // Must be integer above zero?
                if(FrameSize <= 0)
                {
                    Log.Info("ReadHeader", "Frame size invalid. Try resync: " + FrameSize);
                    InitStateData();
                    State = TCPDemuxSocketReaderStates.Synchronize;
                    return;
                }

                Log.Info("ReadHeaderPart", "Resync completed successfully");
                // Allocates a fresh array per frame, so a frame already queued by SendFrame is not
                // overwritten by the next one.
                FrameBytes = new byte[FrameSize];
                State = TCPDemuxSocketReaderStates.ReadFrame;
            }
        }

        /// <summary>
        /// maximum frame size
        /// </summary>
        const int MaxFrameSize = 100000000;

        /// <summary>
        /// timeout for timeout
        /// </summary>
        private const int RetryLoopTimeoutInMs = 100;

        /// <summary>
        /// number of retries to try to read a value
        /// </summary>
        private const int StreamReadRetries = 3;


        /// <summary>
        /// read a video package
        /// </summary>
        private void ReadHeader()
        {
            // read stays 0 if the first Read throws, which then leads to the EndOfStreamException
            // below.
            int read = 0;
            int maxTrials = StreamReadRetries;
            int retriesDone = 0;

            do
            {
                try
                {
                    // Reads the rest of the 26-byte header starting at FrameOffset.
                    read = DataStream.Read(HeaderBuffer, FrameOffset, VideoHeaderLength - FrameOffset);
                    if(TCPDemux.Exiting)
                    {
                        return;
                    }
                    if(read == 0)
                    {
                        Log.Info("ReadHeader",
                            "DM does not send any data. Retry count: " + retriesDone + " Requested packet length: " +
                            (VideoHeaderLength - FrameOffset));
                        // A Read of 0 is tried 3 times in all, 100 ms apart, before the connection
                        // is treated as closed. An exception ends the retries at once.
                        Thread.Sleep(RetryLoopTimeoutInMs);
                    }
                }
                catch(Exception e)
                {
                    Log.Info("ReadHeader", "Network Exception: " + e);
                    break;
                }
                retriesDone++;
            } while(read == 0 && retriesDone < maxTrials);


            // Throwing EndOfStreamException makes ReadStreamingDataInternal report the broken
            // connection.
            if(read <= 0 || DataSocket.Connected == false)
            {
                Log.Info("ReadHeader", "DM closed content stream connection.");
                throw new EndOfStreamException();
            }

            FrameOffset += read;
            // A partial header keeps the state. For example, reads of 10 and then 16 bytes
            // complete it on the second call.
            if(FrameOffset == VideoHeaderLength)
            {
                if((uint)ByteArraySerializer.ReadIntX(HeaderBuffer, MagicOffset, 0) != MagicNumber)
                {
                    // Without the magic value, a header whose first 4 bytes equal this constant is
                    // accepted only as a ping. Any other content, including such a header with a
                    // positive length and a frame number other than -1, leads to a resync.
                    if((uint)ByteArraySerializer.ReadIntX(HeaderBuffer, 4, 0) == 0xDABADABA)
                    {
                        InitStateData();
                        FrameSize = ByteArraySerializer.ReadInt4(HeaderBuffer, FrameLengthFullFrameOffset);
                        int threadNr = ByteArraySerializer.ReadInt4(HeaderBuffer, FrameLengthSyncOffset);

                        if(FrameSize <= 0 || threadNr == -1)
                        {
                            Log.Debug("[readHeader]", "TcpDemux: Ping received");
                            LastPingReceived = DateTime.Now;
                            State = TCPDemuxSocketReaderStates.ReadHeader;
                            return;
                        }
                    }

                    Log.Info("ReadHeader", "Failed to find Magic. Resync");
                    InitStateData();
                    State = TCPDemuxSocketReaderStates.Synchronize;
                    return;
                }

                // Reads one byte at offset 3, whose high nibble must be ProtocolVersion.
                if((((uint)ByteArraySerializer.ReadIntX(HeaderBuffer, HeaderTypeOffset, MagicOffset)) & 0xF0) >>
                    4 != ProtocolVersion)
                {
                    Log.Info("ReadHeader", "Failed Header hierarchy. Resync");
                    InitStateData();
                    State = TCPDemuxSocketReaderStates.Synchronize;
                    return;
                }

                InitStateData();
                // Full-header layout is session id 8 bytes at 4, transaction id 2 bytes at 12,
                // frame number at 14 and length at 18. This matches what
                // ImageStreamHelper.CreateImageStreamHeaderBytes writes.
                SessionID = (ulong)ByteArraySerializer.ReadIntX(HeaderBuffer, SessionIdOffset, 4);
                FrameSize = ByteArraySerializer.ReadInt4(HeaderBuffer, FrameLengthFullFrameOffset);
                int frameNr = ByteArraySerializer.ReadInt4(HeaderBuffer, FrameLengthSyncOffset);
                if(FrameSize <= 0 || frameNr == -1)
                {
                    Log.Debug("[readHeader]", "TcpDemux: Ping received");
                    LastPingReceived = DateTime.Now;
                    State = TCPDemuxSocketReaderStates.ReadHeader;
                    return;
                }
                // get all missing bytes of the potentially videoframe header
                if(FrameSize > MaxFrameSize)
                {
                    Log.Info("ReadHeader", "Frame size bigger as allowed: Frame size: " + FrameSize);
                    InitStateData();
                    State = TCPDemuxSocketReaderStates.Synchronize;
                    return;
                }

                // Must be integer above zero?
                if(FrameSize <= 0)
                {
                    Log.Info("ReadHeader", "Frame size invalid. Try resync: " + FrameSize);
                    InitStateData();
                    State = TCPDemuxSocketReaderStates.Synchronize;
                    return;
                }

                FrameNr = frameNr;
                TransactionID = (ushort)ByteArraySerializer.ReadIntX(HeaderBuffer, TransactionIdOffset, 12);

                FrameBytes = new byte[FrameSize];
                State = TCPDemuxSocketReaderStates.ReadFrame;
            }
        }

        /// <summary>
        /// read the data of a frame
        /// </summary>
        private void ReadFrame()
        {
            int read = 0;
            int maxTrials = StreamReadRetries;
            int retriesDone = 0;

            do
            {
                try
                {
                    // Reads the rest of the body into FrameBytes. FrameOffset starts at 0 here
                    // because the header methods call InitStateData before setting FrameSize.
                    read = DataStream.Read(FrameBytes, FrameOffset, FrameSize - FrameOffset);
                    if(TCPDemux.Exiting)
                    {
                        return;
                    }
                    if(read == 0)
                    {
                        Log.Info("ReadFrame", "DM does not send any data. Retry count: " + retriesDone +
                                              " Requested packet length: " + (VideoHeaderLength - FrameOffset));
                        Thread.Sleep(RetryLoopTimeoutInMs);
                    }
                }
                catch(Exception e)
                {
                    Log.Info("ReadFrame", "Network Exception: " + e);
                    break;
                }
                retriesDone++;
            } while(read == 0 && retriesDone < maxTrials);

            if(read <= 0 || DataSocket.Connected == false)
            {
                Log.Info("ReadFrame", "DM closed content stream connection.");
                throw new EndOfStreamException();
            }

            // The receive time given to the queued frame is always 0.
            long receiveTime = 0;

            FrameOffset += read;
            if(FrameOffset == FrameSize)
            {
                // Frame complete: queue it, reset the offsets and expect the next header.
                SendFrame(receiveTime);
                InitStateData();
                State = TCPDemuxSocketReaderStates.ReadHeader;
            }
        }


        /// <summary>
        /// send a frame to the receiver
        /// </summary>
        /// <param name="receiveTime">receive time</param>
        private void SendFrame(long receiveTime)
        {
            try
            {
                // FreeResources clears this delegate, so it can be null.
                if(GetStreamReceiver == null)
                {
                    Log.Error("[tcpDemuxThreadClass.sendFrame]", "No GetStreamReceiver delegate");
                    return;
                }

                // The receiver is chosen by the session id of the header that preceded this frame.
                // When no receiver exists for the session, the frame is dropped without a log
                // entry.
                var streamReceiver = GetStreamReceiver(SessionID);

                if(streamReceiver == null)
                {
                    return;
                }

                // Enqueue and signal happen together under the receiver's QueueLock. A receiver
                // whose InputQueue or DataAvailable is null drops the frame.
                lock(streamReceiver.QueueLock)
                {
                    var queue = streamReceiver.InputQueue;
                    var dataAvailable = streamReceiver.DataAvailable;
                    if(queue != null && dataAvailable != null)
                    {
                        queue.Enqueue(new TCPFrame(FrameBytes, TransactionID, FrameNr, receiveTime));

                        // notify waiting PullThread if empty queue
                        dataAvailable.Set();
                    }
                }
            }
            catch(Exception e)
            {
                // Exceptions are logged and swallowed, so one failed delivery does not stop the
                // reader loop.
                Log.Info("SendFrame", "Exception : " + e);
            }
        }

        /// <summary>
        /// closing connection
        /// </summary>
        internal void Close()
        {
            // Closing makes ReadStreamingData return after its current state step. FreeResources
            // then closes the streams, and through the write stream the socket.
            Closing = true;
            FreeResources();
        }
    }
}
