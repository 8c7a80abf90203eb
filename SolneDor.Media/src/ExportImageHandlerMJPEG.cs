/*
 * Makes the MJPEG image handler usable for AVI export by rewriting the frame duration in the media
 * type's VideoInfoHeader and sending each sample through the AVI sample routine.
 */
using System;
using System.Runtime.InteropServices;
using DirectShowLib;

namespace SolneDor.Media
{
    public class ExportImageHandlerMJPEG : ImageHandlerMJPEG
    {
        public ExportImageHandlerMJPEG(VideoGraphSetupData videoGraphSetupData)
            : base(videoGraphSetupData)
        {
            //no action required
        }

        protected override AMMediaType GetVideoMediaType(Guid mediaSubType, short bitCount, int width, int height,
            int bmiHeaderHeight)
        {
            AMMediaType mediaType = base.GetVideoMediaType(mediaSubType, bitCount, width, height, height);

            VideoInfoHeader videoInfoHeader = new VideoInfoHeader();
            Marshal.PtrToStructure(mediaType.formatPtr, videoInfoHeader);
            videoInfoHeader.AvgTimePerFrame = AviFrameDurationTicks;

            // The edited header is marshalled into a freshly allocated CoTaskMem block that
            // becomes the new formatPtr; fDeleteOld is false because that block holds no earlier
            // structure.
            mediaType.formatPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(videoInfoHeader));
            Marshal.StructureToPtr(videoInfoHeader, mediaType.formatPtr, false);

            return mediaType;
        }

        public override int SampleCallback(IMediaSample sample)
        {
            return SampleCallbackForAvi(sample);
        }
    }
}
