/*
 * Event payload for a user's export request on a video source; it records who asked, which media
 * time span to export and where to export it.
 */
using System;
using System.Xml.Serialization;
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    /// <summary>
    /// eventbase for requesting exports sent by the export resource media sources located on cameras
    /// </summary>
    public class VideoSourceUserExportSequenceArgs : CameraEvent
    {
        public string VideoSourceName;
        public string SolneDorUser;
        /// <summary>
        /// Serialized to XML under the element name "AD" instead of the field name.
        /// </summary>
        [XmlElement("AD")]
        public string ActiveDirectoryUser;
        public long MediaTimeStart;
        public long MediaTimeStop;
        public string ExportTarget;

        /// <summary>
        /// XmlSerializer needs this parameterless constructor; it sets Type after base() so
        /// deserialized events still carry the export event type.
        /// </summary>
        public VideoSourceUserExportSequenceArgs()
            : base()
        {
            this.Type = EventType.VideoSourceUserExportSequenceRequested;
        }

        /// <summary>
        /// Here the event type is passed through the base constructor instead of being set
        /// afterwards.
        /// </summary>
        public VideoSourceUserExportSequenceArgs(long id, long sid, long cid, DateTime time)
            : base(id, EventType.VideoSourceUserExportSequenceRequested, sid, cid, time)
        {
        }
    }
}
