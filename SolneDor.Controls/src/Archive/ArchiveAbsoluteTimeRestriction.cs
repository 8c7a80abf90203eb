/*
 * Clips lists of archive ranges to a fixed window between a start and a stop timestamp. Normal
 * ranges and alarm ranges both go through the same FilterRanges. Ranges that do not touch the
 * window are dropped. Ranges wholly inside it are kept as they are, and ranges that overlap it
 * partly are replaced by trimmed copies. Two restrictions are equal when both bounds match.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.Archive;

namespace SolneDor.Controls.Archive
{
    public class ArchiveAbsoluteTimeRestriction : IArchiveRestriction
    {
        private readonly long _start;
        private readonly long _stop;

        #region constructor
        public ArchiveAbsoluteTimeRestriction(long startTimestamp, long endTimestamp)
        {
            _start = startTimestamp;
            _stop = endTimestamp;
        }
        #endregion

        #region public interface
        public override bool Equals(object obj)
        {
            ArchiveAbsoluteTimeRestriction other = obj as ArchiveAbsoluteTimeRestriction;
            if (other == null)
            {
                return false;
            }
            return _start == other._start && _stop == other._stop;
        }

        public override int GetHashCode()
        {
            return (_start + _start).GetHashCode();
        }

        public override string ToString()
        {
            return
                $"{GetType().Name} Start:{TimeConversion.LongToDateTime(_start)} ({_start}), Stop: {TimeConversion.LongToDateTime(_stop)} ({_stop})";
        }
        #endregion

        List<Range> FilterRanges(List<Range> ranges)
        {
            List<Range> filteredList = new List<Range>();

            foreach (Range r in ranges)
            {
                // The overlap test is inclusive, so a range that only touches the window is kept.
                // For example, with window 100..200, the range 50..100 becomes 100..100.
                if (r.Stop >= _start && r.Start <= _stop)
                {
                    if (r.Start >= _start && r.Stop <= _stop)
                    {
                        // The same Range instance is added, not a copy.
                        filteredList.Add(r);
                    }
                    else
                    {
                        // For example, with window 100..200, the range 50..150 becomes 100..150
                        // and the range 150..250 becomes 150..200.
                        long start = Math.Max(r.Start, _start);
                        long stop = Math.Min(r.Stop, _stop);
                        Range range = new Range(r.InstallationID, r.ID, r.IsRecording, start, stop);
                        // The constructor takes no tag, so Tag is copied over separately to keep
                        // it on the trimmed range.
                        range.Tag = r.Tag;
                        filteredList.Add(range);
                    }
                }
            }

            return filteredList;
        }

        List<Range> IArchiveRestriction.FilterNormalRanges(List<Range> ranges)
        {
            return FilterRanges(ranges);
        }

        List<Range> IArchiveRestriction.FilterAlarmRanges(List<Range> ranges)
        {
            return FilterRanges(ranges);
        }

    }
}
