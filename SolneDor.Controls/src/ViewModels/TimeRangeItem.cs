/*
 * Pairs a TimeRange with its localized display name for lists; two items are equal only when both
 * the range and that name are equal.
 */
using System;
using SolneDor.Base;

namespace SolneDor.Controls.ViewModels
{
    public class TimeRangeItem : IEquatable<TimeRangeItem>
    {
        public TimeRange TimeRange { get; }

        /// <summary>
        /// Computed on each read, so it reflects the current localization.
        /// </summary>
        public String Name => SolneDor.Base.TimeRangeExtentions.GetLocalizedString(TimeRange);


        public TimeRangeItem(TimeRange range)
        {
            TimeRange = range;
        }

        public bool Equals(TimeRangeItem obj)
        {
            if (obj == null)
            {
                return false;                
            }
            return TimeRange.Equals(obj.TimeRange) && Name.Equals(obj.Name);
        }
    }
}
