/*
 * Masks changes against a fixed reference image. Each frame is downsized and handed to the
 * inherited CreateBlurMask and ApplyMask, together with a reference taken either from the privacy
 * mask's stored image or, when that is null, from a frame. Sensibility and granularity are fixed
 * at 10 and 1.
 */
using System.Drawing;
using System.IO;
using SolneDor.Base;
using ImageProcessing = SolneDor.BusinessLogic.WebSocketBasedCommunication.ImageProcessing;

namespace SolneDor.Media
{
    public class PrivacyOfficeMode : PrivacyMotionScrambling
    {
        /// <summary>
        /// The reference image is loaded again whenever the privacy mask's ValidFrom changes; until
        /// then, later frames are all compared with the same image.
        /// </summary>
        public override void ApplyPrivacyMasking(ref MediaFrame frame)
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
            return 1;
        }

        private void LoadReferenceImage()
        {
            // Clearing both buffers forces the reference to be rebuilt below when the mask's
            // ValidFrom has changed.
            if (PMvalidFrom != Frame.PrivacyMask.ValidFrom)
            {
                ImageReference = null;
                ImageLastFrame = null;
            }
            if (ImageReference == null)
            {
                if (Frame.PrivacyMask.ReferenceImage != null)
                {
                    // If the stored image is empty, nothing is set and the reference stays null,
                    // so every following frame calls this method again.
                    if (Frame.PrivacyMask.ReferenceImage.Length != 0)
                    {
                        // The stored image is decoded, converted to BGR bytes and downsized like
                        // each frame, so both arrays have matching layout.
                        Image refImg = Image.FromStream(new MemoryStream(Frame.PrivacyMask.ReferenceImage));
                        ImageReference = SolneDor.BusinessLogic.WebSocketBasedCommunication.ImageProcessing.ConvertImageToBgrByteArray(refImg);
                        ImageReference = DownsizeImageArray(ImageReference);
                        // PMvalidFrom is recorded whenever a reference image is set.
                        PMvalidFrom = Frame.PrivacyMask.ValidFrom;
                    }
                }
                else
                {
                    // The clone keeps later changes to the frame data from altering the reference.
                    ImageReference = (byte[])Frame.DataArray.Clone();
                    ImageReference = DownsizeImageArray(ImageReference);
                    PMvalidFrom = Frame.PrivacyMask.ValidFrom;
                }
            }
        }      
    }
}
