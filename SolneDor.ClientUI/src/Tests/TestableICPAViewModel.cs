/*
 * Lets a test drive the inherited view-model logic with images instead of live media. Images are
 * converted to BGR byte arrays. The reference bytes and dimensions go into inherited properties,
 * and each live frame is wrapped in a MediaFrame and handed to SingleFrameCallback.
 * GetCurrentRgbByteImage then reads back the inherited ImageDiff.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using SolneDor.Base;
using SolneDor.Media;

namespace SolneDor.ClientUI.Tests
{
    using System.Drawing;
    using System.Drawing.Imaging;
    using SolneDor.Base;
    using SolneDor.Media;

    public class TestableICPAViewModel : ICPAViewModel
    {
        public TestableICPAViewModel()
            : base(Guid.Empty)
        {
        }

        public void SetReferenceImage(Image referenceImage)
        {
            ReferenceImageAsByte = ImageProcessing.ConvertImageToBgrByteArray(referenceImage);
            RefImageHeight = referenceImage.Height;
            RefImageWidth = referenceImage.Width;
        }

        public void SetMediaFrame(Image liveImage)
        {
            var liveArray = ImageProcessing.ConvertImageToBgrByteArray(liveImage);
            int liveWidth = liveImage.Width;
            int liveHeight = liveImage.Height;

            SetMediaFrame(liveArray, liveWidth, liveHeight);
        }

        public void SetMediaFrame(byte[] liveArray, int width, int height)
        {
            // The frame is tagged Bgr32 with 0L and Error.OK. Width and height are assigned
            // afterwards because the constructor takes neither.
            MediaFrame mediaFrame = new MediaFrame(liveArray, 0L, FrameType.Bgr32, Error.OK);

            mediaFrame.Width = width;
            mediaFrame.Height = height;
            SingleFrameCallback(mediaFrame);
        }
    
	    public byte[] GetCurrentRgbByteImage()
        {
            return this.ImageDiff;
        }

	    protected override bool IsThereAReferenceImage()
        {
            // A reference exists only once SetReferenceImage has stored non-null bytes.
            if (ReferenceImageAsByte != null) return true;

            return false;
        }

        protected override void CheckAndDisplayRatioErrors(double dump)
        {
            // do nothing. test always feeds a smaller image.
        }
    }
}
