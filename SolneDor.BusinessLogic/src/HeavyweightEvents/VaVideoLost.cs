using SolneDor.Base;



namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    /// <summary>
    /// Ist ein System-Event, welches von VideoAnalytics an den ServerHost gesendet wird, sobald
    /// VideoAnalytics ein Kamerazugriffsproblem feststellt.
    /// </summary>
    public sealed class VaVideoLost : HeavyweightEvent
    {
        #region Constructors

        /// <summary>
        /// Parameterless constructor, used by the XML serializer; it fixes the type to VaVideoLost
        /// and leaves ID, source, cause and time to be set later.
        /// </summary>
        public VaVideoLost()
            : base(EventType.VaVideoLost)
        {
        }

        /// <summary>
        /// Builds a fully identified event with the type fixed to VaVideoLost.
        /// </summary>
        public VaVideoLost(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.VaVideoLost, sourceID, causeID, time)
        {
        }
        #endregion
    }
}
