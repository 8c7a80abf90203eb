/*
 * Extends the serialisable triggered-alarm info with an AlarmStatus, marked as a data member so it
 * is serialised with the base fields. The full constructor passes every other value to the base
 * constructor.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.GatewayService;

namespace SolneDor.VersatileApplicationBase.GatewayService.Helper
{
    [DataContract]
    public class TriggeredAlarmInfoWithState : TriggeredAlarmInfo
    {
        [DataMember]
        public AlarmStatus State { get; set; }

        public TriggeredAlarmInfoWithState(string name, string description, int priority, long time, List<InvolvedCameraInfo> cameras, long alarmID, long eventID, AlarmStatus state)
            : base(name, description, priority, time, cameras, alarmID, eventID)
        {
            State = state;
        }

        public TriggeredAlarmInfoWithState()
        {
            //for serialization
        }
    }
}
