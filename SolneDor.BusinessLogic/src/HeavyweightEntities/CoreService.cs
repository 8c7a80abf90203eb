using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Entitiy object that maps itself in a database system.
    /// </summary>
    public class CoreService : HeavyweightEntity
    {
        /// <summary>
        /// Flat File Logging Summary object for this CSService
        /// </summary>
        [XmlElement("FFLSummary")]
        public FlatFileLoggingSummary FlatFileLoggingSummary = new FlatFileLoggingSummary();

        /// <summary>
        /// Flat File Logging Alarm object for this CSService
        /// </summary>
        [XmlElement("FFLAlarm")]
        public FlatFileLoggingAlarm FlatFileLoggingAlarm = new FlatFileLoggingAlarm();
    }
}
