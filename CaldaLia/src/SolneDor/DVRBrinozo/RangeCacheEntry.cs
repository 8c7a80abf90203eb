using System;
using System.Collections.Generic;
using SolneDor.DVRPluginAPI;

namespace SolneDor.DVRBrinozo
{
    /// <summary>
    /// The recording ranges of one channel for one from/to query (both cut to whole minutes), and when they
    /// were read. An entry made with no arguments carries the oldest age, so it is never used.
    /// </summary>
    public class RangeCacheEntry
    {
        public DateTime CacheAge { get; private set; }
        public DateTime From { get; private set; }
        public DateTime To { get; private set; }
        public List<DVRRange> ListOfRanges { get; private set; }

        public RangeCacheEntry()
        {
        }

        public RangeCacheEntry(DateTime cacheAge, DateTime from, DateTime to, List<DVRRange> listOfRanges)
        {
            CacheAge = cacheAge;
            From = from;
            To = to;
            ListOfRanges = listOfRanges;
        }
    }
}
