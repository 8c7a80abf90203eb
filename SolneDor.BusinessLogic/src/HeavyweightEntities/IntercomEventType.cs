/*
 * Fixed set of intercom event kinds, each wrapping an integer code from 0 to 7. The private
 * constructor means instances come only from GetAllValues, and ToString turns a code into a
 * localized label.
 */
using System.Collections.Generic;
using SolneDor.TextResources;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// [DB-ENTITY]
    /// </summary>
    public class IntercomEventType
    {
        private const int NONE = 0;
        private const int CALL_REQUEST_START = 1;
        private const int CALL_REQUEST_END = 2;
        private const int CALL_START = 3;
        private const int CALL_END = 4;
        private const int CALL_DISCRETE = 5;
        private const int CALL_GROUP = 6;
        private const int CALL_REQUEST_EMERGENCY = 7;

        public readonly int Value;
        
        private IntercomEventType(int value)
        {
            Value = value;
        }

        /// <summary>
        /// Each enumeration yields new objects. With no Equals override, two instances with the
        /// same Value are still different objects.
        /// </summary>
        public static IEnumerable<IntercomEventType> GetAllValues()
        {
            yield return new IntercomEventType(NONE);
            yield return new IntercomEventType(CALL_REQUEST_START);
            yield return new IntercomEventType(CALL_REQUEST_END);
            yield return new IntercomEventType(CALL_START);
            yield return new IntercomEventType(CALL_END);
            yield return new IntercomEventType(CALL_DISCRETE);
            yield return new IntercomEventType(CALL_GROUP);
            yield return new IntercomEventType(CALL_REQUEST_EMERGENCY);
        }

        public override string ToString()
        {
            // Looks up the text by the prefix plus the code. For example, CALL_START uses
            // "IntercomEventType_" with "3". When no entry is found, it falls back to the Unknown
            // text.
            if (!TextResourceHelper.TryGetValueForPrefixWithString("IntercomEventType_", Value.ToString(),
                out var textResourceString))
            {
                textResourceString = Resource1.Unknown;
            }
            return textResourceString;
        }
    }
}
