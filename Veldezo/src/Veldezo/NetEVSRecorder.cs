using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Xml;
using Ocularis;
using Veldezo.EVSStatus;

namespace Veldezo
{
    /// <summary>
    /// One recorder of the management server's configuration (its RecorderInfo): the cameras and
    /// outputs it holds, the address its services answer on, and a session on its status service
    /// that brings camera states and subscribed events to their alerts.
    /// </summary>
    public class NetEVSRecorder
    {
        private const string m_statusObject = "/recorderstatusservice/recorderstatusservice.asmx";

        private readonly Dictionary<string, NetEVSCamera> m_cameras = new Dictionary<string, NetEVSCamera>(StringComparer.OrdinalIgnoreCase);
        private readonly List<IRelay> m_relays = new List<IRelay>();
        private readonly NetEVSCentralListener m_state = new NetEVSCentralListener();
        private string m_strToken;
        private Guid m_statusSession = Guid.Empty;

        private DortaVo.LoggerWrapper Logger = DortaVo.LoggerWrapper.GetInstance("NetEVSAdapter", false);

        internal NetEVSAdapter ParentAdapter { get; private set; }

        public string Name { get { return m_state.RecorderName; } }

        internal NetEVSAlert OnlineAlert { set { m_state.m_gotConnectionAlert = value; } }

        internal NetEVSAlert OfflineAlert { set { m_state.m_lostConnectionAlert = value; } }

        /// <summary>
        /// A recorder without an id or web server address is skipped, as is each camera or output
        /// that fails to parse. Behind NAT (the adapter's natfix answer says the client is not
        /// local) the recorder is reached on its NAT address.
        /// </summary>
        internal bool Parse(NetEVSAdapter adapter, XmlNode node, XmlNamespaceManager nsMgr)
        {
            ParentAdapter = adapter;
            m_state.RecorderGuid = XmlUtil.GetStringValue(node, "server:RecorderId", nsMgr);
            m_state.RecorderName = XmlUtil.GetStringValue(node, "server:Name", nsMgr);
            string uri = XmlUtil.GetStringValue(node, "server:WebServerUri", nsMgr);
            if (m_state.RecorderGuid == "error" || uri == "error")
            {
                return false;
            }
            SetFailoverHost(uri);
            NetEVSAdapter.NATInfo nat;
            if (adapter._natInfo.TryGetValue(m_state.RecorderGuid, out nat) && !nat._isLocal)
            {
                m_state.RecorderIP = m_state.RecorderIP.Replace(nat._internalIP, nat._natIP);
            }
            foreach (XmlNode cameraNode in node.SelectNodes("server:Cameras/server:CameraInfo", nsMgr))
            {
                NetEVSCamera camera = new NetEVSCamera();
                if (camera.Parse(cameraNode, this, nsMgr))
                {
                    m_cameras[camera.GetID()] = camera;
                }
            }
            foreach (XmlNode outputNode in node.SelectNodes("server:Outputs/server:OutputInfo", nsMgr))
            {
                NetEVSRelay relay = new NetEVSRelay();
                if (relay.Parse(outputNode, this, nsMgr))
                {
                    m_relays.Add(relay);
                }
            }
            return true;
        }

        public string GetGuid()
        {
            return m_state.RecorderGuid;
        }

        /// <summary>
        /// host:port of the recorder's web server.
        /// </summary>
        public string GetAddress()
        {
            return m_state.RecorderIP;
        }

        /// <summary>
        /// Takes a web server URI such as http://host:port/ and keeps its host:port.
        /// </summary>
        public void SetFailoverHost(string uri)
        {
            m_state.RecorderIP = uri.TrimEnd('/').Split('/')[2];
        }

        public IEnumerable<ICamera> Cameras()
        {
            return m_cameras.Values.Cast<ICamera>();
        }

        public IEnumerable<IRelay> Relays()
        {
            return m_relays;
        }

        // The configuration's hardware, microphones and speakers have no classes in this adapter,
        // so a recorder lists none of them.
        public IEnumerable<IHardwareDevice> HardwareDevices()
        {
            return new IHardwareDevice[0];
        }

        public IEnumerable<IMicrophone> Microphones()
        {
            return new IMicrophone[0];
        }

        public IEnumerable<ISpeaker> Speakers()
        {
            return new ISpeaker[0];
        }

