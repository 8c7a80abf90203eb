/*
 * Turns TCPFrame records from a TCP demultiplexer into MediaFrame objects and hands them to
 * subscriber callbacks on a dedicated background thread. Init binds the stream to a demux session
 * and starts the worker, which wakes on DataAvailable or once a second and drains InputQueue under
 * QueueLock. In live mode it jumps ahead to a full frame when the queue spans too much time.
 * Single frames go through ParseToSingleFrame, where frame-number gaps, queue-length limits and
 * the wait-for-I-frame flag decide what to drop; multi-content frames are split into a list.
 * Dispose stops the loop, detaches from the demux and releases the wait handle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Media.Imaging;

using SolneDor.Base;
using SolneDor.DataAccess;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.MediaStream
{
  public class TCPMediaStream : MediaStream, IDisposable, StreamReceiver
  {
    // flag: Has Dispose already been called?
    private bool Disposed = false;

    /// <summary>
    /// Loop condition for the worker thread; Dispose clears it, which also ends ProcessFrame's wait
    /// on a pending callback.
    /// </summary>
    bool RunThread = true;
    /// <summary>
    /// Holds TCPFrame records in arrival order; every access in the worker that removes items takes
    /// QueueLock first.
    /// </summary>
    private Queue<object> InputQueueProperty = new Queue<object>();
    private bool AnyAudioFrameReceivedProperty = false;
    private ulong SessionIDProperty = 0;
    Guid InstallationID = Guid.Empty;
    long EntID = 0;
    bool Mobotix = false;
    bool IsVoip;
    private TCPDemux TcpDemuxProperty = null;
    private Thread TheThread = null;
    private EntityType EntityTypeProperty;
    private VsMulticast MulticastConf;
    /// <summary>
    /// Frame number of the last accepted frame; ParseToSingleFrame expects the next frame to carry
    /// this value plus one.
    /// </summary>
    private long LastSentFrameNr = 0;
    int PFrameCounter = 0;
    int IFrameCounter = 0;
    int AudioFrameCounter = 0;
    int FrameCounter = 0;
    int PFRAMEImagesIgnoredCounter = 0;
    int JPEGImagesIgnoredCounter = 0;
    int IFRAMEImagesIgnoredCounter = 0;
    IAsyncResult AsyncResult = null;
    /// <summary>
    /// While true, P-frames are dropped, and so is audio unless AudioOnly is set, until an I-frame
    /// arrives; this keeps the decoder from being fed frames whose reference is missing.
    /// </summary>
    bool WaitForNextIFrame = true;
    /// <summary>
    /// Each per-type counter here is only incremented when info logging is enabled, and is reset
    /// after each debug statistics block.
    /// </summary>
    static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    static readonly ILogger LogEnhancedArchive = LoggerFactory.GetLoggerForName("SolneDor.BusinessLogic.EnhancedArchivePlaybackLogs");
    private long CompleteFramesCounter = 0;
    private long ProcessedSegmentCounter = 0;
    private long UnprocessedSegmentCounter = 0;
    bool IsLive = true;
    int SentFrameNumber = 0;
    bool RunningProperty = false;
    /// <summary>
    /// Set after an OutOfMemoryException while delivering a frame, and cleared by the next
    /// successful delivery; while set, connection-broken events are not forwarded.
    /// </summary>
    bool OutOfMemory = false;
    public Action<MediaFrame> OnNewImageStream { get; set; }
    public Action<List<MediaFrame>> OnNewMultipleImageStream { get; set; }

    /// <summary>
    /// Throttles the catch-up log in FindNewestFullframe to one info entry per minute per session
    /// key.
    /// </summary>
    TimeoutService CheckTimeout = CommonServiceRegistry.ResolveService<TimeoutService>("TimeoutService");
    private object QueueLockProperty;
    private AutoResetEvent DataAvailableProperty;
    /// <summary>
    /// Accumulates frames dropped by FindNewestFullframe between two throttled info log entries.
    /// </summary>
    long DroppedFramesInFindNewestFrame = 0;

    public event OnConnectionBrokenHandler OnConnectionBroken;

    public bool AnyAudioFrameReceived { get { return AnyAudioFrameReceivedProperty; } }
    /// <summary>
    /// A TCP frame always arrives whole, so one segment makes up one content frame.
    /// </summary>
    public int MaximumSegmentsPerContentFrame { get { return 1; } }
    public UInt16 TransactionID { get; set; }

    public UInt64 SessionID { get { return SessionIDProperty; } }
    public long DemuxID { get { if (TcpDemuxProperty != null) return TcpDemuxProperty.DemuxID; else return -1; } }
    public long EntityID { get { return EntID; } }

    public TCPDemux TCPDemux { get { return TcpDemuxProperty; } }
    public VsMulticast Multicast { get { return MulticastConf; } }
    public Queue<object> InputQueue { get { return InputQueueProperty; } }
    public object QueueLock { get { return QueueLockProperty; } }
    public AutoResetEvent DataAvailable { get { return DataAvailableProperty; } }
    public bool WaitForNextFullFrame { get { return WaitForNextIFrame; } set { WaitForNextIFrame = value; } }
    public bool AudioOnly { get; set; }
    public bool Running
    {
      get { return RunningProperty; }
      set { RunningProperty = value; }
    }

    /// <summary>
    /// Serialises Init against Dispose, so a stream is never rebound while it is being torn down.
    /// </summary>
    private object StartStopLock = new object();
    DateTime LastStatistic = DateTime.Now;
    /// <summary>
    /// These timestamps start in the year 2000, so the first ignored frame of each kind is always
    /// logged at once.
    /// </summary>
    DateTime LastPFRAMEImageIgnored = new DateTime(2000, 1, 1, 0, 0, 0);
    DateTime LastJPEGImageIgnored = new DateTime(2000, 1, 1, 0, 0, 0);
    DateTime LastIFRAMEImageIgnored = new DateTime(2000, 1, 1, 0, 0, 0);

    /// <summary>
    /// Construction goes through Create, which logs a failure and returns null instead of throwing.
    /// </summary>
    private TCPMediaStream()
    {
      QueueLockProperty = new object();
    }

    public static MediaStream Create()
    {
      TCPMediaStream stream = null;
      try
      {
        stream = new TCPMediaStream();
      }
      catch (Exception ex)
      {
        Log.Error("GetInstance", "TcpImageStream GetInstance: Exception: " + ex.Message);
      }
      return stream;
    }

    /// <summary>
    /// Stores the session context and sets the Mobotix flag from the parent entity type and the
    /// IsVoip flag from the entity type. It then opens this stream as a session on the shared demux
    /// and starts a new worker thread. It returns false only if no demux could be obtained, and in
    /// that case no thread is started.
    /// </summary>
    public bool Init(EntityType parentEntityType, EntityType entityType, UInt64 sessionID, Guid installationID, long entID, string host, int port, VsMulticast multicast, bool isLive)
    {
      lock (StartStopLock)
      {
        EntityTypeProperty = entityType;
        SessionIDProperty = sessionID;
        InstallationID = installationID;
        EntID = entID;
        MulticastConf = multicast;
        IsLive = isLive;
        if (InstallationManager.GetInstance().GetInstallation(InstallationID).IsEqualOrSubtypeOf(VTypes.IpSpeedDome, parentEntityType))
        {
          Mobotix = true;
        }
        else
        {
          Mobotix = false;
        }
        if (InstallationManager.GetInstance().GetInstallation(InstallationID).IsEqualOrSubtypeOf(VTypes.Device, EntityTypeProperty))
        {
          IsVoip = true;
        }

        DataAvailableProperty = new AutoResetEvent(false);

        TcpDemuxProperty = TCPDemuxManager.GetInstance(entID, sessionID, host, port, installationID);
        if (null == TcpDemuxProperty)
        {
          return false;
        }
        TcpDemuxProperty.Open(this, sessionID);
        // Handlers are removed before they are added, so calling Init more than once leaves
        // exactly one subscription on each event.
        TcpDemuxProperty.OnConnectionBroken -= TCPDemuxConnectionBroken;
        TCPDemuxManager.StaticOnConnectionBroken -= TCPDemuxConnectionBroken;
        TcpDemuxProperty.OnConnectionBroken += TCPDemuxConnectionBroken;
        TCPDemuxManager.StaticOnConnectionBroken += TCPDemuxConnectionBroken;
        // A worker left over from an earlier Init is aborted, so two threads never drain the same
        // queue.
        if (TheThread != null)
        {
          try
          {
            TheThread.Abort();
          }
          catch (Exception e)
          {
            Log.Error("AddContentFrameSegment", e.Message + e.StackTrace);
          }
        }
        // A background thread does not keep the process alive if Dispose is never called.
        TheThread = new Thread(ImageStreamThread);
        TheThread.IsBackground = true;
        TheThread.Priority = ThreadPriority.Normal;
        TheThread.Name = "TCPMediaStream";
        TheThread.Start();
        return true;
      }
    }


    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    // Dispose(bool disposing) executes in two distinct scenarios.
    // If disposing equals true, the method has been called directly
    // or indirectly by a user's code. Managed and unmanaged resources
    // can be disposed.
    // If disposing equals false, the method has been called by the
    // runtime from inside the finalizer and you should not reference
    // other objects. Only unmanaged resources can be disposed.
    private void Dispose(bool disposing)
    {
      // Check to see if Dispose has already been called.
      lock (StartStopLock)
      {
        // Disposed is set even when only the finalizer path runs, so a later Dispose call does
        // nothing.
        if (!Disposed)
        {
          RunThread = false;
          // If disposing equals true, dispose all managed
          // and unmanaged resources.
          if (disposing)
          {
            // Dispose managed resources.
            try
            {
              if (TcpDemuxProperty != null)
              {
                TcpDemuxProperty.OnConnectionBroken -= TCPDemuxConnectionBroken;
                // Removing the session stops the demux from routing further frames for this
                // session ID to this stream.
                TcpDemuxProperty.RemoveSession(SessionIDProperty);
                TcpDemuxProperty = null;
              }
              TCPDemuxManager.StaticOnConnectionBroken -= TCPDemuxConnectionBroken;
              if (InputQueueProperty != null)
              {
                InputQueueProperty.Clear();
                InputQueueProperty.TrimExcess();
              }
            }
            catch (Exception e)
            {
              Log.Error(nameof(Dispose), "Disposing ImageStream tcpDemux.Close exception: " + e.Message);
            }

            try
            {
              if (DataAvailableProperty != null)
              {
                DataAvailableProperty.Close();
                DataAvailableProperty.Dispose();
                DataAvailableProperty = null;
              }
            }
            catch (Exception e)
            {
              Log.Error("[Dispose]", "Disposing ImageStream AutoResetEvent Close exception: " + e.Message);
            }
          }
        }
        Disposed = true;
      }
    }

    // Use C# destructor syntax for finalization code.
    // This destructor will run only if the Dispose method
    // does not get called.
    ~TCPMediaStream()
    {
      // Reaching the finalizer means Dispose was skipped; only RunThread is cleared here because
      // disposing is false.
      Log.Error("~TCPImageStream", "Destructor of image stream called: this should not happen!");
      // Do not re-create Dispose clean-up code here.
      // Calling Dispose(false) is optimal for readability and maintainability.
      Dispose(false);
    }

    #region TCPDemux

    /// <summary>
    /// The event is suppressed while OutOfMemory is set, because the queue has just been cleared on
    /// purpose and that is not a lost connection.
    /// </summary>
    private void TCPDemuxConnectionBroken(ConnectionBrokenEventArgs myArgs)
    {
      if (OnConnectionBroken != null && !OutOfMemory) OnConnectionBroken(myArgs);
    }

    /// <summary>
    /// The demux interface raises its event with the BusinessLogic.MediaStream arguments; they
    /// carry the same message.
    /// </summary>
    private void TCPDemuxConnectionBroken(SolneDor.BusinessLogic.MediaStream.ConnectionBrokenEventArgs myArgs)
    {
      // A null argument or message is passed on as an empty string, so subscribers always receive
      // a message.
      TCPDemuxConnectionBroken(new ConnectionBrokenEventArgs(myArgs?.SolneDorMessage ?? ""));
    }

    #endregion

    /// <summary>
    /// Waits on DataAvailable for at most one second, so the queue is also checked without a
    /// signal. It then processes frames one at a time until the queue is empty. Exceptions are
    /// logged and the loop carries on, so a single bad frame does not stop the stream. A
    /// ThreadAbortException is raised again by the runtime at the end of its catch block, so Abort
    /// still ends the thread.
    /// </summary>
    private void ImageStreamThread()
    {
      while (RunThread)
      {
        try
        {
          if (this.Disposed)
          {
            Log.Debug("imageStreamThread", "ImageStream thread finished before WaitOne");
            break;
          }
          DataAvailableProperty.WaitOne(1000);
          // Dispose may run while the thread waits; this second check keeps the loop away from a
          // queue and event that have already been released.
          if (this.Disposed)
          {
            Log.Debug("imageStreamThread", "ImageStream thread finished after WaitOne");
            break;
          }

          while (InputQueueProperty.Count > 0)
          {
            if (RunThread == false)
            {
              InputQueueProperty.Clear();
              InputQueueProperty.TrimExcess();
              break;
            }

            TCPFrame tcpFrame = null;

            // In live mode only, the queue is allowed to span at most 250 timestamp units. For
            // example, a first frame at 1000 and a last frame at 1300 differ by 300, which
            // triggers a jump to a full frame. A multi-content frame counts as timestamp 0, so
            // when one sits at either end the check gives no useful skip.
            if (IsLive)
            {
              lock (QueueLock)
              {
                TCPFrame lastFrame = (TCPFrame)InputQueue.Last();
                long InputQueueLastFrameTimestamp = 0;
                if (!IsMultiContentFrame(lastFrame, false))
                  InputQueueLastFrameTimestamp = GetTimestampOfFrame(lastFrame.FrameData);

                TCPFrame firstFrame = (TCPFrame)InputQueue.First();
                long InputQueueFirstFrameTimestamp = 0;
                if (!IsMultiContentFrame(firstFrame, false))
                  InputQueueFirstFrameTimestamp = GetTimestampOfFrame(firstFrame.FrameData);

                if (InputQueueLastFrameTimestamp - InputQueueFirstFrameTimestamp > 250)
                  FindNewestFullframe();
              }
            }

            lock (QueueLock)
            {
              // The count is checked again under the lock because FindNewestFullframe or
              // ClearQueue may have emptied the queue in the meantime.
              if (InputQueue.Count > 0)
              {
                tcpFrame = (TCPFrame)InputQueueProperty.Dequeue();
                if (InputQueueProperty.Count > 35)
                {
                  InputQueueProperty.TrimExcess();
                  Log.Debug("imageStreamThread", "ImageStream: Queue Trimmed to Size");
                }
              }
              else
                continue;
            }
            // Processing runs outside the lock, so the queue can keep filling while a callback is
            // busy.
            ProcessFrame(tcpFrame);
            Thread.Sleep(1);
          }
        }
        catch (ThreadAbortException e)
        {
          Log.Debug("imageStreamThread", "ThreadabortException received: " + e.Message);
        }
        catch (Exception e)
        {
          Log.Error("imageStreamThread", "Exception received: " + e.Message);
          Log.Error("imageStreamThread", "Exception received: " + e.InnerException);
          Log.Error("imageStreamThread", "Exception received: " + e.Source);
          Log.Error("imageStreamThread", "Exception received: " + e.StackTrace);
        }
      }
    }

    /// <summary>
    /// The caller must hold QueueLock. This method takes the first full frame found in queue order
    /// and dequeues every frame stamped earlier than it. Playback then resumes from a decodable
    /// frame. If no full frame is queued, or the one found has timestamp 0, nothing is dropped.
    /// </summary>
    private void FindNewestFullframe()
    {
      long newestIFrameTimestamp = 0;

      foreach (var item in InputQueue)
      {
        byte[] data = (item as TCPFrame).FrameData;
        var frameType = GetFrameType(data);
        if (FrameTypeIsFullFrame(frameType))
        {
          newestIFrameTimestamp = GetTimestampOfFrame(data);
          break;
        }
      }
      if (newestIFrameTimestamp == 0)
        return; //no iframe found

      //dequeue Frames form queue until we reached "newest" old frame
      TCPFrame currentFrame = (TCPFrame)InputQueue.Peek();
      int droppedFramesCount = 0;
      while (GetTimestampOfFrame(currentFrame.FrameData) < newestIFrameTimestamp)
      {
        droppedFramesCount++;
        InputQueue.Dequeue();
        // Dropping frames breaks the decode chain, so the wait-for-I-frame state is set again.
        WaitForNextIFrame = true;
        if (InputQueue.Count <= 0)
          break;
        currentFrame = (TCPFrame)InputQueue.Peek();
      }

      if (droppedFramesCount > 0)
      {
        DroppedFramesInFindNewestFrame += droppedFramesCount;
        string key = "FindNewestFullframe" + this.SessionID.ToString();
        TimeSpan delayTime = new TimeSpan(0, 0, 0);
        // The running total is reported and reset at most once a minute, with the number of
        // occasions counted by the timeout service under this session's key.
        if (CheckTimeout.IsDelayTimeOver(key, ref delayTime, 60000))
        {
          Log.Info("FindNewestFullframe", "Catching up to Live in Session " + this.SessionID.ToString() + " Dropped " + DroppedFramesInFindNewestFrame + " frames. on " + (CheckTimeout.GetDelayTimeCount(key) + 1).ToString() + " occasions in the last " + ((long)delayTime.TotalSeconds).ToString() + " seconds");
          DroppedFramesInFindNewestFrame = 0;
        }
        Log.Debug("FindNewestFullframe", "Catching up to Live in Session " + this.SessionID.ToString() + " Dropped " + droppedFramesCount + " frames to jump to newest Full Frame");
      }
    }


    private string GenerateQueueLog()
    {
      string text = "";
      foreach( var item in InputQueue)
      {
        byte[] data = (item as TCPFrame).FrameData;
        SolneDor.Base.FrameType type = GetFrameType(data);
        long timestamp = GetTimestampOfFrame(data);
        text += ("Frame Timestamp: " + TimeConversion.LongToDateTimeStringWithMillisec(timestamp) + " Type: " + type.ToString() + "\n");
      }
      return text;
    }

    /// <summary>
    /// The frame type is read as a 4-byte field at offset 12 of the frame header.
    /// </summary>
    private SolneDor.Base.FrameType GetFrameType(byte[] data)
    {
      return (SolneDor.Base.FrameType)ByteArraySerializer.ReadIntX(data, 4, 12);
    }

    private bool FrameTypeIsFullFrame(Base.FrameType frameType)
    {
      if (frameType == Base.FrameType.BitmapImage ||
        frameType == Base.FrameType.MxPEG_High ||
        frameType == Base.FrameType.Bitmap ||
        (int)frameType == 257 || //Frame is LIVE_FULLFRAME
        frameType == Base.FrameType.IFrame ||
        frameType == Base.FrameType.MxPEG_Low)
        return true;
      else
        return false;      
    }

    /// <summary>
    /// Counts ignored frames and writes one warning at most every 10 seconds, reporting how many
    /// frames were ignored since the last warning.
    /// </summary>
    void LogIgnoreJPEGImage(string text)
    {
      JPEGImagesIgnoredCounter++;
      if (DateTime.Now > LastJPEGImageIgnored + new TimeSpan(0, 0, 10))
      {
        Log.Warn("[LogIgnoreJPEGImage]", (JPEGImagesIgnoredCounter) + " Frames; " + text);
        LastJPEGImageIgnored = DateTime.Now;
        JPEGImagesIgnoredCounter = 0;
      }
    }

    void LogIgnorePFRAMEImage(string text)
    {
      PFRAMEImagesIgnoredCounter++;
      if (DateTime.Now > LastPFRAMEImageIgnored + new TimeSpan(0, 0, 10))
      {
        Log.Warn("[LogIgnorePFRAMEImage]", (PFRAMEImagesIgnoredCounter) + " Frames; " + text);
        LastPFRAMEImageIgnored = DateTime.Now;
        PFRAMEImagesIgnoredCounter = 0;
      }
    }
    void LogIgnoreIFRAMEImage(string text)
    {
      IFRAMEImagesIgnoredCounter++;
      if (DateTime.Now > LastIFRAMEImageIgnored + new TimeSpan(0, 0, 10))
      {
        Log.Warn("[LogIgnoreIFRAMEImage]", (IFRAMEImagesIgnoredCounter) + " Frames; " + text);
        LastIFRAMEImageIgnored = DateTime.Now;
        IFRAMEImagesIgnoredCounter = 0;
      }
    }

    public void ClearQueue()
    {
      try
      {
        if(InputQueueProperty != null)
        {
          lock (QueueLock)
          {
            InputQueueProperty.Clear();
            InputQueueProperty.TrimExcess();
          }
        }
      }
      catch(Exception e)
      {
        Log.Warn("ClearQueue", "Exception clearing queue: " + e + e.StackTrace);
      }
    }

    /// <summary>
    /// Reads the 3-byte magic at offset 0. For v6 data it splits the next byte into a header level
    /// (high nibble) and a version (low nibble): for example 0x31 gives level 3 and version 1. It
    /// returns true only for the multiple-content level. With send set, it also records the frame
    /// as sent and clears the wait for an I-frame, because a multi-content frame is treated as
    /// complete on its own.
    /// </summary>
    private bool IsMultiContentFrame(TCPFrame frame, bool send)
    {
      bool res = false;
      byte[] data = frame.FrameData;
      uint maginNumber = (uint)ByteArraySerializer.ReadIntX(data, 3, 0);
      // V6 header
      if (maginNumber == 0x5EE7EC)
      {
        int headerVersion = (int)ByteArraySerializer.ReadIntX(data, 1, 3);
        int headerLevel = (headerVersion & 0xF0) >> 4;
        int version = headerVersion & 0x0F;

        if (headerLevel == (int)HeaderLLevel.MultipleContentFrame)        // identifies MultiStream
        {
          res = true;
          if (send)
          {
            LastSentFrameNr = frame.FrameNr;
            WaitForNextIFrame = false;
            CompleteFramesCounter++;
          }
          return res;
        }
        else
        {
          // A level other than the plain content level is only logged; the frame is still treated
          // as a single frame.
          if (headerLevel != (int)HeaderLLevel.ContentFrame)
          {
            string errorMessage = "Received an none v6 content frame with wrong header hierarchy, expected 3, received " + headerLevel;
            Log.Error(nameof(IsMultiContentFrame), errorMessage);
          }
        }
        if (version != (int)V6HeaderVersion.Version1)
        {
          // the header version level is not 1
          Log.Error(nameof(IsMultiContentFrame), "TCPMediaStream: wrong header version level");
        }
      }
      else if (maginNumber != 0xFFDABADA) // V5 header
      {
        Log.Warn(nameof(IsMultiContentFrame), "Received an none v6 and none v5 content frame. Skip.");
      }
      return res;
    }

    /// <summary>
    /// The timestamp is read as an 8-byte field at offset 4, directly after the magic and header
    /// byte.
    /// </summary>
    private long GetTimestampOfFrame(byte[] data)
    {
      return (long)ByteArraySerializer.ReadIntX(data, 8, 4);
    }

    /// <summary>
    /// Builds a MediaFrame from a single content frame whose 20-byte header holds the magic, the
    /// header byte, the timestamp, the type and the data size, with the payload after it. Before
    /// building, it checks frame-number continuity and applies the per-type queue limits.
    /// MediaFrame.Invalid is returned for every frame dropped that way.
    /// </summary>
    MediaFrame ParseToSingleFrame(TCPFrame frame)
    {
      MediaFrame mediaFrame;
      long timestamp;
        byte[] data = frame.FrameData;

        timestamp = GetTimestampOfFrame(data);
        bool moreFrames = true;
        FrameType type = GetFrameType(data);

        // Handle discontinuity of frame numbers
        if (frame.FrameNr != LastSentFrameNr + 1 && frame.FrameNr != 0) // got not the expected next frame number
        {
          Log.Debug("sendFrame", "contenFrame.Nr(" + frame.FrameNr + ") not next of last one (" + LastSentFrameNr + "), EntityID:" + EntID + " Session ID:" + SessionIDProperty);
          // avoid any decoding error that could result from missing frames by waiting for the next I-frame
          WaitForNextIFrame = true;
          moreFrames = false; // do not break the current frame.
        }
        // Frame number 0 is accepted as a restart without forcing a wait for an I-frame, but it
        // also does not continue the previous sequence.
        if (frame.FrameNr == 0) moreFrames = false; // frame nr 0 is sent when the MS re- starts.
        LastSentFrameNr = frame.FrameNr;
        CompleteFramesCounter++;

        // Log stats
        if (Log.IsInfoEnabled()) FrameCounter++;
        switch (type)
        {
          case FrameType.IFrame:
            if (Log.IsInfoEnabled()) IFrameCounter++;
            // The I-frame limit is 65 queued frames, or 98 once any audio has been seen. Dropping
            // an I-frame also drops the P-frames that depend on it, by setting the wait flag.
            int maxQueueLength = 65;
            if (AnyAudioFrameReceivedProperty) maxQueueLength += 33;
            if (InputQueueProperty.Count > maxQueueLength)
            {
              LogIgnoreIFRAMEImage("TCP imageStreamThread: max input queue length exceed -> I-frame ignored");
              UnprocessedSegmentCounter++;
              WaitForNextIFrame = true;
              return MediaFrame.Invalid;
            }
            WaitForNextIFrame = false;
            break;
          case FrameType.PFrame:
            if (Log.IsInfoEnabled()) PFrameCounter++;
            if (WaitForNextIFrame) return MediaFrame.Invalid;
            // P-frames have a lower limit of 50, or 83 with audio, than I-frames, so under load
            // P-frames are shed first.
            maxQueueLength = 50;
            if (AnyAudioFrameReceivedProperty) maxQueueLength += 33;
            if (InputQueueProperty.Count > maxQueueLength)
            {
              LogIgnorePFRAMEImage("TCP imageStreamThread: max input queue length exceeded -> P-frame ignored");
              UnprocessedSegmentCounter++;
              WaitForNextIFrame = true;
              return MediaFrame.Invalid;
            }
            break;
          case FrameType.Bitmap:
            if (InputQueueProperty.Count > 30)
            {
              LogIgnoreJPEGImage("TCP imageStreamThread: max input queue length exceeded -> JPEG frame ignored");
              UnprocessedSegmentCounter++;
              return MediaFrame.Invalid;
            }
            break;
          // Audio is subject to these checks only when the entity is not a VoIP device; VoIP audio
          // passes through unchecked.
          case FrameType.Audio:
            if (!IsVoip)
            {
              if (Log.IsInfoEnabled()) AudioFrameCounter++;
              AnyAudioFrameReceivedProperty = true;
              if (WaitForNextIFrame && !AudioOnly)
              {
                Log.Debug(nameof(ParseToSingleFrame), "Audio frame ignored because of waiting for I-frame");
                return MediaFrame.Invalid;
              }
              if (AudioOnly)
              {
                // AnyAudioFrameReceivedProperty was set a few lines above, so this limit is always
                // 83. Drops are counted through the P-frame warning counter.
                maxQueueLength = 50;
                if (AnyAudioFrameReceivedProperty) maxQueueLength += 33;
                if (InputQueueProperty.Count > maxQueueLength)
                {
                  LogIgnorePFRAMEImage("TCP imageStreamThread: max input queue length exceed -> Audioframe ignored");
                  UnprocessedSegmentCounter++;
                  return MediaFrame.Invalid;
                }
              }
            }
            break;
          default:
            break;
        }
        // Log Stats
        if (Log.IsDebugEnabled())
        {
          // The statistics are printed at most once a minute. For example, 1500 frames in 60000 ms
          // gives 25 fps.
          double msSinceLastLog = (DateTime.Now - LastStatistic).TotalMilliseconds;
          if (msSinceLastLog >= 60000)
          {
            double fps = ((double)FrameCounter / msSinceLastLog) * 1000;

            Log.Debug(nameof(ParseToSingleFrame), "####################TCPImageStream Frame Statistic:################################");
            Log.Debug(nameof(ParseToSingleFrame), "Frames received: " + FrameCounter + " in " + (int)msSinceLastLog + "ms => " + fps + "fps");
            Log.Debug(nameof(ParseToSingleFrame), "IFrames received: " + IFrameCounter + " in " + (int)msSinceLastLog + "ms");
            Log.Debug(nameof(ParseToSingleFrame), "PFrames received: " + PFrameCounter + " in " + (int)msSinceLastLog + "ms");
            Log.Debug(nameof(ParseToSingleFrame), "AudioFrames received: " + AudioFrameCounter + " in " + (int)msSinceLastLog + "ms");
            Log.Debug(nameof(ParseToSingleFrame), "");
            LastStatistic = DateTime.Now;
            FrameCounter = 0;
            IFrameCounter = 0;
            PFrameCounter = 0;
            AudioFrameCounter = 0;
          }
        }

        // Fix to make time and image synchron if Mobotix sends a HTTP Header:
      try
      {
        // If Mobotix MxPEG and sending as Binary Image convert to MxPEG
        if (Mobotix && type == FrameType.Bitmap && Utils.CheckForMxPEG(data, 36))
        {
          type = FrameType.MxPEG_Low;
        }

        int tempDataSize = (int)ByteArraySerializer.ReadIntX(data, 4, 16);
        // A size mismatch is only logged; the payload is always taken as everything after the
        // 20-byte header.
        if (tempDataSize != (data.Length - 20))
        {
          string errorMessage = "DataSize from header (" + tempDataSize + ") does not match actual received amount of data (" + (data.Length - 20) + ")";
          Log.Error(nameof(ParseToSingleFrame), errorMessage);
        }

        byte[] payload = new byte[data.Length - 20];
        Array.Copy(data, 20, payload, 0, data.Length - 20);
        mediaFrame = new MediaFrame(payload, timestamp, type, Error.OK, frame.TransactionID);
        mediaFrame.ReceiveTime = frame.ReceiveTime;
        mediaFrame.Continue = moreFrames;
      }
      catch (Exception e)
      {
        Log.Warn(nameof(ParseToSingleFrame), "readImage exception: " + e.Message + e.StackTrace);
        // A parse failure yields an empty bitmap frame with the original timestamp instead of an
        // exception, so the consumer still receives a frame for that time.
        mediaFrame = new MediaFrame(new BitmapImage(), timestamp, FrameType.BitmapImage, Error.OK);
      }
      return mediaFrame;
    }

    /// <summary>
    /// After the shared 4-byte prefix, the header holds a start timestamp (8 bytes), a stop
    /// timestamp (8 bytes) and an end-of-process flag (1 byte). It is followed by packed
    /// sub-frames, each with a 3-byte magic, a header byte, an 8-byte timestamp, a 4-byte type, a
    /// 4-byte size and the data. The whole batch is delivered in one asynchronous callback, or
    /// dropped if parsing throws.
    /// </summary>
    private void ProcessMultiContentFrame(TCPFrame frame)
    {
      // this has to be a v6 content frame
      byte[] data = frame.FrameData;
      int index = 4;

      long multiTSStart = (long)ByteArraySerializer.ReadIntX(data, 8, ref index);
      long multiTSStop = (long)ByteArraySerializer.ReadIntX(data, 8, ref index);
      byte endOfProcessFlag = (byte)ByteArraySerializer.ReadIntX(data, 1, ref index);
      List<MediaFrame> mediaFrames = new List<MediaFrame>();

      LogEnhancedArchive.Debug(nameof(ProcessMultiContentFrame), "MultiFrameContent StartTimeStamp: " + TimeConversion.DateTimeToStringWithMillisec(TimeConversion.LongToDateTime(multiTSStart))+ " TransactionID:"+frame.TransactionID);
      LogEnhancedArchive.Debug(nameof(ProcessMultiContentFrame), "MultiFrameContent StopTimeStamp: " + TimeConversion.DateTimeToStringWithMillisec(TimeConversion.LongToDateTime(multiTSStop)) + " TransactionID:" + frame.TransactionID);
      LogEnhancedArchive.Debug(nameof(ProcessMultiContentFrame), "Size MulticontentFrame: "+data.Length+" TransactionID:"+frame.TransactionID);

      try
      {
        while (index + 4 < data.Length)    // last 4 bytes is optional client request
        {
          // V6 Content header structure
          int maginTmp = (int)ByteArraySerializer.ReadIntX(data, 3, ref index); //remove 3 bytes from List
          int headerData = (int)ByteArraySerializer.ReadIntX(data, 1, ref index); //3 byte remaining in list
          int headerLevel = (headerData & 0xF0) >> 4;
          if (headerLevel != (int)HeaderLLevel.ContentFrame)
          {
            string errorMessage = "Received an none v6 content frame within a multi content frame with wrong header hierarchy, expected 3, received " + headerLevel;
            Log.Error(nameof(ProcessMultiContentFrame), errorMessage);
          }

          // v6 content header content
          long timestamp = (long)ByteArraySerializer.ReadIntX(data, 8, ref index);
          uint type = (uint)ByteArraySerializer.ReadIntX(data, 4, ref index);
          uint datasize = (uint)ByteArraySerializer.ReadIntX(data, 4, ref index);
          // The limit is 100 MiB (100 × 1024 × 1024 bytes).
          if (datasize > 104857600)
          {
            Log.Warn(nameof(ProcessMultiContentFrame), "The size field in the is bigger than 100 MB. Sure this is ok ? Size of frame is: " + (float)datasize/1024f/1024f+" Megabyte.");
            Log.Warn(nameof(ProcessMultiContentFrame), "We will skip this frame");
            continue;
          }

          byte[] frameData;
          try
          {
            frameData = new byte[(int)datasize];
          }
          catch(Exception e)
          {
            Log.Warn(nameof(ProcessMultiContentFrame), "Exception allocating bytes. Datasize is :"+datasize+" Exception: "+e);
            continue;
          }
          // The read index is advanced past the copied data afterwards, so it then points at the
          // next sub-frame header.
          Array.Copy(data, (long)index, frameData, 0, (long)datasize);
          MediaFrame mediaFrame = new MediaFrame(frameData, timestamp, (FrameType)type, Error.OK, frame.TransactionID);
          mediaFrame.Continue = true;
          mediaFrames.Add(mediaFrame);
          index += (int)datasize;
        }
        LogEnhancedArchive.Debug(nameof(ProcessMultiContentFrame), "Number of MulticontentFrames: " + mediaFrames.Count+" TransactionID:"+frame.TransactionID);

        if (mediaFrames.Count > 0)
        {
          // Check timestamp from MultiHeader with timestamp of first and last frame:
          long tsFirstMediaFrame = mediaFrames[0].TimeStamp;
          long tsLastMediaFrame = mediaFrames[mediaFrames.Count - 1].TimeStamp;
          // A mismatch with the header timestamps is only logged; the frames are still delivered.
          if (multiTSStart != tsFirstMediaFrame || multiTSStop != tsLastMediaFrame)
          {
            Log.Warn(nameof(ProcessMultiContentFrame), "The timestamps from multi content frame header and the start and stop content frame header are not equal!");
            Log.Info(nameof(ProcessMultiContentFrame), "MultiContenHeader Start: " + multiTSStart + " First ContentFrame Timestamp: " + tsFirstMediaFrame);
            Log.Info(nameof(ProcessMultiContentFrame), "MultiContenHeader Stop: " + multiTSStop + " Last ContentFrame Timestamp: " + tsLastMediaFrame);
          }

          // Check last frame flag:
          if (endOfProcessFlag != 0)
          {
            // The element is copied out, changed and stored back, so the LastFrame flag holds
            // whether MediaFrame is a class or a struct.
            MediaFrame mediaFrame = mediaFrames[mediaFrames.Count - 1];
            mediaFrame.LastFrame = true;
            mediaFrames[mediaFrames.Count - 1] = mediaFrame;
            Log.Info("SendMultiContentFrame", "LastFrame detected TransactionID:"+frame.TransactionID+" Timestamp: " + TimeConversion.LongToDateTimeStringWithMillisec(mediaFrame.TimeStamp) + "FrameType: " + mediaFrame.FrameType);
          }
        }
      }
      catch (Exception e)
      {
        Log.Warn(nameof(ProcessMultiContentFrame), "Exception parsing MultiContentFrames. "+ e);
        return;
      }
      // The batch is delivered asynchronously and not awaited, unlike single frames.
      OnNewMultipleImageStream.BeginInvoke(mediaFrames, null, null);
    }

    /// <summary>
    /// Multi-content frames are split and handed off without blocking. A single frame is parsed and
    /// delivered through OnNewImageStream, and the worker then waits until that callback finishes.
    /// This means a slow consumer holds back the queue, which is what triggers the queue-length
    /// drops in ParseToSingleFrame. ProcessedSegmentCounter counts every frame that reaches this
    /// method, including dropped ones.
    /// </summary>
    private void ProcessFrame(TCPFrame frame)
    {
      if (IsMultiContentFrame(frame, true))
      {
        ProcessMultiContentFrame(frame);
      }
      else
      {
        MediaFrame mediaFrame = new MediaFrame();
        // here we have a single complete frame
        try
        {
          mediaFrame = ParseToSingleFrame(frame);

          // if result is corrupt go on with next frame without feeding player
          if (mediaFrame.Result.Code == ErrorCode.TCPAgentFrameCorrupt)
          {
            return;
          }

          // Thread isn't disposed or OnNewImageStream not valid => return
          if (this.Disposed || OnNewImageStream == null)
            return;

          if (RunThread)
          {
            AsyncResult = OnNewImageStream.BeginInvoke(mediaFrame, null, null);
          }
          if (AsyncResult != null)
          {
            // The wait is done in one-second slices so that clearing RunThread in Dispose ends it
            // even if the callback never completes.
            while (RunThread && !AsyncResult.IsCompleted)
            {
              AsyncResult.AsyncWaitHandle.WaitOne(1000);
            }
          }

          OutOfMemory = false;
        }
        catch (ThreadAbortException e)
        {
          Log.Debug("sendFrame", "readImage ThreadAbortException: " + e.Message);
          throw;
        }
        catch (OutOfMemoryException e)
        {
          Log.Error("sendFrame", "OutOfMemoryException while reading image.");
          OutOfMemory = true;
          // Clearing the queue frees memory. The consumer is then sent a frame with no data
          // carrying a not-enough-memory error instead of the image.
          InputQueueProperty.Clear();
          InputQueueProperty.TrimExcess();
          if (OnNewImageStream != null)
          {
            OnNewImageStream.BeginInvoke(new MediaFrame(null, mediaFrame.TimeStamp, mediaFrame.FrameType, new Error(ErrorCode.LibWebGrabNotEnoughMemory)), null, null);
          }
        }
        catch (Exception e)
        {
          Log.Warn("sendFrame", "readImage exception: " + e.Message + e.StackTrace);
          // Any other failure is reported to the consumer as an empty bitmap frame carrying the
          // last known timestamp.
          mediaFrame = new MediaFrame(new BitmapImage(), mediaFrame.TimeStamp, FrameType.BitmapImage, Error.OK);
          if (OnNewImageStream != null)
          {
            OnNewImageStream.BeginInvoke(mediaFrame, null, null);
          }
        }
      }
      ProcessedSegmentCounter++;
    }

    /// <summary>
    /// Incomplete and invalid segment counts are always 0, because a frame always arrives whole.
    /// The queue length is read without taking QueueLock.
    /// </summary>
    public void GetStatistics(out int queueLength, out long completeFrames, out long incompleteFrames, out long processedSegments, out long unprocessedSegments, out long invalidSegments)
    {
      if (InputQueueProperty != null)
      {
        queueLength = InputQueueProperty.Count;
      }
      else
      {
        queueLength = 0;
      }
      completeFrames = CompleteFramesCounter;
      incompleteFrames = 0;
      processedSegments = ProcessedSegmentCounter;
      unprocessedSegments = UnprocessedSegmentCounter;
      invalidSegments = 0;
    }
    public void ResetStatistics()
    {
      CompleteFramesCounter = 0;
      ProcessedSegmentCounter = 0;
      UnprocessedSegmentCounter = 0;
    }

    /// <summary>
    /// sends Audio Frame (dummy Video Frame) to VS
    /// so PLAY_AUDIO can be used for live and playback streams as well
    /// </summary>
    /// <param name="audioMediaFrame"></param>
    /// <returns></returns>
    public Error SendAudioData(MediaFrame audioMediaFrame)
    {
      try
      {
        // The frame is stamped with this stream's transaction ID and serialised with a per-stream
        // frame number that increases on each send. Without a demux nothing is sent, yet Error.OK
        // is still returned. Any exception becomes a cannot-send-image error.
        audioMediaFrame.TransactionID = TransactionID;
        if (TCPDemux != null)
        {
          byte[] sendByteArrayVideo = ImageStreamHelper.CreateImageStreamBytes(audioMediaFrame, this.SessionID, this.TransactionID, SentFrameNumber++);
          TCPDemux.VideoDataSocket.Send(sendByteArrayVideo);
        }
      }
      catch (Exception e)
      {
        Log.Error(nameof(SendAudioData), "Exception occured: " + e.Message);
        return new Error(ErrorCode.TCPAgentCantSendImage);
      }
      return Error.OK;
    }

  }
}
