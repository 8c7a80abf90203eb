/*
 * Buffers audio frames in a queue and hands them, decoded, to a DirectShow source filter one
 * sample at a time. A producer calls PushNewSample, which enqueues under AudioBufferLock and
 * either drops the new frame or waits while the queue holds MaximumSamplesInBuffer. The filter
 * thread calls SampleCallback, whose GetSample peeks the head frame, decodes it through the
 * overridable Decode and then dequeues it. In playback, GetSample shortens samples as the queue
 * grows so output catches up. In AVI export (AviExport) it instead prepends start silence, fills
 * or stretches samples to follow timestamps, and stamps each sample with times from the tracker.
 * SetMediaType must run first, since GetAudioMediaType sets the WaveFormatEx that all length and
 * duration math uses.
 */
using DirectShowLib;
using SolneDor.Base;
using SolneDor.Media.GSSFClasses;
using SolneDor.DataAccess;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using TimeStamp = System.Int64;

namespace SolneDor.Media
{
  public abstract class AudioHandler : SampleHandler, GenericSampleCB, ISampleGrabberCB
  {
    /// <summary>
    /// Bounds PausePushingSamples: with its 12 ms sleep and the i &gt; 833 check, a producer waits
    /// at most 834 cycles, about 10 s, for room in the queue.
    /// </summary>
    private const int MAX_COUNT_OF_WAITING_CYCLES = 833;
    /// <summary>
    /// Ticks per second in 100-ns units; UNIT / 1000 gives 10,000 ticks per millisecond in
    /// SetTimeStampsForAvi.
    /// </summary>
    protected const long UNIT = 10000000;
    protected const short PCM_FORMAT_TAG = 1;
    protected const short G726_FORMAT_TAG = 0x45;
    protected const short AAC_FORMAT_TAG = 0xff;
    protected const int AUDIO_SOURCE_FILTER_BUFFER_SIZE = 4096;
    public bool AviExport;
    protected int MyAudioNumber;
    protected WaveFormatEx WaveFormatEx;
    internal AudioGraphSetupData AudioGraphSetupData;
    protected short Bitrate;
    internal object AudioBufferLock = new object();
    /// <summary>
    /// Queue length at which PushNewSample drops the new frame (playback) or waits (export).
    /// </summary>
    protected int MaximumSamplesInBuffer = 66;
    /// <summary>
    /// SampleCallback delivers empty samples until the queue holds at least this many frames.
    /// </summary>
    protected int MinimumSamplesInBuffer = 1;
    /// <summary>
    /// GetSample trims playback samples by 5% when the queue is above this value, and by 10% when
    /// it is above this value plus 5.
    /// </summary>
    public int BufferSpeedUpMargin = 1;

    protected AudioHandler(AudioGraphSetupData audioGraphSetupData)
    {
      Log = LoggerFactory.GetLogger(typeof(AudioHandler));
      SampleQueue = new BlockingQueue<MediaFrame>();
      AudioGraphSetupData = audioGraphSetupData;
    }

    internal abstract AMMediaType GetAudioMediaType();

    public virtual int SetMediaType(GenericSampleConfig psc)
    {
      var setMediaType = GetAudioMediaType();

      // send sample even for 0 size
      DataBufferSize = 1;

      // DataBufferSize was set to 1 just above to mark the size as unknown; the first
      // SampleCallback replaces it with sample.GetSize() and zeroes that buffer.
      int hr = psc.SetMediaTypeEx(setMediaType, AUDIO_SOURCE_FILTER_BUFFER_SIZE);
      CheckForError(hr, "SetMediaType,Error Setting Media Type");

      if (hr < 0)
        return hr;

      DsUtils.FreeAMMediaType(setMediaType);
      return 0;
    }

