using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Event type codes that clients compare with and cast to EventType, as EntityTypes does for entity types: a code that
    /// EventType also names has its value; the others take values beyond all of EventType's.
    /// </summary>
    public enum EventTypes : long
    {
        AlarmTriggered = EventType.AlarmTriggered,
        AlarmConfirmed = EventType.AlarmConfirmed,
        AlarmStarted = EventType.ALARM_STARTED_EVENT,
        // the core's stop of an alarm whose trigger ended, as opposed to an operator's confirmation
        AlarmAutomaticallyStopped = EventType.AlarmStopped,
        PasswordChanged = EventType.PasswordChanged,
        UserComment = EventType.UserComment,
        EntityDropped = 0x50000,
        PTZPositionSucceeded = 0x50001,
    }
}
