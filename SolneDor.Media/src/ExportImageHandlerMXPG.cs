/*
 * Adapts the MxPEG image handler for AVI export. The video media type is rebuilt with the AVI
 * frame duration as its average time per frame. The Timeshift property always reads as default and
 * ignores writes. Each sample is handed to the base class's AVI sample callback.
 */
using System.Runtime.InteropServices;
using DirectShowLib;

namespace SolneDor.Media
{
    public class ExportImageHandlerMXPG : ImageHandlerMXPG
    {
        public ExportImageHandlerMXPG(VideoGraphSetupData videoGraphSetupData) : base(videoGraphSetupData) { }

        protected override AMMediaType GetVideoMediaType(System.Guid mediaSubType, short bitCount, int width, int height, int bmiHeaderHeight)
        {
            AMMediaType mediaType = base.GetVideoMediaType(mediaSubType, bitCount, width, height, height);

            var format = new VideoInfoHeader();
            // The format block is unpacked into a managed VideoInfoHeader so AvgTimePerFrame can
            // be changed, then written into a newly allocated CoTaskMem block that replaces
            // formatPtr.
            Marshal.PtrToStructure(mediaType.formatPtr, format);

            format.AvgTimePerFrame = AviFrameDurationTicks;

            mediaType.formatPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(format));
            Marshal.StructureToPtr(format, mediaType.formatPtr, false);
            
            return mediaType;
        }

        public override Timeshift Timeshift { get => default; set { } }

        public override int SampleCallback(IMediaSample sample)
        {
            return SampleCallbackForAvi(sample);
        }
    }
}
