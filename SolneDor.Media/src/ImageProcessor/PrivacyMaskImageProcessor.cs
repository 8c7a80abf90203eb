/*
 * Holds a VsPrivacyMask and an optional Privacy applicator behind the IImageProcessor interface.
 * The mask is fixed at construction, while the applicator can be replaced later through its
 * setter. It works on the raw frame rather than the canvas, asks for no padding, and its
 * ProcessImage leaves the buffer as it is.
 */
using System;
using Lanratra.Media.Contract.DataClasses;
using Lanratra.Media.Contract.Interfaces;
using SolneDor.Base;

namespace SolneDor.Media.ImageProcessor
{
    public class PrivacyMaskImageProcessor: IImageProcessor
    {
        public bool ApplyOnCanvas
        {
            get
            {
                return false;
            }
        }

        public VsPrivacyMask PrivacyMask { get; }
        public Privacy PrivacyApplicator { get; set; }

        public PrivacyMaskImageProcessor(VsPrivacyMask privacyMask, Privacy privacyApplicator = null)
        {
            PrivacyMask = privacyMask;
            PrivacyApplicator = privacyApplicator;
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
