using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.GatewayService
{
    /// <summary>
    /// Which alarms a session's user receives: the administrator all, other users those whose scenario names the
    /// user's profile or the profile of one of the user's groups.
    /// </summary>
    internal class EntityHandling : Handling
    {
        private const long AdministratorUserID = 1001L;

        public EntityHandling(IGatewayServiceLogic gatewayServiceLogic) : base(gatewayServiceLogic)
        {
        }

        internal static bool CanUserOrGroupReceiveAlarm(SessionContext context, AlarmObject alarm) =>
            CanUserOrGroupReceiveAlarm(context, alarm.ProfileIDs);

        private static bool CanUserOrGroupReceiveAlarm(SessionContext context, ICollection<long> profileIDs) =>
            context.GetUserID() == AdministratorUserID
            || (profileIDs != null && (profileIDs.Contains(context.UserProfile.ID)
                                       || (context.GroupEntities?.Any(group => profileIDs.Contains(group.ProfileID)) ?? false)));

        /// <summary>
        /// The IDs of the alarm scenarios the user receives whose priority lies between the two given (both included),
        /// out of the given scenarios (all when none are given).
        /// </summary>
        internal List<long> GetAlarmFromCache(SessionContext context, int startPriority, int endPriority, List<long> alarmScenarioIDs) =>
            Installation.AlarmAgent.GetAllAlarmScenarios()
                .Where(alarm => alarm.Priority >= startPriority && alarm.Priority <= endPriority
                                && (alarmScenarioIDs == null || alarmScenarioIDs.Count == 0 || alarmScenarioIDs.Contains(alarm.ID))
                                && CanUserOrGroupReceiveAlarm(context, alarm.ProfileIDs))
                .Select(alarm => alarm.ID)
                .ToList();

        /// <summary>The state an alarm is in after the event.</summary>
        internal static AlarmStatus GetState(EventType type)
        {
            switch (type)
            {
                case EventType.ALARM_FINISHED:
                    return AlarmStatus.FINISHED;
                case EventType.ALARM_ACS_CONFIRMED:
                    return AlarmStatus.Confirmed;
                default:
                    return AlarmStatus.Active;
            }
        }
    }
}
