using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEvents;

namespace CayugaAdapter
{
    public partial class CayugaAdapter
    {
        private static readonly EventType[] AlarmEventTypes =
        {
            (EventType)EventTypes.AlarmStarted, (EventType)EventTypes.AlarmTriggered,
            (EventType)EventTypes.AlarmAutomaticallyStopped, (EventType)EventTypes.AlarmConfirmed
        };

        /// <summary>
        /// An alarm event of an alarm scenario becomes an alarm of the REST list, with the cameras the
        /// trigger names; other events are left alone.
        /// </summary>
        private void parseAlarm(HeavyweightEvent obj)
        {
            if (!AlarmEventTypes.Contains(obj.Type))
                return;
            var scenario = Install.EntityAgent.GetHeavyweightEntityByID<SolneDor.BusinessLogic.HeavyweightEntities.Alarm>(obj.SourceID).ReturnValue;
            if (scenario == null)
                return;
            Alarm alarm = new Alarm(obj, scenario);
            if (obj is AlarmTriggered triggered)
                populateCamerasOnAlarm(alarm, triggered);
            addAlarmToQueue(alarm);
        }
    }
}
