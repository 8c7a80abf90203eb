/*
 * Keeps a video-wall client connection alive. The constructor creates the OcularisNet client, and
 * Init records the server and calls DoConnect, which hooks the message and close events and sends
 * ClientWelcome. Incoming VideoWallSystem, VideoWallPanel and RemoveStation messages are raised
 * through matching events. A closed channel disposes the client and arms a one-shot 10-second
 * timer whose callback builds a new client and calls DoConnect again, looping on refusal. Dispose,
 * also called from the finalizer, sets _disposing so those handlers stop.
 */
using System;
using System.Linq;
using Ocularis;
using OcularisNet;
using OcularisNet.Messages.Push;
using System.Threading;
using OcularisNet.Messages.VideoWall;
using OcularisNet.Messages.VideoWall.Server;

using System.Diagnostics;
using System.Timers;

using OcularisNet.Messages.VideoWall.Client;

namespace OCInfoDispatcher
{
    public class OCVideoWallClient
    {
        #region events
        public delegate void ReceivedSystem(VideoWallSystem system);
        public event ReceivedSystem OnReceivedSystem;

        public delegate void ReceivedPanel(VideoWallPanel panel);
        public event ReceivedPanel OnReceivedPanel;
        public delegate void RemoveStation(OcularisNet.Messages.VideoWall.Client.RemoveStation panel);
        public event RemoveStation OnRemoveStation;

        public delegate void ConnectionStatusFunction(OCVideoWallClient who);

        public event ConnectionStatusFunction OnLostConnection;

        public event ConnectionStatusFunction OnGotConnection;

        public event ConnectionStatusFunction OnReconnectAttempt;
        #endregion

        #region internals
        private bool _disposing;
        private bool _disposed;
        private bool _wasConnected;
        private OcularisNet.Client _client = null;
        private Int32 _iOCNetPort;
        private String _strServerIP;
        /// <summary>
        /// Each ScheduleReconnect replaces this with a new one-shot timer; t_Elapsed clears it.
        /// </summary>
        private System.Timers.Timer _reconnect_timer;
        private void DoConnect()
        {
            try
            {
                // A false return means refused and goes to ScheduleReconnect; an exception is only
                // traced and schedules nothing.
                if (_client.Connect(_strServerIP, _iOCNetPort))
                {
                    // we want to know about inbound messages from the server
                    _client.Channel.GotMessage +=
                      new EventHandler<Channel.GotMessageEventArgs>(Client_GotMessage);

                    // we want an event for the connection dropping
                    _client.Channel.Closed += new EventHandler<Channel.ClosedEventArgs>(Channel_Closed);

                    // Sent after the handlers are attached, so any reply reaches
                    // Client_GotMessage.
                    Send(new OcularisNet.Messages.VideoWall.Client.ClientWelcome()); // client no longer responsible for their own GUID
                    // Arms OnLostConnection for the next drop.
                    _wasConnected = true;
                    if (OnGotConnection != null)
                    {
                        OnGotConnection(this);
                    }
                }
                else
                {
                    this.ScheduleReconnect();

                }

            }
            catch (Exception e)
            {
                Trace.TraceWarning("Unable to connect to video wall server : " + e.Message);
            }

        }
        #endregion

        /// <summary>
        /// The first DoConnect uses the client made here; Init must follow before Send is usable.
        /// </summary>
        public OCVideoWallClient()
        {
            _client = new OcularisNet.Client();
        }


        #region public functions
        public bool Init(String serverIP, int port)
        {
            // e.g. ip = 127.0.0.1, port=7008
            try
            {
                _strServerIP = serverIP;
                _iOCNetPort = port;
                // DoConnect traces its own failures, so true only means an attempt was made;
                // OnGotConnection reports success.
                this.DoConnect();

                return (true);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.TraceError("Failure to log into " + _strServerIP + " for video wall client " + e.Message);
            }
            return (false);
        }
        #endregion

        #region internal stuff
        /// <summary>
        /// OnLostConnection fires only if the last attempt had connected, so a run of refused
        /// attempts raises it once; then a timer fires once after 10000 ms.
        /// </summary>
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
                _reconnect_timer = null;
                // After a close, _client is null, so a fresh client is built. OnReconnectAttempt
                // is raised on the timer's thread-pool thread before connecting.
                _client = new OcularisNet.Client();
                if (OnReconnectAttempt != null)
                {
                    OnReconnectAttempt(this);
                }
                this.DoConnect();
            }

        }

        /// <summary>
        /// Does nothing during Dispose, so a deliberate shutdown does not trigger reconnects.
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
                catch (Exception) { Trace.WriteLine("exception when disposing client connection"); }
                ScheduleReconnect();
            }
        }

        /// <summary>
        /// Needs a live connection. Between a drop and the next attempt, _client is null and a call
        /// throws NullReferenceException.
        /// </summary>
        public void Send(object o)
        {
            _client.Channel.Send(o);
        }

        /// <summary>
        /// Types other than the three handled are dropped silently.
        /// </summary>
        void Client_GotMessage(object sender, Channel.GotMessageEventArgs e)
        {
            object o = e.ContentObject;
            if (o is VideoWallSystem)
            {
                if (OnReceivedSystem != null)
                {
                    this.OnReceivedSystem(o as VideoWallSystem);
                }
            }
            else if (o is VideoWallPanel)
            {
                if (OnReceivedPanel != null)
                {
                    this.OnReceivedPanel(o as VideoWallPanel);
                }
            }
            else if (o is OcularisNet.Messages.VideoWall.Client.RemoveStation)
            {
                if (OnRemoveStation != null)
                {
                    this.OnRemoveStation(o as OcularisNet.Messages.VideoWall.Client.RemoveStation);
                }
            }
        }
        #region Dispose

        public void Dispose()
        {
            if (_disposed) return;
            lock (this)
            {
                // Set first so Channel_Closed and t_Elapsed stop reacting while the timer and
                // client are torn down.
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

        /// <summary>
        /// Runs Dispose at garbage collection, so a client nobody disposed still disconnects.
        /// </summary>
        ~OCVideoWallClient()
        {
            Dispose();
        }

        #endregion
        #endregion
    }
}
