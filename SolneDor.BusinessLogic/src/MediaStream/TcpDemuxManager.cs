/*
 * Keeps one TcpDemux per installation, host and port in a static dictionary behind a static lock,
 * and runs one static background monitor thread. GetInstance looks up or replaces a demux and
 * queues its dispatcher header. It then waits, outside the lock, up to ten seconds for the monitor
 * to connect and send that header. Each monitor pass runs under the same lock. It connects new
 * demuxes, restarts their reader threads, sends pending headers and checks socket health, then
 * sleeps one second. When the installation repository reports a failed or lost connection, every
 * demux of that installation is closed and removed.
 */
using SolneDor.Base;
using SolneDor.DataAccess;

using System;
using System.Threading;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net;

namespace SolneDor.BusinessLogic.MediaStream
{
    public class TcpDemuxManager:ITcpDemuxManager
    {
        private readonly ILogger _log = LoggerFactory.GetLogger(typeof(TcpDemuxManager));
        private readonly IInstallationRepository _installationRepository;

        /// <summary>
        /// Every access to TCPDemuxers takes this lock, including each whole monitor pass. A pass
        /// can hold it through 4-second connect timeouts and 1-second error sleeps, and GetInstance
        /// blocks while it does.
        /// </summary>
        private static readonly object TCPDemuxersLock = new object();
        private static readonly Dictionary<string, TcpDemux> TCPDemuxers = new Dictionary<string, TcpDemux>();

        /// <summary>
        /// Started by GetInstance and started again whenever the previous thread is no longer
        /// alive.
        /// </summary>
        private static Thread TCPMonitorThread;
        /// <summary>
        /// Raised only when the monitor thread ends through an unexpected exception; a single
        /// broken connection is reported through the demux's own RaiseOnConnectionBroken.
        /// </summary>
        public event OnConnectionBrokenHandler StaticOnConnectionBroken;

        public TcpDemuxManager(IInstallationRepository installationRepository)
        {
            _installationRepository = installationRepository;
            _installationRepository.ConnectionStateChanged += OnConnectionStateChanged;
        }

        /// <summary>
        /// Exceptions from Abort are logged and swallowed; the field is left set, and GetInstance
        /// starts a new thread once this one is no longer alive.
        /// </summary>
        public void FreeCommonResources()
        {
            if (TCPMonitorThread != null)
            {
                try
                {
                    TCPMonitorThread.Abort();
                }
                catch
                {
                    _log.Info("FreeCommonResources", "Exception while Thread abort.");
                }
            }
        }

