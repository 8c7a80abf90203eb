/*
 * PrivacyMaskList bundles imported privacy masks with the time window [Start, Stop] they cover and
 * a flag saying whether they apply. PrivacyMaskListCombinator merges such a list into an existing
 * mask timeline. Existing masks outside the window are kept as copies, trimmed so they stop just
 * before and start just after it. Inside the window, the imported masks are clipped to it, or, if
 * the import is disabled or empty, a single disabled mask spans the window. The result is sorted
 * by ValidFrom, and the input masks are never modified.
 */
using SolneDor.Base;
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.BusinessLogic.ViewerCore
{
    internal class PrivacyMaskList
    {
        internal IEnumerable<VsPrivacyMask> Masks { get; }
        internal long Start { get; }
        internal long Stop { get; }
        internal bool Enabled { get; }

        internal PrivacyMaskList(IEnumerable<VsPrivacyMask> masks, long start, long stop, bool enabled)
        {
            Masks = masks;
            Start = start;
            Stop = stop;
            Enabled = enabled;
        }
    }

    internal class PrivacyMaskListCombinator
    {
        /// <summary>
        /// Example: an existing mask 0–100 and an imported window 40–60 give a left copy 0–39, a
        /// right copy 61–100, and the imported masks clipped to 40–60 in between.
        /// </summary>
        internal List<VsPrivacyMask> Combine(IEnumerable<VsPrivacyMask> existingMasks, PrivacyMaskList importedMasks)
        {
            var masks = GetMasksOutOfRange(existingMasks, importedMasks.Start, importedMasks.Stop);
            if (importedMasks.Enabled && importedMasks.Masks.Any())
            {
                masks.AddRange(GetMasksInRange(importedMasks.Masks, importedMasks.Start, importedMasks.Stop));
            }
            else
            {
                AddDisabledMask(masks, importedMasks.Start, importedMasks.Stop);
            }
            masks.Sort((m1, m2) => m1.ValidFrom.CompareTo(m2.ValidFrom));
            return masks;
        }

        private static void AddDisabledMask(List<VsPrivacyMask> masks, long start, long stop)
        {
            var disabledMask = new VsPrivacyMask { Enabled = false, ValidFrom = start, ValidTill = stop };
            masks.Add(disabledMask);
        }

        /// <summary>
        /// Assumes the input is ordered by time: only the last left mask and the first right mask
        /// are trimmed. A mask that spans the whole window lands in both lists, once as a left part
        /// and once as a right part.
        /// </summary>
        internal List<VsPrivacyMask> GetMasksOutOfRange(IEnumerable<VsPrivacyMask> masks, long start, long stop)
        {
            var maskList = masks as List<VsPrivacyMask> ?? masks.ToList();
            var leftMasks = maskList.Where(m => m.ValidFrom < start).Select(m => m.CreateCopy()).ToList();
            AdjustValidTillOfLastMask(leftMasks, start);

            var rightMasks = maskList.Where(m => m.ValidTill > stop).Select(m => m.CreateCopy()).ToList();
            AdjustValidFromOfFirstMask(rightMasks, stop);
            return leftMasks.Concat(rightMasks).ToList();
        }

        private static void AdjustValidTillOfLastMask(List<VsPrivacyMask> masks, long time)
        {
            if (masks.Any())
            {
                var mask = masks.Last();
                if (mask.ValidTill >= time)
                {
                    // Boundaries are inclusive, so moving one tick off start (and stop, below)
                    // leaves the window's edges to the imported masks.
                    mask.ValidTill = time - 1;
                }
            }
        }

        private static void AdjustValidFromOfFirstMask(List<VsPrivacyMask> masks, long time)
        {
            if (masks.Any())
            {
                var mask = masks.First();
                if (mask.ValidFrom <= time)
                {
                    mask.ValidFrom = time + 1;
                }
            }
        }

        /// <summary>
        /// Keeps copies of the masks that IsInRange accepts, then clips only the first one's start
        /// and the last one's end to the window. This relies on the masks being in time order.
        /// </summary>
        internal List<VsPrivacyMask> GetMasksInRange(IEnumerable<VsPrivacyMask> masks, long start, long stop)
        {
            var masksInRange = masks.Where(m => m.IsInRange(start, stop)).Select(m => m.CreateCopy()).ToList();

            if (masksInRange.IsEmpty())
            {
                return masksInRange;
            }

            var first = masksInRange.First();
            var last = masksInRange.Last();
            if (first.ValidFrom < start)
            {
                first.ValidFrom = start;
            }
            if (last.ValidTill > stop)
            {
                last.ValidTill = stop;
            }
            return masksInRange;
        }
    }
}
