/*
 * Running count for one channel and rule pair. It is seeded from a CountingTrigger and adjusted by
 * later deltas or a database value.
 */
using System;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.BusinessLogic;
using SolneDor.Base;

namespace SolneDor.VersatileApplicationBase
{
    public class CountingData
    {
        #region Properties
        /// <summary>
        /// Both IDs start at -1 when the parameterless constructor is used.
        /// </summary>
        public long RuleId = -1;
        public long ChannelId = -1;
        public long DeltaSum;
        public long EventsReceived;
        #endregion

        #region Constructors
        public CountingData()
        {
        }

        public CountingData(CountingTrigger trigger)
        {
            // Only DeltaSum takes the trigger's Delta, and EventsReceived starts at 0.
            this.DeltaSum = trigger.Delta;
            this.RuleId = trigger.RuleId;
            this.ChannelId = trigger.ChannelId;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Increments the delta values.
        /// </summary>
        /// <param name="delta"></param>
        public void IncreaseDelta(long delta)
        {
            if (this.DeltaSum <= Int64.MaxValue)
            {
                // Both fields grow by the same delta, so they differ by the seed. For example,
                // with trigger Delta 5 and then IncreaseDelta(3), DeltaSum is 8 and EventsReceived
                // is 3.
                this.DeltaSum += delta;
                this.EventsReceived += delta;
            }
            else
            {
                this.DeltaSum = 0;
            }
        }

        public void CompareDelta(long deltaFromDatabase)
        {
            if(this.EventsReceived < deltaFromDatabase)
            {
                // The sum adds up to deltaFromDatabase. For example, with EventsReceived 3, a
                // database value of 10 and DeltaSum 8, DeltaSum becomes 10. When EventsReceived is
                // at least the database value, nothing changes.
                this.DeltaSum += deltaFromDatabase - this.DeltaSum;
            }
        }
        #endregion
    }
}
