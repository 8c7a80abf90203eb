using SolneDor.Base;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// This class is the representation of the CSS machines in the xml
    /// </summary>
    [XmlRoot(ElementName = "EntityManager")]
    public class CoreServiceMaster : CoreService
    {
        /// <summary>
        /// Machine ID
        /// </summary>
        [XmlElement("MID")]
        public string MachineID;

        /// <summary>
        /// Trial Period Start
        /// </summary>
        [XmlElement("TPS")]
        public long TrialPeriodStart;

        /// <summary>
        /// The license
        /// </summary>
        [XmlElement("License")]
        public string License;

        /// <summary>
        /// The UUID
        /// </summary>
        [XmlElement("UUID")]
        public string UUID;

        /// <summary>
        /// The Salt
        /// </summary>
        [XmlElement("Salt")]
        public string Salt;

        /// <summary>
        /// Encryption key
        /// </summary>
        [XmlElement("ENC")]
        public string EncriptionKey;
    }

    /// <summary>
    /// This class is the representation of the CSS machines in the xml
    /// </summary>
    [XmlRoot(ElementName = "CSS")]
    public class CoreServiceSlave : CoreService
    {
        /// <summary>
        /// ID offset used for ID generation
        /// </summary>
        [XmlElement("IDOffset")]
        public long IDOffset;
    }
}
