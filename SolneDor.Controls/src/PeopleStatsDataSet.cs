/*
 * Holds one person record: age, gender classification and a timestamp stored as a long. DateTime
 * converts that long to and from a date through TimeConversion.
 */
using System;
using SolneDor.Base;

namespace SolneDor.Controls
{
    public class PeopleStatsDataSet
    {
		public double Age { get; set; }
		public TrackingDataTargetClassificationSubtypeHuman Type { get; set; }

        public DateTime DateTime
        {
            get { return TimeConversion.LongToDateTime(TimeAsTicks); }
            set { TimeAsTicks = TimeConversion.DateTimeToLong(value); }
        }
        public long TimeAsTicks { get; set; }
    }
}
