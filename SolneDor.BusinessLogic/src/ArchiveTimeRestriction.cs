/*
 * Cuts an inclusive time window from _start to _stop out of archive ranges, and treats normal and
 * alarm ranges the same way. Each range is kept whole, dropped, trimmed at one end or split in two
 * around the window, and any Tag is copied to the pieces. Equality and the hash use only the two
 * timestamps.
 */
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic.Archive;

namespace SolneDor.BusinessLogic
{
    public class ArchiveTimeRestriction : IArchiveRestriction
    {
        private readonly long _start;
        private readonly long _stop;

        public ArchiveTimeRestriction(long startTimestamp, long endTimestamp)
        {
            _start = startTimestamp;
            _stop = endTimestamp;
        }

        /// <summary>
        /// Compares only the two timestamps, so two restrictions with the same window are equal.
        /// </summary>
        bool Equals(ArchiveTimeRestriction other)
        {
            return _start == other._start && _stop == other._stop;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            var other = obj as ArchiveTimeRestriction;
            if (other == null) return false;
            return Equals(other);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplying by 397 before the XOR keeps swapped start and stop values from
                // hashing alike. unchecked lets the product wrap instead of throwing.
                return (_start.GetHashCode() * 397) ^ _stop.GetHashCode();
            }
        }

        public override string ToString()
        {
            return string.Format("{0} Start:{1} ({2}), Stop: {3} ({4})",
                                 GetType().Name,
                                 TimeConversion.LongToDateTime(_start),
                                 _start,
                                 TimeConversion.LongToDateTime(_stop),
                                 _stop);
        }

        public List<Range> FilterNormalRanges(List<Range> ranges)
        {
            return FilterRanges(ranges);
        }

        public List<Range> FilterAlarmRanges(List<Range> ranges)
        {
            return FilterRanges(ranges);
        }

        private List<Range> FilterRanges(List<Range> ranges)
        {
            var transformedRanges = new List<Range>();
            // A null list gives an empty result rather than an exception.
            if (ranges == null) return transformedRanges;

            foreach (var t in ranges)
            {
                FilterRange(transformedRanges, t);
            }
            return transformedRanges;
        }

        /// <summary>
        /// With a window of 100–200: range 50–300 splits into 50–99 and 201–300; 120–180 is
        /// dropped; 50–150 becomes 50–99; 150–300 becomes 201–300. Both trim checks can match the
        /// same range, which is what makes the split.
        /// </summary>
        private void FilterRange(List<Range> filteredRanges, Range range)
        {
            if (IsRangeNotRestricted(range))
            {
                filteredRanges.Add(range);
                return;
            }

            if (IsRangeCompletelyRestricted(range))
            {
                return;
            }

            if (IsRangeRestrictedAtTheEnd(range))
            {
                var range1 = new Range(range.InstallationID, range.ID, range.IsRecording, range.Start, _start - 1)
                {
                    Tag = range.Tag
                };
                filteredRanges.Add(range1);
            }

            if (IsRangeRestrictedAtTheStart(range))
            {
                var range2 = new Range(range.InstallationID, range.ID, range.IsRecording, _stop + 1, range.Stop)
                {
                    Tag = range.Tag
                };
                filteredRanges.Add(range2);
            }
        }

        private bool IsRangeNotRestricted(Range range)
        {
            // A window whose start equals its stop counts as no restriction at all.
            return _start == _stop || IsRangeBeforeRestriction(range) || IsRangeAfterRestriction(range);
        }

        private bool IsRangeAfterRestriction(Range range)
        {
            return _start < range.Start && _stop < range.Start;
        }

        private bool IsRangeBeforeRestriction(Range range)
        {
            return (_start > range.Stop && _stop > range.Stop);
        }

        private bool IsRangeCompletelyRestricted(Range range)
        {
            // Both bounds are inclusive, so a range that exactly matches the window is removed.
            return range.Start >= _start && range.Stop <= _stop;
        }

        private bool IsRangeRestrictedAtTheStart(Range range)
        {
            return range.Start <= _stop && _stop < range.Stop;
        }

        private bool IsRangeRestrictedAtTheEnd(Range range)
        {
            return range.Start < _start && _start <= range.Stop;
        }
    }
}
