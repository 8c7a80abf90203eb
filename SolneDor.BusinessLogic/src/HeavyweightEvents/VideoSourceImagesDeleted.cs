/*
 * Client event of type VideoSourceImagesDeleted that carries the video source name, the user, and
 * the media start and stop times of the range it covers. The parameterless constructor passes only
 * the event type; the other constructor also passes the event, source and cause IDs and a time.
 */
using System;
using System.Xml.Serialization;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{

    /// <summary>
    /// Event with detailed info about a video source images deleted by user.
    /// </summary>
    public sealed class VideoSourceImagesDeleted : ClientEvent
    {

        /// <inheritdoc />
        public VideoSourceImagesDeleted()
            : base(EventType.VideoSourceImagesDeleted)
        {
        }

        /// <inheritdoc />
        public VideoSourceImagesDeleted(long eventID, long sourceID, long causeID, DateTime time)
            : base(eventID, EventType.VideoSourceImagesDeleted, sourceID, causeID, time)
        {
        }

        public string VideoSourceName { get; set; }
        public string SolneDorUser { get; set; }
        public long MediaTimeStart { get; set; }
        public long MediaTimeStop { get; set; }
    }
}
