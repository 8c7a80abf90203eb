using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Entity representing a CSService Entity.
    /// </summary>
    [XmlRoot(ElementName = "CSS")]
    public class SubCoreService : CoreService
    {

        /// <summary>
        /// Offset applied to this sub core service's IDs.
        /// </summary>
        public long IDOffset { get; set; }
    }
}
