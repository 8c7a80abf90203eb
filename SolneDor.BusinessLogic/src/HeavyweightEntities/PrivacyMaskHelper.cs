/*
 * Selects and repairs time-bounded privacy masks kept in a single list. Both lookups first
 * sanitize the list in place. Sanitizing removes masks whose start lies after their end and sorts
 * the rest by ValidFrom. It then makes the last mask reach the maximum time and repeats passes
 * until every mask starts one unit after the previous one ends, dropping a mask that lies wholly
 * inside its neighbour. The lookups then scan from the newest end backwards, so any non-empty list
 * a caller passes comes back reordered and edited.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    internal class PrivacyMaskHelper
    {
        private readonly ILogger _log = LoggerFactory.GetLogger(typeof(PrivacyMaskHelper));

        /// <summary>
        /// Returns the mask whose range covers the given time. An empty list gives a new default
        /// mask. If no mask covers the time, which includes the case where sanitizing removed every
        /// mask, the method logs an error and returns null.
        /// </summary>
        public VsPrivacyMask GetPrivacyMask(long time, List<VsPrivacyMask> privacyMasks)
        {
            if (privacyMasks.Count == 0)
            {
                return new VsPrivacyMask();
            }

            // Sanitizing makes neighbouring ranges meet end to start, so the backward scan returns
            // the latest mask that covers the time.
            SanitizePrivacyMasks(privacyMasks);

            VsPrivacyMask foundMask = null;
            for (int i = privacyMasks.Count - 1; i >= 0; i--)
            {
                if (privacyMasks[i].ValidFrom <= time && privacyMasks[i].ValidTill >= time)
                {
                    foundMask = privacyMasks[i];
                    break;
                }
            }

            if (foundMask == null)
            {
                _log.Error("GetPrivacyMask",
                    $"No suitable privacy mask found for time [{time} / {TimeConversion.LongToDateTime(time)}], searched list with {privacyMasks.Count} entries");
            }

            return foundMask;
        }

        /// <summary>
        /// Returns the last mask whose ValidTill is the maximum time and keeps it at the end of the
        /// list. An empty list gives a new default mask, and when no such mask exists an error is
        /// logged.
        /// </summary>
        public VsPrivacyMask GetNewestPrivacyMask(List<VsPrivacyMask> privacyMasks)
        {
            if (privacyMasks.Count == 0)
            {
                return new VsPrivacyMask();
            }

            SanitizePrivacyMasks(privacyMasks);

            int last = -1;
            VsPrivacyMask found = null;
            for (int i = privacyMasks.Count - 1; i >= 0; i--)
            {
                if (TimeConversion.IsMaxTime(privacyMasks[i].ValidTill))
                {
                    last = i;
                    found = privacyMasks[i];
                    break;
                }
            }

            if (found == null)
            {
                _log.Error("GetPrivacyMask", $"Did not find newest PrivacyMask, searched {privacyMasks.Count} masks");
            }

            //Maintain list to begin with oldest
            if (last < privacyMasks.Count - 1)
            {
                // For example, a maximum-time mask found at index 1 of 3 is removed and appended,
                // so it ends up at index 2.
                privacyMasks.Remove(found);
                privacyMasks.Add(found);
            }

            return found;
        }

        /// <summary>
        /// Orders masks by ValidFrom in ascending order, with null before any mask. Equal starts
        /// compare as 0, and List.Sort is not stable, so masks with equal starts may end up in
        /// either order.
        /// </summary>
        public int CompareVsPrivacyMasks(VsPrivacyMask mask1, VsPrivacyMask mask2)
        {
            if (mask1 == null && mask2 == null)
            {
                return 0;
            }

            if (mask1 == null)
            {
                return -1;
            }

            if (mask2 == null)
            {
                return 1;
            }

            if (mask1.ValidFrom > mask2.ValidFrom)
            {
                return 1;
            }

            return mask1.ValidFrom < mask2.ValidFrom ? -1 : 0;
        }

        /// <summary>
        /// The while loop repeats whole passes because one pass's edits, such as a removal or a
        /// moved start, can create new mismatches between neighbours that the pass already checked.
        /// </summary>
        public void SanitizePrivacyMasks(List<VsPrivacyMask> privacyMasks)
        {
            if (privacyMasks.Count == 0)
            {
                return;
            }

            // Removing inverted ranges can empty the list, so the count is checked again before
            // sorting and before indexing the last element.
            DeleteInvalidMasks(privacyMasks);
            if (privacyMasks.Count == 0)
            {
                return;
            }

            privacyMasks.Sort(CompareVsPrivacyMasks);
            SetValidityForMostRecentMask(privacyMasks);

            bool maskValidityNeedsUpdate = true;
            while (maskValidityNeedsUpdate)
            {
                maskValidityNeedsUpdate = CheckValidiyRanges(privacyMasks);
            }
        }

        /// <summary>
        /// Makes one pass over neighbouring masks and returns true if it changed anything. A gap
        /// moves the later start back: an end of 100 followed by a start of 150 gives a new start
        /// of 101. An overlap either drops a contained mask or trims the earlier end, so 0–200 and
        /// 150–300 become 0–149 and 150–300.
        /// </summary>
        private static bool CheckValidiyRanges(List<VsPrivacyMask> privacyMasks)
        {
            bool foundNotValidRange = false;

            for (int i = 1; i < privacyMasks.Count; i++)
            {
                if (privacyMasks[i - 1].ValidTill + 1 < privacyMasks[i].ValidFrom)
                {
                    privacyMasks[i].ValidFrom = privacyMasks[i - 1].ValidTill + 1;
                    foundNotValidRange = true;
                }
                else if (privacyMasks[i - 1].ValidTill + 1 > privacyMasks[i].ValidFrom)
                {
                    foundNotValidRange = true;
                    // Passing i by ref lets a removal step i back, so the loop's i++ returns to
                    // the same position, which now holds the next mask.
                    if (!CheckIfMasksContainEachOther(privacyMasks, ref i))
                    {
                        privacyMasks[i - 1].ValidTill = privacyMasks[i].ValidFrom - 1;
                    }
                }
            }

            return foundNotValidRange;
        }


        /// <summary>
        /// Drops masks whose start lies after their end and logs how many were dropped; a mask
        /// whose start equals its end is kept.
        /// </summary>
        private void DeleteInvalidMasks(List<VsPrivacyMask> privacyMasks)
        {
            int foundMasksCount = privacyMasks.RemoveAll(p => p.ValidFrom > p.ValidTill);
            if (foundMasksCount > 0)
            {
                _log.Warn("SanitizePrivacyMasks", $" Deleted {foundMasksCount} non valid privacy masks from configuration.");
            }
        }

        /// <summary>
        /// If the earlier range contains the later one, the later one is removed; if the later
        /// range contains the earlier one, the earlier one is removed. In both cases i is lowered
        /// so the caller compares the surviving mask with its next neighbour.
        /// </summary>
        private static bool CheckIfMasksContainEachOther(List<VsPrivacyMask> privacyMasks, ref int i)
        {
            Range oneRange = new Range(privacyMasks[i - 1].ValidFrom, privacyMasks[i - 1].ValidTill);
            Range otherRange = new Range(privacyMasks[i].ValidFrom, privacyMasks[i].ValidTill);

            if (oneRange.Contains(otherRange))
            {
                privacyMasks.RemoveAt(i--);
                return true;
            }

            if (otherRange.Contains(oneRange))
            {
                privacyMasks.RemoveAt(--i);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Makes the list end with a mask that reaches the maximum time. A mask already ending at
        /// DateTime.MaxValue's converted value is moved to the end; otherwise the last mask's end
        /// is raised to MaxAsLong.
        /// </summary>
        private static void SetValidityForMostRecentMask(List<VsPrivacyMask> privacyMasks)
        {
            if (!TimeConversion.IsMaxTime(privacyMasks[privacyMasks.Count - 1].ValidTill))
            {
                VsPrivacyMask oldMaxTimeMask = privacyMasks.Find(p => p.ValidTill == TimeConversion.DateTimeToLong(DateTime.MaxValue));
                if (oldMaxTimeMask != null)
                {
                    privacyMasks.Remove(oldMaxTimeMask);
                    privacyMasks.Add(oldMaxTimeMask);
                }
                else
                {
                    privacyMasks[privacyMasks.Count - 1].ValidTill = TimeConversion.MaxAsLong;
                }
            }
        }
    }
}
