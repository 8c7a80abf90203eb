using System.Xml.Serialization;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Enthält die Eigenschaften eines Triggers
    /// </summary>
    [XmlRoot(ElementName = "Trigger")]
    public class TriggerEntity : HeavyweightEntity
    {
        #region Constructor
        /// <summary>
        /// default Konstruktor
        /// </summary>
        public TriggerEntity()
            : this(-1, "unnamed", (EntityType) EntityTypes.Trigger,
                3004)
        {
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="id">Die ID der Entität</param>
        /// <param name="name">Der Name der Entität</param>
        /// <param name="type">Der Typ der Entität</param>
        /// <param name="mediaID">Die Media-ID</param>
        public TriggerEntity(long id, string name, EntityType type, long mediaID)
            : base(id, name, type, mediaID)
        {
        }
        #endregion
    }
}
