/*
 * Carries a VsDewarping settings object, fixed at construction, behind the IImageProcessor
 * interface. It reports that it works on the raw frame rather than the canvas and asks for no
 * padding around any frame. Its ProcessImage returns without touching the buffer.
 */
using System;
using System.Drawing.Imaging;
using Lanratra.Media.Contract.DataClasses;
using Lanratra.Media.Contract.Interfaces;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;

namespace SolneDor.Media.ImageProcessor
{
    public class DewarpingImageProcessor : IImageProcessor
    {
        public VsDewarping DewarpingOptions { get; }

        public bool ApplyOnCanvas
        {
            get
            {
                return false;
            }
        }

        public DewarpingImageProcessor(VsDewarping vsDewarpingOptions)
        {
            DewarpingOptions = vsDewarpingOptions;
        }

        public Padding GetPaddingForFrame(IUniqueSequence currentExportSequence, int width, int height,
            DateTime frameTime)
        {
            return new Padding();
        }

        public void ProcessImage(IUniqueSequence currentExportSequence, ref byte[] buffer, int length, int widht,
            int height, int videoStride, DateTime frameTime)
        {
        }
    }
}
