using System.Collections.Generic;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class EntityLabelEntry
    {
        public int ID { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// The ID list starts empty, so adding to it needs no null check.
        /// </summary>
        public List<long> EntityIDs { get; set; } = new List<long>();

        /// <summary>
        /// Default Constructor
        /// </summary>
        public EntityLabelEntry()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="id">ID of this entry</param>
        /// <param name="name">Name of this entry</param>
        public EntityLabelEntry(int id, string name)
        {
            // Name is assigned before ID; no validation is done on either.
            Name = name;
            ID = id;
        }
    }
}
