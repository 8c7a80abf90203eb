using System.IO;
using System.Drawing;

using SolneDor.Base;

namespace SolneDor.Media
{
    /// <summary>
    /// Main naive class that handles the manage of frame buffers and 
    /// calls the corresponding scrambling and displaying methods.
    /// </summary>
    public partial class PrivacyOfficeMode : PrivacyMotionScrambling
    {
        public PrivacyOfficeMode(ref MediaFrame frame) : base(ref frame)
        {
        }
        
        /// <summary>
        /// Main entry point to pass an image and scramble areas of movement.
        /// </summary>
        public override void ApplyPrivacyMasking(ref MediaFrame frame)
        {
            Frame = frame;

            ImageSmall = DownsizeImageArray(Frame.DataArray);

            // The reference is reloaded whenever the privacy mask's ValidFrom changes.
            LoadReferenceImage();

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
        /// Load the reference image from the frame.
        /// </summary>
        private void LoadReferenceImage()
        {
            // A new ValidFrom on the privacy mask means a new reference picture, so the cached
            // images are dropped.
            if (PMvalidFrom != Frame.PrivacyMask.ValidFrom)
            {
                // Force update!
                ImageReference = null;
                ImageLastFrame = null;
            }

            if (ImageReference == null)
            {
                if (Frame.PrivacyMask.ReferenceImage != null && Frame.PrivacyMask.ReferenceImage.Length > 0)
                {
                    if (Frame.PrivacyMask.ReferenceImage.Length > 0)
                    {
                        System.IO.MemoryStream ms = new System.IO.MemoryStream(Frame.PrivacyMask.ReferenceImage);
                        System.Drawing.Image referenceImage = System.Drawing.Image.FromStream(ms);

                        // The stored picture goes through the same BGR conversion and downsizing
                        // as live frames, so both arrays line up pixel by pixel.
                        ImageReference = ImageProcessing.ConvertImageToBgrByteArray(referenceImage);
                        ImageReference = DownsizeImageArray(ImageReference);

                        PMvalidFrom = Frame.PrivacyMask.ValidFrom;
                    }
                }
                else // Current snapshot as Ref!
                {
                    // Without a stored reference the current frame becomes the reference;
                    // PMvalidFrom is recorded so the snapshot is kept until the mask changes.
                    ImageReference = (byte[])Frame.DataArray.Clone();
                    ImageReference = DownsizeImageArray(ImageReference);

                    PMvalidFrom = Frame.PrivacyMask.ValidFrom;
                }
            }
        }


    }
}
