using SolneDor.Base;


namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    /// <summary>
    /// The EventType is <see cref="SolneDor.Base.EventType"/>AlarmEnded.
    /// Fired after an alarm has ended, i.e. all cameras stop recording and the outputs switch to sleep.
    /// Either the duration completed or the full execution of all delays and actions has been completed.
    /// </summary>
    public sealed class AlarmEnded : HeavyweightEvent
    {
        #region Constructors

        /// <summary>
        /// Parameterless constructor for XML deserialization; the type is fixed to AlarmEnded.
        /// </summary>
        public AlarmEnded()
            : base(EventType.AlarmEnded)
        {}

        /// <summary>
        /// Builds an identified AlarmEnded event; AlarmStopped's full constructor also produces
        /// this type.
        /// </summary>
        public AlarmEnded(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.AlarmEnded, sourceID, causeID, time)
        {}

        #endregion
    }
}
