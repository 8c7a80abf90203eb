using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.VersatileApplicationBase.GatewayService.Helper;

namespace SolneDor.GatewayService
{
    /// <summary>
    /// A triggered alarm as the gateway's clients get it: its scenario, priority and time, and the cameras that record
    /// it that the session's user may see live and in the archive.
    /// </summary>
    internal class TriggeredAlarmInfoProvider
    {
        private readonly IGatewayServiceLogic _gatewayServiceLogic;
        private readonly IInstallationFacade _installation;

        public TriggeredAlarmInfoProvider(IGatewayServiceLogic gatewayServiceLogic, IInstallationFacade installation)
        {
            _gatewayServiceLogic = gatewayServiceLogic;
            _installation = installation;
        }

        internal TriggeredAlarmInfo GetTriggeredAlarmInfo(ITriggeredAlarm alarm, SessionContext context) =>
            new TriggeredAlarmInfo(alarm.Alarm?.Name, alarm.Alarm?.Description, alarm.Alarm?.Priority ?? 0, alarm.Time.DateTimeToLong(),
                GetCameras(alarm, context), alarm.AlarmID, alarm.EventID);

        internal TriggeredAlarmInfoWithState GetTriggeredAlarmInfoWithState(ITriggeredAlarm alarm, SessionContext context, EventType eventType) =>
            new TriggeredAlarmInfoWithState(alarm.Alarm?.Name, alarm.Alarm?.Description, alarm.Alarm?.Priority ?? 0, alarm.Time.DateTimeToLong(),
                GetCameras(alarm, context), alarm.AlarmID, alarm.EventID, EntityHandling.GetState(eventType));

        /// <summary>The recording cameras, or else the cameras the scenario marks; the recording runs until the alarm ends (-1 while it runs).</summary>
        private List<InvolvedCameraInfo> GetCameras(ITriggeredAlarm alarm, SessionContext context)
        {
            var ids = alarm.RecordingCameraIDsValid
                ? alarm.RecordingCameraIDs
                : alarm.Alarm?.ClientActions.Where(action => action.Mark).Select(action => action.Cam).ToList() ?? new List<long>();
            var stop = alarm.AlarmEnded ? alarm.EndTime.DateTimeToLong() : -1;
            return ids.Distinct()
                .Where(id => _gatewayServiceLogic.CheckUserRights(context, id, RightType.ARCHIVE, RightType.LIVE))
                .Select(id => new InvolvedCameraInfo(id, _installation.EntityAgent.GetLightweightEntity(id)?.Name ?? string.Empty, alarm.Time.DateTimeToLong(), stop))
                .ToList();
        }
    }
}
