/*
 * Wraps one Enhanced Video Renderer filter and its display-control and quality interfaces, so a
 * caller can place, scale, repaint and capture video in a window. All COM work runs on a dedicated
 * worker thread started in the MTA. Each public method that touches the renderer checks that
 * thread's dispatcher, re-invokes itself there if needed and then works under _workerLock. Create
 * has to succeed first, because it fills RendererFilter, _mfGetService, _displayControl and
 * _qualityProperties. The size, zoom, aspect, update, repaint and frame-count calls also need
 * Enable, and they back off once Dispose has set _disposing.
 */
#region USING

using System;
using System.Drawing.Imaging;
using System.Reflection;
using System.Threading;
using System.Runtime.InteropServices;
using System.Windows;
using MediaFoundation;
using MediaFoundation.EVR;
using SNRFilterIntPTR = System.IntPtr;
using DirectShowLib;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using SolneDor.Base;
using MediaFoundation.Misc;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Media;
using System.Drawing;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using BitmapInfoHeader = MediaFoundation.Misc.BitmapInfoHeader;

#endregion

namespace SolneDor.Media
{
    /// <summary>
    /// Lifecycle: construct, Create, Enable, use, then Disable or Dispose. A second Dispose only
    /// logs.
    /// </summary>
    public class EVRCacheEntry :IDisposable
    {
        public IBaseFilter RendererFilter { get; private set; }
        /// <summary>
        /// The Logger
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Static, so creation of the renderer COM object is serialized across every instance, not
        /// just within one.
        /// </summary>
        private static object EVRStaticCreateLock = new object();
        /// <summary>
        /// Every method except Dispose takes this lock on the worker thread. Dispose holds it only
        /// briefly on the calling thread and releases it before waiting on the worker.
        /// </summary>
        private object _workerLock = new object();
        /// <summary>
        /// Owns the thread that every COM call runs on. Dispose stops it and then sets the field to
        /// null.
        /// </summary>
        private WorkerThreadDispatcher _mtaThread = new WorkerThreadDispatcher();
        /// <summary>
        /// The HRESULT named MFESHUTDOWN, which UpdateVideoWindow and RepaintVideo count as
        /// success.
        /// </summary>
        const int MFESHUTDOWN = unchecked((int)0xc00d3e85);
        /// <summary>
        /// _disposing is set once, inside the lock, and is never reset. _disposed is set only after
        /// the worker has stopped, and Dispose checks both flags to ignore repeat calls.
        /// </summary>
        private bool _disposing = false;
        private bool _disposed = false;
        /// <summary>
        /// Starts false, so every gated call fails until Enable is called.
        /// </summary>
        private bool _enabled = false;
        IMFVideoDisplayControl _displayControl;
        IQualProp _qualityProperties;
        IMFGetService _mfGetService;
        /// <summary>
        /// Starts the worker thread at once, so each instance holds a running thread until Dispose
        /// stops it.
        /// </summary>
        public EVRCacheEntry()
        {
            _enabled = false;
            _mtaThread.SetThreadName("EVRWorkingThreadDispatcher");
            _mtaThread.Start(ApartmentState.MTA);
        }
        /// <summary>
        /// Clears _enabled first so that calls which have not yet reached their checks will fail.
        /// The lock is released before DisposeSTA because DisposeSTA takes the same lock on the
        /// worker thread. Holding it here while waiting for the worker would block both threads.
        /// </summary>
        public void Dispose()
        {
            try
            {
                lock (_workerLock)
                {
                    _enabled = false;
                    if (_disposed || _disposing)
                    {
                        Log.Info("Dispose", "Already disposed");
                        return;
                    }

                    _disposing = true;
                }
                DisposeSTA();
                // Stopped only after DisposeSTA returns, because the releases have to run on this
                // thread's dispatcher.
                _mtaThread.Stop();
                _mtaThread = null;
                _disposed = true;
            }
            catch (Exception exception)
            {
                Log.Info("Dispose", "Exception: " + exception);
            }
        }
        public void Enable()
        {
            _enabled = true;
        }
        public void Disable()
        {
            _enabled = false;
        }
        /// <summary>
        /// Runs on the worker thread. The filter is stopped before the interfaces are released, and
        /// each state query waits up to 10000 ms (10 s). A filter that still reports a non-stopped
        /// state is logged and released anyway. Each reference is released with
        /// FinalReleaseComObject and then set to null, so a null field is skipped.
        /// </summary>
        private void DisposeSTA()
        {
            if (!_mtaThread.DispatcherInstance.CheckAccess())
            {
                _mtaThread.DispatcherInstance.Invoke(DisposeSTA);
                return;
            }

            lock (_workerLock)
            {
                try
                {
                    FilterState pfs;
                    RendererFilter.GetState(10000, out pfs);
                    if (pfs != FilterState.Stopped)
                    {
                        Log.Info("Dispose", "RenderFilter not stopped. Try to stop now");
                    }
                    RendererFilter.Stop();
                    RendererFilter.GetState(10000, out pfs);
                    if (pfs != FilterState.Stopped)
                    {
                        Log.Info("Dispose", "RenderFilter not stopped. Try dispose running filter. This may fail");
                    }

                    if (_displayControl != null)
                    {
                        Marshal.FinalReleaseComObject(_displayControl);
                        _displayControl = null;
                    }
                    if (_qualityProperties != null)
                    {
                        Marshal.FinalReleaseComObject(_qualityProperties);
                        _qualityProperties = null;
                    }
                    if (RendererFilter != null)
                    {
                        Marshal.FinalReleaseComObject(RendererFilter);
                        RendererFilter = null;
                    }

                    if (_mfGetService != null)
                    {
                        Marshal.FinalReleaseComObject(_mfGetService);
                        _mfGetService = null;
                    }
                    return;
                }
                catch (Exception exception)
                {
                    Log.Info("Dispose", "Exception: " + exception);
                    return;
                }
            }
        }
        /// <summary>
        /// Returns false when the entry is already disposing, when a cast yields null, when either
        /// GetService call fails or when an exception occurs. Fields set before the failure stay
        /// set, so a failed entry still needs Dispose to release them. A SetRenderingPrefs failure
        /// is only reported, and Create still returns true.
        /// </summary>
        public bool Create()
        {

            
            // Every public COM method opens with this pattern. A call from another thread is
            // passed synchronously to the worker dispatcher, where the re-entered call finds
            // CheckAccess true and does the work.
            if (!_mtaThread.DispatcherInstance.CheckAccess())
            {
                return _mtaThread.DispatcherInstance.Invoke<bool>(() => Create());
            }
            lock (_workerLock)
            {
                if (_disposing)
                {
                    Log.Info("Create", "Already disposing");
                    return false;
                }
                try
                {
                    int hr;


                    IMFGetService gsMixer = null;
                    object objColl;
                    // Only the instantiation and the interface cast run under the static lock. The
                    // service queries that follow use only this instance's lock.
                    lock (EVRStaticCreateLock)
                    {
                        IBaseFilter pEvr = (IBaseFilter)new EnhancedVideoRenderer();
                        if (pEvr == null)
                        {
                            Log.Info("Create", "CreateEVR_Windowless, Create EVR Instance failed");
                            return false;
                        }
                        RendererFilter = pEvr;
                        gsMixer = (IMFGetService)pEvr;

                        if (gsMixer == null)
                        {
                            Log.Info("InternalCreate", "EVR supports no IMFGetService");
                            return false;
                        }
                    }
                    this._mfGetService = gsMixer;


                    // Both interfaces are fetched through the MR_VIDEO_RENDER_SERVICE service. A
                    // negative HRESULT goes to DSHelper.CheckForError and ends creation.
                    hr = gsMixer.GetService(MFServices.MR_VIDEO_RENDER_SERVICE, typeof(IMFVideoDisplayControl).GUID, out objColl);
                    if (hr < 0)
                    {
                        DSHelper.CheckForError(hr, "CreateEVR_Windowless, GetService failed");
                        return false;
                    }
                    _displayControl = (IMFVideoDisplayControl)objColl;
                    if (_displayControl == null)
                    {
                        Log.Info("Create", "CreateEVR_Windowless, Create IMFVideoDisplayControl failed");
                        return false;
                    }



                    hr = gsMixer.GetService(MFServices.MR_VIDEO_RENDER_SERVICE, typeof(IQualityControl).GUID, out objColl);
                    if (hr < 0)
                    {
                        DSHelper.CheckForError(hr, "CreateEVR_Windowless, Service Get IQualityControl failed");
                        return false;
                    }
                    // GetRenderedFrames reads the drawn-frame count through this reference.
                    _qualityProperties = (IQualProp)objColl;
                    if (_qualityProperties == null)
                    {

                        Log.Info("InternalCreate", "Can't get IQualityControl");
                        return false;
                    }


                    var renderPrefsToSet = MFVideoRenderPrefs.None;

                    // DoNotRenderBorder, AllowOutputThrottling and AllowScaling replace the None
                    // value assigned just above.
                    renderPrefsToSet = MFVideoRenderPrefs.DoNotRenderBorder | MFVideoRenderPrefs.AllowOutputThrottling | MFVideoRenderPrefs.AllowScaling;
                    hr = _displayControl.SetRenderingPrefs(renderPrefsToSet);
                    if (hr < 0)
                    {
                        DSHelper.CheckForError(hr, "CreateEVR_Windowless, SetRenderingPrefs failed");
                    }

                    return true;

                }
                catch (Exception exception)
                {
                    Log.Info("Create", "Exception: " + exception);
                }
                return false;
            }
        }
        //set video window handle
        public bool SetVideoWindow(IntPtr videoWindowHandle)
        {
            if (!_mtaThread.DispatcherInstance.CheckAccess())
            {
                return _mtaThread.DispatcherInstance.Invoke<bool>(() => SetVideoWindow(videoWindowHandle));
            }
            lock (_workerLock)
            {
                // Not gated by _enabled, so it works right after Create. If Create failed before
                // _displayControl was set, the resulting exception is caught and false is
                // returned.
                if (_disposing)
                {
                    Log.Info("SetVideoWindow", "Already disposing");
                    return false;
                }
                try
                {
                    //set the video window to use 
                    int hr = 0;
                    hr = _displayControl.SetVideoWindow(videoWindowHandle);
                    if (hr < 0)
                    {
                        DSHelper.CheckForError(hr, "CreateEVR_Windowless, SetVideoClippingWindow failed");
                        return false;
                    }

                    return true;
                }
                catch (Exception exception)
                {
                    Log.Info("", "Exception: " + exception);
                }
                return false;
            }
        }
        /// <summary>
        /// Returns the native size from the display control. It returns the sentinel (-1, -1) when
        /// disposing, when disabled, on a failed HRESULT or on an exception, so callers have to
        /// test for a negative width before using the result.
        /// </summary>
        public MFSize GetNativeVideoSize()
        {
            if (!_mtaThread.DispatcherInstance.CheckAccess())
            {
                return _mtaThread.DispatcherInstance.Invoke<MFSize>(() => GetNativeVideoSize());
            }
            lock (_workerLock)
            {
                if (_disposing)
                {
                    Log.Info("GetNativeVideoSize", "Already disposing");
                    return new MFSize(-1, -1);
                }
                if (!_enabled)
                {
                    Log.Info("GetNativeVideoSize", "Disabled");
                    return new MFSize(-1, -1);
                }
        
                try
                {
                    MFSize videoSize = new MFSize();
                    MFSize arSize = new MFSize();
                    // The second MFSize receives the aspect-ratio size, which is discarded.
                    int hr = _displayControl.GetNativeVideoSize(videoSize, arSize);
                    if (hr < 0)
                    {
                        DSHelper.CheckForError(hr, "EVRWindowless, Error GetNativeVideoSize");
                        return new MFSize(-1, -1);
                    }
                    return videoSize;
                }
                catch (Exception exception)
                {
                    Log.Info("ConfigureVMR7WindowlessRenderer", "Exception: " + exception);
                }

                return new MFSize(-1, -1);
            }
        }
        /// <summary>
        /// dstRect is in pixels, and its double values are truncated to int. For example, a srcRect
        /// of Left 0.25, Top 0.25, Right 0.75, Bottom 0.75 shows the middle half of the frame in
        /// each direction.
        /// </summary>
        public bool SetZoom(System.Windows.Rect? srcRect, System.Windows.Rect? dstRect)
        {
            // Checking here, before marshaling, avoids a dispatcher call during shutdown and keeps
            // the method away from _mtaThread, which Dispose sets to null. The check is repeated
            // under the lock because Dispose can start in between.
            if (_disposing)
            {
                Log.Info("SetZoom", "Already disposing");
                return false;
            }
            if (!_mtaThread.DispatcherInstance.CheckAccess())
            {
                // Unlike the other marshaled calls, this one waits at most one minute.
                return (bool)_mtaThread.DispatcherInstance.Invoke(new Func<bool>(() => SetZoom(srcRect, dstRect)), TimeSpan.FromMinutes(1));
            }
            lock (_workerLock)
            {
                if (_disposing)
                {
                    Log.Info("SetZoom", "Already disposing");
                    return false;
                }

                if (!_enabled)
                {
                    Log.Info("SetZoom", "SetZoom / disabled");
                    return false;
                }

                //return normalised region, (0,0) (1,1) means show whole image 
                MFVideoNormalizedRect normalizedSourceRectangle;
                if (srcRect == null)
                {
                    normalizedSourceRectangle = new MFVideoNormalizedRect(0, 0, 1, 1);
                }
                else
                {
                    normalizedSourceRectangle = new MFVideoNormalizedRect((float)srcRect.Value.Left, (float)srcRect.Value.Top,
                                                                          (float)srcRect.Value.Right,
                                                                          (float)srcRect.Value.Bottom);
                }


                MFRect selection;
                if (dstRect == null)
                {
                    // Passed through as null. SetVideoPosition accepts a null destination and then
                    // applies only the source rectangle.
                    selection = null;
                }
                else
                {
                    selection = new MFRect((int)dstRect.Value.Left, (int)dstRect.Value.Top, (int)dstRect.Value.Right, (int)dstRect.Value.Bottom);
                }
                try
                {
                    int hr = _displayControl.SetVideoPosition(normalizedSourceRectangle, selection);
                    if (hr < 0)
                    {
                        DSHelper.CheckForError(hr, "EVRWindowless, Error SetZoom");
                        return false;
                    }
                }
                catch (Exception exception)
                {
                    Log.Info("SetZoom", "Exception: " + exception);
                }
                return true;
            }
        }
        /// <summary>
        /// true maps to PreservePicture, which keeps the picture's proportions inside the
        /// destination. false maps to None, which stretches the picture to fill the destination.
        /// </summary>
        public bool SetKeepAspectRatio(bool enable)
        {
            if (_disposing)
            {
                Log.Info("SetKeepAspectRatio", "Already disposing");
                return false;
            }
            if (!_mtaThread.DispatcherInstance.CheckAccess())
            {
                return _mtaThread.DispatcherInstance.Invoke<bool>(() => SetKeepAspectRatio(enable));
            }
            lock (_workerLock)
            {
                try
                {
                    if (_disposing)
                    {
                        Log.Info("SetKeepAspectRatio", "Already disposing");
                        return false;
                    }



                    if (!_enabled)
                    {
                        Log.Info("SetKeepAspectRatio", "Disabled");
                        return false;
                    }

                    MFVideoAspectRatioMode aspectRatioMode = MFVideoAspectRatioMode.PreservePicture;
                    if (!enable)
                    {
                        aspectRatioMode = MFVideoAspectRatioMode.None;
                    }
                    int hr = _displayControl.SetAspectRatioMode(aspectRatioMode);
                    if (hr < 0)
                    {
                        DSHelper.CheckForError(hr, "SetAspectRatioMode, Error SetAspectRatioMode");
                        return false;
                    }
                    return true;
                }
                catch (Exception exception)
                {
                    Log.Info("", "Exception: " + exception);
                }
                return false;
            }
        }

