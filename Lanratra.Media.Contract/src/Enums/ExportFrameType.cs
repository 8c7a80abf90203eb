namespace Lanratra.Media.Contract.Enums
{
    /// <summary>
    /// The different types of medias.
    /// </summary>
    public enum ExportFrameType
    {
        Audio = 0,
        None = 1,
        VideoIFrame = 2,
        VideoPFrame = 3
    }
}
