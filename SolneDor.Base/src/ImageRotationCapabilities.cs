/*
 * Records whether MPEG and JPEG images can be rotated and at which angles, with a field-by-field
 * comparison and a copy that does not share the angle list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.Base
{
    [Serializable]
    public class ImageRotationCapabilities
    {
        public bool CanRotateMPEGImage = true;
        public bool CanRotateJPEGImage = true;
        public List<int> SupportedRotationAngles = new List<int>();

        public ImageRotationCapabilities()
        { }

        /// <summary>
        /// Keeps the given list itself, so later changes by the caller show up here.
        /// </summary>
        public ImageRotationCapabilities(bool canRotateMPEGImage, bool canRotateJPEGImage, List<int> supportedRotationAngles)
        {
            CanRotateJPEGImage = canRotateJPEGImage;
            CanRotateMPEGImage = canRotateMPEGImage;
            SupportedRotationAngles = supportedRotationAngles;
        }

        /// <summary>
        /// Angles must match in the same order, so {90, 180} and {180, 90} differ; a null argument
        /// throws.
        /// </summary>
        public static bool Equals(ImageRotationCapabilities imageRotationCapabilities1,
                                  ImageRotationCapabilities imageRotationCapabilities2)
        {
            if (imageRotationCapabilities1.CanRotateJPEGImage != imageRotationCapabilities2.CanRotateJPEGImage)
                return false;

            if (imageRotationCapabilities1.CanRotateMPEGImage != imageRotationCapabilities2.CanRotateMPEGImage)
                return false;

            if (!imageRotationCapabilities1.SupportedRotationAngles.SequenceEqual(imageRotationCapabilities2.SupportedRotationAngles))
                return false;

            return true;
        }

        /// <summary>
        /// A new angle list is built, so edits to the copy's angles leave this instance unchanged.
        /// </summary>
        public ImageRotationCapabilities Copy()
        {
            return new ImageRotationCapabilities
            {
                CanRotateJPEGImage = CanRotateJPEGImage,
                CanRotateMPEGImage = CanRotateMPEGImage,
                SupportedRotationAngles = new List<int> (SupportedRotationAngles)
            };
        }
    }
}
