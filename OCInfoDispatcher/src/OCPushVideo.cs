/*
 * Keeps one push-video connection to a server. Connect resolves the address, opens an OcularisNet
 * client, hooks the channel's message and close events, and sends a handshake naming this
 * instance. Incoming recipient lists and pushed cameras go out through the delegate fields, and
 * SendCameraToRecipient sends a camera's live URL addressed to one peer's GUID. When the channel
 * closes, the client is dropped and a one-shot 10-second timer calls DoConnect, which repeats the
 * hookup and handshake and schedules another attempt if refused. _disposing, set by Dispose, stops
 * the close and timer handlers from starting new work.
 */
using System;
using System.Linq;
using Ocularis;
using OcularisNet;
using System.Net;
using OcularisNet.Messages.Push;
using System.Diagnostics;
using System.Threading;
using OcularisNet.Messages;
using System.Timers;

namespace OCInfoDispatcher
{
    public class OCPushVideo
    {
        #region events
        public delegate void RecipientListChanged(OcularisNet.Messages.Push.Client[] clientList);
        /// <summary>
        /// These callbacks are public delegate fields, not events, and each is checked for null
        /// before it is invoked.
        /// </summary>
        public RecipientListChanged OnRecipientListChanged;

        public delegate void CameraPushed(PushCamera camera);
        public CameraPushed OnCameraPushed;

        public delegate void ConnectionStatusFunction(OCPushVideo who);

        public event ConnectionStatusFunction OnLostConnection;

        public event ConnectionStatusFunction OnGotConnection;

        public event ConnectionStatusFunction OnReconnectAttempt;

        #endregion

        private OcularisNet.Client _client = null;
        /// <summary>
        /// Made once per instance, so every handshake, including those after reconnects, announces
        /// the same GUID.
        /// </summary>
        private Guid _myguid = Guid.NewGuid();
        private String _identifier = "[id not set]";
        /// <summary>
        /// Replaced by the port parsed in Connect; DoConnect reuses it for reconnects.
        /// </summary>
        private Int32 _iOCNetPort = 7008;


        #region public functions
        public bool Connect(String ip, String port, String identifier)
        {// e.g. ip = 127.0.0.1, port=7008
            var maybeEndPoints = OcularisNet.Dns.GetIPEndPoint(ip + ':' + port);
            if (!maybeEndPoints.Any())
            {
                return false;
            }
            try
            {
                // Stored before connecting so DoConnect can reach the same server later.
                // Int32.Parse throws on a non-numeric port, and the catch turns that into false.
                _strServerIP = ip;
                _iOCNetPort = Int32.Parse(port);
                _identifier = identifier;

                _client = new OcularisNet.Client();

                // we want an event for the connection dropping
                _client.Channel.Closed += new EventHandler<Channel.ClosedEventArgs>(_channel_Closed);
                // we want to know about inbound messages from the server
                _client.Channel.GotMessage += new EventHandler<Channel.GotMessageEventArgs>(_channel_GotMessage);
                // Both handlers are attached before the connect, so a message or close arriving
                // right after it still reaches them.
                _client.Connect(maybeEndPoints.First());
                // assuming there was no exception, we are connected to the server and ready for the handshake
                Handshake();
                // Lets ScheduleReconnect raise OnLostConnection for the first drop.
                _wasConnected = true;
                return (true);
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
                return (false);
            }
        }

        /// <summary>
        /// Sends PushWelcome, then a Push.Client carrying this instance's GUID and identifier, in
        /// that order on every connect. Send failures are only traced, so callers still treat the
        /// connection as made.
        /// </summary>
        private void Handshake()
        {// handshake
            // welcome to our dear customers

            try
            {
                _client.Channel.Send(new PushWelcome());
                OcularisNet.Messages.Push.Client me = new OcularisNet.Messages.Push.Client();

                me.ClientGuid = _myguid;
                me.Name = _identifier;
                _client.Channel.Send(me);
            }
            catch (Exception e)
            {
                Trace.TraceError(e.Message);
            }

        }

        /// <summary>
        /// The URL comes from GetLiveUrl and the destination is the peer's ClientGuid. Errors,
        /// including a null _client while a reconnect is pending, are traced as warnings and not
        /// rethrown.
        /// </summary>
        public void SendCameraToRecipient(ICamera camera, OcularisNet.Messages.Push.Client peer)
        {
            try
            {
                Channel c = _client.Channel;

                PushCamera cam = new PushCamera();
                cam.CameraUrl = camera.GetLiveUrl();
                cam.DestinationClientGuid = peer.ClientGuid;
                c.Send(cam);
            }
            catch (Exception e)
            {
                Trace.TraceWarning(e.Message);
            }
        }

