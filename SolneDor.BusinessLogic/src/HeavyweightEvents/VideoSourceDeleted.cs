using System;
using System.Xml.Serialization;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    /// <summary>
    /// Event with detailed info about the deletion of a video source.
    /// </summary>
    public sealed class VideoSourceDeleted : ClientEvent
    {

        /// <summary>
        /// Parameterless constructor for XML deserialization.
        /// </summary>
        public VideoSourceDeleted() : base(EventType.VideoSourceDeleted)
        {
        }

        public VideoSourceDeleted(long eventID, long sourceID, long causeID, DateTime time)
            : base(eventID, EventType.VideoSourceDeleted, sourceID, causeID, time)
        {
        }

        /// <summary>
        /// Name of deleted video source
        /// </summary>
        public string VideoSourceName { get; set; }

        /// <summary>
        /// User which deleted the videosource
        /// </summary>
        public string SolneDorUser { get; set; }

        /// <summary>
        /// Controlling IP of videosource.
        /// </summary>
        public string IpAddress { get; set; }

        /// <summary>
        /// IpAddress is not part of the text; a null name or user appears as an empty string in the
        /// concatenation.
        /// </summary>
        protected override string GetAppendTextForToString()
        {
            return "Videosource name = " + VideoSourceName + ", User = " + SolneDorUser;
        }

    }
}
