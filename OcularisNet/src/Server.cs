/*
 * Accepts TCP connections on an IPv4 port and wraps each one in a Channel held in a client list
 * guarded by _lock. Start creates the server and begins an asynchronous accept. Each accept
 * callback opens the Channel, adds it to the list, raises Connected, marks it ready to send and
 * then re-arms the accept. A Channel's Closed event removes it from the list, and Dispose
 * disconnects a snapshot of the clients before closing the listening socket, which ends the accept
 * loop. An optional timer pings all clients every 30 seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using OcularisNet;
using System.Threading;
using System.Diagnostics;
using System.Configuration;
using System.Timers;

namespace OcularisNet
{
    public class Server : IDisposable
    {
        #region Dispose
        ~Server()
        {
            Dispose(true);
        }

        /// <summary>
        /// Dispose is the public method for disposal of the object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose(bool disposing) executes the actual Dispose method. 
        /// </summary>
        /// <param name="disposing"></param>
        protected void Dispose(bool disposing)
        {
            // A second call does nothing because _disposed is checked first.
            if (!this._disposed)
            {
                if (disposing)
                {
                    List<Channel> currentClients;
                    lock (_lock)
                    {
                        // Disconnecting works on a copy taken under the lock, so if Disconnect
                        // raises Closed, channel_Closed can remove entries without altering the
                        // list being looped over, and _lock is not held across Disconnect.
                        currentClients = new List<Channel>(_clients);
                    }

                    if (currentClients.Count > 0)
                    {
                        foreach (Channel channel in currentClients)
                        {
                            channel.Disconnect();
                        }
                    }
                    
                    lock (_lock)
                    {
                        _socket.Close();
                        // The null socket set here under the lock is what a pending accept
                        // callback checks before it stops and declines to re-arm.
                        _socket = null;
                    }
                }
                this._disposed = true;
            }
        }
        #endregion

        private Socket _socket;
        private Object _lock;
        private List<Channel> _clients;
        private bool _disposed;
        /// <summary>
        /// The 30000 ms interval is started only when the KeepAlive setting is exactly "1".
        /// </summary>
        private System.Timers.Timer _aliveTimer = new System.Timers.Timer(30000); // 30 seconds

        public IList<Channel> Clients {
            get { 
              lock (_lock)
              {
                // Returns a read-only copy, so callers can enumerate it without the lock while
                // clients join or leave.
                return new List<Channel>(_clients).AsReadOnly();  
              }
            }
        }
        
        // Events
        public event EventHandler<ConnectedEventArgs> Connected;

      /// <summary>
      /// Event arguments for connected event.
      /// </summary>
        public class ConnectedEventArgs : EventArgs
        {
            public Channel ConnectedChannel
            {
                get { return _connectedChannel; }
            }
            
            public ConnectedEventArgs(Channel connectedChannel)
            {
                _connectedChannel = connectedChannel;
            }

            private Channel _connectedChannel;
        }
        
        private Server()
        {
            _lock = new Object();
            _clients = new List<Channel>();
        }
        
        /// <summary>
        /// Start listening for connections. 
        /// </summary>
        /// <param name="port">The IP port to listen on.</param>
        private void Init(int port)
        {
            _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            _socket.Bind(new IPEndPoint(IPAddress.Any, port));
            // Up to 20 pending connections can queue; the accept loop starts before the keep-alive
            // setting is read.
            _socket.Listen(20);
            _socket.BeginAccept(BeginAccept, null);

            try
            {
              // An error while reading configuration is traced and leaves the server listening,
              // with no pings.
              string keepAlive = ConfigurationManager.AppSettings["KeepAlive"];
              if(!String.IsNullOrEmpty(keepAlive))
              {
                // KeepAlive is turned off by default.
                if(keepAlive.CompareTo("1") == 0)
                {
                  _aliveTimer.Elapsed +=new ElapsedEventHandler(_aliveTimer_Elapsed);
                  _aliveTimer.Enabled = true;
                }
              }
            }
            catch (Exception ex)
            {
              Trace.WriteLine("Error setting up keepalive " + ex.Message);
            }
        }

        /// <summary>
        /// Every 30 seconds send ping with no headers.
        /// </summary>
        private void _aliveTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
          try
          {
            // Sends run while _lock is held, so accepts and closes wait for the round to finish;
            // an exception from any send is swallowed and skips the remaining channels until the
            // next tick.
            lock (_lock)
            {
              foreach (Channel channel in _clients)
              {
                channel.Send("ping");
              }
            }
          }
          catch{}
        }
        
        /// <summary>
        /// Start the server / start listening on overlay.
        /// </summary>
        public static Server Start(int port)
        {
            Server server = new Server();
            server.Init(port);
            return server;
        }

        void BeginAccept(IAsyncResult ar)
        {
            try
            {
                Socket socket;
                lock (_lock)
                {
                  // A null socket means Dispose has run; returning here also skips re-arming,
                  // because the finally block sees the same null.
                  if (_socket == null) { return; }
                  socket = _socket.EndAccept(ar);
                }

                Channel channel = new Channel();
                // Closed is subscribed before OpenAsync, so a close raised at any point after
                // opening reaches channel_Closed.
                channel.Closed += new EventHandler<Channel.ClosedEventArgs>(channel_Closed);
                channel.OpenAsync(socket);

                lock (_lock)
                {
                    _clients.Add(channel);
                }

                if (Connected != null)
                {
                    Connected(this, new ConnectedEventArgs(channel));
                }

                // ReadyToSend is called only after all Connected handlers have returned.
                channel.ReadyToSend();
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Error accepting connection. " + ex.Message);
            }
            finally
            {
                try
                {
                    // Re-arming in finally keeps the loop going after a failed connection; if
                    // BeginAccept itself throws, nothing re-arms and accepting stops.
                    if (_socket != null)
                    {
                        _socket.BeginAccept(BeginAccept, null);
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("Error starting to accept connections. {0} Server shut down.",ex.Message);
                }
            }
        }
        
        void channel_Closed(object sender, Channel.ClosedEventArgs e)
        {
            lock (_lock)
            {
                // remove client from list
                Channel channel = (Channel)sender;
                _clients.Remove(channel);
                // A new delegate for the same method and instance equals the subscribed one, so
                // this removes the subscription.
                channel.Closed -= new EventHandler<Channel.ClosedEventArgs>(channel_Closed);
            }
        }
    }
}
