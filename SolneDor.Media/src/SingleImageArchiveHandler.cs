/*
 * Adds archive lookups from a timestamp in a StepDirection, returning either an image with its
 * timestamp or a MediaFrame in a target format.
 */
using System;
using SolneDor.Base;

namespace SolneDor.Media
{
    public interface SingleImageArchiveHandler : SingleImageHandler
    {
        MethodResult<ImageWithTimestamp> GetArchiveImage(DateTime timestamp, StepDirection direction);
        MethodResult<MediaFrame> GetArchiveMediaFrame(DateTime timestamp, StepDirection direction, MediaFrameTargetFormat targetFormat);
    }
}
