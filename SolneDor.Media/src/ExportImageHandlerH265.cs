/*
 * Adapts the H265 image handler for export. It reuses the base media type but rewrites the frame
 * duration, and it hands every sample to SampleCallbackForAvi.
 */
#region Using

using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using DirectShowLib;
using SolneDor.Base;

#endregion

namespace SolneDor.Media
{
    public class ExportImageHandlerH265 : ImageHandlerH265
    {
        #region Constructor

        /// <summary>
        /// initializes a new instance of the <see cref="ExportImageHandlerH265" /> class.
        /// </summary>
        /// <param name="videoGraphSetupData">The video graph setup data.</param>
        public ExportImageHandlerH265(VideoGraphSetupData videoGraphSetupData) : base(videoGraphSetupData)
        {
        }

        #endregion

        #region GetVideoMediaType

        /// <summary>
        /// The bmiHeaderHeight argument is not passed on; the base receives height for both size
        /// parameters. The header is read out of the base format block, and AvgTimePerFrame is set
        /// to AviFrameDurationTicks. The edited copy is then written to a newly allocated block
        /// that replaces formatPtr.
        /// </summary>
        protected override AMMediaType GetVideoMediaType(Guid mediaSubType, short bitCount, int width, int height, int bmiHeaderHeight)
        {
            AMMediaType mediaType = base.GetVideoMediaType(mediaSubType, bitCount, width, height, height);

            var header = new VideoInfoHeader();
            Marshal.PtrToStructure(mediaType.formatPtr, header);

            header.AvgTimePerFrame = AviFrameDurationTicks;

            mediaType.formatPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(header));
            Marshal.StructureToPtr(header, mediaType.formatPtr, false);

            return mediaType;
        }

        #endregion

        #region SampleCallback

        public override int SampleCallback(IMediaSample sample)
        {
            return SampleCallbackForAvi(sample);
        }

        #endregion
    }
}
