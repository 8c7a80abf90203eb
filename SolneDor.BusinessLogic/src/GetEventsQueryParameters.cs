using System;
using System.Collections.Generic;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// A query for recognition events and their statistics: a plate (empty for any), the groups and lanes (empty for any)
    /// and the time range.
    /// </summary>
    public class GetEventsQueryParameters
    {
        public string LicensePlate { get; set; } = string.Empty;

        public DateTime MinimumTime { get; set; } = DateTime.MinValue;

        public DateTime MaximumTime { get; set; } = DateTime.MaxValue;

        public IEnumerable<long> GroupIds { get; set; } = new long[0];

        public IEnumerable<long> LaneIds { get; set; } = new long[0];
    }
}
