/*
 * Changes frame pixels and reports padding for each frame and sequence.
 */
using System;
using Lanratra.Media.Contract.DataClasses;

namespace Lanratra.Media.Contract.Interfaces
{
    public interface IImageProcessor
    {
        bool ApplyOnCanvas { get; }
        /// <summary>
        /// The sample is passed by ref, so a processor may edit or replace the array. Width, height
        /// and stride describe its layout.
        /// </summary>
        void ProcessImage(IUniqueSequence currentExportSequence, ref byte[] tempSample, int length, int width, int height, int videoStride, DateTime frameTime);
        Padding GetPaddingForFrame(IUniqueSequence currentExportSequence, int width, int height, DateTime frameTime);
    }
}
