using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SolneDor.Base;
using SolneDor.DataAccess.Srpc;

namespace SolneDor.DataAccess
{
    /// <summary>
    /// The 'SrpCom' command dispatcher responsible for receiving and handling commands and intializing the socket connection
    /// </summary>
    public class SrpcDispatcher : ISrpcDispatcher
    {
        private static ILogger Log = LoggerFactory.GetLogger(typeof(SrpcDispatcher));

        /// <summary>
        /// The <c>CommunicationProtocol</c> associated with this <c>Dispatcher</c>.
        /// </summary>
        public ICommunicationProtocol Protocol;

        /// <summary>
        /// The event to be called when the connection state is changed.
        /// </summary>
        public Action<ICommunicationProtocol, ConnectionState> ConnectionStateChangedEvent;

        #region Encryption
        /// <summary>
        /// Applied to outgoing bytes and passed to every protocol created in HandleConnection; set
        /// it before StartListen, because connections accepted earlier keep the value read at
        /// accept time.
        /// </summary>
        public Func<byte[], byte[]> SendTransformation { get; set; }
        /// <summary>
        /// Applied to incoming bytes; like SendTransformation, it is read once per accepted
        /// connection, so later changes reach only new connections.
        /// </summary>
        public Func<byte[], byte[]> ReceiveTransformation { get; set; }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <c>SrpcDispatcher</c> class.
        /// </summary>
        public SrpcDispatcher()
        {
            // Both maps are plain dictionaries with no locking; listener threads read them in
            // OnRequest while registration may write them, so register handlers before listening
            // starts.
            _nameToHandler = new Dictionary<string, SrpcRequestHandler>();
            _idToHandler = new Dictionary<long, SrpcRequestHandler>();
        }

        /// <summary>
        /// Empty on purpose; the dispatcher has nothing to prepare beyond the constructor, so
        /// callers may call it or skip it.
        /// </summary>
        public void Init()
        {
        }

        /// <summary>
        /// Initializes the <c>CommandDispatcher</c> and starts to listen for incoming connections on the specified port.
        /// </summary>
        /// <param name="port">
        /// The listen port.
        /// </param>
        public Error StartListen(int port)
        {
            // Looks up the addresses DNS reports for this machine, but the "V4" listener always
            // binds IPAddress.Any so that loopback and every local IPv4 address are reachable;
            // IPv6 clients are served by the IPv6Any listener.
            IPAddress[] addresses = null;
            IPAddress addr = IPAddress.Any;
            try
            {
                addresses = Dns.GetHostEntry(Environment.MachineName).AddressList;
            }
            catch (Exception)
            {
                Log.Info("StartListen", "Retrieving the DNS host entry failed.");
            }

            if (addresses != null && addresses.Length > 0)
                Log.Info("StartListen", $"Host reports {addresses.Length} addresses; listening on all IPv4 addresses.");

            return StartListen(addr, port);
        }

