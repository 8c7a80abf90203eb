using SolneDor.Base;
using System.Collections.Generic;
using System.Diagnostics;
using System;
using System.Linq;

namespace SolneDor.BusinessLogic
{
  /// <summary>
  /// Paces live frames from their timestamps: it estimates the mean frame interval and shortens the
  /// wait when the buffer grows.
  /// </summary>
  public class DeltaTimeNormalizer
  {
    private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(DeltaTimeNormalizer));
    public int                      NumberOfFrameTimes;
    protected readonly string       CamName = "";
    /// <summary>
    /// Recent frame timestamps in arrival order, holding at most NumberOfFrameTimes - 1 entries.
    /// </summary>
    protected readonly List<long>   MyLastTimes = new List<long>();
    protected readonly Stopwatch    NormalizerStopWatch = new Stopwatch();
    protected bool                  Paused = false;


    public DeltaTimeNormalizer(int numberOfFrameTimes, string camName)
    {
      NumberOfFrameTimes = numberOfFrameTimes;
      if (camName != null)
        CamName = camName;
    }

    public virtual void Reset()
    {
      MyLastTimes.Clear();
      NormalizerStopWatch.Reset();
      // Reset already leaves the stopwatch stopped, so the first frame after a reset never waits.
      NormalizerStopWatch.Stop();
      Log.Debug("Reset", CamName, "Resync TimeStampNormalizer because of Reset");
    }

    /// <summary>
    /// Returns true while the caller should keep holding the frame; false means send it now and
    /// restart the interval stopwatch.
    /// </summary>
    public virtual bool CheckIfFrameTimeNeedsToWait(MediaFrame peekFrame, MediaFrame newestFrame, int bufferCount)
    {
      var frameType   = peekFrame.FrameType;
      var timeStamp   = peekFrame.TimeStamp;
      AddNewTimestampToStats(timeStamp);
      var meanTime    = CalculateMeanTime();
      var sleepTime   = meanTime;
      var timeRange   = GetQueueTimeRange(peekFrame, newestFrame);

      // The buffer span sets how much to cut the wait: over 2000 ms no wait and a pause, over 1500
      // a 50% cut, over 750 a 25% cut, over 500 a 10% cut. Example: mean 40 ms at 1600 ms buffered
      // waits 20 ms.
      if (timeRange > 2000)                    // more than 2 sec buffer
      {
        sleepTime = 0;
        if(Paused == false)
        {
          Log.Warn("CheckIfFrameTimeNeedsToWait", CamName, "Resync TimeStampNormalizer, more than 2 seconds of buffered Video Data, timestamp Normalizer is Paused to catch up");
          // Reset happens only on entering the pause, so a long backlog logs and clears the stats
          // once, not on every frame.
          Reset();
          Paused = true;
        }
      }
      else if (timeRange > 1500)              // more than 1.5 sec buffer
      {
        sleepTime = sleepTime - (long)(meanTime * 0.5);
        Paused = false;
      }
      else if (timeRange > 750)               // more than .75 sec buffer
      {
        sleepTime = sleepTime - (long)(meanTime * 0.25);
        Paused = false;
      }
      else if (timeRange > 500)               // more than 0.5 sec buffer
      {
        sleepTime = sleepTime - (long)(meanTime * 0.1);
        Paused = false;
      }
      else
      {
        Paused = false;
      }


      // The remaining wait is the target interval minus the time since the last frame was sent.
      var diffTimers = sleepTime - NormalizerStopWatch.ElapsedMilliseconds;
      // We haven't sent any frame
      if (NormalizerStopWatch.IsRunning == false)
        diffTimers = 0;

      // The NormalizerStopWatch contains the passed time since the last pump cycle.
      if (diffTimers > 3)
      {
        return true;
      }

      // The normalizerStopWatch is still negative here means the frame that we want to send was too old. 
      // We buffered the new frame, so we have to start again the StopWatch with the new frame-time.
      if (Log.IsDebugEnabled() && diffTimers < -meanTime / 2 && bufferCount < 3 && MyLastTimes.Count == NumberOfFrameTimes - 1)
        Log.Debug("CheckIfFrameTimeNeedsToWait", CamName, " Frame arrived too late.... : " + diffTimers + " Frametype: " + frameType);

      NormalizerStopWatch.Reset();
      NormalizerStopWatch.Start();
      return false;
    }

    /// <summary>
    /// Get time range between oldest and newest frame in buffer.
    /// If not both frames have a valid timestamp return 0
    /// </summary>
    /// <param name="oldestFrame"></param>
    /// <param name="newestFrame"></param>
    /// <returns>time range in milliseconds</returns>
    protected long GetQueueTimeRange(MediaFrame oldestFrame, MediaFrame newestFrame)
    {
      long timeRange = 0;
      // A zero timestamp on either frame counts as unknown and gives a range of 0, which never
      // triggers catch-up.
      if (newestFrame.TimeStamp != 0 && oldestFrame.TimeStamp != 0)
      {
        timeRange = newestFrame.TimeStamp - oldestFrame.TimeStamp;
      }
      return timeRange;
    }

    protected void AddNewTimestampToStats(long timestamp)
    {
      // Duplicate timestamps are skipped, so peeking the same frame again does not skew the mean.
      if (!MyLastTimes.Contains(timestamp))
      {
        MyLastTimes.Add(timestamp);
        // Trims at Count >= NumberOfFrameTimes, so the list keeps NumberOfFrameTimes - 1
        // timestamps.
        if (MyLastTimes.Count >= NumberOfFrameTimes)
        {
          MyLastTimes.RemoveAt(0);
        }
      }
    }

    /// <summary>
    /// Calculates the mean time distance between the frames
    /// </summary>
    /// <returns></returns>
    protected virtual long CalculateMeanTime()
    {
      long meanTime = 0;
      if (MyLastTimes.Count >= 2)
      {
        long countValues = MyLastTimes.Count - 1;
        for (int i = 1; i < MyLastTimes.Count; i++)
        {
          long diffTime = MyLastTimes[i] - MyLastTimes[i - 1];
          meanTime += diffTime;
        }
        // A zero or negative sum gives 0, so timestamps going backwards yield no wait. Example:
        // 0,40,80,120 gives 120/3 = 40 ms.
        meanTime = meanTime > 0 ? meanTime / countValues : 0;
      }
      return meanTime;
    }
  }
}
