/*
 * One media frame taken from the archive for export. The payload is an ArraySegment, so readers
 * must honour its offset and count. The timestamp, last-frame flag and sequence id can be set
 * after creation.
 */
using System;
using Lanratra.Media.Contract.Enums;

namespace Lanratra.Media.Contract.Interfaces
{
    public interface IExportMediaFrame
    {
        bool LastFrame { get; set; }
        long TimeStamp { get; set; }
        ArraySegment<byte> MediaFrameDataArraySegment { get; }
        Codec MediaCodec { get; }
        Guid SequenceId { get; set; }
        ExportFrameType FrameType { get; }
        bool IsVideoFrame { get; }
        int Width { get; }
        int Height { get; }
        short AudioBitrate { get; }
        int AudioSampleRate { get; }
    }
}
