/*
 * Restricts archive ranges to one absolute time window from Start to Stop. Overlapping ranges are
 * kept, and any range that crosses a window edge is cut at that edge. The normal and alarm filters
 * apply the same rule.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.Controls
{
    public class ArchiveAbsoluteTimeRestriction : ArchiveRestriction
    {
        long Start;
        long Stop;

        public ArchiveAbsoluteTimeRestriction(long startTimestamp, long endTimestamp)
        {
            Start = startTimestamp;
            Stop = endTimestamp;
        }

        /// <summary>
        /// Two restrictions are equal when both bounds match; any other object type is unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            ArchiveAbsoluteTimeRestriction other = obj as ArchiveAbsoluteTimeRestriction;
            if (other == null)
                return false;

            return Start == other.Start && Stop == other.Stop;
        }

        public override int GetHashCode()
        {
            return (Start + Start).GetHashCode();
        }

        public override string ToString()
        {
            return String.Format("{0} Start:{1} ({2}), Stop: {3} ({4})", GetType().Name,
                    Start.LongToDateTime(), Start, Stop.LongToDateTime(), Stop);
        }

        /// <summary>
        /// Both ends are inclusive. With a window of 100..200, a range 50..150 becomes 100..150 and
        /// 120..180 is kept as it is. A range 200..300 touches the window and shrinks to 200..200,
        /// while 210..300 is dropped. An empty input gives an empty list.
        /// </summary>
        private List<Range> FilterRanges(List<Range> ranges)
        {
            var filteredRanges = new List<Range>();
            foreach (var range in ranges)
            {
                // fits
                if (range.Stop >= Start && range.Start <= Stop)
                {
                    // completly inside
                    if (range.Start >= Start && range.Stop <= Stop)
                    {
                        // The original Range object is reused, not copied.
                        filteredRanges.Add(range);
                    }
                    else // use some part of the range
                    {
                        long innerStart = Math.Max(range.Start, Start);
                        long innerStop = Math.Min(range.Stop, Stop);
                        // A clipped piece is a new Range that keeps the source's installation, ID
                        // and recording flag; the Tag is copied separately below.
                        var innerRange = new Range(range.InstallationID, range.ID, range.IsRecording, innerStart, innerStop);
                        innerRange.Tag = range.Tag;
                        filteredRanges.Add(innerRange);
                    }
                }
            }

            return filteredRanges;
        }

        List<Range> ArchiveRestriction.FilterNormalRanges(List<Range> ranges)
        {
            return FilterRanges(ranges);
        }

        List<Range> ArchiveRestriction.FilterAlarmRanges(List<Range> ranges)
        {
            return FilterRanges(ranges);
        }
    }
}
