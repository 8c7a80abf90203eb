/*
 * Serializes each receiver string as its own R element, with no wrapping element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    public class ReceiverList
    {
        [XmlElement("R")]
        public List<string> Receivers;
    }
}
