namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class AlarmExport
    {
        /// <summary>
        ///     Determines, whether or not the time of the video shall be overlaid onto the video
        /// </summary>
        public bool ShowTextOverlay;

        /// <summary>
        ///     Determines, whether or not the exported video will use a reduced framerate
        /// </summary>
        public bool UseReducedFramerate;

        /// <summary>
        ///     The maximum duration in milliseconds for the export.
        ///     If -1 this option is not used
        /// </summary>
        public long MaximumDuration = -1;

        /// <summary>
        ///     The target width of the exported video, if not specified it
        ///     will be calculated with the aspect ratio of the source video
        /// </summary>
        public int Width = -1;

        /// <summary>
        ///     The target height of the exported video, if not specified it
        ///     will be calculated with the aspect ratio of the source video
        /// </summary>
        public int Height = -1;

        /// <summary>
        /// Starts at -1 like Width and Height.
        /// </summary>
        public int Framerate = -1;
    }

    /// <summary>
    /// Adds no members to AlarmExport; only the type itself differs from AlarmExportImageSequece.
    /// </summary>
    public class AlarmExportVideo : AlarmExport
    {
    }

    /// <summary>
    /// Inherits every AlarmExport default; CreateZipFile starts false.
    /// </summary>
    public class AlarmExportImageSequece : AlarmExport
    {
        /// <summary>
        ///     Determines, whether or not we should create a .zip file
        /// </summary>
        public bool CreateZipFile;
    }
}
