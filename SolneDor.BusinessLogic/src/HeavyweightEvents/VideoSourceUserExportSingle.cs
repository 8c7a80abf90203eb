using System;
using System.Xml.Serialization;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    /// <summary>
    /// Event with detailed info about a video source export by user.
    /// </summary>
    public sealed class VideoSourceUserExportSingle : ClientEvent
    {

        /// <summary>
        /// Parameterless constructor for XML deserialization.
        /// </summary>
        public VideoSourceUserExportSingle() : base(EventType.VideoSourceUserExportSingle)
        {
        }

        public VideoSourceUserExportSingle(long eventID, long sourceID, long causeID, DateTime time)
            : base(eventID, EventType.VideoSourceUserExportSingle, sourceID, causeID, time)
        {
        }


        /// <summary>
        /// Name of exported video source
        /// </summary>
        public string VideoSourceName
        {
            get;
            set;
        }

        /// <summary>
        /// User which exported the videosource sequence.
        /// </summary>
        public string SolneDorUser
        {
            get;
            set;
        }

        /// <summary>
        /// Time of picture export
        /// </summary>
        public long MediaTime
        {
            // A single point in time, unlike the start and stop pair of a sequence export.
            get;
            set;
        }

        /// <summary>
        /// Export target path
        /// </summary>
        public string ExportTarget { get; set; }
    }
}
