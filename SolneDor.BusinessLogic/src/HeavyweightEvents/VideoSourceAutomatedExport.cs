/*
 * Heavyweight event of type VideoSourceAutomatedExport, not a client event like the neighbouring
 * events, that carries the video source name, a media start and stop time and an export target.
 * The parameterless constructor passes only the event type; the other constructor also passes the
 * event, source and cause IDs and a time.
 */
using SolneDor.Base;
using System;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    /// <inheritdoc />
    public sealed class VideoSourceAutomatedExport : HeavyweightEvent
    {
        /// <inheritdoc />
        public VideoSourceAutomatedExport()
            : base(EventType.VideoSourceAutomatedExport)
        {
        }
        /// <inheritdoc />
        public VideoSourceAutomatedExport(long eventID, long sourceID, long causeID, DateTime time)
            : base(eventID, EventType.VideoSourceAutomatedExport, sourceID, causeID, time)
        {
        }

        public string VideoSourceName { get; set; }
        public long MediaTimeStart { get; set; }
        public long MediaTimeStop { get; set; }
        public string ExportTarget { get; set; }
    }
}
