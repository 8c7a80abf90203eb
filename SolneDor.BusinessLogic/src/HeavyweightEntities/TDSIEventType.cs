/*
 * Fixed catalog of TDSI door event codes held as long values, with door status codes 1001–1007 and
 * door control codes 2001–2030. The only constructor is private, so instances come only from
 * GetAllValues. ToString looks up a localized label by the numeric code. The long Value matches
 * the element type of TDSIEventGroup.EventTypes.
 */
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.Serialization;
using SolneDor.Base;
using SolneDor.TextResources;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class TDSIEventType
    {
        // DOOR control
        private const long ACCESS_GRANTED = 2001;
        private const long KEY_NOT_VALID_IN_ACU = 2002;
        private const long KEY_NOT_VALID_IN_READER = 2003;
        private const long KEY_EXPIRED = 2004;
        private const long KEY_NOT_IN_SCHEDULE = 2005;
        private const long ANTIPASSBACK_ENFORCED = 2006;
        private const long NO_PIN = 2007;
        private const long INCORRECT_PIN = 2008;
        private const long FOURTH_INCORRECT_PIN = 2009;
        /// <summary>
        /// The control codes are not contiguous: several numbers between 2009 and 2030 are absent,
        /// for example 2010–2012 and 2014, so do not treat the range as every number between its
        /// ends.
        /// </summary>
        private const long MANTRAP_VIOLATION = 2013;
        private const long ID_ENTERED = 2015;
        private const long PIN_ENTERED = 2016;
        private const long ACCESS_DENIED = 2026;
        private const long ACCESS_DENIED_ACTIVE_INTRUDER_SYSTEM = 2029;
        private const long ACCESS_DENIED_COUNTER_BARRED = 2030;

        // DOOR status
        private const long DOOR_OPENED = 1001;
        private const long DOOR_CLOSED = 1002;
        private const long DOOR_FORCED = 1003;
        private const long DOOR_LOCAL_ALARM = 1004;
        private const long DOOR_REMOTE_ALARM = 1005;
        private const long DOOR_EGRESS_ON = 1006;
        private const long DOOR_EGRESS_OFF = 1007;

        /// <summary>
        /// Readonly and set only in the constructor, so an instance's code never changes after
        /// creation.
        /// </summary>
        public readonly long Value;
        private TDSIEventType(long value)
        {
            this.Value = value;
        }

        /// <summary>
        /// Yields 22 new instances per enumeration: first the seven status codes, then the fifteen
        /// control codes, in the order listed.
        /// </summary>
        public static IEnumerable<TDSIEventType> GetAllValues()
        {
            // DOOR status
            yield return new TDSIEventType(DOOR_OPENED);
            yield return new TDSIEventType(DOOR_CLOSED);
            yield return new TDSIEventType(DOOR_FORCED);
            yield return new TDSIEventType(DOOR_LOCAL_ALARM);
            yield return new TDSIEventType(DOOR_REMOTE_ALARM);
            yield return new TDSIEventType(DOOR_EGRESS_ON);
            yield return new TDSIEventType(DOOR_EGRESS_OFF);

            // DOOR control
            yield return new TDSIEventType(ACCESS_GRANTED);
            yield return new TDSIEventType(KEY_NOT_VALID_IN_ACU);
            yield return new TDSIEventType(KEY_NOT_VALID_IN_READER);
            yield return new TDSIEventType(KEY_EXPIRED);
            yield return new TDSIEventType(KEY_NOT_IN_SCHEDULE);
            yield return new TDSIEventType(ANTIPASSBACK_ENFORCED);
            yield return new TDSIEventType(NO_PIN);
            yield return new TDSIEventType(INCORRECT_PIN);
            yield return new TDSIEventType(FOURTH_INCORRECT_PIN);
            yield return new TDSIEventType(MANTRAP_VIOLATION);
            yield return new TDSIEventType(ID_ENTERED);
            yield return new TDSIEventType(PIN_ENTERED);
            yield return new TDSIEventType(ACCESS_DENIED);
            yield return new TDSIEventType(ACCESS_DENIED_ACTIVE_INTRUDER_SYSTEM);
            yield return new TDSIEventType(ACCESS_DENIED_COUNTER_BARRED);
        }

        public override string ToString()
        {
            string textForKey;
            // The numeric code is turned into its decimal string for the lookup, so 1003 is
            // searched under "TDSIEventType_" with "1003". A miss falls back to the Unknown
            // resource, so the result still has the form "text (1003)".
            if (!SolneDor.TextResources.TextResourceHelper.TryGetValueForPrefixWithString("TDSIEventType_", Value.ToString(), out textForKey))
            {
                textForKey = SolneDor.TextResources.Resource1.Unknown;
            }
            return string.Format("{0} ({1})", textForKey, Value);
        }
    }
}
