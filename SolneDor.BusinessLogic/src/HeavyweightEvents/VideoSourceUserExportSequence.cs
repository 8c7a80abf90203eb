using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    /// <inheritdoc />
    public abstract class VideoSourceUserExportSequence : ClientEvent
    {
        /// <inheritdoc />
        protected VideoSourceUserExportSequence(EventType eventType) : base(eventType)
        {
        }

        /// <summary>
        /// Name of exported video source
        /// </summary>
        public string VideoSourceName
        {
            // Constructors here only take an event type, so derived classes must pass their own
            // type.
            get;
            set;
        }

        /// <summary>
        /// User which exported the videosource sequence.
        /// </summary>
        public string SolneDorUser
        {
            get;
            set;
        }

        /// <summary>
        /// Time of starting point in recording.
        /// </summary>
        public long MediaTimeStart
        {
            // Start and stop are independent setters; nothing enforces start before stop.
            get;
            set;
        }

        /// <summary>
        /// Time of end point in recording.
        /// </summary>
        public long MediaTimeStop
        {
            get;
            set;
        }

        /// <summary>
        /// Export target path
        /// </summary>
        public string ExportTarget
        {
            get;
            set;
        }
    }
}