        /// <summary>
        /// Initializes the <c>CommandDispatcher</c> and starts to listen for incoming connections on the specified port.
        /// </summary>
        /// <param name="addr">
        /// The listen address.
        /// </param>
        /// <param name="port">
        /// The listen port.
        /// </param>
        public Error StartListen(IPAddress addr, int port)
        {
            // A second call is refused while the IPv4 listener exists; Dispose clears it only when
            // Stop succeeds.
            if (_tcpListenerV4 != null)
            {
                Log.Info("StartListen", "TCP/IPv4 connection already established.");
                return new Error(ErrorCode.Srpc_AlreadyConnected);
            }
            try
            {
                _tcpListenerV4 = new TcpListener(addr, port);

                try
                {
                    _tcpListenerV4.Start();
                }
                catch (Exception e)
                {
                    // Clearing the field lets a later StartListen try again after a bind failure
                    // such as a port in use.
                    _tcpListenerV4 = null;
                    Log.Info("StartListen", $"An error occured with the TCP/IPv4 listener: {e.Message}");
                    return new Error(ErrorCode.Srpc_AlreadyConnected);
                }

                // An earlier listener thread can remain after Dispose nulls the listener, so it is
                // aborted before its reference is replaced.
                if (_listenerThreadV4 != null)
                {
                    try
                    {
                        _listenerThreadV4.Abort();
                    }
                    catch (Exception)
                    {
                        Log.Info("StartListen", "An error occurred with aborting the TCP/IPv4 listener thread.");
                        return Error.Unknown;
                    }
                }
                // One accept thread per address family, each given its own listener so the same
                // method serves both.
                ParameterizedThreadStart pts = new ParameterizedThreadStart(WaitForSocketAcceptionRequest);
                _listenerThreadV4 = new Thread(pts);
                // Background threads do not keep the process alive once foreground threads end.
                _listenerThreadV4.IsBackground = true;
                _listenerThreadV4.Name = "SRPCListenerThreadV4";
                _listenerThreadV4.Start(_tcpListenerV4);
            }
            catch (Exception)
            {
                _tcpListenerV4 = null;
                Log.Info("StartListen", "An error occurred with the TCP/IPv4 listener.");
                return Error.Unknown;
            }

            // The IPv6 listener always binds IPv6Any on the same port. If it fails, the IPv4
            // listener stays running while the method still returns Error.Unknown.
            try
            {
                _tcpListenerV6 = new TcpListener(IPAddress.IPv6Any, port);
                // IPv6 only, as it is on Windows: a dual-stack socket (Linux) would take the IPv4 port too.
                _tcpListenerV6.Server.DualMode = false;

                _tcpListenerV6.Start();

                if (_listenerThreadV6 != null)
                {
                    try
                    {
                        _listenerThreadV6.Abort();
                    }
                    catch (Exception)
                    {
                        Log.Info("StartListen", "An error occurred with aborting the TCP/IPv6 listener thread.");
                        return Error.Unknown;
                    }
                }
                ParameterizedThreadStart pts6 = new ParameterizedThreadStart(WaitForSocketAcceptionRequest);
                _listenerThreadV6 = new Thread(pts6);
                _listenerThreadV6.IsBackground = true;
                _listenerThreadV6.Name = "SRPCListenerThreadV6";
                _listenerThreadV6.Start(_tcpListenerV6);
            }
            catch (Exception)
            {
                _tcpListenerV6 = null;
                Log.Info("StartListen", "An error occurred with the TCP/IPv6 listener.");
                return Error.Unknown;
            }

            return Error.OK;
        }

