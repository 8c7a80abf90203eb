/*
 * An ImageHandler subclass with no members of its own; its constructor only forwards the video
 * graph setup data to the base.
 */
namespace SolneDor.Media
{
    public class ImageHandlerH263 : ImageHandler
    {
        #region ImageHandler Members

        public ImageHandlerH263(VideoGraphSetupData videoGraphSetupData)
            : base(videoGraphSetupData)
        {
        }

        #endregion

        #region IImageHandler Members

        #endregion
    }
}
