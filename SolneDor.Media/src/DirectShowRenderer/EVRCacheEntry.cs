/*
 * Owns one Enhanced Video Renderer filter, plus the display-control and quality interfaces taken
 * from it, and runs the calls on them on a private worker thread started in multithreaded
 * apartment mode. Most public methods check the disposing flag first. When called from another
 * thread, they then re-invoke themselves through the worker's dispatcher, so the COM objects are
 * created, used and released on that one thread. Create must succeed before the display calls can
 * work. Most of those calls act only after Enable and until Disable, and return failure values
 * otherwise. Dispose releases the COM objects on the worker thread before it stops that thread.
 */
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using DirectShowLib;
using MediaFoundation;
using MediaFoundation.EVR;
using MediaFoundation.Misc;
using BitmapInfoHeader = MediaFoundation.Misc.BitmapInfoHeader;
using SolneDor.Base;

namespace SolneDor.Media.DirectShowRenderer
{
    public class EVRCacheEntry : IDisposable
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(EVRCacheEntry));

        /// <summary>
        /// HRESULT that UpdateVideoWindow and RepaintVideo count as success rather than as an
        /// error, so a call that races the renderer's shutdown returns true without being reported.
        /// </summary>
        private const int MFESHUTDOWN = unchecked((int)0xC00D3E85);

        public IBaseFilter RendererFilter { get; private set; }

        /// <summary>
        /// The worker that COM calls are marshalled onto. Dispose stops it and sets it to null; the
        /// _disposing checks at the top of the methods return before they touch it.
        /// </summary>
        private WorkerThreadDispatcher _mtaThread = new WorkerThreadDispatcher();

        /// <summary>
        /// Set at the start of Dispose and never cleared. Methods entered afterwards return their
        /// failure value instead of marshalling.
        /// </summary>
        private bool _disposing;
        /// <summary>
        /// Keeps a second Dispose from repeating the release and the stop.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// Starts false. Enable must be called before the size, zoom, aspect, window-update,
        /// repaint and frame-rate calls do any work.
        /// </summary>
        private bool _enabled;

        private IMFVideoDisplayControl _displayControl;
        private IQualProp _qualityProperties;

        /// <summary>
        /// Static, so EVR construction is serialized across all entries, even though each entry
        /// runs on its own worker thread.
        /// </summary>
        private static object EVRStaticCreateLock = new object();

        public EVRCacheEntry()
        {
            _enabled = false;
            _mtaThread.SetThreadName("EVRWorkingThreadDispatcher");
            // Started here so that later Invoke calls have a running thread to reach, until
            // Dispose stops it.
            _mtaThread.Start(ApartmentState.MTA);
        }

        /// <summary>
        /// Clears _enabled first, so display calls stop acting even if disposal already happened or
        /// fails. Exceptions are logged and swallowed.
        /// </summary>
        public void Dispose()
        {
            try
            {
                _enabled = false;

                if (_disposed)
                {
                    Log.Info("Dispose", "Already disposed");
                    return;
                }

                _disposing = true;

                // Must run before Stop, because DisposeSTA marshals itself onto the worker thread
                // and would have no thread to run on after it.
                DisposeSTA();

                _mtaThread.Stop();
                _mtaThread = null;
                _disposed = true;
            }
            catch (Exception ex)
            {
                Log.Info("Dispose", "Exception: " + ex);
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
        /// Releases the display control and quality interfaces before the filter they came from.
        /// FinalReleaseComObject drops all of the wrapper's references at once, and each field is
        /// nulled so a repeated call skips it.
        /// </summary>
        private void DisposeSTA()
        {
            if (!_mtaThread.DispatcherInstance.CheckAccess())
            {
                _mtaThread.DispatcherInstance.Invoke(DisposeSTA);
                return;
            }

            try
            {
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

            }
            catch (Exception ex)
            {
                Log.Info("Dispose", "Exception: " + ex);
            }
        }

        /// <summary>
        /// Constructs the EVR filter, asks its render service for the display-control and quality
        /// interfaces, then sets the rendering preferences. It returns false on a failed lookup or
        /// an exception. Interfaces obtained before the failure stay in their fields until Dispose.
        /// </summary>
        public bool Create()
        {
            if (_disposing)
            {
                return false;
            }

            if (!_mtaThread.DispatcherInstance.CheckAccess())
            {
                // Runs this same method on the worker thread and hands back its bool, so the COM
                // objects are born on that thread.
                return _mtaThread.DispatcherInstance.Invoke(Create);
            }

            try
            {
                IMFGetService getService;
                lock (EVRStaticCreateLock)
                {
                    RendererFilter = (IBaseFilter)new EnhancedVideoRenderer();
                    // The cast queries the new COM object for IMFGetService, and it happens inside
                    // the same lock as the construction.
                    getService = (IMFGetService)RendererFilter;
                }

                object displayControlPointer;

                int hr = getService.GetService(MFServices.MR_VIDEO_RENDER_SERVICE, typeof(IMFVideoDisplayControl).GUID, out displayControlPointer);
                // A negative HRESULT is a failure. CheckForError is given it for reporting, and
                // creation is abandoned.
                if (hr < 0)
                {
                    DSHelper.CheckForError(hr, "CreateEVR_Windowless, GetService failed");
                    return false;
                }

                _displayControl = (IMFVideoDisplayControl)displayControlPointer;
                if (_displayControl == null)
                {
                    Log.Info("Create", "CreateEVR_Windowless, Create IMFVideoDisplayControl failed");
                    return false;
                }

                object qualityPointer;
                hr = getService.GetService(MFServices.MR_VIDEO_RENDER_SERVICE, typeof(IQualityControl).GUID, out qualityPointer);
                if (hr < 0)
                {
                    DSHelper.CheckForError(hr, "CreateEVR_Windowless, Service Get IQualityControl failed");
                    return false;
                }

                _qualityProperties = (IQualProp)qualityPointer;
                if (_qualityProperties == null)
                {
                    Log.Info("InternalCreate", "Can't get IQualityControl");
                    return false;
                }

                // No border is drawn, the renderer may throttle output, and scaling to the
                // destination is allowed.
                var prefs = (MFVideoRenderPrefs.DoNotRenderBorder | MFVideoRenderPrefs.AllowOutputThrottling |
                             MFVideoRenderPrefs.AllowScaling);

                hr = _displayControl.SetRenderingPrefs(prefs);
                // A failure here is only reported. Create still returns true because the
                // interfaces are in place.
                if (hr < 0)
                {
                    DSHelper.CheckForError(hr, "CreateEVR_Windowless, SetRenderingPrefs failed");
                }

                return true;
            }
            catch (Exception ex)
            {
                Log.Info("Create", "Exception: " + ex);
            }

            return false;
        }

        /// <summary>
        /// Not gated by _enabled, so it can run right after Create. If Create never got the display
        /// control, the null dereference lands in the catch and the result is false.
        /// </summary>
        public bool SetVideoWindow(IntPtr videoWindowHandle)
        {
            if (_disposing)
            {
                return false;
            }

            if (!_mtaThread.DispatcherInstance.CheckAccess())
            {
                return _mtaThread.DispatcherInstance.Invoke(() => SetVideoWindow(videoWindowHandle));
            }

            try
            {
                int hr = _displayControl.SetVideoWindow(videoWindowHandle);
                if (hr < 0)
                {
                    DSHelper.CheckForError(hr,"CreateEVR_Windowless, SetVideoClippingWindow failed");
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                Log.Info("", "Exception: " + ex);
            }

            return false;
        }

        /// <summary>
        /// (-1, -1) is the sentinel for disposing, disabled, a failed HRESULT or an exception, so
        /// callers should test for a negative width. The aspect ratio is filled by the call but not
        /// returned.
        /// </summary>
        public MFSize GetNativeVideoSize()
        {
            if (_disposing)
            {
                return new MFSize(-1, -1);
            }

            if (!_mtaThread.DispatcherInstance.CheckAccess())
            {
                return _mtaThread.DispatcherInstance.Invoke(() => GetNativeVideoSize());
            }

            if (!_enabled)
            {
                Log.Info("GetNativeVideoSize", "Disabled");
                return new MFSize(-1, -1);
            }

            try
            {
                var videoSize = new MFSize();
                var aspectRatio = new MFSize();

                int hr = _displayControl.GetNativeVideoSize(videoSize, aspectRatio);
                if (hr < 0)
                {
                    DSHelper.CheckForError(hr, "EVRWindowless, Error GetNativeVideoSize");
                    return new MFSize(-1, -1);
                }

                return videoSize;
            }
            catch (Exception ex)
            {
                Log.Info("GetNativeVideoSize", "Exception: " + ex);
            }

            return new MFSize(-1, -1);
        }

        /// <summary>
        /// srcRect is a normalized part of the frame and dstRect is in window pixels, truncated to
        /// int. For example, a srcRect from (0.25, 0.25) to (0.75, 0.75) shows the centre half of
        /// the frame at double size, and a dstRect Left of 10.7 becomes 10. The marshalled call
        /// waits up to one minute.
        /// </summary>
        public bool SetZoom(System.Windows.Rect? srcRect, System.Windows.Rect? dstRect)
        {
            if (_disposing)
            {
                return false;
            }

            if (!_mtaThread.DispatcherInstance.CheckAccess())
            {
                return (bool)_mtaThread.DispatcherInstance.Invoke(new Func<bool>(() => SetZoom(srcRect, dstRect)), TimeSpan.FromMinutes(1));
            }

            // Checked again after marshalling, because Dispose may have begun while the call
            // waited for the worker thread.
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

            MFVideoNormalizedRect videoRect;
            if (srcRect == null)
            {
                videoRect = new MFVideoNormalizedRect(0, 0, 1, 1);  // complete Rect
            }
            else
            {
                videoRect = new MFVideoNormalizedRect((float)srcRect.Value.Left, (float)srcRect.Value.Top, (float)srcRect.Value.Right, (float)srcRect.Value.Bottom);
            }

            MFRect windowSize;
            if (dstRect == null)
            {
                // A null destination reaches SetVideoPosition as null, which leaves the current
                // destination rectangle unchanged.
                windowSize = null;
            }
            else
            {
                windowSize = new MFRect((int)dstRect.Value.Left, (int)dstRect.Value.Top, (int)dstRect.Value.Right, (int)dstRect.Value.Bottom);
            }

            try
            {
                int hr = _displayControl.SetVideoPosition(videoRect, windowSize);
                if (hr < 0)
                {
                    DSHelper.CheckForError(hr, "EVRWindowless, Error SetZoom");
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.Info("SetZoom", "Exception: " + ex);
            }

            return true;
        }

        /// <summary>
        /// true maps to PreservePicture, which keeps the frame's proportions inside the window.
        /// false maps to None, which stretches the frame to fill the destination.
        /// </summary>
        public bool SetKeepAspectRatio(bool enable)
        {
            if (_disposing)
            {
                return false;
            }

            if (!_mtaThread.DispatcherInstance.CheckAccess())
            {
                return _mtaThread.DispatcherInstance.Invoke(() => SetKeepAspectRatio(enable));
            }

            try
            {
                // Rechecked on the worker thread for the same reason as in SetZoom.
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

                MFVideoAspectRatioMode mode = MFVideoAspectRatioMode.PreservePicture;
                if (enable == false)
                {
                    mode = MFVideoAspectRatioMode.None;
                }

                int hr = _displayControl.SetAspectRatioMode(mode);
                if (hr < 0)
                {
                    DSHelper.CheckForError(hr, "SetAspectRatioMode, Error SetAspectRatioMode");
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                Log.Info("", "Exception: " + ex);
            }

            return false;
        }

        /// <summary>
        /// Moves the video to rect in window coordinates. The source argument is null, so a zoom
        /// set by SetZoom survives window resizes.
        /// </summary>
        public bool UpdateVideoWindow(IntPtr handleWindow, Rectangle rect)
        {
            if (_disposing)
            {
                return false;
            }

            if (!_mtaThread.DispatcherInstance.CheckAccess())
            {
                return _mtaThread.DispatcherInstance.Invoke(() => UpdateVideoWindow(handleWindow, rect));
            }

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

                if (_displayControl == null)
                {
                    return false;
                }

                MFRect windowSize = new MFRect(rect);
                int hr = _displayControl.SetVideoPosition(null, windowSize);
                // MFESHUTDOWN counts as success, so a resize that arrives during renderer shutdown
                // returns true and is not reported.
                if (hr < 0 && hr != MFESHUTDOWN)
                {
                    DSHelper.CheckForError(hr, "EVRWindowless, Error SetVideoPosition");
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                Log.Info("UpdateVideoWindow", "Exception: " + ex);
            }

            return false;
        }

        /// <summary>
        /// _enabled is tested before marshalling as well, so a disabled entry returns false without
        /// queuing work on the worker thread.
        /// </summary>
        public bool RepaintVideo(IntPtr handleWindow, IntPtr handleDC)
        {
            if (_disposing)
            {
                return false;
            }

            if (!_enabled)
            {
                return false;
            }

            if (!_mtaThread.DispatcherInstance.CheckAccess())
            {
                bool returnValue = false;
                // The wait is capped at 500 ms, so a busy or blocked worker cannot hold the caller
                // longer than that.
                var rv = _mtaThread.DispatcherInstance.Invoke(new Func<bool>(() => RepaintVideo(handleWindow, handleDC)), TimeSpan.FromMilliseconds(500));
                // A null result is taken to mean the call did not finish within the timeout. It is
                // logged as a possible deadlock and false is returned.
                if (rv == null)
                {
                    Log.Info("RepaintVideo", $"possible Deadlock detected, aborted operation");
                }
                else
                {
                    // the cast must be savety, cause it is not null
                    returnValue = (bool)rv;
                }
                return returnValue;
                
            }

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

                 // Asks the renderer to redraw its most recent frame.
                 int hr = _displayControl.RepaintVideo();

                if (hr < 0 && hr != MFESHUTDOWN)
                {
                    DSHelper.CheckForError(hr, "EVRWindowless, Error RepaintVideo");
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                Log.Info("Repaint", "Exception: " + ex);
            }

            return false;
        }

        /// <summary>
        /// Returns 0 when disposing, disabled or without a quality interface, and -1 when the query
        /// fails; otherwise it returns whatever get_AvgFrameRate reports.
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
                return _mtaThread.DispatcherInstance.Invoke(() => GetRenderedFrames());
            }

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

            int result;

            int hr = _qualityProperties.get_AvgFrameRate(out result);
            if (hr < 0)
            {
                DSHelper.CheckForError(hr, "GetRenderedFrames, get_FramesDrawn failed");
                return -1;
            }

            return result;
        }

        /// <summary>
        /// Copies the currently shown frame into a frozen WPF BitmapSource, or returns null on any
        /// failure. Unlike the other display calls, it tests neither _disposing nor _enabled before
        /// marshalling.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapSource GetCurrentImage()
        {
            try
            {
                if (!_mtaThread.DispatcherInstance.CheckAccess())
                {
                    return _mtaThread.DispatcherInstance.Invoke(GetCurrentImage);
                }
                
                if (_displayControl == null)
                {
                    return null;
                }

                var mediaBitmapInformation = new BitmapInfoHeader();
                // The header's size is filled in before the call. It is used again below as the
                // offset from the start of the returned block to the pixels.
                mediaBitmapInformation.Size = Marshal.SizeOf(mediaBitmapInformation);
                IntPtr ptrToBitmapData;
                int pBufferRemovedIt;
                long pTimestampRemovedIt;

                int hr = _displayControl.GetCurrentImage(mediaBitmapInformation, out ptrToBitmapData,
                                                             out pBufferRemovedIt, out pTimestampRemovedIt);

                if (hr < 0)
                {
                    DSHelper.CheckForError(hr, "GetCurrentImage, Error GetCurrentImage");
                    return null;
                }

                // A null pointer is only logged. The next test then skips the conversion, and the
                // method returns null.
                if (ptrToBitmapData == IntPtr.Zero)
                {
                    Log.Info("GetCurrentImage", "GetCurrentImage returns invalid pointer");
                }

                if (ptrToBitmapData != IntPtr.Zero)
                {
                    // The pixels follow the header in the returned block, so the start pointer is
                    // moved past it.
                    IntPtr ptrToData = new IntPtr(ptrToBitmapData.ToInt64() + mediaBitmapInformation.Size);
                    System.Drawing.Imaging.PixelFormat format;
                    // 24-bit and 32-bit depths map directly. Any other depth falls back to the
                    // 24-bit format and is logged.
                    switch (mediaBitmapInformation.BitCount)
                    {
                        case 24:
                            format = System.Drawing.Imaging.PixelFormat.Format24bppRgb;
                            break;
                        case 32:
                            format = System.Drawing.Imaging.PixelFormat.Format32bppRgb;
                            break;
                        default:
                            format = System.Drawing.Imaging.PixelFormat.Format24bppRgb;
                            Log.Info("GetCurrentImage", "PixelFormat unknown. Bitcount = " + mediaBitmapInformation.BitCount);
                            break;
                    }
                    // Stride is rounded up to a multiple of four bytes, as in DIB rows. Example:
                    // 641 pixels at 24 bit gives 1924 bytes per row.
                    System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(mediaBitmapInformation.Width, mediaBitmapInformation.Height,
                        ((mediaBitmapInformation.BitCount * mediaBitmapInformation.Width + 31) / 32) * 4, format, ptrToData);
                    // Rotate180FlipX amounts to a vertical flip, which turns bottom-up DIB rows
                    // the right way up.
                    bitmap.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipX);

                    // The Bitmap built from a pointer reads straight from the native block, so
                    // conversion and Freeze must happen before that block is freed. Freezing lets
                    // the image be used from threads other than the worker.
                    var imgSource = ImageProcessing.ConvertBitmapToBitmapSource(bitmap);
                    imgSource.Freeze();

                    // The block allocated by GetCurrentImage is released with the COM task
                    // allocator.
                    Marshal.FreeCoTaskMem(ptrToBitmapData);

                    return imgSource;
                }
            }
            catch (Exception ex)
            {
                Log.Info("GetCurrentImage", "Exception: " + ex);
            }

            return null;
        }
    }
}
