/*
 * Holds a list of media frames together with start and stop timestamps and a transaction ID. IsGop
 * treats a trailing FRAME_INFO frame as the mark of a group of pictures, and GopLength excludes
 * that last frame. Length is direction-free: timestamps 1000 and 1400 give 400 whichever order
 * they come in. IsGop and Resolution read the last and first frames, so both throw on an empty
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.Base
{
  public class MediaFrameList : IGopInfo
  {
    public readonly long StartTimestamp;
    public readonly long StopTimestamp;
    public readonly ushort TransactionID;
    public readonly List<MediaFrame> MediaFrames;

    public long Length
    {
      get { return Math.Abs(StopTimestamp - StartTimestamp); }
    }

    public bool IsGop
    {
      get { return MediaFrames.Last().FrameType == FrameType.FRAME_INFO; }
    }

    public int GopLength
    {
      get { return MediaFrames.Count - 1; }
    }

    public CameraResolution Resolution
    {
      get { return new CameraResolution(MediaFrames.First().Width, MediaFrames.First().Height); }
    }

    public MediaFrameList(List<MediaFrame> mediaFrames)
    {
      // This constructor rejects null and empty lists, then takes the timestamps from the first
      // and last frames and the transaction ID from the first.
      MediaFrames = mediaFrames ?? throw new ArgumentNullException();

      if (mediaFrames.Count == 0)
      {
        throw new ArgumentException("List of mediaframes contains no data");
      }

      StartTimestamp = mediaFrames.First().TimeStamp;
      StopTimestamp = mediaFrames.Last().TimeStamp;
      TransactionID = mediaFrames.First().TransactionID;
    }

    public MediaFrameList(List<MediaFrame> mediaFrames, long startTimestamp, long stopTimestamp, ushort transactionID)
    {
      // Only null is rejected here, so an empty list is accepted together with explicit timestamps
      // and ID.
      MediaFrames = mediaFrames ?? throw new ArgumentNullException();

      StartTimestamp = startTimestamp;
      StopTimestamp = stopTimestamp;
      TransactionID = transactionID;
    }

    public bool ContainsNextFrame(long timestamp)
    {
      // True when any frame other than FRAME_INFO is at or after the given timestamp.
      return MediaFrames.Any(a => (a.FrameType != FrameType.FRAME_INFO) && (a.TimeStamp >= timestamp));
    }
  }
}