        /// <summary>
        /// Moves only the destination rectangle. The null source keeps whatever source region
        /// SetZoom last applied.
        /// </summary>
        public bool UpdateVideoWindow(IntPtr handleWindow, Rectangle rect)
        {
            if (_disposing)
            {
                Log.Info("UpdateVideoWindow", "Already disposing");
                return false;
            }
            if (!_mtaThread.DispatcherInstance.CheckAccess())
            {
                return _mtaThread.DispatcherInstance.Invoke<bool>(() => UpdateVideoWindow(handleWindow, rect));
            }
            lock (_workerLock)
            {
                try
                {
                    if (_disposing)
                    {
                        Log.Info("UpdateVideoWindow", "Already disposing");
                        return false;
                    }

                    if (!_enabled)
                    {
                        return false;
                    }
                    // Also covers an entry whose Create failed before the display control was
                    // obtained.
                    if (_displayControl == null)
                    {
                        return false;
                    }
                  

                    MFRect mfrect = new MFRect(rect);
                    int hr = _displayControl.SetVideoPosition(null, mfrect);
                    // A shutdown HRESULT counts as success and returns true, so a renderer that
                    // has already shut down does not produce an error report.
                    if (hr < 0 && hr != MFESHUTDOWN)
                    {
                        DSHelper.CheckForError(hr, "EVRWindowless, Error SetVideoPosition");
                        return false;
                    }

                    return true;

                }
                catch (Exception exception)
                {
                    Log.Info("UpdateVideoWindow", "Exception: " + exception);
                }
                return false;

            }
        }

