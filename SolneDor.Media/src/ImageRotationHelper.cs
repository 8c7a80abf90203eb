/*
 * Decides which rotation must be applied in software. The answer is ROTATE0 when capabilities are
 * unknown, no rotation is requested, or the camera can rotate the image itself. Otherwise the
 * requested angle value is mapped to its ImageRotation value.
 */
using System;
using SolneDor.Base;

namespace SolneDor.Media
{
    public class ImageRotationHelper
    {
        /// <summary>
        /// For example, a request of 180000 for a non-streaming codec whose camera can rotate JPEG
        /// and lists 180000 gives ROTATE0; if 180000 is not listed, it gives ROTATE180. Values
        /// other than the three in the switch give ROTATE0.
        /// </summary>
        public ImageRotation GetImageRotation(MediaCodec codec, SolneDor.Base.ImageRotationCapabilities imageRotationCapabilities, int imageRotation)
        {
            if (imageRotationCapabilities == null)
            {
                return ImageRotation.ROTATE0;
            }

            if (imageRotation != 0 && CameraCannotRotate(codec, imageRotationCapabilities, imageRotation))
            {
                switch (imageRotation)
                {
                    case 90000:
                        return ImageRotation.ROTATE90;
                    case 180000:
                        return ImageRotation.ROTATE180;
                    case 270000:
                        return ImageRotation.ROTATE270;
                }
            }

            return ImageRotation.ROTATE0;
        }

        private static bool CameraCannotRotate(MediaCodec codec, SolneDor.Base.ImageRotationCapabilities imageRotationCapabilities, int imageRotation)
        {
            // && binds tighter than ||: the camera cannot rotate when it lacks rotation support
            // for this codec kind, streaming or not. Otherwise it depends on whether the angle is
            // listed.
            if (!imageRotationCapabilities.CanRotateMPEGImage && codec.IsStreamingCodec()
                || !imageRotationCapabilities.CanRotateJPEGImage && !codec.IsStreamingCodec())
            {
                return true;
            }

            return !imageRotationCapabilities.SupportedRotationAngles.Contains(imageRotation);
        }

    }
}
