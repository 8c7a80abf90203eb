/*
 * Masks each frame against a fixed reference image instead of a moving background, with fixed
 * sensibility and granularity. The reference is loaded again whenever it is missing or the privacy
 * mask's ValidFrom changes. It comes from the mask's stored image if there is one, otherwise from
 * the current frame, and is downsized like the live frame.
 */
using DirectShowLib;

using System.Drawing;
using SolneDor.Base.Media;
using System.IO;
using SolneDor.Base.Configuration;
using SolneDor.DataAccess;

namespace SolneDor.Media
{
    public class PrivacyOfficeMode : PrivacyMotionScrambling
    {
        public override void ApplyPrivacyMasking(ref Base.MediaFrame frame)
        {
            Frame = frame;
            ImageSmall = DownsizeImageArray(Frame.DataArray);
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


        /// <summary>
        /// A changed ValidFrom first clears the reference and the last frame. A non-empty stored
        /// image is decoded, converted to BGR bytes and downsized, while a null one makes a copy of
        /// the current frame the reference. An empty array loads nothing and leaves PMvalidFrom
        /// unchanged, so the next frame tries again.
        /// </summary>
        private void LoadReferenceImage()
        {
            if (PMvalidFrom != Frame.PrivacyMask.ValidFrom)
            {
                ImageReference = null;
                ImageLastFrame = null;
            }
            if (ImageReference == null)
            {
                if (Frame.PrivacyMask.ReferenceImage != null)
                {
                    if (Frame.PrivacyMask.ReferenceImage.Length != 0)
                    {
                        var img = Image.FromStream(new MemoryStream(Frame.PrivacyMask.ReferenceImage));
                        ImageReference = ImageProcessing.ConvertImageToBgrByteArray(img);
                        ImageReference = DownsizeImageArray(ImageReference);

                        PMvalidFrom = Frame.PrivacyMask.ValidFrom;
                    }
                }
                else
                {
                    ImageReference = (byte[])Frame.DataArray.Clone();
                    ImageReference = DownsizeImageArray(ImageReference);
                    PMvalidFrom = Frame.PrivacyMask.ValidFrom;
                }
            }
        }
    }
}
