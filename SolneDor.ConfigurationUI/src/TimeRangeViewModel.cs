using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The slot grid of a weekly time range as TimeRangeView edits it: eight days (Monday to Sunday, then holidays) of 96
    /// quarter-hour slots. A slot's point is (slot index, day index).
    /// </summary>
    public class TimeRangeViewModel
    {
        private const long SlotMilliseconds = WeeklyTimeRange.MAX_VALUE / 96;

        public TimeRangeViewModel()
        {
            Days = new List<TimeSlotsViewModel>();
            for (int day = 0; day < 8; day++)
            {
                Days.Add(new TimeSlotsViewModel());
            }
        }

        /// <summary>
        /// Raised by the view after each edit of the grid.
        /// </summary>
        public event EventHandler TimeRangeChanged;

        public List<TimeSlotsViewModel> Days { get; private set; }

        public void RaiseTimeRangeChanged()
        {
            TimeRangeChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Sets each slot that begins inside one of the day's ranges.
        /// </summary>
        public void UpdateViewModel(WeeklyTimeRange timeRange)
        {
            for (int day = 0; day < Days.Count; day++)
            {
                long[] ranges = day < timeRange.Ranges.Length ? timeRange.Ranges[day] : new long[0];
                for (int slot = 0; slot < 96; slot++)
                {
                    long start = slot * SlotMilliseconds;
                    bool isSet = false;
                    for (int i = 0; i + 1 < ranges.Length; i += 2)
                    {
                        isSet |= ranges[i] <= start && start < ranges[i + 1];
                    }
                    Days[day].TimeSlots[slot].IsSet = isSet;
                }
            }
        }

        /// <summary>
        /// Writes each day's runs of set slots back as its ranges.
        /// </summary>
        public void UpdateModel(WeeklyTimeRange timeRange)
        {
            for (int day = 0; day < Days.Count && day < timeRange.Ranges.Length; day++)
            {
                var ranges = new List<long>();
                List<TimeSlotViewModel> slots = Days[day].TimeSlots;
                for (int slot = 0; slot < slots.Count; slot++)
                {
                    if (slots[slot].IsSet && (slot == 0 || !slots[slot - 1].IsSet))
                    {
                        ranges.Add(slot * SlotMilliseconds);
                    }
                    if (slots[slot].IsSet && (slot == slots.Count - 1 || !slots[slot + 1].IsSet))
                    {
                        ranges.Add((slot + 1) * SlotMilliseconds);
                    }
                }
                timeRange.Ranges[day] = ranges.ToArray();
            }
        }

        public Point GetIndexPoint(TimeSlotViewModel slotViewModel)
        {
            for (int day = 0; day < Days.Count; day++)
            {
                int slot = Days[day].TimeSlots.IndexOf(slotViewModel);
                if (slot >= 0)
                {
                    return new Point(slot, day);
                }
            }
            return new Point(-1, -1);
        }

        /// <summary>
        /// The start and end, today, of the run of set slots that holds the slot at point.
        /// </summary>
        public void GetContainingTimeRange(Point point, out DateTime startTime, out DateTime endTime)
        {
            List<TimeSlotViewModel> slots = Days[(int)point.Y].TimeSlots;
            int first = (int)point.X;
            int last = (int)point.X;
            while (first > 0 && slots[first - 1].IsSet)
            {
                first--;
            }
            while (last < slots.Count - 1 && slots[last + 1].IsSet)
            {
                last++;
            }
            startTime = DateTime.Today.AddMilliseconds(first * SlotMilliseconds);
            endTime = DateTime.Today.AddMilliseconds((last + 1) * SlotMilliseconds);
        }

        /// <summary>
        /// Clears the whole grid when every slot is set, else sets it.
        /// </summary>
        public void ToggleAll()
        {
            bool newState = !AllSlots().All(slot => slot.IsSet);
            foreach (TimeSlotViewModel slot in AllSlots())
            {
                slot.IsSet = newState;
            }
        }

        /// <summary>
        /// Clears the day when all its slots are set, else sets them; returns the day's new state.
        /// </summary>
        public bool ToggleDay(int day)
        {
            bool newState = !Days[day].TimeSlots.All(slot => slot.IsSet);
            SetDay(day, newState);
            return newState;
        }

        /// <summary>
        /// Clears the slot column on every day when it is set on all of them, else sets it; returns its new state.
        /// </summary>
        public bool ToggleSlot(int slot)
        {
            bool newState = !Days.All(day => day.TimeSlots[slot].IsSet);
            SetSlot(slot, newState);
            return newState;
        }

        public void SetDay(int day)
        {
            SetDay(day, true);
        }

        public void ClearDay(int day)
        {
            SetDay(day, false);
        }

        public void SetSlot(int slot)
        {
            SetSlot(slot, true);
        }

        public void ClearSlot(int slot)
        {
            SetSlot(slot, false);
        }

        public void SetSlotsInRectangle(Point corner1, Point corner2)
        {
            SetRectangle(corner1, corner2, true);
        }

        public void ClearSlotsInRectangle(Point corner1, Point corner2)
        {
            SetRectangle(corner1, corner2, false);
        }

        private IEnumerable<TimeSlotViewModel> AllSlots()
        {
            return Days.SelectMany(day => day.TimeSlots);
        }

        private void SetDay(int day, bool state)
        {
            foreach (TimeSlotViewModel slot in Days[day].TimeSlots)
            {
                slot.IsSet = state;
            }
        }

        private void SetSlot(int slot, bool state)
        {
            foreach (TimeSlotsViewModel day in Days)
            {
                day.TimeSlots[slot].IsSet = state;
            }
        }

        private void SetRectangle(Point corner1, Point corner2, bool state)
        {
            for (int day = (int)Math.Min(corner1.Y, corner2.Y); day <= (int)Math.Max(corner1.Y, corner2.Y); day++)
            {
                for (int slot = (int)Math.Min(corner1.X, corner2.X); slot <= (int)Math.Max(corner1.X, corner2.X); slot++)
                {
                    Days[day].TimeSlots[slot].IsSet = state;
                }
            }
        }
    }
}
