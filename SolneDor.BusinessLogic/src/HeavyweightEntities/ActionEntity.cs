/*
 * Action entity serialized under the XML root element Action; the parameterless constructor gives
 * ID -1, name "unnamed" and MediaID 3003.
 */
using SolneDor.Base;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [XmlRoot(ElementName = "Action")]
    public class ActionEntity : HeavyweightEntity
    {
        public ActionEntity()
            : this(-1, "unnamed", EntityType.ACTION, 3003)
        {
        }

        public ActionEntity(long id, string name, EntityType type, long mediaID) : base(id, name, type, mediaID)
        {
        }
    }
}
