/*
 * Carries one alarm-recording event: installation, event, source and cause identifiers, the cause
 * name, the time and whether it is a start event. All of these are fixed at construction, while a
 * comment name and text stay writable.
 */
using System;

namespace SolneDor.Media
{
    public class AlarmRecordingEventInfo
    {
        /// <summary>
        /// These are public fields, unlike the private-set properties below, so the comment can be
        /// filled in or replaced after construction.
        /// </summary>
        public string CommentName;
        public string CommentText;

        internal bool AlarmRecordingEventRaised;
        internal bool AlarmRecordingCommentEventRaised;

        public Guid InstallationID { get; private set; }

        public long EventID { get; private set; }

        public long SourceID { get; private set; }

        public long CauseID { get; private set; }

        public string CauseName { get; private set; }

        public DateTime DateTime { get; private set; }

        public bool IsStartEvent { get; private set; }

        /// <summary>
        /// Used for events without a comment. It chains to the full constructor with empty strings,
        /// so the comment fields start empty rather than null.
        /// </summary>
        public AlarmRecordingEventInfo(Guid installationID, long eventID, long sourceID, long causeID, string causeName,
            DateTime datetime, bool isStartEvent)
            : this(installationID, eventID, sourceID, causeID, causeName, datetime, isStartEvent, string.Empty,
                string.Empty)
        {
        }

        public AlarmRecordingEventInfo(Guid installationID, long eventID, long sourceID, long causeID, string causeName,
            DateTime datetime, bool isStartEvent, string commentName, string commentText)
        {
            InstallationID = installationID;
            EventID = eventID;
            SourceID = sourceID;
            CauseID = causeID;
            CauseName = causeName;
            DateTime = datetime;
            IsStartEvent = isStartEvent;

            CommentName = commentName;
            CommentText = commentText;
        }
    }
}
