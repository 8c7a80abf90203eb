using System;

namespace Ocularis
{
    /// <summary>
    /// Status of an export job in the queue
    /// </summary>
    public enum ExportStatus
    {
        /// <summary>
        /// InProgress is 0, so a new ExportItem reads InProgress until this assembly sets Status;
        /// all setters are internal.
        /// </summary>
        InProgress = 0,
        Cancelled,
        Failed,
        Done,
        /// <summary>
        /// Values are positional, so new statuses go at the end to keep existing numbers stable.
        /// </summary>
        DoneWithErrors
    };

    /// <summary>
    /// Export job
    /// </summary>
    public class ExportItem
    {
        /// <summary>
        /// Describes the export type of this item
        /// </summary>
        public enum ExportType
        {
            /// <summary>
            /// AVI is 0 and so the default Mode of a new item; for Snapshots, Paths holds every
            /// snapshot file.
            /// </summary>
            AVI,
            Snapshots,
            DB
        };

        /// <summary>
        /// The guid of the associated task
        /// </summary>
        public Guid ItemGuid { get; internal set; }

        /// <summary>
        /// The status of this job
        /// </summary>
        public ExportStatus Status { get; internal set; }

        /// <summary>
        /// The progress of the job in percent
        /// </summary>
        public float Progress { get; internal set; }

        /// <summary>
        /// The path to the export files. in export mode snapshot this is the path to all snapshots
        /// </summary>
        public string[] Paths { get; internal set; }

        /// <summary>
        /// Type of the file^^
        /// </summary>
        public ExportType Mode { get; internal set; }

        /// <summary>
        /// The text label of the file.
        /// </summary>
        public string Label { get; internal set; }

        /// <summary>
        /// The time that might be displayed in the list of exported Files
        /// </summary>
        public DateTime StartTime { get; internal set; }

        /// <summary>
        /// The time that might be displayed in the list of exported Files
        /// </summary>
        public DateTime StopTime { get; internal set; }
    };
};