        /// <summary>
        /// Method used by the listening thread controlled by the <c>TcpListener</c> instance.  Waits for a connection request and accepts incoming connection requests.  Handles the newly created connections.
        /// </summary>
        /// <param name="tcpL">
        /// The connection's associated <c>TcpListener</c> instance.
        /// </param>
        private void WaitForSocketAcceptionRequest(object tcpL)
        {
            try
            {
                TcpListener _tcpListener = (TcpListener)tcpL;
                Socket s = null;

                // The loop ends once Dispose has stopped and dropped this listener: the stopped
                // listener makes AcceptSocket throw, which the inner catch logs.
                while (_tcpListener == _tcpListenerV4 || _tcpListener == _tcpListenerV6)
                {
                    s = null;
                    try
                    {
                        s = _tcpListener.AcceptSocket();
                    }
                    catch (Exception e)
                    {
                        Log.Error("WaitForSocketAcceptionRequest", "AcceptSocket failed: " + e.Message);
                    }

                    if (s != null)
                    {
                        // Turns off Nagle batching so that small request and response frames go
                        // out at once.
                        s.NoDelay = true;
                        // Runs on the accept thread, so the next connection is accepted only after
                        // protocol setup for this one returns.
                        HandleConnection(s);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Info("WaitForSocketAcceptionRequest", "Exception: " + e);
            }
        }

        /// <summary>
        /// Method responsible for handling newly accepted connections.  Creates a new <c>CommunicationProtocol</c> with the connection and associates appropriate handling methods to handle the lifespan of the connection.
        /// </summary>
        /// <param name="s">
        /// The newly accepted <c>Socket</c>.
        /// </param>
        private void HandleConnection(Socket s)
        {
            // OnRequest becomes the request callback for every accepted connection; both
            // transformations are captured here.
            MethodResult<ICommunicationProtocol> tr = CommunicationProtocolFactory.CreateSrpcServiceCommunicationProtocol(s, OnRequest, this.SendTransformation, this.ReceiveTransformation, OnConnectionStateChanged);
            if (tr.Result != Error.OK)
            {
                Log.Info("HandleConnection", "Cannot create communication protocol");
                return;
            }

            var protocol = tr.ReturnValue;
            // Hook the callback before raising Connected so that a close during setup still
            // reaches OnConnectionStateChanged and disposes the protocol.
            protocol.OnConnectionStateChanged = OnConnectionStateChanged;
            OnConnectionStateChanged(protocol, ConnectionState.Connected);
        }

        /// <summary>
        /// Method used to associate a named command name with a handling method.  Associates the command that will be received by name.
        /// </summary>
        /// <param name="name">
        /// The command name.
        /// </param>
        /// <param name="handler">
        /// The specified <c>SRPCRequestHandler</c> delegate.
        /// </param>
        public void RegisterRequestName(string name, SrpcRequestHandler handler)
        {
            // Registering an existing name replaces its handler instead of throwing as
            // Dictionary.Add would.
            if (_nameToHandler.ContainsKey(name))
                _nameToHandler.Remove(name);

            _nameToHandler.Add(name, handler);
            _requestNameRepository?.AddRequestName(name);
        }

        /// <summary>
        /// Received requests carry only the identifier of their name; the repository maps it back,
        /// so the names registered so far are added to it.
        /// </summary>
        public void SetRequestNameRepository(ISrpcRequestNameRepository requestNameRepository)
        {
            _requestNameRepository = requestNameRepository;
            foreach (var name in _nameToHandler.Keys)
                _requestNameRepository.AddRequestName(name);
        }

        /// <summary>
        /// Method used to associate a service id with a handling method. Associates the command that will be received by the ServiceID of the sender.
        /// </summary>
        /// <param name="serviceID"></param>
        /// <param name="handler"></param>
        public void RegisterServiceID(long serviceID, SrpcRequestHandler handler)
        {
            // Same replace rule as for names: the last registration for an id wins.
            if (_idToHandler.ContainsKey(serviceID))
                _idToHandler.Remove(serviceID);
            _idToHandler.Add(serviceID, handler);
        }

        /// <summary>
        /// Method to disassociate a named command from a handling method.
        /// </summary>
        /// <param name="name">
        /// The command name.
        /// </param>
        public void DeregisterRequestName(string name)
        {
            if (_nameToHandler.ContainsKey(name))
                _nameToHandler.Remove(name);
        }

        /// <summary>
        /// Method to disassociate a named command from a handling method.
        /// </summary>
        /// <param name="serviceID">
        /// The <c>ServiceID</c> of the sending Service.
        /// </param>
        public void DeregisterServiceID(long serviceID)
        {
            if (_idToHandler.ContainsKey(serviceID))
                _idToHandler.Remove(serviceID);
        }

        /// <summary>
        /// This is the request handler that will be seen by <c>CommunicationProtocol</c>.  Forwards commands to the associated method.
        /// </summary>
        /// <param name="sender">
        /// The <c>CommunicationProtocol</c> that received the command.
        /// </param>
        /// <param name="requestNameHash">
        /// The hash of the command name.
        /// </param>
        /// <param name="req">
        /// The <c>GObject</c> that contains the parameters for the command.
        /// </param>
        private MethodResult<GObject> OnRequest(ICommunicationProtocol sender, byte[] requestNameHash, GObject req)
        {
            MethodResult<GObject> result;
            // An unregistered hash gives an empty string, which can still match a handler
            // registered under the empty name.
            string name = _requestNameRepository != null
                ? _requestNameRepository.GetRequestName(requestNameHash)
                : SrpcHashedRequestNames.GetRequestName(requestNameHash);
            long id = sender.ServiceID;

            // A request with no parameters gets an empty object so that handlers never receive
            // null.
            if (req == null)
                req = new GObject(GObject.TYPE.SRPC_OBJECT, string.Empty, false);

            // Handlers see the resolved name, not the name the sender put into the object.
            req.Name = name;

            SrpcRequestHandler _requestHandler;

            //find handler for name
            if (this._nameToHandler.TryGetValue(name, out _requestHandler))
                result = _requestHandler(req, id);

            //find handler for service id
            else if (this._idToHandler.TryGetValue(id, out _requestHandler))
                result = _requestHandler(req, id);

            //handle invalid request
            else
            {
                // Logs the sender id and resolved name, then answers with Srpc_RequestNotFound
                // rather than throwing.
                Log.Error("OnRequest", $"{sender.ServiceID.FormatAsIDWithOriginalValue()} {name}");
                result = new MethodResult<GObject>(new Error(ErrorCode.Srpc_RequestNotFound));
            }

            return result;
        }

        /// <summary>
        /// Event handler for connection state changes.
        /// </summary>
        /// <param name="sender">
        /// The <c>CommunicationProtocol</c> control that had its connection state changed.
        /// </param>
        /// <param name="state">
        /// The <c>ConnectionState</c> of the <c>CommunicationProtocol</c>.
        /// </param>
        private void OnConnectionStateChanged(ICommunicationProtocol sender, ConnectionState state)
        {
            try
            {
                // The subscriber is called before disposal, so it may still use the protocol on
                // the closing states.
                if (ConnectionStateChangedEvent != null)
                    ConnectionStateChangedEvent(sender, state);

                // Every terminal state disposes the protocol; other states leave it alive.
                if (state == ConnectionState.Closed || state == ConnectionState.BadRequest || state == ConnectionState.ConnectionFailed)
                    sender.Dispose();
            }
            catch (Exception e)
            {
                // Exceptions from subscribers or Dispose are logged and swallowed because this can
                // run on network threads.
                Log.Info("OnConnectionStateChanged", "Exception: " + e);
            }
        }

        /// <summary>
        /// Method used to clean up the <c>CommandDispatcher</c> instance.  Disassociates all of the commands with their handling methods and stops listening for new connections.
        /// </summary>
        public void Dispose()
        {
            // Handlers are cleared first, so requests arriving during shutdown answer
            // Srpc_RequestNotFound.
            _nameToHandler.Clear();
            _idToHandler.Clear();

            if (_tcpListenerV4 != null)
            {
                try
                {
                    // Stopping the listener ends a blocked AcceptSocket before the thread is
                    // aborted.
                    _tcpListenerV4.Stop();
                    // Nulled only after Stop succeeds, so a failed Stop keeps StartListen refusing
                    // to restart.
                    _tcpListenerV4 = null;
                }
                catch (Exception e)
                {
                    Log.Info("Dispose", "TcpListenerV4.Stop: " + e.GetType().Name);
                }
            }

            if (_listenerThreadV4 != null)
            {
                try
                {
                    // The thread ends by itself once its listener is dropped; aborting one that
                    // still runs is the last resort.
                    if (!_listenerThreadV4.Join(1000))
                        _listenerThreadV4.Abort();
                }
                catch (Exception e)
                {
                    Log.Info("Dispose", "ListenerThreadV4.Abort: " + e.GetType().Name);
                }
            }

            if (_tcpListenerV6 != null)
            {
                try
                {
                    _tcpListenerV6.Stop();
                    _tcpListenerV6 = null;
                }
                catch (Exception e)
                {
                    Log.Info("Dispose", "TcpListenerV6.Stop: " + e.GetType().Name);
                }
            }

            if (_listenerThreadV6 != null)
            {
                try
                {
                    if (!_listenerThreadV6.Join(1000))
                        _listenerThreadV6.Abort();
                }
                catch (Exception e)
                {
                    Log.Info("Dispose", "ListenerThreadV6.Abort: " + e.GetType().Name);
                }
            }
        }

        /// <summary>
        /// Stores the connection data.
        /// </summary>
        private IDictionary<string, SrpcRequestHandler> _nameToHandler;
        /// <summary>
        /// Service id to handler; consulted only when no handler is registered under the request
        /// name.
        /// </summary>
        private IDictionary<long, SrpcRequestHandler> _idToHandler;
        private ISrpcRequestNameRepository _requestNameRepository;
        private TcpListener _tcpListenerV4;
        private TcpListener _tcpListenerV6;
        private Thread _listenerThreadV4;
        private Thread _listenerThreadV6;
    }
}
