using System;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Expiration to determ how long a recording/export should be write protected.
    /// </summary>
    [Serializable]
    public class OverwriteProtectionExpiration
    {
        /// <summary>
        /// Customer default: 30 Days
        /// </summary>
        [XmlElement]
        public long ExpirationInMilliseconds { get; set; } = 2592000000; //30 Days

        /// <summary>
        /// Defaults to false, so the 30-day expiration has no effect until enabled.
        /// </summary>
        [XmlElement]
        public bool Enabled { get; set; }

        /// <summary>
        /// Separate switch for prepared exports; also false by default.
        /// </summary>
        [XmlElement]
        public bool EnableWriteProtectionForPreparedExports { get; set; }
    }
}
