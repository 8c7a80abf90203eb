namespace SolneDor.BusinessLogic.Camera
{
  using System;
  using System.Collections.Generic;
  using SolneDor.Base;
  using SolneDor.BusinessLogic.HeavyweightEntities;
  using SolneDor.DataAccess;

  /// <summary>
  /// An interface to request frames.
  /// </summary>
  public interface BufferedFrameRequesterInterface
  {
    /// <summary>
    /// Gets or sets the frame event.
    /// </summary>
    Action<MediaFrame> NewFrameEvent { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether hardsynchronisation is used or not.
    /// </summary>
    /// <remarks>Hard synchronisation is only quality relevant that a consistent frame stream is ensured. For most playback types it is not really needed and should be set to false. (e.g. playback with delay in alarm viewer where changing between time scales makes it a nice experience with hardsync turned off; or reverse playback, where only one frame fits into the buffer, at the next request the frame has changed!)</remarks>
    bool HardSynchronisation { get; set; }

    /// <summary>
    /// Gets or sets the playback speed to give a 1 == real time, 0.5 == half and 2 == double speed. 
    /// </summary>
    /// <value>
    /// The playback speed.
    /// </value>
    float PlaybackSpeed { get; set; }

    /// <summary>
    /// Gets the current playback speed.
    /// </summary>
    float CurrentPlaybackSpeed { get; }

    /// <summary>
    /// Gets or sets the type of the detailed alarmview.
    /// </summary>
    DetailedAlarmviewType DetailedAlarmviewType { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether [loop].
    /// </summary>
    bool Loop { get; set; }

    /// <summary>
    /// Gets or sets the playback timestamp.
    /// </summary>
    /// <remarks>The playbackTimestamp is the timestamp of the frame received last in NewFrameEvent-Callback. Set it to give a foundation for the next request.</remarks>
    long PlaybackTimestamp { get; set; }

    /// <summary>
    /// Gets the synchronized running timestamp.
    /// </summary>
    /// <value>
    /// The synchronized running timestamp.
    /// </value>
    long SynchronizedRunningTimestamp { get; }

    /// <summary>
    /// Gets the synchronized frame timestamp.
    /// </summary>
    /// <value>
    /// The synchronized frame timestamp.
    /// </value>
    long SynchronizedFrameTimestamp { get; }

    /// <summary>
    /// Gets the latest requested packet transaction ID
    /// </summary>
    int RequestedPacketTransactionID { get; }

    /// <summary>
    /// Disposes the FrameRequester instance. Must be called to unregister required callbacks.
    /// </summary>
    void Dispose();

    /// <summary>
    /// Immediately pauses (stops MediaStreamAgent updates) - use Stop() to clear the pending packages as well
    /// </summary>
    void Pause();

    /// <summary>
    /// Reads a frame from cache.
    /// </summary>
    /// <param name="gotoMode">The goto mode.</param>
    /// <param name="timestamp">The timestamp to start looking for frames.</param>
    /// <param name="transactionID">The transaction ID random ID to link update frames with</param>
    MediaFrame ReadFrameFromCache(GotoMode gotoMode, long timestamp, ushort transactionID);

    /// <summary>
    /// Receives a frame packet.
    /// </summary>
    /// <remarks>See full detailed description if MediaFrameList on how to handle Inclomplete, New, and Update MediaFrameLists</remarks>
    void ReceiveFramePacket(MediaFrameList multipleFrames);

    /// <summary>
    /// Stops this instance.
    /// </summary>
    void Stop();

    /// <summary>
    /// Requests the frames for the specified time points
    /// </summary>
    Error RequestFrames(List<FrameType> mediaTypes, int track, long from, long to, ushort transactionID, long milliFPS);
  }
}