        public ITCPDemux GetInstance(long entityID, ulong sessionID, String host, int port, Guid installationID)
        {
            // Clears the static flag that makes the monitor thread and its error handlers return.
            TcpDemux.Exiting = false;
            TcpDemux result;
            int timespend;

            lock (TCPDemuxersLock)
            {
                // The key is the plain concatenation of GUID, host and port; for example, host
                // "cam1" with port 80 gives the GUID text followed by "cam180".
                String keyName = CreateKey(installationID, host, port);
                bool mustCreateDemux = !TCPDemuxers.TryGetValue(keyName, out result);

                // A cached demux that has been marked broken is closed and replaced; setting
                // ConnectionIsBroken is how the monitor thread gets a connection rebuilt.
                if (result != null && result.ConnectionIsBroken)
                {
                    mustCreateDemux = true;
                    TCPDemuxers.Remove(keyName);
                    result.CloseDemux();

                }
                _log.Debug("GetInstance", String.Format("Key for {0} {1} {2} is {3}. NewOne = {4}", installationID, host, port, keyName, mustCreateDemux));

                if (mustCreateDemux)
                {
                    result = new TcpDemux(this);
                    // An unknown installation makes the call return null without storing a demux,
                    // and without starting the monitor thread for this call.
                    var installation = _installationRepository.GetInstallation(installationID);
                    if (installation != null)
                    {
                        result.DemuxIDProperty = installation.EntityAgent.NextId;
                    }
                    else
                    {
                        return null;
                    }
                    result.RemoteInstallationID = installationID;
                    result.OriginalRemotePort = port;
                    result.OriginalRemoteHost = host;

                    result.RemoteHost = new ServerAddress(host, port);
                    // False marks the demux for the monitor thread to connect and start its reader
                    // on the next pass.
                    result.Initialized = false;
                    result.RegisterforApplicationClose();

                    TCPDemuxers.Add(keyName, result);
                    _log.Info("GetInstance", String.Format("Created new TCPDemux with DemuxID: {0} for host: {1}", result.DemuxIDProperty, host));

                    // Only a newly created demux gets a dispatcher header; a reused demux returns
                    // without sending a new one.
                    byte[] dispatcherHeader = SocketFactory.CreateDispatcherHeaderBytes(entityID, SocketFactory.ConnectionProtocol.MediaStream, (long)sessionID, result.DemuxID);
                    result.LastDispatchHeader = dispatcherHeader;
                    // The monitor thread sends LastDispatchHeader once while this is true, then
                    // clears it and sets TcpPortReady.
                    result.NewDispatchHeader = true;
                    // we are ready to send the header
                }


                
                // Runs inside the lock, so two concurrent callers cannot both start a monitor
                // thread.
                if (TCPMonitorThread == null || !TCPMonitorThread.IsAlive)
                {
                    TCPMonitorThread = new Thread(TcpMonitorThreadFunction);
                    TCPMonitorThread.Priority = ThreadPriority.Normal;
                    TCPMonitorThread.IsBackground = true;
                    TCPMonitorThread.Name = "TCPMonitorThread";
                    TCPMonitorThread.Start();
                    
                    
                }
                
            }
            
            timespend = 0;
            // The wait runs outside the lock so the monitor thread can take it and send the
            // header. It polls every 100 ms, and after 100 polls (10,000 ms) it logs and returns
            // the demux even though it is not ready.
            while (result!=null && !result.TcpPortReady )
            {
                Thread.Sleep(100);
                timespend += 100;
                if (timespend == 10*1000)
                {
                    _log.Error("GetInstance", "Timeout while waiting for TCPDemux to connect");
                    break;
                }
            }

            return result;
        }

        private string CreateKey(Guid installationID, string host, int port)
        {
            return installationID.ToString() + host + port.ToString();
        }

