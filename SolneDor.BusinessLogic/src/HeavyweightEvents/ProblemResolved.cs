/*
 * Records a problem-resolved entry that carries the time stamp of the original event.
 */
using System;
using System.Xml.Serialization;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    public class ProblemResolved : Logging
    {
        [XmlIgnore]
        public DateTime TimeStampOfOriginalEvent
        {
            get { return TimeConversion.LongToDateTime(TimeStampOfOriginalEventAsLong); }
            set { TimeStampOfOriginalEventAsLong = TimeConversion.DateTimeToLong(value); }
        }

        /// <summary>
        /// Only this long is written to XML, in element T; the DateTime property above is ignored
        /// by the serializer and converts to and from this field on each access.
        /// </summary>
        [XmlElement("T")]
        public long TimeStampOfOriginalEventAsLong;
    }
}