    public virtual int SampleCallback(IMediaSample sample)
    {
      int hr = 0;
      // With too few frames queued, it waits 1 ms and returns an empty sample flagged as
      // discontinuity and preroll, so the graph keeps running without data.
      if (SampleQueue.Count < MinimumSamplesInBuffer & !Stop)
      {
        Thread.Sleep(1);
        sample.SetDiscontinuity(true);
        sample.SetPreroll(true);
        sample.SetSyncPoint(false);
        sample.SetActualDataLength(0);
        Marshal.ReleaseComObject(sample);
        return 0;
      }
      // Once stopped, an empty sample is returned with 1 instead of 0.
      if (Stop)
      {
        sample.SetActualDataLength(0);
        Marshal.ReleaseComObject(sample);
        return 1;
      }

      try
      {
        hr = sample.GetPointer(out DataPointer);
        CheckForError(hr, "AudioHandler SampleCallback.GetPointer");
        if (hr >= 0)
        {
          hr = sample.SetSyncPoint(false);
          CheckForError(hr, "AudioHandler SampleCallback.SetSyncPoint");
          if (hr >= 0)
          {
            // On the first real sample the buffer capacity is learned and the buffer cleared, so
            // no stale bytes are played.
            if (DataBufferSize == 1)
            {
              DataBufferSize = sample.GetSize();
              Marshal.Copy(new byte[DataBufferSize], 0, DataPointer, DataBufferSize);
            }
            // This is peeked before GetSample dequeues it, so the LastFrame check below refers to
            // the frame that filled this sample, or, after drift silence, the frame still waiting.
            var localMediaframe = SampleQueue.Peek();

            int actualDataLength;

            TimeStamp timestamp;

            hr = GetSample(DataPointer, DataBufferSize, out actualDataLength, out timestamp);

            // if first sample create tracker and set UI language for DateTime.ToString()
            if (TimestampTracker == null)
            {
              TimestampTracker = new TimeStampTracker(0);
              if (Base.Configuration.ConfigurationManager.Conf.CurrentCulture != null)
                Thread.CurrentThread.CurrentCulture = Base.Configuration.ConfigurationManager.Conf.CurrentCulture;
            }

            // In export this records the timestamp GetSample returned, which DriftCorrection may
            // have moved to the tracker position + 1.
            TimestampTracker.LastDeliveredTimestamp = timestamp;

            if (AviExport)
              SetTimeStampsForAvi(sample, timestamp, ref actualDataLength);

            // GetSample returns 1 for a last frame, so the length is set only when it returned 0,
            // which includes drift-silence samples.
            if (hr == 0)
            {
              hr = sample.SetActualDataLength(actualDataLength);
              CheckForError(hr, "AudioHandler SampleCallback.SetActualDataLength");
            }

            if (localMediaframe.LastFrame)
              AudioGraphSetupData.UpdateDecodedFrameTime?.Invoke(localMediaframe.TimeStamp);
          }
        }
      }
      catch (Exception ex)
      {
        // Exceptions are logged and not rethrown; hr keeps its last value, and finally still
        // releases the sample and counts it as delivered.
        Log.Error("SampleCallback", ex.Message);
      }
      finally
      {
        Marshal.ReleaseComObject(sample);
        FramesDeliveredProperty++;
      }

      return hr;
    }

    /// <summary>
    /// Divides a byte count by wBitsPerSample to get the timestamp unit (ms, per
    /// AddSilenceAtStart). The division is on integers, so 1600 and 1610 bytes at 16 bits both give
    /// 100.
    /// </summary>
    private double GetAudioFrameDuration(int dataLength)
    {
      return dataLength / WaveFormatEx.wBitsPerSample;
    }

    /// <summary>
    /// Inverse of GetAudioFrameDuration, truncated: 100 at 16 bits gives 1600 bytes.
    /// </summary>
    private int GetAudioFrameDataLength(float duration)
    {
      return (int)(duration * WaveFormatEx.wBitsPerSample);
    }

    public void SetTimeStampsForAvi(IMediaSample sample, TimeStamp frametime, ref int actualDataLength)
    {
      // Staring at zero we use the number of bytes as an indication of time
      var millisecondsPerFrame = GetAudioFrameDuration(actualDataLength);
      // Converts milliseconds to ticks: 100 ms gives 10,000 * 100 = 1,000,000.
      var difference = (long)(UNIT / 1000 * millisecondsPerFrame);

      TimestampTracker.TrackAudioFrame(difference, millisecondsPerFrame, frametime);

      // The sample spans difference ticks from the tracker's AVI position, with the end inclusive:
      // 1,000,000 ticks starting at 0 run from 0 to 999,999.
      sample.SetTime(TimestampTracker.AviTimeStampTicksPosition, TimestampTracker.AviTimeStampTicksPosition + difference - 1);
    }

    protected virtual byte[] Decode(MediaFrame localMediaFrame)
    {
      // The base decode copies only the frame's segment out of FrameData, unchanged.
      var bytearray = new byte[localMediaFrame.MediaFrameDataArraySegment.Count];
      Array.Copy((byte[])localMediaFrame.FrameData, localMediaFrame.MediaFrameDataArraySegment.Offset, bytearray, 0, bytearray.Length);
      return bytearray;
    }

