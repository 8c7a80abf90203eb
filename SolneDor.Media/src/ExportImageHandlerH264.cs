/*
 * Switches export to the AVC1 subtype when frames are wider than 1920 or taller than 1080,
 * otherwise keeping the requested subtype.
 */
using System;
using DirectShowLib;

namespace SolneDor.Media
{
    public class ExportImageHandlerH264 : ExportImageHandler
    {
        public ExportImageHandlerH264(VideoGraphSetupData videoGraphSetupData, GraphAgent graphAgent)
    : base(videoGraphSetupData, graphAgent)
        {
        }
        
        protected override AMMediaType GetVideoMediaType(Guid mediaSubType, short bitCount, int width, int height, int bmiHeaderHeight)
        {
            if (width > 1920 || height > 1080)
            {
                mediaSubType = SolneDor.Base.MediaCodec.AVC1.MediaSubTypeGuid;
            }
            // As in the base class, height is passed in place of bmiHeaderHeight.
            return base.GetVideoMediaType(mediaSubType, bitCount, width, height, height);
        }
    }
}
