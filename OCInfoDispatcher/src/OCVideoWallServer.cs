/*
 * Manages this program's link to a video-wall server. Init stores the address and a ServerWelcome,
 * then calls DoConnect, which attaches handlers, sends the welcome and resends every cached panel.
 * SetPanel caches each panel by its _panelID and sends it, so the cache is what gets replayed
 * after a reconnect. A closed channel disposes the client and arms a one-shot 10-second timer that
 * creates a new client and calls DoConnect again. JoinSite and LeaveSite swap in a fresh
 * connection to send one request, and the JoinSiteResponse is handed to both site callbacks, while
 * MonitorCommand messages go to OnMonitorCommandReceived.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ocularis;
using OcularisNet;
using OcularisNet.Messages.Push;
using OcularisNet.Messages.VideoWall;
using System.Timers;
using OcularisNet.Messages.VideoWall.Server;
using OcularisNet.Messages.VideoWall.Client.Commands;


namespace OCInfoDispatcher
{
    public class OCVideoWallServer
    {// server communications manager for ocinfo appearing on a video wall display screen on a site
        #region client stuff
        public delegate void ConnectionStatus(OCVideoWallServer who);
        public delegate void MonitorCommandReceived(MonitorCommand monitorCommand);
        /// <summary>
        /// Callbacks are public delegate fields, checked for null before each call.
        /// </summary>
        public MonitorCommandReceived OnMonitorCommandReceived;
        public ConnectionStatus OnLostConnection;
        public ConnectionStatus OnReconnectAttempt;
        public ConnectionStatus OnGotConnection;

        private System.Timers.Timer _reconnect_timer;

        private bool _disposing;
        private bool _disposed;
        private bool _wasConnected;
        /// <summary>
        /// Holds one entry per _panelID; SetPanel only replaces entries and nothing here removes
        /// them for good.
        /// </summary>
        private Dictionary<Int32, VideoWallPanel> _panelCache = new Dictionary<int, VideoWallPanel>();


        #endregion

        private OcularisNet.Client _client = null;
        private Int32 _iOCNetPort;
        private String _strServerIP;
        /// <summary>
        /// Kept from Init so every reconnect resends the same welcome.
        /// </summary>
        private ServerWelcome _servWelcome;

        public OCVideoWallServer()
        {
        }

        #region internal stuff
        private void DoConnect()
        {
            try
            {
                if (_client.Connect(_strServerIP, _iOCNetPort))
                {
                    // we want to know about inbound messages from the server
                    _client.Channel.GotMessage +=
                      new EventHandler<Channel.GotMessageEventArgs>(Client_GotMessage);

                    // we want an event for the connection dropping
                    _client.Channel.Closed += new EventHandler<Channel.ClosedEventArgs>(Channel_Closed);
                    // On every connect the welcome goes out before any panel.
                    this.Send(_servWelcome);
                    // Replays the cache. For example, after SetPanel for IDs 1 and 2, each
                    // reconnect sends the welcome and then both panels.
                    if (_panelCache.Count != 0)
                    {
                        // reset the panels
                        foreach (VideoWallPanel panel in _panelCache.Values)
                        {
                            this.Send(panel);
                        }
                    }

                    _wasConnected = true;
                    if (OnGotConnection != null)
                    {
                        OnGotConnection(this);
                    }
                }
                else
                {
                    // Refused connect: retry in 10 seconds. Exceptions below are only traced and
                    // schedule nothing.
                    this.ScheduleReconnect();
                }

            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.TraceWarning("Unable to connect to video wall server : " + e.Message);
            }

        }

        private void ScheduleReconnect()
        {
            if (OnLostConnection != null && _wasConnected)
            {
                OnLostConnection(this);
            }
            _wasConnected = false;
            // wait 10 seconds and attempt a reconnect
            _reconnect_timer = new System.Timers.Timer(10000);
            _reconnect_timer.AutoReset = false;
            _reconnect_timer.Elapsed += new ElapsedEventHandler(t_Elapsed);

            _reconnect_timer.Start();

        }

        private void t_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (!_disposing)
            {
                // The spent one-shot timer is disposed and dropped; ScheduleReconnect makes a new
                // one if this attempt is refused.
                _reconnect_timer.Dispose();
                _reconnect_timer = null;

                // Channel_Closed already disposed and nulled the old client, so a new one is
                // needed.
                _client = new OcularisNet.Client();
                if (OnReconnectAttempt != null)
                {
                    OnReconnectAttempt(this);
                }
                this.DoConnect();
            }

        }
        #endregion

        #region public functions
        /// <summary>
        /// Must run before SetPanel or Send, since it creates the client they use. DoConnect traces
        /// its own exceptions, so true only means an attempt was made.
        /// </summary>
        public bool Init(String serverIP, int port, ServerWelcome welcome)
        {
            // e.g. ip = 127.0.0.1, port=7008
            try
            {
                _client = new OcularisNet.Client();
                _strServerIP = serverIP;
                _iOCNetPort = port;
                _servWelcome = welcome;

                DoConnect();

                return (true);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.TraceError("Failure to log into " + _strServerIP + " for video wall server " + e.Message);
            }
            return (false);
        }

        /// <summary>
        /// Does nothing during Dispose; otherwise it releases the client and schedules the next
        /// attempt.
        /// </summary>
        void Channel_Closed(object sender, Channel.ClosedEventArgs e)
        {
            if (!_disposing)
            {
                try
                {
                    _client.Dispose();
                    _client = null;
                }
                catch (Exception) { System.Diagnostics.Trace.WriteLine("exception when disposing client connection"); }
                ScheduleReconnect();
            }
        }

        /// <summary>
        /// Updates the cache, then sends, and always returns true; repeated calls for panel 5 leave
        /// a single entry. Send throws if no client is open, e.g. before Init or while a reconnect
        /// is pending, after the cache is already updated.
        /// </summary>
        public bool SetPanel(VideoWallPanel panel)
        {
            if (_panelCache.ContainsKey(panel._panelID)) _panelCache.Remove(panel._panelID);
            _panelCache.Add(panel._panelID, panel);
            this.Send(panel);
            return (true);
        }
        /// <summary>
        /// Disposes without disconnecting or detaching handlers first.
        /// </summary>
        private void CloseExistingClient()
        {
            if(_client!=null)
            {
                _client.Dispose();
                _client=null;
            }
        }

        public delegate void SiteJoined(JoinSiteResponse response);

        public SiteJoined OnSiteJoined;

        public delegate void SiteUnjoined(JoinSiteResponse response);

        public SiteUnjoined OnSiteUnjoined;

        /// <summary>
        /// Replaces any current connection with a new one to the given server and sends the join.
        /// The result arrives through OnSiteJoined: either the server's JoinSiteResponse, or a
        /// FAILED response made here when the connect is refused or throws.
        /// </summary>
        public void JoinSite(String serverIP, int port, JoinSite joinMsg)
        {
            try
            {
                _strServerIP = serverIP;
                _iOCNetPort = port;
                // Drops the old connection, then connects directly instead of through DoConnect.
                // No welcome or panel replay is sent, and a refused connect is reported to
                // OnSiteJoined rather than retried.
                CloseExistingClient();

                _client = new OcularisNet.Client();
                if (_client.Connect(_strServerIP, _iOCNetPort))
                {
                    // we want to know about inbound messages from the server
                    _client.Channel.GotMessage +=
                      new EventHandler<Channel.GotMessageEventArgs>(Client_GotMessage);

                    // we want an event for the connection dropping
                    _client.Channel.Closed += new EventHandler<Channel.ClosedEventArgs>(Channel_Closed);
                    // The reply arrives in Client_GotMessage as a JoinSiteResponse.
                    this.Send(joinMsg);

                }
                else
                {
                    if (OnSiteJoined != null)
                    {
                        JoinSiteResponse r = new JoinSiteResponse();
                        r.ResponseCode = VideoWallResponse.ResponseCodes.FAILED;
                        r.Message = "No connection to server";
                        OnSiteJoined(r);
                    }
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.TraceWarning("Unable to connect to video wall server : " + e.Message);
                if (OnSiteJoined != null)
                {
                    JoinSiteResponse r = new JoinSiteResponse();
                    r.ResponseCode = VideoWallResponse.ResponseCodes.FAILED;
                    r.Message = e.Message;
                    OnSiteJoined(r);
                }
            }

        }

        /// <summary>
        /// Same pattern as JoinSite with the leave message. Failures go to OnSiteUnjoined, also as
        /// a JoinSiteResponse marked FAILED.
        /// </summary>
        public void LeaveSite(String serverIP, int port, LeaveSite leaveMsg)
        {
            try
            {
                _strServerIP = serverIP;
                _iOCNetPort = port;
                CloseExistingClient();
                _client = new OcularisNet.Client();
                if (_client.Connect(_strServerIP, _iOCNetPort))
                {
                    // we want to know about inbound messages from the server
                    _client.Channel.GotMessage +=
                      new EventHandler<Channel.GotMessageEventArgs>(Client_GotMessage);

                    // we want an event for the connection dropping
                    _client.Channel.Closed += new EventHandler<Channel.ClosedEventArgs>(Channel_Closed);
                    this.Send(leaveMsg);

                }
                else
                {
                    if (OnSiteUnjoined != null)
                    {
                        JoinSiteResponse r = new JoinSiteResponse();
                        r.ResponseCode = VideoWallResponse.ResponseCodes.FAILED;
                        r.Message = "No connection to server";
                        OnSiteUnjoined(r);
                    }
                }


            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.TraceWarning("Unable to connect to video wall server : " + e.Message);
                if (OnSiteUnjoined != null)
                {
                    JoinSiteResponse r = new JoinSiteResponse();
                    r.ResponseCode = VideoWallResponse.ResponseCodes.FAILED;
                    r.Message = e.Message;
                    OnSiteUnjoined(r);
                }
            }
        }

        /// <summary>
        /// Sends on the current client; callers must have one open.
        /// </summary>
        internal void Send(object o)
        {
            _client.Channel.Send(o);
        }

        void Client_GotMessage(object sender, Channel.GotMessageEventArgs e)
        {
            object o = e.ContentObject;
            if (o is MonitorCommand)
            {
                if (OnMonitorCommandReceived != null)
                {
                    OnMonitorCommandReceived(o as MonitorCommand);
                }

            }
            else if(o is JoinSiteResponse)
            {
                // Both callbacks receive every JoinSiteResponse, whichever request it answers, so
                // a subscriber to one must tell them apart itself.
                if (OnSiteJoined != null)
                {
                    OnSiteJoined(o as JoinSiteResponse);
                }
                if (OnSiteUnjoined != null)
                {
                    OnSiteUnjoined(o as JoinSiteResponse);
                }
                // Both handlers are then detached from this channel. Later messages on it,
                // MonitorCommands included, are no longer raised, and its close no longer
                // schedules a reconnect.
                _client.Channel.GotMessage -=
                      new EventHandler<Channel.GotMessageEventArgs>(Client_GotMessage);

                // we want an event for the connection dropping
                _client.Channel.Closed -= new EventHandler<Channel.ClosedEventArgs>(Channel_Closed);

            }

        }

        #region Dispose

        public void Dispose()
        {
            // Also returns early while another call is already disposing.
            if (_disposed || _disposing) return;
            lock (this)
            {
                _disposing = true;
                if (_reconnect_timer != null)
                {
                    _reconnect_timer.Stop();
                    _reconnect_timer.Dispose();
                }
                if (_client != null)
                {
                    _client.Channel.Disconnect();
                    _client.Dispose();
                    _client = null;
                }
                _disposed = true;
            }
        }

        ~OCVideoWallServer()
        {
            // on garbage collection the destructor workds towards a dispose/close down
            Dispose();
        }
        #endregion
        #endregion
    }

}
