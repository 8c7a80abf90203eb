using System;
using SolneDor.Base;

namespace SolneDor.Media.GridObjects
{
    /// <summary>
    /// The names the reference image and privacy mask views use for a camera's frame subscription
    /// (RegisterForFrames, DeregisterForFrames).
    /// </summary>
    public static class CameraGridObjectExtensions
    {
        public static void RegisterForDecodedFrames(this ICameraGridObject gridObject, Action<MediaFrame> decodedFramesCallback, MediaFrameTargetFormat targetFormat)
        {
            gridObject.RegisterForFrames(decodedFramesCallback, targetFormat);
        }

        public static void DeregisterForDecodedFrames(this ICameraGridObject gridObject, Action<MediaFrame> decodedFramesCallback)
        {
            gridObject.DeregisterForFrames(decodedFramesCallback);
        }
    }
}
