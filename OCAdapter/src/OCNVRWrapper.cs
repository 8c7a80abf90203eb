using System.Collections.Generic;
using System.Linq;
using Ocularis;

namespace OCAdapter
{
    /// <summary>
    /// One recorder of the site. The base connects to it on demand (Connect) and reports the
    /// connection's state, which OnConnectionStatusChanged hands on.
    /// </summary>
    public class OCNVRWrapper
    {
        public enum DRIVER_STATE
        {
            UNKNOWN,
            CONNECTING,
            CONNECTED,
            DISCONNECTED,
            FAILED_TEMP,
            FAILED_PERM,
            DS_Connected = CONNECTED
        }

        public delegate void ConnectionStatusChanged(OCNVRWrapper wrapper, DRIVER_STATE newState);

        public event ConnectionStatusChanged OnConnectionStatusChanged;

        private readonly OCAdapter _owner;

        internal OCNVRWrapper(OCAdapter owner, BaseServer server)
        {
            _owner = owner;
            ID = server.ID;
            Label = server.Label;
            Driver = server.Driver;
            Cameras = server.Cameras.Select(c => new OCCamera(this, c)).ToList();
        }

        public string ID { get; }
        public string Label { get; }
        public string Driver { get; }
        public DRIVER_STATE State { get; private set; }
        public List<OCCamera> Cameras { get; }

        /// <summary>
        /// The adapter the recorder is reached through: the base proxies its recorders.
        /// </summary>
        public INVRAdapter Adapter { get { return _owner; } }

        internal OCAdapter Owner { get { return _owner; } }

        /// <summary>
        /// Asks the base to connect the recorder, unless it is connected or connecting.
        /// </summary>
        public void Connect()
        {
            if (State == DRIVER_STATE.CONNECTED || State == DRIVER_STATE.CONNECTING)
                return;
            State = DRIVER_STATE.CONNECTING;
            _owner.Send(new NvrConnect { ServerID = ID });
        }

        internal void SetState(DRIVER_STATE state)
        {
            State = state;
            OnConnectionStatusChanged?.Invoke(this, state);
        }
    }
}
