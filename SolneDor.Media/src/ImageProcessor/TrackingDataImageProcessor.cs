/*
 * Carries four display switches, for tracking classification, data, path and rules, fixed at
 * construction behind the IImageProcessor interface. It reports that it works on the raw frame
 * rather than the canvas and asks for no padding around any frame. Its ProcessImage returns
 * without changing the buffer.
 */
using System;
using System.Drawing.Imaging;
using Lanratra.Media.Contract.DataClasses;
using Lanratra.Media.Contract.Interfaces;

namespace SolneDor.Media.ImageProcessor
{
    public class TrackingDataImageProcessor: IImageProcessor
    {
        public bool ApplyOnCanvas
        {
            get
            {
                return false;
            }
        }

        public bool ShowTrackingClassification { get; }
        public bool ShowTrackingData { get; }
        public bool ShowTrackingPath { get; }
        public bool ShowTrackingRules { get; }

        /// <summary>
        /// Each argument is copied onto the read-only property of the same position, in declaration
        /// order.
        /// </summary>
        public TrackingDataImageProcessor(bool showTrackingClassification, bool showTrackingData, bool showTrackingPath, bool showTrackingRules)
        {
            ShowTrackingClassification = showTrackingClassification;
            ShowTrackingData = showTrackingData;
            ShowTrackingPath = showTrackingPath;
            ShowTrackingRules = showTrackingRules;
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
