/*
 * Holds the reported state of one recorder or camera, keyed by a GUID string, as a serializable
 * record of property-wrapped fields.
 */
using System;

namespace MessageTypes
{
    [Serializable]
    public class StatusEvent
    {
        private string _deviceGUID;
        private StatusType _status;
        private DateTime _lastUpdate;
        private string _comment;
        private SystemType _deviceType;
        private int _dbID;

        public string DeviceGUID
        {
            get { return _deviceGUID; }
            set { _deviceGUID = value; }
        }

        public StatusType Status
        {
            get { return _status; }
            set { _status = value; }
        }

        public DateTime LastUpdate
        {
            get { return _lastUpdate; }
            set { _lastUpdate = value; }
        }

        public string Comment
        {
            get { return _comment; }
            set { _comment = value; }
        }

        public SystemType DeviceType
        {
            get { return _deviceType; }
            set { _deviceType = value; }
        }

        public int DbID
        {
            get { return _dbID; }
            set { _dbID = value; }
        }

        /// <summary>
        /// Stamps LastUpdate with local time from DateTime.Now, not UTC, and fills Comment with the
        /// fixed text "Comment"; DbID stays 0.
        /// </summary>
        public StatusEvent(string guid, StatusType status, SystemType systemType)
        {
            this.DeviceGUID = guid;
            this.Status = status;
            this.DeviceType = systemType;
            this.LastUpdate = DateTime.Now;
            this.Comment = "Comment";
        }

        /// <summary>
        /// Leaves every field at its default: null strings, Unknown status (0), Recorder type (0),
        /// DateTime.MinValue and DbID 0.
        /// </summary>
        public StatusEvent()
        {

        }
    }

    [Serializable]
    public enum SystemType
    {
        Recorder,
        Camera
    }

    [Serializable]
    public enum StatusType
    {
        /// <summary>
        /// ProxyStopped is -1 so it sits apart from the default 0 (Unknown); the rest count up from
        /// there: Enabled 1, Disabled 2, Online 3, Offline 4.
        /// </summary>
        ProxyStopped = -1,
        Unknown = 0,
        Enabled,
        Disabled,
        Online,
        Offline
    }
}
