using System;
using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Contains extensions for IEventAgent interface
    /// </summary>
    public static class EventAgentExtensions
    {
        /// <summary>
        /// Gets events
        /// </summary>
        /// <param name="agent">EventAgent to operate with</param>
        /// <param name="eventIDs">ID's of events</param>
        /// <param name="eventTypes">Event types of events</param>
        /// <param name="entityIDs">Entity ID's of events</param>
        /// <param name="causeIDs">Cause ID's of events</param>
        /// <param name="categoryIDs">Category ID's of events</param>
        /// <param name="searchString">String to search for in events</param>
        /// <param name="start">Start date of the event interval</param>
        /// <param name="stop">End date of the event interval</param>
        /// <param name="maxEventCount">Max event count</param>
        /// <returns>Method result containing a list of events</returns>
        public static MethodResult<List<HeavyweightEvent>> GetEvents(this IEventAgent agent, long[] eventIDs, EventType[] eventTypes, long[] entityIDs, long[] causeIDs, long[] categoryIDs, string searchString, long start,
                                                                     long stop, int maxEventCount)
        {
            // Same query as the agent's own overload, with VmsTimeout.Default supplied as the
            // timeout.
            return agent.GetEvents(eventIDs, eventTypes, entityIDs, causeIDs, categoryIDs, searchString, start, stop, maxEventCount, VmsTimeout.Default);
        }

        /// <summary>
        /// Gets events of any category
        /// </summary>
        public static MethodResult<List<HeavyweightEvent>> GetEvents(this IEventAgent agent, long[] eventIDs, EventType[] eventTypes, long[] entityIDs, long[] causeIDs, string searchString, long start,
                                                                     long stop, int maxEventCount)
        {
            return agent.GetEvents(eventIDs, eventTypes, entityIDs, causeIDs, null, searchString, start, stop, maxEventCount, VmsTimeout.Default);
        }

        /// <summary>
        /// Gets events
        /// </summary>
        /// <param name="agent">EventAgent to operate with</param>
        /// <param name="eventIDs">ID's of events</param> 
        /// <param name="eventTypes">Event types of events</param>
        /// <param name="entityIDs">Entity ID's of events</param>
        /// <param name="causeIDs">Cause ID's of events</param>
        /// <param name="searchString">String to search for in events</param>
        /// <param name="start">Start date of the event interval</param>
        /// <param name="stop">End date of the event interval</param>
        /// <param name="maxEventCount">Max event count</param>
        /// <returns>Method result containing a list of events</returns>
        public static MethodResult<List<HeavyweightEvent>> GetSingleEvents(this IEventAgent agent, long[] eventIDs, EventType[] eventTypes, long[] entityIDs, long[] causeIDs, string searchString, long start = -1,
            long stop = -1, int maxEventCount = -1)
        {
            // Start, stop and maxEventCount default to -1 when omitted and are passed on unchanged
            // with the default timeout; how -1 is read is left to the agent.
            return agent.GetSingleEvents(eventIDs, eventTypes, entityIDs, causeIDs, searchString, start, stop, maxEventCount, VmsTimeout.Default);
        }
    }
}
