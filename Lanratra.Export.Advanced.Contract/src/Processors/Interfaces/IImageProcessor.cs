using Lanratra.Export.Advanced.Contract.Export.Interfaces;
using Lanratra.Media.Contract.DataClasses;
using System;
using System.Drawing;

namespace Lanratra.Export.Advanced.Contract.Processors.Interfaces
{
    /// <summary>
    /// Processors run on each exported frame for its sequence.
    /// </summary>
    public interface IImageProcessor
    {
        /// <summary>
        ///     If this is true, we will call ProcessImage() on the canvas. Otherwise we call it on full frame.
        ///     It's important to check this because of performance reasons.
        /// </summary>
        bool ApplyOnCanvas { get; }

        Image ProcessImage(Image image, DateTime imageTimestamp, ISequence sequence);

        /// <summary>
        /// Gives the padding for one frame from the sequence, time and image size.
        /// </summary>
        Padding GetPaddingForFrame(ISequence sequence, DateTime time, int imageWidth, int imageHeight);
    }
}
