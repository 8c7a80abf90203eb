/*
 * Client event of type VideoSourceArchiveStopped that carries the video source name, the user, the
 * computer name and a media time. The parameterless constructor passes only the event type; the
 * other constructor also passes the event, source and cause IDs and a time.
 */
using SolneDor.Base;
using System;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    /// <inheritdoc />
    public sealed class VideoSourceArchiveStopped : ClientEvent
    {
        /// <inheritdoc />
        public VideoSourceArchiveStopped()
            : base(EventType.VideoSourceArchiveStopped)
        {
        }

        /// <inheritdoc />
        public VideoSourceArchiveStopped(long eventID, long sourceID, long causeID, DateTime time)
            : base(eventID, EventType.VideoSourceArchiveStopped, sourceID, causeID, time)
        {
        }

        public string VideoSourceName { get; set; }
        public string SolneDorUser { get; set; }
        public string ComputerName { get; set; }
        public long MediaTime { get; set; }
    }
}
