using System;

namespace SolneDor.Media.GridObjects
{
    /// <summary>
    /// Data for one alarm recording start or stop event. Identity and time are fixed at
    /// construction. Comment fields and the internal raised flags stay writable so later processing
    /// can record its progress.
    /// </summary>
    public class AlarmRecordingEventInfo
    {
        /// <summary>
        /// host from where this event is from. Relevant when it comes to getting/setting alarms on the particular host. It's needed to know with host is ment.
        /// </summary>
        public Guid InstallationID { get; private set; }

        public long EventID { get; private set; }

        public long SourceID { get; private set; }

        public long CauseID { get; private set; }

        public string CauseName { get; private set; }

        public DateTime DateTime { get; private set; }

        /// <summary>
        /// there is no specification in which order the start/stop events for an alarm will arrive. If its the start event this prop is true.
        /// Must be known to distinguish if alarm recording should started or stopped.
        /// </summary>
        public bool IsStartEvent { get; private set; }

        /// <summary>
        /// Alarm recording can have comments attached to it. Currently only one is supported. This is the name/key of the comment. If this is not empty, it indicates that an comment must only be considered when
        /// comment name <b>and</b> comment text is not empty
        /// </summary>
        public string CommentName;

        /// <summary>
        /// Alarm recording can have comments attached to it. Currently only one is supported. This is the comment content. If this is not empty, it indicates that an comment must only be considered when
        /// comment name <b>and</b> comment text is not empty
        /// </summary>
        public string CommentText;

        /// <summary>
        /// Must be set to true when an alarm recording has actually been started. Releveant to know if the recording must be stopped or not.
        /// </summary>
        internal bool AlarmRecordingEventRaised;

        /// <summary>
        /// Must be set true when an alarm recording comment for this alarm recording has been processed. Prevents that the same comment is processed multiple times.
        /// </summary>
        internal bool AlarmRecordingCommentEventRaised;

        /// <summary>
        /// Events without a comment get empty strings rather than null for both comment fields.
        /// </summary>
        public AlarmRecordingEventInfo(Guid installationID, long eventID, long sourceID, long causeID, string causeName, DateTime datetime, bool isStartEvent):this(installationID, eventID, sourceID, causeID, causeName, datetime, isStartEvent, string.Empty, string.Empty)
        {
        }

        public AlarmRecordingEventInfo(Guid installationID, long eventID, long sourceID, long causeID, string causeName, DateTime datetime, bool isStartEvent, string commentName, string commentText)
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
