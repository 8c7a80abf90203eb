using SolneDor.Base;


namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    /// <summary>
    /// The EventType is <see cref="SolneDor.Base.EventType"/>.AlarmActivated.
    /// The causing event shall be the AlarmTriggered event and the parent event ID the event ID of the HW-event that triggered the corresponding alarm profile.
    /// </summary>
    public sealed class AlarmActivated : HeavyweightEvent
    {
        #region Constructors

        /// <summary>
        /// Parameterless constructor for XML deserialization; the type is fixed to AlarmActivated.
        /// </summary>
        public AlarmActivated()
            : base(EventType.AlarmActivated)
        {
        }

        /// <summary>
        /// The type is fixed; the cause ID is expected to be the AlarmTriggered event, as the class
        /// summary describes.
        /// </summary>
        public AlarmActivated(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.AlarmActivated, sourceID, causeID, time)
        {
        }
        #endregion
    }
}
