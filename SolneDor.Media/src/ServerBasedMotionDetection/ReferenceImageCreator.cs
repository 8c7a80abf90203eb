/*
 * Builds a reference image by averaging frames from a camera grid object and stores it as the
 * camera's reference blob. StartReferenceImageCreation registers a frame callback for
 * 320-pixel-wide bitmaps and arms a one-shot timeout. Each uncompressed frame stops the timer, is
 * added to a running average and rearms it until 20 samples are taken. The next frame then saves
 * the average and raises Finished with it. If no frame arrives in time, the timeout raises
 * Finished(null, -1) instead; _runEnded, switched atomically, lets only one of the two endings
 * run.
 */
using SolneDor.BusinessLogic;
using SolneDor.DataAccess;
using System;
using System.Linq;
using System.Drawing;
using SolneDor.Base;
using System.Windows;
using System.Timers;
using SolneDor.Media.GridObjects;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.Media.ServerBasedMotionDetection
{
  public class ReferenceImageCreator : DependencyObject
  {
    /// <summary>
    /// Raised at most once per instance: with the averaged image and start time, or with null and
    /// -1 on timeout.
    /// </summary>
    public event Action<FilterImage, long> Finished;

    /// <summary>
    /// Number of frames averaged before the run finishes.
    /// </summary>
    private const int NUMBER_OF_REFERENCE_SAMPLES = 20;
    private const int TARGET_WIDTH = 320;

    private readonly Guid _installationID;
    private readonly ICameraGridObject _cameraGridObject;

    /// <summary>
    /// Counts down from 20 per sample. At 0 the next frame finishes the run; the timeout also sets
    /// it to 0.
    /// </summary>
    private int _backgroundImageCounter;
    /// <summary>
    /// Per-byte running sum of sample values scaled to 0..1, sized from the first sample.
    /// </summary>
    private float[] _backgroundImageTempBuffer;
    /// <summary>
    /// Samples already summed, so the divisor for the current sample is this plus one.
    /// </summary>
    private int _numberOfImagesForReferenceImageCreation;
    /// <summary>
    /// One-shot timer, disposed on each accepted frame and created again by ResetTimer.
    /// </summary>
    private System.Timers.Timer _connectionLostTimer;
    /// <summary>
    /// Read by ResetTimer only when it creates a timer, so it must be chosen before the first
    /// ResetTimer.
    /// </summary>
    private TimeSpan _timeOut;
    /// <summary>
    /// Array of the latest sample, overwritten with the running average;
    /// FinishReferenceImageCreation wraps it as the result.
    /// </summary>
    private byte[] _tempRefImageData;
    /// <summary>
    /// Frame time taken at start, stored with the blob and handed to Finished.
    /// </summary>
    private long _mediaTime;
    // Set to 1 once the run has ended, by finishing or by timeout.
    private int _runEnded;

    public static readonly DependencyProperty ProgressBarCreateRefImageVisibleProperty = DependencyProperty.Register(nameof(ProgressBarCreateRefImageVisible), typeof(bool), typeof(ReferenceImageCreator), new UIPropertyMetadata(false));
    public static readonly DependencyProperty ProgressBarCreateRefImageValueProperty = DependencyProperty.Register(nameof(ProgressBarCreateRefImageValue), typeof(int), typeof(ReferenceImageCreator), new UIPropertyMetadata(0));

    private readonly TimeSpan _timeoutLive = TimeSpan.FromSeconds(3);
    private readonly TimeSpan _timeoutArchive = TimeSpan.FromSeconds(10);

    /// <summary>
    /// From another thread the getter waits on Dispatcher.Invoke. The setter queues with
    /// BeginInvoke and returns before the value is applied.
    /// </summary>
    private bool ProgressBarCreateRefImageVisible
    {
      get 
      {
        if(!CheckAccess())
          return Dispatcher.Invoke(new Func<bool>(() => ProgressBarCreateRefImageVisible));

        return (bool)this.GetValue(ProgressBarCreateRefImageVisibleProperty);
      }
      set
      {
        if(!CheckAccess())
        {
          Dispatcher.BeginInvoke(new Action(() => ProgressBarCreateRefImageVisible = value));
          return;
        }

        this.SetValue(ProgressBarCreateRefImageVisibleProperty, value);
      }
    }
    private int ProgressBarCreateRefImageValue
    {
      get 
      {
        if(!CheckAccess())
          return Dispatcher.Invoke(new Func<int>(() => ProgressBarCreateRefImageValue));

        return (int)this.GetValue(ProgressBarCreateRefImageValueProperty);
      }
      set 
      {
        if(!CheckAccess())
        {
          Dispatcher.BeginInvoke(new Action(() => ProgressBarCreateRefImageValue = value));
          return;
        }

        this.SetValue(ProgressBarCreateRefImageValueProperty, value);
      }
    }

    public ReferenceImageCreator(ICameraGridObject cameraGridObject, Guid installationID)
    {
      _backgroundImageCounter = NUMBER_OF_REFERENCE_SAMPLES;
      _numberOfImagesForReferenceImageCreation = 0;
      _backgroundImageTempBuffer = null;

      _cameraGridObject = cameraGridObject;
      _installationID = installationID;
    }

    /// <summary>
    /// Archive playback is restarted at double speed from the current stream time and gets 10 s;
    /// live streams get 3 s between frames.
    /// </summary>
    public void StartReferenceImageCreation()
    {
      if(_cameraGridObject.StreamMode == StreamMode.Archive)
      {
        _timeOut = _timeoutArchive;
        _cameraGridObject.Speed = 2f;
        _cameraGridObject.Play(_cameraGridObject.StreamTime);
      }
      else
      {
        _timeOut = _timeoutLive;
      }
      _cameraGridObject.RegisterForFrames(SingleFrameCallback, new MediaFrameTargetFormat(FrameType.Bitmap, TARGET_WIDTH, 75000));
      _mediaTime = _cameraGridObject.FrameTime;
      ProgressBarCreateRefImageVisible = true;
      ProgressBarCreateRefImageValue = 0;
      ResetTimer();
    }

    private void SingleFrameCallback(MediaFrame mediaFrame)
    {
      // A skipped compressed frame leaves the timeout running.
      if(!mediaFrame.IsUncompressedImage || System.Threading.Volatile.Read(ref _runEnded) != 0)
      {
        return;
      }

      // Any uncompressed frame stops the timeout; ResetTimer starts a new one after each sample.
      if(_connectionLostTimer != null)
      {
        _connectionLostTimer.Dispose();
        _connectionLostTimer = null;
      }
      // A positive count means samples are still being collected.
      bool createReferenceImage = (_backgroundImageCounter > 0);
      FilterImage currentImage = new FilterImage(mediaFrame);

      if(createReferenceImage)
      {
        CreateReferenceImage(currentImage);
      }
      else
      {
        // Guards against the timeout having ended the run between the check above and here.
        if(System.Threading.Interlocked.Exchange(ref _runEnded, 1) != 0)
        {
          return;
        }
        _cameraGridObject.Pause();
        FinishReferenceImageCreation(currentImage);
      }
    }

    private void CreateReferenceImage(FilterImage currentImage)
    {
      // Progress shows samples taken before this one: 0 for the first, 19 for the last.
      ProgressBarCreateRefImageValue = NUMBER_OF_REFERENCE_SAMPLES - _backgroundImageCounter;
      BackgroundExtraction(currentImage.ImageData);
      // Rearms the timeout, since the callback disposed the previous timer.
      ResetTimer();
      _backgroundImageCounter--;
    }

    private void FinishReferenceImageCreation(FilterImage filterImage)
    {
      ProgressBarCreateRefImageVisible = false;
      _cameraGridObject.DeregisterForFrames(SingleFrameCallback);

      // The current frame only supplies width and height; the pixels come from the averaged
      // buffer.
      FilterImage averageFilterImage = new FilterImage(_tempRefImageData, filterImage.Width, filterImage.Height, 3);

      SaveReferenceImage(averageFilterImage);

      if(Finished != null)
      {
        Finished(averageFilterImage, _mediaTime);
      }
    }

    private void SaveReferenceImage(FilterImage filterImage)
    {
      Image referenceImage = ImageProcessing.ConvertFilterImageToImage(filterImage);
      BlobEntityRelationManager blobEntityRelationManager = new BlobEntityRelationManager(InstallationManager.GetInstance());
      blobEntityRelationManager.ReplaceReferences(_installationID, _cameraGridObject.EntityID, BlobEntityRelationType.ReferenceImage, referenceImage, _mediaTime);
    }

    /// <summary>
    /// AutoReset false makes the timer fire once per Start.
    /// </summary>
    private void ResetTimer()
    {
      if(_connectionLostTimer == null)
      {
        _connectionLostTimer = new Timer(_timeOut.TotalMilliseconds);
        _connectionLostTimer.AutoReset = false;
        _connectionLostTimer.Elapsed += OnConnectionLostTimerElapsed;
      }
      _connectionLostTimer.Start();
    }

    /// <summary>
    /// System.Timers.Timer raises Elapsed on a pool thread, so the handler reruns itself
    /// synchronously on the dispatcher thread before touching the progress properties.
    /// </summary>
    private void OnConnectionLostTimerElapsed(object sender, ElapsedEventArgs e)
    {
      if(!Dispatcher.CheckAccess())
      {
        Dispatcher.Invoke(new ElapsedEventHandler(OnConnectionLostTimerElapsed), sender, e);
        return;
      }

      if(System.Threading.Interlocked.Exchange(ref _runEnded, 1) != 0)
      {
        return;
      }

      _cameraGridObject.DeregisterForFrames(SingleFrameCallback);
      ProgressBarCreateRefImageVisible = false;
      ProgressBarCreateRefImageValue = 0;
      _backgroundImageCounter = 0;

      if(Finished != null)
      {
        Finished(null, -1);
      }
    }

    /// <summary>
    /// Keeps a running mean per byte. Example: samples 100 then 200 give 100 after the first; after
    /// the second the sum is 100/255+200/255 and the divisor 2, giving 150 before the cast to byte.
    /// Later frames must be at least as long as the first, since the loop runs over the buffer
    /// length.
    /// </summary>
    private void BackgroundExtraction(byte[] data)
    {
      if(_backgroundImageTempBuffer == null)
      {
        _backgroundImageTempBuffer = new float[data.Length];
      }

      for(int c = 0; c < _backgroundImageTempBuffer.Length; c++)
      {
        _backgroundImageTempBuffer[c] += data[c] / 255.0f;
        // Writes the clamped mean back into the frame's own data array.
        data[c] = (byte)Math.Max(0, Math.Min(255, _backgroundImageTempBuffer[c] / (_numberOfImagesForReferenceImageCreation + 1.0f) * 255));
      }
      _tempRefImageData = data;
      _numberOfImagesForReferenceImageCreation++;
    }

  }
}
