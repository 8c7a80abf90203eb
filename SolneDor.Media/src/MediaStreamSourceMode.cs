namespace SolneDor.Media
{
    /// <summary>What a transcoding channel streams (its StreamingMode): the live picture (the default) or a stored range.</summary>
    public enum MediaStreamSourceMode
    {
        Live = 1,
        Playback = 2
    }
}
