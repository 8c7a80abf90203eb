/*
 * An event that carries a counting delta together with the rule and channel IDs it belongs to.
 * Both constructors set its type to COUNTING_TRIGGER.
 */
using System;
using System.Xml.Serialization;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    public class CountingTrigger : HeavyweightEvent
    {
        /// <summary>
        /// The XmlElement names keep the XML element names fixed even if the fields are renamed.
        /// </summary>
        [XmlElement("Delta")]
        public long Delta;

        [XmlElement("RuleId")]
        public long RuleId;

        [XmlElement("ChannelId")]
        public long ChannelId;

        public CountingTrigger()
        {
            Type = EventType.COUNTING_TRIGGER;
        }

        public CountingTrigger(long eventID, long sourceID, long causeID, DateTime time)
            : base(eventID, EventType.COUNTING_TRIGGER, sourceID, causeID, time)
        {
        }
    }
}
