namespace SolneDor.BusinessLogic.Sound
{
    using SolneDor.BusinessLogic.HeavyweightEntities;
    using SolneDor.BusinessLogic.HeavyweightEvents;

    /// <summary>
    /// Sound for alarms and event notifications is tracked per event ID, which lets one event be
    /// paused and resumed without affecting the others.
    /// </summary>
    public interface INotificationSoundPlayer
    {
        /// <summary>
        /// Starts reproducing the alarm sound if the alarm has a sound
        /// </summary>
        /// <param name="triggeredAlarm">triggered alarm entity with sound information</param>
        void PlayAlarmSound(ITriggeredAlarm triggeredAlarm); 

        /// <summary>
        /// Starts reproducing the event sound if the event has a sound
        /// </summary>
        /// <param name="eventNotificationDetail">event window information</param>
        void PlayEventNotificationSound(Logging loggingEvent, EventNotificationDetail eventNotificationDetail);

        /// <summary>
        /// Pauses sound for a triggered alarm
        /// </summary>
        /// <param name="eventID">event identificator</param>
        void StopAlarmSound(long eventID);

        /// <summary>
        /// Pauses audio event
        /// </summary>
        void StopEventNotificationSound(long eventID);

        /// <summary>
        /// Resume sound for an existing alarm
        /// </summary>
        /// <param name="eventID">event identificator</param>
        void ResumeAlarmSound(long eventID);

        /// <summary>
        /// Resume sound for an existing event notification
        /// </summary>
        /// <param name="eventID">event identificator</param>
        void ResumeEventNotificationSound(long eventID);

        /// <summary>
        /// Stops all sounds
        /// </summary>
        void StopSound();
    }
}
