namespace Lanratra.Media.Contract.Enums
{
    /// <summary>
    /// The different types of medias.
    /// </summary>
    public enum ExportFrameType
    {
        /// <summary>
        /// Only Audio and None exist; video frames are identified through IsVideoFrame instead.
        /// </summary>
        Audio = 0,
        None = 1
    }
}
