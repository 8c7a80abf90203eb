/*
 * Sorts FrameType values into groups. A video frame is uncompressed, compressed or cached. A full
 * frame is any video frame except MPEG4 SEI, P and B frames. Audio, and the direct-forwarding
 * types (preset, PTZ, statistics, frame info and last-frame pseudo frames), are separate groups
 * that are not video.
 */
#pragma warning disable 1591

namespace SolneDor.Base
{
  public static class FrameTypeEvaluator
  {
    public static bool IsVideoFrame(FrameType frameType)
    {
      return IsUncompressedImage(frameType) || IsCompressedImage(frameType) || IsCachedImage(frameType);
    }

    public static bool IsAudioFrame(FrameType frameType)
    {
      return frameType == FrameType.AUDIO;
    }

    public static bool IsFullFrame(FrameType frameType)
    {
      // For example, MPEG4_P_FRAME returns false here, while MPEG4_I_FRAME, JPEG and GOP fall
      // through to IsVideoFrame and return true.
      if ((frameType == FrameType.MPEG4_SEI) || (frameType == FrameType.MPEG4_P_FRAME) || (frameType == FrameType.MPEG4_B_FRAME))
      {
        return false;
      }

      return IsVideoFrame(frameType);
    }

    public static bool IsCompressedImage(FrameType frameType)
    {
      // UNKNOWN is counted as compressed, so it also passes IsVideoFrame and IsFullFrame.
      return (frameType == FrameType.UNKNOWN) || (frameType == FrameType.JPEG) || (frameType == FrameType.MPEG4_I_FRAME) ||
             (frameType == FrameType.MPEG4_P_FRAME) || (frameType == FrameType.MPEG4_B_FRAME) || (frameType == FrameType.GOP) || 
					 (frameType == FrameType.MESSAGE_JPEG) || (frameType == FrameType.MOBOTIX_JPEG) || (frameType == FrameType.MXPEG) || 
					 (frameType == FrameType.GRANDEYE_JPEG);
    }

    public static bool IsUncompressedImage(FrameType frameType)
    {
      switch (frameType)
      {
        case FrameType.BITMAP:
        case FrameType.RGB_BYTE_ARRAY:
        case FrameType.Y_PLANE_BYTE_ARRAY:
        case FrameType.YUV_BYTE_ARRAY:
          return true;
        default:
          return false;
      }
    }

    public static bool IsDirectForwarding(FrameType frameType)
    {
      return frameType == FrameType.PRESET_INFO || frameType == FrameType.MEDIA_TYPE_PTZ || frameType == FrameType.STATISTICAL_DATA  || frameType == FrameType.FRAME_INFO || frameType == FrameType.LAST_FRAME_PSEUDO_FRAME; 
    }

    public static bool IsCachedImage(FrameType frameType)
    {
      return (frameType == FrameType.CACHED_FRAME);
    }
  }
}
