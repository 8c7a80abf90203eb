using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.Media
{
    /// <summary>
    /// Keeps JPEG pass-through streaming within what RTP/JPEG can carry: its header holds width and height in 8-pixel
    /// units in one byte each, so a picture wider or higher than 2040 pixels can't be sent as it is. For such a frame
    /// the channel is switched to transcoding, down to at most 2040 x 2040.
    /// </summary>
    internal class TranscodingJpegHandler
    {
        internal const int MaximumRtpJpegSize = 255 * 8;

        public void CheckResolution(MediaFrame mediaFrame, ref TransCodingGatewayChannelSolneDorEntity channel)
        {
            if (channel == null || !channel.StreamingOnlyNoTranscoding || !mediaFrame.MediaCodec.Equals(MediaCodec.MJPEG))
            {
                return;
            }
            if (mediaFrame.Width <= MaximumRtpJpegSize && mediaFrame.Height <= MaximumRtpJpegSize)
            {
                return;
            }

            channel.StreamingOnlyNoTranscoding = false;
            if (channel.MaxWidth <= 0 || channel.MaxWidth > MaximumRtpJpegSize)
            {
                channel.MaxWidth = MaximumRtpJpegSize;
            }
            if (channel.MaxHeight <= 0 || channel.MaxHeight > MaximumRtpJpegSize)
            {
                channel.MaxHeight = MaximumRtpJpegSize;
            }
        }
    }
}
