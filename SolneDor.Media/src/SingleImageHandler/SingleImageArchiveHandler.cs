using SolneDor.Base;
using System;

namespace SolneDor.Media.SingleImageHandler
{
    /// <summary>
    /// Tells which archive frame is returned relative to the requested timestamp.
    /// </summary>
    public enum StepDirection
    {
        /// <summary>
        /// Nearest video picture
        /// </summary>
        Nearest = 0,

        /// <summary>
        /// Next video image
        /// </summary>
        Next = 1,

        /// <summary>
        /// Previous video image
        /// </summary>
        Previous = 2
    }

    public interface ImageWithTimestamp
    {
        System.Windows.Media.Imaging.BitmapSource Image { get; }
        DateTime Timestamp { get; }
    }

    public interface SingleImageArchiveHandler : SingleImageHandler, IDisposable
    {
        /// <summary>
        /// The returned timestamp may differ from the requested one, as the nearest, next or
        /// previous frame is taken.
        /// </summary>
        MethodResult<ImageWithTimestamp> GetArchiveImage(DateTime timestamp, StepDirection direction);

        /// <summary>
        /// obtains the next archive image as MediaFrame
        /// </summary>
        /// <param name="timestamp">time of next video frame</param>
        /// <param name="direction">characterization of the behaviour of the method</param>
        /// <returns>MediaFrame, that has the properties Width, Height, DataArray and TimeStamp (format dependent of target format)</returns>
        MethodResult<MediaFrame> GetArchiveMediaFrame(DateTime timestamp, StepDirection direction,
            MediaFrameTargetFormat targetFormat);
    }
}
