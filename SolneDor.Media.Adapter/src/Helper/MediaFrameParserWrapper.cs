using Lanratra.Media.Contract.Interfaces;
using SolneDor.Media.Adapter.Export;
using SolneDor.BusinessLogic.Camera;

namespace SolneDor.Media.Adapter.Helper
{
    public class MediaFrameParserWrapper : IMediaFrameParser
    {
        /// <summary>
        /// Casts to ExportMediaFrame, so any other IExportMediaFrame implementation throws
        /// InvalidCastException.
        /// </summary>
        public bool ParseMediaFrameHeader(ref IExportMediaFrame frame)
        {
            var exportFrame = (ExportMediaFrame)frame;
            var mediaFrame = exportFrame.MediaFrame;
            var parsed = SolneDor.BusinessLogic.Camera.MediaFrameParser.ParseMediaFrameHeader(ref mediaFrame, "");
            // The media frame is a value: the parsed copy replaces the frame handed in.
            frame = new ExportMediaFrame(mediaFrame);
            return parsed;
        }
    }
}
