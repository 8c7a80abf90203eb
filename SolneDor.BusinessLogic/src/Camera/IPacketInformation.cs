namespace SolneDor.BusinessLogic.Camera
{
    /// <summary>
    /// Interface provides packet size and speed information for the high level streaming APIs.
    /// This allows a non-fixed packet size for the target machine.
    /// </summary>
    public interface IPacketInformation
    {
        /// <summary>
        /// Maximum size of a media packet for the target platform.
        /// </summary>
        int MaxPacketSize { get; }

        /// <summary>
        /// Minimum size of a media packet for the target platform.
        /// </summary>
        int MinPacketSize { get; }

        /// <summary>
        /// Value for the upper bound size of the next request media packet size.
        /// Used for buffered stream requests.
        /// </summary>
        float NextRequestMaxPacketSize { get; set; }

        /// <summary>
        /// Gets the playback speed.
        /// </summary>
        float PlaybackSpeed { get; }
    }
}