        /// <summary>
        /// Runs until TcpDemux.Exiting is seen or an exception leaves the loop. hasTcpConnectError
        /// is reset only when a demux is being initialized, and it gates the later steps for that
        /// demux.
        /// </summary>
        private void TcpMonitorThreadFunction()
        {
            bool hasTcpConnectError = false;
            try
            {
                while (true)
                {
                    lock (TCPDemuxersLock)
                    {
                        foreach (TcpDemux tcpDemux in TCPDemuxers.Values)
                        {
                            // Returning from inside the lock statement releases the lock, so
                            // GetInstance callers are not left blocked.
                            if (TcpDemux.Exiting)
                            {
                                return;
                            }
                            if (!tcpDemux.Initialized)
                            {
                                // Set before connecting, so a failed connect is not retried here;
                                // the demux is marked broken and GetInstance replaces it on its
                                // next call.
                                tcpDemux.Initialized = true;
                                hasTcpConnectError = false;
                                // disconnect from old socket and end old thread
                                try
                                {
                                    if (tcpDemux.VideoDataSocket != null)
                                    {
                                        if (tcpDemux.VideoDataSocket.Connected || tcpDemux.VideoDataSocket.IsBound)
                                        {
                                            tcpDemux.VideoDataSocket.Close();
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    _log.Error("TcpMonitorThreadFunction", string.Format("Exception in TcpDemux.GetInstance while disconnecting : {0}", e));
                                }
                                try
                                {
                                    // The address actually dialed comes from NatMapping.Map and
                                    // can differ from OriginalRemoteHost and OriginalRemotePort,
                                    // which are kept for the dictionary key.
                                    tcpDemux.RemoteHost = SolneDor.DataAccess.NatMapping.Map(tcpDemux.RemoteInstallationID, tcpDemux.OriginalRemoteHost, tcpDemux.OriginalRemotePort);

                                    try
                                    {
                                        //IP v4 should be faster, try it first, try ipv6 on faillure
                                        tcpDemux.VideoDataSocket = CreateSocket(tcpDemux.RemoteHost.Host, tcpDemux.RemoteHost.Port, AddressFamily.InterNetwork, TimeSpan.FromSeconds(4));
                                    }
                                    catch(Exception e)
                                    {
                                        _log.Debug("TcpMonitorThreadFunction", "Exception opening ip v4 VideoDataSocket: " + e.Message);
                                        // The address family preference only matters for host
                                        // names; for a literal IP both attempts target the same
                                        // endpoint.
                                        tcpDemux.VideoDataSocket = CreateSocket(tcpDemux.RemoteHost.Host, tcpDemux.RemoteHost.Port, AddressFamily.InterNetworkV6, TimeSpan.FromSeconds(4));
                                    }
                                    // 15000 ms receive timeout on the new socket. If CreateSocket
                                    // returned null because no address resolved, this line throws
                                    // and the catch below marks the demux broken.
                                    tcpDemux.VideoDataSocket.ReceiveTimeout = 15000; // 15 seconds
                                    _log.Debug("TcpMonitorThreadFunction", string.Format("Socket Connected to:{0}:{1}", tcpDemux.RemoteHost.Host.ToString(), tcpDemux.RemoteHost.Port.ToString()));
                                }
                                catch (Exception e)
                                {
                                    if (TcpDemux.Exiting)
                                    {
                                        return;
                                    }
                                    // The one-second sleep in this catch runs while the lock is
                                    // held.
                                    hasTcpConnectError = true;
                                    if (tcpDemux != null)
                                    {
                                        tcpDemux.ConnectionIsBroken = true;
                                        tcpDemux.RaiseOnConnectionBroken(new ConnectionBrokenEventArgs(String.Format("tcpMonitorThread: Error while trying to connect to {0}:{1}", tcpDemux.RemoteHost.Host.ToString(), tcpDemux.RemoteHost.Port.ToString())));
                                    }
                                    _log.Error("TcpMonitorThreadFunction", "Exception: " + e.ToString());
                                //wait some time as there was a socket error
                                Thread.Sleep(1000);
                                }
                                // end old thread
                                try
                                {
                                    // The old reader thread is aborted only after a new socket is
                                    // connected.
                                    if (!hasTcpConnectError)
                                    {
                                        if ( tcpDemux.DemuxThread != null)
                                        {
                                            tcpDemux.DemuxThread.Abort();
                                        }
                                    }
                                }
                                catch(Exception e)
                                {
                                    _log.Error("TcpMonitorThreadFunction", string.Format("tcpMonitorThread exception while demuxThread.Abort(): {0}", e));
                                    // A failed Abort also stops the new reader from starting and
                                    // the header from being sent.
                                    hasTcpConnectError = true;
                                }

                                //Start neuen Thread....
                                try
                                {
                                    
                                    if (!hasTcpConnectError)
                                    {
                                            // The reader reads from the new socket and is wired to
                                            // this demux's GetReceiver and ConnectionBroken.
                                            tcpDemux.TcpDemuxThreadClass = new TCPDemuxSocketReader(tcpDemux.VideoDataSocket);
                                            tcpDemux.TcpDemuxThreadClass.GetStreamReceiver = tcpDemux.GetReceiver;
                                            tcpDemux.TcpDemuxThreadClass.ConnectionBroken = tcpDemux.ConnectionBroken;
                                        tcpDemux.DemuxThread = new Thread(tcpDemux.TcpDemuxThreadClass.ReadStreamingDataInternal);
                                        // Background, so the reader does not keep the process
                                        // alive; highest priority for the receive loop.
                                        tcpDemux.DemuxThread.Priority = ThreadPriority.Highest;
                                        tcpDemux.DemuxThread.Name = "TcpDemux.DemuxThread";
                                        tcpDemux.DemuxThread.IsBackground = true;
                                        tcpDemux.DemuxThread.Start();
                                    }
                                }
                                catch (Exception e)
                                {
                                    if (TcpDemux.Exiting)
                                    {
                                        return;
                                    }
                                    hasTcpConnectError = true;
                                    _log.Error("TcpMonitorThreadFunction", string.Format("tcpMonitorThread exception: {0}", e));
                                }

                                
                            }

                            string endPointAsString = string.Format("[{0}:{1}]",tcpDemux.RemoteHost.Host,tcpDemux.RemoteHost.Port);
                            //send DispatcherHeader
                            try
                            {
                                // This is the only place TcpPortReady is set, which is what ends
                                // the wait loop in GetInstance.
                                if (!hasTcpConnectError && tcpDemux.NewDispatchHeader)
                                {
                                    //send Dispatcher Header
                                    tcpDemux.VideoDataSocket.Send(tcpDemux.LastDispatchHeader);
                                    tcpDemux.NewDispatchHeader = false;
                                    tcpDemux.TcpPortReady = true;
                                }
                            }
                            catch (Exception e)
                            {
                                
                                if (TcpDemux.Exiting)
                                {
                                    return;
                                }
                                // A send failure marks the demux broken, so the next GetInstance
                                // for its key builds a new one.
                                tcpDemux.ConnectionIsBroken = true;
                                tcpDemux.RaiseOnConnectionBroken(new ConnectionBrokenEventArgs("tcpMonitorThread: Error while sending dispatchheader "+endPointAsString));
                                _log.Error("TcpMonitorThreadFunction", "tcpMonitorThread exception while sending DispatchHeader: "+endPointAsString+ " "+ e.Message);
                                //wait some time as there was a socket error
                                Thread.Sleep(1000);

                            }
                            // check connection status
                            try
                            {
                                // Checks run in order: null socket, not Connected, Poll for an
                                // error, then Poll for writability. The first failing check marks
                                // the demux broken and raises the event, and exceptions from the
                                // event handlers are logged so the broken state stays.
                                if (tcpDemux.Initialized && !tcpDemux.ConnectionIsBroken)
                                {
                                    if (tcpDemux.VideoDataSocket == null)
                                    {
                                        _log.Error("TcpMonitorThreadFunction", "Socket is null "+ endPointAsString);
                                        tcpDemux.ConnectionIsBroken = true;
                                        try
                                        {
                                            tcpDemux.RaiseOnConnectionBroken(new ConnectionBrokenEventArgs("tcpMonitorThread: Socket is null, trying to reconnect... "+ endPointAsString));
                                        }
                                        catch (Exception e)
                                        {
                                            _log.Error("TcpMonitorThreadFunction", " Error Signaling ConnectionBroken, Continue anyway and reset Connection: " + e.Message + " "+ e.StackTrace);
                                        }
                                    }
                                    else 
                                    {
                                        if (tcpDemux.VideoDataSocket.Connected == false)
                                        {
                                            if (!tcpDemux.ConnectionIsBroken)
                                            {
                                                _log.Error("TcpMonitorThreadFunction", "Socket is disconnected "+ endPointAsString);
                                            }
                                            tcpDemux.ConnectionIsBroken = true;
                                            try
                                            {
                                                tcpDemux.RaiseOnConnectionBroken(new ConnectionBrokenEventArgs("tcpMonitorThread: Socket is disconnected, trying to reconnect..."));
                                            }
                                            catch (Exception e)
                                            {
                                                _log.Error("TcpMonitorThreadFunction", " Error Signaling ConnectionBroken, Continue anyway and reset Connection: " + e.Message + " " + e.StackTrace);
                                            }
                                            //wait some time as there was a socket error
                                            Thread.Sleep(1000);
                                        }
                                        else if (tcpDemux.VideoDataSocket.Poll(100*1000, SelectMode.SelectError))
                                        {
                                            _log.Error("TcpMonitorThreadFunction", "tcpMonitorThread polling Socket for error was positive "+ endPointAsString);
                                            tcpDemux.ConnectionIsBroken = true;
                                            try
                                            {
                                                tcpDemux.RaiseOnConnectionBroken(new ConnectionBrokenEventArgs("tcpMonitorThread detected a connection error, trying to reconnect..."));
                                            }
                                            catch (Exception e)
                                            {
                                                _log.Error("TcpMonitorThreadFunction", String.Format(" Error Signaling ConnectionBroken, Continue anyway and reset Connection: {0}", e));
                                            }
                                            //wait some time as there was a socket error
                                            Thread.Sleep(1000);
                                        }
                                        else if (tcpDemux.VideoDataSocket.Poll(100 * 1000, SelectMode.SelectWrite) == false)
                                        {
                                            _log.Error("TcpMonitorThreadFunction", "tcpMonitorThread polling Socket for Write-Status was negative "+ endPointAsString);
                                            tcpDemux.ConnectionIsBroken = true;
                                            try
                                            {
                                                tcpDemux.RaiseOnConnectionBroken(new ConnectionBrokenEventArgs("tcpMonitorThread: Socket.Write status negative, trying to reconnect..."));
                                            }
                                            catch (Exception e)
                                            {
                                                _log.Error("TcpMonitorThreadFunction", String.Format("Error Signaling ConnectionBroken, Continue anyway and reset Connection: {0}", e));
                                            }
                                            //wait some time as there was a socket error
                                            Thread.Sleep(1000);
                                        }
                                        
                                    }
                                }

                            }
                            catch (Exception e)
                            {
                                
                                // Unless exiting, any exception during the checks also marks the
                                // demux broken and raises the event.
                                if (TcpDemux.Exiting)
                                {
                                    return;
                                }
                                tcpDemux.ConnectionIsBroken = true;
                                _log.Error("TcpMonitorThreadFunction", string.Format("Error in tcpMonitorThread, trying to reconnect: {0}",e));

                                tcpDemux.RaiseOnConnectionBroken(new ConnectionBrokenEventArgs("tcpMonitorThread: Error while Monitoring Connection, trying to reconnect..."));
                                //wait some time as there was a socket error
                                Thread.Sleep(1000);
                            }
                            
                        }

                    }
                    
                    // Sleeps outside the lock, so GetInstance and OnInstallationDisconnected get a
                    // chance to take it between passes.
                    Thread.Sleep(1000);
                }
            }
            catch (Exception error)
            {
                // An exception escaping the loop ends the thread. Unless exiting, it is logged and
                // StaticOnConnectionBroken is raised, and the next GetInstance starts a new
                // thread.
                if (TcpDemux.Exiting)
                {
                    return;
                }
                _log.Error("tcpMonitorThread ended unsuspected", error.ToString());
                if (StaticOnConnectionBroken != null)
                {
                    DelegateUtils.CallDelegate("TcpDemux.tcpMonitorThreadFunction" , StaticOnConnectionBroken,new ConnectionBrokenEventArgs("tcpMonitorThread: Fatal error in tcpMonitorThread"));
                }
            }

        }



        /// <summary>
        ///  remove TcpDemuxers which were created for this installation.
        /// </summary>
        /// <param name="installationID"></param>
        /// <param name="newState"></param>
        private void OnConnectionStateChanged(Guid installationID, ConnectionState newState)
        {
            // Other states leave the installation's demuxes in place.
            if (newState == ConnectionState.ConnectionFailed || newState == ConnectionState.Disconnected)
            	OnInstallationDisconnected(installationID);
        }

        /// <summary>
        /// Closes the sockets of all TcpDemuxers of the given installation and removes them.
        /// </summary>
        /// <param name="installationID">Die GUID der Installation</param>
        private void OnInstallationDisconnected(Guid installationID)
        {
            lock (TCPDemuxersLock)
            {
                // Keys are collected first because removing entries while enumerating Values would
                // throw InvalidOperationException.
                List<string> keysToRemove = new List<string>();

                foreach (TcpDemux tcpDemux in TCPDemuxers.Values)
                {
                    // The key is rebuilt from the original host and port, the same inputs
                    // GetInstance used, so it matches the stored entry.
                    if (installationID.Equals(tcpDemux.RemoteInstallationID))
                        keysToRemove.Add(CreateKey(tcpDemux.RemoteInstallationID, tcpDemux.OriginalRemoteHost, tcpDemux.OriginalRemotePort));
                }

                foreach (string keyToRemove in keysToRemove)
                {
                    TcpDemux tcpDemuxToRemove;
                    if (TCPDemuxers.TryGetValue(keyToRemove, out tcpDemuxToRemove))
                    {
                        if (tcpDemuxToRemove.VideoDataSocket != null)
                        {
                            if (tcpDemuxToRemove.VideoDataSocket.Connected || tcpDemuxToRemove.VideoDataSocket.IsBound)
                            {
                                tcpDemuxToRemove.VideoDataSocket.Close();
                            }
                        }
                        // Once removed, the next GetInstance for this key creates a fresh demux
                        // with a new dispatcher header.
                        TCPDemuxers.Remove(keyToRemove);
                    }

                }
            }
        }

        /// <summary>
        /// A literal IP is used as given; otherwise DNS is asked, and the first address of the
        /// preferred family is taken, else the first address of any family. It returns null only
        /// when no address is found, and it throws when the connect does not finish within the
        /// timeout.
        /// </summary>
        private Socket CreateSocket(string host, int port, AddressFamily preferredAddressFamily, TimeSpan timeout)
        {
            if (_log.IsDebugEnabled())
                _log.Debug("CreateSocket", String.Format("{0}:{1}", host, port));

            IPAddress theEndpoint;
            if (!IPAddress.TryParse(host, out theEndpoint))
            {
                var addressList = new List<IPAddress>(Dns.GetHostEntry(host).AddressList);
                theEndpoint = addressList.Find(address => address.AddressFamily == preferredAddressFamily);
                //If the given host does not have an address of the preferred kind, try the secundary kind
                if (theEndpoint == null && addressList.Count > 0)
                    theEndpoint = addressList[0];
            }

            if (theEndpoint == null)
            {
                _log.Error("CreateSocket", "Could not get IPAddress for " + host);
                return null;
            }

            if (_log.IsDebugEnabled()) _log.Debug("CreateSocket", String.Format("Endpoint to {0}", theEndpoint));

            Socket s = new Socket(theEndpoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp) { Blocking = true };
            // LingerOption(false, 0) turns linger off, so Close returns without waiting for unsent
            // data.
            s.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, new LingerOption(false, 0));

            IAsyncResult result;
            
            IPEndPoint hostEP = new IPEndPoint(theEndpoint, port);
            result = s.BeginConnect(hostEP, null, null);
            // Waits at most the timeout; success is judged only by s.Connected afterwards, and on
            // failure the socket is closed before throwing.
            result.AsyncWaitHandle.WaitOne(timeout, true);
            if (!s.Connected)
            {
                s.Close();
                throw new ApplicationException("Failed to connect server " + host + ":" + port);
            }
            _log.Info("CreateSocket", String.Format("Connection to DM established: {0}:{1}", host, port));

            return s;
        }
    }
}
