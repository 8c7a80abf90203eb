/*
 * Export variant of the MJPEG-decoding image handler. It keeps the parent's JPEG decoding, writes
 * a fixed AVI frame duration into the video format, turns timeshift off, and sends every sample to
 * the AVI sample callback.
 */
using System;
using System.Runtime.InteropServices;
using DirectShowLib;
using SolneDor.Base;

namespace SolneDor.Media
{
    public class ExportImageHandlerMJPEGDecoding : ImageHandlerMJPEGDecoding
    {
        public ExportImageHandlerMJPEGDecoding(VideoGraphSetupData videoGraphSetupData)
            : base(videoGraphSetupData)
        {
        }

        protected override AMMediaType GetVideoMediaType(Guid mediaSubType, short bitCount, int width, int height, int bmiHeaderHeight)
        {
            var mediaType = base.GetVideoMediaType(mediaSubType, bitCount, width, height, bmiHeaderHeight);

            var vide = new VideoInfoHeader();
            // The base builds the header. It is read back into a managed VideoInfoHeader so that
            // AvgTimePerFrame can be set. The result is then written into a fresh CoTaskMem block
            // sized to that header.
            Marshal.PtrToStructure(mediaType.formatPtr, vide);

            vide.AvgTimePerFrame = AviFrameDurationTicks;

            mediaType.formatPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(vide));
            mediaType.fixedSizeSamples = true;

            Marshal.StructureToPtr(vide, mediaType.formatPtr, false);

            return mediaType;
        }

        /// <summary>
        /// Reads always return default(Timeshift), with UseTimeshift false and both counts zero,
        /// and writes are ignored.
        /// </summary>
        public override Timeshift Timeshift 
        {
            get
            {
                return default(Timeshift);
            }
            set
            {
                //do nothing. Not supported in export.
            }
        }

        public override int SampleCallback(IMediaSample sample)
        {
            return this.SampleCallbackForAvi(sample);
        }
    }
}