        /// <summary>
        /// Checks _disposing and _enabled before marshaling as well as under the lock, so a
        /// disabled entry returns false without involving the worker thread.
        /// </summary>
        public bool RepaintVideo(IntPtr handleWindow, IntPtr handleDC)
        {
            if (_disposing)
            {
                Log.Info("RepaintVideo", "Already disposing");
                return false;
            }
            if (!_enabled)
            {
                return false;
            }
            if (!_mtaThread.DispatcherInstance.CheckAccess())
            {
                //if we are not the right thread, we run the stuff on the work thread and we wait for 500 ms.
                //else we skip the repaint. This can happen, because this method is called from the normal gui thread.
                //If we create new videostream we use a workerthread, that'll block the gui thread until the creation finished.
                //In this case it's possible, that the repaint is called, which will block the gui thread.  
                //In the past we were always waiting, which caused a deadlock.
                //We create so many streams and call microsoft methods that cause such deadlocks.
                //because of this workaround, in the worst case it can happen, that the repaint partly fails.
                bool res = false;
                // Invoke with a timeout returns null when the worker did not run the call in time,
                // and that case is returned as false.
                object resObj = _mtaThread.DispatcherInstance.Invoke(new Func<bool>(() => RepaintVideo(handleWindow, handleDC)), TimeSpan.FromMilliseconds(500));
                if (resObj == null)
                {
                    Log.Info("RepaintVideo", "possible Deadlock detected, aborted operation");
                }
                else
                {
                    res = (bool)resObj;
                }
                return res;
            }
            lock (_workerLock)
            {
                try
                {
                    if (_disposing)
                    {
                        Log.Info("RepaintVideo", "Already disposing");
                        return false;
                    }


                    if (!_enabled)
                    {
                        Log.Info("RepaintVideo", "Disabled");
                        return false;
                    }
                    if (_displayControl == null)
                    {
                        return false;
                    }

                    int hr = _displayControl.RepaintVideo();
                    // The same shutdown tolerance as in UpdateVideoWindow applies here.
                    if (hr < 0 && hr != MFESHUTDOWN)
                    {
                        DSHelper.CheckForError(hr, "EVRWindowless, Error RepaintVideo");
                        return false;
                    }

                    return true;

                }
                catch (Exception exception)
                {
                    Log.Info("Repaint", "Exception: " + exception);
                }
                return false;
            }
        }
        /// <summary>
        /// Returns 0 when disposing, when disabled or before the quality interface exists, and -1
        /// when get_FramesDrawn fails. Otherwise it returns the number of frames drawn. There is no
        /// try/catch here, so an exception from the COM call reaches the caller.
        /// </summary>
        public int GetRenderedFrames()
        {
            if (_disposing)
            {
                Log.Info("GetRenderedFrames", "Already disposing");
                return 0;
            }
            if (!_mtaThread.DispatcherInstance.CheckAccess())
            {
                return _mtaThread.DispatcherInstance.Invoke<int>(() => GetRenderedFrames());
            }
            lock (_workerLock)
            {
                if (_disposing)
                {
                    Log.Info("GetRenderedFrames", "Already disposing");
                    return 0;
                }

                if (!_enabled)
                {
                    Log.Info("GetRenderedFrames", "Disabled");
                    return 0;
                }
                if (_qualityProperties == null)
                {
                    return 0;
                }

                int hr = 0;
                int drawnFrames = 0;
                hr = _qualityProperties.get_FramesDrawn(out drawnFrames);
                if (hr < 0)
                {
                    DSHelper.CheckForError(hr, "GetRenderedFrames, get_FramesDrawn failed");
                    return -1;
                }
                return drawnFrames;
            }
        }

