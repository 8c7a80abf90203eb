using System;
using Ocularis;

namespace OCAdapter
{
    /// <summary>
    /// A status update of a recorder or camera, from the base's StatusEvent (022), whose status and
    /// device type values are those of Ocularis.SystemState and Ocularis.SystemType.
    /// </summary>
    public class OCSystemStatus : ISystemStatus
    {
        private readonly MessageTypes.StatusEvent _status;
        private SystemState _state;

        internal OCSystemStatus(MessageTypes.StatusEvent status)
        {
            _status = status;
            _state = status.Status == MessageTypes.StatusType.ProxyStopped ? SystemState.Unknown : (SystemState)status.Status;
        }

        public string GetLastComment() { return _status.Comment; }
        public DateTime GetLastUpdateTime() { return _status.LastUpdate; }
        public SystemState GetStatus() { return _state; }
        public string GetSystemGUID() { return _status.DeviceGUID; }
        public SystemType GetSystemType() { return (SystemType)_status.DeviceType; }
        public void SetSystemState(SystemState state) { _state = state; }
    }
}
