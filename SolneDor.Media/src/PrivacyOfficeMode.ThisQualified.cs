/*
 * Masks a scene against a fixed reference image instead of a learned background, using a constant
 * sensibility of 10 and granularity of 40. Each frame is downsized, the reference is loaded when
 * it is absent or when the mask's ValidFrom has changed, and the inherited CreateBlurMask and
 * ApplyMask finish the work. The reference comes from the mask's encoded image, decoded to BGR
 * bytes and downsized like the frames; when the mask has no image, the current frame is used
 * instead.
 */
using System.Drawing;
using System.IO;
using SolneDor.Base;


namespace SolneDor.Media
{
    public class PrivacyOfficeMode : PrivacyMotionScrambling
    {
        public override void ApplyPrivacyMasking(ref MediaFrame frame)
        {

            this.Frame = frame;

            // Downsize iamge
            this.ImageSmall = DownsizeImageArray(this.Frame.DataArray);

            // Load Reference
            if (ImageReference == null || PMvalidFrom != Frame.PrivacyMask.ValidFrom)
            {
                LoadReferenceImage();
            }
            
            CreateBlurMask();
            ApplyMask();
        }

        protected override int GetSensibility()
        {
            return 10;
        }

        protected override int GetGranularity()
        {
            return 40;
        }

        private void LoadReferenceImage()
        {
            // A changed ValidFrom marks a new mask, so the old reference and ImageLastFrame are
            // dropped before reloading.
            if (PMvalidFrom != Frame.PrivacyMask.ValidFrom)
            {
                ImageReference = null;
                ImageLastFrame = null;
            }

            if (ImageReference == null)
            {
                if (Frame.PrivacyMask.ReferenceImage != null)
                {
                    // An empty image leaves the reference null and PMvalidFrom unchanged, so
                    // loading is tried again on the next frame.
                    if (Frame.PrivacyMask.ReferenceImage.Length > 0)
                    {
                        Image refImage = Image.FromStream(new MemoryStream(Frame.PrivacyMask.ReferenceImage));
                        ImageReference = ImageProcessing.ConvertImageToBgrByteArray(refImage);
                        ImageReference = DownsizeImageArray(ImageReference);

                        PMvalidFrom = Frame.PrivacyMask.ValidFrom;
                    }
                }
                else
                {
                    // This is usable, if a Camera with active privacy masking is added. In this case we don't have any ref and use the first frame instead.
                    ImageReference = (byte[])Frame.DataArray.Clone();
                    ImageReference = DownsizeImageArray(ImageReference);
                    PMvalidFrom = Frame.PrivacyMask.ValidFrom;
                }
            }
        }
    }
}
