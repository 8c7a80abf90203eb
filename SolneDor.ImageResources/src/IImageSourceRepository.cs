using System;
using System.Windows.Media;

namespace SolneDor.ImageResources
{
    ///<summary>
    /// Interface for the getting of imagesource by installationid and mediaid
    ///</summary>
    public interface IImageSourceRepository
    {
        ///<summary>
        /// Gets the unscaled image source.
        ///</summary>
        ///<param name="installationID">The installation ID.</param>
        ///<param name="mediaID">The media ID.</param>
        ///<param name="width">The width of the image source.</param>
        ImageSource GetUnscaledImageSource(Guid installationID, long mediaID, int width);

        ///<summary>
        /// Gets the scaled image source by a given parameter width.
        ///</summary>
        ///<param name="installationID">The installation ID.</param>
        ///<param name="mediaID">The media ID.</param>
        ///<param name="width">The scaled width of the image source.</param>
        ImageSource GetImageSource(Guid installationID, long mediaID, int width);
    }
}
