/*
 * Represents a changed entity status and carries the new status as an int. The status is
 * serialized and also added to the ToString text.
 */
using SolneDor.Base;
using System;
using System.Xml.Serialization;


namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    public sealed class EntityStatusChanged : HeavyweightEvent
    {

        #region Constructors

        public EntityStatusChanged()
            : base(EventType.EntityStatusChanged)
        {
        }

        public EntityStatusChanged(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.EntityStatusChanged, sourceID, causeID, time)
        {
        }
        #endregion

        /// <summary>
        /// Serialized under the element name Status, not NewStatus.
        /// </summary>
        [System.Xml.Serialization.XmlElement("Status")]
        public int NewStatus { get; set; }

        protected override string GetAppendTextForToString()
        {
            // For example, a status of 3 gives "NewStatus=3".
            return "NewStatus=" + NewStatus;
        }
    }
}
