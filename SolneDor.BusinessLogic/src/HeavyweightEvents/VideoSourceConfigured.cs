using System;
using System.Xml.Serialization;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    /// <summary>
    /// Event with detailed info about the changeing a video source's configuration.
    /// </summary>
    public sealed class VideoSourceConfigured : ClientEvent
    {

        /// <summary>
        /// Parameterless constructor so XML serialization can create the object before filling
        /// properties.
        /// </summary>
        public VideoSourceConfigured() : base(EventType.VideoSourceConfigured)
        {
        }

        /// <summary>
        /// Both recording configs may be null; nothing here sets them.
        /// </summary>
        public VideoSourceConfigured(long eventID, long sourceID, long causeID, DateTime time)
            : base(eventID, EventType.VideoSourceConfigured, sourceID, causeID, time)
        {
        }

        /// <summary>
        /// Name of changed video source
        /// </summary>
        public string VideoSourceName { get; set; }

        /// <summary>
        /// User which changed the videosource
        /// </summary>
        public string SolneDorUser { get; set; }

        /// <summary>
        /// Controlling IP of videosource.
        /// </summary>
        public string IpAddress { get; set; }

        /// <summary>
        /// Recording configuration of standard
        /// </summary>
        public RecordingConfig StandardRecordingConfig { get; set; }

        /// <summary>
        /// Recording configuration of alarm
        /// </summary>
        public RecordingConfig AlarmRecordingConfig { get; set; }
    }
}
