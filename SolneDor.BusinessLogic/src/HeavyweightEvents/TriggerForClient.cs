using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    /// <summary>
    /// Ist ein System-Event, welches von VideoAnalytics an den ServerHost gesendet wird, um
    /// Alarmprofile zu triggern.
    /// </summary>
    public sealed class TriggerForClient : Trigger
    {
        #region Constructors

        /// <summary>
        /// Passes its own type to the protected Trigger constructor, so it does not take on
        /// Trigger's own type.
        /// </summary>
        public TriggerForClient()
            : base(EventType.TriggerForClient)
        {
        }

        public TriggerForClient(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.TriggerForClient, sourceID, causeID, time)
        {
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Replaces Trigger's "TriggerText=..." suffix with a fixed label, so the text of this
        /// subclass never appears in ToString.
        /// </summary>
        protected override string GetAppendTextForToString ()
        {
            return "Trigger for Client";
        }
        #endregion
    }
}
