/*
 * Represents a locally deferred alarm that carries a free-text user comment. The comment is also
 * added to the event's ToString text through the base class hook.
 */
using SolneDor.Base;


namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    public sealed class AlarmDeferredLocally : HeavyweightEvent
    {
        #region Constructors

        public AlarmDeferredLocally()
            : base(EventType.AlarmDeferredLocally)
        {
        }

        public AlarmDeferredLocally(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.AlarmDeferredLocally, sourceID, causeID, time)
        {
        }
        #endregion

        #region public methods

        #region Properties

        /// <summary>
        /// Free-text comment from the user who deferred the alarm; it may be null.
        /// </summary>
        public string UserComment {get; set;}

        #endregion

        #region public methods

        protected override string GetAppendTextForToString()
        {
            // A null UserComment gives "Comment = ", because string concatenation treats null as
            // empty.
            return "Comment = " + UserComment;
        }

        #endregion

        #endregion
    }
}
