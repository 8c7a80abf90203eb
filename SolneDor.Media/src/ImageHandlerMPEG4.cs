/*
 * An ImageHandler subclass with no added behaviour; its only constructor forwards the video graph
 * setup data to the base.
 */
namespace SolneDor.Media
{
    public class ImageHandlerMPEG4 : ImageHandler
    {
        #region ImageHandler Members

        public ImageHandlerMPEG4(VideoGraphSetupData videoGraphSetupData)
            : base(videoGraphSetupData)
        {
        }

        #endregion

        #region IImageHandler Members
        #endregion
    }
}
