/*
 * An ImageHandler subclass whose member regions are empty; construction only hands the video graph
 * setup data on to the ImageHandler base.
 */
namespace SolneDor.Media
{
    public class ImageHandlerMJPEG : ImageHandler
    {
        #region member
        #endregion

        #region ImageHandler Members

        public ImageHandlerMJPEG(VideoGraphSetupData videoGraphSetupData)
            : base(videoGraphSetupData)
        {
        }

        #endregion

        #region IImageHandler Members
        #endregion
    }
}
