using SolneDor.Base;
using System.Collections.Generic;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Holds all entity labels; NextID supplies the ID for the next new label.
    /// </summary>
    public class EntityLabels : HeavyweightEntity
    {

        /// <summary>
        /// The List of all Labels for the entitys
        /// </summary>
        public List<EntityLabelEntry> Labels { get; set; } = new List<EntityLabelEntry>();

        // ensures unique label IDs for new entries
        public int NextID { get; set; } = 1;
    }
}
