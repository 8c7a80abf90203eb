/*
 * Picks a sequence by time from the sequences' cumulated ranges. FindContainingSequence returns
 * the first sequence with a range containing the time. FindNearestSequence returns the sequence
 * with the closest range starting at or after the time (GotoMode.Null) or ending at or before it
 * (GotoMode.Prev). Each sequence's distance is the minimum over its ranges.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.ViewerCore
{
    internal class SequenceFinder
    {
        internal ISequence FindContainingSequence(IEnumerable<ISequence> sequences, long time)
        {
            return sequences.FirstOrDefault(s => s.GetCumulatedRanges().Any(r => r.Contains(time)));
        }

        /// <summary>
        /// The strict comparison keeps the earlier sequence on a tie. The result is null when every
        /// distance is long.MaxValue, meaning no range lies in that direction or every range list
        /// is empty.
        /// </summary>
        internal ISequence FindNearestSequence(IEnumerable<ISequence> sequences, long time, GotoMode direction)
        {
            ISequence nearestSequence = null;
            var shortestDistance = long.MaxValue;

            foreach (var seq in sequences)
            {
                var distance = GetDistance(seq.GetCumulatedRanges(), time, direction);
                if (distance < shortestDistance)
                {
                    shortestDistance = distance;
                    nearestSequence = seq;
                }
            }
            return nearestSequence;
        }

        private static long GetDistance(IReadOnlyCollection<Range> ranges, long time, GotoMode direction)
        {
            if (!ranges.Any())
            {
                return long.MaxValue;
            }
            return ranges.Min(r => GetDistance(r, time, direction));
        }

        /// <summary>
        /// Example with time 100: range 120–150 gives 20 for Null and long.MaxValue for Prev,
        /// because its Stop is past 100; range 50–80 gives 20 for Prev. Any other mode fails a
        /// debug assertion and counts as unreachable.
        /// </summary>
        private static long GetDistance(Range range, long time, GotoMode direction)
        {
            switch (direction)
            {
                case GotoMode.Null:
                    return range.Start >= time ? range.Start - time : long.MaxValue;

                case GotoMode.Prev:
                    return range.Stop <= time ? time - range.Stop : long.MaxValue;

                default:
                    Debug.Fail($"Unsupported {nameof(GotoMode)} '{direction}'!");
                    return long.MaxValue;
            }
        }
    }
}
