namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    using System.Collections.Generic;
    using SolneDor.Base;

    public sealed class TriggerLpr : Trigger
    {
        /// <summary>
        /// Starts as an empty list, so the join in ToString gives "" instead of failing.
        /// </summary>
        public List<long> GroupIds { get; set; } = new List<long>();

        /// <summary>The plate's first group, -1 for a plate in no group.</summary>
        public long GroupID => GroupIds.Count > 0 ? GroupIds[0] : -1;

        /// <summary>
        /// Passes TriggerLpr as the type to Trigger's protected constructor.
        /// </summary>
        public TriggerLpr()
            : base(EventType.TriggerLpr)
        {
        }

        public TriggerLpr(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.TriggerLpr, sourceID, causeID, time)
        {
        }


        public string LicensePlate { get; set; }

        /// <summary>
        /// For example, plate "AB123" with groups 4 and 9 gives "License plate = AB123, Group ID =
        /// 4, 9".
        /// </summary>
        protected override string GetAppendTextForToString()
        {
            return "License plate = " + LicensePlate + ", Group ID = " + string.Join(", ", GroupIds);
        }
    }
}
