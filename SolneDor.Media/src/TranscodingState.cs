namespace SolneDor.Media
{
    /// <summary>
    /// States of a transcoding gateway channel that the stream reports in the channel entity: a client connected, then
    /// playing (sending frames).
    /// </summary>
    public enum TranscodingState
    {
        Accepted = 4,
        Playing = 5
    }
}
