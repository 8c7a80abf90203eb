using System;
using System.Windows.Media;

namespace SolneDor.ImageResources
{
    /// <summary>
    /// Thin wrapper over the static ImageCacheManager, so callers can depend on
    /// IImageSourceRepository instead of the static class; all state lives in the manager's caches.
    /// </summary>
    public class DefaultImageSourceRepository : IImageSourceRepository
    {
        /// <summary>
        /// Attempts to identify the image that best fits the size requirement and returns it without scaling it
        /// </summary>
        /// <returns>
        /// A matching image in best fit or null
        /// </returns>
        public ImageSource GetUnscaledImageSource(Guid installationID, long mediaID, int width)
        {
            return ImageCacheManager.GetUnscaledImageSource(installationID, mediaID, width);
        }

        /// <summary>
        /// Unlike GetUnscaledImageSource, the result is rescaled to a square width x width when no
        /// stored image has exactly that width.
        /// </summary>
        public ImageSource GetImageSource(Guid installationID, long mediaID, int width)
        {
            return ImageCacheManager.GetImageSource(installationID, mediaID, width);
        }
    }
}
