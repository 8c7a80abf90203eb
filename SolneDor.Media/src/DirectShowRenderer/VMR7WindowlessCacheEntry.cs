/*
 * Wraps one VMR-7 renderer filter in windowless mode and sends every use of its COM interfaces
 * through a private worker thread started in MTA mode, so they are created, used and released on
 * that one thread. Most public methods check the disposing and enabled flags, then, when called
 * from another thread, re-invoke themselves on the worker thread and run their body there. Create
 * must succeed first, since every other call uses the interfaces it obtains. Enable and Disable
 * switch the zoom, aspect, position, repaint, display-mode and frame-count calls on and off
 * without releasing anything. Dispose releases the interfaces on the worker thread and then stops
 * it.
 */
#region Using Directives

using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using DirectShowLib;
using System.Drawing;
using SolneDor.Base;
using SolneDor.Base.Configuration;

#endregion

namespace SolneDor.Media.DirectShowRenderer
{
    public class VMR7WindowlessCacheEntry : IDisposable
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof (VMR7WindowlessCacheEntry));

        /// <summary>
        /// Shared by all instances, so only one entry at a time constructs its filter and sets its
        /// rendering mode, even though each entry runs on its own worker thread.
        /// </summary>
        private static readonly object StaticCreateLock = new object();

        /// <summary>
        /// Set at the start of Dispose and never cleared; once set, Create and the other checking
        /// methods return their failure value at once.
        /// </summary>
        private bool _disposing;
        private bool _disposed;
        /// <summary>
        /// Gate for the zoom, aspect, position, repaint, display-mode and frame-count calls;
        /// Create, SetVideoWindow and GetCurrentImage run regardless of it. It starts false, so an
        /// entry needs Enable after Create before those calls do anything.
        /// </summary>
        private bool _enabled;

        /// <summary>
        /// Both interfaces are views of the same filter object, obtained by casting RendererFilter
        /// in Create, and each is released on its own in InternalDispose.
        /// </summary>
        private IVMRWindowlessControl _windowlessControl;
        private IQualProp _qualityProperties;
        public IBaseFilter RendererFilter { get; private set; }

        /// <summary>
        /// Remembers whether the previous RepaintVideo call failed, so only failures that follow
        /// another failure are reported through DSHelper.CheckForError.
        /// </summary>
        private bool _repaintVideoErrorPresent;

        //used to ensure all VMR calls are being done in a single thread (no process wide STA is available)
        private WorkerThreadDispatcher _mtaThread = new WorkerThreadDispatcher();

        /// <summary>
        /// The worker thread starts immediately, so every entry owns a running thread from
        /// construction until Dispose stops it.
        /// </summary>
        public VMR7WindowlessCacheEntry()
        {
            _enabled = false;
            _mtaThread.SetThreadName("VMR7WorkingThreadDispatcher");
            _mtaThread.Start(ApartmentState.MTA);
        }

        /// <summary>
        /// Clears _enabled first so gated calls stop, and sets _disposing before releasing so
        /// Create and the other calls return early. InternalDispose blocks until the release has
        /// run on the worker thread, so the thread is stopped only after the COM objects are gone.
        /// A second call only logs and returns.
        /// </summary>
        public void Dispose()
        {
            _enabled = false;

            // A second call is only logged and then returns.
            if (_disposed)
            {
                Log.Info("Dispose", "Already disposed");
                return;
            }
            _disposing = true;
            InternalDispose();

            _mtaThread.Stop();
            _mtaThread = null;
            _disposed = true;
        }

        //this objects needs to be enabled in order to work
        //enabling is kind of a persistent thing
        public void Enable()
        {
            _enabled = true;
        }

        //after a disable all calls shouldn't do anything anymore
        public void Disable()
        {
            _enabled = false;
        }

        /// <summary>
        /// Re-invokes itself on the worker thread and waits for it, since the objects were created
        /// there. FinalReleaseComObject drops every runtime reference to each object; fields left
        /// null by a failed Create are skipped, and each released field is set to null so the null
        /// checks elsewhere see it as gone.
        /// </summary>
        private void InternalDispose()
        {
            if (!_mtaThread.DispatcherInstance.CheckAccess())
            {
                _mtaThread.DispatcherInstance.Invoke(InternalDispose);
                return;
            }

            if (_windowlessControl != null)
            {
                Marshal.FinalReleaseComObject(_windowlessControl);
                _windowlessControl = null;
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

        /// <summary>
        /// Builds the filter on the worker thread and returns true only when the filter, its
        /// config, windowless-control and quality interfaces are all available. Failures of the
        /// rendering preferences or the border color are only logged. A false result can leave some
        /// fields set; the factory then disposes the entry, which releases them.
        /// </summary>
        public bool Create()
        {
            if (_disposing)
            {
                return false;
            }

            if (!_mtaThread.DispatcherInstance.CheckAccess())
            {
                // Runs the same method on the worker thread, where CheckAccess succeeds, and waits
                // for it with no time limit.
                return _mtaThread.DispatcherInstance.Invoke(() => Create());
            }

            try
            {
                int hr;

                // Only construction and rendering-mode setup are serialized; the later interface
                // lookups and the border color run outside the lock.
                lock (StaticCreateLock)
                {
                    // The as casts on this COM object query for the interface and yield null when
                    // it is not available.
                    RendererFilter = new VideoMixingRenderer() as IBaseFilter;
                    if (RendererFilter == null)
                    {
                        Log.Info("Create", "Create Instance failed");
                        return false;
                    }

                    // Don't forget to release the DirectShow interfaces!
                    // Configure the Filter for windowless mode.  This
                    IVMRFilterConfig filterConfig = RendererFilter as IVMRFilterConfig;
                    if (filterConfig == null)
                    {
                        Log.Info("Create", "Get Filter Config Interface failed");
                        return false;
                    }

                    //always call this outside the graph playing state!
                    hr = filterConfig.SetRenderingMode(VMRMode.Windowless);
                    if (hr < 0)
                    {
                        DSHelper.CheckForError(hr, "CreateVMR7_Windowless, SetRenderingMode failed");
                        return false;
                    }

                    // A failure here is logged and creation continues.
                    hr = filterConfig.SetRenderingPrefs(VMRRenderPrefs.PreferAGPMemWhenMixing);
                    if (hr < 0)
                    {
                        DSHelper.CheckForError(hr, "CreateVMR7_Windowless, SetRenderingPrefs failed");
                        //need to pay attention whether this fails since it mostly depends on the graphics card
                    }
                }

                _windowlessControl = RendererFilter as IVMRWindowlessControl;
                if (_windowlessControl == null)
                {
                    Log.Info("Create", "Failed WindowlessControl interface");
                    return false;
                }

                // The border color fills the part of the destination the video does not cover,
                // such as letterbox bars.
                hr = SetBackgroundColor();
                if (hr < 0)
                {
                    DSHelper.CheckForError(hr, "CreateVMR7_Windowless, SetBorderColor failed");
                    //need not to pay attention whether this fails
                }

                // Required for GetRenderedFrames; without it Create reports failure.
                _qualityProperties = RendererFilter as IQualProp;
                if (_qualityProperties == null)
                {
                    Log.Info("Create", "Failed QualityProperties interface");
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                // Any exception is logged and falls through to return false.
                Log.Info("Create", "Exception: " + e);
            }

            return false;
        }

        /// <summary>
        /// Binds the renderer to the window it draws into. It is not gated by _enabled, so it can
        /// run before Enable, as the renderer does in its Create. It waits for the worker thread
        /// with no time limit.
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
                int hr = _windowlessControl.SetVideoClippingWindow(videoWindowHandle);
                if (hr < 0)
                {
                    DSHelper.CheckForError(hr, "SetVideoWindow, SetVideoClippingWindow failed");
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                Log.Info("", "Exception: " + e);
            }

            return false;
        }

        /// <summary>
        /// srcRect is given in fractions of the native video size and dstRect in window pixels;
        /// both become left, top, right, bottom rectangles, and a null dstRect is passed on as
        /// null.
        /// </summary>
        public bool SetZoom(int nativeVideoWidth, int nativeVideoHeight, System.Nullable<Rect> srcRect, System.Nullable<Rect> dstRect)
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
                // This method is used for Drag and drop operations. Since we have no control over
                // if this operation happens within the mtaThread a dead lock can appear.
                var result = false;
                // Waits at most 500 ms for the worker thread; a null result is taken to mean the
                // call did not finish in time, and false is returned.
                var invokeResult = _mtaThread.DispatcherInstance.Invoke(new Func<bool>(() => SetZoom(nativeVideoWidth, nativeVideoHeight, srcRect, dstRect)), TimeSpan.FromMilliseconds(500));
                if (invokeResult == null)
                {          
                    Log.Warn("SetZoom", "possible Deadlock detected, aborted operation");
                }
                else
                {
                    result = (bool)invokeResult;
                }
                return result;
            }

            // Without a source rectangle the whole video is displayed.
            DsRect sourceRect;
            if (!srcRect.HasValue)
            {
                sourceRect = new DsRect(0, 0, nativeVideoWidth, nativeVideoHeight);
            }
            else
            {
                // For a 640x480 video and srcRect Left 0.25, Top 0.5, Right 0.75, Bottom 1.0 this
                // gives left 160, top 240, right 480, bottom 480; the casts truncate toward zero.
                sourceRect = new DsRect((int)(srcRect.Value.Left * nativeVideoWidth), 
                    (int)(nativeVideoHeight * srcRect.Value.Top),
                    (int)(srcRect.Value.Right * nativeVideoWidth), 
                    (int)(nativeVideoHeight * srcRect.Value.Bottom));
            }

            // Set the position of the video frame on the destination window.
            DsRect destinationRect = dstRect == null ? null : new DsRect((int)dstRect.Value.Left, (int)dstRect.Value.Top, (int)dstRect.Value.Right, (int)dstRect.Value.Bottom);

            try
            {
                int hr = _windowlessControl.SetVideoPosition(sourceRect, destinationRect);
                if (hr < 0)
                {
                    DSHelper.CheckForError(hr, "SetZoom, Error SetZoom");
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                Log.Info("SetZoom", "Exception: " + e);
            }

            return true;
        }

        /// <summary>
        /// true selects letterboxing, where the video keeps its shape and the leftover area shows
        /// the border color; false stretches it to the destination. Same 500 ms limit and
        /// null-means-timeout handling as SetZoom.
        /// </summary>
        public bool SetKeepAspectRatio(bool enable)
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
                // This method is used for Drag and drop operations. Since we have no control over
                // if this operation happens within the mtaThread a dead lock can appear.
                var result = false;
                var invokeResult = _mtaThread.DispatcherInstance.Invoke(new Func<bool>(() => SetKeepAspectRatio(enable)), TimeSpan.FromMilliseconds(500));
                if (invokeResult == null)
                {
                    Log.Warn("SetKeepAspectRatio", "possible Deadlock detected, aborted operation");
                }
                else
                {
                    result = (bool)invokeResult;
                }
                return result;
            }

            try
            {
                VMRAspectRatioMode dwARMode = VMRAspectRatioMode.LetterBox;
                if (!enable)
                {
                    dwARMode = VMRAspectRatioMode.None;
                }

                int hr = _windowlessControl.SetAspectRatioMode(dwARMode);
                if (hr < 0)
                {
                    DSHelper.CheckForError(hr, "SetKeepAspectRatio, Error SetKeepAspectRatio");
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                Log.Info("SetKeepAspectRatio", "Exception: " + e);
            }

            return false;
        }

        /// <summary>
        /// Positions the video at rect in the clipping window's client area and passes a null
        /// source, leaving the source rectangle as it is. handleWindow is not used in the body; the
        /// window was bound earlier by SetVideoWindow. An exception from SetVideoPosition is not
        /// caught in this method.
        /// </summary>
        public bool UpdateVideoWindow(IntPtr handleWindow, System.Drawing.Rectangle rect)
        {
            if (_disposing)
            {
                return false;
            }

            if (_windowlessControl == null)
                return false;

            if (!_enabled)
            {
                return false;
            }

            int hr;

            if (!_mtaThread.DispatcherInstance.CheckAccess())
            {
                // This method is used for Drag and drop operations. Since we have no control over
                // if this operation happens within the mtaThread a dead lock can appear.
                var result = false;
                var invokeResult = _mtaThread.DispatcherInstance.Invoke(new Func<bool>(() => UpdateVideoWindow(handleWindow, rect)), TimeSpan.FromMilliseconds(500));
                if (invokeResult == null)
                {
                    Log.Warn("UpdateVideoWindow", "possible Deadlock detected, aborted operation");
                }
                else
                {
                    result = (bool)invokeResult;
                }
                return result;
            }

            hr = _windowlessControl.SetVideoPosition(null, rect);

            if (hr < 0)
            {
                DSHelper.CheckForError(hr, "UpdateVideoWindow, Error UpdateVideoWindow");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Redraws the current frame into the given device context, with the same 500 ms limit and
        /// null-means-timeout handling as SetZoom.
        /// </summary>
        public bool RepaintVideo(IntPtr handleWindow, IntPtr handleDc)
        {
            if (_disposing)
            {
                return false;
            }

            if (!_enabled)
            {
                return false;
            }

            if (_windowlessControl == null)
                return false;

            if (!_mtaThread.DispatcherInstance.CheckAccess())
            {
                // This method is used for Drag and drop operations. Since we have no control over
                // if this operation happens within the mtaThread a dead lock can appear.
                var result = false;
                var invokeResult = _mtaThread.DispatcherInstance.Invoke(new Func<bool>(() => RepaintVideo(handleWindow, handleDc)), TimeSpan.FromMilliseconds(500));
                if (invokeResult == null)
                {
                    Log.Warn("RepaintVideo", "possible Deadlock detected, aborted operation");
                }
                else
                {
                    result = (bool)invokeResult;
                }
                return result;
            }

            try
            {
                int hr = _windowlessControl.RepaintVideo(handleWindow, handleDc);

                // A failure right after a success is logged only at debug level; each further
                // failure in a row goes through DSHelper.CheckForError. For example fail, fail,
                // succeed, fail logs debug, error, nothing, debug.
                if (hr < 0)
                {
                    if (_repaintVideoErrorPresent)
                    {
                        DSHelper.CheckForError(hr, "RepaintVideo, Error RepaintVideo");
                    }
                    else
                    {
                        //The moment we are landing here is odd.
                        //Bece it most of the time (Rendering Window is visible and up and running) after a drag and
                        // drop operation we get this error. Not sure wether the error is persistent or previous
                        //So a persistent error during the acctivation its logged as error. Further errorse are just logges.
                        string text = DirectShowLib.DES.DESError.GetErrorText(hr);
                        Log.Debug("CheckForError", "RepaintVideo, Error RepaintVideo: " + text + "HRESULT: " + hr);
                    }
                    _repaintVideoErrorPresent = true;
                    return false;
                }
                else
                {
                    _repaintVideoErrorPresent = false;
                }

                return true;
            }
            catch (Exception e)
            {
                Log.Info("RepaintVideo", "Exception: " + e);
            }

            return false;
        }

        /// <summary>
        /// Passes the display mode change on to the windowless control. It waits up to 1000 ms,
        /// twice the limit of the other gated calls, with the same null-means-timeout handling.
        /// </summary>
        public bool DisplayModeChanged()
        {
            if (_disposing)
            {
                return false;
            }

            if (!_enabled)
            {
                return false;
            }

            if (_windowlessControl == null)
                return false;

            if (!_mtaThread.DispatcherInstance.CheckAccess())
            {
                // This method is used for Drag and drop operations. Since we have no control over
                // if this operation happens within the mtaThread a dead lock can appear.
                var result = false;
                var invokeResult = _mtaThread.DispatcherInstance.Invoke(new Func<bool>(DisplayModeChanged), TimeSpan.FromMilliseconds(1000));
                if (invokeResult == null)
                {
                    Log.Warn("DisplayModeChanged", "possible Deadlock detected, aborted operation");
                }
                else
                {
                    result = (bool)invokeResult;
                }
                return result;
            }

            try
            {
                int hr = _windowlessControl.DisplayModeChanged();

                if (hr < 0)
                {
                    DSHelper.CheckForError(hr, "DisplayModeChanged, Error DisplayModeChanged");
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                Log.Info("DisplayModeChanged", "Exception: " + e);
            }

            return false;
        }

        /// <summary>
        /// Returns the filter's count of drawn frames, widened to long. 0 means disposing,
        /// disabled, no quality interface or an exception; -1 means the HRESULT failed or the wait
        /// on the worker thread timed out after 500 ms.
        /// </summary>
        public long GetRenderedFrames()
        {
            if (_disposing)
            {
                return 0;
            }

            if (!_enabled)
            {
                return 0;
            }

            if (!_mtaThread.DispatcherInstance.CheckAccess())
            {
                long result = -1;
                var invokeResult = _mtaThread.DispatcherInstance.Invoke(new Func<long>(GetRenderedFrames), TimeSpan.FromMilliseconds(500));
                if (invokeResult == null)
                {
                    Log.Warn("GetRenderedFrames", "possible Deadlock detected, aborted operation");
                }
                else
                {
                    result = (long)invokeResult;
                }
                return result;
            }

            try
            {
                if (_qualityProperties == null)
                {
                    return 0;
                }

                int hr;
                int renderedFrames;

                hr = _qualityProperties.get_FramesDrawn(out renderedFrames);
                if (hr < 0)
                {
                    DSHelper.CheckForError(hr, "GetRenderedFrames, get_FramesDrawn failed");
                    return -1;
                }

                return renderedFrames;
            }
            catch (Exception e)
            {
                Log.Info("GetRenderedFrames", "Exception: " + e);
            }

            return 0;
        }

        /// <summary>
        /// Copies the frame currently shown into a frozen BitmapSource, or returns null. It is not
        /// gated by _disposing or _enabled and waits for the worker thread with no time limit.
        /// After Dispose the dispatcher field is null, so the access throws inside the try and the
        /// method logs and returns null.
        /// </summary>
        public BitmapSource GetCurrentImage()
        {
            try
            {
                if (!_mtaThread.DispatcherInstance.CheckAccess())
                {
                    return _mtaThread.DispatcherInstance.Invoke(() => GetCurrentImage());
                }

                if (_windowlessControl == null)
                    return null;

                int hr;
                IntPtr imageDib;
                hr = _windowlessControl.GetCurrentImage(out imageDib);

                if (hr < 0)
                {
                    DSHelper.CheckForError(hr, "GetCurrentImage, Error GetCurrentImage");
                    return null;
                }

                if (imageDib == IntPtr.Zero)
                {
                    Log.Info("GetCurrentImage", "GetCurrentImage returns invalid pointer");
                }

                if (imageDib != IntPtr.Zero)
                {
                    BitmapInfoHeader bitmapInfoHeader = new BitmapInfoHeader();
                    // The pixel data is taken to start directly after the header's Size bytes.
                    Marshal.PtrToStructure(imageDib, bitmapInfoHeader);
                    IntPtr intPtr = new IntPtr(imageDib.ToInt64() + (long)bitmapInfoHeader.Size);

                    var pixelFormat = System.Drawing.Imaging.PixelFormat.Format24bppRgb;
                    // Any other bit depth is read as 24-bit and logged.
                    switch (bitmapInfoHeader.BitCount)
                    {
                        case 24:
                            pixelFormat = System.Drawing.Imaging.PixelFormat.Format24bppRgb;
                            break;
                        case 32:
                            pixelFormat = System.Drawing.Imaging.PixelFormat.Format32bppRgb;
                            break;
                        default:
                            pixelFormat = System.Drawing.Imaging.PixelFormat.Format24bppRgb;
                            Log.Info("GetCurrentImage", "PixelFormat unknown. Bitcount = " +
                                                        bitmapInfoHeader.BitCount);
                            break;
                    }

                    // create and save the bitmap                                
                    Bitmap outputBitmap = new Bitmap(bitmapInfoHeader.Width,
                        bitmapInfoHeader.Height,
                        ((bitmapInfoHeader.BitCount * bitmapInfoHeader.Width + 31) / 32) * 4,
                        pixelFormat,
                        intPtr);

                    // The stride passed above rounds each row up to whole 32-bit words: a
                    // 641-pixel 24-bit row is (641*24+31)/32*4 = 1924 bytes rather than 1923. DIB
                    // rows run bottom-up, and Rotate180FlipX flips the image vertically so the top
                    // row comes first.
                    outputBitmap.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipX);
                    BitmapSource resultBitmap = ImageProcessing.ConvertBitmapToBitmapSource(outputBitmap);
                    resultBitmap.Freeze();
                    // Freed only after conversion and Freeze, because outputBitmap reads its
                    // pixels straight from this buffer; the caller of GetCurrentImage owns it.
                    Marshal.FreeCoTaskMem(imageDib);
                    return resultBitmap;
                }
                return null;
            }
            catch (Exception e)
            {
                Log.Info("GetCurrentImage", "Exception: " + e);
            }

            return null;
        }

        /// <summary>
        /// Packs the configured HTML color as 0x00BBGGRR, the Win32 COLORREF order: "#FF8000" gives
        /// R 255, G 128, B 0, so 0&lt;&lt;16 | 128&lt;&lt;8 | 255 = 33023. With no color
        /// configured, 0 is passed. It uses _windowlessControl, so it must run after Create has set
        /// that field.
        /// </summary>
        private int SetBackgroundColor()
        {
            int borderColor = 0;
            string backgroundColorAsHtml = ConfigurationManager.Conf.GridElementBackgroundColorAsHtml;
            if (!string.IsNullOrWhiteSpace(backgroundColorAsHtml))
            {
                var color = ColorTranslator.FromHtml(backgroundColorAsHtml);
                borderColor = (color.B << 16) | (color.G << 8) | color.R;
            }
            return _windowlessControl.SetBorderColor(borderColor);
        }
    }
}
