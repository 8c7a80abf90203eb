/*
 * Reads a frame header and reports success; the frame is passed by ref.
 */
namespace Lanratra.Media.Contract.Interfaces
{
    public interface IMediaFrameParser
    {
        bool ParseMediaFrameHeader(ref IExportMediaFrame frame);
    }
}
