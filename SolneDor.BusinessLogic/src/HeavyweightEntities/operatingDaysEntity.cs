using System;
using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// One weekday entry; OperatingHours holds millisecond time values in pairs.
    /// </summary>
    [Serializable]
    public class OperatingDay
    {
        public bool Enabled { get; set; }

        /// <summary>
        /// Timestamps in ms for operating days
        /// First 6 members are from and to second hours = first operating day
        /// </summary>
        public List<long> OperatingHours { get; set; } = new List<long>();
    }

    /// <summary>
    /// Marked Serializable for binary serialization in addition to XML.
    /// </summary>
    [Serializable]
    public class OperatingDaysEntity : HeavyweightEntity
    {
        public bool UseForRetentionTime { get; set; }
        public OperatingDay[] OperatingDays { get; set; }

        /// <summary>
        /// List of holiday IDs, which are additional days
        /// </summary>
        public List<long> AdditionalDaysFromCalendarIds { get; set; }

        /// <summary>
        /// List of holiday IDs, to exclude from operating days
        /// </summary>
        public List<long> ExcludedDaysFromCalendarIds { get; set; }

        /// <summary>
        /// Parameterless constructor needed for deserialization; it uses the default media ID.
        /// </summary>
        public OperatingDaysEntity() : this(-1)
        {
        }

        /// <summary>
        /// The entity name is always "OperatingDays", whatever id is passed.
        /// </summary>
        public OperatingDaysEntity(long id, long mediaID = 1054) 
            : base(id, "OperatingDays", EntityType.OperatingDays, mediaID)
        {
            AdditionalDaysFromCalendarIds = new List<long>();
            ExcludedDaysFromCalendarIds = new List<long>();
            // Seven entries indexed by DayOfWeek, so index 0 is Sunday and index 6 is Saturday.
            OperatingDays = new OperatingDay[(int)DayOfWeek.Saturday + 1];
            for (int i = 0; i < OperatingDays.Length; i++)
            {
                // Every day starts disabled with an empty hours list, so no entry is null.
                OperatingDays[i] = new OperatingDay();
            }
        }
    }
}
