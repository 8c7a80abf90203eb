/*
 * Describes an XML document for XmlSerializer: a root LPR element holding plate records, each
 * carrying plate text, time, lane, group, country and image fields as child elements.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SolneDor.VersatileApplicationBase.LprExport
{
    [XmlRoot("LPR")]
    public class LprExportData
    {
        /// <summary>
        /// Applying XmlElement to the list writes each record as a repeated LPRTAB element directly
        /// under LPR, with no wrapping collection element.
        /// </summary>
        [XmlElement("LPRTAB")]
        public List<LprSerializableDataContent> Data { get; set; }
    }

    public class LprSerializableDataContent
    {
        public string LicensePlate { get; set; }
        public DateTime DateTime { get; set; }
        public long TimeAsLong { get; set; }
        public string Lane { get; set; }
        public string GroupName { get; set; }
        public string CountryCode { get; set; }
        public string Country { get; set; }
        public string ImageData { get; set; }
    }
}
