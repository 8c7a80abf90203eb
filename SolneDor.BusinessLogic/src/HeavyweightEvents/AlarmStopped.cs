using SolneDor.Base;


namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    /// <summary>
    /// The EventType is <see cref="SolneDor.Base.EventType"/>.AlarmEnded.
    /// Fired after an alarm is stopped (i.e. the "reason" for the alarm got deactivated.
    /// This can be accessed in a multiple layer based threat check scenario.
    /// </summary>
    public sealed class AlarmStopped : HeavyweightEvent
    {

        #region Constructors

        /// <summary>
        /// The parameterless constructor uses AlarmStoppedForClient, but the full constructor below
        /// uses AlarmEnded, so the type depends on which constructor built the event.
        /// </summary>
        public AlarmStopped()
            : base(EventType.AlarmStoppedForClient)
        {}

        /// <summary>
        /// Sets the type to AlarmEnded rather than an AlarmStopped type.
        /// </summary>
        public AlarmStopped(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.AlarmEnded, sourceID, causeID, time)
        {}

        #endregion
    }
}
