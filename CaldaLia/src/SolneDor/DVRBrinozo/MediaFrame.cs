using SolneDor.DVRPluginAPI;

namespace SolneDor.DVRBrinozo
{
    /// <summary>
    /// One compressed archive frame as the SDK gave it, held until the deliver thread sends it on.
    /// </summary>
    public class MediaFrame
    {
        public DVRCodec Codec { get; private set; }
        public DVRFrameType FrameType { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public byte[] Data { get; private set; }
        public long Timestamp { get; private set; }

        public MediaFrame(DVRCodec codec, DVRFrameType frameType, int width, int height, byte[] data, long timestamp)
        {
            Codec = codec;
            FrameType = frameType;
            Width = width;
            Height = height;
            Data = data;
            Timestamp = timestamp;
        }
    }
}
