/*
 * Blurs parts of a frame using a reference picture. Each call keeps the frame, shrinks its pixel
 * data, and reloads the reference if none is held or the mask's ValidFrom has changed. It then
 * builds and applies the blur mask through inherited methods.
 */
using SolneDor.Base;
using System.Drawing;
using System.IO;

namespace SolneDor.Media
{
    public class PrivacyOfficeMode : PrivacyMotionScrambling
    {
        public override void ApplyPrivacyMasking(ref MediaFrame frame)
        {
            Frame = frame;
            ImageSmall = DownsizeImageArray(Frame.DataArray);

            // PMvalidFrom records which mask the reference was built for, so a new ValidFrom
            // forces a reload.
            if (ImageReference == null || PMvalidFrom != Frame.PrivacyMask.ValidFrom)
                LoadReferenceImage();

            CreateBlurMask();

            ApplyMask();
        }

        protected override int GetSensibility() { return 10; }
        protected override int GetGranularity() { return 40; }

        private void LoadReferenceImage()
        {
            if (PMvalidFrom != Frame.PrivacyMask.ValidFrom)
            {
                // Clearing both makes the block below rebuild the reference for the new mask.
                ImageReference = null;
                ImageLastFrame = null;
            }

            if (ImageReference == null)
            {
                if (Frame.PrivacyMask.ReferenceImage != null)
                {
                    // An empty byte array leaves the reference null and PMvalidFrom unchanged, so
                    // the next frame tries to load it again.
                    if (Frame.PrivacyMask.ReferenceImage.Length != 0)
                    {
                        var image = global::System.Drawing.Image.FromStream(new MemoryStream(Frame.PrivacyMask.ReferenceImage));
                        ImageReference = ImageProcessing.ConvertImageToBgrByteArray(image);
                        // The decoded picture is shrunk the same way as the frame data.
                        ImageReference = DownsizeImageArray(ImageReference);

                        PMvalidFrom = Frame.PrivacyMask.ValidFrom;
                    }

                }
                else
                {
                    // With no stored image, the current frame becomes the reference; cloned so the
                    // downsize never touches the frame's own buffer.
                    ImageReference = (byte[])Frame.DataArray.Clone();
                    ImageReference = DownsizeImageArray(ImageReference);
                    PMvalidFrom = Frame.PrivacyMask.ValidFrom;
                }
            }
        }


    }


}
