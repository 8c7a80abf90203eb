/*
 * A WPF element that shows video frames through one child Image and keeps frame-timing statistics.
 * Frames arrive either as raw pixel pointers or as ready images. Raw frames are written straight
 * into a WriteableBitmap on the dispatcher thread, unless the configuration switch
 * UseRenderBufferWithWPFRenderer is set. In that case they are copied into a queue that a
 * background thread drains through SetBitmap(MediaFrame). Both paths share the bitmap buffer, the
 * last pixel format and flip flag, and the timing fields, and calls from other threads are
 * marshalled onto the dispatcher. Dispose stops both paths by clearing RenderingEnabled and ending
 * the render thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.DataAccess;

namespace SolneDor.Media.DirectX
{
    public abstract class MediaElement2DBase : FrameworkElement, IDisposable
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Dependency Properties and Events

        // Dependency properties need to be static.
        private static readonly DependencyPropertyKey NaturalVideoHeightPropertyKey =
            DependencyProperty.RegisterReadOnly("NaturalVideoHeight", typeof(int), typeof(MediaElement2DBase),
                new FrameworkPropertyMetadata(0));

        private static readonly DependencyPropertyKey NaturalVideoWidthPropertyKey =
            DependencyProperty.RegisterReadOnly("NaturalVideoWidth", typeof(int), typeof(MediaElement2DBase),
                new FrameworkPropertyMetadata(0));

        private static readonly DependencyPropertyKey VideoImageHeightPropertyKey =
            DependencyProperty.RegisterReadOnly("VideoImageHeight", typeof(double), typeof(MediaElement2DBase),
                new FrameworkPropertyMetadata(0d));

        private static readonly DependencyPropertyKey VideoImageWidthPropertyKey =
            DependencyProperty.RegisterReadOnly("VideoImageWidth", typeof(double), typeof(MediaElement2DBase),
                new FrameworkPropertyMetadata(0d));

        /// <summary>
        /// Defaults to Uniform. Every change goes through OnStretchChanged to the child Image,
        /// which does the actual scaling.
        /// </summary>
        public static readonly DependencyProperty StretchProperty =
            DependencyProperty.Register("Stretch", typeof(Stretch), typeof(MediaElement2DBase),
                new FrameworkPropertyMetadata(Stretch.Uniform, OnStretchChanged));

        /// <summary>
        /// Public handles of the read-only keys. They work with GetValue and bindings, but only
        /// this class and subclasses, through the protected setters, can set the values.
        /// </summary>
        public static readonly DependencyProperty NaturalVideoHeightProperty =
            NaturalVideoHeightPropertyKey.DependencyProperty;

        public static readonly DependencyProperty VideoImageHeightProperty =
            VideoImageHeightPropertyKey.DependencyProperty;

        public static readonly DependencyProperty VideoImageWidthProperty =
            VideoImageWidthPropertyKey.DependencyProperty;

        public static readonly DependencyProperty NaturalVideoWidthProperty =
            NaturalVideoWidthPropertyKey.DependencyProperty;

        /// <summary>
        /// Called after the child Image changes size, with its actual width and height truncated to
        /// whole pixels.
        /// </summary>
        public Action<int, int> VideoImageSizeChanged;

        /// <summary>
        /// Raised for each written frame. SetBitmapInternal watches it from other threads to learn
        /// when its marshalled call has run.
        /// </summary>
        public long FramesRendered { get; set; } = 0;

        public Stretch Stretch
        {
            get { return (Stretch)GetValue(StretchProperty); }
            set { SetValue(StretchProperty, value); }
        }

        private static void OnStretchChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MediaElement2DBase)d).OnStretchChanged(e);
        }

        private void OnStretchChanged(DependencyPropertyChangedEventArgs e)
        {
            _videoImageProperty.Stretch = (Stretch)e.NewValue;
        }


        /// <summary>
        /// Callable from any thread. Off the dispatcher thread it queues itself with BeginInvoke
        /// and returns at once, so the new Stretch is applied later.
        /// </summary>
        public void SetStretch(Stretch mode)
        {
            if (!CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(() => { SetStretch(mode); }));
                return;
            }

            Stretch = mode;
        }

        /// <summary>
        ///     NaturalVideoHeight Read-Only Dependency Property
        /// </summary>
        public int NaturalVideoHeight
        {
            get { return (int)GetValue(NaturalVideoHeightProperty); }
        }

        /// <summary>
        /// Keeps the read-only size properties, the plain-field copies and the
        /// VideoImageSizeChanged callback in step with the child Image's rendered size. For
        /// example, an ActualWidth of 639.6 reaches the callback as 639.
        /// </summary>
        private void OnVideoImageSizeChanged(object sender, EventArgs args)
        {
            SetValue(VideoImageWidthPropertyKey, _videoImageProperty.ActualWidth);
            SetValue(VideoImageHeightPropertyKey, _videoImageProperty.ActualHeight);

            // These plain fields can be read from any thread, whereas GetValue on the dependency
            // properties requires the dispatcher thread.
            VideoImageHeightCopy = _videoImageProperty.ActualHeight;
            VideoImageWidthCopy = _videoImageProperty.ActualWidth;

            VideoImageSizeChanged?.Invoke((int)_videoImageProperty.ActualWidth, (int)_videoImageProperty.ActualHeight);
        }

        public double VideoImageHeight
        {
            get { return (double)GetValue(VideoImageHeightProperty); }
        }

        public double VideoImageWidth
        {
            get { return (double)GetValue(VideoImageWidthProperty); }
        }

        protected void SetNaturalVideoHeight(int value)
        {
            SetValue(NaturalVideoHeightPropertyKey, value);
        }

        /// <summary>
        ///     NaturalVideoWidth Read-Only Dependency Property
        /// </summary>
        public int NaturalVideoWidth
        {
            get { return (int)GetValue(NaturalVideoWidthProperty); }
        }

        protected void SetNaturalVideoWidth(int value)
        {
            SetValue(NaturalVideoWidthPropertyKey, value);
        }
        #endregion

        /// <summary>
        /// Measures real time between frames. The first frame starts it, and each later frame reads
        /// it.
        /// </summary>
        private readonly Stopwatch _frameTimeStopWatch = new Stopwatch();

        /// <summary>
        /// Holds up to 31 recent sample times in whole milliseconds, oldest first, from which
        /// _meanFrameTime is computed.
        /// </summary>
        private readonly List<long> _previousSampleTimes = new List<long>();

        /// <summary>
        /// Frames waiting for the render thread when the buffered mode is on.
        /// </summary>
        private readonly BlockingQueue<MediaFrame> _renderBuffer = new BlockingQueue<MediaFrame>();
        private bool _disposed;
        /// <summary>
        /// Stopwatch reading at the previous frame, so the next frame's distance is the difference
        /// between the two readings.
        /// </summary>
        private long _previousFramerealtime;

        private string _frameDistanceStatString;
        /// <summary>
        /// Counts frames since the last statistics report. The report and reset happen once it
        /// exceeds 50.
        /// </summary>
        private long _framecounter = 0;
        private long _maxdistance = 0;
        private long _meanFrameTime = 0;
        /// <summary>
        /// Starts at 1000 so that the first real, shorter frame distance replaces it.
        /// </summary>
        private long _mindistance = 1000;
        /// <summary>
        /// Format and flip of the most recent raw frame. SetBitmap(MediaFrame) reuses them, since
        /// queued frames are drawn with these values.
        /// </summary>
        private PixelFormat _pixelformat;
        private bool _flip;
        public double VideoImageHeightCopy;
        public double VideoImageWidthCopy;
        /// <summary>
        /// Cleared by Dispose to end the render thread's loop.
        /// </summary>
        private bool _runThread = true;
        /// <summary>
        /// Set once in the constructor from configuration. When true, raw frames are queued and
        /// drawn by the render thread instead of being written directly.
        /// </summary>
        private bool _useFallbackRenderBuffer = false;
        private Image _videoImageProperty;
        /// <summary>
        /// Reused across frames and rebuilt only when the width, height or pixel format changes.
        /// </summary>
        private WriteableBitmap _bitmapBuffer;
        /// <summary>
        /// Created lazily by SetBitmapInternal once the queue holds more than one frame.
        /// </summary>
        private Thread _renderThread;

        /// <summary>
        /// If rendering is disabled any call to setbitmap is ignored
        /// </summary>
        public bool RenderingEnabled { get; set; } = true;

        private Duration _maxLockDuration = TimeSpan.FromMilliseconds(1000);
        /// <summary>
        /// If nothing assigned one, the render thread creates it on first use. It is consulted
        /// before each queued frame is drawn.
        /// </summary>
        public DeltaTimeNormalizerRendering MyDeltaTimeNormalizer;

        /// <summary>
        /// Builds the single visual child and binds its alignment to this element's alignment, so
        /// alignment set here applies to the image. It also reads the buffer mode from
        /// configuration.
        /// </summary>
        protected MediaElement2DBase()
        {
            if (_videoImageProperty != null)
            {
                return;
            }

            _videoImageProperty = new Image();
            _videoImageProperty.Stretch = (Stretch)StretchProperty.DefaultMetadata.DefaultValue;
            _videoImageProperty.StretchDirection = (StretchDirection)StretchProperty.DefaultMetadata.DefaultValue;
            // Size changes of the image drive the read-only size properties and the
            // VideoImageSizeChanged callback.
            _videoImageProperty.SizeChanged += OnVideoImageSizeChanged;
            // Registers the Image as this element's visual child. VisualChildrenCount and
            // GetVisualChild below report it to WPF.
            AddVisualChild(_videoImageProperty);

            var horizontalAlignmentBinding = new Binding("HorizontalAlignment") { Source = this };
            _videoImageProperty.SetBinding(HorizontalAlignmentProperty, horizontalAlignmentBinding);

            var verticalAlignmentBinding = new Binding("VerticalAlignment") { Source = this };
            _videoImageProperty.SetBinding(VerticalAlignmentProperty, verticalAlignmentBinding);

            if (ConfigurationManager.Conf.UseRenderBufferWithWPFRenderer)
            {
                _useFallbackRenderBuffer = true; 
            }
        }

        /// <summary>
        /// Stops further drawing and the render thread. A second call returns at once, and any
        /// exception is logged rather than thrown.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (_disposed)
                {
                    return;
                }

                // Clearing this first makes SetBitmap calls return early and ends the retry loop
                // in SetBitmapInternal.
                RenderingEnabled = false;

                if (_videoImageProperty != null)
                {
                    _videoImageProperty.SizeChanged -= OnVideoImageSizeChanged;
                }

                _runThread = false;
                if (_renderThread != null)
                {
                    _renderThread.Abort();
                }

                _disposed = true;
            }
            catch (Exception e)
            {
                Log.Info("Dispose", "Exception disposing object: " + e);
            }
        }

        /// <summary>
        /// Public entry point for raw pixel data; all the work is done in SetBitmapInternal.
        /// </summary>
        public void SetBitmap(IntPtr bitmapData, int dataLength, int width, int height, PixelFormat format, bool flip = false,
            double sampleTime = 0)
        {
            SetBitmapInternal(bitmapData, dataLength, width, height, format, flip, sampleTime);
        }

        /// <summary>
        /// In direct mode it moves to the dispatcher thread, rebuilds the WriteableBitmap when
        /// needed and writes the pixels. In buffered mode it copies the data into a MediaFrame and
        /// queues it. In both modes it updates the sample-time history and the mean frame time.
        /// </summary>
        protected void SetBitmapInternal(IntPtr bitmapData, int dataLength, int width, int height, PixelFormat format,
            bool flip, double sampleTime)
        {
            // Stored before the disposed check, so SetBitmap(MediaFrame) draws queued frames with
            // the format and flip of the latest raw frame.
            _pixelformat = format;
            _flip = flip;

            if (_disposed || !RenderingEnabled)
            {
                return;
            }

            if (!_useFallbackRenderBuffer)
            {
                // Off the dispatcher thread, the call is rerun there synchronously. Each Invoke
                // attempt has an 80 ms timeout. Attempts repeat until FramesRendered moves, which
                // the dispatcher-side run does before any other work, or until the element is
                // disposed or rendering is disabled. The caller stays blocked meanwhile, so
                // bitmapData is read before this method returns.
                if (!Dispatcher.CheckAccess())
                {
                    long framesrendered = FramesRendered;
                    while (framesrendered == FramesRendered && !_disposed && RenderingEnabled)
                    {
                        Dispatcher.Invoke(
                            new Action(() =>
                            {
                                SetBitmapInternal(bitmapData, dataLength, width, height, format, flip, sampleTime);
                            }), TimeSpan.FromMilliseconds(80));
                    }

                    return;
                }


                // Counted before the write, so a waiting caller stops retrying even if the write
                // then fails.
                FramesRendered++;

                // A new buffer is made only when size or format differs. For example, switching
                // from 640x480 to 1280x720 replaces it, while a run of same-sized frames reuses
                // it.
                if (_bitmapBuffer == null ||
                    _bitmapBuffer.PixelWidth != width ||
                    _bitmapBuffer.PixelHeight != height ||
                    _bitmapBuffer.Format != format)
                {
                    _bitmapBuffer = new WriteableBitmap(width, height, 96, 96, format, null);
                    VideoImage.Source = _bitmapBuffer;

                    //Doesn't work with WPF directly, you have to do it by your code
                    VideoImage.RenderTransformOrigin = new Point(0.5, 0.5);
                    // A ScaleY of -1 around the centre origin mirrors the image top to bottom
                    // inside its own bounds. The transform is set only when the buffer is rebuilt,
                    // so a flip change alone shows with the next size or format change.
                    var flipTrans = new ScaleTransform();

                    if (flip)
                    {
                        flipTrans.ScaleY = -1;
                    }
                    else
                    {
                        flipTrans.ScaleY = 1;
                    }

                    VideoImage.RenderTransform = flipTrans;
                }
            }

            try
            {
                // Sample time is truncated to whole milliseconds, for example 40.9 becomes 40.
                var sampleTimeMilliseconds = (long)sampleTime;

                // The first frame only starts the stopwatch, so distances are measured from the
                // second frame on.
                if (!_frameTimeStopWatch.IsRunning)
                {
                    _frameTimeStopWatch.Start();
                }
                else
                {
                    // In buffered mode, real frame distances are measured later in
                    // SetBitmap(MediaFrame), when frames are actually drawn.
                    if (!_useFallbackRenderBuffer)
                    {
                        long diff = _frameTimeStopWatch.ElapsedMilliseconds;
                        long framedistance = diff - _previousFramerealtime;
                        _previousFramerealtime = diff;

                        _maxdistance = Math.Max(_maxdistance, framedistance);
                        _mindistance = Math.Min(_mindistance, framedistance);
                    }

                }

                // The oldest entry is dropped once more than 30 are held, so the list never
                // exceeds 31 sample times.
                if (_previousSampleTimes.Count > 30)
                {
                    _previousSampleTimes.RemoveAt(0);
                }

                _previousSampleTimes.Add(sampleTimeMilliseconds);

                // _framecounter is advanced only by SetBitmap(MediaFrame) and SetBitmapSource, so
                // this block runs after more than 50 frames have been drawn through those paths.
                if (_framecounter > 50)
                {
                    long timedistances = 0;
                    long count = 0;
                    // Averages the non-zero gaps between consecutive sample times, starting from
                    // the second entry. For example, 0, 40, 80, 120 give gaps 40 and 40 and a mean
                    // of 40. Repeated sample times give zero gaps and are left out of the count.
                    for (int i = 1; i < _previousSampleTimes.Count - 1; i++)
                    {
                        long diff = _previousSampleTimes[i + 1] - _previousSampleTimes[i];
                        if (diff != 0)
                        {
                            timedistances += diff;
                            count++;
                        }
                    }

                    if (timedistances != 0 && count != 0)
                    {
                        _meanFrameTime = timedistances/count;
                    }
                    else
                    {
                        _meanFrameTime = 0;
                    }


                    // A mean above one second is replaced with 20 ms.
                    if (_meanFrameTime > 1000)
                    {
                        _meanFrameTime = 20;
                    }

                    // In buffered mode the report and reset are left to SetBitmap(MediaFrame), so
                    // here only _meanFrameTime is recomputed.
                    if (!_useFallbackRenderBuffer)
                    {
                        if (Log.IsDebugEnabled())
                        {
                            // Reports how far the longest and shortest frame distances were from
                            // the mean. For example, max 60, min 30 and mean 40 print as +20/-10.
                            _frameDistanceStatString = _frameDistanceStatString + " \r\n  MaxDeviations from Meantime = +" +
                                                       (_maxdistance - _meanFrameTime) + "/" + (_mindistance - _meanFrameTime) +
                                                       " Meantime: " + _meanFrameTime;
                            Log.Debug("SetBitmap", _frameDistanceStatString);
                        }

                        _frameDistanceStatString = "";
                        _framecounter = 0;
                        _maxdistance = 0;
                        _mindistance = 1000;
                    }
                }

                if (_useFallbackRenderBuffer)
                {
                    // The data is copied because the queued frame is drawn after this call has
                    // returned. The drawing uses the stored _pixelformat, not the frame's Rgb24
                    // tag.
                    var buffer = new byte[dataLength];
                    Marshal.Copy(bitmapData, buffer, 0, dataLength);
                    var myMediaFrame = new MediaFrame(buffer, sampleTimeMilliseconds, FrameType.Rgb24, width, height);
                    _renderBuffer.Enqueue(myMediaFrame);

                    // The render thread starts on the second queued frame. It runs as a
                    // highest-priority background thread, so it does not keep the process alive.
                    if (_renderThread == null)
                    {
                        if (_renderBuffer.Count > 1)
                        {
                            _renderThread = new Thread(RenderThreadFunction);
                            _renderThread.IsBackground = true;
                            _renderThread.Priority = ThreadPriority.Highest;
                            _renderThread.Start();
                        }
                    }
                }
                else
                {
                    // The stride of width*3 means three bytes per pixel, for example 640 pixels
                    // wide gives rows of 1920 bytes.
                    _bitmapBuffer.Lock();
                    _bitmapBuffer.WritePixels(new Int32Rect(0, 0, width, height), bitmapData, dataLength, width*3);
                }
            }
            catch (Exception e)
            {
                Log.Error("SetBitmap", "Exception: " + e);
            }
            finally
            {
                if (!_useFallbackRenderBuffer)
                {
                    _bitmapBuffer.Unlock();
                }
            }
        }


        /// <summary>
        /// Draws one queued frame on the dispatcher thread with the format and flip stored from the
        /// last raw frame. Callers on other threads, such as the render thread, wait in a
        /// synchronous Invoke at Send priority, so queued frames are drawn one at a time in order.
        /// </summary>
        public void SetBitmap(MediaFrame newFrame)
        {
            if (_disposed || !RenderingEnabled)
            {
                return;
            }


            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(() => { SetBitmap(newFrame); }), DispatcherPriority.Send);
                return;
            }

            try
            {
                if (_bitmapBuffer == null ||
                    _bitmapBuffer.PixelWidth != newFrame.Width ||
                    _bitmapBuffer.PixelHeight != newFrame.Height ||
                    _bitmapBuffer.Format != _pixelformat)
                {
                    _bitmapBuffer = new WriteableBitmap(newFrame.Width, newFrame.Height, 96, 96, _pixelformat, null);
                    VideoImage.Source = _bitmapBuffer;

                    //Doesn't work with WPF directly, you have to do it by your code
                    VideoImage.RenderTransformOrigin = new Point(0.5, 0.5);
                    var flipTrans = new ScaleTransform();

                    if (_flip)
                    {
                        flipTrans.ScaleY = -1;
                    }
                    else
                    {
                        flipTrans.ScaleY = 1;
                    }

                    VideoImage.RenderTransform = flipTrans;
                }

                if (!_frameTimeStopWatch.IsRunning)
                {
                    _frameTimeStopWatch.Start();
                }
                else
                {
                    // Distances here are real drawing times. For example, frames drawn at 1000,
                    // 1040 and 1100 ms on the stopwatch give distances of 40 and 60.
                    long diff = _frameTimeStopWatch.ElapsedMilliseconds;
                    long framedistance = diff - _previousFramerealtime;

                    _previousFramerealtime = diff;


                    _maxdistance = Math.Max(_maxdistance, framedistance);
                    _mindistance = Math.Min(_mindistance, framedistance);
                }

                // Once more than 50 frames have been counted, the statistics are logged at debug
                // level and reset. _meanFrameTime itself comes from SetBitmapInternal.
                if (_framecounter > 50)
                {
                    if (Log.IsDebugEnabled())
                    {
                        _frameDistanceStatString = _frameDistanceStatString + " \r\n  MaxDeviations from Meantime = +" +
                                                   (_maxdistance - _meanFrameTime) + "/" + (_mindistance - _meanFrameTime) +
                                                   " Meantime: " + _meanFrameTime;
                        Log.Debug("SetBitmap (PreRenderBuffer)", _frameDistanceStatString);
                    }

                    _frameDistanceStatString = "";
                    _framecounter = 0;
                    _maxdistance = 0;
                    _mindistance = 1000;
                }

                _bitmapBuffer.Lock();
                // This overload takes a managed array, with a stride of Width*3 and an offset of 0
                // into DataArray.
                _bitmapBuffer.WritePixels(new Int32Rect(0, 0, newFrame.Width, newFrame.Height), newFrame.DataArray,
                    newFrame.Width*3, 0);
                FramesRendered++;

                _framecounter++;
            }
            catch (Exception e)
            {
                Log.Error("SetBitmap", "Exception: " + e);
            }
            finally
            {
                _bitmapBuffer?.Unlock();
            }
        }

        /// <summary>
        /// Shows a ready-made image by replacing the Image source instead of copying pixels, and
        /// runs synchronously on the dispatcher thread when called from elsewhere. The flip
        /// transform is rebuilt on every call, and both frame counters advance.
        /// </summary>
        public void SetBitmapSource(BitmapSource bitmap, bool flip)
        {
            if (!CheckAccess())
            {
                Dispatcher.Invoke(new Action(() => { SetBitmapSource(bitmap, flip); }));
                return;
            }

            VideoImage.Source = bitmap;


            //Doesn't work with WPF directly, you have to do it by your code
            VideoImage.RenderTransformOrigin = new Point(0.5, 0.5);
            var flipTrans = new ScaleTransform();

            if (flip)
            {
                flipTrans.ScaleY = -1;

            }
            else
            {
                flipTrans.ScaleY = 1;
            }

            VideoImage.RenderTransform = flipTrans;

            _framecounter++;
            FramesRendered++;
        }

        /// <summary>
        /// Loop of the background render thread. It snapshots the oldest frame, the newest frame
        /// and the count under the queue's SyncRoot, so all three come from the same queue state.
        /// It passes them to the normalizer's CheckIfFrameTimeNeedsToWait, then dequeues the oldest
        /// frame and draws it through SetBitmap(MediaFrame). With an empty queue it sleeps 1 ms and
        /// polls again.
        /// </summary>
        private void RenderThreadFunction()
        {
            while (_runThread)
            {
                MediaFrame firstFrame;
                MediaFrame lastFrame;
                int count;

                lock (_renderBuffer.SyncRoot)
                {
                    firstFrame = _renderBuffer.Peek();
                    lastFrame = _renderBuffer.Last();
                    count = _renderBuffer.Count;
                }

                if (count <= 0)
                {
                    Thread.Sleep(1);
                    continue;
                }

                if (MyDeltaTimeNormalizer == null)
                {
                    MyDeltaTimeNormalizer = new DeltaTimeNormalizerRendering(60, 66,"PreRenderBuffer" );
                }

                MyDeltaTimeNormalizer.CheckIfFrameTimeNeedsToWait(firstFrame,lastFrame,count);
                
                var myMediaFrame = _renderBuffer.Dequeue();
                SetBitmap(myMediaFrame);
            }
        }

        /// <summary>
        /// Layout is delegated to the single child Image. This element takes the image's desired
        /// size and gives it the whole final area.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            _videoImageProperty.Measure(availableSize);
            return _videoImageProperty.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _videoImageProperty.Arrange(new Rect(finalSize));
            return finalSize;
        }


        protected override int VisualChildrenCount
        {
            get { return 1; }
        }


        /// <summary>
        /// Index 0 is the only child that is served; higher indexes throw.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            if (index > 0)
            {
                throw new IndexOutOfRangeException();
            }

            //returns 'VideoImage', which display The VideoMedia.
            return _videoImageProperty;
        }

        /// <summary>
        /// The setter only swaps the field. It does not call AddVisualChild or hook SizeChanged for
        /// the new Image.
        /// </summary>
        public Image VideoImage
        {
            get { return _videoImageProperty; }
            set { _videoImageProperty = value; }
        }

    }
}
