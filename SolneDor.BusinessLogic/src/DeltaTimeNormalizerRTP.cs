using SolneDor.Base;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.BusinessLogic
{
  /// <summary>
  /// RTP variant: the wait is the gap between this frame and the last sent timestamp, not a mean
  /// over several frames.
  /// </summary>
  public class DeltaTimeNormalizerRtp : DeltaTimeNormalizer
  {
    private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(DeltaTimeNormalizerRtp));
    private readonly ILogger _cumulatedLog = LoggerFactory.GetCumulatedLogger(typeof(DeltaTimeNormalizerRtp));

    private const long FRAMETIME_ADJUSTMENT_THRESHOLD = 3;
    private DateTime _loggerDateTime = DateTime.Now;
    private readonly List<Tuple<long, long>> _frameTimesRtp = new List<Tuple<long, long>>();

    public DeltaTimeNormalizerRtp(int numberOfStatisticsFrames, string camName) : base(numberOfStatisticsFrames, camName)
    {
    }

    public override void Reset()
    {
      _frameTimesRtp.Clear();
      base.Reset();
    }

    public override bool CheckIfFrameTimeNeedsToWait(MediaFrame peekFrame, MediaFrame newestFrame, int bufferCount)
    {
      // Async frames are sent at once and are not added to the stats.
      if (peekFrame.FrameType == FrameType.Async)
        return false;

      long meanTime = 0;
      if (0 < MyLastTimes.Count)
      {
        // With no history the gap stays 0, so the first frame goes out at once.
        meanTime = peekFrame.TimeStamp - MyLastTimes.Last();
      }

      long timeRange = GetQueueTimeRange(peekFrame, newestFrame);
      // A gap over 500 ms in either direction counts as a discontinuity, like a 2 s backlog: no
      // wait, stats reset, paused.
      if (timeRange > 2000 || Math.Abs(meanTime) > 500)
      {
        //Large buffer of 2000ms or meanTime are more than 500ms then we pause for getting faster the buffer.
        meanTime = 0;
        if (!Paused)
        {
          if (timeRange > 2000)
          {
            _cumulatedLog.Warn("CheckIfFrameTimeNeedsToWait", CamName, "Resync DeltaTimeNormalizerRTP, more than 2 seconds of buffered Video Data, timestamp Normalizer is Paused to catch up");
          }
          Reset();
          Paused = true;
        }
      }
      else
      {
        if (timeRange > 1500)
        {
          // Shortens the wait by 20/10/5% as the buffer grows; example: 40 ms gap at 1600 ms
          // buffered waits 32 ms.
          meanTime = (long)(meanTime * 0.8);
        }
        else if (timeRange > 750)
        {
          meanTime = (long)(meanTime * 0.9);
        }
        else if (timeRange > 500)
        {
          meanTime = (long)(meanTime * 0.95);
        }
        Paused = false;
      }

      long diffTimers = NormalizerStopWatch.IsRunning ? meanTime - NormalizerStopWatch.ElapsedMilliseconds : 0;

      if (Log.IsDebugEnabled())
      {
        var actTime = DateTime.Now;
        // Debug statistics are written at most once every 10 seconds.
        if (actTime - _loggerDateTime > TimeSpan.FromSeconds(10))
        {
          Log.Error("CheckIfFrameTimeNeedsToWait", " BufferCount: " + bufferCount);
          _loggerDateTime = actTime;
          LogStatistic();
        }
      }

      // The NormalizerStopWatch contains the passed time since the last pump cycle.
      if (diffTimers > FRAMETIME_ADJUSTMENT_THRESHOLD)
      {
        return true;
      }

      // The normalizerStopWatch is still negative here means the frame that we want to send was too old. 
      // We buffered the new frame, so we have to start again the StopWatch with the new frame-time.
      NormalizerStopWatch.Restart();
      // Only sent frames are recorded, so the next gap is measured from the last frame actually
      // released.
      AddNewTimestampToStatsEx(peekFrame);

      return false;
    }

    private void LogStatistic()
    {
      if (1 < _frameTimesRtp.Count)
      {
        for (int i = 1; i < _frameTimesRtp.Count; i++)
        {
          var previousFrame = _frameTimesRtp[i - 1];
          var actualFrame   = _frameTimesRtp[i];
          Log.Error("LogStatistic", String.Format(" Diff Timestamps: {0}  Diff ReceiveTime: {1}", (actualFrame.Item1 - previousFrame.Item1), (actualFrame.Item2 - previousFrame.Item2)));
        }
      }
    }

    /// <summary>
    /// Add actual frame meta data into buffer for reporting.
    /// </summary>
    /// <param name="frame"></param>
    private void AddNewTimestampToStatsEx(MediaFrame frame)
    {
      if (!MyLastTimes.Contains(frame.TimeStamp))
      {
        _frameTimesRtp.Add(new Tuple<long, long>(frame.TimeStamp, frame.ReceiveTime));
        MyLastTimes.Add(frame.TimeStamp);
        // Keeps twice the base window; both lists are trimmed together, so their entries stay
        // aligned.
        if (MyLastTimes.Count >= NumberOfFrameTimes * 2)
        {
          MyLastTimes.RemoveAt(0);
          _frameTimesRtp.RemoveAt(0);
        }
      }
    }
  }
}