        /// <summary>
        /// Marshals to the worker thread but takes no lock and checks neither _enabled nor
        /// _disposing; it needs only a non-null _displayControl. It returns null on a failed
        /// HRESULT, a null buffer or any exception.
        /// </summary>
        public BitmapSource GetCurrentImage()
        {
            try
            {
                if (!_mtaThread.DispatcherInstance.CheckAccess())
                {
                    return _mtaThread.DispatcherInstance.Invoke<BitmapSource>(() => GetCurrentImage());
                }

                if (_displayControl == null)
                {
                    return null;
                }
                IntPtr bitmap = IntPtr.Zero;
                int bufferSize;
                long timestamp;
                var imageHeader = new BitmapInfoHeader();
                // Size has to hold the structure size before the call; the renderer fills in the
                // remaining header fields.
                imageHeader.Size = Marshal.SizeOf(imageHeader);

                int hr = _displayControl.GetCurrentImage(imageHeader, out bitmap, out bufferSize, out timestamp);

                if (hr < 0)
                {
                    DSHelper.CheckForError(hr, "GetCurrentImage, Error GetCurrentImage");
                    return null;
                }
                

                if (bitmap == IntPtr.Zero)
                {
                    Log.Info("GetCurrentImage", "GetCurrentImage returns invalid pointer");
                }
                if (bitmap != IntPtr.Zero)
                {
                    IntPtr freeCoTaskPtr = bitmap;
                    // The buffer is a packed DIB, with the header first and the pixels starting
                    // imageHeader.Size bytes in. freeCoTaskPtr keeps the start of the block for
                    // FreeCoTaskMem.
                    bitmap = new IntPtr(bitmap.ToInt64() + imageHeader.Size);

                    PixelFormat format = PixelFormat.Format24bppRgb;

                    // Only 24 and 32 bits per pixel are mapped. Any other depth is logged and
                    // treated as 24-bit.
                    switch (imageHeader.BitCount)
                    {
                        case 24: format = PixelFormat.Format24bppRgb; break;
                        case 32: format = PixelFormat.Format32bppRgb; break;
                        default:
                            format = PixelFormat.Format24bppRgb;
                            Log.Info("GetCurrentImage", "PixelFormat unknown. Bitcount = " + imageHeader.BitCount);
                            break;
                    }
                    // Stride is rounded up to a multiple of four bytes, as in DIB rows. Example:
                    // 641 pixels at 24 bit gives 1924 bytes per row.
                    var b = new System.Drawing.Bitmap(imageHeader.Width, imageHeader.Height, ((imageHeader.BitCount * imageHeader.Width + 31) / 32) * 4, format, bitmap);

                    // Rotate180FlipX is equivalent to a vertical flip. It reverses the row order
                    // of the DIB data, whose rows come bottom-up.
                    b.RotateFlip(RotateFlipType.Rotate180FlipX);

                    BitmapSource bs = ImageProcessing.ConvertBitmapToBitmapSource(b);

                    // Freeze lets the BitmapSource be used on the thread that called through the
                    // dispatcher, not only on the worker that created it.
                    bs.Freeze();

                    // The Bitmap reads its pixels directly from the COM block, so the block is
                    // freed only after the conversion and Freeze have run.
                    Marshal.FreeCoTaskMem(freeCoTaskPtr);


                    return bs;
                }
            }
            catch (Exception exception)
            {
                Log.Info("GetCurrentImage", "Exception: " + exception);
            }
            return null;
        }
    }
}
