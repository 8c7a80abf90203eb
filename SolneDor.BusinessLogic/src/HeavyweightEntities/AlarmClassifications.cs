using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// "Collection" entity holding a dynamic list of alarm classifications.
    /// </summary>
    public class AlarmClassifications: HeavyweightEntity
    {
        /// <summary>
        /// Replaced with a new list in the constructor.
        /// </summary>
        public List<AlarmClassification> Classifications { get; set; }

        // ensures unique classification IDs for new entries
        public int NextID { get; set; } = 1;

        public AlarmClassifications()
        {
            Classifications = new List<AlarmClassification>();
        }
    }
}
