using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Ocularis;
using OcularisNet;

namespace OCAdapter
{
    /// <summary>
    /// The client of the Ocularis base: logs in, holds the site's recorders (NVRs) and cameras as the
    /// base describes them, and hands on the events and status updates the base sends once subscribed.
    /// It speaks the OcularisNet channel protocol (011): serialized objects over TCP.
    /// </summary>
    public class OCAdapter : INVRAdapter, ISimpleNVRInterface
    {
        public delegate void OnOcularisUpdateDelegate(object obj);

        /// <summary>
        /// Raised with an OCCameraEvent or an OCSystemStatus, on the channel's receiving thread.
        /// </summary>
        public event OnOcularisUpdateDelegate OnOcularisUpdate;

        private Client _client;
        private BaseSite _site;
        private BaseLogin _login;
        private readonly AutoResetEvent _siteReceived = new AutoResetEvent(false);
        private List<OCNVRWrapper> _nvrs = new List<OCNVRWrapper>();
        private List<OCCamera> _cameras = new List<OCCamera>();
        private List<ITrigger> _triggers = new List<ITrigger>();
        private string _error = "";
        private bool _events, _status;

        public IEnumerable<OCNVRWrapper> NVRs { get { return _nvrs; } }

        public LoginResult Login(string host, string user, string pass, Authentication auth, TimeSpan timeout)
        {
            Logout();
            _client = new Client();
            if (!_client.Connect(host))
            {
                _error = "Cannot connect to the Ocularis base at " + host;
                return LoginResult.Failure;
            }
            _client.Channel.GotMessage += Channel_GotMessage;
            _login = new BaseLogin { User = user, Password = pass, Authentication = auth };
            BaseSite site = AskForSite(timeout);
            if (site == null)
            {
                _error = "The Ocularis base did not answer the log-in";
                return LoginResult.Failure;
            }
            _error = site.Error;
            return site.Result;
        }

        /// <summary>
        /// Sends the log-in and waits for the site; a logged-in site replaces the recorders and cameras.
        /// </summary>
        private BaseSite AskForSite(TimeSpan timeout)
        {
            _siteReceived.Reset();
            _client.Channel.Send(_login);
            if (!_siteReceived.WaitOne(timeout))
                return null;
            BaseSite site = _site;
            if (site.Result != LoginResult.Failure)
            {
                _nvrs = site.Servers.Select(s => new OCNVRWrapper(this, s)).ToList();
                _cameras = _nvrs.SelectMany(n => n.Cameras).ToList();
                _triggers = site.Triggers.Select(t => (ITrigger)new OCTrigger(this, t)).ToList();
            }
            return site;
        }

        private void Channel_GotMessage(object sender, Channel.GotMessageEventArgs e)
        {
            object o = e.ContentObject;
            if (o is BaseSite)
            {
                _site = (BaseSite)o;
                _siteReceived.Set();
            }
            else if (o is NvrState)
            {
                NvrState state = (NvrState)o;
                _nvrs.FirstOrDefault(n => n.ID == state.ServerID)?.SetState(state.State);
            }
            else if (o is TimelineAnswer)
            {
                TimelineAnswer answer = (TimelineAnswer)o;
                (GetCameraById(answer.CameraID) as OCCamera)?.SetTimeline(answer);
            }
            else if (o is CameraEventMessage && _events)
            {
                OnOcularisUpdate?.Invoke(new OCCameraEvent((CameraEventMessage)o));
            }
            else if (o is MessageTypes.StatusEvent && _status)
            {
                OnOcularisUpdate?.Invoke(new OCSystemStatus((MessageTypes.StatusEvent)o));
            }
        }

        internal void Send(object message)
        {
            _client?.Channel.Send(message);
        }

        public void Logout()
        {
            _client?.Dispose();
            _client = null;
            _site = null;
            _events = _status = false;
            _nvrs = new List<OCNVRWrapper>();
            _cameras = new List<OCCamera>();
            _triggers = new List<ITrigger>();
        }

        /// <summary>
        /// The base's version; "1.0.0.0" while no base has answered.
        /// </summary>
        public string GetServerVersionString()
        {
            return _site == null ? "1.0.0.0" : _site.Version;
        }

        public string Protocol()
        {
            return _site == null ? "" : _site.Protocol;
        }

        public string GetErrorString()
        {
            return _error;
        }

        public IEnumerable<ICamera> Cameras()
        {
            return _cameras;
        }

        public ICamera GetCameraById(string id)
        {
            return _cameras.FirstOrDefault(c => c.GetID() == id);
        }

        /// <summary>
        /// The ID of the recorder a device belongs to: the recorder itself, or the one holding the camera.
        /// </summary>
        public string GetServerByDeviceId(string deviceId)
        {
            OCNVRWrapper nvr = _nvrs.FirstOrDefault(n => n.ID == deviceId || n.Cameras.Any(c => c.GetID() == deviceId));
            return nvr == null ? "" : nvr.ID;
        }

        /// <summary>
        /// From now on the camera events the base sends are handed on; the base is told to send them.
        /// </summary>
        public void SubscribeOcularisEvents()
        {
            _events = true;
            Send(new MessageTypes.SubscribeEvents { Password = _login?.Password, SubscriptionDetail = MessageTypes.SubscribeEvents.SubscriptionDetails.EventSource });
        }

        /// <summary>
        /// From now on the status updates of recorders and cameras are handed on.
        /// </summary>
        public void SubscribeStatusUpdates()
        {
            _status = true;
        }

        /// <summary>
        /// Reads the site again, so that recorders and cameras added or removed at the base are seen.
        /// </summary>
        public void UpdateAllCameras()
        {
            if (_client != null && _login != null)
                AskForSite(TimeSpan.FromSeconds(30));
        }

        public void RefreshAdapter()
        {
            UpdateAllCameras();
        }

        public bool Detect(string host, TimeSpan timeout)
        {
            using (Client client = new Client())
                return client.Connect(host);
        }

        public string ServerProductName()
        {
            return "Ocularis";
        }

        public void Shutdown()
        {
            Logout();
        }

        public IEnumerable<ITrigger> Triggers() { return _triggers; }

        // The base reports cameras and triggers only; microphones, relays and the like are its recorders'.
        public IEnumerable<IMicrophone> Mics() { return new IMicrophone[0]; }
        public IEnumerable<ISpeaker> Speakers() { return new ISpeaker[0]; }
        public IEnumerable<IInput> Inputs() { return new IInput[0]; }
        public IEnumerable<IRelay> Relays() { return new IRelay[0]; }
        public IEnumerable<IAlert> Alerts() { return new IAlert[0]; }
        public IUserRights UserRights() { return null; }
        public bool GetClientLogOffPrivilege(string username, string password, byte type) { return false; }

        public bool Login(string host, string username, string password, Authentication auth, int timeout)
        {
            return Login(host, username, password, auth, TimeSpan.FromMilliseconds(timeout)) != LoginResult.Failure;
        }

        public int GetCameraCount()
        {
            return _cameras.Count;
        }

        public ICamera GetCamera(int cameraoffset)
        {
            return _cameras[cameraoffset];
        }
    }
}