    int ISampleGrabberCB.SampleCB(double sampleTime, IMediaSample sample)
    {
      // Grabber callbacks ignore the data; SampleCB only releases the COM sample.
      Marshal.ReleaseComObject(sample);
      return 0;
    }

    int ISampleGrabberCB.BufferCB(double sampleTime, IntPtr buffer, int bufferLen)
    {
      return 0;
    }

    internal virtual ErrorCode PushNewSample(MediaFrame newSample)
    {
      // discard new sample if buffer is full
      if (SampleQueue.Count >= MaximumSamplesInBuffer)
      {
        // With a full queue in playback, the new frame is dropped and OK returned, so the producer
        // never blocks.
        if (!AviExport)
        {
          Log.Warn("PushNewSample", "Discarding AudioFrame because of full buffer");
          return ErrorCode.OK;
        }

        // With a full queue in export, it blocks until the filter drains a frame, so no frame is
        // dropped; a timeout error goes back to the caller.
        var error = PausePushingSamples();

        if (error != ErrorCode.OK)
          return error;
      }

      // Checked after the wait, so a stop during the wait leaves the frame unqueued.
      if (Stop)
        return ErrorCode.OK;

      lock (AudioBufferLock)
      {
        // The first export frame is preceded by silence reaching back to the AVI start timestamp.
        if (AviExport && FramesReceivedProperty == 0)
          AddSilenceAtStart(newSample);

        SampleQueue.Enqueue(newSample);
        FramesReceivedProperty++;
      }

      return ErrorCode.OK;
    }

    private ErrorCode PausePushingSamples([CallerMemberName] string callerMemberName = null)
    {
      var i = 0;
      // Polls every 12 ms and returns OK early once Stop is set.
      while (SampleQueue.Count >= MaximumSamplesInBuffer & !Stop)
      {
        if (i > MAX_COUNT_OF_WAITING_CYCLES)
        {
          Log.Warn("PausePushingSamples", AudioGraphSetupData.LogString, $"Timeout in {callerMemberName}");
          return ErrorCode.TimeOutWaitingForExportToRead;
        }

        i++;
        Thread.Sleep(12);
      }

      return ErrorCode.OK;
    }

    private void AddSilenceAtStart(MediaFrame newSample)
    {
      // add silence at start, length of missing audio in ms

      var silenceLen = newSample.TimeStamp - TimestampTracker.AviFirstTimeStamp;
      // For example, a first frame 500 after AviFirstTimeStamp at 16 bits gives 8000 zero bytes.
      // This reads TimestampTracker, so the tracker must already exist.
      var dataLength = GetAudioFrameDataLength(silenceLen);

      var data = new byte[dataLength];
      var silenceFrame = new MediaFrame(data, TimestampTracker.AviFirstTimeStamp, newSample.FrameType, Error.OK)
      {
        AudioBitrate = newSample.AudioBitrate,
        AudioSampleRate = newSample.AudioSampleRate,
        MediaCodec = newSample.MediaCodec
      };

      // Runs inside AudioBufferLock from PushNewSample, so the silence is queued directly ahead of
      // the first frame.
      SampleQueue.Enqueue(silenceFrame);
    }

    /// <summary>
    /// Fills dataPointer from the head frame and returns 1 if that frame is LastFrame, else 0; the
    /// frame is dequeued only once its data is delivered.
    /// </summary>
    internal virtual int GetSample(IntPtr dataPointer, int dataBufferSize, out int readLength, out TimeStamp timestamp)
    {
      MediaFrame localmediaframe;

      lock (AudioBufferLock)
      {
        localmediaframe = SampleQueue.Peek();
        // A frame without data is consumed as a zero-length sample that carries its timestamp.
        if (localmediaframe.FrameData == null)
        {
          readLength = 0;
          timestamp = localmediaframe.TimeStamp;
          SampleQueue.Dequeue();
          return 0;
        }
        var bytearray = Decode(localmediaframe);
        timestamp = localmediaframe.TimeStamp;
        readLength = bytearray.Length;
        // In export, once the tracker has a position, DriftCorrection may deliver silence instead;
        // the frame then stays queued for the next callback.
        if (AviExport && TimestampTracker.AviTimeStampPosition != 0 && DriftCorrection(dataPointer, ref readLength, ref timestamp)) return 0;
        SampleQueue.Dequeue();

        if (!AviExport)
        {
          // Example with margin 1: 7 or more queued frames trim 1000 bytes to 900, 2 to 6 queued
          // frames trim it to 950, and fewer leave it unchanged.
          if (SampleQueue.Count > BufferSpeedUpMargin + 5)
          {
            readLength = (int)(readLength * 0.9);
            Log.Debug("GetSample", "Buffer length set to 90% to speed up speed up playback and get back in sync ");
          }
          else if (SampleQueue.Count > BufferSpeedUpMargin)
          {
            readLength = (int)(readLength * 0.95);
            Log.Debug("GetSample", "Buffer length set to 95% to speed up speed up playback and get back in sync ");
          }

          // Rounds up to whole samples: at 16 bits, 951 becomes 952; below 16 bits the step is 1
          // byte.
          var bytesPerSample = Math.Max(1, WaveFormatEx.wBitsPerSample / 8);
          readLength = (readLength + bytesPerSample - 1) / bytesPerSample * bytesPerSample;
        }

        // Caps the reported length at buffer capacity; export lengths skip the rounding above and
        // may have been stretched by DriftCorrection.
        if (readLength > dataBufferSize)
        {
          Log.Error("GetSample", "Buffer length longer than expected");
          readLength = dataBufferSize;
        }
        // Copies the whole decoded frame, up to capacity; readLength only sets how much of it the
        // sample reports.
        Marshal.Copy(bytearray, 0, dataPointer, Math.Min(bytearray.Length, dataBufferSize));
      }

      return localmediaframe.LastFrame ? 1 : 0;
    }

