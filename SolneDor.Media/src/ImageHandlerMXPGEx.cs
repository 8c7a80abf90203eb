namespace SolneDor.Media
{
    /// <summary>
    /// Extended image handler for exporting MXPG-Streams with I420 mediatype.
    /// </summary>
    public class ImageHandlerMXPGEx : ImageHandler
    {
        /// <summary>
        /// Adds no behaviour of its own; it exists as the base type for the MXPG export handler.
        /// </summary>
        public ImageHandlerMXPGEx(VideoGraphSetupData videoGraphSetupData) : base(videoGraphSetupData)
        {
            // no action required
        }
    }
}
