/*
 * Tracks an AVI time position in milliseconds and ticks from a first timestamp. TrackFrame steps
 * by whole video frame durations; TrackAudioFrame steps by a given audio duration.
 */
namespace SolneDor.Media
{
  public class TimeStampTracker
  {
    public long AviFirstTimeStamp;
    public long AviTimeStampTicksPosition;
    public double AviTimeStampPosition;
    public long LastDeliveredTimestamp;
    public bool IsWarmupFrame;

    public TimeStampTracker(long firstTimeStamp)
    {
      Init(firstTimeStamp);
    }

    private void Init(long firstTimeStamp)
    {
      AviFirstTimeStamp = firstTimeStamp;
      AviTimeStampPosition = AviFirstTimeStamp;
      AviTimeStampTicksPosition = AviFirstTimeStamp * MediaConstants.MillisecondTicks;
    }

    public void TrackFrame(long frametime)
    {
      // Always advances at least one frame, then keeps stepping until the position reaches
      // frametime.
      do
      {
        AviTimeStampTicksPosition += MediaConstants.AviFrameDurationTicks;
        AviTimeStampPosition += MediaConstants.AviFrameDuration;
      }
      while (AviTimeStampPosition < frametime);
    }

    public void TrackAudioFrame(long frameDurationTicks, double frameDuration, long frameTime)
    {
      // A first timestamp of 0 counts as unset, so the first audio frame starts the tracking, and
      // a frame at that first time adds nothing.
      if (AviFirstTimeStamp == 0)
      {
        Init(frameTime);
      }

      if (frameTime == AviFirstTimeStamp)
      {
        return;
      }

      AviTimeStampTicksPosition += frameDurationTicks;
      AviTimeStampPosition += frameDuration;
    }
  }
}
