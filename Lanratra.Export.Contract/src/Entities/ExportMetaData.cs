/*
 * Metadata record for XML: version, AVI-export permission, video file name and its checksum.
 */
using System.Xml.Serialization;


namespace Lanratra.Export.Contract.Entities
{
    [XmlRoot("ExportMetaData")]
    public class ExportMetaData
    {
        public Version Version { get; set; }
        public bool IsExportAviAllowed { get; set; }
        public string VideoFileName { get; set; }
        /// <summary>
        /// XmlSerializer writes this array as base64 text.
        /// </summary>
        public byte[] VideoIntegrityChecksum { get; set; }
    }
}
