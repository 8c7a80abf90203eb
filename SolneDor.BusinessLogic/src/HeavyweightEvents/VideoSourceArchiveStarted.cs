/*
 * Client event of type VideoSourceArchiveStarted that carries the video source name, the user and
 * a media time. The parameterless constructor passes only the event type; the other constructor
 * also passes the event, source and cause IDs and a time.
 */
using SolneDor.Base;
using System;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    /// <inheritdoc />
    public sealed class VideoSourceArchiveStarted : ClientEvent
    {
        /// <inheritdoc />
        public VideoSourceArchiveStarted()
            : base(EventType.VideoSourceArchiveStarted)
        {
        }

        /// <inheritdoc />
        public VideoSourceArchiveStarted(long eventID, long sourceID, long causeID, DateTime time)
            : base(eventID, EventType.VideoSourceArchiveStarted, sourceID, causeID, time)
        {
        }

        public string VideoSourceName { get; set; }
        public string SolneDorUser { get; set; }
        public long MediaTime { get; set; }
    }
}
