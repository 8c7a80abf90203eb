/*
 * Masks a scene against a fixed reference image instead of a learned background. The reference
 * comes from the mask's stored image, decoded to BGR and downsized, or else from the current
 * frame. It is kept until the mask's ValidFrom changes. Each frame is downsized, then the
 * inherited blur mask and apply steps run.
 */
using SolneDor.Base;
using System.Drawing;
using System.IO;
using SolneDor.DataAccess;
using Image = System.Drawing.Image;

namespace SolneDor.Media
{
    public class PrivacyOfficeMode : PrivacyMotionScrambling
    {
        #region APPLY_PRIVACY_MASKING

        public override void ApplyPrivacyMasking(ref MediaFrame frame)
        {
            Frame = frame;
            ImageSmall = DownsizeImageArray(Frame.DataArray);
            
            // The reference is loaded once and then reused for every later frame until the
            // privacy mask's ValidFrom changes.
            if (ImageReference == null || PMvalidFrom != Frame.PrivacyMask.ValidFrom)
            {
                LoadReferenceImage();
            }
            CreateBlurMask();
            ApplyMask();
        }

        #endregion
        
        #region ABSTRACT_BACKGROUND_OVERRIDE

        protected override int GetSensibility()
        {
            return 10;
        }

        protected override int GetGranularity()
        {
            return 40;
        }

        /// <summary>
        /// PMvalidFrom records which mask version the current reference belongs to.
        /// </summary>
        private void LoadReferenceImage()
        {
            // fetch from database for the first a first frame e.g. after setting changed
            if (PMvalidFrom != Frame.PrivacyMask.ValidFrom)
            {
                // A new mask version discards both the reference and the stored last frame so
                // nothing from the old setting carries over.
                ImageReference = null;
                ImageLastFrame = null;
            }

            if (ImageReference == null)
            {
                if (Frame.PrivacyMask.ReferenceImage != null)
                {
                    // A stored image of length zero leaves the reference null and PMvalidFrom
                    // unchanged, so loading is tried again on the next frame.
                    if (Frame.PrivacyMask.ReferenceImage.Length != 0)
                    {
                        Image newImage =
                            Image.FromStream(new MemoryStream(Frame.PrivacyMask.ReferenceImage));
                        ImageReference = newImage.ConvertImageToBgrByteArray();
                        ImageReference = DownsizeImageArray(ImageReference);
                        PMvalidFrom = Frame.PrivacyMask.ValidFrom;
                    }
                }
                else
                {
                    // With no stored image, the current frame is cloned and becomes the reference.
                    ImageReference = (byte[])Frame.DataArray.Clone();
                    ImageReference = DownsizeImageArray(ImageReference);
                    PMvalidFrom = Frame.PrivacyMask.ValidFrom;
                }
            }
        }
        #endregion


    }
}
