using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.GatewayService
{
    /// <summary>
    /// A triggered alarm as the gateway keeps it and hands it to its sessions: the alarm, its cameras, and the
    /// sessions it was already sent to.
    /// </summary>
    [DataContract]
    public class AlarmObject : ErrorObject
    {
        private readonly List<string> _informedSessions = new List<string>();

        /// <summary>The event ID of the triggered alarm (-1 for no alarm).</summary>
        [DataMember]
        public long ID;

        [DataMember]
        public long AlarmScenarioID;

        [DataMember]
        public string Description;

        /// <summary>The alarm's time in ms since 1.1.1970.</summary>
        [DataMember]
        public long Timestamp;

        [DataMember]
        public bool EndWithServer;

        [DataMember]
        public int Priority;

        [DataMember]
        public List<Camera> InvolvedCameras = new List<Camera>();

        public DateTime RealTime;

        public TriggeredAlarmImpl TriggeredAlarm;

        /// <summary>The profiles that may receive the alarm.</summary>
        public List<long> ProfileIDs = new List<long>();

        public AlarmObject(long id, long alarmScenarioID, TriggeredAlarmImpl triggeredAlarm, string description, DateTime realTime, long timestamp, bool endWithServer)
        {
            ID = id;
            AlarmScenarioID = alarmScenarioID;
            TriggeredAlarm = triggeredAlarm;
            Description = description;
            RealTime = realTime;
            Timestamp = timestamp;
            EndWithServer = endWithServer;
        }

        public long GetAlarmScenarioID()
        {
            return AlarmScenarioID;
        }

        public long GetAlarmTimestamp()
        {
            return Timestamp;
        }

        public DateTime GetAlarmTime()
        {
            return RealTime;
        }

        public void AddCamera(long entityID, string name, string thumbnail)
        {
            InvolvedCameras.Add(new Camera { EntityID = entityID, Name = name, Thumbnail = thumbnail });
        }

        /// <summary>Marks the alarm as sent to the session.</summary>
        public void SessionInformed(string sessionID)
        {
            lock (_informedSessions)
            {
                if (!_informedSessions.Contains(sessionID))
                {
                    _informedSessions.Add(sessionID);
                }
            }
        }

        public bool IsSessionInformed(string sessionID)
        {
            lock (_informedSessions)
            {
                return _informedSessions.Contains(sessionID);
            }
        }

        public void RemoveInformedSession(string sessionID)
        {
            lock (_informedSessions)
            {
                _informedSessions.Remove(sessionID);
            }
        }
    }
}