        internal void StopPTZPatrol(string cameraGuid)
        {
            ParentAdapter.StopPTZPatrol(this, cameraGuid);
        }

        internal void InvokePTZPreset(NetEVSPreset preset)
        {
            ParentAdapter.InvokePTZPreset(this, preset);
        }

        /// <summary>
        /// The session belonged to the lost token; the next status check signs up again.
        /// </summary>
        internal void LostToken()
        {
            m_statusSession = Guid.Empty;
        }

        /// <summary>
        /// Starts a status session with the token and subscribes to the states of this recorder's
        /// cameras and to the adapter's events (the alerts whose ids are guids).
        /// </summary>
        internal void SignupForEvents(string token)
        {
            m_strToken = token;
            try
            {
                using (RecorderStatusServiceSoapClient client = StatusClient())
                {
                    m_statusSession = client.StartStatusSession(token);
                    ArrayOfGuid devices = new ArrayOfGuid();
                    devices.AddRange(m_cameras.Keys.Select(id => new Guid(id)));
                    client.SubscribeDeviceStatus(token, m_statusSession, devices);
                    ArrayOfGuid events = new ArrayOfGuid();
                    events.AddRange(EventAlerts().Select(alert => new Guid(alert.GetID())));
                    client.SubscribeEventStatus(token, m_statusSession, events);
                }
                SetState(NetEVSCentralListener.RecorderState.ONLINE);
            }
            catch (Exception e)
            {
                Logger.WriteLine(e);
                m_statusSession = Guid.Empty;
                SetState(NetEVSCentralListener.RecorderState.OFFLINE);
            }
        }

        /// <summary>
        /// Waits up to the timeout for the session's news and hands each camera state to its
        /// camera and each event to its alerts. False when there is no session or the recorder
        /// can't be reached.
        /// </summary>
        internal bool CheckStatus(int millisecondsTimeout)
        {
            if (m_statusSession == Guid.Empty)
            {
                return false;
            }
            try
            {
                StatusBase[] statuses;
                using (RecorderStatusServiceSoapClient client = StatusClient())
                {
                    statuses = client.GetStatus(m_strToken, m_statusSession, millisecondsTimeout) ?? new StatusBase[0];
                }
                SetState(NetEVSCentralListener.RecorderState.ONLINE);
                foreach (StatusBase status in statuses)
                {
                    NetEVSCamera camera;
                    if (status is CameraDeviceStatus && m_cameras.TryGetValue(status.SourceId.ToString(), out camera))
                    {
                        camera.SetStatus((CameraDeviceStatus)status);
                    }
                    else if (status is EventStatus)
                    {
                        foreach (NetEVSAlert alert in EventAlerts().Where(a => new Guid(a.GetID()) == status.SourceId))
                        {
                            alert.FireAlert();
                        }
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                Logger.WriteLine(e);
                m_statusSession = Guid.Empty;
                SetState(NetEVSCentralListener.RecorderState.OFFLINE);
                return false;
            }
        }

        private IEnumerable<NetEVSAlert> EventAlerts()
        {
            Guid id;
            return ParentAdapter.Alerts().OfType<NetEVSAlert>().Where(alert => Guid.TryParse(alert.GetID(), out id)).ToList();
        }

        private RecorderStatusServiceSoapClient StatusClient()
        {
            return new RecorderStatusServiceSoapClient(new BasicHttpBinding(), new EndpointAddress("http://" + GetAddress() + m_statusObject));
        }

        /// <summary>
        /// The first state only sets the record; after it, regaining the recorder fires the
        /// online alert and losing it the offline alert, once per change.
        /// </summary>
        private void SetState(NetEVSCentralListener.RecorderState state)
        {
            NetEVSCentralListener.RecorderState last = m_state.RecorderStatus;
            m_state.RecorderStatus = state;
            if (state == NetEVSCentralListener.RecorderState.ONLINE && last == NetEVSCentralListener.RecorderState.OFFLINE && m_state.m_gotConnectionAlert != null)
            {
                m_state.m_gotConnectionAlert.FireAlert();
            }
            else if (state == NetEVSCentralListener.RecorderState.OFFLINE && last == NetEVSCentralListener.RecorderState.ONLINE && m_state.m_lostConnectionAlert != null)
            {
                m_state.m_lostConnectionAlert.FireAlert();
            }
        }
    }
}
