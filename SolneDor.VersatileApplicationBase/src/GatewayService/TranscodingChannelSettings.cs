using SolneDor.Base;

namespace SolneDor.GatewayService
{
    /// <summary>
    /// What a transcoding channel is configured with for a gateway stream.
    /// </summary>
    public class TranscodingChannelSettings
    {
        public long CameraID;
        public StreamMode Mode;
        public long AlarmID = -1;
        public long Timestamp = -1;
        public long EndTimestamp = -1;
        public int Width = -1;
        public int Height = -1;
        public int FPS = -1;
        public string Codec;
        public bool Fast;
        public bool WebclientType;
        public int ClassificationID = -1;
    }
}