        public void Close()
        {
            // you REALLY want to call this on quit or the log doesn't get the event...
            if (_client != null)
            {
                // Detaching the close handler first means that, if Disconnect raises Closed,
                // _channel_Closed won't dispose the client and schedule a reconnect. Removing a
                // new delegate instance works because delegates compare by target and method.
                _client.Channel.Closed -= new EventHandler<Channel.ClosedEventArgs>(_channel_Closed);
                _client.Channel.Disconnect();
                _client.Dispose();
                _client = null;
            }
        }
        #endregion

        #region internal stuff
        /// <summary>
        /// Message types other than a Push.Client array or a PushCamera are ignored.
        /// </summary>
        void _channel_GotMessage(object sender, Channel.GotMessageEventArgs e)
        {
            if (e.ContentObject is OcularisNet.Messages.Push.Client[])
            {
                OcularisNet.Messages.Push.Client[] recipentList = e.ContentObject as OcularisNet.Messages.Push.Client[];
                if (OnRecipientListChanged != null)
                {
                    OnRecipientListChanged(recipentList);
                }
            }
            else if (e.ContentObject is PushCamera)
            {
                PushCamera cameraPush = e.ContentObject as PushCamera;
                if (OnCameraPushed != null)
                {
                    OnCameraPushed(cameraPush);
                }

            }
        }

        /// <summary>
        /// Skipped during Dispose so a deliberate shutdown does not start reconnecting. Otherwise
        /// the dead client is released and a retry is scheduled.
        /// </summary>
        void _channel_Closed(object sender, Channel.ClosedEventArgs e)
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
        /// OnLostConnection fires once per drop. _wasConnected is cleared here and set again only
        /// by a successful connect or reconnect, so repeated failed attempts don't raise it again.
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
            // AutoReset false makes the timer fire once; a refused attempt creates a fresh timer
            // rather than reusing this one. Elapsed runs on a thread-pool thread, so reconnect
            // events are raised off the caller's thread.
            _reconnect_timer.AutoReset = false;
            _reconnect_timer.Elapsed += new ElapsedEventHandler(t_Elapsed);

            _reconnect_timer.Start();
        }

        private void t_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Checked again because Dispose may have run during the 10-second wait.
            if (!_disposing)
            {
                _reconnect_timer = null;
                // Releases a client left behind when disposing it in _channel_Closed threw before
                // it was nulled.
                if (_client != null) _client.Dispose();
                _client = new OcularisNet.Client();
                if (OnReconnectAttempt != null)
                {
                    OnReconnectAttempt(this);
                }
                this.DoConnect();
            }

        }

        private void DoConnect()
        {
            try
            {
                // Reconnects use the IP-and-port overload, not the endpoint resolved in Connect.
                if (_client.Connect(_strServerIP, _iOCNetPort))
                {
                    // we want to know about inbound messages from the server
                    _client.Channel.GotMessage +=
                      new EventHandler<Channel.GotMessageEventArgs>(_channel_GotMessage);

                    // we want an event for the connection dropping
                    _client.Channel.Closed += new EventHandler<Channel.ClosedEventArgs>(_channel_Closed);

                    this.Handshake();

                    _wasConnected = true;
                    if (OnGotConnection != null)
                    {
                        OnGotConnection(this);
                    }

                }
                else
                {
                    // Refused connect: the next attempt is in 10 seconds, and OnLostConnection
                    // stays quiet because _wasConnected is already false.
                    this.ScheduleReconnect();

                }

            }
            catch (Exception e)
            {
                // An exception here is only traced; no further attempt is scheduled from this
                // path.
                Trace.TraceWarning("Unable to connect to video wall server : " + e.Message);
            }

        }


        #region Dispose

        public void Dispose()
        {
            if (_disposed) return;
            lock (this)
            {
                // Set first, inside the lock, so the close handler and timer callback skip their
                // work from here on.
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

        #endregion
        #endregion


        private bool _disposing;
        private bool _disposed;
        /// <summary>
        /// True from a successful connect until the next ScheduleReconnect.
        /// </summary>
        private bool _wasConnected;
        private String _strServerIP;
        private System.Timers.Timer _reconnect_timer;
    }

}
