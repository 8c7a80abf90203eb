/*
 * Exposes protected state of VcaAutoRefImageCompareConfigPageViewModel to tests. A reference image
 * can be injected as a BGR byte array together with its size, and media frames can be pushed
 * through the frame callback. Tests can also read the live image bytes and set the temporary
 * threshold.
 */
using System;
using SolneDor.BusinessLogic;
using SolneDor.Base;
using System.Drawing;
using SolneDor.Media;

namespace SolneDor.ConfigurationUI.Tests
{
    public class TestableVcaAutoRefImageCompareConfigPageViewModel : VcaAutoRefImageCompareConfigPageViewModel
    {
        public TestableVcaAutoRefImageCompareConfigPageViewModel() : base(Guid.Empty)
        {

        }

        public void SetReferenceImageForTest(Image referenceImage)
        {
            // The byte array and the height and width below come from the same image, so they
            // describe one consistent layout.
            ReferenceImageAsByte = ImageProcessing.ConvertImageToBgrByteArray(referenceImage);

            this.RefImageHeight = referenceImage.Height;
            this.RefImageWidth = referenceImage.Width;
        }

        public void InsertNewMediaFrameForTest(MediaFrame mediaFrame)
        {
            // Frames injected here go through the same callback the view model uses for incoming
            // frames.
            this.SingleFrameCallback(mediaFrame);
        }

        public byte[] GetCurrentImageAsBytes()
        {
            return this.LiveImageAsByte;
        }

        public void SetThresholdValueTempt(int threshold)
        {
            this.ThresholdValueTemp = threshold;
        }
    }
}
