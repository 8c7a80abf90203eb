using System;
using System.Collections.Generic;

namespace Ocularis
{
    /// <summary>
    /// Status values for server exports
    /// </summary>
    public enum BookmarkStatuses : short
    {
        /// <summary>
        /// Values start at 1 and are stored as short; CompleteWithErrors exists here but not per
        /// file.
        /// </summary>
        Queued = 1,
        Exporting = 2,
        Complete = 3,
        CompleteWithErrors = 4,
        Error = 5
    }

    /// <summary>
    /// Status values for server exports per camera
    /// </summary>
    public enum BookmarkFileStatuses : short
    {
        /// <summary>
        /// Per-file counterpart of BookmarkStatuses; Error is 4 here, not 5, so do not cast between
        /// them.
        /// </summary>
        Queued = 1,
        Exporting = 2,
        Complete = 3,
        Error = 4
    }

    public interface IBookmark
    {
        /// <summary>
        /// An internal ID used by Ocularis
        /// </summary>
        int Id { get; }

        /// <summary>
        /// The "occurred" date and time, described in the user (client) timezone
        /// </summary>
        DateTime Occurred { get; set; }
        
        /// <summary>
        /// The video/other export start time, described in the user (client) timezone
        /// </summary>
        DateTime StartTime { get; set; }

        /// <summary>
        /// The video/other export end time, described in the user (client) timezone
        /// </summary>
        DateTime StopTime { get; set; }

        /// <summary>
        /// Free-text comments associated with the export or the event
        /// </summary>
        string Comments { get; set; }
        
        /// <summary>
        /// A list of user-created free-text tags for this bookmark. Multiple tags, if supported, may help identify similar detections across the system, such as "badgereader", "alarmmode", or "CustomerIDSearch" for grouping similar events.
        /// </summary>
        IList<string> Tags { get; set; }

        /// <summary>
        /// The case information associated with this bookmark
        /// </summary>
        BookmarkCaseInfo Case { get; set; }

        /// <summary>
        /// User-defined label for classifying the event, or a wrapper for alarm-type data. For example, "BadgeReader", "Motion Detection". Ocularis does not filter based on classification, so you can filter your results in the create/results dialog within your plugin.
        /// </summary>
        string Classification { get; set; }

        /// <summary>
        /// Read-only here, unlike the other members, so callers cannot set export progress.
        /// </summary>
        BookmarkStatuses Status { get; }

        IList<IBookmarkFile> BookmarkFiles { get; set; }

        /// <summary>
        /// Returns a file object for this bookmark; the interface does not say it is added to
        /// BookmarkFiles.
        /// </summary>
        IBookmarkFile NewBookmarkFile();
    }

    public interface IBookmarkFile : IBookmarkFileAudio
    {
        byte[] ThumbnailData { get; set; }
        string Label { get; set; }

        string VideoUrl { get; set; }
        string AudioUrl { get; set; }

        BookmarkFileStatuses Status { get; }
        string StatusDetail { get; }
    }

    public interface IBookmarkFileAudio
    {
        /// <summary>
        /// Nullable: null means no audio start time is set.
        /// </summary>
        System.DateTime? AudioStartTime { get; set; }
    }
}