    /// <summary>
    /// Example at 16 bits with 1600 bytes (100): a gap of 250 exceeds 200, so 1600 zero bytes are
    /// written and true is returned. A gap of 150 adds 5, or 80 bytes, for 1680. A gap of -150
    /// gives 1520. Gaps from -100 to 100 change nothing.
    /// </summary>
    private bool DriftCorrection(IntPtr dataPointer, ref int readLength, ref TimeStamp timestamp)
    {
      // check if there is a gap
      var gap = timestamp - TimestampTracker.AviTimeStampPosition;
      // max duration without correction
      var maxDuration = GetAudioFrameDuration(readLength);

      // no correction if smaller than frame ms plus safety margin 
      if (gap > maxDuration + 100) // gap too open
      {
        // if gap fill with empty sample
        // pass new timestamp on to next loop
        timestamp = (long)(TimestampTracker.AviTimeStampPosition + 1);

        // The returned timestamp becomes the tracker position + 1 for the caller to record, while
        // the untouched frame is retried on the next callback.
        Log.Debug("DriftCorrection", " Adding Silence for timestamp " + TimeConversion.LongToDateTimeStringWithMillisec(timestamp));
        Marshal.Copy(new byte[readLength], 0, dataPointer, readLength);
        return true;
      }
      if (gap < -100) // overlap to big
      {
        // if overlap make sample 5% shorter
        var shorterLen = (int)(maxDuration * 0.05);
        readLength = readLength - GetAudioFrameDataLength(shorterLen);
        Log.Debug("DriftCorrection", "Make sample shorter for timestamp " + TimeConversion.LongToDateTimeStringWithMillisec(timestamp));
      }
      else if (gap > 100) // gap to big
      {
        // if gap make sample 5% longer
        var longerLen = (int)(maxDuration * 0.05);
        readLength = readLength + GetAudioFrameDataLength(longerLen);
        Log.Debug("DriftCorrection", "Make sample longer for timestamp " + TimeConversion.LongToDateTimeStringWithMillisec(timestamp));
      }

      return false;
    }

    internal virtual void ClearBuffers()
    {
      // Empties the queue; pending frames, including any start silence, are discarded.
      SampleQueue.Clear();
    }

    protected virtual WaveFormatEx GetWaveFormatEx(short formatTag, short cbSize)
    {
      // Mono, with bits per sample = Bitrate * 1000 / SampleRate: 128 at 8000 Hz gives 16, so
      // nAvgBytesPerSec is 16000 and nBlockAlign is 2. Ties at .5 round to even.
      var wavFormat = new WaveFormatEx
      {
        wFormatTag = formatTag,
        nChannels = 1,
        nSamplesPerSec = AudioGraphSetupData.SampleRate,
        wBitsPerSample = (short)Math.Round((double)(Bitrate * 1000) / AudioGraphSetupData.SampleRate, MidpointRounding.ToEven)
      };

      wavFormat.nAvgBytesPerSec = (wavFormat.nSamplesPerSec * wavFormat.wBitsPerSample) / 8;
      wavFormat.nBlockAlign = (short)((wavFormat.wBitsPerSample * wavFormat.nChannels) / 8);
      wavFormat.cbSize = cbSize;

      return wavFormat;
    }
  }
}
