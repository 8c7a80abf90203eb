/*
 * Wraps a rotation in an image processor that alters no pixels: the padding is always empty and
 * ProcessImage does nothing, so the rotation is only exposed through ImageRotation, and
 * ApplyOnCanvas is false.
 */
using System;
using Lanratra.Media.Contract.DataClasses;
using Lanratra.Media.Contract.Interfaces;
using SolneDor.Base;

namespace SolneDor.Media.ImageProcessor
{
    public class ImageRotationImageProcessor : IImageProcessor
    {
        public bool ApplyOnCanvas => false;

        public ImageRotation ImageRotation { get; }

        public ImageRotationImageProcessor(ImageRotation exportInfoImageRotation)
        {
            // ROTATE0 is rejected with ArgumentException, so any instance holds a real rotation.
            if (exportInfoImageRotation == ImageRotation.ROTATE0)
            {
                throw new ArgumentException();
            }

            ImageRotation = exportInfoImageRotation;
        }

        public Padding GetPaddingForFrame(IUniqueSequence currentExportSequence, int width, int height, DateTime frameTime)
        {
            return new Padding();
        }
        
        public void ProcessImage(IUniqueSequence currentExportSequence, ref byte[] tempSample, int length, int width, int height, int videoStride, DateTime frameTime)
        {
        }
    }
}
