using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Entity representing a CSService Entity.
    /// </summary>
    [XmlRoot(ElementName = "EntityManager")]
    public class MainCoreService : CoreService
    {
        /// <summary>
        /// ID of the .NET Machine on which the main CoreService is running on
        /// </summary>
        [XmlElement("MID")]
        public string MachineID { get; set; }

        /// <summary>
        /// Trial Period Start
        /// </summary>
        [XmlElement("TPS")]
        public long TrialPeriodStart { get; set; }

        /// <summary>
        /// The actual 'key'. Only needed to ensure compatibility.
        /// </summary>
        public string License { get; set; }

        /// <summary>
        /// The UUID of the core service.
        /// </summary>
        public string UUID { get; set; }

        /// <summary>
        /// This salt will be used in case any core service user gets removed or any member of a core service user is changed
        /// </summary>
        public string Salt
        {
            // Stored with the core service data and written to XML as "Salt".
            get; set;
        }

        /// <summary>
        /// Passphrase for exports with disabled zone videos only
        /// </summary>
        [XmlElement("ENC")]
        public string EncriptionKey { get; set; }
    }
}
