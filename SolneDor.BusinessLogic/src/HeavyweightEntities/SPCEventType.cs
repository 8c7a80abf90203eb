/*
 * Fixed catalog of SPC event types and their display text, where each entry pairs a short code
 * string with an integer ID. GetAllValues hands out the catalog, and ToString turns an entry into
 * a localized label. SPCEventGroup uses that label as a group's name and takes ID and Value as the
 * group ID and its first event type.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using SolneDor.TextResources;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class SPCEventType
    {
        public string Value;
        public int ID;
        /// <summary>
        /// The public parameterless constructor leaves Value null and ID 0; only GetAllValues uses
        /// the private constructor below.
        /// </summary>
        public SPCEventType()
        {
        }

        private SPCEventType(string value, int id)
        {
            this.Value = value;
            this.ID = id;
        }

        /// <summary>
        /// This is an iterator, so every enumeration builds 26 new instances; Equals is not
        /// overridden, so compare entries by Value or ID rather than by reference.
        /// </summary>
        public static IEnumerable<SPCEventType> GetAllValues()
        {
            yield return new SPCEventType("BA", 1);
            yield return new SPCEventType("BR", 11);
            yield return new SPCEventType("HA", 3);
            yield return new SPCEventType("HR", 13);
            yield return new SPCEventType("FA", 5);
            yield return new SPCEventType("FR", 15);
            yield return new SPCEventType("PA", 2);
            yield return new SPCEventType("PR", 12);
            yield return new SPCEventType("MA", 4);
            yield return new SPCEventType("MR", 14);
            yield return new SPCEventType("BT", 101);
            yield return new SPCEventType("BJ", 111);
            yield return new SPCEventType("TA", 102);
            yield return new SPCEventType("TR", 112);
            yield return new SPCEventType("UA", 103);
            yield return new SPCEventType("UR", 113);
            yield return new SPCEventType("HT", 203);
            yield return new SPCEventType("HJ", 213);
            yield return new SPCEventType("PT", 202);
            yield return new SPCEventType("PJ", 212);
            yield return new SPCEventType("MT", 204);
            yield return new SPCEventType("MJ", 214);
            yield return new SPCEventType("UT", 301);
            yield return new SPCEventType("UJ", 311);
            yield return new SPCEventType("NR", 401);
            yield return new SPCEventType("NT", 411);
        }

        public override string ToString()
        {
            string textForKey;
	        // The lookup key is the prefix plus the code, for example "SPCEventType_" with "BA".
	        // When no text is found, the Unknown resource is used instead, giving "<Unknown text>
	        // (BA)".
	        if (!SolneDor.TextResources.TextResourceHelper.TryGetValueForPrefixWithString("SPCEventType_", Value, out textForKey))
	        {
                textForKey = SolneDor.TextResources.Resource1.Unknown;
	        }
            return string.Format("{0} ({1})", textForKey, Value);
        }
    }
}
